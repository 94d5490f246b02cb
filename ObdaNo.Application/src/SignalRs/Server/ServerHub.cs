/*
 * Tracks live SignalR connections and keeps every client told how many are online. Each connect
 * and disconnect updates UserConnectionManager and broadcasts the new count to all clients.
 * BindUserId links a connection to a user id, and UploadUserInfo stores employee and station
 * details in the per-connection Items so that, on disconnect, OfflineUser can pass them to
 * IEmployeesServices.OfflineUser.
 */
using ObdaNo.Application.Contracts;
using Furion;
using Microsoft.AspNetCore.SignalR;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace ObdaNo.Application.SignalRs.Server
{
    public class ServerHub : Hub
    {
        public override async Task OnConnectedAsync()
        {
            await base.OnConnectedAsync();
            // The connection is registered with an empty user id until the client calls BindUserId
            // with a real one.
            UserConnectionManager.AddUserConnection(Context.ConnectionId, string.Empty);

            //推送消息通知 给所有连接客户端
            await Clients.All.SendAsync("OnlineCount", UserConnectionManager.Count);

            //推送消息通知 给单个
            await Clients.Caller.SendAsync("OnConnected");
        }


        public override async Task OnDisconnectedAsync(Exception? exception)
        {
            await base.OnDisconnectedAsync(exception);

            UserConnectionManager.RemoveUserConnection(Context.ConnectionId);
            await Clients.All.SendAsync("OnlineCount", UserConnectionManager.Count);


            // This runs after the connection is removed and the new count is sent, so its outcome
            // cannot hold back the count update.
            await OfflineUser();
        }



        private async Task OfflineUser()
        {
            try
            {
                // These values come from UploadUserInfo on this same connection. Any exception
                // from a lookup or from the service call is swallowed, so disconnect handling
                // still completes.
                var empID = Context.Items["EmpID"]?.ToString();
                var stationIp = Context.Items["StationIp"]?.ToString();
                var stationType = Context.Items["StationType"]?.ToString();


                var employeesServices = App.GetRequiredService<IEmployeesServices>();
                await employeesServices.OfflineUser(empID, stationIp, stationType);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 上传用户信息
        /// </summary>
        /// <returns></returns>
        public Task UploadUserInfo(string empID, string stationIp, string stationType)
        {
            Context.Items["EmpID"] = empID;
            Context.Items["StationIp"] = stationIp;
            Context.Items["StationType"] = stationType;

            return Task.CompletedTask;
        }


        public Task BindUserId(string userId)
        {
            UserConnectionManager.AddUserConnection(Context.ConnectionId, userId);
            return Task.CompletedTask;
        }
    }
}
