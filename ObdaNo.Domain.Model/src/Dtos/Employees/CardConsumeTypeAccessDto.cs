/*
 * One card consume type, its byte code and name, as a DataGridDto row.
 */
namespace ObdaNo.Domain.Model.Dtos.Employees;

public class CardConsumeTypeAccessDto : DataGridDto
{
    public byte TypeCode { get; set; }

    public string ConsumeName { get; set; }
}
