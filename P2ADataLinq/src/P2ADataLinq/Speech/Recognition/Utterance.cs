/*
 * Holds one transcribed phrase with its capture time and raw audio bytes, and can wrap those bytes
 * in a WAV container. GetAudioWavStream hands the bytes to CreateWaveStream. That method puts a
 * 44-byte RIFF/WAVE header with 16 kHz, 16-bit mono PCM defaults in front of the bytes and returns
 * a rewound in-memory stream.
 */
using System;
using System.IO;
using NAudio.Wave;
using Newtonsoft.Json;
using P2ADataLinq.Speech.Recognition;
using P2ADataLinq.Speech.Recognition.ValueParsers;

namespace P2ADataLinq.Speech.Recognition;

public class Utterance
{
    public string Text { get; set; }       // Transcribed text
    public DateTime Timestamp { get; set; }// When it was spoken
    public byte[] AudioBytes { get; set; } // Actual audio bytes

    /// <summary>
    /// The name has one-second resolution, so two utterances stamped within the same second get the
    /// same file name.
    /// </summary>
    public string AudioFileName => $"utterance-{Timestamp:yyyyMMdd_HHmmss}.wav";

    public MemoryStream GetAudioWavStream()
    {
        var waveFormat = new WaveFormat(16000, 16, 1);
        return CreateWaveStream(AudioBytes);
    }

    // Create WAV header and wrap PCM audio
    private MemoryStream CreateWaveStream(byte[] pcmBytes, int sampleRate = 16000, short bitsPerSample = 16, short channels = 1)
    {
        // With the defaults, byteRate is 16000*1*16/8 = 32000 and blockAlign is 2 bytes per sample
        // frame.
        int byteRate = sampleRate * channels * bitsPerSample / 8;
        short blockAlign = (short)(channels * bitsPerSample / 8);
        int subchunk2Size = pcmBytes.Length;
        // chunkSize counts everything after the first 8 bytes, which is the 36 remaining header
        // bytes plus the PCM data, so 1000 PCM bytes give 1036.
        int chunkSize = 36 + subchunk2Size;

        var wavStream = new MemoryStream(44 + subchunk2Size);
        using (var writer = new BinaryWriter(wavStream, System.Text.Encoding.ASCII, true))
        {
            // RIFF header
            writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(chunkSize);
            writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVE"));

            // fmt subchunk
            writer.Write(System.Text.Encoding.ASCII.GetBytes("fmt "));
            writer.Write(16);             // Subchunk1Size for PCM
            writer.Write((short)1);       // AudioFormat = PCM
            writer.Write(channels);       // NumChannels
            writer.Write(sampleRate);     // SampleRate
            writer.Write(byteRate);       // ByteRate
            writer.Write(blockAlign);     // BlockAlign
            writer.Write(bitsPerSample);  // BitsPerSample

            // data subchunk
            writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
            writer.Write(subchunk2Size);  // Subchunk2Size = number of bytes of PCM data
            writer.Write(pcmBytes);
        }

        // Rewind so a reader starts at the header, not at the end where writing stopped.
        wavStream.Position = 0;
        return wavStream;
    }
}
