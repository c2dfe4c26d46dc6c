using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Windows.Forms;
using NAudio.Utils;
using Newtonsoft.Json;

namespace P2ADataLinq.Speech.Recognition.ValueParsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public static class StopWordExtractor
{
    /// <summary>
    /// Filler words come only from the "stopword" named group of each pattern. Matching ignores
    /// case, and tokens shorter than two characters are dropped.
    /// </summary>
    public static string[] ExtractStopWords(IEnumerable<string> patterns)
    {
        var stopWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        foreach (var pattern in patterns)
        {
            var grammar = ExtractGrammarTemplate(pattern, "stopword");
            if (string.IsNullOrEmpty(grammar))
                continue;

            foreach (var token in SplitTokens(grammar))
            {
                stopWords.Add(token);
            }
        }

        // Filter out tokens that are too short
        stopWords.RemoveWhere(w => w.Length < 2);

        return stopWords.Distinct().ToArray();
    }

    private static string ExtractGrammarTemplate(string pattern, string label)
    {
        // Only the first group named this way is used, and only with single-quote syntax.
        var labelIndex = pattern.IndexOf($"(?'{label}'");
        if (labelIndex == -1)
            return null;

        int start = labelIndex + $"(?'{label}'".Length;
        // Starts at 1 for the group just opened. The loop stops at its matching ')' and leaves
        // that bracket out. An unclosed group takes the rest of the pattern.
        int depth = 1;
        var sb = new System.Text.StringBuilder();

        while (start < pattern.Length)
        {
            char c = pattern[start];
            if (c == '(') depth++;
            else if (c == ')')
            {
                depth--;
                if (depth == 0)
                    break;
            }
            sb.Append(c);
            start++;
        }

        return sb.ToString().Trim();
    }

    private static IEnumerable<string> SplitTokens(string grammar)
    {
        // Remove literal phrases like "I tell you," to avoid values being misinterpreted
        var cleaned = Regex.Replace(grammar, @"(I\s+\b\w+\b\s*,\s*)", ""); // Cut off "I tell you,", etc.
        cleaned = Regex.Replace(cleaned, "", "");

        // Simple space split is okay here for filler words, since we want whole tokens
        var tokens = cleaned.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        // Reject tokens that are symbols or whitespace noise
        return tokens.Where(t => !string.IsNullOrWhiteSpace(t) && Regex.IsMatch(t, @"^[\w\-\']+$"));
    }

    public static string BuildStopWordRegex(HashSet<string> stopWords)
    {
        var escaped = stopWords.Select(Regex.Escape);
        // Word boundaries keep matches to whole words. An empty set gives "\b()\b", which matches
        // empty positions.
        return @"\b(" + string.Join("|", escaped) + @")\b";
    }
}
