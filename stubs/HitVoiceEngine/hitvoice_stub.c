/*
 * Stands in for the HitVoice speech engine library (HitVoice.dll, V3 and V4) that
 * Cydevex.Voices.HitVoice.PInvoke loads with NativeLibrary: only the entry points its HitVoiceDll
 * wrappers call. Text is Shift_JIS (CP932). The audio is a plain tone per mora whose length follows
 * the text, the speed, the end pause and the <VSn> tags in it; the pitch, volume and voice kind
 * shape the tone. HV_VERSION (3 or 4) selects the result codes that differ between the two.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <pthread.h>
#include <sys/stat.h>

#if HV_VERSION == 3
#define HVERR_BUFFULL 108
#else
#define HVERR_BUFFULL 106
#endif
#define HVERR_NO 0
#define HVERR_PARAM 101
#define HVERR_NOTBUFSIZE 201
#define HVERR_NOTINIT 202
#define HVERR_NOTTEXT 203
#define HVERR_WAVEND 204
#define HVERR_DICNOTOPEN 501
#define HVERR_READDIC 502
#define HVERR_WRITEDIC 503
#define HVERR_HYOKI 504
#define HVERR_YOMI 505
#define HVERR_EXISTWORD 508

#define MAX_THREADS 16
#define MAX_WORDS 4096

typedef struct { int o[7]; } WordOption;

typedef struct { char hyoki[128]; char yomi[256]; int hinshi; WordOption opt; } Word;

typedef struct {
    int kind, speed, pitch, volume, format, emotion, effect, intonation, unvoice, endPause;
    int readTime, readDate, readTel, readMDate, readDay, readAlpha, readNum, filter, nasal;
    unsigned char *pcm;
    int pcmLength, position, preset;
} Thread;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static int sized, initialized, threadCount;
static Thread threads[MAX_THREADS];
static unsigned char readSign[65536];
static int delimiter[8];
static Word committed[MAX_WORDS], editing[MAX_WORDS];
static int committedCount, editingCount, dicOpen;
static char dicFolder[1024];

/* Half-width forms of the katakana U+30A1..U+30F6, in CP932. */
static const char *halfKana[] = {
"\xA7", "\xB1", "\xA8", "\xB2", "\xA9", "\xB3", "\xAA", "\xB4",
"\xAB", "\xB5", "\xB6", "\xB6\xDE", "\xB7", "\xB7\xDE", "\xB8", "\xB8\xDE",
"\xB9", "\xB9\xDE", "\xBA", "\xBA\xDE", "\xBB", "\xBB\xDE", "\xBC", "\xBC\xDE",
"\xBD", "\xBD\xDE", "\xBE", "\xBE\xDE", "\xBF", "\xBF\xDE", "\xC0", "\xC0\xDE",
"\xC1", "\xC1\xDE", "\xAF", "\xC2", "\xC2\xDE", "\xC3", "\xC3\xDE", "\xC4",
"\xC4\xDE", "\xC5", "\xC6", "\xC7", "\xC8", "\xC9", "\xCA", "\xCA\xDE",
"\xCA\xDF", "\xCB", "\xCB\xDE", "\xCB\xDF", "\xCC", "\xCC\xDE", "\xCC\xDF", "\xCD",
"\xCD\xDE", "\xCD\xDF", "\xCE", "\xCE\xDE", "\xCE\xDF", "\xCF", "\xD0", "\xD1",
"\xD2", "\xD3", "\xAC", "\xD4", "\xAD", "\xD5", "\xAE", "\xD6",
"\xD7", "\xD8", "\xD9", "\xDA", "\xDB", "\xDC", "\xDC", "\xB2",
"\xB4", "\xA6", "\xDD", "\xB3\xDE", "\xB6", "\xB9"
};

static int isLead(unsigned char b) { return (b >= 0x81 && b <= 0x9F) || (b >= 0xE0 && b <= 0xFC); }

/* Index into halfKana for a double-byte hiragana or katakana, else -1. */
static int kanaIndex(unsigned char a, unsigned char b)
{
    int code = (a << 8) | b;
    if (code >= 0x829F && code <= 0x82F1) return code - 0x829F;
    if (code >= 0x8340 && code <= 0x837E) return code - 0x8340;
    if (code >= 0x8380 && code <= 0x8396) return code - 0x8380 + 0x3F;
    return -1;
}

/* Delimiter index of 。、！？，． (0..5), else -1. */
static int delimiterIndex(int code)
{
    static const int codes[] = { 0x8142, 0x8141, 0x8149, 0x8148, 0x8143, 0x8144 };
    for (int i = 0; i < 6; i++) if (codes[i] == code) return i;
    return -1;
}

