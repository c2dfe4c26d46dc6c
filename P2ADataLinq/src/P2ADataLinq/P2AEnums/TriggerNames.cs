namespace P2ADataLinq.P2AEnums
{
    /// <summary>Triggers a controller marks as handled while one exchange is in progress.</summary>
    public enum FlightTriggerName
    {
        RequestFurtherDescent,
        InvalidateDescendToWpt,
    }

    /// <summary>Triggers that stay handled for the rest of the flight.</summary>
    public enum LongFlightTriggerName
    {
        AtcDescentClearedAltitude,
        ApproachInitialDescentFixCrossing,
        ProcedureSIDCleared,
    }

    /// <summary>Triggers raised from the aircraft's dynamics.</summary>
    public enum DynamicsFlightTriggerName
    {
        ControllerAltitudeClampDown,
    }

    /// <summary>
    /// How a boundary point joins the next one (the BoundaryVia column): 1 and 2 are straight
    /// lines, 3 and 4 clockwise and counter-clockwise arcs, 10 a circle, 13 and 14 the arcs that
    /// close the shape back to its first point.
    /// </summary>
    public enum AirspaceBoundaryVia
    {
        Point = 1,
        DirectPost = 2,
        ClockwiseArc = 3,
        CcwArc = 4,
        Circle = 10,
        CourseFromPoint = 13,
        CourseToPoint = 14,
    }
}
