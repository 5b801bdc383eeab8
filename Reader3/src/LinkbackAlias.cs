/*
 * Rewrites link URLs using an alias list held in XML: each site element pairs an oldurl with a
 * newurl, and an optional encodings element maps a language attribute to an encoding name. The
 * list is loaded once, in a constructor. One constructor takes a plain XML file path; the other
 * reads extra.dat from the system info folder as text, decrypts it with EncDec and parses the
 * result as an XML string. GetNewUrl either follows whole-URL aliases from one to the next, or, in
 * domain mode, swaps the part before ? for the first matching entry and keeps the query.
 * EncryptAliasFile writes a scrambled file using the same key constant that DecryptAliasFile reads
 * with.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace Reader3
{
    public class LinkbackAlias
    {

        //=========================================
        // 扱うファイルパス
        //
        private const string URL_ALIAS_FILENAME = "urlalias.xml";

        /// <summary>
        /// Name of the scrambled alias file that the parameterless constructor looks for in
        /// UserPreference's system info folder.
        /// </summary>
        private const string URL_ALIAS_SCRAMBLE_FILE = "extra.dat";

        // エンコードキー
        private const string SCRAMBLE_KEY = "ALIAS_SCRAMBLE_KEY_PLACEHOLDER";


        //=========================================
        // プロパティ
        //
        //　リンクバスエリアスファイルをロードできたかどうか
        public bool HasFile { get { return fHasFile; } }

        //　ある場合のエリアスの総数
        public int Count { get { return fCount; } }

        //=========================================
        // メンバ変数
        //
        private XmlDocument xdoc = null;
        private XmlElement xRoot = null;
        /// <summary>
        /// A single EncDec instance serves both decryption and encryption.
        /// </summary>
        private EncDec cryptServer = null;
        /// <summary>
        /// fHasFile becomes true only after the XML has been parsed. fCount counts the root's site
        /// children and stays 0 when no root was loaded.
        /// </summary>
        private bool fHasFile = false;
        private int fCount = 0;

        public LinkbackAlias(string aliasFullname)
        {

            cryptServer = new EncDec();

            fHasFile = false;

            // A path that does not exist leaves HasFile false and Count 0 without throwing.
            if (File.Exists(aliasFullname))
            {
                fHasFile = LoadAliasFile(aliasFullname, true);
            }

        }

        public LinkbackAlias()
        {
            cryptServer = new EncDec();
            UserPreference pref = UserPreference.GetInstance();

            // UserPreference must already hold m_SystemInfofolder; the file looked for is that
            // folder plus \extra.dat.
            string file = pref.m_SystemInfofolder + "\\" + URL_ALIAS_SCRAMBLE_FILE;

            fHasFile = false;
            if (File.Exists(file))
            {
                // A null decryption result leaves HasFile false; that covers a missing file, an
                // empty file and one that cannot be decrypted.
                string sxml = DecryptAliasFile(file);
                if (sxml != null)
                {
                    fHasFile = LoadAliasFile(sxml, false);
                }
            }
        }

        private bool LoadAliasFile(string fullname, bool useFile)
        {
            bool ret = false;

            try
            {
                xdoc = new XmlDocument();
                // useFile decides what the first argument means: a file path for XmlDocument.Load,
                // or the XML text itself for LoadXml.
                if (useFile)
                {
                    xdoc.Load(fullname);
                }
                else
                {
                    xdoc.LoadXml(fullname);
                }

                xRoot = xdoc.DocumentElement;
                ret = true;

            }
            catch (Exception)
            {

            }

            //　個数が0でも読めたことにしておく
            // #リンク　リアクセス機能の対応：自動リンクすることがおかしい
            // とりあえずリアクセスのURLが指定されていなくても
            // エイリアスのURL RIUL片方でも指定されていれば、リンクに飛ぶようにする。
            if (xRoot != null)
            {
                XmlNodeList nodes = xRoot.SelectNodes("site");
                fCount = nodes.Count;
            }
            // Parse errors are swallowed and show up only as the false return.
            return ret;
        }

        //@brief URLに対してエイリアスがあるどうかみる
        //　　　　urlにあった場合、新しいURLへ変更して返す
        //　　　　すでにnewurlが書き換えられているば場合、もしurlにnewurlにあったら
        //　　　　また書き換えられる。
        public string GetNewUrl(string url)
        {
            string ret = url;

            if (!fHasFile)
            {
                return ret;
            }

            XmlNodeList nodes = xRoot.SelectNodes("site");
            if (nodes == null)
            {
                return ret;
            }

            if (nodes.Count == 0)
            {
                return ret;
            }

            string findNewUrl = null;
            // Aliases are followed in a chain: a -> b -> c resolves to c. A chain without a cycle
            // is no longer than the list, so a cycle such as a -> b -> a stops after that many
            // steps.
            for (int i = 0; i < nodes.Count && UrlExist(url, ref findNewUrl); i++)
            {
                // Example: with sites a→b and b→c, url A matches a regardless of case and becomes
                // b, then c. Since c matches nothing, c is returned as stored, so the result's
                // letter case comes from the last newurl.
                url = findNewUrl;
            }
            return url;

        }

        public string GetNewUrl(string url, bool domain)
        {
            // When domain is false, the chained exact lookup runs. When it is true, a single
            // replacement is made and there is no chaining.
            if (!domain)
            {
                return GetNewUrl(url);
            }

            if (xRoot == null)
            {
                return url;
            }

            XmlNodeList nodes = xRoot.SelectNodes("site");
            string oldUrl = "";
            string newUrl = "";

            string param = "";
            string checkUrl = url;
            int pos = url.IndexOf("?");
            if (pos != -1)
            {
                checkUrl = url.Substring(0, pos);
                param = url.Substring(pos);
            }

            // Sites are tried in document order, and the first match wins.
            for (int i = 0; i < nodes.Count; i++)
            {
                if (GetURLbyIndex(i, ref oldUrl, ref newUrl))
                {
                    string ret = ReplaceURL(oldUrl, checkUrl, newUrl);
                    if (ret != null)
                    {
                        if (param.Length != 0)
                        {
                            return ret + param;
                        }
                        return ret;
                    }
                }  // end if
            }
            return url;
        }

        //@brief URLの前半マッチを探し、なければnullを返す
        //　　　　ありならURLの後半を置換する
        private string ReplaceURL(string oldurl, string checkurl, string newurl)
        {
            // Any null or empty argument means no match. GetURLbyIndex reports a missing oldurl or
            // newurl element as empty, so such entries are skipped here.
            if (oldurl == null)
            {
                return null;
            }

            if (oldurl.Length == 0)
            {
                return null;
            }

            if (checkurl == null)
            {
                return null;
            }

            if (checkurl.Length == 0)
            {
                return null;
            }

            if (newurl == null)
            {
                return null;
            }

            if (newurl.Length == 0)
            {
                return null;
            }
            // ?以降を捨てる
            int pos = oldurl.IndexOf("?");
            string oldurlDomain = (pos == -1) ? oldurl : oldurl.Substring(0, pos);
            if (oldurlDomain.ToLower() == checkurl.ToLower())
            {
                // ?以降を捨てる
                pos = newurl.IndexOf("?");
                string newurlDomain = (pos == -1) ? newurl : newurl.Substring(0, pos);
                return newurlDomain;
            }
            return null;
        }

        //@brief xmlのURL位置に該当するURLを戻す
        public bool GetURLbyIndex(int index, ref string oldUrl, ref string newUrl)
        {
            XmlNodeList nodes = xRoot.SelectNodes("site");
            // Bounds are checked against fCount from load time. xRoot must be loaded, because it
            // is dereferenced before these checks.
            if (index >= fCount)
            {
                return false;
            }

            if (index < 0)
            {
                return false;
            }

            XmlNode node = nodes[index];
            XmlNode oldNode = node.SelectSingleNode("oldurl");
            if (oldNode == null)
            {
                oldUrl = "";
            }
            else
            {
                oldUrl = oldNode.InnerText;
            }

            XmlNode newNode = node.SelectSingleNode("newurl");
            if (newNode == null)
            {
                newUrl = "";
            }
            else
            {
                newUrl = newNode.InnerText;
            }
            return true;
        }

        //@brief 現在選択されているリストボックスに属するエンコードを戻す
        public string GetEncoding(string langID)
        {
            // Example: langID ja selects the first encoding child of encodings whose language
            // attribute is ja and returns its text. A missing encodings element or a missing
            // language gives null. xRoot must be loaded.
            XmlNode node = xRoot.SelectSingleNode("encodings");
            if (node == null)
            {
                return null;
            }

            XmlNode child = node.SelectSingleNode("encoding[@language='" + langID + "']");
            if (child == null)
            {
                return null;
            }

            return child.InnerText;
        }

        //@brief URLエリアスが存在している場合、trueを返す。
        //				また、findNewUrlにエリアスurlを放り込む
        private bool UrlExist(string url, ref string findNewUrl)
        {

            if (!fHasFile)
            {
                return false;
            }

            XmlNodeList nodes = xRoot.SelectNodes("site");
            if (nodes == null)
            {
                return false;
            }

            if (nodes.Count == 0)
            {
                return false;
            }

            // The decision rests with the first site whose oldurl equals url, ignoring case, and
            // that also has a newurl element. If that newurl is empty, the chain ends with false
            // and findNewUrl keeps its previous value.
            foreach (XmlNode node in nodes)
            {
                //１エリアス要素には旧URL、新URLどちらかしか扱わない。
                XmlNode oldn = node.SelectSingleNode("oldurl");
                if (oldn != null)
                {
                    XmlNode newn = node.SelectSingleNode("newurl");
                    if (newn != null)
                    {
                        //大文字小文字を区別しない比較
                        if (oldn.InnerText.ToLower() == url.ToLower())
                        {
                            string newurl = newn.InnerText;
                            if (newurl.Length == 0)
                            {
                                return false;
                            }

                            //新URLがからではなかった
                            findNewUrl = newurl;
                            return true;
                        }
                    }
                }
            }

            return false;

        }


        //@brief 引数のファイルパスは復号して、文字列にして戻す。
        public string DecryptAliasFile(string inFile)
        {
            if (!File.Exists(inFile))
            {
                return null;
            }

            try
            {
                // The file is read as text with the reader's default encoding detection, and the
                // whole content goes to DecryptString.
                StreamReader text = new StreamReader(inFile);

                string inString = text.ReadToEnd();
                text.Close();

                if (inString == null)
                {
                    return null;
                }

                if (inString.Length == 0)
                {
                    return null;
                }

                string outString = cryptServer.DecryptString(inString, SCRAMBLE_KEY);

                if (outString == null)
                {
                    return null;
                }

                if (outString.Length == 0)
                {
                    return null;
                }

                return outString;

            }
            catch (Exception)
            {
            }
            // A missing or empty file, a null or empty decryption result, and any exception all
            // yield null.
            return null;
        }

        //@brief 引数のファイルパスの読み込み、暗号化して別のパスに保存
        public bool EncryptAliasFile(string inFile, string outFile)
        {

            if (!File.Exists(inFile))
            {
                return false;
            }

            try
            {
                StreamReader text = new StreamReader(inFile);
                string inString = text.ReadToEnd();
                text.Close();

                if (inString == null)
                {
                    return false;
                }

                if (inString.Length == 0)
                {
                    return false;
                }

                // Uses the same SCRAMBLE_KEY constant as DecryptAliasFile.
                string outString = cryptServer.EncryptString(inString, SCRAMBLE_KEY);

                if (outString == null)
                {
                    return false;
                }

                if (outString.Length == 0)
                {
                    return false;
                }

                // The writer truncates or creates outFile, and is closed even when the write fails.
                StreamWriter writer = new StreamWriter(outFile);
                try
                {
                    writer.Write(outString);
                }
                finally
                {
                    writer.Close();
                }
                return true;

            }
            catch (Exception)
            {

            }
            // False covers a missing or empty input, a null or empty encryption result, and any
            // read or write exception. outFile is left untouched when a check fails before the
            // writer is created.
            return false;
        }
    }
}
