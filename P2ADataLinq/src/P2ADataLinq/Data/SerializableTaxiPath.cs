/*
 * Builds the same flat copy of a TaxiPath as SerializablePath, but its scalar properties are
 * non-nullable, so each one always holds a value. The TaxiPath constructor runs Init, which reads
 * the path and its owner airport. Init then converts each TaxiPoint into a SerializableTaxiPt and
 * appends them to TaxiPts in the source's enumeration order.
 */
using System;
using System.Collections.Generic;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data
{
    public class SerializableTaxiPath
    {
        private long _Id;
        /// <summary>
        /// Until Init or a setter runs, the fields hold their type defaults: 0, the enum's 0 value,
        /// false, and null strings.
        /// </summary>
        private P2AEnums.TaxiPathType _Type;
        private P2AEnums.surfaceType _SurfaceType;
        private double _Width;
        private double _WeightLimit;
        private string _Name;
        private bool _UserModified = false;
        private long _Airport_Id;
        private string _Airport_ICAO;
        private List<SerializableTaxiPt> _TaxiPts = new List<SerializableTaxiPt>();
        public SerializableTaxiPath() { }

        public SerializableTaxiPath(TaxiPath Pth)
        {
            // Errors inside Init propagate to the caller.
            Init(Pth);
        }
        public List<SerializableTaxiPt> TaxiPts { get { return _TaxiPts; } set { _TaxiPts = value; } }

        public long Id { get { return _Id; } set { _Id = value; } }
        public P2AEnums.TaxiPathType Type { get { return _Type; } set { _Type = value; } }
        public P2AEnums.surfaceType SurfaceType { get { return _SurfaceType; } set { _SurfaceType = value; } }
        public double Width { get { return _Width; } set { _Width = value; } }
        public double WeightLimit { get { return _WeightLimit; } set { _WeightLimit = value; } }
        public string Name { get { return _Name; } set { _Name = value; } }
        public bool UserModified { get { return _UserModified; } set { _UserModified = value; } }
        public long Airport_Id { get { return _Airport_Id; } set { _Airport_Id = value; } }
        public string Airport_ICAO { get { return _Airport_ICAO; } set { _Airport_ICAO = value; } }
        /// <summary>
        /// Requires non-null Pth and Pth.OwnerAirport. If reading fails, including inside a
        /// SerializableTaxiPt constructor, the properties and points already set stay in place
        /// before the exception reaches the caller.
        /// </summary>
        public void Init(TaxiPath Pth)
        {
            try
            {
                Id = Pth.Id;
                Airport_Id = Pth.AirportId;
                Airport_ICAO = Pth.OwnerAirport.IcaoCode;
                // A null type maps to enum value 5. Otherwise the source value goes through int,
                // so values map by number, not by name.
                Type = (P2AEnums.TaxiPathType)(Pth.type.HasValue ? (int)Pth.type.Value : 5);
                SurfaceType = (P2AEnums.surfaceType)Pth.SurfaceTyp;
                Width = Pth.Width.HasValue ? (double)Pth.Width : 0;
                WeightLimit = Pth.WeightLimit.HasValue ? (double)Pth.WeightLimit : 0;
                Name = Pth.Name;
                // A null UserModified is read as false.
                UserModified = (Pth.UserModified.HasValue ? Pth.UserModified : false).Value;
                foreach (TaxiPoint Pt in Pth.TaxiPoints) { SerializableTaxiPt STPt = new SerializableTaxiPt(Pt); TaxiPts.Add(STPt); }
            }
            catch (Exception e)
            {
                e.ToString();
                throw;
            }
        }
    }
}
