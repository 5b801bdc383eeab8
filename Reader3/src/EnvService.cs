/*
 * Keeps the application's settings in one XML document, loaded from profile.xml in the
 * UserPreference system-info folder. When that file is missing or fails to parse, the embedded
 * default profile is loaded instead. Each setting is exposed as a typed property or method.
 * Initialize creates the single instance and GetInstance hands it out. Every accessor first points
 * the shared baseNode field at a section (general, library, viewer, container, network, or a child
 * of user), and the private Get/Set/Append helpers then read or write child elements under it.
 * Changes stay in memory until SaveEnvXml writes them back; only the install-language check and
 * the two finish-counter methods save on their own.
 */
namespace Reader3
{
	using System;
	using System.IO;
	using System.Xml;
    using System.Reflection;
	using System.Collections;
	using System.Windows.Forms;

	/// <summary>
	/// 環境変数セット
	/// IntalierはProfile.envのぶんと兼用
	/// </summary>
	public class EnvService
	{
 		/// <summary>
 		/// Key handed to EncDec for the container pcode value and the proxy and firewall passwords;
 		/// stored values were encrypted with it, so decrypting them needs the same key.
 		/// </summary>
 		private const string ENC_KEY = "ENC_KEY_PLACEHOLDER";
		/// <summary>
		/// Sentinel written to the soundfile element for "no usable file"; the SoundFile getter
		/// turns it, and an empty value, into the bundled default sound path.
		/// </summary>
		private const string UNINIT = "uninit";
		/// <summary>
		/// Dealer settings file under the executable's system folder, given to LinkbackAlias, which
		/// rewrites the store URLs.
		/// </summary>
		private const string DEALERXML = "dealer.xml";
		/// <summary>
		/// Returned by PageChangeWidth when pagechangewidth is missing, empty, zero or not an
		/// integer.
		/// </summary>
		private const int PAGE_CHANGE_WIDTH_PERCENT = 30;
		/// <summary>
		/// Same fallback role for PageDivideCount.
		/// </summary>
		private const int PAGE_DIVIDE_COUNT = 3;

		/// <summary>
		/// Shared instance; null until Initialize runs, and each Initialize call replaces it with a
		/// freshly loaded one.
		/// </summary>
		private static EnvService s_EnvService;

		/// <summary>
		/// システム プロパティ初期化処理
		/// </summary>
		/// <returns></returns>
		public static EnvService Initialize()
		{
			// The constructor loads the profile at once, so references obtained earlier from
			// GetInstance keep pointing at the previous document.
			s_EnvService = new EnvService();
			return s_EnvService;
		}

		/// <summary>
		/// システム プロパティ インスタンス取得
		/// </summary>
		/// <returns></returns>
		public static EnvService GetInstance()
		{
			// Returns null if Initialize has not been called yet.
			return s_EnvService;
		}

		/// <summary>
		/// Path of the document last loaded; SaveEnvXml recomputes it from UserPreference instead
		/// of relying on this value.
		/// </summary>
		string envFilename = "";
		EncDec enc = new EncDec();

		/// <summary>
		/// Whole settings document; every read and write acts on it, and nothing reaches disk until
		/// SaveEnvXml.
		/// </summary>
		XmlDocument envDoc;
		XmlElement envRoot;

		/// <summary>
		/// Cursor shared by all accessors: set by SelectBaseNode, SelectUserBaseNode or
		/// CreateBaseNode right before use, then read by the Get/Set/Append helpers. It is null
		/// when the selected section is absent. Each accessor re-selects its section, so none
		/// depends on the selection left by another.
		/// </summary>
		XmlNode baseNode;
        private Assembly thisAssembly;
		private string dealerFilePath = "";
		private bool b_windowDragMode = false;

		/// <summary>
		/// Used by the URL getters; created last in the constructor because it needs
		/// dealerFilePath.
		/// </summary>
		private LinkbackAlias alias = null;

		public EnvService()
		{
            // Must be set before LoadEnvXml, which uses it to open the embedded default profile.
            thisAssembly = Assembly.GetExecutingAssembly();

			UserPreference userPreference = UserPreference.GetInstance();

			envFilename = userPreference.m_SystemInfofolder + "\\profile.xml";

			// Runs first because CheckInstallLang and DisposeOldTags both work on envDoc and
			// envRoot.
			LoadEnvXml(envFilename);
			// Gets the disk path, so when profile.xml does not exist yet the check returns without
			// touching the language.
			CheckInstallLang(envFilename);
			// Read once here; WindowDragMode returns this cached value for the life of the
			// instance.
			b_windowDragMode = GetWindowDragMode();

			// Removal only changes the in-memory document. The tags leave the file at the next
			// SaveEnvXml; a save done by CheckInstallLang just before this still writes them.
			DisposeOldTags();

			// Built from the executable's folder rather than from UserPreference, so it does not
			// follow the profile location.
			dealerFilePath = Path.GetDirectoryName(Application.ExecutablePath) + @"\system\" + DEALERXML;
			alias = new LinkbackAlias(this.dealerFilePath);
		}

		/// <summary>
		/// ドラッグモード取得
		/// </summary>
		/// <returns></returns>
		private bool GetWindowDragMode()
		{
			// Result of Win32API.apiGetFullDrag, taken once by the constructor.
			Win32API win32API = new Win32API();
			return win32API.apiGetFullDrag();
		}

		/// <summary>
		/// ウィンドウドラッグモード
		/// </summary>
		public bool WindowDragMode
		{
			get
			{
				return b_windowDragMode;
			}
		}

		/// <summary>
		/// Deletes the first trunkroomurl, trunkroomsiteurl and tmporalfiles child of general when
		/// present. Each tag is optional, and nothing happens when general itself is absent.
		/// </summary>
		private void DisposeOldTags()
		{
			XmlNode userNode = envRoot.SelectSingleNode(@"general");
			if (userNode == null) return;


			// get old <trunkroomurl></trunkroomurl> tag
			XmlNode oldNode1 = userNode.SelectSingleNode(@"trunkroomurl");
			if( oldNode1 != null )
				userNode.RemoveChild(oldNode1);


			// get old <trunkroomsiteurl></trunkroomsiteurl> tag
			XmlNode oldNode2 = userNode.SelectSingleNode(@"trunkroomsiteurl");
			if( oldNode2 != null )
				userNode.RemoveChild(oldNode2);


			// get old <tmporalfiles></tmporalfiles> tag
			XmlNode oldNode3 = userNode.SelectSingleNode(@"tmporalfiles");
			if( oldNode3 != null )
				userNode.RemoveChild(oldNode3);
		}

