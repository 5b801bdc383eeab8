/*
 * Keeps one book's viewer settings as an XmlDocument and exposes each setting as a typed property
 * over a child element of the root. LoadEnvXml must run first, because it sets the file name and
 * document that every other member reads. If the file is missing or cannot be parsed, the embedded
 * default document is used instead. LinkBack and DealerID come from a .inf file with the same base
 * name, and SaveEnvXml writes the whole document back. Getters turn missing or unparsable text
 * into fixed fallbacks such as 0, -1 or "" rather than throwing.
 */
using System;
using System.Collections;
using System.Xml;
using Reader3.DM;
using System.IO;
using System.Reflection;

namespace Reader3
{
	/// <summary>
	/// Viewer で扱う設定Xmlを取り扱うサービスクラスです。
	/// サーバーデータではなく各ブックのローカル設定情報を扱います。
	/// settings.xml   もしくは  histry.xmlに使います。
	/// 
	/// 基本的にXmlファイルのタグにアクセスする場合はこのクラスのメソッドをご利用ください。
	/// 
	/// ここにはない読み書きのメソッドがほしい場合で、現在他のクラスに同様のメソッドがある
	/// のであれば、書き直したりせずやたらに増やさないようにしてください
	/// 
	/// 読み書きメソッドを新しく作る際は編集作業のファイルの先頭から続いているRegionの中に作ってください
	/// 
	/// 特例以外はXml従属を外部に漏らさないようにしてください。
	/// </summary>
	public class ViewerEnvService
	{
		/// <summary>
		/// Value BaloonDisplayMode returns when its element is missing or not a number.
		/// </summary>
		private const int DEFAULT_BALOON_SHOW_MODE = 2;

		/// <summary>
		/// envDoc and envRoot are always replaced together, so envRoot is reassigned after every
		/// load.
		/// </summary>
		private XmlDocument envDoc;
		private XmlElement envRoot;
		/// <summary>
		/// Cache filled by MarkerCount and read by GetMarkerPageIndex and GetMarkerColor.
		/// </summary>
		private XmlNodeList markers;
		private EnvService envServer;
		private string envFilename;
		private Assembly thisAssembly;

		/// <summary>
		/// Scratch results of the last .inf read; null means the key was absent or empty.
		/// </summary>
		private string linkBackURL = null;
		private string dealerID = null;

		public ViewerEnvService()
		{
			thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			envServer = EnvService.GetInstance();
		}

		public bool LoadEnvXml ( string filename )
		{
			envFilename = filename;

			string infFile;
			// For example, with settings C:\b\a.xml, the .inf consulted is C:\b\a.inf.
			if ( File.Exists ( filename ) )
			{
				#region 通常の場合は対象のXMLファイルを読み込む

				// The .inf sync is inside this try, so an exception while reading the .inf also
				// discards the loaded file and falls back to the defaults.
				try
				{
					envDoc = new XmlDocument();
					envDoc.Load( filename );
					envRoot = envDoc.DocumentElement;

					// settings.xml が既存の場合でも、inf から最新の LinkBack / DealerID を反映させる
					// （後から span_title が追加された後に再起動しても反映されるように）
					SyncLinkbackFromInfFile(Path.ChangeExtension(filename, ".inf"));
					return true;
				}
				catch ( Exception )
				{
					// 読み込めない場合は標準のリソースファイルを読み込む
				}

				#endregion
			} 

			#region 対象のXMLファイルが無いか読み込めない場合は標準のリソースファイルを読み込む

			envDoc = new XmlDocument();
			// This load is outside any try, so a failure here propagates to the caller; otherwise
			// both paths end in true.
			envDoc.Load( thisAssembly.GetManifestResourceStream("Reader3.res.ViewerDefaultEnv.xml") );
			envRoot = envDoc.DocumentElement;
			
			int size = envServer.PickerSize;
			SetXmlText("pickersize", size.ToString());

			// settings.xml が存在しない場合は（多分）ダウンロードしてすぐの本だと想定して、
			// jallelix を作った元の EBB スクリプトが配置している .inf から LinkBack / DealerID
			// を取得して settings.xml を作成する

			infFile = Path.ChangeExtension( filename, ".inf" );
			// With no .inf, the linkback and dealerid values of the default resource are left as
			// they are; with one, absent keys are written as empty text.
			if( File.Exists( infFile ) )
			{	
				SetLinkBackAndDealerIDFromINF( infFile );
				if ( linkBackURL != null )
					SetXmlText("linkback", linkBackURL );
				else
					SetXmlText("linkback", "" );

				if ( dealerID != null )
					SetXmlText("dealerid", dealerID );
				else
					SetXmlText("dealerid", "" );
			}

			#endregion
			return true;
		}

