// Stand-in for the outside LOGS library, which no registry serves: WriteApplicationLog appends one
// dated line to Logs\<application>_<yyyyMMdd>.log under the application's base folder.
using System;
using System.IO;

namespace LOGS
{
    public class ClsMaintainLog
    {
        private static readonly object objlck = new object();

        public void WriteApplicationLog(string ApplicationName, string ClassName, string MethodName, string Message)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
            lock (objlck)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, ApplicationName + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ClassName + "." + MethodName + ": " + Message + Environment.NewLine);
            }
        }
    }
}
