// Stand-in for AWSSDK.Polly (not served by any registry here), a client of a cloud speech
// service. Plain: it makes no network call. DescribeVoices returns no voices, and SynthesizeSpeech
// refuses with an AmazonServiceException, since no speech can be made without the service.
// Credentials and regions come from the real AWSSDK.Core package.
using System;
using System.Collections.Generic;
using System.IO;
using Amazon.Polly.Model;
using Amazon.Runtime;

namespace Amazon.Polly
{
    public class AmazonPollyClient : IDisposable
    {
        /// <summary>
        /// The credentials and region are dropped here, so nothing is stored or checked, while the
        /// SDK's client signs each request with them for that region.
        /// </summary>
        public AmazonPollyClient(AWSCredentials credentials, RegionEndpoint region) { }

        public DescribeVoicesResponse DescribeVoices(DescribeVoicesRequest request) => new DescribeVoicesResponse { Voices = new List<Voice>() };

        public SynthesizeSpeechResponse SynthesizeSpeech(SynthesizeSpeechRequest request) =>
            throw new AmazonServiceException("Speech synthesis needs the cloud service, which this build does not call.");

        public void Dispose() { }
    }

    public class VoiceId : ConstantClass
    {
        public VoiceId(string value) : base(value) { }

        public static implicit operator VoiceId(string value) => value == null ? null : new VoiceId(value);
    }

    public class LanguageCode : ConstantClass
    {
        private LanguageCode(string value) : base(value) { }
    }

    public class Engine : ConstantClass
    {
        public static readonly Engine Standard = new Engine("standard");

        public Engine(string value) : base(value) { }
    }

    public class OutputFormat : ConstantClass
    {
        public static readonly OutputFormat Mp3 = new OutputFormat("mp3");

        public OutputFormat(string value) : base(value) { }
    }

    public class TextType : ConstantClass
    {
        public static readonly TextType Ssml = new TextType("ssml");

        public TextType(string value) : base(value) { }
    }
}

namespace Amazon.Polly.Model
{
    public class DescribeVoicesRequest
    {
        public bool IncludeAdditionalLanguageCodes { get; set; }
        public LanguageCode LanguageCode { get; set; }
    }

    public class DescribeVoicesResponse
    {
        public List<Voice> Voices { get; set; }
    }

    public class Voice
    {
        public VoiceId Id { get; set; }
        public string Name { get; set; }
        public LanguageCode LanguageCode { get; set; }
        public string LanguageName { get; set; }
        public List<string> SupportedEngines { get; set; }
    }

    public class SynthesizeSpeechRequest
    {
        public string Text { get; set; }
        public OutputFormat OutputFormat { get; set; }
        public VoiceId VoiceId { get; set; }
        public Engine Engine { get; set; }
        public TextType TextType { get; set; }
    }

    public class SynthesizeSpeechResponse
    {
        public Stream AudioStream { get; set; }
    }
}
