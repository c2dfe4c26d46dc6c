/*
 * Exposes simulator data references for cockpit switches, outside-air and transmission readings,
 * weapon controls and flight-control ratios, each as a static property on the partial DataRefs
 * class. Every property builds a new DataRefElement on each read. It fills in the path string, a
 * unit label, a description looked up in SimCommon.DrefDescriptions under a key spelled the same
 * as the path, and the class-wide DefaultFrequency. Nothing here holds state. Each read relies on
 * the description table already holding its key and on DefaultFrequency being set.
 */
using System;

namespace P2ADataLinq.SIM.XPConnect
{
    public sealed partial class DataRefs
    {
        #region -=[ Cockpit2/Switches ]=-

        #region -=[ Fuel system ]=-

        /// <summary>
        /// Fuel dump switch. The getter builds a new DataRefElement on every read, so a caller that
        /// changes Frequency or any other member of the result affects only its own element and not
        /// later reads of this property.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesDumpFuel
        {
            get
            {
                // The indexer key passed to SimCommon.DrefDescriptions is the same string as
                // DataRef. If either is renamed, the other must be renamed with it, or the element
                // carries a description for a different path or the lookup finds no entry.
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/DumpFuel",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/DumpFuel"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Puffers switch, labelled "Index" like most switches in this file. Units is only a text
        /// label carried on the element. Nothing here converts, clamps or range-checks the value
        /// read through this path.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesPuffersOn
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/PuffersOn",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/PuffersOn"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Propeller ]=-

        /// <summary>
        /// Propeller sync switch. The description lookup runs every time the property is read, not
        /// once at startup, so the table must hold this key by the first read and on every read
        /// after it.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesPropSyncOn
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/PropSyncOn",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/PropSyncOn"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Jet engine ]=-

        /// <summary>
        /// Jet sync mode carries the label "Enum" instead of "Index", marking it as a multi-state
        /// selector rather than an on/off switch. The label is the only difference in how it is
        /// built compared with the switches around it.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesJetSyncMode
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/JetSyncMode",
                    Units = "Enum",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/JetSyncMode"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Hydraulic ]=-

        /// <summary>
        /// Electric hydraulic pump switch, written as an expression-bodied property. It behaves
        /// exactly like the block-bodied getters elsewhere in the file and still builds a new
        /// element on each read.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesElectricHydraulicPumpOn =>
            new DataRefElement
            {
                DataRef = "Cockpit2/Switches/ElectricHydraulicPumpOn",
                Units = "Index",
                Description = SimCommon.DrefDescriptions["Cockpit2/Switches/ElectricHydraulicPumpOn"],
                Frequency = DefaultFrequency
            };

        #endregion

        #region -=[ RAT ]=-

        /// <summary>
        /// Ram air turbine switch, built from the same four parts as every property here: path,
        /// "Index" label, description keyed by the path, and DefaultFrequency.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesRamAirTurbineOn =>
            new DataRefElement
            {
                DataRef = "Cockpit2/Switches/RamAirTurbineOn",
                Units = "Index",
                Description = SimCommon.DrefDescriptions["Cockpit2/Switches/RamAirTurbineOn"],
                Frequency = DefaultFrequency
            };

        #endregion

        #region -=[ Stability damper ]=-

        /// <summary>
        /// Yaw damper switch. It and the three artificial-stability properties below differ only in
        /// their path and matching description key.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesYawDamperOn =>
            new DataRefElement
            {
                DataRef = "Cockpit2/Switches/YawDamperOn",
                Units = "Index",
                Description = SimCommon.DrefDescriptions["Cockpit2/Switches/YawDamperOn"],
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Artificial stability master switch. The pitch and roll properties below address paths of
        /// their own, so reading this one does not return their values.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesArtificialStabilityOn =>
            new DataRefElement
            {
                DataRef = "Cockpit2/Switches/ArtificialStabilityOn",
                Units = "Index",
                Description = SimCommon.DrefDescriptions["Cockpit2/Switches/ArtificialStabilityOn"],
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Pitch channel of artificial stability, read from its own path with the "Index" label.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesArtificialStabilityPitchOn =>
            new DataRefElement
            {
                DataRef = "Cockpit2/Switches/ArtificialStabilityPitchOn",
                Units = "Index",
                Description = SimCommon.DrefDescriptions["Cockpit2/Switches/ArtificialStabilityPitchOn"],
                Frequency = DefaultFrequency
            };

        /// <summary>
        /// Roll channel of artificial stability, the counterpart of the pitch property above, with
        /// the same label and frequency.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesArtificialStabilityRollOn =>
            new DataRefElement
            {
                DataRef = "Cockpit2/Switches/ArtificialStabilityRollOn",
                Units = "Index",
                Description = SimCommon.DrefDescriptions["Cockpit2/Switches/ArtificialStabilityRollOn"],
                Frequency = DefaultFrequency
            };

        #endregion

        #region -=[ HUD ]=-

        /// <summary>
        /// HUD power switch. HUD brightness is a separate property further down, with a "Ratio"
        /// label and its own path.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesHUDOn
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/HUDOn",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/HUDOn"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Parachute ]=-

        /// <summary>
        /// Parachute deploy switch. Frequency is copied from DefaultFrequency when the element is
        /// built, so reassigning DefaultFrequency changes only elements built after that. Elements
        /// already handed out keep the frequency they were built with.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesParachuteDeploy
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/ParachuteDeploy",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/ParachuteDeploy"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Jato (JATO = Jet Assisted Take Off) ]=-

