/*
 * Runs a debug menu with two screens: a scrolling list of cheat and test rows, and a sprite viewer
 * for a single character. GetText builds every row label and its live value from apdat_ each time
 * it is called. Update walks an else-if chain in the same row order to apply the keys for the
 * selected row, then moves the cursor and a 12-row scroll window. Draw renders the same rows and
 * registers touch areas, whose cursor and scroll values flow back through GetTouchValue and
 * SetTouchValue. Row position is the only link between a label in GetText and its handler in
 * Update, so both lists must keep the same order.
 */
using game;
using data;
using kairo.unity.ui;
using kairo.unity.surface;
using ext.util;
using main;
using surface;
using kairo.unity.draw;
using cfg;
using kairo.common.cfg;

namespace form {
	public sealed class DebugForm : MyFormBase {
		/// <summary>
		/// state_ holds one of these two values and picks which half of Update and Draw runs.
		/// </summary>
		private const int STATE_MAIN =  0;
		private const int STATE_CHARA = 1;
		private int state_;
		/// <summary>
		/// select_ is the absolute row index in the main list, from 0 to the row count minus one.
		/// scrollValue_ is the first visible row, which keeps select_ inside a window of 12 rows.
		/// </summary>
		private int select_;
		private int scrollValue_;
		/// <summary>
		/// frame_ counts every Update. frame2_ steps once each time frame_ reaches a multiple of
		/// 10, so the cursor arrow bobs at one tenth of the frame rate.
		/// </summary>
		private int frame_;
		private int frame2_;
		/// <summary>
		/// Each index below picks an entry for one row and wraps within that row's array length.
		/// GetText reads them directly, so they must stay in range for those arrays.
		/// </summary>
		private int mapIndex_;
		private bool soundAuto_;
		private int dialogIndex_;
		private int eventMsgIndex_;
		private int talkIndex_;
		private int newsIndex_;
		private int mapSelectMenuIndex_;
		private int mailIndex_;
		private int charaIndex_;
		private int chipModelIndex_;
		private int carModelIndex_;
		private int routeIndex_;
		private int researchProgressTime_;
		private int bgmIndex_;
		private int seIndex_;
		/// <summary>
		/// Animation frame for the sprite viewer. It restarts at 0 whenever the shown character
		/// changes, so each character's animation starts from its first frame.
		/// </summary>
		private int sebFrame_;
		private int characterIndex_;
		private int rankingIndex_;
		private int eventIndex_;

		public DebugForm() : base(10) {
			
			// Starts at 1 rather than 0, so the first ENTER on the research row advances research
			// by one unit instead of zero.
			researchProgressTime_ = 1;
		}

