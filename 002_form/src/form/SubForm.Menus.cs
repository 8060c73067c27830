/*
 * Runs and draws the menus and simple screens of the partial SubForm class. Each frame UpdateMenus
 * reads keys and soft labels for the form's type_, moves select_, page_ and scrollValue_, and
 * pops, pushes or hands off to the game form; for any type it does not handle it returns false.
 * SelectMenu pushes the screen for a chosen entry and keeps it in dialog_, so a later UpdateMenus
 * can react to how that screen ended. DrawMenus draws from the same fields through DrawBox,
 * DrawRows, DrawText and DrawFooter. GetConfig and SetConfig convert between stored settings and
 * the value index shown on the config screen.
 */
using bririlin.unity.ui;
using bririlin.unity.util;
using game;
using main;
using data;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		// Where each setting (CONFIG_*) is kept: quality, time effect and speed in the game's save
		// (GetQualityLevel, GameForm's night lights and double speed), the rest in the system save.
		private static readonly int[] CONFIG_SLOTS = { 10, 68, 11, 14, 15, 13, 12 };

		// The menus and screens (types 2-9, 11, 15, 17, 29, 41): true when handled.
		private bool UpdateMenus(out bool ret)
		{
			// ret starts as true; branches that pop, push or change the game mode overwrite it
			// with that call's result.
			ret = true;
			if (type_ == TYPE_MAIN_MENU || type_ == TYPE_INFO_MENU || type_ == TYPE_SYSTEM_MENU) {
				// dialog_ is the form SelectMenu last pushed. It is cleared the first time it is
				// read, so its outcome is acted on only once.
				if (dialog_ != null) {
					SubForm child = dialog_;
					dialog_ = null;
					// A list that caught a facility or a guest closes the menus for the game screen.
					if (child.type_ != TYPE_DIALOG && Caught(child)) {
						apdat_.RemoveAllMenuForms();
						return true;
					}
					// Only the exit confirmation carries dialogId_ MENU_EXIT (set in SelectMenu);
					// result 0 from it removes every form.
					if (child.dialogId_ == MENU_EXIT && child.result_ == 0) {
						formMan_.RemoveAllForms();
						return true;
					}
				}
				// When FrameMenu reports a choice, element 0 is the MENU_* id that SelectMenu
				// switches on.
				int[] menu = FrameMenu();
				if (menu != null) {
					ret = SelectMenu(menu[0]);
				}
			} else if (type_ == TYPE_BUILD) {
				// Each entry is either a single marker or {count, index into chipModels_}; a count
				// above 0 is drawn as a count, otherwise the price is drawn.
				int[][] list = buildList_[buildCategory_];
				if (canvas_.CheckKeyRepeat(Control.KEY_LEFT) || canvas_.CheckKeyRepeat(Control.KEY_RIGHT)) {
					// Cycles the three categories: left adds 2 and right adds 1, mod 3 (category
					// 0: left gives 2, right gives 1). Left wins if both keys repeat. Cursor and
					// scroll reset because the new list can be shorter.
					buildCategory_ = (buildCategory_ + (canvas_.CheckKeyRepeat(Control.KEY_LEFT) ? 2 : 1)) % 3;
					select_ = 0;
					scrollValue_ = 0;
					return true;
				}
				// Six visible rows, the same as DrawRows is given for this type.
				ScrollControl(list.Length, 6);
				// The length check keeps list[select_] from being read in an empty category.
				if (canvas_.CheckKeyPulse(Control.KEY_SELECT) && list.Length > 0) {
					int[] entry = list[select_];
					// This form and every menu close before the game form enters its mode.
					Pop();
					apdat_.RemoveAllMenuForms();
					// The markers: -1 removes facilities, -2 moves one.
					if (entry.Length == 1) {
						ret = entry[0] == -1 ? apdat_.frmGame_.DestructMode() : apdat_.frmGame_.ReplaceMode(null);
					} else {
						ret = apdat_.frmGame_.BuildMode(entry[1], true);
					}
				} else if (apdat_.IsPushSoftLabel(3)) {
					ret = Pop();
				}
			} else if (type_ == TYPE_BUILD_INFO) {
				// The facility info screen has its own update, which supplies ret.
				ret = UpdateBuildInfo();
			} else if (type_ == TYPE_CONFIG) {
				// showMax equals the number of settings, so the whole list stays visible.
				ScrollControl(CONFIG_NAMES.Length, CONFIG_NAMES.Length);
				// Left gives -1, right +1; left wins if both repeat.
				int step = canvas_.CheckKeyRepeat(Control.KEY_LEFT) ? -1 : canvas_.CheckKeyRepeat(Control.KEY_RIGHT) ? 1 : 0;
				if (step != 0) {
					// The shown index is clamped to 0..CONFIG_VALUE_MAX-1: with a max of 3, right
					// on shown value 2 stays at 2. SetConfig turns it back into the stored form.
					SetConfig(select_, AppData.Clamp(GetConfig(select_) + step, 0, CONFIG_VALUE_MAX[select_] - 1));
				}
				if (canvas_.CheckKeyPulse(Control.KEY_SELECT) || apdat_.IsPushSoftLabel(3)) {
					// The system save is written when the screen closes by select or soft label 3.
					apdat_.SaveSystem();
					ret = Pop();
				}
			} else if (type_ == TYPE_MANUAL) {
				// The old page is kept so the text is laid out again only when the page changes.
				int page = page_;
				if (canvas_.CheckKeyRepeat(Control.KEY_LEFT)) {
					// Left stops at page 0. Right or select can step past the last page, and that
					// closes the manual: with 5 texts, right on page 4 makes page_ 5, and 5 >= 5
					// pops.
					page_ = AppData.ClampMin(page_ - 1, 0);
				}
				if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT) || canvas_.CheckKeyPulse(Control.KEY_SELECT)) {
					page_++;
				}
				if (page_ >= apdat_.manualTexts_.Length || apdat_.IsPushSoftLabel(3)) {
					ret = Pop();
				} else if (page != page_) {
					// textLay_ holds one page of text, so it is reset and flushed for the new
					// page.
					textLay_.SetText(apdat_.manualTexts_[page_]);
					textLay_.Flush();
				}
			} else if (type_ == TYPE_NEWS || type_ == TYPE_CLEARPOINT || type_ == TYPE_EVENT || type_ == TYPE_NEW_BUILD || type_ == TYPE_NEW_CUSTOMER || type_ == TYPE_DIPLOMATIC_RELATIONS) {
				// Pages that advance on select and close after the last one.
				frame_++;
				// The jingle plays on the first update only; -1 marks it as played.
				if (jingle_ != -1) {
					apdat_.PlayJingle(jingle_);
					jingle_ = -1;
				}
				if (canvas_.CheckKeyPulse(Control.KEY_SELECT)) {
					page_++;
					// More pages remain: an event screen loads the new page's event and the form
					// stays open.
					if (page_ < GetPageNum()) {
						if (type_ == TYPE_EVENT) {
							SetEvent(page_);
						}
						return true;
					}
					// On leaving the last score page, a total above the stored high score replaces
					// it and is saved at once.
					if (type_ == TYPE_CLEARPOINT && edPoints_[POINT_TOTAL2] > apdat_.GetHighScore()) {
						apdat_.SetHighScore(edPoints_[POINT_TOTAL2]);
						apdat_.SaveSystem();
					}
					ret = Pop();
				} else if (type_ == TYPE_NEWS && apdat_.IsPushSoftLabel(3)) {
					ret = Pop();
				}
			} else {
				// Not a type handled here; ret stays true.
				return false;
			}
			return true;
		}

		// Facility info: pages (a facility's only), their scroll, select to use an item on it.
		private bool UpdateBuildInfo()
		{
			// Kept to detect a page change below.
			int page = page_;
			// Paging, and the item use further down, work only when chipModel_ passes
			// Check(16384).
			if (chipModel_.Check(16384)) {
				if (canvas_.CheckKeyRepeat(Control.KEY_LEFT)) {
					// Adding the length before the modulo keeps the page non-negative: with 3
					// pages, left on page 0 gives (0 - 1 + 3) % 3 = 2.
					page_ = (page_ - 1 + buildInfoPages_.Length) % buildInfoPages_.Length;
				}
				// Soft label 14 also turns to the next page, wrapping to 0 after the last.
				if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT) || apdat_.IsPushSoftLabel(14)) {
					page_ = (page_ + 1) % buildInfoPages_.Length;
				}
			}
			int pageType = buildInfoPages_[page_];
			// A new page starts unscrolled. Page type 5 rebuilds list1_ from the item indices
			// whose itemUseNum_ on this facility is above 0.
			if (page != page_) {
				scrollValue_ = 0;
				if (pageType == 5) {
					// The items used on this facility.
					java.util.Vector used = new java.util.Vector();
					for (int i = 0; i < apdat_.itemData_.Length; i++) {
						if (chipModel_.itemUseNum_[i] > 0) {
							used.AddElement(new java.lang.JInteger(i));
						}
					}
					list1_ = apdat_.IntegerVectorToIntAry(used);
				}
			}
			// Scroll limit per page type: types 0 and 3 can scroll to their last element, type 4
			// keeps 6 rows in view and type 5 keeps 7 (10 used items give a limit of 3); other
			// types do not scroll.
			int max = pageType == 0 ? ary3_.Size() - 1 : pageType == 3 ? ary2_.Size() - 1 : pageType == 4 ? ary1_.Size() - 6 : pageType == 5 ? list1_.Length - 7 : 0;
			if (canvas_.CheckKeyRepeat(Control.KEY_UP)) {
				scrollValue_ = AppData.Clamp(scrollValue_ - 1, 0, max);
			}
			if (canvas_.CheckKeyRepeat(Control.KEY_DOWN)) {
				scrollValue_ = AppData.Clamp(scrollValue_ + 1, 0, max);
			}
			// Select uses an item only on page type 0, and only when a map chip is attached.
			if (canvas_.CheckKeyPulse(Control.KEY_SELECT) && pageType == 0 && mapchip_ != null && chipModel_.Check(16384)) {
				// The items known that work on this facility.
				java.util.Vector items = new java.util.Vector();
				for (int i = 0; i < apdat_.itemData_.Length; i++) {
					// An item qualifies if its state_ is 1 and SearchFacility finds this
					// facility's id.
					if (apdat_.itemData_[i].state_ == 1 && apdat_.itemData_[i].SearchFacility(chipModel_.id_) != -1) {
						items.AddElement(new java.lang.JInteger(i));
					}
				}
				// No usable item shows a message instead of an empty list.
				if (items.Size() == 0) {
					return Push(MakeDialog("没有可以使用的道具"));
				}
				// The item screen gets the candidate list and the same map chip and model, so its
				// choice applies to this facility.
				SubForm use = new SubForm(TYPE_USE_ITEM);
				use.list1_ = apdat_.IntegerVectorToIntAry(items);
				use.mapchip_ = mapchip_;
				use.chipModel_ = chipModel_;
				return Push(use);
			}
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		/// <summary>
		/// Page counts for the paged notices; any other type counts as one page, so its first
		/// select closes it.
		/// </summary>
		private int GetPageNum()
		{
			if (type_ == TYPE_NEWS) {
				return pagesNum_;
			} else if (type_ == TYPE_CLEARPOINT) {
				return POINT_PAGE.Length;
			} else if (type_ == TYPE_EVENT) {
				return eventIds_.Length;
			} else if (type_ == TYPE_NEW_CUSTOMER) {
				return list1_.Length;
			}
			return 1;
		}

		// A list form (or the list it opened) that ended with result 1 caught its target.
		private static bool Caught(SubForm form)
		{
			// Walks the chain of forms opened through dialog_ and is true if any of them ended
			// with result 1; a null form ends the walk.
			return form != null && (form.result_ == 1 || Caught(form.dialog_));
		}

		// Hands the chosen menu entry (MENU_*) to its screen.
		private bool SelectMenu(int menuId)
		{
			// The form built here is pushed and kept in dialog_ at the end, for UpdateMenus to
			// inspect later.
			SubForm form = null;
			if (menuId == MENU_BUILD) {
				form = new SubForm(TYPE_BUILD);
			} else if (menuId == MENU_PURCHASE) {
				form = new SubForm(TYPE_PURCHASE);
			} else if (menuId == MENU_INVEST) {
				form = new SubForm(TYPE_INVEST_LIST);
			} else if (menuId == MENU_COUNTRY) {
				form = new SubForm(TYPE_COUNTRY_LIST);
			} else if (menuId == MENU_INFO) {
				// Submenus open 60 to the right and 25 down per row at the chosen row, the same
				// 25-pixel row height DrawMenus uses for clamping.
				form = new SubForm(TYPE_INFO_MENU, x_ + 60, y_ + 25 * select_);
			} else if (menuId == MENU_SYSTEM) {
				form = new SubForm(TYPE_SYSTEM_MENU, x_ + 60, y_ + 25 * select_);
			} else if (menuId == MENU_FACILITY_LIST) {
				form = new SubForm(TYPE_FACILITY_GROUP_LIST);
			} else if (menuId == MENU_HOTEL_INFO) {
				form = new SubForm(TYPE_HOTEL_INFO);
			} else if (menuId == MENU_CRUISE) {
				form = new SubForm(TYPE_CRUISE_PLAN);
			} else if (menuId == MENU_MAP) {
				// The map pushes no form; it closes the menus and moves the game form to state 9.
				apdat_.RemoveAllMenuForms();
				apdat_.frmGame_.ChangeState(9);
				return true;
			} else if (menuId == MENU_DICTIONARY) {
				// Counts bonuses with state_ 1 and type_ 1; without any, a message opens instead
				// of the dictionary.
				int found = 0;
				for (int i = 0; i < apdat_.bonusData_.Length; i++) {
					if (apdat_.bonusData_[i].state_ == 1 && apdat_.bonusData_[i].type_ == 1) {
						found++;
					}
				}
				form = found > 0 ? new SubForm(TYPE_DICTIONARY) : MakeDialog("还没有发现相性");
			} else if (menuId == MENU_THEATER) {
				form = new SubForm(TYPE_THEATER_DICTIONARY);
			} else if (menuId == MENU_SAVE) {
				form = new SubForm(TYPE_SAVE);
			} else if (menuId == MENU_CONFIG) {
				form = new SubForm(TYPE_CONFIG);
			} else if (menuId == MENU_TUTORIAL) {
				form = new SubForm(TYPE_MANUAL);
			} else if (menuId == MENU_RANKING) {
				form = MakeDialog(LT("最高得分  <0>P\n最高资金  <1>", AppData.CommaSeparate(apdat_.GetHighScore()) + "\t" + YEN(apdat_.GetMoneyHighScore())));
			} else if (menuId == MENU_EXIT) {
				// dialogId_ tags this dialog so UpdateMenus recognises the exit answer.
				form = MakeDialog("结束游戏吗？", BUTTONSTR_HAI_IIE, 1);
				form.dialogId_ = MENU_EXIT;
			} else {
				// Unknown ids push nothing and keep dialog_ as it was.
				return true;
			}
			dialog_ = form;
			return Push(form);
		}

		// A setting as shown: the index of its value name (reversed settings count from the end).
		private int GetConfig(int index)
		{
			// Settings up to CONFIG_SPEED are in the game save, the rest in the system save;
			// CONFIG_SLOTS gives each setting's slot in ints.
			int value = (index <= CONFIG_SPEED ? apdat_.save_ : apdat_.sysSave_).ints[CONFIG_SLOTS[index]];
			// Stored 0 shows as 1; any other stored value, such as -1, shows as 0.
			if (index == CONFIG_ORIENTATION) {
				// Kept as IApplication.SetOrientation takes it: 0 portrait (fixed), -1 automatic.
				value = value == 0 ? 1 : 0;
			}
			// Reversed settings count from the end: with 3 values, stored 0 shows as 2.
			return CONFIG_VALUE_REVERSE[index] ? CONFIG_VALUE_MAX[index] - 1 - value : value;
		}

		/// <summary>
		/// The reverse of GetConfig. For orientation, a shown index (after reversing) of 0 stores
		/// -1 and 1 stores 0, and the new value goes to app_.SetOrientation at once.
		/// </summary>
		private void SetConfig(int index, int shown)
		{
			int value = CONFIG_VALUE_REVERSE[index] ? CONFIG_VALUE_MAX[index] - 1 - shown : shown;
			if (index == CONFIG_ORIENTATION) {
				value = value == 0 ? -1 : 0;
				app_.SetOrientation(value);
			}
			(index <= CONFIG_SPEED ? apdat_.save_ : apdat_.sysSave_).ints[CONFIG_SLOTS[index]] = value;
		}

		// Draws the menus and screens that DrawScreens and DrawCruisePlan leave, in their plainest form: a
		// window, its caption, the rows or the page that the update walks, and the cursor.
		private void DrawMenus(Graphics g)
		{
			// wnd receives the inner box rectangle, read through the WNDRET_* indices.
			int[] wnd;
			string[] rows, values;
			// The y position is capped so all rows, 25 pixels each plus 3, end 20 pixels above the
			// bottom: with a 320-high game and 5 entries the cap is 320 - 20 - 125 - 3 = 172.
			// Style 0 is the main menu, 2 the sort menu, 1 any other.
			if (IsMenu()) {
				// Kept above the soft keys (DrawMenu keeps it inside the screen).
				g.PushMatrix(bririlin.unity.graphics.Matrix.TranslateTemporary(x_, AppData.ClampMax(y_, view_.GetGameHeight() - 20 - 25 * menus_.Length - 3)));
				DrawMenu(g, type_ == TYPE_MAIN_MENU ? 0 : type_ == TYPE_SORT_MENU ? 2 : 1);
				g.PopMatrix();
			} else if (type_ == TYPE_EVENT) {
				// An empty caption leaves only the page count; the text index is clamped to the
				// last text.
				wnd = DrawBox(g, PageCaption("", page_, eventIds_.Length), 120, false);
				DrawText(g, wnd, eventTexts_[AppData.ClampMax(page_, eventTexts_.Length - 1)]);
			} else if (type_ == TYPE_CONFIG) {
				// A setting with no value names shows its number.
				wnd = DrawBox(g, MENU_STR[MENU_CONFIG], 150, false);
				values = new string[CONFIG_NAMES.Length];
				for (int i = 0; i < values.Length; i++) {
					values[i] = CONFIG_VALUE_NAMES[i].Length > 0 ? CONFIG_VALUE_NAMES[i][GetConfig(i)] : "" + GetConfig(i);
				}
				DrawRows(g, wnd, CONFIG_NAMES, values, values.Length, true);
				DrawFooter(g, wnd, "←→变更");
			} else if (type_ == TYPE_MANUAL) {
				wnd = DrawBox(g, PageCaption(MENU_STR[MENU_TUTORIAL], page_, apdat_.manualTexts_.Length), 160, true);
				textLay_.Draw(g, wnd[WNDRET_BOX_LEFT] + 6, wnd[WNDRET_BOX_TOP] + 4);
			} else if (type_ == TYPE_NEWS) {
				// The box is six 18-pixel lines plus 40 high, and page_ * 108 is passed as the
				// layout's offset so each page draws the next six lines.
				wnd = DrawBox(g, PageCaption("游轮快讯", page_, pagesNum_), 6 * 18 + 40, false);
				textLay_.Draw(g, wnd[WNDRET_BOX_LEFT] + 6, wnd[WNDRET_BOX_TOP] + 4, page_ * 6 * 18);
			} else if (type_ == TYPE_CLEARPOINT) {
				// Page 0 shows entries 0 to POINT_PAGE[0] - 1; any later page starts at
				// POINT_PAGE[0] and ends before POINT_PAGE[page]. With {5, 9}, page 1 shows
				// entries 5 to 8.
				int from = page_ == 0 ? 0 : POINT_PAGE[0];
				int to = POINT_PAGE[AppData.ClampMax(page_, POINT_PAGE.Length - 1)];
				rows = new string[to - from];
				values = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					rows[i] = edItems_[from + i];
					values[i] = AppData.CommaSeparate(edPoints_[from + i]) + "P";
				}
				wnd = DrawBox(g, PageCaption("得分", page_, POINT_PAGE.Length), 140, false);
				DrawRows(g, wnd, rows, values, rows.Length, false);
			} else if (type_ == TYPE_BUILD) {
				int[][] list = buildList_[buildCategory_];
				rows = new string[list.Length];
				values = new string[list.Length];
				for (int i = 0; i < list.Length; i++) {
					// Markers get a label and no value, so DrawRows draws nothing on their right.
					if (list[i].Length == 1) {
						rows[i] = list[i][0] == -1 ? "撤去" : "移动";
					} else {
						ChipModel model = apdat_.chipModels_[list[i][1]];
						rows[i] = model.name_;
						values[i] = list[i][0] > 0 ? LT("<0>个", list[i][0]) : YEN(model.price_);
					}
				}
				// The caption follows buildCategory_, the same index UpdateMenus cycles.
				wnd = DrawBox(g, new string[] { "环境", "工房", "观光" }[buildCategory_], 130, true);
				// The tab arrows beside the title lead to the categories on either side.
				surface.GameView.AddTouch(g, 3, 11, 60, 30, 21, 327680 | (buildCategory_ + 2) % 3);
				surface.GameView.AddTouch(g, 3, 199, 60, 30, 21, 327680 | (buildCategory_ + 1) % 3);
				DrawRows(g, wnd, rows, values, 6, true);
				DrawFooter(g, wnd, YEN(apdat_.save_.lngs[0]));
			} else if (type_ == TYPE_NEW_BUILD) {
				wnd = DrawBox(g, "新设施", 80, false);
				// The count is appended only when arg1_ is 1.
				DrawText(g, wnd, LT("得到了『<0>』", chipModel_.name_ + (arg1_ == 1 ? " ×" + arg2_ : "")));
			} else if (type_ == TYPE_HOTEL_INFO) {
				wnd = DrawBox(g, PageCaption(MENU_STR[MENU_HOTEL_INFO], page_, 2), 100, true);
				// Page 0 lists three entries under a cursor; page 1 shows money, lodging guests
				// and popularity.
				if (page_ == 0) {
					DrawRows(g, wnd, new string[] { "魅力TOP10", MENU_STR[MENU_CUSTOMER_LIST], "维持费" }, null, 3, true);
				} else {
					DrawRows(g, wnd, new string[] { "资金", "乘客", "人气" }, new string[] { YEN(apdat_.save_.lngs[0]), LT("<0>人", apdat_.GetLodgingCustomers().Length), "" + apdat_.GetShipPopularity() }, 3, false);
				}
			} else if (type_ == TYPE_CUSTOMER) {
				// A second page, and its arrows, exist only when human_ is set; page 1 is drawn
				// only then.
				wnd = DrawBox(g, PageCaption(chara_.name_, page_, human_ != null ? 2 : 1), 140, human_ != null);
				if (page_ == 0) {
					DrawRows(g, wnd, new string[] { "粉丝", "资金", "住宿" }, new string[] { "" + chara_.fan_, human_ != null ? YEN(human_.money_) : "", human_ != null ? LT("<0>天", human_.lodgingDays_) : "" }, 3, false);
				} else {
					rows = new string[human_.actionRecord_.Size()];
					for (int i = 0; i < rows.Length; i++) {
						// Each action record is an object array whose first element is its text.
						rows[i] = (string)((object[])human_.actionRecord_.ElementAt(i))[0];
					}
					DrawRows(g, wnd, rows, null, 7, false);
				}
			} else if (type_ == TYPE_PURCHASE) {
				rows = new string[ary1_.Size()];
				values = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					ItemData item = apdat_.itemData_[((java.lang.JInteger)ary1_.ElementAt(i)).IntValue()];
					// Stock is shown for items passing Check(16). Drawing a new item writes 1 into
					// list2_ at its id.
					rows[i] = item.name_ + (item.Check(16) ? " (" + item.stock_ + ")" : "");
					values[i] = YEN(item.GetPurchaseCost());
					if (item.new_) {
						list2_[item.id_] = 1;
					}
				}
				wnd = DrawBox(g, MENU_STR[MENU_PURCHASE], 110, false);
				DrawRows(g, wnd, rows, values, 5, true);
				DrawFooter(g, wnd, YEN(apdat_.save_.lngs[0]));
			} else if (type_ == TYPE_COME_INVITE_CUSTOMER) {
				// Without an investment the box has no caption.
				wnd = DrawBox(g, invest_ != null ? invest_.name_ : null, 80, false);
				// chara_ is who brought the guest; the guest is the investment's invited character.
				DrawText(g, wnd, LT("<0>来了", (invest_ != null && invest_.inviteChara_ != -1 ? apdat_.characters_[invest_.inviteChara_] : chara_).name_));
			} else if (type_ == TYPE_USE_ITEM) {
				rows = new string[list1_.Length];
				values = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					rows[i] = apdat_.itemData_[list1_[i]].name_;
					values[i] = LT("<0>个", apdat_.itemData_[list1_[i]].stock_);
				}
				wnd = DrawBox(g, "使用道具", 110, false);
				DrawRows(g, wnd, rows, values, 5, true);
			} else if (type_ == TYPE_INVEST_LIST) {
				rows = new string[list1_.Length];
				values = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					InvestData invest = apdat_.investData_[list1_[i]];
					rows[i] = invest.name_;
					// State 1 shows the cost; any other state shows the in-progress label.
					values[i] = invest.state_ == 1 ? YEN(invest.GetCost()) : "投资中";
					if (invest.new_) {
						list2_[invest.id_] = 1;
					}
				}
				wnd = DrawBox(g, MENU_STR[MENU_INVEST], 130, false);
				DrawRows(g, wnd, rows, values, 6, true);
			} else if (type_ == TYPE_INVEST_INFO) {
				// One investment per page, taken from list1_ at page_.
				InvestData invest = apdat_.investData_[list1_[page_]];
				wnd = DrawBox(g, PageCaption("投资计划", page_, list1_.Length), 100, true);
				DrawRows(g, wnd, new string[] { invest.name_, "费用" }, new string[] { invest.state_ == 1 ? "" : "投资中", YEN(invest.GetCost()) }, 2, false);
				DrawFooter(g, wnd, "按决定键来投资");
			} else if (type_ == TYPE_UPKEEP) {
				rows = new string[ary1_.Size()];
				values = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					// Each row is {chipModels_ index, count, cost}; value2_ holds the total.
					int[] row = (int[])ary1_.ElementAt(i);
					rows[i] = apdat_.chipModels_[row[0]].name_ + " ×" + row[1];
					values[i] = YEN(row[2]);
				}
				wnd = DrawBox(g, "维持费", 150, false);
				DrawRows(g, wnd, rows, values, 7, false);
				DrawFooter(g, wnd, LT("合计  <0>", YEN(value2_)));
			} else if (type_ == TYPE_FACILITY_GROUP_LIST) {
				rows = new string[list1_.Length];
				values = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					// An entry of -1 is the "all" row, with no count; other rows count that
					// model's entries in the first map's modelTable_.
					rows[i] = list1_[i] == -1 ? "全部" : apdat_.chipModels_[list1_[i]].name_;
					values[i] = list1_[i] == -1 ? "" : "" + apdat_.maps_[0].modelTable_[list1_[i]].Size();
				}
				wnd = DrawBox(g, MENU_STR[MENU_FACILITY_LIST], 150, false);
				DrawRows(g, wnd, rows, values, 7, true);
			} else if (type_ == TYPE_FACILITY_LIST || type_ == TYPE_MOOD_TOP10) {
				// The facility list holds Buildings in ary1_; the top-ten list holds indices into
				// the first map's buildings_. Page 0 shows attraction, page 1 quality and charge.
				int num = type_ == TYPE_FACILITY_LIST ? ary1_.Size() : list1_.Length;
				rows = new string[num];
				values = new string[num];
				for (int i = 0; i < num; i++) {
					Building building = (Building)(type_ == TYPE_FACILITY_LIST ? ary1_.ElementAt(i) : apdat_.maps_[0].buildings_.ElementAt(list1_[i]));
					rows[i] = building.GetName();
					values[i] = page_ == 0 ? LT("魅力 <0>", building.attraction_) : LT("品质 <0>", building.GetQuality()) + " " + YEN(building.GetCharge());
				}
				wnd = DrawBox(g, type_ == TYPE_MOOD_TOP10 ? "魅力TOP10" : PageCaption(MENU_STR[MENU_FACILITY_LIST], page_, 2), 150, type_ == TYPE_FACILITY_LIST);
				DrawRows(g, wnd, rows, values, 7, true);
			} else if (type_ == TYPE_LODGING_GROUP_LIST || type_ == TYPE_PEOPLE) {
				rows = new string[list1_.Length];
				values = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					rows[i] = apdat_.characters_[list1_[i]].name_;
					// Residents show their fan count in four rows without a cursor; the lodging
					// groups show list2_ at the same row as a head count.
					values[i] = type_ == TYPE_PEOPLE ? LT("粉丝 <0>", apdat_.characters_[list1_[i]].fan_) : LT("<0>人", list2_[i]);
				}
				wnd = DrawBox(g, type_ == TYPE_PEOPLE ? "居民" : MENU_STR[MENU_CUSTOMER_LIST], 150, false);
				DrawRows(g, wnd, rows, values, type_ == TYPE_PEOPLE ? 4 : 7, type_ != TYPE_PEOPLE);
			} else if (type_ == TYPE_LODGING_LIST) {
				rows = new string[ary1_.Size()];
				values = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					Human human = (Human)ary1_.ElementAt(i);
					// Every row carries chara_'s name, with that guest's money on the right.
					rows[i] = chara_.name_;
					values[i] = YEN(human.money_);
				}
				wnd = DrawBox(g, chara_.name_, 150, false);
				DrawRows(g, wnd, rows, values, 7, true);
			} else if (type_ == TYPE_DICTIONARY || type_ == TYPE_THEATER_DICTIONARY) {
				string name, explain;
				if (type_ == TYPE_DICTIONARY) {
					BonusData bonus = apdat_.bonusData_[list1_[page_]];
					name = bonus.name_;
					explain = bonus.explain_ + "\n";
					for (int i = 0; i < bonus.facilities_.Length; i++) {
						// The facility at index value1_ is marked with an arrow.
						explain += (i == value1_ ? "▶" : " ") + apdat_.chipModels_[bonus.facilities_[i]].name_;
					}
				} else {
					ItemData item = apdat_.itemData_[list1_[page_]];
					name = item.name_;
					explain = LT(item.explain_, item.specialSettingPrice_);
				}
				// The shown entry is written as 1 into list2_ at its id.
				list2_[list1_[page_]] = 1;
				wnd = DrawBox(g, PageCaption(MENU_STR[type_ == TYPE_DICTIONARY ? MENU_DICTIONARY : MENU_THEATER], page_, list1_.Length), 120, true);
				DrawText(g, wnd, name + "\n" + explain);
			} else if (type_ == TYPE_DIPLOMATIC_RELATIONS) {
				wnd = DrawBox(g, "外交", 80, false);
				DrawText(g, wnd, LT("和<0>建立了外交关系", apdat_.countryData_[arg1_].name_));
			} else if (type_ == TYPE_NEW_CUSTOMER) {
				wnd = DrawBox(g, PageCaption("新的顾客", page_, list1_.Length), 80, false);
				DrawText(g, wnd, LT("<0>成为了顾客", apdat_.characters_[list1_[AppData.ClampMax(page_, list1_.Length - 1)]].name_));
			} else if (type_ == TYPE_INDUSTRY_SELECT || type_ == TYPE_COUNTRY_LIST || type_ == TYPE_CRUISE_COUNTRY_SELECT) {
				// Finance figures are used when there is no investment or its id is 0, resort
				// figures otherwise.
				bool finance = invest_ == null || invest_.id_ == 0;
				rows = new string[list1_.Length];
				values = new string[rows.Length];
				for (int i = 0; i < rows.Length; i++) {
					if (list1_[i] == -1) {
						// A -1 entry is the "not set" row and gets no value.
						rows[i] = "不设定";
						continue;
					}
					CountryData country = apdat_.countryData_[list1_[i]];
					rows[i] = country.name_;
					if (type_ == TYPE_INDUSTRY_SELECT && page_ == 0) {
						values[i] = YEN(finance ? country.GetFinanceIndustryCost() : country.GetResortIndustryCost());
					} else if (page_ == 0) {
						values[i] = LT("居民 <0>", country.people_.Length);
					} else if (page_ == 1) {
						values[i] = finance ? country.finance_ + "/" + country.financeMax_ : country.resort_ + "/" + country.resortMax_;
					} else {
						values[i] = (finance ? country.financeGrowthRate_ : country.resortGrowthRate_) + "%";
					}
				}
				string caption = type_ == TYPE_INDUSTRY_SELECT ? (finance ? "产业投资" : "观光投资") : type_ == TYPE_COUNTRY_LIST ? MENU_STR[MENU_COUNTRY] : "游轮计划";
				// Industry selection has three pages (cost, residents or level, growth); the other
				// lists have two.
				wnd = DrawBox(g, PageCaption(caption, page_, type_ == TYPE_INDUSTRY_SELECT ? 3 : 2), 130, true);
				DrawRows(g, wnd, rows, values, 6, true);
			} else if (type_ == TYPE_INDUSTRY_RESULT) {
				wnd = DrawBox(g, "投资结果", 80, false);
				DrawText(g, wnd, apdat_.GetIndustryCountry(invest_).name_ + "\n" + (invest_.id_ == 0 ? "产业" : "观光") + " +" + value1_);
			} else if (type_ == TYPE_EXCURSION_RESULT) {
				wnd = DrawBox(g, "远足", 140, false);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				for (int i = 0; i < list1_.Length; i++) {
					// list1_ holds each guest name's x position.
					g.DrawString(((Human)ary1_.ElementAt(i)).GetCharacter().name_, list1_[i], wnd[WNDRET_BOX_TOP] + 40);
				}
				for (int i = 0; i < ary2_.Size(); i++) {
					int[] popup = (int[])ary2_.ElementAt(i);
					// Each popup array holds its amount at 8, x at 5 and rise at 7.
					g.DrawString("+" + YEN(popup[8]), popup[5], wnd[WNDRET_BOX_TOP] + 20 - popup[7]);
				}
				// When list2_ is set, its first element picks the guest whose excursion event text
				// is shown.
				if (list2_ != null) {
					Human guest = (Human)ary1_.ElementAt(list2_[0]);
					g.DrawString(apdat_.excursionEventData_[guest.excursionResult_[1]].eventTalkText_, wnd[WNDRET_BOX_LEFT] + 6, wnd[WNDRET_BOX_TOP] + 70);
				}
				DrawFooter(g, wnd, LT("合计  <0>", YEN(value1_)));
			} else if (type_ == TYPE_COUNTRY || type_ == TYPE_OPEN_COUNTRY_SELECT) {
				CountryData country = apdat_.countryData_[list1_[page_]];
				wnd = DrawBox(g, PageCaption(type_ == TYPE_COUNTRY ? MENU_STR[MENU_COUNTRY] : "外交", page_, list1_.Length), 110, true);
				DrawRows(g, wnd, new string[] { country.name_, "产业", "观光", "居民" }, new string[] { "", country.finance_ + "/" + country.financeMax_, country.resort_ + "/" + country.resortMax_, "" + country.people_.Length }, 4, false);
			} else if (type_ == TYPE_SAVE_OR_PHOTO) {
				wnd = DrawBox(g, null, 60, false);
				DrawRows(g, wnd, new string[] { MENU_STR[MENU_SAVE], "截图" }, null, 2, true);
			} else if (type_ == TYPE_GUIDEBOOK) {
				wnd = DrawBox(g, PageCaption("审查", page_, 3), 120, false);
				if (page_ == 0) {
					// Page 0 compares each exam's score with its maximum; the other two pages show
					// the total and the level.
					rows = new string[apdat_.examScore_.Length];
					values = new string[rows.Length];
					for (int i = 0; i < rows.Length; i++) {
						rows[i] = LT("审查<0>", i + 1);
						values[i] = list1_[i] + "/" + apdat_.examMaxScore_[i];
					}
					DrawRows(g, wnd, rows, values, rows.Length, false);
				} else {
					DrawRows(g, wnd, new string[] { "合计", "等级" }, new string[] { list1_[list1_.Length - 1] + "/" + value2_, "" + value3_ }, 2, false);
				}
			} else if (type_ == TYPE_DISPATCH_SELECT) {
				// This screen pages by select_, not page_.
				wnd = DrawBox(g, PageCaption("派遣", select_, list1_.Length), 80, true);
				DrawText(g, wnd, apdat_.characters_[list1_[select_]].name_);
			}
		}

		/// <summary>
		/// A 218-wide window with an inner box; the page arrows are added on request. Returns the
		/// box rectangle.
		/// </summary>
		private int[] DrawBox(Graphics g, string caption, int h, bool arrows)
		{
			return DrawWindow(g, 218, h, caption, 8, 8, 21, 60, WNDFLAG_BOX | (arrows ? WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW : 0));
		}

		private static string PageCaption(string caption, int page, int num)
		{
			// The caption is followed by a 1-based page count, with the page clamped to the last
			// one: page 5 of 3 reads "3/3".
			return LT(caption) + " " + (AppData.ClampMax(page, num - 1) + 1) + "/" + num;
		}

		// Rows from scrollValue_, showMax of them, each a label and a value on the right; the cursor
		// marks select_.
		private void DrawRows(Graphics g, int[] wnd, string[] labels, string[] values, int showMax, bool cursor)
		{
			// Rows are 16 pixels apart, starting 4 below the box top, with values right-aligned 6
			// from the box's right edge.
			int x = wnd[WNDRET_BOX_LEFT] + 12;
			int right = wnd[WNDRET_BOX_RIGHT] - 6;
			int y = wnd[WNDRET_BOX_TOP] + 4;
			for (int i = scrollValue_; i < labels.Length && i < scrollValue_ + showMax; i++) {
				if (cursor) {
					// Each visible row gets a touch tag of 131072 (2 << 16) with its row index in
					// the lower bits.
					surface.GameView.AddTouch(g, 9, x - 10, y - 1, right - x + 12, 16, 131072 | i);
				}
				if (cursor && i == select_) {
					g.SetColor(AppData.COLOR_SELECT_BG);
					g.FillRect(x - 10, y - 1, right - x + 12, 15);
					g.SetColor(Graphics.GetColorOfRGB(200, 60, 60));
					g.DrawString("▶", x - 10, y);
				}
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(labels[i], x, y);
				// A null values array, or a null entry in it, leaves that row's value empty.
				if (values != null && values[i] != null) {
					g.DrawString(values[i], right, y, Graphics.RIGHT);
				}
				y += 16;
			}
		}

		private void DrawText(Graphics g, int[] wnd, string text)
		{
			// Wraps the text inside the box, inset 6 pixels at each side and 4 at top and bottom.
			TextLayout.Draw(g, text, wnd[WNDRET_BOX_LEFT] + 6, wnd[WNDRET_BOX_TOP] + 4, wnd[WNDRET_BOX_RIGHT] - wnd[WNDRET_BOX_LEFT] - 12, wnd[WNDRET_BOX_BOTTOM] - wnd[WNDRET_BOX_TOP] - 8, Graphics.GetColorOfRGB(30, 30, 30), 4);
		}

		private void DrawFooter(Graphics g, int[] wnd, string text)
		{
			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			// The footer is centred on x 120, at the footer line below the box.
			g.DrawString(text, 120, GetBoxFooterY(wnd[WNDRET_BOX_BOTTOM]), Graphics.CENTER);
		}
	}
}
