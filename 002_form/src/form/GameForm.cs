/*
 * GameForm is the main game screen: it holds the mode, camera, touch, scale and build state for
 * the playing field, and sets up the offscreen that draws the maps. The constructor caches the
 * shared singletons. Init then restores the cursor from save data, enters STATE_MAIN and registers
 * this form's layout and render methods with a new Offscreen. StaticRender uses the static VIEW_W
 * and VIEW_H. It computes them, briefly replaces them with full game-area values while drawing
 * each map's z-sorted chips, then restores them. ResetOffscreen marks the cached camera values as
 * stale so the next pass redraws.
 */
using java.lang;
using java.util;
using game;
using main;
using data;
using bririlin.unity;
using bririlin.unity.ui;
using bririlin.unity.graphics;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.util;
using bririlin.unity.form;
using dalviren.panel;

namespace form
{
	//	メイン：ゲーム画面
	public partial class GameForm : MyFormBase
	{
		// 状態
		public const int STATE_MAIN = 0;
		/// <summary>
		/// The mode values run from 0 to 9; state_ holds the current one, and Init starts in
		/// STATE_MAIN through ChangeState.
		/// </summary>
		public const int STATE_BUILD = 1;
		public const int STATE_BUILD_ROAD = 2;
		public const int STATE_DESTRUCT = 3;
		public const int STATE_REPLACE = 4;
		public const int STATE_CATCH = 5;
		public const int STATE_DECK = 6;
		public const int STATE_GUIDE_ROOM = 7;
		public const int STATE_BUILD_STAIRWAY = 8;
		public const int STATE_MAP = 9;
		
		/// <summary>
		/// Ten two-element rows; the sixth row is created by new int[2], so both of its entries are
		/// zero.
		/// </summary>
		private static readonly int[][] softLabels_ = {
			new int[] {
				19,
				8
			},
			new int[] {
				19,
				3
			},
			new int[] {
				0,
				3
			},
			new int[] {
				19,
				3
			},
			new int[] {
				19,
				3
			},
			new int[2],
			new int[] {
				3,
				3
			},
			new int[] {
				19,
				3
			},
			new int[] {
				0,
				3
			},
			new int[] {
				0,
				3
			}
		};
		
		public const int BOTTOM_INFO_BAR = 22;

		
		/// <summary>
		/// These are not constants: StaticRender overwrites them on every pass from the view's game
		/// size.
		/// </summary>
		public static int VIEW_W = (240);
		public static int VIEW_H = (216);

		// カメラ(表示原点)の左上 = ワールド上の位置
		public const int VIEW_X = 0;
		/// <summary>
		/// VIEW_Y is subtracted from the game height to give VIEW_H, and it offsets the vertical
		/// drawing origin as VIEW_Y - camY_.
		/// </summary>
		public const int VIEW_Y = 24;

		const int CURSOR_HIDE_WAIT = 40;

		public const int SCR_EVENT   = 0;
		public const int SCR_WAIT    = 1;
		public const int SCR_SCENE   = 2;
		public const int SCR_SPECIAL = 3;

		/// <summary>
		/// Result codes for checking a build location, private to this form.
		/// </summary>
		private const int BUILDINFO_OK = 0;
		private const int BUILDINFO_NG = 1;
		private const int BUILDINFO_YET = 2;
		private const int BUILDINFO_NG_UPPER_RACK_SPACE = 3;
		private const int BUILDINFO_NG_PICTURE = 4;
		private const int BUILDINFO_NG_OUTDOOR = 5;
		private const int BUILDINFO_NG_ROOF = 6;
		private const int BUILDINFO_EXIST = 7;
		private const int BUILDINFO_WALL = 8;
		private const int BUILDINFO_EQUAL_PLACE = 9;

		private static readonly string[] GUIDE_ROOM_TEXT = new string[] { "请选择房间", "请选择审查员住宿的房间" };
		
		// セーブデータ
		AppData apdat_;

		// キャンバス
		Canvas canvas_;

