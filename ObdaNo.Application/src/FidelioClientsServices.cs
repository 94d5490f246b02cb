/*
 * Gives callers the stored FidelioClients records one page at a time. The constructor hands the
 * injected repository to BaseServices, whose QueryPage reads the page and whose Success wraps it
 * in a ResultDto.
 */
using Application;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Entities;
using Furion.DependencyInjection;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Application
{
    public class FidelioClientsServices : BaseServices<FidelioClients>, IFidelioClientsServices
    {
        public FidelioClientsServices(IFidelioClientsRepository fidelioClientsRepository) : base(fidelioClientsRepository) { }

        /// <summary>
        /// 同步数据
        /// </summary>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        public async Task<ResultDto<global::Domain.Model.PageModel<FidelioClients>>> SyncData(int pageIndex, int pageSize = 500)
        {
            // Null goes in the first argument, and pageSize defaults to 500 rows, so callers fetch
            // later batches by raising pageIndex.
            var result = await QueryPage(null, pageIndex, pageSize);
            return Success(result);
        }
    }
}
