/* The stand-in device's network and inbox: delivers one SMS to the device.
   deliver-sms NUMBER TEXT, or deliver-sms TEXT for a hidden sender. While the SMS rule is
   registered it screens the message; one that passes goes to the inbox (sms/inbox.txt). */
#include "device.h"
#include <stdio.h>
#include <unistd.h>

int RuleProcessMessage(const char *sender, const char *text);

int main(int argc, char **argv)
{
	if (argc < 2 || argc > 3) {
		fprintf(stderr, "usage: deliver-sms [NUMBER] TEXT\n");
		return 2;
	}
	const char *sender = argc == 3 ? argv[1] : "";
	const char *text = argv[argc - 1];
	char registered[DEVICE_PATH_MAX];
	device_path(registered, "sms/rule/registered");
	if (access(registered, F_OK) == 0 && RuleProcessMessage(sender, text)) {
		printf("blocked by the SMS rule\n");
		return 0;
	}
	device_log("sms/inbox.txt", sender, text, NULL);
	printf("delivered to the inbox\n");
	return 0;
}
