/*
 * Stands in for the FineSpeech speech engine library (AFS3AT3.DLL) that Cydevex.Voices.FS loads
 * through its FsDll wrapper: only the entry points the wrapper calls. Input text is Shift_JIS
 * (CP932). The audio is 22050 Hz mono, one tone per character whose length follows the text, the
 * speed and the <速さN> commands in it; the pitch, volume and wave dictionary shape the tone. User
 * dictionaries are text files, one "notation\tphonetic\tkind" line a word.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <math.h>

enum {
    ATTS_RESULT_OK = 0, ATTS_RESULT_CONTINUE = 1, ATTS_RESULT_ERR_PARAM = -1, ATTS_RESULT_ERR_HANDLE = -2,
    ATTS_RESULT_ERR_FILE = -3, ATTS_RESULT_ERR_NOT_READY = -4, ATTS_RESULT_ERR_EXIST = -5,
    ATTS_RESULT_ERR_NOT_FOUND = -6,
};
enum { DIC_LNG = 1, DIC_USER = 2, DIC_WAVE = 3, DIC_PROS = 5 };
enum { USERDIC_FILE = 1, USERDIC_MEMORY = 2 };
enum { INPUT_TEXT = 1, INPUT_PHONETIC = 2 };

#pragma pack(push, 1)
typedef struct Word { char *notation; char *phonetic; uint32_t kind; struct Word *next; } Word;
typedef struct { int voiceType; int sampleFreq; } WaveDictionaryParameter;
#pragma pack(pop)

typedef struct { char *notation, *phonetic; uint32_t kind; } Entry;
typedef struct { Entry *items; int count; } Entries;

#define RATE 22050

typedef struct {
    int pcmType, lng[6];
    double wave[9];
    char lngDic[1024], waveDic[1024], prosDic[1024];
    Entries memory;
    unsigned char *pcm;
    size_t length, position;
    int prepared;
    double phase;
} Instance;

/* min, max, default of the wave parameters 1..8 (speed, pitch, volume, intonation, tone,
   emphasis, make ratio, speed rate). */
static const double waveRange[9][3] = {
    { 0, 0, 0 }, { 0, 9, 5 }, { 1, 5, 3 }, { 0, 9, 7 }, { 0, 3, 3 }, { 0, 1, 0 }, { 0, 1, 0 }, { 0, 1, 0 }, { 0, 9, 5 },
};
static const int lngDefault[6] = { 0, 1, 1, 0, 1, 2 };
static const int lngMax[6] = { 0, 3, 2, 0xFF, 1, 2 };

static int fileExists(const char *path)
{
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (f) fclose(f);
    return f != NULL;
}

static char *copy(const char *s) { return s ? strcpy(malloc(strlen(s) + 1), s) : NULL; }

static int isLead(unsigned char b) { return (b >= 0x81 && b <= 0x9F) || (b >= 0xE0 && b <= 0xFC); }

int ATTS_create(Instance **instance)
{
    if (!instance) return ATTS_RESULT_ERR_PARAM;
    Instance *p = calloc(1, sizeof *p);
    p->pcmType = 1;
    memcpy(p->lng, lngDefault, sizeof p->lng);
    for (int i = 1; i < 9; i++) p->wave[i] = waveRange[i][2];
    *instance = p;
    return ATTS_RESULT_OK;
}

static void clear(Entries *e)
{
    for (int i = 0; i < e->count; i++) { free(e->items[i].notation); free(e->items[i].phonetic); }
    free(e->items);
    e->items = NULL;
    e->count = 0;
}

int ATTS_destroy(Instance *p)
{
    if (!p) return ATTS_RESULT_ERR_HANDLE;
    clear(&p->memory);
    free(p->pcm);
    free(p);
    return ATTS_RESULT_OK;
}

int ATTS_getPcmType(Instance *p, int *type)
{
    if (!p || !type) return ATTS_RESULT_ERR_PARAM;
    *type = p->pcmType;
    return ATTS_RESULT_OK;
}