static Thread *thread(int th) { return initialized && th >= 0 && th < threadCount ? &threads[th] : NULL; }

static void resetThread(Thread *t)
{
    free(t->pcm);
    memset(t, 0, sizeof *t);
    t->speed = 5; t->pitch = 5; t->volume = 5; t->intonation = 5; t->endPause = 4; t->format = 9;
}

/* Longest committed word whose notation starts at text, or NULL. */
static const Word *findWord(const char *text)
{
    const Word *best = NULL;
    size_t bestLength = 0;
    for (int i = 0; i < committedCount; i++)
    {
        size_t n = strlen(committed[i].hyoki);
        if (n > bestLength && strncmp(text, committed[i].hyoki, n) == 0) { best = &committed[i]; bestLength = n; }
    }
    return best;
}

/* ---- audio ---- */

typedef struct { unsigned char *data; int length, capacity, rate, bits, ulaw; double phase; } Pcm;

static const int rates[] = { 8000, 16000, 8000, 16000, 8000, 16000, 11025, 22050, 11025, 22050, 11025, 22050 };
static const int bits[] = { 8, 8, 16, 16, 8, 8, 8, 8, 16, 16, 8, 8 };
static const int ulaws[] = { 0, 0, 0, 0, 1, 1, 0, 0, 0, 0, 1, 1 };

static unsigned char toULaw(int sample)
{
    int sign = sample < 0 ? 0x80 : 0, exponent = 7, mask;
    if (sample < 0) sample = -sample;
    if (sample > 32635) sample = 32635;
    sample += 0x84;
    for (mask = 0x4000; (sample & mask) == 0 && exponent > 0; mask >>= 1) exponent--;
    return (unsigned char)~(sign | (exponent << 4) | ((sample >> (exponent + 3)) & 0x0F));
}

static void put(Pcm *p, int sample)
{
    int size = p->bits / 8;
    if (p->length + size > p->capacity)
    {
        p->capacity = p->capacity * 2 + 4096;
        p->data = realloc(p->data, p->capacity);
    }
    if (p->ulaw) p->data[p->length++] = toULaw(sample);
    else if (size == 1) p->data[p->length++] = (unsigned char)(128 + sample / 256);
    else { p->data[p->length++] = sample & 0xFF; p->data[p->length++] = (sample >> 8) & 0xFF; }
}

/* One mora (voiced) or one pause (silent); speed 0..9, larger is faster. */
static void unit(Pcm *p, const Thread *t, int speed, int pitch, int volume, int voiced)
{
    int samples = (int)(p->rate * 0.12 * 10.0 / (5 + speed));
    double frequency = (120.0 + 15.0 * (t->kind % 16)) * (1.0 + 0.05 * (pitch - 5));
    for (int i = 0; i < samples; i++)
    {
        put(p, voiced ? (int)(volume * 3000 * sin(p->phase)) : 0);
        p->phase += 2 * M_PI * frequency / p->rate;
    }
}

static void pause(Pcm *p, double seconds)
{
    for (int i = (int)(p->rate * seconds); i > 0; i--) put(p, 0);
}

static Pcm newPcm(const Thread *t)
{
    Pcm p = { 0 };
    int f = t->format >= 0 && t->format < 12 ? t->format : 9;
    p.rate = rates[f]; p.bits = ulaws[f] ? 8 : bits[f]; p.ulaw = ulaws[f];
    return p;
}

/* Text: words of the user dictionary are read by their reading (only its kana sound);
   <VSn> <VVn> <VPn> <VKn> tags change speed (0 fastest), volume, pitch and voice for the rest;
   other <...> tags are silent; signs switched off with HVSetReadSign are not read; delimiters
   switched on pause. */
