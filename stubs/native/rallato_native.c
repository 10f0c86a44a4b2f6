/*
 * Stand-in for the native Windows and product DLLs that Rallato.Shared.Nondb calls, for Linux
 * under Mono (mapped by Rallato.Shared.Nondb.dll.config):
 *   kernel32      GetPrivateProfileString / WritePrivateProfileString (Windows INI rules)
 *   Rallato32     INF and group profile settings, the product's folders, tutor mode, help URL
 *   RallatoUtils  the e-prescribe call
 *   ApptbookDLL   the appointment book's view delete (the appointment book is a host program)
 *   user32        window activation
 *   MAPI32        MAPISendMail: the mail client, writing each message to an outbox folder
 * Every file and folder lives under the folder named by RALLATO_STUB_ROOT (default: the current
 * folder): Rallato.inf, <group>.ini, Data/, Doc/, Export/, Pictures/, WebUpdate/, EClaims/,
 * Outbox/, and the logs HelpURL.log, EPrescribe.log and Apptbook.log that record the calls.
 */
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define LINE_MAX_LEN 4096

static const char *root(void)
{
    const char *r = getenv("RALLATO_STUB_ROOT");
    return (r && *r) ? r : ".";
}

static void root_file(char *out, size_t size, const char *name)
{
    snprintf(out, size, "%s/%s", root(), name);
}

static char *trim(char *s)
{
    char *e;
    while (isspace((unsigned char)*s)) s++;
    e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = '\0';
    return s;
}

/* Finds key in section (both without case); copies its value into out. Returns 1 when found. */
static int ini_read(const char *file, const char *section, const char *key, char *out, size_t size)
{
    char line[LINE_MAX_LEN];
    int in_section = 0, found = 0;
    FILE *f = fopen(file, "r");
    if (!f) return 0;
    while (!found && fgets(line, sizeof line, f)) {
        char *t = trim(line), *eq;
        if (*t == '[') {
            char *close = strchr(t, ']');
            if (close) *close = '\0';
            in_section = strcasecmp(trim(t + 1), section) == 0;
        } else if (in_section && (eq = strchr(t, '=')) != NULL) {
            *eq = '\0';
            if (strcasecmp(trim(t), key) == 0) {
                snprintf(out, size, "%s", trim(eq + 1));
                found = 1;
            }
        }
    }
    fclose(f);
    return found;
}

/* Sets key in section, creating the file, section or key, or replacing the value. */
static int ini_write(const char *file, const char *section, const char *key, const char *value)
{
    char line[LINE_MAX_LEN], copy[LINE_MAX_LEN], kv[LINE_MAX_LEN];
    char **lines = NULL;
    int count = 0, i, in_section = 0, section_end = -1, key_at = -1;
    FILE *f = fopen(file, "r");

    if (f) {
        while (fgets(line, sizeof line, f)) {
            lines = realloc(lines, sizeof(char *) * (count + 1));
            lines[count++] = strdup(line);
        }
        fclose(f);
    }
    for (i = 0; i < count && key_at < 0; i++) {
        char *t, *eq;
        snprintf(copy, sizeof copy, "%s", lines[i]);
        t = trim(copy);
        if (*t == '[') {
            char *close = strchr(t, ']');
            if (close) *close = '\0';
            in_section = strcasecmp(trim(t + 1), section) == 0;
        } else if (in_section && (eq = strchr(t, '=')) != NULL) {
            *eq = '\0';
            if (strcasecmp(trim(t), key) == 0) key_at = i;
        }
        if (in_section && *t) section_end = i;
    }
    snprintf(kv, sizeof kv, "%s=%s\n", key, value ? value : "");
    f = fopen(file, "w");
    if (!f) return 0;
    for (i = 0; i < count; i++) {
        if (i == key_at) {
            if (value) fputs(kv, f);
        } else {
            fputs(lines[i], f);
            if (lines[i][strlen(lines[i]) - 1] != '\n') fputc('\n', f);
        }
        if (i == section_end && key_at < 0 && value) fputs(kv, f);
        free(lines[i]);
    }
    if (section_end < 0 && value) fprintf(f, "[%s]\n%s", section, kv);
    fclose(f);
    free(lines);
    return 1;
}

static int copy_out(char *out, int size, const char *value)
{
    if (!out || size <= 0) return 0;
    snprintf(out, (size_t)size, "%s", value);
    return (int)strlen(out);
}

static void append_log(const char *name, const char *text)
{
    char path[1024];
    FILE *f;
    root_file(path, sizeof path, name);
    f = fopen(path, "a");
    if (!f) return;
    fputs(text, f);
    fputc('\n', f);
    fclose(f);
}

/* ---- kernel32 ---- */

int GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *file)
{
    char value[LINE_MAX_LEN];
    if (!ini_read(file, section, key, value, sizeof value))
        snprintf(value, sizeof value, "%s", def ? def : "");
    return copy_out(ret, size, value);
}

int WritePrivateProfileString(const char *section, const char *key, const char *value, const char *file)
{
    return ini_write(file, section, key, value);
}

/* ---- Rallato32 ---- */

static void inf_file(char *out, size_t size) { root_file(out, size, "Rallato.inf"); }

static void group_file(char *out, size_t size, const char *group)
{
    char name[512];
    snprintf(name, sizeof name, "%s.ini", group);
    root_file(out, size, name);
}

unsigned int RALLATO_GetPrivateInfString(const char *section, const char *key, const char *def, char *ret, unsigned int size)
{
    char file[1024];
    inf_file(file, sizeof file);
    return (unsigned int)GetPrivateProfileString(section, key, def, ret, (int)size, file);
}

