/*
 * Returns an issued card's bill number and integer AutoCode to the caller.
 */
namespace ObdaNo.Domain.Model.Dtos.BillInfos;

public class IssueGuestCardReturnDto
{
    public string BillNo { get; set; }

    public int AutoCode { get; set; }
}
