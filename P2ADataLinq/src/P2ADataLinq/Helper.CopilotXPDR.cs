using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public static partial class Helper
    {
        /// <summary>
        /// When the copilot handles the transponder (AppSettings.CopilotChangesXPDR), sets ATC's
        /// assigned squawk code on it and switches it on, as the ATC readbacks do.
        /// </summary>
        public static void CheckCopilotChangeXPDR()
        {
            var acft = DataMgr.userAcft;
            if (!AppSettings.CopilotChangesXPDR || acft == null || string.IsNullOrEmpty(ATCMgr.AssignedSquawkCode)) return;
            if (acft.SquawkCode != ATCMgr.AssignedSquawkCode) acft.SquawkCode = ATCMgr.AssignedSquawkCode;
            if (acft.XPDRMode != XPDRMode.Active) acft.XPDRMode = XPDRMode.Active;
        }
    }
}
