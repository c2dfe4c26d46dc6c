/*
 * Shows one runway's elevation, bearing and surface, and lists its approaches, SIDs or STARs in a
 * scroll viewer. Three toggle buttons choose the list. Their Checked handlers uncheck the
 * previously active button, tracked in currentProcBtn, and then rebuild the list. Setting Rwy
 * refreshes the three display strings and rebuilds whichever list is currently checked, so the
 * list always belongs to the shown runway.
 */
using P2ADataLinq;
using P2ADataLinq.DataModel;
using P2ADataLinq.Data;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.Panels.AptInfo
{
    /// <summary>
    /// Interaction logic for RwyInfoSubPanel.xaml
    /// </summary>
    public partial class RwyInfoSubPanel : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The toggle that was last checked, so the next Checked handler can uncheck it and keep
        /// just one list button on.
        /// </summary>
        private System.Windows.Controls.Primitives.ToggleButton currentProcBtn = null;
        public RwyInfoSubPanel()
        {
            this.InitializeComponent();
        }

        // Notify property changed
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private Runway _Rwy;
        internal Runway Rwy
        {
            get { return _Rwy; }
            set
            {
                // Setting the same runway again skips the notifications and the list rebuild.
                if (Object.Equals(_Rwy, value))
                {
                    return;
                }
                _Rwy = value;
                NotifyPropertyChanged("Rwy");

                NotifyPropertyChanged("ElevStr");
                NotifyPropertyChanged("BrgStr");
                NotifyPropertyChanged("SurfaceStr");

                // The procedures list being shown is rebuilt on a runway change.
                if (btnApprs.IsChecked.Value)
                {
                    ShowApproaches();
                }
                else if (btnSIDs.IsChecked.Value)
                {
                    ShowSIDs();
                }
                else if (btnSTARs.IsChecked.Value)
                {
                    ShowSTARs();
                }
            }
        }

        public string ElevStr
        {
            get
            {
                if (Rwy != null)
                {
                    // Rounded to a whole number; a zero elevation prints no digits, leaving
                    // "Elevation: ".
                    return "Elevation: " + ((double)Rwy.Elevation).ToString("#####");
                }
                else return "Elevation: - - - -";
            }
        }

        public string BrgStr
        {
            get
            {
                if (Rwy != null)
                {
                    // "00#" pads to three digits and rounds: 45.3 gives "045", and 359.6 gives
                    // "360".
                    return "Bearing: " + ((double)Rwy.Heading).ToString("00#");
                }
                else return "Bearing: - - - -";
            }
        }

        public string SurfaceStr
        {
            get
            {
                if (Rwy != null)
                {
                    // Shows the enum member name; a value with no defined name yields null, which
                    // concatenates as an empty string.
                    return "Surface: " + Enum.GetName(typeof(P2AEnums.surfaceType), Rwy.RwySurfaceType);
                }
                else return "Surface: - - - -";
            }
        }

        /// <summary>
        /// The viewer is cleared before the null check, so a null runway leaves it empty rather
        /// than showing the old list.
        /// </summary>
        private void ShowApproaches()
        {
            ClearViewer();
            if (Rwy == null) return;
            StackPanel sp = new StackPanel();

            foreach (Approach appr in Rwy.Approaches)
            {
                // Each line reads as the approach type, the runway name, and the approach name in
                // parentheses.
                TextBlock t = new TextBlock
                {
                    Text = appr.TypeStr + " " + Rwy.Name + " (" + appr.Name + ")",
                    Padding = new Thickness(4,1,0,1),
                    Foreground = Brushes.Aqua,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontSize = 12

                };
                sp.Children.Add(t);
            }

            // Replaces the viewer's whole content with the new list.
            scrollVwr.Content = sp;

        }

        private void ShowSIDs()
        {
            ClearViewer();
            if (Rwy == null) return;

            StackPanel sp = new StackPanel();

            // Lists SID names only, one TextBlock each, styled like the approach list.
            foreach (SID sid in Rwy.SIDs)
            {
                TextBlock t = new TextBlock
                {
                    Text = sid.Name,
                    Padding = new Thickness(4, 1, 0, 1),
                    Foreground = Brushes.Aqua,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontSize = 12

                };
                sp.Children.Add(t);
            }

            scrollVwr.Content = sp;
        }

        private void ShowSTARs()
        {
            ClearViewer();
            if (Rwy == null) return;

            StackPanel sp = new StackPanel();

            // Lists STAR names only, styled like the other two lists.
            foreach (STAR star in Rwy.STARs)
            {
                TextBlock t = new TextBlock
                {
                    Text = star.Name,
                    Padding = new Thickness(4, 1, 0, 1),
                    Foreground = Brushes.Aqua,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontSize = 12

                };
                sp.Children.Add(t);
            }
            scrollVwr.Content = sp;
        }


        private void ClearViewer()
        {
            scrollVwr.Content = null;
        }

        /// <summary>
        /// The cursor shows Wait while the list is built, then is set to Arrow, not back to
        /// whatever it was before.
        /// </summary>
        private void btnApprs_Checked(object sender, RoutedEventArgs e)
        {
            // Uncheck the last button..
            if (currentProcBtn != null && currentProcBtn != btnApprs)
                currentProcBtn.IsChecked = false;
            // Recorded after the uncheck, so the next button's handler can find this one.
            currentProcBtn = btnApprs;

            this.Cursor = Cursors.Wait;
            ShowApproaches();
            this.Cursor = Cursors.Arrow;
        }

        private void btnSIDs_Checked(object sender, RoutedEventArgs e)
        {
            // Uncheck the last button..
            if (currentProcBtn != null && currentProcBtn != btnSIDs)
                currentProcBtn.IsChecked = false;
            currentProcBtn = btnSIDs;

            this.Cursor = Cursors.Wait;
            ShowSIDs();
            this.Cursor = Cursors.Arrow;
        }

        private void btnSTARs_Checked(object sender, RoutedEventArgs e)
        {
            // Uncheck the last button..
            if (currentProcBtn != null && currentProcBtn != btnSTARs)
                currentProcBtn.IsChecked = false;
            currentProcBtn = btnSTARs;

            this.Cursor = Cursors.Wait;
            ShowSTARs();
            this.Cursor = Cursors.Arrow;
        }
    }
}
