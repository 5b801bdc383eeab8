/*
 * Drives the Viewer form on books built by BookMaker in a private library under My Documents. The
 * Reader fixture points the registry's My Books value at a per-process folder, then sets up the
 * preference, log, application path, library, profile and messages in that order. At the end it
 * restores them and deletes the folder. Each test makes a twelve-page book with MakeBook and opens
 * it with Open, then reaches the viewer's private fields and handlers by reflection. Key and Pump
 * run a handler and let the message loop and idle handler finish before assertions. Tests close
 * their viewers in finally, so a failure leaves no window for the next test.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Reader3.Tests
{
    // The Viewer window on books made here: each job driven through the handlers its controls
    // are wired to (keys through Viewer_KeyDown, as the form's KeyDown gives them).
    public class ViewerTests : IClassFixture<ViewerTests.Reader>
    {
        /// <summary>
        /// A per-process folder under My Documents; the fixture deletes all of it.
        /// </summary>
        static readonly string Root = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + @"\R3ViewerTests-" + Process.GetCurrentProcess().Id;
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;
        static UserPreference Pref;

        // The reader as its start makes it: folders of its own, the profile, the messages.
        public class Reader : IDisposable
        {
            string[] saved;
            string savedApplicationPath;

            public Reader()
            {
                // CreateSubKey opens the key or makes it. The relative value is written before
                // GetInstance so the preference builds its folders from it.
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\JALLELIX\jallelix.BookReader3J\Settings"))
                {
                    key.SetValue("MyBooksPath", @"\R3Tests-" + Process.GetCurrentProcess().Id + @"\My Books");
                }
                Pref = UserPreference.GetInstance();
                // Initializes the log only when no instance exists yet, since another test class
                // may already have made one.
                if (LogService.GetInstance() == null) LogService.Initialize();
                savedApplicationPath = Pref.m_ApplicationPath;
                // The application path is pointed at the test output folder, with trailing
                // separators trimmed, and restored in Dispose.
                Pref.m_ApplicationPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
                // UseLibrary returns what it replaced, which Restore puts back in Dispose before
                // the folder is removed.
                saved = BookMaker.UseLibrary(Root + @"\Library");
                // The profile and then the messages, in Japanese so the chapter names in the books
                // match the viewer's texts.
                EnvService.Initialize();
                MessageService.Initialize("JP");
            }

            public void Dispose()
            {
                Pref.m_ApplicationPath = savedApplicationPath;
                // The library is restored before its folder is deleted.
                BookMaker.Restore(saved);
                Directory.Delete(Root, true);
            }
        }

        // Twelve pages (0 the cover), contents on 2, a chapter on 4, the colophon on 11. A book
        // opened the first time takes the last viewer's style and zoom: back to a spread fitted.
        static string MakeBook(string id, string lang = null, int coverWidth = 200)
        {
            EnvService env = EnvService.GetInstance();
            env.ViewerViewStyle = (int)Viewer.BookViewStyles.Dual;
            env.Zoom = -1;
            string file = Root + @"\Library\" + id + ".jallelix";
            // Every page is 200x300 and only the cover's width can differ, so a test can tell the
            // cover from the rest by size.
            Size[] pages = new Size[12];
            for (int i = 0; i < pages.Length; i++) pages[i] = new Size(200, 300);
            pages[0].Width = coverWidth;
            // When lang is given it goes into the book as its language data, like the balloon
            // message in the balloon test.
            BookMaker.Make(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><book><bookid>" + id + "</bookid><bookname>" + id
                + "</bookname><opentype>LeftFirst</opentype><chapter><name>目次</name><page>2</page></chapter>"
                + "<chapter><name>第一章</name><page>4</page></chapter><chapter><name>奥付</name><page>11</page></chapter></book>", pages, lang);
            return file;
        }

        // As the bookshelf opens a book: the shelf's skin, then shown.
        static Viewer Open(string file)
        {
            // Built on the file with null and true, as the shelf does.
            Viewer v = new Viewer(file, null, true);
            // The using disposes this code's share right after SetSkinServer; the service stays
            // usable while the viewer holds its own share, as the skin tests show.
            using (SkinService skin = new SkinService()) v.SetSkinServer(skin);
            v.SetSkinUsing(true);
            v.SkinMapping(false);
            v.Show();
            Pump(v);
            return v;
        }

        // The events, then idle time as the message loop gives it (the viewer draws its first
        // pages then).
        static void Pump(Viewer v)
        {
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // Close may already have disposed the viewer, so the idle handler only runs on a live
            // one.
            if (!v.IsDisposed) Call(v, "Application_Idle", null, EventArgs.Empty);
        }

        /// <summary>
        /// Reads a private field by name and casts it; a wrong name or type throws and fails the
        /// test.
        /// </summary>
        static T Get<T>(Viewer v, string name) { return (T)typeof(Viewer).GetField(name, Flags).GetValue(v); }
        static object Call(Viewer v, string name, params object[] args) { return typeof(Viewer).GetMethod(name, Flags).Invoke(v, args); }
        /// <summary>
        /// ViewBox is the page reported by PageIndex: the lone page, or a spread's first page.
        /// </summary>
        static R3PictureBox Box(Viewer v) { return Get<R3PictureBox>(v, "ViewBox"); }
        /// <summary>
        /// ViewBoxNext shows a spread's second page and is hidden when a page stands alone.
        /// </summary>
        static R3PictureBox Next(Viewer v) { return Get<R3PictureBox>(v, "ViewBoxNext"); }
        /// <summary>
        /// The zoom factor, where 1.0 shows a page at its own pixel size.
        /// </summary>
        static double Zoom(Viewer v) { return Get<double>(v, "zoomFactor"); }

        static void Key(Viewer v, Keys keys)
        {
            // The viewer is passed as sender, as the form's KeyDown would pass it.
            Call(v, "Viewer_KeyDown", v, new KeyEventArgs(keys));
            Pump(v);
        }

        static void Close(Viewer v)
        {
            v.Close();
            Pump(v);
        }

        [Fact]
        public void PagesTurnByKeysButtonsAndClicksAndStopAtBothEnds()
        {
            Viewer v = Open(MakeBook("TURN"));
            try
            {
                // The cover opens alone, so the second box is hidden.
                Assert.Equal(0, Box(v).PageIndex);
                Assert.False(Next(v).Visible);
                // A LeftFirst book goes forward to the left: the spread 1-2.
                Key(v, Keys.Left);
                Assert.Equal(1, Box(v).PageIndex);
                Assert.Equal(2, Next(v).PageIndex);
                Assert.True(Next(v).Visible);
                // End goes to the colophon, index 11, which stands alone; Left there stays on 11.
                Key(v, Keys.End);
                Assert.Equal(11, Box(v).PageIndex);
                Assert.False(Next(v).Visible);
                Key(v, Keys.Left);
                Assert.Equal(11, Box(v).PageIndex);
                // Spreads start at odd indexes (1-2, 3-4 and so on), so going back from 11 gives
                // the spread 9-10.
                Call(v, "RightPageButton_Click", v, EventArgs.Empty);
                Assert.Equal(9, Box(v).PageIndex);
                // The page-up click on the box goes forward again, from 9 back to 11.
                Call(v, "ViewBox_PageUpClick", Box(v), EventArgs.Empty);
                Assert.Equal(11, Box(v).PageIndex);
                // Home returns to the cover, and Right cannot go before it, so the index stays 0.
                Key(v, Keys.Home);
                Key(v, Keys.Right);
                Assert.Equal(0, Box(v).PageIndex);
            }
            finally { Close(v); }
        }

        [Fact]
        public void SliderTypedPageChaptersAndContentsJump()
        {
            Viewer v = Open(MakeBook("JUMP"));
            try
            {
                R3BookSlider slider = Get<R3BookSlider>(v, "bookSlider");
                // Setting Value alone does not turn the page; the change handler is called by
                // hand. Slider 6 lands on the spread 5-6.
                slider.Value = 6;
                Call(v, "bookSlider_ValueChanged", slider, EventArgs.Empty);
                Assert.Equal(5, Box(v).PageIndex);
                // Ctrl+J shows the page number box.
                Key(v, Keys.Control | Keys.J);
                TextBox input = Get<TextBox>(v, "pageInputBox");
                Assert.True(input.Visible);
                // Enter in the box jumps to typed page 9, which shows the spread 7-8, reported by
                // its first index, and hides the box.
                input.Text = "9";
                Call(v, "pageInputBox_KeyPress", input, new KeyPressEventArgs('\r'));
                Assert.Equal(7, Box(v).PageIndex);
                Assert.False(input.Visible);
                // The book menu: info, separator, bookmark, then the chapters.
                Get<ContextMenu>(v, "contextMenuBook").MenuItems[4].PerformClick();
                // Item 4 is the second chapter, 第一章 on page 4, so the spread 3-4 shows and reports
                // 3.
                Assert.Equal(3, Box(v).PageIndex);
                // Ctrl+T goes to the contents on page 2, in the spread 1-2.
                Key(v, Keys.Control | Keys.T);
                Assert.Equal(1, Box(v).PageIndex);
            }
            finally { Close(v); }
        }

        [Fact]
        public void EachViewStyleInTurn()
        {
            Viewer v = Open(MakeBook("STYLE"));
            try
            {
                // Starts from the spread 1-2, so index 1 can be checked in every style.
                Key(v, Keys.Left);
                // Ctrl+V cycles from Dual through this order and ends on Dual again.
                Viewer.BookViewStyles[] order = { Viewer.BookViewStyles.Single, Viewer.BookViewStyles.Wide2, Viewer.BookViewStyles.Wide3,
                    Viewer.BookViewStyles.Right, Viewer.BookViewStyles.Left, Viewer.BookViewStyles.Dual };
                foreach (Viewer.BookViewStyles style in order)
                {
                    Key(v, Keys.Control | Keys.V);
                    Assert.Equal(style, v.ViewMode);
                    Assert.Equal(1, Box(v).PageIndex);
                    Assert.Equal(style == Viewer.BookViewStyles.Dual, Next(v).Visible);
                    // The turned styles turn the page itself.
                    bool turned = style == Viewer.BookViewStyles.Right || style == Viewer.BookViewStyles.Left;
                    // The two turned styles rotate the 200x300 page, so its image is 300 wide.
                    Assert.Equal(turned ? 300 : 200, Box(v).Image.Width);
                }
            }
            finally { Close(v); }
        }

        [Fact]
        public void ATurnedPageIsSizedByItsOwnImage()
        {
            // A 450-wide cover, so the first page's shape differs from the others'.
            Viewer v = Open(MakeBook("SIZES", null, 450));
            try
            {
                Key(v, Keys.Control | Keys.V);
                Assert.Equal(Viewer.BookViewStyles.Single, v.ViewMode);
                // In Single the box keeps the page's own ratio within 2 pixels of rounding:
                // 450/300 for the cover, then 200/300 for page 1.
                Assert.InRange(Box(v).Width, 450 * Box(v).Height / 300 - 2, 450 * Box(v).Height / 300 + 2);
                Key(v, Keys.Left);
                Assert.Equal(1, Box(v).PageIndex);
                Assert.InRange(Box(v).Width, 200 * Box(v).Height / 300 - 2, 200 * Box(v).Height / 300 + 2);
            }
            finally { Close(v); }
        }

        [Fact]
        public void TheWideStylesStepThroughStripsThenTurn()
        {
            Viewer v = Open(MakeBook("WIDE"));
            try
            {
                // From Dual, two presses of Ctrl+V go through Single to Wide2.
                Key(v, Keys.Left);
                Key(v, Keys.Control | Keys.V);
                Key(v, Keys.Control | Keys.V);
                Assert.Equal(Viewer.BookViewStyles.Wide2, v.ViewMode);
                R3Panel panel = Get<R3Panel>(v, "WorkPanel");
                Assert.Equal(0, Box(v).Top);
                // Space starts a scroll to the next strip. The loop pumps up to 50 times while the
                // private scrolling flag is set.
                Key(v, Keys.Space);
                // The scroll is driven by pumping, so a few rounds may pass before the box reaches
                // its place.
                for (int i = 0; i < 50 && Get<bool>(v, "scrolling"); i++) Pump(v);
                Assert.Equal(1, Get<int>(v, "fDivideStep"));
                // The second strip is 1 in fDivideStep and has the page's bottom on the panel's
                // bottom: Top = panel height - box height.
                Assert.Equal(panel.Height - Box(v).Height, Box(v).Top);
                // Past the last strip of page 1, Space turns to page 2 and starts again at the
                // top.
                Key(v, Keys.Space);
                Assert.Equal(2, Box(v).PageIndex);
                Assert.Equal(0, Box(v).Top);
                // Back from the first strip: the last strip of the page before.
                Key(v, Keys.B);
                // B from page 2's first strip returns to page 1's last, bottom-aligned one.
                Assert.Equal(1, Box(v).PageIndex);
                Assert.Equal(panel.Height - Box(v).Height, Box(v).Top);
            }
            finally { Close(v); }
        }

        [Fact]
        public void ZoomByButtonsWheelListAndTypedValue()
        {
            Viewer v = Open(MakeBook("ZOOM"));
            try
            {
                R3DropForm drop = Get<R3DropForm>(v, "zoomDrop");
                // The fit entries: width, height, then the half-width fit (by width, at most two
                // heights).
                drop.dropListBox.SelectedIndex = 2;
                // The width fit's factor, kept to compare with the half-width fit.
                double width = Zoom(v);
                drop.dropListBox.SelectedIndex = 1;
                double height = Zoom(v);
                drop.dropListBox.SelectedIndex = 3;
                // The half-width fit is the smaller of the width fit and twice the height fit:
                // e.g. 1.2 and 0.5 give min(1.2, 1.0) = 1.0. Compared to six decimal places.
                Assert.Equal(Math.Min(width, 2 * height), Zoom(v), 6);
                // Entry 6 is 100%: the 200-pixel page shows 200 wide.
                drop.dropListBox.SelectedIndex = 6;
                Assert.Equal(1.0, Zoom(v), 6);
                Assert.Equal(200, Box(v).Width);
                // One step up from 1.0 gives 1.25.
                Call(v, "zoomUpButton_Click", v, EventArgs.Empty);
                Assert.Equal(1.25, Zoom(v), 6);
                // A wheel delta of -120, one notch toward the user, steps the zoom back down to
                // 1.0.
                Call(v, "ViewBox_MouseWheelEx", Box(v), new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
                Assert.Equal(1.0, Zoom(v), 6);
                // The typed value is a percentage: 150 gives 1.5, and the page shows 200 * 1.5 =
                // 300 wide.
                drop.zoomTextBox.Text = "150";
                Call(v, "zoomDrop_KeyPress", drop, new KeyPressEventArgs('\r'));
                Assert.Equal(1.5, Zoom(v), 6);
                Assert.Equal(300, Box(v).Width);
                // Stepping down from the typed 1.5 gives 1.25.
                Call(v, "zoomDownButton_Click", v, EventArgs.Empty);
                Assert.Equal(1.25, Zoom(v), 6);
            }
            finally { Close(v); }
        }

        [Fact]
        public void AZoomedPageMovesAndTheSpineGapWidens()
        {
            Viewer v = Open(MakeBook("MOVE"));
            try
            {
                // A fixed window size, so the page at 200% is larger than the area and can move.
                v.Size = new Size(700, 400);
                Key(v, Keys.Left);
                R3DropForm drop = Get<R3DropForm>(v, "zoomDrop");
                drop.zoomTextBox.Text = "200";
                Call(v, "zoomDrop_KeyPress", drop, new KeyPressEventArgs('\r'));
                int top = Box(v).Top;
                // Down moves both pages up together: the top gets smaller and both boxes keep the
                // same top.
                Key(v, Keys.Down);
                Assert.True(Box(v).Top < top);
                Assert.Equal(Box(v).Top, Next(v).Top);
                int gap = Get<int>(v, "CenterMarginBase");
                // Ctrl+Shift+Left widens the gap between the pages by one. The viewer's env
                // service stores the new value too.
                Key(v, Keys.Control | Keys.Shift | Keys.Left);
                Assert.Equal(gap + 1, Get<int>(v, "CenterMarginBase"));
                Assert.Equal(gap + 1, Get<ViewerEnvService>(v, "envServer").CenterMarginValue);
            }
            finally { Close(v); }
        }

        [Fact]
        public void TheMagnifierTurnsOnAndOff()
        {
            Viewer v = Open(MakeBook("PICK"));
            try
            {
                // Ctrl+M toggles the magnifier on both the viewer and its page box.
                Key(v, Keys.Control | Keys.M);
                Assert.True(Get<bool>(v, "pickerMode"));
                Assert.True(Box(v).PickerMode);
                // The second press also hides the magnifier's screen.
                Key(v, Keys.Control | Keys.M);
                Assert.False(Get<bool>(v, "pickerMode"));
                Assert.False(Get<ImagePicker>(v, "pickerScreen").Visible);
            }
            finally { Close(v); }
        }

        [Fact]
        public void PageStyleZoomBookmarkNotesAndReadFinishSurviveAReopen()
        {
            string file = MakeBook("KEEP");
            Viewer v = Open(file);
            // Goes to the spread 1-2 and bookmarks page 1 with Ctrl+B before the style, zoom and
            // position change.
            Key(v, Keys.Left);
            Key(v, Keys.Control | Keys.B);
            Key(v, Keys.Control | Keys.S);
            Key(v, Keys.Control | Keys.V);
            R3DropForm drop = Get<R3DropForm>(v, "zoomDrop");
            drop.zoomTextBox.Text = "150";
            Call(v, "zoomDrop_KeyPress", drop, new KeyPressEventArgs('\r'));
            // End goes to the colophon, index 11.
            Key(v, Keys.End);
            // On the colophon the bookmark key marks the book read.
            Key(v, Keys.Control | Keys.B);
            // Read-finish marks the colophon, while the bookmark stays on page 1.
            Assert.Equal(11, Box(v).ReadFinishPageIndex);
            Assert.Equal(1, Box(v).BookmarkPageIndex);
            // Closing the viewer has to keep all of this for the next open of the same file.
            Close(v);

            // The reopen takes the book's own saved style and zoom instead of the Dual, fitted
            // values MakeBook last set in the profile.
            v = Open(file);
            try
            {
                Assert.Equal(Viewer.BookViewStyles.Single, v.ViewMode);
                Assert.Equal(11, Box(v).PageIndex);
                Assert.Equal(1.5, Zoom(v), 6);
                Assert.Equal(1, Box(v).BookmarkPageIndex);
                // The bookmark's page 1 is the first entry of the marker list.
                Assert.Equal(0, Get<MarkerPanelList>(v, "markerPanelList").IndexOf(1));
                Assert.Equal(11, Box(v).ReadFinishPageIndex);
                Assert.True(Box(v).ReadFinishNumber > 0);
            }
            finally { Close(v); }
        }

        [Fact]
        public void BalloonsFollowTheDisplayMode()
        {
            // The book carries one balloon on page 1.
            Viewer v = Open(MakeBook("LANG", "<lang><message page=\"1\" x=\"5\" y=\"6\" width=\"70\" height=\"20\">Hello</message></lang>"));
            try
            {
                // On the spread 1-2 the balloon is shown, with all balloons displayed.
                Key(v, Keys.Left);
                Assert.True(Box(v).MessageVisible && Box(v).ShowAllBaloon);
                // F8 steps the balloon display mode, here to hidden.
                Key(v, Keys.F8);
                Assert.False(Box(v).MessageVisible);
                // Ctrl+D shows balloons again, one by one rather than all and not flying; a later
                // F8 turns on fly mode.
                Key(v, Keys.Control | Keys.D);
                Assert.True(Box(v).MessageVisible && !Box(v).ShowAllBaloon && !Box(v).BaloonFlyMode);
                Key(v, Keys.F8);
                Assert.True(Box(v).BaloonFlyMode);
            }
            finally { Close(v); }
            // A book without language data gives no balloons.
            v = Open(MakeBook("NOLANG"));
            try
            {
                // Its mode button is hidden, and F8 leaves the mode at ShowMode.
                Assert.False(Get<ImageButton>(v, "imageButtonBaloonDispMode").Visible);
                Key(v, Keys.F8);
                Assert.Equal(Viewer.BaloonState.ShowMode, Get<Viewer.BaloonState>(v, "baloonDisplayMode"));
            }
            finally { Close(v); }
        }

        [Fact]
        public void AutomaticTurningRunsToTheEndAndStops()
        {
            Viewer v = Open(MakeBook("AUTO"));
            try
            {
                // Ctrl+A starts the automatic turning timer and shows the auto button pushed.
                Key(v, Keys.Control | Keys.A);
                System.Windows.Forms.Timer timer = Get<System.Windows.Forms.Timer>(v, "autoViewTimer");
                Assert.True(timer.Enabled);
                Assert.Equal(ImageButton.ButtonImages.Pushed, Get<ImageButton>(v, "autoButton").Status);
                // Ticks are invoked directly instead of waiting for the timer. The first goes from
                // the cover to 1.
                Call(v, "autoViewTimer_Tick", timer, EventArgs.Empty);
                Assert.Equal(1, Box(v).PageIndex);
                // Five ticks go 1, 3, 5, 7, 9, 11; the sixth finds the last page and stops the
                // timer.
                for (int i = 0; i < 6; i++) Call(v, "autoViewTimer_Tick", timer, EventArgs.Empty);
                Assert.Equal(11, Box(v).PageIndex);
                Assert.False(timer.Enabled);
            }
            finally { Close(v); }
        }

        [Fact]
        public void UndoAndRedoGoBackAndForthThroughTheViews()
        {
            Viewer v = Open(MakeBook("HIST"));
            try
            {
                // Two turns (cover to 1, then 3) and a style change make three steps to undo.
                Key(v, Keys.Left);
                Key(v, Keys.Left);
                Key(v, Keys.Control | Keys.V);
                // The first undo brings back the Dual style on 3; the next returns to the spread
                // 1-2.
                Key(v, Keys.Control | Keys.Z);
                Assert.Equal(Viewer.BookViewStyles.Dual, v.ViewMode);
                Assert.Equal(3, Box(v).PageIndex);
                Key(v, Keys.Control | Keys.Z);
                Assert.Equal(1, Box(v).PageIndex);
                // Two redos go forward through both undone steps, back to Single.
                Key(v, Keys.Control | Keys.Y);
                Key(v, Keys.Control | Keys.Y);
                Assert.Equal(Viewer.BookViewStyles.Single, v.ViewMode);
                // With nothing left to redo, the redo button is disabled.
                Assert.False(Get<ImageButton>(v, "nextButton").Enabled);
                // A new step drops what could be redone.
                Key(v, Keys.Control | Keys.Z);
                // After an undo, Home is a new step, and the redo button is disabled again.
                Key(v, Keys.Home);
                Assert.False(Get<ImageButton>(v, "nextButton").Enabled);
            }
            finally { Close(v); }
        }

        [Fact]
        public void FullScreenAndBack()
        {
            Viewer v = Open(MakeBook("FULL"));
            try
            {
                // The window bounds are kept to compare after leaving full screen.
                Rectangle bounds = v.Bounds;
                // Ctrl+F fills the screen: the work panel takes the screen's size and the toolbar
                // groups hide.
                Key(v, Keys.Control | Keys.F);
                Assert.True(Get<bool>(v, "maximumStateFlag"));
                Rectangle screen = Get<Rectangle>(v, "screenRect");
                Assert.Equal(screen.Size, Get<R3Panel>(v, "WorkPanel").Size);
                Assert.False(Get<ImagePanel>(v, "viewGroupPanel").Visible);
                // The second Ctrl+F restores the exact bounds, the groups come back, and the move
                // group fits in the client width.
                Key(v, Keys.Control | Keys.F);
                Assert.False(Get<bool>(v, "maximumStateFlag"));
                Assert.Equal(bounds, v.Bounds);
                Assert.True(Get<ImagePanel>(v, "viewGroupPanel").Visible);
                Assert.True(Get<ImagePanel>(v, "moveGroupPanel").Right <= v.ClientSize.Width);
            }
            finally { Close(v); }
        }

        [Fact]
        public void ToolBarGroupsGoAndComeBackFromTheirMenu()
        {
            Viewer v = Open(MakeBook("GROUP"));
            try
            {
                ContextMenu menu = Get<ContextMenu>(v, "contextMenuToolBar");
                ImagePanel view = Get<ImagePanel>(v, "viewGroupPanel");
                // Menu item 2 toggles the view group and unchecks itself; a second click shows the
                // group again.
                menu.MenuItems[2].PerformClick();
                Assert.False(view.Visible);
                Assert.False(menu.MenuItems[2].Checked);
                menu.MenuItems[2].PerformClick();
                Assert.True(view.Visible);
                // The chapter group has no menu item to show it: it stays hidden.
                Assert.False(Get<ImagePanel>(v, "chapterGroupPanel").Visible);
            }
            finally { Close(v); }
        }

        // The profile's debug mode is the shelf's tool mode: the book it opens is a tool viewer.
        [Fact]
        public void ToolModeGridOpensAPageAndF2ExportsIt()
        {
            // The book is registered so the shelf lists it.
            string file = MakeBook("TOOL");
            new Reader3.DM.RegisterBook(file, Pref, false, false);
            EnvService env = EnvService.GetInstance();
            // Debug and bitmap export modes are set in the shared profile before the shelf is
            // made, and reset in finally for the other tests.
            env.DebugMode = true;
            env.BitmapExportMode = true;
            ReaderApplication app = new ReaderApplication(new SkinService());
            BookShelf shelf = app.CreateBookShelf();
            try
            {
                // Selects only the row whose sub-item 5 holds the id TOOL.
                foreach (ListViewItem item in ((ListView)typeof(BookShelf).GetField("bookListView", Flags).GetValue(shelf)).Items)
                    item.Selected = item.SubItems[5].Text == "TOOL";
                // The view button, then the shelf's idle handler open the selected book;
                // FindViewer finds that viewer by its file.
                typeof(BookShelf).GetMethod("viewButton_Click", Flags).Invoke(shelf, new object[] { shelf, EventArgs.Empty });
                typeof(BookShelf).GetMethod("BookShelf_Idle", Flags).Invoke(shelf, new object[] { shelf, EventArgs.Empty });
                Viewer v = Viewer.FindViewer(file);
                Pump(v);
                // F5 shows the page grid; the next two keys leave it closed with page 1 in view.
                Key(v, Keys.F5);
                R3GridForm grid = Get<R3GridForm>(v, "gridForm");
                Assert.True(grid.Visible);
                Key(v, Keys.Control | Keys.Left);
                Key(v, Keys.Shift | Keys.Left);
                Assert.False(grid.Visible);
                Assert.Equal(1, Box(v).PageIndex);
                Key(v, Keys.F2);
                // F2 writes a bitmap next to the book, named after the book path without its
                // extension plus "_0003.bmp".
                string bmp = Path.ChangeExtension(file, null) + "_0003.bmp";
                // Opened read-only through a stream, and the image is checked at the page's own
                // 200x300 size.
                using (FileStream fs = new FileStream(bmp, FileMode.Open, FileAccess.Read))
                using (Image image = Image.FromStream(fs))
                    Assert.Equal(new Size(200, 300), image.Size);
            }
            finally
            {
                // The modes go back off in the shared profile, and the reader closes even when an
                // assertion failed.
                env.DebugMode = false;
                env.BitmapExportMode = false;
                app.CloseReader();
                Application.DoEvents();
            }
        }

        // A viewer-only start on an expired rental refuses it with the shelf's message.
        [Fact]
        public void AnExpiredRentalIsNotOpened()
        {
            string file = MakeBook("LATE");
            // A key file named after the book id in the keyring, with a header whose date has
            // passed.
            File.WriteAllText(Pref.m_KeyringPath + @"\LATE.ck", "R3CK 1 20200131\nkey", Encoding.ASCII);
            string caption = null;
            // A Windows Forms timer ticks inside a modal dialog's message loop, so it can record
            // and close the box that CreateViewer waits on.
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 200;
                // OpenForms is copied into a list first, so a form can close while the loop goes
                // through the copy.
                timer.Tick += delegate
                {
                    foreach (Form form in new System.Collections.ArrayList(Application.OpenForms))
                        if (form.Modal) { caption = form.Text; form.Close(); }
                };
                timer.Start();
                // Returns once the timer has closed the modal box.
                new ReaderApplication(new SkinService()).CreateViewer(file, true);
            }
            // Handles messages left over from the closed box.
            Application.DoEvents();
            // The recorded caption has to be the shelf's book-selection caption, and no viewer may
            // remain for the file.
            Assert.Equal("書籍の選択", caption);
            Assert.Null(Viewer.FindViewer(file));
        }
    }
}
