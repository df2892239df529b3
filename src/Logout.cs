/*
 * Sends all console output of the process to a log file through a lazily created singleton.
 */
using System;
using System.IO;

namespace AppWebcUpdate
{
    /// <summary>
    /// ログ出力クラス。Every part logs with Console.WriteLine, so Init() makes an appending log file
    /// in the temp folder the console output.
    /// </summary>
    public class Logout
    {
        public static string LOG_FILE_NAME = "AppWebcUpdate.log";

        private static Logout instance = null;
        private StreamWriter i_Writer;

        private Logout()
        {
            i_Writer = null;
        }

        public static Logout Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Logout();
                }
                return instance;
            }
        }

        public bool Init()
        {
            bool ret = false;
            try
            {
                // The true argument appends, so successive runs accumulate in one file in the temp
                // folder.
                i_Writer = new StreamWriter(Path.Combine(Path.GetTempPath(), LOG_FILE_NAME), true);
                // Flushing after each write keeps the log complete even if the process ends
                // without closing the writer.
                i_Writer.AutoFlush = true;
                Console.SetOut(i_Writer);
                ret = true;
            }
            catch (Exception e)
            {
                // If opening fails, the console is not redirected, so this message goes to the
                // original output.
                Console.WriteLine("Message:[" + e.Message + "] StackTrace:[" + e.StackTrace + "]");
            }
            return ret;
        }
    }
}
