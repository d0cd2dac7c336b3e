/*
 * Represents one car of a Train. It holds the car model id, the car's position and draw depth, and
 * passenger counts for those getting off, those who got on and those staying aboard.
 * PreapreAppearance sets the counts when the car appears. Each DownPassenger call then tries to
 * spawn one Human per door, lowering the get-off count and sending that passenger to a connected
 * facility. GetPlaceInTrainSet picks the car's place in the set, which selects the model's door
 * offsets and so decides whether the car has doors. Only the model id and the counts are saved.
 */
using ext.util;
using form;
using java.io;
using java.lang;
using java.util;
using kairo.unity.util;

namespace game
{
	public class Car {
		/// <summary>
		/// Places in a train set returned by GetPlaceInTrainSet and used to index the model's
		/// doorOffsets_.
		/// </summary>
		public const int FRONT = 0;
		public const int MIDDLE = 1;
		public const int REAR = 2;

		/// <summary>
		/// Slot indices into passengersNum_; GetPassengersNum sums every slot of that array.
		/// </summary>
		public const int PASSENGER_GET_OFF = 0;
		public const int PASSENGER_GOT_ON = 1;
		public const int PASSENGER_KEEP = 2;
		public const int PASSENGER_END = 3;

		/// <summary>
		/// Shared application data, fetched once by the static constructor.
		/// </summary>
		private static main.AppData apdat_;
		public int modelId_;
		private int[] passengersNum_;
		public int index_;
		public Train train_;
		public float x_, y_;
		public int depth_;

		/// <summary>
		/// Index-only cars get model id 0.
		/// </summary>
		public Car(Train train, int index)
				: this(train, index, 0) {
		}

		public Car(Train train, int index, data.CarModel model)
				: this(train, index, model.id_) {
		}

		public Car(Train train, int index, int modelId) {
			this.train_ = train;
			this.index_ = index;
			this.modelId_ = modelId;
			// One slot each for get-off, got-on and keep counts.
			this.passengersNum_ = new int[3];
		}

		static Car() {
			Car.apdat_ = main.AppData.GetInstance();
		}

		public data.CarModel GetModel() {
			return Car.apdat_.carModels_[this.modelId_];
		}

		/// <summary>
		/// Clears the got-on count and splits the train's per-car load. Example outside fever: if
		/// GetDownPassengersNumPerCar gives 3 and GetPassengersNumPerCar gives 10, then 4 get off
		/// and 6 stay. In fever, the whole capacity gets off. Doorless cars get zero for both
		/// counts.
		/// </summary>
		public void PreapreAppearance() {
			passengersNum_[PASSENGER_GOT_ON] = 0;
			if (HasDoor()) {
				if (apdat_.game_.IsFever()) {
					passengersNum_[PASSENGER_GET_OFF] = GetCapacity();
					passengersNum_[PASSENGER_KEEP] = 0;
				}
				else {
					passengersNum_[PASSENGER_GET_OFF] = train_.GetDownPassengersNumPerCar() + 1;
					passengersNum_[PASSENGER_KEEP] = train_.GetPassengersNumPerCar() - passengersNum_[PASSENGER_GET_OFF];
					// In debug builds during rush, the get-off count is forced to 50.
					if (kairo.common.cfg.Config.DEBUG && apdat_.game_.rush_) {
						passengersNum_[PASSENGER_GET_OFF] = 50;
					}
				}
			} else {
				passengersNum_[PASSENGER_GET_OFF] = 0;
				passengersNum_[PASSENGER_KEEP] = 0;
			}
		}

		/// <summary>
		/// A car has doors only when its model lists at least one door offset for its current place
		/// in the set.
		/// </summary>
		public bool HasDoor() {
			var model = GetModel();
			var placeInTrainSet = this.GetPlaceInTrainSet();
			if (model.doorOffsets_[placeInTrainSet].Length > 0) {
				return true;
			}

			return false;
		}

	    public int GetPassengersNum() {
	        return Lib.Sum(passengersNum_);
	    }

		public void AddPassenger(int num) {
			passengersNum_[PASSENGER_GOT_ON] += num;
		}

		public void AddGetOffPassenger(int num) {
			passengersNum_[PASSENGER_GET_OFF] += num;
		}

