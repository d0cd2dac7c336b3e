/*
 * Runs the researcher level-up screen and the train and town research pickers of SubForm, each as
 * an Update/Draw pair called once per frame. The level-up screen is a state machine on
 * processStep_. The player fills array1_ slots with items. Steps 2 to 7 then animate the items,
 * add their exp to researcher_ and show any new skill level, with array2_ holding each slot's
 * vertical draw offset. The pickers keep unlocked and locked research in ary1_ and ary2_, switch
 * between them with page_, and push a confirm form or an unlock dialog; the confirm form pays the
 * cost and starts research through ResearchManager. Fields such as value1_ to value5_, frame_ and
 * frame2_ are shared by Update and Draw and mean different things per form type.
 */
using ext.util;
using game;
using java.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.sound;
using kairo.unity.surface;
using kairo.unity.ui;
using data;
using main;
using surface;
namespace form
{
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Advances the level-up state machine one frame and returns true to keep the form, or the
		/// result of Pop when closing. Steps: 0 idle, 1 item selection, 2 to 4 item animation and
		/// exp counting, 5 exp transfer, 6 level-up display, 7 slots sliding back before returning
		/// to 0.
		/// </summary>
		private bool UpdateResearcherLevelUp()
		{
			// Ticks seb 65 every frame whatever the step, so its animation keeps running in all
			// states.
			this.apdat_.resCom_.seb[65].Frame();
			if (this.processStep_ == 0)
			{
				if (this.canvas_.CheckKeyPulse(CR))
				{
					// Selection always starts at the first list entry with the list scrolled to
					// the top.
					this.select2_ = 0;
					this.scrollList_.ResetScroll();
					this.processStep_ = 1;
				}
				else
				{
					if (this.canvas_.CheckKeyPulse(Canvas.KEY_USER1))
					{
						// Count filled slots; -1 marks an empty slot.
						int itemsNum = 0;
						for (int i = 0; i < this.array1_.Length; i++)
						{
							if (this.array1_[i] != -1)
							{
								itemsNum++;
							}
						}
						if (itemsNum == 0)
						{
							// With no items placed the event runs and processStep_ stays 0.
							this.apdat_.ExecEvent(22, null, string.Empty, -1);
							return true;
						}
						// value1_ collects the total exp, value2_ counts items already counted,
						// value3_ is exp still to transfer, value4_ keeps the level before gaining
						// exp so step 5 can detect a level-up, and value5_ is the number of filled
						// slots.
						this.value1_ = 0;
						this.value2_ = 0;
						this.value3_ = 0;
						this.value4_ = this.researcher_.GetLevel();
						this.value5_ = itemsNum;
						this.frame_ = 0;
						// frame2_ of -1 means the level-up effect is not playing.
						this.frame2_ = -1;
						this.processStep_ = 2;
						this.SetSoftLabel(0, 0, -1, -1);
					}
					else
					{
						// Cancelling gives every placed item back to stock before closing, because
						// step 1 took one from stock when placing it.
						if (this.apdat_.IsPushSoftLabel(3))
						{
							for (int index = 0; index < this.array1_.Length; index++)
							{
								if (this.array1_[index] != -1)
								{
									int itemId = this.array1_[index];
									ItemData itemData = this.apdat_.itemData_[itemId];
									itemData.AddStock(1);
								}
							}
							return this.Pop();
						}
					}
				}
			}
			else
			{
				if (this.processStep_ == 1)
				{
					this.scrollList_.Update(true);
					if (this.canvas_.CheckKeyPulse(CR))
					{
						// select2_ indexes ary1_, the same list the scroll list shows.
						ItemData itemData = (ItemData)this.ary1_.ElementAt(this.select2_);
						if (itemData.GetStock() <= 0)
						{
							// An item with no stock left is ignored without feedback.
							return true;
						}
						bool slotsFull = true;
						// Items always go into the first empty slot, so filled slots stay packed
						// at the front of array1_; step 4 relies on this when it walks only the
						// first value5_ slots.
						for (int i = 0; i < this.array1_.Length; i++)
						{
							if (this.array1_[i] == -1)
							{
								this.array1_[i] = itemData.id_;
								itemData.SubStock(1);
								slotsFull = false;
								break;
							}
						}
						if (slotsFull)
						{
							// All slots full: stock was not touched, only the event runs.
							this.apdat_.ExecEvent(23, null, string.Empty, -1);
							return true;
						}
					}
					else
					{
						if (this.apdat_.IsPushSoftLabel(3, Canvas.KEY_USER1))
						{
							// Leaving selection keeps the placed items in their slots.
							this.processStep_ = 0;
							this.apdat_.DeleteNew(this.apdat_.itemData_);
						}
						else
						{
							if (this.canvas_.CheckKeyPulse(Canvas.KEY_USER2))
							{
								// Reset returns each placed item to stock and empties its slot,
								// leaving the whole row free.
								for (int index = 0; index < this.array1_.Length; index++)
								{
									int itemId = this.array1_[index];
									if (itemId != -1)
									{
										ItemData itemData = this.apdat_.itemData_[itemId];
										itemData.AddStock(1);
										this.array1_[index] = -1;
									}
								}
							}
						}
					}
				}
				else
				{
					if (this.processStep_ == 2)
					{
						// Step 2 slides only the empty slots down to offset 43, each starting one
						// frame after the previous.
						this.frame_++;
						for (int i = 0; i < this.array2_.Length; i++)
						{
							int delay = this.frame_ - i * 1;
							if (this.array1_[i] == -1)
							{
								this.array2_[i] = Graph.Easing(0, 43, 5, delay, 100);
							}
						}
						// With 3 filled slots lastDelay is 5 - 3 + 2 = 4, so step 3 starts once
						// frame_ passes 9.
						int lastDelay = 5 - this.value5_ + 2;
						if (this.frame_ > lastDelay * 1 + 5)
						{
							this.frame_ = 0;
							this.processStep_ = 3;
						}
					}
					else
					{
						if (this.processStep_ == 3)
						{
							this.frame_++;
							for (int i = 0; i < this.array2_.Length; i++)
							{
								// Step 3 moves filled slots up to -157 with a two-frame stagger;
								// with 3 items it ends when frame_ passes 3 * 2 + 5 = 11.
								int delay = this.frame_ - i * 2;
								if (this.array1_[i] != -1)
								{
									this.array2_[i] = Graph.Easing(0, -157, 5, delay, -50);
								}
							}
							if (this.frame_ > this.value5_ * 2 + 5)
							{
								this.frame_ = 0;
								this.processStep_ = 4;
							}
						}
						else
						{
							if (this.processStep_ == 4)
							{
								// Step 4 drops each filled item from -157 to -96 with a
								// three-frame stagger; once a slot's delay passes 5 its exp is
								// counted.
								this.frame_++;
								for (int i = 0; i < this.value5_; i++)
								{
									int delay = this.frame_ - i * 3;
									int itemId = this.array1_[i];
									if (itemId != -1)
									{
										this.array2_[i] = Graph.Easing(-157, -96, 5, delay, -50);
										if (delay > 5)
										{
											// value2_ <= i makes each slot count only once: lower
											// slots pass the delay threshold first, so value2_
											// equals i when slot i first does.
											if (this.value2_ <= i)
											{
												ItemData itemData = this.apdat_.itemData_[itemId];
												int exp = itemData.exp_;
												if (this.chara_.attribute_ == itemData.attribute_)
												{
													// An item matching the character's attribute gives
													// double exp, e.g. exp_ 15 counts as 30.
													exp *= 2;
												}
												this.value1_ += exp;
												this.value2_++;
											}
										}
									}
								}
								// The extra 20 frames keep the total on screen; with 3 items step
								// 5 starts when frame_ passes 3 * 3 + 5 + 20 = 34.
								if (this.frame_ > this.value5_ * 3 + 5 + 20)
								{
									this.frame_ = 0;
									// value3_ starts equal to the total and is eased down toward 0
									// in step 5.
									this.value3_ = this.value1_;
									this.processStep_ = 5;
								}
							}
							else
							{
								if (this.processStep_ == 5)
								{
									// Advances the effect seb 125 while it plays and stops it at
									// its frame count by setting frame2_ back to -1.
									if (this.frame2_ >= 0)
									{
										Seb seb = this.apdat_.resCom_.seb[125];
										int maxFrame = seb.GetMaxFrame();
										this.frame2_++;
										if (this.frame2_ >= maxFrame)
										{
											this.frame2_ = -1;
										}
									}
									this.frame_++;
									// Exp is given as this frame's drop in the eased remaining
									// value, so the gains over all frames add up to value1_ minus
									// the last eased value; e.g. remaining going from 120 to 100
									// adds 20 exp.
									int prevExpLeft = this.value3_;
									this.value3_ = Graph.Easing(this.value1_, 0, 30, this.frame_, 0);
									int gainedExp = prevExpLeft - this.value3_;
									if (this.researcher_.AddExp(gainedExp))
									{
										// AddExp returning true restarts the effect at frame 0, so
										// several level-ups in one transfer each replay it.
										this.frame2_ = 0;
									}
									// Waits both for the 30-frame transfer and for a running
									// effect to end before moving on.
									if (this.frame_ > 30 && this.frame2_ == -1)
									{
										this.frame_ = 0;
										// Comparing with value4_ picks the skill-change display in
										// step 6 or goes straight to clearing the slots.
										if (this.researcher_.GetLevel() > this.value4_)
										{
											this.processStep_ = 6;
										}
										else
										{
											// Used items are removed: slots are emptied without
											// returning stock, and offsets set to 43 so step 7 can
											// slide them back to 0.
											Lib.InitArray<int>(this.array1_, -1);
											Lib.InitArray<int>(this.array2_, 43);
											this.processStep_ = 7;
										}
									}
								}
								else
								{
									if (this.processStep_ == 6)
									{
										this.frame_++;
										// frame_ is held at 10, which ends the scale-in drawn in
										// step 6 and enables confirming; the draw method shows the
										// button only from frame 10 as well.
										if (this.frame_ >= 10)
										{
											this.frame_ = 10;
											if (this.canvas_.CheckKeyPulse(Canvas.KEY_USER1))
											{
												this.frame_ = 0;
												Lib.InitArray<int>(this.array1_, -1);
												Lib.InitArray<int>(this.array2_, 43);
												this.processStep_ = 7;
											}
										}
									}
									else
									{
										if (this.processStep_ == 7)
										{
											this.frame_++;
											// Step 7 eases every slot from 43 back to 0 with a
											// one-frame stagger, then returns to idle and
											// refreshes the texts.
											for (int i = 0; i < this.array2_.Length; i++)
											{
												int delay = this.frame_ - i * 1;
												this.array2_[i] = Graph.Easing(43, 0, 5, delay, 100);
											}
											if (this.frame_ > this.array2_.Length * 1 + 5)
											{
												this.processStep_ = 0;
												this.SetSoftLabel(0, 3, -1, -1);
												this.UpdateResearcherLevelUpTexts();
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Draws the level-up screen for the current processStep_, reading the fields the update
		/// method sets.
		/// </summary>
		private void DrawResearcherLevelUp(Graphics g)
		{
			int x = 0;
			int y = 0;
			this.DrawWindow(g, "研究员的LV提升", 0);
			if (this.processStep_ == 1)
			{
				x = 4;
				y = 29;
				Lib.FillBox(g, x, y, 228, 38, AppData.ColorGray);
				int iconX = x + 26;
				int iconY = y + 3;
				int iconSpace = 36;
				for (int i = 0; i < this.array1_.Length; i++)
				{
					int drawX = iconX + i * iconSpace;
					int drawY = iconY;
					this.DrawResearcherLevelUpItemIcon(g, drawX, drawY, this.array1_[i], false);
				}
				x = 11;
				y = 72;
				this.DrawScrollList(g, x, y);
				// Shows the parameters of the item under the list cursor.
				ItemData itemData = (ItemData)this.ary1_.ElementAt(this.select2_);
				this.DrawItemParamBox(g, 11, 241, itemData, this.textAry2_);
			}
			else
			{
				x = 8;
				y = 37;
				Lib.FillBox(g, x, y, 220, 170, new int[]
				{
					MyFormBase.Color(207, 207, 207, 255),
					AppData.ColorWhite
				});
				int viewX = x + 3;
				int viewY = y + 2;
				Lib.FillGradationRect2(g, viewX, viewY, 214, 80, MyFormBase.Color(149, 177, 219, 255), MyFormBase.Color(165, 199, 248, 255), MyFormBase.Color(229, 239, 255, 255));
				this.apdat_.DrawHuman(g, viewX + 107, viewY + 71, 1, this.loopCounter_, this.chara_, 200, -1);
				// The speech bubble shows textAry_[2] after a level-up and textAry_[0] while idle.
				if (this.processStep_ == 0 || this.processStep_ == 6)
				{
					string text;
					if (this.processStep_ == 6)
					{
						text = this.textAry_[2];
					}
					else
					{
						text = this.textAry_[0];
					}
					g.PushFont(10);
					this.apdat_.DrawFukidashi(g, text, AppData.ColorBlack, viewX - 1, viewY - 9, 216, 34, 124, 34, true, 0);
					g.PopFont();
				}
				if (this.processStep_ == 6)
				{
					int scale = Graph.Easing(0, 100, 10, this.frame_, -100);
					// The image is shifted left by 75 percent of its scale so it grows from a
					// fixed point, e.g. scale 50 gives offset 37 by integer division.
					int offset = 75 * scale / 100;
					IntExtensions.DrawSebScale(this.apdat_.resCom_, g, viewX + 107 - offset, viewY + 34, 87, 0, scale);
				}
				g.SetColor(38, 88, 196);
				g.DrawString(this.chara_.name_, x + 95, y + 89, 2);
				bool levelMax = this.researcher_.IsLevelMax();
				g.DrawString("Lv", x + 150, y + 89);
				g.SetColor(levelMax?AppData.ColorRed:MyFormBase.Color(38, 88, 196, 255));
				g.DrawString(levelMax?"MAX":string.Empty + this.researcher_.GetLevel(), x + 163, y + 89);
				this.apdat_.DrawHorizontalMeter(g, 88, x + 57, y + 107, this.researcher_.GetExpRate());
				if (this.frame2_ >= 0)
				{
					Seb seb = this.apdat_.resCom_.seb[125];
					int maxFrame = seb.GetMaxFrame();
					// The effect is drawn only while frame2_ is below maxFrame - 1, so its last
					// frame is not drawn before the update resets frame2_.
					if (this.frame2_ < maxFrame - 1)
					{
						this.apdat_.resCom_.DrawSeb(g, x + 160, y + 93, 125, this.frame2_);
					}
				}
				if (this.processStep_ == 6)
				{
					g.SetColor(AppData.ColorBlack);
					SkillData skill = this.researcher_.GetSkill();
					int level = this.researcher_.GetLevel();
					int prevLevel = this.value4_;
					int prevValue = skill.GetValue(prevLevel);
					int newValue = skill.GetValue(level);
					// For skills of type 13 the change shown is the level numbers themselves
					// rather than GetValue results.
					if (skill.type_ == 13)
					{
						prevValue = prevLevel;
						newValue = level;
					}
					string effectText = SkillData.GetEffectText(skill);
					string levelText = MyFormBase.LT("<0>", prevLevel) + "→" + MyFormBase.LT("<0>", level);
					string changeText = SkillData.GetEffectChangeText(skill, prevValue, newValue);
					int nameWidth = Lib.StringWidth(g, skill.name_ + " " + levelText);
					int effectWidth = Lib.StringWidth(g, effectText + " " + changeText);
					// Each line is centred as a whole: the first part is drawn left of centre and
					// the second right-aligned at the matching point, with widths measured
					// including the separating space.
					g.DrawString(skill.name_, this.winW_ / 2 - nameWidth / 2, y + 128);
					g.DrawString(levelText, this.winW_ / 2 + nameWidth / 2, y + 128, 4);
					g.DrawString(effectText, this.winW_ / 2 - effectWidth / 2, y + 128 + 16);
					g.DrawString(changeText, this.winW_ / 2 + effectWidth / 2, y + 128 + 16, 4);
				}
				else
				{
					int iconX = x + 19;
					int iconY = y + 63 * 2;
					g.PushFont(10);
					g.ClipRect(x + 4, y + 1, 218f, 168f, true);
					// Slots are hidden in step 5; in step 4 each filled slot is drawn at x + 93
					// until its exp is counted, then skipped so only its effect shows.
					if (this.processStep_ != 5)
					{
						bool touchable = this.processStep_ == 0;
						for (int i = 0; i < this.array1_.Length; i++)
						{
							int drawX = iconX + i * 37;
							int drawY = iconY;
							int offsetY = this.array2_[i];
							if (this.processStep_ == 4)
							{
								if (this.array1_[i] == -1)
								{
									continue;
								}
								int delay = this.frame_ - i * 3;
								drawX = x + 93;
								if (delay > 5)
								{
									continue;
								}
							}
							this.DrawResearcherLevelUpItemIcon(g, drawX, drawY + offsetY, this.array1_[i], touchable);
							if (touchable)
							{
								// Slots are touchable only while idle; OR-ing i into the code
								// gives each slot its own touch value.
								GameView.AddTouch(g, 11, drawX, drawY, 32, 32, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
							}
						}
					}
					if (this.processStep_ == 4)
					{
						for (int i = 0; i < this.value5_; i++)
						{
							int effectX = x + 93;
							int effectY = iconY;
							int offsetY = this.array2_[i];
							// A slot's effect starts when its delay passes 5, the same frame the
							// update counts its exp, and plays from effect frame 0.
							int effectFrame = this.frame_ - i * 3;
							if (effectFrame > 5)
							{
								Seb effectSeb = this.apdat_.resCom_.seb[125];
								int maxFrame = effectSeb.GetMaxFrame();
								if (effectFrame - 5 < maxFrame - 1)
								{
									this.apdat_.resCom_.DrawSeb(g, effectX + 16, effectY + offsetY + 16, 125, effectFrame - 5);
								}
							}
						}
					}
					g.PopClip();
					g.PopFont();
					if (this.processStep_ == 4 && this.value2_ > 0)
					{
						int scale = 0;
						for (int i = 0; i < this.array2_.Length; i++)
						{
							int delay = this.frame_ - i * 3;
							this.array2_[i] = Graph.Easing(-157, -96, 5, delay, -50);
							scale = Graph.Easing(100, 200, 5, delay, -100);
						}
						// Once at least one item is counted, the label and the running total
						// value1_ are drawn over the view.
						this.apdat_.resCom_.DrawSeb(g, viewX + 67, viewY + 7, 86);
						this.apdat_.DrawNumImage(g, this.value1_, 52, viewX + 95, viewY - 2, 1, false, 200);
					}
				}
			}
			if (this.processStep_ == 1)
			{
				int half = this.winW_ / 2;
				// Centres a 94-wide button in each half of the window, pulled 5 pixels inward;
				// with winW_ 240 leftX is 18 and rightX 128.
				int leftX = (half - 94) / 2 + 5;
				int rightX = half + (half - 94) / 2 - 5;
				y = 212;
				this.DrawButton(g, "重置", leftX, y, 94, 5, 65562, TouchOption.Create().Margin(10, 10, 10, 10));
				this.DrawButton(g, "決定", rightX, y, 94, 5, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
			}
			else
			{
				if (this.processStep_ == 4)
				{
					x = this.winW_ / 2;
					y = 217;
					g.SetColor(AppData.ColorBlack);
					// During counting only textAry_[1] is shown, centred, instead of a button.
					g.DrawString(this.textAry_[1], x, y, 2);
					GameView.AddTouch(5, 65561);
				}
				else
				{
					// In step 6 the button appears only after the 10-frame scale-in.
					if (this.processStep_ != 6 || this.frame_ >= 10)
					{
						x = 71;
						y = 212;
						if (this.researcher_.IsLevelMax() && this.processStep_ == 0)
						{
							// At max level the idle button is drawn with code 0 and no touch
							// options, unlike the 65561 code of the confirm button.
							this.DrawButton(g, "LV最大", x, y, 94, 0, 0, null);
						}
						else
						{
							this.DrawButton(g, "決定", x, y, 94, 5, 65561, TouchOption.Create().Margin(10, 10, 10, 10));
						}
					}
				}
			}
		}
		public static SubForm CreateTrainDevelop(int researcherIndex)
		{
			// value1_ holds the researcher index, which is passed on to the confirm form.
			return new SubForm(34){value1_ = researcherIndex};
		}
		private void InitTrainDevelop()
		{
			// Loads category 0 research lists and sizes the scroll list to the unlocked page, the
			// page shown first.
			ResearchManager researchManager = ResearchManager.GetInstance();
			this.ary1_ = (Vector)researchManager.GetUnlockedResearchList(0);
			this.ary2_ = (Vector)researchManager.GetLockedResearchList(0);
			this.textTables_ = researchManager.MakeTermTexts(0);
			int size = this.ary1_.Size();
			this.scrollList_ = new ScrollList(1, 5, size, size, 36, 1, TOUCH_TAP, 0, true).SetElementSize(108 * 2, 36);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.TrainDevelopListBoxRender);
			this.apdat_.ExecEvent(57, null, string.Empty, -1);
		}
		private bool UpdateTrainDevelop()
		{
			if (this.dialog_ != null)
			{
				// dialog_ is taken and cleared before use so each dialog result is acted on only
				// once.
				SubForm dlg = this.dialog_;
				this.dialog_ = null;
				// Only the unlock dialog with result 0 unlocks; other results are dropped.
				if (dlg.dialogId_ == DLGID_INVEST_UNLOCK && dlg.result_ == 0)
				{
					this.UnlockResearch();
				}
			}
			this.apdat_.resCom_.seb[65].Frame();
			this.scrollList_.Update();
			if (this.canvas_.CheckKeyPulse(CR))
			{
				if (this.page_ == 0)
				{
					// On an empty unlocked page the confirm key does nothing.
					if (this.ary1_.IsEmpty())
					{
						return true;
					}
					ResearchData unlockedResearch = (ResearchData)this.ary1_.ElementAt(this.select_);
					return base.Push(CreateTrainDevelopConfirm(this.value1_, unlockedResearch));
				}
				if (!this.ary2_.IsEmpty())
				{
					if (this.select_ >= this.ary2_.Size())
					{
						// select_ is clamped to the last locked entry, e.g. select_ 4 with 3
						// entries becomes 2.
						this.select_ = this.ary2_.Size() - 1;
					}
					ResearchData lockedResearch = (ResearchData)this.ary2_.ElementAt(this.select_);
					// The dialog is kept in dialog_ so its result can be read on a later update.
					this.dialog_ = MakeInvestUnlockDialog(lockedResearch);
					this.dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
					base.Push(this.dialog_);
				}
			}
			else
			{
				if (this.canvas_.CheckKeyPulse(Canvas.KEY_USER1))
				{
					// Switching pages resets the selection and resizes the list to the chosen
					// list's length.
					this.page_ = 0;
					this.select_ = 0;
					this.scrollList_.SetElementsNum(this.ary1_.Size());
					this.scrollList_.SetElementsMaxNum(this.ary1_.Size());
					this.scrollList_.ResetScroll();
				}
				else
				{
					if (this.canvas_.CheckKeyPulse(Canvas.KEY_USER2))
					{
						this.page_ = 1;
						this.select_ = 0;
						this.scrollList_.SetElementsNum(this.ary2_.Size());
						this.scrollList_.SetElementsMaxNum(this.ary2_.Size());
						this.scrollList_.ResetScroll();
					}
					else
					{
						if (this.apdat_.IsPushSoftLabel(3))
						{
							return this.Pop();
						}
					}
				}
			}
			return true;
		}
		private void DrawTrainDevelop(Graphics g)
		{
			int x = 0;
			int y = 0;
			this.DrawWindow(g, "车辆的开发", 0);
			// An empty unlocked page shows a notice instead of the list.
			if (this.page_ == 0 && this.ary1_.IsEmpty())
			{
				this.DrawNoInvestFukidashi(g, 8, 106);
			}
			else
			{
				x = 8;
				y = 39;
				this.DrawScrollList(g, x, y);
			}
			// Places the page buttons at x 15, y 244.
			x = 26 - 11;
			y = 488 - 244;
			this.DrawInvestButton(g, "实施可能", x, y, this.page_ == 0, 7, 65561);
			// The badge always shows the unlocked count, whichever page is open.
			this.apdat_.DrawNumberCircle(g, x - 4, y - 4, this.ary1_.Size());
			this.DrawInvestButton(g, "查看条件", x + 109, y, this.page_ == 1, 7, 65562);
			if (this.page_ == 1)
			{
				this.DrawAssistFukidashi(g, "毎月15:00条件会被检查。", 16, y + 31, 202, 19, 34);
			}
		}
		public static SubForm CreateTrainDevelopConfirm(int researcherIndex, ResearchData research)
		{
			// The confirm form carries the researcher index and the research to start.
			return new SubForm(TYPE_TRAIN_DEVELOP_CONFIRM){value1_ = researcherIndex, research_ = research};
		}
		private void InitTrainDevelopConfirm()
		{
		}
		private bool UpdateTrainDevelopConfirm()
		{
			// The two-choice dialog pushed on confirm is handled here on the next update that
			// finds dialog_ set.
			if (this.dialog_ != null)
			{
				SubForm dlg = this.dialog_;
				this.dialog_ = null;
				if (dlg.result_ == 0)
				{
					// Result 0 pays the cost; the callback returns to the research form, starts
					// the research, runs the event and shows a message.
					this.apdat_.PayCost(this.research_.cost_, this.research_.currency_, delegate(bool paid)
					{
						this.BackTo(TYPE_RESEARCH);
						game.ResearchManager.GetInstance().StartResearch(this.value1_, this.research_.id_);
						this.apdat_.ExecEvent(120, null, string.Empty, -1);
						base.Push(CreateMessageBox("新的车辆开发\n可以开始了。"));
					});
					return true;
				}
				if (dlg.result_ == 1)
				{
					// Result 1 needs 5 coins besides the cost; its callback takes the coins and
					// starts, then at once completes, the research.
					if (this.apdat_.CheckCoin(5))
					{
						this.apdat_.PayCost(this.research_.cost_, this.research_.currency_, delegate(bool paid)
						{
							this.BackTo(TYPE_RESEARCH);
							this.apdat_.SubCoin(5);
							game.ResearchManager.GetInstance().StartResearch(this.value1_, this.research_.id_);
							game.ResearchManager.GetInstance().CompleteResearch(this.value1_);
							this.apdat_.ExecEvent(21, null, string.Empty, -1);
							this.apdat_.ExecEvent(120, null, string.Empty, -1);
							base.Push(CreateMessageBox("新的车辆开发\n可以开始了。"));
						});
					}
					else
					{
						// Too few coins: nothing is paid and the not-enough event runs.
						this.apdat_.ExecNotEnoughEvent(2);
					}
					return true;
				}
			}
			if (this.canvas_.CheckKeyPulse(CR))
			{
				// The message shows the name and comma-formatted cost; the second choice label
				// embeds the same 5 used for the coin check.
				this.dialog_ = MakeDialog(4, string.Concat(new object[]
				{
					"新的车辆\n",
					this.research_.name_,
					"\n",
					MyFormBase.LT("费用 <0>", MyFormBase.Comma(this.research_.cost_))
				}), "決定\t[c" + 5 + "]完成", 0, "确认", null);
				return base.Push(this.dialog_);
			}
			if (this.apdat_.IsPushSoftLabel(3))
			{
				return this.Pop();
			}
			return true;
		}
		private void DrawTrainDevelopConfirm(Graphics g)
		{
			int x = 0;
			int y = 0;
			this.DrawWindow(g, "车辆的开发", 1);
			x = 6;
			y = 32;
			Lib.FillBox(g, x, y, 224, 177, new int[]
			{
				MyFormBase.Color(197, 197, 197, 255),
				AppData.ColorWhite
			});
			int titleX = x + 3;
			int titleY = y + 4;
			g.SetColor(222, 222, 222);
			g.DrawRect2(titleX, titleY, 218f, 38f);
			g.SetColor(AppData.ColorBlack);
			g.DrawString(MyFormBase.LT("#<0>", this.research_.number_), titleX + 15, titleY + 4);
			g.DrawString(this.research_.name_, titleX + 109, titleY + 4, 2);
			g.SetColor(AppData.ColorGray);
			g.DrawString(MyFormBase.LT("所要:<0>", MyFormBase.LT("<0>时间", this.research_.periodHour_)), titleX + 9, titleY + 23);
			// Cost digits use image set 26 when CheckPoint passes for the cost, otherwise 112.
			int numImage = (this.apdat_.CheckPoint(this.research_.cost_))?26:112;
			// The cost is right-aligned at titleX + 206, and its returned width places the
			// currency icon 2 pixels to its left.
			int costWidth = this.apdat_.DrawNumImage(g, MyFormBase.Comma(this.research_.cost_), numImage, titleX + 206, titleY + 23, 4, false, 100);
			this.DrawCurrencyIcon(g, this.research_.currency_, titleX + 206 - costWidth - 2, titleY + 22, 4);
			int sceneX = x + 2;
			int sceneY = y + 44;
			Lib.FillGradationRect2(g, sceneX, sceneY, 220, 87, MyFormBase.Color(161, 180, 213, 255), MyFormBase.Color(190, 215, 255, 255), MyFormBase.Color(119, 171, 255, 255));
			g.ClipRect(sceneX + 1, sceneY + 1, 218f, 85f, true);
			// The research's dataId_ indexes carModels_ for the car preview and parameters.
			CarModel model = this.apdat_.carModels_[this.research_.dataId_];
			this.apdat_.DrawCar(g, sceneX + 140, sceneY + 84, model.seb_, 2, model, 100);
			g.PopClip();
			this.apdat_.DrawChara(g, sceneX + 18, sceneY + 83, 38, this.loopCounter_, 34, 100);
			this.apdat_.DrawChara(g, sceneX + 203, sceneY + 83, 39, this.loopCounter_, 34, 100);
			int paramX = x + 38;
			int paramY = y + 133;
			Lib.FillBox(g, paramX, paramY, 147, 41, new int[]
			{
				MyFormBase.Color(189, 189, 189, 255),
				MyFormBase.Color(231, 231, 231, 255)
			});
			this.DrawCarParams(g, paramX + 2, paramY + 3, model, 0);
			x = 71;
			y = 212;
			this.DrawButton(g, "決定", x, y, 94, 3, 0, null);
		}
		/// <summary>
		/// Town version of the picker, using research category 2.
		/// </summary>
		public static SubForm CreateTownDevelop(int researcherIndex)
		{
			return new SubForm(TYPE_TOWN_DEVELOP){value1_ = researcherIndex};
		}
		private void InitTownDevelop()
		{
			ResearchManager researchManager = ResearchManager.GetInstance();
			this.ary1_ = (Vector)researchManager.GetUnlockedResearchList(2);
			this.ary2_ = (Vector)researchManager.GetLockedResearchList(2);
			this.textTables_ = researchManager.MakeTermTexts(2);
			// Rows and height depend on page_: 3 rows within 101 on the unlocked page, 5 rows
			// within 184 on the locked page; the page switch in UpdateTownDevelop applies the same
			// values.
			int size = (this.page_ == 0)?this.ary1_.Size():this.ary2_.Size();
			int rowsNum = (this.page_ == 0)?3:5;
			int areaHeightMax = (this.page_ == 0)?101:184;
			this.scrollList_ = new ScrollList(1, rowsNum, size, size, 36, 1, TOUCH_TAP, 0, true).SetElementSize(108 * 2, 36).SetListAreaHeightMax(areaHeightMax);
			this.ScrollListElementRender = new SubForm.ScrollListElementRenderMethod(this.TownDevelopListBoxRender);
			this.apdat_.ExecEvent(59, null, string.Empty, -1);
		}
		/// <summary>
		/// Same flow as UpdateTrainDevelop, but pushes the town confirm form and also resets list
		/// rows and height on each page switch.
		/// </summary>
		private bool UpdateTownDevelop()
		{
			if (this.dialog_ != null)
			{
				SubForm dlg = this.dialog_;
				this.dialog_ = null;
				if (dlg.dialogId_ == DLGID_INVEST_UNLOCK && dlg.result_ == 0)
				{
					this.UnlockResearch();
				}
			}
			this.apdat_.resCom_.seb[65].Frame();
			this.scrollList_.Update();
			if (this.canvas_.CheckKeyPulse(CR))
			{
				if (this.page_ == 0)
				{
					if (this.ary1_.IsEmpty())
					{
						return true;
					}
					ResearchData unlockedResearch = (ResearchData)this.ary1_.ElementAt(this.select_);
					return base.Push(CreateTownDevelopConfirm(this.value1_, unlockedResearch));
				}
				if (!this.ary2_.IsEmpty())
				{
					if (this.select_ >= this.ary2_.Size())
					{
						this.select_ = this.ary2_.Size() - 1;
					}
					ResearchData lockedResearch = (ResearchData)this.ary2_.ElementAt(this.select_);
					this.dialog_ = MakeInvestUnlockDialog(lockedResearch);
					this.dialog_.dialogId_ = DLGID_INVEST_UNLOCK;
					base.Push(this.dialog_);
				}
			}
			else
			{
				if (this.canvas_.CheckKeyPulse(Canvas.KEY_USER1))
				{
					this.page_ = 0;
					this.select_ = 0;
					this.scrollList_.SetElementsNum(this.ary1_.Size());
					this.scrollList_.SetElementsMaxNum(this.ary1_.Size());
					this.scrollList_.ResetScroll();
					this.scrollList_.SetHeight(3);
					this.scrollList_.SetListAreaHeightMax(101);
				}
				else
				{
					if (this.canvas_.CheckKeyPulse(Canvas.KEY_USER2))
					{
						this.page_ = 1;
						this.select_ = 0;
						this.scrollList_.SetElementsNum(this.ary2_.Size());
						this.scrollList_.SetElementsMaxNum(this.ary2_.Size());
						this.scrollList_.ResetScroll();
						this.scrollList_.SetHeight(5);
						this.scrollList_.SetListAreaHeightMax(184);
					}
					else
					{
						if (this.apdat_.IsPushSoftLabel(3))
						{
							return this.Pop();
						}
					}
				}
			}
			return true;
		}
	}
}
