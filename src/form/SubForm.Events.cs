/*
 * Render, init and update handlers for SubForm's event and dialog screens: ranking reward, the
 * speed-mode purchase prompt, and event popups for new customer, present, removal request,
 * research complete, opening, building level-up, ranking achievement, new building and new train.
 * Init methods read the event's parameters from array1_ into chara_, chipModel_, carModel_,
 * mapData_, gameObjects_ or ary1_, and the Draw methods read those fields every frame. Update
 * methods advance frame_ and call Pop to close the screen. Several screens share one reveal
 * pattern: frame_ climbs to 40, and four times as fast while CR is held. The clip on the text
 * panel follows frame_. A CR pulse closes the screen only after frame_ has reached its cap.
 */
namespace form {

  using System;

  using java.util;

  using kairo.unity.graph;
  using kairo.unity.m3d4.util3d;
  using kairo.unity.surface;
  using kairo.unity.ui;
  using kairo.unity.util;

  using data;
  using ext.util;
  using game;
  using main;

  using surface;
  using system.billing;

  public partial class SubForm : MyFormBase {

    //----
    // ランキング報酬画面
    //----

    private void DialogRankingBonusRender(Graphics g, int x, int y) {
      // text_ is overwritten with arg_ substituted in, then split on tabs. The first part is the
      // title and the second the reward, so the result must contain a tab or parts[1] throws.
      text_ = LT(text_, (string)arg_);
      string[] parts = StringUtil.Split(text_, "\t");
      string title = parts[0];
      string reward = parts[1];
      ext.util.Lib.FillBox(g, x + 32, y + 11, 150, 23, new int[]{
        Color(187, 238, 108, 255),
        Color(0xd5, 0xf5, 0xa5, 255)});
      // Anchor 34 centres the title in its 150x23 band; the reward line below uses the same band
      // size.
      DrawStringBold(g, title, x + 32, y + 11, 150, 23, AppData.ColorWhite, 34, Color(62, 92, 64, 255));
      ext.util.Lib.FillBox(g, x + 32, y + 36, 150, 23, new int[]{
        Color(0xc7, 0xc7, 0xc7, 255),
        Color(219, 219, 0xdf, 255)});
      DrawString(g, reward, x + 32, y + 36, 150, 23, 34, Color(80, 80, 80, 255));
      // Two characters stand at either side of the bands, at x+15 and x+197, and are drawn with
      // different anchor values.
      apdat_.DrawChara(g, x + 15, y + 71, 0x29, loopCounter_, 34, 100);
      apdat_.DrawChara(g, x + 197, y + 71, 0x29, loopCounter_, 28, 100);
    }

    // ----
    // ダイヤログ : 時短モード
    // ----

    private void DialogHighSpeedModeRender(Graphics g, int x, int y) {
      // The price text comes from billing item 1. An empty price is replaced by a placeholder so
      // that the line is never blank.
      BillingItem billingItem = MyBilling.GetInstance().GetItem(1);
      string price = billingItem.GetPrice();
      if (price.Length == 0 || price.Equals(string.Empty)) {
        price = "￥---";
      }
      g.SetColor(AppData.ColorBlack);
      ext.util.Lib.DrawString2(g, LT("", price), x, y + 12, 214, 75, 2, 10);
      g.PushFont(7);
      g.SetColor(AppData.ColorGray);
      g.DrawString("※部分机种无法进入高速模式", x + 107, y + 56, 2);
      g.PopFont();
      // frame_ is passed in so the side characters animate with this screen.
      DrawSideCharas(g, x + 107, y + 67 + 4, 176, 37, frame_, 34);
    }

    // ----
    // イベント表示 : Normal
    // ----

    private void InitEventNormal() {
    }

