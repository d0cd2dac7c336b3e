using java.io;
using kairo.unity.util;

namespace ext.util
{
	/// <summary>
	/// A rectangle of map cells. Areas keep it anchored at the down-right corner (x, y is the last
	/// cell, the rect reaches back width and height cells); ToDownRightAnchor turns a left-up
	/// anchored rect into that form.
	/// </summary>
	public class Rect {
		public int x;
		public int y;
		public int width;
		public int height;

		public Rect() {
		}

		public Rect(int x, int y, int width, int height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains(int px, int py) {
			return px >= x && px < x + width && py >= y && py < y + height;
		}

		public Rect ToDownRightAnchor() {
			return new Rect(x + width - 1, y + height - 1, width, height);
		}

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, x);
			StreamUtil.WriteInt(stream, y);
			StreamUtil.WriteInt(stream, width);
			StreamUtil.WriteInt(stream, height);
		}

		public void Deserialize(InputStream stream) {
			x = StreamUtil.ReadInt(stream);
			y = StreamUtil.ReadInt(stream);
			width = StreamUtil.ReadInt(stream);
			height = StreamUtil.ReadInt(stream);
		}
	}
}
