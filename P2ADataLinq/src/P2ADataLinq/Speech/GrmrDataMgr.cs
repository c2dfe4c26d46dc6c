/*
 * Keeps the grammar phrase list in memory, loading it by XML deserialization from a fixed file
 * under the user's roaming application-data folder and writing it back through SaveGrmrData. Every
 * lookup filters the shared GrmrDataItems list by phrase name, interaction type or controller
 * type. Each lookup first reloads from disk when the list is null or empty. NewItem, DeleteItem
 * and RemovesItem change only the in-memory list, so their changes persist only after a later
 * save.
 */
using P2ADataLinq.DataModel;
using P2ADataLinq.P2AEnums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace P2ADataLinq.Speech
{
    public class GrmrDataMgr
    {
        /// <summary>
        /// Shared, publicly writable list that every lookup filters; a reload replaces it
        /// wholesale.
        /// </summary>
        public List<GrammarData> GrmrDataItems = new List<GrammarData>();

        private string m_FilePath;

        internal OptionsMgrData OptionsData;

        public GrmrDataMgr()
        {
            _GrmrDataMgrCtor();
        }

        /// <summary>
        /// A missing file and any exception while reading or deserializing both leave an empty list
        /// rather than propagating the error.
        /// </summary>
        private void _GrmrDataMgrCtor()
        {
            m_FilePath = Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + "\\VELVATRO OPS\\Controller Voice\\GrmrData.xml";
            if (File.Exists(m_FilePath))
            {
                try
                {
                    FileStream myFileStream;
                    // FileShare.ReadWrite lets the file be opened even while another handle holds
                    // it open for writing.
                    myFileStream = new FileStream(m_FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

                    XmlSerializer ser = new XmlSerializer(typeof(List<GrammarData>));
                    GrmrDataItems = (List<GrammarData>)ser.Deserialize(myFileStream);
                    myFileStream.Close();
                    myFileStream.Dispose();
                }
                catch (Exception)
                {
                    GrmrDataItems = new List<GrammarData>();
                }
            }
            else
            {
                GrmrDataItems = new List<GrammarData>();
            }

        }
        /// <summary>
        /// Creates the folder if needed, then overwrites the file with the current list; unlike
        /// loading, exceptions here reach the caller.
        /// </summary>
        public void SaveGrmrData()
        {
            string folderName = System.IO.Path.GetDirectoryName(m_FilePath);
            if (!Directory.Exists(folderName))
            {

                // Try to create the directory.
                Directory.CreateDirectory(folderName);
            }
            StreamWriter myWriter = new StreamWriter(m_FilePath);
            XmlSerializer mySerializer = new XmlSerializer(GrmrDataItems.GetType());
            mySerializer.Serialize(myWriter, GrmrDataItems);
            myWriter.Close();
        }

        /// <summary>
        /// Because an empty list triggers a reload, removing every item and then calling any getter
        /// brings back the saved file's contents.
        /// </summary>
        public List<GrammarData> GetAllGrmrDataItems()
        {
            if (GrmrDataItems == null || GrmrDataItems.Count == 0)
            {
                _GrmrDataMgrCtor();
            }
            return GrmrDataItems;

        }

        /// <summary>
        /// Returns a List&lt;GrammarData&gt; typed as object, holding the items whose
        /// AllowedControllerTypes contain the given controller type.
        /// </summary>
        public object GetGrmrDataItems(P2AEnums.ATCCtlrType CtlrType)
        {
            if (GrmrDataItems == null || GrmrDataItems.Count == 0)
            {
                _GrmrDataMgrCtor();
            }
            return GrmrDataItems.Where(s => s.AllowedControllerTypes.Contains(CtlrType)).ToList();
        }

        public GrammarData GetGrmrDataItem(string PhraseName)
        {
            if (GrmrDataItems == null || GrmrDataItems.Count == 0)
            {
                _GrmrDataMgrCtor();
            }
            // Null and empty names count as equal on both sides; only the first match is returned,
            // or null when none matches.
            return GrmrDataItems.Where(s => (s.PhraseName ?? "") == (PhraseName ?? "")).FirstOrDefault();
        }
        public List<GrammarData> GetGrmrPhrases(P2AEnums.SpeechInteractionType Type, string PhraseName)
        {
            if (GrmrDataItems == null || GrmrDataItems.Count == 0)
            {
                _GrmrDataMgrCtor();
            }
            // Unlike the other filters, this one skips null entries in the list.
            return GrmrDataItems.Where(s => (s != null && s.Type == Type && (s.PhraseName ?? "") == (PhraseName ?? ""))).ToList();
        }
        public List<string> GetPhrases(P2AEnums.SpeechInteractionType Type, string PhraseName)
        {
            if (GrmrDataItems == null || GrmrDataItems.Count == 0)
            {
                _GrmrDataMgrCtor();
            }
            return GrmrDataItems.Where(s => s.Type == Type && (s.PhraseName ?? "") == (PhraseName ?? "")).Select(x => x.Phrase).ToList();
        }
        public List<GrammarData> GetGrmrPhrases(P2AEnums.ATCCtlrType CtlrType, P2AEnums.SpeechInteractionType Type, string PhraseName)
        {
            if (GrmrDataItems == null || GrmrDataItems.Count == 0)
            {
                _GrmrDataMgrCtor();
            }
            return GrmrDataItems.Where(s => s.AllowedControllerTypes.Contains(CtlrType) && s.Type == Type && (s.PhraseName ?? "") == (PhraseName??"")).ToList();
        }

        /// <summary>
        /// Get-or-create: an existing item with this name is returned unchanged, otherwise a new
        /// item is added to the list without saving.
        /// </summary>
        public GrammarData NewItem(string PhraseName)
        {
            GrammarData NewGrammarData = GetGrmrDataItem(PhraseName);
            if (NewGrammarData == null)
            {
                NewGrammarData = new GrammarData();
                NewGrammarData.PhraseName = PhraseName;
                GrmrDataItems.Add(NewGrammarData);
                return NewGrammarData;
            }
            else
            {
                return NewGrammarData;
            }

        }

        /// <summary>
        /// Removes only the first item that matches by name, using the same null-equals-empty rule;
        /// returns false when nothing matches.
        /// </summary>
        public bool DeleteItem(string PhraseName)
        {
            var ToDelete = GetGrmrDataItem(PhraseName);
            if (ToDelete == null)
            {
                return false;
            }
            else
            {
                GrmrDataItems.Remove(ToDelete);
                return true;
            }
        }
        public void RemovesItem(GrammarData Item)
        {
            GrmrDataItems.Remove(Item);
        }
    }
}
