using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using jallelix.BookReader3J;

namespace Reader3
{
	public partial class Viewer : R3BaseForm
	{
        #region InitializeComponent

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Viewer));
            this.MinButton = new ImageButton();
            this.WinSizeButton = new ImageButton();
            this.CloseButton = new ImageButton();
            this.LeftPageButton = new ImageButton();
            this.RightPageButton = new ImageButton();
            this.PageStyleButton = new ImageButton();
            this.contextMenuBook = new System.Windows.Forms.ContextMenu();
            this.menuItemBookInfo = new System.Windows.Forms.MenuItem();
            this.menuItemSeparator = new System.Windows.Forms.MenuItem();
            this.menuItemBookmark = new System.Windows.Forms.MenuItem();
            this.BookShelfButton = new ImageButton();
            this.PageNumCaptionBox = new ImageCaptionBox();
            this.watchTimer = new System.Windows.Forms.Timer(this.components);
            this.waitTimer = new System.Windows.Forms.Timer(this.components);
            this.infoButton = new ImageButton();
            this.pickerButton = new ImageButton();
            this.moveGroupPanel = new ImagePanel();
            this.bookSlider = new Reader3.R3BookSlider();
            this.pageInputBox = new System.Windows.Forms.TextBox();
            this.fusenButton = new ImageButton();
            this.sioriButton = new ImageButton();
            this.jumpButton = new ImageButton();
            this.contextMenuToolBar = new System.Windows.Forms.ContextMenu();
            this.menuChapterGroup = new System.Windows.Forms.MenuItem();
            this.menuHistoryGroup = new System.Windows.Forms.MenuItem();
            this.menuViewGroup = new System.Windows.Forms.MenuItem();
            this.menuMoveGroup = new System.Windows.Forms.MenuItem();
            this.autoButton = new ImageButton();
            this.zoomUpButton = new ImageButton();
            this.maxSizeButton = new ImageButton();
            this.zoomDownButton = new ImageButton();
            this.prevButton = new ImageButton();
            this.nextButton = new ImageButton();
            this.envButton = new ImageButton();
            this.helpButton = new ImageButton();
            this.viewerToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.closeButtonSub = new ImageButton();
            this.winSizeButtonSub = new ImageButton();
            this.minButtonSub = new ImageButton();
            this.zoomButton = new ImageButton();
            this.helpButtonSub = new ImageButton();
            this.envButtonSub = new ImageButton();
            this.bookShelfButtonSub = new ImageButton();
            this.imageButtonBaloonDispMode = new ImageButton();
            this.imageButtonShopSub = new ImageButton();
            this.imageButtonShop = new ImageButton();
            this.autoViewTimer = new System.Windows.Forms.Timer(this.components);
            this.chapterGroupPanel = new ImagePanel();
            this.historyGroupPanel = new ImagePanel();
            this.viewGroupPanel = new ImagePanel();
            this.imagePanelDummy = new ImagePanel();
            this.wsLTPanel = new ImagePanel();
            this.wsTPanel = new ImagePanel();
            this.wsRTPanel = new ImagePanel();
            this.wsLPanel = new ImagePanel();
            this.wsRPanel = new ImagePanel();
            this.wsLBPanel = new ImagePanel();
            this.wsRBPanel = new ImagePanel();
            this.wsBPanel = new ImagePanel();
            this.imagePanelSplit = new ImagePanel();
            this.WorkPanel = new Reader3.R3Panel();
            this.pnlCenter = new Reader3.R3Panel();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.ToolViewBox = new Reader3.R3PictureBox();
            this.ViewBoxNext = new Reader3.R3PictureBox();
            this.ViewBox = new Reader3.R3PictureBox();
            this.pickerScreen = new Reader3.ImagePicker();
            this.bookmarkTag = new System.Windows.Forms.Panel();
            this.markerPanelList = new Reader3.MarkerPanelList();
            this.markerPanelListAfter = new Reader3.MarkerPanelList();
            this.pnlCenterX = new System.Windows.Forms.Panel();
            this.scrollTimer = new System.Windows.Forms.Timer(this.components);
            this.moveGroupPanel.SuspendLayout();
            this.historyGroupPanel.SuspendLayout();
            this.viewGroupPanel.SuspendLayout();
            this.imagePanelDummy.SuspendLayout();
            this.WorkPanel.SuspendLayout();
            this.pnlCenter.SuspendLayout();
            this.SuspendLayout();
            // 
            // MinButton
            // 
            this.MinButton.Align = ImageButton.TextAlign.Center;
            this.MinButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.MinButton.AutoRepeatMode = false;
            this.MinButton.Caption = "_";
            this.MinButton.CauseExpose = false;
            this.MinButton.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.MinButton.ForeColor = System.Drawing.Color.Black;
            this.MinButton.HoldTime = 500;
            this.MinButton.Index = 0;
            this.MinButton.Location = new System.Drawing.Point(755, 0);
            this.MinButton.MarginLeft = 0;
            this.MinButton.MarginTop = 4;
            this.MinButton.Name = "MinButton";
            this.MinButton.OverlapIconVisible = false;
            this.MinButton.PushAlternation = false;
            this.MinButton.PushedLock = false;
            this.MinButton.RepeatTime = 20;
            this.MinButton.RightButtonEnable = false;
            this.MinButton.Shadow = false;
            this.MinButton.ShowText = false;
            this.MinButton.Size = new System.Drawing.Size(24, 24);
            this.MinButton.Status = ImageButton.ButtonImages.Normal;
            this.MinButton.TabIndex = 12;
            this.MinButton.TabStop = false;
            this.MinButton.Tag = "BUTTON";
            this.MinButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.MinButton, "ウインドウを最小化します。");
            this.MinButton.VariableImageButton = false;
            this.MinButton.Click += new System.EventHandler(this.MinButton_Click);
            // 
            // WinSizeButton
            // 
            this.WinSizeButton.Align = ImageButton.TextAlign.Center;
            this.WinSizeButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.WinSizeButton.AutoRepeatMode = false;
            this.WinSizeButton.Caption = "□";
            this.WinSizeButton.CauseExpose = false;
            this.WinSizeButton.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.WinSizeButton.ForeColor = System.Drawing.Color.Black;
            this.WinSizeButton.HoldTime = 500;
            this.WinSizeButton.Index = 0;
            this.WinSizeButton.Location = new System.Drawing.Point(779, 0);
            this.WinSizeButton.MarginLeft = 2;
            this.WinSizeButton.MarginTop = 4;
            this.WinSizeButton.Name = "WinSizeButton";
            this.WinSizeButton.OverlapIconVisible = false;
            this.WinSizeButton.PushAlternation = false;
            this.WinSizeButton.PushedLock = false;
            this.WinSizeButton.RepeatTime = 20;
            this.WinSizeButton.RightButtonEnable = false;
            this.WinSizeButton.Shadow = false;
            this.WinSizeButton.ShowText = false;
            this.WinSizeButton.Size = new System.Drawing.Size(24, 24);
            this.WinSizeButton.Status = ImageButton.ButtonImages.Normal;
            this.WinSizeButton.TabIndex = 11;
            this.WinSizeButton.TabStop = false;
            this.WinSizeButton.Tag = "BUTTON";
            this.WinSizeButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.WinSizeButton, "ウインドウを最大化します。");
            this.WinSizeButton.VariableImageButton = false;
            this.WinSizeButton.Click += new System.EventHandler(this.WinSizeButton_Click);
            // 
            // CloseButton
            // 
            this.CloseButton.Align = ImageButton.TextAlign.Center;
            this.CloseButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.CloseButton.AutoRepeatMode = false;
            this.CloseButton.Caption = "×";
            this.CloseButton.CauseExpose = false;
            this.CloseButton.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.CloseButton.ForeColor = System.Drawing.Color.Black;
            this.CloseButton.HoldTime = 500;
            this.CloseButton.Index = 0;
            this.CloseButton.Location = new System.Drawing.Point(803, 0);
            this.CloseButton.MarginLeft = 4;
            this.CloseButton.MarginTop = 4;
            this.CloseButton.Name = "CloseButton";
            this.CloseButton.OverlapIconVisible = false;
            this.CloseButton.PushAlternation = false;
            this.CloseButton.PushedLock = false;
            this.CloseButton.RepeatTime = 20;
            this.CloseButton.RightButtonEnable = false;
            this.CloseButton.Shadow = false;
            this.CloseButton.ShowText = false;
            this.CloseButton.Size = new System.Drawing.Size(24, 24);
            this.CloseButton.Status = ImageButton.ButtonImages.Normal;
            this.CloseButton.TabIndex = 14;
            this.CloseButton.TabStop = false;
            this.CloseButton.Tag = "BUTTON";
            this.CloseButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.CloseButton, "読書画面を閉じます。");
            this.CloseButton.VariableImageButton = false;
            this.CloseButton.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // LeftPageButton
            // 
            this.LeftPageButton.Align = ImageButton.TextAlign.Left;
            this.LeftPageButton.AutoRepeatMode = false;
            this.LeftPageButton.Caption = "左";
            this.LeftPageButton.CauseExpose = false;
            this.LeftPageButton.HoldTime = 500;
            this.LeftPageButton.Index = -1;
            this.LeftPageButton.Location = new System.Drawing.Point(0, 0);
            this.LeftPageButton.MarginLeft = 2;
            this.LeftPageButton.MarginTop = 2;
            this.LeftPageButton.Name = "LeftPageButton";
            this.LeftPageButton.OverlapIconVisible = false;
            this.LeftPageButton.PushAlternation = false;
            this.LeftPageButton.PushedLock = false;
            this.LeftPageButton.RepeatTime = 20;
            this.LeftPageButton.RightButtonEnable = false;
            this.LeftPageButton.Shadow = false;
            this.LeftPageButton.ShowText = false;
            this.LeftPageButton.Size = new System.Drawing.Size(24, 24);
            this.LeftPageButton.Status = ImageButton.ButtonImages.Normal;
            this.LeftPageButton.TabIndex = 17;
            this.LeftPageButton.TabStop = false;
            this.LeftPageButton.Tag = "BUTTON";
            this.LeftPageButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.LeftPageButton, "ページを移動させます。");
            this.LeftPageButton.VariableImageButton = false;
            this.LeftPageButton.Click += new System.EventHandler(this.LeftPageButton_Click);
            this.LeftPageButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LeftPageButton_MouseDown);
            // 
            // RightPageButton
            // 
            this.RightPageButton.Align = ImageButton.TextAlign.Left;
            this.RightPageButton.AutoRepeatMode = false;
            this.RightPageButton.Caption = "右";
            this.RightPageButton.CauseExpose = false;
            this.RightPageButton.HoldTime = 500;
            this.RightPageButton.Index = -1;
            this.RightPageButton.Location = new System.Drawing.Point(48, 0);
            this.RightPageButton.MarginLeft = 2;
            this.RightPageButton.MarginTop = 2;
            this.RightPageButton.Name = "RightPageButton";
            this.RightPageButton.OverlapIconVisible = false;
            this.RightPageButton.PushAlternation = false;
            this.RightPageButton.PushedLock = false;
            this.RightPageButton.RepeatTime = 20;
            this.RightPageButton.RightButtonEnable = false;
            this.RightPageButton.Shadow = false;
            this.RightPageButton.ShowText = false;
            this.RightPageButton.Size = new System.Drawing.Size(24, 24);
            this.RightPageButton.Status = ImageButton.ButtonImages.Normal;
            this.RightPageButton.TabIndex = 18;
            this.RightPageButton.TabStop = false;
            this.RightPageButton.Tag = "BUTTON";
            this.RightPageButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.RightPageButton, "ページを移動させます。");
            this.RightPageButton.VariableImageButton = false;
            this.RightPageButton.Click += new System.EventHandler(this.RightPageButton_Click);
            this.RightPageButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.RightPageButton_MouseDown);
            // 
            // PageStyleButton
            // 
            this.PageStyleButton.Align = ImageButton.TextAlign.Left;
            this.PageStyleButton.AutoRepeatMode = false;
            this.PageStyleButton.Caption = "S";
            this.PageStyleButton.CauseExpose = false;
            this.PageStyleButton.HoldTime = 500;
            this.PageStyleButton.Index = -1;
            this.PageStyleButton.Location = new System.Drawing.Point(72, 0);
            this.PageStyleButton.MarginLeft = 2;
            this.PageStyleButton.MarginTop = 2;
            this.PageStyleButton.Name = "PageStyleButton";
            this.PageStyleButton.OverlapIconVisible = false;
            this.PageStyleButton.PushAlternation = false;
            this.PageStyleButton.PushedLock = false;
            this.PageStyleButton.RepeatTime = 20;
            this.PageStyleButton.RightButtonEnable = false;
            this.PageStyleButton.Shadow = false;
            this.PageStyleButton.ShowText = false;
            this.PageStyleButton.Size = new System.Drawing.Size(24, 24);
            this.PageStyleButton.Status = ImageButton.ButtonImages.Normal;
            this.PageStyleButton.TabIndex = 19;
            this.PageStyleButton.TabStop = false;
            this.PageStyleButton.Tag = "BUTTON";
            this.PageStyleButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.PageStyleButton, "見開き、単ページの切り替えです。");
            this.PageStyleButton.VariableImageButton = false;
            this.PageStyleButton.Click += new System.EventHandler(this.PageStyleButton_Click);
            // 
            // contextMenuBook
            // 
            this.contextMenuBook.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemBookInfo,
            this.menuItemSeparator,
            this.menuItemBookmark});
            // 
            // menuItemBookInfo
            // 
            this.menuItemBookInfo.Index = 0;
            this.menuItemBookInfo.OwnerDraw = true;
            this.menuItemBookInfo.Text = "書誌情報";
            this.menuItemBookInfo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.menuItemBookInfo_DrawItem);
            this.menuItemBookInfo.Click += new System.EventHandler(this.infoButton_Click);
            this.menuItemBookInfo.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.menuItemBookInfo_MeasureItem);
            // 
            // menuItemSeparator
            // 
            this.menuItemSeparator.Index = 1;
            this.menuItemSeparator.Text = "-";
            // 
            // menuItemBookmark
            // 
            this.menuItemBookmark.Enabled = false;
            this.menuItemBookmark.Index = 2;
            this.menuItemBookmark.OwnerDraw = true;
            this.menuItemBookmark.Text = "しおり";
            this.menuItemBookmark.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.menuItemBookInfo_DrawItem);
            this.menuItemBookmark.Click += new System.EventHandler(this.bookmarkTag_Click);
            this.menuItemBookmark.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.menuItemBookInfo_MeasureItem);
            // 
            // BookShelfButton
            // 
            this.BookShelfButton.Align = ImageButton.TextAlign.Left;
            this.BookShelfButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.BookShelfButton.AutoRepeatMode = false;
            this.BookShelfButton.Caption = "棚";
            this.BookShelfButton.CauseExpose = false;
            this.BookShelfButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BookShelfButton.HoldTime = 500;
            this.BookShelfButton.Index = -1;
            this.BookShelfButton.Location = new System.Drawing.Point(683, 0);
            this.BookShelfButton.MarginLeft = 2;
            this.BookShelfButton.MarginTop = 2;
            this.BookShelfButton.Name = "BookShelfButton";
            this.BookShelfButton.OverlapIconVisible = false;
            this.BookShelfButton.PushAlternation = false;
            this.BookShelfButton.PushedLock = false;
            this.BookShelfButton.RepeatTime = 20;
            this.BookShelfButton.RightButtonEnable = false;
            this.BookShelfButton.Shadow = false;
            this.BookShelfButton.ShowText = false;
            this.BookShelfButton.Size = new System.Drawing.Size(24, 24);
            this.BookShelfButton.Status = ImageButton.ButtonImages.Normal;
            this.BookShelfButton.TabIndex = 21;
            this.BookShelfButton.TabStop = false;
            this.BookShelfButton.Tag = "BUTTON";
            this.BookShelfButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.BookShelfButton, "ライブラリを表示します。");
            this.BookShelfButton.VariableImageButton = false;
            this.BookShelfButton.Click += new System.EventHandler(this.BookShelfButton_Click);
            // 
            // PageNumCaptionBox
            // 
            this.PageNumCaptionBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.PageNumCaptionBox.BackColor = System.Drawing.SystemColors.AppWorkspace;
            this.PageNumCaptionBox.BeginRow = 0;
            this.PageNumCaptionBox.Caret = 0;
            this.PageNumCaptionBox.CauseExpose = false;
            this.PageNumCaptionBox.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(128)));
            this.PageNumCaptionBox.GridMode = false;
            this.PageNumCaptionBox.Location = new System.Drawing.Point(488, 0);
            this.PageNumCaptionBox.Name = "PageNumCaptionBox";
            this.PageNumCaptionBox.RowMax = 0;
            this.PageNumCaptionBox.ShowRows = 6;
            this.PageNumCaptionBox.Size = new System.Drawing.Size(80, 24);
            this.PageNumCaptionBox.TabIndex = 23;
            this.PageNumCaptionBox.TabStop = false;
            this.PageNumCaptionBox.TextAlignment = System.Drawing.StringAlignment.Far;
            this.PageNumCaptionBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PageNumCaptionBox_MouseDown);
            // 
            // watchTimer
            // 
            this.watchTimer.Tick += new System.EventHandler(this.watchTimer_Tick);
            // 
            // waitTimer
            // 
            this.waitTimer.Interval = 1;
            this.waitTimer.Tick += new System.EventHandler(this.waitTimer_Tick);
            // 
            // infoButton
            // 
            this.infoButton.Align = ImageButton.TextAlign.Left;
            this.infoButton.AutoRepeatMode = false;
            this.infoButton.Caption = "情";
            this.infoButton.CauseExpose = false;
            this.infoButton.HoldTime = 500;
            this.infoButton.Index = -1;
            this.infoButton.Location = new System.Drawing.Point(0, 0);
            this.infoButton.MarginLeft = 2;
            this.infoButton.MarginTop = 2;
            this.infoButton.Name = "infoButton";
            this.infoButton.OverlapIconVisible = false;
            this.infoButton.PushAlternation = false;
            this.infoButton.PushedLock = false;
            this.infoButton.RepeatTime = 20;
            this.infoButton.RightButtonEnable = false;
            this.infoButton.Shadow = false;
            this.infoButton.ShowText = false;
            this.infoButton.Size = new System.Drawing.Size(24, 24);
            this.infoButton.Status = ImageButton.ButtonImages.Normal;
            this.infoButton.TabIndex = 28;
            this.infoButton.TabStop = false;
            this.infoButton.Tag = "BUTTON";
            this.infoButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.infoButton, "書誌情報の表示");
            this.infoButton.VariableImageButton = false;
            this.infoButton.Click += new System.EventHandler(this.infoButton_Click);
            // 
            // pickerButton
            // 
            this.pickerButton.Align = ImageButton.TextAlign.Left;
            this.pickerButton.AutoRepeatMode = false;
            this.pickerButton.Caption = "◎";
            this.pickerButton.CauseExpose = false;
            this.pickerButton.ForeColor = System.Drawing.Color.Black;
            this.pickerButton.HoldTime = 500;
            this.pickerButton.Index = -1;
            this.pickerButton.Location = new System.Drawing.Point(192, 0);
            this.pickerButton.MarginLeft = 4;
            this.pickerButton.MarginTop = 4;
            this.pickerButton.Name = "pickerButton";
            this.pickerButton.OverlapIconVisible = false;
            this.pickerButton.PushAlternation = false;
            this.pickerButton.PushedLock = false;
            this.pickerButton.RepeatTime = 20;
            this.pickerButton.RightButtonEnable = false;
            this.pickerButton.Shadow = false;
            this.pickerButton.ShowText = false;
            this.pickerButton.Size = new System.Drawing.Size(24, 24);
            this.pickerButton.Status = ImageButton.ButtonImages.Normal;
            this.pickerButton.TabIndex = 29;
            this.pickerButton.TabStop = false;
            this.pickerButton.Tag = "BUTTON";
            this.pickerButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.pickerButton, "拡大鏡を表示します。");
            this.pickerButton.VariableImageButton = false;
            this.pickerButton.Click += new System.EventHandler(this.pickerButton_Click);
            // 
            // moveGroupPanel
            // 
            this.moveGroupPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.moveGroupPanel.BackColor = System.Drawing.Color.White;
            this.moveGroupPanel.BackgroundOnly = false;
            this.moveGroupPanel.CauseExpose = false;
            this.moveGroupPanel.Controls.Add(this.bookSlider);
            this.moveGroupPanel.Controls.Add(this.pageInputBox);
            this.moveGroupPanel.Controls.Add(this.fusenButton);
            this.moveGroupPanel.Controls.Add(this.sioriButton);
            this.moveGroupPanel.Controls.Add(this.PageNumCaptionBox);
            this.moveGroupPanel.Controls.Add(this.jumpButton);
            this.moveGroupPanel.Cursor = System.Windows.Forms.Cursors.NoMove2D;
            this.moveGroupPanel.Location = new System.Drawing.Point(248, 26);
            this.moveGroupPanel.Name = "moveGroupPanel";
            this.moveGroupPanel.SelectColor = System.Drawing.Color.Black;
            this.moveGroupPanel.Selected = false;
            this.moveGroupPanel.Size = new System.Drawing.Size(576, 24);
            this.moveGroupPanel.TabIndex = 30;
            this.moveGroupPanel.Tag = "3";
            this.moveGroupPanel.UseBaseBackground = true;
            this.moveGroupPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            this.moveGroupPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseUp);
            this.moveGroupPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseMove);
            this.moveGroupPanel.MouseLeave += new System.EventHandler(this.chapterGroupPanel_MouseLeave);
            this.moveGroupPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseDown);
            // 
            // bookSlider
            // 
            this.bookSlider.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.bookSlider.BookmarkIndex = -1;
            this.bookSlider.BookOpenType = jallelix.BookReader3J.BookInfo.OpenType.LeftFirst;
            this.bookSlider.CauseExpose = false;
            this.bookSlider.GuideColor = System.Drawing.Color.Silver;
            this.bookSlider.GuideStyle = Reader3.R3BookSlider.ENGuideStyle.Down;
            this.bookSlider.GuideWidth = 2;
            this.bookSlider.Location = new System.Drawing.Point(72, 0);
            this.bookSlider.Maximum = 100;
            this.bookSlider.Minimum = 0;
            this.bookSlider.Name = "bookSlider";
            this.bookSlider.ProgressImageMode = false;
            this.bookSlider.Size = new System.Drawing.Size(412, 24);
            this.bookSlider.SliderBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(88)))), ((int)(((byte)(88)))));
            this.bookSlider.SliderForeColor = System.Drawing.Color.White;
            this.bookSlider.SliderHeight = 6;
            this.bookSlider.TabIndex = 42;
            this.bookSlider.TabStop = false;
            this.bookSlider.Value = 0;
            this.bookSlider.ViewMode = Reader3.Viewer.BookViewStyles.Dual;
            this.bookSlider.Click += new System.EventHandler(this.moveGroupPanel_Click);
            this.bookSlider.ValueMoving += new Reader3.R3BookSlider.ValueChangedEventHandler(this.bookSlider_ValueMoving);
            this.bookSlider.ValueChanged += new Reader3.R3BookSlider.ValueChangedEventHandler(this.bookSlider_ValueChanged);
            // 
            // pageInputBox
            // 
            this.pageInputBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pageInputBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pageInputBox.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(128)));
            this.pageInputBox.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.pageInputBox.Location = new System.Drawing.Point(490, 4);
            this.pageInputBox.MaxLength = 4;
            this.pageInputBox.Name = "pageInputBox";
            this.pageInputBox.Size = new System.Drawing.Size(38, 15);
            this.pageInputBox.TabIndex = 41;
            this.pageInputBox.Text = "";
            this.pageInputBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.pageInputBox.Visible = false;
            this.pageInputBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.pageInputBox_KeyPress);
            this.pageInputBox.Leave += new System.EventHandler(this.pageInputBox_Leave);
            // 
            // fusenButton
            // 
            this.fusenButton.Align = ImageButton.TextAlign.Left;
            this.fusenButton.AutoRepeatMode = false;
            this.fusenButton.Caption = "付";
            this.fusenButton.CauseExpose = false;
            this.fusenButton.ForeColor = System.Drawing.Color.Black;
            this.fusenButton.HoldTime = 500;
            this.fusenButton.Index = -1;
            this.fusenButton.Location = new System.Drawing.Point(24, 0);
            this.fusenButton.MarginLeft = 3;
            this.fusenButton.MarginTop = 3;
            this.fusenButton.Name = "fusenButton";
            this.fusenButton.OverlapIconVisible = false;
            this.fusenButton.PushAlternation = false;
            this.fusenButton.PushedLock = false;
            this.fusenButton.RepeatTime = 20;
            this.fusenButton.RightButtonEnable = false;
            this.fusenButton.Shadow = false;
            this.fusenButton.ShowText = false;
            this.fusenButton.Size = new System.Drawing.Size(24, 24);
            this.fusenButton.Status = ImageButton.ButtonImages.Normal;
            this.fusenButton.TabIndex = 39;
            this.fusenButton.TabStop = false;
            this.fusenButton.Tag = "BUTTON";
            this.fusenButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.fusenButton, "付箋を設定します。");
            this.fusenButton.VariableImageButton = false;
            this.fusenButton.Click += new System.EventHandler(this.fusenButton_Click);
            // 
            // sioriButton
            // 
            this.sioriButton.Align = ImageButton.TextAlign.Left;
            this.sioriButton.AutoRepeatMode = false;
            this.sioriButton.Caption = "栞";
            this.sioriButton.CauseExpose = false;
            this.sioriButton.ForeColor = System.Drawing.Color.Black;
            this.sioriButton.HoldTime = 500;
            this.sioriButton.Index = -1;
            this.sioriButton.Location = new System.Drawing.Point(48, 0);
            this.sioriButton.MarginLeft = 3;
            this.sioriButton.MarginTop = 3;
            this.sioriButton.Name = "sioriButton";
            this.sioriButton.OverlapIconVisible = false;
            this.sioriButton.PushAlternation = false;
            this.sioriButton.PushedLock = false;
            this.sioriButton.RepeatTime = 20;
            this.sioriButton.RightButtonEnable = false;
            this.sioriButton.Shadow = false;
            this.sioriButton.ShowText = false;
            this.sioriButton.Size = new System.Drawing.Size(24, 24);
            this.sioriButton.Status = ImageButton.ButtonImages.Normal;
            this.sioriButton.TabIndex = 38;
            this.sioriButton.TabStop = false;
            this.sioriButton.Tag = "BUTTON";
            this.sioriButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.sioriButton, "しおりを設定します。");
            this.sioriButton.VariableImageButton = false;
            this.sioriButton.Click += new System.EventHandler(this.sioriButton_Click);
            // 
            // jumpButton
            // 
            this.jumpButton.Align = ImageButton.TextAlign.Left;
            this.jumpButton.AutoRepeatMode = false;
            this.jumpButton.Caption = "J";
            this.jumpButton.CauseExpose = false;
            this.jumpButton.ForeColor = System.Drawing.Color.Black;
            this.jumpButton.HoldTime = 500;
            this.jumpButton.Index = -1;
            this.jumpButton.Location = new System.Drawing.Point(0, 0);
            this.jumpButton.MarginLeft = 4;
            this.jumpButton.MarginTop = 4;
            this.jumpButton.Name = "jumpButton";
            this.jumpButton.OverlapIconVisible = false;
            this.jumpButton.PushAlternation = false;
            this.jumpButton.PushedLock = false;
            this.jumpButton.RepeatTime = 20;
            this.jumpButton.RightButtonEnable = false;
            this.jumpButton.Shadow = false;
            this.jumpButton.ShowText = false;
            this.jumpButton.Size = new System.Drawing.Size(24, 24);
            this.jumpButton.Status = ImageButton.ButtonImages.Normal;
            this.jumpButton.TabIndex = 43;
            this.jumpButton.TabStop = false;
            this.jumpButton.Tag = "BUTTON";
            this.jumpButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.jumpButton, "目次へ移動します。");
            this.jumpButton.VariableImageButton = false;
            this.jumpButton.Click += new System.EventHandler(this.jumpButton_Click);
            // 
            // contextMenuToolBar
            // 
            this.contextMenuToolBar.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuChapterGroup,
            this.menuHistoryGroup,
            this.menuViewGroup,
            this.menuMoveGroup});
            // 
            // menuChapterGroup
            // 
            this.menuChapterGroup.Index = 0;
            this.menuChapterGroup.Text = "構成グループの表示";
            this.menuChapterGroup.Visible = false;
            this.menuChapterGroup.Click += new System.EventHandler(this.menuChapterGroup_Click);
            // 
            // menuHistoryGroup
            // 
            this.menuHistoryGroup.Index = 1;
            this.menuHistoryGroup.Text = "履歴グループの表示";
            this.menuHistoryGroup.Click += new System.EventHandler(this.menuHistoryGroup_Click);
            // 
            // menuViewGroup
            // 
            this.menuViewGroup.Index = 2;
            this.menuViewGroup.Text = "表示グループの表示";
            this.menuViewGroup.Click += new System.EventHandler(this.menuViewGroup_Click);
            // 
            // menuMoveGroup
            // 
            this.menuMoveGroup.Index = 3;
            this.menuMoveGroup.Text = "移動グループの表示";
            this.menuMoveGroup.Click += new System.EventHandler(this.menuMoveGroup_Click);
            // 
            // autoButton
            // 
            this.autoButton.Align = ImageButton.TextAlign.Left;
            this.autoButton.AutoRepeatMode = false;
            this.autoButton.Caption = "自";
            this.autoButton.CauseExpose = false;
            this.autoButton.ForeColor = System.Drawing.Color.Black;
            this.autoButton.HoldTime = 500;
            this.autoButton.Index = -1;
            this.autoButton.Location = new System.Drawing.Point(24, 0);
            this.autoButton.MarginLeft = 3;
            this.autoButton.MarginTop = 3;
            this.autoButton.Name = "autoButton";
            this.autoButton.OverlapIconVisible = false;
            this.autoButton.PushAlternation = true;
            this.autoButton.PushedLock = true;
            this.autoButton.RepeatTime = 20;
            this.autoButton.RightButtonEnable = false;
            this.autoButton.Shadow = false;
            this.autoButton.ShowText = false;
            this.autoButton.Size = new System.Drawing.Size(24, 24);
            this.autoButton.Status = ImageButton.ButtonImages.Normal;
            this.autoButton.TabIndex = 30;
            this.autoButton.TabStop = false;
            this.autoButton.Tag = "BUTTON";
            this.autoButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.autoButton, "自動でページを送ります。");
            this.autoButton.VariableImageButton = false;
            this.autoButton.Click += new System.EventHandler(this.autoButton_Click);
            // 
            // zoomUpButton
            // 
            this.zoomUpButton.Align = ImageButton.TextAlign.Left;
            this.zoomUpButton.AutoRepeatMode = false;
            this.zoomUpButton.Caption = "+";
            this.zoomUpButton.CauseExpose = false;
            this.zoomUpButton.ForeColor = System.Drawing.Color.Black;
            this.zoomUpButton.HoldTime = 500;
            this.zoomUpButton.Index = -1;
            this.zoomUpButton.Location = new System.Drawing.Point(120, 0);
            this.zoomUpButton.MarginLeft = 4;
            this.zoomUpButton.MarginTop = 4;
            this.zoomUpButton.Name = "zoomUpButton";
            this.zoomUpButton.OverlapIconVisible = false;
            this.zoomUpButton.PushAlternation = false;
            this.zoomUpButton.PushedLock = false;
            this.zoomUpButton.RepeatTime = 20;
            this.zoomUpButton.RightButtonEnable = false;
            this.zoomUpButton.Shadow = false;
            this.zoomUpButton.ShowText = false;
            this.zoomUpButton.Size = new System.Drawing.Size(24, 24);
            this.zoomUpButton.Status = ImageButton.ButtonImages.Normal;
            this.zoomUpButton.TabIndex = 35;
            this.zoomUpButton.TabStop = false;
            this.zoomUpButton.Tag = "BUTTON";
            this.zoomUpButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.zoomUpButton, "表示倍率を上げます。");
            this.zoomUpButton.VariableImageButton = false;
            this.zoomUpButton.Click += new System.EventHandler(this.zoomUpButton_Click);
            // 
            // maxSizeButton
            // 
            this.maxSizeButton.Align = ImageButton.TextAlign.Left;
            this.maxSizeButton.AutoRepeatMode = false;
            this.maxSizeButton.Caption = "大";
            this.maxSizeButton.CauseExpose = false;
            this.maxSizeButton.ForeColor = System.Drawing.Color.Black;
            this.maxSizeButton.HoldTime = 500;
            this.maxSizeButton.Index = -1;
            this.maxSizeButton.Location = new System.Drawing.Point(96, 0);
            this.maxSizeButton.MarginLeft = 2;
            this.maxSizeButton.MarginTop = 2;
            this.maxSizeButton.Name = "maxSizeButton";
            this.maxSizeButton.OverlapIconVisible = false;
            this.maxSizeButton.PushAlternation = false;
            this.maxSizeButton.PushedLock = false;
            this.maxSizeButton.RepeatTime = 20;
            this.maxSizeButton.RightButtonEnable = false;
            this.maxSizeButton.Shadow = false;
            this.maxSizeButton.ShowText = false;
            this.maxSizeButton.Size = new System.Drawing.Size(24, 24);
            this.maxSizeButton.Status = ImageButton.ButtonImages.Normal;
            this.maxSizeButton.TabIndex = 33;
            this.maxSizeButton.TabStop = false;
            this.maxSizeButton.Tag = "BUTTON";
            this.maxSizeButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.maxSizeButton, "最大表示にします。");
            this.maxSizeButton.VariableImageButton = false;
            this.maxSizeButton.Click += new System.EventHandler(this.maxSizeButton_Click);
            // 
            // zoomDownButton
            // 
            this.zoomDownButton.Align = ImageButton.TextAlign.Left;
            this.zoomDownButton.AutoRepeatMode = false;
            this.zoomDownButton.Caption = "-";
            this.zoomDownButton.CauseExpose = false;
            this.zoomDownButton.ForeColor = System.Drawing.Color.Black;
            this.zoomDownButton.HoldTime = 500;
            this.zoomDownButton.Index = -1;
            this.zoomDownButton.Location = new System.Drawing.Point(144, 0);
            this.zoomDownButton.MarginLeft = 4;
            this.zoomDownButton.MarginTop = 4;
            this.zoomDownButton.Name = "zoomDownButton";
            this.zoomDownButton.OverlapIconVisible = false;
            this.zoomDownButton.PushAlternation = false;
            this.zoomDownButton.PushedLock = false;
            this.zoomDownButton.RepeatTime = 20;
            this.zoomDownButton.RightButtonEnable = false;
            this.zoomDownButton.Shadow = false;
            this.zoomDownButton.ShowText = false;
            this.zoomDownButton.Size = new System.Drawing.Size(24, 24);
            this.zoomDownButton.Status = ImageButton.ButtonImages.Normal;
            this.zoomDownButton.TabIndex = 34;
            this.zoomDownButton.TabStop = false;
            this.zoomDownButton.Tag = "BUTTON";
            this.zoomDownButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.zoomDownButton, "表示倍率を下げます。");
            this.zoomDownButton.VariableImageButton = false;
            this.zoomDownButton.Click += new System.EventHandler(this.zoomDownButton_Click);
            // 
            // prevButton
            // 
            this.prevButton.Align = ImageButton.TextAlign.Left;
            this.prevButton.AutoRepeatMode = false;
            this.prevButton.Caption = "前";
            this.prevButton.CauseExpose = false;
            this.prevButton.ForeColor = System.Drawing.Color.Black;
            this.prevButton.HoldTime = 500;
            this.prevButton.Index = -1;
            this.prevButton.Location = new System.Drawing.Point(8, 0);
            this.prevButton.MarginLeft = 3;
            this.prevButton.MarginTop = 3;
            this.prevButton.Name = "prevButton";
            this.prevButton.OverlapIconVisible = false;
            this.prevButton.PushAlternation = false;
            this.prevButton.PushedLock = false;
            this.prevButton.RepeatTime = 20;
            this.prevButton.RightButtonEnable = false;
            this.prevButton.Shadow = false;
            this.prevButton.ShowText = false;
            this.prevButton.Size = new System.Drawing.Size(24, 24);
            this.prevButton.Status = ImageButton.ButtonImages.Normal;
            this.prevButton.TabIndex = 39;
            this.prevButton.TabStop = false;
            this.prevButton.Tag = "BUTTON";
            this.prevButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.prevButton, "操作を戻します。");
            this.prevButton.VariableImageButton = false;
            this.prevButton.Click += new System.EventHandler(this.prevButton_Click);
            // 
            // nextButton
            // 
            this.nextButton.Align = ImageButton.TextAlign.Left;
            this.nextButton.AutoRepeatMode = false;
            this.nextButton.Caption = "次";
            this.nextButton.CauseExpose = false;
            this.nextButton.ForeColor = System.Drawing.Color.Black;
            this.nextButton.HoldTime = 500;
            this.nextButton.Index = -1;
            this.nextButton.Location = new System.Drawing.Point(32, 0);
            this.nextButton.MarginLeft = 3;
            this.nextButton.MarginTop = 3;
            this.nextButton.Name = "nextButton";
            this.nextButton.OverlapIconVisible = false;
            this.nextButton.PushAlternation = false;
            this.nextButton.PushedLock = false;
            this.nextButton.RepeatTime = 20;
            this.nextButton.RightButtonEnable = false;
            this.nextButton.Shadow = false;
            this.nextButton.ShowText = false;
            this.nextButton.Size = new System.Drawing.Size(24, 24);
            this.nextButton.Status = ImageButton.ButtonImages.Normal;
            this.nextButton.TabIndex = 40;
            this.nextButton.TabStop = false;
            this.nextButton.Tag = "BUTTON";
            this.nextButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.nextButton, "操作を進めます。");
            this.nextButton.VariableImageButton = false;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // envButton
            // 
            this.envButton.Align = ImageButton.TextAlign.Left;
            this.envButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.envButton.AutoRepeatMode = false;
            this.envButton.Caption = "環";
            this.envButton.CauseExpose = false;
            this.envButton.ForeColor = System.Drawing.Color.Black;
            this.envButton.HoldTime = 500;
            this.envButton.Index = -1;
            this.envButton.Location = new System.Drawing.Point(707, 0);
            this.envButton.MarginLeft = 3;
            this.envButton.MarginTop = 3;
            this.envButton.Name = "envButton";
            this.envButton.OverlapIconVisible = false;
            this.envButton.PushAlternation = false;
            this.envButton.PushedLock = false;
            this.envButton.RepeatTime = 20;
            this.envButton.RightButtonEnable = false;
            this.envButton.Shadow = false;
            this.envButton.ShowText = false;
            this.envButton.Size = new System.Drawing.Size(24, 24);
            this.envButton.Status = ImageButton.ButtonImages.Normal;
            this.envButton.TabIndex = 41;
            this.envButton.TabStop = false;
            this.envButton.Tag = "BUTTON";
            this.envButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.envButton, "環境設定を行います。");
            this.envButton.VariableImageButton = false;
            this.envButton.Click += new System.EventHandler(this.envButton_Click);
            // 
            // helpButton
            // 
            this.helpButton.Align = ImageButton.TextAlign.Left;
            this.helpButton.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.helpButton.AutoRepeatMode = false;
            this.helpButton.Caption = "?";
            this.helpButton.CauseExpose = false;
            this.helpButton.ForeColor = System.Drawing.Color.Black;
            this.helpButton.HoldTime = 500;
            this.helpButton.Index = -1;
            this.helpButton.Location = new System.Drawing.Point(731, 0);
            this.helpButton.MarginLeft = 4;
            this.helpButton.MarginTop = 4;
            this.helpButton.Name = "helpButton";
            this.helpButton.OverlapIconVisible = false;
            this.helpButton.PushAlternation = false;
            this.helpButton.PushedLock = false;
            this.helpButton.RepeatTime = 20;
            this.helpButton.RightButtonEnable = false;
            this.helpButton.Shadow = false;
            this.helpButton.ShowText = false;
            this.helpButton.Size = new System.Drawing.Size(24, 24);
            this.helpButton.Status = ImageButton.ButtonImages.Normal;
            this.helpButton.TabIndex = 42;
            this.helpButton.TabStop = false;
            this.helpButton.Tag = "BUTTON";
            this.helpButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.helpButton, "ヘルプを表示します。");
            this.helpButton.VariableImageButton = false;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // closeButtonSub
            // 
            this.closeButtonSub.Align = ImageButton.TextAlign.Center;
            this.closeButtonSub.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.closeButtonSub.AutoRepeatMode = false;
            this.closeButtonSub.Caption = "×";
            this.closeButtonSub.CauseExpose = false;
            this.closeButtonSub.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.closeButtonSub.ForeColor = System.Drawing.Color.Black;
            this.closeButtonSub.HoldTime = 500;
            this.closeButtonSub.Index = 0;
            this.closeButtonSub.Location = new System.Drawing.Point(300, 0);
            this.closeButtonSub.MarginLeft = 4;
            this.closeButtonSub.MarginTop = 4;
            this.closeButtonSub.Name = "closeButtonSub";
            this.closeButtonSub.OverlapIconVisible = false;
            this.closeButtonSub.PushAlternation = false;
            this.closeButtonSub.PushedLock = false;
            this.closeButtonSub.RepeatTime = 20;
            this.closeButtonSub.RightButtonEnable = false;
            this.closeButtonSub.Shadow = false;
            this.closeButtonSub.ShowText = false;
            this.closeButtonSub.Size = new System.Drawing.Size(24, 24);
            this.closeButtonSub.Status = ImageButton.ButtonImages.Normal;
            this.closeButtonSub.TabIndex = 15;
            this.closeButtonSub.TabStop = false;
            this.closeButtonSub.Tag = "BUTTON";
            this.closeButtonSub.TagText = "";
            this.viewerToolTip.SetToolTip(this.closeButtonSub, "読書画面を閉じます。");
            this.closeButtonSub.VariableImageButton = false;
            this.closeButtonSub.Visible = false;
            this.closeButtonSub.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // winSizeButtonSub
            // 
            this.winSizeButtonSub.Align = ImageButton.TextAlign.Center;
            this.winSizeButtonSub.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.winSizeButtonSub.AutoRepeatMode = false;
            this.winSizeButtonSub.Caption = "□";
            this.winSizeButtonSub.CauseExpose = false;
            this.winSizeButtonSub.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.winSizeButtonSub.ForeColor = System.Drawing.Color.Black;
            this.winSizeButtonSub.HoldTime = 500;
            this.winSizeButtonSub.Index = 0;
            this.winSizeButtonSub.Location = new System.Drawing.Point(276, 0);
            this.winSizeButtonSub.MarginLeft = 2;
            this.winSizeButtonSub.MarginTop = 4;
            this.winSizeButtonSub.Name = "winSizeButtonSub";
            this.winSizeButtonSub.OverlapIconVisible = false;
            this.winSizeButtonSub.PushAlternation = false;
            this.winSizeButtonSub.PushedLock = false;
            this.winSizeButtonSub.RepeatTime = 20;
            this.winSizeButtonSub.RightButtonEnable = false;
            this.winSizeButtonSub.Shadow = false;
            this.winSizeButtonSub.ShowText = false;
            this.winSizeButtonSub.Size = new System.Drawing.Size(24, 24);
            this.winSizeButtonSub.Status = ImageButton.ButtonImages.Normal;
            this.winSizeButtonSub.TabIndex = 16;
            this.winSizeButtonSub.TabStop = false;
            this.winSizeButtonSub.Tag = "BUTTON";
            this.winSizeButtonSub.TagText = "";
            this.viewerToolTip.SetToolTip(this.winSizeButtonSub, "ウインドウを最大化します。");
            this.winSizeButtonSub.VariableImageButton = false;
            this.winSizeButtonSub.Click += new System.EventHandler(this.WinSizeButton_Click);
            // 
            // minButtonSub
            // 
            this.minButtonSub.Align = ImageButton.TextAlign.Center;
            this.minButtonSub.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.minButtonSub.AutoRepeatMode = false;
            this.minButtonSub.Caption = "_";
            this.minButtonSub.CauseExpose = false;
            this.minButtonSub.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.minButtonSub.ForeColor = System.Drawing.Color.Black;
            this.minButtonSub.HoldTime = 500;
            this.minButtonSub.Index = 0;
            this.minButtonSub.Location = new System.Drawing.Point(252, 0);
            this.minButtonSub.MarginLeft = 0;
            this.minButtonSub.MarginTop = 4;
            this.minButtonSub.Name = "minButtonSub";
            this.minButtonSub.OverlapIconVisible = false;
            this.minButtonSub.PushAlternation = false;
            this.minButtonSub.PushedLock = false;
            this.minButtonSub.RepeatTime = 20;
            this.minButtonSub.RightButtonEnable = false;
            this.minButtonSub.Shadow = false;
            this.minButtonSub.ShowText = false;
            this.minButtonSub.Size = new System.Drawing.Size(24, 24);
            this.minButtonSub.Status = ImageButton.ButtonImages.Normal;
            this.minButtonSub.TabIndex = 17;
            this.minButtonSub.TabStop = false;
            this.minButtonSub.Tag = "BUTTON";
            this.minButtonSub.TagText = "";
            this.viewerToolTip.SetToolTip(this.minButtonSub, "ウインドウを最小化します。");
            this.minButtonSub.VariableImageButton = false;
            this.minButtonSub.Visible = false;
            this.minButtonSub.Click += new System.EventHandler(this.MinButton_Click);
            // 
            // zoomButton
            // 
            this.zoomButton.Align = ImageButton.TextAlign.Left;
            this.zoomButton.AutoRepeatMode = false;
            this.zoomButton.Caption = "Z";
            this.zoomButton.CauseExpose = false;
            this.zoomButton.ForeColor = System.Drawing.Color.Black;
            this.zoomButton.HoldTime = 500;
            this.zoomButton.Index = -1;
            this.zoomButton.Location = new System.Drawing.Point(168, 0);
            this.zoomButton.MarginLeft = 4;
            this.zoomButton.MarginTop = 4;
            this.zoomButton.Name = "zoomButton";
            this.zoomButton.OverlapIconVisible = false;
            this.zoomButton.PushAlternation = false;
            this.zoomButton.PushedLock = false;
            this.zoomButton.RepeatTime = 20;
            this.zoomButton.RightButtonEnable = false;
            this.zoomButton.Shadow = false;
            this.zoomButton.ShowText = false;
            this.zoomButton.Size = new System.Drawing.Size(24, 24);
            this.zoomButton.Status = ImageButton.ButtonImages.Normal;
            this.zoomButton.TabIndex = 44;
            this.zoomButton.TabStop = false;
            this.zoomButton.Tag = "BUTTON";
            this.zoomButton.TagText = "";
            this.viewerToolTip.SetToolTip(this.zoomButton, "表示倍率を選びます。");
            this.zoomButton.VariableImageButton = false;
            this.zoomButton.MouseDown += new System.Windows.Forms.MouseEventHandler(this.zoomButton_MouseDown);
            // 
            // helpButtonSub
            // 
            this.helpButtonSub.Align = ImageButton.TextAlign.Left;
            this.helpButtonSub.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.helpButtonSub.AutoRepeatMode = false;
            this.helpButtonSub.Caption = "?";
            this.helpButtonSub.CauseExpose = false;
            this.helpButtonSub.ForeColor = System.Drawing.Color.Black;
            this.helpButtonSub.HoldTime = 500;
            this.helpButtonSub.Index = -1;
            this.helpButtonSub.Location = new System.Drawing.Point(228, 0);
            this.helpButtonSub.MarginLeft = 4;
            this.helpButtonSub.MarginTop = 4;
            this.helpButtonSub.Name = "helpButtonSub";
            this.helpButtonSub.OverlapIconVisible = false;
            this.helpButtonSub.PushAlternation = false;
            this.helpButtonSub.PushedLock = false;
            this.helpButtonSub.RepeatTime = 20;
            this.helpButtonSub.RightButtonEnable = false;
            this.helpButtonSub.Shadow = false;
            this.helpButtonSub.ShowText = false;
            this.helpButtonSub.Size = new System.Drawing.Size(24, 24);
            this.helpButtonSub.Status = ImageButton.ButtonImages.Normal;
            this.helpButtonSub.TabIndex = 43;
            this.helpButtonSub.TabStop = false;
            this.helpButtonSub.Tag = "BUTTON";
            this.helpButtonSub.TagText = "";
            this.viewerToolTip.SetToolTip(this.helpButtonSub, "ヘルプを表示します。");
            this.helpButtonSub.VariableImageButton = false;
            this.helpButtonSub.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // envButtonSub
            // 
            this.envButtonSub.Align = ImageButton.TextAlign.Left;
            this.envButtonSub.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.envButtonSub.AutoRepeatMode = false;
            this.envButtonSub.Caption = "環";
            this.envButtonSub.CauseExpose = false;
            this.envButtonSub.ForeColor = System.Drawing.Color.Black;
            this.envButtonSub.HoldTime = 500;
            this.envButtonSub.Index = -1;
            this.envButtonSub.Location = new System.Drawing.Point(204, 0);
            this.envButtonSub.MarginLeft = 3;
            this.envButtonSub.MarginTop = 3;
            this.envButtonSub.Name = "envButtonSub";
            this.envButtonSub.OverlapIconVisible = false;
            this.envButtonSub.PushAlternation = false;
            this.envButtonSub.PushedLock = false;
            this.envButtonSub.RepeatTime = 20;
            this.envButtonSub.RightButtonEnable = false;
            this.envButtonSub.Shadow = false;
            this.envButtonSub.ShowText = false;
            this.envButtonSub.Size = new System.Drawing.Size(24, 24);
            this.envButtonSub.Status = ImageButton.ButtonImages.Normal;
            this.envButtonSub.TabIndex = 44;
            this.envButtonSub.TabStop = false;
            this.envButtonSub.Tag = "BUTTON";
            this.envButtonSub.TagText = "";
            this.viewerToolTip.SetToolTip(this.envButtonSub, "環境設定を行います。");
            this.envButtonSub.VariableImageButton = false;
            this.envButtonSub.Click += new System.EventHandler(this.envButton_Click);
            // 
            // bookShelfButtonSub
            // 
            this.bookShelfButtonSub.Align = ImageButton.TextAlign.Left;
            this.bookShelfButtonSub.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.bookShelfButtonSub.AutoRepeatMode = false;
            this.bookShelfButtonSub.Caption = "棚";
            this.bookShelfButtonSub.CauseExpose = false;
            this.bookShelfButtonSub.Cursor = System.Windows.Forms.Cursors.Default;
            this.bookShelfButtonSub.HoldTime = 500;
            this.bookShelfButtonSub.Index = -1;
            this.bookShelfButtonSub.Location = new System.Drawing.Point(180, 0);
            this.bookShelfButtonSub.MarginLeft = 2;
            this.bookShelfButtonSub.MarginTop = 2;
            this.bookShelfButtonSub.Name = "bookShelfButtonSub";
            this.bookShelfButtonSub.OverlapIconVisible = false;
            this.bookShelfButtonSub.PushAlternation = false;
            this.bookShelfButtonSub.PushedLock = false;
            this.bookShelfButtonSub.RepeatTime = 20;
            this.bookShelfButtonSub.RightButtonEnable = false;
            this.bookShelfButtonSub.Shadow = false;
            this.bookShelfButtonSub.ShowText = false;
            this.bookShelfButtonSub.Size = new System.Drawing.Size(24, 24);
            this.bookShelfButtonSub.Status = ImageButton.ButtonImages.Normal;
            this.bookShelfButtonSub.TabIndex = 45;
            this.bookShelfButtonSub.TabStop = false;
            this.bookShelfButtonSub.Tag = "BUTTON";
            this.bookShelfButtonSub.TagText = "";
            this.viewerToolTip.SetToolTip(this.bookShelfButtonSub, "ライブラリを表示します。");
            this.bookShelfButtonSub.VariableImageButton = false;
            this.bookShelfButtonSub.Click += new System.EventHandler(this.BookShelfButton_Click);
            // 
            // imageButtonBaloonDispMode
            // 
            this.imageButtonBaloonDispMode.Align = ImageButton.TextAlign.Left;
            this.imageButtonBaloonDispMode.AutoRepeatMode = false;
            this.imageButtonBaloonDispMode.Caption = "翻";
            this.imageButtonBaloonDispMode.CauseExpose = false;
            this.imageButtonBaloonDispMode.Font = new System.Drawing.Font("NSimSun", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(128)));
            this.imageButtonBaloonDispMode.ForeColor = System.Drawing.Color.Black;
            this.imageButtonBaloonDispMode.HoldTime = 500;
            this.imageButtonBaloonDispMode.Index = -1;
            this.imageButtonBaloonDispMode.Location = new System.Drawing.Point(216, 0);
            this.imageButtonBaloonDispMode.MarginLeft = 4;
            this.imageButtonBaloonDispMode.MarginTop = 4;
            this.imageButtonBaloonDispMode.Name = "imageButtonBaloonDispMode";
            this.imageButtonBaloonDispMode.OverlapIconVisible = false;
            this.imageButtonBaloonDispMode.PushAlternation = false;
            this.imageButtonBaloonDispMode.PushedLock = false;
            this.imageButtonBaloonDispMode.RepeatTime = 20;
            this.imageButtonBaloonDispMode.RightButtonEnable = false;
            this.imageButtonBaloonDispMode.Shadow = false;
            this.imageButtonBaloonDispMode.ShowText = false;
            this.imageButtonBaloonDispMode.Size = new System.Drawing.Size(24, 24);
            this.imageButtonBaloonDispMode.Status = ImageButton.ButtonImages.Normal;
            this.imageButtonBaloonDispMode.TabIndex = 45;
            this.imageButtonBaloonDispMode.TabStop = false;
            this.imageButtonBaloonDispMode.Tag = "BUTTON";
            this.imageButtonBaloonDispMode.TagText = "";
            this.viewerToolTip.SetToolTip(this.imageButtonBaloonDispMode, "翻訳文の表示モードの切り替え");
            this.imageButtonBaloonDispMode.VariableImageButton = false;
            this.imageButtonBaloonDispMode.Visible = false;
            this.imageButtonBaloonDispMode.Click += new System.EventHandler(this.imageButtonBaloonDispMode_Click);
            // 
            // imageButtonShopSub
            // 
            this.imageButtonShopSub.Align = ImageButton.TextAlign.Left;
            this.imageButtonShopSub.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.imageButtonShopSub.AutoRepeatMode = false;
            this.imageButtonShopSub.Caption = "店";
            this.imageButtonShopSub.CauseExpose = false;
            this.imageButtonShopSub.Cursor = System.Windows.Forms.Cursors.Default;
            this.imageButtonShopSub.HoldTime = 500;
            this.imageButtonShopSub.Index = -1;
            this.imageButtonShopSub.Location = new System.Drawing.Point(156, 0);
            this.imageButtonShopSub.MarginLeft = 2;
            this.imageButtonShopSub.MarginTop = 2;
            this.imageButtonShopSub.Name = "imageButtonShopSub";
            this.imageButtonShopSub.OverlapIconVisible = false;
            this.imageButtonShopSub.PushAlternation = false;
            this.imageButtonShopSub.PushedLock = false;
            this.imageButtonShopSub.RepeatTime = 20;
            this.imageButtonShopSub.RightButtonEnable = false;
            this.imageButtonShopSub.Shadow = false;
            this.imageButtonShopSub.ShowText = false;
            this.imageButtonShopSub.Size = new System.Drawing.Size(24, 24);
            this.imageButtonShopSub.Status = ImageButton.ButtonImages.Normal;
            this.imageButtonShopSub.TabIndex = 46;
            this.imageButtonShopSub.TabStop = false;
            this.imageButtonShopSub.Tag = "BUTTON";
            this.imageButtonShopSub.TagText = "";
            this.viewerToolTip.SetToolTip(this.imageButtonShopSub, "ショップを表示します。");
            this.imageButtonShopSub.VariableImageButton = false;
            this.imageButtonShopSub.Click += new System.EventHandler(this.imageButtonShop_Click);
            // 
            // imageButtonShop
            // 
            this.imageButtonShop.Align = ImageButton.TextAlign.Left;
            this.imageButtonShop.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.imageButtonShop.AutoRepeatMode = false;
            this.imageButtonShop.Caption = "店";
            this.imageButtonShop.CauseExpose = false;
            this.imageButtonShop.Cursor = System.Windows.Forms.Cursors.Hand;
            this.imageButtonShop.HoldTime = 500;
            this.imageButtonShop.Index = -1;
            this.imageButtonShop.Location = new System.Drawing.Point(659, 0);
            this.imageButtonShop.MarginLeft = 2;
            this.imageButtonShop.MarginTop = 2;
            this.imageButtonShop.Name = "imageButtonShop";
            this.imageButtonShop.OverlapIconVisible = false;
            this.imageButtonShop.PushAlternation = false;
            this.imageButtonShop.PushedLock = false;
            this.imageButtonShop.RepeatTime = 20;
            this.imageButtonShop.RightButtonEnable = false;
            this.imageButtonShop.Shadow = false;
            this.imageButtonShop.ShowText = false;
            this.imageButtonShop.Size = new System.Drawing.Size(24, 24);
            this.imageButtonShop.Status = ImageButton.ButtonImages.Normal;
            this.imageButtonShop.TabIndex = 59;
            this.imageButtonShop.TabStop = false;
            this.imageButtonShop.Tag = "BUTTON";
            this.imageButtonShop.TagText = "";
            this.imageButtonShop.VariableImageButton = false;
            this.imageButtonShop.Click += new System.EventHandler(this.imageButtonShop_Click);
            // 
            // autoViewTimer
            // 
            this.autoViewTimer.Interval = 2000;
            this.autoViewTimer.Tick += new System.EventHandler(this.autoViewTimer_Tick);
            // 
            // chapterGroupPanel
            // 
            this.chapterGroupPanel.BackColor = System.Drawing.Color.White;
            this.chapterGroupPanel.BackgroundOnly = false;
            this.chapterGroupPanel.CauseExpose = false;
            this.chapterGroupPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.chapterGroupPanel.Location = new System.Drawing.Point(216, 0);
            this.chapterGroupPanel.Name = "chapterGroupPanel";
            this.chapterGroupPanel.SelectColor = System.Drawing.Color.Black;
            this.chapterGroupPanel.Selected = false;
            this.chapterGroupPanel.Size = new System.Drawing.Size(24, 24);
            this.chapterGroupPanel.TabIndex = 43;
            this.chapterGroupPanel.Tag = "0";
            this.chapterGroupPanel.UseBaseBackground = true;
            this.chapterGroupPanel.Visible = false;
            this.chapterGroupPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            this.chapterGroupPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseUp);
            this.chapterGroupPanel.MouseEnter += new System.EventHandler(this.chapterGroupPanel_MouseEnter);
            this.chapterGroupPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseMove);
            this.chapterGroupPanel.MouseLeave += new System.EventHandler(this.chapterGroupPanel_MouseLeave);
            this.chapterGroupPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseDown);
            // 
            // historyGroupPanel
            // 
            this.historyGroupPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.historyGroupPanel.BackColor = System.Drawing.Color.White;
            this.historyGroupPanel.BackgroundOnly = false;
            this.historyGroupPanel.CauseExpose = false;
            this.historyGroupPanel.Controls.Add(this.prevButton);
            this.historyGroupPanel.Controls.Add(this.nextButton);
            this.historyGroupPanel.Cursor = System.Windows.Forms.Cursors.NoMove2D;
            this.historyGroupPanel.Location = new System.Drawing.Point(595, 0);
            this.historyGroupPanel.Name = "historyGroupPanel";
            this.historyGroupPanel.SelectColor = System.Drawing.Color.Black;
            this.historyGroupPanel.Selected = false;
            this.historyGroupPanel.Size = new System.Drawing.Size(64, 24);
            this.historyGroupPanel.TabIndex = 44;
            this.historyGroupPanel.Tag = "1";
            this.historyGroupPanel.UseBaseBackground = true;
            this.historyGroupPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            this.historyGroupPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseUp);
            this.historyGroupPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseMove);
            this.historyGroupPanel.MouseLeave += new System.EventHandler(this.chapterGroupPanel_MouseLeave);
            this.historyGroupPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseDown);
            // 
            // viewGroupPanel
            // 
            this.viewGroupPanel.BackColor = System.Drawing.Color.White;
            this.viewGroupPanel.BackgroundOnly = false;
            this.viewGroupPanel.CauseExpose = false;
            this.viewGroupPanel.Controls.Add(this.imageButtonBaloonDispMode);
            this.viewGroupPanel.Controls.Add(this.zoomButton);
            this.viewGroupPanel.Controls.Add(this.zoomDownButton);
            this.viewGroupPanel.Controls.Add(this.zoomUpButton);
            this.viewGroupPanel.Controls.Add(this.maxSizeButton);
            this.viewGroupPanel.Controls.Add(this.PageStyleButton);
            this.viewGroupPanel.Controls.Add(this.pickerButton);
            this.viewGroupPanel.Controls.Add(this.LeftPageButton);
            this.viewGroupPanel.Controls.Add(this.autoButton);
            this.viewGroupPanel.Controls.Add(this.RightPageButton);
            this.viewGroupPanel.Cursor = System.Windows.Forms.Cursors.NoMove2D;
            this.viewGroupPanel.Location = new System.Drawing.Point(8, 26);
            this.viewGroupPanel.Name = "viewGroupPanel";
            this.viewGroupPanel.SelectColor = System.Drawing.Color.Black;
            this.viewGroupPanel.Selected = false;
            this.viewGroupPanel.Size = new System.Drawing.Size(240, 24);
            this.viewGroupPanel.TabIndex = 45;
            this.viewGroupPanel.Tag = "2";
            this.viewGroupPanel.UseBaseBackground = true;
            this.viewGroupPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            this.viewGroupPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseUp);
            this.viewGroupPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseMove);
            this.viewGroupPanel.MouseLeave += new System.EventHandler(this.chapterGroupPanel_MouseLeave);
            this.viewGroupPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.chapterGroupPanel_MouseDown);
            // 
            // imagePanelDummy
            // 
            this.imagePanelDummy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.imagePanelDummy.BackgroundOnly = false;
            this.imagePanelDummy.CauseExpose = false;
            this.imagePanelDummy.Controls.Add(this.imageButtonShopSub);
            this.imagePanelDummy.Controls.Add(this.bookShelfButtonSub);
            this.imagePanelDummy.Controls.Add(this.envButtonSub);
            this.imagePanelDummy.Controls.Add(this.helpButtonSub);
            this.imagePanelDummy.Controls.Add(this.minButtonSub);
            this.imagePanelDummy.Controls.Add(this.winSizeButtonSub);
            this.imagePanelDummy.Controls.Add(this.closeButtonSub);
            this.imagePanelDummy.Cursor = System.Windows.Forms.Cursors.Default;
            this.imagePanelDummy.Location = new System.Drawing.Point(64, 0);
            this.imagePanelDummy.Name = "imagePanelDummy";
            this.imagePanelDummy.SelectColor = System.Drawing.Color.Black;
            this.imagePanelDummy.Selected = false;
            this.imagePanelDummy.Size = new System.Drawing.Size(332, 24);
            this.imagePanelDummy.TabIndex = 46;
            this.imagePanelDummy.UseBaseBackground = true;
            this.imagePanelDummy.Visible = false;
            this.imagePanelDummy.Click += new System.EventHandler(this.moveGroupPanel_Click);
            // 
            // wsLTPanel
            // 
            this.wsLTPanel.BackColor = System.Drawing.Color.White;
            this.wsLTPanel.BackgroundOnly = true;
            this.wsLTPanel.CauseExpose = false;
            this.wsLTPanel.Location = new System.Drawing.Point(0, 49);
            this.wsLTPanel.Name = "wsLTPanel";
            this.wsLTPanel.SelectColor = System.Drawing.Color.Black;
            this.wsLTPanel.Selected = false;
            this.wsLTPanel.Size = new System.Drawing.Size(24, 24);
            this.wsLTPanel.TabIndex = 50;
            this.wsLTPanel.UseBaseBackground = true;
            this.wsLTPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            // 
            // wsTPanel
            // 
            this.wsTPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.wsTPanel.BackColor = System.Drawing.Color.White;
            this.wsTPanel.BackgroundOnly = true;
            this.wsTPanel.CauseExpose = false;
            this.wsTPanel.Location = new System.Drawing.Point(24, 49);
            this.wsTPanel.Name = "wsTPanel";
            this.wsTPanel.SelectColor = System.Drawing.Color.Black;
            this.wsTPanel.Selected = false;
            this.wsTPanel.Size = new System.Drawing.Size(784, 24);
            this.wsTPanel.TabIndex = 51;
            this.wsTPanel.UseBaseBackground = true;
            this.wsTPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            // 
            // wsRTPanel
            // 
            this.wsRTPanel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.wsRTPanel.BackColor = System.Drawing.Color.White;
            this.wsRTPanel.BackgroundOnly = true;
            this.wsRTPanel.CauseExpose = false;
            this.wsRTPanel.Location = new System.Drawing.Point(808, 49);
            this.wsRTPanel.Name = "wsRTPanel";
            this.wsRTPanel.SelectColor = System.Drawing.Color.Black;
            this.wsRTPanel.Selected = false;
            this.wsRTPanel.Size = new System.Drawing.Size(24, 24);
            this.wsRTPanel.TabIndex = 52;
            this.wsRTPanel.UseBaseBackground = true;
            this.wsRTPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            // 
            // wsLPanel
            // 
            this.wsLPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.wsLPanel.BackColor = System.Drawing.Color.White;
            this.wsLPanel.BackgroundOnly = true;
            this.wsLPanel.CauseExpose = false;
            this.wsLPanel.Location = new System.Drawing.Point(0, 73);
            this.wsLPanel.Name = "wsLPanel";
            this.wsLPanel.SelectColor = System.Drawing.Color.Black;
            this.wsLPanel.Selected = false;
            this.wsLPanel.Size = new System.Drawing.Size(24, 233);
            this.wsLPanel.TabIndex = 53;
            this.wsLPanel.UseBaseBackground = true;
            this.wsLPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            // 
            // wsRPanel
            // 
            this.wsRPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.wsRPanel.BackColor = System.Drawing.Color.White;
            this.wsRPanel.BackgroundOnly = true;
            this.wsRPanel.CauseExpose = false;
            this.wsRPanel.Location = new System.Drawing.Point(808, 73);
            this.wsRPanel.Name = "wsRPanel";
            this.wsRPanel.SelectColor = System.Drawing.Color.Black;
            this.wsRPanel.Selected = false;
            this.wsRPanel.Size = new System.Drawing.Size(24, 233);
            this.wsRPanel.TabIndex = 54;
            this.wsRPanel.UseBaseBackground = true;
            this.wsRPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            // 
            // wsLBPanel
            // 
            this.wsLBPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.wsLBPanel.BackColor = System.Drawing.Color.White;
            this.wsLBPanel.BackgroundOnly = true;
            this.wsLBPanel.CauseExpose = false;
            this.wsLBPanel.Location = new System.Drawing.Point(0, 306);
            this.wsLBPanel.Name = "wsLBPanel";
            this.wsLBPanel.SelectColor = System.Drawing.Color.Black;
            this.wsLBPanel.Selected = false;
            this.wsLBPanel.Size = new System.Drawing.Size(24, 24);
            this.wsLBPanel.TabIndex = 55;
            this.wsLBPanel.UseBaseBackground = true;
            this.wsLBPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            // 
            // wsRBPanel
            // 
            this.wsRBPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.wsRBPanel.BackColor = System.Drawing.Color.White;
            this.wsRBPanel.BackgroundOnly = true;
            this.wsRBPanel.CauseExpose = false;
            this.wsRBPanel.Location = new System.Drawing.Point(808, 306);
            this.wsRBPanel.Name = "wsRBPanel";
            this.wsRBPanel.SelectColor = System.Drawing.Color.Black;
            this.wsRBPanel.Selected = false;
            this.wsRBPanel.Size = new System.Drawing.Size(24, 24);
            this.wsRBPanel.TabIndex = 56;
            this.wsRBPanel.UseBaseBackground = true;
            this.wsRBPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            // 
            // wsBPanel
            // 
            this.wsBPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.wsBPanel.BackColor = System.Drawing.Color.White;
            this.wsBPanel.BackgroundOnly = true;
            this.wsBPanel.CauseExpose = false;
            this.wsBPanel.Location = new System.Drawing.Point(24, 306);
            this.wsBPanel.Name = "wsBPanel";
            this.wsBPanel.SelectColor = System.Drawing.Color.Black;
            this.wsBPanel.Selected = false;
            this.wsBPanel.Size = new System.Drawing.Size(784, 24);
            this.wsBPanel.TabIndex = 57;
            this.wsBPanel.UseBaseBackground = true;
            this.wsBPanel.Click += new System.EventHandler(this.moveGroupPanel_Click);
            // 
            // imagePanelSplit
            // 
            this.imagePanelSplit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.imagePanelSplit.BackColor = System.Drawing.Color.White;
            this.imagePanelSplit.BackgroundOnly = true;
            this.imagePanelSplit.CauseExpose = false;
            this.imagePanelSplit.Location = new System.Drawing.Point(0, 24);
            this.imagePanelSplit.Name = "imagePanelSplit";
            this.imagePanelSplit.SelectColor = System.Drawing.Color.Black;
            this.imagePanelSplit.Selected = false;
            this.imagePanelSplit.Size = new System.Drawing.Size(832, 1);
            this.imagePanelSplit.TabIndex = 58;
            this.imagePanelSplit.UseBaseBackground = true;
            // 
            // WorkPanel
            // 
            this.WorkPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.WorkPanel.AutoCursor = true;
            this.WorkPanel.BackColor = System.Drawing.Color.DimGray;
            this.WorkPanel.BookOpenType = jallelix.BookReader3J.BookInfo.OpenType.LeftFirst;
            this.WorkPanel.Controls.Add(this.pnlCenter);
            this.WorkPanel.Controls.Add(this.ToolViewBox);
            this.WorkPanel.Controls.Add(this.ViewBoxNext);
            this.WorkPanel.Controls.Add(this.ViewBox);
            this.WorkPanel.Controls.Add(this.pickerScreen);
            this.WorkPanel.Controls.Add(this.bookmarkTag);
            this.WorkPanel.Controls.Add(this.markerPanelList);
            this.WorkPanel.Controls.Add(this.markerPanelListAfter);
            this.WorkPanel.Controls.Add(this.pnlCenterX);
            this.WorkPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.WorkPanel.Font = new System.Drawing.Font("MS UI Gothic", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.WorkPanel.ForeColor = System.Drawing.Color.White;
            this.WorkPanel.Location = new System.Drawing.Point(8, 52);
            this.WorkPanel.MaxPageIndex = 0;
            this.WorkPanel.Name = "WorkPanel";
            this.WorkPanel.PageIndex = 0;
            this.WorkPanel.PickerMode = false;
            this.WorkPanel.Size = new System.Drawing.Size(816, 242);
            this.WorkPanel.TabIndex = 24;
            this.WorkPanel.ViewMode = Reader3.Viewer.BookViewStyles.Dual;
            this.WorkPanel.PageDownClick += new Reader3.R3Panel.PageDownClickEventHandler(this.ViewBox_PageDownClick);
            this.WorkPanel.Resize += new System.EventHandler(this.WorkPanel_Resize);
            this.WorkPanel.PageUpClick += new Reader3.R3Panel.PageUpClickEventHandler(this.ViewBox_PageUpClick);
            this.WorkPanel.MouseEnter += new System.EventHandler(this.WorkPanel_MouseEnter);
            this.WorkPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.WorkPanel_MouseMove);
            this.WorkPanel.MouseLeave += new System.EventHandler(this.WorkPanel_MouseLeave);
            this.WorkPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WorkPanel_MouseDown);
            // 
            // pnlCenter
            // 
            this.pnlCenter.AutoCursor = false;
            this.pnlCenter.BackColor = System.Drawing.Color.White;
            this.pnlCenter.BookOpenType = jallelix.BookReader3J.BookInfo.OpenType.LeftFirst;
            this.pnlCenter.Controls.Add(this.textBox1);
            this.pnlCenter.Cursor = System.Windows.Forms.Cursors.Cross;
            this.pnlCenter.Location = new System.Drawing.Point(336, 128);
            this.pnlCenter.MaxPageIndex = 0;
            this.pnlCenter.Name = "pnlCenter";
            this.pnlCenter.PageIndex = 0;
            this.pnlCenter.PickerMode = false;
            this.pnlCenter.Size = new System.Drawing.Size(200, 32);
            this.pnlCenter.TabIndex = 30;
            this.pnlCenter.ViewMode = Reader3.Viewer.BookViewStyles.Dual;
            this.pnlCenter.Visible = false;
            this.pnlCenter.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ViewBox_MouseUp);
            this.pnlCenter.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ViewBox_MouseMove);
            this.pnlCenter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ViewBox_MouseDown);
            // 
            // textBox1
            // 
            this.textBox1.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.textBox1.Location = new System.Drawing.Point(0, -24);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(16, 22);
            this.textBox1.TabIndex = 1;
            this.textBox1.Text = "";
            // 
            // ToolViewBox
            // 
            this.ToolViewBox.BackColor = System.Drawing.Color.White;
            this.ToolViewBox.BaloonFlyIndex = -3;
            this.ToolViewBox.BaloonFlyMode = false;
            this.ToolViewBox.BookmarkOffset = 32;
            this.ToolViewBox.BookmarkPageIndex = -1;
            this.ToolViewBox.BookmarkPageIndexSingle = -1;
            this.ToolViewBox.BookmarkTransparent = false;
            this.ToolViewBox.BookOpenType = jallelix.BookReader3J.BookInfo.OpenType.LeftFirst;
            this.ToolViewBox.BookServer = null;
            this.ToolViewBox.ImageDirectDrawMode = false;
            this.ToolViewBox.LangHitCancel = false;
            this.ToolViewBox.Location = new System.Drawing.Point(8, 8);
            this.ToolViewBox.MainScreen = true;
            this.ToolViewBox.MarkerColor = System.Drawing.Color.White;
            this.ToolViewBox.MarkerHeight = 32;
            this.ToolViewBox.MarkerPositionY = 0;
            this.ToolViewBox.MarkerVisible = false;
            this.ToolViewBox.MarkerWidth = 128;
            this.ToolViewBox.MaxPageIndex = 0;
            this.ToolViewBox.MessageVisible = false;
            this.ToolViewBox.Name = "ToolViewBox";
            this.ToolViewBox.OkuzukeIndex = -1;
            this.ToolViewBox.OptionCancel = false;
            this.ToolViewBox.OrgImageHeight = 0;
            this.ToolViewBox.OrgImageWidth = 0;
            this.ToolViewBox.OriginalReadFinishImage = null;
            this.ToolViewBox.PageChangeWidth = 30;
            this.ToolViewBox.PageIndex = 0;
            this.ToolViewBox.PickerMode = false;
            this.ToolViewBox.ReadFinishDate = "";
            this.ToolViewBox.ReadFinishImages = "";
            this.ToolViewBox.ReadFinishNumber = 0;
            this.ToolViewBox.ReadFinishPageIndex = -1;
            this.ToolViewBox.RequestIndex = 0;
            this.ToolViewBox.SampleMode = true;
            this.ToolViewBox.ShowAllBaloon = false;
            this.ToolViewBox.Size = new System.Drawing.Size(312, 472);
            this.ToolViewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ToolViewBox.TabIndex = 28;
            this.ToolViewBox.TabStop = false;
            this.ToolViewBox.ToolMode = false;
            this.ToolViewBox.ViewMode = Reader3.Viewer.BookViewStyles.Dual;
            this.ToolViewBox.Visible = false;
            this.ToolViewBox.VisibleBookmark = false;
            this.ToolViewBox.ZoomFactor = 0;
            // 
            // ViewBoxNext
            // 
            this.ViewBoxNext.BackColor = System.Drawing.Color.White;
            this.ViewBoxNext.BaloonFlyIndex = -3;
            this.ViewBoxNext.BaloonFlyMode = false;
            this.ViewBoxNext.BookmarkOffset = 32;
            this.ViewBoxNext.BookmarkPageIndex = -1;
            this.ViewBoxNext.BookmarkPageIndexSingle = -1;
            this.ViewBoxNext.BookmarkTransparent = false;
            this.ViewBoxNext.BookOpenType = jallelix.BookReader3J.BookInfo.OpenType.LeftFirst;
            this.ViewBoxNext.BookServer = null;
            this.ViewBoxNext.ImageDirectDrawMode = false;
            this.ViewBoxNext.LangHitCancel = false;
            this.ViewBoxNext.Location = new System.Drawing.Point(248, 200);
            this.ViewBoxNext.MainScreen = false;
            this.ViewBoxNext.MarkerColor = System.Drawing.Color.White;
            this.ViewBoxNext.MarkerHeight = 32;
            this.ViewBoxNext.MarkerPositionY = 0;
            this.ViewBoxNext.MarkerVisible = false;
            this.ViewBoxNext.MarkerWidth = 128;
            this.ViewBoxNext.MaxPageIndex = 0;
            this.ViewBoxNext.MessageVisible = false;
            this.ViewBoxNext.Name = "ViewBoxNext";
            this.ViewBoxNext.OkuzukeIndex = -1;
            this.ViewBoxNext.OptionCancel = false;
            this.ViewBoxNext.OrgImageHeight = 0;
            this.ViewBoxNext.OrgImageWidth = 0;
            this.ViewBoxNext.OriginalReadFinishImage = null;
            this.ViewBoxNext.PageChangeWidth = 30;
            this.ViewBoxNext.PageIndex = 0;
            this.ViewBoxNext.PickerMode = false;
            this.ViewBoxNext.ReadFinishDate = "";
            this.ViewBoxNext.ReadFinishImages = "";
            this.ViewBoxNext.ReadFinishNumber = 0;
            this.ViewBoxNext.ReadFinishPageIndex = -1;
            this.ViewBoxNext.RequestIndex = 0;
            this.ViewBoxNext.SampleMode = true;
            this.ViewBoxNext.ShowAllBaloon = false;
            this.ViewBoxNext.Size = new System.Drawing.Size(100, 96);
            this.ViewBoxNext.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ViewBoxNext.TabIndex = 27;
            this.ViewBoxNext.TabStop = false;
            this.ViewBoxNext.ToolMode = false;
            this.ViewBoxNext.ViewMode = Reader3.Viewer.BookViewStyles.Dual;
            this.ViewBoxNext.Visible = false;
            this.ViewBoxNext.VisibleBookmark = false;
            this.ViewBoxNext.ZoomFactor = 0;
            this.ViewBoxNext.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ViewBoxNext_MouseDown);
            this.ViewBoxNext.MouseWheelEx += new Reader3.R3PictureBox.MouseWheelEventHandler(this.ViewBox_MouseWheelEx);
            this.ViewBoxNext.BaloonClick += new Reader3.R3PictureBox.BaloonClickEventHandler(this.ViewBoxNext_BaloonClick);
            this.ViewBoxNext.PageUpClick += new Reader3.R3PictureBox.PageUpClickEventHandler(this.ViewBox_PageUpClick);
            this.ViewBoxNext.PageJump += new Reader3.R3PictureBox.PageJumpEventHandler(this.ViewBoxNext_PageJump);
            this.ViewBoxNext.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ViewBoxNext_MouseUp);
            this.ViewBoxNext.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ViewBoxNext_MouseMove);
            // 
            // ViewBox
            // 
            this.ViewBox.BackColor = System.Drawing.Color.White;
            this.ViewBox.BaloonFlyIndex = -3;
            this.ViewBox.BaloonFlyMode = false;
            this.ViewBox.BookmarkOffset = 32;
            this.ViewBox.BookmarkPageIndex = -1;
            this.ViewBox.BookmarkPageIndexSingle = -1;
            this.ViewBox.BookmarkTransparent = false;
            this.ViewBox.BookOpenType = jallelix.BookReader3J.BookInfo.OpenType.LeftFirst;
            this.ViewBox.BookServer = null;
            this.ViewBox.ImageDirectDrawMode = false;
            this.ViewBox.LangHitCancel = false;
            this.ViewBox.Location = new System.Drawing.Point(368, 200);
            this.ViewBox.MainScreen = true;
            this.ViewBox.MarkerColor = System.Drawing.Color.White;
            this.ViewBox.MarkerHeight = 32;
            this.ViewBox.MarkerPositionY = 0;
            this.ViewBox.MarkerVisible = false;
            this.ViewBox.MarkerWidth = 128;
            this.ViewBox.MaxPageIndex = 0;
            this.ViewBox.MessageVisible = false;
            this.ViewBox.Name = "ViewBox";
            this.ViewBox.OkuzukeIndex = -1;
            this.ViewBox.OptionCancel = false;
            this.ViewBox.OrgImageHeight = 0;
            this.ViewBox.OrgImageWidth = 0;
            this.ViewBox.OriginalReadFinishImage = null;
            this.ViewBox.PageChangeWidth = 30;
            this.ViewBox.PageIndex = 0;
            this.ViewBox.PickerMode = false;
            this.ViewBox.ReadFinishDate = "";
            this.ViewBox.ReadFinishImages = "";
            this.ViewBox.ReadFinishNumber = 0;
            this.ViewBox.ReadFinishPageIndex = -1;
            this.ViewBox.RequestIndex = 0;
            this.ViewBox.SampleMode = true;
            this.ViewBox.ShowAllBaloon = false;
            this.ViewBox.Size = new System.Drawing.Size(100, 96);
            this.ViewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ViewBox.TabIndex = 26;
            this.ViewBox.TabStop = false;
            this.ViewBox.ToolMode = false;
            this.ViewBox.ViewMode = Reader3.Viewer.BookViewStyles.Dual;
            this.ViewBox.Visible = false;
            this.ViewBox.VisibleBookmark = false;
            this.ViewBox.ZoomFactor = 0;
            this.ViewBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ViewBox_MouseDown);
            this.ViewBox.MouseWheelEx += new Reader3.R3PictureBox.MouseWheelEventHandler(this.ViewBox_MouseWheelEx);
            this.ViewBox.BaloonClick += new Reader3.R3PictureBox.BaloonClickEventHandler(this.ViewBox_BaloonClick);
            this.ViewBox.PageUpClick += new Reader3.R3PictureBox.PageUpClickEventHandler(this.ViewBox_PageUpClick);
            this.ViewBox.BookmarkVisibleChanged += new Reader3.R3PictureBox.BookmarkVisibleChangedEventHandler(this.ViewBox_BookmarkVisibleChanged);
            this.ViewBox.PageDownClick += new Reader3.R3PictureBox.PageDownClickEventHandler(this.ViewBox_PageDownClick);
            this.ViewBox.PageJump += new Reader3.R3PictureBox.PageJumpEventHandler(this.ViewBox_PageJump);
            this.ViewBox.MarkerVisibleChanged += new Reader3.R3PictureBox.MarkerVisibleChangedEventHandler(this.ViewBox_MarkerVisibleChanged);
            this.ViewBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ViewBox_MouseUp);
            this.ViewBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ViewBox_MouseMove);
            // 
            // pickerScreen
            // 
            this.pickerScreen.BackColor = System.Drawing.SystemColors.Control;
            this.pickerScreen.BookOpenType = jallelix.BookReader3J.BookInfo.OpenType.LeftFirst;
            this.pickerScreen.CenterMarginBase = 0;
            this.pickerScreen.CenterMarginEnabled = false;
            this.pickerScreen.Cursor = System.Windows.Forms.Cursors.Default;
            this.pickerScreen.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.pickerScreen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.pickerScreen.ImageSize = new System.Drawing.Size(0, 0);
            this.pickerScreen.ImageSizeSub = new System.Drawing.Size(0, 0);
            this.pickerScreen.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.pickerScreen.Location = new System.Drawing.Point(192, 0);
            this.pickerScreen.Name = "pickerScreen";
            this.pickerScreen.Owner = null;
            this.pickerScreen.PickUpZoomFactor = 1.5;
            this.pickerScreen.Rotate = false;
            this.pickerScreen.ScreenVisible = true;
            this.pickerScreen.Size = new System.Drawing.Size(144, 136);
            this.pickerScreen.TabIndex = 25;
            this.pickerScreen.UseSubScreen = false;
            this.pickerScreen.Visible = false;
            this.pickerScreen.WidthMaxVPix = 192;
            this.pickerScreen.WorkPanel = null;
            this.pickerScreen.VisibleOff += new Reader3.ImagePicker.VisibleOffEventHandler(this.pickerScreen_VisibleOff);
            this.pickerScreen.ScreenSizeChanged += new Reader3.ImagePicker.SizeChangedEventHandler(this.pickerScreen_ScreenSizeChanged);
            this.pickerScreen.VisibleChanged += new System.EventHandler(this.pickerScreen_VisibleChanged);
            this.pickerScreen.VisibleOn += new Reader3.ImagePicker.VisibleOnEventHandler(this.pickerScreen_VisibleOn);
            this.pickerScreen.PickMove += new Reader3.ImagePicker.PickMoveEventHandler(this.pickerScreen_PickMove);
            this.pickerScreen.MenuEnd += new Reader3.ImagePicker.MenuEndEventHandler(this.pickerScreen_MenuEnd);
            this.pickerScreen.MappingError += new Reader3.ImagePicker.MappingErrorEventHandler(this.pickerScreen_MappingError);
            // 
            // bookmarkTag
            // 
            this.bookmarkTag.BackColor = System.Drawing.Color.RosyBrown;
            this.bookmarkTag.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.bookmarkTag.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.bookmarkTag.ForeColor = System.Drawing.SystemColors.ControlText;
            this.bookmarkTag.Location = new System.Drawing.Point(368, 8);
            this.bookmarkTag.Name = "bookmarkTag";
            this.bookmarkTag.Size = new System.Drawing.Size(48, 16);
            this.bookmarkTag.TabIndex = 21;
            this.bookmarkTag.Visible = false;
            this.bookmarkTag.Click += new System.EventHandler(this.bookmarkTag_Click);
            // 
            // markerPanelList
            // 
            this.markerPanelList.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.markerPanelList.BackColor = System.Drawing.Color.Transparent;
            this.markerPanelList.BookOpenType = jallelix.BookReader3J.BookInfo.OpenType.LeftFirst;
            this.markerPanelList.CausesValidation = false;
            this.markerPanelList.Cursor = System.Windows.Forms.Cursors.Default;
            this.markerPanelList.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.markerPanelList.ForeColor = System.Drawing.SystemColors.ControlText;
            this.markerPanelList.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.markerPanelList.Location = new System.Drawing.Point(666, -99);
            this.markerPanelList.MainList = true;
            this.markerPanelList.MarkerHeight = 64;
            this.markerPanelList.MarkerMinimumSize = 32;
            this.markerPanelList.MarkerWidth = 32;
            this.markerPanelList.Name = "markerPanelList";
            this.markerPanelList.PageIndex = -1;
            this.markerPanelList.PickerMode = false;
            this.markerPanelList.SelectedIndex = -1;
            this.markerPanelList.Size = new System.Drawing.Size(16, 392);
            this.markerPanelList.Spacing = 8;
            this.markerPanelList.TabIndex = 23;
            this.markerPanelList.ViewMode = Reader3.Viewer.BookViewStyles.Dual;
            this.markerPanelList.ZoomFactor = 1;
            this.markerPanelList.PageDownClick += new Reader3.MarkerPanelList.PageDownClickEventHandler(this.ViewBox_PageDownClick);
            this.markerPanelList.PageUpClick += new Reader3.MarkerPanelList.PageUpClickEventHandler(this.ViewBox_PageUpClick);
            this.markerPanelList.MouseMove += new System.Windows.Forms.MouseEventHandler(this.markerPanelListAfter_MouseMove);
            this.markerPanelList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WorkPanel_MouseDown);
            this.markerPanelList.PageJump += new Reader3.MarkerPanelList.PageJumpEventHandler(this.markerPanelList_PageJump);
            // 
            // markerPanelListAfter
            // 
            this.markerPanelListAfter.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.markerPanelListAfter.BackColor = System.Drawing.Color.Transparent;
            this.markerPanelListAfter.BookOpenType = jallelix.BookReader3J.BookInfo.OpenType.LeftFirst;
            this.markerPanelListAfter.CausesValidation = false;
            this.markerPanelListAfter.Cursor = System.Windows.Forms.Cursors.Default;
            this.markerPanelListAfter.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
            this.markerPanelListAfter.ForeColor = System.Drawing.SystemColors.ControlText;
            this.markerPanelListAfter.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.markerPanelListAfter.Location = new System.Drawing.Point(50, -139);
            this.markerPanelListAfter.MainList = false;
            this.markerPanelListAfter.MarkerHeight = 64;
            this.markerPanelListAfter.MarkerMinimumSize = 32;
            this.markerPanelListAfter.MarkerWidth = 32;
            this.markerPanelListAfter.Name = "markerPanelListAfter";
            this.markerPanelListAfter.PageIndex = -1;
            this.markerPanelListAfter.PickerMode = false;
            this.markerPanelListAfter.SelectedIndex = -1;
            this.markerPanelListAfter.Size = new System.Drawing.Size(16, 392);
            this.markerPanelListAfter.Spacing = 8;
            this.markerPanelListAfter.TabIndex = 24;
            this.markerPanelListAfter.ViewMode = Reader3.Viewer.BookViewStyles.Dual;
            this.markerPanelListAfter.ZoomFactor = 1;
            this.markerPanelListAfter.PageDownClick += new Reader3.MarkerPanelList.PageDownClickEventHandler(this.ViewBox_PageDownClick);
            this.markerPanelListAfter.PageUpClick += new Reader3.MarkerPanelList.PageUpClickEventHandler(this.ViewBox_PageUpClick);
            this.markerPanelListAfter.MouseMove += new System.Windows.Forms.MouseEventHandler(this.markerPanelListAfter_MouseMove);
            this.markerPanelListAfter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.WorkPanel_MouseDown);
            this.markerPanelListAfter.PageJump += new Reader3.MarkerPanelList.PageJumpEventHandler(this.markerPanelList_PageJump);
            // 
            // pnlCenterX
            // 
            this.pnlCenterX.BackColor = System.Drawing.Color.White;
            this.pnlCenterX.Cursor = System.Windows.Forms.Cursors.Default;
            this.pnlCenterX.Location = new System.Drawing.Point(496, 24);
            this.pnlCenterX.Name = "pnlCenterX";
            this.pnlCenterX.Size = new System.Drawing.Size(200, 152);
            this.pnlCenterX.TabIndex = 29;
            this.pnlCenterX.Visible = false;
            this.pnlCenterX.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ViewBox_MouseUp);
            this.pnlCenterX.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ViewBox_MouseMove);
            this.pnlCenterX.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ViewBox_MouseDown);
            // 
            // scrollTimer
            // 
            this.scrollTimer.Interval = 1;
            this.scrollTimer.Tick += new System.EventHandler(this.scrollTimer_Tick);
            // 
            // Viewer
            // 
            this.AllowDrop = true;
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
            this.ClientSize = new System.Drawing.Size(832, 330);
            this.Controls.Add(this.imageButtonShop);
            this.Controls.Add(this.imagePanelSplit);
            this.Controls.Add(this.imagePanelDummy);
            this.Controls.Add(this.moveGroupPanel);
            this.Controls.Add(this.viewGroupPanel);
            this.Controls.Add(this.historyGroupPanel);
            this.Controls.Add(this.CloseButton);
            this.Controls.Add(this.WinSizeButton);
            this.Controls.Add(this.MinButton);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.envButton);
            this.Controls.Add(this.WorkPanel);
            this.Controls.Add(this.chapterGroupPanel);
            this.Controls.Add(this.infoButton);
            this.Controls.Add(this.wsLTPanel);
            this.Controls.Add(this.wsTPanel);
            this.Controls.Add(this.wsRTPanel);
            this.Controls.Add(this.wsRPanel);
            this.Controls.Add(this.wsLPanel);
            this.Controls.Add(this.wsLBPanel);
            this.Controls.Add(this.wsBPanel);
            this.Controls.Add(this.wsRBPanel);
            this.Controls.Add(this.BookShelfButton);
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.Font = new System.Drawing.Font("MS UI Gothic", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((System.Byte)(128)));
            this.ForeColor = System.Drawing.Color.White;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.MaximumSize = new System.Drawing.Size(0, 0);
            this.MinimumSize = new System.Drawing.Size(480, 200);
            this.Name = "Viewer";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Viewer_KeyDown);
            this.Resize += new System.EventHandler(this.Viewer_Resize);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Viewer_MouseDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Viewer_Closing);
            this.Load += new System.EventHandler(this.Viewer_Load);
            this.DoubleClick += new System.EventHandler(this.Viewer_DoubleClick);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Viewer_DragDrop);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.Viewer_DragOver);
            this.Move += new System.EventHandler(this.Viewer_Move);
            this.Activated += new System.EventHandler(this.Viewer_Activated);
            this.UserMoved += new R3BaseForm.UserMovedEventHandler(this.Viewer_UserMoved);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Viewer_KeyUp);
            this.Deactivate += new System.EventHandler(this.Viewer_Deactivate);
            this.moveGroupPanel.ResumeLayout(false);
            this.historyGroupPanel.ResumeLayout(false);
            this.viewGroupPanel.ResumeLayout(false);
            this.imagePanelDummy.ResumeLayout(false);
            this.WorkPanel.ResumeLayout(false);
            this.pnlCenter.ResumeLayout(false);
            this.ResumeLayout(false);
            
        }
        #endregion
	}
}
