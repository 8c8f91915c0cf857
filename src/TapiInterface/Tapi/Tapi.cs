using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;

namespace TapiInterface.Tapi
{
	/// <summary>
	/// A TAPI session (lineInitializeEx with event notification). A background thread takes the
	/// session's messages with lineGetMessage and raises them as events of its Line and Call
	/// objects, on the thread that initialized the session when that thread has a
	/// synchronization context (a window's thread), else on the message thread.
	/// </summary>
	public class Tapi
	{
		internal const int TAPI_CURRENT_VERSION = 0x00020000;
		const int LINEINITIALIZEEXOPTION_USEEVENT = 0x00000002;
		const int LINE_CALLINFO = 1;
		const int LINE_CALLSTATE = 2;
		const int LINE_APPNEWCALL = 23;

		int m_hLineApp;
		int m_NumDevices;
		volatile bool m_Running;
		SynchronizationContext m_Context;
		Hashtable m_Lines = Hashtable.Synchronized(new Hashtable());
		Hashtable m_Calls = Hashtable.Synchronized(new Hashtable());

		public void Initialize()
		{
			LINEINITIALIZEEXPARAMS param = new LINEINITIALIZEEXPARAMS();
			param.dwTotalSize = Marshal.SizeOf(typeof(LINEINITIALIZEEXPARAMS));
			param.dwOptions = LINEINITIALIZEEXOPTION_USEEVENT;
			int version = TAPI_CURRENT_VERSION;
			Check("lineInitializeEx", NativeMethods.lineInitializeEx(out m_hLineApp, IntPtr.Zero, IntPtr.Zero, "CallSMSBlocker", out m_NumDevices, ref version, ref param));
			m_Context = SynchronizationContext.Current;
			m_Running = true;
			Thread thread = new Thread(new ThreadStart(MessageLoop));
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// Closes the session; it may be called from one of its own events.
		/// </summary>
		public void Shutdown()
		{
			if (!m_Running)
			{
				return;
			}
			m_Running = false;
			NativeMethods.lineShutdown(m_hLineApp);
		}

		public int NumDevices
		{
			get { return m_NumDevices; }
		}

		public void GetDevCaps(int deviceID, out LINEDEVCAPS caps)
		{
			int version;
			int extVersion;
			Check("lineNegotiateAPIVersion", NativeMethods.lineNegotiateAPIVersion(m_hLineApp, deviceID, TAPI_CURRENT_VERSION, TAPI_CURRENT_VERSION, out version, out extVersion));
			caps = new LINEDEVCAPS(1024);
			caps.Store();
			Check("lineGetDevCaps", NativeMethods.lineGetDevCaps(m_hLineApp, deviceID, version, 0, caps.Data));
			caps.Load();
		}

		public Line CreateLine(int deviceID, LINEMEDIAMODE mediaModes, LINECALLPRIVILEGE privilege)
		{
			int hLine;
			Check("lineOpen", NativeMethods.lineOpen(m_hLineApp, deviceID, out hLine, TAPI_CURRENT_VERSION, 0, 0, privilege, mediaModes, IntPtr.Zero));
			Line line = new Line(hLine);
			m_Lines[hLine] = line;
			return line;
		}

		/// <summary>
		/// Throws for a LINEERR_ value; a positive result is a request ID and succeeds.
		/// </summary>
		internal static int Check(string function, int result)
		{
			if (result < 0)
			{
				throw new TapiException(function, result);
			}
			return result;
		}

		void MessageLoop()
		{
			int hLineApp = m_hLineApp;
			while (m_Running)
			{
				LINEMESSAGE msg;
				if (NativeMethods.lineGetMessage(hLineApp, out msg, 500) != 0)
				{
					continue;
				}
				if (m_Context != null)
				{
					m_Context.Post(new SendOrPostCallback(Dispatch), msg);
				}
				else
				{
					Dispatch(msg);
				}
			}
		}

		void Dispatch(object message)
		{
			LINEMESSAGE msg = (LINEMESSAGE)message;
			if (!m_Running)
			{
				return;
			}
			switch (msg.dwMessageID)
			{
				case LINE_APPNEWCALL:
					Line line = (Line)m_Lines[msg.hDevice];
					if (line != null)
					{
						Call newcall = new Call(msg.dwParam2);
						m_Calls[msg.dwParam2] = newcall;
						line.OnNewCall(newcall);
					}
					break;
				case LINE_CALLSTATE:
					Call call = (Call)m_Calls[msg.hDevice];
					if (call != null)
					{
						LINECALLSTATE state = (LINECALLSTATE)msg.dwParam1;
						call.OnCallState(state);
						if (state == LINECALLSTATE.IDLE)
						{
							m_Calls.Remove(msg.hDevice);
							NativeMethods.lineDeallocateCall(msg.hDevice);
						}
					}
					break;
				case LINE_CALLINFO:
					Call infocall = (Call)m_Calls[msg.hDevice];
					if (infocall != null)
					{
						infocall.OnCallInfo((LINECALLINFOSTATE)msg.dwParam1);
					}
					break;
			}
		}
	}

	/// <summary>
	/// An open line; NewCall is raised for each call that reaches it.
	/// </summary>
	public class Line
	{
		public delegate void NewCallHandler(Call call);
		public event NewCallHandler NewCall;

		int m_hLine;

		internal Line(int hLine)
		{
			m_hLine = hLine;
		}

