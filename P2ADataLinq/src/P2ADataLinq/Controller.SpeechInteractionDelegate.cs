/*
 * Builds the pilot's spoken and displayed reply for one recognised controller transmission by
 * filling the SpeechExchange it receives by reference. There are three paths. A clear-of-runway
 * prompt can replace the reply outright. A follow-request branch sends the reporting, request or
 * notification subject to one departure procedure and then stops. Otherwise each recognised
 * subject in order triggers its own readback handler. The HandledCalls set is shared by both the
 * follow-request branch and the subject loop, and it keeps any one readback from running twice in
 * a pass. It is emptied only when the subject loop runs to its end.
 */
using P2ADataLinq.Data;
using P2ADataLinq.Utilities;
using P2ADataLinq.Speech;
using System;
using System.Linq;
using FuzzySharp;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {
#pragma warning disable IDE1006 // Naming Styles

        /// <summary>
        /// Entry point for a controller interaction. Every branch writes its result into exchange
        /// rather than returning it, so handlers called here receive and change the same exchange
        /// object.
        /// </summary>
        void atc_speechInteractionDelegate(SpeechInteraction interaction, ref SpeechExchange exchange)
        {
            // When the flight state is ClearOfActive and the controller gave no callsign subject,
            // the reply becomes a fixed confirmation exchange built from the spoken callsign, and
            // nothing else in the interaction is processed.
            if (DataMgr.FltStateMgr.State == P2AEnums.FlightState.ClearOfActive && interaction.GetSubject(P2ADataLinq.Constants.callsign) == null)
            {
                // InitialPhrase asks the question and ResponsePhrase holds the answer, both built
                // around CallSignMgr.SpokenCallSign.
                exchange.InitialPhrase = CallSignMgr.SpokenCallSign + " are you clear of the active runway?";
                exchange.ResponsePhrase = "Cleared back off. " + CallSignMgr.SpokenCallSign + " is clear of the active.  ";

                // The display pair repeats the spoken text word for word, so the spoken and shown
                // versions of this prompt stay identical.
                exchange.DisplayPhrase = CallSignMgr.SpokenCallSign + " are you clear of the active runway?";
                exchange.DisplayResponsePhrase = "Cleared back off. " + CallSignMgr.SpokenCallSign + " is clear of the active.  ";
                // Returning here skips every readback handler and the HandledCalls.Clear at the
                // bottom of the method.
                return;
            }

            // Both phrases start as the interaction's callsign so that later handlers, such as the
            // default departure branch below with its +=, can append to it.
            exchange.InitialPhrase = interaction.CallSign;

            exchange.DisplayPhrase = interaction.CallSign;

            // With no subjects the exchange is left holding only the callsign, and the
            // HandledCalls.Clear at the end is not reached.
            if (interaction.Subjects.Count > 0)
            {
                // The message subject is picked in priority order: reporting, then request, then
                // notification, and the first one found wins. For example, an interaction with
                // both a request and a notification uses the request.
                PhraseSubject msg = interaction.GetSubject(P2ADataLinq.Constants.reporting);

                if (msg == null)
                {
                    msg = interaction.GetSubject(P2ADataLinq.Constants.request);
                }

                if (msg == null)
                {
                    msg = interaction.GetSubject(P2ADataLinq.Constants.notification);
                }

                if (msg != null)
                {
                    // This branch runs only when a followRequest subject is present and no
                    // followProc subject is. It always returns afterward, so the per-subject loop
                    // below never runs for such an interaction.
                    if (interaction.GetSubject(P2ADataLinq.Constants.followRequest) != null &&
                        interaction.GetSubject(P2ADataLinq.Constants.followProc) == null)
                    {
                        // The "Request" key limits this dispatch to once. Because the branch
                        // returns before HandledCalls.Clear, the key is not removed by this method
                        // on this path.
                        if (!HandledCalls.Contains("Request"))
                        {
                            HandledCalls.Add("Request");

                            // A null Value is turned into "" and trimmed, so a message subject
                            // with no value falls into the empty-string case below.
                            switch ((msg.Value ?? "").Trim())
                            {
                                case P2ADataLinq.Constants.profile:
                                case P2ADataLinq.Constants.notification:
                                    {
                                        // Profile and notification messages both lead to the
                                        // vectors procedure.
                                        Proc_Vectors(interaction, ref exchange);
                                        break;
                                    }
                                case P2ADataLinq.Constants.vectors:
                                    {
                                        // A vectors message that comes with an assigned heading
                                        // and whose full text contains "for vectors", matched
                                        // without regard to case, is treated as a visual-vectors
                                        // instruction instead.
                                        if (interaction.GetSubject(P2ADataLinq.Constants.assignedHeading) != null)
                                        {
                                            if (interaction.FullText.Contains("for vectors", StringComparison.OrdinalIgnoreCase))
                                            {
                                                Proc_VectorsVisually(interaction, ref exchange);
                                                return;
                                            }
                                        }
                                        // The _readingBackFlightPlan flag is used once: it is
                                        // reset before Proc_Vectors is called, so the next vectors
                                        // message with the flag still false goes to Proc_ClimbOut.
                                        if (_readingBackFlightPlan)
                                        {
                                            _readingBackFlightPlan = false;
                                            Proc_Vectors(interaction, ref exchange);
                                            return;
                                        }
                                        // The fallback for a vectors message with neither
                                        // condition above is the climb-out procedure.
                                        Proc_ClimbOut(interaction, ref exchange);
                                        break;
                                    }
                                case P2ADataLinq.Constants.takeOff:
                                    {
                                        // A take-off message leads to the airborne and
                                        // clearance-cancellation check.
                                        Proc_VerifyAirborneClearanceCancellation(interaction, ref exchange);
                                        break;
                                    }
                                case "":
                                    {
                                        // An empty message value is resolved from the flight plan,
                                        // but only when there is no approach or terrain subject
                                        // and an ATC flight plan exists. If any of these
                                        // conditions fails, the exchange is left as just the
                                        // callsign.
                                        if (interaction.GetSubject(P2ADataLinq.Constants.approach) == null &&
                                            interaction.GetSubject(P2ADataLinq.Constants.terrain) == null &&
                                            DataMgr.ATCFltPlan != null)
                                        {
                                            // For example, an IFR plan leads to climb-out and a
                                            // VFR plan leads to vectors.
                                            switch (DataMgr.ATCFltPlan.Type)
                                            {
                                                case P2AEnums.FltPlanType.IFR:
                                                    {
                                                        Proc_ClimbOut(interaction, ref exchange);
                                                        break;
                                                    }

                                                case P2AEnums.FltPlanType.VFR:
                                                    {
                                                        Proc_Vectors(interaction, ref exchange);
                                                        break;
                                                    }

                                                default:
                                                    {
                                                        // Any other plan type appends a spoken request for
                                                        // the departure procedure to the callsign already
                                                        // set, so the phrase reads as the callsign followed
                                                        // by this sentence.
                                                        exchange.InitialPhrase += " requesting my departure procedure.";
                                                        exchange.DisplayPhrase += " requesting my departure procedure.";
                                                        break;
                                                    }
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                        // The return also skips the subject loop when "Request" was already
                        // handled, so a repeated follow request produces only the callsign.
                        return; // done
                    }
                }

                // Subjects are handled in the order the interaction lists them. Several handlers
                // can run in one pass, each on the same exchange, unless a case returns early.
                foreach (var subject in interaction.Subjects)
                {
                    // A subject name that is null is treated as "" and trimmed, which matches none
                    // of the cases, so that subject is skipped.
                    switch ((subject.Name ?? "").Trim())
                    {
                        case P2ADataLinq.Constants.takeOff:
                            {
                                // The take-off key is the literal "TakeOff". If it is already
                                // present, the switch breaks and the loop moves on to the next
                                // subject.
                                if (HandledCalls.Contains("TakeOff"))
                                {
                                    break;
                                }
                                HandledCalls.Add("TakeOff");
                                // ClearReadbacks runs before the take-off handler. The return that
                                // follows stops processing any later subjects and skips
                                // HandledCalls.Clear.
                                ClearReadbacks();
                                Proc_VerifyAirborneClearanceCancellation(interaction, ref exchange);
                                return;
                            }

                        case P2ADataLinq.Constants.notification:
                        case P2ADataLinq.Constants.notificationSubject:
                            {
                                // Notification readback runs only once per pass and only while the
                                // user aircraft is on the ground. In the air it is silently
                                // skipped.
                                if (HandledCalls.Contains("Notification") == false)
                                {
                                    if (DataMgr.userAcft.OnGround)
                                    {
                                        HandledCalls.Add("Notification");
                                        ClearReadbacks();
                                        Proc_Vectors(interaction, ref exchange);
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.assignedHeading:
                        case P2ADataLinq.Constants.vectorsVisual:
                            {
                                // Assigned heading and visual vectors share the vectorsVisual key,
                                // and the readback runs only while airborne.
                                if (HandledCalls.Contains(P2ADataLinq.Constants.vectorsVisual) == false)
                                {
                                    if (DataMgr.userAcft.OnGround == false)
                                    {
                                        HandledCalls.Add(P2ADataLinq.Constants.vectorsVisual);
                                        ClearReadbacks();
                                        Proc_VectorsVisually(interaction, ref exchange);
                                    }
                                }
                                // This case returns whether or not the handler ran. A heading or
                                // visual-vectors subject therefore always ends the loop, and later
                                // subjects and HandledCalls.Clear are skipped.
                                return;
                            }

                        case P2ADataLinq.Constants.released:
                            {
                                // A released subject triggers the airborne check only when its
                                // value equals the vectors constant. The key used is the
                                // Constants.takeOff value, which is separate from the "TakeOff"
                                // literal checked by the takeOff case unless the two strings
                                // match.
                                if (subject.Value == P2ADataLinq.Constants.vectors && HandledCalls.Contains(P2ADataLinq.Constants.takeOff) == false)
                                {
                                    HandledCalls.Add(P2ADataLinq.Constants.takeOff);
                                    Proc_VerifyAirborneClearanceCancellation(interaction, ref exchange);
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.callsign:
                        case P2ADataLinq.Constants.frequency:
                            {
                                // Callsign and frequency subjects share one key, so an interaction
                                // carrying both produces a single FrequencyReadback.
                                if (HandledCalls.Contains(P2ADataLinq.Constants.callsign))
                                {
                                    break;
                                }
                                HandledCalls.Add(P2ADataLinq.Constants.callsign);
                                FrequencyReadback(interaction, ref exchange, false);
                                break;
                            }

                        case P2ADataLinq.Constants.taxiway:
                            {
                                // Taxiway readback is limited to the ground, and ClearReadbacks is
                                // called before the key is recorded.
                                if (HandledCalls.Contains(P2ADataLinq.Constants.taxiway) == false)
                                {
                                    if (DataMgr.userAcft.OnGround)
                                    {
                                        ClearReadbacks();
                                        HandledCalls.Add(P2ADataLinq.Constants.taxiway);
                                        TaxiwayReadback(interaction, ref exchange);
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.runway:
                            {
                                // Runway readback is recorded under the literal "Runway" and runs
                                // only on the ground.
                                if (HandledCalls.Contains("Runway") == false)
                                {
                                    if (DataMgr.userAcft.OnGround)
                                    {
                                        HandledCalls.Add("Runway");
                                        RunwayReadback(interaction, ref exchange);
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.holdShort:
                            {
                                // Hold-short readback also runs only on the ground, once per pass.
                                if (HandledCalls.Contains("HoldShort") == false)
                                {
                                    if (DataMgr.userAcft.OnGround)
                                    {
                                        HandledCalls.Add("HoldShort");
                                        HoldShortReadback(interaction, ref exchange);
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.headingReadback:
                        case P2ADataLinq.Constants.turnHeading:
                            {
                                // Heading and radial readbacks are mutually exclusive. Each checks
                                // both keys, and whichever runs first blocks the other for the
                                // rest of the pass. Both are ground-only.
                                if (HandledCalls.Contains("HeadingReadback") == false)
                                {
                                    if (HandledCalls.Contains("Radial") == false)
                                    {
                                        if (DataMgr.userAcft.OnGround)
                                        {
                                            // When a radial subject exists anywhere in the
                                            // interaction, the radial readback is chosen instead
                                            // of the plain heading readback.
                                            if (interaction.GetSubject(P2ADataLinq.Constants.radial) == null)
                                            {
                                                HandledCalls.Add("HeadingReadback");
                                                HeadingReadback(interaction, ref exchange);
                                            }
                                            else
                                            {
                                                HandledCalls.Add("Radial");
                                                RadialReadback(interaction, ref exchange);
                                            }
                                        }
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.crossRunway:
                            {
                                if (HandledCalls.Contains("CrossRunway") == false)
                                {
                                    if (DataMgr.userAcft.OnGround)
                                    {
                                        HandledCalls.Add("CrossRunway");
                                        CrossRunwayReadback(interaction, ref exchange);
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.altimeterReadback:
                            {
                                // Altimeter readback has no ground or air condition. Only the
                                // once-per-pass key limits it.
                                if (HandledCalls.Contains("AltimeterReadback"))
                                {
                                    break;
                                }
                                HandledCalls.Add("AltimeterReadback");
                                AltimeterReadback(interaction, ref exchange);
                                break;
                            }

                        case P2ADataLinq.Constants.numberValue:
                        case P2ADataLinq.Constants.altitude:
                            {
                                // Level readback for number or altitude subjects runs only while
                                // airborne, so an altitude heard on the ground produces no
                                // readback here.
                                if (HandledCalls.Contains("FlLevelReadback") == false)
                                {
                                    if (DataMgr.userAcft.OnGround == false)
                                    {
                                        HandledCalls.Add("FlLevelReadback");
                                        FlLevelReadback(interaction, ref exchange);
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.clearance:
                        case P2ADataLinq.Constants.clearanceAmendment:
                            {
                                // The first clearance or amendment subject in a pass produces the
                                // clearance readback.
                                if (HandledCalls.Contains("ClearanceReadback") == false)
                                {
                                    HandledCalls.Add("ClearanceReadback");
                                    ClearanceReadback(interaction, ref exchange, false);
                                    break;
                                }
                                // A second clearance subject in the same pass leads to climb-out,
                                // but only while the flight plan state is ReadbackErrors. For
                                // example, a clearance followed by an amendment gives a readback
                                // and then, if errors were recorded, the climb-out procedure.
                                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.State == P2AEnums.FltPlanState.ReadbackErrors)
                                {
                                    Proc_ClimbOut(interaction, ref exchange);
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.atisInformation:
                        case P2ADataLinq.Constants.atisReadback:
                            {
                                // ATIS subjects are tracked under the literal "Tower" key, so ATIS
                                // information and ATIS readback together produce one response.
                                if (HandledCalls.Contains("Tower"))
                                {
                                    break;
                                }
                                HandledCalls.Add("Tower");
                                // On the ground, a recorded ATIS readback error in _readbackErrors
                                // switches the reply to a diversion readback instead of the normal
                                // ATIS readback.
                                if (DataMgr.userAcft.OnGround && _readbackErrors.ContainsKey(P2ADataLinq.Constants.atisInformation))
                                {
                                    DiversionReadback(interaction, ref exchange, false);
                                    break;
                                }
                                ATISReadback(interaction, ref exchange);
                                break;
                            }

                        case P2ADataLinq.Constants.continueText:
                        case P2ADataLinq.Constants.clearedAsFiled:
                            {
                                // Continue and cleared-as-filed produce a diversion readback once
                                // while airborne, and the break then skips the ReadbackErrors
                                // check.
                                if (HandledCalls.Contains("Continue") == false)
                                {
                                    if (DataMgr.userAcft.OnGround == false)
                                    {
                                        HandledCalls.Add("Continue");
                                        DiversionReadback(interaction, ref exchange, false);
                                        break;
                                    }
                                }
                                // This check is reached on the ground or on a repeated subject. It
                                // leads to climb-out only when the flight plan is in the
                                // ReadbackErrors state.
                                if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.State == P2AEnums.FltPlanState.ReadbackErrors)
                                {
                                    Proc_ClimbOut(interaction, ref exchange);
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.directInstruction:
                            {
                                // Direct-to readback runs once per pass and only while airborne.
                                if (HandledCalls.Contains("DirectTo") == false)
                                {
                                    if (DataMgr.userAcft.OnGround == false)
                                    {
                                        HandledCalls.Add("DirectTo");
                                        DirectToReadback(interaction, ref exchange, false);
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.approach:
                            {
                                // An approach subject whose value is the none constant is ignored
                                // and is not recorded as handled, so a later approach subject with
                                // a real value can still be read back.
                                if (subject.Value == P2ADataLinq.Constants.none)
                                {
                                    break;
                                }
                                if (HandledCalls.Contains("Approach") == false)
                                {
                                    if (DataMgr.userAcft.OnGround == false)
                                    {
                                        HandledCalls.Add("Approach");
                                        ApproachReadback(interaction, ref exchange);
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.expectApproach:
                            {
                                if (subject.Value == P2ADataLinq.Constants.none)
                                {
                                    break;
                                }
                                // Expect-approach follows the same rules as approach: none is
                                // skipped, the readback runs only while airborne, and it runs once
                                // per pass.
                                if (HandledCalls.Contains("ExpectApproach") == false)
                                {
                                    if (DataMgr.userAcft.OnGround == false)
                                    {
                                        HandledCalls.Add("ExpectApproach");
                                        ExpectApproachReadback(interaction, ref exchange);
                                    }
                                }
                                break;
                            }

                        case P2ADataLinq.Constants.terrain:
                            {
                                // Only the exact, case-sensitive value "terrain view" triggers the
                                // terrain procedure, and a null value counts as "".
                                if ((subject.Value ?? "") != "terrain view")
                                {
                                    break;
                                }

                                if (HandledCalls.Contains("Terrain"))
                                {
                                    break;
                                }
                                ClearReadbacks();
                                HandledCalls.Add("Terrain");
                                Proc_Terrain(interaction, ref exchange);
                                break;
                            }

                        case P2ADataLinq.Constants.holdInstruction:
                            {
                                // Hold readback has no ground or air condition and calls
                                // ClearReadbacks before it records its key.
                                if (HandledCalls.Contains("Hold") == false)
                                {
                                    ClearReadbacks();
                                    HandledCalls.Add("Hold");
                                    HoldReadback(interaction, ref exchange);
                                }
                                break;
                            }
                    }
                }
                // This line is reached only when the loop finishes without returning. It empties
                // HandledCalls so the next interaction starts with no readbacks marked as handled.
                HandledCalls.Clear();
            }
        }
#pragma warning restore IDE1006 // Naming Styles
    }
}
