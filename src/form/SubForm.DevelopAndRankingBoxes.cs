/*
 * Draws the boxes, rows and backgrounds for several sub-form screens: development lists, the car
 * catalogue, ranking tables, the item box, map select, trader select and researcher slots. Methods
 * named ...Render take a list index and position, fetch the element from ary1_, ary2_,
 * aryList_[page_] or textTable_, and pass it to a Draw... helper. The shared loopCounter_ drives
 * the blinking highlights, cursor bobbing, character frames and the scrolling background. Several
 * helpers set deleteNew_ on the data they draw. MakeTraderParamStrs must fill ary2_ before
 * DrawTraderBox reads it at the same index as ary1_.
 */
using System;
using System.Linq;
using UnityEngine;
using kairo;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.graphics;
using java.util;
using main;
using data;
using ext.util;
using surface;
using game;
using form;

namespace form {
	using kairo.unity.surface;

	public partial class SubForm : MyFormBase {
		/// <summary>
		/// Public sub-form kind identifiers; the values have gaps, so any new constant must not
		/// reuse a value already listed here.
		/// </summary>
		public const int TYPE_TRAIN_PLACE = 26; //! 駅改造
		public const int TYPE_ROUTE_SELECT = 27; //! 路線選択
		public const int TYPE_RESEARCH = 28; //! 研究所
		public const int TYPE_MAIL = 32;//メール
		public const int TYPE_RESEARCHER_LEVEL_UP = 33; //! 研究者レベルアップ
		public const int TYPE_TRAIN_DEVELOP_CONFIRM = 35; //! 車両開発
		public const int TYPE_TOWN_DEVELOP = 36; //! 街開発（建物）
		public const int TYPE_TOWN_DEVELOP_CONFIRM = 37; //! 街開発確認（要塾生）
		public const int TYPE_CAMERA_MOVE = 39; //! カメラ移動
		public const int TYPE_MAP_LEVEL_UP = 42; //! ステージランクアップ
		public const int TYPE_YEARLY_REPORT = 43; //! 年次成績アニメーション
		public const int TYPE_ITEM_BUY = 46; //! アイテムショップ
		public const int TYPE_ITEM_BOX = 47; //! アイテム装備
		public const int TYPE_ITEM_EQUIP = 48; //! 開場アイテム選択
		public const int TYPE_MAP_LOAD = 50; //! セーブデータ選択
		public const int TYPE_TRADER_SELECT = 51; //! 鉄道局俠選択
		public const int TYPE_MESSAGE_BOX = 53; //! メッセージ表示枠
		public const int TYPE_PLATFORM_SELECT = 55; //! 駅選択
		public const int TYPE_RANKING_BONUS = 56; //! 会社成績表彰
		public const int TYPE_SEASON_EVENT_SELECT = 58; //! シーズンイベント通知選択
		public const int TYPE_LOBI = 60; //! ロビー
		public const int TYPE_PAY_COST = 62; //! コイン預かり登録

		private const int DLGID_EXIT = 98;
		private const int DLGID_RENEW = 90;

		private const int EventBgHeight = 130;
		private const int CoinShopBoxHeight = 65;
		private const int SHOP_SELECT_MENU_SIZE = 100;

		/// <summary>
		/// select_ is compared with the list index in ItemBoxListRender and DrawMapSelectBox to
		/// choose which entry gets the animated highlight.
		/// </summary>
		public int type_;
		public int select_;
		/// <summary>
		/// Frame counter for animation: divided by 10 for blink phases, taken modulo 32 for
		/// background scrolling, and passed to DrawHuman as the frame.
		/// </summary>
		private int loopCounter_;
		/// <summary>
		/// Indexed as [column][row]; NationalRankingListRender reads columns 0 to 2 for each row
		/// index.
		/// </summary>
		private string[][] textTable_;
		private Building building_;
		private Character chara_;
		private Image offscreen_;
		/// <summary>
		/// Meaning depends on the screen: on the trader screen ary2_ holds one entry per ary1_
		/// element in the same order; on town development page_ chooses which of the two lists is
		/// shown.
		/// </summary>
		private Vector ary1_;
		private Vector ary2_;
		/// <summary>
		/// One list per page; CarPictureBookListRender reads aryList_[page_].
		/// </summary>
		private Vector[] aryList_;
		private ext.util.ScrollList scrollList_;
		private int page_;

