/* Stand-in for Windows' kernel32.dll, of which 003 RegistryHelper calls GetPrivateProfileString
 * (DllImport "kernel32", CharSet.Unicode) to read Alrodor.ini. Built for Mono on Linux as libkernel32.so.
 * Strings arrive as UTF-16; the file is read as UTF-8 text; the path's backslashes are taken as slashes.
 * Section and key match without regard to case; the value is the text after '=' with spaces trimmed. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>

typedef uint16_t wchar16;

static void to_utf8(const wchar16 *in, char *out, size_t size)
{
    size_t n = 0;
    for (; in && *in && n + 4 < size; in++) {
        unsigned c = *in;
        if (c < 0x80) {
            out[n++] = (char)c;
        } else if (c < 0x800) {
            out[n++] = (char)(0xC0 | (c >> 6));
            out[n++] = (char)(0x80 | (c & 0x3F));
        } else {
            out[n++] = (char)(0xE0 | (c >> 12));
            out[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
            out[n++] = (char)(0x80 | (c & 0x3F));
        }
    }
    out[n] = 0;
}

static int to_utf16(const char *in, wchar16 *out, int size)
{
    int n = 0;
    const unsigned char *s = (const unsigned char *)in;
    while (*s && n < size - 1) {
        unsigned c = *s++;
        if (c >= 0xE0 && s[0] && s[1]) {
            c = ((c & 0x0F) << 12) | ((s[0] & 0x3F) << 6) | (s[1] & 0x3F);
            s += 2;
        } else if (c >= 0xC0 && s[0]) {
            c = ((c & 0x1F) << 6) | (s[0] & 0x3F);
            s += 1;
        }
        out[n++] = (wchar16)c;
    }
    if (size > 0)
        out[n] = 0;
    return n;
}

static char *trim(char *s)
{
    char *end;
    while (isspace((unsigned char)*s))
        s++;
    end = s + strlen(s);
    while (end > s && isspace((unsigned char)end[-1]))
        *--end = 0;
    return s;
}

int GetPrivateProfileString(const wchar16 *section, const wchar16 *key, const wchar16 *def,
                            wchar16 *ret, int size, const wchar16 *path)
{
    char sec[256], k[256], file[4096], line[4096], *p, *eq;
    const char *found = NULL;
    char value[4096];
    int in_section = 0;
    FILE *f;

    to_utf8(section, sec, sizeof sec);
    to_utf8(key, k, sizeof k);
    to_utf8(path, file, sizeof file);
    for (p = file; *p; p++)
        if (*p == '\\')
            *p = '/';

    f = fopen(file, "r");
    while (f && !found && fgets(line, sizeof line, f)) {
        p = trim(line);
        if (*p == '[') {
            eq = strchr(p, ']');
            if (eq)
                *eq = 0;
            in_section = strcasecmp(trim(p + 1), sec) == 0;
        } else if (in_section && (eq = strchr(p, '=')) != NULL) {
            *eq = 0;
            if (strcasecmp(trim(p), k) == 0) {
                strncpy(value, trim(eq + 1), sizeof value - 1);
                value[sizeof value - 1] = 0;
                found = value;
            }
        }
    }
    if (f)
        fclose(f);
    if (found)
        return to_utf16(found, ret, size);
    to_utf8(def, value, sizeof value);
    return to_utf16(value, ret, size);
}
