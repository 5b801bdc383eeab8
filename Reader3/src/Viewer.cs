/*
 * Declares part of the book viewer form: its display and layout constants, its page, zoom, window
 * and toolbar state, static helpers that create or find viewers, and its setup and teardown.
 * Construction goes through ViewerCore, which builds the controls and attaches an Application.Idle
 * handler. It then loads the book's info block and adds the viewer to staticViewerList only if
 * that load succeeds. Dispose reverses this: it releases the skin and the picker's owner, and when
 * disposing it calls DisposeWorks. DisposeWorks detaches the Idle handler, ends the book server
 * requesters, disposes the child forms and drops the service references.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Threading;

namespace Reader3
{
	public partial class Viewer:R3BaseForm
	{
		// 表示サイズタイプ
		private const int FIT_ALL =         0;  //  全体
		private const int FIT_VERTICAL =    1;  //  縦
		private const int FIT_HORIZONTAL =  2;  //  横
		private const int FIT_HORIZONTAL_HALF =  3;  //  横 半分

		private const string HELP_FILE = "index.html";		//ヘルプファイル（書架と同じ）
		private const int IE_SHOP_INDEX     = 3000;			// ブラウザの割込コード（ヘルプ呼び出し用）

		private const string DEFAULT_SOUND_FILE = "tan02.wav";	// ファイル名のデフォルト値
		private const int DIVIDE_MOVE_PIXEL = 4;				// 画面分割の表示移動ピクセル数
		private const int DIV_NORMAL = 0;	
		private const int DIV_2N     = 1;
		private const int DIV_3N     = 2;

		private const double OPACITY_INIT = 0.7;				// 初期不透明度
		private const double OPACITY_DELTA = 0.1;				// 不透明度変化量

		/// <summary>
		/// Delay in milliseconds, as the trailing note says.
		/// </summary>
		private const int STAY_TIME = 200; //msec

		private const int ICONOFFSET = 14;

		private bool						IsHiSpeed;							// 参照を一つにして高速モード指定
		
		private BookViewStyles				fViewMode				= BookViewStyles.Single;
		/// <summary>
		/// Holds the mode that was active before the most recent assignment to ViewMode.
		/// </summary>
		private BookViewStyles				fViewModeLast			= BookViewStyles.Single;
		private int							fDivideStep				= 0;
		private int 						fTargetPixelCount;
		private int							fTargetDirection		= 0;
		private DivideForm					divideForm				= null;
		private bool						divideAbort				= false;
		private bool						scrolling				= false;
		private int							divideAlpha				= 0;

		private BookService					bookServer				= null;
		private CursorService				cursorServer			= null;
		private ViewerEnvService			envServer				= null;
		private MessageService				mesServer				= null;
		private EnvService					readerEnvServer			= null;
		private LogService					logServer				= null;

		private	int							fCurrentPage			= 0;				// 現在表示中ページ
		private int							fCurrentIndex			= 0;				// ビューワ上の表示画像最初ページのインデックス
		private Size						imageSize				= new Size();		// アクティブページ画像サイズ
		private Size						imageSizeNext			= new Size();		// 次のページ画像サイズ
		private int							pageMaxCount			= 0;				// ブック中の総ページ数
		private double						zoomFactor				= 1.0;				// 現在の表示倍率
		/// <summary>
		/// Starts at -1, which is not a valid page index, so callers of RequestPageIndex can tell
		/// that no display request has been received yet.
		/// </summary>
		private int							fRequestIndex			= -1;				// Ready.Rで受け取る表示要求番号

		//移動用トレース
		private bool						imageMovedFlag			= false;			//トレースフラグ
		private bool						mouseDownFlag			= false;			//トレースフラグ
		private Point						mouseOffset				= new Point(0, 0);	//移動開始時のマウス座標
		private Point						lastMousePosition		= new Point(0, 0);	//最後の座標

		//ブラウザ追い
		private int							okuzukePageIndex;
		//ズーム補間
		private double						userZoomDelta			= 0.25;

		//章節ツリー用
		private int							bookOpenType			= 0;
		private XmlNodeList					chapterNodes			= null;
		private int							tocIndex				= 0;
		private bool						pickerMode				= false;
		private ScreenType					fDragScreen;										//DOWNのスクリーンイメージを記憶

		//ウインドウサイズ記憶用
		private ArrayList					chapterItemList			= null;			//サーバーから取った章節情報の木構造		

		private bool						maximumStateFlag		= false;		// 書籍ウインドウの大きさを記憶するフラグ
		private bool						fShowState				= false;		// ビューワの表示状態
		private string						fBookFileName;

		private SoundService				soundPlayer;

		//ウインドウレイアウト
		private Rectangle[]					commandPanelLocations;
		private bool						cmdSaved				= false;		//メニューバーの設定を保持したか

		private	bool[]						toolBarVisible;
		private	ImagePanel[]				toolBarPanels;

		/// <summary>
		/// ウインドウRECT
		/// </summary>
		private bool							envExtracted			= false;															//ウインドウサイズ記憶用
		/// <summary>
		/// Window geometry defaults: a 640x480 window at (100, 50). ViewerCore overwrites
		/// screenRect and dskTopRect with the desktop sizes reported by API.apiGetDeskTopSize.
		/// </summary>
		private	Point							normalLocation			= new Point(100, 50);											//ウインドウサイズ記憶用
		private Size							normalSize				= new Size(640, 480);											//ウインドウサイズ記憶用
		private Rectangle						screenRect				= new Rectangle(0, 0, 640, 480);								//ウインドウサイズ記憶用
		private Rectangle						dskTopRect				= new Rectangle(0, 0, 640, 480);								//ウインドウサイズ記憶用

		//ページ移動履歴用
		private ArrayList						historyList				= null;															//ヒストリーリスト
		private int								historyPtr				= 0;															//カーソル

		//グリッドページリスト
		private R3GridForm						gridForm				= null;
		private bool							gridMode				= false;

		//ツールモード 統括用
		private bool							fToolMode				= false;
		private bool							fPostMode				= false;

		private string							currentBookID			= "";

		private R3DropForm						zoomDrop				= null;
		
		private	Rectangle						cvRect;
		private bool							keyActive				= false;

		private int								maxFromWinState			= 0;

		//ウインドウデータの保持
		private bool							reqShowBookInfo 		= false;
		private bool							reqEnvironment  		= false;
		private bool							reqFusen  				= false;
		private bool							reqFirstPost  			= false;
		private bool							lastBookmarkSkinFlag	= false;
		private bool							viewerOnlyMode			= false;
		private bool							vClosing				= false;
		
		private System.Windows.Forms.FormWindowState	fLastWindowState	= FormWindowState.Normal;

		private string							linkBackURL				= "";

		// 20080528/book shop link
		private ImageButton imageButtonBaloonDispMode;
		private ImageButton imageButtonShop;
		private ImageButton imageButtonShopSub;

		private string dealerID = "";
		private bool reqDisplayRotate = false;
		private bool reqDisplayRotateNoFrame = false;

		private R3PictureBox		ToolViewBox;
		
		private System.Windows.Forms.Timer scrollTimer;
		private bool reqPickFromKey = false;

		#region Members

		//センターウインドウ
		private System.Windows.Forms.Panel				pnlCenterX;
		private R3Panel									pnlCenter;
		private bool									CenterPanelUse = true;
		private int										CenterMarginBase = 4;
		private int										CenterMargin;

		//矢印カーソル管理
		private Role									roleObj;

		private System.Windows.Forms.TextBox textBox1;
		private ImageButton MinButton;
		private ImageButton WinSizeButton;
		private ImageButton CloseButton;
		private ImageButton LeftPageButton;
		private ImageButton RightPageButton;
		private ImageButton PageStyleButton;
		private BookShelf owner;
		private ImageButton BookShelfButton;
		private ImageCaptionBox PageNumCaptionBox;
		private System.Windows.Forms.Timer watchTimer;
		private System.Windows.Forms.Timer waitTimer;
		private System.Windows.Forms.ContextMenu contextMenuBook;
		private System.Windows.Forms.MenuItem menuItemSeparator;
		private System.Windows.Forms.MenuItem menuItemBookInfo;
		private ImageButton infoButton;
		private ImageButton pickerButton;
		private ImageButton zoomUpButton;
		private ImageButton zoomDownButton;
		private ImageButton maxSizeButton;
		private ImageButton autoButton;
		private System.Windows.Forms.ToolTip viewerToolTip;
		private ImageButton fusenButton;
		private ImageButton sioriButton;
		private ImageButton prevButton;
		private ImageButton nextButton;
		private ImageButton envButton;
		private ImageButton helpButton;
		private System.Windows.Forms.Timer autoViewTimer;
		private ImagePanel moveGroupPanel;
		private ImagePanel chapterGroupPanel;
		private ImagePanel historyGroupPanel;
		private ImagePanel viewGroupPanel;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu contextMenuToolBar;
		private System.Windows.Forms.MenuItem menuChapterGroup;
		private System.Windows.Forms.MenuItem menuHistoryGroup;
		private System.Windows.Forms.MenuItem menuViewGroup;
		private System.Windows.Forms.MenuItem menuMoveGroup;
		private ImagePanel imagePanelDummy;
		private System.Windows.Forms.MenuItem menuItemBookmark;
		private R3BookSlider bookSlider;
		private ImageButton closeButtonSub;
		private ImageButton winSizeButtonSub;
		private ImageButton minButtonSub;
		private ImagePanel wsLTPanel;
		private ImagePanel wsTPanel;
		private ImagePanel wsRTPanel;
		private ImagePanel wsLPanel;
		private ImagePanel wsRPanel;
		private ImagePanel wsLBPanel;
		private ImagePanel wsRBPanel;
		private ImagePanel wsBPanel;
		private ImagePanel imagePanelSplit;
		private ImageButton jumpButton;
		private ImageButton zoomButton;
		private ImageButton helpButtonSub;
		private ImageButton envButtonSub;
		private ImageButton bookShelfButtonSub;
		#endregion Members

		#region Def Members
		private R3Panel WorkPanel;
		#endregion Def Members

		#region Viewer Members

		private ImagePicker pickerScreen;

		private System.Windows.Forms.Panel bookmarkTag;

		private	MarkerPanelList					markerPanelList						= new MarkerPanelList();
		private	MarkerPanelList					markerPanelListAfter				= new MarkerPanelList();

		private R3PictureBox					ViewBox;
		private R3PictureBox					ViewBoxNext;

		private	System.Windows.Forms.TextBox			pageInputBox											= null;			//ページ入力用
		#endregion Viewer Members

		#region ex members
		// 起動時の表示タイミング初期化ML対応1238
		private bool											reqInitialLoad	= false;
		private int												reqPickerCounter;
		#endregion ex members

		// 20051102/SetDataPageNumber再帰対策
		private bool	setPageDataUsing = false;

		// バルーンメッセージチャプター
		private ArrayList mesDispList;
		private double[]	factorTable;			// y = a * x^3 + c * x 

		int[]						pixpos;			// 描画位置

		private	BaloonState				baloonDisplayMode;
		private	bool					baloonPageChangeReq = false;
		private int						displayIndex = 0;
		private Rectangle				hitRect;

		private int						panelDelta;
		private ArrayList				upperArea;
		private ArrayList				lowerArea;

		#region Static Methods

		/// <summary>
		/// An empty file name returns null without asking ReaderApplication for a viewer. Otherwise
		/// creation is delegated with the flag false, unlike CreateViewerForTool, which passes its
		/// caller's post flag through.
		/// </summary>
		public static Viewer CreateViewer(string jallelixFilename) {
			if (jallelixFilename.Length != 0) {
				return ReaderApplication.Instance.CreateViewer(jallelixFilename, false);
			}
			return null;
		}

		/// <summary>
		/// Same empty-name rule as CreateViewer, but the caller's post flag is forwarded to the
		/// tool-mode factory.
		/// </summary>
		public static Viewer CreateViewerForTool(string jallelixFilename, bool post) {
			if (jallelixFilename.Length != 0) {
				return ReaderApplication.Instance.CreateViewerForTool(jallelixFilename, post);
			}
			return null;
		}

		/// <summary>
		/// Compares only the file-name part of each path, lowercased on both sides. So
		/// "C:\a\Book.X" matches "D:\b\book.x" even though the folders differ. The first registered
		/// viewer that matches is returned, or null if none does.
		/// </summary>
		public static Viewer FindViewer(string jallelixFilename) {
			foreach (Viewer viewer in staticViewerList) {
				if (System.IO.Path.GetFileName(viewer.BookFileName).ToLower() == System.IO.Path.GetFileName(jallelixFilename).ToLower())
					return viewer;
			}
			return null;
		}

		/// <summary>
		/// Returns the first registered viewer that is not obj itself. The result is null when the
		/// list is empty or obj is the only entry.
		/// </summary>
		public static Viewer FindMainViewer(Form obj) {
			foreach (Viewer viewer in staticViewerList) {
				if (viewer != obj)
					return viewer;
			}
			return null;
		}

		#endregion

		#region Properties

		public string BookFileName {
			get { return fBookFileName; }
			set { fBookFileName = value; }
		}

		public BookViewStyles ViewMode {
			get { return fViewMode; }
			// The previous mode is copied into fViewModeLast on every assignment, even when the
			// new value equals the current one. In that case both fields end up holding the same
			// mode.
			set {
				fViewModeLast = fViewMode;
				fViewMode = value;
			}
		}

		public int RequestPageIndex {
			get { return fRequestIndex; }
		}

		public bool ShowState {
			get { return fShowState; }
		}

		public bool ToolMode {
			get { return fToolMode; }
			set { fToolMode = value; }
		}

		public System.Windows.Forms.FormWindowState LastWindowState {
			get { return fLastWindowState; }
			set { fLastWindowState = value; }
		}

		/// <summary>
		/// Reports false while bookServer is null, which includes the time after DisposeWorks has
		/// cleared it.
		/// </summary>
		public bool HaveFile {
			get { return bookServer != null && bookServer.HaveFile; }
		}

		public bool IsTrunkValidBook {
			// Always returns true, whatever book is loaded.
			get { return true; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// The order matters. InitializeComponent must run before SetViewerOnly and
		/// SetZoomDropHandlers because they work on the controls it creates. fBookFileName is set
		/// before registration so lookups by name succeed. If InfoBlockLoad returns false, the
		/// method exits early: the Idle handler and history list already exist, but registration,
		/// desktop sizing and system-menu setup are skipped.
		/// </summary>
		private void ViewerCore(string bookFilename, BookShelf form, bool only) {

			// トレース用オブジェクトの作成
			roleObj = new Role();

			//ログサーバーの取得
			logServer	= LogService.GetInstance();
			logServer.Log(LogService.LogType.Viewer, "Viewer Created. File=" + System.IO.Path.GetFileName(bookFilename));

			InitializeComponent();

			// ビューワ限定か?
			SetViewerOnly(only);

			zoomDrop		= new R3DropForm();

			SetZoomDropHandlers();

			fBookFileName = bookFilename;
			// Removed again in DisposeWorks. The -= there matches this handler because delegates
			// for the same method on the same instance compare equal.
			Application.Idle += new EventHandler(Application_Idle);
			historyList = new ArrayList();
			ViewerInitialize();
			if (!InfoBlockLoad(bookFilename)) {
				return;
			}
			
			// Registration happens only after a successful load; every entry in the list has
			// BookFileName set above.
			staticViewerList.Add(this);

			SetDeskTopSize(true);

			// false and true select the two desktop rectangles that the window-size fields keep:
			// screenRect and dskTopRect.
			screenRect						= API.apiGetDeskTopSize(false);
			dskTopRect						= API.apiGetDeskTopSize(true);

			// システムメニューをひらく設定
			API.apiShowSystemMenu(Handle);
		}

		/// <summary>
		/// ビューワフォーム限定かどうか調べる
		/// </summary>
		/// <param name="only"></param>
		private void SetViewerOnly(bool only) {
			// Both the main and the sub bookshelf buttons are hidden in viewer-only mode, and
			// shown otherwise.
			BookShelfButton.Visible = !only;
			bookShelfButtonSub.Visible = !only;
		}

		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// The skin release and clearing the picker's Owner run whether or not disposing is
			// true. Only the managed cleanup inside the if depends on it.
			SkinExpose(false);			
			SkinServer.Dispose();
			//プレヴュワの親を削除
			pickerScreen.Owner = null;

			// When disposing is true, the container components are disposed first. FormDisposing
			// is then set before DisposeWorks, so other code can see that the viewer is closing
			// while the teardown runs.
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
				//Viewerに終了を知らせるフラグ
				FormDisposing = true;

				DisposeWorks();
			}

			base.Dispose( disposing );
		}

		private	void	DisposeWorks(){

			// Detached first so the idle callback cannot run against fields that the rest of this
			// method clears.
			Application.Idle -= new System.EventHandler(Application_Idle);

			//もう要りませんよページ
			bookServer.EndRequester();
			if (bookServer.EBXServer != null)
				bookServer.EBXServer.EndRequester();
			if (bookServer.EBZServer != null)
				bookServer.EBZServer.EndRequester();

			//マルチによって、グリッドフォーム破棄
			if (gridForm != null)
				gridForm.Dispose();

			//ズームドロップ
			if (zoomDrop != null)
				zoomDrop.Dispose();

			// Dropping these references, together with nulling the two ViewBox images, leaves the
			// form holding no book data. Only gridForm and zoomDrop are disposed here; the images
			// are just detached.
			chapterItemList = null;
			historyList = null;
			bookServer = null;
			soundPlayer = null;
			commandPanelLocations = null;
			toolBarVisible = null;
			toolBarPanels = null;

			envServer = null;
			readerEnvServer = null;
			mesServer = null;
			logServer = null;

			chapterNodes = null;
			ViewBox.Image = null;
			ViewBoxNext.Image = null;
			zoomDrop = null;
		}

		#endregion

	}
}
