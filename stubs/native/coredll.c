/* Stand-in for the device's coredll.dll: its window manager, process start and libraries
   (plain), its clipboard, its shell folders and shortcuts, and TAPI on the device's one cellular
   line. Calls reach the line from the device's "calls/incoming" queue (the ring command); what
   became of each call is written to "calls/log.txt". */
#define _GNU_SOURCE
#include "tapi.h"
#include <dlfcn.h>
#include <libgen.h>
#include <pthread.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

typedef int BOOL;

/* ---- window manager (plain): windows are known by their title ---- */

#define MAX_WINDOWS 32
static char window_titles[MAX_WINDOWS][256];
static int window_count;

void *FindWindow(const char *class_name, const char *title)
{
	(void)class_name;
	if (!title)
		return NULL;
	for (int i = 0; i < window_count; i++)
		if (strcmp(window_titles[i], title) == 0)
			return (void *)(intptr_t)(0x1000 + i);
	if (window_count == MAX_WINDOWS)
		return NULL;
	snprintf(window_titles[window_count], 256, "%s", title);
	return (void *)(intptr_t)(0x1000 + window_count++);
}

/* The device's foreground window is written to foreground.txt. */
BOOL SetForegroundWindow(void *hwnd)
{
	int i = (int)(intptr_t)hwnd - 0x1000;
	if (i < 0 || i >= window_count)
		return 0;
	char path[DEVICE_PATH_MAX];
	device_path(path, "foreground.txt");
	FILE *f = fopen(path, "w");
	if (f) {
		fprintf(f, "%s\n", window_titles[i]);
		fclose(f);
	}
	return 1;
}

void *GetCapture(void)
{
	return NULL;
}

/* ---- processes and libraries (plain) ---- */

BOOL CreateProcess(const char *image, const char *cmdline, void *pa, void *ta, int inherit,
		   int flags, void *env, void *dir, void *si, void *pi)
{
	(void)image; (void)cmdline; (void)pa; (void)ta; (void)inherit; (void)flags; (void)env; (void)dir; (void)si; (void)pi;
	return 1;
}

/* "name.dll" is libname.so beside this library. */
void *LoadLibrary(const char *name)
{
	Dl_info info;
	char self[DEVICE_PATH_MAX] = ".", path[DEVICE_PATH_MAX * 2], base[256];
	if (dladdr((void *)LoadLibrary, &info) && info.dli_fname)
		snprintf(self, sizeof self, "%s", info.dli_fname);
	snprintf(base, sizeof base, "%s", name);
	char *dot = strstr(base, ".dll");
	if (!dot)
		dot = strstr(base, ".DLL");
	if (dot)
		*dot = 0;
	snprintf(path, sizeof path, "%s/lib%s.so", dirname(self), base);
	return dlopen(path, RTLD_NOW);
}

BOOL FreeLibrary(void *module)
{
	return module && dlclose(module) == 0;
}

/* ---- clipboard ---- */

#define CLIPBOARD_FORMATS 32
static void *clipboard[CLIPBOARD_FORMATS];

void *LocalAlloc(int flags, int bytes)
{
	(void)flags;
	return calloc(1, bytes > 0 ? bytes : 1);
}

BOOL OpenClipboard(void *owner)
{
	(void)owner;
	return 1;
}

BOOL CloseClipboard(void)
{
	return 1;
}

BOOL EmptyClipboard(void)
{
	for (int i = 0; i < CLIPBOARD_FORMATS; i++) {
		free(clipboard[i]);
		clipboard[i] = NULL;
	}
	return 1;
}

BOOL IsClipboardFormatAvailable(unsigned format)
{
	return format < CLIPBOARD_FORMATS && clipboard[format] != NULL;
}

void *GetClipboardData(unsigned format)
{
	return format < CLIPBOARD_FORMATS ? clipboard[format] : NULL;
}

/* The clipboard owns the memory from then on. */
void *SetClipboardData(unsigned format, void *mem)
{
	if (format >= CLIPBOARD_FORMATS)
		return NULL;
	if (clipboard[format] != mem)
		free(clipboard[format]);
	clipboard[format] = mem;
	return mem;
}

/* ---- shell ---- */

#define CSIDL_STARTUP 0x0007