		// フォームマネージャ
		FormManager formMan_;

		/// <summary>
		/// Added to GetScaleMax when StaticRender clamps scale_, so scale_ may reach 40 above the
		/// normal maximum.
		/// </summary>
		public const int PINCH_SACLE_PADDING = 40;

		SubForm dialog_;
		SubForm menu_;


		private const int MINI_SIZE_W = 11;
		private const int MINI_SIZE_H = 6;
		private const int MINI_STEP_X = 6;
		private const int MINI_STEP_Y = 3;
		private const int MINI_MAP_X = 2;
		private const int MINI_MAP_Y = 2;
		private const int MINI_MAP_LX = 1;
		private const int MINI_MAP_LY = 2;

		// 状態セット
		public int state_;

		// 建築物の番号
		int buildNo_;

		// カレントデッキの建設可能情報
		int[][] buildPerDeck_;

		// カレントデッキの建設可能・不可能情報
		bool[][] buildPermissions_;

		// カレントデッキの建設可能・不可能情報（理由）
		int[][] buildPerInfo_;

		// 点滅の位相
		int constructBlinkWait_;

		// カレントデッキの建設場所の表示
		bool[][] buildAreaPermissions_;

		// タイル建設表示用
		public int buildEffectX_;
		public int buildEffectY_;
		public int buildEffectWait_;

		int frame_;
		public int camX_, camY_;
		/// <summary>
		/// Cached camera and view values; ResetOffscreen sets the camera pair to int.MaxValue, so
		/// they cannot equal any real camera position.
		/// </summary>
		int qCamX_, qCamY_, qViewH_;

		public int beforeDeckState_;
		public int loopCounter_;

		int destructRoadModel_;

		int buildRoadStartDeck_;
		int buildRoadStartX_;
		int buildRoadStartY_;

		int replaceFromDeck_;
		int replaceFromX_;
		int replaceFromY_;

		// カーソルで移動を始めてから指定フレームで終了する奴
		int cursorPressCnt_;
		const int GUIDEROOM_INVITE = 0;
		const int GUIDEROOM_JUDGE = 1;
		int cursorHideWait_;

		// 顔のあるゲームに話しかけに行くモード
		public Human focus_;
		public bool trackingFocus_;
		int focusWait_;

		// 建設モードのタッチダウン時間
		int buildTouchFrame_;

		// 捕獲モード
		public Human catchHuman_;
		public MapChip catchMapChip_;
		int catchFrame_;
		int catchStartCursorX_;
		int catchStartCursorY_;

		// イベントスクリプト
		public Vector script_;		// 配列
		public bool sceneMode_;
		public bool stop_;
		/// <summary>
		/// errFunc_ and errLine_ are progress markers reported by ToString; StaticRender sets
		/// errLine_ to 6 before its map loop.
		/// </summary>
		int errFunc_;
		int errLine_;

		// 季節表示
		public int seasonFrame_;

		public InvestData inviteInvest_;
		public Human guideHuman_;
		public const int DLGID_TESTLIMIT = 100;
		public int result_;

		// 出立リザルトの吹き出しアニメ
		public int excursionResultFikidashiFrame_;

		
		//===================================================
		public int stairwayBuildX_;
		public int stairwayBuildY_;
		public int stairwayBuildInfo_;
		public int stairwayBuildModel_;

		public int deckBaloonTime_;

		bool offPortAnchor_;
		bool offStartPort_;
		int offPort_;
		string offText_;
		long drawTime_;
		long updateTime_;

		public int scale_;
		public int pinchScaleValue_;

		Offscreen offGameScreen_;
		/// <summary>
		/// Set by ResetOffscreen and cleared only at the end of a complete StaticRender pass.
		/// </summary>
		bool resetOffscreen_;

		public bool buildTrackX_;
		public bool buildTrachY_;
		public bool isBuildTrack_;
		public int buildDownX_;
		public int buildDownY_;
		public bool buildLock_;
		public int touchBuildDragFrame_;
		public bool touchSkip_;
		public bool autoSave_;