    /// <summary>
    /// Shared reveal-then-close loop; UpdateEventNewBuilding and UpdateEventNewTrain use the same
    /// steps.
    /// </summary>
    private bool UpdateEventNormal() {
      // Animates seb 47 once per update, whatever the step count. That seb is the indicator
      // DrawEventText shows after the reveal.
      apdat_.resCom_.seb[47].Frame();
      int steps = 1;
      // Holding CR runs four increments per update, so the 40-frame reveal takes 10 updates.
      if (canvas_.CheckKeyState(CR)) {
        steps = 4;
      }
      for (int i = 0; i < steps; i++) {
        frame_ = frame_ + 1;
        // frame_ is capped at 40, and the CR pulse is checked only after the cap is hit, so a
        // press during the reveal does not close the screen. For example, from 38 with four steps:
        // 39, 40, then 41 is clamped to 40 and the pulse is checked.
        if (frame_ > 40) {
          frame_ = 40;
          if (canvas_.CheckKeyPulse(CR)) {
            return Pop();
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Text panel in the lower part of the event window, 228x76 at y+132.
    /// </summary>
    private void DrawEventText(Graphics g, int x, int y) {
      x = x + 1;
      y = y + 132;
      g.SetColor(255, 255, 255);
      ext.util.Lib.FillBox(g, x, y, 228, 76, -1);
      // The clip height comes from Easing between 0 and 76 over 40 frames, so the text is
      // uncovered top to bottom as frame_ climbs.
      int clipHeight = kairo.unity.graph.Graph.Easing(0, 76, 40, frame_);
      g.PushClip(x, y, 228, clipHeight);
      TextLayout.Draw(g, eventText_, x, y, 228, 76, ext.util.Lib.GetColorOfRGB(30, 30, 30), 6, 34);
      g.PopClip();
      // While the reveal runs, touch mode 6 is registered. After it ends, the seb 47 indicator is
      // drawn and mode 2 is registered.
      if (frame_ < 40) {
        GameView.AddTouch(6);
        return;
      }
      apdat_.resCom_.DrawSeb(g, x + 214, y + 68, 47);
      GameView.AddTouch(2);
    }

    // ----
    // イベント表示 : 笑顔
    // ----

    private void DrawEventHappy(Graphics g, int x, int y) {
      // A mirrored pair at x+50 and x+180, using frames 0 and 1 of seb 0.
      resEvent_.DrawSeb(g, x + 50, y + 130, 0, 0);
      resEvent_.DrawSeb(g, x + 230 - 50, y + 130, 0, 1);
    }

    // ----
    // イベント表示 : 悲しい顔
    // ----

    private void DrawEventSad(Graphics g, int x, int y) {
      // Four characters 45 px apart, each with a different anchor value. FillAlpha is drawn
      // afterwards, so its overlay covers them too.
      apdat_.DrawChara(g, x + 45, y + 88, 91, 0, 28, 100);
      apdat_.DrawChara(g, x + 90, y + 88, 91, 0, 34, 100);
      apdat_.DrawChara(g, x + 135, y + 88, 91, 0, 37, 100);
      apdat_.DrawChara(g, x + 180, y + 88, 91, 0, 38, 100);
      ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, x , y , EventBgWidth, EventBgHeight);
    }

    // ----
    // イベント表示 : 新人
    // ----

    private void InitEventNewCustomer() {
      // array1_[0] is an index into characters_.
      chara_ = apdat_.characters_[array1_[0]];
    }

    private void DrawEventNewCustomer(Graphics g, int x, int y) {
      resEvent_.DrawSeb(g, x + 115, y + 9, 4);
      apdat_.DrawHuman(g, x + 115, y + 9 + 50, 6, loopCounter_, chara_, 100);
      apdat_.DrawChara(g, x + 35, y + 126, 0x29, loopCounter_, 34, 200);
      apdat_.DrawChara(g, (x + 230) - 35, y + 126, 0x29, loopCounter_, 28, 200);
    }

    // ----
    // イベント表示 : プレゼント
    // ----

    private void InitEventPresent() {
      chara_ = apdat_.characters_[array1_[0]];
    }

    private void DrawEventPresent(Graphics g, int x, int y) {
      apdat_.resGame_.DrawSeb(g, x + 115, y + 35, 8);
      resEvent_.DrawSeb(g, x + 115, y + 0, 6);
      apdat_.DrawChara(g, x + 45, y + 116, 0x2b, loopCounter_, 28, 100);
      apdat_.DrawChara(g, x + 90, y + 116, 0x26, loopCounter_, 37, 100);
      apdat_.DrawHuman(g, x + 133, y + 116, 2, loopCounter_, chara_,100);
      apdat_.DrawFukidashi(g, "感谢您一如", ext.util.Lib.GetColorOfRGB(0x2c, 0x18, 15), x + 71, y + 68, 0x58, 20, 0x37, 34, false, 0);
    }

    // ----
    // イベント表示 : 除去依頼
    // ----

    private void InitEventRemovalRequest() {
      // Soft label 3 is the one UpdateEventRemovalNormal checks in order to close.
      base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);
    }

    private bool UpdateEventRemovalNormal() {
      // A new random chip model is chosen on every update, so the model drawn in the window
      // changes from frame to frame.
      chipModel_ = apdat_.chipModels_[ext.util.Lib.Random(apdat_.chipModels_.Length)];
      if (canvas_.CheckKeyPulse(CR)) {
        // Pays RemovalRequestCost in currency 1. Pop runs from the PayCost callback, and this
        // update returns true meanwhile.
        apdat_.PayCost((int)RemovalRequestCost, 1, delegate (bool paid) {
          Pop();
        });
        return true;
      }
      // Soft label 3 closes the screen without paying.
      if (apdat_.IsPushSoftLabel(3)) {
        return Pop();
      }
      return true;
    }

    private void DrawEventRemovalRequest(Graphics g, int x, int y) {
      resEvent_.DrawSeb(g, x + 115, y + 9, 4);
      if (chipModel_ != null) {
        // The model is drawn at scale 50 inside a 64x64 clip under the event frame.
        g.ClipRect(x + 115 - 32 + 3, 9 + 3 + y, 64, 64, true);
        DrawScaledChipModel(g, chipModel_, (x + 115) - 15, ((9 + 3) + y + 64) - 15 - 1, 50);
        g.PopClip();
      }
      apdat_.resBody_.DrawSeb(g, x + 199, y + 117, 6, loopCounter_);
      apdat_.DrawFukidashi(g, "既往支持", ext.util.Lib.GetColorOfRGB(0x2c, 0x18, 15), ((x + 199) - 28), ((y + 117) - 30) - 16, 50, 20, 20, 34, false, 0);
      int posX = x + 23;
      int posY = y + 7 + 120 + 32;
      // Only a 30x17 window above posY shows the character.
      g.PushClip(posX - 15, posY - 27, 30, 17);
      apdat_.DrawChara(g, posX, posY, 0x26, 0, 28, 100);
      g.PopClip();
      string s = "费用" + ": " + Comma(RemovalRequestCost);
      Font font = g.GetFont();
      int width = font.StringWidth(s);
      g.SetColor(45, 45, 45);
      posX = x + 115;
      posY = y + 134;
      // Anchor 2 centres the cost line on x+115, the middle of the 230-wide window.
      g.DrawString(s, posX, posY, 2);
      posX = x + 1;
      posY = y + 151;
      ext.util.Lib.FillBox(g, posX, posY, 228, 57, ext.util.Lib.GetColorOfRGB(0xed, 0xed, 0xed));
      g.SetColor(45, 45, 45);
      g.DrawString("放弃委托", posX + 114, posY + 8, 2);
      int buttonX = posX + 114 - 47;
      int buttonY = posY + 29;
      DrawButton(g, "決定", buttonX, buttonY, 94, 0, 0, null);
      // The touch area covers the same 94x24 rectangle as the button drawn above it.
      GameView.AddTouch(g, 3, buttonX, buttonY, 94, 24, 131072);
    }

    // ----
    // 研究完了
    // ----

    private bool UpdateEventResearchComplete() {
      // Two phases are kept in array1_[0]: 0 is the announcement and 1 the result. array1_[1]
      // chooses the result: 0 is chip model 172 and 1 is the item grid.
      apdat_.resCom_.seb[47].Frame();
      int steps = 1;
      if (canvas_.CheckKeyState(CR)) {
        steps = 4;
      }
      for (int i = 0; i < steps; i++) {
        if (array1_[0] == 0) {
          frame_ = frame_ + 1;
          if (frame_ > 40) {
            frame_ = 40;
            if (canvas_.CheckKeyPulse(CR)) {
              // Moving to phase 1 resets frame_ to 0 and replaces eventText_, and the early return
              // restarts the text reveal for the result.
              frame_ = 0;
              if (array1_[1] == 0) {
                eventText_ = LT("新的设备「<0>」发现!", "拉面屋");
              } else if (array1_[1] == 1) {
                eventText_ = LT("", 10L);
              }
              array1_[0] = 1;
              return true;
            }
            continue;
          }

        } else if (array1_[0] == 1) {
          frame_ = frame_ + 1;
          if (frame_ > 40) {
            frame_ = 40;
            if (canvas_.CheckKeyPulse(CR)) {
              return Pop();
            }
          }
        }
      }
      return true;
    }

    private void DrawEventResearchCompelte(Graphics g, int x, int y) {
      if (array1_[0] == 0) {
        resEvent_.DrawSeb(g, x + 115, y + 9, 4);
        apdat_.DrawChara(g, x + 115, y + 9 + 51, 0x26, loopCounter_, 34, 100);
        // loopCounter_/10%2 moves the bubble by 1 px every 10 counts, making it bob.
        apdat_.DrawFukidashi(g, "成功做到了", AppData.ColorBlack, (x + 115) - 40, (((9 + y) + 5) + loopCounter_ / 10 % 2), 0x52, 0x15, 0x31, 34, true, 0);
        apdat_.DrawChara(g, x + 35, y + 126, 0x29, loopCounter_, 34, 200);
        apdat_.DrawChara(g, (x + 230) - 35, y + 126, 0x29, loopCounter_, 28, 200);
        return;
      }
      if (array1_[0] == 1) {
        if (array1_[1] == 0) {
          resEvent_.DrawSeb(g, x + 115, y + 9, 4);
          chipModel_ = apdat_.chipModels_[172];
          int scale = 100;
          // Models wider or taller than one chip are drawn at half scale, and the offsets scale
          // with them. At 100 the offsets are -30 and -29; at 50 they are -15 and -14.
          if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1) {
            scale = 50;
          }
          g.ClipRect(x + 115 - 32, 9 + 3 + y, 64, 64, true);
          DrawScaledChipModel(g, chipModel_, (x + 115) - 15*2*scale/100, ((9 + 3) + y + 64) - 29*scale/100, scale);
          g.PopClip();
          apdat_.DrawFukidashi(g, "新发现", AppData.ColorBlack, (x + 115) - 40, (((9 + y) + 5) - 13) + loopCounter_ / 10 % 2, 0x52, 0x15, 0x31, 34, true, 0);
          apdat_.DrawChara(g, x + 35, y + 126, 0x29, loopCounter_, 34, 200);
          apdat_.DrawChara(g, (x + 230) - 35, y + 126, 0x29, loopCounter_, 28, 200);
          return;
        }
        if (array1_[1] == 1) {
          // Ten item icons in two rows of five, 33 px apart across and 35 px (0x23) down, using
          // itemData_ 0 to 9.
          for (int k = 0; k < 10; k++) {
            int iconX = (x + 35) + ((k % 5) * 33);
            int iconY = y + (27 + ((k / 5) * 0x23));
            DrawItemIcon(g, apdat_.itemData_[k], iconX, iconY, false, true, false, true);
          }
        }
      }
    }

    // ----
    // オープニング
    // ----

    private void InitEventOpening() {
      // Positions and speeds are fixed-point, with 0x1000 per pixel, as the /0x1000 in update and
      // draw shows. y starts near -163840/4096 = -40 px, above the top of the screen.
      gameObjects_ = new GameObject[128];
      for (int i = 0; i < gameObjects_.Length; i++) {
        gameObjects_[i] = new GameObject();
        GameObject piece = gameObjects_[i];
        piece.x_ = AppData.Random(1064960) - 40960;
        piece.y_ = AppData.Random(30) - 163840;
        piece.speed_ = AppData.Random(24576) + 4096;
        piece.sebLine_ = AppData.Random(5);
        piece.sebFrame_ = AppData.Random(resEvent_.seb[3].GetMaxFrame());
      }
    }

    private bool UpdateEventOpening() {
      int gameHeight = view_.GetGameHeight();
      for (int i = 0; i < gameObjects_.Length; i++) {
        GameObject piece = gameObjects_[i];
        // Only pieces not yet below the game height move. A piece that passes the bottom stops
        // moving and is no longer drawn.
        if ((piece.y_ / 0x1000) <= gameHeight) {
          float sin = FastMath.Sin(piece.sebFrame_ * 8 * 2);
          // The fall step is speed times sin squared of the animation phase, so each piece speeds
          // up and slows down in waves.
          piece.y_ += (int)((piece.speed_ * sin) * sin);
          // The frame advances by the speed in whole pixels halved, plus 1. For example, speed
          // 20480 (5 px) advances 5/2+1=3 frames.
          piece.sebFrame_ += (piece.speed_ / 0x1000) / 2 + 1;
          int lastFrame = resEvent_.seb[3].GetMaxFrame() - 1;
          if (piece.sebFrame_ > lastFrame) {
            // The wrap subtracts lastFrame instead of resetting to zero. With a max frame count of
            // 10, lastFrame is 9, and frame 11 becomes 2.
            piece.sebFrame_ -= lastFrame;
          }
        }
      }
      if (canvas_.CheckKeyPulse(CR)) {
        return Pop();
      }
      return true;
    }

    private void DrawEventOpening(Graphics g, int x, int y) {
      // Ends the window and pushes an origin at 0,0 so that the opening draws across the whole
      // game area. PopOrigin at the end restores the origin.
      view_.EndWindow();
      g.PushOrigin(0, 0, false);
      int gameWidth = view_.GetGameWidth();
      int gameHeight = view_.GetGameHeight();
      g.SetColor(127, 0xd5, 0xff);
      // The sky fill leaves the bottom 80 px, where seb 11 is anchored to gameHeight with 0x40,
      // the BOTTOM bit.
      g.FillRect(x, y, gameWidth, gameHeight - 80);
      resEvent_.DrawSebAnchor(g, x, gameHeight, 11, 0x40);
      int titleX = x + 24;
      int titleY = y + 0x13;
      resEvent_.DrawSeb(g, titleX, titleY, 10);
      g.SetColor(0x75, 0x52, 0x73);
      g.DrawString(eventText_, titleX + 97, titleY + 0x15, 0x22);
      apdat_.DrawChara(g, x + 100, gameHeight - 67, 0x2b, loopCounter_, 28, 100);
      apdat_.DrawChara(g, x + 0x7b, gameHeight - 67, 0x26, loopCounter_, 0x25, 100);
      apdat_.DrawChara(g, x + 0x92, gameHeight - 67, 0x26, loopCounter_, 0x26, 100);
      for (int i = 0; i < 4; i++) {
        apdat_.DrawChara(g, (x + 11) + (i * 0x11), gameHeight - 56, 0x2b, loopCounter_ + ((i % 2) * 10), 34, 100);
        apdat_.DrawChara(g, (x + 0xb2) + (i * 0x11), gameHeight - 56, 0x2c, loopCounter_ + ((i % 2) * 10), 34, 100);
      }
      resEvent_.DrawSeb(g, x + (gameWidth / 2), gameHeight - 0x41, 9);
      for (int j = 0; j < gameObjects_.Length; j++) {
        GameObject piece = gameObjects_[j];
        if ((piece.y_ / 0x1000) <= gameHeight) {
          float sin = FastMath.Sin(piece.sebFrame_ * 8 * 2);
          float cos = FastMath.Cos(piece.sebFrame_ * 8 * 2);
          // Horizontal sway is -cos times ((4 - speed in px) + 1) * 5. Speed 1 px gives an
          // amplitude of 20 and speed 4 px gives 5.
          int pieceX = (piece.x_ / 0x1000) + (int)(-cos * (((4 - (piece.speed_ / 0x1000)) + 1) * 5));
          int pieceY = (piece.y_ / 0x1000) + (int)((sin * sin) * 5f);
          ext.util.Lib.DrawSebLine(g, resEvent_, pieceX, pieceY, 3, piece.sebFrame_, piece.sebLine_);
        }
      }
      GameView.AddTouch(2);
      g.PopOrigin();
    }

    // ----
    // 建築レベル増加
    // ----

    private void InitEventBuildingLevelUp() {
      // array1_[0] is the chip model index. Rows are built for parameters 0 to 5, and parameter 2
      // is included only when rewardType_ is 1.
      int modelIndex = array1_[0];
      ChipModel model = apdat_.chipModels_[modelIndex];
      ary1_ = new Vector();
      for (int i = 0; i < 6; i++) {
        if (i != 2 || model.rewardType_ == 1) {
          // Compares against level_-1, so model.level_ must already be the new level when this
          // runs.
          int prevValue = model.GetParam(i, model.level_ - 1);
          int newValue = model.GetParam(i);
          int increase = newValue - prevValue;
          // Only parameters that rose get a row of name, new value, unit and "+increase". For
          // example, 120 rising to 150 stores "+30".
          if (increase > 0) {
            ary1_.Add(new string[] { ChipModel.PARAM_NAMES[i], Comma(newValue), ChipModel.PARAM_UNITS[i], "+" + increase });
          }
        }
      }
    }

    private void DrawEventBuildingLevelUp(Graphics g, int x, int y) {
      resEvent_.DrawSeb(g, x + 115, y + 9, 4);
      int modelIndex = array1_[0];
      chipModel_ = apdat_.chipModels_[modelIndex];
      int scale = 100;
      if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1) {
        scale = 50;
      }
      g.ClipRect(x + 115 - 32, 9 + 3 + y, 64, 64, true);
      // Same half-scale rule for large models as in the research-complete screen.
      DrawScaledChipModel(g, chipModel_, (x + 115) - 15*2*scale/100, ((9 + 3) + y + 64) - 29*scale/100, scale);
      g.PopClip();
      apdat_.resCom_.DrawSebAnchor(g, x + 115, 2 + y-4, 87, 2);
      int levelX = x + 75;
      int levelY = y + 83;
      ext.util.Lib.FillBox(g, levelX, levelY, 80, 20, new int[] { Color(55, 0x56, 15, 255), Color(0xb6, 0xe8, 120, 255), Color(0x8a, 0xc6, 88, 255) });
      g.SetColor(AppData.ColorBlack);
      g.DrawString(LT("Lv<0>", chipModel_.level_), levelX + 40, levelY + 10, 34);
      int levelTermChara = chipModel_.levelTermChara_;
      apdat_.DrawHuman(g, x + 27, y + 126, 1, loopCounter_, levelTermChara);
      DrawFukidashi(g, "很好用", x + 36, (y + 100) + loopCounter_ / 10 % 2, Color(39, 0x51, 0x81, 255));
      apdat_.DrawChara(g, (x + 230) - 35, y + 126, 0x29, loopCounter_, 28, 100);
    }

