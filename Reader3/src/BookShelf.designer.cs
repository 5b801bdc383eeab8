using System;
using System.Drawing;
using System.Windows.Forms;

namespace Reader3
{
	public partial class BookShelf : R3BaseForm
	{
		private System.ComponentModel.IContainer components;
		private ImageButton closeButton;
		private ImageButton winSizeButton;
		private ImageButton minButton;
		private FolderButtonList folderButtonList;
		private ImageButton listStyleButton;
		private ImageButton viewButton;
		private ComboBox headerComboBox;
		private ImageButton sortButton;
		private Label lblBookCount;
		private Panel headerPanel;
		private ImageButton titleButton;
		private ImageButton authorButton;
		private ImageButton buyDateButton;
		private ImageButton accDateButton;
		private ImageButton descButton;
		private Splitter titleSplitter;
		private Splitter authorSplitter;
		private Splitter buyDateSplitter;
		private Splitter accDateSplitter;
		private Panel trayListView;
		private BookListView bookListView;
		private ColumnHeader columnTitle;
		private ColumnHeader columnWriter;
		private ColumnHeader columnBuyDate;
		private ColumnHeader columnAccDate;
		private ColumnHeader columnDesc;
		private ImageList stateImageList;
		private ImageScrollBar lvScrollBar;
		private ImageBookListView imageBookList;
		private ImagePanel descPanel;
		private PictureBox thumbPicBox;
		private ImageCaptionBox infoCaptionBox;
		private ImageScrollBar infoScrollBar;
		private ImageCaptionBox descCaptionBox;
		private ImageScrollBar smallScrollBar;
		private ImageButton descPanelCloseButton;
		private ContextMenu listViewContextMenu;
		private MenuItem menuBookInfo;
		private MenuItem menuSize;
		private MenuItem menuLargeSize;
		private MenuItem menuMediumSize;
		private MenuItem menuSmallSize;
		private MenuItem menuCustom;
		private MenuItem menuUpdateListView;
		private MenuItem menuDownloadAll;
		private ContextMenu headerContextMenu;
		private MenuItem menuShowTitle;
		private MenuItem menuShowWriter;
		private MenuItem menuShowBuyDate;
		private MenuItem menuShowAccDate;
		private MenuItem menuShowDesc;
		private ToolTip toolTip;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Application.Idle -= new EventHandler(BookShelf_Idle);
				if (components != null)
				{
					components.Dispose();
				}
				if (skinServer != null)
				{
					skinServer.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.closeButton = new ImageButton();
			this.winSizeButton = new ImageButton();
			this.minButton = new ImageButton();
			this.folderButtonList = new FolderButtonList();
			this.listStyleButton = new ImageButton();
			this.viewButton = new ImageButton();
			this.headerComboBox = new ComboBox();
			this.sortButton = new ImageButton();
			this.lblBookCount = new Label();
			this.headerPanel = new Panel();
			this.titleButton = new ImageButton();
			this.authorButton = new ImageButton();
			this.buyDateButton = new ImageButton();
			this.accDateButton = new ImageButton();
			this.descButton = new ImageButton();
			this.titleSplitter = new Splitter();
			this.authorSplitter = new Splitter();
			this.buyDateSplitter = new Splitter();
			this.accDateSplitter = new Splitter();
			this.trayListView = new Panel();
			this.bookListView = new BookListView();
			this.columnTitle = new ColumnHeader();
			this.columnWriter = new ColumnHeader();
			this.columnBuyDate = new ColumnHeader();
			this.columnAccDate = new ColumnHeader();
			this.columnDesc = new ColumnHeader();
			this.stateImageList = new ImageList(this.components);
			this.lvScrollBar = new ImageScrollBar();
			this.imageBookList = new ImageBookListView();
			this.descPanel = new ImagePanel();
			this.thumbPicBox = new PictureBox();
			this.infoCaptionBox = new ImageCaptionBox();
			this.infoScrollBar = new ImageScrollBar();
			this.descCaptionBox = new ImageCaptionBox();
			this.smallScrollBar = new ImageScrollBar();
			this.descPanelCloseButton = new ImageButton();
			this.listViewContextMenu = new ContextMenu();
			this.menuBookInfo = new MenuItem();
			this.menuSize = new MenuItem();
			this.menuLargeSize = new MenuItem();
			this.menuMediumSize = new MenuItem();
			this.menuSmallSize = new MenuItem();
			this.menuCustom = new MenuItem();
			this.menuUpdateListView = new MenuItem();
			this.menuDownloadAll = new MenuItem();
			this.headerContextMenu = new ContextMenu();
			this.menuShowTitle = new MenuItem();
			this.menuShowWriter = new MenuItem();
			this.menuShowBuyDate = new MenuItem();
			this.menuShowAccDate = new MenuItem();
			this.menuShowDesc = new MenuItem();
			this.toolTip = new ToolTip(this.components);
			this.headerPanel.SuspendLayout();
			this.trayListView.SuspendLayout();
			this.descPanel.SuspendLayout();
			this.SuspendLayout();
			this.ClientSize = new Size(900, 640);
			// 
			// closeButton, winSizeButton, minButton
			// 
			this.closeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.closeButton.Location = new Point(868, 4);
			this.closeButton.Size = new Size(24, 24);
			this.closeButton.TabStop = false;
			this.toolTip.SetToolTip(this.closeButton, "閉じます");
			this.closeButton.Click += new EventHandler(this.closeButton_Click);
			this.winSizeButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.winSizeButton.Location = new Point(840, 4);
			this.winSizeButton.Size = new Size(24, 24);
			this.winSizeButton.TabStop = false;
			this.winSizeButton.Click += new EventHandler(this.winSizeButton_Click);
			this.minButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.minButton.Location = new Point(812, 4);
			this.minButton.Size = new Size(24, 24);
			this.minButton.TabStop = false;
			this.toolTip.SetToolTip(this.minButton, "最小化します");
			this.minButton.Click += new EventHandler(this.minButton_Click);
			// 
			// folderButtonList
			// 
			this.folderButtonList.Location = new Point(8, 56);
			this.folderButtonList.Size = new Size(200, 24);
			this.folderButtonList.SelectedIndexChanged += new EventHandler(this.folderButtonList_SelectedIndexChanged);
			// 
			// listStyleButton, viewButton
			// 
			this.listStyleButton.Location = new Point(216, 56);
			this.listStyleButton.Size = new Size(60, 24);
			this.listStyleButton.ShowText = true;
			this.listStyleButton.TabStop = false;
			this.listStyleButton.Click += new EventHandler(this.listStyleButton_Click);
			this.viewButton.Location = new Point(280, 56);
			this.viewButton.Size = new Size(60, 24);
			this.viewButton.Caption = "読む";
			this.viewButton.ShowText = true;
			this.viewButton.TabStop = false;
			this.toolTip.SetToolTip(this.viewButton, "選択した書籍を開きます");
			this.viewButton.Click += new EventHandler(this.viewButton_Click);
			// 
			// headerComboBox, sortButton
			// 
			this.headerComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			this.headerComboBox.Items.AddRange(new object[] { "タイトル", "著者", "購入日", "最終アクセス日", "説明", "カスタム" });
			this.headerComboBox.Location = new Point(352, 57);
			this.headerComboBox.Size = new Size(130, 22);
			this.headerComboBox.TabStop = false;
			this.headerComboBox.SelectionChangeCommitted += new EventHandler(this.headerComboBox_SelectionChangeCommitted);
			this.sortButton.Location = new Point(486, 56);
			this.sortButton.Size = new Size(24, 24);
			this.sortButton.TabStop = false;
			this.toolTip.SetToolTip(this.sortButton, "並び順を逆にします");
			this.sortButton.Click += new EventHandler(this.sortButton_Click);
			// 
			// lblBookCount
			// 
			this.lblBookCount.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.lblBookCount.ForeColor = Color.White;
			this.lblBookCount.Location = new Point(740, 60);
			this.lblBookCount.Size = new Size(128, 18);
			this.lblBookCount.TextAlign = ContentAlignment.MiddleRight;
			// 
			// headerPanel: the header buttons, each followed by its splitter, docked from the left
			// 
			this.headerPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.headerPanel.Location = new Point(8, 84);
			this.headerPanel.Size = new Size(868, 24);
			this.headerPanel.Controls.Add(this.descButton);
			this.headerPanel.Controls.Add(this.accDateSplitter);
			this.headerPanel.Controls.Add(this.accDateButton);
			this.headerPanel.Controls.Add(this.buyDateSplitter);
			this.headerPanel.Controls.Add(this.buyDateButton);
			this.headerPanel.Controls.Add(this.authorSplitter);
			this.headerPanel.Controls.Add(this.authorButton);
			this.headerPanel.Controls.Add(this.titleSplitter);
			this.headerPanel.Controls.Add(this.titleButton);
			InitializeHeaderButton(this.titleButton, 0, "タイトル", 192);
			InitializeHeaderButton(this.authorButton, 1, "著者", 133);
			InitializeHeaderButton(this.buyDateButton, 2, "購入日", 98);
			InitializeHeaderButton(this.accDateButton, 3, "最終アクセス日", 98);
			InitializeHeaderButton(this.descButton, 4, "説明", 192);
			this.titleSplitter.SplitterMoved += new SplitterEventHandler(this.titleSplitter_SplitterMoved);
			this.authorSplitter.SplitterMoved += new SplitterEventHandler(this.authorSplitter_SplitterMoved);
			this.buyDateSplitter.SplitterMoved += new SplitterEventHandler(this.buyDateSplitter_SplitterMoved);
			this.accDateSplitter.SplitterMoved += new SplitterEventHandler(this.accDateSplitter_SplitterMoved);
			// 
			// trayListView: clips bookListView, which is scrolled by moving its Top
			// 
			this.trayListView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.trayListView.BackColor = Color.White;
			this.trayListView.ContextMenu = this.listViewContextMenu;
			this.trayListView.Location = new Point(8, 108);
			this.trayListView.Size = new Size(868, 362);
			this.trayListView.Controls.Add(this.bookListView);
			this.trayListView.Click += new EventHandler(this.trayListView_Click);
			this.trayListView.SizeChanged += new EventHandler(this.trayListView_SizeChanged);
			// 
			// bookListView
			// 
			this.columnTitle.Width = 195;
			this.columnWriter.Width = 136;
			this.columnBuyDate.Width = 101;
			this.columnAccDate.Width = 101;
			this.columnDesc.Width = 335;
			this.bookListView.AllowDrop = true;
			this.bookListView.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.bookListView.BorderStyle = BorderStyle.None;
			this.bookListView.Columns.AddRange(new ColumnHeader[] { this.columnTitle, this.columnWriter, this.columnBuyDate, this.columnAccDate, this.columnDesc });
			this.bookListView.ContextMenu = this.listViewContextMenu;
			this.bookListView.FullRowSelect = true;
			this.bookListView.HeaderStyle = ColumnHeaderStyle.None;
			this.bookListView.HideSelection = false;
			this.bookListView.Location = new Point(0, 0);
			this.bookListView.Scrollable = false;
			this.bookListView.Size = new Size(868, 0);
			this.bookListView.StateImageList = this.stateImageList;
			this.bookListView.View = View.Details;
			this.bookListView.DoubleClick += new EventHandler(this.bookListView_DoubleClick);
			this.bookListView.SelectedIndexChanged += new EventHandler(this.bookListView_SelectedIndexChanged);
			this.bookListView.MouseDown += new MouseEventHandler(this.bookListView_MouseDown);
			this.bookListView.MouseUp += new MouseEventHandler(this.bookListView_MouseUp);
			this.bookListView.MouseEnter += new EventHandler(this.bookListView_MouseEnter);
			this.bookListView.MouseMove += new MouseEventHandler(this.bookListView_MouseMove);
			this.bookListView.MouseWheelEx += new MouseEventHandler(this.bookListView_MouseWheelEx);
			this.bookListView.SizeChanged += new EventHandler(this.bookListView_SizeChanged);
			this.bookListView.ItemDrag += new ItemDragEventHandler(this.bookListView_ItemDrag);
			this.bookListView.DragEnter += new DragEventHandler(this.bookListView_DragEnter);
			this.bookListView.DragOver += new DragEventHandler(this.bookListView_DragOver);
			this.bookListView.DragDrop += new DragEventHandler(this.bookListView_DragDrop);
			this.bookListView.KeyDown += new KeyEventHandler(this.bookListView_KeyDown);
			// 
			// stateImageList: 0 none, 1 selected, 2 finished, 3 finished and selected (missing
			// art: blank placeholders)
			// 
			this.stateImageList.ImageSize = new Size(16, 16);
			for (int i = 0; i < 4; i++)
			{
				this.stateImageList.Images.Add(new Bitmap(16, 16));
			}
			// 
			// lvScrollBar: shared by the list and the shelf
			// 
			this.lvScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.lvScrollBar.Location = new Point(876, 84);
			this.lvScrollBar.Size = new Size(16, 386);
			this.lvScrollBar.ValueChanged += new ImageScrollBar.ValueChangedEventHandler(this.lvScrollBar_ValueChanged);
			// 
			// imageBookList
			// 
			this.imageBookList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.imageBookList.ContextMenu = this.listViewContextMenu;
			this.imageBookList.Location = new Point(8, 84);
			this.imageBookList.Size = new Size(868, 386);
			this.imageBookList.Visible = false;
			this.imageBookList.DoubleClick += new EventHandler(this.imageBookList_DoubleClick);
			this.imageBookList.SelectedIndexChanged += new EventHandler(this.imageBookList_SelectedIndexChanged);
			this.imageBookList.SelectionUpdated += new EventHandler(this.imageBookList_SelectionUpdated);
			this.imageBookList.MouseWheelEx += new MouseEventHandler(this.imageBookList_MouseWheelEx);
			// 
			// descPanel: cover thumbnail, information grid and description
			// 
			this.descPanel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.descPanel.Location = new Point(8, 480);
			this.descPanel.Size = new Size(884, 150);
			this.descPanel.Controls.Add(this.descPanelCloseButton);
			this.descPanel.Controls.Add(this.thumbPicBox);
			this.descPanel.Controls.Add(this.infoCaptionBox);
			this.descPanel.Controls.Add(this.infoScrollBar);
			this.descPanel.Controls.Add(this.descCaptionBox);
			this.descPanel.Controls.Add(this.smallScrollBar);
			this.thumbPicBox.Cursor = Cursors.Hand;
			this.thumbPicBox.Location = new Point(8, 8);
			this.thumbPicBox.Size = new Size(100, 134);
			this.thumbPicBox.SizeMode = PictureBoxSizeMode.Zoom;
			this.toolTip.SetToolTip(this.thumbPicBox, "クリックすると書籍を開きます");
			this.thumbPicBox.MouseDown += new MouseEventHandler(this.thumbPicBox_MouseDown);
			this.infoCaptionBox.Location = new Point(116, 8);
			this.infoCaptionBox.Size = new Size(370, 134);
			this.infoScrollBar.Location = new Point(486, 8);
			this.infoScrollBar.Size = new Size(16, 134);
			this.descCaptionBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.descCaptionBox.Location = new Point(510, 8);
			this.descCaptionBox.Size = new Size(334, 134);
			this.smallScrollBar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.smallScrollBar.Location = new Point(844, 8);
			this.smallScrollBar.Size = new Size(16, 134);
			this.descPanelCloseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.descPanelCloseButton.Location = new Point(864, 4);
			this.descPanelCloseButton.Size = new Size(16, 16);
			this.descPanelCloseButton.TabStop = false;
			this.toolTip.SetToolTip(this.descPanelCloseButton, "書籍情報を閉じます");
			this.descPanelCloseButton.Click += new EventHandler(this.descPanelCloseButton_Click);
			// 
			// listViewContextMenu
			// 
			this.listViewContextMenu.MenuItems.AddRange(new MenuItem[] { this.menuBookInfo, this.menuSize, this.menuCustom, this.menuUpdateListView, this.menuDownloadAll });
			this.listViewContextMenu.Popup += new EventHandler(this.listViewContextMenu_Popup);
			this.menuBookInfo.Text = "書籍情報";
			this.menuBookInfo.Click += new EventHandler(this.menuBookInfo_Click);
			this.menuSize.Text = "サイズ";
			this.menuSize.MenuItems.AddRange(new MenuItem[] { this.menuLargeSize, this.menuMediumSize, this.menuSmallSize });
			this.menuLargeSize.Text = "大";
			this.menuLargeSize.Click += new EventHandler(this.menuLargeSize_Click);
			this.menuMediumSize.Text = "中";
			this.menuMediumSize.Click += new EventHandler(this.menuMediumSize_Click);
			this.menuSmallSize.Text = "小";
			this.menuSmallSize.Click += new EventHandler(this.menuSmallSize_Click);
			this.menuCustom.Text = "並び順を保存";
			this.menuCustom.Click += new EventHandler(this.menuCustom_Click);
			this.menuUpdateListView.Text = "最新の情報に更新";
			this.menuUpdateListView.Click += new EventHandler(this.menuUpdateListView_Click);
			this.menuDownloadAll.Text = "選択した書籍をダウンロード";
			this.menuDownloadAll.Click += new EventHandler(this.menuDownloadAll_Click);
			// 
			// headerContextMenu
			// 
			this.headerContextMenu.MenuItems.AddRange(new MenuItem[] { this.menuShowTitle, this.menuShowWriter, this.menuShowBuyDate, this.menuShowAccDate, this.menuShowDesc });
			this.headerContextMenu.Popup += new EventHandler(this.headerContextMenu_Popup);
			this.menuShowTitle.Text = "タイトル";
			this.menuShowTitle.Enabled = false;
			this.menuShowTitle.Click += new EventHandler(this.menuShowTitle_Click);
			this.menuShowWriter.Text = "著者";
			this.menuShowWriter.Click += new EventHandler(this.menuShowWriter_Click);
			this.menuShowBuyDate.Text = "購入日";
			this.menuShowBuyDate.Click += new EventHandler(this.menuShowBuyDate_Click);
			this.menuShowAccDate.Text = "最終アクセス日";
			this.menuShowAccDate.Click += new EventHandler(this.menuShowAccDate_Click);
			this.menuShowDesc.Text = "説明";
			this.menuShowDesc.Click += new EventHandler(this.menuShowDesc_Click);
			// 
			// BookShelf
			// 
			this.Controls.Add(this.imageBookList);
			this.Controls.Add(this.descPanel);
			this.Controls.Add(this.lvScrollBar);
			this.Controls.Add(this.trayListView);
			this.Controls.Add(this.headerPanel);
			this.Controls.Add(this.lblBookCount);
			this.Controls.Add(this.sortButton);
			this.Controls.Add(this.headerComboBox);
			this.Controls.Add(this.viewButton);
			this.Controls.Add(this.listStyleButton);
			this.Controls.Add(this.folderButtonList);
			this.Controls.Add(this.minButton);
			this.Controls.Add(this.winSizeButton);
			this.Controls.Add(this.closeButton);
			this.MinimumSize = new Size(640, 400);
			this.Name = "BookShelf";
			this.StartPosition = FormStartPosition.Manual;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.BookShelf_Closing);
			this.Load += new EventHandler(this.BookShelf_Load);
			this.Resize += new EventHandler(this.BookShelf_Resize);
			this.headerPanel.ResumeLayout(false);
			this.trayListView.ResumeLayout(false);
			this.descPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void InitializeHeaderButton(ImageButton button, int index, string caption, int width)
		{
			button.Caption = caption;
			button.ContextMenu = this.headerContextMenu;
			button.Index = index;
			button.ShowText = true;
			button.TabStop = false;
			button.TagText = "n";
			button.Width = width;
			button.Click += new EventHandler(this.listViewColumnButton_Click);
		}
		#endregion
	}
}
