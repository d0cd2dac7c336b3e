/*
 * Runs the per-frame init, update and draw steps of four SubForm screens: the main menu, the build
 * list, station expansion and floor selection. Each Update method first handles a pending dialog_
 * result, then reacts to a key pulse or soft-label press. It returns the result of Push, Pop or a
 * form-manager call, or true to keep the screen running. State passes between Init, Update, Draw
 * and the static factories through shared fields: select_ (the highlighted main entry or option),
 * select2_ (the sub-list index), subMenus_, menus_, aryList_, value1_/value2_/bool1_ and mode_. A
 * dialog flow sets dialog_ and its dialogId_ before Push, so the next update can match the id
 * against result_.
 */
using System;
using System.Linq;
using kairo.common.cfg;
using lobi;
using ext.util;
using game;
using java.lang;
using java.util;
using kairo.unity.api;
using kairo.unity.form;
using kairo.unity.native;
using kairo.unity.ui;
using kairo.unity.util;
using system.install;
using kairo.unity.surface;
using system;
using U = UnityEngine;
using data;
using main;
using surface;
using system.billing;
using system.form;

namespace form
{
    public partial class SubForm : MyFormBase
    {
        #region メインメニュー
        #region update
        /// <summary>
        /// Per-frame handler for the main menu. Any path that opens, replaces or closes a form
        /// returns that call's result. Every other path falls through to return true.
        /// </summary>
        bool UpdateMainMenu()
        {
            // Advances the animations of sprite sets 65 and 107, which DrawMainMenu draws as the
            // "new" and "sale" badges.
            apdat_.resCom_.seb[65].Frame();
            apdat_.resCom_.seb[107].Frame();

            // dialog_ is cleared before its result is read, so each result is handled once. A
            // branch that opens a follow-up dialog assigns the field again.
            if (dialog_ != null)
            {
                var d = dialog_;
                dialog_ = null;

                // In the purchase dialog, result 0 leads to a second confirmation tagged
                // DLGID_HIGHSPEED_MODE_RENTAL. Result 1 opens a BillingForm for billing item 1.
                if (d.dialogId_ == DLGID_PURCHASE_HIGHSPEED_MODE)
                {
                    if (d.result_ == 0)
                    {
                        // The message warns that the mode stops when the game restarts. Confirming
                        // it is handled by the DLGID_HIGHSPEED_MODE_RENTAL branch on a later
                        // frame.
                        dialog_ = MakeDialog(1, "重启游戏的话\n高速模式就会中断。\n" + "※游戏中断后会被关闭。", LT("", 20), 0, "确认", null);
                        dialog_.dialogId_ = DLGID_HIGHSPEED_MODE_RENTAL;
                        dialog_.fontSize_ = 10;
                        return Push(dialog_);
                    }
                    else if (d.result_ == 1)
                    {
                        var b = MyBilling.GetInstance();
                        var f = new BillingForm(3);
                        f.item_ = b.GetItem(1);
                        return formMan_.Push(f);
                    }
                }
                else if (d.dialogId_ == DLGID_HIGHSPEED_MODE_RENTAL)
                {
                    if (d.result_ == 0)
                    {
                        // RentHighspeedMode is called only inside the PayCost callback. If PayCost
                        // never invokes the callback, the mode is not granted.
                        apdat_.PayCost(20, 2, paid2 =>
                        {
                            apdat_.RentHighspeedMode();
                        });
                        // 支払い決定
                        return true;
                    }
                }
                else if (d.dialogId_ == DLGID_EXIT)
                {
                    // The buttons are built as "否\t是", so result 1 is the second, affirmative
                    // button. RemoveAllForms then closes the whole form stack.
                    if (d.result_ == 1)
                        return formMan_.RemoveAllForms();
                }
            }

            // サブメニューの更新
            var ret1 = scrollList_.Update(true);

            // 決定
            if (canvas_.CheckKeyPulse(CR))
            {
                // mid is the id of the highlighted sub-menu entry, not its position in the list.
                var mid = subMenus_[select2_];
                // A locked entry only fires event 13 and consumes the key, so no form opens.
                if (!apdat_.IsMenuOpen(mid))
                {
                    apdat_.ExecEvent(13, null, string.Empty, -1);
                    return true;
                }
                // Ids 13 and 14 are skipped here. Their "new" mark is cleared further down, and
                // only when the KairoClub package is installed.
                if (mid != 13 && mid != 14)
                    apdat_.DeleteSubMenuNew(mid);

                // select_ picks the main tab. Each branch maps the sub-menu ids of that tab to the
                // screen they open.
                if (select_ == 0)
                {
                    if (mid == 4)
                    {
                        // The menu is popped before the push, so SubForm(12) replaces this menu
                        // instead of stacking above it.
                        Pop();
                        return Push(new SubForm(12));
                    }
                    else if (mid == 5)
                    {
                        // With no expandable areas, event 82 fires and the menu stays open.
                        if (apdat_.map_.GetExpandableAreaNum() == 0)
                        {
                            // 物件無し
                            apdat_.ExecEvent(82, null, string.Empty, -1);
                            return true;
                        }
                        apdat_.ExecEvent(40, null, string.Empty, -1);
                        // Switches the game form to expand mode 0 and shows an assist popup. It
                        // then pops this menu so the player can pick a spot on the map.
                        apdat_.frmGame_.ExpandMode(0);
                        PopupSystem.GetInstance().CreatePopup(
                            Popup.Type.Assist,
                            28,
                            "请选择一个场所",
                            true,
                            string.Empty);
                        return Pop();
                    }
                    else if (mid == 6)
                    {
                        // A null result means no area can be added. Event 83 fires and the menu
                        // stays open.
                        var a = apdat_.map_.GetYoungestAddableArea();
                        if (a == null)
                        {
                            apdat_.ExecEvent(83, null, string.Empty, -1);
                            return true;
                        }
                        // This branch pops first, then switches to expand mode 1 and makes the
                        // area's floor visible if it is hidden. It then queues a camera move whose
                        // callback fires event 42 and shows the popup. Control reaches the final
                        // return true.
                        Pop();
                        apdat_.frmGame_.ExpandMode(1);
                        if (!apdat_.frmGame_.IsVisible(a.floor_))
                            apdat_.frmGame_.ChangeFloorVisible(a.floor_, true);
                        var p = apdat_.map_.GetAreaCenter(a.floor_, a.rect_);
                        // The camera targets the center of the area, computed from its floor and
                        // rect.
                        apdat_.Push(CreateCameraMove(p, () =>
                        {
                            apdat_.ExecEvent(42, null, string.Empty, -1);
                            PopupSystem.GetInstance().CreatePopup(
                                Popup.Type.Assist,
                                28,
                                "请选择一个场所",
                                true,
                                string.Empty);
                        }));
                    }
                }
                else if (select_ == 1)
                {
                    if (mid == 7)
                    {
                        return Push(
                            new SubForm(SubForm.TYPE_RESEARCH));
                    }
                    else if (mid == 8)
                    {
                        return Push(
                            new SubForm(TRAINSET_SELECT));
                    }
                    else if (mid == 9)
                    {
                        return Push(CreateRouteSelect(null));
                    }
                    else if (mid == 10)
                    {
                        return Push(new SubForm(SubForm.TYPE_TARGET_CUSTOMER_SELECT));
                    }
                }
                else if (select_ == 2)
                {
                    if (mid == 11)
                    {
                        return Push(CreateItemBox(0));
                    }
                    else if (mid == 12)
                    {
                        return Push(new SubForm(SubForm.TYPE_SHOP_SELECT));
                    }
                    else if (mid == 13)
                    {
                        // Event 68 fires before the "new" mark is removed. The mark is only
                        // removed when the KairoClub package is installed.
                        apdat_.ExecEvent(68, null, string.Empty, -1);
                        // ゲームはもう使っているので、上記の実行後に申し訳ないが外す
                        if (KairoPlugin.IsInstalledApplication(KairoClub.PACKAGE_NAME))
                        {
                            apdat_.DeleteSubMenuNew(mid);
                        }
                        return Push(new InstallForm(0));
                    }
                    else if (mid == 14)
                    {
                        // Same sequence as id 13, but with event 69 and a Lobi chat form on the
                        // general channel.
                        apdat_.ExecEvent(69, null, string.Empty, -1);
                        // ゲームはもう使っているので、上記の実行後に申し訳ないが外す
                        if (KairoPlugin.IsInstalledApplication(KairoClub.PACKAGE_NAME))
                        {
                            apdat_.DeleteSubMenuNew(mid);
                        }
                        return Push(CreateLobi(0, MyLobi.CHAT_NUMBER_GENERAL));
                    }
                    else if (mid == 21)
                    {
                        return Push(new SubForm(SubForm.TYPE_HIGHSCORE));
                    }
                }
                else if (select_ == 3)
                {
                    if (mid == 15)
                    {
                        return Push(new SubForm(20));
                    }
                    else if (mid == 16)
                    {
                        return Push(new SubForm(40));
                    }
                    else if (mid == 17)
                    {
                        return Push(new SubForm(SubForm.TYPE_BALANCE_REPORT));
                    }
                    else if (mid == 18)
                    {
                        return Push(new SubForm(6));
                    }
                    else if (mid == 19)
                    {
                        return Push(new SubForm(4));
                    }
                    else if (mid == 20)
                    {
                        return Push(new SubForm(5));
                    }
                    else if (mid == 22)
                    {
                        // The game is saved and reservedAllInit_ is set before the current form
                        // switches to the title form.
                        apdat_.OnSaveGame(true);
                        apdat_.reservedAllInit_ = true;
                        return formMan_.ChangeCurrentForm(apdat_.frmTitle_);
                    }
                    else if (mid == 23)
                    {
                        // Opens the exit confirmation. Its result is read by the DLGID_EXIT branch
                        // at the top of this method on a later frame.
                        dialog_ = MakeDialog("结束游戏", "否\t" + "是", 0, "信息");
                        dialog_.dialogId_ = DLGID_EXIT;
                        return Push(dialog_);
                    }
                }
            }

            // ミッション
            else if (canvas_.CheckKeyPulse(Canvas.KEY_USER1))
            {
                // The mission key is gated on the open state of menu id 24. When that menu is
                // closed, the key behaves like a locked sub-menu entry.
                if (!apdat_.IsMenuOpen(24))
                {
                    apdat_.ExecEvent(13, null, string.Empty, -1);
                    return true;
                }

                // ミッション中断状態なら、再開
                var mm = MissionManager.GetInstance();
                // A suspended mission is resumed. Otherwise event 100 fires and a new mission
                // starts.
                if (mm.IsSuspended())
                {
                    mm.ResumeMission();
                    return true;
                }
                else
                {
                    apdat_.ExecEvent(100, null, string.Empty, -1);
                    mm.StartMission();
                    return true;
                }
            }

            else if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN))
            {
                // Wraps downward: with 4 menus, select_ 3 becomes 0. AddSubMenu rebuilds the sub
                // list for the new tab, and the soft labels are refreshed.
                select_ = (select_ + 1) % menus_.Length;
                AddSubMenu(SUB_MENU[select_], true);
                UpdateSoftLabel();
            }

