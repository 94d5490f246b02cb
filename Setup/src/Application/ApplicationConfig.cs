/*
 * Holds the setup program's saved settings: id, language, MySQL tool and config paths, and the
 * last database restore log. Each write goes through the base class's SetProperty. UpdatePath is
 * computed from UpdateSource and AppName and left out of JSON, and GetUpdateUrl builds the update
 * address from it.
 */
using System.Text.Json.Serialization;
using Application.Contracts.Dtos;
using Infrastructure.Shared.Configs;

namespace Application;

public class ApplicationConfig : Config
{
    private string? _id;
    public string? Id { get => _id; set => SetProperty(ref _id, value); }

    private string? _languageCode = "";
    /// <summary>
    /// The getter turns a null field into "", so readers never get null even after a null is
    /// assigned.
    /// </summary>
    public string LanguageCode { get => _languageCode ?? ""; set => SetProperty(ref _languageCode, value); }

    private string? _mysqldPath;
    public string? MysqldPath { get => _mysqldPath; set => SetProperty(ref _mysqldPath, value); }

    private string? _mysqlDumpPath;
    public string? MysqlDumpPath { get => _mysqlDumpPath; set => SetProperty(ref _mysqlDumpPath, value); }

    private string? _mysqlConfigPath;
    public string? MysqlConfigPath { get => _mysqlConfigPath; set => SetProperty(ref _mysqlConfigPath, value); }

    private DatabaseRestoreLogDto? _databaseRestoreLog;
    public DatabaseRestoreLogDto? DatabaseRestoreLog { get => _databaseRestoreLog; set => SetProperty(ref _databaseRestoreLog, value); }

    [JsonIgnore]
    public override string UpdatePath
    {
        // The getter stores its result back into _updatePath, so an unlisted UpdateSource returns
        // the last stored path. For example, UpdateSource.国内测试 with AppName "X" gives
        // "/X/Updates/AutoUpdaterStarterTest.xml".
        get => _updatePath = UpdateSource switch
        {
            UpdateSource.国内 => $"/{AppName}/Updates/AutoUpdaterStarter.xml",
            UpdateSource.国内测试 => $"/{AppName}/Updates/AutoUpdaterStarterTest.xml",
            UpdateSource.国内新 => $"/{AppName}/Updates/AutoUpdaterStarter2.xml",
            UpdateSource.国内新2 => $"/{AppName}/Updates/AutoUpdaterStarter3.xml",
            UpdateSource.国内新3 => $"/{AppName}/Updates/AutoUpdaterStarter4.xml",
            UpdateSource.国内新4 => $"/{AppName}/Updates/AutoUpdaterStarter5.xml",
            _ => _updatePath,
        };
        set => SetProperty(ref _updatePath, value);
    }

    public override string GetUpdateUrl()
    {
        // The result follows the UpdateSource in effect when this is called.
        return "https://updates.example" + UpdatePath;
    }
}