static void speakText(Pcm *p, Thread *t, const unsigned char *s, int dictionary)
{
    int speed = t->speed, pitch = t->pitch, volume = t->volume;
    while (*s)
    {
        const Word *w = dictionary ? findWord((const char *)s) : NULL;
        if (w)
        {
            Thread copy = *t;
            copy.speed = speed; copy.pitch = pitch; copy.volume = volume;
            speakText(p, &copy, (const unsigned char *)w->yomi, 0);
            s += strlen(w->hyoki);
            continue;
        }
        if (*s == '<')
        {
            const unsigned char *end = (const unsigned char *)strchr((const char *)s, '>');
            if (end)
            {
                int value = atoi((const char *)s + 3);
                if (s[1] == 'V' && s[2] == 'S') speed = 9 - value;
                else if (s[1] == 'V' && s[2] == 'V') volume = value;
                else if (s[1] == 'V' && s[2] == 'P') pitch = value;
                else if (s[1] == 'V' && s[2] == 'K') t->kind = value;
                s = end + 1;
                continue;
            }
        }
        if (isLead(*s) && s[1])
        {
            int code = (s[0] << 8) | s[1];
            int d = delimiterIndex(code), kana = kanaIndex(s[0], s[1]) >= 0 || code == 0x815B;
            if (!dictionary) { if (kana) unit(p, t, speed, pitch, volume, 1); }
            else if (d >= 0) { if (delimiter[d]) unit(p, t, speed, pitch, volume, 0); }
            else if (kana || readSign[code] || code >= 0x889F) unit(p, t, speed, pitch, volume, 1);
            s += 2;
            continue;
        }
        if (*s == '\n' && delimiter[6]) unit(p, t, speed, pitch, volume, 0);
        else if (*s > ' ' && *s < 0x7F) unit(p, t, speed, pitch, volume, 1);
        else if (*s == 0xA6 || (*s >= 0xAF && *s <= 0xDD)) unit(p, t, speed, pitch, volume, 1);
        s++;
    }
}

/* Symbols: one tone per half-width mora; "Sn"/"Pn" set speed (0 fastest) and pitch of the rest;
   a lone digit is a pause of n tenths of a second; "." and "?" end with a pause. */
static void speakSymbol(Pcm *p, Thread *t, const unsigned char *s)
{
    int speed = t->speed, pitch = t->pitch;
    for (; *s; s++)
    {
        if ((*s == 'S' || *s == 'P') && s[1] >= '0' && s[1] <= '9')
        {
            if (*s == 'S') speed = 9 - (s[1] - '0'); else pitch = s[1] - '0';
            s++;
        }
        else if (*s >= '0' && *s <= '9') pause(p, (*s - '0') / 10.0);
        else if (*s == '.' || *s == '?') unit(p, t, speed, pitch, t->volume, 0);
        else if (*s == 0xA6 || (*s >= 0xAF && *s <= 0xDD)) unit(p, t, speed, pitch, t->volume, 1);
    }
}

static int preset(int th, const char *text, int symbol)
{
    Thread *t = thread(th);
    if (!initialized) return HVERR_NOTINIT;
    if (!t || !text) return HVERR_PARAM;
    Pcm p = newPcm(t);
    pthread_mutex_lock(&lock);
    if (symbol) speakSymbol(&p, t, (const unsigned char *)text);
    else speakText(&p, t, (const unsigned char *)text, 1);
    pthread_mutex_unlock(&lock);
    pause(&p, t->endPause / 10.0);
    free(t->pcm);
    t->pcm = p.data; t->pcmLength = p.length; t->position = 0; t->preset = 1;
    return HVERR_NO;
}

/* ---- library ---- */

int HVWorkBufSize(const char *folder, int threadNumber, int maxLength, int *size)
{
    struct stat st;
    if (!folder || !size || threadNumber < 1 || threadNumber > MAX_THREADS || maxLength < 1) return HVERR_PARAM;
    if (stat(folder, &st) != 0 || !S_ISDIR(st.st_mode)) return HVERR_PARAM;
    threadCount = threadNumber;
    *size = 4096 + threadNumber * maxLength;
    sized = 1;
    return HVERR_NO;
}

int HVInitLib(void *buffer)
{
    if (!buffer) return HVERR_PARAM;
    if (!sized) return HVERR_NOTBUFSIZE;
    for (int i = 0; i < MAX_THREADS; i++) resetThread(&threads[i]);
    memset(readSign, 1, sizeof readSign);
    for (int i = 0; i < 8; i++) delimiter[i] = 1;
    committedCount = editingCount = dicOpen = 0;
    dicFolder[0] = 0;
    initialized = 1;
    return HVERR_NO;
}

void HVTermLib(void)
{
    for (int i = 0; i < MAX_THREADS; i++) resetThread(&threads[i]);
    initialized = sized = 0;
    committedCount = editingCount = dicOpen = 0;
    dicFolder[0] = 0;
}

int HVTextPreset(int th, const char *text) { return preset(th, text, 0); }

int HVSymPreset(int th, const char *symbol) { return preset(th, symbol, 1); }

