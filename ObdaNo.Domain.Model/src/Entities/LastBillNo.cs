/*
 * Bill number counter for each header and date; BillNo() builds the next bill string from these
 * fields.
 */
using Domain.Model.Entities;
using Infrastructure.Shared.Extensions;

namespace ObdaNo.Domain.Model.Entities;

public class LastBillNo : EntityBase
{
    public string Header { get; set; }

    /// <summary>
    /// 例:TS23220201--> S2322 + YYYYMMDD
    /// </summary>
    public int IDDate { get; set; }

    public int? LastBillno { get; set; }

    /// <summary>
    /// Header, IDDate and the counter are joined with no separator. The counter is first passed
    /// through the PadLeft(5, '0') extension from Infrastructure.Shared.Extensions.
    /// </summary>
    public string BillNo() => $"{Header}{IDDate}{LastBillno.PadLeft(5, '0')}";
}
