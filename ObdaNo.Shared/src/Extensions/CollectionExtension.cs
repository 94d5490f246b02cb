namespace ObdaNo.Shared.Extensions;

/// <summary>
/// 集合扩展
/// </summary>
public static class CollectionExtension
{
    /// <summary>
    /// 清空集合，返回集合本身
    /// </summary>
    public static TCollection ClearAll<TCollection>(this TCollection collection) where TCollection : System.Collections.IList
    {
        collection.Clear();
        return collection;
    }

    /// <summary>
    /// 追加一项，返回集合本身
    /// </summary>
    public static TCollection AddItem<TCollection, T>(this TCollection collection, T item) where TCollection : ICollection<T>
    {
        collection.Add(item);
        return collection;
    }

    /// <summary>
    /// 追加多项
    /// </summary>
    public static void AddRangeX<T>(this ICollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            collection.Add(item);
        }
    }
}
