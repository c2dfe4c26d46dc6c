/*
 * Event data that carries a single phrase string, which can still be changed after construction.
 */
using System;


namespace P2ADataLinq.Speech
{
    public class SayItEventArgs : EventArgs
    {
        public SayItEventArgs(string phrase)
        {
            Phrase = phrase;
        }

        string _phrase;

        public string Phrase { get { return _phrase; } set { _phrase = value; } }
    }
}
