/*
 * Keeps static speech state for SpeechHelper, including a SayItValue list that only the class can
 * replace, and turns a heading in degrees into spoken clock-position text.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Speech.Synthesis;
using P2ADataLinq.Data;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
        private static bool _flag;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private static List<SayItValue> _SayItValues = new List<SayItValue>();
        public static List<SayItValue> SayItValues
        {
            get { return _SayItValues; }
            private set { _SayItValues = value; }
        }


        /// <summary>
        /// Uses 15-degree steps, two per clock hour, and rounds odd steps toward six o'clock: 45
        /// gives step 3 and hour 2, while 195 gives step 13 and hour 6.
        /// </summary>
        private static string HeadingToPhonetic(float heading)
        {
            int quadrant = (int)Math.Round(heading / 15f, 0);
            int hour = 0;

            if (quadrant == 0)
            {
                hour = 12;
            }
            else if (quadrant < 0)
            {
                // Wraps negative steps, so -30 gives step 22 and hour 11.
                quadrant += 24;
            }

            if (quadrant % 2 == 0)
            {
                hour = quadrant / 2;
            }
            else if (quadrant < 12)
            {
                hour = (quadrant + 1) / 2;
            }
            else
            {
                hour = (quadrant - 1) / 2;
            }

            // A step of 0 yields hour 0 here, and both 0 and 12 are spoken as twelve.
            if (hour == 0)
            {
                hour = 12;
            }
            return SpeechGenerator.GenerateMediumNumberPhonetic(hour) + "o'clock";
        }
    }
}
