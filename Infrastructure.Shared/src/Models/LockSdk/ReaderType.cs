namespace Infrastructure.Shared.Models;

/// <summary>
/// 发卡器类型 (TPN_Configuration 的 lockType)
/// </summary>
public enum ReaderType
{
    Dll = 0,
    _16Door = 1,
    CX08M = 2,
    Card_S50Menusys = 3,
    E2man = 4,
    RF900G = 5,
    RF900GW_G = 6,
    EL060B = 7,
    Hfd = 8,
    IDReader = 9,
    Irs33S = 10,
    Lfd = 11,
    Ml_Comm_Driver = 12,
    SerialComm_1 = 13,
    SoNetWeb = 14,
}
