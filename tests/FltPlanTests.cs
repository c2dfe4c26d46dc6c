using System;
using System.IO;
using System.Linq;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.Data.FltPlan;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using LinqToDB.Data;
using Xunit;

namespace WelmeDor.Tests
{
    /// <summary>Flight-plan jobs (issue 4) on airports, fixes and airways the tests insert.</summary>
    [Collection("Data")]
    public class FltPlanTests
    {
        private readonly DataFixture data;

        public FltPlanTests(DataFixture data)
        {
            this.data = data;
            if (AircraftProfileMgr.GetFirstProfile() == null)
                AircraftProfileMgr.AddProfile(new AircraftProfile { Name = "Test", ClimbTAS = 150, CruiseTAS = 180, ClimbRate = 1500, DescentRate = 1000, CruiseAltitude = 9000 });
            if (DataMgr.GetAirport("KFPA") != null) return;
            long a = AddApt(2001, "KFPA", 40.0, -75.0);
            long b = AddApt(2002, "KFPB", 40.0, -73.0);
            data.Add(false, DataFixture.Rwy(a, "KFPA", "09", 90, 40.0, -75.01));
            data.Add(false, DataFixture.Rwy(b, "KFPB", "27", 270, 40.0, -72.99));
            long f1 = Fix("FPONE", 40.05, -74.6), f2 = Fix("FPTWO", 40.10, -74.0), f3 = Fix("FPTRE", 40.05, -73.4), f4 = Fix("FPFOR", 40.0, -72.5);
            long awy = data.Add(true, new Airway { Identifier = "V901" });
            data.Add(true, Seg(awy, "FPONE", f1, "FPTWO", f2));
            data.Add(true, Seg(awy, "FPTWO", f2, "FPTRE", f3));
            data.Add(true, Seg(awy, "FPTRE", f3, "FPFOR", f4));
            DataMgr.LoadAirports();
            DataMgr.LoadAirways().Wait();
        }

        private static long AddApt(long id, string icao, double lat, double lon)
        {
            var apt = DataFixture.Apt(icao, lat, lon, id);
            apt.TransitionAltitude = 18000;
            foreach (var cs in new[] { DataMgr.P2ABaseDBConnString, DataMgr.P2ADynamicDBConnString })
                using (var db = new P2ADataDB(cs))
                    db.BulkCopy(new LinqToDB.Data.BulkCopyOptions { KeepIdentity = true }, new[] { apt });
            return id;
        }

        private long Fix(string ident, double lat, double lon) =>
            data.Add(true, new NavFix { Identifier = ident, PositionLatitude = lat, PositionLongitude = lon, CountryCode = "US" });

        private static AirwaySegment Seg(long awy, string from, long fromId, string to, long toId) =>
            new AirwaySegment { AirwayId = awy, Fix1Identifier = from, Fix2Identifier = to, NavFix1Id = fromId, NavFix2Id = toId, Type = AirwayType.Both, Direction = AirwaySegmentDirection.Any };

        private static FltPlan NewPlan()
        {
            var fp = new FltPlan { Type = FltPlanType.IFR, Name = "TEST" };
            fp.DepartureAirport = DataMgr.GetAirport("KFPA");
            fp.DestinationAirport = DataMgr.GetAirport("KFPB");
            fp.CruiseAltitude = 9000;
            fp.PlanGS = 180;
            fp.DescentRate = 1000;
            return fp;
        }

        private static string[] Idents(System.Collections.Generic.IEnumerable<Wpt> wpts) => wpts.Select(w => w.Identifier).ToArray();

        [Fact]
        public void BuildsAndChecksARoute()
        {
            var fp = NewPlan();
            fp.AddWpt(new Wpt(DataMgr.GetNavFix("FPONE")), AirwayType.Direct);
            fp.AddAirway(DataMgr.GetNavFix("FPONE"), DataMgr.GetNavFix("FPTRE"), DataMgr.GetAirway("V901"));

            Assert.True(fp.Validate(), fp.ValidityMessage);   // builds the routes and their altitudes
            Assert.Equal(new[] { "KFPA", "FPONE", "FPTWO", "FPTRE", "KFPB" }, Idents(fp.DisplayRoute.Where(w => w.Type != WptType.TOD)));
            Assert.True(fp.PlanDist > 80 && fp.PlanDist < 120);
            Assert.Equal(9000, fp.DisplayRoute.Max(w => w.TargetAltitude));
            var tod = fp.DisplayRoute.Single(w => w.Type == WptType.TOD);   // top of descent, on the route at cruise altitude
            Assert.Equal(9000, tod.TargetAltitude);
            Assert.True(fp.DisplayRoute.IndexOf(tod) > 1 && fp.TODDist > 0);
            Assert.Equal(100, fp.DisplayRoute.Last().TargetAltitude);

            fp.RemoveDisplayWptsAt(fp.DisplayRoute.FindIndex(w => w.Identifier == "FPTWO"));
            Assert.DoesNotContain(fp.DisplayRoute, w => w.Identifier == "FPTWO");

            fp.CruiseAltitude = 400;   // read as FL400; eastbound, it is raised to the odd level
            Assert.Equal(41000, fp.CruiseAltitude);
            fp.DepartureAirport = null;
            Assert.False(fp.Validate());
        }
    }
}
