/*
 * Declares one part of a partial class with a shared static counter and a parameterless
 * constructor.
 */
namespace P2ADataLinq.Data
{
    public partial class SpeechGenerator
    {
        /// <summary>
        /// Static, so all instances share this one value.
        /// </summary>
        private static int counter;
        public SpeechGenerator()
        {

        }
    }
}
