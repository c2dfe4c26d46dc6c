/*
 * Turns one speech recognition result into a structured interaction: the spoken text, a call sign,
 * interaction types, named subjects and a flat map of semantic values. The constructor does all
 * the parsing in a fixed order. It first picks which phrase to read and sets FullText, then fills
 * CallSign, InteractionTypes, Subjects and Elements from that phrase's semantics. Only at the end
 * does it pad FullText with a leading space. The lookup methods below then query the Subjects list
 * and the Elements map that the constructor filled.
 */
using P2ADataLinq.Data;
using P2ADataLinq.P2AEnums;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Speech.Recognition;

namespace P2ADataLinq
{
    public class SpeechInteraction
    {
        /// <summary>
        /// Leaves every list and the map at their empty field initialisers; CallSign and FullText
        /// stay null.
        /// </summary>
        public SpeechInteraction()
        {

        }

        public SpeechInteraction(RecognitionResult msg)
        {
            InteractionTypes = new List<SpeechInteractionType>();
            Elements = new Dictionary<string, string>();
            Verbs = new List<string>();
            Subjects = new List<PhraseSubject>();

            // Set only when the top result contains a numeric word and no alternate is free of
            // numeric words. With no alternates at all, FirstOrDefault yields null and the flag is
            // set too.
            bool hasAnyNumbers = false;

            if (msg.Words.ToList().FindIndex(c => { return c != null && Microsoft.VisualBasic.Information.IsNumeric(c.Text); }) > -1)
            {
                if (msg.Alternates.Where(c => c.Words.ToList().FindIndex(c2 => { return c2 != null && Microsoft.VisualBasic.Information.IsNumeric(c2.Text); }) < 0).FirstOrDefault() == null)
                {
                    //Alternate Could Be potentially not good enough
                    hasAnyNumbers = true;
                }
            }

            // Among alternates with exactly the top result's confidence, the one with the most
            // semantic entries wins. OrderBy is ascending and stable, so LastOrDefault takes the
            // later of any tied entries.
            var AltMsg = msg.Alternates.Where(c => c.Confidence == msg.Confidence).OrderBy(c => c.Semantics.Count).LastOrDefault();
            RecognizedPhrase useMsg;

            if (AltMsg != null)
                useMsg = AltMsg;
            else
                useMsg = msg;

            if (hasAnyNumbers)
            {
                // Reads msg.Text, not useMsg.Text, so the numeral-to-words form always comes from
                // the top result even when an alternate supplies the semantics.
                FullText = SpeechGenerator.ConvertNumeralsToWords(msg.Text);
            }
            else
            {
                FullText = useMsg.Text;
            }

            try
            {
                if (useMsg.Semantics.ContainsKey("CallSign"))
                {
                    string CallSigns = (string)useMsg.Semantics["CallSign"].Value;

                    CallSign = CallSigns.Trim();
                }
                else
                {
                    // Used when the grammar produced no CallSign key. The call sign is picked from
                    // the raw phrase text against the valid call sign list.
                    CallSign = useMsg.Text.DetectCallSignFromOtherWords(CallSignMgr.ValidCallSigns);
                }
            }
            catch (Exception e)
            {
                // Fallback if the lookup above throws. It takes the first valid call sign, in list
                // order, that appears anywhere in FullText, ignoring case; if none matches,
                // CallSign keeps its previous value.
                foreach (var callSignName in CallSignMgr.ValidCallSigns)
                {
                    if (FullText.ToLower().Contains(callSignName.ToLower()))
                    {
                        CallSign = callSignName;
                        break;
                    }
                }
            }

            try
            {
                // A missing "Type" key makes the indexer throw, and the empty catch below then
                // leaves InteractionTypes empty. Example: "Request|Readback|Request_Action" splits
                // into three values and yields [Request, Readback].
                string[] Values1 = ((string)useMsg.Semantics["Type"].Value).Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);

                // Declared outside the loop, so an unrecognised value leaves the previous
                // iteration's type in place. The Contains check below then skips that repeated
                // type.
                SpeechInteractionType SpokenType = SpeechInteractionType.None;

                if (Values1.Count() > 0)
                {
                    foreach (var Val in Values1.Distinct())
                    {
                        if (Val is string && Val != null)
                        {
                            switch (Val)
                            {
                                case "Request":
                                case "Request_Action":
                                    SpokenType = SpeechInteractionType.Request;
                                    break;

                                case "Information":
                                case "Information_Query":
                                    SpokenType = SpeechInteractionType.Information;
                                    break;

                                case "Readback":
                                    SpokenType = SpeechInteractionType.Readback;
                                    break;

                                case "Report":
                                    SpokenType = SpeechInteractionType.Report;
                                    break;
                            }
                        }

                        if (!InteractionTypes.Contains(SpokenType))
                        {
                            if (SpokenType != SpeechInteractionType.None)
                                InteractionTypes.Add(SpokenType);
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }

            try
            {
                // Every uppercase O and the literal "SubjectList" are stripped before splitting on
                // "|". Example: "RWY:27|HOLD" becomes the two entries "RWY:27" and "HOLD".
                List<string> Values2 = ((string)useMsg.Semantics["SubjectList"].Value).Replace("O", "").Replace("SubjectList", "").Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries).ToList();

                if (Values2.Count() > 0)
                {
                    Values2 = Values2.Distinct().ToList();

                    foreach (var Val in Values2)
                    {
                        if (!string.IsNullOrEmpty(Val))
                        {
                            string Vals = Val.Replace("|", "").Replace("O", "");

                            PhraseSubject theSubject = new PhraseSubject();

                            // Splits at the first colon only. The name is kept untrimmed and the
                            // value is trimmed. Values of names containing "frequency", in any
                            // case, skip numeral-to-words conversion, so digits survive there.
                            if (Vals.Contains(":"))
                            {
                                theSubject.Name = Vals.Substring(0, Vals.IndexOf(":"));
                                theSubject.Value = Vals.Substring(Vals.IndexOf(":") + 1).Trim();

                                if (!theSubject.Name.ToLower().Contains("frequency"))
                                {
                                    theSubject.Value = SpeechGenerator.ConvertNumeralsToWords(theSubject.Value);
                                }
                            }
                            else
                            {
                                theSubject.Name = Vals;
                                theSubject.Value = "";
                            }

                            // A runway subject with no value counts only if the spoken text itself
                            // mentions RWY. Otherwise it gets the marker "O", which the check
                            // below uses to drop it. The list text had every O stripped above.
                            if (theSubject.Name.IndexOf("RWY", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                if (string.IsNullOrEmpty(theSubject.Value))
                                {
                                    if (FullText.IndexOf("RWY", StringComparison.OrdinalIgnoreCase) < 0)
                                    {
                                        theSubject.Value = "O";
                                    }
                                }
                            }


                            if (!(theSubject.Value == "O"))
                            {
                                Subjects.Add(theSubject);
                            }

                            // Runs after the Add, so the change reaches the stored entry only if
                            // PhraseSubject is a reference type. Both Contains checks are
                            // case-sensitive.
                            if (theSubject.Value == "LEFT")
                            {
                                if (FullText.Contains("LITTLE"))
                                {
                                    theSubject.Value = "LITTLE";
                                }
                                else if (FullText.Contains("REFLECT"))
                                {
                                    theSubject.Value = "REFLECT";
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            // Copies every semantic entry whose value text is non-blank, with uppercase O removed.
            // Convert.ToString turns a null value into an empty string, which is skipped. This
            // loop is outside any try, so an exception here escapes the constructor.
            foreach (var Elem in useMsg.Semantics)
            {
                if (Convert.ToString(Elem.Value.Value).Trim() != "")
                {
                    Elements.Add(Elem.Key, Convert.ToString(Elem.Value.Value).Replace("O", ""));
                }
            }

            if (!string.IsNullOrEmpty(FullText))
            {
                // Applied last, after all parsing, so the subject checks above saw the unpadded
                // text.
                FullText = " " + FullText.Trim();
            }
        }

        private List<SpeechInteractionType> _interactionTypes = new List<SpeechInteractionType>();
        /// <summary>
        /// Never contains None or duplicates when filled by the constructor, because the loop
        /// checks both before adding.
        /// </summary>
        public List<SpeechInteractionType> InteractionTypes
        {
            get { return _interactionTypes; }
            set { _interactionTypes = value; }
        }

        private string _callSign;

        public string CallSign
        {
            get { return _callSign; }
            set { _callSign = value; }
        }

        private string _Text;

        public string FullText
        {
            get { return _Text; }
            set { _Text = value; }
        }

        private Dictionary<string, string> _elements = new Dictionary<string, string>();

        public Dictionary<string, string> Elements
        {
            get { return _elements; }
            set { _elements = value; }
        }

        private List<string> _verbs = new List<string>();

        public List<string> Verbs
        {
            get { return _verbs; }
            set { _verbs = value; }
        }

        private List<PhraseSubject> _subjects = new List<PhraseSubject>();

        public List<PhraseSubject> Subjects
        {
            get { return _subjects; }
            set { _subjects = value; }
        }

        /// <summary>
        /// Compares the trimmed, lowercased stored name with the lowercased argument; the argument
        /// itself is not trimmed. Returns the last match or null.
        /// </summary>
        public PhraseSubject GetLastSubject(string Name)
        {
            return Subjects.Where(c => c.Name.Trim().ToLower() == Name.ToLower()).LastOrDefault();
        }

        public PhraseSubject GetSubject(string Name)
        {
            return Subjects.Where(c => c.Name.Trim().ToLower() == Name.ToLower()).FirstOrDefault();
        }

        /// <summary>
        /// Skips matching entries whose value is null or empty and returns the first non-empty
        /// value, or null.
        /// </summary>
        public string GetSubjectValue(string Name)
        {
            return Subjects.Where(c => c.Name.Trim().ToLower() == Name.ToLower() && !string.IsNullOrEmpty(c.Value)).Select(c => c.Value).FirstOrDefault();
        }

        public void RemoveSubject(string Name)
        {
            // Exact, case-sensitive name match; removes the first match only.
            var idx = Subjects.FindIndex(c => c.Name == Name);

            if (idx > -1)
            {
                Subjects.RemoveAt(idx);
            }
        }

        public int RemoveAllSubjects(string Name)
        {
            // Returns how many entries were removed, zero when none match.
            return Subjects.RemoveAll(c => c.Name == Name);
        }

        public string GetRunwayName()
        {
            string RunwayName = "";

            // Selects subjects whose names contain "RWY" (case-sensitive) and keeps one per
            // distinct value. Example: values "two seven" and "left" join to "two seven left"
            // before the runway-name conversion.
            var Vals = Subjects.Where(c => c.Name.Contains("RWY")).ToList().DistinctBy(c => c.Value).ToList();
            if (Vals.Count() > 1)
            {
                var v = Vals.Select(c => c.Value).ToList();
                RunwayName = string.Join(" ", v);
            }
            else if (Vals.Count() == 1)
            {
                RunwayName = Vals[0].Value;
            }

            if (!string.IsNullOrEmpty(RunwayName))
            {
                return SpeechGenerator.SpokenRunwayToRunwayName(RunwayName, true);
            }

            return string.Empty;
        }

        public List<string> GetSubjectNames()
        {
            // Names may repeat when several subjects share a name; entries with empty values are
            // left out.
            return Subjects.Where(c => !string.IsNullOrEmpty(c.Value)).Select(c => c.Name).ToList();
        }

        public List<string> GetSubjectValues(string Name)
        {
            return Subjects.Where(c => c.Name.Trim().ToLower() == Name.ToLower() && !string.IsNullOrEmpty(c.Value)).Select(c => c.Value).ToList();
        }

        public List<PhraseSubject> GetSubjects(string Name)
        {
            // Unlike the other lookups, this one strips uppercase O from the stored name before
            // comparing, and keeps entries with empty values.
            return Subjects.Where(c => c.Name.Replace("O", "").Trim().ToLower() == Name.ToLower()).ToList();
        }

        public PhraseSubject GetSubjectWithNameContaining(string Phrase)
        {
            // Case-sensitive substring match; returns the first match or null.
            return Subjects.Where(c => c.Name.Contains(Phrase)).FirstOrDefault();
        }

        public List<PhraseSubject> GetSubjectsWithNamecontaining(string Phrase)
        {
            return Subjects.Where(c => c.Name.Contains(Phrase)).ToList();
        }

        public string GetElementValue(string Key)
        {
            try
            {
                // Elements take priority over Subjects. A subject match may return a null or empty
                // value, while a miss returns an empty string. A null Key makes ContainsKey throw,
                // and the catch below turns that into an empty string.
                if (Elements.ContainsKey(Key))
                {
                    return Elements[Key];
                }
                else if (Subjects.Any(c => c.Name == Key))
                {
                    return Subjects.Where(c => c.Name == Key).Select(c => c.Value).FirstOrDefault();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                return "";
            }
        }
    }
}
