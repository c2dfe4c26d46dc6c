/*
 * Seeds a test database with airports, runways, navigation points, airways and procedures laid out
 * on simple latitude and longitude grids. It then drives FltPlan and RouteFinder over them to
 * check route building, airway expansion, descent points, approach set-up, direct-to, saving and
 * import/export round trips. The constructor inserts the rows once, skipping when KFPA is already
 * loaded, and then reloads DataMgr's airport and airway caches so the lookups the tests make can
 * find them. NewPlan, RoutePlan and VQPlan build the starting plans the tests extend, and TempFile
 * places every written file under the fixture's folder. Several tests change process-wide state
 * such as AppSettings, RouteFinder flags, the thread culture and DataMgr's GPS plan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using LinqToDB.Data;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>Flight-plan jobs on airports, fixes and airways the tests insert.</summary>
    [Collection("Data")]
    public class FltPlanTests
    {
        /// <summary>
        /// Shared test database fixture: the constructor and Fix add rows through it, and TempFile
        /// takes its Folder.
        /// </summary>
        private readonly DataFixture data;

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this runs before every test.
        /// The inserts below happen only on the first run, while KFPA is not yet found.
        /// </summary>
        public FltPlanTests(DataFixture data)
        {
            this.data = data;
            // A profile is added only when none exists, so SetsUpAndActivatesAnApproach's fallback
            // to GetFirstProfile has one to take.
            if (AircraftProfileMgr.GetFirstProfile() == null)
                AircraftProfileMgr.AddProfile(new AircraftProfile { Name = "Test", ClimbTAS = 150, CruiseTAS = 180, ClimbRate = 1500, DescentRate = 1000, CruiseAltitude = 9000 });
            // KFPA is the first airport inserted and the seed runs top to bottom, so finding it is
            // taken to mean every row below is already in place.
            if (DataMgr.GetAirport("KFPA") != null) return;
            // KFPA and KFPB lie on latitude 40, 2 degrees of longitude apart: about 2 × 60 × cos
            // 40° ≈ 92 NM, the distance BuildsAndChecksARoute's 80 to 120 NM bound is built
            // around.
            long a = AddApt(2001, "KFPA", 40.0, -75.0);
            long b = AddApt(2002, "KFPB", 40.0, -73.0);
            // Runway thresholds sit 0.01 degree from their airport. KFPB gets 27 on its east side
            // and 09 on its west side, and only 09 carries the approach below.
            data.Add(false, DataFixture.Rwy(a, "KFPA", "09", 90, 40.0, -75.01));
            data.Add(false, DataFixture.Rwy(b, "KFPB", "27", 270, 40.0, -72.99));
            long r09 = data.Add(false, DataFixture.Rwy(b, "KFPB", "09", 90, 40.0, -73.01));
            // RNAV 09 at KFPB: IF, FAF, runway, then a missed-approach fix; the track-to-fix legs carry their course, as the navigation data gives it.
            long appr = data.Add(false, new Approach { AirportId = b, RunwayId = r09, ApprName = "R09", apprType = (long)ApproachType.RNAV, RunwayName = "RW09", MissedApproachStartIndex = 3 });
            // Legs run west to east along latitude 40. IAF to FAF and FAF to runway are each 0.17
            // degree of longitude, about 0.17 × 60 × 0.766 ≈ 7.8 NM here, and FPMAP lies 0.21
            // degree past the runway.
            var legs = new[] { ("FPIAF", -73.35, 3000L, ARINC424LegType.IF_InitialFix), ("FPFAF", -73.18, 2000L, ARINC424LegType.TF_TrackToFix), ("RW09", -73.01, 100L, ARINC424LegType.TF_TrackToFix), ("FPMAP", -72.8, 3000L, ARINC424LegType.TF_TrackToFix) };
            // Only the TF legs get MagCourse 90. The IF leg's course stays null, and the (double?)
            // cast lets both arms of the conditional share one type.
            foreach (var (id, lon, alt, type) in legs)
                data.Add(false, new TERPLeg { FINALApproachId = appr, Identifier = id, Latitude = 40.0, Longitude = lon, type = (long)type, FirstAltitude = alt, AltitudeConstraint = (long)AltitudeConstraint.AtAltitude, MagCourse = type == ARINC424LegType.TF_TrackToFix ? 90 : (double?)null });
            // STAR FPSTR1 at KFPB: one common route, FPSTA to FPSTB.
            long star = data.Add(false, new STARSegment { AirportId = b, Name = "FPSTR1", StarSegmentType = (long)STARSegmentType.CommonRoute });
            // The STAR's two legs carry positions only, with no altitude or course. FPSTB at
            // -73.15 lies between the approach's IAF and FAF longitudes.
            foreach (var (id, lat, lon, type) in new[] { ("FPSTA", 40.05, -73.3, ARINC424LegType.IF_InitialFix), ("FPSTB", 40.0, -73.15, ARINC424LegType.TF_TrackToFix) })
                data.Add(false, new TERPLeg { StarId = star, Identifier = id, Latitude = lat, Longitude = lon, type = (long)type });
            // V901 runs ALPHA, BRAVO, CHAPS, DELLA eastward. The plans below take it from ALPHA
            // only to CHAPS, so the asserted routes leave DELLA out. BRAVO at 40.10 sits north of
            // the direct track.
            long f1 = Fix("ALPHA", 40.05, -74.6), f2 = Fix("BRAVO", 40.10, -74.0), f3 = Fix("CHAPS", 40.05, -73.4), f4 = Fix("DELLA", 40.0, -72.5);
            // FPIAF also exists as a NavFix at the approach's IF position. This lets
            // SetsUpAndActivatesAnApproach add it with GetNavFix and end the route where the
            // approach begins.
            Fix("FPIAF", 40.0, -73.35);
            long awy = data.Add(true, new Airway { Identifier = "V901" });
            data.Add(true, Seg(awy, "ALPHA", f1, "BRAVO", f2));
            data.Add(true, Seg(awy, "BRAVO", f2, "CHAPS", f3));
            data.Add(true, Seg(awy, "CHAPS", f3, "DELLA", f4));
            // Airways: V455 TOLIX-MERDY-PUCAN (victor) and J82 KIDRO-PUCAN-SORVA (jet) between KVQA and KVQB.
            data.Add(false, DataFixture.Rwy(AddApt(2003, "KVQA", 36.0, -97.0), "KVQA", "36", 360, 35.99, -97.0));
            AddApt(2004, "KVQB", 38.5, -97.0);
            // TOLIX, MERDY, PUCAN and SORVA lie on longitude -97 at 0.5 degree (30 NM) steps.
            // KIDRO lies off to the west, so J82 reaches PUCAN from the side, and PUCAN is the one
            // point the two airways share.
            long tolix = Fix("TOLIX", 36.5, -97.0), merdy = Fix("MERDY", 37.0, -97.0), pucan = Fix("PUCAN", 37.5, -97.0), kidro = Fix("KIDRO", 37.3, -97.5), sorva = Fix("SORVA", 38.0, -97.0);
            long v455 = data.Add(true, new Airway { Identifier = "V455" }), j82 = data.Add(true, new Airway { Identifier = "J82" });
            // These airways are typed Victor and Jet. The other airways here take Seg's default,
            // Both.
            data.Add(true, Seg(v455, "TOLIX", tolix, "MERDY", merdy, AirwayType.Victor));
            data.Add(true, Seg(v455, "MERDY", merdy, "PUCAN", pucan, AirwayType.Victor));
            data.Add(true, Seg(j82, "KIDRO", kidro, "PUCAN", pucan, AirwayType.Jet));
            data.Add(true, Seg(j82, "PUCAN", pucan, "SORVA", sorva, AirwayType.Jet));
            // SID FPDEP1 at KFPC: from runway 09, climb on heading 090 to 4,100 ft.
            long c = AddApt(2005, "KFPC", 41.5, -76.0);
            data.Add(false, DataFixture.Rwy(c, "KFPC", "09", 90, 41.5, -76.01));
            long sid = data.Add(false, new SIDSegment { AirportId = c, Name = "FPDEP1", TransitionName = "RW09", SidSegmentType = (long)SIDSegmentType.RunwayTransition });
            data.Add(false, new TERPLeg { SidId = sid, type = (long)ARINC424LegType.VA_HeadingToAltitude, MagCourse = 90, FirstAltitude = 4100 });
            // KRFA to KRFB, north over J1200 RFAAA-RFBBB-RFCCC, its fixes 60 NM apart; the RNAV 36 at KRFB begins at RFCCC.
            long ra = AddApt(1200, "KRFA", 20.0, -160.0), rb = AddApt(1201, "KRFB", 23.5, -160.0);
            // KRFA and KRFB lie on longitude -160, 3.5 degrees (210 NM) apart. RFCCC, the
            // approach's first point and J1200's last, is 0.6 degree (36 NM) south of KRFB.
            data.Add(false, DataFixture.Rwy(ra, "KRFA", "36", 360, 19.99, -160.0));
            long r36 = data.Add(false, DataFixture.Rwy(rb, "KRFB", "36", 360, 23.49, -160.0));
            long appr36 = data.Add(false, new Approach { AirportId = rb, RunwayId = r36, ApprName = "R36", apprType = (long)ApproachType.RNAV, RunwayName = "RW36", MissedApproachStartIndex = 3 });
            foreach (var (id, lat, alt, type) in new[] { ("RFCCC", 22.9, 3000L, ARINC424LegType.IF_InitialFix), ("RFFAF", 23.3, 2000L, ARINC424LegType.TF_TrackToFix), ("RW36", 23.49, 100L, ARINC424LegType.TF_TrackToFix), ("RFMAP", 23.8, 3000L, ARINC424LegType.TF_TrackToFix) })
                data.Add(false, new TERPLeg { FINALApproachId = appr36, Identifier = id, Latitude = lat, Longitude = -160.0, type = (long)type, FirstAltitude = alt, AltitudeConstraint = (long)AltitudeConstraint.AtAltitude, MagCourse = type == ARINC424LegType.TF_TrackToFix ? 360 : (double?)null });
            // RFAAA is 0.9 degree (54 NM) north of KRFA. Each airway point is one degree from the
            // next, so the last point before RFCCC, RFBBB, is 60 NM back.
            long rf1 = Fix("RFAAA", 20.9, -160.0), rf2 = Fix("RFBBB", 21.9, -160.0), rf3 = Fix("RFCCC", 22.9, -160.0);
            long j1200 = data.Add(true, new Airway { Identifier = "J1200" });
            data.Add(true, Seg(j1200, "RFAAA", rf1, "RFBBB", rf2));
            data.Add(true, Seg(j1200, "RFBBB", rf2, "RFCCC", rf3));
            // KRFC and KRFD, 60 NM apart with no airway near them.
            data.Add(false, DataFixture.Rwy(AddApt(1202, "KRFC", 20.0, -150.0), "KRFC", "36", 360, 19.99, -150.0));
            // Both airports have only runway 36, and no NavFix or airway is inserted anywhere near
            // longitude -150.
            data.Add(false, DataFixture.Rwy(AddApt(1203, "KRFD", 21.0, -150.0), "KRFD", "36", 360, 20.99, -150.0));
            // KRGA to KRGB, 60 NM north; J1500 joins RGAAA, abeam between them, to RGZZZ behind KRGA.
            data.Add(false, DataFixture.Rwy(AddApt(1500, "KRGA", 10.0, -140.0), "KRGA", "36", 360, 9.99, -140.0));
            data.Add(false, DataFixture.Rwy(AddApt(1501, "KRGB", 11.0, -140.0), "KRGB", "36", 360, 10.99, -140.0));
            // RGZZZ at 9.5 lies 30 NM south of KRGA. RGAAA at 10.5 lies 30 NM north of it, halfway
            // to KRGB at 11.0, and J1500 has only this one segment.
            long j1500 = data.Add(true, new Airway { Identifier = "J1500" });
            data.Add(true, Seg(j1500, "RGZZZ", Fix("RGZZZ", 9.5, -140.0), "RGAAA", Fix("RGAAA", 10.5, -140.0)));
            // The caches are reloaded after every insert so lookups through DataMgr see the new
            // rows. LoadAirways returns a task and is waited on with Wait because a constructor
            // cannot be async.
            DataMgr.LoadAirports();
            DataMgr.LoadAirways().Wait();
        }

        /// <summary>
        /// Writes the airport with BulkCopy into both the base and the dynamic database.
        /// KeepIdentity stores the given id as the row's identity value rather than a generated
        /// one. The same id is returned for the runways and procedures inserted next, and every
        /// test airport gets TransitionAltitude 18000.
        /// </summary>
        private static long AddApt(long id, string icao, double lat, double lon)
        {
            var apt = DataFixture.Apt(icao, lat, lon, id);
            apt.TransitionAltitude = 18000;
            foreach (var cs in new[] { DataMgr.P2ABaseDBConnString, DataMgr.P2ADynamicDBConnString })
                using (var db = new P2ADataDB(cs))
                    db.BulkCopy(new LinqToDB.Data.BulkCopyOptions { KeepIdentity = true }, new[] { apt });
            return id;
        }

        /// <summary>
        /// Adds a NavFix with country code US and returns what data.Add returns, which Seg then
        /// stores as a segment's NavFix1Id or NavFix2Id.
        /// </summary>
        private long Fix(string ident, double lat, double lon) =>
            data.Add(true, new NavFix { Identifier = ident, PositionLatitude = lat, PositionLongitude = lon, CountryCode = "US" });

        /// <summary>
        /// Builds one segment between two named points with Direction Any; without a type argument
        /// the segment gets AirwayType.Both.
        /// </summary>
        private static AirwaySegment Seg(long awy, string from, long fromId, string to, long toId, AirwayType type = AirwayType.Both) =>
            new AirwaySegment { AirwayId = awy, Fix1Identifier = from, Fix2Identifier = to, NavFix1Id = fromId, NavFix2Id = toId, Type = type, Direction = AirwaySegmentDirection.Any };

        /// <summary>
        /// Starting IFR plan from KFPA to KFPB at 9000 ft, 180 kt ground speed and 1000 fpm
        /// descent. No runways or route points are set, so callers add those themselves.
        /// </summary>
        private static FltPlan NewPlan()
        {
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "TEST" };
            fp.DepartureAirport = DataMgr.GetAirport("KFPA");
            fp.DestinationAirport = DataMgr.GetAirport("KFPB");
            fp.CruiseAltitude = 9000;
            fp.PlanGS = 180;
            fp.DescentRate = 1000;
            return fp;
        }

        /// <summary>KFPA FPONE V901 FPTRE KFPB, built and checked.</summary>
        private static FltPlan RoutePlan()
        {
            // Departure runway 09 and arrival runway 27 are chosen first, on the airport objects
            // the plan holds.
            var fp = NewPlan();
            fp.DepartureAirport.SetIFRDepartureRunway("09");
            fp.DestinationAirport.SetIFRArrivalRunway("27");
            // ALPHA goes in direct first, then AddAirway expands V901 from ALPHA to CHAPS, giving
            // the route ALPHA BRAVO CHAPS that the tests assert.
            fp.AddWpt(new Wpt(DataMgr.GetNavFix("ALPHA")), AirwayType.Direct);
            fp.AddAirway(DataMgr.GetNavFix("ALPHA"), DataMgr.GetNavFix("CHAPS"), DataMgr.GetAirway("V901"));
            // Validate's result is not checked here; BuildsAndChecksARoute asserts it for the same
            // steps.
            fp.Validate();
            return fp;
        }

        /// <summary>
        /// Directory.CreateDirectory does nothing when the folder exists, so every call is
        /// harmless. Files are never deleted, and a name reused within a test is overwritten.
        /// </summary>
        private string TempFile(string name)
        {
            var dir = Path.Combine(data.Folder, "fpl");
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, name);
        }

        /// <summary>The fixes' positions as the simulators' plans write them.</summary>
        private static readonly string[] Pos = { "N40° 3' 0.00\",W74° 36' 0.00\"", "N40° 6' 0.00\",W74° 0' 0.00\"", "N40° 3' 0.00\",W73° 24' 0.00\"" };

        /// <summary>
        /// Turns waypoints into an identifier array so Assert.Equal compares element by element and
        /// Array.IndexOf can search it.
        /// </summary>
        private static string[] Idents(System.Collections.Generic.IEnumerable<Wpt> wpts) => wpts.Select(w => w.Identifier).ToArray();

        /// <summary>One TOD, one approach start and one IF, in that order before the FAF, the start outside the IF (not on final).</summary>
        private static void OneStartInFlyableOrder(FltPlan fp, string how)
        {
            // The plan text prefixed to each message names the stage that failed and lists the
            // whole display route.
            var ids = Idents(fp.DisplayRoute);
            string route = how + ": " + string.Join(" ", ids);
            // Each of the three identifiers must occur exactly once. This also guarantees that the
            // IndexOf lookups below return real positions rather than -1.
            Assert.True(new[] { "TOD", "APPRSTART", "FPIAF" }.All(id => ids.Count(i => i == id) == 1), route);
            int start = Array.IndexOf(ids, "APPRSTART"), iaf = Array.IndexOf(ids, "FPIAF");
            // FPFAF's presence is not checked separately: if it were missing, IndexOf would give
            // -1 and iaf < -1 would fail.
            Assert.True(Array.IndexOf(ids, "TOD") < iaf && start < iaf && iaf < Array.IndexOf(ids, "FPFAF"), route);
            // Distances are measured to the last display point, which SetsUpAndActivatesAnApproach
            // expects to be the runway because the destination waypoint is dropped.
            var rwy = fp.DisplayRoute.Last().Position;
            Assert.True(fp.DisplayRoute[start].Position.DistanceTo(rwy) > fp.DisplayRoute[iaf].Position.DistanceTo(rwy), route);
        }

        [Fact]
        public void BuildsAndChecksARoute()
        {
            var fp = NewPlan();
            var told = new List<string>();
            fp.P2A_PropertyChanged += (s, e) => told.Add(e.PropertyName + " " + (e.NewValue as Wpt)?.Identifier);   // as the flight-plan panel listens
            fp.AddWpt(new Wpt(DataMgr.GetNavFix("ALPHA")), AirwayType.Direct);
            // AddWpt must raise P2A_PropertyChanged named AddWpt with the new Wpt as NewValue. For
            // any other value type, the handler's ?. turns the identifier part into an empty
            // string.
            Assert.Contains("AddWpt ALPHA", told);
            fp.AddAirway(DataMgr.GetNavFix("ALPHA"), DataMgr.GetNavFix("CHAPS"), DataMgr.GetAirway("V901"));

            Assert.True(fp.Validate(), fp.ValidityMessage);   // builds the routes and their altitudes
            // TOD is filtered out because it sits among the route points. The rest must be exactly
            // the two airports with V901 expanded between ALPHA and CHAPS.
            Assert.Equal(new[] { "KFPA", "ALPHA", "BRAVO", "CHAPS", "KFPB" }, Idents(fp.DisplayRoute.Where(w => w.Type != WptType.TOD)));
            // Direct KFPA to KFPB is about 92 NM. The dogleg north through BRAVO at 40.10 adds a
            // little but stays inside 80 to 120.
            Assert.True(fp.PlanDist > 80 && fp.PlanDist < 120);
            // No point may be planned above the 9000 ft cruise altitude.
            Assert.Equal(9000, fp.DisplayRoute.Max(w => w.TargetAltitude));
            var tod = fp.DisplayRoute.Single(w => w.Type == WptType.TOD);   // top of descent, on the route at cruise altitude
            Assert.Equal(9000, tod.TargetAltitude);
            // An index above 1 puts TOD after both KFPA and ALPHA. For scale, a straight 1000 fpm
            // descent from 9000 to the 100 ft end lasts 8.9 minutes, about 27 NM at 180 kt.
            Assert.True(fp.DisplayRoute.IndexOf(tod) > 1 && fp.TODDist > 0);
            fp.CalcDescent();   // run again when the plan changes: the old TOD goes
            Assert.Single(fp.DisplayRoute, w => w.Type == WptType.TOD);
            Assert.Single(fp.FullRoute, w => w.Type == WptType.TOD);   // the full route gets it too
            Assert.Equal(100, fp.DisplayRoute.Last().TargetAltitude);

            // The index comes from DisplayRoute because RemoveDisplayWptsAt takes display
            // positions.
            fp.RemoveDisplayWptsAt(fp.DisplayRoute.FindIndex(w => w.Identifier == "BRAVO"));
            Assert.DoesNotContain(fp.DisplayRoute, w => w.Identifier == "BRAVO");

            fp.CruiseAltitude = 400;   // read as FL400; eastbound, it is raised to the odd level
            Assert.Equal(41000, fp.CruiseAltitude);
            // With no departure airport, Validate must return false, the failing counterpart of
            // the assert that passed above.
            fp.DepartureAirport = null;
            Assert.False(fp.Validate());
        }

        /// <summary>
        /// IFR plan from KVQA to KVQB at 9000 ft, with TOLIX as its only route point so airway
        /// calls can start from it.
        /// </summary>
        private static FltPlan VQPlan()
        {
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "VQ", DepartureAirport = DataMgr.GetAirport("KVQA"), DestinationAirport = DataMgr.GetAirport("KVQB"), CruiseAltitude = 9000, PlanGS = 180, DescentRate = 1000 };
            fp.AddWpt(new Wpt(DataMgr.GetNavFix("TOLIX")), AirwayType.Direct);
            return fp;
        }

        [Fact]
        public void AddsAirwayLegsToTheLastFixBackwardsAndAcrossAirways()
        {
            var fp = VQPlan();   // to V455's last fix, then on along J82 to its last fix
            fp.AddAirway(DataMgr.GetNavFix("TOLIX"), DataMgr.GetNavFix("PUCAN"), DataMgr.GetAirway("V455"));
            fp.AddAirway(DataMgr.GetNavFix("PUCAN"), DataMgr.GetNavFix("SORVA"), DataMgr.GetAirway("J82"));
            Assert.True(fp.Validate(), fp.ValidityMessage);
            // Route.Wpts holds the en-route points without the airports.
            Assert.Equal(new[] { "TOLIX", "MERDY", "PUCAN", "SORVA" }, Idents(fp.Route.Wpts));
            // Via names the airway leading into each point. TOLIX, entered direct, is skipped, so
            // MERDY and PUCAN carry V455 and SORVA carries J82.
            Assert.Equal(new[] { "V455", "V455", "J82" }, fp.Route.Wpts.Skip(1).Select(w => w.Via).ToArray());

            // This plan has no PlanGS or DescentRate and is never validated; only the order
            // AddAirway produces is checked.
            var back = new FltPlan { Type = FltPlanType.IFR, DepartureAirport = DataMgr.GetAirport("KVQB"), DestinationAirport = DataMgr.GetAirport("KVQA"), CruiseAltitude = 8000 };
            back.AddWpt(new Wpt(DataMgr.GetNavFix("SORVA")), AirwayType.Direct);   // against the segment order, from each airway's last fix
            back.AddAirway(DataMgr.GetNavFix("SORVA"), DataMgr.GetNavFix("PUCAN"), DataMgr.GetAirway("J82"));
            back.AddAirway(DataMgr.GetNavFix("PUCAN"), DataMgr.GetNavFix("TOLIX"), DataMgr.GetAirway("V455"));
            Assert.Equal(new[] { "SORVA", "PUCAN", "MERDY", "TOLIX" }, Idents(back.Route.Wpts));

            var text = new FltPlan();
            // The importer takes one space-separated line of departure, entry point, airway, exit
            // point, airway, exit point and destination. Its airway tokens must expand to the same
            // four points the AddAirway calls gave.
            Assert.True(text.ImportSimBriefFltPlan("KVQA TOLIX V455 PUCAN J82 SORVA KVQB"));
            Assert.Equal(new[] { "TOLIX", "MERDY", "PUCAN", "SORVA" }, Idents(text.Route.Wpts));
        }

        [Fact]
        public void ExportsAnAirwayRouteAndReadsItBack()
        {
            var fp = VQPlan();
            fp.AddAirway(DataMgr.GetNavFix("TOLIX"), DataMgr.GetNavFix("PUCAN"), DataMgr.GetAirway("V455"));
            fp.AddAirway(DataMgr.GetNavFix("PUCAN"), DataMgr.GetNavFix("SORVA"), DataMgr.GetAirway("J82"));
            // Runway 36 is set so the exported header carries DEP_RUNWAY=36, which the
            // ExportToP3DFile output is checked for below.
            fp.DepartureAirport.SetIFRDepartureRunway("36");
            Assert.True(fp.Validate(), fp.ValidityMessage);
            var route = new[] { "TOLIX", "MERDY", "PUCAN", "SORVA" };

            // Each export is read back by its matching importer into a FltPlan, and the four route
            // points must come back unchanged with the airports excluded.
            fp.ExportToMSFSFile(TempFile("vq.pln"));
            var msfs = new FltPlan();
            msfs.ImportFromMSFSFile(TempFile("vq.pln"));
            Assert.Equal(new[] { "KVQA", "KVQB" }, new[] { msfs.DepartureAirportICAO, msfs.DestinationAirportICAO });
            Assert.Equal(route, Idents(msfs.Route.Wpts));
            AppSettings.ExportProcedures = false;   // only the route's own points, with their airways
            // The finally restores ExportProcedures even if the export throws, so later exports
            // include procedures again.
            try { fp.ExportToMSFSFile(TempFile("vqplain.pln")); } finally { AppSettings.ExportProcedures = true; }
            // The same msfs object is reused, so this second import must replace its route rather
            // than add to it for the assert to hold.
            msfs.ImportFromMSFSFile(TempFile("vqplain.pln"));
            Assert.Equal(route, Idents(msfs.Route.Wpts));

            fp.ExportToP3DFile(TempFile("vqp3d.pln"));
            var p3dPlan = new FltPlan();
            p3dPlan.ImportFromFS_P3D(TempFile("vqp3d.pln"));
            Assert.Equal(new[] { "KVQA", "KVQB" }, new[] { p3dPlan.DepartureAirportICAO, p3dPlan.DestinationAirportICAO });
            Assert.Equal(route, Idents(p3dPlan.Route.Wpts));
            Assert.Equal(new[] { "V455", "J82" }, new[] { p3dPlan.Route.Wpts[1].Via, p3dPlan.Route.Wpts[3].Via });
            // The file is read as ISO-8859-1 so the degree signs in the expected lines compare
            // character for character.
            var p3d = File.ReadAllLines(TempFile("vqp3d.pln"), System.Text.Encoding.GetEncoding("ISO-8859-1"));
            Assert.Contains("DEP_LLA=N36° 0' 0.00\",W97° 0' 0.00\",+100", p3d);
            Assert.Contains("DEP_RUNWAY=36", p3d);
            // Numbered lines have the form n=IDENT,...; the regex keeps the number and the
            // identifier. The six points KVQA, the four route points and KVQB must be numbered 1
            // to 6 in that order.
            var points = p3d.Select(l => System.Text.RegularExpressions.Regex.Match(l, @"^(\d+)=(\w+),")).Where(m => m.Success).ToArray();
            Assert.Equal(new[] { "KVQA" }.Concat(route).Concat(new[] { "KVQB" }), points.Select(m => m.Groups[2].Value));
            Assert.Equal(Enumerable.Range(1, 6).Select(i => i.ToString()), points.Select(m => m.Groups[1].Value));

            fp.ExportToXPlane11FMSFile(TempFile("vq.fms"));
            var xp = new FltPlan();
            xp.ImportFromXPlaneFMSFile(TempFile("vq.fms"));
            Assert.Equal(route, Idents(xp.Route.Wpts));
            // Reading the file just written must report no import errors.
            Assert.Empty(xp.ImportErrorMsgs);

            // ExportToTextString is given a path and writes the route line there. The trimmed text
            // goes straight back into ImportSimBriefFltPlan.
            fp.ExportToTextString(TempFile("vq.txt"));
            var text = new FltPlan();
            Assert.True(text.ImportSimBriefFltPlan(File.ReadAllText(TempFile("vq.txt")).Trim()));
            Assert.Equal(route, Idents(text.Route.Wpts));
        }

        [Fact]
        public void ImportsPlansFromFilesAndText()
        {
            // These are the three V901 points. Each file below writes them with Pos[i]: 40.05 is
            // 40° 3', 74.6 is 74° 36', 40.10 is 40° 6' and 73.4 is 73° 24'.
            var route = new[] { "ALPHA", "BRAVO", "CHAPS" };
            // Hand-built file for ImportFromMSFSFile, using ATCWaypoint id attributes,
            // WorldPosition, ICAO blocks and CruisingAlt. The airports carry no position.
            File.WriteAllText(TempFile("msfs2020.pln"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<SimBase.Document Type=\"AceXML\" version=\"1,0\"><FlightPlan.FlightPlan>" +
                "<Title>KFPA to KFPB</Title><FPType>IFR</FPType><CruisingAlt>9000</CruisingAlt><DepartureID>KFPA</DepartureID><DestinationID>KFPB</DestinationID>" +
                "<ATCWaypoint id=\"KFPA\"><ATCWaypointType>Airport</ATCWaypointType></ATCWaypoint>" +
                string.Concat(route.Select((r, i) =>
                    $"<ATCWaypoint id=\"{r}\"><ATCWaypoint.ATCWaypointType><Text>en_route</Text></ATCWaypoint.ATCWaypointType><ATCWaypointType>enroute</ATCWaypointType>" +
                    $"<WorldPosition>{Pos[i]},+000000.00</WorldPosition><ICAO><ICAORegion>US</ICAORegion><ICAOIdent>{r}</ICAOIdent></ICAO></ATCWaypoint>")) +
                "<ATCWaypoint id=\"KFPB\"><ATCWaypointType>Airport</ATCWaypointType></ATCWaypoint></FlightPlan.FlightPlan></SimBase.Document>");
            var msfs = new FltPlan();
            msfs.ImportFromMSFSFile(TempFile("msfs2020.pln"));
            Assert.Equal("KFPA", msfs.DepartureAirportICAO);
            Assert.Equal("KFPB", msfs.DestinationAirportICAO);
            Assert.Equal(9000, msfs.CruiseAltitude);
            Assert.Equal(route, Idents(msfs.Route.Wpts));
            // an NDB on an airway with no position and not in the data is left out; the points after it stay
            File.WriteAllText(TempFile("msfsndb.pln"), File.ReadAllText(TempFile("msfs2020.pln")).Replace("<ATCWaypoint id=\"ALPHA\">",
                "<ATCWaypoint id=\"FPNDB\"><ATCWaypointType>NDB</ATCWaypointType><InRouteAirway>V901</InRouteAirway><ICAO><ICAORegion>US</ICAORegion><ICAOIdent>FPNDB</ICAOIdent></ICAO></ATCWaypoint><ATCWaypoint id=\"ALPHA\">"));
            // Reimporting into the same object must give exactly the three known points, with
            // FPNDB dropped and ALPHA still following it.
            msfs.ImportFromMSFSFile(TempFile("msfsndb.pln"));
            Assert.Equal(route, Idents(msfs.Route.Wpts));
            // The same file with the cruise altitude written as 9000.000.
            File.WriteAllText(TempFile("msfsalt.pln"), File.ReadAllText(TempFile("msfs2020.pln")).Replace(">9000<", ">9000.000<"));
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // In de-DE the period is the group separator and the comma the decimal mark, so a
                // culture-sensitive parse would not read 9000.000 as 9000.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                msfs.ImportFromMSFSFile(TempFile("msfsalt.pln"));   // read where the decimal separator is a comma
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            // The saved culture is already back in place here, so a failing assert cannot leave
            // de-DE on the thread.
            Assert.Equal(9000, msfs.CruiseAltitude);

            // This form uses AtcId attributes and CruisingAltitude, with airport positions given.
            // Only the destination and the route are asserted.
            File.WriteAllText(TempFile("p3d.pln"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<SimBase.Document Type=\"AceXML\" version=\"1,0\"><FlightPlan.FlightPlan>" +
                "<Title>KFPA to KFPB</Title><FPType>IFR</FPType><CruisingAltitude>9000</CruisingAltitude><DepartureID>KFPA</DepartureID><DestinationID>KFPB</DestinationID>" +
                "<ATCWaypoint AtcId=\"KFPA\"><ATCWaypointType>Airport</ATCWaypointType><WorldPosition>N40° 0' 0.00\",W75° 0' 0.00\",+000100.00</WorldPosition></ATCWaypoint>" +
                string.Concat(route.Select((r, i) => $"<ATCWaypoint AtcId=\"{r}\"><ATCWaypointType>Intersection</ATCWaypointType><WorldPosition>{Pos[i]},+000000.00</WorldPosition></ATCWaypoint>")) +
                "<ATCWaypoint AtcId=\"KFPB\"><ATCWaypointType>Airport</ATCWaypointType><WorldPosition>N40° 0' 0.00\",W73° 0' 0.00\",+000100.00</WorldPosition></ATCWaypoint>" +
                "</FlightPlan.FlightPlan></SimBase.Document>");
            var p3d = new FltPlan();
            p3d.ImportFromFS_P3D(TempFile("p3d.pln"));
            Assert.Equal("KFPB", p3d.DestinationAirportICAO);
            Assert.Equal(route, Idents(p3d.Route.Wpts));

            var latLon = new[] { "<Lat>40.05</Lat><Lon>-74.6</Lon>", "<Lat>40.10</Lat><Lon>-74.0</Lon>", "<Lat>40.05</Lat><Lon>-73.4</Lon>" };   // Plan-G: each point's id, with its height, latitude and longitude
            File.WriteAllText(TempFile("planG.pln"),
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<SimBase.Document Type=\"AceXML\" version=\"1,0\"><FlightPlan.FlightPlan>" +
                "<ATCWaypoint id=\"KFPA\"><ATCWaypointType>Airport</ATCWaypointType><WorldPosition>N40° 0' 0.00\",W75° 0' 0.00\",+000100.00</WorldPosition><DeltaHeight>100</DeltaHeight><Lat>40.0</Lat><Lon>-75.0</Lon></ATCWaypoint>" +
                string.Concat(route.Select((r, i) => $"<ATCWaypoint id=\"{r}\"><ATCWaypointType>Intersection</ATCWaypointType><WorldPosition>{Pos[i]},+000000.00</WorldPosition><DeltaHeight>9000</DeltaHeight>{latLon[i]}</ATCWaypoint>")) +
                "<ATCWaypoint id=\"KFPB\"><ATCWaypointType>Airport</ATCWaypointType><WorldPosition>N40° 0' 0.00\",W73° 0' 0.00\",+000100.00</WorldPosition><DeltaHeight>100</DeltaHeight><Lat>40.0</Lat><Lon>-73.0</Lon></ATCWaypoint>" +
                "</FlightPlan.FlightPlan></SimBase.Document>");
            var planG = new FltPlan();
            planG.ImportFromPlanGFile(TempFile("planG.pln"));
            Assert.Equal(new[] { "KFPA", "KFPB" }, new[] { planG.DepartureAirportICAO, planG.DestinationAirportICAO });
            Assert.Equal(route, Idents(planG.Route.Wpts));

            var text = new FltPlan();   // pasted route text, tab-separated as the real-world route sites give it
            // Tokens are tab-separated with DCT between the points. DCT adds no route point, and
            // the airports at each end stay out of Route.Wpts.
            Assert.True(text.ImportRealWorldFltPlan("KFPA\tALPHA\tDCT\tBRAVO\tDCT\tCHAPS\tKFPB"));
            Assert.Equal(route, Idents(text.Route.Wpts));
            // the full format: the same route line, then the plan's other lines
            var full = "KFPA\tALPHA\tDCT\tBRAVO\tDCT\tCHAPS\tKFPB\r\n1025 410 3535 MD82/L\r\nDocument=40\r\nRoute=KFPA ALPHA DCT BRAVO DCT CHAPS KFPB\r\nRealWorldOrigin=KFPA\r\nRealWorldDestination=KFPB";
            Assert.True(text.ImportRealWorldFltPlan(full), string.Join("\n", text.ImportErrorMsgs));
            Assert.Equal(route, Idents(text.Route.Wpts));
            // The same text given to ImportFlightAwareFltPlan keeps KFPB as a route point after
            // CHAPS, unlike the other text importers.
            var flightAware = new FltPlan();
            Assert.True(flightAware.ImportFlightAwareFltPlan(full), string.Join("\n", flightAware.ImportErrorMsgs));
            Assert.Equal(route.Concat(new[] { "KFPB" }), Idents(flightAware.Route.Wpts));

            var fpdb = new FltPlan();   // pasted from the flight-plan database, one point a line
            // One identifier per CRLF-separated line. The first and last lines must become the
            // airports and only the middle lines the route.
            Assert.True(fpdb.ImportFPDBFltPlan("KFPA\r\nALPHA\r\nBRAVO\r\nCHAPS\r\nKFPB"), string.Join("\n", fpdb.ImportErrorMsgs));
            Assert.Equal(new[] { "KFPA", "KFPB" }, new[] { fpdb.DepartureAirportICAO, fpdb.DestinationAirportICAO });
            Assert.Equal(route, Idents(fpdb.Route.Wpts));
            var pfpx = new FltPlan();   // a route point on the equator
            // Slash-separated tokens. 00N074W must come back as latitude 0 and longitude -74, with
            // the W giving the negative sign.
            Assert.True(pfpx.ImportPFPXFltPlan("KFPA/ALPHA/00N074W/KFPB"), string.Join("\n", pfpx.ImportErrorMsgs));
            Assert.Equal(new[] { 0.0, -74.0 }, new[] { pfpx.Route.Wpts.Last().Position.Latitude, pfpx.Route.Wpts.Last().Position.Longitude });

            File.WriteAllText(TempFile("simbrief.xml"), "<OFP><origin><icao_code>KFPA</icao_code></origin><destination><icao_code>KFPB</icao_code></destination>" +
                "<general><route>ALPHA DCT BRAVO DCT CHAPS</route></general></OFP>");
            // The OFP XML is parsed with XDocument, and the origin, route and destination texts
            // are joined with spaces into one line for the line importer.
            var ofp = System.Xml.Linq.XDocument.Load(TempFile("simbrief.xml")).Root;
            var simbrief = new FltPlan();
            Assert.True(simbrief.ImportSimBriefFltPlan(ofp.Element("origin").Element("icao_code").Value + " " + ofp.Element("general").Element("route").Value + " " + ofp.Element("destination").Element("icao_code").Value));
            Assert.Equal(route, Idents(simbrief.Route.Wpts));

            // Mistakes the importers check: a missing file, a file of another kind, a file of no known format.
            var bad = new FltPlan();
            // The same bad plan object takes all three failures. A missing file must leave at
            // least one import error message, and the call must not throw.
            bad.ImportFromFS_P3D(TempFile("missing.pln"));
            Assert.NotEmpty(bad.ImportErrorMsgs);
            // A well-formed XML file with no flight-plan elements must leave DepartureAirport
            // unset.
            bad.ImportFromMSFSFile(TempFile("simbrief.xml"));
            Assert.Null(bad.DepartureAirport);
            File.WriteAllText(TempFile("garbage.pln"), "this is not a flight plan");
            // Plain text in a .pln file must yield no route points.
            bad.ImportFromFS_P3D(TempFile("garbage.pln"));
            Assert.Empty(bad.Route.Wpts);
        }

        [Fact]
        public void ExportsToTheOfferedFormatsAndReadsBack()
        {
            // RoutePlan gives KFPA runway 09, KFPB runway 27 and the route ALPHA BRAVO CHAPS.
            var fp = RoutePlan();
            var route = new[] { "ALPHA", "BRAVO", "CHAPS" };

            fp.ExportToMSFSFile(TempFile("msfs.pln"));
            var pln = System.Xml.Linq.XDocument.Load(TempFile("msfs.pln"));
            // The exported .pln is read as XML: the ATCWaypoint id attributes must list both
            // airports and the three points in route order.
            Assert.Equal(new[] { "KFPA", "ALPHA", "BRAVO", "CHAPS", "KFPB" }, pln.Descendants("ATCWaypoint").Select(w => (string)w.Attribute("id")).ToArray());

            fp.ExportToXPlane11FMSFile(TempFile("xp11.fms"));
            var xp = new FltPlan();
            xp.ImportFromXPlaneFMSFile(TempFile("xp11.fms"));
            Assert.Equal("KFPA", xp.DepartureAirportICAO);
            Assert.Equal("KFPB", xp.DestinationAirportICAO);
            Assert.Equal(route, Idents(xp.Route.Wpts));
            Assert.Empty(xp.ImportErrorMsgs);   // V901 found between the route fixes

            fp.ExportToP3DFile(TempFile("p3dout.pln"));
            // For these two files only the presence of BRAVO, V901's middle point, is checked.
            fp.ExportToPMDG_Rte_File(TempFile("pmdg.rte"));
            foreach (var f in new[] { "p3dout.pln", "pmdg.rte" })
                Assert.Contains("BRAVO", File.ReadAllText(TempFile(f)));
            fp.ExporttoTFDiFile(TempFile("tfdi.txt"));   // every route point is written, the ones with no airway too
            // Lines starting RTE are split on spaces with the identifier at index 4. TOD lines are
            // dropped before comparing with the airports and the route.
            Assert.Equal(new[] { "KFPA" }.Concat(route).Concat(new[] { "KFPB" }), File.ReadAllLines(TempFile("tfdi.txt")).Where(l => l.StartsWith("RTE ")).Select(l => l.Split(' ')[4]).Where(i => i != "TOD"));
            // NewFltPlanName is a private instance method, so it is reached through reflection and
            // given the base name and the list of names already used.
            var newName = typeof(FltPlan).GetMethod("NewFltPlanName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Equal("KFPAKFPB02", newName.Invoke(fp, new object[] { "KFPAKFPB", new List<string> { "KFPAKFPB01" } }));   // 01 is taken
            AddApt(1101, "RCKH", 22.58, 120.35);   // codes of the R region that hold an H are exported whole
            AddApt(1102, "RJCH", 41.77, 140.82);
            // Airports are reloaded so GetAirport finds the two just inserted.
            DataMgr.LoadAirports();
            var east = new FltPlan { Type = FltPlanType.IFR, DepartureAirport = DataMgr.GetAirport("RCKH"), DestinationAirport = DataMgr.GetAirport("RJCH"), CruiseAltitude = 9000 };
            // BuildFullAndDisplayRoutes is called instead of Validate, giving the export a plan of
            // just two airports with no route points.
            east.BuildFullAndDisplayRoutes();
            east.ExportToGTN_GFP(TempFile("east.gfp"));
            Assert.Equal(new[] { "E RCKH", "D RJCH" }, File.ReadAllLines(TempFile("east.gfp")));
            fp.ExportToTextString(TempFile("route.txt"));   // airway legs as airway notation
            // The V901 leg from ALPHA to CHAPS is written as ALPHA V901 CHAPS, and the direct leg
            // to KFPB as DCT.
            Assert.Equal("KFPA ALPHA V901 CHAPS DCT KFPB", File.ReadAllText(TempFile("route.txt")).Trim());
            var text = new FltPlan();
            Assert.True(text.ImportSimBriefFltPlan(File.ReadAllText(TempFile("route.txt")).Trim()));
            Assert.Equal(route, Idents(text.Route.Wpts));

            var twice = RoutePlan();   // CHAPS given twice running: written once, the route's own links left as they were
            twice.AddWpt(new Wpt(DataMgr.GetNavFix("CHAPS")), AirwayType.Direct);
            var wpts = twice.Route.Wpts;
            // After the add, wpts holds ALPHA, BRAVO, CHAPS, CHAPS. The captured links are BRAVO's
            // next and the second CHAPS's previous, and they are compared again after the export.
            var links = new[] { wpts[1].NextWaypoint, wpts[3].PreviousWaypoint };
            twice.ExportToXPlane11FMSFile(TempFile("twice.fms"));
            Assert.Equal(links, new[] { wpts[1].NextWaypoint, wpts[3].PreviousWaypoint });
            var sw = new StringWriter();   // a plan handed over in the decorated format, its points with no airway given
            // The FPWpt entries carry identifier, position and type but no Via. XmlSerializer
            // writes them, and RestoreFromP2Av2XMLString takes that text with a leading #.
            new System.Xml.Serialization.XmlSerializer(typeof(SerializableFltPlan)).Serialize(sw, new SerializableFltPlan { Name = "V2", DepartureAirportICAOCode = "KFPA", DestinationAirportICAOCode = "KFPB",
                ActiveRouteWpts = fp.Route.Wpts.Select(w => new FPWpt { Identifier = w.Identifier, Position = w.Position, Type = w.Type }).ToList() });
            var handed = new FltPlan();
            handed.RestoreFromP2Av2XMLString("#" + sw);
            handed.ExportToFlightFactor_FLP(TempFile("ff.flp"));
            // CHAPS must be written on a line of its own in the form " [N2] CHAPS".
            Assert.Contains(" [N2] CHAPS", File.ReadAllLines(TempFile("ff.flp")));
        }

        [Fact]
        public void SavesAndLoads()
        {
            var fp = RoutePlan();
            // Save writes a .p2a file that the SerializedFltPlan XmlSerializer below can read as
            // it stands.
            fp.Save(TempFile("plan.p2a"));
            var back = new FltPlan();
            back.Load(TempFile("plan.p2a"));   // through RestoreFromXMLString
            Assert.Equal(new[] { "KFPA", "KFPB" }, new[] { back.DepartureAirportICAO, back.DestinationAirportICAO });
            Assert.Equal(9000, back.CruiseAltitude);
            Assert.Equal(new[] { "ALPHA", "BRAVO", "CHAPS" }, Idents(back.Route.Wpts));

            // a saved plan with the arrival runway the pilot chose, as SerializeToMS writes it
            var ser = new System.Xml.Serialization.XmlSerializer(typeof(SerializedFltPlan));
            SerializedFltPlan saved;
            // The saved file is deserialised only to change UserSelArrRwyName, then serialised
            // again to a string for RestoreFromXMLString.
            using (var r = File.OpenText(TempFile("plan.p2a"))) saved = (SerializedFltPlan)ser.Deserialize(r);
            saved.UserSelArrRwyName = "27";
            var withRwy = new StringWriter();
            ser.Serialize(withRwy, saved);
            // Cleared first so that a runway already set on the airport object cannot satisfy the
            // assert that follows.
            back.DestinationAirport.UserSelectedArrRwy = null;
            var arr = new FltPlan();
            arr.RestoreFromXMLString(withRwy.ToString(), true);
            Assert.Equal("27", arr.DestinationAirport.UserSelectedArrRwy?.Name);   // restored as the arrival runway
            arr.DestinationAirport.UserSelectedArrRwy = null;

            // the decorated format the ground tools and IVAO hand over
            var v2 = new SerializableFltPlan
            {
                Name = "V2", DepartureAirportICAOCode = "KFPA", DestinationAirportICAOCode = "KFPB", CruiseAltitude = 7000,
                ActiveRouteWpts = fp.Route.Wpts.Select(w => new FPWpt { Identifier = w.Identifier, Position = w.Position, Type = w.Type, Via = w.Via, TrackETE = TimeSpan.Zero, TargetAltitudeCalculated = false, TargetSpeedCalculated = false }).ToList(),
            };
            // This first round sets TrackETE to zero and both calculated flags to false. The
            // second round below leaves those fields at their defaults.
            var sw = new StringWriter();
            new System.Xml.Serialization.XmlSerializer(typeof(SerializableFltPlan)).Serialize(sw, v2);
            var ivao = new FltPlan();
            // The XML's CruiseAltitude of 7000 differs from the saved plan's 9000, so the assert
            // shows the value came from this text.
            ivao.RestoreFromP2Av2XMLString("#" + sw);
            Assert.Equal("KFPB", ivao.DestinationAirportICAO);
            Assert.Equal(7000, ivao.CruiseAltitude);
            Assert.Equal(new[] { "ALPHA", "BRAVO", "CHAPS" }, Idents(ivao.Route.Wpts));

            v2.ActiveRouteWpts = fp.Route.Wpts.Select(w => new FPWpt { Identifier = w.Identifier, Position = w.Position, Type = w.Type, Via = w.Via }).ToList();   // no times or calculated flags
            sw = new StringWriter();
            new System.Xml.Serialization.XmlSerializer(typeof(SerializableFltPlan)).Serialize(sw, v2);
            var bare = new FltPlan();
            bare.RestoreFromP2Av2XMLString("#" + sw);
            Assert.Equal(new[] { "ALPHA", "BRAVO", "CHAPS" }, Idents(bare.Route.Wpts));

            // Truncated XML that no deserialiser can complete.
            File.WriteAllText(TempFile("bad.p2a"), "<SerializedFltPlan><Name>");
            var bad = new FltPlan();
            bad.Load(TempFile("bad.p2a"));   // logged, not thrown
            Assert.Empty(bad.Route.Wpts);
        }

        [Fact]
        public void FindsRoutesOverTheAirways()
        {
            // Landing 09 at KFPB: the arrival joins the runway's extended centreline short of the airport.
            var routes = RouteFinder.FindRoutes("KFPA", "KFPB", "09", "09", AirwayType.Both);
            // routes[0] is taken as the best route. Its RouteString lists points separated by
            // slashes, from the departure to the destination airport.
            Assert.NotEmpty(routes);
            var best = routes[0].RouteString.Split('/');
            Assert.Equal(new[] { "KFPA", "KFPB" }, new[] { best.First(), best.Last() });
            Assert.Contains(best, f => f == "BRAVO" || f == "CHAPS");   // joined from the airway network (which fix, the connector picks)
            RouteFinder.FindRoutes("KFPA", "KFPB", "09", "27", AirwayType.Both);   // a search for another runway adds no route to the next one
            Assert.Equal(routes.Count, RouteFinder.FindRoutes("KFPA", "KFPB", "09", "09", AirwayType.Both).Count);
            // A departure connector ending off the network (as a SID's "ALPHA-FPDEP") joins at the nearest fix toward KFPB:
            // the gap counts once in its length, however many arrival connectors it is searched against.
            var conn = new RouteSegment("KFPA-09-FPDEP-ALPHA", null, new RouteFix("KFPA-09", DataMgr.GetAirport("KFPA").GetRunway("09").Position),
                new RouteFix("ALPHA-FPDEP", DataMgr.GetNavFix("ALPHA").Position), 20, ProcSegmentType.EnrouteTransition);
            // A departure segment from KFPA runway 09 to ALPHA with a given distance of 20.
            // Searching it against the best route's last segment must raise conn.Distance by the
            // connection gap.
            RouteFinder.FindShortestRoute(conn, routes[0].Segs.Last());
            double once = conn.Distance;
            // The same search a second time must leave Distance at the first result, not add the
            // gap again.
            RouteFinder.FindShortestRoute(conn, routes[0].Segs.Last());
            Assert.True(once > 20, once + " NM");
            Assert.Equal(once, conn.Distance);
            // KRFA to KRFB: the approach's first fix (RFCCC_R36) is met at the airway fix RFCCC, with no fix within 50 NM before it.
            var sparse = RouteFinder.FindRoutes("KRFA", "KRFB", "36", "36", AirwayType.Both);
            Assert.NotEmpty(sparse);
            Assert.Contains("RFBBB", sparse[0].RouteString.Split('/'));
            // A direct search between two airway points. Each returned segment's LastFix is where
            // it ends, giving RFBBB then RFCCC, one segment per airway leg.
            var fixToFix = RouteFinder.FindShortestRoute(new RouteFix("RFAAA", DataMgr.GetNavFix("RFAAA").Position), new RouteFix("RFCCC", DataMgr.GetNavFix("RFCCC").Position));
            Assert.Equal(new[] { "RFBBB", "RFCCC" }, fixToFix.Select(s => s.LastFix.Identifier));
            // With SID, then STAR, assignment and no airway between KRFC and KRFD: no route, as for any pair no airway joins.
            RouteFinder.AssignSID = true;
            try
            {
                Assert.Empty(RouteFinder.FindRoutes("KRFC", "KRFD", "36", "36", AirwayType.Both));
                RouteFinder.AssignSTAR = true;
                Assert.Empty(RouteFinder.FindRoutes("KRFC", "KRFD", "36", "36", AirwayType.Both));
                // KRGA to KRGB: the arrival starts at RGAAA, the one fix abeam the track, so no other fix leads into it.
                Assert.NotEmpty(RouteFinder.FindRoutes("KRGA", "KRGB", "36", "36", AirwayType.Both));
            }
            finally
            {
                RouteFinder.AssignSID = RouteFinder.AssignSTAR = false;
            }
        }

        [Fact]
        public void LoadsAStarIntoTheRoute()
        {
            // As the procedure panel's STAR Load: the STAR picked for runway 09 becomes the GPS plan's.
            var fp = RoutePlan();
            // The plan is made DataMgr's GPS plan before any STAR is set on it.
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            var star = fp.DestinationAirport.STARs.First(s => s.Name == "FPSTR1");
            // ActiveRunwayName selects the STAR's runway, and that runway becomes the plan's
            // ArrivalRwy. The rebuilt display route must then hold FPSTA before FPSTB.
            star.ActiveRunwayName = "09";
            fp.ArrivalRwy = star.ActiveRunway;
            fp.ActiveSTAR = star;
            fp.BuildFullAndDisplayRoutes();
            Assert.Equal("09", fp.ArrivalRwy.Name);
            var ids = Idents(fp.DisplayRoute).Where(i => i.StartsWith("FPST")).ToArray();
            Assert.Equal(new[] { "FPSTA", "FPSTB" }, ids);
            // Elevation is nullable. Its old value is kept and put back in the finally so -1300
            // does not stay on the airport.
            double? elevation = fp.DestinationAirport.Elevation;
            fp.DestinationAirport.Elevation = -1300;   // an airfield by the Dead Sea: its MSA is below zero
            // No assert follows: the test passes as long as the descent calculation completes
            // without throwing.
            try { fp.CalcSTARDescentOriginal(); }   // and the plan has no approach
            finally { fp.DestinationAirport.Elevation = elevation; }
        }

        [Fact]
        public void LoadsASidThatClimbsOnAHeading()
        {
            // As the procedure panel's SID Load: FPDEP1 climbs 4,000 ft on heading 090 at 1,500 fpm, about 2.7 minutes.
            var fp = NewPlan();
            fp.DepartureAirport = DataMgr.GetAirport("KFPC");
            // At 1500 fpm, 4000 ft takes 4000 / 1500 ≈ 2.67 minutes; even at 70 kt that covers
            // 2.67 × 70 / 60 ≈ 3.1 NM.
            fp.ClimbRate = 1500;
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            fp.ActiveSID = fp.DepartureAirport.GetSID("FPDEP1", "09", "");
            fp.BuildFullAndDisplayRoutes();
            // The VA leg appears as a point named VA~ followed by its target altitude. It must not
            // be the first point, so the point before it gives the climb-out distance.
            int va = fp.DisplayRoute.FindIndex(w => w.Identifier == "VA~4100");
            Assert.True(va > 0, string.Join(" ", Idents(fp.DisplayRoute)));
            double climbOut = fp.DisplayRoute[va - 1].Position.DistanceTo(fp.DisplayRoute[va].Position);
            Assert.True(climbOut > 2, climbOut + " NM");   // over 2 NM at any climb speed above 70 kt
        }

        [Fact]
        public void CopiesAnApproachStartResult()
        {
            var esp = new TerminalAreaEngine.ESPResult { EspWpt = new Wpt(DataMgr.GetNavFix("FPIAF")), PatternWpts = { new Wpt(DataMgr.GetNavFix("CHAPS")) } };
            // Clone must copy deeply. Renaming the copy's EspWpt must leave the original FPIAF,
            // and the copied pattern list must hold a different Wpt object with the same
            // identifier.
            var copy = esp.Clone();
            copy.EspWpt.Identifier = "ESP";
            Assert.Equal(new[] { "FPIAF", "CHAPS" }, new[] { esp.EspWpt.Identifier, copy.PatternWpts.Single().Identifier });
            Assert.NotSame(esp.PatternWpts[0], copy.PatternWpts[0]);
        }

        [Fact]
        public void SetsUpAndActivatesAnApproach()
        {
            // ?? keeps a profile that is already current; otherwise the first profile is used,
            // which the constructor made sure exists.
            AircraftProfileMgr.CurrentAcftProfile = AircraftProfileMgr.CurrentAcftProfile ?? AircraftProfileMgr.GetFirstProfile();
            var fp = RoutePlan();
            // Arrival runway 09 replaces RoutePlan's 27 because R09 is the approach to runway 09.
            fp.DestinationAirport.SetIFRArrivalRunway("09");
            fp.AddWpt(new Wpt(DataMgr.GetNavFix("FPIAF")), AirwayType.Direct);   // the route ends at the approach's first fix
            fp.Validate();
            fp.ActiveApproach = fp.DestinationAirport.GetApproach("R09", "");
            Assert.True(fp.SetUpApproach(), "straight in");
            Assert.True(fp.ActiveApproach.IsActivated);
            // The approach's legs are stored as FPIAF, FPFAF, RW09, FPMAP. The missed-approach
            // list must run from the runway to FPMAP.
            Assert.Equal(new[] { "RW09", "FPMAP" }, Idents(fp.ActiveApproach.MAWpts));   // the missed approach, to its last fix
            Assert.False(fp.ApproachStartPosition == null || fp.ApproachStartPosition.IsEmpty);
            var ids = Idents(fp.DisplayRoute);
            // SkipWhile drops every point before APPRSTART. The next three display points must be
            // APPRSTART, FPIAF and FPFAF in that order.
            Assert.Equal(new[] { "APPRSTART", "FPIAF", "FPFAF" }, ids.SkipWhile(i => i != "APPRSTART").Take(3));
            Assert.DoesNotContain(fp.DestinationWpt, fp.DisplayRoute);   // the approach ends at the runway
            OneStartInFlyableOrder(fp, "straight in");
            // Activating again must not add a second TOD, APPRSTART or FPIAF, which the helper's
            // exactly-once checks would catch.
            fp.ActivateApproach();   // again, on the activated plan
            OneStartInFlyableOrder(fp, "activated again");

            Assert.True(fp.SetUpApproach(true), "vectors");   // ATC vectors onto final
            OneStartInFlyableOrder(fp, "vectors");
            fp.ActivateApproach(true);
            OneStartInFlyableOrder(fp, "vectors activated again");
            // After SetVectorStartPoint, the plan must hold at least one of the vector start and
            // the approach start waypoints.
            fp.SetVectorStartPoint(true);
            Assert.NotNull(fp.VectorStartWpt ?? fp.ApprStartWpt);

            // With ATC assigning approaches, a plan without one takes the approach ATC assigned.
            var assigned = fp.DestinationAirport.GetApproach("R09", "");
            fp.ActiveApproach = null;
            ATCMgr.AssignedApproach = assigned;
            // With ActiveApproach cleared, the approach must come from ATCMgr.AssignedApproach.
            // Assert.Same requires that very object, not an equal copy.
            AppSettings.ATCAssignsApproaches = true;
            Assert.True(fp.SetUpApproach(true), "assigned by ATC");
            Assert.Same(assigned, fp.ActiveApproach);
            ATCMgr.AssignedApproach = null;
        }

        [Fact]
        public void FliesDirectToAFixFurtherAlongTheRoute()
        {
            // KFPA ALPHA BRAVO CHAPS KFPB filed direct, next ALPHA, direct CHAPS: the plan itself loses the fixes skipped.
            var fp = NewPlan();
            // All three points are added direct, so no airway ties them together.
            foreach (var id in new[] { "ALPHA", "BRAVO", "CHAPS" })
                fp.AddWpt(new Wpt(DataMgr.GetNavFix(id)), AirwayType.Direct);
            fp.Validate();
            // ALPHA is the next point, and the aircraft's position is taken at ALPHA itself.
            var next = fp.FullRoute.First(w => w.Identifier == "ALPHA");
            // The result must be Approved, and BRAVO must then be gone from both FullRoute and
            // DisplayRoute.
            Assert.Equal(DirectToResult.Approved, fp.CreateDirectToFPL(next.Position, next, new Wpt(DataMgr.GetNavFix("CHAPS"))));
            Assert.DoesNotContain("BRAVO", Idents(fp.FullRoute));
            Assert.DoesNotContain("BRAVO", Idents(fp.DisplayRoute));
        }

        [Fact]
        public void ANewGpsPlanBecomesTheGpsPlan()
        {
            // The ATC plan is captured first so the final assert can show that raising the GPS
            // event left it untouched.
            var atc = DataMgr.ATCFltPlan;
            var fp = RoutePlan();
            FltPlan told = null;
            // A fresh GlobalEvents instance: raising gOnGPSFlightPlanChanged must set
            // DataMgr.GPSFltPlan and pass the same plan to the subscribed handler.
            var events = new GlobalEvents();
            events.gGPSFlightPlanChanged += p => told = p;
            events.gOnGPSFlightPlanChanged(fp);
            Assert.Same(fp, DataMgr.GPSFltPlan);
            Assert.Same(fp, told);
            Assert.Same(atc, DataMgr.ATCFltPlan);
        }
    }
}
