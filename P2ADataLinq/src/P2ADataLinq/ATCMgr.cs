/*
 * Fills a static table of ValidControllerInteraction entries. Each entry pairs an interaction type
 * (Request, Readback, Report or Information) and a subject string with either a list of controller
 * types or the AllCtlrs flag. The table is emptied at the start of each run and rebuilt, so
 * running it again applies changed settings. Most list-based entries are then widened by two
 * static flags: InfoActsAsTower appends Info_FIS and Information, and FSSActsAsTower appends FSS.
 * The flags are read during the run, so they must hold their intended values before it is called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Speech.Synthesis;
using NLog;
using System.Windows;
using P2ADataLinq.P2AEnums;
using FuzzySharp;
using FuzzySharp.PreProcess;

namespace P2ADataLinq
{
    public partial class ATCMgr : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Builds the entries one at a time, in source order, through a single reused local, vfc.
        /// Each entry is a new object with its own List, so appending to one entry never changes an
        /// entry already added. The method takes no parameters and returns nothing. Its only effect
        /// is on preferredInteractionControllers, and the only other values it reads are the two
        /// flags.
        /// </summary>
        static void initializePreferredInteractionControllers()
        {
            // Clearing first makes the method repeatable. Everything below only appends, so
            // without this a second call would leave two copies of every entry. It also means a
            // change to InfoActsAsTower or FSSActsAsTower reaches the table only when the method
            // runs again.
            preferredInteractionControllers.Clear();
            // Ground request entry. ToList turns the array literal into a growable List so the
            // flag checks below can extend it in place, and no other entry shares the list. The
            // base list holds 13 clearance, ground and tower-side types. With InfoActsAsTower it
            // grows to 15, and with both flags set it grows to 16.
            ValidControllerInteraction vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "ground",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList(),
            };

            // InfoActsAsTower adds the two information-service types to this subject. The check
            // runs now, while the table is built, not when the table is read, so the added types
            // stay in the list until the next rebuild.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            // FSSActsAsTower appends FSS after the Info check. With both flags set, the list
            // therefore ends with Info_FIS, Information, FSS, because order within the list
            // follows these statements.
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            // The entry is added only after its list is complete. The next assignment points vfc
            // at a new object, so the finished ground entry stays as it is.
            preferredInteractionControllers.Add(vfc);

            //radar services request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "radar services",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Operations, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Ground, ATCCtlrType.Clr_Gnd }.ToList()
            };

            // The radar services request list mixes radar and en-route types (Center, Approach,
            // RadarControl, RadarDirector, App_Dep, AirportRadarControl) with ground-side types
            // such as ClearanceDelivery, Clr_PreTaxi, Ground and Clr_Gnd. The subject is therefore
            // listed under both kinds of position before the usual two flag checks run.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            // Each entry is added only after both flag checks. Moving an Add above its checks
            // would still change the same object, but it would split the build of one entry across
            // the Add.
            preferredInteractionControllers.Add(vfc);

            //taxi to
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "taxi",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Approach, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Center, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.AirportRadarControl, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Departure }.ToList()
            };


            // The taxi request list is wider than the ground request list. Besides the clearance,
            // ground and tower types, it names Approach, Center, Departure, RadarControl,
            // RadarDirector, App_Dep and AirportRadarControl, so a taxi request is listed for
            // radar and en-route positions too.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //taxi readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "taxi",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Approach, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Center, ATCCtlrType.Departure, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };


            // The taxi readback list differs from the taxi request list. It keeps Approach,
            // Center, Departure, App_Dep and AirportRadarControl but has neither RadarControl nor
            // RadarDirector. For example, with both flags off, RadarControl is named by the
            // Request/taxi entry and not by the Readback/taxi entry. The two entries share a
            // subject and differ only in InteractionType.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The VFR advisories request names Info_FIS, Information, FSS, UNICOM and MULTICOM
            // directly, 25 types in all. No InfoActsAsTower check follows, because both
            // information types are already in the base list.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "VFR advisories",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Info_FIS, ATCCtlrType.Information, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Twr_Dep, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.UNICOM, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.MULTICOM }.ToList()
            };

            // FSS is already in this base list, so FSS is named by the VFR advisories entry
            // whether FSSActsAsTower is true or false. The flag does not change which types the
            // entry names.
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The special VFR request uses the same 25 types in the same order as VFR advisories,
            // and it is followed by the same single FSS check. The two entries differ only in
            // their Subject string.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "special VFR",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Info_FIS, ATCCtlrType.Information, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Twr_Dep, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.UNICOM, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.MULTICOM }.ToList()
            };
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //discussion
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "discussion",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Twr_Dep, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };


            // The discussion request has 20 types covering clearance, ground, tower, departure,
            // approach, radar and center positions. It names none of UNICOM, MULTICOM, CTAF, FSS,
            // Info_FIS or Information until the flags add the last three.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //discussion readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "discussion",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Twr_Dep, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };
            // The discussion readback list matches the discussion request list type for type. For
            // this subject, the Request and Readback entries therefore name the same controllers
            // under any flag setting.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // AllCtlrs entries set no CtlrTypes list and have no flag checks after them, so
            // InfoActsAsTower and FSSActsAsTower do not affect them. Their meaning rests on
            // AllCtlrs alone. The takeoff clearance request is the first of these entries.
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Request, Subject = "takeoff clearance", AllCtlrs = true });
            // "cancel takeoff clearance" is a Request subject of its own. The matching Readback
            // added further down uses a different subject, "takeoff cancellation", and a nine-type
            // tower list instead of AllCtlrs.
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Request, Subject = "cancel takeoff clearance", AllCtlrs = true });
            // The situation update request is another AllCtlrs entry with no list. The shape of
            // the entry is all that marks it as open to any controller type.
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Request, Subject = "situation update", AllCtlrs = true });
            //approach clearance request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "approach clearance",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            // The approach clearance request has 15 radar and tower types. It names no Ground,
            // Clr_Gnd, ClearanceDelivery or Departure. The missed approach request and readback
            // and the VOR approach readback below use the same 15 types in another order.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //touch and go request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "touch and go",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The touch and go request uses an 11-type list: Ground, Gnd_Twr, Clr_Gnd,
            // Clr_Gnd_Twr, Tower, Clr_Twr, Twr_Uni, Twr_Apr, Twr_Dep, Info_Twr, Operations. The
            // count is 11 with no flags, 13 with InfoActsAsTower, and 14 with both. The same 11
            // types recur for many runway and circuit subjects that follow.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //touch and go readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "touch and go",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The touch and go readback repeats the request list exactly, so both interaction
            // types name the same controllers for this subject.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //stop and go request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "stop and go",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The stop and go request uses the same 11-type list as touch and go, followed by the
            // standard pair of flag checks.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //stop and go readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "stop and go",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The stop and go readback list has 10 types. It matches the request list except that
            // Twr_Dep is absent. With both flags off, a Twr_Dep controller is named by the
            // Request/stop and go entry but not by the Readback/stop and go entry.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //fullStop request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "full stop",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The full stop request uses the same 11 types as touch and go.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //fullStop readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "full stop",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The full stop readback matches its request list, Twr_Dep included, unlike the stop
            // and go readback above.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //low approach request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "low approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The low approach request uses the 11-type list and the same two flag checks.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //abort takeoff request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "abort takeoff",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The abort takeoff request uses the same 11 tower and ground types. No readback entry
            // for this subject is added in this method.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //low approach readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "low approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The low approach readback matches the low approach request list, so both entries for
            // this subject name the same controllers.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //short landing readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "short landing",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The short landing readback is added before the short landing request. Both use the
            // 11-type list, so with identical lists the order of the two adds leaves their
            // contents unchanged.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //short landing request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "short landing",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The short landing request has the same 11 types as its readback.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //holding instructions readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "holding instructions",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The holding instructions readback uses the 11-type list.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //holding instructions report
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "holding instructions",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The holding instructions Report repeats the readback list. The subject therefore has
            // a Readback entry and a Report entry and no Request entry here.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //line up and wait request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "line up and wait",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The line up and wait request uses the 11-type list. The AllCtlrs Readback for
            // "position and hold" further down is a separate subject with no list.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //line up and wait readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "line up and wait",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The line up and wait readback matches the request, 11 types before flags.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //ils approach request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "ILS approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Ground, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The ILS approach request uses the same 11 types as touch and go, in a different
            // order. It names no Approach, Center, Departure or radar type.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //ils request readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "ILS approach request readback",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Ground, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // This readback's subject is "ILS approach request readback", not "ILS approach". The
            // two ILS entries therefore differ in Subject as well as in InteractionType, although
            // both carry the same 11 types.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //RNAV approach readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "RNAV approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The RNAV approach readback has 10 types: the 11-type list without Ground. No RNAV
            // approach Request entry is added in this method.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The holding short readback uses the same 10 types as the RNAV approach readback,
            // with the usual two flag checks after it.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "holding short",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //practice approach request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "practice approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The practice approach request has 9 types: the RNAV list without Clr_Gnd. The count
            // runs 9 with no flags, 11 with InfoActsAsTower, and 12 with both.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The takeoff cancellation readback uses the same 9 types as practice approach. It is
            // a separate subject from the AllCtlrs "cancel takeoff clearance" request.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "takeoff cancellation",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //missed approach request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "missed approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The missed approach request uses the 15-type approach clearance set. Its readback is
            // identical. The Report for the same subject, added later, has 18 types: these 15 plus
            // Departure, MULTICOM and UNICOM.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //missed approach readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "missed approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The missed approach readback repeats the request list, so the Request and Readback
            // entries agree for this subject.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //VOR approach readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "VOR approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The VOR approach readback uses the same 15 types. No VOR approach Request entry is
            // built in this method.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //NDB approach request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "NDB approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.Twr_Dep, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Center, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The NDB approach request has 16 types: the 15-type missed approach set plus
            // Departure. The same 16 types, in varying order, recur for many later subjects.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //NDB approach readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "NDB approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.Twr_Dep, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Center, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The NDB approach readback repeats the request's 16 types.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // "report field in sight" is stored as a Request, not a Report. It carries the same 16
            // types as NDB approach, listed in another order.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "report field in sight",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Departure, ATCCtlrType.Approach, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Twr_Dep, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Center }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // "frequency change approved" is also a Request with the same 16 types. The later
            // "frequency change notification" Information entry shares that set.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "frequency change approved",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Approach, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Departure, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Twr_Dep, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Center }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //current weather report
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "current weather",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Departure, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.FSS }.ToList()
            };

            // The current weather Report lists FSS in its base list of 17, so only the
            // InfoActsAsTower check follows and FSSActsAsTower does not affect this entry. The
            // count is 17 with no flags and 19 with InfoActsAsTower.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            preferredInteractionControllers.Add(vfc);

            // The "entering tower airspace" Report names the same 16 types as NDB approach,
            // including the radar and center types as well as the tower types.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "entering tower airspace",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Departure, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //contact request
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "contact",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Departure, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The contact request uses the 16-type set with both flag checks.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The subject "Request altitude" starts with a capital letter, unlike the other
            // subjects here. It is stored exactly as written, so any comparison against it sees
            // that spelling and case.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "Request altitude",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Departure, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The radio check request uses the 16-type set, listed in another order.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "radio check",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.Departure, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // "speed control readback" is stored here as a Request with 8 tower types and no
            // Operations or radar type. A Report entry with the same subject and the same 8 types
            // is added near the end.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "speed control readback",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //AllCtlrs = true reqs
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Request, Subject = "go around", AllCtlrs = true });
            // "report vacated" gets three AllCtlrs entries: this Request, a Readback and an
            // Information entry. It is a separate subject from the list-based "report vacate"
            // Report added later.
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Request, Subject = "report vacated", AllCtlrs = true });
            // "report GA intentions" has both a Request and a Report entry, each marked AllCtlrs,
            // so neither depends on the flags.
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Request, Subject = "report GA intentions", AllCtlrs = true });
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Report, Subject = "report GA intentions", AllCtlrs = true });
            // The Readback and Information entries for "report vacated" are added after the Report
            // for GA intentions. Position in the table follows these statements only.
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Readback, Subject = "report vacated", AllCtlrs = true });
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Information, Subject = "report vacated", AllCtlrs = true });
            // The AllCtlrs Readback for "position and hold" is separate from the "line up and
            // wait" entries, which carry the 11-type tower list.
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Readback, Subject = "position and hold", AllCtlrs = true });

            // The cancel IFR request uses the 20-type discussion set. FSS, Info_FIS and
            // Information reach it only through the two flags.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "cancel IFR",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The return to airport request has 23 types, including FSS, Info_FIS and Information,
            // and no flag checks follow. This entry is the same whatever the flags are set to.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "return to airport",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Information, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };
            preferredInteractionControllers.Add(vfc);

            // The cancel IFR readback names the same 23 types unconditionally. With both flags
            // off, FSS is named by Readback/cancel IFR but not by Request/cancel IFR. With
            // FSSActsAsTower on, both entries name it.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "cancel IFR",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Information, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };
            preferredInteractionControllers.Add(vfc);

            //acknowledge IFR request or acknowledge IFR cancellation
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "Acknowledge IFR",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Information, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };
            // The Acknowledge IFR readback uses the 23-type list with no flag checks. Its subject
            // starts with a capital letter and is stored as written.
            preferredInteractionControllers.Add(vfc);

            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Information,
                Subject = "return to airport",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Information, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };
            // The return to airport Information entry repeats the request's 23 types, again
            // without flag checks.
            preferredInteractionControllers.Add(vfc);

            // The suspend IFR request already names FSS, Info_FIS and Information in its 23 types.
            // The flag checks after it therefore do not change which types the entry names.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "suspend IFR",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Information, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The suspend IFR readback has the same 23 types and the same redundant-by-membership
            // flag checks as the request.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "suspend IFR",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Information, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //TWR readbacks
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "tower",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Twr_Dep, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.Twr_Apr, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };
            // The "tower" readback has 9 departure, approach, radar and center types, plus Twr_Dep
            // and Twr_Apr but not Tower. No flag checks follow, so the information and FSS types
            // are not part of this entry under any setting.
            preferredInteractionControllers.Add(vfc);

            // The traffic report readback uses the 20-type discussion set, with the flags adding
            // the information types and FSS.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "traffic report",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The traffic report Information entry matches the readback. The Report for the same
            // subject, added later, drops ClearanceDelivery and Clr_PreTaxi and adds MULTICOM and
            // UNICOM.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Information,
                Subject = "traffic report",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //frequency change notification
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Information,
                Subject = "frequency change notification",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            // The frequency change notification Information entry uses the 16-type set shared with
            // NDB approach.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //wx radar readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "wx radar unavailable",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The "wx radar unavailable" readback uses the same 16 types.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //speed discrepancy readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "unusual airspeed",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The "unusual airspeed" readback also uses the 16-type set.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //turbulence report
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "turbulence region",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The "turbulence region" Report uses the 16-type set with both flag checks.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The cancel approach clearance request names the 16-type set. Its readback is
            // identical. The Report for the subject, added later, has 18 types: these plus
            // MULTICOM and UNICOM.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "cancel approach clearance",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The cancel approach clearance readback matches the request list type for type.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "cancel approach clearance",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "clear of runways" readback uses the 16-type set.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "clear of runways",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Tower, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "report altitude" readback names only 7 departure, approach, radar and center
            // types and no tower type. The count is 7 with no flags, 9 with InfoActsAsTower, and
            // 10 with both.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "report altitude",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Approach }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // Five AllCtlrs Information entries follow: report METAR, emergency, gear/flap
            // limitation, ground point approved and commute time. None of them depends on the
            // flags.
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Information, Subject = "report METAR", AllCtlrs = true });
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Information, Subject = "emergency", AllCtlrs = true });
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Information, Subject = "gear/flap limitation", AllCtlrs = true });
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Information, Subject = "ground point approved", AllCtlrs = true });
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Information, Subject = "commute time", AllCtlrs = true });

            // The cancel IFR Information entry uses the 23-type list that already names FSS and
            // both information types.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Information,
                Subject = "cancel IFR",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Information, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "enter downwind traffic" Information entry has 12 tower and ground types plus
            // UNICOM and MULTICOM. It has no Operations, ClearanceDelivery or radar type.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Information,
                Subject = "enter downwind traffic",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.UNICOM, ATCCtlrType.MULTICOM }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "upwind traffic" Information entry uses the same 12 types as enter downwind
            // traffic.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Information,
                Subject = "upwind traffic",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.UNICOM, ATCCtlrType.MULTICOM }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The suspend IFR Information entry repeats the 23 types of the suspend IFR request
            // and readback.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Information,
                Subject = "suspend IFR",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Information, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //IFR conditions report
            preferredInteractionControllers.Add(new ValidControllerInteraction() { InteractionType = SpeechInteractionType.Report, Subject = "report IFR conditions", AllCtlrs = true });

            //practice overhead break
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "practice overhead break",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            // The practice overhead break Report uses the same 9 types as the practice approach
            // request.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //traffic report
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "traffic report",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Ground, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.MULTICOM, ATCCtlrType.UNICOM }.ToList()
            };

            // The traffic report Report list has 20 types. It differs from the readback and
            // Information lists for the same subject by including MULTICOM and UNICOM and leaving
            // out ClearanceDelivery and Clr_PreTaxi.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //runway removed from service
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "runway closed",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.ClearanceDelivery, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_PreTaxi, ATCCtlrType.Remote_ClrDel, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.MULTICOM, ATCCtlrType.UNICOM }.ToList()
            };

            // The runway closed Report is the one entry in this method that names Remote_ClrDel.
            // It also covers ground and clearance positions as well as MULTICOM and UNICOM.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //runway removed from service readback
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Readback,
                Subject = "runway closed",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.MULTICOM, ATCCtlrType.UNICOM }.ToList()
            };

            // The runway closed readback leaves out Ground, ClearanceDelivery, Clr_Gnd,
            // Clr_PreTaxi and Remote_ClrDel, all of which appear in the Report for the same
            // subject.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The cancel approach clearance Report has 18 types: the 16-type set plus MULTICOM and
            // UNICOM.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "cancel approach clearance",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.MULTICOM, ATCCtlrType.UNICOM }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "report vacate" Report has 13 types, including CTAF, UNICOM and MULTICOM, but no
            // Operations. CTAF appears in only three entries here: this one, knock it off and
            // impact travel.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "report vacate",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Ground, ATCCtlrType.Clr_Gnd, ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.CTAF, ATCCtlrType.UNICOM, ATCCtlrType.MULTICOM }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "knock it off" Report has 11 types: the tower group plus CTAF, UNICOM and
            // MULTICOM, with no ground or radar type.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "knock it off",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.CTAF, ATCCtlrType.UNICOM, ATCCtlrType.MULTICOM }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "impact travel" Report has 15 types: the knock it off list plus Approach,
            // App_Dep, AirportRadarControl and Center.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "impact travel",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.CTAF, ATCCtlrType.UNICOM, ATCCtlrType.MULTICOM, ATCCtlrType.Approach, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Center }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //missed approach report
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "missed approach",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.MULTICOM, ATCCtlrType.UNICOM }.ToList()
            };

            // The missed approach Report has 18 types: the 16-type set plus MULTICOM and UNICOM,
            // which the Request and Readback for this subject lack.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // "report continue" is stored as a Request, with the same 18 types as the missed
            // approach Report.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Request,
                Subject = "report continue",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.MULTICOM, ATCCtlrType.UNICOM }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "weight and balance" Report uses the same 18 types.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "weight and balance",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.MULTICOM, ATCCtlrType.UNICOM }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "report ident" Report has 17 types: the 16-type set plus Clr_Gnd.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "report ident",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Twr_Dep, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // This Report shares both its subject and its 8-type tower list with the "speed
            // control readback" Request added earlier.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "speed control readback",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The IFR conditions Report names only FSS and Info_FIS, and no flag checks follow, so
            // Information is not added even when InfoActsAsTower is set. It is a separate subject
            // from the AllCtlrs "report IFR conditions" Report.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "IFR conditions",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.FSS, ATCCtlrType.Info_FIS }.ToList()
            };
            preferredInteractionControllers.Add(vfc);

            // The "report wing clear" Report uses the same 9 types as the practice approach
            // request.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "report wing clear",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Tower, ATCCtlrType.Gnd_Twr, ATCCtlrType.Twr_Dep, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Clr_Twr, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Info_Twr, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            //operational delay report
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "operational delay",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Clr_Twr, ATCCtlrType.Gnd_Twr, ATCCtlrType.Clr_Gnd_Twr, ATCCtlrType.Tower, ATCCtlrType.Twr_Uni, ATCCtlrType.Twr_Apr, ATCCtlrType.Twr_Dep, ATCCtlrType.Info_Twr, ATCCtlrType.Operations, ATCCtlrType.Departure, ATCCtlrType.Center, ATCCtlrType.Approach, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl }.ToList()
            };

            // The operational delay Report uses the 16-type set with both flag checks.
            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            preferredInteractionControllers.Add(vfc);

            // The "wind meassurement error" Report names 8 types: the departure, approach, radar
            // and center group plus Operations, and no tower type. The subject string is kept
            // exactly as spelled.
            vfc = new ValidControllerInteraction()
            {
                InteractionType = SpeechInteractionType.Report,
                Subject = "wind meassurement error",
                CtlrTypes = new ATCCtlrType[] { ATCCtlrType.Approach, ATCCtlrType.Departure, ATCCtlrType.RadarControl, ATCCtlrType.RadarDirector, ATCCtlrType.App_Dep, ATCCtlrType.AirportRadarControl, ATCCtlrType.Center, ATCCtlrType.Operations }.ToList()
            };

            if (InfoActsAsTower) vfc.CtlrTypes.AddRange(new ATCCtlrType[] { ATCCtlrType.Info_FIS, ATCCtlrType.Information });
            if (FSSActsAsTower) vfc.CtlrTypes.Add(ATCCtlrType.FSS);
            // The last entry is added here. The table is now complete and is left in the order
            // built, without sorting or merging entries that share a subject.
            preferredInteractionControllers.Add(vfc);
        }
    }
}
