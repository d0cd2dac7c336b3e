/*
 * Holds the Init/Update/Draw steps of several SubForm screens: customer info, customer list (type
 * 20), map select (21), map select menu (22) and train-set select. It also holds their static
 * factories. A factory stores its arguments in shared fields such as mode_, value1_, bool1_,
 * bool2_ and selectMenuList_. Init builds tables and a ScrollList and points
 * ScrollListElementRender at a row painter. Update runs each frame: it first consumes any returned
 * dialog_ or billingForm_, then handles keys and ends through Push or Pop. Draw only reads the
 * state. Pop values and dialog result_ carry each screen's answer back to its caller.
 */
using java.util;

using kairo;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;

using data;
using ext.util;
using game;

using main;
using surface;
using system.billing;
using system.form;

using Graphics = kairo.unity.ui.Graphics;

namespace form {
	public partial class SubForm : MyFormBase{

		#region subform - customer info

		private void InitCustomerInfo(){
			// Six label/value pairs, drawn two per row by DrawCustomerInfo.
			textTable_ = new string[][] {
				new string[]{ "偏好",   AppData.AttributeStrs[chara_.attribute_] },
				new string[]{ "所持金", YEN( chara_.GetMoney() ) },
				new string[]{ "EXP",    chara_.exp_ + "/" + chara_.GetLevelExp() },
				new string[]{ "体力",   ""+ chara_.GetHp() },
				new string[]{ "财产",   LT( "<0>万", Comma(chara_.GetProperty()) ) },
				new string[]{ "满足基准", ""+chara_.GetSatisfactionToExp() }
			};

			CharaEventData cd = apdat_.charaEventData_[chara_.charaEvent_];
			Vector <string []> vt = new Vector<string []>();
			// Events with an empty script are skipped, so a textTable2_ row number need not equal
			// its event index.
			for( int i = 0; i < cd.script_.Length; i++ ){
				if( cd.script_[i].Length == 0 ){
					continue;
				}
				int lv = CharaEventData.EVENT_LEVELS[i];
				// A row counts as reached when the customer's level is at least EVENT_LEVELS[i].
				vt.Add( new string[]{ chara_.level_ >= lv ? "达成" : "", LT( "", lv ), cd.GetEventText(i) } );
			}

			textTable2_ = vt.ToArray();

			// One column with seven visible rows of height 9, drawn by DrawCustomerPlan.
			scrollList_ = new ScrollList( 1, 7, textTable2_.Length, textTable2_.Length, 9, 5, TOUCH_TAP, 27, true ).SetElementSize( 196, 9 );
			this.ScrollListElementRender = new ScrollListElementRenderMethod( this.DrawCustomerPlan );
		}
		

		private bool UpdateCustomerInfo(){
			
			// Clearing dialog_ before reading the result means a returned dialog is handled only
			// once. Result 0 of the unlock dialog starts the payment.
			if( dialog_ != null ){
				SubForm dialog = dialog_;
				dialog_ = null;
				if( dialog.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK ){
					if( dialog.result_ == 0 ){
						UnlockCharaLevel( chara_.id_ );
					}
				}
			}
			scrollList_.Update( true );
			
			// In mode 1, KEY_USER1 closes with 0. KEY_USER2 opens the unlock dialog. Soft label 3
			// closes with 1.
			if( canvas_.CheckKeyPulse( Canvas.KEY_USER1 ) ){
				if( mode_ == 1 ){
					return Pop(0);
				}
			}
			else if( canvas_.CheckKeyPulse( Canvas.KEY_USER2 ) ){
				dialog_ = MakeCharaLevelUnlockDialog( chara_.id_ );
				return Push(dialog_);
			}

			if( apdat_.IsPushSoftLabel(3) ){
				return Pop(1);
			}
			return true;
		}
		

