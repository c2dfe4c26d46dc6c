using P2ADataLinq.Data;

namespace P2ADataLinq
{
    /// <summary>P2ASIM: the user aircraft and the simulator found through FSUIPC.</summary>
    public static partial class P2ASIM
    {
        /// <summary>Follows the aircraft: DataMgr.userAcft takes the new values (feet, knots, as UserAcft.Update converts them).</summary>
        static partial void OnAcftDataChanged() => DataMgr.userAcft?.Update();

        static partial void DetectFSUIPCSim() => SIMVersion = SimDetector.DetectFSUIPCType().Type ?? "";
    }
}
