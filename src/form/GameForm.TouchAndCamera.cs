/*
 * Handles touch input, camera panning and zoom, floor visibility and the switch between edit modes
 * for the game form's map view. OnTouchEvent routes each touch by component id, and sends id 19 to
 * OnTouchCamera. OnTouchCamera converts screen coordinates to map coordinates through camX_, camY_
 * and scale_, then pans, picks chips or people, or zooms depending on state_. apdat_.save_.ints[1]
 * and [2] hold the cursor in map coordinates and are shared by SetCameraPosition, GetHuman and
 * GetCurCellLocation. GetChip reads visibleFloor_, so what ChangeFloorVisible shows or hides
 * decides which chip a touch lands on.
 */
namespace form {
using System;

using java.lang;

using game;

using data;

using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.util;
using kairo.unity.ui;

using main;

using surface;

using ext.util;

using UnityEngine;
using Bririlin=kairo.unity.math.KairoMath;
using Rect=ext.util.Rect;

	public partial class GameForm : MyFormBase {

		/// <summary>
		/// Scans floors from the topmost down and returns the first selectable chip under the map
		/// point, so a chip on an upper floor wins over one below it. Each floor adds
		/// Map.GetFloorHeight(f) to y before converting to a cell, because higher floors are drawn
		/// offset. Returns null when no visible floor has a selectable chip there.
		/// </summary>
		private MapChip GetChip(int x, int y, bool ignoreViewFlag=false) {
			Map map = apdat_.maps_[0];
			for(int f=map.floor_.Length-1;f>=0;f--) {
				// Hidden floors are skipped entirely, so toggling visibleFloor_ changes what a tap
				// hits.
				if(!visibleFloor_[f]) {
					continue;
				}
				int fx = x;
				int fy = y + Map.GetFloorHeight(f);
				int[] xyi=map.GetCellLocation(fx, fy);
				int xi=xyi[0];
				int yi=xyi[1];

				if(!map.CheckDataRange(f,xi,yi)) {
					continue;
				}
				MapChip mc = map.floor_[f].mapchips_[yi][xi];
				if(mc ==null) {
					continue;
				}
				if(mc.IsEmptyChip()) {
					continue;
				}
				// Chips with flag 16384 can only be picked in build or replace state; in any other
				// state the scan looks through them to lower floors.
				if(mc.Check(16384) && state_ != STATE_BUILD && state_ != STATE_REPLACE) {
					continue;
				}

				// Above the ground floor, hide and expandable chips are passed through, except in
				// expand state when CheckView(1) is set on the chip.
				if(!ignoreViewFlag && f > map.GetGroundFloorIndex()) {
					if(mc.GetModelId() == apdat_.hideChip_ ||
					   mc.GetModelId() == apdat_.expandableChip_) {
						if(state_ == STATE_EXPAND) {
							if(!mc.CheckView(1)) {
								continue;
							}
						} else {
							continue;
						}
					}
				}
				
				// With ignoreViewFlag these chips above ground are always passed through, whatever
				// the state, so the touch reaches the floor beneath.
				if(ignoreViewFlag && f > map.GetGroundFloorIndex() &&
				   (mc.GetModelId() == apdat_.hideChip_ || mc.GetModelId() == apdat_.expandableChip_)) {
					continue;
				}
				
				return mc;
			}
			return null;
		}

		public void AppearPassenger() {
			// Spawns at most one person per call, only for hours 6 to 20 inclusive, at a randomly
			// picked appear chip. The person walks either to a ticket machine on the same land and
			// then toward a platform, or across to another appear chip, and is removed at the end
			// of the route.
			int hour = apdat_.GetHour();
			//6~21時まで
			if(hour < 6 || hour >= 21) {
				return;
			}
			Map map = apdat_.map_;
			MapChip mc = map.humanAppearChips_.Random();
			if(mc == null) {
				return;
			}
			
			Human human = apdat_.CreateHuman(map);
			if(human == null) {
				return;
			}
			int[] center=mc.GetCenter();
			// Facing comes from which map edge the spawn chip is on: left column gives 1, right
			// column 3, top row 2, anything else 0. The checks run in that order, so a corner chip
			// at xi_ 0 always gets 1.
			int dir=-1;
			
			//出現位置判定
			if(mc.xi_ == 0) {
				dir=1;
			}
			else if(mc.xi_ == map.GetWidthNum(mc.floor_)-1) {
				dir=3;
			}
			else if(mc.yi_ == 0) {
				dir=2;
			}
			else {
				dir=0;
			}
			
			human.floor_ = mc.floor_;
			human.flag_ = BitUtil.On(human.flag_, 16);
			human.SetPosition(center[0], center[1], dir);

			//切符券売機
			java.util.Vector<Building> t_branch = map.ticketMachines_.Where(
				delegate(Building b) {
				// Only ticket machines whose chip shares the spawn chip's land id qualify.
				return b.mapchip_.landId_ == mc.landId_;
			}
			);
			
			Building target = t_branch.Random();
			
			if(target == null) {
				//切符券売機がなければ
				//その人が来た場所と違う所から現れる人
				java.util.Vector<MapChip> t_branch2 = map.humanAppearChips_.Where(
						delegate( MapChip c) {
						// Only the column is compared, so an appear chip in the same column but
						// another row is also excluded.
						return c.landId_ == mc.landId_ && c.xi_ != mc.xi_;
					}
					);
				MapChip fromMc = t_branch2.Random();
				// With no other exit on the same land the person is queued for removal straight
				// away, and nothing else is queued.
				if(fromMc == null) {
					human.AddCommandRemove();
					return;
				}
				human.AddCommandMoveRoute(map.GetCellCenter(fromMc.xi_, fromMc.yi_));
				human.AddCommandRemove();
				// Bit 256 is set only on this walk-through path, never on the ticket machine path.
				human.BitOn(256);
			}
			else {
				MapChip mctarget = target.mapchip_;
				if(mctarget == null) {
					human.AddCommandRemove();
					return;
				}
				else {
					// The target is the machine building's origin chip.
					human.SetTarget(map, mctarget.floor_, mctarget.xi_, mctarget.yi_, 0);
				}
				//目的にするホームは同じ陸地の中の何れかのホーム（A新橋行 ‥A新橋行止）
				java.util.Vector<Platform> branchPl = map.GetConnectedPlatforms(mc);
				// Platforms whose Route is -1 are excluded. If none remain, the person is removed
				// even though SetTarget has already run, and platformNo_ is assigned only when a
				// platform is found.
				Platform tpl = branchPl.Where(
								delegate(Platform p) {
									return p.Route != -1;
								}
							).Random();
				
				if(tpl == null) {
					human.AddCommandRemove();
					return;
				}
				human.platformNo_ = tpl.platformNo_;
			}
		}

