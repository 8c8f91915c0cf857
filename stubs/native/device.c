/* The stand-in device's shared helpers. */
#define _GNU_SOURCE
#include "device.h"
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <libgen.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

static const char *default_description =
	"Manufacturer=Stand-in Devices\n"
	"Model=CSB Phone\n"
	"Revision=1.0.0\n"
	"IMEI=350000000000001\n"
	"SubscriberNumber=+15550100\n"
	"Operator=Stand-in Mobile\n"
	"SystemType=GSM\n";

void make_folders(const char *path)
{
	char buf[DEVICE_PATH_MAX];
	snprintf(buf, sizeof buf, "%s", path);
	for (char *p = buf + 1; *p; p++) {
		if (*p == '/') {
			*p = 0;
			mkdir(buf, 0755);
			*p = '/';
		}
	}
	mkdir(buf, 0755);
}

const char *device_folder(void)
{
	static char folder[DEVICE_PATH_MAX];
	const char *env = getenv("CSB_DEVICE_DIR");
	if (env && *env) {
		snprintf(folder, sizeof folder, "%s", env);
	} else {
		Dl_info info;
		char self[DEVICE_PATH_MAX] = ".";
		if (dladdr((void *)device_folder, &info) && info.dli_fname && strchr(info.dli_fname, '/'))
			snprintf(self, sizeof self, "%s", info.dli_fname);
		else if (readlink("/proc/self/exe", self, sizeof self - 1) < 0)
			snprintf(self, sizeof self, ".");
		snprintf(folder, sizeof folder, "%s/device", dirname(self));
	}
	make_folders(folder);
	return folder;
}

void device_path(char *out, const char *relative)
{
	snprintf(out, DEVICE_PATH_MAX, "%s/%s", device_folder(), relative);
	char parent[DEVICE_PATH_MAX];
	snprintf(parent, sizeof parent, "%s", out);
	make_folders(dirname(parent));
}

void device_log(const char *relative, const char *a, const char *b, const char *c)
{
	char path[DEVICE_PATH_MAX], stamp[32];
	time_t now = time(NULL);
	strftime(stamp, sizeof stamp, "%Y-%m-%d %H:%M:%S", localtime(&now));
	device_path(path, relative);
	FILE *f = fopen(path, "a");
	if (!f)
		return;
	fprintf(f, "%s\t%s\t%s", stamp, a, b);
	if (c)
		fprintf(f, "\t%s", c);
	fputc('\n', f);
	fclose(f);
}

void device_info(const char *key, char *value, size_t size)
{
	char path[DEVICE_PATH_MAX], line[512];
	device_path(path, "device.txt");
	FILE *f = fopen(path, "r");
	if (!f) {
		f = fopen(path, "w");
		if (f) {
			fputs(default_description, f);
			fclose(f);
		}
		f = fopen(path, "r");
	}
	value[0] = 0;
	if (!f)
		return;
	size_t keylen = strlen(key);
	while (fgets(line, sizeof line, f)) {
		line[strcspn(line, "\r\n")] = 0;
		if (strncmp(line, key, keylen) == 0 && line[keylen] == '=') {
			snprintf(value, size, "%s", line + keylen + 1);
			break;
		}
	}
	fclose(f);
}

int queue_put(const char *relative, const char *first, const char *second)
{
	char folder[DEVICE_PATH_MAX], tmp[DEVICE_PATH_MAX + 64], name[DEVICE_PATH_MAX + 64];
	struct timespec ts;
	clock_gettime(CLOCK_REALTIME, &ts);
	snprintf(folder, sizeof folder, "%s/%s", device_folder(), relative);
	make_folders(folder);
	snprintf(tmp, sizeof tmp, "%s/.%d.tmp", folder, (int)getpid());
	snprintf(name, sizeof name, "%s/%020lld-%d", folder,
		 (long long)ts.tv_sec * 1000000000LL + ts.tv_nsec, (int)getpid());
	FILE *f = fopen(tmp, "w");
	if (!f)
		return -1;
	fprintf(f, "%s\n%s\n", first, second);
	fclose(f);
	return rename(tmp, name);
}

