using System.Collections.Generic;
using kairo.unity.graphics;
using UnityEngine;

namespace kairo.unity.ui
{
	/// <summary>
	/// Drawing state (origin, clip, colour, font, flip, render mode) over one target: the screen,
	/// or an image. Each draw call is moved by the origin, clipped, and added to the engine's
	/// display list for the frame; sharpness and matrices change nothing in it.
	/// </summary>
	public class Graphics
	{
		// Anchors: without a horizontal bit the x is the left edge, without a vertical bit the y
		// is the top.
		public const int LEFT = 1;
		public const int HCENTER = 2;
		private const int RIGHT = 4;
		public const int VCENTER = 32;
		private const int BOTTOM = 64;

		private const int DEFAULT_FONT_SIZE = 12;

		private static bool autoTextLayout_;

		private readonly int target_;
		private int originX_;
		private int originY_;
		private readonly Stack<int[]> origins_ = new Stack<int[]>();
		// x, y, w, h on the target; null is no clip.
		private int[] clip_;
		private readonly int[] fullClip_;
		private readonly Stack<int[]> clips_ = new Stack<int[]>();
		private int color_ = unchecked((int)0xff000000);
		private readonly Stack<Font> fonts_ = new Stack<Font>();
		private int flipMode_;
		private int renderMode_;
		private int alpha_ = 255;
		private int alpha2_ = 255;

		/// <summary>A Graphics that draws on the screen.</summary>
		public Graphics()
		{
			fonts_.Push(new Font(DEFAULT_FONT_SIZE));
		}

		/// <summary>A Graphics that draws into an image; its clip is the image.</summary>
		internal Graphics(Image image) : this()
		{
			target_ = image.Id;
			fullClip_ = new int[] { 0, 0, image.Width, image.Height };
			clip_ = fullClip_;
		}

		/// <summary>Ends the drawing: the kept origins, clips and fonts are let go.</summary>
		public void Dispose(bool all)
		{
			origins_.Clear();
			clips_.Clear();
			while (fonts_.Count > 1)
			{
				fonts_.Pop();
			}
		}

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return GetColorOfRGB(r, g, b, 255);
		}

		public static int GetColorOfRGB(int r, int g, int b, int a)
		{
			return ((a & 0xff) << 24) | ((r & 0xff) << 16) | ((g & 0xff) << 8) | (b & 0xff);
		}

		/// <summary>When on, DrawString reads the text's tags (line breaks, colours, pictographs).</summary>
		public static void SetAutoTextLayout(bool enable)
		{
			autoTextLayout_ = enable;
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}

		internal int GetColor()
		{
			return color_;
		}

		public Font GetFont()
		{
			return fonts_.Peek();
		}

		public void PushFont(int size)
		{
			fonts_.Push(new Font(size));
		}

		public void PopFont()
		{
			if (fonts_.Count > 1)
			{
				fonts_.Pop();
			}
		}

		public void SetOrigin(int x, int y)
		{
			originX_ = x;
			originY_ = y;
		}

		public int GetOriginX()
		{
			return originX_;
		}

		public int GetOriginY()
		{
			return originY_;
		}

		/// <summary>Keeps the origin and sets a new one, added to the current one when relative.</summary>
		public void PushOrigin(int x, int y, bool relative = true)
		{
			origins_.Push(new int[] { originX_, originY_ });
			if (relative)
			{
				x += originX_;
				y += originY_;
			}
			SetOrigin(x, y);
		}

		public void PopOrigin()
		{
			if (origins_.Count > 0)
			{
				int[] o = origins_.Pop();
				SetOrigin(o[0], o[1]);
			}
		}

		/// <summary>
		/// Narrows the clip to the rectangle (at the origin) inside the current clip; with push the
		/// current clip is kept for PopClip.
		/// </summary>
		public void ClipRect(float x, float y, float w, float h, bool push)
		{
			if (push)
			{
				clips_.Push(clip_);
			}
			int[] rect = new int[] { Round(x) + originX_, Round(y) + originY_, Round(w), Round(h) };
			clip_ = clip_ == null ? rect : Intersect(clip_, rect);
		}

		public void PushClip(float x, float y, float w, float h)
		{
			ClipRect(x, y, w, h, true);
		}

