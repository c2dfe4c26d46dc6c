/*
 * Carries one recognition result as plain settable properties: name, confidence, subject type,
 * value, source rule and phrases, named slot texts, and start and end offsets, with no logic of
 * its own.
 */
using System.Collections.Generic;

namespace P2ADataLinq.Speech.Recognition;
public class RecognizedIntent
{
    public string Name { get; set; }
    public double Confidence { get; set; }
    public SubjectType Type { get; set; }

    public string Value { get; set; }

    public string RuleId { get; set; }
    public string FullPhrase { get; set; }
    public string MatchedPhrase { get; set; }

    // Maps slot name -> raw matched text
    public Dictionary<string, string> Slots { get; set; }

    // Start & End offsets
    public int Start { get; set; }
    public int End { get; set; }
}
