/*
 * Watches incoming calls on the cellular TAPI line and either blocks or passes each call, based on
 * the action mode, the number list and the unknown-caller flag. Initialize opens a TAPI session
 * and a monitor-only line. From there, NewCall subscribes to call state, an OFFERING state
 * subscribes to call info, and caller-ID info calls ChooseAction while Status is true. Blocking
 * kills cprog.exe, takes owner privilege, and then hangs up, replies by SMS or mutes. Passing
 * restarts cprog.exe and hands the call off. The Volume property reads and writes the ring volume
 * in the registry, so Shutdown can undo a mute.
 */
using System;
using TapiInterface.Tapi;
using System.Runtime.InteropServices;
using Registry;
using System.Windows.Forms;
using CallSMSBlocker.Resources;
using System.Diagnostics;
using System.Threading;

namespace CallSMSBlocker.Filter
{
	public class CallFilter
	{
		public delegate void CallBlockedHandler(Call call);
		/// <summary>
		/// Raised from Response after the chosen blocking action has run.
		/// </summary>
		public event CallBlockedHandler CallBlocked;

		public delegate void DeviceInfoHandler(DevInfo devinfo);
		/// <summary>
		/// Raised from SetCellLine each time the cellular line is opened, which also happens on
		/// every rebuild after a call ends.
		/// </summary>
		public event DeviceInfoHandler DeviceInfo;

		public delegate void CallPassedHandler(Call call);
		/// <summary>
		/// Raised from ChooseAction only after the call has been handed off.
		/// </summary>
		public event CallPassedHandler CallPassed;

        public delegate void DebugHandler(string str);
        /// <summary>
        /// Raised only through TraceDebug.
        /// </summary>
        public event DebugHandler Debug;

		Tapi tapi;
		/// <summary>
		/// Holds the latest call from NewCall; ChooseAction, InList and Response act on this field,
		/// not on the call passed to the handlers.
		/// </summary>
		Call call;
		Line line;

		/// <summary>
		/// False by default, so no call is filtered until Status is set to true.
		/// </summary>
		bool m_Status = false;
        string[] m_ListNumber;
        bool m_RejectUnknowCaller;
		eActionMode m_ActionMode;
		eResponseAction m_ResponseAction;

		/// <summary>
		/// Overwritten by SetMute before m_Muted is set, and RestoreVolume runs only when m_Muted
		/// is set, so the starting 5 is not written back by this class.
		/// </summary>
		int oldvolume = 5;
		bool m_Muted = false;

		public CallFilter()
		{
		}

		/// <summary>
		/// Shutdown sets tapi to null, so Initialize must run again before any further call can be
		/// filtered.
		/// </summary>
		public void Initialize()
		{
			tapi = new Tapi();
			tapi.Initialize();
			SetCellLine();
		}

		/// <summary>
		/// Also gives back the ring volume that a muted call took, when the call ends or the
		/// program exits.
		/// </summary>
		public void Shutdown()
		{
			if (m_Muted)
			{
				RestoreVolume();
				m_Muted = false;
			}
			tapi.Shutdown();
			tapi = null;
		}

		[DllImport("coredll.dll")]
		static extern int CreateProcess(string imageName, 
			string cmdLine, IntPtr lpProcessAttributes,
			IntPtr lpThreadAttributes,
			int boolInheritHandles, int dwCreationFlags,
			IntPtr lpEnvironment, IntPtr lpCurrentDir,
			byte[] si, ProcessInfo pi);

