/*
 * Holds an intent definition (rule id, type, one pattern, named patterns) and a Json.NET converter
 * for it. Reading loads the whole JSON object, accepts it only if it has a "rule" or "patterns"
 * key, then fills a new IntentDef through the same serializer. Writing serializes the value back
 * through a JObject.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace P2ADataLinq.Speech.Recognition.Intent
{
    public class IntentDef
    {
        private string _ruleId;

        /// <summary>
        /// Starts null, unlike Type and Pattern, which start empty.
        /// </summary>
        private Dictionary<string, string> _patterns;

        private string _type = string.Empty;

        private string _pattern = string.Empty;

        public IntentDef()
        {

        }

        public string RuleId
        {
            get {return _ruleId;}
            set {_ruleId=value;}
        }

        public string Type
        {
            get {return _type;}
            set {_type=value;}
        }

        public string Pattern
        {
            get {return _pattern;}
            set {_pattern=value;}
        }

        public Dictionary<string,string> Patterns
        {
            get {return _patterns;}
            set {_patterns=value;}
        }
    }

    public class IntentConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IntentDef);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject obj = JObject.Load(reader);

            // Both keys lead to the same result; an object with neither, such as {"type":"x"},
            // throws.
            if (obj["rule"] != null)
                return PopulateNew(obj, serializer);
            else if (obj["patterns"] != null)
                return PopulateNew(obj, serializer);
            else
                throw new JsonSerializationException("Unexpected JSON format");
                
        }

        private static IntentDef PopulateNew(JObject obj, JsonSerializer serializer)
        {
            IntentDef def = new IntentDef();
            using (JsonReader objReader = obj.CreateReader())
            {
                // Fills the fresh instance in place, so keys missing from the JSON keep their
                // defaults.
                serializer.Populate(objReader, def);
            }
            return def;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The JObject is built with a default serializer, not the one passed in, then written
            // out.
            JObject.FromObject(value).WriteTo(writer);

        }
    }
}
