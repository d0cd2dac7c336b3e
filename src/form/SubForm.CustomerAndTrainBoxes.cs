/*
 * Paints the list cells and panels for the customer and train screens. These are customer portrait
 * boxes, customer list rows, train-set and platform boxes, car boxes, and the combined speed,
 * capacity and affinity strip. The row renderers pick their element from form state
 * (aryList_[page_], ary1_, ary2_) by list index and pass it to shared box painters. The painters
 * read array1_ for the small badge, and the owning Init/Update code must fill it first. Blinking
 * parts are driven by loopCounter_. Some boxes register touch regions while drawing, so a region
 * exists only for boxes drawn in that frame. The level-unlock dialog and its payment are also
 * built here.
 */
using kairo.unity.ui;
using kairo.unity.surface;

using game;
using data;
using form;
using main;
using surface;
using ext.util;
using java.util;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Draws a 221x52 panel with the item icon, its name, and one label/value line for each
		/// entry of ary3_. Each entry must be a string array of at least two elements.
		/// </summary>
		private void DrawItemParamBox(Graphics g, ItemData item, int x, int y)
		{
			Lib.FillBox(g, x, y, 221, 52, new int[]{ AppData.ColorWhite, Color(0, 0, 0, 192) });
			DrawItemIcon(g, item, x + 3, y + 11, false, false, false, true);
			g.PushFont(10);
			g.SetColor(AppData.ColorWhite);
			g.DrawString(item.name_, x + 37, y + 26, 32);

			int size = ary3_.Size();
			for (int i = 0; i < size; i++)
			{
				string[] strs = ary3_.ElementAt(i) as string[];
				string key = strs[0];
				string uva = strs[1];
				int dx = x + 109;
				// The lines are spaced 14 px apart and centred on y+26. With size 3 the offsets
				// are -14, 0 and +14. With size 1 the single line sits at y+26.
				int dy = y + 26 - (size - 1) * 7 + i * 14;
				g.DrawString(key, dx, dy, 32);
				g.DrawString(uva, dx + 60, dy, 36);
			}

			g.PopFont();
			DrawCancelButton(g, x + 194, y + 16, 21);
		}

		/// <summary>
		/// A null chara draws only the grey empty frame. Otherwise this draws the 40x54 portrait
		/// with level, badges and season. The index is packed into the touch id so the handler can
		/// tell which row was touched.
		/// </summary>
		private void DrawCustomerBox(Graphics g, int x, int y, Character chara, int index = 0)
		{
			if (chara == null)
			{
				//未設定
				Lib.FillBox(g, x, y, 40, 54, new int[]{ Lib.GetColorOfRGB(109, 116, 103), Lib.GetColorOfRGB(84, 96, 82) });
			}
			else
			{
				//顧客枠
				Lib.FillBox(g, x, y, 40, 54, new int[]{ Lib.GetColorOfRGB(211, 249, 253), Lib.GetColorOfRGB(74, 174, 255) });
				g.SetColor(AppData.DEF_COLOR_WHITE);
				g.PushFont(10);
				if (chara.IsMaxLevel())
				{
					// At max level the top line switches every 40 frames between the "Lv" label
					// plus sprite and the plain level number.
					if ((loopCounter_ / 40) % 2 == 0)
					{
						g.DrawString("Lv", x + 3, y + 5);
						apdat_.resCom_.DrawSeb(g, x + 15, y + 5, 92);
					}
					else
					{
						g.DrawString("Lv " + chara.level_, x + 20, y + 5, 2);
					}
				}
				else
				{
					g.DrawString("Lv " + chara.level_, x + 20, y + 5, 2);
				}
				g.PopFont();

				if (chara.IsLevelLocked())
				{
					//レベルロック表示
					apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 62);
					apdat_.resCom_.DrawSeb(g, x + 10, y + 3 + (loopCounter_ / 10) % 2, 135);
					// The id is 131072 OR index, so the row number sits in the low bits. In the
					// customer list a KEY_USER1 pulse opens the unlock dialog for the selected
					// customer.
					GameView.AddTouch(g, 11, x, y, 40, 54, 131072 | index, TouchOption.Create(8).Keys(Canvas.KEY_USER1).Margin(0, 0, 0, 0));
				}

				apdat_.DrawHuman(g, x + 20, y + 43, 5, loopCounter_, chara, 100, -1);
				if (chara.isResidents_)
				{
					apdat_.resCom_.DrawSeb(g, x + 1, y + 31, 114);
				}
				if (chara.IsRecruit())
				{
					apdat_.resCom_.DrawSeb(g, x + 1, y + 20, 137);
				}
				DrawCustomerBoxFooter(g, x, y, chara);

				// Seasons accepted by IsSeason get a sprite. Any other value is looked up in
				// SEASON_STRS, so season_ must be a valid index there.
				if (apdat_.IsSeason(chara.season_))
				{
					apdat_.resCom_.DrawSeb(g, x + 26, y + 33, 119, chara.season_);
				}
				else
				{
					g.SetColor(AppData.ColorWhite);
					g.DrawString(AppData.SEASON_STRS[chara.season_], x + 28, y + 42);
				}
				if (chara.new_)
				{
					apdat_.resCom_.DrawSeb(g, x + 1, y + 43, 65);
				}
			}
		}

		private void DrawCustomerBoxFooter(Graphics g, int x, int y, Character chara)
		{
			// The gender marker appears only in form types 19 and 20.
			if (type_ == 20 || type_ == 19)
			{
				apdat_.resCom_.DrawSeb(g, x + 2, y + 43, 59, chara.gender_);
			}
		}

		/// <summary>
		/// Renders one row of textTable2_, built by InitCustomerInfo as [reached marker, level,
		/// event text]. A non-empty first column means the level is reached. In that case the
		/// marker is drawn red and the render mode is changed for the rest of the row.
		/// </summary>
		private void DrawCustomerPlan(Graphics g, int index, int x, int y)
		{
			string[] strs = textTable2_[index];
			bool red = strs[0].Length > 0;
			if (red)
			{
				g.SetColor(AppData.ColorRed);
				g.DrawString(strs[0], x, y);
				g.SetRenderMode(1, 128);
			}
			g.SetColor(0, 60, 255);
			g.DrawString(strs[1], x + 34, y);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(strs[2], x + 80, y);
			// The mode is reset only when it was set above, so it does not leak into the next row.
			if (red)
			{
				g.SetRenderMode();
			}
		}

		private void DrawCustomerListBoxRender(Graphics g, int index, int x, int y)
		{
			Character chara = aryList_[page_].ElementAt(index) as Character;
			DrawCustomerListBox(g, index, x, y, chara);
		}

		/// <summary>
		/// The 68x54 info panel goes at x+39, and the portrait box is drawn over x afterwards. A
		/// null chara gets the "not set" strip.
		/// </summary>
		private void DrawCustomerListBox(Graphics g, int index, int x, int y, Character chara)
		{
			g.PushFont(10);
			//  顧客情報表示領域
			int bx;
			int by;
			
			int w = 68;
			int h = 54;
			bx = x + 39;
			by = y;
			Lib.FillBox(g, bx, by, w, h, new int[]{Lib.GetColorOfRGB(255, 255, 255), Lib.GetColorOfRGB(211, 211, 211)});

			if (chara != null)
			{
				// Form type 20 always shows the name, preference and EXP view. Other types switch
				// every 40 frames to the target month, yearly alight count and generation view.
				if (type_ == 20 || (loopCounter_ / 40) % 2 == 0)
				{
					g.SetColor(AppData.DEF_COLOR_BLACK);
					g.DrawString(chara.name_, bx + w / 2, by + 4, 2);
					g.SetColor(15, 124, 245);
					g.DrawString("偏好", bx + 3, by + 23);
					DrawAttributeIcon(g, chara.attribute_, bx + 31, by + 19);
					apdat_.DrawNumImage(g, 2, 52, bx + 49, by + 22, 1, false, 100);
					g.SetColor(15, 124, 245);
					g.DrawString("EXP", bx + 3, by + 39);
					g.SetColor(AppData.ColorBlack);
					g.DrawString(chara.exp_ + "/" + chara.GetLevelExp(), bx + 44, by + 39, 2);
				}
				else
				{
					int month = apdat_.GetTargetCustomerMonth(chara.id_);
					g.SetColor(AppData.ColorBlack);
					g.DrawString(LT("设定<0>月目", month + 1), bx + 3, by + 4);
					g.SetColor(15, 124, 245);
					g.DrawString("下车", bx + 3, by + 23);
					g.DrawString("/年", bx + 67, by + 23, 4);
					g.SetColor(AppData.ColorBlack);
					g.DrawString(Comma(chara.getDownNumYearly_), bx + 52, by + 23, 4);
					apdat_.resCom_.DrawSeb(g, bx + 2, by + 37, 58, chara.generation_);
					// Generation 3 text is moved 15 px left.
					int ofx = chara.generation_ == 3 ? -15 : 0; 
					g.SetColor(AppData.DEF_COLOR_BLACK);
					g.DrawString(Character.GENERATION_STRS[chara.generation_], bx + 24 + ofx, by + 40);
				}
			}
			bx = x;
			DrawCustomerBox(g, bx, by, chara, index);

			if (chara == null)
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y + 18, 107, 16);
				g.SetColor(AppData.ColorWhite);
				g.DrawString("未设定", x + 53, y + 18 + 8, 34);
			}


			g.SetColor(103, 103, 103);
			g.DrawLine(x, y + 55, x + 108, y + 55, 1);
			g.DrawLine(x + 107, y + 1, x + 107, y + 54, 1);
			g.SetColor(130, 130, 130);
			g.DrawLine(x, y + 56, x + 108, y + 56, 1);

			g.PopFont();
			// In list mode 1, customers that are already targets are dimmed and labelled.
			// UpdateCustomerList ignores confirming them.
			if (type_ == 20 && mode_ == 1 && chara != null && apdat_.IsTargetCustomer(chara.id_))
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, 107, 54);
				g.SetColor(AppData.ColorWhite);
				g.DrawStringBold("选择完毕", x + 53, y + 27, AppData.ColorBlack, 34);
			}
			if (chara != null)
			{
				// Drawing the row clears the "new" state through deleteNew_.
				chara.deleteNew_ = true;
			}
		}

		/// <summary>
		/// Builds a dialog showing the current level and GetNextLockLevel, joined by a tab for the
		/// two placeholders. It also shows the cost from GetLevelUnlockCost. It tags the dialog
		/// with DLGID_CHARA_LEVEL_UNLOCK so the Update methods can recognise its result, then fires
		/// event 109.
		/// </summary>
		private static SubForm MakeCharaLevelUnlockDialog(int charaId)
		{
			Character chara = AppData.GetInstance().characters_[charaId];
			SubForm subForm = MakeDialog(LT("等级上限提升\nLv<0> → Lv<1>", "" + chara.level_ + "\t" + chara.GetNextLockLevel()), "<pic=lamp>" + Character.GetLevelUnlockCost(chara.level_), 0, "信息");
			subForm.dialogId_ = DLGID_CHARA_LEVEL_UNLOCK;
			AppData.GetInstance().ExecEvent(109, null, string.Empty, -1);
			return subForm;
		}

		private void UnlockCharaLevel(int charaId)
		{
			Character chara = apdat_.characters_[charaId];
			// The unlock, the message and the list refresh all run inside the PayCost callback.
			// The cost is read from the level before the unlock.
			apdat_.PayCost(Character.GetLevelUnlockCost(chara.level_), 0, delegate(bool result)
			{
				apdat_.UnlockingCharaLevel(chara);
				MakeDescriptionDialog(LT("<0>の能力値の能力ランクを引き上げました。", chara.name_));
				// aryList_ is replaced with a level-sorted list from GetCustomerList.
				aryList_ = apdat_.GetCustomerList(SORT_LEVEL_HIGHT_TO_LOW);
				// UpdateCustomerList calls this handler once, when the next dialog closes, then
				// clears it, so UpdateData runs after the description dialog.
				CallbackDialogExit += (int result0) => 
				{
					UpdateData();
				};
			});
		}

		private void DrawTrainSetListBoxRender(Graphics g, int index, int x, int y)
		{
			DrawTrainSetBox(g, index, x, y, Color(141, 225, 122, 255));
		
			// During tutorial menu 8 the first row gets a bobbing pointer.
			if (index == 0 && TutorialManager.GetInstance().GetTargetMenu() == 8)
			{
				apdat_.resCom_.DrawSeb(g, x + 70 + loopCounter_ / 10 % 2, y + 21, 139);
			}
		}
		
		private void DrawTrainSetBox(Graphics g, int index, int x, int y, int trainBgColor)
		{
			TrainManager tmgr = TrainManager.GetInstance();
			TrainSet trainSet = tmgr.GetTrainSet(index);
			bool dark = false;
			// An empty slot is darkened when its previous slot is also empty. Only the first free
			// slot after the filled ones stays bright, which matches the rule in
			// UpdateTrainSetSelect. Example: slots 0 and 1 filled, so slot 2 is bright and slot 3
			// is dark.
			if (type_ == TRAINSET_SELECT && trainSet == null && index > 0 && tmgr.GetTrainSet(index - 1) == null)
			{
				dark = true;
			}
			DrawTrainSetBox(g, x, y, index, trainSet, trainBgColor, dark);
		}

		private void DrawTrainSetBox(Graphics g, int x, int y, int index, TrainSet trainSet, int trainBgColor, bool dark = false)
		{
			bool empty = trainSet == null;
			// platformNo_ -1 marks a set that is not placed. It gets a dimmed picture, no interval
			// and a red label.
			bool outTrain = trainSet != null && trainSet.platformNo_ == -1;
			if (empty)
			{
				Lib.FillBox(g, x, y, 220, 60, new int[]{ Color(167, 171, 163, 255), Color(213, 218, 213, 255) });
			}
			else
			{
				Lib.FillBox(g, x, y, 220, 60, new int[]{ Color(167, 171, 163, 255), Color(231, 231, 231, 255) });
			}
			int ox = x + 1;
			int oy = y + 1;
			if (empty)
			{
				Lib.FillBox(g, ox, oy, 70, 58, Color(173, 173, 173, 255));
				apdat_.resCom_.DrawSeb(g, ox + 6, oy + 26, 75);
			}
			else
			{
				Lib.FillBox(g, ox, oy, 70, 58, trainBgColor);
				if (outTrain)
				{
					Lib.FillAlpha(g, Lib.BLACK, ox, oy, 70, 58);
				}
				CarModel model = trainSet[0];
				apdat_.DrawCar(g, ox + 48, oy + 51, model.seb_, 2, model, 50);

				// An index of -1 skips the badge, so callers without a slot index can reuse this
				// painter.
				if (index != -1)
				{
					apdat_.resCom_.DrawSeb(g, ox + 35, oy + 21 + loopCounter_ / 10 % 2, 128, array1_[index]);
				}

				if (!outTrain)
				{
					Platform platform = apdat_.map_.GetPlatform(trainSet.platformNo_);
					RouteData route = apdat_.routeData_[platform.Route];
					// Interval frames are converted to time and then to minutes, passed through
					// ClampMin with 40, and shown next to the unit.
					int usec = TrainManager.GetInstance().GetTrainAppearanceIntervalFrame(trainSet, route);
					int kUSTime = Lib.ConvertFrameToTime(usec);
					int min = Lib.ConvertTimeToMinute(kUSTime);
					min = AppData.ClampMin(min, 40);
					g.PushFont(10);
					g.SetColor(AppData.ColorBlack);
					g.DrawString("间隔约", ox + 1, oy + 47);
					// The number's right edge is placed by measuring the unit character, so the
					// two never overlap.
					g.DrawStringBold("" + min, ox + 70 - 2 - Lib.StringWidth(g, "分"), oy + 47, AppData.ColorWhite, 4);
					g.DrawString("分", ox + 70 - 1, oy + 47, 4);
					g.PopFont();
				}
			}
			if (empty)
			{
				g.SetColor(76, 76, 76);
				g.DrawString("新的车辆编成", x + 146, y + 24, 2);
			}

			int sx = x + 71;
			int sy = y + 1;
			if (!empty)
			{
				if (outTrain)
				{
					g.SetColor(AppData.ColorRed);
					g.DrawString("未配置", sx + 3, sy + 5);
				}
				else
				{
					Map map = apdat_.maps_[0];
					g.SetColor(AppData.ColorBlack);
					g.DrawString(apdat_.MakeFloorStr(map, trainSet.floor_, "B", "F"), sx + 3, sy + 5);
					g.DrawString(LT("<0>班线", trainSet.platformNo_ + 1), sx + 20, sy + 5);
				}
				g.SetColor(AppData.ColorBlack);
				g.DrawString(trainSet.name_, sx + 71, sy + 5);
				DrawTrainParams(g, sx + 3, sy + 20, trainSet, true);
			}
		
			if (dark)
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, 220, 60);
			}
		}
		
		private void DrawCarParams(Graphics g, int x, int y, CarModel model, int groundUnderAffinity)
		{
			DrawCarSetParams(g, x, y, model.GetSpeed(groundUnderAffinity), model.GetCapacity(true, groundUnderAffinity), model.GetCustomerAffinity(groundUnderAffinity));
		}

		/// <summary>
		/// Sums speed, capacity and the 3x2 affinity table over the cars, skipping any car for
		/// which Check(1) is true. Route affinities are added first only when requested and the set
		/// is placed.
		/// </summary>
		private void DrawTrainParams(Graphics g, int x, int y, Vector cars, bool addsRouteAffinity, TrainSet trainSet)
		{
			int maxSpeed = 0;
			int maxCapacity = 0;
			int[][] affinities = Lib.CreateDoubleArray<int>(3, 2, 0);
			int[][] raffs = null;
			if (addsRouteAffinity && trainSet != null && trainSet.platformNo_ != -1)
			{
				raffs = apdat_.map_.GetRouteAffiniies(trainSet.platformNo_);
				for (int i = 0; i < affinities.Length; i++)
				{
					for (int j = 0; j < affinities[i].Length; j++)
					{
						affinities[i][j] += raffs[i][j];
					}
				}
			}
			for (int k = 0; k < cars.Size(); k++)
			{
				CarModel model = cars.ElementAt(k) as CarModel;
				if (model.Check(1))
				{
					continue;
				}
				// With no train set the platform is passed as -1.
				int groundUnderAffinity = apdat_.GetGroundUnderAffinity(model.id_, trainSet == null ? -1 : trainSet.platformNo_);

				maxSpeed += model.GetSpeed(groundUnderAffinity);
				maxCapacity += model.GetCapacity(true, groundUnderAffinity);
				for (int i = 0; i < affinities.Length; i++)
				{
					for (int j = 0; j < affinities[i].Length; j++)
					{
						affinities[i][j] += model.GetCustomerAffinity(groundUnderAffinity)[i][j];
					}
				}
			}
			DrawCarSetParams(g, x, y, maxSpeed, maxCapacity, affinities);
		}

		/// <summary>
		/// Same totals for an existing set, with every car counted. trainSet must be non-null
		/// because its Length is read in the loop.
		/// </summary>
		private void DrawTrainParams(Graphics g, int x, int y, TrainSet trainSet, bool addsRouteAffinity)
		{
			int maxSpeed = 0;
			int maxCapacity = 0;
			int[][] affinities = Lib.CreateDoubleArray<int>(3, 2, 0);
			int[][] raffs = null;
			if (addsRouteAffinity && trainSet != null && trainSet.platformNo_ != -1)
			{
				raffs = apdat_.map_.GetRouteAffiniies(trainSet.platformNo_);
				for (int i = 0; i < affinities.Length; i++)
				{
					for (int j = 0; j < affinities[i].Length; j++)
					{
						affinities[i][j] += raffs[i][j];
					}
				}
			}
			for (int k = 0; k < trainSet.Length; k++)
			{
				CarModel model = trainSet[k];
				int groundUnderAffinity = apdat_.GetGroundUnderAffinity(model.id_, trainSet == null ? -1 : trainSet.platformNo_);

				maxSpeed += model.GetSpeed(groundUnderAffinity);
				maxCapacity += model.GetCapacity(true, groundUnderAffinity);
				for (int i = 0; i < affinities.Length; i++)
				{
					for (int j = 0; j < affinities[i].Length; j++)
					{
						affinities[i][j] += model.GetCustomerAffinity(groundUnderAffinity)[i][j];
					}
				}
			}
			DrawCarSetParams(g, x, y, maxSpeed, maxCapacity, affinities);
		}
		
		/// <summary>
		/// The six affinity cells are ordered by generation, then gender. For example i=3 gives
		/// generation 1 (3/2) and gender 1 (3%2). A cell whose value is 0 or less is dimmed.
		/// </summary>
		private void DrawCarSetParams(Graphics g, int x, int y, int maxSpeed, int maxCapacity, int[][] affinities)
		{
			g.PushFont(10);
			g.SetColor(52, 133, 255);
			g.DrawString("速度", x, y);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(maxSpeed, x + 44, y, 4);
			g.SetColor(52, 133, 255);
			g.DrawString("最大乘客数", x + 60, y);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(LT("", maxCapacity), x + 60 + 80, y, 4);
			g.SetColor(52, 133, 255);
			g.DrawString("相性", x, y + 12);
			int ox = x + 22;
			int oy = y + 12;
			for (int i = 0; i < 6; i++)
			{
				int fx = ox + i * 20;
				int fy = oy;
				int generation = i / 2;
				int gender = i % 2;
				int affinity = affinities[generation][gender];
				DrawAffinityBox(g, fx, fy, generation, gender, affinity);
				if (affinity <= 0)
				{
					Lib.FillAlpha(g, Lib.BLACK, fx, fy, 20, 22);
				}
			}
			g.PopFont();
		}

		/// <summary>
		/// Shows running train sets against the platform count of map 0.
		/// </summary>
		private void DrawPlatformSetNumBox(Graphics g, int x, int y)
		{
			Lib.FillBox(g, x, y, 224, 18, new int[]{ Color(63, 108, 125, 255), Color(255, 255, 255, 255), Color(112, 151, 163, 255) });
			
			Map map = apdat_.maps_[0];
			int platformNum = map.platforms_.Size();
			int runningTNum = TrainManager.GetInstance().CountRunningTrainSets();
			
			g.PushFont(10);
			
			g.SetColor(AppData.ColorWhite);
			g.DrawString("站点设定", x + 111, y + 9, 36);
			g.DrawString(runningTNum + "/" + platformNum, x + 132, y + 9, 32);
			
			g.PopFont();
		}

		/// <summary>
		/// Returns one value per slot, indexed like the slots, so array1_[index] lines up with list
		/// rows. A null slot or a slot whose platform is not found gets 0. Otherwise the value is
		/// the first non-zero ground affinity among its cars, or 0 if all are zero. Example: {0,
		/// -1, 2} gives -1.
		/// </summary>
		private int[] MakeTrainSetUpperUnderAffinities(TrainSet[] trainSets)
		{
			int[] affs = new int[trainSets.Length];
			for (int i = 0; i < trainSets.Length; i++)
			{
				TrainSet ts = trainSets[i];
				if (ts == null)
				{
					continue;
				}
				Platform platform = apdat_.map_.GetPlatform(ts.platformNo_);
				if (platform == null)
				{
					continue;
				}
				int[] gattrs = apdat_.GetGroundUnderAffinities(ts.carModelIds_, platform.platformNo_);
				foreach (int e in gattrs)
				{
					affs[i] = e;
					if (e != 0)
					{
						break;
					}
				}
			}
			return affs;
		}

		private void CarBoxListRender(Graphics g, int index, int x, int y)
		{
			DrawCarBox(g, x, y, (CarModel)ary2_.ElementAt(index), false);
		}
		
		/// <summary>
		/// current shows a gold frame and a marker. Otherwise the box shows stock count and price.
		/// </summary>
		private void DrawCarBox(Graphics g, int x, int y, CarModel model, bool current)
		{
			if (current)
			{
				Lib.FillBox(g, x, y, 50, 51, new int[]{ Color(245, 242, 228, 255), Color(239, 208, 83, 255) });
			}
			else
			{
				Lib.FillBox(g, x, y, 50, 51, new int[]{ Color(245, 242, 228, 255), Color(155, 142, 105, 255) });
			}
			// Clipping keeps the car sprite inside the 48x49 inner area.
			g.ClipRect(x + 1, y + 1, 48, 49, true);
			apdat_.DrawCar(g, x + 39, y + 45, model.seb_, 2, model, 50);
			g.PopClip();

			if (!current && model.new_)
			{
				apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 65);
			}
			if (!current)
			{
				apdat_.DrawNumImage(g, "×" + model.GetStock(), 78, x + 49, y + 1, 4, false, 100);
			}
			if (current)
			{
				apdat_.resCom_.DrawSebAnchor(g, x + 25, y + 39, 66, 2);
			}
			else
			{
				apdat_.DrawNumImage(g, LT("<0>万", model.GetPrice()), 77, x + 46, y + 42, 4, false, 100);
			}
		

			// Dimmed only when none are in stock and the money check for the price fails.
			if (model.GetStock() <= 0 && !apdat_.CheckMoney(model.GetPrice()))
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, 50, 51);
			}
			model.deleteNew_ = true;
			// Here array1_ is indexed by car model id, not by list position.
			apdat_.resCom_.DrawSeb(g, x + 25, y + 6 + loopCounter_ / 10 % 2, 128, array1_[model.id_]);
		}

		private void DrawCarParamSwitchBox(Graphics g, int x, int y)
		{
			// The two buttons share a 1 px edge (x+34-1). The selected one is drawn last so its
			// border shows on top.
			if (select3_ == 0)
			{
				DrawCarParamSwitchButton(g, "全体", x + 34 - 1, y, 34, 14, 1);
				
				DrawCarParamSwitchButton(g, "个别", x, y, 34, 14, 0);
			}
			else
			{
				DrawCarParamSwitchButton(g, "个别", x, y, 34, 14, 0);
				
				DrawCarParamSwitchButton(g, "全体", x + 34 - 1, y, 34, 14, 1);
			}
		}
		
		private void DrawCarParamSwitchButton(Graphics g, string str, int x, int y, int w, int h, int index)
		{
			Lib.FillBox(g, x, y, w, h, new int[]{ Color(207, 192, 163, 255), AppData.ColorWhite });
			g.PushFont(10);
			g.SetColor(AppData.ColorBlue);
			g.DrawString(str, x + w / 2, y + h / 2, 34);
			g.PopFont();
			
			// Only the unselected button is dimmed and touchable. Its id is 65536 OR (26+index).
			if (index != select3_)
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, w, h);
				GameView.AddTouch(g, 5, x, y, w, h, 65536 | (26 + index), TouchOption.Create().Margin(10, 10, 10, 10));
			}
		}
		
		private void DrawAffinityListBox(Graphics g, int x, int y, int generation, int gender, int affinity, int change)
		{
			DrawAffinityBox(g, x, y, generation, gender, affinity);
			apdat_.resCom_.DrawSeb(g, x + 26, y + 2, 59, gender);
			g.SetColor(change >= 0 ? AppData.ColorBlue : AppData.ColorRed);
			g.DrawString(Character.GENERATION_STRS[generation], x + 51, y + 1, 2);
			// The format gives "+5" for 5 and "-3" for -3, and an empty string for 0.
			g.DrawString(change.ToString("+#;-#;#"), x + 51, y + 12, 2);
		}
		
		private void DrawTrainPlaceListBoxRender(Graphics g, int index, int x, int y)
		{
			Platform platform = ary1_.ElementAt(index) as Platform;
			DrawTrainPlaceBox(g, index, x, y, platform, Color(141, 225, 122, 255));
		}
		
		private void DrawTrainPlaceBox(Graphics g, int index, int x, int y, Platform platform, int trainBgColor)
		{
			TrainManager tmgr = TrainManager.GetInstance();
			// Finds the set placed on this platform. Null means the platform has no train.
			TrainSet trainSet = tmgr.SearchTrainSet(platform.platformNo_);
			bool empty = trainSet == null;
			bool outTrain = trainSet != null && trainSet.platformNo_ == -1;
			if (empty)
			{
				Lib.FillBox(g, x, y, 220, 60, new int[]{ Color(167, 171, 163, 255), Color(213, 218, 213, 255) });
			}
			else
			{
				Lib.FillBox(g, x, y, 220, 60, new int[]{ Color(167, 171, 163, 255), Color(231, 231, 231, 255) });
			}
			int ox = x + 1;
			int oy = y + 1;
			if (empty)
			{
				Lib.FillBox(g, ox, oy, 70, 58, Color(173, 173, 173, 255));
				apdat_.resCom_.DrawSeb(g, ox + 6, oy + 26, 75);
			}
			else
			{
				Lib.FillBox(g, ox, oy, 70, 58, trainBgColor);
				CarModel model = trainSet[0];
				apdat_.DrawCar(g, ox + 48, oy + 51, model.seb_, 2, model, 50);

				// array1_ is read by list index here.
				apdat_.resCom_.DrawSeb(g, ox + 35, oy + 21 + loopCounter_ / 10 % 2, 128, array1_[index]);
			}
		
			int sx = x + 71;
			int sy = y + 1;
			g.SetColor(AppData.ColorBlack);

			Map map = apdat_.maps_[0];
			g.DrawString(apdat_.MakeFloorStr(map, platform.floor_, "B", "F"), sx + 3, sy + 5);
			g.DrawString(LT("<0>班线", platform.platformNo_ + 1), sx + 20, sy + 5);
			
			if (empty)
			{
				g.SetColor(76, 76, 76);

				g.DrawString("配置新的车辆", x + 146, y + 24, 2);
			}
			else
			{
				DrawTrainParams(g, sx + 3, sy + 20, trainSet, true);
			}

			// The set matching trainSet_ is dimmed and marked.
			if (trainSet == trainSet_)
			{
				Lib.FillAlpha(g, Lib.BLACK, x, y, 220, 60);
				apdat_.resCom_.DrawSebAnchor(g, x + 35, y + 31, 66, 34);
			}
		}

		private void DrawRouteSelectListBoxRender(Graphics g, int index, int x, int y)
		{
			RouteData route = ary1_.ElementAt(index) as RouteData;
			// Only routes with state_ 1 get the full box. Every other state uses the unfound
			// layout.
			if (route.state_ == 1)
			{
				DrawRouteBox(g, x, y, route);
			}
			else
			{
				DrawUnfindedRouteBox(g, x, y, route);
			}
		}

	}
}