		/// <summary>
		/// Rebuilds the full table on every call, so each value column shows current game state
		/// with no caching. The outer index is the state and only STATE_MAIN has rows; each row is
		/// a pair of label and value. Every array indexed here, such as mapList_, characters_,
		/// carModels_ and routeData_, must be non-empty, because the row text indexes them with the
		/// current selector.
		/// </summary>
		private string[][][] GetText() {
			return new string[][][] {
				new string[][] {
					new string[]{"Lv最大 芯片",""},
					new string[]{"Lv最大 角色",""},
					new string[]{"Lv最大 人口(地图LV)",""},
					new string[]{"Lv最大 研究员",""},
					new string[]{"全发现 角色",""},
					new string[]{"全发现 研究员",""},
					new string[]{"全发现 芯片",""},
					new string[]{"全发现 车辆",""},
					new string[]{"全发现 道具",""},
					new string[]{"全发现 地图",""},
					new string[]{"金币","← "+Comma(apdat_.GetMoney())+" →"},
					new string[]{"硬币","← "+apdat_.sysSave_.ints[16]+" →"},
					new string[]{"点数","← "+apdat_.GetPoint()+" →"},
					new string[]{"人口","← "+apdat_.save_.ints[18]+" →"},
					new string[]{"城镇LV","← "+apdat_.save_.ints[22]+" →"},
					new string[]{"月","← "+(apdat_.save_.ints[10]+1)+" →"},
					new string[]{"全菜单解放",""},
					new string[]{"地图选择",""},
					new string[]{"城镇升级",""},
					new string[]{"事件实行回数重置",""},
					new string[]{"快进","← "+(apdat_.frmGame_.skipFrame_?"○":"×")+" →"},
					new string[]{"事件","← "+eventIndex_+" / "+(apdat_.eventData_.Length-1)+" →"},
					new string[]{"任务条件值 1","← "+(MissionManager.targetValueToOne_?"○":"×")+" →"},
					new string[]{"季节事件全发现",""},
					new string[]{"季节事件人数最大","← "+(apdat_.game_.seasonEventNumMax_?"○":"×")+" →"},
					new string[]{"季节事件特别状况","← "+(apdat_.game_.seasonEventSpecialChara_?"○":"×")+" →"},
					new string[]{"季节活动",""},
					new string[]{"人全删除",""},
					new string[]{"ポップアップ追加",""},
					new string[]{"保存后读取","← "+(apdat_.loadAfterSave_?"○":"×")+" →"},
					new string[]{"排名奖金","← "+rankingIndex_+" →"},
					new string[]{"客流高峰",apdat_.game_.rush_?"○":"×"},
					new string[]{"角色活动实行",""},
					new string[]{"消费成本表示",apdat_.showHpCost_?"○":"×"},
					new string[]{"菜单解放",""},
					new string[]{"租金回收",""},
					new string[]{"使用费回收",""},
					new string[]{"点数回收",""},
					new string[]{"出入口LV提升",""},
					new string[]{"远景LV提升",""},
					new string[]{"BGM测试","← "+AppData.SOUND_FILENAMES[0][bgmIndex_]+" →"},
					new string[]{"SE测试","← "+AppData.SOUND_FILENAMES[1][seIndex_]+" →"},
					new string[]{"角色确认","确定移动"},
					new string[]{"地图变更","← "+apdat_.mapList_[mapIndex_].id_+":"+apdat_.mapList_[mapIndex_].name_+" →"},
					new string[]{"对话","← "+dialogIndex_+" / "+7+" →"},
					new string[]{"事件消息","← "+eventMsgIndex_+" / "+(apdat_.eventMsgs_.Length-1)+" →"},
					new string[]{"交谈","← "+talkIndex_+" / "+(apdat_.talks_.Length-1)+" →"},
					new string[]{"新闻","← "+newsIndex_+" / "+(apdat_.news_.Length-1)+" →"},
					new string[]{"方法",""},
					new string[]{"地图选择菜单","← "+mapSelectMenuIndex_+" / "+2+" →"},
					new string[]{"车辆编成选择",""},
					new string[]{"车辆编成",""},
					new string[]{"接收邮件","← "+mailIndex_+" / "+(apdat_.mailData_.Length-1)+" →"},
					new string[]{"研究员LV提升",""},
					new string[]{"月间报告",""},
					new string[]{"城镇LV提升",""},
					new string[]{"时间帯色",apdat_.timezoneColorEnable_?"○":"×"},
					new string[]{"年间报告",""},
					new string[]{"全国排名",""},
					new string[]{"排名奖金对话",""},
					new string[]{"人发现","← "+apdat_.characters_[charaIndex_].name_+" "+charaIndex_+" / "+(apdat_.characters_.Length-1)+" →"},
					new string[]{"设施发现","← "+(apdat_.chipModels_[chipModelIndex_]==null?"null":apdat_.chipModels_[chipModelIndex_].name_)+" "+chipModelIndex_+" / "+(apdat_.chipModels_.Length-1)+" →"},
					new string[]{"电车发现","← "+apdat_.carModels_[carModelIndex_].name_+" "+carModelIndex_+" / "+(apdat_.carModels_.Length-1)+" →"},
					new string[]{"路线发现","← "+apdat_.routeData_[routeIndex_].name_+" "+routeIndex_+" / "+(apdat_.routeData_.Length-1)+" →"},
					new string[]{"研究时间加快","← "+researchProgressTime_+"时间 →"},
					new string[]{"AdMob",Config.ADMOB_ENABLE?"○":"×"},
					new string[]{"调试表示",MyConfig.DEBUG_GAME_FORM?"○":"×"},
					new string[]{"人捕捉","← "+(apdat_.frmGame_.catchHumanEnable_?"○":"×")+" →"}
				}
			};
		}
		
		/// <summary>
		/// Puts the form on the main list and sets soft labels 0 and 3. Update treats soft label 3
		/// as the back action.
		/// </summary>
		public override bool Init() {
			base.Init();

			state_ = STATE_MAIN;
			SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);

			return true;
		}

