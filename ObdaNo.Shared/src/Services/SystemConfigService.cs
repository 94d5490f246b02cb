/*
 * Fetches the system configuration from the server over HTTP, caches the first successful result,
 * and lets updates pushed from elsewhere replace what that cache holds. Both readers return the
 * cached object once it is set. A failure comes back as a fresh SystemConfig that is not cached,
 * so a later call asks the server again. OnSystemConfigChanged fills or overwrites the cache and
 * broadcasts a SystemConfigChangeMessage, while UpdateSystemConfigAsync only posts to the server
 * and leaves the cache alone.
 */
using Application.Contracts.Dtos;
using CommunityToolkit.Mvvm.Messaging;
using ObdaNo.Application.Contracts.Dtos.SysVarDefine;
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Messages;
using Furion.DependencyInjection;
using Furion.UnifyResult;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Helpers;
using Serilog;
using System.Net.Http.Json;
using WinWpf.Shared.Extensions;

namespace ObdaNo.Shared.Services;

public class SystemConfigService(HttpClient httpClient): ConfigService<SystemConfig>, ISingleton
{
    private HttpClient httpClient = httpClient;

    /// <summary>
    /// Cache shared by both readers and OnSystemConfigChanged; null means nothing has been loaded
    /// yet.
    /// </summary>
    private SystemConfig? SystemConfig { get; set; }

    /// <summary>
    /// The first call adopts the given instance as the cache. Later calls copy into the existing
    /// instance, so the cached reference does not change after it is first set. The message always
    /// carries that cached object.
    /// </summary>
    public void OnSystemConfigChanged(SystemConfig systemConfig)
    {
        if (SystemConfig == null)
        {
            SystemConfig = systemConfig;
        }
        else
        {
            ObjectCopyHelper.CopyTo(systemConfig, SystemConfig);
        }

        WeakReferenceMessenger.Default.Send(new SystemConfigChangeMessage(SystemConfig));
    }

    public override async Task<SystemConfig> GetConfigAsync()
    {
        return await GetConfigAsync(null);
    }

    public async Task<SystemConfig> GetConfigAsync(GetConfigDto? getConfigDto)
    {
        try
        {
            if (SystemConfig != null)
            {
                return SystemConfig;
            }

            // 使用 PostJsonAsync 扩展方法，PostData 为 GetConfigDto 类型
            var result = await httpClient.PostJsonAsync<GetConfigDto, SystemConfig>("/Api/SystemConfig/GetSystemConfig", getConfigDto);

            // A failed result is returned with its Errors wrapped in an Exception and is left
            // uncached.
            if (!result.Succeeded)
            {
                return new SystemConfig
                {
                    Exception = new Exception(result.Errors)
                };
            }

            // If Data is null, the cache stays empty and a blank instance is returned, so the next
            // call repeats the request.
            SystemConfig = result.Data;
            return SystemConfig ?? new SystemConfig();
        }
        catch (Exception e)
        {
            return new SystemConfig
            {
                Exception = e
            };
        }
    }

    public override SystemConfig GetConfig()
    {
        return GetConfig(null);
    }

    public SystemConfig GetConfig(GetConfigDto? getConfigDto)
    {
        try
        {
            if (SystemConfig != null)
            {
                return SystemConfig;
            }

            // 使用同步方式，等待异步操作完成
            using var response = httpClient.PostAsJsonAsync("/Api/SystemConfig/GetSystemConfig", getConfigDto).ConfigureAwait(false).GetAwaiter().GetResult();

            // Unlike the async reader, a non-success status yields a blank SystemConfig with no
            // Exception set, and nothing is cached.
            if (!response.IsSuccessStatusCode)
            {
                return new SystemConfig();
            }

            var result = response.Content.ReadFromJsonAsync<ResultDto<SystemConfig>>().ConfigureAwait(false).GetAwaiter().GetResult();
            SystemConfig = result?.Data;
            return SystemConfig ?? new SystemConfig();
        }
        catch (Exception e)
        {
            return new SystemConfig
            {
                Exception = e
            };
        }
    }

    /// <summary>
    /// Posts the given config and returns the server's ResultDto; the cached SystemConfig is not
    /// updated here.
    /// </summary>
    public async Task<ResultDto> UpdateSystemConfigAsync(SystemConfig systemConfig)
    {
        try
        {
            using var response = await httpClient.PostAsJsonAsync("/Api/SystemConfig/UpdateSystemConfig", systemConfig);
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto
                {
                    Succeeded = false,
                    Errors = response.ReasonPhrase
                };
            }

            var result = await response.Content.ReadFromJsonAsync<ResultDto>();
            // An empty or null JSON body falls back to a failed result carrying the HTTP reason
            // phrase.
            if (result == null)
            {
                result = new ResultDto
                {
                    Succeeded = false,
                    Errors = response.ReasonPhrase
                };
            }

            return result;
        }
        catch (Exception e)
        {
            // Any exception from sending or parsing is logged in full, while only its Message is
            // returned in Errors.
            Log.Error(e.ToString());
            return new ResultDto
            {
                Succeeded = false,
                Errors = e.Message
            };
        }
    }
}
