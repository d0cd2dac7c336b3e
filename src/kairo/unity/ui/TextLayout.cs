using System.Collections.Generic;
using System.Text;

namespace kairo.unity.ui
{
	/// <summary>
	/// Lays out text in a box: it breaks lines at "\n" and "&lt;br&gt;" and where the next character
	/// would pass the width, colours the parts between "&lt;co=RRGGBB&gt;" and "&lt;/co&gt;", and draws a
	/// registered pictograph for "&lt;NAME&gt;". An instance shows its text one character after another
	/// at its speed (thousandths of a character a frame).
	/// </summary>
	public sealed class TextLayout
	{
		private sealed class Pictograph
		{
			internal Seb seb;
			internal int frame;
			internal int animation;
			internal int offsetX;
			internal int offsetY;
			internal int space;
		}

		// One token of a text: a character, a line break, a colour change or a pictograph.
		private struct Token
		{
			internal char c;
			internal bool newline;
			internal bool setColor;
			internal bool endColor;
			internal int color;
			internal Pictograph pict;
		}

		private sealed class Piece
		{
			internal string text;
			internal Pictograph pict;
			internal int x;
			internal int w;
			internal int line;
			internal int color;
		}

		private static readonly Dictionary<string, Pictograph> pictographs_ = new Dictionary<string, Pictograph>();

		private int width_;
		private int height_;
		private int fontSize_ = -1;
		private int anchor_;
		private int color_ = Graphics.GetColorOfRGB(0, 0, 0);
		private int lineSpace_;
		private int speed_ = 1000;
		private string text_ = string.Empty;
		private int glyphs_;
		private int shown_;

		/// <summary>
		/// Registers "&lt;name&gt;": the frame of the sprite set (its current frame when animation is 1),
		/// moved by the offset, taking its width plus space in the line.
		/// </summary>
		public static void AddPictograph(string name, Seb seb, int frame, int animation, int offsetX, int offsetY, int space)
		{
			pictographs_[name] = new Pictograph { seb = seb, frame = frame, animation = animation, offsetX = offsetX, offsetY = offsetY, space = space };
		}

		/// <summary>The whole text laid out in the box (x, y, w, h) with the anchor, in the current font.</summary>
		public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			DrawTagged(g, text, (int)x, (int)y, (int)w, (int)h, color, lineSpace, anchor, int.MaxValue);
		}

		/// <summary>With w 0 the lines are not broken and the anchor is on the point (x, y).</summary>
		internal static void DrawTagged(Graphics g, string text, int x, int y, int w, int h, int color, int lineSpace, int anchor)
		{
			DrawTagged(g, text, x, y, w, h, color, lineSpace, anchor, int.MaxValue);
		}

