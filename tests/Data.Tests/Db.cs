using Infrastructure.Repository;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using ObdaNo.Infrastructure.SqlSugar;
using SqlSugar;

namespace Data.Tests;

/// <summary>
/// The database client as the server wires it: ObdaNo.Infrastructure.SqlSugar AddSqlSugar reading ConnectionStrings:Default
/// (here from the environment variable ConnectionStrings__Default that scripts/db.sh exports).
/// </summary>
internal static class Db
{
    public static readonly ISqlSugarClient Client = new ServiceCollection()
        .AddSqlSugar(new ConfigurationBuilder().AddEnvironmentVariables().Build())
        .BuildServiceProvider()
        .GetRequiredService<ISqlSugarClient>();

    public static UnitOfWorkManage Uow() => new(Client);

    /// <summary>
    /// A short code of its own for each test, so tests running side by side on the shared
    /// database only read their own rows.
    /// </summary>
    public static string Code(int length = 6) => Guid.NewGuid().ToString("N")[..length].ToUpperInvariant();

    public static int Number() => Random.Shared.Next(100_000_000, int.MaxValue);
}
