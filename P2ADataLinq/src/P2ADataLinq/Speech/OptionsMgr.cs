using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace P2ADataLinq.Speech
{
    public static partial class OptionsMgr
    {
        static string OptionsFile;
        internal static OptionsMgrData MgrData;

        /// <summary>
        /// The folder is joined to "Data/OptionsMgr.xml" by plain concatenation, so a
        /// caller-supplied folder needs its trailing separator. When the folder is empty or holds
        /// no options file, the user's ApplicationData ValdeLia\Data folder is used instead.
        /// </summary>
        public static void Init(string folder = "")
        {
            //First we make sure we have a valid non empty options file
            if (string.IsNullOrEmpty(folder) || !File.Exists(folder + "Data/OptionsMgr.xml"))
            {
                folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ValdeLia\\Data\\";
            }

            if (!string.IsNullOrEmpty(folder))
                OptionsFile = folder + "Data/OptionsMgr.xml";
            else
                OptionsFile = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ValdeLia\\Data" + "/OptionsMgr.xml";

            //now we can check to make sure we have something that we can load ATC data from
            if (File.Exists(OptionsFile))
            {
                try
                {
                    MgrData = new OptionsMgrData();
                    System.IO.StreamReader file = new System.IO.StreamReader(OptionsFile);
                    System.Xml.Serialization.XmlSerializer reader = new System.Xml.Serialization.XmlSerializer(MgrData.GetType());

                    MgrData = (OptionsMgrData)reader.Deserialize(file);

                    file.Close();
                    file.Dispose();

                    // The pilot and ATC lists are derived from the single stored list. When the
                    // file has no such list, they keep whatever the deserializer produced.
                    if (MgrData.InteractionOptions != null)
                    {
                        MgrData.PilotInteractionOptions = MgrData.InteractionOptions.Where(m => m.InteractionType == InteractionType.Pilot).ToList();
                        MgrData.ATCInteractionOptions = MgrData.InteractionOptions.Where(m => m.InteractionType == InteractionType.ATC).ToList();
                    }
                }
                catch (Exception ex)
                {
                    // MgrData was created before the read began, so it is never null here. A file
                    // that fails to load leaves both option lists empty.
                    MgrData.PilotInteractionOptions = new List<ATCInteractionOption>();
                    MgrData.ATCInteractionOptions = new List<ATCInteractionOption>();
                }

            }
            else
            {
                // A repeated Init with no file keeps the existing MgrData object, but both option
                // lists are reset to empty.
                if (MgrData == null)
                    MgrData = new OptionsMgrData();
                MgrData.PilotInteractionOptions = new List<ATCInteractionOption>();
                MgrData.ATCInteractionOptions = new List<ATCInteractionOption>();
            }

        }

        /// <summary>
        /// Builds the pilot calls for the active radio channel and returns copies, so callers can
        /// change them without touching the stored options. It returns an empty list when there is
        /// no channel, the channel has no controller, or the controller is ATIS or None.
        /// </summary>
        public static List<ATCInteractionOption> GetActivePilotOptions()
        {
            List<ATCInteractionOption> options = new List<ATCInteractionOption>();
            if (ComChannelMgr.ActiveChannel == null || ComChannelMgr.ActiveChannel.ATC == null || ComChannelMgr.ActiveChannel.ATC.IsEquivalentType(ATCCtlrType.ATIS) || ComChannelMgr.ActiveChannel.ATC.IsEquivalentType(ATCCtlrType.None))
            {
                return options;
            }
            List<ATCInteractionOption> currentFltOptions;
            // In the neutral state only the controller type is checked; flight states are ignored.
            if (DataMgr.FltStateMgr.State == FlightState.All)
            {
                //then this is a 'neutral' state ie: InFlight - so we use all
                currentFltOptions = MgrData.PilotInteractionOptions.Where(m => m.ValidControllerTypes.Contains(ComChannelMgr.ActiveChannel.ATC._Type) || m.ValidControllerTypes.Contains(ATCCtlrType.All)).Distinct().ToList();
            }
            else if (ComChannelMgr.ActiveChannel.ATC != null && ComChannelMgr.ActiveChannel.ATC.IsEquivalentType(ATCCtlrType.CTAF))
            {
                if (ComChannelMgr.ActiveChannel.ATC.IsEquivalentType(ATCCtlrType.CTAF))
                {
                    // On a CTAF channel only options whose trimmed name starts with "UNICOM" are
                    // offered.
                    currentFltOptions = MgrData.PilotInteractionOptions.Where(m => m.Name.Trim().StartsWith("UNICOM")).Distinct().ToList();
                }
                else
                {
                    currentFltOptions = MgrData.PilotInteractionOptions.Where(m => m.ValidFltStates.Contains(FlightState.All) || m.Name.Trim().StartsWith("UNICOM")).Distinct().ToList();
                }
            }
            else
            {
                // State-specific options come first and options valid in every state are appended
                // after them. The same option can land in both parts; the name filter at the end
                // keeps only its first occurrence.
                currentFltOptions = MgrData.PilotInteractionOptions.Where(m => m.ValidFltStates.Contains(DataMgr.FltStateMgr.State) && ComChannelMgr.ActiveChannel.ATC != null && (ComChannelMgr.ActiveChannel.ATC.ContainsEquivalentType(m.ValidControllerTypes, false) || m.ValidControllerTypes.Contains(ATCCtlrType.All))).Distinct().OrderBy(m => m.Name).ToList();
                var allStateOptions = MgrData.PilotInteractionOptions.Where(m => m.ValidFltStates.Contains(FlightState.All) && ComChannelMgr.ActiveChannel.ATC != null && (ComChannelMgr.ActiveChannel.ATC.ContainsEquivalentType(m.ValidControllerTypes, false) || m.ValidControllerTypes.Contains(ATCCtlrType.All))).Distinct().OrderBy(m => m.Name).ToList();
                currentFltOptions.AddRange(allStateOptions);
            }
            // With no valid GPS flight plan, only the "IFR Only" removal below applies. An IFR
            // plan drops the "VFR Only" options; every other case drops the "IFR Only" ones.
            if (DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.isValid)
            {
                // Calls that are added are inserted at index 0 so they head the list. "Ready for
                // Takeoff" is inserted after "IFR Clearance", so when both are added it ends up
                // first.
                if (DataMgr.GPSFltPlan.Type == FltPlanType.IFR && !ComChannelMgr.ActiveChannel.ATC.IsEquivalentType(ATCCtlrType.CTAF))
                {
                    //Remove VFR only options
                    currentFltOptions.RemoveAll(m => m.Name.Contains("VFR Only"));
                    //Add special IFR options in place of VFR ones
                    if (DataMgr.userAcft.OnGround && currentFltOptions.Find(m => m.Name == "IFR Clearance") == null)
                        currentFltOptions.Insert(0, MgrData.PilotInteractionOptions.Find(m => m.Name == "IFR Clearance"));
                    if (ATCMgr.AssignedRunway != null && DataMgr.userAcft.OnRunway(ATCMgr.AssignedRunway))
                    {
                        if (currentFltOptions.Find(m => m.Name == "Ready for Takeoff") == null)
                            currentFltOptions.Insert(0, MgrData.PilotInteractionOptions.Find(m => m.Name == "Ready for Takeoff"));
                    }
                }
                else if (DataMgr.GPSFltPlan.Type == FltPlanType.VFR ||( DataMgr.GPSFltPlan != null && ComChannelMgr.ActiveChannel.ATC.IsEquivalentType(ATCCtlrType.CTAF)))
                {
                    //Remove IFR only options
                    currentFltOptions.RemoveAll(m => m.Name.Contains("IFR Only"));
                    //Add special VFR options in place of IFR ones
                    if (DataMgr.userAcft.OnGround)
                    {
                        // "VFR Flight Plan" is added only while no "IFR Clearance" option is
                        // already in the list.
                        if (currentFltOptions.Find(m => m.Name == "IFR Clearance") == null)
                            currentFltOptions.Insert(0, MgrData.PilotInteractionOptions.Find(m => m.Name == "VFR Flight Plan"));
                    }
                    if (ATCMgr.AssignedRunway != null)
                    {
                        if (DataMgr.userAcft.OnRunway(ATCMgr.AssignedRunway))
                        {
                            if (currentFltOptions.Find(m => m.Name == "Ready for Takeoff") == null)
                                currentFltOptions.Insert(0, MgrData.PilotInteractionOptions.Find(m => m.Name == "Ready for Takeoff"));
                        }
                    }
                }
            }
            else
            {
                //Remove IFR only options
                currentFltOptions.RemoveAll(m => m.Name.Contains("IFR Only"));
            }

            // Clone gives each caller its own copy, so edits made for one radio call never change
            // the stored options.
            currentFltOptions.ForEach(delegate (ATCInteractionOption opt) {
                options.Add(opt.Clone());
            });

            // DistinctBy keeps the first option of each name. The calls inserted at the front
            // therefore win over later copies with the same name.
            options = options.DistinctBy(m => m.Name).ToList();

            return options;
        }

        /// <summary>
        /// Saves the options to the default location
        /// </summary>
        public static void SaveOptions()
        {
            // Writes the current options to OptionsFile, creating its folder when it does not
            // exist yet.
            string folder = Path.GetDirectoryName(OptionsFile);

            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                OptionsFile = Path.Combine(folder, @"OptionsMgr.xml");
            }

            // The combined list is rebuilt from the two working lists before writing: ATC options
            // first, then pilot options. This order is kept in the file, and Init later splits the
            // list again by InteractionType.
            MgrData.InteractionOptions.Clear();
            MgrData.InteractionOptions.AddRange(MgrData.ATCInteractionOptions);
            MgrData.InteractionOptions.AddRange(MgrData.PilotInteractionOptions);

            // The StreamWriter replaces any existing file contents.
            System.IO.StreamWriter file = new System.IO.StreamWriter(OptionsFile);
            System.Xml.Serialization.XmlSerializer writer = new System.Xml.Serialization.XmlSerializer(typeof(OptionsMgrData));
            writer.Serialize(file, MgrData);
            file.Close();
        }

        #region Getters

        /// <summary>
        /// Returns all ATC interaction options
        /// </summary>
        /// <returns></returns>
        public static List<ATCInteractionOption> GetATCInteractionOptions()
        {
            return MgrData.ATCInteractionOptions.Where(m => m != null).ToList();
        }

        /// <summary>
        /// Returns all ATC interaction options for a given controller type.
        /// </summary>
        /// <param name="CtlrType"></param>
        /// <returns></returns>
        public static List<ATCInteractionOption> GetATCInteractionOptions(ATCCtlrType CtlrType)
        {
            return MgrData.ATCInteractionOptions.Where(m => m.ValidControllerTypes.Contains(CtlrType)).ToList();
        }

        /// <summary>
        /// Retruns all ATC interaction options for a given flight state
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static List<ATCInteractionOption> GetATCInteractionOptions(FlightState state)
        {
            return MgrData.ATCInteractionOptions.Where(m => m.ValidFltStates.Contains(state)).ToList();
        }

        /// <summary>
        /// Returns the first ATCInteractionOption that has the provided Name.
        /// </summary>
        /// <param name="OptionName"></param>
        /// <returns>The ATCInteractionOption with the passed Name</returns>
        public static ATCInteractionOption GetATCInteractionOption(string OptionName)
        {
            // A null name is compared as an empty string, so a null OptionName matches options
            // whose Name is null or empty. Only the first match is returned.
            return MgrData.ATCInteractionOptions.Where(m => (m.Name ?? "") == (OptionName ?? "")).FirstOrDefault();
        }

        /// <summary>
        /// Returns a list of ATC Interaction options for a given state and controller type
        /// </summary>
        /// <param name="state"></param>
        /// <param name="ctlrType"></param>
        /// <returns></returns>
        public static List<ATCInteractionOption> GetATCInteractionOptions(FlightState state, ATCCtlrType ctlrType)
        {
            return MgrData.ATCInteractionOptions.Where(m => m.ValidFltStates.Contains(state) && m.ValidControllerTypes.Contains(ctlrType)).ToList();
        }

        /// <summary>
        /// Returns a single ATC interaction option based message properties.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="ctlrType"></param>
        /// <param name="OptionName"></param>
        /// <returns></returns>
        public static ATCInteractionOption GetATCInteractionOption(FlightState state, ATCCtlrType ctlrType, string OptionName)
        {
            return MgrData.ATCInteractionOptions.Where(m => m.ValidFltStates.Contains(state) && m.ValidControllerTypes.Contains(ctlrType) && (m.Name ?? "") == (OptionName ?? "")).FirstOrDefault();
        }

        /// <summary>
        /// Renames an option found by its old name.
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        public static void RenameATCOption(string oldName, string newName)
        {
            // This changes the stored option object itself, so the new name is kept by the next
            // SaveOptions.
            var option = GetATCInteractionOption(oldName);
            option.Name = newName;

        }

        /// <summary>
        /// Returns all Pilot interaction options
        /// </summary>
        /// <returns></returns>
        public static List<ATCInteractionOption> GetPilotInteractionOptions()
        {
            return MgrData.PilotInteractionOptions.Where(m => m != null).ToList();
        }

        /// <summary>
        /// Returns all Pilot interaction options for a given controller type.
        /// </summary>
        /// <param name="CtlrType"></param>
        /// <returns></returns>
        public static List<ATCInteractionOption> GetPilotInteractionOptions(ATCCtlrType CtlrType)
        {
            return MgrData.PilotInteractionOptions.Where(m => m.ValidControllerTypes.Contains(CtlrType)).ToList();
        }

        /// <summary>
        /// Retruns all Pilot interaction options for a given flight state
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static List<ATCInteractionOption> GetPilotInteractionOptions(FlightState state)
        {
            return MgrData.PilotInteractionOptions.Where(m => m.ValidFltStates.Contains(state)).ToList();
        }

        /// <summary>
        /// Returns the first ATCInteractionOption that has the provided Name.
        /// </summary>
        /// <param name="OptionName"></param>
        /// <returns>A Clone of the ATCInteractionOption with the passed Name</returns>
        public static ATCInteractionOption GetPilotInteractionOption(string OptionName)
        {
            // The match is cloned before it is returned, so changes to the result do not reach the
            // stored list. Null is returned when nothing matches.
            var opt = MgrData.PilotInteractionOptions.Where(m => (m.Name ?? "") == (OptionName ?? "")).FirstOrDefault();
            if (opt == null)
                return null;
            return opt.Clone();
        }

        /// <summary>
        /// Returns a list of Pilot Interaction options for a given state and controller type
        /// </summary>
        /// <param name="state"></param>
        /// <param name="ctlrType"></param>
        /// <returns></returns>
        public static List<ATCInteractionOption> GetPilotInteractionOptions(FlightState state, ATCCtlrType ctlrType)
        {
            return MgrData.PilotInteractionOptions.Where(m => m.ValidFltStates.Contains(state) && m.ValidControllerTypes.Contains(ctlrType)).ToList();
        }

        /// <summary>
        /// Returns a single Pilot interaction option based message properties.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="ctlrType"></param>
        /// <param name="OptionName"></param>
        /// <returns></returns>
        public static ATCInteractionOption GetPilotInteractionOption(FlightState state, ATCCtlrType ctlrType, string OptionName)
        {
            return MgrData.PilotInteractionOptions.Where(m => m.ValidFltStates.Contains(state) && m.ValidControllerTypes.Contains(ctlrType) && (m.Name ?? "") == (OptionName ?? "")).FirstOrDefault();
        }

        /// <summary>
        /// Renames an option found by its old name.
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        public static void RenamePilotOption(string oldName, string newName)
        {
            var option = MgrData.PilotInteractionOptions.Where(m => (m.Name ?? "") == (oldName ?? "")).FirstOrDefault();
            option.Name = newName;

        }

        /// <summary>
        /// Adds an ATCInteractionOption to the global options if it does not already exist.
        /// </summary>
        /// <param name="OptionName"></param>
        /// <param name="validCtlrTypes"></param>
        /// <param name="validFltStates"></param>
        /// <returns></returns>
        public static ATCInteractionOption AddATCOption(string OptionName, List<ATCCtlrType> validCtlrTypes, List<FlightState> validFltStates)
        {
            // When the name already exists, the stored option is returned unchanged and the given
            // types and states are ignored.
            var option = GetATCInteractionOption(OptionName);
            if (option == null)
            {
                ATCInteractionOption opt = new ATCInteractionOption();
                opt.Name = OptionName;
                // AddRange copies the elements, so later changes to the caller's lists do not
                // affect the new option.
                opt.ValidControllerTypes.AddRange(validCtlrTypes);
                opt.ValidFltStates.AddRange(validFltStates);
                MgrData.ATCInteractionOptions.Add(opt);
                return opt;
            }

            return option;
        }

        /// <summary>
        /// Adds an ATCInteractionOption to the global options if it does not already exist.
        /// </summary>
        /// <param name="OptionName"></param>
        /// <param name="validCtlrTypes"></param>
        /// <param name="validFltStates"></param>
        /// <returns></returns>
        public static ATCInteractionOption AddPilotOption(string OptionName, List<ATCCtlrType> validCtlrTypes, List<FlightState> validFltStates)
        {
            // An existing pilot option comes back as a clone, while a newly added one is the
            // stored instance itself.
            var option = GetPilotInteractionOption(OptionName);
            if (option == null)
            {
                ATCInteractionOption opt = new ATCInteractionOption();
                opt.Name = OptionName;
                opt.ValidControllerTypes.AddRange(validCtlrTypes);
                opt.ValidFltStates.AddRange(validFltStates);
                MgrData.PilotInteractionOptions.Add(opt);
                return opt;
            }
            return option;
        }

        public static bool DeletePilotOptions(string OptionName)
        {
            // Every pilot option with exactly this name is removed. The result is true when at
            // least one was removed.
            return MgrData.PilotInteractionOptions.RemoveAll(m => m.Name == OptionName) > 0;
        }

        public static bool DeleteATCOptions(string OptionName)
        {
            // Every ATC option with exactly this name is removed. The result is true when at least
            // one was removed.
            return MgrData.ATCInteractionOptions.RemoveAll(m => m.Name == OptionName) > 0;
        }

        public static void RemovePilotOption(ATCInteractionOption Item)
        {
            // List.Remove takes out only the first item equal to Item and does nothing if none is
            // found.
            var removed = MgrData.PilotInteractionOptions.Remove(Item);
        }

        public static void RemoveATCOption(ATCInteractionOption Item)
        {
            var removed = MgrData.ATCInteractionOptions.Remove(Item);
        }
        #endregion
    }
}
