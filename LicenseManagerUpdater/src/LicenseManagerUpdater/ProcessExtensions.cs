/*
 * Adds an awaitable wait for a process to exit: the Exited event completes a task, and an optional
 * token can cancel it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;


namespace LicenseManagerUpdater
{
    public static class ProcessExtensions
    {
        public static Task WaitForExitAsync(this Process process, CancellationToken cancellationToken = default)
        {
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
            process.EnableRaisingEvents = true;
            EventHandler exited = (sender, args) =>
            {
                tcs.TrySetResult(null);
            };
            process.Exited += exited;

            CancellationTokenRegistration registration = default;
            // A default token can never cancel, so no registration is made, and disposing the
            // default registration later does nothing.
            if (cancellationToken != default(CancellationToken))
            {
                registration = cancellationToken.Register(() => tcs.TrySetCanceled());
            }
            // Runs on exit and on cancellation alike, unhooking the Exited handler and releasing
            // the token registration.
            tcs.Task.ContinueWith(_ =>
            {
                process.Exited -= exited;
                registration.Dispose();
            });

            return tcs.Task;
        }
    }
}
