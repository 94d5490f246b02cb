/*
 * Checks for and creates inbound Windows Firewall rules by running netsh through
 * CmdHelper.ExecuteCmd, after testing the rule name against SafeRuleName before it goes into the
 * command line.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Z.ExtensionMethods.VB;

namespace Infrastructure.Shared.Helpers;

public class FirewallHelper
{
    /// <summary>
    /// Allows only word characters, dots and hyphens; an empty string also matches.
    /// </summary>
    private static readonly Regex SafeRuleName = new(@"^[\w.\-]*$");

    public void NetFwAddPorts(string name, int port, string protocol = "TCP")
    { }

    public void NetFwAddApps(string name, string executablePath)
    { }

    public void NetFwDelPorts(int port, string protocol = "TCP")
    { }

    public void NetFwDelApps(string executablePath)
    { }

    /// <summary>
    /// 명시된 포트_이름으로 포트가 열린 내역이 있는지 확인합니다
    /// </summary>
    public static bool CheckPort(string name, int port) => CheckPort(name, [port]);

    /// <summary>
    /// 명시된 포트_이름으로 포트가 열린 내역이 있는지 확인합니다
    /// </summary>
    public static bool CheckPort(string name, List<int> port)
    {
        if (!SafeRuleName.IsMatch(name ?? string.Empty))
            return false;

        // A rule counts as present when the first result item contains the ports joined by commas,
        // e.g. [80, 443] gives "80,443".
        return CmdHelper.ExecuteCmd($"netsh advfirewall firewall show rule name={name}")
                        .Item1.Contains(port.StringJoin(","), StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// 명시된 포트_이름으로 포트를 엽니다
    /// </summary>
    public static string AddPorts(string name, int port) => AddPorts(name, [port]);

    /// <summary>
    /// 명시된 포트_이름으로 포트를 엽니다
    /// </summary>
    public static string AddPorts(string name, List<int> port)
    {
        if (!SafeRuleName.IsMatch(name ?? string.Empty))
            return "Invalid rule name.";

        // Any rule with the same name is deleted before the add, in one two-line command, and the
        // second result item is returned.
        return CmdHelper.ExecuteCmd($"netsh advfirewall firewall delete rule name={name}\r\nnetsh advfirewall firewall add rule name= {name} dir=in protocol=tcp localport={port.StringJoin(",")} action=allow").Item2;
    }
}
