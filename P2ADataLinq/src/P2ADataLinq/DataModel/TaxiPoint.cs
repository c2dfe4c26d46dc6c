/*
 * Maps a row of the TaxiPoints table through LinqToDB attributes and wraps its raw nullable
 * columns in typed properties such as PtType, PushbkType, ParkingType and Position. Position is a
 * GeoPoint built lazily from the latitude and longitude columns. It subscribes to the GeoPoint's
 * change event, so moving the point on the map writes back into those columns. OwnerAirport and
 * TaxiPaths are fetched through DataMgr on first read and cached in fields. Remove reconnects the
 * attached paths before deleting, and equality rests on Id alone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GMap.NET;
using LinqToDB;
using LinqToDB.DataProvider.SqlServer;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.DataModel
{
    [Table("TaxiPoints")]
    public partial class TaxiPoint
    {
        public TaxiPoint()
        {
        }
        /// <summary>
        /// Radius and Heading stay null when absent, while a missing pushback or park type is
        /// stored as None. Position is assigned last through its setter, which hooks the change
        /// event and fills both coordinate columns.
        /// </summary>
        public TaxiPoint(SerializableTaxiPt Pt)
        {
            Id = Pt.Id;
            AirportId = Pt.Airport_Id;
            type =(int) Pt.Type;
            Reverse = Pt.Reverse;
            Name = Pt.Name;
            Radius = Pt.Radius.HasValue ? (double?)Pt.Radius.Value : null;
            Heading = Pt.Heading.HasValue ? (double?)Pt.Heading.Value : null;
            PushbkType = Pt.PushbackType.HasValue ? Pt.PushbackType.Value : PushbackType.None;
            ParkingType = Pt.ParkType.HasValue ? Pt.ParkType.Value : ParkingAreaType.None;
            UserModified = Pt.UserModified;
            Position = Pt.Position;
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave it null. In the code shown, only the PtType setter raises it.
        /// </summary>
        protected void RaisePropertyChanged (string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler == null)
                return;

            handler (this, new PropertyChangedEventArgs (propertyName));
        }

        /// <summary>
        /// Keeps the stored columns in step when the GeoPoint is moved.
        /// </summary>
        void Position_GMapPositionChanged(object sender, PointLatLng point)
        {
            PositionLatitude = point.Lat;
            PositionLongitude = point.Lng;
        }
        /// <summary>
        /// Only the key and airport are set, so PtType reads None and Position falls back to (0,0)
        /// on first read.
        /// </summary>
        public static TaxiPoint CreateTaxiPoint (long id, long airportId)
        {
            TaxiPoint taxiPoint = new TaxiPoint ();
            taxiPoint.Id = id;
            taxiPoint.AirportId = airportId;
            return taxiPoint;
        }

        #region non-db members

        private Airport _owner_airport;
        internal GeoPoint _position;
        private List<TaxiPath> _taxiPaths;

        public long TempID { get; set; }
        public string TempName { get; set; }
        public long xpId { get; set; }

       
          /// <summary>
          /// The pushbackType column holds the enum as a long, and a null column reads as null.
          /// </summary>
          public PushbackType? PushbkType { get => (PushbackType?)pushbackType; set => pushbackType = (long?)value; }
        /// <summary>
        /// A null parkType reads as None. The setter always writes a value, so after any assignment
        /// the column is no longer null.
        /// </summary>
        public ParkingAreaType ParkingType { get => (ParkingAreaType)(parkType ?? (long)ParkingAreaType.None); set => parkType = (long)value; }
        public double Score { get; set; }
        public double RoutingScore { get; set; }


        #endregion
        public TaxiPointType PtType
        {
            get {
                if (type != null)
                    return (TaxiPointType)type;
                else
                    return TaxiPointType.None;
            }
            set {
                // Comparing through the getter means assigning None to a null column neither
                // writes the column nor raises the event.
                if (PtType != value) {
                    type = (long)value;
                    RaisePropertyChanged(nameof(PtType));
                }
            }
        }

        /// <summary>
        /// With AirportId &gt; 0, the base airport is looked up first, then the full airport is
        /// fetched by its ICAO code, falling back to the base one. With AirportId 0 or below it
        /// returns null and tries again on each read. A cached value is not refreshed if AirportId
        /// changes later.
        /// </summary>
        public Airport OwnerAirport 
        {
            get
            {
                if (_owner_airport == null)
                {
                    if (AirportId > 0)
                    {
                        var tmp = DataMgr.GetBaseAirport(AirportId);
                        _owner_airport = DataMgr.GetAirport(tmp.IcaoCode);
                        if (_owner_airport == null)
                            _owner_airport = tmp;
                    }
                }
                return _owner_airport;
              
            }
        }
        public GeoPoint Position 
        {
            get
            {
                // Null coordinate columns give a (0,0) GeoPoint, but the columns themselves stay
                // null until that GeoPoint moves.
                if (_position == null)
                {
                    if (PositionLatitude.HasValue)
                        _position = new GeoPoint(PositionLatitude.Value, PositionLongitude.Value);
                    else
                        _position = new GeoPoint(0,0);
                    if (_position != null)
                        _position.GMapPositionChanged += Position_GMapPositionChanged;
                }
                return _position;
            }
            set
            {
                // The old GeoPoint is unsubscribed before replacement so it no longer writes into
                // this row.
                if (_position != value)
                {
                    if (_position != null)
                        _position.GMapPositionChanged -= Position_GMapPositionChanged;
                    _position = value;
                    if (_position != null)
                        _position.GMapPositionChanged += Position_GMapPositionChanged;
                    PositionLatitude = value.Latitude;
                    PositionLongitude = value.Longitude;
                }
            }

        }
        public List<TaxiPath> TaxiPaths
        {
            get
            {
                // Loaded once by Id, and later database changes are not seen by this instance.
                if (_taxiPaths == null)
                {
                    _taxiPaths = DataMgr.GetTaxiPaths(Id);

                }
                return _taxiPaths;
            }
           
        }

        public void Remove()
        {
            // With zero or one path nothing is removed, not even the point itself.
            if(TaxiPaths.Count > 1)
            {
                TaxiPoint other_end = null;
                TaxiPath pathtoremove = TaxiPaths[0];
                if (pathtoremove != null)
                {
                    // The neighbour on the first path becomes the replacement. For paths
                    // A(this,P), B(this,Q) and C(R,this), other_end is P.
                    if (pathtoremove.TaxiPoints[0].Matches(this) && pathtoremove.TaxiPoints.Count > 1)
                    {
                        other_end = pathtoremove.TaxiPoints[1];
                    }
                    else
                    {
                        other_end = pathtoremove.TaxiPoints[0];
                    }
 
                    // Each later path drops this point, matched by Id via Equals, and appends
                    // other_end, so B becomes (Q,P) and C becomes (R,P). The loop stops at the
                    // first null path.
                    for (int i = 1; i < TaxiPaths.Count; i++)
                    {
                        TaxiPath path = TaxiPaths[i];
                        if (path != null)
                        {
                            path.TaxiPoints.Remove(this);
                            path.TaxiPoints.Add(other_end);

                        }
                        else
                            break;
                    }
                    // Path A, now redundant, is deleted before the point itself.
                    DataMgr.DeleteTaxiPathFromDB(pathtoremove);
                }
          
                DataMgr.DeleteTaxiPointFromDB(this);
            }
        }
        
        /// <summary>
        /// Returns the result as a boxed bool. All Matches overloads compare coordinates with exact
        /// double equality.
        /// </summary>
        public Object Matches(GeoPoint Pt)
        {
            return Pt.Latitude == Position.Latitude && Pt.Longitude == Position.Longitude;
        }
        public bool Matches(PointLatLng Pt)
        {
            if (Pt.Lat == Position.Latitude)
                return Pt.Lng == Position.Longitude;
            return false;
        }
        public bool Matches(TaxiPoint Pt)
        {
            if (Pt.Position.Latitude == Position.Latitude)
                return Pt.Position.Longitude == Position.Longitude;
            return false;
        }

        /// <summary>
        /// Identity is the Id alone, so two unsaved points that both have Id 0 compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is TaxiPoint)
            {
                if (((TaxiPoint)obj).Id == this.Id)
                    return true;
                else 
                    return false;
            }
            else 
                return false;
        }

        /// <summary>
        /// The long Id is truncated to int, and equal Ids still give equal hashes, as Equals
        /// requires.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)Id;
        }

        #region Columns
        /// <summary>
        /// The value is assigned by the database identity column.
        /// </summary>
        [PrimaryKey,Identity,Column]
        public long Id {get; set; }

        [Nullable,Column]
        public long? type { get; set; }

        [Nullable,Column("Position_Latitude")]
        public double? PositionLatitude { get; set; }

        [Nullable,Column("Position_Longitude")]
        public double? PositionLongitude { get; set; }

        [Column,Nullable]
        public bool? Reverse { get; set; }

        [Column,Nullable]
        public string Name { get; set; }

        [Nullable,Column]
        public double? Radius { get; set; }

        [Nullable,Column]
        public double? Heading { get; set; }

        [Nullable,Column]
        public long? pushbackType { get; set; }

        [Nullable,Column]
        public long? parkType { get; set; }
        [Nullable, Column]    
        public bool? UserModified { get; set; }

        [Column("Airport_Id"), NotNull]
        public long AirportId { get; set; }
        #endregion
        #region Associations

      

        /// <summary>
        /// FK_TaxiPoints_0_0
        /// </summary>
        [Association(ThisKey="Airport_Id", OtherKey="Id", CanBeNull=false)]
        public Airport airport { get; set; }
        /// <summary>
        /// Holds the link rows that join this point to taxi paths.
        /// </summary>
        [Association(ThisKey = "Id", OtherKey = "TaxiPointsId", CanBeNull = true)]
        public List<TaxiPathTaxiPoint> taxiPathTaxiPoints { get; set; }

        #endregion
    }
}
