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
			ret = true;
			if (type_ == TYPE_MAIN_MENU || type_ == TYPE_INFO_MENU || type_ == TYPE_SYSTEM_MENU) {
				if (dialog_ != null) {
					SubForm child = dialog_;
					dialog_ = null;
					// A list that caught a facility or a guest closes the menus for the game screen.
					if (child.type_ != TYPE_DIALOG && Caught(child)) {
						apdat_.RemoveAllMenuForms();
						return true;
					}
					if (child.dialogId_ == MENU_EXIT && child.result_ == 0) {
						formMan_.RemoveAllForms();
						return true;
					}
				}
				int[] menu = FrameMenu();
				if (menu != null) {
					ret = SelectMenu(menu[0]);
				}
			} else if (type_ == TYPE_BUILD) {
				int[][] list = buildList_[buildCategory_];
				if (canvas_.CheckKeyRepeat(Control.KEY_LEFT) || canvas_.CheckKeyRepeat(Control.KEY_RIGHT)) {
					buildCategory_ = (buildCategory_ + (canvas_.CheckKeyRepeat(Control.KEY_LEFT) ? 2 : 1)) % 3;
					select_ = 0;
					scrollValue_ = 0;
					return true;
				}
				ScrollControl(list.Length, 6);
				if (canvas_.CheckKeyPulse(Control.KEY_SELECT) && list.Length > 0) {
					int[] entry = list[select_];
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
			} else if (type_ == TYPE_CONFIG) {
				ScrollControl(CONFIG_NAMES.Length, CONFIG_NAMES.Length);
				int step = canvas_.CheckKeyRepeat(Control.KEY_LEFT) ? -1 : canvas_.CheckKeyRepeat(Control.KEY_RIGHT) ? 1 : 0;
				if (step != 0) {
					SetConfig(select_, AppData.Clamp(GetConfig(select_) + step, 0, CONFIG_VALUE_MAX[select_] - 1));
				}
				if (canvas_.CheckKeyPulse(Control.KEY_SELECT) || apdat_.IsPushSoftLabel(3)) {
					apdat_.SaveSystem();
					ret = Pop();
				}
			} else if (type_ == TYPE_MANUAL) {
				int page = page_;
				if (canvas_.CheckKeyRepeat(Control.KEY_LEFT)) {
					page_ = AppData.ClampMin(page_ - 1, 0);
				}
				if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT) || canvas_.CheckKeyPulse(Control.KEY_SELECT)) {
					page_++;
				}
				if (page_ >= apdat_.manualTexts_.Length || apdat_.IsPushSoftLabel(3)) {
					ret = Pop();
				} else if (page != page_) {
					textLay_.SetText(apdat_.manualTexts_[page_]);
					textLay_.Flush();
				}
			} else if (type_ == TYPE_NEWS || type_ == TYPE_CLEARPOINT || type_ == TYPE_EVENT || type_ == TYPE_NEW_BUILD || type_ == TYPE_NEW_CUSTOMER || type_ == TYPE_DIPLOMATIC_RELATIONS) {
				// Pages that advance on select and close after the last one.
				frame_++;
				if (jingle_ != -1) {
					apdat_.PlayJingle(jingle_);
					jingle_ = -1;
				}
				if (canvas_.CheckKeyPulse(Control.KEY_SELECT)) {
					page_++;
					if (page_ < GetPageNum()) {
						if (type_ == TYPE_EVENT) {
							SetEvent(page_);
						}
						return true;
					}
					if (type_ == TYPE_CLEARPOINT && edPoints_[POINT_TOTAL2] > apdat_.GetHighScore()) {
						apdat_.SetHighScore(edPoints_[POINT_TOTAL2]);
						apdat_.SaveSystem();
					}
					ret = Pop();
				} else if (type_ == TYPE_NEWS && apdat_.IsPushSoftLabel(3)) {
					ret = Pop();
				}
			} else {
				return false;
			}
			return true;
		}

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
			return form != null && (form.result_ == 1 || Caught(form.dialog_));
		}

		// Hands the chosen menu entry (MENU_*) to its screen.
		private bool SelectMenu(int menuId)
		{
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
				apdat_.RemoveAllMenuForms();
				apdat_.frmGame_.ChangeState(9);
				return true;
			} else if (menuId == MENU_DICTIONARY) {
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
				form = MakeDialog("结束游戏吗？", BUTTONSTR_HAI_IIE, 1);
				form.dialogId_ = MENU_EXIT;
			} else {
				return true;
			}
			dialog_ = form;
			return Push(form);
		}

		// A setting as shown: the index of its value name (reversed settings count from the end).
		private int GetConfig(int index)
		{
			int value = (index <= CONFIG_SPEED ? apdat_.save_ : apdat_.sysSave_).ints[CONFIG_SLOTS[index]];
			if (index == CONFIG_ORIENTATION) {
				// Kept as IApplication.SetOrientation takes it: 0 portrait (fixed), -1 automatic.
				value = value == 0 ? 1 : 0;
			}
			return CONFIG_VALUE_REVERSE[index] ? CONFIG_VALUE_MAX[index] - 1 - value : value;
		}

		private void SetConfig(int index, int shown)
		{
			int value = CONFIG_VALUE_REVERSE[index] ? CONFIG_VALUE_MAX[index] - 1 - shown : shown;
			if (index == CONFIG_ORIENTATION) {
				value = value == 0 ? -1 : 0;
				app_.SetOrientation(value);
			}
			(index <= CONFIG_SPEED ? apdat_.save_ : apdat_.sysSave_).ints[CONFIG_SLOTS[index]] = value;
		}

		// Draws the menus and screens that _draw_2 and _draw2_3 leave.
		private void DrawMenus(Graphics g)
		{
		}
	}
}
