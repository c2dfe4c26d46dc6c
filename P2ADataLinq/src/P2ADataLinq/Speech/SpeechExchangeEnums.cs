using System;
using System.Linq;
using System.Speech.Synthesis;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System.Speech.Recognition;
using NAudio.Wave.SampleProviders;

namespace P2ADataLinq.Speech
{
    /// <summary>
    /// Type of speech interaction
    /// </summary>
    public enum InteractionType : int
    {
        /// <summary>An ATС controller expects a response from Pilot</summary>
        ATC = 0,
        /// <summary>A Pilot expects a readback from ATC controller</summary>
        Pilot,
    }

    /// <summary>
    /// Notification types for speech exchange events
    /// </summary>
    public enum SpeechExchangeEventType : int
    {
        /// <summary>Pilot speaks</summary>
        PilotSpeaking = 0,
        /// <summary>
        /// Speech recognizer provides acoustic readback for ATC speech
        /// </summary>
        PilotReadback, 
        /// <summary>ATC speaks</summary>
        ATCSpeaking,
        /// <summary>ATC publishes current information</summary>
        PublishInfo,
        /// <summary>ATC publishes a critical information</summary>
        PublishCriticalInfo,
        AtcExchangeStarted,
        PilotExchangeStarted,
        PilotInfoExchangeStarted,
        NextControllerMessage,
        PhraseRejected,
    }

    /// <summary>
    /// A type of a speech exchange
    /// </summary>
    public enum SpeechExchangeType : int
    {
        /// <summary>Default exchange type</summary>
        None = 0,
        /// <summary>Controller change</summary>
        ControllerChange = 1,
        /// <summary>
        /// Initial contact, where guess controller being addressed is a speech recognition hit.
        /// Such a hit is also a default controller.
        /// </summary>
        InitialContact = 2,

        /// <summary>IFR clearance</summary>
        IFRClearance = 3,

        /// <summary>VFR Clearance</summary>
        VFRClearance = 4,

        /// <summary>RequestTaxi</summary>
        TaxiRequest = 5,

        /// <summary>Request of a takeoff</summary>
        TakeoffRequest = 6,

        /// <summary>Request of a departure</summary>
        IFRRelease = 7,

        /// <summary>Request pushback</summary>
        Pushback = 8,

        /// <summary>Request Engine start</summary>
        EngineStart = 9,

        /// <summary>Request to cross a runway</summary>
        ClearToCrossRunway = 10,

        /// <summary>Pilot reports ready for departure</summary>
        ReadyForDeparture = 11,

        /// <summary>ATC clears to takeoff</summary>
        ClearForTakeoff = 12,

        /// <summary>Pilot reports inbound</summary>
        ExpectArrival = 13,

        /// <summary>ATC clears to descend</summary>
        DescentClearance = 14,

        /// <summary>ATC clears for STAR</summary>
        STARClearance = 15,

        /// <summary>ATC clears for approach</summary>
        ApproachClearance = 16,

        /// <summary>Pilot requests clearance to land (usually by announcing in position for approach)</summary>
        LandingClearance = 17,

        /// <summary>AI pilot taxi out</summary>
        AITaxiOut = 18,
    }
    
    /// <summary>Supported voice types</summary>
    public enum VoiceType : int
    {
        /// <summary>SAPI voice</summary>
        SAPI = 0,
        /// <summary>Amazon Polly voice</summary>
        Polly,
        IBM,
    }

    /// <summary>
    /// A controller bound to a radio frequency, carrying its type and the voice used when it
    /// speaks.
    /// </summary>
    public interface IATCController
    {
         /// <summary>
         /// Tuned frequency as a double, so matching against a radio value should tolerate rounding
         /// rather than rely on exact equality.
         /// </summary>
         double Freq {  get; set; }

        /// <summary>
        /// Controller type as a raw enum, kept apart from TypeName, which only has a getter and
        /// cannot be set through this contract.
        /// </summary>
        P2ADataLinq.P2AEnums.ATCCtlrType _Type { get; set; }

         /// <summary>
         /// Read-only display name; implementers decide how it relates to the type.
         /// </summary>
         string TypeName { get;  }

        /// <summary>
        /// Speech synthesis voice for this controller, settable so voices can be reassigned at run
        /// time.
        /// </summary>
        Voice Voice { get; set; }
    }
}
