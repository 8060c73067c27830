using System;
using bririlin.unity.surface;
using bririlin.unity.ui;
using data;
using game;
using main;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		// Key codes of the cursor keys.
		const int KEY_LEFT = 65536, KEY_UP = 131072, KEY_RIGHT = 262144, KEY_DOWN = 524288;
		// Pixels a touch may move before it drags the camera.
		const int TOUCH_DRAG_MIN = 4;

		int touchLastX_, touchLastY_;
		// What the bottom bar calls each state.
		static readonly string[] MODE_NAMES = { "", "建造", "道路", "撤去", "移动", "追踪", "楼层选择", "客舱引导", "楼梯建造", "船内地图" };

		/// <summary>
		/// Switches the mode and puts up its soft labels; the deck selector remembers the mode
		/// it returns to.
		/// </summary>
		public void ChangeState(int state)
		{
			if (state == STATE_DECK && state_ != STATE_DECK) {
				beforeDeckState_ = state_;
			}
			// The ship map opens on the deck in view.
			if (state == STATE_MAP) {
				mapModeDeck_ = apdat_.save_.ints[37];
			}
			state_ = state;
			frame_ = 0;
			// The key that changed the mode does not act again in the new one.
			canvas_.DecideKeyState();
			// A guest brought to the guide room can also be given the best cabin at once.
			SetSoftLabel(AppData.softLabels_[softLabels_[state][0]], AppData.softLabels_[softLabels_[state][1]], state == STATE_GUIDE_ROOM && guideHuman_ != null ? AppData.softLabels_[21] : null, null);
		}

		public bool MoveCursor()
		{
			return MoveCursor(true);
		}

		/// <summary>
		/// Moves the cursor with the held cursor keys, faster the longer they are held. With move
		/// false the keys are left to the mode. True when the cursor moved.
		/// </summary>
		public bool MoveCursor(bool move)
		{
			int dx = 0;
			int dy = 0;
			if (move) {
				if (canvas_.CheckKeyState(KEY_LEFT)) dx--;
				if (canvas_.CheckKeyState(KEY_RIGHT)) dx++;
				if (canvas_.CheckKeyState(KEY_UP)) dy--;
				if (canvas_.CheckKeyState(KEY_DOWN)) dy++;
			}
			if (dx == 0 && dy == 0) {
				cursorPressCnt_ = 0;
				if (cursorHideWait_ > 0) {
					cursorHideWait_--;
				}
				return false;
			}
			cursorPressCnt_++;
			int step = AppData.ClampMax(2 + cursorPressCnt_ / 4, 8);
			SetCursor(apdat_.save_.ints[4] + dx * step, apdat_.save_.ints[5] + dy * step);
			cursorHideWait_ = CURSOR_HIDE_WAIT;
			return true;
		}

		/// <summary>
		/// The drawn person nearest the cursor whose head and body are under it, or null.
		/// </summary>
		public Human GetHuman()
		{
			int cx = apdat_.save_.ints[4];
			int cy = apdat_.save_.ints[5];
			Human found = null;
			int best = int.MaxValue;
			for (int m = 0; m < apdat_.maps_.Length; m++) {
				Map map = apdat_.maps_[m];
				if (map == null) {
					continue;
				}
				for (int i = 0; i < map.allHumans_.Size(); i++) {
					Human human = (Human)map.allHumans_.ElementAt(i);
					if (!human.draw_ || human.type_ == Human.TYPE_VEHICLE) {
						continue;
					}
					int dx = cx - human.headCenterX_;
					int dy = cy - (human.headTopY_ + 16);
					if (dx < -10 || 10 < dx || dy < -20 || 20 < dy) {
						continue;
					}
					if (dx * dx + dy * dy < best) {
						best = dx * dx + dy * dy;
						found = human;
					}
				}
			}
			return found;
		}

		// The offscreen holds the game area down to 60 percent.
		public int GetScaleMin()
		{
			return 60;
		}

		public int GetScaleMax()
		{
			return 200;
		}

		public void SetScale(int scale)
		{
			scale_ = scale;
			SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
			ResetOffscreen();
		}

		private int GetScalePercent()
		{
			return scale_ > 0 ? scale_ : DLGID_TESTLIMIT;
		}

		/// <summary>
		/// Width of the game area in game pixels at the current scale.
		/// </summary>
		public int GetGameWidth()
		{
			return view_.GetGameWidth() * DLGID_TESTLIMIT / GetScalePercent();
		}

		/// <summary>
		/// Height of the game area under the top bar, in game pixels at the current scale.
		/// </summary>
		public int GetGameHeight()
		{
			return (view_.GetGameHeight() - VIEW_Y) * DLGID_TESTLIMIT / GetScalePercent();
		}

		/// <summary>
		/// The chip at the far corner of the road being laid (the cursor, on the start deck).
		/// </summary>
		public MapChip GetBuildRoadLast()
		{
			if (buildRoadStartY_ == -1) {
				return null;
			}
			Map map = apdat_.maps_[0];
			MapChip[][] mapChips = map.GetDeckMapChips(buildRoadStartDeck_);
			int[] pt = map.GetCellLocation(apdat_.save_.ints[4], apdat_.save_.ints[5] + map.GetDeckHeight(buildRoadStartDeck_));
			int x = AppData.Clamp(pt[0], 0, mapChips[0].Length - 1);
			int y = AppData.Clamp(pt[1], 0, mapChips.Length - 1);
			return mapChips[y][x];
		}

		public ResourceManager GetChipResource(ChipModel model)
		{
			return model.seb_ >= 1000 ? apdat_.resHull_ : apdat_.resChip_;
		}

		public Seb GetChipSeb(ChipModel model)
		{
			return GetChipResource(model).seb[model.seb_ % 1000];
		}

		/// <summary>
		/// The z-lists an image goes to, as bits: 1 the frame's list 0 (viewFlag bit 2, when rect
		/// meets the frontClips area), 2 the statics' list 1 (viewFlag bit 4, drawn when
		/// frontClips is null).
		/// </summary>
		public int GetZListBits(int[] frontClips, int viewFlag, int[] rect)
		{
			if (frontClips == null) {
				return (viewFlag & 4) != 0 ? 2 : 0;
			}
			if ((viewFlag & 2) == 0) {
				return 0;
			}
			if (rect != null && !(frontClips[0] <= rect[0] + rect[2] && frontClips[1] <= rect[1] + rect[3] && frontClips[0] + frontClips[2] >= rect[0] && frontClips[1] + frontClips[3] >= rect[1])) {
				return 0;
			}
			return 1;
		}

		public void InsertGameObject(int bits, int type, int id, int depth, int seb, int frame, int x, int y)
		{
			InsertGameObjectLayer(bits, type, id, depth, seb, frame, x, y, 0, -1);
		}

		public void InsertGameObject(int bits, int type, int id, int depth, int seb, int frame, int x, int y, int flag)
		{
			InsertGameObjectLayer(bits, type, id, depth, seb, frame, x, y, flag, -1);
		}

		public void InsertGameObjectLayer(int bits, int type, int id, int depth, int seb, int frame, int x, int y, int flag, int layer)
		{
			for (int zlist = 0; zlist < 2; zlist++) {
				if ((bits & (1 << zlist)) != 0) {
					apdat_.InsertGameObject(zlist, type, id, depth, seb, frame, x, y, flag, layer);
				}
			}
		}

		/// <summary>
		/// The frame's z-list: each map's chips in the frontClips area, then the drawn people
		/// (their paint rows, as UpdatePaintInfo left them) and their balloons.
		/// </summary>
		public void MakeZObjects(int[] frontClips)
		{
			for (int m = 0; m < apdat_.maps_.Length; m++) {
				Map map = apdat_.maps_[m];
				if (map == null) {
					continue;
				}
				MakeZMapChips(map, frontClips);
				for (int i = 0; i < map.allHumans_.Size(); i++) {
					Human human = (Human)map.allHumans_.ElementAt(i);
					if (!human.draw_) {
						continue;
					}
					for (int p = 0; p < human.paintNum_ && p < human.paintInfo_.Length; p++) {
						int[] row = human.paintInfo_[p];
						// Body rows name the person by index in the list of its map (type 1 the ship, 2 the port).
						bool body = row[Human.PI_TYPE] == 1 || row[Human.PI_TYPE] == 2;
						int id = body ? i : row[1];
						apdat_.InsertGameObject(0, body ? map.type_ + 1 : row[Human.PI_TYPE], id, row[Human.PI_DEPTH], row[Human.PI_SEB], row[Human.PI_FRAME], row[Human.PI_X], row[Human.PI_Y], row[7], row[Human.PI_LOOP_NUM]);
					}
					if (human.fukidashiNo_ != -1 && human.fukidashiDelay_ <= 0 && human.paintNum_ > 0) {
						apdat_.InsertGameObject(0, 0, i, human.paintInfo_[0][Human.PI_DEPTH] + 1, 0, human.fukidashiNo_,
							human.headCenterX_ - camX_, human.headTopY_ + VIEW_Y - camY_, 0, -1);
					}
				}
			}
		}

		/// <summary>
		/// Advances the clock by delta seconds; a day past midnight moves the date on (4 days a
		/// month, 12 months a year; ints[0] year, [1] month, [2] day, [3] seconds). Lodged guests
		/// count their nights; upkeep is paid at each new month.
		/// </summary>
		public void ProgressTime(int delta, int frameCount)
		{
			int[] ints = apdat_.save_.ints;
			ints[3] += delta;
			ProgressInvest(delta);
			while (ints[3] >= 86400) {
				ints[3] -= 86400;
				ints[2]++;
				// Guests lodged on the ship have stayed another night.
				for (int i = 0; i < apdat_.maps_[0].humans_[1].Size(); i++) {
					Human guest = (Human)apdat_.maps_[0].humans_[1].ElementAt(i);
					if (guest.home_ != null) {
						guest.lodgingDays_++;
					}
				}
				// Each new day is saved to the autosave (Update).
				autoSave_ = true;
				if (ints[2] >= 4) {
					ints[2] = 0;
					ints[1]++;
					// A new month: the ship's facilities are paid their upkeep.
					int upkeep = 0;
					for (int i = 0; i < apdat_.maps_[0].buildings_.Size(); i++) {
						upkeep += ((Building)apdat_.maps_[0].buildings_.ElementAt(i)).GetUpkeep();
					}
					apdat_.SubMoney(upkeep);
					apdat_.AddReport(1, 3, upkeep);
					if (ints[1] >= 12) {
						ints[1] = 0;
						ints[0]++;
					}
				}
			}
		}

		/// <summary>
		/// Running investments (state 2) develop by delta seconds (quarter-second units). When one
		/// reaches its time its finish script runs (talk, money, the industry's result); an
		/// invitation (type 1) stays running until its guest is fetched at 10:00 (Update), an
		/// industry investment (type 3) can be made again (state 1), any other is completed (3).
		/// </summary>
		void ProgressInvest(int delta)
		{
			for (int i = 0; i < apdat_.investData_.Length; i++) {
				InvestData invest = apdat_.investData_[i];
				if (invest.state_ != 2 || invest.developTime_ >= invest.developTimeMax_) {
					continue;
				}
				invest.developTime_ = AppData.ClampMax(invest.developTime_ + delta * 4, invest.developTimeMax_);
				if (invest.developTime_ < invest.developTimeMax_) {
					continue;
				}
				if (invest.type_ != 1) {
					invest.ChangeState(invest.type_ == 3 ? 1 : 3);
				}
				apdat_.save_.ints[8] = invest.inviteChara_ != -1 ? invest.inviteChara_ : invest.client_;
				apdat_.ExecuteScript(invest.finishScript_, true, invest.type_ == 3 ? apdat_.GetIndustryCountry(invest).name_ : null, null, 0);
			}
		}

		/// <summary>
		/// Touches on the game area (component 17): a drag scrolls the camera, a tap puts the
		/// cursor on the touched point.
		/// </summary>
		public void OnTouchCamera(int type, int value, TouchEvent e)
		{
			int x = (int)e.x;
			int y = (int)e.y;
			if (type == 1) {
				touchDragCamera_ = false;
			} else if (type == 2) {
				int dx = x - touchLastX_;
				int dy = y - touchLastY_;
				if (!touchDragCamera_ && dx * dx + dy * dy < TOUCH_DRAG_MIN * TOUCH_DRAG_MIN) {
					return;
				}
				touchDragCamera_ = true;
				SetCursor(apdat_.save_.ints[4] - dx * DLGID_TESTLIMIT / GetScalePercent(), apdat_.save_.ints[5] - dy * DLGID_TESTLIMIT / GetScalePercent());
			} else if (type == 5 && !touchDragCamera_) {
				SetCursor(camX_ + x * DLGID_TESTLIMIT / GetScalePercent(), camY_ + (y - VIEW_Y) * DLGID_TESTLIMIT / GetScalePercent());
				cursorHideWait_ = CURSOR_HIDE_WAIT;
			}
			touchLastX_ = x;
			touchLastY_ = y;
		}

		/// <summary>
		/// The game screen itself is the offscreen (RenderGameScreen), shown under the forms;
		/// this adds the bars over it: date, time and money on top, the deck below. Scenes show
		/// no bars.
		/// </summary>
		public override void Draw(Graphics g)
		{
			base.Draw(g);
			if (apdat_.IsTopForm(this)) {
				surface.GameView.AddTouch(17);
			}
			if (sceneMode_) {
				return;
			}
			int w = view_.GetGameWidth();
			int h = view_.GetGameHeight();
			int[] ints = apdat_.save_.ints;
			// Map mode: the chosen deck as a small map, a box per cell coloured by what stands there.
			if (state_ == STATE_MAP) {
				MapChip[][] chips = apdat_.maps_[0].deck_[mapModeDeck_].mapchips_;
				for (int y = 0; y < chips.Length; y++) {
					for (int x = 0; x < chips[y].Length; x++) {
						MapChip chip = chips[y][x];
						if (chip == null) {
							continue;
						}
						if (chip.IsConstructing()) {
							g.SetColor(Graphics.GetColorOfRGB(240, 200, 40));
						} else if (chip.GetBuilding() != null) {
							g.SetColor(Graphics.GetColorOfRGB(220, 90, 60));
						} else if (chip.IsEmptyChip()) {
							g.SetColor(Graphics.GetColorOfRGB(80, 80, 80));
						} else {
							g.SetColor(Graphics.GetColorOfRGB(200, 190, 160));
						}
						g.FillRect(w / 2 + apdat_.GetIsometricX(x, y, MINI_STEP_X), VIEW_Y + MINI_MAP_Y + apdat_.GetIsometricY(x, y, MINI_STEP_Y), MINI_SIZE_W, MINI_SIZE_H);
					}
				}
			}
			g.SetColor(Graphics.GetColorOfRGB(30, 50, 110));
			g.FillRect(0, 0, w, VIEW_Y);
			g.FillRect(0, h - BOTTOM_INFO_BAR, w, BOTTOM_INFO_BAR);
			g.SetColor(Graphics.GetColorOfRGB(255, 255, 255));
			int time = apdat_.GetTime();
			string minute = (time / 60 % 60 < 10 ? "0" : "") + (time / 60 % 60);
			g.DrawString(LT("<0>年<1>月<2>周", (ints[0] + 1) + "\t" + (ints[1] + 1) + "\t" + (ints[2] + 1)) + " " + (time / 3600) + ":" + minute, 4, 5);
			g.DrawString(YEN(apdat_.save_.lngs[0]), w - 4, 5, Graphics.RIGHT);
			// The deck, where the ship is, and the mode with the model being placed.
			string place = ints[42] == -1 ? LT("航海中") : apdat_.countryData_[ints[42]].name_;
			string mode = MODE_NAMES[state_];
			if ((state_ == STATE_BUILD || state_ == STATE_BUILD_ROAD || state_ == STATE_BUILD_STAIRWAY || state_ == STATE_REPLACE && buildNo_ >= 0) && apdat_.chipModels_[buildNo_] != null) {
				mode += " " + apdat_.chipModels_[buildNo_].name_ + (state_ == STATE_REPLACE ? "" : " " + YEN(apdat_.chipModels_[buildNo_].price_));
			}
			g.DrawString(LT("<0>层", (state_ == STATE_MAP ? mapModeDeck_ : ints[37]) + 1) + " " + place + " " + mode, 4, h - BOTTOM_INFO_BAR + 4);
			// The popups, newest at the bottom.
			for (int i = 0; i < apdat_.popupMessages_.Size(); i++) {
				TextLayout layout = (TextLayout)((object[])apdat_.popupMessages_.ElementAt(i))[0];
				layout.Flush();
				layout.Draw(g, 8, VIEW_Y + 6 + i * 24);
			}
		}
	}
}
