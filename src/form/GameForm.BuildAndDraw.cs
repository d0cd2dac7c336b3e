/*
 * Runs the game screen's map editing, cursor control, clock and per-frame drawing.
 * UpdateChipSelect applies a held item to the building under the cursor. Build, Replace and
 * Destruct change map chips, and all of them branch on state_. MoveCursor turns keys, edge touches
 * and leftover touch speed into cursor or camera moves. ProgressTime advances the clock kept in
 * apdat_.save_.ints[13] as seconds of the day and rolls months, seasons and years over, then
 * recolours the layers. Draw clamps the scale, runs _draw's painters in order, and then flushes
 * touches queued during drawing.
 */
using game;
using java.lang;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.m3d4.util3d;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using System;
using data;
using ext.util;
using java.util;
using main;
using surface;

namespace form
{
    /// <summary>
		/// ゲーム画面フォーム.
		/// </summary>
		public partial class GameForm : MyFormBase {

			/// <summary>
			/// Moves the cursor first so selection follows the latest input. Returns true whenever
			/// Enter was pressed, even if nothing was applied, and false otherwise. Stock is
			/// consumed and the state returns to STATE_MAIN only on success. A chip that fails any
			/// flag check, or an item of another type, leaves the state unchanged.
			/// </summary>
			private bool UpdateChipSelect() {
				MoveCursor();

				if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER)) {
					MapChip chip = GetCursorChip(true);
					if (chip == null) {
						return true;
					}
					// The chip must carry flag bit 512, and its building's model must carry bits
					// 16 and 2048. Any miss ends the press silently.
					if (!chip.Check(512)) {
						return true;
					}
					Building building = chip.building_;
					if (building == null) {
						return true;
					}
					if (!building.model_.Check(16)) {
						return true;
					}
					if (!building.model_.Check(2048)) {
						return true;
					}

					// Item types 3, 4 and 5 follow the same path and differ only in the event they
					// fire (25, 27 or 29). A failed AttachItem keeps the stock.
					if (item_.type_ == 3) {
						if (!building.AttachItem(item_)) {
							return true;
						}
						
						item_.SubStock(1);
						apdat_.ExecEvent(25, null, string.Empty, -1);
						ChangeState(STATE_MAIN);
					} else if (item_.type_ == 4) {
						if (!building.AttachItem(item_)) {
							return true;
						}

						item_.SubStock(1);
						apdat_.ExecEvent(27, null, string.Empty, -1);
						ChangeState(STATE_MAIN);
					} else if (item_.type_ == 5) {
						if (!building.AttachItem(item_)) {
							return true;
						}
						item_.SubStock(1);
						apdat_.ExecEvent(29, null, string.Empty, -1);
						ChangeState(STATE_MAIN);
					} else if (item_.type_ == 6) {
						// Type 6 levels the building up without AttachItem and fires no event. A
						// model with levelMax_ of 1 or less is rejected before the max-level
						// message is pushed.
						ChipModel model = building.model_;
						if (model.levelMax_ <= 1) {
							return true;//レベルアップできないタイプの施設なら失敗
						}
						if (model.level_ >= model.levelMax_) {
							return Push("已达到最大等级");//すでにMAXレベルまでレベルアップしているなら失敗
						}
						model.LevelUp();
						item_.SubStock(1);
						ChangeState(STATE_MAIN);
					}
					return true;
				}

