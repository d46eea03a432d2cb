/*
 * Appends timestamped lines to a log file next to the executing assembly, or to a path the caller
 * gives. Failures while writing never escape; only a null message throws. When a write fails, the
 * logger retries once in a folder under the user's local application data. A flag stops any
 * further retry, so a second failure is dropped silently.
 */
using System;
using System.IO;
using System.Reflection;

namespace UtilsLib.Core.Logging
{
	public class Logger
	{
        public static string LogFileName { get; } = "log.txt";

        public static string TaldaTorFolder { get; } = @"TaldaTor LLC\License Manager";

        /// <summary>
        /// This public entry always counts as the first attempt, so one fallback write is allowed.
        /// </summary>
        public static void WriteLine(string message, string path = null) => 
            WriteLine(message, path, false);

        private static void WriteLine(string message, string path, bool isRecursiveCall)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            try
            {
                // A null path means the assembly's own directory. If that directory cannot be
                // found, the InvalidOperationException lands in the general catch and triggers the
                // fallback.
                string filePath = path ?? Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)
                                                       ?? throw new InvalidOperationException(), LogFileName);

                DateTime localTime = DateTime.Now;
                localTime = localTime.ToLocalTime();
                // Each entry is the local time with milliseconds and UTC offset, then a colon, the
                // message and CRLF.
                File.AppendAllText(filePath, localTime.ToString("dd/MM/yyyy HH:mm:ss.fff \"UTC\"zzz") + ": " + message + "\r\n");
            }
            catch (UnauthorizedAccessException)
            {
                // When access is denied, the same message is retried in the fallback folder. Any
                // path the caller gave is ignored.
                if (!isRecursiveCall)
                {
                    DirectoryInfo logFolder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TaldaTorFolder));
                    if (!logFolder.Exists)
                    {
                        logFolder.Create();
                    }

                    WriteLine(message, Path.Combine(logFolder.FullName, LogFileName), true);
                }
            }
            catch (Exception ex)
            {
                // Any other failure also retries in the fallback folder. The entry gets the
                // exception's message and stack trace appended.
                if (!isRecursiveCall)
                {
                    DirectoryInfo logFolder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TaldaTorFolder));
                    if (!logFolder.Exists)
                    {
                        logFolder.Create();
                    }

                    WriteLine(message + "with error in Logger"+"\nException occured in Logger: "
                        + "\n Logger message: " + message
                        + " \n Exception message: " + ex.Message
                        + " \n Stack trace: " + ex.StackTrace, Path.Combine(logFolder.FullName, LogFileName), true);
                }
            }
        }


        /// <summary>
        /// The message and stack trace go on separate lines. A null exception throws before
        /// anything is written.
        /// </summary>
        public static void LogException(Exception ex)
        {
            WriteLine($"{ex.Message}\r\n{ex.StackTrace}");
        }
    }
}
