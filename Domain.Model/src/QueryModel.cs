namespace Domain.Model;

public class QueryModel
{
    public QueryType QueryType { get; set; }
}

/// <summary>
/// Reload is 0, so an unset QueryType means reload from the start.
/// </summary>
public enum QueryType
{
    /// <summary>
    /// 重头再加载
    /// </summary>
    Reload = 0,

    /// <summary>
    /// 加载下一页
    /// </summary>
    Next = 1,

    // Client names: a first/initial/new query reloads from page one, a scroll loads the next page.
    Initialize = Reload,
    First = Reload,
    Query = Reload,
    Page = Reload,
    Scroll = Next,
}
