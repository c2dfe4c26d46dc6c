/*
 * Copies a TaxiPoint's fields into flat get/set properties through Init, which either class's
 * TaxiPoint constructor calls, or a default constructor leaves for later. While copying, Init
 * turns missing nullable source values into defaults: false, 0, None or Unknown.
 * SerializableTaxiPt2 also runs the other way: its TaxiPoint property builds a new TaxiPoint from
 * the flat properties on first read and returns that same object afterwards. SerializableTaxiPt
 * only copies one way.
 */
using System;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
	/// <summary>
	/// Flat copy of a TaxiPoint that can also rebuild one through its TaxiPoint property.
	/// </summary>
	public class SerializableTaxiPt2
	{
		public SerializableTaxiPt2()
		{

		}

		public SerializableTaxiPt2(TaxiPoint Pt)
		{
			this.Init(Pt);
		}

		/// <summary>
		/// Built only on the first read and cached in _txP, so property changes made afterwards do
		/// not reach the returned object.
		/// </summary>
		public TaxiPoint TaxiPoint { 
			get{
				if (_txP == null)
				{
					_txP = new TaxiPoint();

					_txP.Id = this.Id;

					_txP.Name = this.Name;

					// Type, PushbackType and ParkType must hold values before the first read,
					// since Value on an empty nullable throws InvalidOperationException.
					_txP.PtType = this.Type.Value;

					_txP.Reverse = this.Reverse;

					// A null Radius stays null, and a float such as 3.5f widens to the double 3.5.
					_txP.Radius = this.Radius != null ? (double?)this.Radius : null;

					_txP.Heading = this.Heading != null ? (double?)this.Heading : null;

					_txP.Position = this.Position;

					_txP.PushbkType = this.PushbackType.Value;

					_txP.ParkingType = this.ParkType.Value;

					_txP.UserModified = this.UserModified;

					// Airport_ICAO has no counterpart here and is not copied back.
					_txP.AirportId = this.Airport_Id;

					_txP.Position = this.Position;
				}
				return _txP;
			}
		}

		public void Init(TaxiPoint Pt)
		{
			// Any exception ends the copy at that step and is passed on to the caller.
			// For example, a null type stops it after Id.
			try
			{
				this.Id = Pt.Id;
				this.Type = (TaxiPointType)Pt.type.Value;
				// Both a null Reverse and a false Reverse become false.
				this.Reverse = Pt.Reverse.HasValue ? Pt.Reverse.Value ? true : false : false;
				this.Name = Pt.Name;
				// A null source radius becomes 0; a value such as 12.5 is narrowed to 12.5f.
				this.Radius = (float)(Pt.Radius.HasValue ? Pt.Radius : 0);
				this.Heading = (float)(Pt.Heading.HasValue ? Pt.Heading : 0);
				// Here pushbackType must have a value or this line throws, unlike
				// SerializableTaxiPt, which falls back to None.
				this.PushbackType = (PushbackType)Pt.pushbackType.Value;
				// A missing parkType becomes ParkingAreaType.Unknown.
				this.ParkType = (ParkingAreaType)(Pt.parkType.HasValue ? Pt.parkType.Value : (int)ParkingAreaType.Unknown);
				this.UserModified = Pt.UserModified.HasValue ? Pt.UserModified : false;
				this.Airport_Id = Pt.AirportId;
				// Reads through OwnerAirport, so the source point needs its owner airport loaded.
				this.Airport_ICAO = Pt.OwnerAirport.IcaoCode;
				this.Position = Pt.Position;
			}
			catch(Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Init does not clear this cache, so a TaxiPoint already built keeps the values it had
		/// before a later Init.
		/// </summary>
		TaxiPoint _txP = null;

		long _Id;
		public long Id
		{
			get { return _Id; }
			set { _Id = value; }
		}

		TaxiPointType? _Type;
		/// <summary>
		/// Nullable here, so an instance from the default constructor has no type until one is set.
		/// </summary>
		public TaxiPointType? Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		bool? _Reverse;
		public bool? Reverse
		{
			get { return _Reverse; }
			set { _Reverse = value; }
		}

		string _Name;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		float? _Radius;
		public float? Radius
		{
			get { return _Radius; }
			set { _Radius = value; }
		}

		float? _Heading;
		public float? Heading
		{
			get { return _Heading; }
			set { _Heading = value; }
		}

		PushbackType? _PushbackType;
		public PushbackType? PushbackType
		{
			get { return _PushbackType; }
			set { _PushbackType = value; }
		}

		ParkingAreaType? _ParkType;
		public ParkingAreaType? ParkType
		{
			get { return _ParkType; }
			set { _ParkType = value; }
		}

		bool? _UserModified;
		public bool? UserModified
		{
			get { return _UserModified; }
			set { _UserModified = value; }
		}

		long _Airport_Id;
		public long Airport_Id
		{
			get { return _Airport_Id; }
			set { _Airport_Id = value; }
		}

		string _Airport_ICAO;
		public string Airport_ICAO
		{
			get { return _Airport_ICAO; }
			set { _Airport_ICAO = value; }
		}

		GeoPoint _Position;
		public GeoPoint Position
		{
			get { return _Position; }
			set { _Position = value; }
		}
	}


	/// <summary>
	/// One-way flat copy of a TaxiPoint with no way back to a TaxiPoint.
	/// </summary>
	public class SerializableTaxiPt
	{
		public SerializableTaxiPt()
		{

		}

		public SerializableTaxiPt(TaxiPoint Pt)
		{
			this.Init(Pt);
		}

		public void Init(TaxiPoint Pt)
		{
			try
			{
				this.Id = Pt.Id;
				this.Type = (TaxiPointType)Pt.type.Value;
				this.Reverse = Pt.Reverse.HasValue ? Pt.Reverse.Value ? true : false : false;
				this.Name = Pt.Name;
				this.Radius = (float)(Pt.Radius.HasValue ? Pt.Radius : 0);
				this.Heading = (float)(Pt.Heading.HasValue ? Pt.Heading : 0);
				// A missing pushbackType becomes None instead of throwing.
				this.PushbackType = (PushbackType)(Pt.pushbackType.HasValue ? Pt.pushbackType.Value : (int)P2AEnums.PushbackType.None);
				this.ParkType = (ParkingAreaType)(Pt.parkType.HasValue ? Pt.parkType.Value : (int)ParkingAreaType.Unknown);
				this.UserModified = Pt.UserModified.HasValue ? Pt.UserModified : false;
				this.Airport_Id = Pt.AirportId;
				this.Airport_ICAO = Pt.OwnerAirport.IcaoCode;
				this.Position = Pt.Position;
			}
			catch (Exception)
			{
				throw;
			}
		}


		long _Id;
		public long Id
		{
			get { return _Id; }
			set { _Id = value; }
		}

		TaxiPointType _Type;
		/// <summary>
		/// Not nullable, so before Init or a set it holds the enum's zero value.
		/// </summary>
		public TaxiPointType Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		bool? _Reverse;
		public bool? Reverse
		{
			get { return _Reverse; }
			set { _Reverse = value; }
		}

		string _Name;
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}

		float? _Radius;
		public float? Radius
		{
			get { return _Radius; }
			set { _Radius = value; }
		}

		float? _Heading;
		public float? Heading
		{
			get { return _Heading; }
			set { _Heading = value; }
		}

		PushbackType? _PushbackType;
		public PushbackType? PushbackType
		{
			get { return _PushbackType; }
			set { _PushbackType = value; }
		}

		ParkingAreaType? _ParkType;
		public ParkingAreaType? ParkType
		{
			get { return _ParkType; }
			set { _ParkType = value; }
		}

		bool? _UserModified;
		public bool? UserModified
		{
			get { return _UserModified; }
			set { _UserModified = value; }
		}

		long _Airport_Id;
		public long Airport_Id
		{
			get { return _Airport_Id; }
			set { _Airport_Id = value; }
		}

		string _Airport_ICAO;
		public string Airport_ICAO
		{
			get { return _Airport_ICAO; }
			set { _Airport_ICAO = value; }
		}

		GeoPoint _Position;
		public GeoPoint Position
		{
			get { return _Position; }
			set { _Position = value; }
		}
	}
}
