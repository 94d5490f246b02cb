namespace ObdaNo.Domain.Shared;

/// <summary>
///     挂失卡的类型
/// </summary>
public class UseReplaceNoCardType
{
    /// <summary>
    ///     楼层卡
    /// </summary>
    public const int FLOOR_CARD = 2;

    /// <summary>
    ///     栋座卡
    /// </summary>
    public const int BUILDING_CARD = 3;

    /// <summary>
    ///     服务员卡
    /// </summary>
    public const int CHIEF_CARD = 5;

    /// <summary>
    ///     时控卡
    /// </summary>
    public const int TIME_STOP_CARD = 12;

    /// <summary>
    ///     退房卡
    /// </summary>
    public const int CHECKOUT_CARD = 14;

    /// <summary>
    ///     管理卡
    /// </summary>
    public const int MANAGE_CARD = 16;

    /// <summary>
    ///     员工卡
    /// </summary>
    public const int STAFF_CARD = 17;

    /// <summary>
    ///     锁设置卡
    /// </summary>
    public const int LOCK_SETTING_CARD = 18;

    /// <summary>
    ///     后勤卡
    /// </summary>
    public const int BACKUP_CARD = 19;
}
