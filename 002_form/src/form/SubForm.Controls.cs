/*
 * Implements SubForm's shared list, menu and input widgets: selection in select_, a scroll window
 * in scrollValue_, popup menu layout with touch areas, event resource loading, digit input boxes
 * and segmented meters. Menus are filled with AddMenu into menus_, and then FrameMenu runs once
 * per frame. FrameMenu raises frame_ toward 3, redraws all forms and reads keys. DrawMenu scales
 * the menu border by frame_/3, so the border grows in over three frames. Touch areas registered
 * here carry a kind code in the high 16 bits of their value. GetTouchValue and SetTouchValue map
 * kinds 2, 4 and 5 onto select_, scrollValue_ and buildCategory_.
 */
using main;

using bririlin.unity.ui;

using bririlin.unity.form;
using bririlin.unity.surface;
namespace form
{
    public partial class SubForm : MyFormBase
    {
        /// <summary>
        /// Moves select_ one step back or forward with wraparound, then keeps it inside the visible
        /// window. With num 5 and select_ 0, stepping back gives (0 - 1 + 5) % 5 = 4.
        /// </summary>
        private void ScrollControl(int num, int showMax)
        {
            // An empty list leaves both select_ and scrollValue_ untouched, and it also avoids a
            // modulo by zero below.
            if (num <= 0)
            {
                return;
            }
            // The two key checks are exclusive, so at most one step happens per call. The first
            // code moves back and the second moves forward.
            if (canvas_.CheckKeyRepeat(131072))
            {
                select_ = (select_ - 1 + num) % num;
            }
            else
            {
                if (canvas_.CheckKeyRepeat(524288))
                {
                    select_ = (select_ + 1) % num;
                }
            }
            ScrollUpdate(num, showMax);
        }

        public void ScrollUpdate(int num, int showMax)
        {
            ScrollUpdate(num, showMax, select_);
        }

        /// <summary>
        /// Adjusts scrollValue_, the first visible row, so that row value lies within the showMax
        /// rows shown and the window does not run past the end of a list of num rows.
        /// </summary>
        public void ScrollUpdate(int num, int showMax, int value)
        {
            if (num <= 0)
            {
                return;
            }
            // If value falls below the window, the window moves so that value becomes its last
            // row. With showMax 4, scrollValue_ 0 and value 5, scrollValue_ becomes 5 - 3 = 2,
            // showing rows 2 to 5.
            if (value >= scrollValue_ + showMax)
            {
                scrollValue_ = value - (showMax - 1);
            }
            // If value is above the window, the window moves so that value becomes its first row.
            if (value < scrollValue_)
            {
                scrollValue_ = value;
            }
            // Pulls the window back one row at a time until it no longer extends past row num - 1,
            // stopping at 0. With num 4 and showMax 6, the result is always 0, because a short
            // list never scrolls.
            while (scrollValue_ > 0 && num < scrollValue_ + showMax)
            {
                scrollValue_--;
            }
        }

        /// <summary>
        /// Registers a 3-pixel-wide touch strip, with id 12, just right of the box's right edge. It
        /// spans the box height minus 2, plus expand. Its code 262144 is the kind that
        /// GetTouchValue and SetTouchValue map to scrollValue_. The option carries the row count,
        /// the visible count and selectValueType.
        /// </summary>
        private void DrawScroll(Graphics g, int[] wnd, int num, int showMax, int expand, int selectValueType)
        {
            surface.GameView.AddTouch(g, 12, wnd[MyFormBase.WNDRET_BOX_RIGHT] + 2, wnd[MyFormBase.WNDRET_BOX_TOP] + 1, 3, wnd[MyFormBase.WNDRET_BOX_BOTTOM] - wnd[MyFormBase.WNDRET_BOX_TOP] - 2 + expand, 262144, bririlin.unity.surface.TouchOption.Create(new int[]
            {
                num,
                showMax,
                selectValueType
            }));
        }

