namespace ObdaNo.Domain.Shared;

/// <summary>
/// Only success is positive; every failure is a negative code, so callers can check success with
/// result &gt; 0 and failure with result &lt; 0.
/// </summary>
public class SystemErrorCodeConsts
{
    public const int OPR_OK = 1;         //操作成功
    public const int NO_CARD = -1;        //无卡
    public const int NO_RW_MACHINE = -2;  //无读卡器
    public const int INVALID_CARD = -3;   //无效卡
    public const int CARD_TYPE_ERROR = -4;  //卡型号不符
    public const int RDWR_ERROR = -5;     //读卡器读写错误
    public const int PORT_NOT_OPEN = -6;  //无端口
    public const int END_OF_DATA_CARD = -7;  //有下一笔数据可读, 提示端口是否读取
    public const int INVALID_PARAMETER = -8;  //参数无效
    public const int INVALID_OPR = -9;        //无效操作
    public const int OTHER_ERROR = -10;      //其他错误
    public const int PORT_IN_USED = -11;     //端口被占用
    public const int COMM_ERROR = -12;        //数据通讯错误

    /// <summary>
    /// Card and lock validation codes jump from -13 to -20, so nothing in -14 through -19 maps to a
    /// constant here.
    /// </summary>
    public const int ERR_RECOVER_CLIENT = -13;  //需要恢复身份卡
    public const int ERR_CLIENT = -20;  //非本系统用户卡
    public const int ERR_LOST = -21;  //挂失卡
    public const int ERR_TIME_INVALID = -22;  //非此时段有效
    public const int ERR_TIME_STOPED = -23;  //超周期停卡
    public const int ERR_BACK_LOCKED = -24;  //黑名单卡片
    public const int ERR_BUILDING = -25;  //非最大有效期内的楼层卡
    public const int ERR_FLOOR = -26; // 非本工作站有效开锁卡
    public const int ERR_ROOM = -27; // 不能开指定房号锁
    public const int ERR_LOW_BAT = -28; // 电池电压过低
    public const int ERR_NOT_REGISTERED = -29; //未注册的用户卡, 或是兼容系统的卡
    public const int ERR_NO_CLIENT_DATA = -30;   //无卡位信息
    public const int ERR_ROOMS_CNT_OVER = -31;   //不能开启该数量的房间门锁
}
