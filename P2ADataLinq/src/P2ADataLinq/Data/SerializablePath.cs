/*
 * Copies a TaxiPath entity, with its airport code and taxi points, into a flat object whose scalar
 * properties are nullable. Build it with the parameterless constructor and setters, or pass a
 * TaxiPath so the constructor runs Init. Init fills every scalar, then converts each TaxiPoint
 * into a SerializableTaxiPt and appends it to TaxiPts.
 */
using System;
using System.Collections.Generic;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data
{
    public partial class SerializablePath
    {
        private long _Id;
        private P2AEnums.TaxiPathType? _Type;
        private P2AEnums.surfaceType? _SurfaceType;
        private double? _Width;
        private double? _WeightLimit;
        private string _Name;
        /// <summary>
        /// UserModified starts as false rather than null, so an object built with the parameterless
        /// constructor reports false until something sets it.
        /// </summary>
        private bool? _UserModified = false;
        private long _Airport_Id;
        private string _Airport_ICAO;
        /// <summary>
        /// The list is created up front so Init can add to it without a null check; the setter can
        /// still replace it.
        /// </summary>
        private List<SerializableTaxiPt> _TaxiPts = new List<SerializableTaxiPt>();
        public SerializablePath() { }

        public SerializablePath(TaxiPath Pth)
        {
            // Init passes any exception on to the caller, so a failing source is reported
            // rather than silently leaving this copy only partly filled.
            Init(Pth);
        }
        public List<SerializableTaxiPt> TaxiPts { get { return _TaxiPts; } set { _TaxiPts = value; } }

        public long Id { get { return _Id; } set { _Id = value; } }
        public P2AEnums.TaxiPathType? Type { get { return _Type; } set { _Type = value; } }
        public P2AEnums.surfaceType? SurfaceType { get { return _SurfaceType; } set { _SurfaceType = value; } }
        public double? Width { get { return _Width; } set { _Width = value; } }
        public double? WeightLimit { get { return _WeightLimit; } set { _WeightLimit = value; } }
        public string Name { get { return _Name; } set { _Name = value; } }
        public bool? UserModified { get { return _UserModified; } set { _UserModified = value; } }
        public long Airport_Id { get { return _Airport_Id; } set { _Airport_Id = value; } }
        public string Airport_ICAO { get { return _Airport_ICAO; } set { _Airport_ICAO = value; } }
        /// <summary>
        /// Pth and Pth.OwnerAirport must be non-null because both are dereferenced. TaxiPts is
        /// appended to and not cleared, so calling Init twice on one object lists each point twice.
        /// </summary>
        public void Init(TaxiPath Pth)
        {
            try
            {
                Id = Pth.Id;
                Airport_Id = Pth.AirportId;
                Airport_ICAO = Pth.OwnerAirport.IcaoCode;
                // A missing path type becomes enum value 5, so Type is never null after Init even
                // though the property allows null.
                Type = (P2AEnums.TaxiPathType?)(Pth.type.HasValue ? (int)Pth.type.Value : 5);
                SurfaceType = (P2AEnums.surfaceType?)Pth.SurfaceTyp;
                // A missing width or weight limit becomes 0; for example, a null Width yields 0.0.
                // These nullable properties are therefore always filled after Init.
                Width = Pth.Width.HasValue ? (double)Pth.Width : 0;
                WeightLimit = Pth.WeightLimit.HasValue ? (double)Pth.WeightLimit : 0;
                Name = Pth.Name;
                UserModified = (Pth.UserModified.HasValue ? Pth.UserModified : false).Value; foreach (TaxiPoint Pt in Pth.TaxiPoints) { SerializableTaxiPt STPt = new SerializableTaxiPt(Pt); TaxiPts.Add(STPt); }
            
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