        private void DrawHorizontalScroll(Graphics g, int[] wnd, int y, int num, int showMax)
        {
            // The bar is inset 3 pixels from each side of the box and is 3 pixels tall. Its
            // maximum is num - 1 because scrollValue_ is a row index.
            apdat_.DrawHorizontalScroll(g, wnd[MyFormBase.WNDRET_BOX_LEFT] + 3, y, wnd[MyFormBase.WNDRET_BOX_RIGHT] - 3 - (wnd[MyFormBase.WNDRET_BOX_LEFT] + 3), 3, scrollValue_, num - 1, showMax);
        }

        /// <summary>
        /// Appends one {menuId, state} pair to menus_. The array is reallocated and copied on every
        /// call, so adding n entries copies O(n²) elements. A null menus_ is first replaced by an
        /// empty array.
        /// </summary>
        private void AddMenu(int menuId, int state)
        {
            if (menus_ == null)
            {
                menus_ = new int[0][];
            }
            // Duplicate menu ids are not checked, so adding the same id twice gives two rows.
            int[][] newMenus = new int[menus_.Length + 1][];
            if (menus_.Length > 0)
            {
                java.lang.JSystem.Arraycopy(menus_, 0, newMenus, 0, menus_.Length);
            }
            newMenus[newMenus.Length - 1] = new int[]
            {
                menuId,
                state
            };
            menus_ = newMenus;
        }

        private void DrawMenu(Graphics g, int type)
        {
            DrawMenu(g, type, true);
        }

