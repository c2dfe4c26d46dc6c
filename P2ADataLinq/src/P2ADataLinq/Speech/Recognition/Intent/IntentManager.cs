/*
 * Turns a spoken phrase into a list of intent definitions loaded from JSON. GetTypes finds which
 * keyword terms occur anywhere in the phrase, ignoring case. GetIntentDefs prunes overlapping
 * terms and maps each remaining term through GetTypeFamily to one or more intent type keys. It
 * then prunes those keys and returns the first loaded IntentDef for each key. The intents list is
 * shared static state, filled by Init from the embedded resource or by InitFromFile; GetIntentDefs
 * calls Init itself when the list is null or empty.
 */
using Newtonsoft.Json;
using P2ADataLinq.Data;
using P2ADataLinq.DataModel;
using P2ADataLinq.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace P2ADataLinq.Speech.Recognition.Intent
{
    public class IntentManager
    {

        /// <summary>
        /// Keyword terms matched as case-insensitive substrings, so overlapping entries such as
        /// "show" and "show me" or "track" and "tracks" both match one phrase. GetTypes grows this
        /// list once on first use.
        /// </summary>
        private static readonly List<string> _terms;

        /// <summary>
        /// Null until Init or InitFromFile runs; holds the definitions that GetIntentDefs searches
        /// by Type.
        /// </summary>
        private static List<IntentDef> intents;

        public IntentManager()
        {

        }

        static IntentManager()
        {
            _terms = new List<string> { "display", "show me", "left", "hide", "ring", "square", "previous", "show", "stand", "gate", "parking", "waypoint", "waypoints", "concourses", "go to", "landmark", "track", "tracks", "landmarks", "north", "holding", "need", "taxiways", "taxiway", "taxiing", "waiting", "stopping", "runway", "miles", "km", "nm", "holding short", "squawk", "squawking", "squawk code", "radio", "next", "go", "obstructions", "nm", "km", "user plane", "nexttoo", "call", "circumference", "aircraft", "tk", "enemy plane", "enemy", "south", "marker", "landing", "circle" };
        }

        /// <summary>
        /// Returns the live shared list, which is null if no load has happened yet.
        /// </summary>
        public static List<IntentDef> Intents
        {
            get { return intents; }
        }

        /// <summary>
        /// Always returns a list, never null; it is empty when no term matches or no mapped type
        /// has a loaded definition. For example, "Show me the next waypoint" matches "show me",
        /// "show", "next" and "waypoint", plus any aircraft type names it contains, which map to
        /// show.me, fix.count, nextfix and fixes.
        /// </summary>
        public static List<IntentDef> GetIntentDefs(string phrase)
        {
            List<string> types = new List<string>();          
            List<IntentDef> names = new List<IntentDef>();

            // Loads the embedded definitions lazily, but only when nothing is loaded yet, so a
            // list loaded earlier by InitFromFile is kept.
            if (intents == null || intents.Count == 0)
            {
                Init();
            }

            List<string> potentialTypes = GetTypes(phrase);

            if (potentialTypes == null || potentialTypes.Count == 0 )
            {
                return names;
            }

            // Drops duplicates that differ only in case, keeping the first spelling; the Contains
            // checks below compare with exact case.
            potentialTypes = potentialTypes.Distinct(StringComparer.OrdinalIgnoreCase).ToList();


            // With both terms present, the phrase maps to grid only and not also to radius.
            if (potentialTypes.Contains("square"))
            {
                potentialTypes.RemoveAll(i => i == "ring");
            }

            // A squawk phrase maps to transponder.code, so the frequency intent from "radio" is
            // dropped.
            if (potentialTypes.Contains("squawk"))
            {
                potentialTypes.Remove("radio");

            }


            // Track phrases keep only the location mapping, without the turn and distance types
            // that "landmarks" would add.
            if (potentialTypes.Contains("track") || potentialTypes.Contains("tracks"))
            {
                potentialTypes.Remove("landmarks");

            }
          

            if (ListExtension.ContainsAnyItems(potentialTypes, new String[] {"next", "previous" }))
            {

                bool RemovedToo = potentialTypes.Remove("nexttoo");


            }

            if (potentialTypes.Contains("show"))
            {
               bool RemovedShowMe = potentialTypes.Remove("me");
               bool RemovedShow = potentialTypes.Remove("nexttoo");
            }



            if (potentialTypes.Contains("circumference"))
            {
                bool RemovedRing = potentialTypes.Remove("loop");
            }


            // When any approach type name matched, the synthetic term "types" is added, which
            // GetTypeFamily maps to "apprtype".
            if (ListExtension.ContainsAnyItems(potentialTypes, DataMgr.ApprTypePrecedence))
            {
                bool RemovedApprTypesNeed = potentialTypes.Remove("typeneed");
                bool NextMoved = potentialTypes.Remove("nexttoo");

                potentialTypes.Add("types");
            }


            if (potentialTypes == null || potentialTypes.Count == 0)
            {
                return names;
            }



            // Each term contributes zero or more type keys, in term order, and that order carries
            // through to the result.
            foreach (string type in potentialTypes)
            {
                List<string> potentialTypesForType = GetTypeFamily(type, phrase);
                if (potentialTypesForType != null && potentialTypesForType.Count > 0)
                {
                    types.AddRange(potentialTypesForType);
                }
                else  if (ATCController.orderedTypeNames.Contains(type))
                {
                    if (phrase.Contains(type + " aircraft"))
                    {
                        types.Add("user");
                    }
                }

            }

            
            // Several terms can map to the same key; for example "go" and "go to" both yield
            // directions.
            types = types.Distinct().ToList();

            // Terminal requests drop the fixes key.
            if (types.Contains("terminal"))
            {
                bool remFixes = types.Remove("fixes");
            }

            if (types.Contains("show.me"))
            {
                bool removedshowme = types.Remove("gates");                
                bool removedme = types.Remove("nexttollme");                
            }

            // The "where" key, which comes from "previous", suppresses the user and nexttollme
            // keys.
            if (types.Contains("where"))
            {                
                bool removedNext = types.Remove("nexttollme");
                bool removedUser = types.Remove("user");

            }


            // When a taxiway list is requested, the general taxi key from "taxiing" or "need" is
            // dropped.
            if (types.Contains("taxi"))
            {            

                if (types.Contains("taxiways.list"))
                {
                    bool removed = types.Remove("taxi");                
                }


            }

            if (types == null || types.Count == 0)
            {
                return names;
            }


            if (intents != null)
            {
                if (intents.Count > 0)
                {
                    // Each key selects the first definition whose Type matches exactly. Keys with
                    // no definition are skipped without error, so the result can be shorter than
                    // the key list.
                    foreach (string t in types)
                    {
                        
                        if (!string.IsNullOrEmpty(t))
                        {
                            var intentDef = intents.Where(i => i.Type == t).FirstOrDefault();
                            if (intentDef != null)
                            {
                                names.Add(intentDef);
                            }
                        }
                    }
                }
            }



            return names;

        }

            

        /// <summary>
        /// Maps one matched term to its intent type keys. A few cases also inspect the whole
        /// phrase: "parking" becomes stands only when "parking stand" is present, and "go" becomes
        /// location instead of directions when "near" appears anywhere in the phrase. An unlisted
        /// term gives an empty list unless the fallback below applies.
        /// </summary>
        private static List<string> GetTypeFamily(string type, string phrase)
        {

            var types = new List<string>();

            switch (type)
            {
                case "waypoint":
                case "waypoints":
                case "marker":
                case "obstructions":
                    types.Add("fixes");
                    break;

                case "previous":
                    types.Add("where");
                    break;

                case "next":
                    types.Add("nextfix");
                    break;

                case "ring":
                case "circle":
                    types.Add("radius");
                    break;

                case "circumference":
                    types.Add("rings");
                    break;

                case "gate":
                    types.Add("gates");
                    break;

                case "types":
                    types.Add("apprtype");
                    break;

                case "enemy":
                case "enemy plane":
                    types.Add("targets");
                    break;

                case "taxiways":
                case "taxiway":
                    types.Add("taxiways.list");
                    break;

                case "squawking":
                case "squawk code":
                case "squawk":
                    types.Add("transponder.code");
                    break;

                case "show":
                    types.Add("fix.count");
                    break;

                case "aircraft":
                    types.Add("aircrafts");
                    break;

                case "stand":
                    types.Add("stands");
                    break;

                case "parking":
                    if (phrase.Contains("parking stand", StringComparison.OrdinalIgnoreCase))
                    {
                        types.Add("stands");
                        break;
                    }
                    types.Add("gates");
                    break;

                case "display":
                case "show me":
                    types.Add("show.me");
                    break;

                case "square":
                    types.Add("grid");
                    break;

                case "holding":
                    types.Add("hold");
                    break;

                case "radio":
                    types.Add("frequency");
                    break;

                case "landmark":
                case "tracks":
                case "track":
                    types.Add("location");
                    break;

                // For the phrase "go near the gate", "near" is found, so this term gives location;
                // "go to the gate" gives directions here, and the separate "go to" term adds
                // location and directions as well.
                case "get":
                case "go":
                    if (phrase.Contains("near", StringComparison.OrdinalIgnoreCase))
                    {
                        types.Add("location");
                        break;
                    }
                    types.Add("directions");
                    break;

                case "hide":
                    types.Add("hideday");
                    break;

                // One term can expand to several keys, which are deduplicated later in
                // GetIntentDefs.
                case "concourse":
                case "terminals":
                    types.Add("terminal");
                    types.Add("gates");
                    break;

                case "concourses":
                    types.Add("terminal");
                    break;

                case "user plane":
                    types.Add("user");
                    break;

                case "left":
                case "right":
                    types.Add("turn");
                    break;

                case "holding short":
                    types.Add("hold.short");
                    break;

                case "taxiing":
                case "need":
                    types.Add("taxi");
                    break;

                case "waiting":
                case "stopping":
                    types.Add("wait");
                    break;

                case "go to":
                    types.Add("location");
                    types.Add("directions");
                    break;

                case "call":
                    types.Add("landing.call");
                    break;

                case "landmarks":
                    types.Add("location");
                    types.Add("turn");
                    types.Add("distance");
                    break;

                case "nexttoo":
                    types.Add("nexttollme");
                    break;

                case "landing":
                    types.Add("expectedapproach");
                    break;

                case "miles":
                case "nm":
                case "km":
                    types.Add("distance");
                    break;

                case "tk":
                    types.Add("tk.count");
                    break;

            }

            // Fallback for aircraft type names that no case above handles: they map to the user
            // intent, except a name equal to "helipad" ignoring case, which stays empty.
            if (types.Count == 0 && ATCController.orderedTypeNames.Contains(type))
            {
                if (type.ToLower() != "helipad")
                {
                    types.Add("user");
                }
            }

            return types;
        }

        /// <summary>
        /// Replaces any loaded list with the definitions from the IntentPatterns resource. Null
        /// array entries are then removed, so lookups by Type never meet a null element.
        /// </summary>
        public static void Init()
        {

           
            intents = JsonConvert.DeserializeObject<List<IntentDef>>(Resources.IntentPatterns.ToString());
             
            int removed = intents.RemoveAll(i => i == null);

        }

        /// <summary>
        /// A missing file is ignored, and whatever list was loaded before stays in place. Otherwise
        /// the file contents replace the current list, and null entries are removed as in Init.
        /// </summary>
        public static void InitFromFile(string path)
        {

            if (!File.Exists(path))
            {
                return;
            }

           
            intents = JsonConvert.DeserializeObject<List<IntentDef>>(File.ReadAllText(path));
           
            intents.RemoveAll(i => i == null);

        }



        /// <summary>
        /// The first call appends the aircraft type names, the "apprtypeneed" marker and the
        /// approach type names. Because "apprtypeneed" is then present, later calls skip this step,
        /// so the extra terms are added exactly once.
        /// </summary>
        private static List<string> GetTypes(string phrase)
        {

            if (!_terms.Contains("apprtypeneed"))
            {
                _terms.AddRange(ATCController.orderedTypeNames.Distinct().ToList());
                _terms.Add("apprtypeneed");
                _terms.AddRange(DataMgr.ApprTypePrecedence);
            }

            // Matching is by plain substring, so a term also matches inside longer words; Distinct
            // removes repeats such as "nm" and "km", which appear twice in the list.
            return _terms.Where(i => phrase.Contains(i, StringComparison.OrdinalIgnoreCase)).Distinct().ToList();
        }

    }
}
