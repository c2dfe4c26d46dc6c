using System.Windows;
using System.Windows.Controls;

namespace WelmeDor
{
    /// <summary>
    /// Interaction logic for ATCOnlyWindow.xaml
    /// </summary>
    public partial class ATCOnlyWindow : Window
    {
        /// <summary>
        /// A window that holds only the ATC scroll area; its layout is defined entirely in XAML.
        /// </summary>
        public ATCOnlyWindow()
        {
            InitializeComponent();
        }
    }
}
