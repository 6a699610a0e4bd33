/* winspool.c - stand-in for the Windows print spooler's form functions (winspool.drv: OpenPrinterW, AddFormW level 1,
 * DeleteFormW, ClosePrinter), written from the add-in's calls (CustomPrintForm, routed by a dllmap to libwinspool.so).
 * It keeps the forms of every printer in $HOME/.config/winspool/forms, one line per form:
 *   printer TAB form TAB width TAB height      (sizes in 1/1000 mm, as in FORM_INFO_1W)
 * so that another process sees them, and prints one line on standard output per change. Strings are UTF-16
 * (const uint16_t*, never wchar_t), BOOL is int32; a failing call returns 0 and sets errno to the Windows error code,
 * which Mono's Marshal.GetLastWin32Error reads for SetLastError = true.
 * Built with: gcc -shared -fPIC -O2 -Wall -o libwinspool.so winspool.c */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/stat.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))

typedef int32_t BOOL;
typedef uint32_t DWORD;

enum {
    ERROR_INVALID_HANDLE = 6, ERROR_FILE_EXISTS = 80, ERROR_INVALID_PARAMETER = 87, ERROR_INVALID_LEVEL = 124,
    ERROR_INVALID_PRINTER_NAME = 1801, ERROR_INVALID_FORM_NAME = 1902
};

typedef struct { int32_t cx, cy; } SIZEL;
typedef struct { int32_t left, top, right, bottom; } RECTL;
typedef struct { DWORD Flags; const uint16_t* pName; SIZEL Size; RECTL ImageableArea; } FORM_INFO_1W;
typedef struct { const uint16_t* pDatatype; void* pDevMode; DWORD DesiredAccess; } PRINTER_DEFAULTSW;

/* What a printer handle points to. */
typedef struct { uint32_t magic; char name[1024]; } Printer;
#define PRINTER_MAGIC 0x50524e54u

static BOOL Fail(int code) { errno = code; return 0; }

/* UTF-16 → UTF-8 (surrogate pairs joined); returns 0 when it does not fit. */
static int ToUtf8(const uint16_t* s, char* out, size_t size)
{
    size_t n = 0;
    for (; *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        char b[4];
        int len;
        if (c < 0x80) { b[0] = (char)c; len = 1; }
        else if (c < 0x800) { b[0] = (char)(0xC0 | c >> 6); b[1] = (char)(0x80 | (c & 0x3F)); len = 2; }
        else if (c < 0x10000) { b[0] = (char)(0xE0 | c >> 12); b[1] = (char)(0x80 | (c >> 6 & 0x3F)); b[2] = (char)(0x80 | (c & 0x3F)); len = 3; }
        else { b[0] = (char)(0xF0 | c >> 18); b[1] = (char)(0x80 | (c >> 12 & 0x3F)); b[2] = (char)(0x80 | (c >> 6 & 0x3F)); b[3] = (char)(0x80 | (c & 0x3F)); len = 4; }
        if (n + len >= size) return 0;
        memcpy(out + n, b, len);
        n += len;
    }
    out[n] = 0;
    return 1;
}

/* A name that fits one field of a line of the forms file. */
static int ValidName(const uint16_t* s, char* out, size_t size)
{
    return s && *s && ToUtf8(s, out, size) && !strpbrk(out, "\t\r\n");
}

/* Opens (creating it) and locks the forms file; rewinds it. */
static FILE* OpenForms(void)
{
    const char* home = getenv("HOME");
    char path[2048];
    snprintf(path, sizeof path, "%s/.config", home && *home ? home : "/tmp");
    mkdir(path, 0755);
    strncat(path, "/winspool", sizeof path - strlen(path) - 1);
    mkdir(path, 0755);
    strncat(path, "/forms", sizeof path - strlen(path) - 1);
    FILE* f = fopen(path, "a+");
    if (!f) return NULL;
    flock(fileno(f), LOCK_EX);
    rewind(f);
    return f;
}

static void CloseForms(FILE* f)
{
    fflush(f);
    flock(fileno(f), LOCK_UN);
    fclose(f);
}

/* Reads the whole file; every line that is not the form (printer, form) goes into *rest. Returns 1 when the form was
 * there, with its size in *w, *h. */
