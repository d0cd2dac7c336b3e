/*
 * Adds more SubForm screens: a floor extension list, the item shop, the coin shop, facility
 * information, and a factory for customer information. The shop screens build itemList_ from
 * apdat_.itemData_ in Init and size a ScrollList to it; on confirm they act on itemList_[select_]
 * and pay through apdat_.PayCost. Facility information works on a building_ and a chipModel_,
 * taken from a map chip or given directly. It shows an overview page and a list page, and lets
 * items be equipped or removed in slots. dialog_ carries the item chooser's result into the next
 * update, while select_, page_, item_ and the scroll list are shared between the update and draw
 * methods.
 */
using ext.util;
using java.util;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using data;
using game;
using main;
using surface;
using system.billing;
using system.form;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		// ======================================================================
		// Sub formula
		// ======================================================================

		// ----------------------------------------------------------------------
		// "A floor is added."
		// ----------------------------------------------------------------------

		private void DrawAddFloor(Graphics g)
		{
			// mode_ picks the title and the behaviour. In mode 0, state 1 floors can be extended;
			// in mode 1, floors whose state is neither 0 nor 1 get a touch.
			DrawWindow(g, ADD_FLOOR_TITLES[mode_], 0);

			int x = 14, y = 30;
			// Rows run from the top floor down: row i shows floor GetFloorsMaxNum() - 1 - i, so
			// with 5 floors row 0 is floor 4 and row 4 is floor 0.
			for (int i = 0; i < apdat_.map_.floor_.Length; i++)
			{
				int px = x;
				int py = y + i * 27;

				int floor = apdat_.map_.GetFloorsMaxNum() - 1 - i;
				int state = apdat_.map_.GetFloorState(floor);

				// state indexes the colour tables, so every state value needs an entry in
				// AddFloorListBoxColors and AddFloorStrColors.
				Lib.FillBox(g, px, py, 208, 26, AddFloorListBoxColors[state]);

				// State 0 rows draw only the empty box; they get no text, touch or cursor.
				if (state == 0)
				{
					continue;
				}

				g.SetColor(AddFloorStrColors[state]);
				g.DrawString(apdat_.MakeFloorStr(apdat_.map_, floor, "B", "F"), px + 25, py + 7, 2);

				if (state == 1)
				{
					if (mode_ == 0)
					{
						// A state 1 floor can be extended only when the floor above or below it
						// has state 2; otherwise it is greyed and labelled as not extendable.
						if (apdat_.map_.GetFloorState(floor + 1) == 2
						 || apdat_.map_.GetFloorState(floor - 1) == 2)
						{
							apdat_.resCom_.DrawSebAnchor(g, px + 0x68 + 1, py + 1, 35, 3, 2);
							g.SetColor(47, 47, 47);
							g.DrawStringBold("扩建", px + 0x68 + 1, py + 13 - 1, Lib.GetColorOfRGB(255, 255, 255), 34);

							apdat_.resCom_.DrawSeb(g, px + 0xb8, py + 2, 36);
							// The touch id carries the row number i, not the floor number.
							GameView.AddTouch(g, 11, px, py, 208, 26, 0x00020000 | i, TouchOption.Create().Margin(0, 0, 0, 0));
						}
						else
						{
							Lib.FillAlpha(g, Color(64, 64, 64, 255), px + 1, py + 1, 206, 24);
							DrawString(g, "不扩建", px, py, 208, 26, 34, Color(70, 71, 104, 255));
						}
					}
				}
				else
				{
					MapData mapData = apdat_.mapList_[apdat_.map_.dataId_];
					int maxFloor = mapData.topFloor_;
					// num counts down by row. With topFloor_ 3, rows 0 to 2 give num 4 to 2 and
					// motion 0, row 3 gives num 1 and motion 1, and row 4 and later give motion 2.
					int num = (maxFloor + 1) - i;
					int motion;
					if (num >= 2)
					{
						motion = 0;
					}
					else if (num == 1)
					{
						motion = 1;
					}
					else
					{
						motion = 2;
					}

					apdat_.resCom_.DrawSebAnchor(g, px + 0x68 + 1, py + 1, 35, motion, 2);

					if (mode_ == 1)
					{
						GameView.AddTouch(g, 11, px, py, 208, 26, 0x00020000 | i, TouchOption.Create().Margin(0, 0, 0, 0));
					}
				}

				// While bool1_ is set, no row shows the selection marker.
				if (!bool1_)
				{
					if (i == select_)
					{
						apdat_.resCom_.DrawSeb(g, px - 4, py + 12, 4);
					}
				}
			}

			x = 6;
			y = 166;

			Lib.FillBox(g, x, y, 224, 71, new int[]
			{
				Lib.GetColorOfRGB(174, 174, 174),
				Lib.GetColorOfRGB(231, 231, 231),
				Lib.GetColorOfRGB(255, 255, 255)
			});

			// In mode 0, bool1_ replaces the price line with the map name, and the message below
			// with the all-floors text.
			if (mode_ == 0)
			{
				if (bool1_)
				{
					g.SetColor(AppData.ColorBlack);
					g.DrawString(apdat_.map_.GetMapData().name_, x + 0x70, y + 11, 2);
				}
				else
				{
					int price = apdat_.map_.GetAddFloorCost();
					int addition = apdat_.map_.GetAddAreaCost();
					// The price turns red when CheckMoney fails for the floor cost and the area
					// cost combined.
					if (apdat_.CheckMoney(price + addition))
					{
						g.SetColor(AppData.ColorBlack);
					}
					else
					{
						g.SetColor(AppData.ColorRed);
					}
					// The arguments are joined with a tab, one per placeholder, as in the other LT
					// calls.
					g.DrawString(LT("费用:<0>万+増设:<1>万", Comma(price) + "\t" + Comma(addition)), x + 0x70, y + 11, 2);
				}
			}

			apdat_.DrawChara(g, x + 16, y + 31, 38, frame_, 34, 100);
			apdat_.DrawChara(g, x + 208, y + 31, 39, frame_, 34, 100);

			int px2 = x + 3, py2 = y + 33;
			Lib.DrawRepeatSeb(g, apdat_.resCom_.seb[30], px2, py2, 218, 35);

			string str;
			// The message names the selected row's floor, using the same row-to-floor mapping as
			// the list.
			string strFloor = apdat_.MakeFloorStr(apdat_.map_, apdat_.map_.GetFloorsMaxNum() - 1 - select_, "地下", "楼");
			if (mode_ == 0)
			{
				if (bool1_)
				{
					str = "全部楼层追加。\n可以经营其他地图而。";
				}
				else
				{
					str = LT("", strFloor);
				}
			}
			else
			{
				str = LT("", strFloor);
			}
			g.SetColor(AppData.DEF_COLOR_WHITE);
			Lib.DrawString2(g, str, px2, py2, 218, 35, 34, 4);
		}

		// ----------------------------------------------------------------------
		// "Item shop screen" and "Item shop execution"
		// ----------------------------------------------------------------------

		private void InitItemShop()
		{
			// An item is listed when it has shopType_ 0 and a positive price, and either no
			// weekday (dayOfWeek_ 0) or the current real weekday, so a weekday item appears only
			// on its day.
			int dow = apdat_.GetRealDayOfWeek();

			itemList_ = new Vector<ItemData>();
			foreach (ItemData datum in apdat_.itemData_)
			{
				if (datum.shopType_ != 0)
				{
					continue;
				}
				if (datum.GetPrice() <= 0)
				{
					continue;
				}
				if ((datum.dayOfWeek_ != 0) && (datum.dayOfWeek_ != dow))
				{
					continue;
				}

				itemList_.Add(datum);
			}

			int numOfEleDisp = itemList_.Size();
			// The grid has two columns and four visible rows with a 40-pixel row pitch, and holds
			// every listed item.
			scrollList_ = new ScrollList(2, 4, numOfEleDisp, numOfEleDisp, 40, 1, TOUCH_TAP, 0, true);

			apdat_.ExecEvent(66);
		}

		private bool UpdateItemShop()
		{
			apdat_.resCom_.seb[107].Frame();
			apdat_.resCom_.seb[CoinShopBoxHeight].Frame();

			scrollList_.Update(true);

			// Confirm buys only items with currency_ 0. The price goes to PayCost, and its
			// callback adds num_ to stock, pushes the purchase form, then pops this screen.
			if (canvas_.CheckKeyPulse(CR) == true)
			{
				ItemData item = itemList_.ElementAt(select_);
				if (item.currency_ == 0)
				{
					int price = item.GetPrice();
					apdat_.PayCost(price, 0, delegate(bool result)
					{
						item.AddStock(item.num_);
						Push(CreateItemBuy(item));
						Pop();
					});
				}
			}
			else if (apdat_.IsPushSoftLabel(3) == true)
			{
				return Pop();
			}

			return true;
		}

		private void DrawItemShop(Graphics g)
		{
			DrawWindow(g, "道具菜单", 0);

			if (apdat_.IsSeason(1) == true)
			{
				DrawSeb(g, 4, 5, 3, 107);
			}

			int px = 7, py = 31;

			// Columns are ew + 1 apart, so the area spans two boxes, one gap and 4 extra pixels.
			int ex = px, ey = py, ew = ItemShopBoxWidth, eh = 34;
			int interval = 1;
			int ex_interval = ew + interval;
			int elementHeight = scrollList_.GetElementHeight();
			int elementWidth = scrollList_.GetWidth();
			int elementHeightNum = scrollList_.GetHeight();
			int areaWidth = ex_interval * elementWidth - interval + 4;
			int areaHeight = scrollList_.GetAreaHeight();

			scrollList_.DrawScrollBar(g, ex + areaWidth + 3, ey);
			scrollList_.AddAreaTouch(g, ex, ey, areaWidth);

			scrollList_.ClipRect(g, ex, ey, areaWidth);

			int scroll = scrollList_.GetScroll();
			int numOfEleDispPerPage = scrollList_.GetWidth();
			int numOfEleRange = scrollList_.GetWidth() * scrollList_.GetHeight();

			// Items flow left to right. With two columns, item 5 sits in column 1 of row 2, and
			// its y adds the scroll offset.
			for (int i = 0; i < itemList_.Size(); i++)
			{
				int x = ex + (i % elementWidth) * ex_interval;	// elementWidth is a width of element.
				int y = ey + (i / elementWidth) * elementHeight + scroll;	// elementWidth is a width of element.

				// Elements wholly above or below the visible area are not drawn and register no
				// touch.
				if (y + elementHeight < ey || y > ey + areaHeight)
				{
					continue;
				}

				if (i % 2 == 0)
				{
					Lib.FillBox(g, x, y, 217, 40, Lib.GetColorOfRGB(235, 241, 241));
				}

				ItemData item = itemList_.ElementAt(i);
				DrawItemShopBox(g, item, x + 2, y + 3);

				if (i == select_)
				{
					DrawCursorRect(g, x + 2, y + 3, ew, eh);
				}

				// Each drawn element registers a touch with its list index i.
				scrollList_.AddElementTouch(g, x, y, ew, eh, ey, areaHeight, i, 17);
			}

			scrollList_.PopClip(g);

			// The explanation box reads itemList_[select_], so it is drawn only when the list has
			// items.
			if (itemList_.IsEmpty() == false)
			{
				DrawItemExpainBox(g, 7, 196, itemList_.ElementAt(select_));
			}

			bool bool1 = apdat_.IsSeason(1);
			if (bool1 == true)
			{
				DrawSaleBox(g, 7, 241);
			}

			// When the sale box is shown, the buy button moves down 25 pixels to sit below it.
			int py2 = bool1 ? 266 : 241;
			DrawButton(g, "买", 70, py2, 96, 5, 0x00010014, TouchOption.Create().Margin(10, 10, 10, 10));
		}

		// ----------------------------------------------------------------------
		// "coin shop menu" and "coin shop the execution"
		// ----------------------------------------------------------------------

		private void InitCoinShop()
		{
			// Lists items with shopType_ 1, leaving out type_ 13 and 14.
			itemList_ = new Vector<ItemData>();
			foreach (ItemData datum in apdat_.itemData_)
			{
				if (datum.type_ == 13)
				{
					continue;
				}
				if (datum.type_ == 14)
				{
					continue;
				}
				if (datum.shopType_ == 1)
				{
					itemList_.Add(datum);
				}
			}

			int numOfEleDisp = itemList_.Size();
			// The grid has two columns and three visible rows, and the row pitch equals
			// CoinShopBoxHeight so boxes touch.
			scrollList_ = new ScrollList(2, 3, numOfEleDisp, numOfEleDisp, CoinShopBoxHeight, 0, TOUCH_TAP, 0, true);

			// A BillingForm of kind 6 is pushed during Init, before event 67 runs.
			Push(new BillingForm(6));

			apdat_.ExecEvent(67);
		}

		private bool UpdateCoinShop()
		{
			apdat_.resCom_.seb[107].Frame();
			apdat_.resCom_.seb[CoinShopBoxHeight].Frame();

			scrollList_.Update(true);

			// Confirm branches on currency_. Currency 1 pays the coin price of num_ and adds num_
			// coins. Currency 2 opens a BillingForm for the key built from the price, so a price
			// of 120 gives item_120_case0. Currencies 3 and 4 only return true.
			if (canvas_.CheckKeyPulse(CR) == true)
			{
				ItemData item = itemList_.ElementAt(select_);
				if (item.currency_ == 1)
				{
					if (apdat_.PayCost(apdat_.GetCoinPrice(item.num_), 1) == true)
					{
						apdat_.AddCoin(item.num_);
						apdat_.ExecEvent(113);

						return true;
					}
				}
				else if (item.currency_ == 2)
				{
					MyBilling billing = MyBilling.GetInstance();
					string itemKey = "item_" + item.GetPrice() + "_case0";
					BillingForm form = new BillingForm(3);
					form.item_ = billing.GetItem(itemKey);

					return formMan_.Push(form);
				}
				else if (item.currency_ == 3)
				{
					return true;
				}
				else if (item.currency_ == 4)
				{
					return true;
				}
			}
			else if (apdat_.IsPushSoftLabel(3) == true)
			{
				return Pop();
			}

			return true;
		}

		private void DrawCoinShop(Graphics g)
		{
			DrawWindow(g, "硬币商店", 0);

			if (apdat_.IsSeason(3) == true)
			{
				DrawSeb(g, 4, 5, 3, 107);
			}

			int px = 4, py = 34;

			int ex = px, ey = py, ew = CoinShopBoxWidth, eh = CoinShopBoxHeight;

			int interval = 1;
			int ex_interval = ew + interval;
			int elementHeight = scrollList_.GetElementHeight();
			int elementWidth = scrollList_.GetWidth();
			int elementHeightNum = scrollList_.GetHeight();
			// Unlike the item shop, the area has no extra 4 pixels, and the scroll bar sits 2
			// pixels to its right.
			int areaWidth = ex_interval * elementWidth - interval;
			int areaHeight = scrollList_.GetAreaHeight();

			scrollList_.DrawScrollBar(g, ex + areaWidth + 2, ey);
			scrollList_.AddAreaTouch(g, ex, ey, areaWidth);

			scrollList_.ClipRect(g, ex, ey, areaWidth);

			int scroll = scrollList_.GetScroll();
			int numOfEleDispPerPage = scrollList_.GetWidth();
			int numOfEleRange = scrollList_.GetWidth() * scrollList_.GetHeight();

			for (int i = 0; i < itemList_.Size(); i++)
			{
				int x = ex + (i % elementWidth) * ex_interval;	// elementWidth is a width of element.
				int y = ey + (i / elementWidth) * elementHeight + scroll;	// elementWidth is a width of element.

				if (y + elementHeight < ey || y > ey + areaHeight)
				{
					continue;
				}

				ItemData item = itemList_.ElementAt(i);
				DrawCoinShopBox(g, item, x, y);

				scrollList_.AddElementTouch(g, x, y, ew, eh, ey, areaHeight, i, 17);
			}

			scrollList_.PopClip(g);

			if (apdat_.IsSeason(3) == true)
			{
				DrawSaleBox(g, 7, 241);
			}
		}

		// ----------------------------------------------------------------------
		// "Facility Information" and "Facility Information Execution"
		// ----------------------------------------------------------------------

		public static SubForm CreateBuildInfo(MapChip chip)
		{
			// Form kind 18 with a map chip; InitBuildInfo takes the model and the building from
			// the chip.
			return new SubForm(18)
			{
				mapchip_ = chip
			};
		}

		/// <summary>
		/// With only a model, building_ stays null on the new form, so the screens fall back to the
		/// model's values.
		/// </summary>
		public static SubForm CreateBuildInfo(ChipModel model)
		{
			return new SubForm(18)
			{
				chipModel_ = model
			};
		}

		private void InitBuildInfo()
		{
			// map_ is always the first entry of apdat_.maps_, while floor names below use
			// apdat_.map_.
			map_ = apdat_.maps_[0];

			if (mapchip_ != null)
			{
				chipModel_ = mapchip_.GetModel();
				building_ = mapchip_.building_;
			}

			//*** Determine the number of pages.
			pagesNum_ = 2;

			// ary1_ is read to size the list only after these two calls.
			UpdateBuildInfoCombinationStrs();

			UpdateBuildInfoEquipmentParamStrs();

			int size = ary1_.Size();

			// The list has one column and nine visible rows at a 12-pixel pitch. Its rows are
			// drawn by DrawBuildInfoListBox through ScrollListElementRender.
			scrollList_ = new ScrollList(1, 9, size, size, 12, 6, TOUCH_TAP, 0, true);
			scrollList_.SetElementSize(188, 12).SetScrollBarOffset(12);

			ScrollListElementRender = DrawBuildInfoListBox;
		}

		private bool UpdateBuildInfo()
		{
			// dialog_ holds the item chooser pushed on confirm. It is cleared on the next update,
			// and a result other than -1 is the chosen item id.
			if (dialog_ != null)
			{
				SubForm child = dialog_;
				dialog_ = null;

				if (child.result_ != -1)
				{
					int itemId = child.result_;

					// Six building values are captured before equipping and passed to
					// CreateItemEquip with the item and the building.
					int[] oldes = {
						building_.GetQuality(),
						building_.GetStockMax(),
						building_.GetCharge(),
						building_.GetFare(),
						building_.GetEquipmentMax(),
						building_.GetRent(),
					};

					// The item goes into slot select_, one unit leaves stock, and the slot strings
					// are rebuilt before event 107.
					building_.EquipItem(select_, itemId);

					ItemData item = apdat_.itemData_[itemId];
					item.SubStock(1);

					UpdateBuildInfoEquipmentParamStrs();

					apdat_.ExecEvent(107);

					return Push(CreateItemEquip(item, building_, oldes));
				}
			}

			// Paging, slot choice and equipping work only when chipModel_.Check(16) holds;
			// otherwise only closing works.
			if (chipModel_.Check(16) == true)
			{
				if (page_ == 0)
				{
				}
				else if (page_ == 1)
				{
					// Only page 1 passes input to the scroll list.
					scrollList_.Update(false);
				}

				if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN) == true)
				{
					// Up and down wrap between the two pages, and arriving on page 1 resets its
					// scroll to the top.
					page_ = (page_ + 1) % pagesNum_;

					if (page_ == 1)
					{
						scrollList_.ResetScroll();
					}
				}
				else if (canvas_.CheckKeyRepeat(Canvas.KEY_UP) == true)
				{
					page_ = (page_ - 1 + pagesNum_) % pagesNum_;

					if (page_ == 1)
					{
						scrollList_.ResetScroll();
					}
				}

				if (canvas_.CheckKeyPulse(CR) == true)
				{
					if (building_ != null)
					{
						// An empty slot (-1) opens the item chooser through dialog_. A filled slot
						// selects its item, builds its parameter strings and offers soft label 18
						// to remove it.
						int itemId = building_.equipmentSlots_[select_];

						if (itemId == -1)
						{
							item_ = null;

							dialog_ = CreateItemBox(1);

							SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);

							return Push(dialog_);
						}
						else
						{
							item_ = apdat_.itemData_[itemId];
							UpdateItemParamStrs(item_);
							SetSoftLabel(AppData.softLabels_[18], AppData.softLabels_[3], null, null);
						}
					}
				}

				// Removal clears the slot, returns one unit to stock, rebuilds the strings and
				// drops the selection. The default soft labels are restored even when the slot was
				// already empty.
				if (apdat_.IsPushSoftLabel(18) == true)
				{
					if (building_ != null)
					{
						int itemId = building_.equipmentSlots_[select_];

						if (itemId != -1)
						{
							building_.RemoveItem(select_);

							apdat_.itemData_[itemId].AddStock(1);

							UpdateBuildInfoEquipmentParamStrs();

							item_ = null;
						}

						SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
					}
				}
			}

			// Soft label 3 closes the form; the method returns true either way.
			if (apdat_.IsPushSoftLabel(3) == true)
			{
				if (Pop() == true)
				{
					return true;
				}
			}

			return true;
		}

		private void DrawBuildInfo(Graphics g)
		{
			// bool1 repeats the Check(16) test from the update. When it is false, the screen shows
			// one page with a wide picture and no slot grid.
			bool bool1 = chipModel_.Check(16);
			string title = LT("设施的情报");
			if (bool1 == true)
			{
				title += " " + (page_ + 1) + " / " + pagesNum_;
			}
			DrawWindow(g, title, 1);

			int x, y;
			if (page_ == 0)
			{
				x = 4;
				y = 29;
				// The picture box is 100 wide beside the stats panel when bool1 is set, and 228
				// across otherwise.
				int w = bool1 ? 100 : 228, h = 85;
				Lib.FillGradationRect2(
					g, x, y, w, h,
					Lib.GetColorOfRGB(169, 169, 157),
					Lib.GetColorOfRGB(247, 246, 233),
					Lib.GetColorOfRGB(219, 219, 203)
				);

				int x2 = x + 1, y2 = y + 1, w2 = w - 2, h2 = h - 2;
				g.PushClip(x2, y2, w2, h2);

				int imgSizeW = 100, presetImgOffset = 0;
				// Scale in percent: 1x1 models draw at 100 with 5 extra pixels of lift, models
				// with a side of 2 draw at 100, and all others at 50.
				if (chipModel_.sizeWidth_ == 1 && chipModel_.sizeHeight_ == 1)
				{
					imgSizeW = 100;
					presetImgOffset = 5;
				}
				else if (chipModel_.sizeWidth_ == 2 || chipModel_.sizeHeight_ == 2)
				{
					imgSizeW = 100;
				}
				else
				{
					imgSizeW = 50;
				}
				// The model is centred and bottom-aligned by scaling its offsets. At 100 percent x
				// is centre - 30 and y is bottom - 29 - 3, minus 5 more for 1x1. At 50 percent the
				// offsets become 15 and 14.
				DrawScaledChipModel(
					g, chipModel_,
					x + w / 2 - 30 * imgSizeW / 100,
					y + h - 29 * imgSizeW / 100 - (3 + presetImgOffset),
					imgSizeW
				);

				g.PopClip();

				if (bool1 == true)
				{
					DrawAttributeIcon(g, chipModel_.attribute_, x + 2, y + 2);

					if (building_ != null)
					{
						if (building_.GetAttributeValue() > 0)
						{
							apdat_.DrawNumImage(g, building_.GetAttributeValue(), 52, x + 20, y + 5, 1);
						}
					}

					//*** The stars are drawn here.
					if (building_ != null)
					{
						if (building_.trader_ != null)
						{
							DrawRankStars(g, x + 64, y + 1 + 3, building_.trader_.rank_, 3, 0);
						}
					}

					if (building_ != null)
					{
						if (building_.model_.rewardType_ == 1)
						{
							if (building_.GetCharge() > 0)
							{
								// The charge bubble blinks and bobs. It is shown while
								// loopCounter_ / 40 is even (counters 0-39 show, 40-79 hide) and
								// moves 1 pixel every 10 counts.
								if ((loopCounter_ / 40) % 2 == 0)
								{
									int offset = (loopCounter_ / 10) % 2;
									apdat_.resCom_.DrawSeb(g, x + 50, y + 38 + offset, 113);
									g.PushFont(0x0a);
									g.SetColor(64, 64, 64);
									g.DrawString(LT("使用<0>元～", Comma(building_.GetCharge())), x + 50 - 30, y + 38 - 17 + offset);
									g.PopFont();
								}
							}
						}
					}

					string levelText = LT("Lv<0>/<1>", chipModel_.level_ + "\t" + chipModel_.levelMax_);
					g.SetColor(255, 255, 255);
					g.DrawStringBold(levelText, x + w / 2, y + 70, Lib.GetColorOfRGB(67, 68, 67), 2);

					x = 105;
					y = 29;

					Lib.FillBox(g, x, y, 120, 85, new int[]{
						Lib.GetColorOfRGB(210, 211, 211),
						Lib.GetColorOfRGB(86, 86, 86),
					});

					Lib.FillBox(g, x + 2, y + 63, 116, 20, Color(64, 64, 64, 255));

					g.SetColor(AppData.DEF_COLOR_WHITE);

					g.PushFont(0x0a);
					if (mapchip_ != null)
					{
						MapData mapData = apdat_.mapList_[map_.dataId_];
						g.DrawString(apdat_.MakeFloorStr(apdat_.map_, mapchip_.floor_, "B", "F"), x + 6, y + 8);
					}
					g.DrawString(chipModel_.name_, x + 6 + 24, y + 8);

					if (building_ != null)
					{
						g.DrawString(LT("#<0>", building_.GetBuildNo()), x + 0x74, y + 8, 4);
					}

					// With a building the live values are shown; without one, the model's base
					// values are used.
					string[][] infoStrs;
					if (building_ != null)
					{
						infoStrs = new string[][]{
							new[] {"品质", "" + building_.GetQuality()},
							new[] {"库存", building_.GetStock() + "/" + building_.GetStockMax()},
							new[] {"租金/月", LT("<0>万", Comma(building_.GetRent()))},
							new[] {"满员", Comma(building_.GetRewardMax())}, 
						};
					}
					else
					{
						infoStrs = new string[][]{
							new[] {"品质", "" + chipModel_.GetQuality()},
							new[] {"库存", "" + chipModel_.GetStockMax()},
							new[] {"租金/月", LT("<0>万", Comma(chipModel_.GetRent()))},
							new[] {"满员", Comma(chipModel_.rewardMax_)}, 
						};
					}
					g.SetColor(131, 255, 83);
					for (int i = 0; i < infoStrs.Length; i++)
					{
						int cx = x + 5;
						int cy = y + 22 + i * 14;	//*** Interval between items.

						string label = infoStrs[i][0];
						string valueStr = infoStrs[i][1];

						// The fourth row moves 5 pixels down and gets an icon chosen by
						// rewardType_, with its label shifted right of the icon.
						if (i == 3)
						{
							cy += 5;
							apdat_.resGame_.DrawSeb(g, cx - 1, cy - 4, 36, chipModel_.rewardType_);
							g.DrawString(label, cx + 17, cy - 1);
						}
						else
						{
							g.DrawString(label, cx, cy);
						}

						// Values are right-aligned at cx + 111, and the returned width places the
						// rent row's icon just left of its value.
						int valueWidth = apdat_.DrawNumImage(g, valueStr, 26, cx + 111, cy, 4);

						if (i == 2)
						{
							apdat_.resCom_.DrawSebAnchor(g, cx + 111 - valueWidth - 3, cy - 1, 34, 4);
						}
					}
					g.PopFont();
				}

				x = 4;
				y = 115;
				int boxW = bool1 ? 219 + 2 : 228;
				Lib.FillBox(g, x, y, boxW, 107, new int[]{
					Lib.GetColorOfRGB(249, 249, 249),
					Lib.GetColorOfRGB(221, 221, 221),
				});

				g.PushFont(0x0a);

				if (bool1 == true)
				{
					// Ten slots sit in two rows of five, 32 pixels apart across and 33 down; slot
					// 7 is column 2 of row 1.
					for (int i = 0; i < 10; i++)
					{
						int ex = x + 2 + (i % 5) * 32;
						int ey = y + 4 + (i / 5) * 33;

						int itemId = -1;
						if (building_ != null)
						{
							itemId = building_.equipmentSlots_[i];
						}

						if (itemId == -1)
						{
							Lib.FillBox(g, ex, ey, 32, 32, Lib.GetColorOfRGB(108, 108, 108));

							// Empty slots below the equipment maximum are outlined, labelled and
							// tappable. Empty slots past it stay plain grey with no touch.
							int enableNum = chipModel_.GetEquipmentMax();
							if (building_ != null)
							{
								enableNum = building_.GetEquipmentMax();
							}
							if (i < enableNum)
							{
								g.SetColor(60, 134, 76);
								g.DrawRect2(ex, ey, 32, 32);
								g.SetColor(209, 247, 242);
								g.DrawString("空缺", ex + 16, ey + 16, 34);

								GameView.AddTouch(g, 11, ex, ey, 32, 32, 0x00020000 | i, TouchOption.Create().Margin(0, 0, 0, 0));
							}
						}
						else
						{
							DrawItemIcon(g, apdat_.itemData_[itemId], ex, ey);

							// A filled slot at or past the building's current maximum is darkened
							// and labelled. building_ is non-null here because itemId came from
							// it.
							if (i >= building_.GetEquipmentMax())
							{
								Lib.FillAlpha(g, Lib.BLACK, ex, ey, 32, 32);
								Lib.FillBox(g, ex, ey + 10, 32, 11, Lib.GetColorOfRGB(156, 169, 175));
								g.SetColor(AppData.DEF_COLOR_BLACK);
								g.DrawString("粹不足", ex + 16, ey + 10 + 5, 34);
							}

							// The cursor shows only while an item has been chosen by confirm and
							// item_ is set.
							if (i == select_ && item_ != null)
							{
								DrawCursorRect(g, ex, ey, 32, 32);
							}

							GameView.AddTouch(g, 11, ex, ey, 32, 32, 0x00020000 | i, TouchOption.Create().Margin(0, 0, 0, 0));
						}
					}

					g.PopFont();

					Lib.FillBox(g, x + 0xa3, y + 4, 57, 65, new int[]{
						Lib.GetColorOfRGB(241, 254, 252),
						Lib.GetColorOfRGB(171, 227, 245)
					});

					g.PushFont(0x0a);

					g.SetColor(0, 0, 0);
					g.DrawStringBold("设备", x + 0xa3 + 28, y + 4 + 3, AppData.DEF_COLOR_WHITE, 2);

					// Each ary2_ entry is a label and value pair drawn on one 12-pixel line of the
					// equipment box.
					for (int i = 0; i < ary2_.Size(); i++)
					{
						int ex = x + 0xa3 + 3;
						int ey = y + 4 + 16 + i * 12;

						string[] texts = ((string[])ary2_.ElementAt(i));

						g.SetColor(80, 86, 253);
						g.DrawString(texts[0], ex, ey);
						g.SetColor(46, 46, 46);
						g.DrawString(texts[1], ex + 51, ey, 4);
					}

					Lib.FillBox(g, x + 1, y + 70, 219, 33, new int[]{
						AppData.DEF_COLOR_WHITE,
						Lib.GetColorOfRGB(187, 229, 215)
					});

					// The level hint appears only for levelled models with a term character. At
					// max level a notice replaces it; otherwise that character and the remaining
					// uses are shown.
					if (chipModel_.levelMax_ > 1)
					{
						if (chipModel_.levelTermChara_ != -1)
						{
							if (chipModel_.level_ >= chipModel_.levelMax_)
							{
								g.SetColor(45, 45, 45);
								g.DrawString("等级最大。", x + 109, y + 70 + 12, 2);
							}
							else
							{
								Character chara = apdat_.characters_[chipModel_.levelTermChara_];
								apdat_.DrawHuman(g, x + 1 + 16, y + 70 + 31, 1, loopCounter_, chara, 100, -1);
								g.SetColor(45, 45, 45);
								Lib.DrawString2(g, LT("<0> <co=ff1e1e><1>回</co>利用LV提升", chara.name_ + "\t" + Comma(chipModel_.remainingUseCountToLevelUp_)), x + 1 + 26, y + 70 + 1, 188, 31, 34);
							}
						}
					}
				}
				else
				{
					// Without bool1 the lower box shows only the floor, name, build number and a
					// fixed label.
					int px, py;
					px = x + 2;
					py = y + 3;
					Lib.FillBox(g, px, py, 224, 101, Color(108, 108, 108, 255));

					g.SetColor(AppData.ColorWhite);

					//*** General facilities without levels
					if (mapchip_ != null)
					{
						MapData mapData = apdat_.mapList_[map_.dataId_];
						g.DrawString(apdat_.MakeFloorStr(apdat_.map_, mapchip_.floor_, "B", "F"), px + 55, py + 18);
					}
					g.DrawString(chipModel_.name_, px + 78, py + 18);
					if (building_ != null)
					{
						g.DrawString(LT("#<0>", building_.GetBuildNo()), px + 154, py + 18);
					}
					g.DrawString("等级最大", px + 112, py + 55, 2);
				}

				g.PopFont();

				// When an item is chosen, its parameters overlay the box from y + 70.
				if (item_ != null)
				{
					DrawItemParamBox(g, item_, x, y + 70);
				}
			}
			else if (page_ == 1)
			{
				g.SetColor(50, 50, 50);
				g.DrawString("周边设备的相性", winW_ / 2, 32, 2);

				x = 4;
				y = 48;

				Lib.FillBox(g, x, y, 221, 174, new int[]
				{
					Lib.GetColorOfRGB(255, 255, 255),
					Lib.GetColorOfRGB(221, 221, 221),
				});

				DrawScrollList(g, x + 13, y + 8);
			}

			x = winW_ / 2;
			y = 224;

			g.SetColor(45, 45, 45);
			g.DrawString(chipModel_.explain_, x, y, 2);

			if (bool1 == true)
			{
				// A vertical page strip on the right edge, plus arrow touches above and below the
				// window, send 0x000E0000, 0x00010011 and 0x00010013 with wide margins.
				GameView.AddTouch(g, 13, 226, 29, 6, 195, 0x000E0000, TouchOption.Create(pagesNum_, 1, 0x000E0000).Flag(2));

				apdat_.resCom_.DrawSeb(g, winW_ / 2, -1, 49, loopCounter_);
				apdat_.resCom_.DrawSeb(g, winW_ / 2, winH_ + 1, 49, loopCounter_, 1);

				GameView.AddTouch(g, 6, winW_ / 2 - 14, -11, 28, 11, 0x00010011, TouchOption.Create(2).Margin(120, 120, 120, 10));
				GameView.AddTouch(g, 6, winW_ / 2 - 14, winH_ + 1, 28, 11, 0x00010013, TouchOption.Create(2).Margin(120, 120, 10, 120));
			}
		}

		// ----------------------------------------------------------------------
		// "Customer Information" and "Customer情報Execution"
		// ----------------------------------------------------------------------

		public static SubForm CreateCustomerInfo(Character chara, int mode)
		{
			// Form kind 19 carries the character and the mode to the customer information screen.
			return new SubForm(19)
			{
				chara_ = chara,
				mode_ = mode
			};
		}
	}
}
