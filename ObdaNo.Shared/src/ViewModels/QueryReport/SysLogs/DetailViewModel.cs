using ObdaNo.Domain.Model.Dtos.BillInfos;
using ObdaNo.Domain.Model.Entities;
using ObdaNo.Domain.Model.Models.QueryReports;
using Furion.DependencyInjection;
using Furion.RemoteRequest.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Domain.Shared;
using ObdaNo.Shared.Helper;
using ObdaNo.Shared.Views.QueryReport;
using WinWpf.Shared.Extensions;
using WinWpf.Shared.ViewModels.Base;
using ObdaNo.Shared.ViewModels.Base;

namespace ObdaNo.Shared.ViewModels.QueryReport.SysLogs;

public partial class DetailViewModel : ViewModelBase
{
    /// <summary>
    /// 系统日志
    /// </summary>
    [ObservableProperty]
    private ObdaNo.Domain.Model.Dtos.SysLogs.SysLogDto? _sysLog;
}
