/*
 * Implements a family of windowed sub-screens in one class, where the integer type_ chooses which
 * screen a SubForm acts as. Init, Update and _draw each run shared work first and then branch on
 * type_ to that screen's own Init, Update or Draw method. Init reads the configData_ row for type_
 * to get soft labels, window size and a vertical offset. Static factories (MakeDialog,
 * MakeTalkForm, MakeEvent, MakeGetEvent) create a SubForm with a fixed type and fill the fields
 * that screen later reads. Draw places the window for the current game size and draws through
 * _draw with a shifted origin.
 */
using System;
using UnityEngine;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.form;
using kairo.unity.graph;
using kairo.common.cfg;
using main;
using surface;
using data;
using system.form;
using ext.util;
using game;
using ui = kairo.unity.ui;
using JSystem = java.lang.JSystem;

namespace form{
	/*
	 * 处理过程可以发生转移的画面
	 */
	public partial class SubForm : MyFormBase{

	/// <summary>
	/// Reads the configData_[type_] row: entries 0 and 1 index the left and right soft labels,
	/// entry 3 picks the window type, and entry 2 is used later by Draw as a y offset. A type_
	/// matching no branch gets only this common setup and still returns true.
	/// </summary>
	public override bool Init(){
		base.Init();
		jingle_ = -1;
		frame_ = 0;
		int leftSoftIx = configData_[type_][0];
		int rightSoftIx = configData_[type_][1];
		// In the trial build, menu screens show soft label 11 on the left instead of the
		// configured one.
		if (Config.TRIAL_VERSION && IsMenu()){leftSoftIx = 11;} //没有体验版测试用的软域标签
		SetSoftLabel(AppData.softLabels_[leftSoftIx],AppData.softLabels_[rightSoftIx],null,null);
		//以上在所有画面的点叫号
		winType_ = configData_[type_][3];
		winW_ = AppData.WINDOW_SIZES[winType_][0];
		winH_ = AppData.WINDOW_SIZES[winType_][1];
		// Update raises windowFrame_ by one each frame and caps it at 20, so setting it to 0 here
		// restarts that count for this form.
		apdat_.windowFrame_ = 0;
		// A value of -1 means the blur has not started; Update sets it to 0 and turns the blur on
		// the first time the priority is 0.
		blurFrame_ = -1; //停止模糊

		// The first branch whose value equals type_ runs, and only that one.
		if (type_ == 0){ //对话
			InitTalk();
		}
		else if (type_ == 1){ //对话消息框
			InitDialog();
		}
		else if (type_ == 3){ //活动画面
			InitEvent();
		}
		else if (type_ == 4){ //设定
			InitConfig();
		}
		else if (type_ == 5){ //操作说明
			InitManual();
		}
		else if (type_ == 6){ //存储
			InitSave();
		}
		else if (type_ == 7){ //新画面
			InitNews();
		}
		else if (type_ == 8){ //等待
			InitWait();
		}
		else if (type_ == 2){
			InitMainMenu();
		}
		else if (type_ == 12){ //建设始
			InitBuild();
		}
		else if (type_ == 14){
			InitExpand();
		}
		else if (type_ == 15){ //增层
			InitAddFloor();
		}
		else if (type_ == 16){
			InitItemShop();
		}
		else if (type_ == 17){
			InitCoinShop();
		}
		else if (type_ == 18){ //建设物信息
			InitBuildInfo();
		}
		else if (type_ == 19){ //顾客情报
			InitCustomerInfo();
		}
		else if (type_ == 20){
			InitCustomerList();
		}
		else if (type_ == 21){
			InitMapSelect();
		}
		else if (type_ == 22){
			InitMapSelectMenu();
		}
		else if (type_ == TRAINSET_SELECT){
			InitTrainSetSelect();
		}
		else if (type_ == 24){ //火车设置
			InitTrainSet();
		}
		else if (type_ == 25){
			InitTrainSetConfirm();
		}
		else if (type_ == TYPE_TRAIN_PLACE){ //巡回教室的选择
			InitTrainPlace();
		}
		else if (type_ == TYPE_ROUTE_SELECT){
			InitRouteSelect();
		}
		else if (type_ == TYPE_RESEARCH){
			InitResearch();
		}
		else if (type_ == TYPE_RESEARCH_MENU){
			InitResearchMenu();
		}
		else if (type_ == 30){
			InitBuildInvest();
		}
		else if (type_ == TYPE_MAIL_BOX){ //信件
			InitMailBox();
		}
		else if (type_ == TYPE_MAIL){ //信件
			InitMail();
		}
		else if (type_ == TYPE_RESEARCHER_LEVEL_UP){
			InitResearcherLevelUp();
		}
		else if (type_ == 34){ //稳定费
			InitTrainDevelop();
		}
		else if (type_ == TYPE_TRAIN_DEVELOP_CONFIRM){
			InitTrainDevelopConfirm();
		}
		else if (type_ == TYPE_TOWN_DEVELOP){ //分区购入
			InitTownDevelop();
		}
		else if (type_ == TYPE_TOWN_DEVELOP_CONFIRM){
			InitTownDevelopConfirm();
		}
		else if (type_ == TYPE_TARGET_CUSTOMER_SELECT){ //客户选择
			InitTargetCustomerSelect();
		}
		else if (type_ == TYPE_CAMERA_MOVE){
			InitCameraMove();
		}
		else if (type_ == 40){
			InitCarPictureBook();
		}
		else if (type_ == TYPE_BALANCE_REPORT){ //决算报告
			InitBalanceReport();
		}
		else if (type_ == TYPE_MAP_LEVEL_UP){ //地图等级提升
			InitMapLevelUp();
		}
		else if (type_ == TYPE_YEARLY_REPORT){
			InitYearlyReport();
		}
		else if (type_ == RANKING){
			InitNationalRanking();
		}
		else if (type_ == TYPE_RECRUIT_SELECT){ //发掘员选择
			InitRecruitSelect();
		}
		else if (type_ == TYPE_ITEM_BUY){
			InitItemBuy();
		}
		else if (type_ == TYPE_ITEM_BOX){
			InitItemBox();
		}
		else if (type_ == TYPE_ITEM_EQUIP){
			InitItemEquip();
		}
		else if (type_ == TYPE_HIGHSCORE){
			InitHighscore();
		}
		else if (type_ == TYPE_MAP_LOAD){ //读取地图
			InitMapLoad();
		}
		else if (type_ == TYPE_TRADER_SELECT){
			InitTraderSelect();
		}
		else if (type_ == TYPE_TRAIN_SET_APPLY){ //火车设置
			InitTrainSetApply();
		}
		else if (type_ == TYPE_MESSAGE_BOX){ //消息框
			InitMessageBox();
		}
		else if (type_ == TYPE_SHOP_SELECT){ //Lite-O-Ki铺
			InitShopSelect();
		}
		else if (type_ == TYPE_PLATFORM_SELECT){ //站台选择
			InitPlatformSelect();
		}
		else if (type_ == TYPE_RANKING_BONUS){
			InitRankingBonus();
		}
		else if (type_ == 57){ //站点收益
			InitStationProfits();
		}
		else if (type_ == TYPE_SEASON_EVENT_SELECT){
			InitSeasonEventSelect();
		}
		else if (type_ == TYPE_SEASON_EVENT){
			InitSeasonEvent();
		}
		else if (type_ == TYPE_LOBI){
			InitLobi();
		}
		else if (type_ == TYPE_TOWN_DEVELOP_COMPLETE){ //城市开发完成
			InitTownDevelopComplete();
		}
		else if (type_ == TYPE_PAY_COST){
			InitPayCost();
		}
		else if (type_ == TYPE_BACKGROUND_LOAD){
			InitBackgroundLoad();
		}

		return true;
	}//init

