/*
 * Connects an autopilot panel to a flight simulator over one of two links, chosen by
 * P2ASIM.SIMVersion at every use: X-Plane datarefs when it is "XP", FSUIPC offsets otherwise.
 * Connect sets up the link. For X-Plane it subscribes callbacks that write the bound properties.
 * For FSUIPC it creates offsets in one group that a 500 ms timer polls through ReadSIMAutoPilot,
 * which copies only changed raw values into the same properties. The commands built in the
 * constructor send changes the other way: pad entry, steps, sync to the aircraft's current values
 * and mode toggles all write the simulator, and in most cases the display follows once the
 * simulator reports back. Every Can* predicate returns false until Connect sets IsConnected, and
 * frmAutoPilot supplies the window that OnTop controls.
 */
using WelmeDor.Forms;
using WelmeDor.Panels;
using P2ADataLinq;
using P2ADataLinq.Data;
using P2ADataLinq.SIM.XPConnect;
using FSUIPC;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using P2AEnums = P2ADataLinq.P2AEnums;

namespace WelmeDor.ViewModel
{
    /// <summary>
    /// View model for the autopilot panel. When P2ASIM.SIMVersion is "XP", values come from dataref
    /// callbacks and switches write datarefs. Otherwise values come from FSUIPC offsets polled
    /// every 500 ms, and switches write those offsets.
    /// </summary>
    public class AutoPilotVM : VMBase
    {
        #region Properties

        /// <summary>
        /// Window that owns each numeric pad and whose Topmost flag OnTop reads and writes. It is
        /// assigned from outside this class. It must be set before OnTop is given a new value,
        /// because the setter writes its Topmost.
        /// </summary>
        public FrmAutoPilot frmAutoPilot;
        /// <summary>
        /// X-Plane dataref paths used for reads, writes and subscriptions. The OBS path is an
        /// array, and "[0]" or "[1]" is appended to address one element.
        /// </summary>
        private string drAutopilotMode = "sim/cockpit/autopilot/autopilot_mode";
        private string drAutopilotBackcourseOn = "sim/cockpit/autopilot/backcourse_on";
        /// <summary>
        /// A bit word that is read and written whole. The masks in the BackGround Timer region pick
        /// out single modes. NavEngage, AltitudeEngage and VSEngage read it live before they change
        /// one bit.
        /// </summary>
        private string drAutopilotState = "sim/cockpit/autopilot/autopilot_state";
        private string drAutopilotAirspeed = "sim/cockpit/autopilot/airspeed";
        private string drAutopilotAirspeedIsMach = "sim/cockpit2/autopilot/airspeed_is_mach";
        /// <summary>
        /// Target altitude. AltitudeStr and the X-Plane altitude steps read it live. AdjustAltitude
        /// and SyncAltitude write it with no scaling.
        /// </summary>
        private string drAutopilotAltitude = "sim/cockpit/autopilot/altitude";
        private string drAutopilotAltHoldArmed = "sim/cockpit2/autopilot/altitude_hold_armed";
        private string drAutopilotAltHoldStatus = "sim/cockpit2/autopilot/altitude_hold_status";
        /// <summary>
        /// Target vertical speed. VSStr and both VS steps read it live, and AdjustVS and SyncVS
        /// write whole values.
        /// </summary>
        private string drAutopilotVVI = "sim/cockpit2/autopilot/vvi_dial_fpm";
        private string drAutopilotFltDirMode = "sim/cockpit2/autopilot/flight_director_mode";
        private string drAutopilotFMSVNav = "sim/cockpit2/autopilot/fms_vnav";
        private string drAutopilotApproachSource = "sim/cockpit/autopilot/approach_selector";
        /// <summary>
        /// ApprEngage writes 0 or 1 here. Its callback lights APPR for any positive value.
        /// </summary>
        private string drAutopilotApproachStatus = "sim/cockpit2/autopilot/approach_status";
        private string drAutopilotPowerSet = "sim/cockpit2/autopilot/autopilot_electric_master";
        /// <summary>
        /// IASEngage and AutoThrottleArmEngage write -1, 0 or 1 here. Its callback treats only -1
        /// as disarmed.
        /// </summary>
        private string drAutopilotAutoThrottleEnabled = "sim/cockpit2/autopilot/autothrottle_enabled";
        /// <summary>
        /// Heading target in degrees. HeadingStr reads it live, and the heading callback caches it
        /// rounded in AutopilotHeading.
        /// </summary>
        private string drAutopilotHeading = "sim/cockpit2/autopilot/heading_dial_deg_mag_pilot";
        /// <summary>
        /// Array dataref. Element 0 serves GPS and NAV1 and element 1 serves NAV2 and GPS2, which
        /// matches the index checks in onAutopilotNavCourseChanged.
        /// </summary>
        private string drNavOBS_Pilot = "sim/cockpit2/radios/actuators/nav_obs_deg_mag_pilot";
        /// <summary>
        /// Its callback casts the value to AutopilotNavSource. That source picks the OBS element
        /// that CourseStr and the course commands use.
        /// </summary>
        private string drNavOBSSource_Pilot = "sim/cockpit2/radios/actuators/HSI_source_select_pilot";
        /// <summary>
        /// HeadingEngage and WingLevelerEngage write 12 here when the flight director is on.
        /// xpSubscribe also probes it with GetDataRef to decide whether to add its second batch of
        /// subscriptions.
        /// </summary>
        private string drAutopilotHeadingMode = "sim/cockpit2/autopilot/heading_mode";
        private string drAutopilotHdgTrk = "sim/cockpit2/autopilot/trk_fpa";

        internal int AutopilotAirspeed;

        /// <summary>
        /// The lowercase members below are private auto-properties used as backing stores.
        /// Assigning one directly skips change notification, so code outside a setter assigns the
        /// public property instead.
        /// </summary>
        private bool autopilotAvailable { get; set; }

        /// <summary>
        /// Setters here raise PropertyChanged only on an actual change, so repeated polls with the
        /// same value cause no rebinding.
        /// </summary>
        public bool AutopilotAvailable
        {
            get { return autopilotAvailable; }
            set
            {
                if (autopilotAvailable != value)
                {
                    autopilotAvailable = value;
                    RaisePropertyChanged("AutopilotAvailable");
                }
            }
        }


        /// <summary>
        /// Only the FSUIPC poll writes this, as it does AutopilotAvailable and
        /// AutothrottleAirspeedHoldAvailable. On X-Plane all three keep their default of false.
        /// </summary>
        private bool autopilotVSHoldAvailable { get; set; }

        public bool AutopilotVSHoldAvailable
        {
            get { return autopilotVSHoldAvailable; }
            set
            {
                if (autopilotVSHoldAvailable != value)
                {
                    autopilotVSHoldAvailable = value;
                    RaisePropertyChanged("AutopilotVSHoldAvailable");
                }
            }
        }

        private bool autothrottleAirspeedHoldAvailable { get; set; }

        public bool AutothrottleAirspeedHoldAvailable
        {
            get { return autothrottleAirspeedHoldAvailable; }
            set
            {
                if (autothrottleAirspeedHoldAvailable != value)
                {
                    autothrottleAirspeedHoldAvailable = value;
                    RaisePropertyChanged("AutothrottleAirspeedHoldAvailable");
                }
            }
        }

        /// <summary>
        /// On FSUIPC this comes from the wing-leveler offset. On X-Plane it comes from the TOGA
        /// lateral bit of the state word.
        /// </summary>
        private bool autopilotWingLevelerEngaged { get; set; }

        /// <summary>
        /// Engaged flags also raise their indicator image property, because that getter derives
        /// from the flag.
        /// </summary>
        public bool AutoPilotWingLevelerEngaged  // Engaged
        {
            get { return autopilotWingLevelerEngaged; }
            set
            {
                if (autopilotWingLevelerEngaged != value)
                {
                    autopilotWingLevelerEngaged = value;
                    RaisePropertyChanged("WingLevelerEngagedImage");
                    RaisePropertyChanged("AutoPilotWingLevelerEngaged");
                }
            }
        }

        /// <summary>
        /// Only the FSUIPC poll writes this. No command, image or display string in this class
        /// reads it.
        /// </summary>
        private bool autoPilotRPMHoldrEngaged { get; set; }

        public bool AutoPilotRPMHoldrEngaged  // Engaged
        {
            get { return autoPilotRPMHoldrEngaged; }
            set
            {
                if (autoPilotRPMHoldrEngaged != value)
                {
                    autoPilotRPMHoldrEngaged = value;
                    RaisePropertyChanged("AutoPilotRPMHoldrEngaged");
                }
            }
        }

        /// <summary>
        /// Only the FSUIPC poll writes this, from the back-course offset. Nothing here toggles it.
        /// </summary>
        private bool autoPilotBackCourseHoldEngaged { get; set; }

        public bool AutoPilotBackCourseHoldEngaged  // Engaged
        {
            get { return autoPilotBackCourseHoldEngaged; }
            set
            {
                if (autoPilotBackCourseHoldEngaged != value)
                {
                    autoPilotBackCourseHoldEngaged = value;
                    RaisePropertyChanged("AutoPilotBackCourseHoldEngaged");
                }
            }
        }

        /// <summary>
        /// On FSUIPC this comes from its own offset, and on X-Plane from any mode value above zero.
        /// FlightDirectorEngage branches on it, and so do the X-Plane branches of HeadingEngage and
        /// WingLevelerEngage.
        /// </summary>
        private bool autoPilotFltDirectorEngaged { get; set; }

        public bool AutoPilotFltDirectorEngaged  // Engaged
        {
            get { return autoPilotFltDirectorEngaged; }
            set
            {
                if (autoPilotFltDirectorEngaged != value)
                {
                    autoPilotFltDirectorEngaged = value;
                    RaisePropertyChanged("FDImage");
                    RaisePropertyChanged("AutoPilotFltDirectorEngaged");
                }
            }
        }

        /// <summary>
        /// On X-Plane the state callback sets this from the lateral-nav armed bit (256). NavEngage
        /// sets it from the lateral-nav engaged bit (512) just before it toggles. Whichever ran
        /// last decides the indicator.
        /// </summary>
        private bool autopilotNavEngaged { get; set; }

        public bool AutopilotNavEngaged  // Engaged
        {
            get { return autopilotNavEngaged; }
            set
            {
                if (autopilotNavEngaged != value)
                {
                    autopilotNavEngaged = value;
                    RaisePropertyChanged("NavEngagedImage");
                    RaisePropertyChanged("AutopilotNavEngaged");
                }
            }
        }

        /// <summary>
        /// On FSUIPC this comes from the VS-hold offset, and on X-Plane from bit 16 of the state
        /// word.
        /// </summary>
        private bool autopilotVSEngaged { get; set; }

        public bool AutopilotVSEngaged  // Engaged
        {
            get { return autopilotVSEngaged; }
            set
            {
                if (autopilotVSEngaged != value)
                {
                    autopilotVSEngaged = value;
                    RaisePropertyChanged("VSEngagedImage");
                    RaisePropertyChanged("AutopilotVSEngaged");
                }
            }
        }

        /// <summary>
        /// On FSUIPC this comes from the IAS-hold offset, and on X-Plane from bit 64 of the state
        /// word. IASEngage also sets it locally on X-Plane.
        /// </summary>
        private bool autopilotFLCEngaged { get; set; }

        public bool AutopilotFLCEngaged  // Engaged
        {
            get { return autopilotFLCEngaged; }
            set
            {
                if (autopilotFLCEngaged != value)
                {
                    autopilotFLCEngaged = value;
                    RaisePropertyChanged("FLCEngagedImage");
                    RaisePropertyChanged("AutopilotFLCEngaged");
                }
            }
        }

        /// <summary>
        /// On FSUIPC this comes from its own offset. On X-Plane two callbacks write it: the state
        /// callback (bit 32) and the alt-hold-armed callback.
        /// </summary>
        private bool autopilotAltitudeEngaged { get; set; }

        public bool AutopilotAltitudeEngaged  // Engaged
        {
            get { return autopilotAltitudeEngaged; }
            set
            {
                if (autopilotAltitudeEngaged != value)
                {
                    autopilotAltitudeEngaged = value;
                    RaisePropertyChanged("AltitudeEngagedImage");
                    RaisePropertyChanged("AutopilotAltitudeEngaged");
                }
            }
        }

        /// <summary>
        /// On FSUIPC this comes from its own offset. On X-Plane two callbacks write it: the state
        /// callback (bit 2) and the heading-mode callback.
        /// </summary>
        private bool autopilotHeadingEngaged { get; set; }

        public bool AutopilotHeadingEngaged  // Engaged
        {
            get { return autopilotHeadingEngaged; }
            set
            {
                if (autopilotHeadingEngaged != value)
                {
                    autopilotHeadingEngaged = value;
                    RaisePropertyChanged("HdgEngagedImage");
                    RaisePropertyChanged("AutopilotHeadingEngaged");
                }
            }
        }

