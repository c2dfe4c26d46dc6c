/*
 * Lists the kinds of leg a procedure path can contain, each tagged with its two-letter path
 * terminator code and given a fixed integer value.
 */
namespace P2ADataLinq.P2AEnums
{
    /// <summary>
    /// Explicit values keep each leg's numeric code independent of the order the members are
    /// declared in.
    /// </summary>
    public enum TERPLegType : int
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
        /// <summary>
        /// With no explicit value, this member takes 23, one past HM.
        /// </summary>
        NonModelled,
    }
}