		int mapModeOffsstX_;
		int mapModeOffsstY_;
		int mapModeDeck_;
		int mapModeCursorX_;
		int mapModeCursorY_;

		int guideRoomType_;
		string guideRoomText_;
		int guideRoomWait_;

		int drawMapChipCount_;
		internal bool touchDragCamera_;
		internal bool touchBuildDrag_;

		float[] shipShadowVertices_ = new float[18];
		int[] shipShadowColors_ = new int[6];
		/// <summary>
		/// Twelve indices form four triangles over six vertices; six colours and 18 floats give
		/// three floats per vertex.
		/// </summary>
		int[] shipShadowIndicies_ = new int[] { 0, 1, 3, 1, 4, 3, 1, 2, 4, 2, 5, 4 };
		/// <summary>
		/// Fixed capacity of 1024 chip slots.
		/// </summary>
		MapChip[] drawMapChips_ = new MapChip[1024];

		internal bool debug_ = true;
		bool show_ = true;

		int[] getBuildRoadRect_tmp = new int[4];
		internal Vector3D touchCameraSpeed_ = new Vector3D();
		internal Vector3D touchCameraDecimal_ = new Vector3D();
		internal FastVector touchCameraPoint_ = new FastVector();
		int[] getScaleRange_tmp = new int[2];
		int[] getBuildRoadLastLocation_result = new int[3];

		#region FORM_GAME

		/// <summary>
		/// Caches the AppData, Canvas and FormManager singletons that the other methods read
		/// through apdat_, canvas_ and formMan_.
		/// </summary>
		public GameForm() : base(2) {
			apdat_ = AppData.GetInstance();
			canvas_ = Canvas.GetInstance();
			formMan_ = FormManager.GetInstance();

			game.Map noMap = null;
			SubForm preloadSubForm1 = new SubForm();
			SubForm preloadSubForm2 = new SubForm();
			RankForm preloadRankForm = new RankForm();
			DelayEvent preloadDelayEvent = new DelayEvent();
			Human preloadHuman = new Human(noMap);
			game.Map preloadMap = new game.Map(0);
			MapChip preloadMapChip = new MapChip(noMap);
			MainPanel preloadMainPanel = new MainPanel();
			Deck preloadDeck = new Deck(noMap, 0, 0, 0);
			Building preloadBuilding = new Building(noMap);
		}

		/// <summary>
		/// Reports the mode and the last progress markers, which helps identify where drawing
		/// stopped.
		/// </summary>
		public override string ToString() {
			return ("GameForm:" + state_ + "," + errFunc_ + "," + errLine_);
		}

		public override bool Init() {
			base.Init();

			// キーの入力値を決定
			canvas_.DecideKeyState();

			// 設定画面のデフォルト値
			bool game_scroll = apdat_.save_.ints[10] == 1;

			// スケール
			scale_ = DLGID_TESTLIMIT;
			// scale_ starts at 100, the value of DLGID_TESTLIMIT, which is treated as a percentage
			// in GameScreenLayout; the pinch value starts at 120.
			pinchScaleValue_ = 120;
			
			// Runs early so that the sea pattern exists before the offscreen is created below.
			InitOffscreen();

			// メニュー定義
			menu_ = new SubForm(2, 5, 25);

			// メンバ
			apdat_.maps_[0].UpdateViewMapChip();
			// The cursor is placed from save slots 4 and 5 before the mode is set.
			SetCursor(apdat_.save_.ints[4], apdat_.save_.ints[5]);
			ChangeState(STATE_MAIN);

			script_ = new Vector();
			seasonFrame_ = int.MaxValue;
			beforeDeckState_ = -1;
			if (apdat_.save_.ints[18] == 0) {
				apdat_.save_.ints[ 18] = 1;
			}

			// -1 is the starting value of the deck balloon timer.
			deckBaloonTime_ = -1;

			if (apdat_.imgSeaPattern_ != null) {
				apdat_.RedrawSeaImagePattern();
			}

			// Orientation comes from system save slot 12, not from the game save.
			app_.SetOrientation(apdat_.sysSave_.ints[12]);
			
			// 393216 and 0x60000 are the same number, so this reads that key's value, with 0 as
			// the default, and writes it back under the same key.
			SetTouchValue(0x60000, GetTouchValue(393216, 0));
			
			// Created last, after scale_, the cursor and the sea pattern are ready, because the
			// layout and static render callbacks read them.
			offGameScreen_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(RenderGameScreen), new Offscreen.RenderMethod(StaticRender), new Offscreen.GetLayoutMethod(GameScreenLayout), 0);
			return true;
		}

