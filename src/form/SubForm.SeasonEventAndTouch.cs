/*
 * Draws and runs several SubForm screens: the season event picker, the season event result
 * animation, a view opened through a singleton, the town development report, cost payment with a
 * coin fallback, and a background load wait. It also holds the touch routing, teardown and dialog
 * body renderers that all SubForm kinds share. Each screen kind has an Init, an Update and a Draw
 * method, and all of them share the generic slots value1_ to value4_ and the counters frame_,
 * frame2_, frame3_ and loopCounter2_. An Update closes its form by returning Pop(). The touch
 * methods key each fields on the high 16 bits of a touch value and keep an index in the low 16
 * bits.
 */
using UnityEngine;
using form;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.util;
using kairo.unity.io;
using kairo.unity.graph;
using java.util;
using main;
using game;
using surface;
using data;
using ext.util;
using system.billing;

namespace form {
	public partial class SubForm : MyFormBase {
		/// <summary>
		/// The top panel describes the ary1_ entry at select_. The list below draws one 38 px row
		/// per entry, and the footer holds a total and two buttons whose touch values are 65561 and
		/// 65562.
		/// </summary>
		void DrawSeasonEventSelect(Graphics g) {
			DrawWindow(g, "季节活动", 0);
			
			// 開催中
			apdat_.resGame_.DrawSeb(g, (winW_ - 178) / 2, 27, 17, apdat_.save_.ints[9]);
			
			// 状態ウィンドウ
			SeasonEventData d = (ary1_.ElementAt(select_) as SeasonEventData);
			int x, y, w, h;
			// Centres the box horizontally. The same x is recomputed later for the list box
			// because the panel drawing does not change it.
			x = (winW_ - DialogBoxWidth) / 2;
			y = 31;
			w = DialogBoxWidth;
			h = 63;
			
			Lib.FillBox(g, x, y, w, h, new int[]{Color(119, 119, 119), Color(255, 255, 255, 192)});
			
			g.PushFont(10);
			
			g.SetColor(97, 97, 97);
			// When state_ is 0 only a centred placeholder line is drawn. Any other state shows a
			// heading and explain_ wrapped into a 214x47 area.
			if (d.state_ == 0) {
				g.DrawString("尚未发现…", x + 107, y+31, Graphics.VCENTER | Graphics.HCENTER);
			} else {
				g.DrawString("说明", x+107, y+6, 2);
				TextLayout.Draw(g, d.explain_, x, y+16, 214, 47, Color(97, 97, 97), 4, Graphics.VCENTER | Graphics.HCENTER);
			}
			
			g.PopFont();
			
			// キャラ
			apdat_.DrawChara(g, x + 198, y + 61, 39, loopCounter_, 28, 100);
			
			x = (winW_ - DialogBoxWidth) / 2;
			y = 96;
			w = DialogBoxWidth;
			h = 116;
			Lib.FillBox(g, x, y, w, h, AppData.ColorWhite);

			int i;
			// リスト
			for (i = 0; i < ary1_.Size(); i++) {
				// Rows sit 38 px apart inside the 116 px box, so row 2 starts at y+1+76 = 173.
				int dx = x+1, dy = y+1+i*38;
				DrawSeasonEventSelectListBox(g, dx, dy, i);
			}
			
			// 選択人数
			g.SetColor(AppData.ColorBlack);
			// The total is computed by Lib.Count<int> over array1_.
			g.DrawString(LT("合计 <0>实施", Lib.Count<int>(array1_, 0, 0, -1)), 15, 221);
			
			// 了解ボタン
			string buttonText = bool1_ ? LT("", value1_) : "跳过";
			// The left button label depends on bool1_, which SetTouchValue clears whenever a row
			// is tapped on this form type.
			DrawButton2(g, buttonText, 14, 242, 85, Color(77, 77, 77), 5, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
			
			DrawButton2(g, "決定", 126, 242, 85, AppData.ColorBlack, 5, 65562, TouchOption.Create().Margin(10, 10, 10, 10));
		}
	}

	public partial class SubForm : MyFormBase {
		/// <summary>
		/// value4_ holds a special character id, and -1 means there is none. The update and draw
		/// code both branch on that value.
		/// </summary>
		public static SubForm CreateSeasonEvent(int seasonEventId, int charaId, int num, int specialCharaId) {
			return new SubForm(TYPE_SEASON_EVENT){
				value1_ = seasonEventId,
				value2_ = charaId,
				value3_ = num,
				value4_ = specialCharaId
			};
		}
		
