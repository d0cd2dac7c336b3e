using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// A train of a train set running along the track of its platform: it comes in from the
	/// map's left, stops with its head at the platform's end while passengers get off and on,
	/// and leaves to the right.
	/// </summary>
	public class Train {
		public const int STATE_ENTER = 0;
		public const int STATE_STOP = 1;
		public const int STATE_LEAVE = 2;
		public const int STATE_END = 3;

		/// <summary>Cells one car takes on the track.</summary>
		public const int CAR_CELLS = 2;
		private const int STOP_FRAME = 240;
		private const int DOWN_INTERVAL = 6;
		private const float SPEED_MAX = 0.25f;
		private const float SPEED_MIN = 0.03f;

		private static main.AppData apdat_;

		public Map map_;
		public TrainSet trainSet_;
		public int floor_;
		public int dir_;
		public int platformNo_;
		public Vector<Car> cars_;
		public int state_;
		public int frame_;
		public int trackYi_;
		public int passengersNum_;
		public int seasonEventId_;
		public int seasonEventCharaId_;
		public int seasonEventCharasNum_;
		public int seasonEventSpecialCharaId_;
		private float head_;
		private float stopHead_;
		private float endHead_;

		static Train() {
			apdat_ = main.AppData.GetInstance();
		}

		public Train(Map map, Platform platform, TrainSet trainSet) {
			map_ = map;
			trainSet_ = trainSet;
			floor_ = platform.floor_;
			platformNo_ = platform.platformNo_;
			dir_ = platform.dir_ == 0 ? DIR.DOWN : DIR.UP;
			var r = platform.RectLeftUpBase;
			trackYi_ = platform.dir_ == 0 ? r.y - 1 : r.y + r.height;
			cars_ = new Vector<Car>();
			for (int i = 0; i < trainSet.carModelIds_.Length; i++) {
				cars_.Add(new Car(this, i, trainSet.carModelIds_[i]));
			}
			stopHead_ = r.x + r.width - 1;
			head_ = -1;
			endHead_ = map.GetWidthNum(floor_) + cars_.Size() * CAR_CELLS;
			state_ = STATE_ENTER;
			frame_ = 0;

			// Passengers on board: each car filled half to full.
			passengersNum_ = 0;
			foreach (Car c in cars_) {
				passengersNum_ += c.GetCapacity() * Lib.Random(50, 100) / 100;
			}

			seasonEventCharaId_ = -1;
			seasonEventCharasNum_ = 0;
			seasonEventSpecialCharaId_ = -1;
			var ev = SeasonEventManager.GetInstance().GetCurrentEvent();
			if (ev != null) {
				seasonEventId_ = ev.id_;
				seasonEventCharaId_ = ev.chara_;
				seasonEventCharasNum_ = apdat_.game_.seasonEventNumMax_ ? ev.charaNum_ : Lib.Random(ev.charaNum_ + 1);
				if (ev.specialChara_ != -1 && (apdat_.game_.seasonEventSpecialChara_ || Lib.Hits(10))) {
					seasonEventSpecialCharaId_ = ev.specialChara_;
				}
			}
			UpdateCarPositions();
		}

		public int GetHeight() {
			return Map.GetFloorHeight(floor_);
		}

		public int GetPassengersNumPerCar() {
			if (cars_.IsEmpty()) {
				return 0;
			}
			return passengersNum_ / cars_.Size();
		}

		/// <summary>
		/// The share of each car's passengers that gets off here: more facilities draw more
		/// people, from 20 up to 90 percent.
		/// </summary>
		public int GetDownPassengersNumPerCar() {
			int rate = main.AppData.Clamp(20 + map_.facilities_.Size() * 5, 20, 90);
			return GetPassengersNumPerCar() * rate / 100;
		}

		public int GetPassengersNum() {
			int n = 0;
			foreach (Car c in cars_) {
				n += c.GetPassengersNum();
			}
			return n;
		}

		/// <summary>
		/// Cars stand CAR_CELLS cells apart behind the head, on the track row.
		/// </summary>
		private void UpdateCarPositions() {
			for (int i = 0; i < cars_.Size(); i++) {
				var car = cars_.ElementAt(i);
				float xi = head_ - i * CAR_CELLS;
				int cx = (int)System.Math.Floor(xi);
				float frac = xi - cx;
				var p = apdat_.GetCellCenter(cx, trackYi_);
				car.x_ = p[0] - 30 + frac * 30f;
				car.y_ = p[1] - 15 + frac * 15f;
			}
		}

		/// <summary>
		/// Runs one frame; false when the train has left the map.
		/// </summary>
		public bool Update() {
			frame_++;
			switch (state_) {
				case STATE_ENTER: {
					float left = stopHead_ - head_;
					float speed = main.AppData.Clamp((int)(left * 100), (int)(SPEED_MIN * 1000), (int)(SPEED_MAX * 1000)) / 1000f;
					head_ += speed;
					if (head_ >= stopHead_) {
						head_ = stopHead_;
						state_ = STATE_STOP;
						frame_ = 0;
						foreach (Car c in cars_) {
							c.PreapreAppearance();
						}
						if (seasonEventCharasNum_ > 0 || seasonEventSpecialCharaId_ != -1) {
							apdat_.Push(form.SubForm.CreateSeasonEvent(seasonEventId_, seasonEventCharaId_, seasonEventCharasNum_, seasonEventSpecialCharaId_));
						}
					}
					break;
				}
				case STATE_STOP:
					if (frame_ % DOWN_INTERVAL == 0) {
						foreach (Car c in cars_) {
							c.DownPassenger();
						}
						TakePassengers();
					}
					if (frame_ >= STOP_FRAME) {
						state_ = STATE_LEAVE;
						frame_ = 0;
					}
					break;
				case STATE_LEAVE: {
					float speed = System.Math.Min(SPEED_MIN + frame_ * 0.002f, SPEED_MAX);
					head_ += speed;
					if (head_ >= endHead_) {
						state_ = STATE_END;
						return false;
					}
					break;
				}
				default:
					return false;
			}
			UpdateCarPositions();
			return true;
		}

		/// <summary>
		/// Everyone waiting on the platform boards a car that has doors.
		/// </summary>
		private void TakePassengers() {
			Car car = null;
			foreach (Car c in cars_) {
				if (c.HasDoor()) {
					car = c;
					break;
				}
			}
			if (car == null) {
				return;
			}
			int n = 0;
			foreach (Human h in map_.allHumans_) {
				if (h.IsWaitingTrain() && h.platformNo_ == platformNo_ && h.floor_ == floor_) {
					var c = cars_.ElementAt(n % cars_.Size());
					if (!c.HasDoor()) {
						c = car;
					}
					c.AddPassenger(1);
					h.ChangeState(Human.STATUS_STAND);
					h.ClearScript();
					h.AddCommandRemove();
					passengersNum_++;
					n++;
				}
			}
		}

		public void Draw(int offX, int offY) {
			for (int i = 0; i < cars_.Size(); i++) {
				var car = cars_.ElementAt(i);
				car.UpdatePaintInfo(offX, offY);
				var model = car.GetModel();
				int x = (int)car.x_ + offX;
				int y = (int)car.y_ + offY - GetHeight();
				apdat_.InsertZSortObject(car.modelId_, 7, car.depth_, model.seb_, car.GetPlaceInTrainSet(), x, y);
			}
		}
	}
}
