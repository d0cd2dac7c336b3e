using System;
using java.io;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

namespace ext.util
{
	/// <summary>
	/// The game's helpers: boxes, gradations, gauges and text boxes drawn with Graphics, tiled
	/// sprites, clipping of touch areas, colours, random choices, array makers and time units (the
	/// game clock counts seconds).
	/// </summary>
	public static class Lib
	{
		public static readonly int BLACK = Graphics.GetColorOfRGB(0, 0, 0);
		public static readonly int WHITE = Graphics.GetColorOfRGB(255, 255, 255);
		public const int YES = 1;
		public const int ANCHOR_HEIGHT_CENTER = Graphics.VCENTER;

		private static readonly System.Random random_ = new System.Random();
		// The resources whose number sprites MeasureNumImageWidth measures.
		private static ResourceManager lifeImage_;

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return Graphics.GetColorOfRGB(r, g, b);
		}

		/// <summary>Adds to each channel of the colour, at most 255.</summary>
		public static int AddColor(int color, int r, int g, int b)
		{
			int cr = Math.Min(((color >> 16) & 0xff) + r, 255);
			int cg = Math.Min(((color >> 8) & 0xff) + g, 255);
			int cb = Math.Min((color & 0xff) + b, 255);
			return Graphics.GetColorOfRGB(cr, cg, cb, (color >> 24) & 0xff);
		}

		public static int StringWidth(Graphics g, string text)
		{
			return g.GetFont().StringWidth(text);
		}

		/// <summary>
		/// The part of the rectangle (at the origin) that the clip leaves, at the origin, or null
		/// when nothing of it is left.
		/// </summary>
		public static int[] ClipArea(Graphics g, int x, int y, int w, int h)
		{
			int[] clip = g.GetClip();
			if (clip == null)
			{
				return new int[] { x, y, w, h };
			}
			int ox = g.GetOriginX();
			int oy = g.GetOriginY();
			int[] r = Graphics.Intersect(clip, new int[] { x + ox, y + oy, w, h });
			if (r[2] <= 0 || r[3] <= 0)
			{
				return null;
			}
			return new int[] { r[0] - ox, r[1] - oy, r[2], r[3] };
		}

		/// <summary>Where a w by h box stands centred in the game view.</summary>
		public static int[] GetAnchorPos(int w, int h)
		{
			GameView view = GameView.GetInstance();
			return new int[] { (view.GetGameWidth() - w) / 2, (view.GetGameHeight() - h) / 2 };
		}

		/// <summary>A half transparent (or alpha) fill.</summary>
		public static void FillAlpha(Graphics g, int color, int x, int y, int w, int h)
		{
			FillAlpha(g, color, x, y, w, h, 128);
		}

		public static void FillAlpha(Graphics g, int color, int x, int y, int w, int h, int alpha)
		{
			int[] mode = g.GetRenderMode();
			g.SetRenderMode(1, alpha);
			g.SetColor(color);
			g.FillRect(x, y, w, h);
			g.SetRenderMode(mode[0], mode[1], mode[2]);
		}

		/// <summary>
		/// A box of nested rectangles: the first colour is the outer line, each next colour one pixel
		/// further in, the last fills the rest.
		/// </summary>
		public static void FillBox(Graphics g, int x, int y, int w, int h, params int[] colors)
		{
			for (int i = 0; i < colors.Length; i++)
			{
				if (w - i * 2 <= 0 || h - i * 2 <= 0)
				{
					break;
				}
				g.SetColor(colors[i]);
				g.FillRect(x + i, y + i, w - i * 2, h - i * 2);
			}
		}

		/// <summary>A one pixel frame in frameColor around a gradation from top to bottom.</summary>
		public static void FillGradationRect2(Graphics g, int x, int y, int w, int h, int frameColor, int top, int bottom)
		{
			FillBox(g, x, y, w, h, frameColor);
			FillGradation(g, x + 1, y + 1, w - 2, h - 2, top, bottom, Math.Max(1, (h - 2) / 4));
		}

		/// <summary>Two frame lines (outer, inner) around a gradation from top to bottom.</summary>
		public static void FillGradationRect3(Graphics g, int x, int y, int w, int h, int outer, int inner, int top, int bottom)
		{
			FillBox(g, x, y, w, h, outer, inner);
			FillGradation(g, x + 2, y + 2, w - 4, h - 4, top, bottom, Math.Max(1, (h - 4) / 4));
		}

		/// <summary>A vertical gradation from top to bottom in the given number of bands.</summary>
		public static void FillGradationRectV(Graphics g, int x, int y, int w, int h, int top, int bottom, int steps)
		{
			FillGradation(g, x, y, w, h, top, bottom, steps);
		}