		/// <summary>
		/// The event resources are loaded from record store data. The text layout is sized 204x22
		/// to match the header box that DrawSeasonEvent fills at 18,8.
		/// </summary>
		void InitSeasonEvent() {
			resEvent_ = new ResourceManager("img.inf", "seb.inf", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			resEvent_.Load(RecordStore.ReadRecord(1, 1), 3);
			
			jingle_ = 9;
			
			SeasonEventData d = apdat_.seasonEventData_[value1_];
			Character c = apdat_.characters_[value2_];
			
			textLay_ = new TextLayout();
			textLay_.SetSize(204, 22);
			textLay_.SetSpeed(400);
			textLay_.SetAnchor(Graphics.VCENTER | Graphics.HCENTER);
			textLay_.SetText(LT("<0>感谢举办…", d.name_));
			
			// The name and value3_ go to LT as one tab-joined argument for the two placeholders,
			// the same form used for the purchase dialog text further down.
			text_ = LT("<0><1>人乘车！", c.name_+"\t"+value3_);
			
			processStep_ = 0;
		}

		/// <summary>
		/// Holding CR runs the step four times per frame to fast-forward. The method returns true
		/// whether or not the step popped the form.
		/// </summary>
		bool UpdateSeasonEvent() {
			int count = 1;
			if (canvas_.CheckKeyState(CR/*スキップ*/)) count = 4;
			for (int z=0; z<count; z++) {
				if (_UpdateSeasonEvent()) return true;
			}
			return true;
		}
		
		/// <summary>
		/// Step 0 waits for the header text, then 30 frames on frame_ and 40 on frame2_. A decide
		/// press then closes the form, or switches to step 1 when a special character exists. Step
		/// 1 repeats the same waits before the final press.
		/// </summary>
		bool _UpdateSeasonEvent() {
			loopCounter2_++;
			apdat_.resCom_.seb[47].Frame(); // 矢印
			
			TextLayout lay = textLay_;
			if (processStep_ == 0) {
				lay.Frame();
				if (!lay.IsEnd()) return false;
				
				// Both counters post-increment, so frame_ lets the code pass on the 31st call and
				// frame2_ on the 41st after that. frame2_ also drives the text slide and the arrow
				// in DrawSeasonEvent.
				if (frame_++ < 30) return false;
				if (frame2_++ < 40) return false;
				
				if (value4_ == -1) {
					if (canvas_.CheckKeyPulse(CR/*キー決定*/)) {
						return Pop();
					}
					return false;
				}
				
				if (canvas_.CheckKeyPulse(CR/*キー決定*/)) {
					Character c = apdat_.characters_[value4_];
					
					// The counters and the layout are reset so that step 1 replays the same text
					// reveal, 30+40 frame wait and slide-in of text_.
					frame_ = 0;
					frame2_ = 0;
					lay.Reset();
					lay.SetText("更重要的是…"); 
					text_ = LT("<0>乘车了！", c.name_);
					
					processStep_ = 1;
				}
			}
			
			else if (processStep_ == 1) {
				// frame3_ advances only during step 1 and positions the special character walking
				// in.
				frame3_++;
				
				lay.Frame();
				if (!lay.IsEnd()) return false;

				if (frame_++ < 30) return false;
				if (frame2_++ < 40) return false;

				if (canvas_.CheckKeyPulse(CR/*キー決定*/)) {
					if (value4_ != -1) {
						Character c = apdat_.characters_[value4_];
						if (c.state_ == 0) {
							// Event 123 fires only when the special character's state_ is 0.
							apdat_.ExecEvent(123, null, string.Empty);
						}
					}	
					
					return Pop();
				}
			}
			return false;
		}
		
		void DrawSeasonEvent(Graphics g) {
			SeasonEventData d = apdat_.seasonEventData_[value1_];
			Character c = apdat_.characters_[value2_];
			
			int alpha, ofsY;
			// Alpha eases from 0 to 255 and the vertical offset from 15 to 0, both driven by
			// loopCounter2_, so the panel fades in while rising.
			alpha = Graph.Easing(0, 255, 5, loopCounter2_, 80);
			ofsY = Graph.Easing(15, 0, 5, loopCounter2_, 80);
			
			g.SetRenderMode(1, alpha);

			AppData.SetOffsetPosCenter(g, 240, 140, ofsY);
			Lib.FillBox(g, 0, 0, 240, 140, Color(32, 57, 108, 255));
			
			resEvent_.DrawSeb(g, 5, 5, 1);

			// クリップ範囲を設定
			g.ClipRect(5, 5, 230, 130, true);
			
			// The queue moves left 2 px per frame until max reaches endPos. With value3_ = 5 that
			// is (EventBgWidth+60)/2+8. The leading figure stands at x = 250-max.
			int endPos = (EventBgWidth+(value3_*12))/2 + 8;
			int max = loopCounter2_ * 2;
			if (max > endPos) max = endPos;
			
			int num = value3_;
			// Figures are drawn from the last index down to 0, 12 px apart, so figure 0 is drawn
			// last and on top. Its bubble shows for frames 31 to 59 and bobs 1 px every 10 frames.
			for (int i=num-1; i>=0; i--) {
				int x = 250-max + i*12;
				int y = 92;
				apdat_.DrawHuman(g, x, y, 6, loopCounter2_+i, value2_);
				
				if (i == 0 && loopCounter2_ > 30 && loopCounter2_ < 60) {
					DrawFukidashi(g, "期待", x, y-26+loopCounter2_/10%2, AppData.ColorBlack);
				}
			}
			
			if (value4_ != -1 && processStep_ == 1) {
				// The special character slides 2 px per step-1 frame and stops at x = 250-123 =
				// 127.
				int max2 = frame3_ * 2;
				if (max2 > 123) max2 = 123;
				
				int x = 250-max2;
				
				apdat_.DrawHuman(g, x, 97, 6, loopCounter2_, value4_);
			}
			
			// クリップを解除する
			g.PopClip();
			
			Lib.FillBox(g, 18, 8, 204, 22, new int[]{Color(71, 133, 61),Color(65, 250, 37)});
			textLay_.Draw(g, 18, 8);
			
			Lib.FillBox(g, 18, 101, 204, 32, new int[]{Color(71, 87, 72),Color(217, 254, 211)});
			
			int ofsY2;
			// text_ eases from 32 px above into place as frame2_ counts, and the clip keeps it
			// inside the lower box while it moves.
			ofsY2 = Graph.Easing(-32, 0, 30, frame2_, 0);
			
			g.ClipRect(19, 102, 202, 30, true);
			
			g.SetColor(AppData.ColorBlack); // 文字色
			g.DrawString(text_, 120, 117+ofsY2, Graphics.VCENTER | Graphics.HCENTER);
			
			g.PopClip();
			
			if (frame2_ >= 40) {
				// 矢印
				apdat_.resCom_.DrawSeb(g, 208, 124, 47);
			}
			
			g.SetRenderMode();
			
			// タッチ演出
			if (frame2_ < 40) {
				// The touch setup changes when frame2_ reaches 40, the same point where the arrow
				// appears and a decide press is accepted.
				GameView.AddTouch(4+2);
			} else {
				GameView.AddTouch(2);
			}
		}
	}
	
