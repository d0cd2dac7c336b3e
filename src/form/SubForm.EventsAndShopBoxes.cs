/*
 * Runs and draws the event dialogs that hand out rewards, recruit a character, use an item or move
 * a resident in, and draws the build-palette tabs and boxes, item and coin shop boxes, and the
 * building detail lists. Each event pairs an optional Init method with an Update method and a Draw
 * method, and they share state through frame_, array1_, chara_, item_, text_ and value1_ to
 * value4_. The Update methods return Pop() to close the dialog, and return true to keep it open.
 * The UpdateBuildInfo and UpdateItemParamStrs methods rebuild ary1_, ary2_ and ary3_ as rows of
 * strings; DrawBuildInfoListBox then reads the ary1_ rows column by column.
 */
using System;
using kairo.unity;
using kairo.unity.util;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.surface;
using kairo.unity.graph;
using java.util;
using system.billing;
using surface;
using form;
using main;
using data;
using ext.util;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		/// <summary>
		/// Grants the reward in array1_ (type, index, amount) once the intro has reached frame 40
		/// and CR is pulsed. Holding CR runs four steps per call. The reward is applied inside the
		/// same step that sees the pulse, so it is granted once before the dialog pops.
		/// </summary>
		private bool UpdateEventGet()
		{
			apdat_.resCom_.seb[47].Frame();

			int steps = 1;
			if(canvas_.CheckKeyState(CR))
			{
				steps = 4;
			}

			for(int i = 0;i < steps;i ++)
			{
				frame_ ++;
			if(frame_ > 40)
				{
					// Clamps frame_ so it stays at 40 while the dialog waits for input, and the
					// drawing stays on its last frame.
					frame_ = 40;
					if(canvas_.CheckKeyPulse(CR))
					{
						int type = array1_[0];
						int index = array1_[1];
						int value = array1_[2];

						if(type == 0)
						{
							apdat_.AddMoney(value,false);
						}
						else if(type == 1)
						{
							apdat_.AddCoin(value);
						}
						else if(type == 2)
						{
							apdat_.AddPoint(value,false);
						}
						else if(type == 3)
						{
							CarModel model = apdat_.carModels_[index];
							model.AddStock(value);
						}
						else if(type == 4)
						{
							ChipModel model = apdat_.chipModels_[index];
							model.AddBuildStock(value);
						}
						else if(type == 5)
						{
							ItemData model = apdat_.itemData_[index];
							model.AddStock(value);
						}

						// Pushes a SubForm(6) when save_ is set, before this dialog pops itself.
						if(save_) Push(new SubForm(6));

						return Pop();
					}
				}
			}

			return true;
		}

		/// <summary>
		/// array1_[1] is an index into the model table that matches the type, except for types 0 to
		/// 2. For those, DrawGetObj ignores it and draws a fixed icon.
		/// </summary>
		private void DrawEventGet(Graphics g,int x,int y)
		{
			int type = array1_[0];
			int index = array1_[1];

			resEvent_.DrawSeb(g,x + 115,y + 9,4);

			DrawGetObj(g,type,index,x + 115,y + 9);

			apdat_.DrawChara(g,x + 35,y + 126,41,loopCounter_,34,200);
			apdat_.DrawChara(g,x + EventBgWidth - 35,y + 126,41,loopCounter_,28,200);

			if(bool1_)
			{
				// When bool1_ is set, the white overlay eases from alpha 255 to 0 over the first
				// 10 frames.
				int value = Graph.Easing(255,0,10,frame_,-100);

				Lib.FillAlpha(g,AppData.ColorWhite,x,y,EventBgWidth,EventBgHeight,value);
			}
		}

		/// <summary>
		/// type selects which table value indexes, in the same order as the reward switch in
		/// UpdateEventGet: 0 to 2 draw a fixed currency icon, 3 a car, 4 a chip model, 5 an item.
		/// </summary>
		private void DrawGetObj(Graphics g,int type,int value,int x,int y)
		{
			if(type == 0)
			{
				apdat_.resCom_.DrawSebAnchor(g,x,y + 35,34,34);
			}
			else if(type == 1)
			{
				apdat_.resCom_.DrawSebAnchor(g,x,y + 35,55,34);
			}
			else if(type == 2)
			{
				apdat_.resCom_.DrawSebAnchor(g,x,y + 35,50,34);
			}
			else if(type == 3)
			{
				CarModel model = apdat_.carModels_[value];

				apdat_.DrawCar(g,x + 15,y + 57,model.seb_,2,model,50);
			}
			else if(type == 4)
			{
				ChipModel model = apdat_.chipModels_[value];

				DrawChipModel(g,x,y,model);
			}
			else if(type == 5)
			{
				ItemData model = apdat_.itemData_[value];

				int ax = x - 16;
				int ay = y + 35 - 16;

				DrawItemIcon(g,model,ax,ay,false,false,false,false);
			}

			return ;
		}

		private void DrawChipModel(Graphics g,int x,int y,ChipModel model)
		{
			// Chips larger than one tile are drawn at half size so they fit the 64x64 clip. At
			// scale 100 the model is drawn at (x-30, y+38); at scale 50 it is drawn at (x-15,
			// y+53).
			int scale = 100;

			if(model.sizeWidth_ > 1 || model.sizeHeight_ > 1)
			{
				scale = 50;
			}

			g.ClipRect(x - 32,y + 3,64,64,true);
			DrawScaledChipModel(g,model,x - 30 * scale / 100,y + 3 + 64 - 29 * scale / 100,scale);
			g.PopClip();
		}

		private void InitEventRecruit()
		{
			// array1_[0] indexes characters_ here. The reward events use array1_[0] as the reward
			// type.
			chara_ = apdat_.characters_[array1_[0]];
		}

		private void DrawEventRecruit(Graphics g,int x,int y)
		{
			resEvent_.DrawSeb(g,x + 115,y + 9,4);
			apdat_.DrawHuman(g,x + 115 + 25,y + 9 + 62,2,loopCounter_,chara_,200,-1);
			apdat_.DrawFukidashi(
				g,"雇佣",AppData.ColorBlack,
				x + 115 - 42,
				y - 1 + loopCounter_ / 10 % 2,
				88,20,
				47,34,
				false,0
			);
			apdat_.DrawChara(g,x + 45,y + 112,43,loopCounter_,28,100);
			apdat_.DrawChara(g,x + 185,y + 112,44,loopCounter_,34,100);
		}

		private void InitEventUseItem()
		{
			// Rewinds seb 123 to frame 0 because UpdateEventUseItem only advances it, from frame
			// 46 on.
			item_ = apdat_.itemData_[array1_[1]];
			apdat_.resCom_.seb[123].SetCurFrame(0);
		}

		/// <summary>
		/// Runs a 75-frame timeline. Holding CR runs four steps per call.
		/// </summary>
		private bool UpdateEventUseItem()
		{
			int steps = 1;
			if(canvas_.CheckKeyState(CR))
			{
				steps = 4;
			}

			Seb seb = apdat_.resCom_.seb[123];

			for(int i = 0;i < steps;i++)
			{
				// The animation advances only after frame 45 and stops on its last frame instead
				// of looping.
				if(frame_ > 45 && seb.GetCurFrame() < seb.GetMaxFrame() - 1)
				{
					seb.Frame();
				}

				frame_ ++;

				// The dialog closes by itself once frame_ reaches 75. No key press is
				// needed.
				if(frame_ >= 75)
				{
					frame_ = 75;

					return Pop();
				}
			}

			return true;
		}

		private void DrawEventUseItemText(Graphics g,int x,int y)
		{
			x ++;
			y += 132;

			Lib.FillBox(g,x,y,228,76,AppData.ColorWhite);
			TextLayout.Draw(g,eventText_,x,y,228,76,Lib.GetColorOfRGB(30,30,30),6,34);

			GameView.AddTouch(6);
		}

		private void DrawEventUseItem(Graphics g,int x,int y)
		{
			apdat_.DrawChara(g,x + 67,y + 112,38,loopCounter_,28,100);
			apdat_.DrawChara(g,x + 85,y + 112,38,loopCounter_,34,100);
			apdat_.DrawChara(g,x + 144,y + 112,39,loopCounter_,37,100);
			apdat_.DrawChara(g,x + 163,y + 112,39,loopCounter_,38,100);

			// The icon stays in place until frame 15, then eases up by 24 pixels over 20 frames.
			int itemy = Graph.Easing(0,-24,20,frame_ - 15,100);

			// Draws the icon steadily before frame 30, and on even frames only from 30 to 44 so it
			// blinks. From frame 45 the seb animation takes its place.
			if(frame_ < 30 || frame_ < 45 && frame_ % 2 == 0)
			{
				DrawItemIcon(g,item_,x + 100 + 1,y + 63 + itemy,false,false,false,false);
			}

			if(frame_ >= 45)
			{
				apdat_.resCom_.DrawSeb(g,x + 115,y + 63 + itemy,123);
			}

			// The white fade starts at frame 55 and reaches full alpha at frame 75, on the same
			// frame that UpdateEventUseItem pops.
			int value = Graph.Easing(0,255,20,frame_ - 55,100);

			Lib.FillAlpha(g,AppData.ColorWhite,x,y,EventBgWidth,131,value);
		}

		private void InitEventMove()
		{
			int index = array1_[0];
			chara_ = apdat_.characters_[index];
			// Marks the character as a resident as soon as the event starts, before any animation
			// plays. value2_ is passed to DrawHuman and value3_ to DrawChara.
			chara_.isResidents_ = true;
			value2_ = 6;
			value3_ = 126;
			text_ = string.Empty;
		}

		private bool UpdateEventMove()
		{
			int steps = 1;
			if(canvas_.CheckKeyState(CR))
			{
				steps = 4;
			}

			// Each step adds exactly 1 to frame_, so holding CR still passes through every frame
			// number, and each "frame_ ==" branch fires once.
			for(int i = 0;i < steps;i++)
			{
				frame_ ++;
				// Taking the modulo of int.MaxValue resets value4_ to 0 before it can overflow.
				value4_ = (value4_ + 1) % int.MaxValue;

				if(frame_ < 20)
				{
					// Eases the character's x offset from 220 to 147 over the first 20 frames.
					// DrawEventMove uses it for the figure and the speech bubble.
					value1_ = Graph.Easing(220,147,20,frame_,80);
				}
				else if(frame_ == 20)
				{
					value2_ = 2;
				}
				else if(frame_ == 30)
				{
					text_ = "您好";
				}
				else if(frame_ >= 35 && frame_ < 40)
				{
					// Holds value4_ at 0 for frames 35 to 39, so the DrawChara animation driven by
					// it restarts from its first frame.
					value4_ = 0;
				}
				else if(frame_ == 40)
				{
					text_ = string.Empty;
					value3_ = 39;
				}
				else if(frame_ == 45)
				{
					value3_ = 127;
				}
				else if(frame_ == 50)
				{
					value3_ = 38;
				}
				else if(frame_ == 60)
				{
					text_ = "移居了!";
				}
				else if(frame_ == 80)
				{
					value3_ = 43;
				}

				// A CR pulse closes the dialog at any point in the timeline. No frame threshold
				// applies.
				if(canvas_.CheckKeyPulse(CR))
				{
					return Pop();
				}
			}

			return true;
		}

		private void DrawEventMove(Graphics g,int x,int y)
		{
			apdat_.DrawChara(g,x + 52,y + 88,value3_,value4_,28,100);
			apdat_.DrawChara(g,x + 72,y + 88,value3_,value4_,38,100);
			apdat_.DrawChara(g,x + 92,y + 88,value3_,value4_,37,100);

			apdat_.DrawHuman(g,x + value1_,y + 88,value2_,loopCounter_,chara_,100,-1);

			if(text_.Length > 0)
			{
				DrawFukidashi(g,text_,x + value1_,y + 61 + loopCounter_ / 10 % 2,AppData.ColorBlue);
			}
		}

		private void DrawEventMoveText(Graphics g,int x,int y)
		{
			x ++;
			y += 132;

			g.SetColor(255,255,255);
			Lib.FillBox(g,x,y,228,76,-1);
			// Reveals the text from the top by growing the clip height from 0 to 76 over 40
			// frames.
			int value = Graph.Easing(0,76,40,frame_,0);
			g.PushClip(x,y,228,value);
			TextLayout.Draw(g,eventText_,x,y,228,76,Lib.GetColorOfRGB(30,30,30),6,34);
			g.PopClip();

			// Until frame 80, touch 6 is registered. After that, seb 47 is drawn in the text box
			// corner and touch 2 is registered instead.
			if(frame_ < 80)
			{
				GameView.AddTouch(6);
			}
			else
			{
				apdat_.resCom_.DrawSeb(g,x + 214,y + 68,47);
				GameView.AddTouch(2);
			}
		}

		private void DrawBuildTabs(Graphics g,int dx,int dy)
		{
			g.PushFont(10);

			// Draws four tabs spaced 45 pixels apart. The tab whose index equals select_ uses seb
			// frame 0 and black text.
			for(int i = 0;i < 4;i++)
			{
				int x = dx + i * 45;
				int y = dy;

				bool focus = i == select_;

				apdat_.resCom_.DrawSeb(g,x,y,17,focus ? 0 : 1);

				g.SetColor(focus ? AppData.ColorBlack : AppData.ColorWhite);
				g.DrawString(ChipModel.CATEGORY_STR[i],x + 11 * 2,y + 9 + 1,34);

				if(boolArray_[i])
				{
					DrawSeb(g,x,y - 5,3,65);
				}

				// The touch id ORs the tab index into 131072 (bit 17), so the touch handler can
				// recover the tab from the low bits.
				GameView.AddTouch(g,3,x,y,44,19,131072 | i,TouchOption.Create().Margin(0,0,0,0));
			}

			g.PopFont();
		}

		private void DrawBuildListBoxRender(Graphics g,int index,int x,int y)
		{
			DrawBuildBox(g,index,x,y);
		}

		private void DrawBuildBox(Graphics g,int index,int x,int y)
		{
			// aryList_[select_] holds the chip model indices for the current tab, so index is a
			// position in that list and not a model index.
			int imodel = (int) aryList_[select_].ElementAt(index);
			ChipModel model = apdat_.chipModels_[imodel];

			apdat_.resCom_.DrawSeb(g,x,y,18);

			g.ClipRect(x + 2,y + 2,98,53,true);

			int scale = 50;

			if(model.sizeWidth_ == 1 && model.sizeHeight_ == 1)
			{
				scale = 100;
			}

			// For a 1x1 model (scale 100) this is (x+21, y+25). For a larger model (scale 50) it
			// is (x+36, y+40).
			DrawScaledChipModel(g,model,x + 51 - 30 * scale / 100,y + 57 - 29 * scale / 100 - 3,scale);

			g.PopClip();

			if(model.new_)
			{
				apdat_.resCom_.DrawSeb(g,x + 1,y + 2,65);
			}

			// Models with infinite stock show no count.
			if(!model.IsInifinity())
			{
				apdat_.DrawNumImage(g,"×" + model.GetBuildStock(),78,x + 100,y + 3,4,false,100);
			}

			if(bool1_)
			{
				g.PushFont(10);
				g.SetColor(AppData.ColorWhite);

				if(model.addNumLevelInterval_ > 0)
				{
					g.DrawStringBold(LT("城镇Lv<0>1个",model.addNumLevelInterval_),
						x + 3,y + 4,Color(87,87,87,255));
				}

				if(model.attribute_ != 0)
				{
					DrawAttributeIcon(g,model.attribute_,x + 1,y + 31);

					string str = AppData.AttributeStrs[model.attribute_];
					g.DrawStringBold(LT("<0>系",str),
						x + 103 * 1 - 85,y + 34,Color(87,87,87,255));
				}

				g.PopFont();
			}

			// The name is drawn only on the selected box, and only while marker 11 with id
			// 786432|index is active.
			if(index == select2_)
			{
				if(GameView.CheckMarker(11,786432|index))
				{
					g.SetColor(AppData.ColorWhite);
					g.DrawStringBold(model.name_,x + 51,y + 32,AppData.ColorBlack,2);
				}
			}

			{
				int price = model.GetPrice();
				int numSeb = GetPriceSeb(price,1);
				// The total width includes 17 pixels for seb 34. The icon is drawn at the left
				// edge and the number right-aligned at the right edge, so the pair is centred on
				// x+51.
				int numWidth = 17 + apdat_.GetNumImageWidth(price,numSeb,100);

				apdat_.resCom_.DrawSeb(g,x + 51 - numWidth / 2,y + 45,34);
				apdat_.DrawNumImage(g,Comma(price),numSeb,x + 51 + numWidth / 2,y + 47,4,false,100);

				// Dims the box when the player cannot pay the price, or when a stock-limited model
				// has none left.
				if(!apdat_.CheckMoney(price) || (!model.IsInifinity() && model.GetBuildStock() <= 0))
				{
					Lib.FillAlpha(g,Lib.BLACK,x,y,BUILD_BUTTON_WIDTH,57,64);
				}
			}
		}

		private void DrawItemShopBox(Graphics g,ItemData item,int x,int y)
		{
			Lib.FillBox(g,x,y,ItemShopBoxWidth,34,new int[]{
				Lib.GetColorOfRGB(129,191,185),
				Lib.GetColorOfRGB(193,245,241),
			});

			DrawItemIcon(g,item,x + 2 - 1,y + (2 - 1),true,false,true,true);

			g.PushFont(10);
			g.SetColor(66,66,66);
			g.DrawString(item.name_,x + 35,y + 4);
			g.PopFont();

			apdat_.resCom_.DrawSeb(g,x + 35,y + 18,100,item.dayOfWeek_);

			// The price is shown in NUM_COLOR_SHORT when CheckPoint fails for it.
			int priceColor = apdat_.CheckPoint(item.GetPrice()) ? NUM_COLOR_ENOUGH : NUM_COLOR_SHORT;

			// DrawNumImage returns the drawn width. The icon is placed 3 pixels to the left of the
			// number's left end.
			int swidth = apdat_.DrawNumImage(g,Comma(item.GetPrice()),priceColor,x + 104,y + 21,4,false,100);

			apdat_.resCom_.DrawSebAnchor(g,x + 104 - swidth - 3,y + 18,50,4);
		}

		private void DrawItemExpainBox(Graphics g,int x,int y,ItemData item)
		{
			Lib.FillBox(g,x,y,217,40,new int[]{
				Color(157,157,157,255),AppData.ColorWhite,
			});

			g.PushFont(10);
			g.SetColor(90,90,90);
			g.DrawString(item.explain_,x + 108,y + 20,34);
			g.PopFont();
		}

		private void DrawCoinShopBox(Graphics g,ItemData item,int x,int y)
		{
			Lib.FillBox(g,x,y,CoinShopBoxWidth,CoinShopBoxHeight,new int[]{
				Lib.GetColorOfRGB(245,245,245),
				Lib.GetColorOfRGB(187,187,187),
			});

			// category_ 1 draws a coin stack with its amount and a trailing seb 53. category_ 2
			// draws the name as text split on "<br>".
			if(item.category_ == 1)
			{
				DrawCoinOnStand(g,x + 55,y + 19);

				int numWidth2 = apdat_.GetNumImageWidth(item.num_,52,100) + 1 + 12;

				apdat_.DrawNumImage(g,item.num_,52,x + 55 - numWidth2 / 2 + 1,y + 14,1,false,100);
				apdat_.resCom_.DrawSebAnchor(g,x + 55 + numWidth2 / 2 + 1,y + 14,53,4);
			}
			else if(item.category_ == 2)
			{
				string[] strs = StringUtil.Split(item.name_,"<br>");

				// Line height is taken from the current font plus 3, before PushFont(9). Example:
				// 2 lines at height 15 give strHeight 27, and the block starts at
				// (CoinShopBoxHeight - 27) / 2 - 2.
				int fontHeight = g.GetFont().GetHeight() + 3;
				int strHeight = strs.Length * fontHeight - 3;

				g.PushFont(9);
				g.SetColor(255,255,255);

				for(int i = 0;i < strs.Length;i++)
				{
					g.DrawStringBold(
						strs[i],
						x + 55,y + (CoinShopBoxHeight - strHeight) / 2 + i * fontHeight - 2,
						Lib.GetColorOfRGB(45,45,45),34
					);
				}

				g.PopFont();
			}

			Lib.FillBox(g,x + 1,y + 44,108,20,Lib.GetColorOfRGB(143,143,143));

			// currency_ picks the price label: 1 shows the coin cost from GetCoinPrice, 2 the
			// store price, 3 "免费" while ads are not enabled, 4 "免费" until HasReviewedCoinGotten is
			// true.
			if(item.currency_ == 1)
			{
				int costNum = apdat_.GetCoinPrice(item.num_);
				int numSeb = GetPriceSeb(costNum,1);
				int numWidth = 15 + apdat_.GetNumImageWidth(costNum,numSeb,100);

				apdat_.resCom_.DrawSeb(g,x + (CoinShopBoxWidth - numWidth) / 2,y + 47,34);
				apdat_.DrawNumImage(g,Comma(costNum),numSeb,x + (CoinShopBoxWidth + numWidth) / 2 + 1,y + 49,4,false,100);
			}
			else if(item.currency_ == 2)
			{
				// The billing key is built from the item's price. When the store returns an empty
				// price string, "￥---" is shown instead.
				BillingItem billItem = MyBilling.GetInstance().GetItem("item_" + item.GetPrice() + "_case0");

				string str = billItem.GetPrice();
				str = str.Length > 0 ? str : "￥---";
				g.SetColor(AppData.ColorWhite);
				g.DrawString(str,x + 55,y + 53,34);
			}
			else if(item.currency_ == 3)
			{
				if(!apdat_.IsAdEnabled())
				{
					g.SetColor(255,255,255);
					g.DrawString("免费",x + 55,y + 53,34);
				}
			}
			else if(item.currency_ == 4)
			{
				if(!apdat_.HasReviewedCoinGotten())
				{
					g.SetColor(255,255,255);
					g.DrawString("免费",x + 55,y + 53,34);
				}
			}

			if(item.currency_ == 3)
			{
				if(apdat_.IsAdEnabled())
				{
					Lib.FillAlpha(g,Lib.BLACK,x + 1,y + 1,108,63);

					// Splits the remaining ad wait into zero-padded parts. Example: 5,025,000 ms
					// gives 1 h, 23 min, 45 s, shown as "01", "23", "45" and passed tab-joined to
					// LT.
					long timeMillis = AppData.AD_TIME_MILLIS - apdat_.GetAdElapsedTimeMillis();
					int timeHour = (int) (timeMillis / 1000 / 60 / 60);
					int timeMinute = (int) (timeMillis / 1000 / 60 % 60);
					int timeSecond = (int) (timeMillis / 1000 % 60);
					string timeHourStr = StringUtil.FormatString(string.Empty + timeHour,2,'0');
					string timeMinuteStr = StringUtil.FormatString(string.Empty + timeMinute,2,'0');
					string timeSecondStr = StringUtil.FormatString(string.Empty + timeSecond,2,'0');

					g.PushFont(10);
					g.SetColor(255,255,255);
					g.DrawString(LT("剩余 <0>时间<1>分<2>秒",timeHourStr + "\t" + timeMinuteStr + "\t" + timeSecondStr),x + 55,y + 54,34);
					g.PopFont();
				}
			}
			else if(item.currency_ == 4)
			{
				if(apdat_.IsReviewed())
				{
					Lib.FillAlpha(g,Lib.BLACK,x + 1,y + 1,108,63);

					g.PushFont(10);
					g.SetColor(255,255,255);
					g.DrawString("非常感谢",x + 55,y + 54,34);
					g.PopFont();
				}
			}

			if(item.category_ == 1)
			{
				if(apdat_.IsCostSale(3))
				{
					DrawSeb(g,x,y,3,107);
				}
			}

			return ;
		}

		private void DrawCoinOnStand(Graphics g,int x,int y)
		{
			apdat_.resCom_.DrawSebAnchor(g,x,y + 25,51,66);
			apdat_.resCom_.DrawSeb(g,x,y,46);
		}

		private void UpdateBuildInfoCombinationStrs()
		{
			// ary1_ is replaced even when building_ is null, so the list is shown empty rather
			// than left stale. Each row is {mark, source, parameter name, value}, matching the
			// four columns in DrawBuildInfoListBox.
			ary1_ = new Vector();

			if(building_ == null)
			{
				return ;
			}

			foreach(int[] wk in building_.affinityList_)
			{
				int index = wk[0];
				int value = wk[1];

				AffinityData data = apdat_.affinityData_[index];

				// Rows with effect type 5 and parameter slot 5 are shown only for rented
				// buildings. The same rule holds in every section below.
				if(data.effectType_ == 5 && !building_.IsRent())
				{
					continue;
				}

				ary1_.Add(new string[]{
					AffinityData.GetMark(data),
					AffinityData.GetModelName(data),
					AffinityData.GetEffect(data),
					AffinityData.GetValueStr(data,value),
				});
			}

			foreach(int imodel in building_.aroundParamUpChips_)
			{
				ChipModel model = apdat_.chipModels_[imodel];

				for(int k = 0;k < 6;k++)
				{
					if(k == 5 && !building_.IsRent())
					{
						continue;
					}

					int param = model.aroundParams_[k];

					if(param <= 0) continue;

					ary1_.Add(new string[]{
						"○",
						model.name_,ChipModel.PARAM_NAMES[k],
						"+" + param + "%",
					});
				}
			}

			// Check(1) adds a -90% row for each parameter except 3 and 4. Check(2) adds a -30% row
			// for each parameter except 1 and 4.
			if(building_.Check(1))
			{
				for(int l = 0;l < 6;l++)
				{
					if(l == 3 || l == 4)
					{
						continue;
					}

					if(l == 5 && !building_.IsRent())
					{
						continue;
					}

					ary1_.Add(new string[]{
						"×",
						"难过街",ChipModel.PARAM_NAMES[l],
						"-" + 90 + "%",
					});
				}
			}

			if(building_.Check(2))
			{
				for(int l = 0;l < 6;l++)
				{
					if(l == 1 || l == 4)
					{
						continue;
					}

					if(l == 5 && !building_.IsRent())
					{
						continue;
					}

					ary1_.Add(new string[]{
						"×",
						building_.model_.goodLocation_ == 0 ? "站点相性" : "候车厅相性",
						ChipModel.PARAM_NAMES[l],"-" + 30 + "%",
					});
				}
			}

			if(building_.GetSeasonBonus() > 0)
			{
				ary1_.Add(new string[]{
					"○","季节奖励",ChipModel.PARAM_NAMES[0],
					"+" + building_.GetSeasonBonus(),
				});
			}

			for(var i = 0;i < 6;i++)
			{
				int param = building_.GetTradersParam(i);

				if(param == 0) continue;

				ary1_.Add(new string[]{
					"○","业者奖励",ChipModel.PARAM_NAMES[i],
					"+" + LT(ChipModel.PARAM_RATE_FORMATS[i],param),
				});
			}

			{
				// This row leaves the mark and parameter columns empty, and puts the map name and
				// attribute text in the source column.
				int param = building_.GetMapAttributeValue();

				if(param > 0)
				{
					ary1_.Add(new string[]{
						string.Empty,LT("<0>の<1>值",apdat_.map_.GetMapData().name_ + "\t" + AppData.AttributeStrs[building_.model_.attribute_]),string.Empty,
						"+" + param,
					});
				}
			}
		}

		private void UpdateBuildInfoEquipmentParamStrs()
		{
			ary2_ = new Vector();

			if(building_ == null)
			{
				return ;
			}

			// Equipment parameter slots 0, 1, 2 and 5 map to quality, stock, charge and rent. Each
			// row is added only if the bonus is positive, and stock, charge and rent also need the
			// building itself to have a positive value for that field.
			int quality = building_.GetEquipmentParam(0);
			int stock = building_.GetEquipmentParam(1);
			int charge = building_.GetEquipmentParam(2);
			int rent = building_.GetEquipmentParam(5);

			if(quality > 0)
			{
				ary2_.Add(new string[]{
					"品质",
					LT("+<0>%",quality),
				});
			}

			if(stock > 0 && building_.GetStockMax() > 0)
			{
				ary2_.Add(new string[]{
					"库存",
					LT("+<0>",stock),
				});
			}

			if(charge > 0 && building_.GetCharge() > 0)
			{
				ary2_.Add(new string[]{
					"使用",
					LT("+<0>%",charge),
				});
			}

			if(rent > 0 && building_.GetRent() > 0)
			{
				ary2_.Add(new string[]{
					"租金",
					LT("+<0>%",rent),
				});
			}

			return ;
		}

		/// <summary>
		/// Builds two-column rows from the item's own bonuses. It returns an empty list when no
		/// building is selected, even though the values come from item.
		/// </summary>
		private void UpdateItemParamStrs(ItemData item)
		{
			ary3_ = new Vector();

			if(building_ == null)
			{
				return ;
			}

			int quality = item.paramQualityRate_;
			int stock = item.paramStock_;
			int charge = item.paramChargeRate_;
			int rent = item.paramRentRate_;

			if(quality > 0)
			{
				ary3_.Add(new string[]{
					ChipModel.PARAM_NAMES[0],
					LT("+<0>%",quality),
				});
			}

			if(stock > 0)
			{
				ary3_.Add(new string[]{
					ChipModel.PARAM_NAMES[1],
					LT("+<0>",stock),
				});
			}

			if(charge > 0)
			{
				ary3_.Add(new string[]{
					ChipModel.PARAM_NAMES[2],
					LT("+<0>%",charge),
				});
			}

			if(rent > 0)
			{
				ary3_.Add(new string[]{
					ChipModel.PARAM_NAMES[5],
					LT("+<0>%",rent),
				});
			}

		}

		/// <summary>
		/// Draws max stars at a spacing of 11 + padding pixels. The first rank use frame 0 and the
		/// rest frame 1. Example: rank 2, max 5 gives two frame-0 stars, then three frame-1 stars.
		/// </summary>
		private void DrawRankStars(Graphics g,int x,int y,int rank,int max,int padding = 0)
		{
			for(int i = 0;i < max;i++)
			{
				apdat_.resCom_.DrawSeb(g,
					x + i * (11 + padding),y,
					79,i < rank ? 0 : 1
				);
			}

			return ;
		}

		private void DrawBuildInfoListBox(Graphics g,int index,int x,int y)
		{
			// Expects the four-column rows built by UpdateBuildInfoCombinationStrs. The value
			// column is drawn with anchor 4 at x+188.
			string[] s = ary1_.ElementAt(index) as string[];

			g.SetColor(50,50,50);
			g.DrawString(s[0],x,y);
			g.DrawString(s[1],x + 16,y);
			g.SetColor(24,80,243);
			g.DrawString(s[2],x + 48 * 3 - 32,y);
			g.SetColor(50,50,50);
			g.DrawString(s[3],x + 188,y,4);
		}
	}
}
