using System.Windows.Controls;
using WelmeDor.ViewModel;

namespace WelmeDor.Panels
{
    /// <summary>
    /// The map options: its buttons are bound to the main window's view model (its DataContext);
    /// that view model handles the centre-on-route click.
    /// </summary>
    public partial class MapPanel : UserControl
    {
        /// <summary>The main window's view model, set by it when it builds the panel.</summary>
        public VMBase mainWindowVM;

        public MapPanel()
        {
            InitializeComponent();
        }
    }
}
