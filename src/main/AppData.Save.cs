namespace main
{
	using java.io;
	using java.util;
	using kairo.unity.util;
	using ext.util;
	using data;
	using game;
	using form;

	/// <summary>
	/// The system save, the game saves and the start of a game.
	/// </summary>
	public partial class AppData
	{
		//セーブ長整数の番号
		/// <summary>
		/// save_.lngs[SAVEL_MONEY]: the money of the game, in 万.
		/// </summary>
		public const int SAVEL_MONEY = 0;
		/// <summary>
		/// save_.lngs[SAVEL_POINT]: the points (lamps) of the game.
		/// </summary>
		public const int SAVEL_POINT = 1;

		/// <summary>
		/// The money that a new game starts with, in 万.
		/// </summary>
		private const long START_MONEY = 3000;
		/// <summary>
		/// The hour at which a new game starts.
		/// </summary>
		private const int START_HOUR = 6;
		/// <summary>
		/// The month (0 January) at which a new game starts: April, in spring.
		/// </summary>
		private const int START_MONTH = 3;

		protected override BaseData[][] GetDataTables()
		{
			return new BaseData[][] {chipModels_, mapList_, eventMsgs_, talks_, news_, manuals_, itemData_, characters_, charaEventData_, mailData_, carModels_, eventData_, routeData_, researchData_, affinityData_, mapGroup_, traders_, skillData_, rankingData_, popEventData_, missionData_, seasonBonusData_, seasonEventData_, mapTextData_, tutorialData_};
		}

		//--------
		//システムデータ

		/// <summary>
		/// The system save of a first start: settings, no games, the menus open at the start.
		/// </summary>
		public void InitSystemSaveData()
		{
			sysSave_ = new SystemData();
			sysSave_.ints[0] = APP_ID;
			//BGM、SEの音量 (0～5)
			sysSave_.ints[3] = 3;
			sysSave_.ints[4] = 3;
			//遊んでいるマップ
			sysSave_.ints[6] = -1;
			//画面の向き (-1 回転する)
			sysSave_.ints[9] = -1;
			//レビュー、レビューのコイン (0 済み)
			sysSave_.ints[18] = 1;
			sysSave_.ints[19] = 1;
			sysSave_.bins[0] = new byte[0];
			//開いている研究スロット
			sysSave_.ints[(int)SystemData.INT.PowderNum] = ResearchManager.INITIAL_RESEARCHER_SLOT;
			sysSave_.lngs[7] = GetTimeMillis();
			InitMenuState();
		}

		/// <summary>
		/// Reads the system save from record 0; false when there is none yet.
		/// </summary>
		public bool LoadSystem()
		{
			SystemData sys = new SystemData();
			if (!ReadSystemRecord(sys))
			{
				return false;
			}
			sysSave_ = sys;
			//プレイ時間の計測開始
			sysSave_.lngs[7] = GetTimeMillis();
			return true;
		}

		/// <summary>
		/// Writes the system save to record 0, with the play time so far.
		/// </summary>
		public void SaveSystem()
		{
			long now = GetTimeMillis();
			sysSave_.lngs[8] += now - sysSave_.lngs[7];
			sysSave_.lngs[7] = now;
			WriteSystemRecord(sysSave_);
		}

		public bool SaveDataExists(int mapDataId)
		{
			return GetSysGame(mapDataId).ints[1] != -1;
		}

		//--------
		//ゲームデータ

		/// <summary>
		/// Clears the state of the game played so far: the save, the map, the managers, the
		/// queued events and bubbles.
		/// </summary>
		public void AllInit()
		{
			save_ = new SaveData();
			game_ = new Game();
			maps_ = new Map[1];
			map_ = null;
			delayEvents_ = new Vector<DelayEvent>();
			eventForms_.RemoveAllElements();
			collectFukidashis_.RemoveAllElements();
			presentPopups_.RemoveAllElements();
			customerLevelUpPopups_.RemoveAllElements();
			fareUpPopups_.RemoveAllElements();
			ranking_ = null;
			customerSlots_ = null;
			TrainManager.GetInstance().Init();
			ResearchManager.GetInstance().Init();
			BalanceRecordManager.GetInstance().Init();
			PopupSystem.GetInstance().Init();
			EffectManager.GetInstance().Init();
			FukidashiSystem.GetInstance().Init();
			SeasonEventManager.GetInstance().Init();
			MailManager.Init();
			reservedAllInit_ = false;
		}

		/// <summary>
		/// Sets every table to the start of a game, keeping what is shared by all games.
		/// </summary>
		public void InitGameData()
		{
			NewGameTables();
		}

		/// <summary>
		/// Starts a new game on a map and saves it. firstGame: the first game of the player, which
		/// opens with the opening event.
		/// </summary>
		public bool NewGame(int mapDataId, bool firstGame = false)
		{
			if (mapDataId < 0 || mapDataId >= mapList_.Length || mapDataId >= sysSave_.pros.Length)
			{
				return false;
			}
			AllInit();
			InitGameData();

			currentSaveSlot_ = mapDataId;
			sysSave_.ints[6] = mapDataId;

			MapData mapData = mapList_[mapDataId];
			mapData.ChangeState(MapData.STATE_FINDED);
			if (GetStationName(mapDataId).Length == 0)
			{
				SetStationName(mapDataId, mapData.stationName_);
			}

			save_.ints[(int)SaveData.INT.Month] = START_MONTH;
			save_.ints[(int)SaveData.INT.Season] = GetSeason(START_MONTH + 1);
			save_.ints[(int)SaveData.INT.Time] = START_HOUR * 60 * 60;
			save_.ints[(int)SaveData.INT.Population] = mapData.population_;
			save_.ints[(int)SaveData.INT.TownLv] = 1;
			save_.lngs[SAVEL_MONEY] = START_MONEY;
			save_.lngs[SAVEL_POINT] = 0;
			save_.strs[SAVES_NAME] = GetStationName(mapDataId);

			map_ = new Map(mapDataId);
			maps_[0] = map_;
			InitTargetCustomerSlot();
			ChangeSeasonChip(save_.ints[(int)SaveData.INT.Season]);

			var sysGame = GetSysGame(mapDataId);
			sysGame.ints[6] = 0;
			sysGame.ints[9] = 0;
			sysGame.ints[10] = 0;
			sysGame.ints[11] = mapData.population_;

			if (firstGame)
			{
				eventForms_.Add(SubForm.MakeEvent(EventMessage.EVENT_MSG_OPENING, GetStationName(mapDataId)));
			}

			OnSaveGame(true);
			return true;
		}

		/// <summary>
		/// Reads the game of a map from its record; a map whose record is lost starts anew.
		/// </summary>
		public void LoadGame(int mapDataId)
		{
			currentSaveSlot_ = mapDataId;
			if (!ReadGameRecord(mapDataId, save_, ReadGame))
			{
				NewGame(mapDataId);
			}
		}

		/// <summary>
		/// What follows a load: the season's chips, the ranking and the target customers.
		/// </summary>
		public void OnGameLoaded()
		{
			sysSave_.ints[6] = map_.GetMapData().id_;
			save_.strs[SAVES_NAME] = GetCurrentStationName();
			ChangeSeasonChip(save_.ints[(int)SaveData.INT.Season]);
			if (customerSlots_ == null)
			{
				InitTargetCustomerSlot();
			}
			UpdateRanking();
		}

		/// <summary>
		/// Saves the game being played to its record, and the system save too when saveSystem is
		/// set. With the debug switch loadAfterSave_, the game is read back at once.
		/// </summary>
		public void OnSaveGame(bool saveSystem)
		{
			if (map_ == null)
			{
				return;
			}
			int mapDataId = map_.GetMapData().id_;
			var sysGame = GetSysGame(mapDataId);
			sysGame.ints[1] = 0;
			sysGame.ints[2] = GetTownLevel() - 1;
			sysGame.ints[10] = (int)BalanceRecordManager.GetInstance().ComputeTotal(BalanceRecordPeriod.Yearly);
			sysGame.ints[11] = save_.ints[(int)SaveData.INT.Population];
			WriteGameRecord(mapDataId, save_, WriteGame);
			if (saveSystem)
			{
				SaveSystem();
			}
			if (loadAfterSave_)
			{
				AllInit();
				InitGameData();
				LoadGame(mapDataId);
				OnGameLoaded();
			}
		}

		/// <summary>
		/// The game state after the tables: the map, the trains, the researchers, the balance,
		/// the mails, the season events, the waiting scripts and the target customers.
		/// </summary>
		private void WriteGame(OutputStream stream)
		{
			map_.Serialize(stream);
			TrainManager.GetInstance().Serialize(stream);
			ResearchManager.GetInstance().Serialize(stream);
			BalanceRecordManager.GetInstance().Serialize(stream);
			MailManager.Serialize(stream);
			SeasonEventManager.GetInstance().Serialize(stream);
			StreamUtil.WriteInt(stream, delayEvents_.Size());
			foreach (DelayEvent delayEvent in delayEvents_)
			{
				delayEvent.Serialize(stream);
			}
			Lib.WriteIntDoubleArray(stream, customerSlots_);
		}

		private void ReadGame(InputStream stream)
		{
			map_ = new Map(currentSaveSlot_);
			map_.Deserialize(stream);
			maps_[0] = map_;
			TrainManager.GetInstance().Deserialize(stream);
			ResearchManager.GetInstance().Deserialize(stream);
			BalanceRecordManager.GetInstance().Deserialize(stream);
			MailManager.Deserialize(stream);
			SeasonEventManager.GetInstance().Deserialize(stream);
			delayEvents_ = new Vector<DelayEvent>();
			int delayEventNum = StreamUtil.ReadInt(stream);
			for (int i = 0; i < delayEventNum; i++)
			{
				DelayEvent delayEvent = new DelayEvent();
				delayEvent.Deserialize(stream);
				delayEvents_.Add(delayEvent);
			}
			customerSlots_ = Lib.ReadIntDoubleArray(stream);
		}

		/// <summary>
		/// Makes the rows of a table findable by id: the returned array, of the same element
		/// type, holds each row at the index of its id (null where no row has that id). kind
		/// names the table in the log: 0 chip models, 1 events.
		/// </summary>
		public BaseData[] AdjustDataList(BaseData[] list, int kind)
		{
			int max = -1;
			foreach (BaseData data in list)
			{
				if (data != null && data.id_ > max)
				{
					max = data.id_;
				}
			}
			BaseData[] adjusted = (BaseData[])System.Array.CreateInstance(list.GetType().GetElementType(), max + 1);
			foreach (BaseData data in list)
			{
				if (data == null)
				{
					continue;
				}
				if (adjusted[data.id_] != null)
				{
					Log.Println("[AppData.AdjustDataList] " + (kind == 0 ? "chip" : "event") + " id " + data.id_ + " twice");
				}
				adjusted[data.id_] = data;
			}
			return adjusted;
		}
	}
}
