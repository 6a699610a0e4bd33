// Framework10.cpp - stand-in for the native Framework10.dll PDF engine (the virtual printer behind the PDF creator),
// written from its callers: Welvitor.PdfCommon.Net Api/Creator/NativeMethods.cs, CreatorBase.cs, CommonSettings.cs.
// It "prints" the text of the source file (or of a document object reached through IPrintableDocument) into a real
// PDF made with libqpdf: Helvetica 10pt, one page per screenful of lines (a form feed or a "\x1bpage W H" line starts a
// page), document information, append, portfolio, the original file embedded, encryption and viewer options. Built by Welvitor.PdfCommon.Net.csproj:
//   g++ -shared -fPIC -O2 -Wall -o libFramework10.so Framework10.cpp -lqpdf
#define POINTERHOLDER_TRANSITION 4   // qpdf 11: no PointerHolder compatibility needed
#include <qpdf/QPDF.hh>
#include <qpdf/QPDFWriter.hh>
#include <qpdf/QPDFPageDocumentHelper.hh>
#include <qpdf/QPDFPageObjectHelper.hh>
#include <qpdf/QPDFEmbeddedFileDocumentHelper.hh>
#include <qpdf/QPDFFileSpecObjectHelper.hh>
#include <qpdf/QPDFEFStreamObjectHelper.hh>
#include <qpdf/QUtil.hh>
#include <algorithm>
#include <cstdint>
#include <cstdio>
#include <cstdlib>
#include <cstring>
#include <map>
#include <mutex>
#include <set>
#include <string>
#include <vector>
#include <pwd.h>
#include <sys/stat.h>
#include <unistd.h>

#define EXPORT extern "C" __attribute__((visibility("default")))

typedef int32_t EngineState;                                        // Enums/EngineState.cs
enum { ES_SUCCESS = 0, ES_FAIL = -1, ES_BADDATA = -3 };
enum { CR_NONE, CR_SUCCESS, CR_ERROR, CR_CANCELED, CR_TIMEOUT, CR_PDFA, CR_NOTHING };   // NativeCreationResult
enum Kind { K_DEFAULT, K_SMART, K_WORD, K_EXCEL, K_POWERPOINT, K_HTML, K_IMAGE, K_OUTLOOK };
static const char* const kKindName[] = { "Default", "Smart", "Word", "Excel", "PowerPoint", "Html", "Image", "Outlook" };

// ---- COM-style types as Mono marshals them (VARIANT by value is 24 bytes) ----
enum { VT_EMPTY = 0, VT_NULL = 1, VT_I2 = 2, VT_I4 = 3, VT_R4 = 4, VT_R8 = 5, VT_BSTR = 8, VT_DISPATCH = 9, VT_BOOL = 11,
       VT_UNKNOWN = 13, VT_I1 = 16, VT_UI1 = 17, VT_UI2 = 18, VT_UI4 = 19, VT_I8 = 20, VT_UI8 = 21, VT_INT = 22, VT_UINT = 23 };
struct VARIANT {
    uint16_t vt, r1, r2, r3;
    union { int8_t cVal; uint8_t bVal; int16_t iVal; uint16_t uiVal; int32_t lVal; uint32_t ulVal; int64_t llVal;
            uint64_t ullVal; float fltVal; double dblVal; int16_t boolVal; uint16_t* bstrVal; void* punkVal;
            struct { void* pvRecord; void* pRecInfo; } record; };   // the record member makes it 24 bytes, passed in memory
};
static_assert(sizeof(VARIANT) == 24, "VARIANT must be 24 bytes");
struct GUID { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; };
struct IUnknownVtbl { int32_t (*QueryInterface)(void*, const GUID*, void**); uint32_t (*AddRef)(void*); uint32_t (*Release)(void*); };
struct IPrintableDocumentVtbl { IUnknownVtbl unk; int32_t (*PrintTo)(void*, const uint16_t*, int32_t); };   // slot 3
static const GUID IID_IPrintableDocument = { 0x5B7D2E1A, 0x4C3F, 0x4E8B, { 0x9D, 0x61, 0x2A, 0x7F, 0x0C, 0x9E, 0x3B, 0x14 } };
static inline const IPrintableDocumentVtbl* vtbl(void* itf) { return *(const IPrintableDocumentVtbl* const*)itf; }

typedef int (*ProgressFn)(int progress, int max, int status, const uint16_t* text);

struct Value { uint16_t vt = VT_EMPTY; int64_t i = 0; double d = 0; std::string s; };   // s is UTF-8
struct Provider {
    Kind kind = K_DEFAULT;
    std::string source;              // UTF-8 path; empty for a document object
    void* doc = nullptr;             // IPrintableDocument* (AddRef'd through QueryInterface)
    std::map<std::string, Value> options;   // key: option name in upper case
    int result = CR_NONE;
    ProgressFn progress = nullptr;
};

static std::recursive_mutex g_lock;
static std::set<Provider*> g_providers;
static int g_batchDepth = 0;

static Provider* lookup(intptr_t h) {
    if (h == 0 || h == -1) return nullptr;
    auto it = g_providers.find(reinterpret_cast<Provider*>(h));
    return it == g_providers.end() ? nullptr : *it;
}