		/// <summary>
		/// Rereads envFilename and drops unsaved in-memory changes, with the same fallback to the
		/// embedded default as LoadEnvXml. DisposeOldTags is not rerun, so obsolete tags still in
		/// the file come back.
		/// </summary>
		public void ReloadXml()
		{
			LoadEnvXml(envFilename);
		}

		/// <summary>
		/// Only recomputes the profile path; the document in memory stays as it is until ReloadXml.
		/// </summary>
		public void Reset()
		{
			UserPreference userPreference = UserPreference.GetInstance();
			envFilename = userPreference.m_SystemInfofolder + "\\profile.xml";
		}

		/// <summary>
		/// Returns true when the named file was parsed. Returns false when the embedded default was
		/// loaded because the file was missing or threw while loading. Either way envDoc and
		/// envRoot are replaced and envFilename keeps the requested name, so a later SaveEnvXml
		/// writes the defaults to the profile path.
		/// </summary>
		public bool LoadEnvXml(string filename)
		{
			envFilename = filename;

			if (System.IO.File.Exists(filename))
			{
				try
				{
					envDoc = new XmlDocument();
					envDoc.Load(filename);
					envRoot = envDoc.DocumentElement;
					return true;
				}
				catch (Exception)
				{
                    // ファイルはあったけど壊れていた場合：
					// ファイルがなかったことにして下の処理へ進む
				}
			}

            // ファイルが不完全と判断された場合、デフォルト環境設定ファイルを読み込む
			envDoc = new XmlDocument();
            // Read from the assembly resources, so defaults are available even when no profile
            // exists on disk.
            envDoc.Load(thisAssembly.GetManifestResourceStream("Reader3.res.defaultprofile.xml"));
			envRoot = envDoc.DocumentElement;
			return false;
		}

		/// <summary>
		/// Reads general/language from a fresh copy of the embedded default, independent of envDoc;
		/// returns null when either element is absent.
		/// </summary>
		private string GetDefaultLangID()
		{
			XmlDocument doc = new XmlDocument();
            doc.Load(thisAssembly.GetManifestResourceStream("Reader3.res.defaultprofile.xml"));
			XmlElement root = doc.DocumentElement;

			XmlNode node = root.SelectSingleNode(@"general");
			if( node == null ) return null;
			XmlNode langNode = node.SelectSingleNode(@"language");
			if( langNode == null ) return null;

			return langNode.InnerText;
		}

		/// <summary>
		/// Writes envDoc to profile.xml in the current UserPreference system-info folder and moves
		/// envFilename to that path. Returns false without writing when the folder does not exist.
		/// Also returns false when RejectReadOnly or Save throws, because the empty catch swallows
		/// every exception.
		/// </summary>
		public bool SaveEnvXml()
		{
			UserPreference userPreference = UserPreference.GetInstance();
			envFilename = userPreference.m_SystemInfofolder + "\\profile.xml";

			string parent = Path.GetDirectoryName( envFilename );
			if( Directory.Exists(parent) )
			{
				try
				{
					userPreference.RejectReadOnly( envFilename );
					envDoc.Save(envFilename);
					return true;
				}
				catch {}
			}

			return false;
		}

		/// <summary>
		/// Updates only an existing element; when tag is missing the value is dropped. Setters
		/// built on this, such as LanguageID, Skin, ToolTip and the viewer numbers, store nothing
		/// for absent elements.
		/// </summary>
		private void SetTextToXml(string tag, string text)
		{
			XmlNode node = baseNode.SelectSingleNode(tag);
			if (node != null)
			{
				node.InnerText = text;
			}
		}

		/// <summary>
		/// Like SetTextToXml, but creates the element under baseNode when it is missing, so setters
		/// using it keep the value even on an older profile.
		/// </summary>
		private void AppendTextToXml(string tag, string text)
		{
			XmlNode node = baseNode.SelectSingleNode(tag);

			if (node != null)
			{
				node.InnerText = text;
			}
			else
			{
				XmlNode newnode = envDoc.CreateNode(XmlNodeType.Element, tag, null);
				newnode.InnerText = text;
				baseNode.AppendChild(newnode);
			}
		}

		/// <summary>
		/// Appends unconditionally, so using it where the element already exists leaves duplicates
		/// that reads never see past the first. Every call here follows a lookup that found
		/// nothing.
		/// </summary>
		private void AppendNode(string tag, string val)
		{
			XmlNode newnode = envDoc.CreateNode(XmlNodeType.Element, tag, null);
			newnode.InnerText = val;
			baseNode.AppendChild(newnode);
		}

		private void SetIntToXml(string tag, int val)
		{
			SetTextToXml(tag, val.ToString());
		}

		private void SetdoubleToXml(string tag, double val)
		{
			SetTextToXml(tag, val.ToString());
		}

		private void SetBoolToXml(string tag, bool val)
		{
			SetTextToXml(tag, val ? "true" : "false" );
		}

		/// <summary>
		/// Returns an empty string when the section or the element is missing, so the typed getters
		/// treat missing and empty the same way.
		/// </summary>
		private string GetTextFromXml(string tag)
		{
			if( baseNode == null ) return "";
			XmlNode node = baseNode.SelectSingleNode(tag);
			if (node == null) return "";

			return node.InnerText;
		}

