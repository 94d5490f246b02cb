/*
 * Keeps the data-migration form between page visits and drives one migration. An uploaded Access
 * file is copied into wwwroot\Temps\Migrate under a random name, and the request is posted to the
 * Web service's restore endpoint. On success the file is deleted and cleared from the saved draft.
 * The last request is stored as a private copy under a lock, and GetLastRequest hands out a fresh
 * copy each time, so page edits never touch the stored one. Only the migration takes the session's
 * exclusive gate; uploading takes just an operation token.
 */
using Application.Contracts;
using Application.Contracts.Dtos;
using ObdaNo.Application.Contracts.Dtos.Others;
using ObdaNo.Web.Components.Manage.Models;
using ObdaNo.Web.Components.Manage.Shared;
using Infrastructure.Shared.Extensions;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ObdaNo.Web.Components.Manage.Services;

/// <summary>
///     数据迁移需求的短期上传和请求状态。
/// </summary>
public sealed class ManagerMigrationService
{
    private static readonly string UploadDirectory = Path.Combine(
        AppContext.BaseDirectory,
        "wwwroot",
        "Temps",
        "Migrate");
    /// <summary>
    /// Upload limit of 2 GiB (2^31 bytes), passed to OpenReadStream.
    /// </summary>
    private const long MaxAccessFileSize = 2_147_483_648;

    private readonly HttpClient _httpClient;
    private readonly IServerInfoServices _serverInfoServices;
    private readonly ManagerSessionService _sessionService;
    private readonly Lock _syncRoot = new();
    /// <summary>
    /// Stored copy of the last request; while it is null, GetLastRequest returns the defaults.
    /// </summary>
    private MigrateOldDataDto? _lastRequest;

    /// <summary>
    ///     初始化迁移服务并保持请求草稿在单次应用进程内唯一。
    /// </summary>
    public ManagerMigrationService(
        HttpClient httpClient,
        IServerInfoServices serverInfoServices,
        ManagerSessionService sessionService)
    {
        _httpClient = httpClient;
        _serverInfoServices = serverInfoServices;
        _sessionService = sessionService;
    }

    /// <summary>
    ///     获取上次保存的请求副本；UI 修改副本不会影响服务中的操作队列。
    /// </summary>
    public MigrateOldDataDto GetLastRequest()
    {
        lock (_syncRoot)
        {
            return Clone(_lastRequest) ?? CreateDefaultRequest();
        }
    }

    private void SaveLastRequest(MigrateOldDataDto request)
    {
        lock (_syncRoot)
        {
            _lastRequest = Clone(request);
        }
    }

    /// <summary>
    ///     为外部修改准备副本，避免 UI 绑定对象与发送中的请求共享引用。
    /// </summary>
    public void SaveRequestDraft(MigrateOldDataDto request)
    {
        SaveLastRequest(request);
    }

