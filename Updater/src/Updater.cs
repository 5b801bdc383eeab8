/*
 * Runs as a hidden, tray-only Windows Forms app that asks a web service for version information
 * and then downloads an installer, a player file or a language file, recording progress as string
 * values under HKCU. Main and Updater_Load both quit when another process of the same name exists,
 * and Main picks the Lite path from the command line through the static Vibelite flag. For the
 * full variant, Updater_Load first runs updateEMagic(true). timer1 then checks every second until
 * none of four named processes is running, runs updateVibeLite or updateEMagic(false) once with
 * the tray icon shown, and exits. Both update methods share tempfolder and write dlstat and
 * dlprogress, and progressTimer_Elapsed reads a dlprogress value through RegistryHandler to build
 * the tooltip after the label that getNotifyText loaded.
 */
using System;

namespace Updater
{
	/// <summary>
	/// InitializeComponent sizes this form 0x0, minimizes it and keeps it out of the taskbar, and
	/// Updater_Load hides it, so ProgressIcon in the tray is the only visible surface.
	/// </summary>
	[global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
	public class Updater : global::System.Windows.Forms.Form
	{
		public Updater() : base()
		{
			// Updater_Load runs when Application.Run shows the form, and that is where all update
			// work starts.
			Load += Updater_Load;
			tempfolder = "";
			// Assigning through the timer1 property rather than _timer1 runs the setter that
			// attaches timer1_Elapsed. The same holds for progressTimer on the next line. Without
			// this, neither timer would call anything.
			timer1 = new System.Timers.Timer();
			progressTimer = new System.Timers.Timer();
			UpdateIsExe = false;
			//This call is required by the designer.
			InitializeComponent();
		}

		//Form overrides dispose to clean up the component list.
		[global::System.Diagnostics.DebuggerNonUserCode()]
		protected override void Dispose(bool disposing)
		{
			try
			{
				// ProgressIcon was created with this container, so disposing components also
				// disposes the tray icon.
				if (disposing && components != null)
				{
					components.Dispose();
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		//Required by the Windows Form Designer
		private global::System.ComponentModel.IContainer components;
		/// <summary>
		/// Backing field for the tray icon. Its tooltip carries the progress text, and it is made
		/// visible only while timer1_Elapsed runs an update.
		/// </summary>
		private global::System.Windows.Forms.NotifyIcon _ProgressIcon;
		internal virtual global::System.Windows.Forms.NotifyIcon ProgressIcon
		{
			[global::System.Diagnostics.DebuggerNonUserCode()]
			get
			{
				return this._ProgressIcon;
			}
			[global::System.Diagnostics.DebuggerNonUserCode()]
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set
			{
				this._ProgressIcon = value;
			}
		}
		//NOTE: The following procedure is required by the Windows Form Designer
		//It can be modified using the Windows Form Designer.  
		//Do not modify it using the code editor.
		[global::System.Diagnostics.DebuggerStepThrough()]
		private void InitializeComponent()
		{
			this.components = new global::System.ComponentModel.Container();
			global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(Updater));
			this.ProgressIcon = new global::System.Windows.Forms.NotifyIcon(this.components);
			this.SuspendLayout();
			//
			//ProgressIcon
			//
			this.ProgressIcon.Icon = (global::System.Drawing.Icon)resources.GetObject("ProgressIcon.Icon");
			this.ProgressIcon.Text = "NotifyIcon1";
			//
			//Updater
			//
			this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new global::System.Drawing.Size(0, 0);
			this.ControlBox = false;
			this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Updater";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
			this.WindowState = global::System.Windows.Forms.FormWindowState.Minimized;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Static because Main sets it before the form exists. True selects updateVibeLite and its
		/// registry key, false selects updateEMagic.
		/// </summary>
		private static bool Vibelite = false;
		/// <summary>
		/// Folder under AppData that each update method rebuilds at the start of every call. The
		/// installer, the player file and the lang subfolder are all written beneath it.
		/// </summary>
		private string tempfolder;
		/// <summary>
		/// Tooltip prefix set by getNotifyText. It stays null if no language file supplies it, and
		/// C# string concatenation in progressTimer_Elapsed treats null as empty.
		/// </summary>
		private string updateProgressText;
		private global::System.Timers.Timer _timer1;
		/// <summary>
		/// The setter moves the Elapsed handler from the old timer to the new one, so replacing the
		/// timer never leaves a detached timer still calling timer1_Elapsed. Synchronized makes
		/// concurrent sets lock on this instance.
		/// </summary>
		private global::System.Timers.Timer timer1 {
			get {
				return this._timer1;
			}
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				global::System.Timers.ElapsedEventHandler eventHandler = this.timer1_Elapsed;
				if (this._timer1 != null) {
					this._timer1.Elapsed -= eventHandler;
				}
				this._timer1 = value;
				if (this._timer1 != null) {
					this._timer1.Elapsed += eventHandler;
				}
			}
		}

		private global::System.Timers.Timer _progressTimer;

		/// <summary>
		/// Same handler-moving pattern as timer1, here for the tooltip refresh.
		/// </summary>
		private global::System.Timers.Timer progressTimer {
			get {
				return this._progressTimer;
			}
			[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			set {
				global::System.Timers.ElapsedEventHandler eventHandler = this.progressTimer_Elapsed;
				if (this._progressTimer != null) {
					this._progressTimer.Elapsed -= eventHandler;
				}
				this._progressTimer = value;
				if (this._progressTimer != null) {
					this._progressTimer.Elapsed += eventHandler;
				}
			}
		}

		private bool UpdateIsExe;
		[global::System.STAThread()]
		public static void Main(System.String[] args)
		{
			// GetProcessesByName includes this process, and UBound returns length minus one. With
			// two copies running, the array has two entries and UBound is 1, so this copy leaves
			// before Application.Run. A lone copy gets UBound 0 and continues.
			if (global::Microsoft.VisualBasic.Information.UBound(global::System.Diagnostics.Process.GetProcessesByName(global::System.Diagnostics.Process.GetCurrentProcess().ProcessName), 1) > 0) {
				global::System.Windows.Forms.Application.Exit();
				return;
			}
			// The switch is matched in the first argument, then in the second. Missing arguments
			// throw IndexOutOfRangeException, which the catch swallows. With no arguments, args[0]
			// throws and Vibelite stays false; with one non-matching argument, args[1] throws in
			// the same way.
			try {
				if (args[0] == "asusvibelite") {
					Vibelite = true;
				} else if (args[1] == "asusvibelite") {
					Vibelite = true;
				}
			} catch (global::System.Exception ex) {
				// SetProjectError followed by ClearProjectError records the exception in the VB
				// Err state and clears it at once, so the exception is simply swallowed. Every
				// such pair in this file has that effect.
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			}
			global::System.Windows.Forms.Application.Run(new Updater());
		}
		private void Updater_Load(object sender, global::System.EventArgs e)
		{
			// Repeats Main's duplicate-process check once the form has loaded.
			if (global::Microsoft.VisualBasic.Information.UBound(global::System.Diagnostics.Process.GetProcessesByName(global::System.Diagnostics.Process.GetCurrentProcess().ProcessName), 1) > 0) {
				global::System.Windows.Forms.Application.Exit();
				return;
			}
			// Zero size plus Visible false keeps the form off screen.
			this.Width = 0;
			this.Height = 0;
			this.Visible = false;
			// The tooltip label is read before any update runs. A language file that this run
			// downloads therefore changes the label only when the updater starts again.
			this.getNotifyText();
			// The full variant runs a first pass synchronously before polling starts. Passing
			// isForSwf true skips the installer branch, so this pass only fetches the player and
			// language files.
			if (!Vibelite)
                this.updateEMagic(true);
			// Interval is set after Start. The period is still one second, because
			// System.Timers.Timer restarts its countdown when Interval changes while the timer is
			// enabled.
			this.timer1.Start();
			this.timer1.Interval = 1000;
		}

		/// <summary>
		/// Checks the catalog for the Lite variant, then either downloads and launches a new
		/// installer or fetches the player and language files, writing dlstat and dlprogress under
		/// the Lite key. It returns true only when every attempted step succeeded. The final dlstat
		/// is 9 after an installer launch, 2 on success and 3 on failure, and every early return
		/// writes 4 instead.
		/// </summary>
		private bool updateVibeLite()
		{
			this.tempfolder = Environment.GetEnvironmentVariable("AppData");
			this.tempfolder += "\\" + "\\Briveria" + "\\" + "\\BRIVERIA Vibe";
			// Both status values are reset before any network work, so values left by an earlier
			// run are replaced as soon as a check starts.
			Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "1");
			Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlprogress", " ");
			string serviceURL;
			// The U value is tried first and the plain value is the fallback. With both empty, the
			// method stops with dlstat 4 before any request is made.
			serviceURL = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("RssServiceU");
			if (string.IsNullOrEmpty(serviceURL)) {
				serviceURL = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("RssService");
				if (string.IsNullOrEmpty(serviceURL)) {
					Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "4");
					return false;
				}
			}
			string locale;
			string current_version, remote_version;
			string current_player, remote_player;
			string current_lang, remote_lang;
			locale = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("Language");
			current_version = VelteTro.Handler.RegistryHandler.GetBriveriaVibeLiteValue("Version");
			current_player = VelteTro.Handler.RegistryHandler.GetBriveriaVibeLiteValue("Player_AP");
			current_lang = VelteTro.Handler.RegistryHandler.GetBriveriaVibeLiteValue("Lang_AP");
			// A missing local player or lang version becomes 0.0, so the query always carries a
			// value for p and l.
			if (string.IsNullOrEmpty(current_player))
				current_player = "0.0";
			if (string.IsNullOrEmpty(current_lang))
				current_lang = "0.0";
			serviceURL += "/dravelor/";
			string catalogURL = "";
			string result = "";
			bool doesNeedFlash = false;
			// Example: with service S, Version 1.2 and no stored player or lang, the URL is
			// S/dravelor/versions/?v=1.2&p=0.0&l=0.0&a=2. The &a=2 suffix is what this variant
			// adds to updateEMagic's query.
			catalogURL = serviceURL + "versions/?v=" + current_version + "&p=" + current_player + "&l=" + current_lang +"&a=2";
			result = Obsaza.Utility.SimpleHttp.SimplyGet(catalogURL);
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			bool hasUpdate = false;
			try {
				// The reply goes to LoadXml inside the try, so a reply that is not XML ends in the
				// outer catch with dlstat 4 and false.
				doc.LoadXml(result);
				// All three tags must be present. A missing one makes Item(0) return null, the
				// InnerText access throws, and control again reaches the outer catch.
				remote_version = doc.GetElementsByTagName("version").Item(0).InnerText;
				remote_player = doc.GetElementsByTagName("pver").Item(0).InnerText;
				remote_lang = doc.GetElementsByTagName("lang").Item(0).InnerText;
				bool success = true;
				doesNeedFlash = false;
				// The installer branch runs when isNew(current_version, remote_version) returns
				// false. Otherwise the player and language versions are compared instead.
				if (!Obsaza.Utility.VersionChecker.isNew(current_version, remote_version)) {
					Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "9");
					if (hasUpdate)
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlprogress", "100 %");
					try {
						System.IO.Directory.CreateDirectory(this.tempfolder);
					} catch (Exception ex) {
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
					}
					string filename;
					filename = this.tempfolder + "\\" + "BRIVERIAVibeLiteSetup.exe";
					try {
						// Removes any earlier installer at this path, and any delete error is
						// ignored. The download then writes to the same name.
						System.IO.File.Delete(filename);
					} catch (Exception ex) {
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
					}
					Obsaza.Utility.SimpleHttp.STATUS HTTPStatus;
					try {
						// If the download throws, the method ends at once with dlstat 4. If it
						// returns a status other than OK, control instead falls through to the
						// final block.
						HTTPStatus = Obsaza.Utility.SimpleHttp.SimplyDownload1(serviceURL + "versions/winsetup_lite/" + remote_version + "/BRIVERIAVibeLiteSetup.exe", filename, 0, 0, false);
					} catch (Exception ex) {
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "4");
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						return false;
					}

					if (HTTPStatus == Obsaza.Utility.SimpleHttp.STATUS.OK)
					{
						try {
							System.Diagnostics.Process pp;
							pp = new System.Diagnostics.Process();
							pp.StartInfo.FileName = filename;
							// The installer is started with /S and the code does not wait for it.
							// A failure to start is swallowed and doesNeedFlash is still set, so
							// the final dlstat is 9 and the method returns true.
							pp.StartInfo.Arguments = " /S";
							pp.Start();
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}
						doesNeedFlash = true;
					}
					else {
						// With success false, the final block replaces this 4 with 3.
						success = false;
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "4");
					}
				}
				else {
					int fileCount;
					// fileCount is the number of files about to be fetched, from 0 to 2. For
					// example, when both isNew calls return false it is 2, and the language
					// download then passes 2 as its fourth argument.
					fileCount = 0;
					if (!Obsaza.Utility.VersionChecker.isNew(current_player, remote_player))
						fileCount += 1;
					if (!Obsaza.Utility.VersionChecker.isNew(current_lang, remote_lang))
						fileCount += 1;
					// When anything is to be fetched, dlstat returns to 1 and dlprogress starts at
					// 0 %. hasUpdate then makes the final block write 100 %.
					if (fileCount > 0)
					{
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "1");
						hasUpdate = true;
						if (hasUpdate)
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlprogress", "0 %");
					}
					if (!Obsaza.Utility.VersionChecker.isNew(current_player, remote_player))
					{
						try {
							System.IO.Directory.CreateDirectory(this.tempfolder);
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}
						string filename;
						// The file is downloaded to a .tmp name and replaces the real file only
						// after an OK status, so a download that fails partway leaves the existing
						// file untouched.
						filename = this.tempfolder + System.IO.Path.DirectorySeparatorChar + "ASUSVIBELITE.swf.tmp";
						try {
							System.IO.File.Delete(filename);
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}
						Obsaza.Utility.SimpleHttp.STATUS httpStatus;
						try {
							httpStatus = Obsaza.Utility.SimpleHttp.SimplyDownload1(serviceURL + "versions/winplay_lite/" + remote_player + "\\ASUSVIBELITE.swf", filename, 
								fileCount, 1, true);
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "4");
							success = false;
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
							return success;
						}
						if (httpStatus == Obsaza.Utility.SimpleHttp.STATUS.OK)
						{
							try {
								// Substring(0, Length - 4) drops the four-character .tmp suffix,
								// for example turning x.swf.tmp into x.swf. Player_AP is written
								// only after the copy succeeds, so the recorded version never gets
								// ahead of the file on disk.
								System.IO.File.Copy(filename, filename.Substring(0, filename.Length - 4), true);
								Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("Player_AP", remote_player);
								System.IO.File.Delete(filename);
							} catch (Exception ex) {
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								success = false;
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
							}
						}
						else
						{
							// Like the installer failure, this 4 becomes 3 in the final block.
							success = false;
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "4");
						}
					}
					// The language check does not depend on the player result. A failed player
					// copy still lets the language download run, although success stays false.
					if (!Obsaza.Utility.VersionChecker.isNew(current_lang, remote_lang))
					{
						// AppData\Briveria\Briveria Vibe lang
						try {
							System.IO.Directory.CreateDirectory(this.tempfolder + System.IO.Path.DirectorySeparatorChar + "lang");
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}
						string filename;
						// The file takes its name from the Language value rather than from
						// Lang_AP; for en_US it is lang\en_US.xml.tmp.
						filename = this.tempfolder + System.IO.Path.DirectorySeparatorChar + "lang\\" + locale + ".xml.tmp";

						try {
							System.IO.File.Delete(filename);
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}

						Obsaza.Utility.SimpleHttp.STATUS httpStatus;
						// The two branches differ only in the fourth argument: 2 when the player
						// is also being fetched, 1 when this is the only file.
						if (fileCount == 2)
						{
							try {
								string langURL = serviceURL + "versions/lang/?locale=" + locale;
								httpStatus = Obsaza.Utility.SimpleHttp.SimplyDownload1(langURL, filename, fileCount, 2, true);
							} catch (Exception ex) {
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								// When the download throws and isNew(current_lang, locale) is
								// true, the language file is copied from the Program Files lang
								// folder. File.Copy does not overwrite, so an existing target
								// throws and Lang_AP is not written. In every case the method then
								// returns false with dlstat 4.
								if (Obsaza.Utility.VersionChecker.isNew(current_lang, locale)) {
									try {
										System.IO.File.Copy(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\lang\\" + locale + ".xml", this.tempfolder + "\\lang\\" + locale + ".xml");
										Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("Lang_AP", locale);
									} catch (Exception copyEx) {
										global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(copyEx);
										global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
									}
								}

								Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "4");
								success = false;
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
								return success;

							}
						}
						else {
							try {
								string langURL = serviceURL + "versions/lang/?locale=" + locale;
								httpStatus = Obsaza.Utility.SimpleHttp.SimplyDownload1(langURL, filename, 
									fileCount, 1, true);
							} catch (Exception ex) {
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								// Same fallback as in the two-file branch above.
								if (Obsaza.Utility.VersionChecker.isNew(current_lang, locale)) {
									try {
										System.IO.File.Copy(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\lang\\" + locale + ".xml", this.tempfolder + "\\lang\\" + locale + ".xml");
										Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("Lang_AP", locale);
									} catch (Exception copyEx) {
										global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(copyEx);
										global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
									}

								}
								Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "4");
								success = false;
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
								return success;
							}

						}


						if (httpStatus == Obsaza.Utility.SimpleHttp.STATUS.OK) {
							try {
								// Same steps as for the player file: strip .tmp, copy, then record
								// remote_lang as Lang_AP.
								System.IO.File.Copy(filename, filename.Substring(0, filename.Length - 4), true);
								Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("Lang_AP", remote_lang);
								System.IO.File.Delete(filename);
							} catch (Exception ex) {
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								success = false;
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
							}
						} else {
							success = false;
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "4");
						}
					}
					else if (remote_lang == "" | remote_lang == "0.0")
					{
						if (Obsaza.Utility.VersionChecker.isNew(current_lang, locale)) {
							try {
								System.IO.File.Copy(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\lang\\" + locale + ".xml", this.tempfolder + "\\lang\\" + locale + ".xml");
								Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("Lang_AP", locale);
							} catch (Exception ex) {
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
							}
						}
					}

				}
				// When an installer was launched, status 9 wins over everything else; otherwise
				// success gives 2 and failure gives 3. Registry errors here are swallowed, so the
				// return value still reflects success.
				try {
					if (doesNeedFlash) {
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "9");
						if (hasUpdate)
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlprogress", "100 %");
					}
					else if (success) {
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "2");
						if (hasUpdate)
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlprogress", "100 %");
					} else {
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "3");
						if (hasUpdate)
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlprogress", "100 %");
					}
				} catch (Exception ex) {
					global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
					global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				}
				return success;
			} catch (Exception ex) {
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlstat", "4");

				if (hasUpdate)
					Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE Lite", true).SetValue("dlprogress", "100 %");
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				return false;
			}
		}

		/// <summary>
		/// Follows updateVibeLite's flow for the full variant, writing under its own key. Versions
		/// come from the same RegistryHandler getter used for Language. Missing player and lang
		/// versions fall back to the Player and Lang values instead of 0.0. The query has no
		/// &amp;a=2, and isForSwf true forces the file branch. A thrown language download gets no
		/// Program Files fallback, and no branch handles an empty remote_lang.
		/// </summary>
		private bool updateEMagic(bool isForSwf = false)
		{
			this.tempfolder = Environment.GetEnvironmentVariable("AppData");
			this.tempfolder += "\\" + "\\Briveria" + "\\" + "\\BRIVERIA Vibe";
			Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "1");
			Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlprogress", " ");
			string serviceURL;
			serviceURL = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("RssServiceU");
			if (string.IsNullOrEmpty(serviceURL)) {
				serviceURL = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("RssService");
				if (string.IsNullOrEmpty(serviceURL)) {
					Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "4");
					return false;
				}
			}
			string locale;
			string current_version, remote_version;
			string current_player, remote_player;
			string current_lang, remote_lang;
			locale = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("Language");
			current_version = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("Version");
			current_player = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("Player_AP");
			current_lang = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("Lang_AP");
			// If the Player value is also empty or null, the query carries an empty p= value; the
			// same goes for l= on the next fallback.
			if (string.IsNullOrEmpty(current_player))
				current_player = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("Player");
			if (string.IsNullOrEmpty(current_lang))
				current_lang = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("Lang");
			serviceURL += "/dravelor/";
			string catalogURL = "";
			string result = "";
			bool doesNeedFlash = false;
			catalogURL = serviceURL + "versions/?v=" + current_version + "&p=" + current_player + "&l=" + current_lang;
			result = Obsaza.Utility.SimpleHttp.SimplyGet(catalogURL);
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			bool hasUpdate = false;
			try {
				doc.LoadXml(result);
				remote_version = doc.GetElementsByTagName("version").Item(0).InnerText;
				remote_player = doc.GetElementsByTagName("pver").Item(0).InnerText;
				remote_lang = doc.GetElementsByTagName("lang").Item(0).InnerText;
				bool success = true;
				doesNeedFlash = false;
				// & evaluates both sides, so isNew is called even when isForSwf is true, and the
				// condition is then always false. As a result, the pass from Updater_Load never
				// fetches the installer; only the timer's call with false can do that.
				if (!Obsaza.Utility.VersionChecker.isNew(current_version, remote_version) & !isForSwf) {
					Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "9");
					if (hasUpdate)
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlprogress", "100 %");
					try {
						System.IO.Directory.CreateDirectory(this.tempfolder);
					} catch (Exception ex) {
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
					}
					string filename;
					filename = this.tempfolder + "\\" + "BRIVERIAVibeSetup.exe";
					try {
						System.IO.File.Delete(filename);
					} catch (Exception ex) {
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
					}
					Obsaza.Utility.SimpleHttp.STATUS HTTPStatus;
					try {
						HTTPStatus = Obsaza.Utility.SimpleHttp.SimplyDownload1(serviceURL + "versions/winsetup/" + remote_version + "/BRIVERIAVibeSetup.exe", filename, 
							1, 0, true);
					} catch (Exception ex) {
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "4");
						global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						return false;
					}

					if (HTTPStatus == Obsaza.Utility.SimpleHttp.STATUS.OK) {
						try {
							System.Diagnostics.Process pp;
							pp = new System.Diagnostics.Process();
							pp.StartInfo.FileName = filename;
							pp.StartInfo.Arguments = " /S";
							pp.Start();
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}
						doesNeedFlash = true;
					} else {
						success = false;
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "4");
					}
				} else {
					int fileCount;
					fileCount = 0;
					if (!Obsaza.Utility.VersionChecker.isNew(current_player, remote_player))
						fileCount += 1;
					if (!Obsaza.Utility.VersionChecker.isNew(current_lang, remote_lang))
						fileCount += 1;
					if (fileCount > 0)
					{
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "1");
						hasUpdate = true;
						if (hasUpdate)
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlprogress", "0 %");
					}
					if (!Obsaza.Utility.VersionChecker.isNew(current_player, remote_player))
					{
						try {
							System.IO.Directory.CreateDirectory(this.tempfolder);
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}
						string filename;
						filename = this.tempfolder + "\\" + "ASUSVIBE.swf.tmp";
						try {
							// Both the final .swf and the .tmp are removed before downloading, so
							// after an OK status the copy writes to a path that no longer holds a
							// file.
							System.IO.File.Delete(filename.Substring(0, filename.Length - 4));
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}
						try {
							System.IO.File.Delete(filename);
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}
						Obsaza.Utility.SimpleHttp.STATUS httpStatus;
						try {
							httpStatus = Obsaza.Utility.SimpleHttp.SimplyDownload1(serviceURL + "versions/winplay/" + remote_player + "\\ASUSVIBE.swf", filename, 
								fileCount, 1, true);
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "4");
							success = false;
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
							return success;
						}
						if (httpStatus == Obsaza.Utility.SimpleHttp.STATUS.OK) {
							try {
								// Strips .tmp and copies as in the Lite path. Player_AP is
								// recorded only after the copy succeeds.
								System.IO.File.Copy(filename, filename.Substring(0, filename.Length - 4), true);
								Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("Player_AP", remote_player);
								System.IO.File.Delete(filename);
							} catch (Exception ex) {
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								success = false;
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
							}
						} else {
							success = false;
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "4");
						}
					}
					if (!Obsaza.Utility.VersionChecker.isNew(current_lang, remote_lang)) {
						// AppData\Briveria\Briveria Vibe lang
						try {
							System.IO.Directory.CreateDirectory(this.tempfolder + System.IO.Path.DirectorySeparatorChar + "lang");
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}
						string filename;
						filename = this.tempfolder + System.IO.Path.DirectorySeparatorChar + "lang\\" + locale + ".xml.tmp";
						try {
							System.IO.File.Delete(filename);
						} catch (Exception ex) {
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
							global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
						}

						Obsaza.Utility.SimpleHttp.STATUS httpStatus;
						// As in updateVibeLite, the fourth argument is 2 only when both files are
						// fetched. A thrown download returns false with dlstat 4 and makes no
						// fallback copy.
						if (fileCount == 2)
						{
							try {
								string langURL = serviceURL + "versions/lang/?locale=" + locale;
								httpStatus = Obsaza.Utility.SimpleHttp.SimplyDownload1(langURL, filename, 
									fileCount, 2, true);
							} catch (Exception ex) {
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "4");
								success = false;
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
								return success;
							}
						} else {
							try {
								string langURL = serviceURL + "versions/lang/?locale=" + locale;
								httpStatus = Obsaza.Utility.SimpleHttp.SimplyDownload1(langURL, filename, 
									fileCount, 1, true);
							} catch (Exception ex) {
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "4");
								success = false;
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
								return success;
							}
						}

						if (httpStatus == Obsaza.Utility.SimpleHttp.STATUS.OK) {
							try {
								System.IO.File.Copy(filename, filename.Substring(0, filename.Length - 4), true);
								Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("Lang_AP", remote_lang);
								System.IO.File.Delete(filename);
							} catch (Exception ex) {
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
								success = false;
								global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
							}
						} else {
							success = false;
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "4");
						}
					}
				}
				// Same final mapping: 9 after an installer launch, then 2 on success, else 3.
				// dlprogress is set to 100 % only when hasUpdate is true.
				try {
					if (doesNeedFlash) {
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "9");
						if (hasUpdate)
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlprogress", "100 %");
					} else if (success) {
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "2");
						if (hasUpdate)
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlprogress", "100 %");
					} else {
						Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "3");
						if (hasUpdate)
							Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlprogress", "100 %");
					}
				} catch (Exception ex) {
					global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
					global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				}

				return success;
			} catch (Exception ex) {
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlstat", "4");
				if (hasUpdate)
					Microsoft.Win32.Registry.CurrentUser.OpenSubKey("software\\briveria\\BRIVERIA VIBE", true).SetValue("dlprogress", "100 %");
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
				return false;
			}
		}

		/// <summary>
		/// Reads the update label from &lt;Language&gt;.xml in the AppData lang folder, stores it
		/// in updateProgressText and returns it. On any load or parse error the field keeps its
		/// previous value.
		/// </summary>
		private string getNotifyText()
		{
			string curLang;
			System.Xml.XmlDocument doc;
			System.Xml.XmlNode node;
			string resourceDir = Environment.GetEnvironmentVariable("AppData") + System.IO.Path.DirectorySeparatorChar + "Briveria" + System.IO.Path.DirectorySeparatorChar + "BRIVERIA Vibe" + System.IO.Path.DirectorySeparatorChar + "lang";
			// AppData\Briveria\Briveria Vibe lang
			curLang = VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("Language");
			// An empty Language value falls back to en_US, so the file read is lang\en_US.xml.
			if (curLang.Length == 0)
				curLang = "en_US";
			doc = new System.Xml.XmlDocument();
			// A language file not there yet (the update may bring it) leaves the tray text without its word.
			try {
				doc.Load(resourceDir + System.IO.Path.DirectorySeparatorChar + curLang + ".xml");
				// Looks only for an update element directly under the root. Without one, the field
				// is left unchanged.
				node = doc.DocumentElement.SelectSingleNode("update");
				if ((node != null)) {
					updateProgressText = node.InnerText;
				}
			} catch (Exception ex) {
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			}
			return updateProgressText;
		}

		/// <summary>
		/// Elapsed runs on a thread-pool thread. Stopping the timer first keeps further ticks from
		/// starting while a long update runs, and it is started again at the end.
		/// </summary>
		private void timer1_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			this.timer1.Stop();
			try {
			// While any of the four named processes runs, both empty branches do nothing and the
			// timer restarts, so the check repeats every second until all four are gone. The |
			// operator calls GetProcessesByName on both sides every time.
			if (global::System.Diagnostics.Process.GetProcessesByName("VIBE Splash").Length > 0 | global::System.Diagnostics.Process.GetProcessesByName("VIBE MAIN").Length > 0) {
			} else if (global::System.Diagnostics.Process.GetProcessesByName("VIBE Splash Lite").Length > 0 | global::System.Diagnostics.Process.GetProcessesByName("VIBE MAIN Lite").Length > 0) {
            } else {
					// progressTimer refreshes the tooltip during the update. No Interval is set
					// for it, so it keeps the System.Timers.Timer default of 100 ms.
					this.progressTimer.Start();
					this.ProgressIcon.Visible = true;
					// Only one update runs per process: when it returns, the icon is hidden and
					// Application.Exit ends the message loop, whatever the result.
					if (Vibelite) {
						this.updateVibeLite();
					} else {
						this.updateEMagic(false);
					}
					this.progressTimer.Stop();
					this.ProgressIcon.Visible = false;
					System.Windows.Forms.Application.Exit();
				}
			} catch (Exception ex) {
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				global::Microsoft.VisualBasic.CompilerServices.ProjectData.ClearProjectError();
			}
			// Runs both after a skipped check and after Exit. In the skipped case, this restart is
			// what keeps the polling going.
			this.timer1.Start();
		}

		private void progressTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// The tooltip is the loaded label followed by the current dlprogress value; for
			// example, a label "Updating " with 0 % gives "Updating 0 %".
			this.ProgressIcon.Text = this.updateProgressText + VelteTro.Handler.RegistryHandler.GetBriveriaBrivetixArenaValue("dlprogress");
		}
	}

}
