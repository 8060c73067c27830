using bririlin.unity.io;
using bririlin.unity.ui;
using bririlin.unity.util;
using dalviren.panel;

namespace form
{
	public partial class SubForm : MyFormBase
	{
		// Index of the window's own bottom edge in DrawWindow's result (after the box's four).
		public const int WNDRET_BOTTOM = 4;

		// Save menu: the chosen start country and the name typed for the new game.
		private int newCountry_;
		private string newName_;
		// The game form a game has already run on.
		private static GameForm usedGame_;

		public override bool Update()
		{
			base.Update();
			bool ret;
			if (UpdateStart(out ret) || UpdateMenus(out ret))
			{
				return ret;
			}
			return UpdateScreens();
		}

		// The start screens (talk 0, dialog 1, wait 10, save 8, save menu 14): true when handled.
		private bool UpdateStart(out bool ret)
		{
			ret = true;
			if (type_ == TYPE_TALK) {
				// SELECT turns to the next page; each page is shown whole.
				if (canvas_.CheckKeyPulse(Control.KEY_SELECT)) {
					if (++textIdx_ < textAry_.Length) {
						textLay_.SetText(textAry_[textIdx_]);
					} else {
						// A talk can name the talk that follows it.
						if (nextIndex_ != -1) {
							Push(MakeTalkForm(nextIndex_, talkArg_));
						}
						ret = Pop();
					}
				}
				textLay_.Flush();
			} else if (type_ == TYPE_DIALOG || (type_ == TYPE_SAVE && saveState_ == 2)) {
				int n = selectButtons_.Length;
				if (canvas_.CheckKeyRepeat(Control.KEY_LEFT | Control.KEY_UP)) {
					select_ = (select_ + n - 1) % n;
				}
				if (canvas_.CheckKeyRepeat(Control.KEY_RIGHT | Control.KEY_DOWN)) {
					select_ = (select_ + 1) % n;
				}
				if (canvas_.CheckKeyPulse(Control.KEY_SELECT)) {
					result_ = select_;
					ret = Pop();
				} else if (apdat_.IsPushSoftLabel(3)) {
					result_ = -1;
					ret = Pop();
				}
			} else if (type_ == TYPE_WAIT) {
				if (--wait_ <= 0) {
					ret = Pop();
				}
			} else if (type_ == TYPE_SAVE) {
				// The "saving" box is shown for a frame, then the game is saved.
				if (saveState_++ == 1) {
					apdat_.SaveGame();
					text_ = "游戏保存完毕";
				}
			} else if (type_ == TYPE_SAVE_MENU) {
				ret = UpdateSaveMenu();
			} else {
				return false;
			}
			return true;
		}

		// The save menu: continue, new game (country, then the name), delete the save.
		private bool UpdateSaveMenu()
		{
			int slot = apdat_.sysSave_.ints[10];
			if (newName_ != null) {
				apdat_.NewGame(slot, newName_, newCountry_);
				newName_ = null;
				return StartGame();
			}
			if (dialog_ != null) {
				SubForm child = dialog_;
				dialog_ = null;
				if (child.type_ == TYPE_START_COUNTRY_SELECT && child.result_ >= 0) {
					newCountry_ = child.result_;
					MainPanel panel = new MainPanel("船长的名字", "");
					panel.SetEndMark(false);
					panel.Show(canvas_, OnFinishName);
				} else if (child.dialogId_ == MENU_DELETE && child.result_ == 0) {
					RecordStore rs = RecordStore.OpenRecordStore(0);
					rs.WriteRecord(1 + slot, new byte[0]);
					rs.WriteRecord(3 + slot, new byte[0]);
					rs.CloseRecordStore();
					apdat_.sysSave_.ints[6 + slot] = apdat_.sysSave_.ints[8 + slot] = 0;
					for (int i = 2; i <= 8; i += 2) {
						apdat_.sysSave_.strs[i + slot] = "";
					}
					apdat_.SaveSystem();
				}
				return true;
			}
			int[] menu = FrameMenu();
			if (menu == null) {
				return true;
			}
			// The latest of the save and the autosave is continued.
			bool auto = apdat_.sysSave_.ints[8 + slot] > apdat_.sysSave_.ints[6 + slot] && HasSave(3 + slot);
			if (menu[0] != MENU_NEWGAME && !auto && !HasSave(1 + slot)) {
				return Push("没有存档数据");
			}
			if (menu[0] == MENU_CONTINUE) {
				apdat_.LoadGame(slot, auto);
				return StartGame();
			}
			dialog_ = menu[0] == MENU_NEWGAME ? new SubForm(TYPE_START_COUNTRY_SELECT) : MakeDialog("消除现有的\n游戏存档", BUTTONSTR_HAI_IIE, 1);
			dialog_.dialogId_ = menu[0];
			return Push(dialog_);
		}

		private void OnFinishName(string name)
		{
			newName_ = name;
		}

		private static bool HasSave(int record)
		{
			byte[] data = RecordStore.ReadRecord(0, record);
			return data != null && data.Length > 0;
		}