    private void DrawEventBuildingLevelUpText(Graphics g, int x, int y) {
      int modelIndex = array1_[0];
      ChipModel model = apdat_.chipModels_[modelIndex];
      x = x + 1;
      y = y + 132;
      ext.util.Lib.FillBox(g, x, y, 228, 76, AppData.ColorWhite);
      int clipHeight = kairo.unity.graph.Graph.Easing(0, 76, 40, frame_);
      g.PushClip(x, y, 228, clipHeight);
      g.PushFont(10);
      g.SetColor(AppData.ColorBlack);
      // The name and level are joined with a tab so that LT fills the two slots in order.
      g.DrawString(LT("<0>为LV<1>！", model.name_ + "\t" + model.level_), x + 114, y + 8, 2);
      int listX = 25;
      int listY = y + 28;
      for (int i = 0; i < ary1_.Size(); i++) {
        string[] row = ary1_.ElementAt(i) as string[];
        string paramName = row[0];
        string valueText = row[1];
        string unit = row[2];
        string increaseText = row[3];
        // Rows fill two columns 105 px apart, with a new row every 14 px.
        int cellX = listX + ((i % 2) * 105);
        int cellY = listY + ((i / 2) * 14);
        g.SetColor(AppData.ColorBlue);
        g.DrawString(paramName, cellX, cellY);
        g.SetColor(AppData.ColorBlack);
        // The value is right-aligned (anchor 4) at cellX+66 and the unit starts at the same x, so
        // they meet. The increase is centred at +90.
        g.DrawString(valueText, cellX + 0x42, cellY, 4);
        g.DrawString(unit, cellX + 0x42, cellY);
        g.SetColor(AppData.ColorYellow);
        g.DrawStringBold(increaseText, cellX + 90, cellY, AppData.ColorBlack, 2);
      }
      g.PopFont();
      g.PopClip();
      // Same ending as DrawEventText: touch mode 6 while revealing, then the seb 47 indicator and
      // mode 2.
      if (frame_ < 40) {
        GameView.AddTouch(6);
      } else {
        apdat_.resCom_.DrawSeb(g, x + 214, y + 68, 47);
        GameView.AddTouch(2);
      }
    }

