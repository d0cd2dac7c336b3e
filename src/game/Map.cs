using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// The station map: floors of cells from MapData.bottomFloor_ to topFloor_ (index 0 is the
	/// lowest, the ground floor is GetGroundFloorIndex), the buildings on them, the platforms and
	/// floor areas that can grow, the areas that can be bought, the constructions under way, the
	/// stairs and elevators between floors and the humans walking about.
	///
	/// Every floor is cut the same way into bands of rows (AREA_RECTS, area id = index) between
	/// two side strips; a new game opens band 0 of the ground floor as the concourse and band 2
	/// as the first platform, with the ticket machine and wickets, and offers the other bands
	/// for purchase one by one (Floor.openedAreasNum_).
	/// </summary>
	public class Map {
		public const int WIDTH = 16;
		public const int HEIGHT = 24;
		public const int CONSTRUCT_FRAME = 2000;
		private const int PLATFORM_MAX = 8;
		private const int SIDE_STRIP = 2;

		/// <summary>Screen height of one floor.</summary>
		public static int floorHeight_ = 58;

		/// <summary>Cell steps of the four directions: 0 -y, 1 +x, 2 +y, 3 -x.</summary>
		public static readonly int[][] DIRECT = new int[][] {
			new int[] { 0, -1 },
			new int[] { 1, 0 },
			new int[] { 0, 1 },
			new int[] { -1, 0 },
		};

		/// <summary>Left-up anchored bands of each floor; the index is the area id.</summary>
		private static readonly Rect[] AREA_RECTS = new Rect[] {
			new Rect(2, 10, 12, 4),
			new Rect(2, 14, 12, 4),
			new Rect(2, 6, 12, 4),
			new Rect(2, 18, 12, 4),
			new Rect(2, 2, 12, 4),
		};
		private const int BAND_TOP = 2;
		private const int BAND_BOTTOM = 22;
		private const int CONCOURSE_AREA = 0;
		private const int PLATFORM_AREA = 2;
		private const int LAND_STATION = 1;

		private static main.AppData apdat_;

		public int dataId_;
		public Floor[] floor_;
		public int viewX_;
		public int viewY_;
		public int viewW_;
		public int viewH_;
		public Vector<Human> allHumans_;
		public Vector<Building> buildings_;
		public Vector<Building> facilities_;
		public Vector<Building> enterWickets_;
		public Vector<Building> exitWickets_;
		public Vector<Building> ticketMachines_;
		public Vector<Building> invalidBuildings_;
		public Vector<Building> updatesFareRangeBuildings_;
		public Vector<Elevator> elevators_;
		public Vector<Stair> stairs_;
		public Vector<Platform> platforms_;
		public Vector<ExpandableArea> floorAreas_;
		public Vector<Area> expandableAreas_;
		public Vector<ConstructArea> constructAreas_;
		public Vector<MapChip> humanAppearChips_;
		private Vector<int[]> expandedAreas_;
		private Vector<int[]> overwrites_;
		private int buildCount_;
		private int addPlatformCount_;
		private int addFloorAreaCount_;
		private int expandCount_;
		private int floorAddCount_;
		private int fareRange_;
		public int entranceLevel_;
		public int backgroundLevel_;

		static Map() {
			apdat_ = main.AppData.GetInstance();
		}

		/// <summary>
		/// Makes the map of MapData dataId as a new game starts it.
		/// </summary>
		public Map(int dataId) {
			dataId_ = dataId;
			allHumans_ = new Vector<Human>();
			buildings_ = new Vector<Building>();
			facilities_ = new Vector<Building>();
			enterWickets_ = new Vector<Building>();
			exitWickets_ = new Vector<Building>();
			ticketMachines_ = new Vector<Building>();
			invalidBuildings_ = new Vector<Building>();
			updatesFareRangeBuildings_ = new Vector<Building>();
			elevators_ = new Vector<Elevator>();
			stairs_ = new Vector<Stair>();
			platforms_ = new Vector<Platform>();
			floorAreas_ = new Vector<ExpandableArea>();
			expandableAreas_ = new Vector<Area>();
			constructAreas_ = new Vector<ConstructArea>();
			humanAppearChips_ = new Vector<MapChip>();
			expandedAreas_ = new Vector<int[]>();
			overwrites_ = new Vector<int[]>();
			CreateFloors();
			CreateStation();
			UpdateViewRange();
		}

		public MapData GetMapData() {
			return apdat_.mapList_[dataId_];
		}

		// ---- floors ------------------------------------------------------------------------

		public static int GetFloorHeight(int floor) {
			return floorHeight_ * floor;
		}

		/// <summary>
		/// Where the upper part of a stair (or the next cell of an elevator) stands on the floor
		/// above, from the lower part's down-right cell: two cells back along the direction, or
		/// the fixed offsets of models with flag 262144.
		/// </summary>
		public static int[] GetUpFloorStairOffset(ChipModel model, int dir) {
			if (model.type_ != ModelType.STAIR) {
				return new int[] { 0, 0 };
			}
			var shadow = apdat_.chipModels_[model.id_ + 1];
			if (shadow.Check(262144)) {
				switch (dir) {
					case 0: return new int[] { 0, 1 };
					case 1: return new int[] { -2, 0 };
					case 2: return new int[] { 0, -2 };
					case 3: return new int[] { 1, 0 };
				}
			}
			return new int[] { DIRECT[dir][0] * -2, DIRECT[dir][1] * -2 };
		}

		public int GetGroundFloorIndex() {
			return -System.Math.Min(GetMapData().bottomFloor_, 0);
		}

		public int GetFloorsMaxNum() {
			return floor_.Length;
		}

		/// <summary>
		/// The floors in use: up to the highest open floor (floors open next to each other, so
		/// this is their number when the lowest is open).
		/// </summary>
		public int GetFloorsNum() {
			for (int f = floor_.Length - 1; f >= 0; f--) {
				if (floor_[f].state_ == 2) {
					return f + 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// 0 closed, 1 can be added now (beside an open floor), 2 open; -1 outside the map.
		/// </summary>
		public int GetFloorState(int floor) {
			if (floor < 0 || floor >= floor_.Length) {
				return -1;
			}
			return floor_[floor].state_;
		}

		public bool IsUnderground(int floor) {
			return floor < GetGroundFloorIndex();
		}

		public void OpenFloor(int floor) {
			if (floor < 0 || floor >= floor_.Length || floor_[floor].state_ == 2) {
				return;
			}
			floor_[floor].state_ = 2;
			floorAddCount_++;
			if (floor - 1 >= 0 && floor_[floor - 1].state_ == 0) {
				floor_[floor - 1].state_ = 1;
			}
			if (floor + 1 < floor_.Length && floor_[floor + 1].state_ == 0) {
				floor_[floor + 1].state_ = 1;
			}
		}

		public int GetWidthNum(int floor) {
			return WIDTH;
		}

		public int GetHeightNum(int floor) {
			return HEIGHT;
		}

		public MapChip[][] GetMapChips(int floor) {
			return floor_[floor].mapchips_;
		}

		public bool CheckDataRange(int floor, int xi, int yi) {
			return floor >= 0 && floor < floor_.Length && xi >= 0 && xi < GetWidthNum(floor) && yi >= 0 && yi < GetHeightNum(floor);
		}

		/// <summary>
		/// The cell belongs to the station's land.
		/// </summary>
		public bool CheckLot(int floor, int xi, int yi) {
			return CheckDataRange(floor, xi, yi) && floor_[floor].mapchips_[yi][xi].landId_ != 0;
		}

		public MapChip GetMapChipAt(int floor, int xi, int yi) {
			if (!CheckDataRange(floor, xi, yi)) {
				return null;
			}
			return floor_[floor].mapchips_[yi][xi];
		}

		/// <summary>
		/// The cell under a point of the ground plane.
		/// </summary>
		public MapChip GetMapChip(int floor, float x, float y) {
			var p = GetCellLocation((int)x, (int)y);
			return GetMapChipAt(floor, p[0], p[1]);
		}

		public int[] GetCellLocation(int x, int y) {
			return apdat_.GetCellLocation(x, y);
		}

		public int[] GetCellCenter(int xi, int yi) {
			return apdat_.GetCellCenter(xi, yi);
		}

		public MapChip GetNeighborChip(MapChip chip, int dir) {
			return GetNeighborChip(chip, DIRECT[dir][0], DIRECT[dir][1]);
		}

		public MapChip GetNeighborChip(MapChip chip, int dx, int dy) {
			if (chip == null) {
				return null;
			}
			return GetMapChipAt(chip.floor_, chip.xi_ + dx, chip.yi_ + dy);
		}

		/// <summary>
		/// Screen point at the middle of a rect anchored at its down-right cell, on its floor.
		/// </summary>
		public int[] GetAreaCenter(int floor, Rect rect) {
			var a = GetCellCenter(rect.x - rect.width + 1, rect.y - rect.height + 1);
			var b = GetCellCenter(rect.x, rect.y);
			return new int[] { (a[0] + b[0]) / 2, (a[1] + b[1]) / 2 - GetFloorHeight(floor) };
		}

		/// <summary>
		/// Frame of the floor chip: 1 under ground, 0 above.
		/// </summary>
		public int GetFloorChipFrame(int floor) {
			return IsUnderground(floor) ? 1 : 0;
		}

		/// <summary>
		/// The camera's bounds around every cell of every floor.
		/// </summary>
		public void UpdateViewRange() {
			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
			foreach (var f in floor_) {
				foreach (var row in f.mapchips_) {
					foreach (var mc in row) {
						mc.UpdatePosition();
						minX = System.Math.Min(minX, mc.drawX_);
						minY = System.Math.Min(minY, mc.drawY_);
						maxX = System.Math.Max(maxX, mc.drawX_ + 60);
						maxY = System.Math.Max(maxY, mc.drawY_ + 30);
					}
				}
			}
			viewX_ = minX - 30;
			viewY_ = minY - 120;
			viewW_ = maxX - minX + 60;
			viewH_ = maxY - minY + 150;
		}

		public int GetAttributeValue(int attribute) {
			var attrs = GetMapData().attributes_;
			if (attrs == null || attribute < 0 || attribute >= attrs.Length) {
				return 0;
			}
			return attrs[attribute];
		}

		public void LevelEntranceUp() {
			var entrances = GetMapData().entrances_;
			if (entrances != null && entranceLevel_ < entrances.Length - 1) {
				entranceLevel_++;
			}
			// A bigger entrance brings one more band of the ground floor up for purchase.
			var ground = floor_[GetGroundFloorIndex()];
			ground.openedAreasNum_ = main.AppData.ClampMax(ground.openedAreasNum_ + 1, AREA_RECTS.Length);
		}

		public void LevelBackgroundUp() {
			var backgrounds = GetMapData().backgrounds_;
			if (backgrounds != null && backgroundLevel_ < backgrounds.Length - 1) {
				backgroundLevel_++;
			}
		}

		// ---- making the map -----------------------------------------------------------------

		private void CreateFloors() {
			var md = GetMapData();
			int bottom = System.Math.Min(md.bottomFloor_, 0);
			int top = System.Math.Max(md.topFloor_, 0);
			int n = top - bottom + 1;
			int ground = -bottom;
			floor_ = new Floor[n];
			for (int f = 0; f < n; f++) {
				var floor = new Floor(f);
				floor.mapchips_ = new MapChip[HEIGHT][];
				// Around the bands the ground floor is wild land; the rest is unexplored floor.
				for (int y = 0; y < HEIGHT; y++) {
					floor.mapchips_[y] = new MapChip[WIDTH];
					bool band = y >= BAND_TOP && y < BAND_BOTTOM;
					int outer = f == ground && !band ? apdat_.wildChip_ : apdat_.hideChip_;
					for (int x = 0; x < WIDTH; x++) {
						floor.mapchips_[y][x] = new MapChip(this, f, x, y, outer);
					}
				}
				for (int id = 0; id < AREA_RECTS.Length; id++) {
					var r = AREA_RECTS[id];
					for (int y = r.y; y < r.y + r.height; y++) {
						for (int x = 0; x < WIDTH; x++) {
							var mc = floor.mapchips_[y][x];
							mc.expandableAreaId_ = id;
							mc.view_ |= 1;
							if (x >= r.x && x < r.x + r.width) {
								mc.id_ = apdat_.expandableChip_;
							}
						}
					}
					expandableAreas_.Add(new Area(id, f, r.ToDownRightAnchor()));
				}
				floor.state_ = f == ground ? 2 : (f == ground - 1 || f == ground + 1 ? 1 : 0);
				floor.openedAreasNum_ = f == ground ? 3 : 1;
				floor_[f] = floor;
			}
		}

		private int FindModel(int type) {
			foreach (ChipModel m in apdat_.chipModels_) {
				if (m != null && m.type_ == type) {
					return m.id_;
				}
			}
			return -1;
		}

		/// <summary>
		/// The concourse with its passages to the map's edges, the first platform, and the
		/// ticket machine and wickets.
		/// </summary>
		private void CreateStation() {
			int g = GetGroundFloorIndex();
			var concourse = AREA_RECTS[CONCOURSE_AREA];
			OpenLand(g, concourse);
			UseArea(CONCOURSE_AREA, g);
			var land = new ExpandableArea(OccupyArea.LAND, CONCOURSE_AREA, g, concourse.x + concourse.width - 1, concourse.y + concourse.height - 1, concourse.width, concourse.height);
			floorAreas_.Add(land);

			// Passages from both edges of the map into the middle of the concourse.
			for (int y = concourse.y + 1; y <= concourse.y + 2; y++) {
				for (int x = 0; x < WIDTH; x++) {
					var mc = floor_[g].mapchips_[y][x];
					if (mc.landId_ == 0) {
						// The edge cells stay wild ground: GameForm draws the walls of a floor chip from all four neighbours.
						mc.id_ = x == 0 || x == WIDTH - 1 ? apdat_.wildChip_ : apdat_.floorChip_;
						mc.frame_ = GetFloorChipFrame(g);
						mc.landId_ = LAND_STATION;
						mc.view_ &= ~1;
					}
				}
				humanAppearChips_.Add(floor_[g].mapchips_[y][0]);
				humanAppearChips_.Add(floor_[g].mapchips_[y][WIDTH - 1]);
			}

			var pr = AREA_RECTS[PLATFORM_AREA];
			UseArea(PLATFORM_AREA, g);
			// The platform's track is its first row (it turns its back to the map's edge).
			MakePlatform(PLATFORM_AREA, g, new Rect(pr.x, pr.y + 1, pr.width, pr.height - 1), 0);

			int enter = FindModel(ModelType.ENTER_WICKET);
			int exit = FindModel(ModelType.EXIT_WICKET);
			int ticket = FindModel(ModelType.TICKET_MACHINE);
			if (enter != -1) {
				PlaceInitial(enter, g, concourse.x + 3, concourse.y);
			}
			if (exit != -1) {
				PlaceInitial(exit, g, concourse.x + 8, concourse.y);
			}
			if (ticket != -1) {
				PlaceInitial(ticket, g, concourse.x + 1, concourse.y + 3);
			}
			foreach (var f in floorAreas_) {
				UpdateExpandableRects(f);
			}
			foreach (var p in platforms_) {
				UpdateExpandableRects(p);
			}
		}

		private void PlaceInitial(int modelId, int floor, int left, int top) {
			var model = apdat_.chipModels_[modelId];
			int xi = main.AppData.ClampMax(left + model.sizeWidth_ - 1, WIDTH - 1);
			int yi = main.AppData.ClampMax(top + model.sizeHeight_ - 1, HEIGHT - 1);
			var b = Build(modelId, floor, xi, yi, false, 2, true, true);
			if (b != null) {
				b.buildWait_ = 0;
				b.buildMaxWait_ = 0;
			}
		}

		private void OpenLand(int floor, Rect r) {
			for (int y = r.y; y < r.y + r.height; y++) {
				for (int x = r.x; x < r.x + r.width; x++) {
					var mc = GetMapChipAt(floor, x, y);
					if (mc == null) {
						continue;
					}
					mc.id_ = apdat_.floorChip_;
					mc.frame_ = GetFloorChipFrame(floor);
					mc.landId_ = LAND_STATION;
					mc.view_ &= ~1;
				}
			}
		}

		private int PlatformChip() {
			int id = FindModel(ModelType.PLATFORM);
			return id == -1 ? apdat_.floorChip_ : id;
		}

		/// <summary>
		/// Lays a platform on rect (left-up) and its track on the row behind (dir 0) or in front
		/// (dir 2).
		/// </summary>
		private Platform MakePlatform(int areaId, int floor, Rect r, int dir) {
			int chip = PlatformChip();
			for (int y = r.y; y < r.y + r.height; y++) {
				for (int x = r.x; x < r.x + r.width; x++) {
					var mc = GetMapChipAt(floor, x, y);
					if (mc == null) {
						continue;
					}
					mc.id_ = chip;
					mc.frame_ = 0;
					mc.landId_ = LAND_STATION;
					mc.view_ &= ~1;
				}
			}
			int trackY = dir == 0 ? r.y - 1 : r.y + r.height;
			for (int x = r.x; x < r.x + r.width; x++) {
				var mc = GetMapChipAt(floor, x, trackY);
				if (mc != null) {
					mc.view_ &= ~1;
				}
			}
			var p = new Platform(platforms_.Size(), areaId, floor, r.x + r.width - 1, r.y + r.height - 1, r.width, r.height, dir);
			platforms_.Add(p);
			return p;
		}

		// ---- areas -------------------------------------------------------------------------

		private void UseArea(int areaId, int floor) {
			var a = SearchExpandableArea(areaId, floor);
			if (a != null) {
				expandableAreas_.Remove(a);
			}
			if (!IsExpandedArea(areaId, floor)) {
				expandedAreas_.Add(new int[] { areaId, floor });
			}
		}

		public Area SearchExpandableArea(int areaId, int floor) {
			foreach (Area a in expandableAreas_) {
				if (a.id_ == areaId && a.floor_ == floor) {
					return a;
				}
			}
			return null;
		}

		/// <summary>
		/// The cell lies in a band of the floor (bought or not), where the expand mode works.
		/// </summary>
		public bool IsExpandableArea(int areaId, int floor) {
			return areaId >= 0 && areaId < AREA_RECTS.Length && floor >= 0 && floor < floor_.Length;
		}

		public bool IsExpandedArea(int areaId, int floor) {
			foreach (int[] e in expandedAreas_) {
				if (e[0] == areaId && e[1] == floor) {
					return true;
				}
			}
			return false;
		}

		private bool IsOffered(Area a) {
			return floor_[a.floor_].state_ == 2 && a.id_ < floor_[a.floor_].openedAreasNum_;
		}

		public int GetAddableAreaNum() {
			int n = 0;
			foreach (Area a in expandableAreas_) {
				if (IsOffered(a)) {
					n++;
				}
			}
			return n;
		}

		public int GetAddableAreaNum(int floor) {
			int n = 0;
			foreach (Area a in expandableAreas_) {
				if (a.floor_ == floor && IsOffered(a)) {
					n++;
				}
			}
			return n;
		}

		/// <summary>
		/// The offered area with the smallest id on the lowest open floor.
		/// </summary>
		public Area GetYoungestAddableArea() {
			Area best = null;
			foreach (Area a in expandableAreas_) {
				if (!IsOffered(a)) {
					continue;
				}
				if (best == null || a.id_ < best.id_ || (a.id_ == best.id_ && a.floor_ < best.floor_)) {
					best = a;
				}
			}
			return best;
		}

		/// <summary>
		/// The area at the far end of the bands has no room for a track in front, so its platform
		/// turns its back.
		/// </summary>
		public bool IsLastPlatformArea(Area area) {
			if (area == null) {
				return false;
			}
			return area.rect_.y + 1 >= BAND_BOTTOM;
		}

		public int GetAddablePlatformNum() {
			return main.AppData.ClampMin(PLATFORM_MAX - platforms_.Size() - CountConstructing(OccupyArea.PLATFORM, 0), 0);
		}

		private int CountConstructing(int areaType, int type) {
			int n = 0;
			foreach (ConstructArea c in constructAreas_) {
				if (c.areaType_ == areaType && c.type_ == type) {
					n++;
				}
			}
			return n;
		}

		public int GetAddAreaCount() {
			return addPlatformCount_ + addFloorAreaCount_;
		}

		public int GetAddPlatformCount() {
			return addPlatformCount_;
		}

		public int GetAddFloorAreaCount() {
			return addFloorAreaCount_;
		}

		public int GetExpandCount() {
			return expandCount_;
		}

		public int GetFloorAddCount() {
			return floorAddCount_;
		}

		public int GetAddAreaCost() {
			var md = GetMapData();
			return main.AppData.Clamp(md.addAreaCostMin_ + md.addAreaCostUpStep_ * GetAddAreaCount(), md.addAreaCostMin_, System.Math.Max(md.addAreaCostMax_, md.addAreaCostMin_));
		}

		public int GetExpandCost() {
			var md = GetMapData();
			return main.AppData.Clamp(md.expandCostMin_ + md.expandCostUpStep_ * GetExpandCount(), md.expandCostMin_, System.Math.Max(md.expandCostMax_, md.expandCostMin_));
		}

		public int GetAddFloorCost() {
			var md = GetMapData();
			return md.addFloorCost_ + md.addFloorUpCost_ * GetFloorAddCount();
		}

		/// <summary>
		/// Turns a view bit off on the cells of rect (left-up) except on the listed models.
		/// </summary>
		public void ViewFlagOff(int floor, Rect rect, int bit, int[] exceptModels) {
			for (int y = rect.y; y < rect.y + rect.height; y++) {
				for (int x = rect.x; x < rect.x + rect.width; x++) {
					var mc = GetMapChipAt(floor, x, y);
					if (mc == null) {
						continue;
					}
					bool except = false;
					foreach (int m in exceptModels) {
						if (mc.GetModelId() == m) {
							except = true;
						}
					}
					if (!except) {
						mc.view_ &= ~bit;
					}
				}
			}
		}

		/// <summary>
		/// Shows the platform that the area would get facing dir (until ClearOverwrite).
		/// </summary>
		public void PreviewExpandPlatform(int areaId, int floor, int dir) {
			ClearOverwrite(floor);
			var a = SearchExpandableArea(areaId, floor);
			if (a == null) {
				return;
			}
			var r = new Rect(a.rect_.x - a.rect_.width + 1, a.rect_.y - a.rect_.height + 1, a.rect_.width, a.rect_.height);
			int top = dir == 0 ? r.y + 1 : r.y;
			int chip = PlatformChip();
			for (int y = top; y < top + r.height - 1; y++) {
				for (int x = r.x; x < r.x + r.width; x++) {
					var mc = GetMapChipAt(floor, x, y);
					if (mc == null) {
						continue;
					}
					overwrites_.Add(new int[] { floor, x, y, mc.id_, mc.frame_ });
					mc.id_ = chip;
					mc.frame_ = 0;
				}
			}
		}

		public void ClearOverwrite(int floor) {
			for (int i = overwrites_.Size() - 1; i >= 0; i--) {
				int[] o = overwrites_.ElementAt(i);
				if (o[0] != floor) {
					continue;
				}
				var mc = GetMapChipAt(o[0], o[1], o[2]);
				mc.id_ = o[3];
				mc.frame_ = o[4];
				overwrites_.RemoveElementAt(i);
			}
		}

		// ---- platforms and floor areas ------------------------------------------------------

		public Platform GetPlatform(int platformNo) {
			foreach (Platform p in platforms_) {
				if (p.platformNo_ == platformNo) {
					return p;
				}
			}
			return null;
		}

		public Platform GetPlatformByRoute(int routeId) {
			foreach (Platform p in platforms_) {
				if (p.Route == routeId) {
					return p;
				}
			}
			return null;
		}

		public int GetRoutesNum() {
			int n = 0;
			foreach (Platform p in platforms_) {
				if (p.Route != -1) {
					n++;
				}
			}
			return n;
		}

		/// <summary>
		/// Customer rates (generation x gender) that the route of the platform brings.
		/// </summary>
		public int[][] GetRouteAffiniies(int platformNo) {
			var p = GetPlatform(platformNo);
			if (p == null || p.Route == -1) {
				return Lib.CreateDoubleArray<int>(3, 2, 0);
			}
			var route = apdat_.routeData_[p.Route];
			return route.GetCustomerRates(apdat_.GetGroundUnderAffinity(route));
		}

		public Platform SearchPlatform(int floor, int areaId) {
			foreach (Platform p in platforms_) {
				if (p.floor_ == floor && p.areaId_ == areaId) {
					return p;
				}
			}
			return null;
		}

		public ExpandableArea SearchFloorArea(int floor, int areaId) {
			foreach (ExpandableArea a in floorAreas_) {
				if (a.floor_ == floor && a.areaId_ == areaId) {
					return a;
				}
			}
			return null;
		}

		public ConstructArea SearchConstructArea(int areaType, int floor, int areaId, int dir) {
			foreach (ConstructArea c in constructAreas_) {
				if (c.areaType_ == areaType && c.floor_ == floor && c.areaId_ == areaId && c.dir_ == dir) {
					return c;
				}
			}
			return null;
		}

		public Platform LookUpPlatformInExpandableRect(MapChip chip) {
			foreach (Platform p in platforms_) {
				if (p.floor_ == chip.floor_ && p.LookUpDirInExpandableRect(chip.xi_, chip.yi_) != -1) {
					return p;
				}
			}
			return null;
		}

		public ExpandableArea LookUpFloorAreaInExpandableRect(MapChip chip) {
			foreach (ExpandableArea a in floorAreas_) {
				if (a.floor_ == chip.floor_ && a.LookUpDirInExpandableRect(chip.xi_, chip.yi_) != -1) {
					return a;
				}
			}
			return null;
		}

		private bool IsFreeCell(int floor, int x, int y) {
			var mc = GetMapChipAt(floor, x, y);
			// Only the side strips of the bands are taken by growing areas; the bands themselves
			// are bought whole.
			return mc != null && mc.landId_ == 0 && mc.building_ == null && mc.expandableAreaId_ != -1
				&& (x < AREA_RECTS[0].x || x >= AREA_RECTS[0].x + AREA_RECTS[0].width);
		}

		private bool IsFreeRect(int floor, Rect r) {
			if (r.width <= 0 || r.height <= 0) {
				return false;
			}
			for (int y = r.y; y < r.y + r.height; y++) {
				for (int x = r.x; x < r.x + r.width; x++) {
					if (!IsFreeCell(floor, x, y)) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// The strips beside the area that it can still take: sideways (into the side strips)
		/// for platforms, any way for floor areas.
		/// </summary>
		private void UpdateExpandableRects(ExpandableArea area) {
			var cur = area.RectLeftUpBase;
			var rects = new Rect[] {
				new Rect(cur.x, cur.y - SIDE_STRIP, cur.width, SIDE_STRIP),
				new Rect(cur.x + cur.width, cur.y, SIDE_STRIP, cur.height),
				new Rect(cur.x, cur.y + cur.height, cur.width, SIDE_STRIP),
				new Rect(cur.x - SIDE_STRIP, cur.y, SIDE_STRIP, cur.height),
			};
			for (int dir = 0; dir < 4; dir++) {
				var r = rects[dir];
				// Clip to the map less its outermost cells (GameForm draws a floor or platform chip's walls from all four neighbours).
				int x0 = System.Math.Max(r.x, 1), y0 = System.Math.Max(r.y, 1);
				int x1 = System.Math.Min(r.x + r.width, WIDTH - 1), y1 = System.Math.Min(r.y + r.height, HEIGHT - 1);
				r = new Rect(x0, y0, x1 - x0, y1 - y0);
				bool ok = (area.areaType_ == OccupyArea.LAND || dir == 1 || dir == 3) && IsFreeRect(area.floor_, r);
				if (area.areaType_ == OccupyArea.PLATFORM && ok) {
					// The track row beside must be free as well.
					var p = (Platform)area;
					int trackY = p.dir_ == 0 ? cur.y - 1 : cur.y + cur.height;
					ok = IsFreeRect(area.floor_, new Rect(r.x, trackY, r.width, 1));
				}
				area.expandableRects_[dir] = ok ? r : new Rect();
			}
		}

		private int CountExpandable(int floor) {
			int n = 0;
			foreach (Platform p in platforms_) {
				if (p.floor_ != floor) {
					continue;
				}
				for (int d = 0; d < 4; d++) {
					var r = p.expandableRects_[d];
					if (r.width > 0 && r.height > 0 && SearchConstructArea(OccupyArea.PLATFORM, floor, p.areaId_, d) == null) {
						n++;
					}
				}
			}
			foreach (ExpandableArea a in floorAreas_) {
				if (a.floor_ != floor) {
					continue;
				}
				for (int d = 0; d < 4; d++) {
					var r = a.expandableRects_[d];
					if (r.width > 0 && r.height > 0 && SearchConstructArea(OccupyArea.LAND, floor, a.areaId_, d) == null) {
						n++;
					}
				}
			}
			return n;
		}

		public int GetExpandableAreaNum() {
			int n = 0;
			for (int f = 0; f < floor_.Length; f++) {
				if (floor_[f].state_ == 2) {
					n += CountExpandable(f);
				}
			}
			return n;
		}

		public int GetExpandableAreaNum(int floor) {
			return CountExpandable(floor);
		}

		// ---- constructions ----------------------------------------------------------------

		/// <summary>
		/// Starts building a platform on the area: x, y is its down-right cell; the track takes
		/// the rest of the area.
		/// </summary>
		public ConstructArea AddPlatform(int areaId, int floor, int x, int y, int width, int height, int dir) {
			ClearOverwrite(floor);
			UseArea(areaId, floor);
			addPlatformCount_++;
			var c = new ConstructArea(0, OccupyArea.PLATFORM, areaId, floor, dir, x - width + 1, y - height + 1, width, height);
			constructAreas_.Add(c);
			return c;
		}

		/// <summary>
		/// Starts building a floor area on the whole band.
		/// </summary>
		public ConstructArea AddFloorArea(int areaId, int floor) {
			var r = AREA_RECTS[main.AppData.Clamp(areaId, 0, AREA_RECTS.Length - 1)];
			UseArea(areaId, floor);
			ViewFlagOff(floor, r, 1, new int[0]);
			addFloorAreaCount_++;
			var c = new ConstructArea(0, OccupyArea.LAND, areaId, floor, 0, r.x, r.y, r.width, r.height);
			constructAreas_.Add(c);
			return c;
		}

		/// <summary>
		/// Starts growing a platform or floor area into its expandable rect toward dir.
		/// </summary>
		public ConstructArea ExpandArea(ExpandableArea area, int dir) {
			if (dir < 0 || dir >= 4) {
				return null;
			}
			var r = area.expandableRects_[dir];
			if (r.width <= 0 || r.height <= 0 || SearchConstructArea(area.areaType_, area.floor_, area.areaId_, dir) != null) {
				return null;
			}
			expandCount_++;
			var c = new ConstructArea(1, area.areaType_, area.areaId_, area.floor_, dir, new Rect(r.x, r.y, r.width, r.height), area);
			constructAreas_.Add(c);
			return c;
		}

		public void UpdateExpandConstruct() {
			for (int i = constructAreas_.Size() - 1; i >= 0; i--) {
				var c = constructAreas_.ElementAt(i);
				c.frame_++;
				if (c.frame_ >= CONSTRUCT_FRAME) {
					CompleteConstruct(c);
				}
			}
		}

		/// <summary>
		/// Finishes the construction at once (paid speed-up).
		/// </summary>
		public void CompleteExpandConstruct(int areaType, int floor, int areaId, int dir) {
			var c = SearchConstructArea(areaType, floor, areaId, dir);
			if (c != null) {
				CompleteConstruct(c);
			}
		}

		private void CompleteConstruct(ConstructArea c) {
			constructAreas_.Remove(c);
			var r = c.rect_;
			if (c.type_ == 0) {
				if (c.areaType_ == OccupyArea.PLATFORM) {
					var p = MakePlatform(c.areaId_, c.floor_, r, c.dir_);
					UpdateExpandableRects(p);
				} else {
					OpenLand(c.floor_, r);
					var a = new ExpandableArea(OccupyArea.LAND, c.areaId_, c.floor_, r.x + r.width - 1, r.y + r.height - 1, r.width, r.height);
					floorAreas_.Add(a);
					UpdateExpandableRects(a);
				}
			} else {
				var area = c.expandableArea_;
				if (area == null) {
					area = c.areaType_ == OccupyArea.PLATFORM ? SearchPlatform(c.floor_, c.areaId_) : SearchFloorArea(c.floor_, c.areaId_);
				}
				if (area != null) {
					if (c.areaType_ == OccupyArea.PLATFORM) {
						var p = (Platform)area;
						int chip = PlatformChip();
						for (int y = r.y; y < r.y + r.height; y++) {
							for (int x = r.x; x < r.x + r.width; x++) {
								var mc = GetMapChipAt(c.floor_, x, y);
								mc.id_ = chip;
								mc.frame_ = 0;
								mc.landId_ = LAND_STATION;
								mc.view_ &= ~1;
							}
						}
					} else {
						OpenLand(c.floor_, r);
					}
					area.Expand(c.dir_);
				}
			}
			foreach (Platform p in platforms_) {
				UpdateExpandableRects(p);
			}
			foreach (ExpandableArea a in floorAreas_) {
				UpdateExpandableRects(a);
			}
			UpdateViewRange();
		}

		// ---- buildings ---------------------------------------------------------------------

		private static bool IsChipModel(ChipModel model) {
			return model.type_ == ModelType.FLOOR || model.type_ == ModelType.HIDE || model.Check(64) || model.Check(128) || model.Check(16384);
		}

		/// <summary>
		/// Places a model with its down-right cell at (xi, yi). Floor-like models only change the
		/// cells; others make a building over the footprint (width and height swap for frames
		/// facing 1 or 3) that is built over the model's build time unless it is moved there
		/// (isReplace).
		/// </summary>
		public Building Build(int modelId, int floor, int xi, int yi, bool isBuildFromStock, int frame, bool isReplace, bool updateBonus) {
			var model = apdat_.chipModels_[modelId];
			int w = model.sizeWidth_;
			int h = model.sizeHeight_;
			int dir = model.type_ == ModelType.STAIR ? frame / 2 : frame;
			if (dir == 1 || dir == 3) {
				w = model.sizeHeight_;
				h = model.sizeWidth_;
			}
			w = System.Math.Max(w, 1);
			h = System.Math.Max(h, 1);
			var root = GetMapChipAt(floor, xi, yi);
			if (root == null) {
				return null;
			}
			if (IsChipModel(model)) {
				for (int y = yi - h + 1; y <= yi; y++) {
					for (int x = xi - w + 1; x <= xi; x++) {
						var mc = GetMapChipAt(floor, x, y);
						if (mc == null) {
							continue;
						}
						mc.id_ = modelId;
						mc.frame_ = frame;
						if (model.type_ == ModelType.FLOOR) {
							mc.landId_ = LAND_STATION;
						}
					}
				}
				return null;
			}
			buildCount_++;
			var b = new Building(model, root, frame, buildCount_);
			if (isReplace) {
				b.buildWait_ = 0;
				b.buildMaxWait_ = 0;
			}
			b.mapchips_ = new MapChip[h][];
			for (int y = yi - h + 1; y <= yi; y++) {
				b.mapchips_[y - (yi - h + 1)] = new MapChip[w];
				for (int x = xi - w + 1; x <= xi; x++) {
					var mc = GetMapChipAt(floor, x, y);
					b.mapchips_[y - (yi - h + 1)][x - (xi - w + 1)] = mc;
					if (mc == null) {
						continue;
					}
					mc.building_ = b;
					if (mc.landId_ == 0) {
						mc.landId_ = LAND_STATION;
					}
				}
			}
			AddBuilding(b);
			if (model.type_ == ModelType.STAIR && frame % 2 == 0) {
				RegisterStair(b);
			}
			if (model.type_ == ModelType.ELEVATOR) {
				foreach (Elevator e in elevators_) {
					if (e.GetXi() == xi && e.GetYi() == yi) {
						b.elevator_ = e;
					}
				}
			}
			if (updateBonus) {
				root.UpdateAroundBonusParam();
				if (model.GetParam((int)ChipModel.PARAM.Fare) > 0) {
					updatesFareRangeBuildings_.Add(b);
				}
			}
			return b;
		}

		private void AddBuilding(Building b) {
			buildings_.Add(b);
			switch (b.model_.type_) {
				case ModelType.ENTER_WICKET: enterWickets_.Add(b); break;
				case ModelType.EXIT_WICKET: exitWickets_.Add(b); break;
				case ModelType.TICKET_MACHINE: ticketMachines_.Add(b); break;
				default:
					if (b.model_.Check(512)) {
						facilities_.Add(b);
					}
					break;
			}
		}

		private Building TakeBuildingAway(MapChip parent) {
			var b = parent.building_;
			if (b == null) {
				return null;
			}
			buildings_.Remove(b);
			facilities_.Remove(b);
			enterWickets_.Remove(b);
			exitWickets_.Remove(b);
			ticketMachines_.Remove(b);
			invalidBuildings_.Remove(b);
			foreach (var row in b.mapchips_) {
				foreach (var mc in row) {
					if (mc != null && mc.building_ == b) {
						mc.building_ = null;
						mc.PopUnderStack();
					}
				}
			}
			// Whoever was on the way to it or inside goes elsewhere.
			foreach (Human h in allHumans_) {
				if (h.building_ == b || (h.targetFloor_ == parent.floor_ && h.targetModel_ == b.model_ && GetMapChipAt(h.targetFloor_, h.targetXi_, h.targetYi_).building_ == null)) {
					if (h.building_ == b) {
						h.building_ = null;
						h.BitOff(Human.HIDDEN);
					}
					h.ClearTarget();
					h.ClearQueue();
					h.ClearScript();
					h.GoToNextFacility(parent);
				}
			}
			if (b.model_.GetParam((int)ChipModel.PARAM.Fare) > 0) {
				updatesFareRangeBuildings_.Add(b);
			}
			return b;
		}

		/// <summary>
		/// Removes the building whose root is parent; the ground it covered comes back.
		/// </summary>
		public void Destruct(MapChip parent, bool isRemoveFromMap) {
			var model = parent.GetModel();
			var b = TakeBuildingAway(parent);
			if (b == null) {
				return;
			}
			var around = GetAroundBuildings(parent.floor_, parent.xi_, parent.yi_, model.sizeWidth_, model.sizeHeight_, 2, false, -1, null);
			foreach (Building n in around) {
				n.isInvalidAroundParams_ = true;
				if (!invalidBuildings_.Contains(n)) {
					invalidBuildings_.Add(n);
				}
			}
		}

		/// <summary>
		/// Removes a stair: its lower part at parent and its upper part on the floor above.
		/// </summary>
		public void DestructStair(MapChip parent, bool isRemoveFromMap) {
			Stair stair = null;
			foreach (Stair s in stairs_) {
				if (s.building_ == parent.building_ || s.upStairEndChip_.building_ == parent.building_) {
					stair = s;
				}
			}
			if (stair == null) {
				Destruct(parent, isRemoveFromMap);
				return;
			}
			stairs_.Remove(stair);
			foreach (Human h in allHumans_) {
				foreach (StairNode sn in h.stairRoute_) {
					if (sn.stair_ == stair) {
						h.ClearTarget();
						h.ClearScript();
						h.GoToNextFacility(null);
						break;
					}
				}
			}
			var upper = stair.upStairEndChip_.GetParent();
			Destruct(stair.downStairEndChip_, isRemoveFromMap);
			if (upper.building_ != null && upper.GetModelType() == ModelType.STAIR) {
				Destruct(upper, isRemoveFromMap);
			}
		}

		/// <summary>
		/// Removes the whole elevator shaft at parent's cell on every floor.
		/// </summary>
		public void DestructElevator(MapChip parent) {
			Elevator elevator = null;
			foreach (Elevator e in elevators_) {
				if (e.GetXi() == parent.xi_ && e.GetYi() == parent.yi_) {
					elevator = e;
				}
			}
			if (elevator != null) {
				elevators_.Remove(elevator);
				elevator.DestructEnd();
			}
			for (int f = 0; f < floor_.Length; f++) {
				var mc = GetMapChipAt(f, parent.xi_, parent.yi_);
				if (mc != null && mc.building_ != null && mc.GetModelType() == ModelType.ELEVATOR) {
					var b = mc.building_;
					for (int i = stairs_.Size() - 1; i >= 0; i--) {
						if (stairs_.ElementAt(i).building_ == b) {
							stairs_.RemoveElementAt(i);
						}
					}
					TakeBuildingAway(mc.GetParent());
				}
			}
		}

		/// <summary>
		/// Enters a way between the building's floor and the one above.
		/// </summary>
		public void RegisterStair(Building b) {
			if (b == null) {
				return;
			}
			foreach (Stair s in stairs_) {
				if (s.building_ == b) {
					return;
				}
			}
			if (b.mapchip_.floor_ + 1 >= floor_.Length) {
				return;
			}
			stairs_.Add(new Stair(this, b));
		}

		public void RegisterElevator(int floor, int xi, int yi) {
			var e = new Elevator(this, floor, xi, yi);
			elevators_.Add(e);
			for (int f = 0; f < floor_.Length; f++) {
				var mc = GetMapChipAt(f, xi, yi);
				if (mc != null && mc.building_ != null && mc.GetModelType() == ModelType.ELEVATOR) {
					mc.building_.elevator_ = e;
				}
			}
		}

		private bool IsShaft(Elevator e, int floor) {
			var mc = GetMapChipAt(floor, e.GetXi(), e.GetYi());
			return mc != null && mc.building_ != null && mc.GetModelType() == ModelType.ELEVATOR;
		}

		public int GetElevatorFloorMin(Elevator e) {
			int f = e.GetBaseFloor();
			while (f - 1 >= 0 && IsShaft(e, f - 1)) {
				f--;
			}
			return f;
		}

		public int GetElevatorFloorMax(Elevator e) {
			int f = e.GetBaseFloor();
			while (f + 1 < floor_.Length && IsShaft(e, f + 1)) {
				f++;
			}
			return f;
		}

		public void UpdateElevators() {
			foreach (Elevator e in elevators_) {
				e.Update();
			}
		}

		/// <summary>
		/// Requests again the floors of everyone still waiting at the shaft, so nobody who
		/// missed the doors is left behind.
		/// </summary>
		private void RequestWaiting(Elevator e) {
			foreach (Human h in allHumans_) {
				if (h.queueing_ && h.queueXi_ == e.GetXi() && h.queueYi_ == e.GetYi() && h.floor_ != e.GetCurrentFloor()) {
					e.OnRequest(h.floor_);
				}
			}
		}

		public void OnElevatorArrived(Elevator e) {
			RequestWaiting(e);
		}

		public void OnElevatorClosed(Elevator e) {
			RequestWaiting(e);
		}

		/// <summary>
		/// Buildings within range cells around a footprint (down-right at xi, yi), optionally only
		/// on one land and only among candidates; the building at (xi, yi) itself is left out.
		/// </summary>
		public Vector<Building> GetAroundBuildings(int floor, int xi, int yi, int width, int height, int range, bool sameLand, int landId, Vector<Building> candidates) {
			var result = new Vector<Building>();
			var self = GetMapChipAt(floor, xi, yi);
			var selfBuilding = self == null ? null : self.building_;
			for (int y = yi - height + 1 - range; y <= yi + range; y++) {
				for (int x = xi - width + 1 - range; x <= xi + range; x++) {
					var mc = GetMapChipAt(floor, x, y);
					if (mc == null || mc.building_ == null || mc.building_ == selfBuilding) {
						continue;
					}
					var b = mc.building_;
					if (result.Contains(b)) {
						continue;
					}
					if (sameLand && landId != -1 && b.mapchip_.landId_ != landId) {
						continue;
					}
					if (candidates != null && !candidates.Contains(b)) {
						continue;
					}
					result.Add(b);
				}
			}
			return result;
		}

		/// <summary>
		/// The cells in a ring range wide around a footprint (optionally of one land).
		/// </summary>
		public Vector<MapChip> GetAroundMapChips(int floor, int xi, int yi, int width, int height, int range, int landId) {
			var result = new Vector<MapChip>();
			for (int y = yi - height + 1 - range; y <= yi + range; y++) {
				for (int x = xi - width + 1 - range; x <= xi + range; x++) {
					if (x > xi - width && x <= xi && y > yi - height && y <= yi) {
						continue;
					}
					var mc = GetMapChipAt(floor, x, y);
					if (mc == null || (landId != -1 && mc.landId_ != landId)) {
						continue;
					}
					result.Add(mc);
				}
			}
			return result;
		}

		public Vector<Building> GetConnectedFacilities(MapChip mc) {
			return facilities_.Where(b => b.mapchip_.landId_ == mc.landId_);
		}

		public Vector<Platform> GetConnectedPlatforms(MapChip mc) {
			return platforms_.Where(p => {
				var c = GetMapChipAt(p.floor_, p.xi_, p.yi_);
				return c != null && c.landId_ == mc.landId_;
			});
		}

		public void SubBuildingsItemTime(int time) {
			foreach (Building b in buildings_) {
				b.SubItemTime(time);
			}
		}

		/// <summary>
		/// People on the map now; the most ever is kept in the save.
		/// </summary>
		public int TotalCustomers() {
			int n = allHumans_.Size();
			int key = (int)SaveData.INT.PassengerNum;
			if (n > apdat_.save_.ints[key]) {
				apdat_.save_.ints[key] = n;
			}
			return n;
		}

		/// <summary>
		/// The station's fare range (the fares of its open buildings); each rise since the last call
		/// is returned as { rise, new range }, null when nothing changed.
		/// </summary>
		public Vector<int[]> UpdateFareRange() {
			updatesFareRangeBuildings_.RemoveAllElements();
			int range = 0;
			foreach (Building b in buildings_) {
				if (!b.IsConstructing() && !b.IsWanted()) {
					range += b.GetFare();
				}
			}
			if (range == fareRange_) {
				return null;
			}
			var result = new Vector<int[]>();
			if (range > fareRange_) {
				result.Add(new int[] { range - fareRange_, range });
			}
			fareRange_ = range;
			return result;
		}

		// ---- save --------------------------------------------------------------------------

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, dataId_);
			StreamUtil.WriteInt(stream, floor_.Length);
			foreach (var f in floor_) {
				StreamUtil.WriteInt(stream, f.state_);
				StreamUtil.WriteInt(stream, f.openedAreasNum_);
				foreach (var row in f.mapchips_) {
					foreach (var mc in row) {
						mc.Serialize(stream);
					}
				}
			}
			StreamUtil.WriteInt(stream, buildings_.Size());
			foreach (Building b in buildings_) {
				b.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, platforms_.Size());
			foreach (Platform p in platforms_) {
				p.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, floorAreas_.Size());
			foreach (ExpandableArea a in floorAreas_) {
				a.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, expandableAreas_.Size());
			foreach (Area a in expandableAreas_) {
				a.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, expandedAreas_.Size());
			foreach (int[] e in expandedAreas_) {
				StreamUtil.WriteInt(stream, e[0]);
				StreamUtil.WriteInt(stream, e[1]);
			}
			StreamUtil.WriteInt(stream, constructAreas_.Size());
			foreach (ConstructArea c in constructAreas_) {
				c.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, elevators_.Size());
			foreach (Elevator e in elevators_) {
				e.Serialize(stream);
			}
			StreamUtil.WriteInt(stream, buildCount_);
			StreamUtil.WriteInt(stream, addPlatformCount_);
			StreamUtil.WriteInt(stream, addFloorAreaCount_);
			StreamUtil.WriteInt(stream, expandCount_);
			StreamUtil.WriteInt(stream, floorAddCount_);
			StreamUtil.WriteInt(stream, fareRange_);
			StreamUtil.WriteInt(stream, entranceLevel_);
			StreamUtil.WriteInt(stream, backgroundLevel_);
		}

		/// <summary>
		/// Reads a map written by Serialize over this one (made for the same map data); humans
		/// are not saved and start anew.
		/// </summary>
		public void Deserialize(InputStream stream) {
			dataId_ = StreamUtil.ReadInt(stream);
			int n = StreamUtil.ReadInt(stream);
			CreateFloorsFor(n);
			foreach (var f in floor_) {
				f.state_ = StreamUtil.ReadInt(stream);
				f.openedAreasNum_ = StreamUtil.ReadInt(stream);
				foreach (var row in f.mapchips_) {
					foreach (var mc in row) {
						mc.Deserialize(stream);
					}
				}
			}
			allHumans_.RemoveAllElements();
			buildings_.RemoveAllElements();
			facilities_.RemoveAllElements();
			enterWickets_.RemoveAllElements();
			exitWickets_.RemoveAllElements();
			ticketMachines_.RemoveAllElements();
			invalidBuildings_.RemoveAllElements();
			updatesFareRangeBuildings_.RemoveAllElements();
			stairs_.RemoveAllElements();
			elevators_.RemoveAllElements();
			overwrites_.RemoveAllElements();
			int nb = StreamUtil.ReadInt(stream);
			for (int i = 0; i < nb; i++) {
				int modelId = StreamUtil.ReadInt(stream);
				int floor = StreamUtil.ReadInt(stream);
				int xi = StreamUtil.ReadInt(stream);
				int yi = StreamUtil.ReadInt(stream);
				var model = apdat_.chipModels_[modelId];
				var root = floor_[floor].mapchips_[yi][xi];
				var b = new Building(model, root, 0, 0);
				b.Deserialize(stream);
				int dir = model.type_ == ModelType.STAIR ? b.frame_ / 2 : b.frame_;
				int w = System.Math.Max(dir == 1 || dir == 3 ? model.sizeHeight_ : model.sizeWidth_, 1);
				int h = System.Math.Max(dir == 1 || dir == 3 ? model.sizeWidth_ : model.sizeHeight_, 1);
				b.mapchips_ = new MapChip[h][];
				for (int y = yi - h + 1; y <= yi; y++) {
					b.mapchips_[y - (yi - h + 1)] = new MapChip[w];
					for (int x = xi - w + 1; x <= xi; x++) {
						var mc = GetMapChipAt(floor, x, y);
						b.mapchips_[y - (yi - h + 1)][x - (xi - w + 1)] = mc;
						if (mc != null) {
							mc.building_ = b;
						}
					}
				}
				AddBuilding(b);
				invalidBuildings_.Add(b);
			}
			foreach (Building b in buildings_) {
				if (b.model_.type_ == ModelType.STAIR && b.frame_ % 2 == 0) {
					RegisterStair(b);
				}
			}
			platforms_.RemoveAllElements();
			int np = StreamUtil.ReadInt(stream);
			for (int i = 0; i < np; i++) {
				var p = new Platform();
				p.Deserialize(stream);
				platforms_.Add(p);
			}
			floorAreas_.RemoveAllElements();
			int nf = StreamUtil.ReadInt(stream);
			for (int i = 0; i < nf; i++) {
				var a = new ExpandableArea(OccupyArea.LAND);
				a.Deserialize(stream);
				floorAreas_.Add(a);
			}
			expandableAreas_.RemoveAllElements();
			int na = StreamUtil.ReadInt(stream);
			for (int i = 0; i < na; i++) {
				var a = new Area();
				a.Deserialize(stream);
				expandableAreas_.Add(a);
			}
			expandedAreas_.RemoveAllElements();
			int ne = StreamUtil.ReadInt(stream);
			for (int i = 0; i < ne; i++) {
				int id = StreamUtil.ReadInt(stream);
				int floor = StreamUtil.ReadInt(stream);
				expandedAreas_.Add(new int[] { id, floor });
			}
			constructAreas_.RemoveAllElements();
			int nc = StreamUtil.ReadInt(stream);
			for (int i = 0; i < nc; i++) {
				var c = new ConstructArea();
				c.Deserialize(stream);
				constructAreas_.Add(c);
			}
			foreach (ConstructArea c in constructAreas_) {
				c.RestoreExpandableArea(this);
			}
			int nel = StreamUtil.ReadInt(stream);
			for (int i = 0; i < nel; i++) {
				var e = new Elevator(this);
				e.Deserialize(stream);
				elevators_.Add(e);
				for (int f = 0; f < floor_.Length; f++) {
					var mc = GetMapChipAt(f, e.GetXi(), e.GetYi());
					if (mc != null && mc.building_ != null && mc.GetModelType() == ModelType.ELEVATOR) {
						mc.building_.elevator_ = e;
						if (f == e.GetBaseFloor()) {
							RegisterStair(mc.building_);
						}
					}
				}
			}
			buildCount_ = StreamUtil.ReadInt(stream);
			addPlatformCount_ = StreamUtil.ReadInt(stream);
			addFloorAreaCount_ = StreamUtil.ReadInt(stream);
			expandCount_ = StreamUtil.ReadInt(stream);
			floorAddCount_ = StreamUtil.ReadInt(stream);
			fareRange_ = StreamUtil.ReadInt(stream);
			entranceLevel_ = StreamUtil.ReadInt(stream);
			backgroundLevel_ = StreamUtil.ReadInt(stream);
			humanAppearChips_.RemoveAllElements();
			int g = GetGroundFloorIndex();
			var concourse = AREA_RECTS[CONCOURSE_AREA];
			for (int y = concourse.y + 1; y <= concourse.y + 2; y++) {
				humanAppearChips_.Add(floor_[g].mapchips_[y][0]);
				humanAppearChips_.Add(floor_[g].mapchips_[y][WIDTH - 1]);
			}
			UpdateViewRange();
		}

		private void CreateFloorsFor(int n) {
			if (floor_ != null && floor_.Length == n) {
				return;
			}
			floor_ = new Floor[n];
			for (int f = 0; f < n; f++) {
				floor_[f] = new Floor(f);
				floor_[f].mapchips_ = new MapChip[HEIGHT][];
				for (int y = 0; y < HEIGHT; y++) {
					floor_[f].mapchips_[y] = new MapChip[WIDTH];
					for (int x = 0; x < WIDTH; x++) {
						floor_[f].mapchips_[y][x] = new MapChip(this, f, x, y, apdat_.hideChip_);
					}
				}
			}
		}
	}
}