// ---- strings ----
static std::string utf8(const uint16_t* w) {           // UTF-16LE from the managed side -> UTF-8
    if (!w) return std::string();
    std::string b("\xff\xfe", 2);
    for (; *w; ++w) { b += char(*w & 0xff); b += char(*w >> 8); }
    return QUtil::utf16_to_utf8(b);
}
static std::vector<uint16_t> utf16(const std::string& s) {   // UTF-8 -> UTF-16 (NUL terminated)
    std::string be = QUtil::utf8_to_utf16(s);                  // big endian, starts with a BOM
    std::vector<uint16_t> w;
    for (size_t i = 2; i + 1 < be.size(); i += 2) w.push_back(uint16_t((uint8_t(be[i]) << 8) | uint8_t(be[i + 1])));
    w.push_back(0);
    return w;
}
static uint16_t* make_bstr(const std::string& s) {
    std::vector<uint16_t> w = utf16(s);
    uint32_t bytes = uint32_t((w.size() - 1) * 2);
    char* block = static_cast<char*>(malloc(4 + bytes + 2));
    if (!block) return nullptr;
    memcpy(block, &bytes, 4);
    memcpy(block + 4, w.data(), bytes + 2);
    return reinterpret_cast<uint16_t*>(block + 4);
}
static std::string upper(std::string s) { for (char& c : s) if (c >= 'a' && c <= 'z') c -= 32; return s; }
static std::string lower(std::string s) { for (char& c : s) if (c >= 'A' && c <= 'Z') c += 32; return s; }
static std::string trim(const std::string& s) {
    size_t b = s.find_first_not_of(" \t\r\n"), e = s.find_last_not_of(" \t\r\n");
    return b == std::string::npos ? std::string() : s.substr(b, e - b + 1);
}
static std::string base_name(const std::string& p) { size_t k = p.find_last_of("/\\"); return k == std::string::npos ? p : p.substr(k + 1); }
static std::string extension(const std::string& p) {
    std::string b = base_name(p); size_t k = b.rfind('.');
    return k == std::string::npos ? std::string() : lower(b.substr(k));
}
static std::string xml_escape(const std::string& s) {
    std::string o;
    for (char c : s) {
        switch (c) { case '&': o += "&amp;"; break; case '<': o += "&lt;"; break; case '>': o += "&gt;"; break;
                     case '"': o += "&quot;"; break; default: o += c; }
    }
    return o;
}
static std::string handle_text(const Provider* p) { char b[32]; snprintf(b, sizeof b, "0x%lx", (unsigned long)(uintptr_t)p); return b; }

// ---- files ----
static bool is_file(const std::string& p) { struct stat st; return !p.empty() && stat(p.c_str(), &st) == 0 && S_ISREG(st.st_mode); }
static bool read_file(const std::string& p, std::string& data) {
    if (!is_file(p)) return false;
    FILE* f = fopen(p.c_str(), "rb");
    if (!f) return false;
    data.clear();
    char buf[65536]; size_t n;
    while ((n = fread(buf, 1, sizeof buf, f)) > 0) data.append(buf, n);
    bool ok = !ferror(f);
    fclose(f);
    return ok;
}

// ---- options ----
static bool from_variant(const VARIANT& v, Value& out) {
    out = Value(); out.vt = v.vt;
    switch (v.vt) {
        case VT_EMPTY: case VT_NULL: out.vt = VT_EMPTY; return true;
        case VT_I1: out.i = v.cVal; return true;
        case VT_UI1: out.i = v.bVal; return true;
        case VT_I2: out.i = v.iVal; return true;
        case VT_UI2: out.i = v.uiVal; return true;
        case VT_I4: case VT_INT: out.vt = VT_I4; out.i = v.lVal; return true;
        case VT_UI4: case VT_UINT: out.vt = VT_UI4; out.i = v.ulVal; return true;
        case VT_I8: out.i = v.llVal; return true;
        case VT_UI8: out.i = int64_t(v.ullVal); return true;
        case VT_BOOL: out.i = v.boolVal ? -1 : 0; return true;
        case VT_R4: out.d = v.fltVal; return true;
        case VT_R8: out.d = v.dblVal; return true;
        case VT_BSTR: out.s = utf8(v.bstrVal); return true;
        default: return false;
    }
}
static void clear_variant(VARIANT* v) {
    if (v->vt == VT_BSTR && v->bstrVal) free(reinterpret_cast<char*>(v->bstrVal) - 4);
    else if ((v->vt == VT_UNKNOWN || v->vt == VT_DISPATCH) && v->punkVal) (*(IUnknownVtbl**)v->punkVal)->Release(v->punkVal);
    memset(v, 0, sizeof *v);
}
static void to_variant(const Value& val, VARIANT* v) {
    clear_variant(v);
    v->vt = val.vt;
    switch (val.vt) {
        case VT_I1: v->cVal = int8_t(val.i); break;
        case VT_UI1: v->bVal = uint8_t(val.i); break;
        case VT_I2: v->iVal = int16_t(val.i); break;
        case VT_UI2: v->uiVal = uint16_t(val.i); break;
        case VT_I4: v->lVal = int32_t(val.i); break;
        case VT_UI4: v->ulVal = uint32_t(val.i); break;
        case VT_I8: case VT_UI8: v->llVal = val.i; break;
        case VT_BOOL: v->boolVal = val.i ? -1 : 0; break;
        case VT_R4: v->fltVal = float(val.d); break;
        case VT_R8: v->dblVal = val.d; break;
        case VT_BSTR: v->bstrVal = make_bstr(val.s); break;
        default: v->vt = VT_EMPTY; break;
    }
}
static std::string show(const Value& v) {            // readable form: decimal numbers, true/false, text as is
    char b[64];
    switch (v.vt) {
        case VT_EMPTY: return std::string();
        case VT_BOOL: return v.i ? "true" : "false";
        case VT_BSTR: return v.s;
        case VT_R4: case VT_R8: snprintf(b, sizeof b, "%g", v.d); return b;
        case VT_UI4: case VT_UI8: snprintf(b, sizeof b, "%llu", (unsigned long long)(v.vt == VT_UI4 ? uint32_t(v.i) : uint64_t(v.i))); return b;
        default: snprintf(b, sizeof b, "%lld", (long long)v.i); return b;
    }
}
static const Value* option(const Provider* p, const char* name) {
    auto it = p->options.find(name);
    return it == p->options.end() ? nullptr : &it->second;
}
static std::string opt_str(const Provider* p, const char* name) { const Value* v = option(p, name); return v ? show(*v) : std::string(); }
static int64_t opt_int(const Provider* p, const char* name, int64_t def) {
    const Value* v = option(p, name);
    if (!v || v->vt == VT_EMPTY) return def;
    if (v->vt == VT_BSTR) { char* end; long long n = strtoll(v->s.c_str(), &end, 0); return (*end || v->s.empty()) ? def : n; }
    if (v->vt == VT_R4 || v->vt == VT_R8) return int64_t(v->d);
    return v->i;
}
static bool opt_bool(const Provider* p, const char* name) {         // VT_BOOL, NativeVariantBoolean (-1/0), "true"
    const Value* v = option(p, name);
    if (!v) return false;
    if (v->vt == VT_BSTR) { std::string s = lower(trim(v->s)); return s == "true" || s == "yes" || s == "1" || s == "-1"; }
    return opt_int(p, name, 0) != 0;
}