        /// <summary>
        /// Draws menus_ as a column of 25-pixel rows whose width is picked by type. Only types 0 to
        /// 2 are valid indexes into widths. For each row it also registers a touch area and a "new"
        /// marker, and on the selected row it draws a cursor.
        /// </summary>
        private void DrawMenu(Graphics g, int type, bool cursor)
        {
            int rowHeight = 25;
            int height = rowHeight * menus_.Length + 3;
            int[] widths = new int[] { 82, 75, 42 };
            int width = widths[type];
            int offsetX = 0;
            int offsetY = 0;
            // Shifts the menu left or up so it stays inside the game area. With origin x 300,
            // width 82 and game width 320, offsetX = 320 - 82 - 300 = -62.
            if (g.GetOriginX() + width > view_.GetGameWidth())
            {
                offsetX = view_.GetGameWidth() - width - g.GetOriginX();
            }
            if (g.GetOriginY() + height > view_.GetGameHeight())
            {
                offsetY = view_.GetGameHeight() - height - g.GetOriginY();
            }
            g.SetColor(Graphics.GetColorOfRGB(0, 12, 95));
            // The border is scaled by frame_/3 with integer division, so it grows from a third to
            // its full size as FrameMenu raises frame_ from 1 to 3. For width 82 at frame_ 1, the
            // border is 27 pixels wide.
            g.DrawRect((float)offsetX, (float)offsetY, (float)(width * frame_ / 3), (float)(height * frame_ / 3));
            g.SetColor(Graphics.GetColorOfRGB(139, 191, 243));
            g.DrawRect((float)offsetX, (float)offsetY, (float)((width - 1) * frame_ / 3), (float)((height - 1) * frame_ / 3));
            g.SetColor(Graphics.GetColorOfRGB(100, 152, 210));
            g.DrawRect((float)offsetX, (float)offsetY, (float)((width - 1) * frame_ / 3), 0f);
            for (int i = 0; i < menus_.Length; i++)
            {
                int[] menu = menus_[i];
                int scale = 1000 * frame_ / 3;
                // Each type has a pair of row frames, with the normal frame at type*2 and the
                // selected frame at type*2 + 1.
                int frameIndex = type * 2;
                if (i == select_)
                {
                    frameIndex++;
                }
                apdat_.DrawSeb(g, offsetX + 1, offsetY + 1 + rowHeight * i, apdat_.resCom_.seb[26], apdat_.resCom_.img, frameIndex, scale, scale);
                int itemX = offsetX + 10;
                if (type == 0)
                {
                    itemX += 10;
                }
                int itemY = offsetY + 5 + rowHeight * i;
                int textX = 0;
                int textY = itemY + 3;
                // Main menu rows get an icon, and their text is placed right of centre. Other menu
                // types only shift the text's x a little per type.
                if (type_ == TYPE_MAIN_MENU)
                {
                    int iconIndex = 0;
                    // Menu ids that match none of these tests keep icon 0, the same icon as id 9.
                    int iconMenuId = menu[0];
                    if (iconMenuId == 9)
                    {
                        iconIndex = 0;
                    }
                    if (iconMenuId == 27)
                    {
                        iconIndex = 1;
                    }
                    if (iconMenuId == 14)
                    {
                        iconIndex = 2;
                    }
                    if (iconMenuId == 28)
                    {
                        iconIndex = 3;
                    }
                    if (iconMenuId == 15)
                    {
                        iconIndex = 4;
                    }
                    if (iconMenuId == 10)
                    {
                        iconIndex = 5;
                    }
                    if (iconMenuId == 0)
                    {
                        iconIndex = 6;
                    }
                    // The icon sheet is chosen from a saved system value: sheet 15 when that value
                    // is 0, sheet 129 otherwise. The selected row's icon is raised 1 pixel.
                    apdat_.DrawSebScale(g, itemX - 16, itemY - (i == select_ ? 1 : 0), apdat_.resCom_.seb[apdat_.sysSave_.ints[13] == 0 ? 15 : 129], iconIndex, 19, 19);
                    textX = offsetX + width / 2 + 9;
                    // The touch value places the row index in the low 16 bits under kind 131072.
                    // GetTouchValue masks the kind back out and answers with select_.
                    surface.GameView.AddTouch(g, 8, offsetX, offsetY + rowHeight * i, width, rowHeight, 131072 | i);
                }
                else
                {
                    if (type_ == TYPE_SAVE_MENU)
                    {
                        textX = itemX - 4;
                    }
                    else if (type_ == TYPE_SORT_MENU)
                    {
                        textX = itemX - 6;
                    }
                    else
                    {
                        textX = itemX;
                    }
                    surface.GameView.AddTouch(g, 9, offsetX, offsetY + rowHeight * i, width, rowHeight, 131072 | i);
                }
                if (i == select_)
                {
                    textY--;
                }
                // A state of 0 draws the label in blue. Any other state draws it in black.
                if (menu[1] == 0)
                {
                    g.SetColor(Graphics.GetColorOfRGB(56, 140, 207));
                }
                else
                {
                    g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
                }
                if (type_ == TYPE_MAIN_MENU)
                {
                    g.DrawString(LF("11,,+0.5"), MENU_STR[menu[0]], (float)textX, (float)textY, 2);
                }
                else
                {
                    g.DrawString(LF("11,,+0.5"), MENU_STR[menu[0]], (float)textX, (float)textY);
                }
                int menuId = menu[0];
                bool showNewMark = false;
                // Only the list that matches the row's menu id is searched. Ids 10 and 21 search
                // bonus entries of type 1, and ids 13 and 14 count only normal customers and items
                // with sales.
                if (menuId == 9)
                {
                    // Each marker search stops at the first entry for which showNewMark comes out true.
                    for (int j = 0; j < apdat_.chipModels_.Length && !showNewMark; j++)
                    {
                        if (apdat_.chipModels_[j] != null)
                        {
                            showNewMark = apdat_.chipModels_[j].new_;
                        }
                    }
                }
                if (menuId == 13)
                {
                    for (int k = 0; k < apdat_.characters_.Length && !showNewMark; k++)
                    {
                        if (apdat_.characters_[k] != null && apdat_.characters_[k].CheckNormalCustomer())
                        {
                            showNewMark = apdat_.characters_[k].new_;
                        }
                    }
                }
                if (menuId == 14)
                {
                    for (int l = 0; l < apdat_.itemData_.Length && !showNewMark; l++)
                    {
                        if (apdat_.itemData_[l] != null)
                        {
                            showNewMark = apdat_.itemData_[l].new_ && apdat_.itemData_[l].saleNum_ > 0;
                        }
                    }
                }
                if (menuId == 15)
                {
                    for (int m = 0; m < apdat_.investData_.Length && !showNewMark; m++)
                    {
                        if (apdat_.investData_[m] != null)
                        {
                            showNewMark = apdat_.investData_[m].new_;
                        }
                    }
                }
                if (menuId == 10 || menuId == 21)
                {
                    for (int n = 0; n < apdat_.bonusData_.Length && !showNewMark; n++)
                    {
                        if (apdat_.bonusData_[n] != null && apdat_.bonusData_[n].type_ == 1)
                        {
                            showNewMark = apdat_.bonusData_[n].new_;
                        }
                    }
                }
                // This check reads chipModels_[138] on every row, so that entry must exist and be
                // non-null. For menu id 10, this item search runs only if the bonus search found
                // no mark, because the loop stops once showNewMark is true.
                if (apdat_.chipModels_[138].state_ == 1 && (menuId == 10 || menuId == 31))
                {
                    for (int itemIndex = 0; itemIndex < apdat_.itemData_.Length && !showNewMark; itemIndex++)
                    {
                        if (apdat_.itemData_[itemIndex] != null && apdat_.itemData_[itemIndex].category_ == 8)
                        {
                            showNewMark = (apdat_.sysSave_.bins[7][itemIndex] == 1);
                        }
                    }
                }
                if (showNewMark)
                {
                    apdat_.resCom_.DrawSeb(g, (float)(itemX - 18), (float)(itemY - 1), 45);
                }
                // The arrow cursor is drawn only when the caller asks for it and this form is the
                // top form. It sits right of the menu while offsetX is under 120, and otherwise a
                // mirrored sprite is drawn to the left.
                if (i == select_ && cursor && apdat_.IsTopForm(this))
                {
                    int cursorShift = 0;
                    if (type == 2)
                    {
                        cursorShift = 3;
                    }
                    if (offsetX < 120)
                    {
                        apdat_.resCom_.seb[0].Draw(g, (float)(offsetX + 1 + width + 1 + cursorShift), (float)(offsetY + 5 + rowHeight * i + 8), apdat_.resCom_.img, -1);
                    }
                    else
                    {
                        apdat_.resCom_.seb[1].Draw(g, (float)(offsetX - 2), (float)(offsetY + 5 + rowHeight * i + 8), apdat_.resCom_.img, -1);
                    }
                }
            }
        }

