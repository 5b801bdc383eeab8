/*
 * Saves the viewer's position, view and window state, and drives its skinned frame: toolbar
 * groups, the chapter context menu, painting, the window buttons and a frameless full-screen mode.
 * Full screen is tracked by maximumStateFlag, which nearly every method here reads. NoFrameMaxSize
 * toggles it and records in maxFromWinState whether the window came from Normal (1) or Maximized
 * (2), so that leaving full screen can return there. Restore bounds live in normalLocation and
 * normalSize and are captured only while the window is Normal. Toolbar group positions go through
 * commandPanelLocations: SaveCommandPanels must run on entering full screen before
 * RestoreCommandPanels can use them on leaving.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.IO;

namespace Reader3 {
  public partial class Viewer : R3BaseForm {
    #region SaveViewerEnvironment

    /// <summary>
    /// Does nothing unless fShowState is set. All values go into envServer first, and the
    /// viewer-wide fields of readerEnvServer are then copied from envServer, so both hold the same
    /// values. ReadFinish is true for any finish page index of 0 or more, so a negative index means
    /// not finished.
    /// </summary>
    private void SaveViewerCore() {
      if (!fShowState) return;
      envServer.Page = ViewBox.PageIndex;
      envServer.ViewStyle = (int)fViewMode;
      envServer.PickerSize = pickerScreen.GetFrameSize();
      envServer.BookmarkIndex = ViewBox.BookmarkPageIndex;
      envServer.ReadFinish = ViewBox.ReadFinishPageIndex >= 0;
      envServer.FinishDate = ViewBox.ReadFinishDate;
      envServer.FinishNumber = ViewBox.ReadFinishNumber;
      envServer.MaxFromWinState = maxFromWinState;
      envServer.ZoomFactor = zoomFactor;

      // A maximized or minimized form does not report its restore bounds, so outside Normal the
      // bounds captured while the window was last Normal are stored instead.
      if (this.WindowState == FormWindowState.Normal) {
        envServer.Left = this.Left;
        envServer.Top = this.Top;
        envServer.Width = this.Width;
        envServer.Height = this.Height;
      }
      else {
        envServer.Left = normalLocation.X;
        envServer.Top = normalLocation.Y;
        envServer.Width = normalSize.Width;
        envServer.Height = normalSize.Height;
      }

      // Stored as 2 for Maximized and 1 for Normal; a minimized viewer is also stored as 1.
      switch (this.WindowState) {
        case FormWindowState.Maximized:
          envServer.WindowState = 2;
          break;
        case FormWindowState.Normal:
          envServer.WindowState = 1;
          break;
        case FormWindowState.Minimized:
          envServer.WindowState = 1;
          break;
      }

      // ブックマークリストの保存
      envServer.SaveMarkerList(markerPanelList);

      // バルーンの表示モード
      envServer.BaloonDisplayMode = (int)baloonDisplayMode;

      // ViewBox width and height are read live here rather than through envServer.
      readerEnvServer.ViewerViewStyle = envServer.ViewStyle;
      readerEnvServer.UserPickerSize = envServer.PickerSize;
      readerEnvServer.ViewerWinState = envServer.WindowState;
      readerEnvServer.ViewerMaxFromWinState = envServer.MaxFromWinState;
      readerEnvServer.ViewerLeft = envServer.Left;
      readerEnvServer.ViewerTop = envServer.Top;
      readerEnvServer.ViewerWidth = envServer.Width;
      readerEnvServer.ViewerHeight = envServer.Height;
      readerEnvServer.Zoom = envServer.ZoomFactor;
      readerEnvServer.ViewBoxWidth = ViewBox.Width;
      readerEnvServer.ViewBoxHeight = ViewBox.Height;
    }
    #endregion

    #region ViewerInitialize
    private string GetBookmarkFile() {

      string dir = Path.GetDirectoryName(Application.ExecutablePath) + @"\system\ui\bookmark";
      string uiSetName = readerEnvServer.Bookmark;
      return dir + @"\" + uiSetName;
    }

    private void ViewBoxInitialize() {
      ViewBox.Visible = true;
      ViewBoxNextVisibleControl();
    }
    #endregion

    #region ToolBar
    /// <summary>
    /// Indexes 0 to 3 are chapter, history, view and move. This order must match the first four
    /// items of contextMenuToolBar and the four click handlers below, since ToolBarVisibleSet pairs
    /// them by index.
    /// </summary>
    private void InitToolBar() {
      for (int i = 0; i < 4; i++) {
        toolBarVisible[i] = true;
      }
      toolBarPanels[0] = chapterGroupPanel;
      toolBarPanels[1] = historyGroupPanel;
      toolBarPanels[2] = viewGroupPanel;
      toolBarPanels[3] = moveGroupPanel;
      UpdateToolBarMenuChecked();
    }
    #endregion

    #region Paint
    /// <summary>
    /// SetDeskTopSize(true) runs on every background paint. With a skin the base background is
    /// skipped because OnPaint draws the whole form through SkinServer.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs pevent) {
      SetDeskTopSize(true);
      if (!fSkinUsed) {
        base.OnPaintBackground(pevent);
      }
    }

    /// <summary>
    /// Without a skin the default paint is used. With a skin, the active form calls
    /// apiShowSystemMenu before drawing the skin frame, except in full screen, where it returns
    /// without drawing it. An inactive form skips the system-menu call and still draws the skin.
    /// </summary>
    protected override void OnPaint(PaintEventArgs pevent) {
      if (!fSkinUsed) {
        base.OnPaint(pevent);
        return;
      }
      if (Form.ActiveForm == this) {
        if (maximumStateFlag) return;
        API.apiShowSystemMenu(this.Handle);
      }
      SkinServer.FormSkin(this, pevent.Graphics, Color.Empty);
    }
    #endregion

    #region BookInfoContextMenu
    /// <summary>
    /// Rebuilds the menu from scratch: three fixed items, then one owner-drawn R3MenuItem per
    /// chapter node carrying that chapter's page index. chapterItemList is replaced with the new
    /// items. The caption comes from mesServer, but the checks below compare the raw name from the
    /// node.
    /// </summary>
    private void SetBookInfoContextMenu() {
      contextMenuBook.MenuItems.Clear();
      contextMenuBook.MenuItems.Add(menuItemBookInfo);
      contextMenuBook.MenuItems.Add(menuItemSeparator);
      contextMenuBook.MenuItems.Add(menuItemBookmark);
      chapterItemList = new ArrayList();
      if (chapterNodes != null) {
        foreach (XmlNode node in chapterNodes) {
          string chapterName = node.SelectSingleNode("name").InnerText;
          string caption = mesServer.GetMessage(chapterName);
          R3MenuItem item = new R3MenuItem(caption, new EventHandler(menuItemChapter_Click));
          int pageIndex = bookServer.GetChapterPageIndex(node);
          item.PageIndex = pageIndex;
          item.OwnerDraw = true;
          item.DrawItem += new DrawItemEventHandler(menuItemBookInfo_DrawItem);
          item.MeasureItem += new MeasureItemEventHandler(menuItemBookInfo_MeasureItem);
          contextMenuBook.MenuItems.Add(item);
          chapterItemList.Add(item);
          // The first literal sets tocIndex. The second sets the page index of okuzukePageIndex in
          // the viewer and in both view boxes.
          if (chapterName == "目次") {
            tocIndex = pageIndex;
          }
          if (chapterName == "奥付") {
            okuzukePageIndex = pageIndex;
            ViewBox.OkuzukeIndex = pageIndex;
            ViewBoxNext.OkuzukeIndex = pageIndex;
          }
        }
        // If no chapter matched the second literal and the index is still -1, the last original
        // page is used. Example: OriginalPageCount 120 gives 119. When chapterNodes is null this
        // step is skipped.
        if (okuzukePageIndex == -1) {
          okuzukePageIndex = bookServer.OriginalPageCount - 1;
        }
      }
    }

    /// <summary>
    /// Chapter page indexes do not count the EBX pages, so when an EBXServer exists every nonzero
    /// index is shifted past them. Example: PageIndex 5 with 3 EBX pages gives 8, while 0 stays 0.
    /// The result is normalized, drawn and followed by the usual post-move updates, and wide modes
    /// also rerun the work panel layout.
    /// </summary>
    private void menuItemChapter_Click(object sender, EventArgs e) {
      int pageIndex = ((R3MenuItem)sender).PageIndex;
      if (bookServer.EBXServer != null && pageIndex != 0) {
        pageIndex += bookServer.EBXServer.PageCount;
      }
      fCurrentIndex = PageIndexNormalize(pageIndex);
      DrawBookPage();
      PostOperation();
      SetLangFlyReady();
      SetBaloonTop();
      if (IsWideMode()) {
        WorkPanelResizeCore();
      }
    }
    #endregion

    #region ToolBarMenu
    /// <summary>
    /// In full screen the groups appear only as a popup, so their location is recomputed after the
    /// visibility flags change.
    /// </summary>
    private void UpdateToolBarMenuChecked() {
      ToolBarVisibleSet();
      if (maximumStateFlag) {
        SetPopUpCommandLocation();
      }
    }

    /// <summary>
    /// Copies toolBarVisible into the menu check marks and into panel visibility.
    /// </summary>
    private void ToolBarVisibleSet() {
      for (int i = 0; i < 4; i++) {
        contextMenuToolBar.MenuItems[i].Checked = toolBarVisible[i];
        // A group whose menu item is hidden (the chapter group) stays hidden; in full screen the
        // groups come out only at the top edge.
        toolBarPanels[i].Visible = toolBarVisible[i] && contextMenuToolBar.MenuItems[i].Visible && !maximumStateFlag;
      }
    }

    /// <summary>
    /// Each of the four handlers flips one entry of toolBarVisible by index and reapplies checks
    /// and visibility.
    /// </summary>
    private void menuChapterGroup_Click(object sender, EventArgs e) {
      toolBarVisible[0] = !toolBarVisible[0];
      UpdateToolBarMenuChecked();
    }

    private void menuHistoryGroup_Click(object sender, EventArgs e) {
      toolBarVisible[1] = !toolBarVisible[1];
      UpdateToolBarMenuChecked();
    }

    private void menuViewGroup_Click(object sender, EventArgs e) {
      toolBarVisible[2] = !toolBarVisible[2];
      UpdateToolBarMenuChecked();
    }

    private void menuMoveGroup_Click(object sender, EventArgs e) {
      toolBarVisible[3] = !toolBarVisible[3];
      UpdateToolBarMenuChecked();
    }
    #endregion

    #region Skin
    /// <summary>
    /// Assigns each skinned control its named image. WinSizeButton's TagText is reset to "ToMax"
    /// together with the WinMax image, because ResumeSkinWinButton and WorkPanelResizeCore decide
    /// from that tag. The history group and the prev/next buttons get their images from the closing
    /// DummyPanel(false) call, which selects the non-full-screen variants.
    /// </summary>
    public void SkinMapping(bool adjust) {
      if (!fSkinUsed) return;
      SkinServer.SetSkinImageButton("CloseButton", CloseButton);
      SkinServer.SetSkinImageButton("WinMax", WinSizeButton);
      WinSizeButton.TagText = "ToMax";
      SkinServer.SetSkinImageButton("WinMin", MinButton);
      SkinServer.SetSkinImageButton("Sub_CloseButton", closeButtonSub);
      SkinServer.SetSkinImageButton("Sub_WinNormal", winSizeButtonSub);
      SkinServer.SetSkinImageButton("Sub_WinMin", minButtonSub);
      SkinServer.SetSkinImageButton("PageLeft", LeftPageButton);
      SkinServer.SetSkinImageButton("PageRight", RightPageButton);
      SkinServer.SetSkinImageButton("Page2", PageStyleButton);
      SkinServer.SetSkinImageButton("BookSehlf", BookShelfButton);
      SkinServer.SetSkinImageButton("Sub_BookSehlf", bookShelfButtonSub);
      SkinServer.SetSkinImageCaptionBox("PageDM", PageNumCaptionBox);
      SkinServer.SetSkinImageButton("Info", infoButton);
      SkinServer.SetSkinImagePanel("PageDX", moveGroupPanel);
      SkinServer.SetSkinImagePanel("PageDM", chapterGroupPanel);
      SkinServer.SetSkinImagePanel("PageDM", viewGroupPanel);
      SkinServer.SetSkinImagePanel("PageDX", imagePanelDummy);
      SkinServer.SetSkinImageButton("EnvButton", envButton);
      SkinServer.SetSkinImageButton("HelpButton", helpButton);
      SkinServer.SetSkinImageButton("Sub_EnvButton", envButtonSub);
      SkinServer.SetSkinImageButton("Sub_HelpButton", helpButtonSub);
      SkinServer.SetSkinImageButton("MinusButton", zoomDownButton);
      SkinServer.SetSkinImageButton("PlusButton", zoomUpButton);
      SkinServer.SetSkinImageButton("AutoButton", autoButton);
      SkinServer.SetSkinImageButton("PickButton", pickerButton);
      SkinServer.SetSkinImageButton("Jump", jumpButton);
      SkinServer.SetSkinImageButton("Zoom", zoomButton);
      SkinServer.SetSkinImageButton("TagButton", fusenButton);
      SkinSetWorkSpace();
      BookmarkSkinChange(true);
      MaxButtonSkinChange(true);
      BaloonButtonSkin();
      SkinServer.SetSkinImageSlider("Slider", bookSlider);
      SkinServer.SetSkinImageButton("VShopButton", imageButtonShop);
      SkinServer.SetSkinImageButton("Sub_VShopButton", imageButtonShopSub);
      DummyPanel(false);
    }

    /// <summary>
    /// Reapplies the images that depend on state: page style from fViewMode, bookmark or
    /// read-finish from IsOkuzuke, max or resume from maximumStateFlag. It then flips the
    /// window-size button.
    /// </summary>
    private void ResumeButtonSkin() {
      PageStyleButtonSkinChange(fViewMode);
      BookmarkSkinChange(!IsOkuzuke());
      MaxButtonSkinChange(!maximumStateFlag);
      ResumeSkinWinButton();
    }

    /// <summary>
    /// Flips the button: a "ToMax" tag becomes "ToNormal" with the WinNormal image, and any other
    /// tag becomes "ToMax" with WinMax. Calling it twice restores the starting state.
    /// </summary>
    private void ResumeSkinWinButton() {
      if (WinSizeButton.TagText == "ToMax") {
        WinSizeButton.TagText = "ToNormal";
        SkinServer.SetSkinImageButton("WinNormal", WinSizeButton);
        return;
      }
      WinSizeButton.TagText = "ToMax";
      SkinServer.SetSkinImageButton("WinMax", WinSizeButton);
    }

    /// <summary>
    /// Sets CauseExpose on every skinned control. When expose is false it also sets each SkinImage
    /// to null, and those controls stay without images until SetSkinImage* calls assign them again,
    /// as SkinMapping does.
    /// </summary>
    private void SkinExpose(bool expose) {
      CloseButton.CauseExpose = expose;
      WinSizeButton.CauseExpose = expose;
      MinButton.CauseExpose = expose;
      closeButtonSub.CauseExpose = expose;
      winSizeButtonSub.CauseExpose = expose;
      minButtonSub.CauseExpose = expose;
      LeftPageButton.CauseExpose = expose;
      RightPageButton.CauseExpose = expose;
      PageStyleButton.CauseExpose = expose;
      PageStyleButton.CauseExpose = expose;
      BookShelfButton.CauseExpose = expose;
      bookShelfButtonSub.CauseExpose = expose;
      PageNumCaptionBox.CauseExpose = expose;
      infoButton.CauseExpose = expose;
      moveGroupPanel.CauseExpose = expose;
      chapterGroupPanel.CauseExpose = expose;
      viewGroupPanel.CauseExpose = expose;
      historyGroupPanel.CauseExpose = expose;
      imagePanelDummy.CauseExpose = expose;
      envButton.CauseExpose = expose;
      helpButton.CauseExpose = expose;
      envButtonSub.CauseExpose = expose;
      helpButtonSub.CauseExpose = expose;
      prevButton.CauseExpose = expose;
      nextButton.CauseExpose = expose;
      zoomDownButton.CauseExpose = expose;
      zoomUpButton.CauseExpose = expose;
      autoButton.CauseExpose = expose;
      pickerButton.CauseExpose = expose;
      fusenButton.CauseExpose = expose;
      sioriButton.CauseExpose = expose;
      PageStyleButton.CauseExpose = expose;
      maxSizeButton.CauseExpose = expose;
      bookSlider.CauseExpose = expose;
      wsLTPanel.CauseExpose = expose;
      wsTPanel.CauseExpose = expose;
      wsRTPanel.CauseExpose = expose;
      wsLPanel.CauseExpose = expose;
      wsRPanel.CauseExpose = expose;
      wsLBPanel.CauseExpose = expose;
      wsBPanel.CauseExpose = expose;
      wsRBPanel.CauseExpose = expose;
      imagePanelSplit.CauseExpose = expose;
      jumpButton.CauseExpose = expose;
      zoomButton.CauseExpose = expose;
      imageButtonBaloonDispMode.CauseExpose = expose;
      imageButtonShop.CauseExpose = expose;
      imageButtonShopSub.CauseExpose = expose;
      if (!expose) {
        CloseButton.SkinImage = null;
        WinSizeButton.SkinImage = null;
        MinButton.SkinImage = null;
        closeButtonSub.SkinImage = null;
        winSizeButtonSub.SkinImage = null;
        minButtonSub.SkinImage = null;
        LeftPageButton.SkinImage = null;
        RightPageButton.SkinImage = null;
        PageStyleButton.SkinImage = null;
        PageStyleButton.SkinImage = null;
        BookShelfButton.SkinImage = null;
        bookShelfButtonSub.SkinImage = null;
        PageNumCaptionBox.SkinImage = null;
        infoButton.SkinImage = null;
        moveGroupPanel.SkinImage = null;
        chapterGroupPanel.SkinImage = null;
        viewGroupPanel.SkinImage = null;
        historyGroupPanel.SkinImage = null;
        imagePanelDummy.SkinImage = null;
        envButton.SkinImage = null;
        helpButton.SkinImage = null;
        envButtonSub.SkinImage = null;
        helpButtonSub.SkinImage = null;
        prevButton.SkinImage = null;
        nextButton.SkinImage = null;
        zoomDownButton.SkinImage = null;
        zoomUpButton.SkinImage = null;
        autoButton.SkinImage = null;
        pickerButton.SkinImage = null;
        fusenButton.SkinImage = null;
        sioriButton.SkinImage = null;
        PageStyleButton.SkinImage = null;
        maxSizeButton.SkinImage = null;
        bookSlider.SkinImage = null;
        wsLTPanel.SkinImage = null;
        wsTPanel.SkinImage = null;
        wsRTPanel.SkinImage = null;
        wsLPanel.SkinImage = null;
        wsRPanel.SkinImage = null;
        wsLBPanel.SkinImage = null;
        wsBPanel.SkinImage = null;
        wsRBPanel.SkinImage = null;
        jumpButton.SkinImage = null;
        zoomButton.SkinImage = null;
        imagePanelSplit.SkinImage = null;
        imageButtonBaloonDispMode.SkinImage = null;
        imageButtonShop.SkinImage = null;
        imageButtonShopSub.SkinImage = null;
      }
    }

    /// <summary>
    /// The eight panels framing the work space are keyed by position (L/R for left and right, T/B
    /// for top and bottom), plus the toolbar splitter.
    /// </summary>
    private void SkinSetWorkSpace() {
      SkinServer.SetSkinImagePanelBackground("WS-LT", wsLTPanel);
      SkinServer.SetSkinImagePanelBackground("WS-T", wsTPanel);
      SkinServer.SetSkinImagePanelBackground("WS-RT", wsRTPanel);
      SkinServer.SetSkinImagePanelBackground("WS-L", wsLPanel);
      SkinServer.SetSkinImagePanelBackground("WS-R", wsRPanel);
      SkinServer.SetSkinImagePanelBackground("WS-LB", wsLBPanel);
      SkinServer.SetSkinImagePanelBackground("WS-B", wsBPanel);
      SkinServer.SetSkinImagePanelBackground("WS-RB", wsRBPanel);
      SkinServer.SetSkinImagePanelBackground("ToolBarSplit", imagePanelSplit);
    }

    /// <summary>
    /// In full screen the dummy strip is pinned at the top-left in front of the work panel, and the
    /// history group and prev/next buttons use their PageDM and Sub_ images. Otherwise the strip is
    /// hidden and the regular images are used. In both cases it is 24 pixels high and as wide as
    /// WorkPanel.
    /// </summary>
    private void DummyPanel(bool maximum) {
      if (maximum) {
        SetPopUpCommandLocation();
        imagePanelDummy.Left = 0;
        imagePanelDummy.Top = 0;
        imagePanelDummy.BringToFront();
        imagePanelDummy.Visible = true;
        SkinServer.SetSkinImagePanel("PageDM", historyGroupPanel);
        SkinServer.SetSkinImageButton("Sub_PrevButton", prevButton);
        SkinServer.SetSkinImageButton("Sub_NextButton", nextButton);
      }
      else {
        imagePanelDummy.Visible = false;
        SkinServer.SetSkinImagePanel("PageCB", historyGroupPanel);
        SkinServer.SetSkinImageButton("PrevButton", prevButton);
        SkinServer.SetSkinImageButton("NextButton", nextButton);
      }
      imagePanelDummy.Height = 24;
      imagePanelDummy.Width = WorkPanel.Width;
    }

    /// <summary>
    /// Each mode gets the image and tooltip of another mode: Dual gets Page1 with the single-page
    /// key, Single gets Wide2, Wide2 gets Wide3, and Wide3 and Right both get RightRotate with
    /// different keys. Any mode not listed falls to Page2 with the dual-page key.
    /// </summary>
    private void PageStyleButtonSkinChange(BookViewStyles style) {
      string skinName;
      string toolTipKey;
      switch (style) {
        case BookViewStyles.Dual:
          skinName = "Page1";
          toolTipKey = "ttvw-SinglePage";
          break;
        case BookViewStyles.Single:
          skinName = "Wide2";
          toolTipKey = "sysMes-207";
          break;
        case BookViewStyles.Wide2:
          skinName = "Wide3";
          toolTipKey = "sysMes-208";
          break;
        case BookViewStyles.Wide3:
          skinName = "RightRotate";
          toolTipKey = "ttvw-RightPage";
          break;
        case BookViewStyles.Right:
          skinName = "RightRotate";
          toolTipKey = "ttvw-LeftPege";
          break;
        default:
          skinName = "Page2";
          toolTipKey = "ttvw-DualPage";
          break;
      }
      SkinServer.SetSkinImageButton(skinName, PageStyleButton);
      RedrawToolTip(PageStyleButton, mesServer.GetMessage(toolTipKey));
    }

    /// <summary>
    /// While the tooltip is active it is switched off around SetToolTip, so a tip already on screen
    /// is dropped and the new text is used from then on.
    /// </summary>
    private void RedrawToolTip(Control control, string text) {
      if (viewerToolTip.Active) {
        viewerToolTip.Active = false;
        viewerToolTip.SetToolTip(control, text);
        viewerToolTip.Active = true;
        return;
      }
      viewerToolTip.SetToolTip(control, text);
    }

    /// <summary>
    /// true selects the bookmark image. false selects the read-finish image, which is RfButton when
    /// LanguageID is "JP" in any letter case and RfButton2 otherwise. The choice is kept in
    /// lastBookmarkSkinFlag.
    /// </summary>
    private void BookmarkSkinChange(bool bm) {
      string finishSkin = (readerEnvServer.LanguageID.ToUpper() == "JP") ? "RfButton" : "RfButton2";
      string skinName = bm ? "BmButton" : finishSkin;
      SkinServer.SetSkinImageButton(skinName, sioriButton);
      lastBookmarkSkinFlag = bm;
    }

    /// <summary>
    /// true shows MaxButton for entering full screen; false shows ResumeButton, which
    /// NoFrameMaxSize selects while full screen is on.
    /// </summary>
    private void MaxButtonSkinChange(bool max) {
      string skinName = max ? "MaxButton" : "ResumeButton";
      SkinServer.SetSkinImageButton(skinName, maxSizeButton);
    }
    #endregion

    #region WindowButtons
    private void CloseButton_Click(object sender, EventArgs e) {
      vClosing = true;
      Close();
    }

    /// <summary>
    /// Flags are raised first so that both view boxes can ignore work started during shutdown. A
    /// failed save is logged and the viewer still leaves the list and closes its grid; closing is
    /// never cancelled by this handler.
    /// </summary>
    private void Viewer_Closing(object sender, CancelEventArgs e) {
      // The view boxes are flagged before anything is saved or closed.
      vClosing = true;
      ViewBox.IsClosing = true;
      ViewBoxNext.IsClosing = true;
      if (divideForm.Visible) {
        divideForm.Close();
      }
      try {
        // In post mode nothing is saved; instead every file directly under ToolKeyring in the
        // library path is deleted, and subdirectories are left alone. Any exception from either
        // branch ends this block and is only logged.
        if (fPostMode) {
          UserPreference preference = UserPreference.GetInstance();
          string keyringDir = preference.m_LibraryPath + @"\ToolKeyring";
          if (Directory.Exists(keyringDir)) {
            DirectoryInfo dirInfo = new DirectoryInfo(keyringDir);
            foreach (FileInfo file in dirInfo.GetFiles("*.*")) {
              File.Delete(file.FullName);
            }
          }
        }
        else {
          SaveViewerEnvironment();
        }
      }
      catch (Exception ex) {
        // Only the book's file name, not its full path, goes into the log with the exception.
        logServer.Log(LogService.LogType.Viewer, "Viewer Closing. Save failed. File=" + Path.GetFileName(fBookFileName) + "\n" + ex);
      }
      try {
        // The second block runs even if saving failed. Its exceptions are swallowed, so closing
        // continues whatever happens. The owner is detached by the book file name without
        // extension.
        if (staticViewerList.IndexOf(this) != -1) {
          staticViewerList.Remove(this);
        }
        if (owner != null) {
          owner.Detach(Path.GetFileNameWithoutExtension(fBookFileName));
        }
        GridClose();
        Hide();
      }
      catch (Exception) {
      }
    }

    /// <summary>
    /// The last state is recorded before minimizing. Restore bounds are captured only from Normal,
    /// because a maximized form's bounds are not its restore bounds.
    /// </summary>
    private void MinButton_Click(object sender, EventArgs e) {
      fLastWindowState = this.WindowState;
      if (this.WindowState == FormWindowState.Normal) {
        normalLocation = Location;
        normalSize = Size;
      }
      this.WindowState = FormWindowState.Minimized;
    }

    private void WinSizeButton_Click(object sender, EventArgs e) {
      ChangeWindowState();
      PostOperation();
    }

    /// <summary>
    /// Maximized while in full screen means the click leaves full screen through NoFrameMaxSize.
    /// From an ordinary Maximized, the window returns to Normal and the saved bounds are applied
    /// while layout is suspended, then the group panels are repositioned. From any other state, the
    /// current bounds are captured before maximizing.
    /// </summary>
    private void ChangeWindowState() {
      if (this.WindowState == FormWindowState.Maximized) {
        if (maximumStateFlag) {
          NoFrameMaxSize();
          return;
        }
        SuspendLayout();
        this.WindowState = FormWindowState.Normal;
        SetBounds(normalLocation.X, normalLocation.Y, normalSize.Width, normalSize.Height);
        Location = normalLocation;
        Size = normalSize;
        ResumeLayout();
        RelocationGroupPanel();
        return;
      }
      normalLocation = Location;
      normalSize = Size;
      this.WindowState = FormWindowState.Maximized;
    }
    #endregion

    #region DisplayRotate
    /// <summary>
    /// NoFrameMaxSize toggles, so calling it twice leaves maximumStateFlag as it was while
    /// rebuilding that mode against the freshly read screenRect.
    /// </summary>
    private void DisplayRotateNoFrame() {
      screenRect = API.apiGetDeskTopSize(false);
      NoFrameMaxSize();
      NoFrameMaxSize();
      Invalidate();
    }

    /// <summary>
    /// In full screen the window is hidden, put back to Normal, fitted to the new work area,
    /// maximized again and shown, and WorkPanel is resized to the new screen. Outside full screen a
    /// Normal window is only fitted, a minimized one is left alone, and a maximized one goes
    /// through the same hidden cycle with its border set to None.
    /// </summary>
    private void DisplayRotate() {
      if (maximumStateFlag) {
        SetDeskTopSize(false);
        screenRect = API.apiGetDeskTopSize(false);
        Hide();
        this.WindowState = FormWindowState.Normal;
        AdjustNormalWindow();
        this.WindowState = FormWindowState.Maximized;
        Show();
        WorkPanel.SetBounds(0, 0, screenRect.Width, screenRect.Height);
        SetPopUpCommandLocation();
        return;
      }
      SetDeskTopSize(true);
      if (this.WindowState == FormWindowState.Normal) {
        AdjustNormalWindow();
        return;
      }
      if (this.WindowState == FormWindowState.Minimized) return;
      Hide();
      this.WindowState = FormWindowState.Normal;
      AdjustNormalWindow();
      FormBorderStyle = FormBorderStyle.None;
      this.WindowState = FormWindowState.Maximized;
      Show();
    }

    /// <summary>
    /// Fits the window inside baseWorkSpace horizontally and baseWorkSpaceTaskBar vertically, then
    /// records the result as the restore bounds. Example: with a width of 1024, Left 600 and Width
    /// 600 give a right edge of 1200, so Left becomes 0. A width of 1200 is cut to 1024 with Left
    /// 0.
    /// </summary>
    private void AdjustNormalWindow() {
      if (baseWorkSpace.Width < Width) {
        Left = 0;
        Width = baseWorkSpace.Width;
      }
      else {
        int right = Left + Width;
        if (baseWorkSpace.Width < right) {
          Left = 0;
        }
      }
      if (baseWorkSpaceTaskBar.Height < Height) {
        Top = 0;
        Height = baseWorkSpaceTaskBar.Height;
      }
      else {
        int bottom = Top + Height;
        if (baseWorkSpaceTaskBar.Height < bottom) {
          Top = 0;
        }
      }
      normalLocation = Location;
      normalSize = Size;
    }

    /// <summary>
    /// This records that a rotation is pending; the relayout itself happens elsewhere. Out of
    /// full screen the group panels follow the size that has taken effect.
    /// </summary>
    private void Viewer_Resize(object sender, EventArgs e) {
      // IsDisplayChanged only raises reqDisplayRotate; nothing here clears it.
      if (IsDisplayChanged) {
        reqDisplayRotate = true;
      }
      if (!maximumStateFlag) {
        RelocationGroupPanel();
      }
    }

    /// <summary>
    /// Dual, Single and any mode not listed (such as Right) fit the whole page. Wide3 fits
    /// horizontally and Wide2 fits to half the width.
    /// </summary>
    private int MakeFitType() {
      switch (fViewMode) {
        case BookViewStyles.Dual:
        case BookViewStyles.Single:
          return FIT_ALL;
        case BookViewStyles.Wide3:
          return FIT_HORIZONTAL;
        case BookViewStyles.Wide2:
          return FIT_HORIZONTAL_HALF;
        default:
          return FIT_ALL;
      }
    }
    #endregion

    #region WorkPanel_Resize
    private void WorkPanel_Resize(object sender, EventArgs e) {
      WorkPanelResizeCore();
    }

    /// <summary>
    /// fDivideStep is reset and the grid resized on every call. All other steps need a skin. In
    /// full screen WorkPanel fills screenRect; otherwise it takes the work space less 16 pixels
    /// each way on Vista and 8 elsewhere. Example: an 800x600 work space off Vista gives 792x592.
    /// Page refitting then runs only for Maximized or Normal, not while minimized.
    /// </summary>
    private void WorkPanelResizeCore() {
      int type = MakeFitType();
      fDivideStep = 0;
      GridResize();
      if (fSkinUsed) {
        if (maximumStateFlag) {
          WorkPanel.SetBounds(0, 0, screenRect.Width, screenRect.Height);
        }
        else {
          int wOffset = (roleObj.IsVista() ) ? 16 : 8;
          int hOffset = ( roleObj.IsVista() ) ? 16 : 8;
          Rectangle workSpaceRect = GetWorkSpaceSize();
          WorkPanel.SetBounds( workSpaceRect.X, workSpaceRect.Y, workSpaceRect.Width - wOffset, workSpaceRect.Height - hOffset);
        }
        // The window-size button's tag, image and tooltip are matched to the real state. For
        // Normal they are rewritten only when the tag differs.
        if (this.WindowState == FormWindowState.Maximized) {
          SkinServer.SetSkinImageButton("WinNormal", WinSizeButton);
          WinSizeButton.TagText = "ToNormal";
          viewerToolTip.SetToolTip(WinSizeButton, mesServer.GetMessage("tt-WinSizeNormal"));
          OrderResizeByFitType(type);
        }
        if (this.WindowState == FormWindowState.Normal) {
          if (WinSizeButton.TagText != "ToMax") {
            SkinServer.SetSkinImageButton("WinMax", WinSizeButton);
            WinSizeButton.TagText = "ToMax";
            viewerToolTip.SetToolTip(WinSizeButton, mesServer.GetMessage("tt-WinSizeMax"));
          }
          OrderResizeByFitType(type);
        }
        // A picker at Half frame size has that size set again, so it is reapplied to the new panel
        // size.
        if (pickerMode) {
          int fSize = pickerScreen.GetFrameSize();
          if (fSize == (int)ImagePicker.FrameSize.Half) {
            pickerScreen.SetFrameSize((ImagePicker.FrameSize)fSize);
          }
        }
      }
    }
    #endregion

    #region maxSizeButton
    /// <summary>
    /// Only a double-click within the top 24 client pixels counts as a caption double-click.
    /// </summary>
    private void Viewer_DoubleClick(object sender, EventArgs e) {
      if (PointToClient(Control.MousePosition).Y < 24) {
        ChangeWindowState();
        PostOperation();
      }
    }

    private void maxSizeButton_Click(object sender, EventArgs e) {
      NoFrameMaxSize();
      PostOperation();
    }
    #endregion

    #region NoFrameMaxSize
    /// <summary>
    /// Toggles the frameless full screen. Picker mode is reset first in both directions, and focus
    /// returns to the viewer at the end.
    /// </summary>
    private void NoFrameMaxSize() {
      ResetPickMode();                          // 最大化は各画面との連動がとれないため []
      if (maximumStateFlag) {
        SetDeskTopSize(true);
        maximumStateFlag = false;
        WorkPanel.SuspendLayout();
        // maxFromWinState 1 restores the saved Normal bounds. 2 cycles Normal then Maximized so
        // the window is maximized again with its current border. Any other value leaves the window
        // state untouched.
        switch (maxFromWinState) {
          case 1:
            Location = normalLocation;
            Size = normalSize;
            WindowState = FormWindowState.Normal;
            break;
          case 2:
            Hide();
            WindowState = FormWindowState.Normal;
            WindowState = FormWindowState.Maximized;
            Show();
            break;
        }
        Rectangle workSpaceRect = GetWorkSpaceSize();
        WorkPanel.SetBounds(workSpaceRect.X, workSpaceRect.Y, workSpaceRect.Width, workSpaceRect.Height);
        WorkPanel.ResumeLayout();
        // The flag is already false here, so ToolBarVisibleSet inside RestoreCommandPanels can
        // show the groups again.
        RestoreCommandPanels();
        MaxButtonSkinChange(true);
        RedrawToolTip(maxSizeButton, mesServer.GetMessage("ttvw-Max"));       // "ドキュメントウィンドウを最大化します";
        DummyPanel(false);
        Update();
        // Reset so a later exit without a matching entry restores nothing.
        maxFromWinState = 0;
      }
      else {
        SetDeskTopSize(false);
        screenRect = API.apiGetDeskTopSize(false);
        // Panels are saved and hidden before the flag is set and the border removed.
        SaveCommandPanels();
        maximumStateFlag = true;
        SuspendLayout();
        WorkPanel.SuspendLayout();
        FormBorderStyle = FormBorderStyle.None;
        // Records where full screen was entered from. Entering from Maximized cycles the state
        // while hidden so maximizing happens again without a border. A minimized window matches no
        // case and leaves maxFromWinState unchanged.
        switch (this.WindowState) {
          case FormWindowState.Maximized:
            maxFromWinState = 2;
            Hide();
            this.WindowState = FormWindowState.Normal;
            this.WindowState = FormWindowState.Maximized;
            Show();
            break;
          case FormWindowState.Normal:
            maxFromWinState = 1;
            normalLocation = Location;
            normalSize = Size;
            this.WindowState = FormWindowState.Maximized;
            // Where no window manager maximizes the window (X without one), it is given the
            // screen itself.
            Bounds = screenRect;
            break;
        }
        WorkPanel.SetBounds(0, 0, screenRect.Width, screenRect.Height);

        SetPopUpCommandLocation();

        WorkPanel.BringToFront();
        WorkPanel.ResumeLayout();
        MaxButtonSkinChange(false);
        RedrawToolTip(maxSizeButton, mesServer.GetMessage("ttvw-Resume"));  // "ドキュメントウィンドウを元に戻します";
        ResumeLayout();
        PerformLayout();
      }
      GetViewerFocus();
    }
    #endregion

    #region Save/RestorecommandPanel
    /// <summary>
    /// Hides all four groups and records their bounds in toolBarPanels order. They stay hidden in
    /// full screen until RestoreCommandPanels calls ToolBarVisibleSet.
    /// </summary>
    private void SaveCommandPanels() {
      chapterGroupPanel.Visible = false;
      historyGroupPanel.Visible = false;
      moveGroupPanel.Visible = false;
      viewGroupPanel.Visible = false;
      commandPanelLocations[0].Location = chapterGroupPanel.Location;
      commandPanelLocations[0].Size = chapterGroupPanel.Size;
      commandPanelLocations[1].Location = historyGroupPanel.Location;
      commandPanelLocations[1].Size = historyGroupPanel.Size;
      commandPanelLocations[2].Location = viewGroupPanel.Location;
      commandPanelLocations[2].Size = viewGroupPanel.Size;
      commandPanelLocations[3].Location = moveGroupPanel.Location;
      commandPanelLocations[3].Size = moveGroupPanel.Size;
      cmdSaved = true;
    }

    /// <summary>
    /// Saved locations are restored first, and then the history, view and move groups are placed
    /// again. History ends at imageButtonShop's left edge at its saved top. View sits at (8,26),
    /// and move follows it and reaches past WorkPanel's right edge. Example: WorkPanel width 1000
    /// and view width 200 put move at X 208 with width 1000 - 208 + 16 = 808 off Vista. The chapter
    /// group keeps its saved location.
    /// </summary>
    private void RestoreCommandPanels() {
      Point location = new Point(0, 0);
      chapterGroupPanel.Location = commandPanelLocations[0].Location;
      historyGroupPanel.Location = commandPanelLocations[1].Location;
      viewGroupPanel.Location = commandPanelLocations[2].Location;
      moveGroupPanel.Location = commandPanelLocations[3].Location;
      moveGroupPanel.Width = WorkPanel.Width - moveGroupPanel.Left + 8;
      ///////////////////////////////////////////////////////////////////
      location.X = imageButtonShop.Left - historyGroupPanel.Width;       // *** R3ver3.2 ***
      location.Y = historyGroupPanel.Top;
      historyGroupPanel.Location = location;
      location.X = 8;
      location.Y = 26;
      viewGroupPanel.Location = location;
      location.X = 8 + viewGroupPanel.Width;
      location.Y = 26;
      moveGroupPanel.Location = location;
      int wOffset = ( roleObj.IsVista() ) ? 24 : 16;
      moveGroupPanel.Width = WorkPanel.Width - moveGroupPanel.Left + wOffset;
      ///////////////////////////////////////////////////////////////////
      cmdSaved = false;
      // The sub window buttons belong to full screen and are hidden on leaving it.
      closeButtonSub.Visible = false;
      winSizeButtonSub.Visible = false;
      minButtonSub.Visible = false;
      ToolBarVisibleSet();
    }
    #endregion
  }
}