// ---- native logging: HKCU\Software\WELVITOR\PRO\PluginLog, as Mono stores it ----
static std::string xml_unescape(const std::string& s) {
    std::string o;
    for (size_t i = 0; i < s.size(); ++i) {
        size_t semi = s[i] == '&' ? s.find(';', i) : std::string::npos;
        if (semi == std::string::npos || semi - i > 10) { o += s[i]; continue; }
        std::string e = s.substr(i + 1, semi - i - 1);
        if (e == "amp") o += '&'; else if (e == "lt") o += '<'; else if (e == "gt") o += '>';
        else if (e == "quot") o += '"'; else if (e == "apos") o += '\'';
        else if (e.size() > 1 && e[0] == '#') o += QUtil::toUTF8(strtoul(e.c_str() + 1 + (e[1] == 'x'), nullptr, e[1] == 'x' ? 16 : 10));
        else { o += s[i]; continue; }
        i = semi;
    }
    return o;
}
static std::string plugin_log_path() {
    const char* home = getenv("HOME");
    if (!home || !*home) { struct passwd* pw = getpwuid(getuid()); home = pw ? pw->pw_dir : nullptr; }
    std::string xml;
    if (!home || !read_file(std::string(home) + "/.mono/registry/CurrentUser/software/welvitor/pro/values.xml", xml)) return std::string();
    size_t k = xml.find("name=\"PluginLog\"");
    size_t b = k == std::string::npos ? k : xml.find('>', k);
    size_t e = b == std::string::npos ? b : xml.find("</value>", b);
    if (e == std::string::npos || xml.compare(b - 1, 1, "/") == 0) return std::string();
    return trim(xml_unescape(xml.substr(b + 1, e - b - 1)));
}
static void log_line(const std::string& line) {
    std::string path = plugin_log_path();
    if (path.empty()) return;
    if (FILE* f = fopen(path.c_str(), "a")) { fprintf(f, "%s\n", line.c_str()); fclose(f); }
}

// ---- text: decoding, HTML, WinAnsi lines, pages ----
static bool looks_binary(const std::string& d) {
    if (QUtil::is_utf16(d)) return false;
    size_t ctl = 0;
    for (unsigned char c : d) {
        if (c == 0) return true;
        if (c < 0x20 && c != '\t' && c != '\n' && c != '\r' && c != '\f' && c != '\v' && c != 0x1b) ++ctl;
    }
    return ctl * 20 > d.size();
}
static std::string decode_text(const std::string& d) {   // UTF-16 with BOM, UTF-8, else Windows-1252 -> UTF-8
    if (QUtil::is_utf16(d)) return QUtil::utf16_to_utf8(d);
    if (QUtil::is_explicit_utf8(d)) return d.substr(3);
    bool has8 = false, valid = false, u16 = false;
    QUtil::analyze_encoding(d, has8, valid, u16);
    return (has8 && !valid) ? QUtil::win_ansi_to_utf8(d) : d;
}
static std::string strip_html(const std::string& in) {
    static const std::set<std::string> lines = { "br", "div", "li", "tr", "dt", "dd", "section", "article", "header", "footer", "form", "address" };
    static const std::set<std::string> paragraphs = { "p", "h1", "h2", "h3", "h4", "h5", "h6", "table", "ul", "ol", "dl", "hr", "pre", "blockquote", "title" };
    static const std::map<std::string, unsigned long> entities = { { "amp", '&' }, { "lt", '<' }, { "gt", '>' }, { "quot", '"' },
        { "apos", '\'' }, { "nbsp", ' ' }, { "copy", 0xA9 }, { "reg", 0xAE }, { "euro", 0x20AC }, { "ndash", 0x2013 },
        { "mdash", 0x2014 }, { "hellip", 0x2026 }, { "laquo", 0xAB }, { "raquo", 0xBB }, { "trade", 0x2122 } };
    std::string out, low = lower(in);
    size_t i = 0, n = in.size();
    bool space = false;
    while (i < n) {
        char c = in[i];
        if (c == '<' && i + 1 < n && (isalpha((unsigned char)in[i + 1]) || strchr("/!?", in[i + 1]))) {   // a tag, not "a < b"
            if (low.compare(i, 4, "<!--") == 0) { size_t e = in.find("-->", i + 4); i = e == std::string::npos ? n : e + 3; continue; }
            size_t e = in.find('>', i);
            if (e == std::string::npos) break;
            size_t t = i + 1 + (i + 1 < n && in[i + 1] == '/');
            std::string tag;
            while (t < e && (isalnum((unsigned char)in[t]))) tag += char(tolower((unsigned char)in[t++]));
            bool closing = in[i + 1] == '/';
            i = e + 1;
            if (!closing && (tag == "script" || tag == "style")) {
                size_t end = low.find("</" + tag, i);       // content of script/style is dropped
                i = end == std::string::npos ? n : in.find('>', end);
                i = i == std::string::npos ? n : i + 1;
                continue;
            }
            size_t want = paragraphs.count(tag) ? 2 : lines.count(tag) ? 1 : 0;    // newlines wanted: a paragraph leaves a blank line
            size_t have = 0;
            while (have < out.size() && out[out.size() - 1 - have] == '\n') ++have;
            if (tag == "br") out += '\n';
            else while (!out.empty() && have < want) { out += '\n'; ++have; }
            if (want) space = false;
            else if (tag == "td" || tag == "th") space = true;
            continue;
        }
        if (c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == '\f') { space = true; ++i; continue; }
        if (space && !out.empty() && out.back() != '\n') out += ' ';
        space = false;
        size_t semi = c == '&' ? in.find(';', i) : std::string::npos;
        if (semi != std::string::npos && semi - i <= 10) {
            std::string e = in.substr(i + 1, semi - i - 1);
            auto it = entities.find(lower(e));
            unsigned long cp = it != entities.end() ? it->second : 0;
            if (!cp && e.size() > 1 && e[0] == '#') cp = strtoul(e.c_str() + 1 + (tolower(e[1]) == 'x'), nullptr, tolower(e[1]) == 'x' ? 16 : 10);
            if (cp) { out += QUtil::toUTF8(cp); i = semi + 1; continue; }
        }
        out += c; ++i;
    }
    std::string res;                                   // trim each line, at most one blank line in a row
    size_t blank = 1, pos = 0;
    while (pos <= out.size()) {
        size_t nl = out.find('\n', pos);
        if (nl == std::string::npos) nl = out.size();
        std::string line = trim(out.substr(pos, nl - pos));
        if (line.empty()) { if (++blank == 1) res += '\n'; } else { blank = 0; res += line + '\n'; }
        pos = nl + 1;
    }
    return res;
}

