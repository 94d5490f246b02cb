using System.Runtime.InteropServices;
using System.Text;
using Infrastructure.Shared.Models;

namespace Infrastructure.Shared.LockApi;

/// <summary>
/// PubFuns.dll api 类 (INI、UTC 时间、HEX 转换、字符串加解密)
/// </summary>
public class PubFunsDllApi
{
    /// <summary>
    /// PubFuns.dll 的路径
    /// </summary>
    public const string DLL_NAME = @"Dlls\PubFuns.dll";

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern short PF_SetIniPath_Ex(string iniFile);

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern void PF_ReadIniString_Ex(IntPtr appName, IntPtr keyName, IntPtr keyValue, uint bufLength);

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern void PF_utc_Second2tm(ref tm t, uint sec);

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern void PF_Time_tm2String(IntPtr buf, tm t);

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern void PF_utc_Second2String(StringBuilder buf, uint sec);

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern IntPtr PF_utc_Second2String_ret(IntPtr buf, uint sec);

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern uint PF_utc_string2Second(IntPtr time);

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern IntPtr Hex2Char_ret(IntPtr hex, StringBuilder str, long hexLen);

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern void Str2Hex(string str, byte[] hex, short strLen);

    /// <summary>
    /// 按模式加密(1)或解密(2): dst 接收结果
    /// </summary>
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern int PF_AsciiConvert(int mode, StringBuilder dst, string src);

    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern uint PF_utc_GetUtcTime();

    /// <summary>
    /// dat 的前 len 字节按 seed 就地异或
    /// </summary>
    [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
    public static extern void PF_SimpleXOR(byte[] dat, uint len, byte seed);
}