		private void DrawCustomerInfo( Graphics g ){
			
			DrawWindow( g, "客人情报", 1 );

			int x = 52;
			int y = 31;

			g.SetColor( AppData.DEF_COLOR_BLACK );
			g.DrawString( chara_.name_, x, y, 2 );//名前

			x = 139;
			y = 31;
			apdat_.resCom_.DrawSeb( g, x, y, 58, chara_.generation_ );
			string gen = Character.GENERATION_STRS[ chara_.generation_ ];
			if( chara_.generation_ != 3 ){
				gen = LT("", gen);
			}
			g.DrawString( gen, x + 24, y );
			

			g.PushFont(10);

			x = 45;
			y = 47;
			Lib.FillBox( g, x, y, 181, 54, new int[]{
					Lib.GetColorOfRGB( 255, 255, 255 ), Lib.GetColorOfRGB( 211, 211, 211 )
					} );
			for( int i = 0; i < textTable_.Length; i++ ){
				// Even items go in the left column and odd items in the right, two per row. For
				// example i=3 gives tx = x+90 and ty = y+23.
				int tx = x + 5  + (i % 2) * 85;
				int ty = y + 9 + (i / 2) * 14;
				string[] s = textTable_[i];
				g.SetColor(0, 60, 255);
				g.DrawString( s[ 0 ], tx, ty );
				g.SetColor( AppData.DEF_COLOR_BLACK );
				g.DrawString( s[ 1 ], i % 2 == 0 ? tx + 50 : tx + 81, ty, i % 2 == 0 ? 2 : 4 );
				// Icons are added beside the preference, money, hp and satisfaction rows only.
				if( i == 0 ){
					DrawAttributeIcon( g, chara_.attribute_ , tx + 23, ty - 3 );
				}
				else if( i == 1 ){
					apdat_.resCom_.DrawSeb( g, tx - 14, ty - 1, 122, 0 );
				}
				else if( i == 3 ){
					apdat_.resCom_.DrawSeb( g, tx - 15, ty - 1, 122, 1 );
				}
				else if( i == 5 ){
					apdat_.resCom_.DrawSeb( g, tx - 14, ty - 1, 50, 0, 0 );
				}
			}

			x = 6;
			y = 47;
			DrawCustomerBox( g, x, y, chara_, 0 );
			
			x = 6;
			y = 104;
			int w = 220;
			int h = 120;
			
			Lib.FillBox( g, x      , y      , w  , h  , new int[]{
					Lib.GetColorOfRGB( 171, 171, 171 ), Lib.GetColorOfRGB( 255, 255, 255 )
			});

			int hx = x + 2;
			int hy = y + 2;
			Lib.FillBox( g, hx    , hy    , w - 4, 16, new int[]{
				Lib.GetColorOfRGB( 131, 165, 185 ),	Lib.GetColorOfRGB( 191, 231, 255 )
			});

			g.SetColor( AppData.DEF_COLOR_BLACK );
			g.DrawString( LT("<0>的预定", chara_.name_), hx + 108, hy + 8, 34 );

			int lx = x + 12;
			int ly = y + 21;
			DrawScrollList( g, lx, ly );

			x = winW_ / 2;
			y = 230;
			g.SetColor( AppData.DEF_COLOR_BLACK );
			g.DrawString2( chara_.text_, x, y, 2 );

			g.PopFont();
			
			bool show_mode = mode_ == 1;
			bool isLevelLock = chara_.IsLevelLocked();
			
			if( show_mode ){
				// With both buttons shown they sit at 123 and 10. A single button sits at 67. The
				// touch ids are 65561 and 65562.
				int cy = isLevelLock ? 123 : 67;
				DrawButton( g, "get变更", cy, 263 - 22, 103, 5, 65561, TouchOption.Create().Margin( 10, 10, 10, 10 ) );
			}
			
			if( isLevelLock ){
				int cy = show_mode ? 10 : 67;
				DrawButton( g, "等级上限提升", cy, 263 - 22, 103, 5, 65562, TouchOption.Create().Margin( 10, 10, 10, 10 ) );
			}

		}

		#endregion


		#region subform - customer list

		/// <summary>
		/// mode 0 browses and opens customer info. Mode 1 picks a target and pops its id. Mode 2
		/// levels a customer up.
		/// </summary>
		public static SubForm CreateCustomerList( int mode ){
			
			SubForm sf = new SubForm( 20 );
			sf.mode_ = mode;
			return sf;
		}

