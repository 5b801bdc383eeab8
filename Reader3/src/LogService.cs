/*
 * Writes the application's log lines. Encoded entries go to reader3.log in the system info folder,
 * and plain entries go to system\dvdinfo.log beside the executable. Initialize creates the shared
 * instance that GetInstance returns, and its constructor rotates reader3.log once the file passes
 * 300 KB. Each write opens its file in append mode, writes one line and closes it, and any failure
 * is swallowed.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Text;
using System.Windows.Forms;
using System.Management;
using System.Globalization;

namespace Reader3
{
    /// <summary>
    /// LogService ログ出力
    /// </summary>
    public class LogService
    {
        public enum LogType
        {
            System,
            Downloader,
            BookShelf,
            Viewer,
            Debug
        }

        /// <summary>
        /// Null until Initialize runs. Each Initialize call replaces it with a new instance, which
        /// reruns the rotation check.
        /// </summary>
        static LogService s_LogService;

        /// <summary>
        /// Size limit in kilobytes: 300 * 1024 = 307,200 bytes.
        /// </summary>
        private const int MAX_SIZE = 300;


        /// <summary>
        /// Indexed by LogType order: System=S, Downloader=D, BookShelf=L, Viewer=V, Debug=G. A new enum
        /// member needs a matching entry here.
        /// </summary>
        private string[] idtext = new string[] { "S", "D", "L", "V", "G" };

        private EncDec enc = null;
        private string logPath = "";
        private string dvdPath = "";


        public static LogService Initialize()
        {
            s_LogService = new LogService();
            return s_LogService;
        }

        public static LogService GetInstance()
        {
            return s_LogService;
        }
        // コンストラクタ
        public LogService()
        {
            // UserPreference must be initialized first, because the log folder comes from its
            // m_SystemInfofolder.
            UserPreference pref = UserPreference.GetInstance();
            enc = new EncDec();
            logPath = pref.m_SystemInfofolder + @"\reader3.log";

            dvdPath =
                Path.GetDirectoryName(Application.ExecutablePath)
                + @"\system\dvdinfo.log";

            // 300Kを超えたらローテートさせる
            if (File.Exists(logPath))
            {
                FileInfo info = new System.IO.FileInfo(logPath);

                // ファイルのサイズが300kbyteを超えていたらログふぁいるをローテートさせる
                if (info.Length > (MAX_SIZE * 1024))
                {
                    //yyyyMMddHHmmss

                    string dateStr = System.DateTime.Now.ToString("yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                    // The rotated name is the local time as yyyyMMddHHmmss plus .log. An existing
                    // file of that name is deleted first, because MoveTo fails when its target
                    // already exists.
                    string rotateFilename = pref.m_SystemInfofolder + @"\" + dateStr + ".log";
                    // ローテートファイルの削除
                    if (File.Exists(rotateFilename))
                    {
                        File.Delete(rotateFilename);
                    }

                    // Only the constructor checks the size, so during a run the log can grow past
                    // the limit until a new instance is created.
                    info.MoveTo(rotateFilename);

                }

            }

        }

        /// <summary>
        /// ログ出力機能(BASE64変換あり)
        /// </summary>
        /// <param name="type">ダウンローダーかビューワー</param>
        /// <param name="text">ログ</param>
        public void Log(LogType type, string text)
        {
            StreamWriter sw = null;
            try
            {
                UserPreference.GetInstance().RejectReadOnly(logPath);

                DateTime dt = DateTime.Now;
                // InvariantInfo keeps the / and : separators fixed whatever the current culture
                // is.
                string date = dt.ToString("yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
                sw = new StreamWriter(logPath, true, Encoding.GetEncoding("UTF-8"));
                string ver = Application.ProductVersion;
                // The record is the date, the type letter, the product version and the text,
                // separated by spaces. The whole record, date included, then goes through
                // StringToBase64StringWithEncode before it is written.
                string log = date + " " + idtext[(int)type] + " " + ver + " " + text;
                string all = enc.StringToBase64StringWithEncode(log, "UTF-8");
                sw.WriteLine(all);
                sw.Close();

            }
            catch (System.Exception)
            {
                // A type outside the five enum members fails at the idtext lookup after the writer
                // is already open. The catch closes the writer, and the entry is dropped.
                if (sw != null)
                {
                    sw.Close();
                }
            }
        }


        //==============================================================
        // DVD印刷された本で、アクセースした場合、BASE64変換しないで
        // 指定させたファイル(dvdinfo.log)に日付、ＥＢＫ名情報、図書ID情報
        // を記録させる
        public void DvdRegist(string jallelixName, string bookID)
        {
            try
            {
                UserPreference.GetInstance().RejectReadOnly(dvdPath);
                string date;

                DateTime dt = DateTime.Now;
                date = dt.ToString("yyyy/MM/dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);

                StreamWriter tw = new StreamWriter(dvdPath, true, Encoding.GetEncoding("UTF-8"));
                {
                    // Unlike Log, the date, name and book ID are appended as plain text, with no
                    // encoding step.
                    tw.WriteLine(date + " " + jallelixName + " " + bookID);
                }
                tw.Close();

            }
            catch (System.Exception)
            {
            }
        }

    }   // class LogService
    // end namespace
}
