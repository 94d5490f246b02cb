/*
 * Zips the application's logs folder on each trigger and posts it to the cloud server's log upload
 * endpoint as multipart form data. Before uploading, SetHeader puts identifying headers on the
 * shared cloud client. The first run swaps the trigger for a four-hour one. Every exception inside
 * the run is discarded without logging, and base.ExecuteAsync runs either way.
 */
using Application;
using ObdaNo.Domain.Shared;
using ObdaNo.Domain.Shared.Jobs;
using Furion.DependencyInjection;
using Furion.Schedule;
using Infrastructure.Shared.CloudServers;
using Infrastructure.Shared.Configs;
using Infrastructure.Shared.Helpers;
using Serilog;
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static Z.ExtensionMethods.VB.Extensions_507;
using static Z.ExtensionMethods.VB.Extensions_508;
using static Z.ExtensionMethods.VB.Extensions_566;

namespace ObdaNo.Application.Jobs;

public class UploadLogJob : JobBase, ISingleton, IPrivateDependency
{
    public const string JobId = "UploadLogJob";
    public const string TriggerId = "UploadLogJob.Trigger.1";
    public const int Period = 1000 * 60;
    /// <summary>
    /// 1000 × 3600 × 4 = 14,400,000 ms, four hours, the period of the trigger UpdateTrigger
    /// installs.
    /// </summary>
    public const int Period2 = 1000 * 3600 * 4;
    private ApplicationConfigService _applicationConfigService;
    private SystemConfig _systemConfig;
    private readonly ISchedulerFactory _schedulerFactory;
    public UploadLogJob(ISchedulerFactory schedulerFactory, ApplicationConfigService applicationConfigService, SystemConfig systemConfig) : base(schedulerFactory)
    {
        _applicationConfigService = applicationConfigService;
        _systemConfig = systemConfig;
        _schedulerFactory = schedulerFactory;
    }

    public override async Task ExecuteAsync(JobExecutingContext context, CancellationToken stoppingToken)
    {
        try
        {
            UpdateTrigger();

            await SetHeader();
            byte[] bytes = await ZipHelper.SafelyCreateZipFromDirectory(Path.Combine(AppContext.BaseDirectory, "logs"));
            string fileName = "logs.zip";
            // A non-empty System_AuthorKey goes into the file name: a key abc gives logs.abc.zip;
            // otherwise the name stays logs.zip.
            if (_systemConfig.System_AuthorKey.IsNotNullOrEmpty())
            {
                fileName = "logs." + _systemConfig.System_AuthorKey + ".zip";
            }

            var content = new MultipartFormDataContent();
            content.Add(new ByteArrayContent(bytes), "logsZip", fileName);
            // The zip is sent under the form field logsZip; the response is not inspected.
            await CloudServerHttpClient.Instance.PostAsync("/ObdanoLog/Upload", content, stoppingToken);
        }
        catch (Exception)
        {
        }

        await base.ExecuteAsync(context, stoppingToken);
    }

    public void UpdateTrigger()
    {
        var job = _schedulerFactory.GetJob(JobId);
        var trigger = job.GetTrigger(TriggerId);

        // A blank description marks the starting trigger, which is swapped for a four-hour one
        // described as updated; later runs see that description and keep it.
        if (trigger?.Description.IsNullOrWhiteSpace() == true)
        {
            job.RemoveTrigger(TriggerId);
            TriggerBuilder triggerBuilder = TriggerBuilder.Period(Period2);
            triggerBuilder.SetDescription("updated");
            triggerBuilder.SetTriggerId(TriggerId);
            job.AddTrigger(triggerBuilder);
        }
    }

    /// <summary>
    /// Headers go on the shared client's defaults, so each is added only when absent; otherwise
    /// every run would add another value.
    /// </summary>
    private async Task SetHeader()
    {
        //设置上传日志记录的HTID与System_CompanyName
        if (!CloudServerHttpClient.Instance.DefaultRequestHeaders.Contains("HTID"))
        {
            // The config is read only while HTID is absent; a blank Id adds nothing, so the next
            // run reads the config and tries again.
            var applicationConfig = await _applicationConfigService.GetConfigAsync();
            if (applicationConfig.Id.IsNotNullOrWhiteSpace())
            {
                CloudServerHttpClient.Instance.DefaultRequestHeaders.Add("HTID", applicationConfig.Id);
            }
        }

        if (!CloudServerHttpClient.Instance.DefaultRequestHeaders.Contains("System_CompanyName"))
        {
            // The company name is sent as Base64 of its UTF-8 bytes, which keeps non-ASCII
            // characters out of the header value.
            string System_CompanyName = Convert.ToBase64String(Encoding.UTF8.GetBytes(_systemConfig.System_CompanyName));
            CloudServerHttpClient.Instance.DefaultRequestHeaders.Add("System_CompanyName", System_CompanyName);
        }
    }
}
