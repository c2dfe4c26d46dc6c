using NLog;
using P2ADataLinq.Data;

namespace P2ADataLinq
{
    public partial class FlightStateMgr
    {
        #region Public Events

        /// <summary>
        /// A new state has been entered
        /// </summary>
        public delegate void StateChangedEventHandler(P2AEnums.FlightState OldState, P2AEnums.FlightState NewState);

        #endregion Public Events
    }
}
