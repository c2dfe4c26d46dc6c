/*
 * Keeps static, process-wide settings in one XML document whose root element is
 * Project2ATCSettings. Init records the file path and loads the document. GetProperty reads a
 * direct child of the root by element name. SetProperty creates the root or child when it is
 * missing and then writes the whole file at once through Save. Every caller shares these static
 * fields, and no method here raises PropertyChanged by itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;

namespace P2ADataLinq.Utilities
{
    public class Settings
    {
        public static event PropertyChangedEventHandler PropertyChanged;
        private static XmlDocument SettingsDoc;
        public static List<AppSetng> AppSetngs = new List<AppSetng>();
        private static string strSettingFile;

        /// <summary>
        /// The sender is null because the event is static. The handler is copied to a local first,
        /// so an unsubscribe between the check and the call cannot leave a null delegate to invoke.
        /// </summary>
        public static void RaisePropertyChanged(string PropertyName)
        {
            var handler = PropertyChanged;
            if (handler == null)
                return;
            handler(null, new PropertyChangedEventArgs(PropertyName));
        }
        /// <summary>
        /// Loads the settings file
        /// </summary>
        public static bool Init(string FileName)
        {
            strSettingFile = FileName;
            if (File.Exists(strSettingFile))
            {
                try
                {
                    SettingsDoc = new XmlDocument();
                    // With no resolver, external DTDs and entities are not fetched while the file
                    // loads.
                    SettingsDoc.XmlResolver = null;
                    SettingsDoc.Load(strSettingFile);
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// The name is placed into an XPath expression, so GetProperty("Theme") selects
        /// /Project2ATCSettings/Theme. If the document or node is missing, the result is "" rather
        /// than null.
        /// </summary>
        public static string GetProperty(string name)
        {
            if (SettingsDoc == null)
            { return ""; }
            XmlNode NmActivityIcon = SettingsDoc.SelectSingleNode("/Project2ATCSettings/" + name);
            if (NmActivityIcon == null)
            {
                return "";
            }
            return NmActivityIcon.InnerText;
        }
        public static void SetProperty(string name, string value)
        {
            if (SettingsDoc == null)
                SettingsDoc = new XmlDocument();

            XmlNode NmActivityIcon = SettingsDoc.SelectSingleNode("/Project2ATCSettings/" + name);
            if (NmActivityIcon != null)
            {
                NmActivityIcon.InnerText = value;
            }
            else
            {
                if (SettingsDoc.SelectSingleNode("/Project2ATCSettings") == null)
                {
                    XmlNode NodeRoot = SettingsDoc.CreateNode(XmlNodeType.Element, "Project2ATCSettings", null);
                    SettingsDoc.AppendChild(NodeRoot);
                }
                NmActivityIcon = SettingsDoc.CreateNode(XmlNodeType.Element, name, null);
                NmActivityIcon.InnerText = value;
                SettingsDoc.DocumentElement.SelectSingleNode("/Project2ATCSettings").AppendChild(NmActivityIcon);
            }
            Save();
        }
        /// <summary>
        /// The directory is created first, since the file cannot be saved into a folder that does
        /// not exist. Exceptions are swallowed, so a failed write leaves the change only in memory.
        /// </summary>
        public static void Save()
        {
            //save
            try
            {
                string strDirectory = Path.GetDirectoryName(strSettingFile);
                if (!string.IsNullOrEmpty(strDirectory) && !Directory.Exists(strDirectory))
                {
                    DirectoryInfo di = Directory.CreateDirectory(strDirectory);
                }
                SettingsDoc.Save(strSettingFile);
            }
            catch (System.Exception ex)
            {
            }
        }
        /// <summary>
        /// Returns DefaultValue whenever AppSetngs is empty, whatever the XML holds. Otherwise
        /// "True" in any letter case gives true, any other non-empty text such as "yes" gives
        /// false, and empty text gives DefaultValue.
        /// </summary>
        public static bool GetBooleanValue(string key, bool DefaultValue = false)
        {
            if (AppSetngs.Count == 0)
                return DefaultValue;
            var valuetoCheck = GetProperty(key);
            if (valuetoCheck != null)
            {
                if (!string.IsNullOrEmpty(valuetoCheck))
                {
                    return valuetoCheck.ToLower() == "true" ? true : false;
                }
                else
                    return DefaultValue;
            }
            else
                return DefaultValue;
        }
    }
}
