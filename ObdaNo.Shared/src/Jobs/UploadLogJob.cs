using Furion.Schedule;
using Infrastructure.Shared.Helpers;
using ObdaNo.Domain.Shared.Jobs;
using Serilog;

namespace ObdaNo.Shared.Jobs;

/// <summary>
/// 定时把客户端日志打包上传到服务端（/Api/UploadLog/ClientUpload）
/// </summary>
public class UploadLogJob : JobBase, ISingleton
{
    private readonly HttpClient _httpClient;

    public UploadLogJob(ISchedulerFactory schedulerFactory, HttpClient httpClient) : base(schedulerFactory)
    {
        _httpClient = httpClient;
    }

    public override async Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken)
    {
        try
        {
            byte[] bytes = await ZipHelper.SafelyCreateZipFromDirectory(Path.Combine(AppContext.BaseDirectory, "logs"));
            var content = new MultipartFormDataContent();
            content.Add(new ByteArrayContent(bytes), "file", "logs.zip");
            await _httpClient.PostAsync("/Api/UploadLog/ClientUpload", content, stoppingToken);
        }
        catch (Exception ex)
        {
            Log.Error("UploadLogJob:" + ex.Message);
        }

        await base.ExecuteAsync(context, stoppingToken);
    }
}
