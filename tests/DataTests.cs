/*
 * Gives the data tests one shared set of databases in a temporary folder and checks the lookups,
 * procedure building, imports and file readers that run on it. DataFixture calls DataMgr.Init once
 * per test run, then its helpers write rows straight into the base or state database. Each test
 * inserts its own rows under its own ids and codes, then calls a DataMgr load method before
 * querying, because lookups go through DataMgr's loaded lists rather than the tables. DataMgr and
 * ATCMgr are static and kept between tests, so a test that changes shared state puts it back in a
 * finally block. Some tests reach non-public Approach methods and a GeoPoint property by
 * reflection, by name.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using LinqToDB;
using LinqToDB.Data;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.Helpers;
using P2ADataLinq.P2AEnums;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>Starts the data once, on a fresh folder, for the data jobs below.</summary>
    public class DataFixture
    {
        /// <summary>
        /// A new GUID per fixture gives a folder no earlier run has used, e.g.
        /// "&lt;temp&gt;/p2adata-&lt;32 hex digits&gt;/P2ADataLinq/". The trailing "/" lets callers
        /// append a file name directly, as in data.Folder + "P2AStateDB.S3DB".
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "p2adata-" + Guid.NewGuid().ToString("N"), "P2ADataLinq") + "/";

        /// <summary>
        /// xUnit builds this once for the "Data" collection, so Init runs once and every test class
        /// in that collection shares the same DataMgr state.
        /// </summary>
        public DataFixture()
        {
            // Nothing is in the folder yet; InitOnCleanMachineMakesDatabasesAndLoads checks that
            // both database files exist after this call.
            DataMgr.Init(Folder);
        }

        /// <summary>Adds a row to the state (or base) database; its id.</summary>
        public long Add<T>(bool baseDB, T row) where T : class
        {
            // The returned value is the identity the database assigned to the row, which lets
            // tests chain rows together, e.g. an Approach id stored as its legs' FINALApproachId.
            using (var db = new P2ADataDB(baseDB ? DataMgr.P2ABaseDBConnString : DataMgr.P2ADynamicDBConnString))
                return db.InsertWithInt64Identity(row);
        }

        /// <summary>Adds an airport with its id to the base and state databases (the state database starts as a copy of the base one).</summary>
        public long AddApt(long id, string icao, double lat, double lon)
        {
            // The same row goes into both databases. KeepIdentity = true makes bulk copy store the
            // given id instead of generating one, so both copies share it and the caller knows it
            // in advance.
            foreach (var cs in new[] { DataMgr.P2ABaseDBConnString, DataMgr.P2ADynamicDBConnString })
                using (var db = new P2ADataDB(cs))
                    db.BulkCopy(new BulkCopyOptions { KeepIdentity = true }, new[] { Apt(icao, lat, lon, id) });
            // The id passed in is returned as is; it is not read back from either database.
            return id;
        }

        /// <summary>
        /// Adds an RNAV 09 to the runway given of the airport at (lat, aptLon), from the west: the IF 0.35 degrees west at
        /// 3,000 ft, the FAF at 2,000 ft, the runway, then the missed-approach fix 0.2 degrees east; its id.
        /// </summary>
        public long AddRnav09(bool baseDB, long aptId, long rwy09Id, double lat, double aptLon, string ifName, string fafName, string mapName)
        {
            // The four legs below are added in order IF, FAF, runway, missed-approach fix, so
            // index 3 is the missed-approach fix.
            long appr = Add(baseDB, new Approach { AirportId = aptId, RunwayId = rwy09Id, ApprName = "R09", apprType = (long)ApproachType.RNAV, RunwayName = "RW09", MissedApproachStartIndex = 3 });
            // Only the leg named ifName gets the IF type; the rest are track-to-fix legs, all
            // at-altitude. With aptLon -72.0 the legs sit at -72.35 (3,000 ft), -72.18 (2,000 ft),
            // -72.01 (200 ft) and -71.8 (3,000 ft).
            foreach (var (id, dLon, alt) in new[] { (ifName, -0.35, 3000L), (fafName, -0.18, 2000L), ("RW09", -0.01, 200L), (mapName, 0.2, 3000L) })
                Add(baseDB, new TERPLeg { FINALApproachId = appr, Identifier = id, Latitude = lat, Longitude = aptLon + dLon, type = (long)(id == ifName ? ARINC424LegType.IF_InitialFix : ARINC424LegType.TF_TrackToFix), FirstAltitude = alt, AltitudeConstraint = (long)AltitudeConstraint.AtAltitude });
            return appr;
        }

        /// <summary>
        /// The default id 0 is used when the row is inserted with a database-assigned id. Elevation
        /// (100), variation (0) and transition altitude (18,000) are the same for every airport
        /// made here.
        /// </summary>
        public static Airport Apt(string icao, double lat, double lon, long id = 0) =>
            new Airport { Id = id, IcaoCode = icao, Name = icao + " Field", PositionLatitude = lat, PositionLongitude = lon, Elevation = 100, magVar = 0, TransitionAltitude = 18000 };

        /// <summary>
        /// Each runway made here is 7,000 by 150; only its end, heading and position differ.
        /// </summary>
        public static Runway Rwy(long aptId, string icao, string name, double hdg, double lat, double lon) =>
            new Runway { AirportId = aptId, AptIcao = icao, Name = name, Heading = hdg, Length = 7000, Width = 150, PositionLatitude = lat, PositionLongitude = lon };
    }

    /// <summary>
    /// Ties the name "Data" to DataFixture: every class marked [Collection("Data")] receives the
    /// same instance, and xUnit runs the tests of one collection one after another, not in
    /// parallel.
    /// </summary>
    [CollectionDefinition("Data")]
    public class DataCollection : ICollectionFixture<DataFixture> { }

    [Collection("Data")]
    public class DataTests
    {
        private readonly DataFixture data;

        /// <summary>
        /// xUnit passes in the single shared fixture.
        /// </summary>
        public DataTests(DataFixture data) => this.data = data;

        [Fact]
        public void InitOnCleanMachineMakesDatabasesAndLoads()
        {
            // Both database files are looked for under these exact names in the fixture's folder.
            Assert.True(File.Exists(data.Folder + "P2ABaseDB2016R5.S3DB"));
            Assert.True(File.Exists(data.Folder + "P2AStateDB.S3DB"));
            Assert.True(DataMgr.DataMgrInitialized);
            Assert.NotNull(DataMgr.Airports);
            Assert.NotNull(DataMgr.userAcft);
        }

        [Fact]
        public void LooksUpAirportsNavaidsAndAirways()
        {
            data.AddApt(1001, "KBOS", 42.3629, -71.0064);
            data.AddApt(1002, "KORH", 42.2673, -71.8757);
            // Two VORs share the identifier BOS in the state database, about 10 degrees of
            // latitude apart, so a lookup by identifier has to choose by distance.
            data.Add(false, new VOR { Identifier = "BOS", Name = "Boston", PositionLatitude = 42.357, PositionLongitude = -70.989, Frequency = 112.7, MagVar = -15, CountryCode = "US" });
            data.Add(false, new VOR { Identifier = "BOS", Name = "Bossier", PositionLatitude = 32.5, PositionLongitude = -93.7, Frequency = 116.0, MagVar = 3, CountryCode = "US" });
            // Fixes and airways go into the base database; their returned ids link the segment to
            // its two fixes.
            long fix1 = data.Add(true, new NavFix { Identifier = "BOSOX", PositionLatitude = 42.2, PositionLongitude = -71.3, CountryCode = "US" });
            long fix2 = data.Add(true, new NavFix { Identifier = "GDM", PositionLatitude = 42.5, PositionLongitude = -72.0, CountryCode = "US" });
            long awy = data.Add(true, new Airway { Identifier = "V14" });
            data.Add(true, new AirwaySegment { AirwayId = awy, Fix1Identifier = "BOSOX", Fix2Identifier = "GDM", NavFix1Id = fix1, NavFix2Id = fix2 });
            // Rows are only seen after loading; LoadAirways returns a task, and Wait keeps the
            // assertions below from running before it finishes.
            DataMgr.LoadAirports();
            DataMgr.LoadAirways().Wait();

            Assert.Equal("KBOS", DataMgr.GetAirport("KBOS").IcaoCode);
            // A lower-case code without the leading K is expected to find KBOS.
            Assert.Equal("KBOS", DataMgr.GetAirport("bos").IcaoCode);
            Assert.Null(DataMgr.GetAirport("ZZZZ"));
            // From (42.25, -71.8), KORH at (42.2673, -71.8757) is about 0.08 degrees away, while
            // KBOS is about 0.8 degrees away.
            Assert.Equal("KORH", DataMgr.GetNearestAirport(new GeoPoint(42.25, -71.8)).IcaoCode);
            // Only KBOS, about 0.01 degrees away, lies within the range of 5; KORH is about 0.9
            // degrees of longitude off.
            Assert.Single(DataMgr.GetAirportsWithinRange(new GeoPoint(42.36, -71.0), 5));
            // From (42.3, -71.0) the Boston BOS is under 0.1 degrees away; the other BOS is about
            // 10 degrees south.
            Assert.Equal("Boston", DataMgr.GetNearestVOR("BOS", new GeoPoint(42.3, -71.0)).Name);
            Assert.Null(DataMgr.GetNearestVOR("XXX", new GeoPoint(42.3, -71.0)));
            Assert.Equal("BOSOX", DataMgr.GetNavFix("BOSOX").Identifier);
            Assert.Null(DataMgr.GetNavFix("NOFIX"));
            Assert.Equal(new[] { "BOSOX", "GDM" }, DataMgr.GetAirwayWpts("V14").Select(w => w.Identifier));
            Assert.Null(DataMgr.GetAirway("J999"));
            // The segment lookup takes the airway and both end fixes and returns the one V14
            // segment joining them.
            Assert.Equal("GDM", DataMgr.GetAirwaySegments("V14", "BOSOX", "GDM").Single().Fix2Identifier);   // the segment asked for
        }

        [Fact]
        public void ChoosesRunwaysForTheWindAndFindsProcedures()
        {
            long apt1 = data.AddApt(1011, "KBED", 42.4699, -71.289);
            // Three runway ends: 05 (050), 23 (230) and 11 (110). With the wind from 230, 23 takes
            // it head-on and 05 has it straight from behind.
            long rwy05 = data.Add(false, DataFixture.Rwy(apt1, "KBED", "05", 50, 42.46, -71.30));
            long rwy23 = data.Add(false, DataFixture.Rwy(apt1, "KBED", "23", 230, 42.48, -71.28));
            data.Add(false, DataFixture.Rwy(apt1, "KBED", "11", 110, 42.47, -71.30));
            // Runway 23 has an RNAV and an ILS approach and runway 05 only an RNAV, so both the
            // precedence order and the choice by arrival runway are tested.
            data.Add(false, new Approach { AirportId = apt1, RunwayId = rwy23, ApprName = "R23", apprType = (long)ApproachType.RNAV, RunwayName = "RW23", MissedApproachStartIndex = 1 });
            data.Add(false, new Approach { AirportId = apt1, RunwayId = rwy23, ApprName = "I23", apprType = (long)ApproachType.ILS, RunwayName = "RW23", MissedApproachStartIndex = 1 });
            data.Add(false, new Approach { AirportId = apt1, RunwayId = rwy05, ApprName = "R05", apprType = (long)ApproachType.RNAV, RunwayName = "RW05", MissedApproachStartIndex = 1 });
            data.Add(false, new SIDSegment { AirportId = apt1, Name = "BEDFD2", TransitionName = "RW23", SidSegmentType = (long)SIDSegmentType.RunwayTransition });
            DataMgr.LoadAirports();
            var apt = DataMgr.GetAirport("KBED");
            // Wind is set on the loaded airport object, not in the database, and only for this
            // test's airport.
            apt.WindDirection = 230;
            apt.WindSpeedKts = 15;

            var rwys = apt.MatchRunwaysForCurrentWind(apt._Runways, apt.GetRunway("23"));

            Assert.Equal("23", rwys.First().Name);
            Assert.DoesNotContain(rwys, r => r.Name == "05");
            // With RNAV and ILS both present, ILS is expected to come first in the precedence
            // list.
            Assert.Equal(ApproachType.ILS, apt.PreferredApproachesByPrecedence().First().Type);
            // The SID check is expected to ignore case; the stored name is BEDFD2.
            Assert.True(apt.SIDExists("bedfd2"));
            Assert.Equal("BEDFD2", apt.GetSID("BEDFD2", "23", "").Name);
            Assert.Null(apt.GetSID("NOSID", "23", ""));

            apt.SetIFRArrivalRunway("05");   // an RNAV to each end: the one to the arrival runway is recommended
            Assert.Equal("R05", apt.GetRecommendedApproach(new FltPlan { Type = FltPlanType.IFR, DestinationAirport = apt }, "RNAV").ApprName);
        }

        [Fact]
        public void VectorsOntoAnApproachAndBuildsATransitionWithoutItsApproach()
        {
            long id = data.AddApt(1061, "KVEC", 41.5, -72.0);
            long rwy09 = data.Add(false, DataFixture.Rwy(id, "KVEC", "09", 90, 41.5, -72.01));
            data.AddRnav09(false, id, rwy09, 41.5, -72.0, "VECIF", "VECFA", "VECMA");
            DataMgr.LoadAirports();
            // Keeps any profile already set by another test and only makes an empty one when none
            // exists.
            P2ADataLinq.AircraftProfileMgr.CurrentAcftProfile = P2ADataLinq.AircraftProfileMgr.CurrentAcftProfile ?? new P2ADataLinq.AircraftProfile();
            // Reads the non-public instance method ComputeVectorWpts by name so the vector points
            // can be computed for a chosen aircraft position.
            var vectors = typeof(Approach).GetMethod("ComputeVectorWpts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Fetches the airport's R09 approach with no transition (empty name) and runs the
            // vector computation on it from the given point at 3,000 ft with the given track.
            Approach Vectored(double lat, double lon, int iafTrack)
            {
                var appr = DataMgr.GetAirport("KVEC").GetApproach("R09", "");
                vectors.Invoke(appr, new object[] { new GeoPoint(lat, lon), 3000, iafTrack, false });
                return appr;
            }

            // The IF is at (41.5, -72.35); the start point is only 0.04 degrees west and 0.01
            // north of it.
            var near = Vectored(41.51, -72.39, 90);   // north-west of the IF: the fix is flown direct, no vector point
            Assert.Equal("VECIF", near.FullWpts[0].Identifier);
            Assert.Equal(near.FullWpts, near.NamedWpts);
            Assert.Null(near.FullWpts[0].PreviousWaypoint);

            var far = Vectored(41.6, -73.3, 180);   // far out, crossing the final: the outer vector point's track is flown
            var outer = far.FullWpts.First(w => w.Identifier == "emldc1");
            // The point's track is the magnetic course from the start position to it, computed
            // with a variation of 0.
            Assert.Equal(Geo.GetMagneticCourseDegrees(new GeoPoint(41.6, -73.3), outer.Position, 0), outer.Track);

            // The transition object is never inserted; only its two legs are, keyed by its Id, and
            // no approach has id 987051.
            var transition = new ApproachTransition { Id = 77051, Airport_Id = id, FINALApproach_Id = 987051, Name = "VECPT" };   // its approach is not found
            data.Add(false, new TERPLeg { APPRTransitionId = transition.Id, Identifier = "VECIF", Latitude = 41.5, Longitude = -72.35, type = (long)ARINC424LegType.PI_ProcedureTurnFollowedByCourseToFix });
            data.Add(false, new TERPLeg { APPRTransitionId = transition.Id, Identifier = "VECFA", Latitude = 41.5, Longitude = -72.18, type = (long)ARINC424LegType.TF_TrackToFix });
            transition.Build(true);   // built with no approach type: no initial fix is put before the turn
            // The procedure-turn leg is kept as the first leg, and no extra leg is added ahead of
            // it.
            Assert.Equal(new[] { "VECIF", "VECFA" }, transition.Legs.Select(l => l.Identifier));
        }

        [Fact]
        public void BuildsATransitionWithUnnamedPointsAndRebuildsItsCloneOntoItsApproach()
        {
            long id = data.AddApt(1401, "KTRC", 33.0, -112.0);
            long rwy09 = data.Add(false, DataFixture.Rwy(id, "KTRC", "09", 90, 33.0, -112.01));
            long appr = data.AddRnav09(false, id, rwy09, 33.0, -112.0, "TRCIF", "TRCFA", "TRCMA");
            // The transition's fix name matches the name of its first leg.
            long trId = data.Add(false, new ApproachTransition { Airport_Id = id, FINALApproach_Id = appr, Name = "TRCTA", TransitionFixICAO = "TRCTA" });
            // Four legs, all at 3,000 ft: the named IF TRCTA, two points with an empty identifier,
            // and TRCTB. The second unnamed point (33.1, -112.6) lies 0.1 degrees due north of the
            // first (33.0, -112.6).
            foreach (var (ident, lat, lon) in new[] { ("TRCTA", 33.0, -112.7), ("", 33.0, -112.6), ("", 33.1, -112.6), ("TRCTB", 33.1, -112.45) })
                data.Add(false, new TERPLeg { APPRTransitionId = trId, Identifier = ident, Latitude = lat, Longitude = lon, type = (long)(ident == "TRCTA" ? ARINC424LegType.IF_InitialFix : ARINC424LegType.TF_TrackToFix), FirstAltitude = 3000, AltitudeConstraint = (long)AltitudeConstraint.AtAltitude });
            DataMgr.LoadAirports();

            // Asking for the approach with the name TRCTA makes that transition the active one.
            var transition = DataMgr.GetAirport("KTRC").GetApproach("R09", "TRCTA").ActiveTransition;
            var full = transition.FullWpts;   // the second unnamed point lies due north of the first: its track is measured from it, as its distance is
            // Unnamed points may come back as null or empty identifiers; ?? "" lets both match the
            // expected empty string.
            Assert.Equal(new[] { "TRCTA", "", "", "TRCTB" }, full.Select(w => w.Identifier ?? ""));
            Assert.Equal(full[1].Position.BearingToMag(full[2].Position, 0), full[2].Track);
            // Distances are compared to three decimal places.
            Assert.Equal(full[1].Position.DistanceTo(full[2].Position), full[2].TrackDistance, 3);

            var clone = DataMgr.GetAirport("KTRC").GetApproach("R09", "TRCTA").Clone().ActiveTransition;   // the approach's copy holds a copy of the transition
            clone.Build(true);
            // After the rebuild, each waypoint of the cloned transition must name as owner an
            // Approach whose id is the stored approach's id.
            Assert.All(clone.FullWpts, w => Assert.Equal(appr, (w.Owner as Approach)?.Id));
        }

        [Fact]
        public void JoinsAnApproachFromTheArrivalRouteNoLowerThanTheGroundAroundItsFix()
        {
            long id = data.AddApt(1402, "KTRD", 33.5, -112.0);
            long rwy09 = data.Add(false, DataFixture.Rwy(id, "KTRD", "09", 90, 33.5, -112.01));
            data.AddRnav09(false, id, rwy09, 33.5, -112.0, "TRDIF", "TRDFA", "TRDMA");
            data.AddApt(1403, "KTRH", 33.6, -111.8);
            DataMgr.LoadAirports();
            // The elevation is changed on the loaded airport only. KTRH sits exactly at the
            // arrival fix TRDST (33.6, -111.8), so the ground there reads 3,500 ft.
            DataMgr.GetAirport("KTRH").Elevation = 3500;   // high ground at the arrival route's last fix
            P2ADataLinq.AircraftProfileMgr.CurrentAcftProfile = P2ADataLinq.AircraftProfileMgr.CurrentAcftProfile ?? new P2ADataLinq.AircraftProfile();
            var fix = new Wpt { Identifier = "TRDST", Position = new GeoPoint(33.6, -111.8), Track = 270, TargetAltitude = 5000 };
            // An arrival route built only in memory, with one fix at 5,000 ft heading 270, serves
            // as both its named and full waypoint lists.
            var star = new STAR { NamedWpts = new System.Collections.Generic.List<Wpt> { fix }, FullWpts = new System.Collections.Generic.List<Wpt> { fix } };
            // ATCMgr is static and shared with other tests, so its assigned altitude is saved here
            // and put back in the finally block.
            var assigned = P2ADataLinq.ATCMgr.AssignedAltitude;
            P2ADataLinq.ATCMgr.AssignedAltitude = 2000;
            try
            {
                var appr = DataMgr.GetAirport("KTRD").GetApproach("R09", "");
                // Invokes the non-public GenerateRoutePoints3 by name with no last fix, 0 and the
                // arrival route.
                typeof(Approach).GetMethod("GenerateRoutePoints3", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                    .Invoke(appr, new object[] { null, 0, star });   // no last fix given: the route joins from the arrival route's fix

                var vectors = appr.NamedWpts.Where(w => w.ViaType == RouteVia.viaVector).ToList();
                Assert.NotEmpty(vectors);
                // With 2,000 ft assigned and 3,500 ft ground at the joining fix, every vector
                // point must be set above 2,000 ft; the message gives the failing point and its
                // altitude.
                Assert.All(vectors, w => Assert.True(w.TargetAltitude > 2000, w.Identifier + " " + w.TargetAltitude));
            }
            finally
            {
                P2ADataLinq.ATCMgr.AssignedAltitude = assigned;
            }
        }

        [Fact]
        public void ImportsSavesLoadsAndClearsTaxiwaysAndFindsGates()
        {
            long apt = data.AddApt(1021, "KTXW", 40.0, -75.0);
            // The gate goes into the base database, and FindGate checks it at the end of the test.
            data.Add(true, new Gate { AirportId = apt, Name = "A12", type = (long)ParkingAreaType.Gate_Medium, PositionLatitude = 40.001, PositionLongitude = -75.001, Heading = 90 });
            DataMgr.LoadAirports();
            var xp = Path.Combine(data.Folder, "xp");
            Directory.CreateDirectory(xp);
            // An X-Plane apt.dat: an airport header (row 1), three taxi-route nodes (rows 1201)
            // and two edges (rows 1202), A from node 0 to 1 and B from 1 to 2, then the end marker
            // 99.
            File.WriteAllLines(Path.Combine(xp, "apt.dat"), new[]
            {
                "I", "1100 Version", "",
                "1 100 0 0 KTXW Taxiway Field",
                "1201 40.0000 -75.0000 both 0 n0",
                "1201 40.0010 -75.0000 both 1 n1",
                "1201 40.0020 -75.0010 both 2 n2",
                "1202 0 1 twoway taxiway A",
                "1202 1 2 twoway taxiway B",
                "99"
            });
            // WorkerReportsProgress = true allows ReportProgress to be called on this worker;
            // without it that call throws.
            var worker = new BackgroundWorker { WorkerReportsProgress = true };

            // This import takes the folder with a trailing "/"; the expected result is exactly the
            // taxiways A and B.
            Assert.True(TaxiwayDataMgr.ImportAptXPlaneTaxiways(xp + "/", worker, "KTXW"));
            Assert.Equal(new[] { "A", "B" }, DataMgr.GetTaxiPaths("KTXW").Select(p => p.Name).OrderBy(n => n));
            var other = Path.Combine(data.Folder, "xp-other");   // an apt.dat without the airport leaves its paths stored
            Directory.CreateDirectory(other);
            File.WriteAllLines(Path.Combine(other, "apt.dat"), new[] { "I", "1100 Version", "", "1 100 0 0 KOTH Other Field", "99" });
            Assert.False(TaxiwayDataMgr.ImportAptXPlaneTaxiways(other + "/", worker, "KTXW"));
            // No test adds KQNB to any database.
            Assert.False(TaxiwayDataMgr.ImportAptMakeRwysRunways(other, worker, "KQNB"));   // an airport not in the base database
            Assert.Equal(new[] { "A", "B" }, DataMgr.GetTaxiPaths("KTXW").Select(p => p.Name).OrderBy(n => n));

            var file = Path.Combine(data.Folder, "KTXW.xml");
            // Saves the paths to XML, clears them from the airport, then reloads from the file;
            // two paths must come back.
            Assert.True(TaxiwayDataMgr.SaveAptTaxiways(DataMgr.GetBaseAirport("KTXW"), file));
            Assert.True(TaxiwayDataMgr.ClearAptTaxiways("KTXW"));
            Assert.Empty(DataMgr.GetTaxiPaths("KTXW"));
            Assert.True(TaxiwayDataMgr.LoadAptTaxiways("KTXW", file));
            Assert.Equal(2, DataMgr.GetTaxiPaths("KTXW").Count);
            // Both of the airport's paths are marked as user-modified in the base database, yet
            // the airport must be listed only once.
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))   // both paths user-modified: the airport is listed once
                db.TaxiPaths.Where(p => p.AirportId == apt).Set(p => p.UserModified, true).Update();
            Assert.Equal(new[] { "KTXW" }, new TaxiwayDataMgr().GetAirportsWithTaxiRunwayMods().Select(a => a.IcaoCode));
            // A new TaxiPoint has no pushback value, and setting the column to null keeps the
            // typed property null too.
            Assert.Null(new TaxiPoint().PushbkType);   // a null pushback column
            Assert.Null(new TaxiPoint { PushbkType = null }.pushbackType);
            Assert.Equal(ParkingAreaType.None, TaxiPoint.CreateTaxiPoint(1, apt).ParkingType);   // a null park column

            // Gates are found from the spoken form "Gate A12"; the second lookup uses the marker
            // in capitals.
            Assert.Equal("A12", DataMgr.GetAirport("KTXW").FindGate("Gate A12").Name);
            Assert.Equal("A12", DataMgr.GetAirport("KTXW").FindGate("GATE A12")?.Name);   // the upper-case marker
            Assert.Null(DataMgr.GetAirport("KTXW").FindGate("Gate Z99"));
        }

        [Fact]
        public void ImportsAllXPlaneTaxiwaysOfEveryFileIncludingOneWhoseFirstAirportIsFoundByPosition()
        {
            // One file's airport has a base airport of its code; the other's is known only by a state airport whose base
            // airport, at the same place, has another code.
            long direct = data.AddApt(1051, "KIAD", 38.5, -77.5);
            // KIAP exists only in the state database, and KIAB only in the base one, both at
            // (38.0, -77.0).
            data.Add(false, DataFixture.Apt("KIAP", 38.0, -77.0));
            long byPosition = data.Add(true, DataFixture.Apt("KIAB", 38.0, -77.0));
            DataMgr.LoadAirports();
            var xp = Path.Combine(data.Folder, "xp-all");
            // One folder per airport: "direct" names KIAD, "position" names KIAP, each with the
            // same two edges A and B.
            foreach (var (folder, icao, lat) in new[] { ("direct", "KIAD", 38.5), ("position", "KIAP", 38.0) })
            {
                Directory.CreateDirectory(Path.Combine(xp, folder));
                // FormattableString.Invariant writes coordinates with a "." decimal point whatever
                // the current culture, e.g. "1201 38.5010 -77.0000 both 1 n1".
                File.WriteAllLines(Path.Combine(xp, folder, "apt.dat"), new[]
                {
                    "I", "1100 Version", "",
                    "1 100 0 0 " + icao + " Import All Field",
                    FormattableString.Invariant($"1201 {lat:0.0000} -77.0000 both 0 n0"),
                    FormattableString.Invariant($"1201 {lat + 0.001:0.0000} -77.0000 both 1 n1"),
                    FormattableString.Invariant($"1201 {lat + 0.002:0.0000} -77.0010 both 2 n2"),
                    "1202 0 1 twoway taxiway A",
                    "1202 1 2 twoway taxiway B",
                    "99"
                });
            }

            // Gets the parent folder and must pick up the apt.dat in each subfolder.
            Assert.True(TaxiwayDataMgr.ImportAllXPlaneTaxiways(xp, new BackgroundWorker { WorkerReportsProgress = true }, false));
            // Paths are read straight from the base table: KIAD's by its own code, KIAB's from the
            // KIAP file. ToList runs the query before sorting by name in memory.
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
                foreach (long aptId in new[] { direct, byPosition })
                    Assert.Equal(new[] { "A", "B" }, db.TaxiPaths.Where(p => p.AirportId == aptId).Select(p => p.Name).ToList().OrderBy(n => n));
            DataMgr.LoadAirports();
        }

        [Fact]
        public void ReplacesRunwaysWithTheUserRunwaysFile()
        {
            long apt = data.AddApt(1041, "KURW", 41.0, -74.0);
            data.Add(false, DataFixture.Rwy(apt, "KURW", "09", 90, 41.0, -74.01));
            DataMgr.LoadAirports();
            // An empty list makes the replacement read the runways from the file below.
            DataMgr.UserDefinedRunways = new System.Collections.Generic.List<Runway>();
            Assert.Equal(new[] { "09" }, DataMgr.GetAirport("KURW").Runways.Select(r => r.Name));
            // The file goes in "smp" under the user's application-data folder, with a Windows "\"
            // separator.
            var file = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\smp\UserDefinedRunways.txt";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // The file holds one runway, 18, written with Write(), so after replacement KURW must
            // list only 18 and not 09.
            File.WriteAllText(file, DataFixture.Rwy(apt, "KURW", "18", 180, 41.01, -74.0).Write());
            try
            {
                DataMgr.ReplaceRunwaysWithUserDefinedRunways();   // the list is empty: read from the file
                Assert.Equal(new[] { "18" }, DataMgr.GetAirport("KURW").Runways.Select(r => r.Name));
            }
            finally
            {
                // The file and the static list are reset whether the assertions pass or not, so
                // later tests start without user runways.
                File.Delete(file);
                DataMgr.UserDefinedRunways = new System.Collections.Generic.List<Runway>();
            }
        }

        [Fact]
        public void ReadsChartCornersFromAGeoTiffPageAndAGeoPdf()
        {
            var htm = Path.Combine(data.Folder, "chart.htm");   // corners in the degree-minute-second form, south and east
            File.WriteAllText(htm, "<html><body><table><tr><td>33°56'38\".5S 151°10'38\".2E</td></tr><tr><td>33°58'38\".5S 151°12'38\".2E</td></tr></table></body></html>", System.Text.Encoding.UTF8);
            var tif = new P2ADataLinq.GeoTagPDFInfo();
            tif.ReadGeoTIF_HTM(htm);
            // 33°56'38.5"S is -(33 + 56/60 + 38.5/3600) = -33.94403, and 151°10'38.2"E is
            // 151.17728; X holds latitude and Y longitude.
            Assert.Equal(-33.9439, tif.Polygon[0].X, 3);
            Assert.Equal(151.1773, tif.Polygon[0].Y, 3);
            // The second corner is -33.97736, so the image location -33.9606 is the mean of the
            // two corner latitudes.
            Assert.Equal(-33.9606, tif.ImageLocation.Latitude, 3);

            var pdf = Path.Combine(data.Folder, "chart.pdf");   // read where the decimal separator is a comma
            // The polygon's pairs are (51.5, -0.5), (51.5, -1.5), (52.5, -1.5), (52.5, -0.5);
            // their means, 52.0 and -1.0, are the expected image location.
            File.WriteAllText(pdf, "%PDF-1.7 <</Type/Measure/Subtype/GEO/DataType/Polygon[51.5 -0.5 51.5 -1.5 52.5 -1.5 52.5 -0.5]>>");
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            var geoPdf = new P2ADataLinq.GeoTagPDFInfo();
            try
            {
                // de-DE uses "," as the decimal separator, yet the numbers in the file use ".";
                // the original culture is restored in the finally block.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                geoPdf.ReadGeoPDF(pdf);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
            Assert.Equal(52.0, geoPdf.ImageLocation.Latitude, 3);
            Assert.Equal(-1.0, geoPdf.ImageLocation.Longitude, 3);
        }

        [Fact]
        public void ImportsARTCCControllersAndFindsTheAirspaceOfAPosition()
        {
            var xml = Path.Combine(data.Folder, "artcc.xml");
            // ZBW has a center and a box boundary from 41 to 44 N and 73 to 70 W; ZNY has a
            // boundary but no Center element.
            File.WriteAllText(xml,
                "<ArtccList><Artcc ICAO=\"ZBW\"><Pilot Lat=\"42.5\" Long=\"-71.5\" />" +
                "<Center Freq=\"124.85\" Sector=\"1\" Name=\"Boston Center\" />" +
                "<Bndry Lat=\"41.0\" Long=\"-73.0\" /><Bndry Lat=\"44.0\" Long=\"-73.0\" /><Bndry Lat=\"44.0\" Long=\"-70.0\" /><Bndry Lat=\"41.0\" Long=\"-70.0\" />" +
                "</Artcc><Artcc ICAO=\"ZNY\"><Pilot Lat=\"39.5\" Long=\"-75.5\" />" +   // an airspace with no Center of its own
                "<Bndry Lat=\"38.0\" Long=\"-77.0\" /><Bndry Lat=\"40.9\" Long=\"-77.0\" /><Bndry Lat=\"40.9\" Long=\"-74.0\" /><Bndry Lat=\"38.0\" Long=\"-74.0\" />" +
                "</Artcc></ArtccList>");

            DataMgr.ImportARTCCControllers(xml);
            // A clearance delivery controller in the base database, not user-modified, must
            // survive the second import.
            long del = data.Add(true, new ATCController { Name = "Kdel Delivery", _Type = ATCCtlrType.ClearanceDelivery, Frequency = 121.65, UserModified = false });
            DataMgr.LoadATCControllers();
            // Airspaces load as a task; Wait keeps the lookups below from running before it
            // finishes.
            DataMgr.LoadAirspaces().Wait();

            var inside = new GeoPoint(42.4, -71.2);
            // Reads the property by reflection: the point (42.4, -71.2) scales to X 42400 and Y
            // -71200, a factor of 1,000.
            var win = typeof(GeoPoint).GetProperty("ToWinPoint").GetValue(inside);   // an arc point, scaled as boundary points are
            Assert.Equal(new[] { 42400d, -71200d }, new[] { "X", "Y" }.Select(n => (double)win.GetType().GetProperty(n).GetValue(win)));
            var ctlr = DataMgr.GetARTCCController(inside);
            Assert.Equal("Boston Center", ctlr.Name);
            // The frequency is nullable here; .Value reads it and the comparison is to three
            // decimal places.
            Assert.Equal(124.85, ctlr.Frequency.Value, 3);
            Assert.Equal(42.5, ctlr.Position.Latitude, 3);   // its own Pilot position, not the next Artcc's
            Assert.True(ctlr.Coverage.Contains(inside));
            // (35.0, -80.0) is outside both boundaries.
            Assert.False(ctlr.Coverage.Contains(new GeoPoint(35.0, -80.0)));
            DataMgr.ImportARTCCControllers(xml);   // again: the centers of the first run are replaced, other controllers kept
            DataMgr.LoadATCControllers();
            Assert.Single(DataMgr.CenterControllers, c => c.Name == "Boston Center");
            Assert.Contains(DataMgr.ATCControllers, c => c.Id == del);
            using (var db = new P2ADataDB(DataMgr.P2ABaseDBConnString))
                Assert.All(db.AirspaceATCControllers.ToList(), l => Assert.Contains(DataMgr.ATCControllers, c => c.Id == l.ATCControllerId));   // no link to a replaced center
            // After the reimport the same position must still find Boston Center.
            Assert.Equal("Boston Center", DataMgr.GetARTCCController(inside).Name);
            // A file that does not exist must not throw out of the import; the test fails if it
            // does.
            DataMgr.ImportARTCCControllers(Path.Combine(data.Folder, "missing.xml"));
            Assert.ThrowsAny<Exception>(() => DataMgr.DeleteControllersFromBaseDB(null));   // a delete that fails is not passed off as done
        }
    }
}
