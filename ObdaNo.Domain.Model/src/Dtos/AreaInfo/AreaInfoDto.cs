/*
 * Carries one area's numeric code and name as a data grid row.
 */
namespace ObdaNo.Domain.Model.Dtos.AreaInfo;

public class AreaInfoDto : DataGridDto
{
    public int? AreaCode { get; set; }
    public string? AreaName { get; set; }
}