	/// <summary>
	/// Does the shared per-frame work and then runs the current screen's update. What that update
	/// returns, including the result of a Pop, is not passed on: every path returns true.
	/// </summary>
	public override bool Update(){
		base.Update();
		FormManager fman = FormManager.GetInstance();
		untilActiveHide_ = false;
		
		// While wait_ is above zero, every form is drawn and the count drops by one. The screen
		// update runs only on the frame where it reaches zero. With wait_ = 2, the first frame
		// draws and returns at 1, and the second frame draws, reaches 0 and continues.
		if (wait_ > 0){
			formMan_.DrawAllForms();
			wait_--;
			if (wait_ > 0){return true;}
		}
		TutorialManager.GetInstance().Update();
		apdat_.windowFrame_ ++;
		if (apdat_.windowFrame_ > 20){
			apdat_.windowFrame_ = 20;
		}
		// Blur is enabled once, when the priority is 0 and blurFrame_ is still -1. The counter
		// below then turns it off again. Any other priority turns the blur off at once.
		if (apdat_.GetPriority() == 0){ //-1表示的高优先顺位模糊显示
			if (apdat_.frmGame_.blur_ != null && blurFrame_ == -1){
				blurFrame_ = 0;
				apdat_.frmGame_.blur_.enabled = true;
			}
		}
		else if (apdat_.frmGame_.blur_ != null){
			apdat_.frmGame_.blur_.enabled = false;
		}

		// Counts how many of the four direction keys are held. If two or more are held, the key
		// buffer is cleared so the screen update sees no direction input this frame.
		int c = 0;
		if (canvas_.CheckKeyState(Canvas.KEY_UP)){c ++;}
		if (canvas_.CheckKeyState(Canvas.KEY_DOWN)){c++;}
		if (canvas_.CheckKeyState(Canvas.KEY_LEFT)){c++;}
		if (canvas_.CheckKeyState(Canvas.KEY_RIGHT)){c++;}
		if (c > 1){
			canvas_.ClearKeyBuffer(); //有很多键在按的情况
		}
		
		// The modulo keeps the counter from overflowing. At int.MaxValue - 1, adding one gives
		// int.MaxValue, and the modulo wraps it to 0.
		loopCounter_ = (loopCounter_ + 1) % int.MaxValue;
		// A jingle that a screen sets during one frame plays at the start of the next Update and
		// is then cleared, so each request plays once.
		if (jingle_ != -1){
			apdat_.PlayJingle(jingle_);
		}
		jingle_ = -1;

		// These two sprite entries are advanced every frame, whatever the screen type.
		apdat_.resCom_.seb[3].Frame();
		apdat_.resCom_.seb[4].Frame();
		// blurFrame_ becomes 0 and then 1 on the frame the blur starts, 2 and 3 on the next two
		// frames, and 4 on the frame after that, when the blur is disabled. Init must reset it to
		// -1 before the blur can run again.
		if (blurFrame_ >= 0){
			blurFrame_++;
			if (blurFrame_ > 3 && apdat_.frmGame_.blur_ != null){
				apdat_.frmGame_.blur_.enabled = false;
			}
		}

		if (type_ == 0){ //对话
			UpdateTalk();
		}
		else if (type_ == 1){
			UpdateDialog();
		}
		else if (type_ == 3){ //活动画面
			UpdateEvent();
		}
		else if (type_ == 4){ //设定
			UpdateConfig();
		}
		else if (type_ == 5){ //操作说明
			UpdateManual();
		}
		else if (type_ == 6){ //存储
			UpdateSave();
		}
		else if (type_ == 7){ //新画面
			UpdateNews();
		}
		else if (type_ == 8){ //等待
			UpdateWait();
		}
		else if (type_ == 2){
			UpdateMainMenu();
		}
		else if (type_ == 12){
			UpdateBuild();
		}
		else if (type_ == 14){
			UpdateExpand();
		}
		else if (type_ == 15){ //增层
			UpdateAddFloor();
		}
		else if (type_ == 16){
			UpdateItemShop();
		}
		else if (type_ == 17){
			UpdateCoinShop();
		}
		else if (type_ == 18){ //建设物信息
			UpdateBuildInfo();
		}
		else if (type_ == 19){ //顾客情报
			UpdateCustomerInfo();
		}
		else if (type_ == 20){
			UpdateCustomerList();
		}
		else if (type_ == 21){
			UpdateMapSelect();
		}
		else if (type_ == 22){
			UpdateMapSelectMenu();
		}
		else if (type_ == TRAINSET_SELECT){
			UpdateTrainSetSelect();
		}
		else if (type_ == 24){
			UpdateTrainSet();
		}
		else if (type_ == 25){
			UpdateTrainSetConfirm();
		}
		else if (type_ == TYPE_TRAIN_PLACE){ //学习教室选择
			UpdateTrainPlace();
		}
		else if (type_ == TYPE_ROUTE_SELECT){
			UpdateRouteSelect();
		}
		else if (type_ == TYPE_RESEARCH){
			UpdateResearch();
		}
		else if (type_ == TYPE_RESEARCH_MENU){
			UpdateResearchMenu();
		}
		else if (type_ == 30){
			UpdateBuildInvest();
		}
		else if (type_ == TYPE_MAIL_BOX){ //信件
			UpdateMailBox();
		}
		else if (type_ == TYPE_MAIL){ //信件
			UpdateMail();
		}
		else if (type_ == TYPE_RESEARCHER_LEVEL_UP){
			UpdateResearcherLevelUp();
		}
		else if (type_ == 34){
			UpdateTrainDevelop();
		}
		else if (type_ == TYPE_TRAIN_DEVELOP_CONFIRM){ //稳定费确认
			UpdateTrainDevelopConfirm();
		}
		else if (type_ == TYPE_TOWN_DEVELOP){ //分区购入
			UpdateTownDevelop();
		}
		else if (type_ == TYPE_TOWN_DEVELOP_CONFIRM){
			UpdateTownDevelopConfirm();
		}
		else if (type_ == TYPE_TARGET_CUSTOMER_SELECT){
			UpdateTargetCustomerSelect();
		}
		else if (type_ == TYPE_CAMERA_MOVE){
			UpdateCameraMove();
		}
		else if (type_ == 40){
			UpdateCarPictureBook();
		}
		else if (type_ == TYPE_BALANCE_REPORT){ //决算报告
			UpdateBalanceReport();
		}
		else if (type_ == TYPE_MAP_LEVEL_UP){ //地图等级提升
			UpdateMapLevelUp();
		}
		else if (type_ == TYPE_YEARLY_REPORT){
			UpdateYearlyReport();
		}
		else if (type_ == RANKING){
			UpdateNationalRanking();
		}
		else if (type_ == TYPE_RECRUIT_SELECT){
			
			UpdateRecruitSelect();
		}
		else if (type_ == TYPE_ITEM_BUY){
			UpdateItemBuy();
		}
		else if (type_ == TYPE_ITEM_BOX){
			UpdateItemBox();
		}
		else if (type_ == TYPE_ITEM_EQUIP){
			UpdateItemEquip();
		}
		else if (type_ == TYPE_HIGHSCORE){
			UpdateHighscore();
		}
		else if (type_ == TYPE_MAP_LOAD){
			UpdateMapLoad();
		}
		else if (type_ == TYPE_TRADER_SELECT){
			UpdateTraderSelect();
		}
		else if (type_ == TYPE_TRAIN_SET_APPLY){
			UpdateTrainSetApply();
		}
		else if (type_ == TYPE_MESSAGE_BOX){
			UpdateMessageBox();
		}
		else if (type_ == TYPE_SHOP_SELECT){
			UpdateShopSelect();
		}
		else if (type_ == TYPE_PLATFORM_SELECT){
			UpdatePlatformSelect();
		}
		else if (type_ == TYPE_RANKING_BONUS){
			UpdateRankingBonus();
		}
		else if (type_ == 57){
			UpdateStationProfits();
		}
		else if (type_ == TYPE_SEASON_EVENT_SELECT){
			UpdateSeasonEventSelect();
		}
		else if (type_ == TYPE_SEASON_EVENT){
			UpdateSeasonEvent();
		}
		else if (type_ == TYPE_LOBI){
			UpdateLobi();
		}
		else if (type_ == TYPE_TOWN_DEVELOP_COMPLETE){
			UpdateTownDevelopComplete();
		}
		else if (type_ == TYPE_PAY_COST){
			UpdatePayCost();
		}
		else if (type_ == TYPE_BACKGROUND_LOAD){
			UpdateBackgroundLoad();
		}
		return true;
	}
  
