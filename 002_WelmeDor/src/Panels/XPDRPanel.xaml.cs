using System.Windows.Controls;

namespace WelmeDor.Panels
{
    /// <summary>
    /// Entry of a transponder code. The main window's view model handles Back and Accept.
    /// </summary>
    public partial class XPDRPanel : UserControl
    {
        public XPDRPanel()
        {
            InitializeComponent();
        }

        public void Clear()
        {
            txtCode.Clear();
            txtCode.Focus();
        }
    }
}
