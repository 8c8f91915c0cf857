/*
 * Three enumerations with explicit integer values starting at zero, so each member keeps its
 * number even if members are reordered.
 */
namespace CallSMSBlocker.Filter
{
	// Helper Enums
	public enum eActionMode
	{
		AcceptAll		= 0,
		RejectAll		= 1,
		AcceptFromList	= 2,
		RejectFromList	= 3,
		AcceptOnlyContacts = 4
	}

	public enum eResponseAction
	{
		HangUp				= 0,
		Mute				= 1,
		SMSReply			= 2

	}

	public enum eResponseActionSMS
	{
		MoveToDeletedFolder	= 0,
		MoveToBlockedFolder	= 1,
		Reject				= 2,
		SMSReply			= 3,
		Mute				= 4
	}

}
