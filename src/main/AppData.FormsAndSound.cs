namespace main
{
	using java.util;
	using kairo.unity.form;
	using kairo.unity.ui;
	using data;
	using game;
	using form;

	/// <summary>
	/// The constants, resources, forms and tables that the application holds, and the small
	/// helpers (text, form stack, soft keys, sound) that the screens call on it.
	/// </summary>
	public partial class AppData
	{
		//--------
		//定数

		/// <summary>
		/// The application id sent to the service; a registration reply whose first line is
		/// greater than this says that a newer version exists.
		/// </summary>
		public const int APP_ID = 101;

		/// <summary>
		/// The record names of the record stores: [0] the save store (record 0 the system save,
		/// records 1 to 10 the game saves), [1] the resource store, by record number.
		/// </summary>
		public static readonly string[][] RSFILENAMESS = new string[][] {
			new string[] {"system.sav", "game01.sav", "game02.sav", "game03.sav", "game04.sav", "game05.sav", "game06.sav", "game07.sav", "game08.sav", "game09.sav", "game10.sav"},
			new string[] {"scr.jar", "event.dat", "sound.dat", "com.dat", "chip_spring.dat", "body.dat", "head.dat", "train.dat", "fukidashi.dat", "game.dat", "chip_summer.dat", "chip_autumn.dat", "chip_winter.dat", "title.dat", "gadget.dat"},
		};

		/// <summary>
		/// Resource records of the chip art for each season (spring, summer, autumn, winter).
		/// </summary>
		public static readonly int[] SEASON_CHIPS = new int[] {4, 10, 11, 12};

		//サウンド
		/// <summary>
		/// Sound numbers of the background music: 0 title, 1 fever, 2 autumn and winter, 3 spring
		/// and summer, 4 the ending (the one that does not loop). Sounds 5 to 9 are the jingles
		/// (SubForm.jingle_), played once over the music.
		/// </summary>
		public static readonly int[] BGM = new int[] {0, 1, 2, 3, 4};
		/// <summary>
		/// Sound numbers of the sound effects.
		/// </summary>
		public static readonly int[] SE = new int[] {10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29};
		/// <summary>
		/// Names of the sounds for the debug menu: [0] by BGM index, [1] by SE index.
		/// </summary>
		public static readonly string[][] SOUND_FILENAMES = new string[][] {
			new string[] {"bgm_title", "bgm_fever", "bgm_autumn", "bgm_spring", "bgm_ending"},
			new string[] {"se_00", "se_01", "se_02", "se_03", "se_04", "se_05", "se_06", "se_07", "se_08", "se_09", "se_10", "se_11", "se_12", "se_13", "se_14", "se_15", "se_16", "se_17", "se_18", "se_19"},
		};

		/// <summary>
		/// Window sizes by window type, {width, height}: 0 full screen, 1 large, 2 talk, 3
		/// dialog, 4 small dialog.
		/// </summary>
		public static readonly int[][] WINDOW_SIZES = new int[][] {
			new int[] {240, 240},
			new int[] {230, 200},
			new int[] {230, 140},
			new int[] {200, 110},
			new int[] {180, 80},
		};

		/// <summary>
		/// The soft key labels; screens pick them by index.
		/// </summary>
		public static readonly string[] softLabels_ = new string[] {
			"",			// 0
			"决定",		// 1
			"取消",		// 2
			"返回",		// 3
			"是",		// 4
			"否",		// 5
			"下一步",	// 6
			"保存",		// 7
			"菜单",		// 8
			"跳过",		// 9
			"关闭",		// 10
			"网站",		// 11
			"确认",		// 12
			"购买",		// 13
			"使用",		// 14
			"设定",		// 15
			"结束",		// 16
			"旋转",		// 17
			"解除",		// 18
			"切换",		// 19
			"复原",		// 20
			"奖励",		// 21
			"中止",		// 22
		};

		public static readonly string[] SEASON_STRS = new string[] {"春", "夏", "秋", "冬"};

		/// <summary>
		/// Names of the attributes of facilities and customers (0 none, 1 to 6).
		/// </summary>
		public static readonly string[] AttributeStrs = new string[] {"无", "饮食", "购物", "娱乐", "服务", "生活", "文化"};

		/// <summary>
		/// Names of the research kinds (ResearchData.type_): 0 trains, 1 facilities, 2 the town.
		/// </summary>
		public static readonly string[] ResearchStrs = new string[] {"车辆开发", "设施开发", "城镇开发"};

		/// <summary>
		/// The season bonus type that each reward type of CollectReward looks up (1 fares, 2
		/// points, 4 population; 0 is the rent).
		/// </summary>
		public static readonly int[] REWARD_SEASON_BONUS_TYPES = new int[] {0, 1, 2, 0, 3};

		/// <summary>
		/// The event run when a currency runs short: 0 points, 1 money, 2 coins.
		/// </summary>
		public static readonly int[] NOT_ENOUGH_EVENTS = new int[] {93, 94, 95};

		/// <summary>
		/// The slot of save_.strs that holds the station name of the game.
		/// </summary>
		public const int SAVES_NAME = 0;

		/// <summary>
		/// Time between two ads, in milliseconds of play time.
		/// </summary>
		public const long AD_TIME_MILLIS = 30L * 60 * 1000;

		/// <summary>
		/// Depth added over a chip so that the numbers of a collect bubble come above the bubble
		/// itself (depth + 998).
		/// </summary>
		public const int COLLECT_NUMBER_DEPTH = 999;
		/// <summary>
		/// The percentage at which a map's profit counts at most, when all of its profit was made
		/// since the start of the year (75 when it has not grown).
		/// </summary>
		public const int PROFIT_EFFECT_MAX = 125;

		//色
		public static readonly int ColorBlack = Graphics.GetColorOfRGB(0, 0, 0, 255);
		public static readonly int ColorWhite = Graphics.GetColorOfRGB(255, 255, 255, 255);
		public static readonly int ColorBlue = Graphics.GetColorOfRGB(38, 88, 196, 255);
		public static readonly int ColorRed = Graphics.GetColorOfRGB(220, 40, 40, 255);
		public static readonly int ColorYellow = Graphics.GetColorOfRGB(255, 230, 0, 255);
		public static readonly int ColorGray = Graphics.GetColorOfRGB(128, 128, 128, 255);
		public static readonly int ColorLightGray = Graphics.GetColorOfRGB(200, 200, 200, 255);
		public static readonly int ColorDarkGray = Graphics.GetColorOfRGB(64, 64, 64, 255);
		public static readonly int ColorBrown = Graphics.GetColorOfRGB(120, 80, 40, 255);
		public static readonly int DEF_COLOR_BLACK = Graphics.GetColorOfRGB(45, 45, 45, 255);
		public static readonly int DEF_COLOR_WHITE = Graphics.GetColorOfRGB(250, 250, 250, 255);
		public static readonly int DEF_CURSOR_COLOR = Graphics.GetColorOfRGB(255, 160, 0, 96);

		//--------
		//リソース

		public ResourceManager resCom_;
		public ResourceManager resBody_;
		public ResourceManager resHead_;
		public ResourceManager resTrain_;
		public ResourceManager resFukidashi_;
		public ResourceManager resGame_;
		public ResourceManager resGadget_;
		public ResourceManager resChip_;
		public ResourceManager[] resSeasonChips_;
		public ResourceManager resSound_;

		public Image imgOffScreen_;
		public Graphics graOffScreen_;

		//--------
		//フォーム

		public FormBase frmTitle_;
		public GameForm frmGame_;

		//--------
		//データテーブル

		public ChipModel[] chipModels_;
		public MapData[] mapList_;
		public EventMessage[] eventMsgs_;
		public Talk[] talks_;
		public News[] news_;
		public Manual[] manuals_;
		public ItemData[] itemData_;
		public Character[] characters_;
		public CharaEventData[] charaEventData_;
		public MailData[] mailData_;
		public CarModel[] carModels_;
		public EventData[] eventData_;
		public RouteData[] routeData_;
		public ResearchData[] researchData_;
		public AffinityData[] affinityData_;
		public MapGroup[] mapGroup_;
		public TraderData[] traders_;
		public SkillData[] skillData_;
		public RankingData[] rankingData_;
		public PopEventData[] popEventData_;
		public MissionData[] missionData_;
		public SeasonBonusData[] seasonBonusData_;
		public SeasonEventData[] seasonEventData_;
		public MapTextData[] mapTextData_;
		public TutorialData[] tutorialData_;

		/// <summary>
		/// For each chip model (by position in chipModels_), the ids of the AffinityData rows
		/// whose first chip is that model.
		/// </summary>
		public int[][] affinityTable_;

		//特殊なチップ
		public int hideChip_;
		public int wildChip_;
		public int expandableChip_;
		public int floorChip_;
		public int atriumChip_;
		public int destructChip_;

		//--------
		//ゲーム

		/// <summary>
		/// The lands of the game; maps_[0] is the station being played, and map_ is the same map.
		/// </summary>
		public Map[] maps_ = new Map[1];
		public Map map_;

		/// <summary>
		/// Scripts waiting to resume after their wait.
		/// </summary>
		public Vector<DelayEvent> delayEvents_ = new Vector<DelayEvent>();

		/// <summary>
		/// The national ranking of the last UpdateRanking: {kind (0 own map, 1 rival), id,
		/// points, rank}.
		/// </summary>
		public int[][] ranking_;

		/// <summary>
		/// Target customer slots: [0] the character ids (-1 empty), [1] the months each has been
		/// targeted.
		/// </summary>
		private int[][] customerSlots_;

		/// <summary>
		/// Collect bubbles: {type, value, floor, xi, yi, depth, model id, frames shown}.
		/// </summary>
		private Vector<int[]> collectFukidashis_ = new Vector<int[]>();

		//ChooseBestFacility の作業用
		private Vector<int> facilityIndices = new Vector<int>();
		private Vector<int> facilityScores = new Vector<int>();

		/// <summary>
		/// Frames since the current sub form opened, up to 20 (the window opening effect).
		/// </summary>
		public int windowFrame_;

		/// <summary>
		/// The map whose game is being played (its record of record store 0).
		/// </summary>
		public static int currentSaveSlot_ = -1;

		/// <summary>
		/// Set when leaving the game for the title: the game state is cleared before the next
		/// game starts.
		/// </summary>
		public bool reservedAllInit_;

		//デバッグ
		public bool loadAfterSave_;
		public bool showHpCost_;
		public bool timezoneColorEnable_ = true;

		/// <summary>
		/// The drawing priority: 0 draws the blur behind windows and the lights; -1 leaves them
		/// out.
		/// </summary>
		private int priority_ = 0;

		//--------
		//アクセサ

		private AppData apdat_
		{
			get { return this; }
		}

		private FormManager formMan_
		{
			get { return FormManager.GetInstance(); }
		}

		private Canvas canvas_
		{
			get { return Canvas.GetInstance(); }
		}

		public int GetPriority()
		{
			return priority_;
		}

		//--------
		//文字列

		public static string LT(string text)
		{
			return MyFormBase.LT(text);
		}

		public static string LT(string text, string arg)
		{
			return MyFormBase.LT(text, arg);
		}

		public static string LT(string text, long arg)
		{
			return MyFormBase.LT(text, arg);
		}

		public static string Comma(long value)
		{
			return MyFormBase.Comma(value);
		}

		/// <summary>
		/// Fills the &lt;0&gt;, &lt;1&gt; ... placeholders of text from the tab-separated arg.
		/// </summary>
		public string Replace(string text, string arg)
		{
			return MyFormBase.Replace(text, arg);
		}

		/// <summary>
		/// A random number from 0 to max - 1.
		/// </summary>
		public static int Random(int max)
		{
			return ext.util.Lib.Random(max);
		}

		//--------
		//フォーム

		public bool IsTopForm(FormBase form)
		{
			return formMan_.GetTopForm() == form;
		}

		public bool Push(FormBase form)
		{
			return formMan_.Push(form);
		}

		/// <summary>
		/// Closes every sub form (id 4) from the top down to the first other form; that form
		/// resumes once.
		/// </summary>
		public bool PopAllSubForms()
		{
			int bottom = formMan_.GetFormsNum();
			while (bottom > 0 && formMan_.GetForm(bottom - 1).GetId() == 4)
			{
				bottom--;
			}
			while (formMan_.GetFormsNum() > bottom)
			{
				formMan_.RemoveForm(formMan_.GetForm(bottom));
			}
			return true;
		}

		/// <summary>
		/// Removes every sub form of the given screen type from the stack.
		/// </summary>
		public void RemoveSubForm(int type)
		{
			for (int i = formMan_.GetFormsNum() - 1; i >= 0; i--)
			{
				SubForm form = formMan_.GetForm(i) as SubForm;
				if (form != null && form.type_ == type)
				{
					formMan_.RemoveForm(form);
				}
			}
		}

		/// <summary>
		/// True when the soft key that shows softLabels_[label] on the top form was pressed, or
		/// when the extra key given was pressed.
		/// </summary>
		public bool IsPushSoftLabel(int label, int key = 0)
		{
			if (key != 0 && canvas_.CheckKeyPulse(key))
			{
				return true;
			}
			FormBase top = formMan_.GetTopForm();
			if (top == null)
			{
				return false;
			}
			string text = softLabels_[label];
			if (text.Length == 0)
			{
				return false;
			}
			if (text.Equals(top.GetLeftSoftLabel()) && canvas_.CheckKeyPulse(Canvas.KEY_SOFT_LEFT))
			{
				return true;
			}
			if (text.Equals(top.GetRightSoftLabel()) && canvas_.CheckKeyPulse(Canvas.KEY_SOFT_RIGHT))
			{
				return true;
			}
			return false;
		}

		//--------
		//サウンド

		private int playingBgm_ = -1;

		public void PlayBgm(int bgm)
		{
			if (resSound_ == null)
			{
				return;
			}
			if (playingBgm_ == bgm)
			{
				return;
			}
			if (playingBgm_ != -1)
			{
				StopBgm(playingBgm_);
			}
			playingBgm_ = bgm;
			kairo.unity.ui.SoundPlayer.GetInstance().Play(resSound_.sound[bgm]);
		}

		public void StopBgm(int bgm)
		{
			if (resSound_ == null)
			{
				return;
			}
			kairo.unity.ui.SoundPlayer.GetInstance().Stop(resSound_.sound[bgm]);
			if (playingBgm_ == bgm)
			{
				playingBgm_ = -1;
			}
		}

		public void PlaySe(int se)
		{
			if (resSound_ == null)
			{
				return;
			}
			kairo.unity.ui.SoundPlayer.GetInstance().Play(resSound_.sound[se]);
		}

		public void StopAllSe()
		{
			if (resSound_ == null)
			{
				return;
			}
			foreach (int se in SE)
			{
				kairo.unity.ui.SoundPlayer.GetInstance().Stop(resSound_.sound[se]);
			}
		}

		/// <summary>
		/// Plays a jingle once over the music.
		/// </summary>
		public void PlayJingle(int jingle)
		{
			if (resSound_ == null)
			{
				return;
			}
			kairo.unity.ui.SoundPlayer.GetInstance().Play(resSound_.sound[jingle]);
		}

		//--------
		//リソース

		/// <summary>
		/// The resource manager of a resource record number (the numbers BootForm loads them
		/// from; 4 is the chip art of the current season).
		/// </summary>
		public ResourceManager GetResourceManager(int res)
		{
			switch (res)
			{
			case 3:
				return resCom_;
			case 4:
				return resChip_;
			case 5:
				return resBody_;
			case 6:
				return resHead_;
			case 7:
				return resTrain_;
			case 8:
				return resFukidashi_;
			case 9:
				return resGame_;
			case 14:
				return resGadget_;
			}
			return null;
		}
	}
}
