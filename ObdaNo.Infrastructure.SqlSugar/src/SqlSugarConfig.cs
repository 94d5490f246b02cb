/*
 * Registers SqlSugar for MySQL by picking a connection string, filling its {Port} token and
 * passing it to the shared Infrastructure.SqlSugar registration. The port comes from the DbPort
 * setting. A configured or environment connection string takes priority over the AES-decrypted
 * built-in one.
 */
using System;
using System.Globalization;
using Infrastructure.Shared.Helpers;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ObdaNo.Infrastructure.SqlSugar
{
    public static class SqlSugarConfig
    {
        public static IServiceCollection AddSqlSugar(this IServiceCollection services,
           IConfiguration configuration)
        {
            // TryParse fails on a missing key or text like "abc", so both use the fallback; "3307"
            // gives 3307.
            if (!int.TryParse(configuration["DbPort"], out var port))
            {
                port = 3366; // fallback
            }

            // A connection string set for this machine (ConnectionStrings:Default, or the
            // environment variable ConnectionStrings__Default) is used before the hidden one.
            var connStr = configuration.GetConnectionString("Default");
            // An empty setting counts as absent and falls through to the environment variable.
            if (string.IsNullOrEmpty(connStr))
                connStr = Environment.GetEnvironmentVariable("ConnectionStrings__Default");
            if (!string.IsNullOrEmpty(connStr))
            {
                // The match ignores case; with port 3307, "Port={Port}" becomes "Port=3307", and
                // strings without the token pass unchanged.
                connStr = connStr.Replace("{Port}", port.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
                // The global:: prefix is needed because, inside ObdaNo, a bare Infrastructure
                // would resolve to ObdaNo.Infrastructure.
                return global::Infrastructure.SqlSugar.SqlSugarConfig.AddSqlSugar(services, connStr, global::SqlSugar.DbType.MySql);
            }

            const string encryptedConnStr = "ENCRYPTED_CONNECTION_STRING_PLACEHOLDER";

            // Only reached when neither configuration nor the environment supplies a non-empty
            // string.
            var decryptedConnStr = AESHelper.DecryptAES(
                encryptedConnStr,
                "AES_KEY_PLACEHOLDER",
                "AES_IV_PLACEHOLDER");

            // Replace the port placeholder in your connection string
            decryptedConnStr = decryptedConnStr.Replace("{Port}", port.ToString(CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);

            return global::Infrastructure.SqlSugar.SqlSugarConfig.AddSqlSugar(services, decryptedConnStr, global::SqlSugar.DbType.MySql);
        }
    }
}
