/* tapi.h's and extapi.h's values and structure layouts, as the device (32-bit handles) has
   them, for the stand-in device's telephony. */
#ifndef STUB_TAPI_H
#define STUB_TAPI_H

#include "device.h"
#include <string.h>

typedef DWORD HLINEAPP, HLINE, HCALL;

#define LINEERR_BADDEVICEID		0x80000002
#define LINEERR_INVALAPPHANDLE		0x80000015
#define LINEERR_INVALCALLHANDLE		0x80000018
#define LINEERR_INVALLINEHANDLE		0x8000002B
#define LINEERR_NOTOWNER		0x80000046
#define LINEERR_OPERATIONFAILED		0x80000048
#define LINEERR_STRUCTURETOOSMALL	0x8000004D

#define LINE_CALLINFO			1
#define LINE_CALLSTATE			2
#define LINE_REPLY			12
#define LINE_APPNEWCALL			23

#define LINECALLSTATE_IDLE		0x00000001
#define LINECALLSTATE_OFFERING		0x00000002
#define LINECALLINFOSTATE_CALLERID	0x00008000
#define LINECALLPRIVILEGE_MONITOR	0x00000002
#define LINECALLPRIVILEGE_OWNER		0x00000004
#define LINEMEDIAMODE_INTERACTIVEVOICE	0x00000004
#define LINEMEDIAMODE_DATAMODEM		0x00000010
#define LINEBEARERMODE_VOICE		0x00000001
#define LINEADDRESSMODE_ADDRESSID	0x00000001
#define LINECALLORIGIN_EXTERNAL		0x00000004
#define LINECALLREASON_DIRECT		0x00000001
#define LINECALLPARTYID_BLOCKED		0x00000001
#define LINECALLPARTYID_NAME		0x00000004
#define LINECALLPARTYID_ADDRESS		0x00000008
#define STRINGFORMAT_UNICODE		0x00000004

#define LINESYSTEMTYPE_NONE		0x00000000
#define LINESYSTEMTYPE_IS95A		0x00000001
#define LINESYSTEMTYPE_IS95B		0x00000002
#define LINESYSTEMTYPE_GSM		0x00000008
#define LINESYSTEMTYPE_GPRS		0x00000010
#define LINESYSTEMTYPE_EDGE		0x00000020
#define LINESYSTEMTYPE_UMTS		0x00000100
#define LINESYSTEMTYPE_HSDPA		0x00000200

typedef struct {
	DWORD hDevice;
	DWORD dwMessageID;
	DWORD dwCallbackInstance;
	DWORD dwParam1;
	DWORD dwParam2;
	DWORD dwParam3;
} LINEMESSAGE;

typedef struct {
	DWORD dwDialPause;
	DWORD dwDialSpeed;
	DWORD dwDigitDuration;
	DWORD dwWaitForDialtone;
} LINEDIALPARAMS;

typedef struct {
	DWORD dwTotalSize, dwNeededSize, dwUsedSize;
	DWORD dwProviderInfoSize, dwProviderInfoOffset;
	DWORD dwSwitchInfoSize, dwSwitchInfoOffset;
	DWORD dwPermanentLineID;
	DWORD dwLineNameSize, dwLineNameOffset;
	DWORD dwStringFormat, dwAddressModes, dwNumAddresses, dwBearerModes, dwMaxRate, dwMediaModes;
	DWORD dwGenerateToneModes, dwGenerateToneMaxNumFreq, dwGenerateDigitModes;
	DWORD dwMonitorToneMaxNumFreq, dwMonitorToneMaxNumEntries, dwMonitorDigitModes;
	DWORD dwGatherDigitsMinTimeout, dwGatherDigitsMaxTimeout;
	DWORD dwMedCtlDigitMaxListSize, dwMedCtlMediaMaxListSize, dwMedCtlToneMaxListSize, dwMedCtlCallStateMaxListSize;
	DWORD dwDevCapFlags, dwMaxNumActiveCalls, dwAnswerMode, dwRingModes, dwLineStates;
	DWORD dwUUIAcceptSize, dwUUIAnswerSize, dwUUIMakeCallSize, dwUUIDropSize, dwUUISendUserUserInfoSize, dwUUICallInfoSize;
	LINEDIALPARAMS MinDialParams, MaxDialParams, DefaultDialParams;
	DWORD dwNumTerminals, dwTerminalCapsSize, dwTerminalCapsOffset, dwTerminalTextEntrySize, dwTerminalTextSize, dwTerminalTextOffset;
	DWORD dwDevSpecificSize, dwDevSpecificOffset;
	DWORD dwLineFeatures;
	DWORD dwSettableDevStatus, dwDeviceClassesSize, dwDeviceClassesOffset;
} LINEDEVCAPS;

