/*
 * Manages employee accounts, which are also the operators who log into the system, on top of a
 * generic base service for the Employees table. Login, screen unlock, password change and the
 * password hint each look up the employee by EmpID and then check the password. For the first
 * three, the stored OptPSW is decrypted and compared with the plain text the caller sent. Login
 * also records the client workstation and marks the workstation and the employee online in one
 * transaction. Create, update, delete and permission changes first require the user-management
 * function power. They then write the employee row and three permission tables inside a
 * transaction, and write an audit entry after it commits. The three tables hold function, building
 * and consume-type rows, each keyed by OperatorID, which is the employee's EmpID.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Application.Contracts.Dtos.Employees;
using ObdaNo.Application.Contracts.Dtos.SysOperatorPower;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos.Employees;
using ObdaNo.Domain.Model.Entities;
using Furion.Localization;
using Infrastructure.Shared.Helpers;
using LockSDK.Api.Apis;
using Microsoft.Extensions.Localization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application
{
    /// <summary>
    /// 员工服务
    /// </summary>
    public class EmployeesServices : BaseServices<Employees>, IEmployeesServices
    {

        /// <summary>
        /// Each of the three power services holds per-operator rows keyed by OperatorID, which is
        /// the employee's EmpID rather than the numeric Id. GetAccess reads these rows, and
        /// UpdateAccess, the copy helpers and Delete rewrite them.
        /// </summary>
        private readonly ISysOperatorPowerServices _sysOperatorPowerServices;
        private readonly ISysFunctionsGroupServices _sysFunctionsGroupServices;
        private readonly ISysFunctionsServices _sysFunctionsServices;
        private readonly ISysOperatorBuildingPowerServices _sysOperatorBuildingPowerServices;
        private readonly IBuildingServices _buildingServices;
        private readonly ISysCardConsumePowerServices _sysCardConsumePowerServices;
        private readonly ICardConsumeTypeServices _cardConsumeTypeServices;
        /// <summary>
        /// Used by Login to register or refresh the caller's workstation, and by OfflineUser to
        /// mark it offline.
        /// </summary>
        private readonly IWorkStationServices _workStationServices;
        /// <summary>
        /// Supplies the current user id that is stamped into CreateUser and UpdateUser on every row
        /// this service writes.
        /// </summary>
        private readonly ICommonServices _commonServices;
        /// <summary>
        /// Audit sink; every audit call in this class runs after a commit or on a failed login,
        /// never inside an open transaction.
        /// </summary>
        private readonly ISysLogServices _sysLogServices;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="employeesRepository"></param>
        /// <param name="sysOperatorPowerServices"></param>
        /// <param name="sysFunctionsGroupServices"></param>
        /// <param name="sysFunctionsServices"></param>
        /// <param name="sysOperatorBuildingPowerServices"></param>
        /// <param name="buildingServices"></param>
        /// <param name="sysCardConsumePowerServices"></param>
        /// <param name="cardConsumeTypeServices"></param>
        /// <param name="workStationServices"></param>
        /// <param name="commonServices"></param>
        /// <param name="sysLogServices"></param>
        public EmployeesServices(IEmployeesRepository employeesRepository, ISysOperatorPowerServices sysOperatorPowerServices, ISysFunctionsGroupServices sysFunctionsGroupServices, ISysFunctionsServices sysFunctionsServices, ISysOperatorBuildingPowerServices sysOperatorBuildingPowerServices, IBuildingServices buildingServices, ISysCardConsumePowerServices sysCardConsumePowerServices, ICardConsumeTypeServices cardConsumeTypeServices, IWorkStationServices workStationServices, ICommonServices commonServices, ISysLogServices sysLogServices) : base(employeesRepository)
        {
            // The employees repository goes to the base class, which provides Single, Query, Add,
            // Update, Delete and the unit of work used below; the other services are stored as
            // given.
            this._sysOperatorPowerServices = sysOperatorPowerServices;
            this._sysFunctionsGroupServices = sysFunctionsGroupServices;
            this._sysFunctionsServices = sysFunctionsServices;
            this._sysOperatorBuildingPowerServices = sysOperatorBuildingPowerServices;
            this._buildingServices = buildingServices;
            this._sysCardConsumePowerServices = sysCardConsumePowerServices;
            this._cardConsumeTypeServices = cardConsumeTypeServices;
            this._workStationServices = workStationServices;
            this._commonServices = commonServices;
            this._sysLogServices = sysLogServices;
        }

        /// <summary>
        /// 同步员工数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<PageModel<Employees>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // A null filter means every employee, paged by pageIndex and pageSize; ordering by
            // "Id" keeps the page contents stable between calls while rows are added.
            var r = await this.QueryPage(null, pageIndex, pageSize, "Id");
            return Success(r);
        }

        /// <summary>
        /// 系统登陆
        /// </summary>
        /// <param name="loginDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<EmployeesDto>> Login(LoginDto loginDto)
        {
            // Fails when the DTO or UserId is null or UserId is empty; a whitespace-only id passes
            // this check and simply fails the lookup below.
            if (loginDto?.UserId == null || !loginDto.UserId.IsNotNullOrEmpty())
            {
                return Fail<EmployeesDto>(L.Text["请输入用户名"]);
            }
           
            // Lookup is by the EmpID login name, not the numeric Id.
            var e = await this.Single(e => e.EmpID == loginDto.UserId);
            if (e == null)
            {
                // The audit records the user id, host IP and host name, but never the submitted
                // password.
                await _sysLogServices.AuditOther(nameof(EmployeesServices), JsonHelper.ToJson(new { loginDto.UserId, loginDto.HostIp, loginDto.HostName }), "Login Fail,UserId not found", "Login");
                return Fail<EmployeesDto>(L.Text["用户名不存在"]);
            }
            // IsLeave is checked with == true, so null is treated the same as false; a departed
            // employee is rejected without an audit entry.
            if (e.IsLeave==true)
            {
                return Fail<EmployeesDto>(L.Text["用户已离职"]);
            }
            // A null stored password is decrypted from an empty string, and the result is compared
            // with the plain password the caller sent.
            var psw = PubFuns.DecStringNew(e.OptPSW ?? "");

            if (psw!= loginDto.Password)
            {
                await _sysLogServices.AuditOther(nameof(EmployeesServices), JsonHelper.ToJson(new { loginDto.UserId, loginDto.HostIp, loginDto.HostName }), "Login Fail,password error", "Login");
                return Fail<EmployeesDto>(L.Text["密码不正确"]);
            }

            // The workstation update and the employee update must both succeed; any return before
            // CommitTran leaves without committing.
            using var tran = UnitOfWorkManage.BeginTran(true);
            // The workstation is found or created by host IP as a Client station; its name, online
            // flag and last login fields are then overwritten on every login.
            var ws=await _workStationServices.GetOrAdd(loginDto.HostIp, WorkStationType.Client);
            _workStationServices.Tracking(ws);
            ws.StationName = loginDto.HostName;
            ws.IsOnline = true;
            ws.LastLoginEmployeeId = e.Id;
            ws.LastLoginTime = DateTime.Now;

            // r chains the two updates. The employee row is only updated when the workstation
            // update returned true, so a false from either step ends in the failure below.
            var r = await _workStationServices.Update(ws);

            // Tracking is called on the employee before its fields change, the same order used for
            // the workstation above.
            Tracking(e);
            e.IsOnline = true;
            // Links the employee to the workstation just saved, so ws.Id must already be set by
            // GetOrAdd.
            e.LastLoginWorkStationId = ws.Id;
            e.LastLoginTime=DateTime.Now;
            if(r)
            r=await this.Update(e);
            
            if (!r)
            {
                return Fail<EmployeesDto>(L.Text["登陆系统失败"]);
            }
            tran.CommitTran(true);
            // The success audit is written after the commit, so a failing audit cannot undo the
            // login.
            await _sysLogServices.AuditOther(nameof(EmployeesServices), JsonHelper.ToJson(new { loginDto.UserId, loginDto.HostIp, loginDto.HostName }), "Login Success", "Login");
            // The returned DTO carries only name, EmpID and department id, with the null-forgiving
            // operator on the two strings.
            EmployeesDto dto = new(e.EmpName!, e.EmpID!, e.DeptID);
            return Success(dto, L.Text["登陆系统成功"]);
        }

        /// <summary>
        /// 解锁屏幕
        /// </summary>
        /// <param name="loginDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<bool>> UnLockScreen(LoginDto loginDto)
        {
            // Performs the same input, existence, leave and password checks as Login, but writes
            // nothing and audits nothing; it only reports whether the password matches.
            if (loginDto?.UserId == null || !loginDto.UserId.IsNotNullOrEmpty())
            {
                return Fail<bool>(L.Text["请输入用户名"]);
            }

            var e = await this.Single(e => e.EmpID == loginDto.UserId);
            if (e == null)
            {
                return Fail<bool>(L.Text["用户名不存在"]);
            }

            if (e.IsLeave == true)
            {
                return Fail<bool>(L.Text["用户已离职"]);
            }

            var psw = PubFuns.DecStringNew(e.OptPSW ?? "");
            // Compares the decrypted stored password with the plain one sent; a match returns true
            // with the success message.
            if (psw != loginDto.Password)
            {
                return Fail<bool>(L.Text["密码不正确"]);
            }

            return Success(true, L.Text["解锁成功"]);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="changePasswordDto"></param>
        /// <returns></returns>
        public async Task<ResultDto> ChangePassword(ChangePasswordDto changePasswordDto)
        {
            if (changePasswordDto?.UserId == null || !changePasswordDto.UserId.IsNotNullOrEmpty())
            {
                return Fail(L.Text["请输入用户名"]);
            }

            // The new and confirmation passwords are compared before any database access. If both
            // are null they compare equal and pass, and the new password is then encrypted from an
            // empty string.
            if (changePasswordDto.NewPassword != changePasswordDto.ConfirmNewPassword)
            {
                return Fail(L.Text["新密码与确认密码不一致，请重新输入！"]);
            }

            Employees? e = await this.Single(e => e.EmpID == changePasswordDto.UserId);
            if (e == null)
            {
                return Fail(L.Text["用户名不存在"]);
            }

            var psw = PubFuns.DecStringNew(e.OptPSW ?? "");
            // The old password must match the decrypted stored one, checked the same way as in
            // Login.
            if (psw != changePasswordDto.Password)
            {
                return Fail(L.Text["旧密码不正确"]);
            }

            // Builds a power-check request for this user id with the value 1; any failure result
            // is passed back with its own errors.
            OperatorPowerDto operatorPowerDto = new OperatorPowerDto(changePasswordDto.UserId, 1);
            var  r= await _sysOperatorPowerServices.CheckPower(operatorPowerDto);
            if (!r.Succeeded)
            {
                return Fail(r.Errors);
            }

            // Tracking is called before OptPSW changes so that the Update below saves the new
            // value.
            Tracking(e);
            // Only the encrypted form of the new password is stored.
            e.OptPSW = PubFuns.EncStringNew(changePasswordDto.NewPassword ?? "");
            var r1 = await this.Update(e);
            if (!r1)
            {
                return Fail(L.Text["修改密码失败"]);
            }

            // The audit records just the user id, never the old or new password.
            await _sysLogServices.AuditOther(nameof(EmployeesServices), JsonHelper.ToJson(new { changePasswordDto.UserId }), "ChangePassword Success", "ChangePassword");
            return Success(null, L.Text["修改密码成功"]);
        }


        /// <summary>
        /// 获取密码提示
        /// </summary>
        /// <param name="changePasswordDto"></param>
        /// <returns></returns>
        public async Task<ResultDto> GetPassword(ChangePasswordDto changePasswordDto)
        {
            if (changePasswordDto?.UserId == null || !changePasswordDto.UserId.IsNotNullOrEmpty())
            {
                return Fail(L.Text["请输入用户名"]);
            }

            Employees? e = await this.Single(e => e.EmpID == changePasswordDto.UserId);
            if (e == null)
            {
                return Fail(L.Text["用户名不存在"]);
            }
            // When OptPSW is null the message is a warning that no password is set. Otherwise the
            // stored OptPSW value is placed into the message as it is, without DecStringNew.
            LocalizedString hint = e.OptPSW == null ? L.Text["警告: 你没有设置密码,为了安全起见,建议你设个密码."] : L.Text["密码提示:{0}", e.OptPSW];
            // The audit entry has a null detail and records only the user id.
            await _sysLogServices.AuditOther(nameof(EmployeesServices), JsonHelper.ToJson(new { changePasswordDto.UserId }), null, "GetPassword");
            return Success(null, hint);
        }


        /// <summary>
        /// 获取管理员密码
        /// </summary>
        /// <returns></returns>
        public async Task<ResultDto<string>> GetAdminPassword()
        {
            // The built-in account is found by the literal EmpID "Admin". Its stored OptPSW is
            // returned without decryption, and an empty string is returned when the row or the
            // password is missing.
            var employee = await this.Single(e => e.EmpID == "Admin");
            return Success(employee?.OptPSW??"");
        }

        /// <summary>
        /// 获取工号权限
        /// </summary>
        /// <param name="employeesAccessDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<EmployeesAccessDto>> GetAccess(EmployeesAccessDto employeesAccessDto)
        {
            //功能权限
            var sysFunctionsGroups = await _sysFunctionsGroupServices.Query();
            // All function groups are loaded, but only enabled functions, so disabled functions
            // never appear in the access list.
            var sysFunctions = await _sysFunctionsServices.Query(s => s.Enabled == true);
            // Loads the current function rows for this EmpID; IsChecked below is true when a row
            // with the same FuncID exists.
            var sysOperatorPowers = await _sysOperatorPowerServices.Query(s => s.OperatorID == employeesAccessDto.EmpID);
            // Any list already on the incoming DTO is replaced, not merged.
            employeesAccessDto.SysFunctionsAccess= new List<SysFunctionsAccessDto>();
            // Groups are ordered by SortID and functions within each group by SortID. A function
            // whose GroupID matches no group is not listed. Example: group A has functions X and
            // Y, and the operator has a row only for X, so X comes back checked and Y unchecked.
            foreach (var sysFunctionsGroup in sysFunctionsGroups.OrderBy(s => s.SortID))
            {
                foreach (var sysFunction in sysFunctions.Where(s => s.GroupID == sysFunctionsGroup.GroupID).OrderBy(s => s.SortID))
                {
                    SysFunctionsAccessDto sysFunctionsAccessDto = new()
                    {
                        GroupID = sysFunctionsGroup.GroupID,
                        GroupName = L.Text[sysFunctionsGroup.GroupName],
                        FuncID= sysFunction.FuncID,
                        FuncName = L.Text[sysFunction.FuncName],
                        IsChecked= sysOperatorPowers.Any(s =>s.FuncID== sysFunction.FuncID),
                    };
                    employeesAccessDto.SysFunctionsAccess.Add(sysFunctionsAccessDto);
                }
            }

            //楼栋权限
            var buildings = await _buildingServices.Query();
            // Building rows for this EmpID decide IsChecked; every building is listed, ordered by
            // BuildingCode.
            var sysOperatorBuildingPowers = await _sysOperatorBuildingPowerServices.Query(s => s.OperatorID == employeesAccessDto.EmpID);
            employeesAccessDto.BuildingAccess = new List<BuildingAccessDto>();
            foreach (var building in buildings.OrderBy(b=>b.BuildingCode))
            {
                BuildingAccessDto buildingAccessDto = new()
                {
                    BuildingCode=building.BuildingCode,
                    BuildingName=L.Text[building.BuildingName],
                    BuildingReplaceNo=building.BuildingReplaceNo,
                    IsChecked=sysOperatorBuildingPowers.Any(s=>s.BuildingCode==building.BuildingCode),
                };
                employeesAccessDto.BuildingAccess.Add(buildingAccessDto);
            }

            //消费类别权限
            var cardConsumeTypes = await _cardConsumeTypeServices.Query(c => c.Enabled==true);
            var sysCardConsumePowers = await _sysCardConsumePowerServices.Query(s => s.OperatorID == employeesAccessDto.EmpID);
            employeesAccessDto.CardConsumeTypeAccess = new List<CardConsumeTypeAccessDto>();
            foreach (var cardConsumeType in cardConsumeTypes.OrderBy(c => c.TypeCode))
            {
                CardConsumeTypeAccessDto cardConsumeTypeAccessDto = new()
                {
                    TypeCode=cardConsumeType.TypeCode,
                    ConsumeName=L.Text[cardConsumeType.ConsumeName],
                    IsChecked= sysCardConsumePowers.Any(s => s.TypeCode == cardConsumeType.TypeCode),
                };
                employeesAccessDto.CardConsumeTypeAccess.Add(cardConsumeTypeAccessDto);
            }
            // Returns the same DTO instance that was passed in, now filled with the three lists.
            return Success(employeesAccessDto);
        }

        /// <summary>
        /// 更新工号权限
        /// </summary>
        /// <param name="employeesAccessDto"></param>
        /// <returns></returns>
        public async Task<ResultDto<bool>> UpdateAccess(EmployeesAccessDto employeesAccessDto)
        {
            // Only callers holding the user-management function power may change permissions.
            var r1 = await _sysOperatorPowerServices.CheckPower(SysFunctionsConsts.用户管理, ""); //管理员的人才能访问权限设置。
            if (!r1.Succeeded)
            {
                return Fail<bool>(r1.Errors);
            }
            // When any of function IDs 48, 49 or 51 is checked, at least one consume type must
            // also be checked. Null entries are skipped here, and the building and consume-type
            // lists are expected to be non-null.
            if (employeesAccessDto.SysFunctionsAccess.Any(s => s is not null && s.IsChecked && (s.FuncID == 48 || s.FuncID == 49 || s.FuncID == 51)))
            {
                if (!employeesAccessDto.CardConsumeTypeAccess.Any(s => s.IsChecked))
                {
                    return Fail<bool>(L.Text["请至少选择一个消费类别，才能正常使用"]);
                }
            }

            // When function 12 is checked, at least one building must also be checked.
            if (employeesAccessDto.SysFunctionsAccess.Any(s => s is not null && s.IsChecked && s.FuncID == 12))
            {
                if (!employeesAccessDto.BuildingAccess.Any(s => s.IsChecked))
                {
                    return Fail<bool>(L.Text["请至少选择一个楼栋，才能正常使用"]);
                }
            }

            // All three permission diffs run in one transaction and commit together at the end.
            using var tran = UnitOfWorkManage.BeginTran(true);

            // The current rows are loaded once. Each DTO entry then adds a row when it is checked
            // and missing, deletes the row when it is unchecked and present, and leaves it alone
            // otherwise. Example: existing {5,7}, with 5 and 9 checked and 7 unchecked, adds 9,
            // deletes 7 and keeps 5. Functions absent from the DTO keep their rows.
            var sysOperatorPowers = await _sysOperatorPowerServices.Query(s => s.OperatorID == employeesAccessDto.EmpID);
            //功能权限
            foreach (var sysFunctionsAccessDto in employeesAccessDto.SysFunctionsAccess)
            {
                if (sysFunctionsAccessDto.IsChecked)
                {
                    if(sysOperatorPowers.All(s=>s.FuncID!= sysFunctionsAccessDto.FuncID))
                    {
                        await _sysOperatorPowerServices.Add(new SysOperatorPower()
                        {
                            OperatorID = employeesAccessDto.EmpID,
                            FuncID= sysFunctionsAccessDto.FuncID,
                            CreateUser = _commonServices.GetUserId(),
                            CreateTime = DateTime.Now,
                        });
                    }
                }
                else
                {
                    var o = sysOperatorPowers.FirstOrDefault(s => s.FuncID == sysFunctionsAccessDto.FuncID);
                    if (o is not null)
                    {
                        await _sysOperatorPowerServices.Delete(o);
                    }
                }
            }

            // Buildings follow the same snapshot-and-diff rule, keyed by BuildingCode.
            var sysOperatorBuildingPowers = await _sysOperatorBuildingPowerServices.Query(s => s.OperatorID == employeesAccessDto.EmpID);

            //楼栋权限
            foreach (var buildingAccessDto in employeesAccessDto.BuildingAccess)
            {
                if (buildingAccessDto.IsChecked)
                {
                    if (sysOperatorBuildingPowers.All(s => s.BuildingCode != buildingAccessDto.BuildingCode))
                    {
                        await _sysOperatorBuildingPowerServices.Add(new SysOperatorBuildingPower()
                        {
                            OperatorID = employeesAccessDto.EmpID,
                            BuildingCode= buildingAccessDto.BuildingCode,
                            CreateUser = _commonServices.GetUserId(),
                            CreateTime = DateTime.Now,
                        });
                    }
                }
                else
                {
                    var o = sysOperatorBuildingPowers.FirstOrDefault(s => s.BuildingCode == buildingAccessDto.BuildingCode);
                    if (o is not null)
                    {
                        await _sysOperatorBuildingPowerServices.Delete(o);
                    }
                }
            }

            // Consume types follow the same snapshot-and-diff rule, keyed by TypeCode.
            var sysCardConsumePowers = await _sysCardConsumePowerServices.Query(s => s.OperatorID == employeesAccessDto.EmpID);
            //消费类别权限
            foreach (var cardConsumeTypeAccessDto in employeesAccessDto.CardConsumeTypeAccess)
            {
                if (cardConsumeTypeAccessDto.IsChecked)
                {
                    if(sysCardConsumePowers.All(s => s.TypeCode != cardConsumeTypeAccessDto.TypeCode))
                    {
                        await _sysCardConsumePowerServices.Add(new SysCardConsumePower()
                        {
                            OperatorID=employeesAccessDto.EmpID,
                            TypeCode= cardConsumeTypeAccessDto.TypeCode,
                            CreateUser = _commonServices.GetUserId(),
                            CreateTime = DateTime.Now,
                        });
                    }
                }
                else
                {
                    var o = sysCardConsumePowers.FirstOrDefault(s => s.TypeCode == cardConsumeTypeAccessDto.TypeCode);
                    if (o is not null)
                    {
                        await _sysCardConsumePowerServices.Delete(o);
                    }
                }
            }

            // Commit is reached only after every add and delete call has returned.
            tran.CommitTran(true);


            // The whole submitted DTO, including unchanged entries, is written to the audit.
            await _sysLogServices.AuditOther(nameof(EmployeesServices), JsonHelper.ToJson(employeesAccessDto), null, "UpdateAccess");
            return Success(true);
        }

        public async Task<ResultDto<List<Employees>>> ReadAll(int? includeAdmin = null)
        {
            List<Employees> list;
            // Only includeAdmin == 1 includes the built-in "Admin" row; null or any other value
            // excludes it.
            if (includeAdmin == 1)
            {
                list = await this.Query();
            }
            else
            {
                list= await this.Query(e => e.EmpID != "Admin");
            }
            return Success(list);
        }
        public async Task<ResultDto<Employees>> Read(int id)
        {
            // A missing id still returns Success, with a null payload.
            Employees? employees= await this.QueryById(id);
            return Success(employees);
        }

        public async Task<ResultDto<int>> Create(CreateEmployeesDto createEmployeesDto)
        {
            // Creating an employee needs the same user-management power as changing permissions.
            var r1 = await _sysOperatorPowerServices.CheckPower(SysFunctionsConsts.用户管理, ""); //管理员的人才能访问权限设置。
            if (!r1.Succeeded)
            {
                return Fail<int>(r1.Errors);
            }

            // Validation order: a null DTO or blank EmpID first, then a blank name, then a blank
            // password, then a duplicate EmpID, then the reserved name check.
            if (createEmployeesDto.IsNull() || createEmployeesDto.EmpID.IsNullOrWhiteSpace())
            {
                return Fail<int>(L.Text["工号不能为空"]);
            }
            if (createEmployeesDto.EmpName.IsNullOrWhiteSpace())
            {
                return Fail<int>(L.Text["姓名不能为空"]);
            }
            if (createEmployeesDto.OptPSW.IsNullOrWhiteSpace())
            {
                return Fail<int>(L.Text["登陆密码不能为空"]);
            }
            // The duplicate check compares EmpID exactly, while the reserved check below ignores
            // case, so "admin" is refused even when no such row exists.
            if (await this.Any(e => e.EmpID == createEmployeesDto.EmpID))
            {
                return Fail<int>(L.Text["工号已存在"]);
            }
            if (createEmployeesDto.EmpID.Equals("Admin", StringComparison.OrdinalIgnoreCase) || createEmployeesDto.EmpName.Equals("Admin", StringComparison.OrdinalIgnoreCase))
            {
                return Fail<int>(L.Text["不能使用系统内置的工号和姓名"]);
            }

            using var tran = UnitOfWorkManage.BeginTran(true);

            // New accounts are fixed to department 1, marked as operators, not on leave and
            // offline. When Remark is null it falls back to the EmpID being copied from.
            var insertEmployees = new Employees()
            {
                EmpID = createEmployeesDto.EmpID,
                EmpName = createEmployeesDto.EmpName,
                DeptID = 1,
                OptPSW = PubFuns.EncStringNew(createEmployeesDto.OptPSW??""),
                IsOperator = true,
                AddDatetime = DateTime.Now,
                IsLeave = false,
                IsOnline = false,
                Remark = (createEmployeesDto.Remark??createEmployeesDto.CopyAccessFromEmpID),
                CreateUser = _commonServices.GetUserId(),
                CreateTime = DateTime.Now,
            };
            // Add returns the new key, and a value of zero or less counts as failure.
            var id = await this.Add(insertEmployees);
            if (id <= 0)
            {
                return Fail<int>(L.Text["新增用户失败"]);
            }
            // Sets the key on the object so that the audit below records it.
            insertEmployees.Id = id;
            // Permissions are copied only when a source EmpID is given; the copy uses the new
            // EmpID, not the numeric id.
            if (createEmployeesDto.CopyAccessFromEmpID.IsNotNullOrEmpty())
            {
                await this.CopyFuncPower(createEmployeesDto.EmpID, createEmployeesDto.CopyAccessFromEmpID);
                await this.CopyBuildingPower(createEmployeesDto.EmpID, createEmployeesDto.CopyAccessFromEmpID);
                await this.CopyConsumePower(createEmployeesDto.EmpID, createEmployeesDto.CopyAccessFromEmpID);
            }
            tran.CommitTran(true);
            await _sysLogServices.AuditAdd<Employees>(nameof(EmployeesServices), insertEmployees  , "Create");
            return Success(id);
        }



        /// <summary>
        /// 复制功能权限
        /// </summary>
        /// <param name="empID"></param>
        /// <param name="copyAccessFromEmpID"></param>
        /// <returns></returns>
        private async Task CopyFuncPower(string empID, string copyAccessFromEmpID)
        {
            // The target's rows are deleted first, so afterwards it holds exactly the source's
            // rows, or none when the source has none. If both IDs are equal, the delete runs
            // before the query, which then finds nothing.
            await this._sysOperatorPowerServices.Delete(s => s.OperatorID == empID);
            List<SysOperatorPower> values=await this._sysOperatorPowerServices.Query(s => s.OperatorID==copyAccessFromEmpID);
            if (values.Count == 0)
            {
                return;
            }
            foreach (SysOperatorPower value in values)
            {
                // Each loaded source row is reused in place. Its Id is reset and its owner and
                // creation stamp are replaced, so the rows added below belong to empID.
                value.Id = 0;
                value.OperatorID = empID;
                value.CreateTime = DateTime.Now;
                value.CreateUser = _commonServices.GetUserId();
            }
            await this._sysOperatorPowerServices.Add(values);
        }

        /// <summary>
        /// 复制楼栋权限
        /// </summary>
        /// <param name="empID"></param>
        /// <param name="copyAccessFromEmpID"></param>
        /// <returns></returns>
        private async Task CopyBuildingPower(string empID, string copyAccessFromEmpID)
        {
            // Applies the same replace-by-copy rule to building rows.
            await this._sysOperatorBuildingPowerServices.Delete(s => s.OperatorID == empID);
            List<SysOperatorBuildingPower> values = await this._sysOperatorBuildingPowerServices.Query(s => s.OperatorID == copyAccessFromEmpID);
            if (values.Count == 0)
            {
                return;
            }
            foreach (var value in values)
            {
                value.Id = 0;
                value.OperatorID = empID;
                value.CreateTime = DateTime.Now;
                value.CreateUser = _commonServices.GetUserId();
            }
            await this._sysOperatorBuildingPowerServices.Add(values);
        }

        /// <summary>
        /// 复制消费类别权限
        /// </summary>
        /// <param name="empID"></param>
        /// <param name="copyAccessFromEmpID"></param>
        /// <returns></returns>
        private async Task CopyConsumePower(string empID, string copyAccessFromEmpID)
        {
            // Applies the same replace-by-copy rule to consume-type rows.
            await this._sysCardConsumePowerServices.Delete(s => s.OperatorID == empID);
            List<SysCardConsumePower> values = await this._sysCardConsumePowerServices.Query(s => s.OperatorID == copyAccessFromEmpID);
            if (values.Count == 0)
            {
                return;
            }
            foreach (var value in values)
            {
                value.Id = 0;
                value.OperatorID = empID;
                value.CreateTime = DateTime.Now;
                value.CreateUser = _commonServices.GetUserId();
            }
            await this._sysCardConsumePowerServices.Add(values);
        }

        /// <summary>
        /// Updates an existing employee found by EmpID, with the same power check and field
        /// validation as Create.
        /// </summary>
        public async Task<ResultDto<int>> UpdateX(UpdateEmployeesDto updateEmployeesDto)
        {
            var r1 = await _sysOperatorPowerServices.CheckPower(SysFunctionsConsts.用户管理, ""); //管理员的人才能访问权限设置。
            if (!r1.Succeeded)
            {
                return Fail<int>(r1.Errors);
            }

            if (updateEmployeesDto.IsNull() || updateEmployeesDto.EmpID.IsNullOrWhiteSpace())
            {
                return Fail<int>(L.Text["工号不能为空"]);
            }
            if (updateEmployeesDto.EmpName.IsNullOrWhiteSpace())
            {
                return Fail<int>(L.Text["姓名不能为空"]);
            }
            if (updateEmployeesDto.OptPSW.IsNullOrWhiteSpace())
            {
                return Fail<int>(L.Text["登陆密码不能为空"]);
            }

            // EmpID is the lookup key, so it cannot be changed here; the assignment below writes
            // back the matched value.
            var dbEmployees = await this.Single(e => e.EmpID == updateEmployeesDto.EmpID);
            if (dbEmployees == null)
            {
                return Fail<int>(L.Text["工号不存在"]);
            }
            // The reserved-name check runs after the lookup, so an unknown "Admin" id reports that
            // the id does not exist.
            if (updateEmployeesDto.EmpID.Equals("Admin", StringComparison.OrdinalIgnoreCase) || updateEmployeesDto.EmpName.Equals("Admin", StringComparison.OrdinalIgnoreCase))
            {
                return Fail<int>(L.Text["不能使用系统内置的工号和姓名"]);
            }


            using var tran = UnitOfWorkManage.BeginTran(true);

            // Takes a shallow copy before any field changes, so the audit can compare old and new
            // values.
            var originalEmployees = dbEmployees.ShallowCopy();

            dbEmployees.EmpID=updateEmployeesDto.EmpID;
            dbEmployees.EmpName=updateEmployeesDto.EmpName;
            // The password is always re-encrypted from the DTO, so every update sets it again.
            dbEmployees.OptPSW = PubFuns.EncStringNew(updateEmployeesDto.OptPSW ?? "");
            // IsLeave comes from the DTO; setting it to true blocks Login and UnLockScreen for
            // this employee.
            dbEmployees.IsLeave = updateEmployeesDto.IsLeave;
            dbEmployees.Remark = updateEmployeesDto.Remark;
            dbEmployees.UpdateUser = _commonServices.GetUserId();
            dbEmployees.UpdateTime = DateTime.Now;

            if (!await this.Update(dbEmployees))
            {
                return Fail<int>(L.Text["更新用户失败"]);
            }

            if (updateEmployeesDto.CopyAccessFromEmpID.IsNotNullOrEmpty())
            {
                await this.CopyFuncPower(updateEmployeesDto.EmpID,  updateEmployeesDto.CopyAccessFromEmpID);
                await this.CopyBuildingPower(updateEmployeesDto.EmpID, updateEmployeesDto.CopyAccessFromEmpID);
                await this.CopyConsumePower(updateEmployeesDto.EmpID, updateEmployeesDto.CopyAccessFromEmpID);
            }
            tran.CommitTran(true);
            await _sysLogServices.AuditUpdate<Employees>(nameof(EmployeesServices), originalEmployees,dbEmployees, "UpdateX");
            // Returns the employee's numeric Id, not EmpID.
            return Success(dbEmployees.Id);

        }
        public async Task<ResultDto<bool>> Delete(int id)
        {
            // Deleting an employee needs the same user-management power as the other admin
            // actions.
            var r1 = await _sysOperatorPowerServices.CheckPower(SysFunctionsConsts.用户管理, ""); //管理员的人才能访问权限设置。
            if (!r1.Succeeded)
            {
                return Fail<bool>(r1.Errors);
            }
            var dbEmployees = await this.QueryById(id);
            if (dbEmployees.IsNull())
            {
                return Fail<bool>(L.Text["工号不存在"]);
            }

            using var tran = UnitOfWorkManage.BeginTran(true);
            // All three permission tables are cleared by EmpID before the employee row is deleted,
            // in the same transaction.
            await _sysOperatorPowerServices.Delete(s => s.OperatorID == dbEmployees.EmpID);
            await _sysOperatorBuildingPowerServices.Delete(s => s.OperatorID == dbEmployees.EmpID);
            await _sysCardConsumePowerServices.Delete(s => s.OperatorID == dbEmployees.EmpID);
            // When the base delete returns false, the method returns before CommitTran.
            if (!await base.Delete(dbEmployees))
            {
                return Fail<bool>(L.Text["删除用户失败"]);
            }
            tran.CommitTran(true);
            // The audit receives the entity as it was loaded before deletion.
            await _sysLogServices.AuditDelete<Employees>(nameof(EmployeesServices), dbEmployees, "Delete");
            return Success(true);
        }

        /// <summary>
        /// 离线用户
        /// </summary>
        /// <param name="empID"></param>
        /// <param name="stationIp"></param>
        /// <param name="stationType"></param>
        /// <returns></returns>
        public async Task<bool> OfflineUser(string empID,string stationIp,string stationType)
        {
            // Returns false without touching anything when either the EmpID or the station IP is
            // blank.
            if (empID.IsNullOrWhiteSpace() || stationIp.IsNullOrWhiteSpace())
            {
                return false;
            }
            WorkStationType st=WorkStationType.Client;
            // Only the exact string "Client" selects a client station; any other value, including
            // null, selects a workstation.
            if (stationType != "Client")
            {
                st = WorkStationType.WorkStation;
            }

            using var tran = UnitOfWorkManage.BeginTran(true);
            // A missing station or employee is not an error; that step is skipped and the method
            // can still return true.
            var ws = await _workStationServices.Single(w => w.StationIp == stationIp && w.StationType == st);
            if (ws != null)
            {
                ws.IsOnline = false;
                // A failed update returns false before CommitTran.
                if (!await _workStationServices.Update(ws))
                {
                    return false;
                }
            }

            var e = await this.Single(e => e.EmpID == empID);
            if (e != null)
            {
                e.IsOnline = false;
                if (!await this.Update(e))
                {
                    return false;
                }
            }
            tran.CommitTran(true);
            return true;
        }

        /// <summary>
        /// 获取在线人数
        /// </summary>
        /// <returns></returns>
        public ResultDto<int> OnlineCount()
        {
            // The count comes from the SignalR connection manager, not from the IsOnline flags
            // that Login and OfflineUser set in the database.
            var c = SignalRs.Server.UserConnectionManager.Count;
            return Success(c);
        }
    }
}
