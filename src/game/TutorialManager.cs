/*
 * Guides the player through the tutorial table one row at a time. The step number lives in the
 * game save, and the current row is looked up from it on every call. Update moves to the next row
 * once all of that row's condition terms pass. With no game save, or a step that Lib.CheckLength
 * rejects, nothing is tutored and every query reports -1 or nothing.
 */
using data;
using ext.util;
using kairo.unity.ui;
using main;

namespace game
{
	/// <summary>
	/// チュートリアルの管理クラス。TutorialData の行を順に1つずつ案内し、
	/// その行の条件スクリプトを全て満たすと次へ進む。進み具合はゲームのセーブに残る。
	/// </summary>
	public class TutorialManager
	{
		/// <summary>
		/// 指し示すものの種類 (TutorialData.targetType_)。
		/// </summary>
		public const int TARGET_TYPE_MENU = 0;			// メニュー (target_ がメニュー番号)

		private static TutorialManager instance_;

		private static AppData apdat_
		{
			get { return AppData.GetInstance(); }
		}

		static TutorialManager()
		{
			instance_ = new TutorialManager();
		}

		private TutorialManager()
		{
		}

		public static TutorialManager GetInstance()
		{
			return instance_;
		}

		/// <summary>
		/// 案内中の行。ゲーム前か、全て済んでいれば null。
		/// </summary>
		private TutorialData GetCurrent()
		{
			if (apdat_.save_ == null) {
				return null;
			}
			int step = apdat_.save_.ints[(int)SaveData.INT.TutorialStep];
			if (!Lib.CheckLength(apdat_.tutorialData_, step)) {
				return null;
			}
			return apdat_.tutorialData_[step];
		}

		public bool IsTutoring()
		{
			return GetCurrent() != null;
		}

		/// <summary>
		/// 指し示すメニューの番号。案内中でないか、メニューを指していなければ -1。
		/// </summary>
		public int GetTargetMenu()
		{
			TutorialData t = GetCurrent();
			return t == null || t.targetType_ != TARGET_TYPE_MENU ? -1 : t.target_;
		}

		/// <summary>
		/// 指し示すものの種類 (TARGET_TYPE_*)。案内中でなければ -1。
		/// </summary>
		public int GetTargetType()
		{
			TutorialData t = GetCurrent();
			return t == null ? -1 : t.targetType_;
		}

		/// <summary>
		/// 案内中の行の条件を全て満たしていれば、次の行へ進む。
		/// </summary>
		public void Update()
		{
			TutorialData t = GetCurrent();
			if (t == null) {
				return;
			}
			// A row with no terms advances on the first Update.
			if (t.termScript_ != null) {
				foreach (int[] term in t.termScript_) {
					// One failing term keeps the step where it is; every term must pass.
					if (!apdat_.CheckTerm(term)) {
						return;
					}
				}
			}
			// Advances at most one row per call. Because the step sits in the save, progress is
			// saved along with the game.
			apdat_.save_.ints[(int)SaveData.INT.TutorialStep]++;
		}

		/// <summary>
		/// 案内の枠 (幅 220、高さ 38) を描く。
		/// </summary>
		public void Draw(Graphics g, int x, int y)
		{
			TutorialData t = GetCurrent();
			if (t == null) {
				return;
			}
			int step = apdat_.save_.ints[(int)SaveData.INT.TutorialStep];
			Lib.FillBox(g, x, y, 220, 38, new int[] { AppData.ColorLightGray, AppData.ColorWhite });
			// The font pushed here is popped at the end, which leaves the caller's font in place.
			g.PushFont(10);
			g.SetColor(AppData.ColorBlue);
			// The step is shown one-based, so step 0 of a 5-row table reads 1/5.
			g.DrawString(AppData.LT("教程 <0>/<1>", (step + 1) + "\t" + apdat_.tutorialData_.Length), x + 6, y + 3);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(t.text_, x + 6, y + 20);
			g.PopFont();
		}
	}
}
