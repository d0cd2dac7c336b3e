/*
 * Runs the boot screen. A worker thread started from Init walks state_ through boot, optional
 * registration and resource loading. Meanwhile Update and Draw animate a scrolling scene with a
 * load gauge and react to whichever state the worker leaves. Load fills the shared apdat_ with
 * images, data tables and sound, and raises loadCnt_ against loadMax_, which Draw turns into a
 * percentage. The worker sets state_, the counters, e_ and error_; the form methods read them. On
 * STATE_ERROR Update shows a dialog and clears the form stack, and on STATE_FINISH the scene fades
 * to white and hands over to the title form.
 */
namespace form
{

	using System;
	using System.Threading;

	using java.util;

	using kairo.common.cfg;
	using kairo.unity.ad;
	using kairo.unity.form;
	using kairo.unity.graph;
	using kairo.unity.graphics;
	using kairo.unity.io;
	using kairo.unity.ui;
	using kairo.unity.util;
	using ext.util;
	using system;
	using surface;
	using data;
	using main;
	using java.lang;
	using cfg;
	
	public partial class BootForm : MyFormBase, JRunnable {

	/// <summary>
	/// States run BOOT, then optionally REGIST, then LOAD, then FINISH, with ERROR as the exit on
	/// failure. Each value is also a row index into SOFT_LABELS, so a new state needs a new row
	/// there.
	/// </summary>
	private const int STATE_BOOT = 0;
	private const int STATE_LOAD = 1;
	private const int STATE_REGIST = 2;
	private const int STATE_ERROR = 3;
	private const int STATE_FINISH = 4;

	//レスロ画像
	private const int RESLOAD_IMG_BRIDGE = 1;
	//レスロSEB用
	private const int RESLOAD_SEB_BG = 0;
	/// <summary>
	/// These index resLoad_.seb, which Init fills from load.dat.
	/// </summary>
	private const int RESLOAD_SEB_BRIDGE = 1;
	private const int RESLOAD_SEB_GAUGE = 2;
	private const int RESLOAD_SEB_RUNNING_KAIRO_KUN = 3;
	private const int RESLOAD_SEB_STR = 4;
	private const int RESLOAD_SEB_TRAIN = 5;
	private const int RESLOAD_SEB_FALLING_KAIRO_KUN = 6;
	private const int RESLOAD_SEB_WAIRO_KUN = 7;
	private const int RESLOAD_SEB_KAPPA = 8;
	private const int RESLOAD_SEB_KUMAX = 9;

	private const int WAIT = 4;

	// ソフトラベル
	private static readonly int[][] SOFT_LABELS = new int[][] {new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}, new int[] {0, 0}};

	/// <summary>
	/// Current step of the boot sequence. The worker writes it through ChangeState, and Update,
	/// _update and Draw read it.
	/// </summary>
	private int state_;
	/// <summary>
	/// Ticks since the last ChangeState. In STATE_FINISH, _update stops it at 100, and Update
	/// leaves for the title once it reaches 40.
	/// </summary>
	private int frame_;
	private int loop_;
	private int bowWait_;

	/// <summary>
	/// Load sets loadMax_ to 34 and raises loadCnt_ once per step: 7 image records, 25 data tables
	/// and 2 sound steps. While loadMax_ is 0, Draw shows an empty gauge.
	/// </summary>
	private int loadMax_;
	private int loadCnt_;

	/// <summary>
	/// Raw reply of CgiRegist. It stays null unless registration ran, and Run reads only its first
	/// line.
	/// </summary>
	private byte[] regist_;
	/// <summary>
	/// Message for the error dialog, set by the worker just before it switches to STATE_ERROR.
	/// </summary>
	private string error_;
	private int wait_;

	/// <summary>
	/// Milliseconds already used by Update's frame sync. It moves only in 50 ms steps, so leftover
	/// time carries over to the next call.
	/// </summary>
	private long oldUpdateTime_;
	/// <summary>
	/// Scroll distance and sprite x positions. Init sets their start values, _update moves them and
	/// Draw reads them.
	/// </summary>
	private int scrollFrame_;
	private int trainX_;
	private int kairoX_;
	private int wairoX_;
	private int kappaX_;
	private int kumaxX_;

	/// <summary>
	/// The worker running Run; Run's finally clears it when the sequence ends.
	/// </summary>
	private JThread th_;

	/// <summary>
	/// Exception kept for SpForm when the error screen is left with bit 2048 of the keypad state
	/// set.
	/// </summary>
	private Exception e_;

	/// <summary>
	/// Boot-screen art from load.dat, owned by this form and disposed in Finish.
	/// </summary>
	private ResourceManager resLoad_;
	private Image bgOffscreen_;

	// ロードの時間を記録
	private Vector<string[]> loadElapsedTimeStrs_;

