/*
 * Bill query filters: building, layer, room, status, employee, guest name, a nullable date range,
 * TimeMode and AheadTime.
 */
using Domain.Model;

namespace ObdaNo.Domain.Model.Models.QueryReports;

public class BillInfoQueryModel : QueryModel
{
    public string BuildingCode { get; set; }

    public string LayerCode { get; set; }

    public string RoomName { get; set; }

    /// <summary>
    /// Nullable int, so null is kept apart from every status code.
    /// </summary>
    public int? Status { get; set; }

    public string EmpID { get; set; }

    public string GuestName { get; set; }

    public DateTime? StartDate { get; set; }

    public DateTime? EndDate { get; set; }

    public string TimeMode { get; set; }

    public int? AheadTime { get; set; }
}