		/// <summary>
		/// Gives 0 for missing, empty, non-numeric or out-of-range text: "12" gives 12 and "abc"
		/// gives 0. Callers that treat 0 as unset cannot tell a stored 0 from a missing element.
		/// </summary>
		private int GetIntFromXml(string tag)
		{
			try 
			{
				if (GetTextFromXml(tag).Length == 0)
					return 0;

				return Convert.ToInt32(GetTextFromXml(tag));
			}
			catch(Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Same rules as GetIntFromXml, with any failure yielding 0.
		/// </summary>
		private double GetdoubleFromXml(string tag)
		{
			try 
			{
				if (GetTextFromXml(tag).Length == 0)
					return 0;

				return Convert.ToDouble(GetTextFromXml(tag));
			}
			catch(Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Exact, case-sensitive match: only "true" is true, while "True", "1" and a missing
		/// element all give false.
		/// </summary>
		private bool GetBoolFromXml(string tag)
		{
			return GetTextFromXml(tag) == "true" ? true : false;
		}

		/// <summary>
		/// When installlog.txt under system\temp beside the executable was written after the
		/// profile, the language is reset to the embedded default's value and saved at once. The
		/// save makes the profile newer than the log, so the reset normally happens once per
		/// install. Nothing happens when either file is missing or the default has no language.
		/// </summary>
		private void CheckInstallLang(string xmlPath)
		{
			string path = Application.StartupPath + @"\system\temp\installlog.txt";
			if( File.Exists(path) == false )
				return;

			if( File.Exists(xmlPath) == false )
				return;

			DateTime tLog = File.GetLastWriteTime( path );
			DateTime tXml = File.GetLastWriteTime( xmlPath );

			if( tLog > tXml )
			{
				string langID = GetDefaultLangID();
				if( langID != null )
				{
					// LanguageID uses SetTextToXml, so this changes nothing if the loaded profile
					// lacks general/language.
					LanguageID = langID;
					SaveEnvXml();
				}
			}
		}

		/// <summary>
		/// Looks only at direct children of the root and leaves baseNode null when the section is
		/// absent.
		/// </summary>
		private void SelectBaseNode(string tag)
		{
			baseNode = envRoot.SelectSingleNode(tag);
		}

		/// <summary>
		/// Appends a new section without looking for an existing one, and leaves baseNode on it for
		/// the caller to fill.
		/// </summary>
		private void CreateBaseNode(string tag)
		{
			baseNode = envDoc.CreateNode(XmlNodeType.Element, tag, null);
			envRoot.AppendChild(baseNode);
		}

		/// <summary>
		/// For settings under root/user; baseNode becomes null when tag is absent there.
		/// </summary>
		private void SelectUserBaseNode(string tag)
		{
			XmlNode userNode = envRoot.SelectSingleNode(@"user");
			baseNode = userNode.SelectSingleNode(tag);
		}


		#region <<環境設定>>
		
		/// <summary>
		/// 一時ファイルパス
		/// </summary>
		public string TemporalFiles
		{
			// DisposeOldTags removes tmporalfiles at construction, so this returns an empty string
			// until the setter recreates the element.
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetTextFromXml(@"tmporalfiles");
			}
			set
			{
				this.SelectBaseNode(@"general");
				this.AppendTextToXml(@"tmporalfiles", value);
			}
		}

		/// <summary>
		/// TrunkRoomインターフェースURL
		/// </summary>
		public string TrunkRoomURL
		{
			get
			{
				this.SelectBaseNode(@"general");
				string url = this.GetTextFromXml(@"trunkroomif");

				// When the dealer alias has a file, the stored trunkroomif URL is replaced by
				// GetNewUrl's result; otherwise it is returned as stored. TrunkRoomSiteURL and
				// ShopUrl follow the same rule.
				if (this.alias.HasFile)
				{
					url = this.alias.GetNewUrl(url, true);
				}

				return url;
			}
		}

		public string TrunkRoomURLDebug
		{
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetTextFromXml(@"trunkshopurldebug");
			}
		}

		public string VersionCheckURL
		{
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetTextFromXml(@"versioncheckurl");
			}
		}

		/// <summary>
		/// TrunkRoomサイトURL
		/// </summary>
		public string TrunkRoomSiteURL
		{
			get
			{
				this.SelectBaseNode(@"general");
				string url = this.GetTextFromXml(@"trunksite");

				if (this.alias.HasFile)
				{
					url = this.alias.GetNewUrl(url, true);
				}

				return url;
			}
		}

        /// <summary>
        /// ページ切替領域の白紙端からの％
        /// </summary>
        public int PageChangeWidth
        {
            // Example: pagechangewidth "45" gives 45, while a missing element or "0" gives 30.
            get
            {
                this.SelectBaseNode(@"general");
                int width = this.GetIntFromXml(@"pagechangewidth");
                if (width == 0)
                    return PAGE_CHANGE_WIDTH_PERCENT;
                else
                    return width;
            }
        }

        /// <summary>
        /// 見開き表示の分割数
        /// </summary>
        public int PageDivideCount
        {
            // Example: a missing or zero pagedividecount gives 3.
            get
            {
                this.SelectBaseNode(@"general");
                int count = this.GetIntFromXml(@"pagedividecount");
                if (count == 0)
                    return PAGE_DIVIDE_COUNT;
                else
                    return count;
            }
        }
        
        /// <summary>
        /// 見開きのページ分割方式（0:左右、 1:セットに）
        /// </summary>
        public int PageDivideStyle
        {
            // No default is substituted, so a missing element reads as 0, the first style in the
            // summary.
            get
            {
                this.SelectBaseNode(@"general");
                return this.GetIntFromXml(@"pagedividestyle");
            }
            set
            {
                this.SelectBaseNode( @"general" );
                this.AppendTextToXml(@"pagedividestyle", value.ToString());
            }
        }


		/// <summary>
		/// 現在の言語指定(ISOのコードが入っています  ex. ja ,en)
		/// </summary>
		public string LanguageID
		{
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetTextFromXml(@"language");
			}
			set
			{
				this.SelectBaseNode(@"general");
				this.SetTextToXml("language", value);
			}
		}

		/// <summary>
		/// 警告画面表示時間
		/// </summary>
		public int BalloonTime
		{
			// The element is spelled BaloonTime in the file, and both getter and setter must use
			// that spelling to find existing values.
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetIntFromXml(@"BaloonTime");
			}
			set
			{
				this.SelectBaseNode(@"general");
				this.AppendTextToXml(@"BaloonTime", value.ToString());
			}
		}

