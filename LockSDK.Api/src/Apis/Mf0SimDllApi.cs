using System.Runtime.InteropServices;
// ReSharper disable StringLiteralTypo
// ReSharper disable CommentTypo

namespace LockSDK.Api.Apis
{
    /// <summary>
    /// MF0SIM.dll api库类
    /// </summary>
    public class Mf0SimDllApi
    {
        /// <summary>
        /// MF0SIM.dll的路径
        /// </summary>
        public const string DLL_NAME = "Dlls\\MF0SIM.dll";
        
        /// <summary>
        /// 设置MF0SIM卡的接口类型
        /// </summary>
        /// <param name="iInterface">
        /// 接口类型编号，具体编号对应关系需要查看MF0SIM.dll的文档。
        /// </param>
        /// <returns>
        /// 返回值int类型
        /// </returns>
        [DllImport(DLL_NAME, CallingConvention = CallingConvention.StdCall)]
        public static extern int SIM_ConfigInterface(int iInterface);
    }
}