        /// <summary>
        /// FlightDirectorEngage returns at once while this is true. AutopilotEngage picks which
        /// value to write from it.
        /// </summary>
        private bool autopilotEngaged { get; set; }

        public bool AutopilotEngaged  // Engaged
        {
            get { return autopilotEngaged; }
            set
            {
                if (autopilotEngaged != value)
                {
                    autopilotEngaged = value;
                    RaisePropertyChanged("APImage");
                    RaisePropertyChanged("AutopilotEngaged");
                }
            }
        }

        /// <summary>
        /// Only the FSUIPC poll writes this. It has no image and no command.
        /// </summary>
        private bool autopilotGlideSlopeEngaged { get; set; }

        public bool AutopilotGlideSlopeEngaged  // Engaged
        {
            get { return autopilotGlideSlopeEngaged; }
            set
            {
                if (autopilotGlideSlopeEngaged != value)
                {
                    autopilotGlideSlopeEngaged = value;
                    RaisePropertyChanged("AutopilotGlideSlopeEngaged");
                }
            }
        }

        /// <summary>
        /// On FSUIPC this comes from its own offset. On X-Plane it comes from the approach-status
        /// callback, where any positive value counts.
        /// </summary>
        private bool autopilotApproachEngaged { get; set; }

        public bool AutopilotApproachEngaged  // Engaged
        {
            get { return autopilotApproachEngaged; }
            set
            {
                if (autopilotApproachEngaged != value)
                {
                    autopilotApproachEngaged = value;
                    RaisePropertyChanged("ApprEngagedImage");
                    RaisePropertyChanged("AutopilotApproachEngaged");
                }
            }
        }

        /// <summary>
        /// On FSUIPC this comes from its own offset. On X-Plane two callbacks write it: the state
        /// callback (bit 1) and the autothrottle callback.
        /// </summary>
        private bool autoThrottleArm { get; set; }

        public bool AutoThrottleArm  // Engaged
        {
            get { return autoThrottleArm; }
            set
            {
                if (autoThrottleArm != value)
                {
                    autoThrottleArm = value;
                    RaisePropertyChanged("ATArmEngagedImage");
                    RaisePropertyChanged("AutoThrottleArm");
                }
            }
        }

        /// <summary>
        /// Target altitude in whole units. On FSUIPC it holds the value converted from the scaled
        /// offset and feeds AltitudeStr. On X-Plane the altitude callback fills it, but AltitudeStr
        /// reads the dataref instead.
        /// </summary>
        private uint autopilotAltitude { get; set; }

        public uint AutopilotAltitude
        {
            get { return autopilotAltitude; }
            set
            {
                if (autopilotAltitude != value)
                {
                    autopilotAltitude = value;
                    RaisePropertyChanged("AltitudeStr");
                    RaisePropertyChanged("AutopilotAltitude");
                }
            }
        }

        /// <summary>
        /// Only the FSUIPC poll sets this, from the NAV/GPS switch offset. CourseStr and the course
        /// commands do not read it.
        /// </summary>
        private P2AEnums.AutoPilotSource autopilotSource { get; set; }

        public P2AEnums.AutoPilotSource AutopilotSource
        {
            get { return autopilotSource; }
            set
            {
                if (autopilotSource != value)
                {
                    autopilotSource = value;
                    RaisePropertyChanged("AutopilotSource");
                }
            }
        }

        /// <summary>
        /// Whole degrees. The FSUIPC poll fills it by scaling the offset, and the X-Plane heading
        /// callback by rounding the dataref. AdjustHeadingUp and AdjustHeadingDown step from it on
        /// both paths.
        /// </summary>
        private ushort autopilotHeading { get; set; }

        public ushort AutopilotHeading
        {
            get { return autopilotHeading; }
            set
            {
                if (autopilotHeading != value)
                {
                    autopilotHeading = value;
                    RaisePropertyChanged("HeadingStr");
                    RaisePropertyChanged("AutopilotHeading");
                }
            }
        }

        /// <summary>
        /// Whole units. On FSUIPC it is copied from the offset with no scaling, and on X-Plane it
        /// is truncated from the dataref. AirspeedStr formats it on both paths, and the X-Plane
        /// airspeed steps start from it.
        /// </summary>
        private ushort autopilotIAS { get; set; }

        public ushort AutopilotIAS
        {
            get { return autopilotIAS; }
            set
            {
                if (autopilotIAS != value)
                {
                    autopilotIAS = value;
                    RaisePropertyChanged("AirspeedStr");
                    RaisePropertyChanged("AutopilotIAS");
                }
            }
        }

        /// <summary>
        /// Whole degrees. On X-Plane it tracks element 0 of the OBS array, and the course steps
        /// start from it when the source is GPS or NAV1.
        /// </summary>
        private ushort nav1_OBS { get; set; }

        public ushort Nav1_OBS
        {
            get { return nav1_OBS; }
            set
            {
                if (nav1_OBS != value)
                {
                    nav1_OBS = value;
                    RaisePropertyChanged("CourseStr");
                    RaisePropertyChanged("Nav1_OBS");
                }
            }
        }

        /// <summary>
        /// Only the FSUIPC poll writes this. Nothing in this class reads it apart from its own
        /// notification.
        /// </summary>
        private ushort nav1_Radial { get; set; }

        public ushort Nav1_Radial
        {
            get { return nav1_Radial; }
            set
            {
                if (nav1_Radial != value)
                {
                    nav1_Radial = value;
                    RaisePropertyChanged("Nav1_Radial");
                }
            }
        }

        /// <summary>
        /// On X-Plane this is element 1 of the OBS array, and on FSUIPC the second nav OBS offset.
        /// CourseStr shows it for any source other than GPS or NAV1, or when the active nav channel
        /// is not 1.
        /// </summary>
        private ushort nav2_OBS { get; set; }

        public ushort Nav2_OBS
        {
            get { return nav2_OBS; }
            set
            {
                if (nav2_OBS != value)
                {
                    nav2_OBS = value;
                    RaisePropertyChanged("CourseStr");
                    RaisePropertyChanged("Nav2_OBS");
                }
            }
        }

        /// <summary>
        /// Only the FSUIPC poll writes this, as it does Nav1_Radial.
        /// </summary>
        private ushort nav2_Radial { get; set; }

        public ushort Nav2_Radial
        {
            get { return nav2_Radial; }
            set
            {
                if (nav2_Radial != value)
                {
                    nav2_Radial = value;
                    RaisePropertyChanged("Nav2_Radial");
                }
            }
        }

        /// <summary>
        /// Only the X-Plane nav-source callback writes this. On FSUIPC it keeps its default, and
        /// CourseStr uses the radio stack instead.
        /// </summary>
        private P2AEnums.AutopilotNavSource oBSSource_Pilot { get; set; }

        public P2AEnums.AutopilotNavSource OBSSource_Pilot
        {
            get { return oBSSource_Pilot; }
            set
            {
                if (oBSSource_Pilot != value)
                {
                    oBSSource_Pilot = value;
                    RaisePropertyChanged("CourseStr");
                    RaisePropertyChanged("OBSSource_Pilot");
                }
            }
        }

        /// <summary>
        /// Signed, so descents show as negative numbers. AdjustVS narrows the pad value to this
        /// short type before writing it.
        /// </summary>
        private short autopilotVS { get; set; }

        public short AutopilotVS
        {
            get { return autopilotVS; }
            set
            {
                if (autopilotVS != value)
                {
                    autopilotVS = value;
                    RaisePropertyChanged("VSStr");
                    RaisePropertyChanged("AutopilotVS");
                }
            }
        }

        /// <summary>
        /// Each Str property builds its text on every get. The numeric setters and the callbacks
        /// raise these names so that bindings read them again.
        /// </summary>
        public string HeadingStr
        {
            get
            {
                // SIMVersion is checked on every get, so the text always follows the link that is
                // in use at that moment.
                if (P2ASIM.SIMVersion == "XP")
                {
                    // Reads the dataref live rather than the cached AutopilotHeading. A missing
                    // entry or float.MinValue shows as 000. Otherwise the value is truncated and
                    // padded to three digits, so 5.8 shows as 005.
                    var heading = P2ASIM.xpConnect.GetDataRef(drAutopilotHeading);
                    if (heading == null || heading.Value == float.MinValue)
                    {
                        return "000";
                    }
                    return ((int)heading.Value).ToString("D3");
                }
                else
                {
                    // The FSUIPC branch formats the polled whole-degree value. D3 sets a minimum
                    // of three digits, so 7 shows as 007.
                    return AutopilotHeading.ToString("D3");
                }
            }
        }

        /// <summary>
        /// Shows the course of whichever nav receiver the current source or channel selects, padded
        /// to three digits.
        /// </summary>
        public string CourseStr
        {
            get
            {
                if (P2ASIM.SIMVersion == "XP")
                {
                    // GPS and NAV1 share the first OBS element, so both show Nav1_OBS. Any other
                    // source shows Nav2_OBS.
                    if (OBSSource_Pilot == P2AEnums.AutopilotNavSource.GPS || OBSSource_Pilot == P2AEnums.AutopilotNavSource.NAV1)
                    {
                        return Nav1_OBS.ToString("D3");
                    }
                    else 
                    {
                        return Nav2_OBS.ToString("D3");
                    }
                }
                else
                {
                    // On the FSUIPC path the radio stack's active nav channel picks the course,
                    // not the autopilot source switch.
                    if (P2ASIM.radioStack.ActiveNavChannel == 1)
                    {
                        return Nav1_OBS.ToString("D3");
                    }
                    else
                    {
                        return Nav2_OBS.ToString("D3");
                    }
                }
            }
        }

        public string AirspeedStr
        {
            get
            {
                if (P2ASIM.SIMVersion == "XP")
                {
                    // Both branches read the cached AutopilotIAS. On X-Plane,
                    // onAutopilotAirspeedChanged keeps it current.
                    return AutopilotIAS.ToString("D3");
                }
                else
                {
                    // D3 pads to at least three digits, so 85 shows as 085 and 250 shows as 250.
                    return AutopilotIAS.ToString("D3");
                }
            }
        }

        public string AltitudeStr
        {
            get
            {
                if (P2ASIM.SIMVersion == "XP")
                {
                    // Read live from the dataref. A missing entry or float.MinValue shows as 000;
                    // any other value is shown without padding or rounding.
                    var altitude = P2ASIM.xpConnect.GetDataRef(drAutopilotAltitude);
                    if (altitude == null || altitude.Value == float.MinValue)
                    {
                        return "000";
                    }
                    return altitude.Value.ToString();
                }
                else
                {
                    // Rounds the polled value down to a whole hundred, then adds one hundred.
                    // Example: 9996 becomes 9900 + 100 = 10000, which is the target typed in
                    // AdjustAltitude after its round trip through the offset.
                    double dblAltitude = Math.Truncate((double)AutopilotAltitude / 100) * 100 + 100;
                    return dblAltitude.ToString();
                }
            }
        }

        public string VSStr
        {
            get
            {
                if (P2ASIM.SIMVersion == "XP")
                {
                    // Read live and truncated to a whole number. A missing entry or float.MinValue
                    // shows as 0.
                    var vs = P2ASIM.xpConnect.GetDataRef(drAutopilotVVI);
                    if (vs == null || vs.Value == float.MinValue)
                    {
                        return "0";
                    }
                    return ((int)vs.Value).ToString();
                }
                else
                {
                    // The cached short is shown with its sign and without padding, so -500 shows
                    // as -500.
                    return AutopilotVS.ToString();
                }
            }
        }

        #endregion

        #region BackGround Timer
        /// <summary>
        /// Single-bit masks for the autopilot_state word, each a power of two. "&amp;" tests one
        /// mode, and "^" flips exactly one bit without touching the rest. The switch handlers and
        /// onAutopilotStateChanged share these values, so they must stay as they are.
        /// </summary>
        int AutopilotAutoThrottleEngaged = 1;
        /// <summary>
        /// onAutopilotStateChanged reads this bit for the HDG indicator.
        /// </summary>
        int AutopilotHeadingHoldEngaged = 2;
        int AutopilotRollHoldEngaged = 4;
        int AutopiloteSpeedByPitchEngaged = 8;
        /// <summary>
        /// Read for the VS indicator and toggled by VSEngage.
        /// </summary>
        int AutopilotVSHoldEngaged = 16;
        /// <summary>
        /// The ALT indicator and AltitudeEngage both use this bit, so the panel treats armed
        /// altitude hold as ALT engaged.
        /// </summary>
        int AutopilotAltHoldArmed = 32;
        /// <summary>
        /// The state callback lights the FLC indicator from this bit.
        /// </summary>
        int AutopilotFLChangEngaged = 64;
        int AutopilotPitchHoldEngaged = 128;
        /// <summary>
        /// The state callback lights NAV from this armed bit. NavEngage tests and writes the
        /// engaged bit below instead.
        /// </summary>
        int AutopilotLateralNavArmed = 256;
        int AutopilotLateralNavEngaged = 512;
        int AutopilotGlideslopeArmed = 1024;
        int AutopilotGlidesopeEngaged = 2048;
        int AutopilotVNAVSpeedArmed = 4096;
        int AutopilotVNAVSpeedEngaged = 8192;
        int AutopilotAltHoldEngaged = 16384;
        /// <summary>
        /// Drives the wing-leveler indicator in the state callback.
        /// </summary>
        int AutopilotTOGALateralEngaged = 32768;
        int AutopilotTOGAVerticalEngaged = 65536;
        int AutopilotVNAVPathArmed = 131072;
        int AutopilotVNAVPathEngaged = 262144;