		/// <summary>
		/// .inf から取得できた LinkBack / DealerID を反映させる。
		/// （既存の settings.xml を開いた場合にも反映させる・経緯は EBBRUN.scr 参照）
		/// maintitle は現在 inf を呼び出しているので、そちらには対応不要
		/// </summary>
		private void SyncLinkbackFromInfFile(string infPath)
		{
			SetLinkBackAndDealerIDFromINF(infPath);
			// Only non-null values overwrite, so an existing settings file keeps its current
			// linkback or dealerid when the .inf lacks that key or leaves it blank.
			if (linkBackURL != null)
				SetXmlText("linkback", linkBackURL);
			if (dealerID != null)
				SetXmlText("dealerid", dealerID);
		}

		private void SetLinkBackAndDealerIDFromINF(string infFile)
		{
			// Both fields are reset first so a value from an earlier call cannot survive a missing
			// .inf.
			this.linkBackURL = null;
			this.dealerID = null;

			if ( !File.Exists(infFile) )
				return;

			Reader3.DM.Attribute attr = new Reader3.DM.Attribute();
			attr.LoadFromIni(infFile, "UTF-16");

			this.linkBackURL = attr.GetValue("LinkBack");
			this.dealerID = attr.GetValue("DealerID");
			
			// Empty strings become null so callers need only one check.
			if ( this.linkBackURL != null && this.linkBackURL.Length == 0 )
				this.linkBackURL = null;

			if ( this.dealerID != null && this.dealerID.Length == 0 )
				this.dealerID = null;
		}


		public bool SaveEnvXml()
		{
			// Returns false without saving when the folder is gone or any step throws.
			string directory = Path.GetDirectoryName( envFilename );
			if( Directory.Exists( directory ) )
			{	//1.06 未ダウンロードのデモmqeでインストールすると
				try
				{	//ここでDirectoryNotFoundがthrow
					UserPreference pref = UserPreference.GetInstance();
					pref.RejectReadOnly( envFilename );

					envDoc.Save ( envFilename );
					return true;
				}
				catch
				{
					return false;
				}
			}
				return false;
		}

		//2010.09.21 基本的にEbiRun関連で使われているメソッド

		#region Xml All Get/Set

		public string GetXmlAll()
		{
			// The root's own element name and attributes are not kept; the content is always
			// rewrapped in a viewer element.
			return "<viewer>" + envRoot.InnerXml + "</viewer>";
		}
		public void SetXmlAll( string xml )
		{
			// Replaces the whole document; the markers cache still points at nodes of the old one
			// until MarkerCount is read again.
			envDoc.LoadXml ( xml );
			envRoot = envDoc.DocumentElement;
		}
		#endregion

		#region Xml Access method
		private string GetXmlText( string tag )
		{
			// The tag is evaluated as an XPath relative to the root; a missing node reads as "".
			XmlNode node = envRoot.SelectSingleNode( tag );

			if ( node == null ) 
				return "";

			return node.InnerText;
		}

		private void SetXmlText( string tag , string text )
		{
			XmlNode node = envRoot.SelectSingleNode( tag );
			if ( node != null )
			{
				node.InnerText = text;
			}
			else
			{
				// A missing element is created and appended as the last child of the root.
				XmlNode addnode=envDoc.CreateNode( XmlNodeType.Element , tag , null );
				addnode.InnerText = text;
				envRoot.AppendChild(addnode);
			}
		}

		private int GetIntFromXml(string tag)
		{
			try
			{
				// Missing, empty and unparsable values all give 0, e.g. the text "abc" throws
				// FormatException and returns 0.
				if ( tag.Length == 0 ) return 0;

				// ここに来るとテキストが未設定で"" 0は規定値なのでreturn
				if ( GetXmlText(tag) == "" ) return 0;

				return Convert.ToInt32( GetXmlText(tag) );

			}
			catch ( Exception )
			{
				return 0;
			}
		}

		private int GetIntFromXml(string tag, int defaultValue)
		{
			try
			{
				// Same as above but with the caller's fallback, e.g. a missing baloondisplaymode
				// gives DEFAULT_BALOON_SHOW_MODE.
				if ( GetXmlText(tag) == "" ) return defaultValue;
				return Convert.ToInt32( GetXmlText(tag) );
			}
			catch ( Exception )
			{
				return defaultValue;
			}
		}

		private double GetdoubleFromXml(string tag)
		{
			try
			{
				// Empty or unparsable text gives 0.0; parsing uses the current culture, which is
				// also the culture ZoomFactor's setter writes with.
				return Convert.ToDouble( GetXmlText(tag) );
			}
			catch ( Exception )
			{
				return 0.0;
			}
		}

