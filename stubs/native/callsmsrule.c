/* Stand-in for callsmsrule.dll, the rule that the device's inbox loads to screen incoming SMS.
   Registering it and handing it the settings (CaptureSMSMessages) are kept in the device's
   folder (sms/rule/), where the inbox (the deliver-sms command) reads them: each SMS that
   reaches the device is screened by RuleProcessMessage, a blocked one is handled as the action
   says and queued for SMSMessageAvailable. */
#include "device.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* CallSMSBlocker.Filter.eActionMode and eResponseActionSMS */
enum { AcceptAll, RejectAll, AcceptFromList, RejectFromList, AcceptOnlyContacts };
enum { MoveToDeletedFolder, MoveToBlockedFolder, Reject, SMSReply, Mute };

#define MAX_NUMBERS 64

/* Each CaptureSMSMessages starts a generation of passing; TerminateSMSMessagePassing ends the
   current one, also for a caller still waiting when the next generation starts. */
static volatile int generation, terminated_generation = -1;

int DllRegisterServer(void)
{
	char path[DEVICE_PATH_MAX];
	device_path(path, "sms/rule/registered");
	FILE *f = fopen(path, "w");
	if (!f)
		return 1;
	fclose(f);
	return 0;
}

void DllUnregisterServer(void)
{
	char path[DEVICE_PATH_MAX];
	device_path(path, "sms/rule/registered");
	unlink(path);
}

/* The settings file: the mode, the action, whether hidden senders are rejected, then one
   number a line. */
void CaptureSMSMessages(const WCHAR **phones, int len, int action, int response, int rejectunknow)
{
	char path[DEVICE_PATH_MAX], number[256];
	generation++;
	device_path(path, "sms/rule/settings.txt");
	FILE *f = fopen(path, "w");
	if (!f)
		return;
	fprintf(f, "%d\n%d\n%d\n", action, response, rejectunknow);
	for (int i = 0; i < len; i++) {
		utf16_to_utf8(phones[i], wcslen16(phones[i]), number, sizeof number);
		fprintf(f, "%s\n", number);
	}
	fclose(f);
}

/* Waits up to half a second for the next blocked SMS; an empty text when there is none or the
   passing was terminated. The buffers hold 255 characters. */
int SMSMessageAvailable(char *message, char *phone)
{
	char text[1024], sender[256];
	int mine = generation;
	message[0] = phone[0] = 0;
	for (int i = 0; i < 10 && terminated_generation < mine; i++) {
		if (queue_take("sms/rule/blocked", sender, sizeof sender, text, sizeof text)) {
			snprintf(message, 255, "%s", text);
			snprintf(phone, 255, "%s", sender);
			return 1;
		}
		usleep(50000);
	}
	return 0;
}

void TerminateSMSMessagePassing(void)
{
	terminated_generation = generation;
}

static int in_list(const char *sender, char numbers[][256], int count)
{
	size_t length = strlen(sender);
	for (int i = 0; i < count; i++) {
		size_t n = strlen(numbers[i]);
		if (n <= length && strcmp(sender + length - n, numbers[i]) == 0)
			return 1;
	}
	return 0;
}

/* Screens one incoming SMS as the call filter screens a call. Returns 0 when it passes (the
   inbox keeps it), 1 when it was blocked and handled. */
int RuleProcessMessage(const char *sender, const char *text)
{
	static char numbers[MAX_NUMBERS][256];
	char path[DEVICE_PATH_MAX], line[256];
	int mode = AcceptAll, response = MoveToDeletedFolder, rejectunknow = 0, count = 0;
	device_path(path, "sms/rule/settings.txt");
	FILE *f = fopen(path, "r");
	if (f) {
		if (fgets(line, sizeof line, f))
			mode = atoi(line);
		if (fgets(line, sizeof line, f))
			response = atoi(line);
		if (fgets(line, sizeof line, f))
			rejectunknow = atoi(line);
		while (count < MAX_NUMBERS && fgets(line, sizeof line, f)) {
			line[strcspn(line, "\n")] = 0;
			snprintf(numbers[count++], 256, "%s", line);
		}
		fclose(f);
	}
	int blocked;
	if (mode != RejectAll && rejectunknow && sender[0] == 0)
		blocked = 1;
	else if (mode == RejectAll)
		blocked = 1;
	else if (mode == AcceptFromList || mode == AcceptOnlyContacts)
		blocked = !in_list(sender, numbers, count);
	else if (mode == RejectFromList)
		blocked = in_list(sender, numbers, count);
	else
		blocked = 0;
	if (!blocked)
		return 0;
	switch (response) {
	case MoveToDeletedFolder:
		device_log("sms/waste-basket.txt", sender, text, NULL);
		break;
	case MoveToBlockedFolder:
		device_log("sms/blocked.txt", sender, text, NULL);
		break;
	case Mute:
		device_log("sms/inbox.txt", sender, text, NULL);
		break;
	default:
		/* Reject and Reply with SMS delete it; the reply is the program's to send. */
		break;
	}
	queue_put("sms/rule/blocked", sender, text);
	return 1;
}
