/*
 * Plays background radio chatter for one com channel. It picks a folder of WAV/MP3 files from the
 * settings, the controller type, the flight plan and the region, lists the files, and then plays
 * them one at a time through an NAudio WaveOutEvent. The cycle runs StartChatter →
 * CreateChatterDescriptors → StartOutDevice (random pause) → OnVoiceEnded →
 * IncrementVoiceFileIndex → BeginChatterPlayback. The PlaybackStopped handler then calls
 * StartOutDevice again. Shared flags (CutEnabled, WasConnected, isWaiting, ChatterPaused)
 * coordinate deliberate stops, re-entry and pauses, and the speech manager's AudioInterruptCount
 * holds chatter back while other audio plays.
 */
using AudioSwitcher.AudioApi.CoreAudio;
using NAudio.Wave;
using P2ADataLinq.Data;
using P2ADataLinq.Speech;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace P2ADataLinq
{
    public partial class ChatterMgr
    {
        /// <summary>
        /// The com channel whose controller decides the chatter folder. StartChatter and
        /// GetCurrentRegionName test it for null; the playback and scheduling methods read
        /// channel.ATC and channel.speechMgr directly.
        /// </summary>
        ComChannel channel;

        /// <summary>
        /// Both stop methods set this to true, and it goes back to false once a new stream is
        /// initialised. The PlaybackStopped handler reads it so that a deliberate stop does not
        /// queue the next file.
        /// </summary>
        bool CutEnabled = false;
        /// <summary>
        /// Set while a playback setup is in progress, so a second call during that time does
        /// nothing. It is cleared on every path once setup ends, and StartChatterAfterPause will
        /// not resume while it is set.
        /// </summary>
        bool WasConnected = false;
        bool ChatterPlaying = false;

        /// <summary>
        /// Holds the WaveFileReader or Mp3FileReader for the current file. The wrapping stream
        /// (vocStream or audioLoopStream) is what gets passed to the device.
        /// </summary>
        object audioFileStreamObj;
        /// <summary>
        /// Set true just before Play() in BeginChatterPlayback and false when the device raises
        /// PlaybackStopped.
        /// </summary>
        public bool ChatterFilePlaying { get; set; }
        /// <summary>
        /// Full paths of the .wav/.mp3 files in the resolved folder, in the order
        /// Directory.GetFiles returned them. voiceFileIndex indexes into this list.
        /// </summary>
        public List<string> ActiveChatterFileNames { get; set; } = new List<string>();

        WaveChannel32 vocStream;
        /// <summary>
        /// One output device is shared by both playback paths. It is created on demand, and the
        /// stop methods dispose it and set it to null, so each new file gets a fresh device.
        /// </summary>
        WaveOutEvent outDevice;
        /// <summary>
        /// localLoop and remoteLoop tell StopChatter and StopAudioStreams which teardown to run.
        /// Each begin method sets its own flag and clears the other.
        /// </summary>
        bool localLoop;
        bool remoteLoop;
        AudioLoopStream audioLoopStream;

        /// <summary>
        /// When this is "MyFacility" or empty, StartChatter appends a controller-type subfolder to
        /// the base folder. Any other value uses the base folder as resolved.
        /// </summary>
        public string ChatterOption;

        /// <summary>
        /// Copied from the settings at the start of StartChatter and then rewritten step by step
        /// into the final folder. CreateChatterDescriptors lists files from whatever value it ends
        /// with.
        /// </summary>
        public string ChatterFolderName;

        /// <summary>
        /// The region subfolder used when the current region has no matching folder. StartChatter
        /// fills in "Australia" when it is empty.
        /// </summary>
        public string DefaultChatterRegion;

        /// <summary>
        /// Set by AssignSetting as a fraction of the 0–100 setting, with a floor of 0.1.
        /// </summary>
        public float ChatterVolume;

        public bool PauseBetweenFilePlayback;

        /// <summary>
        /// The position in ActiveChatterFileNames of the file last started. It is reset to 0
        /// whenever it falls out of range.
        /// </summary>
        int voiceFileIndex;

        static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Subscribes to the static AppSettings.PropertyChanged event, which keeps a reference to
        /// this instance for as long as the subscription stays.
        /// </summary>
        public ChatterMgr(ComChannel channel)
        {
            this.channel = channel;
            AppSettings.PropertyChanged += AppSettings_PropertyChanged;
        }

        /// <summary>
        /// Turning ChatterEnabled on starts the chatter cycle, and turning it off tears down the
        /// current stream. All other property changes are ignored.
        /// </summary>
        private void AppSettings_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(AppSettings.ChatterEnabled))
            {
                if (AppSettings.ChatterEnabled)
                {
                    StartChatter();
                }
                else
                {
                    StopAudioStreams();
                }
            }
        }

        /// <summary>
        /// Get the current controllers region name.  This name might be used in the chatter folder path.
        /// </summary>
        public string GetCurrentRegionName()
        {
            // An empty result makes StartChatter fall back to DefaultChatterRegion.
            if (channel == null)
            {
                return "";
            }

            // A controller's own airport takes priority. Without one, the airport nearest the user
            // aircraft is used, with 200 passed as the search limit.
            string icaoCode = null;

            // If we are a controller, this is where we grab it from
            if (channel.ATC?.Airport != null)
            {
                icaoCode = channel.ATC.Airport.IcaoCode;
            }
            // else, we look up the nearest airport
            else if (DataMgr.userAcft?.Position != null && !DataMgr.userAcft.Position.IsEmpty)
            {
                icaoCode = DataMgr.GetNearestAirport(DataMgr.userAcft.Position, 200)?.IcaoCode;
            }


            // No airport was found, so no region can be derived.
            if (string.IsNullOrEmpty(icaoCode))
            {
                return "";
            }

            // The region is chosen from the first letter of the ICAO code, with the groups tested
            // in this order; the first group that contains the letter wins. For example, "KJFK" →
            // "K" → AmericaEast, "EGLL" → "E" → Europe and "YSSY" → "Y" → Australia.
            if (new string[] { "K", "C" }.Contains(icaoCode.Substring(0, 1)))
            {
                return "AmericaEast";
            }

            if (new string[] { "Y", "A" }.Contains(icaoCode.Substring(0, 1)))
            {
                return "Australia";
            }

            if (new string[] { "E", "L" }.Contains(icaoCode.Substring(0, 1)))
            {
                return "Europe";
            }

            if (new string[] { "V" }.Contains(icaoCode.Substring(0, 1)))
            {
                return "India";
            }

            if (new string[] { "M", "S", "R", "F" }.Contains(icaoCode.Substring(0, 1)))
            {
                return "LatinAmerica";
            }

            if (new string[] { "D", "G", "H", "O" }.Contains(icaoCode.Substring(0, 1)))
            {
                return "Africa";
            }

            if (new string[] { "Z", "P", "N", "K", "R" }.Contains(icaoCode.Substring(0, 1)))
            {
                return "Pacific";
            }
            // A first letter that is in no group gives an empty region, which leads to the default
            // region.
            return "";
        }


        /// <summary>
        /// Starts Chatter Play back.
        /// 
        /// After a voice file stops OnVoiceEnded is called and we check if we still need chatter playback for the
        /// current display mode.
        /// </summary>
        public void StartChatter()
        {
            // When chatter is disabled this simply returns, leaving any current stream untouched.
            if(!AppSettings.ChatterEnabled)
            {
                return;
            }

            // If there is no activated channel or no controller, or the controller is an ATIS
            // type, whatever is playing is stopped and nothing starts.
            if (channel == null || !channel.isActivated || channel.ATC == null || channel.ATC.IsEquivalentType(P2AEnums.ATCCtlrType.ATIS))
            {
                StopAudioStreams();
                return;
            }

            // Clearing the flag means a pending StartChatterAfterPause finds nothing to resume
            // after its delay.
            ChatterPaused = false;

            try
            {
                string cFolderName = "";
                ChatterFolderName = AppSettings.ChatterFolderName;
                // With no folder configured, candidate subfolders of SoundMgr.SoundDirectory are
                // probed in order and the first that exists is kept. If none exists, cFolderName
                // ends as the last candidate and the existence check below rejects it.
                if (string.IsNullOrEmpty(ChatterFolderName))
                {
                    cFolderName = SoundMgr.SoundDirectory;
                    cFolderName = SoundMgr.SoundDirectory + "CHATTER\\FSCHAT\\";


                    if (!Directory.Exists(cFolderName))
                    {
                        cFolderName = SoundMgr.SoundDirectory + "CHATTER\\CHATTER\\";
                    }

                    if (!Directory.Exists(cFolderName))
                    {
                        cFolderName = SoundMgr.SoundDirectory + "Chatter\\8khz\\";
                    }

                    if (!Directory.Exists(cFolderName))
                    {
                        cFolderName = SoundMgr.SoundDirectory + "Chatter\\";
                    }
                }
                else
                {
                    cFolderName = ChatterFolderName;
                }


                // When nothing exists, the method logs and returns without starting or stopping
                // playback.
                if (!Directory.Exists(cFolderName))
                {
                    logger.Info("Chatter option enabled, but no valid folder found. Please set path in the settings.  Folder checked : " + cFolderName);

                    return;
                }
                else
                {
                    ChatterFolderName = cFolderName;
                }

                if (ChatterOption == "MyFacility" || string.IsNullOrEmpty(ChatterOption))
                {
                    // The controller's type code is the starting subfolder name, for example
                    // "afd".
                    string folder = channel.ATC.TypeCode;



                    // These three codes get a "dc_" or "ac_" prefix. If the flight plan has a
                    // departure airport, the controller's airport is compared with it; a match
                    // gives "dc_afd" and a mismatch gives "ac_afd". The destination airport is
                    // only consulted when there is no departure airport. Without a plan, being on
                    // the ground gives "dc_".
                    if (new string[] { "afd", "afs", "aft" }.Contains(folder.ToLower()))
                    {
                        if (channel.controller.Airport != null && DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DepartureAirport != null)
                        {
                            if ((channel.controller.Airport.IcaoCode ?? "") == (DataMgr.GPSFltPlan.DepartureAirport.IcaoCode ?? ""))
                            {
                                folder = "dc_" + folder;
                            }
                            else
                            {
                                folder = "ac_" + folder;
                            }
                        }
                        else if (channel.controller.Airport != null && DataMgr.GPSFltPlan != null && DataMgr.GPSFltPlan.DestinationAirport != null)
                        {
                            if ((channel.controller.Airport.IcaoCode ?? "") == (DataMgr.GPSFltPlan.DestinationAirport.IcaoCode ?? ""))
                            {
                                folder = "ac_" + folder;
                            }
                            else
                            {
                                folder = "dc_" + folder;
                            }
                        }
                        else if (DataMgr.userAcft != null && DataMgr.userAcft.OnGround)
                        {
                            folder = "dc_" + folder;
                        }
                        else
                        {
                            folder = "ac_" + folder;
                        }
                    }
                    // All three of these codes share the single "dep" subfolder.
                    if (new string[] { "dif", "dfs", "dft" }.Contains(folder.ToLower()))
                    {
                        folder = "dep";
                    }

                    // Because && binds tighter than ||, either condition gives "departure": an ATC
                    // flight plan departing from this controller's airport, or a flight state in
                    // an early departure or takeoff phase. Everything else gives "arrival".
                    if (folder.ToLower() == "app")
                    {
                        if (DataMgr.ATCFltPlan != null && DataMgr.ATCFltPlan.DepartureAirport != null && DataMgr.ATCFltPlan.DepartureAirport.IcaoCode == channel.ATC.IcaoCode || new P2AEnums.FlightState[] {
                    P2AEnums.FlightState.Initialized, P2AEnums.FlightState.DepartureVFR, P2AEnums.FlightState.DepartureVFRFlightFollowing,
                    P2AEnums.FlightState.DepartureIFR,  P2AEnums.FlightState.TakeoffIFR, P2AEnums.FlightState.TakeoffVFR
                    }.Contains(DataMgr.FltStateMgr.State))
                        {
                            folder = "departure";
                        }
                        else
                        {
                            folder = "arrival";
                        }
                    }

                    // A base path that ends in one of the known chatter subpaths, or that exists
                    // as a directory, is used as the base unchanged.
                    if (cFolderName.EndsWith("CHATTER\\FSCHAT\\") || cFolderName.EndsWith("CHATTER\\CHATTER\\") || cFolderName.EndsWith("Chatter\\8khz\\") || cFolderName.EndsWith("Chatter\\") || Directory.Exists(cFolderName + "\\"))
                    {
                        ChatterFolderName = cFolderName;
                    }

                    else if (StringExtensions.IndexOfAny(cFolderName, new List<string> { "CHATTER\\FSCHAT\\", "CHATTER\\CHATTER\\", "Chatter\\8khz\\", "Chatter\\" }) > -1)
                    {
                        ChatterFolderName = cFolderName.Substring(0, StringExtensions.IndexOfAny(cFolderName, new List<string> { "CHATTER\\FSCHAT\\", "CHATTER\\CHATTER\\", "Chatter\\8khz\\", "Chatter\\" }) + StringExtensions.FirstMatch(cFolderName, new List<string> { "\\8khz\\", @"\CHATTER\", "Chatter\\", "CHATTER\\" }).Length + 1);
                    }
                    else
                    {
                        // A path containing none of the known subpaths gets the default chatter
                        // subpath appended.
                        ChatterFolderName = cFolderName + "CHATTER\\FSCHAT\\";
                    }

                    if (string.IsNullOrEmpty(DefaultChatterRegion))
                    {
                        DefaultChatterRegion = "Australia";
                    }



                    // The folder is built as base\region\folder when that path exists and holds at
                    // least one file, and as base\DefaultChatterRegion\folder otherwise. For
                    // example, base "...\FSCHAT\", region "Europe" and folder "dep" give
                    // "...\FSCHAT\\Europe\dep". The default-region path is not checked here; the
                    // existence check further down catches it.
                    if (Directory.Exists(ChatterFolderName + "\\"))
                    {
                        string regionName = GetCurrentRegionName();
                        if (!string.IsNullOrEmpty(regionName))
                        {
                            string region = ChatterFolderName + @"\" + regionName;
                            if (Directory.Exists(region))
                            {
                                if (Directory.Exists(region + "\\" + folder) && Directory.GetFiles(region + "\\" + folder).Count() > 0)
                                {
                                    ChatterFolderName = region + "\\" + folder;
                                }
                                else
                                {
                                    ChatterFolderName = ChatterFolderName + @"\" + DefaultChatterRegion + "\\" + folder;
                                }
                            }
                            else
                            {
                                ChatterFolderName = ChatterFolderName + @"\" + DefaultChatterRegion + "\\" + folder;
                            }
                        }
                        else
                        {
                            ChatterFolderName = ChatterFolderName + @"\" + DefaultChatterRegion + "\\" + folder;
                        }
                    }
                    else
                    {
                        // Without an existing base directory, the type subfolder is appended
                        // directly with no region level.
                        ChatterFolderName = ChatterFolderName + "\\" + folder;
                    }
                }

                logger.Info(channel.ATC.TypeName + " chatter folder used: " + ChatterFolderName);


                // If the final folder is missing, the list is emptied and StartOutDevice still
                // runs. With no files, the cycle reaches IncrementVoiceFileIndex and ends there
                // without playing anything.
                if (string.IsNullOrEmpty(ChatterFolderName) || !Directory.Exists(ChatterFolderName))
                {
                    logger.Info("Chatter failed, no files in given chatter folder");
                    ActiveChatterFileNames.Clear();
                    if (AppSettings.ChatterEnabled)
                    {
                        StartOutDevice();

                    }
                }
                else
                {
                    // Lists the files and, if any are found, starts the cycle.
                    CreateChatterDescriptors();
                }


            }
            catch (Exception ex)
            {
                // Any failure while resolving the folder is logged, and chatter is left as it was.
                logger.Error("Problem setting up to start chatter " + ex.ToString());
            }
        }

        /// <summary>
        /// 
        /// Used to stop chatter in all display modes.
        /// 
        /// </summary>
        public void StopChatter()
        {
            // When neither loop flag is set, nothing is stopped. Unlike StopAudioStreams,
            // exceptions from the teardown are not caught here.
            if (localLoop)
            {
                StopLocalLoop();
            }
            else if (remoteLoop)
            {
                StopSimConnecteLoop();
            }

        }


        private void AssignSetting()
        {
            ChatterOption = AppSettings.ChatterOption.ToString();

            ChatterFolderName = AppSettings.ChatterFolderName;

            DefaultChatterRegion = AppSettings.DefaultChatterRegion;

            PauseBetweenFilePlayback = AppSettings.PauseBetweenFilePlayback;


            // The 0–100 setting is turned into a fraction with a floor: 50 → 0.5, while 5 → 0.05
            // is raised to 0.1.
            ChatterVolume = Math.Max(AppSettings.ChatterVolume / 100f, 0.1f);
        }

        private string GetCurrentChatterFilename()
        {
            // Maps the controller type to an AppDataMgr key. Delivery types and departure/approach
            // types choose a destination or departure key from IsDestinationController. Unlisted
            // types give "". The (string) cast throws InvalidCastException if the stored value is
            // not a string.
            switch (channel.ATC._Type)
            {
                case P2AEnums.ATCCtlrType.ATIS:
                    return (string)AppDataMgr.GetValue("CHATTER\\ATIS");

                case P2AEnums.ATCCtlrType.AWOS:
                case P2AEnums.ATCCtlrType.ASOS:
                    return (string)AppDataMgr.GetValue("CHATTER\\WEATHERFREQ");
                case P2AEnums.ATCCtlrType.RCO:
                case P2AEnums.ATCCtlrType.CPT:
                    return (string)AppDataMgr.GetValue("CHATTER\\RCO");
                case P2AEnums.ATCCtlrType.Delivery:
                case P2AEnums.ATCCtlrType.CD:
                    if (channel.ATC.IsDestinationController)
                        return (string)AppDataMgr.GetValue("CHATTER\\DESTDELIVERY");
                    else
                        return (string)AppDataMgr.GetValue("CHATTER\\DEPDELIVERY");
                case P2AEnums.ATCCtlrType.Departure:
                case P2AEnums.ATCCtlrType.DEP:
                case P2AEnums.ATCCtlrType.DC:
                case P2AEnums.ATCCtlrType.TML:
                case P2AEnums.ATCCtlrType.TRACON:
                case P2AEnums.ATCCtlrType.APP:
                    if (channel.ATC.IsDestinationController)
                        return (string)AppDataMgr.GetValue("CHATTER\\DEST_DEP");
                    else
                        return (string)AppDataMgr.GetValue("CHATTER\\DEPARTURE");
                case P2AEnums.ATCCtlrType.Arrival:
                    return (string)AppDataMgr.GetValue("CHATTER\\ARRIVAL");
                default:
                    return "";
            }
        }

        /// <summary>
        /// Plays one file once through outDevice. When the file finishes, PlaybackStopped leads
        /// back to StartOutDevice, which schedules the next one.
        /// </summary>
        private void BeginChatterPlayback(string fullPathName)
        {
            try
            {
                // For a missing, disabled or non-WAV/MP3 file, the current stream is torn down
                // with CutEnabled set, so its stop event does not chain to another file and the
                // cycle ends.
                if (string.IsNullOrEmpty(fullPathName) || !AppSettings.ChatterEnabled || !File.Exists(fullPathName) || !new string[] { ".WAV", ".MP3" }.Contains(Path.GetExtension(fullPathName).ToUpper()))
                {

                    StopSimConnecteLoop();

                    return;
                }




                // Without an operative radio stack this returns with nothing scheduled, so chatter
                // stays silent until StartChatter runs again.
                if (P2ASIM.radioStack != null && (P2ASIM.radioStack.IsOperative))
                {

                    if (!WasConnected)
                    {
                        WasConnected = true;


                        try
                        {
                            // The previous stream and device are torn down first. This sets
                            // CutEnabled so the old device's stop event is ignored; CutEnabled is
                            // cleared again once the new stream is initialised.
                            StopSimConnecteLoop();


                            if (Path.GetExtension(fullPathName).ToUpper() == ".WAV")
                            {
                                audioFileStreamObj = new WaveFileReader(fullPathName);
                            }
                            else if (Path.GetExtension(fullPathName).ToUpper() == ".MP3")
                            {
                                audioFileStreamObj = new Mp3FileReader(fullPathName);
                            }
                            else
                            {
                                return;
                            }

                            // PadWithZeroes = false lets the stream end at end of file. Without
                            // it, WaveChannel32 would keep returning silence and the device would
                            // never raise PlaybackStopped to advance the cycle.
                            vocStream = new WaveChannel32((WaveStream)audioFileStreamObj)
                            {
                                PadWithZeroes = false

                            };

                            // Multiplies the two 0–100 volume percentages, with a floor. For
                            // example, 80 and 50 give 0.8 × 0.5 = 0.4, while 20 and 20 give 0.04,
                            // which is raised to 0.1.
                            vocStream.Volume = Math.Max(AppSettings.DefaultVoiceVolume/100f * (AppSettings.ChatterVolume / 100f), 0.1f);

                            remoteLoop = true;

                            localLoop = false;

                            if (outDevice == null)
                            {
                                outDevice = new WaveOutEvent();
                            }

                            if (outDevice != null)
                            {

                                // The handler is removed before it is added so it is attached
                                // exactly once. The device number is set only when the index is
                                // below the DirectSoundOut device count.
                                if (SoundMgr.SoundOutputDeviceIndex < DirectSoundOut.Devices.Count())
                                {
                                    outDevice.DeviceNumber = SoundMgr.SoundOutputDeviceIndex;

                                    outDevice.PlaybackStopped -= OnSimConnectPlaybackStopped;
                                    outDevice.PlaybackStopped += OnSimConnectPlaybackStopped;

                                    outDevice.Init(vocStream);

                                    ChatterPlaying = true;
                                    CutEnabled = false;
                                }

                            }
                        }
                        catch (Exception ex)
                        {
                            logger.Error("Error using radio wave output device, init input data.  Error : " + ex.ToString());
                        }

                        // Plays only while no other audio is interrupting. Otherwise
                        // StartOutDevice waits and retries the schedule instead.
                        if (channel.speechMgr.AudioInterruptCount < 1 && outDevice != null)
                        {
                            ChatterFilePlaying = true;
                            outDevice.Play();
                        }
                        else
                        {
                            WasConnected = false;
                            StartOutDevice();
                        }

                        // Cleared on every path so the next call can set up playback.
                        WasConnected = false;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error begining chatter playback " + ex.ToString());
            }
        }

        /// <summary>
        /// An alternative path that wraps the file in an AudioLoopStream and initialises the
        /// device. It attaches no PlaybackStopped handler, so the file-to-file cycle does not
        /// continue from here.
        /// </summary>
        private void BeginLoopLocalFile(string fullPathName)
        {
            try
            {
                // An invalid or unsupported file stops whichever stream is active and returns.
                if (string.IsNullOrEmpty(fullPathName) || !AppSettings.ChatterEnabled || !File.Exists(fullPathName) || !new string[] { ".WAV", ".MP3" }.Contains(Path.GetExtension(fullPathName).ToUpper()))
                {
                    StopAudioStreams();
                    return;
                }


                if (!WasConnected)
                {
                    WasConnected = true;

                    try
                    {
                        StopAudioStreams();

                        if (Path.GetExtension(fullPathName).ToUpper() == ".WAV")
                        {
                            audioFileStreamObj = new WaveFileReader(fullPathName);
                        }
                        else if (Path.GetExtension(fullPathName).ToUpper() == ".MP3")
                        {
                            audioFileStreamObj = new Mp3FileReader(fullPathName);
                        }


                        audioLoopStream = new AudioLoopStream((WaveStream)audioFileStreamObj);

                        audioLoopStream.Volume = Math.Max(AppSettings.ChatterVolume, 0.1f);

                        localLoop = true;

                        remoteLoop = false;

                        if (outDevice == null)
                        {
                            outDevice = new WaveOutEvent();
                        }
                        if (SoundMgr.SoundOutputDeviceIndex < DirectSoundOut.Devices.Count())
                        {
                            outDevice.DeviceNumber = SoundMgr.SoundOutputDeviceIndex;
                        }
                        outDevice.Init(audioLoopStream);

                        ChatterPlaying = true;
                        CutEnabled = false;
                    }
                    catch (Exception ex)
                    {
                        logger.Error("Error using local loop wave output device, init input data.  Error : " + ex.ToString());
                    }

                    WasConnected = false;
                }

            }
            catch (Exception ex)
            {
                logger.Error("Error using local loop wave output device, init input data.  Error : " + ex.ToString());
            }
        }

        /// <summary>
        /// Set while StartOutDevice sleeps through the random pause, so overlapping calls do not
        /// each schedule a file.
        /// </summary>
        bool isWaiting = false;


        /// <summary>
        /// Set by PauseChatter and cleared by StartChatter or by a successful resume.
        /// </summary>
        internal bool ChatterPaused { get; set; }
        /// <summary>
        /// DateTime.MinValue means no pause is pending. PauseChatter stamps the current time and
        /// StartChatterAfterPause resets it.
        /// </summary>
        internal DateTime TimeChatterPaused { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Pauses rather than stops, so the current stream and position are kept for
        /// StartChatterAfterPause.
        /// </summary>
        internal void PauseChatter()
        {
            ChatterPaused = true;
            TimeChatterPaused = DateTime.Now;
            if (outDevice != null)
            {
                outDevice.Pause();
            }
        }

        /// <summary>
        /// Acts only when a device exists, no setup is in progress, and the device is paused or
        /// stopped. After two seconds, if still paused, it resumes a paused voc stream in place or
        /// otherwise restarts through StartChatter. If ChatterPaused was cleared during the delay,
        /// nothing happens.
        /// </summary>
        internal async void StartChatterAfterPause()
        {
            await Task.Run(async () =>
            {
                TimeChatterPaused = DateTime.MinValue;

                if (outDevice != null && !WasConnected && (outDevice.PlaybackState == PlaybackState.Paused || outDevice.PlaybackState == PlaybackState.Stopped))
                {
                    await Task.Delay(2000);

                    if (ChatterPaused)
                    {
                        if (outDevice != null && outDevice.PlaybackState == PlaybackState.Paused && vocStream != null)
                        {
                            outDevice.Play();
                            ChatterPaused = false;
                        }
                        else
                        {
                            StartChatter();
                        }
                    }
                }

            }).ConfigureAwait(false);
        }


        /// <summary>
        /// CutEnabled is set before Stop so that the PlaybackStopped raised by stopping does not
        /// start the next file. After that the loop stream and then the device are disposed and
        /// nulled.
        /// </summary>
        internal void StopLocalLoop()
        {
            CutEnabled = true;

            if (outDevice != null)
            {
                outDevice.Stop();
            }

            if (audioFileStreamObj != null)
            {
                audioFileStreamObj = null;
            }

            if (audioLoopStream != null)
            {
                audioLoopStream.Dispose();
                audioLoopStream = null;
            }

            if (outDevice != null)
            {
                outDevice.Dispose();
                outDevice = null;
            }
        }

        /// <summary>
        /// Runs on the thread pool. The cycle continues only when playback ended without an
        /// exception, no deliberate cut is in effect, no other audio is interrupting, and the
        /// device is null or stopped. An error stop halts chatter.
        /// </summary>
        private async void OnSimConnectPlaybackStopped(object sender, StoppedEventArgs e)
        {
            await Task.Run(() =>
            {
                ChatterFilePlaying = false;

                if (e.Exception == null)
                {
                    if (!CutEnabled && channel.speechMgr.AudioInterruptCount < 1 && (outDevice == null || outDevice.PlaybackState == PlaybackState.Stopped))
                    {
                        StartOutDevice();
                    }
                }
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Mirrors StopLocalLoop for the playback stream: CutEnabled is set first, then the device
        /// is stopped and the stream and device are disposed. The next file therefore always gets a
        /// new device.
        /// </summary>
        internal void StopSimConnecteLoop()
        {
            CutEnabled = true;

            if (outDevice != null)
            {
                outDevice.Stop();
            }
            if (audioFileStreamObj != null)
            {
                audioFileStreamObj = null;
            }

            if (vocStream != null)
            {
                ((IDisposable)vocStream).Dispose();
                vocStream = null;
            }

            if (outDevice != null)
            {
                outDevice.Dispose();
                outDevice = null;
            }
        }


        /// <summary>
        /// Schedules the next file. If the sim is disconnected, the active stream is stopped
        /// instead.
        /// </summary>
        private async void StartOutDevice()
        {
            try
            {
                if (!P2ASIM.IsConnected)
                {
                    StopChatter();
                    return;
                }

                if (AppSettings.MinChatterPause > 0)
                {
                    // While other audio is interrupting, this retries every 3 seconds; each retry
                    // is a new call, not a loop.
                    if (channel.speechMgr.AudioInterruptCount > 0)
                    {
                        await Task.Delay(3000).ConfigureAwait(false);
                        StartOutDevice();
                    }
                    else
                    {
                        // If a pause is already running, this call is dropped, so only one file
                        // follows the wait.
                        if (!isWaiting)
                        {
                            isWaiting = true;
                            // Random.Next excludes the upper bound, so Min 5 and Max 10 give a
                            // pause of 5 to 9 seconds. A Max below Min makes Random.Next throw,
                            // and the catch logs it and ends the cycle.
                            await Task.Delay(new Random().Next(AppSettings.MinChatterPause, AppSettings.MaxChatterPause) * 1000).ConfigureAwait(false);
                            isWaiting = false;
                           
                            OnVoiceEnded(null, new EventArgs());
                        }
                    }

                }
                else
                {
                    OnVoiceEnded(null, new EventArgs());
                }
            }
            catch (Exception ex)
            {
                logger.Error("Problem with starting output device" + ex.ToString());
            }
        }

        /// <summary>
        /// Keep chatter going.
        /// 
        /// After a voice file stops play back OnVoiceEnded is called and we check if we still need chatter playback for the
        /// current display mode.
        /// </summary>
        private async void OnVoiceEnded(object sender, EventArgs e)
        {
            try
            {
                // While other audio is interrupting, the method flags the pause and hands back to
                // StartOutDevice to wait again.
                if (channel.speechMgr.AudioInterruptCount > 0)
                {
                    PauseBetweenFilePlayback = true;
                    StartOutDevice();
                }
                else if (this.channel.ATC != null && (this.channel.ATC._Type != P2AEnums.ATCCtlrType.ASOS && this.channel.ATC._Type != P2AEnums.ATCCtlrType.AWOS && this.channel.ATC._Type != P2AEnums.ATCCtlrType.ATIS) && ComChannelMgr.MonitorComChannelActive || this.channel.type == P2AEnums.ComChannelType.Active)
                {
                    IncrementVoiceFileIndex();
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error ending or pausing chatter " + ex.ToString());
            }
        }

        /// <summary>
        /// Rebuilds the file list and chooses where to resume. The regex matches names ending in
        /// wav or mp3 in any case.
        /// </summary>
        private void CreateChatterDescriptors()
        {
            try
            {
                if (!string.IsNullOrEmpty(ChatterFolderName) && AppSettings.ChatterEnabled)
                {
                    ActiveChatterFileNames.Clear();
                    Regex regx = new Regex(@"wav$|mp3$", RegexOptions.IgnoreCase);

                    var files = Directory.GetFiles(ChatterFolderName).Where(x => regx.IsMatch(x));

                    ActiveChatterFileNames.AddRange(files.ToArray());

                    voiceFileIndex = 0;

                    if (ActiveChatterFileNames.Count > 0)
                    {
                        // The saved value is the last file played in this folder.
                        // IncrementVoiceFileIndex advances before playing, so playback resumes
                        // with the file after it. With files a, b and c and "b" saved, the index
                        // is 1 and c plays first.
                        string lastFilePlayed = (string)AppDataMgr.GetValue("LASTFILEPLAYED-" + ChatterFolderName);
                        if (!string.IsNullOrEmpty(lastFilePlayed))
                        {
                            string lastFilePlayedPath = ChatterFolderName + @"\" + lastFilePlayed;

                            voiceFileIndex = ActiveChatterFileNames.IndexOf(lastFilePlayedPath);

                            // A saved name that is no longer in the list falls back to index 0, so
                            // the second file in the list plays first.
                            if (voiceFileIndex == -1)
                            {
                                voiceFileIndex = 0;
                            }
                        }
                        else
                        {
                            voiceFileIndex = 0;
                        }

                        if (voiceFileIndex >= ActiveChatterFileNames.Count || voiceFileIndex < 0)
                        {
                            voiceFileIndex = 0;
                        }

                        // The cycle starts only when at least one file was found.
                        StartOutDevice();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error creating chatter description list " + ex.ToString());
            }
        }

        


        /// <summary>
        /// Same teardown as StopChatter, but exceptions are caught and logged.
        /// </summary>
        private void StopAudioStreams()
        {
            try
            {
                if (localLoop)
                {
                    StopLocalLoop();
                }
                else if (remoteLoop)
                {
                    StopSimConnecteLoop();
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error stopping audio streams " + ex.ToString());
            }
        }

        private void IncrementVoiceFileIndex()
        {
            try
            {
                // Advances with wrap-around: with 3 files, index 2 → 3 → 0. A single file always
                // gives index 0.
                voiceFileIndex = ++voiceFileIndex;
                if (voiceFileIndex >= ActiveChatterFileNames.Count || voiceFileIndex < 0)
                {
                    voiceFileIndex = 0;
                }


                if (ActiveChatterFileNames.Count > 0 && voiceFileIndex < ActiveChatterFileNames.Count && voiceFileIndex > -1)
                {
                    string folder = Path.GetDirectoryName(ActiveChatterFileNames[voiceFileIndex]);

                    string fileName = Path.GetFileName(ActiveChatterFileNames[voiceFileIndex]);

                    // The name is saved under its directory before playback starts, so a later
                    // restart resumes after this file.
                    AppDataMgr.SetValue("LASTFILEPLAYED-" + folder, fileName, true);

                    BeginChatterPlayback(ActiveChatterFileNames[voiceFileIndex]);
                }
            }
            catch (Exception ex)
            {
                logger.Error("Setting up new chatter file " + ex.ToString());
            }

        }
    }
}