		/// <summary>
		/// Handles one frame of input. In the main state, at most one row handler runs, followed by
		/// the cursor movement. Some handlers return early with Push or Pop, and that skips the
		/// cursor movement and the frame counters for that frame.
		/// </summary>
		public override bool Update() {
			base.Update();

			if(state_ == STATE_MAIN) {
				int i = 0;
				// Each branch compares select_ with the post-incremented i. The chain stops at the
				// selected row, so the selection and scroll code below takes the row count anew.
				if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 芯片 lv max.
						foreach(var c in apdat_.chipModels_) {
							if(c == null) {
								continue;
							}
							// Null slots in chipModels_ are skipped here and in the other chip
							// loops, so the array may contain gaps.
							c.level_ = c.levelMax_;
						}
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 角色 lv max.
						foreach(var c in apdat_.characters_) {
							// Researchers are skipped because their level cap comes from their
							// skill, which the researcher row further down sets.
							if(c.type_ == data.Character.TYPE_RESEARCHER) {
								continue;
							}
							c.level_ = 99;
						}
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Takes the last popEventData_ entry and reads its population_ at the
						// current map's id, so that array must be long enough for every map id.
						int ru = apdat_.popEventData_.Length-1;
						var d = apdat_.popEventData_[ru];
						int hl = apdat_.map_.GetMapData().id_;
						apdat_.save_.ints[18] = d.population_[hl];
						apdat_.save_.ints[22] = 99;
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 研究員 lv max.
						foreach(var c in apdat_.characters_) {
							if(c.type_ != data.Character.TYPE_RESEARCHER) {
								continue;
							}
							var skillData = c.GetSkill();
							// Researchers with no skill data are left unchanged, because their cap
							// cannot be read.
							if(skillData == null) {
								continue;
							}
							c.level_ = skillData.levelMax_;
						}
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 角色 find.
						foreach(var c in apdat_.characters_) {
							if(c == null) {
								continue;
							}
							c.state_ = 1;
						}
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 研究員 speciality find/.
						foreach(var c in apdat_.characters_) {
							// Characters whose researcherCharaId_ is -1 are not researchers and
							// are skipped.
							if(c.researcherCharaId_ == -1) {
								continue;
							}
							c.FindResearcher();
						}
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 芯片 find.
						foreach(var c in apdat_.chipModels_) {
							if(c == null) {
								continue;
							}
							// Each chip gets 99 build stock, and then its state changes to 1.
							c.AddBuildStock(99);
							c.ChangeState(1);
						}
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 車両 find.
						foreach(var c in apdat_.carModels_) {
							if(c == null) {
								continue;
							}
							c.state_ = 1;
							c.AddStock(99);
						}
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 道具 find.
						foreach(var c in apdat_.itemData_) {
							c.AddStock(99);
						}
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 地図 find.
						foreach(var c in apdat_.mapList_) {
							c.ChangeState(1);
						}
					}
				}
				else if(select_ == i++) {
					// Repeat rather than pulse checks are used, so holding LEFT or RIGHT keeps
					// stepping by 10000 per repeat.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						apdat_.AddMoney(10000);
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						apdat_.SubMoney(10000);
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						// Wraps within 0 to 9998. For example, 9995 + 10 = 10005 becomes 10005 %
						// 9999 = 6, and 5 − 10 + 9999 = 9994 stays 9994. The value 9999 itself is
						// never reached.
						apdat_.sysSave_.ints[16] = (apdat_.sysSave_.ints[16]+10)%9999;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						apdat_.sysSave_.ints[16] = (apdat_.sysSave_.ints[16]-10+9999)%9999;
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						apdat_.AddPoint(10);
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						apdat_.SubPoint(10);
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						// Steps by 1000 with no upper bound. Going down, the value is clamped at
						// 0.
						apdat_.save_.ints[18] += 1000;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						apdat_.save_.ints[18] = AppData.ClampMin(apdat_.save_.ints[18] - 1000, 0);
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						apdat_.save_.ints[22]++;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						// The lower bound here is 1, not 0. RIGHT has no upper bound.
						apdat_.save_.ints[22] = AppData.ClampMin(apdat_.save_.ints[22]-1, 1);
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						// ints[10] is kept in 0 to 11, and GetText shows it plus one. For example,
						// 11 + 1 wraps to 0, and 0 − 1 + 12 wraps to 11.
						apdat_.save_.ints[10] = (apdat_.save_.ints[10]+1)%12;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						apdat_.save_.ints[10] = (apdat_.save_.ints[10]-1+12)%12;
					}
					// These lines run on every frame while this row is selected, not only on a key
					// press. The value in ints[9] is recomputed from the month, and the season
					// chips are refreshed each time.
					int month = apdat_.save_.ints[10]+1;
					apdat_.save_.ints[9] = apdat_.GetSeason(month);
					apdat_.ChangeSeasonChip(apdat_.save_.ints[9]);
				}
				else if(select_ == i++) {
					// 菜單開放
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Calls OpenMenu for menu ids 0 to 24.
						for(int j = 0; j < 25; j++) {
							apdat_.OpenMenu(j, true);
						}
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// The debug form is popped before the map selection is pushed, so the
						// selection form replaces this menu instead of stacking on it.
						Pop();
						return Push(SubForm.CreateMapSelect(true, false));
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// This path does not return after Pop, so the cursor handling and frame
						// counters below still run for this frame.
						Pop();
						apdat_.LevelTownUp();
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						foreach(var c in apdat_.eventData_) {
							if(c == null) {
								continue;
							}
							c.execNum_ = 0;
						}
					}
				}
				else if(select_ == i++) {
					// skipFrame.
					if(canvas_.CheckKeyPulse(KEY.ENTER)
					|| canvas_.CheckKeyRepeat(KEY.RIGHT)
					|| canvas_.CheckKeyRepeat(KEY.LEFT)) {
						// ENTER, LEFT and RIGHT all flip the same flag. The same pattern is used
						// for every other on/off row except the ones with their own key sets.
						apdat_.frmGame_.skipFrame_ = !apdat_.frmGame_.skipFrame_;
					}
				}
				else if(select_ == i++) {
					// event Index.
					int max = apdat_.eventData_.Length;
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						eventIndex_ = (eventIndex_+1)%max;
						// Null slots in eventData_ are stepped over in the direction of travel, so
						// the index lands on an existing event.
						while(apdat_.eventData_[eventIndex_] == null) {
							eventIndex_ = (eventIndex_+1)%max;
						}
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						eventIndex_ = (eventIndex_-1+max)%max;
						while(apdat_.eventData_[eventIndex_] == null) {
							eventIndex_ = (eventIndex_-1+max)%max;
						}
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						apdat_.ExecEvent(eventIndex_, null, "", -1);
					}
				}
				else if(select_ == i++) {
					// MissionManager.targetValueToOne_.
					if(canvas_.CheckKeyPulse(KEY.ENTER)
					|| canvas_.CheckKeyRepeat(KEY.RIGHT)
					|| canvas_.CheckKeyRepeat(KEY.LEFT)) {
						MissionManager.targetValueToOne_ = !MissionManager.targetValueToOne_;
					}
				}
				else if(select_ == i++) {
					// 季節事件発見.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						foreach(var c in apdat_.seasonEventData_) {
							c.ChangeState(1);
						}
					}
				}
				else if(select_ == i++) {
					// seasonEventNumMax_.
					if(canvas_.CheckKeyPulse(KEY.ENTER) || canvas_.CheckKeyRepeat(KEY.RIGHT) || canvas_.CheckKeyRepeat(KEY.LEFT)) {
						apdat_.game_.seasonEventNumMax_ = !apdat_.game_.seasonEventNumMax_;
					}
				}
				else if(select_ == i++) {
					// seasonEventSpecialChara_.
					if(canvas_.CheckKeyPulse(KEY.ENTER) || canvas_.CheckKeyRepeat(KEY.RIGHT) || canvas_.CheckKeyRepeat(KEY.LEFT)) {
						apdat_.game_.seasonEventSpecialChara_ = !apdat_.game_.seasonEventSpecialChara_;
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Pushes the season event list without popping this form, so the list
						// opens on top of the debug menu.
						return Push(new SubForm(SubForm.SEASON_EVENT_LIST));
					}
				}
				else if(select_ == i++) {
					// 全删除
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						apdat_.map_.allHumans_.RemoveAllElements();
					}
				}
				else if(select_ == i++) {
					// ポップアップ追加.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, 0, "");
					}
				}
				else if(select_ == i++) {
					// loadAfterSave_.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						// Both directions flip the flag, so LEFT and RIGHT act the same. ENTER
						// does nothing on this row.
						apdat_.loadAfterSave_ = !apdat_.loadAfterSave_;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						apdat_.loadAfterSave_ = !apdat_.loadAfterSave_;
					}
				}
				else if(select_ == i++) {
					// ranking.
					int max = apdat_.rankingData_.Length;
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						rankingIndex_ = (rankingIndex_ + 1) % max;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						rankingIndex_ = (rankingIndex_ - 1 + max) % max;
					}
					// This is a separate if, not an else-if, so a RIGHT or LEFT repeat and ENTER
					// in the same frame both take effect. The first argument counts down from 100
					// as the index rises: index 0 passes 100, and index 2 passes 98.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						return Push(SubForm.CreateRankingBonus(100 - rankingIndex_, apdat_.rankingData_[rankingIndex_]));
					}
				}
				else if(select_ == i++) {
					// 人流突发事件.
					if(canvas_.CheckKeyRepeat(KEY.LEFT)
					|| canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						apdat_.game_.rush_ = !apdat_.game_.rush_;
					}
				}
				else if(select_ == i++) {
					//活动条件.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Runs every level listed in EVENT_LEVELS in array order, then pops the
						// form to return to the game.
						int[] levels = data.CharaEventData.EVENT_LEVELS;
						for(int j = 0; j < levels.Length; j++) {
							data.CharaEventData.ExecEvent(levels[j], 0, types.CHARA_EVENT.TYPE_FORM_DEBUG);
						}
						return Pop();
					}
				}
				else if(select_ == i++) {
					// 成本表示.
					if(canvas_.CheckKeyPulse(KEY.ENTER)
					|| canvas_.CheckKeyRepeat(KEY.RIGHT)
					|| canvas_.CheckKeyRepeat(KEY.LEFT)) {
						apdat_.showHpCost_ = !apdat_.showHpCost_;
					}
				}
				else if(select_ == i++) {
					// 菜单解放.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Runs event 7 directly. Unlike the event row above, this row takes no
						// index.
						apdat_.ExecEvent( 7, null, "", -1);
						return Pop();
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						apdat_.CollectRent();
						return Pop();
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// The rows for 使用费回收 and 点数回收 differ only in the first argument, 1 or 2.
						// Each pops the form afterwards.
						apdat_.CollectReward(1, false);
						return Pop();
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						apdat_.CollectReward(2, false);
						return Pop();
					}
				}
				else if(select_ == i++) {
					// entranceLV up.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Always raises the entrance of maps_[0], while the background row below
						// uses the current map_.
						var m = apdat_.maps_[0];
						m.LevelEntranceUp();
						return Pop();
					}
				}
				else if(select_ == i++) {
					// background lv up.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						apdat_.map_.LevelBackgroundUp();
						return Pop();
					}
				}
				else if(select_ == i++) {
					// BGM change.
					int max = AppData.SOUND_FILENAMES[0].Length;
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						bgmIndex_ = (bgmIndex_+1)%max;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						bgmIndex_ = (bgmIndex_-1+max)%max;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Stops all sound effects first, so the chosen BGM is heard alone.
						apdat_.StopAllSe();
						apdat_.PlayBgm(AppData.BGM[bgmIndex_]);
					}
				}
				else if(select_ == i++) {
					// SE change.
					int max = AppData.SOUND_FILENAMES[1].Length;
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						seIndex_ = (seIndex_+1)%max;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						seIndex_ = (seIndex_-1+max)%max;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Stops the BGM entry currently selected on the BGM row, then all sound
						// effects, and then plays the chosen one.
						apdat_.StopBgm(AppData.BGM[bgmIndex_]);
						apdat_.StopAllSe();
						apdat_.PlaySe(AppData.SE[seIndex_]);
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Switches to the sprite viewer without resetting select_, so returning
						// through ChangeState puts the cursor back at row 0.
						state_ = STATE_CHARA;
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						mapIndex_ = (mapIndex_+1)%apdat_.mapList_.Length;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						mapIndex_ = (mapIndex_-1+apdat_.mapList_.Length)%apdat_.mapList_.Length;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// 起动書き換え.
						if( !apdat_.NewGame(mapIndex_)) {
							return Push("游戏开始失败");
						}
						apdat_.frmGame_.Init();
						return Pop();
					}
				}
				else if(select_ == i++) {
					//dialog.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						// There are 8 dialog types, 0 to 7, and GetText shows the upper bound as
						// 7.
						dialogIndex_ = (dialogIndex_+1)%8;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						dialogIndex_ = (dialogIndex_-1+8)%8;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Type 3 draws the train set of its argument and type 6 a title and a text parted
						// by a tab, so those two get them.
						return Push(SubForm.MakeDialog(dialogIndex_, dialogIndex_ == 6 ? "对话消息\t对话消息" : "对话消息", "了解", 0, "信息",
							dialogIndex_ == 3 ? new TrainSet("对话消息", new CarModel[]{apdat_.carModels_[0]}) : null));
					}

				}
				else if(select_ == i++) {
					//event msg.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						eventMsgIndex_ = (eventMsgIndex_+1)%apdat_.eventMsgs_.Length;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						eventMsgIndex_ = (eventMsgIndex_-1+apdat_.eventMsgs_.Length)%apdat_.eventMsgs_.Length;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						string evCharaName = null;
						int[] args = null;
						// Only message indexes 4, 6 and 16 receive arguments here. Every other
						// index gets null arguments and a null character name.
						if(eventMsgIndex_ == 4) {
							// 列車編成数.
							args = new int[] {
								0, 1
							};
						}
						else if(eventMsgIndex_ == 6) {
							// 購入候補、商品情報.
							int chipModelId = 126;
							args = new int[] {
								chipModelId,
							};
							// The fixed chip model is set to level 2 before the message is pushed,
							// so chipModels_ must have a non-null entry at that index.
							apdat_.chipModels_[chipModelId].level_ = 2;
						}
						else if(eventMsgIndex_ == 16) {
							// 雇用候補、求職者情報.
							int charaId = 1;
							args = new int[] {
								charaId
							};
							// The name string joins a label and the character id with a tab, in
							// the same tab-separated form the dialogs use.
							evCharaName = "自由职业者\t" + charaId;
						}
						return Push(SubForm.MakeEvent(eventMsgIndex_, evCharaName, args));
					}
				}
				else if(select_ == i++) {
					//talk.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						talkIndex_ = (talkIndex_+1)%apdat_.talks_.Length;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						talkIndex_ = (talkIndex_-1+apdat_.talks_.Length)%apdat_.talks_.Length;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						return Push(SubForm.MakeTalkForm(talkIndex_, null));
					}
				}
				else if(select_ == i++) {
					//news.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						newsIndex_ = (newsIndex_+1)%apdat_.news_.Length;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						newsIndex_ = (newsIndex_-1+apdat_.news_.Length)%apdat_.news_.Length;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						return Push(SubForm.MakeNews(newsIndex_));
					}
				}
				else if(select_ == i++) {
					//debug form Index.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						return Push(new SubForm(SubForm.DEBUGFORM_INDEX));
					}
				}
				else if(select_ == i++) {
					//map select menu.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						// Three menu variants, 0 to 2, and each one below passes a different int
						// array to CreateMapSelectMenu.
						mapSelectMenuIndex_ = (mapSelectMenuIndex_+1)%3;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						mapSelectMenuIndex_ = (mapSelectMenuIndex_-1+3)%3;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// The menu is for the map being played, and the debug form is popped first as
						// for 地图选择, so that the map load leaves no debug form under the game screen.
						Pop();
						if(mapSelectMenuIndex_ == 0) {
							return Push(SubForm.CreateMapSelectMenu(apdat_.map_.GetMapData().id_, new int[]{0}, true, false));
						}
						else if(mapSelectMenuIndex_ == 1) {
							return Push(SubForm.CreateMapSelectMenu(apdat_.map_.GetMapData().id_, new int[]{2, 1}, true, false));
						}
						else if(mapSelectMenuIndex_ == 2) {
							return Push(SubForm.CreateMapSelectMenu(apdat_.map_.GetMapData().id_, new int[]{3, 1}, true, false));
						}
					}
				}
				else if(select_ == i++) {
					//train select menu.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						return Push(new SubForm(SubForm.TRAINSET_SELECT));
					}
				}
				else if(select_ == i++) {
					//train formation.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						return Push(SubForm.CreateTrainSet(0));
					}
				}
				else if(select_ == i++) {
					//mail.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						mailIndex_ = (mailIndex_+1)%apdat_.mailData_.Length;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						mailIndex_ = (mailIndex_-1+apdat_.mailData_.Length)%apdat_.mailData_.Length;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						var v = apdat_.mailData_[mailIndex_];
						// Queues the selected mail as a popup and pops the debug form, so the
						// popup appears over the game.
						PopupSystem.GetInstance().CreatePopup(Popup.Type.Mail, v.chara_, v.popup_, false, "", v);
						return Pop();
					}
				}
				else if(select_ == i++) {
					//researcher level up.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						return Push(SubForm.CreateResearcherLevelUp(new Researcher(4)));
					}
				}
				else if(select_ == i++) {
					//monthly.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Starts the monthly report on the game form and pops, so the report runs
						// in the game view.
						apdat_.frmGame_.StartMonthlyReport(0);
						return Pop();
					}
				}
				else if(select_ == i++) {
					//town level up.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						return Push(SubForm.CreateMapLevelUp(0, 0, 0));
					}
				}
				else if(select_ == i++) {
					//timezone color.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						apdat_.timezoneColorEnable_ = !apdat_.timezoneColorEnable_;
					}
				}
				else if(select_ == i++) {
					// 年間報告.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Passes a fresh all-zero array of seven ints, so the report opens with
						// zero values.
						return Push(SubForm.CreateYearlyReport(new int[7]));
					}
				}
				else if(select_ == i++) {
					// 全国ランキング.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						return Push(new SubForm(SubForm.RANKING));
					}
				}
				else if(select_ == i++) {
					// 全国ランキングボーナス結果.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Pushes three result dialogs in one frame and returns true without
						// popping the debug form. Each message carries placeholders that the
						// string after "确认" fills, with a tab separating the two values in the
						// last one.
						Push(SubForm.MakeDialog(6, "年度排名奖励\t道具「<0>」get!", "了解", 0, "确认", "N槽"));
						Push(SubForm.MakeDialog(6, "年度排名新纪录奖金\t人口增加了<0>人!", "了解", 0, "确认", "100"));
						Push(SubForm.MakeDialog(6, "助成金(剩余<0>年)\t<1>元入手!", "了解", 0, "确认", "2\t"+Comma(100000L)));
						return true;
					}
				}
				else if(select_ == i++) {
					// 人発見.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						charaIndex_ = (charaIndex_+1)%apdat_.characters_.Length;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						charaIndex_ = (charaIndex_-1+apdat_.characters_.Length)%apdat_.characters_.Length;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// Sends the selected character index as the second value of a custom
						// event.
						apdat_.ExecEvent(types.CHARA_EVENT.EVENT_CUSTOM, new int[]{27, charaIndex_}, "", -1);
					}
				}
				else if(select_ == i++) {
					// 芯片発見.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						chipModelIndex_ = (chipModelIndex_+1)%apdat_.chipModels_.Length;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						chipModelIndex_ = (chipModelIndex_-1+apdat_.chipModels_.Length)%apdat_.chipModels_.Length;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						// The chip, car and route rows share one pattern: the first int differs
						// per row, and the selected index goes second.
						apdat_.ExecuteScript(new int[]{29, chipModelIndex_});
					}
				}
				else if(select_ == i++) {
					// 車両発見.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						carModelIndex_ = (carModelIndex_+1)%apdat_.carModels_.Length;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						carModelIndex_ = (carModelIndex_-1+apdat_.carModels_.Length)%apdat_.carModels_.Length;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						apdat_.ExecuteScript(new int[]{28, carModelIndex_});
					}
				}
				else if(select_ == i++) {
					// 路線発見.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						routeIndex_ = (routeIndex_+1)%apdat_.routeData_.Length;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						routeIndex_ = (routeIndex_-1+apdat_.routeData_.Length)%apdat_.routeData_.Length;
					}
					else if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						apdat_.ExecuteScript(new int[]{18, routeIndex_});
					}
				}
				else if(select_ == i++) {
					// 研究時間加速.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
						// Wraps within 0 to 998. For example, 998 + 1 becomes 0, and 0 − 1 becomes
						// 998.
						researchProgressTime_ = (researchProgressTime_+1)%999;
					}
					else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
						researchProgressTime_ = (researchProgressTime_-1+999)%999;
					}
					// This is a separate if, so a step and ENTER in the same frame advance
					// research by the new value.
					if(canvas_.CheckKeyPulse(KEY.ENTER)) {
						ResearchManager.GetInstance().ProgressAllResearches(researchProgressTime_);
					}
				}
				else if(select_ == i++) {
					// admob.
					if(canvas_.CheckKeyRepeat(KEY.RIGHT)
					|| canvas_.CheckKeyRepeat(KEY.LEFT)
					) {
						// ENTER does not flip this flag. Only LEFT and RIGHT do.
						Config.ADMOB_ENABLE = !Config.ADMOB_ENABLE;
					}
				}
				else if(select_ == i++) {
					// debug表示.
					if(canvas_.CheckKeyPulse(KEY.ENTER)
					|| canvas_.CheckKeyRepeat(KEY.RIGHT)
					|| canvas_.CheckKeyRepeat(KEY.LEFT)
					) {
						MyConfig.DEBUG_GAME_FORM = !MyConfig.DEBUG_GAME_FORM;
						// The view range is refreshed right after the flag flips, so the map
						// reflects the new debug setting at once.
						apdat_.map_.UpdateViewRange();
					}
				}
				else if(select_ == i++) {
					if(canvas_.CheckKeyPulse(KEY.ENTER)
					|| canvas_.CheckKeyRepeat(KEY.RIGHT)
					|| canvas_.CheckKeyRepeat(KEY.LEFT)
					) {
						apdat_.frmGame_.catchHumanEnable_ = !apdat_.frmGame_.catchHumanEnable_;
					}
				}

				// 選択.
				i = GetText()[STATE_MAIN].Length; // the else-if chain stops counting at the selected row
				// The window is 12 rows over 68 rows here, so scrollValue_ ranges from 0 to i − 12
				// = 56, and the modulus i − 12 + 1 = 57 covers that range. Moving UP from row 0
				// wraps the cursor to 67, and since 67 equals i − 1, the scroll jumps to 56 so the
				// last row is visible.
				if(canvas_.CheckKeyRepeat(KEY.UP)) {
					select_--;
					if(select_ < 0) {
						select_ = i-1;
					}
					if(select_ < scrollValue_) {
						// Applies only when the cursor moves above the window. For example, with
						// select_ going from 1 to 0 while the scroll is 1, the result is (1 − 1 +
						// 57) % 57 = 0.
						scrollValue_ = ((scrollValue_-1+(i - 12 +1)) % (i - 12 + 1));
					}
					else if(select_ == i-1) {
						scrollValue_ = i - 12;
					}
				}
				else if(canvas_.CheckKeyRepeat(KEY.DOWN)) {
					select_++;
					if(select_ > i-1) {
						select_ = 0;
					}
					if(select_ > scrollValue_+12-1) {
						// Applies only when the cursor moves below the window. For example, going
						// from row 11 to row 12 with the scroll at 0 makes the scroll 1. Wrapping
						// from row 67 to 0 does not trigger this, and the branch below resets the
						// scroll to 0.
						scrollValue_ = ((scrollValue_+1) % (i - 12 + 1));
					}
					else if(select_ == 0) {
						scrollValue_ = 0;
					}
				}

				if(apdat_.IsPushSoftLabel(3)) {
					// Soft label 3 closes the whole debug form from the list screen.
					return formMan_.Pop();
				}
			}
			else if(state_ == STATE_CHARA) {
				// The modulus keeps the counter from overflowing. When it reaches int.MaxValue, it
				// becomes int.MaxValue % int.MaxValue = 0.
				sebFrame_ = (sebFrame_+1)%int.MaxValue;
				int max = apdat_.characters_.Length;
				if(canvas_.CheckKeyRepeat(KEY.RIGHT)) {
					characterIndex_ = (characterIndex_+1)%max;
					sebFrame_ = 0;
				}
				else if(canvas_.CheckKeyRepeat(KEY.LEFT)) {
					characterIndex_ = (characterIndex_-1+max)%max;
					sebFrame_ = 0;
				}

				if(apdat_.IsPushSoftLabel(3)) {
					// In the sprite viewer, soft label 3 goes back to the list rather than closing
					// the form, and ChangeState resets the cursor and scroll.
					ChangeState(STATE_MAIN);
				}
			}

			frame_ = (frame_+1)%int.MaxValue;
			// frame2_ grows by one only when frame_ is a multiple of 10. For example, frame_
			// values 10, 20 and 30 take frame2_ from 0 to 3.
			frame2_ = (frame2_+(frame_%10 == 0?1:0))%int.MaxValue;
			return true;
		}

		public override void Draw(Graphics g) {
			base.Draw(g);

			// Fetches the table once per draw, so labels and values match the state after this
			// frame's Update.
			var texts = GetText();
			g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
			g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
			if(state_ == STATE_MAIN) {

				// リスト表示.
				g.PushFont(FONT.DEFAULT_PSP);
				g.SetColor(AppData.DEF_COLOR_WHITE);
				// Draws at most 12 rows from scrollValue_ on, 14 px apart from y = 20. Labels go
				// at x = 20 and values at x = 130, and the loop stops early if the list ends
				// inside the window.
				for(int i = 0; i < 12 && i < texts[state_].Length; i++) {
					int index = scrollValue_+i;
					if(index >= texts[state_].Length) {
						break;
					}
					g.DrawString(texts[state_][index][0], 20, 20+i*14);
					g.DrawString(texts[state_][index][1], 130, 20+i*14);

					if(select_ == index) {
						// frame2_ % 2 * −1 gives 0 or −1, so the arrow moves up one pixel on
						// alternate frame2_ steps.
						g.DrawString("⇒", 5, 20+i*14+frame2_%2 * -1);
					}

					// Registers each row as a touch target. The row index is ORed into KEY.UP, and
					// GetTouchValue and SetTouchValue mask the low 16 bits off to find the KEY.UP
					// case.
					surface.GameView.AddTouch(g, TOUCH.SELECT_MOVE, 5, 20+i*14, 220, 11, KEY.UP | index, TouchOption.Create(16));
				}
				g.PopFont();

				// Registers a drag strip at the right edge. The options give the row count, the
				// 12-row window and KEY.UP, so dragging moves the scroll position reported under
				// KEY.RIGHT together with the cursor.
				surface.GameView.AddTouch(g, TOUCH.LIST_DRAG, 232, 21, 5, 170, KEY.RIGHT,
					TouchOption.Create(new int[]{texts[state_].Length, 12, KEY.UP})
					.Flag(TouchOption.FLAG_WITH_SELECT_MOVE)
				);

				// softLabel.
				int y = view_.GetGameHeight()-20;
				// The four buttons send ENTER, LEFT, RIGHT and SOFT_RIGHT. Each one's position
				// shifts by 0 or 1 px, toggling every 10 frames through frame_ / 10 % 2, with the
				// axis and direction varying per button.
				surface.GameView.AddTouch(g, TOUCH.LEFT,   20-frame_/10%2*1,      y, apdat_.resCom_.seb[SEB.HARI], 3, KEY.ENTER,
					TouchOption.Create().Margin(30, 10, 20, 20));
				surface.GameView.AddTouch(g, TOUCH.RIGHT,  60, y-frame_/10%2*1, apdat_.resCom_.seb[SEB.HARI], 2, KEY.LEFT,
					TouchOption.Create().Margin(15, 15, 20, 20));
				surface.GameView.AddTouch(g, TOUCH.RIGHT, 100, y+frame_/10%2*1, apdat_.resCom_.seb[SEB.HARI], 0, KEY.RIGHT,
					TouchOption.Create().Margin(15, 15, 20, 20));
				surface.GameView.AddTouch(g, TOUCH.LEFT, 140+frame_/10%2*1,      y, apdat_.resCom_.seb[SEB.HARI], 1, KEY.SOFT_RIGHT,
					TouchOption.Create().Margin(10, 20, 20, 20));

				DrawSelectButton(g);
			}
			else if(state_ == STATE_CHARA) {
				// Paints gray over the black fill, so the viewer has its own background.
				Lib.FillBox(g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), AppData.ColorGray);
				var chara = apdat_.characters_[characterIndex_];
				// ID/Name.
				g.SetColor(AppData.ColorWhite);
				g.DrawString("ID ← " + chara.id_ + " →", 15, 10);
				g.DrawString(chara.name_, 15, 25);

				// 自画像.
				int x, dstY, srcY, n;

				// 通常.
				x = 20; dstY = 70; srcY = 0;
				for(n = 0; n < 4; n++) {
					// Draws four poses 25 px apart in each row, with srcY + n choosing the pose
					// row. Each pair of loops fills a left column starting at x = 20 and a right
					// one starting at x = 120.
					apdat_.DrawHuman(g, x+n*25, dstY, srcY+n, sebFrame_, chara, 100, -1);
				}
				x = 120; dstY = 70; srcY = 4;
				for(n = 0; n < 4; n++) {
					apdat_.DrawHuman(g, x+n*25, dstY, srcY+n, sebFrame_, chara, 100, -1);
				}

				// 衝突.
				dstY += 35;
				x = 20; dstY = 105; srcY = 8;
				for(n = 0; n < 4; n++) {
					apdat_.DrawHuman(g, x+n*25, dstY, srcY+n, sebFrame_, chara, 100, -1);
				}
				x = 120; dstY = 105; srcY = 16;
				for(n = 0; n < 4; n++) {
					apdat_.DrawHuman(g, x+n*25, dstY, srcY+n, sebFrame_, chara, 100, -1);
				}


				// ポイント.
				dstY = 140;
				x = 20; dstY = 140; srcY = 32;
				for(n = 0; n < 4; n++) {
					// This left group passes frame 0 instead of sebFrame_, so it stays still while
					// the right group with the same poses animates. Both pass 0 as the last
					// argument, while the other groups pass −1.
					apdat_.DrawHuman(g, x+n*25, dstY, srcY+n, 0, chara, 100, 0);
				}
				x = 120; dstY = 140; srcY = 32;
				for(n = 0; n < 4; n++) {
					apdat_.DrawHuman(g, x+n*25, dstY, srcY+n, sebFrame_, chara, 100, 0);
				}

				// 傷.
				dstY += 35;
				x = 20; dstY = 175; srcY = 24;
				for(n = 0; n < 4; n++) {
					apdat_.DrawHuman(g, x+n*25, dstY, srcY+n, sebFrame_, chara, 100, -1);
				}
				x = 120; dstY = 175; srcY = 28;
				for(n = 0; n < 4; n++) {
					apdat_.DrawHuman(g, x+n*25, dstY, srcY+n, sebFrame_, chara, 100, -1);
				}

				dstY += 35;




				int y = view_.GetGameHeight()-20;
				// The viewer registers only ENTER and SOFT_RIGHT buttons. LEFT and RIGHT for
				// changing characters come from keys handled in Update.
				surface.GameView.AddTouch(g, TOUCH.LEFT,  20-frame_/10%2*1,  y, apdat_.resCom_.seb[SEB.HARI], 3, KEY.ENTER,
					TouchOption.Create().Margin(30, 10, 20, 20));
				surface.GameView.AddTouch(g, TOUCH.LEFT, 140+frame_/10%2*1, y, apdat_.resCom_.seb[SEB.HARI], 1, KEY.SOFT_RIGHT,
					TouchOption.Create().Margin(10, 20, 20, 20));
			}
		}

		/// <summary>
		/// Draws a 60 by 30 button in the bottom-right corner, labelled 決定, that sends ENTER when
		/// touched.
		/// </summary>
		private void DrawSelectButton(Graphics g) {
			// SELECT.
			int width = 60;
			int height = 30;

			int x = view_.GetGameWidth()-width;
			int y = view_.GetGameHeight()-height;
			// select box.
			g.SetColor(AppData.DEF_CURSOR_COLOR);
			g.DrawRect2(x, y, width+1, height+1);
			
			// ENTER.
			if(canvas_.CheckKeyState(KEY.ENTER)) {
				g.SetColor(0, 255, 255);
				g.FillRect(x+1, y+1, width, height);
			}
			Lib.DrawString2(g, "決定", x, y, width, height, FONT.X3_WHITE);

			surface.GameView.AddTouch(g, TOUCH.SELECT, x, y, width, height, KEY.ENTER, TouchOption.Create().Margin(0, 0, 0, 0));
		}

		public override bool Resume() {
			base.Resume();
			return true;
		}



		public override bool Finish() {
			base.Finish();
			return true;
		}

		/// <summary>
		/// Changing screens always resets the cursor to the first row, and the window to the top.
		/// </summary>
		private void ChangeState(int state) {
			state_ = state;
			select_ = 0;
			scrollValue_ = 0;
		}
		
		public override int GetTouchValue(int type, int index) {
			// Keeps only the high 16 bits. A row target registered as KEY.UP | index therefore
			// matches the KEY.UP case and reads the cursor, while KEY.RIGHT reads the scroll
			// position.
			type = (int)(type & 0xFFFF0000L);
			switch(type) {
			case KEY.UP:
				return select_;
			case KEY.RIGHT:
				return scrollValue_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value) {
			// Applies the same masking as GetTouchValue, so touch input can set the cursor or
			// scroll directly. Any other type goes to the base class.
			type = (int)(type & 0xFFFF0000L);
			switch(type) {
			case KEY.UP:
				select_ = value;
				break;
			case KEY.RIGHT:
				scrollValue_ = value;
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}
	}
}