		public void PopClip()
		{
			if (clips_.Count > 0)
			{
				clip_ = clips_.Pop();
			}
		}

		/// <summary>Draws on the whole target again; kept clips stay for PopClip.</summary>
		public void ClearClip()
		{
			clip_ = fullClip_;
		}

		/// <summary>The clip on the target (x, y, w, h), or null when there is none.</summary>
		internal int[] GetClip()
		{
			return clip_;
		}

		/// <summary>1 draws images mirrored left to right, 0 draws them as they are.</summary>
		public void SetFlipMode(int mode)
		{
			flipMode_ = mode;
		}

		public void SetRenderMode()
		{
			SetRenderMode(0, 255, 255);
		}

		public void SetRenderMode(int mode, int alpha)
		{
			SetRenderMode(mode, alpha, 255);
		}

		public void SetRenderMode(int mode, int alpha, int alpha2)
		{
			renderMode_ = mode;
			alpha_ = alpha;
			alpha2_ = alpha2;
		}

		/// <summary>mode, alpha, alpha2 of the render mode, for a helper that puts it back.</summary>
		internal int[] GetRenderMode()
		{
			return new int[] { renderMode_, alpha_, alpha2_ };
		}

		public void SetSharpnessEnable(bool enable)
		{
		}

		public void SetSharpnessEnable(bool enable, int mode, int width, int height)
		{
		}

		public void PushMatrix(Matrix m)
		{
		}

		public void PopMatrix()
		{
		}

		public void FillRect(float x, float y, float w, float h)
		{
			AddRect("rect", Round(x), Round(y), Round(w), Round(h));
		}

		/// <summary>Outline of a w by h rectangle.</summary>
		public void DrawRect2(float x, float y, float w, float h)
		{
			AddRect("frame", Round(x), Round(y), Round(w), Round(h));
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width)
		{
			int ax = Round(x1) + originX_;
			int ay = Round(y1) + originY_;
			int bx = Round(x2) + originX_;
			int by = Round(y2) + originY_;
			int[] box = new int[] { System.Math.Min(ax, bx), System.Math.Min(ay, by), System.Math.Abs(bx - ax) + 1, System.Math.Abs(by - ay) + 1 };
			if (IsClipped(box))
			{
				return;
			}
			DisplayItem item = NewItem("line", ax, ay, bx - ax, by - ay);
			item.Color = color_;
			DisplayList.Add(item);
		}

		public void DrawString(string text, float x, float y)
		{
			DrawString(text, x, y, 0);
		}

		public void DrawString(int value, float x, float y, int anchor)
		{
			DrawString(value.ToString(System.Globalization.CultureInfo.InvariantCulture), x, y, anchor);
		}

		public void DrawString(string text, float x, float y, int anchor)
		{
			if (autoTextLayout_)
			{
				DrawString2(text, x, y, anchor);
			}
			else
			{
				DrawText(text, Round(x), Round(y), anchor, color_, 0, false);
			}
		}

		/// <summary>Text in the current colour with a border in borderColor.</summary>
		public void DrawStringBold(string text, float x, float y, int borderColor)
		{
			DrawStringBold(text, x, y, borderColor, 0);
		}

		public void DrawStringBold(string text, float x, float y, int borderColor, int anchor)
		{
			DrawText(text, Round(x), Round(y), anchor, color_, borderColor, true);
		}

		/// <summary>Text with its tags read (line breaks, colours, pictographs), anchored at (x, y).</summary>
		public void DrawString2(string text, float x, float y, int anchor)
		{
			TextLayout.DrawTagged(this, text, Round(x), Round(y), 0, 0, color_, 0, anchor);
		}

		/// <summary>The whole image at (x, y).</summary>
		public void DrawImage(Image img, float x, float y)
		{
			DrawImage(img, x, y, 0, 0, img.Width, img.Height);
		}

		/// <summary>The part (sx, sy, w, h) of the image at (x, y).</summary>
		public void DrawImage(Image img, float x, float y, int sx, int sy, int w, int h)
		{
			AddImage(img, Round(x), Round(y), w, h, sx, sy, w, h, null);
		}

