using System.Text;

namespace LockSDK.Api.Apis;

/// <summary>
/// 服务端密码加解密 (与客户端 PubFunsDllService.EncStringNew/DecStringNew 调用同一个 PF_AsciiConvert)
/// </summary>
public static class PubFuns
{
    /// <summary>
    /// 加密
    /// </summary>
    public static string EncStringNew(string srcData) => Convert(1, srcData);

    /// <summary>
    /// 解密
    /// </summary>
    public static string DecStringNew(string srcData) => Convert(2, srcData);

    private static string Convert(int mode, string srcData)
    {
        var des = new StringBuilder(100);
        Infrastructure.Shared.LockApi.PubFunsDllApi.PF_AsciiConvert(mode, des, srcData);
        return des.ToString();
    }
}