int ATTS_setPcmType(Instance *p, int type)
{
    if (!p || type < 1 || type > 2) return ATTS_RESULT_ERR_PARAM;
    p->pcmType = type;
    return ATTS_RESULT_OK;
}

int ATTS_getLngParameter(Instance *p, int kind, int *value)
{
    if (!p || !value || kind < 1 || kind > 5) return ATTS_RESULT_ERR_PARAM;
    *value = p->lng[kind];
    return ATTS_RESULT_OK;
}

int ATTS_setLngParameter(Instance *p, int kind, int value)
{
    if (!p || kind < 1 || kind > 5 || value < 0 || value > lngMax[kind]) return ATTS_RESULT_ERR_PARAM;
    if (kind != 3 && kind != 4 && value < 1) return ATTS_RESULT_ERR_PARAM;
    p->lng[kind] = value;
    return ATTS_RESULT_OK;
}

int ATTS_resetLngParameter(Instance *p)
{
    if (!p) return ATTS_RESULT_ERR_HANDLE;
    memcpy(p->lng, lngDefault, sizeof p->lng);
    return ATTS_RESULT_OK;
}

int ATTS_getWaveParameter(Instance *p, int kind, double *min, double *max, double *def)
{
    if (!p || !min || !max || !def || kind < 1 || kind > 8) return ATTS_RESULT_ERR_PARAM;
    *min = waveRange[kind][0]; *max = waveRange[kind][1]; *def = waveRange[kind][2];
    return ATTS_RESULT_OK;
}

int ATTS_setWaveParameter(Instance *p, int kind, double value)
{
    if (!p || kind < 1 || kind > 8 || value < waveRange[kind][0] || value > waveRange[kind][1]) return ATTS_RESULT_ERR_PARAM;
    p->wave[kind] = value;
    return ATTS_RESULT_OK;
}

int ATTS_resetWaveParameter(Instance *p)
{
    if (!p) return ATTS_RESULT_ERR_HANDLE;
    for (int i = 1; i < 9; i++) p->wave[i] = waveRange[i][2];
    return ATTS_RESULT_OK;
}

static char *slot(Instance *p, int kind)
{
    return kind == DIC_LNG ? p->lngDic : kind == DIC_WAVE ? p->waveDic : kind == DIC_PROS ? p->prosDic : NULL;
}

int ATTS_loadDictionaryA(Instance *p, int kind, const char *path, int flag)
{
    (void)flag;
    if (!p || !path) return ATTS_RESULT_ERR_PARAM;
    if (!fileExists(path)) return ATTS_RESULT_ERR_FILE;
    char *s = slot(p, kind);
    if (s) snprintf(s, 1024, "%s", path);
    else if (kind != DIC_USER) return ATTS_RESULT_ERR_PARAM;
    return ATTS_RESULT_OK;
}

int ATTS_unloadDictionaryA(Instance *p, int kind, const char *path)
{
    if (!p || !path) return ATTS_RESULT_ERR_PARAM;
    char *s = slot(p, kind);
    if (s) { if (strcmp(s, path) != 0) return ATTS_RESULT_ERR_NOT_FOUND; s[0] = 0; }
    else if (kind != DIC_USER) return ATTS_RESULT_ERR_PARAM;
    return ATTS_RESULT_OK;
}

/* The voice type is taken from the dictionary file name, so each voice file gives its own. */
static int voiceType(const char *path)
{
    unsigned h = 0;
    const char *name = strrchr(path, '/');
    for (name = name ? name + 1 : path; *name; name++) h = h * 31 + (unsigned char)*name;
    return (int)(h % 8);
}

int ATTS_getDictionaryParamA(Instance *p, int kind, const char *path, WaveDictionaryParameter *parameter)
{
    if (!p || !path || !parameter || kind != DIC_WAVE) return ATTS_RESULT_ERR_PARAM;
    if (!fileExists(path)) return ATTS_RESULT_ERR_FILE;
    parameter->voiceType = voiceType(path);
    parameter->sampleFreq = RATE;
    return ATTS_RESULT_OK;
}

