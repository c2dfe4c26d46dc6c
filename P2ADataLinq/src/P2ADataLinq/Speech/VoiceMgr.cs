/*
 * Keeps a shared, lazily built catalogue of text-to-speech voices and hands them out to air
 * traffic controllers, the ATIS broadcast and AI pilots. Installed voices come from Windows SAPI
 * and, when AWS use is enabled with both keys set, from Polly. Defined voices are read from an XML
 * file and reconciled against the installed set, and active voices are the defined ones flagged
 * isActive. The list getters load on first access when their list is empty, and the loaders call
 * into each other, so loading flags stop a nested call from rebuilding a list mid-load. Random
 * assignment draws from a shrinking pool of active voices that leaves out the copilot and ATIS
 * voices, and refills the pool once it is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Speech.Synthesis;
using System.Xml.Serialization;
using P2AEnums = P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Speech
{
    /// <summary>
    /// All state is static, so every instance and caller shares the same lists, caches and flags.
    /// </summary>
    public class VoiceMgr
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Controllers given a randomly drawn voice by SetATCVoice; later controllers with the same
        /// Freq and _Type reuse the first match's voice.
        /// </summary>
        private static List<IATCController> ActiveATCCtlrs = new List<IATCController>();
        private static List<Voice> activeVoices = new List<Voice>();
        private static List<Voice> definedVoices = new List<Voice>();
        private static List<Voice> installedVoices = new List<Voice>();
        private static List<string> assignedVoiceNames = new List<string>();
        private static List<string> installedVoiceNames = new List<string>();
        private static List<string> availableVoiceNames = new List<string>();
        private static List<string> usedVoiceNames = new List<string>();
        public static Dictionary<string, string> FreqVoices = new Dictionary<string, string>();
        /// <summary>
        /// Maps a frequency to the Name of the voice GetRandomVoice handed out for it, so repeated
        /// calls for one frequency keep one voice while it stays active.
        /// </summary>
        private static Dictionary<double, string> freqVoices = new Dictionary<double, string>();
        /// <summary>
        /// Re-entrancy guards: LoadDefinedVoices reaches LoadActiveVoices through
        /// LoadRemoveNonEnglishVoices, and while a load is under way the nested call returns at
        /// once instead of clearing the list being built.
        /// </summary>
        private static bool isLoadingInstalledVoices = false;
        private static bool isLoadingActiveVoices = false;



        public VoiceMgr() { }


        /// <summary>
        /// The definitions file sits under the user's roaming application data folder;
        /// SaveVoiceDefinitions and LoadDefinedVoices both use this path.
        /// </summary>
        private static string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\P2A Data\Config\definedVoices.xml";

        private static Voice aTISVoice = null;
        public static Voice ATISVoice
        {
            get
            {
                // The setting wins whenever it names a different voice than the cache, so a value
                // from the setter below only lasts while AppSettings.ATISVoice is null or has the
                // same Name.
                if (aTISVoice == null || (AppSettings.ATISVoice != null && !AppSettings.ATISVoice.Name.Equals(aTISVoice.Name)))
                    aTISVoice = AppSettings.ATISVoice;
                // With no setting, a random active voice is taken and its Name written back to
                // AppSettings.ATISVoiceName; only if the pool yields nothing are installed SAPI
                // voices searched, male before female, and the default volume is applied on that
                // path alone.
                if (aTISVoice == null)
                {
                    aTISVoice = GetRandomVoice();
                    if (aTISVoice != null)
                        AppSettings.ATISVoiceName = aTISVoice.Name;

                    if (aTISVoice == null)
                    {
                        aTISVoice = GetInactiveVoiceByTypeGenderAge(VoiceType.SAPI, VoiceGender.Male);
                        if (aTISVoice == null)
                            aTISVoice = GetInactiveVoiceByTypeGenderAge(VoiceType.SAPI, VoiceGender.Female);
                        if (aTISVoice == null)
                            aTISVoice = GetInstalledVoiceByTypeGenderAge(VoiceType.SAPI, VoiceGender.Male);
                        if (aTISVoice == null)
                            aTISVoice = GetInstalledVoiceByTypeGenderAge(VoiceType.SAPI, VoiceGender.Female);
                        if (aTISVoice != null)
                            aTISVoice.Volume = AppSettings.DefaultVoiceVolume;
                    }
                }
                return aTISVoice;
            }
            set
            {
                aTISVoice = value;
            }
        }

        public static PollyVoices pollyVoices { get; set; }

        /// <summary>
        /// An empty list triggers LoadActiveVoices on every read, so loading is retried on each
        /// access until something is found.
        /// </summary>
        public static List<Voice> ActiveVoices
        {
            get
            {

                if (activeVoices.Count == 0)
                {
                    LoadActiveVoices();
                }

                return activeVoices;
            }

            private set { activeVoices = value; }
        }

        /// <summary>
        /// If the definitions file is missing or holds no voices, definedVoices stays empty until
        /// LoadActiveVoices seeds it from the installed voices, and each read until then calls
        /// LoadDefinedVoices again.
        /// </summary>
        public static List<Voice> DefinedVoices
        {
            get
            {
                if (definedVoices.Count == 0)
                {
                    LoadDefinedVoices();
                }

                return definedVoices;
            }
            private set { definedVoices = value; }
        }

        /// <summary>
        /// A first read loads SAPI voices and, when enabled, Polly voices, with the Polly language
        /// filter taken from AppSettings.UseNonEnglishVoices at that moment.
        /// </summary>
        public static List<Voice> InstalledVoices
        {
            get
            {
                if (installedVoices.Count == 0)
                {
                    LoadInstalledVoices(AppSettings.UseNonEnglishVoices);
                }
                return installedVoices;
            }
        }

        public static List<string> AssignedVoiceNames
        {
            get { return assignedVoiceNames; }
            set { assignedVoiceNames = value; }
        }

        /// <summary>
        /// Built by its own SAPI query rather than from InstalledVoices, so it has no language
        /// filter and no Polly voices, and it is kept once non-empty.
        /// </summary>
        public static List<string> InstalledVoiceNames
        {
            get
            {
                if (installedVoiceNames.Count == 0)
                {
                    installedVoiceNames = GetVoices();
                }
                return installedVoiceNames;
            }
        }

        public static Voice GetDefinedVoiceByName(string Name)
        {
            return (from c in DefinedVoices where c.Name == Name select c).FirstOrDefault();
        }

        public static Voice GetInstalledVoiceByVoiceName(string VoiceName)
        {
            return (from c in InstalledVoices where c.VoiceName == VoiceName select c).FirstOrDefault();
        }
        public static Voice GetInstalledVoiceByTypeVoiceName(string TypeVoiceName)
        {
            return (from c in InstalledVoices where c.TypeName == TypeVoiceName select c).FirstOrDefault();
        }

        /// <summary>
        /// Only type and gender are compared; the first match in InstalledVoices order is returned,
        /// where Polly voices come before SAPI ones.
        /// </summary>
        public static Voice GetInstalledVoiceByTypeGenderAge(VoiceType voiceType, VoiceGender voiceGender)
        {
            return (from c in InstalledVoices where c.type == voiceType && c.gender == voiceGender select c).FirstOrDefault();
        }

        /// <summary>
        /// Prefers an installed voice of that type and gender not flagged isActive, and falls back
        /// to any such voice; the local variable is separate from the static ATIS field.
        /// </summary>
        public static Voice GetInactiveVoiceByTypeGenderAge(VoiceType voiceType, VoiceGender voiceGender)
        {

            Voice aTISVoice = (from c in InstalledVoices where c.type == voiceType && c.gender == voiceGender && !c.isActive select c).FirstOrDefault();
            if (aTISVoice == null)
                aTISVoice = (from c in InstalledVoices where c.type == voiceType && c.gender == voiceGender select c).FirstOrDefault();
            return aTISVoice;
        }

        public static List<string> AvailableVoiceNames
        {
            get { return availableVoiceNames; }
            set { availableVoiceNames = value; }
        }

        public static List<string> UsedVoiceNames
        {
            get { return usedVoiceNames; }
            set { usedVoiceNames = value; }
        }

        private static bool _UseRandomVoices = false;
        public static bool UseRandomVoices
        {
            get { return _UseRandomVoices; }
            set { _UseRandomVoices = value; }
        }

        private static List<Voice> activeChatVoices = new List<Voice>();

        private static List<Voice> availableVoices = new List<Voice>();
        private static bool _DisplayRandomVoiceAssignments = false;

        public static bool DisplayRandomVoiceAssignments
        {
            get { return _DisplayRandomVoiceAssignments; }
            set { _DisplayRandomVoiceAssignments = value; }
        }

        public static bool OnlineSAPIVoiceIsAvailable(Voice voice)
        {
            // Only SAPI voices whose TypeName contains "microsoft onecore" or "microsoft mobile",
            // compared in lower case, are probed; every other voice gets false.
            if (voice.type == VoiceType.SAPI && (voice.TypeName.ToLower().Contains("microsoft onecore") || voice.TypeName.ToLower().Contains("microsoft mobile")))
            {
                using (var SpeechSynthesizer = new SpeechSynthesizer())
                {
                    using (var memoryStream = new MemoryStream())
                    {
                        try
                        {
                            // A voice that cannot be selected is logged and reported unavailable
                            // without trying to speak.
                            SpeechSynthesizer.SelectVoice(voice.VoiceName);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error("VoiceMgr: Test Speak for '" + voice.Name + "' failed: " + ex.ToString());
                            return false;
                        }
                        // Output goes to an in-memory wave stream so the probe is silent; the
                        // stream and synthesizer are disposed on return.
                        SpeechSynthesizer.SetOutputToWaveStream(memoryStream);
                        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
                        SpeechSynthesizer.Speak("Testing Voice>");
                        stopwatch.Stop();
                        // Timing is the only check: a test phrase rendered in under 0.5 seconds
                        // counts as unavailable, one taking 0.5 seconds or more as available.
                        if (stopwatch.Elapsed.TotalSeconds < 0.5)
                        {
                            return false;
                        }
                        else
                            return true;
                    }
                }
            }
            return false;
        }

        public static void SetATCVoice(IATCController ATC)
        {
            // Null controllers are ignored, and a controller whose voice Name is still among
            // ActiveVoices is left untouched.
            if (ATC != null && (ATC.Voice == null || !ActiveVoices.Any(c => c.Name == ATC.Voice.Name)))
            {
                // ATIS, ASOS and AWOS controllers all share the ATISVoice property. Other
                // controllers reuse the voice of a registered controller with the same Freq and
                // _Type when that voice is still active; otherwise they draw a random voice and
                // are registered themselves, so the next controller on that frequency and type
                // gets the same voice.
                switch (ATC._Type)
                {
                    case P2AEnums.ATCCtlrType.ATIS:
                    case P2AEnums.ATCCtlrType.ASOS:
                    case P2AEnums.ATCCtlrType.AWOS:
                        ATC.Voice = ATISVoice;
                        break;
                    default:
                        IATCController cntlr = GetController(ATC);
                        if (cntlr != null && cntlr.Voice != null && ActiveVoices.Any(c => c.Name == cntlr.Voice.Name))
                        {
                            ATC.Voice = cntlr.Voice;
                        }
                        else
                        {
                            Voice voice = GetRandomVoice();
                            ATC.Voice = voice;
                            ActiveATCCtlrs.Add(ATC);
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Returns the first registered controller matching Freq and _Type, so earlier
        /// registrations win over later ones with the same pair.
        /// </summary>
        private static IATCController GetController(IATCController ATC)
        {
            return (from c in ActiveATCCtlrs where c.Freq == ATC.Freq && c._Type == ATC._Type select c).FirstOrDefault();
        }

        /// <summary>
        /// Rebuilds installedVoices in place: Polly voices first when AWS voices are enabled and
        /// both keys are non-empty, then SAPI voices. The UseNonEnglish argument reaches only the
        /// Polly loader; SAPI filtering reads AppSettings.UseNonEnglishVoices. pollyVoices is set
        /// to null whenever Polly is not used.
        /// </summary>
        public static void LoadInstalledVoices(bool UseNonEnglish = false)
        {
            try
            {
                if (isLoadingInstalledVoices)
                    return;
                isLoadingInstalledVoices = true;

                installedVoices.Clear();
                if (AppSettings.UseAWSVoices)
                {
                    if (!string.IsNullOrEmpty(AppSettings.AWSAccessKey) && !string.IsNullOrEmpty(AppSettings.AWSSecretKey))
                    {
                        pollyVoices = new PollyVoices(AppSettings.AWSAccessKey, AppSettings.AWSSecretKey);
                        if (pollyVoices != null)
                        {
                            pollyVoices.LoadPollyVoices(UseNonEnglish);
                            installedVoices.AddRange(pollyVoices.Voices);
                        }

                    }
                    else
                        pollyVoices = null;
                }
                else
                    pollyVoices = null;
                LoadInstalledSAPIVoices();
            }
            finally
            {
                isLoadingInstalledVoices = false;
            }
        }

        public static void LoadActiveVoices()
        {
            try
            {
                if (isLoadingActiveVoices)
                    return;
                isLoadingActiveVoices = true;

                // Clear empties the list object callers got earlier, then a new list replaces it.
                // Reading DefinedVoices here may run LoadDefinedVoices, whose nested
                // LoadActiveVoices call returns early because of the guard.
                activeVoices.Clear();
                activeVoices = DefinedVoices.Where(x => x.isActive).ToList();
                // When no voice is flagged active, all defined voices become active; with no
                // defined voices at all, the installed voices are copied into both lists and
                // flagged active. The lists share these Voice objects, so the flag is set on the
                // installed entries too. Example: three defined voices, all inactive, end up all
                // active.
                if (activeVoices.Count == 0)
                {
                    if (DefinedVoices.Count > 0)
                        activeVoices.AddRange(DefinedVoices);
                    else
                    {
                        definedVoices.AddRange(InstalledVoices);
                        definedVoices.ForEach(c => { c.isActive = true; });

                        activeVoices.AddRange(InstalledVoices);
                    }
                    activeVoices.ForEach(c => { c.isActive = true; });
                }
            }
            finally
            {
                isLoadingActiveVoices = false;
            }
        }

        private static void LoadInstalledSAPIVoices()
        {
            using (var SpeechSynthesizer = new SpeechSynthesizer())
            {
                List<InstalledVoice> voices = SpeechSynthesizer.GetInstalledVoices().ToList();
                if (voices.Count == 0) return;

                // Unless non-English voices are allowed, a voice is kept when its culture name
                // starts with "en-" or its AdditionalInfo "Language" entry does; && binds tighter
                // than ||, so these are two alternatives. For example "en-GB" is kept and "de-DE"
                // dropped.
                if (!AppSettings.UseNonEnglishVoices)
                {
                    voices = voices.Where(c => c.VoiceInfo.Culture != null && c.VoiceInfo.Culture.Name.StartsWith("en-") ||
                        c.VoiceInfo.AdditionalInfo != null &&
                        c.VoiceInfo.AdditionalInfo.ContainsKey("Language") &&
                        c.VoiceInfo.AdditionalInfo["Language"].StartsWith("en-")).ToList();
                }

                foreach (InstalledVoice voice in voices)
                {
                    // Name and VoiceName both take the SAPI name; volume and rate start at 100,
                    // and LanguageCode stays unset when SAPI reports no culture.
                    Voice v = new Voice()
                    {
                        gender = voice.VoiceInfo.Gender,
                        VoiceName = voice.VoiceInfo.Name,
                        Name = voice.VoiceInfo.Name,
                        Volume = 100,
                        type = VoiceType.SAPI,
                        Rate = 100
                    };
                    if (voice.VoiceInfo.Culture != null)
                        v.LanguageCode = voice.VoiceInfo.Culture.Name;
                    installedVoices.Add(v);
                }
            }
        }

        public static void SaveVoiceDefinitions()
        {
            // The old file is deleted before DefinedVoices is read, so if the list is empty at
            // that moment the lazy reload finds no file and an empty list is written.
            if (File.Exists(path))
                File.Delete(path);
            if (!Directory.Exists(Path.GetDirectoryName(path))) Directory.CreateDirectory(Path.GetDirectoryName(path));
            FileStream fs = new FileStream(path, FileMode.Create, FileAccess.ReadWrite);
            StreamWriter sw = new StreamWriter(fs);
            XmlSerializer xs = new XmlSerializer(typeof(List<Voice>));

            xs.Serialize(sw, DefinedVoices);
            sw.Close();
            sw.Dispose();
            fs.Close();
        }

        /// <summary>
        /// Each read builds a new list, so changing it does not alter the stored lists, though the
        /// Voice objects in it are shared with them.
        /// </summary>
        public static List<Voice> InactiveVoices
        {
            get
            {
                // The result holds inactive defined voices plus inactive installed voices,
                // minus any whose Name is in ActiveVoices.
                List<Voice> inactiveList = DefinedVoices.Where(x => !x.isActive).ToList();
                inactiveList.AddRange(InstalledVoices.Where(x => !x.isActive).ToList());
                inactiveList.RemoveAll(c => ActiveVoices.Any(cc => cc.Name == c.Name));
                return inactiveList;
            }
        }

        public static void LoadRemoveNonEnglishVoices(bool UseNonEnglish, bool ReloadDeleted = false)
        {
            // Installed voices are reloaded first, on every call, with the requested language
            // choice.
            LoadInstalledVoices(UseNonEnglish);

            try
            {
                // English-only mode: if any defined voice has a non-English language code, those
                // voices are deactivated; voices with no code or an "en-" code keep their flag.
                if (!UseNonEnglish)
                {
                    if (definedVoices.Any(c => c.LanguageCode != null && !c.LanguageCode.StartsWith("en-")))
                    {
                        definedVoices.ForEach(c => { if (c.LanguageCode == null || c.LanguageCode.StartsWith("en-")) c.isActive = c.isActive; else c.isActive = false; });
                    }
                }
                else
                {
                    // Non-English mode with ReloadDeleted and no non-English voice defined yet:
                    // installed non-English voices not already defined by Name are added as
                    // active, the list is deduplicated by Name, and the result is saved.
                    if (!definedVoices.Any(c => c.LanguageCode != null && !c.LanguageCode.StartsWith("en-")) && ReloadDeleted)
                    {
                        List<Voice> newVoices = InstalledVoices.Where(c => !c.LanguageCode.StartsWith("en-") && (definedVoices.Count == 0 || !definedVoices.Any(cc => cc.Name == c.Name))).ToList();
                        newVoices.ForEach(c => c.isActive = true);
                        definedVoices.AddRange(newVoices);
                        definedVoices = definedVoices.DistinctBy(c => c.Name).ToList();
                        SaveVoiceDefinitions();
                    }
                    else
                        definedVoices.ForEach(c => { if (c.LanguageCode != null && c.LanguageCode.StartsWith("en-")) c.isActive = c.isActive; else c.isActive = true; });
                }
                // Active voices are rebuilt at the end; when this runs inside LoadActiveVoices the
                // guard makes it return early. Exceptions from any step are caught and not
                // rethrown, so a failure can leave the lists partly updated.
                LoadActiveVoices();
            }
            catch (Exception ex)
            {
                string err = ex.Message;
            }

            return;
        }

        public static void LoadDefinedVoices()
        {

            // Nothing happens when the file is absent, leaving definedVoices as it was.
            if (File.Exists(path))
            {
                try
                {
                    if (string.IsNullOrEmpty(path) || !File.Exists(path))
                        return;
                    definedVoices = new List<Voice>();
                    FileStream fs = new FileStream(path, System.IO.FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    XmlSerializer xs = new XmlSerializer(typeof(List<Voice>));
                    definedVoices = (List<Voice>)xs.Deserialize(fs);
                    fs.Close();
                    // An empty stored list returns here, skipping reconciliation and the language
                    // pass.
                    if (definedVoices == null || definedVoices.Count == 0) return;
                    // With installed voices present, installed voices whose Name is not yet
                    // defined are appended as active, and defined voices whose VoiceName matches
                    // no installed voice are removed. The append list is taken before the removal,
                    // which cannot touch it since those voices are not stored. With nothing
                    // installed, the stored list is kept unpruned.
                    if (InstalledVoices.Count > 0)
                    {
                        List<Voice> voicesToAppend = (from c in InstalledVoices where !definedVoices.Any(cc => cc.Name == c.Name) select c).ToList();
                        voicesToAppend.ForEach(c => c.isActive = true);
                        definedVoices.RemoveAll(c => !installedVoices.Any(cc => cc.VoiceName.Equals(c.VoiceName)));
                        definedVoices.AddRange(voicesToAppend);
                        // Stored entries get defaults: a Rate of 0 becomes 100, and a missing
                        // LanguageCode is copied from the installed voice with the same TypeName,
                        // staying null if there is none.
                        foreach (Voice voice in definedVoices)
                        {
                            if (voice.Rate == 0)
                                voice.Rate = 100;
                            if (voice.LanguageCode == null)
                                voice.LanguageCode = installedVoices.Find(c => c.TypeName.Equals(voice.TypeName))?.LanguageCode;
                        }
                    }

                    // This pass also reloads installed voices and rebuilds active voices. Errors
                    // in any step are logged, and definedVoices may then be empty or partly
                    // reconciled.
                    LoadRemoveNonEnglishVoices(AppSettings.UseNonEnglishVoices, false);
                }
                catch (Exception ex)
                {
                    Logger.Error("VoiceMgr: LoadDefinedVoices: " + ex.ToString());
                }
            }
        }


        public static Voice GetRandomVoice(double freq = 0)
        {
            // For a positive frequency the voice is remembered in freqVoices: a cached Name still
            // found by GetActiveVoice is returned again, otherwise a fresh draw replaces the
            // entry. Example: two calls with 118.3 return the same voice while it stays active. A
            // zero or negative frequency draws without caching, and a null draw is never cached.
            if (freq > 0)
            {
                Voice voice;
                if (freqVoices.ContainsKey(freq))
                {
                    voice = GetActiveVoice(freqVoices[freq]);
                    if (voice != null)
                        return voice;
                    voice = getRandomVoice();
                    if (voice != null)
                        freqVoices[freq] = voice.Name;
                    return voice;
                }
                else
                {
                    voice = getRandomVoice();
                    if (voice != null)
                    {
                        freqVoices.Add(freq, voice.Name);
                    }
                    return voice;
                }
            }
            return getRandomVoice();
        }


        /// <summary>
        /// Matches either Name or TypeName against the trimmed argument and returns the first hit.
        /// </summary>
        public static Voice GetDefinedVoice(string voiceName)
        {
            return (from c in DefinedVoices where c.Name == voiceName.Trim() || c.TypeName == voiceName.Trim() select c).FirstOrDefault();
        }

        public static Voice GetActiveVoice(string voiceName)
        {
            return (from c in ActiveVoices where c.Name == voiceName.Trim() || c.TypeName == voiceName.Trim() select c).FirstOrDefault();
        }


        internal static Voice getRandomVoice()
        {
            Voice voice = null;
            Random rand = new Random();
            // An empty pool is refilled from ActiveVoices. Voices matching the copilot and ATIS
            // settings by TypeName are removed from the pool by VoiceName and put into
            // availableVoices, so random draws do not reuse them. Names are appended to
            // AvailableVoiceNames without clearing it first.
            if (activeChatVoices.Count == 0)
            {
                activeChatVoices.AddRange(ActiveVoices);
                availableVoices.Clear();

                if (AppSettings.CopilotVoice != null)
                {
                    Voice copilotVoice = ActiveVoices.Find(c => c.TypeName == AppSettings.CopilotVoice.TypeName);
                    if (copilotVoice != null)
                    {
                        int idx = activeChatVoices.RemoveAll(c => c.VoiceName == copilotVoice.VoiceName);
                        if (!availableVoices.Contains(copilotVoice))
                            availableVoices.Add(copilotVoice);
                    }
                }

                if (AppSettings.ATISVoice != null)
                {
                    Voice ATISVoice = ActiveVoices.Find(c => c.TypeName == AppSettings.ATISVoice.TypeName);
                    if (ATISVoice != null)
                    {
                        int idx = activeChatVoices.RemoveAll(c => c.VoiceName == ATISVoice.VoiceName);
                        if (!availableVoices.Contains(ATISVoice))
                            availableVoices.Add(ATISVoice);
                    }
                }

                AvailableVoiceNames.AddRange(from c in activeChatVoices select c.Name);
            }

            // Random indexes are drawn until a usable voice is found; an online SAPI voice failing
            // OnlineSAPIVoiceIsAvailable is removed from the pool and the name list before
            // retrying. If the pool runs out, null is returned and the next call refills it.
            while (activeChatVoices.Count > 0 && voice == null)
            {
                int idx = rand.Next(0, activeChatVoices.Count);
                voice = activeChatVoices[idx];
                if (voice.isOnlineSAPI)
                {
                    if (!OnlineSAPIVoiceIsAvailable(voice))
                    {
                        activeChatVoices.RemoveAll(c => c.VoiceName == voice.VoiceName);
                        AvailableVoiceNames.RemoveAll(c => c == voice.VoiceName);
                        voice = null;
                        continue;
                    }
                }
                voice = activeChatVoices[idx];
            }
            if (voice == null)
                return null;
            if (!availableVoices.Contains(voice))
                availableVoices.Add(voice);
            // The drawn voice leaves the pool, so each pooled voice is handed out once per refill.
            // Example: five active voices, one the copilot's and one the ATIS voice, give a pool
            // of three; three calls return three different voices and the fourth refills the pool.
            activeChatVoices.RemoveAll(c => c.VoiceName == voice.VoiceName);
            AvailableVoiceNames.Remove(voice.VoiceName);
            return voice;
        }
        /// <summary>
        /// Draws from the same pool as GetRandomVoice, so a voice given to an AI pilot is not drawn
        /// again for a controller until the pool is refilled.
        /// </summary>
        public static Voice AssignAIPilotVoice()
        {
            return getRandomVoice();
        }

        /// <summary>
        /// Lists SAPI voice names, skipping any containing "preview" in any letter case, with
        /// duplicates removed.
        /// </summary>
        private static List<string> GetVoices()
        {
            using (SpeechSynthesizer SpeechSynthesizer = new SpeechSynthesizer())
                return SpeechSynthesizer.GetInstalledVoices().Where(a => !a.VoiceInfo.Name.ToLower().Contains("preview")).Select(a => a.VoiceInfo.Name).Distinct().ToList();
        }

        /// <summary>
        /// Every voice from InactiveVoices is flagged active and added to both lists; duplicates
        /// are then removed by TypeName, keeping the first occurrence, so entries already present
        /// win over re-added ones. Reading InactiveVoices loads the lists when empty, and the
        /// result is saved to the definitions file.
        /// </summary>
        public static void ReactivateDeletedVoices()
        {
            InactiveVoices.ForEach(c =>
            {
                c.isActive = true;
                activeVoices.Add(c);
                definedVoices.Add(c);
            });
            definedVoices = definedVoices.DistinctBy(c => c.TypeName).ToList();
            activeVoices = activeVoices.DistinctBy(c => c.TypeName).ToList();
            SaveVoiceDefinitions();
        }
    }
}