	/// <summary>
	/// Every BeginWindow call is paired with EndWindow, including the early return for a main menu
	/// that is not the top form. The background darkens only while more than one sub form is open,
	/// and not for camera-move screens. Its alpha comes from Graph.Easing between 0x00 and 0x40 and
	/// is driven by loopCounter_.
	/// </summary>
	public override void Draw(ui.Graphics g){
		base.Draw(g);
		view_.BeginWindow(g); //移动在菜单画面
		if (type_ == 2 && !apdat_.IsTopForm(this) ){
			view_.EndWindow();
			return; //笨拙的对处理。管菜单画面的下方放置事件画面的情况与第2层的情况不能描绘
		}
		
		if (apdat_.CountSubFormNum() > 1 && type_ != TYPE_CAMERA_MOVE){ //比较深的画面后面画面变暗
			int c = Graph.Easing(0x00,0x40,5,loopCounter_,80);
			Lib.FillAlpha(g,Lib.BLACK,0,0,view_.GetGameWidth(),view_.GetGameHeight(),c);
		}
		
		//窗口大小サイズ全屏表示物理分辨率上回画面的话
		int x = x_;
		int y = y_;
		// The per-type y offset from configData_ entry 2 applies only when the bottom form is the
		// game form.
		if (formMan_.GetForm(0) == apdat_.frmGame_){
			y += configData_[type_][2];
		}

		// Screens are laid out for a 240x240 area. On a larger game area they are shifted to fit,
		// depending on the bottom form. For example, the default branch with a 480x320 area adds
		// 120 to x and 40 to y.
		if (view_.GetGameWidth() > 240 || view_.GetGameHeight() > 240){
			FormBase frmBottom = formMan_.GetForm(0);
			int idBottom = frmBottom.GetId();
			// When the bottom form's id is 2 and this screen is a menu, the position is left
			// unchanged.
			if (idBottom == 2 && IsMenu()){
				//尺寸保持
			}
			else if (idBottom == 1 && type_ == 11){ //屏幕最下放的编辑菜单
				x += (view_.GetGameWidth() - 240) / 2;
				if (view_.GetGameHeight() > 240){
					// The extra y grows as the height approaches 310. At height 300 the clamped
					// term is 10, so y grows by 30. At 350 or more the term is 0, so y grows by
					// the full 40.
					y += 40 - AppData.Clamp(310-view_.GetGameHeight(),0,40);
				}
			}
			else if (idBottom == 1 && view_.GetGameHeight() > 240){
				y += 40; //编辑菜单的高度
			}
			else if (type_ == 4){
				x += ((view_.GetGameWidth() - 240) / 2);
				y += ((view_.GetGameHeight() - 240) / 2);
				// Keeps the config window from running off the bottom edge. For example, with y_ =
				// 10 and a height of 250, y becomes 15, and 15 + 235 >= 250, so y is reset to (250
				// - 238) / 2 = 6.
				if ( (y+235) >= view_.GetGameHeight()){
					y = (view_.GetGameHeight() - 238) / 2;
				}
			}
			else{
				x += ((view_.GetGameWidth() - 240) / 2);
				y += ((view_.GetGameHeight() - 240) / 2);
			}
		}
	
		FormBase frmTop = formMan_.GetTopForm();
		// The finally block runs even if _draw throws. It resets the origin to (0,0) and ends the
		// window. If touchInvalidTime_ is set and less than 500 ms old, it also clears the touch
		// components.
		g.PushOrigin(x,y); //较原点
		try{
			_draw(g);
		}
		finally{
			g.SetOrigin(0,0);
			if (touchInvalidTime_ != 0 && JSystem.CurrentTimeMillis() - touchInvalidTime_< 500){
				GameView.GetInstance().ClearTouchComponent();
			}
			view_.EndWindow(); //移动在菜单画面
		}
	}//Draw
	
