using System.Runtime.InteropServices;

namespace Infrastructure.Shared.LockApi;

/// <summary>
/// LockSDK.dll api 基类 (LockSDK.Api.Apis.LockSdkDllApi 继承它)
/// </summary>
public class LockSdkDllApi
{
    /// <summary>
    /// 检查注册时间: allowedDays 返回剩余天数
    /// </summary>
    [DllImport(@"Dlls\LockSDK.dll", CallingConvention = CallingConvention.StdCall)]
    public static extern int LS_ChkRegisterInfo(ref int allowedDays);
}
