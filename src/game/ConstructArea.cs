/*
 * Records one construction area: its type, area type and id, floor, direction, frame counter and
 * rectangle, plus an optional link to the ExpandableArea being extended. Serialize writes that
 * link as a presence flag followed by the area's id and floor. Deserialize keeps only those two
 * numbers, so RestoreExpandableArea must be called afterwards with the loaded Map to turn them
 * back into the object.
 */
using ext.util;
using java.io;
using kairo.unity.util;

namespace game
{
	public class ConstructArea {
		public int type_;

		public int areaType_;
		public int areaId_;

		public int floor_;
		public int dir_;
		public int frame_;

		public Rect rect_;

		public ExpandableArea expandableArea_;
		/// <summary>
		/// Pending link keys read by Deserialize; both are -1 when no link was saved.
		/// </summary>
		private int expandableAreaId_;
		private int expandableAreaFloor_;

		public ConstructArea(int type, int areaType, int areaId, int floor, int dir, Rect rect, ExpandableArea expandableArea = null) {
			this.type_ = type;
			this.areaType_ = areaType;
			this.areaId_ = areaId;
			this.floor_ = floor;
			this.dir_ = dir;
			this.frame_ = 0;
			this.rect_ = rect;
			this.expandableArea_ = expandableArea;
		}

		public ConstructArea(int type, int areaType, int areaId, int floor, int dir, int xi, int yi, int width, int height, ExpandableArea expandableArea = null)
			: this(type, areaType, areaId, floor, dir, new Rect(xi, yi, width, height), expandableArea) {
		}

		/// <summary>
		/// All-zero default with no link, used before Deserialize fills the fields.
		/// </summary>
		public ConstructArea()
			: this(0, 0, 0, 0, 0, 0, 0, 0, 0) {
		}

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, this.type_);
			StreamUtil.WriteInt(stream, this.areaType_);
			StreamUtil.WriteInt(stream, this.areaId_);
			StreamUtil.WriteInt(stream, this.floor_);
			StreamUtil.WriteInt(stream, this.dir_);
			StreamUtil.WriteInt(stream, this.frame_);
			this.rect_.Serialize(stream);
			// The boolean flag lets a null link round-trip; only the id and floor are stored, not
			// the area itself.
			if (this.expandableArea_ == null) {
				StreamUtil.WriteBoolean(stream, false);
			} else {
				StreamUtil.WriteBoolean(stream, true);
				StreamUtil.WriteInt(stream, this.expandableArea_.areaId_);
				StreamUtil.WriteInt(stream, this.expandableArea_.floor_);
			}
		}

		public void Deserialize(InputStream stream) {
			this.type_ = StreamUtil.ReadInt(stream);
			this.areaType_ = StreamUtil.ReadInt(stream);
			this.areaId_ = StreamUtil.ReadInt(stream);
			this.floor_ = StreamUtil.ReadInt(stream);
			this.dir_ = StreamUtil.ReadInt(stream);
			this.frame_ = StreamUtil.ReadInt(stream);
			this.rect_ = new Rect();
			this.rect_.Deserialize(stream);
			var expAvailable = StreamUtil.ReadBoolean(stream);
			if (expAvailable) {
				expandableAreaId_ = StreamUtil.ReadInt(stream);
				expandableAreaFloor_ = StreamUtil.ReadInt(stream);
			} else {
				expandableAreaId_ = -1;
				expandableAreaFloor_ = -1;
			}
		}

		public void RestoreExpandableArea(Map map) {
			// Nothing to resolve when Deserialize found no saved link.
			if (expandableAreaFloor_ == -1 || expandableAreaId_ == -1) {
				return;
			}

			// The lookup kind follows areaType_: platforms for PLATFORM, floor areas for LAND. Any
			// other area type leaves expandableArea_ unchanged.
			if (areaType_ == OccupyArea.PLATFORM) {
				expandableArea_ = map.SearchPlatform(expandableAreaFloor_, expandableAreaId_);
			} else if (areaType_ == OccupyArea.LAND) {
				expandableArea_ = map.SearchFloorArea(expandableAreaFloor_, expandableAreaId_);
			}
		}
	}
}