		/// <summary>
		/// Capacity depends on whether the car has doors and on the ground affinity of the train's
		/// platform.
		/// </summary>
		public int GetCapacity() {
			var underAffinity = apdat_.GetGroundUnderAffinity(modelId_, train_.platformNo_);
			return GetModel().GetCapacity(HasDoor(), underAffinity);
		}

		/// <summary>
		/// Spawns at most one passenger per door per call, so a two-door car can release two per
		/// call. Door positions are shifted differently for each travel direction.
		/// </summary>
		public void DownPassenger() {
			if (passengersNum_[PASSENGER_GET_OFF] <= 0) {
				return;
			}
			if (!HasDoor()) {
				return;
			}
			var model = GetModel();
			var placeInTrainSet = this.GetPlaceInTrainSet();
			var doorOffsets = model.doorOffsets_[placeInTrainSet];
			if (train_.dir_ == DIR.DOWN) {
				foreach (var p in doorOffsets) {
					DownPassenger((int)x_ + p[0] - 4, (int)y_ + p[1] + 2 + 12);
				}
			} else {
				foreach (var p in doorOffsets) {
					DownPassenger((int)x_ + p[0] + 30, (int)y_ + p[1] - 15 + 12);
				}
			}
		}

		/// <summary>
		/// Tries to drop one passenger at screen point (x, y), returning early without lowering the
		/// count whenever a check fails.
		/// </summary>
		private void DownPassenger(int x, int y) {
			if (passengersNum_[PASSENGER_GET_OFF] <= 0) {
				return;
			}

			// 降ろすマップチップを調べる
			var floor = train_.floor_;
			var map = train_.map_;
			MapChip mc = null;
			// Looks one diagonal step away from the door, toward the platform side. If the
			// direction is neither DOWN nor UP, mc stays null and nothing happens.
			if (train_.dir_ == DIR.DOWN) {
				mc = map.GetMapChip(floor, x - 30, y + 15);
			} else if (train_.dir_ == DIR.UP) {
				mc = map.GetMapChip(floor, x + 30, y - 15);
			}
			// マップチップがあり
			if (mc == null || mc.GetModelType() != ModelType.PLATFORM) {
				return;
			}

			// 降りるところを探す
			var buildings = map.GetConnectedFacilities(mc);
			// Keeps facilities that are finished, not flagged wanted, and either unlimited (stock
			// max 0) or still in stock.
			buildings = buildings.Where(b => !b.IsConstructing()
				&& !b.IsWanted()
				&& (b.GetStockMax() == 0 || b.GetStock() > 0));
			if (buildings.IsEmpty()) {
				return;
			}

			// 乗降客を降ろす
			var chara = -1;
			var humanFlag = 0;
			// For the last passenger, the front car uses the train's season special character.
			// Other cars pick a special character only when Lib.Hits(10) passes; otherwise chara
			// stays -1.
			if (passengersNum_[PASSENGER_GET_OFF] == 1) {
				if (index_ == 0 && train_.seasonEventSpecialCharaId_ != -1) {
					chara = train_.seasonEventSpecialCharaId_;
					humanFlag = Human.NO_RUSH;
				} else if (Lib.Hits(10)) {
					chara = apdat_.ChooseSpecialCharacter();
				}
			} else {
				// The front car uses the season character while the remaining count is at most
				// seasonEventCharasNum_ + 1. For example, with 3 season characters, counts 4, 3
				// and 2 use it, and count 1 falls to the branch above.
				if (index_ == 0 && train_.seasonEventCharaId_ != -1 && passengersNum_[PASSENGER_GET_OFF] <= train_.seasonEventCharasNum_ + 1) {
					chara = train_.seasonEventCharaId_;
					humanFlag = Human.NO_RUSH;
				} else {
					var pl = map.GetPlatform(train_.platformNo_);
					chara = apdat_.ChooseCharacter(pl.Route);
				}
			}
			// With no character chosen the count is not lowered, so this passenger is retried on a
			// later call.
			if (chara == -1) {
				return;
			}
			var character = apdat_.characters_[chara];
			// Outside business hours only residents get off.
			if (!apdat_.IsBusinessHour() && !character.isResidents_) {
				return;
			}
			var building = apdat_.ChooseBestFacility(buildings, character, null);

			// 人間を作成
			var human = apdat_.CreateHuman(map, chara);
			if (human == null) {
				return;
			}
			human.SetPosition(x, y, 2);
			human.floor_ = floor;
			human.platformNo_ = train_.platformNo_;
			human.flag_ = humanFlag;

			// Only season characters carry NO_RUSH here, since humanFlag is set only in those
			// branches.
			if (human.Check(Human.NO_RUSH)) {
				human.RaiseHp(150);
				human.RaiseMoney(150);

				// 降り客用人形の設定
				if (character.state_ == (int)data.Character.State.Unfinded
						&& character.generation_ == Generation.COUPE) {
					// 表示するフロアを設定
					if (!apdat_.frmGame_.IsVisible(floor)) {
						apdat_.frmGame_.SetVisibleOnlyOne(floor);
					}

					// カメラ移動 (人の降り客をつかむ)
					var xpos = (int)human.x_;
					// Aims the camera above the human by its own height plus the platform chip
					// model height plus 10, then starts the catch once the camera move ends.
					var ypos = (int)human.y_ - human.GetHeight() - mc.GetModel().height_ - 10;
					apdat_.Push(SubForm.CreateCameraMove(xpos, ypos, () => {
						apdat_.frmGame_.StartCatch(human);
					}));
				}
			}

			// 残存する乗降客の数を減らす
			passengersNum_[PASSENGER_GET_OFF] = main.AppData.ClampMin(passengersNum_[PASSENGER_GET_OFF] - 1, 0);

			// 統計情報
			apdat_.save_.ints[data.SaveData.INT_GET_DOWN_NUM]++;
			apdat_.save_.ints[data.SaveData.INT_DOWNS_NUM]++;
			character.getDownNumYearly_++;

            var inst = MissionManager.GetInstance();
            if(inst.IsChallenging() && inst.IsTarget(character)) {
                inst.AddValue(1);
            }

			// 乗降客の行動
			var target = building.mapchip_;
			human.SetTarget(map, target.floor_, target.xi_, target.yi_, Route.NONE);
		}

