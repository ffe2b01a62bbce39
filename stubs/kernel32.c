/* Stand-in for Windows' kernel32.dll off Windows: only GetPrivateProfileSection (ANSI), read with libinih's ini_parse. */
#include <stdio.h>
#include <strings.h>
#include <ini.h>

struct section { const char *name; char *buffer; int size; int length; };

static int add_entry(void *user, const char *section, const char *key, const char *value)
{
    struct section *s = user;
    // Room for the entry's characters, leaving its NUL and the list's final NUL.
    int room = s->size - 2 - s->length;
    if (room > 0 && strcasecmp(section, s->name) == 0)
    {
        int written = snprintf(s->buffer + s->length, room + 1, "%s=%s", key, value);
        s->length += (written < room ? written : room) + 1;
    }
    return 1;
}

int GetPrivateProfileSection(const char *lpAppName, char *lpReturnedString, int nSize, const char *lpFileName)
{
    struct section s = { lpAppName, lpReturnedString, nSize, 0 };
    if (nSize < 1) return 0;
    ini_parse(lpFileName, add_entry, &s);
    lpReturnedString[s.length] = '\0';
    return s.length;
}
