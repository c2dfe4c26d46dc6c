/*
 * The panel shows three lists, each filled from the one before: the airport's runways, then its
 * procedures, then their transitions. The `filling` flag is raised while code replaces a list or
 * its selection, so the SelectionChanged handlers ignore those changes and react only to the user.
 * Picking a procedure or transition writes the runway and transition names onto that procedure
 * object and stores it in the matching active field, so the choice persists when the list is
 * rebuilt.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;

namespace WelmeDor.Panels.AptInfo
{
    /// <summary>
    /// The flight plan's procedure panel: for one airport it lists the SIDs, STARs or approaches
    /// (activeProcType) that serve the runway chosen in cbRwys, with their transitions. The choice is
    /// kept in activeSID/activeSTAR/activeAPPR; FltPlanVM wires Load/Unload/Force/Back/Close and
    /// reads them. Changing the runway raises PropertyChanged("SelectedRunway"), changing the type
    /// PropertyChanged("activeProcType").
    /// </summary>
    public partial class AptProcPanel : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private Airport _airport;
        private bool filling;

        /// <summary>"SID", "STAR", "APPR", or "ALL" (nothing listed yet).</summary>
        public string activeProcType { get; set; } = "ALL";
        public SID activeSID { get; set; }
        public STAR activeSTAR { get; set; }
        public Approach activeAPPR { get; set; }
        /// <summary>The map provider chosen in the settings; kept for the procedure views opened from here.</summary>
        public string MapProviderName { get; set; }

        public AptProcPanel()
        {
            InitializeComponent();
        }

        public bool ForceRwy
        {
            // Comparing with true maps an unset (null) IsChecked to false.
            get => btnForceRwy.IsChecked == true;
            set => btnForceRwy.IsChecked = value;
        }

        public Airport airport
        {
            get => _airport;
            set
            {
                _airport = value;
                txtTitle.Text = value == null ? "" : value.IcaoCode + " " + value.Name;
                // Replacing ItemsSource can raise cbRwys_SelectionChanged; the flag keeps that
                // from listing procedures and notifying a runway change before ShowProcedures
                // below runs once.
                filling = true;
                cbRwys.ItemsSource = value?.Runways.Select(r => r.Name).ToList();
                filling = false;
                ShowProcedures();
            }
        }

        public string SelectedRwyName
        {
            get => cbRwys.SelectedItem as string;
            set => cbRwys.SelectedItem = value;
        }

        public void Init(Airport apt) => airport = apt;

        public void SetProcedureType(string type)
        {
            activeProcType = type;
            NotifyPropertyChanged(nameof(activeProcType));
            // Types such as "ALL" check no button. Checking an unchecked button raises
            // ProcType_Checked, which re-enters this method once with the same type; that pass
            // finds the button already checked, so it stops.
            RadioButton rb = type == "SID" ? rbSID : type == "STAR" ? rbSTAR : type == "APPR" ? rbAPPR : null;
            if (rb != null) rb.IsChecked = true;
            ShowProcedures();
        }

        /// <summary>
        /// Each radio button's Tag must hold "SID", "STAR" or "APPR".
        /// </summary>
        private void ProcType_Checked(object sender, RoutedEventArgs e) => SetProcedureType((string)((RadioButton)sender).Tag);

        private void cbRwys_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (filling) return;
            ShowProcedures();
            NotifyPropertyChanged("SelectedRunway");
        }

        /// <summary>
        /// Lists the procedures of the active type for the chosen runway (all of them with no runway
        /// chosen) and selects the active one. SID and STAR runway transitions are named "RW27L" or "27L";
        /// "ALL" serves every runway.
        /// </summary>
        private void ShowProcedures()
        {
            string rwy = SelectedRwyName;
            // A runway with no names, or no runway chosen, serves everything. With rwy "27L",
            // ["RW27L"] and ["ALL"] match, ["09R"] does not.
            bool serves(List<string> names) => rwy == null || names.Count == 0 || names.Any(n => n == rwy || n == "RW" + rwy || n == "ALL");
            IEnumerable<object> procs = null;
            object active = null;
            if (airport != null)
                switch (activeProcType)
                {
                    case "SID": procs = airport.SIDs.Where(s => serves(s.RunwayNames)); active = activeSID; break;
                    case "STAR": procs = airport.STARs.Where(s => serves(s.RunwayNames)); active = activeSTAR; break;
                    // Approaches match only on the exact runway name; one with a null Runway is
                    // listed only when no runway is chosen.
                    case "APPR": procs = airport.Approaches.Where(a => rwy == null || a.Runway?.Name == rwy); active = activeAPPR; break;
                }
            filling = true;
            lbProcs.ItemsSource = procs?.ToList();
            // The match is by ToString, not by reference, so an item whose text equals the stored
            // procedure is reselected. With no active procedure nothing is selected.
            lbProcs.SelectedItem = lbProcs.Items.Cast<object>().FirstOrDefault(p => active != null && p.ToString() == active.ToString());
            filling = false;
            ShowTransitions();
        }

        private void lbProcs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null selection, as when the list is cleared, changes nothing stored.
            if (filling || lbProcs.SelectedItem == null) return;
            // With no runway chosen, SIDs and STARs get an empty runway name.
            string rwy = SelectedRwyName ?? "";
            switch (lbProcs.SelectedItem)
            {
                case SID sid: sid.ActiveRunwayName = rwy; activeSID = sid; break;
                case STAR star: star.ActiveRunwayName = rwy; activeSTAR = star; break;
                // Approaches take their runway from the procedure itself, so no runway name is
                // written.
                case Approach appr: activeAPPR = appr; break;
            }
            ShowTransitions();
        }

        private void ShowTransitions()
        {
            object proc = lbProcs.SelectedItem;
            // STAR transitions come from the enroute segments, deduplicated: segments named A, A,
            // B give [A, B]. With nothing selected, names is null and the list empties.
            List<string> names = proc is SID sid ? sid.EnrouteTransitionNames : proc is STAR star ? star.EnrouteSegs.Select(s => s.TransitionName).Distinct().ToList() : proc is Approach appr ? appr.TransitionNames : null;
            string current = proc is SID s1 ? s1.ActiveTransitionName : proc is STAR s2 ? s2.ActiveTransitionName : (proc as Approach)?.ActiveTransitionName;
            filling = true;
            lbTransitions.ItemsSource = names;
            lbTransitions.SelectedItem = current;
            filling = false;
        }

        private void lbTransitions_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The type pattern also rejects a null selection, so clearing the list stores nothing.
            if (filling || !(lbTransitions.SelectedItem is string name)) return;
            switch (lbProcs.SelectedItem)
            {
                case SID sid: sid.ActiveTransitionName = name; break;
                case STAR star: star.ActiveTransitionName = name; break;
                case Approach appr: appr.ActiveTransitionName = name; break;
            }
        }
    }
}
