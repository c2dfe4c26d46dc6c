using System.Windows.Controls;

namespace WelmeDor.Panels
{
    /// <summary>
    /// Entry of a standby COM or NAV frequency. The main window's view model sets the mode and
    /// target, and handles Back and Accept.
    /// </summary>
    public partial class ComNavPanel : UserControl
    {
        public ComNavPanel()
        {
            InitializeComponent();
        }

        /// <summary>"COM" or "NAV", shown as the panel's title.</summary>
        public string PanelMode { get => (string)lblMode.Content; set => lblMode.Content = value; }

        /// <summary>"COMActive", "COMStby" or "NAVActive": which radio Accept sets.</summary>
        public string TargetChannel { get; set; }

        public void Clear()
        {
            txtFreq.Clear();
            txtFreq.Focus();
        }
    }
}
