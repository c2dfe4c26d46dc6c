/*
 * Sets up a settings panel for voice editing that shows different controls for adding or editing a
 * voice than for restoring an inactive one. The constructor binds the panel to the given
 * VoiceEditorVM. ConfigureForAction must be called with the chosen action before the panel is
 * used. It switches visibility and enabled state, and the save button's label, to match that
 * action.
 */
using P2ADataLinq.Speech;
using System.Linq;
using System.Windows.Controls;

namespace WelmeDor.Panels.Settings
{
	/// <summary>
	/// Interaction logic for VoiceEditorPanel.xaml
	/// </summary>
	public partial class VoiceEditorPanel : UserControl
	{
		/// <summary>
		/// The view model is set as DataContext before InitializeComponent, so the controls are
		/// created with it already in place as their binding source.
		/// </summary>
		public VoiceEditorPanel(VoiceEditorVM voiceEditorVM)
		{
			DataContext = voiceEditorVM;
			InitializeComponent();
		}

		/// <summary>
		/// Action strings are matched exactly and case-sensitively; any other value leaves every
		/// control as it was.
		/// </summary>
		public void ConfigureForAction(string action)
		{
			if (action == "Add" || action == "Edit")
			{
				txtEditVoiceName.Visibility = System.Windows.Visibility.Visible;
				txtInactiveVoiceName.Visibility = System.Windows.Visibility.Collapsed;

				// If a defined voice already has the current voice's TypeName, the name box and
				// installed-voice choice are locked; an unmatched TypeName unlocks them.
				if (VoiceMgr.DefinedVoices.Any(x => x.TypeName == (DataContext as VoiceEditorVM).CurrentEditVoice.TypeName))
				{
					txtEditVoiceName.IsEnabled = false;
					InstalledVoicePanel.IsEnabled = false;
				}
				else
				{
					txtEditVoiceName.IsEnabled = true;
					InstalledVoicePanel.IsEnabled = true;
				}

				(DataContext as VoiceEditorVM).EnableVoiceDefinition = false;
				btnSave.Content = "Save";
				InstalledVoicePanel.Visibility = System.Windows.Visibility.Visible;
				InactiveVoicePanel.Visibility = System.Windows.Visibility.Collapsed;
				lblVoiceSpeed.Visibility = System.Windows.Visibility.Visible;
				numVoiceSpeed.Visibility = System.Windows.Visibility.Visible;

				// Only IBM voices show pitch; Hidden, unlike Collapsed, keeps the pitch row's
				// layout space.
				if ((DataContext as VoiceEditorVM).CurrentEditVoice.type == VoiceType.IBM)
				{
					lblVoiceEditPitch.Visibility = System.Windows.Visibility.Visible;
					numVoiceEditPitch.Visibility = System.Windows.Visibility.Visible;
					numVoiceSpeed.Increment = 10M;
				}
				else
				{
					lblVoiceEditPitch.Visibility = System.Windows.Visibility.Hidden;
					numVoiceEditPitch.Visibility = System.Windows.Visibility.Hidden;
					numVoiceSpeed.Increment = 10M;
				}
			}
			else if (action == "Undelete")
			{
				(DataContext as VoiceEditorVM).LoadInactiveVoices();
				// Inactive voices are loaded before their panel is shown, and speed and pitch are
				// hidden in this mode.
				txtEditVoiceName.Visibility = System.Windows.Visibility.Collapsed;
				txtInactiveVoiceName.Visibility = System.Windows.Visibility.Visible;
				InstalledVoicePanel.Visibility = System.Windows.Visibility.Collapsed;
				InactiveVoicePanel.Visibility = System.Windows.Visibility.Visible;
				(DataContext as VoiceEditorVM).EnableVoiceDefinition = false;
				lblVoiceSpeed.Visibility = System.Windows.Visibility.Hidden;
				numVoiceSpeed.Visibility = System.Windows.Visibility.Hidden;
				lblVoiceEditPitch.Visibility = System.Windows.Visibility.Hidden;
				numVoiceEditPitch.Visibility = System.Windows.Visibility.Hidden;
				btnSave.Content = "UnDelete";
			}
		}
	}
}
