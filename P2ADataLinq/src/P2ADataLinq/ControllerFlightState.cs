/*
 * Plain data holder that links a controller type and flight state to the options offered to the
 * pilot, through get/set properties with no checks.
 */
using P2ADataLinq.Speech;
using System.Collections.Generic;
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
	public class ControllerFlightState
	{
		private ATCCtlrType _ctlrType;
		private FlightState _fltState;
		/// <summary>
		/// Starts as an empty list rather than null, though the setter can replace it with
		/// anything, including null.
		/// </summary>
		private List<ATCInteractionOption> _pilotOptions = new List<ATCInteractionOption>();

		public ControllerFlightState()
		{
		}

		public ATCCtlrType CtlrType { get => _ctlrType; set => _ctlrType = value; }
		public FlightState FltState { get => _fltState; set => _fltState = value; }
        public List<ATCInteractionOption> PilotOptions { get => _pilotOptions; set => _pilotOptions = value; }
    }
}
