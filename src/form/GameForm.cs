/*
 * Runs the per-frame loop of the main game screen. Init sets up the cursor, the camera, the shared
 * offscreen renderer, the blur effect and the work lists. Update handles global soft labels and
 * the mini menu, then calls _update one or more times per frame, depending on high-speed mode,
 * debug keys and the frame-skip table. Each _update pass first consumes any finished dialog, then
 * animates catch tracking and branches on state_; in the main state, UpdateMain drives humans,
 * buildings and events. The cursor lives in save slots 1 and 2, and SetCursor keeps the camera
 * centred on it.
 */
using kairo.unity.graphics;
using kairo.unity.m3d4.util3d;
using java.util;
using kairo.unity.graph;
using UnityEngine;
using System;
using UnityStandardAssets.ImageEffects;
using kairo.unity.form;
using kairo.unity.util;
using kairo.unity.ui;
using ext.util;
using game;
using data;
using java.io;
using main;
using kairo.common.cfg;
using Rect = ext.util.Rect;
using ParticleSystem = game.ParticleSystem;

namespace form
{
public partial class GameForm : MyFormBase
{
	/// <summary>
	/// Values for state_; ChangeState switches between them, and _update branches on them each
	/// pass.
	/// </summary>
	public const int STATE_MAIN = 0;
	public const int STATE_BUILD = 1;
	public const int STATE_BUILD_ROAD = 2;
	public const int STATE_DESTRUCT = 3;
	public const int STATE_CATCH = 4;
	public const int STATE_EXPAND = 5;
	public const int STATE_PLATFORM = 6;
	public const int STATE_REPLACE = 7;
	public const int STATE_CHIP_SELECT = 8;
	/// <summary>
	/// Dialog ids stored in SubForm.dialogId_; _update compares against the literals 91 to 96,
	/// which equal these constants.
	/// </summary>
	private const int DLGID_TESTLIMIT = 100;
	private const int DLGID_GET_TIME_FAILED = 99;
	private const int DLGID_STOCK_DOWN = 98;
	private const int DLGID_SITE_BANNER = 97;
	private const int DLGID_ADD_PLATFORM = 96;
	private const int DLGID_EXPAND_PLATFORM = 95;
	private const int DLGID_EXPAND_FLOOR_AREA = 94;
	private const int DLGID_BUILD_COIN = 93;
	private const int DLGID_EXPAND_SPEED_UP = 92;
	private const int DLGID_MISSION_SUSPEND = 91;
	/// <summary>
	/// pinchScaleFrame_ counts up to PinchScaleHideFrame while no pinch is active; Init sets it to
	/// 40, so it starts at the limit.
	/// </summary>
	public const int PINCH_SACLE_PADDING = 40;
	private const int PinchScaleHideFrame = 40;
	public const int CURSOR_HIDE_WAIT = 40;
	public const int EXPAND_MODE_EXPAND = 0;
	public const int EXPAND_MODE_ADD_AREA = 1;
	/// <summary>
	/// Of these, only MONTHLY_REPORT_END is matched by code here: its value of 3 equals the length
	/// of monthlyReports_ allocated in Init.
	/// </summary>
	private const int MONTHLY_REPORT_FRAME_LENGTH = 100;
	private const int MONTHLY_REPORT_STEP_BALANCE = 0;
	private const int MONTHLY_REPORT_STEP_SEASON = 1;
	private const int MONTHLY_REPORT_INCOME = 0;
	private const int MONTHLY_REPORT_EXPENSE = 1;
	private const int MONTHLY_REPORT_MOVE_NUM = 2;
	private const int MONTHLY_REPORT_END = 3;
	private const int BUILDING_INFO_FRAME_LENGTH = 240;
	/// <summary>
	/// Each key mask is one bit at the position given by the matching KEYID constant: 33554432 is 1
	/// &lt;&lt; 25, 67108864 is 1 &lt;&lt; 26, and 134217728 is 1 &lt;&lt; 27.
	/// </summary>
	private const int KEY_BUILDING_MOVE_BUTTON = 33554432;
	private const int KEY_BUILDING_INFO_BUTTON = 67108864;
	private const int KEY_GAME_SPEED_BUTTON = 134217728;
	private const int KEYID_BUILDING_MOVE_BUTTON = 25;
	private const int KEYID_BUILDING_INFO_BUTTON = 26;
	public const int KEYID_GAME_SPEED_BUTTON = 27;
	/// <summary>
	/// TIME_ZONE_COLOR_END is 2, the length Init gives timeZoneColors_.
	/// </summary>
	public const int TIME_ZONE_COLOR_MAP = 0;
	public const int TIME_ZONE_COLOR_BG = 1;
	public const int TIME_ZONE_COLOR_END = 2;
	private const int VISIBLE_FLOOR_BUTTON_Y = 65;
	private const int VISIBLE_FLOOR_BUTTON_STEP = 14;
	private const int MINI_MENU_W = 50;
	private const int MINI_MENU_FRAME_LENGTH = 5;
	/// <summary>
	/// Holds one of the STATE_ constants; Init sets it to STATE_MAIN through ChangeState.
	/// </summary>
	public int state_;
	private int buildNo_;
	private int[][] buildPerFloor_;
	private bool[][] buildPermissions_;
	private int[][] buildPerInfo_;
	private int buildDir_;
	private int buildBlinkWait_;
	private bool[][] buildAreaPermissions_;
	public int buildEffectX_;
	public int buildEffectY_;
	public int buildEffectWait_;
	private int buildTouchFrame_;
	private Building replaceBuilding_;
	public int scale_;
	public int pinchScaleValue_;
	private bool isPinch_;
	private int pinchScaleFrame_;
	private static Offscreen offscreen_;
	public bool isBuildTrack_;
	public int buildDownX_;
	public int buildDownY_;
	public bool buildLock_;
	public int touchBuildDragFrame_;
	public bool touchSkip_;
	public bool touchCursorRevision_;
	public int touchOffsetXi_;
	public int touchOffsetYi_;
	private int cursorPressCnt_;
	/// <summary>
	/// Update paths that move the cursor for catch or build tracking reset this to
	/// CURSOR_HIDE_WAIT.
	/// </summary>
	public int cursorHideWait_;
	public Human focus_;
	public bool trackingFocus_;
	public bool trackingObjChipFocus_;
	private int focusWait_;
	private int focusObjChipWait_;
	/// <summary>
	/// Cleared by UpdateMain when the caught human is removed from the map, which also returns the
	/// form to STATE_MAIN.
	/// </summary>
	public Human catchHuman_;
	public MapChip catchMapChip_;
	private int catchFrame_;
	private int catchStartCursorX_;
	private int catchStartCursorY_;
	public bool catchHumanEnable_;
	private int expandMode_;
	private int platformDir_;
	private Area platformArea_;
	private bool platformAddFloor_;
	private ItemData item_;
	private Vector<object[]> touchQueue_;
	private int monthlyReportFrame_;
	private int monthlyReportStep_;
	private int[] monthlyReports_;
	private Vector<Character> seasonTargets_;
	private int buildingInfoFrame_;
	/// <summary>
	/// Nine two-int rows, the same count as the STATE_ constants; the values are drawn from the
	/// soft-label ids that Update and _update poll (7, 8, 3, 22, 17), and the fifth row, new
	/// int[2], is all zeros.
	/// </summary>
	private static readonly int[][] softLabels_ = new int[][]
	{
		new int[] { 7, 8 },
		new int[] { 22, 3 },
		new int[] { 0, 3 },
		new int[] { 0, 3 },
		new int[2],
		new int[] { 0, 3 },
		new int[] { 0, 3 },
		new int[] { 17, 3 },
		new int[] { 0, 3 }
	};
	private readonly int[][][] TIME_ZONE_COLORS;
	public int[] timeZoneColors_;
	private int camX_;
	private int camY_;
	public bool[] visibleFloor_;
	/// <summary>
	/// Advanced once per Update call and wrapped with % int.MaxValue, so it cycles through 0 to
	/// int.MaxValue - 1 without overflowing.
	/// </summary>
	public int loopCounter_;
	private int frame_;
	private int frame2_;
	/// <summary>
	/// While positive, Update only counts it down and returns, so the game is frozen for that many
	/// frames.
	/// </summary>
	public int wait_;
	/// <summary>
	/// Update sets this to 1 on entry and to -1 on exit, so a value of 1 seen through ToString
	/// means the last Update did not finish.
	/// </summary>
	private int errFunc_;
	private int errLine_;
	public Blur blur_;
	/// <summary>
	/// Forms queued here are pushed at the start of the next Update that is not blocked by wait_,
	/// and the list is then emptied.
	/// </summary>
	private Vector<FormBase> delayForms_;
	private BarGraph barGraph_;
	/// <summary>
	/// Callbacks run each main-state pass; a callback that returns true is removed after the loop.
	/// </summary>
	private Vector<UpdateMethod> updateMethods_;
	private Vector<DrawMethod> drawMethods_;
	private MapChip selectedMapChip_;
	private MapChip touchedChip_;
	public int lightAlpha_;
	/// <summary>
	/// When false, Update runs exactly one _update per frame, overriding high-speed, debug and
	/// frame-skip counts.
	/// </summary>
	public bool skipFrame_;
	internal Vector3D touchCameraSpeed_;
	internal Vector3D touchCameraDecimal_;
	internal Vector<int[]> touchCameraPoint_;
	internal bool touchDragCamera_;
	internal bool touchBuildDrag_;
	int[] getScaleRange_tmp;
	int[] getCurCellLocation_tmp;
	int[] getCellLocation_tmp;
	internal int[][] CHECK;
	int[] getBuildRoadLastLocation_result;
	Vector miniMenuList_;
	int miniMenuSelect_;
	int miniMenuFrame_;
	int miniMenuOffsetX_;
	bool hideMiniMenu_;
	long nextTime_;
	int fpsCount_;
	int skipFps_;
	int fpsAveFocus_;
	int[] fpsAve_;
	bool frameSkip_;
	int aveFps_;
	int skipCount_;
	int frameSkipCount_;
	/// <summary>
	/// Update cycles frameSkipCount_ through this table and uses each entry as the number of
	/// _update passes for that frame.
	/// </summary>
	int[] frameSkipList_;
	public static int VIEW_X = 0;
	public static int VIEW_Y = 0;
	public static int VIEW_W = 240;
	/// <summary>
	/// Evaluates to 240 at class load; _update recomputes VIEW_W and VIEW_H from the view's game
	/// size on every pass.
	/// </summary>
	public static int VIEW_H = VIEW_W - VIEW_Y;
	
