/*
 * Sets up build, destruct and replace modes, and checks whether a model can be placed on map 0.
 * Entering a mode fills per-cell grids (buildPermissions_, buildPerInfo_, buildPerDeck_,
 * buildAreaPermissions_). For each cell it picks a deck, searching from the current deck in
 * save_.ints[37] down to the open deck. GetBuildPossible is the core rule check: it returns 0 when
 * a model fits with its highest x and y cell at the given spot, and otherwise a code that
 * GetBuildImpossibleExplain turns into a message. The rest handles road-rectangle pricing,
 * catching a human or chip, guide-room mode, deck switching, cursor hit-testing, route-loss checks
 * for buildings and touch routing.
 */
using java.util;
using game;
using main;
using data;
using bririlin.unity.util;
using bririlin.unity.surface;

namespace form
{
	public partial class GameForm : MyFormBase
	{
		// 建設可能か設定する
		public bool BuildMode(int no, bool init = false, MapChip replace = null)
		{
			// Grids are rebuilt for model number no. When replace is set, that chip's own
			// footprint counts as free, so a facility can be moved onto cells overlapping where it
			// stands. The popup for model 116 appears only when init is true, so ReplaceMode's
			// call stays silent.
			ChipModel model = apdat_.chipModels_[no];

			if (model.id_ == 116 && init) {
				apdat_.AddPopupMessage(0, "和楼梯重合的设施将会<co=c80000>被撤去</co>", DLGID_TESTLIMIT, 10, 88, 0);
			}

			buildNo_ = no;

			// 道を建設する為の始点の X 座標
			buildRoadStartX_ = -1;
			// 道を建設する為の始点の Y 座標
			buildRoadStartY_ = -1;

			// Bit 128 in the model flags picks the road-dragging state instead of the
			// single-placement state. GetBuildRoadRect relies on the start coordinates having just
			// been reset to -1.
			if (BitUtil.Check(model.flag_, 128)) {
				ChangeState(STATE_BUILD_ROAD);
			} else {
				ChangeState(STATE_BUILD);
			}

			Map currentMap = apdat_.maps_[0];
			int paniWidth_ = currentMap.GetWidthNum();
			int paniHeight_ = currentMap.GetHeightNum();
			// The grids are reallocated only when map 0's cell size changes, checked by row count
			// and first-row length; otherwise they are reused and overwritten in full.
			if (buildPermissions_ == null
				|| buildPermissions_.Length != paniHeight_
				|| buildPermissions_[0].Length != paniWidth_) {
				buildPermissions_ = JTool.MakeArray<bool[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			if (buildPerInfo_ == null
				|| buildPerInfo_.Length != paniHeight_
				|| buildPerInfo_[0].Length != paniWidth_) {
				buildPerInfo_ = JTool.MakeArray<int[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			if (buildPerDeck_ == null
				|| buildPerDeck_.Length != paniHeight_
				|| buildPerDeck_[0].Length != paniWidth_) {
				buildPerDeck_ = JTool.MakeArray<int[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			// The deck loop counts down from the current deck index to GetOpenDeck() and keeps the
			// first deck with a chip whose model id is not 109. If none is found, the cell keeps
			// the current deck as its default.
			int openDeck = currentMap.GetOpenDeck();
			for (int no1 = 0; no1 < buildPermissions_.Length; no1++) {
				for (int no2 = 0; no2 < buildPermissions_[no1].Length; no2++) {
					// デフォルト
					buildPerDeck_[no1][no2] = apdat_.save_.ints[37];
					// 現在のデッキから上に上がって探します
					for (int deck = apdat_.save_.ints[37]; deck >= openDeck; deck--) {
						MapChip mapchip = currentMap.deck_[deck].mapchips_[no1][no2];
						// 設備ないです
						if (mapchip == null) continue;
						// 建設可能位置ではない
						if (mapchip.GetModelId() == 109) continue;
						buildPerDeck_[no1][no2] = deck;
						break;
					}
					// buildPerInfo_ keeps the raw reason code so a failing cell can be explained
					// later, and buildPermissions_ is just "code is 0".
					buildPerInfo_[no1][no2] = GetBuildPossible(buildNo_, buildPerDeck_[no1][no2], no2, no1, replace);
					buildPermissions_[no1][no2] = (buildPerInfo_[no1][no2] == 0);
				} // for(int no2=0; no2<buildPermissions_[no1].length; no2++) {
			} // for(int no1=0; no1<buildPermissions_.length; no1++) {

			if (buildAreaPermissions_ == null
				|| buildAreaPermissions_.Length != paniHeight_
				|| buildAreaPermissions_[0].Length != paniWidth_) {
				buildAreaPermissions_ = JTool.MakeArray<bool[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			// For model 116, permissions hold anchor cells. The area grid marks every cell that
			// some valid anchor's footprint would cover, extending up and left from it the same
			// way GetBuildPossible walks. Example: a 2x2 model valid at (x5,y4) marks (4..5,
			// 3..4).
			if (model.id_ == 116) {
				for (int no1 = 0; no1 < buildAreaPermissions_.Length; no1++) {
					for (int no2 = 0; no2 < buildAreaPermissions_[no1].Length; no2++) {
						buildAreaPermissions_[no1][no2] = false;
					}
				}
				for (int no1 = 0; no1 < buildPermissions_.Length; no1++) {
					for (int no2 = 0; no2 < buildPermissions_[no1].Length; no2++) {
						if (!buildPermissions_[no1][no2]) {
							continue;
						}
						for (int y = 0; y < model.sizeHeight_; y++) {
							for (int x = 0; x < model.sizeWidth_; x++) {
								buildAreaPermissions_[no1 - y][no2 - x] = true;
							}
						}
					}
				}
			} else {
				// For other models, each area cell is tested alone with once=true, which shrinks
				// the footprint to 1x1.
				for (int no1 = 0; no1 < buildAreaPermissions_.Length; no1++) {
					for (int no2 = 0; no2 < buildAreaPermissions_[no1].Length; no2++) {
						buildAreaPermissions_[no1][no2]
							= (GetBuildPossible(buildNo_, buildPerDeck_[no1][no2], no2, no1, replace, true) == 0);
					}
				}
			}

			// Resetting the focus and catch fields stops a follow or catch from an earlier mode
			// from continuing under build mode.
			constructBlinkWait_ = 0;
			buildTouchFrame_ = 0;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_ = null;

			isBuildTrack_ = false;

			return true;
		}

		/// <summary>
		/// A cell is removable when the topmost chip found by the same deck search passes Check(8).
		/// If the chip's model has a removal term script, the cell also needs CheckTermScript to
		/// accept it. For destruction, the area grid is a plain copy of the per-cell result.
		/// </summary>
		public bool DestructMode()
		{
			Map currentMap = apdat_.maps_[0];
			ChangeState(STATE_DESTRUCT);

			// 道を設置して建築する為の始点情報を初期化
			buildRoadStartX_ = -1;
			buildRoadStartY_ = -1;

			int paniWidth_ = currentMap.GetWidthNum();
			int paniHeight_ = currentMap.GetHeightNum();
			if (buildPermissions_ == null
				|| buildPermissions_.Length != paniHeight_
				|| buildPermissions_[0].Length != paniWidth_)
			{
				buildPermissions_ = JTool.MakeArray<bool[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			if (buildPerInfo_ == null
				|| buildPerInfo_.Length != paniHeight_
				|| buildPerInfo_[0].Length != paniWidth_) {
				buildPerInfo_ = JTool.MakeArray<int[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			if (buildPerDeck_ == null
				|| buildPerDeck_.Length != paniHeight_
				|| buildPerDeck_[0].Length != paniWidth_)
			{
				buildPerDeck_ = JTool.MakeArray<int[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			int openDeck = currentMap.GetOpenDeck();
			for (int no1 = 0; no1 < buildPermissions_.Length; no1++) {
				for (int no2 = 0; no2 < buildPermissions_[no1].Length; no2++) {
					buildPermissions_[no1][no2] = false;
					// デフォルト
					buildPerDeck_[no1][no2] = apdat_.save_.ints[37];
					// 現在のデッキから上に上がって探します
					for (int deck = apdat_.save_.ints[37]; deck >= openDeck; deck--) {
						MapChip mapchip = currentMap.deck_[deck].mapchips_[no1][no2];
						// 設備ないです
						if (mapchip == null) continue;
						// 建設可能位置ではない
						if (mapchip.GetModelId() == 109) continue;
						buildPerDeck_[no1][no2] = deck;
						// 撤去可能か？
						buildPermissions_[no1][no2] = mapchip.Check(8);
						if (buildPermissions_[no1][no2] && mapchip.GetModel().removalTermScript_.Length > 0) {
							buildPermissions_[no1][no2] = apdat_.CheckTermScript(mapchip.GetModel().removalTermScript_);
						}
						break;
					}
				} // for(int no2=0; no2<buildPermissions_[no1].length; no2++) {
			} // for(int no1=0; no1<buildPermissions_.length; no1++) {

			if (buildAreaPermissions_ == null
				|| buildAreaPermissions_.Length != paniHeight_
				|| buildAreaPermissions_[0].Length != paniWidth_)
			{
				buildAreaPermissions_ = JTool.MakeArray<bool[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			for (int no1 = 0; no1 < buildAreaPermissions_.Length; no1++) {
				for (int no2 = 0; no2 < buildAreaPermissions_[no1].Length; no2++) {
					buildAreaPermissions_[no1][no2] = buildPermissions_[no1][no2];
				}
			}

			focus_ = null;
			trackingFocus_ = false;
			catchHuman_ = null;

			isBuildTrack_ = false;

			return true;
		}

		/// <summary>
		/// With from null this is the pick-up step, which marks movable facilities. With a chip
		/// given, it records the chip's parent position and runs BuildMode with that chip as
		/// replace, so its current footprint counts as free.
		/// </summary>
		public bool ReplaceMode(MapChip from)
		{
			Map currentMap = apdat_.maps_[0];
			int paniWidth_ = currentMap.GetWidthNum();
			int paniHeight_ = currentMap.GetHeightNum();
			if (buildPermissions_ == null
				|| buildPermissions_.Length != paniHeight_
				|| buildPermissions_[0].Length != paniWidth_) {
				buildPermissions_ = JTool.MakeArray<bool[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			if (buildPerInfo_ == null
				|| buildPerInfo_.Length != paniHeight_
				|| buildPerInfo_[0].Length != paniWidth_) {
				buildPerInfo_ = JTool.MakeArray<int[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			if (buildPerDeck_ == null
				|| buildPerDeck_.Length != paniHeight_
				|| buildPerDeck_[0].Length != paniWidth_) {
				buildPerDeck_ = JTool.MakeArray<int[][]>(new int[] { paniHeight_, paniWidth_ });
			}
			if (from == null) {
				int openDeck = currentMap.GetOpenDeck();
				for (int no1 = 0; no1 < buildPermissions_.Length; no1++) {
					for (int no2 = 0; no2 < buildPermissions_[no1].Length; no2++) {
						buildPermissions_[no1][no2] = false;
						// デフォルト
						buildPerDeck_[no1][no2] = apdat_.save_.ints[37];
						// 現在のデッキから上に上がって探します
						for (int deck = apdat_.save_.ints[37]; deck >= openDeck; deck--) {
							MapChip mapchip = currentMap.deck_[deck].mapchips_[no1][no2];
							// 設備ないです
							if (mapchip == null) continue;
							// 建設可能位置ではない
							if (mapchip.GetModelId() == 109) continue;
							buildPerDeck_[no1][no2] = deck;
							buildPermissions_[no1][no2] = false;
							// A chip is movable when it has flag 65536 and its model type is
							// neither 16 nor 1.
							if (mapchip.Check(65536) && mapchip.GetModelType() != 16 && mapchip.GetModelType() != 1) {
								buildPermissions_[no1][no2] = true;
							}
							break;
						}
					} // for(int no2=0; no2<buildPermissions_[no1].length; no2++) {
				} // for(int no1=0; no1<buildPermissions_.length; no1++) {
				if (buildAreaPermissions_ == null
					|| buildAreaPermissions_.Length != paniHeight_
					|| buildAreaPermissions_[0].Length != paniWidth_)
				{
					buildAreaPermissions_ = JTool.MakeArray<bool[][]>(new int[] { paniHeight_, paniWidth_ });
				}
				for (int no1 = 0; no1 < buildAreaPermissions_.Length; no1++) {
					for (int no2 = 0; no2 < buildAreaPermissions_[no1].Length; no2++) {
						buildAreaPermissions_[no1][no2] = buildPermissions_[no1][no2];
					}
				}
				// The -1 values mark that no chip has been picked yet; BuildAfter also returns
				// early while buildNo_ is -1.
				replaceFromDeck_ = -1;
				replaceFromX_ = -1;
				replaceFromY_ = -1;
				buildNo_ = -1;
			} else {
				// Position and model are taken from the parent, so picking up any cell of a
				// multi-cell facility moves the whole facility.
				from = from.GetParent();	// 親を取る
				replaceFromDeck_ = from.deck_;
				replaceFromX_ = from.xi_;
				replaceFromY_ = from.yi_;
				buildNo_ = from.GetModelId();
				BuildMode(buildNo_, false, from);
			}
			// ChangeState runs after BuildMode because BuildMode switches to a build state itself;
			// this line puts the form back into replace state.
			ChangeState(STATE_REPLACE);
			buildTouchFrame_ = 0;
			focus_ = null;
			trackingFocus_ = false;
			catchHuman_ = null;

			isBuildTrack_ = false;

			return true;
		}

		// 指定したデッキ位置に設備建設できるか調べる
		public bool IsBuildPossible(int id, int deck, int xi, int yi)
		{
			return IsBuildPossible(id, deck, xi, yi, null);
		}

		public bool IsBuildPossible(int id, int deck, int xi, int yi, MapChip replace)
		{
			return GetBuildPossible(id, deck, xi, yi, replace) == 0;
		}

		public int GetBuildPossible(int id, int deck, int xi, int yi)
		{
			return GetBuildPossible(id, deck, xi, yi, null);
		}
		public int GetBuildPossible(int id, int deck, int xi, int yi, bool once)
		{
			return GetBuildPossible(id, deck, xi, yi, null, once);
		}

		public int GetBuildPossible(int id, int deck, int xi, int yi, MapChip replace)
		{
			return GetBuildPossible(id, deck, xi, yi, replace, false);
		}
		/// <summary>
		/// Returns 0 when the model fits and otherwise the first failing reason code (1 to 8). The
		/// footprint runs from (xi, yi) toward smaller x and y. once=true tests only the single
		/// cell.
		/// </summary>
		public int GetBuildPossible(int id, int deck, int xi, int yi, MapChip replace, bool once)
		{
			Map map = apdat_.maps_[0];
			MapChip[][] deckMapChips = map.GetDeckMapChips(deck);

			// 建設できるデッキかどうか判定
			if (apdat_.chipModels_[116].state_ == ChipModel.STATE_NONE && deck > map.GetOpenDeck()) {
				return 2;
			}

			ChipModel selModel = apdat_.chipModels_[id];
			// Choosing model 116 over an empty chip switches to model 117. Model 117 takes its
			// height from 116 and must sit just left of a model-6 chip shown in frame 3.
			if (selModel.id_ == 116 && deckMapChips[yi][xi] != null && deckMapChips[yi][xi].IsEmptyChip()) {
				selModel = apdat_.chipModels_[117];
			}

			int height = selModel.sizeHeight_;
			int width = selModel.sizeWidth_;

			// 平屋を設置つづけして建設する場合
			if (selModel.id_ == 117) {
				height = apdat_.chipModels_[116].sizeHeight_;
			}

			if (once) {
				width = height = 1;
			}
			// 階段体の右に平屋を建てようとしていた場合
			if (selModel.id_ == 117) {
				// マップ範囲外の場合
				if (!map.CheckDataRange(deck, xi + 1, yi - 0)) {
					return 1;
				}
				MapChip chip = map.deck_[deck].mapchips_[yi - 0][xi + 1];
				if (chip == null || chip.GetModelId() != 6 || chip.GetFrame() != 3) {
					// 階段体と繋がっていない場合
					return 1;
				}
			}

			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					int nxi = xi - x;
					int nyi = yi - y;

					if (!apdat_.maps_[0].CheckLot(deck, nxi, nyi)) {
						return 1;
					}

					// Cells inside the replaced chip's footprint on the same deck skip all checks.
					// Example: a 2x1 chip at xi=8 covers x 7..8.
					if (replace != null && deck == replace.deck_) {
						ChipModel mod = replace.GetModel();
						if (replace.xi_ - (mod.sizeWidth_ - 1) <= nxi && nxi <= replace.xi_
							&& replace.yi_ - (mod.sizeHeight_ - 1) <= nyi && nyi <= replace.yi_) {
							// このチップは 置き換えチップなので、建設可能なことにしておく
							continue;
						}
					}

					MapChip msh = deckMapChips[nyi][nxi];
					if (msh == null) {
						// 存在しない番地？
						return 1;
					}

					// 階段体は空きスペースにのみ設置可能
					ChipModel cellModel = msh.GetModel();
					int tmpId = cellModel.id_;
					if (selModel.id_ == 117) {
						if (!cellModel.IsEmptyChip()) {
							return 1;
						}
					} else {
						// ID 0 のモデルは空きスペースにのみ設置可能
						if (selModel.id_ == 0 && !msh.IsEmptyChip()) {
							return 1;
						}
						if (tmpId == selModel.id_) {
							return 7;
						}
						// 配置可能地形である
						if (selModel.type_ == 1 && msh.CheckSpace() && msh.groundModel_ != selModel.id_) {
							if (selModel.buildGrounds_.Length == 0) {
								if (msh.groundModel_ != -1 && apdat_.chipModels_[msh.groundModel_].type_ == 1) {
									return 0;
								}
							} else {
								if (AppData.SearchInteger(selModel.buildGrounds_, msh.groundModel_) != -1) {
									return 0;
								}
							}
						}
						// 壁面に垂直設置型
						if (selModel.type_ == 2) {
							// A type-2 model needs a model-108 chip either to the left (frames
							// 4-7, 29, 30) or above (frames 10, 11); otherwise it gets code 4.
							// Cells in the top row or left column fail with 1 before that.
							do {
								MapChip wallLeft;
								MapChip wallUp;

								// 左端なので設置できない
								if (nxi <= 0) return 1;

								// 上端なので設置できない
								if (nyi <= 0) return 1;

								// 左は壁
								wallLeft = deckMapChips[nyi][nxi - 1];
								// 上は壁
								wallUp = deckMapChips[nyi - 1][nxi];

								bool okLeft = false;
								if (wallLeft != null && wallLeft.GetModelId() == 108) {
									int frame = wallLeft.GetFrame();
									switch (frame) {
									case 4:
									case 5:
									case 6:
									case 7:
									case 29:
									case 30:
										okLeft = true;
										break;
									}
								}
								bool okUp = false;
								if (wallUp != null && wallUp.GetModelId() == 108) {
									int frame = wallUp.GetFrame();
									switch (frame) {
									case 10:
									case 11:
										okUp = true;
										break;
									}
								}
								bool isOk = okLeft || okUp;
								if (!isOk) {
									return 4;
								}
							} while (false);
						}
						// 撤去可能なモデルか
						if (cellModel.removalTermScript_.Length > 0 && !apdat_.CheckTermScript(cellModel.removalTermScript_)) {
							return 1;
						}
						// 階段室の場合
						if (selModel.id_ == 116) {
							if (cellModel.type_ != 1) {	// 地面には設置できるように・・・
								if (!cellModel.Check(8) || cellModel.type_ == 16) {
									return 1;
								}
							}
						// それ以外
						} else {
							// Models with no buildGrounds_ list may cover only type-1 cells. Other
							// cells return 8 for flag 1048576, 7 for flag 65536, or 1. Models with
							// a list accept only cell models named in it.
							if (selModel.buildGrounds_.Length == 0) {
								int cellType = apdat_.chipModels_[tmpId].type_;
								if (cellType != 1) {	// 地面系はおけない
									// 壁と重なる
									if (cellModel.Check(1048576)) {
										return 8;
									}
									// 他の設備と重なる
									if (cellModel.Check(65536)) {
										return 7;
									}
									return 1;
								}
							} else {
								// 配置可能地形かどうか調べます
								if (AppData.SearchInteger(selModel.buildGrounds_, tmpId) == -1) {
									// 不可
									return 1;
								}
							}
						}
					}
				}
			}

			// 階段室は特殊な設置条件がある
			if (selModel.id_ == 116 || selModel.id_ == 117) {
				// 最上階じゃない？
				if (deck == map.deck_.Length - 1) {
					return 6;	// 屋上には設置できません
				}
				if (deckMapChips[yi][xi] != null && deckMapChips[yi][xi].CheckOutdoor()) {
					return 5;	// 屋外には設置できません
				}

				int sx = xi - (selModel.sizeWidth_ - 1) + (-1);
				int sy = yi - (selModel.sizeHeight_ - 1) + (-1);

				// 一つ上の階がここの階段室の延長になっていないかどうか調べる
				Deck upperDeck = map.deck_[deck + 1];
				int usx = xi - (selModel.sizeWidth_ - 1);
				int usy = yi - (selModel.sizeHeight_ - 1);
				// If the deck above holds a 116 building whose first chip sits at this footprint's
				// top-left, placement is accepted at once, skipping the surrounding checks.
				if (map.CheckDataRange(upperDeck.deckNo_, usx, usy)) {
					MapChip msh = upperDeck.mapchips_[usy][usx];
					if (msh != null && msh.GetModelId() == 116) {
						Building building = msh.GetBuilding();
						if (usx == building.mapchips_[0][0].xi_
							&& usy == building.mapchips_[0][0].yi_)
						{
							// 間違いなく建設者が自分自身なら大丈夫
							return 0;
						}
					}
				} // if(map.CheckDataRange(upperDeck.deckNo, usx, usy)) {

				// 階段室以外の設備に囲まれているかどうか調べる
				int[][][] stairwayNgs = Building.STAIRWAY_STAIRWELL;
				for (int sy2 = 0; sy2 < stairwayNgs.Length; sy2++) {
					for (int sx2 = 0; sx2 < stairwayNgs.Length; sx2++) {
						int fx = sx + sx2;
						int fy = sy + sy2;
						if (stairwayNgs[sy2][sx2] == null) {
							continue;
						}
						int result = GetStairwayNg(upperDeck.deckNo_, fx, fy, stairwayNgs[sy2][sx2]);
						if (result != 0) {
							return result;
						}
					}
				}

			}

			return 0;
		}

		// 階段室建設位置チェック
		public int GetStairwayNg(int deck, int x, int y, int[] src)
		{
			// Returns 0 for a model-26 chip, or for a chip that passes Check(8) and is not model
			// 116 or 117. It returns 3 for an out-of-range cell, a null chip, a 116/117 chip, or
			// one failing Check(8).
			Map map = apdat_.maps_[0];
			if (!map.CheckDataRange(deck, x, y)) {
				// 範囲外は不可
				return 3;
			}

			int tmpId = src[0];
			MapChip mapchip = map.deck_[deck].mapchips_[y][x];
			if (mapchip == null) {
				return 3;
			}
			int modelId = mapchip.GetModelId();
			if (modelId == 26) {
				// エレベーター可
				return 0;
			}
			if (modelId == 116 || modelId == 117) {
				// 階段室は不可
				return 3;
			}
			if (!mapchip.Check(8)) {
				// 空きタイル以外不可
				return 3;
			}
			return 0;
		}

		/// <summary>
		/// Maps the nonzero codes from GetBuildPossible and GetStairwayNg to player-facing text.
		/// Unknown codes, including 0, give an empty string.
		/// </summary>
		public string GetBuildImpossibleExplain(int info)
		{
			switch (info) {
				case 1:
					return "无法把设施建在那里";
				case 2:
					return "那里还不能进行建造";
				case 3:
					return "上一层的空间不足";
				case 4:
					return "装饰品需要挂在墙上";
				case 5:
					return "室外无法进行建造";
				case 6:
					return "屋顶无法进行建造";
				case 7:
					return "和其他设施重叠了";
				case 8:
					return "和墙壁重叠了";
				case 9:
					return "不能放回原来的地方";
			}
			return string.Empty;
		}

		/// <summary>
		/// Builds the drag rectangle from the road start cell to the cursor cell, clamped to the
		/// start deck. The result is {x, y, width, height}. Example: start (5,2), cursor (3,4)
		/// gives {3,2,3,3}. Only the start Y is checked for -1.
		/// </summary>
		private int[] GetBuildRoadRect()
		{
			// 開始位置が未定義
			if (buildRoadStartY_ == -1) {
				return null;
			}

			Map map = apdat_.maps_[0];
			MapChip[][] mapChips = map.GetDeckMapChips(buildRoadStartDeck_);
			int stx = buildRoadStartX_;
			int sty = buildRoadStartY_;
			int focx = apdat_.save_.ints[4];
			int focy = apdat_.save_.ints[5] + map.GetDeckHeight(buildRoadStartDeck_);

			int[] pt = map.GetCellLocation(focx, focy);
			int endx = AppData.Clamp(pt[0], 0, mapChips[0].Length - 1);
			int endy = AppData.Clamp(pt[1], 0, mapChips.Length - 1);

			int ax = stx < endx ? stx : endx;
			int ay = sty < endy ? sty : endy;
			int bx = stx < endx ? endx : stx;
			int by = sty < endy ? endy : sty;

			// The result is written into a shared array, so the next call overwrites any rectangle
			// a caller still holds.
			getBuildRoadRect_tmp[0] = ax;
			getBuildRoadRect_tmp[1] = ay;
			getBuildRoadRect_tmp[2] = bx - ax + 1;
			getBuildRoadRect_tmp[3] = by - ay + 1;

			return getBuildRoadRect_tmp;
		}

		/// <summary>
		/// Adds the model's price once for each rectangle cell where IsBuildPossible accepts it.
		/// Blocked cells cost nothing, so a 3x3 drag with two blocked cells charges seven prices.
		/// </summary>
		public int GetBuildRoadPrice(int modelNo) {
			int sum = 0;
			int[] rect = GetBuildRoadRect();
			if (rect != null) {
				for (int ii = 0; ii < rect[3]; ii++) {
					for (int jj = 0; jj < rect[2]; jj++) {
						int tx = rect[0] + jj;
						int ty = rect[1] + ii;
						if (IsBuildPossible(apdat_.chipModels_[modelNo].id_, buildRoadStartDeck_, tx, ty)) {
							sum += apdat_.chipModels_[modelNo].price_;
						}
					}
				}
			}
			return sum;
		}


		/// <summary>
		/// Adds GetDestructCost for each chip in the rectangle whose model id equals modelNo. Empty
		/// cells and other models add nothing, and 0 is returned when no drag has started.
		/// </summary>
		public int GetDestructRoadPrice(int modelNo) {
			Map map = apdat_.maps_[0];
			MapChip[][] mapchips = map.GetDeckMapChips(buildRoadStartDeck_);
			int sum = 0;
			int[] rect = GetBuildRoadRect();
			if (rect != null) {
				for(int ii=0; ii<rect[3]; ii++) {
					for(int jj=0; jj<rect[2]; jj++) {
						int tx = rect[0] + jj;
						int ty = rect[1] + ii;

						MapChip chip = mapchips[ty][tx];
						if (chip != null && chip.GetModelId() == modelNo) {
							sum += chip.GetDestructCost();
						}
					}
				}
			}
			return sum;
		}

		private int[] GetSelectMapChip(int x, int y)
		{
			return null;
		}

		public void BuildBefore()
		{
		}

		/// <summary>
		/// Runs after a placement. Outside destruct mode and with a chosen model, it clears that
		/// model's new_ flag.
		/// </summary>
		public void BuildAfter()
		{
			if (state_ == STATE_DESTRUCT) return;
			if (buildNo_ == -1) return;
			// 建設モードが開始された時点で NEW マークがついている場合
			if (apdat_.chipModels_[buildNo_].new_) {
				// NEW マークを消す
				apdat_.chipModels_[buildNo_].new_ = false;
			}
		}

		/// <summary>
		/// Catching a human also focuses the camera on them and turns tracking on. The cursor
		/// position at the start is saved so later movement can be measured from it.
		/// </summary>
		public void StartCatch(Human human)
		{
			focus_ = human;

			catchHuman_ = human;
			catchMapChip_ = null;
			catchFrame_ = 0;
			catchStartCursorX_ = apdat_.save_.ints[4];
			catchStartCursorY_ = apdat_.save_.ints[5];
			ChangeState(STATE_CATCH);

			trackingFocus_ = true;
		}

		/// <summary>
		/// The view first moves to the chip's deck so the caught chip is on the deck being shown. A
		/// null chip leaves every field unchanged.
		/// </summary>
		public void StartCatch(MapChip mc)
		{
			if (mc == null) {
				return;
			}
			if (apdat_.save_.ints[37] != mc.deck_) {
				ChangeDeck(mc.deck_);
			}
			focus_ = null;

			catchHuman_ = null;
			catchMapChip_ = mc;
			catchFrame_ = 0;
			catchStartCursorX_ = apdat_.save_.ints[4];
			catchStartCursorY_ = apdat_.save_.ints[5];
			ChangeState(STATE_CATCH);

			trackingFocus_ = false;
		}

		/// <summary>
		/// This sets up the same catch fields as StartCatch(MapChip) but does not change state. It
		/// sets isBuildTrack_, which the mode entry methods clear.
		/// </summary>
		public void StartCatch2(MapChip mc)
		{
			if (mc == null) {
				return;
			}
			if (apdat_.save_.ints[37] != mc.deck_) {
				ChangeDeck(mc.deck_);
			}
			focus_ = null;

			catchHuman_ = null;
			catchMapChip_ = mc;
			catchFrame_ = 0;
			catchStartCursorX_ = apdat_.save_.ints[4];
			catchStartCursorY_ = apdat_.save_.ints[5];

			trackingFocus_ = false;

			isBuildTrack_ = true;
		}

		public void DrawLayout(MapChip mc, int zlist, int x, int y, int seb, int frame)
		{
			DrawLayout(mc, zlist, x, y, seb, frame, 0, 0);
		}

		public void DrawLayout(MapChip mc, int zlist, int x, int y, int seb, int frame, int flag)
		{
			DrawLayout(mc, zlist, x, y, seb, frame, flag, 0);
		}

		/// <summary>
		/// Queues only sprite pairs whose second value is -9. The layer key packs map type, deck,
		/// row and column. Example: type 1, deck 2, row 13, column 7 gives 121307. A zlist of 0 or
		/// a null chip draws nothing.
		/// </summary>
		public void DrawLayout(MapChip mc, int zlist, int x, int y, int seb, int frame, int flag, int depthOffset)
		{
			if (mc == null || zlist == 0) return;

			int[][] sprites = apdat_.resGame_.seb[seb].GetSprites(frame);
			for (int ii = 0; ii < sprites.Length; ii += 2) {
				if (sprites[ii][1] != -9) continue;
				InsertGameObjectLayer(zlist, 4, mc.map_.type_ * 100000 + mc.deck_ * 10000 + mc.yi_ * 100 + mc.xi_,
					apdat_.GetSebDepth(mc, apdat_.resGame_.seb[seb], frame, ii) + depthOffset, seb, frame, x, y, flag, ii + 1);
			}
		}

		public void GuideRoomMode(InvestData invest)
		{
			GuideRoomMode(invest, false);
		}

		/// <summary>
		/// Guide type 0 holds an invest and type 1 holds a human; the other target field is
		/// cleared. Event 161 gets the player name and the character name joined by a tab unless
		/// skip is set.
		/// </summary>
		public void GuideRoomMode(InvestData invest, bool skip)
		{
			guideHuman_ = null;
			inviteInvest_ = invest;

			focus_ = null;
			catchHuman_ = null;
			trackingFocus_ = false;

			guideRoomType_ = 0;
			guideRoomText_ = GUIDE_ROOM_TEXT[guideRoomType_];
			guideRoomWait_ = 40;

			Character chara = apdat_.characters_[invest.inviteChara_];
			if (!skip) {
				apdat_.ExecEvent(161, apdat_.save_.strs[0] + "\t" + chara.name_, null);
			}
			// The popup lasts 60*60*8*60 = 1,728,000 units, so in practice it stays up until it is
			// replaced.
			apdat_.AddPopupMessage(0, guideRoomText_, DLGID_TESTLIMIT, 10, 60 * 60 * 8 * 60, 0);

			ChangeState(STATE_GUIDE_ROOM);
		}

		public void GuideRoomMode(Human humant)
		{
			GuideRoomMode(humant, false);
		}

		public void GuideRoomMode(Human human, bool skip)
		{
			Character chara = human.GetCharacter();

			guideHuman_ = human;
			inviteInvest_ = null;

			focus_ = null;
			catchHuman_ = null;
			trackingFocus_ = false;

			guideRoomType_ = 1;
			guideRoomText_ = GUIDE_ROOM_TEXT[guideRoomType_];
			guideRoomWait_ = 40;

			if (!skip) {
				apdat_.ExecEvent(161, apdat_.save_.strs[0] + "\t" + chara.name_, null);
			}
			apdat_.AddPopupMessage(0, guideRoomText_, DLGID_TESTLIMIT, 10, 60 * 60 * 8 * 60, 0);

			ChangeState(STATE_GUIDE_ROOM);
		}

		/// <summary>
		/// Switches the current deck and restarts the deck balloon timer. It goes to 0 when the
		/// timer was -1 or below 5, to 45 minus its value when 45 or more (50 becomes -5), and to 5
		/// otherwise. View info and the offscreen buffer are invalidated so the new deck is
		/// redrawn.
		/// </summary>
		public void ChangeDeck(int deck)
		{
			apdat_.save_.ints[37] = deck;
			if (deckBaloonTime_ == -1) {
				deckBaloonTime_ = 0;
			} else if (deckBaloonTime_ >= 45) {
				deckBaloonTime_ = 45 - deckBaloonTime_;
			} else if (deckBaloonTime_ < 5) {
				deckBaloonTime_ = 0;
			} else {
				deckBaloonTime_ = 5;
			}
			apdat_.maps_[0].invalidViewInfo_ = true;

			ResetOffscreen();
		}

		private MapChip GetCursorChip()
		{
			return GetChip(apdat_.save_.ints[4],
				apdat_.save_.ints[5]);
		}

		/// <summary>
		/// Converts screen coordinates into a cell for each deck from the current one down to the
		/// open deck, offsetting y by that deck's height. It returns the first in-range chip that
		/// is not model 109. Indoor chips on lower decks are skipped.
		/// </summary>
		private MapChip GetChip(int x, int y)
		{
			for (int no = apdat_.save_.ints[37]; no >= apdat_.maps_[0].GetOpenDeck(); no--) {
				Map map = apdat_.maps_[0];
				int fx = x;
				int fy = y + map.GetDeckHeight(no);
				int[] pt = map.GetCellLocation(fx, fy);
				if (!map.CheckDataRange(no, pt[0], pt[1])) continue;
				MapChip msh = map.deck_[no].mapchips_[pt[1]][pt[0]];
				if (msh == null) continue;
				if (msh.GetModelId() == 109) continue;
				if (no < apdat_.save_.ints[37] && msh.CheckIndoor()) continue;
				return msh;
			}
			return null;
		}

		/// <summary>
		/// Checks each building that is finished and has view flag 1024. Only its border cells are
		/// scanned, and any non-negative route cost to a neighbour counts as connected. Without
		/// one, the building shows balloon 6 for 40 ticks and the map's building list is updated.
		/// </summary>
		public void LostwayCheck()
		{
			Map fmap = apdat_.maps_[0];
			Building[] bs = fmap.GetMapChips(32768);
			for (int no = 0; no < bs.Length; no++) {
				Building b = bs[no];
				// 建設中
				if (b.IsConstructing()) continue;
				// 迷子モード
				if (!b.mapchip_.CheckView(1024)) continue;

				bool success = false;
				for (int y = 0; y < b.mapchips_.Length && !success; y++) {
					for (int x = 0; x < b.mapchips_[y].Length && !success; x++) {
						if (0 < y && y < b.mapchips_.Length - 1
							&& 0 < x && x < b.mapchips_[y].Length - 1)
						{
							continue;
						}
						MapChip chip = b.mapchips_[y][x];
						if (chip == null) continue;
						for (int no2 = 0; no2 < chip.neighborRouteCost_[0].Length; no2++) {
							int cost = chip.neighborRouteCost_[0][no2];
							// 接続済みコスト
							if (cost >= 0) {
								success = true;
								break;
							}
						} // for int(no2
					} // for(int x
				} // for(int y
				// 迷路の作り直し
				if (!success) {
					bs[no].fukidashiNo_ = 6;
					bs[no].fukidashiTimeMax_ = 40;
					bs[no].fukidashiTime_ = 0;
					bs[no].map_.UpdateBuildingList(bs[no]);
				}
			} // for(int no=0; no<bs.length; no++) {
		}


		public override int GetTouchValue(int type, int index)
		{
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			base.SetTouchValue(type, value);
		}

		/// <summary>
		/// Touches on component 17 drive the camera and return false. All other touches return
		/// true.
		/// </summary>
		public override bool OnTouchEvent(TouchEvent e)
		{
			if (e.component.id == 17) {
				OnTouchCamera(e.type, e.component.value, e);
				return false;
			}
			return true;
		}

	}
}
