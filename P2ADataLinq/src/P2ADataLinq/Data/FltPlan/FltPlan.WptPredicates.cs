/*
 * Single-waypoint predicates that compare a Wpt, or for the last two an ApproachTransition,
 * against the flight plan's current state: the next waypoint, the last DisplayRoute entry, the
 * start or end waypoint of espResult.EspLeg, the first waypoint of ActiveSTAR, the destination
 * ICAO and approach-related owner types. Each one reads instance state at call time rather than
 * capturing it, so the same predicate gives different answers after NextWpt, ActiveSTAR,
 * DisplayRoute or espResult change.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TerminalAreaEngine;

namespace P2ADataLinq.Data.FltPlan
{
    public partial class FltPlan : NotifyPropertyChangedBase
    { 
        /// <summary>
        /// Null identifiers on either side are replaced by "" before the comparison, so a waypoint
        /// with no identifier matches a STAR whose first waypoint also has none ("" == "" is true).
        /// First() throws InvalidOperationException when ActiveSTAR.FullWpts is empty.
        /// </summary>
        bool ContainsStartOfActiveSTAR(Wpt c)
        {
            return (c.Identifier != null ? c.Identifier : "") == (ActiveSTAR.FullWpts.First().Identifier != null ? ActiveSTAR.FullWpts.First().Identifier : "");
        }

        /// <summary>
        /// Delegates equality to Wpt.Matches against NextWpt, so the match rule is whatever Matches
        /// defines, not plain identifier equality.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool WptMatchesCurrentWpt(Wpt c) => c.Matches(NextWpt);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool WptContainsArrICAO(Wpt c) => c.Identifier.Contains(DestinationAirportICAO);
        /// <summary>
        /// Ordinal substring test first: with destination "EDDF", an identifier "EDDF25R" returns
        /// true; otherwise only the exact identifier "-vectors" passes. Contains throws
        /// ArgumentNullException if DestinationAirportICAO is null.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ContainsArrICAOOrVectors(Wpt c) => c.Identifier.Contains(DestinationAirportICAO) ? true : c.Identifier == "-vectors";
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool WptContainsDestIcao(Wpt c) => c.Identifier.Contains(DestinationAirportICAO);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ContainsArrICAOOrVectorsATC(Wpt c) => c.Identifier.Contains(DestinationAirportICAO) ? true : c.Identifier == "-vectors";
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReadyForLandingOrVISOrVectors(Wpt c) => c.Identifier.Contains(DestinationAirportICAO) ? true : c.Identifier == "-vectors";
        /// <summary>
        /// A waypoint passes by containing the destination ICAO, or by being owned by a vector, an
        /// approach or an approach transition; any other owner type fails.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReadyForApprOrVector(Wpt c) => c.Identifier.Contains(DestinationAirportICAO) ? true : (c.OwnerType == WptOwnerType.Vector || c.OwnerType == WptOwnerType.APPR || c.OwnerType == WptOwnerType.ApprTransition);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool InclApprRoute(Wpt c) => c.Identifier.Contains(DestinationAirportICAO) ? true : (c.OwnerType == WptOwnerType.Vector || c.OwnerType == WptOwnerType.APPR || c.OwnerType == WptOwnerType.ApprTransition);

        /// <summary>
        /// Last() throws when DisplayRoute is empty, and the result depends on the route's current
        /// tail.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool TodIsNextWpt(Wpt c) => c.Matches(DisplayRoute.Last());
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool TodIsLastWpt(Wpt c) => c.Matches(DisplayRoute.Last());

        /// <summary>
        /// Compares with the end waypoint of the leg stored in espResult, so espResult and its
        /// EspLeg must be set before this is called.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReachedTOD(Wpt c) => c.Matches(espResult.EspLeg.EndWpt);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReachedTODEndLeg(Wpt c) => c.Matches(espResult.EspLeg.EndWpt);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReachedTODEndWpt(Wpt c) => c.Matches(espResult.EspLeg.EndWpt);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReachedTODATC(Wpt c) => c.Matches(espResult.EspLeg.EndWpt);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReachedTODEnd(Wpt c) => c.Matches(espResult.EspLeg.EndWpt);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReachedTODLegEnd(Wpt c) => c.Matches(espResult.EspLeg.EndWpt);
        /// <summary>
        /// The only one of these leg predicates that tests the leg's start waypoint rather than its
        /// end.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReachedTODStartLeg(Wpt c) => c.Matches(espResult.EspLeg.StartWpt);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReachedTODEndOfLeg(Wpt c) => c.Matches(espResult.EspLeg.EndWpt);
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool ReachedTODEndOfLegATC(Wpt c) => c.Matches(espResult.EspLeg.EndWpt);


        /// <summary>
        /// Compares only the identifiers of the first named waypoint of the transition and of the
        /// active STAR; the other waypoints play no part.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool IsNamedWptMatchingEsp(ApproachTransition ah) => ah.NamedWpts.FirstOrDefault().Identifier == ActiveSTAR.NamedWpts.FirstOrDefault().Identifier;
        [SuppressMessage("Style", "IDE1006:Namenskonventionen", Justification = "<Ausstehend>")]
        bool IsNamedWptWithOwnerTypeVectorOrAPPT(ApproachTransition ah) => ah.NamedWpts.FirstOrDefault().Identifier == ActiveSTAR.NamedWpts.FirstOrDefault().Identifier;
    }
}
