/*
 * Backup log query that adds a start and end date to QueryModel.
 */
using Domain.Model;

namespace ObdaNo.Domain.Model.QueryModels.DataManagers;

public class DatabaseBackupLogQueryModel : QueryModel
{
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }
}