	/// <summary>
	/// One instance per table type, used only for its runtime type by CreateInstance. Index i also
	/// picks the switch case in Load that stores the array in apdat_, so any change here must be
	/// mirrored in that switch.
	/// </summary>
	private static BaseData[] samples_ = new BaseData[] {new ChipModel(), new MapData(), new EventMessage(), new Talk(), new News(), new Manual(), new ItemData(), new Character(), new CharaEventData(), new MailData(), new CarModel(), new EventData(), new RouteData(), new ResearchData(), new AffinityData(), new MapGroup(), new TraderData(), new SkillData(), new RankingData(), new PopEventData(), new MissionData(), new SeasonBonusData(), new SeasonEventData(), new MapTextData(),
		new TutorialData()
	}; // samplesリストの順番はファイルリストと一致する必要がある。

	private InterstitialAd interstitial_;

	/// <summary>
	/// Loads the boot art, resets the animation and then starts the worker. resLoad_ must be loaded
	/// before SetupBgOffscreen draws from it. STATE_BOOT and loadElapsedTimeStrs_ must be set
	/// before th_.Start, because Run checks the state at once and Load records timings.
	/// </summary>
	public override bool Init()
	{
		base.Init();

		bool initApp = false;
		// When no system save can be read, InitApp builds the record store and a fresh save, and
		// the flag later clears both ADMOB_ENABLE switches.
		if (!apdat_.LoadSystem())
		{
			initApp = true;
			InitApp();
		}

		// KairoServiceの初期化
		KairoService service = KairoService.GetInstance();
		// The service gets the first system-save binary; the host used for server time next
		// depends on Config.DEBUG.
		service.Init(AppData.APP_ID, "server-a.example", "server-b.example", apdat_.sysSave_.bins[0], 0, MyConfig.ROOT);

		// 時刻をサーバーから取得
		apdat_.FetchServerTime(Config.DEBUG ? "server-a.example" : "server-b.example");

		canvas_.SetKeyRepeatInterval(10);
		canvas_.SetKeyDoubleInterval(4);

		resLoad_ = new ResourceManager();
		// Everything the boot screen draws comes from this one resource.
		resLoad_.Load(Storage.Read(3, false, "load.dat"), 0x0003);

		frame_ = 0;
		loop_ = 0;
		bowWait_ = 0;
		loadMax_ = 0;
		loadCnt_ = 0;
		wait_ = 0;
		scrollFrame_ = 0;
		// The RUNNING_KAIRO_KUN sprite starts off the left edge at -50 and moves right. WAIRO_KUN,
		// KAPPA and KUMAX start to the right and drift left.
		trainX_ = 26;
		kairoX_ = -50;
		wairoX_ = 276;
		kappaX_ = 412;
		kumaxX_ = 473;

		SetupBgOffscreen();

		ChangeState(STATE_BOOT);

		regist_ = null;
		loadElapsedTimeStrs_ = new Vector<string[]>();
		th_ = new JThread(this);
		th_.Start();

		oldUpdateTime_ = JSystem.CurrentTimeMillis();

		if (initApp)
		{
			Config.ADMOB_ENABLE = false;
			MyConfig.ADMOB_ENABLE = false;
		}

		return true;
	}

	/// <summary>
	/// Tiles the BG sprite over a 282 by 480 image once, so Draw only copies from it. An earlier
	/// image is disposed first, so repeated calls do not keep two.
	/// </summary>
	private void SetupBgOffscreen()
	{
		if (null != bgOffscreen_)
		{
			bgOffscreen_.Dispose();
		}
		int width = 282;
		int height = 480;
		bgOffscreen_ = Image.CreateImage(width, height, Image.Format.ARGB8888, Image.Filter.ALL);
		Offscreen.Render(bgOffscreen_, (g, offscreen) =>
		{
			Lib.DrawRepeatSeb(g, resLoad_.seb[RESLOAD_SEB_BG], 0, 0, width, height);
			return true;
		});
	}

