/*
 * Runs the daily missions with no state of its own: index, state, progress, remaining count and
 * day all live in save_.ints, so they are saved with the game. Update must be called regularly. It
 * rolls to a new day when the local date differs from MissionDay, and it completes a challenging
 * mission once MissionValue reaches the target. Gameplay feeds progress through AddValue, which
 * StartMission, SuspendMission and ResumeMission gate, and IsTarget tells which passengers count.
 */
using data;
using ext.util;
using kairo.unity.ui;
using main;

namespace game
{
	/// <summary>
	/// 毎日の任務の管理クラス。実際の日付ごとに MISSIONS_PER_DAY 個の任務が順に出て、
	/// 挑戦して目標値に届くと報酬を受け取り、次の任務に進む。状態はゲームのセーブに残る。
	/// </summary>
	public class MissionManager
	{
		/// <summary>
		/// 1日の任務の数。
		/// </summary>
		public const int MISSIONS_PER_DAY = 3;

		/// <summary>
		/// 任務の状態。
		/// </summary>
		public const int STATE_NONE = 0;		// まだ挑戦してない
		public const int STATE_CHALLENGING = 1;	// 挑戦中
		public const int STATE_SUSPENDED = 2;	// 中断中
		public const int STATE_COMPLETED = 3;	// 今日の任務は全て達成

		/// <summary>
		/// 任務の種類 (MissionData.type_)。
		/// </summary>
		public const int TYPE_GET_DOWN = 0;		// 対象の客が降車する

		/// <summary>
		/// 報酬の種類 (MissionData.rewardType_)。
		/// </summary>
		public const int REWARD_COIN = 1;
		public const int REWARD_POINT = 2;

		/// <summary>
		/// デバッグ: 目標値を 1 にする。
		/// </summary>
		public static bool targetValueToOne_;

		private static AppData apdat_
		{
			get { return AppData.GetInstance(); }
		}

		private static MissionManager instance_;

		static MissionManager()
		{
			instance_ = new MissionManager();
		}

		private MissionManager()
		{
		}

		public static MissionManager GetInstance()
		{
			return instance_;
		}

		private int[] Ints
		{
			get { return apdat_.save_.ints; }
		}

		/// <summary>
		/// 今日の日付を 年*10000+月*100+日 で返す。
		/// </summary>
		private static int GetToday()
		{
			// Treats AppData's millisecond clock as Unix time and converts it to local time, so
			// the mission day flips at local midnight. Day 7 of month 3 gives year * 10000 + 307.
			System.DateTime now = System.DateTimeOffset.FromUnixTimeMilliseconds(AppData.GetTimeMillis()).ToLocalTime().DateTime;
			return now.Year * 10000 + now.Month * 100 + now.Day;
		}

		/// <summary>
		/// 日付が変わっていれば今日の任務を用意し、挑戦中の任務が目標値に届いていれば達成させる。
		/// </summary>
		public void Update()
		{
			int today = GetToday();
			// Only inequality is tested, so a date that moves backwards also starts a fresh day.
			if (Ints[(int)SaveData.INT.MissionDay] != today) {
				Ints[(int)SaveData.INT.MissionDay] = today;
				Ints[(int)SaveData.INT.MissionRemaining] = MISSIONS_PER_DAY;
				PrepareMission();
			}

			// IsChallenging also requires an existing mission, which CompleteMission relies on
			// when it reads the mission's reward type.
			if (IsChallenging() && Ints[(int)SaveData.INT.MissionValue] >= GetTargetValue()) {
				CompleteMission();
			}
		}

		/// <summary>
		/// 次の任務を選んで、まだ挑戦してない状態にする。
		/// </summary>
		private void PrepareMission()
		{
			MissionData[] list = apdat_.missionData_;
			Ints[(int)SaveData.INT.MissionValue] = 0;
			// With no mission data the day is marked completed at once, so StartMission and
			// IsChallenging stay inactive.
			if (list == null || list.Length == 0) {
				Ints[(int)SaveData.INT.MissionIndex] = -1;
				Ints[(int)SaveData.INT.MissionState] = STATE_COMPLETED;
				return;
			}
			// 同じ日の同じ順番なら同じ任務になる。
			int seed = Ints[(int)SaveData.INT.MissionDay] * 10 + Ints[(int)SaveData.INT.MissionRemaining];
			Ints[(int)SaveData.INT.MissionIndex] = new System.Random(seed).Next(list.Length);
			Ints[(int)SaveData.INT.MissionState] = STATE_NONE;
		}

		/// <summary>
		/// 任務を達成させ、報酬を渡す。
		/// </summary>
		private void CompleteMission()
		{
			MissionData mission = GetTodayMission();
			int reward = GetReward();
			if (mission.rewardType_ == REWARD_COIN) {
				apdat_.AddCoin(reward);
			} else if (mission.rewardType_ == REWARD_POINT) {
				apdat_.AddPoint(reward);
			} else {
				// Any reward type other than coin or point pays money.
				apdat_.AddMoney(reward);
			}
			PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28,
					"任务达成!\n" + AppData.LT(MissionData.REWARD_TEXTS[mission.rewardType_], reward) + " GET!");

