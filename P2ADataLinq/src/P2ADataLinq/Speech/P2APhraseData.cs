/*
 * Models phrases whose words in angle brackets are variables, plus the values those variables can
 * take. PhraseOption.GetPhraseVariables splits a phrase into words and looks up each bracketed
 * word by title in the shared OptionsMgr.Current.PhraseVariables registry. It creates and
 * registers a variable only when the title is new, so every phrase naming that title gets the same
 * object. PhraseVariable holds a trimmed title, its candidate options and the selected one.
 * PhraseVariableOption pairs a spoken Value with a DisplayValue and a Tag, and can derive both
 * strings from an Airport, Runway or Approach tag.
 */
using P2ADataLinq.DataModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace P2ADataLinq.Speech
{
    public class PhraseOption
    {
        public PhraseOption() { }

        /// <summary>
        /// New lists are made for the three variable lists, but the PhraseVariable objects in them
        /// are the same instances as the original's. Setting SelectedValue through a clone
        /// therefore also changes it for the source phrase.
        /// </summary>
        public PhraseOption Clone()
        {
            PhraseOption P = new PhraseOption
            {
                Phrase = Phrase,
                DisplayPhrase = DisplayPhrase,
                phraseVariables = new List<PhraseVariable>()
            };
            P.phraseVariables.AddRange(phraseVariables);
            P.narrowedPhraseVariables = new List<PhraseVariable>();
            P.narrowedPhraseVariables.AddRange(narrowedPhraseVariables);
            P.resolvedPhraseVariables = new List<PhraseVariable>();
            P.resolvedPhraseVariables.AddRange(resolvedPhraseVariables);
            return P;
        }

        private string _Phrase;
        private string _DisplayPhrase;
        private List<PhraseVariable> _phraseVariables = new List<PhraseVariable>();
        private List<PhraseVariable> _resolvedPhraseVariables = new List<PhraseVariable>();
        private List<PhraseVariable> _narrowedPhraseVariables = new List<PhraseVariable>();

        public string Phrase { get => _Phrase; set => _Phrase = value; }
        public string DisplayPhrase { get => _DisplayPhrase; set => _DisplayPhrase = value; }
        public List<PhraseVariable> phraseVariables { get => _phraseVariables; set => _phraseVariables = value; }
        public List<PhraseVariable> resolvedPhraseVariables { get => _resolvedPhraseVariables; set => _resolvedPhraseVariables = value; }
        public List<PhraseVariable> narrowedPhraseVariables { get => _narrowedPhraseVariables; set => _narrowedPhraseVariables = value; }

        /// <summary>
        /// Rebuilds phraseVariables from Phrase, so Phrase must be non-null or Split throws.
        /// </summary>
        public void RefreshPhraseVariables()
        {
            phraseVariables = GetPhraseVariables(Phrase);
        }

        public List<PhraseVariable> GetPhraseVariables(string phrase)
        {
            var V = phrase.Split(' '); // Split on space
            // Keeps words whose trimmed text is non-empty and starts with '<', sorted by trimmed
            // text. For example, "cleared <runway> via <approach>" gives ["<approach>",
            // "<runway>"]. A repeated word stays in the list twice.
            List<string> Chunks =  V.Where(S => S.Trim().Length > 0 && S.Trim().First() == '<').OrderBy(s => s.Trim()).ToList();

            List<PhraseVariable> PhraseVariables = new List<PhraseVariable>();
            foreach (String Chunk in Chunks)
            {
                PhraseVariable PV = null;
                // This needs OptionsMgr.Current to be set. It also changes that global registry as
                // a side effect: the first phrase to mention a title creates the variable, and
                // later phrases reuse it.
                PV = OptionsMgr.Current.PhraseVariables.Where(pv => pv.Title == Chunk).FirstOrDefault();

                // If the variable does not already exist, then create it and add to the list.
                if (PV == null)
                {
                    PV = new PhraseVariable(Chunk);
                    OptionsMgr.Current.PhraseVariables.Add(PV);
                }
                // A title repeated in one phrase adds the same registered object twice.
                PhraseVariables.Add(PV);
            }
            return PhraseVariables;
        }
    }

    public class PhraseVariable
    {
        private PhraseVariable() { }

        public PhraseVariable(string title, List<PhraseVariableOption> optionsList = null)
        {
            // Title is trimmed, so a null title throws here.
            Title = title.Trim();
            if (optionsList != null)
            {
                // Nulls are removed from the caller's own list, not a copy, so the argument is
                // changed before the rest is appended.
                optionsList.RemoveAll(o => o == null);
                possibleValueOptions.AddRange(optionsList);
            }
            else
                possibleValueOptions.Clear();
        }
        private string _Title;
        private PhraseVariableOption _selectedValue;
        private List<PhraseVariableOption> possibleValueOptions = new List<PhraseVariableOption>();
        private List<string> _possibleValues = new List<string>();
        public string Title { get => _Title; set => _Title = value; }
        public List<PhraseVariableOption> PossibleValueOptions { get => possibleValueOptions; set => possibleValueOptions = value; }
        public List<string> PossibleValues { get => _possibleValues; set => _possibleValues = value; }
        public PhraseVariableOption SelectedValue { get => _selectedValue; set => _selectedValue = value; }
    }

    public class PhraseVariableOption
    {
        private string _Value;
        private string _DisplayValue;
        private object _Tag;
        private PhraseVariable _phraseVariable;

        /// <summary>
        /// Value and DisplayValue default to empty strings, not null.
        /// </summary>
        public PhraseVariableOption(PhraseVariable var, string Value = "", string DisplayValue ="", Object tag = null)
        {
            this.Value = Value;
            this.DisplayValue = DisplayValue;
            this.Tag = tag;
            this.phraseVariable = var;
        }

        public PhraseVariableOption()
        {
        }
        

        public string Value { get => _Value; set => _Value = value; }
        public string DisplayValue { get => _DisplayValue; set => _DisplayValue = value; }
        public object Tag { get => _Tag; set => _Tag = value; }
        public PhraseVariable phraseVariable { get => _phraseVariable; set => _phraseVariable = value; }

        // Constructor for auto-generated phraseVariableOption based speach tag
        public PhraseVariableOption(PhraseVariable var, Object tag = null, string title="")
        {
            // The branch is chosen by exact runtime type, so a subclass of Airport, Runway or
            // Approach, any other type, or a null tag leaves Value and DisplayValue null.
            Tag = tag;
            this.phraseVariable = var;
            if (Tag != null)
            {
                if (tag.GetType() == typeof(Airport))
                {
                    Airport airport = (Airport)Tag;
                    // A title containing "<name>" speaks and shows the airport name. Any other
                    // title speaks the spoken ICAO code but displays the plain ICAO code.
                    if (title.Contains("<name>"))
                    {
                        Value = airport.SpokenName;
                        DisplayValue = airport.SpokenName;
                    }
                    else
                    {
                        Value = airport.SpokenIcaoCode;
                        DisplayValue = airport.IcaoCode;
                    }
                }
                else if (Tag.GetType() == typeof(Runway))
                {
                    Runway runway = (Runway)Tag;
                    // "runway" is joined to SpokenName with no separator added.
                    Value = "runway" + runway.SpokenName;
                    // Removes "runway" in any letter case, so the name "Runway 27L" displays as "
                    // 27L", keeping the leading space.
                    DisplayValue = runway.Name.Replace("runway", "", StringComparison.OrdinalIgnoreCase);
                }
                else if (Tag.GetType() == typeof(Approach))
                {
                    Approach approach = (Approach)Tag;
                    Value = approach.TypeStr;
                    DisplayValue = approach.TypeStr;
                }
            }
        }        
    }
}