        /// <summary>
        /// JATO switch, an "Index"-labelled element read at DefaultFrequency like its neighbours.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesJatoOn
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/JatoOn",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/JatoOn"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Tail hook ]=-

        /// <summary>
        /// Tail hook deploy switch. Its path and description key are the same string, as in every
        /// property here.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesTailhookDeploy
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/TailhookDeploy",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/TailhookDeploy"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Canopy ]=-

        /// <summary>
        /// Canopy open switch, built the same way as the other single-value switches.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesCanopyOpen
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/CanopyOpen",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/CanopyOpen"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Water scoop ]=-

        /// <summary>
        /// Water scoop deploy switch. The related dump-water control below reads a separate path.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesWaterScoopDeploy
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/WaterScoopDeploy",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/WaterScoopDeploy"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Dump water ]=-

        /// <summary>
        /// Dump water switch, the counterpart of the water scoop above, with its own path and
        /// description entry.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesDumpWater
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/DumpWater",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/DumpWater"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ No smoking (signs enabled) ]=-

        /// <summary>
        /// No-smoking sign switch, labelled "Index".
        /// </summary>
        public static DataRefElement Cockpit2SwitchesNoSmoking
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/NoSmoking",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/NoSmoking"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Fasten seatbelts (signs enabled) ]=-

        /// <summary>
        /// Fasten-seatbelt sign switch, built exactly like the no-smoking switch, with only the
        /// path and key changed.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesFastenSeatBelts
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/FastenSeatBelts",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/FastenSeatBelts"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Total energy audio ]=-

        /// <summary>
        /// Total energy audio, path "TotalEnergyAudio". A second property near the end of this
        /// group reads "TotalEnergyAudioOn", a different path with its own description entry, so
        /// pick by the exact path needed.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesTotalEnergyAudio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/TotalEnergyAudio",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/TotalEnergyAudio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ HSI ]=-

        #region -=[ Radio status display ]=-

        /// <summary>
        /// Unlike the paths around it, this one is lower-case with a "sim/" prefix. The description
        /// key uses the same spelling, so the rule that the key equals the path still holds.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesHSIIsArc
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "sim/cockpit2/switches/HSI_is_arc",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["sim/cockpit2/switches/HSI_is_arc"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #endregion

        #region -=[ Auto brake ]=-

        /// <summary>
        /// Autobrake level is labelled "Enum" because it chooses among several settings rather than
        /// toggling on and off.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesAutoBrakeLevel
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/AutoBrakeLevel",
                    Units = "Enum",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/AutoBrakeLevel"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Auto reverse ]=-

        /// <summary>
        /// Auto reverse switch, labelled "Index".
        /// </summary>
        public static DataRefElement Cockpit2SwitchesAutoReverseOn
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/AutoReverseOn",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/AutoReverseOn"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Propeller ]=-

        /// <summary>
        /// Propeller feather mode. It sits in a second "Propeller" region apart from prop sync
        /// above and is labelled "Index".
        /// </summary>
        public static DataRefElement Cockpit2SwitchesPropFeatherMode
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/PropFeatherMode",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/PropFeatherMode"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Pre rotation mode ]=-

        /// <summary>
        /// Pre-rotate level, labelled "Index" even though it is named as a level.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesPreRotateLevel
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/PreRotateLevel",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/PreRotateLevel"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Main Rotor Clutch ]=-

        /// <summary>
        /// Clutch engage switch. The Clutch_ratio property below reads a separate path with a
        /// "Ratio" label.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesClutchEngage
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/ClutchEngage",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/ClutchEngage"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Main Rotor Break ]=-

        /// <summary>
        /// Rotor brake switch, labelled "Index". The continuous value is read by the ratio property
        /// that follows.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesRotorBrake
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/RotorBrake",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/RotorBrake"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Every path in this file that ends in "_ratio" gets the label "Ratio", as here. For
        /// example, "RotorBrake_ratio" pairs with "Ratio", while the switch path "RotorBrake" above
        /// pairs with "Index".
        /// </summary>
        public static DataRefElement Cockpit2SwitchesRotorBrakeRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/RotorBrake_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/RotorBrake_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Clutch ratio follows the same "_ratio" path to "Ratio" label pairing as the rotor brake
        /// ratio.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesClutchRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/Clutch_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/Clutch_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Rocket mode ]=-

        /// <summary>
        /// Rocket mode is labelled "Enum", marking a selector with more than two states.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesRocketMode
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/RocketMode",
                    Units = "Enum",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/RocketMode"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Afterburner level ]=-

        /// <summary>
        /// Afterburner level is labelled "Enum" rather than "Ratio", so it is treated as a set of
        /// steps, not a continuous fraction.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesBurnerLevel
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/BurnerLevel",
                    Units = "Enum",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/BurnerLevel"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Alternate static air ]=-

        /// <summary>
        /// Alternate static air ratio, another "_ratio" path labelled "Ratio".
        /// </summary>
        public static DataRefElement Cockpit2SwitchesAlternateStaticAirRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/AlternateStaticAir_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/AlternateStaticAir_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Wiper speed ]=-

        /// <summary>
        /// Wiper speed is labelled "Enum" because it picks among fixed speed settings.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesWiperSpeed
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/WiperSpeed",
                    Units = "Enum",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/WiperSpeed"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ HUD brightness ]=-

        /// <summary>
        /// HUD brightness ratio, the continuous counterpart to the HUD power switch above.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesHUDBrightnessRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/HUDBrightness_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/HUDBrightness_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Camera ]=-

        /// <summary>
        /// Camera power switch, labelled "Index".
        /// </summary>
        public static DataRefElement Cockpit2SwitchesCameraPowerOn
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/CameraPowerOn",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/CameraPowerOn"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        /// <summary>
        /// Reads "TotalEnergyAudioOn", which is not the same path as the "TotalEnergyAudio"
        /// property above. Each resolves its own description entry.
        /// </summary>
        public static DataRefElement Cockpit2SwitchesTotalEnergyAudioOn
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Switches/TotalEnergyAudioOn",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Switches/TotalEnergyAudioOn"],
                    Frequency = DefaultFrequency
                };
            }
        }
        #endregion

        #region -=[ Cockpit2/Temperature ]=-

        #region -=[ OutsideAir ]=-

        #region === Air temp (deg) ===

        /// <summary>
        /// Outside air temperature path ending in "_deg", labelled "Index". The "_degc" and "_degf"
        /// variants below carry the labels "C" and "F".
        /// </summary>
        public static DataRefElement Cockpit2TemperatureOutsideAirTempDeg
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Temperature/OutsideAir_Temp_deg",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Temperature/OutsideAir_Temp_deg"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #region == DegC ==

        /// <summary>
        /// Celsius variant of the outside air temperature, labelled "C".
        /// </summary>
        public static DataRefElement Cockpit2TemperatureOutsideAirTempDegc
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Temperature/OutsideAir_Temp_degc",
                    Units = "C",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Temperature/OutsideAir_Temp_degc"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region == Degf ==

        /// <summary>
        /// Fahrenheit variant of the outside air temperature, labelled "F".
        /// </summary>
        public static DataRefElement Cockpit2TemperatureOutsideAirTempDegf
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Temperature/OutsideAir_Temp_degf",
                    Units = "F",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Temperature/OutsideAir_Temp_degf"],
                    Frequency = DefaultFrequency
                };  
            }
        }

        #endregion

        #endregion

        #region === Leading edge air temp (deg) ===

        /// <summary>
        /// Leading-edge air temperature. Its three properties mirror the outside-air set: "Index"
        /// for "_deg", "C" for "_degc" and "F" for "_degf".
        /// </summary>
        public static DataRefElement Cockpit2TemperatureOutsideAirLETempDeg
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Temperature/OutsideAir_LE_temp_deg",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Temperature/OutsideAir_LE_temp_deg"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #region == DegC ==

        /// <summary>
        /// Leading-edge temperature in Celsius, labelled "C".
        /// </summary>
        public static DataRefElement Cockpit2TemperatureOutsideAirLETempDegc
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Temperature/OutsideAir_LE_temp_degc",
                    Units = "C",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Temperature/OutsideAir_LE_temp_degc"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region == Degf ==

        /// <summary>
        /// Leading-edge temperature in Fahrenheit, labelled "F".
        /// </summary>
        public static DataRefElement Cockpit2TemperatureOutsideAirLETempDegf
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Temperature/OutsideAir_LE_temp_degf",
                    Units = "F",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Temperature/OutsideAir_LE_temp_degf"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #endregion

        #region === Air temp is metric ? ===

        /// <summary>
        /// Flag read from its own "Index"-labelled path. Nothing in this code ties its value to how
        /// the temperature properties above are built.
        /// </summary>
        public static DataRefElement Cockpit2TemperatureOutsideAirTempIsMetric
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Temperature/OutsideAir_Temp_is_metric",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Temperature/OutsideAir_Temp_is_metric"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion
        #endregion

        #region -=[ Transmissions indicators ]=-

        #region -=[ Oil temp ]=-

        /// <summary>
        /// Transmission oil temperature is labelled "Celsius", while the outside-air Celsius
        /// properties use "C". Code that matches on the unit text has to accept both spellings.
        /// </summary>
        public static DataRefElement Cockpit2TransmissionsIndicatorsOilTemperature
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Temperature/Transmissions_Indicators_oil_temperature",
                    Units = "Celsius",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Temperature/Transmissions_Indicators_oil_temperature"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ Oil pressure ]=-

        /// <summary>
        /// Transmission oil pressure, labelled "PSI". The indexer argument is split across two
        /// lines but is still the same string as DataRef.
        /// </summary>
        public static DataRefElement Cockpit2TransmissionsIndicatorsOilPressure
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Temperature/Transmissions_Indicators_oil_pressure",
                    Units = "PSI",
                    Description = SimCommon.DrefDescriptions
                        ["Cockpit2/Temperature/Transmissions_Indicators_oil_pressure"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #endregion

        #endregion

        #region -=[ Cockpit2/Weapons ]=-

        /// <summary>
        /// The property name says "WeaponSelect" while the path and key say
        /// "WeaponSelectionConsoleIndex". Simulator lookups go by the path string, not the property
        /// name.
        /// </summary>
        public static DataRefElement Cockpit2WeaponsWeaponSelectConsoleIndex
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Weapons/WeaponSelectionConsoleIndex",
                    Units = "Index",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Weapons/WeaponSelectionConsoleIndex"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Weapon fire mode, labelled "Enum".
        /// </summary>
        public static DataRefElement Cockpit2WeaponsFireMode
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Weapons/FireMode",
                    Units = "Enum",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Weapons/FireMode"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Weapon fire rate, also labelled "Enum", so it is handled as a fixed set of choices
        /// rather than a number of rounds.
        /// </summary>
        public static DataRefElement Cockpit2WeaponsFireRate
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Weapons/FireRate",
                    Units = "Enum",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Weapons/FireRate"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Selected weapon, labelled "Enum", read from its own path in the weapons group.
        /// </summary>
        public static DataRefElement Cockpit2WeaponsWeaponSelected
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Weapons/WeaponSelected",
                    Units = "Enum",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Weapons/WeaponSelected"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Gun heading offset, a "_ratio" path labelled "Ratio". Its pitch counterpart follows.
        /// </summary>
        public static DataRefElement Cockpit2WeaponsGunOffsetHeadingRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Weapons/Gun_Offset_Heading_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Weapons/Gun_Offset_Heading_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Gun pitch offset, built the same way as the heading offset, with only the path and key
        /// changed.
        /// </summary>
        public static DataRefElement Cockpit2WeaponsGunOffsetPitchRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Cockpit2/Weapons/Gun_Offset_Pitch_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Cockpit2/Weapons/Gun_Offset_Pitch_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion

        #region -=[ FlightModel2/Controls ]=-

        /// <summary>
        /// Flight-model pitch control ratio. The four properties in this group all use "_ratio"
        /// paths and the "Ratio" label.
        /// </summary>
        public static DataRefElement Flightmodel2ControlsPitchRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Flightmodel2/Controls/pitch_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Flightmodel2/Controls/pitch_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Roll control ratio, paired with the pitch and heading ratios around it.
        /// </summary>
        public static DataRefElement Flightmodel2ControlsRollRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Flightmodel2/Controls/roll_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Flightmodel2/Controls/roll_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Heading control ratio, the third axis of the flight-model control group.
        /// </summary>
        public static DataRefElement Flightmodel2ControlsHeadingRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Flightmodel2/Controls/heading_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Flightmodel2/Controls/heading_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        /// <summary>
        /// Speedbrake ratio, the last "_ratio" path in this file and labelled "Ratio" like the
        /// rest.
        /// </summary>
        public static DataRefElement Flightmodel2ControlsSpeedbrakeRatio
        {
            get
            {
                return new DataRefElement
                {
                    DataRef = "Flightmodel2/Controls/speedbrake_ratio",
                    Units = "Ratio",
                    Description = SimCommon.DrefDescriptions["Flightmodel2/Controls/speedbrake_ratio"],
                    Frequency = DefaultFrequency
                };
            }
        }

        #endregion
    }
}