typedef struct {
	DWORD dwTotalSize, dwNeededSize, dwUsedSize;
	HLINE hLine;
	DWORD dwLineDeviceID, dwAddressID, dwBearerMode, dwRate, dwMediaMode, dwAppSpecific;
	DWORD dwCallID, dwRelatedCallID, dwCallParamFlags, dwCallStates;
	DWORD dwMonitorDigitModes, dwMonitorMediaModes;
	LINEDIALPARAMS DialParams;
	DWORD dwOrigin, dwReason, dwCompletionID, dwNumOwners, dwNumMonitors, dwCountryCode, dwTrunk;
	DWORD dwCallerIDFlags, dwCallerIDSize, dwCallerIDOffset, dwCallerIDNameSize, dwCallerIDNameOffset;
	DWORD dwCalledIDFlags, dwCalledIDSize, dwCalledIDOffset, dwCalledIDNameSize, dwCalledIDNameOffset;
	DWORD dwConnectedIDFlags, dwConnectedIDSize, dwConnectedIDOffset, dwConnectedIDNameSize, dwConnectedIDNameOffset;
	DWORD dwRedirectionIDFlags, dwRedirectionIDSize, dwRedirectionIDOffset, dwRedirectionIDNameSize, dwRedirectionIDNameOffset;
	DWORD dwRedirectingIDFlags, dwRedirectingIDSize, dwRedirectingIDOffset, dwRedirectingIDNameSize, dwRedirectingIDNameOffset;
	DWORD dwAppNameSize, dwAppNameOffset;
	DWORD dwDisplayableAddressSize, dwDisplayableAddressOffset;
	DWORD dwCalledPartySize, dwCalledPartyOffset;
	DWORD dwCommentSize, dwCommentOffset;
	DWORD dwDisplaySize, dwDisplayOffset;
	DWORD dwUserUserInfoSize, dwUserUserInfoOffset;
	DWORD dwHighLevelCompSize, dwHighLevelCompOffset;
	DWORD dwLowLevelCompSize, dwLowLevelCompOffset;
	DWORD dwChargingInfoSize, dwChargingInfoOffset;
	DWORD dwTerminalModesSize, dwTerminalModesOffset;
	DWORD dwDevSpecificSize, dwDevSpecificOffset;
	DWORD dwCallTreatment, dwCallDataSize, dwCallDataOffset;
	DWORD dwSendingFlowspecSize, dwSendingFlowspecOffset, dwReceivingFlowspecSize, dwReceivingFlowspecOffset;
} LINECALLINFO;

/* extapi.h */
typedef struct {
	DWORD dwTotalSize, dwNeededSize, dwUsedSize;
	DWORD dwManufacturerSize, dwManufacturerOffset;
	DWORD dwModelSize, dwModelOffset;
	DWORD dwRevisionSize, dwRevisionOffset;
	DWORD dwSerialNumberSize, dwSerialNumberOffset;
	DWORD dwSubscriberNumberSize, dwSubscriberNumberOffset;
} LINEGENERALINFO;

#define MAX_LENGTH_OPERATOR_LONG	32
#define MAX_LENGTH_OPERATOR_SHORT	16
#define MAX_LENGTH_OPERATOR_NUMERIC	16
#define LINEOPFORMAT_ALPHALONG		0x00000001
#define LINEOPSTATUS_CURRENT		0x00000003

typedef struct {
	DWORD dwIndex;
	DWORD dwValidFields;
	DWORD dwStatus;
	WCHAR lpszLongName[MAX_LENGTH_OPERATOR_LONG];
	WCHAR lpszShortName[MAX_LENGTH_OPERATOR_SHORT];
	WCHAR lpszNumName[MAX_LENGTH_OPERATOR_NUMERIC];
} LINEOPERATOR;

/* Clears a variable-size structure that begins with dwTotalSize, dwNeededSize and dwUsedSize,
   keeping its total size, its fixed part used; 0 when the fixed part does not fit. */
static inline int begin_struct(void *structure, DWORD fixed)
{
	DWORD *sizes = structure, total = sizes[0];
	if (total < fixed)
		return 0;
	memset(structure, 0, total);
	sizes[0] = total;
	sizes[1] = sizes[2] = fixed;
	return 1;
}

#endif
