/*
 * Sets up, steps and draws several SubForm screens: the event screen, settings, manual, save,
 * news, wait and main menu, plus helpers for a description dialog, a list refresh and opening a
 * recruit box. Each screen follows the same cycle. An Init method fills shared fields such as
 * array1_, select_, textLay_, value1_ or scrollList_. The Update method reads keys each frame and
 * returns true to stay open or the result of Pop() to close. The Draw method renders from those
 * same fields, so each Init must set every field its Update and Draw read. Event screens branch on
 * eventType_ in all three phases, so a new event type needs a case in each switch.
 */
using java.util;
using kairo.common.cfg;
using kairo.unity.ui;
using kairo.unity.io;
using kairo.unity.surface;
using kairo.unity.util;
using data;
using game;
using ext.util;
using main;
using surface;

namespace form {
	/*
	 * イベント画面、設定、操作説明、セーブ、ニュース、待ち、メインメニューの初期化
	 */
	public partial class SubForm : MyFormBase {

		// イベント画面の種類 (EventMessage の type_ の欠番)
		private const int EVENT_TYPE_PRESENT = 3;
		/// <summary>
		/// These fill event type numbers that have no EventMessage constant. InitEvent, UpdateEvent
		/// and DrawEvent all switch on them next to the EventMessage values, so changing one value
		/// changes all three paths.
		/// </summary>
		private const int EVENT_TYPE_REMOVAL_REQUEST = 4;
		private const int EVENT_TYPE_RESEARCH_COMPLETE = 17;

		/**------------------
		 * イベント画面
		 *///-----------------

