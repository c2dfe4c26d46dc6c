/*
 * Stores settings as child elements under a Settings root in one XML file, held in a static
 * XmlDocument. Init records the path and loads the file. GetProperty reads a child's text.
 * SetProperty creates or updates a child and then rewrites the whole file through Save.
 * GetBooleanValue builds on GetProperty but first checks AppSetngs, a list this class never fills.
 */
using P2ADataLinq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;

namespace WelmeDor.Utilities
{
    public class Settings
    {

        public static List<AppSetng> AppSetngs = new List<AppSetng>();

        public static event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The event is static, so the sender is always null and subscribers rely on the property
        /// name alone.
        /// </summary>
        public static void RaisePropertyChanged(string PropertyName)
        {
            PropertyChanged?.Invoke(null, new PropertyChangedEventArgs(PropertyName));
        }

        static XmlDocument settings;
        static string settingsFile;

        public static bool Init(string FileName)
        {
            settingsFile = FileName;

            if (File.Exists(settingsFile))
            {
                // If Load throws, settings stays as the new empty document, so later reads return
                // an empty string.
                try { settings = new XmlDocument(); settings.Load(settingsFile); return true; }
                catch (Exception) { return false; }
            }
            else return false;
        }

        public static string GetProperty(string name)
        {
            if (settings == null) return "";
            XmlNode node = settings.SelectSingleNode("Settings/" + name);
            if (node == null) return "";
            return node.InnerText;

        }
        /// <summary>
        /// name serves both as an XPath step and as a new element's name, so it must be a valid XML
        /// name.
        /// </summary>
        public static void SetProperty(string name, string value)
        {
            if (settings == null) settings = new XmlDocument();
            XmlNode node = settings.SelectSingleNode("/Settings/" + name);
            if (node != null) node.InnerText = value;
            else
            {
                if (settings.SelectSingleNode("/Settings") == null)
                {
                    XmlNode rootNode = settings.CreateNode(XmlNodeType.Element, "Settings", null);
                    settings.AppendChild(rootNode);
                }
                node = settings.CreateNode(XmlNodeType.Element, name, null);
                node.InnerText = value;

                settings.DocumentElement.SelectSingleNode("/Settings").AppendChild(node);
            }
            Save();
        }


        public static void Save()
        {
            try
            {
                // A missing folder is created first. A failing save, including one made before
                // Init sets a path, is silently ignored.
                string path = Path.GetDirectoryName(settingsFile);
                if (!string.IsNullOrEmpty(path) && !Directory.Exists(path))
                    Directory.CreateDirectory(path);
                settings.Save(settingsFile);
            }
            catch (Exception)
            {
            }
        }





        public static bool GetBooleanValue(string key, bool DefaultValue = false)
        {
            // While AppSetngs is empty, the default is returned even if the file holds the key.
            // Otherwise "True" in any letter case gives true, other non-empty text gives false,
            // and missing text gives the default.
            if (AppSetngs.Count == 0) { return DefaultValue; }
            var value = GetProperty(key);
            if (value != null)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    return value.ToLower() == "true" ? true : false;
                }
                else
                {
                    return DefaultValue;
                }
            }
            else
            {
                return DefaultValue;
            }
        }
    }
}
