/*
 * Entry point that hands a LicenseManagerService to the service runtime and logs, without
 * rethrowing, any exception that escapes.
 */
using FenvoTor.Properties;
using System;
using System.ServiceProcess;
using Logger = UtilsLib.Core.Logging.Logger;

namespace FenvoTor
{
    static class Program
    {
        static void Main()
        {
            try
            {
                ServiceBase.Run(new LicenseManagerService());
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Unhandled exception: " + ex.Message);
            }
        }
    }
}