/* Hiragana and katakana as full-width katakana (Shift_JIS code), else 0. */
static int katakana(int code)
{
    if (code >= 0x829F && code <= 0x82DD) return code - 0x829F + 0x8340;
    if (code >= 0x82DE && code <= 0x82F1) return code - 0x82DE + 0x8380;
    if ((code >= 0x8340 && code <= 0x837E) || (code >= 0x8380 && code <= 0x8396) || code == 0x815B) return code;
    return 0;
}

/* The reading of a text: its kana as katakana; other characters have no reading here. */
int ATTS_getPhoneticStringA(Instance *p, const unsigned char *text, intptr_t length, char **phonetic, intptr_t *size, int *isEmoji)
{
    if (!p || !text || length < 0 || !phonetic || !size || !isEmoji) return ATTS_RESULT_ERR_PARAM;
    char *out = malloc(length + 1);
    intptr_t n = 0;
    for (intptr_t i = 0; i < length; i++)
    {
        if (isLead(text[i]) && i + 1 < length)
        {
            int k = katakana((text[i] << 8) | text[i + 1]);
            if (k) { out[n++] = (char)(k >> 8); out[n++] = (char)(k & 0xFF); }
            i++;
        }
    }
    out[n] = 0;
    *phonetic = out;
    *size = n;
    *isEmoji = 0;
    return ATTS_RESULT_OK;
}

static unsigned char toULaw(int sample)
{
    int sign = sample < 0 ? 0x80 : 0, exponent = 7, mask;
    if (sample < 0) sample = -sample;
    if (sample > 32635) sample = 32635;
    sample += 0x84;
    for (mask = 0x4000; (sample & mask) == 0 && exponent > 0; mask >>= 1) exponent--;
    return (unsigned char)~(sign | (exponent << 4) | ((sample >> (exponent + 3)) & 0x0F));
}

typedef struct { unsigned char *data; size_t length, capacity; } Buffer;

/* One character: a tone (voiced) or silence; speed 0..9 (larger is faster), pitch 1..5, volume 0..9. */
static void unit(Instance *p, Buffer *b, double speed, double pitch, double volume, int voiced)
{
    int samples = (int)(RATE * 0.12 * 10.0 / (5 + speed));
    double frequency = (100.0 + 20.0 * voiceType(p->waveDic)) * (1.0 + 0.1 * (pitch - 3));
    if (b->length + 2 * samples > b->capacity)
    {
        b->capacity = b->capacity * 2 + 4 * samples;
        b->data = realloc(b->data, b->capacity);
    }
    for (int i = 0; i < samples; i++)
    {
        int sample = voiced ? (int)(volume * 3000 * sin(p->phase)) : 0;
        p->phase += 2 * M_PI * frequency / RATE;
        if (p->pcmType == 2) b->data[b->length++] = toULaw(sample);
        else { b->data[b->length++] = sample & 0xFF; b->data[b->length++] = (sample >> 8) & 0xFF; }
    }
}

/* Text commands <速さN> <高さN> <男声N> <女声N> <音量N> (in Shift_JIS) change speed, pitch and volume. */
static const char *commands[] = { "\x91\xAC\x82\xB3", "\x8D\x82\x82\xB3", "\x92\x6A\x90\xBA", "\x8F\x97\x90\xBA", "\x89\xB9\x97\xCA" };

