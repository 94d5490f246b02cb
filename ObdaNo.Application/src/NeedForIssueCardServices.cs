/*
 * Exposes need-for-issue-card records as a dynamic API service, with GetBillInfos filtering them
 * by mission status through the repository handed to the base service.
 */
using ObdaNo.Application.Contracts;
using ObdaNo.Domain.IRepository;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using Furion.DependencyInjection;
using Furion.DynamicApiController;

namespace ObdaNo.Application;

/// <summary>
/// 发卡需求单服务实现
/// </summary>
public class NeedForIssueCardServices : BaseServices<NeedForIssueCard>, INeedForIssueCardServices, ITransient, IDynamicApiController
{
    public NeedForIssueCardServices(INeedForIssueCardRepository needForIssueCardRepository) : base(needForIssueCardRepository)
    {
    }

    public async Task<ResultDto<PagerDto<NeedForIssueCard>>> GetBillInfos(global::Domain.Model.QueryDto<BillInfoQueryModel> queryDto)
    {
        // Loads every record whose MissionStatus equals the query's Status, with no paging, so
        // Rows is just the size of the returned list.
        var result = await Query(n => n.MissionStatus == queryDto.QueryModel.Status);
        return Success(new PagerDto<NeedForIssueCard>() { Datas = result, Rows = result.Count });
    }
}
