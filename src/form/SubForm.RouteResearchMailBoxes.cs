/*
 * Drawing helpers and list-row renderers shared by SubForm's route, research, investment and mail
 * screens. The *ListBoxRender methods take the (g, index, x, y) shape of scroll-list element
 * renderers and forward to Draw*Box methods. Those methods paint one row from ResearchManager,
 * MailManager, or the form's ary1_, ary2_ and textTables_ fields, with page_ choosing between
 * ary1_ and ary2_. Some helpers change state as they run: drawing a route or build-investment row
 * sets its deleteNew_, UnlockResearch spends coins and rebuilds the current screen's lists, and
 * OnMailButtonClicked applies a mail's reward and may remove the mail.
 */
using ext.util;
using game;
using java.util;
using kairo.unity.ui;
using kairo.unity;
using kairo.unity.form;
using main;
using System;
using data;

namespace form
{
	public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Draws a 218x40 route card in four parts. A left badge holds the icon, rank stars and
        /// flag sprites; a clipped strip holds customer-generation icons; below them come the name
        /// and fare range; and a dark overlay covers routes already running on a platform.
        /// </summary>
        private void DrawRouteBox(Graphics g, int x, int y, RouteData route) {
            Lib.FillBox(g, x, y, 218, 40,
                    AppData.ColorWhite, Color(229, 235, 237));
            int a = x + 1, b = y + 1;
            Lib.FillBox(g, a, b, 58, 38,
                Color(92, 120, 147), Color(112, 149, 255));
            g.SetColor(AppData.ColorWhite);
            g.DrawLine(a + 1, b + 2, a + 1 + 55, b + 2, 1);
            g.DrawLine(a + 1, b + 1, a + 1, b + 1 + 36, 1);
            g.SetColor(141, 175, 229);
            g.DrawLine(a + 1 + 55, b + 1,
                a + 1 + 55, b + 1 + 36, 1);

            apdat_.resCom_.DrawSeb(g, a + 13, b + 23, 104, 0);

            DrawRankStars(g, a + 3, b + 24, route.rank_, 5, -1);

            // Route flag 2 adds sprite 67 over the badge. new_ adds sprite 65, the same marker
            // used for new research rows.
            if (route.Check(2)) {
                apdat_.resCom_.DrawSeb(g, a - 1, b - 1, 67);
            }
            if (route.new_) {
                apdat_.resCom_.DrawSeb(g, a + 2, b + 2, 65);
            }

            a = x + 59; b = y + 1;

            g.PushFont(10);

            // Everything until PopClip is confined to the 154x18 strip right of the badge, so long
            // icon rows are cut off rather than spilling over the fares.
            g.ClipRect(a + 3, b, 154, 18, true);

            // The platform number is -1 when no platform runs the route. The same value later
            // decides whether the running overlay is drawn.
            int platformNo = TrainManager.GetInstance().SearchPlatformNoOfRoute(
                route.id_);

            Platform platform = apdat_.map_.GetPlatform(platformNo);

            int groundUnderAffinity = apdat_.GetGroundUnderAffinity(route);

            // customerRates is indexed [generation][gender], and entries of zero are skipped.
            int[][] customerRates = route.GetCustomerRates(groundUnderAffinity);

            // Two passes draw two icon rows over the same positions. In both, x1 restarts at a +
            // 145 and walks the generations and genders backwards, moving left by min(num, 2) * 11
            // for each non-zero rate, so both rows stay aligned.
            for (int r = 0; r < 2; r++)
            {
                int x1 = a + 145, y1 = b + 5;
                for (int generation = customerRates.Length - 1; 
                    generation >= 0; generation--) {
                    for (int gender = customerRates[generation].Length - 1; 
                        gender >= 0; gender--) {
                        int n = customerRates[generation][gender];
                        if (n == 0) { continue; }
                        // Each icon stands for 25 rate points, with at least one icon. For
                        // example, n = 80 gives num = 3: the lower row draws 2 icons, the upper
                        // row 1, and the cursor moves 22 px. n = 10 still gives 1 icon.
                        int num = AppData.ClampMin(n / 25, 1);
                        DrawGenerationRate(g,
                            x1, y1, generation, gender, num, r);
                        x1 -= AppData.ClampMax(num, 2) * 11;
                    }
                }
            }
                      
            g.PopClip();

            g.SetColor(AppData.ColorWhite);
            g.DrawStringBold(route.name_, a + 3, b + 4, AppData.ColorBlack);

            Lib.FillBox(g, a + 3, b + 18, 154, 19, Color(195, 231, 247));
            g.SetColor(AppData.ColorBlue);
            g.DrawString("运费", a + 49, b + 23);
            g.SetColor(AppData.ColorBlack);
            g.DrawString(LT("<0>元～", Comma(route.GetFareMin())), a + 117, b + 23, 4);
            g.DrawString(LT("<0>元", Comma(route.GetFareMax())), a + 155, b + 23, 4);
            
            g.PopFont();

            // A running route gets a translucent black overlay and a sprite that shifts by 1 px
            // every 10 counts of loopCounter_. It also shows the period month plus 1 and the
            // platform number plus 1, so stored zero-based values read from 1.
            if (platformNo != -1) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, 218, 40);
                apdat_.resCom_.DrawSeb(g, x + 19, y + 21 + loopCounter_ / 10 % 2, 
                    128, groundUnderAffinity);
                g.SetColor(AppData.ColorWhite);
                g.DrawStringBold(LT("<0>月目", route.GetPeriodMonth() + 1),
                    x + 29, y + 23, AppData.ColorBlack, 2);
                g.DrawStringBold(LT("<0>号线运行中", platformNo + 1),
                    x + 109, y + 20, AppData.ColorBlack, 34);
            }

            // Merely drawing the card sets deleteNew_ on the route.
            route.deleteNew_ = true;
        }

        /// <summary>
        /// Splits num icons of sprite 74 across two rows, with frame generation * 2 + gender; for
        /// example, generation 1 and gender 1 use frame 3. Row 1 draws up to 2 icons on the base
        /// line. Row 0 draws only the icons beyond the second, 7 px higher and offset 5 px right,
        /// and only when num &gt; 2.
        /// </summary>
        private void DrawGenerationRate(Graphics g, int x, int y, 
                int generation, int gender, int num, int line) {
            if (line == 0 && num > 2) {
                for (int b = num - 2, i = 0; i < b; i++) {
                    apdat_.resCom_.DrawSeb(g, x + 5 - i * 11,
                        y - 7, 74, generation * 2 + gender);
                }
            } else if (line == 1) {
                for (int b = AppData.ClampMax(num, 2), i = 0; i < b; i++) {
                    apdat_.resCom_.DrawSeb(g, x - i * 11, y,
                        74, generation * 2 + gender);
                }
            }
        }

        /// <summary>
        /// Draws the placeholder card for a route not yet found.
        /// </summary>
        private void DrawUnfindedRouteBox(Graphics g, int x, int y, 
                RouteData route) {
            Lib.FillBox(g, x, y, 218, 40,
                    AppData.ColorWhite, Color(57, 52, 83));
            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            g.DrawString("？？？？", x + 15, y + 20, 32);

            int mapId = apdat_.map_.GetMapData().id_;

            // The number shown is route.foundRoutePoints_ for the current map's id, so the array
            // must cover every map id.
            g.DrawString(LT("路线点数 <0>发现",
                route.foundRoutePoints_[mapId]), x + 122, y + 20, 32);

            g.PopFont();
        }

        //生成边框        

        private void DrawGenerationBox(Graphics g, int x, int y, int generation) {
            // Frames generation * 2 and generation * 2 + 1 of sprite 74 are the two gender
            // variants, the same pairing DrawGenerationRate uses.
            apdat_.resCom_.DrawSeb(g, x, y, 81);
            apdat_.resCom_.DrawSebAnchor(g, x + 23, y + 1, 82, generation, 2);
            apdat_.resCom_.DrawSeb(g, x + 1, y + 24, 59, 0);
            apdat_.resCom_.DrawSeb(g, x + 8, y + 16, 74, generation * 2);
            apdat_.resCom_.DrawSeb(g, x + 38, y + 24, 59, 1);
            apdat_.resCom_.DrawSeb(g, x + 26, y + 16, 74, generation * 2 + 1);
        }
        
        //研究物名と数を表示する枠

        private void DrawResearchTypeNumBox(Graphics g, int x, int y, int type) {            
            Lib.FillGradationRect2(g, x, y, 73, 28, AppData.ColorWhite,
                Color(161, 198, 243), Color(63, 139, 231));
            g.SetColor(AppData.ColorWhite);
            g.DrawString(AppData.ResearchStrs[type], x + 24, y + 14);

            ResearchManager instance = ResearchManager.GetInstance();
            
            // The number circle shows how many research items of this type ResearchManager reports
            // as unlocked.
            apdat_.DrawNumberCircle(g, x - 1, y - 1,
                instance.GetNumUnlockedResearchOf(type));
        }

        /// <summary>
        /// Scroll-list renderer in which the list index is the researcher slot index.
        /// </summary>
        private void ResearchListBoxRender(Graphics g, int index, int x, int y) {
            DrawResearchBox(g, x, y, index);
        }

        /// <summary>
        /// Draws one 222x50 slot row, choosing its look by comparing the index with
        /// GetOpenSlotsNum.
        /// </summary>
        private void DrawResearchBox(Graphics g, int x, int y, int index) {
            int x1 = x + 2, y1 = y + 2;

            ResearchManager instance = ResearchManager.GetInstance();
            Researcher researcher = instance.GetResearcher(index);

            int openSlotsNum = instance.GetOpenSlotsNum();

            g.PushFont(10);
            // The first closed slot (index equal to the open count) offers the next slot for its
            // coin cost. Later slots are drawn locked under a dark overlay. Open slots without a
            // researcher invite recruitment, and the rest show the researcher. For example, with 3
            // open slots, indexes 0 to 2 are usable, 3 can be bought, and 4 and up are locked.
            if (index == openSlotsNum) {
                Lib.FillBox(g, x, y, 222, 50,
                    Color(112, 112, 108), AppData.ColorGray);
                Lib.FillBox(g, x1, y1, 46, 46,
                    Color(104, 104, 88));
                apdat_.resCom_.DrawSebAnchor(g, x1 + 23, y1 + 23, 62, 34);

                apdat_.resCom_.DrawSeb(g, x + 65, y + 17, 55);
                apdat_.DrawNumImage(g, instance.GetOpenSlotCoinCost(),
                    26, x + 83, y + 20, 1, false, 100);
                g.SetColor(AppData.ColorWhite);
                g.DrawString("研究员追加", x + 110, y + 25, 32);
            } else if (index > openSlotsNum) {
                //開いたスロット(SlotsNum)より後のスロットは灰色表示
                Lib.FillBox(g, x, y, 222, 50,
                    Color(112, 112, 108), AppData.ColorGray);
                Lib.FillBox(g, x1, y1, 46, 46,
                    Color(104, 104, 88));
                Lib.FillAlpha(g, Lib.BLACK, x, y, 222, 50);
                apdat_.resCom_.DrawSebAnchor(g, x1 + 23, y1 + 23, 62, 34);
            } else if (researcher == null) {
                Lib.FillBox(g, x, y, 222, 50,
                    Color(112, 112, 108), AppData.ColorGray);
                Lib.FillBox(g, x1, y1, 46, 46,
                    Color(104, 104, 88));
                g.SetColor(AppData.ColorWhite);
                g.DrawString("研究员募集", x + 111, y + 25, 34);
            } else {
                Character character = researcher.GetCharacter();
                // A just-hired researcher's row shows only a highlighted banner with the name,
                // instead of the figure and details.
                if (character.newEmploy_) {
                    Lib.FillBox(g, x, y, 222, 50,
                        Color(130, 154, 255), AppData.ColorWhite,
                        Color(48, 97, 199));
                    DrawStringBold(g,
                        LT("<0>采用", researcher.GetCharacter().name_),
                        x, y, 222, 50, AppData.ColorBlack,
                        34, AppData.ColorWhite);
                } else {
                    Lib.FillBox(g, x, y, 222, 50,
                        Color(224, 224, 212), AppData.ColorWhite);
                    Lib.FillBox(g, x1, y1, 46, 46, Color(204, 204, 176));
                    apdat_.DrawHuman(g, x1 + 22, y1 + 44, 1, 
                        loopCounter_, character, 100, -1);
                    if (researcher.IsRunning()) {
                        apdat_.resCom_.DrawSeb(g, x1 + 2, y1 + 2, 83);
                        apdat_.resCom_.DrawSeb(g, x1, y1 + 36, 84);
                        // The remaining time is divided by 3600 and shown as at least 1. For
                        // example, 7300 gives 2, and anything under 3600 shows 1.
                        int remainingTime = 
                            researcher.GetRemainingTime();
                        int remainingDays = AppData.ClampMin(
                            remainingTime / 60 / 60, 1);

                        apdat_.DrawNumImage(g, remainingDays, 77,
                            x1 + 44 - 4, y1 + 37, 4, false, 100);
                        apdat_.resCom_.DrawSebAnchor(g, x1 + 44, y1 + 37,
                            77, 27, 4);
                    }
                    int width;
                    String msg;
                    if (researcher.IsRunning()) {
                        width = 189;
                        ResearchData research = researcher.GetResearch();
                        msg = LT("现在 <0>实施中", research.name_);
                    } else {
                        width = 119;
                        msg = "怎么办？";
                    }
                    apdat_.DrawFukidashi(g, msg, AppData.ColorBlack,
                        x + 27, y + 2, width, 25, 11, 34, true, 0);
                    // The delay warning blinks, visible while loopCounter_ / 20 is even, which
                    // gives 20 counts on and 20 off.
                    if (researcher.IsDelay() && loopCounter_ / 20 % 2 == 0) {
                        g.SetColor(AppData.ColorRed);
                        g.DrawStringBold("延迟中…", x + 211, y + 8,
                            AppData.ColorWhite, 4);
                    }
                    //未開始の場合「指示」表示
                    if (!researcher.IsRunning()) {
                        Lib.FillBox(g, x + 159, y + 4, 61, 16, 
                            Color(236, 240, 227), Color(212, 218, 201));
                        g.SetColor(AppData.ColorBlack);
                        g.DrawString("指示", x + 159 + 30, y + 4 + 8, 34);
                    }
                    g.SetColor(AppData.ColorLightGray);
                    // Every 40 counts the bottom line switches between skill with level and name
                    // with salary.
                    if (loopCounter_ / 40 % 2 == 0) {
                        g.DrawString(LT("得意:<0>",
                            character.GetSkill().name_), x + 51, y + 34);
                        bool levelMax = researcher.IsLevelMax();
                        // At max level the row shows MAX in red. The "Lv" prefix is placed using
                        // the measured width of the level text, because both are right-aligned at
                        // x + 216.
                        String level = levelMax ? "MAX" :
                            "" + researcher.GetLevel();
                        g.DrawString("Lv", x + 216 -
                            Lib.StringWidth(g, level) - 1, y + 34, 4);
                        g.SetColor(levelMax ? AppData.ColorRed :
                            AppData.ColorLightGray);
                        g.DrawString(level, x + 216, y + 34, 4);
                    } else {
                        g.DrawString(character.name_, x + 51, y + 34);
                        g.DrawString("工资", x + 172, y + 34);
                        g.DrawString(LT("<0>万", researcher.GetSalary()),
                            x + 216, y + 34, 4);
                    }
                }
            }
            g.PopFont();
        }

        /// <summary>
        /// Draws the sum from ResearchManager.TotalSalary, with the label ending 8 px left of the
        /// box centre and the number starting 8 px right of it.
        /// </summary>
        private void DrawTotalSalary(Graphics g, int x, int y) {
            int totalSalary = ResearchManager.GetInstance().TotalSalary();

            Lib.FillBox(g, x, y, 224, 18,
                    Color(63, 108, 125), AppData.ColorWhite,
                    Color(112, 151, 163));
            g.PushFont(10);
            g.SetColor(AppData.ColorWhite);
            g.DrawString("合计工资", x + 112 - 8, y + 9, 36);
            g.DrawString(LT("<0>", totalSalary), x + 112 + 8, y + 9, 32);
            g.PopFont();
        }

        /// <summary>
        /// Turns each termScript row into a pair of [description, value] strings. The first int is
        /// a Script.Type and the second its main argument; ItemNum also reads a count from the
        /// third int. Rows of any other type keep both strings null.
        /// </summary>
        private string[][] CreateInvestTermStringTable(ResearchData research) {
            int[][] termScript = research.termScript_;
            string[][] table = new string[termScript.Length][];
            for (int i = 0; i < table.Length; i++) {
                table[i] = new string[2];
                int[] script = termScript[i];
                Script.Type type = (Script.Type)script[0];
                if (type == Script.Type.TownLevel) {
                    table[i][0] = LT("城镇LVが<0>", script[1]);
                    table[i][1] = LT("", 1);
                } else if (type == Script.Type.ItemTypeNum) {
                    table[i][0] = LT("道具收集了<0>种", script[1]);
                    table[i][1] = LT("", 1);
                } else if (type == Script.Type.ItemNum) {
                    ItemData item = apdat_.itemData_[script[1]];
                    // The tab separates the item name and the count, which fill <0> and <1> of the
                    // template.
                    table[i][0] = LT("道具:<0><1>个", item.name_ + "\t" + script[2]);
                    table[i][1] = LT("", 1);
                }
            }
            return table;
        }

        /// <summary>
        /// Page 0 draws ary1_ rows. Other pages draw ary2_ rows with their terms, so textTables_
        /// must be indexed in the same order as ary2_.
        /// </summary>
        private void BuildInvestListBoxRender(Graphics g, int index, int x, int y) {
            if (page_ == 0) {
                ResearchData research =
                    ary1_.ElementAt(index) as ResearchData;
                DrawBuildInvestBox(g, x, y, research);
            } else {
                ResearchData research =
                    ary2_.ElementAt(index) as ResearchData;
                DrawInvestTermBox(g, index, x, y, research);
            }
        }

        /// <summary>
        /// Drawing the row sets deleteNew_ on the research. The preview chip model is looked up by
        /// research.dataId_.
        /// </summary>
        private void DrawBuildInvestBox(Graphics g, int x, int y, 
                ResearchData research) {
            research.deleteNew_ = true;
            ChipModel model = apdat_.chipModels_[research.dataId_];
	     
            Lib.FillBox(g, x, y, 216, 36, 
                Color(193, 193, 193), AppData.ColorWhite); 
            
            int x1 = x + 2, y1 = y + 2;
            int size = 100;

            Lib.FillBox(g, x1, y1, 50, 32, Color(184, 204, 185));
            g.ClipRect(x1, y1, 50, 32, true);
            // Models wider or taller than one cell are drawn at half size inside the 50x32 cell.
            // At size 100 the draw point is (x1 - 5, y1 + 3); at size 50 it is (x1 + 10, y1 + 18),
            // because 29 * 50 / 100 truncates to 14.
            if (model.sizeWidth_ > 1 || model.sizeHeight_ > 1) {
                size = 50;
            }
            DrawScaledChipModel(g, model, x1 + 25 - 30 * size / 100,
                y1 + 32 - 29 * size / 100, size);
            g.PopClip();

            if (model.state_ == 1) {
                g.PushFont(10);
                g.SetColor(AppData.ColorWhite);
                g.DrawString("所有完成", x1 + 25, y1 + 21, 2);
                g.PopFont();        
            }

            if (research.new_) {
                apdat_.resCom_.DrawSeb(g, x1 + 1, y1 + 21, 65);
            }

            g.SetColor(AppData.ColorBlack);
            g.DrawString(LT("#<0>", research.number_), x + 78, y + 6, 4);
            g.DrawString(research.name_, x + 85, y + 6);
            g.PushFont(10);
            g.SetColor(AppData.ColorLightGray);
            g.DrawString(LT("所要:<0>",
                LT("<0>时间", research.periodHour_)), x + 56, y + 21);
            g.PopFont();
            // The cost colour depends on CheckPoint(research.cost_). The currency icon sits left
            // of the right-aligned number, using the width DrawNumImage returns.
            int color = apdat_.CheckPoint(research.cost_) ?
                NUM_COLOR_ENOUGH : NUM_COLOR_SHORT;
            int charWidth = apdat_.DrawNumImage(g,  Comma(research.cost_),
                color, x + 209, y + 22, 4, false, 100);
            DrawCurrencyIcon(g, research.currency_, x + 209 - charWidth - 2, y + 20, 4);
        }

        private void DrawInvestTermBox(Graphics g, int index, int x, int y,
                ResearchData research) {
            Lib.FillBox(g, x, y, 216, 36, Color(164, 164, 164),
                    Color(210, 215, 217));
            apdat_.resCom_.DrawSeb(g, x + 10, y + 8, 62);

            g.PushFont(10);
            DrawString(g, LT("#<0>", research.number_), x + 17, y + 25, 2,
                AppData.ColorBlack);
            g.PopFont();
            
            // Each term takes a 16 px line, with its value string right-aligned 177 px further
            // right and 18 px lower.
            string[][] terms = textTables_[index];
            for (int i = 0; i < terms.Length; i++) {
                int x1 = x + 35;
                int y1 = y + 4 + i * 16;

                DrawString(g, terms[i][0], x1, y1, 1, AppData.ColorBlack);
                g.PushFont(10);
                DrawString(g, terms[i][1], x1 + 177, y1 + 18, 4, AppData.ColorBlue);
                g.PopFont();
            }
        }

        /// <summary>
        /// Builds the confirmation dialog, with the unlock cost embedded in the button label.
        /// </summary>
        private SubForm MakeInvestUnlockDialog(ResearchData research){
            return MakeDialog("确认要解锁吗",
                "[c" + research.unlockCost_ + "]解除", 0, "信息");
        }

        /// <summary>
        /// Unlocks the ary2_ entry at select_ when there are enough coins. The coins are subtracted
        /// before the manager unlocks the research. Then the Init matching type_ rebuilds the
        /// lists, so the scroll list's counts can be reset from the new ary2_ size and scrolled to
        /// the top. The message uses the research fetched before the rebuild.
        /// </summary>
        private void UnlockResearch() {
            ResearchData research = (ResearchData)
                ary2_.ElementAt(select_);
            if (apdat_.CheckCoin(research.unlockCost_)) {
                apdat_.SubCoin(research.unlockCost_);
                ResearchManager.GetInstance().UnlockResearch(research);
                if (type_ == 34) {
                    InitTrainDevelop();
                } else if (type_ == TYPE_TOWN_DEVELOP) {
                    InitTownDevelop();
                } else if (type_ == 30) {
                    InitBuildInvest();
                }
                scrollList_.SetElementsNum(
                    ary2_.Size());
                scrollList_.SetElementsMaxNum(
                    ary2_.Size());
                scrollList_.ResetScroll();
                Push(CreateMessageBox("#" + research.number_ + " " +
                    research.name_ + " 已解锁!\n现在可以研究"));
            } else {
                //コインなし
                apdat_.ExecNotEnoughEvent(2);
            }
        }

        /// <summary>
        /// Returns the counts for mail types 0 to 2, in type order.
        /// </summary>
        private int[] GetMailsNumEachType() {
            int[] result = new int[3];
            for (int i = 0; i < result.Length; i++) {
                result[i] = MailManager.GetMailsNumTypeOf(i);
            }
            return result;
        }

        /// <summary>
        /// The count circle hangs off the top-left corner and is drawn only for non-zero counts.
        /// </summary>
        private void DrawMailsNumBox(Graphics g, int x, int y, 
                int mailType, int num) {
            g.SetColor(AppData.ColorLightGray);
            g.DrawRect2(x + 1, y + 1, 62, 22);
            Lib.FillBox(g, x, y, 62, 22,
                AppData.ColorLightGray, Color(232, 232, 232));
            g.SetColor(AppData.ColorBlack);
            g.DrawString(MailData.MailStrs[mailType], x + 31, y + 11, 34);
            if (num > 0) {
                apdat_.DrawNumberCircle(g, x - 7, y - 1, num);
            }
        }

        /// <summary>
        /// Draws three boxes 70 px apart, one per mail type, querying MailManager for each count.
        /// </summary>
        private void DrawMailsNumBoxList(Graphics g, int x, int y) {
            for (int i = 0; i < 3; i++) {
                int x1 = x + i * 70, y1 = y;
                DrawMailsNumBox(g, x1, y1, i, MailManager.GetMailsNumTypeOf(i));
            }
        }

        private void MailBoxListBoxRender(Graphics g, int index, 
                int x, int y) { 
            DrawMailListBox(g, index, x, y);
        }

        /// <summary>
        /// Draws one mail row, or nothing when MailManager has no mail at this index. Year and
        /// month are stored zero-based and shown plus 1, with a tab splitting them between
        /// &lt;0&gt; and &lt;1&gt;.
        /// </summary>
        private void DrawMailListBox(Graphics g, int index, int x, int y) {
            Mail mail = MailManager.GetMail(index);
            if (mail == null) {
                return;
            }
            MailData data = mail.mailData_;
            int year = mail.year_ + 1, month = mail.month_ + 1;

            Lib.FillBox(g, x, y, 218, 22, 
                    Color(196, 196, 196), AppData.ColorWhite);
            g.SetColor(AppData.ColorLightGray);
            g.DrawString(LT("<0>年<1>月", "" + year + "\t" + month),
                x + 8, y + 6);

            // The icon depends on mail type. Type 0 shows the sender: character id 0 through
            // DrawChara, characters with an imgId_ through their event image, and others as a
            // generic figure. Type 1 always shows the figure, and type 2 shows a fixed sprite.
            if (data.type_ == 0) {
                g.ClipRect(x + 61, y + 1, 30, 20, true);
                Character character = mail.charaData_;
                if (character.id_ == 0) {
                    apdat_.DrawChara(g, x + 77, y + 27, 38, 
                        loopCounter_, 28, 100);
                } else if (character.imgId_ != -1) {
                    apdat_.DrawEventChara(g, x + 77, y + 27,
                        character, false);
                } else {
                    apdat_.DrawHuman(g, x + 77, y + 27, 1, 
                        loopCounter_, character, 100, -1);
                }
                g.PopClip();
            } else if (data.type_ == 1) {
                g.ClipRect(x + 66, y + 1, 20, 20, true);
                apdat_.DrawHuman(g, x + 77, y + 27, 1, 
                    loopCounter_, mail.charaData_, 100, -1);
                g.PopClip();
            } else if (data.type_ == 2) {
                apdat_.resCom_.DrawSeb(g, x + 65, y + 1, 85);
            }

            string title;
            // Type 2 titles come from the news entry whose id is script_[0][1] and are drawn in
            // blue. Other types use the mail data's own name.
            if (data.type_ == 2) {
                int id = data.script_[0][1];
                title = apdat_.news_[id].title_;
                g.SetColor(AppData.ColorBlue);
            } else {
                title = data.name_;
                g.SetColor(AppData.ColorBlack);
            }
            g.PushFont(10);
            g.ClipRect(x + 92, y + 1, 123, 20, true);
            g.DrawString(title, x + 92, y + 11, 32);
            g.PopClip();
            g.PopFont();
            
            //cチェックがついた場合、   チェックのグラフィックが表示；
            if (frame2_ > 0 && index == select_) { 
                apdat_.resCom_.DrawSeb(g, x + 198, y + 8, 2);
            }
            // Read mails are dimmed, except those whose category_ is 0.
            if (mail.read_ && data.category_ != 0) {
                Lib.FillAlpha(g, Lib.BLACK, x, y, 218, 22);
            }
        }

        //typeに対応して、    メール実行を行う
        private void OnMailButtonClicked(Mail mail) {
            // Category 2 mails carry a research result. An item id is taken from the first script
            // row only when that row is SCR_ITEM, and itemReceived_ is set before any reward runs.
            // Research type 1 grants a chip and type 0 a car, both passing itemId on to the
            // script. The mail is always removed at the end of this branch.
            MailData mailData = mail.mailData_;
            if (mailData.category_ == 2) {
                ResearchData researchData = mail.researchData_;
                int itemId = -1;
                if (mailData.script_.Length > 0) {
                    int[] script = mailData.script_[0];
                    if (script[0] == AppData.SCR_ITEM) {
                        itemId = script[1];
                    }
                }
                mail.itemReceived_ = true;
                if (researchData.type_ == 1) {
                    apdat_.ExecuteScript(new int[] { AppData.SCR_CHIP, researchData.dataId_, itemId },
                        String.Empty, -1);
                } else if (researchData.type_ == 0) {
                    apdat_.ExecuteScript(new int[] { AppData.SCR_CAR, researchData.dataId_, itemId },
                        String.Empty, -1);
                } else if (researchData.type_ == 2) {
                    // The town-development bonus reads bonusValues_ by position. [0] is added as
                    // extra property to every character in state 1, [6] is population, [3] is
                    // route points, and [2] is a character id, where -1 means none.
                    int coinNum = researchData.bonusValues_[0];
                    int population = researchData.bonusValues_[6];
                    int routePoints = researchData.bonusValues_[3];
                    foreach (Character character in apdat_.characters_) {
                        if (character.state_ == 1) {
                            character.AddExtraProperty(coinNum);
                        }
                    }
                    // extraCoins is read from save slot 18 before the population and route points
                    // are added, and is passed unchanged to the completion form. The item get
                    // event, when present, is pushed after that form.
                    int extraCoins = apdat_.save_.ints[18];
                    int charaId = researchData.bonusValues_[2];
                    if (charaId != -1) {
                        apdat_.ExecuteScript(new int[] { AppData.SCR_CHARA, charaId },
                            String.Empty, -1);
                    }
                    apdat_.AddPopulation(population, false);
                    apdat_.AddRoutePoint(routePoints);
                    apdat_.Push(CreateTownDevelopComplete(coinNum, population,
                        routePoints, extraCoins));
                    if (itemId != -1) {
                        apdat_.Push(MakeGetEvent(EventData.EVENT_TYPE_GET_ITEM, itemId, 1, false));
                    }
                }
                MailManager.RemoveMail(mail);                
            } else if (mailData.category_ == 3) {
                MailManager.ExecScript(mail, true);
                if (mailData.Check(1)) {
                    MailManager.RemoveMail(mail);
                }
            }
        }

        private void DrawResearcherLevelUpItemIcon(Graphics g, 
                int x, int y, int itemId, bool addable) {
            // An empty slot (-1) is a green box, labelled only when addable and always dimmed by
            // the overlay. Any other id draws that item's icon.
            if (itemId == -1) {
                Lib.FillBox(g, x, y, 32, 32, Color(60, 0x85, 0x4e),
                    Color(0xa7, 0xe5, 0xb5));
                if (addable) {
                    g.SetColor(AppData.ColorWhite);
                    g.DrawString("追加", x + 16, y + 16, 34);
                }
                Lib.FillAlpha(g, Lib.BLACK, x, y, 32, 32);
            } else {
                ItemData itemData = apdat_.itemData_[itemId];
                DrawItemIcon(g, itemData, x, y, false, false, false, false);
            }
        }

        private void ResearcherLevelUpItemListBoxRender(Graphics g, int index, 
                int x, int y) {
            ItemData item = ary1_.ElementAt(index) as ItemData;
            DrawItemIcon(g, item, x, y, true, true, false, true);
        }

        /// <summary>
        /// Uses the same page_ split as BuildInvestListBoxRender, with train-development rows from
        /// ary1_ on page 0.
        /// </summary>
        private void TrainDevelopListBoxRender(Graphics g, int index, int x, int y) {
            if (page_ == 0) {
                ResearchData research =
                    ary1_.ElementAt(index) as ResearchData;
                DrawTrainDevelopBox(g, x, y, research);
            } else {
                ResearchData research =
                    ary2_.ElementAt(index) as ResearchData;
                DrawInvestTermBox(g, index, x, y, research);
            }
        }
    }
}
