/*
 * Defines LINQ to DB mappings for four tables: BoundaryPoints, DMEs, Fuels and FuelPoints. Each
 * partial class pairs its column properties with hand-written wrappers that fetch related objects
 * through static DataMgr lookups on first read and cache them in private fields. Cached values are
 * not refreshed afterwards, so key columns and IsFromBaseDB should be set before a wrapper is
 * first read. Position wrappers turn the nullable latitude and longitude columns into a GeoPoint.
 */
using System;
using LinqToDB;
using LinqToDB.Mapping;
using P2ADataLinq.Data;
using System.Windows;
using System.Collections.Generic;
using static P2ADataLinq.Data.DataMgr;

namespace P2ADataLinq.DataModel
{
    [Table(Name="BoundaryPoints")]
    public partial class BoundaryPoint
    {
        #region Wrappers on columns that need special handling

        /// <summary>
        /// Passed to DataMgr.GetAirspace with the id, but only on the first OwnerAirspace read;
        /// changing it after that has no effect on the cached airspace.
        /// </summary>
        public bool IsFromBaseDB = false;

        Airspace _OwnerAirspace;
        public Airspace OwnerAirspace
        {
            get
            {
                if (_OwnerAirspace == null)
                {
                    // The cast throws InvalidOperationException when AirspaceId is null. If the
                    // lookup yields null, nothing is cached and the next read calls DataMgr again.
                    _OwnerAirspace = DataMgr.GetAirspace((long)AirspaceId,IsFromBaseDB);
                }

                return _OwnerAirspace;

            }
        }

        GeoPoint _Position;
        public GeoPoint Position
        {
            get
            {
                if (_Position == null)
                {
                    // Only latitude is tested. A row with latitude but no longitude makes the
                    // longitude cast throw, and a missing latitude gives a position of (0, 0).
                    if (this.PositionLatitude.HasValue)
                    {
                        _Position = new GeoPoint((double) this.PositionLatitude, (double) this.PositionLongitude);
                    }
                    else
                    {
                        _Position = new GeoPoint(0.0d,0.0d);
                    }
                    
                }

                return _Position;
            }
        }

        /// <summary>
        /// Scales degrees by 1000 and truncates toward zero, with latitude in X and longitude in Y.
        /// For example, 51.4775, -0.4614 becomes (51477, -461).
        /// </summary>
        public Point ToPoint
        {
            get {
                return new Point((int) (Position.Latitude * 1000), (int) (Position.Longitude * 1000)); 
            }
        }

        /// <summary>
        /// Reverses ToPoint by dividing by 1000, so (51477, -461) gives 51.477, -0.461; precision
        /// below a thousandth of a degree is already lost. It neither reads nor changes this
        /// instance.
        /// </summary>
        public GeoPoint PositionFromPoint(Point point)
        {
            return new GeoPoint((double) point.X / 1000.0d,(double) point.Y / 1000.0d); 
        }

        #endregion
    

		/// <summary>
		/// The trailing comments give the column's storage type; bool? columns are stored as
		/// INTEGER.
		/// </summary>
		[Column, PrimaryKey, Identity] public long        Id                         { get; set; } // INTEGER
		[Column("Position_Latitude"), Nullable] public double?      PositionLatitude           { get; set; } // REAL
		[Column("Position_Longitude"), Nullable] public double?      PositionLongitude          { get; set; } // REAL
		[Column, Nullable] public long?      BoundaryVia                { get; set; } // INTEGER

		[Column("CenterPosition_Latitude"), Nullable] public double?      CenterPositionLatitude     { get; set; } // REAL
		[Column("CenterPosition_Longitude"), Nullable] public double?      CenterPositionLongitude    { get; set; } // REAL
		[Column, Nullable] public double?      ArcDistance                { get; set; } // REAL
		[Column, Nullable] public double?      ArcBearing                 { get; set; } // REAL
		[Column, Nullable] public long?      AirspaceId                 { get; set; } // INTEGER
		[Column, Nullable] public bool?      UserModified               { get; set; } // INTEGER

		#region Backreferences

		/// <summary>
		/// This mapped association is separate from OwnerAirspace, which ignores it and loads
		/// through DataMgr instead.
		/// </summary>
		[Association(ThisKey="AirspaceId", OtherKey="Id", CanBeNull=true)]
		public Airspace airspace { get; set; }

		#endregion
	}

	[Table(Name="DMEs")]
	public partial class DME
	{
        private ILS _ILS;
        public ILS ILS
        {
            get
            {
                if (_ILS == null)
                {
                    // With no IlsId, no lookup is made and null is returned; the check repeats on
                    // every read until an ILS is found.
                    if (IlsId.HasValue)
                   {
                        _ILS = DataMgr.GetILS((long)IlsId);
                    }
                }

                return _ILS;
            }
        }

        VOR _VOR;
        public VOR VOR
        {
            get
            {
                if (_VOR == null)
                {
                    // Same rule as ILS: a null VorId yields null without calling DataMgr.
                    if (VorId.HasValue)
                    {
                        _VOR = DataMgr.GetVOR((long)VorId);
                    }
                }

                return _VOR;
            }
        }

