using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace Reader3
{
	/// <summary>
	/// The skin: named regions (keys) of one image sheet, read from skin.xml in the skin's folder,
	/// system\ui\skin\&lt;EnvService.Skin&gt; beside the program, and handed to the controls that
	/// draw with them. A button's four state cells (Normal, Hover, Pushed, Disable) lie side by
	/// side, "pitch" pixels apart. One skin is shared by the bookshelf and its viewers: each form
	/// holds its own share (Share), and the sheet is freed when the last share is disposed.
	/// </summary>
	public class SkinService : IDisposable
	{
		public enum Arrow { None, Up, Down }

		private class SkinData
		{
			public Bitmap		Sheet;
			public Hashtable	Keys = new Hashtable();
			public int			Pitch;
			public int			CaptionHeight;
			public int			WorkSpaceLeft;
			public int			Users;
		}
		private SkinData	skin;
		private bool		disposed = false;

		public SkinService() : this(UserPreference.GetInstance().m_ApplicationPath + @"\system\ui\skin\"
			+ EnvService.GetInstance().Skin)
		{
		}

		public SkinService(string skinPath)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(skinPath + @"\skin.xml");
			XmlElement root = doc.DocumentElement;
			skin = new SkinData();
			// Read into memory, so the sheet's file is not held open.
			skin.Sheet = new Bitmap(new MemoryStream(File.ReadAllBytes(skinPath + @"\" + root.GetAttribute("image"))));
			skin.Pitch = int.Parse(root.GetAttribute("pitch"));
			skin.CaptionHeight = int.Parse(root.GetAttribute("caption"));
			skin.WorkSpaceLeft = int.Parse(root.GetAttribute("left"));
			foreach (XmlNode node in root.ChildNodes)
			{
				XmlElement e = node as XmlElement;
				if (e != null)
				{
					skin.Keys[KeyName(e.GetAttribute("key"), e.GetAttribute("arrow"))] = e;
				}
			}
			skin.Users = 1;
		}

		private SkinService(SkinData data)
		{
			skin = data;
			skin.Users++;
		}

		/// <summary>
		/// Another share of this skin, for a form that disposes it on its own.
		/// </summary>
		public SkinService Share()
		{
			return new SkinService(skin);
		}

		public void Dispose()
		{
			if (disposed) return;
			disposed = true;
			skin.Users--;
			if (skin.Users == 0)
			{
				skin.Sheet.Dispose();
			}
		}

		#region 定義の読み取り
		private static string KeyName(string key, string arrow)
		{
			return (arrow.Length == 0) ? key : key + "|" + arrow;
		}

		private XmlElement Find(string key, string arrow)
		{
			XmlElement e = (XmlElement)skin.Keys[KeyName(key, arrow)];
			if (e == null)
			{
				throw new ArgumentException("skin key not defined: " + KeyName(key, arrow));
			}
			return e;
		}

		private static int[] Numbers(XmlElement e, string name)
		{
			string[] parts = e.GetAttribute(name).Split(',');
			int[] values = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				values[i] = int.Parse(parts[i].Trim());
			}
			return values;
		}

		private static Rectangle RectOf(XmlElement e, string name)
		{
			int[] v = Numbers(e, name);
			return new Rectangle(v[0], v[1], v[2], v[3]);
		}

		private static Size SizeOf(XmlElement e, string name)
		{
			int[] v = Numbers(e, name);
			return new Size(v[0], v[1]);
		}

		/// <summary>
		/// The four state cells that start at the point named by the attribute.
		/// </summary>
		private Point[] Cells(XmlElement e, string name)
		{
			int[] v = Numbers(e, name);
			Point[] points = new Point[4];
			for (int i = 0; i < 4; i++)
			{
				points[i] = new Point(v[0] + i * skin.Pitch, v[1]);
			}
			return points;
		}

		/// <summary>
		/// One slice of a three-slice button in each of its four state cells.
		/// </summary>
		private Rectangle[] Slices(Point[] cells, int x, int width, int height)
		{
			Rectangle[] rects = new Rectangle[4];
			for (int i = 0; i < 4; i++)
			{
				rects[i] = new Rectangle(cells[i].X + x, cells[i].Y, width, height);
			}
			return rects;
		}
		#endregion

		#region コントロールへの設定
		public void SetSkinImageButton(string key, ImageButton button)
		{
			SetSkinImageButton(key, "", button);
		}

		public void SetSkinImageButton(string key, ImageButton button, Arrow arrow)
		{
			SetSkinImageButton(key, arrow.ToString(), button);
		}

		/// <summary>
		/// A button with "slices" (left, middle and right widths) is drawn in three parts at any
		/// width; any other is cut from its cells at its own size.
		/// </summary>
		private void SetSkinImageButton(string key, string arrow, ImageButton button)
		{
			XmlElement e = Find(key, arrow);
			Point[] cells = Cells(e, "at");
			button.SkinImage = skin.Sheet;
			button.VariableImageButton = e.HasAttribute("slices");
			if (button.VariableImageButton)
			{
				int[] w = Numbers(e, "slices");
				int height = int.Parse(e.GetAttribute("height"));
				button.SetSkinImageRect(ImageButton.ImageType.Left, Slices(cells, 0, w[0], height));
				button.SetSkinImageRect(ImageButton.ImageType.Middle, Slices(cells, w[0], w[1], height));
				button.SetSkinImageRect(ImageButton.ImageType.Right, Slices(cells, w[0] + w[1], w[2], height));
			}
			button.SetSkinImagePoint(cells);
			button.CauseExpose = true;
		}

		/// <summary>
		/// A panel's nine parts are cut from one block: corners and edges "edge" pixels thick
		/// around the background.
		/// </summary>
		public void SetSkinImagePanel(string key, ImagePanel panel)
		{
			XmlElement e = Find(key, "");
			Rectangle r = RectOf(e, "rect");
			int d = int.Parse(e.GetAttribute("edge"));
			Rectangle[] parts = new Rectangle[9];
			parts[(int)ImagePanel.Part.Background] = new Rectangle(r.X + d, r.Y + d, r.Width - 2 * d, r.Height - 2 * d);
			parts[(int)ImagePanel.Part.LeftTop] = new Rectangle(r.X, r.Y, d, d);
			parts[(int)ImagePanel.Part.RightTop] = new Rectangle(r.Right - d, r.Y, d, d);
			parts[(int)ImagePanel.Part.LeftBottom] = new Rectangle(r.X, r.Bottom - d, d, d);
			parts[(int)ImagePanel.Part.RightBottom] = new Rectangle(r.Right - d, r.Bottom - d, d, d);
			parts[(int)ImagePanel.Part.Left] = new Rectangle(r.X, r.Y + d, d, r.Height - 2 * d);
			parts[(int)ImagePanel.Part.Right] = new Rectangle(r.Right - d, r.Y + d, d, r.Height - 2 * d);
			parts[(int)ImagePanel.Part.Top] = new Rectangle(r.X + d, r.Y, r.Width - 2 * d, d);
			parts[(int)ImagePanel.Part.Bottom] = new Rectangle(r.X + d, r.Bottom - d, r.Width - 2 * d, d);
			panel.SkinImage = skin.Sheet;
			panel.SetSkinImageRect(parts);
			panel.CauseExpose = true;
		}

		public void SetSkinImagePanelBackground(string key, ImagePanel panel)
		{
			panel.SkinImage = skin.Sheet;
			panel.SetSkinImageRect(ImagePanel.Part.Background, RectOf(Find(key, ""), "rect"));
			panel.CauseExpose = true;
		}

		public void SetSkinImageCaptionBox(string key, ImageCaptionBox box)
		{
			SetSkinImagePanel(key, box);
		}

		/// <summary>
		/// The track tile, the sizes of the buttons and the thumb, and the cells of each.
		/// </summary>
		public void SetSkinImageScrollBar(string key, ImageScrollBar bar)
		{
			XmlElement e = Find(key, "");
			bar.SkinImage = skin.Sheet;
			bar.SetSkinBackground(RectOf(e, "track"));
			bar.setButtonSize(SizeOf(e, "buttonsize"));
			bar.setScrollBoxSize(SizeOf(e, "thumbsize"));
			bar.UpButton.SetSkinImagePoint(Cells(e, "up"));
			bar.DownButton.SetSkinImagePoint(Cells(e, "down"));
			bar.ScrollBox.SetSkinImagePoint(Cells(e, "thumb"));
			bar.UpButton.CauseExpose = true;
			bar.DownButton.CauseExpose = true;
			bar.ScrollBox.CauseExpose = true;
			bar.CauseExpose = true;
		}

		/// <summary>
		/// The slider's background tile, the rectangle of a panel key.
		/// </summary>
		public void SetSkinImageSlider(string key, R3BookSlider slider)
		{
			slider.SetSkinImageRect(RectOf(Find(key, ""), "rect"));
			slider.SkinImage = skin.Sheet;
			slider.CauseExpose = true;
		}

		public Color GetSkinImageColor(string key)
		{
			int[] v = Numbers(Find(key, ""), "rgb");
			return Color.FromArgb(v[0], v[1], v[2]);
		}
		#endregion

		#region フォーム
		/// <summary>
		/// The frame of a skinned window: its colour ("Form" unless one is given) and the caption
		/// band tiled across the top.
		/// </summary>
		public void FormSkin(Form form, Graphics g, Color back)
		{
			if (back.IsEmpty)
			{
				back = GetSkinImageColor("Form");
			}
			using (SolidBrush brush = new SolidBrush(back))
			{
				g.FillRectangle(brush, form.ClientRectangle);
			}
			using (TextureBrush caption = new TextureBrush(skin.Sheet, RectOf(Find("Caption", ""), "rect")))
			{
				g.FillRectangle(caption, 0, 0, form.ClientSize.Width, skin.CaptionHeight);
			}
		}

		/// <summary>
		/// The client area below the caption and right of the frame's left edge; callers leave
		/// their own margin at the right and the bottom.
		/// </summary>
		public Rectangle GetWorkSpaceRect(Form form)
		{
			return new Rectangle(skin.WorkSpaceLeft, skin.CaptionHeight,
				form.ClientSize.Width - skin.WorkSpaceLeft, form.ClientSize.Height - skin.CaptionHeight);
		}

		public int GetCaptionHeight()
		{
			return skin.CaptionHeight;
		}
		#endregion
	}
}