		void InitEvent() {
			// array1_ is created only when null, so a value set on the form before Init survives;
			// three zeros is the default.
			frame_ = 0;
			if (array1_ == null) {
				array1_ = new int[]{ 0, 0, 0 };
			}
			// A fresh resource set is built and loaded from record (1, 1) for every event; the
			// background and the pictures drawn in DrawEvent come from resEvent_.
			resEvent_ = new ResourceManager("img.inf", "seb.inf", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			resEvent_.Load(RecordStore.ReadRecord(1, 1), 3);

			// Each type gets its own setup, and jingle_ is set only for some types. The GET types
			// and EVENT_TYPE_RESEARCH_COMPLETE run no Init helper and only set flags. Types
			// without a case fall to InitEventNormal.
			switch (eventType_) {
			case EventMessage.EVENT_MSG_NEW_CUSTOMER:
				InitEventNewCustomer();
				jingle_ = 9;
				break;
			case EVENT_TYPE_PRESENT:
				InitEventPresent();
				break;
			case EVENT_TYPE_REMOVAL_REQUEST:
				InitEventRemovalRequest();
				break;
			case EventMessage.EVENT_MSG_OPENING:
				InitEventOpening();
				break;
			case EventMessage.EVENT_MSG_BUILDING_LEVEL_UP:
				InitEventBuildingLevelUp();
				jingle_ = 9;
				break;
			case EventMessage.EVENT_MSG_RANKING_COMPLETE:
				InitEventRankingAchievement();
				jingle_ = 7;
				break;
			case EventMessage.EVENT_MSG_NEW_BUILDING:
			case EventMessage.EVENT_MSG_ADD_BUILDING:
				InitEventNewBuilding();
				jingle_ = 9;
				break;
			case EventMessage.EVENT_MSG_NEW_TRAIN:
			case EventMessage.EVENT_MSG_ADD_TRAIN:
				InitEventNewTrain();
				jingle_ = 9;
				break;
			case EventMessage.EVENT_MSG_GET_MONEY:
			case EventMessage.EVENT_MSG_GET_COIN:
			case EventMessage.EVENT_MSG_GET_POINT:
			case EventMessage.EVENT_MSG_GET:
				bool1_ = true; // 白く光ってから現れる
				jingle_ = 9;
				break;
			case EventMessage.EVENT_MSG_RECRUIT:
				InitEventRecruit();
				jingle_ = 9;
				break;
			case EventMessage.EVENT_MSG_USE_ITEM:
				InitEventUseItem();
				break;
			case EventMessage.EVENT_MSG_MOVE:
				InitEventMove();
				break;
			case EVENT_TYPE_RESEARCH_COMPLETE:
				jingle_ = 9;
				break;
			default:
				InitEventNormal();
				break;
			}
		}

		/// <summary>
		/// The per-frame step is routed by type, and the handler's result is returned. Ranking
		/// events run their own animation step first and then the normal step, which decides the
		/// result. New customer, present and recruit have no case here and use UpdateEventNormal.
		/// </summary>
		bool UpdateEvent() {
			switch (eventType_) {
			case EVENT_TYPE_REMOVAL_REQUEST:
				return UpdateEventRemovalNormal();
			case EventMessage.EVENT_MSG_OPENING:
				return UpdateEventOpening();
			case EventMessage.EVENT_MSG_RANKING_COMPLETE:
				UpdateEventRankingAchievement();
				return UpdateEventNormal();
			case EventMessage.EVENT_MSG_NEW_BUILDING:
			case EventMessage.EVENT_MSG_ADD_BUILDING:
				return UpdateEventNewBuilding();
			case EventMessage.EVENT_MSG_NEW_TRAIN:
			case EventMessage.EVENT_MSG_ADD_TRAIN:
				return UpdateEventNewTrain();
			case EventMessage.EVENT_MSG_GET_MONEY:
			case EventMessage.EVENT_MSG_GET_COIN:
			case EventMessage.EVENT_MSG_GET_POINT:
			case EventMessage.EVENT_MSG_GET:
				return UpdateEventGet();
			case EventMessage.EVENT_MSG_USE_ITEM:
				return UpdateEventUseItem();
			case EventMessage.EVENT_MSG_MOVE:
				return UpdateEventMove();
			case EVENT_TYPE_RESEARCH_COMPLETE:
				return UpdateEventResearchComplete();
			default:
				return UpdateEventNormal();
			}
		}

		/// <summary>
		/// Drawing runs in layers: the window frame, then the clipped background and picture, then
		/// the text outside the clip.
		/// </summary>
		void DrawEvent(Graphics g) {
			// オープニングは画面全体に描く
			if (eventType_ == EventMessage.EVENT_MSG_OPENING) {
				DrawEventOpening(g, 0, 0);
				return;
			}
			// x and y are the top-left of the picture. Full-screen events skip the window and
			// start 3 pixels from the top instead of below the title bar.
			int x = 5;
			int y = TITLE_HEIGHT + 3;
			if (eventIsFullScreen_) {
				y = 3;
			}
			else {
				DrawWindow(g, eventTitle_, winFlag_);
				// 続きのイベントがあることを示す右向きの矢印
				if (BitUtil.Check(winFlag_, WNDFLAG_RIGHT_ARW)) {
					apdat_.resCom_.DrawSeb(g, winW_ - 12, TITLE_HEIGHT / 2, 40, loopCounter_, 1);
				}
			}

			// 背景
			g.ClipRect(x, y, EventBgWidth, EventBgHeight, true);
			// The clip pushed above limits every picture drawer to EventBgWidth by EventBgHeight.
			resEvent_.DrawSeb(g, x, y, 1);
			switch (eventType_) {
			case EventMessage.EVENT_MSG_CUSTOMER_EVENT:
				DrawEventSad(g, x, y);
				break;
			case EventMessage.EVENT_MSG_NEW_CUSTOMER:
				DrawEventNewCustomer(g, x, y);
				break;
			case EVENT_TYPE_PRESENT:
				DrawEventPresent(g, x, y);
				break;
			case EventMessage.EVENT_MSG_BUILDING_LEVEL_UP:
				DrawEventBuildingLevelUp(g, x, y);
				break;
			case EventMessage.EVENT_MSG_RANKING_COMPLETE:
				DrawEventRankingAchievement(g, x, y);
				break;
			case EventMessage.EVENT_MSG_NEW_BUILDING:
			case EventMessage.EVENT_MSG_ADD_BUILDING:
				DrawEventNewBuilding(g, x, y);
				break;
			case EventMessage.EVENT_MSG_NEW_TRAIN:
			case EventMessage.EVENT_MSG_ADD_TRAIN:
				DrawEventNewTrain(g, x, y);
				break;
			case EventMessage.EVENT_MSG_GET_MONEY:
			case EventMessage.EVENT_MSG_GET_COIN:
			case EventMessage.EVENT_MSG_GET_POINT:
			case EventMessage.EVENT_MSG_GET:
				DrawEventGet(g, x, y);
				break;
			case EventMessage.EVENT_MSG_RECRUIT:
				DrawEventRecruit(g, x, y);
				break;
			case EventMessage.EVENT_MSG_USE_ITEM:
				DrawEventUseItem(g, x, y);
				break;
			case EventMessage.EVENT_MSG_MOVE:
				DrawEventMove(g, x, y);
				break;
			case EVENT_TYPE_RESEARCH_COMPLETE:
				DrawEventResearchCompelte(g, x, y);
				break;
			// Removal requests draw nothing in the picture area; their content comes from
			// DrawEventRemovalRequest in the text pass.
			case EVENT_TYPE_REMOVAL_REQUEST:
				break;
			default:
				DrawEventHappy(g, x, y);
				break;
			}
			// This pairs with the ClipRect above, so the text below is drawn unclipped.
			g.PopClip();

			// 文章
			switch (eventType_) {
			case EVENT_TYPE_REMOVAL_REQUEST:
				DrawEventRemovalRequest(g, x, y);
				break;
			case EventMessage.EVENT_MSG_BUILDING_LEVEL_UP:
				DrawEventBuildingLevelUpText(g, x, y);
				break;
			case EventMessage.EVENT_MSG_USE_ITEM:
				DrawEventUseItemText(g, x, y);
				break;
			case EventMessage.EVENT_MSG_MOVE:
				DrawEventMoveText(g, x, y);
				break;
			default:
				DrawEventText(g, x, y);
				break;
			}
		}

		/**------------------
		 * 設定
		 *///-----------------

		/** 設定の行 { 名前, 値の種類 (GetTouchValue/SetTouchValue), 値の数 } と各値の表示 */
		private static readonly string[] CONFIG_NAMES = {
			"BGM音量", "SE音量", "高速模式", "货币显示", "画面方向", "简易显示", "隐藏墙壁", "隐藏效果", "隐藏气泡", "隐藏图标",
		};
		/// <summary>
		/// CONFIG_TYPES, CONFIG_VALUES and CONFIG_VALUE_STRS run parallel to CONFIG_NAMES by index,
		/// so all four must keep the same length and order. The index found in a values row picks
		/// the label in the strings row, so each pair of rows must be equally long.
		/// </summary>
		private static readonly int[] CONFIG_TYPES = {
			0x00080000, 0x00090000, 0x00070000, 0x000A0000, 0x000B0000, 0x00060000, 0x001f0000, 0x00200000, 0x00210000, 0x00220000,
		};
		/// <summary>
		/// Each row lists the stored values in the order the arrows step through them. For example,
		/// the screen direction row stores -1 or 0.
		/// </summary>
		private static readonly int[][] CONFIG_VALUES = {
			new int[]{ 0, 1, 2, 3, 4, 5 },
			new int[]{ 0, 1, 2, 3, 4, 5 },
			new int[]{ 0, 1 },
			new int[]{ 0, 1 },
			new int[]{ -1, 0 },
			new int[]{ 0, 1 },
			new int[]{ 0, 1 },
			new int[]{ 0, 1 },
			new int[]{ 0, 1 },
			new int[]{ 0, 1 },
		};
		private static readonly string[][] CONFIG_VALUE_STRS = {
			new string[]{ "关", "1", "2", "3", "4", "5" },
			new string[]{ "关", "1", "2", "3", "4", "5" },
			new string[]{ "关", "开" },
			new string[]{ "元", "$" },
			new string[]{ "自动", "固定" },
			new string[]{ "关", "开" },
			new string[]{ "关", "开" },
			new string[]{ "关", "开" },
			new string[]{ "关", "开" },
			new string[]{ "关", "开" },
		};
		/// <summary>
		/// Row pitch in pixels; each drawn box is 2 pixels shorter, which leaves a gap between
		/// rows.
		/// </summary>
		private const int CONFIG_ROW_H = 20;

		/// <summary>
		/// array1_ is reused here to hold the table indexes of the visible rows. select_ counts
		/// visible rows, and array1_[select_] maps back to the table row.
		/// </summary>
		void InitConfig() {
			// 表示する行 (高速モードは開放後、画面方向は広告のないときだけ)
			Vector rows = new Vector();
			// With both optional rows hidden, 8 entries remain and later indexes shift; for
			// example, array1_[2] is then table row 3.
			for (int i = 0; i < CONFIG_TYPES.Length; i++) {
				if (CONFIG_TYPES[i] == 0x00070000 && !apdat_.IsHighspeedModeOpen()) {
					continue;
				}
				if (CONFIG_TYPES[i] == 0x000B0000 && Config.ADMOB_ENABLE) {
					continue;
				}
				rows.Add(i);
			}
			// The rows are copied into a plain int array because the rest of the screen indexes
			// array1_ directly.
			array1_ = new int[rows.Size()];
			for (int i = 0; i < array1_.Length; i++) {
				array1_[i] = (int)rows.ElementAt(i);
			}
			select_ = 0;
		}

		/** 行 row の今の値の番号 */
		private int GetConfigValueIndex(int row) {
			// The stored value is read through GetTouchValue and looked up in the row's values. A
			// value not in the list maps to index 0, so it shows and steps from the first label.
			int v = GetTouchValue(CONFIG_TYPES[row], 0);
			int[] values = CONFIG_VALUES[row];
			for (int i = 0; i < values.Length; i++) {
				if (values[i] == v) {
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// The neighbour of the current value is stored, with no wrap. For example, BGM at 5 is
		/// index 5, and 5 + 1 = 6 is out of range, so nothing changes.
		/// </summary>
		private void ChangeConfig(int row, int add) {
			int[] values = CONFIG_VALUES[row];
			int idx = GetConfigValueIndex(row) + add;
			if (idx < 0 || idx >= values.Length) {
				return;
			}
			SetTouchValue(CONFIG_TYPES[row], values[idx]);
		}

		bool UpdateConfig() {
			if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) { //下
				// Up and down wrap around the visible rows. With 8 rows, down from 7 gives 0, and
				// up from 0 gives (0 - 1 + 8) % 8 = 7.
				select_ = (select_ + 1) % array1_.Length;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) { //上
				select_ = (select_ - 1 + array1_.Length) % array1_.Length;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) { //右
				ChangeConfig(array1_[select_], 1);
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) { //左
				ChangeConfig(array1_[select_], -1);
			}
			else if (apdat_.IsPushSoftLabel(3)) {
				// SaveSystem is called only here, when leaving through soft label 3.
				apdat_.SaveSystem();
				return Pop();
			}
			return true;
		}

		void DrawConfig(Graphics g) {
			DrawWindow(g, "设定", 0);
			int x = 10;
			int y = TITLE_HEIGHT + 10;
			g.PushFont(12);
			for (int i = 0; i < array1_.Length; i++) {
				int row = array1_[i];
				int ry = y + i * CONFIG_ROW_H;
				Lib.FillBox(g, x, ry, 220, CONFIG_ROW_H - 2, new int[]{ Color(160, 170, 190), AppData.ColorWhite });
				if (i == select_) {
					DrawCursorRect(g, x, ry, 220, CONFIG_ROW_H - 2);
				}
				g.SetColor(AppData.ColorBlack);
				g.DrawString(CONFIG_NAMES[row], x + 6, ry + CONFIG_ROW_H / 2 - 1, 32);

				// The current value index decides both the label shown and which arrows appear.
				int idx = GetConfigValueIndex(row);
				g.SetColor(AppData.ColorBlue);
				g.DrawString(CONFIG_VALUE_STRS[row][idx], x + 170, ry + CONFIG_ROW_H / 2 - 1, 34);

				// 左右の矢印は値を一つずつ変える
				int[] values = CONFIG_VALUES[row];
				// Each arrow's touch carries the row type and the target value through Tv, so a
				// tap sets that neighbour value directly. An arrow appears only when a neighbour
				// exists on that side.
				if (idx > 0) {
					g.SetColor(AppData.ColorBlack);
					g.DrawString("←", x + 130, ry + CONFIG_ROW_H / 2 - 1, 34);
					GameView.AddTouch(g, 5, x + 120, ry, 20, CONFIG_ROW_H - 2, Tv(CONFIG_TYPES[row], values[idx - 1]));
				}
				if (idx < values.Length - 1) {
					g.SetColor(AppData.ColorBlack);
					g.DrawString("→", x + 210, ry + CONFIG_ROW_H / 2 - 1, 34);
					GameView.AddTouch(g, 5, x + 200, ry, 20, CONFIG_ROW_H - 2, Tv(CONFIG_TYPES[row], values[idx + 1]));
				}
				// The name area's touch id carries the visible row number i, not the table index.
				GameView.AddTouch(g, 3, x, ry, 120, CONFIG_ROW_H - 2, 0x00020000 | i);
			}
			g.PopFont();
		}

		/**------------------
		 * 操作説明
		 *///-----------------

		void InitManual() {
			// pagesNum_ may be zero. SetManualPage then shows empty text, and paging stays off
			// because it needs more than one page.
			pagesNum_ = apdat_.manuals_.Length;
			textLay_ = new TextLayout();
			textLay_.SetSize(216, 190);
			textLay_.SetColor(Lib.GetColorOfRGB(40, 40, 40));
			textLay_.SetLineSpace(4);
			SetManualPage(0);
		}

		/** ページ page の説明を出す (ページがなければ空) */
		private void SetManualPage(int page) {
			page_ = page;
			// Flush makes the whole page visible at once instead of revealing it over frames.
			textLay_.SetText(page_ < pagesNum_ ? apdat_.manuals_[page_].text_ : string.Empty);
			textLay_.Flush();
		}

		bool UpdateManual() {
			// Paging wraps: with 3 pages, right from page 2 goes to 0 and left from 0 goes to 2.
			if (pagesNum_ > 1 && canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) { //右
				SetManualPage((page_ + 1) % pagesNum_);
			}
			else if (pagesNum_ > 1 && canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) { //左
				SetManualPage((page_ - 1 + pagesNum_) % pagesNum_);
			}
			else if (canvas_.CheckKeyPulse(CR) || apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		void DrawManual(Graphics g) {
			// The page number is shown 1-based; page_ 0 of 3 reads 1/3.
			DrawWindow(g, LT("操作说明") + " " + (page_ + 1) + "/" + pagesNum_, 0);
			int x = 12;
			int y = TITLE_HEIGHT + 8;
			Lib.FillBox(g, x - 2, y - 2, 220, 196, new int[]{ Color(160, 170, 190), AppData.ColorWhite });
			textLay_.Draw(g, x, y);
			if (pagesNum_ > 1) {
				DrawArrowLR(g, y + 96, 228, 190, TouchOption.AnchorType.FULL_HEIGHT);
			}
		}

		/**------------------
		 * セーブ
		 *///-----------------

		void InitSave() {
			// Step 0 shows the saving message and performs the save; step 1 shows the finished
			// message.
			processStep_ = 0;
		}

		bool UpdateSave() {
			frame_++;
			if (processStep_ == 0) {
				// 「保存中」を一度描いてから保存する
				if (frame_ > 2) {
					apdat_.OnSaveGame(true);
					processStep_ = 1;
					frame_ = 0;
				}
			}
			else if (processStep_ == 1) {
				// The finished message closes itself after more than 20 frames, or at once on
				// confirm.
				if (frame_ > 20 || canvas_.CheckKeyPulse(CR)) {
					return Pop();
				}
			}
			return true;
		}

		void DrawSave(Graphics g) {
			DrawWindow(g, "保存", 1);
			g.SetColor(AppData.ColorBlack);
			if (processStep_ == 0) {
				g.DrawString("正在保存…", winW_ / 2, winH_ / 2, 34);
			}
			else {
				g.DrawString("保存完毕", winW_ / 2, winH_ / 2, 34);
				GameView.AddTouch(2);
			}
		}

		/**------------------
		 * ニュース
		 *///-----------------

		public static SubForm MakeNews(int newsId) {
			// Form kind 7 is the news screen. value1_ carries the index into apdat_.news_ that
			// InitNews reads, so it must be a valid index there.
			SubForm frm = new SubForm(7);
			frm.value1_ = newsId;
			return frm;
		}

		void InitNews() {
			News news = apdat_.news_[value1_];
			title_ = news.title_;
			textLay_ = new TextLayout();
			textLay_.SetSize(212, 150);
			// With a speed set, the body is revealed over frames by the Frame calls in UpdateNews.
			textLay_.SetSpeed(2000);
			textLay_.SetColor(Lib.GetColorOfRGB(40, 40, 40));
			textLay_.SetLineSpace(4);
			textLay_.SetText(apdat_.Replace(news.text_, string.Empty));
		}

		bool UpdateNews() {
			textLay_.Frame();
			// seb 47 keeps animating every frame; DrawNews shows it once the text has ended.
			apdat_.resCom_.seb[47].Frame();
			// The first confirm completes a partly revealed text through Flush, and only a confirm
			// after IsEnd closes the form. Soft label 3 closes it at any time.
			if (canvas_.CheckKeyPulse(CR)) {
				if (!textLay_.IsEnd()) {
					textLay_.Flush();
				}
				else {
					return Pop();
				}
			}
			else if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		void DrawNews(Graphics g) {
			DrawWindow(g, "新闻", 0);
			int x = 10;
			int y = TITLE_HEIGHT + 6;
			Lib.FillBox(g, x, y, 220, 24, new int[]{ Color(60, 90, 150), Color(210, 226, 255) });
			g.SetColor(AppData.ColorBlack);
			g.DrawStringBold(title_, x + 110, y + 12, AppData.ColorWhite, 34);
			y += 30;
			Lib.FillBox(g, x, y, 220, 160, new int[]{ Color(160, 170, 190), AppData.ColorWhite });
			textLay_.Draw(g, x + 4, y + 5);
			if (textLay_.IsEnd()) {
				apdat_.resCom_.DrawSeb(g, x + 206, y + 150, 47);
			}
			GameView.AddTouch(2);
		}

		/**------------------
		 * 待ち
		 *///-----------------

		/** value1_ フレーム (0 なら 20) の間「请稍候」を出して閉じる */
		void InitWait() {
			// Negative values also become 20.
			if (value1_ <= 0) {
				value1_ = 20;
			}
		}

		bool UpdateWait() {
			frame_++;
			if (frame_ >= value1_) {
				return Pop();
			}
			return true;
		}

		void DrawWait(Graphics g) {
			// The origin is offset to centre a 180 by 80 panel, so the coordinates below are
			// relative to that panel.
			AppData.SetOffsetPosCenter(g, 180, 80);
			apdat_.resCom_.DrawSeb(g, 0, 0, 105);
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold("请稍候…", 90, 90, AppData.ColorBlack, 2);
		}

		/**------------------
		 * メインメニュー
		 *///-----------------

		void InitMainMenu() {
			menus_ = MAIN_MENU;
			// チュートリアル中は目標のメニューのタブを開く
			TutorialManager tut = TutorialManager.GetInstance();
			if (tut.IsTutoring()) {
				// GetMainMenu returns -1 when the target has no tab; select_ then keeps its
				// earlier value.
				int m = apdat_.GetMainMenu(tut.GetTargetMenu());
				if (m != -1) {
					select_ = m;
				}
			}
			// The first sprite of seb 12 gives the element width (index 4) and height (index 5);
			// the row pitch is that height plus 2.
			int[] sp = apdat_.resCom_.seb[12].GetSprite(0, 0);
			// The list is sized for the selected tab's sub menu. AddSubMenu then stores that same
			// array and resets the selection and scroll.
			int n = SUB_MENU[select_].Length;
			scrollList_ = new ScrollList(1, 5, n, n, sp[5] + 2, 1, 0x000C0000, 0, true)
				.SetElementSize(sp[4], sp[5])
				.SetListAreaHeightMax(196);
			AddSubMenu(SUB_MENU[select_], true);
			UpdateSoftLabel();
			// ステージ情報: 現在利用、合計財産 (万)、品質平均、今月売上 (万)
			value1_ = apdat_.map_.TotalCustomers();
			value2_ = apdat_.TotalProperty();
			int quality = 0;
			foreach (Building facility in apdat_.map_.facilities_) {
				quality += facility.GetQuality();
			}
			// ClampMin with 1 avoids dividing by zero on a map without facilities. The division is
			// integer: qualities 10, 11 and 12 give 11, and 10 and 11 give 10.
			value3_ = quality / AppData.ClampMin(apdat_.map_.facilities_.Size(), 1);
			longValue1_ = BalanceRecordManager.GetInstance().ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly);
		}

		/** サブメニューを並べ替える。reset なら選択とスクロールを先頭に戻す */
		void AddSubMenu(int[] subMenus, bool reset) {
			// scrollList_ may be null, and then only subMenus_ and the selection change. Without
			// reset, select2_ is kept even if the new list is shorter.
			subMenus_ = subMenus;
			if (reset) {
				select2_ = 0;
			}
			if (scrollList_ != null) {
				scrollList_.SetElementsNum(subMenus.Length);
				scrollList_.SetElementsMaxNum(subMenus.Length);
				if (reset) {
					scrollList_.ResetScroll();
				}
			}
		}

		/**------------------
		 * 説明ダイアログ
		 *///-----------------

		/** 説明だけのダイアログを出す */
		private void MakeDescriptionDialog(string text) {
			// The dialog is kept in dialog_, tagged DLGID_DESCRIPTION, as well as being pushed.
			SubForm dlg = MakeDialog(text, "了解", 0, "信息");
			dlg.dialogId_ = DLGID_DESCRIPTION;
			dialog_ = dlg;
			Push(dlg);
		}

		/** 並びを作り直した顧客の一覧をスクロールリストに反映する */
		private void UpdateData() {
			// The count comes from the list for the current page_. A selection past the end moves
			// to the last element, or to 0 for an empty list; 5 entries with select_ 7 gives 4.
			int n = aryList_[page_].Size();
			scrollList_.SetElementsNum(n);
			scrollList_.SetElementsMaxNum(n);
			if (select_ >= n) {
				select_ = n > 0 ? n - 1 : 0;
			}
		}

		/**------------------
		 * 研究員の採用箱
		 *///-----------------

		/** 研究員の採用でもらった箱が残っていれば、道具を使ったときと同じように開けて true */
		private bool OpenResearcherRecruitBox() {
			// Only ITEM_WELCOMEPACK_BOX_ID is checked. With stock, one box is consumed and two
			// forms are pushed: first the use-item event, then the get event.
			ItemData box = apdat_.itemData_[ItemData.ITEM_WELCOMEPACK_BOX_ID];
			if (box.GetStock() <= 0) {
				return false;
			}
			// 中身の種類 (MakeGetEvent の種類) 10:コイン 15:ポイント それ以外:お金
			int getType = 0;
			if (box.type_ == 10) {
				getType = 1;
			}
			else if (box.type_ == 15) {
				getType = 2;
			}
			box.SubStock(1);
			Push(MakeEvent(EventMessage.EVENT_MSG_USE_ITEM, box.name_, new int[]{ getType, box.id_ }, false));
			// The amount is Lib.Random(box.value_). The get form gets winFlag_ 2 and bool1_ true,
			// the same flag InitEvent sets for GET types.
			SubForm lf = MakeGetEvent(getType, -1, Lib.Random(box.value_), false);
			lf.winFlag_ = 2;
			lf.bool1_ = true;
			Push(lf);
			return true;
		}
	}
}
