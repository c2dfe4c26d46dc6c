/*
 * A panel that hosts an EnRouteChartsVM as its data context. The view model gets back-references
 * to this control and to the main window. The mainWindow setter keeps the view model's window
 * reference in step whenever the window is assigned after construction.
 */
using System.Windows;
using System.Windows.Controls;
using P2ADataLinq.Data;
using WelmeDor.ViewModel;


namespace WelmeDor.Panels
{
    /// <summary>
    /// Interaction logic for enroutecharts.xaml
    /// </summary>
    public partial class EnRouteCharts : UserControl
    {//=========================
        EnRouteChartsVM enrouteChartsVM;
        private MainWindow _mainWindow;

        public EnRouteCharts()
        {//------------------
            // The view model is created before InitializeComponent so the XAML bindings find their
            // DataContext already set.
            enrouteChartsVM = new EnRouteChartsVM();
            this.DataContext = enrouteChartsVM;
            enrouteChartsVM.enrouteCharts = this;
            enrouteChartsVM.mainWindow = (MainWindow)this.Parent;
            InitializeComponent();
        }//------------------------------------

        public MainWindow mainWindow
        {
            get => _mainWindow;
            set
            {
                _mainWindow = value;
                // The null check covers assignments made before the constructor has created the
                // view model.
                if (enrouteChartsVM != null)
                {
                    enrouteChartsVM.mainWindow = value;
                }
            }
        }

    }//====================== end of class =================
}//=================== end of namespace ==================