		private void InitCustomerList(){

			// One page per generation 0 to 3. A page holds only characters with state_ 1 and type_
			// 1.
			pagesNum_ = 4;
			
			aryList_ = new Vector[ pagesNum_ ];
			for( int i = 0; i < aryList_.Length; i++ ){
				aryList_[i] = new Vector();

				foreach( Character chara in apdat_.characters_ ){
					if( chara.state_ == 1 && chara.type_ == 1 && chara.generation_ == i ){
						aryList_[i].Add( chara );
					}
				}
			}
			
			// value1_ counts all such customers across pages. value2_ is the map's current
			// customer total.
			value1_ = 0;
			foreach( Character chara in apdat_.characters_ ){
				if( chara.type_ == 1 && chara.state_ == 1 ){
					value1_++;
				}
			}



			Map map = apdat_.maps_[0];
			value2_ = map.TotalCustomers();
			
			// The list is sized for the page in page_ at init time.
			int numListElements = aryList_[ page_ ].Size();
			scrollList_ = new ScrollList( 2, 3, numListElements, numListElements, 56, 0, TOUCH_TAP, 0, true ).SetElementSize( 109, 56 ).SetScrollBarOffset( 2 );
			this.ScrollListElementRender = new ScrollListElementRenderMethod( this.DrawCustomerListBoxRender );
			

			if( mode_ == 0 ){
				apdat_.ExecEvent( 70, null, "", -1 );
			} else if( mode_ == 1 ){
				apdat_.ExecEvent( 65, null, "", -1 );
			}



		}

		private bool UpdateCustomerList(){
			
			if( dialog_ != null ){
				SubForm dialog = dialog_;
				dialog_ = null;
				// The callback is called and cleared before the dialog id is checked, so it fires
				// once, for the first dialog that closes after it was set.
				if( CallbackDialogExit != null ){
					CallbackDialogExit( dialog.result_ );
					CallbackDialogExit = null;
				}
				if( dialog.dialogId_ == DLGID_CHARA_LEVEL_UNLOCK ){
					if( dialog.result_ == 0 ){
						Character chara = aryList_[ page_ ].ElementAt(select_) as Character;
						UnlockCharaLevel( chara.id_ );
					}
				}
			}
			
			// The modulo keeps the counter from overflowing: int.MaxValue-1 plus 1 wraps to 0.
			frame_ = ( frame_ + 1 ) % int.MaxValue;
			apdat_.resCom_.seb[ 65 ].Frame();
			
			int key = scrollList_.Update( true );
			bool changePage = false;
			if( BitUtil.Check( key, Canvas.KEY_RIGHT ) ){

				page_ = ( page_ + 1 ) % pagesNum_;
				changePage = true;
			} else if( BitUtil.Check( key, Canvas.KEY_LEFT ) ){

				// Adding pagesNum_ keeps the result non-negative. From page 0, left gives
				// (0-1+4)%4 = 3.
				page_ = ( page_ - 1 + pagesNum_ ) % pagesNum_;
				changePage = true;
			}
			
			if( changePage ){

				// On a page change the list is resized and its scroll reset, so the selection
				// stays inside the new page.
				scrollList_.SetElementsNum( aryList_[ page_ ].Size() );
				scrollList_.SetElementsMaxNum( aryList_[ page_ ].Size() );
				scrollList_.ResetScroll();
			}

			if( canvas_.CheckKeyPulse( CR ) ){
				// An empty page ignores confirm, so ElementAt is never called on it.
				if( aryList_[ page_ ].IsEmpty() ){
					return true;
				}
				Character chara = aryList_[ page_ ].ElementAt( select_ ) as Character;
				if( mode_ == 0 ){
					
					chara.new_ = false;
					
					return Push( CreateCustomerInfo( chara, 0 ) );

				} else if( mode_ == 1 ){
					// Customers that are already targets cannot be picked again.
					if( apdat_.IsTargetCustomer( chara.id_ ) ){
						return true;
					}
					return Pop( chara.id_ );
				}
				else if( mode_ == 2 ){
					// Mode 2 shows a message at max level and opens the unlock dialog when locked.
					// Otherwise it levels the customer up and returns the id.
					if( chara.IsMaxLevel() ){
						return Push( "已达到最大等级" );
					}
					if( chara.IsLevelLocked() ){
						dialog_ = MakeCharaLevelUnlockDialog( chara.id_ );
						return Push( dialog_ );
					}
					chara.LevelUp( false, false );
					return Pop( chara.id_ );
				}

			}else if( canvas_.CheckKeyPulse( Canvas.KEY_USER1 ) ){
				if( aryList_[ page_ ].IsEmpty() ){
					return true;
				}
				Character chara = aryList_[ page_ ].ElementAt( select_ ) as Character;
				dialog_ = MakeCharaLevelUnlockDialog( chara.id_ );
				return Push( dialog_ );
			}
			else if( apdat_.IsPushSoftLabel(3) ){
				if( mode_ == 0 ){
					return Pop();
				}
				else if( mode_ == 1 ){
					// Modes 1 and 2 return -1 so the caller can tell a cancel from a customer id.
					return Pop(-1);
				}
				else if( mode_ == 2 ){
					return Pop(-1);
				}
			}

			return true;
		}
		

