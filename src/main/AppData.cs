/*
 * Collects the day's rent, usage fees, lamp points and population from the first map's buildings,
 * adds a season bonus, and queues a floating label over each paying building. Those labels live in
 * collectFukidashis_: the Collect methods add them, UpdateCollectFukidashi ages or drops them, and
 * DrawCollectFukidashi renders what remains. The same partial class also picks facilities for
 * characters by weighted random scores, keeps the target customer slots, raises the town level
 * when population thresholds are met, and ranks maps. It stores per-map records in sysSave_.pros
 * (highscore, rank, station name, last profits) and menu open and new bitmasks in sysSave_.lngs.
 * Remaining helpers cover high-speed mode flags, play time, seasons and ground or underground
 * affinity.
 */
namespace main
{
	using UnityEngine;
	using kairo.unity.ui;
	using kairo.unity.util;
	using kairo.unity.form;
	using game;
	using java.lang;
	using data;
	using java.util;
	using System;
	using System.Reflection;
	using kairo.unity.graph;
	using system.billing;
	using kairo.unity.sound;
	using ext.util;
	using kairo.unity;
	using form;

	//------------------------------
	//Class定義
	public partial class AppData : SaveRecorder
	{
		public void CollectRent()
		{
			//--------
			//回収対象施設検知
			//家賃を設定している施設だけにする

			Vector<Building> targetBuildings = apdat_.map_.facilities_.Where((Building b) =>
			{
				// A building pays rent only when its rent is positive, it is not under
				// construction and it is not wanted, so a zero-rent building never gets a label.
				return b.GetRent() > 0 && !b.IsConstructing() && !b.IsWanted();
			});

			//--------
			//施設が見つからなかった場合

			if(targetBuildings.IsEmpty())
			{
				// With no paying buildings only this notice appears: no sound event runs, no money
				// is added and no labels are queued.
				game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, "今日的租金无法回收");
				return;
			}

			//--------
			//SE

			ExecEvent(79);

			//--------
			//回収計算

			int collectRentSum = targetBuildings.Select((Building b) => { return b.GetRent(); }).Sum();

			//--------
			//シーズンボーナス

			int seasonBonus = 0;

			// Rent always looks up season bonus type 0, while CollectReward looks up its type
			// through REWARD_SEASON_BONUS_TYPES.
			SeasonBonusData sbData = SearchSeasonBonus(save_.ints[(int)SaveData.INT.Season], 0);
			// The bonus is all or nothing: with effectLimit_ 10000, a sum of 12000 gets no bonus
			// at all rather than a capped one.
			if(sbData != null && collectRentSum <= sbData.effectLimit_)
			{
				seasonBonus = GetSeasonBonusGain(sbData, collectRentSum);
			}

			//--------
			//報酬付与

			apdat_.AddMoney(collectRentSum + seasonBonus, true, BalanceRecordType.Rent);

			//--------
			//リザルトポップアップの追加

			foreach(Building b in targetBuildings)
			{
				MapChip mapchip = b.mapchip_;
				// Type 0 marks a rent label, which DrawCollectFukidashi draws with colour type 0
				// and the money image.
				AddCollectFukidashi(0, b.GetRent(), mapchip.floor_, mapchip.xi_, mapchip.yi_, mapchip.depth_, b.model_.id_);
			}

			//--------
			//リザルト

