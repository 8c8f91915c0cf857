/* The stand-in device's network: an incoming call on the device's line.
   ring NUMBER [NAME], or ring with no number for a hidden caller. What became of the call is
   written to calls/log.txt in the device's folder. */
#include "device.h"
#include <stdio.h>

int main(int argc, char **argv)
{
	if (argc > 3) {
		fprintf(stderr, "usage: ring [NUMBER [NAME]]\n");
		return 2;
	}
	if (queue_put("calls/incoming", argc > 1 ? argv[1] : "", argc > 2 ? argv[2] : "") != 0) {
		perror("ring");
		return 1;
	}
	return 0;
}
