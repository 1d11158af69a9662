/*
 * Finds the first IPv4 address that DNS resolution of the machine's own host name returns.
 * GetLocalIPAddress throws when there is none. TryGetLocalIPAddress instead returns false and logs
 * the exception at Info level when a logger is available.
 */
using System;
using System.Net;
using NLog;

namespace UniversalQuery.Framework
{
    public static class EnvironmentExtension
    {
        #region Local Server IP Address
        private const string CurrentClassName = "[EnvironmentExtension] ";
        public static bool TryGetLocalIPAddress(out string ipString)
        {
            ipString = null;
            try
            {
                ipString = GetLocalIPAddress();
                return true;
            }
            catch (Exception ex)
            {
                Logger log = QueryEnvironment.GetLog();
                if (log != null)
                {
                    log.Info(ex, CurrentClassName + "Failed to get local IP");
                }
                return false;
            }
        }

        public static string GetLocalIPAddress()
        {
            foreach (var ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                // Only InterNetwork (IPv4) entries qualify and IPv6 entries are skipped, so a host
                // that resolves only to IPv6 addresses reaches the throw below.
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }

            throw new Exception("Local IP Address Not Found!");
        }
        #endregion
    }
}
