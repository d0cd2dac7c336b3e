/*
 * Implements several SubForm screens, each as an Init, Update and Draw trio: a yearly report, the
 * national ranking, researcher recruitment, the item box, and two short slide-in banners for
 * buying and equipping an item. The static Create* factories store their arguments in shared
 * fields such as value1_, mode_, item_, building_ and array1_ before the matching Init runs. Init
 * fills shared tables such as textTable_, textAry_, ary1_ and scrollList_. Update reads input and
 * returns either true to stay open or the result of Push/Pop, and Draw renders from the same
 * fields every frame. Generic fields such as value1_, bool1_ and ary1_ mean different things on
 * each screen.
 */
using System;
using java.util;
using ext.util;
using kairo.unity.ui;
using kairo.unity.graph;
using main;
using game;
using data;

namespace form {
public partial class SubForm : MyFormBase {
	/// <summary>
	/// Draws the report from textTable_ and value1_, which must already be filled. Column 0 holds
	/// the row labels, column 1 the values, and column 2 optional highlighted values. The window is
	/// ended while DrawRankingBg runs, so the background is painted outside the window and the
	/// window is reopened for the contents.
	/// </summary>
	private void DrawYearlyReport(Graphics g) {
		g.PushOrigin(0, 0, false);
		view_.EndWindow();
		DrawRankingBg(g);
		view_.BeginWindow(g);

		DrawRankingTitleBox(g, LT("<0>年目的年间报告书", apdat_.GetYear()), 9, 37);
		Lib.FillBox(g,
		            4, 70, 232, 200,
		            new int[] { Color(140, 140, 140, 255), Color(255, 255, 255, 255) });

		// The row count comes from column 0, so columns 1 and 2 must have at least this many
		// entries for the loop below.
		int rowCount = textTable_[0].Length;
		DrawLines(g, rowCount, 5,
		          88, 230, 16,
		          Color(213, 245, 255, 255));
		DrawStringArray(g, textTable_[0], 10, 76, 16, AppData.ColorBlue, 1, 10);
		DrawStringArray(g, textTable_[1], 174, 75, 16, array1_, 4, 12);
		// Only rows whose third-column string is non-empty get a dark backing box, so blank
		// entries leave the striped lines visible.
		for(int i=0; i<rowCount; i++) {
			if (textTable_[2][i].Length == 0) {
				continue;
			}
			int x = 176;
			// Rows are 16 px apart, the same step passed to DrawStringArray. For example, row 2
			// gets its box at y = 72 + 2 * 16 = 104.
			int y = 72 + i * 16;
			Lib.FillBox(g, x, y, 59, 15, Color(60, 60, 60, 255));
		}
		DrawStringArray(g, textTable_[2], 227, 74, 16, Color(255, 198, 44, 255), 4, 12);

		Lib.FillBox(g,
		            6, 234, 228, 34,
		            new int[] { Color(220, 224, 175, 255), Color(248, 255, 182, 255) });

		g.PushFont(10);
		g.SetColor(AppData.ColorBlue);
		g.DrawString("合计点数", 10, 253);
		g.PopFont();

		g.PushFont(18);
		g.SetColor(83, 246, 62);
		g.DrawStringBold(LT("", value1_), 229, 246, AppData.ColorBlack, 4);
		g.PopFont();

		apdat_.DrawFukidashi(g,
		                     "近年蒸蒸日上。",
		                     AppData.ColorBlack,
		                     9, view_.GetGameHeight() - 42,
		                     222, 25, 210, 34,
		                     false, 0);

		apdat_.DrawChara(g, 227, view_.GetGameHeight() - 2, 39, loopCounter_, 28, 100);

		surface.GameView.AddTouch(2);
		g.PopOrigin();
	}
	
