/*
 * Stand-in for the card-encoder SDK's PubFuns library: INI reading, UTC time conversion, hex
 * conversion, a simple XOR and the operator-password string codec (PF_AsciiConvert) that the
 * client's PubFunsDllService and the server's PubFuns share. The codec is this stand-in's own
 * reversible transformation: decode(encode(x)) == x.
 */
#define _GNU_SOURCE
#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "locksdk.h"

static char ini_path[4096];

EXPORT short PF_SetIniPath_Ex(const char *iniFile)
{
    if (!iniFile || !*iniFile) return 0;
    FILE *f = fopen(iniFile, "a");
    if (!f) return 0;
    fclose(f);
    snprintf(ini_path, sizeof(ini_path), "%s", iniFile);
    return 1;
}

static char *trim(char *s)
{
    while (isspace((unsigned char)*s)) s++;
    char *e = s + strlen(s);
    while (e > s && isspace((unsigned char)e[-1])) *--e = 0;
    return s;
}

EXPORT void PF_ReadIniString_Ex(const char *appName, const char *keyName, char *keyValue, unsigned int len)
{
    if (!keyValue || !len) return;
    keyValue[0] = 0;
    FILE *f = ini_path[0] ? fopen(ini_path, "r") : NULL;
    if (!f) return;
    char line[4096];
    int in_section = 0;
    while (fgets(line, sizeof(line), f)) {
        char *t = trim(line);
        if (*t == '[') {
            char *end = strchr(t, ']');
            if (end) *end = 0;
            in_section = appName && strcasecmp(trim(t + 1), appName) == 0;
            continue;
        }
        char *eq = strchr(t, '=');
        if (!in_section || !eq) continue;
        *eq = 0;
        if (keyName && strcasecmp(trim(t), keyName) == 0) {
            snprintf(keyValue, len, "%s", trim(eq + 1));
            break;
        }
    }
    fclose(f);
}

EXPORT void PF_utc_Second2tm(PF_TM *t, unsigned int sec)
{
    time_t v = (time_t)sec;
    struct tm r;
    gmtime_r(&v, &r);
    t->tm_sec = r.tm_sec; t->tm_min = r.tm_min; t->tm_hour = r.tm_hour; t->tm_mday = r.tm_mday;
    t->tm_mon = r.tm_mon; t->tm_year = r.tm_year; t->tm_wday = r.tm_wday; t->tm_yday = r.tm_yday; t->tm_isdst = 0;
}

EXPORT void PF_Time_tm2String(char *buf, PF_TM t)
{
    if (buf)
        snprintf(buf, 30, "%04d-%02d-%02d %02d:%02d:%02d", t.tm_year + 1900, t.tm_mon + 1, t.tm_mday,
                 t.tm_hour, t.tm_min, t.tm_sec);
}

EXPORT void PF_utc_Second2String(char *buf, unsigned int sec)
{
    PF_TM t;
    PF_utc_Second2tm(&t, sec);
    PF_Time_tm2String(buf, t);
}

EXPORT char *PF_utc_Second2String_ret(char *buf, unsigned int sec)
{
    PF_utc_Second2String(buf, sec);
    return buf;
}

EXPORT unsigned int PF_utc_string2Second(const char *text)
{
    struct tm r;
    memset(&r, 0, sizeof(r));
    if (!text || sscanf(text, "%d-%d-%d %d:%d:%d", &r.tm_year, &r.tm_mon, &r.tm_mday, &r.tm_hour, &r.tm_min, &r.tm_sec) < 3)
        return 0;
    r.tm_year -= 1900;
    r.tm_mon -= 1;
    return (unsigned int)timegm(&r);
}

EXPORT unsigned int PF_utc_GetUtcTime(void)
{
    return (unsigned int)time(NULL);
}

/* bytes -> upper-case hex text */
EXPORT char *Hex2Char_ret(const unsigned char *hex, char *str, long hexLen)
{
    if (!str) return str;
    str[0] = 0;
    for (long i = 0; hex && i < hexLen; i++) sprintf(str + 2 * i, "%02X", hex[i]);
    return str;
}

/* hex text -> bytes */
EXPORT void Str2Hex(const char *str, unsigned char *hex, short strLen)
{
    for (int i = 0; str && hex && i + 1 < strLen; i += 2) {
        unsigned v = 0;
        sscanf(str + i, "%2x", &v);
        hex[i / 2] = (unsigned char)v;
    }
}

EXPORT void PF_SimpleXOR(unsigned char *dat, unsigned int len, unsigned char seed)
{
    for (unsigned int i = 0; dat && i < len; i++) dat[i] ^= (unsigned char)(seed + i);
}

/*
 * Password codec. Encode (mode 1): each byte is XORed with a position-dependent value and
 * chained to the previous output byte, then written as hex. Decode (mode 2) undoes both steps.
 * The result must fit the caller's 100-character buffer, so at most 49 input bytes are encoded.
 */
#define CODEC_MAX 100

static unsigned char codec_key(size_t i)
{
    return (unsigned char)(0xA7 ^ (i * 29 + 11));
}

EXPORT int PF_AsciiConvert(int mode, char *dst, const char *src)
{
    if (!dst || !src) return ERR_PARAM;
    dst[0] = 0;
    size_t n = strlen(src);
    unsigned char prev = 0x5A;
    if (mode == 1) {
        if (2 * n >= CODEC_MAX) return ERR_PARAM;
        for (size_t i = 0; i < n; i++) {
            unsigned char c = (unsigned char)((((unsigned char)src[i]) ^ codec_key(i)) + prev);
            sprintf(dst + 2 * i, "%02X", c);
            prev = c;
        }
        return OPERATION_SUCCESS;
    }
    if (mode == 2) {
        if (n % 2 || n / 2 >= CODEC_MAX) return ERR_PARAM;
        for (size_t i = 0; i < n / 2; i++) {
            unsigned v;
            if (!isxdigit((unsigned char)src[2 * i]) || !isxdigit((unsigned char)src[2 * i + 1]) ||
                sscanf(src + 2 * i, "%2x", &v) != 1) {
                dst[0] = 0;
                return ERR_PARAM;
            }
            dst[i] = (char)((unsigned char)(v - prev) ^ codec_key(i));
            prev = (unsigned char)v;
        }
        dst[n / 2] = 0;
        return OPERATION_SUCCESS;
    }
    return ERR_PARAM;
}
