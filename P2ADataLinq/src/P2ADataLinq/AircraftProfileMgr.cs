/*
 * Holds the aircraft profiles in one static list and tracks which one is current. Until Init runs,
 * the list is empty and no profile is current. Init fills the list once from an XML file in the
 * data folder, or in the executable's folder when no data path is set, and adds a Default profile
 * when the file is missing or holds none. SaveProfiles writes the whole list back. Setting the
 * current profile, deleting the current one, or calling RefreshCallSign raises AcftProfileChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    /// <summary>Keeps the aircraft profiles (loaded from and saved to an XML file in the data folder) and the current one.</summary>
    public static class AircraftProfileMgr
    {
        public delegate void AircraftProfileChanged(EventArgs e);

        /// <summary>
        /// Raised on every assignment to CurrentAcftProfile, even of the same profile or of null,
        /// and by RefreshCallSign.
        /// </summary>
        public static event AircraftProfileChanged AcftProfileChanged;

        /// <summary>
        /// Replaced by the argument of Init; FilePath reads it on each use.
        /// </summary>
        private static string fileName = "AircraftProfiles.xml";
        private static AircraftProfile _currentAcftProfile;

        public static List<AircraftProfile> Profiles { get; private set; } = new List<AircraftProfile>();

        public static AircraftProfile CurrentAcftProfile
        {
            get => _currentAcftProfile;
            set
            {
                _currentAcftProfile = value;
                AcftProfileChanged?.Invoke(EventArgs.Empty);
            }
        }

        private static string FilePath => Path.Combine(DataMgr.DataPath ?? Helper.ExecutablePath, fileName);

        /// <summary>
        /// Loads the profiles from the file (one default profile when there is none), once: the start
        /// and the profile panel share the one set the current profile is in.
        /// </summary>
        public static void Init(string profilesFileName)
        {
            // Once any profile exists, later calls return at once, even with another file name; a
            // profile added before Init also makes it skip the file.
            if (Profiles.Count > 0) return;
            fileName = profilesFileName;
            Profiles = new List<AircraftProfile>();
            if (File.Exists(FilePath))
            {
                // Deserialize errors from a malformed file are not caught and leave Init.
                using (var stream = File.OpenRead(FilePath))
                    Profiles = (List<AircraftProfile>)new XmlSerializer(typeof(List<AircraftProfile>)).Deserialize(stream);
            }
            // GA_Single has no case in GetProfile, so Default keeps AircraftProfile's own figures.
            if (Profiles.Count == 0)
                Profiles.Add(GetProfile("Default", AircraftType.GA_Single));
            // A current profile set before Init is kept; otherwise the first one becomes current
            // and the event fires.
            if (CurrentAcftProfile == null)
                CurrentAcftProfile = Profiles.First();
        }

        public static void SaveProfiles()
        {
            // File.Create truncates an existing file, so the list is written whole.
            using (var stream = File.Create(FilePath))
                new XmlSerializer(typeof(List<AircraftProfile>)).Serialize(stream, Profiles);
        }

        public static void AddProfile(AircraftProfile profile) => Profiles.Add(profile);

        public static void DeleteProfile(AircraftProfile profile)
        {
            Profiles.Remove(profile);
            // When the deleted profile was current, the new first profile becomes current, or null
            // once the list is empty, and the event fires.
            if (CurrentAcftProfile == profile)
                CurrentAcftProfile = Profiles.FirstOrDefault();
        }

        public static AircraftProfile GetFirstProfile() => Profiles.FirstOrDefault();

        /// <summary>
        /// Exact, case-sensitive match; with duplicate names the earliest wins, and no match gives
        /// null.
        /// </summary>
        public static AircraftProfile GetProfile(string name) => Profiles.FirstOrDefault(p => p.Name == name);

        /// <summary>A new profile with the usual figures of the aircraft type.</summary>
        public static AircraftProfile GetProfile(string name, AircraftType type)
        {
            var p = new AircraftProfile { Name = name, AcftType = type };
            // A type with no case keeps AircraftProfile's defaults; Helicopter sets no climb or
            // descent rate, vector leg or final distance, so those stay at their defaults too.
            switch (type)
            {
                case AircraftType.GA_Twin:
                case AircraftType.GA_TurboProp:
                    p.ClimbTAS = 130; p.CruiseTAS = 200; p.DescentTAS = 200; p.ApprTAS = 110; p.ClimbRate = 1200; p.DescentRate = 1000; p.CruiseAltitude = 12000; p.MinTakeoffRunwayLength = 3000;
                    break;
                case AircraftType.BizJet:
                case AircraftType.Commuter:
                    p.ClimbTAS = 250; p.CruiseTAS = 420; p.DescentTAS = 300; p.ApprTAS = 130; p.ClimbRate = 2500; p.DescentRate = 2000; p.CruiseAltitude = 35000; p.MinTakeoffRunwayLength = 5000; p.VectorLegDistance = 5; p.ExtFinalDistance = 8;
                    break;
                case AircraftType.Airliner:
                    p.ClimbTAS = 280; p.CruiseTAS = 460; p.DescentTAS = 300; p.ApprTAS = 140; p.ClimbRate = 2000; p.DescentRate = 2000; p.CruiseAltitude = 35000; p.MinTakeoffRunwayLength = 7000; p.VectorLegDistance = 6; p.ExtFinalDistance = 10; p.callSignType = CallSignType.Airline;
                    break;
                case AircraftType.Helicopter:
                    p.ClimbTAS = 70; p.CruiseTAS = 110; p.DescentTAS = 100; p.ApprTAS = 60; p.CruiseAltitude = 2500; p.MinTakeoffRunwayLength = 0;
                    break;
            }
            return p;
        }

        /// <summary>Tells listeners the call sign of the current profile changed.</summary>
        public static void RefreshCallSign()
        {
            // Notifies the profile's own listeners first, then raises the manager event even when
            // there is no current profile.
            CurrentAcftProfile?.NotifyProfileChanged();
            AcftProfileChanged?.Invoke(EventArgs.Empty);
        }
    }
}