        /// <summary>
        /// Connect creates it and Disconnect stops and disposes it. Each Connect that gets past its
        /// guard assigns a new instance.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Only the FSUIPC path polls here. X-Plane values arrive through the dataref callbacks set
        /// up in xpSubscribe. The returned task is not awaited.
        /// </summary>
        private async void onTimerElapsed(object source, ElapsedEventArgs e)
        {
            // The task from ReadSIMAutoPilot is dropped. The false of a skipped overlapping poll
            // is never seen, and the next tick simply tries again.
            if (P2ASIM.SIMVersion != "XP")
            {
                ReadSIMAutoPilot();
            }
        }
        #endregion

        /// <summary>
        /// Each command pairs an action with a Can* predicate, and every predicate returns
        /// IsConnected, so the commands report unavailable until Connect finishes. Heading and
        /// course each get a left-click command for pad entry and a right-click command that cycles
        /// the step size. Airspeed, altitude and vertical speed have one pad command and fixed
        /// steps.
        /// </summary>
        public AutoPilotVM()
        {
            AdjustHeadingCommandLeftClick = new VMCommand(AdjustHeading, CanAdjustHeading);
            AdjustHeadingCommandRightClick = new VMCommand(AdjustHeadingIncrementChange, CanAdjustHeading);
            AdjustHeadingDownCommand = new VMCommand(AdjustHeadingDown, CanAdjustHeading);
            AdjustHeadingUpCommand = new VMCommand(AdjustHeadingUp, CanAdjustHeading);
            SyncHeadingCommand = new VMCommand(SyncHeading, CanAdjustHeading);
            AdjustCourseCommandLeftClick = new VMCommand(AdjustCourse, CanAdjustCourse);
            AdjustCourseCommandRightClick = new VMCommand(AdjustCourseIncrementChange, CanAdjustCourse);
            AdjustCourseDownCommand = new VMCommand(AdjustCourseDown, CanAdjustCourse);
            AdjustCourseUpCommand = new VMCommand(AdjustCourseUp, CanAdjustCourse);
            SyncCourseCommand = new VMCommand(SyncCourse, CanAdjustCourse);
            AdjustAirspeedCommand = new VMCommand(AdjustAirspeed, CanAdjustAirspeed);
            AdjustAirspeedDownCommand = new VMCommand(AdjustAirspeedDown, CanAdjustAirspeed);
            AdjustAirspeedUpCommand = new VMCommand(AdjustAirspeedUp, CanAdjustAirspeed);
            SyncAirspeedCommand = new VMCommand(SyncAirspeed, CanAdjustAirspeed);
            AdjustAltitudeCommand = new VMCommand(AdjustAltitude, CanAdjustAltitude);
            AdjustAltitudeDownCommand = new VMCommand(AdjustAltitudeDown, CanAdjustAltitude);
            AdjustAltitudeUpCommand = new VMCommand(AdjustAltitudeUp, CanAdjustAltitude);
            SyncAltitudeCommand = new VMCommand(SyncAltitude, CanAdjustAltitude);
            AdjustVSCommand = new VMCommand(AdjustVS, CanAdjustVS);
            AdjustVSDownCommand = new VMCommand(AdjustVSDown, CanAdjustVS);
            AdjustVSUpCommand = new VMCommand(AdjustVSUp, CanAdjustVS);
            SyncVSCommand = new VMCommand(SyncVS, CanAdjustVS);
            AutopilotEngageCommand = new VMCommand(AutopilotEngage, CanAutopilotEngage);
            FlightDirectorEngageCommand = new VMCommand(FlightDirectorEngage, CanFlightDirectorEngage);
            HeadingEngageCommand = new VMCommand(HeadingEngage, CanHeadingEngage);
            WingLevelerEngageCommand = new VMCommand(WingLevelerEngage, CanWingLevelerEngage);
            NavEngageCommand = new VMCommand(NavEngage, CanNavEngage);
            ApprEngageCommand = new VMCommand(ApprEngage, CanApprEngage);
            AltitudeEngageCommand = new VMCommand(AltitudeEngage, CanAltitudeEngage);
            IASEngageCommand = new VMCommand(IASEngage, CanIASEngage);
            VSEngageCommand = new VMCommand(VSEngage, CanVSEngage);
            OnTopEngageCommand = new VMCommand(OnTopEngage, CanOnTopEngage);
            AutoThrottleArmEngageCommand = new VMCommand(AutoThrottleArmEngage, CanAutoThrottleArmEngage);
        }

        #region Numeric Entry Pad
        /// <summary>
        /// Holds the pad from the latest entry. Each Adjust method reads its value only after
        /// ShowDialog returns true, and the next entry replaces it.
        /// </summary>
        FrmNumericEntryPanel frmNumEntryPanel;

        /// <summary>
        /// A new panel is created each time because a closed WPF window cannot be shown again.
        /// Owner and Topmost keep the pad above the autopilot form.
        /// </summary>
        private void CreateNumEntryPanel()
        {
            frmNumEntryPanel = new FrmNumericEntryPanel();
            frmNumEntryPanel.Topmost = true;
            frmNumEntryPanel.Owner = frmAutoPilot;
        }
        #endregion

        #region Adjust Heading

        #region AdhHeading
        /// <summary>
        /// Command properties raise PropertyChanged only when a different instance is assigned. The
        /// constructor assigns each one once.
        /// </summary>
        private VMCommand adjustHeadingCommandRightClick;
        public VMCommand AdjustHeadingCommandRightClick
        {
            get { return adjustHeadingCommandRightClick; }
            set
            {
                if (!object.Equals(adjustHeadingCommandRightClick, value))
                {
                    adjustHeadingCommandRightClick = value;
                    RaisePropertyChanged("AdjustHeadingCommandRightClick");
                }
            }
        }

        private VMCommand adjustHeadingCommandLeftClick;
        public VMCommand AdjustHeadingCommandLeftClick
        {
            get { return adjustHeadingCommandLeftClick; }
            set
            {
                if (!object.Equals(adjustHeadingCommandLeftClick, value))
                {
                    adjustHeadingCommandLeftClick = value;
                    RaisePropertyChanged("AdjustHeadingCommandLeftClick");
                }
            }
        }
        private VMCommand adjustHeadingDownCommand;
        public VMCommand AdjustHeadingDownCommand
        {
            get { return adjustHeadingDownCommand; }
            set
            {
                if (!object.Equals(adjustHeadingDownCommand, value))
                {
                    adjustHeadingDownCommand = value;
                    RaisePropertyChanged("AdjustHeadingDownCommand");
                }
            }
        }
        private VMCommand adjustHeadingUpCommand;
        public VMCommand AdjustHeadingUpCommand
        {
            get { return adjustHeadingUpCommand; }
            set
            {
                if (!object.Equals(adjustHeadingUpCommand, value))
                {
                    adjustHeadingUpCommand = value;
                    RaisePropertyChanged("AdjustHeadingUpCommand");
                }
            }
        }
        private VMCommand syncHeadingCommand;
        public VMCommand SyncHeadingCommand
        {
            get { return syncHeadingCommand; }
            set
            {
                if (!object.Equals(syncHeadingCommand, value))
                {
                    syncHeadingCommand = value;
                    RaisePropertyChanged("SyncHeadingCommand");
                }
            }
        }

        /// <summary>
        /// Step in degrees for AdjustHeadingUp and AdjustHeadingDown, starting at 1.
        /// AdjustHeadingIncrementChange cycles it and raises the name, so a bound label can show
        /// it.
        /// </summary>
        private int headingAdjustIncrement = 1;
        public int HeadingAdjustIncrement
        {
            get { return headingAdjustIncrement; }
            set
            {
                if (headingAdjustIncrement != value)
                {
                    headingAdjustIncrement = value;
                    RaisePropertyChanged("HeadingAdjustIncrement");
                }
            }
        }

        /// <summary>
        /// Opens the numeric pad and writes the typed heading as the new target. The display
        /// updates when the simulator reports the new value.
        /// </summary>
        void AdjustHeading()
        {
            CreateNumEntryPanel();
            // ShowDialog blocks until the pad closes. Only a true result writes a value.
            if ((bool)frmNumEntryPanel.ShowDialog())
            {
                if (P2ASIM.SIMVersion == "XP")
                {
                    // The modulo keeps the entry in 0 to 359: 360 becomes 0 and 725 becomes 5.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotHeading, (float)(frmNumEntryPanel.value % 360));
                }
                else
                {
                    // 182.0444444 is 65536 / 360, the scale that the poll reverses with
                    // 0.00549316. The cast truncates, so 270 writes 49151. The poll reads that as
                    // 269.99 and rounds it back to 270.
                    mAutopilotHeading.Value = (ushort)(frmNumEntryPanel.value * 182.0444444);
                }
            }
        }

        void AdjustHeadingIncrementChange()
        {
            // Right-click cycles the step 1, 5, 10 and back to 1. Any other value restarts at 1.
            if (HeadingAdjustIncrement == 1)
            {
                HeadingAdjustIncrement = 5;
            }
            else if (HeadingAdjustIncrement == 5)
            {
                HeadingAdjustIncrement = 10;
            }
            else
            {
                HeadingAdjustIncrement = 1;
            }
        }

        /// <summary>
        /// Heading commands are available whenever the view model is connected. Whether a given
        /// autopilot mode is available is not checked.
        /// </summary>
        bool CanAdjustHeading()
        {
            return IsConnected;
        }