BOOL SHGetSpecialFolderPath(int owner, char *path, int folder, BOOL create)
{
	(void)owner; (void)create;
	if (folder != CSIDL_STARTUP)
		return 0;
	char full[DEVICE_PATH_MAX];
	snprintf(full, sizeof full, "%s/Windows/StartUp", device_folder());
	make_folders(full);
	/* The caller's buffer holds MAX_PATH characters. */
	snprintf(path, 255, "%s", full);
	return 1;
}

/* Writes a shortcut as the device does: "<length of target>#<target>". */
BOOL SHCreateShortcut(const char *shortcut, const char *target)
{
	char path[DEVICE_PATH_MAX];
	snprintf(path, sizeof path, "%s", shortcut);
	for (char *p = path; *p; p++)
		if (*p == '\\')
			*p = '/';
	FILE *f = fopen(path, "w");
	if (!f)
		return 0;
	fprintf(f, "%d#%s", (int)strlen(target), target);
	fclose(f);
	return 1;
}

/* ---- TAPI: one cellular line, one call at a time ---- */

#define MAX_APPS 8
#define QUEUE_SIZE 64
#define GIVE_UP_SECONDS 5

struct app {
	int used;
	HLINEAPP handle;
	int line_open;
	DWORD privileges;
	DWORD call_privilege;
	LINEMESSAGE queue[QUEUE_SIZE];
	int head, count;
};

struct call {
	HCALL handle;		/* 0 when there is no call */
	char number[64];
	char name[128];
	const char *outcome;
	time_t give_up;
};

static pthread_mutex_t tapi_lock = PTHREAD_MUTEX_INITIALIZER;
static struct app apps[MAX_APPS];
static struct call current;
static DWORD next_app = 0x100;
static DWORD next_call = 0x3000;
static DWORD next_request = 1;

#define LINE_HANDLE(i) (0x20000 + (i))

/* A handle is never given twice, so a closed session's handle stays invalid. */
static struct app *find_app(HLINEAPP h)
{
	for (int i = 0; i < MAX_APPS; i++)
		if (apps[i].used && apps[i].handle == h)
			return &apps[i];
	return NULL;
}

static void post(struct app *a, DWORD device, DWORD id, DWORD p1, DWORD p2, DWORD p3)
{
	if (a->count == QUEUE_SIZE)
		return;
	LINEMESSAGE *m = &a->queue[(a->head + a->count++) % QUEUE_SIZE];
	m->hDevice = device;
	m->dwMessageID = id;
	m->dwCallbackInstance = 0;
	m->dwParam1 = p1;
	m->dwParam2 = p2;
	m->dwParam3 = p3;
}

static void post_all(DWORD device, DWORD id, DWORD p1, DWORD p2, DWORD p3)
{
	for (int i = 0; i < MAX_APPS; i++)
		if (apps[i].used && apps[i].line_open)
			post(&apps[i], device, id, p1, p2, p3);
}

static int line_is_open(void)
{
	for (int i = 0; i < MAX_APPS; i++)
		if (apps[i].used && apps[i].line_open)
			return 1;
	return 0;
}

/* The call ends: the applications see it IDLE and the call log tells what became of it. */
static void end_call(void)
{
	device_log("calls/log.txt", current.number[0] ? current.number : "(hidden)", current.name, current.outcome);
	post_all(current.handle, LINE_CALLSTATE, LINECALLSTATE_IDLE, 0, 0);
	current.handle = 0;
}

/* Takes the next ringing call from the device's queue, and lets a caller give up. */
static void poll_line(void)
{
	if (current.handle && time(NULL) >= current.give_up)
		end_call();
	if (current.handle || !line_is_open())
		return;
	if (!queue_take("calls/incoming", current.number, sizeof current.number, current.name, sizeof current.name))
		return;
	current.handle = next_call++;
	current.outcome = "rang until the caller gave up";
	current.give_up = time(NULL) + GIVE_UP_SECONDS;
	for (int i = 0; i < MAX_APPS; i++) {
		struct app *a = &apps[i];
		if (!a->used || !a->line_open)
			continue;
		a->call_privilege = a->privileges & LINECALLPRIVILEGE_OWNER ? LINECALLPRIVILEGE_OWNER : LINECALLPRIVILEGE_MONITOR;
		post(a, LINE_HANDLE(i), LINE_APPNEWCALL, 0, current.handle, a->call_privilege);
		post(a, current.handle, LINE_CALLSTATE, LINECALLSTATE_OFFERING, 0, 0);
		post(a, current.handle, LINE_CALLINFO, LINECALLINFOSTATE_CALLERID, 0, 0);
	}
}

