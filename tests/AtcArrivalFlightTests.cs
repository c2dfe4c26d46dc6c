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
    /// The IFR arrival (issue 24): a plan filed on the ground at KQDP is flown east along its route to KQAR in the
    /// X-Plane stand-in, and the flight-state manager fires the triggers from position and altitude alone.
    /// </summary>
    [Collection("Data")]
    public class AtcArrivalFlightTests : AtcTestBase
    {
        private const double Lat = 37.0, Lon = -108.0, DestLon = Lon + 1.6;
        private static bool airportsAdded;

        public AtcArrivalFlightTests(DataFixture data) : base(() => AddAirports(data), OnTheGround(Lat, Lon - 0.01, 90, 118550), () => P2ASIM.radioStack.IsOperative && DataMgr.userAcft.OnGround && DataMgr.userAcft.NearestAirport?.IcaoCode == "KQDP")
        {
            foreach (var icao in new[] { "KQDP", "KQAR" })
                DataMgr.GetAirport(icao).CountryCode = "K2";   // the region of the controllers' voices
        }

        /// <summary>KQDP (tower, departure), KQAR 77 nm east (approach, tower, ground) with an RNAV 09 from its IF, and a center between them.</summary>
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
            long appr = data.Add(false, new Approach { AirportId = dest, RunwayId = r09, ApprName = "R09", apprType = (long)ApproachType.RNAV, RunwayName = "RW09", MissedApproachStartIndex = 3 });
            foreach (var (id, lon, alt) in new[] { ("QARIF", DestLon - 0.35, 3000L), ("QARFA", DestLon - 0.18, 2000L), ("RW09", DestLon - 0.01, 200L), ("QARMA", DestLon + 0.2, 3000L) })
                data.Add(false, new TERPLeg { FINALApproachId = appr, Identifier = id, Latitude = Lat, Longitude = lon, type = (long)(id == "QARIF" ? ARINC424LegType.IF_InitialFix : ARINC424LegType.TF_TrackToFix), FirstAltitude = alt, AltitudeConstraint = (long)AltitudeConstraint.AtAltitude });
            DataMgr.LoadAirports();
            DataMgr.LoadATCControllers();
            if (!ComChannelMgr.ComChannels.Any())
                ComChannelMgr.Init();
            airportsAdded = true;
        }

        public override void Dispose()
        {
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

        [Fact]
        public void IfrFlightGetsTheCenterTheApproachControllerAndTheDescentAtTopOfDescent()
        {
            ATCMgr.Clear();
            DataMgr.userAcft.VFRFlightFollowingActivated = false;   // left on by the flight-following tests
            AppSettings.CopilotChangesFreq = true;
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "QAR", PlanGS = 120, DescentRate = 1000 };
            fp.acftProfile = AircraftProfileMgr.CurrentAcftProfile;
            fp.CruiseAltitude = 7000;
            fp.DepartureAirport = DataMgr.GetAirport("KQDP");
            fp.DestinationAirport = DataMgr.GetAirport("KQAR");
            fp.DestinationAirport.SetIFRArrivalRunway("09");
            fp.AddWpt(new Wpt(new NavFix { Identifier = "QARIF", PositionLatitude = Lat, PositionLongitude = DestLon - 0.35, CountryCode = "US" }), AirwayType.Direct);
            Assert.True(fp.Validate(), fp.ValidityMessage);
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            DataMgr.fltPlanMgr.FileGPSPlanToATC();
            DataMgr.ATCFltPlan.FileFltPlan();
            double todLon = DataMgr.ATCFltPlan.TODWaypoint.Position.Longitude;

            // Off runway 09, the pilot checks in with departure; 30 nm out departure hands the flight to the center.
            Thread.Sleep(1500);
            FlyTo(Lon, 250);
            Until(() => DataMgr.FltStateMgr.State == FlightState.TakeoffIFR);
            Tune(126350, ATCCtlrType.Departure);
            Call("Kqdp Departure, " + CallSignMgr.SpokenCallSign + ", with you");
            Until(() => DataMgr.FltStateMgr.State == FlightState.DepartureIFR);
            for (double x = 0.1; x < 0.75; x += 0.1)
                FlyTo(Lon + x, (int)Math.Min(7000, 250 + x * 48 * 500));
            Heard("Contact Mesa");
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Center);

            // The center answers the check-in (it had no airport to hand it to: "ATC assignment Error").
            string checkIn = Call("Mesa Center, " + CallSignMgr.SpokenCallSign + ", with you at seven thousand");
            Assert.Contains("Aircraft acquired", checkIn);
            Assert.DoesNotContain("Error", checkIn);

            // Within the approach radius the center hands the flight, still en route, to the destination's approach.
            foreach (double x in new[] { 0.85, 0.97 })
                FlyTo(Lon + x, 7000);
            Assert.Contains("Contact Kqar Approach on 126.050", Heard("Contact Kqar Approach"));
            Assert.Equal(FlightState.EnRouteIFR, DataMgr.FltStateMgr.State);
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Approach);

            // At top of descent approach clears the descent to the approach's first fix, 3,000 ft.
            FlyTo(todLon - 0.01, 7000);
            Heard("maintain 3,000 ft");
            Assert.Equal(3000, ATCMgr.AssignedAltitude);
            Until(() => DataMgr.FltStateMgr.State == FlightState.TODDescent);
        }
    }
}