int HVWaveOut(int th, unsigned char *buffer, int length, int *written, int *end)
{
    Thread *t = thread(th);
    if (!initialized) return HVERR_NOTINIT;
    if (!t || !buffer || length <= 0 || !written || !end) return HVERR_PARAM;
    if (!t->preset) return HVERR_NOTTEXT;
    int rest = t->pcmLength - t->position;
    if (rest <= 0) { t->preset = 0; return HVERR_WAVEND; }
    int n = rest < length ? rest : length;
    memcpy(buffer, t->pcm + t->position, n);
    t->position += n;
    *written = n;
    *end = t->position >= t->pcmLength;
    return HVERR_NO;
}

static void appendSymbol(char *out, size_t *n, size_t cap, const char *s)
{
    size_t k = strlen(s);
    if (*n + k < cap) memcpy(out + *n, s, k);
    *n += k;
}

/* Kana become half-width symbols, 、，｜ a phrase splitter, ／ a word splitter, ’ an accent, 。．！
   and ？ a sentence end; words of the user dictionary are written by their reading; other
   characters have no symbol. */
static void makeSymbol(const unsigned char *s, char *out, size_t *n, size_t cap, int dictionary)
{
    while (*s)
    {
        const Word *w = dictionary ? findWord((const char *)s) : NULL;
        if (w) { makeSymbol((const unsigned char *)w->yomi, out, n, cap, 0); s += strlen(w->hyoki); continue; }
        if (isLead(*s) && s[1])
        {
            int code = (s[0] << 8) | s[1], k = kanaIndex(s[0], s[1]);
            if (k >= 0) appendSymbol(out, n, cap, halfKana[k]);
            else if (code == 0x815B) appendSymbol(out, n, cap, "\xB0");
            else if (code == 0x8141 || code == 0x8143) appendSymbol(out, n, cap, "|");
            else if (code == 0x8142 || code == 0x8144 || code == 0x8149) appendSymbol(out, n, cap, ".");
            else if (code == 0x8148) appendSymbol(out, n, cap, "?");
            else if (code == 0x8166) appendSymbol(out, n, cap, "'");
            else if (code == 0x815E) appendSymbol(out, n, cap, "/");
            else if (code == 0x8162) appendSymbol(out, n, cap, "|");
            s += 2;
            continue;
        }
        s++;
    }
}

int HVMakeSym(int th, const char *text, char *out, int capacity)
{
    size_t n = 0;
    if (!initialized) return HVERR_NOTINIT;
    if (!thread(th) || !text || !out || capacity <= 0) return HVERR_PARAM;
    pthread_mutex_lock(&lock);
    makeSymbol((const unsigned char *)text, out, &n, capacity, 1);
    pthread_mutex_unlock(&lock);
    if (n == 0 || (n < (size_t)capacity && out[n - 1] != '.' && out[n - 1] != '?')) appendSymbol(out, &n, capacity, ".");
    if (n + 1 > (size_t)capacity) return HVERR_BUFFULL;
    out[n] = 0;
    return HVERR_NO;
}

#define SETTER(name, field) \
    int name(int value, int th) { Thread *t = thread(th); if (!initialized) return HVERR_NOTINIT; if (!t) return HVERR_PARAM; t->field = value; return HVERR_NO; }
#define RANGED(name, field, low, high) \
    int name(int value, int th) { Thread *t = thread(th); if (!initialized) return HVERR_NOTINIT; if (!t || value < low || value > high) return HVERR_PARAM; t->field = value; return HVERR_NO; }

SETTER(HVSetKindEx, kind)
/* The argument is on the engine's own scale, as in <VSn>: 0 is fastest. */
int HVSetSpeedEx(int value, int th)
{
    Thread *t = thread(th);
    if (!initialized) return HVERR_NOTINIT;
    if (!t || value < 0 || value > 9) return HVERR_PARAM;
    t->speed = 9 - value;
    return HVERR_NO;
}
RANGED(HVSetPitchEx, pitch, 0, 9)
RANGED(HVSetVolumeEx, volume, 0, 9)
RANGED(HVSetFormatEx, format, 0, 11)
SETTER(HVSetEmotionEx, emotion)
SETTER(HVSetEffectEx, effect)
RANGED(HVSetIntonationEx, intonation, 0, 9)
SETTER(HVSetUnvoiceEx, unvoice)
RANGED(HVSetEndPauseEx, endPause, 0, 9)
SETTER(HVSetReadTimeEx, readTime)
SETTER(HVSetReadDateEx, readDate)
SETTER(HVSetReadTelEx, readTel)
SETTER(HVSetReadMDateEx, readMDate)
SETTER(HVSetReadDayEx, readDay)
SETTER(HVSetReadAlphaEx, readAlpha)
SETTER(HVSetReadNumEx, readNum)
SETTER(HVSetFilterEx, filter)
SETTER(HVSetNasalEx, nasal)

