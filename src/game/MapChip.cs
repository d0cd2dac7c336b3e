using data;
using java.util;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// One cell of a floor. id_ and frame_ are the chip's own model (ground, floor, platform...);
	/// a building standing on it is shared by every cell of its footprint, whose root is the
	/// down-right cell (building_.mapchip_). The ground that a building covers is kept on a small
	/// stack (groundModel_ / groundFrame_ is its top, -1 when empty).
	/// </summary>
	public class MapChip {
		private static main.AppData apdat_;

		public Map map_;
		public int floor_;
		public int xi_;
		public int yi_;
		public int id_;
		public int frame_;
		public int type_;
		public int landId_;
		public int expandableAreaId_;
		public int flag_;
		public int view_;
		public int color_;
		public int depth_;
		public int drawX_;
		public int drawY_;
		public Building building_;
		public int groundModel_;
		public int groundFrame_;
		private Vector<int[]> underStack_;

		static MapChip() {
			apdat_ = main.AppData.GetInstance();
		}

		public MapChip(Map map, int floor, int xi, int yi, int id) {
			map_ = map;
			floor_ = floor;
			xi_ = xi;
			yi_ = yi;
			id_ = id;
			frame_ = 0;
			landId_ = 0;
			expandableAreaId_ = -1;
			groundModel_ = -1;
			groundFrame_ = 0;
			underStack_ = new Vector<int[]>();
			UpdatePosition();
		}

		/// <summary>
		/// Screen position (floors raised by Map.floorHeight_ each) and drawing depth: cells are
		/// drawn floor by floor, back diagonal first; each diagonal takes 10000 so that the parts
		/// drawn over a cell (up to +999) and what stands on it (a car adds its screen y) stay
		/// within it.
		/// </summary>
		public void UpdatePosition() {
			drawX_ = apdat_.GetIsometricX(xi_, yi_);
			drawY_ = apdat_.GetIsometricY(xi_, yi_) - Map.GetFloorHeight(floor_);
			depth_ = (floor_ * 256 + xi_ + yi_) * 10000;
		}

		/// <summary>
		/// Centre of the cell on the ground plane (humans and cars keep this plane; the floor
		/// height is applied when drawing).
		/// </summary>
		public int[] GetCenter() {
			return apdat_.GetCellCenter(xi_, yi_);
		}

		public ChipModel GetModel(bool withBuilding = true) {
			if (withBuilding && building_ != null) {
				return building_.model_;
			}
			return apdat_.chipModels_[id_];
		}

		public int GetModelId(bool withBuilding = true) {
			return GetModel(withBuilding).id_;
		}

		public int GetModelType(bool withBuilding = true) {
			return GetModel(withBuilding).type_;
		}

		public int GetFrame(bool withBuilding = true) {
			if (withBuilding && building_ != null) {
				return building_.frame_;
			}
			return frame_;
		}

		public Building GetBuilding() {
			return building_;
		}

		/// <summary>
		/// A flag of the model shown on this cell.
		/// </summary>
		public bool Check(int flag) {
			return GetModel().Check(flag);
		}

		public bool CheckView(int bit) {
			return BitUtil.Check(view_, bit);
		}

		/// <summary>
		/// True for a cell of a building footprint other than its root.
		/// </summary>
		public bool CheckChild() {
			return building_ != null && building_.mapchip_ != this;
		}

		public MapChip GetParent() {
			if (building_ != null) {
				return building_.mapchip_;
			}
			return this;
		}

		public bool IsEmptyChip() {
			return building_ == null && GetModel(false).IsEmptyChip();
		}

		public bool IsConstructing() {
			return building_ != null && building_.IsConstructing();
		}

		public bool IsWanted() {
			return building_ != null && building_.IsWanted();
		}

		/// <summary>
		/// Scaffold frame while constructing: three stages over the build time.
		/// </summary>
		public int GetBuildFrame() {
			if (building_ == null || building_.buildMaxWait_ <= 0) {
				return 0;
			}
			int passed = building_.buildMaxWait_ - building_.buildWait_;
			return main.AppData.Clamp(passed * 3 / building_.buildMaxWait_, 0, 2);
		}

		public bool CheckEqualUnderStack(int modelId) {
			foreach (int[] e in underStack_) {
				if (e[0] == modelId) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Keeps the ground under a building; the last one inserted is shown (groundModel_).
		/// </summary>
		public void InsertUnderStack(int modelId, int frame, int index) {
			underStack_.InsertElementAt(new int[] { modelId, frame }, main.AppData.Clamp(index, 0, underStack_.Size()));
			groundModel_ = underStack_.FirstElement()[0];
			groundFrame_ = underStack_.FirstElement()[1];
		}

		/// <summary>
		/// Takes the covered ground back (when the building goes).
		/// </summary>
		public bool PopUnderStack() {
			if (underStack_.IsEmpty()) {
				return false;
			}
			int[] e = underStack_.FirstElement();
			underStack_.RemoveElementAt(0);
			id_ = e[0];
			frame_ = e[1];
			if (underStack_.IsEmpty()) {
				groundModel_ = -1;
				groundFrame_ = 0;
			} else {
				groundModel_ = underStack_.FirstElement()[0];
				groundFrame_ = underStack_.FirstElement()[1];
			}
			return true;
		}

		/// <summary>
		/// Recomputes the bonus params of the buildings around this one (after it moved).
		/// </summary>
		public void UpdateAroundBonusParam() {
			var parent = GetParent();
			if (parent.building_ == null) {
				return;
			}
			var model = parent.building_.model_;
			var around = map_.GetAroundBuildings(parent.floor_, parent.xi_, parent.yi_, model.sizeWidth_, model.sizeHeight_, 2, false, -1, null);
			foreach (Building b in around) {
				b.isInvalidAroundParams_ = true;
				if (!map_.invalidBuildings_.Contains(b)) {
					map_.invalidBuildings_.Add(b);
				}
			}
			parent.building_.isInvalidAroundParams_ = true;
			if (!map_.invalidBuildings_.Contains(parent.building_)) {
				map_.invalidBuildings_.Add(parent.building_);
			}
		}

		public void Serialize(java.io.OutputStream stream) {
			StreamUtil.WriteInt(stream, id_);
			StreamUtil.WriteInt(stream, frame_);
			StreamUtil.WriteInt(stream, type_);
			StreamUtil.WriteInt(stream, landId_);
			StreamUtil.WriteInt(stream, expandableAreaId_);
			StreamUtil.WriteInt(stream, flag_);
			StreamUtil.WriteInt(stream, view_);
			StreamUtil.WriteInt(stream, color_);
			StreamUtil.WriteInt(stream, underStack_.Size());
			foreach (int[] e in underStack_) {
				StreamUtil.WriteInt(stream, e[0]);
				StreamUtil.WriteInt(stream, e[1]);
			}
		}

		public void Deserialize(java.io.InputStream stream) {
			id_ = StreamUtil.ReadInt(stream);
			frame_ = StreamUtil.ReadInt(stream);
			type_ = StreamUtil.ReadInt(stream);
			landId_ = StreamUtil.ReadInt(stream);
			expandableAreaId_ = StreamUtil.ReadInt(stream);
			flag_ = StreamUtil.ReadInt(stream);
			view_ = StreamUtil.ReadInt(stream);
			color_ = StreamUtil.ReadInt(stream);
			int n = StreamUtil.ReadInt(stream);
			underStack_.RemoveAllElements();
			groundModel_ = -1;
			groundFrame_ = 0;
			for (int i = 0; i < n; i++) {
				int m = StreamUtil.ReadInt(stream);
				int f = StreamUtil.ReadInt(stream);
				underStack_.Add(new int[] { m, f });
			}
			if (n > 0) {
				groundModel_ = underStack_.FirstElement()[0];
				groundFrame_ = underStack_.FirstElement()[1];
			}
			building_ = null;
		}
	}
}
