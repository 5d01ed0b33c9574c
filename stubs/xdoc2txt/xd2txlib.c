/* Stands in for the xdoc2txt library (xd2txlib.dll): the entry points ExtractText and ExtractTextEx,
 * which take the file name as a BSTR and return the extracted text as a BSTR. Only simple formats
 * are read: HTML and MHT lose their tags and are decoded by the code page their <meta> charset
 * names, RTF loses its control words and its font, colour, style and information groups and is
 * decoded by the code page its \ansicpg names, and any other file is read as UTF-8 text. The
 * return value is the length of the text in characters, or -1 when the file cannot be read: it is
 * missing, or its bytes are not text in its code page (a binary .doc, for one).
 * A BSTR is laid out as .NET on Unix lays it out, so Marshal.FreeBSTR frees it: a malloc'd block
 * of 8 bytes, the byte length in its last 4, then the UTF-16 characters and a terminating zero. */
#include <ctype.h>
#include <errno.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

typedef uint16_t WCHAR;
typedef WCHAR *BSTR;

typedef struct {
    char *data;
    size_t len;
    size_t cap;
} Buffer;

static void put(Buffer *b, char c)
{
    if (b->len + 1 >= b->cap) {
        b->cap = b->cap ? b->cap * 2 : 256;
        b->data = realloc(b->data, b->cap);
    }
    b->data[b->len++] = c;
}

static void put_code_point(Buffer *b, uint32_t c)
{
    if (c < 0x80) {
        put(b, (char)c);
    } else if (c < 0x800) {
        put(b, (char)(0xC0 | (c >> 6)));
        put(b, (char)(0x80 | (c & 0x3F)));
    } else if (c < 0x10000) {
        put(b, (char)(0xE0 | (c >> 12)));
        put(b, (char)(0x80 | ((c >> 6) & 0x3F)));
        put(b, (char)(0x80 | (c & 0x3F)));
    } else {
        put(b, (char)(0xF0 | (c >> 18)));
        put(b, (char)(0x80 | ((c >> 12) & 0x3F)));
        put(b, (char)(0x80 | ((c >> 6) & 0x3F)));
        put(b, (char)(0x80 | (c & 0x3F)));
    }
}

static BSTR alloc_bstr(const WCHAR *chars, size_t n)
{
    unsigned char *block = malloc(8 + n * 2 + 2);
    if (block == NULL) return NULL;
    *(uint32_t *)(block + 4) = (uint32_t)(n * 2);
    WCHAR *s = (WCHAR *)(block + 8);
    if (n > 0) memcpy(s, chars, n * 2);
    s[n] = 0;
    return s;
}

/* The file name arrives as UTF-16; the file system wants UTF-8. */
static char *bstr_to_utf8(const WCHAR *s)
{
    Buffer b = {0};
    size_t n = s ? *((const uint32_t *)s - 1) / 2 : 0;
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000) {
            c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00);
            i++;
        }
        put_code_point(&b, c);
    }
    put(&b, 0);
    return b.data;
}

static BSTR utf8_to_bstr(const char *s, size_t len, int *count)
{
    WCHAR *w = malloc((len + 1) * sizeof(WCHAR));
    size_t n = 0;
    for (size_t i = 0; i < len;) {
        unsigned char c = (unsigned char)s[i];
        uint32_t cp;
        int extra;
        if (c < 0x80) { cp = c; extra = 0; }
        else if ((c & 0xE0) == 0xC0) { cp = c & 0x1F; extra = 1; }
        else if ((c & 0xF0) == 0xE0) { cp = c & 0x0F; extra = 2; }
        else if ((c & 0xF8) == 0xF0) { cp = c & 0x07; extra = 3; }
        else { cp = 0xFFFD; extra = 0; }
        i++;
        for (int k = 0; k < extra && i < len; k++, i++) cp = (cp << 6) | ((unsigned char)s[i] & 0x3F);
        if (cp >= 0x10000) {
            cp -= 0x10000;
            w[n++] = (WCHAR)(0xD800 + (cp >> 10));
            w[n++] = (WCHAR)(0xDC00 + (cp & 0x3FF));
        } else {
            w[n++] = (WCHAR)cp;
        }
    }
    BSTR result = alloc_bstr(w, n);
    free(w);
    *count = (int)n;
    return result;
}