    // ----
    // ランキング達成
    // ----

    private void InitEventRankingAchievement() {
      // Without a map index, mapData_ is left as it was. The draw method draws the map image and
      // name only when mapData_ is not null.
      if ((array1_ != null) && (array1_.Length > 0)) {
        mapData_ = apdat_.mapList_[array1_[0]];
      }
    }

    /// <summary>
    /// Always returns true, so this screen never calls Pop itself.
    /// </summary>
    private bool UpdateEventRankingAchievement() {
      return true;
    }

    private void DrawEventRankingAchievement(Graphics g, int x, int y) {
      // Four figures on two rows, drawn with arguments 1 and 2 alternately.
      apdat_.DrawHuman(g, x + 92, y + 0x66, 1, loopCounter_, 8);
      apdat_.DrawHuman(g,x+0x8a, y + 0x66, 2, loopCounter_, 8);
      apdat_.DrawHuman(g,x+ 0x45, y + 0x6b, 1, loopCounter_, 8);
      apdat_.DrawHuman(g, x + 0xa1, y + 0x6b, 2, loopCounter_, 8);
      resEvent_.DrawSeb(g, x + 0x32, (y + 0x82), 0, 0);
      resEvent_.DrawSeb(g, x + (230 - 0x32), y + 0x82, 0, 1);
      if (mapData_ != null) {
        ext.util.IntExtensions.DrawSebImg(apdat_.resCom_, g, x + 0x55, y + 12, 64, mapData_.imgId_, 0, -1);
        apdat_.resCom_.DrawSeb(g, (x + 0x55) + 0x11, (y + 12) + 3, 0x41);
        g.SetColor(89, 0xac, 0xd8);
        g.DrawLine(x + 0x55, y + 12, x + 0x55, (y + 12) + 0x54, 1);
        int barX = x;
        int barY = y + 0x67;
        ext.util.Lib.FillAlpha(g, ext.util.Lib.BLACK, barX, barY, 230, 0x13);
        g.SetColor(AppData.ColorWhite);
        g.DrawStringBold(MyFormBase.LT("新的地图 <0>", mapData_.name_), barX + 0x73, barY + 3, AppData.ColorBlack, 2);
      }
    }


