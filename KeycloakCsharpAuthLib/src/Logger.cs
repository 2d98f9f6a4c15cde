/*
 * Appends timestamped entries to a text file under the user's ApplicationData folder. It opens and
 * closes the file on every call and silently drops any entry whose write fails.
 */
using System;
using System.IO;
using System.Text;

namespace KeycloakCsharpAuthLib
{
    public class Logger
    {
        public static void log(string msg, string msg2 = "")
        {
            try
            {
                // The first write in a process truncates the file because
                // append_to_current_log_file starts false, and later writes append. A missing
                // folder or an unavailable code page 1251 throws here, and the entry is lost.
                StreamWriter sw = new StreamWriter(pathLogFile, append_to_current_log_file, Encoding.GetEncoding(1251));
                append_to_current_log_file = true;
                // Each entry starts with a header line carrying the short date and time, then msg,
                // then msg2 on its own line when it is not empty.
                sw.WriteLine("> keycloak " + DateTime.Now.ToShortDateString() + "  " + DateTime.Now.ToShortTimeString() + "\r\n " + msg + ((msg2 == "") ? "" : ("\r\n " + msg2)));
                sw.Close();

            }
            catch { };
        }
        private static bool append_to_current_log_file = false;
        private static string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        private static string pathLogFile = Path.Combine(AppDataPath, "telraro", "log.txt");
    }
}