static int read_file(const char *path, Buffer *b)
{
    FILE *f = fopen(path, "rb");
    if (f == NULL) return 0;
    char chunk[4096];
    size_t r;
    while ((r = fread(chunk, 1, sizeof chunk, f)) > 0)
        for (size_t i = 0; i < r; i++) put(b, chunk[i]);
    fclose(f);
    return 1;
}

static int has_extension(const char *path, const char *extension)
{
    const char *dot = strrchr(path, '.');
    return dot != NULL && strcasecmp(dot, extension) == 0;
}

static int starts_with_ci(const char *s, size_t len, const char *prefix)
{
    size_t n = strlen(prefix);
    return len >= n && strncasecmp(s, prefix, n) == 0;
}

/* Appends bytes in the named code page (UTF-8 when iconv does not know it) to out as UTF-8;
 * 0 when the bytes are not text in it (a NUL byte included). */
static int decode(const char *charset, const char *s, size_t len, Buffer *out)
{
    if (len == 0) return 1;
    iconv_t cd = iconv_open("UTF-8", charset);
    if (cd == (iconv_t)-1) cd = iconv_open("UTF-8", "UTF-8");
    char *in = (char *)s;
    size_t in_left = len;
    int ok = memchr(s, 0, len) == NULL;
    while (ok && in_left > 0) {
        char chunk[4096];
        char *o = chunk;
        size_t o_left = sizeof chunk;
        if (iconv(cd, &in, &in_left, &o, &o_left) == (size_t)-1 && errno != E2BIG) ok = 0;
        for (char *p = chunk; p < o; p++) put(out, *p);
    }
    iconv_close(cd);
    return ok;
}

/* The code page a <meta charset="..."> or a <meta http-equiv="Content-Type" content="...;
 * charset=..."> names, UTF-8 when none does. */
static const char *html_charset(const char *s, size_t len, char *name, size_t size)
{
    for (size_t i = 0; i < len; i++) {
        if (!starts_with_ci(s + i, len - i, "<meta")) continue;
        for (size_t j = i; j < len && s[j] != '>'; j++) {
            if (!starts_with_ci(s + j, len - j, "charset=")) continue;
            j += 8;
            if (j < len && (s[j] == '"' || s[j] == '\'')) j++;
            size_t n = 0;
            while (j + n < len && n + 1 < size && (isalnum((unsigned char)s[j + n]) || s[j + n] == '-' || s[j + n] == '_')) n++;
            memcpy(name, s + j, n);
            name[n] = 0;
            return name;
        }
    }
    return "UTF-8";
}

/* Text outside tags is kept; script and style elements are dropped whole, and the common
 * character references are decoded. */
static void extract_html(const char *s, size_t len, Buffer *out)
{
    for (size_t i = 0; i < len;) {
        if (s[i] == '<') {
            const char *close = NULL;
            if (starts_with_ci(s + i, len - i, "<script")) close = "</script";
            else if (starts_with_ci(s + i, len - i, "<style")) close = "</style";
            if (close != NULL) {
                while (i < len && !starts_with_ci(s + i, len - i, close)) i++;
            }
            while (i < len && s[i] != '>') i++;
            i++;
        } else if (s[i] == '&') {
            static const struct { const char *name; uint32_t c; } refs[] = {
                {"&amp;", '&'}, {"&lt;", '<'}, {"&gt;", '>'}, {"&quot;", '"'}, {"&apos;", '\''}, {"&nbsp;", ' '},
            };
            int done = 0;
            for (size_t k = 0; k < sizeof refs / sizeof refs[0] && !done; k++) {
                if (starts_with_ci(s + i, len - i, refs[k].name)) {
                    put_code_point(out, refs[k].c);
                    i += strlen(refs[k].name);
                    done = 1;
                }
            }
            if (!done && i + 2 < len && s[i + 1] == '#') {
                char *end;
                uint32_t c = (s[i + 2] == 'x' || s[i + 2] == 'X') ? strtoul(s + i + 3, &end, 16) : strtoul(s + i + 2, &end, 10);
                if (*end == ';') {
                    put_code_point(out, c);
                    i = (size_t)(end - s) + 1;
                    done = 1;
                }
            }
            if (!done) put(out, s[i++]);
        } else {
            put(out, s[i++]);
        }
    }
}

/* Groups that hold no body text (fonts, colours, styles, document information and every
 * destination marked with \*) are skipped; \par and \line end a line, \tab is a tab, \uN is a
 * Unicode character followed by one fallback character, and \'hh is a byte of the code page
 * \ansicpg names (1252 when none does). The text is gathered in that code page and decoded
 * before each \uN and at the end; 0 when it does not decode. */
