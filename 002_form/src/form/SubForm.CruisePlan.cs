/*
 * Draws the cruise plan window, either as a read-only view or, in change mode, with stops that can
 * be touched. A clipped panel animates the route: islands bob at each stop's slot, connectors mark
 * the slot boundaries, and a ship sits at the current stop or moves toward the next one based on
 * the saved departure time and the current time. Below the panel, a row of flag slots shows each
 * stop's country, followed by a description built from cruisePlan_ and a footer hint. Any other
 * type_ goes to DrawStartAndMenus.
 */
namespace form {
    public partial class SubForm : MyFormBase {
        private void DrawCruisePlan(bririlin.unity.ui.Graphics g) {
            if(type_ == TYPE_CRUISE_PLAN || type_ == TYPE_CRUISE_PLAN_CHANGE) {
                // 背景
                int wdFlag = WNDFLAG_BOX;
                string title = "游轮计划";
                // In change mode the title names the half: save_.ints[1] equal to 3 gives the
                // first-half title, and every other value gives the second-half one.
                if(type_ == TYPE_CRUISE_PLAN_CHANGE) {
                    if(apdat_.save_.ints[1] == 3) {
                        title = "游轮计划的变更（上半期）";
                    }
                    else {
                        title = "游轮计划的变更（下半期）";
                    }
                }
                // retarr holds the inner box edges, read through the WNDRET_BOX_* indexes, and
                // every later position is derived from them.
                int[] retarr = DrawWindow(g, 218, 210 - 8, title, 8, 8, 21, 80, wdFlag);
                int x = retarr[WNDRET_BOX_LEFT] + 10;
                int y = GetBoxHeaderY(retarr[WNDRET_BOX_TOP]);
                int left = retarr[WNDRET_BOX_LEFT] + 2;
                int right = retarr[WNDRET_BOX_RIGHT] - 3;
                // tagSel packs the ship state: a set low bit means under way, and tagSel / 2 is
                // the stop index, so 5 means sailing out of stop 2.
                int tagSel = apdat_.save_.ints[48];

                int panelLeft = retarr[WNDRET_BOX_LEFT] + 2;
                int panelTop = retarr[WNDRET_BOX_TOP];
                int panelWidth = retarr[WNDRET_BOX_RIGHT] - retarr[WNDRET_BOX_LEFT];
                int panelHeight = 67;

                // Clipping to the panel keeps the bobbing and scrolling sprites out of the flag
                // row below.
                g.SetClip(retarr[WNDRET_BOX_LEFT], retarr[WNDRET_BOX_TOP], panelWidth, panelHeight);

                int dx = 0;
                int dy = 0;
                dx = -((loopCounter_ / 2) % 120);
                apdat_.resChart_.DrawSeb(g, panelLeft, panelTop, 1, 0);
                apdat_.resChart_.DrawSeb(g, panelLeft + 38, panelTop + 8, 6, 0);
                apdat_.resChart_.DrawSeb(g, panelLeft + 120, panelTop + 4, 6, 1);
                apdat_.resChart_.DrawSeb(g, panelLeft + 170, panelTop + 10, 6, 2);
                // The angle advances 12 degrees per frame, so the islands complete one bob every
                // 30 frames.
                dy = apdat_.RotaryMotion((loopCounter_ * 12) % 360, 2);

                // This is integer division: with a 210-wide panel and three stops each slot is 70
                // pixels, and stop i is centred at 35 + 70*i.
                int slotWidth = panelWidth / apdat_.cruisePlan_.Length;
                for(int dispIndex = 0; dispIndex < apdat_.cruisePlan_.Length; dispIndex++) {
                    var sel = apdat_.cruisePlan_[dispIndex];
                    int stopX = panelLeft + slotWidth / 2 + slotWidth * dispIndex;
                    int stopY = panelTop + panelHeight - 6;
                    // -1 marks an unset stop, which gets no island but still keeps its slot.
                    if(sel != -1) {
                        apdat_.resChart_.DrawSeb(g, stopX, stopY + dy - 3, 4, apdat_.countryData_[sel].island_);
                    }
                    // Connectors sit between pairs of stops, so nothing is drawn before the first
                    // stop.
                    if(dispIndex == 0) {
                        continue;
                    }
                    // Shifts back half a slot to the boundary with the previous stop and lifts 18
                    // pixels above the island row.
                    stopX = stopX - slotWidth / 2;
                    stopY = stopY - 18;
                    apdat_.resCom_.DrawSeb(g, stopX, stopY, 107);
                }

                // The strip is offset 0 to 10 pixels from a start 11 left of the panel, so it
                // scrolls right without leaving a gap at the left edge; the second strip drawn
                // later scrolls left.
                dx = loopCounter_ % 11;
                dy = -1;
                apdat_.resChart_.DrawSeb(g, panelLeft - 11 + dx, panelTop + dy + panelHeight, 2, 0);

                bool isSailing = tagSel % 2 == 1;
                int voyageTime = 0;
                int elapsedTime = 0;
                if(isSailing) {
                    // save_.ints[52] is the departure time on an 86400 cycle. Starts below 57600
                    // are pushed one cycle forward, so voyageTime is 18000 plus the remainder of
                    // the cycle: a start of 64800 gives 18000 + 21600 = 39600, and a start of 3600
                    // gives 18000 - 3600 = 14400.
                    int time = apdat_.save_.ints[52];
                    if(time < 57600) {
                        time += 86400;
                    }
                    voyageTime = 18000 + (86400 - time);
                    // If the clock has passed the cycle end since departure, a cycle is added: a
                    // start of 82800 and a current time of 3600 give elapsedTime 90000 - 82800 =
                    // 7200.
                    time = apdat_.GetTime();
                    if(time < apdat_.save_.ints[52]) {
                        time += 86400;
                    }
                    elapsedTime = time - apdat_.save_.ints[52];
                }
                // Positive dy is halved, so the ship dips half as far as it rises.
                dy = apdat_.RotaryMotion((loopCounter_ * 8) % 360, 2);
                if(dy > 0) {
                    dy /= 2;
                }
                int position = tagSel / 2;
                if(isSailing) {
                    // While sailing, the ship starts at the current stop's slot centre and moves
                    // toward the next one by elapsedTime/voyageTime of a slot width; e.g. slotWidth =
                    // 70, halfway through the voyage puts it 35 pixels past the stop.
                    apdat_.resChart_.DrawSeb(g, panelLeft + slotWidth / 2 + position * slotWidth + elapsedTime * slotWidth / voyageTime, panelTop + panelHeight + dy, 3, 0);
                    // When leaving the last stop, a second ship enters from half a slot left of
                    // the panel and heads for the first stop; the clip hides whatever part of
                    // either copy lies outside the panel.
                    if(position == apdat_.cruisePlan_.Length - 1) {
                        apdat_.resChart_.DrawSeb(g, panelLeft - slotWidth / 2 + elapsedTime * slotWidth / voyageTime, panelTop + panelHeight + dy, 3, 0);
                    }
                }
                else {
                    apdat_.resChart_.DrawSeb(g, panelLeft + slotWidth / 2 + position * slotWidth, panelTop + panelHeight + dy, 3, 0);
                }

                dx = -(loopCounter_ % 11);
                dy = -1;
                apdat_.resChart_.DrawSeb(g, panelLeft + dx, panelTop + dy + panelHeight + 7, 2, 1);
                // The clip is cleared here because the frame and flag row extend beyond the panel
                // area.
                g.ClearClip();

                // 選択所
                int frameTop = retarr[WNDRET_BOX_TOP];
                int frameHeight = panelHeight;

                // Two nested rectangles in two blues form a frame reaching 2 pixels above and
                // below the panel, and resCom_ pieces 4 to 7 fill its corners.
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(153, 217, 249));
                g.DrawRect(
                    retarr[WNDRET_BOX_LEFT], frameTop - 2,
                    panelWidth - 1, frameHeight + 4 - 1);
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(133, 207, 242));
                g.DrawRect(
                    retarr[WNDRET_BOX_LEFT] + 1, frameTop - 2 + 1,
                    panelWidth - 3, frameHeight + 4 - 3);
                apdat_.resCom_.DrawSeb(g, retarr[WNDRET_BOX_LEFT], frameTop - 2, 3, 4);
                apdat_.resCom_.DrawSeb(g, retarr[WNDRET_BOX_RIGHT], frameTop - 2, 3, 5);
                apdat_.resCom_.DrawSeb(g, retarr[WNDRET_BOX_RIGHT], frameTop - 2 + frameHeight + 4, 3, 6);
                apdat_.resCom_.DrawSeb(g, retarr[WNDRET_BOX_LEFT], frameTop - 2 + frameHeight + 4, 3, 7);

