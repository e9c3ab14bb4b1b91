/*
 * Stand-in for the iFly MSC SDK's cloud service (libMSCPlugin): only the functions that MSCDLL in
 * src/IFlySDK/IFlySDK.cs calls, answered in memory with no network. MSPLogin/MSPLogout; QISR
 * sessions collect the 16-bit audio written and, after the LAST chunk, give its length in seconds
 * as the recognised text; QTTS sessions synthesise 16 kHz 16-bit mono PCM from the text (a tone a
 * character, shaped by speed, volume and pitch) and hand it out in chunks with the still-have-data
 * and data-end flags; MSPSearch answers arithmetic such as "3+4" as service calc in the NLP JSON
 * form, anything else with rc 4. Unknown sessions and sessions before login get the SDK's errors.
 * The numbers are the SDK's, as in src/IFlySDK/IFlySDKEnums.cs.
 */
#include <ctype.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { MSP_SUCCESS = 0, MSP_ERROR_INVALID_PARA = 10106, MSP_ERROR_INVALID_HANDLE = 10108, MSP_ERROR_NOT_INIT = 10111 };
enum { ISR_AUDIO_SAMPLE_LAST = 4 };
enum { ISR_EP_IN_SPEECH = 1, ISR_EP_AFTER_SPEECH = 3 };
enum { ISR_REC_STATUS_SUCCESS = 0, ISR_REC_STATUS_INCOMPLETE = 2, ISR_REC_STATUS_SPEECH_COMPLETE = 5 };
enum { MSP_TTS_FLAG_STILL_HAVE_DATA = 1, MSP_TTS_FLAG_DATA_END = 2 };

#define TTS_CHUNK 16000 /* bytes handed out by one QTTSAudioGet: half a second */

typedef struct session {
    char id[32];
    unsigned char *audio; /* QISR: the audio written; QTTS: the PCM synthesised */
    size_t len, cap, pos; /* pos: the QTTS bytes already handed out */
    int rate, speed, volume, pitch;
    int last, given;      /* QISR: LAST chunk written, result handed out */
    char text[32];        /* QISR: the result */
    struct session *next;
} session;

static session *sessions;
static int logged_in, next_id;

/* An integer "key = value" from a comma-separated parameter string, or def. */
static int param_int(const char *params, const char *key, int def)
{
    const char *p = params;
    size_t n = strlen(key);
    while (p && (p = strstr(p, key)) != NULL) {
        int whole = p == params || p[-1] == ' ' || p[-1] == ',';
        p += n;
        while (*p == ' ')
            p++;
        if (whole && *p == '=')
            return atoi(p + 1);
    }
    return def;
}

static session *begin(const char *kind, const char *params, int *errorCode)
{
    session *s;
    if (!logged_in) {
        *errorCode = MSP_ERROR_NOT_INIT;
        return NULL;
    }
    s = calloc(1, sizeof *s);
    snprintf(s->id, sizeof s->id, "%s-%d", kind, ++next_id);
    s->rate = param_int(params, "sample_rate", 16000);
    s->speed = param_int(params, "speed", 50);
    s->volume = param_int(params, "volume", 50);
    s->pitch = param_int(params, "pitch", 50);
    s->next = sessions;
    sessions = s;
    *errorCode = MSP_SUCCESS;
    return s;
}

static session *find(const char *id)
{
    session *s;
    for (s = sessions; s && id; s = s->next)
        if (strcmp(s->id, id) == 0)
            return s;
    return NULL;
}

static int end(const char *id)
{
    session **p;
    for (p = &sessions; *p; p = &(*p)->next) {
        if (id && strcmp((*p)->id, id) == 0) {
            session *s = *p;
            *p = s->next;
            free(s->audio);
            free(s);
            return MSP_SUCCESS;
        }
    }
    return MSP_ERROR_INVALID_HANDLE;
}

static void append(session *s, const void *data, size_t len)
{
    if (s->len + len > s->cap) {
        s->cap = (s->len + len) * 2;
        s->audio = realloc(s->audio, s->cap);
    }
    memcpy(s->audio + s->len, data, len);
    s->len += len;
}

int MSPLogin(const char *usr, const char *pwd, const char *params)
{
    logged_in = 1;
    return MSP_SUCCESS;
}

int MSPLogout(void)
{
    if (!logged_in)
        return MSP_ERROR_NOT_INIT;
    while (sessions)
        end(sessions->id);
    logged_in = 0;
    return MSP_SUCCESS;
}

const char *QISRSessionBegin(const char *grammarList, const char *params, int *errorCode)
{
    session *s = begin("iat", params, errorCode);
    return s ? s->id : NULL;
}

int QISRAudioWrite(const char *sessionID, const void *waveData, unsigned int waveLen, int audioStatus, int *epStatus, int *recogStatus)
{
    session *s = find(sessionID);
    if (!s)
        return MSP_ERROR_INVALID_HANDLE;
    append(s, waveData, waveLen);
    if (audioStatus == ISR_AUDIO_SAMPLE_LAST)
        s->last = 1;
    *epStatus = s->last ? ISR_EP_AFTER_SPEECH : ISR_EP_IN_SPEECH;
    *recogStatus = s->last ? ISR_REC_STATUS_SUCCESS : ISR_REC_STATUS_INCOMPLETE;
    return MSP_SUCCESS;
}

const char *QISRGetResult(const char *sessionID, int *rsltStatus, int waitTime, int *errorCode)
{
    session *s = find(sessionID);
    if (!s) {
        *errorCode = MSP_ERROR_INVALID_HANDLE;
        return NULL;
    }
    *errorCode = MSP_SUCCESS;
    *rsltStatus = s->last ? ISR_REC_STATUS_SPEECH_COMPLETE : ISR_REC_STATUS_INCOMPLETE;
    if (!s->last || s->given)
        return NULL;
    s->given = 1;
    snprintf(s->text, sizeof s->text, "%.1f", s->len / 2.0 / (s->rate > 0 ? s->rate : 16000));
    return s->text;
}

