using System.Windows;

namespace WelmeDor.Panels
{
    /// <summary>
    /// The frequency list (FreqPanel) in a window of its own.
    /// </summary>
    public partial class WinFreqs : Window
    {
        public WinFreqs()
        {
            InitializeComponent();
        }
    }
}
