/*
 * Stand-in for the card-encoder SDK (LockSDK / PubFuns / MF0SIM) and the USB encoder device.
 * One simulated encoder with one card slot; its state lives in a small text file
 * (LOCKSDK_STATE, default LockSDK.state beside the library). Written from the callers in
 * LockSDK.Api / LockSDK.Service; struct layouts match the C# declarations there
 * (LayoutKind.Sequential, ByValTStr/ByValArray sizes below).
 */
#ifndef LOCKSDK_STUB_H
#define LOCKSDK_STUB_H

#include <stdint.h>

#define EXPORT __attribute__((visibility("default")))

/* Return codes: Infrastructure.Shared.Models.ERROR_TYPE */
#define OPERATION_SUCCESS      1
#define ERR_PORT_NOT_OPEN      2
#define ERR_NO_CARD            3
#define ERR_PARAM              4
#define ERR_CARD_TYPE          5
#define ERR_IO                 6
#define ERR_NOT_SUPPORTED      7
#define ERR_AUTH_EXPIRED_LOCAL 8
#define ERR_NO_RECORD          9
#define ERR_VERIFY             10

/* Card type codes: ObdaNo.Domain.Shared.CardType TypeCode */
#define CT_CLIENT        0
#define CT_GUEST         1
#define CT_FLOOR         2
#define CT_BUILDING      3
#define CT_EMERGENT      4
#define CT_CHIEF         5
#define CT_INSTALL       6
#define CT_LOST          7
#define CT_UNLOST        8
#define CT_TIME          9
#define CT_DATA          10
#define CT_FACTORY       11
#define CT_CHECKOUT      14
#define CT_MANAGE        16
#define CT_STAFF         17
#define CT_LOCK_SETTING  18
#define CT_BACKUP        19
#define CT_ELEVATOR      20
#define CT_JOIN_NET      21
#define CT_EXIT_NET      22
#define CT_PARA_SETTING  23
#define CT_TEST          25

#define REQUEST_CODE_LEN 272
#define SETTING_CODE_LEN 144

typedef struct { unsigned char readerSn[8]; char appFwVersion[32]; } READER_INFO;

typedef struct {
    int CardType;
    char CardNo[20];
    int iRefreshCnt;
    char BuildingList[256];
    char FloorList[256];
    char FloorListExtended[256];
    char RoomList[4096];
    char cAreaList[256];
    char SDateTime[24];
    char EDateTime[24];
    char StartTime1[12], EndTime1[12], StartTime2[12], EndTime2[12], StartTime3[12], EndTime3[12];
    int iCardFlags;
    int ReplaceNo;
    char UserName[32];
    uint32_t iCardEncryptMode;
    int iForbidCardType;
    char cForbidDateTime[24];
    char ClientCardClientNo[20];
    char LostCardNo[20];
    char cSummerTimeStart[32];
    char cSummerTimeEnd[32];
    int MF1NewSecotr;
} CARD_INFO;

typedef struct { int cardSeries; } CARD_BASE_INFO;

typedef struct {
    char ClientCode[16];
    char CardNo[20];
    unsigned char M1Sector, RegisterMode, EncryptMode, EnableULA, EnableM1, flag;
} CLIENT_INFO;

typedef struct { int remainingDays; } READER_REGISTER_INFO;

typedef struct {
    uint32_t Building; uint32_t Floor; char RoomNo[16]; unsigned char RoomType; uint32_t iAreaNo; unsigned char Flags;
} ROOM_INFO;

typedef struct {
    char Building[8]; char Floor[8]; char RoomNo[16];
    int iSysPara; char cSysPara[128]; int LockSetting; unsigned char sysFlags[8];
    int iForbidCardType; char cForbidDateTime[24]; char cAreaList[256]; char cReplaceNoList[64];
    char cSummerTimeStart[32]; char cSummerTimeEnd[32];
    int lockInfoVersion; int batteryLevel; char StopTime[24];
    char StartTime1[12], EndTime1[12], StartTime2[12], EndTime2[12], StartTime3[12], EndTime3[12];
    char RoomMask[16]; int LowBatCnt; char LockTime[24];
    char HardwareVersion[16]; char FirmwareVersion[16]; char DateCode[16];
} LOCK_INFO;

typedef struct { char opeatorPassword[16]; int iPara1; } HANDSIM_INFO;

typedef struct { unsigned char msk1, msk2, msk3, msk4, msk5, msk6; } MASK_T;

typedef struct { unsigned char b[40]; } SYS_PARA_SETTING;

typedef struct {
    unsigned char hotelName[64]; unsigned char hotelSwVer[16]; unsigned char contactName[16];
    unsigned char phoneNo[16]; unsigned char remarks[32]; char computerName[16]; unsigned char diskSn[8];
    char hotelSwAdminPassword[16]; uint32_t utcTime; unsigned char operateType; unsigned char operatePara;
} GET_REQUEST;

typedef struct { unsigned char buf[REQUEST_CODE_LEN]; } REQUEST_CODE_T;
typedef struct { unsigned char dat[SETTING_CODE_LEN]; } SETTING_CODE_T;

typedef struct { unsigned char factoryCnt; unsigned char curFactoryIndex; char factoryName[32]; } READER_FACTORY_INFO_GROUP;
typedef struct { uint32_t utcTime; unsigned char operateType; unsigned char operatePara; } GET_SHIP_REQUEST;
typedef struct { uint32_t utcTime; char factoryName[32]; } GET_FACTORY_CARD_REQUEST;
typedef struct { uint32_t allowedCnt; uint32_t utcTime; } ENCRYPT_CNT_SETTING_CODE;
typedef struct { uint32_t allowedCnt; uint32_t curCnt; } ENCODER_INFO;
typedef struct { int sectorNo; } CARD_SECTOR_DAT;

/* PubFuns time structure: Infrastructure.Shared.Models.tm */
typedef struct { int tm_sec, tm_min, tm_hour, tm_mday, tm_mon, tm_year, tm_wday, tm_yday, tm_isdst; } PF_TM;

#endif
