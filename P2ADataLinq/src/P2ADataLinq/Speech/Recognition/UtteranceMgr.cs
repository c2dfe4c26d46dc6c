/*
 * Keeps spoken utterances in two ways. An in-memory list is filled by Capture and saved or
 * reloaded as one indented JSON array. An append-only log file receives each utterance from
 * CaptureAppend as a 4-byte length followed by its UTF-8 JSON, and GetUtterancesJson reads that
 * log back record by record. LoadFromFile also writes each loaded utterance's audio to its own WAV
 * file. The list is instance state, while the log path comes from AppSettings.
 */
using System.Collections.Generic;
using System.IO;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using Newtonsoft.Json;
using System.Text;
using System.Speech.Synthesis;
using System.Speech.Recognition;
using NAudio.Gui;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using NAudio.Wave;
using Newtonsoft.Json;
using static P2ADataLinq.Speech.Recognition.RecognizedIntent;

namespace P2ADataLinq.Speech.Recognition;

public class UtteranceMgr()
{
    /// <summary>
    /// Only Capture, LoadFromFile and GetUtterancesJson00 touch this list; the static methods never
    /// read or write it.
    /// </summary>
    private List<Utterance> utterances = new List<Utterance>();

    public void Capture(SpeechRecognizedEventArgs e)
    {
        using var ms = new MemoryStream();
        e.Result.Audio.WriteToAudioStream(ms); // Copy audio to memory

        var utterance = new Utterance
        {
            Text = e.Result.Text,
            Timestamp = DateTime.Now,
            AudioBytes = ms.ToArray()
        };

        utterances.Add(utterance);
    }

    /// <summary>
    /// Appends the phrase to the utterance log. A typed (emulated) phrase has no audio and is kept
    /// with empty AudioBytes.
    /// </summary>
    public static void CaptureAppend(SpeechRecognizedEventArgs e)
    {
        using var ms = new MemoryStream();
        e.Result.Audio?.WriteToAudioStream(ms);

        var utterance = new Utterance
        {
            Text = e.Result.Text,
            Timestamp = DateTime.Now,
            AudioBytes = ms.ToArray()
        };

        AppendUtterance(utterance);
    }

    static void AppendUtterance(Utterance u)
    {
        string json = JsonConvert.SerializeObject(u);
        byte[] data = Encoding.UTF8.GetBytes(json);

        // BitConverter uses the machine's byte order, so the reader must decode the 4-byte prefix
        // with the same order it was written in.
        byte[] lengthPrefix = BitConverter.GetBytes(data.Length);
        // FileMode.Append creates the log if it is missing, and the file is opened and closed on
        // each call, so every record is written independently.
        using var fs = new FileStream(AppSettings.UtterenceLogFileName, FileMode.Append, FileAccess.Write);
        fs.Write(lengthPrefix, 0, lengthPrefix.Length);
        fs.Write(data, 0, data.Length);
    }

    public static List<Utterance> GetUtterancesJson(string fileName)
    {
        var utterances = new List<Utterance>();

        using var fs = new FileStream(fileName, FileMode.Open);
        // Each loop consumes one record, a 4-byte length and then that many JSON bytes, so a
        // 50-byte record advances Position by 54.
        while (fs.Position < fs.Length)
        {
            var lenBytes = new byte[4];
            fs.Read(lenBytes, 0, 4);
            int len = BitConverter.ToInt32(lenBytes, 0);

            var json = new byte[len];
            fs.Read(json, 0, len);

            string jsonStr = Encoding.UTF8.GetString(json);
            utterances.Add(JsonConvert.DeserializeObject<Utterance>(jsonStr));
        }

        return utterances;
    }

    List<Utterance> GetUtterancesJson00(string fileName)
    {
        // Replaces the instance list with what the file holds, discarding anything captured
        // before.
        utterances = new List<Utterance>();

        using (var fs = new FileStream(fileName, FileMode.Open))
        {
            while (fs.Position < fs.Length)
            {
                // Read 4-byte length prefix
                byte[] lenBytes = new byte[4];
                int bytesReadForLen = fs.Read(lenBytes, 0, 4);
                int messageLength = BitConverter.ToInt32(lenBytes, 0);

                // Read message bytes
                byte[] messageBytes = new byte[messageLength];
                int bytesRead = fs.Read(messageBytes, 0, messageLength);

                // Deserialize
                string json = Encoding.UTF8.GetString(messageBytes);
                utterances.Add(JsonConvert.DeserializeObject<Utterance>(json));
            }
        }
        return utterances;
    }

    public void SaveToFile(string fileName)
    {
        // Newtonsoft writes byte[] as a Base64 string, so AudioBytes round-trips through the JSON
        // text.
        string json = JsonConvert.SerializeObject(utterances, Newtonsoft.Json.Formatting.Indented);
        File.WriteAllText(fileName, json);
    }

    public void LoadFromFile(string fileName)
    {
        // Reads the utterances from fileName; each one's audio is written to its own numbered WAV file beside it.
        var json = File.ReadAllText(fileName);
        utterances = JsonConvert.DeserializeObject<List<Utterance>>(json);
        int index = 0;

        foreach (var u in utterances)
        {
            // Each pass writes a separate file, numbered by the utterance's position in the list.
            using var writer = new WaveFileWriter(Path.ChangeExtension(fileName, null) + "_" + index++ + ".wav", new WaveFormat(16000, 16, 1));
            writer.Write(u.AudioBytes, 0, u.AudioBytes.Length);
        }
    }
}
