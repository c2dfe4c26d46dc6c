/*
 * Plain data holder that ties a controller type and speech interaction type to a subject string,
 * through get/set properties with no checks.
 */
using P2ADataLinq.P2AEnums;

namespace P2ADataLinq
{
	public class ControllerInteractionSubject
	{
		private ATCCtlrType _ctlrType;
		private SpeechInteractionType _interactionType;
		/// <summary>
		/// Stays null until assigned, since no constructor sets it.
		/// </summary>
		private string _subject;

		public ATCCtlrType CtlrType { get => _ctlrType; set => _ctlrType = value; }
		public string Subject { get => _subject; set => _subject = value; }
		public SpeechInteractionType InteractionType { get => _interactionType; set => _interactionType = value; }
	}
}