	public override string ToString()
	{
		// Exposes the state and the errFunc_/errLine_ markers, so a failure report shows where the
		// frame stopped.
		return "GameForm: " + this.state_ + ", " + this.errFunc_ + ", " + this.errLine_;
	}
	
	public override bool Init()
	{
		base.Init();
		// 100 is the starting scale value, while the pinch value starts slightly higher, at 120.
		this.scale_ = 100;
		this.pinchScaleValue_ = 120;
		this.InitOffscreen();
		// Re-applies the saved cursor through SetCursor, which clamps it to the current map view
		// and derives the camera from it.
		this.SetCursor(this.apdat_.save_.ints[1], this.apdat_.save_.ints[2]);
		this.ChangeState(STATE_MAIN);
		this.app_.SetOrientation(0);
		this.SetTouchValue(393216, this.GetTouchValue(393216, 0));
		this.isBuildTrack_ = false;
		this.buildDownX_ = 0;
		this.buildDownY_ = 0;
		this.buildLock_ = false;
		this.touchBuildDragFrame_ = 0;
		this.touchSkip_ = false;
		this.touchCursorRevision_ = false;
		this.focus_ = null;
		this.trackingFocus_ = false;
		this.trackingObjChipFocus_ = false;
		this.focusWait_ = 0;
		this.focusObjChipWait_ = 0;
		this.catchFrame_ = 0;
		this.catchStartCursorX_ = 0;
		this.catchStartCursorY_ = 0;
		Map refMap = this.apdat_.maps_[0];
		// Only floors at or above the ground index whose floor state is 2 start visible; all other
		// entries keep the default false.
		this.visibleFloor_ = new bool[refMap.floor_.Length];
		for (int j = 0; j < this.visibleFloor_.Length; j++)
		{
			if (j >= refMap.GetGroundFloorIndex() && refMap.GetFloorState(j) == 2)
			{
				this.visibleFloor_[j] = true;
			}
		}
		this.miniMenuSelect_ = -1;
		this.miniMenuFrame_ = MINI_MENU_FRAME_LENGTH;
		// The offscreen renderer is static and is created only when null, so its render and layout
		// callbacks stay bound to the instance that first created it.
		if (GameForm.offscreen_ == null)
		{
			GameForm.offscreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(this.DynamicRender), new Offscreen.RenderMethod(this.StaticRender), new Offscreen.GetLayoutMethod(this.GetLayoutMethod), 0);
		}
		this.pinchScaleFrame_ = 40;
		// Reuses a Blur already on the offscreen camera before adding one; it is configured with
		// one iteration and left disabled until needed.
		if (this.blur_ == null)
		{
			Camera camera = GameForm.offscreen_.gameObject.GetComponent<Camera>();
			this.blur_ = camera.gameObject.GetComponent<Blur>();
			if (this.blur_ == null)
			{
				this.blur_ = camera.gameObject.AddComponent<Blur>();
			}
			this.blur_.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
			this.blur_.blurSpread = 1f;
			this.blur_.iterations = 1;
			this.blur_.enabled = false;
		}
		this.touchQueue_ = new Vector<object[]>();
		this.delayForms_ = new Vector<FormBase>();
		this.timeZoneColors_ = new int[2];
		this.UpdateTimeZoneColor();
		this.barGraph_ = new BarGraph();
		// Seeds the bar graph with twelve sample values and highlights the last one, index 11.
		this.barGraph_.ChangeValues(new int[]
		{
			1000,
			2000,
			3000,
			4000,
			2000,
			500,
			-300,
			100,
			6000,
			2000,
			-500,
			-3000
		});
		this.barGraph_.SetHighlightValueIndex(11);
		this.updateMethods_ = new Vector<UpdateMethod>();
		this.drawMethods_ = new Vector<DrawMethod>();
		this.monthlyReports_ = new int[3];
		this.seasonTargets_ = new Vector<Character>();
		// Stores the current time in system save long slot 7 when the form starts.
		this.apdat_.sysSave_.lngs[7] = AppData.GetTimeMillis();
		return true;
	}
	
