/*
 * Extension methods on string that split text into words, normalize case and whitespace, and find,
 * count, remove or insert words and phrases. All are static and stateless, and several build on
 * others: RemoveDuplicateWords falls back to ToCamelcase, CountOfPhraseOccurrences and StripWords
 * normalize through RemoveDuplicateSpaces, and IndexOfAny locates the term that FirstMatch picks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace P2ADataLinq
{
  public static class StringExtensions
  {
    /// <summary>
    /// Upper-cases the first letter and lower-cases the rest of each word longer than one
    /// character. Because words are split on space, hyphen and slash and rejoined with single
    /// spaces, "new-YORK  city" becomes "New York City".
    /// </summary>
    public static string ToCamelcase(this string s)
    {
      if (string.IsNullOrEmpty(s))
      {
        return s;
      }

      string[] Words = s.Split(new string[] { " ", "-", "/" }, StringSplitOptions.RemoveEmptyEntries);
      if (Words.Count() > 0)
      {
        List<string> Words1 = Words.Select(w =>
        {
          if (string.IsNullOrEmpty(w))
          {
            return "";
          }
          if (w.Length != 1)
          {
            return w[0].ToString().ToUpper() + w.Substring(1).ToLower();
          }
          return w;
        }).ToList();
        return string.Join(" ", Words1);
      }
      else
      {
        return s;
      }
    }

    /// <summary>
    /// Letters, digits and underscores survive because they are regex word characters, so "Hold,
    /// short!" becomes "Hold short".
    /// </summary>
    public static string RemovePunctuation(this string input) => Regex.Replace(input, @"[^\w\s]", "");

    /// <summary>
    /// Tabs and line breaks count as whitespace too.
    /// </summary>
    public static string RemoveDuplicateSpaces(this string input) => Regex.Replace(input, @"\s+", " ").Trim();

    /// <summary>
    /// Text without an inner space is returned as is; otherwise "  Runway  27 left" gives "27
    /// left".
    /// </summary>
    public static string RemoveFirstWord(this string s)
    {
      if (string.IsNullOrEmpty(s) || ! s.Trim().Contains(" "))
      { return s; }

      string[] Words = s.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
      if (Words.Count() > 1)
      {
        List<string> Words1 = Words.Skip(1).ToList();
        return string.Join(" ", Words1);
      }
      else
      {
        return s;
      }
    }

    /// <summary>
    /// Acts only when the trimmed text starts with targetStr, matching case, and then drops the
    /// whole first token, so "Cleared to land" with "Clear" gives "to land". A one-word input
    /// yields "".
    /// </summary>
    public static string RemoveFirstWord(this string s, string targetStr)
    {
      if (string.IsNullOrEmpty(s) || string.IsNullOrEmpty(targetStr) || ! s.Trim().StartsWith(targetStr))
      { return s; }

      string[] Words = s.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
      if (Words.Count() > 0)
      {
        List<string> Words1 = Words.Skip(1).ToList();
        if (Words1.Count() > 0)
        {
          return string.Join(" ", Words1);
        }
        else
        {
          return "";
        }
      }
      else
      {
        return s;
      }
    }

    /// <summary>
    /// Null when the text is empty or holds only separators.
    /// </summary>
    public static string FirstWord(this string s, string separator = " ")
    {
      return s.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
    }

    /// <summary>
    /// Loops because one pass turns four spaces into two; only space characters are collapsed.
    /// </summary>
    public static string CleanSpaces(this string s)
    {
      while (s.Contains("  "))
      { s = s.Replace("  ", " "); }

      return s.Trim();
    }

    /// <summary>
    /// Drops later words that repeat an earlier one, ignoring case. With toCamelCase the words are
    /// title-cased first, so "ILS ils Approach" gives "Ils Approach". Text without an inner space
    /// is returned untouched.
    /// </summary>
    public static string RemoveDuplicateWords(this string s, bool toCamelCase = false)
    {
      if (string.IsNullOrEmpty(s) || ! s.Trim().Contains(" "))
      { return s; }

      string[] Words = s.Split(new string[] { " ", "-", "/" }, StringSplitOptions.RemoveEmptyEntries);
      if (Words.Count() > 1)
      {
        List<string> Words1 = null;

        if (toCamelCase)
        {
          Words1 = Words.Select(w =>
        {
          if (string.IsNullOrEmpty(w))
            { return ""; }

          if (w.Length != 1)
            { return w[0].ToString().ToUpper() + w.Substring(1).ToLower(); }
          return w;
        }).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }
        else
        {
          Words1 = Words.Select(w =>
        {
          return  (! string.IsNullOrEmpty(w)) ? w : "";
        }).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        return string.Join(" ", Words1);
      }
      else
      {
        // Only one word survived the split, as in "ATC -", so the original text, not that word, is
        // returned or title-cased.
        if (toCamelCase)
        {
          return s.ToCamelcase();
        }
        else
        {
          return s;
        }
      }
    }

    /// <summary>
    /// Removes substrings ignoring case, not whole words, so "run" turns "runway" into "way". Null
    /// input gives string.Empty.
    /// </summary>
    public static string RemoveAllWordsInList(this string InputStr, List<string> SearchTerms)
    {
      if (string.IsNullOrEmpty(InputStr))
      { return string.Empty; }

      foreach (string SearchTerm in SearchTerms)
      {
        InputStr = InputStr.Replace(SearchTerm, "", StringComparison.OrdinalIgnoreCase);
      }

      return InputStr;
    }

    /// <summary>
    /// Keeps the first match, ignoring case, and removes later ones: "hold short, hold short" gives
    /// "hold short, ".
    /// </summary>
    public static string RemoveAllButFirstPhraseInList(this string inputStr, string SearchTerm)
    {
      int index = inputStr.IndexOf(SearchTerm, StringComparison.OrdinalIgnoreCase);
      if (index < 0)
        return inputStr;

      return inputStr.Substring(0, index + SearchTerm.Length) + inputStr.Substring(index + SearchTerm.Length).Replace(SearchTerm, "", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Keeps the last match and strips earlier ones, with Regex.Escape making "." or "(" literal:
    /// "A x A y A" with "a" gives " x  y A".
    /// </summary>
    public static string RemoveAllButLastPhraseInList(this string inputStr, string SearchTerm)
    {
      int index = inputStr.LastIndexOf(SearchTerm, StringComparison.OrdinalIgnoreCase);
      if (index < 0)
        return inputStr;

      return Regex.Replace(inputStr.Substring(0, index), Regex.Escape(SearchTerm), "", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant) + inputStr.Substring(index);
    }

    /// <summary>
    /// For a null string the null-conditional call yields a null int?, and null &gt;= 0 is false,
    /// so the method returns false instead of throwing.
    /// </summary>
    public static bool Contains(this string s, string stringToChk, StringComparison compare = StringComparison.OrdinalIgnoreCase)
        => s?.IndexOf(stringToChk, compare) >= 0;

    /// <summary>
    /// Splits on space, hyphen and slash, so "hold-short Hold" counts "hold" twice. A single-word
    /// input instead gets 1 or 0 from a case-sensitive substring test.
    /// </summary>
    public static int CountOf(this string InputStr, string targetString, bool includeEmbeddedWords = false)
    {
      if (string.IsNullOrEmpty(InputStr))
      { return 0; }

      if (! InputStr.Trim().Contains(" "))
      {
        if (InputStr.Contains(targetString.Trim()))
          return 1;
        else
          return 0;
      }
      else
      {
        string[] Words = InputStr.Split(new string[] { " ", "-", "/" }, StringSplitOptions.RemoveEmptyEntries);
        if (includeEmbeddedWords)
        {
          return Words.Count(t => t.Contains(targetString.Trim(), StringComparison.OrdinalIgnoreCase));
        }
        else
        {
          return Words.Count(t => t.ToLower() == targetString.Trim().ToLower());
        }
      }
    }

    public static int CountOfPhraseOccurrences(this string text, string phrase)
    {
      if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(phrase)) return 0;

      int count = 0;
      int index = 0;

      // Normalizing both sides lets "hold  short" in the text match the phrase "hold short".
      string NewText = text.RemoveDuplicateSpaces();
      string NewPhrase = phrase.RemoveDuplicateSpaces().Trim();
      // Use IndexOf with the starting index to find each occurrence of the phrase
      // StringComparison.OrdinalIgnoreCase makes the search case-insensitive
      while (index < NewText.Length && (index = NewText.IndexOf(NewPhrase, index, StringComparison.OrdinalIgnoreCase)) != -1)
      {
        // The index < NewText.Length test stops the loop before IndexOf gets a start index past
        // the end, which would throw. Matches never overlap, so "aaaa" holds "aa" twice.
        count++;
        index += phrase.Length; // Move the starting index after the last found occurrence
      }

      return count;
    }

    /// <summary>
    /// Terms are tried in list order, not by position in the text as in FirstMatch, and the match
    /// is returned trimmed.
    /// </summary>
    public static string GetAnyOf(this string InputStr, List<string> SearchTerms)
    {
      if ((SearchTerms == null) || (SearchTerms.Count == 0))
      { return ""; }

      foreach (string SearchTerm in SearchTerms)
      {
        if (InputStr.Contains(SearchTerm.Trim(), StringComparison.OrdinalIgnoreCase))
        {
          return SearchTerm.Trim();
        }
      }

      return "";
    }

    /// <summary>
    /// Uses the case-sensitive IndexOf and inserts after the first match: "Runway 27" with "Runway"
    /// and " is" gives "Runway is 27".
    /// </summary>
    public static string InsertAfter(this string InputStr, string SearchTerm, string InsertPhrase)
    {
      if ((SearchTerm == null) || (InsertPhrase == null))
      {
        return InputStr;
      }

      int Index = InputStr.IndexOf(SearchTerm);
      if (Index < 0)
      {
        return InputStr;
      }

      return InputStr.Insert((Index + SearchTerm.Length), InsertPhrase);
    }

    public static bool ContainsOneOf(this string InputStr, List<string> SearchTerms)
    {
      if ((SearchTerms == null) || (SearchTerms.Count == 0))
      { return false; }

      foreach (string SearchTerm in SearchTerms)
      {
        if (InputStr.Contains(SearchTerm, StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Splits on single spaces and matches case; returns null when no piece qualifies.
    /// </summary>
    public static string ExtractFirstWordContaining(this string InputStr, string SearchTerm)
    {
      return InputStr.Split(' ').Where(w => w.Contains(SearchTerm)).FirstOrDefault();
    }

    /// <summary>
    /// Same search ignoring case, accepting a word that contains any of the terms.
    /// </summary>
    public static string ExtractFirstWordContaining(this string InputStr, List<string> SearchTerms)
    {
      return InputStr.Split(' ').Where(w => SearchTerms.Any(t => w.Contains(t, StringComparison.OrdinalIgnoreCase))).FirstOrDefault();
    }

    public static string ExtractFirstWordEqual(this string InputStr, string SearchTerm)
    {
      return InputStr.Split(' ').Where(w => w == SearchTerm).FirstOrDefault();
    }

    /// <summary>
    /// Both sides lose all spaces and are lower-cased, with followingPhrase appended to each term,
    /// so "Cleared to land 27" matches "cleared" plus "to land".
    /// </summary>
    public static bool StartsWithOneOf(this string InputStr, List<string> SearchTerms, string followingPhrase = "")
    {
      foreach (string SearchTerm in SearchTerms)
      {
        if (InputStr.ToLower().Replace(" ", "").StartsWith(SearchTerm.ToLower().Replace(" ", "") + followingPhrase.ToLower().Replace(" ", "")))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the first term in list order whose space-free, lower-cased form prefixes the text,
    /// exactly as listed, or "".
    /// </summary>
    public static string StartsWithOneOfPhrase(this string InputStr, List<string> SearchTerms)
    {
      foreach (string SearchTerm in SearchTerms)
      {
        if (InputStr.ToLower().Replace(" ", "").StartsWith(SearchTerm.ToLower().Replace(" ", "")))
        {
          return SearchTerm;
        }
      }
      return "";
    }

    /// <summary>
    /// Checks whether two strings match to within a percentage
    /// </summary>
    /// <param name="Confidence"> percentage, e.g. Confidence of 75.9 returns true if due to the second string having more or less words there are over 75.9% matches in same order</param>
    public static bool Matches(this string thisStr, string inputStr, double Confidence)
    {
      string[] thisWords = thisStr.Split(new string[] { " " },StringSplitOptions.RemoveEmptyEntries);
      string[] inputWords = inputStr.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);

      int matches = 0;
      // Offset aligns words, which are compared ignoring case. On a mismatch it grows while a
      // longer input still has extra words to skip. When the input is shorter it shrinks, down to
      // the word-count difference, so one input word is retried against the next word.
      int Offset = 0;
      for (int i = 0; i < thisWords.Count(); i++)
      {
        if (i + Offset >= inputWords.Count())
        { break; }

        if (thisWords[i].ToLower().Trim() == inputWords[i + Offset].ToLower().Trim())
        { matches += 1; }
        else
        {
          if ((inputWords.Count() > thisWords.Count()) && (Offset < inputWords.Count() - thisWords.Count()))
          { Offset = Offset + 1; }
          else
          {
            if ((inputWords.Count() < thisWords.Count()) && (Offset > inputWords.Count() - thisWords.Count()))
            { Offset = Offset - 1; }
          }
        }
      }
      // The score is taken over thisStr's word count. "cleared to land runway 27" against "cleared
      // land runway 27" mismatches at "to", sets Offset to -1 and then matches the rest: 4 of 5 is
      // 80%, which passes a Confidence of 75.9.
      return (matches > 0 && thisWords.Count() > 0 && ((double)matches / (double)thisWords.Count() >= (double) Confidence / 100));
    }

    /// <summary>
    /// Keeps characters coded from 'A' to 'z', plus spaces and slashes: "RWY 27L/R" becomes "RWY
    /// L/R".
    /// </summary>
    public static string Scrub(this string input)
    {
      if (input == null)
      {
        return null;
      }
      var filteredChars = input.ToCharArray().Where(c => (c >= 'A' && c <= 'z') || c == ' ' || c == '/');
      StringBuilder builder = new StringBuilder();
      builder.Append(filteredChars.ToArray());

      return builder.ToString();
    }


    /// <summary>
    /// Replaces all occurrences of a text in a string using the given comparison
    /// </summary>
    public static string Replace(this string thisString, string oldValue, string newValue, StringComparison stringComparison)
    {
      // The input is trimmed first. Moving pos past the inserted text stops a newValue that
      // contains oldValue from being searched again, and an empty oldValue skips the loop. "a-A"
      // with "a" replaced by "b" gives "b-b".
      string s = thisString.Trim();
      int pos = s.IndexOf(oldValue, stringComparison);
      while (pos != -1 && oldValue.Length > 0)
      {
        s = s.Remove(pos, oldValue.Length);
        s = s.Insert(pos, newValue);
        pos += newValue.Length;
        pos = s.IndexOf(oldValue, pos, stringComparison);
      }
      return s; // all occurrences are replaced or no occurrences found
    }

    /// <summary>Position of the first occurrence of any of the terms (case-insensitive), or -1.</summary>
    public static int IndexOfAny(this string InputStr, List<string> SearchTerms)
    {
      string term = FirstMatch(InputStr, SearchTerms);
      // Finds the chosen term's position again with the same case-insensitive search.
      return term.Length == 0 ? -1 : InputStr.IndexOf(term, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The term that occurs first in the string (case-insensitive), or "".</summary>
    public static string FirstMatch(this string InputStr, List<string> SearchTerms)
    {
      // Empty terms are dropped because IndexOf of "" is 0. OrderBy is stable, so ties keep list
      // order; "turn left heading" with ["heading", "left"] gives "left".
      if (string.IsNullOrEmpty(InputStr) || SearchTerms == null) return "";
      return SearchTerms.Where(t => !string.IsNullOrEmpty(t) && InputStr.IndexOf(t, StringComparison.OrdinalIgnoreCase) > -1)
        .OrderBy(t => InputStr.IndexOf(t, StringComparison.OrdinalIgnoreCase)).FirstOrDefault() ?? "";
    }

    /// <summary>
    /// True when one of the words occurs in the string; with wholeWord only as a whole word,
    /// so "ar" is found in "lake ar" but not in "harbor".
    /// </summary>
    public static bool ContainsWord(this string InputStr, List<string> Words, bool wholeWord = false)
    {
      if (string.IsNullOrEmpty(InputStr) || Words == null) return false;
      return Words.Any(w => wholeWord
        ? Regex.IsMatch(InputStr, @"\b" + Regex.Escape(w) + @"\b", RegexOptions.IgnoreCase)
        : InputStr.IndexOf(w, StringComparison.OrdinalIgnoreCase) > -1);
    }

    /// <summary>Removes each of the words where it stands as a whole word, and the extra spaces.</summary>
    public static string StripWords(this string InputStr, List<string> Words)
    {
      // Removing "to" from "cleared to land" leaves a double space, which RemoveDuplicateSpaces
      // collapses.
      if (string.IsNullOrEmpty(InputStr) || Words == null) return InputStr;
      foreach (string w in Words)
        InputStr = Regex.Replace(InputStr, @"\b" + Regex.Escape(w) + @"\b", "", RegexOptions.IgnoreCase);
      return InputStr.RemoveDuplicateSpaces();
    }


    /// <summary>True when the text holds one of the terms, matching case unless ignoreCase.</summary>
    public static bool ContainsOneOf(this string InputStr, List<string> SearchTerms, bool ignoreCase) =>
      InputStr != null && SearchTerms != null && SearchTerms.Any(t => InputStr.IndexOf(t, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal) > -1);

    public static string ReplaceIgnoreCase(this string InputStr, string oldValue, string newValue) =>
      InputStr.Replace(oldValue, newValue, StringComparison.OrdinalIgnoreCase);

    /// <summary>True when the text equals one of the values (ignoring case unless told otherwise).</summary>
    public static bool EqualsAny(this string InputStr, IEnumerable<string> Values, bool ignoreCase = true) =>
      InputStr != null && Values != null && Values.Any(v => string.Equals(InputStr, v, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal));
  }
}
