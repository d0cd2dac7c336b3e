namespace main
{
	using java.util;
	using kairo.unity.form;
	using data;
	using game;
	using form;
	using system.billing;

	/// <summary>
	/// Money, points, coins and costs; the clock of the game; events and their scripts.
	/// </summary>
	public partial class AppData
	{
		/// <summary>
		/// The money (万) that one coin stands for.
		/// </summary>
		private const int MONEY_PER_COIN = 100;
		/// <summary>
		/// The points that one coin stands for.
		/// </summary>
		private const int POINT_PER_COIN = 10;
		private const int COIN_MAX = 9999;

		/// <summary>
		/// Game seconds that pass in one update (a day is 8640 updates).
		/// </summary>
		private const int ADD_TIME = 10;

		//--------
		//お金

		public long GetMoney()
		{
			return save_.lngs[SAVEL_MONEY];
		}

		/// <summary>
		/// income: money that the station brings in (rent, fares, fees), also kept as income of the
		/// day in the balance under type; false for money given by items and events.
		/// </summary>
		public void AddMoney(long value, bool income = false, BalanceRecordType type = BalanceRecordType.Facility)
		{
			save_.lngs[SAVEL_MONEY] += value;
			if (income)
			{
				BalanceRecordManager.GetInstance().AddIncome(BalanceRecordPeriod.Daily, type, value);
			}
		}

		/// <summary>
		/// Money spent on the station, kept as facility expense of the day in the balance.
		/// allowMinus: the money may go below zero; a caller that passes it (the salaries) keeps
		/// its own expense record. Otherwise the money stops at zero.
		/// </summary>
		public void SubMoney(long value, bool allowMinus = false)
		{
			save_.lngs[SAVEL_MONEY] -= value;
			if (allowMinus)
			{
				return;
			}
			if (save_.lngs[SAVEL_MONEY] < 0)
			{
				save_.lngs[SAVEL_MONEY] = 0;
			}
			BalanceRecordManager.GetInstance().AddExpense(BalanceRecordPeriod.Daily, BalanceRecordType.Facility, value);
		}

		public bool CheckMoney(long value)
		{
			return GetMoney() >= value;
		}

		//--------
		//ポイント

		public int GetPoint()
		{
			return (int)save_.lngs[SAVEL_POINT];
		}

		/// <summary>
		/// collected: points collected from the facilities (true) or given by items and events;
		/// points have no balance record, so both add the same.
		/// </summary>
		public void AddPoint(int value, bool collected = false)
		{
			save_.lngs[SAVEL_POINT] += value;
		}

		public void SubPoint(int value)
		{
			save_.lngs[SAVEL_POINT] = System.Math.Max(save_.lngs[SAVEL_POINT] - value, 0);
		}

		public bool CheckPoint(long value)
		{
			return GetPoint() >= value;
		}

		//--------
		//コイン (システムデータ)

		public void AddCoin(int value)
		{
			sysSave_.ints[(int)SystemData.INT.Coin] = Clamp(sysSave_.ints[(int)SystemData.INT.Coin] + value, 0, COIN_MAX);
		}

		public void SubCoin(int value)
		{
			sysSave_.ints[(int)SystemData.INT.Coin] = ClampMin(sysSave_.ints[(int)SystemData.INT.Coin] - value, 0);
		}

		public bool CheckCoin(int value)
		{
			return sysSave_.ints[(int)SystemData.INT.Coin] >= value;
		}

		//--------
		//人口

		/// <summary>
		/// Adds to the town's population and gives back how many were added. count: they also
		/// count as this month's increase.
		/// </summary>
		public int AddPopulation(int value, bool count)
		{
			int before = save_.ints[(int)SaveData.INT.Population];
			save_.ints[(int)SaveData.INT.Population] = ClampMin(before + value, 0);
			int added = save_.ints[(int)SaveData.INT.Population] - before;
			if (count)
			{
				save_.ints[(int)SaveData.INT.PopulationMonth] += added;
			}
			return added;
		}

		//--------
		//費用

		/// <summary>
		/// currency: 0 points, 1 money, 2 coins.
		/// </summary>
		public bool CheckCost(long cost, int currency)
		{
			if (currency == 0)
			{
				return CheckPoint(cost);
			}
			if (currency == 1)
			{
				return CheckMoney(cost);
			}
			if (currency == 2)
			{
				return CheckCoin((int)cost);
			}
			return false;
		}

		/// <summary>
		/// Pays at once; false, and nothing paid, when the currency runs short.
		/// </summary>
		public bool PayCost(long cost, int currency)
		{
			if (!CheckCost(cost, currency))
			{
				return false;
			}
			if (currency == 0)
			{
				SubPoint((int)cost);
			}
			else if (currency == 1)
			{
				SubMoney(cost);
			}
			else if (currency == 2)
			{
				SubCoin((int)cost);
			}
			return true;
		}

		/// <summary>
		/// Pays through the pay cost screen (62): when the currency runs short it offers to pay
		/// in coins instead, and onPaid runs once the cost is paid (true when paid in the
		/// currency itself).
		/// </summary>
		public void PayCost(long cost, int currency, PaidCostMethod onPaid)
		{
			Push(SubForm.CreatePayCost((int)cost, currency, onPaid));
		}

		/// <summary>
		/// The coins that stand for a building's price in money.
		/// </summary>
		public static int GetBuildCoinPrice(long price)
		{
			return ClampMin((int)((price + MONEY_PER_COIN - 1) / MONEY_PER_COIN), 1);
		}

		/// <summary>
		/// The coins that pay for a money cost.
		/// </summary>
		public int GetMoneyProxyCoin(long money)
		{
			return GetBuildCoinPrice(money);
		}

		/// <summary>
		/// The coins that pay for a point cost.
		/// </summary>
		public int GetPointProxyCoin(long point)
		{
			return ClampMin((int)((point + POINT_PER_COIN - 1) / POINT_PER_COIN), 1);
		}

		/// <summary>
		/// The money that buys num coins.
		/// </summary>
		public int GetCoinPrice(int num)
		{
			return num * MONEY_PER_COIN;
		}

		//--------
		//ハイスコア

		/// <summary>
		/// The best yearly score of all maps.
		/// </summary>
		public int GetHighScore()
		{
			return sysSave_.ints[SYSI_HIGHSCORE];
		}

		public void SetHighScore(int score)
		{
			sysSave_.ints[SYSI_HIGHSCORE] = score;
		}

		/// <summary>
		/// sysSave_.ints[SYSI_HIGHSCORE]: the best yearly score of all maps.
		/// </summary>
		public const int SYSI_HIGHSCORE = 24;

		//--------
		//時間

		public int GetAddTime()
		{
			return ADD_TIME;
		}

		public int GetHour()
		{
			return save_.ints[(int)SaveData.INT.Time] / 3600;
		}

		public int GetMinute()
		{
			return save_.ints[(int)SaveData.INT.Time] / 60 % 60;
		}

		public int GetMonth()
		{
			return save_.ints[(int)SaveData.INT.Month];
		}

		/// <summary>
		/// The part of the day that the light follows: 0 dawn (6 to 7), 1 morning (7 to 8), 2 day
		/// (8 to 16), 3 evening (16 to 19), 4 dusk (19 to 20), 5 night.
		/// </summary>
		public int GetTimeZone()
		{
			int hour = GetHour();
			if (hour == 6)
			{
				return 0;
			}
			if (hour == 7)
			{
				return 1;
			}
			if (hour >= 8 && hour < 16)
			{
				return 2;
			}
			if (hour >= 16 && hour < 19)
			{
				return 3;
			}
			if (hour == 19)
			{
				return 4;
			}
			return 5;
		}

		public bool IsNight()
		{
			return GetTimeZone() >= 4;
		}

		/// <summary>
		/// The hours (6 to 21) in which people other than residents come to the station.
		/// </summary>
		public bool IsBusinessHour()
		{
			int hour = GetHour();
			return hour >= 6 && hour < 21;
		}

		//現実の日付 (サーバー時刻)
		private static System.DateTime ToLocalDate(long timeMillis)
		{
			return System.DateTimeOffset.FromUnixTimeMilliseconds(timeMillis).ToLocalTime().DateTime;
		}

		public int GetRealDay(long timeMillis)
		{
			return ToLocalDate(timeMillis).Day;
		}

		public int GetRealDay()
		{
			return GetRealDay(GetTimeMillis());
		}

		public int GetRealMonth()
		{
			return ToLocalDate(GetTimeMillis()).Month;
		}

		/// <summary>
		/// 0 Sunday to 6 Saturday.
		/// </summary>
		public int GetRealDayOfWeek()
		{
			return (int)ToLocalDate(GetTimeMillis()).DayOfWeek;
		}

		//--------
		//季節ボーナス

		public SeasonBonusData SearchSeasonBonus(int season, int type)
		{
			foreach (SeasonBonusData sbData in seasonBonusData_)
			{
				if (sbData.season_ == season && sbData.type_ == type)
				{
					return sbData;
				}
			}
			return null;
		}

		/// <summary>
		/// What the season bonus adds to a collected value (value_ 120 adds 20%).
		/// </summary>
		public int GetSeasonBonusGain(SeasonBonusData sbData, int value)
		{
			return value * (sbData.value_ - 100) / 100;
		}

		//--------
		//イベント

		//スクリプトの命令 (1行は { 命令, 引数... })
		/// <summary>{ 0, talk } a talk, spoken by the character that runs the script (value) if any.</summary>
		public const int SCR_TALK = 0;
		/// <summary>{ 1, event message } the event screen of a message, about the character that runs the script (value) if any.</summary>
		public const int SCR_EVENT = 1;
		/// <summary>{ 2, sound } a sound effect.</summary>
		public const int SCR_SE = 2;
		/// <summary>{ 3, frames } the rest of the script waits.</summary>
		public const int SCR_WAIT = 3;
		/// <summary>{ 4, money } money given.</summary>
		public const int SCR_MONEY = 4;
		/// <summary>{ 5, coins } coins given.</summary>
		public const int SCR_COIN = 5;
		/// <summary>{ 6, points } points given.</summary>
		public const int SCR_POINT = 6;
		/// <summary>{ 7, assist message id } an assist popup with the argument text.</summary>
		public const int SCR_POPUP = 7;
		/// <summary>{ 8, news } the news screen (a news mail's first line: its list shows that news' title).</summary>
		public const int SCR_NEWS = 8;
		/// <summary>{ 9, menu } a closed menu opened (with its new mark).</summary>
		public const int SCR_MENU = 9;
		/// <summary>{ 10, mail } a mail delivered, with its popup.</summary>
		public const int SCR_MAIL = 10;
		/// <summary>{ 11, customer } the researcher that the customer brings found, shown by the recruit event.</summary>
		public const int SCR_RESEARCHER = 11;
		/// <summary>{ 12, item[, num] } the present event of the character that runs the script (value), and the item given.</summary>
		public const int SCR_PRESENT = 12;
		/// <summary>{ 13, map } a map opened, shown by the ranking achievement event.</summary>
		public const int SCR_MAP = 13;
		/// <summary>{ 15, item[, num] } an item given.</summary>
		public const int SCR_ITEM = 15;
		/// <summary>{ 18, route } a route found.</summary>
		public const int SCR_ROUTE = 18;
		/// <summary>{ 27, character } a character found.</summary>
		public const int SCR_CHARA = 27;
		/// <summary>{ 28, car model } a car model given.</summary>
		public const int SCR_CAR = 28;
		/// <summary>{ 29, chip model } a facility given.</summary>
		public const int SCR_CHIP = 29;

		/// <summary>
		/// Forms that scripts made, waiting for the game screen to show them.
		/// </summary>
		private Vector<FormBase> eventForms_ = new Vector<FormBase>();

		/// <summary>
		/// The next form that an event made, taken from the queue, or null.
		/// </summary>
		public FormBase ExecEvent()
		{
			if (eventForms_.IsEmpty())
			{
				return null;
			}
			FormBase form = eventForms_.ElementAt(0);
			eventForms_.RemoveElementAt(0);
			return form;
		}

		/// <summary>
		/// Runs event id (EventData) when its conditions hold and its run limit allows: its
		/// script runs with argi, the text argument arg and value. The id
		/// types.CHARA_EVENT.EVENT_CUSTOM runs argi itself as one script line.
		/// </summary>
		public bool ExecEvent(int id, int[] argi = null, string arg = "", int value = -1)
		{
			if (id == types.CHARA_EVENT.EVENT_CUSTOM)
			{
				ExecuteScript(argi, arg, value);
				return true;
			}
			if (eventData_ == null || id < 0 || id >= eventData_.Length)
			{
				return false;
			}
			EventData ev = eventData_[id];
			if (ev == null)
			{
				return false;
			}
			if (ev.onceLimit_ > 0 && ev.execNum_ >= ev.onceLimit_)
			{
				return false;
			}
			if (ev.termScript_ != null)
			{
				foreach (int[] term in ev.termScript_)
				{
					if (!CheckTerm(term))
					{
						return false;
					}
				}
			}
			ev.execNum_++;
			ExecuteScript(ev.execScript_, argi, 0, arg, value);
			return true;
		}

		/// <summary>
		/// Runs each event whose conditions play has met: the rows with conditions (the others run
		/// where the code calls them by id), each up to its run limit.
		/// </summary>
		public void CheckEvents()
		{
			foreach (EventData ev in eventData_)
			{
				if (ev != null && ev.termScript_.Length > 0)
				{
					ExecEvent(ev.id_);
				}
			}
		}

		/// <summary>
		/// Runs a script from line on; a wait line keeps the rest for later (delayEvents_).
		/// </summary>
		public void ExecuteScript(int[][] script, int[] argi, int line, string arg, int value)
		{
			if (script == null)
			{
				return;
			}
			for (int i = ClampMin(line, 0); i < script.Length; i++)
			{
				int[] scr = script[i];
				if (scr == null || scr.Length == 0)
				{
					continue;
				}
				if (scr[0] == SCR_WAIT)
				{
					delayEvents_.Add(new DelayEvent(script, i + 1, scr[1], argi));
					return;
				}
				ExecuteScript(scr, arg, value);
			}
		}

		/// <summary>
		/// Runs one script line. arg fills the placeholders of the texts it shows; value is a
		/// number that the caller passes along (-1 none).
		/// </summary>
		public void ExecuteScript(int[] scr, string arg = "", int value = -1)
		{
			if (scr == null || scr.Length == 0)
			{
				return;
			}
			int itemNum = scr.Length > 2 ? scr[2] : 1;
			switch (scr[0])
			{
			case SCR_TALK:
				eventForms_.Add(value < 0 ? SubForm.MakeTalkForm(scr[1], arg) : SubForm.MakeTalkForm(scr[1], value, arg));
				break;
			case SCR_EVENT:
				eventForms_.Add(SubForm.MakeEvent(scr[1], arg, value < 0 ? scr : new int[] {value}));
				break;
			case SCR_SE:
				PlaySe(scr[1]);
				break;
			case SCR_MONEY:
				eventForms_.Add(SubForm.MakeGetEvent(EventData.EVENT_TYPE_GET_MONEY, 0, scr[1]));
				break;
			case SCR_COIN:
				eventForms_.Add(SubForm.MakeGetEvent(EventData.EVENT_TYPE_GET_COIN, 0, scr[1]));
				break;
			case SCR_POINT:
				eventForms_.Add(SubForm.MakeGetEvent(EventData.EVENT_TYPE_GET_POINT, 0, scr[1]));
				break;
			case SCR_POPUP:
				PopupSystem.GetInstance().CreatePopup(Popup.Type.Assist, scr[1], arg);
				break;
			case SCR_NEWS:
				eventForms_.Add(SubForm.MakeNews(scr[1]));
				break;
			case SCR_MENU:
				OpenMenu(scr[1]);
				break;
			case SCR_MAIL:
				{
					MailData mail = mailData_[scr[1]];
					PopupSystem.GetInstance().CreatePopup(Popup.Type.Mail, mail.chara_, mail.popup_, false, arg, mail);
				}
				break;
			case SCR_RESEARCHER:
				{
					Character customer = characters_[scr[1]];
					customer.FindResearcher();
					Character researcher = characters_[customer.researcherCharaId_];
					eventForms_.Add(SubForm.MakeEvent(EventMessage.EVENT_MSG_RECRUIT, researcher.name_, new int[] {researcher.id_}));
				}
				break;
			case SCR_PRESENT:
				eventForms_.Add(SubForm.MakeEvent(3, arg, new int[] {ClampMin(value, 0)}));
				ExecuteScript(new int[] {SCR_ITEM, scr[1], itemNum});
				break;
			case SCR_MAP:
				{
					MapData map = mapList_[scr[1]];
					map.ChangeState(MapData.STATE_FINDED);
					eventForms_.Add(SubForm.MakeEvent(EventMessage.EVENT_MSG_RANKING_COMPLETE, map.name_, new int[] {map.id_}));
				}
				break;
			case SCR_ITEM:
				{
					ItemData item = itemData_[scr[1]];
					item.ChangeState(ItemData.STATE_FINDED);
					eventForms_.Add(SubForm.MakeGetEvent(EventData.EVENT_TYPE_GET_ITEM, item.id_, itemNum));
				}
				break;
			case SCR_ROUTE:
				{
					RouteData route = routeData_[scr[1]];
					if (route.state_ != RouteData.STATE_FINDED)
					{
						route.ChangeState(RouteData.STATE_FINDED);
						eventForms_.Add(SubForm.MakeEvent(EventMessage.EVENT_MSG_FIND_ROUTE, route.name_, scr));
					}
				}
				break;
			case SCR_CHARA:
				{
					Character chara = characters_[scr[1]];
					if (chara.state_ == (int)Character.State.Unfinded)
					{
						chara.ChangeState((int)Character.State.Unemploy);
						if (chara.type_ == Character.TYPE_CUSTOMER)
						{
							eventForms_.Add(SubForm.MakeEvent(EventMessage.EVENT_MSG_NEW_CUSTOMER, chara.name_, new int[] {scr[1], 0, 0}));
						}
					}
				}
				break;
			case SCR_CAR:
				{
					CarModel carModel = carModels_[scr[1]];
					int msg = carModel.state_ == CarModel.STATE_FINDED ? EventMessage.EVENT_MSG_ADD_TRAIN : EventMessage.EVENT_MSG_NEW_TRAIN;
					carModel.ChangeState(CarModel.STATE_FINDED);
					carModel.AddStock(1);
					eventForms_.Add(SubForm.MakeEvent(msg, carModel.name_, new int[] {scr[1], msg == EventMessage.EVENT_MSG_ADD_TRAIN ? 1 : 0, 0}));
				}
				break;
			case SCR_CHIP:
				{
					ChipModel chipModel = chipModels_[scr[1]];
					if (chipModel == null)
					{
						break;
					}
					int msg = chipModel.state_ == 1 ? EventMessage.EVENT_MSG_ADD_BUILDING : EventMessage.EVENT_MSG_NEW_BUILDING;
					chipModel.ChangeState(1);
					chipModel.AddBuildStock(1);
					eventForms_.Add(SubForm.MakeEvent(msg, chipModel.name_, new int[] {scr[1], msg == EventMessage.EVENT_MSG_ADD_BUILDING ? 1 : 0, 0}));
				}
				break;
			}
		}

		/// <summary>
		/// Whether one condition line ({ Script.Type, arguments }) holds; a condition on the map
		/// does not hold while no map is loaded.
		/// </summary>
		public bool CheckTerm(int[] term)
		{
			if (term == null || term.Length == 0)
			{
				return true;
			}
			int value = term.Length > 1 ? term[1] : 0;
			switch ((Script.Type)term[0])
			{
			case Script.Type.Year:
				return GetYear() + 1 >= value;
			case Script.Type.Month:
				return save_.ints[(int)SaveData.INT.Month] + 1 >= value;
			case Script.Type.RideNum:
				TrainManager.GetInstance().GetMaxPassengers();
				return save_.ints[(int)SaveData.INT.RideNum] >= value;
			case Script.Type.PassengerNum:
				if (map_ != null)
				{
					map_.TotalCustomers();
				}
				return save_.ints[(int)SaveData.INT.PassengerNum] >= value;
			case Script.Type.Population:
				return save_.ints[(int)SaveData.INT.Population] >= value;
			case Script.Type.TownLevel:
				return save_.ints[(int)SaveData.INT.TownLv] >= value;
			case Script.Type.ItemTypeNum:
				return CountItemTypeNum() >= value;
			case Script.Type.ItemNum:
				return itemData_[term[1]].GetStock() >= term[2];
			case Script.Type.FoundCharacterNum:
				return save_.ints[(int)SaveData.INT.FoundCharaNum] >= value;
			case Script.Type.RunningTrainNum:
				return TrainManager.GetInstance().CountRunningCarTypes() >= value;
			case Script.Type.AddAreaNum:
				return map_ != null && map_.GetAddAreaCount() >= value;
			case Script.Type.BuildNum:
				return map_ != null && map_.facilities_.Size() >= value;
			case Script.Type.FloorAddNum:
				return map_ != null && map_.GetFloorAddCount() >= value;
			case Script.Type.Coin:
				return sysSave_.ints[(int)SystemData.INT.Coin] >= value;
			case Script.Type.Point:
				return GetPoint() >= value;
			case Script.Type.PlatformAddNum:
				return map_ != null && map_.GetAddPlatformCount() >= value;
			case Script.Type.FloorAreaAddNum:
				return map_ != null && map_.GetAddFloorAreaCount() >= value;
			case Script.Type.ExpandNum:
				return map_ != null && map_.GetExpandCount() >= value;
			case Script.Type.AddUpperFloor:
				return map_ != null && HasFacilityOnFloor(map_.GetGroundFloorIndex() + 1);
			case Script.Type.AddUnderGround:
				return map_ != null && HasFacilityOnFloor(map_.GetGroundFloorIndex() - 1);
			case Script.Type.CustomerMaxLevel:
				return GetCustomerMaxLevel() >= value;
			case Script.Type.FoundResearcherNum:
				return sysSave_.ints[(int)SystemData.INT.FoundResearcherNum] >= value;
			case Script.Type.FoundBuildingNum:
				return sysSave_.ints[(int)SystemData.INT.FoundBuildingNum] >= value;
			case Script.Type.MoveNum:
				return CountResidents() >= value;
			case Script.Type.TotalExitNum:
				return save_.ints[(int)SaveData.INT.ExitPeopleNum] >= value;
			case Script.Type.TotalProperty:
				return TotalProperty() >= value;
			case Script.Type.RouteSet:
				return map_ != null && map_.GetPlatformByRoute(value) != null;
			case Script.Type.Ranking:
				{
					int rank = GetMapRank(term[1]);
					return rank > 0 && rank <= term[2];
				}
			case Script.Type.Build:
				return chipModels_[term[1]].GetBuildNum() >= term[2];
			case Script.Type.CameraMove:
				return save_.ints[(int)SaveData.INT.CameraMove] >= value;
			case Script.Type.FloorButton:
				return save_.ints[(int)SaveData.INT.FloorButton] >= value;
			}
			return false;
		}

		private bool HasFacilityOnFloor(int floor)
		{
			foreach (Building building in map_.facilities_)
			{
				if (building.mapchip_.floor_ == floor)
				{
					return true;
				}
			}
			return false;
		}
	}
}