        private int[] FrameMenu()
        {
            return FrameMenu(-1);
        }

        /// <summary>
        /// Runs one frame of the menu. It returns the selected {menuId, state} pair on confirm and
        /// returns null otherwise, which includes the frame when backing out. menus_ must hold at
        /// least one entry, because a length of 0 makes both modulo steps divide by zero.
        /// </summary>
        private int[] FrameMenu(int backResult)
        {
            // frame_ counts up to 3 and stays there, which drives the grow-in of DrawMenu's
            // border.
            frame_++;
            if (frame_ > 3)
            {
                frame_ = 3;
            }
            formMan_.DrawAllForms();
            // Both key checks run independently, so if both repeat in the same frame they cancel
            // out. With 3 entries and select_ 0, stepping back gives (0 + 3 - 1) % 3 = 2.
            if (canvas_.CheckKeyRepeat(131072))
            {
                select_ = (select_ + menus_.Length - 1) % menus_.Length;
            }
            if (canvas_.CheckKeyRepeat(524288))
            {
                select_ = (select_ + 1) % menus_.Length;
            }
            // Main, system and info menus also accept a second key as confirm.
            if (canvas_.CheckKeyPulse(1048576) || ((type_ == TYPE_MAIN_MENU || type_ == TYPE_SYSTEM_MENU || type_ == TYPE_INFO_MENU) && canvas_.CheckKeyPulse(262144)))
            {
                // frame_ is forced to full size and all forms are redrawn, so the menu appears
                // complete in the frame where the choice is made.
                frame_ = 3;
                formMan_.DrawAllForms();
                return menus_[select_];
            }
            // On back, result_ takes backResult (-1 by default) and the form pops itself. The
            // caller still receives null here.
            if (apdat_.IsPushSoftLabel(3) || ((type_ == TYPE_MAIN_MENU || type_ == TYPE_SYSTEM_MENU || type_ == TYPE_INFO_MENU) && canvas_.CheckKeyPulse(65536)))
            {
                result_ = backResult;
                base.Pop();
            }
            else
            {
                if (apdat_.IsPushSoftLabel(10))
                {
                    Canvas.OpenBrowser(bririlin.common.cfg.Config.URL_SITE);
                }
            }
            return null;
        }

