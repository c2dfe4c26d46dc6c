/*
 * A WPF panel for editing an aircraft profile, backed by an AcftProfileVM that is created here and
 * set as the data context. A ring-colour picker writes the chosen colour into the current
 * profile's two ring colour fields. The airline list is fetched from CallSignMgr once and then
 * cached, and the symbol combo box passes its selection to the view model.
 */
using NLog;
using P2ADataLinq;
using P2ADataLinq.Data;
using WelmeDor.ViewModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace WelmeDor.Panels.FltPlanPanels
{
    /// <summary>
    /// Interaction logic for AircraftProfilePanel.xaml
    /// </summary>
    public partial class AircraftProfilePanel : UserControl
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "") { this.PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName)); }
        private List<AircraftProfile> Profiles;
        private List<AcftSymbol> _AcftSymbols = new List<AcftSymbol>();

        internal AcftProfileVM acftProfileVM { get; set; }

        public AircraftProfilePanel()
        {
            // The view model gets this panel and becomes the DataContext before
            // InitializeComponent, so XAML bindings resolve against it as soon as the markup
            // loads.
            acftProfileVM = new AcftProfileVM(this);
            DataContext = acftProfileVM;


            InitializeComponent();
        }




        public List<AcftSymbol> AcftSymbols
        {
            get
            {
                // Hands out the backing list itself, which starts empty, so callers that add items
                // change the panel's own list.
                return _AcftSymbols;
            }
        }
        private void rectRingColor_MouseUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.ColorDialog cd = new System.Windows.Forms.ColorDialog();
            // Cancelling the dialog leaves both the preview fill and the profile unchanged.
            if (cd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The WinForms colour is copied channel by channel into a WPF colour; its string
                // form is "#AARRGGBB", for example "#FFFF0000" for opaque red.
                Brush br = new SolidColorBrush(Color.FromArgb(cd.Color.A, cd.Color.R, cd.Color.G, cd.Color.B));

                rectRingColor.Fill = br;
                acftProfileVM.CurrentProfile.Ring1_Color = br.ToString();
                acftProfileVM.CurrentProfile.Ring2_Color = br.ToString();

            }
        }

        private List<Airline> _Airlines;
        public List<Airline> Airlines
        {
            get
            {
                // If CallSignMgr.Airlines gives null, the lookup is retried on every read;
                // otherwise the first non-null list is kept for good.
                if (_Airlines == null)
                {
                    _Airlines = CallSignMgr.Airlines;
                }
                return _Airlines;
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {

        }

        private void comboAcftSymbol_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Every selection change is written straight through to the view model's current
            // symbol.
            acftProfileVM.CurrentProfileAcftSymbol = (AcftSymbol) comboAcftSymbol.SelectedItem;
        }
    }
}