		public override int GetTouchValue(int type, int index) {
			// Only the upper 16 bits pick the value, and the masked type is also what base
			// receives. For example, 0x180005 becomes 0x180000 and returns 1 while the mini menu
			// is hidden.
			type = (int)(type & 0xFFFF0000);
			switch(type) {
			case 0x180000:
				return hideMiniMenu_ ? 1 : 0;
			case 0x190000:
				return miniMenuSelect_;
			case 0x1A0000:
				return platformDir_;
			}
			return base.GetTouchValue(type, index);
		}
		
		public override void SetTouchValue(int type, int value) {
			type = (int)(type & 0xFFFF0000);
			switch(type) {
			case 0x180000:
				// Zero hides the mini menu and any other value shows it. The frame counter
				// restarts either way.
				hideMiniMenu_ = value == 0;
				miniMenuFrame_ = 0;
				break;
			case 0x190000:
				miniMenuSelect_ = value;
				break;
			case 0x1A0000:
				platformDir_ = value;
				break;
			// 0x1C0000 is swallowed here and never reaches the base class.
			case 0x1C0000:
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}
		
		public override bool OnTouchEvent(TouchEvent e){
			// Returns false on the paths handled here: camera touches, the id 3 floor and platform
			// branches, and the id 5 speed-up dialog. Other ids, including 24 and 39, and the id 3
			// 0x1C0000 branch, fall through to true.
			TouchComponent c=e.component;
			int id=c.id;
			int type=e.type;
			int v=c.value;

			if(id == 19) {
				OnTouchCamera(type, v, e);
				return false;
			}
			else if(id == 3) {
				// For id 3 the upper 16 bits of the component value pick the action and the lower
				// 16 bits carry its argument.
				if((v&0xFFFF0000) == 0x170000) {
					if(type == 5) {
						apdat_.save_.ints[(int)SaveData.INT.FloorButton]++;
						// auto is false, so SetVisible fires its show or hide events for this
						// user-driven toggle.
						ChangeFloorVisible(v & 0xFFFF, false);
					}
					return false;
				}
				else if((v&0xFFFF0000) == 0x1B0000) {
					if(type == 5) {
						// The argument packs floor and area as floor*1000+area; for example 2003
						// gives floor 2 and area 3. Area numbers must therefore stay below 1000.
						int fvalue = v & 0xFFFF;
						int area = fvalue % 1000;
						int floor = fvalue/1000;
						Platform pf = apdat_.maps_[0].SearchPlatform(floor, area);
						if(pf != null) {
							delayForms_.Add(SubForm.CreateRouteSelect(pf) );
							return false;
						}
					}
					return false;
				}
				else if((v&0xFFFF0000) == 0x1C0000) {
					if(type == 2) {
						int[] args=c.option.args;
						// The option args must be exactly three values, floor, xi and yi; any
						// other length is ignored.
						if(args != null && args.Length == 3) {
							
							int floor=args[0];
							int xi=args[1];
							int yi=args[2];
	
							Map map=apdat_.maps_[0];
							MapChip mc;
							mc = map.GetMapChipAt(floor, xi, yi);
							if(mc != null) {
								PickUpPresent(mc.building_);
							}
						}
					}	
				}

			}
			else if(id == 5) {
				// Shortcut sees every id 5 event first. Only a value whose lower 16 bits are 29
				// opens the speed-up dialog, which carries the option args in arg_.
				Shortcut.OnTouchEvent(e);
				if(type == 5){
					if((v&0xFFFF) == 29) {
						dialog_=SubForm.MakeDialog("要结束工程吗?","[c"+10+"]结束", 0, "信息");
						dialog_.dialogId_ = DLGID_EXPAND_SPEED_UP;
						dialog_.arg_ = c.option.args;
						Push(dialog_);
						return false;
					}
				}
			}
			else if(id == 24){
				// The platform direction changes only in platform state, and only for an area that
				// is not last; a last area keeps the direction PlatformMode gave it.
				if(type == 2) {
					if(state_ == STATE_PLATFORM) {
						Map map=apdat_.maps_[0];
						if(!map.IsLastPlatformArea(platformArea_)){
							platformDir_ = c.value & 0xFFFF;
							map.PreviewExpandPlatform(platformArea_.id_, platformArea_.floor_, platformDir_);
						}
					}
				}
			}
			else if(id == 39) {
				if(type == 5) {
					// The lower 16 bits choose the button: 0 opens the suspend dialog and 1 pushes
					// SubForm 57.
					int value = c.value & 0xFFFF;
					//中断ボタン
					if(value == 0) {
						dialog_=SubForm.MakeDialog("要中断今天的任务吗？", "是\t否", 1, "信息");
						dialog_.dialogId_ = DLGID_MISSION_SUSPEND;
						Push(dialog_);
					}
					//コマンド
					else if(value == 1) {
						Push(new SubForm(57));
					}			
				}
			}
			return true;
		}
		
		public bool IsVisible(int floor) {
			return visibleFloor_[floor];
		}

		public void ChangeFloorVisible(int floor, bool auto=true) {
			// Refuses to hide the only visible floor, so at least one floor always stays shown
			// through this path.
			bool v = visibleFloor_[floor];
			int c = visibleFloor_.Count(true);
			if(c <= 1 && v) {
				return;
			}
			Map map = apdat_.maps_[0];
			int floorsNum = map.floor_.Length;
			int gfi = map.GetGroundFloorIndex();
			
			// g is true when any floor below the ground index is visible. For example, with gfi 2
			// and only floor 1 shown, tapping floor 3 shows floors 2 and up and hides 0 and 1.
			// With floors 2 and 3 shown, tapping 3 just hides 3.
			bool g= visibleFloor_.Count(true, 0, gfi) > 0;
			
			if(g) {
				//地下より上の範囲の表示/非表示を変えるとき
				if(floor >= gfi) {
					for(int i = 0; i < floorsNum; i++) {
						if(i < gfi) {
							SetVisible(i, false, auto);
							continue;
						}
						SetVisible(i, true, auto);
					}
				}
				//地下にあるときは他の階を隠す
				else {
					for(int i = 0; i < floorsNum; i++) {
						SetVisible(i, false, auto);
					}
					SetVisible(floor, true, auto);
				}
			}
			else {
				//地上より上の範囲の表示/非表示を変えるとき
				if(floor >= gfi) {
					SetVisible(floor, !v, auto);
				}
				else {
					for(int i = 0; i < floorsNum; i++) {
						SetVisible(i, false, auto);
					}
					SetVisible(floor, true, auto);
				}
			}
		}
		
		private void SetVisible(int floor, bool visible, bool auto) {
			// Only floors in state 2 change, so a requested show or hide on any other floor is
			// silently skipped. With auto false, event 119 fires on show and 118 on hide.
			if(apdat_.map_.GetFloorState(floor) == 2) {
				visibleFloor_[floor] = visible;
				if(!auto) {
					if(visible) {
						apdat_.ExecEvent(119);
					}
					else {
						apdat_.ExecEvent(118);
					}
				}
			}
		}

		public void SetVisibleOnlyOne(int floor) {
			// Sets the flags directly, bypassing SetVisible's floor-state check and its events.
			for(int i=0;i < visibleFloor_.Length;i++) {
				if(i == floor) {
					visibleFloor_[i] = true;
				}
				else {
					visibleFloor_[i] = false;
				}
			}		
		}

		public void OnTouchCamera(int type, int v, TouchEvent e) {
			TouchComponent c=e.component;
			int[] arr=null;
			
			// Screen offsets are scaled by 100/scale_ into map units; for example, at scale_ 200 a
			// touch at e.x 100 maps to camX_+50. VIEW_Y is taken off first because the map view
			// starts that far down the screen.
			int vx = camX_ + e.x * 100/scale_;
			int vy = camY_ + (e.y - VIEW_Y)*100/scale_;
			float dx = e.dx*100/scale_;
			float dy = e.dy*100/scale_;

			switch(type){
				// This branch clears the drag history and speed, records the press point and sets
				// buildLock_, so small jitter after the press is ignored.
				case 0:
					///////////////////////////////
					touchCameraPoint_.RemoveAllElements();
					touchCameraSpeed_.Set(0.0f, 0.0f, 0.0f);
					touchDragCamera_ = true;
					touchBuildDrag_ = false;
					cursorHideWait_ = CURSOR_HIDE_WAIT;
					buildDownX_ = e.x;
					buildDownY_ = e.y;
					isBuildTrack_ = false;
					buildLock_ = true;
					touchBuildDragFrame_ = 0;
					
					if(state_ == STATE_MAIN) {
						// In main state the cursor jumps to the touched point, so GetCursorChip
						// and GetHuman below look there.
						apdat_.save_.ints[1] = vx;
						apdat_.save_.ints[2] = vy;
						
						MapChip cursorChip = GetCursorChip();
						Human cursorHuman = GetHuman();

						// A previously focused person is dropped when the touch lands on a chip or
						// once focusWait_ has run down to zero.
						if(cursorHuman == null) {
							//前までつかんでいた人があれば
							if(focus_ != null) {
								if(cursorChip != null) {
									focus_ = null;
								}
								if(focusWait_ <= 0){
									focus_ = null;
								}
							}
						}
						else {	

							//人は一人だけしか掴めないとする
							//デバッグのときは特例
							if(focus_ != cursorHuman && Config.DEBUG && catchHumanEnable_) {
								focus_ = cursorHuman;
								focusWait_=6;
								trackingFocus_=false;
								TouchEffect fe = view_.AddEffect(TouchEffect.ID_HUMAN, 0, 0);
								fe.arg_=focus_;
							}
						}

						if(cursorChip != null) {
							touchedChip_ = cursorChip;
						}
					}
					//ここから操作モードの時
					else if(state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT) {
						touchBuildDrag_ = false;
						MapChip mc = GetChip(vx, vy, true);

						if(mc != null) {
							int xi = mc.xi_;
							int yi = mc.yi_;
							bool touchedLastRoad=false;
							
							// If the touch hits any cell of the last placed road run, by exact
							// cell or by CheckTouchCell, dragging moves the build and not the
							// camera. The stored offset leads back to the first cell; for example,
							// with the first cell at (5,5) and (7,5) touched, the offset is
							// (-2,0).
							int[][] lastCell=GetBuildRoadLastLocation();
							
							if(lastCell != null) {
								//一連の道のマスの中のどれかをクリックしてたらOKにしよう
								foreach(int[] last in lastCell) {
									//前回置かれた座標
									if((xi == last[0] && yi == last[1]) ||
										CheckTouchCell(last[2], last[0], last[1], vx, vy)) {
										touchedLastRoad = true;
										//オフセット保存
										touchOffsetXi_ = lastCell[0][0] - last[0];
										touchOffsetYi_ = lastCell[0][1] - last[1];
										break;
									}
								}
							}
							if(touchedLastRoad) {
								touchBuildDrag_ = true;
								touchDragCamera_ = false;
							}
						}
					}
					///////////////////////////////
					break;
				// Movement is ignored until the finger leaves a 3 pixel box around the press point
				// on either axis. After that it stays unlocked until the next press.
				case 8:
					//マルチタッチしないようにする
					///////////////////////////////
					if(Input.touchCount >= 2) {
						break;
					}
					///////////////////////////////
					//最初は移動しない
					if(buildLock_ &&
						JMath.Abs(buildDownX_ - e.x) < 4 &&
						JMath.Abs(buildDownY_ - e.y) < 4 ) {
						break;
					}
					buildLock_ = false;
					///////////////////////////////
					
					if(touchDragCamera_) {
						///////////////////////////////
						if(touchCursorRevision_) {
							// After a tap or a build drag, the cursor is first recentred on the
							// view before a camera drag resumes.
							SetCursor(camX_ + GetGameWidth()/2, camY_ + GetGameHeight()/2);
							touchCursorRevision_ = false;
						}
						
						//skipフラグ
						if(dx*dx+dy*dy > 625) {
							touchSkip_=true;
						}
						
						///////////////////////////////
						cursorHideWait_ = 0;
						
						// In the edit states a drag moves the cursor from its saved position
						// instead of moving the camera.
						if(state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT) {
							SetCursor(apdat_.save_.ints[1]-(int)dx, apdat_.save_.ints[2]-(int)dy);
						}
						else {
							SetCameraPosition(camX_ - (int)dx, camY_ - (int)dy);
						}
						//////////////////////////////
					}

					// During a build drag the cursor follows the finger directly, and a recentre
					// is requested for the next camera drag.
					if(touchBuildDrag_) {
						apdat_.save_.ints[1] = vx;
						apdat_.save_.ints[2] = vy;
						touchCursorRevision_ = true;
					}

					if(state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_DESTRUCT || state_ == STATE_EXPAND || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT) {
						cursorHideWait_ = CURSOR_HIDE_WAIT;
					}
					
					arr=null;
					// Keeps the last 5 deltas newest first. Once the list is full, the oldest
					// array is reused, refilled and moved to the front, so no new arrays are
					// allocated.
					if(touchCameraPoint_.Size() < 5) {
						arr = new int[]{((int)dx   ),((int)dy   )};
					}
					else {
						arr = touchCameraPoint_.LastElement();
						arr[0] = (int)dx;
						arr[1] = (int)dy;
						touchCameraPoint_.RemoveElementAt(touchCameraPoint_.Size()-1);
					}
					
					touchCameraPoint_.InsertElementAt(arr, 0);
					
					break;
				// Acts only when no drag delta was recorded, that is, when the finger never left
				// the lock box.
				case 5:
					//つかむ
					if(touchCameraPoint_.Size() == 0) {
						//ここから普通のときにつかめる
						if(state_ == STATE_MAIN) {
							if(focus_ != null) {
								if(trackingFocus_) {
									int mx = camX_ + e.x * 100/scale_;
									int my = camY_ + (e.y - VIEW_Y)*100/scale_;
									int w1=26;
									int h1=38;
									
									// Hit box above the tracked passenger's head,
									// 26 wide and 38 high, standing for
									// the info button.
									if(Bririlin.CheckHitPointRect(mx, my, (int)focus_.x_-w1/2, (int)(focus_.y_-h1-focus_.GetHeight()), w1, h1)) {

										canvas_.KeyClick(0x100000);
									}
								}
								//掴みデバッグ
								else {
									apdat_.save_.ints[1] = camX_ + GetGameWidth()/2;
									apdat_.save_.ints[2] = camY_ + GetGameHeight()/2;
									StartCatch(focus_);
									
									// Bit 1 of save int 7 is set the first time a grab starts and
									// is left alone afterwards.
									if(!BitUtil.Check(apdat_.save_.ints[7], 1)) {
										apdat_.save_.ints[7] |= 1;
									}
								}
							}
							//カーソル位置で建物情報
							else {
								canvas_.KeyClick(0x100000);
							}
						}
						if(touchBuildDrag_) {
							canvas_.KeyClick(0x100000);

							MapChip cursorChip = GetCursorChip(true);
							if(state_ == STATE_BUILD || state_ == STATE_REPLACE) {

								if(cursorChip != null) {
									
									TouchEffect ef = view_.AddEffect(TouchEffect.ID_MAPCHIP, 0, 0);
									
									// Effect args are laid out as xi, yi, build number, floor,
									// build direction and model height.
									ef.arg_=new int[]{cursorChip.xi_, cursorChip.yi_, buildNo_, cursorChip.floor_, buildDir_, cursorChip.GetModel().height_};
								}
							}
						}
						else if(state_ == STATE_DESTRUCT || state_ == STATE_CHIP_SELECT) {
							//マウスポイントのチップを掴む
							int vx2 = camX_ + e.x * 100/scale_;
							int vy2 = camY_ + (e.y - VIEW_Y)*100/scale_;
							// Destruct and chip-select look through hide and expandable chips,
							// recentre the cursor on the view and start the grab on the chip.
							MapChip chip = GetChip(vx2, vy2, true);
							if(chip != null) {
								apdat_.save_.ints[1] = camX_ + GetGameWidth()/2;
								apdat_.save_.ints[2] = camY_ + GetGameHeight()/2;
								StartCatch2(chip);
							}
						}
						else if(state_ == STATE_EXPAND) {
							//マウスポイントのチップを掴む
							int vx2 = camX_ + e.x * 100/scale_;
							int vy2 = camY_ + (e.y - VIEW_Y)*100/scale_;
							// Expand passes false, so hide and expandable chips above ground are
							// pickable only when their view flag allows it.
							MapChip chip = GetChip(vx2, vy2, false);
							if(chip != null) {
								Map map = chip.map_;
								int id = chip.GetModelId();
								// Acts only on chips inside an expandable area whose floor state
								// is not 0.
								if(map.IsExpandableArea(chip.expandableAreaId_, chip.floor_) && map.GetFloorState(chip.floor_) != 0) {
									//場所の拡張
									if(expandMode_ == EXPAND_MODE_EXPAND && id.IsAny(apdat_.hideChip_, 54)) {
										
										// In expand mode, a platform owning the rect is tried
										// first, then a floor area. The camera move is pushed
										// before the dialog so it runs first.
										Platform pl=map.LookUpPlatformInExpandableRect(chip);
										if(pl != null) {
											//ダイアログ生成前にカメラを移動する
											Rect rect = pl.GetExpandableRect(chip.xi_, chip.yi_);
											// The rect is shifted by one less than its size and
											// keeps its size; for example, (4,6,3,2) becomes
											// (6,7,3,2), and its centre is used for the camera
											// target.
											Rect rect2=new Rect(rect.x + rect.width-1, rect.y + rect.height-1, rect.width, rect.height);
											
											int[] pos=map.GetAreaCenter(pl.floor_, rect2);
											
											Push(SubForm.CreateCameraMove(pos[0], pos[1]) );
											
											dialog_=MakeExpandPlatformDialog(pl, chip);
											Push(dialog_);
										}
										else {
											ExpandableArea ea = map.LookUpFloorAreaInExpandableRect(chip);
											if(ea != null) {
												Rect rect = ea.GetExpandableRect(chip.xi_, chip.yi_);
												Rect rect2=new Rect(rect.x + rect.width-1, rect.y + rect.height-1, rect.width, rect.height);

												int[] pos=map.GetAreaCenter(ea.floor_, rect2);
												
												Push(SubForm.CreateCameraMove(pos[0], pos[1]) );
												
												dialog_=MakeExpandFloorAreaDialog(ea, chip);
												Push(dialog_);
											}
										}
										
									}
									else if(expandMode_ == EXPAND_MODE_ADD_AREA && id == apdat_.expandableChip_) {
										apdat_.save_.ints[1] = camX_ + GetGameWidth()/2;
										apdat_.save_.ints[2] = camY_ + GetGameHeight()/2;
										
										// In add-area mode the camera centres on the searched area
										// before the expand form opens.
										Area rect2 = map.SearchExpandableArea(chip.expandableAreaId_, chip.floor_);
										int[] pos=map.GetAreaCenter(rect2.floor_, rect2.rect_);
										Push(SubForm.CreateCameraMove(pos[0], pos[1]) );
	
										Push(SubForm.CreateExpand(chip));
									}
								}
							}
						}
						// Set after any tap with no drag, so the next drag recentres the cursor
						// first.
						touchCursorRevision_ = true;
					}
					break;
				case 1:
					if(touchCameraPoint_.Size() > 0) {

						if(touchDragCamera_) {
							int[] first = touchCameraPoint_.FirstElement();
							// The fling speed is the current delta minus the newest stored one;
							// for example, dx 12 against a stored 8 gives an x speed of 4. The y
							// delta goes into the vector's z slot, and the fractional carry is
							// reset.
							touchCameraSpeed_.Set((int)dx-first[0],0.0f,(int)dy-first[1]);
							touchCameraDecimal_.Set(0.0f, 0.0f, 0.0f);
						}
					}
					touchDragCamera_ = false;
					if(isPinch_) {
						isPinch_ = false;
					}
					break;

				case 12:
					touchBuildDrag_ = false;
					// The pinch value may run up to PINCH_SACLE_PADDING past the maximum. Values
					// above 100 are pulled down by 40 but not below 100, which leaves a sticky
					// band at 100; for example, 130 gives 100 and 170 gives 130.
					pinchScaleValue_ = AppData.Clamp(pinchScaleValue_ + e.pinch, GetScaleMin(), GetScaleMax()+PINCH_SACLE_PADDING);
					int sv = pinchScaleValue_;
					if(sv > 100) {
						sv = AppData.ClampMin(sv-40, 100);
					}
					
					SetScale(sv);

					touchDragCamera_ = false;
					isPinch_ = true;
					pinchScaleFrame_ = 0;
						
					break;
			}
		}
		
		public void SetCameraPosition(int x, int y) {
			Map map = apdat_.maps_[0];
			int maxViewX = map.viewX_ + map.viewW_;
			int maxViewY = map.viewY_ + map.viewH_;
			// Keeps the view inside the map's view rect. Y is clamped to the minimum and then to
			// the maximum, so the maximum wins when the map is shorter than the view. The cursor
			// is then reset to the view centre.
			camX_ = AppData.Clamp(x, map.viewX_, maxViewX-GetGameWidth());
			camY_ = AppData.ClampMin(y, map.viewY_);
			camY_ = AppData.ClampMax(camY_, maxViewY-GetGameHeight());
			apdat_.save_.ints[(int)SaveData.INT.CameraMove]++;
			
			apdat_.save_.ints[1] = camX_ + GetGameWidth()/2;
			apdat_.save_.ints[2] = camY_ + GetGameHeight()/2;

		}
		
		private int[] GetScaleRange() {
			// Returns one shared array that is refilled on each call, so callers must read it
			// before calling again.
			getScaleRange_tmp[0] = GetScaleMin();
			getScaleRange_tmp[1] = GetScaleMax();
			return getScaleRange_tmp;
		}
		
		private void SetScale(int scale) {
			int[] range=GetScaleRange();
			scale = AppData.Clamp(scale, range[0], range[1]);
			if(scale == scale_) {
				return;
			}

			// Zooming keeps the view centre fixed. For example, a width of 400 at scale 100
			// shrinks to 200 at scale 200, and camX_ moves by +100.
			int ow = GetGameWidth();
			int oh = GetGameHeight();
			
			scale_=scale;
			//カメラの位置を調整する
			SetCameraPosition(camX_-(GetGameWidth()-ow)/2, camY_-(GetGameHeight()-oh)/2);
			ResetOffscreen();
		}
		
		
		private int GetScaleMin() {
			// Wide screens use the map's minimum, or 75 with no map loaded; narrow screens use
			// 50 in the editor or with no map.
			if(view_.GetGameWidth() > 240) {
				if(apdat_.map_ == null) {
					return 75;
				}
				return apdat_.map_.GetMapData().pinchScaleMin_;
			}
			if(Config.UNITY_EDITOR) {
				return 50;
			}
			if(apdat_.map_ == null) {
				return 50;
			}
			return apdat_.map_.GetMapData().pinchScaleMin_;
		}
		
		private int GetScaleMax() {
			return 200;
		}
		
		public int GetGameWidth() {
			// Visible map width in map units; doubling scale_ halves it.
			return (view_.GetGameWidth() - VIEW_X) * 100/scale_;
		}
		
		public int GetGameHeight() {
			return (view_.GetGameHeight() - VIEW_Y) * 100/scale_;
		}

		internal Human GetHuman() {
			return GetHuman(apdat_.save_.ints[1], apdat_.save_.ints[2]);
		}
		
		internal Human GetHuman(int x, int y) {
			return GetHuman(x, y, 6, 6);
		}
		
		internal Human GetHuman(int x, int y, int px, int py) {
			// Default padding 6 gives a 22 by 34 box over the person, offset up by GetHeight.
			// Inequalities are strict, so edge points miss. Among visible hits, the one nearest a
			// point 15 units above the feet wins.
			int length = 16 + px;
			int height = 28 + py;
			Human catchHuman=null;
			int catchDist=int.MaxValue;
			Map map = apdat_.maps_[0];

			foreach(Human l_human in map.allHumans_) {
				int fx = (int)l_human.x_-length/2;
				int fy = (int)l_human.y_-l_human.GetHeight() - height;
		
				bool t_hit = (fx < x ) && (x < fx+length) && (fy < y ) && (y < fy+ height);
				if(t_hit && l_human.Visible()) {
					//判定距離チェック
					int cx=(int)(l_human.x_ - x);
					int cy=(int)(l_human.y_-15 - y);
					int d=cx*cx+cy*cy;

					if(d < catchDist) {
						catchHuman=l_human;
						catchDist=d;
					}
				}
			}
			return catchHuman;
		}
		
		//カーソルが当たっているマス
		private int[] GetCurCellLocation() {
			// Returns a shared buffer that the next call overwrites.
			int[] p=GetCellLocation(apdat_.save_.ints[1], apdat_.save_.ints[2]);
			getCurCellLocation_tmp[0] = p[0];
			getCurCellLocation_tmp[1] = p[1];
			return getCurCellLocation_tmp;
		}
		
		//階の高さを考慮して判定する
		private int[] GetCellLocation(int x, int y) {
			// Tries floors top down, converting with each floor's height, and accepts a floor when
			// a CHECK neighbour is inside a lot there and the unshifted cell differs from the
			// shifted one. If no floor qualifies, the cell from the floor 0 pass is returned in a
			// shared buffer.
			Map map = apdat_.maps_[0];

			int[] p=apdat_.GetCellLocation(x, y -  Map.GetFloorHeight(0));
			int xi=p[0];
			int yi=p[1];
			bool found=false;
			
			for(int i=map.floor_.Length-1;i>=0 && !found;i--) {
				 p=apdat_.GetCellLocation(x, y -  Map.GetFloorHeight(i));
				 xi=p[0];
				 yi=p[1];

				for(int j=0;j < CHECK.Length;j++) {
					int fx = xi + CHECK[j][0];
					int fy = yi + CHECK[j][1];
					//エリアの中の座標あり
					if(map.CheckLot(i, fx, fy)) {
						p=apdat_.GetCellLocation(x, y);
						if(p[0] != xi || p[1] != yi) {
							xi = p[0];
							yi = p[1];
							found = true;
							break;
						}
					}
				}
			}
			getCellLocation_tmp[0] = xi;
			getCellLocation_tmp[1] = yi;
			return getCellLocation_tmp;
		}
		
		//建設モード
		public bool BuildMode(int no) {
			// Resets build tracking and starts facing direction 2. A chip with flag 8192 whose
			// sprite has fewer than 4 frames starts at direction 0, and the method always returns
			// true.
			ChipModel cm = apdat_.chipModels_[no];
			buildNo_ = no;
			ChangeState(STATE_BUILD);
			buildBlinkWait_ = 0;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_=null;
			buildTouchFrame_=0;
			isBuildTrack_ = false;
			buildDir_ = 2;
				
			//四方向にしか続かないチップの場合
			if(cm.Check(8192)) {
				Seb seb = apdat_.resChip_.seb[cm.seb_];
				if(seb.GetMaxFrame() < 4){
					buildDir_ = 0;
				}
			}

			return true;
		}
		
		//取り壊しモード
		public bool DestructMode() {
			// Clears any focused or grabbed person so touches in destruct state act only on chips.
			ChangeState(STATE_DESTRUCT);

			focus_ = null;
			trackingFocus_ = false;
			catchHuman_=null;

			return true;
		}
		
		//増設モード
		public void ExpandMode(int mode) {
			ChangeState(STATE_EXPAND);
			// expandMode_ is what the tap handler reads to choose between expanding and adding an
			// area.
			expandMode_ = mode;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_=null;
		}
	
		//ホーム方向指定モード
		public void  PlatformMode(int areaId, int floor, bool addFloor) {
			// For an underground floor, all other floors are hidden first. The target floor is
			// then shown directly, bypassing SetVisible's floor-state check. The last area faces 0
			// and others face 2, and the cursor is placed 60 right of and 73 above the area's
			// origin chip.
			ChangeState(STATE_PLATFORM);
			platformAddFloor_ = addFloor;
			Map map = apdat_.maps_[0];
			int gfi = map.GetGroundFloorIndex();
			if(floor < gfi) {
				for(int i=0, len=map.floor_.Length;i < len;i++) {
					visibleFloor_[i]=false;
				}
			}
			visibleFloor_[floor] = true;
			
			platformArea_ = map.SearchExpandableArea(areaId, floor);
			//地域末端のホームは背を向ける
			bool isLastPlatformArea=map.IsLastPlatformArea(platformArea_);
			platformDir_ = isLastPlatformArea ? 0 : 2;
			if(platformArea_ != null) {
				MapChip[][] mc = map.floor_[platformArea_.floor_].mapchips_;
				MapChip tmpmc=mc[platformArea_.rect_.y][platformArea_.rect_.x];

				SetCursor(tmpmc.drawX_ + 30 + 30,  tmpmc.drawY_ - 15 - 58);
				map.PreviewExpandPlatform(platformArea_.id_, floor, platformDir_);

			}
			PopupSystem ps = PopupSystem.GetInstance();
			//地域末端のホームであることを話す
			if(isLastPlatformArea) {
				ps.CreatePopup(Popup.Type.Assist, 28, "设定为背对着车站。", true, string.Empty, new object[0]);
			}
			else {
				ps.CreatePopup(Popup.Type.Assist, 28, "把你的站点设定在哪个方向？", true, string.Empty, new object[0]);
			}
		}
		
		//入換モード
		public bool ReplaceMode(MapChip chip) {
			// Direction comes from the chip's frame. Chips of type 6 use two frames per direction,
			// so the frame is halved; for example, frame 5 gives direction 2.
			ChipModel cm = chip.GetModel();
			buildNo_ = cm.id_;
			replaceBuilding_=chip.building_;
			ChangeState(STATE_REPLACE);
			buildBlinkWait_ = 0;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_=null;
			buildTouchFrame_=0;
			isBuildTrack_ = false;
			buildDir_=chip.GetFrame();
			//陸橋
			if(cm.type_ == 6) {
				buildDir_ = chip.GetFrame() / 2;
			}

			return true;
		}
		
		public void ChipSelectMode(ItemData item) {
			item_ = item;
			ChangeState(STATE_CHIP_SELECT);
		}

		/// <summary>
		/// Returns true when a neighbour belongs to a type 6 structure whose front faces this chip.
		/// The origin chip's frame halved gives its direction. An even frame matches the neighbour
		/// two steps away, as in frame 4, direction 2, neighbour 0; an odd frame matches the
		/// neighbour equal to the direction.
		/// </summary>
		private bool IsOverlapStairFront(MapChip chip) {
			for(int j=0;j < 4;j++) {
				MapChip neighbor=chip.map_.GetNeighborChip(chip, j);
				if(neighbor == null) {
					continue;
				}
				
				if(neighbor.GetModelType() != 6) {
					continue;
				}
				//原点の建造物を調べる
				neighbor = neighbor.building_.mapchip_;
				int frame=neighbor.GetFrame();
				int dir=frame/2;
				if(frame % 2 == 0) {
					//陸橋から見た方向
					if((j == 0 && dir == 2) || (j == 1 && dir == 3) || (j == 2 && dir == 0) || (j == 3 && dir == 1)) {
						return true;
					}
				}
				else {
					if(j == dir) {
						return true;
					}
				}
				
			}	 
			return false;
		}

		/// <summary>
		/// area holds xi, yi, width and height, and both this floor and the one above must exist.
		/// Blocking a stair front or a type 2 chip with a nonzero frame rejects the spot. All-4096
		/// chips on both floors accept it, and all type 8 on both floors rejects it.
		/// </summary>
		private bool IsBuildElevatorPossible(int floor, int[] area) {
			Map map = apdat_.maps_[0];
			if(floor + 1 >= map.GetFloorsNum()) {
				return false;
			}
			
			int xi = area[0];
			int yi = area[1];
			int width = area[2];
			int height = area[3];
			
			//上下どちらの階も陸橋の正面をふさがないこと
			if(!CheckMapChips(floor, xi, yi, width, height, c => !IsOverlapStairFront(c)) ||
			   !CheckMapChips(floor + 1, xi, yi, width, height, c => !IsOverlapStairFront(c))) {
				return false;
			}
			
			if(CheckMapChipsAny(floor, xi, yi, width, height, c => c.GetModelType() == 2 && c.GetFrame() != 0) ||
			   CheckMapChipsAny(floor + 1, xi, yi, width, height, c => c.GetModelType() == 2 && c.GetFrame() != 0)) {
				return false;
			}
			
			if(CheckMapChips(floor, xi, yi, width, height, c => c.Check(4096))) {
				if(CheckMapChips(floor + 1, xi, yi, width, height, c => c.Check(4096))) {
					return true;
				}
			}
			
			if(CheckMapChips(floor, xi, yi, width, height, c => c.GetModelType() == 8)) {
				if(CheckMapChips(floor + 1, xi, yi, width, height, c => c.GetModelType() == 8)) {
					return false;
				}
			}
			
			MapChip[][] lowerChips = map.floor_[floor].mapchips_;
			MapChip[][] upperChips = map.floor_[floor + 1].mapchips_;
			MapChip lower = lowerChips[yi][xi];
			MapChip upper = upperChips[yi][xi];
			Building lowerBuilding = lower.building_;
			Building upperBuilding = upper.building_;
			ChipModel lowerModel = lowerBuilding != null ? lowerBuilding.model_ : null;
			ChipModel upperModel = upperBuilding != null ? upperBuilding.model_ : null;
			
			// Otherwise the spot is accepted only when one floor's chip at (xi,yi) belongs to a
			// type 8 building facing buildDir_ at its origin and the other floor is all 4096.
			if(lowerModel != null && lowerModel.type_ == 8 && lower.GetFrame() == buildDir_) {
				MapChip parent = lower.GetParent();
				if(lowerBuilding != null && lowerBuilding.mapchip_ == parent) {
					if(CheckMapChips(floor + 1, xi, yi, width, height, c => c.Check(4096))) {
						return true;
					}
				}
			}
			else if(upperModel != null && upperModel.type_ == 8 && upper.GetFrame() == buildDir_ &&
					upperBuilding != null && upperBuilding.mapchip_ == upper) {
				if(CheckMapChips(floor, xi, yi, width, height, c => c.Check(4096))) {
					return true;
				}
			}
			return false;
		}
		
		private bool IsBuildPossible(int modelId, int floor, int[] area) {
			ChipModel cm = apdat_.chipModels_[modelId];
			Map map = apdat_.maps_[0];
			
			int xi = area[0];
			int yi = area[1];
			int width = area[2];
			int height = area[3];
			
			// The footprint extends back from (xi,yi); for example, 2 by 2 at (5,5) checks (5,5),
			// (4,5), (5,4) and (4,4). Any cell outside a lot, or one that IsBuildPossibleOn
			// refuses, fails the whole area.
			for(int i = 0, hi = height;i<hi;i++) {
				for(int j=0, wi=width;j<wi;j++) {
					int mx = xi - j;
					int my = yi - i;
					if(!map.CheckLot(floor, mx, my)) {
						return false;
					}
					MapChip mc = map.GetMapChipAt(floor, mx, my);
					if(!IsBuildPossibleOn(mc, modelId, area, buildDir_)) {
						return false;
					}
				}
			}
			return true;
		}

	}
}
