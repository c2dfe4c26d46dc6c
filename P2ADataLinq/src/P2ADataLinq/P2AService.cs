/*
 * Holds plain data: an AI traffic status paired with controller types, and a speech interaction
 * type with its subject and the controller types it covers.
 */
using System.Collections.Generic;
using FSUIPC;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
    public class PreferredAICtlrType
    {
        private AITrafficStatus state;
        /// <summary>
        /// Starts empty, so it is never null unless the setter assigns null.
        /// </summary>
        private List<ATCCtlrType> controllerTypes = new List<ATCCtlrType>();

        public AITrafficStatus State
        {
            get { return state; }
            set { state = value; }
        }

        public List<ATCCtlrType> ctlrTypes
        {
            get { return controllerTypes; }
            set { controllerTypes = value; }
        }
    }

    public class ValidControllerInteraction
    {
        public List<ATCCtlrType> CtlrTypes = new List<ATCCtlrType>();
        public SpeechInteractionType InteractionType;
        public string Subject;
        public bool AllCtlrs;
    }
}
