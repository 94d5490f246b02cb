namespace ObdaNo.Domain.Shared;

/// <summary>
///     开门方式 (OpenLockRecord.OpenLockType); numbered in the order the OpenLockType list declares
///     them (OT_RFU10 = 10, OT_RFU11 = 11)
/// </summary>
public enum OpenLockTypeEnum
{
    Mechanical_Key = 0,
    GUEST_CARD = 1,
    FLOOR_CARD = 2,
    CHIEF_CARD = 3,
    EMERGENT_CARD = 4,
    BUILDING_CARD = 5,
    Close_Door_By_Card = 6,
    Open_Door_From_Inside = 7,
    STAFF_CARD = 8,
    BACKUP_CARD = 9,
    OT_RFU10 = 10,
    OT_RFU11 = 11,
    Replacing_Operation = 12,
    INSTALL_CARD = 13,
    TIME_CARD = 14,
    ELEVATOR_CARD = 15,
    White_List_Card = 16,
    App_Open_Lock = 17,
    Remote_Open_Lock = 18,
    Check_Out_Operation = 19,
    OT_APP_LOCK = 20,
    OT_OPEN_CHANNEL = 21,
    OT_CLOSE_CHANNEL = 22,
    OT_CLEAR_CARD = 23,
    OT_LOCK_SETTING_CARD = 24,
    OT_SYS_PARA_SET_CARD = 25,
    OT_FSX_OPEN = 26,
    OT_FSX_CLOSE = 27,
    OT_AUTO_CLOSE = 28,
    OT_MJCM_OPEN = 29,
    OT_CLIENT_CARD = 30,
    OT_CLIENT_CARD_KEY_CLEAR = 31,
    OT_FLOOR_CONTROL = 32,
    OT_TIME_CONTROL = 33,
    OT_ROOM_CONTROL = 34
}
