/*
 * One page of items plus paging numbers; page count and HasMore are derived from them.
 */
namespace Domain.Model;

public class PageModel<T>
{
    public PageModel()
    {
    }

    public PageModel(int pageIndex, int total, int pageSize, List<T> items)
    {
        PageIndex = pageIndex;
        Total = total;
        PageSize = pageSize;
        Items = items;
    }

    /// <summary>
    /// Rounds up: Total 45 with PageSize 20 gives 3 pages.
    /// </summary>
    public int TotalPage => (int)Math.Ceiling(Total / (decimal)PageSize);

    public int PageIndex { get; set; } = 1;

    public int PageSize { get; set; } = 20;

    public bool HasMore => PageIndex * PageSize < Total;

    public int Total { get; set; }

    public List<T> Items { get; set; }

    public PageModel<TOut> ConvertTo<TOut>()
    {
        // Copies paging numbers only; Items is left null.
        return new PageModel<TOut>(PageIndex, Total, PageSize, null);
    }
}
