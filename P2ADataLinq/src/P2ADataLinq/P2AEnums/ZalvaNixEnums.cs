/*
 * Declares the shared named integer sets for flight plans, routes, waypoints, approaches,
 * airspace, taxi layout, ATC controllers, speech interaction and licensing-free program state; no
 * type here holds data or runs code. Most members count up from zero, but several sets give two
 * names to one value, mix explicit values with implicit ones that continue from the last explicit
 * number, or have members that differ only in letter case yet carry different values. Inserting or
 * reordering an implicit member renumbers every later member, which changes any integer cast or
 * stored number of those values.
 */
namespace P2ADataLinq.P2AEnums
{
	/// <summary>
	/// None is 0, so a field of this type that was never assigned reads as None.
	/// </summary>
	public enum GearType
	{
		None = 0,
		Fixed = 1,
		Retractable = 2,
		Slides = 3,
	}

    /// <summary>
    /// No explicit values: NauticalMile is 0 and therefore the default, Seconds is 1.
    /// </summary>
    public enum LegDistanceType
    {
        NauticalMile,
        Seconds,
    }

	public enum RunwayType
	{
		unknown = 0,
		Land = 1,
		Water = 2,
		Helipad = 3,
	}

	/// <summary>
	/// Explicit values run 0 to 15 and then 20 to 22, leaving 16 to 19 unnamed; later members
	/// continue from Visual, so VisualStraightIn is 23, LPV 24, RNAVLPV 25, None 26 and
	/// NotApplicable 27. None is therefore not the default; an unassigned value reads as Unknown
	/// (0).
	/// </summary>
	public enum ApproachType
	{
		Unknown = 0,
		Localizer_Backcourse = 1,
		VOR_DME = 2,
		IGS = 3,
		ILS = 4,
		GLS = 5,
		LocalizerOnly = 6,
		NDB = 7,
		GPS = 8,
		NDB_DME = 9,
		RNAV = 10,
		VORTAC = 11,
		TACAN = 12,
		SDF = 13,
		VOR = 14,
		LDA = 15,
        VFRPattern = 20,
        VFROverheadPattern = 21,
        Visual = 22,
        /// <summary>
        /// First implicit member: Visual is 22, so this is 23.
        /// </summary>
        VisualStraightIn,
        LPV,
        RNAVLPV,
        None,
        NotApplicable,
	}


	/// <summary>
	/// Precision is 0 and so is the default value.
	/// </summary>
	public enum ApproachCategory
	{
		Precision = 0,
		APV = 1,
		NonPrecision = 2,
		Visual = 3,
	}

	public enum SectionType
	{
		NotSelected = 0,
		Approach = 1,
		Departure = 2,
		EnRoute = 3,
	}

	/// <summary>
	/// After viaArcComplete (7) the implicit members continue at 8, giving viaDct 8, Direct 9,
	/// DirectToFixFromFixToAlt 10, Departure 11, SID 12, STAR 13, Approach 14, DCT 15, Airway 16
	/// and DME 17. The via-prefixed names and the plain names are separate values, for example
	/// viaSID is 3 but SID is 12.
	/// </summary>
	public enum RouteVia
	{
		viaDirect = 0,
		viaApproach = 1,
		viaMissedApproach = 2,
		viaSID = 3,
		viaSTAR = 4,
		viaAirway = 5,
		viaVector = 6,
		viaArcComplete = 7,
		viaDct,
		Direct,
		DirectToFixFromFixToAlt,
		Departure,
		SID,
		STAR,
		Approach,
		DCT,
		Airway,
		DME,
	}

	public enum RoutePhase
	{
		None = 0,
		Enroute = 1,
		Terminal = 2,
		Approach = 3,
	}

	/// <summary>
	/// Left, Center and Right share the numbers 1 to 3 with Above, Center and Below in
	/// VerticalOffset, so an integer cast between the two sets maps Left to Above and Right to
	/// Below.
	/// </summary>
	public enum HorizontalOffset
	{
		None = 0,
		Left = 1,
		Center = 2,
		Right = 3,
	}

	public enum VerticalOffset
	{
		None = 0,
		Above = 1,
		Center = 2,
		Below = 3,
	}

    public enum SpecialWaypointType
    {
        NormalWaypoint = 0,
        InitialApproach_IAF = 1,
        FinalApproach_FAF = 2,
        MissedApproachPoint_MAP = 3,
    }

    /// <summary>
    /// Explicit values run 0 to 17 with TERPLeg and TERP_Leg both 14; members after TOD continue
    /// from 17, so T_Bar_Start is 18 and Leg is 40. Named (7) and Named_Fix (26) are different
    /// values.
    /// </summary>
    public enum WptType
	{
		Unknown = 0,
		UserDefined = 1,
		VOR = 2,
		NDB = 3,
		Terminal_NDB = 4,
		Waypoint = 5,
		Terminal_Waypoint = 6,
		Named = 7,
		UnNamed = 8,
		Runway = 9,
		Airport = 10,
		Localizer = 11,
		ArcSegment = 12,
		ArcAnchor = 13,
		TERPLeg = 14,
        /// <summary>
        /// Same constant as TERPLeg, so a switch cannot hold case labels for both names, and either
        /// name may come back when the value is turned into text.
        /// </summary>
        TERP_Leg = 14,
        NavFix = 15,
        VFRPatternPoint = 16,
		TOD = 17,
		T_Bar_Start,
		T_Bar_PT,
		T_Bar_End,
		iTOD,
		FAWP,
		TOC,
		Parking,
		StepDown_Fix,
		Named_Fix,
		MISC,
		DirToFix,
		RwyTransition,
		SegmentBreak,
		Turnpoint,
		Anchor,
		Candidate,
		SID,
		OutermarkerWithElevation,
		FIX,
		User,
		PublishedHoldFix,
		Coordinate,
		Leg,
	}

