using System.ComponentModel;

namespace Infrastructure.Shared.Models;

/// <summary>
/// 新系统错误码 (9000-9255 为 INVALIDn + 偏移)
/// </summary>
public enum ERR_Code_New_Sys
{
    [Description("无效数据")]
    INVALIDn = 9000,
}