		/// <summary>
		/// Invalidates the cached camera and port and flags the offscreen for a full redraw.
		/// </summary>
		public void ResetOffscreen() {
			qCamX_ = qCamY_ = int.MaxValue;
			offPort_ = -1;
			resetOffscreen_ = true;
		}

		public void InitOffscreen() {
			// The game screen's first render comes before the first Update, which makes these.
			if (apdat_.imgSeaPattern_ == null) {
				apdat_.CreateSeaImagePattern();
			}
		}

		/// <summary>
		/// The texture size scales the game area by 100/60 and adds one pixel; for example, 240×216
		/// gives 401×361. Both branches choose NEAREST filtering.
		/// </summary>
		public void GameScreenLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode) {
			width = view_.GetGameWidth() * DLGID_TESTLIMIT / 60 + 1;
			height = view_.GetGameHeight() * DLGID_TESTLIMIT / 60 + 1;
			format = Image.Format.ARGB8888;
			filterMode = Image.Filter.NEAREST;
			float sx = view_.GetScaleRatio() * scale_ / 100.0f;
			if ((int) sx % DLGID_TESTLIMIT == 0) {
				filterMode = Image.Filter.NEAREST;
			}
		}


		/// <summary>
		/// Returns true after drawing every non-null map into its own mesh manager.
		/// </summary>
		public bool StaticRender(Graphics g, Offscreen offscreen) {
			bool nightTime = apdat_.CheckNightTime();
			bool tilted = apdat_.save_.ints[10] == 1;

			apdat_.ClearZSortObjects();

			VIEW_W = view_.GetGameWidth ();
			VIEW_H = view_.GetGameHeight () - VIEW_Y;
			// If scale_ is out of range, it is clamped through SetScale; otherwise it stays
			// unchanged.
			int sc = AppData.Clamp (scale_, GetScaleMin (), GetScaleMax () + PINCH_SACLE_PADDING);
			if (sc != scale_) {
				SetScale (sc);
			}

			{
				// The finally block puts back the values computed just above, even if drawing
				// throws, so code outside this block never sees the full-height override.
				int saveVW = VIEW_W;
				int saveVH = VIEW_H;
				try {
					VIEW_W = GetGameWidth ();
					VIEW_H = GetGameHeight ();

					bool home = !sceneMode_;
					int hcenter = VIEW_H;

					int x0 = 0 - camX_;
					int y0 = VIEW_Y - camY_;

					errLine_ = 6;

					// The map index doubles as the mesh manager index. The z-sort list is cleared
					// before each map so that chips from one map are never drawn with another.
					for (int i = 0; i < apdat_.maps_.Length; i++) {
						game.Map cmp = apdat_.maps_[i];
						if (cmp == null) {
							continue;
						}

						g.SetCurrentMeshManager(i);
						apdat_.ClearZSortObjects();
						MakeZMapChips(cmp, null);

						apdat_.DrawZSortObjects(g, 1, -1);
					}
				} finally {
					VIEW_W = saveVW;
					VIEW_H = saveVH;
				}
			}

			// Reached only when no exception escapes, so a failed pass leaves the reset flag set.
			resetOffscreen_ = false;
			return true;
		}
		#endregion
	}
}