	/// <summary>
	/// Builds the tables for the ranking screen. It first rebuilds the offscreen background, then
	/// refreshes the ranking so that every value read afterwards reflects the update.
	/// </summary>
	private void InitNationalRanking() {
		CreateBgOffscreen();

		// The rank is read before and after UpdateRanking. A smaller number means the player moved
		// up, so bool1_ is raised: rank 5 to 3 sets it, while 3 to 3 or 3 to 4 does not.
		int oldMapRank = apdat_.GetCurrentMapRank();
		apdat_.UpdateRanking();
		value1_ = apdat_.GetCurrentMapRank();
		if(value1_ < oldMapRank) {
			bool1_ = true;
		}
		// value2_ is the map high score and ranking_ is the data fetched for it.
		// UpdateNationalRanking treats a null ranking_ as nothing to award.
		value2_ = apdat_.GetCurrentMapHighscore();
		ranking_ = apdat_.GetRankingData(value2_);

		int rankCount = apdat_.ranking_.Length;
		textTable_ = Lib.CreateDoubleArray<string>(3, rankCount, null);
		// Each ranking row is an int array read by position: [0] is the source kind, [1] an id,
		// [2] the high-score points and [3] the rank. Kind 0 resolves the name through
		// GetStationName, kind 1 indexes rankingData_, and any other kind keeps the "---"
		// placeholder.
		for(int i=0; i<rankCount; i++) {
			int[] ary = apdat_.ranking_[i];
			int rank = ary[3];
			int subId = ary[1];
			int highscorePoint = ary[2];
			
			string name = "---";
			if(ary[0] == 0) {
				name = apdat_.GetStationName(subId);
			}else if(ary[0] == 1) {
				name = apdat_.rankingData_[subId].name_;
			}
			
			textTable_[0][i] = LT("", rank);
			textTable_[1][i] = name;
			textTable_[2][i] = LT("<0>pt", Comma(highscorePoint));
		}
		
		// The player's own footer line shows the saved name as it is when IsRankIn accepts
		// value1_. Otherwise the name is wrapped in the out-of-ranking template.
		string name2;
		if(apdat_.IsRankIn(value1_)) {
			name2 = apdat_.save_.strs[AppData.SAVES_NAME];
		}else{
			name2 = LT("<0>在圈外", apdat_.save_.strs[AppData.SAVES_NAME]);
		}
		textAry_ = new string[]{
			LT("", value1_),
			name2,
			LT("<0>pt", Comma(value2_))};
		
		// The list length is taken from rankingData_.Length. Assigning with = replaces every
		// renderer previously attached to ScrollListElementRender, unlike the += chaining used by
		// the item box.
		int numMapData = apdat_.rankingData_.Length;
		scrollList_ = new ScrollList(1, 10,
		                             numMapData, numMapData,
		                             26, 1, TOUCH_TAP,
		                             0, true)
			.SetElementSize(212, 26)
			.SetScrollBarOffset(2);
		ScrollListElementRender = NationalRankingListRender;
	}
	/// <summary>
	/// Each frame this advances the animation of sprite 93, which is the marker drawn when bool1_
	/// is set, and then updates the list.
	/// </summary>
	private bool UpdateNationalRanking() {
		apdat_.resCom_.seb[93].Frame();

		scrollList_.Update(true);

		// On soft label 21 the form always ends with Pop. When the player ranks in and ranking_
		// exists, a ranking-bonus form and any form returned by ExecEvent are pushed first.
		if(apdat_.IsPushSoftLabel(21)) {
			if(!apdat_.IsRankIn(value1_) || ranking_ == null) {
				return Pop();
			}
			Push(CreateRankingBonus(value1_, ranking_));
			var formBase = apdat_.ExecEvent();
			if(formBase != null) Push(formBase);
			return Pop();
		}
		return true;
	}
	/// <summary>
	/// Draws the scroll list under the title and a 25 px footer holding textAry_'s rank, name and
	/// points.
	/// </summary>
	private void DrawNationalRanking(Graphics g) {
		g.PushOrigin(0, 0, false);
		view_.EndWindow();
		DrawRankingBg(g);
		view_.BeginWindow(g);

		DrawRankingTitleBox(g, "年间全国排名", 9, 7);
		DrawScrollList(g, 14, 39);

		int x = 0;
		// The footer is pinned to the bottom by deriving y from GetGameHeight, so it follows the
		// screen size.
		int y = view_.GetGameHeight() - 25;
		apdat_.DrawSebScale(g,
		                    x, y,
		                    apdat_.resCom_.seb[97], 0,
		                    view_.GetGameWidth(), 25);

		g.PushFont(10);
		g.SetColor(AppData.ColorYellow);
		g.DrawString(textAry_[0], x + 10, y + 7);
		g.DrawString(textAry_[1], x + 53, y + 7);
		g.DrawString(textAry_[2], x + 230, y + 7, 4);
		g.PopFont();

		// The marker appears only after the rank number dropped in InitNationalRanking.
		if(bool1_) {
			apdat_.resCom_.DrawSeb(g, x + 4, y - 8, 93);
		}

		g.PopOrigin();
	}
	