int ATTS_prepareA(Instance *p, int inputKind, const unsigned char *text, intptr_t length, int flag)
{
    (void)flag;
    if (!p || !text || length < 0 || (inputKind != INPUT_TEXT && inputKind != INPUT_PHONETIC)) return ATTS_RESULT_ERR_PARAM;
    if (!p->lngDic[0] || !p->waveDic[0] || !p->prosDic[0]) return ATTS_RESULT_ERR_NOT_READY;
    double speed = p->wave[1], pitch = p->wave[2], volume = p->wave[3];
    Buffer b = { 0 };
    for (intptr_t i = 0; i < length; i++)
    {
        unsigned char c = text[i];
        if (c == '<' && inputKind == INPUT_TEXT && p->lng[4] == 1)
        {
            const unsigned char *end = memchr(text + i, '>', length - i);
            if (end)
            {
                for (int k = 0; k < 5; k++)
                    if (end - (text + i) == 6 && memcmp(text + i + 1, commands[k], 4) == 0 && text[i + 5] >= '0' && text[i + 5] <= '9')
                    {
                        double v = text[i + 5] - '0';
                        if (k == 0) speed = v; else if (k == 4) volume = v; else pitch = v;
                    }
                i = end - text;
                continue;
            }
        }
        if (isLead(c) && i + 1 < length)
        {
            int code = (c << 8) | text[i + 1];
            i++;
            if (inputKind == INPUT_PHONETIC) { if (katakana(code)) unit(p, &b, speed, pitch, volume, 1); }
            else if (code == 0x8141 || code == 0x8142 || code == 0x8143 || code == 0x8144 || code == 0x8148 || code == 0x8149)
                unit(p, &b, speed, pitch, volume, 0);
            else if (code != 0x8140) unit(p, &b, speed, pitch, volume, 1);
        }
        else if (inputKind == INPUT_TEXT && c > ' ' && c != 0x7F) unit(p, &b, speed, pitch, volume, 1);
    }
    free(p->pcm);
    p->pcm = b.data;
    p->length = b.length;
    p->position = 0;
    p->prepared = 1;
    return ATTS_RESULT_OK;
}

int ATTS_generateA(Instance *p, unsigned char *buffer, intptr_t length, intptr_t *written, int flag)
{
    (void)flag;
    if (!p || !buffer || length <= 0 || !written) return ATTS_RESULT_ERR_PARAM;
    if (!p->prepared) return ATTS_RESULT_ERR_NOT_READY;
    size_t n = p->length - p->position;
    if (n > (size_t)length) n = (size_t)length;
    memcpy(buffer, p->pcm + p->position, n);
    p->position += n;
    *written = (intptr_t)n;
    return p->position < p->length ? ATTS_RESULT_CONTINUE : ATTS_RESULT_OK;
}

int ATTS_stop(Instance *p)
{
    if (!p) return ATTS_RESULT_ERR_HANDLE;
    p->prepared = 0;
    p->position = p->length;
    return ATTS_RESULT_OK;
}

void ATTS_free(void *buffer) { free(buffer); }

/* ---- user dictionaries ---- */

static int readFile(const char *path, Entries *e)
{
    char line[1024], notation[512], phonetic[512];
    unsigned kind;
    FILE *f = fopen(path, "r");
    if (!f) return ATTS_RESULT_ERR_FILE;
    while (fgets(line, sizeof line, f))
        if (sscanf(line, "%511[^\t]\t%511[^\t]\t%u", notation, phonetic, &kind) == 3)
        {
            e->items = realloc(e->items, (e->count + 1) * sizeof *e->items);
            e->items[e->count++] = (Entry){ copy(notation), copy(phonetic), kind };
        }
    fclose(f);
    return ATTS_RESULT_OK;
}

static int writeFile(const char *path, const Entries *e)
{
    FILE *f = fopen(path, "w");
    if (!f) return ATTS_RESULT_ERR_FILE;
    for (int i = 0; i < e->count; i++) fprintf(f, "%s\t%s\t%u\n", e->items[i].notation, e->items[i].phonetic, e->items[i].kind);
    fclose(f);
    return ATTS_RESULT_OK;
}

/* The entries of a dictionary: a copy read from the file, or the instance's memory list. */
static int openEntries(Instance *p, int kind, const char *path, Entries *file, Entries **e)
{
    if (!p) return ATTS_RESULT_ERR_HANDLE;
    if (kind == USERDIC_MEMORY) { *e = &p->memory; return ATTS_RESULT_OK; }
    if (kind != USERDIC_FILE || !path) return ATTS_RESULT_ERR_PARAM;
    *e = file;
    return readFile(path, file);
}

static int closeEntries(int kind, const char *path, Entries *file, int save)
{
    int result = kind == USERDIC_FILE && save ? writeFile(path, file) : ATTS_RESULT_OK;
    clear(file);
    return result;
}

