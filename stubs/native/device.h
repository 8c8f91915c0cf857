/* The stand-in device's shared helpers: its folder, its files and UTF-16 text. */
#ifndef DEVICE_H
#define DEVICE_H

#include <stddef.h>
#include <stdint.h>

typedef uint32_t DWORD;
typedef int32_t LONG;
typedef uint16_t WCHAR;

#define DEVICE_PATH_MAX 1024

/* The device's folder: CSB_DEVICE_DIR, by default "device" beside the program (the folder of
   the library or command that asks). Created when missing. */
const char *device_folder(void);
/* device_folder()/relative, with its parent folders created. */
void device_path(char *out, const char *relative);
void make_folders(const char *path);
/* Appends one line of tab-separated fields, stamped with the time, to a file of the device. */
void device_log(const char *relative, const char *a, const char *b, const char *c);
/* Reads key's value from the device's description (device.txt), made with defaults if missing. */
void device_info(const char *key, char *value, size_t size);
/* Queue folders of one-message files, oldest first. */
int queue_put(const char *relative, const char *first, const char *second);
int queue_take(const char *relative, char *first, size_t first_size, char *second, size_t second_size);

/* UTF-16 <-> UTF-8. */
void utf16_to_utf8(const WCHAR *in, size_t in_chars, char *out, size_t out_size);
size_t utf8_to_utf16(const char *in, WCHAR *out, size_t out_chars);
size_t wcslen16(const WCHAR *s);
/* Copies text as UTF-16 with its terminator to base + *used and stores its size and offset, as
   TAPI lays out a structure's variable part; adds its size to *needed, and stores nothing when
   it does not fit in total bytes. */
int put_string(uint8_t *base, DWORD total, DWORD *used, DWORD *needed, DWORD *size_field, DWORD *offset_field, const char *text);

#endif