        /// <summary>
        /// Loads the resources for eventIds_[index] only when they are not already loaded. All
        /// other event resources are disposed first, so at most one event's resources are kept at a
        /// time. When the event is already loaded, frame_, eventAnim_ and jingle_ are left as they
        /// are.
        /// </summary>
        private void SetEvent(int index)
        {
            int eventId = eventIds_[index];
            if (resEvents_[eventId] == null)
            {
                for (int i = 0; i < resEvents_.Length; i++)
                {
                    if (resEvents_[i] != null)
                    {
                        resEvents_[i].Dispose();
                    }
                    resEvents_[i] = null;
                }
                resEvents_[eventId] = new ResourceManager("img" + eventId + ".inf", "seb" + eventId + ".inf", null, null, null, null, null);
                resEvents_[eventId].Load(bririlin.unity.io.RecordStore.ReadRecord(1, 3), 3);
                // A fresh load restarts the event animation: frame_ and every eventAnim_ counter
                // go back to 0.
                frame_ = 0;
                if (eventAnim_ != null)
                {
                    for (int j = 0; j < eventAnim_.Length; j++)
                    {
                        eventAnim_[j] = 0;
                    }
                }
                // For event-style form types, event id 1 picks jingle 6 and ids 0, 2 and 3 pick
                // jingle 5. Any other id keeps the current jingle_.
                if (type_ == TYPE_NEW_BUILD || type_ == TYPE_NEW_CUSTOMER || type_ == TYPE_DIPLOMATIC_RELATIONS || type_ == TYPE_NEW_DANCE || type_ == TYPE_EVENT)
                {
                    if (eventId == 0)
                    {
                        jingle_ = 5;
                    }
                    if (eventId == 1)
                    {
                        jingle_ = 6;
                    }
                    if (eventId == 2)
                    {
                        jingle_ = 5;
                    }
                    if (eventId == 3)
                    {
                        jingle_ = 5;
                    }
                }
            }
        }

        /// <summary>
        /// Draws value as a number ending at right and adds a highlight when active. Without
        /// inputMode the highlight covers the whole field. In inputMode it covers one 6-pixel digit
        /// cell, and when this form is on top, four arrow frames surround that cell.
        /// </summary>
        public void DrawInputValue(Graphics g, int right, int top, int value, bool inputMode, bool active, int color, int fig)
        {
            g.SetColor(AppData.COLOR_SELECT_BG);
            // Each digit is 6 pixels wide, plus 2 pixels of padding, so a field with fig 3 is 20
            // pixels wide.
            int boxWidth = 6 * fig + 2;
            if (active)
            {
                if (!inputMode)
                {
                    g.FillRect((float)(right - boxWidth - 1), (float)(top - 1), (float)(boxWidth + 2), 14f);
                }
                else
                {
                    g.SetColor(AppData.COLOR_SELECT_BG);
                    // The highlighted digit is counted from the right by inputFig_. With inputFig_
                    // 0 it spans right - 7 to right - 1, and each step adds 6 pixels to the left.
                    g.FillRect((float)(right - 6 - inputFig_ * 6 - 1), (float)top, 6f, 12f);
                    if (apdat_.IsTopForm(this))
                    {
                        apdat_.resCom_.seb[22].DrawFrame(g, (float)(right - (boxWidth + 10) + 5), (float)(top + 4 - 1), apdat_.resCom_.img, 0, -1);
                        apdat_.resCom_.seb[22].DrawFrame(g, (float)(right + 1), (float)(top + 4 - 1), apdat_.resCom_.img, 1, -1);
                        apdat_.resCom_.seb[22].DrawFrame(g, (float)(right - 7 - inputFig_ * 6), (float)(top - 4 - 1), apdat_.resCom_.img, 2, -1);
                        apdat_.resCom_.seb[22].DrawFrame(g, (float)(right - 7 - inputFig_ * 6), (float)(top + 12 + 3 - 1), apdat_.resCom_.img, 3, -1);
                    }
                }
            }
            g.SetColor(color);
            g.DrawString(global::java.lang.JString.ValueOf(value), (float)right, (float)top, 4);
        }