		/// <summary>The part (sx, sy, sw, sh) of the image stretched over (dx, dy, dw, dh); label names a sprite drawn so.</summary>
		public void DrawScaledImage(Image img, float dx, float dy, float dw, float dh, int sx, int sy, int sw, int sh, string label = null)
		{
			AddImage(img, Round(dx), Round(dy), Round(dw), Round(dh), sx, sy, sw, sh, label);
		}

		/// <summary>A sprite line of a sprite set: the image part, labelled with the sprite.</summary>
		internal void DrawSprite(Image img, int x, int y, int sx, int sy, int w, int h, int dw, int dh, string label)
		{
			AddImage(img, x, y, dw, dh, sx, sy, w, h, label);
		}

		/// <summary>One line of plain text at (x, y), already placed (no anchor).</summary>
		internal void DrawTextRun(string text, int x, int y, int color)
		{
			DrawText(text, x, y, 0, color, 0, false);
		}

		private void DrawText(string text, int x, int y, int anchor, int color, int borderColor, bool bold)
		{
			if (string.IsNullOrEmpty(text))
			{
				return;
			}
			Font font = GetFont();
			int w = font.StringWidth(text);
			int h = font.GetHeight();
			x = AnchorX(x, w, anchor);
			y = AnchorY(y, h, anchor);
			int[] box = new int[] { x + originX_, y + originY_, w, h };
			if (IsClipped(box))
			{
				return;
			}
			DisplayItem item = NewItem("text", box[0], box[1], w, h);
			item.Color = color;
			item.Text = text;
			item.Bold = bold;
			item.BorderColor = borderColor;
			DisplayList.Add(item);
		}

		internal static int AnchorX(int x, int w, int anchor)
		{
			if ((anchor & HCENTER) != 0)
			{
				return x - w / 2;
			}
			if ((anchor & RIGHT) != 0)
			{
				return x - w;
			}
			return x;
		}

		internal static int AnchorY(int y, int h, int anchor)
		{
			if ((anchor & VCENTER) != 0)
			{
				return y - h / 2;
			}
			if ((anchor & BOTTOM) != 0)
			{
				return y - h;
			}
			return y;
		}

		private void AddRect(string kind, int x, int y, int w, int h)
		{
			int[] box = new int[] { x + originX_, y + originY_, w, h };
			if (clip_ != null)
			{
				box = Intersect(clip_, box);
			}
			if (box[2] <= 0 || box[3] <= 0)
			{
				return;
			}
			DisplayItem item = NewItem(kind, box[0], box[1], box[2], box[3]);
			item.Color = color_;
			DisplayList.Add(item);
		}

		private void AddImage(Image img, int x, int y, int dw, int dh, int sx, int sy, int sw, int sh, string label)
		{
			if (img == null || dw <= 0 || dh <= 0)
			{
				return;
			}
			int[] box = new int[] { x + originX_, y + originY_, dw, dh };
			if (IsClipped(box))
			{
				return;
			}
			DisplayItem item = NewItem("image", box[0], box[1], dw, dh);
			item.Id = img.Id;
			item.SrcX = sx;
			item.SrcY = sy;
			item.SrcW = flipMode_ == 1 ? -sw : sw;
			item.SrcH = sh;
			item.Text = label;
			DisplayList.Add(item);
		}

		private DisplayItem NewItem(string kind, int x, int y, int w, int h)
		{
			DisplayItem item = new DisplayItem();
			item.Kind = kind;
			item.Target = target_;
			item.X = x;
			item.Y = y;
			item.W = w;
			item.H = h;
			item.Alpha = alpha_;
			return item;
		}

		/// <summary>True when nothing of the box (on the target) lies inside the clip.</summary>
		private bool IsClipped(int[] box)
		{
			if (clip_ == null)
			{
				return false;
			}
			int[] r = Intersect(clip_, box);
			return r[2] <= 0 || r[3] <= 0;
		}

		internal static int[] Intersect(int[] a, int[] b)
		{
			int x0 = System.Math.Max(a[0], b[0]);
			int y0 = System.Math.Max(a[1], b[1]);
			int x1 = System.Math.Min(a[0] + a[2], b[0] + b[2]);
			int y1 = System.Math.Min(a[1] + a[3], b[1] + b[3]);
			return new int[] { x0, y0, x1 - x0, y1 - y0 };
		}

		private static int Round(float v)
		{
			return (int)System.Math.Floor(v + 0.5f);
		}
	}
}