            else if (canvas_.CheckKeyRepeat(Canvas.KEY_UP))
            {
                // Adding menus_.Length before the modulo keeps the value non-negative. With 4
                // menus, select_ 0 becomes (0 - 1 + 4) % 4 = 3.
                select_ = (select_ - 1 + menus_.Length) % menus_.Length;
                AddSubMenu(SUB_MENU[select_], true);
                UpdateSoftLabel();
            }
            else
            {
                // Soft label 3 closes the menu, 7 opens SubForm(6) and 11 opens the site URL.
                // These are the labels UpdateSoftLabel assigns.
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
                else if (apdat_.IsPushSoftLabel(7))
                {
                    return Push(new SubForm(6));
                }
                else if (apdat_.IsPushSoftLabel(11))
                {
                    Canvas.OpenBrowser(Config.URL_SITE);
                }
            }

            return true;
        }

        /// <summary>
        /// Acts only when type_ is 2. If the selected main entry maps to 3, label 11 replaces label
        /// 7 beside label 3, which switches the extra button between the browser link and
        /// SubForm(6).
        /// </summary>
        void UpdateSoftLabel()
        {
            if (type_ == 2)
            {
                if (MAIN_MENU[select_] == 3) // その他
                {
                    base.SetSoftLabel(AppData.softLabels_[11], AppData.softLabels_[3], null, null);
                }
                else
                {
                    base.SetSoftLabel(AppData.softLabels_[7], AppData.softLabels_[3], null, null);
                }
            }
        }
        #endregion

        #region draw
        /// <summary>
        /// Draws the main tabs on the left and the scrolling sub-menu list to their right, then the
        /// tutorial pointer, the bottom box and the speed button.
        /// </summary>
        void DrawMainMenu(Graphics g)
        {
            apdat_.DrawMailIcon(g, true);

            // ゲーム画面が真ん中にあることが必要
            int[] cs = AppData.SetOffsetPos(g, 0, 264, 0, view_.GetGameHeight(), Lib.ANCHOR_HEIGHT_CENTER);
            // The computed origin is kept; only a vertical offset below 35 is raised to 35, which
            // stops the menu from starting above that line.
            if (cs[1] < 35)
            {
                g.SetOrigin(cs[0], 35);
            }

            // Elements 4 and 5 of each sprite record are used below as the sizes for layout,
            // culling and touch areas.
            int[] sp = apdat_.resCom_.seb[14].GetSprite(0, 0);
            int rsw = sp[4];

            sp = apdat_.resCom_.seb[15].GetSprite(0, 0);
            int rsw2 = sp[4];
            int rsh2 = sp[5];

            sp = apdat_.resCom_.seb[13].GetSprite(0, 0);
            int rsw3 = sp[4];
            int rsh3 = sp[5];

            sp = apdat_.resCom_.seb[12].GetSprite(0, 0);
            int rsw4 = sp[4];
            int rsh4 = sp[5];

            apdat_.resCom_.DrawSeb(g, 0, 0, 14);
            apdat_.resCom_.DrawSeb(g, rsw - 1, 0, 11);

            int h = 48;

            // The highlight sprite sits on row select_, with rows 48 pixels apart. Row 2, for
            // example, is highlighted at y = 96.
            apdat_.resCom_.DrawSeb(g, 0, select_ * h, 15);





            // メインメニュー
            var tutori = TutorialManager.GetInstance();
            for (int i = 0; i < menus_.Length; ++i)
            {
                int x = 0;
                int y = i * h;

                int m = menus_[i];
                // The selected row uses black text shifted 3 pixels right. The other rows use bold
                // white text with a gray outline.
                if (i == select_)
                {
                    g.SetColor(AppData.DEF_COLOR_BLACK);
                    g.DrawString(MENU_STR[m], x + 33, y + 21);
                }
                else
                {
                    g.SetColor(AppData.DEF_COLOR_WHITE);
                    g.DrawStringBold(MENU_STR[m], x + 30, y + 21, Lib.GetColorOfRGB(70, 70, 70));
                }

                // Draws frame i of sprite set 13 as the tab icon. Half the sprite's stored sizes
                // are passed as scale arguments.
                apdat_.DrawSebScale(g, x, y + 12, apdat_.resCom_.seb[13], i, rsw3 / 2, rsh3 / 2);

                // A count badge appears when the tab has unseen sub-menus, and a separate "new"
                // sprite appears when the tab itself is flagged.
                int newNum = apdat_.GetSubMenuNewNum(i);
                if (newNum > 0)
                {
                    apdat_.DrawNumberCircle(g, x + 1, y + 8, newNum);
                }
                if (apdat_.IsMainMenuNew(i))
                {
                    apdat_.resCom_.DrawSeb(g, x + 1, y + 36, 65);
                }

                // The touch id ORs the row index into the low bits of a fixed flag, so a tap on
                // row 2 reports 131072 | 2.
                GameView.AddTouch(g, 3, x, y, rsw2, rsh2, 131072 | i, TouchOption.Create().Margin(0, 0, 0, 0));
            }//for







            #region サブメニュー

            // The sub list starts 9 pixels right of the main menu background, whose width comes
            // from sprite 14.
            int rx = rsw + 9;
            int ry = 9;

            int ew = scrollList_.GetElementHeight();

            int ew2 = rsw4;
            // The scroll bar, the list touch area and a clip rect are set up before the elements
            // are drawn. PopClip after the loop closes the clip.
            scrollList_.DrawScrollBar(g, rx + ew2 + 2, ry);
            scrollList_.AddAreaTouch(g, rx, ry, ew2);
            scrollList_.ClipRect(g, rx, ry, ew2);

            int scroll = scrollList_.GetScroll();
            int listWidth = scrollList_.GetWidth();
            int listAreaHeight = scrollList_.GetAreaHeight();

            for (int i = 0; i < subMenus_.Length; ++i)
            {
                var x = rx;
                // Rows are i / listWidth. With listWidth 1, element height 40, i = 3 and scroll
                // -20, y = 9 + 120 - 20 = 109.
                var y = ry + ew * (i / listWidth) + scroll;
                // Elements entirely above or below the visible area are skipped, and they also get
                // no element touch.
                if (y + ew < ry || y > ry + listAreaHeight)
                {
                    continue; //外れている
                }
                int m = subMenus_[i];
                apdat_.resCom_.DrawSeb(g, x, y, 12);
                // A locked entry is darkened and shows "? ? ? ?" in place of its name.
                if (!apdat_.IsMenuOpen(m))
                {
                    Lib.FillAlpha(g, Lib.BLACK, x, y, ew2, rsh4);
                    g.SetColor(201, 218, 255);
                    g.DrawString("? ? ? ?", x + ew2 / 2, y + rsh4 / 2, 34);
                }
                else
                {
                    g.SetColor(54, 54, 54);

                    switch (m)
                    {
                        // Expand (5) and add area (6) show a right-aligned starting cost. The
                        // width returned by DrawNumImage places sprite 34 just left of the number.
                        case 5:
                        case 6:
                            g.DrawString(MENU_STR[m], x + 20, y + rsh4 / 2, 32);
                            int cost;
                            if (m == 5)
                            {
                                cost = apdat_.map_.GetExpandCost();
                            }
                            else
                            {
                                cost = apdat_.map_.GetAddAreaCost();
                            }
                            var cost_size = apdat_.DrawNumImage(g, LT("<0>万～", Comma(cost)), 26, x + ew2 - 6, y + rsh4 / 2, 36, false, 100);
                            apdat_.resCom_.DrawSebAnchor(g, x + ew2 - cost_size - 8, y + rsh4 / 2, 34, 36);
                            // The row is dimmed when the map has no area left for that action,
                            // which matches the checks in UpdateMainMenu.
                            if (m == 5 && apdat_.map_.GetExpandableAreaNum() == 0)
                            {
                                Lib.FillAlpha(g, Lib.BLACK, x, y, 152, 36);
                            }
                            else if (m == 6 && apdat_.map_.GetAddableAreaNum() == 0)
                            {
                                Lib.FillAlpha(g, Lib.BLACK, x, y, 152, 36);
                            }
                            break;
                        case 7:
                            // 研究員から選択
                            g.DrawString(MENU_STR[m], x + 5, y + rsh4 / 2, 32);
                            DrawMiniResearcherList(g, x + 32, y + 3);
                            break;
                        default:
                            g.DrawString(MENU_STR[m], x + ew2 / 2, y + rsh4 / 2, 34);
                            break;
                    }

                    // 未開封のアイテムの個数
                    int notOpen = 0;
                    if (m == 11)
                    {
                        foreach (var v in apdat_.itemData_)
                        {
                            if (v.category_ == 0 && v.type_ != 0 && v.state_ == 1 && v.GetStock() > 0)
                            {
                                ++notOpen;
                            }
                        }
                    }
                    else if (m == 13)
                    {
                        var mgr = system.install.MyInstall.GetInstance();
                        long dateCampain = mgr.lastReceivedTimeMillis_;
                        int receivedDay = apdat_.GetRealDay(dateCampain);
                        int today = apdat_.GetRealDay();
                        // The badge shows 1 when nothing has been received yet (time 0) or when
                        // the last receipt falls on a different real day than today.
                        if (dateCampain == 0 || today != receivedDay)
                        {
                            notOpen = 1;
                        }
                    }
                    else if (m == 15)
                    {
                        foreach (var v in apdat_.characters_)
                        {
                            if (v.state_ == 1 && v.type_ == 1 && v.new_)
                            {
                                notOpen++;
                            }
                        }
                    }
                    else if (m == 16)
                    {
                        foreach (var v in apdat_.carModels_)
                        {
                            if (v.state_ == 1 && v.new_)
                            {
                                notOpen++;
                            }
                        }
                    }

                    if (notOpen > 0)
                    {
                        apdat_.DrawNumberCircle(g, x + 123, y + 6, notOpen);
                    }

                    // The "new" and "sale" sprites are drawn over the element corners, and they
                    // can appear together.
                    if (apdat_.IsSubMenuNew(m))
                    {
                        apdat_.resCom_.DrawSeb(g, x + 1, y + 1, 65);
                    }
                    if (apdat_.IsSubMenuSale(m))
                    {
                        apdat_.resCom_.DrawSeb(g, x + 109, y - 1, 107);
                    }

                    // チュートリアル
                    var tut = TutorialManager.GetInstance();
                    if (tut.IsTutoring() && m == tut.GetTargetMenu())
                    {
                        // loopCounter_ / 10 % 2 flips between 0 and 1 every 10 counts, so the
                        // pointer jiggles by one pixel.
                        apdat_.resCom_.DrawSeb(g, x + 119 + loopCounter_ / 10 % 2, y + 9, 139);
                    }
                }//if
                // Touch is registered with index i, so a tap maps back to the same position in
                // subMenus_.
                scrollList_.AddElementTouch(g, x, y, rsw4, rsh4, ry, listAreaHeight, i, 1);
            }//for

            scrollList_.PopClip(g);

            #endregion サブメニュー

            // チュートリアル指差し
            if (tutori.IsTutoring())
            {
                // GetMainMenu gives the main row that holds the tutorial's target menu, or -1 when
                // there is none. The pointer is skipped when that row is already selected.
                var menuIndex = apdat_.GetMainMenu(tutori.GetTargetMenu());
                if (menuIndex != -1)
                {
                    int x = 0;
                    int y = menuIndex * h;

                    int mid = menus_[menuIndex];
                    if (menuIndex != select_)
                    {
                        if (mid == menuIndex)
                        {
                            apdat_.resCom_.DrawSeb(g, x + 57 + loopCounter_ / 10 % 2, y + 18, 139);
                        }
                    }
                }
            }//if

            DrawMainMenuUnderBox(g, 2, 209);
            apdat_.DrawGameSpeedButton(g);

        }//DrawMainMenu
        #endregion

        #endregion



        #region 建築

        /// <summary>
        /// Builds four chip-id lists, one per build tab. List 0 starts with the destruct chip, plus
        /// the atrium chip when its model's state is 1. Every non-null model with a non-zero state
        /// that passes Check(2048) is then appended to the list of its category.
        /// </summary>
        void InitBuild()
        {
            aryList_ = Lib.CreateArray<Vector>(4, () => new Vector());


            aryList_[0].Add(apdat_.destructChip_);
            if (apdat_.chipModels_[apdat_.atriumChip_].state_ == 1)
            {
                aryList_[0].Add(apdat_.atriumChip_);
            }

            foreach (var v in apdat_.chipModels_)
            {
                if (v == null)
                {
                    continue;
                }
                if (v.state_ == 0)
                {
                    continue; //解禁済だけ出す。購入済み、掃除も含む
                }
                if (!v.Check(2048))
                {
                    continue; //建築リストに反映させる条件
                }

                int c = v.category_;
                // Categories outside 0 to 3 have no tab, so they are logged and skipped.
                if (c < 0 || c >= 4)
                {
                    Log.Println("[SubForm.InitBuild] チップモデルのカテゴリが不正です。 id = " + v.id_ + ", name = " + v.name_);
                    continue;
                }
                aryList_[v.category_].Add(v.id_);
            }

            // 「各touch選択肢のnewが1つでもtrueか判定」をしてbooleanへ渡して使っている
            boolArray_ = aryList_.Select(v => v.Count<int>(x => apdat_.chipModels_[x].new_) > 0).ToArray<bool>();

            // The scroll list is sized from the tab currently in select_.
            int size = aryList_[select_].Size();
            scrollList_ = new ScrollList(2, 4, size, size, 57, 1, 786432, 6, true)
                .SetElementSize(BUILD_BUTTON_WIDTH, 57)
                .SetListAreaHeightMax(186)
                .SetTouchOptionFlag(17);

            // Elements are drawn through DrawBuildListBoxRender, which the scroll list calls for
            // each element.
            ScrollListElementRender = DrawBuildListBoxRender;

            // fDone stays true only when no listed chip has build stock above 0. The inner break
            // and the outer check stop both loops at the first chip with stock. The result chooses
            // event 116 or event 35.
            bool fDone = true;

            foreach (var row in aryList_)
            {
                foreach (int id in row)
                {
                    if (apdat_.chipModels_[id].GetBuildStock() > 0)
                    {
                        fDone = false;
                        break;
                    }
                }
                if (fDone == false) break;
            }

            if (fDone)
            {
                apdat_.ExecEvent(116, null, string.Empty, -1);
            }
            else
            {
                apdat_.ExecEvent(35, null, string.Empty, -1);
            }
        }

        bool UpdateBuild()
        {
            apdat_.resCom_.seb[107].Frame();

            apdat_.resCom_.seb[65].Frame();

            var id1 = scrollList_.Update(true);
            if (canvas_.CheckKeyPulse(CR))
            {
                // select2_ indexes the chip id inside the current tab. Choosing a chip clears its
                // new_ flag.
                int chipModelId = (int)aryList_[select_].ElementAt(select2_);
                var cm = apdat_.chipModels_[chipModelId];
                cm.new_ = false;
                // The destruct chip enters destruct mode. Any other chip enters build mode, and
                // 1x1 and 2x2 footprints fire events 86 and 87 respectively.
                if (chipModelId == apdat_.destructChip_)
                {
                    apdat_.frmGame_.DestructMode();
                }
                else
                {
                    apdat_.frmGame_.BuildMode(chipModelId);
                    if (cm.sizeWidth_ == 1 && cm.sizeHeight_ == 1)
                        apdat_.ExecEvent(86, null, string.Empty, -1);
                    else if (cm.sizeWidth_ == 2 && cm.sizeHeight_ == 2)
                        apdat_.ExecEvent(87, null, string.Empty, -1);
                }
                if (chipModelId == 51)
                {
                    apdat_.ExecEvent(6, null, string.Empty, -1);
                }
                // This form is handed to PushTmpStack before the assist popup shows the chip's
                // explanation and the form pops.
                formMan_.PushTmpStack(this);
                PopupSystem.GetInstance().CreatePopup(
                    Popup.Type.Assist,
                    28,
                    cm.explain_,
                    false,
                    string.Empty);
                return Pop();
            }
            else if (apdat_.IsPushSoftLabel(19))
            {
                // Soft label 19 only toggles bool1_. The effect of the toggle depends on code that
                // reads bool1_ elsewhere.
                bool1_ = !bool1_;
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                return Pop();
            }

            return true;
        }

        void DrawBuild(Graphics g)
        {
            DrawWindow(g, "建筑", 0);
            if (apdat_.save_.ints[9] == 0)
            {
                DrawSeb(g, 4, 5, 3, 107);
            }

            DrawBuildTabs(g, 28, 28);

            // An empty tab shows a balloon instead of the scroll list.
            if (aryList_[select_].IsEmpty())
            {
                DrawAssistFukidashi(g, "尚未发现…", 40, 113, 164, 24, 34);
            }
            else
            {
                DrawScrollList(g, 12, 48);
            }

            if (apdat_.IsSeason(0))
            {
                DrawSaleBox(g, 7, 241);
            }
        }
        #endregion 建築



        #region 拡張
        /// <summary>
        /// Expansion from a map chip never adds a floor.
        /// </summary>
        public static SubForm CreateExpand(MapChip mapchip)
        {
            return CreateExpand(mapchip.floor_, mapchip.expandableAreaId_, false);
        }
        /// <summary>
        /// The values are read by UpdateExpand: value1_ holds the area id, value2_ the floor, and
        /// bool1_ says whether the floor must also be opened.
        /// </summary>
        public static SubForm CreateExpand(int floor, int expandAreaId, bool addFloor)
        {
            return new SubForm(14)
            {
                value1_ = expandAreaId,
                value2_ = floor,
                bool1_ = addFloor,
            };
        }



        void InitExpand()
        {
        }

        bool UpdateExpand()
        {
            if (dialog_ != null)
            {
                var d = dialog_;
                dialog_ = null;

                // Only a confirmed result 0 while option 1 is selected proceeds. The cost is the
                // area cost plus, when bool1_ is set, the floor cost: for example 300 + 500 = 800.
                if (d.result_ == 0 && select_ == 1)
                {
                    var map = apdat_.maps_[0];
                    int initialCost = map.GetAddAreaCost();

                    if (bool1_)
                    {
                        initialCost += map.GetAddFloorCost();
                    }
                    int cost = initialCost;

                    // All changes run inside the payment callback. The floor is opened first when
                    // needed, then the area is added and its floor made visible. After that the
                    // game state is set, save counter 24 is incremented and the sub forms are
                    // popped. Finally a new floor gets a camera move with event 3, and a plain
                    // area fires event 104.
                    apdat_.PayCost(cost, 1, paid =>
                    {
                        if (bool1_)
                        {
                            apdat_.OpenFloor(value2_);
                        }
                        var newarea = map.AddFloorArea(value1_, value2_);

                        apdat_.frmGame_.visibleFloor_[value2_] = true;
                        apdat_.frmGame_.ChangeState(0);
                        apdat_.save_.ints[24]++;

                        if (bool1_)
                        {
                            MailManager.RemoveMailCategoryOf(0);
                        }

                        apdat_.PopAllSubForms();

                        if (bool1_)
                        {
                            var p = map.GetAreaCenter(newarea.floor_, newarea.rect_.ToDownRightAnchor());
                            apdat_.Push(CreateCameraMove(p, () =>
                            {
                                apdat_.ExecEvent(3, null, string.Empty, -1);
                            }));
                        }
                        else
                        {
                            apdat_.ExecEvent(104, null, string.Empty, -1);
                        }
                    });
                    return true;
                }
            }

            ++frame_;
            // Keeps the animation counter within int range.
            frame_ %= int.MaxValue;

            if (canvas_.CheckKeyPulse(CR))
            {
                var map = apdat_.maps_[0];
                if (select_ == 0)
                {
                    // The platform option needs at least one addable platform. Otherwise event 14
                    // fires and the screen stays.
                    if (map.GetAddablePlatformNum() <= 0)
                    {
                        apdat_.ExecEvent(14, null, string.Empty, -1);
                        return true;
                    }
                    apdat_.frmGame_.PlatformMode(value1_, value2_, bool1_);
                    return apdat_.PopAllSubForms();
                }
                else if (select_ == 1)
                {
                    // The cost in the message uses the same sum that the payment above charges.
                    dialog_ = MakeDialog(LT("扩建需要\n费用 <0>万", Comma(map.GetAddAreaCost() + (bool1_ ? map.GetAddFloorCost() : 0))), "決定", 0, "确认");
                    return Push(dialog_);
                }
            }
            else if (canvas_.CheckKeyRepeat(Canvas.KEY_RIGHT))
            {
                // There are two options, so both directions wrap between 0 and 1.
                this.select_ = (this.select_ + 1) % 2;
            }
            else if (canvas_.CheckKeyRepeat(Canvas.KEY_LEFT))
            {
                this.select_ = (this.select_ - 1 + 2) % 2;
            }
            else if (apdat_.IsPushSoftLabel(3))
            {
                // Cancel returns the game form to STATE_MAIN before popping, which undoes the
                // expand state set by the main menu.
                apdat_.frmGame_.ChangeState(GameForm.STATE_MAIN);
                return Pop();
            }
            return true;
        }

        void DrawExpand(Graphics g)
        {
            DrawWindow(g, "站点扩建", 0);

            int x = 6;
            int y = 33;

            Lib.FillBox(g, x, y, 224, 52, new int[]{
                Lib.GetColorOfRGB(174, 173, 172),
                Lib.GetColorOfRGB(234, 234, 234),
            });
            apdat_.DrawFukidashi(g, "扩建站点。\n" + "要进行扩建吗？", Lib.GetColorOfRGB(75, 75, 75), x + 2, y - 4, 220, 41, 203, 32);

            apdat_.DrawChara(g, x + 212, y + 50, 39, frame_, 28, 100);

            var map = apdat_.maps_[0];

            x = 14;
            y = 85;
            for (int i = 0; i < 2; ++i)
            {
                int rx = x + 108 * i;
                int ry = y;

                Lib.FillBox(g, rx, ry, 100, 70, new int[]{
                    Lib.GetColorOfRGB(241, 242, 242),
                    Lib.GetColorOfRGB(132, 132, 132),
                });
                apdat_.resCom_.DrawSeb(g, rx + 2, ry + 2, 27, i);
                Lib.FillBox(g, rx + 1, ry + 70 - 16 - 1, 98, 16, Lib.GetColorOfRGB(50, 50, 50));

                g.SetColor(AppData.DEF_COLOR_WHITE);
                g.DrawString(EXPAND_TYPE_NAMES[i], rx + 50, ry + 70 - 16 - 1 + 8, 34);

                if (i == select_)
                {
                    apdat_.DrawCursorRect(g, rx, ry, 100, 70, frame_);
                }

                // Option 0 shows the addable platform count. Option 1 shows the number of
                // expandable areas.
                int addableNum = map.expandableAreas_.Size();
                if (i == 0)
                {
                    addableNum = map.GetAddablePlatformNum();
                }
                apdat_.DrawNumberCircle(g, rx - 7, ry - 7, addableNum);

                // The same id scheme as the main tabs: the option index is ORed into 131072.
                GameView.AddTouch(g, 3, rx, ry, 100, 70, 131072 | i);
            }

            x = 6;
            y = 163;
            Lib.FillBox(g, x, y, 224, 71, new int[]{
                Lib.GetColorOfRGB(174, 174, 174),
                Lib.GetColorOfRGB(231, 231, 231),
                Lib.GetColorOfRGB(255, 255, 255),
            });
            g.SetColor(30, 30, 30);
            g.DrawString(LT("费用:<0>万", Comma(map.GetAddAreaCost())), x + 224 / 2, y + 11, 2);

            int rx2 = x + 3;
            int ry2 = y + 33;
            Lib.DrawRepeatSeb(g, apdat_.resCom_.seb[30], rx2, ry2, 218, 35);
            g.SetColor(AppData.DEF_COLOR_WHITE);
            // The explanation follows select_, so it changes as the cursor moves.
            Lib.DrawString2(g, EXPAND_EXPLAINS[select_], rx2, ry2, 218, 35, 34, 4);
        }
        #endregion

        #region 階を追加

        /// <summary>
        /// Mode 0 buys a floor through a confirmation dialog and fires event 44 on init. Mode 1
        /// picks an open floor and returns it in value1_ with Pop(0), or returns Pop(1) on cancel.
        /// </summary>
        public static SubForm CreateAddFloor(int mode)
        {
            return new SubForm(15) { mode_ = mode };
        }

        void InitAddFloor()
        {
            var map = apdat_.map_;
            // One label per possible floor, built with the "B" and "F" affixes.
            textAry_ = new string[map.GetFloorsMaxNum()];
            for (int i = 0; i < textAry_.Length; ++i)
            {
                textAry_[i] = apdat_.MakeFloorStr(map, i, "B", "F");
            }

            // bool1_ ends true only when every floor in map.floor_ reports state 2.
            bool1_ = true;
            foreach (var floor in map.floor_)
            {
                if (map.GetFloorState(floor.floorNo_) != 2)
                {
                    bool1_ = false;
                    break;
                }
            }
            if (!bool1_)
            {
                // Otherwise the cursor starts on the first state-1 floor next to a state-2 floor.
                // select_ counts from the other end: with 10 floors and i = 3, select_ = 10 - 1 -
                // 3 = 6.
                for (int i = 0; i < map.floor_.Length; ++i)
                {
                    if (map.GetFloorState(i) == 1)
                    {
                        if (apdat_.map_.GetFloorState(i + 1) == 2
                            || apdat_.map_.GetFloorState(i - 1) == 2)
                        {
                            select_ = map.GetFloorsMaxNum() - 1 - i;
                            break;
                        }
                    }
                }
            }
            if (mode_ == 0)
            {
                apdat_.ExecEvent(44, null, string.Empty, -1);
            }
        }

        bool UpdateAddFloor()
        {
            frame_ = (frame_ + 1) % int.MaxValue;

            if (dialog_ != null)
            {
                var d = dialog_;
                dialog_ = null;
                if (d.result_ == 0)
                {
                    // Converts the cursor back to a floor index with the reverse formula. It then
                    // pushes an expand form that opens that floor and adds area 0 there.
                    int index = apdat_.map_.GetFloorsMaxNum() - 1 - select_;

                    return Push(SubForm.CreateExpand(index, 0, true));
                }
            }

            if (canvas_.CheckKeyPulse(CR))
            {
                int index = apdat_.map_.GetFloorsMaxNum() - 1 - select_;
                int state = apdat_.map_.GetFloorState(index);
                if (mode_ == 0)
                {
                    // In mode 0, only a state-1 floor offers the purchase dialog. In mode 1, only
                    // a state-2 floor can be returned. Any other floor ignores the key.
                    if (state == 1)
                    {
                        var t = apdat_.MakeFloorStr(apdat_.map_, index, "地下", "楼");
                        // The two values are joined by a tab and fill the <0> and <1> slots of the
                        // template: the floor name and its cost.
                        dialog_ = MakeDialog(1, LT("<0>的扩建需要\n费用 <1>万", t + "\t" + Comma(apdat_.map_.GetAddFloorCost())), "決定", 0, "确认", null);
                        return Push(dialog_);
                    }
                }
                else if (mode_ == 1)
                {
                    if (state == 2)
                    {
                        value1_ = index;
                        return Pop(0);
                    }
                }
            }

            else if (apdat_.IsPushSoftLabel(3))
            {
                // In mode 1, cancel pops with 1 so the caller can tell it apart from a selection,
                // which pops with 0.
                if (mode_ == 1)
                {
                    return Pop(1);
                }
                return Pop();
            }

            return true;
        }
        #endregion


    }
}
