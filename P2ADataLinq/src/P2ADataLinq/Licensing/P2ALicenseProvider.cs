/*
 * Keeps the license state for the P2A product and exchanges it with a remote license service. Init
 * finds or creates a per-user settings file, loads the stored key, e-mail and previous hardware
 * id, reads the current hardware id, builds validator objects and then opens an encrypted session.
 * Each later server call creates a fresh client, encrypts a LicenseValidator with
 * ClientEncryption, sends it with SessionId and decrypts a RegistrationStatus or DateTime reply.
 * These calls rely on the SessionId and ClientEncryption setup done in InitiateSession, so Init
 * should succeed first. Activation and deactivation write the key and e-mail back to Settings, and
 * the trial methods report their state through TrialMessage.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.VisualBasic;
using BeatlesBlog.SimConnect;
using P2ADataLinq.Utilities;
using P2ADataLinq.LicenseSvc;

namespace P2ADataLinq.Licensing
{
    public partial class P2ALicenseProvider
    {
        /// <summary>
        /// Sent as ProdCode in every validator built here.
        /// </summary>
        public string prodCode = "P2A";
        /// <summary>
        /// Used in place of a user key as LicKey in the trial validator.
        /// </summary>
        public string trialLicKey = "StartTrial";

        private const MsgBoxStyle TopMostMsgBox = (MsgBoxStyle)0x40000;      // MB_TOPMOST

        #region Properties

        /// <summary>
        /// Stays Guid.Empty until InitiateSession assigns it; every service call sends it so the
        /// server can match the request to its session.
        /// </summary>
        Guid SessionId;
        public string storedEMail { get; set; }
        public string UserEnteredEmail { get; set; }
        public string UserEnteredKey { get; set; }
        public string licKey { get; set; }
        public string BaseKey { get; set; }
        public string hdweId { get; set; }
        public string oldHdweId { get; set; }
        public string settingsFilePath { get; set; }
        public LicenseValidator trialLicVal { get; set; }
        public LicenseValidator regLicVal { get; set; }
        public LicenseValidator upgradeLicVal { get; set; }
        /// <summary>
        /// Holds the last status returned by an activation or deactivation call.
        /// </summary>
        public RegistrationStatus currentRegStatus { get; set; }


        #endregion
        #region Methods
        /// <summary>
        /// Copies the in-memory key, e-mail and hardware id into Settings under their tags; no
        /// Settings.Save call is made here.
        /// </summary>
        public void SaveSettings()
        {
            Settings.SetProperty(licenseKeyTag, licKey);
            Settings.SetProperty(emailTag, storedEMail);
            Settings.SetProperty(hardwareIdTag, hdweId);
        }

        public bool Init()
        {
            try
            {
                // Without a usable configured path, it falls back to
                // P2A2020\P2AModuleAppSettings.txt under the roaming AppData folder, creating the
                // folder and an empty file when missing.
                if (string.IsNullOrEmpty(settingsFilePath) || !File.Exists(settingsFilePath))
                {
                    settingsFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\P2A2020\\P2AModuleAppSettings.txt";
                    if (!File.Exists(settingsFilePath))
                    {
                        if (!Directory.Exists(Path.GetDirectoryName(settingsFilePath)))
                            Directory.CreateDirectory(Path.GetDirectoryName(settingsFilePath));
                        // File.Create returns an open FileStream; it is closed at once, or the
                        // settings saved into this file later (the e-mail of a trial) are not written.
                        File.Create(settingsFilePath).Dispose();
                    }
                }
                if (File.Exists(settingsFilePath))
                {
                    // Settings must be initialised on this file before any GetProperty call below.
                    Settings.Init(settingsFilePath);

                    licKey = Settings.GetProperty(licenseKeyTag);
                    storedEMail = Settings.GetProperty(emailTag);
                    oldHdweId = Settings.GetProperty(hardwareIdTag);
                    // This is the id of the machine running now, as opposed to oldHdweId, which
                    // was read from the settings file.
                    hdweId = KeyHelper.GetCurrentHardwareId();

                    // The validators capture the values as they are at this point, so later
                    // changes to licKey or storedEMail are not reflected in trialLicVal, which the
                    // trial methods use.
                    trialLicVal = new LicenseValidator { LicKey = trialLicKey, User = storedEMail, ProdCode = prodCode, HdweId = hdweId };
                    regLicVal = new LicenseValidator { LicKey = licKey, BaseLicKey = BaseKey, User = storedEMail, ProdCode = prodCode, HdweId = hdweId };
                    upgradeLicVal = new LicenseValidator { LicKey = licKey, BaseLicKey = BaseKey, User = storedEMail, ProdCode = prodCode, HdweId = hdweId };

                    // True only when the settings file was loaded and a session is available.
                    if (InitiateSession())
                        return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any failure while preparing settings or the session is shown to the user and
                // reported as false.
                MessageBoxResult result = MessageBox.Show("Activation Error:" + ex.ToString());
                return false;
            }

        }

        /// <summary>
        /// A new client per call; every caller disposes it through a using block.
        /// </summary>
        private LicSvcClient GetLicSvcClient()
        {
            return new LicSvcClient();
        }

        /// <summary>
        /// Validates whether a license has already been activated.
        /// -- Called at load of aircraft profiles, configuration, and the opening of the file menu
        /// </summary>
        /// <returns>RegistrationStatus (i.e. Success, AlreadyActivatedOnThisMachine, etc.)</returns>
        public RegistrationStatus ValidateLicense()
        {
            // These local checks return before any server contact: a missing hardware id gives
            // InvalidHardwareId, and a missing key or e-mail gives InvalidLicenseKey.
            if (string.IsNullOrEmpty(hdweId))
                return RegistrationStatus.InvalidHardwareId;

            if (string.IsNullOrEmpty(licKey) || string.IsNullOrEmpty(storedEMail))
                return RegistrationStatus.InvalidLicenseKey;

            using (var client = GetLicSvcClient())
            {
                try
                {
                    // Built from the current fields rather than regLicVal, so a key or e-mail
                    // changed since Init is used, with the e-mail trimmed.
                    var validator = new LicenseValidator { LicKey = licKey, BaseLicKey = BaseKey, ProdCode = prodCode, User = storedEMail.Trim(), HdweId = hdweId };
                    var registrationStatus = ClientEncryption.DecryptObjectBytes<RegistrationStatus>(client.UserValidateLicense(SessionId, ClientEncryption.EncryptObject(validator)));
                    return registrationStatus;
                }
                catch (Exception ex)
                {
                    // Either way the user sees a top-most message box; a connection failure shows
                    // the full exception and other errors only their message. The method then
                    // returns UnknownError.
                    if (ex.InnerException?.Message == "Failed call to SrlSoapkitSoapHeaderPut") // failed connection
                        Interaction.MsgBox("License Check Failed.\n\n" + ex.ToString(), TopMostMsgBox, "Connection Failure");
                    else
                        Interaction.MsgBox("License Check Error\n(P2ALineceProvider.ValidateLicense)\n" + ex.Message,
                            TopMostMsgBox);
                    return RegistrationStatus.UnknownError;
                }
            }
        }


        /// <summary>
        /// Checks whether a license is already active and, if not, attempts to activate one via the licensing server.
        /// </summary>
        /// <param name="licenseKey">The license key entered by the user.</param>
        /// <param name="eMail">The user's email address for verification of their product order.</param>
        /// <returns>ActivationStatus (i.e. Success, UnknownError, MissingKeyOrEmail, etc.)</returns>
        public ActivationStatus ActivateLicense(string licenseKey, string eMail)
        {
            if (string.IsNullOrEmpty(eMail) || string.IsNullOrEmpty(licenseKey))
                return ActivationStatus.MissingKeyOrEmail;

            // The e-mail is saved before the server is contacted, so it stays stored even if
            // activation fails.
            storedEMail = eMail;                                                        // store to use in regval
            Settings.SetProperty(emailTag, storedEMail);
            Settings.Save();

            using (var client = GetLicSvcClient())
            {
                try
                {
                    var validator = new LicenseValidator { LicKey = licenseKey, BaseLicKey = BaseKey, ProdCode = prodCode, User = eMail, HdweId = KeyHelper.GetCurrentHardwareId() };
                    var bytes = client.UserActivateLicenseKey(SessionId, ClientEncryption.EncryptObject(validator));
                    currentRegStatus = ClientEncryption.DecryptObjectBytes<RegistrationStatus>(bytes);

                    // AlreadyActivatedOnThisMachine counts as success too; only in these two cases
                    // are the hardware id and key saved and licKey replaced.
                    if (currentRegStatus == RegistrationStatus.Success || currentRegStatus == RegistrationStatus.AlreadyActivatedOnThisMachine)
                    {
                        Settings.SetProperty(hardwareIdTag, hdweId);
                        Settings.SetProperty(licenseKeyTag, licenseKey);
                        Settings.Save();
                        licKey = licenseKey;
                        return ActivationStatus.Success;
                    }
                    // AlreadyActivatedByAnotherUser is reported to the caller as InvalidEmail, and
                    // any status not tested here becomes UnknownError.
                    if (currentRegStatus == RegistrationStatus.InvalidHardwareId)
                        return ActivationStatus.InvalidHardwareId;
                    if (currentRegStatus == RegistrationStatus.InvalidLicenseKey)
                        return ActivationStatus.InvalidKey;
                    if (currentRegStatus == RegistrationStatus.AlreadyActivatedByAnotherUser)
                        return ActivationStatus.InvalidEmail;

                    return ActivationStatus.UnknownError;
                }
                catch (Exception ex)
                {
                    // Unlike ValidateLicense, no message box is shown here; the caller gets the
                    // status instead.
                    if (ex.InnerException?.Message == "Failed call to SrlSoapkitSoapHeaderPut")                          // when failed connection to server
                        return ActivationStatus.UnableToConnect;
                    return ActivationStatus.UnknownError;
                }
            }
        }


        /// <summary>
        /// Deactivate a P2A license and free up its use on one computer.
        /// </summary>
        /// <param name="licenseKey">P2A License key.</param>
        /// <param name="eMail">Email address used for purchasing license.</param>
        /// <returns>ActivationStatus</returns>
        public ActivationStatus DeactivateLicense(string licenseKey, string eMail)
        {
            if (string.IsNullOrEmpty(licenseKey) || string.IsNullOrEmpty(eMail))
                return ActivationStatus.MissingKeyOrEmail;

            // store license key and email to test
            licKey = licenseKey.Trim();
            // The trimmed key and e-mail overwrite the stored values before the server call, so
            // they remain even if deactivation fails.
            Settings.SetProperty(licenseKeyTag, licKey);

            storedEMail = eMail.Trim();
            Settings.SetProperty(emailTag, storedEMail);
            Settings.Save();

            using (var client = GetLicSvcClient())
            {
                try
                {
                    // It carries the hardware id read at Init and marks the request as
                    // user-initiated.
                    var validator = new LicenseValidator { LicKey = licKey, BaseLicKey = BaseKey, ProdCode = prodCode, User = storedEMail, deactivationReason = DeactivationReason.UserInitiatedDeactivation, HdweId = hdweId };
                    var bytes = client.UserDeactivateLicenseKey(SessionId, ClientEncryption.EncryptObject(validator));
                    currentRegStatus = ClientEncryption.DecryptObjectBytes<RegistrationStatus>(bytes);

                    // Any status other than Success, including key or hardware id errors, is
                    // reported as UnknownError.
                    if (currentRegStatus == RegistrationStatus.Success)
                        return ActivationStatus.Success;

                    return ActivationStatus.UnknownError;
                }
                catch (Exception ex)
                {
                    if (ex.InnerException?.Message == "Failed call to SrlSoapkitSoapHeaderPut")                          // failed connection to server
                        return ActivationStatus.UnableToConnect;
                    return ActivationStatus.UnknownError;
                }
            }
        }


        /// <summary>
        /// Initiate the encrypted session with the license server.
        /// </summary>
        /// <returns></returns>
        private bool InitiateSession()
        {
            try
            {
                using (var client = GetLicSvcClient())
                {
                    try
                    {
                        // A session is opened only once per provider; later calls return true
                        // without contacting the server. The steps must run in this order: the id
                        // is needed to fetch the key, and the key must be set up in
                        // ClientEncryption before its session key can be sent.
                        if (SessionId == Guid.Empty)
                        {
                            SessionId = Guid.NewGuid();
                            // get encrypt key from server
                            var encryptKey = client.GetEncryptKey(SessionId);
                            // set encryption engine up so it can encrypt/decrypt
                            ClientEncryption.Init(SessionId, encryptKey);
                            // now the client asks server to generate encrypter so it can decrypt what the client encrypts
                            client.InitiateSession(SessionId, ClientEncryption.SessionKey.Value);
                            return true;
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        if (ex.InnerException?.Message == "Failed call to SrlSoapkitSoapHeaderPut")
                            MessageBox.Show("License Check Failed.\n\n" + ex.ToString(), "Connection Failure - P2A Activation Key", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None);
                        else
                            MessageBox.Show("Session Initiation Error:\n" + ex.ToString(), "Connection Failure - P2A Activation Key", MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.None);
                        // The inner catch handles failures of the service calls, while the outer
                        // one handles failures from creating or disposing the client.
                        return false;
                    }


                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Other Session Initiation Error:\n" + ex.ToString());
                return false;
            }
        }



        #endregion

        #region Trial Methods

        /// <summary>
        /// If a trial excel key, start a 30-day trial.
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime StartTrial()
        {
            // Without Init there is no trial validator, and the result is default(DateTime), which
            // equals DateTime.MinValue.
            if (trialLicVal == null)
                return default(DateTime);

            using (var client = GetLicSvcClient())
            {
                try
                {
                    var byteResult = client.UserStartTrial(SessionId, ClientEncryption.EncryptObject(trialLicVal));
                    var response = ClientEncryption.DecryptObjectBytes<RegistrationStatus>(byteResult);
                    // On success a second call fetches the end date; any other status gives
                    // DateTime.MinValue.
                    if (response == RegistrationStatus.Success)
                    {
                        return GetTrialEndDate();
                    }
                    return default(DateTime);
                }
                catch (Exception ex)
                {
                    // Errors that are not connection failures are ignored here, and the method
                    // falls through to DateTime.MinValue.
                    if (ex.InnerException?.Message == "Failed call to SrlSoapkitSoapHeaderPut")
                        Interaction.MsgBox("License Check Failed.\n\n" + ex.ToString(), TopMostMsgBox, "Connection Failure");
                }
            }
            return default(DateTime);
        }


        /// <summary>
        /// End date of trial
        /// -- Called from <see cref="DisplayTrialStatus"/>
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime GetTrialEndDate()
        {
            if (trialLicVal == null)
                return default(DateTime);

            using (var client = GetLicSvcClient())
            {
                try
                {
                    var byteResult = client.UserGetTrialEndDate(SessionId, ClientEncryption.EncryptObject(trialLicVal));
                    // DisplayTrialStatus treats a DateTime.MinValue result, whether returned by
                    // the server or by the fallback below, as a trial that has not started.
                    var result = ClientEncryption.DecryptObjectBytes<DateTime>(byteResult);
                    return result;
                }
                catch (Exception ex)
                {
                    if (ex.InnerException?.Message == "Failed call to SrlSoapkitSoapHeaderPut")
                        Interaction.MsgBox("License Check Failed.\n\n" + ex.ToString(), TopMostMsgBox, "Connection Failure");
                }
            }
            return default(DateTime);
        }




        /// <summary>
        /// Display a message to the user in the EucRegistration window.
        /// </summary>
        public string TrialMessage { get; set; }


        /// <summary>
        /// Shows the number of days remaining and if the trial has expired, a final message
        /// to the user in the EucRegistration window regarding remaining trial days.
        /// </summary>
        /// <param name="userEnteredEmail">Email address entered by user.</param>
        /// <returns></returns>
        public TrialStatus DisplayTrialStatus(string userEnteredEmail)
        {
            // The entered e-mail must equal the stored one exactly, with case and surrounding
            // spaces counting.
            if (string.IsNullOrEmpty(userEnteredEmail) || userEnteredEmail != storedEMail)
            {
                TrialMessage = "Please enter and existing trial or purchased license email address";
                return TrialStatus.EMailMissing;
            }

            var trialEndDate = GetTrialEndDate();
            if (trialEndDate != DateTime.MinValue)
            {
                // Worked example: 2.6 days left truncates to 2, and the fraction 0.6 raises it to
                // 3; 2.3 gives 2. With 0.4 days left the result is 0, which counts as expired. A
                // past date such as -1.2 truncates to -1 and its fraction -0.2 adds nothing.
                var days = trialEndDate.Subtract(DateTime.Now).TotalDays;
                var newDays = Math.Truncate(days);
                if (days - newDays >= 0.5)         // if there is last time of the day left compute days remaining a little more precisely
                    newDays++;

                // Only a positive whole count keeps the trial in progress; zero or negative means
                // expired.
                if (newDays > 0)
                {
                    TrialMessage = "Your Trial Version\n" + newDays + " Day Remaining";
                    return TrialStatus.InProgress;
                }
                TrialMessage = "30 Day Trial Expired\n" + trialEndDate.ToShortDateString() + "\nPlease enter an activation key to continue.";
                return TrialStatus.Expired;
            }
            TrialMessage = "P2A Activation Key Needed";
            return TrialStatus.NotStarted;

        }
        #endregion

    }
}