	public partial class SubForm {
		static public SubForm CreateLobi(int type, int number) {
			return new SubForm(TYPE_LOBI){
				value1_ = type,
				value2_ = number
			};
		}
		
		void InitLobi() {
		}
		
		/// <summary>
		/// Opens the view on the first update with value1_ and value2_, then closes at once. Init
		/// and Draw are empty.
		/// </summary>
		bool UpdateLobi() {
			lobi.MyLobi.GetInstance().Open(value1_, value2_);
			return Pop();
		}
		
		void DrawLobi(Graphics g) {
		}
	}
	
	public partial class SubForm {
		public static SubForm CreateTownDevelopComplete(int propertyBonus, int populationBonus, int routePointBonus, int oldPopulation) {
			return new SubForm(TYPE_TOWN_DEVELOP_COMPLETE){
				value1_ = propertyBonus,
				value2_ = populationBonus,
				value3_ = routePointBonus,
				value4_ = oldPopulation
			};
		}
		
		/// <summary>
		/// Builds before-and-after pairs. array1_ holds the old population and the route points
		/// minus the bonus, and array2_ holds the current saved values. With 500 route points and a
		/// bonus of 120 the row reads 380 → 500.
		/// </summary>
		void InitTownDevelopComplete() {
			int pop, rp;
			pop = apdat_.save_.ints[18];
			rp = apdat_.save_.ints[29];
			
			array1_ = new int[]{
				value4_,
				rp - value3_,
			};
			array2_ = new int[]{ pop, rp };
			
			textAry_ = new string[]{
				"人口",
				"路线Pt",
			};
			
			textAry2_ = new string[]{
				"<0>人", "<0>",
			};
			
			jingle_ = 9;
		}
		
