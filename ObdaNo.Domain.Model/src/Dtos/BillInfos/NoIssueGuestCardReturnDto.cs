/*
 * Returns only the bill number after a no-card operation.
 */
namespace ObdaNo.Domain.Model.Dtos.BillInfos;

public class NoIssueGuestCardReturnDto
{
    public string BillNo { get; set; }
}
