/*
 * Drives the program's ATC through the simulated X-Plane and checks what the controllers say and
 * what they assign. Each test starts with the aircraft on the KATC ramp with COM1 on ground, as
 * the base constructor sets it up and waits for. The test then either types pilot calls through
 * Call and Tune, or calls the ATC, weather, call-sign and phrase helpers directly. The airports,
 * controllers and channels are added once and shared by every test. ATCMgr, DataMgr and
 * AppSettings are static, so several tests save or reset what they change, in finally blocks or by
 * clearing state first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using Xunit;

// The ATC jobs share the static simulator connection, channels and data with the other tests, so the
// test assembly runs one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelmeDor.Tests
{
    /// <summary>The ATC jobs: an airport with its controllers, the aircraft on its ramp in the X-Plane stand-in, COM1 on ground.</summary>
    [Collection("Data")]
    public class AtcTests : AtcTestBase
    {
        /// <summary>
        /// The ramp is 0.005° of latitude north of the airport's point, which lies midway between
        /// the runways the base class places at Lon - 0.01 and Lon + 0.01.
        /// </summary>
        private const double Lat = 40.0, Lon = -100.0, RampLat = 40.005;
        /// <summary>
        /// Static because xUnit builds a new instance for each test, while the rows and loaded data
        /// persist for the whole run.
        /// </summary>
        private static bool airportAdded;

        /// <summary>
        /// Heading 270 and COM1 at 121900, the value for ground's 121.900. The ready check waits
        /// until the program has read these datarefs: radio on, frequency shown as "121.900", on
        /// the ground, and latitude within 1e-4° of RampLat.
        /// </summary>
        public AtcTests(DataFixture data) : base(() => AddAirport(data), OnTheGround(RampLat, Lon, 270, 121900), () => P2ASIM.radioStack.IsOperative && P2ASIM.radioStack.ActiveComFreqStr == "121.900" && DataMgr.userAcft.OnGround && Math.Abs(DataMgr.userAcft.Position.Latitude - RampLat) < 1e-4)
        {
            // KATD is 1° north and KATU 3° south, so the ramp only 0.005° off KATC must resolve to
            // it.
            Assert.Equal("KATC", DataMgr.userAcft.NearestAirport?.IcaoCode);
        }

        /// <summary>
        /// Adds the KATC, KATD and KATU rows, then loads them into the program.
        /// </summary>
        private static void AddAirport(DataFixture data)
        {
            // The flag is set only after every step has run. If an assertion or exception stops
            // this block, the next test's constructor tries again.
            if (!airportAdded)
            {
                // Ground 121.9 matches the COM1 tuning. Departure 124.5 and Tower 118.3 are the
                // frequencies the clearance and hand-off replies must name.
                AddAirportWithControllers(data, 3001, "KATC", Lat, Lon, "RW", (ATCCtlrType.Ground, 121.9), (ATCCtlrType.Tower, 118.3), (ATCCtlrType.ClearanceDelivery, 120.55), (ATCCtlrType.Departure, 124.5), (ATCCtlrType.ATIS, 127.25));
                // KATD is a bare airport with no runways or controllers. It serves as the IFR
                // destination and as the airport with no weather.
                data.AddApt(3002, "KATD", Lat + 1, Lon);
                // KATU has only CTAF and UNICOM, for the test that reassigns its CTAF.
                AddAirportWithControllers(data, 3003, "KATU", Lat - 3, Lon, "RW", (ATCCtlrType.CTAF, 122.8), (ATCCtlrType.UNICOM, 122.95));
                // Loading follows all the adds, and the channels are initialised after the
                // controllers are loaded.
                DataMgr.LoadAirports();
                DataMgr.LoadATCControllers();
                ComChannelMgr.Init();
                airportAdded = true;
            }
        }

        /// <summary>Files an IFR plan from KATC to KATD as the program's File button does.</summary>
        private static void FileIfrPlan()
        {
            // Validate must pass, or the assertion reports the plan's ValidityMessage.
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "ATC", CruiseAltitude = 6000, PlanGS = 120, DescentRate = 500 };
            fp.DepartureAirport = DataMgr.GetAirport("KATC");
            fp.DestinationAirport = DataMgr.GetAirport("KATD");
            Assert.True(fp.Validate(), fp.ValidityMessage);
            // The GPS plan is set, then handed to the ATC plan, then filed, in that order.
            DataMgr.fltPlanMgr.SetGPSFltPlan(fp);
            DataMgr.fltPlanMgr.FileGPSPlanToATC();
            DataMgr.ATCFltPlan.FileFltPlan();
        }

        [Fact]
        public void TypedCallsReachTheTunedController()
        {
            string cs = CallSignMgr.SpokenCallSign;
            // A check-in on ground's frequency gets a reply that starts with the call sign and
            // holds "Roger".
            string checkIn = Call("Katc Ground, " + cs + ", with you");
            Assert.StartsWith(cs, checkIn);
            Assert.Contains("Roger", checkIn);
            Assert.Contains("Taxi to runway", Call(cs + " request taxi"));
            // A call without a call sign is taken as the user's own.
            Assert.StartsWith(cs + ", Taxi to runway", Call("request taxi"));
        }

        [Fact]
        public void WithTheUtteranceLogOnARecognisedCallIsAppendedToIt()
        {
            // A new temp file for each run, so no earlier entry can break the Assert.Single below.
            AppSettings.UtterenceLogFileName = Path.Combine(Path.GetTempPath(), "p2a-" + Guid.NewGuid().ToString("N") + ".audiolog");
            AppSettings.EnableUtteranceLog = true;
            Call(CallSignMgr.SpokenCallSign + " request taxi");
            // Logging is switched off before the check, so later tests append nothing more to this
            // file.
            AppSettings.EnableUtteranceLog = false;
            // Exactly one utterance is logged. EndsWith is used because the logged text starts
            // with the call sign.
            Assert.EndsWith("request taxi", Assert.Single(P2ADataLinq.Speech.Recognition.UtteranceMgr.GetUtterancesJson(AppSettings.UtterenceLogFileName)).Text);
        }

        [Fact]
        public void ClearanceIsRefusedUntilAPlanIsFiledThenReadOut()
        {
            string cs = CallSignMgr.SpokenCallSign;
            // A fresh, unfiled ATC plan, so a plan filed by another test cannot answer the first
            // request.
            DataMgr.CreateNewATCFltPlan();
            Assert.Contains("no flight plan on file", Call(cs + " request IFR clearance"));

            FileIfrPlan();

            string clearance = Call(cs + " request IFR clearance");
            string spoken;
            // InitialPhrase holds the wording as spoken, while Call returns DisplayPhrase, the
            // text shown; both are checked.
            lock (atcSaid) spoken = atcSaid.Last().InitialPhrase;
            // The read-out as the phraseology resources word it: destination, route, runway, climb, departure frequency, code.
            Assert.Contains("cleared to KATD", clearance);
            Assert.Contains("as filed", clearance);
            Assert.Contains("expect departure runway " + ATCMgr.AssignedDepartureRunway.Name + ".", clearance);
            Assert.Contains("maintain " + Helper.CreateAltitudeString(ATCMgr.AssignedAltitude, 0, true), clearance);
            Assert.Contains("Departure 124.500", clearance);
            Assert.EndsWith(ATCMgr.AssignedSquawkCode + ". ", clearance);
            // The destination is spelled phonetically in the spoken form: KATD becomes kilo alpha
            // tango delta.
            Assert.Contains("cleared to kilo alpha tango delta", spoken, StringComparison.OrdinalIgnoreCase);
            Assert.Contains("maintain " + SpeechGenerator.GenerateAltitudePhonetic(ATCMgr.AssignedAltitude, 0, limitRA: false) + " ", spoken);
            // Departure's 124.5 spoken digit by digit.
            Assert.Contains("one two four point five", spoken);
            Assert.EndsWith(ATCMgr.SpokenAssignedSquawkCode + ". ", spoken);
            // Reading out the clearance moves the plan to Delivered and the flight state to
            // FlightPlanDelivered.
            Assert.Equal(FltPlanState.Delivered, DataMgr.ATCFltPlan.State);
            Assert.Equal(FlightState.FlightPlanDelivered, DataMgr.FltStateMgr.State);
        }

        [Fact]
        public void AtTheRunwayGroundHandsOverToTowerAndTheCopilotRetunes()
        {
            // The copilot may retune COM1, so ground's hand-off changes the frequency without the
            // test writing it.
            AppSettings.CopilotChangesFreq = true;
            string cs = CallSignMgr.SpokenCallSign;
            Call(cs + " request taxi");
            // Cleared after the taxi reply, so only what is said at the runway is counted below.
            lock (atcSaid) atcSaid.Clear();
            var takeoff = ATCMgr.AssignedRunway.TakeoffPosition;
            // Placing the aircraft at the assigned runway's takeoff position is enough to make
            // ground hand over; no call is typed.
            xplane["sim/flightmodel/position/latitude"] = (float)takeoff.Latitude;
            xplane["sim/flightmodel/position/longitude"] = (float)takeoff.Longitude;
            Until(() => { lock (atcSaid) return atcSaid.Count > 0; });
            lock (atcSaid) Assert.Contains("Tower on 118.300", atcSaid.Last().DisplayPhrase);
            Assert.Equal(ATCCtlrType.Tower, ATCMgr.AssignedController._Type);
            // Waits for COM1 to read 118300, the value for tower's 118.300, and for the channel to
            // answer as tower.
            Until(() => xplane[Radio + "com1_frequency_hz_833"] == 118300 && ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Tower);
            // Once the hand-off completes, the takeoff request is answered by tower.
            Assert.Contains("cleared for takeoff runway", Call(cs + " request takeoff"));
        }

        [Fact]
        public void AskedAgainForTheCtafItsUnicomDoesNotTakeItsPlace()
        {
            // Saved and restored in finally, because the assigned controller is static and shared
            // with later tests.
            var before = ATCMgr.AssignedController;
            try
            {
                // KATU has both CTAF and UNICOM, and this first request assigns its CTAF.
                Assert.True(ATCMgr.AssignCTAFController(DataMgr.GetAirport("KATU")));
                var ctaf = ATCMgr.AssignedController;
                Assert.Equal(ATCCtlrType.CTAF, ctaf._Type);
                // Asked again for the airport of the CTAF already assigned, nothing changes.
                Assert.False(ATCMgr.AssignCTAFController(ctaf.Airport));
                Assert.Same(ctaf, ATCMgr.AssignedController);
            }
            finally { ATCMgr.AssignedController = before; }
        }

        [Fact]
        public void AtisReadsTheGivenMetar()
        {
            // The METAR gives wind 240 at 12 knots gusting 20 and altimeter 30.01.
            UseOpusWeather("KATC 131750Z 24012G20KT 10SM FEW040 18/09 A3001;");
            // US units, as the expected wording assumes.
            AppSettings.UnitsOfMeasure = InternationalUnitValue.US;

            string atis = ComChannelMgr.ActiveChannel.atisController.GetATIS(DataMgr.GetAirport("KATC"));

            // The gust of 20 is read in words, and the A3001 altimeter digit by digit.
            Assert.Contains("with gusts to twenty knots", atis);
            Assert.Contains("altimeter", atis);
            Assert.Contains("three zero zero one", atis);
            // An airport built outside the database, at 0,0, gets "UNKNOWN".
            Assert.Equal("UNKNOWN", ComChannelMgr.ActiveChannel.atisController.GetATIS(DataFixture.Apt("KXXX", 0, 0)));
            // A temperature below freezing is read, not said to be missing.
            UseOpusWeather("KATC 131750Z 24012KT 10SM FEW040 M03/M08 A3001;");
            Assert.Contains("Temperature -3 degrees centigrade, dew point -8.", SpeechGenerator.DisplayWeather(DataMgr.GetAirport("KATC")));
            Assert.DoesNotContain("not reported", SpeechGenerator.SpokenWeatherReadback(DataMgr.GetAirport("KATC")));
        }

        [Fact]
        public void WeatherFromTheSourceChoosesTheRunwayAndIsReadInWords()
        {
            // The folder starts without a METAR file; each pass of the loop writes one.
            string folder = UseOpusWeather();
            AppSettings.UnitsOfMeasure = InternationalUnitValue.US;
            var apt = DataMgr.GetAirport("KATC");
            var ctlr = ComChannelMgr.ActiveChannel.controller;
            string cs = CallSignMgr.SpokenCallSign;
            DataMgr.CreateNewATCFltPlan();
            // IFR and VFR plans take their departure runway each by its own rule; both follow the wind,
            // also from the ramp nearer the other runway's threshold.
            xplane["sim/flightmodel/position/longitude"] = (float)(Lon + 0.005);
            // The ramp is now 0.005° east, nearer the runway placed at Lon + 0.01.
            Until(() => DataMgr.userAcft.Position.Longitude > Lon + 0.004);
            // Each case gives: METAR wind and altimeter, expected runway and its spoken name, wind
            // as the ATIS spells it, and plan type. Wind 090 gusting 27 must give RW09 for IFR,
            // even with the aircraft nearer the other runway. Wind 270 must give RW27 for VFR.
            foreach (var (wind, altimeter, runway, spokenRunway, spokenWind, type) in new[] { ("09016G27", "2987", "RW09", "zero nine", "zee ro niner zee ro", FltPlanType.IFR), ("27012", "3012", "RW27", "two seven", "too sev en zee ro", FltPlanType.VFR) })
            {
                DataMgr.ATCFltPlan.Type = type;
                File.WriteAllText(Path.Combine(folder, "OpusAltimeter.txt"), $"KATC 211452Z {wind}KT 7SM -SHRA BKN028 OVC070 09/04 A{altimeter};");
                // As on (re)connecting: the ATC state cleared (nothing assigned yet), the nearest airport's weather fetched.
                ATCMgr.Clear();
                // Waits for the fetch, so the taxi request and ATIS use this pass's METAR.
                DataMgr.WxMgr.GetWeatherAsync(apt.IcaoCode).Wait();

                Assert.Contains("Taxi to runway", Call(cs + " request taxi"));
                Assert.Equal(runway, ATCMgr.AssignedRunway.Name);
                string atis = ComChannelMgr.ActiveChannel.atisController.GetATIS(apt);
                Assert.Contains("Arriving runways " + spokenRunway + ",", atis);
                // The BKN028 ceiling read as two thousand eight hundred.
                Assert.Contains("two thousand eight hundred", atis);
                Assert.Contains(" winds at " + spokenWind + " degrees ", atis);
                // Every opening speak tag of the ATIS has its closing tag.
                Assert.Equal(Regex.Matches(atis, "<speak>").Count, Regex.Matches(atis, "</speak>").Count);

                var exch = new SpeechExchange(ctlr.ATC, SpeechExchangeType.None, DataMgr.userAcft.CallSign, "", "");
                // The "current_altimeter" information reply, asked of the active controller
                // directly.
                ctlr.GetInformationResponse(ref exch, ctlr.ATC, "current_altimeter", "");
                // Insert(2, ".") turns "2987" into "29.87" and "3012" into "30.12".
                Assert.Contains("Altimeter " + altimeter.Insert(2, "."), exch.DisplayPhrase);
            }
            // The runway suffix R is said as "right".
            Assert.Equal("one three right", SpeechGenerator.SpokenRunwayFromRunwayName("RW13R"));
        }

        [Fact]
        public void MetarOfAnAirportWithNoWeatherIsSaidUnavailable()
        {
            var ctlr = ComChannelMgr.ActiveChannel.controller;
            var exch = new SpeechExchange(ctlr.ATC, SpeechExchangeType.None, DataMgr.userAcft.CallSign, "", "");
            // The METAR request for KATD is answered in words; the text is matched as the program
            // writes it.
            ctlr.GetInformationResponse(ref exch, ctlr.ATC, "METAR", "KATD");
            Assert.Contains("Weather is not avilable", exch.DisplayPhrase);
        }

        [Fact]
        public void HandOffAndAltitudeReplyReadAsAControllerSaysThem()
        {
            // The copilot must not retune here, so the frequency changes only when the test writes
            // the dataref.
            AppSettings.CopilotChangesFreq = false;
            string cs = CallSignMgr.SpokenCallSign;
            Assert.Equal("Katc Field Airport", SpeechGenerator.SpokenAirportName(DataMgr.GetAirport("KATC")));
            // Departure assigns the altitude asked for the direction of flight (northbound: odd thousands), said once.
            FileIfrPlan();
            // 124500 is Departure's 124.5.
            xplane[Radio + "com1_frequency_hz_833"] = 124500;
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.Departure);
            string reply = Call(cs + " request altitude eight thousand");
            string spoken;
            lock (atcSaid) spoken = atcSaid.Last().InitialPhrase;
            // The same altitude is shown as "9,000 ft" and spoken as "nine thousand".
            Assert.EndsWith(" and maintain 9,000 ft", reply);
            Assert.EndsWith(" and maintain nine thousand", spoken);
            // "maintain" appears once in the shown reply.
            Assert.Single(Regex.Matches(reply, "maintain"));
            Assert.DoesNotContain("and and", spoken);

            // Clearance delivery hands over to ground by its name, the greeting in words.
            xplane[Radio + "com1_frequency_hz_833"] = 120550;
            // 120550 selects clearance delivery at 120.55.
            Until(() => ComChannelMgr.ActiveChannel.ATC?._Type == ATCCtlrType.ClearanceDelivery);
            string handOff = Call("Katc Clearance Delivery, " + cs + ", with you");
            Assert.Contains("Contact Katc.Ground on 121.900", handOff);
            // The reply text holds no sound file names.
            Assert.DoesNotContain(".wav", handOff);
        }

        [Fact]
        public void TwentyFiveKilohertzChannelsAreToldFromTheOthers()
        {
            var ground = ComChannelMgr.ActiveChannel.ATC;
            // Every accepted value ends in a multiple of 25 kHz (.900, .300, .550, .250, .475),
            // and every rejected one does not (.455, .505, .490, .310).
            Assert.All(new[] { "121.900", "118.300", "120.550", "127.250", "120.475" }, f => Assert.True(ground.isValidGA25kHzFrequency(f), f));
            Assert.All(new[] { "120.455", "121.505", "120.490", "118.310" }, f => Assert.False(ground.isValidGA25kHzFrequency(f), f));
        }

        [Fact]
        public void SquawkIsAssignedSetByTheCopilotAndIdentRequested()
        {
            AppSettings.CopilotChangesXPDR = true;
            AppSettings.EnableXPDRIdent = true;
            string code = ATCMgr.SetAssignedSquawkCode(true);
            // Four octal digits, not ending in two zeros. 4521 and 4510 match; 1200 fails both
            // alternatives.
            Assert.Matches("^[0-7]{3}[1-7]$|^[0-7]{2}[1-7][0-7]$", code);
            // The copilot sets the transponder; the wait ends once the radio stack reads the
            // assigned code back from the sim.
            Helper.CheckCopilotChangeXPDR();
            Until(() => P2ASIM.radioStack.XPDRCodeStr == code);
            lock (atcSaid) atcSaid.Clear();

            // The ident request returns true and is heard as the controller's "SQUAWK IDENT."
            // call.
            Assert.True(ComChannelMgr.ActiveChannel.controller.CallCheckIdent());
            Until(() => { lock (atcSaid) return atcSaid.Count > 0; });
            lock (atcSaid) Assert.Equal(CallSignMgr.SpokenCallSign + " SQUAWK IDENT.", atcSaid.Last().DisplayPhrase);
        }

        [Fact]
        public void CallSignIsFoundTrimmedAndReplaced()
        {
            string cs = CallSignMgr.SpokenCallSign;
            // A phrase that starts with the spoken call sign gives 1.
            Assert.Equal(1, CallSignMgr.ContainsCallSign(cs + " request taxi"));
            // The call sign and the comma after it are removed.
            Assert.Equal("request taxi", CallSignMgr.TrimCallSign(cs + ", request taxi", ""));
            // The spoken call sign is replaced by the text given.
            Assert.Equal("roger N123AB", CallSignMgr.ReplaceCallSign("roger " + cs, "N123AB"));
            // The own call sign is valid in upper case; another call sign is not.
            Assert.True(CallSignMgr.CallSignIsValid(cs.ToUpper()));
            Assert.False(CallSignMgr.CallSignIsValid("United one two"));
            // Run on a task with a 5-second wait, so a decode that hangs fails the test instead of
            // blocking it.
            var decoding = System.Threading.Tasks.Task.Run(() => SpeechHelper.DecodePhrase(new PhraseOption { Phrase = "request [Foo] {Bar}" }));   // an unknown variable stays as it is
            Assert.True(decoding.Wait(5000));
            // The decoded phrase keeps its unknown variables and has the call sign added after a
            // comma.
            Assert.Equal("request [Foo] {Bar}," + cs, decoding.Result.Phrase);
            Assert.Equal("REACH 01", CallSignMgr.InitCallSign(CallSignType.Military, "REACH", "01"));   // the number once, after the code
        }

        [Fact]
        public void PhraseVariableOptionsOfATitleThePhraseLacksAreEmpty()
        {
            // No variable of the phrase is the one asked for, and none starting with VAL has a selected value.
            Assert.Empty(SpeechHelper.GetPilotPhraseVariableOptions("VAL1 > GATE <", new PhraseOption { Phrase = "request <Foo>", phraseVariables = { new PhraseVariable("<Foo>") } }));
            // The phrase's only variable asks for a runway, but the gate options were asked for.
            Assert.Empty(SpeechHelper.GetPilotPhraseVariableOptions("VAL1 > GATE <", new PhraseOption { Phrase = "request VAL1 > RUNWAY <", phraseVariables = { new PhraseVariable("VAL1 > RUNWAY <") } }));
        }

        [Fact]
        public void AirportOptionWithoutAPlannedDestinationIsTheNearestAirport()
        {
            // Neither the ATC plan nor the GPS plan has a destination airport.
            DataMgr.CreateNewATCFltPlan();
            // Both plans are new, so neither has a destination airport.
            DataMgr.CreateNewGPSFltPlan();
            var apt = new PhraseVariable("VAL1 > AIRPORT <");
            // Exactly one option, the nearest airport KATC.
            Assert.Equal("KATC", Assert.Single(SpeechHelper.GetPilotPhraseVariableOptions("VAL1 > AIRPORT <", new PhraseOption { Phrase = "request VAL1 > AIRPORT <", phraseVariables = { apt } })).DisplayValue);
        }

        [Fact]
        public void AltitudeInDescentOnAnApproachWithoutAltitudeConstraintsIsTheCurrentOne()
        {
            // In descent at 3,000 ft with nothing assigned, the altitude offered is the current one.
            xplane[Pos + "elevation"] = 3000 * 0.3048f;
            // Waits until the program reads the new altitude.
            Until(() => DataMgr.userAcft.AltMSL > 2900);
            ATCMgr.Clear();   // no altitude assigned
            // The approach's only fix has no altitude constraint.
            var airport = DataMgr.GetAirport("KATC");
            // An RNAV approach whose only waypoint sits at the airport, with no altitude
            // constraint.
            ATCMgr.AssignedApproach = new Approach(airport) { Type = ApproachType.RNAV, NamedWpts = new List<Wpt> { new Wpt("ATCIF", airport.Position) } };
            // Puts the flight in the descent phase that this rule applies to.
            DataMgr.FltStateMgr.State = FlightState.TODDescent;
            try
            {
                var alt = new PhraseVariable("VAL1 > ALT <");
                var options = SpeechHelper.GetPilotPhraseVariableOptions("VAL1 > ALT <", new PhraseOption { Phrase = "request VAL1 > ALT <", phraseVariables = { alt }, resolvedPhraseVariables = { alt } });
                // Getting the options also assigns the current altitude, 3000 here, after the
                // Clear above.
                Assert.Equal(3000, ATCMgr.AssignedAltitude);
                Assert.Equal(SpeechGenerator.AltitudeSpoken(ATCMgr.AssignedAltitude), Assert.Single(options).Value);
            }
            finally
            {
                // The state, ATC assignments and altitude are reset whatever the result, since
                // later tests start from the ramp.
                DataMgr.FltStateMgr.State = FlightState.Initialized;
                ATCMgr.Clear();
                xplane[Pos + "elevation"] = 0;
            }
        }

        [Fact]
        public void ChatterPlaysTheFilesOfTheAirportsRegion()
        {
            // The program builds chatter paths with '\' separators; on this host each such path is one folder name.
            string root = Path.Combine(Path.GetTempPath(), "chatter-" + Guid.NewGuid().ToString("N"));
            // Every chatter folder below is created beneath this unique temp root.
            Directory.CreateDirectory(root);
            Directory.CreateDirectory(root + "\\");
            foreach (var region in new[] { "AmericaEast", "Australia" })
            {
                // Each region gets a GND folder holding one empty .wav named after the region.
                Directory.CreateDirectory(root + "\\" + region);
                Directory.CreateDirectory(root + "\\" + region + "\\GND");
                File.WriteAllBytes(Path.Combine(root + "\\" + region + "\\GND", region + ".wav"), new byte[0]);
            }
            AppSettings.ChatterFolderName = root;
            AppSettings.ChatterEnabled = true;
            var chatter = ComChannelMgr.ActiveChannel.chatterMgr;
            try
            {
                chatter.StartChatter();
                // Only the America East file is chosen for KATC at 40°N, 100°W; the Australia file
                // is not.
                Assert.Equal(new[] { "AmericaEast.wav" }, chatter.ActiveChatterFileNames.Select(Path.GetFileName));
            }
            finally
            {
                // Chatter is disabled and stopped whatever the result, so it does not play on into
                // later tests.
                AppSettings.ChatterEnabled = false;
                chatter.StopChatter();
            }
        }
    }
}