		/// <summary>
		/// frame_ counts to 40, four per frame while CR is held. The continue skips the key check
		/// until then, and after that a decide press closes the form.
		/// </summary>
		bool UpdateTownDevelopComplete() {
			int count = 1;
			if (canvas_.CheckKeyState(CR/*スキップ*/)) count = 4;
			for (int z=0; z<count; z++) {
				apdat_.resCom_.seb[47].Frame(); // 矢印
				
				if (frame_ < 40) {
					frame_++;
					continue;
				} else if (canvas_.CheckKeyPulse(CR/*キー決定*/)) {
					return Pop();
				}
			}
			
			return true;
		}
		
		void DrawTownDevelopComplete(Graphics g) {
			DrawWindow(g, "研究完了", 0);
			
			apdat_.resCom_.DrawSeb(g, 3, 28, 141);
			
			// キャラ
			apdat_.DrawChara(g, 38, 146, 41, loopCounter_, 34, 200);
			apdat_.DrawChara(g, 198, 146, 41, loopCounter_, 28, 200);
			
			int x, y, w, h;
			x = 37;
			y = 44;
			w = 161;
			h = 30;
			Lib.DrawTextBox(g, "周边的投资完毕!!", AppData.ColorWhite, x, y, w, h, 
				new int[]{ Color(78,78,78), AppData.ColorWhite, Color(63, 194, 251)});
			
			// fillH grows from 0 to 74 with frame_. The clip uses it as its height, so the result
			// panel is revealed from the top down.
			int fillH = Graph.Easing(0, 74, 40, frame_, 0);
			x = 4;
			y = 161;
			w = 228;
			h = 74;
			Lib.FillBox(g, x, y, w, h, AppData.ColorWhite);
			g.ClipRect(4, 161, 228, fillH, true);
			g.SetColor(65, 65, 65);
			g.DrawString(apdat_.map_.GetMapData().name_, 118, 166, 2);
			g.DrawString(LT("", value1_), 118, 184, 2);
			// Rows are 16 px apart. Labels sit at x 9, old values are right-aligned at 140, arrows
			// are at 147 and new values are left-aligned at 165.
			DrawStringArray(
				g, textAry_, 
				9, 200, 16, Color(65, 65, 65), 1, 0x0C
			);
			
			DrawValueStrArray(
				g, array1_, textAry2_, 
				140, 200, 16, Color(159, 159, 159, 255), 4 /*右揃え*/
			);
			
			for (int i=0; i<2; i++) {
				g.DrawString("→", 147, 200+i*16);
			}
			
			DrawValueStrArray(
				g, array2_, textAry2_, 
				165, 200, 16, Color(65, 65, 65), 1 /*左揃え*/
			);
			
			g.PopClip();
			
			if (frame_ >= 40) {
				apdat_.resCom_.DrawSeb(g, 219, 227, 47);
			}
			
			// タッチ演出
			if (frame_ < 40) {
				GameView.AddTouch(4+2);
			} else {
				GameView.AddTouch(2);
			}
		}
	}
	
	public partial class SubForm {
		/// <summary>
		/// OnPaidCost receives true when the requested currency paid the cost and false when the
		/// coin substitute paid it.
		/// </summary>
		static public SubForm CreatePayCost(int cost, int currency, PaidCostMethod paidCostMethod) {
			return new SubForm(TYPE_PAY_COST){
				value1_ = cost,
				value2_ = currency,
				OnPaidCost = paidCostMethod
			};
		}
		
		void InitPayCost() {
		}
		
