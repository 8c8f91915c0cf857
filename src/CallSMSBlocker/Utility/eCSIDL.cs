namespace CallSMSBlocker.Utility
{
	// Special System "FOLDER" enumerations
	public enum eCSIDL
	{
		/// <summary>
		/// Values are shell folder IDs and must match the platform constants. Names with an "n"
		/// prefix are listed out of numeric order, and their gaps are not filled.
		/// </summary>
		CSIDL_DESKTOP               = 0x0000,        // <desktop>
		nCSIDL_CONTROLS             = 0x0003,        // My Computer\Control Panel
		nCSIDL_PRINTERS             = 0x0004,        // My Computer\Printers
		CSIDL_PROGRAMS              = 0x0002,        // Programs
		CSIDL_PERSONAL              = 0x0005,        // My Documents
		CSIDL_FAVORITES_GRYPHON     = 0x0006,        // My favorites
		CSIDL_STARTUP               = 0x0007,        // Startup
		nCSIDL_RECENT               = 0x0008,        // Recent Documents Folder
		nCSIDL_SENDTO               = 0x0009,        // SendTo Folder
		nCSIDL_BITBUCKET            = 0x000a,        // Recycle Bin
		CSIDL_STARTMENU             = 0x000b,        // Start Menu
		nCSIDL_DESKTOPDIRECTORY     = 0x0010,        // Desktop
		nCSIDL_DRIVES               = 0x0011,        // My Computer
		nCSIDL_NETWORK              = 0x0012,        // Network Neighborhood
		nCSIDL_NETHOOD              = 0x0013,        // nethood folder
		CSIDL_FONTS                 = 0x0014,        // Fonts
		nCSIDL_TEMPLATES            = 0x0015,        // Documents Templates
		CSIDL_FAVORITES             = 0x0016,        // Favorites
	}
}
