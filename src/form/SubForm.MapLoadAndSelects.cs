/*
 * Runs several modal sub-screens of the shared partial form: the high-score view, the timed
 * map-load transition, trader, platform and shop pickers, two slide-in notices, the ranking-bonus
 * payout, other-station profits and season-event booking. Each screen is an Init, Update and Draw
 * trio, and some also have a static factory. Factories and Init methods store a screen's inputs
 * and working data in the class's shared general-purpose fields. Every frame, Update reads the
 * confirm key or soft label 3, moves the `processStep_` and `frame_` counters, and returns the
 * result of Push or Pop to change the form stack. Draw reads the same counters to compute fades
 * and slides, so Init must run before either of them.
 */
using System;
using System.Collections.Generic;

using kairo.unity.form;
using kairo.unity.graph;
using kairo.unity.ui;
using kairo.unity.util;
using ext.util;
using surface;
using main;
using data;
using lobi;
using game;
using java.util;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Selection 0 opens the ranking view and selection 1 closes the form; soft label 3 also
		/// closes it. Returning true keeps the form open.
		/// </summary>
		bool UpdateHighscore()
		{
			if (canvas_.CheckKeyPulse(CR))
			{
				if (select_ == 0)
				{
					// ランキング見る
					apdat_.ExecEvent( 96, null, "", -1 );
					// Two forms are pushed in sequence, and only the second push's result is
					// returned, so the ranking form ends up on top.
					Push( new SubForm( 6 ) );
					return Push( CreateLobi(1, MyLobi.RANKING_NUMBER_PLAY_POINT) );	

				}
				else if (select_ == 1)
				{
					return Pop();
				}
			}

			if ( apdat_.IsPushSoftLabel( 3 ) )
			{
				return Pop();
			}

			return true;
		}

		/// <summary>
		/// Positions are offsets from the origin (3,29). The score panel sits at (21,49) and is 194
		/// wide, so text anchored at x2 + 97 is centred on it.
		/// </summary>
		void DrawHighscore( Graphics g)
		{
			DrawWindow( g, "最高分", 0 );

			int x = 3;
			int y = 29;

			apdat_.resCom_.DrawSeb( g, x, y, 103 );

			int x2 = x + 18;
			int y2 = y + 20;

			Lib.FillBox( g, x2, y2, 194, 48, new int[]{ Color(170,170,170, 192), Color(255,255,255, 192) } );

			g.SetColor( AppData.ColorYellow );
			g.DrawStringBold("年间分数", x2 + 97, y2 + 5, AppData.ColorDarkGray, 2);

			g.PushFont( 16 );
			g.SetColor( AppData.ColorBlack );
			// The high score gets thousands separators from Comma and fills the `<0>` placeholder.
			g.DrawString(LT("<0>pt", Comma(apdat_.GetHighScore())), x2 + 97, y2 + 25, 2);
			g.PopFont();

			apdat_.DrawChara( g, x + 24, y + 115, 38, loopCounter_, 34, 100 );
			apdat_.DrawChara( g, x + 46, y + 115, 38, loopCounter_, 34, 100 );
			apdat_.DrawChara( g, x + 182, y + 115, 44, loopCounter_, 37, 100 );
			apdat_.DrawChara( g, x + 204, y + 115, 44, loopCounter_, 38, 100 );

			x = 41;
			y = 165;

			// Button indices 0 and 1 match the `select_` values handled in UpdateHighscore.
			DrawHighscoreButton( g, "排名\n查看", x, y, 0);
			DrawHighscoreButton( g, "关闭",  x + 81, y, 1);
		}

		public static SubForm CreateMapLoad(int mapDataId, bool save, bool newGame, bool firstGame)
		{
			// The slot id goes into `value1_` and the three flags into `bool1_` to `bool3_`;
			// InitMapLoad and UpdateMapLoad read them back from those fields.
			return new SubForm( TYPE_MAP_LOAD ) { value1_ = mapDataId, bool1_ = save, bool2_ = newGame, bool3_ = firstGame };
		}

		void InitMapLoad()
		{
			// When save is false, step 0 is skipped, so SubForm(6) is never pushed.
			processStep_ = ( bool1_ ) ? 0 : 1;
		}

		/// <summary>
		/// This is a four-step state machine. Step 0 pushes a form. Step 1 counts frames until
		/// `frame_` exceeds 10, then drops the title form. Step 2 does all loading in a single
		/// frame and pushes the game form. Step 3 counts frames again and then pops this form.
		/// </summary>
		bool UpdateMapLoad()
		{
			if ( processStep_ == 0 )
			{
				processStep_ = 1;
				return Push( new SubForm( 6 ) );				// ブラインドを色付きに
			}
			else if ( processStep_ == 1 )
			{
				frame_++;
				if ( frame_ > 10 )
				{
					// The title form is removed only after the black fade drawn in DrawMapLoad
					// step 1 has had its 10 frames.
					formMan_.RemoveForm(apdat_.frmTitle_);
					processStep_ = 2;
				}
			}
			else if ( processStep_ == 2 )
			{
				// The old game form is removed and AllInit runs before any new game data is
				// created or loaded.
				formMan_.RemoveForm(apdat_.frmGame_);
				apdat_.AllInit();

				Property slotSaveProp = apdat_.sysSave_.pros[ value1_ ];
				if ( bool2_ || slotSaveProp.ints[1] == -1 )
				{
					// newgame = true or savedata == none
					if ( apdat_.NewGame(value1_, bool3_) == false )
					{
						// On failure every form is removed and a message is pushed, so step 3 is
						// never reached.
						formMan_.RemoveAllForms();
						return Push( "游戏开始失败" );
					}
				}
				else
				{
					// The chosen slot is recorded and the system data saved before loading.
					// LoadGame then reads `ints[6]` back, so this order has to be kept.
					AppData.currentSaveSlot_ = value1_;

					apdat_.sysSave_.ints[6] = value1_;
					apdat_.SaveSystem();

					apdat_.AllInit();
					apdat_.InitGameData();
					apdat_.LoadGame( apdat_.sysSave_.ints[6] );
					apdat_.OnGameLoaded();
				}

				formMan_.Push( this, apdat_.frmGame_, true);
				processStep_ = 3;
				// `frame_` is reset so the step 3 fade-out starts from zero.
				frame_ = 0;
			}
			else if ( processStep_ == 3 )			// FormGame を表示
			{
				frame_++;
				if ( frame_ > 10 )
				{
					Pop();	// このFormはPop、FormGameはthroughのまま
				}
			}

			return true;
		}

		void DrawMapLoad( Graphics g )
		{
			if ( processStep_ == 1 )
			{
				g.SetOrigin( 0, 0 );
				// Alpha eases from 0 to 255 over 10 frames, so the black overlay darkens while
				// `frame_` counts in step 1.
				int alpha = Graph.Easing( 0, 255, 10, frame_, -100 );
				Lib.FillAlpha( g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), alpha );
			}
			else if ( processStep_ == 2 )
			{
				g.SetOrigin( 0, 0 );
				Lib.FillBox( g, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), MyFormBase.Color(0,0,0,255) );

				// The origin is set for a 180x80 box, which makes x 90 for the loading text its
				// horizontal middle.
				AppData.SetOffsetPosCenter( g, 180, 80 );

				apdat_.resCom_.DrawSeb( g, 0,0,105 );

				g.SetColor( AppData.ColorWhite );
				g.DrawStringBold( "正在读取中…" , 90, 90, AppData.ColorBlack, Graphics.HCENTER );
			}
			else if ( processStep_ == 3 )
			{
				g.SetOrigin( 0, 0 );
				// Alpha eases from 255 back to 0 over 10 frames, showing the newly pushed game
				// form.
				int alpha = Graph.Easing( 255, 0, 10, frame_, 80 );
				Lib.FillAlpha( g, Lib.BLACK, 0, 0, view_.GetGameWidth(), view_.GetGameHeight(), alpha );
			}
		}

		public static SubForm CreateTraderSelect( Building building )
		{
			return new SubForm( TYPE_TRADER_SELECT ) { building_ = building };
		}

		void InitTraderSelect()
		{
			// The list holds only traders whose type matches the building model's `traderType_`,
			// and `select_` indexes into this list.
			ary1_ = new Vector();

			foreach( TraderData traderData in apdat_.traders_ )
			{
				if ( traderData.type_ == building_.model_.traderType_ )
				{
					ary1_.Add( traderData );
				}
			}

			MakeTraderParamStrs();

			var count = ary1_.Size();
			scrollList_ = new ext.util.ScrollList( 1, 3, count, count, 39, 1, TOUCH_TAP, 0, true ).SetElementSize( 219, 39 ).SetScrollBarOffset( 1 );
			ScrollListElementRender += new ScrollListElementRenderMethod( TraderSelectListRender );

			apdat_.ExecEvent( 38, null, "", -1 );
		}

		bool UpdateTraderSelect()
		{
			scrollList_.Update( true );

			if ( canvas_.CheckKeyPulse(CR) )
			{
				// A trader that is not among `appliedTraders_` cannot be chosen; confirm is
				// ignored and the form stays open.
				TraderData trader = ary1_.ElementAt( select_ ) as TraderData;
				if ( building_.appliedTraders_.Contains( trader.id_ ) == false )
				{
					return true;
				}
				// Assigning a trader restarts both build counters from the model's `buildWait_`
				// and clears every other applicant.
				building_.trader_ = trader;

				building_.buildMaxWait_ = building_.model_.buildWait_;
				building_.buildWait_ = building_.model_.buildWait_;
				building_.appliedTraders_.RemoveAllElements();

				return Pop();
			}

			if ( apdat_.IsPushSoftLabel(3) )
			{
				return Pop();
			}

			return true;
		}

		void DrawTraderSelect( Graphics g )
		{
			DrawWindow( g, "业者的选择", 1 );

			int x = 3;
			int y = 29;
			Lib.FillBox( g, x, y, 230, 85, new int[]{ Color(169,169,157, 255), Color(235,234,215, 255) }  );

			ChipModel model = building_.model_;
			g.ClipRect( x + 1, y + 1, 228,83, true );
			// Models with `sizeWidth_` 1 are drawn at 100, and all others at 50.
			int modelSizeWidth = ( model.sizeWidth_ == 1 ) ? 100 : 50;
			DrawScaledChipModel( g, model, x + 115 -15, y + 58, modelSizeWidth );
			g.PopClip();

			g.SetColor( AppData.ColorWhite );
			g.DrawStringBold( model.name_, x + 115, y + 5, AppData.ColorBlack, Graphics.HCENTER );


			g.SetColor( AppData.ColorWhite );
			g.DrawStringBold( LT("申请 <0>件", building_.appliedTraders_.Size()), x + 115, y + 69, AppData.ColorBlack, Graphics.HCENTER );


			DrawScrollList( g, 7, 116 );
		}


		public static SubForm CreateTrainSetApply( TrainSet trainSet )
		{
			return new SubForm( TYPE_TRAIN_SET_APPLY ) { trainSet_ = trainSet };
		}

		void InitTrainSetApply()
		{
			processStep_ = 0;
		}

		/// <summary>
		/// Step 0 lasts until `frame_` passes 3 and then resets it. Step 1 waits for confirm. Step
		/// 2 counts from 0 to 4 and then pops; DrawTrainSetApply uses these same phases for the
		/// slide-in and slide-out.
		/// </summary>
		bool UpdateTrainSetApply()
		{
			if ( processStep_ == 0 )
			{
				frame_ ++;
				if ( frame_ > 3 )
				{
					frame_ = 0;
					processStep_ = 1;
				}
			}
			else if ( processStep_ == 1 )
			{
				if ( canvas_.CheckKeyPulse(CR) )
				{
					processStep_ = 2;
				}
			}
			else if ( processStep_ == 2 )
			{
				frame_ ++;
				if ( frame_ > 3 )
				{
					return Pop();
				}
			}

			return true;
		}

		void DrawTrainSetApply( Graphics g )
		{
			AppData.SetOffsetPosCenter( g, 225, 48 );

			int y = 0;
			int alpha = 255;
			if ( processStep_ == 0 )
			{
				// While appearing, the box slides from y -10 to 0 and fades in over 3 frames. Step
				// 2 mirrors this, moving down 10 while fading out.
				y = Graph.Easing( -10, 0, 3, frame_, -100 );
				alpha = Graph.Easing( 0, 255, 3, frame_, -100 );
			}
			else if ( processStep_ == 2 )
			{
				y = Graph.Easing( 0, 10, 3, frame_, -100 );
				alpha = Graph.Easing( 255, 0, 3, frame_, -100 );
			}

			g.SetRenderMode( 1, alpha );

			Lib.FillBox( g, 0, y, 225, 48, new int[]{ Color(130,154,255, 255), AppData.ColorWhite, Color(48,97,199,255) } );

			game.Map map = apdat_.maps_[0];
			String floorStr = apdat_.MakeFloorStr( map, trainSet_.floor_, "B", "F" );
			// `platformNo_` is zero-based for display, so platform 0 is shown as line "1".
			String lineStr = "" + ( trainSet_.platformNo_ + 1 );

			g.SetColor( AppData.ColorWhite );
			// A `platformNo_` of -1 shows a single centred line; otherwise the floor and line text
			// plus a second line are shown.
			if ( trainSet_.platformNo_ == -1 )
			{
				g.DrawStringBold( "未配置的车辆编成完毕。", 112, y + 24, AppData.ColorBlack, Graphics.HCENTER | Graphics.VCENTER );
			}
			else
			{
				// Floor and line are passed as one tab-joined string that fills the `<0>` and
				// `<1>` placeholders.
				g.DrawStringBold( LT("<0> <1>号线编成完毕",floorStr+"\t"+lineStr), 112, y +  8, AppData.ColorBlack, Graphics.HCENTER );
				g.DrawStringBold("下一次发车会显示。", 112, y + 26, AppData.ColorBlack, Graphics.HCENTER );
			}

			g.SetRenderMode();

			GameView.AddTouch( 2 );
		}


		public static SubForm CreateMessageBox( String text )
		{
			return new SubForm( TYPE_MESSAGE_BOX ) { text_ = text };
		}

		void InitMessageBox()
		{
			// The text is split on newlines, and each piece is drawn as its own centred line.
			textAry_ = StringUtil.Split( text_, "\n" );
			processStep_ = 0;
		}

		/// <summary>
		/// This uses the same appear, wait-for-confirm, disappear phases and frame counts as
		/// UpdateTrainSetApply.
		/// </summary>
		bool UpdateMessageBox()
		{
			if ( processStep_ == 0 )
			{
				frame_ ++;
				if ( frame_ > 3 )
				{
					frame_ = 0;
					processStep_ = 1;
				}
			}
			else if ( processStep_ == 1 )
			{
				if ( canvas_.CheckKeyPulse(CR) )
				{
					processStep_ = 2;
				}
			}
			else if ( processStep_ == 2 )
			{
				frame_ ++;
				if ( frame_ > 3 )
				{
					return Pop();
				}
			}

			return true;
		}

		void DrawMessageBox( Graphics g )
		{
			AppData.SetOffsetPosCenter( g, 225, 48 );

			int offsetY = 0;
			int alpha = 255;
			if ( processStep_ == 0 )
			{
				offsetY = Graph.Easing( -10, 0, 3, frame_, -100 );
				alpha = Graph.Easing( 0, 255, 3, frame_, -100 );
			}
			else if ( processStep_ == 2 )
			{
				offsetY = Graph.Easing( 0, 10, 3, frame_, -100 );
				alpha = Graph.Easing( 255, 0, 3, frame_, -100 );
			}

			g.SetRenderMode( 1, alpha );

			Lib.FillBox( g, 0, offsetY, 225, 48, new int[]{ Color(130,154,255, 255), AppData.ColorWhite, Color(48,97,199,255) } );

			g.SetColor( AppData.ColorWhite );
			int len = textAry_.Length;
			for ( int i = 0; i < len; i++ )
			{
				// The lines are stacked 15 apart around y 24. For example, with 3 lines the first
				// sits at 24 - 14 = 10, followed by 25 and 40.
				g.DrawStringBold( textAry_[i], 112, offsetY + 24 - ( (len-1) * 7) + i * 15, AppData.ColorBlack, Graphics.HCENTER | Graphics.VCENTER );
			}

			g.SetRenderMode();

			GameView.AddTouch( 2 );
		}

		void InitShopSelect()
		{
			apdat_.ExecEvent( 111, null, "", -1 );
		}

		bool UpdateShopSelect()
		{
			if ( canvas_.CheckKeyPulse(CR) )
			{
				if ( select_ == 0 )
				{
					// Popping before pushing makes the chosen shop replace this form instead of
					// stacking on top of it.
					Pop();
					return Push( new SubForm( 16 ) );
				}
				else if ( select_ == 1 )
				{
					Pop();
					return Push( new SubForm( 17 ) );
				}
			}
			
			if ( apdat_.IsPushSoftLabel(3) )
			{
				return Pop();
			}

			return true;
		}

		void DrawShopSelect( Graphics g )
		{
			DrawWindow( g, "去商店", 1 );

			int x = 13;
			int y = 35;

			for ( int i = 0; i < 2; i++ )
			{
				// Two 100-wide panels are placed 104 apart, at x 13 and x 117.
				int bx = x + i * 104;
				int by = y;

				Lib.FillGradationRect3( g, bx, by, 100, 100, 
						Color( 135, 135, 135, 255), Color(255,255,255,255), 
						SHOP_SELECT_GRADE_COLORS[i][0], 
						SHOP_SELECT_GRADE_COLORS[i][1]	);

				g.SetColor( AppData.ColorWhite );
				g.DrawStringBold( SHOP_SELECT_MENU_NAMES[i], bx + 50, by + 11, AppData.ColorBlack, Graphics.HCENTER );

				if ( i == 0 )
				{
					// ItemIcon
					DrawItemIcon( g, apdat_.itemData_[0], bx + 35, by + 35, false,false,false,false );
				}
				else if ( i == 1 )
				{
					DrawCoinOnStand( g, bx + 50, by + 51 );
				}

				apdat_.DrawHuman( g, bx + 15 + i*69, by + 97, 1 + i, loopCounter_, SHOP_SELECT_CHARAS[i] );

				GameView.AddTouch( g, 3, bx, by, 100,100, 0x20000 | i );
			}


			// Sale
			if ( apdat_.IsCostSale( 1 ) )
			{
				DrawSaleBox( g, "道具销售中！", 4, winH_ + 1 );
			}
			else if ( apdat_.IsCostSale( 3 ) )
			{
				DrawSaleBox( g, "硬币销售中！", 4, winH_ + 1 );
			}
		}

		void InitPlatformSelect()
		{
			ary1_ = new Vector();

			foreach( Platform platform in apdat_.map_.platforms_ )
			{
				// Only platforms with `Route` not equal to -1 are offered.
				if ( platform.Route != -1 )
				{
					ary1_.Add( platform );
				}
			}

			// Entry i of this array is the train set found for `ary1_` entry i, so both arrays
			// stay in the same order.
			TrainSet[] platformTrainSets = new TrainSet[ ary1_.Size() ];
			for( int i = 0; i < platformTrainSets.Length; i++ )
			{
				Platform platform = ary1_.ElementAt( i ) as Platform;
				platformTrainSets[i] = TrainManager.GetInstance().SearchTrainSet( platform.platformNo_ );
			}

			array1_ = MakeTrainSetUpperUnderAffinities( platformTrainSets );

			var count = ary1_.Size();
			scrollList_ = new ext.util.ScrollList( 1, 3, count, count, 60, 1, TOUCH_TAP, 0, true ).SetElementSize( 220, 60 ).SetScrollBarOffset( 2 ).SetListAreaHeightMax( 199 );
			ScrollListElementRender = new ScrollListElementRenderMethod( DrawTrainPlaceListBoxRender );

			apdat_.ExecEvent( 106, null, "", -1 );
		}

		bool UpdatePlatformSelect()
		{
			scrollList_.Update( true );

			// The emptiness check ignores confirm when no platform has a route, so ElementAt is
			// never called on an empty list.
			if ( canvas_.CheckKeyPulse(CR) && !ary1_.IsEmpty() )
			{
				Platform platform = ary1_.ElementAt( select_ ) as Platform;

				// The chosen platform's number is passed to Pop.
				return Pop( platform.platformNo_ );
			}

			if ( apdat_.IsPushSoftLabel(3) )
			{
				return Pop();
			}

			return true;
		}

		void DrawPlatformSelect( Graphics g )
		{
			int x;
			int y;

			DrawWindow( g, "号线的选择", 0 );

			x = 5;
			y = 29;

			DrawScrollList( g, x, y );


			x = 18;
			y = 242;

			apdat_.DrawFukidashi(g, "要设定哪一条线路", Color(117,116,116,255), x, y, 202, 19, 158, 34, false, 0 );

			apdat_.DrawChara( g, x + 166, y + 41, 39, loopCounter_, 28, 100 );
		}

		public static SubForm CreateRankingBonus( int rank, data.RankingData rankingData )
		{
			return new SubForm( TYPE_RANKING_BONUS ) { value1_ = rank, ranking_ = rankingData };
		}

		void InitRankingBonus()
		{
			// Without ranking data, the form pops itself at once and the fields below are left
			// unset.
			if ( ranking_ == null )
			{
				Pop();
				return;
			}

			// `value2_` is the base for the character animation ids in DrawRankingBonus (`value2_`
			// + 1 and + 2); it switches to 42 once the list has finished.
			value2_ = 37;
			// Each row is {type, amount}. UpdateRankingBonus pays type 2 as coins, 0 as money, 3
			// as points, and 1 as one stock of the item at that index.
			doubleArray_ = new int[][]{   
				new int[]{2, ranking_.coin_},
				new int[]{0, ranking_.prize_},
				new int[]{3, ranking_.point_},
				new int[]{1, ranking_.items_[0]},
				new int[]{1, ranking_.items_[1]},
				new int[]{1, ranking_.items_[2]}
			};

			jingle_ = 7;
		}

		bool UpdateRankingBonus()
		{
			// With 6 rows the limit is (6+1)*5+10 = 45 frames. The last row starts at frame 25 and
			// finishes its 10-frame slide by 35.
			int loopCounterMax = (doubleArray_.Length + 1) * 5 + 10;

			frame_ ++;
			if ( frame_ >= loopCounterMax )
			{
				frame_ = loopCounterMax;

				// This runs once at the limit. It switches the characters and restarts
				// `loopCounter_`, so the new animation starts from its first frame.
				if ( value2_ != 42 )
				{
					value2_ = 42;
					loopCounter_ = 0;
				}

				if ( canvas_.CheckKeyPulse(CR) )
				{
					// Rewards are granted only on confirm after the limit is reached, so the
					// animation cannot be skipped.
					foreach( int[] rankingData in doubleArray_ )
					{
						int type = rankingData[0];
						int value = rankingData[1];

						if ( type == 2 )
						{
							apdat_.AddCoin( value );
						}
						else if ( type == 0 )
						{
							apdat_.AddMoney( value, false );
						}
						else if ( type == 3 )
						{
							apdat_.AddPoint( value, false );
						}
						else if ( type == 1 )
						{
							ItemData itemData = apdat_.itemData_[ value ];
							itemData.AddStock( 1 );
						}
					}

					MapData mapData = apdat_.map_.GetMapData();

					if ( value1_ == 1 )	// rank is 1
					{
						// The first-place car is given at most once per map. Its model state moves
						// from 0 to 1 only when it is still 0.
						if ( mapData.rankingBonusGotten_ == false )
						{
							mapData.rankingBonusGotten_ = true;

							CarModel model = apdat_.carModels_[ mapData.rankingBonusCar_ ];
							if ( model.state_ == 0 )
							{
								model.ChangeState( 1 );
							}
							Push( MakeGetEvent( EventData.EVENT_TYPE_GET_TRAIN, mapData.rankingBonusCar_, 3, false ) );
						}
					}

					return Pop();
				}
			}

			return true;
		}

		void DrawRankingBonus( Graphics g )
		{
			AppData.SetOffsetPosCenter( g, 220, 227 );

			Lib.FillGradationRect3( g, 0, 0, 220, 227, 
								Color(255,247,220, 255),
								Color(99,85,45, 255),
								Color(255,226,140, 255),
								Color(189,155,53, 255) );

			int bx = 9;
			int by = -18;

			Lib.FillBox( g, bx, by, 202, 26, new int[]{ Color(159,138,71,255), AppData.ColorWhite, Color(159,138,71,255) } );

			g.SetColor( AppData.ColorWhite );
			g.DrawString( LT("<0>位", value1_), bx + 50, by + 7, Graphics.LEFT );
			g.DrawString(  "排名奖金", bx + 116, by + 7, Graphics.HCENTER);

			g.PushFont( 10 );
			g.ClipRect( 2, 11, 216, 202, true );

			for ( int i = 0; i < doubleArray_.Length; i++ )
			{
				// Each row starts 5 frames after the previous one. For example, at `frame_` 20,
				// row 2 has `loopCounterTmp` 10.
				int loopCounterTmp = frame_ - i * 5;

				// `dx` eases from 169 to 0 over 10 frames, so each row slides in from x 218 to 49.
				int dx = Graph.Easing( 169, 0, 10, loopCounterTmp, 80 );
				int x = 49 + dx;
				int y = 11 + i * 32;

				int[] arrayTmp = doubleArray_[i];
				int type = arrayTmp[0];
				int value = arrayTmp[1];

				DrawRankingBonusBox( g, x, y, type, value );
				// The mark next to a row appears only after its slide has finished.
				if ( loopCounterTmp > 11 )
				{
					apdat_.resCom_.DrawSeb( g, x -47, y +5, 124 );
				}
			}

			g.PopClip();
			g.PopFont();
			apdat_.DrawChara( g, 14, 223, value2_ + 1, loopCounter_, 37, 100 );
			apdat_.DrawChara( g, 33, 223, value2_ + 1, loopCounter_, 34, 100 );
			apdat_.DrawChara( g, 186, 223, value2_ + 2, loopCounter_, 38, 100 );
			apdat_.DrawChara( g, 205, 223, value2_ + 2, loopCounter_, 28, 100 );

			// The closing message and the touch area appear only in the final phase set by
			// UpdateRankingBonus.
			if ( value2_ == 42 )
			{
				g.SetColor( AppData.ColorWhite );
				g.DrawString(  "明年也要好好做", 110, 207, Graphics.HCENTER );
				GameView.AddTouch( 2 );
			}
		}


		void InitStationProfits()
		{
			ary1_ = new Vector();

			// Every map except the current one is listed, and `ary1_` holds map ids.
			foreach( MapData mapData in apdat_.mapList_ )
			{
				if ( mapData.id_ == apdat_.map_.GetMapData().id_ )
					continue;

				ary1_.Add( mapData.id_ );
			}

			(ary1_.List as System.Collections.Generic.List<object>).Sort(
			delegate( object a, object b )
			{
				// Passing b's profit first makes the sort descending. For example, with a = 100
				// and b = 300 the result is 200, so b comes before a.
				int iValue1 = apdat_.GetMapLastProfits((int)b);
				int iValue2 = apdat_.GetMapLastProfits((int)a);
				return iValue1 - iValue2;
			} );


			var count = ary1_.Size();
			scrollList_ = new ext.util.ScrollList( 1, 5, count, count, 44, 1, TOUCH_TAP, 0, true ).SetElementSize( 200, 44 ).SetListAreaHeightMax( 190 ).SetScrollBarOffset( 7 );
			ScrollListElementRender = new ScrollListElementRenderMethod( StationProfitsListRender );
		}

		bool UpdateStationProfits()
		{
			scrollList_.Update( true );

			if ( apdat_.IsPushSoftLabel(3) )
			{
				return Pop();
			}

			return true;
		}

		void DrawStationProfits( Graphics g )
		{
			DrawWindow( g, "其他站点销售", 1 );

			DrawScrollList( g, 18, 29 );

			g.SetColor( AppData.ColorBlack );
			g.DrawString( "其他站点开发销售额UP!", winW_ / 2, 223, Graphics.HCENTER );

			// The clip keeps the character inside a 25x18 area in the corner.
			g.ClipRect( 203, 220, 25, 18, true );
			apdat_.DrawChara( g, 213, 238+8, 39, loopCounter_, 28, 100 );
			g.PopClip();
		}


		void InitSeasonEventSelect()
		{
			ary1_ = new java.util.Vector();

			foreach( SeasonEventData eventData in apdat_.seasonEventData_ )
			{
				// 季節でなければ無視
				if ( apdat_.GetSeason( eventData.month_ + 1 ) != apdat_.save_.ints[9] )
					continue;

				ary1_.Add( eventData );
			}

			// `array1_` holds a flag per event, and UpdateSeasonEventSelect treats 0 as chosen for
			// booking. `array2_` holds a per-event counter that is capped at 5.
			array1_ = Lib.CreateArray<int>( ary1_.Size(), 1 );
			array2_ = Lib.CreateArray<int>( ary1_.Size(), 5 );

			// `value1_` is an auto-close countdown that runs only while `bool1_` is true.
			value1_ = 20;
			bool1_ = true;

		}

		bool UpdateSeasonEventSelect()
		{
			if ( canvas_.CheckKeyPulse(CR) )
			{
				// Any confirm stops the auto-close countdown for good.
				bool1_ = false;

				SeasonEventData eventData = ary1_.ElementAt( select_ ) as SeasonEventData;
				// Events with `state_` 0 cannot be toggled.
				if ( eventData.state_ == 0 )
					return true;

				if ( array1_[select_] == 1 )
				{
					array1_[select_] = 0;
				}
				else
				{
					array1_[select_] = 1;
				}

				// The counter for the toggled event restarts at 0 and climbs back to 5, one step
				// per frame.
				array2_[select_] = 0;
			}
			else if ( canvas_.CheckKeyPulse( TOUCH_BACK ) )
			{
				apdat_.ExecEvent( 115, null, "", -1 );
				return Pop();
			}
			else if ( canvas_.CheckKeyPulse( TOUCH_MENU ) )
			{
				// In the first pass, costs are summed per cost type and each running total is
				// checked, so nothing is paid unless every chosen event is affordable. For
				// example, events of one type costing 30 and 50 with 60 available fail at the
				// second event, and nothing is paid.
				SeasonEventManager manager = SeasonEventManager.GetInstance();

				// 全部が買えるかチェック
				long[] costs = new long[3];
				for ( int i = 0; i < array1_.Length; i++ )
				{
					if ( array1_[i] == 0 )
					{
						SeasonEventData eventData = ary1_.ElementAt( i ) as SeasonEventData;
						costs[eventData.costType_] += manager.GetCost(eventData);
						if ( apdat_.CheckCost( costs[eventData.costType_], eventData.costType_ ) == false )
						{
							apdat_.ExecNotEnoughEvent( eventData.costType_ );
							return true;
						}
					}
				}

				int cnt = 0;

				// The second pass pays for and books each chosen event, counting how many there
				// are.
				for ( int i = 0; i < array1_.Length; i++ )
				{
					if ( array1_[i] == 0 )
					{
						SeasonEventData eventData = ary1_.ElementAt( i ) as SeasonEventData;

						apdat_.PayCost( manager.GetCost(eventData), eventData.costType_ );
						SeasonEventManager.GetInstance().ReserveSeasonEvent( eventData.id_ );
						cnt ++;
					}
				}

				// When nothing was chosen, the same event fires as on back.
				if ( cnt == 0 )
				{
					apdat_.ExecEvent( 115, null, "", -1 );
				}
				else
				{
					apdat_.ExecEvent( 102, null, "" + cnt, -1 );
				}

				return Pop();
			}


			// The countdown drops each time `loopCounter_` is a multiple of 20. Starting from 20,
			// the form closes on the 21st drop.
			if ( bool1_ && (loopCounter_ % 20 == 0) )
			{
				value1_ --;
				if ( value1_ < 0 )
				{
					return Pop();
				}
			}

			for ( int i = 0; i < array2_.Length; i++ )
			{
				array2_[i] ++;
				if ( array2_[i] > 5 )
				{
					array2_[i] = 5;
				}
			}

			return true;
		}
	}
}