		/// <summary>
		/// The first update tries the payment in cur. If that fails, cur 2 closes with no callback,
		/// while cur 1 or 0 pushes a confirmation dialog carrying a converted coin cost. Any other
		/// cur keeps the form open and retries on every update.
		/// </summary>
		bool UpdatePayCost() {
			int cost, cur;
			cost = value1_;
			cur = value2_;
			
			if (dialog_ != null) {
				SubForm res = dialog_;
				// The dialog reference is cleared before its result is read, so the answer is
				// handled once. The form closes whether or not the coin payment succeeds.
				dialog_ = null;
				if (res.result_ == 0) {
					int cost2 = res.value1_;
					bool paid = apdat_.PayCost(cost2, 2);
					
					if (paid) {
						OnPaidCost(false);
					}
					return Pop();
				} else {
					return Pop();
				}
			}
			
			bool b = apdat_.PayCost(cost, cur);
			
			if (b) {
				OnPaidCost(true);
				return Pop();
			}
			
			if (cur == 2) {
				return Pop();
			}
			
			if (cur == 1) {
				int cost2 = apdat_.GetMoneyProxyCoin(cost);
				dialog_ = MakeDialog(
					LT("", cost2), LT("", cost2),
					0, "信息"
				);
				dialog_.value1_ = cost2;
				return Push(dialog_);
			}
			
			if (cur == 0) {
				int cost2 = apdat_.GetPointProxyCoin(cost);
				dialog_ = MakeDialog(
					LT("", cost2), LT("", cost2),
					0, "信息"
				);
				dialog_.value1_ = cost2;
				return Push(dialog_);
			}
			
			return true;
		}
		
		void DrawPayCost(Graphics g) {
		}
	}
	
	public partial class SubForm {
		/// <summary>
		/// Touch effects are cleared so that none are left over while the loading panel shows.
		/// </summary>
		void InitBackgroundLoad() {
			TouchEffectManager.GetInstance().Clear();
		}
		
		bool UpdateBackgroundLoad() {
			// Waiting 10 frames lets the loading panel draw before LevelBackgroundUp runs, and the
			// form closes right after that call.
			if (frame_ < 10) {
				frame_++;
				return true;
			}
			
			apdat_.map_.LevelBackgroundUp();
			
			return Pop();
		}
		
		void DrawBackgroundLoad(Graphics g) {
			AppData.SetOffsetPosCenter(g, 180, 80);
			apdat_.resCom_.DrawSeb(g, 0, 0, 105);
			
			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold("正在读取中…", 90, 90, AppData.ColorBlack, 2);
		}
	}

	public partial class SubForm {
		/// <summary>
		/// Only form types 2 and 11 count as menus.
		/// </summary>
		public bool IsMenu() {
			return type_ == 2 || type_ == 11;
		}
		
		/// <summary>
		/// The mask drops the low 16 bits, which carry an index, so each category maps to a single
		/// field. The 0x00190000 category always reports 4.
		/// </summary>
		public override int GetTouchValue(int type, int index) {
			type = (int)(type & 0xFFFF0000);
			switch (type) {
			case TOUCH_TAP:
				return select_;
			case 0x000C0000:
				return select2_;
				
			case 0x001D0000:
				return select3_;
			
			case 0x00160000:
				return focus_;

			case 0x00040000:
				return scrollValue_;
				
			case 0x000E0000:
				return page_;
				
			case 0x00190000:
				return 4;
				
			default:
				return base.GetTouchValue(type, index);
			}
		}
		
