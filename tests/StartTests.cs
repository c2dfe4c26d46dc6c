using System;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>The program's start order: the main window makes its panels before DataMgr.Init runs.</summary>
    public class StartTests
    {
        /// <summary>
        /// The flight-plan panel's view model makes a GPS plan and sets its state and type before
        /// DataMgr.Init; a fresh AppDomain holds a DataMgr that Init has never run in.
        /// </summary>
        [Fact]
        public void GPSPlanExistsBeforeInit()
        {
            var domain = AppDomain.CreateDomain("start", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(MakeGPSPlanAsTheFltPlanPanelDoes);
                Assert.Equal("DefaultGPSPlan orig IFR, ATC DefaultATCPlan", domain.GetData("plan"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void MakeGPSPlanAsTheFltPlanPanelDoes()
        {
            DataMgr.CreateNewGPSFltPlan();
            DataMgr.GPSFltPlan.State = FltPlanState.orig;
            DataMgr.GPSFltPlan.Type = FltPlanType.IFR;
            AppDomain.CurrentDomain.SetData("plan", (DataMgr.DataMgrInitialized ? "after Init " : "") + DataMgr.GPSFltPlan.Identifier + " " + DataMgr.GPSFltPlan.State + " " + DataMgr.GPSFltPlan.Type + ", ATC " + DataMgr.ATCFltPlan.Identifier);
        }
    }
}
