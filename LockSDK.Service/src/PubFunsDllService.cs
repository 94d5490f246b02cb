/*
 * A base service that wraps native helper functions for INI access, time conversion, hex and ASCII
 * conversion, string encoding and XOR. Each native call runs on the thread pool through Task.Run.
 * Strings are either copied by hand into unmanaged memory, which is freed after the awaited call
 * and after the result is read, or passed as StringBuilder buffers whose capacity is set in
 * advance. GetErr builds the error text that derived services put into failed Results.
 */
using LockSDK.Api.Apis;
using Infrastructure.Shared.Extensions;
using System.Text;
using LockSDK.Api.Models;
using Infrastructure.Shared.Models;
using Infrastructure.Shared.LockApi;

namespace LockSDK.Service;
/// <summary>
/// 公共功能DLL服务
/// </summary>
public class PubFunsDllService
{

    /// <summary>
    /// 获取错误码对应的内容
    /// </summary>
    public virtual string GetErr(string prefix, int errorCode)
    {
        // The output has the form CRLF, prefix, a pipe, the code, a pipe, then a description.
        // ERROR_TYPE is checked first, then the 9000–9255 band, then ERR_Code_New_Sys, and finally
        // the unknown-code text. For example, a code of 9012 that is not in ERROR_TYPE yields the
        // INVALIDn description followed by "|12".
        string ret = "\r\n";
        ret += prefix + "|";
        ret += $"{errorCode}" + "|";
        if (errorCode.ToEnum<ERROR_TYPE>(out var ret1))
        {
            ret += ret1.GetDescription();
            return ret;
        }
        // The band is tested before the ERR_Code_New_Sys lookup, so any code in 9000–9255 that is
        // not in ERROR_TYPE gets the INVALIDn text plus its offset, even if ERR_Code_New_Sys
        // defines it.
        if (errorCode >= 9000 && errorCode <= 9255)
        {
            ret += ERR_Code_New_Sys.INVALIDn.GetDescription() + "|" + (errorCode - 9000);
            return ret;
        }
        if (errorCode.ToEnum<ERR_Code_New_Sys>(out var ret2))
        {
            ret += ret2.GetDescription();
            return ret;
        }
        ret += "未知错误码";
        return ret;
    }

    /// <summary>
    /// 根据INI路径,创建INI文件,适用于设备连接之前
    /// </summary>
    /// <param name="iniFile">INI文件路径</param>
    public async Task<Result<short>> PF_SetIniPath_Ex(string iniFile)
    {
        var ret = await Task.Run(() => PubFunsDllApi.PF_SetIniPath_Ex(iniFile));
        // The native return value becomes Data, and the result is reported as Success whatever
        // that value is.
        return Result<short>.Success(ret);
    }

    /// <summary>
    /// 读设置INI文件的值
    /// </summary>
    /// <param name="appName">小节名称</param>
    /// <param name="keyName">关键词</param>
    /// <param name="nBufLength">锁数据长度</param>
    public async Task<Result<string?>> PF_ReadIniString_Ex(string appName, string keyName, int nBufLength = 1000)
    {
        var pAppName = appName.ToIntPtr();
        var pKeyName = keyName.ToIntPtr();
        // The value buffer holds nBufLength bytes, and the same length is passed to the native
        // call as its limit.
        var pKeyValue = nBufLength.AllocHGlobal();
        await Task.Run(() =>
        {
            PubFunsDllApi.PF_ReadIniString_Ex(pAppName, pKeyName, pKeyValue, (uint)nBufLength);
        });
        // The buffer is read as ANSI only after the awaited call has finished, and all three
        // unmanaged blocks are freed after that read.
        var ret = pKeyValue.ToStringAnsi();
        pAppName.Free();
        pKeyName.Free();
        pKeyValue.Free();
        return Result<string?>.Success(ret);
    }

    /// <summary>
    /// 时间相关
    /// 秒数 --> 年月日时分秒
    /// </summary>
    public async Task<Result<tm>> PF_utc_Second2tm(uint sec)
    {
        var t = new tm();
        // The lambda captures t, so the ref update made inside Task.Run is visible in the returned
        // Result after the await.
        await Task.Run(() => PubFunsDllApi.PF_utc_Second2tm(ref t, sec));
        return Result<tm>.Success(t);
    }

    public async Task<Result<string?>> PF_Time_tm2String(tm tm)
    {
        //申请非托管内存
        var tmstr = 30.AllocHGlobal();
       // The native function writes the formatted text into the 30-byte buffer, which is read as
       // ANSI and then freed.
       await Task.Run(() =>
        {
            PubFunsDllApi.PF_Time_tm2String(tmstr, tm);
        });
        var ret = tmstr.ToStringAnsi();
        tmstr.Free();
        return Result<string?>.Success(ret);
    }


