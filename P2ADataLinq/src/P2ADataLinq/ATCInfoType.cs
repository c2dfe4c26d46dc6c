/*
 * Category names for an item; None, valued zero, is what a default value holds.
 */
namespace P2ADataLinq
{
    public enum ATCInfoType
    {
        None = 0,
        /// <summary>
        /// Values count up from 1 by position, so inserting or reordering changes every later
        /// value.
        /// </summary>
        Airport,
        Altitude,
        Controller,
        Heading,
        Pattern,
        Procedure,
        Runway,
        Squawkcode,
        Taxiway,
        Waypoint,
        Weather,
        CallSign,
        Altimeter,
        Squawk,
        Navaid,
        ATC,
        Destination,
    }

}
