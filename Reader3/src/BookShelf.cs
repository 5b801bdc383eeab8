/*
 * Loads a folder's book records into a details ListView and mirrors that list into an image view,
 * with a separate scroll bar, info panel and sortable header buttons. EntryInfoToListView is the
 * entry point: it fills bookListView from the folder's .inf files or a saved custom list, sizes
 * and sorts it, then hands the same ListView to imageBookList as its data. The fListMode flag is
 * shared by nearly every method and chooses which of the two views the scroll bar, wheel and
 * keyboard drive. The list view is scrolled by moving it inside trayListView and setting a
 * negative Top, not by its own scrolling. Selection is shown through StateImageIndex values 0 to
 * 3, where bit 0 means selected and bit 1 means read-finished.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.Windows.Forms;


namespace Reader3 {
    public partial class BookShelf : Reader3.R3BaseForm {

        /// <summary>
        /// Skins the description panel and the info grid with the skin's background color, and
        /// gives each its own skinned scroll bar. The info grid has two columns, 70 and 300 pixels
        /// wide, with 16-pixel rows. UpdateGrid runs after the grid size, row height and widths are
        /// set, and before GridMode is turned on.
        /// </summary>
        private void SkinSetInfoPanels() {
            Color bgColor = skinServer.GetSkinImageColor("CB_Background");
            this.descPanel.BackColor = bgColor;
            this.descPanel.BackgroundOnly = true;
            skinServer.SetSkinImageScrollBar("SSb", this.smallScrollBar);
            this.descCaptionBox.BackColor = bgColor;
            this.descCaptionBox.ScrollBar = smallScrollBar;

            this.infoCaptionBox.BackColor = bgColor;
            skinServer.SetSkinImageScrollBar("SSb", this.infoScrollBar);
            this.infoCaptionBox.SetGridSize(this.infoRows, this.infoCols);
            this.infoCaptionBox.SetRowHeight(16);
            this.infoCaptionBox.SetColumnWidth(0, 70);
            this.infoCaptionBox.SetColumnWidth(1, 300);
            this.infoCaptionBox.ShowRows = infoShowRows;
            this.infoCaptionBox.ScrollBar = infoScrollBar;
            this.infoCaptionBox.UpdateGrid();
            this.infoCaptionBox.GridMode = true;
        }

        /// <summary>
        /// Shows the thumbnail for bookID, cached as &lt;bookID&gt;.bmp in the info folder of the
        /// selected folder. If the cache file is missing, it is built by exporting image 0 from the
        /// book file. If the book file is missing, or the export writes nothing, the picture box is
        /// hidden and the method still returns true. It returns false only when reading the bitmap
        /// fails; the broken cache file is then deleted so the next call rebuilds it.
        /// </summary>
        private bool SetThumbBmp(string jallelixFile, string bookID) {
            string bPath = folderServer.GetFolderPathname(folderButtonList.SelectedIndex);
            bool isV2Org = (folderServer.GetFolderID(folderButtonList.SelectedIndex) == "V2");
            InfoFolderService infoFolder = new InfoFolderService(bPath, isV2Org);
            string strThumbBmpPath = infoFolder.GetInfoFolderPath() + "\\" + bookID + ".bmp";
            if (!File.Exists(strThumbBmpPath)) {
                String strJallelixFile = bPath + "\\" + jallelixFile;
                if (File.Exists(strJallelixFile)) {
                    BookService bs = new BookService(strJallelixFile, true);
                    if (bs.HaveFile) {
                        bs.ExportImage(0, strThumbBmpPath);
                    }
                    bs.ServiceClose();
                    bs = null;
                    if (!File.Exists(strThumbBmpPath)) {
                        this.thumbPicBox.Visible = false;
                        return true;
                    }
                } else {
                    this.thumbPicBox.Visible = false;
                    return true;
                }
            }
            FileStream fs = null;
            try {
                fs = new FileStream(strThumbBmpPath, FileMode.Open, FileAccess.Read);
                // A copy is shown, since an image must not outlive the stream it was read from;
                // the one shown before is let go.
                Image old = thumbPicBox.Image;
                using (Image read = Image.FromStream(fs)) {
                    thumbPicBox.Image = new Bitmap(read);
                }
                // The old image is disposed only after the new one has been assigned, so the box
                // never holds a disposed image.
                if (old != null) old.Dispose();
                fs.Close();
                this.thumbPicBox.Visible = true;
                this.thumbPicBox.Update();
                return true;
            }
            catch (Exception) {
                if (fs != null) fs.Close();
                if (File.Exists(strThumbBmpPath)) File.Delete(strThumbBmpPath);
                return false;
            }
        }

        /// <summary>
        /// Closing the info panel turns the image view's tooltips back on, because tooltips and the
        /// panel are never shown together. Resizing then gives the freed height back to the lists.
        /// </summary>
        private void descPanelCloseButton_Click(object sender, EventArgs e) {
            this.descPanel.Visible = false;
            this.imageBookList.ToolTipMode = true;
            WorkSpaceResizing();
        }

        /// <summary>
        /// Stretches both lists down to the work-space bottom, less the info panel when it is
        /// visible. Example: workspace height 600, list top 40, caption 20, panel 150 and margin 10
        /// give 600-40+20-150-10 = 420. The image list's margin is 18 when isVista is set; the tray
        /// always uses 10.
        /// </summary>
        private void WorkSpaceResizing() {
            Rectangle rc = SkinServer.GetWorkSpaceRect(this);
            int margin = isVista ? 18 : 10;
            if ( this.descPanel.Visible) {
                this.imageBookList.Height = rc.Height - this.imageBookList.Top + SkinServer.GetCaptionHeight() - this.descPanel.Height - margin;
                this.trayListView.Height = rc.Height - this.trayListView.Top + SkinServer.GetCaptionHeight() - this.descPanel.Height - 10;
            } else {
                this.imageBookList.Height = rc.Height - this.imageBookList.Top + SkinServer.GetCaptionHeight() - margin;
                this.trayListView.Height = rc.Height - this.trayListView.Top + SkinServer.GetCaptionHeight() - 10;
            }
            // After the tray changes height, the list may end above the tray's bottom, so it is
            // pulled back down before scroll ranges are rebuilt.
            if( this.fListMode )
                ListViewBottomCheck();
            SetDisplayMode(this.fListMode);
        }

        /// <summary>
        /// Folder index 0 is handled as the download source. Saving a custom order is disabled
        /// there, and "download all" is offered only there, and only while something is selected.
        /// </summary>
        private void listViewContextMenu_Popup(object sender, EventArgs e) {
            this.menuBookInfo.Checked = this.descPanel.Visible;
            this.menuSize.Enabled = !this.fListMode;
            this.menuCustom.Enabled = folderButtonList.SelectedIndex == 0 ? false  : true ;
            this.SizeSubMenuCheckSettings();
            this.menuDownloadAll.Visible = false;
            if (folderButtonList.SelectedIndex == 0 && this.bookListView.SelectedIndices.Count != 0) {
                this.menuDownloadAll.Visible = true;
            }
        }

        /// <summary>
        /// Clears all three size items, then checks the one matching the image view's current book
        /// size. If the size is none of the three, nothing is checked.
        /// </summary>
        private void SizeSubMenuCheckSettings() {
            this.menuLargeSize.Checked = false;
            this.menuMediumSize.Checked = false;
            this.menuSmallSize.Checked = false;
            switch (this.imageBookList.BookSize) {
                case ImageBookListView.BookImageSize.Large:
                    this.menuLargeSize.Checked = true;
                    break;
                case ImageBookListView.BookImageSize.Medium:
                    this.menuMediumSize.Checked = true;
                    break;
                case ImageBookListView.BookImageSize.Small:
                    this.menuSmallSize.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Toggles the info panel and sets tooltips to the opposite state. In list mode, opening
        /// the panel also requests a list redraw.
        /// </summary>
        private void menuBookInfo_Click(object sender, EventArgs e) {
            this.descPanel.Visible = !this.descPanel.Visible;
            this.imageBookList.ToolTipMode = !this.descPanel.Visible;
            WorkSpaceResizing();
            if (descPanel.Visible && fListMode) {
                reqBookListViewRedraw = true;
            }
        }

        /// <summary>
        /// Header combo index 5 means custom order. In that case the saved custom list is loaded,
        /// and CurrentSort later leaves that order untouched. The info panel is cleared first,
        /// because the old selection is about to disappear.
        /// </summary>
        private void EntryInfoToListView(string booksFolder,  bool v2Org) {
            this.selectFolder = booksFolder;
            this.ShowBookInformation(null);
            bool custom = (headerComboBox.SelectedIndex == 5) ;
            this.EntryInfoToListViewProc(custom , v2Org);
            return;
        }

        /// <summary>
        /// Rebuilds bookListView while it is hidden and between BeginUpdate and EndUpdate. The
        /// record names go into lvInfFiles, and each record with a non-empty Id becomes one row.
        /// After the rows are added, the list is sized and sorted, and imageBookList is pointed at
        /// the same ListView. Finally the current display mode is re-applied.
        /// </summary>
        private void EntryInfoToListViewProc(bool custom, bool v2Org) {
            UserPreference prefs = UserPreference.GetInstance();
            string keyringPrefix = prefs.m_KeyringPath + "\\";
            this.bookListView.Visible = false;
            this.bookListView.BeginUpdate();
            this.bookListView.Items.Clear();
            BookInfoServer server = new BookInfoServer(selectFolder, v2Org);
            this.lvInfFiles.Clear();
            try {
                // The custom list is used only when it exists on disk; otherwise every *.inf file
                // is listed, as in normal mode.
                if (custom) {
                    CustomListServer cusServer = new CustomListServer(selectFolder, v2Org);
                    if (cusServer.IsCustomListExists()) {
                        cusServer.LoadListToArray(ref lvInfFiles);
                    } else {
                        server.GetInfoFiles("*.inf", ref lvInfFiles);
                    }
                } else {
                    server.GetInfoFiles("*.inf", ref lvInfFiles);
                }
            } catch (Exception ) {
                this.SplashClose();
                MessageBox.Show( mesServer.GetMessage("lb-mb-InfErro") + "\n" + this.selectFolder , mesServer.GetMessage("cap-Error"), MessageBoxButtons.OK, MessageBoxIcon.Error
                    );
            }
            try {
                this.lblBookCount.Text = this.lvInfFiles.Count.ToString() + " " + mesServer.GetMessage("sysMes-209");
                if (lvInfFiles.Count != 0) {
                    this.Cursor = Cursors.WaitCursor;
                    ArrayList infObj = server.GetInfFilesStruct(this.lvInfFiles);
                    // SubItems[0] is the item text, so subItemTexts[i] ends up in SubItems[i + 1]: the
                    // id in SubItems[5], the read-finished flag in SubItems[13], the reading of
                    // the title in SubItems[14] and the folder name (the downloading mark) in
                    // SubItems[18].
                    String[] subItemTexts = new String[19];
                    // The same subItemTexts array is filled again for every record; AddRange
                    // copies its strings into new sub-items, so the rows do not share entries.
                    foreach (BookInfoServer.InfStruct inf in infObj) {
                        // Records without an Id are skipped, so the count label can be higher than
                        // the number of rows.
                        if (inf.Id.Length != 0) {
                            ListViewItem lvItem = new ListViewItem();
                            lvItem.UseItemStyleForSubItems = false;
                            lvItem.SubItems.Clear();
                            lvItem.Text = CheckNullToEmptyString(inf.BookName);
                            subItemTexts[0] = CheckNullToEmptyString(inf.WriterName);
                            string buyDate = CheckNullToEmptyString(server.GetBuyDate(inf.Id));
                            // The buy date is normalised by GetFileDate, which can turn a short
                            // year into four digits. A year it cannot parse throws, and the
                            // general catch below reports it.
                            subItemTexts[1] = CheckNullToEmptyString(GetFileDate(buyDate));
                            subItemTexts[2] = CheckNullToEmptyString(inf.AccDate);
                            subItemTexts[3] = CheckNullToEmptyString(inf.Comment);
                            subItemTexts[4] = CheckNullToEmptyString(inf.Id);
                            subItemTexts[5] = CheckNullToEmptyString(inf.File);
                            subItemTexts[6] = CheckNullToEmptyString(inf.Page);
                            subItemTexts[7] = CheckNullToEmptyString(inf.ISBN);
                            subItemTexts[8] = CheckNullToEmptyString(inf.PublisherName);
                            subItemTexts[9] = CheckNullToEmptyString(inf.SeriesName);
                            subItemTexts[10] = CheckNullToEmptyString(inf.BookClassID);
                            subItemTexts[11] = CheckNullToEmptyString(inf.BookDate);
                            string bookFinished = CheckNullToEmptyString(inf.ReadFinish);
                            subItemTexts[12] = bookFinished;
                            // State image 2 marks a finished book and 0 an unread one; neither
                            // starts as selected.
                            lvItem.StateImageIndex = (bookFinished == "true") ? 2 : 0;
                            subItemTexts[13] = CheckNullToEmptyString(inf.BookNameK);
                            subItemTexts[14] = "";
                            subItemTexts[15] = CheckNullToEmptyString(inf.WriterNameK);
                            subItemTexts[16] = "";
                            subItemTexts[17] = CheckNullToEmptyString(inf.FolderName);
                            // The rental state comes from the book's .ck file in the keyring
                            // folder. When that file cannot be prepared, the state falls back to
                            // "0", which leaves the row white.
                            string ckPath = keyringPrefix + inf.Id + ".ck";
                            R3Crypto fCrypto = new R3Crypto(ckPath); 
                            string rental;
                            if (fCrypto.IsCryptoReady) {
                                rental = fCrypto.CkRentalStatusByHeader.ToString();
                            } else {
                                 rental = "0";
                            }

                            lvItem.SubItems.AddRange(subItemTexts);
                            // Grey text marks a row whose book file is not in the folder. The
                            // background is aquamarine for rental state "1", light slate grey for
                            // "2", and white otherwise.
                            Color cFore = File.Exists(this.selectFolder + "\\" + inf.File) ? Color.Black : Color.Gray;
                            Color cBack = Color.White;
                            if (rental == "1") {
                                cBack = Color.Aquamarine;
                            }

                            if (rental == "2") {
                                cBack = Color.LightSlateGray;
                            }

                            // Only the first five sub-items get these colors: title, writer, buy
                            // date, access date and comment. UseItemStyleForSubItems was set to
                            // false above so that each sub-item's own colors take effect.
                            for( int i=0; i<5; i++ ) {
                                lvItem.SubItems[i].ForeColor = cFore;
                                lvItem.SubItems[i].BackColor = cBack;
                            }

                            bookListView.Items.Add(lvItem);
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException ) {
                MessageBox.Show(mesServer.GetMessage("sysMes-87"), mesServer.GetMessage("cap-Error"), MessageBoxButtons.OK, MessageBoxIcon.Error
                    );
            }

            catch (Exception ) {
                MessageBox.Show(mesServer.GetMessage("lb-mb-InfException"),mesServer.GetMessage("cap-Error"), MessageBoxButtons.OK, MessageBoxIcon.Error
                    );
            }
            // The steps below run even after a caught error, so the update is always ended and the
            // cursor restored.
            this.bookListView.EndUpdate();
            this.SetListViewHeight();
            this.CurrentSort();
            this.imageBookList.Clear();
            this.imageBookList.SetFolder(selectFolder, v2Org);
            this.imageBookList.BookList = this.bookListView;
            SplashClose();
            // In image mode the image view is rebuilt from the freshly sorted list, and its
            // selection is restored from the list's selection. In list mode, only a repaint is
            // needed.
            if (!this.fListMode) {
                SetDisplayMode(this.fListMode);
                imageBookList.ImageUpdate();
                SetDisplayMode(this.fListMode);
                imageBookList.RestoreSelectedFromListView();
                this.reqRedrawBookList = true;
            } else {
                SetDisplayMode(this.fListMode);
                bookListView.Invalidate();
            }
            LibraryButtonsEnabler(true);
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Turns a null field into "", so that the sub-item texts and comparisons such as == "true"
        /// never see null.
        /// </summary>
        private String CheckNullToEmptyString(String data) {
            if (data == null)
                return "";
            else
                return data;
        }

        /// <summary>
        /// Sizes the list to hold every row plus one extra row's height, because the tray, not the
        /// ListView, does the scrolling. Example: 10 rows of 17 px give 17*(10+1) = 187. An empty
        /// list gets height 0. Top is reset to 0, which scrolls back to the start.
        /// </summary>
        private void SetListViewHeight() {
            if (this.bookListView.Items.Count == 0) {
                this.bookListView.Height = 0;
            } else {
                this.bookListView.Height = Get_LV_ITEM_HEIGHT() * (bookListView.Items.Count +1) ;
            }
            this.bookListView.Top = 0;
        }

        private void listStyleButton_Click(object sender, EventArgs e) {
            this.ShowImageListView();
        }

        /// <summary>
        /// Switching to image mode resets the tray to the top and disables the small buttons while
        /// the images are built. It then rebuilds the scroll bar and copies the list selection into
        /// the image view. Switching to list mode refreshes the state images first, so the rows
        /// show the selection made in image mode.
        /// </summary>
        private void ShowImageListView() {
            this.fListMode = !this.fListMode;
            if (!this.fListMode) {
                this.imageBookList.ResetTop();
                this.SetDisplayMode(this.fListMode);
                LibraryButtonsEnablerSmall(false);
                this.imageBookList.ImageUpdate();
                LibraryButtonsEnablerSmall(true);
                LvScrollBarEnable();
                this.imageBookList.RestoreSelectedFromListView();
            } else {
                LvCheckBoxUpdate();
                this.SetDisplayMode(this.fListMode);
            }
        }

        /// <summary>
        /// Stores the mode, so callers that pass fListMode leave it unchanged. List mode hides the
        /// image view and gives focus to the scroll bar. Image mode brings the image view to the
        /// front. The scroll bar range is rebuilt for whichever view is now active.
        /// </summary>
        private void SetDisplayMode(bool mode) {
            this.fListMode = mode;
            if (mode) {
                this.imageBookList.Visible = false;
                this.ListViewEnabler(true);
                LvScrollBarEnable();
                this.lvScrollBar.Focus();
            } else {
                this.ListViewEnabler(false);
                if (!imageBookList.Visible) {
                    imageBookList.Visible = true;
                }
                this.imageBookList.BringToFront();
                LvScrollBarEnable();
            }
            SetListButton();
        }

        /// <summary>
        /// Sets Visible only when it changes, which avoids redundant show or hide calls.
        /// </summary>
        private void ListViewEnabler(bool visible) {
            if (bookListView.Visible != visible) {
                bookListView.Visible = visible;
            }
        }

        private void SetLvColumnWidth(int col, int width ) {
            this.bookListView.Columns[col].Width = width;
        }

        /// <summary>
        /// The scroll value is a pixel offset. It moves the list, or the image tray, up by that
        /// many pixels; for example, a value of 34 sets Top to -34.
        /// </summary>
        private void lvScrollBar_ValueChanged(object sender, EventArgs e) {
            if (this.fListMode) {
                this.bookListView.Top = - this.lvScrollBar.Value ;
                this.bookListView.Invalidate();
            }else {
                this.imageBookList.ImageTray.Top = - this.lvScrollBar.Value;
                this.imageBookList.ImageUpdateNow();
            }
        }

        //行キーボード操作でスクロールバーを上下する
        private void LvScrollByKey(bool isDownKey) {
            // The row checked is the focused row's neighbour in the key's direction, which is the
            // row the key will move to. At the first or last row, the focused row itself is
            // checked.
            ListViewItem item = this.bookListView.FocusedItem;
            if (item != null) {
                int sIndex = this.bookListView.Items.IndexOf(item);
                if (sIndex != 0 && sIndex != this.bookListView.Items.Count -1) {
                    sIndex += isDownKey ? 1 : -1;
                }
                Rectangle rcItem = this.bookListView.GetItemRect(sIndex);
                int dTop = rcItem.Top + this.bookListView.Top;
                //TOPが見た目見えなくなった
                if ( dTop < 0) {
                    this.ItemToTop(rcItem, sIndex);
                }
                dTop = rcItem.Top + rcItem.Height + this.bookListView.Top;
                //Bottomが見た目見えなくなった
                if ( dTop > this.trayListView.Height ) {
                    this.ItemToBottom(rcItem, sIndex);
                }
                // The flag makes the next SelectedIndexChanged refresh the state images, so the
                // keyboard selection is shown.
                this.lvKeyDown = true;
            }
        }
        //itemRectをListViewのTopに配置する
        private void ItemToTop(Rectangle itemRect, int index) {
            // Puts the row at the tray's top edge. The scroll value is index times row height; for
            // example, row 12 at 17 px gives 204.
            this.bookListView.Top = - itemRect.Top;
            this.lvScrollBar.Value = index * itemRect.Height;
            this.bookListView.Update();
        }

        //itemRectをListViewtのBottomに配置する
        private void ItemToBottom(Rectangle itemRect, int index) {
            // Scrolls so that row index becomes the last visible row. Example: tray 120 px and
            // rows 17 px give 7 visible lines; for index 20, the top row is 13. btIndex equals
            // index again. If that row would still stick out below the tray, the top moves down
            // one more row.
            int topIndex = index - GetLvVisibleLines();
            int btIndex = topIndex + GetLvVisibleLines();
            Rectangle rcItem = this.bookListView.GetItemRect(btIndex);
            int dTop = rcItem.Top + rcItem.Height + this.bookListView.Top;
            if ( dTop > this.trayListView.Height ) {
                topIndex++;
            }
            Rectangle trayRcItem = this.bookListView.GetItemRect(topIndex);
            this.ItemToTop(trayRcItem, topIndex);
            return;
        }

        //ListViewにおける，トップに位置する項目を返す
        private ListViewItem GetLvTopItem() {
            // Returns the first row whose top, measured in tray coordinates, is at or below the
            // tray's top edge. That row is the first one fully scrolled into view. It returns null
            // for an empty list or when no row qualifies.
            for( int i=0; i<this.bookListView.Items.Count; i++ ) {
                int dTop = this.bookListView.GetItemRect(i).Top + this.bookListView.Top;
                if ( dTop >= 0) {
                    return this.bookListView.Items[i];
                }
            }
            return null;
        }

        //ListViewにおける，トップに位置する項目のインデックスを返す
        private int GetLvTopItemIndex() {
            // Falls back to row 0 when there is no top row, so the scroll bar restarts at 0.
            ListViewItem item = this.GetLvTopItem();
            if (item != null) {
                return this.bookListView.Items.IndexOf(item);
            } else {
                return 0;
            }
        }

        private int GetLvVisibleLines() {
            // Integer division drops a partly visible row. For example, 120 / 17 gives 7.
            return this.trayListView.Height / Get_LV_ITEM_HEIGHT();
        }

        //ListView MouseWhellイベント
        private void bookListView_MouseWheelEx(object sender, MouseEventArgs e) {
            // A negative Delta, which means the wheel turned toward the user, scrolls down by
            // pressing the bar's down button. This handler acts only in list mode, and only while
            // the bar is enabled.
            if (this.fListMode && this.lvScrollBar.Enabled)
                if (e.Delta < 0)
                    this.lvScrollBar.ExecDownButton();
                else
                    this.lvScrollBar.ExecUpButtonPush();
        }

        //LargeImage MouseWhellイベント
        private void imageBookList_MouseWheelEx(object sender, MouseEventArgs e) {
            // Image-mode counterpart of the list wheel handler, with the same direction rule.
            if (!this.fListMode && this.lvScrollBar.Enabled)
                if (e.Delta < 0)
                    this.lvScrollBar.ExecDownButton();
                else
                    this.lvScrollBar.ExecUpButtonPush();
        }

        /// <summary>
        /// When the list is taller than the tray but its bottom sits above the tray's bottom, Top
        /// is raised so the bottoms line up. Example: tray 200, list 300, Top -150 gives bottom
        /// 150, so Top becomes 200-300 = -100.
        /// </summary>
        private void ListViewBottomCheck() {
            if ( this.trayListView.Height > this.bookListView.Height) {
                return;
            }
            int lvBottom = this.bookListView.Top + this.bookListView.Height;
            if ( lvBottom  < this.trayListView.Height) {
                this.bookListView.Top = this.trayListView.Height - this.bookListView.Height;
            }
        }

        private int Get_LV_ITEM_HEIGHT() {
            return bookListView.ItemHeight;
        }

        /// <summary>
        /// In list mode, the range is the list height minus the tray height, and one step is one
        /// row. The value is recomputed from the current top row. For example, 187-120 gives a
        /// range of 67 with 17-px steps. In image mode, the range is the tray height minus the view
        /// height, with a large step of range/32 (640 gives 20) and a value reset to 0. The bar is
        /// disabled whenever everything fits.
        /// </summary>
        private void LvScrollBarEnable() {
            if ( this.fListMode) {
                if( this.trayListView.Height >= this.bookListView.Height) {
                    this.lvScrollBar.Enabled = false;
                    this.bookListView.Top = 0;
                    return;
                }
                int range = this.bookListView.Height - this.trayListView.Height;
                this.lvScrollBar.Minimum = 0;
                this.lvScrollBar.Maximum = range;
                this.lvScrollBar.LargeChange = Get_LV_ITEM_HEIGHT();
                this.lvScrollBar.SmallChange = this.lvScrollBar.LargeChange;
                this.lvScrollBar.Value = GetLvTopItemIndex() *  Get_LV_ITEM_HEIGHT();
                this.lvScrollBar.Enabled = true;
            }else {
                int trayHeight = this.imageBookList.Height;
                int scrollHeight = this.imageBookList.ImageTray.Height;
                if (trayHeight > scrollHeight) {
                    this.lvScrollBar.Enabled = false;
                    return;
                }
                int range = (scrollHeight - trayHeight) ;
                this.lvScrollBar.Minimum = 0;
                this.lvScrollBar.Maximum = range;
                this.lvScrollBar.LargeChange = range / 32;
                this.lvScrollBar.SmallChange = 1;
                this.lvScrollBar.Value = 0;
                this.lvScrollBar.Enabled = true;
            }
        }

        /// <summary>
        /// Counts the rows whose label area lies entirely inside the list's own size, measured from
        /// its origin. A row that is only partly inside is not counted.
        /// </summary>
        private int GetLvViewRows() {
            int rows = 0;
            Rectangle rcList = this.bookListView.Bounds;
            rcList.X = 0;
            rcList.Y = 0;
            for( int i=0; i< this.bookListView.Items.Count; i++) {
                Rectangle rcSubItem = this.bookListView.GetItemRect(i, ItemBoundsPortion.Label);
                if( rcList.Contains(rcSubItem)) {
                    rows++;
                }
            }
            return rows;
        }

        /// <summary>
        /// A year part shorter than four characters is offset by 1988. For example, "5/03/01"
        /// becomes "1993/03/01". Dates without a "/" or with a four-digit year are returned as they
        /// are.
        /// </summary>
        private String GetFileDate(String date) {
            int index = date.IndexOf("/");
            if (index != -1) {
                String year = date.Substring(0,index);
                if (year.Length <4 ) {
                    Int32 toYear = Convert.ToInt32(year);
                    toYear = 1988 + toYear;
                    return toYear.ToString() + date.Substring(index, date.Length - index);
                }
            }
            return date;
        }

        private void bookListView_ItemDrag(object sender, ItemDragEventArgs e) {
            // Dragging a row carries the ListViewItem itself as the data.
            this.bookListView.DoDragDrop(e.Item as ListViewItem, DragDropEffects.Copy | DragDropEffects.Move);
        }

        /// <summary>
        /// Drops are refused in folder index 0. Elsewhere, only a dragged ListViewItem is accepted,
        /// as a move.
        /// </summary>
        private void bookListView_DragEnter(object sender, DragEventArgs e) {
            if (folderButtonList.SelectedIndex == 0) {
                return;
            }
            if (e.Data.GetDataPresent(typeof(ListViewItem))) {
                e.Effect = DragDropEffects.Move;
            }
        }

        /// <summary>
        /// The row recorded by the double-click MouseDown becomes the only selection. Every other
        /// selected row is unselected, and its state image is cleared. Folder 0 downloads the book.
        /// Elsewhere, the viewer is requested through reqExecuteViewer rather than started here,
        /// unless the book is still downloading.
        /// </summary>
        private void bookListView_DoubleClick(object sender, EventArgs e) {
            if (this.lvDblClickItem != null) {
                this.lvDblClickItem.Selected = true;
                this.lvDblClickItem.Focused = true;
                foreach (ListViewItem it in this.bookListView.Items) {
                    if ((it != this.lvDblClickItem) && it.Selected) {
                        it.Selected = false;
                        this.lvImageChecked(it, false);
                    }
                }
                if (folderButtonList.SelectedIndex == 0) {
                    DownloadContents();
                } else {
                    if (!this.IsDownloadItem())
                        this.reqExecuteViewer = true;
                }
            }
        }

        /// <summary>
        /// Same choice as the list double-click, but the viewer is started directly instead of
        /// through the request flag.
        /// </summary>
        private void imageBookList_DoubleClick(object sender, EventArgs e) {
            if (folderButtonList.SelectedIndex == 0) {
                DownloadContents();
            } else {
                if (!this.IsDownloadItem())
                    this.ExecuteViewer();
            }
        }

        //ダウンロード中かをチェックする
        private bool IsDownloadItem() {
            // Only a selected row whose id (SubItems[5]) equals lastBookID is checked. If that row
            // carries the downloading mark, the user is told, DropFileMove is called, and true
            // stops the viewer from opening.
            if (this.bookListView.SelectedIndices.Count != 0) {
                for (int i = 0; i < this.bookListView.SelectedIndices.Count; i++) {
                    ListViewItem item = this.bookListView.Items[this.bookListView.SelectedIndices[i]];
                    if (this.lastBookID == item.SubItems[5].Text) {
                        string subKey = item.SubItems[18].Text;
                        if (subKey == "ダウンロード中") {
                            string mes = mesServer.GetMessage("sysMes-88") + "\n\n"
                                + mesServer.GetMessage("sysMes-89");
                            MessageBox.Show(mes, mesServer.GetMessage("cap-Info"), MessageBoxButtons.OK
                                , MessageBoxIcon.Information);
                            this.DropFileMove(0, lastBookID);
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The info panel and focus follow the selection only when exactly one row is selected.
        /// With several rows selected, the panel keeps its previous contents.
        /// </summary>
        private void bookListView_SelectedIndexChanged(object sender, EventArgs e) {
            int selCnt = this.bookListView.SelectedIndices.Count;
            if (selCnt != 0) {
                if (selCnt == 1) {
                    ListViewItem item = this.bookListView.Items[this.bookListView.SelectedIndices[selCnt - 1]];
                    item.Focused = true;
                    this.ShowBookInformation(item);
                    item.Checked = false;
                }
                if (this.lvKeyDown) {
                    this.lvKeyDown = false;
                    this.LvCheckBoxUpdate();
                }
            }
        }

        //ListViewのCheckBoxの更新を行う
        private void LvCheckBoxUpdate() {
            // Rebuilds every state image from two facts: selection adds 1 and a read-finished flag
            // adds 2. For example, a selected finished row gets 3. The real Checked state is
            // always cleared, so only the images show marks.
            for (int nCnt = 0; nCnt < this.bookListView.Items.Count; nCnt++) {
                String isReadFinished = this.bookListView.Items[nCnt].SubItems[13].Text;
                ListViewItem item = this.bookListView.Items[nCnt];
                int index = item.Selected ? 1 : 0;
                item.Checked = false;
                if (isReadFinished == "true") {
                    index += 2;
                }
                item.StateImageIndex = index;
            }
        }

        //すべての選択を解除する
        private void LvUnselectAll() {
            // Unselects every row, resets its image to the unselected variant, and clears the info
            // panel.
            foreach (ListViewItem it in this.bookListView.Items) {
                if (it.Selected) {
                    it.Selected = false;
                    lvImageChecked(it, false);
                }
            }
            ShowBookInformation(null);
        }

        //リストビューのイメージのみの選択アップデートを行う
        private void lvImageChecked(ListViewItem item, bool check) {
            // Sets or clears the selected bit and keeps the finished bit, so 2 and 3 change only
            // between each other. An index of -1, or any value outside 0 to 3, is left unchanged.
            if (item.StateImageIndex == -1) {
                return;
            }
            switch (item.StateImageIndex) {
                case 0:
                case 1:
                    if (check) {
                        item.StateImageIndex = 1;
                    } else {
                        item.StateImageIndex = 0;
                    }
                    break;
                case 2:
                case 3:
                    if (check) {
                        item.StateImageIndex = 3;
                    } else {
                        item.StateImageIndex = 2;
                    }
                    break;
            }
        }

        //リストビューのイメージの現状チエックを行う
        private bool lvImageChecked(ListViewItem item) {
            // Odd indexes (1 and 3) mean selected. Every other value, including -1, reads as not
            // selected.
            switch (item.StateImageIndex) {
                case 0:
                    return false;
                case 1:
                    return true;
                case 2:
                    return false;
                case 3:
                    return true;
            }
            return false;
        }

        private void LvInvertSelect() {
            // In list mode the image refresh is deferred through reqListViewCheckboxUpdate. In
            // image mode the image view copies the new selection at once.
            ListViewItem item = this.bookListView.FocusedItem;
            if (item != null) {
                item.Selected = !item.Selected;
                if (fListMode) {
                    this.reqListViewCheckboxUpdate = true;
                } else {
                    imageBookList.RestoreSelectedFromListView();
                }
            }
        }

        private void bookListView_MouseDown(object sender, MouseEventArgs e) {
            // On the second click, the row under the mouse is stored for DoubleClick, but only if
            // something is already selected.
            if (e.Clicks == 2) {
                int selectedItemNum = this.bookListView.SelectedIndices.Count;
                if (selectedItemNum != 0) {
                    ListViewItem item = this.bookListView.GetItemAt(e.X, e.Y);
                    this.lvDblClickItem = item;
                }
            } else {
                ListViewItem item = this.bookListView.GetItemAt(e.X, e.Y);
                if (item == null) {
                    this.lvDblClickItem = null;
                    return;
                }

                // A click within 16 px of the left edge, where the state image is drawn, toggles
                // that row's selection.
                if (e.X < 16) {
                    item.Selected = !item.Selected;
                }
                this.lvDblClickItem = null;
            }
        }

        private void bookListView_MouseUp(object sender, MouseEventArgs e) {
            // Every mouse release requests a state-image refresh. When nothing is left selected,
            // the info panel is cleared.
            this.reqListViewCheckboxUpdate = true;
            int selectedItemNum = this.bookListView.SelectedIndices.Count;
            if (selectedItemNum == 0) {
                this.ShowBookInformation(null);
            }
        }

        private void trayListView_Click(object sender, EventArgs e) {
            LvUnselectAll();
        }

        private void imageBookList_SelectedIndexChanged(object sender, EventArgs e) {
            int selectedItemNum = this.bookListView.SelectedIndices.Count;
            if (selectedItemNum == 0) {
                this.ShowBookInformation(null);
            }
        }

        private void imageBookList_SelectionUpdated(object sender, EventArgs e) {
        }

        /// <summary>
        /// Saves the current row order of bookListView as the custom list of the selected folder,
        /// then reports success or failure. It does nothing when there are no folders.
        /// </summary>
        private void menuCustom_Click(object sender, EventArgs e) {
            if (folderButtonList.Count == 0) {
                return;
            }
            string bPath = folderServer.GetFolderPathname(folderButtonList.SelectedIndex);
            bool isV2Org = (folderServer.GetFolderID(folderButtonList.SelectedIndex) == "V2");
            CustomListServer server = new CustomListServer(bPath, isV2Org);
            bool success = server.SaveListToFile(this.bookListView);
            MessageBox.Show(mesServer.GetMessage(success ? "lb-mb-SaveCustom" : "lb-mb-SaveCustomFailed"), this.messageInformation, MessageBoxButtons.OK,
                success ? MessageBoxIcon.Information : MessageBoxIcon.Stop);
        }

        private void menuUpdateListView_Click(object sender, EventArgs e) {
            int selIndex = folderButtonList.SelectedIndex;
            folderButtonList.SelectedIndex = selIndex;
        }

        /// <summary>
        /// Puts every header button into the unsorted state, "n", with no arrow. It also skins the
        /// list scroll bar. Nothing happens unless skins are used.
        /// </summary>
        private void SkinSetColumnHeader() {
            if (this.fSkinUsed) {
                skinServer.SetSkinImageButton("ColHeader", this.titleButton, SkinService.Arrow.None);
                titleButton.TagText = "n";
                skinServer.SetSkinImageButton("ColHeader", this.authorButton, SkinService.Arrow.None);
                authorButton.TagText = "n";
                skinServer.SetSkinImageButton("ColHeader", this.buyDateButton, SkinService.Arrow.None);
                buyDateButton.TagText = "n";
                skinServer.SetSkinImageButton("ColHeader", this.accDateButton, SkinService.Arrow.None);
                accDateButton.TagText = "n";
                skinServer.SetSkinImageButton("ColHeader", this.descButton, SkinService.Arrow.None);
                descButton.TagText = "n";
                skinServer.SetSkinImageScrollBar("LSb", this.lvScrollBar);
            }
        }

        private void SetHeaderList() {
            this.headerButtonList.Add(this.titleButton);
            this.headerButtonList.Add(this.authorButton);
            this.headerButtonList.Add(this.buyDateButton);
            this.headerButtonList.Add(this.accDateButton);
            this.headerButtonList.Add(this.descButton);
        }

        /// <summary>
        /// Header clicks cycle the order from n to d, d to u, u to d, where d is descending and u
        /// is ascending. Only a first click from n resets the other headers. Header 0 sorts on
        /// column 14, header 1 on SORT_WRITER, and headers 2 to 4 on their own index.
        /// </summary>
        private void listViewColumnButton_Click(object sender, EventArgs e) {
            ImageButton btn = (ImageButton)sender;
            if (btn.TagText == "n") {
                this.ResetHeaderColumn();
                btn.TagText = "d";
                this.SkinSetSortButton(false);
                SkinServer.SetSkinImageButton("ColHeader", btn, SkinService.Arrow.Down);
                listViewItemSorter.Order = SortOrder.Descending;
            } else if (btn.TagText == "d") {
                btn.TagText = "u";
                SkinServer.SetSkinImageButton("ColHeader", btn, SkinService.Arrow.Up);
                listViewItemSorter.Order = SortOrder.Ascending;
                this.SkinSetSortButton(true);
            } else {
                btn.TagText = "d";
                SkinServer.SetSkinImageButton("ColHeader", btn, SkinService.Arrow.Down);
                listViewItemSorter.Order = SortOrder.Descending;
                this.SkinSetSortButton(false);
            }
            this.sortButton.Visible = true;
            switch (btn.Index) {
                case 0:
                    listViewItemSorter.Column = 14;
                    break;
                case 1:
                    listViewItemSorter.Column = SORT_WRITER;
                    break;
                default:
                    listViewItemSorter.Column = btn.Index;
                    break;
            }

            // The combo box is synced so that CurrentSort reuses this column after the next
            // reload.
            this.headerComboBox.SelectedIndex = btn.Index;
            // The sorter is removed right after Sort, because a ListView with a sorter set would
            // also sort later additions.
            bookListView.ListViewItemSorter = listViewItemSorter;
            bookListView.Sort();
            bookListView.ListViewItemSorter = null;
            this.SetBookInfoPanelFromLvTop();

            if (!this.fListMode) {
                reqRedrawBookList = true;
            } else {
                bookListView.Invalidate();
            }
        }

        private void ResetHeaderColumn() {
            this.LvColHeaderToNormal(this.titleButton);
            this.LvColHeaderToNormal(this.authorButton);
            this.LvColHeaderToNormal(this.buyDateButton);
            this.LvColHeaderToNormal(this.accDateButton);
            this.LvColHeaderToNormal(this.descButton);
        }

        /// <summary>
        /// Re-applies the header chosen in the combo box, using that header's TagText. Only "d"
        /// sorts descending, so "u" and an unsorted "n" both sort ascending. Index 5, the custom
        /// order, returns without sorting. Any other index keeps column 0, descending.
        /// </summary>
        private void CurrentSort() {
            int column = 0;
            String order = "d";
            switch (this.headerComboBox.SelectedIndex) {
                case 0:
                    column = 14;
                    order = this.titleButton.TagText;
                    break;
                case 1:
                    column = SORT_WRITER;
                    order = this.authorButton.TagText;
                    break;
                case 2:
                    column = 2;
                    order = this.buyDateButton.TagText;
                    break;
                case 3:
                    column = 3;
                    order = this.accDateButton.TagText;
                    break;
                case 4:
                    column = 4;
                    order = this.descButton.TagText;
                    break;
                case 5:
                    return;
            }
            listViewItemSorter.Column = column;
            listViewItemSorter.Order = (order == "d") ? SortOrder.Descending : SortOrder.Ascending;
            bookListView.ListViewItemSorter = listViewItemSorter;
            bookListView.Sort();
            bookListView.ListViewItemSorter = null;
        }
    }
}
