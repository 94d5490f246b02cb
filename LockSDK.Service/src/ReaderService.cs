/*
 * Detects which card reader is attached. It selects each supported lock type in turn, RF900G first
 * and then RF900GW_G, and tries to open the port with that type. ConnetReader probes the given
 * port, closes it after a success, and reports the matching ReaderType. TryConnetReader always
 * probes port 5, does not close it, and reports a LockType.
 */
using LockSDK.Api.Apis;
using LockSDK.Api.Models;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Models;

namespace LockSDK.Service;
/// <summary>
/// 发卡器服务
/// </summary>
public class ReaderService : LockSdkDllService
{
    /// <summary>
    /// 连接发卡器
    /// </summary>
    /// <param name="port"></param>
    /// <returns>端口号,发卡器信息</returns>
    public async Task<Result<(ReaderType? readerType, READER_INFO? readerInfo)>> ConnetReader(int port = 5)
    {
        Result<READER_INFO?>? readerInfo = null;
        // The RF900GW_G probe below runs both when selecting RF900G fails and when the port cannot
        // be opened with it.
        if ((await LS_SelectDoorLockType(LockType.RF900G)).Status == ERROR_TYPE.MI_OK.ToInt())
        {
            readerInfo =  await LSN_OpenPortV2(port, 100);
            if (readerInfo.Status==ERROR_TYPE.MI_OK.ToInt())
            {
                await LS_ClosePort(port);
                return Result<(ReaderType? readerType, READER_INFO? readerInfo)>.Success((ReaderType.RF900G, readerInfo.Data),"获取发卡器信息成功");
            }
        }
        
        if ((await LS_SelectDoorLockType(LockType.RF900GW_G)).Status == ERROR_TYPE.MI_OK.ToInt())
        {
            readerInfo = await LSN_OpenPortV2(port, 100); 
            if(readerInfo.Status==ERROR_TYPE.MI_OK.ToInt())
            {
                await LS_ClosePort(port);
                return Result<(ReaderType? readerType, READER_INFO? readerInfo)>.Success((ReaderType.RF900GW_G, readerInfo.Data), "获取发卡器信息成功");
            }
        }
        // readerInfo is null only when both type selections failed, which gives code -1. Otherwise
        // the error code from the last open attempt is used.
        return Result<(ReaderType? readerType, READER_INFO? readerInfo)>.Fail(GetErr("获取发卡器信息失败:", readerInfo?.ErrorCode ?? -1),
            default,readerInfo?.ErrorCode);
    }

    /// <summary>
    /// 尝试连接发卡器
    /// </summary>
    public async Task<Result<(LockType? lockType, READER_INFO? readerInfo)>> TryConnetReader()
    {
        // The selection results are ignored here, so only the open attempt decides whether a type
        // is accepted.
        await LS_SelectDoorLockType(LockType.RF900G);
        Result<READER_INFO?> readerInfo = await LSN_OpenPortV2(5, 100);
        if (readerInfo.Status == ERROR_TYPE.MI_OK.ToInt())
        {
            return Result<(LockType? lockType, READER_INFO? readerInfo)>.Success((LockType.RF900G, readerInfo.Data), "连接发卡器成功");
        }
            
        await LS_SelectDoorLockType(LockType.RF900GW_G);
        readerInfo = await LSN_OpenPortV2(5, 100);
        if (readerInfo.Status == ERROR_TYPE.MI_OK.ToInt())
        {
            return Result<(LockType? lockType, READER_INFO? readerInfo)>.Success((LockType.RF900GW_G, readerInfo.Data), "连接发卡器成功");
        }

        return Result<(LockType? lockType, READER_INFO? readerInfo)>.Fail(GetErr("连接发卡器失败:", (int)readerInfo!.ErrorCode!),
            default, readerInfo.ErrorCode);
    }

}
