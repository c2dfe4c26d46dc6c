/*
 * Shows the current weather for the assigned airport in four labels: a title with the observation
 * time, a two-part decoded summary, the raw METAR and the TAF. Assigning `airport` is the only
 * trigger: the setter calls SetWeather, which handles the missing cases and then hands the METAR
 * to DisplayWeather. DisplayWeather builds the left label (sky, precipitation, temperatures) and
 * the right label (visibility, wind, pressure) with one reused StringBuilder. The TAF is fetched
 * separately from DataMgr.WxMgr by ICAO code.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using System.Runtime.CompilerServices;
using P2ADataLinq;
using NLog;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.Panels.AptInfo
{
    /// <summary>
    /// Interaction logic for AptWxPanel.xaml
    /// </summary>
    public partial class AptWxPanel : UserControl
    {
        public AptWxPanel()
        {
            InitializeComponent();
        }

        Airport _airport;
        public Airport airport
        {
            get
            {
                return _airport;
            }
            set
            {
                _airport = value;
                // Every assignment redraws the panel, even when the same airport is set again.
                SetWeather();
            }
        }

        private void SetWeather()
        {
            // The decoded labels are cleared before the null check, so a null airport blanks them
            // but leaves the title, METAR and TAF text from the previous airport.
            lblLeftWx.Content = "";
            lblRightWx.Content = "";

            if (_airport == null)
                return;

            METAR CurWx = _airport.CurrentWeather;

            if (CurWx == null)
            {
                lblTitleStr.Content = "Weather not available";
                lblLeftWx.Content = "Weather not available.";
                lblMETARString.Text = "METAR not available";
                lblTAFString.Text = "";
                return;
            }
            // The observation time is converted to UTC before formatting, so an observation at
            // 14:05 UTC shows as "Weather at 14:05 Z".
            lblTitleStr.Content = "Weather at " + string.Format("{0:HH:mm}",CurWx.ObservationTime.ToUniversalTime()) + " Z";
            DisplayWeather(CurWx);
        
            // The TAF is requested only after a METAR exists; with no current weather, the earlier
            // branch clears the TAF label instead.
            string taf = DataMgr.WxMgr.GetTAF(_airport.IcaoCode);
            lblTAFString.Text = taf;
        }

        private void DisplayWeather(METAR CurWX)
        {
            if( CurWX != null )
            {
                // A METAR whose text carries this phrase is handled like a missing one, although
                // the title already shows its time.
                if (!CurWX.FullString.Contains("METAR not available"))
                {
                    lblMETARString.Text = CurWX.FullString;

                    // Update Weather Display
                    System.Text.StringBuilder leftSensors = new System.Text.StringBuilder();

                    leftSensors.Append("Conditions: ");
                    // A non-empty description takes priority over the cloud data. Clear and CAVOK
                    // come next, then the cloud decks.
                    if (!string.IsNullOrEmpty(CurWX.Description))
                    {
                        leftSensors.Append(CurWX.Description);
                    }
                    else if (CurWX.SkyCondition == P2AEnums.SkyCondition.SKY_CLEAR)
                    {
                        leftSensors.Append(" Clear");
                    }
                    else if(CurWX.SkyCondition == P2AEnums.SkyCondition.CAVOK)
                    {
                        leftSensors.Append(" CAVOK");
                    }
                    else if(CurWX.CloudDecks.Count == 1)
                    {
                        CloudDeck ccs = CurWX.CloudDecks[0];
                        if (ccs.BaseInFeet > 0)
                        {
                            leftSensors.Append(" " + ccs.BaseInFeet.ToString());
                        }
                        // The coverage value is named through the SkyCondition enum type, so its
                        // numeric value is read as a SkyCondition name. A deck with a base of 0
                        // shows only that name.
                        leftSensors.Append(" " + Enum.GetName(CurWX.SkyCondition.GetType(), ccs.CloudCoverage));
                    }
                    else
                    {
                        // This branch also covers zero decks, which leaves "Conditions: " with
                        // nothing after it. Each deck adds "; base name", for example "; 2500
                        // BKN".
                        foreach(P2ADataLinq.Data.CloudDeck ccs in CurWX.CloudDecks)
                        {
                            leftSensors.Append("; " + ccs.BaseInFeet.ToString() + " " + Enum.GetName(CurWX.SkyCondition.GetType(), ccs.CloudCoverage));
                        }
                    }


                    leftSensors.AppendLine("");
                    if( !string.IsNullOrEmpty(CurWX.Precipitation) )
                    {
                        leftSensors.AppendLine("Precip: " + CurWX.Precipitation);
                    }
                    else
                    {
                        leftSensors.AppendLine("Precip: None");
                    }

                    leftSensors.Append("Temp: " + CurWX.Temperature.ToString() + " C");
                    leftSensors.AppendLine("     Dew Pt: " + CurWX.DewPoint.ToString() + " C");
                    lblLeftWx.Content = leftSensors.ToString();


                    // The same builder is emptied and reused for the right-hand label.
                    leftSensors.Clear();
                    if (!string.IsNullOrEmpty(CurWX.VisibilitySM))
                    {
                        string visibilityString = CurWX.VisibilitySM;
                        string visString = "";
                        double val;
                        if (double.TryParse(visibilityString, out val))
                        {
                            // Numbers above 50 are treated as meters and smaller ones as statute
                            // miles. So "9999" becomes "9999 Meters" and "10" becomes "10 Miles".
                            // Text that does not parse as a number, such as a fraction, is shown
                            // as given.
                            if (val > 50)    // Meters
                            {
                                visString = visibilityString + " Meters";
                            }
                            else // SM
                            {
                                visString = visibilityString + " Miles";
                            }
                        }
                        else if (visibilityString == "CAVOK")
                        {
                            visString = "Unrestricted";
                        }
                        else
                        {
                            visString = visibilityString;
                        }

                        leftSensors.AppendLine("Visibility: " + visString);
                    }

                    // Speeds under 3 knots read as calm and under 6 as light and variable, with
                    // the direction omitted. Otherwise the direction is padded to three digits:
                    // 90° at 12 knots gives "Winds: 090 At 12 Kts".
                    if (CurWX.WindSpeedKts < 3)
                    {
                        leftSensors.Append("Winds: " + "Calm");
                    }
                    else if (CurWX.WindSpeedKts < 6)
                    {
                        leftSensors.Append("Winds: " + "Light and Variable ");
                    }
                    else
                    {
                        leftSensors.Append("Winds: " + CurWX.WindDirection.ToString("000") + " At " + CurWX.WindSpeedKts.ToString() + " Kts");
                    }


                    // The gust is appended after whichever wind branch ran, so a calm report with
                    // a gust reads "Winds: Calm G15".
                    if (CurWX.WindGustKts > 0)
                    {
                        leftSensors.Append(" G" + CurWX.WindGustKts.ToString());
                    }

                    leftSensors.Append('\n');
                    // Shows the altimeter and QNH values as their ToString text, separated by a
                    // slash.
                    leftSensors.Append("Alt/QNH " + string.Format(CurWX.Altimeter.ToString(), "00.00") + " / " + string.Format(CurWX.QNH.ToString(), "0000"));

                    lblRightWx.Content = leftSensors.ToString();
                }
                else
                {
                    lblLeftWx.Content = "Weather not available.";
                    lblMETARString.Text = "METAR not available";
                }
            }
            else
            {
                lblLeftWx.Content = "Weather not available.";
                lblMETARString.Text = "METAR not available";
            }
            
        }
    }
}