    /// <summary>
    /// 时间 秒数 转 年月日时分秒
    /// </summary>
    /// <param name="sec">秒数</param>
    /// <returns>年月日时分秒</returns>
    public async Task<Result<string?>> PF_utc_Second2String(uint sec)
    {
        // The StringBuilder serves as the output buffer and has the same 30-character size as the
        // unmanaged buffers in the other time-to-string methods.
        var tmstr = new StringBuilder(30);
        await Task.Run(() => PubFunsDllApi.PF_utc_Second2String(tmstr,sec)); 
        return Result<string?>.Success(tmstr.ToString());
    }


    /// <summary>
    /// 时间 秒数 转 年月日时分秒 带返回值
    /// </summary>
    /// <param name="sec">秒数</param>
    public async Task<Result<string?>> PF_utc_Second2String_ret(uint sec)
    {
        var tmstr = 30.AllocHGlobal();
        await Task.Run(() => PubFunsDllApi.PF_utc_Second2String_ret(tmstr , sec));
        var res = tmstr.ToStringAnsi();
        tmstr.Free();
        return Result<string?>.Success(res);
    }


    /// <summary>
    /// 时间 年月日时分秒 转秒数
    /// </summary>
    /// <param name="time">年月日时分秒</param>
    /// <returns>秒数</returns>
    public async Task<Result<uint>> PF_utc_string2Second(string time)
    {
        var tmstr = time.ToIntPtr();
        // The unmanaged copy of time is freed only after the awaited native call has returned.
        var ret = await Task.Run(() => PubFunsDllApi.PF_utc_string2Second(tmstr));
        tmstr.Free();
        return Result<uint>.Success(ret);
    }


    /// <summary>
    /// HEX 转换为ASCII 带返回值
    /// </summary>
    public async Task<Result<string?>> Hex2Char_ret(IntPtr bytes, long hexLen)
    {
        // Each input byte becomes two hex characters, plus one for a terminator, so a hexLen of 4
        // gives a capacity of 9.
        StringBuilder tmstr = new StringBuilder((int)(hexLen * 2 + 1));
        await Task.Run(() => PubFunsDllApi.Hex2Char_ret(bytes, tmstr, hexLen));
        return Result<string?>.Success(tmstr.ToString());
    }

    /// <summary>
    /// ASCII转换为HEX
    /// </summary>
    public async Task<Result<byte[]?>> Str2Hex(string str,byte[] hex,short strLen)
    {
        // The caller's own array is returned as Data, so its contents are whatever the native call
        // left in it.
        await Task.Run(() =>
        {
            PubFunsDllApi.Str2Hex(str, hex, strLen);
        });
        return Result<byte[]?>.Success(hex);
    }

    /// <summary>
    /// Debug方式解密
    /// </summary>
    /// <param name="srcData">加密后的字符</param>
    public async Task<Result<string?>> DecStringNew(string srcData)
    {
        return await PF_AsciiConvert(2, srcData);
    }

    /// <summary>
    /// Debug方式加密
    /// </summary>
    /// <param name="srcData">待加密的字符</param>
    public async Task<Result<string?>> EncStringNew(string srcData)
    {
       return await PF_AsciiConvert(1, srcData);
    }

    /// <summary>
    /// 按模式加密(1)或解密(2)
    /// </summary>
    /// <param name="srcData">待加密或解密的字符</param>
    public async Task<Result<string?>> PF_AsciiConvert(int mode, string srcData)
    {
        // The result buffer has a capacity of 100 characters, whatever the length of srcData.
        StringBuilder des = new StringBuilder(100);
    
        await Task.Run(() =>
        {
            PubFunsDllApi.PF_AsciiConvert(mode,des, srcData);
        });
        return Result<string?>.Success(des.ToString());
    }

    /// <summary>
    /// 获取当前UTC时间
    /// </summary>
   public async Task<uint> PF_utc_GetUtcTime()
    {
        // Unlike the other wrappers, this returns the raw value without wrapping it in a Result.
        return await Task.Run(PubFunsDllApi.PF_utc_GetUtcTime);
    }

    public async Task<byte[]?> PF_SimpleXOR(byte[] dat, uint len, byte seed)
    {
        await Task.Run(() =>
        {
            // The length comes from len rather than dat.Length, and the caller's array is returned
            // afterwards.
            Infrastructure.Shared.LockApi.PubFunsDllApi.PF_SimpleXOR(dat, len, seed);
        });
        return dat;
    }
}
