/*
 * Turns raw ATC data such as altimeter readings, altitudes, controllers, airports, procedures,
 * headings, runways and squawk codes into ATCInfo records, each built from a title, a value text
 * and an ATCInfoType category. Every builder method is static and follows one shape: null, empty
 * or zero input yields an ATCInfo whose value is the fixed text from key 9534, and any other input
 * is formatted into the value. Titles and suffixes come from
 * ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0 by integer key. Altitude
 * values depend on shared state in DataMgr.userAcft and ATCMgr, so results can change between
 * calls with identical arguments.
 */
using System;
using System.Linq;
using P2ADataLinq;

namespace A {
	internal class ATCInfoBuilder {
		/// <summary>
		/// Instances hold no state, since every builder below is static and callers use the class
		/// name directly.
		/// </summary>
		public ATCInfoBuilder()
		{
		}

		/// <summary>
		/// Normalizes the altimeter text according to AppSettings.UnitsOfMeasure, and picks the
		/// title to match those units.
		/// </summary>
		internal static P2ADataLinq.ATCInfo AltimeterInfo(string altimeter)
		{
			// Null, empty, and text equal to key 22573's value all drop to the fallback below, so
			// only real readings reach the padding logic.
			if (!string.IsNullOrEmpty(altimeter) && !(altimeter == ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(22573)))
			{
				// The English title is the default and is replaced in the metric branch, so the
				// fallback at the end shares this English title.
				string title = ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(10492);
				if (P2ADataLinq.AppSettings.UnitsOfMeasure == P2ADataLinq.P2AEnums.InternationalUnitValue.English)
				{
					// Only strings shorter than five characters are touched; longer ones pass
					// through unchanged.
					if (altimeter.Length < 5)
					{
						// Exactly two characters get the key 22617 suffix appended, while lengths
						// one, three or four without a dot stay as they are.
						if (altimeter.Length == 2)
						{
							altimeter += ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(22617);
						}
						else if (altimeter.Contains('.'))
						{
							// Adds trailing zeros up to five characters, e.g. "29.9" becomes
							// "29.90" and "30." becomes "30.00".
							altimeter = altimeter.PadRight(5, '0');
						}
					}
				}
				else
				{
					if (altimeter.Length < 4)
					{
						// Adds leading zeros up to four characters, e.g. "998" becomes "0998";
						// four or more characters are left alone.
						altimeter = altimeter.PadLeft(4, '0');
					}
					title = ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(36415);
				}
				return new P2ADataLinq.ATCInfo(title, altimeter, P2ADataLinq.ATCInfoType.Weather);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(10492), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Weather);
		}

