// Stand-in for System.Speech (Windows only; Mono has none), built by Directory.Build.targets into test
// outputs under Mono with the same name, version and public key. A plain speech host: no microphone, no
// acoustic model and no installed voices, so audio recognition hears nothing and speaking writes no
// sound. The SRGS part is real: documents are read from SRGS XML, changed through their rule
// collections, "compiled" (written back as SRGS XML) and loaded as grammars; EmulateRecognize matches
// typed words against the loaded grammars' root rules (items, one-of, repeats, rule references, the
// GARBAGE special rule) and computes semantics from semantics/1.0 tags of the forms
// out.Key = "text"; out.Key += "text"; out.Key = rules.Rule (a rule with no tag gives the words it matched).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Speech.Recognition.SrgsGrammar;
[assembly: AssemblyVersion("4.0.0.0")]
[assembly: AssemblyDelaySign(true)]

namespace System.Speech.AudioFormat
{
    public enum AudioBitsPerSample { Sixteen = 16 }
    public enum AudioChannel { Mono = 1 }
    public class SpeechAudioFormatInfo
    {
        /// <summary>
        /// All three arguments are dropped and no format is kept. The real class exposes the sample
        /// rate, bits per sample and channel count it was given.
        /// </summary>
        public SpeechAudioFormatInfo(int samplesPerSecond, AudioBitsPerSample bitsPerSample, AudioChannel channel) { }
    }
}

namespace System.Speech.Synthesis
{
    public enum VoiceGender { NotSet, Male, Female, Neutral }
    public class VoiceInfo
    {
        public string Name { get; internal set; }
        public VoiceGender Gender { get; internal set; }
        public CultureInfo Culture { get; internal set; }
        public IDictionary<string, string> AdditionalInfo { get; } = new Dictionary<string, string>();
    }
    public class InstalledVoice { public VoiceInfo VoiceInfo { get; internal set; } }

    /// <summary>No voices are installed: speaking produces no sound and selecting a named voice fails.</summary>
    public sealed class SpeechSynthesizer : IDisposable
    {
        public int Rate { get; set; }
        public int Volume { get; set; } = 100;
        public ReadOnlyCollection<InstalledVoice> GetInstalledVoices() => new List<InstalledVoice>().AsReadOnly();
        public void SelectVoice(string name) => throw new ArgumentException("Cannot set voice. No matching voice is installed or the voice was disabled.", nameof(name));
        public void SelectVoiceByHints(VoiceGender gender) { }
        public void SetOutputToAudioStream(Stream audioDestination, AudioFormat.SpeechAudioFormatInfo formatInfo) { }
        public void SetOutputToWaveStream(Stream audioDestination) { }
        public void Speak(string textToSpeak) { }
        public void Dispose() { }
    }
}

namespace System.Speech.Recognition
{
    public enum AudioState { Stopped, Silence, Speech }
    public enum RecognizeMode { Single, Multiple }

    public class RecognizerInfo { public CultureInfo Culture { get; internal set; } }

    public class RecognizedWordUnit { public string Text { get; internal set; } }

    public class RecognizedAudio { public void WriteToAudioStream(Stream outputStream) { } }

    public class SemanticValue : IEnumerable<KeyValuePair<string, SemanticValue>>
    {
        private readonly Dictionary<string, SemanticValue> children = new Dictionary<string, SemanticValue>();
        internal SemanticValue(object value)
        {
            var d = value as Dictionary<string, object>;
            if (d != null)
                foreach (var kv in d) children[kv.Key] = new SemanticValue(kv.Value);
            else
                Value = value;
        }
        public object Value { get; }
        public int Count => children.Count;
        public SemanticValue this[string key] => children[key];
        public bool ContainsKey(string key) => children.ContainsKey(key);
        public IEnumerator<KeyValuePair<string, SemanticValue>> GetEnumerator() => children.GetEnumerator();
        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class RecognizedPhrase
    {
        public string Text { get; internal set; } = "";
        public float Confidence { get; internal set; }
        public ReadOnlyCollection<RecognizedWordUnit> Words { get; internal set; } = new List<RecognizedWordUnit>().AsReadOnly();
        public SemanticValue Semantics { get; internal set; } = new SemanticValue(null);
    }

