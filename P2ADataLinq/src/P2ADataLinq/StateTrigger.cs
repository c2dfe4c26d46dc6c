/*
 * Pairs one flight state with one flight trigger in a mutable object whose two properties read and
 * write private fields directly.
 */
namespace P2ADataLinq
{
    public class StateTrigger
    {
        #region Private Fields

        private P2AEnums.FlightState _Status;

        private P2AEnums.FlightTrigger _TriggeredBy;

        #endregion Private Fields

        #region Public Constructors

        public StateTrigger() { }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// No check is made, so any FlightState value can be stored.
        /// </summary>
        public P2AEnums.FlightState State { get => _Status; set => _Status = value; }

        public P2AEnums.FlightTrigger Trigger { get => _TriggeredBy; set => _TriggeredBy = value; }

        #endregion Public Properties
    }
}
