using System.ComponentModel;

namespace Infrastructure.Shared.Models;

/// <summary>
/// 发卡器 SDK 返回码 (成功值与 Result.Status 成功值 1 相同)
/// 数值与 stubs/LockSDK/locksdk.h 一致
/// </summary>
public enum ERROR_TYPE
{
    [Description("操作成功")]
    OPERATION_SUCCESS = 1,

    [Description("操作成功")]
    MI_OK = 1,

    [Description("端口未打开")]
    ERR_PORT_NOT_OPEN = 2,

    [Description("发卡器上无卡")]
    ERR_NO_CARD = 3,

    [Description("参数错误")]
    ERR_PARAM = 4,

    [Description("卡类型不符")]
    ERR_CARD_TYPE = 5,

    [Description("发卡器读写失败")]
    ERR_IO = 6,

    [Description("不支持的操作")]
    ERR_NOT_SUPPORTED = 7,

    [Description("发卡器未注册或授权已过期")]
    ERR_AUTH_EXPIRED_LOCAL = 8,

    [Description("没有开门记录")]
    ERR_NO_RECORD = 9,

    [Description("校验失败")]
    ERR_VERIFY = 10,
}
