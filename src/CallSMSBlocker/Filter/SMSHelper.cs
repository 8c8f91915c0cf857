/*
 * Sends text SMS messages through the Windows Mobile SMS API. SendSMS sends the shared static
 * reply text, and SendMessage opens a send-only text handle, builds the destination address buffer
 * and sends the message. The handle is closed in finally. The result is 0 on success, -1 when
 * SmsOpen fails, and -2 when the number is too long or sending fails.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CallSMSBlocker.Filter
{
	public class SMSHelper
	{
		const string SMS_MSGTYPE_TEXT = "Microsoft Text SMS Protocol";
		const int SMS_MODE_SEND = 0x00000002;
		const int SMS_OPTION_DELIVERY_NONE = 0x00000000;
		const int SMS_OPTION_DELIVERY_NO_RETRY = 0x00000001;

        enum SMS_DATA_ENCODING 
        { 
            SMSDE_OPTIMAL,
            SMSDE_GSM, 
            SMSDE_UCS2 
        };
		enum PROVIDER_SPECIFIC_MESSAGE_CLASS{PS_MESSAGE_CLASS0, PS_MESSAGE_CLASS1, PS_MESSAGE_CLASS2, PS_MESSAGE_CLASS3 };
		enum PROVIDER_SPECIFIC_REPLACE_OPTION {	PSRO_NONE,PSRO_REPLACE_TYPE1, PSRO_REPLACE_TYPE2,PSRO_REPLACE_TYPE3, PSRO_REPLACE_TYPE4, PSRO_REPLACE_TYPE5 ,PSRO_REPLACE_TYPE6, PSRO_REPLACE_TYPE7, PSRO_RETURN_CALL, PSRO_DEPERSONALIZATION};

		const int PS_MESSAGE_OPTION_NONE = 0x00;

		struct TEXT_PROVIDER_SPECIFIC_DATA
		{
			public int dwMessageOptions;
			public PROVIDER_SPECIFIC_MESSAGE_CLASS psMessageClass;
			public PROVIDER_SPECIFIC_REPLACE_OPTION psReplaceOption;
		};

		[DllImport("sms.dll")]
		static extern IntPtr SmsOpen (string ptsMessageProtocol, int dwMessageModes, out IntPtr psmshHandle, IntPtr phMessageAvailableEvent);

		[DllImport("sms.dll")]
		static extern IntPtr SmsSendMessage (IntPtr smshHandle, IntPtr psmsaSMSCAddress, IntPtr psmsaDestinationAddress,IntPtr pstValidityPeriod,
			byte[] pbData, int dwDataSize, byte[] pbProviderSpecificData, int dwProviderSpecificDataSize, 
			SMS_DATA_ENCODING smsdeDataEncoding,int dwOptions, IntPtr psmsmidMessageID);

		[DllImport("sms.dll")]
		static extern IntPtr SmsClose(IntPtr smshHandle);

        /// <summary>
        /// Shared by call and SMS replies from both filters; it stays empty until ReplyText is set.
        /// </summary>
        static string replytext = "";

        public static string ReplyText
        {
            get { return SMSHelper.replytext; }
            set { SMSHelper.replytext = value; }
        }
        public static int SendSMS(string sPhoneNumber)
        {
            return SendMessage(sPhoneNumber, replytext);
        }

        public static int SendMessage(string sPhoneNumber, string sMessage)
        {
            IntPtr hSms= IntPtr.Zero;
            try
            {
                IntPtr hRes = SmsOpen(SMS_MSGTYPE_TEXT, SMS_MODE_SEND, out hSms, IntPtr.Zero);
                // The native functions return an HRESULT in an IntPtr, and any nonzero value is
                // treated as failure.
                if(hRes!=IntPtr.Zero)
                {
                    return( -1 );
                }

                // The layout is a 4-byte address type followed by the UTF-16 number. The limit of
                // 516 - 6 = 510 bytes allows up to 255 characters.
                byte[] bSmsSendAdress = new byte[516];
                byte[] bPhoneNumber = System.Text.Encoding.Unicode.GetBytes(sPhoneNumber);
                // Leave room for the address type and the terminating null character
                if (bPhoneNumber.Length > bSmsSendAdress.Length - 4 - 2)
                {
                    return(-2);
                }

                unsafe
                {
                    fixed (byte* pBuff = &bSmsSendAdress[0])
                    {
                        byte* ptempbyte = pBuff;
                        // Address type 0 is written first. The trailing bytes stay zero from
                        // allocation, which supplies the terminating null after the number.
                        Marshal.WriteInt32((IntPtr)ptempbyte, 0);
                        ptempbyte = ptempbyte + 4;

                        foreach (byte by in bPhoneNumber)
                        {
                            Marshal.WriteByte((IntPtr) ptempbyte, by);
                            ptempbyte++;
                        }

                        // 12 zero bytes cover the three 4-byte fields of
                        // TEXT_PROVIDER_SPECIFIC_DATA, so every provider option is zero: no
                        // message options, class 0 and PSRO_NONE.
                        byte[] ProviderData = new byte[12];
                        byte[] bMessageText = System.Text.Encoding.Unicode.GetBytes(sMessage);
                        // Pass the correct length of message text to SMSSendMessage
                        int messageLength = bMessageText.Length;  
                        hRes = SmsSendMessage(hSms,IntPtr.Zero,new IntPtr(pBuff),IntPtr.Zero,
                            bMessageText,messageLength,
                            ProviderData,ProviderData.Length,
                            SMS_DATA_ENCODING.SMSDE_OPTIMAL,SMS_OPTION_DELIVERY_NONE,IntPtr.Zero);
                        if(hRes!=IntPtr.Zero)
                        {
                            return(-2);
                        }
                    }
                }
            }
            finally
            {
                // Runs on the early returns too, but only closes when SmsOpen produced a handle.
                if (hSms != IntPtr.Zero)
                    SmsClose(hSms);
            }

            return(0);
        }
	}
}