			string msg = "";
			msg += LT("今日的<0>集计中…", "租金");
			msg += "\n<pic=money><co=0000ff>" + LT("<0>万", Comma(collectRentSum)) + "</co> " + LT("回收了！");
			if(seasonBonus > 0)
			{
				// The displayed percentage is value_ minus 100, so a bonus with value_ 120 is
				// shown as 20%.
				msg += "\n" + LT("还有<0>奖金<1>% <2>GET!", SEASON_STRS[save_.ints[(int)SaveData.INT.Season]]+"\t"+(sbData.value_-100)+"\t"+"<co=0000ff>"+LT("<0>万", Comma(seasonBonus))+"</co>");
			}
			game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, msg);
		}

		/**
		 * typeは1:使用費、2:ポイント、4:人口
		 */
		public void CollectReward(int type, bool quiet = false)
		{
			//--------
			//回収対象施設検知
			Map map = maps_[0];
			// Candidates are the first map's facilities plus its enter wickets, exit wickets and
			// ticket machines; for type 1 the non-facility part is later booked as fare.
			java.util.Vector<Building> buildings = map.facilities_.Concat(map.enterWickets_).Concat(map.exitWickets_).Concat(map.ticketMachines_);

			//報酬種別3の施設は報酬種別を元に戻す
			buildings.Where((Building b) =>
			{
				// Buildings on reward type 3 are restored before the type filter. This runs on
				// every call, including quiet calls and calls that end with no targets.
				return b.GetRewardType() == 3;
			}).ForEach((Building b) =>
			{
				b.RestoreRewardType();
			});

			Vector<Building> targetBuildings = buildings.Where((Building b) =>
			{
				// A target must match the requested type, have a positive pending reward, and be
				// neither under construction nor wanted.
				return b.GetRewardType() == type && b.GetRewardNum() > 0 && !b.IsConstructing() && !b.IsWanted();
			});

			//--------
			//該当施設が見つからなかった場合
			if(targetBuildings.IsEmpty())
			{
				string msg;
				if(type == 1)
				{
					msg = "今日的使用费用回收了";
				} else if(type == 2)
				{
					msg = "今日<pic=lamp>点数未能回收";
				} else if(type == 4)
				{
					msg = "今日人口未增加";
				} else
				{
					// Types other than 1, 2 and 4 return here silently when nothing matches, so
					// they get no notice popup.
					return;
				}
				game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, msg);
				return;
			}

			//--------
			//推奨イベント実行
			if(type == 1)
			{
				// Only types 1 and 2 run an event; population collection runs none.
				ExecEvent(78);
			} else if(type == 2)
			{
				ExecEvent(77);
			}

			//--------
			//報酬計算
			int collectNum = targetBuildings.Select((Building b) => { return b.GetRewardNum(); }).Sum();
			if(type == 4)
			{
				// For population the collected amount is the monthly population figure from the
				// save, not the buildings' sum, although the buildings' reward numbers still feed
				// the labels and are reset below.
				collectNum = save_.ints[(int)SaveData.INT.PopulationMonth];
			} else
			{
				collectNum = targetBuildings.Select((Building b) => { return b.GetRewardNum(); }).Sum();
			}

			//--------
			//シーズンボーナス
			int seasonBonus = 0;
			
			// REWARD_SEASON_BONUS_TYPES is indexed by the raw type, so it needs entries up to
			// index 4.
			SeasonBonusData sbData = SearchSeasonBonus(save_.ints[(int)SaveData.INT.Season], REWARD_SEASON_BONUS_TYPES[type]);
			if(sbData != null && collectNum <= sbData.effectLimit_)
			{
				seasonBonus = GetSeasonBonusGain(sbData, collectNum);
			}

			//--------
			//報酬付与

			if(type == 1)
			{
				// Fare is the share from targets that are not in facilities_, that is the wickets
				// and ticket machines. With facilities paying 300, wickets 200 and a bonus of 50,
				// 200 is booked as Fare and 350 under the default record type.
				int fare = targetBuildings.Where((Building b) => { return !map.facilities_.Contains(b); }).Select((Building b) => { return b.GetRewardNum(); }).Sum();
				apdat_.AddMoney(fare, true, BalanceRecordType.Fare);
				apdat_.AddMoney(collectNum - fare + seasonBonus, true);
			} else if(type == 2)
			{
				apdat_.AddPoint(collectNum + seasonBonus, true);
			} else if(type == 4)
			{
				// シーズンボーナス分は、一緒に増える。それ以外は、増やしてもらった人数分は増えない。
				if(seasonBonus > 0)
				{
					// Only the season bonus is added to population, and seasonBonus is replaced by
					// AddPopulation's return value, so the message shows the amount that call
					// returned.
					seasonBonus = apdat_.AddPopulation(seasonBonus, true);
				}
			}

			//--------
			//リザルトポップアップの追加
			if(!quiet)
			{
				// Labels must be queued before the reset below, because they read GetRewardNum and
				// would otherwise show zero.
				foreach(Building b in targetBuildings)
				{
					MapChip mapchip = b.mapchip_;
					AddCollectFukidashi(type, b.GetRewardNum(), mapchip.floor_, mapchip.xi_, mapchip.yi_, mapchip.depth_, b.model_.id_);
				}
			}

			// Pending rewards are cleared even when quiet is set, so a quiet call still consumes
			// the collection.
			targetBuildings.ForEach((Building b) =>
			{
				b.ResetRewardNum();
			});

			//--------
			//リザルト
			if(!quiet)
			{
				string timeOfDay = IsNight() ? "夜" : "昼";
				string title = string.Empty;
				if(type == 1)
				{
					title = "使用费";
				} else if(type == 2)
				{
					title = "<pic=lamp>点数";
				} else if(type == 4)
				{
					title = "人口増加数";
				}
				string msg = "";
				// The heading pairs day or night, taken from IsNight, with the reward title chosen
				// just above.
				msg += LT("<0>收集<1>集计中…", timeOfDay+"\t"+title);
				if(type == 1)
				{
					msg += "\n<pic=money><co=0000ff>" + LT("<0>万", Comma(collectNum)) + "</co> " + LT("回收了！");
				} else if(type == 2)
				{
					msg += "\n<pic=lamp><co=0000ff>" + collectNum + "</co> " + LT("回收了！");
				} else if(type == 4)
				{
					msg += "\n" + LT("<0>人回收了", collectNum);
				}

				if(seasonBonus > 0)
				{
					string bonusStr = "<co=0000ff>";
					if(type == 1)
					{
						bonusStr += LT("<0>万", Comma(seasonBonus));
					} else if(type == 2)
					{
						bonusStr += ("<pic=lamp>" + seasonBonus);
					} else if(type == 4)
					{
						bonusStr += (LT("person<0>", seasonBonus));
					}
					bonusStr += "</co>";
					// As in CollectRent, the shown percentage is value_ minus 100.
					msg += ("\n" + LT("还有<0>奖金<1>% <2>GET!", SEASON_STRS[save_.ints[(int)SaveData.INT.Season]]+"\t"+(sbData.value_-100)+"\t"+bonusStr));
				}
				game.PopupSystem.GetInstance().CreatePopup(game.Popup.Type.Assist, 28, msg);
			}
		}

		/**
		 * 回収ポップアップを追加する
		 * @param value ポップアップの表示数値
		 */
		private void AddCollectFukidashi(int type, int value, int floor, int xi, int yi, int depth, int modelId)
		{
			// Each label record is laid out as [type, value, floor, xi, yi, depth, modelId, age].
			// Age starts at 0 and only UpdateCollectFukidashi changes it.
			collectFukidashis_.Add(new int[] { type, value, floor, xi, yi, depth, modelId, 0 });
		}

		/**
		 * 回収ポップアップを更新して、有効期限が過ぎたり施設が変わったら
		 * ポップアップを消す
		 */
		public void UpdateCollectFukidashi()
		{
			Map map = maps_[0];
			// Removing at i and then decrementing i keeps the loop on the element that shifted
			// into slot i.
			for(int i = 0; i < collectFukidashis_.Size(); i++)
			{
				int[] fd = collectFukidashis_.ElementAt(i);

				int floor = fd[2];
				int xi = fd[3];
				int yi = fd[4];
				int modelId = fd[6];

				// A label is dropped once its age exceeds 100. A label created at age 0 is counted
				// up through 101 updates and removed on the 102nd.
				if(fd[7] > 100)
				{
					collectFukidashis_.RemoveElementAt(i--);
					continue;
				}
				MapChip[][] chipss = map.floor_[floor].mapchips_;
				MapChip mapchip = chipss[yi][xi];
				// 表示部品モデルが変わったら消す
				if(mapchip.building_ == null || mapchip.building_.model_.id_ != modelId)
				{
					collectFukidashis_.RemoveElementAt(i--);
					continue;
				}
				fd[7]++;
			}
		}

		/**
		 * 回収ポップアップの描画
		 */
		public void DrawCollectFukidashi(int offX, int offY, int loopCounter)
		{
			// When save int 49 equals 1 no labels are drawn at all, though they keep ageing in
			// UpdateCollectFukidashi.
			if(save_.ints[49] == 1)
			{
				return;
			}
			Map map = maps_[0];
			foreach(int[] fd in collectFukidashis_)
			{
				int type = fd[0];
				int value = fd[1];
				int floor = fd[2];
				// XY座標はmapchip座標
				int xi = fd[3];
				int yi = fd[4];
				int modelId = fd[6];

				// Labels on floors that frmGame_ reports as hidden are skipped but kept.
				if(!frmGame_.IsVisible(floor))
				{
					continue;
				}

				MapChip[][] chipss = map.floor_[floor].mapchips_;
				MapChip mapchip = chipss[yi][xi];

				ChipModel model = mapchip.GetModel();

				int fX = mapchip.drawX_ + 30 + offX;
				// The label sits above the chip by the model height times 13 plus 20. loopCounter
				// / 10 % 2 shifts it between 0 and 1 pixel every 10 counts, which makes it bob.
				int fY = mapchip.drawY_ - model.sizeHeight_ * 13 - 20 + offY + loopCounter / 10 % 2;

				// Rent labels use colour type 0, and every reward type uses colour type 1.
				int colorType = type == 0 ? 0 : 1;
				InsertZSortObject(0, 9, mapchip.depth_ + 998, 37, colorType, fX, fY);
				string text = string.Empty;
				int imageType = 0;
				// Types 0 and 1 both show a money amount with image 1. Type 2 shows a plain count,
				// type 4 a person count, and any other type leaves the text empty with image 0.
				if(type == 0)
				{
					text = LT("<0>万", Comma(value));
					imageType = 1;
				} else if(type == 1)
				{
					text = LT("<0>万", Comma(value));
					imageType = 1;
				} else if(type == 2)
				{
					text = Comma(value);
					imageType = 2;
				} else if(type == 4)
				{
					text = LT("person<0>", value);
					imageType = 4;
				}
				// The icon's left edge goes at fX - textWidth / 2 - 1 and the number at fX +
				// textWidth / 2, so the pair is centred on fX with 16 pixels reserved for the
				// icon.
				int textWidth = 16 + Lib.MeasureNumImageWidth(text, 26);
				InsertZSortObject(0, 9, mapchip.depth_ + COLLECT_NUMBER_DEPTH, 36, imageType, fX - textWidth / 2 - 1, fY - 21);
				InsertZSortNum(0, 3, mapchip.depth_ + COLLECT_NUMBER_DEPTH, 26, fX + textWidth / 2, fY - 19, text, 4);
			}
		}

		/// <summary>
		/// Counts every route in STATE_FINDED across routeData_; the count does not depend on
		/// mapDataId.
		/// </summary>
		public int GetFoundRouteNum(int mapDataId)
		{
			int count = 0;
			foreach(RouteData rouD in routeData_)
			{
				if(rouD.state_ == RouteData.STATE_FINDED)
				{
					count++;
				}
			}
			return count;
		}

		/**
		 * キャラクターが向かう施設を選ぶ
		 */
		public Building ChooseBestFacility(Vector<Building> facilities, Character chara, Building lastFacility)
		{
			if(facilities.IsEmpty())
			{
				return null;
			}

			//--------
			//ほぼ確実に連れて行く行動
			if(lastFacility != null)
			{
				// After a previous facility, a random one among the candidates around it, searched
				// with range 2 and its land id and limited to the given list, is returned before
				// any scoring.
				MapChip mc = lastFacility.mapchip_;
				ChipModel model = lastFacility.model_;

				Vector<Building> aroundFacilities = map_.GetAroundBuildings(mc.floor_, mc.xi_, mc.yi_, model.sizeWidth_, model.sizeHeight_, 2, true, mc.landId_, facilities);
				if(!aroundFacilities.IsEmpty())
				{
					return Lib.RandomElement(aroundFacilities);
				}
			}

			//--------
			//単純な確率での施設決定
			facilityIndices.RemoveAllElements();
			facilityScores.RemoveAllElements();

			for(int i = 0; i < facilities.Size(); i++)
			{
				// Each score starts at 100. A matching attribute gives 100 * (attributeValue * 10
				// + Lib.Random(150, 250)) / 100, so attribute value 5 with a roll of 200 gives
				// 250. An attached type 3 item then scales it by Lib.Random(value_) percent.
				int score = 100;
				Building f = facilities.ElementAt(i);

				if(f.model_.attribute_ == chara.attribute_)
				{
					score = score * (f.GetAttributeValue() * 10 + Lib.Random(150, 250)) / 100;
				}
				ItemData item = f.GetAttachedItem();
				if(item != null && item.type_ == 3)
				{
					score = score * Lib.Random(item.value_) / 100;
				}
				if(f.GetStockMax() == 0)
				{
					// A facility with no stock maximum is scaled to a random 50 to 75 percent.
					// Otherwise the stock percentage is used, so 30 of 100 gives 30, which then
					// passes through ClampMin with 50.
					score = score * Lib.Random(50, 75) / 100;
				} else
				{
					int stockmaxRate = f.GetStock() * 100 / f.GetStockMax();
					stockmaxRate = ClampMin(stockmaxRate, 50);
					score = score * stockmaxRate / 100;
				}
				// Quality then scales the score and a random 80 to 120 percent spread is applied.
				// A score of 250 with quality 80 becomes 200 before the spread.
				int qualityScore = f.GetQuality() * score / 100;
				qualityScore = qualityScore * Lib.Random(80, 120) / 100;

				bool isInserted = false;
				// This insertion keeps the list in descending order. A score equal to an earlier
				// one goes after it, so on a tie the facility listed earlier wins.
				for(int j = 0; j < facilityScores.Size(); j++)
				{
					if(facilityScores.ElementAt(j) < qualityScore)
					{
						facilityScores.InsertElementAt(qualityScore, j);
						facilityIndices.InsertElementAt(i, j);
						isInserted = true;
						break;
					}
				}
				if(!isInserted)
				{
					facilityScores.Add(qualityScore);
					facilityIndices.Add(i);
				}
			}

			if(facilityIndices.IsEmpty())
			{
				return null;
			}

			// Only the top entry is used, so the full ordering matters only for deciding which
			// facility is first.
			int index = facilityIndices.FirstElement();
			return facilities.ElementAt(index);
		}

		/**
		 * お客様スロットを初期化する。最初の2人を入れる
		 */
		public void InitTargetCustomerSlot()
		{
			// Row 0 holds up to six character ids, with -1 for an empty slot, and row 1 holds the
			// month count for the same slot.
			customerSlots_ = Lib.CreateIntDoubleArray(2, 6, 0);
			Lib.InitArray(customerSlots_[0], -1);

			int i = 0;
			foreach(Character chara in characters_)
			{
				// The first two characters in characters_ order that carry FLAG_INIT_FIND fill
				// slots 0 and 1.
				if(chara.Check(Character.FLAG_INIT_FIND))
				{
					customerSlots_[0][i] = chara.id_;
					i++;
					if(i >= 2)
					{
						break;
					}
				}
			}
		}

		public bool IsTargetCustomer(int charaId)
		{
			foreach(int id in customerSlots_[0])
			{
				if(id == charaId)
				{
					return true;
				}
			}
			return false;
		}

		public void AttachTargetCustomer(int charaId, int index)
		{
			customerSlots_[0][index] = charaId;
			// Attaching a customer restarts that slot's month count at 0.
			customerSlots_[1][index] = 0;
		}

		public void DetachTargetCustomer(int index)
		{
			customerSlots_[0][index] = -1;
			customerSlots_[1][index] = 0;
		}

		public int GetTargetCustomerId(int index)
		{
			return customerSlots_[0][index];
		}

		public int GetTargetCustomerMonth(int charaId)
		{
			for(int i = 0; i < 6; i++)
			{
				int id = customerSlots_[0][i];
				if(id == charaId)
				{
					return customerSlots_[1][i];
				}
			}
			// A character that is not in any slot reads as 0, the same as a freshly attached one.
			return 0;
		}

		public void AddTargetCustomersMonth(int value)
		{
			for(int i = 0; i < 6; i++)
			{
				if(customerSlots_[0][i] != -1)
				{
					// Only occupied slots, those whose id is not -1, accumulate months.
					customerSlots_[1][i] += value;
				}
			}
		}

		public void OpenFloor(int floor)
		{
			map_.OpenFloor(floor);
			// Every floor opened increments save int 25 along with the map change.
			save_.ints[25]++;
		}

		public int CountSubFormNum()
		{
			int subFormNum = 0;
			for(int i = 0, size = formMan_.GetFormsNum(); i < size; i++)
			{
				FormBase form = formMan_.GetForm(i);
				// Counts the forms managed by formMan_ whose id is 4.
				if(form.GetId() == 4)
				{
					subFormNum++;
				}
			}
			return subFormNum;
		}

		public void UpdateRanking()
		{
			Vector<int[]> rankingWork = new Vector<int[]>();

			// 種別が最初、Idが次。街の場合、配列のインデックスとMapのインデックスが同じになる
			for(int i = 0; i < mapList_.Length; i++)
			{
				Property sysGame = GetSysGame(i);
				// Each row is [kind, id, points, rank]. Kind 0 rows are own maps, with the
				// mapList_ index doubling as the sys game index and the highscore as points.
				rankingWork.Add(new int[] { 0, i, sysGame.ints[4], 0 });
			}
			int difficulty = map_.GetMapData().rankingDifficulty_;

			foreach(RankingData rnkD in rankingData_)
			{
				// Kind 1 rows are rival entries, scored at the current map's ranking difficulty.
				rankingWork.Add(new int[] { 1, rnkD.id_, rnkD.GetRankPoint(difficulty), 0 });
			}

			// ポイントで降順でソートした上でランキングを確定して記録する
			((System.Collections.Generic.List<object>)rankingWork.List).Sort((a, b) => { return ((int[])b)[2] - ((int[])a)[2]; });
			for(int i = 0; i < rankingWork.Size(); i++)
			{
				rankingWork.ElementAt(i)[3] = i + 1;
			}

			// 自分の街だけ順位を記録する
			foreach(int[] r in rankingWork)
			{
				if(r[0] != 0)
				{
					continue;
				}

				int mapDataId = r[1];
				Property sysGame = GetSysGame(mapDataId);
				// Only own maps store their rank, in sys game int 5, which GetMapRank reads back.
				sysGame.ints[5] = r[3];
			}
			ranking_ = rankingWork.ToArray();
		}

		/**
		 * 最高点数を更新する
		 */
		public void UpdateMapHighscore(int mapDataId, int score)
		{
			Property sysGame = GetSysGame(mapDataId);
			sysGame.ints[4] = score;
		}

		public int GetMapHighscore(int mapDataId)
		{
			Property sysGame = GetSysGame(mapDataId);
			return sysGame.ints[4];
		}

		public int GetMapRank(int mapDataId)
		{
			Property sysGame = GetSysGame(mapDataId);
			return sysGame.ints[5];
		}

		/**
		 * 自分の今のマップの順位を取得する
		 */
		public int GetCurrentMapRank()
		{
			int mapDataId = map_.GetMapData().id_;
			return GetMapRank(mapDataId);
		}

		/**
		 * 自分の今のマップのハイスコア取得
		 */
		public int GetCurrentMapHighscore()
		{
			int mapDataId = map_.GetMapData().id_;
			return GetMapHighscore(mapDataId);
		}

		/**
		 * マップの最終収益を取得する
		 */
		public int GetMapLastProfits(int mapDataId)
		{
			// A map without save data contributes 0.
			if(SaveDataExists(mapDataId))
			{
				int[] sysGameInts = GetSysGame(mapDataId).ints;

				int ratio = sysGameInts[6];
				int concessionRate = sysGameInts[7];
				int profitNow = sysGameInts[10];
				int profitStart = sysGameInts[9];

				
				int ratioRate = 0;
				if(profitNow > 0)
				{
					// ratioRate compares start and current profit: start 600 and now 1000 give 100
					// - 60 = 40. When profitNow is not positive it stays 0.
					ratioRate = 100 - ((profitStart * 100) / profitNow);
				}
				int ratioEffect = Graph.Easing(75, PROFIT_EFFECT_MAX, 100, ratioRate, 0);
				// The eased effect is a percentage of ratio, and the result is divided by 12 and
				// then scaled by the concession rate. Ratio 24000 with effect 100 and concession
				// 90 gives 2000, then 1800.
				ratio = (ratio * ratioEffect / 100);
				ratio = ratio / 12;
				return ClampMin((ratio * concessionRate / 100), 1);
			}
			return 0;
		}

		public void DecideMapLastProfitsRandomRate()
		{
			foreach(MapData md in mapList_)
			{
				// Each map's concession rate, read by GetMapLastProfits from sys game int 7, is
				// rerolled with Lib.Random(75, 110).
				GetSysGame(md.id_).ints[7] = Lib.Random(75, 75+35);
			}
		}

		public int TotalOtherMapLastProfits(int rate = 100)
		{
			int mapId = map_.GetMapData().id_;
			bool had = false;
			foreach(MapData md in mapList_)
			{
				if(md.id_ == mapId)
				{
					continue;
				}
				if(SaveDataExists(md.id_))
				{
					had = true;
					break;
				}
			}

			// Returns 0 when no map other than the current one has save data.
			if(!had)
			{
				return 0;
			}

			int total = 0;
			foreach(MapData md in mapList_)
			{
				if(md.id_ == mapId)
				{
					continue;
				}
				total += GetMapLastProfits(md.id_);
			}
			// The summed profits of the other maps are scaled by rate percent. Totals of 1800 and
			// 500 at rate 50 give 1150, passed through ClampMin with 1.
			return ClampMin(total * rate / 100, 1);
		}

		public int GetMapRestartBillingItemId(int mapDataId)
		{
			MapData md = apdat_.mapList_[mapDataId];
			// The billing item id is the map's restart cost offset by 10.
			return 10 + md.restartCostBilling_;
		}

		public string GetMapRestartBillingPrice(int mapDataId)
		{
			int restartItemId = GetMapRestartBillingItemId(mapDataId);
			BillingItem restartItem = MyBilling.GetInstance().GetItem(restartItemId);
			// A missing item or an empty price string shows the placeholder price instead.
			if(restartItem == null || restartItem.price_.Length == 0)
			{
				return ("￥---");
			}
			return restartItem.price_;
		}

		public int CountItemTypeNum()
		{
			int count = 0;
			foreach(ItemData item in itemData_)
			{
				if(item.state_ == ItemData.STATE_FINDED)
				{
					count++;
				}
			}
			return count;
		}

		/**
		 * 路線の発見
		 */
		public void AddRoutePoint(int point)
		{
			// Points accumulate in save int 29 across calls, and each route's threshold is
			// compared with this running total.
			save_.ints[29] += point;
			int mapId = map_.GetMapData().id_;
			foreach(RouteData rtD in routeData_)
			{
				// 発見済みの路線はスルー
				if(rtD.state_ == RouteData.STATE_FINDED)
				{
					continue;
				}
				// まだ発見イベントが発動できないところはスルー
				if(rtD.foundRoutePoints_[mapId] == 0)
				{
					// A zero threshold means the route can never be found on this map. A route
					// whose threshold is met stays eligible on later calls for as long as its
					// state is not STATE_FINDED.
					continue;
				}
				if(rtD.foundRoutePoints_[mapId] > save_.ints[29])
				{
					continue;
				}
				ExecuteScript(new int[] { SCR_ROUTE, rtD.id_ });
			}
		}

		public int GetNextPopulation()
		{
			int townLevel = save_.ints[(int)SaveData.INT.TownLv];
			// Levels of 99 and above report no next target. Below that popEventData_ is indexed by
			// level minus 1, so the level must be at least 1.
			if(townLevel >= 99)
			{
				return 0;
			}
			PopEventData peData = popEventData_[townLevel - 1];
			int mapDataId = map_.GetMapData().id_;
			return peData.population_[mapDataId];
		}

		public int GetPopulationRate()
		{
			int townLevel = save_.ints[(int)SaveData.INT.TownLv];
			if(townLevel >= 99)
			{
				return 100;
			}
			int mapDataId = map_.GetMapData().id_;
			PopEventData peData = popEventData_[townLevel - 1];

			int population = save_.ints[(int)SaveData.INT.Population];
			int nextPopulation = peData.population_[mapDataId];
			int currentPopulation = map_.GetMapData().population_;
			int difPopulationNext = nextPopulation - currentPopulation;
			// Progress runs from the previous level's threshold to the next one, and level 1
			// starts from the map's own starting population_. At level 3, with thresholds 1000 and
			// 2000 and a population of 1500, the rate is 50.
			if(townLevel == 1)
			{
				return Clamp((population - currentPopulation) * 100 / difPopulationNext, 0, 100);
			} else
			{
				PopEventData prevPeData = popEventData_[townLevel - 2];
				currentPopulation = prevPeData.population_[mapDataId];
				difPopulationNext = nextPopulation - currentPopulation;

				return Clamp((population - currentPopulation) * 100 / difPopulationNext, 0, 100);
			}
		}

		public int GetPopulationToTownLevelUp()
		{
			int townLevel = save_.ints[(int)SaveData.INT.TownLv];
			if(townLevel >= 99)
			{
				return 0;
			}
			int mapDataId = map_.GetMapData().id_;
			PopEventData peData = popEventData_[townLevel - 1];

			int population = save_.ints[(int)SaveData.INT.Population];
			int nextPopulation = peData.population_[mapDataId];
			int currentPopulation = map_.GetMapData().population_;
			int difPopulationNext = nextPopulation - currentPopulation;
			if(townLevel == 1)
			{
				// Returns the population still missing. In the same example 1000 - 500 = 500
				// remain.
				return ClampMin(difPopulationNext - (population - currentPopulation), 0);
			} else
			{
				PopEventData prevPeData = popEventData_[townLevel - 2];
				currentPopulation = prevPeData.population_[mapDataId];
				difPopulationNext = nextPopulation - currentPopulation;
				return ClampMin(difPopulationNext - (population - currentPopulation), 0);
			}
		}

		public void LevelTownUp()
		{
			int townLevel = save_.ints[(int)SaveData.INT.TownLv];
			if(townLevel >= 99)
			{
				return;
			}
			int mapDataId = map_.GetMapData().id_;
			PopEventData peData = popEventData_[townLevel - 1];
			
			// Nothing happens until the population reaches this level's threshold for the current
			// map.
			if(save_.ints[(int)SaveData.INT.Population] < peData.population_[mapDataId])
			{
				return;
			}
			save_.ints[(int)SaveData.INT.TownLv] = Clamp(townLevel + 1, 1, 99);
			// The level is raised before stocks are added because AddChipModelStocks tests the new
			// level.
			int chipStockNum = AddChipModelStocks(1);
			if(peData.Check(1))
			{
				// Flag 1 on the population event queues a background load subform and flag 2
				// raises the entrance level, both before the level-up subform is pushed.
				Push(new SubForm(SubForm.TYPE_BACKGROUND_LOAD));
			}
			if(peData.Check(2))
			{
				map_.LevelEntranceUp();
			}
			Push(SubForm.CreateMapLevelUp(mapDataId, peData.id_, chipStockNum));
		}

		private int AddChipModelStocks(int stockNum)
		{
			int count = 0;

			foreach(ChipModel model in chipModels_)
			{
				if(model == null)
				{
					continue;
				}
				if(model.addNumLevelInterval_ == 0)
				{
					continue;
				}
				// 非表示はスルー
				if(model.state_ == 0)
				{
					continue;
				}
				// A model gains stock only on levels divisible by its interval: with interval 5,
				// level 10 qualifies and level 11 does not.
				if(save_.ints[(int)SaveData.INT.TownLv] % model.addNumLevelInterval_ != 0)
				{
					continue;
				}
				int sum = model.GetBuildStock() + model.GetBuildNum();
				// Models whose stock plus built count already reaches buildMax_ are skipped. The
				// return value is the number of models topped up, not the number of units added.
				if(sum >= model.buildMax_)
				{
					continue;
				}
				model.AddBuildStock(stockNum);
				count++;
			}

			return count;
		}

		public int GetCustomerMaxLevel()
		{
			// The result starts at 1, so with no customers it is still 1.
			int characterLevel = 1;
			foreach(Character c in characters_)
			{
				if(c.type_ != Character.TYPE_CUSTOMER)
				{
					continue;
				}
				if(c.level_ > characterLevel)
				{
					characterLevel = c.level_;
				}
			}
			return characterLevel;
		}

		public int TotalProperty()
		{
			int total = 0;
			foreach(Character chara in characters_)
			{
				// Only characters in state 1 contribute property.
				if(chara.state_ == 1)
				{
					total += chara.GetProperty();
				}
			}
			return total;
		}

		public int CountResidents()
		{
			int count = 0;
			foreach(Character chara in characters_)
			{
				if(chara.isResidents_)
				{
					count++;
				}
			}
			return count;
		}

		public void ExecNotEnoughEvent(int currency)
		{
			// NOT_ENOUGH_EVENTS is indexed directly by the currency number.
			ExecEvent(NOT_ENOUGH_EVENTS[currency]);
		}

		public bool IsSeason(int season)
		{
			return season == save_.ints[(int)SaveData.INT.Season];
		}

		public bool IsRankIn(int rank)
		{
			// A rank counts as ranked in when it is no larger than the number of rival entries.
			return rank <= rankingData_.Length;
		}

		public RankingData GetRankingData(int highscore)
		{
			RankingData result = null;
			int difficulty = apdat_.map_.GetMapData().rankingDifficulty_;
			foreach(RankingData rnkD in apdat_.rankingData_)
			{
				// The last entry in array order whose points do not exceed the highscore wins, and
				// the result is null when none qualifies.
				if(rnkD.GetRankPoint(difficulty) <= highscore)
				{
					result = rnkD;
				}
			}
			return result;
		}

		public string GetStationName(int mapDataId)
		{
			return GetSysGame(mapDataId).strs[0];
		}

		public string GetCurrentStationName()
		{
			return GetStationName(map_.GetMapData().id_);
		}

		public void SetStationName(int mapDataId, string name)
		{
			if(name == null)
			{
				return;
			}
			// The current save's name is also updated when the map id equals currentSaveSlot_, so
			// slot numbers and map ids are compared as the same value.
			if(save_ != null && mapDataId == currentSaveSlot_)
			{
				save_.strs[SAVES_NAME] = name;
			}
			GetSysGame(mapDataId).strs[0] = name;
		}

		public Property GetSysGame(int mapDataId)
		{
			// System records are indexed by map data id.
			return sysSave_.pros[mapDataId];
		}

		public void ShowStationNameInputPanel(int mapDataId)
		{
			kfw.panel.MainPanel mainPanel = new kfw.panel.MainPanel(LT("站点名称") + LT(".", 5), apdat_.GetStationName(mapDataId), 10, 2, null);
			mainPanel.Show(canvas_, delegate(string name)
			{
				// A null name means the input was cancelled, and an unchanged name writes nothing.
				if(name == null)
				{
					//キャンセル
					return;
				}
				if(GetStationName(mapDataId).Equals(name))
				{
					//名前が一緒なら何もしない
					return;
				}
				else
				{
					SetStationName(mapDataId, name);
				}
			});
		}

		public void ShowTrainSetNameInputPanel(TrainSet trainSet)
		{
			kfw.panel.MainPanel mainPanel = new kfw.panel.MainPanel(LT("编成的名称") + LT(".", 5), trainSet.name_, 10, 2, null);
			mainPanel.Show(canvas_, delegate(string name)
			{
				if(name == null)
				{
					//キャンセル
					return;
				}
				// The train set name is replaced only when the entered name differs.
				if(trainSet.name_.Equals(name))
				{
					//名前が一緒なら何もしない
					return;
				}
				else
				{
					trainSet.name_ = name;
				}
			});
		}

		private void InitMenuState()
		{
			// 初期状態のメニューを開く
			for(int i = 0; i < 25; i++)
			{
				// Menus 0 to 24 whose MENU_STATES entry is 0 start open without a new mark.
				if(SubForm.MENU_STATES[i] == 0)
				{
					OpenMenu(i, false);
				}
			}
		}

		public void OpenMenu(int menu, bool newMark = true)
		{
			// lngs[10] holds the open bits and lngs[11] the new bits. The menu number is masked to
			// 0 to 63, so menu 64 would share bit 0.
			sysSave_.lngs[10] |= (1L << (menu & 63));
			if(newMark)
			{
				sysSave_.lngs[11] |= (1L << (menu & 63));
			}
		}

		public bool IsMenuOpen(int menu)
		{
			return (sysSave_.lngs[10] & (1L << menu)) != 0;
		}

		public void DeleteSubMenuNew(int menu)
		{
			sysSave_.lngs[11] &= ~(1L << (menu & 63));
		}

		public int GetSubMenuNewNum(int mainMenu)
		{
			int newNum = 0;
			int[] subMenu = SubForm.SUB_MENU[mainMenu];
			foreach(int menu in subMenu)
			{
				// A submenu counts as new only while it is also open.
				if(IsMenuOpen(menu) && IsSubMenuNew(menu))
				{
					newNum++;
				}
			}
			return newNum;
		}

		public bool IsMainMenuNew(int menu)
		{
			return GetSubMenuNewNum(menu) > 0;
		}

		public bool IsSubMenuNew(int menu)
		{
			if((sysSave_.lngs[11] & (1 << menu)) != 0)
			{
				return true;
			}
			// Besides the stored bit, menus 4, 9, 11, 15 and 16 also read as new while any related
			// model, route, item, customer or car still has its new_ flag in the listed state.
			if(menu == 4)
			{
				foreach(ChipModel cModel in chipModels_)
				{
					if(cModel == null)
					{
						continue;
					}
					if(cModel.new_ && cModel.state_ == 1 && cModel.Check(2048))
					{
						return true;
					}
				}

			} else if(menu == 9)
			{
				foreach(RouteData rtD in routeData_)
				{
					if(rtD.new_ && rtD.state_ == RouteData.STATE_FINDED)
					{
						return true;
					}
				}

			} else if(menu == 11)
			{
				foreach(ItemData item in itemData_)
				{
					if(item.new_ && item.state_ == ItemData.STATE_FINDED)
					{
						return true;
					}
				}

			} else if(menu == 15)
			{
				foreach(Character chara in characters_)
				{
					if(chara.new_ && chara.type_ == Character.TYPE_CUSTOMER && chara.state_ == 1)
					{
						return true;
					}
				}

			} else if(menu == 16)
			{
				foreach(CarModel carModel in carModels_)
				{
					if(carModel.new_ && carModel.state_ == CarModel.STATE_FINDED)
					{
						return true;
					}
				}
			}

			return false;
		}

		public bool IsCostSale(int costType)
		{
			// A cost type is on sale when the current season equals its entry in
			// SALE_SEASON_COST_TYPES.
			return IsSeason(Game.SALE_SEASON_COST_TYPES[costType]);
		}

		public bool IsSubMenuSale(int menu)
		{
			// Menu 4 follows cost type 0, menu 12 cost types 1 or 3, and menu 8 cost type 2.
			if(menu == 4)
			{
				return IsCostSale(0);
			} else if(menu == 12)
			{
				return IsCostSale(1) || IsCostSale(3);
			} else if(menu == 8)
			{
				return IsCostSale(2);
			}
			return false;
		}

		public void UpdateFareRange()
		{
			java.util.Vector<int[]> rangeChanges = map_.UpdateFareRange();
			// A null result means no fare range changed. Otherwise each change is an array of the
			// difference and the new range, and each gets its own popup.
			if(rangeChanges == null)
			{
				return;
			}
			foreach(int[] rangeChange in rangeChanges)
			{
				int diff = rangeChange[0];
				int nowRange = rangeChange[1];
				AddFareUpPopup(diff, nowRange);
			}
		}

		public void ChangeSeasonChip(int season)
		{
			if(!map_.GetMapData().Check(MapData.FLAG_SNOW))
			{
				// Maps without FLAG_SNOW reuse the season 2 chip set in season 3.
				if(season == 3)
				{
					season = 2;
				}
			}
			resChip_ = resSeasonChips_[season];
		}

		public int GetSeason()
		{
			// The saved month is zero-based, so it is shifted to 1 to 12 before mapping.
			return GetSeason(save_.ints[(int)SaveData.INT.Month] + 1);
		}

		public int GetSeason(int month)
		{
			// December to February map to 3, March to May to 0, June to August to 1, and September
			// to November to 2. A saved month of 0 becomes 1, which gives 3.
			if(month >= 12 || month <= 2)
			{
				return 3;
			} else if(month >= 3 && month <= 5)
			{
				return 0;
			} else if(month >= 6 && month <= 8)
			{
				return 1;
			} else if(month >= 9 && month <= 11)
			{
				return 2;
			} else
			{
				return 1;
			}
		}

		public void DeleteNew(BaseData[] data)
		{
			foreach(BaseData baseData in data)
			{
				// Only entries that allow it through deleteNew_ lose their new_ flag.
				if(baseData != null && baseData.deleteNew_)
				{
					baseData.new_ = false;
				}
			}
		}

		//--------
		//追加

		public bool IsSubscriptionHighspeedMode()
		{
			BillingItem item = MyBilling.GetInstance().GetItem(1);
			// The subscription is billing item 1, and its state comes from CheckProvision.
			return item.CheckProvision();
		}

		public bool IsHighspeedModeOpen()
		{
			return IsRentalHighspeedMode() || IsSubscriptionHighspeedMode();
		}

		public bool IsRentalHighspeedMode()
		{
			return sysSave_.ints[7] == 1;
		}

		public void RentHighspeedMode()
		{
			// Renting sets sys int 7 and runs an event, while the subscription is checked
			// separately.
			sysSave_.ints[7] = 1;

			apdat_.ExecEvent(121);
		}

		public void ReturnHighspeedMode()
		{
			sysSave_.ints[7] = 0;
			// Sys int 23 is cleared on return only when no subscription still provides the mode.
			if(!IsSubscriptionHighspeedMode())
			{
				sysSave_.ints[23] = 0;
			}
		}

		/**
		 * 広告が有効かを見る
		 */
		public bool IsAdEnabled()
		{
			if(sysSave_ == null)
			{
				// Before the system save exists, ads read as disabled.
				return false;
			}
			return sysSave_.ints[20] == 0;
		}

		public long GetAdElapsedTimeMillis()
		{
			// The time elapsed since the play time recorded in lngs[6].
			return GetPlayTime() - sysSave_.lngs[6];
		}

		public bool IsReviewed()
		{
			return sysSave_.ints[18] == 0;
		}

		public bool HasReviewedCoinGotten()
		{
			return sysSave_.ints[19] == 0;
		}

		public static long GetTimeMillis()
		{
			return ClockTime.GetTime();
		}

		public long GetPlayTime()
		{
			// Play time is the total accumulated in lngs[8] plus the wall time since lngs[7].
			return sysSave_.lngs[8] + (GetTimeMillis() - sysSave_.lngs[7]);
		}

		public AffinityData SearchChipModelAffinity(int modelId1, int modelId2)
		{
			// affinityTable_ lists affinity ids for the first model, and the first entry whose
			// second model matches is returned.
			int[] ids = affinityTable_[modelId1];
			foreach(int id in ids)
			{
				AffinityData af = affinityData_[id];
				if(af.chipModel2_ == modelId2)
				{
					return af;
				}
			}
			return null;
		}

		public bool CheckChipModelAffinity(int modelId1, int modelId2)
		{
			return (SearchChipModelAffinity(modelId1, modelId2) != null);
		}

		public int GetYear()
		{
			return sysSave_.ints[21];
		}

		public void AddYear(int year)
		{
			sysSave_.ints[21] += year;
		}

		/**
		 * 路線とホームの地上・地下の相性を返す
		 */
		public int GetGroundUnderAffinity(RouteData route)
		{
			int platformNo = TrainManager.GetInstance().SearchPlatformNoOfRoute(route.id_);
			// Without a platform for the route the result is 0.
			if(platformNo == -1)
			{
				// 路線のホームが無い場合
				return 0;
			}
			Platform platform = apdat_.map_.GetPlatform(platformNo);
			if(route.Check(2))
			{
				// A route with flag 2 on a platform at or above the ground floor index gives 1.
				// Any other route on a platform below it gives 2.
				if(platform.floor_ >= apdat_.map_.GetGroundFloorIndex())
				{
					return 1;
				}
			} else
			{
				if(platform.floor_ < apdat_.map_.GetGroundFloorIndex())
				{
					return 2;
				}
			}
			return 0;
		}

		public int GetGroundUnderAffinity(int carModelId, bool isMetroRoute, bool isUnderground)
		{
			CarModel carModel = carModels_[carModelId];
			// Cars with flag 1 never report a mismatch.
			if(carModel.Check(1))
			{
				return 0;
			}

			// A type 2 car gives 1 unless the route is a metro route and the platform is
			// underground. Any other car gives 2 when either holds.
			if(carModel.type_ == 2)
			{
				if(!isMetroRoute || !isUnderground)
				{
					return 1;
				}
			} else
			{
				if(isMetroRoute || isUnderground)
				{
					return 2;
				}
			}
			return 0;
		}

		public int GetGroundUnderAffinity(int carModelId, int platformNo)
		{
			CarModel carModel = carModels_[carModelId];
			if(carModel.Check(1))
			{
				return 0;
			}
			Platform platform = map_.GetPlatform(platformNo);
			if(platform == null || platform.Route == -1)
			{
				return 0;
			}

			RouteData route = apdat_.routeData_[platform.Route];
			bool isMetroRoute = route.Check(2);
			bool isUnderground = platform.floor_ < map_.GetGroundFloorIndex();

			return GetGroundUnderAffinity(carModelId, isMetroRoute, isUnderground);
		}

		public int[] GetGroundUnderAffinities(int[] carModelIds, int platformNo)
		{
			// The array is sized by carModels_ but filled by position in carModelIds, so entry i
			// belongs to carModelIds[i] and not to model id i.
			int[] affinities = new int[carModels_.Length];
			Lib.InitArray(affinities, 0);

			Platform platform = map_.GetPlatform(platformNo);
			if(platform == null || platform.Route == -1)
			{
				return affinities;
			}

			RouteData route = apdat_.routeData_[platform.Route];
			bool isMetroRoute = route.Check(2);
			bool isUnderground = platform.floor_ < map_.GetGroundFloorIndex();

			for(int i = 0; i < carModelIds.Length; i++)
			{
				affinities[i] = GetGroundUnderAffinity(carModelIds[i], isMetroRoute, isUnderground);
			}

			return affinities;
		}

		public Image GetImage(Seb seb, int frame)
		{
			int[] sprite = seb.GetSprite(frame);
			int imgNo = sprite[(int)ImageData.ImgNo];
			// A sprite whose image number is -1 has no image, and null is returned.
			if(imgNo == -1)
			{
				return null;
			}
			return seb.GetManager().img[imgNo];
		}

		public int GetTownLevel()
		{
			return save_.ints[(int)SaveData.INT.TownLv];
		}

		/** サブメニューが属するメインメニューを返す */
		public int GetMainMenu(int subMenu)
		{
			for(int i = 0; i < SubForm.SUB_MENU.Length; i++)
			{
				foreach(int s in SubForm.SUB_MENU[i])
				{
					if(s == subMenu)
					{
						return i;
					}
				}
			}
			// Submenu 24 falls back to main menu 2 when no list contains it, and any other
			// unlisted submenu gives -1.
			if(subMenu == 24)
			{
				return 2;
			}
			return -1;
		}
	}
}
