/*
 * Describes a taxi hold point by its taxi point, position, runway and taxi path, and tests whether
 * two hold points are the same by position and runway name.
 */
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data
{
    public class TaxiHoldPoint
    {
        public TaxiHoldPoint() { }

        TaxiPoint _TaxiPt = null;
        public TaxiPoint TaxiPt
        {
            get { return _TaxiPt; }
            set { _TaxiPt = value; }
        }

        GeoPoint _Position = null;
        public GeoPoint Position
        {
            get { return _Position; }
            set { _Position = value; }
        }

        Runway _Runway = null;
        public Runway Runway
        {
            get { return _Runway; }
            set { _Runway = value; }
        }

        /// <summary>
        /// Gives an empty string when no runway is set, so the comparison in Matches never reads a
        /// null runway.
        /// </summary>
        public string RunwayName
        {
            get
            {
                if (Runway != null) return Runway.Name;
                else return "";
            }
        }

        string _TaxiPathName = null;
        public string TaxiPathName
        {
            get { return _TaxiPathName; }
            set { _TaxiPathName = value; }
        }

        /// <summary>
        /// Needs Position to be set on this instance. Two points with no runway match when their
        /// positions match, because both names are empty. TaxiPt and TaxiPathName are not compared.
        /// </summary>
        public bool Matches(TaxiHoldPoint HldPt)
        {
            if (HldPt != null &&
                Position.Matches(HldPt.Position) && 
                RunwayName == HldPt.RunwayName) return true;
            else return false;
        }
    }
}