	/// <summary>
	/// value1_ carries the researcher slot index. InitRecruitSelect uses it to choose between a new
	/// hire and a replacement.
	/// </summary>
	public static SubForm CreateRecruitSelect(int slotIndex) {
	    SubForm subform = new SubForm(TYPE_RECRUIT_SELECT);
		subform.value1_ = slotIndex;
		return subform;
	}
	/// <summary>
	/// Collects the candidates: each recruitable character points through researcherCharaId_ to the
	/// character actually offered.
	/// </summary>
	private void InitRecruitSelect() {
		ResearchManager resManager = ResearchManager.GetInstance();
		ary1_ = new Vector();
		foreach(Character c in apdat_.characters_) {
			if(c == null || !c.IsRecruit()) {
				continue;
			}
			// Offered characters in state 2, or already attached to a researcher, are skipped. The
			// rest are switched to state 1 and added as pages.
			Character tc = apdat_.characters_[c.researcherCharaId_];
			if(tc.state_ == 2) {
				continue;
			}
			
			if(resManager.SearchResearcher(tc.id_) != null) {
				continue;
			}
			tc.ChangeState(1);
			ary1_.Add(tc);
		}
		// There is one page per candidate, so page_ ranges from 0 to pagesNum_ - 1.
		pagesNum_ = ary1_.Size();
		
		// mode_ 0 means the slot is empty and this is a hire. mode_ 1 means it is occupied and
		// this is a swap. The mode selects the intro event here, the PayCost callback in Update,
		// and the button in Draw.
		if(ResearchManager.GetInstance().GetResearcher(value1_) == null) {
			mode_ = 0;
		}else{
			mode_ = 1;
		}

		if (mode_ == 0) {
            apdat_.ExecEvent(55, null, string.Empty, -1);
		} else if(mode_ == 1) {
			apdat_.ExecEvent(61, null, string.Empty, -1);
		}

		// With no candidates a notice event runs and the form pops itself during Init. Update and
		// Draw still guard against the empty list.
		if(ary1_.IsEmpty()) {
			apdat_.ExecEvent(15, null, string.Empty, -1);
			Pop();
		}
	}
	/// <summary>
	/// Soft label 3 closes the form in every case. The empty check before the arrow handling keeps
	/// pagesNum_ from being zero in the modulo.
	/// </summary>
	private bool UpdateRecruitSelect() {
		apdat_.resCom_.seb[65].Frame();

		if(apdat_.IsPushSoftLabel(3)) {
			return Pop();
		}
		
		if(ary1_.IsEmpty()) {
		    return true;
		}

		// Paging wraps around: with pagesNum_ = 3, right from page 2 gives 0, and left from page 0
		// gives (0 - 1 + 3) % 3 = 2.
		if(canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)) {
			page_ = (page_ + 1) % pagesNum_;
		}else if(canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)) {
			page_ = (page_ - 1 + pagesNum_) % pagesNum_;
		}

		// Confirm charges the shown candidate's recruitCost_ through PayCost, and its callback
		// creates the researcher. Mode 0 also adds one welcome-pack item and places the researcher
		// at the first facility's tile and floor. Mode 1 calls the parameterless ResearcherCreate.
		// The callback does not read its bool argument.
		if(canvas_.CheckKeyPulse(CR)) {
		    Character tc = ary1_.ElementAt(page_) as Character;
			apdat_.PayCost(tc.recruitCost_, 1,
			               delegate(bool result) {
				if (mode_ == 0) {
					//1だけ追加
					Building building = apdat_.map_.facilities_.FirstElement() as Building;
					apdat_.itemData_[ItemData.ITEM_WELCOMEPACK_BOX_ID].AddStock(1);
					tc.ResearcherCreate((int)building.sx_, (int)building.sy_, building.mapchip_.floor_);
				} else if (mode_ == 1) {
					tc.ResearcherCreate();
				}
			});
			return true;
		}