		private static void FillGradation(Graphics g, int x, int y, int w, int h, int top, int bottom, int steps)
		{
			if (w <= 0 || h <= 0)
			{
				return;
			}
			steps = Math.Max(1, Math.Min(steps, h));
			for (int i = 0; i < steps; i++)
			{
				int y0 = y + h * i / steps;
				int y1 = y + h * (i + 1) / steps;
				g.SetColor(MixColor(top, bottom, i, Math.Max(1, steps - 1)));
				g.FillRect(x, y0, w, y1 - y0);
			}
		}

		private static int MixColor(int c0, int c1, int num, int den)
		{
			int result = 0;
			for (int shift = 0; shift < 32; shift += 8)
			{
				int a = (c0 >> shift) & 0xff;
				int b = (c1 >> shift) & 0xff;
				result |= ((a + (b - a) * num / den) & 0xff) << shift;
			}
			return result;
		}

		/// <summary>A box with the text centred in textColor (with style 1 the text is bold).</summary>
		public static void DrawButtonBox(Graphics g, string text, int x, int y, int w, int h, int textColor, int style, int[] colors)
		{
			FillBox(g, x, y, w, h, colors);
			g.SetColor(textColor);
			if (style == 1)
			{
				g.DrawStringBold(text, x + w / 2, y + h / 2, colors[0], Graphics.HCENTER | Graphics.VCENTER);
			}
			else
			{
				g.DrawString(text, x + w / 2, y + h / 2, Graphics.HCENTER | Graphics.VCENTER);
			}
		}

		/// <summary>A box with the text centred in textColor.</summary>
		public static void DrawTextBox(Graphics g, string text, int textColor, int x, int y, int w, int h, int[] colors)
		{
			FillBox(g, x, y, w, h, colors);
			g.SetColor(textColor);
			g.DrawString(text, x + w / 2, y + h / 2, Graphics.HCENTER | Graphics.VCENTER);
		}

		/// <summary>A gauge filled to rate percent in color, framed in frameColor.</summary>
		public static void DrawGauge(Graphics g, int x, int y, int w, int h, int rate, int color, int frameColor)
		{
			int fill = w * Math.Max(0, Math.Min(rate, 100)) / 100;
			g.SetColor(color);
			g.FillRect(x, y, fill, h);
			g.SetColor(frameColor);
			g.DrawRect2(x, y, w, h);
		}

		/// <summary>Text laid out in the box (tags read) in the current colour.</summary>
		public static void DrawString2(Graphics g, string text, int x, int y, int w, int h, int anchor)
		{
			DrawString2(g, text, x, y, w, h, anchor, 0);
		}

		public static void DrawString2(Graphics g, string text, int x, int y, int w, int h, int anchor, int lineSpace)
		{
			TextLayout.Draw(g, text, x, y, w, h, g.GetColor(), lineSpace, anchor);
		}

		/// <summary>Tiles the sprite set's current frame over the area.</summary>
		public static void DrawRepeatSeb(Graphics g, Seb seb, int x, int y, int w, int h)
		{
			int[] rect = seb.GetBoundingRect();
			if (rect[2] <= 0 || rect[3] <= 0)
			{
				return;
			}
			g.PushClip(x, y, w, h);
			for (int ty = 0; ty < h; ty += rect[3])
			{
				for (int tx = 0; tx < w; tx += rect[2])
				{
					seb.GetManager().DrawSeb(g, x + tx - rect[0], y + ty - rect[1], seb.Id, seb.GetCurFrame(), -1);
				}
			}
			g.PopClip();
		}

		/// <summary>One layer (line) of a frame of a sprite set.</summary>
		public static void DrawSebLine(Graphics g, ResourceManager rm, int x, int y, int seb, int frame, int line)
		{
			rm.DrawSeb(g, x, y, seb, frame, line);
		}

		/// <summary>Keeps the resources whose number sprites MeasureNumImageWidth measures.</summary>
		public static void AddLifeImage(ResourceManager rm)
		{
			lifeImage_ = rm;
		}

		public static int MeasureNumImageWidth(int value, int seb)
		{
			return MeasureNumImageWidth(JavaString(value), seb);
		}

		/// <summary>
		/// The width of the text in number sprites: a digit is the frame of its value, any other
		/// character frame 10 (frames wrap round).
		/// </summary>
		public static int MeasureNumImageWidth(string text, int seb)
		{
			Seb s = lifeImage_.seb[seb];
			int w = 0;
			foreach (char c in text)
			{
				int frame = c >= '0' && c <= '9' ? c - '0' : 10;
				w += s.GetSprite(frame)[(int)ImageData.Width];
			}
			return w;
		}

		private static string JavaString(int value)
		{
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}

		public static void Log(string message)
		{
			kairo.unity.util.Log.Println(message);
		}

		public static int Random(int n)
		{
			return n <= 0 ? 0 : random_.Next(n);
		}

		/// <summary>A random number from min to max, both included.</summary>
		public static int Random(int min, int max)
		{
			return min + Random(max - min + 1);
		}

		/// <summary>A random number in the range {min, max} (a range of one number is that number).</summary>
		public static int Random(int[] range)
		{
			return range.Length == 1 ? range[0] : Random(range[0], range[1]);
		}

