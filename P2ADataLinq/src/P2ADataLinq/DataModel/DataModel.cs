/*
 * Maps a SQLite navigation database onto LINQ to DB entity classes and opens connections to it.
 * P2ADataDB resolves a relative data-source file against DataMgr.DataPath and exposes one
 * queryable table per entity. VOR adds cached helper properties over its raw columns. Its DME list
 * is loaded through DataMgr on first read and kept in the same field the mapped dmes association
 * uses. AirspaceATCController and TaxiPathTaxiPoint are link tables keyed by two ids.
 */
using P2ADataLinq.P2AEnums;
using P2ADataLinq.Data;
using LinqToDB;
using LinqToDB.Mapping;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;

namespace P2ADataLinq.DataModel
{
    [Table("VORs")]
    public class VOR
    {
        // Table data

        private long idField;

        // Virtual properties

        private System.Collections.Generic.List<DME> dmesField;

        // Helper Properties

        /// <summary>
        /// Navaid type as per VORType Enumeration
        /// </summary>
        public VORType Type
        {
            get
            {
                // Needs type to hold a value: converting a null long? to the enum throws
                // InvalidOperationException.
                return (VORType)type;
            }
            set
            {
                // Stores the enum's underlying number in the raw type column, so Type and type
                // always read the same value.
                type = (long)value;
            }
        }

        /// <summary>
        /// Return DMEs associated with this VOR.
        /// </summary>
        public System.Collections.Generic.List<DME> DMEs
        {
            get
            {
                // dmesField is also the dmes association's backing field. A list already filled by
                // a query, even an empty one, is reused without a DataMgr call, and setting dmes
                // to null makes the next read reload.
                if (dmesField == null)
                {
                    dmesField = DataMgr.GetDMEsFromVOR(this.Id);
                }
                return dmesField;
            }
        }

        private GeoPoint pos;

        /// <summary>
        /// Return VOR geo position.
        /// </summary>
        public GeoPoint Position
        {
            get
            {
                // Built once and cached, so later edits to PositionLatitude or PositionLongitude
                // are not reflected, and the setter does not write the columns back.
                if (pos==null)
                {
                    // Only latitude is tested; a row with latitude but null longitude makes the
                    // (double) cast throw. A row with no latitude gets (0, 0).
                    if (PositionLatitude.HasValue)
                        pos = new GeoPoint((double)PositionLatitude, (double)PositionLongitude);
                    else
                        pos = new GeoPoint(0, 0);
                }
                return pos;                
            }
            set
            {
                pos = value;
            }
        }

        string _spkoenName;

        public string SpokenName
        {
            get
            {
                // Any exception, such as a null Name, returns null without caching, so the next
                // read tries again.
                try
                {
                    if (_spkoenName == null)
                    {
                        // "VOR" and "NDB" become spaces and "TAC" is removed in any case. For "SAN
                        // FRANCISCO VOR/DME" this gives "SAN FRANCISCO  /DME".
                        char[] chars = Name.Replace("VOR", " ").Replace("NDB", " ")
                                                .Replace("TAC", "", StringComparison.OrdinalIgnoreCase).Replace("VORTAC", "", StringComparison.OrdinalIgnoreCase).ToCharArray();
                        // Keeps spaces and characters from 'A' through 'z'. That range also
                        // includes '[', '\', ']', '^', '_' and '`', while digits and '/' are
                        // dropped, giving "SAN FRANCISCO  DME".
                        chars = chars.Where(c => (c >= 'A' && c <= 'z') || c == ' ').ToArray();
                        StringBuilder sb = new StringBuilder();
                        sb = sb.Append(chars.ToArray());
                        string sret = sb.ToString();
                        string[] parts = sret.Split(' ');
                        // Title-cases when there are several words or a single word longer than
                        // three letters. A lone short name such as "ABC" stays upper case.
                        if (parts.Count() > 1 || parts[0].Length >3)
                        {
                            // Empty parts from double spaces are dropped, the first letter keeps
                            // its case and the rest is lowered, and Distinct removes repeated
                            // words. ["SAN","FRANCISCO","","DME"] becomes "San Francisco Dme".
                            List<string> words = parts.Where(s => s.Length > 0).Select(s=>s[0] + s.Substring(1).ToLower()).Distinct().ToList();
                            sret = string.Join(" ", words);
                        }
                        // The cached result ignores any later change to Name.
                        _spkoenName = sret.Replace("VOR", " ").Replace("NDB", " ").Replace("TACAN", " ");
                    }
                    return _spkoenName;
                }
                catch (System.Exception ex)
                {
                    string s = ex.Message;
                }
                return null;

            }
        }
        /// <summary>
        /// Identity lets the database generate the value on insert.
        /// </summary>
        [Column, Identity, PrimaryKey]
        public long Id
        {
            get
            {
                return this.idField;
            }
            set
            {
                this.idField = value;
            }
        }

