using System;
using System.Linq;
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
    /// The IFR arrival: en route near the destination the pilot's arrival call to approach sets up the plan's
    /// approach, and at the approach start point the approach is cleared (or, far from its IF, vectored), through the
    /// flight-state manager's triggers.
    /// </summary>
    [Collection("Data")]
    public class AtcArrivalTests : AtcTestBase
    {
        private const double Lat = 38.0, Lon = -104.0;
        private static bool airportAdded;
        private static readonly NavFix intermediateFix = new NavFix { Identifier = "ARVIF", PositionLatitude = Lat, PositionLongitude = Lon - 0.35, CountryCode = "US" };
        private static readonly NavFix northFix = new NavFix { Identifier = "ARVNW", PositionLatitude = Lat + 0.15, PositionLongitude = Lon - 0.25, CountryCode = "US" };

        public AtcArrivalTests(DataFixture data) : base(() => AddAirport(data), OnTheGround(Lat, Lon - 1, 90, 121500), () => P2ASIM.radioStack.IsOperative && Math.Abs(DataMgr.userAcft.Position.Longitude - (Lon - 1)) < 1e-4)
        {
        }

        private static void AddAirport(DataFixture data)
        {
            if (!airportAdded)
            {
                // KARD, then KARV 1 degree east with its approach and tower controllers and an RNAV 09 from the west: IF, FAF, runway, missed-approach fix.
                data.AddApt(3301, "KARD", Lat, Lon - 1);
                long dest = data.AddApt(3302, "KARV", Lat, Lon);
                foreach (bool baseDB in new[] { true, false })
                {
                    data.Add(baseDB, DataFixture.Rwy(dest, "KARV", "27", 270, Lat, Lon + 0.01));
                    long r09 = data.Add(baseDB, DataFixture.Rwy(dest, "KARV", "09", 90, Lat, Lon - 0.01));
                    data.AddRnav09(baseDB, dest, r09, Lat, Lon, "ARVIF", "ARFAF", "ARMAP");
                }
                foreach (var (type, freq) in new[] { (ATCCtlrType.Approach, 126.45), (ATCCtlrType.Tower, 119.45) })
                    data.Add(true, new ATCController { Name = "Karv " + type, type = (long)type, Frequency = freq, Airport_Id = dest, PositionLatitude = Lat, PositionLongitude = Lon });
                data.Add(true, intermediateFix);
                data.Add(true, northFix);
                // KARS, 3 degrees north of KARV: the same RNAV 09 and a STAR ASTR1 ASSTA-ASSTB, its last fix in line with the final.
                long stars = data.AddApt(3303, "KARS", Lat + 3, Lon);
                long s09 = data.Add(false, DataFixture.Rwy(stars, "KARS", "09", 90, Lat + 3, Lon - 0.01));
                data.AddRnav09(false, stars, s09, Lat + 3, Lon, "ASVIF", "ASFAF", "ASMAP");
                long star = data.Add(false, new STARSegment { AirportId = stars, Name = "ASTR1", StarSegmentType = (long)STARSegmentType.CommonRoute });
                foreach (var (id, lat, lon, type) in new[] { ("ASSTA", Lat + 3.3, Lon - 1.0, ARINC424LegType.IF_InitialFix), ("ASSTB", Lat + 3, Lon - 0.6, ARINC424LegType.TF_TrackToFix) })
                    data.Add(false, new TERPLeg { StarId = star, Identifier = id, Latitude = lat, Longitude = lon, type = (long)type });
                DataMgr.LoadAirports();
                DataMgr.LoadATCControllers();
                if (!ComChannelMgr.ComChannels.Any())
                    ComChannelMgr.Init();
                airportAdded = true;
            }
        }

        public override void Dispose()
        {
            DataMgr.FltStateMgr.State = FlightState.Initialized;
            DataMgr.FltStateMgr.LongHandledTriggers.Clear();
            ComChannelMgr.ActiveChannel.ControllerChanging = false;
            base.Dispose();
        }

        /// <summary>Puts the aircraft in the air nm west of KARV (and nm north of its final course), eastbound.</summary>
        private void Fly(double nmWest, int altFt, double nmNorth = 0)
        {
            double lon = Lon - nmWest / (60 * Math.Cos(Lat * Math.PI / 180));
            xplane[Pos + "latitude"] = (float)(Lat + nmNorth / 60);
            xplane[Pos + "longitude"] = (float)lon;
            xplane[Pos + "mag_psi"] = 90;
            xplane[Pos + "groundspeed"] = 120 / 1.94384f;
            xplane[Pos + "elevation"] = xplane[Pos + "y_agl"] = altFt * 0.3048f;
            xplane["sim/flightmodel/failures/onground_any"] = 0;
            Until(() => !DataMgr.userAcft.OnGround && Math.Abs(DataMgr.userAcft.Position.Longitude - lon) < 1e-4);
        }

        [Fact]
        public void NonVectoredApproachAfterAStarIsSentDirectToTheStarsFixInLineWithTheFinal()
        {
            // An IFR plan KARD-KARS on the STAR ASTR1 with the RNAV 09, no approach transition.
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "ARS", CruiseAltitude = 6000, PlanGS = 120, DescentRate = 500 };
            fp.acftProfile = AircraftProfileMgr.CurrentAcftProfile;
            fp.DepartureAirport = DataMgr.GetAirport("KARD");
            fp.DestinationAirport = DataMgr.GetAirport("KARS");
            fp.DestinationAirport.SetIFRArrivalRunway("09");
            Assert.True(fp.Validate(), fp.ValidityMessage);
            var star = fp.DestinationAirport.STARs.First(s => s.Name == "ASTR1");
            star.ActiveRunwayName = "09";
            fp.ArrivalRwy = star.ActiveRunway;
            fp.ActiveSTAR = star;
            fp.ActiveApproach = fp.DestinationAirport.GetApproach("R09", "");
            fp.BuildFullAndDisplayRoutes();
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            DataMgr.fltPlanMgr.FileGPSPlanToATC();
            ATCMgr.AssignedApproach = DataMgr.ATCFltPlan.ActiveApproach;
            DataMgr.FltStateMgr.LongHandledTriggers.Add(ProcType.APPR.ToString());

            // Approach clears the approach with a direct-to ASSTB, the STAR's fix before the runway, in line with the final.
            var ctlr = ComChannelMgr.ActiveChannel.controller;
            var atc = ctlr.ATC;
            ctlr.ATC = new ATCController { Name = "Kars Approach", type = (long)ATCCtlrType.Approach, Frequency = 126.45 };
            try
            {
                var sx = new SpeechExchange();
                ctlr.StartNonVectoredApproach(ref sx);
                Assert.Contains(". Direct ASSTB.", sx.DisplayPhrase);
            }
            finally { ctlr.ATC = atc; }
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void ArrivalCallSetsUpThePlansApproachWhichIsClearedAtItsStartPoint(bool vectors, bool offFinal)
        {
            // An IFR plan KARD-KARV with the RNAV 09: straight in when the route ends at its IF, with vectors when it runs
            // direct or ends at a fix north of the final (then filed on the ramp as the File button does: no approach start).
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "ARV", CruiseAltitude = 6000, PlanGS = 120, DescentRate = 500 };
            fp.acftProfile = AircraftProfileMgr.CurrentAcftProfile;
            fp.DepartureAirport = DataMgr.GetAirport("KARD");
            fp.DestinationAirport = DataMgr.GetAirport("KARV");
            fp.DestinationAirport.SetIFRArrivalRunway("09");
            if (!vectors || offFinal)
                fp.AddWpt(new Wpt(offFinal ? northFix : intermediateFix), AirwayType.Direct);
            Assert.True(fp.Validate(), fp.ValidityMessage);
            fp.ActiveApproach = fp.DestinationAirport.GetApproach("R09", "");
            if (!offFinal)
                Assert.True(fp.SetUpApproach());
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            DataMgr.fltPlanMgr.FileGPSPlanToATC();

            // En route 25 nm west at 6,000 ft on approach's frequency (runway 09 in use there too), the flight state's own
            // checks put the approach in the ATC plan (off the final they only find it vectored); then the pilot's arrival call.
            Fly(25, 6000, offFinal ? 5 : 0);
            Tune(126450, ATCCtlrType.Approach);
            ATCMgr.AssignController(ComChannelMgr.ActiveChannel.ATC);
            ComChannelMgr.ActiveChannel.ATC.Airport.SetIFRArrivalRunway("09");
            ATCMgr.AssignedAltitude = 6000;
            DataMgr.FltStateMgr.State = FlightState.EnRouteIFR;
            Func<bool> hasStart = () => DataMgr.ATCFltPlan.ApproachStartPosition != null && !DataMgr.ATCFltPlan.ApproachStartPosition.IsEmpty;
            Until(offFinal ? () => DataMgr.ATCFltPlan.isVectoredApproach : hasStart);
            string cs = CallSignMgr.SpokenCallSign;
            Call(vectors ? cs + " request RNAV runway zero nine" : "Karv Approach, " + cs + ", with you");
            Assert.Equal(vectors ? FlightState.IFRVectoredArrival : FlightState.APPRDescent, DataMgr.FltStateMgr.State);
            Assert.Equal("RNAV Rwy RW09", ATCMgr.AssignedApproach?.Name);
            Assert.Equal("RNAV Rwy RW09", DataMgr.ATCFltPlan.ActiveApproach.Name);

            // The plan keeps the approach start the call set up (the approach radius reached, it is no longer rebuilt).
            Until(() => DataMgr.FltStateMgr.LongHandledTriggers.Contains("ReachedApproachRadius") && hasStart());

            // Past the approach start point, on the leg after it: approach clears the approach (with vectors, as the IF
            // is less than a minute ahead) and hands over to the tower; off the final, far from the IF, it vectors.
            void FlyLegAfter(Func<Wpt, bool> wpt, int back, string said)
            {
                var route = DataMgr.ATCFltPlan.DisplayRoute;
                int i = route.FindIndex(w => wpt(w)) - back;
                double lat = (route[i].Position.Latitude + route[i + 1].Position.Latitude) / 2, lon = (route[i].Position.Longitude + route[i + 1].Position.Longitude) / 2;
                Fly((Lon - lon) * 60 * Math.Cos(Lat * Math.PI / 180), ATCMgr.AssignedAltitude, (lat - Lat) * 60);
                Until(() => { lock (atcSaid) return atcSaid.Any(x => x.DisplayPhrase.Contains(said)); }, 10);
            }
            lock (atcSaid) atcSaid.Clear();
            FlyLegAfter(w => w.Identifier == "APPRSTART", 0, offFinal ? "Expect vectors for RNAV approach runway 09" : "Cleared for RNAV approach runway 09");
            Assert.Equal(offFinal ? FlightState.IFRVectoredArrival : FlightState.ClearedForApproach, DataMgr.FltStateMgr.State);

            // Vectored on, on the last vector leg (the one joining the approach's legs at its IF) approach clears the
            // approach and hands over to the tower; the vector start was said once (after a few seconds more on its leg).
            if (offFinal)
            {
                System.Threading.Thread.Sleep(2500);
                FlyLegAfter(w => w.Matches(ATCMgr.AssignedApproach.IF), 2, "until established. Contact Karv.Tower on 119.450");
                Assert.Equal(FlightState.ClearedForApproach, DataMgr.FltStateMgr.State);
                lock (atcSaid) Assert.Single(atcSaid, x => x.DisplayPhrase.Contains("Expect vectors"));
            }
        }
    }
}