    public class RecognitionResult : RecognizedPhrase
    {
        /// <summary>
        /// Alternates holds only the result itself. The real recognizer can list other candidate
        /// phrases, ranked by confidence.
        /// </summary>
        public ReadOnlyCollection<RecognizedPhrase> Alternates => new List<RecognizedPhrase> { this }.AsReadOnly();
        public RecognizedAudio Audio => null;
    }

    public class RecognitionEventArgs : EventArgs
    {
        internal RecognitionEventArgs(RecognitionResult result) { Result = result; }
        public RecognitionResult Result { get; }
    }
    public class SpeechRecognizedEventArgs : RecognitionEventArgs { internal SpeechRecognizedEventArgs(RecognitionResult r) : base(r) { } }
    public class SpeechRecognitionRejectedEventArgs : RecognitionEventArgs { internal SpeechRecognitionRejectedEventArgs(RecognitionResult r) : base(r) { } }
    public class SpeechHypothesizedEventArgs : RecognitionEventArgs { internal SpeechHypothesizedEventArgs(RecognitionResult r) : base(r) { } }
    public class RecognizeCompletedEventArgs : EventArgs { public RecognitionResult Result { get; internal set; } }
    public class EmulateRecognizeCompletedEventArgs : EventArgs { public RecognitionResult Result { get; internal set; } }
    public class LoadGrammarCompletedEventArgs : EventArgs { public Grammar Grammar { get; internal set; } }
    public class AudioSignalProblemOccurredEventArgs : EventArgs { }
    public class AudioStateChangedEventArgs : EventArgs { }
    public class RecognizerUpdateReachedEventArgs : EventArgs { }
    public class SpeechDetectedEventArgs : EventArgs { }

    /// <summary>A grammar read from a file that SrgsGrammarCompiler wrote.</summary>
    public class Grammar
    {
        internal readonly SrgsDocument Document;
        public Grammar(string path)
        {
            using (var reader = XmlReader.Create(path))
                Document = new SrgsDocument(reader);
        }
        public string Name { get; set; } = "";
        public bool Loaded { get; internal set; }
    }

    public class SpeechRecognitionEngine : IDisposable
    {
        private readonly List<Grammar> grammars = new List<Grammar>();
        private bool fromDevice, listening;

        public SpeechRecognitionEngine() : this(InstalledRecognizers()[0]) { }
        public SpeechRecognitionEngine(RecognizerInfo recognizerInfo) { RecognizerInfo = recognizerInfo; }

        /// <summary>One US English recognizer.</summary>
        public static ReadOnlyCollection<RecognizerInfo> InstalledRecognizers() =>
            new List<RecognizerInfo> { new RecognizerInfo { Culture = new CultureInfo("en-US") } }.AsReadOnly();

        public RecognizerInfo RecognizerInfo { get; }
        /// <summary>
        /// AudioState always reads Stopped here. AudioStateChanged, SpeechDetected,
        /// SpeechHypothesized and AudioSignalProblemOccurred are never raised, whereas the real
        /// engine reports these as audio arrives.
        /// </summary>
        public AudioState AudioState => AudioState.Stopped;
        public ReadOnlyCollection<Grammar> Grammars => grammars.ToList().AsReadOnly();
        public TimeSpan EndSilenceTimeout { get; set; }
        public TimeSpan EndSilenceTimeoutAmbiguous { get; set; }
        public TimeSpan InitialSilenceTimeout { get; set; }

