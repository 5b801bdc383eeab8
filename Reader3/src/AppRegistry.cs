/*
 * Reads and writes the reader's settings in the Windows registry and prepares shared folders so
 * that any login can use them. Machine-wide values such as the install path and the validity check
 * come from two Settings keys under HKEY_LOCAL_MACHINE. Per-user values (the MyBooks path, the
 * MyBooks move flag and the book-shelf state) live in one key under HKEY_CURRENT_USER, with each
 * flag stored as the string "true" or "false". InitializeRegistry runs SetACL, which creates the
 * EBI and RSMR folders under the all-users Documents folder and has cacls.exe grant the Users
 * group full control on them and on the system folder beside the executable. DelVirtualRegistry
 * finds the current user's SID through directory services and removes two named subkeys from that
 * user's registry virtualization store under HKEY_USERS.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Security.Principal;
using System.DirectoryServices;

namespace Reader3
{
    /// <summary>
    /// AppRegistry クラスはアプリケーションに関する Windows レジストリ情報を管理
    /// </summary>
    public class AppRegistry
    {

        //====================================================================
        //パブリック関数

        //@name     InitializeRegistry
        //@brief	初期化処理
        //@param	None
        //@return	None
        public static void InitializeRegistry()
        {
            // Every exception that escapes SetACL is swallowed here, for example a failure to
            // start cacls.exe, so initialization cannot stop the caller.
            try
            {
                //　同一PC内で別ユーザーがログインしている場合、ファイルを別のユーザーが作成し権限のない
                // rsmr、ebiディレクトリが作成されてしまい。　
                // このディレクトリもログインしたユーザーのアクセス権を与えるフォルダーの一つ
                // に追加する
                SetACL();
            }
            catch (Exception)
            {
            }
        }

        //@property InstallPath()
        //@brief インストールディレクトリ
        //@return 
        public static string InstallPath
        {
            get
            {
                string instpath = null;
                // This reads the Zalnotro key under HKLM, while GetReaderInstallPath reads the
                // JALLELIX key, so the two can return different paths on the same machine.
                RegistryKey reg = Registry.LocalMachine;
                // OpenSubKey with one argument opens the key read-only and returns null when the
                // key is absent, in which case the property yields null.
                RegistryKey key = reg.OpenSubKey("Software\\Zalnotro\\jallelix.jBookReader\\Settings");
                if (key != null)
                {
                    // The value is cast straight to string and nothing here catches a failure.
                    // GetReaderInstallPath instead converts any value type with ToString and turns
                    // every exception into null.
                    instpath = (string)key.GetValue("InstallPath");
                    key.Close();
                }
                return instpath;
            }
        }

        //@property InstallPathV2()
        //@brief V2.0version installdir
        //@return 
        public static string InstallPathV2
        {
            get
            {
                return null;
            }
        }

        //@name     RemoveRegistry
        //@brief	レジストリ削除
        //@param	None
        //@return	None
        public static void RemoveRegistry()
        {
            //削除はなし、本体アンインストールして残りはあれる形にして見た
            //上書きインストールしたら最新のreaderと新規DVDで発行された本が存在しなくなるトラブル発生したので見直し
        }

        //@name		GetReaderInstallPath
        //@brief	インストールパスを得る(登録されたもの)
        //@param	reqV2
        //@return	インストールパス
        public static string GetReaderInstallPath(bool reqV2)
        {
            if (reqV2)
            {
                return null;
            }
            try
            {
                string keyname = reqV2 ? "InstallPathV2" : "InstallPath";
                RegistryKey reg = Registry.LocalMachine;
                RegistryKey key = reg.OpenSubKey("Software\\JALLELIX\\jallelix.jBookReader\\Settings");
                if (key != null)
                {
                    // A missing key and a missing value both lead to null, and so does any
                    // registry exception caught below.
                    object obj = key.GetValue(keyname);
                    key.Close();
                    if (obj != null)
                    {
                        return obj.ToString();
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void SetMybooksPath(string mybooks)
        {
            string documentFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            int pos = mybooks.IndexOf(documentFolderPath);
            if (pos == 0)
                mybooks = mybooks.Substring(documentFolderPath.Length);

            RegistryKey reg = Registry.CurrentUser;
            RegistryKey key = reg.OpenSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings", true);
            // The Settings key is opened writable. When it does not exist yet it is created and
            // the value is written through the new key, so both branches end with MyBooksPath set.
            if (key == null)
            {
                key = reg.CreateSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings");
                if (key != null)
                {
                    key.SetValue("MyBooksPath", mybooks);
                    key.Close();
                }
                return;
            }
            key.SetValue("MyBooksPath", mybooks);
            key.Close();
        }

        //===========================================
        // 取得
        //
        public static string GetMyBooksPath()
        {
            string path = null;
            RegistryKey reg = Registry.CurrentUser;
            RegistryKey key = reg.OpenSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings");
            // A missing key, like a missing value further down, yields an empty string rather than
            // null.
            if (key == null)
            {
                return "";
            }
            path = (string)key.GetValue("MyBooksPath");
            key.Close();
            //同じIDでPCの名前とかが異なってる場合、以前のUSBと認識されないことが判明。
            //そのため、絶対Pathでレジストリ内に記録するよう変更。
            if ((path != null) && (path.Length != 0) && (path.IndexOf(@":\") == -1))
            {
                // フォルダ"マイドキュメント
                string documentFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                path = documentFolderPath + path;
            }
            if (path == null)
            {
                return "";
            }
            return path;
        }

        public static void SetMybooksMoving(bool moving)
        {
            RegistryKey reg = Registry.CurrentUser;
            RegistryKey key = reg.OpenSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings", true);

            if (key == null)
            {
                key = reg.CreateSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings");
                if (key != null)
                {
                    // The flag is written as the string "true" or "false", and GetMyBooksMoving
                    // reads only the exact string "true" as set.
                    key.SetValue("MyBooks", moving == true ? "true" : "false");
                    key.Close();
                }
                return;
            }
            key.SetValue("MyBooks", moving == true ? "true" : "false");
            key.Close();
        }

        public static bool GetMyBooksMoving()
        {
            RegistryKey reg = Registry.CurrentUser;
            RegistryKey key = reg.OpenSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings");
            if (key == null)
            {
                return false;
            }
            // Anything other than the exact, case-sensitive string "true" reads as false, and so
            // does a missing key or value.
            string moving = (string)key.GetValue("MyBooks");
            key.Close();
            if (moving != null)
            {
                if (moving == "true")
                    return true;
                else
                    return false;
            }
            return false;
        }

        public static bool IsBookShelfOpen()
        {
            try
            {
                RegistryKey reg = Registry.CurrentUser;
                RegistryKey key = reg.OpenSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings", true);

                // Unlike the other getters, this one creates the Settings key when it is absent
                // and seeds BookShelf with "false", so the first call leaves a stored state
                // behind.
                if (key == null)
                {
                    key = reg.CreateSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings");
                    if (key != null)
                    {
                        key.SetValue("BookShelf", "false");
                        key.Close();
                    }
                    return false;
                }
                string isOpen = (string)key.GetValue("BookShelf");
                key.Close();


                if (isOpen != null)
                    return (isOpen == "true") ? true : false;

                return false;
            }
            catch (Exception)
            {
                // Any registry failure reads as a closed shelf, for example a non-string BookShelf
                // value that breaks the cast.
                return false;
            }
        }

        public static void SetBookShelfState(bool state)
        {
            RegistryKey reg = Registry.CurrentUser;
            RegistryKey key = reg.OpenSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings", true);

            if (key == null)
            {
                key = reg.CreateSubKey("Software\\JALLELIX\\jallelix.BookReader3J\\Settings");
                if (key != null)
                {
                    // Mirrors IsBookShelfOpen: true is stored as "true" and false as "false",
                    // creating the key first when needed.
                    key.SetValue("BookShelf", state == true ? "true" : "false");
                    key.Close();
                }
                return;
            }
            key.SetValue("BookShelf", state == true ? "true" : "false");
            key.Close();
        }

        //@name		GetLastInstallPath
        //@brief	最新起動時の基準パスを得る
        //@param	None
        //@return	パス
        public static string GetLastInstallPath()
        {
            return null;
        }

        //@name		IsValidRegistry
        //@brief	レジストリが正しいかどうか
        //@param	
        //@return	
        public static bool IsValidRegistry()
        {
            try
            {
                // Both the Zalnotro and the JALLELIX keys under HKLM must hold LegalCopyright,
                // ProductName and Version; if either key lacks any of them, the result is false.
                bool ret = false;
                RegistryKey reg = Registry.LocalMachine;
                RegistryKey key;
                key = reg.OpenSubKey("Software\\Zalnotro\\jallelix.jBookReader\\Settings");
                if (key == null)
                {
                    return false;
                }

                if (key.GetValue("LegalCopyright") != null && key.GetValue("ProductName") != null
                   && key.GetValue("Version") != null)
                {
                    ret = true;
                }
                // Each key is closed before the next one is opened. A failed check on the first
                // key returns false without ever opening the second.
                key.Close();
                if (!ret)
                {
                    return ret;
                }
                ret = false;
                key = reg.OpenSubKey("Software\\JALLELIX\\jallelix.jBookReader\\Settings");
                if (key == null)
                {
                    return false;
                }

                if (key.GetValue("LegalCopyright") != null && key.GetValue("ProductName") != null
                   && key.GetValue("Version") != null)
                {
                    ret = true;
                }
                key.Close();
                return ret;
            }
            catch (Exception)
            {
                // Any exception reads as an invalid registry, for example a denied read of
                // HKEY_LOCAL_MACHINE.
                return false;
            }
        }

        //@name		CheckAfterRemoveV2Path
        //@brief	
        //@param	
        //@return	
        public static void CheckAfterRemoveV2Path()
        {
            try
            {
                string path;
                path = GetReaderInstallPath(true);
                if (path == null)
                {
                    return;
                }

                // The InstallPathV2 value is removed only when no file exists at the stored path.
                // File.Exists is also false for a directory, so a path that names a folder counts
                // as gone too.
                if (!File.Exists(path))
                {
                    RegistryKey reg = Registry.LocalMachine;
                    // Opening the machine key writable needs rights to write HKEY_LOCAL_MACHINE. A
                    // denial throws and is swallowed below.
                    RegistryKey key = reg.OpenSubKey("Software\\JALLELIX\\jallelix.jBookReader\\Settings", true);
                    if (key != null)
                    {
                        string val = (string)key.GetValue("InstallPathV2");
                        if (val != null)
                        {
                            key.DeleteValue("InstallPathV2");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void AclExe()
        {
        }

        //@name     WriteInstallLog
        //@brief	インストールログをファイル書き込み
        //@param	None
        //@return	None
        public static void WriteInstallLog()
        {
            try
            {
                //デバック用にファイル書き込みしてみる。
                string path = Application.StartupPath + @"\system\temp\installlog.txt";

                File.Delete(path);

                StreamWriter textout = new StreamWriter(path);

                // No format provider is passed, so each / in the pattern becomes the current
                // culture's date separator. LogService passes InvariantInfo to keep its separators
                // fixed.
                textout.WriteLine("install " + System.DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss"));

                textout.Close();

            }
            catch (Exception)
            {
            }
        }

        // インストールパス直下のディレクトリのアクセス権を変更する

        private static void SetACL()
        {

            // 取得時失敗したとき""となる
            string ebidir = "";
            string rsmrdir = "";
            try
            {
                string folderpathTemp = "";
                // フォルダ"共有ドキュメント
                folderpathTemp = Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments);
                // JALLELIX and RSMR live under the all-users Documents folder so that every login
                // shares them. Full rights are granted below because a folder created by another
                // user would otherwise be unreadable.
                ebidir = folderpathTemp + @"\EBI";
                // ディレクトリがなかったら、作る。
                if (!Directory.Exists(ebidir))
                {
                    Directory.CreateDirectory(ebidir);
                }
                // With Common Documents at C:\Users\Public\Documents, the two folders are
                // C:\Users\Public\Documents\EBI and C:\Users\Public\Documents\RSMR.
                // CreateDirectory runs only when a folder is missing.
                rsmrdir = folderpathTemp + @"\RSMR";
                // ディレクトリがなかったら、作る。
                if (!Directory.Exists(rsmrdir))
                {
                    Directory.CreateDirectory(rsmrdir);
                }
            }
            catch (Exception)
            {
                // If anything in the try fails, both paths are reset to empty, for example when
                // the Common Documents folder cannot be resolved or a folder cannot be created. An
                // empty path makes the grant steps below skip that folder, while the system folder
                // beside the executable is still granted whenever the platform is NT.
                ebidir = "";
                rsmrdir = "";
            }

            //取得失敗したとき、ロカールで設定しても、読み書きが管理者権限となってしまう。


            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                //ReaderがあるPath
                string installDir = Path.GetDirectoryName(Application.ExecutablePath);
                // Only the system folder the reader writes in (its logs and temp) is granted
                // rights for the Users group, on every start, on every NT platform; the program
                // files keep the install folder's own rights.
                ExecDosCommand(installDir + @"\system", "Users");


                //取得失敗したとき、ロカールで設定しても、読み書きが管理者権限となってしまう。
                if (ebidir.Length != 0)
                {
                    // Reached only when the EBI path was set above. Because the grant is
                    // recursive, it also covers files and subfolders that another user has already
                    // created inside.
                    ExecDosCommand(ebidir, "Users");
                }

                //取得失敗したとき、ロカールで設定しても、読み書きが管理者権限となってしまう。
                if (rsmrdir.Length != 0)
                {
                    // Same recursive grant for RSMR, skipped when its path was reset to empty.
                    ExecDosCommand(rsmrdir, "Users");

                }
            }
        }

        /// <summary>  
        /// Dosコマンドの実行  
        /// </summary>  
        /// <param name="installDir">インストールディレクトリ</param>  
        /// <param name="account">パーミッションを与えるのユーザー名(区別なし)</param>  
        private static void ExecDosCommand(string installDir, string account)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = "cacls.exe";
            startInfo.RedirectStandardInput = false;
            startInfo.RedirectStandardOutput = true;
            // UseShellExecute must be false for output redirection and for CreateNoWindow to take
            // effect, so cacls runs without a console window.
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            // With installDir C:\App\system and account Users, the arguments are "C:\App\system"
            // /e /t /c /g Users:f. Here /e edits the existing ACL instead of replacing it, /t
            // applies it to every file and subfolder, /c keeps going past access errors, and /g
            // Users:f grants full control. The quotes keep paths with spaces intact.
            startInfo.Arguments = "\"" + installDir + "\"" + @" /e /t /c /g " + account + @":f";
            Process p = Process.Start(startInfo);
            // Standard output is read to its end before WaitForExit, so cacls cannot stall on a
            // full output pipe while this method waits for it to exit.
            string returnValue = p.StandardOutput.ReadToEnd();// 結果を出力  
            p.WaitForExit();
        }

        // 仮想レジストの場所は"%1_Classes\VirtualStore\MACHINE\SOFTWARE"
        public static void DelVirtualRegistry()
        {
            string reg = @"%1_Classes\VirtualStore\MACHINE\SOFTWARE";

            WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();
            string sid;
            string account = wi.Name;
            sid = GetSid(account);
            // With a SID of S-1-5-21-1-2-3-1001, the path becomes
            // S-1-5-21-1-2-3-1001_Classes\VirtualStore\MACHINE\SOFTWARE, opened under HKEY_USERS.
            // That is where Windows keeps a user's virtualized copies of writes to HKLM\SOFTWARE.
            string regResult = reg.Replace("%1", sid);
            // Each subkey is looked up first and is deleted, together with all its subkeys, only
            // when found.
            if (FindRegOne(regResult, @"JALLELIX"))
            {
                DeleteRegOne(regResult, @"JALLELIX");
            }
            if (FindRegOne(regResult, @"Zalnotro"))
            {
                DeleteRegOne(regResult, @"Zalnotro");
            }
            return;
        }

        /// <summary>
        /// ユーザpermission（フォルダ)から、仮想ファイルのあるフォルダを特定するためのSID抜き出し
        /// </summary>
        /// <param name="strLogin">login name(user name);</param>
        /// <returns></returns>
        private static string GetSid(string strLogin)
        {

            string sid = "";

            // 取得失敗したとき""となる

            string domain;
            string user = strLogin;
            // 「ドメイン名\ユーザ名」形式の時のチェック
            int pos = strLogin.IndexOf('\\');
            if (pos == -1)
            {
                // 「ユーザ名@ドメイン名」形式の時のチェック
                pos = strLogin.IndexOf('@');
            }
            if (pos != -1)
            {
                //ドメインからの捜索
                domain = strLogin.Substring(0, pos);
                user = strLogin.Substring(pos + 1);

            }
            else
            {
                //コンピュータからの捜索
                domain = System.Environment.MachineName;
            }

            DirectoryEntry en = null;

            try
            {
                //ディレクトリサービスにアクセスして情報を得る
                en = new DirectoryEntry("WinNT://" + domain + "/" + user);
                PropertyCollection prop = en.Properties;

                object sidProp = prop["objectSid"].Value;

                if (sidProp != null)
                {
                    sid = ConvertByteToStringSid((Byte[])sidProp);
                }


            }
            catch (Exception e)
            {
                // A failed lookup is only traced, and the SID stays empty.
                sid = "";
                System.Diagnostics.Trace.Write(e.Message);
            }
            finally
            {
                if (en != null)
                {
                    // Disposed in finally so the directory entry is released on both the success
                    // path and the failure path.
                    en.Dispose();
                }
            }

            return sid;
        }

        /// <summary>
        /// byte[]型のセキュリティ識別子（SID）を文字列型に変換
        /// </summary>
        /// <param name="sidBytes"></param>
        /// <returns></returns>
        private static string ConvertByteToStringSid(Byte[] sidBytes)
        {
            short subCount = 0;
            StringBuilder strSid = new StringBuilder();
            strSid.Append("S-");

            try
            {
                // バージョン
                strSid.Append(sidBytes[0].ToString());

                // ベース値 

                subCount = Convert.ToInt16(sidBytes[1]);

                // Bytes 2 to 7 hold the 48-bit identifier authority, big-endian. When the top two
                // bytes are zero, the value is written in decimal from bytes 4 to 7; otherwise all
                // six bytes are written as hex, for example 0x010203040506.
                if (sidBytes[2] != 0 || sidBytes[3] != 0)
                {
                    string hex = string.Format("0x{0:x2}{1:x2}{2:x2}{3:x2}{4:x2}{5:x2}",
                        (Int16)sidBytes[2],
                        (Int16)sidBytes[3],
                        (Int16)sidBytes[4],
                        (Int16)sidBytes[5],
                        (Int16)sidBytes[6],
                        (Int16)sidBytes[7]
                        );

                    strSid.Append("-");
                    strSid.Append(hex);
                }
                else
                {

                    // For authority bytes 00 00 00 00 00 05 this yields 5, so with revision byte 1
                    // the string starts S-1-5.
                    Int64 ret = sidBytes[7] + (sidBytes[6] << 8) + (sidBytes[5] << 16) + (sidBytes[4] << 24);

                    strSid.Append("-");
                    strSid.Append(ret.ToString());
                }

                int offset = 0;
                for (int i = 0; i < subCount; i++)
                {
                    // Byte 1 counts the sub-authorities, each four bytes little-endian starting at
                    // offset 8. The bytes 15 00 00 00 at offset 8 read as 21, which extends the
                    // string to S-1-5-21.
                    offset = 8 + (i * 4);
                    UInt32 ret = BitConverter.ToUInt32(sidBytes, offset);
                    strSid.Append("-");
                    strSid.Append(ret.ToString());
                }
            }
            catch (Exception e)
            {
                // An array too short for its counts throws while indexing or in BitConverter. The
                // message is shown in a dialog and an empty string is returned.
                MessageBox.Show(e.Message);
                return "";
            }
            return strSid.ToString();
        }

        //指定したキーをまるごとを削除する関数
        private static bool DeleteRegOne(string path, string subkey)
        {

            Microsoft.Win32.RegistryKey regUsers = Microsoft.Win32.Registry.Users;
            // The parent key is opened writable under HKEY_USERS. False is returned when either
            // the parent or the named subkey is missing.
            Microsoft.Win32.RegistryKey reg = regUsers.OpenSubKey(path, true);
            if (reg == null)
            {
                regUsers.Close();
                return false;
            }
            Microsoft.Win32.RegistryKey key = reg.OpenSubKey(subkey, true);
            if (key == null)
            {
                reg.Close();
                regUsers.Close();
                return false;
            }
            // The probe key is closed before DeleteSubKeyTree, which removes the subkey together
            // with all its descendants.
            key.Close();

            //再帰的に指定キーを削除する
            reg.DeleteSubKeyTree(subkey);

            reg.Close();
            regUsers.Close();

            return true;
        }


        //指定したキーがあるかのチェック
        private static bool FindRegOne(string path, string subkey)
        {

            Microsoft.Win32.RegistryKey regUsers = Microsoft.Win32.Registry.Users;
            // Same opening steps as DeleteRegOne, including the writable access, but it only
            // reports whether the subkey exists and closes both keys.
            Microsoft.Win32.RegistryKey reg = regUsers.OpenSubKey(path, true);
            if (reg == null)
            {
                regUsers.Close();
                return false;
            }
            Microsoft.Win32.RegistryKey key = reg.OpenSubKey(subkey, true);
            if (key == null)
            {
                reg.Close();
                regUsers.Close();
                return false;
            }
            key.Close();
            reg.Close();
            regUsers.Close();
            return true;
        }
        
    }
}