	/**
	 * 描绘
	 */
	 void _draw(ui.Graphics g){
		// Nothing is drawn while wait_ is still counting or untilActiveHide_ is set. Update clears
		// untilActiveHide_ at the start of every frame.
		if (untilActiveHide_ || wait_ > 0){return;}

		if (type_ == 0){ //对话
			DrawTalk(g);
		}
		else if (type_ == 1){
			DrawDialog(g);
		}
		else if (type_ == 3){ //活动画面
			DrawEvent(g);
		}
		else if (type_ == 4){ //设定
			DrawConfig(g);
		}
		else if (type_ == 5){ //操作说明
			DrawManual(g);
		}
		else if (type_ == 6){ //存储
			DrawSave(g);
		}
		else if (type_ == 7){ //新画面
			DrawNews(g);
		}
		else if (type_ == 8){ //等待
			DrawWait(g);
		}
		else if (type_ == 2){ //主菜单画面
			DrawMainMenu(g);
		}
		else if (type_ == 12){
			DrawBuild(g);
		}
		else if (type_ == 14){
			DrawExpand(g);
		}
		else if (type_ == 15){ //增层
			DrawAddFloor(g);
		}
		else if (type_ == 16){
			DrawItemShop(g);
		}
		else if (type_ == 17){
			DrawCoinShop(g);
		}
		else if (type_ == 18){ //建设物信息
			DrawBuildInfo(g);
		}
		else if (type_ == 19){ //顾客情报
			DrawCustomerInfo(g);
		}
		else if (type_ == 20){
			DrawCustomerList(g);
		}
		else if (type_ == 21){
			DrawMapSelect(g);
		}
		else if (type_ == 22){
			DrawMapSelectMenu(g);
		}
		else if (type_ == TRAINSET_SELECT){
			DrawTrainSetSelect(g);
		}
		else if (type_ == 24){ //火车设置
			DrawTrainSet(g);
		}
		else if (type_ == 25){ //火车设置
			DrawTrainSetConfirm(g);
		}
		else if (type_ == TYPE_TRAIN_PLACE){ //巡回 教室的选
			DrawTrainPlace(g);
		}
		else if (type_ == TYPE_ROUTE_SELECT){
			DrawRouteSelect(g);
		}
		else if (type_ == TYPE_RESEARCH){
			DrawResearch(g);
		}
		else if (type_ == TYPE_RESEARCH_MENU){
			DrawResearchMenu(g);
		}
		else if (type_ == 30){
			DrawBuildInvest(g);
		}
		else if (type_ == TYPE_MAIL_BOX){ //信件
			DrawMailBox(g);
		}
		else if (type_ == TYPE_MAIL){ //信件
			DrawMail(g);
		}
		else if (type_ == TYPE_RESEARCHER_LEVEL_UP){
			DrawResearcherLevelUp(g);
		}
		else if (type_ == 34){ //稳定费
			DrawTrainDevelop(g);
		}
		else if (type_ == TYPE_TRAIN_DEVELOP_CONFIRM){ //稳定费确认
			DrawTrainDevelopConfirm(g);
		}
		else if (type_ == TYPE_TOWN_DEVELOP){ //分区购入
			DrawTownDevelop(g);
		}
		else if (type_ == TYPE_TOWN_DEVELOP_CONFIRM){ //分区购入
			DrawTownDevelopConfirm(g);
		}
		else if (type_ == TYPE_TARGET_CUSTOMER_SELECT){ //客户选择
			DrawTargetCustomerSelect(g);
		}
		else if (type_ == TYPE_CAMERA_MOVE){
			DrawCameraMove(g);
		}
		else if (type_ == 40){
			DrawCarPictureBook(g);
		}
		else if (type_ == TYPE_BALANCE_REPORT){ //决算报告
			DrawBalanceReport(g);
		}
		else if (type_ == TYPE_MAP_LEVEL_UP){ //地图等级提升
			DrawMapLevelUp(g);
		}
		else if (type_ == TYPE_YEARLY_REPORT){
			DrawYearlyReport(g);
		}
		else if (type_ == RANKING){
			DrawNationalRanking(g);
		}
		else if (type_ == TYPE_RECRUIT_SELECT){ //发掘员选择
			DrawRecruitSelect(g);
		}
		else if (type_ == TYPE_ITEM_BUY){
			DrawItemBuy(g);
		}
		else if (type_ == TYPE_ITEM_BOX){
			DrawItemBox(g);
		}
		else if (type_ == TYPE_ITEM_EQUIP){
			DrawItemEquip(g);
		}
		else if (type_ == TYPE_HIGHSCORE){
			DrawHighscore(g);
		}
		else if (type_ == TYPE_MAP_LOAD){ //读取地图
			DrawMapLoad(g);
		}
		else if (type_ == TYPE_TRADER_SELECT){
			DrawTraderSelect(g);
		}
		else if (type_ == TYPE_TRAIN_SET_APPLY){ //火车设置
			DrawTrainSetApply(g);
		}
		else if (type_ == TYPE_MESSAGE_BOX){
			DrawMessageBox(g);
		}
		else if (type_ == TYPE_SHOP_SELECT){ //Lite-O-Ki铺
			DrawShopSelect(g);
		}
		else if (type_ == TYPE_PLATFORM_SELECT){ //站台选择
			DrawPlatformSelect(g);
		}
		else if (type_ == TYPE_RANKING_BONUS){
			DrawRankingBonus(g);
		}
		else if (type_ == 57){ //站点收益
			DrawStationProfits(g);
		}
		else if (type_ == TYPE_SEASON_EVENT_SELECT){
			DrawSeasonEventSelect(g);
		}
		else if (type_ == TYPE_SEASON_EVENT){
			DrawSeasonEvent(g);
		}
		else if (type_ == TYPE_LOBI){
			DrawLobi(g);
		}
		else if (type_ == TYPE_TOWN_DEVELOP_COMPLETE){ //城市开发完成
			DrawTownDevelopComplete(g);
		}
		else if (type_ == TYPE_PAY_COST){
			DrawPayCost(g);
		}
		else if (type_ == TYPE_BACKGROUND_LOAD){
			DrawBackgroundLoad(g);
		}
	 }//draw
	 
