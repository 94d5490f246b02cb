/*
 * Manages area records: paged, full, by-id, by-area-code and highest-code reads, plus create,
 * update and delete. Every write follows the same order: a permission check, then validation, then
 * a uniqueness or usage check against stored rows, then the repository write, then an audit entry,
 * then a SignalR "OnEntityChanged" broadcast to all clients carrying "AreaInfo". Each step returns
 * a failed ResultDto at the first problem, so auditing and broadcasting happen only after a
 * successful write. Delete is refused while any room still references the area's code.
 */
using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Application.Contracts;
using ObdaNo.Application.SignalRs.Server;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.Localization;
using Infrastructure.Shared.Extensions;
using Microsoft.AspNetCore.SignalR;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Z.ExtensionMethods.VB;

namespace ObdaNo.Application
{
    /// <summary>
    /// 区域服务
    /// </summary>
    public class AreaInfoServices : BaseServices<AreaInfo>, IAreaInfoServices
    {
        /// <summary>
        /// Used only by Delete, to find rooms that still reference an area code.
        /// </summary>
        private readonly IRoomInfoServices _roomInfoServices;

        /// <summary>
        /// Consulted before every create, update and delete.
        /// </summary>
        private readonly ISysOperatorPowerServices _sysOperatorPowerServices;

        private readonly ISysLogServices _sysLogServices;

        /// <summary>
        /// Broadcasts change notices so connected clients know area data changed.
        /// </summary>
        private readonly IHubContext<ServerHub> _hubContext;

        /// <summary>
        /// 构造函数注入
        /// </summary>
        public AreaInfoServices(IAreaInfoRepository areaInfoRepository,
           IRoomInfoServices roomInfoServices,
            ISysOperatorPowerServices sysOperatorPowerServices,
            ISysLogServices sysLogServices,
             IHubContext<ServerHub> hubContext) : base(areaInfoRepository)
        {
           _roomInfoServices = roomInfoServices;
           _sysOperatorPowerServices = sysOperatorPowerServices;
            _sysLogServices = sysLogServices;
            _hubContext = hubContext;
        }


        /// <summary>
        /// 按照id升序查询分页数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<PageModel<AreaInfo>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // Passing a null filter selects all rows, and ordering by Id keeps page contents
            // stable between calls; pageSize defaults to 500.
            var resultData = await QueryPage(null, pageIndex, pageSize, nameof(AreaInfo.Id));
            return Success(resultData);
        }

        /// <summary>
        /// 查询所有数据
        /// </summary>
        /// <returns></returns>
        public async Task<ResultDto<List<AreaInfo>>> ReadAll()
        {
            var resultData = await Query();
            return Success(resultData);
        }

        /// <summary>
        /// 按照id查询单条数据
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ResultDto<AreaInfo>> Read(int id)
        {
            var resultData = await QueryById(id);
            return Success(resultData);
        }

        /// <summary>
        /// 按照Area号查询单条数据
        /// </summary>
        /// <param name="areaCode"></param>
        /// <returns></returns>
        public async Task<ResultDto<AreaInfo>> ReadByAreaCode(int areaCode)
        {
            // Create and Update reject duplicate codes, so this lookup normally finds at most one
            // row.
            var resultData = await Single(a => a.AreaCode == areaCode);
            return Success(resultData);
        }

        /// <summary>
        /// 查询区域号最大的数据
        /// </summary>
        /// <returns></returns>
        public async Task<ResultDto<AreaInfo>> ReadMax()
        {
            // With a null filter, this compares AreaCode across every stored row.
            var resultData = await QueryMax(b => b.AreaCode, null);
            return Success(resultData);
        }

        /// <summary>
        /// 权限校验
        /// </summary>
        /// <returns></returns>
        private async Task<ResultDto<int>> CheckPower()
        {
            // All three write paths check this same function code through this method.
            int funCode = 10;
            var rs = await _sysOperatorPowerServices.CheckPower(funCode, "");
            if (!rs.Succeeded)
            {
                // The permission service's own errors are passed through, so the caller sees why
                // access was denied.
                return Fail<int>(rs.Errors);
            }
            return Success(1);
        }

