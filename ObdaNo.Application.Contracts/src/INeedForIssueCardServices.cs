using System.Threading.Tasks;
using Application.Contracts;
using Application.Contracts.Dtos;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using Furion.DependencyInjection;
using Furion.DynamicApiController;

namespace ObdaNo.Application.Contracts
{
    /// <summary>
    /// 待发订房单表服务
    /// </summary>
    public interface INeedForIssueCardServices : IBaseServices<NeedForIssueCard>, ITransient, IPrivateDependency,
        IDynamicApiController
    {
        /// <summary>
        /// 查询订房单数据的url
        /// </summary>
        public const string GetBillInfosUrl = "/Api/NeedForIssueCard/GetBillInfos";

  
        /// <summary>
        /// 查询订房单数据
        /// </summary>
        /// <param name="queryDto"></param>
        /// <returns></returns>
        Task<ResultDto<PagerDto<NeedForIssueCard>>> GetBillInfos(QueryDto<BillInfoQueryModel> queryDto);
    }
}
