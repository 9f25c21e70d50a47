using System;
using System.IO;

namespace LMSWCFData.DataRespository
{
    /// <summary>
    /// Saves one entry per call, with the time, the name of the failing place, the exception and
    /// any extra text, to ExLog.txt beside the program.
    /// </summary>
    public static class ExLog
    {
        private static readonly object fileLock = new object();
        private static readonly string logFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ExLog.txt");

        public static void SaveExLog(string name, Exception ex)
        {
            SaveExLog(name, ex, "");
        }

        public static void SaveExLog(string name, Exception ex, string extra)
        {
            string entry = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}{4}{3}", DateTime.Now, name, ex, Environment.NewLine, extra);
            lock (fileLock)
            {
                File.AppendAllText(logFile, entry);
            }
        }
    }
}
