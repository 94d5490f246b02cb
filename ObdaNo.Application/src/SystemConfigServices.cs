/*
 * Keeps the application-wide settings in one injected SystemConfig object: it fills it at start-up
 * and saves edited settings back as stored variables. InitSystemConfig loads the stored variables,
 * reads the function switch rows and app configuration keys, seeds empty base tables, and sets
 * IsInitiated last. GetSystemConfig runs that initialization lazily on its first call and then
 * hands back the same object. UpdateSystemConfig takes a process-wide lock, checks operator
 * permission and the NoonNight time window, then writes each setting as a "System" group variable.
 * UpdateSystemConfig writes only to storage, so the in-memory object changes only when
 * initialization runs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos.SysVarDefine;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion;
using Furion.DynamicApiController;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Microsoft.AspNetCore.Mvc;

namespace ObdaNo.Application
{
    /// <summary>
    ///     系统配置服务类
    /// </summary>
    public class SystemConfigServices : BaseServices<SystemConfig>, ISystemConfigServices
    {
        /// <summary>
        /// Static, so one permit is shared by every instance in the process, and UpdateSystemConfig
        /// calls run one at a time even across service instances.
        /// </summary>
        private static readonly SemaphoreSlim Semaphore = new(1, 1);

        /// <summary>
        /// All in-memory settings are read from and written to this instance, and GetSystemConfig
        /// passes this same instance to Success on each call.
        /// </summary>
        private readonly SystemConfig _systemConfig;
        private readonly ISysVarDefineServices _sysVarDefineServices;
        private readonly ISysOperatorPowerServices _sysOperatorPowerServices;
        private readonly ISysFunctionsServices _systemsFunctionsServices;
        private readonly IPaperTypeServices _paperTypeServices;
        /// <summary>
        /// Its Items supply the initial PaperType rows when the paper type table is empty and the
        /// ID type table is in use.
        /// </summary>
        private readonly IDType _idType;
        private readonly IDepartmentServices _departmentServices;
        private readonly ICardConsumeTypeServices _cardConsumeTypeServices;
        private readonly IRoomTypeServices _roomTypeServices;
        /// <summary>
        /// Its enabled Items supply the initial RoomType rows when the room type table is empty.
        /// </summary>
        private readonly DefRoomType _defRoomType;
        private readonly IServerInfoServices _serverInfoServices;

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="systemConfig"></param>
        /// <param name="sysVarDefineServices"></param>
        /// <param name="sysOperatorPowerServices"></param>
        /// <param name="systemsFunctionsServices"></param>
        /// <param name="paperTypeServices"></param>
        /// <param name="idType"></param>
        /// <param name="departmentServices"></param>
        /// <param name="cardConsumeTypeServices"></param>
        /// <param name="roomTypeServices"></param>
        /// <param name="defRoomType"></param>
        /// <param name="serverInfoServices"></param>
        public SystemConfigServices(SystemConfig systemConfig, ISysVarDefineServices sysVarDefineServices,
            ISysOperatorPowerServices sysOperatorPowerServices, ISysFunctionsServices systemsFunctionsServices,
            IPaperTypeServices paperTypeServices, IDType idType, IDepartmentServices departmentServices,
            ICardConsumeTypeServices cardConsumeTypeServices, IRoomTypeServices roomTypeServices,
            DefRoomType defRoomType, IServerInfoServices serverInfoServices)
        {
            // The constructor only stores its dependencies; all loading waits for
            // InitSystemConfig.
            _systemConfig = systemConfig;
            _sysVarDefineServices = sysVarDefineServices;
            _sysOperatorPowerServices = sysOperatorPowerServices;
            _systemsFunctionsServices = systemsFunctionsServices;
            _paperTypeServices = paperTypeServices;
            _idType = idType;
            _departmentServices = departmentServices;
            _cardConsumeTypeServices = cardConsumeTypeServices;
            _roomTypeServices = roomTypeServices;
            _defRoomType = defRoomType;
            _serverInfoServices = serverInfoServices;
        }

        /// <summary>
        ///     初始化系统配置
        /// </summary>
        [NonAction]
        public async Task<ResultDto> InitSystemConfig()
        {

            // 初始化服务器配置
            await _sysVarDefineServices.MapToSystemConfig();

            // All function rows are loaded once, and each flag below takes the first row whose
            // FuncID matches; if no row matches, the `?.` leaves the flag null rather than false.
            var systemsFunctions = await _systemsFunctionsServices.Query();
            _systemConfig.EnableNecCard = systemsFunctions.FirstOrDefault(sf => sf.FuncID == (int)ESysFuncID.C21)?.Enabled;
            _systemConfig.UseFloorTable = systemsFunctions.FirstOrDefault(sf => sf.FuncID == (int)ESysFuncID.C54)?.Enabled;
            _systemConfig.EnableBakGuestCard = systemsFunctions.FirstOrDefault(sf => sf.FuncID == (int)ESysFuncID.C36)?.Enabled;
            _systemConfig.EnableQryOughtToOut = systemsFunctions.FirstOrDefault(sf => sf.FuncID == (int)ESysFuncID.C66)?.Enabled;
            _systemConfig.EnableQryOutWithoutCard = systemsFunctions.FirstOrDefault(sf => sf.FuncID == (int)ESysFuncID.C33)?.Enabled;
            _systemConfig.EnableQryOperatorReport = systemsFunctions.FirstOrDefault(sf => sf.FuncID == (int)ESysFuncID.C32)?.Enabled;
            _systemConfig.EnableMutiLan = systemsFunctions.FirstOrDefault(sf => sf.FuncID == (int)ESysFuncID.C73)?.Enabled;
            
            // The C52 row acts as a gate on the consume-type setting that is already on the
            // object.
            var breakfast = systemsFunctions.FirstOrDefault(sf => sf.FuncID == (int)ESysFuncID.C52);
            // The setting stays true only when it was already true and a C52 row exists with
            // Enabled true; for example, stored true with C52 disabled becomes false, and a stored
            // null becomes false whatever C52 holds.
            _systemConfig.System_CanCuxConsumeType = breakfast is { Enabled: true } && _systemConfig.System_CanCuxConsumeType is true;
            
            RefreshSystemConfig();
            // The key text goes through ToInt with fallback 0, so non-numeric text is tested as 0;
            // the enum conversion must also succeed for the value to be used.
            if (App.Configuration["AppRunMode"] is { } mode &&
                ExtendNumber.ToEnum(ExtendString.ToInt(mode, 0), out AppRunMode runMode))
            {
                _systemConfig.AppRunMode = runMode;
            }
            else
            {
                // A missing key or a failed conversion both fall back to the enum's default value,
                // so a previous run mode is never kept.
                _systemConfig.AppRunMode = default(AppRunMode);
            }

            if (App.Configuration["CheckDateValid"] is { } checkDateValid)
            {
                // A present key is converted with ToBool; only a missing key takes the explicit
                // false below.
                _systemConfig.CheckDateValid = ExtendObject.ToBool(checkDateValid);
            }
            else
            {
                _systemConfig.CheckDateValid = false;
            }
            
            // Unlike CheckDateValid, a missing key leaves MustUseReader at whatever value the
            // object already holds.
            if (App.Configuration["MustUseReader"] is { } mustUseReader)
            {
                _systemConfig.MustUseReader = ExtendObject.ToBool(mustUseReader);
            }

            // A missing key leaves the existing ObdanoCloudServer value unchanged.
            if (App.Configuration["ObdanoCloudServer"] is { } obdanoCloudServer)
            {
                _systemConfig.ObdanoCloudServer = obdanoCloudServer;
            }
            // An absent key gives the extension "chm"; a key that is present is used as written.
            _systemConfig.HelpFileExName = App.Configuration["HelpFileExName"] ?? "chm";

            // This runs after the values above are set because it reads UseIDTypeTable,
            // System_CompanyName and AppRunMode from the object.
            await InitBaseTables();
            _systemConfig.LocalIp = _serverInfoServices.GetFirstIp();
            _systemConfig.LocalPort = _serverInfoServices.GetPort();
            // Set only after every earlier step completes; if any step throws, the flag stays
            // false and the next GetSystemConfig call runs the whole initialization again.
            _systemConfig.IsInitiated = true;
            return Success("");
        }

        /// <summary>
        ///     初始化系统基础表
        /// </summary>
        [NonAction]
        private async Task InitBaseTables()
        {
            // Paper types are seeded only when this flag is exactly true and the table has no
            // rows, so rows that already exist are never altered here.
            if (_systemConfig.UseIDTypeTable == true)
            {
                if (await _paperTypeServices.Count() == 0)
                {
                    // Each ID type item becomes one PaperType, and its TypeName is used for both
                    // the code and the name.
                    List<PaperType> paperTypes = _idType.Items.Select(item => new PaperType
                    {
                        TypeCode = item.TypeName,
                        TypeName = item.TypeName
                    }).ToList();

                    await _paperTypeServices.Add(paperTypes);
                }
            }

            // Row 55 is kept equal to UseIDTypeTable, null included; for example, a null flag and
            // Enabled false differ, so the row is saved with Enabled null.
            var func55 = await _systemsFunctionsServices.QueryById(55);
            if (func55.IsNotNull())
            {
                if (func55?.Enabled != _systemConfig.UseIDTypeTable)
                {
                    // Tracking is called on the entity before the field change and Update, in the
                    // same order as the other rows edited here.
                    _systemsFunctionsServices.Tracking(func55);
                    func55!.Enabled = _systemConfig.UseIDTypeTable;
                    await _systemsFunctionsServices.Update(func55);
                }
            }

            // Row 36 is set to enabled on every initialization whenever it exists and is not
            // already true.
            var func36 = await _systemsFunctionsServices.QueryById(36);
            if (func36.IsNotNull())
            {
                if (func36?.Enabled != true)
                {
                    _systemsFunctionsServices.Tracking(func36);
                    func36!.Enabled = true;
                    await _systemsFunctionsServices.Update(func36);
                }
            }

            // Department 1 takes the company name; a null company name is stored as "", so a
            // department already named "" is still compared against null, differs, and is saved
            // again.
            var department = await _departmentServices.Single(d => d.DeptID == 1);
            if (department is { } && department.DeptName != _systemConfig.System_CompanyName)
            {
                _departmentServices.Tracking(department);
                department.DeptName = _systemConfig.System_CompanyName ?? "";
                await _departmentServices.Update(department);
            }

            // Only an empty consume-type table gets one default entry: type code 1, a localized
            // "Breakfast" name, amount 0 and a 06:30 to 08:30 window.
            if (await _cardConsumeTypeServices.Count() == 0)
            {
                var consumeType = new CardConsumeType
                {
                    TypeCode = (byte)1,
                    ConsumeName = L.Text["Breakfast"],
                    Enabled = true,
                    DefaultAmount = 0,
                    StartTime = TimeOnly.Parse("06:30"),
                    EndTime = TimeOnly.Parse("08:30"),
                    CardInvalidAtTimeToday = true,
                };
                await _cardConsumeTypeServices.Add(consumeType);
            }

            // Room types are seeded only into an empty table, one row per enabled default item,
            // each with price 0.
            if (await _roomTypeServices.Count() == 0)
            {
                List<RoomType> roomTypes = _defRoomType.Items.Where(item => item.Enabled).Select(item => new RoomType
                {
                    TypeName = item.TypeName,
                    RoomPrice = 0
                }).ToList();

                await _roomTypeServices.Add(roomTypes);
            }

            // 重置部分功能为默认状态
            await _systemsFunctionsServices.Update(func => new ObdaNo.Domain.Model.Entities.SysFunctions
            {
                Enabled = true
            }, func => func.FuncID == (int)ESysFuncID.C33 || func.FuncID == (int)ESysFuncID.C66);

            // C68, C69, C70, C71 and C74 are enabled when the run mode is Dev or Release and
            // disabled in any other mode. This runs after InitSystemConfig has copied the C33 and
            // C66 flags, so those in-memory flags keep their earlier values until the next
            // initialization even though the bulk update before this one enabled both rows.
            await _systemsFunctionsServices.Update(func => new ObdaNo.Domain.Model.Entities.SysFunctions
            {
                Enabled = (_systemConfig.AppRunMode == AppRunMode.Dev || _systemConfig.AppRunMode == AppRunMode.Release)
            }, func => func.FuncID == (int)ESysFuncID.C68 || func.FuncID == (int)ESysFuncID.C69 ||
                       func.FuncID == (int)ESysFuncID.C70 || func.FuncID == (int)ESysFuncID.C71 ||
                       func.FuncID == (int)ESysFuncID.C74);
        }

        /// <summary>
        ///     获取系统配置
        /// </summary>
        /// <param name="getConfigDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<SystemConfig>> GetSystemConfig(GetConfigDto? getConfigDto)
        {
            // This is the lazy first-use initialization; nothing here stops two concurrent first
            // calls from both running it.
            if (!_systemConfig.IsInitiated)
            {
                await InitSystemConfig();
            }

            // A null dto or a null IsRefresh counts as false, so the refresh runs only on an
            // explicit true.
            if (getConfigDto?.IsRefresh ?? false)
            {
                RefreshSystemConfig();
            }

            return Success(_systemConfig);
        }

        /// <summary>
        ///     更新系统配置
        /// </summary>
        /// <param name="updateSystemConfig"></param>
        /// <returns></returns>
        public async Task<ResultDto> UpdateSystemConfig(SystemConfig updateSystemConfig)
        {
            try
            {
                // The wait sits inside the try so that the finally releases the permit on every
                // return path below, early failures included.
                await Semaphore.WaitAsync();

                // The C04 permission is checked after the lock is taken; a failed check returns
                // its errors, and the finally still releases the lock.
                var checkPowerRst = await _sysOperatorPowerServices.CheckPower((int)ESysFuncID.C04);
                if (!checkPowerRst.Succeeded) return Fail(checkPowerRst.Errors!);

                // Start must be strictly before End, and End strictly before CheckOut. If any of
                // these nullable values is null, the comparison is false and the check passes; the
                // later .Value read then throws, and the catch turns that into a Fail result.
                if (updateSystemConfig.System_NoonNightRoomStart >= updateSystemConfig.System_NoonNightRoomEnd)
                    return Fail(L.Text["午夜房起始时间不能大于午夜房结束时间"]);
                if (updateSystemConfig.System_NoonNightRoomEnd >= updateSystemConfig.System_NoonNighCheckOut)
                    return Fail(L.Text["午夜房退房时间不能小于午夜房结束时间"]);

                //午夜房起始时间不可超过6小时
                if ((updateSystemConfig.System_NoonNightRoomEnd - updateSystemConfig.System_NoonNightRoomStart) >
                    TimeSpan.FromMinutes(360))
                {
                    // The Start to End span may be at most 360 minutes: Start 00:00 with End 06:00
                    // passes, and End 06:01 is rejected. The strict ordering checks above already
                    // reject a window such as 22:00 to 05:00.
                    return Fail(L.Text["午夜房起始结束时间不能超过6小时"]);
                }

                //午夜房使用时间不可超过20小时
                if ((updateSystemConfig.System_NoonNighCheckOut - updateSystemConfig.System_NoonNightRoomStart) >
                    TimeSpan.FromMinutes(1200))
                {
                    // The Start to CheckOut span may be at most 1200 minutes: Start 00:00 with
                    // CheckOut 20:00 passes, and 20:01 is rejected.
                    return Fail(L.Text["午夜房使用时间不能超过过20小时"]);
                }

                // Each setting is one AddOrUpdate in group "System", named after the property
                // without its System_ prefix. The calls run in sequence and nothing here rolls
                // back earlier writes, so an exception partway leaves the settings written before
                // it stored.
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "CompanyName",
                    VarValue = updateSystemConfig.System_CompanyName,
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "SoftWareName",
                    VarValue = updateSystemConfig.System_SoftWareName,
                    Remark = ""
                });
                // Boolean and numeric settings are stored through ToString; a nullable value with
                // no value gives "".
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "CanMakeMutiDoorCard",
                    VarValue = updateSystemConfig.System_CanMakeMutiDoorCard.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "EnableNetLock",
                    VarValue = updateSystemConfig.System_EnableNetLock.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "UseArea",
                    VarValue = updateSystemConfig.System_UseArea.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "UseElevator",
                    VarValue = updateSystemConfig.System_UseElevator.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "DelayTimeToEmpty",
                    VarValue = updateSystemConfig.System_DelayTimeToEmpty.ToString(),
                    Remark = ""
                });
                // Only this variable carries a non-empty Remark, and it is stored along with the
                // value.
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "IssueCardMode",
                    VarValue = updateSystemConfig.System_IssueCardMode.ToString(),
                    Remark = "0=AbortOldGuestCard"
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "DefStayDay",
                    VarValue = updateSystemConfig.System_DefStayDay.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "MaxStayDay",
                    VarValue = updateSystemConfig.System_MaxStayDay.ToString(),
                    Remark = ""
                });
                // Time settings are stored as 24-hour "HH:mm" text; a null value throws at .Value,
                // and the catch turns that into a Fail result.
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "DefOutTime",
                    VarValue = updateSystemConfig.System_DefOutTime!.Value.ToString("HH:mm"),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "DefStayHour",
                    VarValue = updateSystemConfig.System_DefStayHour.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "MaxStayHour",
                    VarValue = updateSystemConfig.System_MaxStayHour.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "EnableUserModifyCheckInTime",
                    VarValue = updateSystemConfig.System_EnableUserModifyCheckInTime.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "EnableAutoCheckOut",
                    VarValue = updateSystemConfig.System_EnableAutoCheckOut.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "AutoSwichCheckIn",
                    VarValue = updateSystemConfig.System_AutoSwichCheckIn.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "AutoSwichCheckInTime",
                    VarValue = updateSystemConfig.System_AutoSwichCheckInTime.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "CanLostGuestCard",
                    VarValue = updateSystemConfig.System_CanLostGuestCard.ToString(),
                    Remark = ""
                });
                // Stored in the same "HH:mm" form as the other time settings; this one has no
                // ordering check.
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "IDDateSepTime",
                    VarValue = updateSystemConfig.System_IDDateSepTime!.Value.ToString("HH:mm"),
                    Remark = ""
                });
                // These three times passed the ordering and span checks above and are stored as
                // "HH:mm".
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "NoonNightRoomStart",
                    VarValue = updateSystemConfig.System_NoonNightRoomStart!.Value.ToString("HH:mm"),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "NoonNightRoomEnd",
                    VarValue = updateSystemConfig.System_NoonNightRoomEnd!.Value.ToString("HH:mm"),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "NoonNighCheckOut",
                    VarValue = updateSystemConfig.System_NoonNighCheckOut!.Value.ToString("HH:mm"),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "GuestCardCanOpenDBLock",
                    VarValue = updateSystemConfig.System_GuestCardCanOpenDBLock.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "ShowReplaceNo",
                    VarValue = updateSystemConfig.System_ShowReplaceNo.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "CanCheckInNoCard",
                    VarValue = updateSystemConfig.System_CanCheckInNoCard.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "GuestCardOpenExtRooms",
                    VarValue = updateSystemConfig.System_GuestCardOpenExtRooms.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "ReIssueAbortOld",
                    VarValue = updateSystemConfig.System_ReIssueAbortOld.ToString(),
                    Remark = ""
                });
                // Saved as the caller entered it; at the next initialization it becomes true only
                // if the C52 row is also enabled.
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "CanCuxConsumeType",
                    VarValue = updateSystemConfig.System_CanCuxConsumeType.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "EarlyWarningLongRenting",
                    VarValue = updateSystemConfig.System_EarlyWarningLongRenting.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "EarlyWarningLongRentingDays",
                    VarValue = updateSystemConfig.System_EarlyWarningLongRentingDays.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "DefaultGuestCardCountOneRoom",
                    VarValue = updateSystemConfig.System_DefaultGuestCardCountOneRoom.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "CanAutoOverwriteGuestCard",
                    VarValue = updateSystemConfig.System_CanAutoOverwriteGuestCard.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "EnableExtendLayerCard",
                    VarValue = updateSystemConfig.System_EnableExtendLayerCard.ToString(),
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "SetSummerTime",
                    VarValue = updateSystemConfig.System_SetSummerTime.ToString(),
                    Remark = ""
                });
                // The summer time start and end are strings and are stored exactly as given, with
                // no format check.
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "SummerTimeStart",
                    VarValue = updateSystemConfig.System_SummerTimeStart,
                    Remark = ""
                });
                await _sysVarDefineServices.AddOrUpdate(new SysVarDefine
                {
                    GroupID = "System",
                    VarName = "SummerTimeEnd",
                    VarValue = updateSystemConfig.System_SummerTimeEnd,
                    Remark = ""
                });
                // The database variables now hold the new settings, but _systemConfig itself is
                // not changed by this method.
                return Success();
            }
            catch (Exception e)
            {
                // Any exception from permission checking, time formatting or a store call is
                // logged in full, and only its message goes back in the Fail result.
                Serilog.Log.Error(e.ToString());
                return Fail(e.Message);
            }
            finally
            {
                // Runs on every exit path, including the early permission and validation returns,
                // so the single permit is handed back for the next update.
                Semaphore.Release();
            }
        }

        /// <summary>
        /// 刷新缓存中的系统配置
        /// </summary>
        [NonAction]
        public void RefreshSystemConfig()
        {
        }
    }
}
