using System;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>
    /// The flight triggers that follow the controller's own instructions: the pause after a direct-to and a descent
    /// held above high ground. The aircraft is airborne in the X-Plane stand-in, COM1 on KDYA approach.
    /// </summary>
    [Collection("Data")]
    public class AtcTriggerTests : AtcTestBase
    {
        private const double Lat = 38.0, Lon = -106.0;
        private static bool airportAdded;
        private static readonly NavFix fix = new NavFix { Identifier = "DYFIX", PositionLatitude = Lat, PositionLongitude = Lon + 1.3, CountryCode = "US" };

        public AtcTriggerTests(DataFixture data) : base(() => AddAirport(data), OnTheGround(Lat, Lon + 0.02, 90, 127200), () => P2ASIM.radioStack.IsOperative && DataMgr.userAcft.OnGround && DataMgr.userAcft.NearestAirport?.IcaoCode == "KDYA")
        {
        }

        private static void AddAirport(DataFixture data)
        {
            if (!airportAdded)
            {
                AddAirportWithControllers(data, 3501, "KDYA", Lat, Lon, "", (ATCCtlrType.Approach, 127.2));
                data.AddApt(3502, "KDYB", Lat, Lon + 1.5);
                // A 6,500 ft strip between KDYA and DYFIX.
                foreach (bool baseDB in new[] { true, false })
                    data.Add(baseDB, new Airport { Id = 3503, IcaoCode = "KDYM", Name = "KDYM Field", PositionLatitude = Lat, PositionLongitude = Lon + 0.8, Elevation = 6500, magVar = 0, TransitionAltitude = 18000 });
                data.Add(true, fix);
                data.Add(true, new NavFix { Identifier = "KDYB", PositionLatitude = Lat, PositionLongitude = Lon + 1.5, CountryCode = "US" });
                DataMgr.LoadAirports();
                DataMgr.LoadATCControllers();
                // The navigation fixes are read with the base airway segments.
                Assert.NotNull(DataMgr.BaseAirways);
                Assert.NotNull(DataMgr.BaseAirwaySegments);
                if (!ComChannelMgr.ComChannels.Any())
                    ComChannelMgr.Init();
                airportAdded = true;
            }
        }

        public override void Dispose()
        {
            DataMgr.FltStateMgr.State = FlightState.Initialized;
            // No altitude stays pending for the next flight (the assigned one cannot be cleared).
            ATCMgr.NewAssignedAltitude = 0;
            base.Dispose();
        }

        /// <summary>Puts the aircraft in the air at the place, heading (true and magnetic) and altitude (ft) given.</summary>
        private void Fly(GeoPoint p, float heading, int altFt)
        {
            xplane[Pos + "latitude"] = (float)p.Latitude;
            xplane[Pos + "longitude"] = (float)p.Longitude;
            xplane[Pos + "mag_psi"] = xplane[Pos + "psi"] = heading;
            xplane[Pos + "elevation"] = xplane[Pos + "y_agl"] = altFt * 0.3048f;
            xplane["sim/flightmodel/failures/onground_any"] = 0;
            Until(() => !DataMgr.userAcft.OnGround && Math.Abs(DataMgr.userAcft.Position.Longitude - p.Longitude) < 1e-4);
        }

        /// <summary>
        /// At 9,000 ft west of the 6,500 ft strip, past the top of descent, on a plan through DYFIX to KDYB, on a vectored
        /// visual approach with KDYA approach.
        /// </summary>
        private void FlyThePlan()
        {
            Fly(new GeoPoint(Lat, Lon + 0.5), 90, 9000);
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "DY" };
            fp.acftProfile = AircraftProfileMgr.CurrentAcftProfile;
            // 300 ft/min at 120 kt from 9,000 ft: the descent to KDYB starts 60 NM before it, behind the aircraft.
            fp.DescentRate = 300;
            fp.DepartureAirport = DataMgr.GetAirport("KDYA");
            fp.DestinationAirport = DataMgr.GetAirport("KDYB");
            fp.AddWpt(new Wpt(fix), AirwayType.Direct);
            fp.CruiseAltitude = 9000;
            Assert.True(fp.Validate(), fp.ValidityMessage);
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            DataMgr.fltPlanMgr.FileGPSPlanToATC();
            DataMgr.ATCFltPlan.FileFltPlan();
            Tune(127200, ATCCtlrType.Approach);
            ATCMgr.AssignedAltitude = 9000;
            DataMgr.FltStateMgr.State = FlightState.VectoredVisualApproach;
        }

        [Fact]
        public void DirectToWaitEndsOnceItsTimeIsUp()
        {
            // On the plan, the pilot asks for a direct-to (to the destination: the target's subject names are hidden strings).
            // Approach clears it (Controller.DirectToAndRunwayRequests.cs) and the pause starts.
            FlyThePlan();
            var started = DateTime.Now;
            Call(CallSignMgr.SpokenCallSign + " request direct");
            Assert.Contains("DirectToWaitOver", DataMgr.FltStateMgr.LongHandledTriggers);
            Assert.Equal(FltPlanState.Activated, DataMgr.ATCFltPlan.State);

            // When the pause is over the state manager says so and the controller ends the wait: the trigger is not raised again.
            Until(() => !DataMgr.FltStateMgr.LongHandledTriggers.Contains("DirectToWaitOver"), 15);
            Assert.InRange((DateTime.Now - started).TotalSeconds, ATCMgr.DirectToPauseSeconds, ATCMgr.DirectToPauseSeconds + 3);
        }

        [Fact]
        public void DescentHeldAboveHighGroundIsGivenTheRouteMinimum()
        {
            FlyThePlan();

            // Asked for lower, approach clears the aircraft for DYFIX's altitude, but the strip lies on the way: it is held above.
            // The route ahead is low: the state manager raises the dynamic trigger and approach brings the aircraft down to the
            // route's minimum, once.
            Call(CallSignMgr.SpokenCallSign + " request altitude three thousand");
            Until(() => { lock (atcSaid) return atcSaid.Any(x => x.DisplayPhrase.EndsWith("maintain 3,000 ft")); }, 25);
            lock (atcSaid) Assert.EndsWith("maintain 7,000 ft", atcSaid.First().DisplayPhrase);
            Assert.Equal(3000, ATCMgr.AssignedAltitude);
            Assert.Single(DataMgr.FltStateMgr.FiredDynamicFlightTriggers);
        }
    }
}
