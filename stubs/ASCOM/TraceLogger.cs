// Stands in for the ASCOM Platform's TraceLogger: while enabled, it writes each message to a log file in the temp folder.
namespace ASCOM.Utilities
{
    using System;
    using System.Diagnostics;
    using System.IO;

    public class TraceLogger
    {
        private readonly string mLogName;
        private readonly string mLogType;
        private StreamWriter mWriter;

        public TraceLogger(string logFileName, string logFileType)
        {
            this.mLogName = logFileName;
            this.mLogType = logFileType;
        }

        public bool Enabled { get; set; }

        public string LogFileName { get; private set; }

        /// <summary>
        /// Writes a whole line in this stub, unlike the ASCOM Platform's TraceLogger, where
        /// LogStart begins a line that LogFinish completes.
        /// </summary>
        public void LogStart(string identifier, string message)
        {
            LogMessage(identifier, message);
        }

        public void LogMessage(string identifier, string message)
        {
            if (!Enabled)
            {
                return;
            }
            if (mWriter == null)
            {
                string folder = Path.Combine(Path.GetTempPath(), "ASCOM");
                Directory.CreateDirectory(folder);
                LogFileName = Path.Combine(folder, String.Format("{0}.{1}.{2:yyyyMMdd.HHmmss}.{3}.txt",
                    mLogType, mLogName, DateTime.Now, Process.GetCurrentProcess().Id));
                mWriter = new StreamWriter(LogFileName, true) { AutoFlush = true };
            }
            mWriter.WriteLine("{0:HH:mm:ss.fff} {1,-30} {2}", DateTime.Now, identifier, message);
        }
    }
}
