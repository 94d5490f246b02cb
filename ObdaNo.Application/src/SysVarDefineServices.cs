/*
 * Stores system variables as rows keyed by group and name, and keeps an injected SystemConfig
 * object in step with them. MapToSystemConfig loads every row and pushes each one through
 * SyncSingleConfig, which decrypts the row and copies its value into the matching typed property.
 * AddOrUpdate writes one row, applies the same per-row sync, then broadcasts the whole config to
 * every client through the ServerHub context. System_AuthorKey values are encrypted by Encrypt
 * before storage and turned back into plain text by Decrypt when they go to SystemConfig or to
 * Read's caller. Other endpoints page, list, filter and delete rows.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Application;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.SignalRs.Server;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion.DataEncryption;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using SqlSugar;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application
{
    public class SysVarDefineServices : BaseServices<SysVarDefine>, ISysVarDefineServices, ITransient, IDynamicApiController
    {
        /// <summary>
        /// SyncSingleConfig mutates this object in place. MapToSystemConfig returns this same
        /// instance, and AddOrUpdate broadcasts it.
        /// </summary>
        private SystemConfig systemConfig;
        private ICommonServices commonServices;
        private ISysLogServices sysLogServices;
        /// <summary>
        /// Lets this service push messages to ServerHub clients from outside a hub call, as the
        /// OnSystemConfigChanged broadcast does.
        /// </summary>
        private IHubContext<ServerHub> hubContext;
        public SysVarDefineServices(ISysVarDefineRepository sysVarDefineRepository, SystemConfig systemConfig, ICommonServices commonServices, ISysLogServices sysLogServices, IHubContext<ServerHub> hubContext) : base(sysVarDefineRepository)
        {
            this.systemConfig = systemConfig;
            this.commonServices = commonServices;
            this.sysLogServices = sysLogServices;
            this.hubContext = hubContext;
        }


        /// <summary>
        /// Pages through the table so a caller can copy it in chunks of pageSize, which is 500 by
        /// default. Rows are returned without Decrypt.
        /// </summary>
        public async Task<ResultDto<PageModel<SysVarDefine>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // Ordering by the unique Id keeps the row order stable, so consecutive pages neither
            // skip nor repeat rows.
            var res = await QueryPage(page: pageIndex, pageSize: pageSize, orderResolveFileds: "Id");
            return Success(res);
        }

        /// <summary>
        /// Hidden from the dynamic API. Rows are applied in query order, so if two rows give the
        /// same Key(), the later one wins. Keys with no case leave their property unchanged.
        /// </summary>
        [NonAction]
        public async Task<SystemConfig> MapToSystemConfig()
        {
            var systemSysVarDefin = await Query();
            foreach (var m in systemSysVarDefin)
            {
                SyncSingleConfig(m);
            }
            return systemConfig;
        }


        [NonAction]
        private void SyncSingleConfig(SysVarDefine sysVarDefine)
        {
            Decrypt(sysVarDefine);
            switch (sysVarDefine.Key())
            {
                case "System_AuthorKey":
                    systemConfig.System_AuthorKey = sysVarDefine.VarValue;
                    break;
                case "System_AuthorKey4":
                    systemConfig.System_AuthorKey4 = sysVarDefine.VarValue;
                    break;
                case "System_AuthorKey5":
                    systemConfig.System_AuthorKey5 = sysVarDefine.VarValue;
                    break;
                case "System_CompanyName":
                    systemConfig.System_CompanyName = sysVarDefine.VarValue;
                    break;
                case "System_SoftWareName":
                    systemConfig.System_SoftWareName = sysVarDefine.VarValue;
                    break;
                case "System_DBVersion":
                    systemConfig.System_DBVersion = sysVarDefine.VarValue;
                    break;
                case "System_CanMakeMutiDoorCard":
                    systemConfig.System_CanMakeMutiDoorCard = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_ReIssueAbortOld":
                    systemConfig.System_ReIssueAbortOld = sysVarDefine.VarValue.ToBool();
                    break;
                case "RoomStatus_RefreshDelay":
                    systemConfig.RoomStatus_RefreshDelay = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_EnableNetLock":
                    systemConfig.System_EnableNetLock = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_DelayTimeToEmpty":
                    systemConfig.System_DelayTimeToEmpty = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_EnableUserModifyCheckInTime":
                    systemConfig.System_EnableUserModifyCheckInTime = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_BuildingCodeLen":
                    systemConfig.System_BuildingCodeLen = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_LayerCodeLen":
                    systemConfig.System_LayerCodeLen = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_RoomCodeLen":
                    systemConfig.System_RoomCodeLen = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_AutoRoomCodeLen":
                    systemConfig.System_AutoRoomCodeLen = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_WorkStationCount":
                    systemConfig.System_WorkStationCount = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_DefStayDay":
                    systemConfig.System_DefStayDay = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_AutoSwichCheckIn":
                    systemConfig.System_AutoSwichCheckIn = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_AutoSwichCheckInTime":
                    systemConfig.System_AutoSwichCheckInTime = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_MaxStayDay":
                    systemConfig.System_MaxStayDay = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_DefOutTime":
                    systemConfig.System_DefOutTime = sysVarDefine.VarValue.ToTimeOnly();
                    break;
                case "System_EnableAutoCheckOut":
                    systemConfig.System_EnableAutoCheckOut = sysVarDefine.VarValue.ToBool();
                    break;
                case "DB_ShowBakDlgOnClose":
                    systemConfig.DB_ShowBakDlgOnClose = sysVarDefine.VarValue.ToBool();
                    break;
                case "DB_AutoBackupDB":
                    systemConfig.DB_AutoBackupDB = sysVarDefine.VarValue.ToBool();
                    break;
                case "DB_AutoBackupTime":
                    systemConfig.DB_AutoBackupTime = sysVarDefine.VarValue.ToTimeOnly();
                    break;
                case "DB_BackupFileCount":
                    systemConfig.DB_BackupFileCount = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "DB_BackupFileFoder":
                    systemConfig.DB_BackupFileFoder = sysVarDefine.VarValue;
                    break;
                case "System_DefStayHour":
                    systemConfig.System_DefStayHour = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_MaxStayHour":
                    systemConfig.System_MaxStayHour = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_IDDateSepTime":
                    systemConfig.System_IDDateSepTime = sysVarDefine.VarValue.ToTimeOnly();
                    break;
                case "System_NoonNightRoomStart":
                    systemConfig.System_NoonNightRoomStart = sysVarDefine.VarValue.ToTimeOnly();
                    break;
                case "System_NoonNightRoomEnd":
                    systemConfig.System_NoonNightRoomEnd = sysVarDefine.VarValue.ToTimeOnly();
                    break;
                case "System_NoonNighCheckOut":
                    systemConfig.System_NoonNighCheckOut = sysVarDefine.VarValue.ToTimeOnly();
                    break;
                // This key feeds the HSJCloud_RefreshDelay property. The switch label and the
                // property name differ, so a rename must update both.
                case "MELNOLIACloud_RefreshDelay":
                    systemConfig.HSJCloud_RefreshDelay = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_GuestCardCanOpenDBLock":
                    systemConfig.System_GuestCardCanOpenDBLock = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_EarlyWarningLongRenting":
                    systemConfig.System_EarlyWarningLongRenting = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_EarlyWarningLongRentingDays":
                    systemConfig.System_EarlyWarningLongRentingDays = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_ShowReplaceNo":
                    systemConfig.System_ShowReplaceNo = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_UseArea":
                    systemConfig.System_UseArea = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_UseElevator":
                    systemConfig.System_UseElevator = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_DefCalcPriceType":
                    systemConfig.System_DefCalcPriceType = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_GuestCardOpenExtRooms":
                    systemConfig.System_GuestCardOpenExtRooms = sysVarDefine.VarValue.ToBool();
                    break;
                case "RoomStatus_EmptyRoomColor":
                    systemConfig.RoomStatus_EmptyRoomColor = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "RoomStatus_CheckinedRoomColor":
                    systemConfig.RoomStatus_CheckinedRoomColor = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "RoomStatus_RepairingRoomColor":
                    systemConfig.RoomStatus_RepairingRoomColor = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "RoomStatus_DirtyRoomColor":
                    systemConfig.RoomStatus_DirtyRoomColor = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "RoomStatus_ReservedRoomColor":
                    systemConfig.RoomStatus_ReservedRoomColor = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_CanLostGuestCard":
                    systemConfig.System_CanLostGuestCard = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_IssueCardMode":
                    systemConfig.System_IssueCardMode = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_CanCheckInNoCard":
                    systemConfig.System_CanCheckInNoCard = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_CanCuxConsumeType":
                    systemConfig.System_CanCuxConsumeType = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_EnablePMSOrder":
                    systemConfig.System_EnablePMSOrder = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_HandSimPswd":
                    systemConfig.System_HandSimPswd = sysVarDefine.VarValue;
                    break;
                case "System_DefaultGuestCardCountOneRoom":
                    systemConfig.System_DefaultGuestCardCountOneRoom= sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_CanAutoOverwriteGuestCard":
                    systemConfig.System_CanAutoOverwriteGuestCard = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_EnableExtendLayerCard":
                    systemConfig.System_EnableExtendLayerCard = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_SetSummerTime":
                    systemConfig.System_SetSummerTime = sysVarDefine.VarValue.ToBool();
                    break;
                case "System_SummerTimeStart":
                    systemConfig.System_SummerTimeStart = sysVarDefine.VarValue;
                    break;
                case "System_SummerTimeEnd":
                    systemConfig.System_SummerTimeEnd = sysVarDefine.VarValue;
                    break;
                case "System_UpdateSource":
                    systemConfig.System_UpdateSource = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_ReaderType":
                    systemConfig.System_ReaderType = sysVarDefine.VarValue.ToInt(0);
                    break;
                case "System_CompanyId":
                    systemConfig.System_CompanyId = sysVarDefine.VarValue;
                    break;
            }
        }


        /// <summary>
        /// Looks up one row by GroupID and VarName, the same pair AddOrUpdate uses as its key. A
        /// null argument, or an empty group or name, fails before the database is queried, and the
        /// argument is echoed back in failure results. The row that is found is decrypted before it
        /// is returned.
        /// </summary>
        public async Task<ResultDto<SysVarDefine>> Read(SysVarDefine sysVarDefine)
        {
            if (sysVarDefine.IsNull() || sysVarDefine.GroupID.IsNullOrEmpty() || sysVarDefine.VarName.IsNullOrEmpty())
            {
                return Fail<SysVarDefine>(L.Text["参数异常"], sysVarDefine);
            }

            var varDefine = await Single(sys => sys.GroupID == sysVarDefine.GroupID
                                                               && sys.VarName == sysVarDefine.VarName);
            if (varDefine is null)
            {
                return Fail<SysVarDefine>(L.Text["记录不存在"], sysVarDefine);
            }
            Decrypt(varDefine);
            return Success<SysVarDefine>(varDefine);
        }

        /// <summary>
        /// Returns the whole table unpaged and without Decrypt.
        /// </summary>
        public async Task<ResultDto<List<SysVarDefine>>> SyncData()
        {
            var systemSysVarDefine = await Query();
            return Success<List<SysVarDefine>>(systemSysVarDefine);
        }

        /// <summary>
        /// Inserts or updates one row, matched on GroupID plus VarName. Both branches encrypt the
        /// row, write it, call SyncSingleConfig (which decrypts the same object) and broadcast. A
        /// failed write returns early, so neither SystemConfig nor the clients see the change.
        /// </summary>
        public async Task<ResultDto<int>> AddOrUpdate(SysVarDefine sysVarDefine)
        {
            if (sysVarDefine.IsNull() || sysVarDefine.GroupID.IsNullOrEmpty() || sysVarDefine.VarName.IsNullOrEmpty())
            {
                return Fail<int>(L.Text["参数异常"], 0);
            }


            var dbSysVarDefine = await Single(sys => sys.GroupID == sysVarDefine.GroupID
                                                          && sys.VarName == sysVarDefine.VarName);
            if (dbSysVarDefine is null)
            {
                // The caller's object itself becomes the new row, so its CreateUser, CreateTime
                // and VarValue are changed in place.
                dbSysVarDefine = sysVarDefine;
                dbSysVarDefine.CreateUser = commonServices.GetUserId();
                dbSysVarDefine.CreateTime = DateTime.Now;
                Encrypt(dbSysVarDefine);
                var id = await Add(dbSysVarDefine);

                // Add is expected to return the new identity. Zero or below counts as failure, and
                // that id is returned as the data.
                if (id <= 0)
                {
                    return Fail<int>(L.Text["新增失败"], id);
                }

                SyncSingleConfig(dbSysVarDefine);
                // The complete SystemConfig is sent rather than only the changed key, so every
                // client receives the full current settings object.
                await hubContext.Clients.All.SendAsync("OnSystemConfigChanged", systemConfig);

                return Success<int>(id, msg: L.Text["新增成功"]);
            }
            else
            {
                // For an existing row, only VarValue and Remark are compared and copied, and other
                // fields on the incoming object are ignored. If neither differs, nothing is
                // written or broadcast, and the existing Id is returned as a success.
                if (dbSysVarDefine.VarValue == sysVarDefine.VarValue && dbSysVarDefine.Remark == sysVarDefine.Remark)
                {
                    return Success<int>(dbSysVarDefine.Id, msg: L.Text["配置未发生变化,无需更新"]);
                }
                dbSysVarDefine.VarValue = sysVarDefine.VarValue;
                dbSysVarDefine.Remark = sysVarDefine.Remark;
                dbSysVarDefine.UpdateUser = commonServices.GetUserId();
                dbSysVarDefine.UpdateTime = DateTime.Now;
                // Encrypt runs after the new value is copied in, so for System_AuthorKey the
                // stored row holds the encrypted form.
                Encrypt(dbSysVarDefine);

                var update = await Update(dbSysVarDefine);
                if (!update)
                {
                    return Fail<int>(L.Text["更新失败"], dbSysVarDefine.Id);
                }


                SyncSingleConfig(dbSysVarDefine);
                await hubContext.Clients.All.SendAsync("OnSystemConfigChanged", systemConfig);

                return Success<int>(dbSysVarDefine.Id, msg: L.Text["更新成功"]);
            }
        }

        /// <summary>
        /// A second endpoint name that behaves exactly like AddOrUpdate, including inserting a row
        /// when none matches.
        /// </summary>
        public async Task<ResultDto<int>> UpdateX(SysVarDefine sysVarDefine)
        {
            return await AddOrUpdate(sysVarDefine);
        }


        /// <summary>
        /// Only the System_AuthorKey entry is encrypted, and null or empty values are left alone.
        /// The key string passed here must match the one in Decrypt, or stored values cannot be
        /// read back.
        /// </summary>
        private static void Encrypt(SysVarDefine sysVarDefine)
        {
            if (sysVarDefine.VarValue.IsNullOrEmpty()) { return; }

            if (sysVarDefine.Key() == "System_AuthorKey")
            {
                sysVarDefine.VarValue = DESEncryption.Encrypt(sysVarDefine.VarValue, "SysVarDefine", false);
            }
        }

        /// <summary>
        /// Reverses Encrypt for the same entry. A value that fails to decrypt becomes null instead
        /// of throwing, so SyncSingleConfig and Read still complete.
        /// </summary>
        private static void Decrypt(SysVarDefine sysVarDefine)
        {
            if (sysVarDefine.VarValue.IsNullOrEmpty()) { return; }

            if (sysVarDefine.Key() == "System_AuthorKey")
            {
                try
                {
                    sysVarDefine.VarValue = DESEncryption.Decrypt(sysVarDefine.VarValue, "SysVarDefine", false);
                }
                catch (Exception)
                {
                    sysVarDefine.VarValue = null;
                }
            }
        }

        public async Task<ResultDto<List<SysVarDefine>>> GetLMSInterface()
        {
            // Selects System-group rows whose name starts with AuthorKey and whose remark carries
            // the LMSInterface: prefix. Values are returned without Decrypt.
            var lmsInterfaces = await Query(s => s.GroupID == "System" && s.VarName.StartsWith("AuthorKey") && s.Remark != null && s.Remark.StartsWith("LMSInterface:"));
            foreach (var lms in lmsInterfaces)
            {
                // The prefix is stripped, ignoring case, only on the returned objects, so callers
                // get the rest of the remark text. Nothing is saved back to the table.
                lms.Remark = lms.Remark?.Replace("LMSInterface:", "", StringComparison.OrdinalIgnoreCase);
            }
            return Success<List<SysVarDefine>>(lmsInterfaces);
        }

        /// <summary>
        /// Deletes a row by primary key. A missing id fails without touching the table, and the
        /// audit entry, carrying the deleted entity, is written only after a successful delete.
        /// This method leaves SystemConfig and connected clients unchanged.
        /// </summary>
        public async Task<ResultDto<bool>> Delete(int id)
        {
            var sysVarDefine = await QueryById(id);
            if (sysVarDefine.IsNull())
            {
                return Fail<bool>(L.Text["记录不存在,删除失败"], false);
            }

            var result = await Delete(sysVarDefine);
            if (!result)
            {
                return Fail<bool>(L.Text["删除记录失败"], false);
            }

            await sysLogServices.AuditDelete(nameof(SysVarDefineServices), sysVarDefine);
            return Success(true);
        }
    }
}
