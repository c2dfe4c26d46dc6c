namespace P2ADataLinq
{
    /// <summary>
    /// Fixed names: the subject keys of a speech interaction (each key is its own name), the
    /// X-Plane apt.dat taxi-network codes, and file names.
    /// </summary>
    public static class Constants
    {
        // Speech interaction subjects.
        public const string altimeterReadback = nameof(altimeterReadback);
        public const string altitude = nameof(altitude);
        public const string approach = nameof(approach);
        public const string assignedHeading = nameof(assignedHeading);
        public const string atisInformation = nameof(atisInformation);
        public const string atisReadback = nameof(atisReadback);
        public const string callsign = nameof(callsign);
        public const string clearance = nameof(clearance);
        public const string clearanceAmendment = nameof(clearanceAmendment);
        public const string clearedAsFiled = nameof(clearedAsFiled);
        public const string continueText = nameof(continueText);
        public const string crossRunway = nameof(crossRunway);
        public const string directInstruction = nameof(directInstruction);
        public const string expectApproach = nameof(expectApproach);
        public const string followProc = nameof(followProc);
        public const string followRequest = nameof(followRequest);
        public const string frequency = nameof(frequency);
        public const string headingReadback = nameof(headingReadback);
        public const string holdInstruction = nameof(holdInstruction);
        public const string holdShort = nameof(holdShort);
        public const string none = nameof(none);
        public const string notification = nameof(notification);
        public const string notificationSubject = nameof(notificationSubject);
        public const string numberValue = nameof(numberValue);
        public const string profile = nameof(profile);
        public const string radial = nameof(radial);
        public const string released = nameof(released);
        public const string reporting = nameof(reporting);
        public const string request = nameof(request);
        public const string runway = nameof(runway);
        public const string takeOff = nameof(takeOff);
        public const string taxiway = nameof(taxiway);
        public const string terrain = nameof(terrain);
        public const string turnHeading = nameof(turnHeading);
        public const string vectors = nameof(vectors);
        public const string vectorsVisual = nameof(vectorsVisual);

        // Radio selection words that are dropped from a typed phrase.
        public const string COM1_Receive = "COM1 receive";
        public const string COM2_Receive = "COM2 receive";

        // X-Plane apt.dat (1100 and later): a 1204 line names a runway's active zone, whose
        // kind is "departure" or "arrival"; 1202 taxi edges are "taxiway_X" or "runway".
        public const string A151_TAXINODE = "1204";
        public const string A151_TAXIWAYDEPARTUREREQUESTPOST = "departure";
        public const string A151_TAXIWAYAPPROACHTWRRELEASE = "arrival";
        public const string A151_TAXIWAYSTARTSWITH = "taxiway";

        /// <summary>Airline list in the data folder: Code|Name|CallSign|Country|Favorite.</summary>
        public const string AirlineCodes = "Airlines.csv";
    }

    /// <summary>Phrase building blocks and fixed keys of the ATC speech.</summary>
    public static class P2AConstants
    {
        public const string SpeechSpace = " ";
        public const string SpeechPeriod = ".";
        public const string RUNWAY_NAME_PREFIX = "RW";
        public const string ARE_YOU_READY_FOR_IMMEDIATE_DEPARTURE_BEHAVIOR_LONG = "Are you ready for immediate departure";
    }
}
