/*
 * Loads the Polly voice catalogue and turns it into the application's Voice list. The constructor
 * stores the access and secret keys in static properties, and PollyHelper.Speak reads those same
 * keys, so the last keys set apply to every client. LoadPollyVoices queries every voice, filters
 * it by language and by engine according to AppSettings, and fills both pollyVoices and Voices.
 * GetVoiceId loads the catalogue on first use and looks up a Polly voice by its id string.
 */
using Amazon;
using Amazon.Polly;
using Amazon.Polly.Model;
using A;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace P2ADataLinq.Speech
{
    public class PollyVoices
    {
        public PollyVoices(string AccessKey, string SecretKey)
        {
            accessKey = AccessKey;
            secretKey = SecretKey;
        }

        static string _accessKey;
        static string _secretKey;


        public static string accessKey { get { return _accessKey; } set { _accessKey = value; } }
        public static string secretKey { get { return _secretKey; } set { _secretKey = value; } }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();


        /// <summary>
        /// Voices is replaced before the request, so after any failure it is left empty.
        /// </summary>
        public void LoadPollyVoices(bool UseNonEnglishVoices = false)
        {
            
            try
            {
                Voices = new List<Voice>();

                AmazonPollyClient pollyClient = new AmazonPollyClient(new Amazon.Runtime.BasicAWSCredentials(accessKey, secretKey), RegionEndpoint.USWest1);
                DescribeVoicesRequest describeVoicesRequest = new DescribeVoicesRequest();
                describeVoicesRequest.IncludeAdditionalLanguageCodes = true;
                // A null LanguageCode applies no language filter, so every voice is returned.
                describeVoicesRequest.LanguageCode = null;
                DescribeVoicesResponse describeVoicesResponse = pollyClient.DescribeVoices(describeVoicesRequest);

                pollyVoices = new List<Amazon.Polly.Model.Voice>();

                List<Amazon.Polly.Model.Voice> working = new List<Amazon.Polly.Model.Voice>();

                if (UseNonEnglishVoices)
                {
                    working = describeVoicesResponse.Voices.Select(x => x).Distinct().OrderBy(v => v.LanguageName).ToList();
                    
                }
                else
                {
                    // Without non-English voices, only voices whose language code contains a fixed
                    // string are kept.
                    working = describeVoicesResponse.Voices.Where(v => v.LanguageCode.Value.Contains(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(690934))).Distinct().OrderBy(v => v.LanguageName).ToList();
                }

                if (AppSettings.UseStandardPollyVoices == false)
                {
                    // When both engine flags are off, the standard flag is switched on in
                    // AppSettings itself, so the change stays after this call.
                    if (AppSettings.UseNeuraldPollyVoices == false)
                    {
                        //if both neural and standard are off then use standard voices
                        AppSettings.UseStandardPollyVoices = true;
                    }
                }

                if (AppSettings.UseStandardPollyVoices)
                {
                    // Standard voices are added first and neural voices after them. A voice that
                    // supports both engines is therefore listed twice.
                    pollyVoices.AddRange(working.Where(v => v.SupportedEngines.Contains(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(690941))));

                }


                if (AppSettings.UseNeuraldPollyVoices)
                {
                    pollyVoices.AddRange(working.Where(v => v.SupportedEngines.Contains(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(690958))));

                }

                foreach (Amazon.Polly.Model.Voice pollyVoice in pollyVoices)
                {
                    // New voices start at volume 100, rate 100 and pitch 0, and that rate already
                    // lies inside the 20..200 range Speak allows. The display name is the voice
                    // name and its language name joined by a fixed separator.
                    var voice = new Voice() { type = VoiceType.Polly, Name = pollyVoice.Name, VoiceName = pollyVoice.Name + ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(9726) + pollyVoice.LanguageName, Volume = 100, Rate = 100, Pitch = 0, pollyVoiceIdValue = pollyVoice.Id.Value, LanguageCode = pollyVoice.LanguageCode.Value };

                    Voices.Add(voice);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124302) + ex.ToString());

                // The message shown depends on whether the lower-cased exception text contains a
                // fixed string.
                if (ex.Message.ToLower().Contains(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124381)))
                {
                    MessageBoxResult result = MessageBox.Show(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124412));
                }
                else
                {
                    MessageBoxResult result = MessageBox.Show(ccfbe070562bdecd7818395637032dc40.cc97828ee225aff5703698cdaf12b4cb0(124734));
                }

                Voices.Clear();
            }
        }

        /// <summary>
        /// Loads the catalogue with English-only filtering if nothing has been loaded yet. If the
        /// load fails before pollyVoices is assigned, it returns null.
        /// </summary>
        public Amazon.Polly.VoiceId GetVoiceId(string IdValue)
        {
            if(pollyVoices == null)
            {
                LoadPollyVoices();
            }

            if (pollyVoices == null)
            {
                return null;
            }

            // For a voice listed under both engines, the first match is used.
            var pollyVoice = pollyVoices.Where(v => v.Id.Value == IdValue).FirstOrDefault();

            if (pollyVoice != null)
            {
                return pollyVoice.Id;
            }

            return null;
        }

        public List<Voice> Voices;
        public List<Amazon.Polly.Model.Voice> pollyVoices;

    }
}
