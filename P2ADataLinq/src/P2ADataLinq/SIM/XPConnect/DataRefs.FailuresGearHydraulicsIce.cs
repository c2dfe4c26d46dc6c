/*
 * Supplies a catalogue of simulator failure datarefs, one static property per dataref path under
 * sim/operation/failures, covering landing gear, flaps, tires, bleed air and pressurization,
 * hydraulics, throttle and propeller controls, and ice protection. Every getter builds a new
 * DataRefElement from four values: the path string, the unit label "enum", a human-readable legend
 * of the integer codes, and the shared DefaultFrequency. The properties hold no state of their
 * own, so they can be read in any order and as often as needed. Callers pick the property and hand
 * the element on; the path string is what names the value, and the other fields only describe it.
 */
namespace P2ADataLinq.SIM.XPConnect
{
	public sealed partial class DataRefs
	{
		/// <summary>
		/// Property names follow the last path segment in PascalCase with underscores removed, so
		/// rel_lagear2 becomes RelLagear2; renaming a property breaks callers but leaves the
		/// dataref itself unchanged.
		/// </summary>
		public static DataRefElement OperationFailuresRelLagear2
		{
			// A new element is created on every read, so a caller that changes the returned object
			// never affects what the next read of this property returns.
			get
			{
				// Only DataRef, Units, Description and Frequency are set by the object
				// initializer; any other members of DataRefElement keep whatever defaults its
				// constructor gives them.
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_lagear2",
					Units = "enum",
					Description = "The left main gear eats it.  6=jammed 5=doesn't_extend1of3 4=doesn't_extend2of3 3=doesn't_extend_3of3 2=doesn't_retract 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Same value legend as the left gear entry, so one decoder can serve all gear paths; only
		/// the path and the wording of the position differ.
		/// </summary>
		public static DataRefElement OperationFailuresRelLagear3
		{
			get
			{
				// DefaultFrequency is an unqualified name resolved within DataRefs and is read
				// anew on each get rather than stored when the type loads.
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_lagear3",
					Units = "enum",
					Description = "The Center main gear eats it.  6=jammed 5=doesn't_extend1of3 4=doesn't_extend2of3 3=doesn't_extend_3of3 2=doesn't_retract 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// A reading of 0 on this path means the right main gear is ok, and 1 means it is broken,
		/// per the legend in Description.
		/// </summary>
		public static DataRefElement OperationFailuresRelLagear4
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_lagear4",
					Units = "enum",
					Description = "The Right main gear eats it.  6=jammed 5=doesn't_extend1of3 4=doesn't_extend2of3 3=doesn't_extend_3of3 2=doesn't_retract 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Shares the gear legend even though the description speaks of the gear doors, so a
		/// decoder should treat it the same as the other lagear entries.
		/// </summary>
		public static DataRefElement OperationFailuresRelLagear5
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_lagear5",
					Units = "enum",
					Description = "The gear doors eats it (can't close) 6=jammed 5=doesn't_extend1of3 4=doesn't_extend2of3 3=doesn't_extend_3of3 2=doesn't_retract 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Flap and actuator failures run from rel_collapse1 to rel_collapse10; every one of the
		/// ten uses the legend running from 0=ok to 6=jam_occasion.
		/// </summary>
		public static DataRefElement OperationFailuresRelCollapse1
		{
			get
			{
				// Units is "enum" here as in every entry in this file, meaning the dataref carries
				// an integer code to look up in Description and not a physical quantity.
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse1",
					Units = "enum",
					Description = "LE flap actuator.  6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Descriptions can repeat between collapse entries, so the path string, not the text, is
		/// what tells two entries apart.
		/// </summary>
		public static DataRefElement OperationFailuresRelCollapse2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse2",
					Units = "enum",
					Description = "Inboard flaps 6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelCollapse3
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse3",
					Units = "enum",
					Description = "Inboard flaps 6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// A code of 3 on this path reads as jams_up and 4 as jams_down in the shared flap legend.
		/// </summary>
		public static DataRefElement OperationFailuresRelCollapse4
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse4",
					Units = "enum",
					Description = "Outboard flaps 6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelCollapse5
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse5",
					Units = "enum",
					Description = "Outboard flaps 6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelCollapse6
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse6",
					Units = "enum",
					Description = "Outboard flaps 6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelCollapse7
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse7",
					Units = "enum",
					Description = "Inboard flaps 6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Centre flap actuator entry; its legend is the same seven-value list as the other
		/// collapse paths.
		/// </summary>
		public static DataRefElement OperationFailuresRelCollapse8
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse8",
					Units = "enum",
					Description = "Centre flap actuator 6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelCollapse9
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse9",
					Units = "enum",
					Description = "Outboard flaps 6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Highest-numbered collapse entry in this file; its legend matches rel_collapse9.
		/// </summary>
		public static DataRefElement OperationFailuresRelCollapse10
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_collapse10",
					Units = "enum",
					Description = "Outboard flaps 6=jam_occasion 5=jammed 4=jams_down 3=jams_up 2=floats_up_w/hydr 1=broken 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}


		/// <summary>
		/// Tire failures use paths rel_tire1 through rel_tire5 with one shared legend where 0=fine
		/// and 1=blowout, and the tls_ codes take 2 through 6.
		/// </summary>
		public static DataRefElement OperationFailuresRelTire1
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_tire1",
					Units = "enum",
					Description = "Failure of nose tire: 6=tls_20 5=tls_30 4=tls_40 3=tls_50 2=tls_60 1=blowout 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Left main tire; its path number sits one above the nose tire's, in the same order as the
		/// gear entries.
		/// </summary>
		public static DataRefElement OperationFailuresRelTire2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_tire2",
					Units = "enum",
					Description = "Failure of left main tire: 6=tls_20 5=tls_30 4=tls_40 3=tls_50 2=tls_60 1=blowout 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelTire3
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_tire3",
					Units = "enum",
					Description = "Failure of centre main tire: 6=tls_20 5=tls_30 4=tls_40 3=tls_50 2=tls_60 1=blowout 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelTire4
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_tire4",
					Units = "enum",
					Description = "Failure of right main tire: 6=tls_20 5=tls_30 4=tls_40 3=tls_50 2=tls_60 1=blowout 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The path is a tire path while the text speaks of antiskid brakes; whatever reads this
		/// element gets the path string, not the description.
		/// </summary>
		public static DataRefElement OperationFailuresRelTire5
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_tire5",
					Units = "enum",
					Description = "Antiskid brakes eat it: 6=tls_20 5=tls_30 4=tls_40 3=tls_50 2=tls_60 1=blowout 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Three-code legend: 0=fine, 1 holds cockpit temperatures high, 2 leaves them at the last
		/// setting.
		/// </summary>
		public static DataRefElement OperationFailuresRelHVAC
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_HVAC",
					Units = "enum",
					Description = "Failure of temp control in cockpit: 2=jammed: temps in cockpit stabilish on last setting  1=heat: temps in the cockpit are always HIGH  0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Left and right bleed-air entries share a legend where 0=fine, 1=blocked and 2=xbleeds.
		/// </summary>
		public static DataRefElement OperationFailuresRelBleedAirLft
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_bleed_air_lft",
					Units = "enum",
					Description = "Left engine bleed air: 2=xbleeds 1=blocked 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelBleedAirRgt
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_bleed_air_rgt",
					Units = "enum",
					Description = "Right engine bleed air: 2=xbleeds 1=blocked 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The escaped quotes inside Description are C# string escapes; the stored text holds plain
		/// double quotes around APU dies.
		/// </summary>
		public static DataRefElement OperationFailuresRelAPUPress
		{
			get
			{
				// Legend runs upward from 0=fine through bleed1, bleed2 and bleed3, so a larger
				// code here means a later bleed stage.
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_APU_press",
					Units = "enum",
					Description = "APU (air supply) pressurization.  This is in case the \"APU dies.\" 0=fine 1=bleed1 2=bleed2 3=bleed3",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Slow and fast depressurization share one legend: a code of 2, for example, reads as
		/// lose90% on either path.
		/// </summary>
		public static DataRefElement OperationFailuresRelDepresSlow
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_depres_slow",
					Units = "enum",
					Description = "Cabin depress slowly.  0=fine 1=lose50% 2=lose90% 3=lose 100%",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelDepresFast
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_depres_fast",
					Units = "enum",
					Description = "Cabin depress fast.  0=fine 1=lose50% 2=lose90% 3=lose 100%",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The electric pump entry and the engine-driven pump entries rel_hydpmp through
		/// rel_hydpmp8 all use the same legend, where T marks the tail hook side.
		/// </summary>
		public static DataRefElement OperationFailuresRelHydpmpEle
		{
			get
			{
				// A code of 3 decodes as 50%__T, the 50% entry on the tail hook side, while 4 is
				// 50%__0.
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydpmp_ele",
					Units = "enum",
					Description = "Hydraulic electric pump.  6=32%_0 5=32%_T 4=50%__0 3=50%__T 2=70%_0 1=70%_T 0=ok  T = tail hook side",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Engine-driven pump paths begin with an unnumbered rel_hydpmp and go on from rel_hydpmp2
		/// to rel_hydpmp8, so the property suffix tracks the path suffix exactly.
		/// </summary>
		public static DataRefElement OperationFailuresRelHydpmp
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydpmp",
					Units = "enum",
					Description = "Engine driven hydraulic pump.  6=32%_0 5=32%_T 4=50%__0 3=50%__T 2=70%_0 1=70%_T 0=ok  T = tail hook side",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelHydpmp2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydpmp2",
					Units = "enum",
					Description = "Engine driven hydraulic pump.  6=32%_0 5=32%_T 4=50%__0 3=50%__T 2=70%_0 1=70%_T 0=ok  T = tail hook side",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelHydpmp3
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydpmp3",
					Units = "enum",
					Description = "Engine driven hydraulic pump.  6=32%_0 5=32%_T 4=50%__0 3=50%__T 2=70%_0 1=70%_T 0=ok  T = tail hook side",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Same pump legend as the other engine-driven entries.
		/// </summary>
		public static DataRefElement OperationFailuresRelHydpmp4
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydpmp4",
					Units = "enum",
					Description = "Engine driven hydraulic pump.  6=32%_0 5=32%_T 4=50%__0 3=50%__T 2=70%_0 1=70%_T 0=ok  T = tail hook side",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelHydpmp5
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydpmp5",
					Units = "enum",
					Description = "Engine driven hydraulic pump.  6=32%_0 5=32%_T 4=50%__0 3=50%__T 2=70%_0 1=70%_T 0=ok  T = tail hook side",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelHydpmp6
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydpmp6",
					Units = "enum",
					Description = "Engine driven hydraulic pump.  6=32%_0 5=32%_T 4=50%__0 3=50%__T 2=70%_0 1=70%_T 0=ok  T = tail hook side",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelHydpmp7
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydpmp7",
					Units = "enum",
					Description = "Engine driven hydraulic pump.  6=32%_0 5=32%_T 4=50%__0 3=50%__T 2=70%_0 1=70%_T 0=ok  T = tail hook side",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Last engine-driven pump path in this file; its legend matches rel_hydpmp7.
		/// </summary>
		public static DataRefElement OperationFailuresRelHydpmp8
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydpmp8",
					Units = "enum",
					Description = "Engine driven hydraulic pump.  6=32%_0 5=32%_T 4=50%__0 3=50%__T 2=70%_0 1=70%_T 0=ok  T = tail hook side",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The two leak paths share a legend where 2=slow, 1=fast and 0=fine, so a higher code does
		/// not mean a faster leak here.
		/// </summary>
		public static DataRefElement OperationFailuresRelHydleak
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydleak",
					Units = "enum",
					Description = "Hydraulic leak causes pressure low all systems, gradually leaks away 2=slow 1=fast 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelHydleak2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydleak2",
					Units = "enum",
					Description = "Hydraulic leak causes pressure low all systems, gradually leaks away 2=slow 1=fast 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Description here holds no value legend, so code meanings for this path cannot be read
		/// from the element itself.
		/// </summary>
		public static DataRefElement OperationFailuresRelHydoverp
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydoverp",
					Units = "enum",
					Description = "Hydraulic pressure goes too high, the system keeps working",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Like rel_hydoverp, this Description states an effect but lists no codes.
		/// </summary>
		public static DataRefElement OperationFailuresRelHydoverp2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_hydoverp2",
					Units = "enum",
					Description = "Hydraulic hose burts - all systems die immediately, you can't get them back",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Stuck-low and stuck-high throttle entries share one legend running from 0=i to 6=i_o4.
		/// </summary>
		public static DataRefElement OperationFailuresRelThrotLo
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_throt_lo",
					Units = "enum",
					Description = "Throttle gets stuck low, then fuel controls.  6=i_o4 5=i_o3 4=i_o2 3=i_t4 2=i_t3 1=i_t2 0=i",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelThrotHi
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_throt_hi",
					Units = "enum",
					Description = "Throttle gets stuck high, then fuel controls.  6=i_o4 5=i_o3 4=i_o2 3=i_t4 2=i_t3 1=i_t2 0=i",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Fuel-control throttle failures; 1=jam_cutoff and 6=jammed are different codes in this
		/// legend.
		/// </summary>
		public static DataRefElement OperationFailuresRelFcThr
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_fc_thr",
					Units = "enum",
					Description = "Fuel control: throttle eats it  6=jammed 5=doesn't_respond 4=lazy 3=much_lag 2=reverse 1=jam_cutoff 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Prop sync legend puts the i_hi codes at 1 and 2 and the i_slow codes at 3 through 6.
		/// </summary>
		public static DataRefElement OperationFailuresRelPropSync
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_prop_sync",
					Units = "enum",
					Description = "Prop Sync.  6=i_slow1 5=i_slow2 4=i_slow3 3=i_slow4 2=i_hi1 1=i_hi2 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// In this legend 1 means no_reverse and 6 means stk_fine, with the min_deg values between
		/// them.
		/// </summary>
		public static DataRefElement OperationFailuresRelFeather
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_feather",
					Units = "enum",
					Description = "Propeller che eats it.  6=stk_fine 5=min_deg_30 4=min_deg_39 3=min_deg_51 2=high_deg 1=no_reverse 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Legend codes 1 to 4 map in turn to 8, 4, 2 and 1, and 5 and 6 map to i1 and i2, so the
		/// code does not grow with the magnitude shown.
		/// </summary>
		public static DataRefElement OperationFailuresRelTrotor
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_trotor",
					Units = "enum",
					Description = "Turbine or compressor wheel is fucked.  6=i2 5=i1 4=1 3=2 2=4 1=8 0=0",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Wing anti-ice legend keeps code 6 as a blank placeholder in the text; codes 1 through 5
		/// name stuck and on or off cases by ground or flight.
		/// </summary>
		public static DataRefElement OperationFailuresRelAntice
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_antice",
					Units = "enum",
					Description = "Anti-icing system of wing gets fucked.  6=_________ 5=inflight_on 4=inflight_off 3=onground_on 2=onground_off 1=on_off_stuck 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Another entry whose Description gives no code list.
		/// </summary>
		public static DataRefElement OperationFailuresRelIceDetect
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_detect",
					Units = "enum",
					Description = "Ice detectorpoints the other way",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Left and right pitot heater entries share a legend where 0=ok, 1=jams_on and
		/// 2=state_chang.
		/// </summary>
		public static DataRefElement OperationFailuresRelIcePitotHeat1
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_pitot_heat1",
					Units = "enum",
					Description = "Left alternate pitot tube heater 2=state_chang 1=jams_on 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelIcePitotHeat2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_pitot_heat2",
					Units = "enum",
					Description = "Right alternate pitot tube heater 2=state_chang 1=jams_on 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The static port, AOA, window and leading-edge heater entries below use the same
		/// three-code legend as the pitot heaters.
		/// </summary>
		public static DataRefElement OperationFailuresRelIceStaticHeat
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_static_heat",
					Units = "enum",
					Description = "Left alternate static port heaters 2=state_chang 1=jams_on 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelIceStaticHeat2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_static_heat2",
					Units = "enum",
					Description = "Right alternate static port heaters 2=state_chang 1=jams_on 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The AOA heater pair follows the pitot pattern: the first entry has no numeric suffix and
		/// the second appends 2.
		/// </summary>
		public static DataRefElement OperationFailuresRelIceAOAHeat
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_AOA_heat",
					Units = "enum",
					Description = "Left AOA heater 2=state_chang 1=jams_on 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		public static DataRefElement OperationFailuresRelIceAOAHeat2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_AOA_heat2",
					Units = "enum",
					Description = "Left AOA heater 2=state_chang 1=jams_on 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Single window heater entry in this file, with the shared heater legend.
		/// </summary>
		public static DataRefElement OperationFailuresRelIceWindowHeat
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_window_heat",
					Units = "enum",
					Description = "Left window heater 2=state_chang 1=jams_on 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// The property name shortens surface to Surf while the path spells rel_ice_surface_boot,
		/// so searching by property name will not find the path string.
		/// </summary>
		public static DataRefElement OperationFailuresRelIceSurfBoot
		{
			get
			{
				// This legend differs from the heaters: 2=left, 1=right, 0=fine picks a side
				// instead of a failure mode.
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_surface_boot",
					Units = "enum",
					Description = "Rubber boot/ice shield rivets are gnawed by moths, plane shimmies 2=left 1=right 0=fine",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Leading-edge anti-ice entry; it uses the surface path spelling with the shortened Surf
		/// property name.
		/// </summary>
		public static DataRefElement OperationFailuresRelIceSurfHeat
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_surface_heat",
					Units = "enum",
					Description = "Leading edges anti-ice (left, right, stab) 2=state_chang 1=jams_on 0=ok",
					Frequency = DefaultFrequency
				};
			}
		}

		/// <summary>
		/// Final entry; identical to rel_ice_surface_heat except for the path suffix 2.
		/// </summary>
		public static DataRefElement OperationFailuresRelIceSurfHeat2
		{
			get
			{
				return new DataRefElement
				{
					DataRef = "sim/operation/failures/rel_ice_surface_heat2",
					Units = "enum",
					Description = "Leading edges anti-ice (left, right, stab) 2=state_chang 1=jams_on 0=ok",
					Frequency = DefaultFrequency
				};
			}

		}
	}
}