		private void DrawCustomerList( Graphics g ){
			
			DrawWindow( g, LT("客人") + " " + (page_+1) + "/" + pagesNum_, 0 );
			
			int cx = winW_ / 2;
			int cy = 32;
			apdat_.resCom_.DrawSeb( g, cx - 66, cy, 58, page_ );
			g.SetColor( AppData.DEF_COLOR_BLACK );

			string gen = Character.GENERATION_STRS[ page_ ];
			// The generation 3 name is shown without passing through LT.
			if( page_ != 3 ){
				gen = LT("", gen);
			}
			g.DrawString( gen, cx, cy, 2 );
			
			if( pagesNum_ > 1 ){
				DrawArrowLR( g, cy + 6, 148, 18, 16 );
			}
			
			if( aryList_[ page_ ].IsEmpty() ){
				DrawAssistFukidashi( g, "尚未发现…", 40, 113, 164, 24, 34 );

			} else {
				cx = 6;
				cy = 49;
				DrawScrollList( g, cx, cy );
			}

			g.SetColor( AppData.DEF_COLOR_BLACK );
			int x = 47;
			int y = 222;
			g.DrawString( "发现", x, y );
			g.DrawString( LT("", value1_) , x + 55, y, 4 );

			x = 119;
			g.DrawString("滞在中", x, y );
			g.DrawString( LT("", value2_), x + 67, y, 4 );
		}

		#endregion


		#region subform - map select

		/// <summary>
		/// save and firstGame are kept in bool1_ and bool2_ and forwarded to the menu and the map
		/// load.
		/// </summary>
		public static SubForm CreateMapSelect( bool save, bool firstGame ){

			SubForm sf = new SubForm( 21 );
			sf.bool1_ = save;
			sf.bool2_ = firstGame;
			return sf;
		}

		private void InitMapSelect(){
			
			// One page per map, and ary1_ is kept index-aligned with mapList_.
			pagesNum_ = apdat_.mapList_.Length;
			
			ary1_ = new Vector();
			foreach( MapData map in apdat_.mapList_ ){
				// An empty station name is filled from the map's default.
				if( apdat_.GetStationName( map.id_ ).Equals( "" ) ){
					apdat_.SetStationName( map.id_, map.stationName_ );
				}
				
				int []ints = apdat_.GetSysGame( map.id_ ).ints;
				// ints[11] holds the shown population. It is seeded from map data when 0, and for
				// the loaded map it is refreshed from save ints[18].
				if( ints[11] == 0 ){
					ints[11] = map.population_;
				}else if( apdat_.save_ != null && map.id_ == apdat_.map_.GetMapData().id_ ){
					ints[11] = apdat_.save_.ints[18];
				}
				
				int saveId;
				if( !apdat_.SaveDataExists( map.id_ ) ){
					saveId = -1;
				}else{
					Property prop = apdat_.GetSysGame( map.id_ );
					// The text set is chosen by save id, which is the stored ints[2] plus 1, or -1
					// when there is no save. One text is picked at random per map.
					saveId = prop.ints[ 2 ] + 1;
				}

				Vector<MapTextData> vt = apdat_.MakeMapTextVector( map.mapTexts_, saveId );
				ary1_.Add( Lib.RandomElement(vt) );
			}
			
			textLay_ = new TextLayout();
			textLay_.SetSize( 220, 29 );
			textLay_.SetFontSize( 10 );
			textLay_.SetAnchor( 34 );
			textLay_.SetColor( AppData.ColorBlack );
			textLay_.SetLineSpace( 3 );
			textLay_.SetSpeed( 1000 );
			textLay_.SetText( ((MapTextData)ary1_.FirstElement()).text_ );
			
		}

