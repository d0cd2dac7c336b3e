namespace game
{
	/// <summary>
	/// A way between two floors made of a building on the lower floor (a stair's lower part or an
	/// elevator cell). The down* chips are on the lower floor and the up* chips on the upper
	/// floor; a human going up walks to downStairStartChip_ and comes out at upStairStartChip_,
	/// one going down the other way round. floor_, xi_, yi_ is the upper part's cell.
	/// </summary>
	public class Stair {
		public Building building_;
		public int floor_;
		public int xi_;
		public int yi_;
		public int dir_;
		public MapChip downStairStartChip_;
		public MapChip downStairEndChip_;
		public MapChip upStairStartChip_;
		public MapChip upStairEndChip_;

		public Stair(Map map, Building building) {
			building_ = building;
			var root = building.mapchip_;
			var model = building.model_;
			if (model.type_ == ModelType.STAIR) {
				dir_ = building.frame_ / 2;
			} else {
				dir_ = 0;
			}
			int[] d = Map.DIRECT[dir_ % 4];
			downStairEndChip_ = root;
			// The lower entrance is the cell in front of the stair, the upper exit two cells back
			// along the direction, where the paired upper model stands (Map.GetUpFloorStairOffset).
			downStairStartChip_ = map.GetMapChipAt(root.floor_, root.xi_ + d[0], root.yi_ + d[1]) ?? root;
			var offset = Map.GetUpFloorStairOffset(model, dir_ % 4);
			int ux = root.xi_ + offset[0];
			int uy = root.yi_ + offset[1];
			floor_ = root.floor_ + 1;
			xi_ = ux;
			yi_ = uy;
			upStairEndChip_ = map.GetMapChipAt(floor_, ux, uy) ?? root;
			upStairStartChip_ = map.GetMapChipAt(floor_, ux - d[0], uy - d[1]) ?? upStairEndChip_;
		}

		public data.ChipModel GetModel() {
			return building_.model_;
		}

		public int GetLowerFloor() {
			return downStairEndChip_.floor_;
		}

		public int GetUpperFloor() {
			return upStairStartChip_.floor_;
		}
	}

	/// <summary>
	/// One step of a human's way between floors: the stair and 0 to go up, 1 to go down.
	/// </summary>
	public class StairNode {
		public Stair stair_;
		public int dir_;

		public StairNode(Stair stair, int dir) {
			stair_ = stair;
			dir_ = dir;
		}
	}
}