	public enum ProcSegmentType
	{
		none = 0,
		RunwayTransition = 1,
		CommonRoute = 2,
		EnrouteTransition = 3,
		Airway = 4,
		Direct = 5,
	}

	/// <summary>
	/// RunwayTransition and CommonRoute hold 1 and 2 here, matching ProcSegmentType.
	/// </summary>
	public enum SIDSegmentType
	{
		none = 0,
		RunwayTransition = 1,
		CommonRoute = 2,
		EnrouteTransition = 3,
		RNAVRunwayTransition = 4,
		RNAVCommonRoute = 5,
		RNAVEnrouteTransition = 6,
	}

	/// <summary>
	/// The order differs from SIDSegmentType: EnrouteTransition is 1 and RunwayTransition 3, so
	/// casting between the SID and STAR sets by number swaps those two meanings.
	/// </summary>
	public enum STARSegmentType
	{
		none = 0,
		EnrouteTransition = 1,
		CommonRoute = 2,
		RunwayTransition = 3,
		RNAVEnrouteTransition = 4,
		RNAVCommonRoute = 5,
		RNAVRunwayTransition = 6,
	}

	/// <summary>
	/// Both (0) is the default; Unknown follows as 3 and Any as 4.
	/// </summary>
	public enum AirwaySegmentDirection
	{
		Both = 0,
		Forward = 1,
		Backward = 2,
		Unknown,
		Any,
	}

	/// <summary>
	/// After Direct (5) the implicit members run from Area_Nav 6 to All 18; Both (3) and All (18)
	/// are separate values, as are High (10) and HighAlt (16).
	/// </summary>
	public enum AirwayType
	{
		None = 0,
		Victor = 1,
		Jet = 2,
		Both = 3,
		Terminal = 4,
		Direct = 5,
		Area_Nav,
		User,
		HighRoute,
		LowRoute,
		High,
		Low,
		AirwayHigh,
		AirwayLow,
		Intersection,
		Procedure,
		HighAlt,
		LowAlt,
		All,
	}

	public enum RouteSegmentType
	{
		SID = 0,
		STAR = 1,
		Airway = 2,
		Direct = 3,
	}

	public enum ProcedureType
	{
		Approach = 0,
		SID = 1,
		STAR = 2,
	}

	/// <summary>
	/// The 23 explicit leg codes run 0 to 22; F_CA is 23 and FA_HeadingToAltitude is 24, distinct
	/// from FA_CourseFromFixToAltitude (10).
	/// </summary>
	public enum ARINC424LegType
	{
		IF_InitialFix = 0,
		TF_TrackToFix = 1,
		CF_CourseToFix = 2,
		DF_DirectToFix = 3,
		AF_ArcToFix_DMEArc = 4,
		RF_RadiusToFix = 5,
		CA_CourseToAlt = 6,
		CD_CourseToDMEDistance = 7,
		CR_CourseToRadial = 8,
		CI_CourseToInterceptNextLeg = 9,
		FA_CourseFromFixToAltitude = 10,
		FD_CourseFromFixToDMEDistance = 11,
		FC_CourseFromFixToAlongTrackDistance = 12,
		FM_CourseFromFixToManualTermination = 13,
		VA_HeadingToAltitude = 14,
		VD_HeadingToDMEDistance = 15,
		VR_HeadingToRadial = 16,
		VI_HeadingToInterceptNextLeg = 17,
		VM_HeadingToManualTransition = 18,
		PI_ProcedureTurnFollowedByCourseToFix = 19,
		HF_HoldAtFixAfterOneFullCircuit = 20,
		HA_HoldAtFixAfterReachAnAltitude = 21,
		HM_HoldATFixToManualTermination = 22,
		F_CA,
		FA_HeadingToAltitude,
	}

	/// <summary>
	/// Each WaitNN member's value is ten times the digits in its name, for example Wait15 is 150;
	/// RealTime is 10 and None is 0.
	/// </summary>
	public enum AtcLatencyMode
	{
		None = 0,
		RealTime = 10,
		Wait05 = 50,
		Wait10 = 100,
		Wait15 = 150,
		Wait20 = 200,
	}

	/// <summary>
	/// After ReadbackErrors (7) members continue at 8, so Unfiled is 8, VALIDATED 11, FILED 12,
	/// Active 15 and Modified 20. Validated (1) and VALIDATED (11), Filed (2) and FILED (12) differ
	/// only by case but never compare equal.
	/// </summary>
	public enum FltPlanState
	{
		New = 0,
		Validated = 1,
		Filed = 2,
		Delivered = 3,
		Activated = 4,
		InFlight = 5,
		Closed = 6,
        ReadbackErrors = 7,
        Unfiled,
        orig,
        Changed,
        VALIDATED,
        FILED,
        UX_BUILD,
        INVALID,
        Active,
        NA,
        Unknown,
        Planned,
        NotLoadedChanged,
        Modified,
    }

	/// <summary>
	/// Ifr is 2 and IFR is 0, so the two are not interchangeable; Airport2Airport is 3.
	/// </summary>
	public enum FltPlanType
	{
		IFR = 0,
		VFR = 1,
		Ifr,
		Airport2Airport,
	}

