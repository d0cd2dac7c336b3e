/*
 * Draws this form's overlays and its per-frame map view: floor visibility toggles, build-mode
 * shortcut buttons, popups, the mission and tutorial frames, fever widgets and debug readouts.
 * DynamicRender is the central pass. It sets VIEW_W/VIEW_H to the game size, fills the background
 * and resolves the cursor chip. It then queues select frames into the z-sort list, sorts and draws
 * that list, and layers build previews, affinity lines, area frames and buttons on top. Most
 * helpers check state_ and whether this form is topmost themselves, so callers can invoke them
 * every frame. Touch regions are registered with AddTouch while drawing, so each frame's hit areas
 * match what was drawn in that frame.
 */
using form;
using game;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.graphics;
using kairo.unity.math;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using ext.util;
using main;
using surface;
using System;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Draws one floor's visibility toggle at (x, y), using the sprite layer 1 when
		/// visibleFloor_ marks the floor as shown and 0 otherwise. In expand state a badge is
		/// placed to the left of the button, showing either the expandable or the addable area
		/// count depending on expandMode_. The touch area is always registered, even when no badge
		/// is drawn.
		/// </summary>
		private void DrawVisibleFloorToggleButton(Graphics g, int floor, int x, int y)
		{
			Map map = apdat_.map_;
			data.MapData mapData = apdat_.mapList_[map.dataId_];
			// The frame is offset by the map's bottom floor, so the same floor index gives
			// different labels per map; e.g. bottomFloor_ 0 and floor 3 select frame 5.
			int floorFrame = mapData.bottomFloor_ + floor + 2;
			bool isVisible = visibleFloor_[floor];
			apdat_.resGame_.DrawSeb(g, x, y, 12, floorFrame, isVisible ? 1 : 0);
			if (state_ == STATE_EXPAND)
			{
				int toggleWidth = (isVisible ? 25 : 18);
				// loopCounter_ / 10 % 2 is 0 for counts 0–9 and 1 for 10–19, so the badge bobs one
				// pixel every 10 ticks; it starts 25 px left of x for a shown floor and 18 px for
				// a hidden one.
				int badgeX = x - toggleWidth + 4 + loopCounter_ / 10 % 2;
				int badgeY = y;
				apdat_.resGame_.DrawSebAnchor(g, badgeX, badgeY, 57, 4);
				if (expandMode_ == EXPAND_MODE_EXPAND)
				{
					apdat_.DrawNumImage(g, map.GetExpandableAreaNum(floor), 26, badgeX - 9, badgeY + 2, 4, false, 100);
				}
				else if (expandMode_ == EXPAND_MODE_ADD_AREA)
				{
					apdat_.DrawNumImage(g, map.GetAddableAreaNum(floor), 26, badgeX - 9, badgeY + 2, 4, false, 100);
				}
			}
			TutorialManager instance = TutorialManager.GetInstance();
			// The pointer sprite is drawn only while a tutorial targets type 3; it sits 33 px left
			// of the button and cycles frames with loopCounter_.
			if (instance.IsTutoring() && instance.GetTargetType() == 3)
			{
				apdat_.resCom_.DrawSeb(g, x - 25 - 8, y + 7, 4, loopCounter_);
			}
			// The 25×14 hit box ends at x, and the floor index is OR-ed into the touch value so
			// each floor's button registers a distinct value.
			surface.GameView.AddTouch(g, 3, x - 25, y, 25, 14, 1507328 | floor);
		}

		/// <summary>
		/// Lays out shortcut buttons centred along the bottom of the view, one slot per frame of
		/// sprite set 2, but only in build or replace state.
		/// </summary>
		private void DrawBuildModeButtons(Graphics g)
		{
			if (state_ != STATE_BUILD && state_ != STATE_REPLACE)
			{
				return;
			}
			g.PushOrigin(0, 0);
			Seb seb = apdat_.resGame_.seb[2];
			int maxFrame = seb.GetMaxFrame();
			int[] widths = new int[seb.GetMaxFrame()];
			int[] heights = new int[seb.GetMaxFrame()];
			for (int i = 0; i < maxFrame; i++)
			{
				// Elements 4 and 5 of each frame's first-layer sprite, halved, give the slot width
				// and height used for layout.
				widths[i] = seb.GetSprite(i, 0)[4] / 2;
				heights[i] = seb.GetSprite(i, 0)[5] / 2;
			}
			int totalWidth = 0;
			for (int j = 0; j < maxFrame; j++)
			{
				totalWidth += widths[j];
			}
			// Centres the row: three slots 20 px wide give totalWidth 60, so with VIEW_W 320 the
			// first slot starts at x 130.
			int buttonX = (VIEW_W - totalWidth) / 2;
			int buttonY = VIEW_H - heights[0] - 25;
			// One row per slot index: shortcut type, then the value passed to AddShortcut.
			int[][] shortcuts = new int[3][]
			{
				new int[2] { 0, 21 },
				new int[2] { 1, 1 },
				new int[2] { 2, 20 }
			};
			data.ChipModel chipModel = apdat_.chipModels_[buildNo_];
			for (int k = 0; k < maxFrame; k++)
			{
				int width = widths[k];
				Shortcut.Type type = (Shortcut.Type)shortcuts[k][0];
				// A PAD slot keeps its width in the row but registers no shortcut.
				if (type == Shortcut.Type.PAD)
				{
					buttonX += width;
					continue;
				}
				Shortcut.AddShortcut(g, type, buttonX, buttonY, shortcuts[k][1]);
				buttonX += width;
			}
			g.PopOrigin();
		}

		/// <summary>
		/// Draws popups only while this form is topmost, with their bottom edge starting at VIEW_H.
		/// </summary>
		private void DrawPopup(Graphics g)
		{
			if (apdat_.IsTopForm(this))
			{
				int popupBottom = VIEW_H;
				if (IsBuildingInfoShow())
				{
					// Popups move by the same offset as the building info panel.
					popupBottom += GetBuildingInfoOffsetY();
				}
				if (state_ == STATE_MAIN && MissionManager.GetInstance().IsChallenging())
				{
					// Lifts popups 32 px to clear the mission frame, which DrawMissionFrame draws
					// 32 px above the game bottom under the same conditions.
					popupBottom -= 32;
				}
				PopupSystem.GetInstance().Draw(g, popupBottom);
			}
		}

		/// <summary>
		/// Draws the mission bar at x 8, 32 px above the game bottom, only in main state, only
		/// while topmost and only while a mission is being challenged. It shifts with the building
		/// info panel just as DrawPopup does.
		/// </summary>
		public void DrawMissionFrame(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}
			MissionManager instance = MissionManager.GetInstance();
			if (!instance.IsChallenging())
			{
				return;
			}
			int x = 8;
			int y = view_.GetGameHeight() - 32;
			if (IsBuildingInfoShow())
			{
				y += GetBuildingInfoOffsetY();
			}
			apdat_.resCom_.DrawSeb(g, x, y, 131);
			g.PushFont(10);
			instance.DrawProgressGauge(g, x + 15, y + 4);
			// DrawNumImage returns the width it drew, and the next sprite is placed one pixel
			// after it; a 30 px date puts that sprite at x 44.
			int dateWidth = apdat_.DrawNumImage(g, apdat_.GetRealMonth() + "/" + apdat_.GetRealDay(), 133, x + 5, y + 1);
			apdat_.resCom_.DrawSeb(g, x + 5 + dateWidth + 1, y + 1, 132);
			g.SetColor(AppData.ColorWhite);
			g.DrawString(instance.MakeTodayMissionTermText(), x + 113, y + 18, 2);
			g.PopFont();
			apdat_.resCom_.DrawSeb(g, x + 222, y - 3, 134);
			// The small sprite at x+222 gets a 7×7 touch area created with option 134.
			surface.GameView.AddTouch(g, 39, x + 222, y - 3, 7, 7, 1966080, TouchOption.Create(134));
		}

		/// <summary>
		/// The tutorial panel sits 48 px above the game bottom and appears only in main state while
		/// this form is topmost.
		/// </summary>
		private void DrawTutorialFrame(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}
			TutorialManager instance = TutorialManager.GetInstance();
			if (instance.IsTutoring())
			{
				instance.Draw(g, 10, view_.GetGameHeight() - 48);
			}
		}

		/// <summary>
		/// Shared level-up popup, shown only in main state while this form is topmost.
		/// </summary>
		private void DrawCustomerLevelUp(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}
			apdat_.DrawCustomerLevelUpPopup(g);
		}

		private void DrawFareUpPopup(Graphics g)
		{
			if (state_ != STATE_MAIN || !apdat_.IsTopForm(this))
			{
				return;
			}
			apdat_.DrawFareUpPopup(g);
		}

		/// <summary>
		/// Places the gauge just below the floor toggle column: with 3 floors, y =
		/// VISIBLE_FLOOR_BUTTON_Y + 3 × VISIBLE_FLOOR_BUTTON_STEP.
		/// </summary>
		public void DrawFeverGauge(Graphics g)
		{
			int gameWidth = view_.GetGameWidth();
			int y = VISIBLE_FLOOR_BUTTON_Y + apdat_.map_.GetFloorsNum() * VISIBLE_FLOOR_BUTTON_STEP;
			apdat_.game_.DrawFeverGauge(g, gameWidth, y);
		}

		/// <summary>
		/// The button sits 51 px in from the right edge and 10 px below the gauge row; during the
		/// fever time zone it bobs one pixel every 10 ticks.
		/// </summary>
		public void DrawFeverButton(Graphics g)
		{
			int x = view_.GetGameWidth() - 58 + 7;
			int y = VISIBLE_FLOOR_BUTTON_Y + apdat_.map_.GetFloorsNum() * VISIBLE_FLOOR_BUTTON_STEP + 10;
			if (apdat_.game_.IsFeverTimeZone())
			{
				y += loopCounter_ / 10 % 2;
			}
			apdat_.game_.DrawFeverButton(g, x, y);
		}

		public void DrawFeverMeter(Graphics g)
		{
			if (state_ == STATE_MAIN && apdat_.IsTopForm(this))
			{
				// Centres a 100 px wide meter: a game width of 320 gives x 110.
				int x = (view_.GetGameWidth() - 100) / 2;
				int y = 55;
				apdat_.game_.DrawFeverMeter(g, x, y);
			}
		}

		public void DrawParticles(Graphics g)
		{
			if (state_ == STATE_MAIN && apdat_.IsTopForm(this))
			{
				ParticleSystem.GetInstance().Draw(g);
			}
		}

		/// <summary>
		/// In debug builds, shows the pinch zoom percentage in a small box near the top left while
		/// not paused and while the pad is visible. isPinch_ is cleared here, so once pinching
		/// stops only the pinchScaleFrame_ &lt; PinchScaleHideFrame test keeps it on screen.
		/// </summary>
		private void DrawPinchScaleForDebug(Graphics g)
		{
			if (!formMan_.IsPause() && !GamePad.GetInstance().hide_ && kairo.common.cfg.Config.DEBUG && (isPinch_ || pinchScaleFrame_ < PinchScaleHideFrame))
			{
				isPinch_ = false;
				g.ClearClip();
				// Fills the box under render mode 1, then restores the default mode before drawing
				// the text.
				g.SetRenderMode(1, 128, 128);
				g.SetColor(0, 0, 0);
				g.FillRect(0f, 14f, 25f, 14f);
				g.SetRenderMode();
				g.SetColor(255, 255, 255);
				g.DrawString(scale_ + "%", 25f, 15f, 4);
			}
		}

		/// <summary>
		/// In debug builds, prints the touched chip's floor, cell coordinates, land id and model
		/// name 20 px above the game bottom.
		/// </summary>
		private void DrawTouchedPosForDebug(Graphics g)
		{
			if (kairo.common.cfg.Config.DEBUG && touchedChip_ != null)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);
				g.DrawStringBold(string.Concat(touchedChip_.floor_, ", (", touchedChip_.xi_, ", ", touchedChip_.yi_, "), ", touchedChip_.landId_, ", ", touchedChip_.GetModel().name_), 0f, view_.GetGameHeight() - 20, AppData.ColorBlack);
				g.PopFont();
			}
		}

		/// <summary>
		/// Supplies the offscreen buffer layout: game-sized, SCREEN_B format and nearest filtering.
		/// </summary>
		private void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width = GetGameWidth();
			height = GetGameHeight();
			format = Image.Format.SCREEN_B;
			filterMode = Image.Filter.NEAREST;
		}

		/// <summary>
		/// Returns false, skipping the frame, only when no redraw was requested, the offscreen
		/// already holds content and the form is inactive; any one of these alone forces a render.
		/// The view size is swapped to the game size for the pass, and the finally block ends the
		/// paint and restores it even if a draw throws.
		/// </summary>
		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			if (!shouldDraw_ && !offscreen.IsEmpty && !Active())
			{
				return false;
			}
			int savedViewW = VIEW_W;
			int savedViewH = VIEW_H;
			try
			{
				VIEW_W = GetGameWidth();
				VIEW_H = GetGameHeight();
				g.ClipRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H, true);
				DrawBackground(g);
				// Cursor lookup is passed true in the build, destruct, replace and chip-select
				// states. When the chip belongs to a building, the building's own chip replaces
				// it, so frames and buttons anchor to that chip.
				MapChip mapChip = GetCursorChip(state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE || state_ == STATE_CHIP_SELECT);
				if (mapChip != null && mapChip.GetBuilding() != null)
				{
					Building building = mapChip.GetBuilding();
					mapChip = building.mapchip_;
				}
				bool hasCursorChip = mapChip != null;
				if (hasCursorChip && state_ == STATE_BUILD)
				{
					// Both counters wrap at 20 and advance only while building with a cursor; the
					// preview is drawn while buildBlinkWait_ < 10, so it blinks on for 10 of every
					// 20 frames.
					buildBlinkWait_ = (buildBlinkWait_ + 1) % 20;
					buildTouchFrame_ = (buildTouchFrame_ + 1) % 20;
				}
				// Select frames are queued through InsertZSortObject, so the list must be cleared
				// before they are added and sorted at 289.
				apdat_.ClearZSortObjects();
				// Screen offset of the map origin: with VIEW_X 0 and the camera at (100, 50), map
				// content is drawn at (-100, -50).
				int x = VIEW_X - camX_;
				int y = VIEW_Y - camY_;
				if (mapChip != null)
				{
					data.ChipModel model = mapChip.GetModel();
					int floor = mapChip.floor_;
					int footprintWidth = model.sizeWidth_;
					int footprintHeight = model.sizeHeight_;
					if (mapChip.building_ != null)
					{
						// A placed building's size comes from its chip grid, rows by columns,
						// instead of from the model.
						footprintWidth = mapChip.building_.mapchips_[0].Length;
						footprintHeight = mapChip.building_.mapchips_.Length;
					}
					// The cursor chip is the far corner of the footprint: xi 5 with width 2 starts
					// at 4 and covers cells 4 and 5.
					int start_x = mapChip.xi_ - footprintWidth + 1;
					int start_y = mapChip.yi_ - footprintHeight + 1;
					DrawSelectFrame(g, floor, start_x, start_y, footprintWidth, footprintHeight, hasCursorChip, x, y);
				}
				MakeZObjects(g);
				apdat_.Zsort();
				apdat_.DrawZSortObjects(g);
				if (apdat_.GetPriority() == 0)
				{
					// The top alpha overlay is drawn only at priority 0, over the sorted map but
					// under the later build overlays.
					DrawOverlayTopAlpha(g);
				}
				Map map = apdat_.maps_[0];
				if (state_ == STATE_MAIN)
				{
					if (mapChip != null)
					{
						DrawBuildingButtons(g, mapChip, false, x, y);
					}
				}
				else if ((state_ == STATE_BUILD || state_ == STATE_REPLACE) && mapChip != null)
				{
					data.ChipModel chipModel = apdat_.chipModels_[buildNo_];
					// The preview frame is buildDir_ clamped at 0. Type 6 uses buildDir_ × 2,
					// keeping the next frame for the upper-floor half drawn at 430, and type 7
					// uses the map's frame for that floor.
					int previewFrame = AppData.ClampMin(buildDir_, 0);
					if (chipModel.type_ == 6)
					{
						previewFrame = buildDir_ * 2;
					}
					else if (chipModel.type_ == 7)
					{
						previewFrame = map.GetFloorChipFrame(mapChip.floor_);
					}
					int height = mapChip.GetModel(false).height_;
					// First pass: buildings within range 2 whose model has an affinity toward the
					// model being placed, skipping the building being replaced. Positive values
					// use frame 3 and ball style 1, others frame 4 and style 2.
					Vector<Building> aroundBuildings = map.GetAroundBuildings(mapChip.floor_, mapChip.xi_, mapChip.yi_, chipModel.sizeWidth_, chipModel.sizeHeight_, 2, false, -1, null);
					foreach (Building item in aroundBuildings)
					{
						if (state_ == STATE_REPLACE && item == replaceBuilding_)
						{
							continue;
						}
						data.AffinityData affinityData = apdat_.SearchChipModelAffinity(item.model_.id_, chipModel.id_);
						if (affinityData == null)
						{
							continue;
						}
						int affinityValue = AffinityData.GetValue(affinityData, 2);
						MapChip aroundChip = item.mapchip_;
						DrawSelectFrame(g, aroundChip.floor_, aroundChip.xi_, aroundChip.yi_, affinityValue > 0 ? 3 : 4, x, y - aroundChip.GetModel(false).height_);
						DrawBallLine(g, mapChip.drawX_ + 30, mapChip.drawY_ + 15 - height, aroundChip.drawX_ + 30, aroundChip.drawY_ + 15 - aroundChip.GetModel(false).height_, x, y, affinityValue > 0 ? 1 : 2);
					}
					// Second pass checks the reverse affinity. Bit 1 records any positive value
					// and bit 2 any other; both give frame 12, positive only 11, and the rest 8
					// under the cursor.
					int effectBits = 0;
					foreach (Building item in aroundBuildings)
					{
						if (state_ == STATE_REPLACE && item == replaceBuilding_)
						{
							continue;
						}
						data.AffinityData affinityData = apdat_.SearchChipModelAffinity(chipModel.id_, item.model_.id_);
						if (affinityData != null)
						{
							bool isPositive = AffinityData.GetValue(affinityData, 2) > 0;
							if (isPositive)
							{
								effectBits |= 1;
							}
							else
							{
								effectBits |= 2;
							}
							MapChip aroundChip = item.mapchip_;
							DrawBallLine(g, mapChip.drawX_ + 30, mapChip.drawY_ + 15 - height, aroundChip.drawX_ + 30, aroundChip.drawY_ + 15 - aroundChip.GetModel(false).height_, x, y, isPositive ? 0 : 2);
						}
					}
					if (effectBits != 0)
					{
						int start_frame = 8;
						if (BitUtil.Check(effectBits, 1) && BitUtil.Check(effectBits, 2))
						{
							start_frame = 12;
						}
						else if (BitUtil.Check(effectBits, 1))
						{
							start_frame = 11;
						}
						DrawSelectFrame(g, mapChip.floor_, mapChip.xi_, mapChip.yi_, start_frame, x, y - height + 35);
					}
					// For models that raise nearby parameters, cells within range 1 show frame 2
					// when they hold another building whose model has flags 16 and 2048, and frame
					// 6 otherwise.
					if (chipModel.IsAroundParamUp())
					{
						Vector<MapChip> aroundMapChips = map.GetAroundMapChips(mapChip.floor_, mapChip.xi_, mapChip.yi_, chipModel.sizeWidth_, chipModel.sizeHeight_, 1, -1);
						foreach (MapChip aroundChip in aroundMapChips)
						{
							Building building = aroundChip.building_;
							DrawSelectFrame(g, aroundChip.floor_, aroundChip.xi_, aroundChip.yi_, (building != null && building != replaceBuilding_ && building.model_.Check(16) && building.model_.Check(2048)) ? 2 : 6, x, y - aroundChip.GetModel(false).height_);
						}
					}
					if (buildBlinkWait_ < 10)
					{
						// Type 8 previews draw only layers 0 and 2. Other types draw every layer
						// whose sprite element 1 is not negative.
						if (chipModel.type_ == 8)
						{
							apdat_.resChip_.DrawSeb(g, mapChip.drawX_ + x, mapChip.drawY_ + y - height, chipModel.seb_, previewFrame, 0);
							apdat_.resChip_.DrawSeb(g, mapChip.drawX_ + x, mapChip.drawY_ + y - height, chipModel.seb_, previewFrame, 2);
						}
						else
						{
							Seb seb = apdat_.resChip_.seb[chipModel.seb_];
							int layersNum = seb.GetLayersNum();
							for (int i = 0; i < layersNum; i++)
							{
								int[] sprite = seb.GetSprite(previewFrame, i);
								if (sprite[1] >= 0)
								{
									apdat_.resChip_.DrawSeb(g, mapChip.drawX_ + x, mapChip.drawY_ + y - height, chipModel.seb_, previewFrame, i);
								}
							}
						}
					}
					// Frame 9 marks a buildable area and 10 a blocked one. Type 8 uses the
					// elevator check, and type 6 also needs the upper-floor area to pass.
					int areaFrame = 9;
					int[] buildArea = GetBuildArea(mapChip, chipModel);
					bool isBuildPossible = false;
					if (chipModel.type_ == 8)
					{
						isBuildPossible = IsBuildElevatorPossible(mapChip.floor_, buildArea);
					}
					else
					{
						isBuildPossible = IsBuildPossible(buildNo_, mapChip.floor_, buildArea);
						if (isBuildPossible && chipModel.type_ == 6)
						{
							int[] upFloorBuildArea = GetBuildArea(mapChip, chipModel, true);
							isBuildPossible = IsBuildPossible(buildNo_, mapChip.floor_ + 1, upFloorBuildArea);
						}
					}
					if (!isBuildPossible)
					{
						areaFrame = 10;
					}
					DrawSelectFramesInArea(g, buildArea, mapChip.floor_, areaFrame, x, y - height);
					// Stairs (type 6) and type 8 also preview on floor + 1 at the stair offset,
					// lifted by floorHeight_ × (floor + 1); the upper-floor area is then framed as
					// well.
					if (chipModel.type_.IsAny(6, 8))
					{
						int[] upFloorStairOffset = Map.GetUpFloorStairOffset(chipModel, buildDir_);
						int stairOffsetX = upFloorStairOffset[0];
						int stairOffsetY = upFloorStairOffset[1];
						int[] cellCenter = map.GetCellCenter(mapChip.xi_ + stairOffsetX, mapChip.yi_ + stairOffsetY);
						if (buildBlinkWait_ < 10)
						{
							if (chipModel.type_ == 6)
							{
								apdat_.resChip_.DrawSeb(g, cellCenter[0] - 30 + x, cellCenter[1] - 15 + y - Map.floorHeight_ * (mapChip.floor_ + 1) + (12 - height), chipModel.seb_, previewFrame + 1);
							}
							else if (chipModel.type_ == 8)
							{
								apdat_.resChip_.DrawSeb(g, cellCenter[0] - 30 + x, cellCenter[1] - 15 + y - Map.floorHeight_ * (mapChip.floor_ + 1) + (12 - height), chipModel.seb_, previewFrame, 0);
								apdat_.resChip_.DrawSeb(g, cellCenter[0] - 30 + x, cellCenter[1] - 15 + y - Map.floorHeight_ * (mapChip.floor_ + 1) + (12 - height), chipModel.seb_, previewFrame, 2);
							}
						}
						buildArea = GetBuildArea(mapChip, chipModel, true);
						DrawSelectFramesInArea(g, buildArea, mapChip.floor_ + 1, areaFrame, x, y - height);
					}
					DrawFloorLabel(g, mapChip.floor_, mapChip.drawX_ + 30 + x, mapChip.drawY_ + 29 - mapChip.GetModel(false).height_ - 5 + y);
					DrawBuildingButtons(g, mapChip, isBuildPossible, x, y);
					if (state_ == STATE_BUILD && !chipModel.IsInifinity())
					{
						int buildStock = chipModel.GetBuildStock();
						int stockX = mapChip.drawX_ - 7 + 60 + x;
						// The stock count sits above the footprint's far end, rising 29 px for
						// each extra row of the model.
						int stockY = mapChip.drawY_ - 8 - mapChip.GetModel(false).height_ - (chipModel.sizeHeight_ - 1) * 29 + y;
						apdat_.DrawNumImage(g, LT("×<0>", buildStock), 78, stockX, stockY, 2);
					}
					// Direction arrow, skipped for models with flag 8192. For buildDir_ 0 and a
					// 2×2 model the arrow moves 30 px right and 29 px up from the chip centre.
					if (!chipModel.Check(8192))
					{
						int arrowX = mapChip.drawX_ + 30;
						int arrowY = mapChip.drawY_ + 15;
						if (buildDir_ == 0)
						{
							arrowX += 15;
							arrowY -= 7;
							arrowX += (chipModel.sizeWidth_ - 1) * 30 / 2;
							arrowY -= (chipModel.sizeHeight_ - 1) * 22;
						}
						else if (buildDir_ == 1)
						{
							arrowX += 15;
							arrowY += 7;
							arrowX += (chipModel.sizeWidth_ - 1) * 30 / 2;
							arrowY -= (chipModel.sizeHeight_ - 1) * 15 / 2;
						}
						else if (buildDir_ == 2)
						{
							arrowX -= 15;
							arrowY += 7;
							arrowX -= (chipModel.sizeWidth_ - 1) * 30 / 2;
							arrowY -= (chipModel.sizeHeight_ - 1) * 15 / 2;
						}
						else if (buildDir_ == 3)
						{
							arrowX -= 15;
							arrowY -= 7;
							arrowX -= (chipModel.sizeWidth_ - 1) * 30 / 2;
							arrowY -= (chipModel.sizeHeight_ - 1) * 22;
						}
						arrowX += x;
						arrowY += y;
						arrowY -= mapChip.GetModel(false).height_;
						apdat_.resGame_.DrawSeb(g, arrowX, arrowY, 55, buildDir_);
					}
				}
				// Drawn after the sorted map so they appear on top; each of these is called in
				// every state.
				DrawRouteSelectionMessage(g, x, y);
				DrawExpandableAreas(g, x, y);
				DrawPlatformExpandableAreas(g, x, y);
				DrawFloorExpandableAreas(g, x, y);
				DrawExpandConstructGauge(g, x, y);
				DrawPlatformDirSelection(g, x, y);
				DrawFingerCursor(g, mapChip, x, y);
				DrawPresentPopup(g, x, y);
				// Passenger counts appear only in main state and only when save slot 50 is 0.
				if (state_ == STATE_MAIN && apdat_.save_.ints[50] == 0)
				{
					TrainManager.GetInstance().DrawRunningTrainsPassengerNum(g, x, y);
				}
				g.ClearClip();
			}
			finally
			{
				canvas_.EndPaint(g);
				VIEW_W = savedViewW;
				VIEW_H = savedViewH;
			}
			return true;
		}

		/// <summary>
		/// Draws six sprites at Graph.Easing steps 0 through 5 between the start and end points, in
		/// the given frame.
		/// </summary>
		private void DrawBallLine(Graphics g, int sx, int sy, int ex, int ey, int offX, int offY, int frame)
		{
			for (int i = 0; i < 6; i++)
			{
				int ballX = Graph.Easing(sx, ex, 5, i);
				int ballY = Graph.Easing(sy, ey, 5, i);
				apdat_.resGame_.DrawSeb(g, ballX + offX, ballY + offY, 59, frame);
			}
		}

		/// <summary>
		/// Returns {xi, yi, width, height} with (xi, yi) as the far corner, matching how
		/// DrawSelectFramesInArea counts down. Stairs (type 6) gain one extra cell on a side chosen
		/// by buildDir_; e.g. a 1×1 stair with direction 1 moves xi up by 1 with width 2, covering
		/// xi+1 and xi.
		/// </summary>
		private int[] GetBuildArea(MapChip chip, data.ChipModel model, bool isUpFloor = false)
		{
			int xi = chip.xi_;
			int yi = chip.yi_;
			int width = model.sizeWidth_;
			int height = model.sizeHeight_;
			if (model.type_ == 6)
			{
				if (buildDir_ == 0)
				{
					height++;
				}
				else if (buildDir_ == 1)
				{
					xi++;
					width++;
				}
				else if (buildDir_ == 2)
				{
					yi++;
					height++;
				}
				else if (buildDir_ == 3)
				{
					width++;
				}
				// The upper-floor area moves by the stair offset and then one cell back per
				// direction. Flag 262144 fixes the extended dimension at 2.
				if (isUpFloor)
				{
					int[] upFloorStairOffset = Map.GetUpFloorStairOffset(model, buildDir_);
					xi += upFloorStairOffset[0];
					yi += upFloorStairOffset[1];
					if (buildDir_ == 0)
					{
						yi++;
					}
					else if (buildDir_ == 1)
					{
						xi--;
					}
					else if (buildDir_ == 2)
					{
						yi--;
					}
					else if (buildDir_ == 3)
					{
						xi++;
					}
					if (model.Check(262144))
					{
						if (buildDir_ == 0)
						{
							height = 2;
						}
						else if (buildDir_ == 1)
						{
							width = 2;
						}
						else if (buildDir_ == 2)
						{
							height = 2;
						}
						else if (buildDir_ == 3)
						{
							width = 2;
						}
					}
				}
			}
			return new int[4] { xi, yi, width, height };
		}

		private void DrawSelectFramesInArea(Graphics g, int[] area, int floor, int selectFrame, int offX, int offY)
		{
			int xi = area[0];
			int yi = area[1];
			int width = area[2];
			int height = area[3];
			// Walks toward smaller indices: area {5, 5, 2, 1} frames (5, 5) and (4, 5).
			for (int cellY = yi; cellY > yi - height; cellY--)
			{
				for (int cellX = xi; cellX > xi - width; cellX--)
				{
					DrawSelectFrame(g, floor, cellX, cellY, selectFrame, offX, offY);
				}
			}
		}

		private void DrawSelectFrame(Graphics g, int floor, int xi, int yi, int selectFrame, int offX, int offY)
		{
			int[] cellCenter = apdat_.GetCellCenter(xi, yi);
			// Centres the 60×30 cell frame on the cell and lifts it floorHeight_ per floor.
			apdat_.resGame_.DrawSeb(g, cellCenter[0] - 30 + offX, cellCenter[1] - 15 + offY - Map.floorHeight_ * floor, 0, selectFrame);
		}

		private void DrawBackground(Graphics g)
		{
			if (apdat_.timezoneColorEnable_)
			{
				// With time-zone colouring on, the fill uses timeZoneColors_[1]; otherwise a fixed
				// sky colour.
				g.SetColor(timeZoneColors_[1]);
			}
			else
			{
				g.SetColor(140, 220, 255);
			}
			g.FillRect(VIEW_X, VIEW_Y, VIEW_W, VIEW_H);
		}

		/// <summary>
		/// Walks width × height cells upward from (xi, yi); null chips are passed on and filtered
		/// by the chip overload.
		/// </summary>
		private void DrawSelectFrame(Graphics g, int floor, int xi, int yi, int width, int height, bool drawsSelectFrame, int offX, int offY)
		{
			Map map = apdat_.maps_[0];
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					MapChip mapChip = map.GetMapChipAt(floor, xi + j, yi + i);
					DrawSelectFrame(g, mapChip, drawsSelectFrame, offX, offY);
				}
			}
		}

		private void DrawSelectFrame(Graphics g, MapChip selChip, bool drawsSelectFrame, int offX, int offY)
		{
			// A frame is queued only outside the build, platform, catch, expand and replace
			// states, when requested, and when destructing or while cursorHideWait_ > 0. The
			// selectable check is waived in the destruct and chip-select states.
			if (selChip != null && state_ != STATE_BUILD && state_ != STATE_PLATFORM && state_ != STATE_CATCH && state_ != STATE_EXPAND && state_ != STATE_REPLACE && drawsSelectFrame && (state_ == STATE_DESTRUCT || cursorHideWait_ > 0) && (state_ == STATE_DESTRUCT || state_ == STATE_CHIP_SELECT || IsSelectable(selChip)))
			{
				data.ChipModel model = selChip.GetModel(false);
				int frameY = selChip.drawY_ - model.height_;
				int draw_frame = 1;
				if (state_ == STATE_DESTRUCT)
				{
					draw_frame = 0;
				}
				// Frame 0 marks destruction and 1 selection; depth parent + 999 sorts the frame
				// above its parent.
				apdat_.InsertZSortObject(0, 9, selChip.GetParent().depth_ + 999, 0, draw_frame, selChip.drawX_ + offX, frameY + offY);
			}
		}

		private void DrawFingerCursor(Graphics g, MapChip selChip, int offX, int offY)
		{
			// Finger cursor: drawn over a selectable chip while the cursor is shown and no focus
			// is tracked, or over the caught human while tracking; never drawn in the build,
			// destruct or replace states or when this form is not topmost.
			if (!apdat_.IsTopForm(this) || state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE)
			{
				return;
			}
			if (selChip != null && IsSelectable(selChip) && cursorHideWait_ > 0 && !trackingFocus_ && state_ != STATE_PLATFORM)
			{
				apdat_.resCom_.DrawSeb(g, selChip.drawX_ + 30 + offX, selChip.drawY_ + 15 + offY - selChip.GetModel(false).height_, 0);
			}
			else if (trackingFocus_ && catchHuman_ != null)
			{
				// Placed 40 px above the human's own draw position.
				apdat_.resCom_.DrawSeb(g, catchHuman_.drawX_, catchHuman_.drawY_ - 30 - 10, 0);
			}
		}

		private void DrawPresentPopup(Graphics g, int offX, int offY)
		{
			apdat_.DrawPresentPopup(g, offX, offY);
		}

		private void DrawOverlayTopAlpha(Graphics g)
		{
			Seb seb = apdat_.resGame_.seb[24];
			// Stretches frame 0 of sprite set 24 over the whole view.
			apdat_.DrawSebScale(g, 0, 0, seb, 0, VIEW_W, VIEW_H);
		}

		private void DrawFloorLabel(Graphics g, int floor, int x, int y)
		{
			Map map = apdat_.maps_[0];
			data.MapData mapData = apdat_.mapList_[map.dataId_];
			// Uses the same floor-to-frame formula as the floor toggle, so labels match the toggle
			// buttons.
			int floorFrame = mapData.bottomFloor_ + floor + 2;
			apdat_.resGame_.DrawSebAnchor(g, x, y, 11, floorFrame, 2);
		}

		/// <summary>
		/// Takes the model from the selected chip in main state, or from buildNo_ in the build and
		/// replace states, and draws nothing in other states. Buttons share one row at drawY − size
		/// × 29 − 20, using the larger model dimension; a size of 2 puts them 78 px above the chip.
		/// Each touch area is 24×24 with a 10 px margin on every side.
		/// </summary>
		private void DrawBuildingButtons(Graphics g, MapChip selChip, bool isBuildPossible, int offX, int offY)
		{
			data.ChipModel chipModel;
			if (state_ == STATE_MAIN && IsSelectable(selChip))
			{
				chipModel = selChip.GetModel();
			}
			else
			{
				if (state_ != STATE_BUILD && state_ != STATE_REPLACE)
				{
					return;
				}
				chipModel = apdat_.chipModels_[buildNo_];
			}
			int modelSize = Math.Max(chipModel.sizeWidth_, chipModel.sizeHeight_);
			if (state_ == STATE_BUILD)
			{
				int buttonX = selChip.drawX_ + 30 - 43 + offX;
				int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
				apdat_.resGame_.DrawSeb(g, buttonX, buttonY, 13, 2);
				AddTouch(g, 5, buttonX, buttonY, 24, 24, 65558, TouchOption.Create().Margin(10, 10, 10, 10));
			}
			if (isBuildPossible)
			{
				int buttonX = selChip.drawX_ + 30 - 12 + offX;
				int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
				apdat_.resGame_.DrawSeb(g, buttonX, buttonY, 13, 0);
				AddTouch(g, 5, buttonX, buttonY, 24, 24, 65556, TouchOption.Create().Margin(10, 10, 10, 10));
			}
			// Same 8192 flag that hides the direction arrow.
			if ((state_ == STATE_BUILD || state_ == STATE_REPLACE) && !chipModel.Check(8192))
			{
				int buttonX = selChip.drawX_ + 30 + 19 + offX;
				int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
				apdat_.resGame_.DrawSeb(g, buttonX, buttonY, 13, 3);
				AddTouch(g, 5, buttonX, buttonY, 24, 24, 65566, TouchOption.Create().Margin(10, 10, 10, 10));
			}
			// In main state this button is skipped while the chip is constructing or when the
			// model has flag 8388608; the frame 1 button at 733 needs flags 512 and 2048.
			if (state_ == STATE_MAIN && IsSelectable(selChip) && !selChip.IsConstructing() && !chipModel.Check(8388608) && cursorHideWait_ > 0)
			{
				int buttonX = selChip.drawX_ + 30 + 9 + offX;
				int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
				apdat_.resGame_.DrawSeb(g, buttonX, buttonY, 13, 4);
				AddTouch(g, 5, buttonX, buttonY, 24, 24, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
			}
			if (state_ == STATE_MAIN && IsSelectable(selChip) && chipModel.Check(512) && chipModel.Check(2048) && cursorHideWait_ > 0)
			{
				int buttonX = selChip.drawX_ + 30 - 33 + offX;
				int buttonY = selChip.drawY_ - modelSize * 29 - 20 + offY;
				apdat_.resGame_.DrawSeb(g, buttonX, buttonY, 13, 1);
				AddTouch(g, 5, buttonX, buttonY, 24, 24, 65562, TouchOption.Create().Margin(10, 10, 10, 10));
			}
		}

		/// <summary>
		/// Labels each platform whose Route is -1 on a visible floor, but only when its 88×24 box
		/// overlaps the view. The touch value adds areaId_ + floor × 1000, so floor 2 area 7 adds
		/// 2007.
		/// </summary>
		private void DrawRouteSelectionMessage(Graphics g, int offX, int offY)
		{
			if (state_ != STATE_MAIN)
			{
				return;
			}
			Map map = apdat_.maps_[0];
			foreach (Platform platform in map.platforms_)
			{
				if (platform.Route == -1 && visibleFloor_[platform.floor_])
				{
					int[] areaCenter = map.GetAreaCenter(platform.floor_, new Rect(platform.xi_, platform.yi_, platform.width_, platform.height_));
					int centerX = areaCenter[0] + offX;
					int centerY = areaCenter[1] + offY;
					if (KairoMath.CheckHitRect(centerX - 44, centerY - 12, 88, 24, 0, 0, VIEW_W, VIEW_H))
					{
						apdat_.resGame_.DrawSebAnchor(g, centerX, centerY, 14, 34);
						g.SetColor(AppData.ColorBlack);
						g.DrawString("路线选择", centerX - 1, centerY - 3, 34);
						AddTouch(g, 3, centerX - 44, centerY - 12, 88, 23, 1769472 | platform.areaId_ + platform.floor_ * 1000);
					}
				}
			}
		}
	}
}