        [Column, Nullable]
        public string Name { get; set; }

        [Column("Position_Latitude"), Nullable]
        public double? PositionLatitude { get; set; }

        [Column("Position_Longitude"), Nullable]
        public double? PositionLongitude { get; set; }

        [Column, Nullable]
        public double? MagVar { get; set; }

        [Column, Nullable]
        public string Identifier { get; set; }

        [Column, Nullable]
        public string CountryCode { get; set; }

        /// <summary>
        /// Raw column behind the Type property.
        /// </summary>
        [Column, Nullable]
        public long? type { get; set; }

        [Column, Nullable]
        public double? Elevation { get; set; }

        [Column, Nullable]
        public double? Range { get; set; }

        [Column, Nullable]
        public double? Frequency { get; set; }

        [Column, Nullable]
        public bool? DMEOnly { get; set; }

        [Column, Nullable]
        public bool? DMEPresent { get; set; }

        [Column("Airport_ICAO"), Nullable]
        public string AirportIcao { get; set; }

        /// <summary> Has VOR been edited by the app and not X-Plane </summary>
        [Column, Nullable]
        public bool? UserModified { get; set; }

        /// <summary>
        /// Joins on DME.VorId and writes into the same list that the DMEs property caches.
        /// </summary>
        [Association(ThisKey = "Id", OtherKey = "VorId", CanBeNull = true)]
        public System.Collections.Generic.List<DME> dmes

        {
            get
            {
                return this.dmesField;
            }
            set
            {
                this.dmesField = value;
            }
        }
    }

    /// <summary>
    /// This class represents the LINQ-to-DB typed DataModel for Project2ATC data 
    /// </summary>
    /// <remarks>
    /// Integer types like "int" in X-Plane database are represented as "long" in SQLite.
    /// Floating point types like "float" in X-Plane database are represented as "double" in SQLite.
    /// </remarks>    
    public class P2ADataDB : LinqToDB.Data.DataConnection
    {
        /// <summary>
        /// The base navigation database (the airway queries' default connection).
        /// </summary>
        public P2ADataDB() : this(DataMgr.P2ABaseDBConnString) {}
        /// <summary>
        /// configuration is a SQLite connection string, not a configuration name; InDataFolder
        /// resolves its file before the base connection opens.
        /// </summary>
        public P2ADataDB(string configuration)
            : base(new DataOptions().UseSQLite(InDataFolder(configuration))) {}

        /// <summary>A relative "Data Source" file is taken from the data folder (DataMgr.DataPath).</summary>
        private static string InDataFolder(string connectionString)
        {
            // Parsing through the builder preserves the connection string's other keys while only
            // DataSource is rewritten.
            var csb = new System.Data.SQLite.SQLiteConnectionStringBuilder(connectionString);
            // Rooted paths, and all paths when DataPath is empty, pass through unchanged. With
            // DataPath "data", "Data Source=nav.db" becomes data/nav.db.
            if (!string.IsNullOrEmpty(DataMgr.DataPath) && !System.IO.Path.IsPathRooted(csb.DataSource))
                csb.DataSource = System.IO.Path.Combine(DataMgr.DataPath, csb.DataSource);
            return csb.ConnectionString;
        }