        /// <summary>
        /// 校验 
        /// </summary>
        /// <param name="areaInfo"></param>
        /// <returns></returns>
        private async Task<ResultDto<int>> Valid(AreaInfo? areaInfo)
        {
            // The power check runs first, so an unauthorized caller gets the permission error even
            // when the input is also invalid.
            var rs = await CheckPower();
            if (!rs.Succeeded)
            {
                return rs;
            }

            // A null entity is caught before any member access, and an AreaCode of 0 counts as
            // missing.
            if (areaInfo == null || areaInfo.AreaCode == 0)
            {
                return Fail<int>(L.Text["区域号不能为空"]);
            }

            if (string.IsNullOrEmpty(areaInfo.AreaName))
            {
                return Fail<int>(L.Text["区域名称不能为空"]);
            }

            int areaCode = areaInfo.AreaCode.ToInt();
            // The accepted range is 1 to 254: 255 and -3 both fail here and the message shows the
            // value, while 0 was already rejected above.
            if (areaCode <= 0 || areaCode > 254)
            {
                return Fail<int>(L.Text["值({0})超出范围", areaInfo.AreaCode]);
            }

            // The Id is returned only to mark success; callers use just Succeeded and Errors from
            // this result.
            return Success(areaInfo.Id);
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="areaInfo"></param>
        /// <returns></returns>
        public async Task<ResultDto<int>> Create(AreaInfo areaInfo)
        {
            var rs = await Valid(areaInfo);
            if (!rs.Succeeded)
            {
                return rs;
            }

            //是否已经存在Area编号
            if (await Any(r => r.AreaCode == areaInfo.AreaCode))
            {
                return Fail<int>(L.Text["区域号已存在"]);
            }

            // Add returns the new key, and any non-positive value is treated as a failed insert.
            int id = await Add(areaInfo);
            if (id <= 0)
            {
                return Fail<int>(L.Text["新增区域信息失败"]);
            }
            // The key is set before auditing so the log entry records the stored row's Id.
            areaInfo.Id = id;

            //审计
            await _sysLogServices.AuditAdd("AreaInfoServices", areaInfo, "Create");

            // The broadcast names only the entity type, so clients must reload the data to see
            // what changed.
            await _hubContext.Clients.All.SendAsync("OnEntityChanged", "AreaInfo");
            return Success(id);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="areaInfo"></param>
        /// <returns></returns>
        public async Task<ResultDto<int>> Update(AreaInfo areaInfo)
        {
            var rs = await Valid(areaInfo);
            if (!rs.Succeeded)
            {
                return rs;
            }

            // This stored copy is the before image for the audit entry; an unknown Id fails here
            // before anything is written.
            var dbAreaInfo = await QueryById(areaInfo.Id);
            if (dbAreaInfo == null)
            {
                return Fail<int>(L.Text["区域号不存在"]);
            }

            // Excludes the row's own Id, so saving a zone under its current code passes, while a
            // code held by another row is rejected. The lookup above matches by Id, so the
            // stored row being changed is the one read as the before image.
            if (await Any(r => r.Id != areaInfo.Id && r.AreaCode == areaInfo.AreaCode))
            {
                return Fail<int>(L.Text["区域号已存在"]);
            }

            // The base prefix is needed because this class's Update has the same parameter list;
            // without it the call would recurse into this method.
            if (!await base.Update(areaInfo))
            {
                return Fail<int>(L.Text["更新区域信息失败"]);
            }

            //审计
            await _sysLogServices.AuditUpdate("AreaInfoServices", dbAreaInfo, areaInfo, "Update");
            // Clients are notified only after the update and its audit entry have both completed.
            await _hubContext.Clients.All.SendAsync("OnEntityChanged", "AreaInfo");
            return Success(areaInfo.Id);
        }

        /// <summary>
        /// 删除 按照id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<ResultDto<bool>> Delete(int id)
        {
            // Delete skips Valid and checks only permission, rewrapping the errors as a bool
            // failure.
            var rs1 = await CheckPower();
            if (!rs1.Succeeded)
            {
                return Fail<bool>(rs1.Errors);
            }

            // Read wraps QueryById, so a missing row shows up as null Data rather than as a failed
            // result.
            var rs2 = await Read(id);
            var dbAreaInfo = rs2.Data;
            if (dbAreaInfo == null)
            {
                return Fail<bool>(L.Text["记录不存在,删除失败"]);
            }

            // The null-conditional check treats a null room list the same as no rooms, so the
            // delete goes ahead.
            var rs3 = await _roomInfoServices.ReadByAreaCode(dbAreaInfo.AreaCode);
            if (rs3.Data?.Count > 0)
            {
                return Fail<bool>(L.Text["客房信息表正在使用此数据，不能删除！"]);
            }

            // Passing the entity selects the inherited delete overload, not this Delete(int).
            if (!await Delete(dbAreaInfo))
            {
                return Fail<bool>(L.Text["删除区域信息失败"]);
            }

            //审计
            await _sysLogServices.AuditDelete("AreaInfoServices", dbAreaInfo, "Delete");

            await _hubContext.Clients.All.SendAsync("OnEntityChanged", "AreaInfo");
            return Success(true);
        }
    }





}
