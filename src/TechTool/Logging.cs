using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace TechTool
{
    /// <summary>
    /// Class containing global methods for message buffering for future trace listener enabling.
    /// </summary>
    public class Logging
    {
        // variables

        /// <summary>
        /// Current log file.
        /// </summary>
        private static string logFilename;

        /// <summary>
        /// Check whether logging is on or off.
        /// </summary>
        /// <returns>True if logging is on.</returns>
        public static bool IfLogging()
        {
            // Every write method checks this flag first and returns without output when it is
            // false, which is the default.
            return _ifLogging;
        }

        public static void SetLogging(bool on)
        {
            _ifLogging = on;
        }

        /// <summary>
        /// The path may start with %TEMP%, which SetupTracers expands; set it before SetupTracers,
        /// or the saved setting is used when this is empty.
        /// </summary>
        public static void SetLoggingPath(string path)
        {
            logFilePath = path;
        }
        public static string GetLoggingPath()
        {
            return logFilePath;
        }

        /// <summary>
        /// Writes line to a stream.
        /// </summary>
        /// <param name="msg">String to write.</param>
        public static void WriteLine(string msg)
        {
            // The lock keeps the timestamp and the _inLine flag consistent when several threads
            // log at once.
            if (!_ifLogging)
                return;
            lock (_lockObject)
            {
                // After Write left a line open, this message finishes that line without a
                // timestamp and closes it.
                if (!_inLine)
                {
                    string dateTimeNowString = DateTime.Now.ToString("HH:mm:ss.fff");
                    Trace.WriteLine("[" + dateTimeNowString + "] " + msg);
                }
                else
                {
                    Trace.WriteLine(msg);
                    _inLine = false;
                }
            }
        }

        /// <summary>
        /// Writes INFO line to a stream.
        /// </summary>
        /// <param name="msg"></param>
        public static void Info(string msg)
        {
            // Same open-line rule as WriteLine, with a fixed-width "INFO  " tag so messages line
            // up.
            if (!_ifLogging)
                return;
            lock (_lockObject)
            {
                if (!_inLine)
                {
                    string dateTimeNowString = DateTime.Now.ToString("HH:mm:ss.fff");
                    Trace.WriteLine("[" + dateTimeNowString + "] INFO  " + msg);
                }
                else
                {
                    Trace.WriteLine(msg);
                    _inLine = false;
                }
            }
        }

        /// <summary>
        /// Writes WARNING line to a stream.
        /// </summary>
        /// <param name="msg"></param>
        public static void Warning(string msg)
        {
            // Same open-line rule as WriteLine, tagged "WARN  ".
            if (!_ifLogging)
                return;
            lock (_lockObject)
            {
                if (!_inLine)
                {
                    string dateTimeNowString = DateTime.Now.ToString("HH:mm:ss.fff");
                    Trace.WriteLine("[" + dateTimeNowString + "] WARN  " + msg);
                }
                else
                {
                    Trace.WriteLine(msg);
                    _inLine = false;
                }
            }
        }

        /// <summary>
        /// Writes ERROR line to a stream.
        /// </summary>
        /// <param name="msg"></param>
        public static void Error(string msg)
        {
            // Same open-line rule as WriteLine, tagged "ERROR ".
            if (!_ifLogging)
                return;
            lock (_lockObject)
            {
                if (!_inLine)
                {
                    string dateTimeNowString = DateTime.Now.ToString("HH:mm:ss.fff");
                    Trace.WriteLine("[" + dateTimeNowString + "] ERROR " + msg);
                }
                else
                {
                    Trace.WriteLine(msg);
                    _inLine = false;
                }
            }
        }

        /// <summary>
        /// Writes string without new-line.
        /// </summary>
        /// <param name="msg">String to write.</param>
        public static void Write(string msg)
        {
            // Only the first Write of a line gets a timestamp; later calls append until a
            // WriteLine-style call closes the line.
            if (!_ifLogging)
                return;
            lock (_lockObject)
            {
                if (!_inLine)
                {
                    string dateTimeNowString = DateTime.Now.ToString("HH:mm:ss.fff");
                    Trace.Write("[" + dateTimeNowString + "] " + msg);
                    _inLine = true;
                }
                else
                    Trace.Write(msg);
            }
        }

        /// <summary>
        /// Writes buffer of byte following with new line - useful form analyzing new input types from unknown devices.
        /// </summary>
        /// <param name="buf">Bytes to write. </param>
        /// <param name="len">If 0 whole array will be written. If non-zero only bytes of value len will be printed </param>
        public static void WriteBuf(byte[] buf, int len = 0)
        {
            if (!_ifLogging)
                return;

            lock (_lockObject)
            {
                // Zero means the whole buffer; a len greater than buf.Length is capped by the loop
                // condition.
                if (len == 0)
                    len = buf.Length; //whole input

                if (!_inLine)
                {
                    string dateTimeNowString = DateTime.Now.ToString("HH:mm:ss.fff");
                    Trace.Write("[" + dateTimeNowString + "] ");
                    _inLine = true;
                }

                // Prints hex pairs, 32 per row; for example 40 bytes give one row of 32 and one of
                // 8.
                for (int i = 0; i < buf.Length && i < len; ++i)
                {
                    // Write is re-entered while the lock is held; this is allowed because the C#
                    // lock is reentrant on the same thread.
                    if (i % 32 == 0 && i != 0) // begin new line only if somwthing is written in previous
                        Write("\n");
                    Write(string.Format("{0:X2} ", buf[i]));
                }

                // The loop only begins rows: the last one, and the open line, are ended here so
                // that the next message gets its timestamp again.
                WriteLine("");
            }

        }

        /// <summary>
        /// If buffering is on then message buffering is stopped and all output will be send to provided trace listeners.
        /// </summary>
        /// <param name="toConsole">Send output data to console.</param>
        /// <param name="toFile">Send output data to file.</param>
        public static void SetupTracers(bool toConsole, bool toFile)
        {
            try
            {
                // clear other trace listeners
                Trace.Listeners.Clear();

                // Listeners are cleared before this check, so with logging off all Trace output is
                // dropped.
                if (!_ifLogging)
                    return;

                Properties.Settings settings = new Properties.Settings();

                if(logFilePath.Length == 0)
                {
                    logFilePath = settings.LogFilePath;
                }

                // get info for setting file names and version stamp
                Assembly mainAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string appName = mainAssembly.GetName().Name;
                FileVersionInfo appVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(mainAssembly.Location);

                // create log file path first
                string temp = logFilePath;
                // "%TEMP%\sub" becomes the temp folder plus "sub"; Substring(7) skips the
                // six-character token and the backslash after it.
                if (temp.StartsWith("%TEMP%"))
                {
                    logFilePath = Path.GetTempPath();

                    if (temp.Length > 6)
                    {
                        logFilePath += temp.Substring(7);
                    }
                    
                }
                
                // A trailing backslash makes GetDirectoryName return the folder itself rather than
                // its parent.
                if (logFilePath.LastIndexOf('\\') != logFilePath.Length - 1)
                {
                    logFilePath += @"\";
                }

                Directory.CreateDirectory(Path.GetDirectoryName(logFilePath));

                // Slashes, colons and spaces from the culture's short date and time are replaced
                // so the text is a valid file name; two runs in the same minute share one name.
                string fileDateTime = DateTime.Now.ToShortDateString() + "_" + DateTime.Now.ToShortTimeString();
                fileDateTime = fileDateTime.Replace('/', '-');
                fileDateTime = fileDateTime.Replace(':', '-');
                fileDateTime = fileDateTime.Replace(' ', '_');

                logFilename = Path.Combine(logFilePath, appName + "_" + fileDateTime + ".log");

                // clear possible old file
                if (File.Exists(logFilename))
                    File.Delete(logFilename);

                // now can create listeners

                if (toFile)
                {
                    TextWriterTraceListener textFileTracer = new TextWriterTraceListener( logFilename );
                    textFileTracer.Name = "TextLogger";
                    textFileTracer.TraceOutputOptions = TraceOptions.DateTime | TraceOptions.ThreadId;
                    Trace.Listeners.Add(textFileTracer);
                }

                if (toConsole)
                {
                    ConsoleTraceListener consoleTracer = new ConsoleTraceListener(false);
                    consoleTracer.TraceOutputOptions = TraceOptions.DateTime;
                    Trace.Listeners.Add(consoleTracer);
                }

                // AutoFlush writes each line at once, so the log is kept even if the process ends
                // abruptly.
                Trace.AutoFlush = true;

                // setup started; use file/console listener from now on
                DateTime timeNow = DateTime.Now;
                Trace.WriteLine(timeNow.ToShortDateString() + " " + timeNow.ToShortTimeString());
                Trace.WriteLine("Version: " + appVersion.FileVersion);
                Trace.WriteLine("LogFile: " + logFilename);
            }
            catch (Exception e)
            {
                // With no listeners added yet, this message may go nowhere.
                Trace.WriteLine("SetupTracers() failure: " + e.Message);
            }
        }

        public static void CleanLogFolder()
        {
            try
            {
                // Runs only once a path is known; every file in the folder, not only logs, is
                // deleted once its last write is over ten days old. Errors are swallowed.
                if (logFilePath != null && logFilePath.Length > 2)
                {
                    TimeSpan timeSpan = new TimeSpan(10, 0, 0, 0, 0);
                    DateTime tenDaysAgo = DateTime.Now.Subtract(timeSpan);

                    foreach (string fileName in System.IO.Directory.GetFiles(logFilePath))
                    {
                        if (System.IO.File.GetLastWriteTime(fileName) < tenDaysAgo)
                        {
                            System.IO.File.Delete(fileName);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Folder for log files.
        /// </summary>
        private static string logFilePath = "";

        private static bool _ifLogging = false;

        private static readonly object _lockObject = new object();

        private static bool _inLine = false;
    }
}