		public int hLine
		{
			get { return m_hLine; }
		}

		internal void OnNewCall(Call call)
		{
			if (NewCall != null)
			{
				NewCall(call);
			}
		}
	}

	/// <summary>
	/// A call on a line: its state changes, its information (caller ID) and what can be done
	/// with it.
	/// </summary>
	public class Call
	{
		public delegate void CallStateHandler(Call call, LINECALLSTATE state);
		public event CallStateHandler CallState;

		public delegate void CallInfoHandler(Call call, LINECALLINFOSTATE infoState, LINECALLINFO info);
		public event CallInfoHandler CallInfo;

		int m_hCall;
		LINECALLINFO m_Info;

		internal Call(int hCall)
		{
			m_hCall = hCall;
		}

		/// <summary>
		/// The call's information as last read from the line.
		/// </summary>
		public LINECALLINFO Info
		{
			get
			{
				if (m_Info == null)
				{
					ReadInfo();
				}
				return m_Info;
			}
		}

		public string CallerID
		{
			get { return Info.CallerID; }
		}

		public string CallerIDName
		{
			get { return Info.CallerIDName; }
		}

		public void SetCallPrivilege(LINECALLPRIVILEGE privilege)
		{
			Tapi.Check("lineSetCallPrivilege", NativeMethods.lineSetCallPrivilege(m_hCall, privilege));
		}

		public void Hangup()
		{
			Tapi.Check("lineDrop", NativeMethods.lineDrop(m_hCall, IntPtr.Zero, 0));
		}

		/// <summary>
		/// Hands the call to the application named by target or, with a null target, to the
		/// highest-priority application for the media mode.
		/// </summary>
		public void lineHandOff(string target, LINEMEDIAMODE mediaMode)
		{
			Tapi.Check("lineHandoff", NativeMethods.lineHandoff(m_hCall, target, mediaMode));
		}

		void ReadInfo()
		{
			LINECALLINFO info = new LINECALLINFO(1024);
			info.Store();
			Tapi.Check("lineGetCallInfo", NativeMethods.lineGetCallInfo(m_hCall, info.Data));
			info.Load();
			m_Info = info;
		}

		internal void OnCallState(LINECALLSTATE state)
		{
			if (CallState != null)
			{
				CallState(this, state);
			}
		}

		internal void OnCallInfo(LINECALLINFOSTATE infoState)
		{
			ReadInfo();
			if (CallInfo != null)
			{
				CallInfo(this, infoState, m_Info);
			}
		}
	}

	/// <summary>
	/// The cellular TAPI extensions of extapi.h, exported by cellcore.dll.
	/// </summary>
	public class CellTSP
	{
		[DllImport("cellcore.dll")]
		public static extern int lineGetGeneralInfo(int hLine, byte[] lpLineGeneralInfo);

		[DllImport("cellcore.dll")]
		public static extern int lineGetCurrentOperator(int hLine, byte[] lpLineOperator);

		[DllImport("cellcore.dll")]
		public static extern int lineGetCurrentSystemType(int hLine, out LINESYSTEMTYPE lpdwCurrentSystemType);
	}

	/// <summary>
	/// TAPI as the device's coredll.dll exports it (handles are 32-bit, strings UTF-16).
	/// </summary>
	class NativeMethods
	{
		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern int lineInitializeEx(out int lphLineApp, IntPtr hInstance, IntPtr lpfnCallback, string lpszFriendlyAppName, out int lpdwNumDevs, ref int lpdwAPIVersion, ref LINEINITIALIZEEXPARAMS lpLineInitializeExParams);

		[DllImport("coredll.dll")]
		public static extern int lineShutdown(int hLineApp);

		[DllImport("coredll.dll")]
		public static extern int lineNegotiateAPIVersion(int hLineApp, int dwDeviceID, int dwAPILowVersion, int dwAPIHighVersion, out int lpdwAPIVersion, out int lpExtensionID);

		[DllImport("coredll.dll")]
		public static extern int lineGetDevCaps(int hLineApp, int dwDeviceID, int dwAPIVersion, int dwExtVersion, byte[] lpLineDevCaps);

		[DllImport("coredll.dll")]
		public static extern int lineOpen(int hLineApp, int dwDeviceID, out int lphLine, int dwAPIVersion, int dwExtVersion, int dwCallbackInstance, LINECALLPRIVILEGE dwPrivileges, LINEMEDIAMODE dwMediaModes, IntPtr lpCallParams);

		[DllImport("coredll.dll")]
		public static extern int lineGetMessage(int hLineApp, out LINEMESSAGE lpMessage, int dwTimeout);

		[DllImport("coredll.dll")]
		public static extern int lineGetCallInfo(int hCall, byte[] lpCallInfo);

		[DllImport("coredll.dll")]
		public static extern int lineSetCallPrivilege(int hCall, LINECALLPRIVILEGE dwCallPrivilege);

		[DllImport("coredll.dll")]
		public static extern int lineDrop(int hCall, IntPtr lpsUserUserInfo, int dwSize);

		[DllImport("coredll.dll", CharSet = CharSet.Unicode)]
		public static extern int lineHandoff(int hCall, string lpszFileName, LINEMEDIAMODE dwMediaMode);

		[DllImport("coredll.dll")]
		public static extern int lineDeallocateCall(int hCall);
	}
}
