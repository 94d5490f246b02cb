/*
 * System log filters by employee ID and IP address, with a non-nullable start and end date.
 */
using Domain.Model;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Domain.Model.Models.SysLogs;

public class SysLogQueryModel : QueryModel
{
    public string EmpID { get; set; }

    public string IPAddress { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }
}
