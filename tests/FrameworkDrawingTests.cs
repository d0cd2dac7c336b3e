using System.Collections.Generic;
using System.Linq;
using kairo.unity.ui;
using UnityEngine;
using Xunit;

namespace tests
{
	public class FrameworkDrawingTests
	{
		// Other tests may draw at the same time, so each test finds its own items by a colour or
		// text of its own.
		private static List<DisplayItem> Recorded(System.Func<DisplayItem, bool> mine)
		{
			lock (DisplayList.Items)
			{
				return DisplayList.Items.Where(mine).ToList();
			}
		}

		[Fact]
		public void DrawsAreMovedByTheOriginAndCutByTheClip()
		{
			int color = Graphics.GetColorOfRGB(1, 2, 3);
			var g = new Graphics();
			// A window at (10, 20) whose list area (0, 0, 100, 50) is clipped.
			g.SetOrigin(10, 20);
			g.PushClip(0, 0, 100, 50);
			g.SetColor(color);
			g.FillRect(5, 5, 10, 10);
			g.FillRect(90, 40, 30, 30);
			g.FillRect(0, 60, 10, 10);
			g.DrawString("clip-inside", 5, 30);
			g.DrawString("clip-outside", 5, 51);
			g.PopClip();
			g.DrawString("clip-popped", 5, 51);

			var rects = Recorded(i => i.Kind == "rect" && i.Color == color);
			Assert.Equal(2, rects.Count);
			Assert.Equal(new[] { 15, 25, 10, 10 }, new[] { rects[0].X, rects[0].Y, rects[0].W, rects[0].H });
			// The part that lies in the clip is kept.
			Assert.Equal(new[] { 100, 60, 10, 10 }, new[] { rects[1].X, rects[1].Y, rects[1].W, rects[1].H });
			var inside = Recorded(i => i.Text == "clip-inside").Single();
			Assert.Equal((15, 50), (inside.X, inside.Y));
			Assert.Empty(Recorded(i => i.Text == "clip-outside"));
			Assert.Single(Recorded(i => i.Text == "clip-popped"));
		}

		[Fact]
		public void NestedClipsNarrowAndRelativeOriginsAdd()
		{
			var g = new Graphics();
			g.PushOrigin(30, 40);
			g.PushClip(0, 0, 50, 50);
			g.PushOrigin(10, 10);
			// The inner clip reaches beyond the outer one; only the overlap is drawable.
			g.ClipRect(30, 30, 40, 40, true);
			g.DrawString("nest-in", 35, 32);
			g.DrawString("nest-out", 45, 45);
			g.PopClip();
			g.PopOrigin();
			g.DrawString("nest-back", 0, 0);
			g.PopClip();
			g.PopOrigin();

			var inText = Recorded(i => i.Text == "nest-in").Single();
			Assert.Equal((75, 82), (inText.X, inText.Y));
			Assert.Empty(Recorded(i => i.Text == "nest-out"));
			var back = Recorded(i => i.Text == "nest-back").Single();
			Assert.Equal((30, 40), (back.X, back.Y));
		}

		[Fact]
		public void TextLayoutBreaksAtTagsAndAtTheWidth()
		{
			var g = new Graphics();
			g.PushFont(12);
			// A half-width character of a 12 font is 6 wide and a line is 12 high.
			TextLayout.Draw(g, "ab<br>cd", 100, 200, 60, 40, Graphics.GetColorOfRGB(0, 0, 0), 2, 0);
			TextLayout.Draw(g, "wxyzuv", 100, 300, 18, 40, Graphics.GetColorOfRGB(0, 0, 0), 2, Graphics.HCENTER);
			g.PopFont();

			Assert.Equal((100, 200), Position("ab"));
			Assert.Equal((100, 214), Position("cd"));
			Assert.Equal((100, 300), Position("wxy"));
			Assert.Equal((100, 314), Position("zuv"));
		}

		private static (int, int) Position(string text)
		{
			var item = Recorded(i => i.Text == text).Last();
			return (item.X, item.Y);
		}
	}
}
