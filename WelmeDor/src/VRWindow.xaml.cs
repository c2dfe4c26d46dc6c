using System.Windows;
using System.Windows.Controls;
using P2ADataLinq;

namespace WelmeDor
{
    /// <summary>
    /// Interaction logic for VRWindow.xaml
    /// </summary>
    public partial class VRWindow : Window
    {
        /// <summary>
        /// The whole layout is defined in XAML.
        /// </summary>
        public VRWindow()
        {
            InitializeComponent();
        }
    }
}
