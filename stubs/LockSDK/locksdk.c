/*
 * Stand-in for the card-encoder SDK (LockSDK.dll) and the USB encoder device: the LS_/LSN_/TP_
 * functions that LockSDK.Service calls, acting on one simulated encoder with one card slot
 * (state.c). Registration and licence checks always report "not registered"; no registration or
 * setting code is ever accepted.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include "state.h"

#define S(x) ((x) ? (x) : "")

/* output StringBuilders get at most 16 characters (their default Capacity) */
static void out16(char *dst, const char *src)
{
    if (dst) snprintf(dst, 17, "%s", S(src));
}

static int valid_datetime(const char *t)
{
    int y, mo, d, h, mi, se;
    char extra;
    if (!t || sscanf(t, "%4d-%2d-%2d %2d:%2d:%2d%c", &y, &mo, &d, &h, &mi, &se, &extra) != 6) return 0;
    return y >= 2000 && y <= 2080 && mo >= 1 && mo <= 12 && d >= 1 && d <= 31 && h < 24 && mi < 60 && se < 60;
}

static int valid_time(const char *t)
{
    int h, mi, se;
    if (!t || !*t) return 1;
    return sscanf(t, "%2d:%2d:%2d", &h, &mi, &se) == 3 && h < 24 && mi < 60 && se < 60;
}

static int valid_period(const char *s, const char *e)
{
    return valid_datetime(s) && valid_datetime(e) && strcmp(s, e) <= 0;
}

static int begin(STATE *s)
{
    return state_begin(s) ? ERR_IO : OPERATION_SUCCESS;
}

/* Load state; the reader must have been connected (a port opened). */
static int begin_reader(STATE *s)
{
    if (state_begin(s)) return ERR_IO;
    if (!s->port) { state_end(s, 0); return ERR_PORT_NOT_OPEN; }
    return OPERATION_SUCCESS;
}

/* Load state; a connected reader and a card in the slot are needed. */
static int begin_card(STATE *s)
{
    int rc = begin_reader(s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!s->card_present) { state_end(s, 0); return ERR_NO_CARD; }
    return OPERATION_SUCCESS;
}

static int fail(STATE *s, int rc)
{
    state_end(s, 0);
    return rc;
}

/* Start writing a card of the given type: the old contents are erased first. */
static void new_card(STATE *s, int type)
{
    state_blank_card(s);
    s->card_type = type;
}

static int finish(STATE *s, char *cardSnr)
{
    s->refresh_cnt++;
    out16(cardSnr, s->card_sn);
    state_end(s, 1);
    return OPERATION_SUCCESS;
}

static void set_times(STATE *s, const char *a, const char *b, const char *c, const char *d, const char *e, const char *f)
{
    COPY(s->st1, a); COPY(s->et1, b); COPY(s->st2, c); COPY(s->et2, d); COPY(s->st3, e); COPY(s->et3, f);
}

static void fill_reader(STATE *s, READER_INFO *ri)
{
    if (!ri) return;
    memset(ri, 0, sizeof(*ri));
    for (int i = 0; i < 8; i++) {
        unsigned v = 0;
        sscanf(s->reader_sn + 2 * i, "%2x", &v);
        ri->readerSn[i] = (unsigned char)v;
    }
    COPY(ri->appFwVersion, s->fw_version);
}

/* Scramble/unscramble a code buffer with the reader serial: reversible, no secret in it. */
static void scramble(STATE *s, unsigned char *buf, size_t len)
{
    size_t k = strlen(s->reader_sn);
    for (size_t i = 0; i < len; i++) buf[i] ^= (unsigned char)(s->reader_sn[i % (k ? k : 1)] + i);
}

/* ---- port and reader ---- */