    /// <summary>
    /// Every member after None is implicit, so numeric order follows declaration order; All is 1
    /// while Any, declared after Stopped, is a separate, much larger value.
    /// </summary>
    public enum FlightState
    {
        None = 0,
        All,
        Initialized,
        FlightPlanFiled,
        FlightPlanDelivered,
        FlightPlanReadbackCorrect,
        TaxiOut,
        TaxiUnmonitored,
        AtDepartureRunway,
        NumberOneForDeparture,
        NumberOneToCross,
        WaitingForFinalToClearForTakeoff,
        WaitingForFinalToClearForTaxi,
        WaitingForNumberOneToDepart,
        WaitingForFinalToClearToCross,
        WaitingForLineUpPositionClear,
        ClearedToLineUpAndWait,
        AtTakeoffPoint,
        WaitingToCrossRunway,
        WaitingForNumberOneToCross,
        WaitingToTaxiOnRunway,
        WaitingForTakeoffClearance,
        ClearedForTakeoff,
        TakeoffIFR,
        TakeoffVFR,
        DepartureIFR,
        DepartureVFR,
        DepartureVFRFlightFollowing,
        EnRouteIFR,
        EnRouteVFR,
        EnRouteVFRFlightFollow,
        IFRDescent,
        APPRDescent,
        STARDescent,
        TODDescent,
        IFRVectoredArrival,
        STARArrival,
        VFRArrival,
        VFRFlightFollowArrival,
        VectoredVisualApproach,
        VFRVectoredArrival,
        ClearedForApproach,
        ClearedForVectoredApproach,
        ClearedToLand,
        ClearedTouchAndGo,
        MissedApproach,
        LandingPattern,
        LandingRoll,
        TouchAndGoLandingRoll,
        ClearOfActive,
        TaxiIn,
        Stopped,

        Any,
        ClearedToStop,
        Cruise,
        Enroute,
        InTraffic,
        Taxi,
        Parked,
        AtGate,
        Departed,
        Unknown,
        GroundParked,
    }

    /// <summary>
    /// None is 0 and the default; the remaining positions count up in declaration order.
    /// </summary>
    public enum VFRPatternPosition
    {
        None,
        Downwind,
        Crosswind,
        Upwind,
        Base,
        Final,
        ShortFinal,
        Threshold,
    }

    public enum VFRDepartureType
    {
        None,
        RemainInPattern_Left,
        RemainInPattern_Right,
        DepartStraightOut,
        DepartNorth,
        DepartSouth,
        DepartEast,
        DepartWest,
        DepartNorthEast,
        DepartNorthWest,
        DepartSouthEast,
        DepartSouthWest,
    }

    public enum InteractionOption
    {
        None,
        Readback,
        IFRClearanceRequest,
        VFRClearanceRequest,
        TaxiRequest,
        CrossRunwayRequest,
        DepartureRequest,
        BeginDescentRequest,
        IFR_OnFinal,
        VFR_Downwind,
        VFR_TurningFinal,
        VFR_OnFinal,
    }

    /// <summary>
    /// Uses different numbers from VFRDepartureType; VFRRemainInPattern is 3 here, while there 3 is
    /// DepartStraightOut.
    /// </summary>
    public enum DepartureType
	{
		None = 0,
		IFRDeparture = 1,
		VFRDeparture = 2,
		VFRRemainInPattern = 3,
	}

	public enum DistanceUnits
	{
		none = 0,
		NM = 1,
		KM = 2,
		SM = 3,
	}

	/// <summary>
	/// After Vector (10) the implicit members run from Direct 11 to AirUnknown 27, so APPR (4) and
	/// Approach (25), DepartureAirport (7) and DepAirport (23) are distinct values.
	/// </summary>
	public enum WptOwnerType
	{
		None = 0,
		Route = 1,
		SID = 2,
		STAR = 3,
		APPR = 4,
		ApprTransition = 5,
		Temporary = 6,
		DepartureAirport = 7,
		DestinationAirport = 8,
		Airway = 9,
		Vector = 10,
		Direct,
		SID_Trans,
		SIDEnrouteTransition,
		STAR_Trans,
		STAREnrouteTransition,
		HOLD,
		Origin,
		DirectorOrVector,
		ArrivalEntryPoint,
		MainRoute,
		SidOrStar,
		ArrAirport,
		DepAirport,
		Enroute,
		Approach,
		DepTransition,
		AirUnknown,
	}

	/// <summary>
	/// None_Specified is 0 and so is the default.
	/// </summary>
	public enum AltitudeType
	{
		None_Specified = 0,
		MSL = 1,
		AGL = 2,
		Unlimited = 3,
	}

	/// <summary>
	/// Both is 0, so an unassigned value means Both rather than a single source.
	/// </summary>
	public enum GeoAltitudeType
	{
		Both = 0,
		GeoIntersect = 1,
		Ground = 2,
	}

