/*
 * Registers one SqlSugarScope, built from a single connection string and database type, as the
 * singleton ISqlSugarClient for dependency injection. When the type is MySQL, an entity hook marks
 * any property named "id", in any letter case, as the primary key, and also as auto-increment when
 * it is an int.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace Infrastructure.SqlSugar;

/// <summary>SqlSugar 依赖注入扩展。</summary>
public static class SqlSugarConfig
{
    /// <summary>注册 SqlSugarScope 为单例。</summary>
    public static IServiceCollection AddSqlSugar(
        this IServiceCollection services,
        string connectionString,
        DbType dbType = DbType.MySql)
    {
        // The scope is built once, at registration, so every resolved ISqlSugarClient shares this
        // instance.
        var sqlSugar = new SqlSugarScope(new List<ConnectionConfig>
        {
            new ConnectionConfig
            {
                DbType = dbType,
                ConnectionString = connectionString,
                IsAutoCloseConnection = true,
                LanguageType = LanguageType.English,
                ConfigId = connectionString,
                MoreSettings = new ConnMoreSettings(),
                ConfigureExternalServices = new ConfigureExternalServices
                {
                    EntityService = (_, column) =>
                    {
                        if (dbType != DbType.MySql)
                        {
                            return;
                        }

                        if (column.PropertyName.Equals("id", StringComparison.OrdinalIgnoreCase))
                        {
                            column.IsPrimarykey = true;
                            // Only int ids become identity columns; a long or Guid id stays a
                            // plain primary key.
                            if (column.PropertyInfo.PropertyType == typeof(int))
                            {
                                column.IsIdentity = true;
                            }
                        }
                    },
                    EntityNameService = (_, _) => { }
                }
            }
        });

        return services.AddSingleton<ISqlSugarClient>(sqlSugar);
    }
}
