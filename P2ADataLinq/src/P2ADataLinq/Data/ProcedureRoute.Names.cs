namespace P2ADataLinq.Data
{
    /// <summary>Marks ProcedureRoute puts in the names of the points it constructs.</summary>
    internal static class Utilities
    {
        public const string Space = " ";
        /// <summary>Names an intercept (course-to) point; a point named by a radial gets the bearing after it.</summary>
        public const string No_Turn_Identifier = "(INTC)";
        /// <summary>Names a point on a DME arc or a holding turn.</summary>
        public const string D_Identifier = "(ARC)";
    }
}
