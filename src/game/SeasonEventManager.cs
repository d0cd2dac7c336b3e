/*
 * Tracks which seasonal events the player has booked, stored as event ids. Bookings are pruned
 * lazily: ReserveSeasonEvent and GetCurrentEvent both first drop any event whose month falls
 * outside the current season, so a booking disappears once the season changes. Serialize writes
 * the count then the ids, and Deserialize reads them back without pruning.
 */
using data;
using java.io;
using java.util;
using kairo.unity.util;
using main;

namespace game
{
	/// <summary>
	/// 季節イベントの管理クラス。季節の初めに、その季節の月のイベントを予約し、
	/// 予約したイベントはその月の間に行われる。予約はその季節の間だけ有効。
	/// </summary>
	public class SeasonEventManager
	{
		private static SeasonEventManager instance_;

		private static AppData apdat_
		{
			get { return AppData.GetInstance(); }
		}

		/// <summary>
		/// 予約したイベントの番号。
		/// </summary>
		private Vector<int> reserved_;

		static SeasonEventManager()
		{
			instance_ = new SeasonEventManager();
		}

		private SeasonEventManager()
		{
			Init();
		}

		public static SeasonEventManager GetInstance()
		{
			return instance_;
		}

		public void Init()
		{
			reserved_ = new Vector<int>();
		}

		/// <summary>
		/// イベントの費用 (通貨は eventData.costType_)。
		/// </summary>
		public int GetCost(SeasonEventData eventData)
		{
			return eventData.cost_;
		}

		/// <summary>
		/// イベントを予約する。
		/// </summary>
		public void ReserveSeasonEvent(int id)
		{
			RemoveOtherSeasons();
			if (!reserved_.Contains(id)) {
				// Duplicate ids are ignored, so each event is booked at most once.
				reserved_.Add(id);
			}
		}

		/// <summary>
		/// 今月行われる予約済みのイベント。無ければ null。
		/// </summary>
		public SeasonEventData GetCurrentEvent()
		{
			RemoveOtherSeasons();
			int month = apdat_.save_.ints[(int)SaveData.INT.Month];
			// Returns the first booked event, in reservation order, whose month_ equals the
			// current month.
			foreach (int id in reserved_) {
				SeasonEventData eventData = apdat_.seasonEventData_[id];
				if (eventData.month_ == month) {
					return eventData;
				}
			}
			return null;
		}

		/// <summary>
		/// 今の季節でない月の予約を消す。
		/// </summary>
		private void RemoveOtherSeasons()
		{
			int season = apdat_.save_.ints[(int)SaveData.INT.Season];
			for (int i = reserved_.Size() - 1; i >= 0; i--) {
				// Each reserved id indexes seasonEventData_ directly, so it must lie within that
				// table.
				SeasonEventData eventData = apdat_.seasonEventData_[reserved_.ElementAt(i)];
				if (apdat_.GetSeason(eventData.month_ + 1) != season) {
					reserved_.RemoveElementAt(i);
				}
			}
		}

		public void Serialize(OutputStream stream)
		{
			StreamUtil.WriteInt(stream, reserved_.Size());
			foreach (int id in reserved_) {
				StreamUtil.WriteInt(stream, id);
			}
		}

		public void Deserialize(InputStream stream)
		{
			Init();
			int reservedNum = StreamUtil.ReadInt(stream);
			for (int i = 0; i < reservedNum; i++) {
				reserved_.Add(StreamUtil.ReadInt(stream));
			}
		}
	}
}
