/*
 * Maps the Airports table to a LinqToDB entity, with scalar columns and one-to-many associations
 * that join on the airport Id, and picks instrument approaches from that data. Approaches are read
 * through DataMgr.GetApproaches on first use and cached in FINALApproaches. Both selection methods
 * group those approaches by TypeName and walk DataMgr.ApprTypePrecedence in order.
 * PreferredIFRApproach then matches the chosen group to LandingRunways by runway-name prefix and
 * prefers the longest runway that passes IsGood. The private helpers test a runway against the
 * landing or takeoff lists by exact name, or against this airport by ICAO code.
 */
using P2ADataLinq.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB.Mapping;

namespace P2ADataLinq.DataModel
{
    [Table(Name = "Airports")]
    public partial class Airport
    {
        /// <summary>
        /// Backing store for runways; it is null until the mapper or a caller assigns it.
        /// </summary>
        List<Runway> _runways;

        /// <summary>
        /// Every association below uses Id as ThisKey, so related rows are joined through this
        /// identity value.
        /// </summary>
        [PrimaryKey()]
        [Identity()]
        [Column()]
        public long Id { get; set; }

        [Column()]
        [Nullable()]
        public string Name { get; set; }

        [Column(Name = "ICAO_Code")]
        [Nullable()]
        public string IcaoCode { get; set; }

        [Column()]
        [Nullable()]
        public double? Elevation { get; set; }

        [Column()]
        [Nullable()]
        public double? magVar { get; set; }
        [Column(Name = "Position_Latitude")]
        [Nullable()]
        public double? PositionLatitude { get; set; }

        [Column(Name = "Position_Longitude")]
        [Nullable()]
        public double? PositionLongitude { get; set; }

        [Column()]
        [Nullable()]
        public string CountryCode { get; set; }

        [Column()]
        [Nullable()]
        public string Country { get; set; }

        [Column()]
        [Nullable()]
        public string City { get; set; }

        [Column()]
        [Nullable()]
        public string State { get; set; }

        [Column()]
        [Nullable()]
        public bool? UserModified { get; set; }

        [Column()]
        [Nullable()]
        public long? TransitionAltitude { get; set; }
               
        /// <summary>
        /// Here OtherKey is "Airport_Id", while the associations further down use "AirportId".
        /// </summary>
        [Association(ThisKey = "Id", OtherKey = "Airport_Id", CanBeNull = true)]
        public List<ApproachTransition> APPRTransitions { get; set; }
        [Association(ThisKey = "Id", OtherKey = "Airport_Id", CanBeNull = true)]
        public List<ATCController> AtcControllers { get; set; }
        /// <summary>
        /// This is the same list object as FINALApproaches, read from the database on first use
        /// when that association has not been loaded.
        /// </summary>
        public List<Approach> Approaches
        {
            get
            {
                // If the association was not loaded, the fetched list is stored and later calls
                // reuse it. If the fetch itself gives null, the next call fetches again.
                return FINALApproaches ?? (FINALApproaches = DataMgr.GetApproaches(Id, IsFromBaseDB));
            }
        }
        [Association(ThisKey = "Id", OtherKey = "AirportId", CanBeNull = true)]
        public List<Approach> FINALApproaches { get; set; }
        [Association(ThisKey = "Id", OtherKey = "AirportId", CanBeNull = true)]
        public List<FuelPoint> fuelPoints { get; set; }

        [Association(ThisKey = "Id", OtherKey = "AirportId", CanBeNull = true)]
        public List<Gate> gates { get; set; }
        [Association(ThisKey = "Id", OtherKey = "AirportId", CanBeNull = true)]
        public List<Helipad> helipads { get; set; }
        [Association(ThisKey = "Id", OtherKey = "AirportId", CanBeNull = true)]
        public List<Runway> runways 
        {
            get
            {
                return _runways;
            }
            set
            {
                _runways = value;
            }
        }
        [Association(ThisKey = "Id", OtherKey = "AirportId", CanBeNull = true)]
        public List<SIDSegment> SidSegs { get; set; }
        [Association(ThisKey = "Id", OtherKey = "AirportId", CanBeNull = true)]
        public List<STARSegment> StarSegs { get; set; }
        [Association(ThisKey = "Id", OtherKey = "AirportId", CanBeNull = true)]
        public List<TaxiPath> taxiPaths { get; set; }

