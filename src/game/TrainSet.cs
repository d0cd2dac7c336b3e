/*
 * Keeps the player's train sets. A TrainSet holds a name, car model ids and the platform number
 * and floor it is bound to. TrainSetManager holds the sets in a slot array behind one shared
 * instance. Both write to a stream and read back in the same field order, so the depot round-trips
 * slot by slot, and empty slots stay empty.
 */
using data;
using java.io;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// A named set of cars (by car model id) that runs on the platform it is bound to
	/// (platformNo_ and floor_ are -1 while it is not placed).
	/// </summary>
	public class TrainSet {
		/// <summary>
		/// Fetched once, when the type is first used, so AppData.GetInstance must already return
		/// the live instance by then.
		/// </summary>
		private static main.AppData apdat_;

		public string name_;
		/// <summary>
		/// Holds ids only. The indexer and ToArray resolve them against the app data's car model
		/// table on every read.
		/// </summary>
		public int[] carModelIds_;
		public int platformNo_;
		public int floor_;

		static TrainSet() {
			apdat_ = main.AppData.GetInstance();
		}

		public TrainSet(string name, CarModel[] cars) {
			name_ = name;
			platformNo_ = -1;
			floor_ = -1;
			// An empty array gives a set of Length 0.
			ChangeCarModelIds(cars);
		}

		public TrainSet() : this(string.Empty, new CarModel[0]) {
		}

		public CarModel this[int index] {
			// Each stored id is used directly as an index into carModels_.
			get { return apdat_.carModels_[carModelIds_[index]]; }
		}

		public int Length {
			get { return carModelIds_.Length; }
		}

		public CarModel[] ToArray() {
			var cars = new CarModel[carModelIds_.Length];
			for (int i = 0; i < cars.Length; i++) {
				cars[i] = this[i];
			}
			return cars;
		}

		public void ChangeCarModelIds(CarModel[] cars) {
			carModelIds_ = new int[cars.Length];
			for (int i = 0; i < cars.Length; i++) {
				carModelIds_[i] = cars[i].id_;
			}
		}

		public void BindPlatform(Platform platform) {
			platformNo_ = platform.platformNo_;
			floor_ = platform.floor_;
		}

		public void UnbindPlatform() {
			platformNo_ = -1;
			floor_ = -1;
		}

		/// <summary>
		/// Only platformNo_ is checked, because BindPlatform and UnbindPlatform always set both
		/// fields together.
		/// </summary>
		public bool IsPlaced() {
			return platformNo_ != -1;
		}

		public void Serialize(OutputStream stream) {
			// The name is written as its length, then each char with width 2. Deserialize must
			// read the same fields in the same order and with the same widths.
			StreamUtil.WriteInt(stream, name_.Length);
			foreach (char c in name_) {
				StreamUtil.WriteNumber(stream, c, 2);
			}
			StreamUtil.WriteArray(stream, carModelIds_, 4);
			StreamUtil.WriteInt(stream, platformNo_);
			StreamUtil.WriteInt(stream, floor_);
		}

		public void Deserialize(InputStream stream) {
			int n = StreamUtil.ReadInt(stream);
			var chars = new char[n];
			for (int i = 0; i < n; i++) {
				chars[i] = (char)StreamUtil.ReadNumber(stream, 2);
			}
			name_ = new string(chars);
			carModelIds_ = StreamUtil.ReadArray<int[]>(stream, 4);
			platformNo_ = StreamUtil.ReadInt(stream);
			floor_ = StreamUtil.ReadInt(stream);
		}
	}

	/// <summary>
	/// The depot: the slots that hold the player's train sets.
	/// </summary>
	public class TrainSetManager {
		public const int SLOTS_NUM = 30;

		private static TrainSetManager instance_ = new TrainSetManager();

		public TrainSet[] trainSetSlots_;

		private TrainSetManager() {
			Init();
		}

		public static TrainSetManager GetInstance() {
			return instance_;
		}

		public void Init() {
			trainSetSlots_ = new TrainSet[SLOTS_NUM];
		}

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, trainSetSlots_.Length);
			foreach (var ts in trainSetSlots_) {
				// Each slot gets a presence flag, and only filled slots are followed by their
				// data.
				StreamUtil.WriteBoolean(stream, ts != null);
				if (ts != null) {
					ts.Serialize(stream);
				}
			}
		}

		public void Deserialize(InputStream stream) {
			int n = StreamUtil.ReadInt(stream);
			// There are never fewer than SLOTS_NUM slots. A stream holding 20 gives 30 slots, with
			// the last 10 null, and one holding 40 keeps all 40.
			trainSetSlots_ = new TrainSet[System.Math.Max(n, SLOTS_NUM)];
			for (int i = 0; i < n; i++) {
				if (StreamUtil.ReadBoolean(stream)) {
					var ts = new TrainSet();
					ts.Deserialize(stream);
					trainSetSlots_[i] = ts;
				}
			}
		}
	}
}