				return false;
			}

			/// <summary>
			/// Places the model chosen by buildNo_ with its anchor at sel. It returns false on any
			/// rejection or when payment has to wait for a dialog. Validation runs before any money
			/// or stock is taken, so a rejected spot costs nothing.
			/// </summary>
			private bool Build(MapChip sel, int currency)
			{
				if (sel == null)
				{
					return false;
				}

				ChipModel model = apdat_.chipModels_[buildNo_];
				// Building model 51 onto a chip that already holds 51 builds model 9 instead.
				if (buildNo_ == 51 && sel.GetModelId() == 51)
				{
					model = apdat_.chipModels_[9];
				}

				int[] newArea = GetBuildArea(sel, model, false);
				if (model.type_ == 8)
				{
					if (!IsBuildElevatorPossible(sel.floor_, newArea))
					{
						PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "无法建在那里", false, string.Empty, new object[0]);
						return false;
					}
				}
				else
				{
					if (!IsBuildPossible(model.id_, sel.floor_, newArea))
					{
						PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "无法建在那里", false, string.Empty, new object[0]);
						return false;
					}

					// Type 6 also needs room one floor up for its upper part. That area is
					// computed with the true flag and tested at floor_ + 1.
					if (model.type_ == 6)
					{
						newArea = GetBuildArea(sel, model, true);
						if (!IsBuildPossible(model.id_, sel.floor_ + 1, newArea))
						{
							PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "无法建在那里", false, string.Empty, new object[0]);
							return false;
						}
					}
				}

				// Only state 1 pays for and uses up stock, and map.Build is told so through
				// isBuildFromStock. In other states the build comes from placement.
				bool isBuildFromStock = false;
				if (state_ == STATE_BUILD)
				{
					isBuildFromStock = true;
					if (model.GetBuildStock() == 0)
					{
						PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, LT("<0>并未持有", model.name_), false, string.Empty, new object[0]);
						return false;
					}

					// With currency 1 and too little money, nothing is charged. Instead a dialog
					// tagged DLGID_BUILD_COIN offers the coin price, and the build stops here.
					if (currency == 1)
					{
						if (apdat_.CheckMoney(model.GetPrice()))
						{
							apdat_.SubMoney(model.GetPrice());
						}
						else
						{
							dialog_ = SubForm.MakeDialog(LT("<0>不足\n要用硬币支付吗?", "金币"), "[c" + AppData.GetBuildCoinPrice(model.GetPrice()) + "]建造", 0, "信息");
							dialog_.dialogId_ = DLGID_BUILD_COIN;
							base.Push(dialog_);
							return false;
						}
					}

					if (currency == 2)
					{
						int coin = AppData.GetBuildCoinPrice(model.GetPrice());
						if (apdat_.CheckCoin(coin))
						{
							apdat_.SubCoin(coin);
						}
						else
						{
							apdat_.ExecNotEnoughEvent(2);
							return false;
						}
					}

					// The fever gauge grows by the full price even when coins paid. The model's
					// stock drops by 1 and its built count rises by 1.
					apdat_.game_.AddFeverGauge(model.GetPrice());
					model.SubBuildStock(1);
					model.AddBuildNum(1);
				}

				Map map = sel.map_;
				int width = model.sizeWidth_;
				int height = model.sizeHeight_;
				// Directions 1 and 3 swap width and height. For example, a 3x2 model facing 1
				// covers 2 columns and 3 rows.
				if (buildDir_ == 1 || buildDir_ == 3)
				{
					width = model.sizeHeight_;
					height = model.sizeWidth_;
				}

				// The footprint extends up and left from sel, since x = xi_ - j and y = yi_ - i.
				// Cells with flag bit 4 save their current model and frame on the under stack
				// before being covered, unless the model has bit 16384 or that id is already
				// stacked.
				for (int i = 0; i < height; i++)
				{
					for (int j = 0; j < width; j++)
					{
						int x = sel.xi_ - j;
						int y = sel.yi_ - i;
						MapChip under = map.floor_[sel.floor_].mapchips_[y][x];
						if (under.Check(4) &&
							!model.Check(16384) &&
							!under.CheckEqualUnderStack(under.GetModelId()))
						{
							under.InsertUnderStack(under.GetModelId(), under.GetFrame(), 0);
						}
					}
				}

				int frame = buildDir_;
				if (model.type_ == 7)
				{
					frame = map.GetFloorChipFrame(sel.floor_);
				}

				// A type 6 model is two pieces: model id_ + 1 one floor up and model id_ on this
				// floor. The upper piece uses frame * 2 + 1 and the lower uses frame * 2.
				if (model.type_ == 6)
				{
					frame *= 2;
					ChipModel modelShadow = apdat_.chipModels_[model.id_ + 1];
					int width2 = modelShadow.sizeWidth_;
					int height2 = modelShadow.sizeHeight_;
					if (buildDir_ == 1 || buildDir_ == 3)
					{
						width2 = modelShadow.sizeHeight_;
						height2 = modelShadow.sizeWidth_;
					}
					// The upper piece normally sits two cells against Map.DIRECT for the
					// direction. When the upper model has flag bit 262144, fixed offsets per
					// direction are used instead.
					int shadowI =  Map.DIRECT[buildDir_][0] * -2;
					int shadowJ =  Map.DIRECT[buildDir_][1] * -2;
					if (modelShadow.Check(262144)) 
					{
						if (buildDir_ == 0)
						{
							shadowI = 0;
							shadowJ = 1;
						}
						else if (buildDir_ == 1)
						{
							shadowI = -2;
							shadowJ = 0;
						}
						else if (buildDir_ == 2)
						{
							shadowI = 0;
							shadowJ = -2;
						}
						else if (buildDir_ == 3)
						{
							shadowI = 1;
							shadowJ = 0;
						}
					}

					// Stairs and elevators pass false for the stock flag to map.Build, unlike the
					// general case below.
					map.Build(model.id_ + 1, sel.floor_ + 1, 
					          sel.xi_ + shadowI, sel.yi_ + shadowJ, 
					          false, frame + 1, state_ == STATE_REPLACE, true);
					map.Build(model.id_, sel.floor_, sel.xi_, sel.yi_, 
					          false, frame, state_ == STATE_REPLACE, true);
				}
				else if (model.type_ == 8)
				{
					int xi = sel.xi_;
					int yi = sel.yi_;
					// Reuses an existing elevator cell on this floor or the floor above by
					// snapping to its parent. This lets a new level join the shaft instead of
					// starting a second one.
					MapChip upDown = map.floor_[sel.floor_].mapchips_[yi][xi];
					if (upDown.GetModelType() == 8)
					{
						xi = upDown.GetParent().xi_;
						yi = upDown.GetParent().yi_;
					}
					else
					{
						MapChip upUpDown = map.floor_[sel.floor_ + 1].mapchips_[yi][xi];
						if (upUpDown.GetModelType() == 8)
						{
							xi = upUpDown.GetParent().xi_;
							yi = upUpDown.GetParent().yi_;
						}
					}

					// Covers sel.floor_ and the floor above, building only where no type 8 chip
					// exists yet. The stair is registered only for the lower floor.
					for (int i = sel.floor_; i < sel.floor_ + 2; i++)
					{
						MapChip current = map.GetMapChipAt(i, xi, yi);
						if (current.GetModelType() != 8)
						{
							map.Build(model.id_, i, xi, yi, false, frame, state_ == STATE_REPLACE, true);
						}
							
						if (i == sel.floor_)
						{
							map.RegisterStair(current.building_);
						}
					}

					// An elevator is registered once per xi and yi, so extending an existing shaft
					// adds no duplicate entry.
					if (IntExtensions.IndexOf(map.elevators_, e => e.GetXi() == xi && e.GetYi() == yi) == -1)
					{
						map.RegisterElevator(sel.floor_, xi, yi);
					}				
				}
				else 
				{
					map.Build(model.id_, sel.floor_, sel.xi_, sel.yi_, isBuildFromStock, frame, state_ == STATE_REPLACE, true);
				}

				// The build effect is shown at sel for 40 frames, the same wait Destruct uses.
				buildEffectX_ = sel.xi_;
				buildEffectY_ = sel.yi_;
				buildEffectWait_ = 40;
				apdat_.ExecEvent(36, null, string.Empty, -1);
				return true;
			}

			/// <summary>
			/// Needs both the remembered chip and the target. Copy is called between their
			/// buildings and the bonus around sel is recomputed. The remembered chip is then
			/// destructed, which removes it from the map without refunding stock while state_ is
			/// STATE_REPLACE. Clearing selectedMapChip_ ends the pick.
			/// </summary>
			private void Replace(MapChip sel) {
				if (selectedMapChip_ == null || sel == null) {
					return;
				}
				selectedMapChip_.building_.Copy(sel.building_);
				sel.UpdateAroundBonusParam();
				Destruct(selectedMapChip_);
				selectedMapChip_ = null;
			}

			private bool Destruct(MapChip sel)
			{
				if (sel == null || !IsSelectable(sel))
				{
					return false;
				}
				// Works on the parent chip so a click on any cell of a multi-cell building removes
				// the whole building.
				MapChip parent = sel.GetParent();
				
				ChipModel model = parent.GetModel();
				// Models with flag bit 16777216 can't be destructed.
				if (model.Check(16777216))
				{
					return false;
				}

				Map map = parent.map_;
				buildEffectX_ = parent.xi_;
				buildEffectY_ = parent.yi_;
				buildEffectWait_ = 40;
				bool isRemoveFromMap = state_ == STATE_REPLACE;

				if (model.type_ == 6)
				{
					map.DestructStair(parent, isRemoveFromMap);		
				}
				else if (model.type_ == 8)
				{
					map.DestructElevator(parent);
				}
				else
				{
					map.Destruct(parent, isRemoveFromMap);
					
					// Stock and built count are restored only for ordinary buildings outside
					// replace mode. Stairs and elevators restore neither.
					if (!isRemoveFromMap)
					{
						//建材ストックに戻す
						model.AddBuildStock(1); 
						model.SubBuildNum(1); 
					}
				}
				
				return true;
			}

			/// <summary>
			/// The dialog carries the platform and chip so whatever handles DLGID_EXPAND_PLATFORM
			/// knows the target. The cost shown comes from the chip's map.
			/// </summary>
			private SubForm MakeExpandPlatformDialog(Platform platform, MapChip chip) {
				SubForm dlg = SubForm.MakeDialog(1, LT("<0> <1>延长推广工作\n费用 <2>万",
				                                                                       apdat_.MakeFloorStr(chip.map_, chip.floor_, "B", "F") + "\t站点\t" + Comma(chip.map_.GetExpandCost())), "決定", 0, "确认", null);
				dlg.dialogId_ = DLGID_EXPAND_PLATFORM;
				dlg.platform_ = platform;
				dlg.mapchip_ = chip;
				return dlg;
			}

			/// <summary>
			/// Same as the platform dialog, but it stores the expandable area and is tagged
			/// DLGID_EXPAND_FLOOR_AREA.
			/// </summary>
			private SubForm MakeExpandFloorAreaDialog(ExpandableArea floorArea, MapChip chip) {
				SubForm dlg = SubForm.MakeDialog(1, LT("<0> <1>延长推广工作\n费用 <2>万",
				                                                                       apdat_.MakeFloorStr(chip.map_, chip.floor_, "B", "F") + "\t候车厅\t" + Comma(chip.map_.GetExpandCost())), "決定", 0, "确认", null);
				dlg.dialogId_ = DLGID_EXPAND_FLOOR_AREA;
				dlg.expandableArea_ = floorArea;
				dlg.mapchip_ = chip;
				return dlg;
			}

			/// <summary>
			/// プレイヤーカーソルを移動させる処理.
			/// </summary>
			/// <returns><c>true</c>, カーソルが移動した場合, <c>false</c> その場を動かなかった.</returns>
			public bool MoveCursor() {
				return MoveCursor(true);
			}

			/// <summary>
			/// プレイヤーカーソル移動の共通処理.
			/// </summary>
			/// <param name="key">If set to <c>true</c>.キー入力(キーパッド)だったかどうかフラグ.</param>
			/// <returns><c>true</c>, カーソルが移動した場合, <c>false</c> その場を動かなかった.</returns>
			public bool MoveCursor(bool key)
			{
				int i = 0;
				int j = 0;
				int speed;
				int speed2;
				// Speed rises with how many consecutive calls moved the cursor. Calls 1 to 3 use 3
				// straight and 4 diagonal, up to 20 use 6 and 8, and after that 12 and 10.
				if (this.cursorPressCnt_ <= 3)
				{
					speed = 3;
					speed2 = 4;
				}
				else if (this.cursorPressCnt_ <= 20)
				{
					speed = 6;
					speed2 = 8;
				}
				else
				{
					speed = 12;
					speed2 = 10;
				}
				bool moveUp = key && this.canvas_.CheckKeyState(Canvas.KEY_UP);
				bool moveDown = key && this.canvas_.CheckKeyState(Canvas.KEY_DOWN);
				bool moveLeft = key && this.canvas_.CheckKeyState(Canvas.KEY_LEFT);
				bool moveRight = key && this.canvas_.CheckKeyState(Canvas.KEY_RIGHT);
				bool isEdgeScroll = false;
				//上下左右のキー動いていなかったらキー入力以外で動いているかチェック
				if (!moveUp && !moveDown && !moveLeft && !moveRight)
				{
					// Edge scrolling applies only in the editing states, while touch 19 is held as
					// a build drag that isn't track building. A touch within 24 px of an edge
					// pushes that way, and the bottom edge sits 22 px above VIEW_H.
					if (this.state_ == STATE_BUILD || this.state_ == STATE_BUILD_ROAD || this.state_ == STATE_DESTRUCT || this.state_ == STATE_EXPAND || this.state_ == STATE_REPLACE || this.state_ == STATE_CHIP_SELECT)
					{
						if (this.view_.CheckFirstTouch(19) && !this.isBuildTrack_ && this.touchBuildDrag_)
						{
							int touchX = this.view_.lastTouchX;
							int touchY = this.view_.lastTouchY;
							int viewW = VIEW_W;
							int viewH = VIEW_H - 22;
							if (touchY < VIEW_Y + 24)
							{
								moveUp = true;
							}
							if (touchX > VIEW_X + viewW - 24)
							{
								moveRight = true;
							}
							if (touchY > VIEW_Y + viewH - 24)
							{
								moveDown = true;
							}
							if (touchX < VIEW_X + 24)
							{
								moveLeft = true;
							}
							isEdgeScroll = (moveUp || moveRight || moveDown || moveLeft);
						}
					}
				}
				// A diagonal moves speed2 across and half of speed2 vertically. In the first tier
				// that is i = 4 and j = 2.
				if (moveRight && moveUp)
				{
					i = speed2 / 1;
					j = -(speed2 / 2);
				}
				else if (moveRight && moveDown)
				{
					i = speed2 / 1;
					j = speed2 / 2;
				}
				else if (moveLeft && moveUp)
				{
					i = -(speed2 / 1);
					j = -(speed2 / 2);
				}
				else if (moveLeft && moveDown)
				{
					i = -(speed2 / 1);
					j = speed2 / 2;
				}
				else if (moveUp)
				{
					j = -speed;
				}
				else if (moveDown)
				{
					j = speed;
				}
				else if (moveRight)
				{
					i = speed;
				}
				else if (moveLeft)
				{
					i = -speed;
				}
				int startCursorX = this.apdat_.save_.ints[1];
				int startCursorY = this.apdat_.save_.ints[2];
				// With no input, the leftover touch speed is added to a fractional accumulator and
				// then divided by 1.75. Components under 0.5 become 0, and only the whole part of
				// the accumulator moves. For example, an X speed of 3 moves 3, 1, 1 and 1 over
				// four calls and then stops. This branch returns true even if SetCursor left the
				// cursor in place.
				if (i == 0 && j == 0)
				{
					this.cursorPressCnt_ = 0;
					if (this.touchCameraSpeed_.GetX() != 0f || this.touchCameraSpeed_.GetZ() != 0f)
					{
						this.touchCameraDecimal_.Add(this.touchCameraSpeed_);
						this.touchCameraSpeed_.Set(this.touchCameraSpeed_.GetX() / 1.75f, this.touchCameraSpeed_.GetY() / 1.75f, this.touchCameraSpeed_.GetZ() / 1.75f);
						if (JMath.Abs(this.touchCameraSpeed_.GetX()) < 0.5f)
						{
							this.touchCameraSpeed_.SetX(0f);
						}
						if (JMath.Abs(this.touchCameraSpeed_.GetZ()) < 0.5f)
						{
							this.touchCameraSpeed_.SetZ(0f);
						}
						i = (int)this.touchCameraDecimal_.GetX();
						j = (int)this.touchCameraDecimal_.GetZ();
						this.touchCameraDecimal_.Add(-i, 0f, -j);
						if (this.state_ == STATE_BUILD || this.state_ == STATE_BUILD_ROAD || this.state_ == STATE_DESTRUCT || this.state_ == STATE_EXPAND || this.state_ == STATE_REPLACE || this.state_ == STATE_CHIP_SELECT)
						{
							this.SetCursor(this.apdat_.save_.ints[1] + i, this.apdat_.save_.ints[2] + j);
						}
						else
						{
							this.SetCameraPosition(this.camX_ + i, this.camY_ + j);
						}
						// When the glide ends, the cursor is shown for the full wait. While still
						// gliding in STATE_MAIN or STATE_CATCH, it stays hidden.
						if (this.touchCameraSpeed_.GetX() == 0f && this.touchCameraSpeed_.GetZ() == 0f)
						{
							this.cursorHideWait_ = CURSOR_HIDE_WAIT;
						}
						else if (this.state_ == STATE_MAIN || this.state_ == STATE_CATCH)
						{
							this.cursorHideWait_ = 0;
						}
						return true;
					}
				}
				else
				{
					this.cursorPressCnt_++;
					// An edge scroll moves both the cursor and the camera directly, clamped to the
					// view of maps_[0]. The cursor keeps 6 cells from the far edge, and the camera
					// keeps a full game width and height inside.
					if (isEdgeScroll)
					{
						//プレイヤーカーソルの位置をセットする
						Map currentMap = apdat_.maps_[0];
						int specialX = currentMap.viewX_ + currentMap.viewW_;
						int specialY = currentMap.viewY_ + currentMap.viewH_;
						apdat_.save_.ints[1] = AppData.Clamp(apdat_.save_.ints[1] + i, currentMap.viewX_, specialX - 6);
						apdat_.save_.ints[2] = AppData.Clamp(apdat_.save_.ints[2] + j, currentMap.viewY_, specialY - 6);
						this.camX_ = AppData.Clamp(this.camX_ + i, currentMap.viewX_, specialX - this.GetGameWidth());
						this.camY_ = AppData.ClampMin(this.camY_ + j, currentMap.viewY_);
						this.camY_ = AppData.ClampMax(this.camY_, specialY - this.GetGameHeight());
					}
					else
					{
						// After touch use, the first key move recentres the cursor on the camera
						// centre before stepping.
						if (touchCursorRevision_)
						{
							this.apdat_.save_.ints[1] = this.camX_ + this.GetGameWidth() / 2;
							this.apdat_.save_.ints[2] = this.camY_ + this.GetGameHeight() / 2;
							this.touchCursorRevision_ = false;
						}
						this.SetCursor(this.apdat_.save_.ints[1] + i, this.apdat_.save_.ints[2] + j);
					}
					// Any real input cancels leftover touch speed.
					this.touchCameraSpeed_.Set(0f, 0f, 0f);
				}
				// Only a changed cursor counts as movement. It resets the hide wait and adds one
				// to the CameraMove counter. Otherwise the hide wait counts down to 0.
				bool result = startCursorX != this.apdat_.save_.ints[1] || startCursorY != this.apdat_.save_.ints[2];
				if (result)
				{
					this.cursorHideWait_ = CURSOR_HIDE_WAIT;
					this.apdat_.save_.ints[(int)SaveData.INT.CameraMove]++;
				}
				else
				{
					this.cursorHideWait_ = AppData.ClampMin(this.cursorHideWait_ - 1, 0);
				}
				return result;
			}

			/// <summary>
			/// Seconds in ints[13] wrap at 86400. Each wrap settles the daily, monthly and yearly
			/// records and advances the month counter ints[10] by one. Events tied to an hour fire
			/// only when the hour reached at the end of the call is greater than the hour at the
			/// start.
			/// </summary>
			public void ProgressTime(int add, int frameCount) {
				errLine_ = 1000;
				int old = apdat_.save_.ints[13];
				int oldYear = apdat_.GetYear();
				int oldSeason = apdat_.save_.ints[9];
				int oldMonth = apdat_.save_.ints[10];
				errLine_ = 1010;
				// The while loop below runs once per full day in add, so a large add can roll over
				// several times in one call.
				apdat_.save_.ints[13] += add;
				BalanceRecordManager ins = BalanceRecordManager.GetInstance();
				while (apdat_.save_.ints[13] >= 60 * 60 * 24) {
					apdat_.save_.ints[13] -= 60 * 60 * 24;

					ins.ResetIncome(BalanceRecordPeriod.Daily);
					ins.ResetExpense(BalanceRecordPeriod.Daily);

					TrainManager.GetInstance().ResetFrame();
					ResearchManager.GetInstance().PaySalary();

					if (oldMonth == 0) {
						ins.ResetProfits();
					}
					ins.RecordProfit(oldMonth);
					// The monthly report values are taken before the monthly income and expense
					// are reset further down.
					monthlyReports_[0] = (int)ins.ComputeIncomeSubtotal(BalanceRecordPeriod.Monthly);
					monthlyReports_[1] = (int)ins.GetExpense(BalanceRecordPeriod.Monthly, BalanceRecordType.Staff);
					monthlyReports_[2] = apdat_.save_.ints[20];
					// ints[26] and ints[20] are added into the yearly totals ints[27] and
					// ints[21], then cleared for the new period.
					apdat_.save_.ints[27] += apdat_.save_.ints[26];
					apdat_.save_.ints[21] += apdat_.save_.ints[20];
					apdat_.save_.ints[20] = 0;
					apdat_.save_.ints[26] = 0;

					apdat_.save_.ints[10]++;
					ins.ResetIncome(BalanceRecordPeriod.Monthly);
					ins.ResetExpense(BalanceRecordPeriod.Monthly);
					apdat_.AddTargetCustomersMonth(1);
					foreach (RouteData it in apdat_.routeData_) {
						if (apdat_.map_.GetPlatformByRoute(it.id_) != null) {
							it.AddPeriodMonth(1);
						}
					}
					
					foreach (MapData it2 in apdat_.mapList_) {
						Property sg = apdat_.GetSysGame(it2.id_);
						sg.ints[7] = Lib.Random(75, 110);
					}
					int otherMapPaid = apdat_.TotalOtherMapLastProfits(40);
					apdat_.AddMoney(otherMapPaid);
					MissionManager miss = MissionManager.GetInstance();
					if (miss.IsChallenging() && miss.GetTodayMission().type_ == 2) {
						miss.AddValue(otherMapPaid);
					}
					// The season advances when the new month index plus one is a multiple of 3,
					// wrapping from 3 to 0. For example, when the month goes from 1 to 2, (2 + 1)
					// % 3 == 0, so ints[9] steps.
					if ((apdat_.save_.ints[10] + 1) % 3 == 0) {
						apdat_.save_.ints[9]++;
						if (apdat_.save_.ints[9] >= 4) {
							apdat_.save_.ints[9] = 0;
						}
						apdat_.ChangeSeasonChip(apdat_.save_.ints[9]);
					}
					// Reaching month 12 pushes the yearly report, fires event 74 in year 0 and
					// event 92 after that, and opens map select. It stores the year's total for
					// this map, then clears the yearly counters and per-character yearly counts.
					// Last, it adds a year and sets the month to 0.
					if (apdat_.save_.ints[10] >= 12) {
						base.Push(SubForm.CreateYearlyReport(new[] { (int)ins.ComputeIncomeSubtotal(BalanceRecordPeriod.Yearly), (int)ins.ComputeExpenseSubtotal(BalanceRecordPeriod.Yearly), (int)ins.ComputeTotal(BalanceRecordPeriod.Yearly), apdat_.save_.ints[27], apdat_.save_.ints[21], apdat_.save_.ints[28], apdat_.TotalProperty() }));
						if (apdat_.GetYear() < 1) {
							apdat_.ExecEvent(74, null, string.Empty, -1);
						} else {
							apdat_.ExecEvent(92, null, string.Empty, -1);
						}
						base.Push(SubForm.CreateMapSelect(true, false));
						apdat_.GetSysGame(apdat_.map_.GetMapData().id_).ints[6] = (int)ins.ComputeTotal(BalanceRecordPeriod.Yearly);
					

						ins.ResetIncome(BalanceRecordPeriod.Yearly);
						ins.ResetExpense(BalanceRecordPeriod.Yearly);
						apdat_.save_.ints[27] = 0;
						apdat_.save_.ints[21] = 0;
						apdat_.save_.ints[28] = 0;
						foreach (Character p in apdat_.characters_) {
							p.getDownNumYearly_ = 0;
							p.enterNumYearly_ = 0;
						}
						apdat_.AddYear(1);
						apdat_.save_.ints[10] = 0;
					}
				}
				// Compares only the month before the call with the month after it, so a rollover
				// that ends on the same index starts no report.
				if (apdat_.save_.ints[10] != oldMonth) {
					StartMonthlyReport(oldMonth);
				}
				int now = apdat_.save_.ints[13];
				int oldHour = old / 3600;
				int nowHour = now / 3600;
				if (oldHour < nowHour) {
					// These hour checks are exclusive: rent at 23, reward 1 at 15 and 22, reward 2
					// at 5, and a stock refill for every facility at 3. The checks after them run
					// independently for the same hour.
					if (nowHour == 23) {
						apdat_.CollectRent();
					} else if (nowHour == 15 || nowHour == 22) {
						apdat_.CollectReward(1);
					} else if (nowHour == 5) {
						apdat_.CollectReward(2);
					} else if (nowHour == 3) {
						foreach (Building building in apdat_.map_.facilities_) {
							building.FillStock();
						}
						PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 28, "设施库存进行补充", false, string.Empty, new object[0]);
					}
					if (nowHour == 7) {
						apdat_.UpdateCharacterDebut();
					}
					apdat_.CheckEvents();
					if (nowHour == 12 && (apdat_.GetMonth() + 1) % 3 == 0) {
						apdat_.ExecEvent(101, null, string.Empty, -1);
						base.Push(new SubForm(58));
					}
					if (nowHour == 15 && apdat_.IsMenuOpen(7)) {
						int newResearchNum = ResearchManager.GetInstance().UpdateResearchList(true);
						if (newResearchNum > 0) {
							PopupSystem.GetInstance().CreatePopup(Popup.Type.NewFindResearch, 0, string.Empty, false, string.Empty, new object[] { newResearchNum });
						}
					}
				}

				int oldMinute = old / 60 % 60;
				int nowMinute = now / 60 % 60;
				// Reward 4 fires once, when a call moves the minute forward to 23:55.
				if (nowMinute > oldMinute && nowHour == 23 && nowMinute == 55) {
					apdat_.CollectReward(4);
				}

				// Research and building item timers advance by the same add as the clock, whatever
				// happened in the rollover.
				ResearchManager.GetInstance().ProgressAllResearches(add);
				apdat_.map_.SubBuildingsItemTime(add);
				UpdateTimeZoneColor();
			}

			/// <summary>
			/// レイヤーの暗さを調整しているとこ.
			/// </summary>
			private void UpdateTimeZoneColor() {
				// lightAlpha_ starts at 255, so zone 5 keeps full light. The other zones overwrite
				// it.
				lightAlpha_ = 255;
				int zone = apdat_.GetTimeZone();
				// The four colour keys form a cycle 3 → 0 → 1 → 2 → 3. The blending zones ease
				// over 3600 seconds from 06:00, 07:00, 16:00 and 19:00, so 06:30 gives an elapsed
				// time of 1800.
				for (int i = 0; i < timeZoneColors_.Length; i++) {
					int[][] colors = TIME_ZONE_COLORS[i];
					if (zone == 0) {
						int d0T01Sec = apdat_.save_.ints[13];
						d0T01Sec -= 6 * 3600;
						int durationSec = 3600;
							
						int elapsedSec = d0T01Sec;
						int red = Graph.Easing(colors[3][0], colors[0][0], durationSec, elapsedSec, 0);
						int green = Graph.Easing(colors[3][1], colors[0][1], durationSec, elapsedSec, 0);
						int blue = Graph.Easing(colors[3][2], colors[0][2], durationSec, elapsedSec, 0);
						timeZoneColors_[i] = Color(red, green, blue, 255);

						// Zone 0 eases the light from 255 to 0, and zone 4 eases it back from 0 to
						// 255.
						lightAlpha_ = Graph.Easing(255, 0, durationSec, elapsedSec, 0);

					} else if (zone == 1) {
						int d0T02Sec = apdat_.save_.ints[13];
						d0T02Sec -= 7 * 3600;
						int durationSec = 3600;

						int elapsedSec = d0T02Sec;
												
						int red = Graph.Easing(colors[0][0], colors[1][0], durationSec, elapsedSec, 0);
						int green = Graph.Easing(colors[0][1], colors[1][1], durationSec, elapsedSec, 0);
						int blue = Graph.Easing(colors[0][2], colors[1][2], durationSec, elapsedSec, 0);
						timeZoneColors_[i] = Color(red, green, blue, 255);
						lightAlpha_ = 0;

					} else if (zone == 2) {
						timeZoneColors_[i] = Color(colors[1][0], colors[1][1], colors[1][2], 255);
						lightAlpha_ = 0;

					} else if (zone == 3) {
						int d0D5Sec = apdat_.save_.ints[13];
						d0D5Sec -= (24 - 8) * 3600;
						int durationSec = 3600;

						int elapsedSec = d0D5Sec;
						
						int red = Graph.Easing(colors[1][0], colors[2][0], durationSec, elapsedSec, 0);
						int green = Graph.Easing(colors[1][1], colors[2][1], durationSec, elapsedSec, 0);
						int blue = Graph.Easing(colors[1][2], colors[2][2], durationSec, elapsedSec, 0);
						timeZoneColors_[i] = Color(red, green, blue, 255);
						lightAlpha_ = 0;
					} else if (zone == 4) {
						int d0D6Sec = apdat_.save_.ints[13];
						d0D6Sec -= 19 * 3600;
						int durationSec = 3600;
												
						int elapsedSec = d0D6Sec;
						int red = Graph.Easing(colors[2][0], colors[3][0], durationSec, elapsedSec, 0);
						int green = Graph.Easing(colors[2][1], colors[3][1], durationSec, elapsedSec, 0);
						int blue = Graph.Easing(colors[2][2], colors[3][2], durationSec, elapsedSec, 0);
						timeZoneColors_[i] = Color(red, green, blue, 255);
						lightAlpha_ = Graph.Easing(0, 255, durationSec, elapsedSec, 0);
					} else if (zone == 5) {
						timeZoneColors_[i] = Color(colors[3][0], colors[3][1], colors[3][2], 255);
					}
				}
			}

			/// <summary>
			/// 季節ごとのbgm再生
			/// </summary>
			public void PlayBgm() {
				// Fever overrides the season. Seasons 0 and 1 share one track, and the others
				// share the other track.
				if (apdat_.game_.IsFever()) {
					apdat_.PlayBgm(1);
				} else if (apdat_.GetSeason() == 0 || apdat_.GetSeason() == 1) {
					apdat_.PlayBgm(3);
				} else {
					apdat_.PlayBgm(2);
				}
			}

			/// <summary>
			/// オーバーライドされた表示処理.
			/// </summary>
			/// <param name="g">G.</param>
			public override void Draw(Graphics g) {
				base.Draw(g);
				// Once touch 19 has started, its area grows far past the screen and gets flag 40,
				// so a drag keeps tracking outside the view.
				if (view_.CheckFirstTouch(19)) {
					GameView.AddTouch(g, 19, -1000, -1000, 2000, 2000, 0, TouchOption.Drag(1, 1).Flag(40));
				} else {
					GameView.AddTouch(g, 19, VIEW_X, VIEW_Y, VIEW_W, VIEW_H, 0, TouchOption.Drag(1, 1));
				}
				// VIEW_W and VIEW_H are updated after the touch area above, so that area uses the
				// previous frame's size.
				VIEW_W = view_.GetGameWidth() - VIEW_X;
				VIEW_H = view_.GetGameHeight() - VIEW_Y;
				errFunc_ = 2;
				errLine_ = 0;
				// The scale may exceed GetScaleMax by PINCH_SACLE_PADDING, which leaves room for
				// pinch overshoot. Anything outside that range is set back through SetScale.
				int clampedScale = AppData.Clamp(scale_, GetScaleMin(), GetScaleMax() + PINCH_SACLE_PADDING);
				if (clampedScale != scale_) {
					SetScale(clampedScale);
				}
				try {
					// errLine_ is set along the drawing path, and on an exception it is logged in
					// debug builds before the exception is rethrown.
					_draw(g);
				}
				catch (Exception e) {
					if (Config.DEBUG) {
						Log.Info("errLine = " + errLine_, null);
					}
					throw e;
				}
				// Each queued entry holds a Graphics, or null to use g, followed by six ints and a
				// TouchOption. Touches queued while drawing are registered only after all painters
				// have run, and the queue is cleared each frame.
				foreach (object[] data in touchQueue_) {
					GameView.AddTouch((data[0] == null) ? g : ((Graphics)data[0]), (int)data[1], (int)data[2], (int)data[3], (int)data[4], (int)data[5], (int)data[6], (TouchOption)data[7]);
				}
				touchQueue_.Clear();
				Shortcut.RegisterTouches();
				g.SetOrigin(0, 0);
				errFunc_ = -1;
			}

			/// <summary>
			/// Later calls paint on top. The extra drawMethods_ delegates run after the built-in
			/// layers, and debug info is drawn last.
			/// </summary>
			private void _draw(Graphics g) {
				DrawOffscreen(g);
				DrawTopBar(g);
				DrawVisibleFloorButtons(g);
				DrawMailIcon(g);
				DrawMiniMenu(g);
				DrawBuildModeButtons(g);
				DrawTutorialFrame(g);
				DrawPopup(g);
				DrawMissionFrame(g);
				DrawCustomerLevelUp(g);
				DrawFareUpPopup(g);
				DrawFeverGauge(g);
				DrawFeverButton(g);
				DrawFeverMeter(g);
				DrawParticles(g);
				foreach (DrawMethod method in drawMethods_) {
					method(g);
				}
				DrawDebugInfo(g);
			}

			private void DrawOffscreen(Graphics g) {
				// Stretches the game-sized offscreen image into the view rectangle, which matches
				// the current scale.
				g.DrawScaledImage(offscreen_.Image, VIEW_X, VIEW_Y, VIEW_W, VIEW_H,
				                  VIEW_X, VIEW_Y, GetGameWidth(), GetGameHeight());
			}

			private void DrawTopBar(Graphics g) {
				// When another form is on top, the bar is drawn 20 px higher. The pushed origin is
				// popped at the end.
				if (!apdat_.IsTopForm(this)) {
					g.PushOrigin(0, -20, false);
				}
				apdat_.DrawSebScale(g, VIEW_W, 0, apdat_.resCom_.seb[5], 0, 128, 50);
				int time = apdat_.save_.ints[13];
				int hours = time / 60 / 60;
				int minutes = time / 60 % 60;
				Matrix m = new Matrix();
				// The minute hand turns 6 per minute, a full turn per hour. The hour hand turns
				// (hours * 60 + minutes) * 6 / 12, so 3:30 gives 210 * 6 / 12 = 105.
				m.SetRotate(minutes * 6, 1.5f, 9f);
				g.PushMatrix(m);
				apdat_.DrawSebScale(g, VIEW_W - 114, 10, apdat_.resCom_.seb[57], 0, 50);
				g.PopMatrix();
				m.SetRotate((hours * 60 + minutes) * 6 / 12, 1.5f, 9f);
				g.PushMatrix(m);
				apdat_.DrawSebScale(g, VIEW_W - 114, 10, apdat_.resCom_.seb[57], 1, 50);
				g.PopMatrix();
				apdat_.DrawNumImage(g, hours + ":" + StringUtil.FormatString(string.Empty + minutes, 2, '0'), 23, VIEW_W - 76, 11, 4, false, 50);
				// Year and month are stored from 0 and shown from 1.
				apdat_.DrawNumImage(g, apdat_.GetYear() + 1, 22, VIEW_W - 50, 4, 4, false, 50);
				apdat_.DrawNumImage(g, apdat_.save_.ints[10] + 1, 22, VIEW_W - 23, 4, 4, false, 50);
				apdat_.DrawSebScale(g, VIEW_W - 1 - 15, 2, apdat_.resCom_.seb[120], apdat_.save_.ints[9], 50);
				long money = apdat_.GetMoney();
				// A negative balance is drawn with number set 121 instead of 6. The money icon
				// goes left of the width that DrawNumImage returns, so it follows the text length.
				int moneyX = money >= 0 ? 6 : 121;
				int moneyDrawX = apdat_.DrawNumImage(g, LT("<0>万", Comma(money)), moneyX, VIEW_W - 1, 22, 4, true, 50);
				apdat_.DrawSebScale(g, VIEW_W - 3 - moneyDrawX - 11, 22, apdat_.resCom_.seb[21], 0, 11, 11);
				apdat_.DrawNumImage(g, Comma(apdat_.GetPoint()), 6, VIEW_W - 51, 37, 4, false, 50);
				apdat_.DrawNumImage(g, Comma(apdat_.sysSave_.ints[16]), 6, VIEW_W - 1, 37, 4, false, 50);
				if (!apdat_.IsTopForm(this))
				{
					g.PopOrigin();
				}
			}		

			private void DrawVisibleFloorButtons(Graphics g) {
				Map map = apdat_.map_;
				int floorLength = map.floor_.Length;
				int y = VISIBLE_FLOOR_BUTTON_Y;
				// Walks floors from top to bottom and draws a toggle only for floors in state 2.
				// Each toggle is placed one step below the last, so hidden floors leave no gap.
				for (int i = floorLength - 1; i >= 0; i--) {
					if (map.GetFloorState(i) == 2) {
						DrawVisibleFloorToggleButton(g, i, VIEW_W, y);
						y += VISIBLE_FLOOR_BUTTON_STEP;
					}
				}
			}
	}
}