int QISRSessionEnd(const char *sessionID, const char *hints)
{
    return end(sessionID);
}

const char *QTTSSessionBegin(const char *params, int *errorCode)
{
    session *s = begin("tts", params, errorCode);
    return s ? s->id : NULL;
}

/* One tone for a character: its pitch from the code point and the pitch setting, its length from
 * the speed, its loudness from the volume, rising and falling so characters stay apart. */
static void tone(session *s, unsigned int cp)
{
    int rate = s->rate > 0 ? s->rate : 16000;
    int n = (int)(rate * (0.1 + 0.2 * (100 - s->speed) / 100.0)), i;
    double freq = 220.0 * pow(2.0, (s->pitch - 50) / 50.0) * pow(2.0, (cp % 12) / 12.0);
    double amp = 16000.0 * (s->volume < 0 ? 0 : s->volume > 100 ? 100 : s->volume) / 100.0;
    for (i = 0; i < n; i++) {
        short v = (short)(amp * sin(M_PI * i / n) * sin(2 * M_PI * freq * i / rate));
        unsigned char b[2] = { (unsigned char)(v & 0xff), (unsigned char)((v >> 8) & 0xff) };
        append(s, b, 2);
    }
}

int QTTSTextPut(const char *sessionID, const char *textString, unsigned int textLen, const char *params)
{
    session *s = find(sessionID);
    unsigned int i = 0;
    if (!s)
        return MSP_ERROR_INVALID_HANDLE;
    if (!textString || textLen == 0)
        return MSP_ERROR_INVALID_PARA;
    while (i < textLen) {
        unsigned int cp = (unsigned char)textString[i++];
        if (cp >= 0xC0) {
            int more = cp >= 0xF0 ? 3 : cp >= 0xE0 ? 2 : 1;
            for (cp &= 0x3F >> more; more-- > 0 && i < textLen; i++)
                cp = (cp << 6) | (textString[i] & 0x3F);
        }
        tone(s, cp);
    }
    return MSP_SUCCESS;
}

const void *QTTSAudioGet(const char *sessionID, unsigned int *audioLen, int *synthStatus, int *errorCode)
{
    session *s = find(sessionID);
    size_t n;
    *audioLen = 0;
    if (!s) {
        *errorCode = MSP_ERROR_INVALID_HANDLE;
        return NULL;
    }
    n = s->len - s->pos < TTS_CHUNK ? s->len - s->pos : TTS_CHUNK;
    s->pos += n;
    *audioLen = (unsigned int)n;
    *synthStatus = s->pos < s->len ? MSP_TTS_FLAG_STILL_HAVE_DATA : MSP_TTS_FLAG_DATA_END;
    *errorCode = MSP_SUCCESS;
    return n ? s->audio + s->pos - n : NULL;
}

int QTTSSessionEnd(const char *sessionID, const char *hints)
{
    return end(sessionID);
}

/* Arithmetic: + - * / and brackets over decimal numbers. */
typedef struct { const char *p; int ok, ops; } calc;

static double sum(calc *c);

static void skip(calc *c)
{
    while (*c->p == ' ')
        c->p++;
}

static double factor(calc *c)
{
    char *end;
    double v;
    skip(c);
    if (*c->p == '-') {
        c->p++;
        return -factor(c);
    }
    if (*c->p == '(') {
        c->p++;
        v = sum(c);
        skip(c);
        if (*c->p == ')')
            c->p++;
        else
            c->ok = 0;
        return v;
    }
    if (!isdigit((unsigned char)*c->p) && *c->p != '.') {
        c->ok = 0;
        return 0;
    }
    v = strtod(c->p, &end);
    c->p = end;
    return v;
}

static double product(calc *c)
{
    double v = factor(c), r;
    for (skip(c); *c->p == '*' || *c->p == '/'; skip(c)) {
        char op = *c->p++;
        c->ops++;
        r = factor(c);
        if (op == '/' && r == 0)
            c->ok = 0;
        v = op == '*' ? v * r : r != 0 ? v / r : 0;
    }
    return v;
}

static double sum(calc *c)
{
    double v = product(c);
    for (skip(c); *c->p == '+' || *c->p == '-'; skip(c)) {
        char op = *c->p++;
        c->ops++;
        v = op == '+' ? v + product(c) : v - product(c);
    }
    return v;
}

const char *MSPSearch(const char *params, const char *textData, unsigned int *dataLen, int *errorCode)
{
    static char answer[128];
    char *q;
    size_t n;
    calc c;
    double v;
    if (!logged_in) {
        *errorCode = MSP_ERROR_NOT_INIT;
        return NULL;
    }
    if (!textData || !dataLen) {
        *errorCode = MSP_ERROR_INVALID_PARA;
        return NULL;
    }
    q = strndup(textData, *dataLen);
    for (n = strlen(q); n > 0 && strchr(" =?", q[n - 1]); n--)
        q[n - 1] = '\0';
    c.p = q;
    c.ok = 1;
    c.ops = 0;
    v = sum(&c);
    skip(&c);
    if (c.ok && c.ops > 0 && *c.p == '\0')
        snprintf(answer, sizeof answer, "{\"rc\":0,\"operation\":\"ANSWER\",\"service\":\"calc\",\"answer\":{\"type\":\"T\",\"text\":\"%.10g\"}}", v);
    else
        snprintf(answer, sizeof answer, "{\"rc\":4}");
    free(q);
    *dataLen = (unsigned int)strlen(answer);
    *errorCode = MSP_SUCCESS;
    return answer;
}