static const short kHelvetica[95] = {   // Helvetica widths (1/1000 em), WinAnsi 32..126
    278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278, 556, 556, 556, 556, 556, 556, 556, 556,
    556, 556, 278, 278, 584, 584, 584, 556, 1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722, 778,
    667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556, 333, 556, 556, 500, 556, 556, 278, 556,
    556, 222, 222, 500, 222, 833, 556, 556, 556, 556, 333, 500, 278, 556, 500, 722, 500, 500, 500, 334, 260, 334, 584 };
static int char_width(unsigned char c) { return c >= 32 && c <= 126 ? kHelvetica[c - 32] : c == 0xA0 ? 278 : 556; }

const double kFontSize = 10, kLeading = 14;
struct Layout {
    double w = 595, h = 842, left = 50, right = 50, top = 50, bottom = 50;
    std::vector<std::pair<double, double>> sizes;   // of each page, as paginate found them (w x h where the text sets none)
};
typedef std::vector<std::vector<std::string>> Pages;   // WinAnsi-encoded lines per page

static Layout layout_of(const Provider* p) {
    static const struct { int id; double w, h; } sizes[] = { { 1, 595, 842 }, { 2, 612, 792 }, { 3, 612, 1008 }, { 4, 842, 1191 }, { 5, 420, 595 } };
    Layout L;
    int64_t id = opt_int(p, "PDFC_OPTIONS_PAGESIZE", 1);
    for (auto& s : sizes) if (s.id == id) { L.w = s.w; L.h = s.h; }
    if (opt_int(p, "PDFC_OPTIONS_PAGEORIENTATION", 0) == 2) std::swap(L.w, L.h);
    double* m[4] = { &L.left, &L.right, &L.top, &L.bottom };
    const char* names[4] = { "PDFC_OPTIONS_PAGEMARGINLEFT", "PDFC_OPTIONS_PAGEMARGINRIGHT", "PDFC_OPTIONS_PAGEMARGINTOP", "PDFC_OPTIONS_PAGEMARGINBOTTOM" };
    for (int k = 0; k < 4; ++k) { int64_t v = opt_int(p, names[k], 0); if (v > 0) *m[k] = double(v); }
    if (L.w - L.left - L.right < 100 || L.h - L.top - L.bottom < 100) L.left = L.right = L.top = L.bottom = 50;
    return L;
}

// A line "\x1bpage W H" (the printer command of a document whose sections have their own paper, sizes in points) is not
// printed: it starts a new page of that size, and the pages after it keep the size.
static Pages paginate(const std::string& text, Layout& L) {
    Pages pages(1);
    double w = L.w, h = L.h;
    L.sizes.assign(1, { w, h });
    bool any = false;
    auto new_page = [&] { pages.emplace_back(); L.sizes.push_back({ w, h }); };
    auto emit = [&](const std::string& line) {
        if (int(pages.back().size()) >= std::max(1, int((h - L.top - L.bottom) / kLeading))) new_page();
        pages.back().push_back(line);
    };
    size_t pos = 0;
    while (pos < text.size()) {
        size_t nl = text.find_first_of("\n\r\f", pos);
        if (nl == std::string::npos) nl = text.size();
        std::string raw = text.substr(pos, nl - pos), exp;
        double pw, ph;
        bool mark = sscanf(raw.c_str(), "\x1bpage %lf %lf", &pw, &ph) == 2 && pw > 0 && ph > 0;
        if (mark) {
            w = pw; h = ph;
            if (pages.back().empty()) L.sizes.back() = { w, h }; else new_page();
            raw.clear();
        }
        const double maxw = (w - L.left - L.right) * 1000 / kFontSize;
        for (char c : raw) { if (c == '\t') exp.append(4 - exp.size() % 4, ' '); else exp += c; }   // tabs every 4
        std::string win = QUtil::utf8_to_win_ansi(exp, '?'), line;
        for (unsigned char c : win) if (c >= 0x20 && c != 0x7f) line += char(c);
        if (line.find_first_not_of(' ') != std::string::npos) any = true;
        size_t start = 0;
        do {                                            // wrap at the last blank that fits
            double lw = 0; size_t cut = start, blank = std::string::npos;
            while (cut < line.size() && lw + char_width(line[cut]) <= maxw) { if (line[cut] == ' ') blank = cut; lw += char_width(line[cut++]); }
            if (cut < line.size() && blank != std::string::npos && blank > start) cut = blank + 1;
            if (cut == start && start < line.size()) cut = start + 1;
            if (!mark) emit(line.substr(start, cut - start));
            start = line.find_first_not_of(' ', cut);
        } while (start != std::string::npos);
        if (nl < text.size() && text[nl] == '\r' && nl + 1 < text.size() && text[nl + 1] == '\n') ++nl;
        if (nl < text.size() && text[nl] == '\f' && !pages.back().empty()) new_page();
        pos = nl + 1;
    }
    if (!any) return Pages();
    for (auto& pg : pages) while (!pg.empty() && pg.back().find_first_not_of(' ') == std::string::npos) pg.pop_back();
    while (!pages.empty() && pages.back().empty()) pages.pop_back();
    L.sizes.resize(pages.size());
    return pages;
}

// A MIME multipart mail prints as its headers and its first part (the text); the other parts are its attachments.
static std::string mail_text(std::string t) {
    t.erase(std::remove(t.begin(), t.end(), '\r'), t.end());
    size_t head = t.find("\n\n"), k = t.find("boundary=\"");
    if (head == std::string::npos || k == std::string::npos || k > head) return t;
    std::string b = "\n--" + t.substr(k + 10, t.find('"', k + 10) - k - 10);
    size_t first = t.find(b, head), body = first == std::string::npos ? first : t.find("\n\n", first + 1);
    if (body == std::string::npos) return t;
    return t.substr(0, head + 2) + t.substr(body + 2, t.find(b, body) - body - 2);
}