        public event EventHandler<AudioSignalProblemOccurredEventArgs> AudioSignalProblemOccurred;
        public event EventHandler<AudioStateChangedEventArgs> AudioStateChanged;
        public event EventHandler<EmulateRecognizeCompletedEventArgs> EmulateRecognizeCompleted;
        public event EventHandler<LoadGrammarCompletedEventArgs> LoadGrammarCompleted;
        public event EventHandler<RecognizeCompletedEventArgs> RecognizeCompleted;
        public event EventHandler<RecognizerUpdateReachedEventArgs> RecognizerUpdateReached;
        public event EventHandler<SpeechDetectedEventArgs> SpeechDetected;
        public event EventHandler<SpeechHypothesizedEventArgs> SpeechHypothesized;
        public event EventHandler<SpeechRecognitionRejectedEventArgs> SpeechRecognitionRejected;
        public event EventHandler<SpeechRecognizedEventArgs> SpeechRecognized;

        /// <summary>
        /// Loading the same grammar twice adds it twice here, so it is tried twice. The real engine
        /// throws InvalidOperationException for a grammar that is already loaded.
        /// </summary>
        public void LoadGrammar(Grammar grammar) { lock (grammars) grammars.Add(grammar); grammar.Loaded = true; }
        public void UnloadGrammar(Grammar grammar) { lock (grammars) grammars.Remove(grammar); grammar.Loaded = false; }
        public void UnloadAllGrammars() { lock (grammars) grammars.Clear(); }

        public void SetInputToDefaultAudioDevice() => fromDevice = true;
        public void SetInputToAudioStream(Stream audioSource, AudioFormat.SpeechAudioFormatInfo audioFormat) => fromDevice = false;
        public void SetInputToNull() => fromDevice = false;

        /// <summary>No speech is ever heard: stream input ends at once, device input when stopped; the result is null.</summary>
        public void RecognizeAsync() => RecognizeAsync(RecognizeMode.Single);
        /// <summary>
        /// This never throws. The real engine throws InvalidOperationException when no grammar is
        /// loaded, when no input has been set, or when a recognition is already running.
        /// </summary>
        public void RecognizeAsync(RecognizeMode mode)
        {
            listening = true;
            if (!fromDevice) Complete();
        }
        public void RecognizeAsyncCancel() => Complete();
        public void RecognizeAsyncStop() => Complete();
        public void RequestRecognizerUpdate() => ThreadPool.QueueUserWorkItem(_ => RecognizerUpdateReached?.Invoke(this, new RecognizerUpdateReachedEventArgs()));

        private void Complete()
        {
            if (!listening) return;
            listening = false;
            ThreadPool.QueueUserWorkItem(_ => RecognizeCompleted?.Invoke(this, new RecognizeCompletedEventArgs()));
        }

        /// <summary>Matches the words against each loaded grammar's root rule; raises SpeechRecognized or SpeechRecognitionRejected.</summary>
        public RecognitionResult EmulateRecognize(string inputText, CompareOptions compareOptions)
        {
            string[] words = Regex.Split(inputText ?? "", @"[\s,.;:!?]+").Where(w => w.Length > 0).ToArray();
            bool ignoreCase = (compareOptions & CompareOptions.IgnoreCase) != 0;
            // Grammars are tried in load order, and the first whose root rule consumes every word
            // wins, always with confidence 1. The real engine scores the candidates from all
            // loaded grammars and reports a computed confidence.
            foreach (var g in Grammars)
            {
                object value;
                if (words.Length > 0 && g.Document.Match(words, ignoreCase, out value))
                {
                    var result = new RecognitionResult
                    {
                        Text = string.Join(" ", words),
                        Confidence = 1f,
                        Words = words.Select(w => new RecognizedWordUnit { Text = w }).ToList().AsReadOnly(),
                        Semantics = new SemanticValue(value),
                    };
                    SpeechRecognized?.Invoke(this, new SpeechRecognizedEventArgs(result));
                    return result;
                }
            }
            SpeechRecognitionRejected?.Invoke(this, new SpeechRecognitionRejectedEventArgs(new RecognitionResult()));
            return null;
        }

        public void Dispose() { }
    }
}

namespace System.Speech.Recognition.SrgsGrammar
{
    public enum SrgsRuleScope { Private, Public }

