/*
 * Picks the file path of a greeting audio clip from the simulator's connection state, its flight
 * state, its local hour and a random roll, and turns a clip name into spoken words.
 * SpokenRandomSalutation calls SalutationClip on every call, so each call makes a fresh random
 * pick and updates the shared lastsalutation field. Its regex puts a space wherever a lowercase
 * letter meets an uppercase one and then lowercases the result, so goodMorningCaptain.wav becomes
 * "good morning captain". The roll chooses between a set of clips keyed to the flight state and a
 * set keyed to the local hour. IsUSCanadaAirport is a separate prefix test on an airport code.
 */
using System;

using NLog;
using P2ADataLinq.Utilities;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq.Data
{
    public partial class SpeechGenerator
    {
        #region Public functions
        /// <summary>
        /// Returns the words of a greeting clip ("goodDay.wav" gives "good day"), as the callers put
        /// it in the phrase text, or an empty string when the simulator is not connected.
        /// </summary>
        public static string SpokenRandomSalutation(bool FromPilot) =>
            System.Text.RegularExpressions.Regex.Replace(System.IO.Path.GetFileNameWithoutExtension(SalutationClip(FromPilot)), "(?<=[a-z])(?=[A-Z])", " ").ToLower();

        /// <summary>The path of a greeting clip under Directories.phrasePath, or "" when the simulator is not connected.</summary>
        private static string SalutationClip(bool FromPilot)
        {
            // This check comes before the roll, so an unconnected call leaves lastsalutation
            // unchanged.
            if (P2ASIM.IsConnected == false)
            {
                return "";
            }

            

            // Hours 0 to 24 count as a valid local time. The same range test is used again below
            // to choose between a clip for the time of day and a neutral clip.
            if (P2ASIM.mLocalTimeHr >= 0 && P2ASIM.mLocalTimeHr < 25)
            {
                classLogger.Info("time in sim local time(hrs): " + P2ASIM.mLocalTimeHr);
            } else
            {
                classLogger.Info("time in sim local time(hrs): unset");
            }


            Random random = new Random();

            // Next(1, 4) leaves out its upper bound, so roll is 1, 2 or 3.
            int roll = random.Next(1, 4);

            // A repeat of the previous greeting is only made less likely. One new roll is drawn,
            // and it can land on the same value again. lastsalutation starts at 0, so the first
            // call never draws again.
            if (roll == lastsalutation)
            {
                roll = random.Next(1, 4);
            }

            lastsalutation = roll;
            // Each of the three switches below covers rolls 1 to 4, so this block always returns.
            // The code after it therefore runs only for rolls 2 and 3 when the simulator version
            // is not XP10.
            if (roll == 1 || P2ASIM.SIMVersion == "XP10") //XP is playing our TTS through weird headset, initial pause hurts if it's not a silence + our intonation is different.
            {
                // In this branch a greeting from the pilot is always the captainFirstOfficer clip,
                // with no further roll.
                if (FromPilot == true)
                    return Directories.phrasePath + "Salutations//captainFirstOfficer.wav";

                // A new draw from 1 to 4 picks the clip within the set for the flight state. The
                // earlier roll is no longer used here.
                roll = random.Next(1, 5);

                // The taxi-in and landing-roll states use a set of arrival clips, such as
                // goodArrival and welcome.
                if (DataMgr.userAcft.OnGround && DataMgr.FltStateMgr.State == FlightState.TaxiIn || DataMgr.FltStateMgr.State == FlightState.LandingRoll)
                {
                    switch (roll)
                    {
                        case 1:
                            return Directories.phrasePath + "Salutations//captainFirstOfficer.wav";
                        case 2:
                            return Directories.phrasePath + "Salutations//goodDay.wav";
                        case 3:
                            return Directories.phrasePath + "Salutations//goodArrival.wav";
                        case 4:
                            return Directories.phrasePath + "Salutations//welcome.wav";
                        case 5:
                            return Directories.phrasePath + "Salutations//attention.wav";
                    }

                } else if (DataMgr.userAcft.OnGround && DataMgr.FltStateMgr.State == FlightState.AtDepartureRunway || DataMgr.FltStateMgr.State == FlightState.ClearedForTakeoff)
                {
                    // The departure-runway and cleared-for-takeoff states use a set of departure
                    // clips, such as youveBeCleared.
                    switch (roll)
                    {
                        case 1:
                            return Directories.phrasePath + "Salutations//captainFirstOfficer.wav";
                        case 2:
                            return Directories.phrasePath + "Salutations//youveBeCleared.wav";
                        case 3:
                            return Directories.phrasePath + "Salutations//youveArrived.wav";
                        case 4:
                            return Directories.phrasePath + "Salutations//attentionOnFlight.wav";
                        case 5:
                            return Directories.phrasePath + "Salutations//attention.wav";
                    }

                } else
                { 
                    // Every other flight state lands here. Rolls 1 and 4 both give
                    // captainFirstOfficer, so that clip is twice as likely as any other clip in
                    // this set.
                    switch (roll)
                    {
                        case 1:
                            return Directories.phrasePath + "Salutations//captainFirstOfficer.wav";
                        case 2:
                            return Directories.phrasePath + "Salutations//goodDay.wav";
                        case 3:
                            return Directories.phrasePath + "Salutations//pleaseInformed.wav";
                        case 4:
                           return Directories.phrasePath + "Salutations//captainFirstOfficer.wav";
                        case 5:
                            return Directories.phrasePath + "Salutations//attention.wav";

                    }
                }

            }

            // Reached only when the XP10 branch was not taken. Any roll not handled here falls
            // through to the default clip at the end.
            switch (roll)
            {
                // Morning is hours 5 to 11, afternoon is 12 to 16 and evening is 17 to 20.
                // Everything else, meaning hours 0 to 4 and 21 to 24, is night. For example, hour
                // 14 returns goodAfternoonCaptain, while hour 3 or hour 22 returns
                // goodNightCaptain.
                case 2:
                    if (P2ASIM.mLocalTimeHr >= 0 && P2ASIM.mLocalTimeHr < 25)
                    {
                        if (P2ASIM.LocalTimeHr > 4 && P2ASIM.LocalTimeHr < 12)
                        {
                            return Directories.phrasePath + "Salutations//goodMorningCaptain.wav"; 
                        } else if (P2ASIM.LocalTimeHr >= 12 && P2ASIM.mLocalTimeHr < 17)
                        {
                            return Directories.phrasePath + "Salutations//goodAfternoonCaptain.wav";
                        }  else if (P2ASIM.mLocalTimeHr >= 17 && P2ASIM.mLocalTimeHr < 21)
                        {
                            return Directories.phrasePath + "Salutations//goodEveningCaptain.wav";
                        } else
                        {
                            return Directories.phrasePath + "Salutations//goodNightCaptain.wav";
                        }
                    } else {
                        return Directories.phrasePath + "Salutations//pleaseInformed.wav";
                    }
                // This case uses the same time bands as roll 2 but picks the WithPleasure clips.
                // When the hour is out of range it falls back to captainFirstOfficer, where roll 2
                // uses pleaseInformed.
                case 3:
                    if (P2ASIM.mLocalTimeHr >= 0 && P2ASIM.mLocalTimeHr < 25)
                    {
                        if (P2ASIM.mLocalTimeHr > 4 && P2ASIM.mLocalTimeHr < 12)
                        {
                            return Directories.phrasePath + "Salutations//goodMorningCaptainWithPleasure.wav";
                        }
                        else if (P2ASIM.mLocalTimeHr >= 12 && P2ASIM.mLocalTimeHr < 17)
                        {
                            return Directories.phrasePath + "Salutations//goodAfternoonCaptainWithPleasure.wav";
                        }
                        else if (P2ASIM.mLocalTimeHr >= 17 && P2ASIM.mLocalTimeHr < 21)
                        {
                            return Directories.phrasePath + "Salutations//goodEveningCaptainWithPleasure.wav";
                        }
                        else
                        {
                            return Directories.phrasePath + "Salutations//goodNightCaptainWithPleasure.wav";
                        }
                    }
                    else
                    {
                        return Directories.phrasePath + "Salutations//captainFirstOfficer.wav";
                    }
                // Roll 4 joins morning and afternoon into one band, hours 5 to 16, so hour 14
                // returns goodMorningInternational.
                case 4:
                    if (P2ASIM.mLocalTimeHr >= 0 && P2ASIM.mLocalTimeHr < 25)
                    {
                        if (P2ASIM.mLocalTimeHr > 4 && P2ASIM.mLocalTimeHr < 17)
                        {
                            return Directories.phrasePath + "Salutations//goodMorningInternational.wav";
                        } else if (P2ASIM.mLocalTimeHr >= 17 && P2ASIM.mLocalTimeHr < 21)
                        {
                            return Directories.phrasePath + "Salutations//goodEveningInternational.wav";
                        } else
                        {
                            return Directories.phrasePath + "Salutations//goodNightInternational.wav";
                        }
                    }
                    else
                    {
                        return Directories.phrasePath + "Salutations//pleaseInformed.wav";
                    }
                    
            }
            return Directories.phrasePath + "Salutations//captainFirstOfficer.wav";
        }

        #endregion
        #region Private/internal functions

        /// <summary>
        /// Counts a code as a US or Canadian airport when it starts with K, C or P. The test is
        /// case-sensitive, so a lowercase code returns false. An empty string also returns false,
        /// and a null code throws a NullReferenceException.
        /// </summary>
        public static bool IsUSCanadaAirport(string AptICAO)
        {
            if (AptICAO.StartsWith("K") || AptICAO.StartsWith("C") || AptICAO.StartsWith("P"))
            {
                return true;
            }

            return false;
        }
        #endregion
        #region Storage variables & Properties
        /// <summary>
        /// Holds the roll from the previous call, a value from 1 to 3. Because the field is static,
        /// all callers share it. It starts at 0, so it matches no roll at first. The second draw
        /// made for the flight-state clips does not update it.
        /// </summary>
        private static int lastsalutation;
        #endregion

    }
}
