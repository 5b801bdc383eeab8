/*
 * Exercises the shelf and viewer together through a ReaderApplication, as the reader's start joins
 * them. The constructor points the shared preference's application path at the test output folder
 * before building each application, and Dispose closes the reader and puts the path back. Private
 * handlers are invoked by reflection instead of real clicks, and Pump lets queued window messages
 * run between steps. One test checks that a viewer outlives its shelf and that a book file gets at
 * most one viewer. The other follows a read-finish flag from a viewer's colophon into the shelf's
 * list and its image view.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Reader3.DM;
using Xunit;

namespace Reader3.Tests
{
    // The shelf and the viewers as the reader's start joins them (ReaderApplication), on the
    // library of the shelf tests.
    public class IntegrationTests : IClassFixture<BookShelfTests.Library>, IDisposable
    {
        /// <summary>
        /// Only non-public instance members: every handler and field reached below through
        /// reflection is private to its form.
        /// </summary>
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.NonPublic;
        readonly UserPreference pref = UserPreference.GetInstance();
        readonly string savedApplicationPath;
        readonly ReaderApplication app;

        public IntegrationTests()
        {
            // The preference comes from GetInstance and outlives this object, so its application
            // path is kept here for Dispose to put back.
            savedApplicationPath = pref.m_ApplicationPath;
            // Trailing slashes and backslashes are trimmed, e.g. "C:\bin\" becomes "C:\bin",
            // because later paths are built by appending a backslash and a name.
            pref.m_ApplicationPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            app = new ReaderApplication(new SkinService());
        }

        public void Dispose()
        {
            // Runs before the path is restored, so the reader shuts down under the same settings
            // it ran with.
            app.CloseReader();
            pref.m_ApplicationPath = savedApplicationPath;
        }

        /// <summary>
        /// Gives the message loop ten rounds of about 10 ms each. Closes, shows and other queued
        /// messages are handled before the next assertion reads form state.
        /// </summary>
        static void Pump()
        {
            for (int i = 0; i < 10; i++)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Looks the method up on the object's runtime type by name. A wrong name makes GetMethod
        /// return null and the call throws, failing the test.
        /// </summary>
        static object Call(object form, string name, params object[] args)
        {
            return form.GetType().GetMethod(name, Flags).Invoke(form, args);
        }

        /// <summary>
        /// Searches the shelf's private list view for the row whose sub-item 5 holds the given id.
        /// It returns null when nothing matches, so reading a column of a missing row fails with
        /// NullReferenceException.
        /// </summary>
        static ListViewItem Row(BookShelf shelf, string id)
        {
            foreach (ListViewItem item in ((ListView)typeof(BookShelf).GetField("bookListView", Flags).GetValue(shelf)).Items)
            {
                if (item.SubItems[5].Text == id) return item;
            }
            return null;
        }

        [Fact]
        public void AViewerOutlivesItsShelfAndItsBookIsNotOpenedTwice()
        {
            BookShelf shelf = app.CreateBookShelf();
            string book = pref.m_LibraryPath + @"\a.jallelix";
            Viewer viewer = Viewer.CreateViewer(book);
            Pump();
            Assert.NotNull(viewer);
            // While the first viewer is open, asking again for the same file gives null instead of
            // a second window.
            Assert.Null(Viewer.CreateViewer(book));

            // Closing the shelf clears BookShelf.Instance but must leave the viewer undisposed.
            shelf.Close();
            Pump();
            Assert.Null(BookShelf.Instance);
            Assert.False(viewer.IsDisposed);
            // The viewer's shelf button makes a new shelf instance; the book still counts as open,
            // so CreateViewer still refuses it.
            Call(viewer, "BookShelfButton_Click", viewer, EventArgs.Empty);
            Assert.NotNull(BookShelf.Instance);
            Assert.NotSame(shelf, BookShelf.Instance);
            Assert.Null(Viewer.CreateViewer(book));
        }

        // A book in English (record BOOKF.en, thumbnails BOOKF): its cover on the shelf view;
        // read-finish on the colophon shows on the shelf open now, and again once the shelf
        // lists the folder anew after the viewer has closed.
        [Fact]
        public void ALanguageBookShowsItsCoverAndTheViewersReadFinishOnTheShelf()
        {
            // A GUID in "N" form (32 hex digits) makes a new file name each run, so registration
            // never meets a book left over from an earlier run.
            string src = Path.GetTempPath() + "fin" + Guid.NewGuid().ToString("N") + ".en.jallelix";
            // Three 30x40 pages with the colophon chapter on page 2, so the colophon is the last
            // page and End reaches it.
            BookMaker.Make(src, "<book><bookid>BOOKF</bookid><bookname>F</bookname><chapter><name>奥付</name><page>2</page></chapter></book>",
                new Size[] { new Size(30, 40), new Size(30, 40), new Size(30, 40) }, null);
            // The viewer opens the book from the library under the same file name, so registration
            // has to put it there first.
            new RegisterBook(src, pref, true, false);
            BookShelf first = app.CreateBookShelf();
            Viewer viewer = Viewer.CreateViewer(pref.m_LibraryPath + @"\" + Path.GetFileName(src));
            Pump();
            // Calls the viewer's idle handler directly, as the message loop would when it goes
            // idle.
            Call(viewer, "Application_Idle", null, EventArgs.Empty);
            first.Close();
            Pump();
            Call(viewer, "BookShelfButton_Click", viewer, EventArgs.Empty);
            BookShelf shelf = BookShelf.Instance;
            // Column 13 starts empty: the book has not been read to the end yet.
            Assert.Equal("", Row(shelf, "BOOKF.en").SubItems[13].Text);

            // End goes to the last page, the colophon. The bookmark button there sets read-finish,
            // and the open shelf's row shows "true" at once.
            Call(viewer, "Viewer_KeyDown", viewer, new KeyEventArgs(Keys.End));
            Call(viewer, "sioriButton_Click", viewer, EventArgs.Empty);
            Assert.Equal("true", Row(shelf, "BOOKF.en").SubItems[13].Text);
            viewer.Close();
            Pump();
            // Relisting after the viewer has closed must still show "true", so the flag comes from
            // what the list reads and not only from the row updated earlier.
            shelf.RefreshList();
            Assert.Equal("true", Row(shelf, "BOOKF.en").SubItems[13].Text);
            ImageBookListView view = (ImageBookListView)typeof(BookShelf).GetField("imageBookList", Flags).GetValue(shelf);
            // After ImageUpdate every spine in the image tray must carry its small image.
            view.ImageUpdate();
            foreach (SelectPictBox spine in view.ImageTray.Controls)
            {
                Assert.NotNull(spine.SmallImage);
            }
        }
    }
}
