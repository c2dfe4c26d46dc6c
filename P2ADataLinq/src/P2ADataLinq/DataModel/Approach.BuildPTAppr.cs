/*
 * Builds an approach's waypoint lists: the full flown path (RawWpts), the named fixes (FixedWpts),
 * the display order (OrderedWpts), the missed-approach points and the step-down fixes. Visual and
 * VFR-pattern approaches copy the target waypoints from the assigned runway's traffic pattern and
 * stop there. Other types run the main legs and then the missed-approach legs through
 * ProcedureRoute, placing the active transition's waypoints first. Each appended point gets its
 * track and distance from the previous raw point, and a runway point is appended when the path
 * does not already end at one. Target altitudes are then propagated backwards through the named
 * fixes.
 */
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace P2ADataLinq.DataModel
{
	public partial class Approach
	{
		/// <summary>
		/// Without forceRebuild, the method returns early once both RawWpts and FixedWpts hold
		/// entries. On a rebuild, new list instances replace the old ones, so references taken
		/// earlier keep the old contents.
		/// </summary>
		public async Task BuildPTAppr(bool forceRebuild)
		{
			if (!forceRebuild)
			{
				if (this.RawWpts != null && this.RawWpts.Count > 0 && this.FixedWpts != null && this.FixedWpts.Count > 0)
				{
					return;
				}
			}
			this.RawWpts = new List<Wpt>();
			this.FixedWpts = new List<Wpt>();
			this.OrderedWpts = new List<Wpt>();
			this.MissedApproachWpts = new List<Wpt>();
			this.StepDownFixes = new List<Wpt>();
			if (this.Type == ApproachType.Visual)
			{
				if (this.AssignedApproachRWY == null)
				{
					if (this._Airport != null)
					{
						this.AssignedApproachRWY = this._Airport.VFRArrivalRunway;
					}
				}
				if (this.AssignedApproachRWY != null)
				{
					TrafficPattern visualApproach = this.AssignedApproachRWY.StraightInPattern;
					if (visualApproach != null && visualApproach.ActiveWaypoints != null)
					{
						// RemoveAll changes the pattern's own ActiveWaypoints list, and the same
						// Wpt objects then end up shared by all four approach lists.
						visualApproach.ActiveWaypoints.RemoveAll((Wpt x) => !x.IsTargetWpt);
						this.StepDownFixes.AddRange(visualApproach.ActiveWaypoints);
						this.RawWpts.AddRange(visualApproach.ActiveWaypoints);
						this.FixedWpts.AddRange(visualApproach.ActiveWaypoints);
						this.OrderedWpts.AddRange(visualApproach.ActiveWaypoints);
					}
				}
				return;
			}
			if (this.Type == ApproachType.VFRPattern)
			{
				if (this.AssignedApproachRWY == null)
				{
					if (this._Airport != null)
					{
						this.AssignedApproachRWY = this._Airport.VFRArrivalRunway;
					}
				}
				if (this.AssignedApproachRWY != null)
				{
					TrafficPattern vfrPattern = this.AssignedApproachRWY.VFRPattern;
					if (vfrPattern != null && vfrPattern.ActiveWaypoints != null)
					{
						vfrPattern.ActiveWaypoints.RemoveAll((Wpt x) => !x.IsTargetWpt);
						this.StepDownFixes.AddRange(vfrPattern.ActiveWaypoints);
						this.RawWpts.AddRange(vfrPattern.ActiveWaypoints);
						this.FixedWpts.AddRange(vfrPattern.ActiveWaypoints);
						this.OrderedWpts.AddRange(vfrPattern.ActiveWaypoints);
					}
				}
				return;
			}
			// MissedApproachStartIndex must have a value. Example with 8 legs and index 5: the
			// missed legs are GetRange(4, 4), legs 4 to 7, and the main legs are GetRange(0, 5),
			// legs 0 to 4, so leg 4 is in both. When the index is not below Legs.Count, there are
			// no missed legs.
			long index = this.MissedApproachStartIndex.Value;
			List<TERPLeg> missedApproachLegs = new List<TERPLeg>();
			if ((int)index < this.Legs.Count)
			{
				missedApproachLegs = this.Legs.GetRange((int)index - 1, this.Legs.Count - (int)index + 1);
			}
			List<TERPLeg> mainApproachLegs = this.Legs.GetRange(0, (int)index);
			List<Wpt> proceduralWpts = new List<Wpt>();
			if (this.ActiveTransition != null)
			{
				this.ActiveTransition.Build(true);
				// The transition's last named fix repeats the approach's first leg, so that fix is
				// dropped from NamedWpts. The final FullWpts entry is dropped as well, keeping the
				// join from appearing twice.
				if (this.ActiveTransition.NamedWpts.Last().Identifier == this.Legs.First().Identifier)
				{
					this.ActiveTransition.NamedWpts.RemoveAt(this.ActiveTransition.NamedWpts.Count - 1);
					this.ActiveTransition.FullWpts.RemoveAt(this.ActiveTransition.FullWpts.Count - 1);
				}
				this.RawWpts.AddRange(this.ActiveTransition.FullWpts);
				this.FixedWpts.AddRange(this.ActiveTransition.NamedWpts);
				proceduralWpts.Clear();
			}
			ProcedureRoute processor = new ProcedureRoute();
			try
			{
				proceduralWpts.AddRange(processor.BuildProcedureRoute(mainApproachLegs, this._Airport, WptOwnerType.APPR, null));
			}
			finally
			{
				if (processor != null)
				{
					processor.Dispose();
				}
			}
			foreach (Wpt process in proceduralWpts)
			{
				process.zIndex = 41;
				process.Owner = this;
				process.OwnerType = WptOwnerType.APPR;
				process.ViaType = RouteVia.viaApproach;
				if (process.Position != null)
				{
					if (!process.Position.IsEmpty)
					{
						// Track and distance are measured only from a previous raw point with a
						// different identifier. A fix with IsTrackFixed keeps its published track
						// and only gets a new distance.
						if (this.RawWpts.Count > 0 && this.RawWpts.Last().Identifier != process.Identifier)
						{
							if (!process.IsTrackFixed)
							{
								process.Track = this.RawWpts.Last().Position.BearingToMag(process.Position, this._Airport.MagVariation);
							}
							process.TrackDistance = this.RawWpts.Last().Position.DistanceTo(process.Position);
						}
						this.RawWpts.Add(process);
						// Unnamed points and arc-segment points go to RawWpts only.
						if (!string.IsNullOrEmpty(process.Identifier) && !process.isArcSeg)
						{
							if (this.FixedWpts.Count > 0)
							{
								if (this.FixedWpts.Last().Identifier == process.Identifier)
								{
									TERPLeg tag = process.Tag as TERPLeg;
									// When the same fix comes twice in a row, the earlier copy is
									// replaced only if the new point's leg has SpecialWaypoint
									// above zero. A missing tag compares as false, so both copies
									// stay.
									if (((tag != null) ? tag.SpecialWaypoint : null) > 0L)
									{
										this.FixedWpts.RemoveLast<Wpt>();
									}
								}
							}
							this.FixedWpts.Add(process);
							this.OrderedWpts.Add(process);
						}
					}
				}
			}
			if (this.FixedWpts.Count > 0)
			{
				// A final runway fix is renamed to "<icao>_RWxx_<name>" unless the last raw point
				// already starts with the ICAO code.
				if (this.FixedWpts.Last().Identifier.StartsWith("RW"))
				{
					if (!this.RawWpts.Last().Identifier.StartsWith(this._Airport.IcaoCode))
					{
						this.FixedWpts.Last().Identifier = this._Airport.IcaoCode + "_" + this.FixedWpts.Last().Identifier + "_" + this._Airport.Name;
					}
				}
				else if (!this.FixedWpts.Last().Identifier.Contains("RW"))
				{
					// No runway in the last fix's name: a runway waypoint is created, linked after
					// that fix, and given track and distance from it.
					Wpt rwptP = new Wpt(this._Runway, false);
					if (!rwptP.Identifier.StartsWith(this._Airport.IcaoCode))
					{
						rwptP.Identifier = this._Airport.IcaoCode + "_" + rwptP.Identifier + "_" + this._Airport.Name;
					}
					rwptP.ViaType = RouteVia.viaApproach;
					rwptP.PreviousWaypoint = this.FixedWpts.Last();
					rwptP.OwnerType = WptOwnerType.APPR;
					rwptP.Owner = this;
					this.FixedWpts.Last().NextWaypoint = rwptP;
					rwptP.Track = Geo.GetMagneticCourseDegrees(rwptP.PreviousWaypoint.Position, rwptP.Position, this._Airport.MagVariation);
					rwptP.TrackDistance = rwptP.GetDistanceTo(rwptP.PreviousWaypoint.Position);
					this.FixedWpts.Add(rwptP);
					this.OrderedWpts.Add(rwptP);
				}
			}
			if (this.RawWpts.Count > 0)
			{
				// When the last raw point is the same object as the last fix and was already
				// renamed, it no longer starts with "RW" but still contains it, so neither branch
				// runs.
				if (this.RawWpts.Last().Identifier.StartsWith("RW"))
				{
					this.RawWpts.Last().Identifier = this._Airport.IcaoCode + "_" + this.RawWpts.Last().Identifier + "_" + this._Airport.Name;
				}
				else if (!this.RawWpts.Last().Identifier.Contains("RW"))
				{
					Wpt rwptR = new Wpt(this._Runway, false);
					rwptR.Identifier = this._Airport.IcaoCode + "_" + rwptR.Identifier + "_" + this._Airport.Name;
					rwptR.ViaType = RouteVia.viaApproach;
					rwptR.OwnerType = WptOwnerType.APPR;
					rwptR.Owner = this;
					rwptR.PreviousWaypoint = this.RawWpts.Last();
					this.RawWpts.Last().NextWaypoint = rwptR;
					rwptR.Track = Geo.GetMagneticCourseDegrees(rwptR.PreviousWaypoint.Position, rwptR.Position, this._Airport.MagVariation);
					rwptR.TrackDistance = rwptR.GetDistanceTo(rwptR.PreviousWaypoint.Position);
					this.RawWpts.Add(rwptR);
				}
			}
			proceduralWpts.Clear();
			if (missedApproachLegs.Count > 0)
			{
				ProcedureRoute missedProcessor = new ProcedureRoute();
				try
				{
					// Missed legs that do not begin at this runway get a leading initial fix at
					// the opposite runway's position, or at the runway midpoint when there is no
					// opposite runway.
					if (!missedApproachLegs[0].Identifier.StartsWith(this._Runway.Name))
					{
						TERPLeg aptLeg = new TERPLeg(ARINC424LegType.IF_InitialFix, (this._Runway.OppositeRunway != null) ? this._Runway.OppositeRunway.Position : this._Runway.MidPosition)
						{
							Identifier = this._Airport.IcaoCode + "_" + this._Runway.Name + "_" + this._Airport.DisplayName
						};
						missedApproachLegs.Insert(0, aptLeg);
					}
					List<Wpt> procWpts = missedProcessor.BuildProcedureRoute(missedApproachLegs, this._Airport, WptOwnerType.APPR, this);
					proceduralWpts.AddRange(procWpts);
				}
				finally
				{
					if (missedProcessor != null)
					{
						missedProcessor.Dispose();
					}
				}
			}
			// Drops a leading airport point when the next point is a runway, so the missed segment
			// does not start twice at the field.
			if (proceduralWpts.Count > 1 && proceduralWpts[0].Identifier.StartsWith(this._Airport.IcaoCode) && proceduralWpts[1].Identifier.StartsWith("RW"))
			{
				proceduralWpts.RemoveAt(0);
			}
			using (List<Wpt>.Enumerator missedWptEnumerator = proceduralWpts.GetEnumerator())
			{
				while (missedWptEnumerator.MoveNext())
				{
					Wpt missedWpt = missedWptEnumerator.Current;
					missedWpt.zIndex = 41;
					missedWpt.Owner = this;
					missedWpt.OwnerType = WptOwnerType.APPR;
					missedWpt.ViaType = RouteVia.viaMissedApproach;
					missedWpt.MissedApproach = true;
					if (missedWpt.Position != null && !missedWpt.Position.IsEmpty)
					{
						// Unlike the main loop, track and distance are set even when the previous
						// point has the same identifier.
						if (this.RawWpts.Count > 0)
						{
							if (!missedWpt.IsTrackFixed)
							{
								missedWpt.Track = this.RawWpts.Last().Position.BearingToMag(missedWpt.Position, this._Airport.MagVariation);
							}
							missedWpt.TrackDistance = this.RawWpts.Last().Position.DistanceTo(missedWpt.Position);
						}
						this.RawWpts.Add(missedWpt);
						this.MissedApproachWpts.Add(missedWpt);
					}
				}
			}
			// Procedure-turn points leave FixedWpts only; they stay in RawWpts.
			this.FixedWpts.RemoveAll((Wpt x) => x.IsProcTurnPoint);
			// The loop walks backwards so that index j+1 is already resolved. A fix without an
			// "at" constraint takes its TopAltitude, and an "at" fix copies the next fix's target.
			// Example: a last fix with top 2000 gets target 2000, and an "at" fix before it then
			// gets 2000 too. A final "at" fix keeps its own target.
			for (int j = this.FixedWpts.Count - 1; j >= 0; j--)
			{
				if (this.FixedWpts[j].AltitudeConstraint != AltitudeConstraint.at)
				{
					this.FixedWpts[j].TargetAltitude = this.FixedWpts[j].TopAltitude;
				}
				else if (j < this.FixedWpts.Count - 1)
				{
					this.FixedWpts[j].TargetAltitude = this.FixedWpts[j + 1].TargetAltitude;
				}
			}
		}
	}
}
