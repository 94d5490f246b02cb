/*
 * Builds a filtered SqlSugar query over SysLog rows and returns them newest Id first. The optional
 * filters are IP address and creating user, and a creation-time window is always applied. The
 * result is either every match or one page with its total row count.
 */
using System.Threading.Tasks;
using Domain.IRepository.UnitOfWorks;
using Domain.Model;
using Infrastructure.Repository;
using Infrastructure.Shared.Extensions;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.SysLogs;
using SqlSugar;

namespace ObdaNo.Infrastructure.Repository
{
    public class SysLogRepository : BaseRepository<SysLog>, ISysLogRepository
    {
        public SysLogRepository(IUnitOfWorkManage unitOfWorkManage) : base(unitOfWorkManage)
        {
        }

        public async Task<PagerDto<SysLog>> GetByPager(SysLogQueryModel queryModel,
            PaginationModel paginationModel)
        {
            // Null arguments fall back to default models, so the filters below can read properties
            // without null checks.
            queryModel ??= new SysLogQueryModel();
            paginationModel ??= new PaginationModel();
            var query = Db.Queryable<SysLog>();
            if (queryModel.IPAddress?.IsNotEmptyOrNull() == true)
                query = query.Where(syslog => syslog.IPAddress == queryModel.IPAddress);
            // An EmpID of "-1" is treated like an empty one and adds no user filter.
            if (queryModel.EmpID?.IsNotEmptyOrNull() == true && queryModel.EmpID != "-1")
                query = query.Where(syslog => syslog.CreateUser == queryModel.EmpID);

            // Both bounds are inclusive, and the upper one is EndDate plus 24 hours. An EndDate at
            // midnight on the 5th admits rows up to midnight on the 6th, which covers the whole
            // end day.
            query = query.Where(syslog => syslog.CreateTime >= queryModel.StartDate && syslog.CreateTime <= queryModel.EndDate.AddHours(24));

            var query2 = query.OrderByDescending(syslog => new { syslog.Id })
                .Select(syslog => syslog);
            // ToPageListAsync fills this counter with the full match count; the unpaged branch
            // leaves it at zero.
            var total = (RefAsync<int>)0;
            var datas = paginationModel.DisablePager ? await query2.ToListAsync() : await query2.ToPageListAsync(paginationModel.PageNumber, paginationModel.PageSize, total);
            return new PagerDto<SysLog>()
            {
                Rows = total.Value,
                Datas = datas
            };
        }
    }
}