                y = retarr[WNDRET_BOX_TOP] + frameHeight + 8;
                for(int dispIndex = 0; dispIndex < apdat_.cruisePlan_.Length; dispIndex++) {
                    // plans[0] and plans[1] are the left and right edges of this stop's equal
                    // share of the box width, so flagX is the centre of that share.
                    var plans = apdat_.GetEvenlyDivisionArea(retarr[WNDRET_BOX_LEFT] + 2, retarr[WNDRET_BOX_RIGHT] - 2, 0, dispIndex, apdat_.cruisePlan_.Length);
                    var sel = apdat_.cruisePlan_[dispIndex];
                    var flagX = plans[0] + (plans[1] - plans[0]) / 2;
                    var flagY = y;

                    // 国旗背景
                    apdat_.resCom_.DrawSeb(g, flagX, flagY, 105, (dispIndex == 0) ? 0 : 1);

                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                    // 国名
                    if(sel != -1) {
                        g.DrawString(apdat_.countryData_[sel].name_, flagX, flagY + 19, 2);
                    }

                    // 変更の選択
                    if(type_ == TYPE_CRUISE_PLAN_CHANGE && dispIndex == select_) {
                        // 選択表示
                        apdat_.resCom_.DrawSeb(g, flagX, flagY, 106);
                    }

                    // 入力領域登録
                    if(type_ == TYPE_CRUISE_PLAN_CHANGE) {
                        var boi = apdat_.resCom_.seb[105].GetSprite((dispIndex == 0) ? 0 : 1, 0);
                        // The touch rectangle is the sprite bounds from GetSprite widened by 15
                        // pixels on every side, and its id is 0x20000 OR the stop index, giving
                        // each stop its own id.
                        surface.GameView.AddTouch(g, 3, flagX + boi[6] - 15, flagY + boi[7] - 15, boi[4] + 30, boi[5] + 30, 0x20000 | dispIndex);
                    }
                }

