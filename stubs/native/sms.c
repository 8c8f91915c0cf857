/* Stand-in for the device's sms.dll: a sent message goes to the device's sent messages
   (sms/sent.txt: time, destination number, text). */
#include "device.h"
#include <string.h>

typedef long HRESULT;
#define SMS_E_INVALIDPARAMETER 0x82000003L

HRESULT SmsOpen(const char *protocol, DWORD modes, void **handle, void *event)
{
	(void)protocol; (void)modes; (void)event;
	*handle = (void *)1;
	return 0;
}

/* The destination is an SMS_ADDRESS: a 4-byte address type, then the UTF-16 number. */
HRESULT SmsSendMessage(void *handle, const void *smsc, const uint8_t *destination, const void *validity,
		       const uint8_t *data, DWORD size, const void *provider, DWORD provider_size,
		       int encoding, DWORD options, void *message_id)
{
	(void)smsc; (void)validity; (void)provider; (void)provider_size; (void)encoding; (void)options; (void)message_id;
	if (!handle || !destination)
		return SMS_E_INVALIDPARAMETER;
	char number[256], text[1024];
	WCHAR wide[512];
	memcpy(wide, destination + 4, sizeof wide - 2);
	wide[255] = 0;
	utf16_to_utf8(wide, 255, number, sizeof number);
	size_t chars = size / 2 < 511 ? size / 2 : 511;
	memcpy(wide, data, chars * 2);
	utf16_to_utf8(wide, chars, text, sizeof text);
	device_log("sms/sent.txt", number, text, NULL);
	return 0;
}

HRESULT SmsClose(void *handle)
{
	(void)handle;
	return 0;
}
