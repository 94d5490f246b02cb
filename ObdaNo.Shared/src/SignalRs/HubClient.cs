/*
 * Maintains one SignalR connection to the server's /ServerHub endpoint, keeps the latest online
 * count pushed by the server, and answers the server's OnConnected call by uploading the user id
 * and local IP. Build creates the connection and must run before StartAsync, StopAsync or
 * DisposeAsync, which all use Connection; calling Build again disposes the previous connection
 * first. The _isStart flag links them: StartAsync sets it, StopAsync clears it, and the Closed
 * handler AutomaticReconnect retries only while it is set.
 */
using ObdaNo.Domain.Shared;
using ObdaNo.Shared.Services;
using ObdaNo.Shared.ViewModels.Base;
using Furion.DependencyInjection;
using Infrastructure.Shared.Helpers;
using Microsoft.AspNetCore.Http.Connections.Client;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace ObdaNo.Shared.SignalRs
{
    public class HubClient : ISingleton
    {
        private readonly UserConfigService _userConfigService;
        /// <summary>
        /// Set before the start attempt, so it stays true when StartAsync fails.
        /// </summary>
        private bool _isStart = false;

        public HubClient(UserConfigService userConfigService)
        {
            _userConfigService = userConfigService;
        }

        public HubConnection Connection { get; private set; }

        public async Task Build()
        {
            if (Connection.IsNotNull())
                await DisposeAsync();
            var userConfig = await _userConfigService.GetConfigAsync();
            Connection = new HubConnectionBuilder()
            .WithUrl($"{userConfig.ServerBaseAddress}/ServerHub", opt =>
            { 
                opt.HttpMessageHandlerFactory = message =>
                {
                    // With an HttpClientHandler, a server certificate is accepted only when there
                    // are no SSL policy errors.
                    if (message is HttpClientHandler handler)
                        handler.ServerCertificateCustomValidationCallback += (httpRequestMessage, cert, cetChain, policyErrors) => policyErrors == SslPolicyErrors.None;
                    return message;
                };
            })
            .WithKeepAliveInterval(TimeSpan.FromSeconds(5))
            .AddJsonProtocol()
            .Build();
            // Keep-alive pings go out every 5 seconds, but the client treats the server as gone
            // only after 12 hours without a message from it.
            Connection.ServerTimeout = TimeSpan.FromHours(12);
            // Closed also fires after StopAsync; AutomaticReconnect then exits at once because
            // StopAsync clears _isStart first.
            Connection.Closed += AutomaticReconnect;


            // Removing before On keeps one handler per method name.
            Connection.Remove("OnlineCount");//清空OnlineCount的handler
            Connection.On<int>("OnlineCount", onlineCount =>
            {
                OnlineCount = onlineCount;
            });


            Connection.Remove("OnConnected");//清空OnConnected的handler
            Connection.On("OnConnected", OnConnected);//再赋值
        }

        /// <summary>
        /// 服务端链接通知
        /// </summary>
        /// <returns></returns>
        private async Task OnConnected()
        {
            // 连接成功后,立即发送本机验证信息
            var userConfig = await _userConfigService.GetConfigAsync();
            // Sends the user id from the config, the first local IP from IPHelper and the literal
            // "Client".
            await Connection.InvokeAsync("UploadUserInfo", userConfig.UserId, IPHelper.GetLocalFirstIP(), "Client");
        }

        public int OnlineCount { get; set; }

        public async Task<bool> StartAsync()
        {
            try
            {
                //如果是断开那么等下一次状态变化再尝试
                if (Connection.State != HubConnectionState.Disconnected)
                    return true;
                // Reached only from Disconnected, because any other state returned true above
                // without starting again. Failures are logged and return false instead of
                // throwing, which the reconnect loop relies on.
                _isStart = true;
                await Connection.StartAsync();
                Log.Information("连接Hub服务成功");
                return true;
            }
            catch (Exception ex)
            {
                Log.Information("连接Hub服务失败:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 手动断开链接
        /// </summary>
        public async Task<bool> StopAsync()
        {
            try
            {
                // Cleared before the state check, so a stop while already disconnected still ends
                // a running reconnect loop.
                _isStart = false;
                if (Connection.State == HubConnectionState.Disconnected)
                    return true;
                await Connection.StopAsync();
                return true;
            }
            catch (HttpRequestException ex)
            {
                return false;
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                return false;
            }
        }

        public async Task DisposeAsync()
        {
            if (Connection.IsNotNull())
            {
                // Detaching Closed before StopAsync keeps the stop from triggering
                // AutomaticReconnect on a connection about to be disposed.
                Connection.Closed -= AutomaticReconnect;
                //清空所有事件
                Connection.Remove("OnConnected");
                Connection.Remove("OnSystemConfigChanged");
                Connection.Remove("OnDbCardInfoChanged");
                Connection.Remove("OnRoomInfoChanged");
                Connection.Remove("OnDatabasesRestored");

                Connection.Remove("OnlineCount");
                Connection.Remove("OnEntityChanged");
                await StopAsync();
                await Connection.DisposeAsync();
                // Nulling lets Build skip disposal next time; StartAsync and StopAsync need Build
                // to run again first.
                Connection = null;
            }
        }

        /// <summary>
        /// 自动重连
        /// </summary>
        /// <returns></returns>
        public async Task AutomaticReconnect(Exception? exception)
        {
            Log.Information($"连接已断开[{exception?.Message}],正在自动重连Hub服务...");
            // After a drop, it calls StartAsync, waits 3000 ms on failure and tries again until a
            // start succeeds, the state is Connected, or StopAsync clears _isStart.
            while (_isStart)
            {
                if (Connection.State == HubConnectionState.Connected)
                    break;
                if (await StartAsync())
                    break;
                await Task.Delay(3000);
            }
        }
    }
}
