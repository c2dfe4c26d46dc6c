using System.Collections.Generic;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using WelmeDor.Panels.FltPlanPanels;

namespace WelmeDor.ViewModel
{
    /// <summary>
    /// View model of the waypoint info panel: the waypoint shown, the airways through it (of the
    /// chosen altitude type) and the fixes along the chosen airway; AddAirway/RemoveAirway put the
    /// airway from this waypoint to the chosen fix into, or take it out of, the GPS flight plan.
    /// </summary>
    public class WptInfoVM : VMBase
    {
        private readonly WptInfoPanel panel;
        private readonly MainWindowVM mainWindowVM;
        private Wpt _wpt;
        private Airway _SelectedAirway;

        public WptInfoVM(WptInfoPanel panel, MainWindowVM mainWindowVM)
        {
            this.panel = panel;
            this.mainWindowVM = mainWindowVM;
        }

        public Wpt wpt
        {
            get => _wpt;
            set { _wpt = value; RaisePropertyChanged(); LoadAirways(); }
        }

        public AirwayType SelectedAirwayType { get; set; } = AirwayType.All;

        public List<Airway> Airways { get; private set; } = new List<Airway>();

        public Airway SelectedAirway
        {
            get => _SelectedAirway;
            set
            {
                _SelectedAirway = value;
                AirwayWpts = value == null ? new List<Wpt>() : DataMgr.GetAirwayWpts(value.Identifier).Where(w => w.Identifier != wpt?.Identifier).ToList();
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(AirwayWpts));
            }
        }

        /// <summary>The fixes of the chosen airway other than this waypoint: where the airway leg ends.</summary>
        public List<Wpt> AirwayWpts { get; private set; } = new List<Wpt>();

        public Wpt SelectedAirwayWpt { get; set; }

        /// <summary>High: jet routes, low: victor routes (each with the routes of both levels), Both: either, All: every airway.</summary>
        public void LoadAirways()
        {
            AirwayType[] types = SelectedAirwayType == AirwayType.HighAlt ? new[] { AirwayType.Jet, AirwayType.Both }
                : SelectedAirwayType == AirwayType.LowAlt ? new[] { AirwayType.Victor, AirwayType.Both }
                : SelectedAirwayType == AirwayType.Both ? new[] { AirwayType.Jet, AirwayType.Victor, AirwayType.Both } : null;
            Airways = DataMgr.GetAirways(wpt).Where(a => a != null && (types == null || types.Contains(a.Type))).OrderBy(a => a.Identifier).ToList();
            RaisePropertyChanged(nameof(Airways));
            SelectedAirway = null;
        }

        public void AddAirway()
        {
            if (wpt == null || SelectedAirway == null || SelectedAirwayWpt == null || DataMgr.GPSFltPlan == null) return;
            DataMgr.GPSFltPlan.AddAirway(wpt, SelectedAirwayWpt, SelectedAirway);
            RouteChanged();
        }

        public void RemoveAirway()
        {
            if (wpt == null || SelectedAirway == null || SelectedAirwayWpt == null || DataMgr.GPSFltPlan == null) return;
            DataMgr.GPSFltPlan.RemoveAirway(wpt, SelectedAirwayWpt, SelectedAirway);
            RouteChanged();
        }

        private void RouteChanged()
        {
            DataMgr.GPSFltPlan.State = FltPlanState.NotLoadedChanged;
            MainWindowVM.mnWindow.fltPlanPanel.fltPlanVM.BuildAndDisplayRoute(false, false, false, false);
        }
    }
}
