/*
 * Builds controller replies to three pilot calls: a PIRE request about Class B airspace, an
 * initiated position report, and an arrival report. Each handler reads the recognized speech
 * interaction and picks a branch from the current controller's type, the flight plans and the
 * flight state. It then appends text to the shared exchange passed by reference, keeping the
 * spoken and displayed phrases in step. The PIRE path keeps pkgBravoAirport, departureAirport and
 * pkgClearedStraightInOutBravo in fields, so ClearedDeparture can finish the clearance in the same
 * call or a later one and then clear all three.
 */
using NLog;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Speech;
using System;
using System.Linq;

namespace P2ADataLinq
{
  public partial class Controller : NotifyPropertyChangedBase
  {
    /// <summary>
    /// Handles a PIRE request to a radar or tower controller.
    /// </summary>
    /// <param name="interaction">The interaction.</param>
    /// <param name="exchange">The exchange.</param>
    private void TransmitPIREResponse(SpeechInteraction interaction, ref SpeechExchange exchange)
    {
      logger.Info(Strings.L80453_ReceivedPIRE);

      if (ATC != null)
      {
        // Only radar-type controllers (center, radar, TCA, approach, departure) and tower-type
        // controllers handle the request. Any other type, or no controller, leaves the exchange
        // unchanged.
        if (new ATCCtlrType[] {
            ATCCtlrType.Center,
            ATCCtlrType.RadarControl,
            ATCCtlrType.RadarDirector,
            ATCCtlrType.TerminalControlArea,
            ATCCtlrType.Approach,
            ATCCtlrType.Departure,
            ATCCtlrType.App_Dep,
            ATCCtlrType.Tower,
            ATCCtlrType.Info_Twr,
            ATCCtlrType.Twr_Apr,
            ATCCtlrType.Twr_Dep,
            ATCCtlrType.Twr_Uni
          }.Contains(ATC._Type))
        {
          var airportCode = interaction.GetSubjectValue(Strings.L80506_AirportCode);
          var pos = interaction.GetSubjectValue(Strings.L80531_TrafficPosition);
          string icaoCode = string.Empty;
          // Looks for a Class B airport near the user aircraft within a search radius of 45. The
          // result overwrites any airport stored by an earlier call.
          pkgBravoAirport = DataMgr.GetNearbyBravoAirspaceAirport(DataMgr.userAcft.Position, 45);

          if (ATC.IsEquivalentType(ATCCtlrType.Approach))
          {
            // An approach controller uses its own airport when no nearby Class B airport was
            // found, and also whenever its own airport is Class B. Because of the OR, the check
            // below can only fail in the first case. For example, no nearby Class B airport plus
            // an approach controller at a non-Class B field yields the L80556 reply.
            if (pkgBravoAirport == null || ATC.Airport.AirspaceType == AirspaceType.Class_B)
            {
              pkgBravoAirport = ATC.Airport;

              if (pkgBravoAirport.AirspaceType != AirspaceType.Class_B)
              {
                exchange.InitialPhrase += Strings.L80556_NotAtrrBravo;
                exchange.DisplayPhrase += Strings.L80556_NotAtrrBravo;
                return;
              }
            }
          }

          // A non-approach controller with no Class B airport nearby gets the same reply.
          if (pkgBravoAirport == null)
          {
            exchange.InitialPhrase += Strings.L80556_NotAtrrBravo;
            exchange.DisplayPhrase += Strings.L80556_NotAtrrBravo;
            return;
          }

          // A spoken airport code is resolved twice: first to an airport to read its ICAO code,
          // then looked up again by that code. An unknown code leaves departureAirport as it was.
          if (!string.IsNullOrEmpty(airportCode))
          {
            var ap = DataMgr.GetAirport(airportCode);

            if (ap != null)
            {
              icaoCode = ap.IcaoCode;
              departureAirport = DataMgr.GetAirport(icaoCode);
            }
          }

          // The fallback order is the ATC flight plan destination, then the GPS flight plan
          // destination, then the controller's airport, then the Class B airport itself.
          // pkgBravoAirport is non-null here, so departureAirport is always set after this block.
          if (departureAirport == null)
          {
            if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DestinationAirport != null)
              departureAirport = DataMgr.ATCFltPlan.DestinationAirport;
            else if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DestinationAirport != null)
              departureAirport = DataMgr.GPSFltPlan.DestinationAirport;
            else if (ATC.Airport != null)
              departureAirport = ATC.Airport;
            else
              departureAirport = pkgBravoAirport;
          }

          // Only an approach controller whose airport is the Class B airport issues the clearance.
          // Any other controller hands the aircraft to that airport's approach controller, or
          // failing that its tower, and stops. If neither can be assigned, nothing more is added.
          if (!ATC.IsEquivalentType(ATCCtlrType.Approach) || ATC.Airport.IcaoCode != pkgBravoAirport.IcaoCode)
          {
            if (ATCMgr.AssignApproachController(pkgBravoAirport))
            {
              TransmitFacilityTransferResponse(ATCMgr.AssignedController, ref exchange, false, true);
            }
            else if (ATCMgr.AssignTowerController(pkgBravoAirport))
            {
              TransmitFacilityTransferResponse(ATCMgr.AssignedController, ref exchange, false, true);
            }

            return;
          }

          if (departureAirport != null)
          {
            // Marks the clearance as pending; ClearedDeparture returns at once without this flag.
            pkgClearedStraightInOutBravo = true;

            // A VFR squawk or no radar contact means a code is assigned first. The pending flag
            // and both airports stay set, so ClearedDeparture's guard still passes on a later
            // call.
            if (ATCMgr.AssignedSquawkCode == AppSettings.VFRSquawkCode || !DataMgr.userAcft.RadarContact)
            {
              AssignTransponderCode(ref exchange, true, true);
              return;
            }

            ClearedDeparture(ref exchange, false);
          }
        }
      }
    }
    /// <summary>
    /// Clears the departure.
    /// </summary>
    /// <param name="e">e.</param>
    /// <param name="transmit">if set to <c>true</c> [transmit].</param>
    private void ClearedDeparture(ref SpeechExchange e, bool transmit = false)
    {
      if (pkgBravoAirport == null || !pkgClearedStraightInOutBravo)
        return;

      var icaoName = pkgBravoAirport.SpokenName;
      // These helpers run before the clearance wording is appended, so anything they add to the
      // exchange comes first.
      bool frequencyHandled = AddDepartureFrequency(ref e, pkgBravoAirport);

      AddBravoAltitudeInstructions(ref e, true, pkgBravoAirport, false, true);

      e.InitialPhrase += Strings.L80613_IfdepartureTurn;
      e.DisplayPhrase += Strings.L80613_IfdepartureTurn;
      // The response phrases are assigned rather than appended, so earlier readback text in the
      // exchange is replaced, while the controller phrases keep their earlier content.
      e.ResponsePhrase = Strings.L80650_NPCIfDpt;
      e.DisplayResponsePhrase = Strings.L80650_NPCIfDpt;

      // The wording appended to all four phrases depends on whether the stored airport's airspace
      // is Class B.
      if (pkgBravoAirport.AirspaceType == AirspaceType.Class_B)
      {
        e.InitialPhrase += Strings.L80685_IfClassB;
        e.DisplayPhrase += Strings.L80685_IfClassB;
        e.ResponsePhrase += Strings.L80685_IfClassB;
        e.DisplayResponsePhrase += Strings.L80685_IfClassB;
      }
      else
      {
        e.InitialPhrase += Strings.L80710_IfAiclightClassBravo;
        e.DisplayPhrase += Strings.L80710_IfAiclightClassBravo;
        e.ResponsePhrase += Strings.L80710_IfAiclightClassBravo;
        e.DisplayResponsePhrase += Strings.L80710_IfAiclightClassBravo;
      }

      // Each of the four phrases ends with the departing airport's spoken name, or just a period
      // when there is none.
      e.InitialPhrase += departureAirport == null ? "." : Strings.L80731_Departing + departureAirport.SpokenName + ".";
      e.DisplayPhrase += departureAirport == null ? "." : Strings.L80731_Departing + departureAirport.SpokenName + ".";
      e.ResponsePhrase += departureAirport == null ? "." : Strings.L80731_Departing + departureAirport.SpokenName + ".";
      e.DisplayResponsePhrase += departureAirport == null ? "." : Strings.L80731_Departing + departureAirport.SpokenName + ".";

      // The target altitude is based on the direction of flight: the bearing to departureAirport
      // when it is known, otherwise the magnetic heading. The cast truncates the bearing, so 179.9
      // becomes 179.
      int hdg = DataMgr.userAcft.MagHeading;

      if (departureAirport != null)
        hdg = (int)DataMgr.userAcft.GetBearingToGeoPoint(departureAirport.Position);

      int tgtAltitude = Helper.CalculateBearingBasedAltitude(DataMgr.userAcft.AltMSL, hdg);

      // Only a changed altitude is assigned, checked and listed as an ATCInfo. An unchanged
      // altitude gets just the climb wording below.
      if (ATCMgr.AssignedAltitude != tgtAltitude)
      {
        ATCMgr.NewAssignedAltitude = tgtAltitude;
        CheckAssignedAltitude(ref e, true);
        e.ATCInfos.Add(new ATCInfo("Altitude", tgtAltitude.ToString(), ATCInfoType.Altitude));
      }

      e.InitialPhrase += Strings.L80751_ClbClrAlt;
      e.DisplayPhrase += Strings.L80751_ClbClrAlt;
      e.ResponsePhrase += Strings.L80751_ClbClrAlt;
      e.DisplayResponsePhrase += Strings.L80751_ClbClrAlt;

      // Resetting all three makes the clearance one-shot: a second call stops at the guard until
      // TransmitPIREResponse sets them again.
      pkgClearedStraightInOutBravo = false;
      pkgBravoAirport = null;
      departureAirport = null;

      // With transmit false, sending is left to the caller; TransmitPIREResponse passes false.
      if (transmit)
        Channel.AddToSpeechExchange(e, false);
    }

    /// <summary>
    /// Handler for aircraft radio call initiates
    /// </summary>
    /// <param name="interaction">The interaction.</param>
    /// <param name="exchange">The exchange.</param>
    private void TransmitInitiatedPositionReport(SpeechInteraction interaction, ref SpeechExchange exchange)
    {
      logger.Info(Strings.L80781_Rcvdinitial);

      // A VFR flight plan with both a departure and a destination ends the handler with only a
      // warning, so the exchange gets no text.
      if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.Type == FlightPlanType.VFR && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DestinationAirport != null)
      {
        logger.Warn(Strings.L80828_NotFly);
        return;
      }

      // A flight-service-type controller reads the report back. The L80958 prefix comes first,
      // then the location after L80456, the distance followed by " miles", and the flight
      // properties, each added only when its subject is present and non-empty. For example,
      // position "12" adds ", 12 miles".
      if (ATC != null && ATCMgr.GetControllerEquivalentTypes(ATCCtlrType.FSS).Contains(ATC._Type))
      {
        var ps = interaction.GetSubject(Strings.L80610_Location);
        var fltProps = interaction.GetSubject(Strings.L80473_Fltproperties);
        var pos = interaction.GetSubject(Strings.L80531_TrafficPosition);

        exchange.InitialPhrase += Strings.L80958_icaoICAO;
        exchange.DisplayPhrase += Strings.L80958_icaoICAO;

        if (ps != null)
        {
          if (!string.IsNullOrEmpty(ps.Value))
          {
            exchange.InitialPhrase += Strings.L80456_InPrefix + ps.Value;
            exchange.DisplayPhrase += Strings.L80456_InPrefix + ps.Value;
          }
        }

        if (pos != null)
        {
          if (!string.IsNullOrEmpty(pos.Value))
          {
            exchange.InitialPhrase += ", " + pos.Value + " miles";
            exchange.DisplayPhrase += ", " + pos.Value + " miles";
          }
        }

        if (fltProps != null && !string.IsNullOrEmpty(fltProps.Value))
        {
          exchange.InitialPhrase += ", " + fltProps.Value + Strings.L80970_fltPropFltProperties;
          exchange.DisplayPhrase += ", " + fltProps.Value + Strings.L80970_fltPropFltProperties;
        }

        return;
      }

      // Other controllers continue with the flight following response when it is active or the
      // state is a valid IFR state. Otherwise a fixed L80987 reply is appended.
      if (DataMgr.userAcft.VFRFlightFollowingActivated || DataMgr.FltStateMgr.IsValidIFRState(DataMgr.FltStateMgr.State))
        TransmitVFRFlightFollowingResponse(interaction, ref exchange);
      else
      {
        exchange.InitialPhrase += Strings.L80987_ImmediatelyContactTowerNearestUntrafficAdvisories;
        exchange.DisplayPhrase += Strings.L80987_ImmediatelyContactTowerNearestUntrafficAdvisories;
      }
    }
    /// <summary>
    /// Used to handle an arrival report
    /// </summary>
    /// <param name="interaction">The interaction.</param>
    /// <param name="exchange">The exchange.</param>
    private void HandleArrivalReport(SpeechInteraction interaction, ref SpeechExchange exchange)
    {
      logger.Info(Strings.L81030_ReceivedArrivalReport);

      if (ATC == null)
      {
        exchange.InitialPhrase += Strings.L80941_ContactingWhomever;
        exchange.DisplayPhrase += Strings.L80941_ContactingWhomever;
        return;
      }

      // The report is refused by any controller that is not tower, approach or center. It is also
      // refused when the aircraft is more than 30 from the assigned runway, in DistanceTo's units.
      // With no runway assigned, distance is not checked.
      if ((!ATC.IsTower && !ATC.IsApproach && !ATC.IsCenter) || (ATCMgr.AssignedRunway != null && DataMgr.userAcft.Position.DistanceTo(ATCMgr.AssignedRunway.Position) > 30))
      {
        exchange.InitialPhrase += Strings.L81072_ContactingControllerUnableNumber + ATC.FullName + Strings.L81081_ContactingControllerUnable;
        exchange.DisplayPhrase += Strings.L81072_ContactingControllerUnableNumber + ATC.FullName + Strings.L81081_ContactingControllerUnable;
        return;
      }

      // The trigger is registered before the airport is chosen, so the handoff and no-tower paths
      // below also record it.
      DataMgr.FltStateMgr.LongHandledTriggers.Add("ArrivalCallout");

      // Starts from this controller's Airport, else the assigned approach's airport. Without an
      // ATC flight plan the nearest airport is used instead, and with one a different destination
      // replaces it. The ?? "" lets two null ICAO codes compare equal.
      var airport = Airport == null ? ATCMgr.AssignedApproach._Airport : Airport;

      if (DataMgr.ATCFltPlan == null)
      {
        airport = DataMgr.userAcft.NearestAirport;
      }
      else if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DestinationAirport != null)
      {
        if ((airport.IcaoCode ?? "") != (DataMgr.ATCFltPlan.DestinationAirport.IcaoCode ?? ""))
          airport = DataMgr.ATCFltPlan.DestinationAirport;
      }

      // Outside ClearedForApproach, a non-tower controller replaces the exchange contents and
      // hands off to the airport's tower when one can be assigned.
      if (DataMgr.FltStateMgr.State != FlightState.ClearedForApproach)
      {
        if (!ControllerIsTower())
        {
          SpeechHelper.ReplaceExchangeContents(ref exchange);

          if (ATCMgr.AssignTowerController(airport))
          {
            TransmitFacilityTransferResponse(ATCMgr.AssignedController, ref exchange, false, true);
            return;
          }
          else
          {
            // An airport with no tower controllers gets wind, a contact prefix, a tone and a
            // sign-off. The state then becomes VFRArrival and the active channel's queued
            // exchanges are cleared. The all-frequencies phrase is added on a random coin flip, or
            // always when a center controller does not match the nearest center of the arrival
            // runway's airport.
            if (airport.TowerControllers.Count == 0)
            {
              SpeechHelper.AddWindInformation(ref exchange);
              SpeechHelper.AddContactPrefix(ref exchange, airport);
              SpeechHelper.AddToneIndicator(ref exchange, true);

              if (Helper.RandomTrueFalse() || (ATCMgr.AssignedController.IsEquivalentType(ATCCtlrType.Center) && !ATCMgr.AssignedArrivalRunway._Airport.NearestCenterController.Matches(ATCMgr.AssignedController)))
                SpeechHelper.AddAllFrequenciesPhrase(ref exchange, airport);

              SpeechHelper.AddGoodDayPhrase(ref exchange);
              DataMgr.FltStateMgr.State = FlightState.VFRArrival;
              ComChannelMgr.ActiveChannel.speechExchangeMgr.ClearExchangeQueue();
              return;
            }
          }
        }
      }

      // This point is reached when cleared for approach, when the controller is a tower, or when a
      // towered airport could not be assigned; only a tower replies here.
      if (ControllerIsTower())
      {
        // A spoken landing intention overrides the stored one. Otherwise the stored value stays,
        // defaulting to L80780_Full when it is empty.
        var landingIntention = interaction.GetSubjectValue(Strings.L79395_LandingIntention);

        if (landingIntention != null)
          LandingIntention = landingIntention;
        else if (string.IsNullOrEmpty(LandingIntention))
          LandingIntention = Strings.L80780_Full;

        if (Airport != null)
        {
          // ICAO codes starting with K or P, and a null Airport, get the L81088 string; any other
          // airport gets L80780_Full.
          if (Airport.IcaoCode.StartsWith("K") || Airport.IcaoCode.StartsWith("P"))
          {
            exchange.InitialPhrase += Strings.L81088_clearedToLandCvfrSequenceMoveIntowardThresholdIcaoNumberCvfrPerWhenReadyNumberTrafficAdvisoriesPerRequestPlexpectLandingPlanIcaoVisualApproachRunway;
            exchange.DisplayPhrase += Strings.L81088_clearedToLandCvfrSequenceMoveIntowardThresholdIcaoNumberCvfrPerWhenReadyNumberTrafficAdvisoriesPerRequestPlexpectLandingPlanIcaoVisualApproachRunway;
          }
          else
          {
            exchange.InitialPhrase += Strings.L80780_Full;
            exchange.DisplayPhrase += Strings.L80780_Full;
          }
        }
        else
        {
          exchange.InitialPhrase += Strings.L81088_clearedToLandCvfrSequenceMoveIntowardThresholdIcaoNumberCvfrPerWhenReadyNumberTrafficAdvisoriesPerRequestPlexpectLandingPlanIcaoVisualApproachRunway;
          exchange.DisplayPhrase += Strings.L81088_clearedToLandCvfrSequenceMoveIntowardThresholdIcaoNumberCvfrPerWhenReadyNumberTrafficAdvisoriesPerRequestPlexpectLandingPlanIcaoVisualApproachRunway;
        }

        // The full landing clearance follows the phrase just appended to the same exchange.
        TransmitFullLandingClearanceMessage(ref exchange);
      }
    }
  }
}