// Reads what is to be printed; false when the source cannot be read (missing file, failing document object).
static bool printed_text(Provider* p, std::string& text) {
    std::string data, name = p->source;
    if (p->doc) {
        const char* dir = getenv("TMPDIR");
        std::string tmpl = std::string(dir && *dir ? dir : "/tmp") + "/framework10-docXXXXXX";
        std::vector<char> path(tmpl.begin(), tmpl.end()); path.push_back(0);
        int fd = mkstemp(path.data());
        if (fd < 0) return false;
        close(fd);
        int64_t what = p->kind == K_EXCEL ? opt_int(p, "PDFC_OPTIONS_EXCEL_PRINT_SHEETS", 0)   // which sheets, or which layout
                     : p->kind == K_POWERPOINT ? opt_int(p, "PDFC_OPTIONS_PPT_LAYOUT", 0) : 0;
        int32_t hr = vtbl(p->doc)->PrintTo(p->doc, utf16(path.data()).data(), int32_t(what));
        bool ok = hr >= 0 && read_file(path.data(), data);
        unlink(path.data());
        if (!ok) return false;
        name = std::string(kKindName[p->kind]) + " document";
    } else if (!read_file(p->source, data)) {
        return false;
    }
    if (looks_binary(data)) { text = base_name(name) + " (" + std::to_string(data.size()) + " bytes)\n"; return true; }
    text = decode_text(data);
    std::string ext = extension(p->source);
    if (!p->doc && (p->kind == K_HTML || ext == ".htm" || ext == ".html")) text = strip_html(text);
    if (!p->doc && (ext == ".msg" || ext == ".eml")) text = mail_text(text);
    return true;
}