		private bool UpdateMapSelect(){
			
			if( dialog_ != null ){
				SubForm dialog = dialog_;
				dialog_ = null;
				if( dialog.result_ == 1 ){
					return Pop();
				}
			}
			
			apdat_.resCom_.seb[ 65 ].Frame();
			textLay_.Frame();

			// Three boxes are visible, so showM1 (total-2) is the number of scroll positions. With
			// total 5, showM1 is 3 and scrollValue_ ranges 0 to 2. Right from select 4 (scroll 2)
			// wraps both to 0. Right from select 3 (scroll 2) keeps scroll at 2 and moves select
			// to 4.
			int total = apdat_.mapList_.Length, showM1 = total - 3 + 1;
			if( canvas_.CheckKeyRepeat( Canvas.KEY_RIGHT ) ){
				scrollValue_++;
				select_++;
				if( scrollValue_ >= showM1 ){
					if( select_ >= total ){
						scrollValue_ = 0;
						select_ = 0;
					}else{
						scrollValue_ = showM1 - 1;
					}
				}
			}else if( canvas_.CheckKeyRepeat( Canvas.KEY_LEFT ) ){
				scrollValue_--;
				select_--;
				if( scrollValue_ < 0 ){
					if( select_ < 0 ){
						scrollValue_ = showM1 - 1;
						select_ = total - 1;
					}else{
						scrollValue_ = 0;
					}
				}
			}
			
			// The text restarts only when the selection actually changes.
			if( select_ !=  oldSelect_ ){
				textLay_.SetText( ((MapTextData)ary1_.ElementAt( select_ )).text_ );
				textLay_.Reset();
			}
			
			oldSelect_ = select_;
			

			if( canvas_.CheckKeyPulse( CR ) ){
				MapData md = apdat_.mapList_[ select_ ];
				Map m = apdat_.map_;
				// A closed map only fires event 17. Choosing the already loaded map asks for
				// confirmation first, and result 1 closes this screen.
				if( !md.IsOpen() ){
					apdat_.ExecEvent( 17, null, "", -1 );
					return true;
				}
				if( m != null && m.dataId_ == md.id_ ){
					dialog_ = MakeDialog("确认在同一地图\n继续游戏嘛?", "否\t是" , 0, "确认" );
					return Push( dialog_ );
				}
				
				int []mapMenus;
				// With a save the menu holds a restart entry, then 1 and 4. The restart entry is 3
				// when the map has a restart billing cost and 2 otherwise. Otherwise a first game
				// offers 0 and 4, and any other case offers 5 and 4.
				if( apdat_.SaveDataExists(select_) ){
					int numRes = 2;
					if( md.restartCostBilling_ != -1 ){
						numRes = 3;
					}
					mapMenus = new int[]{	numRes,
											1,
											4,
					};
				}else if( bool2_ ){
					mapMenus = new int[]{	0, 4 };
				}else{
					mapMenus = new int[]{	5, 4 };
				}
				
				return Push( CreateMapSelectMenu( md.id_, mapMenus, bool1_, bool2_ ) );
				
			} else if( canvas_.CheckKeyPulse( Canvas.KEY_USER1 ) ){
				apdat_.ShowStationNameInputPanel( select_ );

			} else if( apdat_.IsPushSoftLabel(3) ){
				return Pop();
			}
			
			return true;
		}
		

