/*
 * Draws the map overlays for the game form and fills the z-sort list for map 0's scene. In expand
 * state, expandable areas, platform sides and floor-area sides get a bobbing marker, a floor label
 * and a price tag. Construction areas get a progress meter and a touch button, and platform state
 * gets a two-way direction picker. Touch regions are queued through AddTouch, which converts them
 * by the form's zoom and the view's scale ratio. MakeZObjects swaps VIEW_W/VIEW_H to the game size
 * while it queues map chips, elevator cars, humans and manager output, then restores them.
 */
using System;
using data;
using kairo.common.cfg;
using cfg;
using game;
using main;
using ext.util;
using java.io;
using java.util;
using kairo.unity.ui;
using kairo.unity.graphics;
using kairo.unity.math;
using kairo.unity.surface;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Runs only in add-area expand mode and only for map 0; areas on hidden floors are
		/// skipped.
		/// </summary>
		private void DrawExpandableAreas(Graphics g, int offX, int offY) {
			if (state_ != STATE_EXPAND || expandMode_ != EXPAND_MODE_ADD_AREA) {
				return;
			}

			Map map = apdat_.maps_[0];

			foreach (Area area in map.expandableAreas_) {
				if (!visibleFloor_[area.floor_]) {
					continue;
				}

				Floor floor = map.floor_[area.floor_];
				
				// Only areas whose id is below the floor's openedAreasNum_ get a marker.
				if (area.id_ >= floor.openedAreasNum_) {
					continue;
				}

				int[] center = map.GetAreaCenter(area.floor_, area.rect_);
				int scx = center[0] + offX;
				int scy = center[1] + offY;

				// Culls against a 66x73 box that starts 33 left of and 55 above the marker center.
				if (!KairoMath.CheckHitRect(scx - 33, scy - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) {
					continue;
				}

				apdat_.resGame_.DrawSeb(g, scx, scy, 5);
				// loopCounter_ / 10 % 2 is 0 for counts 0-9 and 1 for 10-19, so marker and label
				// bob one pixel every ten frames.
				apdat_.resGame_.DrawSebAnchor(g, scx + 1, scy - 24 + loopCounter_ / 10 % 2, 6, 1, 66);

				DrawFloorLabel(g, floor.floorNo_, scx, scy - 56 + loopCounter_ / 10 % 2);

				string moneyStr = LT("<0>万", Comma(map.GetAddAreaCost()));
				
				// The price is drawn with number image set 26 when CheckMoney passes for the cost,
				// else with set 112.
				int tid = apdat_.CheckMoney(map.GetAddAreaCost())?26:112;
				// The tag is 16 pixels wider than the text and its background starts at scx - w /
				// 2; for a 40-pixel text, w is 56 and the tag spans scx-28 to scx+28.
				int w = 16 + apdat_.GetNumImageWidth(moneyStr, tid, 100);
				apdat_.resCom_.DrawSeb(g, scx - w / 2, scy + 3, 34);
				apdat_.DrawNumImage(g, moneyStr, tid, scx + w / 2, scy + 5, 4);
			}
		}

		/// <summary>
		/// Runs only in EXPAND_MODE_EXPAND; checks four directions per platform and skips sides
		/// with an empty rect.
		/// </summary>
		private void DrawPlatformExpandableAreas(Graphics g, int offX, int offY) {
			if (state_ != STATE_EXPAND || expandMode_ != EXPAND_MODE_EXPAND) {
				return;
			}

			Map map = apdat_.maps_[0];

			foreach (Platform platform in map.platforms_) {
				if (!visibleFloor_[platform.floor_]) {
					continue;
				}
				for (int dir = 0; dir < 4; ++dir) {
					Rect exrect = platform.expandableRects_[dir];
					if (exrect.width <= 0 || exrect.height <= 0) {
						continue;
					}

					//すでに作成中の線路があったら表示しない
					if (map.SearchConstructArea(0, platform.floor_, platform.areaId_, dir) != null) {
						continue;
					}

					// Moves the rect origin to exrect's bottom-right cell, keeping the size;
					// exrect at (4,2) sized 3x2 becomes origin (6,3).
					Rect r = new Rect(exrect.x + exrect.width - 1, exrect.y + exrect.height - 1, exrect.width, exrect.height);
					int[] center = map.GetAreaCenter(platform.floor_, r);
					int scx = center[0] + offX;
					int scy = center[1] + offY;

					if (!KairoMath.CheckHitRect(scx - 33, scy - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) {
						continue;
					}

					apdat_.resGame_.DrawSeb(g, scx, scy, 5);
					apdat_.resGame_.DrawSebAnchor(g, scx + 1, scy - 24 + loopCounter_ / 10 % 2, 6, 0, 66);

					DrawFloorLabel(g, platform.floor_, scx, scy - 56 + loopCounter_ / 10 % 2);

					string moneyStr = LT("<0>万", Comma(map.GetExpandCost()));
					int tid = apdat_.CheckMoney(map.GetExpandCost()) ? 26 : 112;
					int w = 16 + apdat_.GetNumImageWidth(moneyStr, tid, 100);
					apdat_.resCom_.DrawSeb(g, scx - w/2, scy + 3, 34);
					apdat_.DrawNumImage(g, moneyStr, tid, scx + w/2, scy + 5, 4);

				}
			}
		}

		/// <summary>
		/// Same as the platform version, but over floorAreas_ and with area type 1 in
		/// SearchConstructArea.
		/// </summary>
		private void DrawFloorExpandableAreas(Graphics g, int offX, int offY) {
			if (state_ != STATE_EXPAND || expandMode_ != EXPAND_MODE_EXPAND) {
				return;
			}

			Map map = apdat_.maps_[0];

			foreach (ExpandableArea floorArea in map.floorAreas_) {
				if (!visibleFloor_[floorArea.floor_]) {
					continue;
				}
				for (int dir = 0; dir < 4; ++dir) {
					Rect exrect = floorArea.expandableRects_[dir];
					if (exrect.width <= 0 || exrect.height <= 0) {
						continue;
					}

					//すでに作成中の線路があったら表示しない
					if (map.SearchConstructArea(1, floorArea.floor_, floorArea.areaId_, dir) != null) {
						continue;
					}

					Rect r = new Rect(exrect.x + exrect.width - 1, exrect.y + exrect.height - 1, exrect.width, exrect.height);
					int[] center = map.GetAreaCenter(floorArea.floor_, r);
					int scx = center[0] + offX;
					int scy = center[1] + offY;

					if (!KairoMath.CheckHitRect(scx - 33, scy - 55, 66, 73, 0, 0, VIEW_W, VIEW_H)) {
						continue;
					}

					apdat_.resGame_.DrawSeb(g, scx, scy, 5);
					apdat_.resGame_.DrawSebAnchor(g, scx + 1, scy - 24 + loopCounter_ / 10 % 2, 6, 0, 66);
					DrawFloorLabel(g, floorArea.floor_, scx, scy - 56 + loopCounter_/10%2);

					string moneyStr = LT("<0>万", Comma(map.GetExpandCost()));

					int tid = apdat_.CheckMoney(map.GetExpandCost()) ? 26 : 112;
					int w = 16 + apdat_.GetNumImageWidth(moneyStr, tid, 100);
					apdat_.resCom_.DrawSeb(g, scx - w / 2, scy + 3, 34);
					apdat_.DrawNumImage(g, moneyStr, tid, scx + w / 2, scy + 5, 4);

				}
			}
		}

		/// <summary>
		/// No state check: every construction area on a visible floor gets its meter and button in
		/// any state.
		/// </summary>
		private void DrawExpandConstructGauge(Graphics g, int offX, int offY) {
			Map map = apdat_.maps_[0];

			foreach (ConstructArea area in map.constructAreas_) {
				if (!visibleFloor_[area.floor_]) {
					continue;
				}
				Floor floor = map.floor_[area.floor_];

				int[] center = map.GetAreaCenter(area.floor_, area.rect_.ToDownRightAnchor());
				int scx = center[0] - 21 + offX;
				int scy = center[1] - 21 + offY;

				if (!KairoMath.CheckHitRect(scx, scy, 42, 7, 0, 0, VIEW_W, VIEW_H)) {
					continue;
				}
				// Integer percent of 2000 frames; frame_ 500 gives 25. Nothing here clamps it to
				// 100.
				int rate = area.frame_ * 100 / 2000;
				apdat_.DrawHorizontalMeter(g, apdat_.resGame_, 38, scx, scy, rate);
				
				int ax = center[0] + offX;
				int ay = center[1] - 51 + offY;
				apdat_.resGame_.DrawSebAnchor(g, ax, ay, 13, 6, 2);

				int[] tmp = new int[] { area.areaType_, area.floor_, area.areaId_, area.dir_ };
				// The area's type, floor, id and direction ride in the touch option so the handler
				// can find this construction, with a margin of 20 on each side.
				AddTouch(g, 5, ax-11, ay, 24, 24, 65565, TouchOption.Create(tmp).Margin(20,20,20,20));
			}
		}

		/// <summary>
		/// Offers two choices placed relative to platformArea_'s rect: one cell right of the
		/// origin, and one cell right of the row height-1 above it.
		/// </summary>
		private void DrawPlatformDirSelection(Graphics g, int offX, int offY) {
			if (state_ != STATE_PLATFORM) {
				return;
			}

			int[][] pos= {new int[] {1, 0}, new int[] {1, -(platformArea_.rect_.height-1)}};
			int[] dirValues = new int[] { 2,0};
			string[] dirStrs = new string[] { "向正面", "向后面"};
			Map map = apdat_.maps_[0];
			for(int i=0;i<pos.Length;++i){
				// The choice with direction 2 is left out when map.IsLastPlatformArea is true for
				// this area.
				if(map.IsLastPlatformArea(platformArea_) && dirValues[i] == 2) {
					continue;
				}
				// Choices with no map chip at their spot are skipped.
				MapChip mapChip = map.GetMapChipAt(platformArea_.floor_, platformArea_.rect_.x + pos[i][0], platformArea_.rect_.y + pos[i][1]);
				
				if(mapChip==null){
					continue;
				}
				int scx = mapChip.drawX_ + offX;
				int scy = mapChip.drawY_ + offY;
				apdat_.resGame_.DrawSeb(g, scx, scy, 0, 1);

				bool isDisabled = false;
				// A choice is dimmed when platformDir_ holds the other choice's value; if it holds
				// neither, none is dimmed.
				if ((i == 0 && platformDir_ == 0) || (i == 1 && platformDir_ == 2)) {
					isDisabled = true;
				}

				if (isDisabled) {
					// This render mode stays active until the reset below, so both calls must stay
					// paired.
					g.SetRenderMode(0, 128, 128);
				}
				
				int msgX = scx + 30;
				int msgY = scy + 15;
				// Only the selected direction's label bobs.
				if (platformDir_ == dirValues[i]) {
					msgY += loopCounter_ / 10 % 2;
				}
				apdat_.resGame_.DrawSeb(g, msgX, msgY, 3,0);
				g.SetColor(0,0,0);
				g.DrawString(dirStrs[i], msgX, msgY - 27, 34);

				if (isDisabled) {
					g.SetRenderMode();
				}

				// Packs 26 in the upper 16 bits and the direction in the lower: 26 * 65536 | 2 is
				// 1703938.
				AddTouch(g, 24, scx - 7, scy - 27, 70, 56, 26 * 65536 | dirValues[i]);
				if (platformDir_ == dirValues[i]) {
					// The OK shortcut attaches only to the selected direction.
					Shortcut.AddShortcut(g, Shortcut.Type.Ok, msgX - 56, msgY - 71, 20);
				}
			}
		}

		private void DrawDebugInfo(Graphics g) {
			// Drawn only in debug builds that are not PTW.
			if (!Config.DEBUG || Config.PTW) {
				return;
			}
			
			DrawPinchScaleForDebug(g);

			if (MyConfig.DEBUG_GAME_FORM) {
				DrawTouchedPosForDebug(g);
			}

			Map map = apdat_.maps_[0];
			
			if (MyConfig.DEBUG_GAME_FORM) {
				g.PushFont(6);
				foreach (Human human in map.allHumans_) {
					// World to screen: subtract the camera, then apply scale_ as a percent; x_
					// 300, camX_ 100, scale_ 150 gives 300.
					int dx = (int)human.x_ - camX_;
					int dy = (int)human.y_ - human.GetHeight() - camY_;
					dx = (dx * scale_) / 100;
					dy = (dy * scale_) / 100;
					if (IsVisible(human.floor_)) {
						g.SetColor(AppData.ColorWhite);
						g.DrawStringBold(string.Empty + "状态:" + human.state_ + ", 号线:" + (human.platformNo_ + 1), dx, dy, AppData.ColorBlack);
						if (human.targetModel_ != null) {
							string str = apdat_.MakeFloorStr(map, human.targetFloor_, "B", "F") + ", (" + human.targetXi_ + ", " + human.targetYi_ + "), " + human.targetModel_.name_;
							g.DrawStringBold(str, dx, dy + 6, AppData.ColorBlack);

							int[] p = apdat_.GetCellCenter(human.targetXi_, human.targetYi_);
							// The target point is lifted by its floor's height and the model's
							// height, then moved to the screen as the human was, so the line joins
							// human and target.
							p[1] -= human.targetFloor_ * Map.floorHeight_ + human.targetModel_.height_;
							p[0] -= camX_;
							p[1] -= camY_;
							p[0] = (p[0] * scale_) / 100;
							p[1] = (p[1] * scale_) / 100;
							g.SetColor(255,0,255);
							g.DrawLine(dx, dy, p[0], p[1], 0.5f);
						}
					}
				}
				g.PopFont();
			}
		}

		/// <summary>
		/// Draws nothing and always returns true.
		/// </summary>
		private bool StaticRender(Graphics g, Offscreen offscreen) {
			return true;
		}
		
		private void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value) {
			AddTouch(g, id, x, y, w, h, value, TouchOption.Create());
		}

		private void AddTouch(Graphics g, int id, int x, int y, int w, int h, int value, TouchOption option) {
			// The ratio is truncated to int and used as a percent after the form's scale_.
			int batchScale = (int)view_.GetScaleRatio();
			// x 40 with scale_ 150 and ratio 200 gives 60, then 120.
			x = ((x * scale_) / 100) * batchScale / 100;
			y = ((y * scale_) / 100) * batchScale / 100;
			w = ((w * scale_) / 100) * batchScale / 100;
			h = ((h * scale_) / 100) * batchScale / 100;
			// Entries are queued in the order g, id, x, y, w, h, value, option, which whatever
			// reads touchQueue_ must match.
			touchQueue_.Add(new object[] { g, id, x, y, w, h, value, option });
		}

		/// <summary>
		/// Elevator cars are skipped in state 3, on hidden floors, or while their chip is under
		/// construction; the chip is used without a null check.
		/// </summary>
		private void DrawElevatorCars(Map map, int offX, int offY) {
			int count = map.elevators_.Count;
			for (int i = 0; i < count; ++i) {
				Elevator ele = map.elevators_[i];
				if (ele.GetState() == 3) {
					continue;
				}
				int flo = ele.GetCurrentFloor();
				if (!visibleFloor_[flo]) {
					continue;
				}
				int xi = ele.GetXi();
				int yi = ele.GetYi();
				MapChip mc = map.GetMapChipAt(flo, xi, yi);
				if (mc.IsConstructing()) {
					continue;
				}
				ChipModel cm = mc.GetModel();
				int frame = mc.GetFrame();
				int x = apdat_.GetIsometricX(xi, yi) + offX;
				int y = apdat_.GetIsometricY(xi, yi) + offY - ele.GetHeight();
				// Queued one step above the chip's depth with layer 4.
				apdat_.InsertZSortObject(mc.landId_, 4, mc.depth_ + 3, cm.seb_, frame, x, y, 1);
			}
		}

		/// <summary>
		/// ZSortに人間キャラを登録する
		/// </summary>
		private void DrawHumans(Map map, int offX, int offY) {
			int count = map.allHumans_.Count;
			for (int i = 0; i < count; ++i) {
				Human human = map.allHumans_[i];
				// The floor range is checked before visibleFloor_ is indexed.
				if (human.floor_ < 0 || human.floor_ >= map.floor_.Length || !visibleFloor_[human.floor_]) {
					continue;
				}
				if (human.Check(8)) {
					continue;
				}
				int x = (int)human.x_ + offX;
				int y = (int)human.y_ + offY - human.GetHeight();
				human.drawX_ = x;
				human.drawY_ = y;
				int seb = human.seb_;
				int frame = human.frame_;
				// An overwriteSeb_ of -1 means the human's own sprite is used.
				if (human.overwriteSeb_ != -1) {
					seb = human.overwriteSeb_;
				}
				Seb sprite = apdat_.resBody_.seb[seb];
				int[] bounds = apdat_.GetBRectSeb(sprite, x, y, frame);
				// Culls by the sprite's bound rect for this frame against the view.
				if (!KairoMath.CheckHitRect(bounds[0], bounds[1], bounds[2], bounds[3],
				                            VIEW_X, VIEW_Y, VIEW_W, VIEW_H)) {
					continue;
				}

				human.UpdatePaintInfo(offX, offY);
				int clight = human.alpha_;

				// Tint starts at -1. With priority 0 and chip flag 65536 it becomes time-zone
				// color 0 plus (50,50,30), and a color_ other than -1 overrides both.
				int clr = -1;
				MapChip mapChip = map.GetMapChip(human.floor_, human.x_, human.y_);
				if (apdat_.GetPriority() == 0 && mapChip != null && mapChip.Check(65536)) {
					clr = Lib.AddColor(timeZoneColors_[0], 50, 50, 30);
				}
				if (human.color_ != -1) {
					clr = human.color_;
				}

				int layersNum = sprite.GetLayersNum();
				for (int j = 0; j < layersNum; j++) {
					// One z-object per sprite layer at depth_ + j + 1 keeps the layers in order;
					// the alpha is passed as alpha_ + 1000.
					apdat_.InsertZSortObject(human.characterIndex_, 5, human.depth_ + j + 1, seb, frame, x, y, j, clight + 1000, clr);
				}

				if (apdat_.GetPriority() == 0 && apdat_.IsTargetCustomer(human.characterIndex_)) {
					apdat_.InsertZSortObject(0, 9, human.depth_, 33, human.GetDestState(), x, y, 0);
				}

				// While satisfaction additions are buffered, a satisfied human gets sprite 50
				// frame 1 on every layer; others get a gauge and the numeric rate.
				if (!human.satisfactionAddBuffer_.IsEmpty()) {
					if (human.satisfied_) {
						int layers = apdat_.resCom_.seb[50].GetLayersNum();
						for (int k = 0; k < layers; k++) {
							apdat_.InsertZSortObject(0, 3, human.depth_ + 10 + k, 50, 1, x - 6, y - 39, k);
						}
					}
					else {
						apdat_.InsertZSortGauge(0, 3, human.depth_ + 10, 50, x - 6, y - 39, human.GetSatisfactionRate(), false);
						apdat_.InsertZSortNum(0, 3, human.depth_ + 12, 99, x - 6, y - 42, "" + human.GetSatisfactionRate(), 2);
					}
				}
				if (human.Check(512)) {
					Character character = human.GetCharacter();
					// Flag 512 shows sprite 67 only when the character's state is 0 and its
					// generation is 3.
					if (character.state_ == 0 && character.generation_== 3) {
						apdat_.InsertZSortObject(0, 9, human.depth_ + 1, 67, 0, x, y - 37);
					}
				}
				//デバッグ用
				if (Config.DEBUG && apdat_.showHpCost_) {
					apdat_.InsertZSortNum(0, 3, human.depth_ + 999, 99, x, y, "" + human.hpCost_, 2);
				}
			}
		}

		public void MakeZObjects(Graphics g) {
			foreach (Map map in apdat_.maps_) {
				if (map != null) {
					MakeZObjects(g, map);
				}
			}
		}

		/// <summary>
		/// Culling in every call here uses the game size; finally restores the old view size even
		/// when a draw throws.
		/// </summary>
		public void MakeZObjects(Graphics g, Map map) {
			int backupW, backupH;
			backupW = VIEW_W;
			backupH = VIEW_H;
			try {
				VIEW_W = GetGameWidth();
				VIEW_H = GetGameHeight();
				// The view origin minus the camera turns world positions into screen positions.
				int offX = VIEW_X - camX_, offY = VIEW_Y - camY_;//ゲームのワールド座標とを画面座標の一致させるためのオフセット

				// Map chips are queued first, then cars, humans, trains, speech bubbles, effects
				// and collect bubbles.
				MakeZMapChips(g, map);
				DrawElevatorCars(map, offX, offY);
				DrawHumans(map, offX, offY);
				TrainManager.GetInstance().Draw(offX, offY);
				FukidashiSystem.GetInstance().Draw(offX, offY);

				EffectManager.GetInstance().Draw(offX, offY);

				apdat_.DrawCollectFukidashi(offX, offY, loopCounter_);

				// The reward gauge shows only while the cursor is visible and the selected chip's
				// parent building has a non-zero reward type, a reward value of zero or less, and
				// a reward frame of 15 or more.
				if (selectedMapChip_ != null && cursorHideWait_ > 0) {
					MapChip parent = selectedMapChip_.GetParent();
					Building building = parent.building_;
					//報酬のゲージ表示
					if (building != null && building.GetRewardValue() <= 0 && building.GetRewardFrame() >= 15 && building.GetRewardType() != 0) {
						ChipModel model = parent.GetModel();
						int scx = offX + parent.drawX_;
						// Raised 25 pixels plus 16 per extra height unit; sizeHeight_ 3 gives 57.
						int scy = offY + parent.drawY_ - 25 - (model.sizeHeight_ - 1) * 16;
						DrawRewardGauge(parent, scx, scy);
					}
				}
			}
			finally {
				VIEW_W = backupW;
				VIEW_H = backupH;
			}
		}

	}
}