static int read_int(const char *file, const char *section, const char *key, int def)
{
    char value[LINE_MAX_LEN];
    if (!ini_read(file, section, key, value, sizeof value) || !*value)
        return def;
    return atoi(value);
}

unsigned int RALLATO_GetPrivateInfInt(const char *section, const char *key, int def)
{
    char file[1024];
    inf_file(file, sizeof file);
    return (unsigned int)read_int(file, section, key, def);
}

int RALLATO_WritePrivateInfString(const char *section, const char *key, const char *value)
{
    char file[1024];
    inf_file(file, sizeof file);
    return ini_write(file, section, key, value);
}

int RALLATO_GetPrivateProfileInt(const char *section, const char *key, int def, const char *group)
{
    char file[1024];
    group_file(file, sizeof file, group);
    return read_int(file, section, key, def);
}

int RALLATO_GetPrivateProfileString(const char *section, const char *key, const char *def, char *ret, int size, const char *group)
{
    char file[1024];
    group_file(file, sizeof file, group);
    return GetPrivateProfileString(section, key, def, ret, size, file);
}

int RALLATO_InTutorMode(void)
{
    char file[1024];
    inf_file(file, sizeof file);
    return read_int(file, "GENERAL", "TutorMode", 0);
}

/* The product's folders, each under the root and ending in a separator. They exist as in an
   installation, except the patient picture folder, which the library creates on first use. */
static int folder(const char *name, char *buf, int size)
{
    char path[1024];
    snprintf(path, sizeof path, "%s/%s/", root(), name);
    mkdir(root(), 0777);
    if (strcmp(name, "Pictures") != 0) mkdir(path, 0777);
    return copy_out(buf, size, path);
}

int RALLATO_GetCurrentDbCommonPath(char *buf, int size) { return folder("Data", buf, size); }
int RALLATO_GetDocPath(char *buf, int size) { return folder("Doc", buf, size); }
int RALLATO_GetExportPath(char *buf, int size) { return folder("Export", buf, size); }
int RALLATO_GetPatientPicturePath(char *buf, int size) { return folder("Pictures", buf, size); }
int RALLATO_GetDxWebUpdatePath(char *buf, int size) { return folder("WebUpdate", buf, size); }
int RALLATO_GetEClaimsPath(char *buf, int size) { return folder("EClaims", buf, size); }

void RALLATO_GoToHelpURL(int type)
{
    char text[64];
    snprintf(text, sizeof text, "%d", type);
    append_log("HelpURL.log", text);
}

/* ---- RallatoUtils_Dll ---- */

int DTXUTIL_CallEPrescribe(const char *cmds, int patId, int locId, const char *provId)
{
    char text[LINE_MAX_LEN];
    snprintf(text, sizeof text, "%s|%d|%d|%s", cmds ? cmds : "", patId, locId, provId ? provId : "");
    append_log("EPrescribe.log", text);
    return 0;
}

/* ---- ApptbookDLL ---- */

int APPTBOOK_DeleteApptBookViewWrapper(void *hwnd, int view)
{
    char text[64];
    snprintf(text, sizeof text, "%d", view);
    append_log("Apptbook.log", text);
    return 1;
}

/* ---- user32 ---- */

int SetForegroundWindow(void *hwnd) { return 1; }
int ShowWindow(void *hwnd, int cmd) { return 1; }

/* ---- MAPI32 (Simple MAPI) ---- */

typedef struct {
    unsigned int reserved, recipClass;
    char *name, *address;
    unsigned int eidSize;
    void *entryId;
} MapiRecipDesc;

typedef struct {
    unsigned int reserved, flags, position;
    char *pathName, *fileName;
    void *fileType;
} MapiFileDesc;

typedef struct {
    unsigned int reserved;
    char *subject, *noteText, *messageType, *dateReceived, *conversationId;
    unsigned int flags;
    MapiRecipDesc *originator;
    unsigned int recipCount;
    MapiRecipDesc *recips;
    unsigned int fileCount;
    MapiFileDesc *files;
} MapiMessage;

#define MAPI_DIALOG 0x00000008

/* Writes the message to Outbox/message<N>.txt under the root and answers SUCCESS_SUCCESS (0). */
unsigned int MAPISendMail(void *session, void *hwnd, MapiMessage *msg, unsigned int flags, unsigned int reserved)
{
    char dir[1024], path[1100];
    unsigned int i, n;
    FILE *f = NULL;
    snprintf(dir, sizeof dir, "%s/Outbox", root());
    mkdir(root(), 0777);
    mkdir(dir, 0777);
    for (n = 1; n < 100000; n++) {
        struct stat st;
        snprintf(path, sizeof path, "%s/message%u.txt", dir, n);
        if (stat(path, &st) != 0) { f = fopen(path, "w"); break; }
    }
    if (!f) return 2; /* MAPI_E_FAILURE */
    fprintf(f, "Dialog: %s\n", (flags & MAPI_DIALOG) ? "yes" : "no");
    for (i = 0; i < msg->recipCount; i++)
        fprintf(f, "To: %s\n", msg->recips[i].name ? msg->recips[i].name : "");
    for (i = 0; i < msg->fileCount; i++)
        fprintf(f, "Attachment: %s\n", msg->files[i].pathName ? msg->files[i].pathName : "");
    fprintf(f, "Subject: %s\n\n%s\n", msg->subject ? msg->subject : "", msg->noteText ? msg->noteText : "");
    fclose(f);
    return 0;
}
