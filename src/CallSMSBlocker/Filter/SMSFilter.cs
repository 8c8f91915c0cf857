/*
 * Switches SMS blocking on and off through the native callsmsrule.dll. StartUp loads and registers
 * the library and creates an SMSListener with the current list, mode, response and unknown-caller
 * flag. ShutDown disposes the listener, unregisters the library and frees it. The listener gets
 * its settings only when it is created, so every setter restarts it while Status is true. Blocked
 * messages come back through OnSMSBlocked, which can send an SMS reply before raising SMSBlocked.
 */
using System;
using System.Runtime.InteropServices;

namespace CallSMSBlocker.Filter
{
	public class SMSFilter
	{
		[DllImport("callsmsrule.dll")]
		public static extern int DllRegisterServer();

		[DllImport("callsmsrule.dll")]
		public static extern void DllUnregisterServer();

        [DllImport("coredll.dll")]
		public static extern IntPtr LoadLibrary(string libName);

		[DllImport("coredll.dll")]
		public static extern bool FreeLibrary(IntPtr hLibModule);

        public delegate void SMSBlockedHandler(string SmsBody, string PhoneNr);
        public event SMSBlockedHandler SMSBlocked;

        public delegate void DebugHandler(string str);
        public event DebugHandler Debug;

        /// <summary>
        /// Zeroed after FreeLibrary, so a repeated ShutDown does not free the library twice.
        /// </summary>
        IntPtr m_hLibModule;
        bool m_Status = false;
        string[] m_ListNumber = null;
		eActionMode m_ActionMode;
		eResponseActionSMS m_ResponseAction;
		bool m_RejectUnknowCaller;

        SMSListener listener;

		/// <summary>
		/// SMS Filter - default to Accept All
		/// </summary>
		public SMSFilter()
		{
			m_ActionMode = eActionMode.AcceptAll;
		}

		/// <summary>
		/// Runs ShutDown only if Status was still true, since the setter ignores an unchanged
		/// value.
		/// </summary>
		~SMSFilter()
		{
			Status = false;
		}

		void StartUp()
		{
			m_hLibModule = LoadLibrary("callsmsrule.dll");
			int res = DllRegisterServer();
			// On a nonzero result, no listener is created, but m_Status stays true and the library
			// stays loaded until ShutDown.
			if(res!=0)
			{
                System.Windows.Forms.MessageBox.Show(Resources.LoadResource.GetString("SMSFilter.DllError"));
				return;
			}
            // Settings are passed as ints; the bool becomes 1 or 0.
            listener = new SMSListener(m_ListNumber, (int)m_ActionMode, (int)m_ResponseAction, Convert.ToInt32(m_RejectUnknowCaller));
			listener.SMSBlocked += new CallSMSBlocker.Filter.SMSListener.SMSBlockedHandler(OnSMSBlocked);
		}

		void ShutDown()
		{
			// listener is null when StartUp returned early. The field is not cleared here, so a
			// later ShutDown disposes the same object again, and its disposed flag makes that do
			// nothing.
			if(listener!=null)
			{
				listener.Dispose();
			}
			DllUnregisterServer();
			if(m_hLibModule!=IntPtr.Zero)
			{
				FreeLibrary(m_hLibModule);
				m_hLibModule = IntPtr.Zero;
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
		/// Invoked from the listener's polling thread, so the reply and the SMSBlocked handlers
		/// also run on that thread.
		/// </summary>
		void OnSMSBlocked(string SmsBody, string PhoneNr)
		{
			switch(m_ResponseAction)
			{
				case eResponseActionSMS.SMSReply:
					string sSMSTo = StripNumber(PhoneNr);
					SMSHelper.SendSMS(sSMSTo);
					break;
				default:
					break;
			}
			if(SMSBlocked!=null)
			{
				SMSBlocked(SmsBody,PhoneNr);
			}
		}
		string StripNumber(string phonenr)
		{
			string nr="";
			// A "<" anywhere, also at position 0 when no name comes before it, starts the number;
			// without one the whole string is used unchanged.
			if (phonenr.IndexOf("<")>=0)
			{
				int iStart = phonenr.IndexOf("<");
				int iEnd = phonenr.IndexOf(">");
				// For "Office <12345>", iStart is 7 and iEnd is 13, so Substring(8, 5) gives
				// "12345".
				nr = phonenr.Substring(iStart+1,iEnd-(iStart+1));
			}
			else
			{
				nr = phonenr;
			}
			return nr;
		}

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
                if (m_Status == true)  // start or switch to working
                {
                    this.StartUp();
                }
                else    // set to not working
                {
                    this.ShutDown();
                }
            }
        }
		public string[] ListNumbers
		{
			get { return m_ListNumber; }
			set
			{ 
				// Unlike the other setters, this one has no equality check, so assigning the same
				// list still restarts the listener.
				m_ListNumber = value;
                if (m_Status == true)  // switch to working
                {
                    this.ShutDown();
                    this.StartUp();
                }			
			}
		}
		public eActionMode ActionMode
		{
			get	{ return m_ActionMode; }
			set
			{
				if (m_ActionMode == value)  // Nothing to do
					return;

				m_ActionMode = value;
                if (m_Status == true)  // switch to working
                {
                    this.ShutDown();
                    this.StartUp();
                }			
			}
		}
		public eResponseActionSMS ResponseAction
		{
			get{ return m_ResponseAction; }
			set
			{
				if (m_ResponseAction == value)  // Nothing to do
					return;

				m_ResponseAction = value;
                if (m_Status == true)  // switch to working
                {
                    this.ShutDown();
                    this.StartUp();
                }			
			}
		}
		public bool RejectUnknowCaller
		{
			get{ return m_RejectUnknowCaller; }
			set
			{
				if (m_RejectUnknowCaller == value)  // Nothing to do
					return;

				m_RejectUnknowCaller = value;
                if (m_Status == true)  // switch to working
                {
                    this.ShutDown();
                    this.StartUp();
                }			
			}
		}
	}
}
