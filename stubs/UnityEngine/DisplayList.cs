// Stand-in for the Unity engine's drawing: nothing is rendered. Every draw call of the framework's
// Graphics adds one item to DisplayList.Items (already moved by the origin and clipped). The host
// reads Items after each frame (items with Target 0 are on the screen, others were drawn into the
// image with that id) and then calls Clear().
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public sealed class DisplayItem
	{
		public string Kind;   // "text", "rect" (filled), "frame" (outline), "line" or "image"
		public int Target;    // 0 = the screen, otherwise the id of the image drawn into
		public int X, Y, W, H; // where it stands; a line goes from (X, Y) to (X + W, Y + H)
		public int Color;     // ARGB of text, rectangle and line
		public bool Bold;     // text drawn with a border
		public int BorderColor; // ARGB of the border of bold text
		public int Alpha;     // 0..255
		public string Text;   // the text, or for a sprite "seb N frame F layer L"
		public int Id;        // image id
		public int SrcX, SrcY, SrcW, SrcH; // part of the image

		public override string ToString()
		{
			string s = string.Format(CultureInfo.InvariantCulture, "{0} {1},{2} {3}x{4}", Kind, X, Y, W, H);
			if (Kind == "image")
			{
				s += " img " + Id + " src " + SrcX + "," + SrcY + " " + SrcW + "x" + SrcH;
			}
			else
			{
				s += " #" + ((uint)Color).ToString("x8");
			}
			if (Text != null)
			{
				s += " \"" + Text + "\"";
			}
			if (Bold)
			{
				s += " bold #" + ((uint)BorderColor).ToString("x8");
			}
			if (Target != 0)
			{
				s += " on img " + Target;
			}
			return s;
		}
	}

	public static class DisplayList
	{
		public static readonly List<DisplayItem> Items = new List<DisplayItem>();

		// Items is locked while it changes, so a reader may lock it to copy it.
		public static void Add(DisplayItem item)
		{
			lock (Items)
			{
				Items.Add(item);
			}
		}

		public static void Clear()
		{
			lock (Items)
			{
				Items.Clear();
			}
		}
	}
}
