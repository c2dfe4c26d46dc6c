/*
 * Holds the state of one spoken exchange with a controller: the call sign and controller
 * addressed, the opening phrase and the expected reply, separate display copies of both phrases,
 * and flags that track progress. The main constructor fills these fields and sets the creation
 * time and default priority. Other code then reads and changes the state through plain properties.
 * CopilotCanRespond is worked out again from the response text on every read. GetValues renders
 * most of the state as text, with one labelled value per line.
 */
namespace P2ADataLinq.Speech {
    /// <summary>
    /// SpeechExchange is a class that holds the phrases and other information
    /// about a speech exchange between the copilot and an ATC. 
    /// </summary>
    public partial class SpeechExchange {
        private string cCallSign;
        private IATCController cCtlr;
        private SpeechExchangeType cType;
        private string cInitialPhrase;
        private string cDisplayIconName;
        private string cDisplayPhrase;
        private string cDisplayForecolor;
        private string cResponsePhrase;
        private string cDisplayResponsePhrase;
        private bool cInitialPhraseSpoken;
        private bool cInitialPhraseIsATC;
        private bool cResponseRequired;
        private bool cIsExchangeComplete;
        private bool cIsAIExchange;
        private Voice cCtlrVoice;
        private Voice cCopilotVoice;
        private System.DateTime cCreationTime;
        private int cPriority;
        private bool cCanCombine;
        private bool cResponseIsPublishOnly;
        private bool cIsCopilotInitiated;
        /// <summary>
        /// Both lists are created by field initializers, so they start non-null under either
        /// constructor. They can still become null if a caller assigns null through the setters.
        /// </summary>
        private System.Collections.Generic.List<string> cLongHandledTriggersToAdd = new System.Collections.Generic.List<string>();
        private System.Collections.Generic.List<ATCInfo> cATCInfos = new System.Collections.Generic.List<ATCInfo>();

        /// <summary>
        /// Leaves every field at its default: null strings, false flags, Priority 0 and a
        /// CreationTime of DateTime.MinValue. Only the two lists are created.
        /// </summary>
        public SpeechExchange() {
        }

        public SpeechExchange(IATCController Cntlr, SpeechExchangeType type, string CallSign, string InitialPhrase, string RespPhrase, bool copilotCanRespond = true) {
            this.Ctlr = Cntlr;
            // The controller's voice is copied only when a controller is supplied. With a null
            // controller, CtlrVoice stays null.
            if (this.Ctlr != null) {
                this.CtlrVoice = this.Ctlr.Voice;
            }
            this.Type = type;
            this.CallSign = CallSign;
            this.InitialPhrase = InitialPhrase;
            // The display phrases start out as the same strings as the spoken phrases. They can
            // then be replaced for display without changing the text that is spoken.
            this.DisplayPhrase = InitialPhrase;
            this.ResponsePhrase = RespPhrase;
            this.DisplayResponsePhrase = this.ResponsePhrase;
            // DateTime.Now gives local time, not UTC.
            this.CreationTime = System.DateTime.Now;
            // Every exchange built here starts at priority 2 and cannot be combined. Callers
            // change these values afterwards when needed.
            this.Priority = 2;
            this.CanCombine = false;
        }

        public string CallSign { get => this.cCallSign; set => this.cCallSign = value; }
        public IATCController Ctlr { get => this.cCtlr; set => this.cCtlr = value; }
        public SpeechExchangeType Type { get => this.cType; set => this.cType = value; }
        public string InitialPhrase { get => this.cInitialPhrase; set => this.cInitialPhrase = value; }
        public string DisplayIconName { get => this.cDisplayIconName; set => this.cDisplayIconName = value; }
        public string DisplayPhrase { get => this.cDisplayPhrase; set => this.cDisplayPhrase = value; }
        public string DisplayForecolor { get => this.cDisplayForecolor; set => this.cDisplayForecolor = value; }
        public string ResponsePhrase { get => this.cResponsePhrase; set => this.cResponsePhrase = value; }
        public string DisplayResponsePhrase { get => this.cDisplayResponsePhrase; set => this.cDisplayResponsePhrase = value; }
        public bool InitialPhraseSpoken { get => this.cInitialPhraseSpoken; set => this.cInitialPhraseSpoken = value; }
        public bool InitialPhraseIsATC { get => this.cInitialPhraseIsATC; set => this.cInitialPhraseIsATC = value; }
        public bool ResponseRequired { get => this.cResponseRequired; set => this.cResponseRequired = value; }

        /// <summary>
        /// Computed on each read rather than stored, so it follows any later change to
        /// ResponsePhrase. A null or empty response gives false. Otherwise, surrounding whitespace
        /// is trimmed and the text is tested against a fixed prefix. The single-string StartsWith
        /// overload compares using the current culture.
        /// </summary>
        public bool CopilotCanRespond {
            get {
                if (!string.IsNullOrEmpty(this.ResponsePhrase)) {
                    return this.ResponsePhrase.Trim().StartsWith(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9743));
                }
                return false;
            }
        }

        public bool isExchangeComplete { get => this.cIsExchangeComplete; set => this.cIsExchangeComplete = value; }
        public bool isAIExchange { get => this.cIsAIExchange; set => this.cIsAIExchange = value; }
        public Voice CtlrVoice { get => this.cCtlrVoice; set => this.cCtlrVoice = value; }
        public Voice CopilotVoice { get => this.cCopilotVoice; set => this.cCopilotVoice = value; }
        public System.Collections.Generic.List<string> LongHandledTriggersToAdd { get => this.cLongHandledTriggersToAdd; set => this.cLongHandledTriggersToAdd = value; }
        public System.DateTime CreationTime { get => this.cCreationTime; set => this.cCreationTime = value; }
        public int Priority { get => this.cPriority; set => this.cPriority = value; }
        public bool CanCombine { get => this.cCanCombine; set => this.cCanCombine = value; }
        public bool ResponseIsPublishOnly { get => this.cResponseIsPublishOnly; set => this.cResponseIsPublishOnly = value; }
        public bool IsCopilotInitiated { get => this.cIsCopilotInitiated; set => this.cIsCopilotInitiated = value; }
        public System.Collections.Generic.List<ATCInfo> ATCInfos { get => this.cATCInfos; set => this.cATCInfos = value; }

        /// <summary>
        /// Requires Ctlr to be set, because its TypeName and Freq are read directly. The display
        /// phrases, priority, creation time, voices and lists are not included in the output.
        /// </summary>
        public string GetValues() {
            // The builder starts with the call sign and no line break. The controller line that
            // follows is therefore joined onto the same first line as the call sign. A null
            // CallSign gives an empty start.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(this.CallSign);
            sb.AppendLine(this.Ctlr.TypeName + A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(46723) + this.Ctlr.Freq.ToString());
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124811) + this.Type.ToString());
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124844) + this.InitialPhrase);
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124875) + this.ResponsePhrase);
            // Each bool is written with ToString, so it appears as "True" or "False" after its
            // label.
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124908) + this.InitialPhraseIsATC.ToString());
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124949) + this.InitialPhraseSpoken.ToString());
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124992) + this.ResponseRequired.ToString());
            // This value is evaluated at the moment of the call, so it reflects the response
            // phrase as it stands then.
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(125029) + this.CopilotCanRespond.ToString());
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(125068) + this.isExchangeComplete.ToString());
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(125109) + this.isAIExchange.ToString());
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(125138) + this.ResponseIsPublishOnly.ToString());
            sb.AppendLine(A.ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(125185) + this.CanCombine.ToString());
            return sb.ToString();
        }
    }
}
