// Stand-in for SqlSugar's SqlFunc: markers used inside query lambdas, translated to SQL by the queryable
// (AggregateCount after GroupBy becomes COUNT, DateDiff becomes TIMESTAMPDIFF); they are not run on the client.
namespace SqlSugar;

public static class SqlFunc
{
    public static int AggregateCount<T>(T thisValue) => throw new NotSupportedException("SqlFunc.AggregateCount is only for queries.");

    public static int DateDiff(DateType dateType, DateTime dateTime1, DateTime dateTime2) => throw new NotSupportedException("SqlFunc.DateDiff is only for queries.");
}
