/*
 * Hosts the airport procedures view and hands its state to an AptProceduresVM that serves as its
 * data context. The constructor links the view model back to this control and, after
 * InitializeComponent, gives it the PDF viewer. Any exception in construction is logged and not
 * rethrown. The ICAO and mainWindow properties forward to the view model.
 */
using GMap.NET.WindowsPresentation;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using WelmeDor.Map;
using WelmeDor.Panels.Keyboards;
using WelmeDor.Utilities;
using WelmeDor.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using P2ADataLinq.P2AEnums;
using System.Timers;

namespace WelmeDor.Panels.AptInfo
{
    public partial class AptProcedures : UserControl
    {
        private static readonly NLog.Logger Log = NLog.LogManager.GetCurrentClassLogger();

        internal AptProceduresVM aptProceduresVM;
        MainWindow _mainWindow;

        public AptProcedures()
        {
            try
            {
                aptProceduresVM = new AptProceduresVM();
                this.DataContext = aptProceduresVM;
                aptProceduresVM.aptProcedures = this;
                aptProceduresVM.mainWindow = (MainWindow)this.Parent;

                InitializeComponent();

                // The viewer is created by InitializeComponent, so this assignment has to follow
                // that call.
                aptProceduresVM.moonPDFPanel = moonPDFViewer;
            }
            catch (Exception Ex)
            {
                Log.Error("Error in AptProcedures constructor: \n" + Ex.ToString());
            }
        }

        public MainWindow mainWindow
        {
            get { return _mainWindow; }
            // The null check covers a constructor that failed before the view model was made.
            set { _mainWindow = value;  if(aptProceduresVM!=null) aptProceduresVM.mainWindow=value; }
        } 

        #region Propertied

        public string ICAO
        {
            // ICAO has no storage here; reads and writes go to the view model.
            get { return aptProceduresVM.ICAO; }
            set { aptProceduresVM.ICAO = value; }
        }


        #endregion
    }
}
