/*
 * Lists an airport's ATC controllers as a stack of toggle buttons and lets the user load one
 * controller's frequency into the simulator's standby COM radio. Assigning airport rebuilds the
 * stack through ShowFreqs, which also clears activeCtlr. Clicking a button makes it the only
 * checked one and records its controller in activeCtlr, and btnLoad then sends that controller's
 * frequency string to P2ASIM.radioStack. btnLoad is re-enabled from the sim connection state when
 * a controller is picked, when the radio stack reports a "Connected" change and when the panel
 * becomes visible.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;

namespace WelmeDor.Panels.AptInfo
{
    /// <summary>
    /// Interaction logic for AptFreqPanel.xaml
    /// </summary>
    public partial class AptFreqPanel : UserControl
    {
        /// <summary>
        /// Looked up once in the constructor and applied to every button ShowFreqs creates.
        /// </summary>
        private Style btnStyle;

        /// <summary>
        /// Replaced in ShowFreqs by the list the current airport returns, so it only describes the
        /// airport last shown.
        /// </summary>
        List<P2ADataLinq.DataModel.ATCController> Ctlrs = new List<P2ADataLinq.DataModel.ATCController>();
        /// <summary>
        /// Controller of the checked button. It is null after every rebuild until a button is
        /// clicked, and btnLoad_Click does nothing while it is null.
        /// </summary>
        public P2ADataLinq.DataModel.ATCController activeCtlr;
        private string activeCtlrName = "";

        public AptFreqPanel()
        {
            InitializeComponent();
            btnStyle = this.FindResource("MetalToggleButton") as Style;
        }

        Airport _airport = null;
        /// <summary>
        /// Every assignment rebuilds the buttons, even for the same airport. Assigning null keeps
        /// the old buttons and title because ShowFreqs returns early.
        /// </summary>
        internal Airport airport
        {
            get => _airport;
            set
            {
                _airport = value;
                ShowFreqs();
                if (airport != null)
                    lblTitleStr.Content = airport.IcaoCode + " - Frequencies";
            }
        }

        internal void ShowFreqs()
        {
            if (airport == null) { return; }

            StackPanel sp = new StackPanel();
            // Cleared so that Load cannot send a frequency picked for the previously shown
            // airport.
            activeCtlr = null;
            this.Ctlrs = airport.Controllers;
            // With no controllers, a single placeholder button is shown. It has a null Tag and no
            // Click handler, so nothing can be selected.
            if (Ctlrs.Count == 0)
            {
                ToggleButton btn = new ToggleButton()
                {
                    Content = "No Controllers for " + airport.IcaoCode,
                    Style = this.btnStyle,
                    Tag = null,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    Height = 30,
                    Padding = new Thickness(10, 4, 10, 4),
                    Foreground = System.Windows.Media.Brushes.Aqua,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    FontSize = 12,
                };
                sp.Children.Add(btn);

                // The return skips the controller loop, leaving the placeholder as the only child.
                this.scrollVwr.Content = sp;
                return;
            }

            foreach (P2ADataLinq.DataModel.ATCController ctlr in Ctlrs)
            {
                // Tag carries the controller so that the click handler can recover it from the
                // button.
                ToggleButton btn = new ToggleButton()
                {
                    Content = ctlr.DisplayName + " " + ctlr.FrequencyStr,
                    Style = this.btnStyle,
                    Tag = ctlr,
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    Height = 30,
                    Padding = new Thickness(10, 4, 10, 4),
                    Foreground = System.Windows.Media.Brushes.Aqua,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    FontSize = 12,
                };
                btn.Click += onCtlrBtnClicked;
                sp.Children.Add(btn);
            }

            // Replacing the content discards the previous buttons together with their checked
            // state.
            this.scrollVwr.Content = sp;
        }

        /// <summary>
        /// ToggleButton flips its own state before Click is raised. Unchecking everything and then
        /// forcing this button on makes the stack act like a radio group, and clicking the already
        /// checked button leaves it checked.
        /// </summary>
        private void onCtlrBtnClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = (ToggleButton)sender;
            ClearCheckedButtons();
            btn.IsChecked = true;

            ATCController ctlr = (ATCController)btn.Tag;

            // A button with a null Tag leaves activeCtlr and btnLoad unchanged.
            if (ctlr == null) { return; }
            activeCtlr = ctlr;
            btnLoad.IsEnabled = P2ASIM.IsConnected;
        }
        /// <summary>
        /// The cast to ToggleButton holds because ShowFreqs puts only ToggleButtons into the
        /// StackPanel it assigns to scrollVwr.
        /// </summary>
        private void ClearCheckedButtons()
        {
            if (this.scrollVwr.Content == null) { return; }

            StackPanel sp = (StackPanel)this.scrollVwr.Content;
            foreach (object o in sp.Children)
            {
                ToggleButton tb = (ToggleButton)o;
                tb.IsChecked = false;
            }
        }

        /// <summary>
        /// The frequency goes to the standby COM slot, not the active one.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            if (P2ASIM.radioStack != null && activeCtlr != null)
            {
                P2ASIM.radioStack.SetStbyComFreq(activeCtlr.FrequencyStr);
            }
        }
        /// <summary>
        /// Only "Connected" changes matter. Load is enabled only when both the radio stack and
        /// P2ASIM report a connection. activeCtlr is not checked here because btnLoad_Click checks
        /// it.
        /// </summary>
        public void onRadioStack_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Connected") return; // catch loss of simconnect link
            if (P2ASIM.radioStack.IsConnected)
            {
                this.btnLoad.IsEnabled = P2ASIM.IsConnected;
            }
            else
            {
                this.btnLoad.IsEnabled = false;
            }
        }

        /// <summary>
        /// Applies the same enable rule each time the panel becomes visible. Nothing is done when
        /// it is hidden.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                if (P2ASIM.radioStack.IsConnected)
                {
                    this.btnLoad.IsEnabled = P2ASIM.IsConnected;
                }
                else
                {
                    this.btnLoad.IsEnabled = false;
                }
            }
        }
    }
}
