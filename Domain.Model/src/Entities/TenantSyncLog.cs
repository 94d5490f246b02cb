/*
 * One sync run's start time, end time and success, all nullable.
 */
namespace Domain.Model.Entities;

public class TenantSyncLog : EntityBase
{
    public DateTime? StartSyncTime { get; set; }
    public DateTime? EndSyncTime { get; set; }
    public bool? IsSyncSuccess { get; set; }
}