		/// <summary>
		/// The same mask is applied as in GetTouchValue. A tap also triggers side effects that
		/// depend on the form type.
		/// </summary>
		public override void SetTouchValue(int type, int value) {
			type = (int)(type & 0xFFFF0000);
			switch (type) {
			case TOUCH_TAP:
				select_ = value;
				if (type_ == 2) {
					// On type 2 the chosen main menu index rebuilds its submenu and the soft
					// labels.
					AddSubMenu(SUB_MENU[select_], true);
					UpdateSoftLabel();
				}
				
				// アイテム
				else if (type_ == TYPE_ITEM_BOX) {
					textAry_ = MakeItemParamStrs(ary1_.ElementAt(select_) as ItemData);
				}
				
				// ゲーム内メール
				else if (type_ == TYPE_MAIL_BOX) {
					frame2_ = 50;
				}
				
				// 季節イベント
				else if (type_ == TYPE_SEASON_EVENT_SELECT) {
					bool1_= false;
				}
				
				else if (type_ == 24) {
					CarModel cm = ary1_.ElementAt(select_) as CarModel;
					if (cm.Check(1)) {
						apdat_.ExecEvent(50, null, string.Empty, -1);
					}
				}
					
				break;
				
			case 0x000C0000:
				select2_ = value;
				if (type_ == 12) {
					// aryList_[select_] holds chip model ids for the current tab. The picked chip
					// loses its new mark, and only the first matching branch fires its event.
					int cmid = (int)aryList_[select_].ElementAt(select2_);
					ChipModel cm = apdat_.chipModels_[cmid];
					cm.deleteNew_ = true;
					
					// 解体
					if (cmid == apdat_.destructChip_) {
						apdat_.ExecEvent(84, null, string.Empty, -1);
					}
					
					else if (cm.id_ == 51) {
						apdat_.ExecEvent(88, null, string.Empty, -1);
					}
					
					else if (cm.type_ == 6 && !cm.Check(0x40000)) {
						apdat_.ExecEvent(85, null, string.Empty, -1);
					}	
					
					// 更新CHIP機能
					else if (cm.type_ == 6 && cm.Check(0x40000)) {
						apdat_.ExecEvent(90, null, string.Empty, -1);
					}	
					
					else if (cm.type_ == 8) {
						apdat_.ExecEvent(91, null, string.Empty, -1);
					}
				}
				break;
				
			case 0x001D0000:
				select3_ = value;
				break;
				
			case 0x00160000:
				focus_ = value;
				break;
				
			case 0x00040000:
				scrollValue_ = value;
				break;
				
			case 0x000E0000:
				page_ = value;
				break;
				
			case 0x00190000:
				// Value 4 opens the mail box. Value 5 toggles a saved flag when the mode is open;
				// otherwise it pushes a purchase confirmation dialog tagged
				// DLGID_PURCHASE_HIGHSPEED_MODE.
				if (value == 4) {
					Push(new SubForm(TYPE_MAIL_BOX));
				} else if (value == 5) {
					if (apdat_.IsHighspeedModeOpen()) {
						// Adding 1 and taking modulo 2 flips the flag between 0 and 1, so a value
						// of 1 becomes 0.
						apdat_.sysSave_.ints[23] = (apdat_.sysSave_.ints[23] + 1) % 2;
					} else {
						this.dialog_ = MakeDialog(7, string.Empty, LT("", 20)+"\t现金购入", 0, "确认", null);
						dialog_.dialogId_ = DLGID_PURCHASE_HIGHSPEED_MODE;
						Push(this.dialog_);
					}
				}
				break;
				
			// These two categories are swallowed here so the base class never receives them.
			case 0x00170000:
				break;
				
			case 0x001B0000:
				break;
				
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}

		/// <summary>
		/// A release adds a button effect offset by -24,-10 from the last touch point. Component 19
		/// goes to the scroll camera and returns false, while component 0xb goes to the list and
		/// returns true.
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e) {
			TouchComponent c = e.component;
			
			if (e.type == TouchEvent.RELEASED) {
				if (view_ != null) {
					view_.AddEffect(TouchEffect.ID_BUTTON, view_.lastTouchX-24, view_.lastTouchY-10, 13, c);
				}
			}
			  
			// リストスクロールタッチ
			if (c.id == 19) {
				if (scrollList_ != null) {
					scrollList_.OnTouchCamera(e.type, c.value, e);
				}
				return false;
			}

			// リスト上の操作
			else if (c.id == 0xb) {
				if (scrollList_ != null) {
					scrollList_.OnTouchList(e.type, c.value, e);
				}
				return true;
			}
			
			if (type_ == 2) {
				bool b = true;
				int select = 0;
				switch (c.id) {
				case 3:
					// The low 16 bits hold the tapped tab, and select is its distance from
					// select_. With select_ 1 and tab 3 the distance is 2, so select_ becomes 3. A
					// tab tap returns false even when it does not change the selection.
					if ((c.value & 0xFFFF0000) == TOUCH_TAP) {
						if (e.type == TouchEvent.PRESSED || e.type == TouchEvent.FOCUSED) {
							select = (c.value & 0xFFFF) - select_;
						}
						b = false;
					}
					break;
				}
				if (select != 0) {
					select_ += select;
					// The modulo keeps select_ within MAIN_MENU.Length. The scroll list is then
					// resized to the new submenu and scrolled back to the top.
					select_ %= MAIN_MENU.Length;
					AddSubMenu(SUB_MENU[select_], true);
					UpdateSoftLabel();
					scrollList_.SetElementsNum(SUB_MENU[select_].Length);
					scrollList_.SetElementsMaxNum(SUB_MENU[select_].Length);
					scrollList_.ResetScroll();
				}
				return b;
			}
			
			else if (type_ == 12) {
				bool b = true;
				int select = 0;
				switch (c.id) {
				case 3:
					if ((c.value & 0xFFFF0000) == TOUCH_TAP) {
						if (e.type == TouchEvent.PRESSED || e.type == TouchEvent.FOCUSED) {
							select = (c.value & 0xFFFF) - select_;
						}
						b = false;
					}
					break;
				}
				if (select != 0) {
					select_ += select;
					// Type 12 has four tabs. Switching tabs resizes the list, resets select2_,
					// adds a tab effect and fires event 85 for tab 3.
					select_ %= 4;
					
					scrollList_.SetElementsNum(aryList_[select_].Size());
					scrollList_.SetElementsMaxNum(aryList_[select_].Size());
					scrollList_.ResetScroll();
					select2_ = 0;
					TouchComponent tc = view_.GetComponent(3, TOUCH_TAP|select_);
					if (tc != null) {
						view_.AddEffect(TouchEffect.ID_BUILDTAB, tc.paintX, tc.paintY, -1, tc);
					}
					
					if (select_ == 3) {
						apdat_.ExecEvent(85, null, string.Empty, -1);
					}
				}
				return b;
			}
			
			return true;
		}
		
