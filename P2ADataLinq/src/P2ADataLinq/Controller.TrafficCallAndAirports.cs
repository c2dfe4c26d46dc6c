/*
 * Builds the traffic-call reply for a tracked traffic aircraft, and works out the airports and
 * transition altitudes that the reply needs. ProcessSpeech adds "no joy" or "ident", then the
 * clock bearing, distance and rounded altitude, to both the spoken and the displayed phrase.
 * TransitionAltitude decides whether the altitude is rounded to thousands, and
 * TransitionFlightLevelAltitude is passed to the altitude wording. Each airport and transition
 * value tries its sources in a fixed order and falls back to 18000 ft where no source gives a
 * value.
 */
using System;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Speech;
using System.Runtime.CompilerServices;
using FuzzySharp;
using FuzzySharp.Extractor;
using System.Windows;

namespace P2ADataLinq
{
    public partial class Controller : NotifyPropertyChangedBase
    {

        /// <summary>
        /// Nothing happens when the exchange is null or no traffic aircraft is set. Only the
        /// exchange's two phrase members are appended to.
        /// </summary>
        private void ProcessSpeech(ref Speech.SpeechExchange exchange)
        {
            if (exchange == null)
            {
                return;
            }

            classLogger.Info("Controller is processing speech");

            if (_trafficAcft != null)
            {
                // Any NoJoy value other than true leads to "ident".
                if (_trafficAcft.NoJoy == true)
                {
                    exchange.InitialPhrase += "no joy";
                    exchange.DisplayPhrase += "no joy";
                }
                else
                {
                    exchange.InitialPhrase += "ident";
                    exchange.DisplayPhrase += "ident";
                }

                // The altitude is taken down to the hundred, then raised by a hundred when the
                // remainder is above 49. For example, 3450 ft gives 3500.
                double alt = Math.Floor(_trafficAcft.Altitude / 100d) * 100;
                if (_trafficAcft.Altitude % 100 > 49)
                {
                    alt += 100;
                }
                // At or above the transition altitude the value is rounded to the nearest
                // thousand. Math.Round uses banker's rounding here, so 12500 gives 12000 and 13500
                // gives 14000.
                if (alt >= TransitionAltitude)
                {
                    alt = Math.Round(alt / 1000, 0) * 1000;
                }
                // The spoken phrase gets phonetic number words and the display phrase gets plain
                // digits. Both round the distance to whole miles.
                exchange.InitialPhrase += _trafficAcft.ClockBearingFromUserAcft() + " at " + SpeechGenerator.GenerateNumberPhonetic((int)Math.Round(_trafficAcft.Distance, 0)) + " miles, " +
                    SpeechGenerator.GenerateAltitudePhonetic(Convert.ToInt32(alt), TransitionFlightLevelAltitude);
                exchange.DisplayPhrase += _trafficAcft.ClockBearingFromUserAcft() + " at " + Math.Round(_trafficAcft.Distance, 0) + " miles, " +
                    SpeechGenerator.AltitudeDisplay(Convert.ToInt32(alt), TransitionFlightLevelAltitude, true);
            }

        }

        /// <summary>
        /// The ATC flight plan's departure airport wins. If it is missing, the GPS plan's departure
        /// airport is used, and the result is null when neither plan has one.
        /// </summary>
        private Airport DepartureAirport
        {
            get
            {
                Airport apt = null;
                if (DataMgr.ATCFltPlan != null)
                {
                    if (DataMgr.ATCFltPlan.DepartureAirport != null)
                    {
                        apt = DataMgr.ATCFltPlan.DepartureAirport;
                        return apt;
                    }
                }

                if (DataMgr.GPSFltPlan != null)
                {
                    if (DataMgr.GPSFltPlan.DepartureAirport != null)
                    {
                        apt = DataMgr.GPSFltPlan.DepartureAirport;
                    }
                }

                return apt;
            }
        }
        /// <summary>
        /// Uses the same order as DepartureAirport: the ATC plan's destination first, then the GPS
        /// plan's, otherwise null.
        /// </summary>
        private Airport DestinationAirport
        {
            get
            {
                Airport apt = null;
                if (DataMgr.ATCFltPlan != null)
                {
                    if (DataMgr.ATCFltPlan.DestinationAirport != null)
                    {
                        apt = DataMgr.ATCFltPlan.DestinationAirport;
                        return apt;
                    }
                }

                if (DataMgr.GPSFltPlan != null)
                {
                    if (DataMgr.GPSFltPlan.DestinationAirport != null)
                    {
                        apt = DataMgr.GPSFltPlan.DestinationAirport;
                    }
                }

                return apt;
            }
        }


        /// <summary>
        /// Order of sources: the Airport's own positive transition altitude, then the nearest value
        /// for the user aircraft's position. Whenever a user aircraft exists, the checks below are
        /// never reached.
        /// </summary>
        public int TransitionAltitude
        {
            get
            {
                if (Airport != null)
                {
                    if (Airport.TransitionAltitude > 0)
                    {
                        return (int)Airport.TransitionAltitude;
                    }
                }

                if (DataMgr.userAcft != null)
                {
                    return DataMgr.GetNearestTransitionAltitude(DataMgr.userAcft.Position);
                }

                // Reached only without a user aircraft. US/Canada airports give 18000, other
                // four-letter ICAO codes give 6000, and everything else gives 18000.
                if (Airport != null)
                {
                    if (Airport.IsUSCanadaAirport == true)
                    {
                        return 18000;
                    }
                    if (Airport.IcaoCode.Length == 4)
                    {
                        return 6000;
                    }
                    return 18000;
                }

                return 18000;
            }
        }


        /// <summary>
        /// Order of sources: the Airport's nonzero value, then the nonzero value of the airport
        /// nearest the user aircraft, otherwise 18000.
        /// </summary>
        public int TransitionFlightLevelAltitude
        {
            get
            {
                if (Airport != null)
                {
                    if (Airport.TransitionFlightLevelAltitude != 0)
                    {
                        return Airport.TransitionFlightLevelAltitude;
                    }
                }

                Airport apt = DataMgr.userAcft != null ? DataMgr.GetNearestAirport(DataMgr.userAcft.Position) : null;
                if (apt != null)
                {
                    if (apt.TransitionFlightLevelAltitude != 0)
                    {
                        return apt.TransitionFlightLevelAltitude;
                    }
                }

                return 18000;
            }
        }


    }



}
