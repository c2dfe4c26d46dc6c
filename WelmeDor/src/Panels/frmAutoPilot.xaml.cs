/*
 * An always-on-top window showing autopilot state through an AutoPilotVM data context. The view
 * model receives a reference back to this window. Callers set mainWindow themselves.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using WelmeDor.ViewModel;

namespace WelmeDor.Panels
{
    /// <summary>
    /// Interaction logic for frmAutoPilot.xaml
    /// </summary>
    public partial class FrmAutoPilot : Window
    {//=============================
        public AutoPilotVM autoPilotVM;
        public MainWindow mainWindow;
        public FrmAutoPilot()
        {//-----------------------------------------------------//
            autoPilotVM = new AutoPilotVM();
            this.DataContext = autoPilotVM;
            InitializeComponent();
            // The back-reference is set after InitializeComponent, so the view model sees a window
            // whose named XAML elements already exist.
            autoPilotVM.frmAutoPilot = this;
            this.Topmost = true;
        }//-------------------------------------------------------

    }//==================== end of class ==================
}//=================== end of namespace =======================
