using GMap.NET.WindowsForms;
using P2ADataLinq.DataModel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using P2AEnums = P2ADataLinq.P2AEnums;

namespace WinFormMap
{
    public partial class MapControl
    {
        /// <summary>
        /// Binds the airport's lists (gates, taxi paths and their points, runways, controllers).
        /// Mono's binding sources fail when a parent list goes from empty to filled (its
        /// CurrencyManager reads Current at position -1), so under Mono the child sources are
        /// unhooked while the airport changes and hooked again after; .NET rebinds them itself.
        /// </summary>
        private void SetAirportDataSource()
        {
            bool mono = Type.GetType("Mono.Runtime") != null;
            var children = new[] { (bsGates, "_Gates", bsAirport), (bsTaxiPaths, "_TaxiPaths", bsAirport), (bsTaxiPoints, "TaxiPoints", bsTaxiPaths), (bsRunways, "_Runways", bsAirport), (bsAptCtlrs, "Controllers", bsAirport) };
            if (mono)
                foreach (var (bs, _, _) in children.Reverse())
                    bs.DataSource = null;
            bsAirport.DataSource = _CurAirport;
            if (mono)
                foreach (var (bs, member, parent) in children)
                {
                    bs.DataMember = member;
                    bs.DataSource = parent;
                }
        }

        /// <summary>
        /// The route replaces any route shown: one blue segment per path, drawn above the taxiways.
        /// </summary>
        public void DisplayTaxiRoute(List<TaxiPath> Route)
        {
            this.GMapClearOverlay(mTaxiRouteOverlay);
            var RoutePen = new Pen(Color.Blue, 5);
            foreach (TaxiPath pth in Route.Where(p => p.TaxiPoints.Count > 1))
                this.GMapAddRouteToOverlay(mTaxiRouteOverlay, new GMapRoute(pth.TaxiPoints.Select(t => t.Position.GMapPos), pth.Name) { Stroke = RoutePen, Tag = pth });
            TaxiRouteVisible = true;
            this.GMapRefresh();
        }

        /// <summary>
        /// Gates whose type is in the filter, and that serve the airline when one is given, are
        /// highlighted pink (the selected gate stays blue). A gate type name joins the filter, or
        /// leaves it when remove is set; an empty name re-applies the filter as it is, as
        /// ShowAllGates does after drawing the gates.
        /// </summary>
        public void ApplyGateFilter(string gateType, bool remove, string airlineCode)
        {
            if (Enum.TryParse(gateType, out P2AEnums.ParkingAreaType type))
            {
                GateTypeFilterValues.Remove(type);
                if (!remove)
                    GateTypeFilterValues.Add(type);
            }
            ClearGateFilter();
            if (CurAirport?.GateList == null)
                return;
            foreach (Gate Gte in CurAirport.GateList.Where(g => GateTypeFilterValues.Contains(g.Type) && (airlineCode == null || g.AirlineCodes.Contains(airlineCode))))
            {
                HighlightedGates.Add(Gte);
                if (!Gte.Equals(SelectedGate))
                    HighlightGateMarker(Gte);
            }
        }
    }
}
