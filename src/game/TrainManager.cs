using data;
using ext.util;
using java.io;
using java.util;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// Runs the trains: every train set placed on a platform that has a route sends a train at
	/// an interval set by its cars' speed, one at a time per platform. Also finds and makes the
	/// train sets in TrainSetManager's slots.
	/// </summary>
	public class TrainManager {
		/// <summary>Frames between trains of a set whose cars run at speed 100.</summary>
		private const int BASE_INTERVAL_FRAME = 1800;
		private const int MIN_INTERVAL_FRAME = 300;

		private static main.AppData apdat_;
		private static TrainManager instance_;

		private Vector<Train> trains_;
		/// <summary>Frames since the last train, by platform number.</summary>
		private int[] frames_;

		static TrainManager() {
			apdat_ = main.AppData.GetInstance();
			instance_ = new TrainManager();
		}

		private TrainManager() {
			Init();
		}

		public static TrainManager GetInstance() {
			return instance_;
		}

		public void Init() {
			TrainSetManager.GetInstance().Init();
			trains_ = new Vector<Train>();
			frames_ = new int[64];
		}

		private TrainSet[] Slots() {
			return TrainSetManager.GetInstance().trainSetSlots_;
		}

		public TrainSet GetTrainSet(int index) {
			var slots = Slots();
			if (index < 0 || index >= slots.Length) {
				return null;
			}
			return slots[index];
		}

		public int SearchEmptyTrainSetSlot() {
			var slots = Slots();
			for (int i = 0; i < slots.Length; i++) {
				if (slots[i] == null) {
					return i;
				}
			}
			return -1;
		}

		public TrainSet CreateTrainSet(int index, CarModel[] cars) {
			var ts = new TrainSet(MakeTrainSetName(), cars);
			Slots()[index] = ts;
			return ts;
		}

		public void RemoveTrainSet(TrainSet trainSet) {
			var slots = Slots();
			for (int i = 0; i < slots.Length; i++) {
				if (slots[i] == trainSet) {
					slots[i] = null;
				}
			}
			for (int i = trains_.Size() - 1; i >= 0; i--) {
				if (trains_.ElementAt(i).trainSet_ == trainSet) {
					trains_.RemoveElementAt(i);
				}
			}
		}

		/// <summary>
		/// A name not used yet: 编成 and the first free number.
		/// </summary>
		public string MakeTrainSetName() {
			for (int n = 1; ; n++) {
				string name = "编成" + n;
				bool used = false;
				foreach (var ts in Slots()) {
					if (ts != null && ts.name_ == name) {
						used = true;
					}
				}
				if (!used) {
					return name;
				}
			}
		}

		public TrainSet SearchTrainSet(int platformNo) {
			if (platformNo == -1) {
				return null;
			}
			foreach (var ts in Slots()) {
				if (ts != null && ts.platformNo_ == platformNo) {
					return ts;
				}
			}
			return null;
		}

		public int SearchPlatformNoOfRoute(int routeId) {
			var map = apdat_.map_;
			if (map == null) {
				return -1;
			}
			var p = map.GetPlatformByRoute(routeId);
			return p == null ? -1 : p.platformNo_;
		}

		public int CountTrainStock() {
			int n = 0;
			foreach (var ts in Slots()) {
				if (ts != null) {
					n++;
				}
			}
			return n;
		}

		public int CountRunningTrainSets() {
			int n = 0;
			foreach (var ts in Slots()) {
				if (ts != null && ts.IsPlaced()) {
					n++;
				}
			}
			return n;
		}

		/// <summary>
		/// Kinds of car in the placed train sets.
		/// </summary>
		public int CountRunningCarTypes() {
			var ids = new Vector<int>();
			foreach (var ts in Slots()) {
				if (ts == null || !ts.IsPlaced()) {
					continue;
				}
				foreach (int id in ts.carModelIds_) {
					if (!ids.Contains(id)) {
						ids.Add(id);
					}
				}
			}
			return ids.Size();
		}

		/// <summary>
		/// The most passengers on one running train; the most ever is kept in the save.
		/// </summary>
		public int GetMaxPassengers() {
			int max = 0;
			foreach (Train t in trains_) {
				max = System.Math.Max(max, t.GetPassengersNum());
			}
			int key = (int)SaveData.INT.RideNum;
			if (max > apdat_.save_.ints[key]) {
				apdat_.save_.ints[key] = max;
			}
			return max;
		}

		/// <summary>
		/// Frames between two trains of the set on the route's platform: faster cars come more
		/// often.
		/// </summary>
		public int GetTrainAppearanceIntervalFrame(TrainSet trainSet, RouteData route) {
			if (trainSet == null || trainSet.Length == 0) {
				return BASE_INTERVAL_FRAME;
			}
			int speed = 0;
			for (int i = 0; i < trainSet.Length; i++) {
				var model = trainSet[i];
				speed += model.GetSpeed(apdat_.GetGroundUnderAffinity(model.id_, trainSet.platformNo_));
			}
			speed = main.AppData.ClampMin(speed / trainSet.Length, 1);
			return main.AppData.ClampMin(BASE_INTERVAL_FRAME * 100 / speed, MIN_INTERVAL_FRAME);
		}

		/// <summary>
		/// Starts every platform's wait over.
		/// </summary>
		public void ResetFrame() {
			for (int i = 0; i < frames_.Length; i++) {
				frames_[i] = 0;
			}
		}

		private bool IsRunning(int platformNo) {
			foreach (Train t in trains_) {
				if (t.platformNo_ == platformNo) {
					return true;
				}
			}
			return false;
		}

		public void Update() {
			var map = apdat_.map_;
			if (map == null) {
				return;
			}
			foreach (Platform p in map.platforms_) {
				if (p.Route == -1 || p.platformNo_ >= frames_.Length) {
					continue;
				}
				var ts = SearchTrainSet(p.platformNo_);
				if (ts == null || ts.Length == 0 || IsRunning(p.platformNo_)) {
					continue;
				}
				frames_[p.platformNo_]++;
				var route = apdat_.routeData_[p.Route];
				if (frames_[p.platformNo_] >= GetTrainAppearanceIntervalFrame(ts, route)) {
					frames_[p.platformNo_] = 0;
					trains_.Add(new Train(map, p, ts));
				}
			}
			for (int i = trains_.Size() - 1; i >= 0; i--) {
				if (!trains_.ElementAt(i).Update()) {
					trains_.RemoveElementAt(i);
				}
			}
		}

		public void Draw(int offX, int offY) {
			var visible = apdat_.frmGame_.visibleFloor_;
			foreach (Train t in trains_) {
				if (t.floor_ < visible.Length && visible[t.floor_]) {
					t.Draw(offX, offY);
				}
			}
		}

		/// <summary>
		/// The number of people on each running train, over its head car.
		/// </summary>
		public void DrawRunningTrainsPassengerNum(kairo.unity.ui.Graphics g, int offX, int offY) {
			var visible = apdat_.frmGame_.visibleFloor_;
			foreach (Train t in trains_) {
				if (t.cars_.IsEmpty() || t.floor_ >= visible.Length || !visible[t.floor_]) {
					continue;
				}
				var head = t.cars_.FirstElement();
				int x = (int)head.x_ + offX + 30;
				int y = (int)head.y_ + offY - t.GetHeight() - 20;
				apdat_.DrawNumImage(g, main.AppData.LT("<0>人", t.GetPassengersNum()), 26, x, y, 4);
			}
		}

		/// <summary>
		/// The train sets of the depot and each platform's wait; running trains are not kept.
		/// </summary>
		public void Serialize(OutputStream stream) {
			TrainSetManager.GetInstance().Serialize(stream);
			StreamUtil.WriteArray(stream, frames_, 4);
		}

		public void Deserialize(InputStream stream) {
			TrainSetManager.GetInstance().Deserialize(stream);
			trains_.RemoveAllElements();
			frames_ = StreamUtil.ReadArray<int[]>(stream, 4);
		}
	}
}