		/// <summary>
		/// コピーライト情報記入
		/// </summary>
		public bool Copyright
		{
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetBoolFromXml(@"copyright");
			}
			set
			{
				this.SelectBaseNode(@"general");
                // Uses AppendTextToXml, so the element is created when absent. The tooltip,
                // library and viewer bool setters only update existing elements.
                this.AppendTextToXml(@"copyright", (value ? "true" : "false"));
			}
		}
        /// <summary>
        /// 著作権者を意識する
        /// </summary>
        public bool UserWarning
        {
            get
            {
                this.SelectBaseNode(@"general");
                return this.GetBoolFromXml(@"userwarning");
            }
            set
            {
                this.SelectBaseNode(@"general");
                this.AppendTextToXml(@"userwarning", (value ? "true" : "false"));
            }
        }

        /// <summary>
        /// デバッグモード
        /// </summary>
        public bool DebugMode
        {
            get
            {
                this.SelectBaseNode(@"general");
                return this.GetBoolFromXml(@"debugmode");
            }
            set
            {
                this.SelectBaseNode(@"general");
                this.AppendTextToXml(@"debugmode", (value ? "true" : "false"));
            }
        }

		/// <summary>
		/// ビットマップ取得方式
		/// </summary>
		public bool BitmapExportMode
		{
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetBoolFromXml(@"bitmapexportmode");
			}
			set
			{
				this.SelectBaseNode(@"general");
                this.AppendTextToXml(@"bitmapexportmode", (value ? "true" : "false"));
			}
		}
		
		/// <summary>
		/// システム既定のプロキシを使用する
		/// </summary>
		public bool UseDefaultProxy
		{
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetBoolFromXml(@"usedefaultproxy");
			}
			set
			{
				this.SelectBaseNode(@"general");
                this.AppendTextToXml(@"usedefaultproxy", (value ? "true" : "false"));
			}
		}

        /// <summary>
        /// しおり部分を半透明にする
        /// </summary>
        public bool BookmarkTransparent
        {
            get
            {
                this.SelectBaseNode(@"general");
                return this.GetBoolFromXml(@"bookmarktransparent");
            }
            set
            {
                this.SelectBaseNode(@"general");
                this.AppendTextToXml(@"bookmarktransparent", (value ? "true" : "false"));
            }
        }


		/// <summary>
		/// ToolTipを表示
		/// </summary>
		public bool ToolTip
		{
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetBoolFromXml("tooltip");
			}
			set
			{
				this.SelectBaseNode(@"general");
				this.SetBoolToXml("tooltip", value);
			}
		}

		/// <summary>
		/// Plain text in general/bookmark; the setter only updates an existing element.
		/// </summary>
		public string Bookmark
		{
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetTextFromXml("bookmark");
			}
			set
			{
				this.SelectBaseNode(@"general");
				this.SetTextToXml("bookmark", value);
			}
		}

		/// <summary>
		/// スキン
		/// </summary>
		public string Skin
		{
			get
			{
				this.SelectBaseNode(@"general");
				return this.GetTextFromXml("skin");
			}
			set
			{
				this.SelectBaseNode(@"general");
				this.SetTextToXml("skin", value);
			}
		}

		public string ShopUrl
		{
			get
			{
				this.SelectBaseNode(@"general");
				string url = this.GetTextFromXml("shopurl");

                if (this.alias.HasFile)
				{
                    url = this.alias.GetNewUrl(url, true);
				}

				return url;
			}
			// Stores the raw URL, while the getter may return the alias-rewritten one, so a value
			// read back can differ from what was written.
			set
			{
				this.SelectBaseNode(@"general");
				this.SetTextToXml("shopurl", value);
			}
		}


		#endregion

		#region <<ライブラリ表示>>
		/// <summary>
		/// 棚の段数
		/// </summary>
		public int BackbornSize
		{
			// A missing backborn element reads as 0.
			get
			{
				this.SelectBaseNode(@"library");
				return this.GetIntFromXml("backborn");
			}
			set
			{
				this.SelectBaseNode(@"library");
				this.SetIntToXml("backborn", value);
			}
		}

		/// <summary>
		/// 著者名表示ON/OFF
		/// </summary>
		public bool HeaderWriter
		{
			get
			{
				this.SelectBaseNode(@"library");
				return this.GetBoolFromXml("hdwriter");
			}
			set
			{
				this.SelectBaseNode(@"library");
				this.SetBoolToXml("hdwriter", value);
			}
		}

		/// <summary>
		/// 購入日表示ON/OFF
		/// </summary>
		public bool HeaderBuyDate
		{
			get
			{
				this.SelectBaseNode(@"library");
				return this.GetBoolFromXml("hdbuydate");
			}
			set
			{
				this.SelectBaseNode(@"library");
				this.SetBoolToXml("hdbuydate", value);
			}
		}

		/// <summary>
		/// 最終アクセス日表示ON/OFF
		/// </summary>
		public bool HeaderAccessDate
		{
			get
			{
				this.SelectBaseNode(@"library");
				return this.GetBoolFromXml("hdaccdate");
			}
			set
			{
				this.SelectBaseNode(@"library");
				this.SetBoolToXml("hdaccdate", value);
			}
		}

		/// <summary>
		/// 説明文表示ON/OFF
		/// </summary>
		public bool HeaderDescription
		{
			// Unlike the other bools, a missing or empty hddesc means true; any other text except
			// "true" means false.
			get
			{
				this.SelectBaseNode(@"library");
				string flag = this.GetTextFromXml("hddesc");

				if ( flag.Length == 0 )
					return true;
				else
					return (flag == "true" ? true : false);
			}
			set
			{
				this.SelectBaseNode(@"library");
				this.AppendTextToXml("hddesc", (value? "true" : "false"));
			}
		}
		#endregion

		#region <<ビューワウインドウ表示>>

		/// <summary>
		/// 拡大率
		/// </summary>
		public int ZoomDelta
		{
			// Zero when zoomdelta is missing or not an integer.
			get
			{
				this.SelectBaseNode(@"viewer");
				return this.GetIntFromXml(@"zoomdelta");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml(@"zoomdelta", value);
			}
		}

		/// <summary>
		/// 自動ページめくり遷移時間
		/// </summary>
		public int AutoPageTime
		{
			get
			{
				this.SelectBaseNode(@"viewer");
				return this.GetIntFromXml(@"pagetime");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml(@"pagetime", value);
			}
		}

		/// <summary>
		/// 効果音
		/// </summary>
		public bool Sound
		{
			get
			{
				this.SelectBaseNode(@"viewer");
				return this.GetBoolFromXml(@"sound");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetBoolToXml(@"sound", value);
			}
		}

		/// <summary>
		/// 自音楽を使用
		/// </summary>
		public bool SoundFileUsing
		{
			get
			{
				this.SelectBaseNode(@"viewer");
				return this.GetBoolFromXml(@"soundfileusing");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetBoolToXml(@"soundfileusing", value);
			}
		}

        /// <summary>
        /// 指定のサウンドファイルが見つからない(UNINIT)場合：
        /// </summary>
		public string SoundFile
		{
			get
			{
				this.SelectBaseNode(@"viewer");
				string result = this.GetTextFromXml(@"soundfile");

                if (result.Length == 0)
                    result = UNINIT;

                if (result == UNINIT)
                {
                    UserPreference up = UserPreference.GetInstance();
                    result = up.m_ApplicationPath + @"\system\ui\sound\tan02.wav";
                }

                return result;
			}
			// Writes only an existing soundfile element, so storing UNINIT has no effect when the
			// element is absent.
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetTextToXml(@"soundfile", value);
			}
		}

		/// <summary>
		/// オートページループ
		/// </summary>
		public bool AutoPageLoop
		{
			get
			{
				this.SelectBaseNode(@"viewer");
				return this.GetBoolFromXml(@"loop");
			}
			set
			{
				this.SelectBaseNode(@"viewer");

				// SetBoolToXml would drop the value on profiles without a loop element, so the
				// element is created here instead.
				if ( baseNode.SelectSingleNode("loop") == null ) // before version 3.6
				{
					this.AppendNode("loop", (value ? "true" : "false"));
				}
				else
				{
					this.SetBoolToXml("loop", value);
				}
			}
		}
        
		/// <summary>
		/// [目次]チェック
		/// </summary>
		public bool TocButton
		{
			// A missing tocbutton is added with "true" and true is returned, so a read can change
			// the document; the addition reaches disk only with the next SaveEnvXml. PersonButton,
			// MapButton and the viewer getters below follow the same pattern with their own
			// defaults.
			get
			{
				this.SelectBaseNode(@"viewer");

				if ( baseNode.SelectSingleNode("tocbutton") == null )
				{
					this.AppendNode("tocbutton", "true");
					return true;
				}
				else
					return this.GetBoolFromXml("tocbutton");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetBoolToXml("tocbutton", value);
			}
		}

		/// <summary>
		/// [住所録]チェック
		/// </summary>
		public bool PersonButton
		{
			get
			{
				this.SelectBaseNode(@"viewer");

				if ( baseNode.SelectSingleNode("personbutton") == null )
				{
					this.AppendNode("personbutton", "true");
					return true;
				}
				else
					return this.GetBoolFromXml("personbutton");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetBoolToXml("personbutton", value);
			}
		}

		/// <summary>
		/// [地図]チェック
		/// </summary>
		public bool MapButton
		{
			get
			{
				this.SelectBaseNode(@"viewer");

				if ( baseNode.SelectSingleNode("mapbutton") == null )
				{
					this.AppendNode("mapbutton", "true");
					return true;
				}
				else
					return this.GetBoolFromXml("mapbutton");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetBoolToXml("mapbutton", value);
			}
		}

		/// <summary>
		/// Default of 1 when pickersize is absent; the element is added on first read.
		/// </summary>
		public int PickerSize
		{
			get
			{
				this.SelectBaseNode(@"viewer");

				if ( baseNode.SelectSingleNode("pickersize") == null )
				{
					this.AppendNode("pickersize", "1");
					return 1;
				}

				return this.GetIntFromXml("pickersize");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("pickersize", value);
			}
		}

		/// <summary>
		/// ピッカーの高さ
		/// </summary>
		public int PickerVPix
		{
			// Returns 192 without adding the element, so the setter has nothing to update until
			// pickervpix exists in the file.
			get
			{
				this.SelectBaseNode(@"viewer");

				if ( baseNode.SelectSingleNode("pickervpix") == null )
				{
					return 192;
				}

				return this.GetIntFromXml("pickervpix");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("pickervpix", value);
			}
		}

		/// <summary>
		/// 表示スタイル　（0:6連2段 1:4連3段 2:3連4段 3:2連6段 4:1連12段）
		/// </summary>
		public int ViewerViewStyle
		{
			// -1 when no style was stored; stored values follow the 0–4 list in the summary.
			get
			{
				this.SelectBaseNode(@"viewer");
		
				if ( baseNode.SelectSingleNode("viewstyle") == null ) 
				{
					this.AppendNode("viewstyle", "-1");
					return -1;
				}
				
				return this.GetIntFromXml("viewstyle");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("viewstyle", value);
			}
		}

		/// <summary>
		/// ズーム率（特に指定無し：-1）
		/// </summary>
		public double Zoom
		{
			// -1 stands for no stored zoom; otherwise the text is parsed as a double with 0 on
			// failure.
			get
			{
				this.SelectBaseNode(@"viewer");
		
				if ( baseNode.SelectSingleNode("zoom") == null ) 
				{
					this.AppendNode("zoom", "-1");
					return -1;
				}
				
				return this.GetdoubleFromXml("zoom");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetdoubleToXml("zoom", value);
			}
		}


		/// <summary>
		/// ウインドウの初期サイズ　＞　横幅 
		/// </summary>
		public int ViewBoxWidth
		{
			// -1 marks a size that was never stored; ViewBoxHeight works the same way.
			get
			{
				this.SelectBaseNode(@"viewer");

				if ( baseNode.SelectSingleNode("viewwidth") == null ) 
				{
					this.AppendNode("viewwidth", "-1");
					return -1;
				}
				
				return this.GetIntFromXml("viewwidth");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("viewwidth", value);
			}
		}

		/// <summary>
		/// ウインドウの初期サイズ　＞　高さ
		/// </summary>
		public int ViewBoxHeight
		{
			get
			{
				this.SelectBaseNode(@"viewer");
				
				if ( baseNode.SelectSingleNode("viewheight") == null ) 
				{
					this.AppendNode("viewheight", "-1");
					return -1;
				}
				
				return this.GetIntFromXml("viewheight");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("viewheight", value);
			}
		}

		/// <summary>
		/// サムネイルのサイズ
		/// </summary>
		public int UserPickerSize
		{
			get
			{
				this.SelectBaseNode(@"viewer");
		
				if ( baseNode.SelectSingleNode("userpickersize") == null ) 
				{
					this.AppendNode("userpickersize", "1");
					return 1;
				}
				
				return this.GetIntFromXml("userpickersize");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("userpickersize", value);
			}
		}

		/// <summary>
		/// ビューワー・ウインドウ Left
		/// </summary>
		public int ViewerLeft
		{
			// Each viewer window geometry value uses -1 for "not stored yet" and adds that value
			// on first read.
			get
			{
				this.SelectBaseNode(@"viewer");
		
				if ( baseNode.SelectSingleNode("left") == null ) 
				{
					this.AppendNode("left", "-1");
					return -1;
				}
				
				return this.GetIntFromXml("left");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("left", value);
			}
		}


		/// <summary>
		/// ビューワー・ウインドウ Top
		/// </summary>
		public int ViewerTop
		{
			get
			{
				this.SelectBaseNode(@"viewer");
		
				if ( baseNode.SelectSingleNode("top") == null ) 
				{
					this.AppendNode("top", "-1");
					return -1;
				}
				
				return this.GetIntFromXml("top");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("top", value);
			}
		}

		/// <summary>
		/// ビューワー・ウインドウ Width
		/// </summary>
		public int ViewerWidth
		{
			get
			{
				this.SelectBaseNode(@"viewer");
		
				if ( baseNode.SelectSingleNode("width") == null ) 
				{
					this.AppendNode("width", "-1");
					return -1;
				}
				
				return this.GetIntFromXml("width");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("width", value);
			}
		}

		/// <summary>
		/// ビューワー・ウインドウ Height
		/// </summary>
		public int ViewerHeight
		{
			get
			{
				this.SelectBaseNode(@"viewer");
		
				if ( baseNode.SelectSingleNode("height") == null ) 
				{
					this.AppendNode("height", "-1");
					return -1;
				}
				
				return this.GetIntFromXml("height");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("height", value);
			}
		}

		/// <summary>
		/// ビューワー・ウインドウ WinState
		/// </summary>
		public int ViewerWinState
		{
			get
			{
				this.SelectBaseNode(@"viewer");
		
				if ( baseNode.SelectSingleNode("winstate") == null ) 
				{
					AppendNode("winstate","-1");
					return -1;
				}
				
				return GetIntFromXml("winstate");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("winstate", value);
			}
		}

		/// <summary>
		/// ViewerMaxFromWinState
		/// </summary>
		public int ViewerMaxFromWinState
		{
			// Unlike the other window values, the default added here is 0.
			get
			{
				this.SelectBaseNode(@"viewer");
		
				if ( baseNode.SelectSingleNode("maxfromwinstate") == null ) 
				{
					this.AppendNode("maxfromwinstate","0");
					return 0;
				}
				
				return this.GetIntFromXml("maxfromwinstate");
			}
			set
			{
				this.SelectBaseNode(@"viewer");
				this.SetIntToXml("maxfromwinstate", value);
			}
		}

		#endregion

		#region <<パスワード情報>>

		/// <summary>
		/// Stored in container as plain text; the setter creates mailaddress when missing.
		/// </summary>
		public string MailAddress
		{
			get
			{
				this.SelectBaseNode("container");
				return this.GetTextFromXml("mailaddress");
			}
			set
			{
				this.SelectBaseNode("container");
				this.AppendTextToXml("mailaddress", value);
			}
		}

		/// <summary>
		/// An empty pcode reads as an empty string without calling DecryptString. The setter
		/// encrypts only non-empty values, so clearing the password stores an empty element.
		/// </summary>
		public string Password
		{
			get
			{
				this.SelectBaseNode("container");
				string pcode = this.GetTextFromXml("pcode");
				return (pcode.Length == 0 ? "" : enc.DecryptString(pcode, ENC_KEY) );
			}
			set
			{
				this.SelectBaseNode("container");
				string encedcode = value;
				if( encedcode.Length != 0)
					encedcode = enc.EncryptString(value, ENC_KEY);
				this.AppendTextToXml("pcode", encedcode);
			}
		}

		#endregion

		#region <<LIBRARY USER INFORMATION>>

		/// <summary>
		/// User-scoped settings read through SelectUserBaseNode("bookshelf"), the user/bookshelf
		/// section.
		/// </summary>
		public bool BookInfoPanelVisible
		{
			get
			{
				this.SelectUserBaseNode("bookshelf");
				return this.GetBoolFromXml("infopanel");
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.SetBoolToXml("infopanel", value);
			}
		}

		/// <summary>
		/// A missing lastfolder reads as 0.
		/// </summary>
		public int LastFolderID
		{
			get
			{
				this.SelectUserBaseNode("bookshelf");
				return this.GetIntFromXml("lastfolder");
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.SetIntToXml("lastfolder", value);
			}
		}

		/// <summary>
		/// 本棚・ウインドウ Left
		/// </summary>
		public int BookShelfLeft
		{
			get
			{
				this.SelectUserBaseNode("bookshelf");
				return this.GetIntFromXml("left");
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.SetIntToXml("left", value);
			}
		}


		/// <summary>
		/// 本棚・ウインドウ Top
		/// </summary>
		public int BookShelfTop
		{
			get
			{
				this.SelectUserBaseNode("bookshelf");
				return this.GetIntFromXml("top");
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.SetIntToXml("top", value);
			}
		}

		/// <summary>
		/// 本棚・ウインドウ Width
		/// </summary>
		public int BookShelfWidth
		{
			get
			{
				this.SelectUserBaseNode("bookshelf");
				return this.GetIntFromXml("width");
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.SetIntToXml("width", value);
			}
		}

		/// <summary>
		/// 本棚・ウインドウ Height
		/// </summary>
		public int BookShelfHeight
		{
			get
			{
				this.SelectUserBaseNode("bookshelf");
				return this.GetIntFromXml("height");
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.SetIntToXml("height", value);
			}
		}

		/// <summary>
		/// 本棚・ウインドウ WinState
		/// </summary>
		public int WinState
		{
			get
			{
				this.SelectUserBaseNode("bookshelf");
				return this.GetIntFromXml("winstate");
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.SetIntToXml("winstate", value);
			}
		}


		/// <summary>
		/// ヘッダー選択
		/// </summary>
		public int HeaderSelection
		{
			get
			{
				this.SelectUserBaseNode("bookshelf");
				return this.GetIntFromXml("headerselect");
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.SetIntToXml("headerselect", value);
			}
		}

			
		/// <summary>
		/// リスト並び順
		/// </summary>
		public string SortType
		{
			// Absent sorttype gives "d"; a present but empty element gives an empty string.
			get
			{
				this.SelectUserBaseNode("bookshelf");
				XmlNode node = baseNode.SelectSingleNode("sorttype");

				if( node != null )
					return node.InnerText;
				else
					return "d";
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.AppendTextToXml("sorttype", value);
			}
		}

		/// <summary>
		/// Text under user/bookshelf, separate from the integer viewstyle under viewer.
		/// </summary>
		public string ViewStyle
		{
			get
			{
				this.SelectUserBaseNode("bookshelf");
				return this.GetTextFromXml("viewstyle");
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
				this.SetTextToXml("viewstyle", value);
			}
		}
		
		/// <summary>
		/// 初回起動かどうか
		/// </summary>
		public bool IsFirstActivate
		{
			// A missing isfirst counts as a first start; when present only the exact text "true"
			// is true.
			get
			{
				this.SelectUserBaseNode("bookshelf");
				XmlNode node = baseNode.SelectSingleNode("isfirst");

				if( node != null )
					return node.InnerText == "true";
				else
					return true;
			}
			set
			{
				this.SelectUserBaseNode("bookshelf");
                this.AppendTextToXml("isfirst", (value ? "true" : "false"));
			}
		}
		
		/// <summary>
		/// 最後まで読んだ本の数を返す
		/// </summary>
		public int ReadFinishCounter
		{
			// Any exception, such as a missing finishcount element or non-numeric text, yields 0.
			get
			{
                try
				{
					this.SelectUserBaseNode("finishcount");
					return Convert.ToInt32( baseNode.InnerText );
				}
				catch( Exception )
				{
					return 0;
				}
			}
		}
		#endregion

		#region << NETWORK SETTING >>

		/// <summary>
		/// Also leaves baseNode on the network section, or null when it is absent.
		/// </summary>
		public bool hasNetworkNode()
		{
			this.SelectBaseNode("network");
			return (baseNode != null);
		}

		/// <summary>
		/// Builds network with proxy and firewall children, each holding enable set to "false" plus
		/// empty username and password. It appends without checking, so callers run it only when
		/// hasNetworkNode returns false. Child order does not matter because every lookup goes by
		/// name.
		/// </summary>
		public void CreateNetworkNode()
		{
			CreateBaseNode("network");

			XmlNode proxyNode = envDoc.CreateNode(XmlNodeType.Element, "proxy", null);
			XmlNode enableNode = envDoc.CreateNode(XmlNodeType.Element, "enable", null);
			XmlNode userNode = envDoc.CreateNode(XmlNodeType.Element, "username", null);
			XmlNode passNode = envDoc.CreateNode(XmlNodeType.Element, "password", null);
			enableNode.InnerText = "false";
			proxyNode.AppendChild(enableNode);
			proxyNode.AppendChild(userNode);
			proxyNode.AppendChild(passNode);
			baseNode.AppendChild(proxyNode);

			XmlNode fireNode = envDoc.CreateNode(XmlNodeType.Element, "firewall", null);
			XmlNode enableNode2 = envDoc.CreateNode(XmlNodeType.Element, "enable", null);
			XmlNode userNode2 = envDoc.CreateNode(XmlNodeType.Element, "username", null);
			XmlNode passNode2 = envDoc.CreateNode(XmlNodeType.Element, "password", null);
			enableNode2.InnerText = "false";
			fireNode.AppendChild(userNode2);
			fireNode.AppendChild(enableNode2);
			fireNode.AppendChild(passNode2);
			baseNode.AppendChild(fireNode);
		}

		/// <summary>
		/// Expects the structure made by CreateNetworkNode. The password is encrypted on every
		/// call, even when empty, unlike the Password property.
		/// </summary>
		public void SetProxyInfo(bool enable, string user, string pass)
		{
			SelectBaseNode("network");
			XmlNode proxyNode = baseNode.SelectSingleNode("proxy");
			XmlNode enableNode = proxyNode.SelectSingleNode("enable");
			XmlNode userNode = proxyNode.SelectSingleNode("username");
			XmlNode passNode = proxyNode.SelectSingleNode("password");
			enableNode.InnerText = enable ? "true" : "false";
			userNode.InnerText = user;
			passNode.InnerText = enc.EncryptString( pass, ENC_KEY );
		}

		public void SetFirewallInfo(bool enable, string user, string pass)
		{
			SelectBaseNode("network");
			XmlNode fireNode = baseNode.SelectSingleNode("firewall");
			XmlNode enableNode = fireNode.SelectSingleNode("enable");
			XmlNode userNode = fireNode.SelectSingleNode("username");
			XmlNode passNode = fireNode.SelectSingleNode("password");
			enableNode.InnerText = enable ? "true" : "false";
			userNode.InnerText = user;
			passNode.InnerText = enc.EncryptString( pass, ENC_KEY );
		}

		public bool IsProxyEnabled()
		{
			SelectBaseNode("network");
			XmlNode proxyNode = baseNode.SelectSingleNode("proxy");
			XmlNode enableNode = proxyNode.SelectSingleNode("enable");

			return enableNode.InnerText == "true" ? true : false;
		}

		public string GetProxyUserName()
		{
			SelectBaseNode("network");
			XmlNode proxyNode = baseNode.SelectSingleNode("proxy");
			XmlNode userNode = proxyNode.SelectSingleNode("username");
			return userNode.InnerText;
		}

		/// <summary>
		/// Decrypts what SetProxyInfo encrypted with the same key; GetFirewallPassword mirrors it
		/// for the firewall node.
		/// </summary>
		public string GetProxyPassword()
		{
			SelectBaseNode("network");
			XmlNode proxyNode = baseNode.SelectSingleNode("proxy");
			XmlNode passNode = proxyNode.SelectSingleNode("password");
			return enc.DecryptString(passNode.InnerText, ENC_KEY);
		}

		public bool IsFirewallEnabled()
		{
			SelectBaseNode("network");
			XmlNode fireNode = baseNode.SelectSingleNode("firewall");
			XmlNode enableNode = fireNode.SelectSingleNode("enable");

			return enableNode.InnerText == "true" ? true : false;
		}

		public string GetFirewallUserName()
		{
			SelectBaseNode("network");
			XmlNode fireNode = baseNode.SelectSingleNode("firewall");
			XmlNode userNode = fireNode.SelectSingleNode("username");
			return userNode.InnerText;
		}

		public string GetFirewallPassword()
		{
			SelectBaseNode("network");
			XmlNode fireNode = baseNode.SelectSingleNode("firewall");
			XmlNode passNode = fireNode.SelectSingleNode("password");
			return enc.DecryptString(passNode.InnerText, ENC_KEY);
		}

		#region <<ネットワーク上に送信に関する設定>>
		
		/// <summary>
		/// 学認システムを使用して認証するかどうかの設定
		/// </summary>
		/// <param name="val">true:使用する false:使用しない</param>
		public void SetNetworkAuth(bool val)
		{
			// Creates general/auth when missing, so the value is stored even on profiles without
			// it.
			SelectBaseNode("general");
			XmlNode node = baseNode.SelectSingleNode("auth");
			if (node == null)
			{
				node = envDoc.CreateNode(XmlNodeType.Element, "auth", null);
				baseNode.AppendChild(node);
			}
			node.InnerText = val ? "true" : "false";
		}

		/// <summary>
		/// 学認システムを使用して認証するかどうかの設定
		/// </summary>
		/// <returns>true:使用する false:使用しない</returns>
		public bool GetNetworkAuth()
		{
			// A missing auth element means false.
			SelectBaseNode("general");
			XmlNode node = baseNode.SelectSingleNode("auth");
			if ( node == null ) return false;
			return node.InnerText == "true";
		}

		/// <summary>
		/// [読了報告用]ネットワーク受信が可か
		/// </summary>
		/// <returns>true:可 false:不許可</returns>
		public bool CanNetwork()
		{
			// Gives the same result as GetNetworkAuth: true only when general/auth holds exactly
			// "true".
			SelectBaseNode("general");
			XmlNode authNode = baseNode.SelectSingleNode("auth");

			if ( authNode == null )
			{
				return false;
			}
			else
			{
				if ( authNode.InnerText != "true" )
				{
					return false;
				}
			}

			return true;
		}

		#endregion

		#region <<商品読み終え報告機能用フォルダカウンター>>
		/// <summary>
		/// 読了報告数を一つ増加 同時に値を返す
		/// </summary>
		/// <returns></returns>
		public int RequestReadFinishNumber()
		{
			// Example: finishcount "4" becomes "5" and 5 is returned. When the element is absent
			// it is created under user with "1". The document is saved immediately, and the save
			// result is not checked.
			int count = 0;

			SelectUserBaseNode("finishcount");

			if( baseNode != null )
			{
				count = Convert.ToInt32( baseNode.InnerText );
				count++;
				baseNode.InnerText = count.ToString();
			}
			else
			{
				XmlNode node = envDoc.CreateNode(XmlNodeType.Element, "finishcount", null);
				node.InnerText = "1";
				XmlNode usernode = envRoot.SelectSingleNode( @"user" );
				usernode.AppendChild( node );

				count = 1;
			}

			SaveEnvXml();
			return count;
		}

		/// <summary>
		/// Clamped at zero: "3" gives 2 and "0" stays 0. A missing element is created with "0".
		/// </summary>
		public int DecrementReadFinishNumber()
		{
			int count = 0;

			SelectUserBaseNode("finishcount");

			if( baseNode != null )
			{
				count = Convert.ToInt32( baseNode.InnerText );
				count--;

				if( count < 0) count = 0;

				baseNode.InnerText = count.ToString();
			}
			else
			{
				XmlNode node = envDoc.CreateNode(XmlNodeType.Element, "finishcount", null);
				node.InnerText = "0";
				XmlNode usernode = envRoot.SelectSingleNode( @"user" );
				usernode.AppendChild( node );

				count = 0;
			}

			SaveEnvXml();
			return count;
		}
		#endregion

		#endregion

		#region BookInfo
		
		/// <summary>
		/// Fills list with the id attribute of each library/bookinfos/info element in document
		/// order. Each position matches the index used by the enable and move methods.
		/// </summary>
		public void GetBookInfoHeader( ref ArrayList list )
		{
			// 初期化
			list.Clear();

			SelectBaseNode("library");
			XmlNode node = baseNode.SelectSingleNode("bookinfos");
			XmlNodeList nlist =  node.SelectNodes( "info" );

			foreach( XmlNode n in nlist )
			{
				list.Add( n.Attributes[ "id" ].Value );
			}
		}

		/// <summary>
		/// index counts info elements in document order; only the exact text "true" counts as
		/// enabled.
		/// </summary>
		public bool GetBookInfoHeaderEnable( int index )
		{
			SelectBaseNode("library");
			XmlNode node = baseNode.SelectSingleNode("bookinfos");
			XmlNodeList nlist = node.SelectNodes( "info" );

			return nlist[ index ].InnerText == "true" ? true : false;
		}

		public void SetBookInfoHeaderEnable( int index, bool enable )
		{
			SelectBaseNode("library");
			XmlNode node = baseNode.SelectSingleNode("bookinfos");
			XmlNodeList nlist = node.SelectNodes( "info" );

			if( enable )
				nlist[ index ].InnerText = "true";
			else
				nlist[ index ].InnerText = "false";
		}

		/// <summary>
		/// Moves the info at srcIndex in front of the one at refIndex. Example: order A,B,C with
		/// BookInfoNodeMove(2,0) becomes C,A,B. Indexes shift after each move, and each call
		/// re-queries the list.
		/// </summary>
		public void BookInfoNodeMove( int srcIndex, int refIndex )
		{
			SelectBaseNode("library");
			XmlNode node = baseNode.SelectSingleNode("bookinfos");
			XmlNodeList nlist = node.SelectNodes( "info" );

			XmlNode srcNode = nlist[ srcIndex ];
			XmlNode refNode = nlist[ refIndex ];

			node.InsertBefore( srcNode, refNode );
		}
		#endregion

		#region アクセス情報

		/// <summary>
		/// Clears books, then adds the text of each user/lastbooks/book element in document order.
		/// </summary>
		public void GetLastOpenBooks( ref ArrayList books )
		{
			books.Clear();

			SelectUserBaseNode("lastbooks");
			XmlNodeList list =  baseNode.SelectNodes("book");

			foreach( XmlNode node in list )
			{
				books.Add( node.InnerText );
			}
		}

		public void SetLastOpenBooks( ArrayList books)
		{
			SelectUserBaseNode("lastbooks");
			// RemoveAll drops every existing child (and any attribute) of lastbooks before the
			// list is rewritten in the given order.
			baseNode.RemoveAll();
			// The foreach casts each item to string, so the list must hold only strings.
			foreach( string filepath in books )
			{
				XmlNode node = envDoc.CreateNode( XmlNodeType.Element, "book", null);
				node.InnerText = filepath;
				baseNode.AppendChild( node );
			}
		}

		#endregion

		#region BookInfoWidth
		/// <summary>
		/// index counts headerwidth elements under user/bookshelf in document order, as
		/// GetLvHeaderWidth does.
		/// </summary>
		public void SetLvHeaderWidth( int index, int Value )
		{
			SelectUserBaseNode("bookshelf");
			XmlNodeList list =  baseNode.SelectNodes("headerwidth");

			list[ index ].InnerText = Value.ToString();
		}
	
		public int GetLvHeaderWidth( int index )
		{
			SelectUserBaseNode("bookshelf");
			XmlNodeList list =  baseNode.SelectNodes("headerwidth");

			return Convert.ToInt32( list[ index ].InnerText );
		}
		#endregion

		#region LvHeaderVisible
		/// <summary>
		/// When no headervisible entries exist, five "true" entries are added and the call repeats
		/// once on them, so index must then be 0–4.
		/// </summary>
		public void SetLvHeaderVisible( int index, bool visible )
		{
			this.SelectUserBaseNode("bookshelf");
			XmlNodeList list =  baseNode.SelectNodes("headervisible");

			if ( list != null && list.Count != 0)
			{
				list[ index ].InnerText = visible ? "true" : "false";
			}
			else
			{
				AppendNode("headervisible", "true");
				AppendNode("headervisible", "true");
				AppendNode("headervisible", "true");
				AppendNode("headervisible", "true");
				AppendNode("headervisible", "true");

				this.SetLvHeaderVisible(index, visible);
			}
		}

		/// <summary>
		/// With no headervisible entries, every column counts as visible.
		/// </summary>
		public bool GetLvHeaderVisible( int index )
		{
			this.SelectUserBaseNode("bookshelf");
			XmlNodeList list =  baseNode.SelectNodes("headervisible");

			if ( list != null && list.Count != 0)
			{
				return list[ index ].InnerText == "true" ? true : false;
			}
			else
			{
				return true;
			}
		}
		#endregion

        /// <summary>
        /// サウンドファイルの設定をインストール先に合わせる
        /// </summary>
        public void FitSoundFile()
        {
            try
            {
                string rPath = AppRegistry.GetReaderInstallPath(false);
                if (rPath == null)
                {
                    SoundFile = UNINIT;
                    return;
                }
                string rDir = Path.GetDirectoryName(rPath);
                if (rDir == null)
                {
                    SoundFile = UNINIT;
                    return;
                }
                string current = SoundFile;
                string trial = rDir + @"\system\ui\sound\" + Path.GetFileName(current);
                // Case-insensitive match on the full path means the setting already points into
                // the install folder.
                if( current.ToLower() == trial.ToLower() )
                {
                    return;
                }

                // A stored file that still exists elsewhere is kept as it is.
                if (File.Exists(current))
                {
                    return;
                }

                if( File.Exists( trial ) )
                {
                    SoundFile = trial;
                }
                else
                {
                    SoundFile = UNINIT;
                }
            }
            catch( Exception )
            {
                // Any exception, including from the registry lookup, resets the setting to UNINIT,
                // which the getter maps to the default sound.
                SoundFile = UNINIT;
            }
        }
    }
}
