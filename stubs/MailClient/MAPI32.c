/* MAPI32.c - stand-in for the MAPI mail client behind MAPI32.DLL (Simple MAPI MAPISendMail), written from the add-in's
 * call (Utils.SendFileTo.MAPI, DllImport("MAPI32.DLL"), routed by a dllmap to libMAPI32.so).
 * The mail client "shows its compose window" by printing the message on standard output (subject, note text, recipients,
 * attachments with their paths and sizes), and keeps a copy of it in its outbox before returning, because the caller
 * deletes its temporary folder right afterwards:
 *   $HOME/.local/share/MailClient/Outbox/<unique folder>/message.txt  (subject, recipients, note, attachment names)
 *   $HOME/.local/share/MailClient/Outbox/<unique folder>/<attachment> (a copy of each attached file)
 * Strings are ANSI (UTF-8 here). Built with: gcc -shared -fPIC -O2 -Wall -o libMAPI32.so MAPI32.c */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

typedef uint32_t ULONG;
typedef uint32_t FLAGS;
typedef uintptr_t LHANDLE;
typedef uintptr_t ULONG_PTR;

enum { SUCCESS_SUCCESS = 0, MAPI_E_FAILURE = 2, MAPI_E_ATTACHMENT_NOT_FOUND = 11 };
enum { MAPI_ORIG = 0, MAPI_TO = 1, MAPI_CC = 2, MAPI_BCC = 3 };

typedef struct MapiRecipDesc {
    ULONG ulReserved;
    ULONG ulRecipClass;
    char* lpszName;
    char* lpszAddress;
    ULONG ulEIDSize;
    void* lpEntryID;
} MapiRecipDesc;

typedef struct MapiFileDesc {
    ULONG ulReserved;
    ULONG flFlags;
    ULONG nPosition;
    char* lpszPathName;
    char* lpszFileName;
    void* lpFileType;
} MapiFileDesc;

typedef struct MapiMessage {
    ULONG ulReserved;
    char* lpszSubject;
    char* lpszNoteText;
    char* lpszMessageType;
    char* lpszDateReceived;
    char* lpszConversationID;
    FLAGS flFlags;
    MapiRecipDesc* lpOriginator;
    ULONG nRecipCount;
    MapiRecipDesc* lpRecips;
    ULONG nFileCount;
    MapiFileDesc* lpFiles;
} MapiMessage;

static const char* Str(const char* s) { return s ? s : ""; }

/* The name an attachment is shown and stored under: lpszFileName, else the last part of its path. */
static const char* AttachmentName(const MapiFileDesc* f)
{
    const char* name;
    if (f->lpszFileName && *f->lpszFileName)
        name = f->lpszFileName;
    else {
        const char* p = Str(f->lpszPathName);
        const char* slash = strrchr(p, '/');
        const char* back = strrchr(p, '\\');
        name = back > slash ? back + 1 : slash ? slash + 1 : p;
    }
    /* never let a name leave the outbox folder */
    const char* slash = strrchr(name, '/');
    const char* back = strrchr(name, '\\');
    if (back > slash) slash = back;
    name = slash ? slash + 1 : name;
    return *name && strcmp(name, ".") && strcmp(name, "..") ? name : "attachment";
}

static const char* RecipClass(ULONG c)
{
    return c == MAPI_CC ? "Cc" : c == MAPI_BCC ? "Bcc" : c == MAPI_ORIG ? "From" : "To";
}

static void WriteRecipients(FILE* out, const MapiMessage* m)
{
    for (ULONG i = 0; i < m->nRecipCount && m->lpRecips; i++) {
        const MapiRecipDesc* r = &m->lpRecips[i];
        fprintf(out, "%s: %s", RecipClass(r->ulRecipClass), Str(r->lpszName));
        if (r->lpszAddress && *r->lpszAddress)
            fprintf(out, " <%s>", r->lpszAddress);
        fputc('\n', out);
    }
}

static int MakeDirs(const char* path)
{
    char buf[4096];
    snprintf(buf, sizeof buf, "%s", path);
    for (char* p = buf + 1; *p; p++)
        if (*p == '/') {
            *p = 0;
            if (mkdir(buf, 0755) != 0 && errno != EEXIST) return -1;
            *p = '/';
        }
    return mkdir(buf, 0755) != 0 && errno != EEXIST ? -1 : 0;
}

/* Copies a file; returns its size, or -1 when it can't be read (or written). */
static long CopyFile(const char* from, const char* to)
{
    FILE* in = fopen(from, "rb");
    if (!in) return -1;
    FILE* out = to ? fopen(to, "wb") : NULL;
    if (to && !out) { fclose(in); return -1; }
    char buf[65536];
    long total = 0;
    size_t n;
    while ((n = fread(buf, 1, sizeof buf, in)) > 0) {
        if (out && fwrite(buf, 1, n, out) != n) { total = -1; break; }
        total += (long)n;
    }
    if (ferror(in)) total = -1;
    fclose(in);
    if (out && fclose(out) != 0) total = -1;
    return total;
}

