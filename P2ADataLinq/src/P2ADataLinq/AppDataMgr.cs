using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace P2ADataLinq
{
    /// <summary>
    /// The program's own settings store: one XML file of key/value pairs (AppSettings.xml in
    /// DataFolder). Values are kept as invariant-culture text; GetValue hands a value back in the
    /// type of the default it is given, so (double)GetValue(key, 700d) and (int)GetValue(key, 12)
    /// work whatever numeric type was saved. SetValue changes memory only unless asked to save.
    /// </summary>
    public static class AppDataMgr
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        /// <summary>The folder of the settings file; Init sets it to LocalAppData\appName when unset.</summary>
        public static string DataFolder { get; set; }

        public static string SettingsFile => Path.Combine(DataFolder ?? "", "AppSettings.xml");

        /// <summary>Clears the values in memory and reads the settings file, if there is one.</summary>
        public static void Init(string appName)
        {
            if (string.IsNullOrEmpty(DataFolder))
                DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), appName);
            lock (values)
            {
                values.Clear();
                if (!File.Exists(SettingsFile)) return;
                try
                {
                    foreach (XElement e in XDocument.Load(SettingsFile).Root.Elements("Setting"))
                        values[(string)e.Attribute("Key")] = e.Value;
                }
                catch (Exception ex)
                {
                    logger.Error("AppDataMgr.Init: cannot read " + SettingsFile + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// The stored value converted to the type of defaultValue (text when defaultValue is null),
        /// or defaultValue when the key is missing or its text does not convert.
        /// </summary>
        public static object GetValue(string key, object defaultValue = null)
        {
            string text;
            lock (values)
                if (!values.TryGetValue(key, out text)) return defaultValue;
            if (defaultValue == null || defaultValue is string) return text;
            try
            {
                Type type = defaultValue.GetType();
                if (type.IsEnum) return Enum.Parse(type, text, true);
                if (type == typeof(Guid)) return Guid.Parse(text);
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public static bool GetBooleanValue(string key, bool defaultValue = false) => (bool)GetValue(key, defaultValue);

        public static void SetValue(string key, object value, bool save = false)
        {
            string text = value is double || value is float ? ((IFormattable)value).ToString("R", CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
            lock (values) values[key] = text;
            if (save) SaveAppSettings();
        }

        public static void SetBooleanValue(string key, bool value, bool save = false) => SetValue(key, value, save);

        /// <summary>Writes every value to the settings file, creating its folder if needed.</summary>
        public static void SaveAppSettings()
        {
            try
            {
                XElement root;
                lock (values)
                    root = new XElement("AppSettings", values.OrderBy(kv => kv.Key, StringComparer.Ordinal)
                        .Select(kv => new XElement("Setting", new XAttribute("Key", kv.Key), kv.Value)));
                Directory.CreateDirectory(DataFolder);
                new XDocument(root).Save(SettingsFile);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                logger.Error("AppDataMgr.SaveAppSettings: cannot write " + SettingsFile + ": " + ex.Message);
            }
        }
    }
}
