/*
 * Builds a list of an airport's approaches and, once one is picked, a list of that approach's
 * transitions. Each list is a column of toggle buttons in one StackPanel that replaces the content
 * of scrollVwr. Setting airport draws the approach list. An approach click records activeAPPR,
 * rewrites the title and swaps in the transition list. A transition click stores the chosen
 * transition name on activeAPPR. currentView records which list is showing and decides whether a
 * Load click is left to bubble, while a flight-plan subscription keeps Load and Unload in step
 * with the departure and destination airports.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;

namespace WelmeDor.Panels.AptInfo
{
    /// <summary>
    /// Interaction logic for AptAPPRPanel.xaml
    /// </summary>
    public partial class AptAPPRPanel : UserControl
    {
        #region FIELDS

        /// <summary>
        /// Toggle-button style shared by every list button; looked up once in the constructor.
        /// </summary>
        private Style btnStyle = null;
        /// <summary>
        /// Approach chosen by the last approach click; ShowApproachTransitions and the transition
        /// click handler read it and rely on it being set.
        /// </summary>
        public Approach activeAPPR = null;

        /// <summary>
        /// Holds "None", "AllApproaches", "Approach" or "ApproachTransition"; btnLoad_Click
        /// compares against the last of these.
        /// </summary>
        public string currentView = "None";     // Keeps track of the current view mode
        /// <summary>
        /// ShowApprs checks a rebuilt button whose approach Name equals this value, so that
        /// approach stays highlighted when the list is redrawn.
        /// </summary>
        private string activeAPPRName = "";     // current/previously selected approach name
        private Airport _airport = null;

        #endregion

        public AptAPPRPanel()
        {
            InitializeComponent();
            // The panel is its own binding source, so XAML bindings resolve against properties
            // such as LoadBtnEnabled and UnloadBtnEnabled.
            this.DataContext = this;

            // FindResource throws if the key is not found in scope; if the resource is not a
            // Style, btnStyle stays null and the buttons get no explicit style.
            btnStyle = FindResource("MetalToggleButton") as Style;

            // Subscribes through DataMgr.GPSFltPlan, so the flight plan object must exist before
            // this panel is created.
            DataMgr.GPSFltPlan.P2A_PropertyChanged += onFltPlanChanged;
        }

        /// <summary>
        /// True only once an approach is chosen and it has an ActiveTransition object, not merely a
        /// transition name.
        /// </summary>
        public Boolean LoadBtnEnabled
        {
            get
            {
                if ((activeAPPR != null) && (activeAPPR.ActiveTransition != null))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Reflects the shared flight plan rather than this panel's selection: true whenever
        /// DataMgr.GPSFltPlan has an active approach.
        /// </summary>
        public Boolean UnloadBtnEnabled
        {
            get
            {
                if ((DataMgr.GPSFltPlan != null) && (DataMgr.GPSFltPlan.ActiveApproach != null))
                {
                    return true;
                }

                return false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Without an argument the caller's member name is used, so a property that calls this
        /// reports itself.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));

        }

        internal double ScrollWidth
        {
            // Leaves 60 units of margin, e.g. Width 300 gives 240; while Width is unset (NaN by
            // default in WPF) the result is NaN as well.
            get { return this.Width - 60; }
        }

        internal Airport airport
        {
            get { return _airport; }
            // The title changes only when a different, non-null airport arrives, but the list is
            // rebuilt on every assignment, including the same airport; for null, ShowApprs returns
            // at once.
            set
            {
                if (_airport != value)
                {
                    _airport = value;
                    if (_airport != null)
                        lblTitleStr.Text = airport.IcaoCode + " Approaches ";
                }

                ShowApprs();
            }
        }

        #region BUILD APPROACH LIST

        // -------------------------------------------------------------------------
        // Show the list of approaches for the current airport.
        // -------------------------------------------------------------------------
        internal void ShowApprs()
        {
            if (airport == null) return;

            StackPanel stkPanel = new StackPanel();
            List<Approach> allAppr = airport.Approaches;

            currentView = "AllApproaches";

            // no approaches for this airport
            if (allAppr.Count == 0)
            {
                // Placeholder with a null Tag; clicking it only re-checks it, because
                // onApprBtnClicked returns before selecting anything.
                ToggleButton btn = new ToggleButton
                {
                    Content = "No Approaches for " + airport.IcaoCode,
                    Style = btnStyle,
                    Tag = null,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Height = 30,
                    Padding = new Thickness(10, 4, 10, 4),
                    Foreground = Brushes.Aqua,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    FontSize = 12
                };

                btn.Click += onApprBtnClicked;
                stkPanel.Children.Add(btn);
                scrollVwr.Content = stkPanel;

                return;
            }

            foreach (Approach appr in allAppr)
            {
                // Label is type, runway and the approach name without its first character, e.g.
                // ApprName "ABC" shows as "BC"; Tag carries the Approach so the click handler can
                // recover it.
                ToggleButton btn = new ToggleButton
                {
                    Content = appr.TypeStr + " " + appr.RwyName + " (" + appr.ApprName.Substring(1) + ")",
                    Style = btnStyle,
                    Tag = appr,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Height = 30,
                    Padding = new Thickness(10, 4, 10, 4),
                    Foreground = Brushes.Aqua,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    FontSize = 12
                };

                btn.Click += onApprBtnClicked;

                if (appr.Name == activeAPPRName)       // leave this selected
                {
                    btn.IsChecked = true;
                }

                stkPanel.Children.Add(btn);
            }

            // Replacing Content discards the previous list, so ClearCheckedButtons only ever sees
            // the buttons of the view now shown.
            scrollVwr.Content = stkPanel;
        }

        #endregion
        #region USER SELECTS APPROACH

        private void onApprBtnClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = (ToggleButton)sender;
            // Unchecking every button before checking the clicked one makes the list act as a
            // single-choice group; clicking an already checked button leaves it checked.
            ClearCheckedButtons();

            btn.IsChecked = true;

            Approach appoach = (Approach)btn.Tag;

            if (appoach == null)
            {
                return;
            }

            activeAPPR = appoach;

            String str = "";

            if (appoach.navFreq != null)
            {
                str = " (" + appoach.navFreq.FrequencyStr + ") ";
            }

            btnLoad.IsEnabled = true;

            // The title shows "Vectors" whenever no transition name is stored.
            String transitionStr = "Vectors";

            if (string.IsNullOrEmpty(activeAPPR.ActiveTransitionName) == false)
            {
                transitionStr = activeAPPR.ActiveTransitionName;
            }

            lblTitleStr.Text = airport.IcaoCode + " - " +
                                activeAPPR.RwyName + " - " +
                                activeAPPR.TypeStr + str + "\n" +
                                activeAPPR.Name + " - " +
                                transitionStr + "   Brg: " +
                                activeAPPR.FinalBearing;

            currentView = "Approach";

            // Transition buttons are pre-checked by matching ActiveTransitionName, so forcing
            // "Vectors" here decides which button, if any, starts highlighted in the next list.
            if (activeAPPR.ActiveTransition == null)
            {
                activeAPPR.ActiveTransitionName = "Vectors";
            }

            // Swaps the approach list for the transition list; ShowApproachTransitions sets
            // currentView to "ApproachTransition", replacing the value set just above.
            ShowApproachTransitions();
        }

        /// <summary>
        /// Shows the list of transitions for the active approach.
        /// activeAPPR is set by the UI Click event for the Approach list.
        /// </summary>
        private void ShowApproachTransitions()
        {
            if (airport == null) return;

            currentView = "ApproachTransition";

            StackPanel stkPanel = new StackPanel();

            // The first button is always "None" with a null Tag; choosing it stores "Vectors" as
            // the transition name, and it is never pre-checked when the list is drawn.
            ToggleButton btn = new ToggleButton
            {
                Content = "None",
                Style = btnStyle,
                Tag = null,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                Height = 30,
                Padding = new Thickness(10, 4, 10, 4),
                Foreground = Brushes.Aqua,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                FontSize = 12
            };

            btn.Click += onAPPRTransitionBtnClicked;
            stkPanel.Children.Add(btn);

            // activeAPPR is read without a null check, so this method must only run after an
            // approach has been selected.
            List<ApproachTransition> transitionList = activeAPPR.Transitions;

            foreach (ApproachTransition appoachTransition in transitionList)
            {
                btn = new ToggleButton
                {
                    Content = appoachTransition.Name,
                    Style = btnStyle,
                    Tag = appoachTransition,
                    HorizontalContentAlignment = HorizontalAlignment.Center,
                    Height = 30,
                    Padding = new Thickness(10, 4, 10, 4),
                    Foreground = Brushes.Aqua,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    FontSize = 12
                };

                if (appoachTransition.Name == activeAPPR.ActiveTransitionName)
                {
                    btn.IsChecked = true;
                }

                btn.Click += onAPPRTransitionBtnClicked;

                stkPanel.Children.Add(btn);
            }

            scrollVwr.Content = stkPanel;
        }

        /// <summary>
        /// Click handler for the list of approach transitions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onAPPRTransitionBtnClicked(object sender, RoutedEventArgs e)
        {
            ToggleButton btn = (ToggleButton)sender;
            ClearCheckedButtons();

            btn.IsChecked = true;

            // A null Tag identifies the "None" button.
            ApproachTransition trans = (ApproachTransition)btn.Tag;

            if (trans != null)
            {
                activeAPPR.ActiveTransitionName = trans.Name;
            }
            else
            {
                activeAPPR.ActiveTransitionName = "Vectors";
            }

            String str = "";

            if (activeAPPR.navFreq != null)
            {
                str = " (" + activeAPPR.navFreq.FrequencyStr + ") ";
                // Unlike the approach click, Load is enabled here only when the approach has a nav
                // frequency; otherwise its current state is kept.
                btnLoad.IsEnabled = true;
            }

            String transitionStr = "Vectors";

            if (string.IsNullOrEmpty(activeAPPR.ActiveTransitionName) == false)
            {
                transitionStr = activeAPPR.ActiveTransitionName;
            }

            // Same title layout as on approach selection, but without the final bearing.
            lblTitleStr.Text = airport.IcaoCode + " - " +
                                activeAPPR.RwyName + " - " +
                                activeAPPR.TypeStr + str + "\n" +
                                activeAPPR.Name + " - " +
                                transitionStr;

            currentView = "ApproachTransition";
        }

        #endregion
        #region MISCELLANEOUS UX

        private void ClearCheckedButtons()
        {
            // Nothing to clear before the first list is drawn.
            if (scrollVwr.Content == null) return;

            StackPanel stkPane = (StackPanel)scrollVwr.Content;

            foreach (var v in stkPane.Children)
            {
                // Every child is cast to ToggleButton, which holds because both list builders add
                // only toggle buttons.
                ToggleButton btn = (ToggleButton)v;
                btn.IsChecked = false;
            }
        }
        #endregion
        #region WIDGET CLICK HANDLERS

        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            // In the transition view the click is left unhandled, so the routed event keeps
            // bubbling to handlers on ancestor elements; in any other view it is marked handled
            // and stops here.
            if (currentView == "ApproachTransition")
            {
                e.Handled = false;
                return;
            }

            e.Handled = true;
        }


        private void btnUnload_Click(object sender, RoutedEventArgs e)
        {
            // Always left unhandled so ancestor elements receive the Unload click.
            e.Handled = false;
        }


        #endregion

        private void onFltPlanChanged(object sender, P2A_PropertyChangedEventArgs e)
        {
            String notify = e.PropertyName;

            // Only departure or destination changes matter; other flight-plan property
            // notifications are ignored.
            if (notify == "DepartureAirport" || notify == "DestinationAirport")
            {
                // Both airports must be set before either button is enabled; Unload additionally
                // needs an active approach.
                if (DataMgr.GPSFltPlan.DepartureAirport == null || DataMgr.GPSFltPlan.DestinationAirport == null)
                {
                    btnLoad.IsEnabled = false;
                    btnUnload.IsEnabled = false;
                }
                else
                {
                    btnLoad.IsEnabled = true;

                    if (DataMgr.GPSFltPlan.ActiveApproach != null)
                    {
                        btnUnload.IsEnabled = true;
                    }
                    else
                    {
                        btnUnload.IsEnabled = false;
                    }
                }
            }
        }
    }
}
