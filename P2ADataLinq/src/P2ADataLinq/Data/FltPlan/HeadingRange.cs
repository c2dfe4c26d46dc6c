/*
 * Holds an inclusive heading interval whose ends pass through NavMath.Normalize360, so a range can
 * wrap past north when Min exceeds Max.
 */
namespace P2ADataLinq.Data.FltPlan
{
    public struct HeadingRange
    {
        public int Min;
        public int Max;
        public HeadingRange(int min, int max)
        {
            Min = (int)NavMath.Normalize360(min);
            Max = (int)NavMath.Normalize360(max);
        }
        public bool Contains(int heading)
        {
            heading = (int)NavMath.Normalize360(heading);
            if (Min <= Max)
            {
                return heading >= Min && heading <= Max;
            }
            // Wrapped case, e.g. Min 350 and Max 10: 355 and 5 match, while 180 fails both tests.
            return heading >= Min || heading <= Max;
        }
    }
}