		private void SetBookmarkXml( string tag , string text )
		{
			// Requires a bookmarks/bookmark element in the document; only the first bookmark is
			// used.
			XmlNode bookmarks = envRoot.SelectSingleNode( "bookmarks" ) ;
			XmlNode bookmark = bookmarks.SelectSingleNode( "bookmark" ) ;
			XmlNode node = bookmark.SelectSingleNode( tag );
			// Unlike SetXmlText, a tag absent from the bookmark is not created, so the write is
			// silently dropped.
			if ( node != null )
			{
				node.InnerText = text;
			}
		}

		private string GetBookmarkXml( string tag )
		{
			XmlNode bookmarks = envRoot.SelectSingleNode( "bookmarks" ) ;
			XmlNode bookmark = bookmarks.SelectSingleNode( "bookmark" ) ;
			XmlNode node = bookmark.SelectSingleNode( tag );
			if ( node == null ) 
				return "";

			return node.InnerText;
		}

		#endregion

		#region Prop
		public string EnvFilename
		{
			get { return envFilename; }
		}

		#endregion

		#region Bookmarks Properity

		public int BookmarkIndex
		{
			get 
			{
				try 
				{
					// An empty index element throws FormatException here, so it reads as -1.
					return Convert.ToInt32 ( GetBookmarkXml("index") );
				}
				catch ( Exception )
				{
					return -1;
				}
			}
			set { SetBookmarkXml ( "index" , value.ToString() ); }
		}

		public string ImageName
		{
			get { return GetBookmarkXml ( "image" ); }
			set { SetBookmarkXml ( "image" , value ); }
		}

		public int ImageType
		{
			get 
			{ 
				try 
				{
					return Convert.ToInt32 ( GetBookmarkXml("type") );
				}
				catch ( Exception )
				{
					return -1;
				}
			}
			set { SetBookmarkXml ( "type" , value.ToString() ); }	
		}

		public bool ReadFinish
		{
			get 
			{
				// Only the exact text "true" counts; "True" reads as false.
				if ( GetXmlText ( "readfinish" ) == "true" ) return true;
				return false;
			}
			set { SetXmlText ( "readfinish" , value?"true":"false" ); }
		}

		public string FinishDate
		{
			get {return GetXmlText ( "finishdate" );}
			set {SetXmlText ( "finishdate" , value );}
		}

		public int FinishNumber
		{
			get { return GetIntFromXml ( "finishnumber" ); }
			set { SetXmlText ( "finishnumber" , value.ToString() ); }
		}

		#endregion

		#region View setting Properity

		public int PickerSize
		{
			get { return GetIntFromXml  ( "pickersize" ); }
			set { SetXmlText ( "pickersize", value.ToString() ); }
		}

		public int ViewStyle
		{
			get { return GetIntFromXml ( "viewstyle" ); }
			set { SetXmlText ( "viewstyle" , value.ToString() ); }
		}

		public int Page
		{
			get { return GetIntFromXml ( "page" ); }
			set { SetXmlText ( "page" , value.ToString() ); }
		}

		public double ZoomFactor
		{
			get { return GetdoubleFromXml ( "zoom"); }
			set { SetXmlText ( "zoom" , value.ToString() ); }
		}

		public int Left
		{
			get { return GetIntFromXml ( "left" ); }
			set { SetXmlText ( "left" , value.ToString() ); }		
		}

		public int Top
		{
			get { return GetIntFromXml ( "top" ); }
			set { SetXmlText ( "top" , value.ToString() ); }		
		}

		public int Width
		{
			get { return GetIntFromXml ( "width" ); }
			set { SetXmlText ( "width" , value.ToString() ); }		
		}

		public int Height
		{
			get { return GetIntFromXml ( "height" ); }
			set { SetXmlText ( "height" , value.ToString() ); }
		}

		public int WindowState
		{
			get
			{
				return GetIntFromXml ( "winstate" );
			}	
			set
			{
				SetXmlText ( "winstate" , value.ToString() );
			}
		}

		public int MaxFromWinState
		{
			get
			{
				return GetIntFromXml ( "maxfromwinstate" );
			}	
			set
			{
				SetXmlText ( "maxfromwinstate" , value.ToString() );
			}
		}

		public string LastAccess
		{
			get { return GetXmlText ( "lastaccess" ); }
			set { SetXmlText ( "lastaccess" , value ); }
		}

		public int MarkerCount
		{
			get 
			{
				XmlNode markerRoot = envRoot.SelectSingleNode( "markers" );
				// Re-queries the markers element and refreshes the cache, so MarkerCount must be
				// read before GetMarkerPageIndex or GetMarkerColor.
				markers = markerRoot.SelectNodes ( "marker" );
				return markers.Count;
			}
		}

		public string BuyDate
		{
			get { return GetXmlText ( "buydate" ); }
			set { SetXmlText ( "buydate" , value ); }
		}

		public string LangID
		{
			get { return GetXmlText ( "langid" ); }
			set { SetXmlText ( "langid" , value ); }
		}