static int visible(const struct dirent *d)
{
	return d->d_name[0] != '.';
}

int queue_take(const char *relative, char *first, size_t first_size, char *second, size_t second_size)
{
	char folder[DEVICE_PATH_MAX], name[DEVICE_PATH_MAX + 300];
	struct dirent **list;
	snprintf(folder, sizeof folder, "%s/%s", device_folder(), relative);
	int n = scandir(folder, &list, visible, alphasort);
	if (n <= 0)
		return 0;
	snprintf(name, sizeof name, "%s/%s", folder, list[0]->d_name);
	for (int i = 0; i < n; i++)
		free(list[i]);
	free(list);
	FILE *f = fopen(name, "r");
	if (!f)
		return 0;
	first[0] = second[0] = 0;
	if (fgets(first, first_size, f))
		first[strcspn(first, "\n")] = 0;
	if (fgets(second, second_size, f))
		second[strcspn(second, "\n")] = 0;
	fclose(f);
	/* Another reader that took it first wins. */
	return unlink(name) == 0;
}

size_t wcslen16(const WCHAR *s)
{
	size_t n = 0;
	while (s && s[n])
		n++;
	return n;
}

void utf16_to_utf8(const WCHAR *in, size_t in_chars, char *out, size_t out_size)
{
	size_t o = 0;
	for (size_t i = 0; in && i < in_chars && in[i]; i++) {
		uint32_t c = in[i];
		if (c >= 0xD800 && c < 0xDC00 && i + 1 < in_chars && in[i + 1] >= 0xDC00 && in[i + 1] < 0xE000) {
			c = 0x10000 + ((c - 0xD800) << 10) + (in[i + 1] - 0xDC00);
			i++;
		}
		char buf[4];
		size_t n;
		if (c < 0x80) { buf[0] = c; n = 1; }
		else if (c < 0x800) { buf[0] = 0xC0 | (c >> 6); buf[1] = 0x80 | (c & 0x3F); n = 2; }
		else if (c < 0x10000) { buf[0] = 0xE0 | (c >> 12); buf[1] = 0x80 | ((c >> 6) & 0x3F); buf[2] = 0x80 | (c & 0x3F); n = 3; }
		else { buf[0] = 0xF0 | (c >> 18); buf[1] = 0x80 | ((c >> 12) & 0x3F); buf[2] = 0x80 | ((c >> 6) & 0x3F); buf[3] = 0x80 | (c & 0x3F); n = 4; }
		if (o + n >= out_size)
			break;
		memcpy(out + o, buf, n);
		o += n;
	}
	if (out_size)
		out[o] = 0;
}

size_t utf8_to_utf16(const char *in, WCHAR *out, size_t out_chars)
{
	const unsigned char *s = (const unsigned char *)in;
	size_t o = 0;
	while (*s && o + 1 < out_chars) {
		uint32_t c = *s++;
		int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
		if (extra)
			c &= 0x3F >> extra;
		while (extra-- && (*s & 0xC0) == 0x80)
			c = (c << 6) | (*s++ & 0x3F);
		if (c >= 0x10000) {
			if (o + 2 >= out_chars)
				break;
			c -= 0x10000;
			out[o++] = 0xD800 + (c >> 10);
			out[o++] = 0xDC00 + (c & 0x3FF);
		} else {
			out[o++] = c;
		}
	}
	out[o] = 0;
	return o;
}

int put_string(uint8_t *base, DWORD total, DWORD *used, DWORD *needed, DWORD *size_field, DWORD *offset_field, const char *text)
{
	WCHAR wide[512];
	size_t chars = utf8_to_utf16(text, wide, 512);
	DWORD bytes = (DWORD)(chars + 1) * 2;
	*needed += bytes;
	if (*used + bytes > total)
		return 0;
	memcpy(base + *used, wide, bytes);
	*offset_field = *used;
	*size_field = bytes;
	*used += bytes;
	return 1;
}