    // ----
    // 新建築
    // ----

    private void InitEventNewBuilding() {
      chipModel_ = apdat_.chipModels_[array1_[0]];
    }

    private bool UpdateEventNewBuilding() {
      apdat_.resCom_.seb[47].Frame();
      int steps = 1;
      if (canvas_.CheckKeyState(CR)) {
        steps = 4;
      }
      for (int i = 0; i < steps; i++) {
        frame_ = frame_ + 1;
        if (frame_ > 40) {
          frame_ = 40;
          if (canvas_.CheckKeyPulse(CR)) {
            return Pop();
          }
        }
      }
      return true;
    }

    private void DrawEventNewBuilding(Graphics g, int x, int y) {
      resEvent_.DrawSeb(g, x + 115, y + 9, 4);
      int scale = 100;
      if (chipModel_.sizeWidth_ > 1 || chipModel_.sizeHeight_ > 1) {
        scale = 50;
      }
      g.ClipRect(x + 115 - 32, 9 + 3 + y, 64, 64, true);
      DrawScaledChipModel(g, chipModel_, (x + 115) - 15*2*scale/100, ((9 + 3) + y + 64) - 29*scale/100, scale);
      g.PopClip();
      // array1_[1] == 0 chooses the first bubble text; any other value chooses the second.
      string s = ((array1_[1] == 0) ? "新发现" : "追加!");
      apdat_.DrawFukidashi(g, s, AppData.ColorBlack, (x + 115) - 40, (((9 + y) + 5) - 13) + loopCounter_ / 10 % 2, 0x52, 0x15, 0x31, 34, true, 0);
      apdat_.DrawChara(g, x + 35, y + 126, 0x29, loopCounter_, 34, 200);
      apdat_.DrawChara(g, (x + 230) - 35, y + 126, 0x29, loopCounter_, 28, 200);
    }

