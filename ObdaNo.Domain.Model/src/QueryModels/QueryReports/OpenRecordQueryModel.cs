/*
 * Open record query that adds a single SearchText to QueryModel.
 */
using Domain.Model;

namespace ObdaNo.Domain.Model.QueryModels.QueryReports;

public class OpenRecordQueryModel : QueryModel
{
    public string SearchText { get; set; }
}
