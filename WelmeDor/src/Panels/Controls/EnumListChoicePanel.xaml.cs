/*
 * Fills a list box with FlightState values sorted by name, and applies a pick to the flight state
 * manager. A pick sets DataMgr.FltStateMgr.State and asks the main window view model to hide the
 * panel. The view model's FltStateSelectionChanging flag gates the handler, so selections made
 * while it is true are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using P2ADataLinq;
using P2AEnums = P2ADataLinq.P2AEnums;
using P2ADataLinq.Data;

using WelmeDor.ViewModel;
using P2ADataLinq.P2AEnums;

namespace WelmeDor.Panels.Controls
{
    /// <summary>
    /// Interaction logic for EnumListChoicePanel.xaml
    /// </summary>
    public partial class EnumListChoicePanel : UserControl
    {
        private MainWindowVM mainWindowVM;
        private Enum _displayEnum;

        public EnumListChoicePanel()
        {
            this.InitializeComponent();
        }

        public EnumListChoicePanel(MainWindowVM vm)
        {
            this.InitializeComponent();
            mainWindowVM = vm;
        }

        public Enum displayEnum
        {
            get { return _displayEnum; }
            set
            {
                _displayEnum = value;
                // The list is always built from FlightState; the assigned enum is only stored.
                listBox.ItemsSource = P2ADataLinq.EnumExtensions.SortEnumByName<FlightState>();
            }
        }

        private void listBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flag is set before the state change and the hide, so selection changes raised
            // while they run do nothing; it is not reset here.
            if (!mainWindowVM.FltStateSelectionChanging)
            {
                mainWindowVM.FltStateSelectionChanging = true;
                // The selected item is cast straight to FlightState, matching the items the list
                // was filled with.
                DataMgr.FltStateMgr.State = (P2AEnums.FlightState)listBox.SelectedItem;
                mainWindowVM.enumFltStateHide();
            }
        }
    }
}
