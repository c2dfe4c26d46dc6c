using System.Windows.Controls;

namespace WelmeDor.Panels.Keyboards
{
    /// <summary>
    /// Interaction logic for NumericKeypad.xaml
    /// </summary>
    public partial class NumericKeypad : UserControl
    {
        public NumericKeypad()
        {
            InitializeComponent();
        }
    }
}