static int extract_rtf(const char *s, size_t len, Buffer *out)
{
    char charset[16] = "CP1252";
    Buffer raw = {0};
    int ok = 1;
    int depth = 0;
    int skip_depth = 0;
    int skip_fallback = 0;
    for (size_t i = 0; i < len;) {
        char c = s[i];
        if (c == '{') {
            depth++;
            i++;
            if (!skip_depth && (starts_with_ci(s + i, len - i, "\\*") || starts_with_ci(s + i, len - i, "\\fonttbl") ||
                                starts_with_ci(s + i, len - i, "\\colortbl") || starts_with_ci(s + i, len - i, "\\stylesheet") ||
                                starts_with_ci(s + i, len - i, "\\info")))
                skip_depth = depth;
        } else if (c == '}') {
            if (skip_depth == depth) skip_depth = 0;
            depth--;
            i++;
        } else if (c == '\\' && i + 1 < len) {
            char next = s[i + 1];
            if (next == '\\' || next == '{' || next == '}') {
                if (!skip_depth) put(&raw, next);
                i += 2;
            } else if (next == '\'' && i + 3 < len) {
                char hex[3] = {s[i + 2], s[i + 3], 0};
                if (!skip_depth) {
                    if (skip_fallback) skip_fallback = 0;
                    else put(&raw, (char)strtoul(hex, NULL, 16));
                }
                i += 4;
            } else {
                size_t start = ++i;
                while (i < len && ((s[i] >= 'a' && s[i] <= 'z') || (s[i] >= 'A' && s[i] <= 'Z'))) i++;
                size_t word_len = i - start;
                char *end = (char *)s + i;
                long value = 0;
                if (i < len && (s[i] == '-' || (s[i] >= '0' && s[i] <= '9'))) {
                    value = strtol(s + i, &end, 10);
                    i = (size_t)(end - s);
                }
                if (i < len && s[i] == ' ') i++;
                if (skip_depth) continue;
                if ((word_len == 3 && strncmp(s + start, "par", 3) == 0) || (word_len == 4 && strncmp(s + start, "line", 4) == 0)) {
                    put(&raw, '\n');
                } else if (word_len == 3 && strncmp(s + start, "tab", 3) == 0) {
                    put(&raw, '\t');
                } else if (word_len == 7 && strncmp(s + start, "ansicpg", 7) == 0) {
                    snprintf(charset, sizeof charset, "CP%ld", value);
                } else if (word_len == 1 && s[start] == 'u') {
                    ok = ok && decode(charset, raw.data, raw.len, out);
                    raw.len = 0;
                    put_code_point(out, (uint32_t)(value < 0 ? value + 65536 : value));
                    skip_fallback = 1;
                }
            }
        } else {
            if (c != '\r' && c != '\n' && !skip_depth) {
                if (skip_fallback) skip_fallback = 0;
                else put(&raw, c);
            }
            i++;
        }
    }
    ok = ok && decode(charset, raw.data, raw.len, out);
    free(raw.data);
    return ok;
}

int ExtractTextEx(BSTR lpFileName, int bProp, BSTR lpOptions, BSTR *lpFileText)
{
    (void)bProp;
    (void)lpOptions;
    *lpFileText = NULL;

    char *path = bstr_to_utf8(lpFileName);
    Buffer file = {0};
    if (!read_file(path, &file)) {
        free(path);
        return -1;
    }

    Buffer text = {0};
    int ok;
    if (has_extension(path, ".htm") || has_extension(path, ".html") || has_extension(path, ".mht") || has_extension(path, ".mhtml")) {
        char name[64];
        Buffer utf8 = {0};
        ok = decode(html_charset(file.data, file.len, name, sizeof name), file.data, file.len, &utf8);
        if (ok) extract_html(utf8.data, utf8.len, &text);
        free(utf8.data);
    } else if (has_extension(path, ".rtf")) {
        ok = extract_rtf(file.data, file.len, &text);
    } else {
        ok = decode("UTF-8", file.data, file.len, &text);
    }
    free(file.data);
    if (!ok) {
        free(text.data);
        free(path);
        return -1;
    }

    int count = 0;
    *lpFileText = utf8_to_bstr(text.data ? text.data : "", text.len, &count);
    free(text.data);
    free(path);
    return count;
}

int ExtractText(BSTR lpFileName, int bProp, BSTR *lpFileText)
{
    return ExtractTextEx(lpFileName, bProp, NULL, lpFileText);
}