LONG lineInitializeEx(HLINEAPP *app, void *instance, void *callback, const WCHAR *name,
		      DWORD *devices, DWORD *version, void *params)
{
	(void)instance; (void)callback; (void)name; (void)params;
	pthread_mutex_lock(&tapi_lock);
	for (int i = 0; i < MAX_APPS; i++) {
		if (!apps[i].used) {
			memset(&apps[i], 0, sizeof apps[i]);
			apps[i].used = 1;
			apps[i].handle = *app = next_app++;
			*devices = 1;
			*version = 0x00020000;
			pthread_mutex_unlock(&tapi_lock);
			return 0;
		}
	}
	pthread_mutex_unlock(&tapi_lock);
	return LINEERR_OPERATIONFAILED;
}

LONG lineShutdown(HLINEAPP h)
{
	pthread_mutex_lock(&tapi_lock);
	struct app *a = find_app(h);
	if (a)
		a->used = 0;
	pthread_mutex_unlock(&tapi_lock);
	return a ? 0 : LINEERR_INVALAPPHANDLE;
}

LONG lineNegotiateAPIVersion(HLINEAPP h, DWORD device, DWORD low, DWORD high, DWORD *version, DWORD *ext)
{
	(void)low;
	if (!find_app(h))
		return LINEERR_INVALAPPHANDLE;
	if (device != 0)
		return LINEERR_BADDEVICEID;
	*version = high;
	*ext = 0;
	return 0;
}

LONG lineGetDevCaps(HLINEAPP h, DWORD device, DWORD version, DWORD ext, LINEDEVCAPS *caps)
{
	(void)version; (void)ext;
	if (!find_app(h))
		return LINEERR_INVALAPPHANDLE;
	if (device != 0)
		return LINEERR_BADDEVICEID;
	DWORD total = caps->dwTotalSize;
	if (!begin_struct(caps, sizeof(LINEDEVCAPS)))
		return LINEERR_STRUCTURETOOSMALL;
	put_string((uint8_t *)caps, total, &caps->dwUsedSize, &caps->dwNeededSize, &caps->dwProviderInfoSize, &caps->dwProviderInfoOffset, "Cellular TAPI Service Provider");
	put_string((uint8_t *)caps, total, &caps->dwUsedSize, &caps->dwNeededSize, &caps->dwLineNameSize, &caps->dwLineNameOffset, "Cellular Line");
	caps->dwStringFormat = STRINGFORMAT_UNICODE;
	caps->dwAddressModes = LINEADDRESSMODE_ADDRESSID;
	caps->dwNumAddresses = 1;
	caps->dwBearerModes = LINEBEARERMODE_VOICE;
	caps->dwMediaModes = LINEMEDIAMODE_INTERACTIVEVOICE | LINEMEDIAMODE_DATAMODEM;
	caps->dwMaxNumActiveCalls = 1;
	return 0;
}

LONG lineOpen(HLINEAPP h, DWORD device, HLINE *line, DWORD version, DWORD ext, DWORD instance,
	      DWORD privileges, DWORD media, void *params)
{
	(void)version; (void)ext; (void)instance; (void)media; (void)params;
	pthread_mutex_lock(&tapi_lock);
	struct app *a = find_app(h);
	LONG result = 0;
	if (!a)
		result = LINEERR_INVALAPPHANDLE;
	else if (device != 0)
		result = LINEERR_BADDEVICEID;
	else {
		a->line_open = 1;
		a->privileges = privileges;
		*line = LINE_HANDLE(a - apps);
	}
	pthread_mutex_unlock(&tapi_lock);
	return result;
}