		/// <summary>
		/// Scans devices in index order and opens only the first one whose provider name matches.
		/// Returns true once that line is opened. Returns false, after a message box, when opening
		/// throws or no device matches; Initialize ignores the result.
		/// </summary>
		bool SetCellLine()
		{
			for(int t=0;t<tapi.NumDevices;t++)
			{
				LINEDEVCAPS mDevCaps;
				tapi.GetDevCaps(t,out mDevCaps);

				if (mDevCaps.ProviderName == "Cellular TAPI Service Provider")
				{
					// Requests only those of the two media modes that the device reports; for
					// example, if dwMediaModes has only INTERACTIVEVOICE set, the AND keeps just
					// that bit.
					LINEMEDIAMODE support = (LINEMEDIAMODE.INTERACTIVEVOICE | LINEMEDIAMODE.DATAMODEM );
					support = support & mDevCaps.dwMediaModes;
					try
					{
						// MONITOR privilege lets the line see calls without owning them; Response
						// raises this to OWNER for a call it blocks.
						line = tapi.CreateLine(t, support ,LINECALLPRIVILEGE.MONITOR );
						line.NewCall += new Line.NewCallHandler(line_NewCall);
						if (mDevCaps.ProviderName == "Cellular TAPI Service Provider")
						{
							DevInfo mDevInfo = new DevInfo();
							LINEOPERATOR opmsg = new LINEOPERATOR();
							byte[] bstr = new byte[opmsg.SizeOf];
							// The operator data is read into a byte buffer sized to the structure
							// and then copied into opmsg field by field.
							CellTSP.lineGetCurrentOperator(line.hLine,bstr);
							ByteCopy.ByteArrayToStruct(bstr,opmsg);

							mDevInfo.OperatorName = opmsg.LongName;

							LINEGENERALINFO genInfo = new LINEGENERALINFO(1024);
							// Store runs before the native call fills genInfo.Data and Load after
							// it, so the fields read below come from that buffer.
							genInfo.Store();
							CellTSP.lineGetGeneralInfo(line.hLine,genInfo.Data);
							genInfo.Load(); 
							mDevInfo.Manufacture = genInfo.Manufacturer;
							mDevInfo.Model = genInfo.Model;
							mDevInfo.Revision = genInfo.Revision;
							mDevInfo.SerialNumber = genInfo.SerialNumber;
							mDevInfo.SubscriberNumber = genInfo.SubscriberNumber;

							LINESYSTEMTYPE systype;
							CellTSP.lineGetCurrentSystemType(line.hLine,out systype);
							mDevInfo.SystemType = systype.ToString();

							if (DeviceInfo!=null)
							{
								DeviceInfo(mDevInfo);
							} 
							genInfo = null;
						}
					}
					catch(TapiException te)
					{
						MessageBox.Show(te.ToString());
						return false;
					}
					// Returns after the first matching device, whether or not any DeviceInfo
					// handler is attached.
					return true;
				}
			}
			MessageBox.Show(LoadResource.GetString("CallManager.LineCell"));
			return false;
		}

		/// <summary>
		/// Each new call replaces this.call, so when calls overlap the later one is the one that
		/// gets filtered.
		/// </summary>
		void line_NewCall(Call pCall)
		{
			this.call = pCall;
			this.call.CallState += new Call.CallStateHandler(call_CallState);
		}


		void call_CallState(Call call, LINECALLSTATE state)
		{
			if (state==LINECALLSTATE.OFFERING)
			{
				// Caller-ID info is only handled from the OFFERING state onward, because this
				// subscription happens there.
				this.call.CallInfo += new Call.CallInfoHandler(call_CallInfo);
			}
			if (state==LINECALLSTATE.IDLE)
			{
				// When a call ends, waits three seconds, restarts cprog.exe and rebuilds the whole
				// TAPI session, which also rescans devices, raises DeviceInfo again and restores a
				// muted ring volume.
				Thread.Sleep(3000);
				ReleaseOwner();
				Shutdown();
				Initialize();
			}
		}

		/// <summary>
		/// Only CALLERID changes go on. In AcceptAll mode ChooseAction is skipped entirely, so the
		/// call is neither handed off nor reported through CallPassed.
		/// </summary>
		void call_CallInfo(Call call, LINECALLINFOSTATE infoState, LINECALLINFO info)
		{
			if (infoState==LINECALLINFOSTATE.CALLERID)
			{

                if (m_Status && m_ActionMode != eActionMode.AcceptAll)
				{
					ChooseAction();
				}
			}
		}

