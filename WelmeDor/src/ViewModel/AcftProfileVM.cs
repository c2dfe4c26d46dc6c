/*
 * A view model for a WPF aircraft profile panel: it lists the profiles held by AircraftProfileMgr,
 * lets the user add, delete and save them, and edits the selected one in place. The constructor
 * keeps the panel, initializes the profile manager and fills the symbol list, then wires four
 * commands. CurrentProfile is the hub: setting it raises notifications for the dependent wrapper
 * properties, writes selections straight into the panel's combo boxes and hands the profile to
 * DataMgr.userAcft. The wrapper properties read and write fields of CurrentProfile and fall back
 * to fixed defaults when it is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using NLog;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using WelmeDor.Panels.FltPlanPanels;
using System.Collections.ObjectModel;
using System.Windows;
using System.Threading.Tasks;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel
{
    /// <summary>
    /// Many setters touch controls on profilePanel directly as well as raising notifications, so
    /// the panel must be set before CurrentProfile or the type properties are changed.
    /// </summary>
    internal class AcftProfileVM : VMBase
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Order matters: the panel is stored first, and LoadAcftSymbols runs before any command
        /// exists and before AircraftProfiles can be read.
        /// </summary>
        public AcftProfileVM(AircraftProfilePanel AcftProfilePanel)
        {
            profilePanel = AcftProfilePanel;

            // Besides filling AcftSymbols, this initializes AircraftProfileMgr from its XML file,
            // so the lazily built AircraftProfiles list sees the loaded profiles on first read.
            LoadAcftSymbols();

            // Each command pairs an action with the predicate that reports whether the button can
            // run.
            AddBtnClickedCommand = new VMCommand(AddBtnClicked, CanClickAddBtn);

            BackBtnClickedCommand = new VMCommand(BackBtnClicked, CanClickBackBtn);

            DeleteBtnClickedCommand = new VMCommand(DeleteBtnClicked, CanClickDeleteBtn);

            SaveBtnClickedCommand = new VMCommand(SaveBtnClicked, CanClickSaveBtn);
        }

        private VMCommand _AddBtnClickedCommand;

        public VMCommand AddBtnClickedCommand
        {
            get
            {
                return _AddBtnClickedCommand;
            }
            set
            {
                // Assigning the same command again returns here without raising a notification.
                if (Equals(_AddBtnClickedCommand, value))
                {
                    return;
                }

                _AddBtnClickedCommand = value;
                RaisePropertyChanged("AddBtnClickedCommand");
            }
        }


        private VMCommand _BackBtnClickedCommand;

        public VMCommand BackBtnClickedCommand
        {
            get
            {
                return _BackBtnClickedCommand;
            }
            set
            {
                if (Equals(_BackBtnClickedCommand, value))
                {
                    return;
                }

                _BackBtnClickedCommand = value;
                RaisePropertyChanged("BackBtnClickedCommand");
            }
        }

        private VMCommand _DeleteBtnClickedCommand;

        public VMCommand DeleteBtnClickedCommand
        {
            get
            {
                return _DeleteBtnClickedCommand;
            }
            set
            {
                if (Equals(_DeleteBtnClickedCommand, value))
                {
                    return;
                }

                _DeleteBtnClickedCommand = value;
                RaisePropertyChanged("DeleteBtnClickedCommand");
            }
        }

        private VMCommand _SaveBtnClickedCommand;

        public VMCommand SaveBtnClickedCommand
        {
            get
            {
                return _SaveBtnClickedCommand;
            }
            set
            {
                if (Equals(_SaveBtnClickedCommand, value))
                {
                    return;
                }

                _SaveBtnClickedCommand = value;
                RaisePropertyChanged("SaveBtnClickedCommand");
            }
        }

        private AircraftProfilePanel _profilePanel;

        /// <summary>
        /// The view this model drives; the CurrentProfile, type and add/delete handlers set
        /// SelectedIndex or SelectedItem on its controls.
        /// </summary>
        public AircraftProfilePanel profilePanel
        {
            get
            {
                return _profilePanel;
            }
            set
            {
                if (Equals(_profilePanel, value))
                {
                    return;
                }

                _profilePanel = value;
                RaisePropertyChanged("profilePanel");
            }
        }

        /// <summary>
        /// Rebuilt from the manager on every read, so it reflects adds and deletes without a
        /// separate notification.
        /// </summary>
        public List<string> AircraftProfileNames
        {
            get
            {
                return AircraftProfileMgr.Profiles.Select(p => p.Name).ToList();
            }
        }

        private ObservableCollection<AircraftProfile> _AircraftProfiles;

        public ObservableCollection<AircraftProfile> AircraftProfiles
        {
            get
            {
                // Filled once from the manager on first read; after that the add and delete
                // handlers keep it in step by changing both this collection and the manager.
                if (_AircraftProfiles == null)
                {
                    _AircraftProfiles = new ObservableCollection<AircraftProfile>();
                    _AircraftProfiles.AddRange(AircraftProfileMgr.Profiles);
                }
                return _AircraftProfiles;
            }
        }

        public string CurrentProfileName
        {
            get
            {
                // Null when no profile is selected.
                return CurrentProfile?.Name;
            }
            set
            {
                // Ordinal comparison, so a change of case alone still counts as a new name.
                if (string.Equals(CurrentProfileName, value, StringComparison.Ordinal))
                {
                    return;
                }

                // With no profile selected the value is dropped, though the notification is still
                // raised and the getter keeps returning null.
                if (CurrentProfile != null)
                {
                    CurrentProfile.Name = value;
                }
                RaisePropertyChanged("CurrentProfileName");
            }
        }

        public AircraftType CurrentAircraftType
        {
            get
            {
                if (CurrentProfile == null)
                {
                    // Default shown when no profile is selected; it matches the type given to new
                    // profiles in AddBtnClicked.
                    return AircraftType.GA_Piston_FixedGear;
                }
                else
                {
                    return CurrentProfile.AcftType;
                }
            }
            set
            {
                if(CurrentAircraftType == value)
                {
                    return;
                }
                // Writes the type directly, without the confirmation and reset to type defaults
                // that SelectedAcftType performs.
                if(CurrentProfile != null)
                {
                    CurrentProfile.AcftType = value;
                }
                RaisePropertyChanged("CurrentAircraftType");
            }
        }

        public bool IsHeavy
        {
            get
            {
                // False when no profile is selected, and a set is then ignored apart from the
                // notification.
                if (_CurrentProfile != null)
                {
                    return _CurrentProfile.IsHeavy;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                if(IsHeavy == value)
                {
                    return;
                }

                if (_CurrentProfile != null)
                {
                    _CurrentProfile.IsHeavy = value;
                }
                RaisePropertyChanged("IsHeavy");
            }
        }

        private AircraftProfile _CurrentProfile;

        public AircraftProfile CurrentProfile
        {
            get
            {
                return _CurrentProfile;
            }
            set
            {
                if (Equals(_CurrentProfile, value))
                {
                    return;
                }

                // These four are raised for any new value, including null, because their getters
                // all depend on the selected profile.
                _CurrentProfile = value;
                RaisePropertyChanged("CurrentProfileName");
                RaisePropertyChanged("CurrentAircraftType");
                RaisePropertyChanged("IsHeavy");
                RaisePropertyChanged("CurrentProfileAcftSymbol");


                // The panel sync, the hand-off to userAcft and the second group of notifications
                // happen only for a non-null profile.
                if (_CurrentProfile != null)
                {
                    _CurrentProfile.NotifyProfileChanged();
                    if (_CurrentProfile.callSignType == P2AEnums.CallSignType.Airline && _CurrentProfile.airline != null)
                    {
                        // FindIndex gives -1 when no airline has that name, which leaves the combo
                        // with no selection.
                        profilePanel.comboAirlines.SelectedIndex = Airlines.FindIndex(a => a.Name == _CurrentProfile.airline.Name);
                    }
                    // The symbol combo is matched by name against AcftSymbols, so a profile whose
                    // symbol name is not among the loaded symbols gets -1.
                    profilePanel.comboAcftSymbol.SelectedIndex = AcftSymbols.FindIndex(s => s.Name == _CurrentProfile.AcftSymbolName);
                    CurrentProfileAcftSymbol = AcftSymbols.Where(s => s.Name == CurrentProfile.AcftSymbolName).FirstOrDefault();
                    if(DataMgr.userAcft != null)
                    {
                        // The active user aircraft follows whichever profile is selected here.
                        DataMgr.userAcft.acftProfile = CurrentProfile;
                    }
                    RaisePropertyChanged("CurrentProfile");
                    RaisePropertyChanged("SelectedAcftType");
                    RaisePropertyChanged("SelectedAcftTypeName");
                    RaisePropertyChanged("CurrentProfileAcftSymbolIndex");
                    RaisePropertyChanged("GAComs");
                    RaisePropertyChanged("GA25kHzComs");
                    RaisePropertyChanged("MilitaryComs");
                }
            }
        }

        public int CurrentProfileAcftSymbolIndex
        {
            get
            {
                // Null or empty symbol names skip the search and report -1, the no-selection index
                // for a selector.
                if(_CurrentProfile != null && _CurrentProfile.AcftSymbolName != null && _CurrentProfile.AcftSymbolName != "")
                {
                    return AcftSymbols.FindIndex(s => s.Name == _CurrentProfile.AcftSymbolName);
                }
                return -1;
            }
        }

        public AcftSymbol CurrentProfileAcftSymbol
        {
            get
            {
                if (CurrentProfile != null)
                {
                    // The profile stores only the symbol's name; the image is found by name here,
                    // giving null when no symbol matches.
                    return AcftSymbols.Where(s => s.Name == CurrentProfile.AcftSymbolName).FirstOrDefault();
                }
                return null;
            }
            set
            {
                if (Equals(CurrentProfileAcftSymbol, value))
                {
                    return;
                }
                // Setting null clears the profile's symbol name; with no profile selected nothing
                // is stored.
                if (value != null && CurrentProfile != null)
                {
                    CurrentProfile.AcftSymbolName = value.Name;
                }
                else if (CurrentProfile != null)
                {
                    CurrentProfile.AcftSymbolName = null;
                }
                RaisePropertyChanged("CurrentProfileAcftSymbol");
            }
        }

        public bool ProfilePopulatesFltPlanValues
        {
            get
            {
                return AppSettings.ProfilePopulatesFltPlanValues;
            }
            set
            {
                if (ProfilePopulatesFltPlanValues == value)
                {
                    return;
                }

                // The setting lives in AppSettings and is written out immediately on each change.
                AppSettings.ProfilePopulatesFltPlanValues = value;
                AppSettings.SaveFltPlanSettings();
                if (value)
                {
                    // When switched on, a new AircraftProfile copied from the current one replaces
                    // it, so later edits go to the new instance and the CurrentProfile setter
                    // re-syncs the panel and userAcft.
                    var temp = new AircraftProfile();
                    temp.Copy(CurrentProfile);
                    CurrentProfile = temp;
                }

                RaisePropertyChanged("ProfilePopulatesFltPlanValues");
            }
        }

        private List<Airline> _Airlines;

        public List<Airline> Airlines
        {
            get
            {
                if (_Airlines == null)
                {
                    // The list reference from CallSignMgr is taken once on first read and kept.
                    _Airlines = CallSignMgr.Airlines;
                }
                return _Airlines;
            }
        }

        public Array ProfileAcftTypes
        {
            get
            {
                // GetValues and GetNames both order members by underlying value, so the same
                // position in this array and in ProfileAcftTypeNames names the same member.
                return Enum.GetValues(typeof(AircraftType));
            }
        }

        public Array ProfileAcftTypeNames
        {
            get
            {
                return Enum.GetNames(typeof(AircraftType));
            }
        }

        public bool AcftTypeSelectionEnabled
        {
            get
            {
                // Type selection is never disabled.
                return true;
            }
        }

        /// <summary>
        /// Runs after the SelectedAcftType setter has returned: the await yields, and the combo is
        /// reset 200 ms later on the UI thread, outside the binding update that called the setter,
        /// then the type notifications are raised so bindings reread the unchanged type.
        /// </summary>
        private async void DelayedSetAcftType(AircraftType type)
        {
            await Task.Delay(200);
            profilePanel.comboAcftType.SelectedItem = type;
            RaisePropertyChanged("SelectedAcftType");
            RaisePropertyChanged("SelectedAcftTypeName");
        }

        public AircraftType SelectedAcftType
        {
            get 
            {
                if(CurrentProfile == null)
                {
                    return AircraftType.GA_Piston_FixedGear;
                }
                return CurrentProfile.AcftType;
            }
            set
            {
                // Also returns when no profile is selected and the value equals the
                // GA_Piston_FixedGear fallback.
                if (SelectedAcftType == value)
                {
                    return;
                }
                if (CurrentProfile != null)
                {
                    if(_CurrentProfile.AcftType != value)
                    {
                        // The warning is skipped while the profile still has the name given by
                        // AddBtnClicked, so a just-added profile changes type without a prompt;
                        // answering No restores the combo to the old type.
                        if ((CurrentProfile.Name != "New Profile") &&
                            MessageBox.Show("This will change all the settings to the default settings for the type you select.\n Do you want to contine?", "Profile Change Warning", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                        {
                            DelayedSetAcftType(_CurrentProfile.AcftType);
                            return;
                        }

                        // Builds the manager's default profile for the new type and carries over
                        // only the identity fields below; every other field, airline included,
                        // takes the default's value. For example, a profile named N123 moved to
                        // another type keeps its name, tail number and symbol but gets that type's
                        // default settings.
                        var tempProfile = AircraftProfileMgr.GetProfile("New Profile", value);
                        tempProfile.Name = CurrentProfile.Name;
                        tempProfile.ManufacturerName = CurrentProfile.ManufacturerName;
                        tempProfile.Model = CurrentProfile.Model;
                        tempProfile.TailNumber = CurrentProfile.TailNumber;
                        tempProfile.FlightNumber = CurrentProfile.FlightNumber;
                        tempProfile.AcftSymbolName = CurrentProfile.AcftSymbolName;
                        tempProfile.callSignType = CurrentProfile.callSignType;
                        tempProfile.GACallSign = CurrentProfile.GACallSign;
                        tempProfile.MilitaryCallSign = CurrentProfile.MilitaryCallSign;
                        tempProfile.AcftType = value;
                        // Copying into the existing object rather than replacing it keeps the same
                        // instance in the manager's list, in AircraftProfiles and in
                        // DataMgr.userAcft.
                        CurrentProfile.Copy(tempProfile);
                        RaisePropertyChanged("CurrentProfile");
                        RaisePropertyChanged("SelectedAcftType");
                        RaisePropertyChanged("SelectedAcftTypeName");
                        RaisePropertyChanged("CurrentProfileAcftSymbolIndex");
                        RaisePropertyChanged("GAComs");
                        RaisePropertyChanged("GA25kHzComs");
                        RaisePropertyChanged("MilitaryComs");
                    }
                }
            }
        }

        public string SelectedAcftTypeName
        {
            get
            {
                if(CurrentProfile == null)
                {
                    // Shown when no profile is selected.
                    return "None";
                }

                return Enum.GetName(typeof(AircraftType), CurrentProfile.AcftType);
            }
            set
            {
                if (string.Equals(SelectedAcftTypeName, value, StringComparison.Ordinal))
                {
                    return;
                }

                if (CurrentProfile != null)
                {
                    // Enum.Parse is case-sensitive here and throws for a name that is not an
                    // AircraftType member; the type is set directly, without resetting settings to
                    // type defaults.
                    CurrentProfile.AcftType = (AircraftType)Enum.Parse(typeof(AircraftType), value);
                    profilePanel.comboAcftType.SelectedItem = CurrentProfile.AcftType;
                }
                RaisePropertyChanged("SelectedAcftTypeName");
            }
        }

        /// <summary>
        /// Starts as an empty list so LoadAcftSymbols can add to it from the constructor; adds
        /// raise no notification, only replacing the whole list does.
        /// </summary>
        private List<AcftSymbol> _AcftSymbols = new List<AcftSymbol>();
        public List<AcftSymbol> AcftSymbols
        {
            get
            {
                return _AcftSymbols;
            }
            set
            {
                if (Equals(AcftSymbols, value))
                {
                    return;
                }

                _AcftSymbols = value;
                RaisePropertyChanged("CurrentProfileAcftSymbolIndex");
                RaisePropertyChanged("CurrentProfileAcftSymbol");
                RaisePropertyChanged("AcftSymbols");
            }
        }

        private void LoadAcftSymbols()
        {
            // Loads the profiles from AircraftProfiles.xml before anything reads
            // AircraftProfileMgr.Profiles.
            AircraftProfileMgr.Init("AircraftProfiles.xml");
            // Twenty symbols follow, four aircraft families in five colours each; the Name is the
            // key saved in AircraftProfile.AcftSymbolName and the pack URIs point to images in the
            // application's resources.
            AcftSymbols.Add(new AcftSymbol { Name = "Airline-Black", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftAirlineBlack.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "Airline-Blue", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftAirlineBlue.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "Airline-Magenta", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftAirlineMagenta.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "Airline-Red", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftAirlineRed.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "Airline-Gold", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftAirlineGold.png")) });

            AcftSymbols.Add(new AcftSymbol { Name = "BizJet-Black", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftBizJetBlack.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "BizJet-Blue", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftBizJetBlue.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "BizJet-Magenta", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftBizJetMagenta.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "BizJet-Red", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftBizJetRed.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "BizJet-Gold", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftBizJetGold.png")) });

            AcftSymbols.Add(new AcftSymbol { Name = "Fighter-Black", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftFighterBlack.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "Fighter-Blue", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftFighterBlue.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "Fighter-Magenta", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftFighterMagenta.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "Fighter-Red", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftFighterRed.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "Fighter-Gold", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftFighterGold.png")) });

            AcftSymbols.Add(new AcftSymbol { Name = "GA-Black", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftGABlack.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "GA-Blue", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftGABlue.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "GA-Magenta", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftGAMagenta.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "GA-Red", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftGARed.png")) });
            AcftSymbols.Add(new AcftSymbol { Name = "GA-Gold", Img = new BitmapImage(new Uri("pack://application:,,,/Resources/AcftGAGold.png")) });
        }

        private async void AddBtnClicked()
        {
            // Every new profile starts as the manager's default for GA_Piston_FixedGear under the
            // name New Profile, which also lets its first type change skip the confirmation.
            var newProfile = AircraftProfileMgr.GetProfile("New Profile", AircraftType.GA_Piston_FixedGear);
            AircraftProfileMgr.AddProfile(newProfile);
            // The file is written immediately, so the new profile persists even if Save is never
            // pressed.
            AircraftProfileMgr.SaveProfiles();
            AircraftProfiles.Add(newProfile);
            RaisePropertyChanged("AircraftProfiles");
            // The await yields to the dispatcher so the list box can show the new item before it
            // is selected; the view model and the list box selection are then set to the same
            // profile.
            await Task.Delay(100);
            CurrentProfile = newProfile;
            profilePanel.lbProfiles.SelectedItem = CurrentProfile;
        }

        private bool CanClickAddBtn()
        {
            return true;
        }

        private void DeleteBtnClicked()
        {
            if (CurrentProfile != null)
            {
                // The list box index is read before removal, so after deletion the profile that
                // moves into that slot becomes current; -1, meaning nothing selected, is treated
                // as 0.
                int index = profilePanel.lbProfiles.SelectedIndex;
                if (MessageBox.Show("This will permanently delete this profile. Are you sure?", "Profile Deletion Warning", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    AircraftProfileMgr.DeleteProfile(CurrentProfile);
                    AircraftProfiles.Remove(CurrentProfile);
                    RaisePropertyChanged("AircraftProfiles");
                    if (index < 0)
                    {
                        index = 0;
                    }

                    // Example: deleting index 2 of five profiles leaves four and selects the one
                    // formerly at index 3; deleting index 4 leaves four, no item has index 4, and
                    // CurrentProfile is not reassigned.
                    if (AircraftProfiles.Count > index)
                    {
                        CurrentProfile = AircraftProfiles[index];
                    }
                }
            }
        }

        private bool CanClickDeleteBtn()
        {
            // Delete is enabled only while a profile is selected.
            return (CurrentProfile != null);
        }

        private void SaveBtnClicked()
        {
            // Edits made through the wrapper properties go straight into the profile objects, so
            // this single call writes all of them, not only the current one.
            if(CurrentProfile != null)
            {
                AircraftProfileMgr.SaveProfiles();
            }
        }
        
        private bool CanClickSaveBtn()
        {
            return true;
        }

        private void BackBtnClicked()
        {
            // Hands the selected profile, possibly null, to the user aircraft, as the
            // CurrentProfile setter also does for non-null values.
            if (DataMgr.userAcft != null)
            {
                DataMgr.userAcft.acftProfile = CurrentProfile;
            }
        }

        private bool CanClickBackBtn()
        {
            return true;
        }
    }
}
