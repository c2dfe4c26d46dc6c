/*
 * Groups three double factors, Engage, Track and Disengage, which the constructor sets together
 * with no range checks.
 */
namespace P2ADataLinq.Data.FltPlan
{
    public struct XtFactors
    {
        public double Engage;
        public double Track;
        public double Disengage;
        public XtFactors(double engage, double track, double disengage)
        {
            Engage = engage;
            Track = track;
            Disengage = disengage;
        }
    }
}