        public bool IsMenu()
        {
            return type_ == TYPE_MAIN_MENU || type_ == TYPE_SYSTEM_MENU || type_ == TYPE_SAVE_MENU || type_ == TYPE_INFO_MENU || type_ == TYPE_SORT_MENU;
        }

        public static int GetBoxHeaderY(int boxTop)
        {
            return boxTop - 16;
        }

        public static int GetBoxFooterY(int boxBottom)
        {
            return boxBottom + 4;
        }

        public int[] DrawCommand(Graphics g, string str, int x, int y, bool active, bool cursor)
        {
            // The DrawCommand overloads default the anchor to 0 and the margin to 1. They all pass
            // this form and loopCounter_ through to apdat_.
            return DrawCommand(g, str, x, y, 0, active, 1, cursor);
        }

        public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, bool cursor)
        {
            return DrawCommand(g, str, x, y, anchor, active, 1, cursor);
        }

        public int[] DrawCommand(Graphics g, string str, int x, int y, int anchor, bool active, int margin, bool cursor)
        {
            return apdat_.DrawCommand(g, str, x, y, anchor, active, margin, cursor, this, loopCounter_);
        }

        public int[] DrawCommand(Graphics g, string str, int x, int y, int w, int anchor, bool active, bool cursor)
        {
            return apdat_.DrawCommand(g, str, x, y, w, anchor, active, cursor, this, loopCounter_);
        }

        private void DrawMeter(Graphics g, int x, int y, int value, int max)
        {
            DrawMeter(g, x, y, value, max, 40, false);
        }