    // ----
    // 新車両
    // ----

    private void InitEventNewTrain() {
      // array1_[0] is an index into carModels_.
      carModel_ = apdat_.carModels_[array1_[0]];
    }

    private bool UpdateEventNewTrain() {
      apdat_.resCom_.seb[47].Frame();
      int steps = 1;
      if (canvas_.CheckKeyState(CR)) {
        steps = 4;
      }
      for (int i = 0; i < steps; i++) {
        frame_ = frame_ + 1;
        if (frame_ > 40) {
          frame_ = 40;
          if (canvas_.CheckKeyPulse(CR)) {
            return Pop();
          }
        }
      }
      return true;
    }

    private void DrawEventNewTrain(Graphics g, int x, int y) {
      resEvent_.DrawSeb(g, x + 115, y + 9, 4);
      // The car is drawn at scale 50 near the centre of the event frame.
      apdat_.DrawCar(g, ((x + 9 + 49) + 72), ((y + 3 + 62) - 4 + 6), carModel_.seb_, 2, carModel_, 50);
      string s = ((array1_[1] == 0) ? "新发现" : "追加!");
      apdat_.DrawFukidashi(g, s, AppData.ColorBlack, (x + 115) - 40, (((9 + y) + 5) - 13) + loopCounter_ / 10 % 2, 0x52, 0x15, 0x31, 34, true, 0);
      apdat_.DrawChara(g, x + 35, y + 126, 0x29, loopCounter_, 34, 200);
      apdat_.DrawChara(g, (x + 230) - 35, y + 126, 0x29, loopCounter_, 28, 200);
    }

  }
}
