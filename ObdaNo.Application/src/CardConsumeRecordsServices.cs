/*
 * Application service over card consumption records that adds only a paged sync read to what
 * BaseServices provides; the constructor hands the records repository to the base class, whose
 * QueryPage SyncData uses.
 */
using Application;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.IRepository;
using Domain.Model;
using Domain.Model.Entities;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Shared;
using Furion;
using Serilog;

namespace ObdaNo.Application
{
    public class CardConsumeRecordsServices : BaseServices<CardConsumeRecords>, ICardConsumeRecordsServices
    {
        public CardConsumeRecordsServices(ICardConsumeRecordsRepository cardConsumeRecordsRepository) : base(
            cardConsumeRecordsRepository)
        {
        }
        /// <summary>
        /// 数据同步，分页
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<PageModel<CardConsumeRecords>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // No filter and ordering by Id, 500 rows a page by default, so a caller can page
            // through every record in a stable order.
            var requestData = await base.QueryPage(null, pageIndex, pageSize, nameof(EntityBase.Id));
            return Success(requestData);
        }
    }
}