        /// <summary>
        /// Decides block or pass. For example, in RejectFromList mode with a list of {"12345"},
        /// caller "+4912345" matches as a suffix and goes to Response. AcceptFromList and
        /// AcceptOnlyContacts behave the same here, since both reject callers that are not in the
        /// list.
        /// </summary>
        void ChooseAction()
        {
            int CALLERID_ADDRESSTYPE_EMAILNAME     = 0x00000001;
            int CALLERID_ADDRESSTYPE_DOMAINNAME    = 0x00000002;
            int CALLERID_ADDRESSTYPE_IPADDRESS     = 0x00000020;
            int CALLERID_ADDRESSTYPE_PHONENUMBER   = 0x00000040;

			// Skipped in RejectAll mode, because the switch below rejects every call anyway.
			if((m_ActionMode!=eActionMode.RejectAll) && m_RejectUnknowCaller)
			{
                // If any of the bits 0x1, 0x2, 0x20 or 0x40 is set in dwCallerIDFlags, the call is
                // rejected before the list is consulted.
                if (((call.Info.dwCallerIDFlags & CALLERID_ADDRESSTYPE_IPADDRESS)       != 0) ||
                    ((call.Info.dwCallerIDFlags & CALLERID_ADDRESSTYPE_DOMAINNAME)      != 0) ||
                    ((call.Info.dwCallerIDFlags & CALLERID_ADDRESSTYPE_PHONENUMBER)     != 0) ||
                    ((call.Info.dwCallerIDFlags & CALLERID_ADDRESSTYPE_EMAILNAME)       != 0))
				{
					Response();
					return;
				}
			}
			switch(m_ActionMode)
			{
				case eActionMode.RejectAll:
					Response();
					return;
				case eActionMode.AcceptFromList:
					if(!InList())
					{
						Response();
						return;
					}
					break;
				case eActionMode.RejectFromList:
					if(InList())
					{
						Response();
						return;
					}
					break;
				case eActionMode.AcceptOnlyContacts:
					if(!InList())
					{
						Response();
						return;
					}
					break;
				default:
					break;
			}
			// Reached when no rule rejected the call, including unlisted modes that fall to
			// default.
			ReleaseCall(); //Let Call go through
			if(CallPassed!=null)
			{
				CallPassed(call);
			}
		}