	/// <summary>
	/// Several names share one value: NoRestriction, None and none are all 0, and at, atOrAbove,
	/// atOrBelow and between repeat 1 to 4. Declaration order does not follow value order, since
	/// the ATC members (5 to 8) appear after the UserSet members (9 to 13).
	/// </summary>
	public enum AltitudeConstraint
	{
		NoRestriction = 0,
		AtAltitude = 1,
		/// <summary>
		/// Alias of AtAltitude; the same holds for AboveAltitude1 (2) and BelowAltitude1 (3).
		/// </summary>
		AtAltitude1 = 1,
		AboveAltitude = 2,
		AboveAltitude1 = 2,
		BelowAltitude = 3,
		BelowAltitude1 = 3,
		BetweenAlt1AndAlt2 = 4,
		/// <summary>
		/// Each UserSet member is its base constraint plus 9 where the base is not zero, for
		/// example UserSet_AtAlt 10 is AtAltitude 1 plus 9, while UserSet_NoRest is 9.
		/// </summary>
		UserSet_NoRest = 9,
		UserSet_AtAlt = 10,
		UserSet_AboveAlt = 11,
		UserSet_BelowAlt = 12,
		UserSet_BetweenAlt1AndAlt2 = 13,
		/// <summary>
		/// Each ATC member is its base constraint plus 4, for example ATC_BetweenAlt1AndAlt2 8 is
		/// BetweenAlt1AndAlt2 4 plus 4.
		/// </summary>
		ATC_AtAltitude = 5,
		ATC_AboveAltitude = 6,
		ATC_BelowAltitude = 7,
		ATC_BetweenAlt1AndAlt2 = 8,
		/// <summary>
		/// Three names for 0 mean a switch may only use one of them as a case label.
		/// </summary>
		None = 0,
		none = 0,
		at = 1,
		atOrAbove = 2,
		atOrBelow = 3,
		between = 4,
		/// <summary>
		/// Set explicitly so these two do not collide with the UserSet values.
		/// </summary>
		unknown = 14,
		computed = 15,
	}

	public enum SpeedConstraint
	{
		NoRestriction = 0,
		AllAircraft = 1,
	}

	/// <summary>
	/// Values 1 to 11 carry the same names and numbers as in WptType, and 0 is none here but
	/// Unknown there; from 12 on the two sets diverge, ConsolidatedNDB 12 against ArcSegment.
	/// </summary>
	public enum NavFixType
	{
		none = 0,
		UserDefined = 1,
		VOR = 2,
		NDB = 3,
		Terminal_NDB = 4,
		Waypoint = 5,
		Terminal_Waypoint = 6,
		Named = 7,
		UnNamed = 8,
		Runway = 9,
		Airport = 10,
		Localizer = 11,
		ConsolidatedNDB,
		FAPt,
	}

	public enum NavAidType
	{
		none = 0,
		VOR = 1,
		VOR_DME = 2,
		VORTAC = 3,
		DME = 4,
		TACAN = 5,
		ILS_DME = 6,
		NDB = 7,
	}

	/// <summary>
	/// DME follows ADF (4) and is 5.
	/// </summary>
	public enum NavFreqType
	{
		none = 0,
		ILS = 1,
		VOR = 2,
		NDB = 3,
		ADF = 4,
		DME,
	}

	public enum VORType
	{
		none = 0,
		VOR_Terminal = 1,
		VOR_Low = 2,
		VOR_High = 3,
		ILS = 4,
		VOR_VOT = 5,
	}

	public enum LandingClearanceType
	{
		None = 0,
		LowApproach = 1,
		FullStop = 2,
		TouchNGo = 3,
	}

	public enum DistType
	{
		Ahead_Nm = 0,
		Behing_Nm = 1,
		AheadBehind_Nm = 2,
	}

	public enum ApprTransitionMode
	{
		None = 0,
		UseTransition = 1,
		DirectToIAF = 2,
		VectorsToFinal = 3,
	}

	public enum TurnDirection
	{
		Shortest = 0,
		Left = 1,
		Right = 2,
		Unknown,
	}

	public enum VectoringMode
	{
		None = 0,
		VectorsToFinal = 1,
		OwnNavToIAF = 2,
	}

	public enum VectorGuidanceMode
	{
		None = 0,
		OffCourse = 1,
		Intercepting = 2,
		LegTracking = 3,
		Sequencing = 4,
	}

	public enum InterceptSide
	{
		Unknown = 0,
		Left = 1,
		Right = 2,
	}

	/// <summary>
	/// SKY_CLEAR is 7, distinct from CLR (0).
	/// </summary>
	public enum SkyCondition
	{
		CLR = 0,
		MCLR = 1,
		FEW = 2,
		SCT = 3,
		BKN = 4,
		OVC = 5,
		CAVOK = 6,
		SKY_CLEAR,
	}

    /// <summary>
    /// Values run 0 to 32, then 50 to 62, then 63 and 64, leaving 33 to 49 unnamed. Unknown
    /// continues as 65, then ClassB 66 through ClassE 69, which are separate from Class_B (4) to
    /// Class_E (7).
    /// </summary>
    public enum AirspaceType
    {
        None = 0,
        ARSA = 1,
        ATZ = 2,
        Class_A = 3,
        Class_B = 4,
        Class_C = 5,
        Class_D = 6,
        Class_E = 7,
        Class_F = 8,
        Class_G = 9,
        MCA = 10,
        CTA = 11,
        CTL = 12,
        Control_Zone = 13,
        HPZ = 14,
        HTZ = 15,
        MATZ = 16,
        MCTR = 17,
        MTMA = 18,
        Oceanic_Control = 19,
        Radar_Zone = 20,
        SRA = 21,
        SRZ = 22,
        TCA = 23,
        TMA = 24,
        TRSA = 25,
        TIZ = 26,
        UTA = 27,
        UTL = 28,
        PCA = 29,
        TIA = 30,
        E5 = 31,
        Airway = 32,

