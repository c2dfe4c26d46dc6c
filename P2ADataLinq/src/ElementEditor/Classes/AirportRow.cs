/*
 * Holds one airport's editable values for binding, and each setter passes its property name to
 * NotifyPropertyChanged after storing the value. Setting either AGM text also raises a private
 * flag. IsValidToSave and Save read that flag together with the base class's own check, so a row
 * whose only change is to the AGM texts can still be written, limited to those two columns.
 */
using System;
using System.Linq;
using System.Windows;
using System.Runtime.CompilerServices;

namespace ElementEditor.Classes
{
    public class AirportRow : PropertyChangedBase
    {
        /// <summary>
        /// Set by both AGM setters, even when the same text is assigned again. IsValidToSave and
        /// Save read it to allow the narrower AGM-only write.
        /// </summary>
        private bool _AGMUpdated = false;
        private bool _Active;
        private string _ICAO;
        private Int32 _Elevation;
        private string _AGM_Arrivals;
        private string _AGM_Departures;
        private string _Name;
        private string _SpecialText;
        private int? _TALimit;
        private int? _TLLimit;


        public bool Active
        {
            get { return _Active; }
            set 
            {
                _Active = value;
                NotifyPropertyChanged("Active");
            }
        }

        public string ICAO
        {
            get { return _ICAO; }
            set 
            {
                _ICAO = value;
                NotifyPropertyChanged("ICAO");
            }
        }

        public Int32 Elevation
        {
            get { return _Elevation; }
            set 
            {
                _Elevation = value;
                NotifyPropertyChanged("Elevation");
            }
        }

        public string Name
        {
            get { return _Name; }
            set 
            {
                _Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public string SpecialText
        {
            get { return _SpecialText; }
            set
            {
                _SpecialText = value;
                NotifyPropertyChanged("SpecialText");
            }
        }

        public int? TransitionAlt
        {
            get { return _TALimit; }
            set
            {
                _TALimit = value;
                NotifyPropertyChanged("TransitionAlt");
            }
        }

        public int? TransitionLevel
        {
            get { return _TLLimit; }
            set
            {
                _TLLimit = value;
                NotifyPropertyChanged("TransitionLevel");
            }
        }

        public string AGM_Departures
        {
            get { return _AGM_Departures; }
            set 
            {
                _AGM_Departures = value;
                _AGMUpdated = true;
                NotifyPropertyChanged("AGM_Departures");
            }
        }

        public string AGM_Arrivals
        {
            get { return _AGM_Arrivals; }
            set 
            {
                _AGM_Arrivals = value;
                _AGMUpdated = true;
                NotifyPropertyChanged("AGM_Arrivals");
            }
        }

        /// <summary>
        /// An inactive row is not valid to save. An active row is valid when either AGM text was
        /// set or the base check passes.
        /// </summary>
        public override bool IsValidToSave()
        {
            return this.Active && (_AGMUpdated || base.IsValidToSave());
        }

        public void Save()
        {
            // A row that passes the base check gets the full write whether or not it is Active;
            // only the AGM-only branch requires Active. If neither branch applies, nothing is
            // written.
            if(base.IsValidToSave())
                DBAccess.WriteToTable(this, Name + " edit from ElementEditor");
            else if(Active && _AGMUpdated)
            {
                // Writes only the AGM_Arrivals and AGM_Departures columns, tagged with the row's
                // Name.
                DBAccess.WriteToTable(this, Name + " departuresChange", new string[]{"AGM_Arrivals","AGM_Departures"}, false);
            }
        }
    }
}