	 /**
	  * 显示消息框，所使用的形式的构成不同，但是开口部分的大性能使用的形式。转移时制作替换
	  */
	 public static SubForm MakeDialog(string text,string buttons="了解",int defaultSelect=0,string title="メッセージ"){
		// Shorthand for a plain text dialog: dialog type 0 with no argument.
		return MakeDialog(0,text,buttons,defaultSelect,title,null);
	 }
	 /// <summary>
	 /// Creates a type 1 screen. The buttons string is split on tabs, so "OK\tCancel" gives two
	 /// buttons. defaultSelect is the index highlighted first, and arg_ is kept for renderers and
	 /// key handlers.
	 /// </summary>
	 public static SubForm MakeDialog(int type,string text,string buttons="了解",int defaultSelect=0,string title="メッセージ",object arg=null){
		SubForm frm = new SubForm(1);
		frm.dialogType_ = type;
		frm.text_ = text;
		frm.selectButtons_ = StringUtil.Split(buttons,"\t");
		frm.title_ = title;
		frm.select_ = defaultSelect;
		frm.arg_ = arg; //传递参数
		return frm;
	 }
	 
	 
 	 /**------------------
	  * 对话消息框
	  *///-----------------
	 
	 public void InitDialog(){
		x_ = 0; y_ = 0;
		if (fontSize_ == 0){fontSize_ = 12;}
		// A dialog whose only button is the localized "了解" is marked touchAnywhere_.
		if (selectButtons_.Length == 1 && selectButtons_[0].Equals(LT("了解"))){
			touchAnywhere_ = true;
		}
		// Each row lists the render methods for one dialogType_, in drawing order. The chosen row
		// is appended to the DialogRender delegate, so text and other content draw before the
		// buttons. A dialogType_ outside 0 to 7 throws an IndexOutOfRangeException here.
		DialogRenderMethod[][] methods = {
			new DialogRenderMethod[]{DialogTextRender,DialogButtonsRender}, //0:文本选择
			new DialogRenderMethod[]{DialogTextRender,DialogSideCharasRender,DialogButtonsRender}, //1:文本人选型
			new DialogRenderMethod[]{DialogGetCoinRender,DialogButtonsRender}, //2:有提示的选
			new DialogRenderMethod[]{DialogTrainSetRender,DialogButtonsRender},
			new DialogRenderMethod[]{DialogTextRender,DialogBuildInvestRender,DialogButtonsRender},
			new DialogRenderMethod[]{DialogTextRender,DialogSpeedUpRender,DialogButtonsRender}, //高速加速选择
			new DialogRenderMethod[]{DialogRankingBonusRender,DialogButtonsRender}, //排名奖励选择
			new DialogRenderMethod[]{DialogHighSpeedModeRender,DialogButtonsRender}, //建设加速选择
		};
		foreach (DialogRenderMethod r in methods[dialogType_]){
			DialogRender += r;
		}
		// Dialog type 7 also pushes a BillingForm(6) above this one.
		if (dialogType_ == 7){ //7交流项目对话时订阅当
			Push(new BillingForm(6));
		}
	 }

