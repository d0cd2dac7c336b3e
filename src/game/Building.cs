using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// A building placed on the map. Its root cell (mapchip_) is the down-right cell of the
	/// footprint. It may be under construction (buildWait_ counts down), wanted (a facility whose
	/// model takes a trader and has none yet: traders apply over time and one is chosen), keep a
	/// stock that visitors use up, collect a reward from visitors (model.rewardType_: 1 usage
	/// fee, 2 points, 4 population) and hold attached and equipped items.
	/// </summary>
	public class Building {
		public const int FLAG_BAD_STREET = 1;
		public const int FLAG_BAD_LOCATION = 2;
		/// <summary>Frames a wanted building waits between trader applications.</summary>
		private const int APPLY_FRAME = 600;
		private const int APPLY_MAX = 3;
		private const int REWARD_SHOW_FRAME = 15;
		private const int BAD_STREET_RATE = 90;
		private const int BAD_LOCATION_RATE = 30;

		private static main.AppData apdat_;

		public ChipModel model_;
		public MapChip mapchip_;
		/// <summary>The footprint's cells, [row][column], the root last.</summary>
		public MapChip[][] mapchips_;
		public int frame_;
		public int flag_;
		public int buildNo_;
		public int buildWait_;
		public int buildMaxWait_;
		public TraderData trader_;
		public Vector<int> appliedTraders_;
		public int applyFrame_;
		public int stock_;
		public int present_;
		public int sebFrame_;
		public int eventCornerChara_;
		public Elevator elevator_;
		public int sx_;
		public int sy_;
		public int[] equipmentSlots_;
		private int attachedItem_;
		private int attachedItemTime_;
		private int rewardType_;
		private int rewardNum_;
		private int rewardValue_;
		private int rewardFrame_;
		private int visitorCount_;
		private Vector<int> visitingHumans_;
		public Vector<int[]> affinityList_;
		public Vector<int> aroundParamUpChips_;
		public bool isInvalidAroundParams_;

		static Building() {
			apdat_ = main.AppData.GetInstance();
		}

		public Building(ChipModel model, MapChip mapchip, int frame, int buildNo) {
			model_ = model;
			mapchip_ = mapchip;
			mapchips_ = new MapChip[][] { new MapChip[] { mapchip } };
			frame_ = frame;
			buildNo_ = buildNo;
			flag_ = 0;
			trader_ = null;
			appliedTraders_ = new Vector<int>();
			applyFrame_ = -1;
			present_ = -1;
			sebFrame_ = -1;
			eventCornerChara_ = 0;
			// The facility info (SubForm 18) draws ten slots, the model's equipment count of them open.
			equipmentSlots_ = Lib.CreateIntArray(10, -1);
			attachedItem_ = -1;
			attachedItemTime_ = 0;
			rewardType_ = model.rewardType_;
			visitingHumans_ = new Vector<int>();
			affinityList_ = new Vector<int[]>();
			aroundParamUpChips_ = new Vector<int>();
			isInvalidAroundParams_ = true;
			stock_ = GetStockMax();
			if (IsWantedModel()) {
				applyFrame_ = 0;
			} else {
				buildWait_ = model.buildWait_;
				buildMaxWait_ = model.buildWait_;
			}
			UpdatePosition();
		}

		public void UpdatePosition() {
			if (mapchip_ == null) {
				return;
			}
			var c = mapchip_.GetCenter();
			sx_ = c[0];
			sy_ = c[1];
		}

		public bool Check(int flag) {
			return BitUtil.Check(flag_, flag);
		}

		public int GetBuildNo() {
			return buildNo_;
		}

		// ---- construction and tenants ------------------------------------------------------

		private bool IsWantedModel() {
			return model_.traderType_ > 0;
		}

		public bool IsConstructing() {
			return buildWait_ > 0;
		}

		/// <summary>
		/// A facility that takes a trader and has none yet.
		/// </summary>
		public bool IsWanted() {
			return IsWantedModel() && trader_ == null;
		}

		public int GetAppliedNum() {
			return appliedTraders_.Size();
		}

		public int GetWantedProgressRate() {
			if (applyFrame_ < 0) {
				return 0;
			}
			return applyFrame_ * 100 / APPLY_FRAME;
		}

		/// <summary>
		/// One trader of the model's trader type, not yet applied, applies.
		/// </summary>
		private void ApplyTrader() {
			var candidates = new Vector<int>();
			foreach (TraderData t in apdat_.traders_) {
				if (t.type_ == model_.traderType_ && !appliedTraders_.Contains(t.id_)) {
					candidates.Add(t.id_);
				}
			}
			if (candidates.IsEmpty()) {
				return;
			}
			appliedTraders_.Add(candidates.ElementAt(Lib.Random(candidates.Size())));
		}

		public int GetTradersParam(int index) {
			if (trader_ == null || trader_.params_ == null || index >= trader_.params_.Length) {
				return 0;
			}
			return trader_.params_[index];
		}

		public void Update() {
			ForgetGoneVisitors();
			if (IsWanted()) {
				if (applyFrame_ >= 0 && GetAppliedNum() < APPLY_MAX) {
					applyFrame_++;
					if (applyFrame_ >= APPLY_FRAME) {
						ApplyTrader();
						applyFrame_ = GetAppliedNum() < APPLY_MAX ? 0 : -1;
					}
				}
				return;
			}
			applyFrame_ = -1;
			if (buildWait_ > 0) {
				buildWait_--;
				if (buildWait_ == 0) {
					OnConstructed();
				}
				return;
			}
			if (rewardFrame_ < REWARD_SHOW_FRAME) {
				rewardFrame_++;
				if (rewardFrame_ >= REWARD_SHOW_FRAME) {
					rewardValue_ = 0;
				}
			}
		}

		private void OnConstructed() {
			stock_ = GetStockMax();
			isInvalidAroundParams_ = true;
			if (!mapchip_.map_.invalidBuildings_.Contains(this)) {
				mapchip_.map_.invalidBuildings_.Add(this);
			}
			// Open, its fare counts in the station's fare range (GameForm updates it).
			if (model_.GetParam((int)ChipModel.PARAM.Fare) > 0) {
				mapchip_.map_.updatesFareRangeBuildings_.Add(this);
			}
		}

		// ---- parameters ----------------------------------------------------------------------

		public bool IsRent() {
			return model_.GetRent() > 0;
		}

		/// <summary>
		/// Bonus percent on one parameter (ChipModel.PARAM order: quality, stock, charge, fare,
		/// equipment, rent) from equipment, affinities, neighbours, the trader, and the bad street
		/// and bad location penalties.
		/// </summary>
		private int GetBonusRate(int index) {
			int rate = 0;
			if (index != 1) {
				rate += GetEquipmentParam(index);
			}
			foreach (int[] a in affinityList_) {
				var data = apdat_.affinityData_[a[0]];
				if (data.effectType_ == index) {
					rate += a[1];
				}
			}
			foreach (int m in aroundParamUpChips_) {
				rate += apdat_.chipModels_[m].aroundParams_[index];
			}
			if (index != 1) {
				rate += GetTradersParam(index);
			}
			if (Check(FLAG_BAD_STREET) && index != 3 && index != 4) {
				rate -= BAD_STREET_RATE;
			}
			if (Check(FLAG_BAD_LOCATION) && index != 1 && index != 4) {
				rate -= BAD_LOCATION_RATE;
			}
			return rate;
		}

		private int ApplyRate(int value, int index) {
			return main.AppData.ClampMin(value * (100 + GetBonusRate(index)) / 100, 0);
		}

		public int GetQuality() {
			return ApplyRate(model_.GetQuality(), (int)ChipModel.PARAM.Quality) + GetSeasonBonus();
		}

		public int GetStockMax() {
			int max = model_.GetStockMax();
			if (max <= 0) {
				return 0;
			}
			return max + GetEquipmentParam((int)ChipModel.PARAM.Stock) + GetTradersParam((int)ChipModel.PARAM.Stock);
		}

		public int GetCharge() {
			return ApplyRate(model_.GetParam((int)ChipModel.PARAM.Charge), (int)ChipModel.PARAM.Charge);
		}

		public int GetFare() {
			return ApplyRate(model_.GetParam((int)ChipModel.PARAM.Fare), (int)ChipModel.PARAM.Fare);
		}

		public int GetRent() {
			if (!IsRent()) {
				return 0;
			}
			return ApplyRate(model_.GetRent(), (int)ChipModel.PARAM.Rent);
		}

		public int GetEquipmentMax() {
			return main.AppData.Clamp(model_.GetEquipmentMax(), 0, equipmentSlots_.Length);
		}

		public int GetAttributeValue() {
			return GetMapAttributeValue();
		}

		/// <summary>
		/// The map's value for this facility's attribute.
		/// </summary>
		public int GetMapAttributeValue() {
			return mapchip_.map_.GetAttributeValue(model_.attribute_);
		}

		/// <summary>
		/// The season bonus on quality while the season's bonus applies to this kind of reward.
		/// </summary>
		public int GetSeasonBonus() {
			int type = model_.rewardType_;
			if (type < 0 || type >= main.AppData.REWARD_SEASON_BONUS_TYPES.Length) {
				return 0;
			}
			SeasonBonusData sb = apdat_.SearchSeasonBonus(apdat_.save_.ints[(int)SaveData.INT.Season], main.AppData.REWARD_SEASON_BONUS_TYPES[type]);
			if (sb == null) {
				return 0;
			}
			return main.AppData.ClampMin(sb.value_ - 100, 0);
		}

		/// <summary>
		/// Recomputes affinities with the buildings around, the neighbours that raise params, and
		/// the bad street / bad location flags (the good location is looked for range / 10 + 1
		/// cells around).
		/// </summary>
		public void UpdateBonusParams(bool around, bool affinity, int range) {
			isInvalidAroundParams_ = false;
			var map = mapchip_.map_;
			var mc = mapchip_;
			var neighbors = map.GetAroundBuildings(mc.floor_, mc.xi_, mc.yi_, model_.sizeWidth_, model_.sizeHeight_, 2, false, -1, null);
			if (affinity) {
				affinityList_.RemoveAllElements();
				for (int i = 0; i < apdat_.affinityData_.Length; i++) {
					var data = apdat_.affinityData_[i];
					if (data.chipModel1_ != model_.id_) {
						continue;
					}
					foreach (Building b in neighbors) {
						if (b != this && b.model_.id_ == data.chipModel2_) {
							affinityList_.Add(new int[] { i, data.value_ });
							break;
						}
					}
				}
			}
			if (around) {
				aroundParamUpChips_.RemoveAllElements();
				foreach (Building b in neighbors) {
					if (b != this && b.model_.IsAroundParamUp() && !aroundParamUpChips_.Contains(b.model_.id_)) {
						aroundParamUpChips_.Add(b.model_.id_);
					}
				}
			}
			// A facility with no floor or platform beside it stands on a bad street where few
			// can reach it; one away from its good location (0 the platforms, 1 the concourse
			// floor) within range is badly placed.
			flag_ = 0;
			if (model_.Check(512)) {
				var beside = map.GetAroundMapChips(mc.floor_, mc.xi_, mc.yi_, model_.sizeWidth_, model_.sizeHeight_, 1, -1);
				bool street = false;
				foreach (MapChip c in beside) {
					int t = c.GetModelType(false);
					if (c.building_ == null && (t == ModelType.FLOOR || t == ModelType.PLATFORM)) {
						street = true;
						break;
					}
				}
				if (!street) {
					flag_ |= FLAG_BAD_STREET;
				}
				var chips = map.GetAroundMapChips(mc.floor_, mc.xi_, mc.yi_, model_.sizeWidth_, model_.sizeHeight_, range / 10 + 1, -1);
				bool good = false;
				foreach (MapChip c in chips) {
					int t = c.GetModelType(false);
					if ((model_.goodLocation_ == 0 && t == ModelType.PLATFORM) || (model_.goodLocation_ != 0 && t == ModelType.FLOOR)) {
						good = true;
						break;
					}
				}
				if (!good) {
					flag_ |= FLAG_BAD_LOCATION;
				}
			}
		}

		// ---- stock -------------------------------------------------------------------------

		public int GetStock() {
			return stock_;
		}

		public void AddStock(int num) {
			stock_ = main.AppData.Clamp(stock_ + num, 0, GetStockMax());
		}

		public void FillStock() {
			stock_ = GetStockMax();
		}

		public bool IsStockEmpty() {
			return GetStockMax() > 0 && stock_ <= 0;
		}

		/// <summary>
		/// An attached stock-infinity item keeps the stock from going down.
		/// </summary>
		public void UseStock() {
			if (GetStockMax() <= 0) {
				return;
			}
			var item = GetAttachedItem();
			if (item != null && item.type_ == ItemData.TYPE_STOCK_INFINITY) {
				return;
			}
			stock_ = main.AppData.ClampMin(stock_ - 1, 0);
			if (stock_ == 0) {
				CreateNoStockFukidashi();
			}
		}

		public void CreateNoStockFukidashi() {
			FukidashiSystem.GetInstance().CreateNoStock(this);
		}

		// ---- items -------------------------------------------------------------------------

		public ItemData GetAttachedItem() {
			if (attachedItem_ == -1) {
				return null;
			}
			return apdat_.itemData_[attachedItem_];
		}

		public int GetAttachedItemTime() {
			return attachedItemTime_;
		}

		/// <summary>
		/// Attaches an item with an effect time; fails while another item is attached.
		/// </summary>
		public bool AttachItem(ItemData item) {
			if (attachedItem_ != -1) {
				return false;
			}
			attachedItem_ = item.id_;
			attachedItemTime_ = Lib.ConvertMinuteToTime(item.effectTime_);
			if (item.type_ == ItemData.TYPE_STOCK_INFINITY) {
				FillStock();
			}
			return true;
		}

		public void SubItemTime(int time) {
			if (attachedItem_ == -1) {
				return;
			}
			attachedItemTime_ -= time;
			if (attachedItemTime_ <= 0) {
				attachedItem_ = -1;
				attachedItemTime_ = 0;
			}
		}

		public void EquipItem(int slot, int itemId) {
			equipmentSlots_[slot] = itemId;
			isInvalidAroundParams_ = true;
		}

		public void RemoveItem(int slot) {
			equipmentSlots_[slot] = -1;
			AddStock(0);
		}

		public int GetEmptyEquipSlotsNum() {
			int n = 0;
			for (int i = 0; i < GetEquipmentMax(); i++) {
				if (equipmentSlots_[i] == -1) {
					n++;
				}
			}
			return n;
		}

		/// <summary>
		/// The sum of one parameter over the equipped items (quality, stock, charge, -, -, rent).
		/// </summary>
		public int GetEquipmentParam(int index) {
			int sum = 0;
			foreach (int id in equipmentSlots_) {
				if (id == -1) {
					continue;
				}
				var item = apdat_.itemData_[id];
				switch (index) {
					case 0: sum += item.paramQualityRate_; break;
					case 1: sum += item.paramStock_; break;
					case 2: sum += item.paramChargeRate_; break;
					case 5: sum += item.paramRentRate_; break;
				}
			}
			return sum;
		}

		// ---- rewards -------------------------------------------------------------------------

		public int GetRewardType() {
			return rewardType_;
		}

		public void RestoreRewardType() {
			rewardType_ = model_.rewardType_;
		}

		public int GetRewardNum() {
			return rewardNum_;
		}

		public int GetRewardMax() {
			return model_.rewardMax_;
		}

		public int GetRewardValue() {
			return rewardValue_;
		}

		public int GetRewardFrame() {
			return rewardFrame_;
		}

		public int GetRewardGaugeRate() {
			int max = GetRewardMax();
			if (max <= 0) {
				return 0;
			}
			return main.AppData.Clamp(rewardNum_ * 100 / max, 0, 100);
		}

		public void ResetRewardNum() {
			rewardNum_ = 0;
		}

		/// <summary>
		/// Adds to the collected reward up to its maximum and shows the amount for a moment.
		/// </summary>
		public void AddReward(int value) {
			if (rewardType_ == 0 || value <= 0) {
				return;
			}
			int max = GetRewardMax();
			int before = rewardNum_;
			rewardNum_ = max > 0 ? main.AppData.ClampMax(rewardNum_ + value, max) : rewardNum_ + value;
			rewardValue_ = rewardNum_ - before;
			rewardFrame_ = 0;
		}

		// ---- visitors ----------------------------------------------------------------------

		public void AddVisitor(Human h) {
			if (!visitingHumans_.Contains(h.id_)) {
				visitingHumans_.Add(h.id_);
				visitorCount_++;
			}
		}

		public void RemoveVisitor(Human h) {
			visitingHumans_.Remove(h.id_);
		}

		/// <summary>
		/// A satisfied customer sometimes leaves a present (an item) at the facility, one at a
		/// time, for the player to pick up.
		/// </summary>
		public void LeavePresent(Human h) {
			if (present_ != -1 || !h.satisfied_ || !Lib.Hits(20)) {
				return;
			}
			var items = new Vector<int>();
			foreach (ItemData item in apdat_.itemData_) {
				if (item != null && item.category_ == ItemData.CATEGORY_ITEM) {
					items.Add(item.id_);
				}
			}
			if (!items.IsEmpty()) {
				present_ = items.ElementAt(Lib.Random(items.Size()));
			}
		}

		/// <summary>
		/// Drops visitors who are no longer on the map (cleared from it without leaving).
		/// </summary>
		private void ForgetGoneVisitors() {
			for (int i = visitingHumans_.Size() - 1; i >= 0; i--) {
				int id = visitingHumans_.ElementAt(i);
				bool found = false;
				foreach (Human h in mapchip_.map_.allHumans_) {
					if (h.id_ == id) {
						found = true;
						break;
					}
				}
				if (!found) {
					visitingHumans_.RemoveElementAt(i);
				}
			}
		}

		public bool IsFull() {
			return model_.capacity_ > 0 && visitingHumans_.Size() >= model_.capacity_;
		}

		public int CountVisitingHumans() {
			return visitingHumans_.Size();
		}

		public Vector<int> GetVisitingHumanIndices() {
			return visitingHumans_;
		}

		public int GetVisitorCount() {
			return visitorCount_;
		}

		/// <summary>
		/// Hands this building's state over to dst, the same facility built at another place
		/// (moving a building).
		/// </summary>
		public void Copy(Building dst) {
			if (dst == null) {
				return;
			}
			dst.trader_ = trader_;
			dst.stock_ = stock_;
			dst.present_ = present_;
			dst.buildNo_ = buildNo_;
			dst.attachedItem_ = attachedItem_;
			dst.attachedItemTime_ = attachedItemTime_;
			dst.rewardNum_ = rewardNum_;
			dst.visitorCount_ = visitorCount_;
			dst.buildWait_ = 0;
			dst.buildMaxWait_ = 0;
			dst.applyFrame_ = applyFrame_;
			dst.appliedTraders_.RemoveAllElements();
			foreach (int t in appliedTraders_) {
				dst.appliedTraders_.Add(t);
			}
			for (int i = 0; i < equipmentSlots_.Length && i < dst.equipmentSlots_.Length; i++) {
				dst.equipmentSlots_[i] = equipmentSlots_[i];
			}
		}

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, model_.id_);
			StreamUtil.WriteInt(stream, mapchip_.floor_);
			StreamUtil.WriteInt(stream, mapchip_.xi_);
			StreamUtil.WriteInt(stream, mapchip_.yi_);
			StreamUtil.WriteInt(stream, frame_);
			StreamUtil.WriteInt(stream, buildNo_);
			StreamUtil.WriteInt(stream, buildWait_);
			StreamUtil.WriteInt(stream, buildMaxWait_);
			StreamUtil.WriteInt(stream, trader_ == null ? -1 : trader_.id_);
			var applied = new int[appliedTraders_.Size()];
			for (int i = 0; i < applied.Length; i++) {
				applied[i] = appliedTraders_.ElementAt(i);
			}
			StreamUtil.WriteArray(stream, applied, 4);
			StreamUtil.WriteInt(stream, applyFrame_);
			StreamUtil.WriteInt(stream, stock_);
			StreamUtil.WriteInt(stream, present_);
			StreamUtil.WriteArray(stream, equipmentSlots_, 4);
			StreamUtil.WriteInt(stream, attachedItem_);
			StreamUtil.WriteInt(stream, attachedItemTime_);
			StreamUtil.WriteInt(stream, rewardType_);
			StreamUtil.WriteInt(stream, rewardNum_);
			StreamUtil.WriteInt(stream, visitorCount_);
		}

		/// <summary>
		/// Reads what Serialize wrote after the model id and the position, which Map reads to
		/// make the building.
		/// </summary>
		public void Deserialize(InputStream stream) {
			frame_ = StreamUtil.ReadInt(stream);
			buildNo_ = StreamUtil.ReadInt(stream);
			buildWait_ = StreamUtil.ReadInt(stream);
			buildMaxWait_ = StreamUtil.ReadInt(stream);
			int trader = StreamUtil.ReadInt(stream);
			trader_ = trader == -1 ? null : apdat_.traders_[trader];
			appliedTraders_.RemoveAllElements();
			foreach (int t in StreamUtil.ReadArray<int[]>(stream, 4)) {
				appliedTraders_.Add(t);
			}
			applyFrame_ = StreamUtil.ReadInt(stream);
			stock_ = StreamUtil.ReadInt(stream);
			present_ = StreamUtil.ReadInt(stream);
			equipmentSlots_ = StreamUtil.ReadArray<int[]>(stream, 4);
			attachedItem_ = StreamUtil.ReadInt(stream);
			attachedItemTime_ = StreamUtil.ReadInt(stream);
			rewardType_ = StreamUtil.ReadInt(stream);
			rewardNum_ = StreamUtil.ReadInt(stream);
			visitorCount_ = StreamUtil.ReadInt(stream);
			isInvalidAroundParams_ = true;
		}
	}
}
