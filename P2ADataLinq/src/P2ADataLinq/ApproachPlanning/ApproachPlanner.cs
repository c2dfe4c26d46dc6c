/*
 * Plans how a flight plan joins its approach. It builds the leg into the destination, finds the
 * last enroute leg, picks a transition mode (published transition, direct to the IAF, or vectors
 * to final) and supplies fixed intercept angles and approach distances per approach, anchor and
 * aircraft type. BuildArrivalLeg can write missing departure and destination waypoints back onto
 * the flight plan. UpdateContextLegs seeds and prunes the context's display legs, then feeds that
 * same list to ResolveLastLeg and BuildRouteLegs, so the context's LastLeg and FPRteLegs are only
 * current after it runs. DetermineTransitionMode hands off to GetTransitionModeForLeg when the
 * plan has assigned display legs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using A;

namespace P2ADataLinq.ApproachPlanning
{
	internal static partial class ApproachPlanner
	{
		/// <summary>
		/// Returns null only when there is neither a destination waypoint nor a destination
		/// airport. Otherwise it picks the leg's start from the STAR, then the route, then the SID,
		/// and ends the leg at the destination.
		/// </summary>
		internal static FPLeg BuildArrivalLeg(FltPlan fltPlan)
		{
			Route route = fltPlan.Route;
			STAR star = fltPlan.ActiveSTAR;
			SID sid = fltPlan.ActiveSID;
			Wpt departureWpt = fltPlan.DepartureWpt;
			Wpt destinationWpt = fltPlan.DestinationWpt;
			if (departureWpt == null)
			{
				if (fltPlan.DepartureAirport != null)
				{
					fltPlan.DepartureWpt = new Wpt(fltPlan.DepartureAirport);
					departureWpt = fltPlan.DepartureWpt;
				}
			}
			if (destinationWpt == null && fltPlan.DestinationAirport != null)
			{
				fltPlan.DestinationWpt = new Wpt(fltPlan.DestinationAirport);
				destinationWpt = fltPlan.DestinationWpt;
			}
			else if (destinationWpt == null)
			{
				return null;
			}
			// With an IFR arrival runway set, the destination waypoint is moved onto the runway
			// and renamed to the ICAO code plus a separator and the runway name. This changes the
			// flight plan's own destination waypoint.
			if (fltPlan.DestinationAirport.IFRArrivalRunway != null)
			{
				destinationWpt.Position = fltPlan.DestinationAirport.IFRArrivalRunway.Position;
				destinationWpt.Identifier = fltPlan.DestinationAirportICAO + EncodedStrings.Get(5202) + fltPlan.DestinationAirport.IFRArrivalRunway.Name;
			}
			FPLeg leg = new FPLeg();
			// With no route, STAR or SID content there is nothing to chain from, so the leg runs
			// straight from departure.
			if (route.Count() == 0 && route.Wpts.Count == 0
				&& (star == null || star.NamedWpts.Count == 0)
				&& (sid == null || sid.NamedWpts.Count == 0))
			{
				UserAcft userAcft = DataMgr.userAcft;
				// Up to the first four characters of each identifier are compared.
				// Equal prefixes are treated as a return to the departure airport, so the leg ends
				// at the aircraft instead of at the destination.
				if (departureWpt != null && string.Compare(departureWpt.Identifier, 0, destinationWpt.Identifier, 0, 4, StringComparison.Ordinal) == 0 && userAcft != null && !userAcft.Position.IsEmpty)
				{
					leg.StartWpt = departureWpt;
					leg.EndWpt = new Wpt(DataMgr.userAcft.Position, EncodedStrings.Get(1692), (TERPLeg)null, DataMgr.userAcft.MagVar, null);
					leg.EndWpt.OwnerType = P2AEnums.WptOwnerType.Vector;
				}
				else
				{
					leg.StartWpt = departureWpt;
					leg.EndWpt = destinationWpt;
				}
				return leg;
			}
			// A STAR with at least two named waypoints wins over the route. If its last waypoint's
			// identifier contains the destination ICAO, that waypoint is the airport itself. The
			// leg then starts one waypoint earlier, for example at Y in X, Y, airport.
			if (star != null && star.NamedWpts.Count<Wpt>() > 1)
			{
				if (star.NamedWpts.Last<Wpt>().Identifier.Contains(fltPlan.DestinationAirportICAO))
				{
					leg.StartWpt = star.NamedWpts.NextToLast<Wpt>();
				}
				else
				{
					leg.StartWpt = star.NamedWpts.Last<Wpt>();
				}
				leg.EndWpt = destinationWpt;
				return leg;
			}
			// Same rule for the route. When the last route waypoint matches the destination, the
			// leg starts at the one before it.
			if (route.Count() > 1)
			{
				if (route.Wpts.Last<Wpt>().Matches(destinationWpt))
				{
					leg.StartWpt = route.Wpts.NextToLast<Wpt>();
				}
				else
				{
					leg.StartWpt = route.Wpts.Last<Wpt>();
				}
				leg.EndWpt = destinationWpt;
			}
			else if (route.Count() == 1 || route.Wpts.Count == 1)
			{
				// Covers a route with one leg or a single waypoint and no legs.
				leg.StartWpt = route.Wpts.Last<Wpt>();
				leg.EndWpt = destinationWpt;
			}
			else if (sid != null)
			{
				leg.StartWpt = sid.NamedWpts.Last<Wpt>();
				leg.EndWpt = destinationWpt;
			}
			// The leg can come back with neither end set, for example with a single-waypoint STAR
			// and no route or SID.
			return leg;
		}

		/// <summary>
		/// The display legs are copied from the flight plan only when the context list is empty.
		/// Otherwise the existing list is kept and pruned in place. Pruning comes first so that
		/// both the last-leg lookup and the route-leg build see the same filtered list.
		/// </summary>
		private static void UpdateContextLegs(FltPlan fltPlan, P2AEnums.ApprTransitionMode transitionMode, ESPContext context)
		{
			if (context.FPDisplayLegs.Count == 0)
			{
				context.FPDisplayLegs = fltPlan.DisplayLegs.ToList<FPLeg>();
			}
			List<FPLeg> displayLegs = context.FPDisplayLegs;
			displayLegs.RemoveAll(Lambdas.Instance.IsRemovableLeg);
			context.LastLeg = ResolveLastLeg(context.FPDisplayLegs, context.LastLeg, context.DirectLeg);
			context.FPRteLegs = BuildRouteLegs(fltPlan, transitionMode, context.FPDisplayLegs, context.DirectLeg);
		}

		/// <summary>
		/// Tries the closure predicates in order: a match for the last leg, then an end match for
		/// it, then a match for the direct leg. If the direct leg has no match it is returned
		/// itself. With no last or direct leg, the final display leg is used. An empty list returns
		/// the direct leg, or the last leg if there is no direct leg.
		/// </summary>
		private static FPLeg ResolveLastLeg(List<FPLeg> displayLegs, FPLeg lastLeg, FPLeg directLeg)
		{
			LastLegClosure closure = new LastLegClosure();
			closure.lastLeg = lastLeg;
			closure.directLeg = directLeg;
			if (displayLegs == null || displayLegs.Count == 0)
			{
				return closure.directLeg ?? closure.lastLeg;
			}
			if (closure.lastLeg != null)
			{
				FPLeg match = displayLegs.FirstOrDefault(closure.MatchesLastLeg);
				if (match != null)
				{
					return match;
				}
				FPLeg endMatch = displayLegs.FirstOrDefault(closure.MatchesLastLegEnd);
				if (endMatch != null)
				{
					return endMatch;
				}
			}
			if (closure.directLeg != null)
			{
				return displayLegs.FirstOrDefault(closure.MatchesDirectLeg) ?? closure.directLeg;
			}
			return displayLegs.LastOrDefault<FPLeg>();
		}

		/// <summary>
		/// Keeps only enroute legs. Approach and vector legs are dropped, and so are legs whose
		/// identifier equals the string BuildArrivalLeg gives its aircraft-position waypoint.
		/// </summary>
		private static List<FPLeg> BuildRouteLegs(FltPlan fltPlan, P2AEnums.ApprTransitionMode transitionMode, List<FPLeg> displayLegs, FPLeg directLeg)
		{
			RouteLegsClosure closure = new RouteLegsClosure();
			closure.directLeg = directLeg;
			List<FPLeg> list = new List<FPLeg>();
			if (displayLegs == null || displayLegs.Count == 0)
			{
				return list;
			}
			using (List<FPLeg>.Enumerator enumerator = displayLegs.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					FPLeg element = enumerator.Current;
					if (!element.IsApprLeg && !element.IsVectorLeg)
					{
						if (!(element.Identifier == EncodedStrings.Get(1692)))
						{
							list.Add(element);
						}
					}
				}
			}
			// Under vectors to final, everything after the last cutoff leg is cut. With five legs
			// and the cutoff at index 2, the first three are kept.
			if (transitionMode == P2AEnums.ApprTransitionMode.VectorsToFinal)
			{
				FPLeg cutoffLeg = list.LastOrDefault(Lambdas.Instance.IsVectorCutoffLeg);
				if (cutoffLeg != null)
				{
					int index = list.IndexOf(cutoffLeg);
					list = list.Take(index + 1).ToList<FPLeg>();
				}
			}
			// A direct leg not already present goes right after the first leg ending where it
			// starts. It is appended when no such leg exists.
			if (closure.directLeg != null && !list.Any(closure.MatchesDirectLeg))
			{
				int insertIndex = -1;
				int i = 0;
				int count = list.Count;
				while (i < count)
				{
					if (list[i].EndWpt != null && closure.directLeg.StartWpt != null && list[i].EndWpt.Matches(closure.directLeg.StartWpt))
					{
						insertIndex = i + 1;
						break;
					}
					i++;
				}
				if (insertIndex >= 0 && insertIndex <= list.Count)
				{
					list.Insert(insertIndex, closure.directLeg);
				}
				else
				{
					list.Add(closure.directLeg);
				}
			}
			// Collapses legs sharing a group key to the single leg SelectFromGroup picks. GroupBy
			// keeps groups in order of first appearance, so route order is kept.
			list = list.GroupBy(Lambdas.Instance.GetGroupKey).Select(Lambdas.Instance.SelectFromGroup).ToList<FPLeg>();
			return list;
		}

		/// <summary>
		/// Localizer-family approaches allow 40, visual 35 and every other type 60. Each value is
		/// at or above the matching GetInterceptAngle value.
		/// </summary>
		public static double GetMaxInterceptAngle(P2AEnums.ApproachType approachType)
		{
			switch (approachType)
			{
			case P2AEnums.ApproachType.Localizer_Backcourse:
			case P2AEnums.ApproachType.IGS:
			case P2AEnums.ApproachType.ILS:
			case P2AEnums.ApproachType.GLS:
			case P2AEnums.ApproachType.LocalizerOnly:
				return 40.0;
			case P2AEnums.ApproachType.Visual:
				return 35.0;
			default:
				return 60.0;
			}
		}

		/// <summary>
		/// The preferred intercept for each approach type: 30 for localizer-family, 25 visual, 45
		/// unknown or none, 35 otherwise.
		/// </summary>
		public static double GetInterceptAngle(P2AEnums.ApproachType approachType)
		{
			switch (approachType)
			{
			case P2AEnums.ApproachType.Localizer_Backcourse:
			case P2AEnums.ApproachType.IGS:
			case P2AEnums.ApproachType.ILS:
			case P2AEnums.ApproachType.GLS:
			case P2AEnums.ApproachType.LocalizerOnly:
				return 30.0;
			case P2AEnums.ApproachType.Unknown:
			case P2AEnums.ApproachType.None:
			case P2AEnums.ApproachType.NotApplicable:
				return 45.0;
			case P2AEnums.ApproachType.Visual:
				return 25.0;
			default:
				return 35.0;
			}
		}

		/// <summary>
		/// Anchor-specific limits override the approach-type table. They widen from extended final
		/// to turn-to-base, up to 110. Other anchors fall back to GetMaxInterceptAngle.
		/// </summary>
		public static double GetMaxInterceptAngleForAnchor(P2AEnums.ESPAnchorType anchorType, P2AEnums.ApproachType approachType)
		{
			switch (anchorType)
			{
			case P2AEnums.ESPAnchorType.ExtFinal:
				if (approachType == P2AEnums.ApproachType.Visual)
				{
					return 25.0;
				}
				return 35.0;
			case P2AEnums.ESPAnchorType.TurnToFinal:
				if (approachType == P2AEnums.ApproachType.Visual)
				{
					return 45.0;
				}
				return 60.0;
			case P2AEnums.ESPAnchorType.TurnToBase:
				if (approachType == P2AEnums.ApproachType.Visual)
				{
					return 90.0;
				}
				return 110.0;
			default:
				return GetMaxInterceptAngle(approachType);
			}
		}

		/// <summary>
		/// Turn-to-final and turn-to-base angles do not depend on approach type. Only extended
		/// final treats visual approaches differently.
		/// </summary>
		public static double GetInterceptAngleForAnchor(P2AEnums.ESPAnchorType anchorType, P2AEnums.ApproachType approachType)
		{
			switch (anchorType)
			{
			case P2AEnums.ESPAnchorType.ExtFinal:
				if (approachType == P2AEnums.ApproachType.Visual)
				{
					return 25.0;
				}
				return 30.0;
			case P2AEnums.ESPAnchorType.TurnToFinal:
				return 45.0;
			case P2AEnums.ESPAnchorType.TurnToBase:
				return 90.0;
			default:
				return GetInterceptAngle(approachType);
			}
		}

		/// <summary>
		/// Grows with aircraft class, from 8 for a single to 15 for an airliner. Unlisted types,
		/// including the None default, get 25.
		/// </summary>
		public static double GetApproachDistance(P2AEnums.AircraftType aircraftType = P2AEnums.AircraftType.None)
		{
			switch (aircraftType)
			{
			case P2AEnums.AircraftType.GA_Single:
				return 8.0;
			case P2AEnums.AircraftType.GA_Twin:
				return 10.0;
			case P2AEnums.AircraftType.GA_TurboProp:
				return 11.0;
			case P2AEnums.AircraftType.BizJet:
				return 12.0;
			case P2AEnums.AircraftType.Airliner:
				return 15.0;
			default:
				return 25.0;
			}
		}

		/// <summary>
		/// Short-approach counterpart. Unlisted types get 5, below bizjets and airliners at 8.
		/// </summary>
		public static double GetShortApproachDistance(P2AEnums.AircraftType aircraftType = P2AEnums.AircraftType.None)
		{
			switch (aircraftType)
			{
			case P2AEnums.AircraftType.GA_Single:
				return 3.0;
			case P2AEnums.AircraftType.GA_Twin:
				return 5.0;
			case P2AEnums.AircraftType.GA_TurboProp:
				return 6.0;
			case P2AEnums.AircraftType.BizJet:
				return 8.0;
			case P2AEnums.AircraftType.Airliner:
				return 8.0;
			default:
				return 5.0;
			}
		}

		/// <summary>
		/// Priority is STAR named legs, dropping a final leg named for the STAR's airport, then the
		/// route's last leg, then a leg derived from directLeg. Returns null without a flight plan
		/// or, in the last case, without a direct leg.
		/// </summary>
		public static FPLeg GetLastEnrouteLeg(FltPlan fltPlan, FPLeg directLeg)
		{
			if (fltPlan == null)
			{
				return null;
			}
			STAR star = fltPlan.ActiveSTAR;
			Route route = fltPlan.Route;
			if (star != null && star.NamedLegs != null && star.NamedLegs.Count > 0)
			{
				if (star.NamedLegs.Last<FPLeg>().Identifier.Contains(star.Airport.IcaoCode))
				{
					return star.NamedLegs.NextToLast<FPLeg>();
				}
				return star.NamedLegs.Last<FPLeg>();
			}
			else if (route != null && route.Legs != null && route.Legs.Count > 0)
			{
				List<FPLeg> legs = route.Legs;
				return legs[legs.Count - 1];
			}
			else
			{
				if (directLeg == null)
				{
					return null;
				}
				// A route made of one waypoint gives a new leg from departure to that waypoint.
				if (route.Wpts.Count == 1)
				{
					return new FPLeg(fltPlan.DepartureWpt, route.Wpts.FirstOrDefault<Wpt>());
				}
				// A direct leg that starts on an approach waypoint is replaced by a
				// departure-to-destination leg.
				if (directLeg.StartWpt.OwnerType == P2AEnums.WptOwnerType.APPR)
				{
					return new FPLeg(fltPlan.DepartureWpt, fltPlan.DestinationWpt);
				}
				return directLeg;
			}
		}

		/// <summary>
		/// Checks run in a fixed order, and the first to apply decides. Without an active approach
		/// the result is None. Forced vectors come first, then a transition waypoint paired with an
		/// active transition, then the last assigned leg, then an active transition alone, then any
		/// active display leg. Otherwise the result is DirectToIAF.
		/// </summary>
		public static P2AEnums.ApprTransitionMode DetermineTransitionMode(FltPlan fltPlan, bool forceVectors, bool checkActiveLeg, UserAcft userAcft = null)
		{
			if (fltPlan == null || fltPlan.ActiveApproach == null)
			{
				return P2AEnums.ApprTransitionMode.None;
			}
			Approach apprLocal = fltPlan.ActiveApproach.Clone();
			List<FPLeg> list = fltPlan.FindAllDisplayLegs(new Func<FPLeg, bool>(Lambdas.Instance.IsAssignedDisplayLeg));
			if (forceVectors)
			{
				return P2AEnums.ApprTransitionMode.VectorsToFinal;
			}
			if (apprLocal.NamedWpts.Any(Lambdas.Instance.IsTransitionWpt) && apprLocal.ActiveTransition != null)
			{
				return P2AEnums.ApprTransitionMode.UseTransition;
			}
			if (list.Count > 0)
			{
				// With a STAR that has named legs, the assigned list is not used and the STAR's last enroute leg is
				// taken instead. This assumes the STAR has at least two named legs.
				FPLeg lastAssignedLeg = (fltPlan.ActiveSTAR == null || fltPlan.ActiveSTAR.NamedLegs.Count == 0) ? list.Last<FPLeg>() : (fltPlan.ActiveSTAR.NamedLegs.Last<FPLeg>().Identifier.Contains(fltPlan.DestinationAirportICAO) ? fltPlan.ActiveSTAR.NamedLegs.NextToLast<FPLeg>() : fltPlan.ActiveSTAR.NamedLegs.Last<FPLeg>());
				return GetTransitionModeForLeg(lastAssignedLeg, fltPlan.ActiveApproach);
			}
			if (apprLocal.ActiveTransition != null)
			{
				return P2AEnums.ApprTransitionMode.UseTransition;
			}
			if (fltPlan.DisplayLegs.Any(Lambdas.Instance.IsActiveLeg) | forceVectors)
			{
				return P2AEnums.ApprTransitionMode.VectorsToFinal;
			}
			return P2AEnums.ApprTransitionMode.DirectToIAF;
		}

		/// <summary>
		/// A null leg means vectors to final. The leg identifier checked here selects DirectToIAF.
		/// A leg ending on the approach's first named waypoint while a transition is active uses
		/// the transition.
		/// </summary>
		public static P2AEnums.ApprTransitionMode GetTransitionModeForLeg(FPLeg lastLeg, Approach approach)
		{
			if (lastLeg == null)
			{
				return P2AEnums.ApprTransitionMode.VectorsToFinal;
			}
			if (lastLeg.Identifier == EncodedStrings.Get(665726))
			{
				return P2AEnums.ApprTransitionMode.DirectToIAF;
			}
			if (approach.ActiveTransition != null && lastLeg.EndWpt.Identifier == approach.NamedWpts.First<Wpt>().Identifier)
			{
				return P2AEnums.ApprTransitionMode.UseTransition;
			}
			return P2AEnums.ApprTransitionMode.VectorsToFinal;
		}
	}
}
