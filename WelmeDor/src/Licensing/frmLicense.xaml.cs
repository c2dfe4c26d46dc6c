using System;
using System.Windows;
using P2ADataLinq.Licensing;
using P2ADataLinq.LicenseSvc;

namespace WelmeDor.Licensing
{
    /// <summary>
    /// The window the program starts at. It opens the main window, and closes itself, only when
    /// the licence server validates the stored licence (RegistrationStatus.Success) or reports a
    /// trial in progress; otherwise it stays, offering activation, a trial and the purchase page.
    /// </summary>
    public partial class frmLicense : Window
    {
        public P2ALicenseProvider licenseProvider = new P2ALicenseProvider();

        public frmLicense()
        {
            InitializeComponent();
            framePurchase.Navigate(new PagePurchase(this));
        }

        void frmLicense_Loaded(object sender, RoutedEventArgs e)
        {
            // Init shows its own message when the server cannot be reached.
            if (!licenseProvider.Init())
            {
                lblStatus.Text = "The license server could not be reached.";
                return;
            }
            txtEmail.Text = licenseProvider.storedEMail;
            if (licenseProvider.ValidateLicense() == RegistrationStatus.Success || DisplayTrialStatus() == TrialStatus.InProgress)
                OpenMainWindow();
        }

        void ReadFields()
        {
            licenseProvider.UserEnteredEmail = txtEmail.Text.Trim();
            licenseProvider.UserEnteredKey = txtKey.Text.Trim();
        }

        TrialStatus DisplayTrialStatus()
        {
            ReadFields();
            var status = licenseProvider.DisplayTrialStatus(licenseProvider.UserEnteredEmail);
            lblTrialMessage.Text = licenseProvider.TrialMessage;
            return status;
        }

        void btnActivate_Click(object sender, RoutedEventArgs e)
        {
            ReadFields();
            var status = licenseProvider.ActivateLicense(licenseProvider.UserEnteredKey, licenseProvider.UserEnteredEmail);
            lblStatus.Text = "Activation: " + status;
            if (status == ActivationStatus.Success && licenseProvider.ValidateLicense() == RegistrationStatus.Success)
                OpenMainWindow();
        }

        void btnDeactivate_Click(object sender, RoutedEventArgs e)
        {
            ReadFields();
            lblStatus.Text = "Deactivation: " + licenseProvider.DeactivateLicense(licenseProvider.UserEnteredKey, licenseProvider.UserEnteredEmail);
        }

        void btnStartTrial_Click(object sender, RoutedEventArgs e)
        {
            // The trial is bound to the e-mail entered; it is stored once the server starts it.
            ReadFields();
            licenseProvider.storedEMail = licenseProvider.UserEnteredEmail;
            if (licenseProvider.trialLicVal != null)
                licenseProvider.trialLicVal.User = licenseProvider.UserEnteredEmail;
            bool started = licenseProvider.StartTrial() != DateTime.MinValue;
            if (started)
                licenseProvider.SaveSettings();
            lblStatus.Text = started ? "Trial started." : "The trial could not be started.";
            if (DisplayTrialStatus() == TrialStatus.InProgress)
                OpenMainWindow();
        }

        void OpenMainWindow()
        {
            new MainWindow().Show();
            Close();
        }
    }
}
