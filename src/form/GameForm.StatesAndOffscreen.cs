/*
 * Decides which map chips are on screen and queues their sprites into the z-sort list kept by
 * apdat_, along with the form's state changes and teardown. MakeZMapChips works in two passes. The
 * first collects chips on visible floors whose bounds meet the view, then adds both ends of each
 * stair. The second queues ground, light, wall, fence and building sprites for every collected
 * chip, using depths counted from chip.depth_. DrawVisitorList, DrawItemLabel and DrawRewardGauge
 * add overlays above buildings. ChangeState, the two catch starters and Finish set or reset the
 * per-state fields that the drawing code reads.
 */
using System;
using kairo.unity.graphics;
using data;
using form;
using game;
using kairo.unity.m3d4.util3d;
using kairo.unity;
using java.util;
using kairo.common.cfg;
using ext.util;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.surface;
using main;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		/// <summary>
		/// Nothing here paints directly. Every sprite goes through InsertZSortObject,
		/// InsertZSortGauge or InsertZSortNum with a depth argument, and g is used only for touch
		/// areas and the visitor list.
		/// </summary>
		public void MakeZMapChips(Graphics g, Map map)
		{
			// Screen position is drawX_ plus VIEW_X minus camX_. For example, with VIEW_X 0 and
			// camX_ 100, a chip at drawX_ 150 lands at screen x 50.
			int offsetX = GameForm.VIEW_X - camX_;
			int offsetY = GameForm.VIEW_Y - camY_;
			// The cull test compares screen-space rectangles with the box from (0,0) to
			// (VIEW_W,VIEW_H).
			int viewLeft = 0;
			int viewTop = 0;
			int viewRight = viewLeft + GameForm.VIEW_W;
			int viewBottom = viewTop + GameForm.VIEW_H;
			int[] rect;
			Vector<MapChip> chips = new Vector<MapChip>();
			int floorNum = map.floor_.Length;
			for (int i = 0; i < floorNum; i++)
			{
				// A floor switched off in visibleFloor_ adds no chips in this pass, though the
				// stair pass below can still bring some of its chips in.
				if (!visibleFloor_[i])
				{
					continue;
				}
				int widthNum = map.GetWidthNum(i);
				int heightNum = map.GetHeightNum(i);
				MapChip[][] mapChips = map.GetMapChips(i);
				for (int j = 0; j < heightNum; j++)
				{
					for (int k = 0; k < widthNum; k++)
					{
						MapChip mapChip = mapChips[j][k];
						if (mapChip.IsEmptyChip())
						{
							continue;
						}
						// Chips with flag 16384 are left out only in the main, catch and platform
						// states; every other state still tests and draws them.
						if (mapChip.Check(16384) && (state_ == STATE_MAIN || state_ == STATE_CATCH || state_ == STATE_PLATFORM))
						{
							continue;
						}
						int drawX = offsetX + mapChip.drawX_;
						int drawY = offsetY + mapChip.drawY_;
						int left;
						int top;
						int width;
						int height;
						// For a building chip the tested height also grows by its ground sprite's
						// height when groundModel_ is not -1.
						if (mapChip.building_ == null)
						{
							ChipModel model = mapChip.GetModel();
							Seb chipSeb = this.apdat_.resChip_.seb[model.seb_];
							// The four returned entries are read as left, top, width and height.
							rect = this.apdat_.GetBRectSeb(chipSeb, drawX, drawY, mapChip.GetFrame());
							left = rect[0];
							top = rect[1];
							width = rect[2];
							height = rect[3];
						}
						else
						{
							ChipModel model = mapChip.GetModel();
							Seb chipSeb = this.apdat_.resChip_.seb[model.seb_];
							rect = this.apdat_.GetBRectSeb(chipSeb, drawX, drawY, mapChip.GetFrame());
							left = rect[0];
							top = rect[1];
							width = rect[2];
							height = rect[3];
							if (mapChip.groundModel_ != -1)
							{
								model = this.apdat_.chipModels_[mapChip.groundModel_];
								chipSeb = this.apdat_.resChip_.seb[model.seb_];
								rect = this.apdat_.GetBRectSeb(chipSeb, drawX, drawY, mapChip.groundFrame_);
								height += rect[3];
							}
						}
						// This lifts the top edge by 44 pixels and keeps the bottom edge where it
						// was. A rect with top 10 and height 30 becomes top -34 and height 74,
						// still ending at 40.
						top -= 44;
						height += 44;
						bool visible;
						// The edges are inclusive, so a box that only touches the view border
						// still counts as visible.
						if (left <= viewRight && left + width >= viewLeft && top <= viewBottom && top + height >= viewTop)
						{
							visible = true;
						}
						else
						{
							visible = false;
						}
						if (visible)
						{
							chips.Add(mapChip);
						}
					}
				}
			}
			// Stairs whose model type_ is 6 put both end chips in the list, even when they are off
			// screen, as long as either end's floor is visible. Contains keeps out chips already
			// added by the grid pass or by another stair, at the cost of a linear search.
			foreach (Stair stair in map.stairs_)
			{
				ChipModel stairModel = stair.GetModel();
				if (stair.GetModel().type_ != 6)
				{
					continue;
				}
				MapChip upperChip = map.GetMapChipAt(stair.floor_, stair.xi_, stair.yi_);
				MapChip lowerChip;
				// Which chip counts as the lower end depends on the model's flag 262144 and on
				// dir_. Each branch takes downStairEndChip_ itself or a fixed neighbour of it, and
				// any dir_ outside 0 to 3 skips the stair.
				if (stairModel.Check(262144))
				{
					if (stair.dir_ == 0)
					{
						lowerChip = stair.downStairEndChip_;
					}
					else if (stair.dir_ == 1)
					{
						lowerChip = stair.downStairEndChip_;
					}
					else if (stair.dir_ == 2)
					{
						lowerChip = map.GetNeighborChip(stair.downStairEndChip_, 1, 0);
					}
					else if (stair.dir_ == 3)
					{
						lowerChip = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
					}
					else
					{
						continue;
					}
				}
				else if (stair.dir_ == 0)
				{
					lowerChip = stair.downStairEndChip_;
				}
				else if (stair.dir_ == 1)
				{
					lowerChip = map.GetNeighborChip(stair.downStairEndChip_, stair.dir_);
				}
				else if (stair.dir_ == 2)
				{
					lowerChip = map.GetNeighborChip(stair.downStairEndChip_, 1, 1);
				}
				else if (stair.dir_ == 3)
				{
					lowerChip = map.GetNeighborChip(stair.downStairEndChip_, 0, 1);
				}
				else
				{
					continue;
				}
				int upperFloor = upperChip.floor_;
				int lowerFloor = lowerChip.floor_;
				if (visibleFloor_[upperFloor] || visibleFloor_[lowerFloor])
				{
					if (!chips.Contains(upperChip))
					{
						chips.Add(upperChip);
					}
					if (!chips.Contains(lowerChip))
					{
						chips.Add(lowerChip);
					}
				}
			}
			// Second pass: from here on, each chip's sprites are queued in the order the list was
			// built.
			foreach (MapChip chip in chips)
			{
				int x = offsetX + chip.drawX_;
				int y = offsetY + chip.drawY_;
				int alpha = 255;
				ChipModel chipModel = chip.GetModel(false);
				bool underground = map.IsUnderground(chip.floor_);
				// Alpha drops to 128 in two cases: in build or replace state where the current
				// buildNo_ can't go on this chip, or in main state when view flag 2 is set.
				if (((state_ == STATE_BUILD || state_ == STATE_REPLACE) && !IsBuildPossibleOn(chip, buildNo_, null, -1)) || (state_ == STATE_MAIN && chip.CheckView(2)))
				{
					alpha = 128;
				}
				// The default color is -1. A flag-65536 chip above ground in main state at
				// priority 0 takes the first time-zone color, and a nonzero chip.color_ overrides
				// both.
				int color = -1;
				if (this.apdat_.GetPriority() == 0 && state_ == STATE_MAIN && chipModel.Check(65536) && !underground)
				{
					color = timeZoneColors_[0];
				}
				if (chip.color_ != 0)
				{
					color = chip.color_;
				}
				// Ground needs the chip's floor to be visible. A chip brought in by a stair from a
				// hidden floor skips ground but still reaches the building part below.
				bool drawGround = !chipModel.IsEmptyChip() && visibleFloor_[chip.floor_];
				if (drawGround)
				{
					int floor = chip.floor_;
					int seb = chipModel.seb_;
					int frame = chip.GetFrame(false);
					bool drawLight = true;
					// In expand state, chips with view flag 1 that are targets of the current mode
					// are drawn with the hide chip's sprite at frame 0. In add-area mode the
					// targets are expandable chips; in expand mode they are the hide chip and
					// models 54 and 59.
					if (state_ == STATE_EXPAND && chip.CheckView(1) && ((expandMode_ == EXPAND_MODE_ADD_AREA && chipModel.id_ == apdat_.expandableChip_) || (expandMode_ == EXPAND_MODE_EXPAND && (chipModel.id_ == apdat_.hideChip_ || chipModel.id_ == 54 || chipModel.id_ == 59))))
					{
						ChipModel hideModel = apdat_.chipModels_[apdat_.hideChip_];
						seb = hideModel.seb_;
						frame = 0;
					}
					else if (chipModel.id_ == apdat_.hideChip_ || chipModel.id_ == apdat_.expandableChip_)
					{
						if (floor == map.GetGroundFloorIndex())
						{
							ChipModel wildModel = apdat_.chipModels_[apdat_.wildChip_];
							seb = wildModel.seb_;
							frame = (chip.xi_ + chip.yi_) % 3;
						}
						else if (floor < map.GetGroundFloorIndex())
						{
							ChipModel undergroundModel = apdat_.chipModels_[10];
							seb = undergroundModel.seb_;
						}
						else
						{
							continue;
						}
					}
					else if (chipModel.id_ == 54 && !map.IsExpandedArea(chip.expandableAreaId_, floor))
					{
						ChipModel wildModel = apdat_.chipModels_[apdat_.wildChip_];
						seb = wildModel.seb_;
						frame = (chip.xi_ + chip.yi_) % 3;
						drawLight = false;
					}
					// Flag 1024 on a non-building chip animates with the loop counter;
					// loopCounter_ 17 over a 4-frame sprite gives frame 1.
					if (chip.Check(1024) && chip.building_ == null)
					{
						frame = this.loopCounter_ % this.apdat_.resChip_.seb[seb].GetMaxFrame();
					}
					// Debug builds add a marker one depth above the ground, and tint the ground
					// red when bit 2 of flag_ is set.
					if (Config.DEBUG && cfg.MyConfig.DEBUG_GAME_FORM)
					{
						this.apdat_.InsertZSortObject(chip.landId_, 3, chip.depth_ + 1, 77, chip.landId_, x + 30, y - 15, 0, alpha, color);
						if (BitUtil.Check(chip.flag_, 2))
						{
							color = MyFormBase.Color(255, 0, 0, 255);
						}
					}
					this.apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_, seb, frame, x, y, 0, alpha, color);
					// The light layer follows the ground frame one depth above it, and only at
					// priority 0 with a positive lightAlpha_.
					if (this.apdat_.GetPriority() == 0 && drawLight && chipModel.sebLight_ != -1 && this.lightAlpha_ > 0)
					{
						this.apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, chipModel.sebLight_, frame, x, y, 0, this.lightAlpha_ + 1000);
					}
					// Walls and fences are drawn only while save int 47 is 0.
					if (apdat_.save_.ints[47] == 0)
					{
						// Types 7 and 2 test the sides at yi_-1, xi_-1, yi_+1 and xi_+1, in that
						// order, passing directions 0, 3, 2 and 1 to CheckWall. The first two
						// sides sit one depth above the chip; the last two sit at the parent's
						// depth plus 999, far above.
						if (chipModel.type_.IsAny(new int[]
						{
							7,
							2
						}))
						{
							// Wall sprite 300 is used above ground and 301 underground.
							int wallSeb = (!underground) ? 300 : 301;
							MapChip neighbor = map.GetMapChipAt(floor, chip.xi_, chip.yi_ - 1);
							if (apdat_.CheckWall(chip, neighbor, 0))
							{
								apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, wallSeb, 0, x, y);
							}
							else if (neighbor.GetModelId(false) == 0 && neighbor.GetModelType() == 6)
							{
								// A child chip takes its parent's depth so the wall sorts with the
								// whole multi-cell piece rather than with this cell.
								int parentDepth = chip.depth_;
								if (chip.CheckChild())
								{
									parentDepth = chip.GetParent().depth_;
								}
								if (neighbor.GetParent().xi_ - 1 == chip.xi_)
								{
									apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 1, wallSeb, 8, x, y);
								}
								else
								{
									apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 1, wallSeb, 9, x, y);
								}
							}
							neighbor = map.GetMapChipAt(floor, chip.xi_ - 1, chip.yi_);
							if (apdat_.CheckWall(chip, neighbor, 3))
							{
								// A type-15 neighbour swaps the side wall frame (1 here, 3 on the
								// right) for frame 16.
								int wallFrame = 1;
								if (neighbor.GetModelType() == 15)
								{
									wallFrame = 16;
								}
								apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, wallSeb, wallFrame, x, y);
							}
							else if (neighbor.GetModelId(false) == 0 && neighbor.GetModelType() == 6)
							{
								if (neighbor.GetParent().yi_ == chip.yi_)
								{
									apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, wallSeb, 10, x, y);
								}
								else
								{
									apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, wallSeb, 11, x, y);
								}
							}
							neighbor = map.GetMapChipAt(floor, chip.xi_, chip.yi_ + 1);
							if (apdat_.CheckWall(chip, neighbor, 2))
							{
								int parentDepth = chip.depth_;
								if (chip.CheckChild())
								{
									parentDepth = chip.GetParent().depth_;
								}
								apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 999, wallSeb, 2, x, y);
							}
							else if (neighbor.GetModelId(false) == 0 && neighbor.GetModelType() == 6)
							{
								int parentDepth = chip.depth_;
								if (chip.CheckChild())
								{
									parentDepth = chip.GetParent().depth_;
								}
								if (neighbor.GetParent().xi_ - 1 == chip.xi_)
								{
									apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 999, wallSeb, 12, x, y);
								}
								else
								{
									apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 999, wallSeb, 13, x, y);
								}
							}
							neighbor = map.GetMapChipAt(floor, chip.xi_ + 1, chip.yi_);
							if (apdat_.CheckWall(chip, neighbor, 1))
							{
								int parentDepth = chip.depth_;
								if (chip.CheckChild())
								{
									parentDepth = chip.GetParent().depth_;
								}
								int wallFrame = 3;
								if (neighbor.GetModelType() == 15)
								{
									wallFrame = 16;
								}
								apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 999, wallSeb, wallFrame, x, y);
							}
							else if (neighbor.GetModelId(false) == 0 && neighbor.GetModelType() == 6)
							{
								int parentDepth = chip.depth_;
								if (chip.CheckChild())
								{
									parentDepth = chip.GetParent().depth_;
								}
								if (neighbor.GetParent().yi_ == chip.yi_)
								{
									apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 999, wallSeb, 14, x, y);
								}
								else
								{
									apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 999, wallSeb, 15, x, y);
								}
							}
						}
						// Type 2 gets a fence on the right at the parent's depth plus 998, and on
						// the left one depth above the chip, wherever CheckPlatformFence allows
						// it.
						if (chipModel.type_ == 2)
						{
							MapChip fenceNeighbor = map.GetMapChipAt(floor, chip.xi_ + 1, chip.yi_);
							if (CheckPlatformFence(fenceNeighbor))
							{
								int parentDepth = chip.depth_;
								if (chip.CheckChild())
								{
									parentDepth = chip.GetParent().depth_;
								}
								int fenceSeb = (!underground) ? 302 : 304;
								apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 998, fenceSeb, 1, x, y);
							}
							fenceNeighbor = map.GetMapChipAt(floor, chip.xi_ - 1, chip.yi_);
							if (CheckPlatformFence(fenceNeighbor))
							{
								int fenceSeb = (!underground) ? 302 : 304;
								apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, fenceSeb, 3, x, y);
							}
						}
						// Chips with flags 4 and 32 use fence sprite 25, or 306 when the ground
						// frame is 1. Sides 0 and 2 also treat a type-7 neighbour as joined, while
						// sides 1 and 3 check only flag 32. The depths are +1, parent+998,
						// parent+997 and +2.
						if (chipModel.Check(4) && chipModel.Check(32))
						{
							int fenceSeb = 25;
							if (frame == 1)
							{
								fenceSeb = 306;
							}
							MapChip neighbor0 = map.GetNeighborChip(chip, 0);
							MapChip neighbor1 = map.GetNeighborChip(chip, 1);
							MapChip neighbor2 = map.GetNeighborChip(chip, 2);
							MapChip neighbor3 = map.GetNeighborChip(chip, 3);
							// A side gets a fence when the neighbour is missing, or when it is
							// neither flag-32 nor type 7. Fence frames 4 and 6 are corner pieces,
							// used when the next side round has no flag-32 tile either.
							if (neighbor0 == null || (!neighbor0.GetModel(false).Check(32) && neighbor0.GetModelType(false) != 7))
							{
								int fenceFrame = 0;
								if (neighbor1 == null || !neighbor1.GetModel(false).Check(32))
								{
									fenceFrame = 4;
								}
								apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, fenceSeb, fenceFrame, x, y);
							}
							if (neighbor1 == null || !neighbor1.GetModel(false).Check(32))
							{
								int parentDepth = chip.depth_;
								if (chip.CheckChild())
								{
									parentDepth = chip.GetParent().depth_;
								}
								apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 998, fenceSeb, 1, x, y);
							}
							if (neighbor2 == null || (!neighbor2.GetModel(false).Check(32) && neighbor2.GetModelType(false) != 7))
							{
								int parentDepth = chip.depth_;
								if (chip.CheckChild())
								{
									parentDepth = chip.GetParent().depth_;
								}
								int fenceFrame = 2;
								if (neighbor3 == null || !neighbor3.GetModel(false).Check(32))
								{
									fenceFrame = 6;
								}
								apdat_.InsertZSortObject(chip.landId_, 4, parentDepth + 997, fenceSeb, fenceFrame, x, y);
							}
							if (neighbor3 == null || !neighbor3.GetModel(false).Check(32))
							{
								apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 2, fenceSeb, 3, x, y);
							}
						}
					}
				}
				// Only building anchor chips go further; child cells and plain ground end here.
				if (chip.CheckChild() || chip.building_ == null)
				{
					continue;
				}
				ChipModel buildingModel = chip.GetModel();
				// Under construction, every footprint cell is counted back from the anchor at the
				// bottom-right. A 2x2 anchor at (5,5) covers rows 4–5 and columns 4–5. Each cell
				// gets layers 0–2 of sprite 400, with depths l*10+m+1 to +3 above the anchor's
				// depth.
				if (chip.IsConstructing())
				{
					int buildFrame = chip.GetBuildFrame();
					for (int l = 0; l < buildingModel.sizeHeight_; l++)
					{
						for (int m = 0; m < buildingModel.sizeWidth_; m++)
						{
							MapChip partChip = chip.map_.floor_[chip.floor_].mapchips_[chip.yi_ - (buildingModel.sizeHeight_ - 1) + l][chip.xi_ - (buildingModel.sizeWidth_ - 1) + m];
							x = partChip.drawX_ + offsetX;
							y = partChip.drawY_ + offsetY - chipModel.height_;
							this.apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + l * 10 + m + 2 - 1, 400, buildFrame, x, y, 0);
							this.apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + l * 10 + m + 2, 400, buildFrame, x, y, 1);
							this.apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + l * 10 + m + 2 + 1, 400, buildFrame, x, y, 2);
						}
					}
				}
				else if (chip.IsWanted())
				{
					if (buildingModel.sizeWidth_ == 2)
					{
						buildingModel = this.apdat_.chipModels_[401];
					}
					else if (buildingModel.sizeWidth_ == 4)
					{
						buildingModel = this.apdat_.chipModels_[402];
					}
					else
					{
						continue;
					}
					this.apdat_.InsertZSortObject(chip.landId_, 4, chip.depth_ + 1, buildingModel.seb_, 0, x, y, 0, alpha, color);
					Building building = chip.building_;
					// The labels rise 18 pixels per extra footprint row. The applied-count badge
					// bobs 1 pixel, switching every 10 loops.
					int labelX = x - 11;
					int labelY = y - 36 - 18 * (buildingModel.sizeHeight_ - 1);
					if (building.applyFrame_ >= 0)
					{
						this.apdat_.InsertZSortGauge(0, 9, chip.depth_ + 2, 38, labelX + 21, labelY + 10, building.GetWantedProgressRate(), true);
					}
					if (building.GetAppliedNum() > 0)
					{
						labelY += this.loopCounter_ / 10 % 2;
						this.apdat_.InsertZSortObject(0, 3, chip.depth_ + 2, 109, 0, labelX, labelY, 0, alpha, color);
						this.apdat_.InsertZSortNum(0, 3, chip.depth_ + 3, 26, labelX + 48, labelY + 5, string.Empty + building.GetAppliedNum(), 2);
					}
				}
				else
				{
					// A finished building is raised by the ground model's height before its sprite
					// depths are worked out.
					y -= chipModel.height_;
					int depth = chip.depth_ + 2;
					int buildingSeb = buildingModel.seb_;
					int buildingFrame = chip.GetFrame();
					bool drawBuildingLight = true;
					if (state_ == STATE_EXPAND && expandMode_ == EXPAND_MODE_EXPAND && chip.CheckView(1))
					{
						ChipModel hideModel = apdat_.chipModels_[apdat_.hideChip_];
						buildingSeb = hideModel.seb_;
						buildingFrame = 0;
						drawBuildingLight = false;
					}
					else if (buildingModel.id_ == 59 && !map.IsExpandedArea(chip.expandableAreaId_, chip.floor_))
					{
						ChipModel wildModel = apdat_.chipModels_[apdat_.wildChip_];
						buildingSeb = wildModel.seb_;
						buildingFrame = (chip.xi_ + chip.yi_) % 3;
						drawBuildingLight = false;
					}
					// Except for types 10, 9 and 6 and model 120, frames 0 and 3 lift the depth by
					// 990. A chip at depth 500 starts at 502 and ends at 1492.
					if (!buildingModel.type_.IsAny(new int[]
					{
						10,
						9,
						6
					}) && buildingModel.id_ != 120 && (buildingFrame == 0 || buildingFrame == 3))
					{
						depth += 990;
					}
					// The loop animation applies first, and a building's sebFrame_, when it is not
					// -1, overrides both the animation and the expand or wild choice.
					if (chip.Check(1024))
					{
						buildingFrame = loopCounter_ % this.apdat_.resChip_.seb[buildingSeb].GetMaxFrame();
					}
					Building building = chip.building_;
					if (building.sebFrame_ != -1)
					{
						buildingFrame = building.sebFrame_;
					}
					// A flag-16 building whose stock is empty but has a positive maximum is tinted
					// grey.
					if (buildingModel.Check(16) && building.GetStockMax() > 0 && building.GetStock() <= 0)
					{
						color = MyFormBase.Color(128, 128, 128, 255);
					}
					if (state_ == STATE_BUILD || state_ == STATE_DESTRUCT || state_ == STATE_REPLACE)
					{
						if (buildingModel.type_ == 6)
						{
							alpha = 1064;
						}
					}
					int layer = 0;
					// For flag 262144, the layer cycles through 0–3, changing every 2 loops, and
					// runs in reverse when frame/2 is 2. At loopCounter_ 10 that gives 1 forward
					// or 2 reversed. Layers 4 and 5 are queued at depth+500 and depth+996.
					if (buildingModel.Check(262144))
					{
						int direction = buildingFrame / 2;
						if (direction == 2)
						{
							layer = 3 - loopCounter_ / 2 % 4;
						}
						else
						{
							layer = loopCounter_ / 2 % 4;
						}
						apdat_.InsertZSortObject(chip.landId_, 4, depth + 500, buildingSeb, buildingFrame, x, y, 4, alpha, color);
						apdat_.InsertZSortObject(chip.landId_, 4, depth + 996, buildingSeb, buildingFrame, x, y, 5, alpha, color);
					}
					// Type 8 stacks four inserts at rising depths: layer 0, the cage, layer 2 and
					// layer 3. The cage sprite is 352+2*frame in elevator state 0, 353+2*frame in
					// state 2, and absent in state 1; so frame 1 gives 354 or 355. With no
					// elevator, or in any other state, the state-0 sprite is kept.
					if (buildingModel.type_ == 8)
					{
						apdat_.InsertZSortObject(chip.landId_, 4, depth++, buildingSeb, buildingFrame, x, y, 0, alpha, color);
						depth++;
						int doorFrame = buildingFrame;
						int cageFrame = 0;
						int cageSeb = 352 + doorFrame * 2;
						Elevator elevator = building.elevator_;
						if (elevator != null)
						{
							cageFrame = elevator.GetFrame();
							if (elevator.GetState() == 0)
							{
								cageSeb = 352 + doorFrame * 2;
							}
							else if (elevator.GetState() == 1)
							{
								cageSeb = -1;
							}
							else if (elevator.GetState() == 2)
							{
								cageSeb = 353 + doorFrame * 2;
							}
						}
						if (cageSeb != -1)
						{
							apdat_.InsertZSortObject(chip.landId_, 4, depth++, cageSeb, cageFrame, x, y, layer, alpha, color);
						}
						apdat_.InsertZSortObject(chip.landId_, 4, depth++, buildingSeb, buildingFrame, x, y, 2, alpha, color);
						apdat_.InsertZSortObject(chip.landId_, 4, depth, buildingSeb, buildingFrame, x, y, 3, alpha, color);
					}
					else
					{
						apdat_.InsertZSortObject(chip.landId_, 4, depth, buildingSeb, buildingFrame, x, y, layer, alpha, color);
					}
					// Model 172 queues every layer of body sprite 46, with eventCornerChara_ as
					// the first argument and category 5. It sits 70 pixels right when the frame is
					// 2, otherwise 10 pixels left.
					if (buildingModel.id_ == 172)
					{
						int charaSebIndex = 46;
						Seb charaSeb = this.apdat_.resBody_.seb[charaSebIndex];
						int maxFrame = charaSeb.GetMaxFrame();
						int charaX = (buildingFrame != 2) ? -10 : 70;
						int charaY = -54;
						for (int n = 0; n < charaSeb.GetLayersNum(); n++)
						{
							this.apdat_.InsertZSortObject(building.eventCornerChara_, 5, depth + 1 + n, 46, loopCounter_ % maxFrame, x + charaX, y + charaY, n);
						}
					}
					if (buildingModel.type_ == 14)
					{
						if (buildingFrame == 0 || buildingFrame == 3)
						{
							apdat_.InsertZSortObject(chip.landId_, 4, depth + 4, 303, buildingFrame, x, y, 0, alpha, color);
						}
					}
					// Model 60 shows platformNo_+1 from sprite 34, taken from the first platform
					// on the same floor whose rect contains the chip.
					if (buildingModel.id_ == 60)
					{
						foreach (Platform platform in map.platforms_)
						{
							if (platform.floor_ == chip.floor_ && platform.RectLeftUpBase.Contains(chip.xi_, chip.yi_))
							{
								apdat_.InsertZSortObject(chip.landId_, 9, depth + 1, 34, platform.platformNo_ + 1, x + 23, y - 12, 0, alpha, color);
								break;
							}
						}
					}
					if (this.apdat_.GetPriority() == 0 && drawBuildingLight && buildingModel.sebLight_ != -1 && this.lightAlpha_ > 0)
					{
						this.apdat_.InsertZSortObject(chip.landId_, 4, depth + 3, buildingModel.sebLight_, buildingFrame, x, y, 0, this.lightAlpha_ + 1000);
					}
					DrawItemLabel(chip, x, y);
					// Reward gauges need save int 50 to be 0, and either a pending reward value or
					// a reward frame under 15.
					if (apdat_.save_.ints[50] == 0)
					{
						if (building.GetRewardValue() > 0 || building.GetRewardFrame() < 15)
						{
							DrawRewardGauge(chip, x, y);
						}
					}
					// The present bobs up and down by up to 6 pixels with the sine of the loop
					// counter. Its 32x32 touch area, centred on it, carries the floor and cell of
					// building.mapchip_.
					if (building.present_ != -1)
					{
						int presentX = x + 30;
						int presentY = y - 20 - 13 * (buildingModel.sizeHeight_ - 1) + (int)(FastMath.Sin(loopCounter_ * 6) * 6f);
						if (apdat_.GetPriority() == 0)
						{
							apdat_.InsertZSortObject(0, 9, chip.depth_ + 998, 10, 0, presentX, presentY);
						}
						apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 8, 0, presentX, presentY);
						MapChip presentChip = building.mapchip_;
						AddTouch(g, 3, presentX - 16, presentY - 16, 32, 32, 1835008, TouchOption.Create(new int[]
						{
							presentChip.floor_,
							presentChip.xi_,
							presentChip.yi_
						}).Flag(4));
					}
					if (building.Check(2) && apdat_.save_.ints[50] == 0)
					{
						int labelX = x + 30;
						int labelY = y - 8 - 13 * (buildingModel.sizeHeight_ - 1) + this.loopCounter_ / 10 % 2;
						this.apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 56, buildingModel.goodLocation_, labelX, labelY);
					}
					// When flag 2's badge is also shown, flag 1's badge moves up 20 pixels so the
					// two don't overlap.
					if (building.Check(1) && apdat_.save_.ints[50] == 0)
					{
						int labelX = x + 30;
						int labelY = y - 8 - 13 * (buildingModel.sizeHeight_ - 1) + this.loopCounter_ / 10 % 2;
						if (building.Check(2))
						{
							labelY -= 20;
						}
						this.apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 42, 0, labelX, labelY);
					}
					// Type 10 shows sprite 52 from 6:00 to 6:19 and sprite 53 during hour 0.
					if (buildingModel.type_ == 10)
					{
						if (this.apdat_.GetHour() == 6 && this.apdat_.GetMinute() < 20)
						{
							Seb morningSeb = this.apdat_.resGame_.seb[52];
							int morningMaxFrame = morningSeb.GetMaxFrame();
							this.apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 52, loopCounter_ % morningMaxFrame, x + 5, y - 15);
						}
						else if (this.apdat_.GetHour() == 0)
						{
							Seb nightSeb = this.apdat_.resGame_.seb[53];
							int nightMaxFrame = nightSeb.GetMaxFrame();
							this.apdat_.InsertZSortObject(0, 9, chip.depth_ + 999, 53, loopCounter_ % nightMaxFrame, x + 5, y - 15);
						}
					}
					if (chip.GetModel().Check(16) && chip.GetModel().Check(131072))
					{
						DrawVisitorList(g, x, y, chip);
					}
				}
			}
		}

		/// <summary>
		/// Icons are laid out six per row, 14 pixels apart across and 19 down. Shown index 7 lands
		/// in column 1 of row 1, at +14 and +19. Each id is searched linearly in allHumans_, and
		/// only humans with flag 8 use a slot. A capacity over 4 moves the grid and switches the
		/// frame to 1. The frame is queued only when at least one icon was shown, one depth under
		/// the icons.
		/// </summary>
		private void DrawVisitorList(Graphics g, int x, int y, MapChip chip)
		{
			int capacity = chip.GetModel().capacity_;
			if (capacity <= 0)
			{
				return;
			}
			int visitingNum = chip.building_.CountVisitingHumans();
			if (visitingNum <= 0)
			{
				return;
			}
			int offsetX = 4;
			int offsetY = -50;
			int frameFrame = 0;
			if (capacity > 4)
			{
				offsetX = -13;
				offsetY = -73;
				frameFrame = 1;
			}
			Vector<int> visitingHumanIndices = chip.building_.GetVisitingHumanIndices();
			int shownIndex = -1;
			for (int i = 0; i < visitingNum; i++)
			{
				int humanId = visitingHumanIndices.ElementAt(i);
				Human human = null;
				foreach (Human current in this.apdat_.map_.allHumans_)
				{
					if (current.id_ == humanId)
					{
						human = current;
						break;
					}
				}
				if (human == null || !human.Check(8))
				{
					continue;
				}
				shownIndex++;
				int iconX = x + offsetX + shownIndex % 6 * 14;
				int iconY = y + offsetY + shownIndex / 6 * 19;
				this.apdat_.InsertZSortObject(human.characterIndex_, 5, chip.depth_ + 996, 14, 0, iconX, iconY);
			}
			if (shownIndex >= 0)
			{
				this.apdat_.InsertZSortObject(0, 9, chip.depth_ + 995, 21, frameFrame, x, y);
			}
		}

		/// <summary>
		/// Item types 3, 5 and 4 map to label frames 0, 1 and 2; any other type shows nothing. With
		/// 10 minutes or less left, the label shows on odd loops only. With 30 minutes or less, it
		/// shows for 5 loops and hides for the next 5. Beyond that it stays steady.
		/// </summary>
		private void DrawItemLabel(MapChip chip, int x, int y)
		{
			Building building = chip.building_;
			ItemData attachedItem = building.GetAttachedItem();
			if (attachedItem == null)
			{
				return;
			}
			ChipModel model = building.model_;
			int labelX = x + 30;
			int labelY = y - 20 - 13 * (model.sizeHeight_ - 1) + this.loopCounter_ / 10 % 2;
			int labelFrame;
			if (attachedItem.type_ == 3)
			{
				labelFrame = 0;
			}
			else if (attachedItem.type_ == 5)
			{
				labelFrame = 1;
			}
			else
			{
				if (attachedItem.type_ != 4)
				{
					return;
				}
				labelFrame = 2;
			}
			int attachedItemTime = building.GetAttachedItemTime();
			if (attachedItemTime <= Lib.ConvertMinuteToTime(10))
			{
				if ((this.loopCounter_ & 1) == 0)
				{
					return;
				}
			}
			else if (attachedItemTime <= Lib.ConvertMinuteToTime(30) && this.loopCounter_ / 5 % 2 == 0)
			{
				return;
			}
			this.apdat_.InsertZSortObject(0, 9, chip.depth_ + 993, 49, labelFrame, labelX, labelY);
		}

		/// <summary>
		/// Flag 131072 lifts the gauge 13 more pixels, the same flag that triggers the visitor
		/// list. Reward type 4 shows sprite 65 instead of a number once save int 18 reaches
		/// GetNextPopulation, and type 3 always shows 0. A positive reward value adds a "+" line
		/// under the number.
		/// </summary>
		private void DrawRewardGauge(MapChip chip, int x, int y)
		{
			ChipModel model = chip.GetModel();
			int gaugeX = x + 7 + 3;
			int gaugeY = y - 45 - 13 * (model.sizeHeight_ - 1);
			if (model.Check(131072))
			{
				gaugeY -= 13;
			}
			Building building = chip.building_;
			int rewardType = building.GetRewardType();
			this.apdat_.InsertZSortGauge(0, 9, chip.depth_ + 994, 35, gaugeX, gaugeY, building.GetRewardGaugeRate(), true);
			this.apdat_.InsertZSortObject(0, 9, chip.depth_ + 996, 36, rewardType, gaugeX + 3, gaugeY + 1);
			if (rewardType == 4 && this.apdat_.save_.ints[18] >= this.apdat_.GetNextPopulation())
			{
				this.apdat_.InsertZSortObject(0, 9, chip.depth_ + 997, 65, 0, gaugeX + 18, gaugeY + 1);
			}
			else
			{
				int rewardNum = (rewardType != 3) ? building.GetRewardNum() : 0;
				this.apdat_.InsertZSortNum(0, 3, chip.depth_ + 997, 26, gaugeX + 44, gaugeY + 4, string.Empty + rewardNum, 4);
			}
			if (building.GetRewardValue() > 0)
			{
				this.apdat_.InsertZSortNum(0, 3, chip.depth_ + 997, 99, gaugeX + 44, gaugeY + 14, "+" + building.GetRewardValue(), 4);
			}
		}

		/// <summary>
		/// A fence is wanted when the neighbour is missing, or when it is neither type 2 (read with
		/// false) nor type 6 or 15.
		/// </summary>
		private bool CheckPlatformFence(MapChip neighborChip)
		{
			if (neighborChip == null)
			{
				return true;
			}
			if (neighborChip.GetModelType(false) == 2)
			{
				return false;
			}
			if (neighborChip.GetModelType() == 6 || neighborChip.GetModelType() == 15)
			{
				return false;
			}
			return true;
		}

		public override bool Resume()
		{
			base.Resume();
			return true;
		}

		/// <summary>
		/// The offscreen resources are released before the update and draw method lists are
		/// emptied.
		/// </summary>
		public override bool Finish()
		{
			base.Finish();
			this.DisposeOffscreen();
			this.updateMethods_.RemoveAllElements();
			this.drawMethods_.RemoveAllElements();
			return true;
		}

		/// <summary>
		/// Each field is set to null after disposal, so a second call passes over it. offscreen_ is
		/// static and shared by every GameForm.
		/// </summary>
		private void DisposeOffscreen()
		{
			if (this.apdat_.graOffScreen_ != null)
			{
				this.apdat_.graOffScreen_.Dispose(false);
				this.apdat_.graOffScreen_ = null;
			}
			if (this.apdat_.imgOffScreen_ != null)
			{
				this.apdat_.imgOffScreen_.Dispose();
				this.apdat_.imgOffScreen_ = null;
			}
			if (GameForm.offscreen_ != null)
			{
				GameForm.offscreen_.Dispose();
				GameForm.offscreen_ = null;
			}
		}

		/// <summary>
		/// Cleanup is chosen from the old state before state_ is overwritten. Leaving platform
		/// state clears the map overwrite on platformArea_'s floor, and leaving chip-select state
		/// drops item_. isBuildTrack_ is reset on every change.
		/// </summary>
		public void ChangeState(int state)
		{
			if (this.state_ == STATE_PLATFORM)
			{
				this.apdat_.map_.ClearOverwrite(this.platformArea_.floor_);
				PopupSystem.GetInstance().RemoveAllInfinityPopups();
			}
			else if (this.state_ == STATE_CHIP_SELECT)
			{
				this.item_ = null;
				PopupSystem.GetInstance().RemoveAllInfinityPopups();
			}
			else if (this.state_ == STATE_EXPAND)
			{
				PopupSystem.GetInstance().RemoveAllInfinityPopups();
			}
			this.SetStateSoftLabel(state);
			this.frame_ = 0;
			this.dialog_ = null;
			this.state_ = state;
			this.isBuildTrack_ = false;
		}

		/// <summary>
		/// softLabels_ is indexed by state, and a null entry leaves the current labels alone. In
		/// build state, a model with flag 8192 replaces the left label with label 0.
		/// </summary>
		public void SetStateSoftLabel(int state)
		{
			int[] labelIds = GameForm.softLabels_[state];
			if (labelIds != null)
			{
				int leftLabel = labelIds[0];
				int rightLabel = labelIds[1];
				if (state == STATE_BUILD)
				{
					ChipModel chipModel = this.apdat_.chipModels_[this.buildNo_];
					if (chipModel.Check(8192))
					{
						leftLabel = 0;
					}
				}
				this.SetSoftLabel(AppData.softLabels_[leftLabel], AppData.softLabels_[rightLabel], null, null);
			}
		}

		public void ResetOffscreen()
		{
		}

		public void InitOffscreen()
		{
		}

		/// <summary>
		/// The start cursor comes from save ints 1 and 2, which GetCursorChip also reads.
		/// trackingFocus_ is set after ChangeState, which doesn't touch it.
		/// </summary>
		public void StartCatch(Human human)
		{
			this.focus_ = human;
			this.catchHuman_ = human;
			this.catchMapChip_ = null;
			this.catchFrame_ = 0;
			this.catchStartCursorX_ = this.apdat_.save_.ints[1];
			this.catchStartCursorY_ = this.apdat_.save_.ints[2];
			this.ChangeState(STATE_CATCH);
			this.trackingFocus_ = true;
		}

		/// <summary>
		/// No state change happens here, and a null chip is ignored. The next ChangeState sets
		/// isBuildTrack_ back to false.
		/// </summary>
		public void StartCatch2(MapChip mc)
		{
			if (mc == null)
			{
				return;
			}
			this.focus_ = null;
			this.catchHuman_ = null;
			this.catchMapChip_ = mc;
			this.catchFrame_ = 0;
			this.catchStartCursorX_ = this.apdat_.save_.ints[1];
			this.catchStartCursorY_ = this.apdat_.save_.ints[2];
			this.trackingFocus_ = false;
			this.isBuildTrack_ = true;
		}

		/// <summary>
		/// The cursor's y is shifted down by 12 before the chip under it is looked up.
		/// </summary>
		private MapChip GetCursorChip(bool ignoreViewFlag = false)
		{
			return GetChip(this.apdat_.save_.ints[1], this.apdat_.save_.ints[2] + 12, ignoreViewFlag);
		}
	}
}