		public override bool Resume() {
			base.Resume();
			return true;
		}
		
		/// <summary>
		/// Disposes the owned resources and clears the new marks on whichever data collection the
		/// form type displayed.
		/// </summary>
		public override bool Finish() {
			base.Finish();
			
			if (resEvent_ != null) {
				resEvent_.Dispose();
				resEvent_ = null;
			}
			
			if (offscreen_ != null) {
				offscreen_.Dispose();
				offscreen_ = null;
			}
			
			// New
			if (type_ == 12) {
				apdat_.DeleteNew(apdat_.chipModels_);
			}
			
			else if (type_ == 30 || type_ == 34 || type_ == TYPE_TOWN_DEVELOP) {
				apdat_.DeleteNew(apdat_.researchData_);
			}
			
			else if (type_ == 16 || type_ == TYPE_ITEM_BOX) {
				apdat_.DeleteNew(apdat_.itemData_);
			}
			
			else if (type_ == 20 || type_ == TYPE_TARGET_CUSTOMER_SELECT) {
				apdat_.DeleteNew(apdat_.characters_);
			}
			
			else if (type_ == 40 || type_ == 24) {
				apdat_.DeleteNew(apdat_.carModels_);
			}
			
			else if (type_ == TYPE_ROUTE_SELECT) {
				apdat_.DeleteNew(apdat_.routeData_);
			}
			
			return true;
		}
		
		/// <summary>
		/// Turns off the game form blur before the base pop. Every close in this file goes through
		/// this method.
		/// </summary>
		protected bool Pop() {
			if (apdat_.frmGame_.blur_ != null) {
				apdat_.frmGame_.blur_.enabled = false;
			}

			return base.Pop();
		}
		
		public override int GetHashCode() {
			return base.GetHashCode();
		}	

		/// <summary>
		/// Walks the form stack from the top and pops SubForms (id 4) until it reaches one of the
		/// given type. Other forms are skipped, not popped, and if no match exists every SubForm is
		/// popped.
		/// </summary>
		void BackTo(int subformType) {
			for (int i=formMan_.GetFormsNum()-1; i>=0; i--) {
				FormBase fb = formMan_.GetForm(i);
				if (fb.GetId() == 4) {
					SubForm sf = fb as SubForm;
					if (sf.type_ == subformType) break;
					formMan_.Pop(sf);
				}
			}
		}
		
		void DialogTextRender(Graphics g, int x, int y) {
			g.SetColor(40, 40, 40);
			Lib.DrawString2(g, text_, x, y, DialogBoxWidth, DialogBoxHeight,
				Graphics.VCENTER|Graphics.HCENTER, 6);
		}
		
		void DialogSideCharasRender(Graphics g, int x, int y) {
			DrawSideCharas(g, x+DialogBoxWidth/2, y+71, 176, 37, frame_, 34);
		}
		
		void DialogGetCoinRender(Graphics g, int x, int y) {
			// コイン
			apdat_.resCom_.DrawSeb(g, 
				x+DialogBoxWidth/2, 
				y+24,
				46
			);
			
			// キャラ
			apdat_.DrawChara(g, x+15, y+66, 41, frame_, 34, 100);
			apdat_.DrawChara(g, x+DialogBoxWidth-15, y+66, 41, frame_, 28, 100);
			
			g.SetColor(65, 65, 59);
			g.DrawString(LT("", 5), x + DialogBoxWidth/2, y + 50, 2);
		}
		
