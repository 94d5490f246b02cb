/*
 * Holds the local client's settings as properties and turns the chosen update source into the path
 * and full address of the update manifest. Every setter goes through the base SetProperty.
 * UpdatePath is recomputed on every read from UpdateSource and AppName. GetUpdateUrl then appends
 * that path to the UpdateServer configuration value.
 */
using Application.Contracts.Dtos;
using Infrastructure.Shared.Configs;
using System.Text.Json.Serialization;

namespace Application;

/// <summary>
/// 本地客户端配置
/// </summary>
public class ApplicationConfig : Config
{
    private string id;
    public string Id
    {
        get => id;
        set => SetProperty(ref id, value);
    }
    private string? languageCode;
    /// <summary>
    /// 语言代码
    /// </summary>
    public string LanguageCode
    {
        // Reads back an empty string rather than null when no language code has been set.
        get => languageCode ?? "";
        set => SetProperty(ref languageCode, value);
    }
    
    private string? _mysqldPath;
    public string MysqldPath
    {
        get => _mysqldPath;
        set => SetProperty(ref _mysqldPath, value);

    }
    
    private string? mysqlDumpPath;
    public string MysqlDumpPath
    {
        get => mysqlDumpPath;
        set => SetProperty(ref mysqlDumpPath, value);
    }
    
    private string _mysqlConfigPath;
    public string MysqlConfigPath
    {
        get => _mysqlConfigPath;
        set => SetProperty(ref _mysqlConfigPath, value);
    }
    private DatabaseRestoreLogDto _databaseRestoreLog;
    public DatabaseRestoreLogDto DatabaseRestoreLog
    {
        get => _databaseRestoreLog;
        set => SetProperty(ref _databaseRestoreLog, value);
    }
    /// <summary>
    /// 更新路径
    /// </summary>
    [JsonIgnore]
    public override string UpdatePath
    {
        get
        {
            // The getter overwrites the stored field on each read. A known source maps to its own
            // manifest file under /{AppName}/Updates, while any other value keeps whatever the
            // setter or an earlier read left there. For example, AppName "X" with TestGithub gives
            // /X/Updates/AutoUpdaterStarterTest.xml, and that value stays in the field afterwards.
            _updatePath = UpdateSource switch
            {
                UpdateSource.Github => $"/{AppName}/Updates/AutoUpdaterStarter.xml",
                UpdateSource.TestGithub => $"/{AppName}/Updates/AutoUpdaterStarterTest.xml",
                UpdateSource.Gitlab => $"/{AppName}/Updates/AutoUpdaterStarter2.xml",
                UpdateSource.localhost_Gitee => $"/{AppName}/Updates/AutoUpdaterStarter3.xml",
                UpdateSource.Gitee => $"/{AppName}/Updates/AutoUpdaterStarter4.xml",
                UpdateSource.localhost_HTTPS_ralbenex_net => $"/{AppName}/Updates/AutoUpdaterStarter5.xml",
                 _ => _updatePath
            };
            return _updatePath;
        }
        set => SetProperty(ref _updatePath, value);
    }

    public override string GetUpdateUrl()
    {
        // The update server is a setting (UpdateServer, e.g. http://127.0.0.1:5024), not a fixed
        // outside host; unset, the check fails as the job's callback already handles (args.Error).
        return $"{Furion.App.Configuration["UpdateServer"]}{UpdatePath}";
    }
}
