/*
 * Checks the skin layer: SkinService reading a skin folder (skin.xml and its image sheet) and
 * applying cells to image buttons, panels, caption boxes and scroll bars, plus the controls' own
 * drawing and mouse handling. MakeSkin writes a small sheet with regions of known colours and a
 * definition pointing keys at them. A control drawn into a bitmap through Pixel can then be
 * checked colour by colour. Probe subclasses expose protected drawing and mouse methods. Other
 * tests load the shipped default skin, share one service between a shelf and a viewer, and scroll
 * a caption box grid.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Reader3.Tests
{
    public class SkinTests
    {
        // Row 0: four 10x10 state cells in red shades; row 1 (the "Up" header): green shades;
        // a 6x6 panel block at (0,20): blue edge 2 thick around a darker blue middle.
        static Color Red(int i) { return Color.FromArgb(10 + 60 * i, 0, 0); }
        /// <summary>
        /// Red and Green give shades 10, 70, 130 and 190 for i from 0 to 3. Each state cell
        /// differs, so one read pixel tells which cell was drawn.
        /// </summary>
        static Color Green(int i) { return Color.FromArgb(0, 10 + 60 * i, 0); }
        static readonly Color Edge = Color.FromArgb(0, 0, 200), Middle = Color.FromArgb(0, 0, 100);

        static string MakeSkin()
        {
            // A new folder for each call, so tests never share a skin definition.
            string dir = Path.Combine(Path.GetTempPath(), "r3skin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (Bitmap sheet = new Bitmap(40, 30))
            using (Graphics g = Graphics.FromImage(sheet))
            {
                for (int i = 0; i < 4; i++)
                {
                    g.FillRectangle(new SolidBrush(Red(i)), i * 10, 0, 10, 10);
                    g.FillRectangle(new SolidBrush(Green(i)), i * 10, 10, 10, 10);
                }
                // Fills the whole 6x6 block with the edge blue, then paints the inner 2x2 at
                // (2,22) darker, leaving an edge 2 pixels thick.
                g.FillRectangle(new SolidBrush(Edge), 0, 20, 6, 6);
                g.FillRectangle(new SolidBrush(Middle), 2, 22, 2, 2);
                sheet.Save(Path.Combine(dir, "s.png"), ImageFormat.Png);
            }
            // Pitch 10 steps between state cells along row 0 from each button's origin. H has None
            // and Up variants cut into 3-pixel slices. P is the 6x6 block with edge 2, and caption
            // 20 with left 3 set the work space checked later.
            File.WriteAllText(Path.Combine(dir, "skin.xml"),
                "<skin image='s.png' pitch='10' caption='20' left='3'>"
                + "<button key='B' at='0,0'/>"
                + "<button key='H' arrow='None' at='0,0' slices='3,3,3' height='10'/>"
                + "<button key='H' arrow='Up' at='0,10' slices='3,3,3' height='10'/>"
                + "<panel key='P' rect='0,20,6,6' edge='2'/><color key='C' rgb='1,2,3'/>"
                + "<scrollbar key='S' track='0,0,10,10' up='0,0' down='0,0' thumb='0,10' buttonsize='10,10' thumbsize='10,10'/></skin>");
            return dir;
        }

        /// <summary>
        /// The callback draws onto a fresh 20x20 bitmap, and the colour at (x,y) is returned before
        /// the bitmap is disposed.
        /// </summary>
        static Color Pixel(Action<Graphics> draw, int x, int y)
        {
            using (Bitmap target = new Bitmap(20, 20))
            {
                using (Graphics g = Graphics.FromImage(target)) draw(g);
                return target.GetPixel(x, y);
            }
        }

        /// <summary>
        /// Height 8 keeps the probed points (4,4) and (1,1) inside the button.
        /// </summary>
        static ImageButton Button(int width)
        {
            ImageButton b = new ImageButton();
            b.Size = new Size(width, 8);
            return b;
        }

        /// <summary>
        /// Makes the panel's protected DrawBackground callable, so a test can draw the panel into
        /// its own Graphics.
        /// </summary>
        class PanelProbe : ImagePanel
        {
            public void Draw(Graphics g) { DrawBackground(g); }
        }

        /// <summary>
        /// Counts OnPaint calls, so a test can tell whether the bar repainted.
        /// </summary>
        class BarProbe : ImageScrollBar
        {
            public int Paints;
            protected override void OnPaint(PaintEventArgs e) { Paints++; base.OnPaint(e); }
            /// <summary>
            /// The event carries the point (0,0), so a test moves the real cursor first with
            /// PointAt to say where the press lands.
            /// </summary>
            public void Press() { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)); }
        }

        /// <summary>
        /// A full press: down then up at (2,2), inside the button, with the chosen mouse button.
        /// </summary>
        class ButtonProbe : ImageButton
        {
            public void Press(MouseButtons button)
            {
                OnMouseDown(new MouseEventArgs(button, 1, 2, 2, 0));
                OnMouseUp(new MouseEventArgs(button, 1, 2, 2, 0));
            }
        }

        /// <summary>
        /// Moves the real screen cursor over the control's point, then lets the message loop handle
        /// the resulting messages.
        /// </summary>
        static void PointAt(Control c, int x, int y)
        {
            Cursor.Position = c.PointToScreen(new Point(x, y));
            for (int i = 0; i < 10; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        // A click on the empty track moves the thumb there and repaints it; a button that takes
        // the right mouse button clicks on its release as on the left one's.
        [Fact]
        public void TheTrackAndTheButtonsAnswerTheirClicks()
        {
            using (SkinService skin = new SkinService(MakeSkin()))
            using (Form f = new Form())
            {
                BarProbe bar = new BarProbe();
                skin.SetSkinImageScrollBar("S", bar);
                bar.Maximum = 10;
                ButtonProbe b = new ButtonProbe();
                b.Location = new Point(50, 0);
                // Lets the right button click as the left one does; without it only the left press
                // would count.
                b.RightButtonEnable = true;
                int clicks = 0;
                b.Click += delegate { clicks++; };
                f.Controls.Add(bar);
                f.Controls.Add(b);
                f.Show();
                // The cursor goes over the empty track below the thumb before the press.
                PointAt(bar, 8, 180);
                // The count is cleared after the cursor move, so only repaints caused by the press
                // count.
                bar.Paints = 0;
                bar.Press();
                Assert.Equal(8, bar.Value);
                Assert.NotEqual(0, bar.Paints);

                PointAt(b, 4, 4);
                b.Press(MouseButtons.Left);
                b.Press(MouseButtons.Right);
                // One click from the left press and one from the right.
                Assert.Equal(2, clicks);
            }
        }

        // The plain frame and its caption are drawn together where they are asked for.
        [Fact]
        public void AnUnskinnedButtonDrawsItsCaptionAtTheGivenPoint()
        {
            ImageButton b = new ImageButton();
            b.Size = new Size(20, 20);
            b.Caption = "WW";
            // With both margins zero, where the caption lands depends only on the point passed to
            // DrawControl.
            b.MarginLeft = 0;
            b.MarginTop = 0;
            Func<int, Bitmap> drawAt = left =>
            {
                Bitmap target = new Bitmap(40, 20);
                using (Graphics g = Graphics.FromImage(target))
                {
                    g.Clear(Color.White);
                    b.DrawControl(g, new Point(left, 0), ImageButton.ButtonImages.Normal);
                }
                return target;
            };
            using (Bitmap atLeft = drawAt(0))
            using (Bitmap atRight = drawAt(20))
                for (int x = 0; x < 20; x++)
                    for (int y = 0; y < 20; y++)
                    {
                        // Drawn at left 20, the first 20 columns stay white. Columns 20 to 39
                        // match the picture drawn at 0 pixel for pixel, so the frame and the
                        // caption moved together.
                        Assert.Equal(Color.White.ToArgb(), atRight.GetPixel(x, y).ToArgb());
                        Assert.Equal(atLeft.GetPixel(x, y), atRight.GetPixel(x + 20, y));
                    }
        }

        [Fact]
        public void TheDefinitionMapsEachKeyToItsCells()
        {
            using (SkinService skin = new SkinService(MakeSkin()))
            {
                ImageButton b = Button(8);
                skin.SetSkinImageButton("B", b);
                // The four ButtonImages values cast from 0 to 3 pick cells i*10 along row 0, read
                // at their middle (4,4).
                for (int i = 0; i < 4; i++)
                    Assert.Equal(Red(i).ToArgb(), Pixel(g => b.DrawControl(g, Point.Empty, (ImageButton.ButtonImages)i), 4, 4).ToArgb());

                // A header is drawn in three slices from the cells of its arrow.
                ImageButton h = Button(16);
                // The Up arrow selects the H entry whose cells start at row 1 (y 10).
                skin.SetSkinImageButton("H", h, SkinService.Arrow.Up);
                // Hover is state 1, so the second green cell; (1,1) falls inside the 3-pixel left
                // slice.
                h.Status = ImageButton.ButtonImages.Hover;
                Assert.Equal(Green(1).ToArgb(), Pixel(h.DrawControl, 1, 1).ToArgb());
                // Re-skinning with None switches the same button back to row 0's red cells.
                skin.SetSkinImageButton("H", h, SkinService.Arrow.None);
                Assert.Equal(Red(1).ToArgb(), Pixel(h.DrawControl, 1, 1).ToArgb());
                // H defines no Down arrow, and asking for one throws ArgumentException.
                Assert.Throws<ArgumentException>(() => skin.SetSkinImageButton("H", h, SkinService.Arrow.Down));

                PanelProbe p = new PanelProbe();
                p.Size = new Size(20, 20);
                // The 6x6 block is stretched to 20x20, but the edge stays at the borders, at (0,0)
                // and (19,10), while the middle fills the centre (10,10).
                skin.SetSkinImagePanel("P", p);
                Assert.Equal(Edge.ToArgb(), Pixel(p.Draw, 0, 0).ToArgb());
                Assert.Equal(Edge.ToArgb(), Pixel(p.Draw, 19, 10).ToArgb());
                Assert.Equal(Middle.ToArgb(), Pixel(p.Draw, 10, 10).ToArgb());

                Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), skin.GetSkinImageColor("C").ToArgb());
                // The work space is the client area without the 3-pixel left margin and the
                // 20-pixel caption.
                using (Form f = new Form())
                    Assert.Equal(new Rectangle(3, 20, f.ClientSize.Width - 3, f.ClientSize.Height - 20), skin.GetWorkSpaceRect(f));
            }
        }

        [Fact]
        public void TheShippedSkinDefinesEveryKeyTheWindowsAskFor()
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "system", "ui", "skin", "default");
            using (SkinService skin = new SkinService(dir))
            {
                string buttons = "CloseButton WinMax WinNormal WinMin Sub_CloseButton Sub_WinNormal Sub_WinMin PageLeft "
                    + "PageRight Page1 Page2 Wide2 Wide3 RightRotate BookSehlf Sub_BookSehlf Info EnvButton HelpButton "
                    + "Sub_EnvButton Sub_HelpButton MinusButton PlusButton AutoButton PickButton Jump Zoom TagButton "
                    + "VShopButton Sub_VShopButton PrevButton NextButton Sub_PrevButton Sub_NextButton BmButton "
                    + "RfButton RfButton2 MaxButton ResumeButton";
                // The test passes only if none of these calls throws, that is, if the definition
                // has every key listed.
                foreach (string key in buttons.Split(' '))
                    skin.SetSkinImageButton(key, Button(24));
                // ColHeader must exist for every Arrow value, Down included, unlike the H entry of
                // the small skin.
                foreach (SkinService.Arrow a in Enum.GetValues(typeof(SkinService.Arrow)))
                    skin.SetSkinImageButton("ColHeader", Button(80), a);
                foreach (string key in "PageDM PageDX PageCB".Split(' '))
                    skin.SetSkinImagePanel(key, new ImagePanel());
                skin.SetSkinImageCaptionBox("PageDM", new ImageCaptionBox());
                foreach (string key in "WS-LT WS-T WS-RT WS-L WS-R WS-LB WS-B WS-RB ToolBarSplit".Split(' '))
                    skin.SetSkinImagePanelBackground(key, new ImagePanel());
                skin.SetSkinImageScrollBar("SSb", new ImageScrollBar());
                skin.SetSkinImageScrollBar("LSb", new ImageScrollBar());
                skin.GetSkinImageColor("CB_Background");
                // FormSkin draws into a 50x60 bitmap; again only the absence of an exception is
                // checked.
                using (Form f = new Form())
                using (Bitmap b = new Bitmap(50, 60))
                using (Graphics g = Graphics.FromImage(b))
                    skin.FormSkin(f, g, Color.Empty);
            }
        }

        [Fact]
        public void TheShelfsSkinSurvivesAViewersDispose()
        {
            // Not in a using: this share is disposed by hand at the end, after the viewer's
            // disposals.
            SkinService shelf = new SkinService(MakeSkin());
            using (R3BaseForm viewer = new R3BaseForm())
            {
                // The viewer takes a share of the shelf's service.
                viewer.SetSkinServer(shelf);
                // As Viewer.Dispose does, and once more, as when a viewer is disposed twice.
                viewer.SkinServer.Dispose();
                viewer.SkinServer.Dispose();
            }
            ImageButton b = Button(8);
            shelf.SetSkinImageButton("B", b);
            // After two disposals through the viewer, the shelf's sheet still draws the Pushed
            // cell, Red(2).
            Assert.Equal(Red(2).ToArgb(), Pixel(g => b.DrawControl(g, Point.Empty, ImageButton.ButtonImages.Pushed), 4, 4).ToArgb());
            // The last share frees the sheet.
            shelf.Dispose();
            // Drawing after the last share is disposed throws; any exception type is accepted.
            Assert.ThrowsAny<Exception>(() => Pixel(g => b.DrawControl(g, Point.Empty, ImageButton.ButtonImages.Normal), 4, 4));
        }

        [Fact]
        public void TheCaptionBoxGridScrollsByItsScrollBar()
        {
            ImageCaptionBox box = new ImageCaptionBox();
            ImageScrollBar bar = new ImageScrollBar();
            // Ten rows of two columns with four rows shown: the bar's maximum is 10 - 4 = 6, the
            // highest first row that still fills the view.
            box.SetGridSize(10, 2);
            box.ShowRows = 4;
            box.ScrollBar = bar;
            box.UpdateGrid();
            // GridMode is switched on after UpdateGrid; the bar values checked next already hold.
            box.GridMode = true;
            Assert.Equal(6, bar.Maximum);
            Assert.True(bar.Enabled);
            // The bar's down button scrolls the grid by one row, from first row 0 to 1.
            bar.ExecDownButton();
            Assert.Equal(1, box.BeginRow);

            // Fewer rows than shown: back to the first row, and the bar is off.
            box.SetGridSize(3, 2);
            // Three rows fit inside the four shown, so the grid goes back to row 0 and the bar is
            // disabled.
            box.UpdateGrid();
            Assert.Equal(0, box.BeginRow);
            Assert.False(bar.Enabled);
        }
    }
}