    /// <summary>
    ///     清理上次异常中断遗留的 Access 文件；只删除明确约定的上传目录。
    /// </summary>
    public static void CleanupStaleFiles()
    {
        try
        {
            // Deletes every file directly in the upload directory, not in subdirectories; any
            // error ends the cleanup silently.
            if (!Directory.Exists(UploadDirectory))
            { return; }
            foreach (var filePath in Directory.EnumerateFiles(UploadDirectory))
            {
                File.Delete(filePath);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    ///     保存浏览器上传文件；失败时清理临时文件，避免上传目录遗留无引用文件。
    /// </summary>
    public async Task<string> SaveAccessFileAsync(IBrowserFile file,
        CancellationToken cancellationToken = default)
    {
        using var operation = _sessionService.BeginOperation();
        var extension = Path.GetExtension(file.Name);
        // Only .mdb and .access are accepted, compared case-insensitively, so "Data.MDB" passes.
        if (!extension.Equals(".mdb", StringComparison.OrdinalIgnoreCase) &&
            !extension.Equals(".access", StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException(L.Text["无效的数据库文件"]);
        }

        Directory.CreateDirectory(UploadDirectory);
        // A random 32-hex-digit name keeps the original extension and keeps uploads from
        // colliding.
        var targetPath = Path.Combine(UploadDirectory, $"{Guid.NewGuid():N}{extension}");
        try
        {
            await using var source = file.OpenReadStream(MaxAccessFileSize, cancellationToken);
            await using var target = File.Create(targetPath);
            await source.CopyToAsync(target, cancellationToken);
            return targetPath;
        }
        catch
        {
            // A cancelled or failed copy removes the partial file before the exception is rethrown
            // to the caller.
            DeleteUploadedFile(targetPath);
            throw;
        }
    }

    /// <summary>
    ///     执行迁移请求；成功后执行完成回调，供文件上传重置输入控件。
    /// </summary>
    public async Task<ManagerOperationResult> MigrateAsync(
        MigrateOldDataDto request,
        Func<ManagerOperationResult, Task>? onSuccess = null,
        CancellationToken cancellationToken = default)
    {
        using var operation = _sessionService.BeginOperation();
        if (!_sessionService.TryBeginExclusiveOperation())
        {
            return ManagerOperationResult.Failure(L.Text["当前正在执行其他操作，请稍后再试"]);
        }

        try
        {
            // The draft is saved before sending, so the form can be restored even when the
            // migration fails.
            SaveLastRequest(request);

            // The session id is set on the caller's object after the copy was saved, and Clone
            // does not copy WindowsSessionId, so the stored draft never carries it.
            if (request.UseWindowAuth)
            {
                using var process = Process.GetCurrentProcess();
                request.WindowsSessionId = process.SessionId;
            }
            else
            {
                request.WindowsSessionId = null;
            }

            var url = _serverInfoServices.GetEntryUrl() + "/Api/DatabaseBackupLog/RestoreOldDatabase";
            var response = await _httpClient.PostAsJsonAsync<MigrateOldDataDto, ResultDto>(
                url, request, null, cancellationToken);
            // A null response gives the generic failure; an unsuccessful one returns its Errors.
            if (response is null)
            {
                return ManagerOperationResult.Failure(L.Text["操作失败"]);
            }

            if (!response.Succeeded)
            {
                return ManagerOperationResult.Failure(response.Errors);
            }

            // The uploaded file is removed only after success, so a failed migration can be
            // retried with the same file.
            CleanupUploadedRequest(request);
            var result = ManagerOperationResult.Success(response.Message);
            if (onSuccess is not null)
            {
                // An exception from onSuccess is caught below and turns the result into a failure
                // even though the migration itself succeeded.
                await onSuccess(result);
            }

            return result;
        }
        catch (Exception ex)
        {
            return ManagerOperationResult.Failure(ex.Message);
        }
        finally
        {
            _sessionService.EndExclusiveOperation();
        }
    }

    private void CleanupUploadedRequest(MigrateOldDataDto request)
    {
        // The draft's file path is cleared only when it lay inside the upload directory; a path
        // elsewhere stays in the draft.
        if (!DeleteUploadedFile(request.AccessDbFile))
        {
            return;
        }

        request.AccessDbFile = string.Empty;
        SaveLastRequest(request);
    }

    private static bool DeleteUploadedFile(string? filePath)
    {
        if (string.IsNullOrWhiteSpace(filePath))
        {
            return false;
        }

        try
        {
            var fullPath = Path.GetFullPath(filePath);
            // The separator added to the root stops a sibling path such as "Temps\Migrate2\x.mdb"
            // from passing the prefix check.
            var uploadRoot = Path.GetFullPath(UploadDirectory) + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(uploadRoot, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }

            // True whenever the path is inside the upload directory, even if the file was already
            // gone; errors during deletion return false.
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    ///     丢弃已上传但未能开启迁移操作的文件，避免临时文件留到下次启动才清理。
    /// </summary>
    public void DiscardAccessFile(string? filePath)
    {
        // The result is ignored; paths outside the upload directory are left untouched.
        DeleteUploadedFile(filePath);
    }

    private static MigrateOldDataDto CreateDefaultRequest()
    {
        // First-visit defaults: the local SQL Server Express instance, database obdaNo, login "sa"
        // with an empty password and no Access file.
        return new MigrateOldDataDto
        {
            DbType = "SqlServer",
            DbServer = ".\\SQLEXPRESS",
            DbName = "obdaNo",
            AccessDbFile = string.Empty,
            DbUser = "sa",
            DbPwd = string.Empty
        };
    }

    private static MigrateOldDataDto? Clone(MigrateOldDataDto? source)
    {
        if (source is null)
        {
            return null;
        }

        // Copies seven settings; WindowsSessionId is not among them.
        return new MigrateOldDataDto
        {
            DbType = source.DbType,
            DbServer = source.DbServer,
            DbName = source.DbName,
            AccessDbFile = source.AccessDbFile,
            UseWindowAuth = source.UseWindowAuth,
            DbUser = source.DbUser,
            DbPwd = source.DbPwd
        };
    }
}