        Alert_Area = 50,
        Buffer_Zone = 51,
        Caution_Area = 52,
        Danger_Area = 53,
        Cross_Border_Area = 54,
        TRA = 55,
        TSA = 56,
        MOA = 57,
        Prohibited_Area = 58,
        Restricted_Area = 59,
        Advisory_Area = 60,
        Training_Area = 61,
        Warning_Area = 62,

        ADIZ = 63,
        ARTCC =64,
        Unknown,
        ClassB,
        ClassC,
        ClassD,
        ClassE,
    }

	/// <summary>
	/// GA_Piston_FixedGear follows Helicopter (7) and is 8.
	/// </summary>
	public enum AircraftType
	{
        None = 0,
        GA_Single = 1,
		GA_Twin = 2,
        GA_TurboProp = 3,
        BizJet = 4,
        Commuter = 5,
		Airliner = 6,
		Helicopter = 7,
		GA_Piston_FixedGear,
	}

	public enum EngineType
	{
        None = 0,
        Piston = 1,
        Jet = 2,
        Sailplane = 3,
        Helo = 4,
        Rocket = 5,
        Turboprop = 6,
    }

	/// <summary>
	/// The default value 0 is AvGas_73, not Unknown, which is 12.
	/// </summary>
	public enum FuelType
	{
		AvGas_73 = 0,
		JET = 1,
		JET_A = 2,
		JET_A1 = 3,
		JET_AP = 4,
		JET_B = 5,
		JET_4 = 6,
		JET_5 = 7,
		AvGas_100 = 8,
		AvGas_145 = 9,
		MOGAS = 10,
		AvGas_87 = 11,
		Unknown = 12,
		AvGas_130 = 13,
	}

    public enum WeatherSource
    {
        None = 0,
        NOAA = 1,
        ASN = 2,
        FSGR = 3,
        OPUS = 4,
        SIM = 5,
        REX=6,
        XPHistory = 7,
    }

    public enum LandingState
    {
        none,
        InPattern,
        OnApproachIntercept,
        OnFinalApproach,
        TouchDown,
        RollOut
    }

    public enum ComFreqType
	{
		none = 0,
		Civil = 1,
		Civil25kHz = 2,
		Military = 3,
	}

	/// <summary>
	/// None is 0; US starts the implicit run at 1 and Oceana ends it at 13.
	/// </summary>
	public enum GeoRegion
	{
		None = 0,

		US,
		Canada,
		Mexico,
		SouthAmerica,
		Europe,
		Australia,
		Japan_Koreas_Taiwan_Philipines,
		MiddleEast,
		Africa,
		Russia,
		China,
		SouthAsia,
        Oceana,

	}

	/// <summary>
	/// No member has value 0, so an unassigned TaxiPathType holds a number with no name; PushBack
	/// is 8, Taxiway 9 and Normal 10.
	/// </summary>
	public enum TaxiPathType
	{
		Taxi = 1,
		Runway = 2,
		Parking = 3,
		Path = 4,
		Closed = 5,
		Vehicle = 6,
		Parking2 = 7,
		PushBack,
		Taxiway,
		Normal,
	}

	/// <summary>
	/// Explicit values 0 to 7; implicit ones continue from RunwayHoldingExit 8 to Spot 29.
	/// Hold_Short (2), HoldingShort (11) and HoldShort (14) are three different values.
	/// </summary>
	public enum TaxiPointType
	{
		None = 0,
		Normal = 1,
		Hold_Short = 2,
		Unknown = 3,
		ILS_Hold_Short = 4,
		Parking = 5,
		Hold_Short_No_Draw = 6,
		ILS_Hold_Short_No_Draw = 7,
		RunwayHoldingExit,
		Intersection,
		RunwayHoldingShortOpen,
		HoldingShort,
		Runway,
		Closed,
		HoldShort,
		ILSHoldShort,
		HoldShortLine,
		ILSHoldShortCritical,
		HoldShortCritical,
		MarkingHoldShortLine,
		MarkingILSHoldShortLine,
		ConcealedTaxiway,
		HoldPoint,
		RunwayExit,
		RunwayHoldingPosition,
		GateOrRampEdge,
		Reverse,
		ILS_Cat_III_Hold_Short,
		FillerTaxiPoint,
		Spot,
	}

	/// <summary>
	/// Unknown and Unknown_2 are not new values: they share 12 and 13 with Ramp_Small and
	/// Ramp_Medium, so a test for Unknown also matches Ramp_Small.
	/// </summary>
	public enum ParkingAreaType
	{
		None = 0,
		Ramp_GA = 1,
		Ramp_GA_Small = 2,
		Ramp_GA_Medium = 3,
		Ramp_GA_Large = 4,
		Ramp_Cargo = 5,
		Ramp_Mil_Cargo = 6,
		Ramp_Mil_Combat = 7,
		Gate_Small = 8,
		Gate_Medium = 9,
		Gate_Heavy = 10,
		Dock_GA = 11,
		Ramp_Small = 12,
		Ramp_Medium = 13,
		Ramp_Large = 14,
		Ramp_Cargo2 = 15,
		Ramp_Mil_Cargo2 = 16,
		Unknown = 12,
		Unknown_2 = 13,
	}

	/// <summary>
	/// inActive is 0 and therefore the default.
	/// </summary>
	public enum ComChannelType
	{
		inActive,
		Active,
		Monitored,
	}

