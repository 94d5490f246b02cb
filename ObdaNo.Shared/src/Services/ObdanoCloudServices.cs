/*
 * Talks to the cloud server named by SystemConfig.ObdanoCloudServer to register this application.
 * The config is loaded from SystemConfigService on first use and then kept on the instance. Four
 * request methods each build an OpenApplicationReg with a fixed method name and its data fields.
 * They hand it to PostAsJsonAsync, which posts it as JSON and wraps the reply, HTTP errors and
 * exceptions in a ResultDto instead of throwing. CanAccessObdanoCloudServer probes the same
 * address through a separate helper.
 */
using Application.Contracts.Dtos;

using ObdaNo.Application.Contracts.Dtos.Others;

using ObdaNo.Domain.Shared;

using Furion.DependencyInjection;
using Furion.Localization;

using Infrastructure.Shared.Models;

using Serilog;

using System.Net.Http.Json;
using System.Net.Sockets;

using WinWpf.Shared.Extensions;

using Z.ExtensionMethods.VB;

namespace ObdaNo.Shared.Services;

public class ObdanoCloudServices : ITransient, IPrivateDependency
{
    #region  构造函数
    public ObdanoCloudServices(HttpClient httpClient, SystemConfigService systemConfigService)
    {
        this._httpClient = httpClient;
        this._systemConfigService = systemConfigService;
    }
    #endregion
    private HttpClient _httpClient;
    private SystemConfigService _systemConfigService;
    /// <summary>
    /// 系统配置
    /// </summary>
    public SystemConfig SystemConfig { get; set; }

    /// <summary>
    /// 是否可以访问电子锁云服务器
    /// 可以访问->返回true
    /// 不可以访问->返回false
    /// </summary>
    public async Task<bool> CanAccessObdanoCloudServer()
    {
        //获取当前配置
        if (SystemConfig == null)
        {
            // Loaded once and cached; a caller may set SystemConfig beforehand to skip this load,
            // and a failure here is not caught.
            var config = await _systemConfigService.GetConfigAsync();
            SystemConfig = config;
        }
        //验证api
        var ret = await _httpClient.PostAsyncV2<ObdanoCloudServerHomeDto>(SystemConfig.ObdanoCloudServer, null);
        // Reachable means only that the helper returned a non-null ObdanoCloudServerHomeDto for a
        // POST that carries no body.
        return ret != null;
    }

    /// <summary>
    /// 注册应用
    /// </summary>
    /// <param name="requestCode">请求代码</param>
    /// <returns></returns>
    public async Task<ResultDto<OpenApplicationReg>> ApplicationReg(string requestCode)
    {
        // The same OpenApplicationReg type serves as the request and as the parsed reply.
        var req = new OpenApplicationReg()
        {
            method = "openApplicationReg",
            data = new Data()
            {
                applicationCode = requestCode
            }
        };
        var ret = await PostAsJsonAsync(req);
        return ret;
    }

    /// <summary>
    /// 获取注册码结果
    /// </summary>
    /// <param name="primaryId"></param>
    /// <returns></returns>
    public async Task<ResultDto<OpenApplicationReg>> GetRegiterCode(string primaryId)
    {
        var req = new OpenApplicationReg()
        {
            method = "openGetRegiterCode",
            data = new Data()
            {
                primaryId = primaryId
            }
        };
        var ret = await PostAsJsonAsync(req);
        return ret;
    }

    /// <summary>
    /// 取消注册
    /// </summary>
    /// <param name="primaryId"></param>
    /// <returns></returns>
    public async Task<ResultDto<OpenApplicationReg>> CancelRegiter(string primaryId)
    {
        var req = new OpenApplicationReg()
        {
            method = "openCancelRegiter",
            data = new Data()
            {
                primaryId = primaryId
            }
        };
        var ret = await PostAsJsonAsync(req);
        return ret;
    }

    /// <summary>
    /// 上传卡片注册信息结果
    /// </summary>
    /// <param name="primaryId"></param>
    /// <param name="regiterResult"></param>
    /// <returns></returns>
    public async Task<ResultDto<OpenApplicationReg>> UploadRegiterResult(string primaryId, int regiterResult)
    {
        // regiterResult is sent exactly as given, with no check on its value here.
        var req = new OpenApplicationReg()
        {
            method = "openUploadRegiterResult",
            data = new Data()
            {
                primaryId = primaryId,
                regiterResult = regiterResult
            }
        };
        var ret = await PostAsJsonAsync(req);
        return ret;
    }

    /// <summary>
    /// 通过PostAsJsonAsync方式发送请求
    /// </summary>
    /// <param name="reqOpenApplicationReg"></param>
    /// <returns></returns>
    public async Task<ResultDto<OpenApplicationReg>> PostAsJsonAsync(OpenApplicationReg reqOpenApplicationReg)
    {
        //获取当前配置
        if (SystemConfig == null)
        {
            // This load runs before the try block, so an exception from loading the config reaches
            // the caller instead of becoming a ResultDto.
            var config = await _systemConfigService.GetConfigAsync();
            SystemConfig = config;
        }

        try
        {
            using HttpResponseMessage response = await _httpClient.PostAsJsonAsync<OpenApplicationReg>(SystemConfig.ObdanoCloudServer + "/", reqOpenApplicationReg);

            // A non-success status such as 500 gives Succeeded false with StatusCode 500 and the
            // reason phrase, or a localized fallback when the response has none.
            if (!response.IsSuccessStatusCode)
            {
                return new ResultDto<OpenApplicationReg>()
                {
                    Succeeded = false,
                    Errors = response.ReasonPhrase ?? L.Text["服务器响应异常"],
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            // A body that deserializes to null is handled below; malformed JSON throws and ends in
            // the catch block, which returns the exception message.
            var res = await response.Content.ReadFromJsonAsync<OpenApplicationReg>();

            if (res == null)
            {
                return new ResultDto<OpenApplicationReg>()
                {
                    Succeeded = false,
                    Errors = L.Text["解析响应异常"],
                    StatusCode = response.StatusCode.ToInt32()
                };
            }

            return new ResultDto<OpenApplicationReg>()
            {
                Succeeded = true,
                Data = res,
                Errors = null,
                StatusCode = response.StatusCode.ToInt32()
            };
        }
        catch (Exception ex)
        {
            Log.Error(ex.ToString());
            // An unresolvable host name shows up as an inner SocketException and gets a localized
            // network message; every caught exception reports StatusCode 9999 rather than an HTTP
            // code.
            if (ex.InnerException is SocketException socketException && socketException.SocketErrorCode == SocketError.HostNotFound)
            {
                return new ResultDto<OpenApplicationReg>()
                {
                    Succeeded = false,
                    Errors = L.Text["网络异常,无法访问服务,注册失败"],
                    StatusCode = 9999
                };
            }
            return new ResultDto<OpenApplicationReg>()
            {
                Succeeded = false,
                Errors = ex.Message,
                StatusCode = 9999
            };
        }
    }
}