		public void SetSize(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public void SetFontSize(int size)
		{
			fontSize_ = size;
		}

		public void SetAnchor(int anchor)
		{
			anchor_ = anchor;
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetLineSpace(int space)
		{
			lineSpace_ = space;
		}

		public void SetSpeed(int speed)
		{
			speed_ = speed;
		}

		/// <summary>Sets the text and starts showing it from its first character.</summary>
		public void SetText(string text)
		{
			text_ = text ?? string.Empty;
			glyphs_ = 0;
			foreach (Token t in Parse(text_))
			{
				if (!t.newline && !t.setColor && !t.endColor)
				{
					glyphs_++;
				}
			}
			Reset();
		}

		public void Reset()
		{
			shown_ = 0;
		}

		/// <summary>Shows more of the text, by the speed.</summary>
		public void Frame()
		{
			shown_ = System.Math.Min(shown_ + speed_, glyphs_ * 1000);
		}

		public void Flush()
		{
			shown_ = glyphs_ * 1000;
		}

		public bool IsEnd()
		{
			return shown_ >= glyphs_ * 1000;
		}

		public void Draw(Graphics g, int x, int y)
		{
			if (fontSize_ != -1)
			{
				g.PushFont(fontSize_);
			}
			DrawTagged(g, text_, x, y, width_, height_, color_, lineSpace_, anchor_, shown_ / 1000);
			if (fontSize_ != -1)
			{
				g.PopFont();
			}
		}

		private static void DrawTagged(Graphics g, string text, int x, int y, int w, int h, int color, int lineSpace, int anchor, int limit)
		{
			if (text == null)
			{
				return;
			}
			int size = g.GetFont().GetHeight();
			List<int> lineWidths;
			List<Piece> pieces = Layout(text, size, w, color, limit, out lineWidths);
			int lines = lineWidths.Count;
			int blockH = lines * size + (lines - 1) * lineSpace;
			int top;
			if (w > 0 || h > 0)
			{
				top = y + ((anchor & Graphics.VCENTER) != 0 ? (h - blockH) / 2 : (anchor & 64) != 0 ? h - blockH : 0);
			}
			else
			{
				top = Graphics.AnchorY(y, blockH, anchor);
			}
			foreach (Piece p in pieces)
			{
				int lw = lineWidths[p.line];
				int left;
				if (w > 0)
				{
					left = x + ((anchor & Graphics.HCENTER) != 0 ? (w - lw) / 2 : (anchor & 4) != 0 ? w - lw : 0);
				}
				else
				{
					left = Graphics.AnchorX(x, lw, anchor);
				}
				int px = left + p.x;
				int py = top + p.line * (size + lineSpace);
				if (p.pict != null)
				{
					Seb seb = p.pict.seb;
					int frame = p.pict.animation == 1 ? seb.GetCurFrame() : p.pict.frame;
					int[] rect = seb.GetBoundingRect();
					seb.GetManager().DrawSeb(g, px + p.pict.offsetX - rect[0], py + p.pict.offsetY - rect[1], seb.Id, frame, -1);
				}
				else
				{
					g.DrawTextRun(p.text, px, py, p.color);
				}
			}
		}

		// Places the first limit characters and pictographs; lineWidths gets each line's width.
		private static List<Piece> Layout(string text, int size, int width, int color, int limit, out List<int> lineWidths)
		{
			var pieces = new List<Piece>();
			lineWidths = new List<int>();
			var colors = new Stack<int>();
			int cur = color;
			int line = 0;
			int x = 0;
			int count = 0;
			Piece run = null;
			StringBuilder sb = new StringBuilder();
			lineWidths.Add(0);
			foreach (Token t in Parse(text))
			{
				if (t.setColor)
				{
					colors.Push(cur);
					cur = t.color;
					run = null;
					continue;
				}
				if (t.endColor)
				{
					cur = colors.Count > 0 ? colors.Pop() : color;
					run = null;
					continue;
				}
				if (t.newline)
				{
					line++;
					x = 0;
					lineWidths.Add(0);
					run = null;
					continue;
				}
				if (count >= limit)
				{
					break;
				}
				int gw = t.pict != null ? t.pict.seb.GetBoundingRect()[2] + t.pict.space : Font.CharWidth(size, t.c);
				if (width > 0 && x > 0 && x + gw > width)
				{
					line++;
					x = 0;
					lineWidths.Add(0);
					run = null;
				}
				if (t.pict != null)
				{
					pieces.Add(new Piece { pict = t.pict, x = x, w = gw, line = line, color = cur });
					run = null;
				}
				else
				{
					if (run == null)
					{
						run = new Piece { text = string.Empty, x = x, line = line, color = cur };
						pieces.Add(run);
					}
					run.text += t.c;
					run.w += gw;
				}
				x += gw;
				lineWidths[line] = x;
				count++;
			}
			return pieces;
		}

		private static List<Token> Parse(string text)
		{
			var tokens = new List<Token>();
			int i = 0;
			while (i < text.Length)
			{
				char c = text[i];
				if (c == '\n')
				{
					tokens.Add(new Token { newline = true });
					i++;
					continue;
				}
				if (c == '\r')
				{
					i++;
					continue;
				}
				if (c == '<')
				{
					int end = text.IndexOf('>', i + 1);
					if (end > i)
					{
						string tag = text.Substring(i + 1, end - i - 1);
						Pictograph pict;
						int rgb;
						if (tag == "br")
						{
							tokens.Add(new Token { newline = true });
							i = end + 1;
							continue;
						}
						if (tag == "/co")
						{
							tokens.Add(new Token { endColor = true });
							i = end + 1;
							continue;
						}
						if (tag.StartsWith("co=") && int.TryParse(tag.Substring(3), System.Globalization.NumberStyles.HexNumber, null, out rgb))
						{
							tokens.Add(new Token { setColor = true, color = unchecked((int)0xff000000) | rgb });
							i = end + 1;
							continue;
						}
						if (pictographs_.TryGetValue(tag, out pict))
						{
							tokens.Add(new Token { pict = pict });
							i = end + 1;
							continue;
						}
					}
				}
				tokens.Add(new Token { c = c });
				i++;
			}
			return tokens;
		}
	}
}