    public abstract class SrgsElement
    {
        internal abstract XElement ToXml();
        internal static readonly XNamespace Ns = "http://www.w3.org/2001/06/grammar";

        internal static SrgsElement FromXml(XNode node)
        {
            var t = node as XText;
            if (t != null) return string.IsNullOrWhiteSpace(t.Value) ? null : new SrgsText(t.Value);
            var e = node as XElement;
            if (e == null) return null;
            switch (e.Name.LocalName)
            {
                case "item": return new SrgsItem(e);
                case "one-of": return new SrgsOneOf(e.Elements().Select(FromXml).OfType<SrgsItem>().ToArray());
                case "ruleref": return new SrgsRuleRef((string)e.Attribute("uri"), (string)e.Attribute("special"));
                case "tag": return new SrgsTag(e.Value);
                case "token": return new SrgsText(e.Value);
                default: return null;
            }
        }
    }

    internal class SrgsText : SrgsElement
    {
        internal readonly string Text;
        internal SrgsText(string text) { Text = text.Trim(); }
        internal string[] Words => Text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        internal override XElement ToXml() => new XElement(Ns + "token", Text);
    }

    internal class SrgsRuleRef : SrgsElement
    {
        internal readonly string Uri, Special;
        internal SrgsRuleRef(string uri, string special) { Uri = uri; Special = special; }
        internal override XElement ToXml() => new XElement(Ns + "ruleref", Uri != null ? new XAttribute("uri", Uri) : null, Special != null ? new XAttribute("special", Special) : null);
    }

    internal class SrgsTag : SrgsElement
    {
        internal readonly string Script;
        internal SrgsTag(string script) { Script = script; }
        internal override XElement ToXml() => new XElement(Ns + "tag", Script);
    }

    public class SrgsItem : SrgsElement
    {
        internal readonly List<SrgsElement> Elements = new List<SrgsElement>();
        internal int MinRepeat = 1, MaxRepeat = 1;
        public SrgsItem(string text) { Elements.Add(new SrgsText(text)); }
        internal SrgsItem(XElement e)
        {
            Elements.AddRange(e.Nodes().Select(FromXml).Where(x => x != null));
            string repeat = (string)e.Attribute("repeat");
            if (!string.IsNullOrEmpty(repeat))
            {
                var parts = repeat.Split('-');
                MinRepeat = int.Parse(parts[0]);
                MaxRepeat = parts.Length == 1 ? MinRepeat : parts[1] == "" ? int.MaxValue : int.Parse(parts[1]);
            }
        }
        internal override XElement ToXml() => new XElement(Ns + "item",
            MinRepeat != 1 || MaxRepeat != 1 ? new XAttribute("repeat", MinRepeat + "-" + (MaxRepeat == int.MaxValue ? "" : MaxRepeat.ToString())) : null,
            Elements.Select(x => x.ToXml()));
    }

    public class SrgsOneOf : SrgsElement
    {
        public SrgsOneOf() { }
        public SrgsOneOf(params SrgsItem[] items) { foreach (var i in items) Items.Add(i); }
        public Collection<SrgsItem> Items { get; } = new Collection<SrgsItem>();
        public void Add(SrgsItem item) => Items.Add(item);
        internal override XElement ToXml() => new XElement(Ns + "one-of", Items.Select(x => x.ToXml()));
    }

    public class SrgsRule
    {
        internal readonly List<SrgsElement> Elements = new List<SrgsElement>();
        public SrgsRule(string id) { Id = id; }
        public SrgsRule(string id, params SrgsElement[] elements) : this(id) { Elements.AddRange(elements); }
        public string Id { get; }
        public SrgsRuleScope Scope { get; set; }
        public void Add(SrgsElement element) => Elements.Add(element);
    }

    public class SrgsRulesCollection : KeyedCollection<string, SrgsRule>
    {
        protected override string GetKeyForItem(SrgsRule rule) => rule.Id;
        public void Add(params SrgsRule[] rules) { foreach (var r in rules) base.Add(r); }
    }

    public class SrgsDocument
    {
        private readonly XElement root;