		private void DrawMapSelect( Graphics g ){

			DrawWindow( g, LT("地域的地图") + " " + (select_ + 1) + "/" + pagesNum_, 0 );

			int x = 5;
			int y = 28;
			int w = 226;
			int h = 48;
			Lib.FillBox( g, x, y, w, h, new int[]{ Color( 191, 235, 255 ), Color( 78 , 147 , 181 ) } );

			int px = x + 3;
			int py = y + 3;
			Lib.FillBox( g, px, py, w - 6 , 20, new int[]{
					Color( 53,  74, 87 ),
					Color( 235 , 249 ,255 ) } );

			MapData map = apdat_.mapList_[ select_ ];
			g.SetColor( AppData.ColorBlack );
			g.DrawString("站名", px + 19, py + 4 );
			g.DrawString( apdat_.GetStationName(select_),  px + 110, py + 4, 2 ); //駅名
			apdat_.resCom_.DrawSeb( g, px + 174, py + 2, 61 );
			// The touch over the sprite beside the station name uses id 65561.
			GameView.AddTouch( g, 5, px + 174, py + 2, 28, 16, 65561, TouchOption.Create().Margin( 20, 20, 10, 20 ) );
			g.SetColor( AppData.ColorWhite );
			g.DrawString( map.name_,           x + 70, y + 29, 2 ); //za-mapの名前
			g.DrawString( "人口",              x + 127, y + 29 );
			g.DrawString( LT("<0>人", Comma( apdat_.GetSysGame( map.id_ ).ints[ 11 ] ) ), x + 157, y + 29 ); //人口
			g.PushClip( x + 207, y + 25, 14, 22 );
			apdat_.DrawChara( g, x + 213, y + 52, 39, loopCounter_, 28, 100 );
			g.PopClip();
			
			g.PushFont(10);


			x = 2;
			y = 78;
			g.SetColor( 57, 108, 135 );
			g.DrawLine( x, y + 1, x + 232, y + 1, 1 );
			Lib.FillGradationRectV( g, x, y + 1, 232, 56, Color( 117, 162, 185 ), Color( 80 , 149 , 185 )	,3);
			Lib.FillBox( g, x, y + 57, 232, 3, Color( 45, 169, 108 ) );
			Lib.FillBox( g, x, y + 60, 232, 24, Color( 129, 90, 38 ) );
			g.SetColor( 57, 108, 135 );
			g.DrawLine( x, y + 86 - 1, x + 232, y + 86 - 1, 1 );

			
			// Draws three boxes starting at the scroll position.
			for( int i = 0; i < 3; i++ ){
				int bx = x + 25 + i * 61;
				int by = y;
				int index = scrollValue_ + i;
				DrawMapSelectBox( g, bx, by, index );
			}
			
			DrawArrowLR( g, y + 43, 200, 86, 32 );

//住民の声を表示する部分
			x = 5;
			y = 165;
			MapTextData mt = ary1_.ElementAt( select_ ) as MapTextData;
			Lib.FillBox( g, x, y, 226, 48, new int[]{ Color( 191, 235, 255 ), Color( 78 , 147 , 181 ) } );
			apdat_.DrawFukidashi( g, x + 3, y - 1, 220, 34, 201, 34,	false, 0 );
			textLay_.Draw( g, x + 3, y - 1 + 2 );
			apdat_.DrawHumanImg( g, x + 212, y + 50, 2, loopCounter_, mt.charaImg_, 100, -1 );
			g.SetColor( AppData.ColorWhite );
			g.DrawString( "住民之声", x + 113 - 3, y + 35, 4 );
			g.DrawString( mt.name_, x + 113 + 3, y + 35 );
			g.PopFont();
			DrawButton( g, "決定", x + 66, y + 49, 94, 0, 0, null );
			// The decide button area uses touch id 65556.
			GameView.AddTouch( g, 3, x + 66, y + 49, 94, 24, 65556 );
			Lib.DrawTextBox( g, "地图奖励条件:年间得分第1位", AppData.ColorWhite, 1, 241, 234, 21, new int[]{AppData.ColorWhite, Color( 207, 138, 57 )} );
			DrawCarIcon( g, 2, 237, map.rankingBonusCar_ );
		}

		#endregion


		#region subform - map select menu

		public static SubForm CreateMapSelectMenu( int mapDataId, int []menus, bool save, bool firstGame ){

			SubForm sf = new SubForm( 22 );
			// value1_ holds the map data id that every menu entry acts on.
			sf.value1_ = mapDataId;
			sf.selectMenuList_ = menus;
			sf.bool1_ = save;
			sf.bool2_ = firstGame;
			return sf;
		}

		private void InitMapSelectMenu(){

			// With three or more entries the cursor starts on the second one.
			if( selectMenuList_.Length >= 3 ){
				select_ = 1;
			}
			
			// init billing
			foreach( int sm in selectMenuList_ ){
				// If a paid restart entry (3) is present, a BillingForm of type 6 is pushed once
				// at init.
				if( sm == 3 ){
					Push( new BillingForm( 6 ) );
					break;
				}
			}
		}
		
