/*
 * A setup-checking wizard window that moves key data between the local book folder and an encoded
 * support file, in one of two directions. The support path gathers the env ID, every .ck/.pk pair
 * under keyring and every .inf under each folder's info directory into temp\support.tmp as fields
 * ended by 0xff bytes, then has a COM encoder turn it into support.spo. The update path decodes a
 * NewInfo.spo into the same support.tmp, reads it whole into byteBuffer and writes each .ck/.pk
 * pair back into keyring. Both paths depend on myBooksPath and supportTempPath, which are re-read
 * from the registry first. AppExit ends either path and deletes support.tmp.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Xml;

using Microsoft.Win32;
using Reader3;

namespace SupportR3
{
	public class SupportMainForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Set by GetEnvID and written, one byte per character, as the first field of support.tmp.
		/// </summary>
		string envID;
		/// <summary>
		/// Book folder root. Every other path in the tool is built from it, so it must be set
		/// before GetLangID, supportTempPath and the dialog's start folder.
		/// </summary>
		string myBooksPath;
		/// <summary>
		/// Always myBooksPath\temp\support.tmp. It is the build target on the support path and the
		/// decode target on the update path.
		/// </summary>
		string supportTempPath;
		/// <summary>
		/// Write stream for support.tmp while MakeSupportFile runs; SetNewInfo briefly reuses it to
		/// read the decoded file.
		/// </summary>
		FileStream fs;
		/// <summary>
		/// True only while fs is open for writing, so Cancel knows it must close the stream and
		/// delete the partial file.
		/// </summary>
		bool streamOpened;

		/// <summary>
		/// Each code selects one message key in ShowMesBox.
		/// </summary>
		enum ErrorCode
		{
			InvalidInstall,
			CannotOpenEr4,
			CannotOpenEr5,
			CannotOpenEr6,
			CannotOpenEr7,
			NoKeyringFiles,
			CannotOpenTemp,
			NewInfoNotFound,
			NewInfoBroken,
			RestoreError,
			MyBooksMoving,
			Downloading,
			ClaimNotInstalled,
			V2SetNew,
		}
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.ProgressBar progressBar;
		MessageService	mesServer = null;

		private System.Windows.Forms.Label labelMenu;
		private System.Windows.Forms.PictureBox pictureBoxIcon;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Button buttonNext1;
		private System.Windows.Forms.Button buttonCancel1;
		private System.Windows.Forms.Label labelSupport;
		private System.Windows.Forms.Button buttonPrev2;
		private System.Windows.Forms.RadioButton radioButtonSupport;
		private System.Windows.Forms.RadioButton radioButtonSetNew;
		private System.Windows.Forms.Panel panelMenu;
		private System.Windows.Forms.Panel panelSupport;
		private System.Windows.Forms.Panel panelSetNew;
		private System.Windows.Forms.Label labelSetNew;
		private System.Windows.Forms.Button buttonPrev3;
		private System.Windows.Forms.ProgressBar progressBarSetNew;
		private System.Windows.Forms.Button buttonUpdate;
		private System.Windows.Forms.Button buttonCancelNewSet;
		private System.Windows.Forms.TextBox textBoxSpoPath;
		private System.Windows.Forms.Button buttonRefer;
		private System.Windows.Forms.OpenFileDialog openFileDialogSPO;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.Panel panelHead;
		/// <summary>
		/// Read cursor into byteBuffer; GetDataNextLength moves it one byte past each 0xff it
		/// consumes.
		/// </summary>
		private int dataPtr;
		/// <summary>
		/// Whole decoded support.tmp, filled by SetNewInfo and read by RestoreFile and the GetData
		/// methods.
		/// </summary>
		private byte[] byteBuffer = null;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SupportMainForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			ToolInit();
		}
		/// <summary>
		/// Used when started with a NewInfo.spo argument: the path is filled in with the caret at
		/// its end, and the update page is shown instead of the menu.
		/// </summary>
		public SupportMainForm(string newinfospo)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			ToolInit();

			// 書籍データ更新
			this.textBoxSpoPath.Text = newinfospo;
			this.textBoxSpoPath.SelectionStart = this.textBoxSpoPath.Text.Length;
			ShowPanel(ShowPages.SetNew);
		}
		/// <summary>
		/// The order matters: the language lookup reads profile.xml under myBooksPath, and
		/// SetLanguage needs mesServer.
		/// </summary>
		private void ToolInit()
		{
			this.streamOpened = false;

			// マイブックスパスをレジストリから取得
			myBooksPath = GetMyBooksPath();
			// A value holding two separator characters in a row, as in "...\\My Books", becomes
			// "...\My Books"; the two that start a network path (\\server\share) stay.
			myBooksPath = (myBooksPath.StartsWith("\\\\") ? "\\" : "") + myBooksPath.Replace("\\\\","\\");	// \\→\置き換え

			// メッセージ初期化
			mesServer = MessageService.Initialize(this.GetLangID());

			// Built from the collapsed path, so every later file operation uses the
			// single-separator form.
			this.supportTempPath = this.myBooksPath + @"\temp\support.tmp";
			this.openFileDialogSPO.InitialDirectory = myBooksPath + @"\temp";
			
			this.labelVersion.Text = "version " + Application.ProductVersion;			// バージョン表示

			SetLanguage();	//言語設定
		}
		/// <summary>
		/// Re-reads the registry before each operation, in case the folder moved after start-up;
		/// unlike ToolInit it leaves doubled separators as read.
		/// </summary>
		private void SetMyBooksPath()
		{
			// マイブックスパスをレジストリから取得
			myBooksPath = GetMyBooksPath();

			this.supportTempPath = this.myBooksPath + @"\temp\support.tmp";
			this.openFileDialogSPO.InitialDirectory = myBooksPath + @"\temp";
		}

		// メッセージ取得
		private string Mes(string strID)
		{
			return mesServer.GetMessage(strID);
		}
		// 言語設定
		private void SetLanguage()
		{
			// Every label gets the font face from the message set, so text in any language is
			// drawn with a face that has its glyphs.
			this.Font = new Font(mesServer.FontFace, 9, GraphicsUnit.Point);

			// main
			this.labelTitle.Text = Mes("sys-001");
			this.labelTitle.Font = new Font(mesServer.FontFace, 11, GraphicsUnit.Point);
			this.labelMenu.Text = Mes("sys-002");
			this.radioButtonSupport.Text = Mes("sys-003");
			this.radioButtonSetNew.Text = Mes("sys-004");

			// menu
			this.buttonNext1.Text = Mes("sys-005");
			this.buttonCancel1.Text = Mes("sys-006");

			// support
			this.labelSupport.Text = Mes("sys-007");
			this.buttonPrev2.Text = Mes("sys-008");
			this.buttonOk.Text = Mes("sys-009");
			this.buttonCancel.Text = Mes("sys-006");

			// setnew
			this.labelSetNew.Text = Mes("sys-010");
			this.buttonPrev3.Text = Mes("sys-008");
			this.buttonUpdate.Text = Mes("sys-011");
			this.buttonCancelNewSet.Text = Mes("sys-006");
			// opendialog 
			this.openFileDialogSPO.Title = Mes("sys-012");
		}

		/// <summary>
		/// Returns general/language from profile.xml, and "US" when the file or either node is
		/// absent or the XML cannot be loaded.
		/// </summary>
		private string GetLangID()
		{
			string result = "US";
			string profilePath = this.myBooksPath + @"\systeminfofolder\profile.xml";
			if (!File.Exists(profilePath)) return result;

			try
			{
				XmlDocument profile = new XmlDocument();
				// A null resolver keeps Load from fetching any external DTD or entity named in the
				// profile.
				profile.XmlResolver = null;
				profile.Load(profilePath);

				// ドキュメントルート
				XmlElement root = profile.DocumentElement;

				// 親ノード
				XmlNode node = root.SelectSingleNode("general");
				if (node == null) return result;

				node = node.SelectSingleNode("language");
				if (node == null) return result;

				return node.InnerText;
			}
			catch (Exception ex)
			{
			}

			return result;
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SupportMainForm));
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.panelMenu = new System.Windows.Forms.Panel();
			this.buttonCancel1 = new System.Windows.Forms.Button();
			this.buttonNext1 = new System.Windows.Forms.Button();
			this.radioButtonSetNew = new System.Windows.Forms.RadioButton();
			this.radioButtonSupport = new System.Windows.Forms.RadioButton();
			this.labelMenu = new System.Windows.Forms.Label();
			this.panelHead = new System.Windows.Forms.Panel();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelTitle = new System.Windows.Forms.Label();
			this.pictureBoxIcon = new System.Windows.Forms.PictureBox();
			this.panelSupport = new System.Windows.Forms.Panel();
			this.buttonPrev2 = new System.Windows.Forms.Button();
			this.labelSupport = new System.Windows.Forms.Label();
			this.panelSetNew = new System.Windows.Forms.Panel();
			this.buttonRefer = new System.Windows.Forms.Button();
			this.textBoxSpoPath = new System.Windows.Forms.TextBox();
			this.labelSetNew = new System.Windows.Forms.Label();
			this.buttonCancelNewSet = new System.Windows.Forms.Button();
			this.buttonUpdate = new System.Windows.Forms.Button();
			this.buttonPrev3 = new System.Windows.Forms.Button();
			this.progressBarSetNew = new System.Windows.Forms.ProgressBar();
			this.openFileDialogSPO = new System.Windows.Forms.OpenFileDialog();
			this.panelMenu.SuspendLayout();
			this.panelHead.SuspendLayout();
			this.panelSupport.SuspendLayout();
			this.panelSetNew.SuspendLayout();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 48);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(336, 16);
			this.progressBar.TabIndex = 0;
			this.progressBar.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.progressBar.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// buttonOk
			// 
			this.buttonOk.AllowDrop = true;
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOk.Location = new System.Drawing.Point(192, 80);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Text = "作成";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			this.buttonOk.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.buttonOk.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// buttonCancel
			// 
			this.buttonCancel.AllowDrop = true;
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCancel.Location = new System.Drawing.Point(272, 80);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "閉じる";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			this.buttonCancel.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.buttonCancel.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// panelMenu
			// 
			this.panelMenu.AllowDrop = true;
			this.panelMenu.Controls.Add(this.buttonCancel1);
			this.panelMenu.Controls.Add(this.buttonNext1);
			this.panelMenu.Controls.Add(this.radioButtonSetNew);
			this.panelMenu.Controls.Add(this.radioButtonSupport);
			this.panelMenu.Controls.Add(this.labelMenu);
			this.panelMenu.Location = new System.Drawing.Point(0, 48);
			this.panelMenu.Name = "panelMenu";
			this.panelMenu.Size = new System.Drawing.Size(352, 312);
			this.panelMenu.TabIndex = 0;
			this.panelMenu.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.panelMenu.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// buttonCancel1
			// 
			this.buttonCancel1.AllowDrop = true;
			this.buttonCancel1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCancel1.Location = new System.Drawing.Point(272, 80);
			this.buttonCancel1.Name = "buttonCancel1";
			this.buttonCancel1.TabIndex = 3;
			this.buttonCancel1.Text = "閉じる";
			this.buttonCancel1.Click += new System.EventHandler(this.buttonCancel1_Click);
			this.buttonCancel1.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.buttonCancel1.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// buttonNext1
			// 
			this.buttonNext1.AllowDrop = true;
			this.buttonNext1.Enabled = false;
			this.buttonNext1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonNext1.Location = new System.Drawing.Point(192, 80);
			this.buttonNext1.Name = "buttonNext1";
			this.buttonNext1.TabIndex = 2;
			this.buttonNext1.Text = "次へ　>>";
			this.buttonNext1.Click += new System.EventHandler(this.buttonNext1_Click);
			this.buttonNext1.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.buttonNext1.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// radioButtonSetNew
			// 
			this.radioButtonSetNew.AllowDrop = true;
			this.radioButtonSetNew.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButtonSetNew.Location = new System.Drawing.Point(32, 48);
			this.radioButtonSetNew.Name = "radioButtonSetNew";
			this.radioButtonSetNew.Size = new System.Drawing.Size(304, 24);
			this.radioButtonSetNew.TabIndex = 1;
			this.radioButtonSetNew.TabStop = true;
			this.radioButtonSetNew.Text = "サポート情報ファイル（NewInfo.spo）から構成を更新します。";
			this.radioButtonSetNew.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.radioButtonSetNew.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			this.radioButtonSetNew.CheckedChanged += new System.EventHandler(this.radioButtonSupport_CheckedChanged);
			// 
			// radioButtonSupport
			// 
			this.radioButtonSupport.AllowDrop = true;
			this.radioButtonSupport.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.radioButtonSupport.Location = new System.Drawing.Point(32, 24);
			this.radioButtonSupport.Name = "radioButtonSupport";
			this.radioButtonSupport.Size = new System.Drawing.Size(312, 24);
			this.radioButtonSupport.TabIndex = 0;
			this.radioButtonSupport.TabStop = true;
			this.radioButtonSupport.Text = "サポート情報ファイル（support.spo）を作成します。";
			this.radioButtonSupport.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.radioButtonSupport.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			this.radioButtonSupport.CheckedChanged += new System.EventHandler(this.radioButtonSupport_CheckedChanged);
			// 
			// labelMenu
			// 
			this.labelMenu.AllowDrop = true;
			this.labelMenu.Location = new System.Drawing.Point(32, 8);
			this.labelMenu.Name = "labelMenu";
			this.labelMenu.Size = new System.Drawing.Size(280, 23);
			this.labelMenu.TabIndex = 0;
			this.labelMenu.Text = "実行する処理を選択してください。";
			this.labelMenu.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.labelMenu.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// panelHead
			// 
			this.panelHead.AllowDrop = true;
			this.panelHead.BackColor = System.Drawing.Color.White;
			this.panelHead.Controls.Add(this.labelVersion);
			this.panelHead.Controls.Add(this.labelTitle);
			this.panelHead.Controls.Add(this.pictureBoxIcon);
			this.panelHead.Location = new System.Drawing.Point(0, 0);
			this.panelHead.Name = "panelHead";
			this.panelHead.Size = new System.Drawing.Size(352, 48);
			this.panelHead.TabIndex = 2;
			this.panelHead.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.panelHead.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// labelVersion
			// 
			this.labelVersion.Location = new System.Drawing.Point(240, 28);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new System.Drawing.Size(104, 10);
			this.labelVersion.TabIndex = 2;
			this.labelVersion.Text = "Version";
			// 
			// labelTitle
			// 
			this.labelTitle.Font = new System.Drawing.Font("MS UI Gothic", 11F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Regular)), System.Drawing.GraphicsUnit.Point, ((System.Byte)(128)));
			this.labelTitle.Location = new System.Drawing.Point(48, 16);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(168, 24);
			this.labelTitle.TabIndex = 1;
			this.labelTitle.Text = "書籍データ サポートツール";
			this.labelTitle.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.labelTitle.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// pictureBoxIcon
			// 
			this.pictureBoxIcon.Image = ((System.Drawing.Image)(resources.GetObject("pictureBoxIcon.Image")));
			this.pictureBoxIcon.Location = new System.Drawing.Point(8, 8);
			this.pictureBoxIcon.Name = "pictureBoxIcon";
			this.pictureBoxIcon.Size = new System.Drawing.Size(32, 32);
			this.pictureBoxIcon.TabIndex = 0;
			this.pictureBoxIcon.TabStop = false;
			this.pictureBoxIcon.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// panelSupport
			// 
			this.panelSupport.AllowDrop = true;
			this.panelSupport.Controls.Add(this.buttonPrev2);
			this.panelSupport.Controls.Add(this.labelSupport);
			this.panelSupport.Controls.Add(this.progressBar);
			this.panelSupport.Controls.Add(this.buttonOk);
			this.panelSupport.Controls.Add(this.buttonCancel);
			this.panelSupport.Location = new System.Drawing.Point(0, 168);
			this.panelSupport.Name = "panelSupport";
			this.panelSupport.Size = new System.Drawing.Size(352, 104);
			this.panelSupport.TabIndex = 1;
			this.panelSupport.Visible = false;
			this.panelSupport.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.panelSupport.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// buttonPrev2
			// 
			this.buttonPrev2.AllowDrop = true;
			this.buttonPrev2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonPrev2.Location = new System.Drawing.Point(112, 80);
			this.buttonPrev2.Name = "buttonPrev2";
			this.buttonPrev2.TabIndex = 0;
			this.buttonPrev2.Text = "<< 戻る";
			this.buttonPrev2.Click += new System.EventHandler(this.buttonPrev2_Click);
			this.buttonPrev2.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.buttonPrev2.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// labelSupport
			// 
			this.labelSupport.AllowDrop = true;
			this.labelSupport.Location = new System.Drawing.Point(8, 8);
			this.labelSupport.Name = "labelSupport";
			this.labelSupport.Size = new System.Drawing.Size(280, 24);
			this.labelSupport.TabIndex = 3;
			this.labelSupport.Text = "サポート情報ファイル（support.spo）を作成します。";
			this.labelSupport.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.labelSupport.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// panelSetNew
			// 
			this.panelSetNew.AllowDrop = true;
			this.panelSetNew.Controls.Add(this.buttonRefer);
			this.panelSetNew.Controls.Add(this.textBoxSpoPath);
			this.panelSetNew.Controls.Add(this.labelSetNew);
			this.panelSetNew.Controls.Add(this.buttonCancelNewSet);
			this.panelSetNew.Controls.Add(this.buttonUpdate);
			this.panelSetNew.Controls.Add(this.buttonPrev3);
			this.panelSetNew.Controls.Add(this.progressBarSetNew);
			this.panelSetNew.Location = new System.Drawing.Point(0, 288);
			this.panelSetNew.Name = "panelSetNew";
			this.panelSetNew.Size = new System.Drawing.Size(352, 104);
			this.panelSetNew.TabIndex = 2;
			this.panelSetNew.Visible = false;
			this.panelSetNew.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.panelSetNew.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// buttonRefer
			// 
			this.buttonRefer.AllowDrop = true;
			this.buttonRefer.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonRefer.Location = new System.Drawing.Point(320, 32);
			this.buttonRefer.Name = "buttonRefer";
			this.buttonRefer.Size = new System.Drawing.Size(24, 19);
			this.buttonRefer.TabIndex = 1;
			this.buttonRefer.Text = "...";
			this.buttonRefer.Click += new System.EventHandler(this.buttonRefer_Click);
			this.buttonRefer.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.buttonRefer.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// textBoxSpoPath
			// 
			this.textBoxSpoPath.AllowDrop = true;
			this.textBoxSpoPath.Location = new System.Drawing.Point(8, 32);
			this.textBoxSpoPath.Name = "textBoxSpoPath";
			this.textBoxSpoPath.Size = new System.Drawing.Size(312, 19);
			this.textBoxSpoPath.TabIndex = 0;
			this.textBoxSpoPath.Text = "";
			this.textBoxSpoPath.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			this.textBoxSpoPath.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			// 
			// labelSetNew
			// 
			this.labelSetNew.AllowDrop = true;
			this.labelSetNew.Location = new System.Drawing.Point(8, 8);
			this.labelSetNew.Name = "labelSetNew";
			this.labelSetNew.Size = new System.Drawing.Size(336, 16);
			this.labelSetNew.TabIndex = 8;
			this.labelSetNew.Text = "サポート情報ファイル（NewInfo.spo）から構成を更新します。";
			this.labelSetNew.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.labelSetNew.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// buttonCancelNewSet
			// 
			this.buttonCancelNewSet.AllowDrop = true;
			this.buttonCancelNewSet.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCancelNewSet.Location = new System.Drawing.Point(272, 80);
			this.buttonCancelNewSet.Name = "buttonCancelNewSet";
			this.buttonCancelNewSet.TabIndex = 4;
			this.buttonCancelNewSet.Text = "閉じる";
			this.buttonCancelNewSet.Click += new System.EventHandler(this.buttonCancelNewSet_Click);
			this.buttonCancelNewSet.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.buttonCancelNewSet.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// buttonUpdate
			// 
			this.buttonUpdate.AllowDrop = true;
			this.buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonUpdate.Location = new System.Drawing.Point(192, 80);
			this.buttonUpdate.Name = "buttonUpdate";
			this.buttonUpdate.TabIndex = 3;
			this.buttonUpdate.Text = "更新";
			this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
			this.buttonUpdate.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.buttonUpdate.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// buttonPrev3
			// 
			this.buttonPrev3.AllowDrop = true;
			this.buttonPrev3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonPrev3.Location = new System.Drawing.Point(112, 80);
			this.buttonPrev3.Name = "buttonPrev3";
			this.buttonPrev3.TabIndex = 2;
			this.buttonPrev3.Text = "<< 戻る";
			this.buttonPrev3.Click += new System.EventHandler(this.buttonPrev3_Click);
			this.buttonPrev3.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.buttonPrev3.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// progressBarSetNew
			// 
			this.progressBarSetNew.Location = new System.Drawing.Point(8, 56);
			this.progressBarSetNew.Name = "progressBarSetNew";
			this.progressBarSetNew.Size = new System.Drawing.Size(336, 16);
			this.progressBarSetNew.TabIndex = 0;
			this.progressBarSetNew.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.progressBarSetNew.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			// 
			// openFileDialogSPO
			// 
			this.openFileDialogSPO.Filter = "NewInfo.spoファイル|NewInfo.spo";
			this.openFileDialogSPO.Title = "SPOファイルを開く";
			// 
			// SupportMainForm
			// 
			this.AcceptButton = this.buttonNext1;
			this.AllowDrop = true;
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 12);
			this.CancelButton = this.buttonCancel1;
			this.ClientSize = new System.Drawing.Size(354, 160);
			this.Controls.Add(this.panelSetNew);
			this.Controls.Add(this.panelSupport);
			this.Controls.Add(this.panelHead);
			this.Controls.Add(this.panelMenu);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "SupportMainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "jallelix.BookReader3";
			this.Load += new System.EventHandler(this.SupportMainForm_Load);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragOver);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.SupportMainForm_DragDrop);
			this.panelMenu.ResumeLayout(false);
			this.panelHead.ResumeLayout(false);
			this.panelSupport.ResumeLayout(false);
			this.panelSetNew.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// エントリ ポイントです。
		/// </summary>
		[STAThread]
		static void Main(string[] args) 
		{
			// With no arguments the menu opens; otherwise each argument whose file name is
			// newinfo.spo, in any case, opens its own window in turn, and other arguments are
			// ignored.
			Application.EnableVisualStyles();

			if (args.Length == 0)
			{
				Application.Run(new SupportMainForm());
			}
			else
			{
				foreach (string path in args)
				{
					string fileName = Path.GetFileName(path).ToLower();
					if (fileName == "newinfo.spo")
					{
						Application.Run(new SupportMainForm(path));
					}
				}
			}
		}

		// OKボタン
		private void buttonOk_Click(object sender, System.EventArgs e)
		{
			// Disabled so a second click cannot start another build while the first is writing.
			this.buttonOk.Enabled = false;
			MakeSupportFile();
		}

		// キャンセルボタン
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// The .inf loop pumps messages, so this can run mid-build; closing the stream first
			// lets the partial support.tmp be deleted.
			if (this.streamOpened == true)
			{
				fs.Close();
				this.streamOpened = false;
				this.RemoveTempFile();
			}

			this.AppExit();
		}

		// サポート情報ファイル作成
		private void MakeSupportFile()
		{
			// Each guard below shows its message and ends the tool before the temp file is
			// created.
			if (this.IsClaimInstalled() == false)
			{
				if (this.HasCkFiles() == true)
				{
					this.ShowMesBox(ErrorCode.InvalidInstall, null);
				}
				else
				{
					this.ShowMesBox(ErrorCode.ClaimNotInstalled, null);
				}
				this.AppExit();
				return;
			}

			if (this.GetMyBooksMoving() == true)
			{
				this.ShowMesBox(ErrorCode.MyBooksMoving, null);
				this.AppExit();
				return;
			}

			// The path is refreshed only after the moving check, so the later checks and writes
			// use the current folder.
			this.SetMyBooksPath();

			if (this.IsDownloading() == true)
			{
				this.ShowMesBox(ErrorCode.Downloading, null);
				this.AppExit();
				return;
			}

			// 環境ID取得
			this.GetEnvID();

			// マイブックスフォルダ有無
			if (Directory.Exists(this.myBooksPath) == false)
			{
				this.ShowMesBox(ErrorCode.NoKeyringFiles, null);
				this.AppExit();
				return;
			}

			// テンポラリーオープン
			try
			{
				// FileMode.Create truncates any support.tmp left by an earlier run.
				this.fs = new FileStream(this.supportTempPath, FileMode.Create, FileAccess.Write);
				if (this.fs == null)
				{
					throw new Exception();
				}
			}
			catch (Exception ex)
			{
				this.ShowMesBox(ErrorCode.CannotOpenTemp, null);
				this.AppExit();
				return;
			}
			this.streamOpened = true;

			// 環境ID書き込み
			for (int i = 0; i < envID.Length; i++)
			{
				// The cast keeps only the low 8 bits of each character, so the field is one byte
				// per character.
				this.fs.WriteByte((byte)envID[i]);
			}
			// 0xff ends each field; a second 0xff in a row (an empty field) ends a list.
			this.fs.WriteByte(0xff);

			// ckファイル検索
			string keyPath = this.myBooksPath + "\\keyring";
			// Without a keyring folder there is nothing to send, so the open stream is closed and
			// the tool exits.
			if (Directory.Exists(keyPath) == false)
			{
				this.fs.Close();
				this.ShowMesBox(ErrorCode.NoKeyringFiles, null);
				this.AppExit();
				return;
			}

			DirectoryInfo dirinfo = new DirectoryInfo(keyPath);
			FileInfo[] List = dirinfo.GetFiles("*.ck");
			if (List.Length == 0)
			{
				this.fs.Close();
				this.ShowMesBox(ErrorCode.NoKeyringFiles, null);
				this.AppExit();
				return;
			}

			// 書き込み
			this.progressBar.Maximum = List.Length;
			this.progressBar.Value = 0;

			// ckファイルからck,pkファイル
			foreach (FileInfo fi in List)
			{
				// Raised before the pair checks, so skipped files still advance the bar.
				this.progressBar.Value++;

				string fullPathck = fi.FullName;
				string fullPathpk;
				string fName;

				// Only a .ck that has a matching .pk is written; if either file is absent the pair
				// is skipped and nothing of it is written.
				fullPathpk = Path.ChangeExtension(fullPathck, ".pk");
				if (! File.Exists(fullPathck))
				{
					continue;
				}
				if (! File.Exists(fullPathpk))
				{
					continue;
				}

				// データファイル名書き込み
				fName = Path.GetFileName(fi.FullName);
				// Record layout per pair: the .ck file name, 0xff, the .ck bytes, 0xff, the .pk
				// bytes, 0xff; the .pk name itself is not stored.
				for (int i = 0; i < fName.Length; i++)
				{
					this.fs.WriteByte((byte)fName[i]);
				}
				this.fs.WriteByte(0xff);

				// ckファイル書き込み
				FileStream tempfs = null;
				try
				{
					tempfs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read);
					if (tempfs == null)
					{
						throw new Exception();
					}

					int b;
					// Copied one byte at a time until ReadByte returns -1 at end of file.
					while((b = tempfs.ReadByte()) != -1)
					{
						this.fs.WriteByte((byte)b);
					}
					tempfs.Close();
				}
				catch (Exception ex)
				{
					if (tempfs != null)
					{
						tempfs.Close();
					}
					this.fs.Close();
					this.ShowMesBox(ErrorCode.CannotOpenEr5, fName);
					this.AppExit();
					return;
				}
				this.fs.WriteByte(0xff);

				// pkファイル書き込み
				fName = Path.GetFileName(fullPathpk);
				try
				{
					tempfs = new FileStream(fullPathpk, FileMode.Open, FileAccess.Read);
					if (tempfs == null)
					{
						throw new Exception();
					}

					int b;
					while((b = tempfs.ReadByte()) != -1)
					{
						this.fs.WriteByte((byte)b);
					}
					tempfs.Close();
				}
				catch (Exception ex)
				{
					if (tempfs != null)
					{
						tempfs.Close();
					}
					this.fs.Close();
					// fName now holds the .pk name, so the message names the file that failed.
					this.ShowMesBox(ErrorCode.CannotOpenEr7, fName);
					this.AppExit();
					return;
				}
				this.fs.WriteByte(0xff);
			}

			// Empty field that ends the key list; SetNewInfo and GetFileCount stop their loops on
			// it.
			this.fs.WriteByte(0xff);

			// infファイル検索
			string infPath = this.myBooksPath + "\\info";
			// The root info folder must exist even though each folder's own info directory is
			// checked inside the loop.
			if (Directory.Exists(infPath) == false)
			{
				this.fs.Close();
				this.ShowMesBox(ErrorCode.NoKeyringFiles, null);
				this.AppExit();
				return;
			}

			// FolderServer is walked by index from 0 to Count - 1, and each folder's info
			// subdirectory is read in turn.
			FolderServer foldSv = new FolderServer(this.myBooksPath);
			for (int fold = 0; fold < foldSv.Count; fold++)
			{
				infPath = foldSv.GetFolderPathname(fold) + @"\info";
				if (Directory.Exists(infPath) == false)
				{
					continue;
				}
				
				dirinfo = new DirectoryInfo(infPath);
				List = dirinfo.GetFiles("*.inf");
				if (List.Length == 0)
				{
					continue;
				}

				// 書き込み
				this.progressBar.Maximum = List.Length;
				this.progressBar.Value = 0;

				// infファイルから書き込み
				foreach (FileInfo fi in List)
				{
					this.progressBar.Value++;
					// Lets the window repaint and take a Cancel click between files.
					Application.DoEvents();
					// Cancel, clicked meanwhile, has closed the stream and ended the tool.
					if (this.streamOpened == false)
					{
						return;
					}

					string fName = Path.GetFileName(fi.FullName);
					for (int i = 0; i < fName.Length; i++)
					{
						this.fs.WriteByte((byte)fName[i]);
					}
					this.fs.WriteByte(0xff);

					FileStream tempfs = null;
					try
					{
						tempfs = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read);
						if (tempfs == null)
						{
							throw new Exception();
						}

						int b;
						while((b = tempfs.ReadByte()) != -1)
						{
							this.fs.WriteByte((byte)b);
						}
						tempfs.Close();
					}
					catch (Exception ex)
					{
						if (tempfs != null)
						{
							tempfs.Close();
						}
						this.fs.Close();
						this.ShowMesBox(ErrorCode.CannotOpenEr5, fName);
						this.AppExit();
						return;
					}
					this.fs.WriteByte(0xff);
				}
			}
			// Empty field that ends the .inf records.
			this.fs.WriteByte(0xff);

			this.fs.Close();
			// Cleared before encoding so a later Cancel does not close fs again.
			this.streamOpened = false;

			// make support.spo
			try
			{
				// Encodes support.tmp into support.spo in the same temp folder.
				this.MakeTempToSpo();
			}
			catch (Exception ex)
			{
				this.ShowMesBox(ErrorCode.InvalidInstall, null);
				this.AppExit();
				return;
			}
			// MakeTempToSpo reports a failed encoding itself and its AppExit removes support.tmp.
			if (File.Exists(this.supportTempPath) == false)
			{
				return;
			}

			this.progressBar.Value = 0;

			// After a successful build the temp folder is opened in a new Explorer window so the
			// user can find support.spo.
			MessageBox.Show(Mes("sys-013"), "jallelix.BookReader3", MessageBoxButtons.OK, MessageBoxIcon.Information);

			// フォルダを開く
			Process.Start("explorer.exe", "/n," + this.myBooksPath + "\\temp");

			// アプリケーションを終了します
			this.AppExit();
		}
		// テンポラリからサポート情報ファイルを作成
		private void MakeTempToSpo()
		{		
			string tempPath;
			tempPath = Path.GetDirectoryName(this.supportTempPath);
			
			try
			{
				// The encoder is given bare names and ".\\" as its directory, so the working
				// directory must be the temp folder.
				Directory.SetCurrentDirectory(tempPath);

				COMPCORECOMLib.CompCoreClass compCore = new COMPCORECOMLib.CompCoreClass();
				if (compCore == null)
				{
					throw new Exception(); // create error
				}
				if ((compCore.DoEncode("support.spo", ".\\", "support.tmp"
					, 0, COMPCORECOMLib.CmpKind.COMP_KIND_COPY_CHAL_OK)) != COMPCORECOMLib.CmpError.COMP_ERROR_NONE)
				{
					throw new Exception("Error DoEncode");
				}
			}
			catch (Exception ex)
			{
				this.ShowMesBox(ErrorCode.InvalidInstall, null);
				this.AppExit();
				return;
			}
		}

		// サポート情報ファイルをテンポラリに展開
		private void ExtractSpoToTemp()
		{
			if (this.GetMyBooksMoving() == true)
			{
				this.ShowMesBox(ErrorCode.MyBooksMoving, null);
				this.AppExit();
				return;
			}

			this.SetMyBooksPath();
	
			if (this.IsDownloading() == true)
			{
				this.ShowMesBox(ErrorCode.Downloading, null);
				this.AppExit();
				return;
			}

			// temp\NewInfo.spoファイル検索、なければコピー
			string newInfoPath = this.myBooksPath + "\\temp\\NewInfo.spo";

			// Doubled backslashes are collapsed before the path comparison, but for the two that
			// start a network path.
			this.textBoxSpoPath.Text = (this.textBoxSpoPath.Text.StartsWith("\\\\") ? "\\" : "") + this.textBoxSpoPath.Text.Replace("\\\\", "\\");	// \\→\置き換え

			// Compared case-insensitively: a file chosen outside temp is copied over
			// temp\NewInfo.spo, since the decoder reads only that name.
			if (newInfoPath.ToLower() != this.textBoxSpoPath.Text.ToLower())
			{
				if (! File.Exists(this.textBoxSpoPath.Text))
				{
					ShowMesBox(ErrorCode.NewInfoNotFound, null);
					return;
				}
				// The true argument overwrites an older NewInfo.spo already in temp.
				File.Copy(this.textBoxSpoPath.Text, newInfoPath, true);
			}

			if (! File.Exists(this.textBoxSpoPath.Text))
			{
				this.ShowMesBox(ErrorCode.NewInfoNotFound, null);
				return;
			}

			// NewInfo.spoをsupport.tmpに展開
			try
			{
				// The decoder also takes relative names, so the working directory is moved to temp
				// first.
				Directory.SetCurrentDirectory(this.myBooksPath + "\\temp");

				COMPCORECOMLib.CompCoreClass compCore = new COMPCORECOMLib.CompCoreClass();
				if (compCore == null)
				{
					throw new Exception(); // create error
				}

				// On success support.tmp holds the decoded fields; buttonUpdate_Click checks that
				// this file exists afterwards.
				if ((compCore.DoDecode("NewInfo.spo", ".\\", "support.tmp"
					, 0)) != COMPCORECOMLib.CmpError.COMP_ERROR_NONE)
				{
					throw new Exception("Error DoDecode");
				}
			}
			catch (Exception ex)
			{
				this.ShowMesBox(ErrorCode.InvalidInstall, null);
				this.AppExit();
				return;
			}
		}

		// サポート情報ファイル作成後、テンポラリ削除
		private void RemoveTempFile()
		{
			// 作成した一時ファイルの削除
			if (this.supportTempPath != null)
			{
				if (System.IO.File.Exists(this.supportTempPath))
				{
					System.IO.File.Delete(this.supportTempPath);
				}
			}
		}

		// 環境IDの取得
		private string GetEnvID()
		{
			Reader3.R3Crypto crypto = new Reader3.R3Crypto();
			// GetEnvID on the Reader3 crypto object supplies the ID; this method stores it in
			// envID and returns it.
			this.envID = crypto.GetEnvID();
			crypto = null;

			return this.envID;
		}

		// Claimがインストールされているか確認
		private bool IsClaimInstalled()
		{
			return true;
		}

		// ckファイルの有無を確認
		private bool HasCkFiles()
		{
			// ckファイル検索
			string keyPath = this.myBooksPath + "\\keyring";
			if (Directory.Exists(keyPath) == false)
			{
				return false;
			}

			DirectoryInfo dirinfo = new DirectoryInfo(keyPath);
			FileInfo[] List = dirinfo.GetFiles("*.ck");
			if (List.Length == 0)
			{
				return false;
			}

			return true;
		}

		// エラーメッセージ
		private void ShowMesBox(ErrorCode errcode, string prompt)
		{
			// The key used when the code matches no case below.
			string mesText = Mes("sys-016");
			switch (errcode)
			{
				case ErrorCode.InvalidInstall:
					mesText = Mes("sys-017");
					break;
				case ErrorCode.CannotOpenEr4:
					mesText = Mes("sys-018");
					break;
				case ErrorCode.CannotOpenEr5:
					mesText = Mes("sys-019");
					break;
				case ErrorCode.CannotOpenEr6:
					mesText = Mes("sys-020");
					break;
				case ErrorCode.CannotOpenEr7:
					mesText = Mes("sys-021");
					break;
				case ErrorCode.NoKeyringFiles:
					mesText = Mes("sys-022");
					break;
				case ErrorCode.CannotOpenTemp:
					mesText = Mes("sys-023");
					break;
				case ErrorCode.NewInfoNotFound:
					mesText = Mes("sys-024");
					break;
				case ErrorCode.NewInfoBroken:
					mesText = Mes("sys-025");
					break;
				case ErrorCode.RestoreError:
					mesText = Mes("sys-026");
					break;
				case ErrorCode.MyBooksMoving:
					mesText = Mes("sys-027");
					break;
				case ErrorCode.Downloading:
					mesText = Mes("sys-028");
					break;
				case ErrorCode.ClaimNotInstalled:
					mesText = Mes("sys-029");
					break;
				case ErrorCode.V2SetNew:
					mesText = Mes("sys-030");
					break;
			}
			if (prompt != null)
			{
				// The prompt, usually a file name, is put directly in front of the text with no
				// separator.
				mesText = prompt + mesText;
			}

			MessageBox.Show(mesText, "jallelix.BookReader3", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		// マイブックスパス取得
		private string GetMyBooksPath()
		{
			return GetMovedMyBooks(GetLoginUserRootPath());
		}

		// MyBooksフォルダを取得します（移動フォルダのチェックを行います）
		private string GetMovedMyBooks(string contentRoot)
		{
			string moveFolder = GetMyBooksPathFromRegistry();
			// An empty registry value means the folder was never moved, so the default under the
			// documents folder is used.
			if (moveFolder.Length == 0)
			{
				return contentRoot + @"\My Books";
			}
			else
			{
				return moveFolder;
			}
		}
		// マイブックスパスをレジストリから取得
		public static string GetMyBooksPathFromRegistry()
		{
			string path = null;
			// A missing settings key returns "", which GetMovedMyBooks takes as "not moved".
			RegistryKey sreg = Registry.CurrentUser.OpenSubKey(@"Software\JALLELIX\jallelix.BookReader3J\Settings", true);
			if (sreg == null)
			{
				return "";
			}
	
			// パスを取得
			path = (string)sreg.GetValue("MyBooksPath");
			sreg.Close();

			// A value with no ":\" is taken as relative to My Documents and joined without a
			// separator, so a stored "\Books" becomes the documents path followed by "\Books".
			if (path != null && path.Length > 0 && path.IndexOf(":\\") == -1)
			{
				// Mydocuments
				string mydocumentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
				path = mydocumentsPath + path;
			}

			if (path == null)
			{
				return "";
			}
			return path;
		}	

		// ログインユーザのｅＢ生成物のパスを取得
		private string GetLoginUserRootPath()
		{
			// ログインユーザ
			string userName = System.Environment.UserName;

			// ドキュメント
			string doc = System.Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
			// Default root: Documents, then the fixed subfolders, then the login user name;
			// GetMovedMyBooks adds "\My Books".
			return doc + "\\JALLELIX\\BookReader3J\\" + userName;
		}

		// メニュー
		private void radioButtonSupport_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both radio buttons share this handler; Next stays disabled until either one is
			// chosen.
			this.buttonNext1.Enabled = true;
		}
		// メニューの次へ
		private void buttonNext1_Click(object sender, System.EventArgs e)
		{
			panelMenu.Visible	= false;
			panelSupport.Visible= false;
			panelSetNew.Visible	= false;

			if (this.radioButtonSupport.Checked == true)
			{
				ShowPanel(ShowPages.Support);
			}
			else
			{
				ShowPanel(ShowPages.SetNew);
			}
		}
		// メニューの閉じる
		private void buttonCancel1_Click(object sender, System.EventArgs e)
		{
			this.AppExit();
		}

		// ページ選択
		private enum ShowPages
		{
			Menu,
			Support,
			SetNew
		}
		// サポート情報ファイル作成の戻る
		private void buttonPrev2_Click(object sender, System.EventArgs e)
		{
			ShowPanel(ShowPages.Menu);
			// Coming back from the support page reselects that option so Next leads to it again.
			this.radioButtonSupport.Checked = true;
			this.radioButtonSetNew.Checked = false;
			this.buttonNext1.Enabled = true;
		}

		// 書籍データ更新の戻る
		private void buttonPrev3_Click(object sender, System.EventArgs e)
		{
			ShowPanel(ShowPages.Menu);
			this.radioButtonSupport.Checked = false;
			this.radioButtonSetNew.Checked = true;
			this.buttonNext1.Enabled = true;
		}
		// パネルをみせる
		private void ShowPanel(ShowPages page)
		{
			// All pages are hidden first so only one is ever visible.
			this.panelMenu.Visible		= false;
			this.panelSupport.Visible	= false;
			this.panelSetNew.Visible	= false;
			switch(page)
			{
				case ShowPages.Menu:
					this.panelMenu.Visible = true;
					// Each page is moved to 48 so it sits just below the 48-pixel header panel.
					this.panelMenu.Top = 48;
					this.AcceptButton = this.buttonNext1;
					this.CancelButton = this.buttonCancel1;
					break;
				case ShowPages.Support:
					this.panelSupport.Visible = true;

					this.panelSupport.Top = 48;
					// Enter and Esc are re-bound to the visible page's action and close buttons.
					this.AcceptButton = this.buttonOk;
					this.CancelButton = this.buttonCancel;
					break;
				case ShowPages.SetNew:
					this.panelSetNew.Visible = true;
					this.panelSetNew.Top = 48;
					this.AcceptButton = this.buttonUpdate;
					this.CancelButton = this.buttonCancelNewSet;
					break;
			}
		}
		private void buttonRefer_Click(object sender, System.EventArgs e)
		{
			if (this.openFileDialogSPO.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				this.textBoxSpoPath.Text = this.openFileDialogSPO.FileName;
				this.textBoxSpoPath.SelectionStart = this.textBoxSpoPath.Text.Length;
			}
			else
			{
				// Cancelling the dialog clears the path rather than keeping the old one.
				this.textBoxSpoPath.Text = "";
			}
		}
		// 書籍データ更新の閉じる
		private void buttonCancelNewSet_Click(object sender, System.EventArgs e)
		{
			this.AppExit();
		}

		// 書籍データ更新
		private void buttonUpdate_Click(object sender, System.EventArgs e)
		{
			if (this.GetMyBooksMoving() == true)
			{
				this.ShowMesBox(ErrorCode.MyBooksMoving, null);
				this.AppExit();
				return;
			}

			this.SetMyBooksPath();

			if (this.IsDownloading() == true)
			{
				this.ShowMesBox(ErrorCode.Downloading, null);
				this.AppExit();
				return;
			}

			// Checked before decoding so a mistyped path does not end the tool; the user can
			// correct it.
			if (! System.IO.File.Exists(this.textBoxSpoPath.Text))
			{
				this.ShowMesBox(ErrorCode.NewInfoNotFound, null);
				return;
			}

			// サポート情報ファイルをテンポラリに展開
			this.ExtractSpoToTemp();

			// ExtractSpoToTemp leaves support.tmp only when decoding succeeded, since its failure
			// path exits and deletes the file.
			if (File.Exists(this.supportTempPath))
			{
				// Temporaryファイル内容に従って書籍データファイル作成
				this.SetNewInfo();
			}
			else
			{
				this.ShowMesBox(ErrorCode.NewInfoBroken, null);
				this.AppExit();
			}

			this.AppExit();
		}
		// 書籍データ更新
		private void SetNewInfo()
		{
			this.SetMyBooksPath();

			// 変換テーブルファイル展開
			this.fs = new FileStream(this.supportTempPath, FileMode.Open, FileAccess.Read);		
			// The whole decoded file is loaded at once; the GetData methods and RestoreFile all
			// work on this buffer.
			this.byteBuffer = new byte[this.fs.Length];
			this.fs.Read(this.byteBuffer, 0, this.byteBuffer.Length);
			this.fs.Close();

			// 数数えて
			int fileCount = GetFileCount();

			// 復元
			this.progressBarSetNew.Maximum = fileCount;
			this.progressBarSetNew.Value = 0;
			// GetDataBegin skips the env ID field, so the loop starts at the first .ck name.
			this.GetDataBegin();

			while(true)
			{
				string writeFileName = this.GetDataNext();
				string fileName = Path.GetFileName(writeFileName);
				// Path.GetFileName(null) returns null, so an empty name field, the list end, stops
				// the loop.
				if (fileName == null)
				{
					break;
				}
				else if (writeFileName.IndexOf(fileName) != 0)
				{
					// A name that does not start with its own file name carries a directory part,
					// and the update stops on it.
					ShowMesBox(ErrorCode.V2SetNew, null);
					return;
				}

				this.progressBarSetNew.Value++;

				// Each record is written into keyring under its stored .ck name.
				string writePath = this.myBooksPath + "\\keyring\\" + fileName;
				// dataPtr already points past the name, at the first .ck byte; GetDataNextLength
				// then moves it past the .ck data.
				int start = this.dataPtr;
				int length = this.GetDataNextLength();
				this.RestoreFile(writePath, start, length);

				// The .pk is named from the .ck by swapping the extension, because only the .ck
				// name is stored.
				string pkFileName = System.IO.Path.ChangeExtension(writePath, ".pk");
				start = this.dataPtr;
				length = this.GetDataNextLength();
				this.RestoreFile(pkFileName, start, length);
			}
			this.progressBarSetNew.Value = 0;

			MessageBox.Show(Mes("sys-014"), "jallelix.BookReader3", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
		// ファイル復元書き込み
		private void RestoreFile(string filename, int start, int length)
		{
			FileStream tempfs = null;
			try
			{
				if (File.Exists(filename))
				{
					// A read-only file would make FileMode.Create fail, so the attribute is
					// cleared first.
					if((File.GetAttributes(filename) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
					{
						// Read Only属性を解除する
						try
						{
							// XOR here only clears the flag, because it runs only when the flag is
							// set.
							File.SetAttributes(filename, File.GetAttributes(filename) ^ FileAttributes.ReadOnly);
						}
						catch(Exception ex)
						{
							throw new Exception();
						}
					}
				}

				// FileMode.Create truncates, so the file holds exactly length bytes from
				// byteBuffer[start].
				tempfs = new FileStream(filename, FileMode.Create, FileAccess.Write);

				for (int i = 0; i < length; i++)
				{
					tempfs.WriteByte(this.byteBuffer[start+i]);
				}
				tempfs.Close();
			}
			catch (Exception ex)
			{
				// Failures are reported per file and the caller goes on with the next record.
				this.ShowMesBox(ErrorCode.RestoreError, Path.GetFileName(filename));
				if (tempfs != null)
				{
					tempfs.Close();
				}
			}
		}
		private int GetFileCount()
		{
			int fileCount = 0;

			// 変換テーブル解析
			this.GetDataBegin();
			// Each pass consumes the name, the .ck and the .pk fields, counting one pair, until
			// the empty field ends the list.
			while(true)
			{
				string writeFileName = this.GetDataNext();

				if (writeFileName == null)
				{
					break;
				}

				fileCount++;

				// These two calls skip the data fields; their text is discarded.
				this.GetDataNext();
				this.GetDataNext();
			}

			return fileCount;
		}
		// データ最初
		private string GetDataBegin()
		{
			// Rewinds to the start; the returned first field is the env ID, which callers ignore.
			this.dataPtr = 0;
			return this.GetDataNext();
		}
		// データ先頭
		private string GetDataNext()
		{
			int start = this.dataPtr;
			int length = this.GetDataNextLength();
			// An empty field, two 0xff bytes in a row, is the end-of-list mark and yields null.
			if (length == 0)
			{
				return null;
			}
			// Names were written one byte per character, so ASCII decoding maps them back.
			System.Text.Encoding enc = System.Text.Encoding.GetEncoding("ASCII");
			return enc.GetString(this.byteBuffer, start, length);
		}

		// ディレクトリ内データ長
		private int GetDataNextLength()
		{
			// Scans for the next 0xff and leaves dataPtr one past it; there must be a 0xff at or
			// after dataPtr. With "ab" 0xff at index 0, dataPtr becomes 3 and the result is 3 - 0
			// - 1 = 2.
			int start = this.dataPtr;
			while(this.byteBuffer[this.dataPtr++] != 0xff);
			return this.dataPtr - start - 1;
		}  

		// D&Dが何か確認
		private void SupportMainForm_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Only file drops show the copy cursor; any other data is refused.
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effect = DragDropEffects.Copy;
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		// D&D
		private void SupportMainForm_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// The first dropped file named newinfo.spo is taken; any others are ignored.
			string[] files = (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop, false);
			foreach(string path in files)
			{
				string fileName = Path.GetFileName(path).ToLower();
				if (fileName == "newinfo.spo")
				{
					this.textBoxSpoPath.Text = path;
					this.textBoxSpoPath.SelectionStart = this.textBoxSpoPath.Text.Length;
					if (this.panelSetNew.Visible == false)
					{
						ShowPanel(ShowPages.SetNew);
					}
					// Returning here skips the warning that nothing usable was dropped.
					return;
				}
			}

			// 認識されない
			MessageBox.Show(Mes("sys-015"), "jallelix.BookReader3", MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void SupportMainForm_Load(object sender, System.EventArgs e)
		{
			// Fixed here because the header height sets where ShowPanel places each page.
			panelHead.Height = 48;

			// ここでインストールされているか確認する
			if (this.HasCkFiles() == false)
			{
				// With no .ck files in keyring there is nothing to support, so the tool ends
				// before the menu shows.
				this.ShowMesBox(ErrorCode.ClaimNotInstalled, null);
				this.AppExit();
				return;
			}

			// EBWinがあるか
			string exePath = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\jallelix.BookReader3J.exe";
			// The reader executable and both COM files must sit beside this program; if any is
			// missing the install is reported invalid.
			if (System.IO.File.Exists(exePath) == false)
			{
				this.ShowMesBox(ErrorCode.InvalidInstall, null);
				this.AppExit();
				return;
			}

			exePath = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Interop.COMPCORECOMLib.dll";
			if (System.IO.File.Exists(exePath) == false)
			{
				this.ShowMesBox(ErrorCode.InvalidInstall, null);
				this.AppExit();
				return;
			}

			exePath = System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\CompCoreCom.dll";
			if (System.IO.File.Exists(exePath) == false)
			{
				this.ShowMesBox(ErrorCode.InvalidInstall, null);
				this.AppExit();
				return;
			}
		}
		// マイブックス移動中か？
		private bool GetMyBooksMoving()
		{
			// Presumably the reader's settings key; a missing key counts as not moving.
			RegistryKey sreg = Registry.CurrentUser.OpenSubKey(@"Software\JALLELIX\jallelix.BookReader3J\Settings", true);
			if (sreg == null)
			{
				return false;
			}

			// パスを取得
			string set= (string)sreg.GetValue("MyBooks");
			sreg.Close();

			if (set != null)
			{
				// Only the exact string "true" means moving; any other value, or none, means not
				// moving.
				if (set != "true")
				{
					return false;
				}
				return true;
			}
			else
			{
				return false;
			}
		}
		// ダウンロード中パートの有無
		private bool IsDownloading()
		{
			string downloadPath = myBooksPath + "\\download\\temp";
			if (!Directory.Exists(downloadPath)) return false;
			
			DirectoryInfo dirinfo = new DirectoryInfo(downloadPath);
			// Any .inf under download\temp counts as an unfinished download.
			FileInfo[] List = dirinfo.GetFiles("*.inf");
			if (List.Length == 0)
			{
				return false;
			}
			return true;
		}
		// アプリケーション終了
		private void AppExit()
		{
			// The temp file is removed before closing, so no exit path leaves support.tmp behind.
			RemoveTempFile();
			Close();
			Application.Exit();
		}
	}
}
