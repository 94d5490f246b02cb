using Domain.Model.Entities;

namespace ObdaNo.Domain.Model.Entities;

/// <summary>
/// 已注册的发卡器
/// </summary>
public class Readers : EntityBase
{
    public string ReaderSN { get; set; }

    public string ClientSN { get; set; }

    public DateTime? RegistDate { get; set; }

    public bool? IsDisabled { get; set; }

    public string Remark { get; set; }
}