		private bool UpdateMapSelectMenu(){
			
			if( billingForm_ != null ){
				BillingForm bf = billingForm_;
				billingForm_ = null;
				// A completed restart purchase sets ints[1] of the map's system data to -1, saves,
				// clears all subforms and loads the map with the third argument true.
				if( bf.type_ == 3 && bf.purchased_ ){
					apdat_.GetSysGame( value1_ ).ints[ 1 ] = -1;
					apdat_.SaveSystem();
					apdat_.PopAllSubForms();
					return Push( CreateMapLoad( value1_, bool1_, true, bool2_ ) );
				}
			}
			
			
			if( dialog_ != null ){
				SubForm dialog = dialog_;
				dialog_ = null;
				if( dialog.dialogId_ == DLGID_RENEW ){
					if( dialog.result_ == 1 ){
						apdat_.PopAllSubForms();
						return Push( CreateMapLoad( value1_, bool1_, true, bool2_ ) );
					}
				}
				else if( dialog.dialogId_ == DLGID_RENEW_PAY ){
					if( dialog.result_ == 1 ){
						
						MyBilling billing = MyBilling.GetInstance();
						
						// The form is kept in billingForm_ so that the block above handles its
						// outcome when it returns.
						billingForm_ = new BillingForm( 3 );
						
						billingForm_.item_ = billing.GetItem( apdat_.GetMapRestartBillingItemId( value1_ ) );
						
						return formMan_.Push( billingForm_ );
					}
				}
			}

			if( canvas_.CheckKeyRepeat( Canvas.KEY_RIGHT ) ){

				select_ = ( select_ + 1 ) % selectMenuList_.Length;

			}else if( canvas_.CheckKeyRepeat( Canvas.KEY_LEFT ) ){

				select_ = ( select_ - 1 + selectMenuList_.Length ) % selectMenuList_.Length;
			}

			if( canvas_.CheckKeyPulse( CR ) ){
				
				int menu = selectMenuList_[ select_ ];

				// Entries 0 and 5 load with the third argument true and entry 1 with false.
				// Entries 2 and 3 ask for confirmation, and 3 goes on to billing. Entry 4 opens
				// station renaming.
				if( menu == 0 ){
					
					apdat_.PopAllSubForms();
					return Push( CreateMapLoad( value1_, bool1_, true, bool2_ ) );

				}
				else if( menu == 1 ){
					
					apdat_.PopAllSubForms();
					return Push( CreateMapLoad( value1_, bool1_, false, bool2_ ) );

				}
				else if( menu == 2 ){

					dialog_ = MakeDialog( LT("<0>从最初开始\n重新创建", apdat_.GetStationName( value1_ )), "否\t是", 0, "信息" );
					dialog_.dialogId_ = DLGID_RENEW;
					return Push( dialog_ ); //データを初期状態にするか
				}
				else if( menu == 3 ){
					dialog_ = MakeDialog( LT("<0>从最初开始\n重新创建", apdat_.GetStationName( value1_ )), "否\t是", 0, "信息" );
					dialog_.dialogId_ = DLGID_RENEW_PAY;                                           
					return Push( dialog_ );
				}
				else if( menu == 4 ){
					apdat_.ShowStationNameInputPanel( value1_ );
				}
				else if( menu == 5 ){
					
					apdat_.PopAllSubForms();
					return Push( CreateMapLoad( value1_, bool1_, true, bool2_ ) );
				}
			}
			else if( apdat_.IsPushSoftLabel(3) ){
				return Pop();
			}
			
			return true;
		}

		
		private void DrawMapSelectMenu( Graphics g ){
			
			AppData.SetOffsetPosCenter( g, winW_, 80 );

			g.PushFont(10);

			int bx, by;
			int numMenus = selectMenuList_.Length;
			// With fewer than three entries the boxes get 14 px extra spacing. The trailing gap is
			// dropped from the width before centring. Example: 2 entries gives boxw 94 and tw 174.
			// 3 entries gives boxw 80 and tw 240.
			int space = numMenus < 3 ? 14 : 0;
			int boxw = 80 + space;
			int tw = numMenus * boxw - space;
			bx = ( winW_ - tw ) / 2;
			by = 0;


			for( int i = 0; i < numMenus; i++ ){
				int x = bx + i * boxw;
				int y = by;
				int menu = selectMenuList_[ i ];

				apdat_.resCom_.DrawSeb( g, x, y, 63 );
				
				string str = MapSelectMenuStrs[ menu ];
				if( menu == 4 || menu == 5 ){
					str = LT( str, apdat_.GetStationName( value1_ ) );
				}else if( menu == 3 ){
					str = LT( str, apdat_.GetMapRestartBillingPrice( value1_ ) );
				}

				string []strary = StringUtil.Split( str, "\n" );
				// Text starts at 32 for one line and at 24 for more, 18 px per line.
				int textY = 32;
				if( strary.Length > 1 ){
					textY = 24;
				}
				int textH = strary.Length * 18 - 5;
				g.SetColor( AppData.ColorWhite );

				for( int s = 0; s < strary.Length; s++ ){
					g.DrawStringBold( strary[ s ], x + 40, y + textY + s * 18, Color( 124, 116, 65 ), 2 );
				}
				
				int []iary = MapSelectMenuCharas[ menu ];
				// A first value of -1 means no character. Values 1 and 2 are the offsets and value
				// 3 is added to 37. Only the selected entry animates.
				if( iary[ 0 ] != -1 ){
					apdat_.DrawChara( g, x + iary[ 1 ], y + iary[ 2 ], 37 + iary[ 3 ], i == select_ ? loopCounter_ : 0, iary[ 0 ], 100 );
				}
				
				if( i == select_ ){
					apdat_.resCom_.DrawSeb( g, x + 40, y + 9 + loopCounter_ / 10 % 2, 0 );
				}else{
					Lib.FillAlpha( g, Lib.BLACK, x, y, 80, 80 );
				}
				// The id is 131072 OR the entry position.
				GameView.AddTouch( g, 3, x, y, 80, 80, 131072 | i );
			}
			g.PopFont();

		}

