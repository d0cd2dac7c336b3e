/*
 * Builds, updates and draws several SubForm screens: town development and its purchase
 * confirmation, target-customer slots, a timed camera pan, the car catalogue, the balance report,
 * the map level-up popup and the yearly report. Each screen follows the same pattern of a static
 * Create method that stores arguments in the generic value/array fields, an Init that prepares
 * lists or text, an Update that handles input each frame and returns Push/Pop results, and a Draw
 * that only reads that state. Dialogs are opened by storing them in dialog_ and pushing them. On a
 * later Update the parent clears dialog_ and reads the child's result_ or type_.
 */
using System.Linq;

using java.util;

using ext.util;

using game;
using data;
using surface;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.graph;
using main;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		private void DrawTownDevelop(Graphics g)
		{
			int x = 0;
			int y = 0;

			DrawWindow(g, "周边的开发", 0);

			g.SetColor(AppData.ColorBlack);

			MapData mapData = apdat_.maps_[0].GetMapData();

			g.DrawString(mapData.name_, x + 10, y + 31);
			g.DrawString(LT("Lv<0>", apdat_.save_.ints[(int)SaveData.INT.TownLv]), x + 96, y + 31);

			// Page 0 shows the town stats panel. Page 1 has no panel, so the list below moves up
			// to y 49.
			if (page_ == 0)
			{
				x = 8;
				y = 48;
				apdat_.resCom_.DrawSebImg(g, x, y, 90, mapData.imgId_, 0, -1);
				x += 52;
				y += 1;
				Lib.FillBox(g, x, y, 165, 67, new int[]
				{
					Color(255, 255, 255, 128),
					Color(128, 128, 128, 128)
				});

				string[] labels = new string[]
				{
					"人口",
					string.Empty,
					"路线",
					"特产",
				};

				g.SetColor(AppData.ColorWhite);

				for (int i = 0; i < labels.Length; i++)
				{
					int labelX = x + 17;
					int rowY = y + 3 + i * 16;
					g.DrawString(labels[i], labelX, rowY, 2);

					// Row 1 has an empty label. It draws the population meter plus the remaining
					// count to the next town level.
					if (i == 0)
					{
						g.DrawString(LT("<0>人", Comma(apdat_.save_.ints[(int)SaveData.INT.Population])), labelX + 76, rowY, 2);
					}
					else if (i == 1)
					{
						apdat_.DrawHorizontalMeter(g, 88, labelX - 12, rowY, apdat_.GetPopulationRate());
						apdat_.resCom_.DrawSeb(g, labelX + 95, rowY + 2, 84);
						g.PushFont(10);
						g.DrawString(LT("<0>人", apdat_.GetPopulationToTownLevelUp()), labelX + 96 + 14, rowY + 2);
						g.PopFont();
					}
					else if (i == 2)
					{
						g.DrawString(LT("<0>路线", apdat_.map_.GetRoutesNum()), labelX + 76, rowY, 2);
					}
					else if (i == 3)
					{
						// Attributes 1 to 6 are drawn 17 px apart, each icon with its value. For
						// example, j = 3 is placed at labelX + 27 + 34.
						for (int j = 1; j < 7; j++)
						{
							DrawAttributeIcon(g, j, labelX + 76 - 49 + (j - 1) * 17, rowY - 1);
							apdat_.DrawNumImage(g, apdat_.map_.GetAttributeValue(j), 77, labelX + 76 - 48 + 15 + (j - 1) * 17, rowY - 1 + 9, 4, false, 100);
						}
					}
				}
			}

			// An empty list on page 0 shows a notice bubble instead. Page 1 always draws the
			// scroll list, even when it is empty.
			if (page_ == 0 && ary1_.IsEmpty())
			{
				DrawNoInvestFukidashi(g, 8, 165);
			}
			else
			{
				x = 8;
				y = 135;
				if (page_ == 1)
				{
					y = 49;
				}
				DrawScrollList(g, x, y);
			}

			x = 15;
			y = 244;
			DrawInvestButton(g, "实施可能", x, y, page_ == 0, 7, 65561);

			// The badge on the first button is the count of entries in ary1_.
			apdat_.DrawNumberCircle(g, x - 4, y - 4, ary1_.Size());

			DrawInvestButton(g, "查看条件", x + 109, y, page_ == 1, 7, 65562);

			if (page_ == 1)
			{
				DrawAssistFukidashi(g, "毎月15:00条件会被检查。", 16, y + 31, 202, 19, 34);
			}
		}

		public static SubForm CreateTownDevelopConfirm(int researcherIndex, ResearchData research)
		{
			return new SubForm(TYPE_TOWN_DEVELOP_CONFIRM)
			{
				value1_ = researcherIndex,
				research_ = research
			};
		}

		private void InitTownDevelopConfirm()
		{
			// Slot order here must match the bonusValues order below. The four effects come from
			// bonus indices 0, 2, 6 and 3, in that order.
			textAry_ = new string[]
			{
				"财产UP",
				"新的客人发现",
				"人口UP",
				"路线点数UP",
			};

			int[] bonusValues = new int[]
			{
				research_.bonusValues_[0],
				research_.bonusValues_[2],
				research_.bonusValues_[6],
				research_.bonusValues_[3],
			};

			// An effect whose bonus is zero or negative gets a null text entry. Its slot is still
			// passed to the draw loop.
			for (int i = 0; i < bonusValues.Length; i++)
			{
				if (bonusValues[i] <= 0)
				{
					textAry_[i] = null;
				}
			}
		}

		private bool UpdateTownDevelopConfirm()
		{
			// dialog_ is cleared before the result is read, so each dialog result is handled
			// exactly once.
			if (dialog_ != null)
			{
				SubForm subForm = dialog_;
				dialog_ = null;
				// Result 0 is the first dialog button. The research only starts from inside the
				// PayCost callback, after the cost has been paid.
				if (subForm.result_ == 0)
				{
					apdat_.PayCost(research_.cost_, research_.currency_, delegate
					{
						BackTo(TYPE_RESEARCH);
						ResearchManager.GetInstance().StartResearch(value1_, research_.id_);
						apdat_.ExecEvent(120, null, string.Empty, -1);
						Push(CreateMessageBox("周边的开发\n可以开始了。"));
					});
					return true;
				}
				// Result 1 is the second button. It needs 5 coins on top of the normal cost, then
				// starts the research and completes it at once.
				if (subForm.result_ == 1)
				{
					if (apdat_.CheckCoin(5))
					{
						// Coins are subtracted only inside the callback. If PayCost never calls
						// back, the coins are kept.
						apdat_.PayCost(research_.cost_, research_.currency_, delegate
						{
							BackTo(TYPE_RESEARCH);
							apdat_.SubCoin(5);
							ResearchManager.GetInstance().StartResearch(value1_, research_.id_);
							ResearchManager.GetInstance().CompleteResearch(value1_);
							apdat_.ExecEvent(21, null, string.Empty, -1);
							apdat_.ExecEvent(120, null, string.Empty, -1);
							Push(CreateMessageBox("周边的开发\n可以开始了。"));
						});
					}
					else
					{
						// When there are not enough coins, nothing is paid and the form stays
						// open.
						apdat_.ExecNotEnoughEvent(2);
					}
					return true;
				}
			}

			if (canvas_.CheckKeyPulse(CR))
			{
				dialog_ = MakeDialog(4, 
					LT("<0>的周边", "健康城") + "\n" +
					research_.name_ + "\n" + 
					LT("费用 <0>万", Comma(research_.cost_)), 
					"決定\t[c5]完成", 0, "确认", null
					);
				return Push(dialog_);
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		private void DrawTownDevelopConfirm(Graphics g)
		{
			int x = 0;
			int y = 0;

			DrawWindow(g, "周边的开发", 0);

			g.SetColor(AppData.ColorBlack);
			g.DrawString(apdat_.map_.GetMapData().name_, x + 10, y + 31);
			g.DrawString(LT("Lv<0>", apdat_.save_.ints[(int)SaveData.INT.TownLv]), x + 96, y + 31);
			apdat_.DrawHorizontalMeter(g, 88, x + 124, y + 31, apdat_.GetPopulationRate());

			x = 6;
			y = 46;
			Lib.FillBox(g, x, y, 224, 161, new int[]
			{
				Color(197, 197, 197, 255),
				AppData.ColorWhite
			});

			DrawTownDevelopBox(g, x + 4, y + 3, research_, false);

			x += 6;
			y += 43;
			g.SetColor(200, 200, 200);
			g.DrawRect2(x, y, 212f, 78f);
			g.PushFont(10);
			TextLayout.Draw(g, 
				research_.text_, x, y, 212f, 78f, 
				AppData.ColorLightGray, 4, 34);

			x -= 2;
			y += 82;
			// Effects are laid out in two columns 108 px apart and rows 18 px apart. For example,
			// i = 3 lands at x + 108, y + 18.
			for (int i = 0; i < textAry_.Length; i++)
			{
				int x2 = x + i % 2 * 108;
				int y2 = y + i / 2 * 18;
				DrawTownDevelopEffectBox(g, x2, y2, textAry_[i]);
			}
			g.PopFont();

			x = 71;
			y = 211;
			DrawButton(g, "決定", x, y, 94, 5, 65556, TouchOption.Create().Margin(10, 10, 10, 10));
		}

		private void InitTargetCustomerSelect()
		{
			scrollList_ = new ext.util.ScrollList(2, 3, 6, 6, 
				56, 0, TOUCH_TAP, 0, true)
				.SetElementSize(109, 56)
				.SetDrawsScrollBar(false);
			ScrollListElementRender = DrawTargetCustomerSelectListRender;
			apdat_.ExecEvent(64, null, string.Empty, -1);

			// All six target slots are scanned. The break means the event fires at most once, even
			// when several assigned characters are level-locked.
			for (int i = 0; i < 6; i++)
			{
				int targetCustomerId = apdat_.GetTargetCustomerId(i);
				if (targetCustomerId != -1)
				{
					Character character = apdat_.characters_[targetCustomerId];
					if (character.IsLevelLocked())
					{
						apdat_.ExecEvent(108, null, string.Empty, -1);
						break;
					}
				}
			}
		}

		private bool UpdateTargetCustomerSelect()
		{
			apdat_.resCom_.seb[65].Frame();

			if (dialog_ != null)
			{
				SubForm subForm = dialog_;
				dialog_ = null;
				// A type-19 dialog answered with result 0 opens the customer list. A type-20 list
				// returns a character index, or -1 when cancelled.
				if (subForm.type_ == 19)
				{
					if (subForm.result_ == 0)
					{
						dialog_ = CreateCustomerList(1);
						return Push(dialog_);
					}
				}
				else if (subForm.type_ == 20)
				{
					if (subForm.result_ != -1)
					{
						// The chosen customer is attached to the slot at the current selection
						// select_.
						apdat_.AttachTargetCustomer(subForm.result_, select_);
					}
				}
				else if (subForm.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK && subForm.result_ == 0)
				{
					int targetCustomerId = apdat_.GetTargetCustomerId(select_);
					if (targetCustomerId != -1)
					{
						UnlockCharaLevel(targetCustomerId);
					}
				}
			}

			// The counter wraps back to 0 before reaching int.MaxValue instead of overflowing.
			frame_ = (frame_ + 1) % 2147483647;
			scrollList_.Update(true);
			if (canvas_.CheckKeyPulse(CR))
			{
				// Confirming an empty slot (id -1) opens the list to fill it. A filled slot opens
				// that character's info screen instead.
				int targetCustomerId2 = apdat_.GetTargetCustomerId(select_);
				if (targetCustomerId2 == -1)
				{
					dialog_ = CreateCustomerList(1);
					return Push(dialog_);
				}
				Character character = apdat_.characters_[targetCustomerId2];
				dialog_ = CreateCustomerInfo(character, 1);
				return Push(dialog_);
			}
			else
			{
				// The level-unlock dialog is offered only for a filled slot. Its confirmation is
				// handled above through DLGID_CHARA_LEVEL_UNLOCK.
				if (canvas_.CheckKeyPulse(Canvas.KEY_USER1))
				{
					int targetCustomerId3 = apdat_.GetTargetCustomerId(select_);
					if (targetCustomerId3 != -1)
					{
						dialog_ = MakeCharaLevelUnlockDialog(targetCustomerId3);
						return Push(dialog_);
					}
				}
				else if (apdat_.IsPushSoftLabel(18))
				{
					apdat_.DetachTargetCustomer(select_);
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			return true;
		}

		private void DrawTargetCustomerSelect(Graphics g)
		{
			int x = 0;
			int y = 0;

			DrawWindow(g, "动向调查get", 0);

			x = 6;
			y = 27;
			g.PushFont(10);
			apdat_.DrawFukidashi(g, 
				"更容易获得设定目标的欢心。\n等级也会提升。", 
				AppData.ColorBlack, x, y, 222, 31, 201, 34, false, 0);
			g.PopFont();

			apdat_.DrawChara(g, x + 209, y + 47, 39, loopCounter_, 28, 100);

			x = 9;
			y = 67;
			DrawScrollList(g, x, y);
		}

		public static SubForm CreateCameraMove(int[] cursorTargetPos, SubForm.CameraMovedMethod cameraMovedMethod = null)
		{
			// The array form reads only elements 0 and 1 as the target x and y.
			return CreateCameraMove(cursorTargetPos[0], cursorTargetPos[1], cameraMovedMethod);
		}

		public static SubForm CreateCameraMove(int cursorTargetX, int cursorTargetY,
		                                       SubForm.CameraMovedMethod cameraMovedMethod = null)
		{
			return new SubForm(TYPE_CAMERA_MOVE)
			{
				value1_ = cursorTargetX,
				value2_ = cursorTargetY,
				OnCameraMoved = cameraMovedMethod
			};
		}

		private void InitCameraMove()
		{
			// Forces the game view to redraw while the camera moves. UpdateCameraMove turns this
			// off when the move ends.
			apdat_.frmGame_.shouldDraw_ = true;
		}

		private bool UpdateCameraMove()
		{
			apdat_.frmGame_.blur_.enabled = false;

			// frame_ is incremented before the check, so frames 1 to 15 are eased and the
			// sixteenth Update finishes.
			frame_++;
			if (frame_ > 15)
			{
				// The callback runs before Pop. It sees the camera already at its target and this
				// form still on the stack.
				apdat_.frmGame_.shouldDraw_ = false;
				// カメラ移動後の処理
				if (OnCameraMoved != null)
				{
					OnCameraMoved();
				}
				return Pop();
			}

			// Each frame eases from the cursor position stored in save_.ints[1] and [2] toward
			// value1_/value2_ over 15 frames.
			int x = apdat_.save_.ints[1];
			int y = apdat_.save_.ints[2];
			x = Graph.Easing(x, value1_, 15, frame_, 80);
			y = Graph.Easing(y, value2_, 15, frame_, 80);
			apdat_.frmGame_.SetCursor(x, y);
			return true;
		}
		private void DrawCameraMove(Graphics g)
		{
		}

		private void InitCarPictureBook()
		{
			// Models are grouped into 8 lists indexed by type_, one per page. The dummy model and
			// models with state_ 0 are left out.
			aryList_ = Lib.CreateVectorArray(8);
			foreach (CarModel carModel in apdat_.carModels_)
			{
				if (carModel.id_ != CarModel.IdDummy && carModel.state_ != 0)
				{
					aryList_[carModel.type_].Add(carModel);
				}
			}

			pagesNum_ = aryList_.Length;
			value1_ = 0;
			// value1_ counts models whose state is 1. It is drawn beside the "发现" label, while
			// value2_ is drawn beside "运行".
			foreach (CarModel carModel in apdat_.carModels_)
			{
				if (carModel.state_ == 1)
				{
					value1_++;
				}
			}

			value2_ = TrainManager.GetInstance().CountRunningCarTypes();
			int size = aryList_[0].Size();
			// The list is sized for page 0 at first and resized whenever the page changes.
			scrollList_ = new ext.util.ScrollList(1, 3, size, size, 
				59, 0, TOUCH_TAP, 0, true)
				.SetElementSize(220, 59)
				.SetScrollBarOffset(2);
			ScrollListElementRender = CarPictureBookListRender;
			apdat_.ExecEvent(71, null, string.Empty, -1);
		}

		private bool UpdateCarPictureBook()
		{
			apdat_.resCom_.seb[65].Frame();

			scrollList_.Update(true);
			bool pageChanged = false;
			if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
			{
				page_ = (page_ + 1) % pagesNum_;
				pageChanged = true;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
			{
				// Adding pagesNum_ before the modulo keeps the index non-negative. For example,
				// going left from page 0 with 8 pages gives (0 - 1 + 8) % 8 = 7.
				page_ = (page_ - 1 + pagesNum_) % pagesNum_;
				pageChanged = true;
			}
			if (pageChanged)
			{
				scrollList_.SetElementsNum(aryList_[page_].Size());
				scrollList_.SetElementsMaxNum(aryList_[page_].Size());
				// Both the element count and the maximum follow the new page's list, and the
				// scroll position is reset so it cannot point past a shorter list.
				scrollList_.ResetScroll();
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		private void DrawCarPictureBook(Graphics g)
		{
			DrawWindow(g, LT("车辆一览") + " " + (page_ + 1) + "/" + pagesNum_, 0);
			DrawArrowLR(g, 14, 178, 18, 16);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(CarModel.TYPE_NAMES[page_], winW_ / 2, 31f, 2);
			if (aryList_[page_].IsEmpty())
			{
				DrawAssistFukidashi(g, "尚未发现…", 40, 113, 164, 24, 34);
			}
			else
			{
				DrawScrollList(g, 5, 46);
			}

			g.PushFont(10);

			g.SetColor(AppData.ColorBlack);
			g.DrawString("发现", 66f, 227f);
			g.DrawString(LT("", value1_), 93f, 227f);
			g.DrawString("运行", 121f, 227f);
			g.DrawString(LT("", value2_), 148f, 227f);

			g.PopFont();
		}

		private void InitBalanceReport()
		{
			// Entry 0 of PERIOD_NAMES has no page. Page i shows period i + 1, which is why the
			// enum casts and the drawn title add 1.
			int periodsNum = PERIOD_NAMES.Length - 1;
			int rowsNum = BALANCE_RECORD_NAMES.Length;
			BalanceRecordManager instance = BalanceRecordManager.GetInstance();
			// The layout is [period][0 = income, 1 = expense][row]. The last row is reserved for
			// the subtotal.
			longTripleArray_ = Lib.CreateLongTripleArray(periodsNum, 2, rowsNum, 0L);
			for (int i = 0; i < periodsNum; i++)
			{
				// Regular rows stop one short of the end. The final index is filled by the
				// subtotal loop below.
				for (int j = 0; j < rowsNum - 1; j++)
				{
					longTripleArray_[i][0][j] = instance.GetIncome((BalanceRecordPeriod)(i + 1), (BalanceRecordType)j);
					longTripleArray_[i][1][j] = instance.GetExpense((BalanceRecordPeriod)(i + 1), (BalanceRecordType)j);
				}
			}

			int subtotalIndex = rowsNum - 1;
			for (int k = 0; k < periodsNum; k++)
			{
				longTripleArray_[k][0][subtotalIndex] = instance.ComputeIncomeSubtotal((BalanceRecordPeriod)(k + 1));
				longTripleArray_[k][1][subtotalIndex] = instance.ComputeExpenseSubtotal((BalanceRecordPeriod)(k + 1));
			}

			// Holds one total per page. DrawBalanceReport colours it blue when it is zero or
			// positive and red when negative.
			longArray1_ = new long[periodsNum];
			for (int l = 0; l < periodsNum; l++)
			{
				longArray1_[l] = instance.ComputeTotal((BalanceRecordPeriod)(l + 1));
			}

			pagesNum_ = periodsNum;
			apdat_.ExecEvent(73, null, string.Empty, -1);
		}

		private bool UpdateBalanceReport()
		{
			if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
			{
				page_ = (page_ + 1) % pagesNum_;
			}
			else if (canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
			{
				page_ = (page_ - 1 + pagesNum_) % pagesNum_;
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}

		private void DrawBalanceReport(Graphics g)
		{
			int x = 0;
			int y = 0;

			DrawWindow(g, LT("收支一览") + " " + (page_ + 1) + "/" + pagesNum_, 0);

			DrawArrowLR(g, 14, 178, 18, 16);
			x = 8;
			y = 32;
			Lib.FillBox(g, x, y, 220, 54 + 109, new int[]
			{
				AppData.ColorWhite,
				Color(214, 214, 214, 255)
			});
			g.SetColor(182, 185, 193);
			g.DrawLine(x + 1, y + 20, x + 1 + 220 - 2, y + 20, 1f);
			g.DrawLine(x + 1, y + 142, x + 1 + 220 - 2, y + 142, 1f);
			// These lines divide the grid into a name column and the income and expense columns.
			// The name column's line runs through the total row; the other line stops above it.
			g.DrawLine(x + 44, y + 1, x + 44, y + 1 + 163 - 2, 1f);
			g.DrawLine(x + 130, y + 1, x + 130, y + 1 + 142 - 2, 1f);

			g.SetColor(AppData.ColorWhite);
			g.DrawStringBold(PERIOD_NAMES[page_ + 1], x + 9, y + 4, AppData.ColorBlack);
			g.SetColor(13, 78, 241);
			g.DrawString("收入", x + 87, y + 4, 2);
			g.SetColor(255, 30, 19);
			g.DrawString("支出", x + 175, y + 4, 2);

			DrawStringArray(g, BALANCE_RECORD_NAMES, x + 21, y + 25, 20, AppData.ColorBlack, 2, 12);
			DrawValueStrArray(g, longTripleArray_[page_][0], "<0>万", x + 127, y + 25, 20, Color(13, 78, 241, 255), Color(13, 78, 241, 255), 4);
			DrawValueStrArray(g, longTripleArray_[page_][1], "<0>万", x + 217, y + 25, 20, Color(255, 30, 19, 255), Color(255, 30, 19, 255), 4);

			g.SetColor(AppData.ColorBlack);
			g.DrawString("合计", x + 21, y + 145, 2);

			long value = longArray1_[page_];
			if (value >= 0L)
			{
				g.SetColor(13, 78, 241);
			}
			else
			{
				g.SetColor(255, 30, 19);
			}
			g.DrawString(LT("<0>万", Comma(value)), x + 214, y + 145, 4);
			x = 8;
			y = 197;
			Lib.FillBox(g, x, y, 220, 39, new int[]
			{
				AppData.ColorWhite,
				Color(187, 244, 212, 255)
			});
			g.SetColor(AppData.ColorWhite);
			g.DrawLine(x + 1, y + 20, x + 1 + 220 - 2, y + 20, 1f);
			g.DrawLine(x + 44, y + 1, x + 44, y + 1 + 39 - 2, 1f);
			g.DrawLine(x + 130, y + 1, x + 130, y + 1 + 39 - 2, 1f);

			apdat_.resCom_.DrawSeb(g, x + 15, y + 2, 55);
			apdat_.resCom_.DrawSeb(g, x + 15, y + 23, 50);
			g.SetColor(13, 78, 241);
			// This footer draws the fixed values 100 and 500 next to two images in both columns.
			// They are not read from the balance data.
			DrawValueStrArray(g, new long[]
			{
				100L,
				500L
			}, "<0>", x + 89, y + 4, 19, Color(13, 78, 241, 255), Color(13, 78, 241, 255), 2);

			g.SetColor(255, 30, 19);
			DrawValueStrArray(g, new long[]
			{
				100L,
				500L
			}, "<0>", x + 175, y + 4, 19, Color(255, 30, 19, 255), Color(255, 30, 19, 255), 2);
		}

		public static SubForm CreateMapLevelUp(int mapDataId, int popEventId, int addChipModelNum)
		{
			// value1_ is the map data id, value2_ indexes popEventData_, and value3_ is the added
			// chip-model count. A count of zero or less hides its bonus box.
			return new SubForm(TYPE_MAP_LEVEL_UP)
			{
				value1_ = mapDataId,
				value2_ = popEventId,
				value3_ = addChipModelNum
			};
		}

		private void InitMapLevelUp()
		{
			jingle_ = 9;
			popEvent_ = apdat_.popEventData_[value2_];
		}

		private bool UpdateMapLevelUp()
		{
			// The first five Updates ignore input while Draw fades the popup in. That fade runs
			// over the same loopCounter2_ steps.
			if (loopCounter2_++ < 5)
			{
				return true;
			}

			apdat_.resCom_.seb[65].Frame();

			if (canvas_.CheckKeyPulse(CR))
			{
				// Confirming grants 5 coins. This is the same 5 drawn in the last bonus box.
				apdat_.AddCoin(5);
				return Pop();
			}
			return true;
		}

		private void DrawMapLevelUp(Graphics g)
		{
			// Alpha eases from 0 to 255 and the vertical offset from 15 to 0 over 5 steps of
			// loopCounter2_. The popup therefore fades in while sliding.
			int a = Graph.Easing(0, 255, 5, loopCounter2_, 80);
			int num = Graph.Easing(15, 0, 5, loopCounter2_, 80);
			g.SetRenderMode(1, a);

			AppData.SetOffsetPosCenter(g, 240, 111, num);

			int x = 0;
			int y = 0;

			Lib.FillGradationRectV(g, x, y, 240, 111, 
				Color(255, 255, 245, 255), Color(255, 239, 158, 255), 2);

			x += 10;
			y += 6;
			apdat_.resCom_.DrawSeb(g, x, y, 90, value1_);

			x += 25;
			y += 24;
			Lib.FillBox(g, x, y, 170, 34, new int[]
			{
				Color(255, 255, 255, 192),
				Color(192, 192, 192, 224)
			});

			int townLevel = apdat_.save_.ints[(int)SaveData.INT.TownLv];
			// The population shown is the pop event's entry for this map data id.
			int population = popEvent_.population_[value1_];
			g.SetColor(AppData.ColorBlack);
			game.Map map = apdat_.maps_[0];
			g.DrawString(map.GetMapData().name_, x + 85, y + 4, 2);
			g.DrawString(LT("", population), x + 85, y + 19, 2);

			apdat_.DrawChara(g, x - 3, y + 56, 41, loopCounter_, 34, 100);
			apdat_.DrawChara(g, x + 174, y + 56, 41, loopCounter_, 28, 100);
			g.DrawString(LT("", townLevel), 120f, 95f, 2);
			apdat_.resCom_.DrawSebAnchor(g, 120f, -13f, 87, 2);

			// num and a are reused here as the bonus boxes' x and y. The fixed coin box moves 24
			// px lower when the chip-model box is drawn above it.
			num = 5;
			a = 114;
			if (value3_ > 0)
			{
				DrawMapLevelUpBonusBox(g, LT("", value3_), num, a, false);
				a += 24;
			}
			DrawMapLevelUpBonusBox(g, LT("", 5L), num, a, true);

			g.SetRenderMode();

			GameView.AddTouch(2);
		}

		public static SubForm CreateYearlyReport(int[] results)
		{
			return new SubForm(TYPE_YEARLY_REPORT)
			{
				array1_ = results
			};
		}

		private void InitYearlyReport()
		{
			CreateBgOffscreen();

			// The results array must hold at least 7 entries in this order: sales, expenses,
			// profit, station users, population increase, total satisfaction and total assets.
			long sales = array1_[0];
			long expenses = array1_[1];
			long profit = array1_[2];
			int stationUsers = array1_[3];
			int populationIncrease = array1_[4];
			int totalSatisfaction = array1_[5];
			int totalAssets = array1_[6];

			// points has one slot per report row, with 0 in the rows that are not scored. Profit
			// counts unclamped and can lower the sum. The other scored rows give at least 1 each.
			// For example, 2345 station users give 234 pt, and a satisfaction of 50 gives 50 / 100
			// = 0, raised to 1.
			int[] points = new int[]
			{
				0,
				0,
				(int)profit,
				0,
				AppData.ClampMin(stationUsers / 10, 1),
				AppData.ClampMin(populationIncrease, 1),
				0,
				AppData.ClampMin(totalSatisfaction / 100, 1),
				AppData.ClampMin(totalAssets / 100, 1)
			};
			// The summed score becomes value1_ and is stored in the map's per-game record.
			value1_ = Lib.Sum(points);

			int mapId = apdat_.map_.GetMapData().id_;
			apdat_.GetSysGame(mapId).ints[8] = value1_;

			int equipmentMax = 0;
			int emptySlotsNum = 0;
			// Sums the equipment capacity and the free equipment slots over all facilities of the
			// current map. The totals are stored next to the score.
			foreach (Building building in apdat_.map_.facilities_)
			{
				equipmentMax += building.GetEquipmentMax();
				emptySlotsNum += building.GetEmptyEquipSlotsNum();
			}
			apdat_.GetSysGame(mapId).ints[10] = equipmentMax;
			apdat_.GetSysGame(mapId).ints[9] = emptySlotsNum;

			// The overall high score is checked only when the map's own high score is beaten. An
			// overall record can only come from a new map record.
			if (value1_ > apdat_.GetMapHighscore(mapId))
			{
				apdat_.UpdateMapHighscore(mapId, value1_);
				if (value1_ > apdat_.GetHighScore())
				{
					apdat_.SetHighScore(value1_);
				}
			}

			// The three columns are label, value and points, one entry per row in the same order
			// as points. string.Empty rows act as spacers.
			textTable_ = new string[][]
			{
				new string[]
				{
					"销售",
					"经费",
					"利益",
					string.Empty,
					"站利用",
					"人口増加",
					string.Empty,
					"合计满足",
					"合计财产"
				},
				new string[]
				{
					LT("<0>万", Comma(sales)),
					LT("<0>万", Comma(expenses)),
					LT("<0>万", Comma(profit)),
					string.Empty,
					LT("<0>人", Comma(stationUsers)),
					LT("<0>人", Comma(populationIncrease)),
					string.Empty,
					Comma(totalSatisfaction),
					Comma(totalAssets)
				},
				new string[]
				{
					string.Empty,
					string.Empty,
					LT("<0>pt", points[2]),
					string.Empty,
					LT("<0>pt", points[4]),
					LT("<0>pt", points[5]),
					string.Empty,
					LT("<0>pt", points[7]),
					LT("<0>pt", points[8])
				}
			};

			// array1_ is replaced here by per-row text colours. The input results must be read
			// above before this point. Only a negative profit is drawn in red.
			array1_ = new int[]
			{
				AppData.ColorBlack,
				AppData.ColorBlack,
				profit >= 0L ? AppData.ColorBlack : AppData.ColorRed,
				0,
				AppData.ColorBlack,
				AppData.ColorBlack,
				0,
				AppData.ColorBlack,
				AppData.ColorBlack
			};

			apdat_.PlayBgm(0);
		}

		private bool UpdateYearlyReport()
		{
			if (canvas_.CheckKeyPulse(CR))
			{
				// The ranking screen is pushed before this report is popped.
				Push(new SubForm(RANKING));
				return Pop();
			}
			return true;
		}
	}
}