		public MapChip GetMapChip() {
			// Samples the chip 5 pixels right and down from the car's origin.
			return train_.map_.GetMapChip(train_.floor_, x_ + 5f, y_ + 5f);
		}

		/// <summary>
		/// Depth is the chip depth plus an anchor of y + offsetY − train height. If the car is over
		/// no chip, depth_ keeps its old value.
		/// </summary>
		public void UpdatePaintInfo(int offsetX, int offsetY) {
			var mc = GetMapChip();
			if (mc == null) {
				return;
			}
			var anchorY = (int)y_ + offsetY - train_.GetHeight();
			depth_ = mc.depth_ + anchorY;
		}

		/// <summary>
		/// A single-car train whose model sets overwriteImg_ uses that value directly as its place.
		/// </summary>
		public int GetPlaceInTrainSet() {
			if (train_.cars_.Size() == 1 && GetModel().overwriteImg_ != 0) {
				return GetModel().overwriteImg_;
			}
			return GetPlaceInTrainSet(index_, train_.cars_.Size(), train_.dir_, GetModel().Check(data.CarModel.PULLING_CAR));
		}

		/// <summary>
		/// Example with 5 cars moving UP: index 0 gives REAR, and index 4 gives FRONT, or MIDDLE
		/// for a pulling car. Index 0 is checked first, so a lone car never reaches the last-car
		/// branch.
		/// </summary>
		public static int GetPlaceInTrainSet(int index, int carsNum, int dir, bool isPull) {
			if (index == 0) {
				if (dir == DIR.UP) {
					return REAR;
				}
				return FRONT;
			}
			if (index == carsNum - 1) {
				if (dir == DIR.UP) {
					return isPull ? MIDDLE : FRONT;
				}
				return isPull ? MIDDLE : REAR;
			}
			return MIDDLE;
		}

	    /// <summary>
	    /// Writes the model id, then the counts array. Deserialize reads them back in the same
	    /// order. Train, index and position are not saved.
	    /// </summary>
	    public void Serialize(OutputStream stream) {
            StreamUtil.WriteInt(stream, this.modelId_);
	        StreamUtil.WriteArray(stream, this.passengersNum_, 4);
	    }

        public void Deserialize(InputStream stream) {
            this.modelId_ = StreamUtil.ReadInt(stream);
            this.passengersNum_ = StreamUtil.ReadArray<int[]>(stream, 4);
        }
	}
}