/* Waits up to timeout milliseconds for the application's next message. */
LONG lineGetMessage(HLINEAPP h, LINEMESSAGE *message, DWORD timeout)
{
	struct timespec start, now;
	clock_gettime(CLOCK_MONOTONIC, &start);
	for (;;) {
		pthread_mutex_lock(&tapi_lock);
		struct app *a = find_app(h);
		if (!a) {
			pthread_mutex_unlock(&tapi_lock);
			return LINEERR_INVALAPPHANDLE;
		}
		poll_line();
		if (a->count) {
			*message = a->queue[a->head];
			a->head = (a->head + 1) % QUEUE_SIZE;
			a->count--;
			pthread_mutex_unlock(&tapi_lock);
			return 0;
		}
		pthread_mutex_unlock(&tapi_lock);
		clock_gettime(CLOCK_MONOTONIC, &now);
		if ((now.tv_sec - start.tv_sec) * 1000 + (now.tv_nsec - start.tv_nsec) / 1000000 >= (long)timeout)
			return LINEERR_OPERATIONFAILED;
		usleep(50000);
	}
}

static struct app *call_owner_app(HCALL call)
{
	/* Every application that has the line open sees the device's call by one handle. */
	if (!current.handle || call != current.handle)
		return NULL;
	for (int i = 0; i < MAX_APPS; i++)
		if (apps[i].used && apps[i].line_open)
			return &apps[i];
	return NULL;
}

LONG lineGetCallInfo(HCALL call, LINECALLINFO *info)
{
	pthread_mutex_lock(&tapi_lock);
	LONG result = 0;
	DWORD total = info->dwTotalSize;
	if (!call_owner_app(call))
		result = LINEERR_INVALCALLHANDLE;
	else if (!begin_struct(info, sizeof(LINECALLINFO)))
		result = LINEERR_STRUCTURETOOSMALL;
	else {
		info->hLine = LINE_HANDLE(0);
		info->dwBearerMode = LINEBEARERMODE_VOICE;
		info->dwMediaMode = LINEMEDIAMODE_INTERACTIVEVOICE;
		info->dwCallID = call;
		info->dwCallStates = LINECALLSTATE_IDLE | LINECALLSTATE_OFFERING;
		info->dwOrigin = LINECALLORIGIN_EXTERNAL;
		info->dwReason = LINECALLREASON_DIRECT;
		info->dwNumMonitors = 1;
		if (current.number[0]) {
			info->dwCallerIDFlags = LINECALLPARTYID_ADDRESS;
			put_string((uint8_t *)info, total, &info->dwUsedSize, &info->dwNeededSize, &info->dwCallerIDSize, &info->dwCallerIDOffset, current.number);
			if (current.name[0]) {
				info->dwCallerIDFlags |= LINECALLPARTYID_NAME;
				put_string((uint8_t *)info, total, &info->dwUsedSize, &info->dwNeededSize, &info->dwCallerIDNameSize, &info->dwCallerIDNameOffset, current.name);
			}
		} else {
			info->dwCallerIDFlags = LINECALLPARTYID_BLOCKED;
		}
	}
	pthread_mutex_unlock(&tapi_lock);
	return result;
}

LONG lineSetCallPrivilege(HCALL call, DWORD privilege)
{
	pthread_mutex_lock(&tapi_lock);
	struct app *a = call_owner_app(call);
	if (a)
		a->call_privilege = privilege;
	pthread_mutex_unlock(&tapi_lock);
	return a ? 0 : LINEERR_INVALCALLHANDLE;
}

/* Asynchronous as in TAPI: returns a request ID and answers it with LINE_REPLY. The call is
   dropped at once. */
LONG lineDrop(HCALL call, const char *user_info, DWORD size)
{
	(void)user_info; (void)size;
	pthread_mutex_lock(&tapi_lock);
	struct app *a = call_owner_app(call);
	LONG result;
	if (!a)
		result = LINEERR_INVALCALLHANDLE;
	else if (a->call_privilege != LINECALLPRIVILEGE_OWNER)
		result = LINEERR_NOTOWNER;
	else {
		result = next_request++;
		post(a, 0, LINE_REPLY, result, 0, 0);
		current.outcome = "dropped";
		end_call();
	}
	pthread_mutex_unlock(&tapi_lock);
	return result;
}

/* The phone application takes the call; it rings there until its caller gives up. */
LONG lineHandoff(HCALL call, const WCHAR *target, DWORD media)
{
	(void)target; (void)media;
	pthread_mutex_lock(&tapi_lock);
	struct app *a = call_owner_app(call);
	if (a)
		current.outcome = "handed to the phone application";
	pthread_mutex_unlock(&tapi_lock);
	return a ? 0 : LINEERR_INVALCALLHANDLE;
}

LONG lineDeallocateCall(HCALL call)
{
	(void)call;
	return 0;
}
