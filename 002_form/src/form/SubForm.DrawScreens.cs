/*
 * Draws one frame of a sub-form, choosing one of three screens from type_: a paged facility
 * information window, an animated item-use result window, or, for any other type, DrawCruisePlan.
 * Each screen opens a window with DrawWindow, and the returned box edges, read through the
 * WNDRET_* indexes, anchor almost every later coordinate. The content comes from fields prepared
 * elsewhere: chipModel_, mapchip_, page_, mode_, select_, scrollValue_, frame_, and the lists
 * ary1_, ary2_, ary3_, list1_ and list3_, which each page reads in its own layout. This method
 * assigns none of those fields; it only reads them, sets colors and clips, and registers touch
 * areas with surface.GameView.AddTouch.
 */
namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Renders the current screen into g. Every local is declared up front and reused across
        /// branches, so a variable such as y, k or ary has meaning only inside the branch that last
        /// assigned it. A clip set inside a branch is cleared in that same branch before more text
        /// is drawn.
        /// </summary>
        private void DrawScreens(bririlin.unity.ui.Graphics g)
        {
            int price;
            bool justlook;
            game.Building building;
            int flag;
            string caption;
            int iniWndH;
            int animFrame;
            int[] boxPos;
            int marginX;
            int y;
            int pageType;
            string name;
            int x;
            int explainTop;
            int viewW;
            int viewX;
            int viewY;
            int centerX;
            int tmp;
            int widthNum;
            int heightNum;
            int chipFrame;
            int drawX;
            int drawY;
            data.ItemData sp;
            game.Building bd;
            game.Human hu;
            int[] m;
            int cX;
            int cY;
            int sum;
            int iVal;
            int descY;
            int textH;
            string message;
            int[] touchArea;
            int[] ary;
            int rankX;
            int bx;
            data.BonusData bonusData;
            int by;
            data.ItemData setting;
            string str;
            int cmdX;
            int[] cmdArea;
            int bgLeft;
            int bgRight;
            int bgTop;
            int bgBottom;
            int lineY;
            int gradH;
            int gradPos;
            int red;
            int green;
            int blue;
            int theaterX;
            int theaterY;
            int limited;
            bool usedElsewhere;
            java.util.Vector theaters;
            int ti;
            game.Building other;
            int row;
            data.AffinityData affinity;
            int rowY;
            int col;
            int[] gauge;
            int gaugeW;
            int baseVal;
            int bonus;
            int gaugeY;
            int cells;
            int k;
            int cellX;
            int cellFrame;
            int fi;
            int facilityId;
            int textY;
            int[] entry;
            int totalCharge;
            int totalSatisfaction;
            int totalCount;
            int itemId;
            data.ItemData item;
            bool noEffect;
            int imageTop;
            int labelX;
            string[] labels;
            int[] before;
            int[] after;
            int elapsed;
            string delta;
            int rate;
            string result;
            int resultType;
            int[][] changes;
            int added;
            bool clipped;
            int anim;
            int diff;
            int attrDelta;
            int numX;
            string deltaStr;
            int scroll;

            // Facility information window. The remaining item-effect screen and the cruise plan
            // fallback follow in the else-if and else branches.
            if (type_ == TYPE_BUILD_INFO)
            {
                // 设施
                price = chipModel_.upkeep_;// 维持费
                // Flag bit 16384 of the model decides the whole layout: when it is set, the window
                // gets page arrows and a page counter, and page 0 shows the quality and charge
                // table; when it is clear, page 0 shows the centered picture and the attraction
                // and energy row instead.
                justlook = chipModel_.Check(16384);
                building = null;
                // building stays null when the window was opened for a bare model with no map
                // chip; the drawing below then falls back to the model's own defaults and extra
                // fields.
                if (mapchip_ != null)
                {
                    building = mapchip_.GetBuilding();
                }
                flag = WNDFLAG_BOX;
                caption = "设施情报";

                if (justlook == true)
                {
                    // Arrows and the counter appear only for the paged layout. With page_ 1 and
                    // four entries in buildInfoPages_, the caption becomes "设施情报 2/4".
                    flag |= WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW;

                    caption += " " + (page_ + 1) + "/" + buildInfoPages_.Length;
                }

                // In selection mode on the special-setting page, the caption is replaced by the
                // setting name and the candidate position. With select_ 0 and five candidates in
                // list1_, it ends in "1/5".
                if (buildInfoPages_[page_] == 2 && mode_ == 1)
                {
                    caption = chipModel_.specialSettingName_ + " " + (select_ + 1) + "/" + list1_.Length;
                }

                iniWndH = 24;
                animFrame = 21;

                // DrawWindow returns the box edges as an int array. Every position below is taken
                // from those edges, so the window can be resized or moved without changing the
                // page code.
                boxPos = DrawWindow(g, 218, 186, caption, 8, iniWndH, animFrame, 80, flag);
                marginX = boxPos[WNDRET_BOX_LEFT] + 10;
                // y starts at the header line; each page draws its title row there before moving y
                // into the box body.
                y = GetBoxHeaderY(boxPos[WNDRET_BOX_TOP]);

                // buildInfoPages_ maps the page index to a page type, so a model can expose a
                // subset of pages in any order. Types 0, 2, 3, 4 and 5 are handled below; any
                // other value draws only the window and its caption.
                pageType = buildInfoPages_[page_];

                // ページ0
                if (pageType == 0)
                {
                    // Scroll position 0 is the summary view; each later position n shows ary3_
                    // element n as a list of layout bonuses, so element 0 of ary3_ is not read by
                    // this page.
                    DrawScroll(g, boxPos, ary3_.Size(), 1, 0, -1);

                    if (scrollValue_ == 0)
                    {
                        name = chipModel_.name_;

                        if (mapchip_ != null)
                        {
                            name = mapchip_.GetModelAndBuildingName();
                        }

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
                        // The name is drawn at x 120, half of the 240-pixel width that the clip
                        // rectangles below use, with anchor 2.
                        g.DrawString(name, 120, y, 2);

                        // x is the left edge of the value column, 70 pixels right of the margin;
                        // labels go at x and numbers are right-aligned at the box's right edge
                        // minus 10.
                        x = marginX + 70;
                        y = boxPos[WNDRET_BOX_TOP] + 7;

                        y += 5;

                        // explainTop records where the optional stats start. Comparing it with y
                        // later shows whether any stats row was drawn.
                        explainTop = y;

                        // Attraction comes from the placed building when there is one; otherwise
                        // it comes from the model, using the chip's indoor flag and true when
                        // there is no chip.
                        int attr_ = chipModel_.GetAttraction(true);

                        // マップチップからなら建物データを参照
                        if (building != null)
                        {
                            attr_ = building.attraction_;// 魅力
                        }
                        else
                        {
                            attr_ = chipModel_.GetAttraction(mapchip_ != null ? mapchip_.CheckIndoor() : true);// 魅力
                        }

                        // The upkeep row is drawn only for a positive cost, and only then does y
                        // move down 16.
                        if (price > 0)
                        {
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            g.DrawString(LF("10,,+1"), "维持/月", x, y);
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                            g.DrawString(LF("10,,+1"), YEN("\\", price), boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);

                            y += 16;
                        }

                        if (justlook == true)
                        {
                            // Frame of the quality and charge table. viewW marks the quality
                            // column boundary, and viewX = right - 10 - (x - 2) + 5 is the table
                            // width. For right 229 and x 81, viewX = 229 - 10 - 79 + 5 = 145.
                            y += 8;

                            viewW = x + 34;
                            viewX = boxPos[WNDRET_BOX_RIGHT] - 10 - (x - 2) + 5;
                            viewY = 49;

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(206, 187, 153));
                            // Two 16-pixel row outlines for the base and bonus rows, then two
                            // column outlines: a 31-wide quality column at x + 32 and the charge
                            // column filling the rest, each viewY - 1 = 48 pixels high.
                            g.DrawRect(x - 5, y + 12 + 1, viewX - 1 + 2, 16);
                            g.DrawRect(x - 5, y + 12 + 1 + 16, viewX - 1 + 2, 16);
                            g.DrawRect(x + 32, y - 3, 31, viewY - 1);
                            g.DrawRect(x + 32 + 31, y - 3, viewX - 67, viewY - 1);

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            g.DrawString(LF("10,,+1"), "品质", viewW + 14, y, 2);
                            // The charge header is centered between the quality column edge (viewW
                            // + 28) and the inner right edge; the +2 shifts it slightly to the
                            // right.
                            g.DrawString(LF("10,,+1"), "收费", viewW + 28 + (boxPos[WNDRET_BOX_RIGHT] - 10 - (viewW + 28)) / 2 + 2, y, 2);

                            y += 16;
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            g.DrawString(LF("10,,+1"), "基本", x, y);

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            // Base values come from the model's initial quality and charge; anchor
                            // 4 places them at the column's right edge, matching the other
                            // right-edge numbers.
                            g.DrawString(LF("10,,+1"), "" + chipModel_.GetInitialQuality(), viewW + 28 - 2, y, 4);
                            g.DrawString(LF("10,,+1"), YEN("\\", chipModel_.GetInitialCharge()), boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);

                            y += 16;
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            g.DrawString(LF("10,,+1"), "奖励", x, y);

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            // Bonus values use the placed building's computed bonuses when it
                            // exists; otherwise they use the model's extra quality and charge
                            // fields.
                            g.DrawString(LF("10,,+1"), "" + (building != null ? building.GetQualityBonus() : chipModel_.extraQuality_), viewW + 28 - 2, y, 4);
                            g.DrawString(LF("10,,+1"), YEN("\\", building != null ? building.GetChargeBonus() : chipModel_.extraCharge_), boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);

                            y += 20;
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            g.DrawString(LF("10,,+1"), "合计", x, y);

                            // The totals default to the model's figures, and the building's own
                            // totals replace them whenever a map chip is shown.
                            int quality_ = chipModel_.GetQuality();
                            int charge_ = chipModel_.GetCharge();

                            if (mapchip_ != null)
                            {
                                quality_ = building.GetQuality();
                                charge_ = building.GetCharge();
                            }

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                            g.DrawString(LF("10,,+1"), "" + quality_, viewW + 28 - 2, y, 4);
                            g.DrawString(LF("10,,+1"), YEN("\\", charge_), boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            // The attraction label sits at the left margin on the total row, with
                            // its value drawn left of the table at x - 13.
                            g.DrawString(LF("10,,+1"), "魅力", boxPos[WNDRET_BOX_LEFT] + 10, y);

                            // Zero attraction is written as "--" rather than as a number image, so
                            // an unattractive facility shows a dash instead of 0.
                            if (attr_ == 0)
                            {
                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                                g.DrawString(LF("10,,+1"), "--", x - 13, y, 4);
                            }
                            else
                            {
                                // 魅力
                                apdat_.DrawNumImage(g, 74, "" + attr_, x - 13, y, 0, 4);
                            }

                            y += 16;
                        }

                        // By default the picture sits in the left column, next to the stats table.
                        centerX = marginX + 2;

                        // When nothing was drawn after explainTop, or the model is not paged, the
                        // picture is centered in the box instead. For box edges 11 and 229,
                        // centerX = 11 + 109 - 22 = 98, the 22 being half a tile width.
                        if (explainTop == y || justlook == false)
                        {
                            centerX = boxPos[WNDRET_BOX_LEFT] + (boxPos[WNDRET_BOX_RIGHT] - boxPos[WNDRET_BOX_LEFT]) / 2 - 22;

                            tmp = 0;

                            // This test matches the one that later draws the attraction and energy
                            // row. When that row will appear below a centered picture, the picture
                            // area gives up 18 pixels.
                            if (chipModel_.GetAttraction(true) > 0 || chipModel_.GetEnergy(true) > 0 || chipModel_.type_ == 1)
                            {
                                if (justlook == false)
                                {
                                    tmp = 18;
                                }
                            }

                            // Full-width clip, 81 pixels tall minus the 18 reserved for the stats
                            // row. explainTop moves up by the same 18, so the picture is lifted
                            // rather than cut.
                            g.SetClip(0, explainTop - 5 - 2, 240, 81 - tmp);

                            explainTop -= tmp;
                        }
                        else
                        {
                            // In the paged layout the picture is clipped to a 64-pixel column on
                            // the left so it cannot overlap the table.
                            g.SetClip(marginX - 2, explainTop - 5 - 2, 64, 81);
                        }

                        y = explainTop - 5 + 12;

                        // 設施画像
                        widthNum = chipModel_.GetWidthNum() - 1;
                        heightNum = chipModel_.GetHeightNum() - 1;
                        // A negative model frame is clamped to 0; a placed chip's current frame
                        // replaces it, so the picture follows the map animation.
                        chipFrame = main.AppData.ClampMin(chipModel_.frame_, 0);

                        if (mapchip_ != null)
                        {
                            chipFrame = mapchip_.GetFrame();
                        }

                        drawX = centerX - (-widthNum + heightNum) * 22 / 2;
                        drawY = y + 35;

                        sp = null;

                        // 「劇場」スペシャル設定データ
                        if (building != null && building.specialSetting_ != -1)
                        {
                            sp = apdat_.itemData_[building.specialSetting_];
                        }

                        // Model id 138 is drawn through DrawTheater with the setting id (or -1)
                        // and loopCounter_ for its animation; every other model goes through
                        // DrawChipModel.
                        if (chipModel_.id_ == 138)
                        {
                            apdat_.DrawTheater(g, drawX, drawY, true, chipFrame, true, sp == null ? -1
                                : sp.id_, loopCounter_);
                        }
                        else
                        {
                            apdat_.DrawChipModel(g, chipModel_, drawX, drawY, true, chipFrame, true);

                            // スタッフを描く
                            if (mapchip_ != null && mapchip_.GetModelType() == 0)
                            {
                                bd = mapchip_.GetBuilding();

                                if (bd.humans_.Size() > 0)
                                {
                                    hu = (game.Human)bd.humans_.FirstElement();
                                    // Node 0 of the model gives the staff position: indexes 2 and
                                    // 5 add to x, 3 and 6 add to y, and index 8 is passed through
                                    // to DrawHuman.
                                    m = chipModel_.nodes_[0];

                                    apdat_.DrawHuman(g, drawX + m[2] + m[5], drawY + m[3] + m[6], m[8], 0, 1, hu.GetCharacter());
                                }
                            }
                        }

                        // The clip is cleared before the stats row and the description, which lie
                        // outside the picture area.
                        g.ClearClip();

                        // The attraction and energy row appears only in the non-paged layout, for
                        // models with positive attraction or energy or of type 1. This is the same
                        // condition that reserved 18 pixels above.
                        if (chipModel_.GetAttraction(true) > 0 || chipModel_.GetEnergy(true) > 0 || chipModel_.type_ == 1)
                        {
                            if (justlook == false)
                            {
                                // cX and cY are the left and right inner edges at the margin of
                                // 10; sum is the row's y, 54 pixels above the box bottom.
                                cX = boxPos[WNDRET_BOX_LEFT] + 10;
                                cY = boxPos[WNDRET_BOX_RIGHT] - 10;

                                sum = boxPos[WNDRET_BOX_BOTTOM] - 54;

                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(206, 187, 153));

                                g.DrawRect(cX, sum - 3, cY - cX - 1, 16);
                                // A zero-width rectangle at x 120 draws the vertical divider
                                // between the attraction half and the energy half.
                                g.DrawRect(120, sum - 3, 0, 16);

                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                                g.DrawString(LF("10,,+1"), "魅力", cX + 10, sum);
                                apdat_.DrawNumImage(g, 74, ":", attr_, "", 110, sum, 0, 4);

                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                                g.DrawString(LF("10,,+1"), "活力", 130, sum);

                                // The energy value has three sources: the model with indoor true
                                // when there is no chip, the chip's exchange_ for type 1 models,
                                // and otherwise the model's energy for the chip's indoor flag.
                                iVal = 0;

                                if (mapchip_ == null)
                                {
                                    // 活力
                                    iVal = chipModel_.GetEnergy(true);
                                }
                                else
                                {
                                    if (chipModel_.type_ == 1)
                                    {
                                        iVal = mapchip_.exchange_;
                                    }
                                    else
                                    {
                                        // 活力
                                        iVal = chipModel_.GetEnergy(mapchip_.CheckIndoor());
                                    }
                                }

                                // 活力
                                apdat_.DrawNumImage(g, 98, chipModel_.type_ == 1 ? "" : ":", iVal, "", 
                                    cY - 10, sum, 0, 4
                                );
                            }
                        }

                        // 說明
                        descY = boxPos[WNDRET_BOX_BOTTOM] - 5 - 28 - 2;

                        if (justlook == true)
                        {
                            descY += 16;
                        }

                        // When link_ is false, a red warning replaces the model's explanation.
                        if (link_)
                        {
                            textH = 28;

                            if (justlook == true)
                            {
                                textH = 12;
                            }

                            bririlin.unity.ui.TextLayout.Draw(g, chipModel_.explain_,
                                boxPos[WNDRET_BOX_LEFT] + 8, descY, 
                                boxPos[WNDRET_BOX_RIGHT] - boxPos[WNDRET_BOX_LEFT] - 16, 
                                textH, bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200), 4, 0
                            );
                        }
                        else
                        {
                            bririlin.unity.ui.TextLayout.Draw(g, "无法走到出入口",
                                boxPos[WNDRET_BOX_LEFT] + 8, descY,
                                boxPos[WNDRET_BOX_RIGHT] - boxPos[WNDRET_BOX_LEFT] - 16,
                                28, bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0), 4, 2
                            );
                        }

                        // The footer command is added only for a placed chip in the paged layout.
                        // The rectangle returned by DrawCommand becomes touch area 2, so tapping
                        // it acts like the confirm key.
                        y = GetBoxFooterY(boxPos[WNDRET_BOX_BOTTOM]);

                        if (mapchip_ != null)
                        {
                            message = null;

                            if (justlook == true)
                            {
                                message = "按决定键来使用道具";
                            }

                            if (message != null)
                            {
                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
                                touchArea = DrawCommand(g, message, 120, y, 2, true, 1, true);
                                surface.GameView.AddTouch(g, 2, touchArea[0], touchArea[1], touchArea[2], touchArea[3]);
                            }
                        }
                    }
                    else
                    {
                        // A nonzero scroll position reads a list of bonusData indexes from ary3_
                        // for that position.
                        ary = (int[])ary3_.ElementAt(scrollValue_);
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString(LF(",-5"), "布局", marginX, y);

                        // 布局随着等级变化
                        g.DrawString(LF(",+20"), "级", marginX + 42, y);

                        rankX = marginX + 24 + 6;
                        // When Jp() is false, the rank sprite is shifted 20 pixels right, in step
                        // with the "级" label drawn at marginX + 42.
                        if (Jp())
                        {
                            apdat_.resCom_.DrawSeb(g, rankX, y, 108, building.locationRank_);
                        }
                        else
                        {
                            apdat_.resCom_.DrawSeb(g, rankX + 20, y, 108, building.locationRank_);
                        }

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("魅力", boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);

                        y = boxPos[WNDRET_BOX_TOP] + 7;

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));

                        // An empty list shows a single plain-layout line instead of rows.
                        if (ary.Length == 0)
                        {
                            g.DrawString("平凡无奇的布局", marginX, y);
                        }

                        // Each bonus takes one 16-pixel row. The name is on the left; on the right
                        // is the explanation, or "+" and speck_[2] when the explanation is empty.
                        // A separator line is drawn 3 pixels above the next row.
                        for (bx = 0; bx < ary.Length; bx++)
                        {
                            bonusData = apdat_.bonusData_[ary[bx]];
                            by = y;

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            g.DrawString2(LF("10,,+1"), bonusData.name_, marginX, y);

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));

                            if (java.lang.StringEx.Length(bonusData.explain_) == 0)
                            {
                                g.DrawString2(LF("10,,+1"), "+" + bonusData.speck_[2], boxPos[WNDRET_BOX_RIGHT] - 10, by, 4);
                            }
                            else
                            {
                                g.DrawString2(LF("10,,+1"), bonusData.explain_, boxPos[WNDRET_BOX_RIGHT] - 10, by, 4);
                            }

                            y += 16;

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(206, 187, 153));
                            g.DrawLine(boxPos[WNDRET_BOX_LEFT] + 2, y - 3, boxPos[WNDRET_BOX_RIGHT] - 3, y - 3, 1f);
                        }

                        y = GetBoxFooterY(boxPos[WNDRET_BOX_BOTTOM]);

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                        // Legend: sprite frame 6 of set 76 marks the effects that are in place,
                        // followed by its caption.
                        apdat_.resCom_.DrawSeb(g, marginX, y + 1, 76, 6);
                        g.DrawString("已发生的布局效果", marginX + 20, y);
                    }
                }
                else if (pageType == 2)
                {
                    // 「劇場」スペシャル設定設定変更ページ
                    setting = null;

                    // 「劇場」スペシャル設定データを参照
                    if (mode_ == 0 && building.specialSetting_ != -1)
                    {
                        setting = apdat_.itemData_[building.specialSetting_];
                    }

                    if (mode_ == 1 && list1_[select_] != -1)
                    {
                        setting = apdat_.itemData_[list1_[select_]];
                    }

                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString(chipModel_.specialSettingName_, boxPos[WNDRET_BOX_LEFT] + 5, y);

                    str = setting == null ? "未设定" : setting.name_;

                    // スペシャル設定設定変更モード
                    if (mode_ == 1)
                    {
                        cmdX = boxPos[WNDRET_BOX_LEFT] + 5 + 24 + 10;

                        // In selection mode an empty-label command box spans from cmdX to the
                        // inner right edge, and the setting name is drawn over it at x 120. The
                        // box is registered as touch area 2.
                        cmdArea = DrawCommand(g, "", cmdX, y, boxPos[WNDRET_BOX_RIGHT] - 10 - cmdX, 2, true, true);
                        surface.GameView.AddTouch(g, 2, cmdArea[0], cmdArea[1], cmdArea[2], cmdArea[3]);

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(str, 130, y, 2);
                    }
                    else
                    {
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(str, 130, y, 2);
                    }

                    // The preview area is inset 12 pixels from the box sides and runs from 12 to
                    // 65 pixels below the top, so it is 53 rows tall.
                    bgLeft = boxPos[WNDRET_BOX_LEFT] + 2 + 10;
                    bgRight = boxPos[WNDRET_BOX_RIGHT] - 2 - 10;
                    bgTop = boxPos[WNDRET_BOX_TOP] + 2 + 10;
                    bgBottom = boxPos[WNDRET_BOX_TOP] + 65;

                    // 背景
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
                    // A black rectangle one pixel larger on every side forms a border around the
                    // gradient.
                    g.FillRect(bgLeft - 1, bgTop - 1, bgRight - bgLeft + 2, bgBottom - bgTop + 2);

                    // The background is painted one horizontal line per row. Each color channel
                    // comes from Graph.Easing at the row's offset gradPos out of gradH rows, so
                    // the color changes from row to row.
                    for (lineY = bgTop; lineY < bgBottom; lineY++)
                    {
                        gradH = bgBottom - bgTop;
                        gradPos = lineY - bgTop;

                        red = bririlin.unity.graph.Graph.Easing(76, 49, gradH, gradPos, 0);
                        green = bririlin.unity.graph.Graph.Easing(57, 172, gradH, gradPos, 0);
                        blue = bririlin.unity.graph.Graph.Easing(237, 237, gradH, gradPos, 0);

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(red, green, blue));
                        g.DrawLine(bgLeft, lineY, bgRight - 1, lineY, 1f);
                    }

                    // Clipping to the background keeps the theater picture inside the preview.
                    g.SetClip(bgLeft, bgTop, bgRight - bgLeft, bgBottom - bgTop);

                    // The theater is centered by subtracting half a tile width (22) and is placed
                    // 16 pixels above the preview bottom; model 138 is moved a further 8 right and
                    // 10 down.
                    theaterX = bgLeft + (bgRight - bgLeft) / 2 - 22;
                    theaterY = bgBottom - 21 + 5;

                    if (chipModel_.id_ == 138)
                    {
                        theaterX += 8;
                        theaterY += 10;
                    }

                    // The building's own frame_ drives the animation here, and the candidate or
                    // current setting id is passed so the preview matches the selection.
                    apdat_.DrawTheater(g, theaterX, theaterY, true, building.frame_, true, setting == null ? -1 : setting.id_, loopCounter_);
                    g.ClearClip();

                    y = bgBottom + 8;

                    if (setting != null)
                    {
                        // The explanation is formatted with LT so the setting's price, formatted
                        // by YEN, is inserted into the text; it wraps within the inner width at up
                        // to 28 pixels of height.
                        bririlin.unity.ui.TextLayout.Draw(g, LT(setting.explain_, YEN(setting.specialSettingPrice_)), boxPos[WNDRET_BOX_LEFT] + 10, y, boxPos[WNDRET_BOX_RIGHT] - 10 - (boxPos[WNDRET_BOX_LEFT] + 10), 28, bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30), 4, 2);
                    }

                    y = boxPos[WNDRET_BOX_BOTTOM] - 5 - 12;
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));

                    // 选择状态下，说明设定是否可能
                    if (setting != null && mode_ == 1)
                    {
                        // A nonzero data_[0][0] marks a setting that may be used by only one
                        // theater at a time. Only such settings are checked against the other
                        // buildings.
                        limited = setting.data_[0][0];
                        usedElsewhere = false;

                        if (limited != 0)
                        {
                            // All buildings of model 138 on map 0 are scanned. The reference
                            // comparison skips the building being edited, so its own current
                            // setting never counts as used elsewhere.
                            theaters = apdat_.maps_[0].modelTable_[138];
                            for (ti = 0; ti < theaters.Size(); ti++)
                            {
                                other = (game.Building)theaters.ElementAt(ti);

                                if ((object)other != (object)building && other.specialSetting_ == setting.id_)
                                {
                                    usedElsewhere = true;
                                }
                            }
                        }

                        // Three possible messages: the setting is available, it is already this
                        // theater's current setting, or it is set on another theater. Settings
                        // with data_[0][0] equal to 0 never reach the third message.
                        if (!usedElsewhere)
                        {
                            if (building.specialSetting_ != setting.id_)
                            {
                                g.DrawString("可以设定", 120, y, 2);
                            }
                            else
                            {
                                g.DrawString("现在的表演剧目", 120, y, 2);
                            }
                        }
                        else
                        {
                            g.DrawString("已经在其他剧场被设定了", 120, y, 2);
                        }
                    }

                    y = GetBoxFooterY(boxPos[WNDRET_BOX_BOTTOM]);

                    // In view mode the footer is a touchable command that starts selection; in
                    // selection mode it is plain text telling the player to confirm.
                    if (mode_ == 0)
                    {
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));

                        cmdArea = DrawCommand(g, "按决定键变更表演剧目", 120, y, 2, true, 1, true);
                        surface.GameView.AddTouch(g, 2, cmdArea[0], cmdArea[1], cmdArea[2], cmdArea[3]);
                    }
                    else
                    {
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("按决定键设定表演剧目", 120, y, 2);
                    }
                }
                else if (pageType == 3)
                {
                    // 「业者名声」ページ
                    DrawScroll(g, boxPos, ary2_.Size(), 1, 0, -1);

                    if (scrollValue_ == 0)
                    {
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString("根据相性，品质及收费会进一步上升", 120, y, 2);

                        // The gauges start 18 pixels lower than the other pages' body, which
                        // leaves room for the gender headings drawn at rowY - 18.
                        y = boxPos[WNDRET_BOX_TOP] + 7 + 18;

                        // 相性
                        for (row = 0; row < data.AffinityData.GENDER_SEPARATE_LIST.Length; row++)
                        {
                            affinity = apdat_.affinityData_[data.AffinityData.GENDER_SEPARATE_LIST[row][0]];

                            rowY = y + 4 + row * 20;

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                            g.DrawString(LF("10,-4,+1"), apdat_.areaData_[affinity.area_].name_, marginX, rowY);

                            for (col = 0; col < data.AffinityData.GENDER_SEPARATE_LIST[row].Length; col++)
                            {
                                affinity = apdat_.affinityData_[data.AffinityData.GENDER_SEPARATE_LIST[row][col]];

                                // ゲージ
                                gauge = apdat_.GetEvenlyDivisionArea(marginX + 29, boxPos[WNDRET_BOX_RIGHT] - 10, 10, col, 2);

                                gaugeW = gauge[1] - gauge[0];

                                // Only on the first row, each column gets its tinted background
                                // covering every row: with four rows the fill is 3 * 20 + 15 = 75
                                // pixels tall. It also gets its gender heading.
                                if (row == 0)
                                {
                                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(230, 255, 240));
                                    g.FillRect(gauge[0], rowY - 2, gaugeW, (data.AffinityData.GENDER_SEPARATE_LIST.Length - 1) * 20 + 15);

                                    if (col == 0)
                                    {
                                        // 男
                                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
                                        str = "男性";
                                    }
                                    else
                                    {
                                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
                                        str = "女性";
                                    }

                                    // 「男性」「女性」
                                    g.DrawString(str, gauge[0] + gaugeW / 2, rowY - 18, 2);
                                }

                                // Affinity is shown in steps of 5. The bonus is the building's
                                // step count minus the model's; for example, model 37 and building
                                // 48 give a base of 7 and a bonus of 9 - 7 = 2.
                                baseVal = chipModel_.affinities_[affinity.id_] / 5;
                                bonus = 0;

                                if (building != null)
                                {
                                    bonus = building.affinities_[affinity.id_] / 5 - baseVal;
                                }

                                gaugeY = rowY - 1;

                                // At most 10 cells are drawn, two per 14-pixel slot (k / 2 * 14),
                                // with frame 0 drawn behind each even cell. Base cells use frames
                                // 2 and 3 and bonus cells use 4 and 5. For base 7 and bonus 2,
                                // cells 7 and 8 are bonus cells in slots 3 and 4.
                                for (cells = main.AppData.ClampMax(baseVal + bonus, 10), k = 0; k < cells; k++)
                                {
                                    cellX = gauge[0] + k / 2 * 14;

                                    if (k % 2 == 0)
                                    {
                                        apdat_.resCom_.DrawSeb(g, cellX, gaugeY + 1, 76, 0);
                                    }

                                    cellFrame = 2;

                                    if (k >= baseVal)
                                    {
                                        cellFrame = 4;
                                    }

                                    // ゲージ
                                    apdat_.resCom_.DrawSeb(g, cellX, gaugeY + 1, 76, cellFrame + k % 2);
                                }
                            }
                        }

                        y = GetBoxFooterY(boxPos[WNDRET_BOX_BOTTOM]);

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                        // Legend for the gauge: frame 1 marks base affinity and frame 6 marks the
                        // bonus, matching the two cell groups above.
                        apdat_.resCom_.DrawSeb(g, marginX, y + 1, 76, 1);

                        g.DrawString("基本相性", marginX + 20, y);

                        apdat_.resCom_.DrawSeb(g, 140, y + 1, 76, 6);
                        g.DrawString("奖励", 160, y);
                    }
                    else
                    {
                        // 「他の業者名声からの影響」ページ
                        ary = (int[])ary2_.ElementAt(scrollValue_);

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(chipModel_.name_ + LT(" 和 "), marginX, y);

                        y = boxPos[WNDRET_BOX_TOP] + 7;

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));

                        if (ary.Length == 0)
                        {
                            g.DrawString("周边没有对本设施产生影响之物", marginX, y);
                        }

                        for (bx = 0; bx < ary.Length; bx++)
                        {
                            bonusData = apdat_.bonusData_[ary[bx]];
                            textY = y;

                            // The explanation is centered vertically against the facility list at
                            // its left. For n facilities the offset is ((n - 2) * 16 + 12) / 2, so
                            // three facilities shift it by 14 and two by 6.
                            if (bonusData.aroundFacility_.Length > 1)
                            {
                                textY += (main.AppData.ClampMin(bonusData.aroundFacility_.Length - 2, 0) * 16 + 12) / 2;
                            }

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                            g.DrawString2(LF("10,,+1"), bonusData.explain_, boxPos[WNDRET_BOX_RIGHT] - 10, textY, 4);

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            for (fi = 0; fi < bonusData.aroundFacility_.Length; fi++)
                            {
                                facilityId = bonusData.aroundFacility_[fi][0];

                                // 本設施が指定設施に含まれていなく、id相性
                                if (main.AppData.SearchInteger(bonusData.facilities_, chipModel_.id_) == -1 && facilityId == chipModel_.id_)
                                {
                                    facilityId = bonusData.facilities_[0];
                                }

                                // Each facility name gets "x" and its count when the count is
                                // above 1, and " 和" on every line but the last; each name takes a
                                // 16-pixel row.
                                g.DrawString(LF("10,,+1"), apdat_.chipModels_[facilityId].name_
                                    + (bonusData.aroundFacility_[fi][1] > 1 ? "x" + bonusData.aroundFacility_[fi][1] : "")
                                    + (fi < bonusData.aroundFacility_.Length - 1 ? LT(" 和") : ""), marginX, y);
                                
                                y += 16;
                            }

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(206, 187, 153));
                            g.DrawLine(boxPos[WNDRET_BOX_LEFT] + 2, y - 3, boxPos[WNDRET_BOX_RIGHT] - 3, y - 3, 1f);
                        }

                        y = GetBoxFooterY(boxPos[WNDRET_BOX_BOTTOM]);

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                        apdat_.resCom_.DrawSeb(g, marginX, y + 1, 76, 6);
                        g.DrawString("已发生的设施影响效果", marginX + 20, y);
                    }
                }
                else if (pageType == 4)
                {
                    // 「客の利用履歴」ページ
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("客人使用履历", marginX, y);
                    g.DrawString(LF("-1,+20"), "满足", boxPos[WNDRET_BOX_RIGHT] - 80, y, 4);
                    g.DrawString("收费", boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);

                    // Six history rows are visible at a time. An entry of length 1 is a month
                    // header holding a zero-based month; longer entries hold a character index, a
                    // charge and a satisfaction value, where -1 leaves that column blank.
                    DrawScroll(g, boxPos, ary1_.Size(), 6, 0, -1);

                    y = boxPos[WNDRET_BOX_TOP] + 7;

                    // The loop stops early at the end of the list, so a short history leaves the
                    // remaining rows empty.
                    for (k = scrollValue_; k < scrollValue_ + 6; k++)
                    {
                        if (k >= ary1_.Size()) break;

                        entry = (int[])ary1_.ElementAt(k);

                        if (entry.Length == 1)
                        {
                            // 「月」表示
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                            g.FillRect(marginX - 1, y - 1, boxPos[WNDRET_BOX_RIGHT] - 10 - marginX + 2, 14);

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 255, 255));
                            // The month header adds 1, so a stored 0 is shown as month 1.
                            g.DrawString(LF("10,,+1"), LT("<0>月", entry[0] + 1), marginX + 6, y);
                        }
                        else
                        {
                            flag = 0;

                            // 客の顔画像
                            apdat_.DrawHuman(g, marginX + 6, y + 12, 0, 0, 1, apdat_.characters_[entry[0]], flag);

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                            g.DrawString(LF("10,,+1"), apdat_.characters_[entry[0]].name_, marginX + 15, y);

                            // 満足度
                            if (entry[2] != -1)
                            {
                                g.DrawString(LF("10,,+1"), LT("<0>P", entry[2]), boxPos[WNDRET_BOX_RIGHT] - 80, y, 4);
                            }

                            if (entry[1] != -1)
                            {
                                g.DrawString(LF("10,,+1"), YEN(entry[1]), boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);
                            }
                        }
                        
                        y += 16;
                    }

                    // The totals line sits 21 pixels above the bottom, under a light blue
                    // separator.
                    y = boxPos[WNDRET_BOX_BOTTOM] - 21;

                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(133, 207, 242));
                    g.DrawLine(boxPos[WNDRET_BOX_LEFT] + 2, y, boxPos[WNDRET_BOX_RIGHT] - 3, y, 1f);

                    y += 4;

                    totalCharge = 0;
                    totalSatisfaction = 0;
                    totalCount = 0;

                    // The totals cover the whole history, not just the visible rows. Month headers
                    // are skipped, and customers with -1 values still count in totalCount while
                    // adding nothing to the sums.
                    for (k = 0; k < ary1_.Size(); k++)
                    {
                        entry = (int[])ary1_.ElementAt(k);

                        if (entry.Length <= 1) continue;

                        // 料金
                        if (entry[1] != -1)
                        {
                            totalCharge += entry[1];
                        }

                        // 満足度
                        if (entry[2] != -1)
                        {
                            totalSatisfaction += entry[2];
                        }

                        totalCount++;
                    }

                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("合计", marginX, y);
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));

                    g.DrawString(LT("", totalCount), marginX + 60, y, 4);
                    g.DrawString(LT("", totalSatisfaction), boxPos[WNDRET_BOX_RIGHT] - 80, y, 4);
                    g.DrawString(YEN(totalCharge), boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);

                    y = GetBoxFooterY(boxPos[WNDRET_BOX_BOTTOM]);

                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("过去最高纪录", marginX, y);

                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                    // The footer shows the building's highest recorded quality and charge, aligned
                    // under the satisfaction and charge columns.
                    g.DrawString(LT("<0>P", building.highestQuality_), boxPos[WNDRET_BOX_RIGHT] - 80, y, 4);
                    g.DrawString(YEN(building.highestCharge_), boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);
                }
                else if (pageType == 5)
                {
                    // 「アイテムの使用履歴」ページ
                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
                    g.DrawString("使用道具", marginX + 20, y);
                    g.DrawString("次数", boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);

                    // Seven rows are visible. list1_ holds item ids, and each row's count comes
                    // from the model's itemUseNum_ for that id.
                    DrawScroll(g, boxPos, list1_.Length, 7, 0, -1);

                    y = boxPos[WNDRET_BOX_TOP] + 7;

                    for (k = scrollValue_; k < scrollValue_ + 7; k++)
                    {
                        if (k >= list1_.Length) break;

                        itemId = list1_[k];
                        item = apdat_.itemData_[itemId];

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(LF("10,,+1"), item.name_, marginX + 20, y);
                        
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                        g.DrawString(LF("10,,+1"), LT("<0>个", chipModel_.itemUseNum_[itemId]), boxPos[WNDRET_BOX_RIGHT] - 10, y, 4);

                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));

                        apdat_.DrawIcon(g, marginX, y - 3, item.icon_);
                        y += 16;
                    }

                    y = GetBoxFooterY(boxPos[WNDRET_BOX_BOTTOM]);

                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                    g.DrawString("本设施使用过的道具履历", 120, y, 2);
                }
            }
            else if (type_ == TYPE_USE_ITEM_EFFECT)
            {
                // 「設備の強化」ページ
                boxPos = DrawWindow(g, 218, 186, "设施的强化", 8, 24, 21, 80, WNDFLAG_BOX);
                marginX = boxPos[WNDRET_BOX_LEFT] + 10;
                y = GetBoxHeaderY(boxPos[WNDRET_BOX_TOP]);

                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 0));
                g.DrawString(item_.name_, 120, y, 2);

                marginX = boxPos[WNDRET_BOX_LEFT] + 10;
                y = boxPos[WNDRET_BOX_TOP] + 7;

                if (page_ == 0)
                {
                    y += 5;

                    imageTop = y;

                    // The result counts as no effect only when ary1_ is empty and every entry of
                    // list1_ is zero. list1_[0] is the charge change and list1_[1] is the quality
                    // change.
                    noEffect = ary1_.Size() == 0;

                    for (k = 0; k < list1_.Length; k++)
                    {
                        // 効果値に変化がある
                        if (list1_[k] != 0)
                        {
                            noEffect = false;
                        }
                    }

                    // 建物
                    centerX = boxPos[WNDRET_BOX_LEFT] + (boxPos[WNDRET_BOX_RIGHT] - boxPos[WNDRET_BOX_LEFT]) / 2 - 22;

                    // The picture is clipped to a full-width band 69 pixels tall, starting 3
                    // pixels below imageTop.
                    g.SetClip(0, imageTop - 2 + 5, 240, 69);

                    y = imageTop + 5;

                    widthNum = chipModel_.GetWidthNum() - 1;
                    heightNum = chipModel_.GetHeightNum() - 1;
                    chipFrame = main.AppData.ClampMin(chipModel_.frame_, 0);

                    if (mapchip_ != null)
                    {
                        chipFrame = mapchip_.GetFrame();
                    }

                    // 設施画像
                    drawX = centerX - (-widthNum + heightNum) * 22 / 2;
                    drawY = y + 45;

                    // Small footprints are lifted so they sit lower in the band less: one tile by
                    // 10 pixels, two tiles by 5.
                    if (chipModel_.GetWidthNum() * chipModel_.GetHeightNum() == 1)
                    {
                        drawY -= 10;
                    }

                    if (chipModel_.GetWidthNum() * chipModel_.GetHeightNum() == 2)
                    {
                        drawY -= 5;
                    }

                    if (chipModel_.id_ == 138)
                    {
                        // The theater shows the placed building's setting, or -1 when there is no
                        // chip.
                        apdat_.DrawTheater(g, drawX, drawY, true, chipFrame, true, mapchip_ != null ? mapchip_.GetBuilding().specialSetting_ : -1, loopCounter_);
                    }
                    else
                    {
                        apdat_.DrawChipModel(g, chipModel_, drawX, drawY, true, chipFrame, true);
                    }

                    // For frames 0 to 39 the item icon moves along Graph.Easing. Between frames 29
                    // and 37 it is hidden whenever (frame_ - 27) is a multiple of 4, that is at
                    // frames 31 and 35, which makes it flicker before it vanishes.
                    if (0 <= frame_ && frame_ <= 39)
                    {
                        if (frame_ < 29 || (frame_ - 29 + 2) % 4 != 0 || frame_ >= 38)
                        {
                            apdat_.DrawIcon(g, 112, y + bririlin.unity.graph.Graph.Easing(-10, 40, 30, frame_, 50) - 8, item_.icon_);
                        }
                    }

                    // From frame 42 an effect animation plays: set 63 when nothing changed, drawn
                    // 8 pixels lower, and set 62 otherwise. The frame is clamped to the last one,
                    // so it holds on its final image.
                    if (42 <= frame_)
                    {
                        if (noEffect == true)
                        {
                            apdat_.resCom_.DrawSeb(g, 120, y + 40 - 4 + 12, 63, main.AppData.ClampMax(frame_ - 42, apdat_.resCom_.seb[63].GetMaxFrame() - 1));
                        }
                        else
                        {
                            apdat_.resCom_.DrawSeb(g, 120, y + 40, 62, main.AppData.ClampMax(frame_ - 42, apdat_.resCom_.seb[62].GetMaxFrame() - 1));
                        }
                    }

                    g.ClearClip();

                    y = boxPos[WNDRET_BOX_BOTTOM] - 5 - 32;
                    labelX = marginX + 36;

                    // labels, before and after are parallel arrays: index 0 is charge (shown with
                    // YEN) and index 1 is quality. list3_ holds the old charge, old quality, new
                    // charge and new quality, in that order.
                    labels = new string[] { "收费", "品质" };
                    before = new int[]{ list3_[0], list3_[1] };
                    after = new int[]{ list3_[2], list3_[3] };

                    // 品質、料金
                    for (k = 0; k < labels.Length; k++)
                    {
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString(labels[k], labelX, y);

                        // A row animates only from frame 43 and only when its change is nonzero;
                        // otherwise it just shows the old value.
                        if (43 <= frame_ && list1_[k] != 0)
                        {
                            elapsed = frame_ - 43;

                            delta = k == 0 ? YEN(list1_[k], "", false) : "" + list1_[k];

                            // Positive changes get a "+"; negative ones already carry their minus
                            // sign.
                            if (list1_[k] >= 0)
                            {
                                delta = "+" + delta;
                            }

                            // For the first 40 frames the change text blinks, visible when elapsed
                            // % 14 is 6 to 13, so it shows at 6-13, 20-27 and 34-39. It is blue
                            // for gains and red for losses.
                            if (elapsed < 40 && elapsed % 14 >= 6)
                            {
                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));

                                if (list1_[k] < 0)
                                {
                                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
                                }

                                g.DrawString(delta, boxPos[WNDRET_BOX_RIGHT] - 10 - 36 + 10, y);
                            }

                            if (elapsed < 40)
                            {
                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                                g.DrawString(k == 0 ? YEN(before[k]) : "" + before[k] + "  ", boxPos[WNDRET_BOX_RIGHT] - 10 - 36, y, 4);
                            }
                            else
                            {
                                // After 40 frames the row rolls: the old value and the change text
                                // move up one pixel per frame, and the new value rises from 14
                                // pixels below. At elapsed 5 the new value is at y + 9, and from
                                // 14 on it rests at y.
                                elapsed -= 40;

                                // The 12-pixel clip keeps the rolling numbers from spilling into
                                // the neighboring row.
                                g.SetClip(0, y, 240, 12);

                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                                g.DrawString(k == 0 ? YEN(before[k]) : "" + before[k] + "  ", boxPos[WNDRET_BOX_RIGHT] - 10 - 36, y - elapsed, 4);

                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));

                                if (list1_[k] < 0)
                                {
                                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
                                }

                                g.DrawString(delta, boxPos[WNDRET_BOX_RIGHT] - 10 - 36 + 10, y - elapsed);

                                g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                                g.DrawString(k == 0 ? YEN(after[k]) : "" + after[k] + "  ", boxPos[WNDRET_BOX_RIGHT] - 10 - 36, y + main.AppData.ClampMin(14 - elapsed, 0), 4);

                                g.ClearClip();
                            }
                        }
                        else
                        {
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));

                            g.DrawString(k == 0 ? YEN(before[k]) : "" + before[k] + "  ", boxPos[WNDRET_BOX_RIGHT] - 10 - 36, y, 4);
                        }

                        y += 16;
                    }

                    y = GetBoxFooterY(boxPos[WNDRET_BOX_BOTTOM]);

                    // With no effect, the message and the continue marker appear from frame 50.
                    // The marker sprite is advanced by Frame() on each draw, so it animates only
                    // while this screen keeps drawing.
                    if (noEffect == true)
                    {
                        if (frame_ >= 50)
                        {
                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));

                            g.DrawString("没有任何效果…", 120, y, 2);

                            apdat_.resCom_.seb[8].Frame();
                            apdat_.resCom_.seb[8].Draw(g, boxPos[WNDRET_BOX_RIGHT] - 5, boxPos[WNDRET_BOTTOM] - 5, apdat_.resCom_.img, -1);
                        }
                    }
                    else
                    {
                        // From frame 97 a verdict is shown. rate = charge / 100 + quality / 2 in
                        // integer division; for example, +300 charge and +3 quality give 3 + 1 =
                        // 4, which selects the middle wording.
                        if (frame_ >= 97)
                        {
                            rate = 0;
                            rate += list1_[0] / 100;
                            rate += list1_[1] / 2;
                            result = "";

                            // The subject names what changed: both, charge only, or quality only.
                            // The ending says it fell if either change is negative; otherwise rate
                            // up to 2, up to 4, or above picks a small, normal or large rise.
                            if (list1_[0] != 0 && list1_[1] != 0)
                            {
                                result = LT("品质和收费");
                            }
                            else if (list1_[0] != 0)
                            {
                                result = LT("收费");
                            }
                            else if (list1_[1] != 0)
                            {
                                result = LT("品质");
                            }

                            if (list1_[0] < 0 || list1_[1] < 0)
                            {
                                result += LT("下降了…");
                            }
                            else if (rate <= 2)
                            {
                                result += LT("稍微上升了");
                            }
                            else if (rate <= 4)
                            {
                                result += LT("上升了！！");
                            }
                            else
                            {
                                result += LT("大幅上升了！！");
                            }

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                            g.DrawString(result, 120, y, 2);
                        }

                        // The continue marker appears six frames after the verdict.
                        if (frame_ >= 103)
                        {
                            apdat_.resCom_.seb[8].Frame();
                            apdat_.resCom_.seb[8].Draw(g, boxPos[WNDRET_BOX_RIGHT] - 5, boxPos[WNDRET_BOTTOM] - 5, apdat_.resCom_.img, -1);
                        }
                    }
                }
                else
                {
                    // For the result pages, ary1_ element 0 is the result type as a JInteger, and
                    // element 1 is an array of pairs holding an affinity id and the amount added.
                    resultType = ((java.lang.JInteger)ary1_.ElementAt(0)).IntValue();
                    changes = (int[][])ary1_.ElementAt(1);

                    if (resultType == 3)
                    {
                        // Result type 3 redraws the affinity gauges with the same layout as the
                        // reputation page, with changed entries animated.
                        y = boxPos[WNDRET_BOX_TOP] + 7 + 18;

                        // 相性
                        for (row = 0; row < data.AffinityData.GENDER_SEPARATE_LIST.Length; row++)
                        {
                            affinity = apdat_.affinityData_[data.AffinityData.GENDER_SEPARATE_LIST[row][0]];

                            rowY = y + 4 + row * 20;

                            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                            g.DrawString(LF("10,-4,+1"), apdat_.areaData_[affinity.area_].name_, marginX, rowY);

                            for (col = 0; col < data.AffinityData.GENDER_SEPARATE_LIST[row].Length; col++)
                            {
                                affinity = apdat_.affinityData_[data.AffinityData.GENDER_SEPARATE_LIST[row][col]];

                                // ゲージ
                                gauge = apdat_.GetEvenlyDivisionArea(marginX + 29, boxPos[WNDRET_BOX_RIGHT] - 10, 10, col, 2);

                                gaugeW = gauge[1] - gauge[0];

                                if (row == 0)
                                {
                                    g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(230, 255, 240));
                                    g.FillRect(gauge[0], rowY - 2, gaugeW, (data.AffinityData.GENDER_SEPARATE_LIST.Length - 1) * 20 + 15);

                                    if (col == 0)
                                    {
                                        // male
                                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
                                        str = "男性";
                                    }
                                    else
                                    {
                                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(255, 0, 0));
                                        str = "女性";
                                    }

                                    // 「男性」「女性」
                                    g.DrawString(str, gauge[0] + gaugeW / 2, rowY - 18, 2);
                                }

                                // The bonus is fixed at 0 here, so only the model's base steps are
                                // shown.
                                baseVal = chipModel_.affinities_[affinity.id_] / 5;
                                bonus = 0;

                                // 対象のリスト 属性値が変化するリスト
                                added = -99;
                                for (k = 0; k < changes.Length; k++)
                                {
                                    if (changes[k][0] == affinity.id_) 
                                    {
                                        added = changes[k][1];
                                    }
                                }

                                clipped = false;
                                gaugeY = rowY - 1;

                                if (added != -99)
                                {
                                    // For a changed entry the gauge stays empty for 40 frames
                                    // while the step gain blinks. For example, affinity 37 plus 6
                                    // gives 43 / 5 - 7 = +1.
                                    anim = frame_;

                                    // スクロールが始まるまで増加
                                    if (anim < 40 && anim % 14 >= 6)
                                    {
                                        diff = (chipModel_.affinities_[affinity.id_] + added) / 5 - baseVal;

                                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 0, 255));
                                        g.DrawString("+" + diff, gauge[1], rowY + 2 - 1, 4);
                                    }

                                    // 増加分をスクロール
                                    if (anim >= 40)
                                    {
                                        // From frame 40 the gauge shows the new step count and
                                        // slides up from 14 pixels below, reaching its row at
                                        // frame 54. The clip keeps it inside a 13-pixel band.
                                        anim -= 40;

                                        // 他の項目をクリッピング
                                        g.SetClip(0, gaugeY, 240, 13);
                                        clipped = true;

                                        baseVal = (chipModel_.affinities_[affinity.id_] + added) / 5;

                                        gaugeY += main.AppData.ClampMin(14 - anim, 0);
                                    }
                                    else
                                    {
                                        baseVal = 0;
                                    }
                                }

                                // ゲージ
                                for (cells = main.AppData.ClampMax(baseVal + bonus, 10), k = 0; k < cells; k++)
                                {
                                    cellX = gauge[0] + k / 2 * 14;

                                    if (k % 2 == 0)
                                    {
                                        apdat_.resCom_.DrawSeb(g, cellX, gaugeY + 1, 76, 0);
                                    }

                                    cellFrame = 2;

                                    if (k >= baseVal)
                                    {
                                        cellFrame = 4;
                                    }

                                    // ゲージ
                                    apdat_.resCom_.DrawSeb(g, cellX, gaugeY + 1, 76, cellFrame + k % 2);
                                }

                                // The clip is cleared only when this entry set it, so unchanged
                                // rows draw unclipped.
                                if (clipped == true)
                                {
                                    g.ClearClip();
                                }
                            }
                        }
                    }
                    else if (resultType == 6)
                    {
                        // Result type 6 reports an attraction change, read from the first pair's
                        // amount.
                        attrDelta = changes[0][1];

                        y += 5;

                        imageTop = y;

                        centerX = boxPos[WNDRET_BOX_LEFT] + (boxPos[WNDRET_BOX_RIGHT] - boxPos[WNDRET_BOX_LEFT]) / 2 - 22;

                        g.SetClip(0, imageTop - 2 + 5, 240, 69);

                        y = imageTop + 5;

                        widthNum = chipModel_.GetWidthNum() - 1;
                        heightNum = chipModel_.GetHeightNum() - 1;
                        chipFrame = main.AppData.ClampMin(chipModel_.frame_, 0);

                        if (mapchip_ != null)
                        {
                            chipFrame = mapchip_.GetFrame();
                        }

                        // The picture here always uses DrawChipModel, with the same isometric
                        // offset as the other screens but placed 35 pixels below y.
                        apdat_.DrawChipModel(g, chipModel_, centerX - (-widthNum + heightNum) * 22 / 2, y + 35, true, chipFrame, true);

                        g.ClearClip();

                        y = boxPos[WNDRET_BOX_BOTTOM] - 5 - 16 - 6;
                        labelX = 90;
                        numX = 130;

                        // 魅力
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(60, 100, 200));
                        g.DrawString("魅力", labelX, y, 4);

                        // The change is written with a ":" prefix and drawn with number image set
                        // 74; it blinks on the same 6-to-13-of-14 pattern for the first 40 frames.
                        deltaStr = ":" + attrDelta;

                        if (frame_ < 40 && frame_ % 14 >= 6)
                        {
                            apdat_.DrawNumImage(g, 74, deltaStr, numX + 36, y + 1, 0);
                        }

                        // After frame 40 the old attraction scrolls up and the new one rises from
                        // 14 pixels below. At frame 47 the old value is at y - 6 and the new one
                        // at y + 8, and both stop moving after 14 frames.
                        scroll = main.AppData.ClampMin(frame_ - 40, 0);
                        g.SetClip(0, y, 240, 12);

                        apdat_.DrawNumImage(g, 74, "" + chipModel_.GetAttraction(mapchip_ == null ? true : mapchip_.CheckIndoor()), 
                            numX, y + 1 - main.AppData.ClampMax(scroll, 14), 0
                        );

                        apdat_.DrawNumImage(g, 74, "" + (chipModel_.GetAttraction(mapchip_ == null ? true : mapchip_.CheckIndoor()) + attrDelta),
                            numX, y + 1 + 14 - main.AppData.ClampMax(scroll, 14), 0
                        );

                        g.ClearClip();
                    }

                    y = GetBoxFooterY(boxPos[WNDRET_BOX_BOTTOM]);

                    // From frame 60 the closing command appears: "了解" when ary1_ holds no more
                    // than its two result elements, and "再一次！！" when it holds more.
                    if (frame_ >= 60)
                    {
                        g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));

                        if (ary1_.Size() - 2 <= 0)
                        {
                            DrawCommand(g, "了解", 120, y, 2, true, 10, true);
                        }
                        else
                        {
                            DrawCommand(g, "再一次！！", 120, y, 2, true, 10, true);
                        }
                    }
                }
                
                // Touch id 2 is registered for every item-effect frame, whatever page or result is
                // shown.
                surface.GameView.AddTouch(2);
            }
            else
            {
                // Any other screen type is drawn entirely by DrawCruisePlan.
                DrawCruisePlan(g);
            }
        }
    }
}