			// Clamped so the count never goes negative. After the third completion it reaches 0
			// and the day ends in STATE_COMPLETED instead of preparing another mission.
			Ints[(int)SaveData.INT.MissionRemaining] = AppData.ClampMin(Ints[(int)SaveData.INT.MissionRemaining] - 1, 0);
			if (Ints[(int)SaveData.INT.MissionRemaining] > 0) {
				PrepareMission();
			} else {
				Ints[(int)SaveData.INT.MissionState] = STATE_COMPLETED;
			}
		}

		/// <summary>
		/// 今日の任務。無ければ null。
		/// </summary>
		public MissionData GetTodayMission()
		{
			int index = Ints[(int)SaveData.INT.MissionIndex];
			if (!Lib.CheckLength(apdat_.missionData_, index)) {
				return null;
			}
			return apdat_.missionData_[index];
		}

		/// <summary>
		/// 今日の残りの任務の数。
		/// </summary>
		public int GetTodayRemainingMissionNum()
		{
			return Ints[(int)SaveData.INT.MissionRemaining];
		}

		/// <summary>
		/// 目標値。
		/// </summary>
		private int GetTargetValue()
		{
			MissionData mission = GetTodayMission();
			if (mission == null) {
				// Returning 1 rather than 0 keeps the division in DrawProgressGauge defined when
				// there is no mission.
				return 1;
			}
			return targetValueToOne_ ? 1 : mission.value_;
		}

		/// <summary>
		/// 今日の任務の報酬の量。
		/// </summary>
		public int GetReward()
		{
			MissionData mission = GetTodayMission();
			return mission == null ? 0 : mission.reward_;
		}

		public bool IsChallenging()
		{
			return Ints[(int)SaveData.INT.MissionState] == STATE_CHALLENGING && GetTodayMission() != null;
		}

		public bool IsSuspended()
		{
			return Ints[(int)SaveData.INT.MissionState] == STATE_SUSPENDED;
		}

		/// <summary>
		/// 今日の任務を全て達成したか。
		/// </summary>
		public bool IsCompleted()
		{
			return Ints[(int)SaveData.INT.MissionState] == STATE_COMPLETED;
		}

		/// <summary>
		/// 任務に挑戦する。達成値は 0 から。
		/// </summary>
		public void StartMission()
		{
			if (GetTodayMission() == null || IsCompleted()) {
				return;
			}
			// Starting again resets progress whether the mission was new or suspended; only
			// ResumeMission keeps it.
			Ints[(int)SaveData.INT.MissionValue] = 0;
			Ints[(int)SaveData.INT.MissionState] = STATE_CHALLENGING;
		}

		/// <summary>
		/// 挑戦中の任務を中断する。達成値は残る。
		/// </summary>
		public void SuspendMission()
		{
			if (IsChallenging()) {
				Ints[(int)SaveData.INT.MissionState] = STATE_SUSPENDED;
			}
		}

		/// <summary>
		/// 中断した任務を再開する。
		/// </summary>
		public void ResumeMission()
		{
			if (IsSuspended()) {
				Ints[(int)SaveData.INT.MissionState] = STATE_CHALLENGING;
			}
		}

		/// <summary>
		/// 達成値を加える。
		/// </summary>
		public void AddValue(int value)
		{
			// Progress that arrives while the mission is suspended or not yet started is dropped,
			// not banked.
			if (!IsChallenging()) {
				return;
			}
			Ints[(int)SaveData.INT.MissionValue] += value;
		}

		/// <summary>
		/// 客が今日の任務の対象か。降車の任務で、世代と性別 (targets_、-1 は問わない) が合う客が対象。
		/// </summary>
		public bool IsTarget(Character character)
		{
			MissionData mission = GetTodayMission();
			if (mission == null || mission.type_ != TYPE_GET_DOWN) {
				return false;
			}
			int[] targets = mission.targets_;
			if (targets == null) {
				return true;
			}
			// A null or shorter targets_ array accepts any passenger for the criteria it lacks.
			if (targets.Length > 0 && targets[0] != -1 && character.generation_ != targets[0]) {
				return false;
			}
			if (targets.Length > 1 && targets[1] != -1 && character.gender_ != targets[1]) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// 任務の条件の文。&lt;0&gt; が達成値、&lt;1&gt; が目標値。
		/// </summary>
		public string MakeTodayMissionTermText()
		{
			MissionData mission = GetTodayMission();
			if (mission == null) {
				return string.Empty;
			}
			// Clamped so the text never shows more than the goal: 7 of a target of 5 reads as 5
			// and 5. The two numbers are passed as tab-separated arguments.
			int value = AppData.ClampMax(Ints[(int)SaveData.INT.MissionValue], GetTargetValue());
			return AppData.LT(mission.text_, value + "\t" + GetTargetValue());
		}

		/// <summary>
		/// 達成の割合のゲージ (幅 90、高さ 5)。
		/// </summary>
		public void DrawProgressGauge(Graphics g, int x, int y)
		{
			// Percentage limited to 0..100: 3 of 4 gives 75, and progress past the target still
			// draws a full bar.
			int rate = AppData.Clamp(Ints[(int)SaveData.INT.MissionValue] * 100 / GetTargetValue(), 0, 100);
			int color = Lib.GetColorOfRGB(255, 200, 0);
			Lib.DrawGauge(g, x, y, 90, 5, rate, color, color);
		}
	}
}