        private void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum)
        {
            DrawMeter(g, x, y, value, max, scaleNum, false);
        }

        private void DrawMeter(Graphics g, int x, int y, int value, int max, int scaleNum, bool rev)
        {
            // value is limited to the range 0 to max before drawing, so it never fills past the
            // meter or below it. The x and y adjustments below cancel out, so the frame's top-left
            // corner is the given x and y.
            value = AppData.Clamp(value, 0, max);
            x -= 28;
            y -= 2;
            g.SetColor(Graphics.GetColorOfRGB(0, 0, 0));
            g.FillRect((float)(x + 28), (float)(y + 2), (float)(scaleNum * 2 + 3), 8f);
            g.SetColor(Graphics.GetColorOfRGB(64, 64, 64));
            g.FillRect((float)(x + 29), (float)(y + 3), (float)(scaleNum * 2 + 1), 6f);
            // Each of the scaleNum ticks stands for max / scaleNum units, found by integer
            // division. A max below scaleNum makes step 0, and the division in the loop then
            // fails.
            int step = max / scaleNum;
            int remaining = value;
            int barX = x + 30;
            // With rev set, ticks start at the right end and move left, so the meter fills from
            // the right.
            if (rev)
            {
                barX += (scaleNum - 1) * 2;
            }
            for (int i = 0; i < scaleNum; i++)
            {
                g.SetColor(Graphics.GetColorOfRGB(32, 32, 32));
                g.FillRect((float)barX, (float)(y + 4), 1f, 4f);
                // Each tick is 1 pixel wide and up to 4 pixels tall, and it fills from the bottom
                // in proportion to what is left of value. With step 2 and 1 unit remaining, the
                // level is 1 * 4 / 2 = 2, so the tick is half filled. Levels of 0 or below draw
                // nothing.
                int level = global::main.AppData.ClampMax(remaining * 4 / step, 4);
                if (level > 0)
                {
                    g.SetColor(AppData.COLOR_COMMAND_BG);
                    g.FillRect((float)barX, (float)(y + 4 + 4 - level), 1f, (float)level);
                }
                remaining -= step;
                if (rev)
                {
                    barX -= 2;
                }
                else
                {
                    barX += 2;
                }
            }
        }

        public override bool CheckMainWindow()
        {
            return false;
        }

        public override int GetTouchValue(int type, int index)
        {
            // Masking with 65535 << 16 keeps only the high 16 bits, the kind code, and drops the
            // index in the low bits. 131072, 262144 and 327680 are kinds 2, 4 and 5. Every other
            // kind goes to the base class with the masked type.
            type &= (int)(long)65535 << 16;
            switch (type)
            {
                case 131072:
                    return select_;
                case 262144:
                    return scrollValue_;
                case 327680:
                    return buildCategory_;
                default:
                    return base.GetTouchValue(type, index);
            }
        }

        public override void SetTouchValue(int type, int value)
        {
            // Uses the same kind masking as GetTouchValue, so a touch value written for a kind
            // lands in the same field that GetTouchValue reads.
            type &= (int)(long)65535 << 16;
            switch (type)
            {
                case 131072:
                    select_ = value;
                    break;
                case 262144:
                    scrollValue_ = value;
                    break;
                case 327680:
                    buildCategory_ = value;
                    break;
                default:
                    base.SetTouchValue(type, value);
                    break;
            }
        }

        /// <summary>
        /// Only build forms handle touches here, and every other type returns true. A tap on a
        /// category tab (id 3, kind 5) changes buildCategory_. Event type 5 on id 18 spawns a
        /// sideways effect. Both of these cases return false.
        /// </summary>
        public override bool OnTouchEvent(TouchEvent e)
        {
            TouchComponent component = e.component;
            if (type_ == TYPE_BUILD)
            {
                bool result = true;
                int delta = 0;
                switch (component.id)
                {
                    case 3:
                        {
                            // An id 3 component of another kind is left alone, and result stays
                            // true.
                            if ((component.value & (int)(long)65535 << 16) != 327680)
                            {
                                break;
                            }
                            if (e.type == 1 || e.type == 2)
                            {
                                // The low 16 bits of the value hold the tapped tab's category
                                // index. delta is the distance from the current category.
                                delta = (component.value & 65535) - buildCategory_;
                            }
                            result = false;
                            break;
                        }
                    case 18:
                        {
                            if (e.type == 5)
                            {
                                // A value of 16 gives effect variant 2 moving left at -10. Any
                                // other value gives variant 3 moving right at +10.
                                surface.TouchEffect touchEffect = view_.AddEffect(0, component.paintX, component.paintY, (component.value != 16) ? 3 : 2, component);
                                if (component.value == 16)
                                {
                                    touchEffect.vx_ = -10f;
                                }
                                else
                                {
                                    touchEffect.vx_ = 10f;
                                }
                                result = false;
                            }
                            break;
                        }
                }
                if (delta != 0)
                {
                    int prevCategory = buildCategory_;
                    // Adding 3 keeps the sum positive before the modulo, so any delta from -2 to 2
                    // lands in 0 to 2. From category 0, a tap on tab 2 gives (0 + 2 + 3) % 3 = 2.
                    buildCategory_ = (buildCategory_ + delta + 3) % 3;
                    // The list shows two entries per row. With 5 entries there are (5 + 1) / 2 = 3
                    // rows, so the maximum scroll is 2. An empty category gives -1.
                    scrollMaximum_ = (buildList_[buildCategory_].Length + 1) / 2 - 1;
                    scrollValue_ = 0;
                    select_ = 0;
                    // The soft labels are recomputed only when the category actually changed. The
                    // left label becomes label 15 when the first entry is a real build (not -1)
                    // whose chip model passes Check(16). The select_ bound check covers an empty
                    // category.
                    if (prevCategory != buildCategory_)
                    {
                        if (select_ < buildList_[buildCategory_].Length && buildList_[buildCategory_][select_][0] != -1 && apdat_.chipModels_[buildList_[buildCategory_][select_][1]].Check(16))
                        {
                            SetSoftLabel(AppData.softLabels_[15], AppData.softLabels_[configData_[type_][1]], null, null);
                        }
                        else
                        {
                            SetSoftLabel(AppData.softLabels_[configData_[type_][0]], AppData.softLabels_[configData_[type_][1]], null, null);
                        }
                    }
                    // Looks up the touch component of the newly chosen tab by its kind-5 code and
                    // plays an effect on it, if such a component exists.
                    TouchComponent categoryComponent = view_.GetComponent(3, 327680 | buildCategory_);
                    if (categoryComponent != null)
                    {
                        view_.AddEffect(1, categoryComponent.paintX, categoryComponent.paintY, -1, categoryComponent);
                    }
                }
                return result;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