/* A code that is no Shift_JIS character (the program sends -1 for a sign CP932 lacks) names no
   sign and changes nothing. */
int HVSetReadSign(int code, int on)
{
    if (!initialized) return HVERR_NOTINIT;
    if (code >= 0 && code <= 0xFFFF) readSign[code] = on != 0;
    return HVERR_NO;
}

int HVSetDelimiter(int index, int on)
{
    if (!initialized) return HVERR_NOTINIT;
    if (index < 0 || index > 7) return HVERR_PARAM;
    delimiter[index] = on != 0;
    return HVERR_NO;
}

/* ---- user dictionary: hvdicusr.src in the dictionary folder, one "notation\treading\thinshi" line a word ---- */

static int load(const char *folder, Word *words, int *count)
{
    char path[1100], line[512];
    snprintf(path, sizeof path, "%s/hvdicusr.src", folder);
    FILE *f = fopen(path, "r");
    if (!f) return HVERR_READDIC;
    *count = 0;
    while (*count < MAX_WORDS && fgets(line, sizeof line, f))
    {
        Word *w = &words[*count];
        memset(w, 0, sizeof *w);
        if (sscanf(line, "%127[^\t]\t%255[^\t]\t%d", w->hyoki, w->yomi, &w->hinshi) == 3) (*count)++;
    }
    fclose(f);
    return HVERR_NO;
}

int HVDicOpen(const char *folder)
{
    if (!initialized) return HVERR_NOTINIT;
    if (!folder || dicOpen) return HVERR_PARAM;
    pthread_mutex_lock(&lock);
    int result = load(folder, editing, &editingCount);
    pthread_mutex_unlock(&lock);
    if (result != HVERR_NO) return result;
    snprintf(dicFolder, sizeof dicFolder, "%s", folder);
    dicOpen = 1;
    return HVERR_NO;
}

int HVDicClose(int save)
{
    char path[1100];
    if (!dicOpen) return HVERR_DICNOTOPEN;
    dicOpen = 0;
    if (!save) return HVERR_NO;
    snprintf(path, sizeof path, "%s/hvdicusr.src", dicFolder);
    FILE *f = fopen(path, "w");
    if (!f) return HVERR_WRITEDIC;
    for (int i = 0; i < editingCount; i++) fprintf(f, "%s\t%s\t%d\n", editing[i].hyoki, editing[i].yomi, editing[i].hinshi);
    fclose(f);
    return HVERR_NO;
}

int HVUpdateUserDic(void)
{
    if (!initialized) return HVERR_NOTINIT;
    if (!dicFolder[0]) return HVERR_DICNOTOPEN;
    pthread_mutex_lock(&lock);
    int result = load(dicFolder, committed, &committedCount);
    pthread_mutex_unlock(&lock);
    return result;
}

int HVDicRegWordEx(const char *hyoki, const char *yomi, int hinshi, const WordOption *option)
{
    if (!dicOpen) return HVERR_DICNOTOPEN;
    if (!hyoki || !*hyoki || strlen(hyoki) >= sizeof editing[0].hyoki || strchr(hyoki, '\t')) return HVERR_HYOKI;
    if (!yomi || !*yomi || strlen(yomi) >= sizeof editing[0].yomi) return HVERR_YOMI;
    /* A reading is kana, ー, and the marks ’ ／ ｜. */
    for (const unsigned char *s = (const unsigned char *)yomi; *s; s += 2)
    {
        int code = s[1] ? (s[0] << 8) | s[1] : 0;
        if (!s[1] || (kanaIndex(s[0], s[1]) < 0 && code != 0x815B && code != 0x8166 && code != 0x815E && code != 0x8162)) return HVERR_YOMI;
    }
    if (!option || editingCount >= MAX_WORDS) return HVERR_PARAM;
    for (int i = 0; i < editingCount; i++)
        if (strcmp(editing[i].hyoki, hyoki) == 0) return HVERR_EXISTWORD;
    Word *w = &editing[editingCount++];
    snprintf(w->hyoki, sizeof w->hyoki, "%s", hyoki);
    snprintf(w->yomi, sizeof w->yomi, "%s", yomi);
    w->hinshi = hinshi;
    w->opt = *option;
    return HVERR_NO;
}
