/*
 * Appends timestamped lines to a text log, by default next to the running assembly. When that
 * write fails, it makes one more attempt in a folder under the user's local application data. The
 * public WriteLine and LogException both go through the private overload, whose flag stops the
 * fallback from falling back again.
 */
using System;
using System.IO;
namespace LicenseManagerUpdater
{
    public class Logger
    {
        public static string LogFileName { get; } = "log.txt";
        /// <summary>
        /// Relative folder joined under local application data to place the fallback log.
        /// </summary>
        public static string TaldaTorFolder { get; } = @"TaldaTor LLC\License Manager";

        public static void WriteLine(string message, string path = null)
        {
            WriteLine(message, path, false);
        }

        /// <summary>
        /// isRecursiveCall is true only on the single fallback attempt, and if that attempt also
        /// fails the exception is swallowed; so logging throws only for a null message, which is
        /// rejected before the try block.
        /// </summary>
        private static void WriteLine(string message, string path, bool isRecursiveCall)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            try
            {
                string filePath = path == null ? Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? throw new InvalidOperationException(), LogFileName) : path;

                var dateTime = DateTime.Now;
                dateTime = dateTime.ToLocalTime();

                // Each entry holds day/month/year, 24-hour time with milliseconds, the literal UTC
                // and an offset such as +02:00, then ': ', the message and CRLF; AppendAllText
                // creates the file when it is missing.
                File.AppendAllText(filePath, dateTime.ToString("dd/MM/yyyy HH:mm:ss.fff \"UTC\"zzz") + ": " + message + "\r\n");
            }
            catch(UnauthorizedAccessException)
            {
                if (!isRecursiveCall)
                {
                    var logFolder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TaldaTorFolder));

                    if(!logFolder.Exists)
                    {
                        logFolder.Create();
                    }

                    WriteLine(message, Path.Combine(logFolder.FullName, LogFileName), true);
                }
            }
            catch (Exception ex)
            {
                if (!isRecursiveCall)
                {
                    var logFolder = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TaldaTorFolder));

                    if (!logFolder.Exists)
                    {
                        logFolder.Create();
                    }

                    // Any other failure writes the original message together with the logger's own
                    // exception message and stack trace to the fallback file.
                    WriteLine(message + "with error in Logger\n" + 
                        "Exception occured in Logger: \n" +
                        " Logger message: " + message + " \n" +
                        " Exception message: " + ex.Message + " \n" +
                        " Stack trace: " + ex.StackTrace, 
                        Path.Combine(logFolder.FullName, LogFileName), true);
                }
            }
        }

        public static void LogException(Exception ex)
        {
            WriteLine(ex.Message + "\r\n" + ex.StackTrace);
        }
    }
}
