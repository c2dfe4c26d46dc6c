/*
 * Defines the subjects that a recognized phrase can be about, as an int-backed enumeration whose
 * members carry explicit, consecutive values from 0 to 46, so each subject converts to and from a
 * stable integer.
 */
namespace P2ADataLinq.Speech.Recognition
{
    /// <summary>
    /// Subject of a recognized phrase
    /// </summary>
    public enum SubjectType : int
    {
        /// <summary>
        /// Zero is the default for an uninitialized SubjectType field, so None also covers a
        /// subject that was never set.
        /// </summary>
        None = 0,
        AltitudeReadback = 1,
        AltitudeReport = 2,
        AltitudeRequest = 3,
        ATCController = 4,
        Frequency = 5,
        Heading = 6,
        Request = 7,
        ExpectedArrival = 8,
        SayAgain = 9,
        Speed = 10,
        Turn = 11,
        Altimeter = 12,
        DistanceBearing = 13,
        TransponderReadback = 14,
        TaxiRequest = 15,
        TaxiRoute = 16,
        Runway = 17,
        HoldShort = 18,
        PushbackEngineStart = 19,
        ApproachRequest = 20,
        InboundForApproach = 21,
        EstablishedOnApproach = 22,
        WillCallEstablished = 23,
        ClearedToLand = 24,
        ClearedForTakeoff = 25,
        VFRFlightFollowingRequestReadback = 26,
        SIDName = 27,
        SIDTransitionName = 28,
        SIDReport = 29,
        SIDClearanceReadback = 30,
        STARName = 31,
        STARTransitionName = 32,
        STARReport = 33,
        STARClearanceReadback = 34,
        ApproachName = 35,
        ApproachTransitionName = 36,
        Airport = 37,
        ClearanceRequest = 38,
        IFRVFRClearanceReadback = 39,
        IFRVFRClearanceRequest = 40,
        IFRReleaseRequest = 41,
        IFRReleaseReadback = 42,
        ContinueApproach = 43,
        VFRInitialTowerContact = 44,
        CallSign = 45,
        /// <summary>
        /// Because every value is written out, reordering the members leaves each integer
        /// unchanged; RequestSubject, at 46, is the highest.
        /// </summary>
        RequestSubject = 46,
    }
}
