/*
 * Connects callsmsrule.dll to managed events. The constructor passes the filter settings and
 * native UTF-16 copies of the numbers to CaptureSMSMessages, then frees the copies. It then starts
 * a thread that polls SMSMessageAvailable and raises SMSBlocked for each non-empty message.
 * Dispose sets bDone to end the loop and calls TerminateSMSMessagePassing only once.
 */
using System;
using  System.Threading;
using System.Text;
using System.Runtime.InteropServices;
using MyInteropServices;

namespace CallSMSBlocker.Filter
{
    class SMSListener : IDisposable
    {
        public delegate void SMSBlockedHandler(string SmsBody, string PhoneNr);
        public event SMSBlockedHandler SMSBlocked;

        bool disposed = false;
        /// <summary>
        /// Written by Dispose and read by the polling thread as its loop condition.
        /// </summary>
        bool bDone = false;

        public SMSListener(string[] list, int action, int response, int rejectunknow)
        {
            bDone = false;
            IntPtr[] pbufs;
            if (list != null)
            {
                pbufs = AllocStringArray(list);
                UnmanagedAPI.CaptureSMSMessages(pbufs, pbufs.Length, action, response, rejectunknow);
                // The native strings are freed as soon as CaptureSMSMessages returns.
                FreeStringArray(pbufs);
            }
            else
            {
                // A null list is passed as one zero pointer with a length of 0.
                pbufs = new IntPtr[1];
                pbufs[0] = IntPtr.Zero;
                UnmanagedAPI.CaptureSMSMessages(pbufs, 0, action, response, rejectunknow);
            }
            
            Thread OThread = new Thread(new ThreadStart(CheckForData));
            OThread.Start();
        }
        void CheckForData()
        {
            StringBuilder strMessage = new StringBuilder(255);
            StringBuilder strPhoneNumber = new StringBuilder(255);

            while (!bDone)
            {
                // The same two builders are reused on every pass; an event is raised only if the
                // message builder is non-empty after the call.
                UnmanagedAPI.SMSMessageAvailable(strMessage, strPhoneNumber);
                if (strMessage.Length>0 && SMSBlocked!=null)
                {
                    SMSBlocked(strMessage.ToString(),strPhoneNumber.ToString());
                }
            }
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                bDone = true;
                UnmanagedAPI.TerminateSMSMessagePassing();
            }
            // Set after the first pass, so a later Dispose or the finalizer does nothing.
            disposed = true;
        }

        ~SMSListener()
        {
            Dispose(false);
        }

        // Dispose() calls Dispose(true)
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private IntPtr[] AllocStringArray(string[] vals)
        {
            IntPtr[] ptrs = new IntPtr[vals.Length];
            for (int x = 0; x < vals.Length; x++)
            {
                 ptrs[x] = MarshalEx.StringToHGlobalUni(vals[x]);
            }
            return ptrs;
        }

        /// <summary>
        /// Zeroes each freed slot, so calling this again on the same array frees nothing twice.
        /// </summary>
        public void FreeStringArray(IntPtr[] ptrs)
        {
            for (int x = 0; x < ptrs.Length; x++)
            {
                if (ptrs[x] != IntPtr.Zero)
                {
                    MarshalEx.FreeHGlobal(ptrs[x]);
                    ptrs[x] = IntPtr.Zero;
                }
            }
        }
    }

    class UnmanagedAPI
    {
        [DllImport("callsmsrule.dll")]
        public static extern int SMSMessageAvailable(StringBuilder message,StringBuilder phoneNumber);

        [DllImport("callsmsrule.dll")]
        public static extern void CaptureSMSMessages(IntPtr[] phones,int len,int action,int response,int rejectunknow);

        [DllImport("callsmsrule.dll")]
        public static extern void TerminateSMSMessagePassing();

    }
}