        [ Column, PrimaryKey, Identity] public long        Id                         { get; set; } // INTEGER
		[ Column, Nullable] public double?      Elevation                  { get; set; } // REAL
		[ Column, Nullable] public double?      Range                      { get; set; } // REAL
		[ Column("Position_Latitude"), Nullable] public double?      PositionLatitude           { get; set; } // REAL
		[ Column("Position_Longitude"), Nullable] public double?      PositionLongitude          { get; set; } // REAL
		[ Column, Nullable] public bool?      UserModified               { get; set; } // INTEGER
		[ Column("ILS_Id"), Nullable] public long?      IlsId                      { get; set; } // INTEGER
		[ Column("VOR_Id"), Nullable] public long?      VorId                      { get; set; } // INTEGER
		[ Column, Nullable] public double?      Frequency                  { get; set; } // REAL

		#region Backreferences

		/// <summary>
		/// These lowercase association properties are mapping targets; the capitalised wrappers
		/// above never read them.
		/// </summary>
		[ Association(ThisKey="IlsId", OtherKey="Id", CanBeNull=true)]
		public ILS ils { get; set; }

		[ Association(ThisKey="VorId", OtherKey="Id", CanBeNull=true)]
		public VOR vor { get; set; }

		#endregion
	}

	[Table(Name="Fuels")]
	public partial class Fuel
	{
        private FuelPoint _FuelPoint;
        public FuelPoint FuelPoint
        {
            get
            {
                if (_FuelPoint == null)
                {
                    // FuelPointId is non-nullable, so a lookup is always attempted on the first
                    // read.
                    _FuelPoint = DataMgr.GetFuelPoint(this.FuelPointId);
                }

                return _FuelPoint;
            }
        }

        [Column, PrimaryKey, Identity] public long        Id                         { get; set; } // INTEGER
		[Column, Nullable] public long?      Type                       { get; set; } // INTEGER
		[Column, Nullable] public long?      Availability               { get; set; } // INTEGER
		[Column("FuelPoint_Id"), NotNull] public long        FuelPointId                { get; set; } // INTEGER

		#region Backreferences

		[Association(ThisKey="FuelPointId", OtherKey="Id", CanBeNull=false)]
		public FuelPoint fuelPoint { get; set; }

		#endregion
	}

	[Table(Name="FuelPoints")]
	public partial class FuelPoint
	{
        public bool IsFromBaseDB { get; set; } = false;

        public GeoPoint Position 
        {
            get
            {
                // The same lazy default as BoundaryPoint.Position: no latitude gives (0, 0), and
                // latitude without longitude throws.
                if (this.Position_ == null)
                {
                    if (this.PositionLatitude != null)
                    {
                        this.Position_ = new GeoPoint((double)this.PositionLatitude, (double)this.PositionLongitude);
                    }
                    else
                    {
                        this.Position_ = new GeoPoint(0.0d, 0.0d);
                    }
                }
                return this.Position_;
            }
        }
        /// <summary>
        /// Internal rather than private, so code elsewhere in the assembly can preset or clear the
        /// cached position.
        /// </summary>
        internal GeoPoint Position_;


        private Airport _Airport;
        public Airport Airport
        {
            get
            {
                if (this._Airport == null)
                {
                    // An AirportId of zero or below skips the lookup and leaves Airport null.
                    // Otherwise the id is resolved in two steps: through GetBaseAirport to an ICAO
                    // code, then through GetAirport by that code.
                    if (this.AirportId > 0)
                    {
                        string icao = DataMgr.GetBaseAirport(this.AirportId).IcaoCode;
                        this._Airport = DataMgr.GetAirport(icao);
                    }
                }
                return this._Airport;
            }
        }

        private List<Fuel> _Fuels;
        public List<Fuel> Fuels
        {
            get
            {
                if (this._Fuels == null)
                {
                    // The same list instance is returned on every later read, so callers that add
                    // or remove entries change the cached list itself.
                    this._Fuels = DataMgr.GetFuels(this.Id);
                }
                return this._Fuels;
            }
        }

        [ Column, Identity, PrimaryKey] public long        Id                         { get; set; } // INTEGER
		[ Column("Position_Latitude"), Nullable] public double?      PositionLatitude           { get; set; } // REAL
		[ Column("Position_Longitude"), Nullable] public double?      PositionLongitude          { get; set; } // REAL
		[ Column, Nullable] public bool?      UserModified               { get; set; } // INTEGER
		[ Column("Airport_Id"), NotNull] public long        AirportId                  { get; set; } // INTEGER

		#region Backreferences

		[ Association(ThisKey="AirportId", OtherKey="Id", CanBeNull=false)]
		public Airport airport { get; set; }

		/// <summary>
		/// A one-to-many mapping from this Id to Fuel.FuelPointId; the Fuels wrapper loads the same
		/// relation through DataMgr instead.
		/// </summary>
		[ Association(ThisKey="Id", OtherKey="FuelPointId", CanBeNull=true)]
		public List<Fuel> fuels { get; set; }

		#endregion
	}
}
