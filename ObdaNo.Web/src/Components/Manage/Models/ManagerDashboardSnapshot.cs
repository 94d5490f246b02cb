using System;
using System.Collections.Generic;
using Infrastructure.Shared.Helpers;
using Infrastructure.Shared.Models;

namespace ObdaNo.Web.Components.Manage.Models;

/// <summary>
/// 管理端首页读取的运行快照。
/// </summary>
public sealed record ManagerDashboardSnapshot(
    string OperatingSystem,
    string Version,
    string RuntimeVersion,
    List<string> WebApiUrls,
    List<string> ClientUrls,
    ServiceStatusEnum WebService,
    ServiceStatusEnum DaemonService,
    ServiceStatusEnum DatabaseService,
    List<int> WebPorts,
    bool IsFirewallOpen,
    int OnlineClientCount,
    TimeSpan? WebServiceUptime);
