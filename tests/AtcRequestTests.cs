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
    /// <summary>The pilot's requests: an airport with its controllers, the aircraft on its ramp in the X-Plane stand-in, COM1 on ground.</summary>
    [Collection("Data")]
    public class AtcRequestTests : AtcTestBase
    {
        private const double Lat = 45.0, Lon = -100.0, RampLat = 45.005;
        private static bool airportAdded;

        public AtcRequestTests(DataFixture data) : base(() => AddAirport(data), OnTheGround(RampLat, Lon, 360, 121700), () => P2ASIM.radioStack.IsOperative && P2ASIM.radioStack.ActiveComFreqStr == "121.700" && DataMgr.userAcft.OnGround && Math.Abs(DataMgr.userAcft.Position.Latitude - RampLat) < 1e-4)
        {
            Assert.Equal("KREQ", DataMgr.userAcft.NearestAirport?.IcaoCode);
        }

        private static void AddAirport(DataFixture data)
        {
            if (!airportAdded)
            {
                AddAirportWithControllers(data, 3201, "KREQ", Lat, Lon, "RW", (ATCCtlrType.Ground, 121.7), (ATCCtlrType.Tower, 119.1), (ATCCtlrType.Departure, 125.35), (ATCCtlrType.ClearanceDelivery, 120.9));
                data.AddApt(3202, "KRED", Lat + 1, Lon);
                data.Add(true, new NavFix { Identifier = "KRED", PositionLatitude = Lat + 1, PositionLongitude = Lon, CountryCode = "US" });
                DataMgr.LoadAirports();
                DataMgr.LoadATCControllers();
                // The navigation fixes are read with the base airway segments (as LoadAirways does when the database has airways).
                Assert.NotNull(DataMgr.BaseAirways);
                Assert.NotNull(DataMgr.BaseAirwaySegments);
                if (!ComChannelMgr.ComChannels.Any())
                    ComChannelMgr.Init();
                airportAdded = true;
            }
        }

        /// <summary>Files an IFR (or VFR) plan from KREQ to KRED as the program's File button does.</summary>
        private static void FilePlan(FltPlanType type)
        {
            var fp = new FltPlan { Type = type, Name = "REQ", CruiseAltitude = 6000, PlanGS = 120, DescentRate = 500 };
            fp.DepartureAirport = DataMgr.GetAirport("KREQ");
            fp.DestinationAirport = DataMgr.GetAirport("KRED");
            Assert.True(fp.Validate(), fp.ValidityMessage);
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            DataMgr.fltPlanMgr.FileGPSPlanToATC();
            DataMgr.ATCFltPlan.FileFltPlan();
        }

        [Fact]
        public void CheckInsAreAnsweredByTheTunedController()
        {
            string cs = CallSignMgr.SpokenCallSign;
            Assert.Equal(cs + ",  Roger, ", Call("Kreq Ground, " + cs + ", with you"));
            // A check-in without the call sign is taken as the user's own.
            Assert.Equal(cs + ",  Roger, ", Call("Kreq Ground, with you"));

            Tune(120900, ATCCtlrType.ClearanceDelivery);
            string clearance = Call("Kreq Clearance Delivery, " + cs + ", with you");
            Assert.Contains("Contact Kreq.Ground on 121.700", clearance);
            Assert.Equal(ATCCtlrType.Ground, ATCMgr.AssignedController._Type);

            FilePlan(FltPlanType.IFR);
            Tune(125350, ATCCtlrType.Departure);
            Assert.Equal(cs + ", current altimeter. 29.92. ", Call("Kreq Departure, " + cs + ", with you"));
        }

        [Fact]
        public void HoldingShortAtAClearRunwayIsClearedToCross()
        {
            // At the hold line of runway 27, west of its threshold.
            xplane["sim/flightmodel/position/latitude"] = (float)(Lat + 0.0003);
            xplane["sim/flightmodel/position/longitude"] = (float)(Lon - 0.005);
            Until(() => Math.Abs(DataMgr.userAcft.Position.Longitude - (Lon - 0.005)) < 1e-4);
            Assert.Equal(CallSignMgr.SpokenCallSign + ", , and cross RW27.", Call(CallSignMgr.SpokenCallSign + " holding short of runway two seven"));
            Assert.Null(DataMgr.FltStateMgr.RunwayToCross);
        }

        [Fact]
        public void RunwayCrossingRequestAtTheHoldPointIsToldToHoldShort()
        {
            // Taxiing on a route that holds short of runway 27, at its hold point.
            var airport = DataMgr.GetAirport("KREQ");
            var rwy27 = airport._Runways.First(r => r.Heading == 270);
            xplane["sim/flightmodel/position/latitude"] = (float)(Lat + 0.0003);
            xplane["sim/flightmodel/position/longitude"] = (float)(Lon - 0.005);
            Until(() => Math.Abs(DataMgr.userAcft.Position.Longitude - (Lon - 0.005)) < 1e-4);
            var here = DataMgr.userAcft.Position;
            var holdShort = new TaxiPoint { AirportId = airport.Id, PtType = TaxiPointType.Hold_Short, Name = rwy27.Name, PositionLatitude = here.Latitude, PositionLongitude = here.Longitude };
            DataMgr.userAcft.TaxiRoute = new TaxiRoute(airport) { Paths = new List<TaxiPath> { new TaxiPath(new TaxiPath { AirportId = airport.Id, type = 1, SurfaceType = 1, Name = "A" }, new List<TaxiPoint> { holdShort }) } };
            DataMgr.userAcft.ComingHoldPoints.Clear();
            DataMgr.userAcft.ComingHoldPoints.Add(holdShort.HoldPoint);
            ATCMgr.AssignedRunway = null;
            // Taxiing in, the hold point's own trigger would ask first; here only the typed request does.
            DataMgr.FltStateMgr.State = FlightState.Initialized;
            Call(CallSignMgr.SpokenCallSign + " request to cross runway two seven");
            // Ground's answer; the flight-state triggers may then find the runway clear and clear the crossing.
            lock (atcSaid) Assert.Contains(CallSignMgr.SpokenCallSign + ",  hold short of runway " + rwy27.RwyName + ".", atcSaid.Select(x => x.DisplayPhrase));
            DataMgr.userAcft.TaxiRoute = null;
            DataMgr.userAcft.ComingHoldPoints.Clear();
            DataMgr.FltStateMgr.State = FlightState.Initialized;
        }

        [Fact]
        public void VfrFlightFollowingIsGivenASquawkAndTheDepartureFrequency()
        {
            FilePlan(FltPlanType.VFR);
            string reply = Call(CallSignMgr.SpokenCallSign + " request VFR flight following");
            Assert.Contains(DataMgr.GetAirport("KRED").SpokenName, reply);
            Assert.Contains(ATCMgr.AssignedSquawkCode, reply);
            Assert.Contains("125.350", reply);
            Assert.True(DataMgr.userAcft.VFRFlightFollowingActivated);
            Assert.Equal(FltPlanState.Activated, DataMgr.ATCFltPlan.State);
        }

        [Fact]
        public void ApproachRequestOtherThanTheAssignedOneIsOfferedTheAssigned()
        {
            Tune(119100, ATCCtlrType.Tower);
            ATCMgr.AssignedApproach = DataMgr.GetAirport("KREQ")._Runways.First(r => r.Heading == 270).StraightInApproach();
            // Typed text holding a controller type's name ("approach") is taken as a check-in, so the call is typed without it.
            string reply = Call(CallSignMgr.SpokenCallSign + " request ILS runway two seven");
            Assert.Contains("But I can assign you the " + ATCMgr.AssignedApproach.SpokenName, reply);
        }

        [Fact]
        public void DirectToRequestOnTheRampIsAnsweredForTheDestination()
        {
            FilePlan(FltPlanType.IFR);
            // The direct-to target's subject names are hidden strings, so the request is for the destination; on the ramp the plan
            // already runs straight there and the direct is not approved: the plan is left as filed.
            string reply = Call(CallSignMgr.SpokenCallSign + " request direct");
            Assert.Equal(CallSignMgr.SpokenCallSign + ", KRED", reply);
            Assert.Equal("KRED", DataMgr.ATCFltPlan.DisplayRoute.Last().Identifier);
            Assert.Equal(FltPlanState.Filed, DataMgr.ATCFltPlan.State);
        }

        [Fact]
        public void IfrOnlyCallsAreOfferedToAnIfrFlightAndVfrOnlyCallsToAVfrOne()
        {
            var stored = OptionsMgr.MgrData;
            OptionsMgr.MgrData = new OptionsMgrData
            {
                PilotInteractionOptions = new[] { "IFR Clearance", "VFR Flight Plan", "Ready for Takeoff", "Request Approach (IFR Only)", "Request Practice Area (VFR Only)" }
                    .Select(n => new ATCInteractionOption(n) { ValidControllerTypes = { ATCCtlrType.All }, ValidFltStates = { FlightState.All } }).ToList()
            };
            try
            {
                FilePlan(FltPlanType.IFR);
                var offered = OptionsMgr.GetActivePilotOptions().Select(o => o.Name).ToList();
                Assert.Contains("Request Approach (IFR Only)", offered);
                Assert.DoesNotContain("Request Practice Area (VFR Only)", offered);
                FilePlan(FltPlanType.VFR);
                offered = OptionsMgr.GetActivePilotOptions().Select(o => o.Name).ToList();
                Assert.DoesNotContain("Request Approach (IFR Only)", offered);
                Assert.Contains("Request Practice Area (VFR Only)", offered);
            }
            finally
            {
                OptionsMgr.MgrData = stored;
            }
        }

        [Fact]
        public void AltitudeRequestIsAssignedByDeparture()
        {
            FilePlan(FltPlanType.IFR);
            Tune(125350, ATCCtlrType.Departure);
            string reply = Call(CallSignMgr.SpokenCallSign + " request altitude eight thousand");
            Assert.Contains("maintain", reply);
            // Northbound (course 0-179) IFR altitudes are odd thousands: 8,000 becomes 9,000.
            Assert.Equal(9000, ATCMgr.NewAssignedAltitude);
        }

        [Fact]
        public void RequestNoHandlerTakesIsSaidAgain()
        {
            Assert.Equal(CallSignMgr.SpokenCallSign + ", say again.", Call(CallSignMgr.SpokenCallSign + " request special VFR"));
        }
    }
}