		return true;
	}
	/// <summary>
	/// Draws the candidate on page_. The title shows page_ + 1 of pagesNum_, and the arrows appear
	/// only when there is more than one candidate.
	/// </summary>
	private void DrawRecruitSelect(Graphics g) {
		if(ary1_.IsEmpty()) {
		       return;
		}

		DrawWindow(g, LT("研究员") + " " + (page_ + 1) + "/" + pagesNum_ + "", 0);
		int x = 3;
		int y = 28;

		Character chara = ary1_.ElementAt(page_) as Character;
		if(ary1_.Size() > 1) {
			DrawArrowLR(g,
			            14, 178,
			            18, 16);
		}

		apdat_.resCom_.DrawSeb(g, x, y, 98);

		g.PushFont(10);

        apdat_.DrawFukidashi(g, chara.text_,
                             Color(65, 109, 166, 255),
                             x + 6, y,
                             219, 34, 125, 32,
                             true, 0);
		g.PopFont();

		apdat_.DrawHuman(g,
		                 x + 117, y + 86,
		                 1, loopCounter_, chara,
		                 200, -1);

		x = 64;
		y = 108;
		Lib.FillBox(g, x, y, 113, 18,
		            new int[]{
			AppData.ColorWhite,
			Color(5, 9, 128, 255)});
		g.PushFont(10);
		g.SetColor(AppData.ColorWhite);
		g.DrawString("获得", x + 7, y + 9, 32);
		g.PopFont();
		// DrawNumImage returns the drawn width. That width places icon 34 just left of the number,
		// which ends at x + 107: the icon anchor is at x + 107 - width - 3.
		int costWidth = apdat_.DrawNumImage(g, LT("<0>万", Comma(chara.recruitCost_)),
						  26, x + 107, y + 9, 36, false, 100);
		apdat_.resCom_.DrawSebAnchor(g, x + 107 - costWidth - 3, y + 9, 34, 36);
		
		// 文字箱
		x = 11;
		y = 129;
		Lib.FillBox(g, x, y, 214, 80,
		            new int[]{
			Color(121, 142, 158, 255),
			AppData.ColorWhite});

		g.SetColor(67, 110, 167);

		DrawString(g, chara.name_, x + 7, y + 5, 0);
		if(chara.new_) {
			apdat_.resCom_.DrawSeb(g, x + 7, y + 20, 65);
		}
		DrawString(g, "工资", x + 127, y + 5, 0);
		// The salary icon is positioned the same way: the text is right-aligned at x + 209, so the
		// icon goes at x + 209 minus the text width minus 5.
		string str = LT("<0>万", Comma(chara.GetSalaryMin()));
		apdat_.resCom_.DrawSebAnchor(g,
		                             x + 209 - Lib.StringWidth(g, str) - 5, y + 4,
		                             34, 4);
		DrawString(g, str, x + 209, y + 5, 4);

		DrawString(g, "得意", x + 46, y + 28, 0); // title
		DrawString(g, chara.GetSkill().name_, x + 120, y + 28, 2); // skill name
		DrawString(g, LT("Lv<0>", chara.level_), x + 46, y + 44, 0); // level
		apdat_.DrawHorizontalMeter(g, 88, x + 72, y + 44,
		                           Researcher.GetExpRate(chara));
		g.PushFont(10);
		g.DrawString(chara.GetSkill().explain_,
		             x + 107, y + 61,
		             2);
		g.PopFont();

		y = 212;
		// Mode 0 shows a plain confirm button. Mode 1 names the researcher now in slot value1_,
		// whose character would be swapped out; Init set mode_ 1 only when GetResearcher(value1_)
		// returned a researcher.
		if(mode_ == 0) {
			DrawButton(g,
			           "決定",
			           71, y,
			           94, 3,
			           0);
		}else{
			Researcher r = ResearchManager.GetInstance().GetResearcher(value1_);
			Character replaceChara = r.GetCharacter();
			DrawButtonWithChara(g,
			                    LT("<0>交换", replaceChara.name_),
			                    28, y,
			                    175,
			                    replaceChara,
			                    3,
			                    0);
		}
	}
	
	/// <summary>
	/// The item whose name and stock the purchase banner shows.
	/// </summary>
	public static SubForm CreateItemBuy(ItemData item) {
	    SubForm subform = new SubForm(TYPE_ITEM_BUY);
		subform.item_ = item;
		return subform;
	}
	/// <summary>
	/// Only processStep_ is reset here. frame_ is expected to start at 0 so that the first step
	/// lasts its full count.
	/// </summary>
	private void InitItemBuy() {
		processStep_ = 0;
	}
	/// <summary>
	/// Runs a three-step banner. Step 0 counts frame_ up and moves on after it passes 3, resetting
	/// frame_ to 0. Step 1 waits for confirm. Step 2 counts again and pops once frame_ passes 3.
	/// </summary>
	private bool UpdateItemBuy() {
		if(processStep_ == 0) {
			frame_++;
			if(frame_ > 3) {
				frame_ = 0;
				processStep_ = 1;
			}
		}else if (processStep_ == 1) {
			if(canvas_.CheckKeyPulse(CR)) {
				processStep_ = 2;
			}
		}else if (processStep_ == 2) {
			frame_++;
			if(frame_ > 3) {
				return Pop();
			}
		}
		return true;
	}
	/// <summary>
	/// Centres a 225x48 banner on screen. The eased value x is passed as the y coordinate, so the
	/// banner slides vertically.
	/// </summary>
	private void DrawItemBuy(Graphics g) {
		AppData.SetOffsetPosCenter(g, 225, 48);

		int x = 0;
		int alpha = 255;
		if(processStep_ == 0) {
			// In step 0 the banner eases from 10 px up and transparent to resting and opaque over
			// 3 frames. In step 2 it eases 10 px down while fading out. In step 1 it stays at
			// offset 0 with alpha 255.
			x = Graph.Easing(-10, 0, 3, frame_);
			alpha = Graph.Easing(0, 255, 3, frame_);
		}else if(processStep_ == 2) {
			x = Graph.Easing(0, 10, 3, frame_);
			alpha = Graph.Easing(255, 0, 3, frame_);
		}
		
		g.SetRenderMode(1, alpha);
		Lib.FillBox(g, 0, x, 225, 48,
		            new int[] { Color(130, 154, 255, 255), AppData.ColorWhite, Color(48, 97, 199, 255) });

		g.SetColor(AppData.ColorWhite);
		g.DrawStringBold(LT("<0> 购入", item_.name_), 112, x + 8, AppData.ColorBlack, 2);
		g.DrawStringBold(LT("现在 <0>个", item_.GetStock()), 112, x + 26, AppData.ColorBlack, 2);
		g.SetRenderMode();

		surface.GameView.AddTouch(2);
	}
	
	/// <summary>
	/// mode_ 0 opens the box for using items. Modes 1 and 2 are pick modes that hand the chosen
	/// item's id back through result_.
	/// </summary>
	public static SubForm CreateItemBox(int mode) {
	    SubForm subform = new SubForm(TYPE_ITEM_BOX);
		subform.mode_ = mode;
		return subform;
	}
	/// <summary>
	/// Only mode 1 passes true for ignoreZero to MakeItemList. When the list is not empty, textAry_
	/// is primed with the first item's parameter strings, so the detail box has text before any
	/// confirm.
	/// </summary>
	private void InitItemBox() {
		bool ignoreZero = mode_ == 1;
		ary1_ = apdat_.MakeItemList(ignoreZero);

		if (!ary1_.IsEmpty()) {
			textAry_ = MakeItemParamStrs(ary1_.FirstElement() as ItemData);
		}

        scrollList_ = new ScrollList(6, 4,
                                     ary1_.Size(), ary1_.Size(),
                                     40, 1, TOUCH_TAP, 
                                     3, true)
            .SetElementSize(32, 32)
            .SetScrollBarOffset(8)
            .SetListAreaOffsetX(-5)
            .SetListAreaOffsetY(-4)
            .SetListAreaWidthMax(217)
            .SetListAreaHeightMax(163);

        // Both renderers are added with +=, so every cell is drawn by ItemBoxListBgRender first
        // and ItemBoxListRender on top.
        ScrollListElementRender += ItemBoxListBgRender;
        ScrollListElementRender += ItemBoxListRender;

		apdat_.ExecEvent(72, null, string.Empty, -1);
	}
	/// <summary>
	/// When a dialog pushed by this form has returned, its result is consumed once. dialog_ is
	/// cleared first so this block runs a single time, and item_ still names the item that opened
	/// the dialog.
	/// </summary>
	private bool UpdateItemBox() {
		if(dialog_ != null) {
			SubForm templf = dialog_;
			dialog_ = null;
			if(item_ != null) {
				// Type 1 restocks one floor: result_ 0 means the floor dialog was accepted, and
				// value1_ is the chosen floor. A single random percentage applies to every
				// facility on that floor. For example, a stock max of 40 with rand 25 adds 40 * 25
				// / 100 = 10; integer division can add 0 for small maxima.
				if(item_.type_ == 1) {
					if(templf.result_ == 0) {
						item_.SubStock(1);//使用時に減少
						int floor = templf.value1_;
						int rand = Lib.Random(item_.value_);

						foreach(Building building in apdat_.map_.facilities_) {
							if(building.mapchip_.floor_ != floor) {
								continue;
							}
							
							int stock = building.GetStockMax();
							if(stock > 0) {
								building.AddStock(stock * rand / 100);
							}
						}
						Push(MakeEvent(0, "活动", LT("<0>的设施的库存恢复了！", apdat_.MakeFloorStr(apdat_.map_, floor, "B", "F")), false));
					}
				}else if(item_.type_ == 7) {
					if(templf.result_ != -1) {
						item_.SubStock(1);//使用時に減少
						int ti = templf.result_;
						Character tc = apdat_.characters_[ti];
						
						//イベントを読んで経験値を入手
						data.CharaEventData.ExecEvent(tc.level_, tc.charaEvent_, ti);
					}
				}
				// item_ is cleared whatever the dialog returned, so a later dialog never sees a
				// stale item.
				item_ = null;
			}
		}
		
        apdat_.resCom_.seb[65].Frame();

        scrollList_.Update(true);

        // Confirm only refreshes the detail strings for the selected item. Using an item is bound
        // to KEY_USER1.
        if(canvas_.CheckKeyPulse(CR)) {
			if(ary1_.IsEmpty()) {
				return true;
			}
			textAry_ = MakeItemParamStrs(ary1_.ElementAt(select_) as ItemData);
		}else if(canvas_.CheckKeyPulse(Canvas.KEY_USER1)) {
			if(ary1_.IsEmpty()) {
				return true;
			}
			// Mode 0 dispatches on the item type. Types 0 and 12 do nothing, and every other type
			// needs stock first. Stock is subtracted inside each branch, not up front, so branches
			// that defer to a dialog or to map selection spend nothing here.
			if(mode_ == 0) {
				ItemData item = ary1_.ElementAt(select_) as ItemData;
				item_ = item;

				if(item.type_ == 0 || item.type_ == 12) {
					return true;
				}

				//在庫なし
				if(item.GetStock() <= 0) {
					apdat_.ExecEvent(12, null, string.Empty, -1);
					return true;
				}

				// Type 1 needs a floor choice. It pushes the floor dialog and finishes in the
				// dialog_ block above on a later frame.
				if(item.type_ == 1) {
					//どこかの設施で使用
					if(apdat_.map_.facilities_.IsEmpty()) {
						apdat_.ExecEvent(31, null, string.Empty, -1);
						return true;
					}

					dialog_ = CreateAddFloor(1);
					return Push(dialog_);
				}else if(item.type_ == 2) {
					//どこかの設施で使用
					if(apdat_.map_.facilities_.IsEmpty()) {
						apdat_.ExecEvent(31, null, string.Empty, -1);
						return true;
					}

					// Type 2 spends the item immediately and applies one random percentage to
					// every facility on every floor, with the same arithmetic as type 1.
					item.SubStock(1);

					int rand = Lib.Random(item.value_);

					foreach (Building building in apdat_.map_.facilities_) {
						int stock = building.GetStockMax();
						if(stock > 0) {
							building.AddStock(stock * rand / 100);
						}
					}
					Push(MakeEvent(0, "活动", "全设施的库存恢复了！", false));
				}else if(item.type_ == 3) {
					//選択して指定設施に効果
					apdat_.frmGame_.ChipSelectMode(item);
					// Types 3 to 6 hand the item to the game screen's chip selection mode, show a
					// hint popup and close all sub forms so the player can tap the map. Types 3 to
					// 5 also run an event, while type 6 returns PopAllSubForms' result directly.
					PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请点击指示的设施", true);
					apdat_.PopAllSubForms();
					
					apdat_.ExecEvent(24, null, string.Empty, -1);
					return true;
				}else if(item.type_ == 4) {
					//設施選択して在庫回復
					apdat_.frmGame_.ChipSelectMode(item);
					PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请点击库存的设施票", true);
					apdat_.PopAllSubForms();
					
					apdat_.ExecEvent(26, null, string.Empty, -1);
					return true;
				}else if(item.type_ == 5) {
					//設施選択して条件向上
					apdat_.frmGame_.ChipSelectMode(item);
					PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请点击满足UP的设施", true);
					apdat_.PopAllSubForms();
					
					apdat_.ExecEvent(28, null, string.Empty, -1);
					return true;
				}else if(item.type_ == 6) {
					//設施選択してサービス向上
					apdat_.frmGame_.ChipSelectMode(item);
					PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "请点击LV提升的设施", true);
					return apdat_.PopAllSubForms();
				}else if(item.type_ == 7) {
					//誰かを選んで経験値増加
					dialog_ = CreateCustomerList(2);
					return Push(dialog_);
				}else if(item.type_ == 8) {
					// Type 8 picks a random car model with state_ 1. When RandomElement yields
					// null, nothing is shown and no stock is spent.
					Vector<CarModel> carList = new Vector<CarModel>();
					foreach (CarModel cm in apdat_.carModels_) {
						if(cm.state_ == 1) {
							carList.Add(cm);
						}
					}
					CarModel newCar = Lib.RandomElement<CarModel>(carList);
					if(newCar != null) {
						item.SubStock(1);
						Push(MakeEvent(EventMessage.EVENT_MSG_USE_ITEM, item.name_, new int[]{ 3, item.id_ }, false));
						
						SubForm lf = MakeGetEvent(EventData.EVENT_TYPE_GET_TRAIN, newCar.id_, 1, false);
						lf.winFlag_ = 2;
						lf.bool1_ = true;
						Push(lf);
					}
				}else if(item.type_ == 9) {
				    // Type 9 considers only chip models that are non-null, not in state 0, not
				    // infinite and not at their stock limit. When nothing qualifies, event 30 runs
				    // instead and the item is kept.
				    Vector<ChipModel> chipList = new Vector<ChipModel>();
					foreach (ChipModel cm in apdat_.chipModels_) {
						if(cm == null) {
							continue;
						}
						if(cm.state_ == 0) {
							continue;
						}
						if(cm.IsInifinity()) {
							continue;
						}
						if(cm.IsStockLimit()) {
							continue;
						}
						chipList.Add(cm);
					}
					ChipModel cm2 = Lib.RandomElement<ChipModel>(chipList);
					if(cm2 == null) {
						//結果が出なかったらイベント「売れなかった」表示
						apdat_.ExecEvent(30, null, string.Empty, -1);
					}else{
						item.SubStock(1);
						Push(MakeEvent(EventMessage.EVENT_MSG_USE_ITEM, item.name_, new int[]{ 4, item.id_ }, false));

						SubForm lf = MakeGetEvent(EventData.EVENT_TYPE_GET_CHIP, cm2.id_, 1, false);
						lf.winFlag_ = 2;
						lf.bool1_ = true;
						Push(lf);
					}
				}else if(item.type_ == 10) {
					// Types 10, 11 and 15 always succeed. Each spends one item, shows the use
					// message, then pushes a get event whose amount comes from
					// Lib.Random(item.value_). These get forms use winFlag_ 2 and bool1_ true,
					// like the car and chip branches.
					item.SubStock(1);
					Push(MakeEvent(EventMessage.EVENT_MSG_USE_ITEM, item.name_, new int[]{ 1, item.id_ }, false));

					SubForm lf = MakeGetEvent(EventData.EVENT_TYPE_GET_COIN, -1, Lib.Random(item.value_), false);
					lf.winFlag_ = 2;
					lf.bool1_ = true;
					Push(lf);
				}else if(item.type_ == 11) {
					item.SubStock(1);
					Push(MakeEvent(EventMessage.EVENT_MSG_USE_ITEM, item.name_, new int[]{ 0, item.id_ }, false));

					SubForm lf = MakeGetEvent(EventData.EVENT_TYPE_GET_MONEY, -1, Lib.Random(item.value_), false);
					lf.winFlag_ = 2;
					lf.bool1_ = true;
					Push(lf);
				}else if(item.type_ == 15) {
					item.SubStock(1);
					Push(MakeEvent(EventMessage.EVENT_MSG_USE_ITEM, item.name_, new int[]{ 2, item.id_ }, false));

					SubForm lf = MakeGetEvent(EventData.EVENT_TYPE_GET_POINT, -1, Lib.Random(item.value_), false);
					lf.winFlag_ = 2;
					lf.bool1_ = true;
					Push(lf);
				}
			}else if(mode_ == 2 || mode_ == 1) {//カスタマーに対して使用
				if(ary1_.IsEmpty()) {
					return Pop();
				}

				ItemData item = ary1_.ElementAt(select_) as ItemData;

				//在庫なし
				if(item.GetStock() <= 0) {
					apdat_.ExecEvent(12, null, string.Empty, -1);
					return true;
				}

				result_ = item.id_;
				return Pop();
			}
	    }
        // The close label is checked after the key handling, so on a frame that also pressed a
        // key, that key's action has already run.
        if(apdat_.IsPushSoftLabel(3)) {
            return Pop();
        }
		return true;
	}
	/// <summary>
	/// An empty list draws only a notice and returns before anything indexes ary1_ with select_.
	/// </summary>
	private void DrawItemBox(Graphics g) {
		DrawWindow(g, LT("道具") + " " + LT("全<0>种", ary1_.Size()) + "", 0);
		int x = 12;
		int y = 35;
		if(ary1_.IsEmpty()) {
			g.SetColor(AppData.ColorBlack);
			g.DrawString("没有道具", 10, 50);
			return;
		}

		DrawScrollList(g, x, y);

		x = 7;
		y = 195;
        Lib.FillBox(g, x, y, 217, 40, AppData.ColorWhite);

		ItemData item = ary1_.ElementAt(select_) as ItemData;

		DrawItemParamBox(g, x + 2, y + 3, item, textAry_);

		// The pick modes always show the confirm label. Mode 0 shows the use label, or the
		// equip-only label for type 0, matching the early return for type 0 in UpdateItemBox.
		if(mode_ == 2 || mode_ == 1) {
			DrawButton(g, "決定", 71, 242, 94, 5, 65561);
		}else if(mode_ == 0) {
			//使用ラベル
			string msg = "使用";

			if(item.type_ == 0) {
				msg = "装备专用";
			}
			DrawButton(g, msg, 71, 242, 94, 5, 65561);
		}
	}
	
	/// <summary>
	/// oldParams are the building's values from before the item was applied. They use the six-slot
	/// order built in InitItemEquip and need at least six entries.
	/// </summary>
	public static SubForm CreateItemEquip(ItemData item, Building building, int[] oldParams) {
	    SubForm subform = new SubForm(TYPE_ITEM_EQUIP);
		subform.item_ = item;
		subform.building_ = building;
		subform.array1_ = oldParams;
		return subform;
	}
	private void InitItemEquip() {
		processStep_ = 0;

		// Current values are read in the order quality, stock max, charge, two fixed zeros, and
		// rent, then subtracted slot by slot from array1_. For example, an old stock max of 30 and
		// a new one of 36 gives a line ending in (+6).
		int[] currParams = new int[]{
			building_.GetQuality(), building_.GetStockMax(), building_.GetCharge(),
			0, 0, building_.GetRent()
		};
		int[] difParams = new int[6];
		for(int i = 0; i < 6; i++) {
			difParams[i] = currParams[i] - array1_[i];
		}

		ary1_ = new Vector();
		for(int i = 0; i < 6; i++) {
			// 賃貸は条件から外す
			if(i == 5 && !building_.IsRent()){
				continue;
			}
			
			if(i == 2 && building_.model_.rewardType_ != 1){
				continue;
			}
			
			// Only increases are listed. Because slots 3 and 4 are always 0 here, they appear only
			// if the old value was negative. Rent is skipped unless the building is rented, and
			// charge unless rewardType_ is 1.
			if(difParams[i] > 0) {
				ary1_.Add(new string[]{
					ChipModel.PARAM_NAMES[i],
					LT(ChipModel.PARAM_FORMATS[i], currParams[i]),
					LT("(+<0>)", difParams[i]) });
			}
		}
	}
	/// <summary>
	/// Uses the same three-step timing as UpdateItemBuy, driven by processStep_ and frame_.
	/// </summary>
	private bool UpdateItemEquip() {
		if(processStep_ == 0) {
			frame_++;
			if(frame_ > 3) {
				frame_ = 0;
				processStep_ = 1;
			}
		}else if (processStep_ == 1) {
			if(canvas_.CheckKeyPulse(CR)) {
				processStep_ = 2;
			}
		}else if (processStep_ == 2) {
			frame_++;
			if(frame_ > 3) {
				return Pop();
			}
		}
		return true;
	}
	private void DrawItemEquip(Graphics g) {
		AppData.SetOffsetPosCenter(g, 225, 48);

		int x = 0;
		int alpha = 255;
		if(processStep_ == 0) {
			x = Graph.Easing(-10, 0, 3, frame_);
			alpha = Graph.Easing(0, 255, 3, frame_);
		}else if(processStep_ == 2) {
			x = Graph.Easing(0, 10, 3, frame_);
			alpha = Graph.Easing(255, 0, 3, frame_);
		}

		g.SetRenderMode(1, alpha);
		Lib.FillBox(g, 0, x, 225, 48,
		            new int[]{ Color(130, 154, 255, 255), AppData.ColorWhite, Color(48, 97, 199, 255) });

		g.SetColor(AppData.ColorWhite);
		g.DrawStringBold(LT("<0> 设置", item_.name_), 112, x + 8, AppData.ColorBlack, 2);

		int effectCount = ary1_.Size();
		if(effectCount == 0) {
			g.DrawStringBold("没有效果", 112, x + 25, AppData.ColorBlack, 2);
		}else{
			int i = 0;
			for(; i < effectCount; i++) {
				string[] strs = ary1_.ElementAt(i) as string[];
				// Effects are spread around centre x 112. The start shifts left by 45 px per extra
				// effect, and each later effect moves right by 80 px (90 - 10). With two effects
				// the first is at 112 - 45 = 67 and the second at 67 + 80 = 147.
				int sx = 112 - (effectCount - 1) * 90 / 2 + i * 90 - i * 10;
				int sy = x + 25;
				g.SetColor(AppData.ColorWhite);
				g.DrawStringBold(strs[0], sx, sy, AppData.ColorBlack, 4);
				g.DrawStringBold(strs[1], sx + 5, sy, AppData.ColorBlack);
				g.SetColor(AppData.ColorYellow);
				g.DrawStringBold(strs[2], sx + 5 + Lib.StringWidth(g, strs[1]) + 2, sy, AppData.ColorBlack);
			}
		}
		g.SetRenderMode();

		surface.GameView.AddTouch(2);
	}
	
	
	private void InitHighscore(){
	}
}
}
