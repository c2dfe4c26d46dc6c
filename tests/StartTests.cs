using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using P2ADataLinq;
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
            Assert.Equal("DefaultGPSPlan orig IFR, ATC DefaultATCPlan", InFreshDomain(MakeGPSPlanAsTheFltPlanPanelDoes, "plan"));
        }

        /// <summary>Runs the job in a fresh AppDomain (a DataMgr that Init has never run in) and gives what it stored under the key.</summary>
        static object InFreshDomain(CrossAppDomainDelegate job, string key)
        {
            var domain = AppDomain.CreateDomain(key, null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(job);
                return domain.GetData(key);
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

        /// <summary>
        /// The start loads the aircraft profiles and the profile panel loads them again when it is
        /// built: the panel's list holds the current profile it selects, and Save writes its edit.
        /// </summary>
        [Fact]
        public void ProfilePanelEditsTheCurrentProfile()
        {
            Assert.Equal("in the list, saved 9500", InFreshDomain(EditTheCurrentProfileAsTheProfilePanelDoes, "profile"));
        }

        static void EditTheCurrentProfileAsTheProfilePanelDoes()
        {
            string file = Path.Combine(Path.GetTempPath(), "p2a-profiles-" + Guid.NewGuid().ToString("N") + ".xml");
            AircraftProfileMgr.Init(file);   // MainWindowVM.Init
            AircraftProfileMgr.Init(file);   // AcftProfileVM, when the panel is built
            AircraftProfile current = AircraftProfileMgr.CurrentAcftProfile;
            current.CruiseAltitude = 9500;
            AircraftProfileMgr.SaveProfiles();
            List<AircraftProfile> saved;
            using (var stream = File.OpenRead(file))
                saved = (List<AircraftProfile>)new XmlSerializer(typeof(List<AircraftProfile>)).Deserialize(stream);
            File.Delete(file);
            AppDomain.CurrentDomain.SetData("profile", (AircraftProfileMgr.Profiles.Contains(current) ? "in the list" : "not in the list") + ", saved " + saved[0].CruiseAltitude);
        }
    }
}
