using Domain.IRepository;
using Domain.Model;
using ObdaNo.Domain.Model.Dtos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;

namespace ObdaNo.Domain.IRepository;

public interface IMakeCardRecordRepository : IBaseRepository<MakeCardRecord>
{
    Task<PagerDto<MakeCardRecord>> GetMakeCardRecord(MakeCardRecordQueryModel queryModel, PaginationModel paginationModel);
}
