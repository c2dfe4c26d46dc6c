using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>
    /// The flight phases: the aircraft is moved through them in the X-Plane stand-in, the flight-state
    /// manager fires its triggers and the tuned controller answers with the joined handlers.
    /// </summary>
    [Collection("Data")]
    public class AtcPhaseTests : AtcTestBase
    {
        private const double Lat = 42.0, Lon = -102.0;
        private static bool airportAdded;
        private static readonly NavFix iaf = new NavFix { Identifier = "PHIAF", PositionLatitude = Lat, PositionLongitude = Lon + 0.65, CountryCode = "US" };

        public AtcPhaseTests(DataFixture data) : base(() => AddAirport(data), OnTheGround(Lat, Lon + 0.02, 270, 118700), () => P2ASIM.radioStack.IsOperative && DataMgr.userAcft.OnGround && DataMgr.userAcft.NearestAirport?.IcaoCode == "KPHS")
        {
            Airport = DataMgr.GetAirport("KPHS");
            Rwy27 = Airport._Runways.First(r => r.Name == "27");
        }

        private static void AddAirport(DataFixture data)
        {
            if (!airportAdded)
            {
                AddAirportWithControllers(data, 3101, "KPHS", Lat, Lon, "", (ATCCtlrType.Ground, 121.7), (ATCCtlrType.Tower, 118.7), (ATCCtlrType.Approach, 125.35), (ATCCtlrType.Departure, 124.9));
                data.AddApt(3102, "KPHD", Lat + 1, Lon);
                // KPHV, 1 degree east: RNAV 09 from the west, IF, FAF, runway, then a missed-approach fix.
                long dest = data.AddApt(3103, "KPHV", Lat, Lon + 1);
                data.Add(false, DataFixture.Rwy(dest, "KPHV", "27", 270, Lat, Lon + 1.01));
                long r09 = data.Add(false, DataFixture.Rwy(dest, "KPHV", "09", 90, Lat, Lon + 0.99));
                data.AddRnav09(false, dest, r09, Lat, Lon + 1, "PHIAF", "PHFAF", "PHMAP");
                data.Add(true, iaf);
                DataMgr.LoadAirports();
                DataMgr.LoadATCControllers();
                ComChannelMgr.Init();
                airportAdded = true;
            }
        }

        private Airport Airport { get; }
        private Runway Rwy27 { get; }

        public override void Dispose()
        {
            DataMgr.FltStateMgr.State = FlightState.Initialized;
            base.Dispose();
        }

        /// <summary>Waits for the controller's next call and gives it.</summary>
        private string NextCall(int seconds = 5)
        {
            Until(() => { lock (atcSaid) return atcSaid.Count > 0; }, seconds);
            lock (atcSaid) { string said = atcSaid.First().DisplayPhrase; atcSaid.Clear(); return said; }
        }

        /// <summary>Puts the aircraft nm east of the runway 27 threshold (negative: west of it), heading 270.</summary>
        private void MoveTo(double nmEast, double nmNorth, bool onGround, float aglMeters = 0, float heading = 270)
        {
            xplane[Pos + "latitude"] = (float)(Lat + nmNorth / 60);
            xplane[Pos + "longitude"] = (float)(Lon + 0.01 + nmEast / (60 * Math.Cos(Lat * Math.PI / 180)));
            xplane[Pos + "mag_psi"] = heading;
            xplane[Pos + "y_agl"] = aglMeters;
            xplane["sim/flightmodel/failures/onground_any"] = onGround ? 1 : 0;
            Until(() => DataMgr.userAcft.OnGround == onGround && Math.Abs(DataMgr.userAcft.Position.Latitude - (Lat + nmNorth / 60)) < 1e-4);
        }

        [Fact]
        public void DepartureTowerClearsTheTakeoffAndLiftoffStartsTheIfrTakeoff()
        {
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "PHS", CruiseAltitude = 6000, PlanGS = 120, DescentRate = 500 };
            fp.DepartureAirport = Airport;
            fp.DestinationAirport = DataMgr.GetAirport("KPHD");
            Assert.True(fp.Validate(), fp.ValidityMessage);
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            DataMgr.fltPlanMgr.FileGPSPlanToATC();
            Tune(118700, ATCCtlrType.Tower);
            MoveTo(0, 0, true);
            ATCMgr.AssignedRunway = Rwy27;
            lock (atcSaid) atcSaid.Clear();

            // Lined up and waiting on runway 27, the runway-clear trigger: the tower clears the takeoff. (The flight state
            // raises it only after a "WaitingPushbackCommencement" mark that no readable code sets, so it is given here.)
            DataMgr.FltStateMgr.State = FlightState.ClearedToLineUpAndWait;
            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.RunwayClearForTakeoff);
            Assert.Contains("cleared for takeoff runway " + Rwy27.RwyName.ToLower(), NextCall().ToLower());
            Assert.Equal(FlightState.ClearedForTakeoff, DataMgr.FltStateMgr.State);

            // Waiting at the runway for final to clear: final and runway are clear, so the tower clears the takeoff.
            DataMgr.FltStateMgr.State = FlightState.WaitingForFinalToClearForTakeoff;
            Assert.Contains("cleared for takeoff runway " + Rwy27.RwyName.ToLower(), NextCall().ToLower());
            Assert.Equal(FlightState.ClearedForTakeoff, DataMgr.FltStateMgr.State);

            // Below 300 ft on an IFR plan, liftoff moves the flight to the IFR takeoff and its climb-out triggers.
            Thread.Sleep(1500);
            MoveTo(-0.5, 0, false, 30);
            Until(() => DataMgr.FltStateMgr.State == FlightState.TakeoffIFR);
        }

        [Fact]
        public void ApproachHandsOverAtTwoMileFinalAndTheTowerClearsTheLanding()
        {
            AppSettings.CopilotChangesFreq = true;
            DataMgr.CreateNewATCFltPlan();
            MoveTo(6, 0, false, 600);
            Tune(125350, ATCCtlrType.Approach);
            ATCMgr.AssignedRunway = Rwy27;
            ATCMgr.AssignedApproach = new Approach(Airport) { Type = ApproachType.ILS };
            lock (atcSaid) atcSaid.Clear();
            DataMgr.FltStateMgr.State = FlightState.ClearedForApproach;

            // Inside two miles, lined up with runway 27: approach hands the pilot to the tower and the copilot retunes.
            MoveTo(1.8, 0, false, 180);
            Assert.Contains("Tower on 118.700", NextCall());
            Assert.Equal(ATCCtlrType.Tower, ATCMgr.AssignedController._Type);
            Until(() => xplane[Radio + "com1_frequency_hz_833"] == 118700 && ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Tower);

            // The call is made once; back out past three miles and in again, the tower gives the landing clearance.
            MoveTo(3.5, 0, false, 300);
            Thread.Sleep(2500);
            lock (atcSaid) atcSaid.Clear();
            MoveTo(1.8, 0, false, 180);
            Assert.Contains("runway " + Rwy27.RwyName + ", cleared to land", NextCall());
        }

        [Fact]
        public void OneMileFinalOfAVfrPatternIsMarkedMadeOnce()
        {
            DataMgr.CreateNewATCFltPlan();
            MoveTo(3, 0, false, 300);
            Tune(118700, ATCCtlrType.Tower);
            ATCMgr.AssignedRunway = Rwy27;
            ATCMgr.AssignedApproach = new Approach(Airport) { Type = ApproachType.VFRPattern };
            DataMgr.FltStateMgr.State = FlightState.ClearedToLand;

            // Inside one mile, lined up with runway 27: the call is marked made, so the next checks do not make it again.
            MoveTo(0.8, 0, false, 90);
            Until(() => DataMgr.FltStateMgr.HandledTriggers.Contains(nameof(FlightTrigger.Reached1MileFinal)));
        }

        [Fact]
        public void LandingRequestTwentyFiveMilesOutWithNoApproachIsAnswered()
        {
            DataMgr.CreateNewATCFltPlan();
            DataMgr.ATCFltPlan.Type = FltPlanType.IFR;
            MoveTo(25, 0, false, 1500);
            Tune(118700, ATCCtlrType.Tower);
            ATCMgr.AssignedRunway = ATCMgr.AssignedArrivalRunway = Rwy27;
            ATCMgr.AssignedApproach = null;
            Assert.Contains("cleared", Call(CallSignMgr.SpokenCallSign + " request full stop"));
        }

        [Fact]
        public void TouchdownLandingRollHandOverToGroundAndRunwayCrossing()
        {
            Tune(118700, ATCCtlrType.Tower);
            MoveTo(-0.3, 0, true);
            ATCMgr.AssignedRunway = ATCMgr.AssignedArrivalRunway = Rwy27;
            lock (atcSaid) atcSaid.Clear();

            // Cleared to land and on the runway: touchdown is answered 5 s later and the landing roll begins.
            DataMgr.FltStateMgr.State = FlightState.ClearedToLand;
            Until(() => DataMgr.FltStateMgr.State == FlightState.LandingRoll, 10);
            Thread.Sleep(1500);
            string touchdown;
            lock (atcSaid) { touchdown = string.Join(" ", atcSaid.Select(x => x.DisplayPhrase)); atcSaid.Clear(); }

            // Off the runway the tower sends the pilot to ground for the taxi clearance, unless it answered the
            // touchdown with a clearance to depart again (the first commit's coin toss).
            MoveTo(-0.3, 0.3, true);
            if (touchdown.Contains("Touching down."))
            {
                Thread.Sleep(2500);
                Assert.NotEqual(ATCCtlrType.Ground, ATCMgr.AssignedController?._Type);
            }
            else
            {
                Assert.Contains("Ground on 121.700", NextCall());
                Assert.Equal(ATCCtlrType.Ground, ATCMgr.AssignedController._Type);
            }

            // Taxiing in, the route crosses the runway at a hold-short point: there ground holds the aircraft short,
            // then, runway and final being empty, clears the crossing, and the taxi in goes on.
            Tune(121700, ATCCtlrType.Ground);
            ATCMgr.AssignedRunway = null;
            var here = DataMgr.userAcft.Position;
            var holdShort = new TaxiPoint { AirportId = Airport.Id, PtType = TaxiPointType.Hold_Short, Name = "27", PositionLatitude = here.Latitude, PositionLongitude = here.Longitude };
            var route = new TaxiRoute(Airport);
            route.Paths = new List<TaxiPath> { new TaxiPath(new TaxiPath { AirportId = Airport.Id, type = 1, SurfaceType = 1, Name = "A" }, new List<TaxiPoint> { holdShort }) };
            DataMgr.userAcft.TaxiRoute = route;
            DataMgr.userAcft.ComingHoldPoints.Clear();
            DataMgr.userAcft.ComingHoldPoints.Add(holdShort.HoldPoint);
            lock (atcSaid) atcSaid.Clear();
            DataMgr.FltStateMgr.State = FlightState.TaxiIn;
            Assert.EndsWith(" hold short of runway " + Rwy27.RwyName + ".", NextCall());
            Assert.Equal(FlightState.WaitingToCrossRunway, DataMgr.FltStateMgr.State);
            Assert.Matches("^" + CallSignMgr.SpokenCallSign + " Yes, cross " + Rwy27.RwyName + "$", NextCall());
            Assert.Null(DataMgr.FltStateMgr.RunwayToCross);
            Assert.Empty(DataMgr.userAcft.ComingHoldPoints);
            Assert.Equal(FlightState.TaxiIn, DataMgr.FltStateMgr.State);
        }

        [Fact]
        public void AskingWhetherTheRunwayIsClearBeforeOneIsAssignedIsIgnored()
        {
            ATCMgr.AssignedRunway = null;
            var state = DataMgr.FltStateMgr.State;
            var args = new object[] { new SpeechExchange() };
            typeof(Controller).GetMethod("AskIfRunwayCleared", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(ComChannelMgr.ActiveChannel.controller, args);
            Assert.Equal(state, DataMgr.FltStateMgr.State);
        }

        [Fact]
        public void IlsRequestToARunwayWithOnlyABackcourseLocalizerAssignsTheBackcourse()
        {
            // KPHV's runway 27 with only a localizer backcourse approach, while the RNAV 09 is assigned.
            var kphv = DataMgr.GetAirport("KPHV");
            var rwy27 = kphv._Runways.First(r => r.Name == "27");
            rwy27.Approaches = new List<Approach> { new Approach(kphv) { Type = ApproachType.Localizer_Backcourse, RunwayId = rwy27.Id } };
            try
            {
                DataMgr.CreateNewATCFltPlan();
                ATCMgr.AssignedApproach = kphv.GetApproach("R09", "");
                var sx = new SpeechExchange();
                ComChannelMgr.ActiveChannel.controller.SetUpILSApproach(ref sx, rwy27, false, false);
                Assert.Equal(ApproachType.Localizer_Backcourse, ATCMgr.AssignedApproach.Type);
                Assert.Equal("27", ATCMgr.AssignedRunway.Name);
            }
            finally { rwy27.Approaches = null; }
        }

        [Fact]
        public void ApproachVectorsTheIfrArrivalAtTheVectorStartPoint()
        {
            // An IFR plan to KPHV ending at the RNAV 09's first fix, the approach set up with vectors onto final.
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "PHV", CruiseAltitude = 6000, PlanGS = 120, DescentRate = 500 };
            fp.acftProfile = AircraftProfileMgr.CurrentAcftProfile;
            fp.DepartureAirport = Airport;
            fp.DestinationAirport = DataMgr.GetAirport("KPHV");
            fp.DestinationAirport.SetIFRArrivalRunway("09");
            fp.AddWpt(new Wpt(iaf), AirwayType.Direct);
            Assert.True(fp.Validate(), fp.ValidityMessage);
            fp.ActiveApproach = fp.DestinationAirport.GetApproach("R09", "");
            Assert.True(fp.SetUpApproach(true));
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            DataMgr.fltPlanMgr.FileGPSPlanToATC();
            ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
            ATCMgr.AssignedRunway = ATCMgr.AssignedApproach._Runway;

            // Level at its assigned 4,000 ft at the vector start point, heading 270 back from the fix: approach turns the aircraft
            // 30 degrees past the course of the vector leg after the start (016, a 105-degree turn), gives the approach to
            // expect and the altitude.
            var start = DataMgr.ATCFltPlan.DisplayRoute.First(w => w.Identifier == "APPRSTART").Position;
            Tune(125350, ATCCtlrType.Approach);
            xplane[Pos + "elevation"] = 1219.2f;
            MoveTo((start.Longitude - Lon - 0.01) * 60 * Math.Cos(Lat * Math.PI / 180), (start.Latitude - Lat) * 60, false, 1200);
            ATCMgr.AssignedAltitude = 4000;
            lock (atcSaid) atcSaid.Clear();
            // The test raises the start-point trigger itself, so the handled mark keeps the flight-state timer's own check of it
            // out, and what the call assigned is read before the timer's next-vector check, which the program's start check
            // holds back on this leg, can go on.
            DataMgr.FltStateMgr.State = FlightState.IFRDescent;
            DataMgr.FltStateMgr.HandledTriggers.Add(nameof(FlightTrigger.ReachedVectorStartPoint));
            ComChannelMgr.ActiveChannel.controller.RespondToFlightTrigger(FlightTrigger.ReachedVectorStartPoint);
            var assigned = (ATCMgr.AssignedHeading, ATCMgr.AssignedAltitude, DataMgr.FltStateMgr.State);
            string call = NextCall();
            Assert.StartsWith(CallSignMgr.SpokenCallSign, call);
            Assert.Contains("turn right heading", call);
            Assert.EndsWith(" Expect vectors for RNAV approach runway 09 to Kphv Field Airport. Maintain 4,000 ft", call);
            Assert.Equal((45, 4000, FlightState.IFRVectoredArrival), assigned);
        }
    }
}