		/// <summary>True one time in n.</summary>
		public static bool Hits(int n)
		{
			return Random(n) == 0;
		}

		/// <summary>a with a chance of percent in a hundred, otherwise b.</summary>
		public static T Choose<T>(int percent, T a, T b)
		{
			return Random(100) < percent ? a : b;
		}

		public static T Choose<T>(bool condition, T a, T b)
		{
			return condition ? a : b;
		}

		public static T RandomElement<T>(Vector<T> vector)
		{
			return vector.Size() == 0 ? default(T) : vector.ElementAt(Random(vector.Size()));
		}

		/// <summary>value as a percentage of total (0 when total is 0).</summary>
		public static int GetRatio(int value, int total)
		{
			return total == 0 ? 0 : (int)((long)value * 100 / total);
		}

		public static int Sum(int[] values)
		{
			int sum = 0;
			foreach (int v in values)
			{
				sum += v;
			}
			return sum;
		}

		/// <summary>How many elements from start up to end (-1: to the last) equal value.</summary>
		public static int Count<T>(T[] array, T value, int start, int end)
		{
			if (end == -1)
			{
				end = array.Length;
			}
			int count = 0;
			for (int i = start; i < end; i++)
			{
				if (Equals(array[i], value))
				{
					count++;
				}
			}
			return count;
		}

		public static bool CheckLength(Array array, int index)
		{
			return array != null && index >= 0 && index < array.Length;
		}

		/// <summary>Swaps the elements at i and j.</summary>
		public static void ArrayChange<T>(T[] array, int i, int j)
		{
			T tmp = array[i];
			array[i] = array[j];
			array[j] = tmp;
		}

		public static void InitArray<T>(T[] array, T value)
		{
			for (int i = 0; i < array.Length; i++)
			{
				array[i] = value;
			}
		}

		// A null value fills the array with null rather than being taken for a missing maker.
		[System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
		public static T[] CreateArray<T>(int n, T value)
		{
			T[] array = new T[n];
			InitArray(array, value);
			return array;
		}

		public static T[] CreateArray<T>(int n, Func<T> create)
		{
			T[] array = new T[n];
			for (int i = 0; i < n; i++)
			{
				array[i] = create();
			}
			return array;
		}

		public static T[][] CreateDoubleArray<T>(int n, int m, T value)
		{
			T[][] rows = new T[n][];
			for (int i = 0; i < n; i++)
			{
				rows[i] = CreateArray(m, value);
			}
			return rows;
		}

		public static int[] CreateIntArray(int n, int value)
		{
			return CreateArray(n, value);
		}

		public static int[][] CreateIntDoubleArray(int n, int m, int value)
		{
			return CreateDoubleArray(n, m, value);
		}

		public static long[][][] CreateLongTripleArray(int n, int m, int l, long value)
		{
			long[][][] tables = new long[n][][];
			for (int i = 0; i < n; i++)
			{
				tables[i] = CreateDoubleArray(m, l, value);
			}
			return tables;
		}

		public static Vector<T>[] CreateVectorArray<T>(int n)
		{
			return CreateArray<Vector<T>>(n, () => new Vector<T>());
		}

		public static Vector[] CreateVectorArray(int n)
		{
			return CreateArray<Vector>(n, () => new Vector());
		}

		/// <summary>An int[][] as its length (-1 for null), then each row's length and values.</summary>
		public static void WriteIntDoubleArray(OutputStream stream, int[][] rows)
		{
			if (rows == null)
			{
				StreamUtil.WriteInt(stream, -1);
				return;
			}
			StreamUtil.WriteInt(stream, rows.Length);
			foreach (int[] row in rows)
			{
				StreamUtil.WriteInt(stream, row.Length);
				foreach (int v in row)
				{
					StreamUtil.WriteInt(stream, v);
				}
			}
		}

		public static int[][] ReadIntDoubleArray(InputStream stream)
		{
			int n = StreamUtil.ReadInt(stream);
			if (n < 0)
			{
				return null;
			}
			int[][] rows = new int[n][];
			for (int i = 0; i < n; i++)
			{
				rows[i] = new int[StreamUtil.ReadInt(stream)];
				for (int j = 0; j < rows[i].Length; j++)
				{
					rows[i][j] = StreamUtil.ReadInt(stream);
				}
			}
			return rows;
		}

		public static int ConvertHourToTime(int hours)
		{
			return hours * 60 * 60;
		}

		public static int ConvertMinuteToTime(int minutes)
		{
			return minutes * 60;
		}

		public static int ConvertTimeToHour(int time)
		{
			return time / (60 * 60);
		}

		public static int ConvertTimeToMinute(int time)
		{
			return time / 60;
		}

		/// <summary>The game time that passes in that many frames.</summary>
		public static int ConvertFrameToTime(int frames)
		{
			return frames * AppData.GetInstance().GetAddTime();
		}
	}
}
