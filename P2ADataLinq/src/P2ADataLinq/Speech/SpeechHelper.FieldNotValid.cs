using P2ADataLinq.Data;
using P2ADataLinq.Utilities;

namespace P2ADataLinq.Speech
{
    public partial class SpeechHelper
    {
   
        /// <summary>
        /// Appends a "not valid" clause naming the field to all four phrase texts of the exchange.
        /// It only adds to what is already there, so the phrases must already hold the call text.
        /// </summary>
        static internal void AddFieldNotRecognized(ref SpeechExchange ex, string field = "field")
        {

            ex.InitialPhrase+= ", \"" + field + "\" is not valid.";
            ex.DisplayPhrase += ", \"" + field + "\" is not valid.";
            ex.ResponsePhrase+= " the \"" + field + "\" is not valid.";
            ex.DisplayResponsePhrase+= " the \"" + field + "\" is not valid.";
        }
        /// <summary>
        /// Generates the runway position call and the ResponsePhrase when some field Title is not recognized.
        /// </summary>
        /// <param name="ex">the SpeechExchange the initial phrase and response phrase will be saved in</param>
        /// <param name="field">The missing or not recognized field, like "Airport". Come in handy in response sentences.</param>
        static internal void RunwayAirportDestNotValid(ref SpeechExchange ex, string field = "Airport")
        {
            // Must run first: AddFieldNotRecognized only appends, so the runway position call has
            // to be written before the clause is added.
            RunwayPositionCall(ref ex, ATCMgr.AssignedApproach, field);
            AddFieldNotRecognized(ref ex, field);
      
        }
    }
}
