using ext.util;
using java.io;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// The two kinds of area that can be occupied and expanded (ConstructArea.areaType_,
	/// Map.SearchConstructArea).
	/// </summary>
	public static class OccupyArea {
		public const int PLATFORM = 0;
		public const int LAND = 1;
	}

	/// <summary>
	/// A piece of a floor that can be bought; rect_ is anchored at its down-right cell.
	/// </summary>
	public class Area {
		public int id_;
		public int floor_;
		public Rect rect_;

		public Area() : this(0, 0, new Rect()) {
		}

		public Area(int id, int floor, Rect rect) {
			id_ = id;
			floor_ = floor;
			rect_ = rect;
		}

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, id_);
			StreamUtil.WriteInt(stream, floor_);
			rect_.Serialize(stream);
		}

		public void Deserialize(InputStream stream) {
			id_ = StreamUtil.ReadInt(stream);
			floor_ = StreamUtil.ReadInt(stream);
			rect_ = new Rect();
			rect_.Deserialize(stream);
		}
	}

	/// <summary>
	/// An occupied area (a platform or a floor area) that can grow in four directions. xi_, yi_ is
	/// its down-right cell; expandableRects_[dir] is the left-up anchored strip of cells it would
	/// take when expanded toward Map.DIRECT[dir] (empty when it cannot grow that way).
	/// </summary>
	public class ExpandableArea {
		public int areaType_;
		public int areaId_;
		public int floor_;
		public int xi_;
		public int yi_;
		public int width_;
		public int height_;
		public Rect[] expandableRects_;

		public ExpandableArea(int areaType) {
			areaType_ = areaType;
			expandableRects_ = new Rect[4];
			for (int i = 0; i < 4; i++) {
				expandableRects_[i] = new Rect();
			}
		}

		public ExpandableArea(int areaType, int areaId, int floor, int xi, int yi, int width, int height)
			: this(areaType) {
			areaId_ = areaId;
			floor_ = floor;
			xi_ = xi;
			yi_ = yi;
			width_ = width;
			height_ = height;
		}

		/// <summary>
		/// The area as a left-up anchored rect.
		/// </summary>
		public Rect RectLeftUpBase {
			get { return new Rect(xi_ - width_ + 1, yi_ - height_ + 1, width_, height_); }
		}

		public Rect GetExpandableRect(int xi, int yi) {
			int dir = LookUpDirInExpandableRect(xi, yi);
			return dir == -1 ? null : expandableRects_[dir];
		}

		public int LookUpDirInExpandableRect(int xi, int yi) {
			for (int dir = 0; dir < 4; dir++) {
				Rect r = expandableRects_[dir];
				if (r.width > 0 && r.height > 0 && r.Contains(xi, yi)) {
					return dir;
				}
			}
			return -1;
		}

		/// <summary>
		/// Grows the area by its expandable rect in the direction.
		/// </summary>
		public void Expand(int dir) {
			Rect r = expandableRects_[dir];
			if (r.width <= 0 || r.height <= 0) {
				return;
			}
			Rect cur = RectLeftUpBase;
			int x0 = System.Math.Min(cur.x, r.x);
			int y0 = System.Math.Min(cur.y, r.y);
			int x1 = System.Math.Max(cur.x + cur.width, r.x + r.width);
			int y1 = System.Math.Max(cur.y + cur.height, r.y + r.height);
			width_ = x1 - x0;
			height_ = y1 - y0;
			xi_ = x1 - 1;
			yi_ = y1 - 1;
		}

		public virtual void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, areaType_);
			StreamUtil.WriteInt(stream, areaId_);
			StreamUtil.WriteInt(stream, floor_);
			StreamUtil.WriteInt(stream, xi_);
			StreamUtil.WriteInt(stream, yi_);
			StreamUtil.WriteInt(stream, width_);
			StreamUtil.WriteInt(stream, height_);
			foreach (var r in expandableRects_) {
				r.Serialize(stream);
			}
		}

		public virtual void Deserialize(InputStream stream) {
			areaType_ = StreamUtil.ReadInt(stream);
			areaId_ = StreamUtil.ReadInt(stream);
			floor_ = StreamUtil.ReadInt(stream);
			xi_ = StreamUtil.ReadInt(stream);
			yi_ = StreamUtil.ReadInt(stream);
			width_ = StreamUtil.ReadInt(stream);
			height_ = StreamUtil.ReadInt(stream);
			foreach (var r in expandableRects_) {
				r.Deserialize(stream);
			}
		}
	}

	/// <summary>
	/// A platform: an expandable area with its number, the side its track is on and the route
	/// it serves (-1 none).
	/// </summary>
	public class Platform : ExpandableArea {
		public int platformNo_;
		/// <summary>Which side the trains stop on: 0 behind, 2 in front.</summary>
		public int dir_;
		private int route_;

		public Platform() : base(OccupyArea.PLATFORM) {
			route_ = -1;
		}

		public Platform(int platformNo, int areaId, int floor, int xi, int yi, int width, int height, int dir)
			: base(OccupyArea.PLATFORM, areaId, floor, xi, yi, width, height) {
			platformNo_ = platformNo;
			dir_ = dir;
			route_ = -1;
		}

		public int Route {
			get { return route_; }
			set { route_ = value; }
		}

		public override void Serialize(OutputStream stream) {
			base.Serialize(stream);
			StreamUtil.WriteInt(stream, platformNo_);
			StreamUtil.WriteInt(stream, dir_);
			StreamUtil.WriteInt(stream, route_);
		}

		public override void Deserialize(InputStream stream) {
			base.Deserialize(stream);
			platformNo_ = StreamUtil.ReadInt(stream);
			dir_ = StreamUtil.ReadInt(stream);
			route_ = StreamUtil.ReadInt(stream);
		}
	}

	/// <summary>
	/// One floor of the map: its number (index in Map.floor_), state (0 closed, 1 can be added,
	/// 2 open), the cells and how many of its areas are offered for purchase.
	/// </summary>
	public class Floor {
		public int floorNo_;
		public int state_;
		public int openedAreasNum_;
		public MapChip[][] mapchips_;

		public Floor(int floorNo) {
			floorNo_ = floorNo;
		}
	}
}