		public string Adv1BookID
		{
			get { return GetXmlText ( "adv1bookid" ); }
			set { SetXmlText ( "adv1bookid" , value ); }
		}

		public string Adv2BookID
		{
			get { return GetXmlText ( "adv2bookid" ); }
			set { SetXmlText ( "adv2bookid" , value ); }
		}

		public bool LanguageVisible
		{
			get 
			{
				if ( GetXmlText ( "langvisible" ) == "true" ) return true;
				return false;
			}
			set { SetXmlText ( "langvisible" , value?"true":"false" ); }
		}

		public bool LanguageFlyMode
		{
			get 
			{
				if ( GetXmlText ( "langflymode" ) == "true" ) return true;
				return false;
			}
			set { SetXmlText ( "langflymode" , value?"true":"false" ); }
		}

		public int BaloonDisplayMode
		{
			get { return GetIntFromXml ( "baloondisplaymode" , DEFAULT_BALOON_SHOW_MODE ); }
			set { SetXmlText ( "baloondisplaymode", value.ToString() ); }
		}

		public string LinkbackURL
		{
			get { return GetXmlText ( "linkback" ); }
			set { SetXmlText ( "linkback" , value ); }
		}

		public string DealerID
		{
			get { return GetXmlText ( "dealerid" ); }
			set { SetXmlText ( "dealerid" , value ); }
		}

		public bool CenterMarginEnabled
		{
			get 
			{
				if ( GetXmlText ( "centermargin" ) == "true" ) return true;
				return false;
			}
			set { SetXmlText ( "centermargin" , value?"true":"false" ); }
		}

		public int CenterMarginValue
		{
			get { return GetIntFromXml ( "centermarginvalue" , 0 ); }
			set { SetXmlText ( "centermarginvalue", value.ToString() ); }
		}

		public int GetAppendFiles( ref ArrayList files )
		{
			// The caller's list is emptied first, then filled with the text of each file element
			// in document order; the return value is the resulting count.
			files.Clear(); 
			XmlNode af = envRoot.SelectSingleNode( "appendfiles" ) ;

			if ( af != null )
			{
				XmlNodeList nodes = af.SelectNodes ( "file" ) ;

				foreach ( XmlNode node in nodes )
					files.Add ( node.InnerText ) ;
			}

			return files.Count;
		}

		public void SetAppendFiles( ArrayList files )
		{
			XmlNode af = envRoot.SelectSingleNode( "appendfiles" ) ;

			// The old element is removed and a new one appended at the end of the root; an empty
			// list leaves an empty appendfiles element.
			if ( af != null )
				envRoot.RemoveChild ( af ) ;

			XmlNode appendfiles = envDoc.CreateNode ( XmlNodeType.Element, "appendfiles", null);

			foreach ( string filename in files )
			{
				XmlNode file = envDoc.CreateNode ( XmlNodeType.Element , "file" , null );
				file.InnerText = filename;
				appendfiles.AppendChild ( file ) ;
			}

			envRoot.AppendChild ( appendfiles ) ;
		}

		#endregion

		#region Marker Properity
		public int GetMarkerPageIndex ( int index )
		{
			// Indexes the cache from the last MarkerCount read, not the live document.
			if ( index < markers.Count )
			{
				XmlNode marker = markers[ index ];
				return Convert.ToInt32 ( marker.SelectSingleNode ( "index" ).InnerText ) ;
			}

			return -1;
		}

		public int GetMarkerColor ( int index )
		{
			if ( index < markers.Count )
			{
				XmlNode marker = markers[index];
				return Convert.ToInt32 ( marker.SelectSingleNode ( "color" ).InnerText );
			}

			return -1;
		}

		public void SaveMarkerList( MarkerPanelList markerList )
		{
			XmlNode markerRoot = envRoot.SelectSingleNode( "markers" );

			// RemoveAll drops the markers element's children and attributes, so the list fully
			// replaces what was stored; each item becomes a marker with index and color children,
			// in list order.
			markerRoot.RemoveAll();

			int count = markerList.Count;

			// マーカリストポインタを取得
			for ( int i = 0; i < count; i++ ) 
			{
				// マーカ情報を取得
				MarkerPanelList.MarkerItem markerItem = markerList[i];

				// ポインタ作成
				XmlNode marker = envDoc.CreateNode ( XmlNodeType.Element, "marker", null );

				XmlNode index = envDoc.CreateNode ( XmlNodeType.Element , "index" , null );
				index.InnerText = markerItem.MarkPage.ToString();
				marker.AppendChild ( index );

				XmlNode color = envDoc.CreateNode ( XmlNodeType.Element , "color" , null );
				color.InnerText = markerItem.ColorID.ToString();
				marker.AppendChild ( color );

				// Xmlを書き込む
				markerRoot.AppendChild ( marker );

			}
		}
		#endregion
	}
}