	public override bool Update()
	{
		base.Update();
		Shortcut.removeAllShortcuts();
		// When wait_ is 1, it drops to 0 and this frame still returns early; updates resume on the
		// next call.
		if (this.wait_ > 0)
		{
			this.wait_--;
			if (this.wait_ <= 0)
			{
				this.wait_ = 0;
			}
			return true;
		}
		this.result_ = 0;
		foreach (FormBase delayForm in this.delayForms_)
		{
			base.Push(delayForm);
		}
		this.delayForms_.RemoveAllElements();
		// In debug builds, a pulse of key bit 1 replaces normal processing with the debug form.
		if (Config.DEBUG_CMD && this.canvas_.CheckKeyPulse(1))
		{
			return this.formMan_.Push(new DebugForm());
		}
		this.PlayBgm();
		int updateCount = 1;
		// High-speed mode gives 3 passes per frame, but only when it is unlocked and system save
		// slot 23 is 1; debug keys 16 or 64 raise this to 50, or 5 when Config.PTW is set.
		if (this.apdat_.IsHighspeedModeOpen() && this.apdat_.sysSave_.ints[23] == 1)
		{
			updateCount = 3;
		}
		if (Config.DEBUG)
		{
			if (this.canvas_.CheckKeyState(16) || this.canvas_.CheckKeyState(64))
			{
				updateCount = ((!Config.PTW) ? 50 : 5);
			}
		}
		this.errFunc_ = 1;
		this.errLine_ = 0;
		if (this.apdat_.IsPushSoftLabel(8))
		{
			return base.Push(new SubForm(2));
		}
		if (this.apdat_.IsPushSoftLabel(7))
		{
			return base.Push(new SubForm(6));
		}
		// Soft label 3 cancels back to the main state; from build mode, a form with id 4 on the
		// temporary stack is popped and pushed back so it reappears.
		if (this.apdat_.IsPushSoftLabel(3))
		{
			if (this.state_ == STATE_BUILD)
			{
				FormBase formBase = this.formMan_.PopTmpStack();
				if (formBase != null && formBase.GetId() == 4)
				{
					base.Push(formBase);
				}
			}
			this.ChangeState(STATE_MAIN);
			return true;
		}
		this.UpdateMiniMenu();
		// Mini menu choices 0 to 3 open SubForm 2 at that selection, and any higher choice opens
		// SubForm 31; the choice is cleared so it fires once.
		if (this.miniMenuSelect_ != -1)
		{
			if (this.miniMenuSelect_ < 4)
			{
				SubForm subForm = new SubForm(2);
				subForm.select_ = this.miniMenuSelect_;
				base.Push(subForm);
			}
			else
			{
				base.Push(new SubForm(31));
			}
			this.miniMenuSelect_ = -1;
			return true;
		}
		// Only a frame with a base count of 1 is scaled by the frame-skip table; for example, an
		// entry of 2 runs two passes this frame.
		if (updateCount == 1)
		{
			this.CheckFpsBoost();
			this.frameSkipCount_ = (this.frameSkipCount_ + 1) % this.frameSkipList_.Length;
			updateCount = this.frameSkipList_[this.frameSkipCount_];
		}
		if (!this.skipFrame_)
		{
			updateCount = 1;
		}
		// Stops early if another form becomes topmost or a pass returns false, so a pushed dialog
		// halts the extra passes.
		for (int i = 0; i < updateCount; i++)
		{
			if (!this.apdat_.IsTopForm(this))
			{
				break;
			}
			if (!this._update(i))
			{
				break;
			}
		}
		if (!this.isPinch_ && this.pinchScaleFrame_ < PinchScaleHideFrame)
		{
			this.pinchScaleFrame_++;
		}
		this.errFunc_ = -1;
		this.loopCounter_ = (this.loopCounter_ + 1) % 2147483647;
		return true;
	}
	