        public SrgsDocument(XmlReader srgsGrammar)
        {
            root = XElement.Load(srgsGrammar);
            foreach (var r in root.Elements(SrgsElement.Ns + "rule"))
            {
                var rule = new SrgsRule((string)r.Attribute("id"), r.Nodes().Select(SrgsElement.FromXml).Where(x => x != null).ToArray());
                rule.Scope = (string)r.Attribute("scope") == "public" ? SrgsRuleScope.Public : SrgsRuleScope.Private;
                Rules.Add(rule);
            }
        }

        public SrgsRulesCollection Rules { get; } = new SrgsRulesCollection();
        private string RootRule => (string)root.Attribute("root");

        internal XElement ToXml()
        {
            var x = new XElement(root.Name, root.Attributes());
            foreach (var r in Rules)
                x.Add(new XElement(SrgsElement.Ns + "rule", new XAttribute("id", r.Id),
                    new XAttribute("scope", r.Scope == SrgsRuleScope.Public ? "public" : "private"), r.Elements.Select(e => e.ToXml())));
            return x;
        }

        #region Matching
        // A parse is a trace of rule entries/exits, matched words and tags; the first complete one
        // is evaluated in order.
        private struct Hit
        {
            internal readonly int Pos; internal readonly Trace T;
            internal Hit(int pos, Trace t) { Pos = pos; T = t; }
        }

        private class Trace
        {
            internal readonly Trace Prev; internal readonly char Kind; internal readonly string Text;
            internal Trace(Trace prev, char kind, string text) { Prev = prev; Kind = kind; Text = text; }
        }

        internal bool Match(string[] words, bool ignoreCase, out object value)
        {
            value = null;
            var starts = RootRule != null ? new[] { RootRule.TrimStart('#') } : Rules.Where(r => r.Scope == SrgsRuleScope.Public).Select(r => r.Id).ToArray();
            var cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            foreach (var start in starts)
            {
                if (!Rules.Contains(start)) continue;
                foreach (var h in MatchRule(start, words, 0, null, cmp, 0))
                    if (h.Pos == words.Length) { value = Evaluate(h.T); return true; }
            }
            return false;
        }

        private IEnumerable<Hit> MatchRule(string id, string[] w, int pos, Trace t, StringComparison cmp, int depth)
        {
            if (depth > 50) yield break;
            foreach (var h in MatchSeq(Rules[id].Elements, 0, w, pos, new Trace(t, '<', id), cmp, depth))
                yield return new Hit(h.Pos, new Trace(h.T, '>', id));
        }

        private IEnumerable<Hit> MatchSeq(List<SrgsElement> seq, int i, string[] w, int pos, Trace t, StringComparison cmp, int depth)
        {
            if (i == seq.Count) { yield return new Hit(pos, t); yield break; }
            foreach (var h in MatchOne(seq[i], w, pos, t, cmp, depth))
                foreach (var r in MatchSeq(seq, i + 1, w, h.Pos, h.T, cmp, depth))
                    yield return r;
        }

        private IEnumerable<Hit> MatchOne(SrgsElement e, string[] w, int pos, Trace t, StringComparison cmp, int depth)
        {
            if (e is SrgsText)
            {
                var ws = ((SrgsText)e).Words;
                if (pos + ws.Length > w.Length) yield break;
                for (int k = 0; k < ws.Length; k++)
                    if (!string.Equals(ws[k], w[pos + k], cmp)) yield break;
                for (int k = 0; k < ws.Length; k++) t = new Trace(t, 'w', w[pos + k]);
                yield return new Hit(pos + ws.Length, t);
            }
            else if (e is SrgsTag)
                yield return new Hit(pos, new Trace(t, 't', ((SrgsTag)e).Script));
            else if (e is SrgsOneOf)
            {
                foreach (var item in ((SrgsOneOf)e).Items)
                    foreach (var r in MatchOne(item, w, pos, t, cmp, depth)) yield return r;
            }
            else if (e is SrgsItem)
            {
                foreach (var r in MatchRepeat((SrgsItem)e, 0, w, pos, t, cmp, depth)) yield return r;
            }
            else if (e is SrgsRuleRef)
            {
                var rr = (SrgsRuleRef)e;
                // Only the GARBAGE special rule and local "#id" references match. A special NULL,
                // which SRGS matches without consuming words, yields no hit here, so an item
                // holding it never matches. VOID and external rule URIs also never match.
                if (rr.Special == "GARBAGE")
                    for (int p = pos; p <= w.Length; p++) yield return new Hit(p, t);
                else if (rr.Uri != null && rr.Uri.StartsWith("#") && Rules.Contains(rr.Uri.Substring(1)))
                    foreach (var r in MatchRule(rr.Uri.Substring(1), w, pos, t, cmp, depth + 1)) yield return r;
            }
        }

