/*
 * Plain value types with public fields: a set of device and subscriber text fields, and a phone
 * address that pairs an AddressType with its text. AddressType numbers are explicit, with zero
 * meaning Unknown.
 */
using System.Windows.Forms;
using TapiInterface.Tapi;

namespace CallSMSBlocker.Filter
{
	// Helper Structs
	public struct DevInfo
	{
		public string Manufacture;
		public string Model;
		public string Revision;
		public string SerialNumber;
		public string SubscriberNumber;
		public string OperatorName;
		public string SystemType;
	}
	public enum AddressType
	{
		  Unknown               = 0
		, International         = 1
		, National              = 2
		, NetworkSpecific       = 3
		, Subscriber            = 4
		, Alphanumeric          = 5
		, Abbreviated           = 6
	}

	public struct PhoneAddress
	{
		public AddressType AddressType;
		public string Address;
	}	

}