int ATTS_createUserDictionaryA(Instance *p, const char *path)
{
    Entries empty = { 0 };
    if (!p) return ATTS_RESULT_ERR_HANDLE;
    if (!path) return ATTS_RESULT_ERR_PARAM;
    return writeFile(path, &empty);
}

int ATTS_registWordA(Instance *p, int kind, const char *path, const Word *word)
{
    Entries file = { 0 }, *e;
    if (!word || !word->notation || !*word->notation || !word->phonetic || !*word->phonetic || word->kind < 1 || word->kind > 16
        || strpbrk(word->notation, "\t\n") || strpbrk(word->phonetic, "\t\n")) return ATTS_RESULT_ERR_PARAM;
    int result = openEntries(p, kind, path, &file, &e);
    if (result != ATTS_RESULT_OK) return result;
    for (int i = 0; i < e->count; i++)
        if (strcmp(e->items[i].notation, word->notation) == 0 && e->items[i].kind == word->kind)
        {
            closeEntries(kind, path, &file, 0);
            return ATTS_RESULT_ERR_EXIST;
        }
    e->items = realloc(e->items, (e->count + 1) * sizeof *e->items);
    e->items[e->count++] = (Entry){ copy(word->notation), copy(word->phonetic), word->kind };
    return closeEntries(kind, path, &file, 1);
}

/* Erases the entries with the key's notation, and with its kind unless the kind is 0. */
int ATTS_eraseWordA(Instance *p, int kind, const char *path, const Word *key)
{
    Entries file = { 0 }, *e;
    if (!key || !key->notation) return ATTS_RESULT_ERR_PARAM;
    int result = openEntries(p, kind, path, &file, &e), n = 0;
    if (result != ATTS_RESULT_OK) return result;
    for (int i = 0; i < e->count; i++)
    {
        Entry x = e->items[i];
        if (strcmp(x.notation, key->notation) == 0 && (key->kind == 0 || key->kind == x.kind)) { free(x.notation); free(x.phonetic); }
        else e->items[n++] = x;
    }
    int found = n < e->count;
    e->count = n;
    result = closeEntries(kind, path, &file, found);
    return found ? result : ATTS_RESULT_ERR_NOT_FOUND;
}

/* Finds the entries whose notation starts with the query's (all when it is NULL) and whose kind is
   the query's (any when it is 0); the list is one block the caller releases with ATTS_free. */
int ATTS_findWordA(Instance *p, int kind, const char *path, const Word *query, Word **list, int *count)
{
    Entries file = { 0 }, *e;
    if (!query || !list || !count) return ATTS_RESULT_ERR_PARAM;
    int result = openEntries(p, kind, path, &file, &e);
    if (result != ATTS_RESULT_OK) return result;
    size_t size = 0, n = 0;
    int *hit = calloc(e->count + 1, sizeof *hit);
    for (int i = 0; i < e->count; i++)
    {
        Entry x = e->items[i];
        hit[i] = (!query->notation || strncmp(x.notation, query->notation, strlen(query->notation)) == 0)
                 && (query->kind == 0 || query->kind == x.kind);
        if (hit[i]) { n++; size += sizeof(Word) + strlen(x.notation) + strlen(x.phonetic) + 2; }
    }
    Word *words = n ? malloc(size) : NULL;
    char *strings = (char *)(words + n);
    for (int i = 0, j = 0; i < e->count; i++)
    {
        if (!hit[i]) continue;
        Word *w = &words[j++];
        w->notation = strcpy(strings, e->items[i].notation);
        strings += strlen(strings) + 1;
        w->phonetic = strcpy(strings, e->items[i].phonetic);
        strings += strlen(strings) + 1;
        w->kind = e->items[i].kind;
        w->next = (size_t)j < n ? &words[j] : NULL;
    }
    free(hit);
    closeEntries(kind, path, &file, 0);
    *list = words;
    *count = (int)n;
    return ATTS_RESULT_OK;
}