/* Creates $HOME/.local/share/MailClient/Outbox/<time>-<pid>-<n> into dir; -1 on failure. */
static int NewOutboxFolder(char* dir, size_t size)
{
    const char* home = getenv("HOME");
    char outbox[3072];
    snprintf(outbox, sizeof outbox, "%s/.local/share/MailClient/Outbox", home && *home ? home : "/tmp");
    if (MakeDirs(outbox) != 0) return -1;
    static unsigned counter;
    time_t now = time(NULL);
    struct tm tm;
    localtime_r(&now, &tm);
    char stamp[32];
    strftime(stamp, sizeof stamp, "%Y%m%d-%H%M%S", &tm);
    for (int tries = 0; tries < 1000; tries++) {
        snprintf(dir, size, "%s/%s-%d-%u", outbox, stamp, (int)getpid(), __sync_add_and_fetch(&counter, 1));
        if (mkdir(dir, 0755) == 0) return 0;
        if (errno != EEXIST) return -1;
    }
    return -1;
}

EXPORT ULONG MAPISendMail(LHANDLE lhSession, ULONG_PTR ulUIParam, MapiMessage* lpMessage, FLAGS flFlags, ULONG ulReserved)
{
    (void)lhSession; (void)ulUIParam; (void)ulReserved;
    if (!lpMessage) return MAPI_E_FAILURE;
    const MapiMessage* m = lpMessage;

    /* every attachment must be readable before anything is shown or stored */
    for (ULONG i = 0; i < m->nFileCount; i++) {
        if (!m->lpFiles || !m->lpFiles[i].lpszPathName || access(m->lpFiles[i].lpszPathName, R_OK) != 0) {
            fprintf(stderr, "MailClient: attachment not found: %s\n", m->lpFiles ? Str(m->lpFiles[i].lpszPathName) : "");
            return MAPI_E_ATTACHMENT_NOT_FOUND;
        }
    }

    char dir[4096];
    if (NewOutboxFolder(dir, sizeof dir) != 0) {
        fprintf(stderr, "MailClient: cannot create the outbox folder\n");
        return MAPI_E_FAILURE;
    }

    /* the outbox copy: the attachments first (their sizes go into the compose window) */
    long* sizes = calloc(m->nFileCount ? m->nFileCount : 1, sizeof(long));
    if (!sizes) return MAPI_E_FAILURE;
    for (ULONG i = 0; i < m->nFileCount; i++) {
        char target[8192];
        snprintf(target, sizeof target, "%s/%s", dir, AttachmentName(&m->lpFiles[i]));
        sizes[i] = CopyFile(m->lpFiles[i].lpszPathName, target);
        if (sizes[i] < 0) {
            fprintf(stderr, "MailClient: cannot read attachment %s\n", m->lpFiles[i].lpszPathName);
            free(sizes);
            return MAPI_E_ATTACHMENT_NOT_FOUND;
        }
    }

    char file[8192];
    snprintf(file, sizeof file, "%s/message.txt", dir);
    FILE* msg = fopen(file, "w");
    if (!msg) { free(sizes); return MAPI_E_FAILURE; }
    fprintf(msg, "Subject: %s\n", Str(m->lpszSubject));
    if (m->lpOriginator)
        fprintf(msg, "From: %s\n", Str(m->lpOriginator->lpszName));
    WriteRecipients(msg, m);
    for (ULONG i = 0; i < m->nFileCount; i++)
        fprintf(msg, "Attachment: %s\n", AttachmentName(&m->lpFiles[i]));
    fprintf(msg, "\n%s\n", Str(m->lpszNoteText));
    fclose(msg);

    /* the compose window */
    printf("MailClient: compose window%s\n", (flFlags & 0x8) ? "" : " (no dialog requested)");
    printf("  Subject: %s\n", Str(m->lpszSubject));
    printf("  Recipients: %u\n", (unsigned)m->nRecipCount);
    for (ULONG i = 0; i < m->nRecipCount && m->lpRecips; i++)
        printf("    %s: %s%s%s%s\n", RecipClass(m->lpRecips[i].ulRecipClass), Str(m->lpRecips[i].lpszName),
               m->lpRecips[i].lpszAddress ? " <" : "", Str(m->lpRecips[i].lpszAddress), m->lpRecips[i].lpszAddress ? ">" : "");
    printf("  Note: %s\n", Str(m->lpszNoteText));
    printf("  Attachments: %u\n", (unsigned)m->nFileCount);
    for (ULONG i = 0; i < m->nFileCount; i++)
        printf("    %s (%s, %ld bytes)\n", AttachmentName(&m->lpFiles[i]), m->lpFiles[i].lpszPathName, sizes[i]);
    printf("  Outbox: %s\n", dir);
    fflush(stdout);
    free(sizes);
    return SUCCESS_SUCCESS;
}