	/// <summary>
	/// IAF, WAF and FAF continue from TurnToBase (3) as 4, 5 and 6.
	/// </summary>
	public enum ESPAnchorType
	{
		None = 0,
		ExtFinal = 1,
		TurnToFinal = 2,
		TurnToBase = 3,
		IAF,
		WAF,
		FAF,
	}

	/// <summary>
	/// No is 0, so an unassigned value means No rather than Unknown (1).
	/// </summary>
	public enum FuelAvailability
	{
		No = 0,
		Unknown = 1,
		OnRequest = 2,
		Yes = 3,
	}

	/// <summary>
	/// The Airports names repeat 1 to 4, so SoftAirports shares 4 with All and a check for All also
	/// matches SoftAirports; Class_B_C_or_D is 5 and the implicit Class_E, Class_G and Heliport are
	/// 6 to 8.
	/// </summary>
	public enum AptDisplayType
	{
		None = 0,
		ILS = 1,
		Controlled = 2,
		HardSurface = 3,
		All = 4,
		ILSAirports = 1,
		ControlledAirports = 2,
		HardAirports = 3,
		SoftAirports = 4,
		Class_B_C_or_D = 5,
		Class_E,
		Class_G,
		Heliport,
	}

	/// <summary>
	/// Only 41 to 44 are named, with no zero member.
	/// </summary>
	public enum MapZIndex
	{
		APPRzIndex = 41,
		SIDzIndex = 42,
		STARzIndex = 43,
		RTEzIndex = 44,
	}

    /// <summary>
    /// NAV1, NAV2 and GPS repeat 0, 1 and 2, so GPS equals GPS1; GPS2 (3) has no alias.
    /// </summary>
    public enum AutopilotNavSource
    {
        Nav1 = 0,
        Nav2 = 1,
        GPS1 = 2,
        GPS2 = 3,
        NAV1 = 0,
        NAV2 = 1,
        GPS = 2,
    }

    public enum AutoPilotSource
    {
        Nav = 0,
        GPS = 1,
    }

    public enum GPSState
    {
        Initialized = 0,
        FPLActivated = 1,
        ApproachActivated = 2
    }

    /// <summary>
    /// Upper-case names are separate values from their mixed-case forms: Right is 3 and RIGHT 10,
    /// Left 2 and LEFT 12, Bottom 1 and BOTTOM 11.
    /// </summary>
    public enum FlyInFromLocation
    {
        Top,
        Bottom,
        Left,
        Right,
        BottomMiddle,
        BottomToMiddle,
        CENTER,
        BottomLeft,
        FromBottom,
        FromTop,
        RIGHT,
        BOTTOM,
        LEFT,
        RightFixed,
    }

    /// <summary>
    /// Approved is 0 and so is the default result.
    /// </summary>
    public enum DirectToResult
    {
        Approved,
        NewTOD,
        NewDescentRate,
        NewTODAndDescentRate,
        Disapproved,
        InvalidInput,
    }

    public enum FltPlanRouteType
    {
        LowAlt,
        HighAlt,
        Jet
    }

    /// <summary>
    /// GA (1) and GeneralAviation (5) are distinct values.
    /// </summary>
    public enum CallSignType
    {
        None,
        GA,
        Airline,
        Military,
        CommercialFlight,
        GeneralAviation,
        TailNumber,
    }

    /// <summary>
    /// All members are implicit, so AboveAssignedAltitude is 0 and the default, and adding a
    /// trigger anywhere but the end renumbers every trigger after it.
    /// </summary>
    public enum FlightTrigger
    {
        // Pilot Triggers
        AboveAssignedAltitude,
        BelowAssignedAltitude,
        DynamicFlightTrigger,
        DirectToWaitOver,

        // General Triggers
        ConnectedToSIM,

        // Nav Fix Triggers
        FltPlanClearanceDelivered,
        FltPlanReadbackCorrect,
        ClearedToTaxiOut,
        ClearOfActiveRunway,
        ArrivedAtCrossRunwayHoldPt,
        ClearedToCrossRunway,
        ArriveAtDepartureRunway,
        ClearedToLineUpAndWait,
        NumberOneForDeparture,
        NumberOneToCross,
        FinalClearForTakeoff,
        FinalClearForTaxiOnRunway,
        LineUpPositionClear,
        RunwayClearForTakeoff,
        RunwayClearForTaxi,
        RunwayClearToCross,
        ActiveRunwayChanged,

        ArrivedAtTakeoffPoint,
        ClearedForTakeoff,

        AircraftLiftoff,
        OffRestrictedSpeed,
        OffAltitudeSpeed,
        AboveSIDAltitudeRestriction,
        OffAssignedFrequency,
        OffEnRouteCourse,
        OffAssignedHeading,
        OffEnRouteDescentRate,
        OffEnRouteAltitude,
        OffApproachCourse,
        OffApproachHeading,
        OffApproachAltitude,
        PastLastSIDAltitudeRestriction,

