namespace P2ADataLinq.Data
{
    /// <summary>The aircraft's GPS unit DataMgr keeps (DataMgr.gps); its plan is DataMgr.GPSFltPlan. Nothing reads members of it yet.</summary>
    public class GPS
    {
    }
}
