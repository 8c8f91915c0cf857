using System.Runtime.InteropServices;

namespace TapiInterface.Tapi
{
	//////////////////////////////////////////////////////////////////////////////////////
	// From cellcore.h
	//////////////////////////////////////////////////////////////////////////////////////

	// Cellular Data Compression info structure
    public struct CELLDATACOMPINFO
    {
        // Specfies allowed compression Data directions
        // (either TX (Transmit/Send from Terminal) or
        // RX (Receive by Terminal))
        public int dwDirection;
        // If dwDirection includes TX (0x00000001) then this
        // entry specifies if TX compression is required.
        // Similarly if dwDirection includes
        // RX (0x00000002) then this entry specifies if RX
        // compression is required.
        public int dwRequired;
        // Specifies the number of dictionary entries allowed
        public int dwMaxDictEntries;
        // Specifies the maximum length of dictionary entry
        public int dwMaxStringLength;
    }

	//////////////////////////////////////////////////////////////////////////////////////
	// From tapi.h
	//////////////////////////////////////////////////////////////////////////////////////

	// Set Caller ID OPTIONS, for use with SetCallerIDOptions
    public enum CALLER_ID_OPTIONS
    {
        // Apply default value set by carriers
        DEFAULT			= 0,
        // Block outgoing Caller ID
        BLOCK			= 1,
        // Present outgoing Caller ID
        PRESENT			= 2
    }

    // In Bearer Service, directly correspond to info in TAPI
    // (except for linkspeed - 300baud instead of 9600baud)
    // Specifies the Bearer service to use.
    // Speed, ConnectionElement are from GSM or UMTS bearer services.
    // Service is from a TAPI extension.
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto, Pack=1)]
    public struct CELLBEARERINFO
    {
        /// <summary>
        /// Sequential layout with Pack=1 means fields are marshalled in declaration order with no
        /// padding, so this order must not change.
        /// </summary>
        public CELLDEVCONFIG_SPEED dwSpeed;

        public int dwService;

        public int dwConnectionElement;
    }

}