		internal static P2ADataLinq.ATCInfo AltitudeInfo(double? altitude)
		{
			// Zero counts as missing just like null, so an altitude of exactly 0 shows the
			// fallback value.
			if (altitude != null && altitude != 0.0)
			{
				// The raw value goes through Helper.RoundAltitude with a step of 100 and the user
				// aircraft's current transition altitude, so the displayed number depends on that
				// shared aircraft state at call time.
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68017), P2ADataLinq.Helper.RoundAltitude((double)altitude, 100, P2ADataLinq.Data.DataMgr.userAcft.CurrentTransitionAltitude).ToString(), P2ADataLinq.ATCInfoType.Altitude);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68017), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Altitude);
		}

		/// <summary>
		/// Formats like AltitudeInfo, but takes its input from the shared ATCMgr.AssignedAltitude
		/// rather than a parameter.
		/// </summary>
		internal static P2ADataLinq.ATCInfo AssignedAltitudeInfo()
		{
			double? assignedAltitude = P2ADataLinq.ATCMgr.AssignedAltitude;
			if (assignedAltitude != 0.0)
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68017), P2ADataLinq.Helper.RoundAltitude((double)assignedAltitude, 100, P2ADataLinq.Data.DataMgr.userAcft.CurrentTransitionAltitude).ToString(), P2ADataLinq.ATCInfoType.Altitude);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(68017), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Altitude);
		}

		internal static P2ADataLinq.ATCInfo WaypointAltitudeInfo(P2ADataLinq.Data.Wpt waypoint)
		{
			// The waypoint's own TargetAltitudeString is used as is, with no RoundAltitude step,
			// unlike the other altitude builders.
			if (waypoint != null && waypoint.TargetAltitude != 0)
			{
				return new P2ADataLinq.ATCInfo(waypoint.Identifier + ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110773), waypoint.TargetAltitudeString, P2ADataLinq.ATCInfoType.Altitude);
			}
			// With a null waypoint the null-conditional yields null, which concatenates as empty,
			// so the title becomes just the key 110773 suffix.
			return new P2ADataLinq.ATCInfo(waypoint?.Identifier + ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110773), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Altitude);
		}

		internal static P2ADataLinq.ATCInfo ProcedureInfo(string procedure)
		{
			if (string.IsNullOrEmpty(procedure))
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41033), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Procedure);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41033), procedure, P2ADataLinq.ATCInfoType.Procedure);
		}

		/// <summary>
		/// A present controller gets title key 110782, while a missing one gets key 98149, the same
		/// title ControllerInfo uses.
		/// </summary>
		internal static P2ADataLinq.ATCInfo HandoffControllerInfo(P2ADataLinq.DataModel.ATCController controller)
		{
			if (controller == null)
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(98149), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Controller);
			}
			// The value is the controller's ShortFreqAndName text.
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110782), controller.ShortFreqAndName, P2ADataLinq.ATCInfoType.Controller);
		}

		internal static ATCInfo ControllerInfo(P2ADataLinq.DataModel.ATCController controller)
		{
			if (controller == null)
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(98149), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Controller);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(98149), controller.ShortFreqAndName, P2ADataLinq.ATCInfoType.Controller);
		}

		internal static P2ADataLinq.ATCInfo AirportInfo(string airport)
		{
			if (string.IsNullOrEmpty(airport))
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42397), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Airport);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(42397), airport, P2ADataLinq.ATCInfoType.Airport);
		}

		internal static P2ADataLinq.ATCInfo AlternateAirportInfo(string airport)
		{
			if (string.IsNullOrEmpty(airport))
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110809), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Airport);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110809), airport, P2ADataLinq.ATCInfoType.Airport);
		}

		internal static P2ADataLinq.ATCInfo WaypointInfo(string waypoint)
		{
			if (string.IsNullOrEmpty(waypoint))
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110832), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Waypoint);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110832), waypoint, P2ADataLinq.ATCInfoType.Waypoint);
		}

		/// <summary>
		/// Shared builder for numeric quantities: the caller supplies the title, the category and
		/// how many decimals to keep.
		/// </summary>
		internal static P2ADataLinq.ATCInfo QuantityInfo(double? value, int decimals, string label, P2ADataLinq.ATCInfoType infoType)
		{
			if (value != null && value != 0.0)
			{
				// The suffix is chosen from the unrounded value, so 1.96 with one decimal prints
				// "2" but still takes the key 110856 suffix; any value below 2.0, negatives
				// included, takes that suffix. Math.Round's default rounds midpoints to even, e.g.
				// 2.5 with zero decimals gives 2, and ToString follows the current culture.
				return new P2ADataLinq.ATCInfo(label, Math.Round((double)value, decimals).ToString() + ((value < 2.0) ? ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110856) : ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110845)), infoType);
			}
			return new P2ADataLinq.ATCInfo(label, ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), infoType);
		}

		internal static P2ADataLinq.ATCInfo HeadingInfo(int? heading)
		{
			// A heading of 0 is treated as missing and never reaches NormalizedHeading.
			if (heading != null && heading != 0)
			{
				// Helper.NormalizedHeading is applied to the raw integer before it becomes text.
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41734), P2ADataLinq.Helper.NormalizedHeading((int)heading).ToString(), P2ADataLinq.ATCInfoType.Heading);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(41734), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Heading);
		}

		internal static P2ADataLinq.ATCInfo PatternInfo(string pattern)
		{
			if (string.IsNullOrEmpty(pattern))
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110865), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Pattern);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110865), pattern, P2ADataLinq.ATCInfoType.Pattern);
		}

		internal static P2ADataLinq.ATCInfo TargetAltitudeInfo(double? altitude)
		{
			// Same rounding path as AltitudeInfo, only under the key 110888 title.
			if (altitude != null && altitude != 0.0)
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110888), P2ADataLinq.Helper.RoundAltitude((double)altitude, 100, P2ADataLinq.Data.DataMgr.userAcft.CurrentTransitionAltitude).ToString(), P2ADataLinq.ATCInfoType.Altitude);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110888), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Altitude);
		}

		/// <summary>
		/// A null runway gives the fallback, otherwise the runway's Name becomes the value.
		/// </summary>
		internal static P2ADataLinq.ATCInfo RunwayInfo(P2ADataLinq.DataModel.Runway runway)
		{
			if (runway == null)
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(25454), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Runway);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(25454), runway.Name, P2ADataLinq.ATCInfoType.Runway);
		}

		internal static P2ADataLinq.ATCInfo SquawkInfo(string squawkCode)
		{
			if (string.IsNullOrEmpty(squawkCode))
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110911), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Squawkcode);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110911), squawkCode, P2ADataLinq.ATCInfoType.Squawkcode);
		}

		/// <summary>
		/// A null SID gives the fallback, otherwise sid.Name is shown; the category is Procedure,
		/// the same as ProcedureInfo and ArrivalProcedureInfo, and only the title key tells the
		/// three apart.
		/// </summary>
		internal static P2ADataLinq.ATCInfo SidInfo(P2ADataLinq.Data.SID sid)
		{
			if (sid == null)
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110924), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Procedure);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110924), sid.Name, P2ADataLinq.ATCInfoType.Procedure);
		}

		/// <summary>
		/// Same empty check as ProcedureInfo, but under the key 110931 title.
		/// </summary>
		internal static P2ADataLinq.ATCInfo ArrivalProcedureInfo(string procedure)
		{
			if (string.IsNullOrEmpty(procedure))
			{
				return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110931), ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9534), P2ADataLinq.ATCInfoType.Procedure);
			}
			return new P2ADataLinq.ATCInfo(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(110931), procedure, P2ADataLinq.ATCInfoType.Procedure);
		}
	}
}