		#endregion


		#region subform - train set sel

		private void InitTrainSetSelect(){
			
			// array1_ holds one badge value per train-set slot, for DrawTrainSetBox.
			array1_ = MakeTrainSetUpperUnderAffinities( TrainSetManager.GetInstance().trainSetSlots_ );

			int numTrainStock = 30;
			scrollList_ = new ScrollList( 1, 4, numTrainStock, numTrainStock, 60, 1, TOUCH_TAP, 0, true ).SetElementSize( 220, 60 ).SetScrollBarOffset( 2 ).SetListAreaHeightMax( 199 );
			this.ScrollListElementRender = new ScrollListElementRenderMethod( this.DrawTrainSetListBoxRender );
			
			apdat_.ExecEvent( 105, null, "", -1 );
		}

		private bool UpdateTrainSetSelect(){
			
			if( dialog_ != null ){
				SubForm dialog = dialog_;
				dialog_ = null;
				// Dialog type 3 is the edit/place choice: 0 opens set editing and 1 opens
				// placement. When the edit form (type 24) returns, array1_ is rebuilt because the
				// cars may have changed.
				if( dialog.dialogType_ == 3 ){
					if( dialog.result_ == 0 ){
						dialog_ = CreateTrainSet( select_ );
						return Push( dialog_ );
					}else if( dialog.result_ == 1 ){
						return Push( CreateTrainPlace( TrainManager.GetInstance().GetTrainSet( select_ ) ) );
					}
				} else if( dialog.type_ == 24 ){
					array1_ = MakeTrainSetUpperUnderAffinities( TrainSetManager.GetInstance().trainSetSlots_ );
				}
			}
			
			scrollList_.Update( true );
			
			if( canvas_.CheckKeyPulse( CR ) ){
				TrainManager tm = TrainManager.GetInstance();
				TrainSet set = tm.GetTrainSet(select_);
				if( set == null ){
					// A new set may be created only in slot 0 or after a filled slot, the same
					// rule that darkens boxes.
					if( select_ == 0 || tm.GetTrainSet( select_ - 1 ) != null ){
						return Push( CreateTrainSet( select_ ) );
					}
					return true;
				}
				
				dialog_ = MakeDialog( 3, "", "改变编成\t配置", 0, "确认", set );
				return Push( dialog_ );

			}
			else if( apdat_.IsPushSoftLabel(3) ){

				Map map = apdat_.maps_[ 0 ];
				int numPlace = 0;
				foreach( Platform pt in map.platforms_ ){
					if( pt.Route != -1 ){
						numPlace++;
					}
				}

				int numTrainSet = TrainManager.GetInstance().CountRunningTrainSets();
				// Back is refused while fewer sets are running than there are platforms with a
				// route.
				if( numTrainSet < numPlace ){
					//まだ電車をplatformに登録してないのにbackされた
					return Push( MakeDialog( 1, "有一列电车没有站点。\n请重新配置车辆。", "了解", 0, "确认", null ) );
				}
				
				return Pop();

			}
			return true;
		}
		

		private void DrawTrainSetSelect( Graphics g ){
			
			DrawWindow( g, LT("车辆编成") + " " + TrainManager.GetInstance().CountTrainStock() + "/" + 30 + " " + LT("车辆"), 0 );
			
			int x = 6;
			int y = 29;
			
			DrawScrollList( g, x, y );
			

			DrawPlatformSetNumBox( g, 6, 241 );

		}


		/// <summary>
		/// Type 24 form editing the train set in slot depotIndex, kept in value1_.
		/// </summary>
		public static SubForm CreateTrainSet( int depotIndex ){
			
			SubForm sf = new SubForm( 24 );
			
			sf.value1_ = depotIndex;
			
			return sf;
		}
		
		#endregion

	}

}
