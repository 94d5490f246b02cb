namespace ObdaNo.Domain.Model.Dtos;

/// <summary>
/// 分页结果: Rows is the total row count, Datas the rows of the page.
/// </summary>
public class PagerDto<T>
{
    public int Rows { get; set; }

    public List<T> Datas { get; set; } = [];
}
