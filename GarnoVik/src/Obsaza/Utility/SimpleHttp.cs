/*
 * Handles HTTP access for the application. Static helpers cover a plain POST, a GET, a one-shot
 * file download and a resumable download that reports progress through registry values. A shared
 * instance adds postData, which sends optionally encrypted requests with a cookie. That instance
 * holds device identity strings, filled from MachineInfoHandler whenever any of them is empty, and
 * timing data from the previous postData call, which the next call reports in its cookie. Errors
 * are mostly swallowed and turned into null, empty strings or STATUS.NG rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using VelteTro.Entity;
using VelteTro.Handler;
using log4net;
using Microsoft.Win32;
using System.Windows.Forms;


namespace Obsaza.Utility
{
    /// <summary>
    /// http connection processor
    /// singleton
    /// </summary>
    public sealed class SimpleHttp
    {
        /// <summary>
        /// NG marks any failure; OK reuses the HTTP success code 200.
        /// </summary>
        public enum STATUS { NG = -1, OK = 200 };

        /// <summary>
        /// Created eagerly. The empty static constructor keeps the type from being marked
        /// beforefieldinit, so the instance is built when the class is first used.
        /// </summary>
        private static readonly SimpleHttp instance = new SimpleHttp();
        /// <summary>
        /// lastActionCommand, lastActionDelta and lastActionLength are set by postData to the
        /// previous call's URL, round-trip milliseconds and data length, and are read back into the
        /// next cookie.
        /// </summary>
        private String lastActionCommand = "";
        private Int64 lastActionDelta;
        private Int32 lastActionLength;
        private String lastActionTime = "";
        /// <summary>
        /// Identity strings sent in the cookie, set by the getSimpleHttp overloads.
        /// </summary>
        public String versionString = "";
        public String stringManufacturer = "";
        public String stringProductName = "";
        public String sid = "";


        static SimpleHttp()
        {
        }

        private SimpleHttp()
        {
        }

        /// <summary>
        /// Writes the supplied strings into the shared instance, so every holder of it sees them.
        /// If any of the three is empty, all three are replaced from the machine information, and
        /// the non-empty values passed in are discarded too.
        /// </summary>
        public static SimpleHttp getSimpleHttp(String version, String manufacturer, String productname)
        {
            instance.stringManufacturer = manufacturer;
            instance.stringProductName = productname;
            instance.versionString = version;
            if (instance.stringManufacturer == "" || instance.stringProductName == "" || instance.versionString == "")
            {
                MachineInfo mi = MachineInfoHandler.getMachineInfo();
                instance.stringManufacturer = mi.Manufacturer;
                instance.stringProductName = mi.ProductName;
                instance.versionString = mi.version;
            }
            return instance;
        }

        /// <summary>
        /// Looks up the machine information only while a value is still empty; once all three are
        /// set, this call just returns the instance.
        /// </summary>
        public static SimpleHttp getSimpleHttp()
        {
            if (instance.stringManufacturer == "" || instance.stringProductName == "" || instance.versionString == "")
            {
                MachineInfo mi = MachineInfoHandler.getMachineInfo();
                instance.stringManufacturer = mi.Manufacturer;
                instance.stringProductName = mi.ProductName;
                instance.versionString = mi.version;
            }
            return instance;
        }
        /// <summary>
        /// Sends data as a UTF-8 body and decodes the reply as UTF-8. Any exception, such as a
        /// network failure or an HTTP error status raised by WebClient, returns null.
        /// </summary>
        public static string SimplyPost(String url, String data)
        {
            WebClient sHttp = new WebClient();
            UTF8Encoding objUtf8 = new UTF8Encoding();
            try
            {
                Byte[] responseByte = sHttp.UploadData(url, "POST", System.Text.Encoding.UTF8.GetBytes(data));
                UTF8Encoding objUTF8 = new UTF8Encoding();
                String str = objUTF8.GetString(responseByte);
                return str;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Reads the reply line by line and joins the lines without their line breaks, so a
        /// multi-line body comes back as a single line. Any failure returns null.
        /// </summary>
        public static string SimplyGet(String url)
        {
            WebClient sHttp = new WebClient();
            UTF8Encoding objUtf8 = new UTF8Encoding();
            try
            {
                System.IO.Stream st = sHttp.OpenRead(url);
                System.IO.StreamReader sr = new System.IO.StreamReader(st, objUtf8);
                StringBuilder sb = new StringBuilder();
                String Line;

                do
                {
                    Line = sr.ReadLine();
                    sb.Append(Line);
                } while (Line != null);

                st.Close();

                return sb.ToString();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// When path is not empty, the folder is created if needed and joined to file with a
        /// forward slash. An empty path leaves file relative to the working directory. Any
        /// exception, including a failed folder creation, returns NG.
        /// </summary>
        public static STATUS SimplyDownload(String url, String path, String file)
        {
            WebClient sHttp = new WebClient();
            string fileWithPath = file;
            try
            {
                if (path.Length > 0)
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }
                    fileWithPath = path + "/" + file;
                }
                sHttp.DownloadFile(url, fileWithPath);
                sHttp.Dispose();
                return STATUS.OK;
            }
            catch
            {
                return STATUS.NG;
            }
        }

        /// <summary>
        /// Downloads url to fileName and publishes state under a per-user registry key: dlstat,
        /// dlmsg, dlprogress and dlTotalLen. An existing partial file is resumed with an HTTP range
        /// request. Connection failures and dropped transfers are retried after about a minute. A
        /// 404, other protocol errors, name-resolution failures and non-I/O faults return NG.
        /// Progress is scaled so that file number fileIndex out of totalFile fills its own share of
        /// an overall 0 to 100 range.
        /// </summary>
        public static STATUS SimplyDownload1(String url, String fileName,int totalFile,int fileIndex,bool ShowProgress)
        {
            long totalLen = 0;
            // Number of 100 ms pauses to make before the next attempt; zero on the first pass, so
            // the first attempt starts at once.
            int waitTicks = 0;
            while (true)
            {
                // Waits in short slices while pumping Windows messages with DoEvents, so a UI
                // thread calling this stays responsive. 600 slices make about 60 seconds.
                while (waitTicks > 0)
                {
                    waitTicks--;
                    try
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(100);
                    }
                    catch { }
                }

                long downloaded = 0;
                int n = 0;
                FileStream fileStream=null;
                WebResponse response = null;
                // An existing file counts as a partial download. The stream starts at position 0,
                // so seeking forward by its length moves to the end and writing continues there.
                if (File.Exists(fileName))
                {
                    fileStream = File.OpenWrite(fileName);
                    downloaded = fileStream.Length;
                    fileStream.Seek(downloaded, SeekOrigin.Current);
                }
                else
                {
                    
                    fileStream = new FileStream(fileName, FileMode.Create);
                    downloaded = 0;
                }
                try
                {
                    HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                    // Requests only the missing tail. The offset is cast to int, so a resume point
                    // must stay below 2^31 bytes.
                    if (downloaded > 0)
                    {
                        req.AddRange((int)downloaded);
                    }
                    response = req.GetResponse();

                    try
                    {
                        // A fresh download stores the full length in the registry, because a
                        // resumed attempt's ContentLength covers only the remaining range. On a
                        // resume, the stored value is used if present, and otherwise the current
                        // ContentLength. Registry failures here are ignored.
                        if (downloaded == 0)
                        {
                            totalLen = response.ContentLength;
                            Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA Vibe", true).SetValue("dlTotalLen", totalLen);
                        }
                        else
                        {
                            totalLen = Convert.ToInt64(Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA Vibe", false).GetValue("dlTotalLen", response.ContentLength));
                        }
                    }
                    catch 
                    {
                    }
                    Stream stream = response.GetResponseStream();

                    // Each read asks for at most 512 bytes, and the loop ends when Read returns 0
                    // at the end of the stream.
                    Byte[] buffer = new Byte[513];
                    n = 0;
                    n = stream.Read(buffer, 0, 512);
                    int iFilePercent = 0;
                    while (n > 0)
                    {
                        fileStream.Write(buffer, 0, n);
                        downloaded += n;
                        n = stream.Read(buffer, 0, 512);
                        // On every chunk, dlstat is set to "1" when the caller wants progress
                        // shown and to "9" otherwise, and dlmsg is cleared.
                        if (ShowProgress)
                        {
                            try
                            {
                                Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA Vibe", true).SetValue("dlstat", "1");
                            }
                            catch { }
                        }
                        else
                        {
                            Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA Vibe", true).SetValue("dlstat", "9");
                        }
                        try
                        {
                            Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA Vibe", true).SetValue("dlmsg", "");
                        }
                        catch { }
                        try
                        {
                            // Overall percent is this file's fraction divided by totalFile, plus
                            // whole shares for the files before it. Example: totalFile 3,
                            // fileIndex 1, 50 of 200 bytes gives (int)(25/3) = 8, then 8 +
                            // (100/3)*1 = 8 + 33 = 41. A totalFile of 0 makes 100/totalFile throw,
                            // which is caught as 0.
                            iFilePercent = (int)((downloaded * 1.0 / totalLen) * 100 / totalFile);
                            iFilePercent = iFilePercent + (100 / totalFile) * fileIndex;
                        }
                        catch
                        {
                            iFilePercent = 0;
                        }
                        if (totalFile > 0)
                        {
                            try
                            {
                                // Written as text such as "41 %".
                                if (totalLen > 0 || (iFilePercent <= 100 && iFilePercent >= 0))
                                {
                                    Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA Vibe", true).SetValue("dlprogress", "" + iFilePercent + " %");
                                }

                            }
                            catch { }
                        }

                    }
                    fileStream.Close();
                    stream.Close();
                }
                catch (Exception ex)
                {
                    // On any failure the file and response are closed, the error text goes to
                    // dlmsg and dlstat becomes "3" before the retry decision.
                    try
                    {
                        fileStream.Close();
                    }
                    catch { };
                    try
                    {
                        response.Close();
                    }
                    catch { };

                    try
                    {
                        Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA Vibe", true).SetValue("dlmsg", "Error:" + ex.Message);
                    }
                    catch { }


                    try
                    {
                        Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA Vibe", true).SetValue("dlstat", "3");
                    }
                    catch { }

                    // Matches "404" anywhere after the first character of the message. The partial
                    // file is then deleted so nothing is resumed, and the method gives up.
                    if (ex.Message.IndexOf("404") > 0)
                    {
                        try
                        {

                            File.Delete(fileName);
                        }
                        catch { }
                        return STATUS.NG;
                    }
                    // Only a connection that fails or drops is tried again: an error status, a host
                    // that does not resolve or a fault outside the transfer would fail every time.
                    WebException web = ex as WebException;
                    if (web == null ? !(ex is IOException) : web.Status == WebExceptionStatus.ProtocolError || web.Status == WebExceptionStatus.NameResolutionFailure)
                    {
                        return STATUS.NG;
                    }
                    // 600 pauses of 100 ms, about a minute. The loop then reopens the file and
                    // resumes from its new length.
                    waitTicks = 6 * 100;

                    continue;
                }
                // Reached only when the transfer loop finished without an exception.
                break;
            }
            try
            {
                // "2" marks a finished download.
                Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA Vibe", true).SetValue("dlstat", "2");
            }
            catch { }
            return STATUS.OK;

        }


        /// <summary>
        /// Encrypts the request and decrypts the reply by default.
        /// </summary>
        public string postData(String rUrl, String dataStr)
        {
            return postData(rUrl, dataStr, true);
        }
        /// <summary>
        /// Sends dataStr to rUrl with a cookie carrying the previous call's figures and the device
        /// identity, reads the whole reply and returns it, decrypted when isEncrypted is true. A
        /// non-empty body is POSTed and an empty one becomes a GET. Any failure returns an empty
        /// string.
        /// </summary>
        public String postData(String rUrl, String dataStr, Boolean isEncrypted)
        {
            String result="";
            DateTime startTime;
            DateTime endTime;
            WebRequest req;
            String cookieString = "";
            UTF8Encoding objUtf8;
            Stream insm;
            Byte[] postBytes;
            WebResponse httpResponse;
            StreamReader rsm;
            Char[] charArr;
            Int32 n;

            result = "";
            try
            {
                //encode here
                if (isEncrypted)
                {
                    // Encryption happens before the method is chosen, so the POST/GET choice and
                    // the recorded length both use the encrypted text.
                    dataStr = SimpleEncrypt.StringEncrypt(dataStr);
                }
                req = WebRequest.Create (rUrl);
                // A null Proxy skips any system proxy and connects directly.
                req.Proxy = null;
                if (dataStr.Length > 0)
                {
                    req.Method = "POST";
                }
                else
                {
                    req.Method = "GET";
                }
                // OS_VER becomes major.minor of the running system, for example 6.1.
                cookieString = "Cookie=OMNISTORE_VER=1_0;a=" + lastActionCommand + ";t=" + lastActionTime + ";d=" + lastActionDelta + ";l=" + lastActionLength + ";c=0;v=" + versionString + ";BRIVETIX_MANU=" + stringManufacturer + ";BRIVETIX_PROD=" + stringProductName + ";OS_VER=" + Environment.OSVersion.Version.Major + "." + Environment.OSVersion.Version.Minor;
                getSid();

                cookieString += ";sid=10006";
                req.Headers.Add("Cookie", cookieString);

                objUtf8 = new UTF8Encoding();
                postBytes = objUtf8.GetBytes(dataStr);
                // The body is written only for POST. ContentLength is the UTF-8 byte count, which
                // can exceed dataStr.Length when the text has non-ASCII characters.
                if (dataStr.Length > 0)
                {
                    req.ContentLength = postBytes.Length;

                    insm = req.GetRequestStream();
                    insm.Write(postBytes, 0, postBytes.Length);
                    insm.Close();
                }

                // Timing starts after the body has been sent, so d measures waiting for and
                // reading the reply.
                startTime = System.DateTime.Now;
                httpResponse = req.GetResponse();
                rsm = new StreamReader(httpResponse.GetResponseStream(), objUtf8);

                // Reads in chunks of up to 256 characters until Read returns 0.
                charArr = new Char[257];
                n = rsm.Read(charArr, 0, 256);
                while (n > 0)
                {
                    String newString = new String(charArr, 0, n);
                    result += newString;
                    n = rsm.Read(charArr, 0, 256);
                    newString = null;
                }

                httpResponse.Close();

                endTime = System.DateTime.Now;

                // Kept for the next call's cookie: d is the round-trip milliseconds, a is the URL
                // and l is the character length of the sent, possibly encrypted, data.
                lastActionDelta = (long)(endTime - startTime).TotalMilliseconds;
                lastActionCommand = rUrl;
                lastActionLength = dataStr.Length;

                // A reply slower than 2000 ms delays the return by 2 more seconds; otherwise the
                // thread pauses 1 ms.
                if (lastActionDelta > 2000)
                {
                    System.Threading.Thread.Sleep(2000);
                }
                else
                {
                    System.Threading.Thread.Sleep(1);
                }
                // Decryption runs after timing is recorded, so its cost is not included in d.
                if (isEncrypted)
                {
                    result = SimpleEncrypt.StringDecrypt(result);
                }
                objUtf8 = null;
                rsm = null;
                charArr = null;
                return result;
            }
            catch (WebException)
            {
                result = "";
                return result;
            }
            catch (Exception ex1)
            {
                System.Console.WriteLine("postData error:" + ex1.Message);
                result = "";
                return result;
            }
        }

        private void getSid()
        {
            this.sid = "1006";
        }

    }
}
