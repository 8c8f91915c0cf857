using System;
using System.Runtime.InteropServices;

namespace TapiInterface.Tapi
{
	/// <summary>
	/// The fixed part of tapi.h's LINEDEVCAPS up to dwMediaModes; the rest of the structure and
	/// its strings lie in the buffer behind it.
	/// </summary>
	public class LINEDEVCAPS : TapiStruct
	{
		public int dwTotalSize;
		public int dwNeededSize;
		public int dwUsedSize;
		public int dwProviderInfoSize;
		public int dwProviderInfoOffset;
		public int dwSwitchInfoSize;
		public int dwSwitchInfoOffset;
		public int dwPermanentLineID;
		public int dwLineNameSize;
		public int dwLineNameOffset;
		public int dwStringFormat;
		public int dwAddressModes;
		public int dwNumAddresses;
		public int dwBearerModes;
		public int dwMaxRate;
		public LINEMEDIAMODE dwMediaModes;

		public LINEDEVCAPS(int size)
			: base(size)
		{
			dwTotalSize = size;
		}

		/// <summary>
		/// The service provider's name, from the provider information.
		/// </summary>
		public string ProviderName
		{
			get { return GetString(dwProviderInfoOffset, dwProviderInfoSize); }
		}
	}

	/// <summary>
	/// The fixed part of tapi.h's LINECALLINFO up to the caller ID; the rest lies behind it.
	/// </summary>
	public class LINECALLINFO : TapiStruct
	{
		public int dwTotalSize;
		public int dwNeededSize;
		public int dwUsedSize;
		public int hLine;
		public int dwLineDeviceID;
		public int dwAddressID;
		public int dwBearerMode;
		public int dwRate;
		public LINEMEDIAMODE dwMediaMode;
		public int dwAppSpecific;
		public int dwCallID;
		public int dwRelatedCallID;
		public int dwCallParamFlags;
		public int dwCallStates;
		public int dwMonitorDigitModes;
		public int dwMonitorMediaModes;
		// LINEDIALPARAMS DialParams
		public int dwDialPause;
		public int dwDialSpeed;
		public int dwDigitDuration;
		public int dwWaitForDialtone;
		public int dwOrigin;
		public int dwReason;
		public int dwCompletionID;
		public int dwNumOwners;
		public int dwNumMonitors;
		public int dwCountryCode;
		public int dwTrunk;
		/// <summary>
		/// LINECALLPARTYID flags; BLOCKED (1) for a hidden number.
		/// </summary>
		public int dwCallerIDFlags;
		public int dwCallerIDSize;
		public int dwCallerIDOffset;
		public int dwCallerIDNameSize;
		public int dwCallerIDNameOffset;

		public LINECALLINFO(int size)
			: base(size)
		{
			dwTotalSize = size;
		}

		public string CallerID
		{
			get { return GetString(dwCallerIDOffset, dwCallerIDSize); }
		}

		public string CallerIDName
		{
			get { return GetString(dwCallerIDNameOffset, dwCallerIDNameSize); }
		}
	}

	/// <summary>
	/// extapi.h's LINEGENERALINFO: the phone's manufacturer, model, revision, serial number (IMEI)
	/// and subscriber number.
	/// </summary>
	public class LINEGENERALINFO : TapiStruct
	{
		public int dwTotalSize;
		public int dwNeededSize;
		public int dwUsedSize;
		public int dwManufacturerSize;
		public int dwManufacturerOffset;
		public int dwModelSize;
		public int dwModelOffset;
		public int dwRevisionSize;
		public int dwRevisionOffset;
		public int dwSerialNumberSize;
		public int dwSerialNumberOffset;
		public int dwSubscriberNumberSize;
		public int dwSubscriberNumberOffset;

		public LINEGENERALINFO(int size)
			: base(size)
		{
			dwTotalSize = size;
		}

		public string Manufacturer
		{
			get { return GetString(dwManufacturerOffset, dwManufacturerSize); }
		}

		public string Model
		{
			get { return GetString(dwModelOffset, dwModelSize); }
		}

		public string Revision
		{
			get { return GetString(dwRevisionOffset, dwRevisionSize); }
		}

		public string SerialNumber
		{
			get { return GetString(dwSerialNumberOffset, dwSerialNumberSize); }
		}

		public string SubscriberNumber
		{
			get { return GetString(dwSubscriberNumberOffset, dwSubscriberNumberSize); }
		}
	}

	/// <summary>
	/// extapi.h's LINEOPERATOR, of fixed size.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public class LINEOPERATOR
	{
		public int dwIndex;
		public int dwValidFields;
		public int dwStatus;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string lpszLongName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string lpszShortName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
		public string lpszNumName;

		public int SizeOf
		{
			get { return Marshal.SizeOf(typeof(LINEOPERATOR)); }
		}

		public string LongName
		{
			get { return lpszLongName; }
		}
	}

	/// <summary>
	/// tapi.h's LINEMESSAGE, as lineGetMessage returns it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct LINEMESSAGE
	{
		public int hDevice;
		public int dwMessageID;
		public int dwCallbackInstance;
		public int dwParam1;
		public int dwParam2;
		public int dwParam3;
	}

	[StructLayout(LayoutKind.Sequential)]
	struct LINEINITIALIZEEXPARAMS
	{
		public int dwTotalSize;
		public int dwNeededSize;
		public int dwUsedSize;
		public int dwOptions;
		public int hEvent;
		public int dwCompletionKey;
	}

	public class ByteCopy
	{
		/// <summary>
		/// Fills the fields of a class with sequential layout from the bytes.
		/// </summary>
		public static void ByteArrayToStruct(byte[] data, object target)
		{
			GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
			try
			{
				Marshal.PtrToStructure(handle.AddrOfPinnedObject(), target);
			}
			finally
			{
				handle.Free();
			}
		}
	}

	/// <summary>
	/// A TAPI function answered with an error (a LINEERR_ value).
	/// </summary>
	public class TapiException : Exception
	{
		int m_Error;

		public TapiException(string function, int error)
			: base(function + " failed: LINEERR 0x" + error.ToString("X8"))
		{
			m_Error = error;
		}

		public int Error
		{
			get { return m_Error; }
		}
	}
}