        [Association(ThisKey = "Id", OtherKey = "AirportId", CanBeNull = true)]
        public List<TaxiPoint> taxiPoints { get; set; }

        /// <summary>
        /// Types missing from the precedence list are dropped. Within one type, approaches keep the
        /// order of the groups. Example: with precedence ILS, RNAV and approaches RNAV 09, ILS 27,
        /// VOR 09, the result is ILS 27, RNAV 09.
        /// </summary>
        public List<Approach> PreferredApproachesByPrecedence()
        {
            var apprGrouped = Approaches.GroupBy(a => a.TypeName);
            List<Approach> orderedList = new List<Approach>();
            foreach (var apprType in DataMgr.ApprTypePrecedence)
            {
                // Each pass flattens all groups and keeps only the current type, so every pass
                // scans every approach.
                orderedList.AddRange(apprGrouped.SelectMany(a => a, (p, a) => new { p, a }).Where(pa => pa.a.TypeName == apprType).Select(pa => pa.a));
            }
            return orderedList;
        }

        public Approach PreferredIFRApproach(bool isVectored = false)
        {
            var apprGrouped = Approaches.GroupBy(a => a.TypeName);
            IGrouping<string, Approach> preferredAppr = null;
            // The first type that has any approach wins. Lower types are never tried, even if no
            // runway matches that type later and the method returns null.
            foreach (var apprType in DataMgr.ApprTypePrecedence)
            {
                preferredAppr = apprGrouped.Where(g => g.Key == apprType).FirstOrDefault();
                if (preferredAppr != null) break;
            }
            if (preferredAppr == null) return null;
            List<Runway> jetways= null;
            // An approach is kept when its Rwy is a prefix of some landing runway name. Only the
            // first matching runway in LandingRunways is taken, so Rwy "09" gives "09L" and not
            // "09R" if "09L" comes first.
            jetways = preferredAppr.Where(a => LandingRunways.Any(tr => tr.Name.StartsWith(a.Rwy))).Select(a => LandingRunways.Where(tr => tr.Name.StartsWith(a.Rwy)).First()).ToList();
            // After the descending sort by usable length, the first element is the longest runway
            // that passes IsGood. Only runways that pass IsGood are kept.
            List<Runway> longerRunways = jetways.OrderByDescending(r => r.GetUsableLength())
                                                                  .Where(a => a.IsGood()).ToList();
            if (longerRunways.Count == 0)
            {
                // If no candidate passes IsGood, this falls back to open runways with ILS, again
                // longest first.
                longerRunways = jetways.OrderByDescending(r => r.GetUsableLength())
                                .Where(a => a.IsClosed == false && a.HasILS == true).ToList();
            }
            if (longerRunways != null && longerRunways.Count > 0)
            {
                // The match here is by prefix on the name, the same as the match used to build the
                // candidate list.
                return preferredAppr.Where(p => longerRunways.First().Name.StartsWith(p.Rwy)).FirstOrDefault();

            }
            return null;

        }
        /// <summary>
        /// These checks compare names exactly, unlike the prefix match used in
        /// PreferredIFRApproach.
        /// </summary>
        private bool isRunwayLanding(Runway r)
        {
            return LandingRunways.Any(tr => tr.Name == r.Name);
        }

        private bool isRunwayTakeoff(Runway r)
        {
            return TakeoffRunways.Any(tr => tr.Name == r.Name);
        }

        private bool isRunwayOfAirport(Runway r)
        {
            if (r != null)
            {
                // C# string equality is ordinal and case-sensitive, and two null codes count as
                // equal.
                return r.AptIcao == IcaoCode;
            }
            return false;
        }
    }
}
