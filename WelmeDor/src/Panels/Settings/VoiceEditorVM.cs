/*
 * Backs the voice settings panel. It copies the speech voice lists held by VoiceMgr into
 * observable collections for binding, keeps the chosen copilot and ATIS voice names in
 * AppSettings, and drives a fly-in editor for adding, editing and undeleting voices. Most list
 * properties fill themselves on first read by copying from VoiceMgr, and the Load methods rebuild
 * them after VoiceMgr changes. Edits work on a cloned Voice held in CurrentEditVoice;
 * SaveEditVoice branches on VoiceEditAction, writes the result into VoiceMgr's lists, saves with
 * SaveVoiceDefinitions and closes the editor. AppSettings changes arrive through
 * onAppSettingsPropertyChanged, which reloads lists and reassigns ATC controller voices that are
 * no longer active.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using WelmeDor.Utilities;
using WelmeDor.ViewModel;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.Panels.Settings
{
  public class VoiceEditorVM : VMBase
  {
    #region Properties

    /// <summary>
    /// One speech manager, built with a null argument, speaks every test phrase from this panel.
    /// </summary>
    SpeechMgr speechMgr = new SpeechMgr(null);

    /// <summary>
    /// Backing list for the copilot voice picker. It starts empty, so the first read of
    /// DefinedCopilotVoices fills it.
    /// </summary>
    private ObservableCollection<Voice> _DefinedCopilotVoices = new ObservableCollection<Voice>();

    /// <summary>
    /// Backing list for the ATIS voice picker, filled from the active voices the same way as the
    /// copilot list.
    /// </summary>
    private ObservableCollection<Voice> _DefinedATISVoices = new ObservableCollection<Voice>();
    
    /// <summary>
    /// Local copy of VoiceMgr.DefinedVoices. It keeps entries that DeleteVoice flagged inactive,
    /// which CanUndeleteVoice and LoadInactiveVoices scan for.
    /// </summary>
    private ObservableCollection<Voice> _DefinedVoices = new ObservableCollection<Voice>();

    public ObservableCollection<Voice> DefinedCopilotVoices
    {
      get
      {
        // An empty list counts as not loaded, so while no voices are active every read calls
        // LoadCopilotVoices again.
        if (_DefinedCopilotVoices.Count == 0)
        {
          LoadCopilotVoices();
        }
        return _DefinedCopilotVoices;
      }
      set
      {
        if (Equals(DefinedCopilotVoices, value))
          return;

        _DefinedCopilotVoices = value;
        // CopilotVoice is resolved against this list, so its binding is refreshed along with the
        // list.
        RaisePropertyChanged("CopilotVoice");
        RaisePropertyChanged("DefinedCopilotVoices");
      }
    }

    public bool DisplayCurrentRandomVoiceName
    {
      get { return AppSettings.DisplayCurrentRandomVoiceName; }
      set
      {
        if (DisplayCurrentRandomVoiceName == value)
          return;
        AppSettings.DisplayCurrentRandomVoiceName = value;
        RaisePropertyChanged("DisplayCurrentRandomVoiceName");
      }
    }

    /// <summary>
    /// Rebuilds the copilot list from VoiceMgr.ActiveVoices. If the stored copilot name is blank or
    /// matches no voice, it falls back to the first voice. For example, a saved name whose voice
    /// was deleted is replaced by the first active voice's name, which is then written to
    /// AppSettings and saved.
    /// </summary>
    public void LoadCopilotVoices()
    {
      // A new collection is created instead of clearing the old one, so views bound to the old
      // instance only see the change through the notification below.
      _DefinedCopilotVoices = new ObservableCollection<Voice>();
      foreach (var voice in VoiceMgr.ActiveVoices)
      {
        _DefinedCopilotVoices.Add(voice);
      }
      RaisePropertyChanged("DefinedCopilotVoices");
      // With no active voices, the stored name is left untouched.
      if (_DefinedCopilotVoices.Count > 0)
      {
        if (string.IsNullOrEmpty(SelectedCopilotName) || !_DefinedCopilotVoices.Any(x => x.Name == SelectedCopilotName))
        {
          SelectedCopilotName = _DefinedCopilotVoices[0].Name;
        }
      }

      RaisePropertyChanged("CopilotVoice");
    }

    /// <summary>
    /// The copilot choice is kept by name in AppSettings rather than by Voice reference, so it
    /// survives list reloads. Each change is saved at once with SaveVoiceSettings.
    /// </summary>
    public string SelectedCopilotName
    {
      get { return AppSettings.CopilotVoiceName; }
      set
      {
        if (string.Equals(SelectedCopilotName, value))
          return;
        AppSettings.CopilotVoiceName = value;
        AppSettings.SaveVoiceSettings();
        RaisePropertyChanged("DefinedCopilotVoices");
        RaisePropertyChanged("CopilotVoice");
        RaisePropertyChanged("SelectedCopilotName");
      }
    }

    /// <summary>
    /// Resolves the selected copilot name against the list and yields null when no voice has that
    /// name. Setting null stores an empty name.
    /// </summary>
    public Voice CopilotVoice
    {
      get
      {
        // Reading DefinedCopilotVoices here can trigger a lazy load, which may itself reassign
        // SelectedCopilotName before the lookup runs.
        return DefinedCopilotVoices.Where(v => v.Name == SelectedCopilotName).FirstOrDefault();
      }
      set
      {
        if (Equals(CopilotVoice, value))
          return;

        if (value != null)
          SelectedCopilotName = value.Name;
        else
          SelectedCopilotName = "";

        RaisePropertyChanged("CopilotVoice");
      }
    }

    /// <summary>
    /// Same lazy pattern as the copilot list, but tied to AppSettings.ATISVoiceName.
    /// </summary>
    public ObservableCollection<Voice> DefinedATISVoices
    {
      get
      {
        if (_DefinedATISVoices.Count == 0)
        {
          LoadATISVoices();
        }
        return _DefinedATISVoices;
      }
      set
      {
        if (Equals(DefinedATISVoices, value))
          return;

        _DefinedATISVoices = value;
        RaisePropertyChanged("ATISVoice");
        RaisePropertyChanged("DefinedATISVoices");
      }
    }

    /// <summary>
    /// Does the same as LoadCopilotVoices for the ATIS picker: copies the active voices and falls
    /// back to the first one when the stored ATIS name is empty or unmatched.
    /// </summary>
    public void LoadATISVoices()
    {
      _DefinedATISVoices = new ObservableCollection<Voice>();
      foreach (var voice in VoiceMgr.ActiveVoices)
      {
        _DefinedATISVoices.Add(voice);
      }
      RaisePropertyChanged("DefinedATISVoices");
      if (_DefinedATISVoices.Count > 0)
      {
        if (string.IsNullOrEmpty(SelectedATISName) || !_DefinedATISVoices.Any(x => x.Name == SelectedATISName))
        {
          SelectedATISName = _DefinedATISVoices[0].Name;
        }
      }

      RaisePropertyChanged("ATISVoice");
    }

    public string SelectedATISName
    {
      get { return AppSettings.ATISVoiceName; }
      set
      {
        if (string.Equals(SelectedATISName, value))
          return;
        AppSettings.ATISVoiceName = value;
        AppSettings.SaveVoiceSettings();
        RaisePropertyChanged("DefinedATISVoices");
        RaisePropertyChanged("ATISVoice");
        RaisePropertyChanged("SelectedATISName");
      }
    }

    /// <summary>
    /// Resolves SelectedATISName to a Voice. Setting null stores an empty name, which the next
    /// LoadATISVoices call replaces with the first voice if any voices exist.
    /// </summary>
    public Voice ATISVoice
    {
      get
      {
        return DefinedATISVoices.Where(v => v.Name == SelectedATISName).FirstOrDefault();
      }
      set
      {
        if (Equals(ATISVoice, value))
          return;

        if (value != null)
          SelectedATISName = value.Name;
        else
          SelectedATISName = "";

        RaisePropertyChanged("ATISVoice");
      }
    }

    /// <summary>
    /// Local copies of VoiceMgr's installed and active voice lists, used for binding.
    /// </summary>
    private ObservableCollection<Voice> _InstalledVoices = new ObservableCollection<Voice>();
    private ObservableCollection<Voice> _ActiveVoices = new ObservableCollection<Voice>();

    /// <summary>
    /// Asks VoiceMgr to reload its active list and copies it. The current selection is kept if it
    /// is still in the list; otherwise a voice is reselected by index or the first voice is taken.
    /// </summary>
    public void LoadActiveVoices()
    {
      _ActiveVoices = new ObservableCollection<Voice>();
      VoiceMgr.LoadActiveVoices();
      foreach (var voice in VoiceMgr.ActiveVoices)
      {
        _ActiveVoices.Add(voice);
      }

      if (_ActiveVoices.Count > 0)
      {
        // If the old selection is missing but a voice with the same name exists,
        // SelectedVoiceIndex finds that voice by name and it becomes the selection. A null
        // selection gives index -1, so the first voice is taken.
        if (SelectedVoice == null || !ActiveVoices.Contains(SelectedVoice))
        {
          if (SelectedVoiceIndex >= 0 && SelectedVoiceIndex < ActiveVoices.Count)
            SelectedVoice = ActiveVoices[SelectedVoiceIndex];
          else
            SelectedVoice = _ActiveVoices[0];
        }
      }

      RaisePropertyChanged("ActiveVoices");
    }

    public ObservableCollection<Voice> DefinedVoices
    {
      get
      {
        // An empty list triggers LoadDefinedVoices, as with the other lazily filled lists.
        if (_DefinedVoices.Count == 0)
        {
          LoadDefinedVoices();
        }
        return _DefinedVoices;
      }
      set
      {
        if (Equals(DefinedVoices, value))
          return;

        _DefinedVoices = value;
        RaisePropertyChanged("DefinedVoices");
      }
    }

    public ObservableCollection<Voice> InstalledVoices
    {
      // On first read, asks VoiceMgr to scan installed voices, passing the non-English setting,
      // and copies the result. Later reads return the cached list until ReloadVoices or
      // OnVoiceMgrPropertyChanged refills it.
      get
      {
        if (_InstalledVoices.Count == 0)
        {
          VoiceMgr.LoadInstalledVoices(AppSettings.UseNonEnglishVoices);
          foreach (var voice in VoiceMgr.InstalledVoices)
          {
            _InstalledVoices.Add(voice);
          }
        }
        return _InstalledVoices;
      }
      set
      {
        if (Equals(InstalledVoices, value))
          return;

        _InstalledVoices = value;
        RaisePropertyChanged("InstalledVoices");
      }
    }

    public ObservableCollection<Voice> ActiveVoices
    {
      get
      {
        // Loading here also picks a SelectedVoice, so reading ActiveVoices can change the
        // selection.
        if (_ActiveVoices.Count == 0)
        {
          LoadActiveVoices();
        }
        return _ActiveVoices;
      }
      set
      {
        if (Equals(ActiveVoices, value))
          return;

        _ActiveVoices = value;
        RaisePropertyChanged("SelectedVoiceIndex");
        RaisePropertyChanged("ActiveVoices");

      }
    }

    /// <summary>
    /// Reloads VoiceMgr's defined voices and replaces the local collection. It raises no
    /// notification itself, so callers that need the view updated raise DefinedVoices afterwards.
    /// </summary>
    public void LoadDefinedVoices()
    {
      _DefinedVoices = new ObservableCollection<Voice>();
      VoiceMgr.LoadDefinedVoices();
      foreach (var voice in VoiceMgr.DefinedVoices)
      {
        _DefinedVoices.Add(voice);
      }
    }

    /// <summary>
    /// Copies whichever VoiceMgr list the property name refers to into the matching local
    /// collection. It clears in place, so bound views keep the same instance. Other property names
    /// are ignored.
    /// </summary>
    void OnVoiceMgrPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "DefinedVoices":
          _DefinedVoices.Clear();
          foreach (var voice in VoiceMgr.DefinedVoices)
          {
            _DefinedVoices.Add(voice);
          }
          break;
        case "InstalledVoices":
          _InstalledVoices.Clear();
          foreach (var voice in VoiceMgr.InstalledVoices)
          {
            _InstalledVoices.Add(voice);
          }
          break;
        case "ActiveVoices":
          _ActiveVoices.Clear();
          foreach (var voice in VoiceMgr.ActiveVoices)
          {
            _ActiveVoices.Add(voice);
          }
          break;
      }

    }

    /// <summary>
    /// Voice-source switches rebuild every list through ReloadVoices. The non-English switch
    /// instead asks VoiceMgr to add or remove those voices and rebuilds only the active and copilot
    /// lists.
    /// </summary>
    private void onAppSettingsPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "UseAWSVoices":
          ReloadVoices();
          break;
        case "UseStandardPollyVoices":
        case "UseNeuralPollyVoices":
        case "EnableAllVoices":
          ReloadVoices();
          break;
        case "UseNonEnglishVoices":
        {
          VoiceMgr.LoadRemoveNonEnglishVoices(AppSettings.UseNonEnglishVoices, true);

          // New instances replace the lists, so bindings refresh through the notifications raised
          // below rather than through collection change events.
          _ActiveVoices = new ObservableCollection<Voice>();
          _DefinedCopilotVoices = new ObservableCollection<Voice>();
          VoiceMgr.ActiveVoices.ForEach(v => _ActiveVoices.Add(v));
          VoiceMgr.ActiveVoices.ForEach(v => _DefinedCopilotVoices.Add(v));

          RaisePropertyChanged("ActiveVoices");
          RaisePropertyChanged("DefinedCopilotVoices");

          break;
        }
      }

      //If any controllers were configured to use a specific voice that is now unavailable,
      //then re-assign using an existing (valid) voice
      var ctrls = DataMgr.ATCControllers.Where(c => c.Voice != null && !_ActiveVoices.Any(v => v.TypeName == c.Voice.TypeName)).ToList();
      // This check runs after the switch for every AppSettings property, not just the voice ones.
      // Voices are matched by TypeName against the local active list, and controllers with no
      // voice are skipped. Each stale controller gets a random voice chosen for its frequency.
      if (ctrls.Count > 0)
      {
        ctrls.ForEach(c => c.Voice = VoiceMgr.GetRandomVoice(c.Freq));
      }
    }

    public bool UseNonEnglishVoices
    {
      get { return AppSettings.UseNonEnglishVoices; }
      set
      {
        if (UseNonEnglishVoices == value)
          return;

        AppSettings.UseNonEnglishVoices = value;
        RaisePropertyChanged("UseNonEnglishVoices");
      }
    }

    /// <summary>
    /// Position of the selected voice in ActiveVoices, matched by Name; -1 when nothing is selected
    /// or the name is absent. The setter accepts -1 or an index within ActiveVoices.
    /// </summary>
    public int SelectedVoiceIndex
    {
      get
      {
        if (ActiveVoices == null || SelectedVoice == null)
          return -1;
        return ActiveVoices.ToList().FindIndex(x => x.Name == SelectedVoice.Name);
      }
      set
      {
        if (value == -1)
          SelectedVoice = null;
        else
          SelectedVoice = ActiveVoices[value];
        RaisePropertyChanged("ActiveVoices");
        RaisePropertyChanged("SelectedVoiceIndex");
      }
    }

    /// <summary>
    /// Position the last deleted voice held in VoiceMgr.ActiveVoices, which DeleteVoice uses to
    /// choose the next selection.
    /// </summary>
    private int _DeletedVoiceIndex;

    public int DeletedVoiceIndex
    {
      get { return _DeletedVoiceIndex; }
      set
      {
        if (_DeletedVoiceIndex == value)
          return;

        _DeletedVoiceIndex = value;
        RaisePropertyChanged("DeletedVoiceIndex");
      }
    }

    private Voice _SelectedVoice;

    /// <summary>
    /// Changing the selection notifies every derived display property (index, speed, pitch and
    /// volume) so they refresh together.
    /// </summary>
    public Voice SelectedVoice
    {
      get
      {
        return _SelectedVoice;
      }
      set
      {
        if (Equals(_SelectedVoice, value))
          return;

        _SelectedVoice = value;
        RaisePropertyChanged("ActiveVoices");
        RaisePropertyChanged("SelectedVoiceIndex");
        RaisePropertyChanged("SelectedVoicePitch");
        RaisePropertyChanged("SelectedVoice");
        RaisePropertyChanged("SelectedVoiceSpeed");
        RaisePropertyChanged("SelectedVoiceVolume");

      }
    }

    public int DefaultVoiceVolume
    {
      get { return AppSettings.DefaultVoiceVolume; }
      set
      {
        if (DefaultVoiceVolume == value)
          return;
        AppSettings.DefaultVoiceVolume = value;
        RaisePropertyChanged("DefaultVoiceVolume");
      }
    }

    /// <summary>
    /// The selected voice's rate as text, or a dash placeholder when nothing is selected.
    /// </summary>
    public string SelectedVoiceSpeed
    {
      get
      {
        if (SelectedVoice == null)
          return "- - - -";
        return SelectedVoice.Rate.ToString();
      }
    }

    /// <summary>
    /// Pitch is shown offset by 100: a stored pitch of -20 displays as 80, and 0 displays as 100.
    /// CurrentEditVoicePitchDisplay uses the same offset.
    /// </summary>
    public string SelectedVoicePitch
    {
      get
      {
        if (SelectedVoice == null)
          return "- - - -";
        return (SelectedVoice.Pitch + 100).ToString();
      }
    }

    public string SelectedVoiceVolume
    {
      get
      {
        if (SelectedVoice == null)
          return "- - - -";
        return SelectedVoice.Volume.ToString();
      }
    }
    #endregion

    #region Commands
    /// <summary>
    /// Pairs each command with its action and availability check; runs once from the constructor.
    /// The editor Test command shares the Save check, so testing is offered whenever saving is.
    /// </summary>
    void LoadCommands()
    {
      AddVoiceCommand = new VMCommand(AddVoice, CanAddVoices);
      ApplyDefaultVolumeToAllCommand = new VMCommand(ApplyDefaultVolumeToAll, CanApplyDefaultVolumeToAll);
      EditVoiceCommand = new VMCommand(EditVoice, CanEditVoices);
      DeleteVoiceCommand = new VMCommand(DeleteVoice, CanDeleteVoice);
      UndeleteVoiceCommand = new VMCommand(UndeleteVoice, CanUndeleteVoice);
      TestVoiceCommand = new VMCommand(TestVoice, CanTestVoices);
      TestCopilotVoiceCommand = new VMCommand(TestCopilotVoice, CanTestCopilotVoices);
      ReloadVoicesCommand = new VMCommand(ReloadVoices, CanReloadVoices);
      ReloadDeletedVoicesCommand = new VMCommand(ReloadDeletedVoices, CanReloadDeletedVoices);
      LaunchMSVoiceInstallerCommand = new VMCommand(LaunchMSVoiceInstaller, CanLaunchMSVoiceInstaller);

      LaunchMSNaturalVoiceInstallerCommand = new VMCommand(LaunchMSNaturalVoiceInstaller, CanLaunchMSNaturalVoiceInstaller);

      VoiceEditorCancelCommand = new VMCommand(CancelEditVoice, CanCancelEditVoice);
      VoiceEditorSaveCommand = new VMCommand(SaveEditVoice, CanSaveEditVoice);
      VoiceEditorTestCommand = new VMCommand(TestEditVoice, CanSaveEditVoice);

    }

    public VMCommand AddVoiceCommand
    {
      get { return _AddVoiceCommand; }
      set
      {
        if (Equals(_AddVoiceCommand, value))
          return;
        _AddVoiceCommand = value;
        RaisePropertyChanged("AddVoiceCommand");
      }
    }

    public VMCommand ApplyDefaultVolumeToAllCommand
    {

      get { return _ApplyDefaultVolumeToAllCommand; }
      set
      {
        if (Equals(_ApplyDefaultVolumeToAllCommand, value))
          return;
        _ApplyDefaultVolumeToAllCommand = value;
        RaisePropertyChanged("ApplyDefaultVolumeToAllCommand");
      }
    }

    public VMCommand EditVoiceCommand
    {
      get { return _EditVoiceCommand; }
      set
      {
        if (Equals(_EditVoiceCommand, value))
          return;
        _EditVoiceCommand = value;
        RaisePropertyChanged("EditVoiceCommand");
      }
    }

    public VMCommand DeleteVoiceCommand
    {
      get { return _DeleteVoiceCommand; }
      set
      {
        if (Equals(_DeleteVoiceCommand, value))
          return;
        _DeleteVoiceCommand = value;
        RaisePropertyChanged("DeleteVoiceCommand");
      }
    }

    public VMCommand UndeleteVoiceCommand
    {
      get { return _UndeleteVoiceCommand; }
      set
      {
        if (Equals(_UndeleteVoiceCommand, value))
          return;
        _UndeleteVoiceCommand = value;
        RaisePropertyChanged("UndeleteVoiceCommand");
      }
    }

    public VMCommand TestVoiceCommand
    {

      get { return _TestVoiceCommand; }
      set
      {
        if (Equals(_TestVoiceCommand, value))
          return;
        _TestVoiceCommand = value;
        RaisePropertyChanged("TestVoiceCommand");
      }
    }

    public VMCommand TestCopilotVoiceCommand
    {
      get { return _TestCopilotVoiceCommand; }
      set
      {
        if (Equals(_TestCopilotVoiceCommand, value))
          return;

        _TestCopilotVoiceCommand = value;
        RaisePropertyChanged("TestCopilotVoiceCommand");
      }
    }

    public VMCommand ReloadVoicesCommand
    {
      get { return _ReloadVoicesCommand; }
      set
      {
        if (Equals(_ReloadVoicesCommand, value))
          return;
        _ReloadVoicesCommand = value;
        RaisePropertyChanged("ReloadVoicesCommand");
      }
    }

    public VMCommand ReloadDeletedVoicesCommand
    {
      get { return _ReloadDeletedVoicesCommand; }
      set
      {
        if (Equals(_ReloadDeletedVoicesCommand, value))
          return;
        _ReloadDeletedVoicesCommand = value;
        RaisePropertyChanged("ReloadDeletedVoicesCommand");
      }
    }

    public VMCommand LaunchMSVoiceInstallerCommand
    {
      get { return _LaunchMSVoiceInstallerCommand; }
      set
      {
        if (Equals(_LaunchMSVoiceInstallerCommand, value))
          return;
        _LaunchMSVoiceInstallerCommand = value;
        RaisePropertyChanged("LaunchMSVoiceInstallerCommand");
      }
    }

    public VMCommand LaunchMSNaturalVoiceInstallerCommand
    {
      get { return _LaunchMSNaturalVoiceInstallerCommand; }
      set
      {
        if (Equals(_LaunchMSNaturalVoiceInstallerCommand, value))
          return;
        _LaunchMSNaturalVoiceInstallerCommand = value;
        RaisePropertyChanged("LaunchMSNaturalVoiceInstallerCommand");
      }
    }

    public VMCommand VoiceEditorCancelCommand
    {
      get { return _VoiceEditorCancelCommand; }
      set
      {
        if (Equals(_VoiceEditorCancelCommand, value))
          return;
        _VoiceEditorCancelCommand = value;
        RaisePropertyChanged("VoiceEditorCancelCommand");
      }
    }

    public VMCommand VoiceEditorSaveCommand
    {
      get { return _VoiceEditorSaveCommand; }
      set
      {
        if (Equals(_VoiceEditorSaveCommand, value))
          return;
        _VoiceEditorSaveCommand = value;
        RaisePropertyChanged("VoiceEditorSaveCommand");
      }
    }

    public VMCommand VoiceEditorTestCommand
    {
      get { return _VoiceEditorTestCommand; }
      set
      {
        if (Equals(_VoiceEditorTestCommand, value))
          return;
        _VoiceEditorTestCommand = value;
        RaisePropertyChanged("VoiceEditorTestCommand");
      }
    }

    #endregion

    /// <summary>
    /// Host panel whose gridSettingsMain receives the voice editor. It must be assigned before
    /// CreateVoiceEditorPanel runs, which the add, edit and undelete commands trigger.
    /// </summary>
    public static SettingsPanel settingsPanel { get; set; }

    /// <summary>
    /// Bound to the editor's rate control. It reads 100 when no voice is being edited, and writes
    /// go straight to CurrentEditVoice, so a voice must be in edit before the value is set.
    /// </summary>
    public int CurrentEditVoiceRate
    {
      get
      {
        if (CurrentEditVoice != null)
          return CurrentEditVoice.Rate;
        return 100;
      }
      set
      {
        if (CurrentEditVoiceRate == value)
          return;
        CurrentEditVoice.Rate = value;
        RaisePropertyChanged("CurrentEditVoiceRate");
      }
    }

    /// <summary>
    /// Stored pitch of the edited voice. Each change also refreshes the offset display value.
    /// </summary>
    public int CurrentEditVoicePitch
    {
      get
      {
        if (CurrentEditVoice != null)
          return CurrentEditVoice.Pitch;
        return 100;
      }
      set
      {
        if (CurrentEditVoicePitch == value)
          return;
        CurrentEditVoice.Pitch = value;
        RaisePropertyChanged("CurrentEditVoicePitchDisplay");
        RaisePropertyChanged("CurrentEditVoicePitch");
      }
    }

    /// <summary>
    /// Pitch as shown in the editor: the stored pitch plus 100. Setting 130 stores a pitch of 30
    /// through CurrentEditVoicePitch.
    /// </summary>
    public int CurrentEditVoicePitchDisplay
    {
      get { return CurrentEditVoicePitch + 100; }
      set
      {
        if (CurrentEditVoicePitchDisplay == value)
          return;
        CurrentEditVoicePitch = value - 100;
        RaisePropertyChanged("CurrentEditVoicePitchDisplay");
      }
    }

    public int CurrentEditVoiceVolume
    {
      get
      {
        if (CurrentEditVoice != null)
          return CurrentEditVoice.Volume;
        return 100;
      }
      set
      {
        if (CurrentEditVoiceVolume == value)
          return;
        CurrentEditVoice.Volume = value;
        RaisePropertyChanged("CurrentEditVoiceVolume");
      }
    }

    /// <summary>
    /// Renames the voice being edited. With no voice in edit the value is dropped, but a change
    /// notification is still raised.
    /// </summary>
    public string CurrentEditVoiceName
    {
      get
      {
        if (CurrentEditVoice != null)
          return CurrentEditVoice.Name;
        return string.Empty;
      }
      set
      {
        if (string.Equals(CurrentEditVoiceName, value))
          return;
        if (CurrentEditVoice != null)
          CurrentEditVoice.Name = value;
        RaisePropertyChanged("CurrentEditVoiceName");
      }
    }

    /// <summary>
    /// Name of the voice picked in the undelete list, shown as "." when none is picked. Setting it
    /// renames that voice object directly.
    /// </summary>
    public string SelectedInactiveVoiceName
    {
      get
      {
        if (SelectedInactiveVoice != null)
          return SelectedInactiveVoice.Name;
        return ".";
      }
      set
      {
        if (string.Equals(SelectedInactiveVoiceName, value))
          return;
        if (SelectedInactiveVoice != null)
          SelectedInactiveVoice.Name = value;
        RaisePropertyChanged("SelectedInactiveVoiceName");
      }
    }

    private VMCommand _AddVoiceCommand;
    private VMCommand _ApplyDefaultVolumeToAllCommand;
    private VMCommand _EditVoiceCommand;
    private VMCommand _DeleteVoiceCommand;
    private VMCommand _UndeleteVoiceCommand;
    private VMCommand _TestVoiceCommand;
    private VMCommand _TestCopilotVoiceCommand;
    private VMCommand _ReloadVoicesCommand;
    private VMCommand _ReloadDeletedVoicesCommand;
    private VMCommand _LaunchMSVoiceInstallerCommand;
    private VMCommand _LaunchMSNaturalVoiceInstallerCommand;


    private VMCommand _VoiceEditorCancelCommand;
    private VMCommand _VoiceEditorSaveCommand;
    private VMCommand _VoiceEditorTestCommand;

    /// <summary>
    /// The editor panel and its fly-in animator are built once by CreateVoiceEditorPanel and reused
    /// for every add, edit and undelete.
    /// </summary>
    private VoiceEditorPanel voiceEditorPanel;
    private ControlFlyIn voiceEditorFlyIn;
    /// <summary>
    /// Holds "Add", "Edit" or "Undelete", set by the command that opened the editor. SaveEditVoice
    /// treats any other value as an edit.
    /// </summary>
    private string VoiceEditAction;

    private Voice _CurrentEditVoice;

    /// <summary>
    /// Commands are created before subscribing to AppSettings. Voice lists are not loaded here but
    /// on the first read of their properties.
    /// </summary>
    public VoiceEditorVM()
    {
      LoadCommands();
      AppSettings.PropertyChanged += onAppSettingsPropertyChanged;
    }


    private bool CanReloadVoices()
    {
      return true;
    }

    /// <summary>
    /// Full refresh: rescans installed voices, reloads defined and active voices in VoiceMgr and
    /// the local lists, then rebuilds both pickers, which may reset the copilot and ATIS names.
    /// Definitions are saved last. LoadDefinedVoices and LoadActiveVoices call VoiceMgr's loaders
    /// again, so those loads run twice per reload.
    /// </summary>
    private void ReloadVoices()
    {
      VoiceMgr.LoadInstalledVoices(AppSettings.UseNonEnglishVoices);
      _InstalledVoices.Clear();
      foreach (var voice in VoiceMgr.InstalledVoices)
      {
        _InstalledVoices.Add(voice);
      }
      RaisePropertyChanged("InstalledVoices");
      VoiceMgr.LoadDefinedVoices();
      LoadDefinedVoices();
      VoiceMgr.LoadActiveVoices();
      LoadActiveVoices();
      LoadCopilotVoices();
      LoadATISVoices();
      VoiceMgr.SaveVoiceDefinitions();
    }

    private bool CanReloadDeletedVoices()
    {
      return true;
    }

    /// <summary>
    /// Reactivates deleted voices through VoiceMgr. Clearing the selection first makes
    /// SelectedVoiceIndex return -1, so LoadActiveVoices selects the first active voice.
    /// </summary>
    private void ReloadDeletedVoices()
    {
      VoiceMgr.ReactivateDeletedVoices();
      SelectedVoice = null;
      LoadActiveVoices();
      LoadCopilotVoices();
    }

    private bool CanLaunchMSVoiceInstaller()
    {
      return true;
    }

    /// <summary>
    /// Starts the installer expected next to the executable. Any failure to start is caught and
    /// ignored, so nothing is reported to the user.
    /// </summary>
    private void LaunchMSVoiceInstaller()
    {
      try
      {
        System.Diagnostics.Process.Start(Helper.ExecutablePath + "\\VoicesInstaller.exe");
      }
      catch
      {

      }
    }

    private bool CanLaunchMSNaturalVoiceInstaller()
    {
      return true;
    }

    /// <summary>
    /// Opens the natural voice installer window modally and on top, blocking until it closes.
    /// </summary>
    private void LaunchMSNaturalVoiceInstaller()
    {
      var  naturalVoiceInstallLauncher = new NaturalVoiceInstallLauncher()
      {
        Topmost = true,
        Top = System.Windows.Application.Current.MainWindow.Top,
        Left = System.Windows.Application.Current.MainWindow.Left,
        WindowStartupLocation = WindowStartupLocation.CenterScreen
      };
      naturalVoiceInstallLauncher.ShowDialog();
    }

    private bool CanEditVoice()
    {
      return SelectedVoice != null && SelectedVoice.type == VoiceType.SAPI;
    }

    private bool CanCancelEditVoice()
    {
      return true;
    }

    /// <summary>
    /// Closes the editor without writing anything back; the edited copy stays in CurrentEditVoice.
    /// </summary>
    private void CancelEditVoice()
    {
      voiceEditorFlyIn.FlyOut();
      EnableVoiceDefinition = true;
    }

    /// <summary>
    /// Replacing the edited voice refreshes every editor field bound through the CurrentEditVoice
    /// wrappers, including the base voice picker.
    /// </summary>
    public Voice CurrentEditVoice
    {
      get
      {
        return _CurrentEditVoice;
      }
      set
      {
        if (Equals(_CurrentEditVoice, value))
          return;
        _CurrentEditVoice = value;

        RaisePropertyChanged("CurrentEditVoiceRate");
        RaisePropertyChanged("CurrentEditVoicePitch");
        RaisePropertyChanged("CurrentEditVoicePitchDisplay");
        RaisePropertyChanged("CurrentEditVoiceVolume");
        RaisePropertyChanged("CurrentEditVoiceName");
        RaisePropertyChanged("CurrentEditVoiceVoice");
        RaisePropertyChanged("CurrentEditVoice");

      }
    }

    /// <summary>
    /// Save and editor Test are available while a voice is being edited or an inactive voice is
    /// picked for undelete.
    /// </summary>
    public bool CanSaveEditVoice()
    {
      return CurrentEditVoice != null || SelectedInactiveVoice != null;
    }

    /// <summary>
    /// Commits the editor according to VoiceEditAction, then saves definitions, raises list
    /// notifications and closes the editor. A duplicate name on Add returns early and leaves the
    /// editor open.
    /// </summary>
    private void SaveEditVoice()
    {
      if (VoiceEditAction == "Add")
      {
        // Names must be unique across both installed and defined voices. The string comparison is
        // exact and case-sensitive.
        if (VoiceMgr.InstalledVoices.Any(v => v.Name == CurrentEditVoice.Name) || VoiceMgr.DefinedVoices.Any(v => v.Name == CurrentEditVoice.Name))
        {
          MessageBox.Show("This voice name is a duplicate.  Change the name and try to save again, or cancel the Add operation.", "Invalid or Duplicate Name", MessageBoxButton.OK);
          return;
        }
        CurrentEditVoice.isActive = true;
        VoiceMgr.DefinedVoices.Add(CurrentEditVoice);
        // Each local list getter may first load itself from VoiceMgr, if it is empty, before this
        // add happens.
        DefinedVoices.Add(CurrentEditVoice);
        ActiveVoices.Add(CurrentEditVoice);
        DefinedCopilotVoices.Add(CurrentEditVoice);

        SelectedVoice = CurrentEditVoice;
      }
      else if (VoiceEditAction == "Undelete")
      {
        if (SelectedInactiveVoice != null)
        {
          SelectedInactiveVoice.isActive = true;
          VoiceMgr.ActiveVoices.Add(SelectedInactiveVoice);
          Voice invI;
          // The defined entry is matched by TypeName rather than Name and is flagged active too,
          // so the flag is kept when definitions are saved.
          if ((invI = VoiceMgr.DefinedVoices.Find(Voice => Voice.TypeName == SelectedInactiveVoice.TypeName)) != null)
            invI.isActive = true;

          ActiveVoices.Add(SelectedInactiveVoice);
          DefinedCopilotVoices.Add(SelectedInactiveVoice);
          SelectedVoice = SelectedInactiveVoice;

        }
      }
      else
      {

        // Finds the stored definition by the selected voice's name as it was before the rename,
        // then copies the edited fields into it. If no definition has that name nothing is
        // changed, but the editor still saves and closes.
        var voce = VoiceMgr.DefinedVoices.Where(v => v.Name == SelectedVoice.Name).FirstOrDefault();
        if (voce != null)
        {
          voce.Name = CurrentEditVoice.Name;
          voce.VoiceName = CurrentEditVoice.VoiceName;
          voce.Rate = CurrentEditVoice.Rate;
          voce.Pitch = CurrentEditVoice.Pitch;
          voce.Volume = CurrentEditVoice.Volume;

          // The edited copy becomes the selection, and its fields now match the updated
          // definition.
          SelectedVoice = CurrentEditVoice;
        }
      }

      VoiceMgr.SaveVoiceDefinitions();
      RaisePropertyChanged("DefinedVoices");
      RaisePropertyChanged("ActiveVoices");
      RaisePropertyChanged("DefinedCopilotVoices");

      voiceEditorFlyIn.FlyOut();

      EnableVoiceDefinition = true;
    }

    /// <summary>
    /// Speaks a sample phrase with a new Voice built from the editor's values, including type and
    /// Polly voice id, so unsaved settings can be heard.
    /// </summary>
    private void TestEditVoice()
    {
      var voice = new Voice()
      {
        Name = CurrentEditVoice.Name,
        VoiceName = CurrentEditVoice.VoiceName,
        Rate = CurrentEditVoice.Rate,
        Volume = CurrentEditVoice.Volume,
        Pitch = CurrentEditVoice.Pitch,
        type = CurrentEditVoice.type,
        pollyVoiceIdValue = CurrentEditVoice.pollyVoiceIdValue
      };

      speechMgr.SpeakPhrase("This is " + voice.Name + " I will be one of your random voices.", voice);
    }

    Voice _SelectedInactiveVoice;

    ObservableCollection<Voice> _InactiveVoices;

    /// <summary>
    /// Base voice chosen in the editor, looked up by VoiceName. Choosing one replaces
    /// CurrentEditVoice with a clone of it, which discards the name, rate, pitch and volume entered
    /// so far. Choosing null keeps the current edit.
    /// </summary>
    public Voice CurrentEditVoiceVoice
    {
      get
      {
        if (CurrentEditVoice != null && !string.IsNullOrEmpty(CurrentEditVoice.VoiceName))
          return VoiceMgr.GetDefinedVoice(CurrentEditVoice.VoiceName);
        return null;
      }
      set
      {
        if (Equals(CurrentEditVoiceVoice, value))
          return;
        if (value != null)
          CurrentEditVoice = value.Clone();
        RaisePropertyChanged("CurrentEditVoiceVoice");
      }
    }

    /// <summary>
    /// False while the editor is open for Edit; set back to true when the editor closes.
    /// </summary>
    private bool _EnableVoiceDefinition = true;

    public bool EnableVoiceDefinition
    {
      get { return _EnableVoiceDefinition; }
      set
      {
        if (_EnableVoiceDefinition == value)
          return;
        _EnableVoiceDefinition = value;
        RaisePropertyChanged("EnableVoiceDefinition");
      }
    }

    private bool CanAddVoices()
    {
      return SelectedVoice != null;
    }

    /// <summary>
    /// Builds the editor once, starting at zero width and anchored bottom-left, and adds it to the
    /// settings grid. Later calls return immediately.
    /// </summary>
    private void CreateVoiceEditorPanel()
    {
      if (voiceEditorPanel != null)
        return;

      voiceEditorPanel = new VoiceEditorPanel(this);

      voiceEditorFlyIn = new ControlFlyIn();

      voiceEditorPanel.Width = 0;
      voiceEditorPanel.HorizontalAlignment = HorizontalAlignment.Left;
      voiceEditorPanel.VerticalAlignment = VerticalAlignment.Bottom;
      voiceEditorPanel.Margin = new Thickness(10, 0, 0, 30);

      settingsPanel.gridSettingsMain.Children.Add(voiceEditorPanel);
    }

    /// <summary>
    /// Starts a new definition named "New Name" at the default volume. When a voice is selected, it
    /// starts instead as a copy of that voice renamed "New Voice".
    /// </summary>
    private void AddVoice()
    {
      CreateVoiceEditorPanel();
      VoiceEditAction = "Add";
      CurrentEditVoice = new Voice();
      CurrentEditVoice.Name = "New Name";
      CurrentEditVoice.Volume = AppSettings.DefaultVoiceVolume;
      voiceEditorPanel.InstalledVoicePanel.Visibility = Visibility.Visible;
      voiceEditorPanel.InactiveVoicePanel.Visibility = Visibility.Collapsed;
      //Set defaults to the currently selected voice, if any
      if (SelectedVoice != null)
      {
        CurrentEditVoice = SelectedVoice.Clone();
        CurrentEditVoice.Name = "New Voice";

      }

      RaisePropertyChanged("CurrentEditVoiceVoiceName");
      RaisePropertyChanged("CurrentEditVoiceName");
      RaisePropertyChanged("CurrentEditVoiceVolume");
      RaisePropertyChanged("CurrentEditVoiceRate");
      RaisePropertyChanged("CurrentEditVoicePitch");

      CreateVoiceEditorPanel();
      // A zero-width panel is treated as closed and is flown in from the bottom. Otherwise the
      // open editor is closed, so the command acts as a toggle.
      if (voiceEditorPanel.Width == 0)
      {
        voiceEditorPanel.ConfigureForAction(VoiceEditAction);
        voiceEditorFlyIn.FlyIn(settingsPanel, voiceEditorPanel, P2AEnums.FlyInFromLocation.Bottom, 300, 250);
      }
      else
      {
        EnableVoiceDefinition = true;
        voiceEditorFlyIn.FlyOut();
      }
    }

    private bool CanEditVoices()
    {
      return SelectedVoice != null;
    }

    /// <summary>
    /// Edits a clone of the selected voice, so changes reach the stored definition only through
    /// SaveEditVoice. Voice definition controls are disabled while the editor is open.
    /// </summary>
    private void EditVoice()
    {
      VoiceEditAction = "Edit";
      CurrentEditVoice = SelectedVoice.Clone();

      CreateVoiceEditorPanel();
      EnableVoiceDefinition = false;
      if (voiceEditorPanel.Width == 0)
      {
        voiceEditorPanel.ConfigureForAction(VoiceEditAction);
        voiceEditorFlyIn.FlyIn(settingsPanel, voiceEditorPanel, P2AEnums.FlyInFromLocation.Bottom, 300, 250);
        RaisePropertyChanged("CurrentEditVoice");

        RaisePropertyChanged("CurrentEditVoiceName");
        RaisePropertyChanged("CurrentEditVoiceVolume");
        RaisePropertyChanged("CurrentEditVoiceRate");
        RaisePropertyChanged("CurrentEditVoicePitch");
      }
      else
      {
        EnableVoiceDefinition = true;
        voiceEditorFlyIn.FlyOut();
      }
    }

    private bool CanDeleteVoice()
    {
      return SelectedVoice != null;
    }

    /// <summary>
    /// Marks the voice inactive instead of removing its definition, so it can be undeleted later,
    /// and records its position to choose the next selection.
    /// </summary>
    private void DeleteVoice()
    {
      if (SelectedVoice != null)
      {
        SelectedVoice.isActive = false;
        DeletedVoiceIndex = VoiceMgr.ActiveVoices.FindIndex(x => x.Name == SelectedVoice.Name);
        VoiceMgr.ActiveVoices.Remove(SelectedVoice);
        var voce = VoiceMgr.DefinedVoices.Where(v => v.Name == SelectedVoice.Name).FirstOrDefault();
        if (voce != null)
          voce.isActive = false;
        VoiceMgr.SaveVoiceDefinitions();

        LoadActiveVoices();
        LoadCopilotVoices();
        LoadDefinedVoices();

        // Keeps the selection at the same position after removal. For example, with five voices,
        // deleting index 2 selects the voice that moved into index 2. Deleting index 4 leaves four
        // voices; index 4 then equals the count, so index 3 is selected.
        if (DeletedVoiceIndex >= 0 && DeletedVoiceIndex < ActiveVoices.Count)
          SelectedVoice = ActiveVoices.ElementAtOrDefault(DeletedVoiceIndex);
        else if (DeletedVoiceIndex == ActiveVoices.Count)
          SelectedVoice = ActiveVoices.ElementAtOrDefault(DeletedVoiceIndex - 1);
        else
          SelectedVoice = ActiveVoices[0];

        // Raised even when the setter above found no change.
        RaisePropertyChanged("SelectedVoice");
      }
    }

    private bool CanUndeleteVoice()
    {
      // Reads the local defined list, loading it on demand, and allows undelete only when some
      // definition is inactive.
      return DefinedVoices.Any(v => v.isActive == false);
    }

    public Voice SelectedInactiveVoice
    {
      get { return _SelectedInactiveVoice; }
      set
      {
        if (Equals(_SelectedInactiveVoice, value))
          return;
        _SelectedInactiveVoice = value;
        RaisePropertyChanged("SelectedInactiveVoiceName");
        RaisePropertyChanged("SelectedInactiveVoice");
      }
    }

    public ObservableCollection<Voice> InactiveVoices
    {
      get { return _InactiveVoices; }
      set
      {
        if (Equals(_InactiveVoices, value))
          return;
        _InactiveVoices = value;
        RaisePropertyChanged("InactiveVoices");
      }
    }

    /// <summary>
    /// Opens the editor in Undelete mode with a fresh list copied from VoiceMgr.InactiveVoices. If
    /// that list is empty, nothing happens.
    /// </summary>
    private void UndeleteVoice()
    {
      if (VoiceMgr.InactiveVoices.Count > 0)
      {
        InactiveVoices = new ObservableCollection<Voice>();
        foreach (var v in VoiceMgr.InactiveVoices)
        {
          InactiveVoices.Add(v);
        }

        VoiceEditAction = "Undelete";
        CreateVoiceEditorPanel();
        if (voiceEditorPanel.Width == 0)
        {
          voiceEditorPanel.ConfigureForAction(VoiceEditAction);
          voiceEditorFlyIn.FlyIn(settingsPanel, voiceEditorPanel, P2AEnums.FlyInFromLocation.Bottom, 300, 250);
          RaisePropertyChanged("CurrentEditVoice");

          RaisePropertyChanged("CurrentEditVoiceName");
          RaisePropertyChanged("CurrentEditVoiceVolume");
          RaisePropertyChanged("CurrentEditVoiceRate");
          RaisePropertyChanged("CurrentEditVoicePitch");
        }
        else
        {
          EnableVoiceDefinition = true;
          voiceEditorFlyIn.FlyOut();
        }
      }
    }

    private bool CanTestVoices()
    {
      return SelectedVoice != null;
    }

    private void TestVoice()
    {
      // Speaks with the selected voice object itself, so its current rate, pitch and volume are
      // used.
      speechMgr.SpeakPhrase("This is " + SelectedVoice.Name + " I will be one of your random voices.", SelectedVoice);
    }

    private bool CanTestCopilotVoices()
    {
      return CopilotVoice != null;
    }

    private void TestCopilotVoice()
    {
      // CopilotVoice is resolved from the stored copilot name each time it is read.
      speechMgr.SpeakPhrase("This is " + CopilotVoice.Name + " I will be your copilot today.", CopilotVoice);
    }

    private bool CanApplyDefaultVolumeToAll()
    {
      return true;
    }

    /// <summary>
    /// Overwrites the volume of every defined voice with the default, saves, and reloads the local
    /// lists. A default of zero or less leaves all voices unchanged.
    /// </summary>
    private void ApplyDefaultVolumeToAll()
    {
      if (DefaultVoiceVolume > 0)
      {
        foreach (var v in VoiceMgr.DefinedVoices)
        {
          v.Volume = DefaultVoiceVolume;
        }
        VoiceMgr.SaveVoiceDefinitions();
        LoadDefinedVoices();
        LoadActiveVoices();
      }
    }

    /// <summary>
    /// Builds the undelete list from local defined voices flagged inactive. UndeleteVoice, by
    /// contrast, copies VoiceMgr.InactiveVoices.
    /// </summary>
    internal void LoadInactiveVoices()
    {
      InactiveVoices = new ObservableCollection<Voice>();
      InactiveVoices.AddRange(DefinedVoices.Where(v => v.isActive == false));
    }

  }

}