        ReachedTowerRadius,
        ReachedDepartureRadius,
        ReachedCenterRadius,
        ReachedNextClimbAltitude,
        ReachedArrivalSetup,
        ReachedTOD,
        ReachedTODNextAltitude,
        ReachedFirstSTARWaypoint,
        ReachedNextSTARWaypoint,
        ReachedLastSTARWaypoint,
        ReachedApproachIAF,
        ReachedInboundToFAF,
        ReachedApproachRadius,
        ReachedDestinationTowerRadius,
        ReachedFirstApproachWaypoint,
        ReachedNextApproachWaypoint,
        ReachedApproachInitialFix,
        ReachedLastApproachWaypoint,
        VectoredApproachStatusCheck,
        ReachedVectoredApproachTODDistance,
        ReachedFirstVectoredApproachWaypoint,
        ReachedNextVectoredApproachWaypoint,
        ReachedLastVectoredApproachWaypoint,
        ReachedNextVectoredApproachAltitude,
        ReachedApproachDelayedDescent,
        ReachedNextFltPlanWaypoint,
        ReachedDepartureManualTermination,
        ReachedArrivalManualTermination,
        ReachedVectorStartPoint,
        ReachedApproachStartPoint,
        Reached2MileFinal,
        Reached1MileFinal,
        PendingReturnToCourse,
        ReturnedToCourse,
        ReturnedToApproachCourse,

        LandingTouchdown,
        AircraftExitRunwayAfterLanding,
        StartedGoAround,

        CancelledIFR,
        CancelledFlightFollowing,
        WhileOffApproachHeading,
        TakeOffEnRoute,
        AircraftCrossedRunway,
        HoldingShortOfRunway,
        TouchAndGoEnRoute,
        ReachedArrivalRadius,
        ReachedLastClimbAltitude,
        AircraftOnGroundArrivalAirport,
    }

    /// <summary>
    /// None is 0; the others count up in declaration order.
    /// </summary>
    public enum AICtlrAction
    {
        None,
        ClearanceDelivered,
        Pushback,
        ReadyForTaxi,
        TaxiOut,
        ReadyForTakeOff,
        Takeoff,
        Departure,
        CenterHandoff,
        ArrivalInfoDelivered,
        STARClearance,
        DescentClearance,
        ApproachClearance,
        LandingClearance,
        TaxiIn,
    }

    public enum PushbackType
    {
        None,
        Left,
        Right,
        Both
    }

    public enum SpeedDisplayType
    {
        None,
        GS,
        TAS,
    }

    public enum UnitNameType
    {
        FEET,
        GALS,
        KGS,
        KNOTS,
        LBS,
    }

    /// <summary>
    /// US (0) and USA (4), Metric (2) and International (6) are separate values.
    /// </summary>
    public enum InternationalUnitValue
    {
        US,
        MetricFt,
        Metric,
        English,
        USA,
        MetricFeet,
        International,
    }

    /// <summary>
    /// Members 0 to 40, from NotInitialized to AC1NaviagatingIVFR_WithoutInteraction, have the same
    /// names and numbers as ReflectedSpeechInteractionState; the members after them here run 41 to
    /// 47, so Debug is 47.
    /// </summary>
    public enum InteractionState
    {
        NotInitialized,
        ReportAtGate,
        FilingClearance,
        ReadyForPushback,
        QueryingForPushback,
        DeliverClearance,
        WaitingForReadback,
        CheckingReadback,
        ReadyForTaxi,
        TaxiRequest,
        QueueingForTakeoff,
        AwaitingPatternDirectiion,
        QueryingPatternLocation,
        TouchNGo,
        FullStop,
        LowApproach,

        ApproachNavigating,
        ApproachWaitingMaintain,
        ApproachWaitingContact,

        DepartureNavigating,
        DepartureWaitingMaintain,
        DepartureWaitingContact,

        CenterClearedForTakeOff,

        CenterPending,
        CenterWaitingSelfNav,

        ApproachWaitingForLanding,
        ApproachWaitingForNumberOne,
        ApproachWaitingForLongGap,
        ApproachWaitingForGoAround,
        ApproachWaitingForTaxiOnRunway,

        HandedOverToTower,

        CheckOnFreq,
        AcquireATISWentWrong,

        TestWithoutInteraction,
        TestWithInteraction,
        EndTestWithInteraction,

        TowerWaitingForTakeoff,

        PilotToAC1_IFR_WithoutInteraction,
        PilotToAC1_VFR_WithoutInteraction,

        AC1NaviagatingITFR_WithoutInteraction,
        AC1NaviagatingIVFR_WithoutInteraction,

        WaitingForNumberOne_NoVectors,
        WaitingForNumberOne_AssistedVectors,
        WaitingForNumberOne_VectorsToFinal,

        VectoredApproach,

        VFRClearedForApproachOrLanding,

        VFR_DirectToElevationTest,

        Debug
    }

    public enum GrammarState
    {
        None,
        GroundOps,
        Departure,
        EnRoute,
        Approach,
        Pattern,
        InitialTower,
    }

    /// <summary>
    /// Debug is 41 here but 47 in InteractionState, and 41 there is WaitingForNumberOne_NoVectors,
    /// so converting Debug between the two by integer cast gives a different member, while
    /// converting by name keeps Debug.
    /// </summary>
    public enum ReflectedSpeechInteractionState
    {
        NotInitialized,
        ReportAtGate,
        FilingClearance,
        ReadyForPushback,
        QueryingForPushback,
        DeliverClearance,
        WaitingForReadback,
        CheckingReadback,
        ReadyForTaxi,
        TaxiRequest,
        QueueingForTakeoff,
        AwaitingPatternDirectiion,
        QueryingPatternLocation,
        TouchNGo,
        FullStop,
        LowApproach,

        ApproachNavigating,
        ApproachWaitingMaintain,
        ApproachWaitingContact,

        DepartureNavigating,
        DepartureWaitingMaintain,
        DepartureWaitingContact,

        CenterClearedForTakeOff,

        CenterPending,
        CenterWaitingSelfNav,