	public void SetCursor(int x, int y)
	{
		Map map = this.apdat_.maps_[0];
		int viewRight = map.viewX_ + map.viewW_;
		int viewBottom = map.viewY_ + map.viewH_;
		this.apdat_.save_.ints[1] = AppData.Clamp(x, map.viewX_, viewRight - 6);
		this.apdat_.save_.ints[2] = AppData.Clamp(y, map.viewY_, viewBottom - 6);
		// Centres the camera on the cursor and clamps it to the view. For example, with viewX 0,
		// viewW 500 and game width 240, a cursor x of 400 gives 400 - 120 = 280, which is clamped
		// to 500 - 240 = 260.
		this.camX_ = AppData.Clamp(this.apdat_.save_.ints[1] - GetGameWidth() / 2, map.viewX_, viewRight - GetGameWidth());
		// The vertical bound is applied as a minimum and then a maximum, so the bottom limit wins
		// when the map is shorter than the screen.
		this.camY_ = AppData.ClampMin(this.apdat_.save_.ints[2] - GetGameHeight() / 2, map.viewY_);
		this.camY_ = AppData.ClampMax(this.camY_, viewBottom - GetGameHeight());
	}
	
	private bool _update(int frameCount)
	{
		GameForm.VIEW_W = base.view_.GetGameWidth() - GameForm.VIEW_X;
		GameForm.VIEW_H = base.view_.GetGameHeight() - GameForm.VIEW_Y;
		// Dialog results are handled only on the first pass of a frame; dialog_ is cleared before
		// handling, so each result is acted on once.
		if (this.dialog_ != null)
		{
			if (frameCount > 0)
			{
				return true;
			}
			SubForm dlg = this.dialog_;
			this.dialog_ = null;
			if (dlg.dialogId_ == 95)
			{
				// Result 0 accepts the dialog. The expansion runs inside the PayCost callback, it
				// bumps save slot 23, and the pass ends so nothing else runs after the purchase
				// this frame.
				if (dlg.result_ == 0)
				{
					MapChip chip = dlg.mapchip_;
					Map chipMap = chip.map_;
					this.apdat_.PayCost(chipMap.GetExpandCost(), 1, delegate(bool paid)
					{
						Platform platform = dlg.platform_;
						int dstDir = platform.LookUpDirInExpandableRect(chip.xi_, chip.yi_);
						chip.map_.ExpandArea(platform, dstDir);
						this.apdat_.save_.ints[23]++;
						this.ChangeState(STATE_MAIN);
					});
					return true;
				}
			}
			else if (dlg.dialogId_ == 94)
			{
				if (dlg.result_ == 0)
				{
					MapChip chip = dlg.mapchip_;
					Map chipMap = chip.map_;
					this.apdat_.PayCost(chipMap.GetExpandCost(), 1, delegate(bool paid)
					{
						ExpandableArea expandableArea = dlg.expandableArea_;
						int dstDir = expandableArea.LookUpDirInExpandableRect(chip.xi_, chip.yi_);
						chip.map_.ExpandArea(expandableArea, dstDir);
						this.apdat_.save_.ints[23]++;
						this.ChangeState(STATE_MAIN);
					});
					return true;
				}
			}
			else if (dlg.dialogId_ == 96)
			{
				Map map = this.apdat_.maps_[0];
				if (dlg.result_ == 0)
				{
					// The total adds the floor cost when the platform also opens a new floor.
					int cost = map.GetAddAreaCost();
					if (this.platformAddFloor_)
					{
						cost += map.GetAddFloorCost();
					}
					this.apdat_.PayCost(cost, 1, delegate(bool paid)
					{
						if (this.platformAddFloor_)
						{
							this.apdat_.OpenFloor(this.platformArea_.floor_);
						}
						Rect areaRect = this.platformArea_.rect_;
						int x = areaRect.x;
						int y = areaRect.y;
						int width = areaRect.width;
						// The platform takes one row less than the area; for direction 2 it is
						// also shifted up by one row.
						int height = areaRect.height - 1;
						if (this.platformDir_ == 2)
						{
							y--;
						}
						// Builds a rectangle whose bottom-right corner is the area's x and y. For
						// example, x 10 and width 4 span columns 7 to 10.
						Rect viewRect = new Rect(areaRect.x - areaRect.width + 1, areaRect.y - areaRect.height + 1, areaRect.width, areaRect.height);
						map.ViewFlagOff(this.platformArea_.floor_, viewRect, 1, new int[0]);
						ConstructArea constructArea = map.AddPlatform(this.platformArea_.id_, this.platformArea_.floor_, x, y, width, height, this.platformDir_);
						this.visibleFloor_[this.platformArea_.floor_] = true;
						this.apdat_.save_.ints[24]++;
						// Opening a new floor clears mail category 0 and moves the camera to the
						// new area before running event 3; a plain platform runs event 104
						// instead.
						if (this.platformAddFloor_)
						{
							MailManager.RemoveMailCategoryOf(0);
							int[] areaCenter = map.GetAreaCenter(constructArea.floor_, constructArea.rect_.ToDownRightAnchor());
							this.apdat_.Push(SubForm.CreateCameraMove(areaCenter, delegate()
							{
								this.apdat_.ExecEvent(3, null, string.Empty, -1);
							}));
						}
						else
						{
							this.apdat_.ExecEvent(104, null, string.Empty, -1);
						}
						this.ChangeState(STATE_MAIN);
					});
					return true;
				}
			}
			else if (dlg.dialogId_ == 93)
			{
				if (dlg.result_ == 0)
				{
					MapChip cursorChip = this.GetCursorChip(true);
					this.Build(cursorChip, 2);
				}
			}
			else if (dlg.dialogId_ == 92)
			{
				if (dlg.result_ == 0)
				{
					// The speed-up costs 10 coins. The dialog argument is read as {floor, area,
					// dispatch id, item id}, and a shortfall shows the not-enough event and ends
					// the pass.
					if (this.apdat_.CheckCoin(10))
					{
						this.apdat_.SubCoin(10);
						int[] expandArgs = dlg.arg_ as int[];
						int floorIndex = expandArgs[0];
						int areaIndex = expandArgs[1];
						int dispatch_id = expandArgs[2];
						int item_id = expandArgs[3];
						Map map = this.apdat_.maps_[0];
						map.CompleteExpandConstruct(floorIndex, areaIndex, dispatch_id, item_id);
					}
					else
					{
						this.apdat_.ExecNotEnoughEvent(2);
						return true;
					}
				}
			}
			else if (dlg.dialogId_ == 91)
			{
				if (dlg.result_ == 0)
				{
					MissionManager.GetInstance().SuspendMission();
				}
			}
		}
		// A callback above may have opened a new dialog; if so, this pass stops.
		if (this.dialog_ != null)
		{
			return true;
		}
		if (frameCount > 0 && this.formMan_.GetTopForm() != this)
		{
			return false;
		}
		// Over frames 0 to 5, the cursor eases from the catch start point to the caught human's
		// head or the chip's draw point. On the sixth frame it returns to the main state or ends
		// build tracking.
		if (this.state_ == STATE_CATCH || this.isBuildTrack_)
		{
			int cursorX = 0;
			int cursorY = 0;
			if (this.catchHuman_ != null)
			{
				cursorX = (int)this.catchHuman_.x_;
				cursorY = (int)this.catchHuman_.y_ - this.catchHuman_.GetHeight() - 10;
			}
			else
			{
				cursorX = this.catchMapChip_.drawX_ + 30;
				cursorY = this.catchMapChip_.drawY_ + 15;
			}
			cursorX = Graph.Easing(this.catchStartCursorX_, cursorX, 5, this.catchFrame_, 0);
			cursorY = Graph.Easing(this.catchStartCursorY_, cursorY, 5, this.catchFrame_, 0);
			this.SetCursor(cursorX, cursorY);
			this.cursorHideWait_ = CURSOR_HIDE_WAIT;
			if (++this.catchFrame_ >= 6)
			{
				if (this.state_ == STATE_CATCH)
				{
					this.ChangeState(STATE_MAIN);
				}
				else
				{
					this.isBuildTrack_ = false;
				}
			}
		}
		// While build tracking is active, the game itself is not updated.
		if (this.isBuildTrack_)
		{
			return true;
		}
		this.apdat_.game_.Update();
		if (this.state_ == STATE_MAIN)
		{
			if (this.UpdateMain(frameCount))
			{
				return true;
			}
		}
		else if (this.state_ == STATE_BUILD || this.state_ == STATE_REPLACE)
		{
			if (this.buildEffectWait_ > 0)
			{
				this.buildEffectWait_--;
			}
			this.MoveCursor();
			if (this.apdat_.IsPushSoftLabel(17, 1073741824))
			{
				ChipModel chipModel = this.apdat_.chipModels_[this.buildNo_];
				// Models with flag 8192 cannot rotate. Models with 4194304 toggle between
				// directions 1 and 2, with any other value going to 1; all others cycle 0 to 3, so
				// 3 becomes 0.
				if (!chipModel.Check(8192))
				{
					if (chipModel.Check(4194304))
					{
						if (this.buildDir_ == 1)
						{
							this.buildDir_ = 2;
						}
						else
						{
							this.buildDir_ = 1;
						}
					}
					else
					{
						this.buildDir_ = (this.buildDir_ + 1) % 4;
					}
				}
			}
			else if (this.apdat_.IsPushSoftLabel(22))
			{
				this.ChangeState(STATE_MAIN);
				return true;
			}
			if (this.canvas_.CheckKeyPulse(2))
			{
				return base.Push(SubForm.CreateBuildInfo(this.apdat_.chipModels_[this.buildNo_]));
			}
			MapChip cursorChip = this.GetCursorChip(true);
			// The build effect is cancelled once the cursor leaves the chip it was shown on, or
			// points at no chip.
			if (cursorChip == null || (this.buildEffectWait_ > 0 && (cursorChip.xi_ != this.buildEffectX_ || cursorChip.yi_ != this.buildEffectY_)))
			{
				this.buildEffectWait_ = 0;
			}
			if (this.canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
			{
				if (this.Build(cursorChip, 1))
				{
					// In replace mode, a successful build at the cursor is followed by Replace on
					// that chip and a return to the main state.
					if (this.state_ == STATE_REPLACE)
					{
						this.Replace(cursorChip);
						this.ChangeState(STATE_MAIN);
					}
				}
			}
		}
		else if (this.state_ == STATE_DESTRUCT)
		{
			this.MoveCursor();
			MapChip cursorChip = this.GetCursorChip(true);
			if (cursorChip == null || (this.buildEffectWait_ > 0 && (cursorChip.xi_ != this.buildEffectX_ || cursorChip.yi_ != this.buildEffectY_)))
			{
				this.buildEffectWait_ = 0;
			}
			if (this.canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
			{
				this.Destruct(cursorChip);
			}
		}
		else if (this.state_ == STATE_EXPAND)
		{
			this.MoveCursor();
			this.apdat_.resGame_.seb[5].Frame();
			if (this.canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
			{
				MapChip cursorChip = this.GetCursorChip(false);
				if (cursorChip == null)
				{
					return true;
				}
				int modelId = cursorChip.GetModelId(false);
				Map map = cursorChip.map_;
				// Expansion needs an expandable area on a floor whose state is not 0. Expand mode
				// accepts the hide chip or model 54, trying a platform before a floor area;
				// add-area mode needs the expandable chip within an already opened area index.
				if (map.IsExpandableArea(cursorChip.expandableAreaId_, cursorChip.floor_) && map.GetFloorState(cursorChip.floor_) != 0)
				{
					if (this.expandMode_ == EXPAND_MODE_EXPAND && modelId.IsAny(new int[]
					{
						this.apdat_.hideChip_,
						54
					}))
					{
						Platform platform = map.LookUpPlatformInExpandableRect(cursorChip);
						if (platform != null)
						{
							this.dialog_ = this.MakeExpandPlatformDialog(platform, cursorChip);
							return base.Push(this.dialog_);
						}
						ExpandableArea expandableArea = map.LookUpFloorAreaInExpandableRect(cursorChip);
						if (expandableArea != null)
						{
							this.dialog_ = this.MakeExpandFloorAreaDialog(expandableArea, cursorChip);
							return base.Push(this.dialog_);
						}
					}
					else if (this.expandMode_ == EXPAND_MODE_ADD_AREA && modelId == this.apdat_.expandableChip_ && cursorChip.expandableAreaId_ < map.floor_[cursorChip.floor_].openedAreasNum_)
					{
						return base.Push(SubForm.CreateExpand(cursorChip));
					}
				}
			}
		}
		else if (this.state_ == STATE_PLATFORM)
		{
			if (this.canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT) || this.canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
			{
				Map map = this.apdat_.maps_[0];
				// Left or right flips the direction between 0 and 2 and refreshes the preview,
				// except on the last platform area.
				if (!map.IsLastPlatformArea(this.platformArea_))
				{
					this.platformDir_ = ((this.platformDir_ != 2) ? 2 : 0);
					map.PreviewExpandPlatform(this.platformArea_.id_, this.platformArea_.floor_, this.platformDir_);
				}
			}
			else if (this.canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
			{
				Map map = this.apdat_.maps_[0];
				this.dialog_ = SubForm.MakeDialog(MyFormBase.LT("家具追加费用\n费用 <0>万", new object[]
				{
					MyFormBase.Comma(map.GetAddAreaCost() + (this.platformAddFloor_ ? map.GetAddFloorCost() : 0))
				}), "決定", 0, "确认");
				this.dialog_.dialogId_ = 96;
				base.Push(this.dialog_);
				// Returning false after pushing the cost dialog makes Update's loop stop further
				// passes this frame.
				return false;
			}
		}
		else if (this.state_ == STATE_CHIP_SELECT)
		{
			this.UpdateChipSelect();
		}
		PopupSystem.GetInstance().Update();
		this.apdat_.game_.UpdateFeverGauge();
		// The fever gauge updates in every state, but fever itself advances only in the main
		// state.
		if (this.state_ == STATE_MAIN)
		{
			this.apdat_.game_.UpdateFever();
		}
		// Both counters wrap below int.MaxValue; frame2_ paces passenger arrivals in UpdateMain.
		this.frame_ = (this.frame_ + 1) % 2147483647;
		this.frame2_ = (this.frame2_ + 1) % 2147483647;
		return true;
	}
	
	private bool UpdateMain(int frameCount)
	{
		// Returning true from this method tells _update to skip popups, fever and the frame
		// counters for this pass.
		this.ProgressTime(this.apdat_.GetAddTime(), frameCount);
		this.apdat_.UpdateCustomerLevelUpPopup();
		this.apdat_.UpdateFareUpPopup();
		this.apdat_.UpdatePresentPopup();
		MissionManager.GetInstance().Update();
		TutorialManager.GetInstance().Update();
		// Finished callbacks are collected first and removed after the loop, so the list is not
		// changed while it is being iterated.
		Vector<UpdateMethod> finishedMethods = new Vector<UpdateMethod>();
		foreach (UpdateMethod method in this.updateMethods_)
		{
			if (method.Invoke())
			{
				finishedMethods.Add(method);
			}
		}
		foreach (UpdateMethod finished in finishedMethods)
		{
			this.updateMethods_.Remove(finished);
		}
		finishedMethods.RemoveAllElements();
		if (this.canvas_.CheckKeyPulse(KEY_BUILDING_MOVE_BUTTON))
		{
			// Chips with flag 8388608 cannot be moved, so the move button does nothing for them.
			if (this.selectedMapChip_ != null && !this.selectedMapChip_.Check(8388608))
			{
				this.ReplaceMode(this.selectedMapChip_);
				return true;
			}
		}
		else if (this.canvas_.CheckKeyPulse(KEY_BUILDING_INFO_BUTTON) && this.selectedMapChip_ != null)
		{
			base.Push(SubForm.CreateBuildInfo(this.selectedMapChip_));
			this.selectedMapChip_ = null;
			return true;
		}
		this.apdat_.UpdateCollectFukidashi();
		EffectManager.GetInstance().Update();
		// An event that yields a form pushes it and ends the pass.
		FormBase formBase = this.apdat_.ExecEvent();
		if (formBase != null)
		{
			return base.Push(formBase);
		}
		int eventCount = this.apdat_.delayEvents_.Size();
		// An expired event is removed before its script runs, and i and eventCount are stepped
		// back. For example, removing index 1 of 3 leaves the old third event at index 1 for the
		// next step. Elements appended past the initial count are not reached this frame.
		for (int i = 0; i < eventCount; i++)
		{
			DelayEvent delayEvent = this.apdat_.delayEvents_.ElementAt(i);
			delayEvent.wait_--;
			if (delayEvent.wait_ <= 0)
			{
				this.apdat_.delayEvents_.RemoveElementAt(i);
				i--;
				eventCount--;
				this.apdat_.ExecuteScript(delayEvent.script_, delayEvent.argi_, delayEvent.line_, string.Empty, -1);
			}
		}
		if (this.canvas_.CheckKeyPulse(Game.KEY_FEVER))
		{
			this.apdat_.game_.Fever();
		}
		this.MoveCursor();
		Map map = this.apdat_.maps_[0];
		if (this.trackingFocus_)
		{
			if (this.focus_ == null)
			{
				this.trackingFocus_ = false;
			}
			else
			{
				this.SetCursor((int)this.focus_.x_, (int)(this.focus_.y_ - this.focus_.GetHeight() - 10f));
			}
		}
		if (this.canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
		{
			MapChip cursorChip = this.GetCursorChip(true);
			if (cursorChip != null)
			{
				if (cursorChip.Check(512) || cursorChip.GetModelType() == 9)
				{
					// Models 63 and 64 are excluded. Otherwise a wanted building with applicants
					// opens trader selection, a pending present is picked up, and anything else
					// shows info plus a no-stock bubble when stock is empty.
					if (cursorChip.GetModelId() != 63 && cursorChip.GetModelId() != 64)
					{
						Building building = cursorChip.building_;
						if (cursorChip.IsWanted() && building.GetAppliedNum() > 0)
						{
							return base.Push(SubForm.CreateTraderSelect(building));
						}
						if (building.present_ != -1)
						{
							this.PickUpPresent(building);
						}
						else
						{
							this.ShowBuildingInfo(cursorChip);
							if (building.IsStockEmpty())
							{
								building.CreateNoStockFukidashi();
							}
						}
						return true;
					}
				}
			}
		}
		// Normally one passenger appears every 40 frames up to 100 humans; in rush mode, one
		// appears every frame up to 9999.
		int appearInterval = (!this.apdat_.game_.rush_) ? 40 : 1;
		int maxHumans = (!this.apdat_.game_.rush_) ? 100 : 9999;
		if (this.frame2_ % appearInterval == 0 && map.allHumans_.Size() < maxHumans)
		{
			this.AppearPassenger();
		}
		int index = -1;
		try
		{
			// Humans are controlled and then updated from last to first, with removals deferred to
			// a separate list. Exceptions are logged when Config.PRINT is set and then rethrown.
			index = map.allHumans_.Size() - 1;
			while (index >= 0)
			{
				Human human = map.allHumans_.ElementAt(index);
				human.Control();
				index--;
			}
		}
		catch (Exception ex)
		{
			if (Config.PRINT)
			{
				Log.Info(ex);
				Log.Info("human.control [" + index + "] 发生未知错误。", null);
			}
			throw ex;
		}
		Vector<Human> removedHumans = new Vector<Human>();
		try
		{
			index = map.allHumans_.Size() - 1;
			while (index >= 0)
			{
				Human human = map.allHumans_.ElementAt(index);
				if (!human.Update())
				{
					removedHumans.Add(human);
				}
				index--;
			}
		}
		catch (Exception ex)
		{
			if (Config.PRINT)
			{
				Log.Info(ex);
				Log.Info("human.update [" + index + "] 发生未知错误。", null);
			}
			throw ex;
		}
		foreach (Human human in removedHumans)
		{
			try
			{
				// Dropping a human clears any focus tracking on it, and if it was being caught,
				// the form returns to the main state.
				if (human == this.focus_)
				{
					this.focus_ = null;
					this.trackingFocus_ = false;
				}
				if (human == this.catchHuman_)
				{
					this.catchHuman_ = null;
					this.ChangeState(STATE_MAIN);
				}
				map.allHumans_.Remove(human);
			}
			catch (Exception)
			{
			}
		}
		TrainManager.GetInstance().Update();
		Vector<Building> buildings = map.buildings_;
		foreach (Building building in buildings)
		{
			building.Update();
		}
		map.UpdateElevators();
		map.UpdateExpandConstruct();
		Vector<Building> invalidBuildings = map.invalidBuildings_;
		foreach (Building invalidBuilding in invalidBuildings)
		{
			// Buildings flagged with invalid surroundings recompute their bonus parameters, and
			// the invalid list is then emptied for the next pass.
			if (invalidBuilding.isInvalidAroundParams_)
			{
				invalidBuilding.UpdateBonusParams(true, true, 30);
			}
		}
		if (!invalidBuildings.IsEmpty())
		{
			invalidBuildings.RemoveAllElements();
		}
		// A non-empty list of buildings whose fare range changed triggers a fare-range
		// recalculation.
		if (!map.updatesFareRangeBuildings_.IsEmpty())
		{
			this.apdat_.UpdateFareRange();
		}
		FukidashiSystem.GetInstance().Update();
		ParticleSystem.GetInstance().Update();
		// False lets _update go on to popups, fever and the frame counters.
		return false;
	}	
}
}