static int ReadForms(FILE* f, const char* printer, const char* form, char** rest, size_t* restLength, long* w, long* h)
{
    char line[4096];
    int found = 0;
    size_t cap = 4096;
    *rest = malloc(cap);
    *restLength = 0;
    while (*rest && fgets(line, sizeof line, f)) {
        char p[1024], n[1024];
        long lw, lh;
        if (sscanf(line, "%1023[^\t]\t%1023[^\t]\t%ld\t%ld", p, n, &lw, &lh) == 4 && !strcmp(p, printer) && !strcmp(n, form)) {
            found = 1; *w = lw; *h = lh;
            continue;
        }
        size_t len = strlen(line);
        if (*restLength + len + 1 > cap) {
            char* bigger = realloc(*rest, cap = (cap + len) * 2);
            if (!bigger) { free(*rest); *rest = NULL; break; }
            *rest = bigger;
        }
        memcpy(*rest + *restLength, line, len + 1);
        *restLength += len;
    }
    return found;
}

static int RewriteForms(FILE* f, const char* text, size_t length)
{
    return ftruncate(fileno(f), 0) == 0 && fwrite(text, 1, length, f) == length && fflush(f) == 0;
}

static Printer* Check(void* handle)
{
    Printer* p = handle;
    return p && p->magic == PRINTER_MAGIC ? p : NULL;
}

EXPORT BOOL OpenPrinterW(const uint16_t* pPrinterName, void** phPrinter, PRINTER_DEFAULTSW* pDefault)
{
    (void)pDefault;
    if (!phPrinter) return Fail(ERROR_INVALID_PARAMETER);
    *phPrinter = NULL;
    Printer* p = calloc(1, sizeof *p);
    if (!p) return Fail(ENOMEM);
    if (!ValidName(pPrinterName, p->name, sizeof p->name)) { free(p); return Fail(ERROR_INVALID_PRINTER_NAME); }
    p->magic = PRINTER_MAGIC;
    *phPrinter = p;
    return 1;
}

EXPORT BOOL ClosePrinter(void* hPrinter)
{
    Printer* p = Check(hPrinter);
    if (!p) return Fail(ERROR_INVALID_HANDLE);
    p->magic = 0;
    free(p);
    return 1;
}

EXPORT BOOL AddFormW(void* hPrinter, DWORD Level, FORM_INFO_1W* pForm)
{
    Printer* p = Check(hPrinter);
    char name[1024];
    if (!p) return Fail(ERROR_INVALID_HANDLE);
    if (Level != 1) return Fail(ERROR_INVALID_LEVEL);
    if (!pForm || pForm->Size.cx <= 0 || pForm->Size.cy <= 0) return Fail(ERROR_INVALID_PARAMETER);
    if (!ValidName(pForm->pName, name, sizeof name)) return Fail(ERROR_INVALID_FORM_NAME);
    FILE* f = OpenForms();
    if (!f) return Fail(errno);
    char* rest;
    size_t length;
    long w, h;
    int found = ReadForms(f, p->name, name, &rest, &length, &w, &h);
    free(rest);
    if (found) { CloseForms(f); return Fail(ERROR_FILE_EXISTS); }
    fseek(f, 0, SEEK_END);
    fprintf(f, "%s\t%s\t%ld\t%ld\n", p->name, name, (long)pForm->Size.cx, (long)pForm->Size.cy);
    CloseForms(f);
    printf("Spooler: form '%s' added to '%s' (%g x %g mm)\n", name, p->name, pForm->Size.cx / 1000.0, pForm->Size.cy / 1000.0);
    fflush(stdout);
    return 1;
}

EXPORT BOOL DeleteFormW(void* hPrinter, const uint16_t* pFormName)
{
    Printer* p = Check(hPrinter);
    char name[1024];
    if (!p) return Fail(ERROR_INVALID_HANDLE);
    if (!ValidName(pFormName, name, sizeof name)) return Fail(ERROR_INVALID_FORM_NAME);
    FILE* f = OpenForms();
    if (!f) return Fail(errno);
    char* rest;
    size_t length;
    long w = 0, h = 0;
    int found = ReadForms(f, p->name, name, &rest, &length, &w, &h);
    int ok = found && rest && RewriteForms(f, rest, length);
    int error = !found ? ERROR_INVALID_FORM_NAME : errno ? errno : ERROR_INVALID_PARAMETER;
    free(rest);
    CloseForms(f);
    if (!ok) return Fail(error);
    printf("Spooler: form '%s' removed from '%s' (%g x %g mm)\n", name, p->name, w / 1000.0, h / 1000.0);
    fflush(stdout);
    return 1;
}