	/// <summary>
	/// Handles the two end states first. It then runs _update once for every 50 ms of real time
	/// since the last call.
	/// </summary>
	public override bool Update()
	{
		base.Update();

		// The error path has three routes. Once dialog_ exists, a set bit 2048 in the keypad state
		// opens SpForm with e_, and otherwise every form is removed. If resCom_ has loaded, a
		// SubForm dialog is pushed. Failing both, a platform dialog is shown.
		if (state_ == STATE_ERROR)
		{
			if (null != dialog_)
			{
				if ((canvas_.GetKeypadState() & 2048) != 0)
				{
					AppData.GetInstance().AddErrorLog("e:" + e_ + "\n");

					return SpForm.Show(e_);
				}
				return formMan_.RemoveAllForms();
			}
			else if (null != apdat_.resCom_)
			{
				dialog_ = SubForm.MakeDialog(error_, "了解", 0, "信息");
				dialog_.SetSoftLabel(dialog_.GetLeftSoftLabel(), AppData.softLabels_[0], null, null);
				return formMan_.Push(dialog_);
			}
			else
			{
				// Error code -1 gets dialog kind 3, and a Show result of 4 opens Config.URL_SITE.
				// Any other code gets kind 0.
				if (Http.GetErrorCode() == -1)
				{
					kairo.unity.ui.Dialog dialog = new kairo.unity.ui.Dialog(3, "错误");
					dialog.SetText(error_);
					if (dialog.Show() == 4)
					{
						kairo.unity.ui.Canvas.OpenBrowser(Config.URL_SITE);
					}
				}
				else
				{
					kairo.unity.ui.Dialog dialog = new kairo.unity.ui.Dialog(0, "错误");

					dialog.SetText(error_);
					dialog.Show();
					if ((canvas_.GetKeypadState() & 2048) != 0)
					{
						AppData.GetInstance().AddErrorLog("e:" + e_ + "\n");

						return SpForm.Show(e_);
					}
				}
				return formMan_.RemoveAllForms();
			}
		}
		else if (state_ == STATE_FINISH)
		{
			// Leaves on Enter or after 40 ticks; ChangeState(STATE_FINISH) reset frame_ to 0.
			if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER) || frame_ >= 40)
			{
				formMan_.ChangeCurrentForm(apdat_.frmTitle_);
			}
		}

		formMan_.SetTargetFps(120);
		// フレームシンク
		int diff = (int)(JSystem.CurrentTimeMillis() - oldUpdateTime_) / 50;
		// Only whole 50 ms steps are used. For example, 130 ms since the last call gives diff 2,
		// moves oldUpdateTime_ by 100 and keeps 30 ms for next time.
		oldUpdateTime_ += diff * 50;
		// oldUpdateTime_ has already advanced in full, so steps above 20 are dropped, not
		// deferred.
		if (diff > 20)
		{ // 20フレーム以上差が出ている場合は20フレームに抑制する。
			diff = 20;
		}

		for (int i = 0; i < diff; ++i)
		{
			_update();
		}

		return true;
	}

	/// <summary>
	/// One animation tick. loop_ returns to 0 on reaching int.MaxValue, so it never overflows and
	/// loop_ % 42 in Draw stays non-negative.
	/// </summary>
	public bool _update()
	{
		// カイロくん、車両のアニメーション
		loop_ = (loop_ + 1) % int.MaxValue;
		// While booting or loading, kairoX_ advances 6 and its running sprite animates. In
		// STATE_FINISH the speed comes from Graph.Easing over frame_, and kairoX_ moves left
		// instead. In REGIST and ERROR, kairoX_ holds still but the scenery keeps scrolling at 6.
		int speed = 6;
		if (state_ == STATE_BOOT || state_ == STATE_LOAD)
		{
			resLoad_.seb[RESLOAD_SEB_RUNNING_KAIRO_KUN].Frame();
			kairoX_ += speed;
		}
		else if (state_ == STATE_FINISH)
		{
			if (++frame_ > 100)
			{
				frame_ = 100;
			}
			speed = Graph.Easing(6, 1, 80, frame_, 100);
			kairoX_ -= speed;
		}
		scrollFrame_ += speed;
		// The train moves by 7 - speed, so at speed 6 it gains 1 per tick while the other figures
		// slide left by the full speed.
		trainX_ += 7 - speed;
		wairoX_ -= speed;
		kappaX_ -= speed;
		kumaxX_ -= speed;
		return true;
	}

	/// <summary>
	/// Centres a 240 by 240 game area; for a 282-wide view the x origin becomes 21.
	/// </summary>
	public void SmartBeginPaint(Graphics g)
	{
		g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);
	}

	public override void Draw(Graphics g)
	{
		base.Draw(g);

		if (!Active())
		{
			return;
		}

		int canvasWidth = view_.GetGameWidth();
		int canvasHeight = view_.GetGameHeight();

		// The source x offset cycles 0 to 41 with loop_, which scrolls the pre-rendered
		// background.
		g.DrawImage(bgOffscreen_, 0, 0, loop_ % 42, 0, canvasWidth, canvasHeight);

		// ゲーム空間の原点に移動。
		SmartBeginPaint(g);

		// During the finish, the whole game area sinks by frame_ pixels, up to 100.
		if (state_ == STATE_FINISH)
		{
			g.SetOrigin(g.GetOriginX(), g.GetOriginY() + frame_);
		}

		g.SetSharpnessEnable(true, 1, 48, 48);

		int data = 0;
		// Avoids dividing by zero before Load has set loadMax_.
		if (loadMax_ == 0)
		{
			data = 0;
		}
		else
		{
			// This is the gauge percentage. For example, 17 of 34 gives 50.
			data = loadCnt_ * 100 / loadMax_;
		}

		// わいろくん
		resLoad_.DrawSeb(g, wairoX_, 131, RESLOAD_SEB_WAIRO_KUN);

		// The bridge strip wraps. With a 282-wide canvas and scrollFrame_ 300, offsetX is 18, so
		// source columns 18 to 281 go to x 0 and columns 0 to 17 go to x 264.
		int offsetX = scrollFrame_ % canvasWidth;
		Image img = resLoad_.img[RESLOAD_IMG_BRIDGE];
		g.DrawImage(img, 0, 0, offsetX, 16, canvasWidth - offsetX, 204);
		g.DrawImage(img, canvasWidth - offsetX, 0, 0, 16, offsetX, 204);

		// 電車
		for (int i = 2; i >= 0; --i)
		{
			// Three cars 120 apart, drawn from the leftmost, so each later car is painted over the
			// one before.
			resLoad_.DrawSebAnchor(g, trainX_ - i * 120, 99, RESLOAD_SEB_TRAIN, 68);
		}

		// カイロくん
		if (state_ == STATE_FINISH)
		{
			resLoad_.DrawSeb(g, kairoX_, 100, RESLOAD_SEB_FALLING_KAIRO_KUN, AppData.ClampMax(frame_, 5));
		}
		else
		{
			resLoad_.DrawSeb(g, kairoX_, 100, RESLOAD_SEB_RUNNING_KAIRO_KUN);
		}

		// フェンス
		g.DrawImage(img, 0, 86, offsetX, 0, canvasWidth - offsetX, 13);
		// The fence uses the top 13 rows of the same image with the same wrap split, drawn at y 86
		// over the sprites above.
		g.DrawImage(img, canvasWidth - offsetX, 86, 0, 0, offsetX, 13);

		// カッパ
		resLoad_.DrawSeb(g, kappaX_, 192, RESLOAD_SEB_KAPPA);

		// クマックス
		resLoad_.DrawSeb(g, kumaxX_, 147, RESLOAD_SEB_KUMAX);

		// 負荷率テロップ & 負荷率ゲージ
		if (state_ != STATE_FINISH)
		{
			// The STR sprite and the gauge show only before the finish; data is the 0 to 100 value
			// computed above.
			resLoad_.DrawSebAnchor(g, canvasWidth / 2, 0, RESLOAD_SEB_STR, 0, 2);
			apdat_.DrawHorizontalMeter(g, resLoad_, RESLOAD_SEB_GAUGE, 73, 171, data);
		}

		// ゲーム空間の原点から戻す
		g.SetOrigin(0, 0);

		// 著作権
		resLoad_.DrawSebAnchor(g, canvasWidth / 2, canvasHeight - 23, RESLOAD_SEB_STR, 1, 2);

		g.SetSharpnessEnable(false);

		if (state_ == STATE_FINISH)
		{
			// Drawn after the origin reset, so the white overlay covers the whole canvas; its
			// alpha is eased from frame_.
			int alpha = Graph.Easing(0, 255, 40, frame_, -100);

			Lib.FillAlpha(g, Lib.WHITE, 0, 0, canvasWidth, canvasHeight, alpha);
		}

		// デバッグ用ロードタイム描画
		DrawLoadTime(g);

		GameView.AddTouch(2);
	}

	/// <summary>
	/// Runs on the worker thread and replaces apdat_'s resources in this order: seven image records
	/// from store 1, the season chip sets, the data tables in record 0, sound on the UI thread,
	/// then text pictographs. Any exception propagates to Run, which asks for a re-download and
	/// shows the error.
	/// </summary>
	private void Load()
	{
		long startTimeMs;

		loadMax_ = 34;
		loadCnt_ = 0;

		// 画像リソースをロード
		object[][] res = new object[][] {new object[] {3, apdat_.resCom_}, new object[] {5, apdat_.resBody_}, new object[] {6, apdat_.resHead_}, new object[] {7, apdat_.resTrain_}, new object[] {8, apdat_.resFukidashi_}, new object[] {9, apdat_.resGame_}, new object[] {14, apdat_.resGadget_}};

		// Each pair holds a record number and the current apdat_ field. The old manager is
		// disposed before a new one loads, and the if chain writes the new one back because loadTo
		// is only a local reference.
		for (int i = 0; i < res.Length; ++i)
		{
			loadCnt_++;
			object[] tmp = res[i];
			int resNo = (int)tmp[0];
			ResourceManager loadTo = (ResourceManager)tmp[1];
			if (null != loadTo)
			{
				loadTo.Dispose();
			}
			startTimeMs = JSystem.CurrentTimeMillis();
			loadTo = new ResourceManager();
			loadTo.Load(RecordStore.ReadRecord(1, resNo), 0x0003);
			RecordLoadTime(resNo, startTimeMs);
			if (resNo == 3)
			{
				apdat_.resCom_ = loadTo;
			}
			else if (resNo == 5)
			{
				apdat_.resBody_ = loadTo;
			}
			else if (resNo == 6)
			{
				apdat_.resHead_ = loadTo;
			}
			else if (resNo == 7)
			{
				apdat_.resTrain_ = loadTo;
			}
			else if (resNo == 8)
			{
				apdat_.resFukidashi_ = loadTo;
			}
			else if (resNo == 9)
			{
				apdat_.resGame_ = loadTo;
			}
			else if (resNo == 14)
			{
				apdat_.resGadget_ = loadTo;
			}
		}

		// One manager per SEASON_CHIPS record, and entry 0 becomes the active chip set. These
		// loads do not move the gauge.
		apdat_.resSeasonChips_ = new ResourceManager[AppData.SEASON_CHIPS.Length];
		for (int i = 0; i < apdat_.resSeasonChips_.Length; ++i)
		{
			apdat_.resSeasonChips_[i] = new ResourceManager();
			apdat_.resSeasonChips_[i].Load(RecordStore.ReadRecord(1, AppData.SEASON_CHIPS[i]), 0x0003);
		}
		apdat_.resChip_ = apdat_.resSeasonChips_[0];

		Lib.AddLifeImage(apdat_.resCom_);

		// xlsをロード
		startTimeMs = JSystem.CurrentTimeMillis();
		// Record 0 of store 1 is an archive read through JarInflater; scr.inf inside it names one
		// entry per samples_ index.
		RecordStore rs2 = RecordStore.OpenRecordStore(1);
		byte[] xlsData = rs2.ReadRecord(0);
		rs2.CloseRecordStore();
		JarInflater jinf = null;
		int i_ = -1;
		int j = -1;
		try
		{
			jinf = new JarInflater(xlsData);
			xlsData = null;
			string[] indexFile = StringUtil.LoadStringArray(jinf, "scr.inf", true);

				// i_ and j remember the table and row being parsed, so the catch below can report
				// where a bad row failed.
				for (int i = 0; i < samples_.Length; i++) {
					i_ = i;
					loadCnt_++;
					// Each string of the entry is one row. The switch allocates a typed array of
					// that length and stores it in apdat_ before filling, so dst and the apdat_
					// field are the same array.
					string[] resource = StringUtil.LoadStringArray(jinf, indexFile[i], true);
					BaseData[] dst = null;
					switch (i)
					{
						case 0:
							dst = apdat_.chipModels_ = new ChipModel[resource.Length];
							break;
						case 1:
							dst = apdat_.mapList_ = new MapData[resource.Length];
							break;
						case 2:
							dst = apdat_.eventMsgs_ = new EventMessage[resource.Length];
							break;
						case 3:
							dst = apdat_.talks_ = new Talk[resource.Length];
							break;
						case 4:
							dst = apdat_.news_ = new News[resource.Length];
							break;
						case 5:
							dst = apdat_.manuals_ = new Manual[resource.Length];
							break;
						case 6:
							dst = apdat_.itemData_ = new ItemData[resource.Length];
							break;
						case 7:
							dst = apdat_.characters_ = new Character[resource.Length];
							break;
						case 8:
							dst = apdat_.charaEventData_ = new CharaEventData[resource.Length];
							break;
						case 9:
							dst = apdat_.mailData_ = new MailData[resource.Length];
							break;
						case 10:
							dst = apdat_.carModels_ = new CarModel[resource.Length];
							break;
						case 11:
							dst = apdat_.eventData_ = new EventData[resource.Length];
							break;
						case 12:
							dst = apdat_.routeData_ = new RouteData[resource.Length];
							break;
						case 13:
							dst = apdat_.researchData_ = new ResearchData[resource.Length];
							break;
						case 14:
							dst = apdat_.affinityData_ = new AffinityData[resource.Length];
							break;
						case 15:
							dst = apdat_.mapGroup_ = new MapGroup[resource.Length];
							break;
						case 16:
							dst = apdat_.traders_ = new TraderData[resource.Length];
							break;
						case 17:
							dst = apdat_.skillData_ = new SkillData[resource.Length];
							break;
						case 18:
							dst = apdat_.rankingData_ = new RankingData[resource.Length];
							break;
						case 19:
							dst = apdat_.popEventData_ = new PopEventData[resource.Length];
							break;
						case 20:
							dst = apdat_.missionData_ = new MissionData[resource.Length];
							break;
						case 21:
							dst = apdat_.seasonBonusData_ = new SeasonBonusData[resource.Length];
							break;
						case 22:
							dst = apdat_.seasonEventData_ = new SeasonEventData[resource.Length];
							break;
						case 23:
							dst = apdat_.mapTextData_ = new MapTextData[resource.Length];
							break;
						case 24:
							dst = apdat_.tutorialData_ = new TutorialData[resource.Length];
							break;
					}

						// Each row gets a new object of the sample's type, which reads itself from
						// the row; the row string is cleared afterwards.
						for (int j_ = 0; j_ < resource.Length; j_++) {
							j = j_;
							dst[j_] = CreateInstance(samples_[i]);
							dst[j_].Load(new StringArrayStream(resource[j_]));
							resource[j_] = null;
						}
					// Chip models and event data pass through AdjustDataList with 0 and 1, and the
					// result replaces the array. The role scan and affinity table below use the
					// adjusted chip array.
					if (samples_[i] is ChipModel) {
						apdat_.chipModels_ = (apdat_.AdjustDataList(apdat_.chipModels_, 0) as ChipModel[]);
					} else if (samples_[i] is EventData) {
						apdat_.eventData_ = (apdat_.AdjustDataList(apdat_.eventData_, 1) as EventData[]);
					}

					// チップデータ関連
					if (samples_[i] is ChipModel) {
						// Each chip takes the first role whose test it passes, in the order of
						// this chain. A later chip with the same role overwrites an earlier one,
						// and null entries are skipped.
						apdat_.hideChip_ = -1;
						apdat_.wildChip_ = -1;
						apdat_.expandableChip_ = -1;
						apdat_.floorChip_ = -1;
						apdat_.atriumChip_ = -1;
						apdat_.destructChip_ = -1;
						foreach (ChipModel chip in apdat_.chipModels_) {
							if (chip == null) {
								continue;
							}
							if (chip.type_ == 11) {
								// 未開拓床
								apdat_.hideChip_ = chip.id_;
							} else if (chip.Check(64)) {
								// 未開拓チップ
								apdat_.wildChip_ = chip.id_;
							} else if (chip.Check(128)) {
								// 拡張可能チップ
								apdat_.expandableChip_ = chip.id_;
							} else if (chip.type_ == 7) {
								// マップ床
								apdat_.floorChip_ = chip.id_;
							} else if (chip.Check(16384)) {
								// 吹き抜け
								apdat_.atriumChip_ = chip.id_;
							} else if (chip.Check(32768)) {
								// 撤去
								apdat_.destructChip_ = chip.id_;
							}
						}
						// A role no chip filled falls back to id 0 with a log line, so these
						// fields never stay -1.
						if (apdat_.hideChip_ == -1) {
							apdat_.hideChip_ = 0;
							Log.Println("[BootForm.Load] 未開拓床チップが見つかりません。");
						}
						if (apdat_.wildChip_ == -1) {
							apdat_.wildChip_ = 0;
							Log.Println("[BootForm.Load] 未開拓チップが見つかりません。");
						}
						if (apdat_.expandableChip_ == -1) {
							apdat_.expandableChip_ = 0;
							Log.Println("[BootForm.Load] 拡張可能チップが見つかりません。");
						}
						if (apdat_.floorChip_ == -1) {
							apdat_.floorChip_ = 0;
							Log.Println("[BootForm.Load] 床チップが見つかりません。");
						}
						if (apdat_.atriumChip_ == -1) {
							apdat_.atriumChip_ = 0;
							Log.Println("[BootForm.Load] 吹き抜けチップが見つかりません。");
						}
						if (apdat_.destructChip_ == -1) {
							apdat_.destructChip_ = 0;
							Log.Println("[BootForm.Load] 撤去チップが見つかりません。");
						}
					}
					resource = null;
				}

				// 相性チップIDの逆引きテーブル生成。
				Vector<int> vector = new Vector<int>();
				// affinityTable_ is indexed by position in chipModels_, not by chip id. Each row
				// lists the ids of AffinityData whose chipModel1_ equals that chip's id, and null
				// chips get an empty row.
				apdat_.affinityTable_ = new int[apdat_.chipModels_.Length][];
				for (int chipIndex = 0; chipIndex < apdat_.affinityTable_.Length; ++chipIndex)
				{
					ChipModel chip = apdat_.chipModels_[chipIndex];
					if (chip == null)
					{
						apdat_.affinityTable_[chipIndex] = new int[0];
						continue;
					}
					vector.RemoveAllElements();
					foreach (AffinityData aff in apdat_.affinityData_)
					{
						if (aff.chipModel1_ == chip.id_)
						{
							vector.Add(aff.id_);
						}
					}
					apdat_.affinityTable_[chipIndex] = vector.ToArray();
				}
			}
			catch (Exception e)
			{
				// Reports the table index and row, then rethrows to Run's handler. The finally
				// closes the inflater on both paths.
				if (Config.PRINT) { Lib.Log("xls load err : " + i_ + " line = " + j); }
				throw e;
			}
			finally
			{
				if (null != jinf)
				{
					jinf.Close();
					jinf = null;
				}
			}
			// This timing covers reading, inflating and parsing all tables.
			RecordLoadTime(0, startTimeMs);

			// サウンドデータをロード
			if (null != apdat_.resSound_)
			{
				// The previous sound manager is disposed here on the worker; the new one is
				// created inside the UI-thread action.
				apdat_.resSound_.Dispose();
			}

			// Sound loading is posted to the UI thread. Its ++loadCnt_ and the one after the call
			// make the gauge's last two steps out of 34. Every BGM gets type 0 and loop -1, except
			// BGM 4, which gets loop 0; every SE gets type 1.
			IApplication.GetCurrentApp().RunOnUiThread(new ThreadStart(() =>
			{
				startTimeMs = JSystem.CurrentTimeMillis();
				apdat_.resSound_ = new ResourceManager();
				apdat_.resSound_.Load(AppData.RSFILENAMESS[1][2], 0x0003);
				++loadCnt_;
				for (int i = 0; i < AppData.BGM.Length; ++i)
				{
					apdat_.resSound_.sound[AppData.BGM[i]].SetSoundType(0);
					if (AppData.BGM[i] == 4)
					{
						apdat_.resSound_.sound[AppData.BGM[i]].SetLoop(0);
					}
					else
					{
						apdat_.resSound_.sound[AppData.BGM[i]].SetLoop(-1);
					}
				}
				for (int i = 0; i < AppData.SE.Length; ++i)
				{
					apdat_.resSound_.sound[AppData.SE[i]].SetSoundType(1);
				}
				RecordLoadTime(2, startTimeMs);
			}), false);
			++loadCnt_;

                Graphics.SetAutoTextLayout(true);

                // リソースをロード後に追加・設定が必要な要素
                TextLayout.AddPictograph("lamp", apdat_.resCom_.seb[50], 0, 1, 0, 0, 0);
                // help_00 and help_01 share sprite 142 and differ only in the next argument, 0 and
                // 1.
                TextLayout.AddPictograph("money", apdat_.resCom_.seb[34], 0, 0, 0, -1, 2);
                TextLayout.AddPictograph("coin", apdat_.resCom_.seb[55], 0, 0, 0, -2, 0);
                TextLayout.AddPictograph("man", apdat_.resCom_.seb[26], 12, 0, -1, 1, 0);
                TextLayout.AddPictograph("help_00", apdat_.resCom_.seb[142], 0, 0, 0, 0, 0);
                TextLayout.AddPictograph("help_01", apdat_.resCom_.seb[142], 1, 0, 0, 0, 0);
            }

            /// <summary>
            /// Makes a new object of the sample's runtime type. That type needs a public
            /// parameterless constructor, or Activator throws and Load fails.
            /// </summary>
            private static BaseData CreateInstance(BaseData type)
        {
            return (BaseData)Activator.CreateInstance(type.GetType());
        }

        public override bool Resume()
        {
            base.Resume();

            return true;
        }

        /// <summary>
        /// Releases only the boot art; resources loaded into apdat_ are not disposed here.
        /// </summary>
        public override bool Finish()
        {
            base.Finish();

            if (null != resLoad_)
            {
                resLoad_.Dispose();
                resLoad_ = null;
            }

            if (null != bgOffscreen_)
            {
                bgOffscreen_.Dispose();
                bgOffscreen_ = null;
            }

            return true;
        }

		/// <summary>
		/// Sets the soft labels from the state's SOFT_LABELS row, then the state, and resets frame_
		/// so timing in the new state starts at 0. Called from Init and from the worker thread.
		/// </summary>
		private void ChangeState(int state)
		{
			int[] labels = SOFT_LABELS[state];
			SetSoftLabel(AppData.softLabels_[labels[0]], AppData.softLabels_[labels[1]]);
			state_ = state;
			frame_ = 0;
		}

		/// <summary>
		/// Creates the record store and, in store 0, a 4 KB record for system data plus ten 512 KB
		/// records. The store is closed even when a step throws, and a fresh system save is then
		/// written.
		/// </summary>
		private void InitApp()
		{
			RecordStore.CreateRecordStore();

			RecordStore rs = null;
			try
			{
				rs = RecordStore.OpenRecordStore(0);

				// システムデータは4k用意しておく。
				rs.AddRecord(4 * 1024);

				int total = rs.GetSizeAvailable() - RecordStore.GetRecordInfoSize();
				if (Config.PRINT)
				{
					// For example, 1536 bytes prints 1.50kb.
					Log.Info("セーブデータ領域:" + total + "byte (" + (total / 1024) + "." + ((total % 1024) * 100 / 1024) + "kb)");
				}

				// unitSize固定で領域を確保する。
				int swallowUnit = 512 * 1024;

				for (int i = 0; i < 10; ++i)
				{
					rs.AddRecord(swallowUnit);
				}
			}
			finally
			{
				if (null != rs)
				{
					rs.CloseRecordStore();
					rs = null;
				}
			}
			apdat_.InitSystemSaveData();
			apdat_.SaveSystem();
		}

		/// <summary>
		/// Worker entry point. Each block checks the state_ left by the one before, so a failure
		/// that sets STATE_ERROR and returns skips every later step; the finally clears th_ on
		/// every exit.
		/// </summary>
		public void Run()
		{

			loadMax_ = 0;
			loadCnt_ = 0;

			try
			{
				if (state_ == STATE_BOOT)
				{
					try
					{
						// アプリID 101番未満に、セーブデータが用意されないケースを排する。
						if (apdat_.sysSave_.ints[0] < 101)
						{
							apdat_.sysSave_.ints[0] = 101;
							apdat_.SaveSystem();
						}

						// ints[5] counts down, lowered and saved on every boot. With ints[5] at 1,
						// this boot makes it 0, so registration runs when REGIST_ENABLE is set and
						// this is not the trial version.
						apdat_.sysSave_.ints[5]--;
						apdat_.SaveSystem();

						if (Config.TRIAL_VERSION)
						{
							// 体験版は通常起動
							ChangeState(STATE_LOAD);
						}
						else
						{
							bool isFirst = apdat_.sysSave_.ints[5] <= 0 && Config.REGIST_ENABLE;
							if (isFirst)
							{
								ChangeState(STATE_REGIST);
							}
							else
							{
								ChangeState(STATE_LOAD);
							}
						}
					}
					catch (Exception e)
					{
						if (Config.PRINT)
						{
							Log.Info(e);
						}
						e_ = e;
						error_ = "读取失败。";
						ChangeState(STATE_ERROR);
						return;
					}
				}

				if (state_ == STATE_REGIST)
				{
					try
					{
						// With DEBUG_CMD set, the request is skipped and loading starts directly.
						// After a successful request ints[5] becomes 30, so registration comes
						// again on the 30th boot after this one.
						if (!Config.DEBUG_CMD)
						{
							try
							{
								regist_ = apdat_.CgiRegist("-1", "0");

								apdat_.sysSave_.ints[5] = 30;
								apdat_.SaveSystem();
							}
							catch (Exception e)
							{
								Log.Info(e);
								e_ = e;
								error_ = apdat_.GetHttpErrorText();
								ChangeState(STATE_ERROR);
								return;
							}
						}
						ChangeState(STATE_LOAD);
					}
					catch (Exception e)
					{
						if (Config.PRINT)
						{
							Log.Info(e);
						}
					}
				}

				if (state_ == STATE_LOAD)
				{
					try
					{
						Load();
						apdat_.SaveSystem();
					}
					catch (Exception e)
					{
						if (Config.PRINT)
						{
							Log.Info(e);
						}
						e_ = e;
						error_ = "读取失败。";
						// The re-download request is made on any load failure; an error from it is
						// only logged, and the original error is the one reported.
						try
						{
							// ロードでエラーの場合、リソースを再ダウンロードする
							apdat_.ResourceReDownload();
						}
						catch (Exception e2)
						{
							if (Config.PRINT)
							{
								Log.Info(e2);
							}
						}
						ChangeState(STATE_ERROR);
						return;
					}
				}
				try
				{
					if (null != interstitial_)
					{
						try
						{
							while (interstitial_.GetState() == InterstitialAd.State.LOADING)
							{
								JThread.Sleep(10);
							}
							interstitial_.Show();
						}
						catch (Exception)
						{
						}
						finally // error、例外が発生しても通過する。
						{
							if (null != interstitial_)
							{
								interstitial_.Dispose();
								interstitial_ = null;
							}
						}
					}

					// Before finishing, the worker pauses up to 5 × 50 ms. bowWait_ drops to 0
					// when the first line of the registration reply parses to a number above
					// APP_ID, or when anything in this block throws.
					bowWait_ = 5;

					if (null != regist_)
					{
						string[] res = StringUtil.Split(JString.New(regist_), "\n");
						if (JInteger.ParseInt(res[0]) > AppData.APP_ID)
						{
							bowWait_ = 0;
						}
					}
				}
				catch (Exception)
				{
					bowWait_ = 0;
				}

				try
				{
					KairoService service = KairoService.GetInstance();
					service.Start();
					// When no forms remain after Start, the worker ends without reaching
					// STATE_FINISH.
					if (formMan_.GetFormsNum() == 0)
					{
						return;
					}
				}
				catch (Exception e)
				{
					if (Config.PRINT)
					{
						Log.Info(e);
					}
					e_ = e;
					error_ = Http.GetErrorText();
					ChangeState(STATE_ERROR);
					return;
				}

				if (apdat_.IsRentalHighspeedMode())
				{
					apdat_.ReturnHighspeedMode();
				}

				while (bowWait_ > 0)
				{
					try
					{
						JThread.Sleep(50);
					}
					catch (ThreadAbortException)
					{
					}
					--bowWait_;
					// Enter ends the pause early; it is checked after each 50 ms sleep.
					if (canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
					{
						bowWait_ = 0;
					}
				}
				// FINISH is set last, so Update sees it only after every step above has passed.
				ChangeState(STATE_FINISH);
			}
			finally
			{
				th_ = null;
			}
		}

		/// <summary>
		/// Appends the file name at RSFILENAMESS[1][res] and the elapsed milliseconds to
		/// loadElapsedTimeStrs_. Callers pass the image record numbers 3 to 14, 0 for the tables
		/// and 2 for sound.
		/// </summary>
		private void RecordLoadTime(int res, long startTimeMs)
		{
			// ログを記録
			string resFile = AppData.RSFILENAMESS[1][res];
			long elapsedTimeMs = JSystem.CurrentTimeMillis() - startTimeMs;
			loadElapsedTimeStrs_.Add(new string[] {resFile, elapsedTimeMs + "ms"});
		}

	}

}
