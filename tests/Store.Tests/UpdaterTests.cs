/*
 * Tests MsiKeeper, which turns a download link into a local installer path, and the awaited
 * process exit the updater relies on. Each test instance gets its own temporary folder, removed in
 * Dispose when a test created it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using LicenseManagerUpdater;
using Xunit;

namespace Store.Tests
{
    /// <summary>
    /// The updater's download and wait, as its window and the store's install command use them.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        [Fact]
        public async Task KeptZipIsExtractedAgain()
        {
            Directory.CreateDirectory(folder);
            // A zip holding LicenseManager.msi is placed in the keeper's folder before any request
            // is made.
            using (var zip = ZipFile.Open(Path.Combine(folder, "release.zip"), ZipArchiveMode.Create))
            using (var writer = new StreamWriter(zip.CreateEntry("LicenseManager.msi").Open()))
            {
                writer.Write("msi");
            }

            using (var keeper = new MsiKeeper(folder, false))
            {
                string expected = Path.Combine(folder, "LicenseManager.msi");
                // No listener is started in this test, so the path can only come from the zip
                // already in the folder; the second call gets the same path.
                Assert.Equal(expected, await keeper.GetLocalMsiFile("http://127.0.0.1:18075/release.zip"));
                Assert.Equal(expected, await keeper.GetLocalMsiFile("http://127.0.0.1:18075/release.zip"));
            }
        }

        [Fact]
        public async Task FailedHttpsDownloadIsNotRetriedOverHttp()
        {
            // Closes a TLS handshake at once and answers plain HTTP with an installer.
            var listener = new TcpListener(IPAddress.Loopback, 18075);
            listener.Start();
            // Serves two connections: one whose first byte is 0x16 is closed unanswered, and any
            // other gets a 200 with a three-byte body. A second, plain-HTTP attempt would
            // therefore succeed and yield a file, so the expected throw shows no such retry was
            // made.
            var server = Task.Run(async () =>
            {
                for (int i = 0; i < 2; i++)
                {
                    using (var client = await listener.AcceptTcpClientAsync())
                    {
                        var stream = client.GetStream();
                        var buffer = new byte[4096];
                        int read = await stream.ReadAsync(buffer, 0, buffer.Length);
                        if (read > 0 && buffer[0] != 0x16)
                        {
                            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 3\r\nConnection: close\r\n\r\nmsi");
                            await stream.WriteAsync(answer, 0, answer.Length);
                        }
                    }
                }
            });
            try
            {
                using (var keeper = new MsiKeeper(folder))
                {
                    await Assert.ThrowsAnyAsync<Exception>(() => keeper.GetLocalMsiFile("https://127.0.0.1:18075/LicenseManager.msi"));
                }
            }
            finally
            {
                // Stopping the listener also ends the accept loop when fewer than two clients
                // came.
                listener.Stop();
            }
        }

        [Fact]
        public async Task CancellingAfterTheInstallerExitedIsHarmless()
        {
            using (var cancellation = new CancellationTokenSource())
            using (var process = Process.Start(new ProcessStartInfo("sleep", "0.2") { UseShellExecute = false }))
            {
                // The process has exited once this returns, so the cancel that follows must not
                // throw.
                await process.WaitForExitAsync(cancellation.Token);
                cancellation.Cancel();
            }
        }

        public void Dispose()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
        }
    }
}