        void AdjustHeadingDown()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                // Adds 360 before subtracting so the modulo never sees a negative number: heading
                // 3 with step 5 gives 358. The step starts from the cached AutopilotHeading, which
                // onAutopilotHeadingChanged keeps at the rounded dataref value.
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotHeading, (AutopilotHeading + 360 - HeadingAdjustIncrement) % 360);
            }
            else
            {
                // The local value is set before the offset so the display moves at once; the poll
                // overwrites it only when the raw offset changes. Adding 360 keeps the operand
                // non-negative: 3 with a step of 5 gives 358.
                AutopilotHeading = (ushort) ((AutopilotHeading - HeadingAdjustIncrement + 360) % 360);
                mAutopilotHeading.Value = (ushort)Math.Round(AutopilotHeading * 182.0444444);
            }
        }

        /// <summary>
        /// Works like AdjustHeadingDown, but adds the step.
        /// </summary>
        void AdjustHeadingUp()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                // Adding needs no +360: 358 with step 5 gives 363 % 360 = 3. The int result goes
                // to SetDataRefValue as it stands.
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotHeading, (AutopilotHeading + HeadingAdjustIncrement) % 360);

            }
            else
            {
                // The extra 360 does no harm when adding: 358 + 5 + 360 = 723, and 723 % 360 = 3.
                AutopilotHeading = (ushort)((AutopilotHeading + HeadingAdjustIncrement + 360) % 360);
                // This step uses Math.Round while AdjustHeading truncates, but the poll's rounding
                // gets back the same degree either way. Example: 3 × 182.0444444 = 546.13 is
                // written as 546, read back as 2.9993 and rounded to 3.
                mAutopilotHeading.Value = (ushort) Math.Round(AutopilotHeading * 182.0444444);
            }
        }

        /// <summary>
        /// Sets the heading target to the aircraft's current magnetic heading from
        /// DataMgr.userAcft.
        /// </summary>
        void SyncHeading()
        {
            var sim_hdg_trk = DataMgr.userAcft.MagHeading;

            if (P2ASIM.SIMVersion == "XP")
            {
                // On X-Plane the heading goes in as it stands, with no rounding or wrap. The
                // heading callback then caches it rounded to whole degrees.
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotHeading, sim_hdg_trk);

            }
            else
            {
                // Same 65536 / 360 scaling as AdjustHeading. The cast truncates, and the poll
                // rounds the value back to whole degrees.
                mAutopilotHeading.Value = (ushort) (sim_hdg_trk * 182.0444444);
            }
        }       
        #endregion

        #region AdjCourse

        private VMCommand adjustCourseCommandLeftClick;
        public VMCommand AdjustCourseCommandLeftClick
        {
            get { return adjustCourseCommandLeftClick; }
            set
            {
                if (!object.Equals(adjustCourseCommandLeftClick, value))
                {
                    adjustCourseCommandLeftClick = value;
                    RaisePropertyChanged("AdjustCourseCommandLeftClick");
                }
            }
        }
        private VMCommand adjustCourseCommandRightClick;
        public VMCommand AdjustCourseCommandRightClick
        {
            get { return adjustCourseCommandRightClick; }
            set
            {
                if (!object.Equals(adjustCourseCommandRightClick, value))
                {
                    adjustCourseCommandRightClick = value;
                    RaisePropertyChanged("AdjustCourseCommandRightClick");
                }
            }
        }
        private VMCommand adjustCourseDownCommand;
        public VMCommand AdjustCourseDownCommand
        {
            get { return adjustCourseDownCommand; }
            set
            {
                if (!object.Equals(adjustCourseDownCommand, value))
                {
                    adjustCourseDownCommand = value;
                    RaisePropertyChanged("AdjustCourseDownCommand");
                }
            }
        }
        private VMCommand adjustCourseUpCommand;
        public VMCommand AdjustCourseUpCommand
        {
            get { return adjustCourseUpCommand; }
            set
            {
                if (!object.Equals(adjustCourseUpCommand, value))
                {
                    adjustCourseUpCommand = value;
                    RaisePropertyChanged("AdjustCourseUpCommand");
                }
            }
        }
        private VMCommand syncCourseCommand;
        public VMCommand SyncCourseCommand
        {
            get { return syncCourseCommand; }
            set
            {
                if (!object.Equals(syncCourseCommand, value))
                {
                    syncCourseCommand = value;
                    RaisePropertyChanged("SyncCourseCommand");
                }
            }
        }

        /// <summary>
        /// Step in degrees for AdjustCourseUp and AdjustCourseDown, cycled by
        /// AdjustCourseIncrementChange. It is kept apart from the heading step.
        /// </summary>
        private int courseAdjustIncrement = 1;
        public int CourseAdjustIncrement
        {
            get { return courseAdjustIncrement; }
            set
            {
                if (courseAdjustIncrement != value)
                {
                    courseAdjustIncrement = value;
                    RaisePropertyChanged("CourseAdjustIncrement");
                }
            }
        }

        /// <summary>
        /// Opens the numeric pad and writes the typed course to the OBS chosen by the current
        /// source on X-Plane, or by the active nav channel on FSUIPC.
        /// </summary>
        void AdjustCourse()
        {
            CreateNumEntryPanel();
            if ((bool)frmNumEntryPanel.ShowDialog())
            {
                if (P2ASIM.SIMVersion == "XP")
                {
                    // Only the four listed sources write a value; any other OBSSource_Pilot leaves
                    // both courses unchanged. The "[0]" or "[1]" suffix selects the element of the
                    // OBS array dataref.
                    if (OBSSource_Pilot == P2AEnums.AutopilotNavSource.GPS || OBSSource_Pilot == P2AEnums.AutopilotNavSource.NAV1)
                    {
                        P2ASIM.xpConnect.SetDataRefValue(drNavOBS_Pilot + "[0]", (float)(frmNumEntryPanel.value % 360));
                    }
                    else if (OBSSource_Pilot == P2AEnums.AutopilotNavSource.NAV2 || OBSSource_Pilot == P2AEnums.AutopilotNavSource.GPS2)
                    {
                        P2ASIM.xpConnect.SetDataRefValue(drNavOBS_Pilot + "[1]", (float)(frmNumEntryPanel.value % 360));
                    }
                }
                else
                {
                    if (P2ASIM.radioStack.ActiveNavChannel == 1)
                    {
                        // The OBS offsets hold whole degrees, since the poll copies them unscaled,
                        // so only the modulo is applied: 365 becomes 5.
                        mNav1_OBS.Value = (ushort)(frmNumEntryPanel.value % 360);
                    }
                    else
                    {
                        mNav2_OBS.Value = (ushort)(frmNumEntryPanel.value % 360);
                    }
                }
            }
        }

        void AdjustCourseIncrementChange()
        {
            // Same 1, 5, 10 cycle as AdjustHeadingIncrementChange.
            if (CourseAdjustIncrement == 1)
            {
                CourseAdjustIncrement = 5;
            }
            else if (CourseAdjustIncrement == 5)
            {
                CourseAdjustIncrement = 10;
            }
            else
            {
                CourseAdjustIncrement = 1;
            }
        }

        /// <summary>
        /// Course commands are available whenever the view model is connected.
        /// </summary>
        bool CanAdjustCourse()
        {
            return IsConnected;
        }

        void AdjustCourseDown()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                if (OBSSource_Pilot == P2AEnums.AutopilotNavSource.GPS || OBSSource_Pilot == P2AEnums.AutopilotNavSource.NAV1)
                {
                    // Adding 360 before subtracting keeps the result in 0 to 359: course 2 with
                    // step 5 gives 357. Here any source other than GPS or NAV1 goes to the second
                    // element.
                    P2ASIM.xpConnect.SetDataRefValue(drNavOBS_Pilot + "[0]", (Nav1_OBS + 360 - CourseAdjustIncrement) % 360);
                }
                else
                {
                    P2ASIM.xpConnect.SetDataRefValue(drNavOBS_Pilot + "[1]", (Nav2_OBS + 360 - CourseAdjustIncrement) % 360);
                }
            }
            else
            {
                // On FSUIPC the radio stack's active nav channel picks the offset. CourseStr uses
                // the same rule for display.
                if (P2ASIM.radioStack.ActiveNavChannel == 1)
                {
                    // Steps from the offset's Value, not from the cached Nav1_OBS. Adding 360
                    // keeps the operand non-negative, so 2 with step 5 gives 357.
                    mNav1_OBS.Value = (ushort)((mNav1_OBS.Value + 360 - CourseAdjustIncrement) % 360);
                }
                else
                {
                    mNav2_OBS.Value = (ushort)((mNav2_OBS.Value + 360 - CourseAdjustIncrement) % 360);
                }
            }
        }

        void AdjustCourseUp()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                if (OBSSource_Pilot == P2AEnums.AutopilotNavSource.GPS || OBSSource_Pilot == P2AEnums.AutopilotNavSource.NAV1)
                {
                    // 359 with step 1 gives 360 % 360 = 0, so the course wraps from 359 to 0.
                    P2ASIM.xpConnect.SetDataRefValue(drNavOBS_Pilot + "[0]", (Nav1_OBS + CourseAdjustIncrement) % 360);
                }
                else
                {
                    P2ASIM.xpConnect.SetDataRefValue(drNavOBS_Pilot + "[1]", (Nav2_OBS + CourseAdjustIncrement) % 360);
                }

            }
            else
            {
                if (P2ASIM.radioStack.ActiveNavChannel == 1)
                {
                    // Wraps the same way as the X-Plane branch: 355 with step 10 gives 365 % 360 =
                    // 5.
                    mNav1_OBS.Value = (ushort)((mNav1_OBS.Value + CourseAdjustIncrement) % 360);
                }
                else
                {
                    mNav2_OBS.Value = (ushort)((mNav2_OBS.Value + CourseAdjustIncrement) % 360);
                }
            }
        }

        void SyncCourse()
        {
            // The cast truncates the heading, so 123.9 syncs the course to 123.
            var obs = (ushort)DataMgr.userAcft.MagHeading;

            if (P2ASIM.SIMVersion == "XP")
            {
                if (OBSSource_Pilot == P2AEnums.AutopilotNavSource.NAV1 || OBSSource_Pilot == P2AEnums.AutopilotNavSource.GPS)
                {
                    // obs is already in whole degrees, so only the modulo is applied before the
                    // write.
                    P2ASIM.xpConnect.SetDataRefValue(drNavOBS_Pilot + "[0]", (obs % 360));
                }
                else
                {
                    P2ASIM.xpConnect.SetDataRefValue(drNavOBS_Pilot + "[1]", (obs % 360));
                }
            }
            else
            {
                if (P2ASIM.radioStack.ActiveNavChannel == 1)
                {
                    // The truncated heading is written with no scaling, in the whole degrees that
                    // the poll copies back into Nav1_OBS.
                    mNav1_OBS.Value = obs;
                }
                else
                {
                    mNav2_OBS.Value = obs;
                }
            }
        }
        #endregion

        #region AdjustSpeed

        private VMCommand adjustAirspeedCommand;
        public VMCommand AdjustAirspeedCommand
        {
            get { return adjustAirspeedCommand; }
            set
            {
                if (!object.Equals(adjustAirspeedCommand, value))
                {
                    adjustAirspeedCommand = value;
                    RaisePropertyChanged("AdjustAirspeedCommand");
                }
            }
        }

        private VMCommand adjustAirspeedDownCommand;
        public VMCommand AdjustAirspeedDownCommand
        {
            get { return adjustAirspeedDownCommand; }
            set
            {
                if (!object.Equals(adjustAirspeedDownCommand, value))
                {
                    adjustAirspeedDownCommand = value;
                    RaisePropertyChanged("AdjustAirspeedDownCommand");
                }
            }
        }
        private VMCommand adjustAirspeedUpCommand;
        public VMCommand AdjustAirspeedUpCommand
        {
            get { return adjustAirspeedUpCommand; }
            set
            {
                if (!object.Equals(adjustAirspeedUpCommand, value))
                {
                    adjustAirspeedUpCommand = value;
                    RaisePropertyChanged("AdjustAirspeedUpCommand");
                }
            }
        }
        private VMCommand syncAirspeedCommand;
        public VMCommand SyncAirspeedCommand
        {
            get { return syncAirspeedCommand; }
            set
            {
                if (!object.Equals(syncAirspeedCommand, value))
                {
                    syncAirspeedCommand = value;
                    RaisePropertyChanged("SyncAirspeedCommand");
                }
            }
        }

        /// <summary>
        /// Opens the numeric pad and writes the typed airspeed as the new target, with no scaling
        /// on either path.
        /// </summary>
        void AdjustAirspeed()
        {
            CreateNumEntryPanel();
            if ((bool)frmNumEntryPanel.ShowDialog())
            {
                if (P2ASIM.SIMVersion == "XP")
                {
                    // AirspeedStr is raised at once, but it formats the cached AutopilotIAS. That
                    // value changes only when onAutopilotAirspeedChanged reports the new one.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotAirspeed, (float)frmNumEntryPanel.value);
                    RaisePropertyChanged("AirspeedStr");
                }
                else
                {
                    // The cast drops any fraction. The value is written in the same unscaled units
                    // that the poll copies back.
                    mAutopilotIAS.Value = (ushort) frmNumEntryPanel.value;
                }
            }
        }

        /// <summary>
        /// Airspeed commands are available whenever the view model is connected.
        /// </summary>
        bool CanAdjustAirspeed()
        {
            return IsConnected;
        }

        void AdjustAirspeedDown()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                // Steps in tens from the cached AutopilotIAS. The new value shows once the
                // airspeed callback reports it back.
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotAirspeed, AutopilotIAS - 10);
            }
            else
            {
                mAutopilotIAS.Value = (ushort)(mAutopilotIAS.Value - 10);
            }
        }

        void AdjustAirspeedUp()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                // Fixed step of 10 from the cached AutopilotIAS. Unlike the heading and course
                // steps, this step cannot be changed.
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotAirspeed, AutopilotIAS + 10);
            }
            else
            {
                // On FSUIPC the step starts from the offset's Value, not from the cached
                // AutopilotIAS.
                mAutopilotIAS.Value = (ushort)(mAutopilotIAS.Value + 10);
            }
        }

        void SyncAirspeed()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                // IAS is written without rounding. The airspeed callback truncates it when it
                // caches the value.
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotAirspeed, DataMgr.userAcft.IAS);
            }
            else
            {
                // The cast drops any fraction: 142.7 sets 142.
                mAutopilotIAS.Value = (ushort)(DataMgr.userAcft.IAS);
            }
        }
        #endregion

        #region Adjust Altitude
        private VMCommand adjustAltitudeCommand;
        public VMCommand AdjustAltitudeCommand
        {
            get { return adjustAltitudeCommand; }
            set
            {
                if (!object.Equals(adjustAltitudeCommand, value))
                {
                    adjustAltitudeCommand = value;
                    RaisePropertyChanged("AdjustAltitudeCommand");
                }
            }
        }

        private VMCommand adjustAltitudeDownCommand;
        public VMCommand AdjustAltitudeDownCommand
        {
            get { return adjustAltitudeDownCommand; }
            set
            {
                if (!object.Equals(adjustAltitudeDownCommand, value))
                {
                    adjustAltitudeDownCommand = value;
                    RaisePropertyChanged("AdjustAltitudeDownCommand");
                }
            }
        }
        private VMCommand adjustAltitudeUpCommand;
        public VMCommand AdjustAltitudeUpCommand
        {
            get { return adjustAltitudeUpCommand; }
            set
            {
                if (!object.Equals(adjustAltitudeUpCommand, value))
                {
                    adjustAltitudeUpCommand = value;
                    RaisePropertyChanged("AdjustAltitudeUpCommand");
                }
            }
        }
        private VMCommand syncAltitudeCommand;
        public VMCommand SyncAltitudeCommand
        {
            get { return syncAltitudeCommand; }
            set
            {
                if (!object.Equals(syncAltitudeCommand, value))
                {
                    syncAltitudeCommand = value;
                    RaisePropertyChanged("SyncAltitudeCommand");
                }
            }
        }

        /// <summary>
        /// Opens the numeric pad and sets the target altitude, reading short entries as hundreds.
        /// </summary>
        void AdjustAltitude()
        {
            CreateNumEntryPanel();
            if ((bool)frmNumEntryPanel.ShowDialog())
            {
                var value = (int)frmNumEntryPanel.value;
                // Entries up to 500, including zero and negatives, are taken as hundreds: 350
                // becomes 35000, while 501 stays 501.
                if (value <= 500)
                {
                    value *= 100;
                }
                if (P2ASIM.SIMVersion == "XP")
                {
                    // X-Plane takes the whole value with no scaling.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotAltitude, value);
                }
                else
                {
                    // 19975.37 equals 65536 × 0.3048, the inverse of the conversion in
                    // ReadSIMAutoPilot. Example: an entry of 10000 writes 199753700. The poll
                    // turns that back into 9996, and AltitudeStr shows 10000.
                    mAutopilotAltitude.Value = (uint) (value * 19975.37);
                }
            }
        }

        bool CanAdjustAltitude()
        {
            return IsConnected;
        }

        void AdjustAltitudeDown()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                var altitude = P2ASIM.xpConnect.GetDataRef(drAutopilotAltitude);
                // Floors the target at zero; the up step has no ceiling. The dataref is read live,
                // so the step starts from the simulator value rather than the cached
                // AutopilotAltitude.
                float newValue = Math.Max(0, altitude.Value - 100);
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotAltitude, newValue);
            }
            else
            {
                // 1997537 is 100 × 19975.37, so each press moves the target by one hundred in the
                // same scaled units that AdjustAltitude writes.
                mAutopilotAltitude.Value = mAutopilotAltitude.Value - 1997537;
            }
        }

        void AdjustAltitudeUp()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                var altitude = P2ASIM.xpConnect.GetDataRef(drAutopilotAltitude);
                // Reads the dataref live as AdjustAltitudeDown does, but has no upper bound.
                float newValue = altitude.Value + 100;
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotAltitude, newValue);
            }
            else
            {
                // Adds one hundred in scaled units. Example: 199753700 + 1997537 = 201751237. The
                // poll divides that to 3078, and 3078 × 3.2808399 = 10098. AltitudeStr then shows
                // 10000 + 100 = 10100.
                mAutopilotAltitude.Value = mAutopilotAltitude.Value + 1997537;
            }
        }

        void SyncAltitude()
        {
            var altitude = DataMgr.userAcft.AltMSL;
            if (P2ASIM.SIMVersion == "XP")
            {
                // On X-Plane, AltMSL is written to the target dataref as it stands.
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotAltitude, altitude);
            }
            else
            {
                // Uses the same 19975.37 scale as AdjustAltitude. Example: AltMSL 5000 writes
                // 99876850. The poll divides that to 1523, and 1523 × 3.2808399 = 4996.
                // AltitudeStr then shows 4900 + 100 = 5000.
                mAutopilotAltitude.Value = (uint)(altitude * 19975.37);
            }
        }
        #endregion

        #region Adjust Vertical Speed
        private VMCommand adjustVSCommand;
        public VMCommand AdjustVSCommand
        {
            get { return adjustVSCommand; }
            set
            {
                if (!object.Equals(adjustVSCommand, value))
                {
                    adjustVSCommand = value;
                    RaisePropertyChanged("AdjustVSCommand");
                }
            }
        }

        private VMCommand adjustVSDownCommand;
        public VMCommand AdjustVSDownCommand
        {
            get { return adjustVSDownCommand; }
            set
            {
                if (!object.Equals(adjustVSDownCommand, value))
                {
                    adjustVSDownCommand = value;
                    RaisePropertyChanged("AdjustVSDownCommand");
                }
            }
        }
        private VMCommand adjustVSUpCommand;
        public VMCommand AdjustVSUpCommand
        {
            get { return adjustVSUpCommand; }
            set
            {
                if (!object.Equals(adjustVSUpCommand, value))
                {
                    adjustVSUpCommand = value;
                    RaisePropertyChanged("AdjustVSUpCommand");
                }
            }
        }
        private VMCommand syncVSCommand;
        public VMCommand SyncVSCommand
        {
            get { return syncVSCommand; }
            set
            {
                if (!object.Equals(syncVSCommand, value))
                {
                    syncVSCommand = value;
                    RaisePropertyChanged("SyncVSCommand");
                }
            }
        }

        /// <summary>
        /// Opens the numeric pad and sets the target vertical speed.
        /// </summary>
        void AdjustVS()
        {
            CreateNumEntryPanel();
            if ((bool)frmNumEntryPanel.ShowDialog())
            {
                // The entry is cut to a short first. Only 1 to 99 counts as hundreds: 15 becomes
                // 1500, while 0, negatives and values from 100 upward pass through unchanged.
                var value = (int)((short)frmNumEntryPanel.value);
                if (value > 0 && value < 100)
                {
                    value *= 100;
                }
                if (P2ASIM.SIMVersion == "XP")
                {
                    // Both paths write the value with no scaling, in whole units.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotVVI, value);
                }
                else
                {
                    mAutopilotVS.Value = (short) value;
                }
            }
        }

        bool CanAdjustVS()
        {
            return IsConnected;
        }

        void AdjustVSDown()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                // Steps by 100 from the live dataref value rather than the cached AutopilotVS.
                var altitude = P2ASIM.xpConnect.GetDataRef(drAutopilotVVI);
                float newValue = altitude.Value - 100;
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotVVI, newValue);
            }
            else
            {
                // On FSUIPC the step starts from the offset's Value. The short cast keeps the
                // value signed, so 0 minus 100 gives -100.
                mAutopilotVS.Value = (short)(mAutopilotVS.Value - 100);
            }
        }

        void AdjustVSUp()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                // Works like AdjustVSDown, but adds 100.
                var altitude = P2ASIM.xpConnect.GetDataRef(drAutopilotVVI);
                float newValue = altitude.Value + 100;
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotVVI, newValue);
            }
            else
            {
                // Fixed step of 100 on both paths.
                mAutopilotVS.Value = (short)(mAutopilotVS.Value + 100);
            }
        }

        void SyncVS()
        {
            // The cast drops any fraction, so -750.6 syncs to -750 on both paths.
            var vs = (short) DataMgr.userAcft.VerticalSpeed;
            if (P2ASIM.SIMVersion == "XP")
            {
                P2ASIM.xpConnect.SetDataRefValue(drAutopilotVVI, vs);
            }
            else
            {
                mAutopilotVS.Value = vs;
            }
        }
        #endregion

        #endregion

        #region Switches

        private VMCommand autopilotEngageCommand;
        public VMCommand AutopilotEngageCommand
        {
            get { return autopilotEngageCommand; }
            set
            {
                if (!object.Equals(autopilotEngageCommand, value))
                {
                    autopilotEngageCommand = value;
                    RaisePropertyChanged("AutopilotEngageCommand");
                }
            }
        }

        /// <summary>
        /// Toggles the autopilot from the cached AutopilotEngaged flag. The indicator follows when
        /// the simulator reports back.
        /// </summary>
        void AutopilotEngage()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                // Turning the autopilot off writes 1, not 0, which onAutopilotModeChanged reads as
                // the flight director still on. Engaging writes 2.
                if (AutopilotEngaged)
                {
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotMode, 1);
                }
                else
                {
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotMode, 2);
                }
            }
            else
            {
                if (AutopilotEngaged)
                {
                    // Writes the opposite of the cached flag. The indicator changes once the poll
                    // reads the offset back.
                    mAutopilotEngaged.Value = 0;
                }
                else
                {
                    mAutopilotEngaged.Value = 1;
                }
            }
        }

        /// <summary>
        /// Every Can* predicate returns IsConnected only, so availability flags such as
        /// AutopilotAvailable do not gate the switches.
        /// </summary>
        bool CanAutopilotEngage()
        {
            return IsConnected;
        }

        /// <summary>
        /// Each get builds a new BitmapImage from an application resource pack URI: green when
        /// engaged, gray otherwise. The engaged setter raises this name so that the binding reads
        /// it again.
        /// </summary>
        public BitmapImage APImage
        {
            get
            {
                if (AutopilotEngaged)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }

        private VMCommand flightDirectorEngageCommand;
        public VMCommand FlightDirectorEngageCommand
        {
            get { return flightDirectorEngageCommand; }
            set
            {
                if (!object.Equals(flightDirectorEngageCommand, value))
                {
                    flightDirectorEngageCommand = value;
                    RaisePropertyChanged("FlightDirectorEngageCommand");
                }
            }
        }

        void FlightDirectorEngage()
        {
            // In the X-Plane mode dataref, the value 2 (autopilot on) also counts as flight
            // director on. Writing 0 or 1 here would drop the autopilot. The switch is therefore
            // ignored while the autopilot is engaged, on both paths.
            if (AutopilotEngaged == true)
            {
                return;
            }
            if (P2ASIM.SIMVersion == "XP")
            {
                if (AutoPilotFltDirectorEngaged)
                {
                    // On X-Plane, mode 0 turns the flight director off and mode 1 turns it on.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotMode, 0);
                }
                else
                {
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotMode, 1);
                }
            }
            else
            {
                if (AutoPilotFltDirectorEngaged)
                {
                    // On FSUIPC the flight director offset is written directly, and the next poll
                    // reads it back.
                    mAutoPilotFltDirectorEngaged.Value = 0;
                }
                else
                {
                    mAutoPilotFltDirectorEngaged.Value = 1;
                }
            }
        }

        bool CanFlightDirectorEngage()
        {
            return IsConnected;
        }

        /// <summary>
        /// Green while AutoPilotFltDirectorEngaged is true. onAutopilotModeChanged also raises this
        /// name on every callback.
        /// </summary>
        public BitmapImage FDImage
        {
            get
            {
                if (AutoPilotFltDirectorEngaged)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }

        private VMCommand headingEngageCommand;
        public VMCommand HeadingEngageCommand
        {
            get { return headingEngageCommand; }
            set
            {
                if (!object.Equals(headingEngageCommand, value))
                {
                    headingEngageCommand = value;
                    RaisePropertyChanged("HeadingEngageCommand");
                }
            }
        }

        void HeadingEngage()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                if (AutoPilotFltDirectorEngaged)
                {
                    // With the flight director on, heading is set through the heading-mode
                    // dataref. Without it, the mode dataref is written instead.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotHeadingMode, 12);
                }
                else
                {
                    // onAutopilotModeChanged reads mode 1 as flight director on and autopilot off.
                    // The X-Plane branch does not check the current heading flag, so each press
                    // writes the same value.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotMode, 1);
                }
            }
            else
            {
                // On the FSUIPC path the toggle follows the cached flag from the last poll. The
                // new state shows after the next poll reads the offset back.
                if (AutopilotHeadingEngaged)
                {
                    mAutopilotHeadingEngaged.Value = 0;
                }
                else
                {
                    mAutopilotHeadingEngaged.Value = 1;
                }
            }
        }

        bool CanHeadingEngage()
        {
            return IsConnected;
        }

        /// <summary>
        /// Green while AutopilotHeadingEngaged is true. On X-Plane that flag follows both the state
        /// word and the heading-mode dataref.
        /// </summary>
        public BitmapImage HdgEngagedImage
        {
            get
            {
                if (AutopilotHeadingEngaged)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }

        private VMCommand wingLevelerEngageCommand;
        public VMCommand WingLevelerEngageCommand
        {
            get { return wingLevelerEngageCommand; }
            set
            {
                if (!object.Equals(wingLevelerEngageCommand, value))
                {
                    wingLevelerEngageCommand = value;
                    RaisePropertyChanged("WingLevelerEngageCommand");
                }
            }
        }

        void WingLevelerEngage()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                if (AutoPilotFltDirectorEngaged)
                {
                    // Same write as HeadingEngage with the flight director on, so both switches
                    // set the heading-mode dataref to the same value.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotHeadingMode, 12);
                }
                else
                {
                    // Without the flight director, the mode dataref is written, as in
                    // HeadingEngage but with a different value.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotMode, 10);
                }
            }
            else
            {
                // On FSUIPC the wing-leveler offset is toggled from the cached flag.
                if (AutoPilotWingLevelerEngaged)
                {
                    mAutoPilotWingLevelerEngaged.Value = 0;
                }
                else
                {
                    mAutoPilotWingLevelerEngaged.Value = 1;
                }
            }
        }

        bool CanWingLevelerEngage()
        {
            return IsConnected;
        }

        /// <summary>
        /// Green while AutoPilotWingLevelerEngaged is true. On X-Plane that flag follows the TOGA
        /// lateral bit.
        /// </summary>
        public BitmapImage WingLevelerEngagedImage
        {
            get
            {
                if (AutoPilotWingLevelerEngaged)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }

        private VMCommand navEngageCommand;
        public VMCommand NavEngageCommand
        {
            get { return navEngageCommand; }
            set
            {
                if (!object.Equals(navEngageCommand, value))
                {
                    navEngageCommand = value;
                    RaisePropertyChanged("NavEngageCommand");
                }
            }
        }

        void NavEngage()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                var autopilotState = P2ASIM.xpConnect.GetDataRef(drAutopilotState);
                // When GetDataRef returns null, nothing is written and the cached flag keeps its
                // value.
                if (autopilotState != null)
                {
                    // The engaged flag is recomputed from the live state word before the branch is
                    // chosen. The other switches use the cached flag instead.
                    AutopilotNavEngaged = (((int)autopilotState.Value & AutopilotLateralNavEngaged) != 0) ? true : false;
                    if (AutopilotNavEngaged)
                    {
                        // XOR clears only the lateral-nav-engaged bit and leaves every other mode
                        // bit as it was read.
                        P2ASIM.xpConnect.SetDataRefValue(drAutopilotState, (int)autopilotState.Value ^ AutopilotLateralNavEngaged);
                    }
                    else
                    {
                        // This branch writes the mask alone, 512, rather than OR-ing it into the
                        // word just read, as AltitudeEngage and VSEngage do.
                        P2ASIM.xpConnect.SetDataRefValue(drAutopilotState, AutopilotLateralNavEngaged);
                    }
                }
            }
            else
            {
                if (AutopilotNavEngaged)
                {
                    // On FSUIPC the nav offset is toggled from the cached flag and read back by
                    // the next poll.
                    mAutopilotNavEngaged.Value = 0;
                }
                else
                {
                    mAutopilotNavEngaged.Value = 1;
                }
            }
        }

        bool CanNavEngage()
        {
            return IsConnected;
        }

        public BitmapImage NavEngagedImage
        {
            get
            {
                if (AutopilotNavEngaged)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }

        private VMCommand apprEngageCommand;
        public VMCommand ApprEngageCommand
        {
            get { return apprEngageCommand; }
            set
            {
                if (!object.Equals(apprEngageCommand, value))
                {
                    apprEngageCommand = value;
                    RaisePropertyChanged("ApprEngageCommand");
                }
            }
        }

        void ApprEngage()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                if (AutopilotApproachEngaged)
                {
                    // Toggles by writing the approach-status dataref.
                    // onAutopilotApproachStatusChanged updates the indicator once the simulator
                    // reports back.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotApproachStatus, 0);
                }
                else
                {
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotApproachStatus, 1);
                }
            }
            else
            {
                if (AutopilotApproachEngaged)
                {
                    mAutopilotApproachEngaged.Value = 0;
                }
                else
                {
                    mAutopilotApproachEngaged.Value = 1;
                }
            }
        }

        bool CanApprEngage()
        {
            return IsConnected;
        }

        public BitmapImage ApprEngagedImage
        {
            get
            {
                if (AutopilotApproachEngaged)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }


        private VMCommand altitudeEngageCommand;
        public VMCommand AltitudeEngageCommand
        {
            get { return altitudeEngageCommand; }
            set
            {
                if (!object.Equals(altitudeEngageCommand, value))
                {
                    altitudeEngageCommand = value;
                    RaisePropertyChanged("AltitudeEngageCommand");
                }
            }
        }

        void AltitudeEngage()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                var autopilotState = P2ASIM.xpConnect.GetDataRef(drAutopilotState);
                // Nothing is written when the state dataref has no entry.
                if (autopilotState != null)
                {
                    if (AutopilotAltitudeEngaged)
                    {
                        // XOR flips the bit, so this clears it only if it is set in the word just
                        // read. The branch itself is chosen from the cached
                        // AutopilotAltitudeEngaged. OR on the other branch sets the bit and keeps
                        // the others.
                        P2ASIM.xpConnect.SetDataRefValue(drAutopilotState, (int)autopilotState.Value ^ AutopilotAltHoldArmed);
                    }
                    else
                    {
                        P2ASIM.xpConnect.SetDataRefValue(drAutopilotState, (int)autopilotState.Value | AutopilotAltHoldArmed);
                    }
                }
            }
            else
            {
                if (AutopilotAltitudeEngaged)
                {
                    // On FSUIPC the altitude-hold offset is written, and the next poll reads it
                    // back.
                    mAutopilotAltitudeEngaged.Value = 0;
                }
                else
                {
                    mAutopilotAltitudeEngaged.Value = 1;
                }
            }
        }

        bool CanAltitudeEngage()
        {
            return IsConnected;
        }

        public BitmapImage AltitudeEngagedImage
        {
            get
            {
                if (AutopilotAltitudeEngaged)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }

        private VMCommand vSEngageCommand;
        public VMCommand VSEngageCommand
        {
            get { return vSEngageCommand; }
            set
            {
                if (!object.Equals(vSEngageCommand, value))
                {
                    vSEngageCommand = value;
                    RaisePropertyChanged("VSEngageCommand");
                }
            }
        }

        void VSEngage()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                var autopilotState = P2ASIM.xpConnect.GetDataRef(drAutopilotState);
                if (autopilotState != null)
                {
                    if (AutopilotVSEngaged)
                    {
                        // Same rule as in AltitudeEngage: XOR clears bit 16 only when the live
                        // word has it set, and the cached flag picks the branch.
                        P2ASIM.xpConnect.SetDataRefValue(drAutopilotState, (int)autopilotState.Value ^ AutopilotVSHoldEngaged);
                    }
                    else
                    {
                        P2ASIM.xpConnect.SetDataRefValue(drAutopilotState, (int)autopilotState.Value | AutopilotVSHoldEngaged);
                    }
                }
            }
            else
            {
                if (AutopilotVSEngaged)
                {
                    // This is the VS-hold offset that the poll maps to AutopilotVSEngaged.
                    mAutopilotVSHold.Value = 0;
                }
                else
                {
                    mAutopilotVSHold.Value = 1;
                }
            }
        }

        bool CanVSEngage()
        {
            return IsConnected;
        }

        public BitmapImage VSEngagedImage
        {
            get
            {
                if (AutopilotVSEngaged)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }

        private VMCommand iASEngageCommand;
        public VMCommand IASEngageCommand
        {
            get { return iASEngageCommand; }
            set
            {
                if (!object.Equals(iASEngageCommand, value))
                {
                    iASEngageCommand = value;
                    RaisePropertyChanged("IASEngageCommand");
                }
            }
        }

        void IASEngage()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                if (AutopilotFLCEngaged)
                {
                    // Writes the autothrottle dataref, not the state word, and sets the FLC flag
                    // locally. The next state callback replaces that flag with bit 64 of the
                    // autopilot_state word.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotAutoThrottleEnabled, -1);
                    AutopilotFLCEngaged = false;
                }
                else
                {
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotAutoThrottleEnabled, 0);
                    AutopilotFLCEngaged = true;
                }
                // Raised here as well as in the FLC setter, so the image refreshes even when the
                // flag already held the new value.
                RaisePropertyChanged("FLCEngagedImage");
            }
            else
            {
                if (AutopilotFLCEngaged)
                {
                    // This is the IAS-hold offset that the poll maps to AutopilotFLCEngaged.
                    mAutopilotIASHold.Value = 0;
                }
                else
                {
                    mAutopilotIASHold.Value = 1;
                }
            }
        }

        bool CanIASEngage()
        {
            return IsConnected;
        }

        public BitmapImage FLCEngagedImage
        {
            get
            {
                if (AutopilotFLCEngaged)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }

        private VMCommand onTopEngageCommand;
        public VMCommand OnTopEngageCommand
        {
            get { return onTopEngageCommand; }
            set
            {
                if (!object.Equals(onTopEngageCommand, value))
                {
                    onTopEngageCommand = value;
                    RaisePropertyChanged("OnTopEngageCommand");
                }
            }
        }

        public bool OnTop
        {
            get
            {
                // OnTop has no backing field and reads the window's Topmost each time, so it
                // always reflects the window. A null form reads as false.
                if (frmAutoPilot == null)
                {
                    return false;
                }
                return frmAutoPilot.Topmost;
            }
            set
            {
                // Compares with the window's current Topmost, so setting the same value raises
                // nothing.
                if (OnTop != value)
                {
                    frmAutoPilot.Topmost = value;
                    RaisePropertyChanged("OnTopEngagedImage");
                    RaisePropertyChanged("OnTop");
                }
            }
        }

        void OnTopEngage()
        {
            // The window changes at once, so the indicator updates without waiting for the
            // simulator.
            OnTop = !OnTop;
        }

        bool CanOnTopEngage()
        {
            // Tied to IsConnected like the simulator switches, even though toggling only changes
            // the window.
            return IsConnected;
        }

        public BitmapImage OnTopEngagedImage
        {
            get
            {
                if (OnTop)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }

        private VMCommand autoThrottleArmEngageCommand;
        public VMCommand AutoThrottleArmEngageCommand
        {
            get { return autoThrottleArmEngageCommand; }
            set
            {
                if (!object.Equals(autoThrottleArmEngageCommand, value))
                {
                    autoThrottleArmEngageCommand = value;
                    RaisePropertyChanged("AutoThrottleArmEngageCommand");
                }
            }
        }

        void AutoThrottleArmEngage()
        {
            if (P2ASIM.SIMVersion == "XP")
            {
                if (AutoThrottleArm)
                {
                    // -1 turns the autothrottle off, matching the callback, which treats only -1
                    // as disarmed.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotAutoThrottleEnabled, -1);
                }
                else
                {
                    // 1 arms the autothrottle. The callback treats any value above -1 as armed.
                    P2ASIM.xpConnect.SetDataRefValue(drAutopilotAutoThrottleEnabled, 1);
                }
            }
            else
            {
                if (AutoThrottleArm)
                {
                    // On FSUIPC, 0 or 1 is written to the autothrottle-arm offset, and the next
                    // poll reads it back.
                    mAutoThrottleArm.Value = 0;
                }
                else
                {
                    mAutoThrottleArm.Value = 1;
                }
            }
        }

        bool CanAutoThrottleArmEngage()
        {
            return IsConnected;
        }

        public BitmapImage ATArmEngagedImage
        {
            get
            {
                if (AutoThrottleArm)
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Green1.png"));
                }
                else
                {
                    return new BitmapImage(new Uri("pack://application:,,,/Resources/Indicator_Gray1.png"));
                }
            }
        }
        #endregion

        #region Autopilot
        /// <summary>
        /// Last raw value seen from each offset, in the offset's own type, compared on every poll.
        /// </summary>
        private uint OldAutopilotAvailable, OldAutopilotVSHoldAvailable, OldAutothrottleAirspeedHoldAvailable,
            OldAutopilotAltitude,
            OldAutoPilotWingLevelerEngaged,
            OldAutoPilotRPMHoldrEngaged,
            OldAutoPilotBackCourseHoldEngaged,
            OldAutoPilotFltDirectorEngaged,
            OldAutopilotNavEngaged,
            OldAutopilotVSHold,
            OldAutopilotIASHold,
            OldAutopilotAltitudeEngaged,
            OldAutopilotHeadingEngaged,
            OldAutopilotEngaged,
            OldAutopilotNAVGPSSwitch,
            OldAutopilotGlideSlopeEngaged,
            OldAutopilotApproachEngaged,
            OldAutoThrottleArm
            ;
        /// <summary>
        /// Disconnect does not reset the Old values. After a reconnect, the poll pushes only values
        /// that differ from the last ones seen.
        /// </summary>
        private ushort OldAutopilotHeading, OldAutopilotIAS, OldNav1_OBS, OldNav1_Radial, OldNav2_OBS, OldNav2_Radial;
        private short OldAutopilotVS;
        /// <summary>
        /// The offsets are null until Connect runs its FSUIPC branch. Only ReadSIMAutoPilot and the
        /// FSUIPC branches of the commands read them.
        /// </summary>
        private Offset<uint> mAutopilotAvailable;
        private Offset<uint> mAutopilotVSHoldAvailable;
        private Offset<uint> mAutothrottleAirspeedHoldAvailable;
        private Offset<uint> mAutopilotAltitude;
        private Offset<uint> mAutoPilotWingLevelerEngaged;
        private Offset<uint> mAutoPilotRPMHoldrEngaged;
        private Offset<uint> mAutoPilotBackCourseHoldEngaged;
        private Offset<uint> mAutoPilotFltDirectorEngaged;
        private Offset<uint> mAutopilotNavEngaged;
        private Offset<uint> mAutopilotVSHold;
        private Offset<uint> mAutopilotIASHold;
        private Offset<uint> mAutopilotAltitudeEngaged;
        private Offset<uint> mAutopilotHeadingEngaged;
        private Offset<uint> mAutopilotEngaged;
        private Offset<uint> mAutopilotNAVGPSSwitch;
        private Offset<uint> mAutopilotGlideSlopeEngaged;
        private Offset<uint> mAutopilotApproachEngaged;
        private Offset<uint> mAutoThrottleArm;
        private Offset<ushort> mAutopilotHeading;
        private Offset<ushort> mAutopilotIAS;
        private Offset<ushort> mNav1_OBS;
        private Offset<ushort> mNav1_Radial;
        private Offset<ushort> mNav2_OBS;
        private Offset<ushort> mNav2_Radial;
        private Offset<short> mAutopilotVS;
        /// <summary>
        /// Private connection flag for this view model. It is separate from P2ASIM.IsConnected,
        /// which Connect also checks, and Disconnect clears it before stopping the timer.
        /// </summary>
        private bool IsConnected { get; set; }
        /// <summary>
        /// Stops ReadSIMAutoPilot calls from overlapping. Both the normal path and the exception
        /// path clear it.
        /// </summary>
        private bool ReadingSIMAutoPilot = false;

        /// <summary>
        /// Takes one snapshot of the autopilot offsets and copies each changed raw value into its
        /// bound property, converting heading and altitude from their scaled forms. Flag offsets
        /// count as on when nonzero. The method is async but has no await, so it runs to completion
        /// on the timer thread that called it.
        /// </summary>
        private async Task<bool> ReadSIMAutoPilot()
        {
            // System.Timers.Timer raises Elapsed on pool threads, so a poll slower than 500 ms can
            // overlap the next tick. This flag makes the overlapping call return false without
            // reading.
            if (ReadingSIMAutoPilot)
            {
                return false;
            }

            try
            {
                ReadingSIMAutoPilot = true;
                // One Process call refreshes every offset declared in the "AutoPilot" group, so
                // all values compared below come from the same exchange.
                FSUIPCConnection.Process("AutoPilot");

                // AutoPilot Engage
                if (OldAutopilotAvailable != mAutopilotAvailable.Value)
                {
                    // The Old* fields keep the last raw value, so conversions and notifications
                    // run only when the simulator value moves. They start at zero, so a raw zero
                    // on the first poll raises nothing, which matches the false and zero defaults
                    // of the properties.
                    OldAutopilotAvailable = mAutopilotAvailable.Value;
                    AutopilotAvailable = OldAutopilotAvailable != 0;
                    RaisePropertyChanged("AutopilotAvailable");
                }
                if (OldAutopilotVSHoldAvailable != mAutopilotVSHoldAvailable.Value)
                {
                    OldAutopilotVSHoldAvailable = mAutopilotVSHoldAvailable.Value;
                    AutopilotVSHoldAvailable = OldAutopilotVSHoldAvailable != 0;
                    RaisePropertyChanged("AutopilotVSHoldAvailable");
                }
                if (OldAutothrottleAirspeedHoldAvailable != mAutothrottleAirspeedHoldAvailable.Value)
                {
                    OldAutothrottleAirspeedHoldAvailable = mAutothrottleAirspeedHoldAvailable.Value;
                    AutothrottleAirspeedHoldAvailable = OldAutothrottleAirspeedHoldAvailable != 0;
                    RaisePropertyChanged("AutothrottleAirspeedHoldAvailable");
                }
                if (OldAutoPilotWingLevelerEngaged != mAutoPilotWingLevelerEngaged.Value)
                {
                    OldAutoPilotWingLevelerEngaged = mAutoPilotWingLevelerEngaged.Value;
                    AutoPilotWingLevelerEngaged = OldAutoPilotWingLevelerEngaged != 0;
                    RaisePropertyChanged("AutoPilotWingLevelerEngaged");
                }
                if (OldAutoPilotRPMHoldrEngaged != mAutoPilotRPMHoldrEngaged.Value)
                {
                    OldAutoPilotRPMHoldrEngaged = mAutoPilotRPMHoldrEngaged.Value;
                    AutoPilotRPMHoldrEngaged = OldAutoPilotRPMHoldrEngaged != 0;
                    RaisePropertyChanged("AutoPilotRPMHoldrEngaged");
                }
                if (OldAutoPilotBackCourseHoldEngaged != mAutoPilotBackCourseHoldEngaged.Value)
                {
                    OldAutoPilotBackCourseHoldEngaged = mAutoPilotBackCourseHoldEngaged.Value;
                    AutoPilotBackCourseHoldEngaged = OldAutoPilotBackCourseHoldEngaged != 0;
                    RaisePropertyChanged("AutoPilotBackCourseHoldEngaged");
                }
                if (OldAutoPilotFltDirectorEngaged != mAutoPilotFltDirectorEngaged.Value)
                {
                    OldAutoPilotFltDirectorEngaged = mAutoPilotFltDirectorEngaged.Value;
                    AutoPilotFltDirectorEngaged = OldAutoPilotFltDirectorEngaged != 0;
                    RaisePropertyChanged("AutoPilotFltDirectorEngaged");
                }
                if (OldAutopilotNavEngaged != mAutopilotNavEngaged.Value)
                {
                    OldAutopilotNavEngaged = mAutopilotNavEngaged.Value;
                    AutopilotNavEngaged = OldAutopilotNavEngaged != 0;
                    RaisePropertyChanged("AutopilotNavEngaged");
                }
                if (OldAutopilotVSHold != mAutopilotVSHold.Value)
                {
                    OldAutopilotVSHold = mAutopilotVSHold.Value;
                    // The VS-hold offset drives AutopilotVSEngaged, whose setter also raises
                    // VSEngagedImage.
                    AutopilotVSEngaged = OldAutopilotVSHold != 0;
                    RaisePropertyChanged("AutopilotVSHold");
                }
                if (OldAutopilotIASHold != mAutopilotIASHold.Value)
                {
                    OldAutopilotIASHold = mAutopilotIASHold.Value;
                    // The IAS-hold offset drives the FLC flag and, through its setter,
                    // FLCEngagedImage.
                    AutopilotFLCEngaged = OldAutopilotIASHold != 0;
                    RaisePropertyChanged("AutopilotIASHold");
                }
                if (OldAutopilotAltitudeEngaged != mAutopilotAltitudeEngaged.Value)
                {
                    OldAutopilotAltitudeEngaged = mAutopilotAltitudeEngaged.Value;
                    AutopilotAltitudeEngaged = OldAutopilotAltitudeEngaged != 0;
                    RaisePropertyChanged("AutopilotAltitudeEngaged");
                }
                if (OldAutopilotHeadingEngaged != mAutopilotHeadingEngaged.Value)
                {
                    OldAutopilotHeadingEngaged = mAutopilotHeadingEngaged.Value;
                    AutopilotHeadingEngaged = OldAutopilotHeadingEngaged != 0;
                    RaisePropertyChanged("AutopilotHeadingEngaged");
                }
                if (OldAutopilotEngaged != mAutopilotEngaged.Value)
                {
                    OldAutopilotEngaged = mAutopilotEngaged.Value;
                    // Its setter raises APImage, so the AP indicator follows this offset.
                    AutopilotEngaged = OldAutopilotEngaged != 0;
                    RaisePropertyChanged("AutopilotEngaged");
                }
                if (OldAutopilotGlideSlopeEngaged != mAutopilotGlideSlopeEngaged.Value)
                {
                    OldAutopilotGlideSlopeEngaged = mAutopilotGlideSlopeEngaged.Value;
                    AutopilotGlideSlopeEngaged = OldAutopilotGlideSlopeEngaged != 0;
                    RaisePropertyChanged("AutopilotGlideSlopeEngaged");
                }
                if (OldAutopilotApproachEngaged != mAutopilotApproachEngaged.Value)
                {
                    OldAutopilotApproachEngaged = mAutopilotApproachEngaged.Value;
                    AutopilotApproachEngaged = OldAutopilotApproachEngaged != 0;
                    RaisePropertyChanged("AutopilotApproachEngaged");
                }
                if (OldAutoThrottleArm != mAutoThrottleArm.Value)
                {
                    OldAutoThrottleArm = mAutoThrottleArm.Value;
                    AutoThrottleArm = OldAutoThrottleArm != 0;
                    RaisePropertyChanged("AutoThrottleArm");
                }

                // AutoPilot Adjustments
                if (OldAutopilotAltitude != mAutopilotAltitude.Value)
                {
                    OldAutopilotAltitude = mAutopilotAltitude.Value;
                    // Both operands are integers, so the division runs first and drops any
                    // fraction below one whole unit. Only then is the result scaled by 3.2808399.
                    // Example: raw 199753700 divides to 3047, times 3.2808399 is 9996.72, stored
                    // as 9996.
                    AutopilotAltitude = (uint)(OldAutopilotAltitude / 65536 * 3.2808399);
                    RaisePropertyChanged("AltitudeStr");
                }
                if (OldAutopilotNAVGPSSwitch != mAutopilotNAVGPSSwitch.Value)
                {
                    OldAutopilotNAVGPSSwitch = mAutopilotNAVGPSSwitch.Value;
                    // The raw switch value is cast straight to the enum, so the enum members must
                    // follow the simulator's numbering.
                    AutopilotSource = (P2AEnums.AutoPilotSource)OldAutopilotNAVGPSSwitch;
                    RaisePropertyChanged("AutopilotSource");
                }
                if (OldAutopilotHeading != mAutopilotHeading.Value)
                {
                    OldAutopilotHeading = mAutopilotHeading.Value;
                    // 0.00549316 is about 360 / 65536. Rounding here absorbs the truncation on
                    // write: 49151 gives 269.99 and becomes 270, and 16384 gives exactly 90.
                    AutopilotHeading = (ushort)Math.Round(OldAutopilotHeading * 0.00549316, 0);
                    RaisePropertyChanged("HeadingStr");
                }
                if (OldAutopilotIAS != mAutopilotIAS.Value)
                {
                    OldAutopilotIAS = mAutopilotIAS.Value;
                    // IAS, VS and the OBS offsets are copied as they come, with no scaling, unlike
                    // heading and altitude.
                    AutopilotIAS = OldAutopilotIAS;
                    RaisePropertyChanged("AutopilotIAS");
                }
                if (OldAutopilotVS != mAutopilotVS.Value)
                {
                    OldAutopilotVS = mAutopilotVS.Value;
                    // Signed copy, so a raw -500 stays -500.
                    AutopilotVS = OldAutopilotVS;
                    RaisePropertyChanged("AutopilotVS");
                }
                if (OldNav1_OBS != mNav1_OBS.Value)
                {
                    OldNav1_OBS = mNav1_OBS.Value;
                    // The setter raises CourseStr. On FSUIPC, CourseStr shows this value when the
                    // active nav channel is 1.
                    Nav1_OBS = OldNav1_OBS;
                    RaisePropertyChanged("CourseStr");
                }
                if (OldNav1_Radial != mNav1_Radial.Value)
                {
                    OldNav1_Radial = mNav1_Radial.Value;
                    Nav1_Radial = OldNav1_Radial;
                    RaisePropertyChanged("Nav1_Radial");
                }
                if (OldNav2_OBS != mNav2_OBS.Value)
                {
                    OldNav2_OBS = mNav2_OBS.Value;
                    Nav2_OBS = OldNav2_OBS;
                    RaisePropertyChanged("CourseStr");

                }
                if (OldNav2_Radial != mNav2_Radial.Value)
                {
                    OldNav2_Radial = mNav2_Radial.Value;
                    Nav2_Radial = OldNav2_Radial;
                    RaisePropertyChanged("Nav2_Radial");

                }
                // Cleared at the end of the try and again in the catch, so a failed exchange does
                // not block later polls.
                ReadingSIMAutoPilot = false;
            }
            catch (Exception)
            {
                // Any exception from Process or the conversions is dropped. The properties keep
                // their last values, and the next tick tries again.
                ReadingSIMAutoPilot = false;
            }
            // Returns true even when an exception was swallowed above. False only marks a skipped
            // overlapping call.
            return true;
        }
        #endregion

        #region XP Methods

        private void onAutopilotModeChanged(DataRefElement dataRef, float value)
        {
            // Mode 2 lights both AP and FD, mode 1 lights FD only, and 0 lights neither.
            AutopilotEngaged = value == 2f ? true : false;
            AutoPilotFltDirectorEngaged = value > 0 ? true : false;
            // The explicit raises refresh AP and FD on every callback, even when the setters saw
            // no change and raised nothing.
            RaisePropertyChanged("AutopilotEngaged");
            RaisePropertyChanged("APImage");
            RaisePropertyChanged("FDImage");
        }

        private void onAutopilotStateChanged(DataRefElement dataRef, float value)
        {
            // Each flag comes from one bit of the state word. Heading comes from bit 2, wing
            // leveler from the TOGA lateral bit, NAV from the lateral-nav armed bit, and altitude
            // from the alt-hold armed bit. AutopilotHeadingEngaged and AutopilotAltitudeEngaged
            // are also written by their own dataref callbacks, so whichever callback runs last
            // sets those indicators.
            AutopilotHeadingEngaged = ((int)value & AutopilotHeadingHoldEngaged) != 0 ? true : false;
            AutoPilotWingLevelerEngaged = ((int)value & AutopilotTOGALateralEngaged) != 0 ? true : false;
            AutopilotNavEngaged = ((int)value & AutopilotLateralNavArmed) != 0 ? true : false;
            AutopilotAltitudeEngaged = ((int)value & AutopilotAltHoldArmed) != 0 ? true : false;
            AutopilotVSEngaged = ((int)value & AutopilotVSHoldEngaged) != 0 ? true : false;
            AutoThrottleArm = ((int)value & AutopilotAutoThrottleEngaged) != 0 ? true : false;
            AutopilotFLCEngaged = ((int)value & AutopilotFLChangEngaged) != 0 ? true : false;
            // The image names are raised on every callback, even for flags whose setters saw no
            // change.
            RaisePropertyChanged("HdgEngagedImage");
            RaisePropertyChanged("WingLevelerEngagedImage");
            RaisePropertyChanged("NavEngagedImage");
            RaisePropertyChanged("AltitudeEngagedImage");
            RaisePropertyChanged("VSEngagedImage");
            RaisePropertyChanged("ATArmEngagedImage");
            RaisePropertyChanged("FLCEngagedImage");
        }

        private void onAutopilotApproachStatusChanged(DataRefElement dataRef, float value)
        {
            // Any positive approach status lights APPR.
            AutopilotApproachEngaged = value > 0 ? true : false;
        }

        private void onAutopilotHeadingModeChanged(DataRefElement dataRef, float value)
        {
            // Any positive heading mode lights HDG. The state-word callback also writes this flag.
            AutopilotHeadingEngaged = value > 0 ? true : false;
        }

        private void onAutopilotHeadingChanged(DataRefElement dataRef, float value)
        {
            // Rounds to the nearest degree, so 89.6 is cached as 90. AdjustHeadingUp and
            // AdjustHeadingDown step from this cached value.
            AutopilotHeading = (ushort)Math.Round(value, 0);
            RaisePropertyChanged("HeadingStr");
        }

        /// <summary>
        /// The cast drops any fraction of the dataref value.
        /// </summary>
        private void onAutopilotAltitudeChanged(DataRefElement dataRef, float value)
        {
            AutopilotAltitude = (uint) value;
            RaisePropertyChanged("AltitudeStr");
        }

        private void onAutopilotAltHoldChanged(DataRefElement dataRef, float value)
        {
            // Any positive armed value lights ALT. The state-word callback also writes this flag.
            AutopilotAltitudeEngaged = value > 0 ? true : false;
        }

        private void onAutopilotVVIChanged(DataRefElement dataRef, float value)
        {
            // The cast drops any fraction: -750.6 is cached as -750.
            AutopilotVS = (short) value;
            RaisePropertyChanged("VSStr");
        }

        private void onAutopilotAutoThrottleEnabledChanged(DataRefElement dataRef, float value)
        {
            // Any value above -1 counts as armed. So the 0 written by IASEngage and the 1 written
            // by AutoThrottleArmEngage both light the A/T indicator. Only -1 turns it off.
            AutoThrottleArm = value > -1 ? true : false;
        }

        private void onAutopilotAirspeedChanged(DataRefElement dataRef, float value)
        {
            // The cast truncates, so 120.7 is cached as 120. AdjustAirspeedUp and
            // AdjustAirspeedDown step from this cached value.
            AutopilotIAS = (ushort)value;
            RaisePropertyChanged("AirspeedStr");
        }

        private void onAutopilotNavSourceChanged(DataRefElement dataRef, float value)
        {
            // The float is cast straight to the enum, so the enum numbering must follow the
            // dataref's values.
            OBSSource_Pilot = (P2AEnums.AutopilotNavSource)value;
        }

        private void onAutopilotNavCourseChanged(DataRefElement dataRef, float value)
        {
            // The array index decides which course is updated. CourseStr is raised either way.
            var id = P2ASIM.xpConnect.ExtractArrayId(dataRef);
            if ( id == 0)
            {
                // Rounded to whole degrees. The X-Plane course steps start from these cached
                // values.
                Nav1_OBS = (ushort)Math.Round(value, 0);
            }
            else if (id == 1)
            {
                Nav2_OBS = (ushort)Math.Round(value, 0);
            }
            RaisePropertyChanged("CourseStr");
        }

        private void xpUnsubscribe()
        {
            // Only the mode and state subscriptions get an Unsubscribe call. The other
            // subscriptions made in xpSubscribe are not removed here.
            P2ASIM.xpConnect.Unsubscribe("drAutopilotMode");
            P2ASIM.xpConnect.Unsubscribe("drAutopilotState");
        }

        private void xpSubscribe()
        {
            // Called first, so each of the two subscriptions that follow comes after an
            // Unsubscribe call.
            xpUnsubscribe();
            // The mode and state words are always subscribed, because most switch indicators on
            // the X-Plane path are driven from these two callbacks.
            P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotMode, Frequency = 1 }, 1, onAutopilotModeChanged);
            P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotState, Frequency = 1 }, 1, onAutopilotStateChanged);

            var ht = P2ASIM.xpConnect.GetDataRef(drAutopilotHeadingMode);
            // The remaining subscriptions are made only when GetDataRef finds nothing for the
            // heading-mode dataref. A later Connect, after that dataref is registered, skips them.
            if (ht == null)
            {
                P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotHeadingMode, Frequency = 1 }, 1, onAutopilotHeadingModeChanged);
                P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotHeading, Frequency = 1 }, 1, onAutopilotHeadingChanged);
                P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotAltitude, Frequency = 1 }, 1, onAutopilotAltitudeChanged);
                P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotAltHoldArmed, Frequency = 1 }, 1, onAutopilotAltHoldChanged);
                P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotVVI, Frequency = 1 }, 1, onAutopilotVVIChanged);
                P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotAutoThrottleEnabled, Frequency = 1 }, 1, onAutopilotAutoThrottleEnabledChanged);
                P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotAirspeed, Frequency = 1 }, 1, onAutopilotAirspeedChanged);
                P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drAutopilotApproachStatus, Frequency = 1 }, 1, onAutopilotApproachStatusChanged);
                P2ASIM.xpConnect.Subscribe(new DataRefElement { DataRef = drNavOBSSource_Pilot, Frequency=1}, 1, onAutopilotNavSourceChanged);
                // Element 0 of the OBS array feeds Nav1_OBS and element 1 feeds Nav2_OBS.
                // onAutopilotNavCourseChanged ignores any other index.
                P2ASIM.xpConnect.SubscribeToArray(drNavOBS_Pilot, 12, 0, 1, onAutopilotNavCourseChanged);

            }
        }
        #endregion

        #region Connect/Disconnect
        public void Connect()
        {
            // Returns without work when already connected or when P2ASIM has no simulator link. A
            // second call therefore neither reopens FSUIPC nor starts a second timer.
            if (IsConnected || !P2ASIM.IsConnected)
            {
                return;
            }
            if (P2ASIM.SIMVersion == "XP")
            {
                xpSubscribe();
                // The X-Plane display strings read datarefs live. Raising them right after
                // subscribing lets the bindings fetch current values without waiting for a
                // callback.
                RaisePropertyChanged("HeadingStr");
                RaisePropertyChanged("VSStr");
                RaisePropertyChanged("CourseStr");
                RaisePropertyChanged("AltitudeStr");
                RaisePropertyChanged("AirspeedStr");
                RaisePropertyChanged("AutopilotEngaged");

            }
            else
            {
                // All offsets join the "AutoPilot" group that ReadSIMAutoPilot processes. An
                // offset placed in another group would not be refreshed by that call.
                mNav1_OBS = new Offset<ushort>("AutoPilot", 0xc4e);
                mNav1_Radial = new Offset<ushort>("AutoPilot", 0xc50);
                mNav2_OBS = new Offset<ushort>("AutoPilot", 0xc5e);
                mNav2_Radial = new Offset<ushort>("AutoPilot", 0xc60);
                // Flag offsets are read as uint and count as on when nonzero. Heading and altitude
                // offsets hold scaled values. IAS, VS and the OBS and radial offsets are used with
                // no scaling.
                mAutopilotAvailable = new Offset<uint>("AutoPilot", 0x764);
                mAutopilotVSHoldAvailable = new Offset<uint>("AutoPilot", 0x768);
                mAutothrottleAirspeedHoldAvailable = new Offset<uint>("AutoPilot", 0x76c);
                mAutopilotHeading = new Offset<ushort>("AutoPilot", 0x7cc);
                mAutopilotVS = new Offset<short>("AutoPilot", 0x7f2);
                mAutopilotAltitude = new Offset<uint>("AutoPilot", 0x7d4);
                mAutopilotIAS = new Offset<ushort>("AutoPilot", 0x7e2);
                mAutoPilotWingLevelerEngaged = new Offset<uint>("AutoPilot", 0x7c0);
                mAutoPilotRPMHoldrEngaged = new Offset<uint>("AutoPilot", 0x7f4);
                mAutoPilotBackCourseHoldEngaged = new Offset<uint>("AutoPilot", 0x804);
                mAutoPilotFltDirectorEngaged = new Offset<uint>("AutoPilot", 0x2EE0);
                mAutopilotNavEngaged = new Offset<uint>("AutoPilot", 0x7c4);
                mAutopilotVSHold = new Offset<uint>("AutoPilot", 0x7ec);
                mAutopilotIASHold = new Offset<uint>("AutoPilot", 0x7dc);
                mAutopilotAltitudeEngaged = new Offset<uint>("AutoPilot", 0x7d0);
                mAutopilotHeadingEngaged = new Offset<uint>("AutoPilot", 0x7c8);
                mAutopilotEngaged = new Offset<uint>("AutoPilot", 0x7bc);
                mAutopilotNAVGPSSwitch = new Offset<uint>("AutoPilot", 0x1324);
                // These three addresses are written in decimal: 2044, 2048 and 2064 are 0x7FC,
                // 0x800 and 0x810.
                mAutopilotGlideSlopeEngaged = new Offset<uint>("AutoPilot", 2044);
                mAutopilotApproachEngaged = new Offset<uint>("AutoPilot", 2048);
                mAutoThrottleArm = new Offset<uint>("AutoPilot", 2064);
                // Opens the FSUIPC link only if it is not already open.
                if(!FSUIPCConnection.IsOpen)
                {
                    FSUIPCConnection.Open();
                }
            }

            // The timer runs on both paths, but onTimerElapsed does nothing for X-Plane. 500 ms
            // sets how quickly simulator changes reach the panel on the FSUIPC path.
            timer = new System.Timers.Timer(500);
            // Each Connect adds the handler to a new timer. Disconnect stops and disposes the
            // previous instance.
            timer.Elapsed += onTimerElapsed;
            timer.Start();
            // IsConnected is set last. Every Can* check reads it, so the commands report
            // unavailable until polling or subscriptions are in place.
            IsConnected = true;
            RaisePropertyChanged("Connected");
        }
        public void Disconnect()
        {
            // Clearing IsConnected makes the commands report unavailable. The next Connect creates
            // new offsets and a new timer.
            IsConnected = false;
            // timer is null if Connect has never passed its guard. Disconnect leaves the X-Plane
            // subscriptions and the FSUIPC connection as they are.
            if (timer != null)
            {
                timer.Stop();
                timer.Dispose();
            }
        }
        #endregion

    }
}
