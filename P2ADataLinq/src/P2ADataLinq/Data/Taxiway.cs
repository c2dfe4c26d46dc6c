/*
 * Groups an airport's taxi paths under one taxiway name. The Airport property loads the airport on
 * first use from its id, from the base or the other store. Renaming the taxiway renames every path
 * it holds.
 */
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.DataModel;

namespace P2ADataLinq.Data
{
    public class Taxiway
    {
        public Taxiway() { }
        public Taxiway(string Name, Airport airport)
        {
            // Paths must exist before Name is set, because the Name setter walks this list.
            Paths = new List<TaxiPath>();
            
            this.Airport = airport;
            this.isBaseApt = airport.IsFromBaseDB;
            this.Name = Name;
            // This replaces Paths with the airport's paths that have this name, so each of them
            // already carries the taxiway name.
            if (Airport != null && Airport._TaxiPaths != null && !string.IsNullOrEmpty(Name))
                Paths = Airport._TaxiPaths.Where(a => a.Name == Name).ToList();
        }

        public long AirportId;
        private Airport _Airport = null;
        public bool isBaseApt = false;
        public Airport Airport
        {
            get
            {
                // The airport loads only once and only for a positive id, and isBaseApt decides
                // which DataMgr lookup is used.
                if (_Airport == null && AirportId > 0)
                {
                    if (!isBaseApt)
                        _Airport = DataMgr.GetAirport(AirportId);
                    else _Airport = DataMgr.GetBaseAirport(AirportId);
                }
                return _Airport;
            }
            set
            {
                _Airport = value;
                AirportId = _Airport.Id;
            }
        }

        private string _Name = null;
        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
                Paths.ForEach(c => c.Name = _Name);
            }
        }

        public List<TaxiPath> Paths = new List<TaxiPath>();       
    }
}