		/// <summary>
		/// Suffix match: list entry "5551234" matches caller "0305551234". An empty array returns
		/// false.
		/// </summary>
		bool InList()
		{
			for(int t=0;t<m_ListNumber.Length;t++)
			{
				if(call.CallerID.EndsWith(m_ListNumber[t]))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// cprog.exe is killed before taking ownership so the call can be controlled here; the SMS
		/// reply target is read before Hangup. Mute silences the ring until the call ends.
		/// </summary>
		void Response()
		{
			SetOwner();
			call.SetCallPrivilege(LINECALLPRIVILEGE.OWNER);
			
			switch(m_ResponseAction)
			{
				case eResponseAction.HangUp:
					call.Hangup();
					break;
				case eResponseAction.SMSReply:
					string sSMSTo = call.CallerID;
					call.Hangup();
                    SMSHelper.SendSMS(sSMSTo);
					break;
				case eResponseAction.Mute:
					SetMute();
					// The call is not hung up here; m_Muted tells Shutdown to restore the saved
					// ring volume.
					m_Muted = true;
					break;
				default:
					break;
			}
			if(CallBlocked!=null)
			{
				CallBlocked(call);
			}
		}

        void TraceDebug(string str)
        {
            if (Debug != null)
            {
                Debug(str);
            }
        }

		/// <summary>
		/// Restarts cprog.exe first so that it exists when the call is handed off. A null target
		/// makes TAPI choose the receiving application by the call's media mode.
		/// </summary>
		void ReleaseCall()
		{
			StartCProg();
			if (call!=null)
            {
                call.lineHandOff(null,call.Info.dwMediaMode);
            }
		}
		
		void SetOwner()
		{
			KillCProg();
		}

		/// <summary>
		/// Called after every call ends and when Status turns off.
		/// </summary>
		void ReleaseOwner()
		{
			StartCProg();
		}

		[StructLayout(LayoutKind.Sequential)]
		class ProcessInfo 
		{
			public int hProcess =0;
			public int hThread = 0;
			public int ProcessID=0;
			public int ThreadID=0;
		}

#region private methods
		/// <summary>
		/// Launches cprog.exe with "-n"; the result and the filled ProcessInfo are not read.
		/// </summary>
		void StartCProg()
		{
			byte[] sd = new byte[128];
			ProcessInfo pi = new ProcessInfo();
			CreateProcess("cprog.exe","-n",IntPtr.Zero,IntPtr.Zero,0,0,IntPtr.Zero,IntPtr.Zero,sd,pi);
		}

		/// <summary>
		/// Kills only the first process whose lowercased name is "cprog.exe". Any exception is
		/// swallowed, so Response continues even if enumeration or Kill fails.
		/// </summary>
		void KillCProg()
		{
			try
			{
				Process[] ps = Process.GetProcesses();
				for(int t=0;t<ps.Length;t++)
				{
					if (ps[t].ProcessName.ToLower()=="cprog.exe")
					{
						ps[t].Kill();
						break;
					}
				}
			}
			catch
			{
			}
		}
#endregion

#region Properties

        public bool Status
        {
            get { return m_Status; }
            set
            {
                if (m_Status == value)  // Nothing to do
                {
                    return;
                }
                m_Status = value;
                // Turning on needs no action here; turning off restarts cprog.exe in case it was
                // killed by a block.
                if (m_Status == false)  // set to not working
                {
                    ReleaseOwner();
                }
            }
        }

		public bool RejectUnknowCaller
		{
			get{ return m_RejectUnknowCaller; }
			set{ m_RejectUnknowCaller = value; }
		}

		public string[] ListNumbers
		{
			get { return m_ListNumber; }
			set{ m_ListNumber = value; }
		}

		public eActionMode ActionMode
		{
			get	{ return m_ActionMode; }
			set{ m_ActionMode = value; }
		}

		public eResponseAction ResponseAction
		{
			get{ return m_ResponseAction; }
			set{ m_ResponseAction = value; }
		}



		void SetMute()
		{
			oldvolume = Volume;
			Volume=0;
		}
		void RestoreVolume()
		{
			Volume=oldvolume;
		}
		/// <summary>
		/// Reads and writes InitVol under the Ring sound category; CreateSubKey also opens the key
		/// if it already exists.
		/// </summary>
		int Volume
		{
			set
			{
				RegistryKey keyCurrentUser = Registry.Registry.CurrentUser;
				String subKey = "ControlPanel\\SoundCategories\\Ring";
				RegistryKey subKeyControlPanelSettings = 
					keyCurrentUser.CreateSubKey(subKey);
				subKeyControlPanelSettings.SetValue("InitVol", value);
				subKeyControlPanelSettings.Close();
			}

			get
			{
				RegistryKey keyCurrentUser = Registry.Registry.CurrentUser;
				String subKey = "ControlPanel\\SoundCategories\\Ring";
				RegistryKey subKeyControlPanelSettings = 
					keyCurrentUser.CreateSubKey(subKey);
				// The stored value is parsed from its string form, so a non-numeric value throws
				// here.
				int rVol = int.Parse(subKeyControlPanelSettings.GetValue("InitVol").ToString());
				subKeyControlPanelSettings.Close();
				return rVol;
			}
		}

#endregion
	}
}
