using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P2ADataLinq;

namespace WelmeDor.Panels
{
    /// <summary>
    /// Entry of a transponder code: Accept sets a valid code (four digits 0-7) on the simulator's
    /// transponder. The main window's view model closes the panel on Back and Accept.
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

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
            string code = txtCode.Text.Trim();
            if (code.Length == 4 && code.All(c => c >= '0' && c <= '7'))
                P2ASIM.radioStack.XPDRCode = int.Parse(code);
        }
    }
}