        private IEnumerable<Hit> MatchRepeat(SrgsItem item, int n, string[] w, int pos, Trace t, StringComparison cmp, int depth)
        {
            if (n < item.MaxRepeat)
                foreach (var h in MatchSeq(item.Elements, 0, w, pos, t, cmp, depth))
                {
                    if (h.Pos > pos)
                        foreach (var r in MatchRepeat(item, n + 1, w, h.Pos, h.T, cmp, depth)) yield return r;
                    else if (n + 1 >= item.MinRepeat)
                        yield return h;
                }
            if (n >= item.MinRepeat) yield return new Hit(pos, t);
        }

        private class Scope
        {
            internal object Out; internal readonly List<string> Words = new List<string>();
            internal readonly Dictionary<string, object> Rules = new Dictionary<string, object>();
        }

        private static object Evaluate(Trace trace)
        {
            var events = new List<Trace>();
            for (var t = trace; t != null; t = t.Prev) events.Insert(0, t);
            var stack = new Stack<Scope>();
            object result = null;
            foreach (var e in events)
            {
                switch (e.Kind)
                {
                    case '<': stack.Push(new Scope()); break;
                    case 'w': foreach (var s in stack) s.Words.Add(e.Text); break;
                    case 't': Execute(stack.Peek(), e.Text); break;
                    case '>':
                        var done = stack.Pop();
                        object v = done.Out ?? string.Join(" ", done.Words);
                        if (stack.Count == 0) result = v;
                        else stack.Peek().Rules[e.Text] = v;
                        break;
                }
            }
            return result;
        }

        private static readonly Regex Statement = new Regex(@"^\s*out\.(\w+)\s*(\+?=)\s*(.+?)\s*$");

        private static void Execute(Scope s, string script)
        {
            foreach (var stmt in script.Split(';'))
            {
                if (string.IsNullOrWhiteSpace(stmt)) continue;
                var m = Statement.Match(stmt);
                // Only out.Key assignments are run. A plain out = value, which SISR allows, is
                // skipped, so a rule whose only tag has that form gives back the words it matched
                // instead.
                if (!m.Success) continue;
                string expr = m.Groups[3].Value;
                object v = expr.StartsWith("\"") || expr.StartsWith("'") ? expr.Substring(1, expr.Length - 2)
                    : expr.StartsWith("rules.") && s.Rules.ContainsKey(expr.Substring(6)) ? s.Rules[expr.Substring(6)]
                    : null;
                bool append = m.Groups[2].Value == "+=";
                var d = s.Out as Dictionary<string, object> ?? new Dictionary<string, object>();
                s.Out = d;
                string key = m.Groups[1].Value;
                d[key] = append && d.ContainsKey(key) ? d[key] + (v == null ? "" : v.ToString()) : v;
            }
        }
        #endregion
    }

    public static class SrgsGrammarCompiler
    {
        /// <summary>Writes the document as SRGS XML, which Grammar(path) reads back.</summary>
        public static void Compile(SrgsDocument srgsGrammar, Stream outputStream)
        {
            using (var w = XmlWriter.Create(outputStream, new XmlWriterSettings { CloseOutput = false }))
                srgsGrammar.ToXml().Save(w);
        }
    }
}
