/*
 * Builds a small airport in the shared base database, opens it in a docked MapControl inside a
 * shown 800x600 form, and drives the map with synthetic mouse events and context-menu clicks.
 * AddAirport seeds the points, paths, gate and runway ends, and Open hands the loaded airport to
 * the map and draws its taxiways and gates. At and Local turn a marker or a coordinate into the
 * pixel the events target, and Menu picks a context-menu entry by its text. Each test uses its own
 * airport id and ICAO code, so tests sharing the "Data" fixture never read each other's rows.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsForms;
using LinqToDB.Data;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using WinFormMap;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>The airport-layout map (WinFormMap.MapControl) in a window under Xvfb, driven by the mouse.</summary>
    [Collection("Data")]
    public class MapTests : IDisposable
    {
        /// <summary>
        /// The collection's database fixture; every row a test adds goes through it.
        /// </summary>
        private readonly DataFixture data;
        private readonly Form form = new Form { Width = 800, Height = 600 };
        private readonly TestMap map = new TestMap { Dock = DockStyle.Fill };

        public MapTests(DataFixture data)
        {
            this.data = data;
            // Docking fills the form's client area and showing it gives the map a real size, which
            // the pixel conversions in At and Local depend on.
            form.Controls.Add(map);
            form.Show();
        }

        /// <summary>
        /// Disposing the form also disposes the map it holds as a child control.
        /// </summary>
        public void Dispose() => form.Dispose();

        /// <summary>The mouse events the map handles.</summary>
        private class TestMap : MapControl
        {
            /// <summary>
            /// The protected OnMouse handlers are called directly, so no real pointer is needed; a
            /// move carries no clicks, while a press or release counts one.
            /// </summary>
            public void Move(Point p, MouseButtons b = MouseButtons.None) => OnMouseMove(new MouseEventArgs(b, 0, p.X, p.Y, 0));
            public void Down(Point p, MouseButtons b = MouseButtons.Left) => OnMouseDown(new MouseEventArgs(b, 1, p.X, p.Y, 0));
            public void Up(Point p, MouseButtons b = MouseButtons.Left) => OnMouseUp(new MouseEventArgs(b, 1, p.X, p.Y, 0));
            /// <summary>
            /// A click here is a hover followed by a release at the same pixel, with no press; the
            /// selection tests depend on the map reacting to this pair.
            /// </summary>
            public void Click(Point p) { Move(p); Up(p); }
        }

        /// <summary>
        /// Runway 09/27 (points R1-R2-R3) joined by B, C and D to taxiway A (A1-A2-A3), and gate G1
        /// with its stand P1 off A2, in the base database; the airport as the editor opens it.
        /// </summary>
        private Airport AddAirport(long id, string icao, double lat, double lon)
        {
            data.AddApt(id, icao, lat, lon);
            // Each point is placed by its latitude and longitude offset from the airport's
            // reference position, and its new id is returned for the path joins.
            long Pt(string name, TaxiPointType type, double dLat, double dLon) =>
                data.Add(true, new TaxiPoint { AirportId = id, Name = name, type = (long)type, PositionLatitude = lat + dLat, PositionLongitude = lon + dLon });
            void Path(string name, TaxiPathType type, long a, long b)
            {
                // A path row joins exactly two points through two link rows, so each segment of a
                // named path is a separate two-point row.
                long p = data.Add(true, new TaxiPath { AirportId = id, Name = name, type = (long)type, SurfaceType = (long)surfaceType.Asphalt, Width = 50 });
                data.Add(true, new TaxiPathTaxiPoint { TaxiPathsId = p, TaxiPointsId = a });
                data.Add(true, new TaxiPathTaxiPoint { TaxiPathsId = p, TaxiPointsId = b });
            }
            // The runway runs east-west on the airport's latitude, from 0.01 degrees west (R1) to
            // 0.01 east (R3); taxiway A lies 0.002 degrees north of it, with hold-short ends at
            // plus and minus 0.008.
            long r1 = Pt("R1", TaxiPointType.Normal, 0, -0.01), r2 = Pt("R2", TaxiPointType.Normal, 0, 0), r3 = Pt("R3", TaxiPointType.Normal, 0, 0.01);
            long a1 = Pt("A1", TaxiPointType.Hold_Short, 0.002, -0.008), a2 = Pt("A2", TaxiPointType.Normal, 0.002, 0), a3 = Pt("A3", TaxiPointType.Hold_Short, 0.002, 0.008);
            long p1 = Pt("P1", TaxiPointType.Parking, 0.0035, -0.003);
            // Runway 09/27 and taxiway A are each split at their middle point, so R2 and A2 each
            // belong to two segments.
            Path("09/27", TaxiPathType.Runway, r1, r2); Path("09/27", TaxiPathType.Runway, r2, r3);
            Path("A", TaxiPathType.Taxi, a1, a2); Path("A", TaxiPathType.Taxi, a2, a3);
            Path("B", TaxiPathType.Taxi, r1, a1); Path("C", TaxiPathType.Taxi, r2, a2); Path("D", TaxiPathType.Taxi, r3, a3);
            Path("P", TaxiPathType.Taxi, a2, p1);
            // G1 stands 0.0002 degrees north of its stand P1, on the same longitude.
            data.Add(true, new Gate { AirportId = id, Name = "G1", type = (long)ParkingAreaType.Gate_Medium, PositionLatitude = lat + 0.0037, PositionLongitude = lon - 0.003 });
            data.Add(true, DataFixture.Rwy(id, icao, "09", 90, lat, lon - 0.01));
            data.Add(true, DataFixture.Rwy(id, icao, "27", 270, lat, lon + 0.01));
            // The airports are reloaded so that GetBaseAirport returns the airport with the rows
            // just added.
            DataMgr.LoadAirports();
            return DataMgr.GetBaseAirport(icao);
        }

        private Airport Open(long id, string icao, double lat, double lon)
        {
            var apt = AddAirport(id, icao, lat, lon);
            map.CurAirport = apt;
            // The view is centred on taxiway A's latitude so that, at zoom 16, the runway, the
            // taxiway and the gate all fall inside the window.
            map.Position = new PointLatLng(lat + 0.002, lon);
            map.Zoom = 16;
            Assert.True(map.ShowAllTaxiways());
            map.ShowAllGates();
            return apt;
        }

        /// <summary>
        /// Single throws unless exactly one overlay carries the name.
        /// </summary>
        private GMapOverlay Overlay(string name) => map.Overlays.Single(o => o.Id == name);

        /// <summary>Where the map draws the marker of a point or gate (the dot of its pin).</summary>
        private Point At(string overlay, string name)
        {
            // A point shared by two segments can have more than one marker, and Last takes the one
            // drawn last; the 6-pixel offset moves from the marker's corner to the dot, so a
            // marker at (100, 200) is hit at (106, 206).
            var m = Overlay(overlay).Markers.Last(x => (x.Tag as TaxiPoint)?.Name == name || (x.Tag as Gate)?.Name == name);
            return new Point(m.LocalPosition.X + 6, m.LocalPosition.Y + 6);
        }

        private Point Local(double lat, double lon)
        {
            var p = map.FromLatLngToLocal(new PointLatLng(lat, lon));
            // The casts truncate the fractional pixel toward zero.
            return new Point((int)p.X, (int)p.Y);
        }

        /// <summary>
        /// Single throws unless exactly one menu entry has this text, so a missing or duplicated
        /// entry fails the test.
        /// </summary>
        private void Menu(string text) => map.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();

        [Fact]
        public void ClickingAPointAGateAndAPathSelectsThem()
        {
            Open(6001, "KMPA", 41.0, -76.0);
            TaxiPoint point = null; Gate gate = null; TaxiPath path = null;
            map.SelectedTaxiPointChanged += (s, e) => point = e.Point;
            map.SelectedGateChanged += (s, e) => gate = e.Gate;
            map.SelectedTaxiPathChanged += (s, e) => path = e.Path;

            map.Click(At("TaxiwayOverlay", "A1"));
            map.Click(At("GateOverlay", "G1"));
            // A1 and A2 are both at latitude 41.002, at longitudes -76.008 and -76.0, so -76.004
            // is the middle of the segment and clear of both markers.
            map.Click(Local(41.002, -76.004));   // halfway along A1-A2

            Assert.Equal("A1", point.Name);
            Assert.Same(point, map.SelectedTaxiPt);
            Assert.Equal("G1", gate.Name);
            Assert.Same(gate, map.SelectedGate);
            Assert.Equal("A", path.Name);
            Assert.Same(path, map.CurrentTaxiPath);
        }

        [Fact]
        public void DraggingATaxiPointMovesItAndSavingStoresIt()
        {
            var apt = Open(6002, "KMPB", 42.0, -77.0);
            // The target is 40 pixels right of and 20 pixels above A3.
            Point from = At("TaxiwayOverlay", "A3"), to = new Point(from.X + 40, from.Y - 20);

            map.Move(from);
            map.Down(from);
            // Twenty steps of 2 pixels right and 1 up end exactly on the target, with the left
            // button held as in a real drag.
            for (int i = 1; i <= 20; i++)
                map.Move(new Point(from.X + 2 * i, from.Y - i), MouseButtons.Left);
            map.Up(to);
            DataMgr.SaveTaxiPaths(apt);

            // The stored position is compared to the release pixel converted back to latitude and
            // longitude, to four decimal places.
            var moved = map.FromLocalToLatLng(to.X, to.Y);
            var stored = DataMgr.GetTaxiPoints("KMPB").Single(p => p.Name == "A3");
            Assert.Equal(moved.Lat, stored.PositionLatitude.Value, 4);
            Assert.Equal(moved.Lng, stored.PositionLongitude.Value, 4);
            // A3 ends both a segment of A and path D, and every in-memory copy of it must carry
            // the moved longitude.
            Assert.All(apt._TaxiPaths.SelectMany(p => p.TaxiPoints).Where(p => p.Name == "A3"), p => Assert.Equal(moved.Lng, p.Position.Longitude, 4));
        }

        [Fact]
        public void AddsAndDeletesAGateAndDeletesAPoint()
        {
            var apt = Open(6003, "KMPC", 43.0, -78.0);
            // This spot mirrors P1 (0.0035 north, 0.003 west) on the east side, away from every
            // existing marker.
            Point spot = Local(43.0035, -77.997);

            // A right press and release at the spot sets where the context menu acts before Add
            // Gate is chosen.
            map.Down(spot, MouseButtons.Right);
            map.Up(spot, MouseButtons.Right);
            Menu("Add Gate");
            // The airport's gate list gains exactly one entry with the default name, placed at the
            // clicked latitude.
            var added = Assert.Single(apt.GateList, g => g.GateName == "NewGate");
            Assert.Equal(43.0035, added.Position.Latitude, 4);
            Assert.Same(added, map.SelectedGate);

            map.Click(At("GateOverlay", "G1"));
            // The click selects G1; the pointer then leaves for the corner and comes back over G1
            // before the delete entry is chosen.
            map.Move(new Point(0, 0));
            map.Move(At("GateOverlay", "G1"));
            Menu("Delete Gate");
            Assert.DoesNotContain(apt.GateList, g => g.GateName == "G1");
            Assert.DoesNotContain(DataMgr.GetGates("KMPC"), g => g.Name == "G1");

            map.Click(At("TaxiwayOverlay", "P1"));
            map.Move(new Point(0, 0));
            map.Move(At("TaxiwayOverlay", "P1"));
            Menu("Delete");
            // Deleting P1 also removes path P, whose only other point is A2, from the database and
            // removes P1's marker from the overlay.
            Assert.DoesNotContain(DataMgr.GetTaxiPoints("KMPC"), p => p.Name == "P1");
            Assert.DoesNotContain(DataMgr.GetTaxiPaths("KMPC"), p => p.Name == "P");
            Assert.DoesNotContain(map.TaxiwayOverlay.Markers, m => (m.Tag as TaxiPoint)?.Name == "P1");
        }

        [Fact]
        public void FindsAndShowsATaxiRouteToAGate()
        {
            var apt = Open(6004, "KMPD", 44.0, -79.0);
            // Longitude -79.0098 is 0.0002 degrees east of R1, the runway 09 end.
            map.CurAcftPosition = new GeoPoint(44.0, -79.0098);   // at the runway 09 end

            Assert.True(map.FindAndDisplayRoute(apt, apt.GateList.Single().Position, false));
            var shown = Overlay("TaxiRouteOverlay").Routes;
            Assert.True(map.TaxiRouteVisible);
            // The route leaves the runway by B, follows A from A1 to A2, and then runs along P
            // toward the gate; its last leg is tagged with path P as well.
            Assert.Equal(new[] { "B", "A", "P", "P" }, shown.Select(r => ((TaxiPath)r.Tag).Name));   // from the runway end to the gate
            Assert.Equal(apt.GateList.Single().Position.GMapPos, shown.Last().Points.Last());

            // A default aircraft position yields no route, and FindAndDisplayRoute returns false.
            map.CurAcftPosition = new GeoPoint();
            Assert.False(map.FindAndDisplayRoute(apt, apt.GateList.Single().Position, false));
        }

        [Fact]
        public void ShowsTheARTCCAirspacesAroundTheViewWithTheirControllers()
        {
            Open(6005, "KMPE", 45.0, -80.0);
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))   // ids the ARTCC import (numbering from 1) does not reuse
            {
                db.BulkCopy(new BulkCopyOptions { KeepIdentity = true }, new[] { new Airspace { Id = 6005, Type = 13, Name = "ZMP" } });
                db.BulkCopy(new BulkCopyOptions { KeepIdentity = true }, new[] { new ATCController { Id = 6005, Name = "Map Center", Frequency = 132.45, _Type = ATCCtlrType.Center } });
            }
            // A square from 44 to 46 degrees latitude and -81 to -79 longitude encloses the
            // airport at 45, -80.
            foreach (var (lat, lon) in new[] { (44.0, -81.0), (46.0, -81.0), (46.0, -79.0), (44.0, -79.0) })
                data.Add(true, new BoundaryPoint { AirspaceId = 6005, PositionLatitude = lat, PositionLongitude = lon });
            data.Add(true, new AirspaceATCController { AirspaceId = 6005, ATCControllerId = 6005 });
            // Loading is asynchronous, and Wait blocks until the new airspace and its controller
            // are in memory.
            DataMgr.LoadAirspaces().Wait();
            AircraftProfileMgr.CurrentAcftProfile ??= new AircraftProfile();   // frequencies are shown as its radios tune
            ATCController picked = null;
            map.SelectedARTCCCtlrChanged += (s, e) => picked = e.Controller;

            map.Zoom = 7;   // the airspaces within 30 view widths of the centre are drawn
            var shown = map.ShowVisibleARTCCAirspace();

            // Single throws unless exactly one text label in the airspace overlay belongs to this
            // controller.
            var label = Overlay("AirspaceOverlay").Markers.OfType<GMapTextRectangle>().Single(m => ((ATCController)m.Tag).Name == "Map Center");
            Assert.Contains(shown, a => a.Name == "ZMP");
            Assert.NotEmpty(Overlay("AirspaceOverlay").Routes);
            // The frequency is shown with three decimals, so 132.45 appears as "132.450".
            Assert.Contains("132.450", label.Text);
            // After centring on the label and redrawing, the label's local position is current,
            // and the click lands 4 pixels inside it.
            map.Position = label.Position;
            map.Refresh();
            map.Click(new Point(label.LocalPosition.X + 4, label.LocalPosition.Y + 4));
            Assert.Equal("Map Center", picked?.Name);
        }

        [Fact]
        public void SetMapProviderSavesTheChoiceAndIgnoresUnknownNames()
        {
            // A new empty data folder makes the map-source setting be saved to and read back from
            // this test's own settings file.
            AppDataMgr.DataFolder = Path.Combine(Path.GetTempPath(), "p2a-map-" + Guid.NewGuid().ToString("N"));
            Open(6006, "KMPF", 46.0, -81.0);

            map.SetMapProvider("Bing Satellite");
            // Clearing the value before reloading proves that "Bing Satellite" came back from the
            // saved settings.
            AppSettings.DataMntMapSource = "";
            AppSettings.LoadDataMntSettings();
            Assert.Equal("Bing Satellite", AppSettings.DataMntMapSource);
            Assert.Same(GMapProviders.BingSatelliteMap, map.MapProvider);

            map.SetMapProvider("Open Street Map");
            // An unknown provider name leaves the previously chosen OpenStreetMap provider in
            // place.
            map.SetMapProvider("Paper Chart");
            Assert.Same(P2A_OSMProvider.Instance, map.MapProvider);
        }
    }
}
