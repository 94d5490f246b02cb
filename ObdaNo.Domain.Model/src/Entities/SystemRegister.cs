using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 在线注册记录 (发卡器/授权卡)
/// </summary>
public class SystemRegister : EntityBase
{
    public string ReaderSn { get; set; }

    public int? RegisterType { get; set; }

    public string ApplicationCode { get; set; }

    public string PrimaryId { get; set; }

    public string RegisterCode { get; set; }

    /// <summary>
    /// 注册状态 1..4
    /// </summary>
    public int? RegisterState { get; set; }

    public bool? RegisterIsFinish { get; set; }

    public int? RegitserResult { get; set; }

    /// <summary>
    /// 取消申请状态 1 已取消, 2 已生成注册码, 3 已被取消
    /// </summary>
    public int? CancelRegisterState { get; set; }
}