        ApproachWaitingForLanding,
        ApproachWaitingForNumberOne,
        ApproachWaitingForLongGap,
        ApproachWaitingForGoAround,
        ApproachWaitingForTaxiOnRunway,

        HandedOverToTower,

        CheckOnFreq,
        AcquireATISWentWrong,

        TestWithoutInteraction,
        TestWithInteraction,
        EndTestWithInteraction,

        TowerWaitingForTakeoff,

        PilotToAC1_IFR_WithoutInteraction,
        PilotToAC1_VFR_WithoutInteraction,

        AC1NaviagatingITFR_WithoutInteraction,
        AC1NaviagatingIVFR_WithoutInteraction,

        Debug
    }

    public enum SpeechInteractionType
    {
        None,
        Information,
        Readback,
        Report,
        Request,
        VFRPositionReport,
    }

    /// <summary>
    /// ActiveRunway is 0 and so is the default subject.
    /// </summary>
    public enum SpeechInteractionSubject
    {
        ActiveRunway,
        AirportAdvisory,
        Altimeter,
        Approach,
        ArrivalRunwayRequest,
        AssignedAirspeed,
        AssignedAltitude,
        BackOnFreq,
        Cancel,
        Checkin,
        Clearance,
        CloseFlightPlan,
        CrossRunway,
        CurrentAltitude,
        Departure,
        DepartureRunwayRequest,
        DirectTo,
        EngineStart,
        EnrouteDescent,
        ExpectedRunway,
        FieldInSight,
        Frequency,
        FrequencyChange,
        GoingAround,
        Heading,
        IFRRelease,
        LandingIntention,
        LastTransmission,
        LeaveFreq,
        LineupAndWait,
        OpenFlightPlan,
        PatternAlt,
        PatternDeparture,
        PatternDirection,
        PatternLocation,
        Pushback,
        PushbackEngineStart,
        RadioCheck,
        Released,
        RequestedAltitude,
        SquawkCode,
        STARReport,
        Takeoff,
        Taxi,
        ToAltitude,
        TrafficResponse,       // This is a response to a requesting about traffic - no transmission for this response

		TrafficAlert,

		VFRAirspaceEntry,
		VFRFlightFollowing,
		VFRPositionReportPosition,
		Weather,
		Winds,
		YesNoResponse,       // This is "yes"/"no" response to a traffic alert - no transmission for this response
	}

    /// <summary>
    /// The first 26 members line up by number with ATCEquivalentCtlrType: UNICOM 3, Ground 5, Tower
    /// 6 against Twr 6, ClearanceDelivery 7 against Clearance 7, FSS 11, and Information 25.
    /// </summary>
    public enum ATCCtlrType
    {
        All,
        ATIS,
        MULTICOM,
        UNICOM,
        CTAF,
        Ground,
        Tower,
        ClearanceDelivery,
        Approach,
        Departure,
        Center,
        FSS,
        AWOS,
        ASOS,
        Clr_PreTaxi,
        Remote_ClrDel,
        Clr_Gnd,
        Clr_Gnd_Twr,
        Gnd_Twr,
        App_Dep,
        Twr_Uni,
        RadarDirector,
        Emergency,
        GateControl,
        HelicopterControl,
        Information,
        Military,
        Operations,
        PilotOperLights,
        RadarControl,
        AirportRadarControl,
        TerminalControlArea,
        Twr_Apr,
        Twr_Dep,
        Clr_Twr,
        Info_Twr,
        Info_FIS,
        Twr_FSS,
        Guard,
        None,
        Radar_App,
        RCO,
        CPT,
        Delivery,
        CD,
        DEP,
        DC,
        TML,
        TRACON,
        APP,
        Arrival,
        Info,
        Multicom,
        FSSAndTower,
        Radar,
        RadarAndApproach,
        RadarAndDeparture,
        Combined,
        ATCFacility,
        NoController,
        TWR,
        Unicom,
    }

    /// <summary>
    /// Explicit gaps keep these numbers equal to ATCCtlrType: 2 is skipped because MULTICOM holds
    /// it there, and Information is set to 25 to match; values 12 to 24 have no name here.
    /// </summary>
    public enum ATCEquivalentCtlrType
    {
        All = 0,
        ATIS,
        UNICOM = 3,
        CTAF,
        Ground,
        Twr,
        Clearance,
        Approach,
        Departure,
        Center,
        FSS,
        Information = 25,
    }

    /// <summary>
    /// Any is 0 and the default here, whereas in FlightState Any is a late implicit member.
    /// </summary>
    public enum UserState
    {
        Any,
        Initialized,
        FlightPlanFiled,
        FlightPlanDelivered,
        PushBack,
        TaxiOut,
        WaitingToCrossRwy,
        AtDepartureRwy,
        ReadyForDeparture,
        WaitingForTakeoff,
        ClearedForTakeoff,
        Takeoff,
        Departure,
        EnRoute,
        Descent,
        IFRDescent,
        Arrival,
        ClearedForApproach,
        ClearedToLand,
        ClearedTouchAndGo,
        MissedApproach,
        LandingPattern,
        LandingRoll,
        TaxiIn,
    }

    /// <summary>
    /// AssignedControllerChanged is 0 and the default.
    /// </summary>
    public enum ATCEventType
    {
        AssignedControllerChanged,
        AssignedApproachChanged,
        AssignedRunwayChanged,
        AssignedSIDChanged,
        AssignedSTARChanged,
        RequestedRunwayChanged,
        RequestedSTARChanged,
        RequestedApproachChanged,
        ControllerChanged,
    }
}
