/*
 * Starts LicenseServer.exe under mono on the fixed Port and waits until it accepts TCP
 * connections; Dispose kills it. SignIn takes a Windows user through the delegate-link flow
 * against that server.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using FenvoTor.ServiceOperationContract;
using UtilsLib.ApiWorks.Contracts;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenvoTor.Tests
{
    /// <summary>
    /// Runs the licence and sign-in stand-in on 127.0.0.1:18072, where the tests' App.config points.
    /// </summary>
    public sealed class StandIn : IDisposable
    {
        public const int Port = 18072;
        private readonly Process process;

        public StandIn()
        {
            string folder = Path.GetDirectoryName(typeof(StandIn).Assembly.Location);
            process = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(folder, "LicenseServer.exe")}\" {Port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // Standard output is drained and discarded so a full pipe cannot block the child;
            // standard error is read only when start-up fails.
            process.OutputDataReceived += (sender, args) => { };
            process.BeginOutputReadLine();

            // Up to 100 connection attempts 100 ms apart, about ten seconds in all; the first one
            // that connects ends the constructor.
            for (int attempt = 0; attempt < 100; attempt++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("The stand-in did not start: " + (process.HasExited ? "exit " + process.ExitCode + " " + process.StandardError.ReadToEnd() : "running"));
        }

        /// <summary>
        /// Signs a Windows user in through the delegate link, as the store does.
        /// </summary>
        public static void SignIn(string windowsUserName)
        {
            var authorizer = new OAuthAuthorizer();
            var (_, link) = authorizer.GetDelegateLink(windowsUserName);
            // Requesting the link completes the authorization that WaitAuthorization then waits
            // for.
            new WebClient().DownloadString(link);
            Assert.Equal(AuthStatus.Success, authorizer.WaitAuthorization(windowsUserName));
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }
}
