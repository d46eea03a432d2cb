/*
 * Sets a Windows service's recovery settings through the service control manager. It opens the
 * manager and the service with full access and copies the given SC_ACTION list into one unmanaged
 * array. It passes that array in SERVICE_FAILURE_ACTIONS to ChangeServiceConfig2, then sets the
 * flag that also applies those actions to non-crash failures. Every failing call throws
 * Win32Exception with the system error code, and the finally block frees the array and closes both
 * handles whatever happens.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace WindowsServiceRecoveryProperty
{
    /// <summary>
    /// One recovery action of a service: Type 0 none, 1 restart, 2 reboot, 3 run a command; Delay in
    /// milliseconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SC_ACTION
    {
        public int Type;
        public int Delay;
    }

    /// <summary>
    /// Sets a service's recovery actions through the service control manager (advapi32).
    /// </summary>
    public static class ServiceRecoveryProperty
    {
        /// <summary>
        /// Full-access rights need administrator rights. Without them OpenSCManager or OpenService
        /// returns zero and a Win32Exception follows.
        /// </summary>
        private const int SC_MANAGER_ALL_ACCESS = 0xF003F;
        private const int SERVICE_ALL_ACCESS = 0xF01FF;
        /// <summary>
        /// Info levels tell ChangeServiceConfig2 which of the two structs below its pointer refers
        /// to, so each overload must be called with its matching level.
        /// </summary>
        private const int SERVICE_CONFIG_FAILURE_ACTIONS = 2;
        private const int SERVICE_CONFIG_FAILURE_ACTIONS_FLAG = 4;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SERVICE_FAILURE_ACTIONS
        {
            public int dwResetPeriod;
            /// <summary>
            /// With CharSet.Unicode these strings are passed as pointers to UTF-16 text. A null
            /// string becomes a null pointer, which leaves that setting of the service unchanged.
            /// </summary>
            public string lpRebootMsg;
            public string lpCommand;
            public int cActions;
            public IntPtr lpsaActions;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct SERVICE_FAILURE_ACTIONS_FLAG
        {
            /// <summary>
            /// A bool field is marshaled by default as a four-byte Win32 BOOL, which is the layout
            /// the API reads.
            /// </summary>
            public bool fFailureActionsOnNonCrashFailures;
        }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenSCManager(string machineName, string databaseName, int desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr OpenService(IntPtr scManager, string serviceName, int desiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig2(IntPtr service, int infoLevel, ref SERVICE_FAILURE_ACTIONS info);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ChangeServiceConfig2(IntPtr service, int infoLevel, ref SERVICE_FAILURE_ACTIONS_FLAG info);

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern bool CloseServiceHandle(IntPtr handle);

        /// <summary>
        /// Replaces the service's failure actions; resetPeriod is in seconds, after which the
        /// failure count starts again.
        /// </summary>
        public static void ChangeRecoveryProperty(string serviceName, List<SC_ACTION> actions, int resetPeriod, string command,
            bool fFailureActionsOnNonCrashFailures, string rebootMessage)
        {
            IntPtr manager = OpenSCManager(null, null, SC_MANAGER_ALL_ACCESS);
            // Thrown before the try, so no handle is open yet and nothing needs closing.
            if (manager == IntPtr.Zero) throw new Win32Exception(Marshal.GetLastWin32Error());
            IntPtr service = IntPtr.Zero;
            IntPtr actionsBuffer = IntPtr.Zero;
            try
            {
                service = OpenService(manager, serviceName, SERVICE_ALL_ACCESS);
                if (service == IntPtr.Zero) throw new Win32Exception(Marshal.GetLastWin32Error());

                // SC_ACTION is two ints, 8 bytes, so three actions need 24 bytes, with entries at
                // offsets 0, 8 and 16.
                int size = Marshal.SizeOf(typeof(SC_ACTION));
                actionsBuffer = Marshal.AllocHGlobal(size * actions.Count);
                for (int i = 0; i < actions.Count; i++)
                {
                    // The last argument is false because the new buffer holds nothing to free
                    // before writing, and SC_ACTION has no reference fields.
                    Marshal.StructureToPtr(actions[i], actionsBuffer + i * size, false);
                }

                var failureActions = new SERVICE_FAILURE_ACTIONS
                {
                    dwResetPeriod = resetPeriod,
                    lpRebootMsg = rebootMessage,
                    lpCommand = command,
                    cActions = actions.Count,
                    lpsaActions = actionsBuffer
                };
                // The two settings are written by separate calls, so when the second one throws,
                // the new failure actions are already in place.
                if (!ChangeServiceConfig2(service, SERVICE_CONFIG_FAILURE_ACTIONS, ref failureActions))
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                var flag = new SERVICE_FAILURE_ACTIONS_FLAG { fFailureActionsOnNonCrashFailures = fFailureActionsOnNonCrashFailures };
                if (!ChangeServiceConfig2(service, SERVICE_CONFIG_FAILURE_ACTIONS_FLAG, ref flag))
                    throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            finally
            {
                if (actionsBuffer != IntPtr.Zero) Marshal.FreeHGlobal(actionsBuffer);
                if (service != IntPtr.Zero) CloseServiceHandle(service);
                CloseServiceHandle(manager);
            }
        }
    }
}
