namespace Domain.Model;

public class QueryDto<T>
{
    public QueryDto()
    {
    }

    [System.Text.Json.Serialization.JsonConstructor]
    public QueryDto(T queryModel, PaginationModel paginationModel)
    {
        QueryModel = queryModel;
        PaginationModel = paginationModel;
    }

    #region  属性集

    public T QueryModel { get; set; }

    public PaginationModel PaginationModel { get; set; }

    #endregion
}

/// <summary>
/// TotalPage uses integer division and adds one for any remainder, so TotalNumber 41 with PageSize
/// 20 gives 3. A PageSize of 0 throws DivideByZeroException. PageNumber counts from 1. TotalPage
/// and CanLoadNextPage are not linked, so the caller must keep them consistent.
/// </summary>
public class PaginationModel
{
    #region Property

    /// <summary>
    /// Gets or sets whether paging is disabled.
    /// </summary>
    public bool DisablePager { get; set; }

    /// <summary>
    /// Get the total number of search results
    /// </summary>
    public int TotalNumber { get; set; }

    /// <summary>
    /// Get total pages of search.
    /// </summary>
    public int TotalPage =>
        TotalNumber % PageSize != 0 ? TotalNumber / PageSize + 1 : TotalNumber / PageSize;

    /// <summary>
    /// Gets or sets the page number starting from 1.
    /// </summary>
    public int PageNumber { get; set; } = 1;

    /// <summary>
    /// Gets or sets the page size, default value is 20.
    /// </summary>
    public int PageSize { get; set; } = 20;

    /// <summary>
    /// 按字段排序
    /// </summary>
    public string? OrderByFileds { get; set; }

    /// <summary>
    /// 可以加载下一页
    /// </summary>
    public bool CanLoadNextPage { get; set; } = true;

    /// <summary>
    /// 查询条件
    /// </summary>
    public string? Conditions { get; set; }

    #endregion
}