		// The game form takes the place of the save menu.
		private bool StartGame()
		{
			// The form AppData made is fresh until a game has run on it.
			if (apdat_.frmGame_ == usedGame_) {
				apdat_.frmGame_ = new GameForm();
			}
			usedGame_ = apdat_.frmGame_;
			Push(apdat_.frmGame_);
			return Pop();
		}

		// The draw chain: DrawScreens, then DrawCruisePlan, then DrawStartAndMenus.
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			DrawScreens(g);
		}

		// End of the draw chain: the screens that DrawScreens and DrawCruisePlan do not draw.
		private void DrawStartAndMenus(Graphics g)
		{
			if (!DrawStart(g))
			{
				DrawMenus(g);
			}
		}

		// Draws the start screens; true when this form is one of them.
		private bool DrawStart(Graphics g)
		{
			if (type_ == TYPE_TALK) {
				int[] wnd = DrawWindow(g, 200, 92, apdat_.characters_[humanCharaIndex_].name_, 6, 0, 18, 280, WNDFLAG_BOX);
				textLay_.Draw(g, wnd[WNDRET_BOX_LEFT] + 4, wnd[WNDRET_BOX_TOP] + 4);
				surface.GameView.AddTouch(10);
			} else if (type_ == TYPE_DIALOG || type_ == TYPE_SAVE) {
				string[] lines = StringUtil.Split(LT(text_), "\n");
				int[] wnd = DrawWindow(g, 200, 44 + lines.Length * 16, null, 6, 0, 6, 150, WNDFLAG_BOX);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				for (int i = 0; i < lines.Length; i++) {
					g.DrawString(lines[i], 120, wnd[WNDRET_BOX_TOP] + 4 + i * 16, Graphics.CENTER);
				}
				if (type_ == TYPE_DIALOG || saveState_ == 2) {
					for (int i = 0; i < selectButtons_.Length; i++) {
						int x = 120 + (2 * i + 1 - selectButtons_.Length) * 30;
						int[] r = DrawCommand(g, LT(selectButtons_[i]), x, wnd[WNDRET_BOX_BOTTOM] - 18, 50, Graphics.CENTER, true, i == select_);
						surface.GameView.AddTouch(g, 11, r[0], r[1], r[2], r[3], 131072 | i);
					}
				}
			} else if (type_ == TYPE_SAVE_MENU) {
				DrawMenu(g, 1);
			} else if (type_ == TYPE_START_COUNTRY_SELECT) {
				int[] wnd = DrawWindow(g, 200, 80, LT("出发"), 6, 0, 18, 120, WNDFLAG_BOX | WNDFLAG_LEFT_ARW | WNDFLAG_RIGHT_ARW);
				g.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
				g.DrawString(apdat_.countryData_[list1_[page_]].name_, 120, wnd[WNDRET_BOX_TOP] + 20, Graphics.CENTER);
				surface.GameView.AddTouch(g, 11, wnd[WNDRET_BOX_LEFT], wnd[WNDRET_BOX_TOP], wnd[WNDRET_BOX_RIGHT] - wnd[WNDRET_BOX_LEFT], wnd[WNDRET_BOX_BOTTOM] - wnd[WNDRET_BOX_TOP]);
			} else {
				return type_ == TYPE_WAIT;
			}
			return true;
		}

		/// <summary>
		/// Draws a window w x h at top y, centred on the screen's 240-pixel width: a caption row
		/// titleH high, then headerH more above the inner box, which is inset by margin. Returns
		/// the box's left, top, right and bottom (WNDRET_BOX_*) and the window's bottom
		/// (WNDRET_BOTTOM).
		/// </summary>
		public int[] DrawWindow(Graphics g, int w, int h, string caption, int margin, int headerH, int titleH, int y, int flags)
		{
			int x = 120 - w / 2;
			int[] ret = new int[WNDRET_BOTTOM + 1];
			ret[WNDRET_BOX_LEFT] = x + margin;
			ret[WNDRET_BOX_TOP] = y + titleH + headerH;
			ret[WNDRET_BOX_RIGHT] = x + w - margin;
			ret[WNDRET_BOX_BOTTOM] = y + h - margin;
			ret[WNDRET_BOTTOM] = y + h;

			g.SetColor(Graphics.GetColorOfRGB(60, 100, 200));
			g.FillRect(x, y, w, h);
			g.SetColor(Graphics.GetColorOfRGB(230, 240, 255));
			g.FillRect(x + 2, y + titleH, w - 4, h - titleH - 2);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			if (caption != null) {
				g.DrawString(caption, 120, y + 4, Graphics.CENTER);
			}
			if ((flags & WNDFLAG_LEFT_ARW) != 0) {
				g.DrawString("<", x + 6, y + 4);
			}
			if ((flags & WNDFLAG_RIGHT_ARW) != 0) {
				g.DrawString(">", x + w - 6, y + 4, Graphics.RIGHT);
			}
			if ((flags & WNDFLAG_BOX) != 0) {
				apdat_.DrawBox(g, ret[WNDRET_BOX_LEFT], ret[WNDRET_BOX_TOP], ret[WNDRET_BOX_RIGHT], ret[WNDRET_BOX_BOTTOM]);
			}
			return ret;
		}
	}
}
