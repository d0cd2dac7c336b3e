/*
 * Adds placement rules, the slide-in mini menu, the monthly report, the building info bar and a
 * frame-skip controller to the main game form. IsBuildPossibleOn runs a chain of early-return
 * checks on a map chip and a chip model, and uses CheckMapChips to test whole rectangles that
 * extend toward lower indices from an anchor cell. The monthly report and the building info bar
 * run as paired update and draw callbacks kept in updateMethods_ and drawMethods_. Each update
 * returns true when its overlay has finished. CheckFpsBoost is meant to run once per frame;
 * GetFpsSkipNum then cycles through the skip pattern it last built.
 */
using System;
using System.Collections.Generic;
using java.util;
using ext.util;
using surface;
using game;
using main;
using data;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.math;
using kairo.unity.surface;
using java.lang;

using ui = kairo.unity.ui;
using Map = game.Map;
using Character = data.Character;

namespace form
{
    public partial class GameForm : MyFormBase
    {
        /// <summary>
        /// Matches the per-frame draw callbacks, such as DrawMonthlyReport and DrawBuildingInfo,
        /// that this form adds to drawMethods_.
        /// </summary>
        delegate void DrawMethod(Graphics g);

        /// <summary>
        /// Decides whether model buildModelId may be placed on chip. Every failed rule returns
        /// false at once, so a chip is accepted only if it passes all of them. When area is given
        /// it is {x, y, width, height} of the footprint, anchored at its highest x and y indices.
        /// buildDir is an index 0 to 3 into Map.DIRECT; -1 skips the parallel-pipe check.
        /// </summary>
        bool IsBuildPossibleOn(MapChip chip, int buildModelId, int[] area = null, int buildDir = -1)
        {
            if (chip == null)
            {
                return false;
            }

            ChipModel model = apdat_.chipModels_[buildModelId];

            //空間チェック
            if (chip.building_ != null)
            {
                // An occupied chip is accepted only when both the new model and the existing chip
                // are type 8. Any other occupied chip is rejected here.
                if (model.type_ == 8)
                {
                    if (chip.GetModelType() != 8)
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            // A chip whose own (non-building) model type is 2 is usable only while its own frame
            // is 0.
            if (chip.GetModelType(false) == 2 && chip.GetFrame(false) != 0)
            {
                return false;
            }

            if (!ext.util.Lib.CheckLength(apdat_.chipModels_, buildModelId))
            {
                return false;
            }

            //配置できるかチェック
            Map map = chip.map_;
            // Type 8 models need flag 4096 on the chip. When an area is given, the whole rectangle
            // must instead be entirely type 8 or entirely flagged 4096, because each CheckMapChips
            // call demands every cell; a mix of the two fails.
            if (model.type_ == 8)
            {
                if (area != null)
                {
                    // 配置先にもう通路がある場合は近いマスにも通路が無いかをチェック
                    int floor = chip.floor_;
                    int xi = area[0];
                    int yi = area[1];
                    int width = area[2];
                    int height = area[3];
                    if (!(this.CheckMapChips(floor, xi, yi, width, height, c => c.GetModelType() == 8)
                        || this.CheckMapChips(floor, xi, yi, width, height, c => c.Check(4096))))
                    {
                        return false;
                    }
                }
                else
                {
                    if (!chip.Check(4096)) return false;
                }
            }
            else if (buildModelId == 51)
            {
                //非常階段
                if (!chip.Check(16384)
                    && chip.GetModelType(false) != 7)
                {
                    // Model 51 is rejected only when the chip has neither flag 16384 nor an own
                    // model type of 7.
                    return false;
                }
            }
            else
            {
                // All other models need flag 4096. Without it, only a type 7 model on a chip
                // flagged 16384 gets through.
                if (!chip.Check(4096))
                {
                    if (!chip.Check(16384)
                        || model.type_ != 7)
                    {
                        return false;
                    }
                }
            }

            // A type 7 model cannot go onto a chip that is already type 7 or type 2; other models
            // pass this test.
            if (chip.GetModelType() == 7 || chip.GetModelType() == 2)
            {
                // 階段との通路接続はOK
                if (model.type_ == 7)
                {
                    return false;
                }
            }

            if (IsOverlapStairFront(chip)) return false;

            // 横平行配置不可
            if (model.type_ == 6 && buildDir != -1)
            {
                // d is the direction opposite buildDir; for buildDir 1, d = (1 + 2) % 4 = 3. The
                // chip two cells away in direction d is examined. If it is a type 6 chip with an
                // even frame, frame / 2 is its direction, and a match with d rejects the
                // placement. For example, frame 6 gives direction 3, which blocks buildDir 1.
                int d = (buildDir + 2) % 4;
                int[] direct = Map.DIRECT[d];
                MapChip backChip = map.GetNeighborChip(chip, direct[0] * 2, direct[1] * 2);
                if (backChip.GetModelType() == 6)
                {
                    int frame = backChip.GetFrame();
                    if (frame % 2 == 0)
                    {
                        // 横管の場合
                        int dir = frame / 2;
                        if (dir == d)
                        {
                            return false;
                        }
                    }
                }
            }

            // 非常階段の制約
            if (model.Check(16384))
            {
                // Models flagged 16384 must sit on a type 7 chip or on a chip whose own model id
                // is 51. The chip must also be on a floor above the ground floor index of the
                // first map.
                if (chip.GetModelType() != 7 && chip.GetModelId(false) != 51) return false;
                if (chip.floor_ <= apdat_.maps_[0].GetGroundFloorIndex()) return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only if predicate holds for every cell of a width x height block on the
        /// given floor of the first map. The block's corner is (xi, yi) and it extends toward lower
        /// x and y indices, read as chips[y][x]. A zero width or height returns true. Callers must
        /// keep xi - width + 1 and yi - height + 1 inside the floor's arrays.
        /// </summary>
        bool CheckMapChips(int floor, int xi, int yi, int width, int height, Func<MapChip, bool> predicate)
        {
            Map map = apdat_.maps_[0];
            MapChip[][] chips = map.floor_[floor].mapchips_;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    if (!predicate(chips[yi - i][xi - j])) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the same block as CheckMapChips but returns true at the first matching cell. An
        /// empty block returns false.
        /// </summary>
        bool CheckMapChipsAny(int floor, int xi, int yi, int width, int height, Func<MapChip, bool> predicate)
        {
            Map map = apdat_.maps_[0];
            MapChip[][] chips = map.floor_[floor].mapchips_;
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {
                    if (predicate(chips[yi - i][xi - j])) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The world-to-screen offset is the fixed view origin minus the camera position. Raising
        /// camX_ by 10 lowers the result by 10.
        /// </summary>
        public int GetViewOffsetX()
        {
            return VIEW_X - this.camX_;
        }
        public int GetViewOffsetY()
        {
            return VIEW_Y - this.camY_;
        }

        public MapChip GetBuildRoadLast()
        {
            return GetCursorChip(true);
        }

        /// <summary>
        /// Lists every cell the current build model buildNo_ would cover if anchored at the cursor
        /// chip, as {x, y, floor} triples. Cells run row by row away from the anchor; for a 2x2
        /// model at (10, 5) the order is (10,5), (9,5), (10,4), (9,4). Returns null when there is
        /// no cursor chip.
        /// </summary>
        public int[][] GetBuildRoadLastLocation()
        {
            MapChip chip = GetBuildRoadLast();
            if (chip != null)
            {
                ChipModel model = apdat_.chipModels_[buildNo_];
                int w = model.sizeWidth_;
                int h = model.sizeHeight_;
                int[][] cells = new int[w * h][];
                for (int i = 0; i < h; i++)
                {
                    for (int j = 0; j < w; j++)
                    {
                        int index = j + i * w;
                        cells[index] = new int[3];
                        cells[index][0] = chip.xi_ - j;
                        cells[index][1] = chip.yi_ - i;
                        cells[index][2] = chip.floor_;
                    }
                }
                return cells;
            }
            return null;
        }

        /// <summary>
        /// Hit-tests a touch against one cell by passing both the touch point and the cell's
        /// isometric corners through TransormTopView. The box starts tapMargin above the cell top,
        /// ends 30 + tapMargin below it, and is lifted by the floor height. With scale_ 100,
        /// tapMargin is 20, so the box is 70 units tall before the transform. scale_ must be
        /// non-zero.
        /// </summary>
        bool CheckTouchCell(int floor, int xi, int yi, int tx, int ty)
        {
            int[] p = apdat_.TransormTopView(tx, ty);
            tx = p[0];
            ty = p[1];

            int tapMargin = 2000 / scale_;

            int[] p1;
            p1 = apdat_.GetIsometric(xi, yi);
            p1[0] += 30;
            p1[1] -= Map.GetFloorHeight(floor);
            p = apdat_.TransormTopView(p1[0], p1[1] - tapMargin);
            int ax0 = p[0];
            int ay0 = p[1];
            p = apdat_.TransormTopView(p1[0], p1[1] + 30 + tapMargin);
            int ax1 = p[0];
            int ay1 = p[1];

            return KairoMath.CheckHitPointRect(tx, ty, ax0, ay0, ax1 - ax0, ay1 - ay0);
        }

        /// <summary>
        /// Advances the mini menu slide by one frame, capping miniMenuFrame_ at
        /// MINI_MENU_FRAME_LENGTH. While hiding, the X offset eases from 0 to -MINI_MENU_W, and the
        /// entry list is dropped once the slide ends. While showing, the offset eases back to 0.
        /// This method never lowers the frame counter, so a new slide starts only after something
        /// else lowers it.
        /// </summary>
        void UpdateMiniMenu()
        {
            // Advances the animation of sprite set 65, which DrawMiniMenu draws on entries marked
            // new.
            this.apdat_.resCom_.seb[65].Frame();

            this.miniMenuFrame_++;
            if (miniMenuFrame_ > MINI_MENU_FRAME_LENGTH)
            {
                miniMenuFrame_ = MINI_MENU_FRAME_LENGTH;
            }
            if (this.hideMiniMenu_)
            {
                this.miniMenuOffsetX_ = Graph.Easing(0, -MINI_MENU_W, MINI_MENU_FRAME_LENGTH, miniMenuFrame_, 80);
                if (miniMenuFrame_ >= MINI_MENU_FRAME_LENGTH)
                {
                    this.miniMenuList_ = null;
                }
            }
            else
            {
                this.miniMenuOffsetX_ = Graph.Easing(-MINI_MENU_W, 0, MINI_MENU_FRAME_LENGTH, miniMenuFrame_, 80);
            }
        }

        /// <summary>
        /// Draws only while this form is on top and in STATE_MAIN. The menu is placed vertically
        /// centred on the game height, but its origin is pushed down to at least y 50. The caller's
        /// origin is restored on both exit paths.
        /// </summary>
        void DrawMiniMenu(Graphics g)
        {
            if (!apdat_.IsTopForm(this))
            {
                return;
            }
            if (this.state_ != STATE_MAIN) return;

            Seb seb = apdat_.resCom_.seb[13];

            int originX = g.GetOriginX();
            int originY = g.GetOriginY();
            int[] p = AppData.SetOffsetPos(g, 0, 204, 12, view_.GetGameHeight(), Lib.ANCHOR_HEIGHT_CENTER);
            if (p[1] < 50)
            {
                g.SetOrigin(p[0], 50);
            }

            int[] s = seb.GetSprite(0, 0);
            int pw = s[4];
            int ph = s[5];

            // Touch areas are registered only while view_.CheckFirstTouch(19) is false; the icons
            // are drawn either way.
            bool touchVaild = !view_.CheckFirstTouch(19);

            int menuButtonX = 0;
            // The toggle button sits at y 189 (0xB1 + 12) relative to the menu origin. Entries
            // start at y 0 and are 48 pixels apart.
            int menuButtonY = 0x0B1 + 12;

            if (this.hideMiniMenu_)
            {
                apdat_.DrawSebScale(g, menuButtonX, menuButtonY, seb, 4, pw / 2, ph / 2);
            }
            else
            {
                apdat_.DrawSebScale(g, menuButtonX, menuButtonY, seb, 4, pw / 2, ph / 2);
            }

            if (touchVaild)
            {
                // The low bit of the touch value carries hideMiniMenu_ (1 when hidden), next to
                // bits 20 and 19.
                GameView.AddTouch(g, 5, menuButtonX, menuButtonY, 8, 28, (1 << 20 | 1 << 19 | (this.hideMiniMenu_ ? 1 : 0)), TouchOption.Create(8).Margin(0, 25, 10, 10));
            }

            // Once the menu is fully hidden, its entries are neither drawn nor touchable.
            if (hideMiniMenu_ && miniMenuFrame_ >= MINI_MENU_FRAME_LENGTH)
            {
                g.SetOrigin(originX, originY);
                return;
            }

            // ミニメニュー
            for (int i = 0; i < SubForm.MAIN_MENU.Length; i++)
            {
                int dx = miniMenuOffsetX_;
                int dy = i * 48;
                apdat_.DrawSebScale(g, dx, dy, seb, i, pw / 2, ph / 2);

                int newNum = apdat_.GetSubMenuNewNum(i);
                if (newNum > 0)
                {
                    apdat_.DrawNumberCircle(g, dx, dy - 4, newNum);
                }

                if (apdat_.IsMainMenuNew(i))
                {
                    apdat_.resCom_.DrawSeb(g, dx, dy + 24, 65);
                }

                TutorialManager tutorial = TutorialManager.GetInstance();
                // The tutorial hand is drawn on the entry mapped from the tutorial's target menu.
                // loopCounter_ / 10 % 2 shifts it by one pixel every ten frames.
                if (tutorial.IsTutoring() && i == apdat_.GetMainMenu(tutorial.GetTargetMenu()))
                {
                    apdat_.resCom_.DrawSeb(g, dx + 18 + loopCounter_ / 10 % 2, dy + 6, 139);
                }

                if (touchVaild && !hideMiniMenu_)
                {
                    // Entry touches carry bits 20, 19 and 16 plus the entry index. They are added
                    // only while the menu is shown.
                    GameView.AddTouch(g, 5, dx, dy - 10, 25, 48, (1 << 20 | 1 << 19 | 1 << 16 | i), TouchOption.Create(8).Margin(0, 10, 0, 0));
                }
            }

            g.SetOrigin(originX, originY);
        }

        void DrawMailIcon(Graphics g)
        {
            if (!apdat_.IsTopForm(this) || this.state_ != STATE_MAIN) return;

            apdat_.DrawMailIcon(g, false);
        }

        /// <summary>
        /// Opens the monthly report. The bar graph receives the profit of months 0 through month,
        /// with the last value highlighted. seasonTargets_ is refilled with those of the six target
        /// customers whose season_ equals the current season in save_.ints[9]; empty slots (id -1)
        /// are skipped. Finally the report's update and draw callbacks are registered.
        /// </summary>
        public void StartMonthlyReport(int month)
        {
            BalanceRecordManager manager = BalanceRecordManager.GetInstance();
            // month must be 0 or more. For month 3 the array holds GetProfit(0) through
            // GetProfit(3), four values.
            int[] values = new int[month + 1];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = manager.GetProfit(i);
            }

            barGraph_.ChangeValues(values);
            barGraph_.SetHighlightValueIndex(month);
            barGraph_.ResetFrame();

            monthlyReportFrame_ = 0;
            monthlyReportStep_ = MONTHLY_REPORT_STEP_BALANCE;

            int season = apdat_.save_.ints[9];
            seasonTargets_.RemoveAllElements();
            for (int i = 0; i < 6; i++)
            {
                int characterId = apdat_.GetTargetCustomerId(i);
                if (characterId == -1) continue;

                Character chara = apdat_.characters_[characterId];
                if (chara.season_ == season)
                {
                    seasonTargets_.Add(chara);
                }
            }

            updateMethods_.Add(UpdateMonthlyReport);
            drawMethods_.Add(DrawMonthlyReport);
        }

        /// <summary>
        /// Runs the report as a frame timer in two steps and returns true once it is finished. In
        /// the balance step the bars animate after frame 50, and the result text appears after
        /// frame 120. Enter first jumps to frame 120, and a second Enter jumps to 160. Outside
        /// STATE_MAIN it returns false without advancing.
        /// </summary>
        bool UpdateMonthlyReport()
        {
            if (this.state_ != STATE_MAIN) return false;

            if (monthlyReportStep_ == MONTHLY_REPORT_STEP_BALANCE)
            {
                if (this.canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    if (this.monthlyReportFrame_ < 120)
                    {
                        this.monthlyReportFrame_ = 120;
                        barGraph_.Flush();
                    }
                    else
                    {
                        this.monthlyReportFrame_ = 160;
                        barGraph_.Flush();
                    }
                }

                if (monthlyReportFrame_ > 50)
                {
                    barGraph_.Update();
                }

                this.monthlyReportFrame_++;
                if (this.monthlyReportFrame_ > 160)
                {
                    // After frame 160 the town level-up runs once. The season step follows only if
                    // the month in save_.ints[10] falls in a different season from the month
                    // before. Month 3 compares GetSeason(4) with GetSeason(3). Month 0 compares
                    // GetSeason(1) with GetSeason(12).
                    apdat_.LevelTownUp();

                    int lastMonth = apdat_.save_.ints[10];
                    int lastMonthNo = (apdat_.save_.ints[10] - 1 + 12) % 12;

                    int season = apdat_.GetSeason(lastMonth + 1);
                    int lastSeason = apdat_.GetSeason(lastMonthNo + 1);
                    if (season != lastSeason)
                    {
                        this.monthlyReportFrame_ = 0;
                        this.monthlyReportStep_ = MONTHLY_REPORT_STEP_SEASON;
                        return false;
                    }

                    this.drawMethods_.Remove(DrawMonthlyReport);
                    return true;
                }
            }
            else if (monthlyReportStep_ == MONTHLY_REPORT_STEP_SEASON)
            {
                // The season step animates sprite set 107 and ends after 100 frames. Enter sets
                // the counter to 160, already past that limit, so the step closes on the same
                // update.
                apdat_.resCom_.seb[107].Frame();

                if (this.canvas_.CheckKeyPulse(Canvas.KEY_ENTER))
                {
                    this.monthlyReportFrame_ = 160;
                }

                this.monthlyReportFrame_++;
                if (this.monthlyReportFrame_ > 100)
                {
                    this.monthlyReportFrame_ = 0;
                    this.drawMethods_.Remove(DrawMonthlyReport);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Draws the report panel at an anchored origin, which is popped at the end. The balance
        /// step shows three rows, the graph, a portrait line and the other-station profits box. The
        /// season step shows the season picture, the matching target customers and the season's
        /// discounted cost type.
        /// </summary>
        void DrawMonthlyReport(Graphics g)
        {
            if (state_ != STATE_MAIN) return;

            int x = 0;
            int y = 0;
            int[] aw0 = ext.util.Lib.GetAnchorPos(190, 117);
            g.PushOrigin(aw0[0], aw0[1], false);

            apdat_.resGame_.DrawSeb(g, x, y, 0x10);

            if (monthlyReportStep_ == MONTHLY_REPORT_STEP_BALANCE)
            {
                g.SetColor(AppData.ColorWhite);
                int month = apdat_.save_.ints[10];
                // Month 0 in save_.ints[10] is shown as 12.
                month = month == 0 ? 12 : month;
                g.DrawString(LT("<0>月", month), x + 95, y - 9, 2);

                int[] repos = this.monthlyReports_;
                int totalSaleReport = repos[0];
                int salaryReport = repos[1];
                int populationReport = repos[2];

                int tick;
                int easingX;
                int alpha;

                // Each row gets its own tick, offset by 10, 20 and 30 frames. Its label fades and
                // slides 5 units over 5 frames. Its number eases from 0 to the report value over
                // 10 frames, starting 5 frames after the row.
                tick = monthlyReportFrame_ - 10;
                easingX = Graph.Easing(-5, 0, 5, tick, 80);
                alpha = Graph.Easing(0, 255, 5, tick, 80);

                int totalSaleReportN = Graph.Easing(0, totalSaleReport, 10, tick - 5, 80);

                g.SetRenderMode(1, alpha);
                g.SetColor(AppData.ColorBlue);
                g.DrawString("销售", x + 11, y + 9 + easingX);
                g.SetColor(AppData.ColorBlack);
                g.DrawString(LT("<0>万", Comma(totalSaleReportN)), x + 0xb5, y + 9 + easingX, 4);
                g.SetRenderMode();

                tick = monthlyReportFrame_ - 20;
                easingX = Graph.Easing(-5, 0, 5, tick, 80);
                alpha = Graph.Easing(0, 255, 5, tick, 80);

                int salaryReportN = Graph.Easing(0, salaryReport, 10, tick - 5, 80);
                g.SetRenderMode(1, alpha);
                g.SetColor(AppData.ColorBlue);
                g.DrawString("研究员工资", x + 11, y + 25 + easingX);
                g.SetColor(AppData.ColorBlack);
                g.DrawString(LT("<0>万", Comma(salaryReportN)), x + 0xb5, y + 25 + easingX, 4);
                g.SetRenderMode();

                tick = monthlyReportFrame_ - 30;
                easingX = Graph.Easing(-5, 0, 5, tick, 80);
                alpha = Graph.Easing(0, 255, 5, tick, 80);

                int populationReportN = Graph.Easing(0, populationReport, 10, tick - 5, 80);
                g.SetRenderMode(1, alpha);
                g.SetColor(AppData.ColorBlue);
                g.DrawString("城镇人口", x + 11, y + 41);
                apdat_.DrawHorizontalMeter(g, apdat_.resGame_, 50, x + 74, y + 43 + easingX, apdat_.GetPopulationRate());

                // The large number is the town total from save_.ints[18]. The small "+" figure
                // beside it, placed right after the measured width numw, is the month's increase
                // from monthlyReports_[2].
                int numw = apdat_.DrawNumImage(g, LT("<0>人", Comma(apdat_.save_.ints[18])), 26, x + 76, y + 41, 1, false, 100);
                apdat_.DrawNumImage(g, "+" + populationReportN, 99, x + 76 + numw + 3, y + 44, 1, false, 100);

                g.SetRenderMode();

                DrawBalanceGraph(g, x + 3, y + 55);

                // Sales minus salary of zero or more counts as a surplus. Up to frame 120 portrait
                // 41 and a waiting line are shown; after that, portrait 43 is used for a surplus
                // and 91 for a deficit.
                bool enough = totalSaleReport - salaryReport >= 0;

                int chara = 41;
                if (monthlyReportFrame_ > 120)
                {
                    if (enough)
                    {
                        chara = 43;
                    }
                    else
                    {
                        chara = 91;
                    }
                }

                g.PushClip(x + 0x27, y + 98, 17, 17);
                apdat_.DrawChara(g, x + 0x2F, y + 0x7B, chara, 0, 28, 100);
                g.PopClip();

                g.PushFont(10);
                g.SetColor(AppData.ColorBlack);

                string monthReportText = "今月的…";
                if (monthlyReportFrame_ > 120)
                {
                    monthReportText = LT("今月有<0>。", enough ? "黑字" : "赤字");
                }

                g.DrawString(monthReportText, x + 58, y + 104);
                g.PopFont();

                this.DrawStationProfitsBox(g, x, y + 117 + 1);
            }
            else if (monthlyReportStep_ == MONTHLY_REPORT_STEP_SEASON)
            {
                g.SetColor(AppData.ColorWhite);
                g.DrawString("季节", x + 95, y - 9, 2);

                // 季節表示
                int boxX = x + 4;
                int boxY = y + 7;

                Lib.FillBox(g, boxX, boxY, 182, 107, new int[]{
					Color(139, 183, 151, 255),
					Color(255, 241, 223, 255)});

                int season = apdat_.save_.ints[9];

                apdat_.resGame_.DrawSeb(g, boxX + 2, boxY + 2, 17, season);

                int seasonTargetNum = seasonTargets_.Size();
                if (seasonTargetNum > 0)
                {
                    g.ClipRect(boxX + 2, boxY + 76, 98, 29, true);

                    // Figures are 16 apart and centred on sx. With 3 targets wp[0] is 32, so they
                    // stand at sx - 16, sx and sx + 16.
                    int[] wp = new int[]{seasonTargetNum * 16 - 16, 0};

                    int sx = boxX + 51;
                    int sy = boxY + 0x70;
                    for (int i = 0; i < seasonTargetNum; i++)
                    {
                        int xw = sx - wp[0] / 2 + i * 16;
                        int yw = sy;
                        Character chara = seasonTargets_.ElementAt(i);
                        apdat_.DrawHuman(g, xw, yw, 1, loopCounter_, chara, 100, -1);
                    }
                    g.PopClip();
                    SubForm.DrawFukidashi(g, "喜欢的季节", sx, boxY + 0x57 + loopCounter_ / 10 % 2, Color(0x00, 0x4e, 0xff, 0xff));
                }

                int bx = boxX + 101;
                int by = boxY + 0x49;

                Lib.FillBox(g, bx, by, 79, 32, new int[]{
					Color(234, 192, 135, 255),
					Color(237, 255, 120, 255)});
                apdat_.resCom_.DrawSeb(g, bx, by, 107);

                // The discounted cost type for the current season comes from
                // Game.SALE_SEASON_COST_TYPES, and its name is drawn beside the 50%OFF label.
                int costIconIndex = Game.SALE_SEASON_COST_TYPES[season];
                g.PushFont(10);
                g.SetColor(107, 100, 89);
                g.DrawString(Game.COST_NAMES[costIconIndex], bx + 42, by + 18, 4);
                g.DrawString("50%OFF", bx + 77, by + 18, 4);
                g.PopFont();
            }

            g.PopOrigin();
        }

        /// <summary>
        /// Draws nothing unless TotalOtherMapLastProfits(40) is positive. numWidth is the number's
        /// width plus 16 for the icon. It is split evenly around x + 95, with the icon at the left
        /// end so that the pair looks centred.
        /// </summary>
        void DrawStationProfitsBox(Graphics g, int x, int y)
        {
            int totalProfits = apdat_.TotalOtherMapLastProfits(40);
            if (totalProfits <= 0)
            {
                return;
            }

            Lib.FillBox(g, x, y, 191, 45, new int[]{
				Color(152, 168, 239, 255),
				AppData.ColorWhite,
				Color(48, 97, 199, 255)
			});

            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            g.DrawStringBold(LT("利润", 4L), x + 6, y + 7, AppData.ColorBlack);

            Lib.DrawButtonBox(g, "详细", x + 160, y + 3, 28, 18, AppData.ColorWhite, 1, new int[]{
				Color(11, 164, 172, 255),
				Color(42, 213, 222, 255)
			});
            GameView.AddTouch(g, 39, x + 160, y + 3, 28, 18, 1966081);

            g.PopFont();

            string profitsText = LT("<0>万", Comma(totalProfits));
            int numWidth = 16 + apdat_.GetNumImageWidth(profitsText, 26, 100);

            apdat_.DrawNumImage(g, profitsText, 26, x + 95 + numWidth / 2, y + 26, 2, false, 100);
            apdat_.resCom_.DrawSeb(g, x + 95 - numWidth / 2, y + 25, 34);
        }

        /// <summary>
        /// Opens the info bar for chip and restarts its timer. Removing both callbacks before
        /// adding them keeps a single copy of each when a bar is already open.
        /// </summary>
        void ShowBuildingInfo(MapChip chip)
        {
            this.selectedMapChip_ = chip;
            this.buildingInfoFrame_ = 0;
            updateMethods_.Remove(UpdateBuildingInfo);
            drawMethods_.Remove(DrawBuildingInfo);
            updateMethods_.Add(UpdateBuildingInfo);
            drawMethods_.Add(DrawBuildingInfo);
        }

        /// <summary>
        /// Returns true when the bar should stop updating. That happens when the chip or its
        /// building is gone, after a destroy, after opening the build info form, or when
        /// buildingInfoFrame_ reaches BUILDING_INFO_FRAME_LENGTH. Every such path leaves
        /// selectedMapChip_ null or without a building, which DrawBuildingInfo checks before
        /// drawing.
        /// </summary>
        bool UpdateBuildingInfo()
        {
            if (this.selectedMapChip_ == null || this.selectedMapChip_.building_ == null)
            {
                drawMethods_.Remove(DrawBuildingInfo);
                return true;
            }

            // Destruct runs only for chips without flag 16777216, the same flag that hides the
            // left button in DrawBuildingInfo.
            if (this.canvas_.CheckKeyPulse(1 << 28))
            {
                if (!this.selectedMapChip_.Check(16777216))
                {
                    Destruct(selectedMapChip_);
                    this.selectedMapChip_ = null;
                    return true;
                }
            }

            if (this.canvas_.CheckKeyPulse(KEY_BUILDING_INFO_BUTTON))
            {
                // Flag 2048 gates both the right button drawn in DrawBuildingInfo and this push of
                // the build info sub form.
                if (this.selectedMapChip_.Check(2048))
                {
                    base.Push(SubForm.CreateBuildInfo(this.selectedMapChip_));
                    drawMethods_.Remove(DrawBuildingInfo);
                    this.selectedMapChip_ = null;
                    return true;
                }
            }

            this.buildingInfoFrame_++;
            if (this.buildingInfoFrame_ >= BUILDING_INFO_FRAME_LENGTH)
            {
                drawMethods_.Remove(DrawBuildingInfo);
                this.selectedMapChip_ = null;
                return true;
            }

            return false;
        }

        void DrawBuildingInfo(Graphics g)
        {
            if (this.selectedMapChip_ == null || this.selectedMapChip_.building_ == null)
            {
                return;
            }

            var x = 0;
            // The offset from GetBuildingInfoOffsetY goes from 0 to -29, so the 29-pixel bar rises
            // from the bottom edge of the game area.
            var y = view_.GetGameHeight() + GetBuildingInfoOffsetY();

            Lib.FillBox(g, x, y, 240, 29, new int[]{
				Color(103, 119, 134, 192),
				Color(200, 200, 200, 192)});

            if (!this.selectedMapChip_.Check(16777216))
            {
                apdat_.resGame_.DrawSeb(g, x + 3, y + 2, 18, 0);
                GameView.AddTouch(g, 5, x + 3, y + 2, 29, 14, 1 << 16 | 28, TouchOption.Create().Margin(120, 30, 10, 10));
            }

            if (this.selectedMapChip_.Check(2048))
            {
                apdat_.resGame_.DrawSeb(g, x + 206, y + 2, 18, 1);
                GameView.AddTouch(g, 5, x + 206, y + 2, 29, 14, 1 << 16 | KEYID_BUILDING_INFO_BUTTON, TouchOption.Create().Margin(131, 120, 10, 10));
            }

            g.SetColor(AppData.ColorBlack);
            g.PushFont(10);

            ChipModel model = this.selectedMapChip_.GetModel();

            Building building = this.selectedMapChip_.building_;

            string floorText = apdat_.MakeFloorStr(apdat_.maps_[0], this.selectedMapChip_.floor_, "B", "F");
            string nameText = model.name_;
            string buildIdText = LT("<0>号", building.GetBuildNo());

            Font font = g.GetFont();
            int floorTextWidth = font.StringWidth(floorText);
            int nameTextWidth = font.StringWidth(nameText);

            g.DrawString(floorText, x + 39, y + 4);
            g.DrawString(nameText, x + 39 + floorTextWidth + 8, y + 4);
            g.DrawString(buildIdText, x + 39 + floorTextWidth + 8 + nameTextWidth + 8, y + 4);

            g.DrawString("使用", x + 39, y + 16);
            g.DrawString(LT("<0>人", building.GetVisitorCount()), x + 39 + 58, y + 16, 4);

            // One marker per equipment slot, 10 pixels apart from x + 106. Frame 1 marks a filled
            // slot and frame 0 an empty one (-1). equipmentSlots_ must hold at least
            // GetEquipmentMax() entries.
            int[] p3 = building.equipmentSlots_;
            for (int i = 0; i < building.GetEquipmentMax(); i++)
            {
                int px = x + 106 + i * 10;
                int py = y + 16;

                int f = 0;
                if (p3[i] != -1) f = 1;

                apdat_.resCom_.DrawSeb(g, px, py, 118, f);
            }

            g.PopFont();
        }

        /// <summary>
        /// Eases from 0 to -29 over the first 5 frames, raising the bar. From frame 235 it eases
        /// back from -29 to 0 over 5 frames.
        /// </summary>
        public int GetBuildingInfoOffsetY()
        {
            if (this.buildingInfoFrame_ < 235)
            {
                return Graph.Easing(0, -29, 5, this.buildingInfoFrame_, 80);
            }
            else
            {
                return Graph.Easing(-29, 0, 5, this.buildingInfoFrame_ - 235, 80);
            }
        }

        /// <summary>
        /// True while a chip is selected and the timer is still below BUILDING_INFO_FRAME_LENGTH.
        /// </summary>
        public bool IsBuildingInfoShow()
        {
            return this.selectedMapChip_ != null
                && this.buildingInfoFrame_ < BUILDING_INFO_FRAME_LENGTH;
        }

        void DrawBalanceGraph(Graphics g, int x, int y)
        {
            barGraph_.Draw(g, x, y);
        }

        /// <summary>
        /// A chip must carry flag 512. If its own model is the hide chip or the expandable chip, it
        /// is selectable only in STATE_EXPAND and only when CheckView(1) holds.
        /// </summary>
        bool IsSelectable(MapChip chip)
        {
            if (chip == null) return false;
            if (!chip.Check(512))
            {
                return false;
            }

            if (chip.GetModelId(false) == this.apdat_.hideChip_ || chip.GetModelId(false) == this.apdat_.expandableChip_)
            {
                if (this.state_ != STATE_EXPAND)
                {
                    return false;
                }
                if (!chip.CheckView(1))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects a building's present at most once, since -1 means there is none. The popup is
        /// added, the item's stock rises by 1, and the slot is reset to -1 so a repeat call does
        /// nothing. Event 114 runs last.
        /// </summary>
        void PickUpPresent(Building building)
        {
            if (building.present_ == -1) return;

            this.apdat_.AddPresentPopup(building);

            int itemId = building.present_;
            this.apdat_.itemData_[itemId].AddStock(1);
            building.present_ = -1;

            this.apdat_.ExecEvent(114, null, string.Empty, -1);
        }

        /// <summary>
        /// Resets the frame-rate sampler. nextTime_ 0 makes the next CheckFpsBoost call close a
        /// window at once, and the five-slot fpsAve_ history starts empty.
        /// </summary>
        public void InitFpsBoost()
        {
            this.nextTime_ = 0;
            this.fpsCount_ = 0;
            this.skipFps_ = 0;
            this.fpsAveFocus_ = 0;
            this.fpsAve_ = new int[5];
            this.frameSkip_ = false;
            this.aveFps_ = 0;
            this.skipCount_ = 0;
        }

        /// <summary>
        /// Steps round-robin through frameSkipList_ and returns the entry found. The counter moves
        /// before reading, so after a reset to 0 the first call returns element 1, or element 0 for
        /// a one-entry list. frameSkipList_ must not be empty.
        /// </summary>
        public int GetFpsSkipNum()
        {
            this.frameSkipCount_ = (frameSkipCount_ + 1) % frameSkipList_.Length;
            return frameSkipList_[frameSkipCount_];
        }

        /// <summary>
        /// Counts calls within each wall-clock second. When a second has passed, the count goes
        /// into the five-slot ring and the average of the positive slots becomes aveFps_. Skipping
        /// turns on below 15 and the skip list is rebuilt. At 12 or less every frame steps 2. From
        /// 13 to 17 the list holds aveFps_ entries, (20 - aveFps_) / 2 of them 2 and the rest 1. At
        /// 18 or more every entry is 1.
        /// </summary>
        public bool CheckFpsBoost()
        {
            if (this.nextTime_ < JSystem.CurrentTimeMillis())
            {
                this.nextTime_ = JSystem.CurrentTimeMillis() + 1000;

                this.skipFps_ = this.fpsCount_;

                // The count restarts at 1 because the current call already belongs to the new
                // second.
                this.fpsCount_ = 1;

                this.fpsAve_[this.fpsAveFocus_] = this.skipFps_;
                this.fpsAveFocus_ = (this.fpsAveFocus_ + 1) % this.fpsAve_.Length;

                this.aveFps_ = 0;
                int dataN = 0;
                for (int i = 0; i < this.fpsAve_.Length; i++)
                {
                    // Zero slots are left out of the average. The first sample after InitFpsBoost
                    // is always 0, since fpsCount_ starts at 0, so it never counts.
                    if (this.fpsAve_[i] <= 0) continue;

                    dataN++;
                    this.aveFps_ += this.fpsAve_[i];
                }
                if (0 < dataN)
                {
                    this.aveFps_ /= dataN;
                    this.frameSkip_ = (this.aveFps_ < 15);

                    // レートを更新
                    if (this.aveFps_ <= 12)
                    {
                        this.frameSkipList_ = new int[] { 2 };
                    }
                    else
                    {
                        // The one-entry {2} list skips this reset; the modulo in GetFpsSkipNum
                        // still maps any counter to 0 for it.
                        frameSkipCount_ = 0;

                        if (this.aveFps_ < 18)
                        {
                            // With aveFps_ 14 the list has 14 entries: (20 - 14) / 2 = 3 of them
                            // are 2 and 11 are 1, so they sum to 17.
                            this.frameSkipList_ = new int[this.aveFps_];
                            for (int i = 0; i < this.frameSkipList_.Length; i++)
                            {
                                if (i < (20 - this.aveFps_) / 2)
                                {
                                    this.frameSkipList_[i] = 2;
                                }
                                else
                                {
                                    this.frameSkipList_[i] = 1;
                                }
                            }

                            for (int i = 0; i < this.frameSkipList_.Length; i++)
                            {
                                Lib.ArrayChange<int>(this.frameSkipList_, i, Lib.Random(this.frameSkipList_.Length));
                            }
                        }
                        else
                        {
                            this.frameSkipList_ = new int[] { 1 };
                        }
                    }
                }
                else
                {
                    this.frameSkip_ = false;
                }
            }
            else
            {
                this.fpsCount_++;
            }

            return this.frameSkip_;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