	 /// <summary>
	 /// Left and right move the selection and wrap around. With three buttons, pressing left at
	 /// index 0 gives (0 - 1 + 3) % 3 = 2. Confirming stores the selected index in result_ and
	 /// pops. Soft label 3 pops with result_ -1. The USER1 key acts only for dialog type 3, and
	 /// `as` passes null when arg_ is not a TrainSet.
	 /// </summary>
	 public bool UpdateDialog(){
		frame_ = (frame_ + 1) % int.MaxValue;
		if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT)){ //向右
			select_ = (select_+1) % selectButtons_.Length;
		}
		else if (canvas_.CheckKeyRepeat(Canvas.KEY_LEFT)){ //左
			select_ = (select_-1+selectButtons_.Length) % selectButtons_.Length;
		}
		else if (canvas_.CheckKeyPulse(CR)){
			result_ = select_;
			return Pop();
		}
		else if (canvas_.CheckKeyPulse(Canvas.KEY_USER1)){
			if (dialogType_ == 3){
				apdat_.ShowTrainSetNameInputPanel(arg_ as TrainSet);
			}
		}
		else if (apdat_.IsPushSoftLabel(3)){
			result_ = -1;
			return Pop();
		}
		return true;
	 }
	 
	 /// <summary>
	 /// The content box sits at (8,33) inside the window. fontSize_ is pushed before the chained
	 /// renderers run and popped after, so each renderer draws at that size.
	 /// </summary>
	 public void DrawDialog(ui.Graphics g){
		DrawWindow(g,title_,1);
		
		int boxx = 8;
		int boxy = 33;
		
		Lib.FillBox(g,boxx,boxy,DialogBoxWidth,DialogBoxHeight,new int[]{
			Lib.GetColorOfRGB(197,205,219),Lib.GetColorOfRGB(245,251,247)
		});
		g.PushFont(fontSize_);
		DialogRender(g,boxx,boxy);
		g.PopFont();
	}
	 
	 
	 /**------------------
	  * 对话画面 
	  *///-----------------
	 
	 public static SubForm MakeTalkForm(int talkId,string arg){
	 	// Uses the talk's own character index; the overload below overrides it with a given one.
	 	Talk talk = AppData.GetInstance().talks_[talkId];
	 	return MakeTalkForm(talk.charaIndex_,talk.text_,arg);
	 }
	 public static SubForm MakeTalkForm(int talkId,int charaIndex,string arg=""){
	 	Talk talk = AppData.GetInstance().talks_[talkId];
	 	return MakeTalkForm(charaIndex,talk.text_,arg);
	 }
	 /// <summary>
	 /// Placeholders in the text are replaced using arg, and the result is split on tabs into
	 /// pages. Each page is shown in turn in a 192x68 text layout, starting with page 0.
	 /// </summary>
	 public static SubForm MakeTalkForm(int charaIndex,string text,string arg){
	 	AppData dat = AppData.GetInstance();
		text = dat.Replace(text,arg);
		string[] ary = StringUtil.Split(text,"\t");
		SubForm frm = new SubForm(0);
		frm.textAry_ = ary;
		frm.textIdx_ = 0;
		frm.humanCharaIndex_ = charaIndex;
		frm.textLay_ = new TextLayout();
		frm.textLay_.SetSize(192,68);
		frm.textLay_.SetSpeed(2000);
		frm.textLay_.SetColor(Lib.GetColorOfRGB(40,40,40));
		frm.textLay_.SetLineSpace(6);
		frm.textLay_.SetText(frm.textAry_[frm.textIdx_]);
	 	return frm;
	 }

	 void InitTalk(){
	 
	 }
	 
	 /**
	  * 进行显示
	  */
	 bool UpdateTalk(){
		// The text layout and sprite entry 47 are advanced every frame.
		textLay_.Frame();
		apdat_.resCom_.seb[47].Frame();
		
		// && binds tighter than ||, so the page advances on a confirm pulse, or, only when
		// Config.DEBUG_CMD is set, while key state 64 is held.
		if (canvas_.CheckKeyPulse(CR) ||
			Config.DEBUG_CMD && canvas_.CheckKeyState(64)
		){
			// If the current page is fully shown, the next page starts, and the screen pops after
			// the last one. Otherwise Flush shows the rest of the page at once.
			if (textLay_.IsEnd()){
				textIdx_ ++;
				if (textIdx_ < textAry_.Length){
					textLay_.SetText(textAry_[textIdx_]);
				}
				else{
					return Pop();
				}
			}
			else{
				textLay_.Flush();
			}
		}
		
		
		return true;
	 }
	 
	 void DrawTalk(ui.Graphics g){
		int x = 0;
		int y = 0;
		DrawWindow(g,string.Empty,0);
		textLay_.Draw(g,x+17,y+20);
		// Index 0 is drawn with DrawChara. A character with an imgId_ other than -1 uses its event
		// image, and any other character is drawn with DrawHuman.
		Character chara = apdat_.characters_[humanCharaIndex_];
		if (humanCharaIndex_ == 0){ //是说由AI进行发言
			apdat_.DrawChara(g,x+38,y+127,38,loopCounter_,28,100);
		}
		else if (chara.imgId_ != -1){
			apdat_.DrawEventChara(g,x+38,y+127,chara,false);
		}
		else{   
			apdat_.DrawHuman(g,x+38,y+127,
				1,loopCounter_,chara,100,-1);
		}
		g.SetColor(255,255,255);
		// The name is centred on half the width of window type 2.
		g.DrawStringBold(chara.name_,x+AppData.WINDOW_SIZES[2][0]/2,y+110,Lib.GetColorOfRGB(135,135,135),2);
		// Sprite 47 is drawn only once the page is fully shown.
		if (textLay_.IsEnd()){
			apdat_.resCom_.DrawSeb(g,x+204,y+114,47);
		}
		GameView.AddTouch(2);
	 }
	
	 /**------------------
	  * 事件画面
	  *///-----------------
	 public static SubForm MakeEvent(int id,string arg="",int[] scr=null,bool save=false){
		// Packs the stored event message into the "&"-separated form parsed below. isFullScreen_
		// is passed through as stored, so it must already use 0 for full screen.
		EventMessage msg = AppData.GetInstance().eventMsgs_[id];
		return MakeEvent(msg.type_+"&"+msg.title_+"&"+msg.text_+"&"+msg.isFullScreen_,arg,scr,save);
	 }

	 public static SubForm MakeEvent(int id,string title,string text,bool isFullScreen=false,string arg="",int[] scr=null,bool save=false){
		// Encodes true as 0 and false as 1, matching the parser below, which treats 0 as full
		// screen.
		return MakeEvent(id+"&"+title+"&"+text+"&"+(isFullScreen ? 0 : 1),arg,scr,save);
	 }

	 /// <summary>
	 /// Splits eventData on "&amp;" into type, title, text and a full-screen flag. No field may
	 /// contain "&amp;", since that would shift the later fields. Fields 0 and 3 must parse as an
	 /// int and a byte, or Parse throws. scr is kept in array1_ and save in save_.
	 /// </summary>
	 public static SubForm MakeEvent(string eventData,string arg,int[] scr=null,bool save=false){
		SubForm frm = new SubForm(3);
		string[] lines  = StringUtil.Split(eventData,"&");
		frm.eventType_ = int.Parse(lines[0]);
		frm.eventTitle_ = StringUtil.Replace(lines[1],arg);
		frm.eventText_ = AppData.GetInstance().Replace(lines[2],arg);
		frm.eventIsFullScreen_ = ( byte.Parse(lines[3]) == 0);
		frm.array1_ = scr;
		frm.save_ = save;
		return frm;
	 }
	 
	
	 //授受的各种事件画面生成
	 public static SubForm MakeGetEvent(int type,int id,int num,bool save=false){
		// Builds the text that fills the message placeholder. Type 0 formats num with Comma, types
		// 1 and 2 use the plain number (num 5 gives "5"), and types 3 to 5 look up a car model,
		// chip model or item by id and use its name. Any other type leaves it empty.
		string param = string.Empty;
		if (type == 0){
			param = Comma(num);
		}
		if (type == 1){
			param = string.Empty + num;
		}
		if (type == 2){
			param = string.Empty + num;
		}
		if (type == 3){
			CarModel m = AppData.GetInstance().carModels_[id];
			param = m.name_;
		}
		if (type == 4){
			ChipModel m = AppData.GetInstance().chipModels_[id];
			param = m.name_;
		}
		if (type == 5){
			ItemData m = AppData.GetInstance().itemData_[id];
			param = m.name_;
		}
		// {type, id, num} is stored with the event screen, and type also selects the message
		// template in GET_EVENT_MESSAGES.
		int[] scr = {type,id,num}; //记忆画面情报用
		
		return MakeEvent(EventData.GET_EVENT_MESSAGES[type],param,scr,save);
	 }//end of MakeGetEvent
	 
}//end of class SubForm
}//end of form