		/// <summary>
		/// Static buffer shared by every instance; MakeItemParamStrs clears it at the start of each
		/// call.
		/// </summary>
		private static Vector<string> tmpItemParamStrs_ = new Vector<string>();

		/// <summary>
		/// Calling this also marks the research as seen (deleteNew_). The car thumbnail is clipped
		/// to a 50x32 area, and the cost colour depends on CheckPoint.
		/// </summary>
		private void DrawTrainDevelopBox(Graphics g, int x, int y, ResearchData research) {
			research.deleteNew_ = true;
			CarModel model = apdat_.carModels_[research.dataId_];

			Lib.FillBox(g, x, y, 216, 36, new int[] {
				Color(193, 193, 193, 255),
				AppData.ColorWhite
			});

			int imgX = x + 2;
			int imgY = y + 2;
			Lib.FillBox(g, imgX, imgY, 50, 32, Color(184, 204, 185, 255));
			// The clip must be popped right after the car is drawn, or the text that follows would
			// be clipped as well.
			g.ClipRect(imgX, imgY, 50.0f, 32.0f, true);
			apdat_.DrawCar(g, imgX + 32, imgY + 27, model.seb_, 2, model, 25);
			g.PopClip();
			if (model.state_ == 1) {
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("所有完成", imgX + 25, imgY + 21, 2);
				g.PopFont();
			}
			if (research.new_) {
				apdat_.resCom_.DrawSeb(g, imgX + 1, imgY + 21, 65);
			}

			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("#<0>",research.number_), x + 78, y + 6, 4);
			g.DrawString(research.name_, x + 85, y + 6);
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(LT("所要:<0>", LT("<0>时间",research.periodHour_)), x + 56, y + 21);
			g.PopFont();
			// Colour 26 when CheckPoint accepts the cost, otherwise 112.
			int costColor = apdat_.CheckPoint(research.cost_) ? 26 : 112;
			int numImgW = apdat_.DrawNumImage(g, Comma(research.cost_), costColor, x + 209, y + 22, 4, false, 100);
			// The icon sits left of the number using the width DrawNumImage returns. For a width
			// of 40 it is drawn at x + 167, 2 px clear of the digits.
			DrawCurrencyIcon(g, research.currency_, x + 209 - numImgW - 2, y + 20, 4);
		}

		// 街開発リスト表示

		private void TownDevelopListBoxRender(Graphics g, int index, int x, int y) {
			// page_ 0 shows development entries from ary1_; any other page shows investment terms
			// from ary2_, so index must be valid for whichever list is active.
			if (page_ == 0)	{
				ResearchData research = ary1_.ElementAt(index) as ResearchData;
				DrawTownDevelopBox(g, x, y, research);
			} else {
				ResearchData invest = ary2_.ElementAt(index) as ResearchData;
				DrawInvestTermBox(g, index, x, y, invest);
			}
		}