                if(type_ == TYPE_CRUISE_PLAN_CHANGE) {
                    // Repeats the slot calculation for select_ only, placing sprite 0 32 pixels
                    // right of the chosen flag's centre and 22 pixels below the row top.
                    var plans = apdat_.GetEvenlyDivisionArea(retarr[WNDRET_BOX_LEFT] + 2, retarr[WNDRET_BOX_RIGHT] - 2, 0, select_, apdat_.cruisePlan_.Length);

                    apdat_.resCom_.DrawSeb(g, plans[0] + (plans[1] - plans[0]) / 2 + 32, y + 22, 0);
                }

                // 説明文章の表記
                y = retarr[WNDRET_BOX_BOTTOM] - 5 - 16 - 16;
                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                string description = string.Empty;
                // The checks run in order: an unset start comes first, then a plan with the second
                // or third stop unset. Only after those do the text branches look up
                // country names, which needs the indexes they read to be set.
                if(apdat_.cruisePlan_[0] == -1) {
                    description = "<po=cm>开始地点未设定</co>";
                }
                else if(apdat_.cruisePlan_[1] == -1 || (apdat_.cruisePlan_.Length > 2 && apdat_.cruisePlan_[2] == -1)) {
                    description = "<po=cm>观光地未设定</co>";
                }
                else if(apdat_.cruisePlan_.Length == 2) {
                    // LT receives the country names as one tab-separated string, in the same order
                    // as the <0>, <1> and <2> markers in the text.
                    description = LT("搭载<co=3c64c8><0></co>的居民开往<co=3c64c8><1></co>的计划", apdat_.countryData_[apdat_.cruisePlan_[0]].name_ + "\t<co=3c64c8>" + apdat_.countryData_[apdat_.cruisePlan_[1]].name_);
                }
                else if(apdat_.cruisePlan_.Length > 2) {
                    description = LT("搭载<co=3c64c8><0></co>的居民开往<co=3c64c8><1></co>和<co=3c64c8><2></co>的计划", apdat_.countryData_[apdat_.cruisePlan_[0]].name_ + "\t" + apdat_.countryData_[apdat_.cruisePlan_[1]].name_ + "\t" + apdat_.countryData_[apdat_.cruisePlan_[2]].name_);
                }
                // The description wraps within the panel width minus 20, starting at the x indent
                // computed from the box's left edge.
                bririlin.unity.ui.TextLayout.Draw(g, description, x, y, panelWidth - 20, 32, bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30), 6, 0);

                // 下部説明
                y = GetBoxFooterY(retarr[WNDRET_BOX_BOTTOM]);
                // Only the read-only view shows the hint about the months when changes are
                // allowed; change mode shows the key hint instead.
                if(type_ == TYPE_CRUISE_PLAN) {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("4月和10月可以进行变更", 120, y, 2);
                }
                else {
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("按决定键变更", 120, y, 2);
                }

            }
        else {
                // Any type_ other than the two cruise plan views draws the start screen and menus
                // instead.
                DrawStartAndMenus(g);
            }
        }
    }
}
