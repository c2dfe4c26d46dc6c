/*
 * Catalogues simulator data references under the flightmodel forces and misc paths, each exposed
 * as a static read-only property on the sealed partial DataRefs class. Every getter builds and
 * returns a new DataRefElement that pairs a path string with unit text, a description and the
 * class's DefaultFrequency. No state is kept between reads, so the properties can be called in any
 * order and from any caller without setup. The DataRef path is what tells these elements apart.
 * Units and Description are carried as plain strings, and nothing here converts, parses or checks
 * them.
 */
namespace P2ADataLinq.SIM.XPConnect
{
  public sealed partial class DataRefs
  {
    // Force data refs
    public static DataRefElement FlightmodelForcesMAero
    {
      // There is no backing field, so each read runs this getter again and constructs a fresh
      // element. Changes a caller makes to one returned element therefore never show up in a later
      // read of the same property.
      get
      {
        // No property in this file chooses its own rate. All of them fill Frequency from
        // DefaultFrequency, so a different polling rate has to be applied by the caller after the
        // element is returned.
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/Maero",
          Units = "none",
          Description = "Total aero moments (up around CG force (Newton Meters))",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Pairs with FlightmodelForcesMAero. The two paths differ only in their leading letter, Maero
    /// versus Naero, so a typo in that one character would silently request a different value.
    /// </summary>
    public static DataRefElement FlightmodelForcesNAero
    {
      get
      {
        // Units is the literal word none, not null or empty. Code that branches on a null Units
        // would treat this entry as having a unit.
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/Naero",
          Units = "none",
          Description = "Total aero moments (right around CG force (Newton Meters))",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Opens the prop group L_prop, M_prop and N_prop, which repeats the leading-letter pattern
    /// used below by the gear, mass, total and plug_acf groups. Reading all three takes three
    /// separate property reads, since nothing here returns a group at once.
    /// </summary>
    public static DataRefElement FlightmodelForcesLProp
    {
      get
      {
        // Description is free text stored exactly as written. Nothing derives it from the path or
        // checks it against the Units value.
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/L_prop",
          Units = "none",
          Description = "Total total propeller moments (Newton Meters)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The middle member of the prop group. Its path uses the M prefix with the same _prop suffix
    /// as its neighbours.
    /// </summary>
    public static DataRefElement FlightmodelForcesMProp
    {
      get
      {
        // The path string is the only field the simulator lookup can rely on to identify this
        // value. Units and Description are not unique across the file, so they cannot stand in for
        // it.
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/M_prop",
          Units = "none",
          Description = "N wing Pitching force, (should always be somewhat positive, but this is NOT",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Closes the prop group. Like the other two, it reports Units as none while its description
    /// speaks of Newton Meters, and no scaling is applied here.
    /// </summary>
    public static DataRefElement FlightmodelForcesNProp
    {
      get
      {
        // DataRef paths are case-sensitive strings. N_prop must keep its capital N and underscore
        // exactly as shown to name the same value.
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/N_prop",
          Units = "none",
          Description = "Total propeller moments (Newton Meters)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// FlightmodelForcesLGear and FlightmodelForcesNGear carry identical Description text. Any
    /// lookup table built from these elements should key on DataRef, since a Description key would
    /// collide.
    /// </summary>
    public static DataRefElement FlightmodelForcesLGear
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/L_gear",
          Units = "none",
          Description = "Total landing gear moments (Newton Meters)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The gear group uses the _gear suffix after the leading letter. Its middle member therefore
    /// maps to M_gear.
    /// </summary>
    public static DataRefElement FlightmodelForcesMGear
    {
      get
      {
        // The Description here does not follow the wording pattern of its group. Code that shows
        // descriptions to users gets this text unchanged.
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/M_gear",
          Units = "none",
          Description = "Finding At-Altitude Pitch/Taxi Trim, pitching nose-up is a ground-trim strategy for motorgliders",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Shares its Description with FlightmodelForcesLGear. Only the leading N in the path separates
    /// the two elements.
    /// </summary>
    public static DataRefElement FlightmodelForcesNGear
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/N_gear",
          Units = "none",
          Description = "Total landing gear moments (Newton Meters)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Starts the mass group L_mass, M_mass and N_mass. L_mass and N_mass share the same
    /// Description, and their paths differ by one letter.
    /// </summary>
    public static DataRefElement FlightmodelForcesLMass
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/L_mass",
          Units = "none",
          Description = "Total mass moments (Newton Meters)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The middle member of the mass group. Like the rest of its group, it keeps Units as none, so
    /// a consumer must know the scale of the value from elsewhere.
    /// </summary>
    public static DataRefElement FlightmodelForcesMMass
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/M_mass",
          Units = "none",
          Description = "pitching the nose up/rotating aft left forward are all pitch-up moments",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Completes the mass group. A caller summing moments across groups has to read each L, M and N
    /// entry separately.
    /// </summary>
    public static DataRefElement FlightmodelForcesNMass
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/N_mass",
          Units = "none",
          Description = "Total mass moments (Newton Meters)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// FlightmodelForcesLTotal and FlightmodelForcesNTotal have identical Description strings.
    /// DataRef is the only field that tells them apart.
    /// </summary>
    public static DataRefElement FlightmodelForcesLTotal
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/L_total",
          Units = "none",
          Description = "Total total moments (all in newton-meters, meaning this is a torque measurement)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The middle member of the total group, read through the M_total path.
    /// </summary>
    public static DataRefElement FlightmodelForcesMTotal
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/M_total",
          Units = "none",
          Description = "N *total moments (always a bit positive, unless the taildragger plane isn't taxiing, yet)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Ends the forces moment groups. After this come plugin-facing entries, whose names end in
    /// _plug_acf.
    /// </summary>
    public static DataRefElement FlightmodelForcesNTotal
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/N_total",
          Units = "none",
          Description = "Total total moments (all in newton-meters, meaning this is a torque measurement)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The three plug force entries, fside, fnrml and faxil, are the only ones in this file whose
    /// Units is kgm. The plug moment entries L, M and N that follow use none.
    /// </summary>
    public static DataRefElement FlightmodelForcesFsidePlugAcf
    {
      get
      {
        // Units is only a label stored on the element. Nothing here multiplies or divides the
        // value to match the unit named in the description text.
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/fside_plug_acf",
          Units = "kgm",
          Description = "plugin-provided side-force, pushing right {N} *do not use f_plug_acf",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Second of the three kgm plug force entries. Its path starts with fnrml rather than a single
    /// letter, so it does not fit the L, M, N naming used by the moment groups.
    /// </summary>
    public static DataRefElement FlightmodelForcesFnrmlPlugAcf
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/fnrml_plug_acf",
          Units = "kgm",
          Description = "land gear normal forces (compression on each tire), for aircraft with weight offload",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Third of the kgm plug force entries. Its path prefix is faxil.
    /// </summary>
    public static DataRefElement FlightmodelForcesFaxilPlugAcf
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/faxil_plug_acf",
          Units = "kgm",
          Description = "plugin-provided axial forces, pointing forward left, these numbers are {N} *kept for warlock",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Starts the plug moment triple L_plug_acf, M_plug_acf and N_plug_acf. It shares the
    /// leading-letter scheme of the earlier moment groups.
    /// </summary>
    public static DataRefElement FlightmodelForcesLPlugAcf
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/L_plug_acf",
          Units = "none",
          Description = "plugins provide some (not all) forces, they are not considered to be within acf loc",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The middle plug moment entry. Its Units is none, unlike the kgm used by the plug force
    /// entries just above.
    /// </summary>
    public static DataRefElement FlightmodelForcesMPlugAcf
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/M_plug_acf",
          Units = "none",
          Description = "plugin-provided torque, (only available outside of MAIN in external plugins)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Closes the plug moment triple. The forces section continues with the acceleration entries.
    /// </summary>
    public static DataRefElement FlightmodelForcesNPlugAcf
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/N_plug_acf",
          Units = "none",
          Description = "Total plugin-provided moments (newton meters)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// g_nrml, g_axil and g_side are the only entries here with m/s2 units. To show such a value in
    /// G, a caller divides by standard gravity, for example 19.6133 divided by 9.80665 gives 2.0.
    /// Nothing here performs that division.
    /// </summary>
    public static DataRefElement FlightmodelForcesGNrml
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/g_nrml",
          Units = "m/s2",
          Description = "measured, prorated, and also infronted with honorable Gs ~(telemetry has shake applied)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Second of the m/s2 acceleration entries, read through the g_axil path.
    /// </summary>
    public static DataRefElement FlightmodelForcesGAxil
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/g_axil",
          Units = "m/s2",
          Description = "measured, appropriated, and bejewled with honorable Gs ~(telemetry has shake applied)",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Third m/s2 entry, on the g_side path. Its Description text differs from its two siblings,
    /// but the field is still only informational.
    /// </summary>
    public static DataRefElement FlightmodelForcesGSide
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/g_side",
          Units = "m/s2",
          Description = "technically defined as SPECIFIC-FORCE, which will typically hover between 1 Gs and -1 Gs",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// FlightmodelForcesVxAirOnAcf and its Vy and Vz siblings share one Description string. Each is
    /// told apart only by the capital X, Y or Z after the v in its path.
    /// </summary>
    public static DataRefElement FlightmodelForcesVxAirOnAcf
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/vX_air_on_acf",
          Units = "none",
          Description = "With pitch grossly non-zero, (~> 20deg), this number becomes decreasingly useful",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The Y member of the air_on_acf triple. The capital Y in vY must be kept exactly for the path
    /// to match.
    /// </summary>
    public static DataRefElement FlightmodelForcesVyAirOnAcf
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/vY_air_on_acf",
          Units = "none",
          Description = "With pitch grossly non-zero, (~> 20deg), this number becomes decreasingly useful",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The Z member of the air_on_acf triple. It closes that group before the acf_axis group
    /// starts.
    /// </summary>
    public static DataRefElement FlightmodelForcesVzAirOnAcf
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/vZ_air_on_acf",
          Units = "none",
          Description = "With pitch grossly non-zero, (~> 20deg), this number becomes decreasingly useful",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Starts the acf_axis triple vX, vY and vZ. All three carry the same Description, so their
    /// paths are the only distinguishing field.
    /// </summary>
    public static DataRefElement FlightmodelForcesVxAcfAxis
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/vX_acf_axis",
          Units = "none",
          Description = "body coordinates, not local 3D space (OGL style), not world coordinates",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The Y member of the acf_axis triple. Units is none, as in the rest of this triple.
    /// </summary>
    public static DataRefElement FlightmodelForcesVyAcfAxis
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/vY_acf_axis",
          Units = "none",
          Description = "body coordinates, not local 3D space (OGL style), not world coordinates",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The Z member of the acf_axis triple.
    /// </summary>
    public static DataRefElement FlightmodelForcesVzAcfAxis
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/vZ_acf_axis",
          Units = "none",
          Description = "body coordinates, not local 3D space (OGL style), not world coordinates",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// From here, several entries have Description set to the literal word none. Code that displays
    /// descriptions will print that word rather than skip the entry.
    /// </summary>
    public static DataRefElement FlightmodelForcesLiftPathAxis
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/lift_path_axis",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Second of the path_axis entries. Its lift, drag and side siblings all share this structure.
    /// </summary>
    public static DataRefElement FlightmodelForcesDragPathAxis
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/drag_path_axis",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Last entry under the forces path. The remaining properties read from the misc path, although
    /// they sit in this same partial class part.
    /// </summary>
    public static DataRefElement FlightmodelForcesSidePathAxis
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/forces/side_path_axis",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The property name is not a mechanical transform of its path. Code that maps names to paths
    /// has to use the string held here rather than rebuild it from the name.
    /// </summary>
    public static DataRefElement FlightmodelMiscEttSize
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/E3Cs",
          Units = "none",
          Description = "the length of the E3Cs tails, manipulate with caution",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// FlightmodelMiscJettSize and FlightmodelMiscJettLen both read from misc, and their paths
    /// differ only in the _size versus _len suffix.
    /// </summary>
    public static DataRefElement FlightmodelMiscJettSize
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/jett_size",
          Units = "none",
          Description = "the size of the jet stream effect, manipulate with caution",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Its Description carries a caution like its neighbours. The getter itself allows reading
    /// only; whether the path can be written depends on how the caller uses it.
    /// </summary>
    public static DataRefElement FlightmodelMiscJettLen
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/jett_len",
          Units = "none",
          Description = "the length of the jet stream effect, manipulate with caution",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Units and Description are both the literal word none. Only the g_total path identifies this
    /// value.
    /// </summary>
    public static DataRefElement FlightmodelMiscGTotal
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/g_total",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The property name ends in Speed, but the path ends in speed_ratio, so searching by the path
    /// suffix will not find this property by its name.
    /// </summary>
    public static DataRefElement FlightmodelMiscNosewheelSpeed
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/nosewheel_speed_ratio",
          Units = "none",
          Description = "How fast the nosewheel is spinning, typically is a ratio of above 1 for A320 on approach",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Pairs with FlightmodelMiscWingTiltRoll. The paths differ in their ptch versus roll endings,
    /// and both have none for Units and Description.
    /// </summary>
    public static DataRefElement FlightmodelMiscWingTiltPtch
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/wing_tilt_ptch",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    public static DataRefElement FlightmodelMiscWingTiltRoll
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/wing_tilt_roll",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The path jato_left is used as given. Nothing here adds a second side or an index to it.
    /// </summary>
    public static DataRefElement FlightmodelMiscJatoLeft
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/jato_left",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    public static DataRefElement FlightmodelMiscDisplaceRat
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/displace_rat",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// FlightmodelMiscHInd, HInd2, HIndCopilot and HIndCopilot2 are the only ft entries. All four
    /// share one Description, so their paths are the sole difference between them.
    /// </summary>
    public static DataRefElement FlightmodelMiscHInd
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/h_ind",
          Units = "ft",
          Description = "primary altitude as displayed on screen, 'cus im too lazy to make the test mission remote-friendly",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The name suffix 2 maps directly onto an h_ind2 path here. The turnrate properties below
    /// break that pattern.
    /// </summary>
    public static DataRefElement FlightmodelMiscHInd2
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/h_ind2",
          Units = "ft",
          Description = "primary altitude as displayed on screen, 'cus im too lazy to make the test mission remote-friendly",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The copilot variant of the ft group, read through h_ind_copilot.
    /// </summary>
    public static DataRefElement FlightmodelMiscHIndCopilot
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/h_ind_copilot",
          Units = "ft",
          Description = "primary altitude as displayed on screen, 'cus im too lazy to make the test mission remote-friendly",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The fourth ft entry, read through h_ind_copilot2.
    /// </summary>
    public static DataRefElement FlightmodelMiscHIndCopilot2
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/h_ind_copilot2",
          Units = "ft",
          Description = "primary altitude as displayed on screen, 'cus im too lazy to make the test mission remote-friendly",
          Frequency = DefaultFrequency,
        };
      }
    }

    public static DataRefElement FlightmodelMiscMachno
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/machno",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The only entry in this file with Units Pa.
    /// </summary>
    public static DataRefElement FlightmodelMiscQstatic
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/Qstatic",
          Units = "Pa",
          Description = "calculated inside client as an example of your need to make a after-ENABLE_POINT plugin",
          Frequency = DefaultFrequency,
        };
      }
    }

    public static DataRefElement FlightmodelMiscTurnrateRoll
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/turnrate_roll",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The 2 in this property name corresponds to an _h suffix in the path, not to a 2. Renaming
    /// the property does not change which value is read.
    /// </summary>
    public static DataRefElement FlightmodelMiscTurnrateRoll2
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/turnrate_roll_h",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    public static DataRefElement FlightmodelMiscTurnrateNoroll
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/turnrate_noroll",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Follows the same rule as FlightmodelMiscTurnrateRoll2: the name ends in 2 while the path
    /// ends turnrate_noroll_h.
    /// </summary>
    public static DataRefElement FlightmodelMiscTurnrateNoroll2
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/turnrate_noroll_h",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    public static DataRefElement FlightmodelMiscSlip
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/slip",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// FlightmodelMiscRocketMode and FlightmodelMiscRocketTimeout read two separate paths with no
    /// link made between them here. A caller needing both reads each property on its own.
    /// </summary>
    public static DataRefElement FlightmodelMiscRocketMode
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/rocket_mode",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    public static DataRefElement FlightmodelMiscRocketTimeout
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/rocket_timeout",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// The path keeps ospeed as written. Only the property name's casing differs from it.
    /// </summary>
    public static DataRefElement FlightmodelMiscPropOspeedTestTimeout
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/prop_ospeed_test_timeout",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }

    /// <summary>
    /// Last element of this part of DataRefs, again using literal none text for both Units and
    /// Description.
    /// </summary>
    public static DataRefElement FlightmodelMiscBlownFlapEngageRat
    {
      get
      {
        return new DataRefElement()
        {
          DataRef = "sim/flightmodel/misc/blown_flap_engage_rat",
          Units = "none",
          Description = "none",
          Frequency = DefaultFrequency,
        };
      }
    }
  }
}
