/* Stand-in for the device's cellcore.dll: the cellular TAPI extensions, answered from the
   device's description (device.txt in the device's folder). */
#include "tapi.h"
#include <string.h>

LONG lineGetGeneralInfo(HLINE line, LINEGENERALINFO *info)
{
	(void)line;
	static const char *keys[] = { "Manufacturer", "Model", "Revision", "IMEI", "SubscriberNumber" };
	DWORD total = info->dwTotalSize;
	if (!begin_struct(info, sizeof(LINEGENERALINFO)))
		return LINEERR_STRUCTURETOOSMALL;
	DWORD *fields = &info->dwManufacturerSize;
	for (int i = 0; i < 5; i++) {
		char value[256];
		device_info(keys[i], value, sizeof value);
		put_string((uint8_t *)info, total, &info->dwUsedSize, &info->dwNeededSize, &fields[2 * i], &fields[2 * i + 1], value);
	}
	return 0;
}

LONG lineGetCurrentOperator(HLINE line, LINEOPERATOR *op)
{
	(void)line;
	char name[256];
	memset(op, 0, sizeof *op);
	device_info("Operator", name, sizeof name);
	op->dwValidFields = LINEOPFORMAT_ALPHALONG;
	op->dwStatus = LINEOPSTATUS_CURRENT;
	utf8_to_utf16(name, op->lpszLongName, MAX_LENGTH_OPERATOR_LONG);
	return 0;
}

LONG lineGetCurrentSystemType(HLINE line, DWORD *type)
{
	(void)line;
	static const struct { const char *name; DWORD value; } types[] = {
		{ "NONE", LINESYSTEMTYPE_NONE }, { "IS95A", LINESYSTEMTYPE_IS95A }, { "IS95B", LINESYSTEMTYPE_IS95B },
		{ "GSM", LINESYSTEMTYPE_GSM }, { "GPRS", LINESYSTEMTYPE_GPRS }, { "EDGE", LINESYSTEMTYPE_EDGE },
		{ "UMTS", LINESYSTEMTYPE_UMTS }, { "HSDPA", LINESYSTEMTYPE_HSDPA },
	};
	char name[64];
	device_info("SystemType", name, sizeof name);
	*type = LINESYSTEMTYPE_NONE;
	for (unsigned i = 0; i < sizeof types / sizeof types[0]; i++)
		if (strcmp(types[i].name, name) == 0)
			*type = types[i].value;
	return 0;
}