EXPORT int LS_SelectDoorLockType(int lockType)
{
    STATE s;
    if (begin(&s) != OPERATION_SUCCESS) return ERR_IO;
    if (lockType != 5 && lockType != 6) return fail(&s, ERR_NOT_SUPPORTED);
    s.lock_type = lockType;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LS_OpenPort(int port)
{
    STATE s;
    if (begin(&s) != OPERATION_SUCCESS) return ERR_IO;
    if (port <= 0) return fail(&s, ERR_PARAM);
    if (!s.lock_type) return fail(&s, ERR_PORT_NOT_OPEN);
    s.port = port;
    s.port_open = 1;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_OpenPort(int port, READER_INFO *readerInfo)
{
    int rc = LS_OpenPort(port);
    if (rc != OPERATION_SUCCESS) return rc;
    STATE s;
    if (begin(&s) != OPERATION_SUCCESS) return ERR_IO;
    fill_reader(&s, readerInfo);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_OpenPortV2(int version, int port, READER_INFO *readerInfo)
{
    (void)version;
    return LSN_OpenPort(port, readerInfo);
}

EXPORT int LS_ClosePort(int port)
{
    STATE s;
    if (begin(&s) != OPERATION_SUCCESS) return ERR_IO;
    if (!s.port || s.port != port) return fail(&s, ERR_PORT_NOT_OPEN);
    s.port_open = 0;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_GetReaderInfo(uint32_t psw, READER_INFO *readerInfo)
{
    (void)psw;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    fill_reader(&s, readerInfo);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int TPN_Configuration(int lockType, READER_INFO *readerInfo, int flags)
{
    (void)lockType; (void)flags;
    return LSN_GetReaderInfo(0, readerInfo);
}

EXPORT int LS_GetReaderSn(char *readerSn)
{
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    out16(readerSn, s.reader_sn);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_GetFactoryInfo(uint32_t psw, unsigned char factoryIndex, unsigned char flags, READER_FACTORY_INFO_GROUP *info)
{
    (void)psw; (void)factoryIndex; (void)flags;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    memset(info, 0, sizeof(*info));
    info->factoryCnt = 1;
    info->curFactoryIndex = (unsigned char)s.factory_index;
    COPY(info->factoryName, "SIM");
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_SelectFactoryInfo(uint32_t psw, unsigned char factoryIndex, const char *factoryName, unsigned char flags)
{
    /* Both C# overloads bind here; only the first two arguments are read. */
    (void)psw; (void)factoryName; (void)flags;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (factoryIndex != 0 && factoryIndex != 240 && factoryIndex != 255) return fail(&s, ERR_PARAM);
    s.factory_index = factoryIndex == 0 ? 0 : s.factory_index;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_GetProjectCode(uint32_t psw, unsigned short *projectCode)
{
    (void)psw;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    *projectCode = (unsigned short)s.project_code;
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_SetProjectCode(uint32_t psw, unsigned short projectCode)
{
    (void)psw;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    s.project_code = projectCode;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT void LS_BeepOk(void)
{
    STATE s;
    if (begin(&s) != OPERATION_SUCCESS) return;
    s.beep_ok++;
    COPY(s.last_beep, "ok");
    state_end(&s, 1);
}

EXPORT void LS_BeepFailure(void)
{
    STATE s;
    if (begin(&s) != OPERATION_SUCCESS) return;
    s.beep_fail++;
    COPY(s.last_beep, "failure");
    state_end(&s, 1);
}

/* ---- registration / licence: always "not registered" ---- */

EXPORT int LSN_CheckRegister(uint32_t psw, READER_REGISTER_INFO *info, int optFlags)
{
    (void)psw; (void)optFlags;
    if (info) info->remainingDays = 0;
    return ERR_AUTH_EXPIRED_LOCAL;
}

EXPORT int LS_ChkRegisterInfo(int *allowedDays)
{
    if (allowedDays) *allowedDays = 0;
    return ERR_AUTH_EXPIRED_LOCAL;
}

EXPORT int LS_SaveRegisterCode(const char *regCode)
{
    (void)regCode;
    return ERR_VERIFY;
}

EXPORT int LSN_SetSettingCode(uint32_t psw, const unsigned char *settingCode)
{
    (void)psw; (void)settingCode;
    return ERR_VERIFY;
}

EXPORT int LSN_SaveSettingCode(uint32_t psw, unsigned char oprateType, SETTING_CODE_T *code)
{
    (void)psw; (void)oprateType; (void)code;
    return ERR_VERIFY;
}

EXPORT int LSN_EncoderGetAllowedCntSettingCode(uint32_t psw, const char *operatorPsw, ENCRYPT_CNT_SETTING_CODE *plain, SETTING_CODE_T *out)
{
    (void)psw; (void)operatorPsw; (void)plain; (void)out;
    return ERR_NOT_SUPPORTED;
}

EXPORT int LS_VerifyOperate(int mode, char *randomCode, char *verifyCode, const char *funPsw)
{
    (void)verifyCode; (void)funPsw;
    STATE s;
    if (begin(&s) != OPERATION_SUCCESS) return ERR_IO;
    if (mode == 1) {
        s.verify_code = 10000000 + (int)(((unsigned)time(NULL) * 2654435761u) % 90000000u);
        if (randomCode) snprintf(randomCode, 17, "%d", s.verify_code);
        state_end(&s, 1);
        return OPERATION_SUCCESS;
    }
    return fail(&s, ERR_VERIFY);
}

EXPORT int LSN_GetEnabledModules(uint32_t psw, int *enabledModules, int iRFU1, const char *cRFU1)
{
    (void)psw; (void)iRFU1; (void)cRFU1;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    *enabledModules = 0; /* no module is enabled on an unregistered reader */
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LS_GetEnabledModules(int *enabledModules, int iRFU1, const char *cRFU1)
{
    return LSN_GetEnabledModules(0, enabledModules, iRFU1, cRFU1);
}

EXPORT int LS_GenMachineCode(char *machineCode, int oprType)
{
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (machineCode) snprintf(machineCode, 200, "%s%02d", s.reader_sn, oprType & 0xff);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

static int request_code(const void *req, size_t len, unsigned char *out)
{
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!out) return fail(&s, ERR_PARAM);
    memset(out, 0, REQUEST_CODE_LEN);
    memcpy(out, s.reader_sn, 16);
    memcpy(out + 16, req, len < REQUEST_CODE_LEN - 16 ? len : REQUEST_CODE_LEN - 16);
    scramble(&s, out, REQUEST_CODE_LEN);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_GetRequestCode(uint32_t psw, GET_REQUEST *reqInfo, unsigned char *requestCode)
{
    (void)psw;
    return request_code(reqInfo, sizeof(*reqInfo), requestCode);
}

EXPORT int LSN_GetShipSettingRequestCode(uint32_t psw, GET_SHIP_REQUEST *reqInfo, unsigned char *requestCode)
{
    (void)psw;
    return request_code(reqInfo, sizeof(*reqInfo), requestCode);
}

EXPORT int LSN_GetFactoryCardRequestCode(uint32_t psw, GET_FACTORY_CARD_REQUEST *reqInfo, unsigned char *requestCode)
{
    (void)psw;
    return request_code(reqInfo, sizeof(*reqInfo), requestCode);
}

EXPORT int LSN_EncoderAnalysisRequestCode(uint32_t psw, int operateType, REQUEST_CODE_T *encrypted, REQUEST_CODE_T *plain)
{
    (void)psw; (void)operateType;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    memcpy(plain->buf, encrypted->buf, REQUEST_CODE_LEN);
    scramble(&s, plain->buf, REQUEST_CODE_LEN);
    state_end(&s, 0);
    return memcmp(plain->buf, s.reader_sn, 16) == 0 ? OPERATION_SUCCESS : ERR_VERIFY;
}

/* ---- encoder (encryption machine) ---- */

EXPORT int LSN_EncoderGetInfo(uint32_t psw, ENCODER_INFO *info)
{
    (void)psw;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    info->allowedCnt = (uint32_t)s.allowed_cnt;
    info->curCnt = (uint32_t)s.cur_cnt;
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_EncoderModifyPsw(uint32_t psw, const char *oldPsw, const char *newPsw)
{
    (void)psw;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (strcmp(S(oldPsw), s.operator_psw) != 0) return fail(&s, ERR_VERIFY);
    if (!newPsw || !*newPsw || strlen(newPsw) >= sizeof(s.operator_psw)) return fail(&s, ERR_PARAM);
    COPY(s.operator_psw, newPsw);
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_EncoderSetCurAllowedCnt(uint32_t psw, const char *oldPsw, uint32_t curAllowedCnt)
{
    (void)psw;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (strcmp(S(oldPsw), s.operator_psw) != 0) return fail(&s, ERR_VERIFY);
    if (curAllowedCnt > (uint32_t)s.allowed_cnt) return fail(&s, ERR_PARAM);
    s.cur_cnt = (int)curAllowedCnt;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

/* ---- client (authorization) data ---- */

EXPORT int LSN_GetClientInfo(uint32_t psw, CLIENT_INFO *info)
{
    (void)psw;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    memset(info, 0, sizeof(*info));
    COPY(info->ClientCode, s.client_code);
    COPY(info->CardNo, s.client_card_no);
    info->M1Sector = (unsigned char)s.m1_sector;
    info->RegisterMode = (unsigned char)s.register_mode;
    info->EncryptMode = (unsigned char)s.encrypt_mode;
    info->EnableULA = (unsigned char)s.enable_ula;
    info->EnableM1 = (unsigned char)s.enable_m1;
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

/* Reading an authorization card hands its client data to the encoder. */
EXPORT int LSN_ReadSystemPasEx(const char *funPsw, CLIENT_INFO *info, int readFlags)
{
    (void)funPsw; (void)readFlags;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (s.card_type != CT_CLIENT || !s.card_client_no[0]) return fail(&s, ERR_CARD_TYPE);
    COPY(s.client_code, s.card_client_no);
    COPY(s.client_card_no, s.card_sn);
    s.m1_sector = s.mf1_sector;
    s.register_mode = 1;
    s.encrypt_mode = (s.card_encrypt & 1) ? 1 : 0;
    memset(info, 0, sizeof(*info));
    COPY(info->ClientCode, s.client_code);
    COPY(info->CardNo, s.card_sn);
    info->M1Sector = (unsigned char)s.m1_sector;
    info->RegisterMode = (unsigned char)s.register_mode;
    info->EncryptMode = (unsigned char)s.encrypt_mode;
    info->EnableULA = (unsigned char)s.enable_ula;
    info->EnableM1 = (unsigned char)s.enable_m1;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_ReadSystemPas(const char *funPsw, char *clientPas, char *cardSnr, int flags)
{
    (void)funPsw; (void)flags;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (s.card_type != CT_CLIENT || !s.card_client_no[0]) return fail(&s, ERR_CARD_TYPE);
    out16(clientPas, s.card_client_no);
    out16(cardSnr, s.card_sn);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LS_ReadSystemPas(const char *funPsw, char *password, char *cardSnr)
{
    (void)funPsw;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (s.card_type != CT_CLIENT || !s.card_author_key[0]) return fail(&s, ERR_CARD_TYPE);
    out16(password, s.card_author_key);
    out16(cardSnr, s.card_sn);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LS_GetClientFromCard(const char *funPsw, char *password, int iflags)
{
    (void)iflags;
    return LS_ReadSystemPas(funPsw, password, NULL);
}

EXPORT int LS_SystemInitialization(const char *funPsw, const char *password)
{
    (void)funPsw;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!password || strlen(password) != 16) return fail(&s, ERR_PARAM);
    COPY(s.author_key, password);
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LS_GenClientCode(const char *funPsw, char *password, int iflags)
{
    (void)funPsw; (void)iflags;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    unsigned char b[8];
    for (int i = 0; i < 8; i++) b[i] = (unsigned char)(s.card_sn[i % 8] * 31 + s.reader_sn[i] * 7 + i);
    char code[17];
    for (int i = 0; i < 8; i++) snprintf(code + 2 * i, 3, "%02X", b[i]);
    out16(password, code);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

/* A registration code (cloud/offline) can't be verified here, so only plain client data is written. */
EXPORT int LSN_MakeClientCard(uint32_t psw, CLIENT_INFO *info, const unsigned char *registerCode, int operateType, int iRfu2, const char *cRfuf1)
{
    (void)psw; (void)operateType; (void)iRfu2; (void)cRfuf1;
    if (registerCode) return ERR_VERIFY;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!info || !info->ClientCode[0]) return fail(&s, ERR_PARAM);
    new_card(&s, CT_CLIENT);
    COPY(s.card_client_no, info->ClientCode);
    s.mf1_sector = info->M1Sector;
    return finish(&s, NULL);
}

EXPORT int LS_MakeClientCard(const char *funPsw, const char *clientPsw, int m1ClientCardSector, int m1LockNewSector, char *cardSnr)
{
    (void)funPsw; (void)m1ClientCardSector;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!clientPsw || strlen(clientPsw) != 16) return fail(&s, ERR_PARAM);
    new_card(&s, CT_CLIENT);
    COPY(s.card_author_key, clientPsw);
    s.mf1_sector = m1LockNewSector;
    return finish(&s, cardSnr);
}

/* ---- reading the card ---- */

static int card_sn(char *cardSnr)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    out16(cardSnr, s.card_sn);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LS_ReadRom(char *cardSnr) { return card_sn(cardSnr); }
EXPORT int LSN_GetCardSn(char *cardSnr) { return card_sn(cardSnr); }
EXPORT int TP_GetCardSnr(char *cardSnr) { return card_sn(cardSnr); }

EXPORT int LS_ReadRomEx1(CARD_BASE_INFO *info)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    info->cardSeries = 0; /* Mifare 1 */
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

/* Both C# overloads bind here; dat (an int or a buffer) is not read. */
EXPORT int LS_GetCardInformation(CARD_INFO *ci, int datFromFile, int infoPsw, void *dat)
{
    (void)datFromFile; (void)infoPsw; (void)dat;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    memset(ci, 0, sizeof(*ci));
    ci->CardType = s.card_type;
    COPY(ci->CardNo, s.card_sn);
    ci->iRefreshCnt = s.refresh_cnt;
    COPY(ci->BuildingList, s.building_list);
    COPY(ci->FloorList, s.floor_list);
    COPY(ci->FloorListExtended, s.floor_list_ext);
    COPY(ci->RoomList, s.room_list);
    COPY(ci->cAreaList, s.area_list);
    COPY(ci->SDateTime, s.sdate);
    COPY(ci->EDateTime, s.edate);
    COPY(ci->StartTime1, s.st1); COPY(ci->EndTime1, s.et1);
    COPY(ci->StartTime2, s.st2); COPY(ci->EndTime2, s.et2);
    COPY(ci->StartTime3, s.st3); COPY(ci->EndTime3, s.et3);
    ci->iCardFlags = s.card_flags;
    ci->ReplaceNo = s.replace_no;
    COPY(ci->UserName, s.user_name);
    ci->iCardEncryptMode = (uint32_t)s.card_encrypt;
    ci->iForbidCardType = s.forbid_card_type;
    COPY(ci->cForbidDateTime, s.forbid_datetime);
    COPY(ci->ClientCardClientNo, s.card_client_no);
    COPY(ci->LostCardNo, s.lost_card_no);
    COPY(ci->cSummerTimeStart, s.summer_start);
    COPY(ci->cSummerTimeEnd, s.summer_end);
    ci->MF1NewSecotr = s.mf1_sector;
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

EXPORT int LS_ReadDataCard(LOCK_INFO *li, int datFromFile, int infoPsw, char *dat, int iWantLen)
{
    (void)datFromFile; (void)infoPsw; (void)dat; (void)iWantLen;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (s.card_type != CT_DATA) return fail(&s, ERR_CARD_TYPE);
    /* no lock has written its data onto the simulated card */
    memset(li, 0, sizeof(*li));
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

/* Records are kept as "building,lockNo,kind,time,cardSn;" entries; each call takes the first. */
EXPORT int LS_ReadOneOpenDoorRecord(int *building, char *room, int *kind, char *openTime, char *cardSnr)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (s.card_type != CT_DATA) return fail(&s, ERR_CARD_TYPE);
    if (!s.records[0]) return fail(&s, ERR_NO_RECORD);
    char *end = strchr(s.records, ';');
    char rec[256], lockNo[32] = "", when[32] = "", sn[32] = "";
    snprintf(rec, sizeof(rec), "%.*s", end ? (int)(end - s.records) : (int)strlen(s.records), s.records);
    if (sscanf(rec, "%d,%31[^,],%d,%31[^,],%31s", building, lockNo, kind, when, sn) != 5) return fail(&s, ERR_IO);
    out16(room, lockNo);
    if (openTime) snprintf(openTime, 20, "%s", when);
    out16(cardSnr, sn);
    memmove(s.records, end ? end + 1 : s.records + strlen(s.records), strlen(end ? end + 1 : "") + 1);
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

/* ---- card encryption ---- */

EXPORT int LSN_CardInit(uint32_t psw, int iFlags, CARD_SECTOR_DAT *initDat, CARD_SECTOR_DAT *initResult)
{
    (void)psw; (void)iFlags;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    s.card_encrypt |= 1;
    s.mf1_sector = initDat->sectorNo;
    initResult->sectorNo = s.mf1_sector;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_CardRecovary(uint32_t psw, int iFlags, CARD_SECTOR_DAT *dat, CARD_SECTOR_DAT *result)
{
    (void)psw; (void)iFlags; (void)dat;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    s.card_encrypt &= ~1;
    result->sectorNo = s.mf1_sector;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LSN_CardEncryptCheck(uint32_t psw, int sectorNo, int chkFlags, char *outFactoryName, int *outEncryptType, int *iFlags)
{
    (void)psw; (void)sectorNo; (void)chkFlags;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    out16(outFactoryName, "SIM");
    *outEncryptType = (s.card_encrypt & 1) ? 2 : 0;
    *iFlags = s.card_encrypt;
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

/* ---- writing cards ---- */

EXPORT int LS_MakeGuestCard_EX1(char *cardSnr, const char *roomList, const char *areaList, const char *floorList,
                                const char *sDateTime, const char *eDateTime, int iFlags)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!roomList || !*roomList || !valid_period(sDateTime, eDateTime)) return fail(&s, ERR_PARAM);
    if (s.card_type == CT_CLIENT && s.card_client_no[0]) return fail(&s, ERR_CARD_TYPE);
    new_card(&s, CT_GUEST);
    COPY(s.room_list, roomList);
    COPY(s.area_list, areaList);
    COPY(s.floor_list, floorList);
    COPY(s.sdate, sDateTime);
    COPY(s.edate, eDateTime);
    s.card_flags = iFlags;
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeGuestCard(char *cardSnr, const char *roomList, const char *areaList, const char *sDateTime,
                            const char *eDateTime, int iFlags)
{
    return LS_MakeGuestCard_EX1(cardSnr, roomList, areaList, "", sDateTime, eDateTime, iFlags);
}

/* Erase the card: it reads back as a blank guest card. */
EXPORT int LS_CancelCard(char *cardSnr)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    state_blank_card(&s);
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeBackupCard(char *cardSnr, const char *roomNo, const char *sDateTime, const char *eDateTime, int iFlags, int iReplaceNo)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!roomNo || !*roomNo || !valid_period(sDateTime, eDateTime)) return fail(&s, ERR_PARAM);
    new_card(&s, CT_BACKUP);
    COPY(s.room_list, roomNo);
    COPY(s.sdate, sDateTime);
    COPY(s.edate, eDateTime);
    s.card_flags = iFlags;
    s.replace_no = iReplaceNo;
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeInstallCard(char *cardSnr, int building, int floor, const char *roomNo, int roomType, int areaNo1,
                              int areaNo2, int lockSetting, int replaceNo)
{
    (void)roomType;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    new_card(&s, CT_INSTALL);
    snprintf(s.building_list, sizeof(s.building_list), "%d", building);
    snprintf(s.floor_list, sizeof(s.floor_list), "%d", floor);
    COPY(s.room_list, roomNo);
    snprintf(s.area_list, sizeof(s.area_list), "%d.%d", areaNo1, areaNo2);
    s.card_flags = lockSetting;
    s.replace_no = replaceNo;
    return finish(&s, cardSnr);
}

static int make_period_card(char *cardSnr, int type, const char *buildings, const char *sDateTime, const char *eDateTime, int iFlags, int iReplaceNo)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!valid_period(sDateTime, eDateTime)) return fail(&s, ERR_PARAM);
    new_card(&s, type);
    COPY(s.building_list, buildings);
    COPY(s.sdate, sDateTime);
    COPY(s.edate, eDateTime);
    s.card_flags = iFlags;
    s.replace_no = iReplaceNo;
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeChiefCard(char *cardSnr, const char *sDateTime, const char *eDateTime, int iFlags, int iReplaceNo)
{
    return make_period_card(cardSnr, CT_CHIEF, "", sDateTime, eDateTime, iFlags, iReplaceNo);
}

EXPORT int LS_MakeEmergentCard(char *cardSnr, const char *sDateTime, const char *eDateTime, int iFlags, int iReplaceNo)
{
    return make_period_card(cardSnr, CT_EMERGENT, "", sDateTime, eDateTime, iFlags, iReplaceNo);
}

EXPORT int LS_MakeBuildingCard(char *cardSnr, const char *buildingList, const char *sDateTime, const char *eDateTime, int iFlags, int iReplaceNo)
{
    return make_period_card(cardSnr, CT_BUILDING, buildingList, sDateTime, eDateTime, iFlags, iReplaceNo);
}

EXPORT int LS_MakeTestCardEx(char *cardSnr, const char *sDateTime, const char *eDateTime, int iFlags)
{
    return make_period_card(cardSnr, CT_TEST, "", sDateTime, eDateTime, iFlags, 0);
}

EXPORT int LS_MakeTestCard(char *cardSnr)
{
    return LS_MakeTestCardEx(cardSnr, "2000-01-01 00:00:00", "2080-01-01 00:00:00", 0);
}

EXPORT int LS_MakeSampleChief(char *cardSnr)
{
    return make_period_card(cardSnr, CT_CHIEF, "", "2000-01-01 00:00:00", "2080-01-01 00:00:00", 0, 0);
}

static int make_floor_card(char *cardSnr, int type, int building, const char *floorList, const char *areaList,
                           const char *t1, const char *t2, const char *t3, const char *t4, const char *t5, const char *t6,
                           const char *sDateTime, const char *eDateTime, int iFlags, int iReplaceNo)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!valid_period(sDateTime, eDateTime) || !valid_time(t1) || !valid_time(t2) || !valid_time(t3) ||
        !valid_time(t4) || !valid_time(t5) || !valid_time(t6))
        return fail(&s, ERR_PARAM);
    new_card(&s, type);
    snprintf(s.building_list, sizeof(s.building_list), "%d", building);
    COPY(s.floor_list, floorList);
    COPY(s.area_list, areaList);
    set_times(&s, t1, t2, t3, t4, t5, t6);
    COPY(s.sdate, sDateTime);
    COPY(s.edate, eDateTime);
    s.card_flags = iFlags;
    s.replace_no = iReplaceNo;
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeFloorCard(char *cardSnr, int building, const char *floorList, const char *st1, const char *et1,
                            const char *st2, const char *et2, const char *st3, const char *et3, const char *sDateTime,
                            const char *eDateTime, int iFlags, int iReplaceNo)
{
    return make_floor_card(cardSnr, CT_FLOOR, building, floorList, "", st1, et1, st2, et2, st3, et3, sDateTime, eDateTime, iFlags, iReplaceNo);
}

EXPORT int LS_MakeElevatorCard(char *cardSnr, int building, const char *floorList, const char *areaList, const char *sDateTime,
                               const char *eDateTime, const char *st1, const char *et1, const char *st2, const char *et2,
                               const char *st3, const char *et3, int iFlags, int iReplaceNo)
{
    return make_floor_card(cardSnr, CT_ELEVATOR, building, floorList, areaList, st1, et1, st2, et2, st3, et3, sDateTime, eDateTime, iFlags, iReplaceNo);
}

EXPORT int LS_MakeStaffCard(char *cardSnr, const char *roomList, const char *areaList, const char *sDateTime, const char *eDateTime,
                            const char *st1, const char *et1, const char *st2, const char *et2, const char *st3, const char *et3,
                            int facultyNo, int majorNo, int classNo, const char *userName, const char *lostCardSn,
                            int iStaffFlags, int iReplaceNo)
{
    (void)facultyNo; (void)majorNo; (void)classNo;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!valid_period(sDateTime, eDateTime) || !valid_time(st1) || !valid_time(et1) || !valid_time(st2) ||
        !valid_time(et2) || !valid_time(st3) || !valid_time(et3))
        return fail(&s, ERR_PARAM);
    new_card(&s, CT_STAFF);
    COPY(s.room_list, roomList);
    COPY(s.area_list, areaList);
    COPY(s.sdate, sDateTime);
    COPY(s.edate, eDateTime);
    set_times(&s, st1, et1, st2, et2, st3, et3);
    COPY(s.user_name, userName);
    COPY(s.lost_card_no, lostCardSn);
    s.card_flags = iStaffFlags;
    s.replace_no = iReplaceNo;
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeCheckoutCard(char *cardSnr, int building, const char *floorList, const char *sDateTime, const char *eDateTime,
                               const char *cStopTime, int iFlags, int iReplaceNo)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!valid_period(sDateTime, eDateTime)) return fail(&s, ERR_PARAM);
    new_card(&s, CT_CHECKOUT);
    snprintf(s.building_list, sizeof(s.building_list), "%d", building);
    COPY(s.floor_list, floorList);
    COPY(s.sdate, sDateTime);
    COPY(s.edate, eDateTime);
    COPY(s.forbid_datetime, cStopTime);
    s.card_flags = iFlags;
    s.replace_no = iReplaceNo;
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeLockSettingCardEx1(char *cardSnr, int iAreaNo, int iForbidCardType, const char *cForbidDateTime,
                                     const char *sDateTime, const char *eDateTime, int iRFU, const char *cRFU, int iFlags,
                                     int iReplaceNo, const char *st1, const char *et1, const char *st2, const char *et2,
                                     const char *st3, const char *et3)
{
    (void)iRFU; (void)cRFU;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!valid_period(sDateTime, eDateTime) || !valid_time(st1) || !valid_time(et1) || !valid_time(st2) ||
        !valid_time(et2) || !valid_time(st3) || !valid_time(et3))
        return fail(&s, ERR_PARAM);
    new_card(&s, CT_LOCK_SETTING);
    snprintf(s.area_list, sizeof(s.area_list), "%d", iAreaNo);
    s.forbid_card_type = iForbidCardType;
    COPY(s.forbid_datetime, cForbidDateTime);
    COPY(s.sdate, sDateTime);
    COPY(s.edate, eDateTime);
    set_times(&s, st1, et1, st2, et2, st3, et3);
    s.card_flags = iFlags;
    s.replace_no = iReplaceNo;
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeLockSettingCard(char *cardSnr, int iAreaNo, int iForbidCardType, const char *cForbidDateTime,
                                  const char *sDateTime, const char *eDateTime, int iRFU, const char *cRFU, int iFlags, int iReplaceNo)
{
    return LS_MakeLockSettingCardEx1(cardSnr, iAreaNo, iForbidCardType, cForbidDateTime, sDateTime, eDateTime, iRFU, cRFU,
                                     iFlags, iReplaceNo, "", "", "", "", "", "");
}

static int make_simple_card(char *cardSnr, int type, int iFlags, int iReplaceNo)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    new_card(&s, type);
    s.card_flags = iFlags;
    s.replace_no = iReplaceNo;
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeDataCard(char *cardSnr, int iWantLen, int iReplaceNo)
{
    if (iWantLen < 0) return ERR_PARAM;
    return make_simple_card(cardSnr, CT_DATA, 0, iReplaceNo);
}

EXPORT int LS_MakeManageCard(char *cardSnr, int rfu1, int rfu2, int rfu3, const char *rfu4, const char *rfu5, int iReplaceNo)
{
    (void)rfu1; (void)rfu2; (void)rfu3; (void)rfu4; (void)rfu5;
    return make_simple_card(cardSnr, CT_MANAGE, 0, iReplaceNo);
}

EXPORT int LS_MakeJoinNetCard(char *cardSnr, const char *cPara1, const char *cPara2, int iPara3, int iPara4)
{
    (void)cPara1; (void)cPara2; (void)iPara4;
    return make_simple_card(cardSnr, CT_JOIN_NET, iPara3, 0);
}

EXPORT int LS_MakeExitNetCard(char *cardSnr, const char *cPara1, const char *cPara2, int iPara3, int iPara4)
{
    (void)cPara1; (void)cPara2; (void)iPara4;
    return make_simple_card(cardSnr, CT_EXIT_NET, iPara3, 0);
}

EXPORT int LS_MakeParaSettingCard(char *cardSnr, SYS_PARA_SETTING *sysPara, MASK_T *mask, int iFlags)
{
    (void)sysPara; (void)mask;
    return make_simple_card(cardSnr, CT_PARA_SETTING, iFlags, 0);
}

EXPORT int LS_MakeTimeCardEx1(char *cardSnr, const char *dateTime, int iReplaceNo, const char *cSummerTimeStart,
                              const char *cSummerTimeEnd, int iFlag)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!valid_datetime(dateTime)) return fail(&s, ERR_PARAM);
    new_card(&s, CT_TIME);
    COPY(s.sdate, dateTime);
    COPY(s.summer_start, cSummerTimeStart);
    COPY(s.summer_end, cSummerTimeEnd);
    s.card_flags = iFlag;
    s.replace_no = iReplaceNo;
    return finish(&s, cardSnr);
}

static int make_lost_card(char *cardSnr, int type, const char *rom, int iReplaceNo)
{
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (!rom || strlen(rom) < 8) return fail(&s, ERR_PARAM);
    new_card(&s, type);
    COPY(s.lost_card_no, rom);
    s.replace_no = iReplaceNo;
    return finish(&s, cardSnr);
}

EXPORT int LS_MakeLostCard(char *cardSnr, const char *lostRom, int iReplaceNo)
{
    return make_lost_card(cardSnr, CT_LOST, lostRom, iReplaceNo);
}

EXPORT int LS_MakeUnLostCard(char *cardSnr, const char *unLostRom, int iReplaceNo)
{
    return make_lost_card(cardSnr, CT_UNLOST, unLostRom, iReplaceNo);
}

EXPORT int LS_MakeFactoryCard(const char *funPsw, const char *userPas, char *cardSnr)
{
    (void)funPsw; (void)userPas;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    new_card(&s, CT_FACTORY);
    COPY(s.factory_name, "SIM");
    return finish(&s, cardSnr);
}

EXPORT int LSN_ReadFactoryCard(uint32_t psw, char *cardSnr, char *oldFactoryName, char *newFactoryName)
{
    (void)psw;
    STATE s;
    int rc = begin_card(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (s.card_type != CT_FACTORY) return fail(&s, ERR_CARD_TYPE);
    out16(cardSnr, s.card_sn);
    out16(oldFactoryName, s.factory_name);
    out16(newFactoryName, s.factory_name);
    state_end(&s, 0);
    return OPERATION_SUCCESS;
}

/* ---- handheld simulator ---- */

EXPORT int LS_DownloadRoomData(int roomCnt, ROOM_INFO *roomInfos)
{
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    if (roomCnt < 0 || (roomCnt > 0 && !roomInfos) || roomCnt > 6000) return fail(&s, ERR_PARAM);
    s.handsim_rooms = roomCnt;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

EXPORT int LS_HandsimConfig(uint32_t configMask, HANDSIM_INFO *info)
{
    (void)configMask;
    STATE s;
    int rc = begin_reader(&s);
    if (rc != OPERATION_SUCCESS) return rc;
    COPY(s.handsim_psw, info->opeatorPassword);
    s.handsim_para1 = info->iPara1;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}

/* MF0SIM.dll */
EXPORT int SIM_ConfigInterface(int iInterface)
{
    STATE s;
    if (begin(&s) != OPERATION_SUCCESS) return ERR_IO;
    if (iInterface < 0) return fail(&s, ERR_PARAM);
    s.sim_interface = iInterface;
    state_end(&s, 1);
    return OPERATION_SUCCESS;
}
