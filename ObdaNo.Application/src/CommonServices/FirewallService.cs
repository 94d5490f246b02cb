/*
 * Wraps FirewallHelper for firewall port rules identified by a name, and the single-port overloads
 * wrap their port in a one-item list. AddPorts adds ports only when the check fails, then checks
 * again to confirm, and on any exception it logs and returns false. CheckPort lets exceptions
 * through.
 */
using System;
using System.Collections.Generic;
using Furion.DependencyInjection;
using Infrastructure.Shared.Helpers;
using Serilog;

namespace ObdaNo.Application.CommonServices
{
    public class FirewallService : ISingleton
    {
        public bool CheckPort(string name, int port)
        {
            return CheckPort(name, new List<int>() { port });
        }
        public bool CheckPort(string name, List<int> port)
        {
            return FirewallHelper.CheckPort(name, port);
        }
        public bool AddPorts(string name, int port)
        {
            return AddPorts(name, new List<int>() { port });
        }
        public bool AddPorts(string name, List<int> port)
        {
            try
            {
                if (!FirewallHelper.CheckPort(name, port))
                {
                    FirewallHelper.AddPorts(name, port);
                    return FirewallHelper.CheckPort(name, port);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex.ToString());
                return false;
            }
        }
    }
}
