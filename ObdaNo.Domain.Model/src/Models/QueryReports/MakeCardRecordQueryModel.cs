/*
 * Card-making record filters: employee, card type and code, room, user name, bill number, a date
 * range and an in-use flag.
 */
using Domain.Model;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Domain.Model.Models.QueryReports;

public class MakeCardRecordQueryModel : QueryModel
{
    public string EmpID { get; set; }

    public int? CardTypeCode { get; set; }

    public string CardCode { get; set; }

    public string RoomName { get; set; }

    /// <summary>
    /// StartDate and EndDate are not nullable, so a fresh model carries DateTime.MinValue for both.
    /// </summary>
    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public bool StateInUse { get; set; } = false;

    public string UserName { get; set; }

    public string BillNo { get; set; }

}
