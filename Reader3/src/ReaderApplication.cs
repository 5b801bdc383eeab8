using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;

namespace Reader3
{
	/// <summary>
	/// The reader's start and its windows: one BookShelf and the Viewers, all drawn with one skin.
	/// The reader ends when its last window has closed.
	/// </summary>
	public class ReaderApplication : ApplicationContext
	{
		static ReaderApplication s_ReaderApplication;

		private SkinService skinServer;
		private ArrayList forms = new ArrayList();

		public static ReaderApplication Instance
		{
			get{return s_ReaderApplication;}
		}

		public ReaderApplication(SkinService skin)
		{
			skinServer = skin;
			s_ReaderApplication = this;
		}

		/// <summary>
		/// The order is the one the constructors need: the folders, the log, the settings, the
		/// messages in the settings' language, the skin, then the single-instance guard. With a
		/// book file as argument only a viewer opens.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			UserPreference.GetInstance();
			LogService.Initialize();
			EnvService envServer = EnvService.Initialize();
			MessageService mesServer = MessageService.Initialize(envServer.LanguageID);
			SkinService skin = new SkinService();
			MutexService mutex = MutexService.GetInstance();
			if (mutex == null)
			{
				MessageBox.Show(mesServer.GetMessage("lb-mb-AlreadyRunning"), mesServer.GetMessage("cap-Info"),
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			AppRegistry.InitializeRegistry();

			ReaderApplication app = new ReaderApplication(skin);
			if (args.Length != 0 && File.Exists(args[0]))
			{
				app.CreateViewer(args[0], true);
			}
			else
			{
				app.CreateBookShelf();
			}
			if (app.forms.Count != 0)
			{
				Application.Run(app);
			}
			mutex.Close();
		}

		/// <summary>
		/// The open BookShelf brought to the front, or a new one.
		/// </summary>
		public BookShelf CreateBookShelf()
		{
			BookShelf shelf = BookShelf.Instance;
			if (shelf == null)
			{
				shelf = new BookShelf(skinServer);
				Watch(shelf);
				shelf.Show();
			}
			else
			{
				if (shelf.WindowState == FormWindowState.Minimized)
				{
					shelf.WindowState = FormWindowState.Normal;
				}
				shelf.Activate();
			}
			return shelf;
		}

		/// <summary>
		/// A book already open in a viewer (from any shelf) is brought to the front and null comes
		/// back. While a BookShelf is open the book is attached to it; otherwise, or when only is
		/// set, the viewer stands alone.
		/// </summary>
		public Viewer CreateViewer(string file, bool only)
		{
			Viewer viewer = Viewer.FindViewer(file);
			if (viewer != null)
			{
				viewer.Activate();
				return null;
			}
			if (!only && BookShelf.Instance != null)
			{
				viewer = BookShelf.Instance.AttachBook(file);
			}
			else
			{
				viewer = ShowViewer(new Viewer(file, null, only));
			}
			if (viewer != null)
			{
				Watch(viewer);
			}
			return viewer;
		}

		/// <summary>
		/// The tool viewer: post marks a book sent in for checking, whose keys are removed when it
		/// closes.
		/// </summary>
		public Viewer CreateViewerForTool(string file, bool post)
		{
			Viewer viewer = new Viewer(file, BookShelf.Instance, false);
			viewer.ToolMode = true;
			viewer.PostMode = post;
			Watch(ShowViewer(viewer));
			return viewer;
		}

		private Viewer ShowViewer(Viewer viewer)
		{
			viewer.SetSkinServer(skinServer);
			viewer.SetSkinUsing(true);
			viewer.SkinMapping(false);
			viewer.Show();
			return viewer;
		}

		/// <summary>
		/// Closes every window; a BookShelf that may not close yet keeps the reader running.
		/// </summary>
		public void CloseReader()
		{
			for (int i = forms.Count - 1; i >= 0; i--)
			{
				((Form)forms[i]).Close();
			}
		}

		private void Watch(Form form)
		{
			if (!forms.Contains(form))
			{
				forms.Add(form);
				form.Closed += new EventHandler(Form_Closed);
			}
		}

		private void Form_Closed(object sender, EventArgs e)
		{
			forms.Remove(sender);
			if (forms.Count == 0)
			{
				ExitThread();
			}
		}
	}
}
