/*
 * Runs several stacked sub-screens of the game menu: route selection, the research slot list, the
 * per-researcher menu, equipment investment, the mailbox and single-mail view, plus setup of
 * researcher level-up. Each screen is split into Init, Update and Draw methods that share instance
 * fields such as select_, value1_, ary1_, researcher_, page_ and dialog_. Most Update methods
 * start by taking a dialog they pushed earlier out of dialog_, clearing it, and acting on its
 * result_ according to its type_ or dialogId_. They then update the scroll list and react to the
 * confirm key CR, where pushing a form changes the screen, and soft label 3 closes the screen with
 * Pop.
 */
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using data;
using game;
using surface;
using main;
using ext.util;
using kairo.unity;
using UnityEngine;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		#region 路线连接

		/// <summary>
		/// 更新
		/// </summary>
		/// <returns><c>true</c> if this instance update route select; otherwise, <c>false</c>.</returns>
		private bool UpdateRouteSelect()
		{
			// Advances resCom_.seb[65] by one frame on every update, before any early return
			// below.
			apdat_.resCom_.seb [65].Frame();

			// dialog_ is cleared before its result is read, so each dialog result is handled only
			// once.
			if (dialog_ != null) {
				SubForm dlg = dialog_;
				dialog_ = null;
				if (dlg.type_ == TYPE_PLATFORM_SELECT) {
					// A result of -1 means no platform was picked; otherwise the chosen platform
					// is stored and a CR click is injected, so the CR branch below runs again with
					// platform_ set and opens the confirmation dialog.
					if (dlg.result_ != -1) {
						platform_ = apdat_.map_.GetPlatform (dlg.result_);
						canvas_.KeyClick (CR);
					}
				} else {
					// Result 0 is the first button of "是\t否", so the route is bound to platform_
					// and its period month is reset.
					if (dlg.result_ == 0) {
						RouteData route = ary1_.ElementAt (select_) as RouteData;
						route.new_ = false;
						route.ResetPeriodMonth ();
						platform_.Route = route.id_;
						TrainManager trma = TrainManager.GetInstance ();
						// A platform without a train set gets a new one with carModels_[0] in the
						// first empty slot; with no slot (-1) event 18 runs and the method returns
						// before the fare update and form popping.
						if (trma.SearchTrainSet (platform_.platformNo_) == null) {
							Map map = apdat_.maps_ [0];
							int slotNo = trma.SearchEmptyTrainSetSlot ();
							if (slotNo == -1) {
								apdat_.ExecEvent (18);
								return true;
							}
							TrainSet newts = trma.CreateTrainSet (slotNo, new CarModel[]{ apdat_.carModels_ [0] });
							newts.BindPlatform (platform_);
						}
						apdat_.UpdateFareRange ();
						// All sub-forms are popped before the opening event message with the route
						// name is pushed, so that message is shown on a cleared stack.
						apdat_.PopAllSubForms ();
						Push (MakeEvent (EventMessage.EVENT_MSG_OPENING, route.name_, null, false));
						apdat_.ExecEvent (53);
						return true;
					} else if (!bool1_) {
						platform_ = null;
					}
				}
			}

			scrollList_.Update (true);
			if (canvas_.CheckKeyPulse (CR)) {
				RouteData route = ary1_.ElementAt (select_) as RouteData;
				// Routes with state_ 0, and routes that SearchPlatformNoOfRoute already reports on
				// some platform, ignore the key.
				if (route.state_ == 0) {
					return true;
				}
				int g = TrainManager.GetInstance ().SearchPlatformNoOfRoute (route.id_);
				if (g != -1) {
					return true;
				}
				// With a platform already known, only confirmation is needed; without one, the
				// platform picker is pushed first and its result comes back through dialog_.
				if (platform_ != null) {
					dialog_ = MakeDialog (LT ("<0>确认这样设定吗？", route.name_), "是\t否", 1, "确认");
					return Push (dialog_);
				} else {
					dialog_ = new SubForm (TYPE_PLATFORM_SELECT);
					return Push (dialog_);
				}
			} else if (apdat_.IsPushSoftLabel (3)) {
				return Pop ();
			}
			return true;
		}

		/// <summary>
		/// 绘制
		/// </summary>
		/// <param name="g">Graphics.</param>
		private void DrawRouteSelect(Graphics g)
		{
			int x = 0;
			int y = 0;
			// The title puts save_.ints[29] after the "路线点数" label.
			DrawWindow (g, LT ("连接的路线") + "    " + LT ("路线点数") + " " + apdat_.save_.ints [29]);

			x = 6;
			y = 30;

			DrawScrollList (g, x, y);

			x = 44;
			y = 241;

			g.PushFont (10);
			// Three generation boxes are spaced 48 px apart, at x = 44, 92 and 140.
			for (int i = 0; i < 3; i++) {
				DrawGenerationBox (g, x + i * 48, y, i);
			}
			g.PopFont ();

		}

		#endregion

		#region 研究管理

		/// <summary>
		/// 研究窗口初始化
		/// </summary>
		private void InitResearch ()
		{
			ResearchManager rsm = ResearchManager.GetInstance();
			// The research list is refreshed before the slot list is built.
			rsm.UpdateResearchList(false);
			
			int x = 10;
			int y = x;
			scrollList_ = new ScrollList (1, 4, x, y, 50, 1, TOUCH_TAP).
				SetElementSize(222, 50).SetScrollBarOffset(1).SetListAreaHeightMax(179);
			ScrollListElementRender = new ScrollListElementRenderMethod (ResearchListBoxRender);
			apdat_.ExecEvent (54);

		}

		/// <summary>
		/// 更新
		/// </summary>
		/// <returns><c>true</c> if this instance update research; otherwise, <c>false</c>.</returns>
		private bool UpdateResearch ()
		{
			if (dialog_ != null) {
				SubForm dlg = dialog_;
				dialog_ = null;
				// Speed-up confirmation: result 0 spends 5 coins and completes the research of the
				// researcher stored on the dialog; without enough coins the not-enough event 2
				// runs instead.
				if (dlg.dialogId_ == DLGID_SPEED_UP) {
					if (dlg.result_ == 0) {
						if (apdat_.CheckCoin (5)) {
							apdat_.SubCoin (5);
							apdat_.ExecEvent (19);
							ResearchManager.GetInstance().CompleteResearch (dlg.researcher_);
							return true;
						} else {
							apdat_.ExecNotEnoughEvent (2);
							return true;
						}
					}
				} else if (dlg.dialogId_ == 94) {
					if (dlg.result_ == 0) {
						ResearchManager rsm = ResearchManager.GetInstance();
						int coinCost = rsm.GetOpenSlotCoinCost();
						if (apdat_.CheckCoin (coinCost)) {
							apdat_.SubCoin (coinCost);
							rsm.AddSlot ();
						} else {
							apdat_.ExecNotEnoughEvent (2);
							return true;
						}
					}
				}
			}

			scrollList_.Update (true);
			if (canvas_.CheckKeyPulse (CR)) {
				
				// OpenResearcherRecruitBox is given the key first; when it returns true the press
				// is consumed.
				if (OpenResearcherRecruitBox())
				{
					return true;
				}
				
				ResearchManager rsm = ResearchManager.GetInstance ();
				int openSlotNum = rsm.GetOpenSlotsNum ();
				Researcher researcher = rsm.GetResearcher (select_);
				// Indices below openSlotNum are open slots, openSlotNum itself is the buy-a-slot
				// entry and higher indices do nothing; with 3 open slots, select_ 0-2 act on
				// slots, 3 offers a slot and 4 or more is ignored.
				if (select_ == openSlotNum) {
					dialog_ = MakeDialog ("研究员要增加吗？", "[c" + rsm.GetOpenSlotCoinCost () + "]追加", 0, "确认");
					dialog_.dialogId_ = 94;
					return Push (dialog_);
				} else if (select_ > openSlotNum) {
				} else if (researcher == null) {
					return Push (CreateRecruitSelect (select_));
				} else if (researcher.GetCharacter ().newEmploy_) {
					researcher.GetCharacter ().newEmploy_ = false;
					return true;
				} else if (researcher.IsRunning ()) {
					ResearchData rsd = researcher.GetResearch ();
					// The shown price of 5 coins matches the CheckCoin(5) and SubCoin(5) used when
					// the dialog's result is handled.
					dialog_ = MakeDialog (5, LT ("研究中的「<0>」\n想要立即完成吗？", rsd.name_), "[c" + 5 + "]完成", 0, "确认");
					dialog_.dialogId_ = DLGID_SPEED_UP;
					dialog_.researcher_ = researcher;
					return Push (dialog_);
				} else {
					// Reached only with a non-null researcher, which InitResearchMenu relies on
					// when it calls GetCharacter.
					return Push (CreateResearchMenu (select_));
				}
			} else if (apdat_.IsPushSoftLabel (3)) {
				if (OpenResearcherRecruitBox ()) {
					return true;
				}
				return Pop ();
			}

			return true;
		}

		/// <summary>
		/// 绘制
		/// </summary>
		/// <param name="g">Graphics.</param>
		private void DrawResearch (Graphics g)
		{
			int x = 0;
			int y = 0;
			DrawWindow (g, "研究投资");
			x = 7;
			y = 28;
			// Three research-type count boxes are drawn 74 px apart, at x = 7, 81 and 155.
			for (int i = 0; i < 3; i++) {
				int drawX = x + i * 74;
				int drawY = y;
				DrawResearchTypeNumBox(g, drawX, drawY, i);
			}

			x = 4;
			y = 57;

			DrawScrollList (g, x, y);

			DrawTotalSalary (g, 6, 241);
		}

		/// <summary>
		/// 显示研究一览菜单
		/// </summary>
		/// <returns>The research menu.</returns>
		/// <param name="slotIndex">Slot index.</param>
		public static SubForm CreateResearchMenu (int slotIndex)
		{
			// value1_ carries the slot index; InitResearchMenu reads the researcher from that
			// slot.
			return new SubForm (TYPE_RESEARCH_MENU){ value1_ = slotIndex };
		}

		//--------------------------------------------------------
		// 研究一览菜单
		//--------------------------------------------------------
		// 初始化
		private void InitResearchMenu ()
		{
			researcher_ = ResearchManager.GetInstance ().GetResearcher (value1_);
			// Calls GetCharacter with no null check, so the slot in value1_ must hold a
			// researcher.
			apdat_.ExecEvent (56, null, string.Empty, researcher_.GetCharacter ().id_);
		}

		/// <returns><c>true</c> if this instance update research menu; otherwise, <c>false</c>.</returns>
		private bool UpdateResearchMenu ()
		{
			if (dialog_ != null) {
				SubForm dlg = dialog_;
				dialog_ = null;
				// The layoff dialog lists "否\t是", so result 1 is yes.
				if (dlg.dialogId_ == DLGID_LAYOFF) {
					if (dlg.result_ == 1) {
						ResearchManager rsm = ResearchManager.GetInstance ();
						// The researcher is removed and this menu popped, but researcher_ is still
						// held, so its character name and talks_[2] can still be used for the
						// event and farewell talk.
						rsm.RemoveResearcher (value1_);
						Pop ();	// 解雇解决
						Character chara = researcher_.GetCharacter ();
						apdat_.ExecEvent (20, null, chara.name_, -1);
						return Push (MakeTalkForm (chara.talks_ [2], chara.id_, string.Empty));
					}
				}
			}

			if (canvas_.CheckKeyPulse (CR)) {
				// select_ 0 to 5 open train development, equipment investment, town development,
				// level-up, replacement recruiting and the layoff confirmation.
				if (select_ == 0) {
					return Push (CreateTrainDevelop (value1_));
				} else if (select_ == 1) {
					return Push (CreateBuildInvest (value1_));
				} else if (select_ == 2) {
					return Push (CreateTownDevelop (value1_));
				} else if (select_ == 3) {
					return Push (CreateResearcherLevelUp (researcher_));
				} else if (select_ == 4) {
					return Push (CreateRecruitSelect (value1_));
				} else if (select_ == 5) {
					apdat_.ExecEvent (97);
					dialog_ = MakeDialog (LT ("<0>\n要解雇吗?", researcher_.GetCharacter ().name_), "否\t是", 0, "确认");
					dialog_.dialogId_ = DLGID_LAYOFF;
					return Push (dialog_);
				}
			} else if (apdat_.IsPushSoftLabel (3)) {
				return Pop ();
			}
			
			return true;
		}
		
		/// <summary>
		/// 研究员菜单绘制
		/// </summary>
		/// <param name="g">G.</param>
		private void DrawResearchMenu (Graphics g)
		{
			int x = 0;
			int y = 0;

			DrawWindow (g, "研究投资", 1);
			x = 28;
			y = 35;
			string[] str = new string[]{AppData.ResearchStrs [0], AppData.ResearchStrs [1], AppData.ResearchStrs [2], "LV提升"};
			// A 2x2 tile grid where type = i + j*2: the top row gives types 0 and 1, the bottom
			// row 2 and 3, spaced 95 px across and 87 px down.
			for(int j=0; j<2; ++j)
			{
				for(int i=0; i<2; ++i)
				{
					int drawX = x + i*95;
					int drawY = y + j*87;
					int type = i+j*2;
					apdat_.resCom_.DrawSeb(g, drawX, drawY, 63);
					// Type 3 is the level-up tile: it gets no unlocked-count circle and draws the
					// researcher's character instead.
					if(type!=3)
					{
						ResearchManager rsma = ResearchManager.GetInstance();
						apdat_.DrawNumberCircle(g, drawX - 6, drawY - 6, rsma.GetNumUnlockedResearchOf(type));
					}
					g.SetColor(AppData.ColorBlack);
					g.DrawString(str[type], drawX + 40, drawY + 11, 2);

					apdat_.resCom_.DrawSebAnchor(g, drawX + 40, drawY + 46, 115, type, 34);
					if(type==3)
					{
						apdat_.DrawHuman(g, drawX + 40, drawY + 62, 2, loopCounter_, researcher_.GetCharacter(), 100, -1);
					}
					
					// Touch codes 131072 | type give 131072 to 131075 for the four tiles; the two
					// buttons below use the next values, 131076 and 131077.
					GameView.AddTouch(g, 3, drawX, drawY, 80, 80, 131072 | type);
				}
			}


			y = 208;
			DrawButton (g, "更换", 28, y, 80, 3, 131076, null);
			DrawButton (g, "解雇", 123, y, 80, 3, 131077, null);

			x = 6;
			y = 241;
			DrawSkillBox (g, x, y, researcher_);
		}

		#endregion

		#region 开发机器
		
		/// <summary>
		/// 显示设备的投资菜单
		/// </summary>
		/// <returns>The invest menu.</returns>
		/// <param name="researcherIndex">Researcher index.</param>
		public static SubForm CreateBuildInvest (int researcherIndex)
		{
			// value1_ holds the researcher index that StartResearch and CompleteResearch later
			// receive.
			return new SubForm (30){ value1_ = researcherIndex };
		}
		
		private void InitBuildInvest ()
		{
			ResearchManager rsma = ResearchManager.GetInstance ();
			// Category 1 research is split into the unlocked list (ary1_, page 0) and the locked
			// list (ary2_, page 1); the scroll list starts sized for page 0.
			ary1_ = (Vector)rsma.GetUnlockedResearchList (1);
			ary2_ = (Vector)rsma.GetLockedResearchList (1);
			textTables_ = rsma.MakeTermTexts (1);
			
			int size = ary1_.Size ();
			scrollList_ = new ScrollList (1, 5, size, size, 36, 1, TOUCH_TAP).SetElementSize (216, 36);
			ScrollListElementRender = new ScrollListElementRenderMethod (BuildInvestListBoxRender);
			
			apdat_.ExecEvent (58);
		}
		
		private bool UpdateBuildInvest ()
		{
			apdat_.resCom_.seb[65].Frame();

			if (dialog_ != null) {
				SubForm dlg = dialog_;
				dialog_ = null;
				// The unlock dialog's result 0 calls UnlockResearch; any other dialog here is the
				// investment dialog, whose ResearchData rides on research_.
				if (dlg.dialogId_ == DLGID_INVEST_UNLOCK) {
					if (dlg.result_ == 0) {
						UnlockResearch();
					}
				} else {
					ResearchData rsd = dlg.research_;
					if (dlg.result_ == 0) {
						// "決定" (result 0) pays the research cost through PayCost, whose callback
						// starts the research and pops this form.
						apdat_.PayCost (rsd.cost_, rsd.currency_, 
	                     delegate {
							ResearchManager.GetInstance ().StartResearch (value1_, rsd.id_);
							Pop();
						});
						return true;
					} else if (dlg.result_ == 1) {
						// "[c5]完成" (result 1) checks for 5 coins before paying; the callback then
						// takes the coins, starts the research and completes it at once.
						if (apdat_.CheckCoin (5)) {
							apdat_.PayCost (rsd.cost_, rsd.currency_, 
	                        delegate {
								apdat_.SubCoin (5);
								ResearchManager.GetInstance ().StartResearch (value1_, rsd.id_);
								ResearchManager.GetInstance ().CompleteResearch (value1_);
								Pop();
							});
						} else {
							apdat_.ExecNotEnoughEvent (2);
						}
						return true;
					}
				}
			}

			scrollList_.Update (true);
			if (canvas_.CheckKeyPulse (CR)) {
				if (page_ == 0) {
					// Nothing is selectable on an empty page 0.
					if (ary1_.IsEmpty ()) {
						return true;
					}
					ResearchData rsd = ary1_.ElementAt (select_) as ResearchData;
					dialog_ = MakeDialog (4, "设备的投资\n" + rsd.name_ + "\n" + LT ("费用 <0>", MyFormBase.Comma (rsd.cost_)), "決定\t[c" + 5 + "]完成", 0, "确认");
					dialog_.research_ = rsd;
					return Push (dialog_);
				} else {
					if (!ary2_.IsEmpty ()) {
						// select_ is clamped into ary2_, e.g. select_ 4 with 3 locked entries
						// becomes 2.
						if (select_ >= ary2_.Size()) {
							select_ = ary2_.Size() -1;
						}

						ResearchData rsd = ary2_.ElementAt (select_) as ResearchData;
						dialog_ = MakeInvestUnlockDialog (rsd); 
						dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
						// Unlike page 0, this push falls through to the final return true.
						Push (dialog_);
					}
				}
			} else if (canvas_.CheckKeyPulse (Canvas.KEY_USER1)) {
				// KEY_USER1 and KEY_USER2 switch pages, reset the selection and resize and rewind
				// the scroll list to that page's list.
				page_ = 0;
				select_ = 0;
				scrollList_.SetElementsNum (ary1_.Size ());
				scrollList_.SetElementsMaxNum (ary1_.Size ());
				scrollList_.ResetScroll ();
			} else if (canvas_.CheckKeyPulse (Canvas.KEY_USER2)) {
				page_ = 1;
				select_ = 0;
				scrollList_.SetElementsNum (ary2_.Size ());
				scrollList_.SetElementsMaxNum (ary2_.Size ());
				scrollList_.ResetScroll ();
			} else if (apdat_.IsPushSoftLabel (3)) {
				return Pop ();
			}

			return true;
		}
		
		/// <summary>
		/// 绘制研究投资界面
		/// </summary>
		/// <param name="g">g.</param>
		private void DrawBuildInvest (Graphics g)
		{
			int x = 0;
			int y = 0;
			DrawWindow (g, "设备的投资");

			// An empty page 0 shows a speech bubble in place of the list.
			if (page_ == 0 && ary1_.IsEmpty ()) {
				DrawNoInvestFukidashi (g, 8, 106);
			} else {
				x = 8;
				y = 39;
				DrawScrollList (g, x, y);
			}

			x = 15;
			y = 215 + 29;
			DrawInvestButton (g, "实施可能", x, y, page_ == 0, 7, 65561);
			ResearchManager rsma = ResearchManager.GetInstance();
			// The count circle always shows the size of ary1_, whichever page is open.
			apdat_.DrawNumberCircle(g, x - 4, y - 4, ary1_.Size());
			DrawInvestButton (g, "查看条件", x + 109, y, page_ == 1, 7, 65562);
			
			if (page_ == 1) {
				DrawAssistFukidashi (g, "毎月15:00条件会被检查。", x + 1, y + 31, 202, 19, 34);
			}
		}

		#endregion

		#region 邮箱

		private void InitMailBox ()
		{
			// frame2_ starts at 50 and UpdateMailBox counts it down by one per frame to 0; value1_
			// caches the total mail count.
			array1_ = GetMailsNumEachType ();
			frame2_ = 50;

			value1_ = MailManager.GetAllMailsNum ();

			scrollList_ = new ScrollList (1, 8, value1_, value1_, 22, 1, TOUCH_TAP).
				SetElementSize(218, 22);
			ScrollListElementRender = new ScrollListElementRenderMethod(MailBoxListBoxRender);

			apdat_.ExecEvent (63);
		}

		private bool UpdateMailBox ()
		{
			apdat_.resCom_.seb [2].Frame ();

			int currentNum = MailManager.GetAllMailsNum ();
			// A change in mail count, for example after a script removes a mail, resizes the list
			// and clamps select_: with 5 mails and select_ 4, dropping to 4 mails moves select_ to
			// 3.
			if (value1_ != currentNum) {
				value1_ = currentNum;
				scrollList_.SetElementsNum (currentNum);
				scrollList_.SetElementsMaxNum (currentNum);
				if(select_ > currentNum-1)
				{
					select_ = currentNum-1;
				}
			}
			scrollList_.Update(true);
			if (canvas_.CheckKeyPulse (CR)) {
				Mail mail = MailManager.GetMail (select_);
				if(mail == null)
				{
					return true;
				}
				// The mail is marked read before either branch below.
				mail.read_ = true;
				MailData mailDat = mail.mailData_;
				// Type 2 mails run their script in place instead of opening the mail view.
				if (mailDat.type_ == 2) {
					MailManager.ExecScript (mail, true);
				} else {
					return Push (CreateMail (mail));
				}
			}
			// Not chained with else, so soft label 3 is still checked in the same frame after a CR
			// that did not push.
			if (apdat_.IsPushSoftLabel (3)) {
				return Pop ();
			}
			if (frame2_ > 0) {
				frame2_--;
			}

			return true;
		}

		private void DrawMailBox (Graphics g)
		{
			int x = 0;
			int y = 0;
			DrawWindow (g, LT ("邮件") + " " + LT ("<0>通", MailManager.GetAllMailsNum ()));

			x = 16;
			y = 29;
			DrawMailsNumBoxList (g, x, y);

			x = 4;
			y = 54;

			DrawScrollList (g, x, y);
		}

		#endregion

		#region 邮件
		
		public static SubForm CreateMail (Mail mail)
		{
			return new SubForm (TYPE_MAIL){ mail_ = mail };
		}
		
		private void InitMail ()
		{
			array1_ = GetMailsNumEachType ();
			
			MailData md = mail_.mailData_;
			// The mail text is filled from args_ before being laid out in a 202 x 116 box.
			string text = LT (md.text_, mail_.args_);
			
			textLay_ = new TextLayout ();
			textLay_.SetAnchor (34);
			textLay_.SetSize (202, 116);
			textLay_.SetFontSize (10);
			textLay_.SetLineSpace (4);
			textLay_.SetSpeed (400);
			textLay_.SetColor (AppData.ColorBlack);
			textLay_.SetText (text);
			
			chara_ = mail_.charaData_;
			// For type 1 mails value1_ holds the research's additional coin amount, which the
			// category 1 button shows and charges.
			if (md.type_ == 1) {
				value1_ = mail_.researchData_.GetNumAdditionalCoin ();
			}
		}
		
		private bool UpdateMail ()
		{
			textLay_.Frame ();
			if (canvas_.CheckKeyPulse (CR)) {
				// select_ 0 is the left button and select_ 1 the right one; the right button's
				// action depends on category_.
				if (select_ == 0) {
					OnMailButtonClicked (mail_);
					return Pop ();
				} else if (select_ == 1) {
					MailData md = mail_.mailData_;
					if (md.category_ == 0) {
						// Category 0 clears every sub-form before opening the add-floor form.
						apdat_.PopAllSubForms ();
						return Push (CreateAddFloor (0));
					} else if (md.category_ == 1) {
						if (apdat_.CheckCoin (value1_)) {
							apdat_.SubCoin (value1_);
							ResearchManager rsma = ResearchManager.GetInstance ();
							// The coins are taken and the mail removed even when no researcher
							// matches charaDataId_; only the delay recovery is skipped.
							Researcher researcher = rsma.SearchResearcher (mail_.charaDataId_);
							if (researcher != null) {
								rsma.RecoverDelay (researcher);
							}
							MailManager.RemoveMail(mail_);
							Push (MakeDialog ("延迟已经解除","了解",0,"信息"));
							return Pop ();
						} else {
							apdat_.ExecNotEnoughEvent (2);
							return true;
						}
					} else if (md.category_ == 2) {
						OnMailButtonClicked (mail_);
						// Category 2 opens the research screen, removes the mailbox and form type
						// 2 from the stack, then pops this mail.
						apdat_.Push (new SubForm (TYPE_RESEARCH));
						apdat_.RemoveSubForm (TYPE_MAIL_BOX);
						apdat_.RemoveSubForm (2);
						return Pop ();
					} else if (md.category_ == 3) {
						OnMailButtonClicked (mail_);
						return Pop ();
					}
				}
			} else if (canvas_.CheckKeyPulse (Canvas.KEY_USER1)) {
				// KEY_USER1 flushes the text animation; DrawMail adds that touch only while the
				// text is still running.
				textLay_.Flush ();
			} else if (apdat_.IsPushSoftLabel (3)) {
				return Pop ();
			}
			return true;
		}

		private void DrawMail (Graphics g)
		{
			int x = 0;
			int y = 0;
			MailData md = mail_.mailData_;
			DrawWindow (g, LT ("邮件") + " " + LT ("<0>通", MailManager.GetAllMailsNum ()));

			x = 16;
			y = 29;
			DrawMailsNumBoxList (g, x, y);
			
			x = 8;
			y = 54;

			Lib.FillBox (g, x, y, 218, 147, new int[]{ Color (196, 196, 196, 255), AppData.ColorWhite });

			int tempX;
			int tempY;

			tempX = x + 8;
			tempY = y + 4;

			apdat_.DrawFukidashi (g, string.Empty, AppData.ColorBlack, tempX, tempY, 202, 116, 27, 34, true, 0);

			textLay_.Draw (g, tempX, tempY);
			if (!textLay_.IsEnd ()) {
				GameView.AddTouch (2, TouchOption.Create ().Keys (Canvas.KEY_USER1));
			}

			// Character id 0 draws a fixed sprite, a character with an image id draws its event
			// image, and others fall back to the generic human drawing.
			if (chara_.id_ == 0) {	// 提示用接受无，自机图片
				apdat_.DrawChara (g, x + 25, y + 143, 38, loopCounter_, 28, 100);
			} else if (chara_.imgId_ != -1) {	// 有角色图片的场合
				apdat_.DrawEventChara (g, x + 25, y + 143, chara_, false);
			} else {
				apdat_.DrawHuman (g, x + 25, y + 143, 1, loopCounter_, chara_, 100, -1);
			}

			bool drawName = true;
			// Categories 1 and 2 show a role label from types[md.type_] (0 "秘书", 1 "研究员"), and the
			// name moves to x + 95 without anchor 2.
			if (md.category_ != 3 && md.category_ != 0) {
				string[] types = new string[]{ "秘书", "研究员" };
				g.SetColor (AppData.ColorWhite);
				g.DrawStringBold (types [md.type_], x + 51, y + 124, AppData.ColorBlack);
				drawName = false;
			}

			g.SetColor (AppData.ColorWhite);
			if (drawName) {
				g.DrawStringBold (chara_.name_, x + 109, y + 124, AppData.ColorBlack, 2);
			} else {
				g.DrawStringBold (chara_.name_, x + 95, y + 124, AppData.ColorBlack);
			}

			x = 22;
			y = 207;

			string[][] labels = new string[][]{ new string[]{ "之后", "楼层增加" }, new string[]{ "之后", "追加预算" }, 
			 new string[]{ "确定", "研究开发" }, new string[]{ "确定" } };
			// Labels are indexed by category_ 0 to 3; category 3 has a single button, re-centred
			// at x = 71.
			string[] label = labels [md.category_];

			if (label.Length == 1) {
				x = 71;
			}

			DrawButton (g, label [0], x, y, 94, 3, 131072, null);

			// 按钮
			if (label.Length >= 2) {
				if (md.category_ == 1) {
					// The budget button of category 1 shows value1_ as its coin price.
					DrawCoinButton (g, label [1], value1_, x + 99, y, 3, 131073);
				} else {
					DrawButton (g, label [1], x + 99, y, 94, 3, 131073, null);
				}
			}

			// Category 3 mails show the deletion footer only when md.Check(1) holds.
			if (md.category_ == 3 && !md.Check (1)) {
				return;
			}

			x = 2;
			y = 241;

			// Footer texts are indexed by category_, the same as the button labels.
			string[] str = new string[]{ "这个邮件在增设楼层后会被删除。", "这个邮件在研究完成时会被删除。", 
			"这个邮件在读取之后会被删除。", "这个邮件在读取之后会被删除。" };
			
			apdat_.resGame_.DrawSeb (g, x, y, 4);
			g.PushFont (10);
			g.SetColor (AppData.ColorDarkGray);
			g.DrawString (str [md.category_], x + 116, y + 12 + 1, 34);
			g.PopFont ();
		}
		
		#endregion



		#region 研究员晋升

		public static SubForm CreateResearcherLevelUp (Researcher researcher)
		{
			return new SubForm(TYPE_RESEARCHER_LEVEL_UP){ researcher_ = researcher };
		}

		private void InitResearcherLevelUp ()
		{
			// frame2_ starts at -1 and array1_ holds five -1 entries, with array2_ the same
			// length.
			frame2_ = -1;

			chara_ = researcher_.GetCharacter();
			array1_ = Lib.CreateIntArray (5, -1);
			array2_ = new int[array1_.Length];
			ary1_ = apdat_.MakeItemList (false);
			// Parameter strings are built only when the item list has at least one entry, from its
			// first item.
			if (!ary1_.IsEmpty ()) {
				textAry2_ = MakeItemParamStrs (ary1_.FirstElement () as ItemData);
			}

			int size = ary1_.Size ();
			scrollList_ = new ScrollList (6, 4, size, size, 32, 2, 786432, 4).
				SetElementSize (32, 32).SetScrollBarOffset (4);
			ScrollListElementRender = new ScrollListElementRenderMethod (ResearcherLevelUpItemListBoxRender);
			// processStep_ is reset before UpdateResearcherLevelUpTexts builds the texts for the
			// first step.
			processStep_ = 0;
			UpdateResearcherLevelUpTexts ();

			apdat_.ExecEvent (60);
		}

		#endregion
	}
}