        /// <summary>
        /// Each property read returns a fresh ITable; nothing runs until a query built on it is
        /// enumerated.
        /// </summary>
        private ITable<T> GetTable<T>() where T : class => DataExtensions.GetTable<T>(this);
        public ITable<Airport> Airports { get { return GetTable<Airport>(); } }
        public ITable<Airspace> Airspaces { get { return GetTable<Airspace>(); } }
        public ITable<AirspaceATCController> AirspaceATCControllers { get { return GetTable<AirspaceATCController>(); } }
        public ITable<Airway> Airways { get { return GetTable<Airway>(); } }
        public ITable<AirwaySegment> AirwaySegments { get { return GetTable<AirwaySegment>(); } }
        public ITable<ApproachTransition> APPRTransitions { get { return GetTable<ApproachTransition>(); } }
        public ITable<ATCController> ATCControllers { get { return GetTable<ATCController>(); } }
        public ITable<BoundaryPoint> BoundaryPoints { get { return GetTable<BoundaryPoint>(); } }
        public ITable<DME> DMEs { get { return GetTable<DME>(); } }
        public ITable<Approach> FINALApproaches { get { return GetTable<Approach>(); } }
        public ITable<Fuel> Fuels { get { return GetTable<Fuel>(); } }
        public ITable<FuelPoint> FuelPoints { get { return GetTable<FuelPoint>(); } }
        public ITable<Gate> Gates { get { return GetTable<Gate>(); } }
        public ITable<GlideSlope> GlideSlopes { get { return GetTable<GlideSlope>(); } }
        public ITable<Helipad> Helipads { get { return GetTable<Helipad>(); } }
        public ITable<ILS> ILSs { get { return GetTable<ILS>(); } }
        public ITable<NavFix> NavFixes { get { return GetTable<NavFix>(); } }
        public ITable<NDB> NDBs { get { return GetTable<NDB>(); } }
        public ITable<Runway> Runways { get { return GetTable<Runway>(); } }
        public ITable<SIDSegment> SIDSegments { get { return GetTable<SIDSegment>(); } }
        public ITable<STARSegment> STARSegments { get { return GetTable<STARSegment>(); } }
        public ITable<TaxiPath> TaxiPaths { get { return GetTable<TaxiPath>(); } }
        public ITable<TaxiPathTaxiPoint> TaxiPathTaxiPoints { get { return GetTable<TaxiPathTaxiPoint>(); } }
        public ITable<TaxiPoint> TaxiPoints { get { return GetTable<TaxiPoint>(); } }
        public ITable<TERPLeg> TERPLegs { get { return GetTable<TERPLeg>(); } }
        public ITable<VOR> VORs { get { return GetTable<VOR>(); } }
    }

    /// <summary>
    /// Link table pairing airspaces with ATC controllers. Each pair may appear once because both
    /// ids form the key.
    /// </summary>
    [Table("AirspaceATCController")]
    public class AirspaceATCController
    {
        // Table data

        private long airspaceIdField;

        private long atcControllerIdField;

        /// <summary>
        /// PrimaryKey(1) makes Airspace_Id the second key column after ATCController_Id.
        /// </summary>
        [Column("Airspace_Id"), NotNull, PrimaryKey(1)]
        public long AirspaceId
        {
            get
            {
                return this.airspaceIdField;
            }
            set
            {
                this.airspaceIdField = value;
            }
        }

        [Column("ATCController_Id"), NotNull, PrimaryKey(0)]
        public long ATCControllerId
        {
            get
            {
                return this.atcControllerIdField;
            }
            set
            {
                this.atcControllerIdField = value;
            }
        }
    }

    /// <summary>
    /// Link table pairing taxi paths with taxi points, keyed by both ids with TaxiPaths_Id first.
    /// </summary>
    [Table("TaxiPathTaxiPoint")]
    public class TaxiPathTaxiPoint
    {
        // Table data

        private long taxiPathsIdField;

        private long taxiPointsIdField;

        // Virtual properties

        private TaxiPath taxiPathField;

        private TaxiPoint taxiPointField;

        [Column("TaxiPaths_Id"), NotNull, PrimaryKey(0)]
        public long TaxiPathsId
        {
            get
            {
                return this.taxiPathsIdField;
            }
            set
            {
                this.taxiPathsIdField = value;
            }
        }

        [Column("TaxiPoints_Id"), NotNull, PrimaryKey(1)]
        public long TaxiPointsId
        {
            get
            {
                return this.taxiPointsIdField;
            }
            set
            {
                this.taxiPointsIdField = value;
            }
        }

        /// <summary>
        /// CanBeNull = false lets LINQ to DB use an inner join when a query reaches through this
        /// association. The field stays null unless a query loads it.
        /// </summary>
        [Association(ThisKey = "TaxiPathsId", OtherKey = "Id", CanBeNull = false)]
        public TaxiPath TaxiPath
        {
            get
            {
                return this.taxiPathField;
            }
            set
            {
                this.taxiPathField = value;
            }
        }

        /// <summary>
        /// Same as TaxiPath, but through TaxiPointsId, so a query that reaches through it keeps
        /// only rows whose point exists.
        /// </summary>
        [Association(ThisKey = "TaxiPointsId", OtherKey = "Id", CanBeNull = false)]
        public TaxiPoint TaxiPoint
        {
            get
            {
                return this.taxiPointField;
            }
            set
            {
                this.taxiPointField = value;
            }
        }
    }
}