// ---- PDF making ----
static bool report(Provider* p, int progress, int max, const std::string& text) {   // false: the caller asked to stop
    return !p || !p->progress || p->progress(progress, max, 0, utf16(text).data()) != 0;
}
static std::string pdf_literal(const std::string& s) {
    std::string o = "(";
    for (unsigned char c : s) {
        if (c == '(' || c == ')' || c == '\\') { o += '\\'; o += char(c); }
        else if (c < 0x20 || c > 0x7e) { char b[8]; snprintf(b, sizeof b, "\\%03o", c); o += b; }
        else o += char(c);
    }
    return o + ")";
}
// Makes the page objects in q; p (may be null) receives progress and may cancel (returns false).
static bool make_pages(QPDF& q, const Pages& pages, const Layout& L, Provider* p, std::vector<QPDFObjectHandle>& out) {
    QPDFObjectHandle font = q.makeIndirectObject(QPDFObjectHandle::parse(
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>"));
    int n = int(pages.size());
    for (int i = 0; i < n; ++i) {
        if (!report(p, i + 1, n, "Page " + std::to_string(i + 1) + " of " + std::to_string(n))) return false;
        double w = size_t(i) < L.sizes.size() ? L.sizes[i].first : L.w, h = size_t(i) < L.sizes.size() ? L.sizes[i].second : L.h;
        std::string cs = "BT\n/F1 " + QUtil::double_to_string(kFontSize, 0) + " Tf\n" + QUtil::double_to_string(kLeading, 0) + " TL\n" +
            QUtil::double_to_string(L.left, 2) + " " + QUtil::double_to_string(h - L.top - kFontSize, 2) + " Td\n";
        for (size_t k = 0; k < pages[i].size(); ++k) cs += (k ? "T* " : "") + pdf_literal(pages[i][k]) + " Tj\n";
        cs += "ET\n";
        QPDFObjectHandle fonts = QPDFObjectHandle::newDictionary(), res = QPDFObjectHandle::newDictionary();
        fonts.replaceKey("/F1", font);
        res.replaceKey("/Font", fonts);
        QPDFObjectHandle page = QPDFObjectHandle::parse("<< /Type /Page >>");
        page.replaceKey("/MediaBox", QPDFObjectHandle::newArray(QPDFObjectHandle::Rectangle(0, 0, w, h)));
        page.replaceKey("/Contents", QPDFObjectHandle::newStream(&q, cs));
        page.replaceKey("/Resources", res);
        out.push_back(q.makeIndirectObject(page));
    }
    return true;
}

static void set_info(QPDF& q, const Provider* p) {
    QPDFObjectHandle trailer = q.getTrailer(), info = trailer.getKey("/Info");
    if (!info.isDictionary()) { info = q.makeIndirectObject(QPDFObjectHandle::newDictionary()); trailer.replaceKey("/Info", info); }
    static const char* const map[][2] = { { "/Title", "PDFC_OPTIONS_TITLE" }, { "/Subject", "PDFC_OPTIONS_SUBJECT" },
        { "/Author", "PDFC_OPTIONS_AUTOR" }, { "/Keywords", "PDFC_OPTIONS_KEYWORDS" }, { "/Producer", "PDFC_OPTIONS_PRODUCER" } };
    for (auto& m : map) { std::string v = opt_str(p, m[1]); if (!v.empty()) info.replaceKey(m[0], QPDFObjectHandle::newUnicodeString(v)); }
    std::string now = QUtil::qpdf_time_to_pdf_time(QUtil::get_current_qpdf_time());
    if (!info.hasKey("/CreationDate")) info.replaceKey("/CreationDate", QPDFObjectHandle::newString(now));
    info.replaceKey("/ModDate", QPDFObjectHandle::newString(now));
    info.replaceKey("/Creator", QPDFObjectHandle::newUnicodeString("Framework10 stand-in (" + std::string(kKindName[p->kind]) + ")"));
}

static void set_viewer(QPDF& q, const Provider* p) {
    QPDFObjectHandle root = q.getRoot();
    if (opt_bool(p, "PDFC_OPTIONS_CREATE_TAGS")) root.replaceKey("/MarkInfo", QPDFObjectHandle::parse("<< /Marked true >>"));
    static const char* const modes[] = { "/UseNone", "/UseOutlines", "/UseThumbs", "/FullScreen", "/UseOC", "/UseAttachments" };
    static const char* const layouts[] = { nullptr, "/SinglePage", "/OneColumn", "/TwoColumnLeft", "/TwoColumnRight", "/TwoPageLeft", "/TwoPageRight" };
    int64_t mode = opt_int(p, "PDFC_OPTIONS_OPENPAGE", -1), lay = opt_int(p, "PDFC_OPTIONS_PAGELAYOT", 0);
    if (mode >= 0 && mode < 6) root.replaceKey("/PageMode", QPDFObjectHandle::newName(modes[mode]));
    if (lay > 0 && lay < 7) root.replaceKey("/PageLayout", QPDFObjectHandle::newName(layouts[lay]));
    bool fit = opt_bool(p, "PDFC_OPTIONS_FULLWINDOW"), center = opt_bool(p, "PDFC_OPTIONS_CENTERWINDOW");
    if (fit || center) {
        QPDFObjectHandle vp = root.getKey("/ViewerPreferences");
        if (!vp.isDictionary()) { vp = QPDFObjectHandle::newDictionary(); root.replaceKey("/ViewerPreferences", vp); }
        if (fit) vp.replaceKey("/FitWindow", QPDFObjectHandle::newBool(true));
        if (center) vp.replaceKey("/CenterWindow", QPDFObjectHandle::newBool(true));
    }
    // OpenAction from OpenPageNumber (1-based) and DocumentZoom (PageZoom: 0 Default, 1 ActualSize, 2 FitPage, 3 FitWidth, 4 FitHeight, 5.. percents)
    static const int percent[] = { 25, 50, 75, 100, 125, 150, 200, 400, 800, 1600, 2400, 3200, 6400 };
    int64_t page = opt_int(p, "PDFC_OPTIONS_OPEN_PAGE_NUMBER", 1), zoom = opt_int(p, "PDFC_OPTIONS_ZOOM", 0);
    std::vector<QPDFPageObjectHelper> all = QPDFPageDocumentHelper(q).getAllPages();
    if (all.empty() || (page <= 1 && (zoom <= 0 || zoom > 17))) return;
    page = std::min<int64_t>(std::max<int64_t>(page, 1), int64_t(all.size()));
    std::string dest = zoom == 1 ? "/XYZ null null 1" : zoom == 2 ? "/Fit" : zoom == 3 ? "/FitH null" : zoom == 4 ? "/FitV null"
        : zoom >= 5 && zoom <= 17 ? "/XYZ null null " + QUtil::double_to_string(percent[zoom - 5] / 100.0, 2) : "/XYZ null null null";
    QPDFObjectHandle action = QPDFObjectHandle::parse("[ " + dest + " ]");
    action.insertItem(0, all[size_t(page - 1)].getObjectHandle());
    root.replaceKey("/OpenAction", action);
}

static bool set_encryption(QPDFWriter& w, const Provider* p) {
    int64_t level = opt_int(p, "PDFC_OPTIONS_ENCRYPTIONLEVEL", 0);   // 0 None, 1 RC4-40 (R2), 2 RC4-128 (R3), 3 AES-128 (R4), 4 AES-256 (R6)
    std::string user = opt_bool(p, "PDFC_OPTIONS_REQUIREUSERPASSWORD") ? opt_str(p, "PDFC_OPTIONS_USERPASSWORD") : "";
    std::string owner = opt_bool(p, "PDFC_OPTIONS_REQUIREOWNERPASSWORD") ? opt_str(p, "PDFC_OPTIONS_OWNERPASSWORD") : "";
    if (level < 1 || level > 4 || (user.empty() && owner.empty())) return false;
    if (owner.empty()) owner = user;                  // an empty owner password would lift the restrictions
    uint32_t P = uint32_t(opt_int(p, "PDFC_OPTIONS_PDFPERMISSIONBITS", int64_t(0xFFFFFFFCu)));
    bool print = P & 0x4, modify = P & 0x8, extract = P & 0x10, annotate = P & 0x20, fill = P & 0x100,
         access = P & 0x200, assemble = P & 0x400, high = P & 0x800;
    qpdf_r3_print_e pr = !print ? qpdf_r3p_none : high ? qpdf_r3p_full : qpdf_r3p_low;
    if (level < 4) { user = QUtil::utf8_to_pdf_doc(user); owner = QUtil::utf8_to_pdf_doc(owner); }
    switch (level) {
        case 1: w.setR2EncryptionParametersInsecure(user.c_str(), owner.c_str(), print, modify, extract, annotate); break;
        case 2: w.setR3EncryptionParametersInsecure(user.c_str(), owner.c_str(), access, extract, assemble, annotate, fill, modify, pr); break;
        case 3: w.setR4EncryptionParametersInsecure(user.c_str(), owner.c_str(), access, extract, assemble, annotate, fill, modify, pr, true, true); break;
        default: w.setR6EncryptionParameters(user.c_str(), owner.c_str(), access, extract, assemble, annotate, fill, modify, pr, true); break;
    }
    return true;
}

// Writes q to path through a temporary file beside it (q may still read from the old file at path).
static void write_pdf(QPDF& q, const std::string& path, const Provider* p, bool target) {
    std::string tmp = path + ".f10-" + std::to_string(getpid()) + ".tmp";
    try {
        QPDFWriter w(q, tmp.c_str());
        bool encrypted = target && set_encryption(w, p);
        if (target && !encrypted && opt_int(p, "PDFC_OPTIONS_SAVEAS", 0) == 1) w.forcePDFVersion("1.4");   // PDF/A-1 is based on PDF 1.4
        w.write();
    } catch (...) { unlink(tmp.c_str()); throw; }
    if (rename(tmp.c_str(), path.c_str()) != 0) { unlink(tmp.c_str()); throw std::runtime_error("cannot replace " + path); }
}

// Embeds the file into q under its own name (numbered when the name is taken).
static void embed_file(QPDF& q, const std::string& path, const std::string& type) {
    QPDFEmbeddedFileDocumentHelper files(q);
    std::string name = base_name(path), stem = name, ext;
    if (size_t dot = name.rfind('.'); dot != std::string::npos && dot > 0) { stem = name.substr(0, dot); ext = name.substr(dot); }
    for (int k = 2; files.getEmbeddedFile(name); ++k) name = stem + " (" + std::to_string(k) + ")" + ext;
    std::string data;
    if (!read_file(path, data)) throw std::runtime_error("cannot read " + path);
    std::string now = QUtil::qpdf_time_to_pdf_time(QUtil::get_current_qpdf_time());
    QPDFEFStreamObjectHelper stream = QPDFEFStreamObjectHelper::createEFStream(q, data);
    stream.setSubtype(type).setCreationDate(now).setModDate(now);
    QPDFFileSpecObjectHelper spec = QPDFFileSpecObjectHelper::createFileSpec(q, name, stream);
    spec.setDescription(path);
    files.replaceEmbeddedFile(name, spec);
}

static void add_to_portfolio(const std::string& portfolio, const std::string& pdf, const Layout& L) {
    QPDF q;
    q.setSuppressWarnings(true);
    if (is_file(portfolio)) q.processFile(portfolio.c_str());
    else {
        q.emptyPDF();
        std::vector<QPDFObjectHandle> cover;
        make_pages(q, Pages{ { "PDF Portfolio", "", "The documents of this portfolio are embedded files." } }, L, nullptr, cover);
        QPDFPageDocumentHelper(q).addPage(QPDFPageObjectHelper(cover[0]), false);
    }
    QPDFObjectHandle root = q.getRoot();
    if (!root.getKey("/Collection").isDictionary()) root.replaceKey("/Collection", QPDFObjectHandle::parse("<< /Type /Collection /View /D >>"));
    root.replaceKey("/PageMode", QPDFObjectHandle::newName("/UseAttachments"));
    embed_file(q, pdf, "application/pdf");
    write_pdf(q, portfolio, nullptr, false);
}

static int do_print(Provider* p, std::string& error) {
    std::string target = opt_str(p, "PDFC_OPTIONS_FILENAME"), text;
    if (target.empty()) { error = "no target file name"; return CR_ERROR; }
    if (!printed_text(p, text)) { error = p->doc ? "the document object did not print" : "cannot read " + p->source; return CR_ERROR; }
    Layout L = layout_of(p);
    Pages pages = paginate(text, L);
    if (pages.empty()) return CR_NOTHING;
    int n = int(pages.size());
    if (!report(p, 0, n, "Printing")) return CR_CANCELED;
    try {
        int64_t action = opt_int(p, "PDFC_OPTIONS_FILE_ACTION", 2);    // 0 Prompt, 1 Append_End, 2 Overwrite, 3 Append_Begin
        bool append = (action == 1 || action == 3) && is_file(target);
        std::string password = opt_str(p, "PDFC_OPTIONS_OWNERPASSWORD");
        if (password.empty()) password = opt_str(p, "PDFC_OPTIONS_USERPASSWORD");
        QPDF q;
        q.setSuppressWarnings(true);
        if (append) q.processFile(target.c_str(), password.c_str()); else q.emptyPDF();
        std::vector<QPDFObjectHandle> made;
        if (!make_pages(q, pages, L, p, made)) return CR_CANCELED;
        QPDFPageDocumentHelper doc(q);
        if (action == 3) for (auto it = made.rbegin(); it != made.rend(); ++it) doc.addPage(QPDFPageObjectHelper(*it), true);
        else for (auto& pg : made) doc.addPage(QPDFPageObjectHelper(pg), false);
        if (!p->source.empty() && opt_bool(p, "PDFC_OPTIONS_ATTACHORIGINALFILE")) embed_file(q, p->source, "application/octet-stream");
        set_info(q, p);
        set_viewer(q, p);
        write_pdf(q, target, p, true);
        std::string portfolio = opt_str(p, "PDFC_OPTIONS_PORTFOLIO_FILENAME");
        if (!portfolio.empty()) add_to_portfolio(portfolio, target, L);
    } catch (std::exception& e) {
        error = e.what();
        return CR_ERROR;
    }
    report(p, n, n, "Done");
    return CR_SUCCESS;
}

// ---- provider creation ----
static EngineState create_from_file(const uint16_t* fileName, intptr_t* handle, Kind kind) {
    if (!fileName || !handle) return ES_BADDATA;
    std::string source = utf8(fileName);
    if (source.empty()) return ES_BADDATA;
    if (kind == K_SMART) {                           // the smart provider picks the kind from the extension
        std::string ext = extension(source);
        kind = (ext == ".htm" || ext == ".html") ? K_HTML : ext.compare(0, 4, ".doc") == 0 || ext == ".rtf" ? K_WORD
             : ext.compare(0, 4, ".xls") == 0 ? K_EXCEL : ext.compare(0, 4, ".ppt") == 0 ? K_POWERPOINT : ext == ".msg" || ext == ".eml" ? K_OUTLOOK : K_SMART;
    }
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = new Provider;
    p->kind = kind;
    p->source = source;
    g_providers.insert(p);
    *handle = reinterpret_cast<intptr_t>(p);
    return ES_SUCCESS;
}
static EngineState create_from_object(void* unknown, intptr_t* handle, Kind kind) {
    if (!unknown || !handle) return ES_BADDATA;
    void* doc = nullptr;
    if ((*(IUnknownVtbl**)unknown)->QueryInterface(unknown, &IID_IPrintableDocument, &doc) < 0 || !doc) return ES_BADDATA;
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = new Provider;
    p->kind = kind;
    p->doc = doc;                                    // the reference QueryInterface added; released at close
    g_providers.insert(p);
    *handle = reinterpret_cast<intptr_t>(p);
    return ES_SUCCESS;
}

static EngineState preprocess(intptr_t handle, const uint16_t* xmlFileName, const char* kind) {
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = lookup(handle);
    std::string xml = utf8(xmlFileName);
    if (!p || xml.empty()) return ES_BADDATA;
    try {
        std::string text;
        bool readable = printed_text(p, text);
        Layout L = layout_of(p);
        Pages pages = readable ? paginate(text, L) : Pages();
        size_t lines = 0;
        for (auto& pg : pages) lines += pg.size();
        std::string out = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<document kind=\"" + std::string(kind) + "\" provider=\"" + kKindName[p->kind] + "\"";
        out += p->doc ? std::string(" object=\"true\"") : " source=\"" + xml_escape(p->source) + "\"";
        out += std::string(" readable=\"") + (readable ? "true" : "false") + "\" lines=\"" + std::to_string(lines) + "\" pages=\"" + std::to_string(pages.size()) + "\">\n  <options>\n";
        for (auto& o : p->options) out += "    <option name=\"" + xml_escape(o.first) + "\" value=\"" + xml_escape(show(o.second)) + "\"/>\n";
        out += "  </options>\n</document>\n";
        FILE* f = fopen(xml.c_str(), "wb");
        if (!f) return ES_FAIL;
        bool ok = fwrite(out.data(), 1, out.size(), f) == out.size();
        return (fclose(f) == 0 && ok) ? ES_SUCCESS : ES_FAIL;
    } catch (...) { return ES_FAIL; }
}

// ---- exported entry points (Api/Creator/NativeMethods.cs) ----
EXPORT EngineState PDFCreatorSetTargetPrinter(const uint16_t* name) { return name ? ES_SUCCESS : ES_BADDATA; }

EXPORT EngineState PDFCreatorCreateDefaultPrintProvider(const uint16_t* f, intptr_t* h) { return create_from_file(f, h, K_DEFAULT); }
EXPORT EngineState PDFCreatorCreatePrintProvider(const uint16_t* f, intptr_t* h) { return create_from_file(f, h, K_SMART); }
EXPORT EngineState PDFCreatorCreateMSWordPrintProviderFromFile(const uint16_t* f, intptr_t* h) { return create_from_file(f, h, K_WORD); }
EXPORT EngineState PDFCreatorCreateExcelPrintProviderFromFile(const uint16_t* f, intptr_t* h) { return create_from_file(f, h, K_EXCEL); }
EXPORT EngineState PDFCreatorCreatePowerPointPrintProviderFromFile(const uint16_t* f, intptr_t* h) { return create_from_file(f, h, K_POWERPOINT); }
EXPORT EngineState PDFCreatorCreateHtmlPrintProviderFromFile(const uint16_t* f, intptr_t* h) { return create_from_file(f, h, K_HTML); }
EXPORT EngineState PDFCreatorCreateImagePrintProviderFromFile(const uint16_t* f, intptr_t* h) { return create_from_file(f, h, K_IMAGE); }
EXPORT EngineState PDFCreatorCreateMSOutlookPrintProviderFromFile(const uint16_t* f, intptr_t* h) { return create_from_file(f, h, K_OUTLOOK); }
EXPORT EngineState PDFCreatorCreateMSWordPrintProvider(void* doc, intptr_t* h) { return create_from_object(doc, h, K_WORD); }
EXPORT EngineState PDFCreatorCreateExcelPrintProvider(void* doc, intptr_t* h) { return create_from_object(doc, h, K_EXCEL); }
EXPORT EngineState PDFCreatorCreatePowerPointPrintProvider(void* doc, intptr_t* h) { return create_from_object(doc, h, K_POWERPOINT); }
EXPORT EngineState PDFCreatorCreateMSOutlookPrintProvider(void* doc, intptr_t* h) { return create_from_object(doc, h, K_OUTLOOK); }

EXPORT EngineState PDFCreatorClosePrintProvider(intptr_t handle) {
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = lookup(handle);
    if (!p) return ES_BADDATA;
    g_providers.erase(p);
    if (p->doc) vtbl(p->doc)->unk.Release(p->doc);
    delete p;
    return ES_SUCCESS;
}

EXPORT EngineState PDFCreatorSetOption(intptr_t handle, const uint16_t* name, VARIANT value) {
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = lookup(handle);
    std::string key = upper(trim(utf8(name)));
    Value v;
    if (!p || key.empty() || !from_variant(value, v)) return ES_BADDATA;
    p->options[key] = v;
    std::string shown = show(v);
    log_line("SetOption " + handle_text(p) + " " + key + " = " + (shown.empty() ? "(empty)" : shown));
    return ES_SUCCESS;
}

EXPORT EngineState PDFCreatorGetOption(intptr_t handle, const uint16_t* name, VARIANT* value) {
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = lookup(handle);
    if (!p || !name || !value) return ES_BADDATA;
    const Value* v = option(p, upper(trim(utf8(name))).c_str());
    if (!v) return ES_BADDATA;                       // an option never set is unknown
    to_variant(*v, value);
    return ES_SUCCESS;
}

EXPORT EngineState PDFCreatorLoadOptionFile(intptr_t handle, const uint16_t* fileName) {
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = lookup(handle);
    std::string path = utf8(fileName), data;
    if (!p || path.empty()) return ES_BADDATA;
    if (!read_file(path, data)) return ES_FAIL;
    data = decode_text(data);
    size_t pos = 0;
    while (pos < data.size()) {                      // name=value lines; blank, ;, # and [section] lines are skipped
        size_t nl = data.find('\n', pos);
        if (nl == std::string::npos) nl = data.size();
        std::string line = trim(data.substr(pos, nl - pos));
        pos = nl + 1;
        size_t eq = line.find('=');
        if (line.empty() || line[0] == ';' || line[0] == '#' || line[0] == '[' || eq == std::string::npos) continue;
        std::string key = upper(trim(line.substr(0, eq))), text = trim(line.substr(eq + 1));
        if (key.empty()) continue;
        if (text.size() >= 2 && text.front() == '"' && text.back() == '"') text = text.substr(1, text.size() - 2);
        Value v;
        char* end = nullptr;
        long long n = text.empty() ? 0 : strtoll(text.c_str(), &end, 10);
        std::string lt = lower(text);
        if (!text.empty() && !*end && n >= INT32_MIN && n <= INT32_MAX) { v.vt = VT_I4; v.i = n; }
        else if (lt == "true" || lt == "false") { v.vt = VT_BOOL; v.i = lt == "true" ? -1 : 0; }
        else { v.vt = VT_BSTR; v.s = text; }
        p->options[key] = v;
    }
    return ES_SUCCESS;
}

EXPORT EngineState PDFCreatorPrint(intptr_t handle) {
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = lookup(handle);
    if (!p) return ES_BADDATA;
    std::string error;
    try { p->result = do_print(p, error); } catch (std::exception& e) { p->result = CR_ERROR; error = e.what(); } catch (...) { p->result = CR_ERROR; }
    std::string source = p->doc ? "<" + std::string(kKindName[p->kind]) + " document object>" : p->source;
    log_line("Print " + handle_text(p) + " " + source + " -> " + opt_str(p, "PDFC_OPTIONS_FILENAME") + " result=" + std::to_string(p->result));
    if (!error.empty()) log_line("Error " + handle_text(p) + " " + error);
    return p->result == CR_ERROR ? ES_FAIL : ES_SUCCESS;
}

EXPORT EngineState PDFCreatorGetCreationResult(intptr_t handle, int32_t* result) {
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = lookup(handle);
    if (!p || !result) return ES_BADDATA;
    *result = p->result;
    return ES_SUCCESS;
}

EXPORT EngineState PDFCreatorSetProgressCallback(intptr_t handle, ProgressFn callback) {
    std::lock_guard<std::recursive_mutex> g(g_lock);
    Provider* p = lookup(handle);
    if (!p) return ES_BADDATA;
    p->progress = callback;                          // NULL detaches
    return ES_SUCCESS;
}

EXPORT EngineState PDFCreatorCreatePreProcessWordDocument(intptr_t h, const uint16_t* xml) { return preprocess(h, xml, "Word"); }
EXPORT EngineState PDFCreatorCreatePreProcessExcelDocument(intptr_t h, const uint16_t* xml) { return preprocess(h, xml, "Excel"); }

EXPORT EngineState PDFCreatorStartBatch() { std::lock_guard<std::recursive_mutex> g(g_lock); ++g_batchDepth; return ES_SUCCESS; }
EXPORT EngineState PDFCreatorCloseBatch() { std::lock_guard<std::recursive_mutex> g(g_lock); if (g_batchDepth > 0) --g_batchDepth; return ES_SUCCESS; }
EXPORT EngineState RaiseKissEventCreationSuccess(const uint16_t* /*eventName*/) { return ES_SUCCESS; }
