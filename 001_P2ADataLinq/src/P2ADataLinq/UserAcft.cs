using System;
using System.Collections.Generic;
using System.Linq;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>
    /// The user's aircraft: its state as the simulator reports it (position, altitudes, speeds,
    /// heading) and what ATC derives from it (nearest airport and runway, distances and times to
    /// the ATC waypoints, call sign, squawk).
    /// </summary>
    public partial class UserAcft : NotifyPropertyChangedBase
    {
        private GeoPoint _position = new GeoPoint();

        public GeoPoint Position
        {
            get => _position;
            set
            {
                OldPosition = _position;
                _position = value;
                P2A_NotifyPropertyChanged(value);
            }
        }

        public GeoPoint OldPosition { get; set; }

        public double Latitude => Position.Latitude;

        public double Longitude => Position.Longitude;

        public AircraftProfile acftProfile { get; set; }
    }
}
