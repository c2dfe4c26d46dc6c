using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>
    /// The IFR arrival: a plan filed on the ground at KQDP is flown east along its route to KQAR in the
    /// X-Plane stand-in, and the flight-state manager fires the triggers from position and altitude alone.
    /// </summary>
    [Collection("Data")]
    public class AtcArrivalFlightTests : AtcTestBase
    {
        private const double Lat = 37.0, Lon = -108.0, DestLon = Lon + 2.0;
        private static bool airportsAdded;

        public AtcArrivalFlightTests(DataFixture data) : base(() => AddAirports(data), OnTheGround(Lat, Lon - 0.01, 90, 118550), () => P2ASIM.radioStack.IsOperative && DataMgr.userAcft.OnGround && DataMgr.userAcft.NearestAirport?.IcaoCode == "KQDP")
        {
            foreach (var icao in new[] { "KQDP", "KQAR" })
                DataMgr.GetAirport(icao).CountryCode = "K2";   // the region of the controllers' voices
        }

        /// <summary>
        /// KQDP (tower, departure), KQAR 96 nm east (approach, tower, ground) with an RNAV 09 from its IF and a taxiway C
        /// from the runway's middle to A, then P to the stand of gate G1 (and GA parking G2 beside it), and a center between them.
        /// </summary>
        private static void AddAirports(DataFixture data)
        {
            if (airportsAdded)
                return;
            AddAirportWithControllers(data, 3401, "KQDP", Lat, Lon, "", (ATCCtlrType.Tower, 118.55), (ATCCtlrType.Departure, 126.35));
            long dest = AddAirportWithControllers(data, 3402, "KQAR", Lat, DestLon, "", (ATCCtlrType.Ground, 121.65), (ATCCtlrType.Tower, 119.45), (ATCCtlrType.Approach, 126.05));
            data.Add(true, new ATCController { Name = "Mesa Center", type = (long)ATCCtlrType.Center, Frequency = 127.85, PositionLatitude = Lat, PositionLongitude = Lon + 0.8 });
            long r09;
            using (var db = new P2ADataDB(DataMgr.P2ADynamicDBConnString))
                r09 = db.Runways.Single(r => r.AirportId == dest && r.Name == "09").Id;
            data.AddRnav09(false, dest, r09, Lat, DestLon, "QARIF", "QARFA", "QARMA");
            long Pt(string name, TaxiPointType type, double dLat, double dLon) =>
                data.Add(true, new TaxiPoint { AirportId = dest, Name = name, type = (long)type, PositionLatitude = Lat + dLat, PositionLongitude = DestLon + dLon });
            void Path(string name, TaxiPathType type, long a, long b)
            {
                long p = data.Add(true, new TaxiPath { AirportId = dest, Name = name, type = (long)type, SurfaceType = (long)surfaceType.Asphalt, Width = 50 });
                data.Add(true, new TaxiPathTaxiPoint { TaxiPathsId = p, TaxiPointsId = a });
                data.Add(true, new TaxiPathTaxiPoint { TaxiPathsId = p, TaxiPointsId = b });
            }
            long r2 = Pt("R2", TaxiPointType.Normal, 0, 0), r3 = Pt("R3", TaxiPointType.Normal, 0, 0.01);
            long a2 = Pt("A2", TaxiPointType.Normal, 0.003, 0), a3 = Pt("A3", TaxiPointType.Hold_Short, 0.003, 0.008);
            long p1 = Pt("P1", TaxiPointType.Parking, 0.0045, -0.003);
            Path("09/27", TaxiPathType.Runway, r2, r3);
            Path("A", TaxiPathType.Taxi, a2, a3); Path("C", TaxiPathType.Taxi, r2, a2); Path("D", TaxiPathType.Taxi, r3, a3); Path("P", TaxiPathType.Taxi, a2, p1);
            data.Add(true, new Gate { AirportId = dest, Name = "G1", type = (long)ParkingAreaType.Gate_Small, PositionLatitude = Lat + 0.0047, PositionLongitude = DestLon - 0.003 });
            data.Add(true, new Gate { AirportId = dest, Name = "G2", type = (long)ParkingAreaType.Ramp_GA_Small, PositionLatitude = Lat + 0.0047, PositionLongitude = DestLon - 0.0035 });
            DataMgr.LoadAirports();
            DataMgr.LoadATCControllers();
            if (!ComChannelMgr.ComChannels.Any())
                ComChannelMgr.Init();
            airportsAdded = true;
        }

        public override void Dispose()
        {
            DataMgr.SelectedGate = null;
            DataMgr.FltStateMgr.State = FlightState.Initialized;
            base.Dispose();
        }

        /// <summary>Puts the aircraft in the air at the longitude given, on the route's latitude, heading east at 120 kt, and lets a check pass.</summary>
        private void FlyTo(double lon, int altFt)
        {
            xplane[Pos + "longitude"] = (float)lon;
            xplane[Pos + "elevation"] = (float)(altFt / 3.28084);
            xplane[Pos + "y_agl"] = (float)((altFt - 100) / 3.28084);
            xplane[Pos + "groundspeed"] = (float)(120 / 1.94384);
            xplane[Pos + "indicated_airspeed"] = 120;
            xplane["sim/flightmodel/failures/onground_any"] = 0;
            Until(() => !DataMgr.userAcft.OnGround && Math.Abs(DataMgr.userAcft.Position.Longitude - lon) < 1e-4);
            Thread.Sleep(1200);
        }

        /// <summary>Waits until a controller has said the text; what they said since the last mark.</summary>
        private string Heard(string text)
        {
            string said = "";
            for (int i = 0; i < 50 && !said.Contains(text); i++, Thread.Sleep(100))
                lock (atcSaid) said = string.Join(" | ", atcSaid.Select(x => x.DisplayPhrase));
            Assert.Contains(text, said);
            lock (atcSaid) atcSaid.Clear();
            return said;
        }

        /// <summary>Files a KQDP-KQAR plan on the ground, as the File button does (<paramref name="route"/> adds to it first).</summary>
        private static void FilePlan(FltPlanType type, int cruiseAlt, Action<FltPlan> route = null)
        {
            var fp = new FltPlan { Type = type, Name = "QAR", PlanGS = 120, DescentRate = 500 };
            fp.acftProfile = AircraftProfileMgr.CurrentAcftProfile;
            fp.CruiseAltitude = cruiseAlt;
            fp.DepartureAirport = DataMgr.GetAirport("KQDP");
            fp.DestinationAirport = DataMgr.GetAirport("KQAR");
            route?.Invoke(fp);
            Assert.True(fp.Validate(), fp.ValidityMessage);
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            DataMgr.fltPlanMgr.FileGPSPlanToATC();
            DataMgr.ATCFltPlan.FileFltPlan();
        }

        /// <summary>The plan's route in the air, at its first waypoint of the identifier given.</summary>
        private static double RouteLon(string ident) => DataMgr.ATCFltPlan.DisplayRoute.First(w => w.Identifier == ident).Position.Longitude;

        [Fact]
        public void TowerHandsTheIfrDepartureToDepartureAndDepartureToTheCenter()
        {
            ATCMgr.Clear();
            DataMgr.userAcft.VFRFlightFollowingActivated = false;
            AppSettings.CopilotChangesFreq = true;
            FilePlan(FltPlanType.IFR, 8000);

            // Lifted off with the tower, past its 5 nm the tower hands the flight to departure (it said nothing).
            Thread.Sleep(1500);
            FlyTo(Lon, 250);
            Until(() => DataMgr.FltStateMgr.State == FlightState.TakeoffIFR);
            FlyTo(Lon + 0.12, 1500);
            Assert.Contains("Departure on 126.350", Heard("Departure"));
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Departure);
            Call("Kqdp Departure, " + CallSignMgr.SpokenCallSign + ", with you at one thousand five hundred");
            Until(() => DataMgr.FltStateMgr.State == FlightState.DepartureIFR);

            // Past its 30 nm departure hands the flight to the center (the tower's hand-off had closed the way to it).
            for (double x = 0.3; x < 0.8; x += 0.2)
                FlyTo(Lon + x, 6000);
            Assert.Contains("on 127.850", Heard("Contact Mesa"));
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Center);
            Assert.Equal(FlightState.EnRouteIFR, DataMgr.FltStateMgr.State);
            Assert.Contains("Aircraft acquired", Call("Mesa Center, " + CallSignMgr.SpokenCallSign + ", with you at six thousand"));
        }

        [Fact]
        public void IfrFlightIsHandedFromCenterToApproachAndTowerLandsAndTaxiesToTheGate()
        {
            ATCMgr.Clear();
            DataMgr.userAcft.VFRFlightFollowingActivated = false;   // left on by the flight-following tests
            AppSettings.CopilotChangesFreq = true;
            FilePlan(FltPlanType.IFR, 8000, fp =>
            {
                fp.DestinationAirport.SetIFRArrivalRunway("09");
                fp.AddWpt(new Wpt(new NavFix { Identifier = "QARIF", PositionLatitude = Lat, PositionLongitude = DestLon - 0.35, CountryCode = "US" }), AirwayType.Direct);
            });
            double todLon = RouteLon("TOD");

            // Off runway 09, the pilot checks in with departure; 30 nm out departure hands the flight to the center.
            Thread.Sleep(1500);
            FlyTo(Lon, 250);
            Until(() => DataMgr.FltStateMgr.State == FlightState.TakeoffIFR);
            Tune(126350, ATCCtlrType.Departure);
            Call("Kqdp Departure, " + CallSignMgr.SpokenCallSign + ", with you");
            Until(() => DataMgr.FltStateMgr.State == FlightState.DepartureIFR);
            for (double x = 0.1; x < 0.75; x += 0.1)
                FlyTo(Lon + x, (int)Math.Min(8000, 250 + x * 48 * 500));
            Heard("Contact Mesa");
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Center);

            // The center answers the check-in (it had no airport to hand it to: "ATC assignment Error").
            string checkIn = Call("Mesa Center, " + CallSignMgr.SpokenCallSign + ", with you at eight thousand");
            Assert.Contains("Aircraft acquired", checkIn);
            Assert.DoesNotContain("Error", checkIn);

            // At top of descent, short of the approach radius, the center clears the descent to the approach's
            // safe altitude, 4,000 ft; within the radius, descending, the center hands the flight to approach.
            for (double x = Lon + 0.8; x < todLon; x += 0.1)
                FlyTo(Math.Min(x, todLon - 0.01), 8000);
            Heard("maintain 4,000 ft");
            Until(() => DataMgr.FltStateMgr.State == FlightState.TODDescent);
            FlyTo(todLon + 0.06, 7400);
            Assert.Contains("Contact Kqar Approach on 126.050", Heard("Contact Kqar Approach"));
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Approach);

            // The arrival call sets up the plan's RNAV 09 straight in and keeps the flight at the approach's safe
            // altitude (it was cached at cruise + 1,000 ft: a climb).
            string arrival = Call("Kqar Approach, " + CallSignMgr.SpokenCallSign + ", with you");
            Assert.EndsWith("maintain 4,000 ft", arrival);
            Assert.Equal(FlightState.APPRDescent, DataMgr.FltStateMgr.State);
            Assert.Equal("RNAV Rwy RW09", DataMgr.ATCFltPlan.ActiveApproach.Name);

            // Just past the approach start point (the route reaches the IF once), approach clears the approach
            // and hands the flight to the tower.
            Assert.Single(DataMgr.ATCFltPlan.DisplayRoute, w => w.Identifier == "QARIF");
            double start = RouteLon("APPRSTART");
            for (double x = DataMgr.userAcft.Position.Longitude + 0.04; x < start; x += 0.04)
                FlyTo(x, 4000);
            FlyTo(start + 0.005, 4000);
            Assert.Contains("Cleared for RNAV approach runway 09 to Kqar Field Airport. Contact Kqar.Tower on 119.450", Heard("Contact Kqar.Tower"));
            Assert.Equal(FlightState.ClearedForApproach, DataMgr.FltStateMgr.State);
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Tower);

            // Inside three miles on final the tower clears the landing, and touchdown starts the landing roll.
            for (double x = start + 0.05; DataMgr.FltStateMgr.State != FlightState.ClearedToLand; x += 0.04)
            {
                Assert.True(x < DestLon - 0.02);
                FlyTo(x, 3000);
            }
            Heard("09");
            xplane[Pos + "longitude"] = (float)(DestLon - 0.005);
            xplane[Pos + "elevation"] = 100 / 3.28084f;
            xplane[Pos + "y_agl"] = 0;
            xplane["sim/flightmodel/failures/onground_any"] = 1;
            Until(() => DataMgr.FltStateMgr.State == FlightState.LandingRoll, 10);
            Thread.Sleep(2500);
            string touchdown;
            lock (atcSaid) { touchdown = string.Join(" | ", atcSaid.Select(x => x.DisplayPhrase)); atcSaid.Clear(); }
            Assert.DoesNotContain("Ground", touchdown);

            // Off the runway the tower sends the flight to ground, unless it answered the touchdown with a
            // clearance to depart again (the first commit's coin toss), when no taxi-in follows.
            xplane[Pos + "latitude"] = (float)(Lat + 0.0015);
            xplane[Pos + "longitude"] = (float)DestLon;
            if (touchdown.Contains("Touching down."))
            {
                Thread.Sleep(2500);
                Assert.NotEqual(ATCCtlrType.Ground, ATCMgr.AssignedController?._Type);
                return;
            }
            Assert.Contains("Contact Kqar.Ground on 121.650", Heard("Ground"));
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Ground);

            // Ground taxies the flight to the gate the pilot chose, by taxiways C and P.
            DataMgr.SelectedGate = DataMgr.GetAirport("KQAR")._Gates.First(g => g.Name == "G1");
            Call(CallSignMgr.SpokenCallSign + " request taxi");
            Assert.Contains(" C and P", Heard("Taxi to G1"));
            Assert.Equal(FlightState.TaxiIn, DataMgr.FltStateMgr.State);
            Assert.Same(DataMgr.SelectedGate, DataMgr.userAcft.TaxiRoute.ToLocationObj);
        }

        [Fact]
        public void CenterClearsTheDescentAtTheTopOfDescentOfAVectoredPlanFiledOnTheRamp()
        {
            // The route ends at a fix north of the final, so the approach is vectored: en route with the
            // center the ATC plan keeps one top of descent, where the center clears the descent.
            ATCMgr.Clear();
            DataMgr.userAcft.VFRFlightFollowingActivated = false;
            FilePlan(FltPlanType.IFR, 7000, fp =>
            {
                fp.DestinationAirport.SetIFRArrivalRunway("09");
                fp.DescentRate = 300;
                fp.AddWpt(new Wpt(new NavFix { Identifier = "QARBW", PositionLatitude = Lat + 0.01, PositionLongitude = DestLon - 0.6, CountryCode = "US" }), AirwayType.Direct);
                fp.AddWpt(new Wpt(new NavFix { Identifier = "QARNW", PositionLatitude = Lat + 0.15, PositionLongitude = DestLon - 0.3, CountryCode = "US" }), AirwayType.Direct);
            });
            FlyTo(Lon + 0.3, 7000);
            Tune(127850, ATCCtlrType.Center);
            ATCMgr.AssignController(ComChannelMgr.ActiveChannel.ATC);
            ATCMgr.AssignedAltitude = 7000;
            DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
            Until(() => DataMgr.ATCFltPlan.isVectoredApproach && DataMgr.ATCFltPlan.TODWaypoint != null);
            Assert.True(RouteLon("APPRSTART") < RouteLon("QARIF"));   // the vectors start outside the IF, not past it
            GeoPoint tod = DataMgr.ATCFltPlan.TODWaypoint.Position;
            xplane[Pos + "latitude"] = (float)tod.Latitude;
            for (double x = Lon + 0.4; x < tod.Longitude - 0.01; x += 0.1)
            {
                FlyTo(x, 7000);
                Assert.Equal(tod.Longitude, DataMgr.ATCFltPlan.TODWaypoint?.Position.Longitude);
            }
            FlyTo(tod.Longitude - 0.01, 7000);
            Heard("and maintain");
            Until(() => DataMgr.FltStateMgr.State == FlightState.TODDescent);
        }

        [Theory]
        [InlineData("", "G1")]
        [InlineData(" to gate golf two", "G2")]
        public void GroundTaxiesToTheGateNamedOrElseToAGateOfTheAirport(string toGate, string gate)
        {
            // Taxiing in on C off KQAR's runway with no gate chosen, the pilot asks ground for taxi: ground taxies the
            // flight by C and P (it gave the runway) to the parking he names (G2, "gate golf two"), else to the airport's
            // gate (its only one, G1), and selects it.
            xplane[Pos + "latitude"] = (float)(Lat + 0.0015);
            xplane[Pos + "longitude"] = (float)DestLon;
            Until(() => DataMgr.userAcft.NearestAirport?.IcaoCode == "KQAR");
            Tune(121650, ATCCtlrType.Ground);
            DataMgr.FltStateMgr.State = FlightState.TaxiIn;
            string taxi = Call(CallSignMgr.SpokenCallSign + " request taxi" + toGate);
            Assert.Contains("Taxi to " + gate, taxi);
            Assert.Contains(" C and P", taxi);
            Assert.Same(DataMgr.SelectedGate, DataMgr.userAcft.TaxiRoute.ToLocationObj);
            Assert.Equal(gate, DataMgr.SelectedGate.Name);
        }

        [Fact]
        public void VfrFlightFollowingArrivalChecksInWithApproachIsHandedToTheTowerAndEntersThePatternForTheWind()
        {
            // The weather source has KQAR's wind from 090 (with no wind known, runway 27 comes first).
            UseOpusWeather("KQAR 131450Z 09010KT 10SM BKN035 13/06 A3001;");
            ATCMgr.Clear();
            AppSettings.CopilotChangesFreq = true;
            FilePlan(FltPlanType.VFR, 4500);
            string cs = CallSignMgr.SpokenCallSign;

            // Off the runway the pilot asks departure for flight following; departure hands the flight to KQAR's approach.
            Thread.Sleep(1500);
            FlyTo(Lon, 250);
            Until(() => DataMgr.FltStateMgr.State == FlightState.TakeoffVFR);
            Tune(126350, ATCCtlrType.Departure);
            Call(cs + " request VFR flight following");
            Assert.Equal(FlightState.DepartureVFRFlightFollowing, DataMgr.FltStateMgr.State);
            for (double x = 0.1; ATCMgr.AssignedController?._Type != ATCCtlrType.Approach; x += 0.1)
            {
                Assert.True(x < 1.9);
                FlyTo(Lon + x, 4500);
            }
            Heard("Contact Kqar Approach");
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Approach);

            // The check-in with approach is answered as a VFR arrival: no descent, no instrument approach.
            string checkIn = Call("Kqar Approach, " + cs + ", with you at four thousand five hundred");
            Assert.Contains("Aircraft acquired", checkIn);
            Assert.DoesNotContain("maintain", checkIn);
            Assert.Equal(FlightState.VFRFlightFollowArrival, DataMgr.FltStateMgr.State);
            Assert.Null(ATCMgr.AssignedApproach);

            // Inside 15 nm approach hands the flight to the tower, whose pattern entry is for the runway the wind favours.
            for (double x = DataMgr.userAcft.Position.Longitude + 0.04; ATCMgr.AssignedController?._Type != ATCCtlrType.Tower; x += 0.04)
            {
                Assert.True(x < DestLon - 0.1);
                FlyTo(x, 3000);
            }
            Assert.True(DataMgr.userAcft.DistanceTo(DataMgr.GetAirport("KQAR").Position, true) < 15);
            Assert.Contains("Contact Kqar.Tower on 119.450", Heard("Contact Kqar.Tower"));
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Tower);
            Assert.Contains("Aircraft acquired. Be aware of Runway", Call("Kqar Tower, " + cs + ", with you at three thousand"));
            Assert.EndsWith("runway 09.", Call(cs + " request full stop"));
            Assert.Equal(FlightState.LandingPattern, DataMgr.FltStateMgr.State);
        }
    }
}
