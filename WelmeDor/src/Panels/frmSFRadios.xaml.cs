/*
 * A panel listing nearby radio frequencies as toggle buttons. It shows either ATC COM frequencies
 * or navaid NAV frequencies, found within Range of the user aircraft. Changing Range, or switching
 * the COM/NAV mode on, rebuilds the list through LoadFreqs. Clicking a button copies its frequency
 * into a standby slot of the simulator radio stack. The panel raises its own PropertyChanged and
 * also listens to it, which is how a Range change turns into a reload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text; using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using System.Windows.Media;
using WelmeDor.ViewModel;


namespace WelmeDor.Panels
{
    /// <summary>
    /// Interaction logic for freqpanel.xaml
    /// </summary>
    public partial class FreqPanel : UserControl, INotifyPropertyChanged
    {//=======================
        private Style btnStyle;

        public FreqPanel()
        {//----------------
            // InitializeComponent must come first because the Range setter writes to numRange, and
            // LoadFreqs needs scrollVwr and the radio buttons.
            InitializeComponent();
            // The handler is subscribed before Range is set below, so setting Range 25 against the
            // initial 0 triggers the first list load.
            this.PropertyChanged += OnPropertyChanged; ;
            // The style is looked up before the first load so the generated buttons pick it up.
            this.btnStyle = this.FindResource("MetalToggleButton") as Style;
            Range = 25;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
             PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        
        private int _Range;
        public int Range
        {
            get => _Range;
            set
            {
                if (_Range == value) return;
                _Range = value;
                // The numeric control is updated before notification so it shows the new range
                // when the list reloads.
                numRange.Value = value;
                NotifyPropertyChanged();
            }
        }

        GeoPoint _Position;
        public GeoPoint Position
        {
            get => _Position;
            set
            {
                // Object.Equals handles a null current or new position without throwing.
                if (Object.Equals(_Position, value)) return;
                _Position = value;
                NotifyPropertyChanged();
            }
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {//----------------------------------------------------------------
            if (e.PropertyName == "Range")
            {
                LoadFreqs(this.Range);
            }
        }

        bool _TargetCom1;
        /// <summary>
        /// Selects which COM standby frequency a clicked controller goes to: true for COM1, false
        /// for COM2.
        /// </summary>
        public bool TargetCom1
        {
            get => _TargetCom1;
            set
            {
                if (_TargetCom1 == value) return;
                _TargetCom1 = value;
                NotifyPropertyChanged();
            }
        }

        bool _ShowComFreq = true;
        public bool ShowComFreq
        {
            get => _ShowComFreq;
            set
            {
                if (value == _ShowComFreq) return;
                
                _ShowComFreq = value;
                NotifyPropertyChanged();
                // The opposite flag is written through its field so the two modes stay exclusive
                // without re-entering the other setter. No change notification is raised for
                // ShowNavFreq.
                _ShowNavFreq = !value;
                // The list reloads only when COM mode is switched on. Switching it off relies on
                // the NAV setter to do the reload.
                if (_ShowComFreq)
                    LoadFreqs(this.Range);
            }
        }
        bool _ShowNavFreq;
        public bool ShowNavFreq
        {
            get => _ShowNavFreq;
            set
            {
                if (value == _ShowNavFreq) return;
                
                _ShowNavFreq = value;
                NotifyPropertyChanged();
                _ShowComFreq = !value;
                if (_ShowNavFreq)
                    LoadFreqs(this.Range);
            }
        }

        /// <summary>
        /// Rebuilds the scroll viewer's content as a new StackPanel of toggle buttons, one per
        /// frequency found.
        /// </summary>
        internal void LoadFreqs(int range)
        {
            // This returns early when called before the visual tree exists.
            if (scrollVwr == null) return;
            // The aircraft position is used when it is known. Otherwise the last Position is kept,
            // and the method exits only if none was ever set.
            if (DataMgr.userAcft != null && DataMgr.userAcft.Position.IsEmpty == false)
                this.Position = DataMgr.userAcft.Position;
            if (Position == null) return;
            if (this.ShowComFreq)
            {
                List<ATCController> list = DataMgr.GetControllersInRange(this.Position, range, 3);
                // The radio buttons are set here so they match the mode actually displayed, even
                // when the reload came from a Range change.
                rbShowNAVFreq.IsChecked = false;
                rbShowCOMFreq.IsChecked = true;
                StackPanel pnl = new StackPanel();
                foreach (ATCController con in list)
                {
                    // Each button keeps its controller in Tag so the click handler can read its
                    // frequency later.
                    var btn = new ToggleButton()
                    {
                        Content = con.ShortNameAndFreq,
                        Style = btnStyle,
                        Tag = con,
                        HorizontalContentAlignment = HorizontalAlignment.Center,
                        Height = 30,
                        Padding = new Thickness(10, 4, 10, 4),
                        Foreground = Brushes.Aqua,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        FontSize = 12
                    };
                    btn.ToolTip = con.SpokenName;
                    // The controller currently active on the radio stack is shown pre-checked.
                    if (P2ADataLinq.P2ASIM.radioStack.ActiveComCtlr == con)
                        btn.IsChecked = true;
                    btn.Click += onFreqClicked;
                    pnl.Children.Add(btn);
                }
                scrollVwr.Content = pnl;
            }
            else
            {
                // Unlike the COM branch, this call passes the Range property rather than the range
                // argument.
                List<NavFreq> freqList = DataMgr.GetNearbyNavFreqs(this.Position, Range);
                {
                    StackPanel pnl = new StackPanel();
                    rbShowNAVFreq.IsChecked = true;
                    rbShowCOMFreq.IsChecked = false;
                    foreach (NavFreq fq in freqList)
                    {
                        // The label reads as ICAO, type name and trimmed frequency, for example
                        // "ABC - VOR - (113.90)".
                        ToggleButton btn = new ToggleButton
                        {
                            Content = fq.DisplayICAO + " - " + fq.TypeName + " - (" + fq.FrequencyStr.Trim() + ")",
                            Style = btnStyle,
                            Tag = fq,
                            HorizontalContentAlignment = HorizontalAlignment.Center,
                            Height = 30,
                            Padding = new Thickness(10, 4, 10, 4),
                            Foreground = Brushes.Aqua,
                            HorizontalAlignment = HorizontalAlignment.Stretch,
                            FontSize = 12
                        };
                        // The navaid frequency currently active on the radio stack is shown
                        // pre-checked.
                        if (P2ADataLinq.P2ASIM.radioStack.ActiveNavFreq == fq)
                            btn.IsChecked = true;
                        btn.Click += onFreqClicked;
                        pnl.Children.Add(btn);
                    }
                    scrollVwr.Content = pnl;
                }
            }
        }//----------------------------

        /// <summary>
        /// The most recently clicked button. It is unchecked on the next click so only one toggle
        /// looks selected.
        /// </summary>
        ToggleButton curBtn;

        private void onFreqClicked(object sender, RoutedEventArgs e)
        {//----------------------------------------------------------
            ToggleButton btn = (ToggleButton)sender;
            // Unchecking the previous button makes the toggles behave like a single-choice group.
            if (curBtn != null)
            {
                curBtn.IsChecked = false;
            }
            curBtn = btn;
            // The radio stack is only changed while it reports itself operative, though the button
            // selection above still changes.
            if (btn.Tag != null && P2ADataLinq.P2ASIM.radioStack.IsOperative)
            {
                if (ShowComFreq)
                {
                    // The cast relies on COM mode having built the buttons with ATCController
                    // tags. This holds as long as the mode has not changed since the list was
                    // loaded.
                    ATCController ctlr = (ATCController)btn.Tag;
                    if (TargetCom1 == true)
                    {
                        P2ADataLinq.P2ASIM.radioStack.Com1StbyFreqStr = ctlr.FrequencyStr;
                    }
                    else
                    {
                        P2ADataLinq.P2ASIM.radioStack.Com2StbyFreqStr = ctlr.FrequencyStr;
                    }
                }
                else
                {
                    NavFreq nf = (NavFreq)btn.Tag;
                    // Only VOR and DME entries set the NAV standby frequency. Clicking other
                    // navaid types changes nothing on the radio stack.
                    NavFreqType[] nf1 = { NavFreqType.VOR, NavFreqType.DME };
                    if (nf1.Contains(nf.type))
                    {
                        P2ADataLinq.P2ASIM.radioStack.SetStbyNavFreq(nf.FrequencyStr);
                    }
                }
            }
        }//----------------------------------------------------------
    }//================== end of class ==================
}//================== end of namespace ===============