		/// <summary>
		/// rect defaults to true and adds the grey 216x36 border; callers pass false to draw the
		/// box without a frame.
		/// </summary>
		private void DrawTownDevelopBox(Graphics g, int x, int y, ResearchData research,
				bool rect = true) {
			research.deleteNew_ = true;
			Lib.FillBox(g, x, y, 216, 36, AppData.ColorWhite);

			if (rect) {
				g.SetColor(193, 193, 193);
				g.DrawRect2(x, y, 216.0f, 36.0f);
			}

			Character chara = apdat_.characters_[research.chara_];
			apdat_.DrawHuman(g, x + 17, y + 35, 1, loopCounter_,chara, 100, -1);
			if (research.new_) {
				apdat_.resCom_.DrawSeb(g, x + 4, y + 24, 65);
			}
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("#<0>", research.number_), x + 47, y + 6, 4);
			g.DrawString(research.name_, x + 55, y + 6);
			g.PushFont(10);
			g.SetColor(AppData.ColorLightGray);
			g.DrawString(LT("所要:<0>", LT("<0>时间", research.periodHour_)), x + 34, y + 24);
			g.PopFont();
			// Unlike the train box, this checks money rather than points, and the amount carries
			// the 万 suffix from LT.
			int costColor = apdat_.CheckMoney(research.cost_) ? 26 : 112;
			int numImgW = apdat_.DrawNumImage(g, LT("<0>万", Comma(research.cost_)), costColor, x + 209, y + 24, 4, false, 100);
			DrawCurrencyIcon(g, research.currency_, x + 209 - numImgW - 2, y + 22, 4);
		}

		// 建物開発成果ボックス描画
		private void DrawTownDevelopEffectBox(Graphics g, int x, int y, string effect) {
			// A null effect draws an empty dark slot without text.
			if (effect == null) {
				Lib.FillBox(g, x, y, 107, 15, Color (112, 90, 78, 255));
			} else {
				Lib.FillBox(g, x, y, 107, 15, new int[] {
					Color (235, 189, 167, 255),
					Color (255, 205, 151, 255),
					Color (255, 189, 116, 255)
				});
				g.SetColor(AppData.ColorBrown);
				g.DrawString(effect, x + 53, (y + 7) + 1, 34);
			}
		}

		// 顧客指定（選択）
		private void DrawTargetCustomerSelectListRender(Graphics g, int index, int x, int y) {
			// GetTargetCustomerId returns -1 when there is no customer at this index;
			// DrawCustomerListBox then gets a null character.
			int charaId = apdat_.GetTargetCustomerId(index);
			Character chara = null;
			if (charaId != -1) {
				chara = apdat_.characters_[charaId];
			}
			DrawCustomerListBox(g, index, x, y, chara);
		}

		// 車両資料集
		private void CarPictureBookListRender(Graphics g, int index, int x, int y) {
			CarModel model = aryList_[page_].ElementAt(index) as CarModel;
			DrawCarModelBox(g, x, y, model);
		}

		private void DrawCarModelBox(Graphics g, int x, int y, CarModel model) {
			Lib.FillBox(g, x, y, 220, 60, new int[] {
				Color (167, 171, 163, 255),
				Color (231, 231, 231, 255)
			});

			int ic = x + 1;
			int jc = y + 1;
			Lib.FillBox(g, ic, jc, 70, 58, Color (141, 225, 122, 255));
			apdat_.DrawCar(g, ic + 48, jc + 51, model.seb_, 2, model, 50);
			if (model.new_) {
				apdat_.resCom_.DrawSeb(g, ic, jc, 65);
			}

			int x1 = x + 71;
			int y1 = y + 1;
			g.SetColor(AppData.ColorBlack);
			g.DrawString(model.name_, x1 + 3, y1 + 5);
			DrawCarParams(g, x1 + 3, y1 + 20, model, 0);

			// deleteNew_ is set only after drawing, so the new_ sprite still appears on this
			// frame.
			model.deleteNew_ = true;
		}

		private void DrawMapLevelUpBonusBox(Graphics g, string str, int x,
				int y, bool coin) {
			Lib.FillBox(g, x, y, 229, 22, new int[]{
				Color (121, 150, 130, 255),
				Color (28, 32, 32, 255)
			});
			// coin picks sprite 46 at (x+20, y+11); otherwise sprite 65 is drawn at (x+7, y+6).
			if (coin) {
				apdat_.resCom_.DrawSeb(g, x + 20, y + 11, 46);
			} else {
				apdat_.resCom_.DrawSeb(g, x + 7, y + 6, 65);
			}
			g.SetColor(AppData.ColorWhite);
			g.DrawString(str, x + 114, y + 11, 34);

		}

		// 背景画像生成
		private void CreateBgOffscreen() {
			// This may be called again, so the previous image is disposed before a new one is
			// created.
			if (offscreen_ != null) {
				offscreen_.Dispose();
			}
			// The 32 px added to each side lets DrawRankingBg shift the image by up to 31 px
			// without exposing an edge.
			int sw = view_.GetGameWidth() + 32;
			int sh = view_.GetGameHeight() + 32;
			offscreen_ = Image.CreateImage(sw, sh, Image.Format.IMG_RGBA_8888, unchecked((Image.Filter)(-1)));
			Offscreen.Render(offscreen_, delegate(Graphics g, Offscreen offscreen) {
				// One more tile than the size divided by 32 covers the width; for a width of 592
				// that is 19 tiles of 32 px, reaching 608.
				int cols = sw / 32 + 1;
				int rows = sh / 32 + 1;
				for (int row = 0; row < rows; row++) {
					for (int col = 0; col < cols; col++) {
						apdat_.resCom_.DrawSeb(g, col * 32, row * 32, 94);
					}
				}
				return true;
			});
		}

		// 背景枠描画
		private void DrawRankingBg(Graphics g) {
			// n = loopCounter_ % 32 runs from 0 to 31. The image is drawn at (-n, n-32), so it
			// drifts one pixel left and down per tick. Because the tiles repeat every 32 px, the
			// jump back at n = 0 cannot be seen. At loopCounter_ 40 (n = 8) it is drawn at (-8,
			// -24).
			g.DrawImage(offscreen_, -(loopCounter_ % 32), loopCounter_ % 32 - 32);
		}

		private void DrawRankingTitleBox(Graphics g, string title, int x, int y) {
			Lib.FillBox(g, x, y, 222, 30, new int[] {
				Color (153, 169, 179, 255),
				Color (255, 255, 255, 255),
				Color (56, 81, 238, 255)
			});
			g.SetColor(AppData.ColorWhite);
			g.DrawString(title, x + 111, y + 15, 34);
		}

		// 経営成績リスト描画
		private void NationalRankingListRender(Graphics g, int index, int x, int y) {
			// The frame is drawn first, and the three texts from textTable_ for this row go on top
			// of it.
			DrawRankingListFrame(g, x, y);
			string left = textTable_[0][index];
			string center = textTable_[1][index];
			string right = textTable_[2][index];
			g.SetColor(AppData.ColorWhite);
			g.DrawString(left, x + 9, y + 7);
			g.DrawString(center, x + 43, y + 7);
			g.DrawString(right, x + 202, y + 7, 4);
		}

		// 経営成績リスト枠描画
		private void DrawRankingListFrame(Graphics g, int x, int y) {
			// Builds a 212 px frame from sprite 96: piece 0 on the left, the sprite stretched to
			// 196 px in the middle, and piece 2 at x + 204.
			apdat_.resCom_.DrawSeb(g, x, y, 96, 0);
			apdat_.DrawSebScale(g, x + 8, y, apdat_.resCom_.seb[96], 1, 196, 26);
			apdat_.resCom_.DrawSeb(g, x + 8 + 196, y, 96, 2);
		}

		// アイテムパラメーター文字列生成
		private static string[] MakeItemParamStrs(ItemData item) {
			// Only nonzero parameters are added, so the array has 0 to 4 entries; an item with all
			// four at zero gives an empty array.
			tmpItemParamStrs_.RemoveAllElements();
			if (item.paramQualityRate_ != 0) {
				tmpItemParamStrs_.Add("品质 " + LT("+<0>%", item.paramQualityRate_));
			}
			if (item.paramStock_ != 0) {
				tmpItemParamStrs_.Add("库存 " + LT("+<0>", item.paramStock_));
			}
			if (item.paramChargeRate_ != 0) {
				tmpItemParamStrs_.Add("使用费 " + LT("+<0>%", item.paramChargeRate_));
			}
			if (item.paramRentRate_ != 0) {
				tmpItemParamStrs_.Add("租金 " + LT("+<0>%", item.paramRentRate_));
			}
			return tmpItemParamStrs_.ToArray();
		}

		// アイテムリスト描画
		private void ItemBoxListRender(Graphics g, int index, int x, int y) {
			ItemData item = ary1_.ElementAt(index) as ItemData;
			DrawItemIcon (g, item, x, y, true, true,false,true);
			// anime switches between 0 and 1 every 10 ticks. When it is 1, the 34x34 frame grows
			// to 36x36 and moves up-left by 1 px, which makes the selection pulse.
			if (index == select_) {
				int anime = (loopCounter_ / 10) % 2;
				int ix = x - 1 - anime;
				int iy = y - 1 - anime;
				int iw = 34 + anime * 2;
				int ih = 34 + anime * 2;
				Lib.FillBox(g, ix, iy, iw, ih, new int[] {
					Color (64, 140, 255, 255),
					Color (148, 191, 255, 255),
					0
				});
			}
		}

		// アイテムリスト背景描画
		private void ItemBoxListBgRender(Graphics g, int index, int x, int y) {
			// A row background is drawn only for the first cell of each row. With a width of 6,
			// that is indices 0, 6 and 12; the box is offset by (-5, -4) to cover the row.
			if (index % scrollList_.GetWidth() != 0) {
				return;
			}
			DrawItemBoxListBg(g, x - 5, y - 4);
		}

		private void DrawItemBoxListBg(Graphics g, int x, int y) {
			Lib.FillBox(g, x, y, 217, 40, AppData.ColorWhite);
			int x1 = x + 2;
			int y1 = y + 3;
			Lib.FillBox(g, x1, y1, 213, 34, new int[] {
				Color (130, 190, 185, 255),
				Color (195, 247, 243, 255)
			});
		}

		// ハイスコアボタン描画
		private void DrawHighscoreButton(Graphics g, string str, int x, int y, int index) {
			Lib.FillBox(g, x, y, 74, 66, new int[] {
				Color (149, 163, 139, 255),
				Color (238, 238, 238, 255),
				Color (208, 236, 188, 255)
			});
			g.SetColor(AppData.ColorBlack);
			TextLayout.Draw(g, str, x, y, 74.0f, 66.0f, AppData.ColorBlack, 4, 34);
			// The touch id carries the button index in the bits below 0x00020000, so index must
			// stay small enough not to reach that flag bit.
			GameView.AddTouch(g, 3, x, y, 74, 66, 0x00020000 | index);
		}

		// マップ選択ボックス描画
		private void DrawMapSelectBox(Graphics g, int x, int y, int index) {
			MapData map = apdat_.mapList_[index];
			Map map0 = apdat_.maps_[0];
			// Closed maps get a dark overlay and sprite 62 with no other details.
			if (!map.IsOpen()) {
				Lib.FillAlpha(g, Lib.BLACK, x, y, 60, 85);
				apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 42, 62, 34);
			} else {
				apdat_.resCom_.DrawSebImg(g, x, y, 64, map.imgId_, 0, -1);
				// Sprite 65 marks a slot that has no save data; sprite 66 marks the map whose id
				// equals maps_[0].dataId_.
				bool saveExist = apdat_.SaveDataExists(index);
				if (!saveExist) {
					apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 4, 65, 2);
				}
				if (map0 != null && map0.dataId_ == map.id_) {
					apdat_.resCom_.DrawSebAnchor(g, x + 30, y + 20, 66, 2);
				}
				if (saveExist) {
					Property pro = apdat_.sysSave_.pros[index];
					// The yearly rank is read from ints[5] of the saved properties; a rank above
					// 100 shows 圏外 instead of a position.
					int rank = pro.ints[5];
					string rankStr = rank > 100 ? "圏外" : LT ("<0>位", rank);
					g.SetColor(AppData.ColorWhite);
					g.DrawString(LT ("年间 <0>", rankStr), x + 30, y + 73, 2);
				}
			}
			if (index == select_) {
				// The cursor moves 1 px down on alternate 10-tick phases.
				apdat_.resCom_.DrawSeb(g, x + 27, y + 17 + (loopCounter_ / 10) % 2, 0);
			}
			// Zero margins keep the touch area exactly 60x85, so neighbouring map boxes do not
			// overlap.
			GameView.AddTouch(g, 24, x, y, 60, 85, 0x00020000 | index, TouchOption.Create().Margin(0,0,0,0));
		}

		// 鐡道侠：パラメーターの増加量計算
		private void MakeTraderParamStrs() {
			// Rebuilds ary2_ with one Vector<String[]> per trader, in ary1_ order, holding only
			// positive parameters from indices 0, 1, 2 and 5, so each trader has 0 to 4 name/value
			// pairs.
			ary2_ = new Vector();
			foreach (TraderData trader in ary1_) {
				int[] traderParams = trader.params_;
				int safety = traderParams[0];
				int satis = traderParams[1];
				int fare = traderParams[2];
				int railroad = traderParams[5];
				Vector<String[]> it = new Vector<String[]>();
				if (safety > 0) {
					it.Add(new String[]{ChipModel.PARAM_NAMES[0], LT("+<0>%", safety)});
				}
				if (satis > 0) {
					it.Add(new String[]{ChipModel.PARAM_NAMES[1], LT("+<0>", satis)});
				}
				if (fare > 0) {
					it.Add(new String[]{"使用", LT("+<0>%", fare)});
				}
				if (railroad > 0) {
					it.Add(new String[]{ChipModel.PARAM_NAMES[5], LT("+<0>%", railroad)});
				}
				ary2_.Add(it);
			}
		}

		// 鐡道侠選択リスト描画
		private void TraderSelectListRender(Graphics g, int index, int x, int y) {
			DrawTraderBox(g, index, x, y);
		}

		private void DrawTraderBox(Graphics g, int index, int x, int y) {
			TraderData t = ary1_.ElementAt(index) as TraderData;
			// have is true when the building's applied traders include this trader's id; it sets
			// the colours, the label, the parameter line and the 決定 button.
			bool have = building_.appliedTraders_.Contains(t.id_);
			if (have) {
				Lib.FillBox(g, x, y, 219, 39, new int[] {
					AppData.ColorWhite,
					Color (170, 223, 192, 255)
				});
			} else {
				Lib.FillBox(g, x, y, 219, 39, new int[] {
					AppData.ColorWhite,
					Color (114, 145, 135, 255)
				});
			}
			g.PushFont(10);
			int x1 = x + 1;
			int y1 = y + 1;
			if (have) {
				Lib.FillBox(g, x1, y1, 34, 37, new int[]{
					Color (184, 240, 142, 255),
					Color (153, 220, 100, 255)
				});
			} else {
				Lib.FillBox(g, x1, y1, 34, 37, new int[]{
					Color (134, 134, 134, 255),
					Color (74, 90, 84, 255)
				});
			}
			Character chara = apdat_.characters_[t.chara_];
			// Characters that have an event image use DrawEventChara; otherwise DrawHuman is
			// called with pose 5 if have is true, else 1.
			if (chara.imgId_ != -1) {
				apdat_.DrawEventChara(g, x1 + 17, y1 + 35, chara, false);
			} else {
				int eid = have ? 5 : 1;
				apdat_.DrawHuman(g, x1 + 17, y1 + 35, eid, loopCounter_, t.chara_);
			}
			if (have) {
				g.SetColor(AppData.ColorBlack);
				g.DrawString("要!", x1 + 17, y1 + 2, 2);
			} else {
				g.SetColor(AppData.ColorWhite);
				g.DrawString("嗯", x1 + 17, y1 + 2, 2);
			}
			DrawRankStars(g, x1 + 1, y1 + 25, t.rank_, 3, 0);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(TraderData.TYPE_NAMES[t.type_], x + 39, y + 5);
			g.DrawString(t.name_, x + 87, y + 5);
			g.PopFont();
			if (have) {
				g.SetColor(3, 98, 227);
				// Uses the same index as ary1_, which is why MakeTraderParamStrs must have run for
				// the current ary1_.
				Vector<String[]> it = ary2_.ElementAt(index) as Vector<String[]>;
				for (int i = 0; i < it.Size(); i++) {
					// Each name/value pair takes a 70 px column, with the value 30 px right of its
					// name.
					int x2 = x + 39 + i * 70;
					int y2 = y + 22;
					String[] entry = it.ElementAt(i);
					g.DrawString(entry[0], x2, y2);
					g.DrawString(entry[1], x2 + 30, y2);
				}
			} else {
				g.SetColor(AppData.ColorWhite);
				g.DrawString("没有申请人…", x + 39, y + 22);
			}
			if (have) {
				int x3 = x + 186;
				int y3 = y + 4;
				Lib.FillBox(g, x3, y3, 30, 30, new int[] {
					Color(34, 137, 203, 255),
					Color (128, 220, 253, 255),
					Color (57, 168, 244, 255)
				});
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("決定", x3 + 15, y3 + 15, 34);
				g.PopFont();
			}
		}

		// 研究者得意表示
		private void DrawSkillBox(Graphics g, int x, int y, Researcher researcher) {
			Lib.FillBox(g, x, y, 224, 33, new int[] {
				AppData.ColorGray,
				AppData.ColorWhite
			});
			g.PushFont(10);
			g.SetColor(AppData.ColorGray);
			bool max = researcher.IsLevelMax();
			string nameStr = LT ("得意：<0>", researcher.GetSkill().name_);
			// A maxed researcher shows MAX instead of a number, drawn in red below.
			String numStr = max ? "MAX" : Convert.ToString(researcher.GetLevel());
			string str = nameStr + " Lv" + numStr;
			// The full string's width w is centred on x + 112. The name begins at x + 112 - w/2,
			// and the number is drawn at x + 112 + w/2. The Lv label's x is shifted left by the
			// number's width, so the two sit side by side.
			int w = Lib.StringWidth(g, str);
			g.DrawString(nameStr, x + 112 - w / 2, y + 5);
			g.DrawString("Lv", x + 112 + w / 2 - Lib.StringWidth(g, numStr), y + 5, 4);
			g.SetColor(max ? AppData.ColorRed : AppData.ColorGray);
			g.DrawString(numStr, x + 112 + w / 2, y + 5, 4);
			g.SetColor(AppData.ColorGray);
			g.DrawString(researcher.GetSkill().explain_, x + 112, y + 19, 2);
			g.PopFont();
		}

		// 研究者ミニリスト描画
		private void DrawMiniResearcherList(Graphics g, int x, int y) {
			ResearchManager mng = ResearchManager.GetInstance();
			int open = mng.GetOpenSlotsNum();
			// Ten slots, five per row, 23 px apart across and 14 px down; slot 7 is at (x+46,
			// y+14). The 24x15 boxes overlap their neighbours by 1 px.
			for (int i = 0; i < 10; i++) {
				int x1 = x + i % 5 * 23;
				int y1 = y + i / 5 * 14;
				if (i < open) {
					Lib.FillBox(g, x1, y1, 24, 15, new int[] {
						AppData.ColorWhite,
						Color (167, 205, 222, 255)
					});
					Researcher researcher = mng.GetResearcher(i);
					// An open slot with no researcher keeps its empty box.
					if (researcher == null) {
						continue;
					}
					g.ClipRect(x1 + 1, y1 + 1, 22.0f, 13.0f, true);
					apdat_.DrawHuman (g, x1 + 8, y1 + 26, 1, 0, researcher.GetCharacter(), 100);
					g.PopClip();
					if (researcher.IsRunning()) {
						Lib.FillAlpha(g, Lib.BLACK, x1 + 1, y1 + 1, 22, 13);
						// Remaining time is converted to hours and held at a minimum of 1, so a
						// running researcher never shows 0.
						int rh = AppData.ClampMin(Lib.ConvertTimeToHour(researcher.GetRemainingTime()),1);
						apdat_.DrawNumImage(g, rh, 77, x1 + 24, y1 + 7, 4, false, 100);
					}
				} else {
					// Slots at or beyond the open count are drawn grey with sprite 136 centred on
					// them.
					Lib.FillBox(g, x1, y1, 24, 15, new int[] {
						AppData.ColorWhite,
						Color (211, 211, 220, 255)
					});
					apdat_.resCom_.DrawSebAnchor(g, x1 + 12, y1 + 7, 136, 34);
				}
			}
		}
	}
}
