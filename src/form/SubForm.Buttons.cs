/*
 * Drawing helpers for the sub form cover the info panel under the main menu, ranking reward boxes,
 * station-profit and season-event list rows, a checkbox, several button styles, chip model and
 * item icons, and the scroll list. Each helper draws at the coordinates it is given. Interactive
 * parts register their touch area with GameView.AddTouch or AddButton right after drawing, using
 * the same rectangle. Pushed fonts are popped on every return path. DrawScrollList hands each
 * visible element to ScrollListElementRender and then adds that element's touch.
 */
using System;
using System.Text.RegularExpressions;
using java.util;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using main;
using form;
using menu;
using surface;
using ext.util;
using kairo.unity.graph;

namespace form
{
	/**
	 * セカンダリメニュー画面
	 */
	public partial class SubForm : MyFormBase
	{

		/// <summary>
		/// The content is chosen by MAIN_MENU[select_]. Value 0 shows the next population goal, 1
		/// the six target customers, 2 today's mission, and any other value the stage summary. Most
		/// text is centred on x + 120 over the sprite 92 background.
		/// </summary>
		private void DrawMainMenuUnderBox(Graphics g, int x, int y)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 92);

			int sebId = MAIN_MENU [select_];

			if (sebId == 0) {
				// 目標
				g.PushFont(10);
				Lib.DrawTextBox (g, "下一目标", main.AppData.ColorWhite, x + 82, y + 5, 76, 14, new int[]{ Color (0xff, 0xaf, 0xbe, 0xff), Color (0xed, 0x45, 96, 0xff) });

				int population = apdat_.save_.ints [(int)SaveData.INT.Population];
				int target = apdat_.GetNextPopulation ();

				int y1 = y + 23;
				int y2 = y + 38;
				// Once population reaches the target, a fixed two-line message replaces the goal
				// text.
				if (population >= target) {
					g.SetColor (0x4f, 0x4f, 0x4f);
					g.DrawString ("已达成", x + 120, y1, 2);
					g.DrawString ("等到月底", x + 120, y2, 2);
				} else {
					// 人口 1,234,567人 を目標に掲げています。
					String[] texts = new string[]{ apdat_.map_.GetMapData().name_, "人口", Comma(target), "人为目标", "现在", LT("<0>人", Comma(population)), "以及", LT("<0>人", Comma(apdat_.GetPopulationToTownLevelUp())) };
					int[] width = new int[texts.Length];
					for (int i = 0; i < width.Length; i++) {
						width[i] = Lib.StringWidth(g, texts[i]);
					}
					// Each line is drawn as four pieces so the numbers can be bold. w1 and w2 are
					// the piece widths plus 12 for the gaps, and they centre each line on x + 120.
					int w1 = width[0] + width[1] + width[2] + width[3] + 12;
					int w2 = width[4] + width[5] + width[6] + width[7] + 12;

					g.SetColor (main.AppData.ColorBlue);
					g.DrawString (texts [0], x + 120 - w1 / 2, y1);
					g.DrawString (texts [1], x + 120 - w1 / 2 + width[0] + 6, y1);
					g.DrawString (texts [3], x + 120 - w1 / 2 + width[0] + width[1] + width[2] + 12 + 1, y1);
					g.DrawString (texts [4], x + 120 - w2 / 2, y2);
					g.DrawString (texts [6], x + 120 - w2 / 2 + width[4] + width[5] + 12, y2);

					g.SetColor (main.AppData.ColorWhite);
					g.DrawStringBold (texts [2], x + 120 - w1 / 2 + width[0] + width[1] + 12, y1, main.AppData.ColorBlack);
					g.DrawStringBold (texts [5], x + 120 - w2 / 2 + width[4] + 6, y2, main.AppData.ColorBlack);
					g.DrawStringBold (texts [7], x + 120 - w2 / 2 + width[4] + width[5] + width[6] + 12, y2, main.AppData.ColorBlack);
				}
				g.PopFont();
			} else if (sebId == 1) {
				// 調査目標

				g.SetColor (main.AppData.ColorBlack);

				g.PushFont (10);
				g.DrawString ("调査目标", x + 120, y + 6, 2);
				g.PopFont ();

				// Six slots are spaced 32 apart, starting at x + 38. An unset slot (id -1) shows
				// sprite 116 instead of a figure.
				for (int i = 0; i < 6; i++) {
					int x1 = x + 29 + 9 + i * 32;
					int y1 = y + 46;
					int id = apdat_.GetTargetCustomerId (i);
					if (id == -1) {
						// 未設定
						apdat_.resCom_.DrawSeb (g, x1, y1, 116);
						continue;
					}

					data.Character character = apdat_.characters_[id];
					apdat_.DrawHuman (g, x1, y1, 1, loopCounter_, character, 100, -1);

					// レベル
					int width = 11 + Lib.MeasureNumImageWidth (character.level_, 77);
					// The badge is 11 pixels plus the digit width. The icon starts half of that
					// left of x1 and the number ends half of it right of x1, so the pair is
					// centred over the figure.
					apdat_.resCom_.DrawSeb (g, x1 - width / 2, y1 - 6, 117);
					apdat_.DrawNumImage (g, character.level_, 77, x1 + width / 2, y1 - 6, 4, false, 100);

					// 経験値バー
					Lib.DrawGauge(g, x1 - 11, y1 + 3, 22, 4, character.GetExpRate(), Color(27, 0xd1, 42, 0xff), Color(27, 0xd1, 42, 0xff));

					// レジデンツアイコン
					if (character.isResidents_) {
						apdat_.resCom_.DrawSeb (g, x1 - 14, y1 - 28, 114);
					}

					// 季節アイコン
					if (apdat_.IsSeason(character.season_) && loopCounter_ / 20 % 2 == 0) {
						// The season icon is shown only for characters whose season is current.
						// loopCounter_ / 20 % 2 makes it blink, visible 20 frames out of every 40.
						apdat_.resCom_.DrawSeb (g, x1 + 1, y1 - 31, 119, character.season_);
					}
				}
			} else if (sebId == 2) {
				// 毎日のミッション

				if (apdat_.IsMenuOpen (MenuHandler.ID_MISSION)) {
					// 解放されている場合
					g.PushFont (10);
					g.SetColor (main.AppData.ColorBlack);
					g.DrawStringBold (LT ("<0>/<1>", apdat_.GetRealMonth() + "\t" + apdat_.GetRealDay()), x + 34, y + 7, main.AppData.ColorWhite, 4);
					g.DrawStringBold ("今日的任务", x + 39, y + 7, main.AppData.ColorWhite);

					MissionManager missionManager = MissionManager.GetInstance ();
					MissionData mission = missionManager.GetTodayMission ();
					// A completed mission replaces the rest of the panel. A null mission leaves
					// only the header. Both early returns pop the font pushed above.
					if (missionManager.IsCompleted ()) {
						g.SetColor (0x4f, 0x4f, 0x4f);
						g.DrawString ("明天也要挑战。", x + 120, y + 28, 2);
						g.PopFont ();
						return;
					}
					if (mission == null) {
						g.PopFont ();
						return;
					}
					g.DrawString (LT(MissionData.REWARD_TEXTS [mission.rewardType_], missionManager.GetReward()), x + 240 - 23, y + 7, 4);

					// While a mission is in progress, the panel shows the progress gauge and its
					// terms. Otherwise it shows the challenge button with the remaining count, and
					// the label changes when the mission is suspended.
					if (missionManager.IsChallenging ()) {
						missionManager.DrawProgressGauge (g, x + 24, y + 22);
						g.SetColor (main.AppData.ColorBlack);
						g.DrawString (missionManager.MakeTodayMissionTermText (), x + 120, y + 38, 2);
						g.PopFont ();
					} else {
						// まだ挑戦してない
						g.PopFont ();
						int x1 = x + 77;
						int y1 = y + 28;
						int sebId1 = 129;
						apdat_.resCom_.DrawSeb (g, x1, y1, sebId1);
						g.SetColor (main.AppData.ColorWhite);
						String text = missionManager.IsSuspended () ? "继续" : "挑战";
						g.DrawString (text, x1 + 43, y1 + 11, 34);
						apdat_.DrawNumberCircle (g, x1 +  86 - 5, y1, missionManager.GetTodayRemainingMissionNum());

						GameView.AddButton (g, x1, y1, 86, 23, sebId1, GameView.V_BUTTON | 25, TouchOption.FORM);
						// 位置はズレるがmargin指定しない

						TutorialManager tutorialManager1 = TutorialManager.GetInstance ();
						if (tutorialManager1.IsTutoring () && tutorialManager1.GetTargetMenu () == MenuHandler.ID_MISSION) {
							apdat_.resCom_.DrawSeb (g, x1 + 86 + 2 + loopCounter_ / 10 % 2, y1 + 2, 139); // 手
						}
					}
				} else {
					// 解放されていない場合
					int x1 = x + 1;
					int y1 = y + 1;
					// While the mission menu is locked, the whole grey box is touchable and
					// carries the same V_BUTTON | 25 value as the challenge button.
					Lib.DrawTextBox (g, "？？？？", main.AppData.ColorWhite, x1, y1, 234, 53, new int[]{ Color (139, 138, 146, 255) });
					GameView.AddTouch (g, 5, x1, y1, 234, 53, GameView.V_BUTTON | 25);
				}
			} else {
				// ステージ情報
				y += 5;
				g.PushFont (10);
				g.SetColor (main.AppData.ColorBlue);

				data.MapData mdata = apdat_.map_.GetMapData ();

				g.DrawString (LT("Lv<0>", apdat_.save_.ints[(int)SaveData.INT.TownLv]), x + 7, y);
				g.DrawString (mdata.name_, x + 66, y, 2);
				g.DrawString (apdat_.GetStationName (mdata.id_), x + 136, y, 2);
				int rank = apdat_.GetMapRank (mdata.id_);
				// Ranks above 100 are shown as ---.
				String rankStr = rank <= 100 ? "" + rank : "---";
				g.DrawString (LT("(<0>位)", rankStr), x + 172, y);

				// The title row was drawn 5 pixels lower; y is restored before the statistics
				// rows.
				y -= 5;

				g.SetColor (main.AppData.ColorBlack);
				g.DrawString ("人口", x + 9, y + 17);
				g.DrawString (":", x + 52, y + 17);
				g.DrawString (LT("<0>人", apdat_.save_.ints[(int)SaveData.INT.Population]), x + 59, y + 17);
				g.DrawString ("合计财产", x + 9, y + 29);
				g.DrawString (":", x + 52, y + 29);
				g.DrawString (LT("<0>万", Comma(value2_)), x + 59, y + 29);
				g.DrawString ("品质平均", x + 9, y + 41);
				g.DrawString (":", x + 52, y + 41);
				g.DrawString (LT("<0>", value3_), x + 59, y + 41);

				// The second column reuses the same offsets, shifted right by 30.
				x += 30;
				g.DrawString ("现在利用", x + 96, y + 17);
				g.DrawString (":", x + 142, y + 17);
				g.DrawString (LT("<0>人", Comma(value1_)), x + 149, y + 17);
				g.DrawString ("今月利用", x + 96, y + 29);
				g.DrawString (":", x + 142, y + 29);
				g.DrawString (LT("<0>人", Comma(apdat_.save_.ints[(int)SaveData.INT.CustomerMonth])), x + 149, y + 29);
				g.DrawString ("今月销售", x + 96, y + 41);
				g.DrawString (":", x + 142, y + 41);
				g.DrawString (LT("<0>万", Comma(longValue1_)), x + 149, y + 41);
				g.PopFont();
			}
		}

		/**
		 * ランキング報酬のボックスを表示する
		 */
		private void DrawRankingBonusBox(Graphics g, int x, int y, int type, int value)
		{
			// 背景
			Lib.FillBox (g, x, y, 121, 31, new int[]{ Color (77, 63, 31, 0xff), Color (101, 81, 46, 0xff) });

			// アイコン
			DrawRankingBonusIcon (g, x + 5, y, type, value);

			// 名称
			DrawRankingBonusName (g, x + 77, y + 15, type, value);
		}

		/**
		 * ランキング報酬のアイコンを表示する
		 */
		private void DrawRankingBonusIcon(Graphics g, int x, int y, int type, int value)
		{
			// Item rewards draw the item icon, with value as the index into itemData_. Every other
			// type draws a box with the sprite RANKING_BONUS_ICON_SEBS[type], so type must be a
			// valid index there.
			if (type == RANKING_BONUS_TYPE_ITEM) {
				data.ItemData[] itemData = apdat_.itemData_;
				data.ItemData item = itemData [value];
				DrawItemIcon (g, item, x, y, false, false);
			} else {
				Lib.FillBox (g, x, y, 31, 31, new int[]{ Color (255, 236, 181, 0xff), Color(225, 194, 108, 0xff) });
				apdat_.resCom_.DrawSebAnchor (g, x + 15, y + 15, RANKING_BONUS_ICON_SEBS [type], 34);
			}
		}

		/**
		 * ランキング報酬の名称を表示する
		 */
		private void DrawRankingBonusName(Graphics g, int x, int y, int type, int value)
		{
			// Items show their name. Other rewards draw value as a number image, and only
			// RANKING_BONUS_TYPE_MONEY adds the money format.
			if (type == RANKING_BONUS_TYPE_ITEM) {
				// アイテム
				ItemData[] itemData = apdat_.itemData_;
				data.ItemData item = itemData [value];
				g.SetColor (main.AppData.ColorWhite);
				g.DrawString (item.name_, x, y, 34);
				return;
			}

			String str = "" + value;
			if (type == RANKING_BONUS_TYPE_MONEY) {
				// 金額
				str = LT ("<0>万", Comma (value));
			}

			apdat_.DrawNumImage (g, str, 26, x, y, 34, false, 100);
		}

		/**
		 * 各駅別売上リストエレメント
		 */
		private void StationProfitsListRender(Graphics g, int index, int x, int y)
		{
			// index picks a map id from ary1_. A map with save data shows its last profits, with
			// icon 34 placed 2 pixels left of the width DrawNumImage returns. A map without save
			// data shows a placeholder and is darkened.
			int id = (int)ary1_.ElementAt (index);
			data.MapData mapData = apdat_.mapList_ [id];

			Lib.FillBox (g, x, y, 200, 44, new int[]{ Color (138, 138, 138, 0xff), Color (255, 243, 235, 0xff) });

			int x1 = x + 1;
			int y1 = y + 1;
			g.ClipRect (x1, y1, 45, 42, true);
			g.DrawImage (apdat_.resCom_.img [mapData.imgId_], x1, y1, 1, 25, 45, 42);
			g.PopClip ();

			g.PushFont (10);
			g.SetColor (main.AppData.ColorBlack);
			g.DrawString (mapData.name_, x + 51, y + 10);
			g.DrawString (apdat_.GetStationName(id), x + 139, y + 10);

			if (apdat_.SaveDataExists (id)) {
				// 売上
				int width = apdat_.DrawNumImage (g, LT ("<0>万", Comma (apdat_.GetMapLastProfits (id))), 26, x + 193, y + 28, 4, false, 100);
				apdat_.resCom_.DrawSebAnchor (g, x + 193 - width - 2, y + 27, 34, 4);
			} else {
				g.DrawString ("尚未开发…", x + 45 + 76, y + 27, 2);
				Lib.FillAlpha (g, Lib.BLACK, x, y, 200, 44);
			}
			g.PopFont ();
		}

		/**
		 * 季節イベント選択 リストボックス
		 */
		private void DrawSeasonEventSelectListBox(Graphics g, int x, int y, int index){
			// ary1_ holds the SeasonEventData rows, array1_ the per-row check value and array2_
			// the checkbox animation frame. An array1_ value of 0 is passed to DrawCheckBox as
			// checked, and it also greys the name and dims the cost.
			SeasonEventData seasonEvent = ary1_.ElementAt (index) as SeasonEventData;
			bool isTax = array1_ [index] == 0;

			Lib.FillBox (g, x, y, 212, 38, new int[]{ Color (228, 228, 228, 0xff), main.AppData.ColorWhite });

			DrawCheckBox (g, x + 5, y + 12, index, array2_ [index], isTax);

			g.PushFont (10);
			if (seasonEvent.state_ == SeasonEventData.STATE_EXIST) {
				// 表示中

				g.SetColor (97, 97, 97);
				g.DrawString (LT("<0>月", (long)seasonEvent.month_ + 1), x + 65, y + 5, 4);
				g.SetColor (isTax ? Color (0xb8, 0xb8, 0xb8, 0xff): Color (97, 97, 97, 0xff));
				g.DrawString (seasonEvent.name_, x + 69, y + 5);

				if (isTax) {
					g.SetRenderMode (RenderType.BLACK, 128);
				}
				int cost = SeasonEventManager.GetInstance().GetCost(seasonEvent);
				int costImageWidth = DrawCostNumImage (g, seasonEvent.costType_, cost, NUM_COLOR_ENOUGH, x + 206, y + 23, 4);
				if (isTax) {
					g.SetRenderMode ();
				}

				// お金不足なら矢印表示
				if (!apdat_.CheckCost(cost, seasonEvent.costType_)) {
					apdat_.resCom_.DrawSebAnchor (g, x + 206 - costImageWidth - 2 - 9, y + 23 - 7 + loopCounter_ / 10 % 2, 138, 2);
				}
			} else {
				// 非表示
				g.SetColor (97, 97, 97);
				g.DrawString ("？？？？", x + 122, y + 19, 34);
			}

			g.PopFont ();

			// The whole 212 x 38 row is touchable, with value 0x20000 | index.
			GameView.AddTouch(g, 11, x, y, 212, 38, 0x20000 | index, TouchOption.Create().Margin (0, 0, 0, 0));
		}

		/**
		 * チェックボックスを表示する
		 */
		private void DrawCheckBox(Graphics g, int x, int y, int index, int frame, bool isChecked)
		{
			// The knob position eases between 16 and -1 and the render value between 128 and 255,
			// over five steps of frame. Checked runs from 16 to -1 with the value rising;
			// unchecked runs the reverse.
			Lib.FillBox (g, x, y, 38, 14, new int[]{ Color (151, 152, 183, 255), Color (85, 85, 113, 255) });

			int sx;
			int tr;
			if (isChecked) {
				sx = Graph.Easing (16, -1, 5, frame, 80);
				tr = Graph.Easing (128, 255, 5, frame, 80);
			} else {
				sx = Graph.Easing (-1, 16, 5, frame, 80);
				tr = Graph.Easing (255, 128, 5, frame, 80);
			}

			g.SetRenderMode (RenderType.BLACK, tr);
			apdat_.resGame_.DrawSeb (g, x + sx, y -5, 13, 0);
			g.SetRenderMode ();
		}

		/**
		 * 現在の研究者レベルによって表示するテキストを更新する。
		 */
		private void UpdateResearcherLevelUpTexts() {

			// The first line is a random pick from RESEARCHER_LEVEL_UP_TEXTS[0][kind]. kind is 1
			// at max level, 2 when no item in ary1_ has stock, and 0 otherwise; max level takes
			// priority. The level max is substituted into that line, and the other two lines are
			// fixed.
			bool noItem = true;
			foreach (ItemData item in ary1_) {
				if (item.GetStock () > 0) {
					noItem = false;
					break;
				}
			}

			// マックスか
			int typeOfMax;
			if (researcher_.IsLevelMax()) {
				// マックス
				typeOfMax = 1; // [1]
			} else if (noItem) {
				// アイテムを持ってない
				typeOfMax = 2; // [2]
			} else {
				typeOfMax = 0;
			}
			string[] candidates = RESEARCHER_LEVEL_UP_TEXTS [0] [typeOfMax];
			// ランダム
			string text1 = candidates [Lib.Random (candidates.Length)];
			text1 = LT (text1, researcher_.GetLevelMax());
			string text2 = RESEARCHER_LEVEL_UP_TEXTS [1] [0] [0];
			string text3 = RESEARCHER_LEVEL_UP_TEXTS [2] [0] [0];
			textAry_ = new string[] { text1, text2, text3 };
		}

		/**
		 * 左右にキャラを表示する
		 */
		private void DrawSideCharas(Graphics g, int x, int y, int padding, int sebId, int frame, int imgId)
		{
			// Frames sebId + 1 and sebId + 2 are drawn at x minus and plus half of padding.
			apdat_.DrawChara (g, x - padding / 2, y, sebId + 1, frame, imgId, 100);
			apdat_.DrawChara (g, x + padding / 2, y, sebId + 2, frame, imgId, 100);
		}

		/**
		 * ボタンのベースを表示する
		 */
		private void DrawButtonBase(Graphics g, int x, int y, int w)
		{
			// A three-slice button 24 tall. The left cap is frame 0, frame 1 is stretched to w - 4
			// from x + 2, and the right cap frame 2 starts at x + w - 2, leaving 2 pixels for each
			// cap.
			apdat_.resCom_.DrawSeb (g, x, y, 32, 0);
			apdat_.DrawSebScale (g, x + 2, y, apdat_.resCom_.seb [32], 1, w - 4, 24);
			apdat_.resCom_.DrawSeb (g, x + 2 + w - 4, y, 32, 2);
		}

		/**
		 * ボタンを表示する
		 */
		private void DrawButton(Graphics g, String str, int x, int y, int w, int touchId = 0, int touchValue = 0, TouchOption touchOption = null)
		{
			DrawButtonBase (g, x, y, w);

			g.SetColor (50, 50, 50);
			// width is measured before any angle-bracket tag is removed. The tag is placed at the
			// left end of that span and the remaining text at its right end, which leaves room
			// between them. Only the first match is looked up, but Replace removes every identical
			// copy.
			int width = Lib.StringWidth (g, str);

			// アイコン付きなら（<0>部分をアイコンに変換して表示させる）
			Match match = Regex.Match (str, "<[^>]*>");
			if (match.Success) {
				string icon = match.Value;
				str = str.Replace (icon, "");
				g.DrawString (icon, x + w / 2 - width / 2, y + 12, 32);
			}

			g.DrawStringBold (str, x + w / 2 + width / 2, y + 12, Lib.GetColorOfRGB (215, 215, 215), 36);

			// The touch area is w x 24 and is added only for a non-zero touchId.
			if (touchId != 0) {
				GameView.AddTouch (g, touchId, x, y, w, 24, touchValue, touchOption);
			}
		}

		/**
		 * ボタンを表示する（2）
		 */
		private void DrawButton2(Graphics g, String str, int x, int y, int seb, int color, int touchId = 0, int touchValue = 0, TouchOption touchOption = null)
		{
			// Size comes from frame 0 of sprite seb. Text is laid out inside it with 4-pixel top
			// and bottom insets.
			int[] spr = apdat_.resCom_.seb [seb].GetSprite (0, 0);
			int w = spr [4];
			int h = spr [5];

			apdat_.resCom_.DrawSeb (g, x, y, seb);
			g.SetColor (50, 50, 50);
			TextLayout.Draw (g, str, x, y + 4, w, h - 8, color, 2, 34);

			if (touchId != 0) {
				GameView.AddTouch (g, touchId, x, y, w, h, touchValue, touchOption);
			}
		}

		/**
		 * ボタンの下にキャラクターを表示するタイプのボタン
		 */
		private void DrawButtonWithChara(Graphics g, String str, int x, int y, int w, data.Character chara, int touchId = 0, int touchValue = 0, TouchOption touchOption = null)
		{
			// ボタンを表示
			DrawButton (g, str, x, y, w, touchId, touchValue, touchOption);

			// 文字幅を取得して、+と重なるのを防ぐ
			int width = g.GetFont ().StringWidth (str);
			// x1 sits 10 pixels left of where the centred text begins. The figure is drawn at y +
			// 30 and clipped to a 14 x 15 window near x1.
			int x1 = x + (w - width) / 2 - 10;

			// キャラクター画像を表示
			g.ClipRect (x1 - 8, y + 5, 14, 15, true);
			apdat_.DrawHuman (g, x1, y + 30, 1, 0, chara, 100, -1);
			g.PopClip ();
		}

		/**
		 * コインボタンを表示する
		 */
		private void DrawCoinButton(Graphics g, String str, int coinNum, int x, int y, int touchId = 0, int touchValue = 0)
		{
			// ボタン
			apdat_.resCom_.DrawSeb (g, x, y, 32, 0);
			// A fixed 94-wide form of DrawButtonBase: the middle is 90 wide and the right cap sits
			// at x + 92, matching the 94 x 24 touch area.
			apdat_.DrawSebScale (g, x + 2, y, apdat_.resCom_.seb [32], 1, 90, 24);
			apdat_.resCom_.DrawSeb (g, x + 2 + 94 - 4, y, 32, 2);

			// コイン＋数値
			apdat_.resCom_.DrawSeb (g, x + 5, y + 4, 55);
			apdat_.DrawNumImage (g, coinNum, 26, x + 17, y + 12, 1, false, 100);

			g.SetColor (50, 50, 50);
			g.DrawStringBold (str, x + 60, y + 12, Lib.GetColorOfRGB (215, 215, 215), 34);

			if (touchId != 0) {
				GameView.AddTouch (g, touchId, x, y, 94, 24, touchValue);
			}
		}

		/**
		 * キャンセルボタンを表示する
		 */
		private void DrawCancelButton(Graphics g, int x, int y, int key = 0x16)
		{
			apdat_.resCom_.DrawSeb (g, x, y, 33);

			// The 22 x 22 touch area gets 20-pixel margins on every side. Its value is V_BUTTON |
			// key.
			GameView.AddTouch (g, 5, x, y, 22, 22, V_BUTTON | key, TouchOption.Create().Margin (20, 20, 20, 20));
		}

		/**
		 * 投資ボタン
		 */
		private void DrawInvestButton(Graphics g, String str, int x, int y, bool focus, int touchId = 0, int touchValue = 0)
		{
			// focus dims the sprite and greys the text. The 96 x 30 touch area gets 10-pixel
			// margins.
			if (focus) {
				g.SetRenderMode (RenderType.BLACK, 128);
			}

			apdat_.resCom_.DrawSeb (g, x, y, 85);

			if (focus) {
				g.SetRenderMode ();
			}

			if (focus) {
				g.SetColor (0xbd, 0xbd, 0xbd);
			} else {
				g.SetColor (AppData.ColorBlack);
			}

			g.DrawString (str, x + 48, y + 15, 34);

			// ビューにも追加
			if (touchId != 0) {
				GameView.AddTouch (g, touchId, x, y, 96, 30, touchValue, TouchOption.Create().Margin(10, 10, 10, 10));
			}
		}

		/**
		 * チップモデルを表示する
		 */
		private void DrawScaledChipModel(Graphics g, ChipModel model, int x, int y, int scale)
		{
			if (model == null) {
				return;
			}

			Seb seb = apdat_.resChip_.seb[model.seb_];
			int[] spr = seb.GetSprite(0, 0);
			// scale is a percentage, so a 64-pixel sprite at scale 50 is drawn 32 wide.
			int w = spr[4] * scale / 100;
			int h = spr[5] * scale / 100;

			int frame = 0;

			// UNSEEN models keep frame 0; others use AppData.ClampMax(2, last frame index). Type 7
			// always uses frame 2, overriding both.
			if (!model.Check(ModelFlag.UNSEEN)) {
				frame = AppData.ClampMax(2, seb.GetMaxFrame() - 1);
			}

			if (model.type_ == 7) {
				frame = 2;
			}

			apdat_.DrawSebScale(g, x, y, seb, frame, w, h);
		}

		/**
		 * アトリビュートを表示する
		 */
		private void DrawAttributeIcon(Graphics g, int attribute, int x, int y)
		{
			// Attribute 0 or less draws nothing, and attribute 1 uses frame 0.
			int frame = attribute - 1; // NONEがデフォルトで-1に置き換えている
			if (frame < 0) {
				return;
			}
			apdat_.resCom_.DrawSeb (g, x, y, 56, frame);
		}

		/**
		 * アイテムアイコンを表示する
		 */
		private void DrawItemIcon(Graphics g, data.ItemData item, int x, int y, bool drawsStock = false, bool darkNoStock = true, bool darkNoMoney = false, bool newMark = true)
		{
			// Sheet img[45] holds 10 icons per row, each 32 pixels. Icon 23 is read from (96, 64).
			g.DrawImage (apdat_.resCom_.img [45], x, y, item.icon_ % 10 * 32, item.icon_ / 10 * 32, 32, 32);

			if (drawsStock) {
				apdat_.DrawNumImage (g, "×" + item.GetStock (), 96, x + 31, y + 24, 4, false, 100);
			}

			// アイテム残数0ならグレーアウト
			if ((darkNoStock && item.GetStock () == 0) || (darkNoMoney && !apdat_.CheckPoint (item.GetPrice ()))) {
				Lib.FillAlpha (g, Lib.BLACK, x, y, 32, 32);
			}

			// 新着アイテム
			if (newMark && item.new_) {
				apdat_.resCom_.DrawSeb (g, x + 1, y + 1, 65);
			}

			// 一度表示したら新着の表示を消す
			item.deleteNew_ = true;
		}

		/**
		 * スクロールリストを描画する
		 */
		private void DrawScrollList(Graphics g, int x, int y)
		{
			// In LANDSCAPE, elements fill rows of column items and scroll vertically. Otherwise
			// they fill columns of row items and scroll horizontally. ew1 is the visible width:
			// for 3 columns of 60 with spacing 4, it is 64 * 3 - 4 = 188 plus margin[1].
			int x1 = x;
			int y1 = y;

			ScrollList sl = scrollList_;
			int ew = sl.elementWidth;
			int eh = sl.elementHeight;
			int ewUnit = ew + sl.GetColumnSpace ();
			int ehUnit = sl.GetElementHeight ();
			int column = sl.GetWidth ();
			int row = sl.GetHeight ();
			int ew1 = ewUnit * column - sl.GetColumnSpace () + sl.GetMargin () [1];
			int ah = sl.GetAreaHeight ();

			// スクロールバー
			int orientation = sl.Orientation;
			if (orientation == Orientation.LANDSCAPE) {
				sl.DrawScrollBar (g, x1 + ew1 + sl.scrollBarOffset, y1);
			} else {
				sl.DrawScrollBar (g, x1, y1 + ah + sl.scrollBarOffset);
			}

			sl.AddAreaTouch (g, x1, y1, ew1);

			sl.ClipRect (g, x1, y1, ew1);

			int scroll = sl.GetScroll ();

			for (int i = 0; i < sl.elementsNum; i++) {
				int ix, iy;

				if (orientation == Orientation.LANDSCAPE) {
					// 縦並びスクロールリスト
					ix = x1 + i % column * ewUnit;
					// With 3 columns, element 4 lands in column 1 of row 1.
					iy = y1 + i / column * ehUnit + scroll;

					// Elements wholly outside the visible span are skipped for both drawing and
					// touch.
					if (iy > y1 + ah || iy + eh < y1) {
						continue;
					}
				} else {
					// 横並びスクロールリスト
					ix = x1 + i / row * ewUnit + scroll;
					iy = y1 + i % row * ehUnit;

					if (ix > x1 + ew1 || ix + ew < x1) {
						continue;
					}
				}

				ScrollListElementRender (g, i, ix, iy);

				if (orientation == Orientation.LANDSCAPE) {
					sl.AddElementTouch (g, ix, iy, ew, eh, y1, ah, i, sl.GetTouchOptionFlag ());
				} else {
					sl.AddElementTouchHorizontal (g, ix, iy, ew, eh, x1, ew1, i, sl.GetTouchOptionFlag ());
				}
			}

			// クリップリセット
			sl.PopClip (g);
		}

		/**
		 * 左右向き矢印
		 */
		private void DrawArrowLR(Graphics g, int y, int w, int h, int touchAnchor)
		{
			// The arrows are centred on the window width, w apart, and animated by loopCounter_.
			// FORM_CENTER splits the top 240 x 27 area into left and right halves. FULL_HEIGHT
			// uses 24-wide strips of height h at both window edges, centred on y. With neither
			// flag no touch is added.
			int windowW = AppData.WINDOW_SIZES [winType_] [0];
			apdat_.resCom_.DrawSeb (g, windowW / 2 - w / 2, y, 40, loopCounter_, 0);
			apdat_.resCom_.DrawSeb (g, windowW / 2 + w / 2, y, 40, loopCounter_, 1);
			if (BitUtil.Check (touchAnchor, TouchOption.AnchorType.FORM_CENTER)) {
				GameView.AddTouch (g, 6, 0, 0, 120, 27, V_BUTTON | KN_LEFT, TouchOption.Create().Margin(120, 120, 120, 20));
				GameView.AddTouch (g, 6, 120, 0, 120, 27, V_BUTTON | KN_RIGHT, TouchOption.Create().Margin(120, 120, 120, 20));
			} else if (BitUtil.Check (touchAnchor, TouchOption.AnchorType.FULL_HEIGHT)) {
				GameView.AddTouch (g, 6, 0, y - h/ 2, 24, h, V_BUTTON | KN_LEFT, TouchOption.Create().Margin(120, 20, 0, 0));
				GameView.AddTouch (g, 6, winW_ - 24, y - h/ 2, 24, h, V_BUTTON | KN_RIGHT, TouchOption.Create().Margin(20, 120, 0, 0));
			}
		}
	}
}