		void DialogTrainSetRender(Graphics g, int x, int y) {
			// 車両
			apdat_.resCom_.DrawSeb(g, x+9, y+3, 76);
			// arg_ must be a TrainSet, and its first car supplies the picture.
			TrainSet ts = arg_ as TrainSet;
			
			CarModel cm = ts[0];
			apdat_.DrawCar(
				g,
				x+9+49, y+3+62-4,
				cm.seb_, 2,
				cm, 50
			);
			
			g.SetColor(AppData.ColorBlack);
			// A floor_ or platformNo_ of -1 shows the unplaced text. Otherwise the platform number
			// is shown 1-based.
			if (ts.floor_ == -1 || ts.platformNo_ == -1) g.DrawString("未配置", x+85, y+14);
			else {
				g.DrawString(apdat_.MakeFloorStr(apdat_.map_, ts.floor_, "B", "F"), x+85, y+14);
				g.DrawString(LT("<0>班线", ts.platformNo_+1), x+114, y+14);
			}
			
			g.DrawString(ts.name_, x+85, y+32);
			g.DrawString(LT("<0>两编成", ts.Length), x+85, y+50);
			
			int bx, by, bw, bh;
			bx = x+183;
			by = y+30;
			bw = 29; 
			bh = 14;
			Lib.FillBox(g, bx, by, bw, bh, new int[]{AppData.ColorGray,Color(229, 190, 133, 255)});
			g.PushFont(10);
			g.SetColor(AppData.ColorBlack);
			g.DrawString("变更", bx + 14, by + 7, Graphics.VCENTER | Graphics.HCENTER);
			g.PopFont();
			
			// The change button is registered as a touch area with value 65561 and a 10 px margin
			// on every side.
			GameView.AddTouch(g, 5, bx, by, bw, bh, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
			
			// キャラ
			apdat_.DrawChara(g, x+194, y+71, 39, loopCounter_, 34, 100);
		}
		
		void DialogBuildInvestRender(Graphics g, int x, int y) {
			// キャラ
			apdat_.DrawChara(g, x+18, y+71, 38, loopCounter_, 34, 100);
			apdat_.DrawChara(g, x+194, y+71, 39, loopCounter_, 34, 100);
		}
		
		void DialogSpeedUpRender(Graphics g, int x, int y) {
			// キャラ
			apdat_.DrawChara(g, x+194, y+71, 39, loopCounter_, 34, 100);
		}
		
		/// <summary>
		/// The x and y arguments are overwritten. Buttons 94 px wide with 26 px gaps are centred in
		/// WINDOW_SIZES[1][0], so two buttons span 120*2-26 = 214 px.
		/// </summary>
		void DialogButtonsRender(Graphics g, int x, int y) {
			// dlgButton
			int bw = 94;
			int bh = 24;
			
			int len = selectButtons_.Length;
			int allW = (bw+26)*len-26;
			x = (AppData.WINDOW_SIZES[1][0] - allW)/2;
			y = 114;
			
			for (int i=0; i<len; i++) {
				int bx = x+(bw+26)*i;
				int by = y;
				
				bool disable = false;
				
				// For dialog type 3 the second button is disabled while the train set is placed,
				// which means it is dimmed and gets no touch area.
				if (dialogType_ == 3 && i == 1) {
					TrainSet ts = arg_ as TrainSet;
					disable = ts.IsPlaced();
				}
				
				string s = selectButtons_[i];
				// A label such as "[c30]Buy" loses its marker and is split on "]" into "30" and
				// "Buy". The number is parsed and passed to DrawCoinButton with the remaining
				// text.
				if (s.StartsWith("[c")) {
					s = StringUtil.Replace(s, "[c", string.Empty);
					string[] ss = StringUtil.Split(s, "]");
					
					DrawCoinButton(g, 
						ss[1], int.Parse(ss[0]), 
						bx, by
					);
					
				} else {
					DrawButton(g, selectButtons_[i], bx, by, bw, 0, 0);
					
					if (disable) {
						Lib.FillAlpha(g, Lib.BLACK, bx, by, bw, bh);
					}
				}
				
				if (!touchAnywhere_ && !disable) {
					// The button index goes into the low 16 bits of the touch value.
					GameView.AddTouch(g, 3, bx, by, bw, bh, 0x00020000 | i);
				}
			}
			
			if (dialogType_ == 3 && TutorialManager.GetInstance().GetTargetMenu() == 8) {
				// 決定ボタン
				apdat_.resCom_.DrawSeb(g, x+bw-3+loopCounter_/10%2, y+3, 139);
			}
			
			// When touchAnywhere_ is set, a single touch replaces the per-button areas.
			if (touchAnywhere_) {
				GameView.AddTouch(2);
			}
		}
	}
}
