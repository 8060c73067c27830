using System;
using System.Collections.Generic;
using java.io;
using java.util;
using main;
using data;
using bririlin.unity.util;

namespace game {
	// A map (0 the ship, 1 a port): decks of chips, the buildings on them, the humans, and routes.
	// Map files (*.mab) are text; see Init.
	public class Map {
		public class RouteNode {
			public int x_, y_;
			public int cost_ = int.MaxValue;
			// bit 1: reached by the search
			public int flag_;
			// the node this one was reached from, -1 for the start or unreached nodes
			public int fromX_ = -1, fromY_ = -1;
		}

		public const int HUMAN_TYPES = 4;
		public const int MODEL_TYPES = 64;
		// construction ticks per footprint cell
		public const int BUILD_WAIT = 30;
		public const int STEP_COST = 10;
		// the floor model, laid as ground
		public const int FLOOR = 26;

		public int type_;
		public Deck[] deck_ = new Deck[0];
		public Vector buildings_ = new Vector();
		public Vector allHumans_ = new Vector();
		public Vector[] humans_;
		public Vector[] modelTable_;
		public Vector[] modelTypeTable_;
		public Vector invalidBuildings_ = new Vector();
		public Vector updateBuildings_ = new Vector();
		public bool loading_;
		public bool update_ = true;
		public bool invalidViewInfo_ = true;
		// {deck, xi, yi} of each gangway opening
		public int[][] gangWayLink_ = new int[0][];
		// gangway chips to lay (filled by AppData)
		public int[][] gangway_ = new int[0][];
		public int gangWayHeight_;
		// pier area {left, top, right, bottom} in cells, inclusive
		public int[] portRect_ = new int[4];
		public int[] offset_ = new int[2];
		public int viewX_, viewY_, viewW_, viewH_;
		// chips to draw, bucketed by 44x36 pixel cells of the view
		public Vector[][] bspList_ = new Vector[][] { new Vector[] { new Vector() } };
		public MapChip[] drawMapChips_ = new MapChip[0];
		public int drawMapChipCount_;

		int width_, height_, openDeck_, dummyDeckNum_;
		int[] deckHeight_ = new int[0];
		Dictionary<int, RouteNode[][]> routeCache_ = new Dictionary<int, RouteNode[][]>();
		Vector finalBuf_ = new Vector();

		public Map(int type) {
			type_ = type;
			humans_ = new Vector[HUMAN_TYPES];
			for (int i = 0; i < HUMAN_TYPES; i++) {
				humans_[i] = new Vector();
			}
			int models = AppData.GetInstance().chipModels_.Length;
			modelTable_ = new Vector[models];
			for (int i = 0; i < models; i++) {
				modelTable_[i] = new Vector();
			}
			modelTypeTable_ = new Vector[MODEL_TYPES];
			for (int i = 0; i < MODEL_TYPES; i++) {
				modelTypeTable_[i] = new Vector();
			}
		}

		// The map file: UTF-8 text, one statement a line, '#' starts a comment, words split by blanks.
		//   size W H            cells of every deck
		//   open D              the open deck;  dummy N: decks below N are not shown in the deck list
		//   chip C MODEL FRAME  grid character C builds MODEL (1x1) with FRAME (the floor, 26, as ground)
		//   ground C MODEL FRAME  grid character C is an empty chip with ground MODEL under it
		//   deck D HEIGHT       followed by H grid lines of W characters ('.' no chip, '_' empty chip)
		//   lot D L T R B       buildable rectangle (R, B exclusive); defaults to the chips' box
		//   indoor D L T R B    area under the roof (R, B inclusive; LoadGame walls it at L-1 and R+1, rows T..B)
		//   expand D ROW        last built row of the deck (default: lot bottom - 1)
		//   build MODEL D XI YI [FRAME]  a building whose bottom-right chip is XI YI
		//   link D XI YI        a gangway opening;  port L T R B   the pier area (inclusive)
		public void Init(byte[] data) {
			string[] lines = System.Text.Encoding.UTF8.GetString(data).Replace("\r", "").Split('\n');
			Dictionary<char, int[]> chips = new Dictionary<char, int[]>();
			List<string[]> later = new List<string[]>();
			List<int[]> links = new List<int[]>();
			List<string[]> grids = new List<string[]>();
			List<int> heights = new List<int>();
			for (int n = 0; n < lines.Length; n++) {
				string line = lines[n];
				int hash = line.IndexOf('#');
				if (hash >= 0) {
					line = line.Substring(0, hash);
				}
				string[] w = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				if (w.Length == 0) {
					continue;
				}
				switch (w[0]) {
				case "size":
					width_ = int.Parse(w[1]);
					height_ = int.Parse(w[2]);
					break;
				case "open":
					openDeck_ = int.Parse(w[1]);
					break;
				case "dummy":
					dummyDeckNum_ = int.Parse(w[1]);
					break;
				case "chip":
					chips[w[1][0]] = new int[] { int.Parse(w[2]), int.Parse(w[3]), 0 };
					break;
				case "ground":
					chips[w[1][0]] = new int[] { int.Parse(w[2]), int.Parse(w[3]), 1 };
					break;
				case "deck": {
					heights.Add(int.Parse(w[2]));
					string[] grid = new string[height_];
					for (int y = 0; y < height_; y++) {
						grid[y] = lines[++n].Replace("\t", "").Trim();
					}
					grids.Add(grid);
					break;
				}
				case "link":
					links.Add(new int[] { int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]) });
					break;
				case "port":
					portRect_ = new int[] { int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4]) };
					break;
				default:
					later.Add(w);
					break;
				}
			}

			loading_ = true;
			update_ = false;
			deckHeight_ = heights.ToArray();
			deck_ = new Deck[grids.Count];
			for (int d = 0; d < deck_.Length; d++) {
				Deck deck = deck_[d] = new Deck(this, d, width_, height_);
				int left = width_, top = height_, right = 0, bottom = 0;
				for (int y = 0; y < height_; y++) {
					string row = grids[d][y];
					for (int x = 0; x < width_ && x < row.Length; x++) {
						char c = row[x];
						if (c == '.') {
							continue;
						}
						MapChip chip = NewChip(d, x, y);
						left = Math.Min(left, x);
						top = Math.Min(top, y);
						right = Math.Max(right, x + 1);
						bottom = Math.Max(bottom, y + 1);
						int[] legend;
						if (chips.TryGetValue(c, out legend)) {
							if (legend[2] == 1) {
								chip.AddUnderStack(legend[0], legend[1]);
							} else {
								Build(legend[0], d, x, y, true, legend[1]);
							}
						}
					}
				}
				if (right == 0) {
					left = top = 0;
				}
				SetRect(deck, 0, new int[] { left, top, right, bottom });
				if (d < openDeck_) {
					SetRect(deck, 1, new int[] { left, top, right - 1, bottom - 1 });
				}
				deck.expandPoint_ = bottom - 1;
			}
			foreach (string[] w in later) {
				int[] v = new int[w.Length - 1];
				for (int i = 1; i < w.Length; i++) {
					v[i - 1] = int.Parse(w[i]);
				}
				switch (w[0]) {
				case "lot":
					SetRect(deck_[v[0]], 0, new int[] { v[1], v[2], v[3], v[4] });
					break;
				case "indoor":
					SetRect(deck_[v[0]], 1, new int[] { v[1], v[2], v[3], v[4] });
					break;
				case "expand":
					deck_[v[0]].expandPoint_ = v[1];
					break;
				case "build":
					Build(v[0], v[1], v[2], v[3], true, v.Length > 4 ? v[4] : -1);
					break;
				}
			}
			gangWayLink_ = links.ToArray();
			loading_ = false;
			update_ = true;
			UpdateNeighborChips();
			UpdateOffset();
			invalidViewInfo_ = true;
		}

		static void SetRect(Deck deck, int kind, int[] r) {
			if (kind == 0) {
				deck.lotLeft_ = r[0]; deck.lotTop_ = r[1]; deck.lotRight_ = r[2]; deck.lotBottom_ = r[3];
			} else {
				deck.indoorLeft_ = r[0]; deck.indoorTop_ = r[1]; deck.indoorRight_ = r[2]; deck.indoorBottom_ = r[3];
			}
		}

		internal MapChip NewChip(int deck, int xi, int yi) {
			MapChip chip = new MapChip(this);
			chip.deck_ = deck;
			chip.xi_ = xi;
			chip.yi_ = yi;
			deck_[deck].mapchips_[yi][xi] = chip;
			return chip;
		}

		public int GetWidthNum() {
			return width_;
		}

		public int GetHeightNum() {
			return height_;
		}

		public int GetOpenDeck() {
			return openDeck_;
		}

		public int GetDummyDeckNum() {
			return dummyDeckNum_;
		}

		public int GetDeckHeight(int deck) {
			return deck < 0 || deckHeight_.Length == 0 ? 0 : deckHeight_[Math.Min(deck, deckHeight_.Length - 1)];
		}

		public int GetGangwayHeight() {
			return gangWayHeight_;
		}

		public int[] GetOffset() {
			return offset_;
		}

		// The port is placed so that its gangway top meets the ship's first gangway opening.
		public void UpdateOffset() {
			Map ship = AppData.GetInstance().maps_[0];
			if (type_ == 0 || ship == null || ship.gangWayLink_.Length == 0 || gangWayLink_.Length == 0) {
				return;
			}
			AppData apdat = AppData.GetInstance();
			int[] s = ship.gangWayLink_[0];
			int[] p = gangWayLink_[0];
			int sx = apdat.GetIsometricX(s[1], s[2]), sy = apdat.GetIsometricY(s[1], s[2]);
			int py = p[2] + gangWayHeight_ * 2 + 1;
			offset_[0] = ship.offset_[0] + sx - apdat.GetIsometricX(p[1], py);
			offset_[1] = ship.offset_[1] + sy - apdat.GetIsometricY(p[1], py);
		}

		public bool CheckDataRange(int deck, int xi, int yi) {
			return 0 <= deck && deck < deck_.Length && 0 <= yi && yi < height_ && 0 <= xi && xi < width_
				&& deck_[deck].mapchips_[yi][xi] != null;
		}

		public bool CheckLot(int deck, int xi, int yi) {
			if (deck < 0 || deck >= deck_.Length) {
				return false;
			}
			Deck d = deck_[deck];
			return d.lotLeft_ <= xi && xi < d.lotRight_ && d.lotTop_ <= yi && yi < d.lotBottom_ && yi <= d.expandPoint_;
		}

		// null above the top deck, where the helicopter flies (ArriveQueue starts it on deck 14).
		public MapChip[][] GetDeckMapChips(int deck) {
			return deck < deck_.Length ? deck_[deck].mapchips_ : null;
		}

		// {xi, yi} of the cell holding the map-local ground point (x, y).
		public int[] GetCellLocation(int x, int y) {
			double tx = x + 2.0 * y;
			double ty = y - x / 2.0;
			return new int[] { (int) Math.Floor((tx - 22) / 44), (int) Math.Floor((ty + 11) / 22) };
		}

		public MapChip GetMapChip(int deck, float x, float y) {
			return GetMapChip(deck, x, y, false);
		}

		// parent: return the bottom-right chip of the building there.
		public MapChip GetMapChip(int deck, float x, float y, bool parent) {
			int[] cell = GetCellLocation((int) x, (int) y);
			if (!CheckDataRange(deck, cell[0], cell[1])) {
				return null;
			}
			MapChip chip = deck_[deck].mapchips_[cell[1]][cell[0]];
			return parent ? chip.GetParent() : chip;
		}

		public MapChip Build(int modelId, int deck, int xi, int yi, bool canMove) {
			return Build(modelId, deck, xi, yi, canMove, -1, false);
		}

		public MapChip Build(int modelId, int deck, int xi, int yi, bool canMove, int frame) {
			return Build(modelId, deck, xi, yi, canMove, frame, false);
		}

		// Places model modelId with its bottom-right chip at (xi, yi). canMove: finished at once and
		// walkable now; otherwise it is put under construction. Model 0 only makes the chip.
		public MapChip Build(int modelId, int deck, int xi, int yi, bool canMove, int frame, bool ignoreStairway) {
			MapChip anchor = deck_[deck].mapchips_[yi][xi];
			if (anchor == null) {
				anchor = NewChip(deck, xi, yi);
			}
			ChipModel model = modelId <= 0 ? null : AppData.GetInstance().chipModels_[modelId];
			if (model == null) {
				return anchor;
			}
			// The floor is the chip's ground; laid over a stairwell's open cell, it takes the empty chip's place.
			if (modelId == FLOOR) {
				if (anchor.groundModel_ == 0) {
					anchor.RemoveUnderStack(0);
				}
				if (!anchor.CheckEqualUnderStack(modelId)) {
					anchor.InsertUnderStack(modelId, AppData.ClampMin(frame, 0), 0);
				}
				UpdateNeighborArea(deck, xi - 1, yi - 1, xi + 1, yi + 1);
				ClearCache();
				invalidViewInfo_ = true;
				return anchor;
			}
			int w = model.sizeWidth_, h = model.sizeHeight_;
			MapChip[][] cells = new MapChip[h][];
			for (int i = 0; i < h; i++) {
				cells[i] = new MapChip[w];
				for (int j = 0; j < w; j++) {
					int x = xi - (w - 1) + j, y = yi - (h - 1) + i;
					MapChip chip = deck_[deck].mapchips_[y][x];
					if (chip == null) {
						chip = NewChip(deck, x, y);
					} else if (chip.building_ != null) {
						Destruct(chip);
					}
					cells[i][j] = chip;
				}
			}
			Building building = new Building(this, deck, xi, yi);
			building.mapchips_ = cells;
			for (int i = 0; i < h; i++) {
				for (int j = 0; j < w; j++) {
					cells[i][j].building_ = building;
				}
			}
			building.mapchip_ = anchor;
			AddBuilding(building, model);
			building.SetModelId(model.id_, frame < 0 ? AppData.ClampMin(model.frame_, 0) : frame);
			if (canMove) {
				building.BuildEnd(true, ignoreStairway);
			} else {
				building.buildMaxWait_ = building.buildWait_ = BUILD_WAIT * w * h;
				UpdateBuildingList(building);
			}
			UpdateNeighborArea(deck, xi - w, yi - h, xi + 1, yi + 1);
			ClearCache();
			invalidViewInfo_ = true;
			return anchor;
		}

		// Lists the building in buildings_ and the tables of its model and model type.
		void AddBuilding(Building building, ChipModel model) {
			buildings_.AddElement(building);
			modelTable_[model.id_].AddElement(building);
			if (0 <= model.type_ && model.type_ < MODEL_TYPES) {
				modelTypeTable_[model.type_].AddElement(building);
			}
		}

		public void Destruct(MapChip chip) {
			Destruct(chip, false);
		}

		// Removes the building on chip; effect shows the smoke of the removal.
		public void Destruct(MapChip chip, bool effect) {
			Building building = chip.GetBuilding();
			if (building == null) {
				// the ground shown is removed; the one beneath shows, on the ship at least its floor
				if (chip.GetUnderStackSize() > 0) {
					chip.RemoveUnderStack(0);
					if (type_ == 0 && chip.GetUnderStackSize() == 0) {
						chip.InsertUnderStack(FLOOR, 0, 0);
					}
					UpdateNeighborArea(chip.deck_, chip.xi_ - 1, chip.yi_ - 1, chip.xi_ + 1, chip.yi_ + 1);
					ClearCache();
					invalidViewInfo_ = true;
				}
				return;
			}
			MapChip parent = chip.GetParent();
			if (effect) {
				AppData.GetInstance().destructSmokes_.AddElement(new int[] { parent.drawX_, parent.drawY_, 0 });
			}
			ChipModel model = building.model_;
			int deck = parent.deck_, xi = parent.xi_, yi = parent.yi_;
			int w = model == null ? 1 : model.sizeWidth_, h = model == null ? 1 : model.sizeHeight_;
			building.DestructEnd();
			buildings_.RemoveElement(building);
			updateBuildings_.RemoveElement(building);
			invalidBuildings_.RemoveElement(building);
			if (model != null) {
				modelTable_[model.id_].RemoveElement(building);
				if (0 <= model.type_ && model.type_ < MODEL_TYPES) {
					modelTypeTable_[model.type_].RemoveElement(building);
				}
			}
			UpdateNeighborArea(deck, xi - w, yi - h, xi + 1, yi + 1);
			ClearCache();
			invalidViewInfo_ = true;
		}

		// After a change of chips: routes and the view are refreshed.
		public void ChangeMapChip() {
			UpdateNeighborChips();
			invalidViewInfo_ = true;
		}

		public void ClearCache() {
			routeCache_.Clear();
		}

		public void UpdateBuildingList(Building building) {
			bool listed = updateBuildings_.IndexOf(building) != -1;
			if (building.IsUpdatePossible()) {
				if (!listed) {
					updateBuildings_.AddElement(building);
				}
			} else if (listed) {
				updateBuildings_.RemoveElement(building);
			}
		}

		public void UpdateLinkBuildings() {
			for (int i = 0; i < buildings_.Size(); i++) {
				((Building) buildings_.ElementAt(i)).invalidLinkInfo_ = true;
			}
		}

		public Building[] GetTypeMapChips(int type) {
			return ToArray(modelTypeTable_[type]);
		}

		// Buildings whose model has the flag.
		public Building[] GetMapChips(int flag) {
			Vector v = new Vector();
			for (int i = 0; i < buildings_.Size(); i++) {
				Building b = (Building) buildings_.ElementAt(i);
				if (b.model_ != null && b.model_.Check(flag)) {
					v.AddElement(b);
				}
			}
			return ToArray(v);
		}

		static Building[] ToArray(Vector v) {
			Building[] a = new Building[v.Size()];
			for (int i = 0; i < a.Length; i++) {
				a[i] = (Building) v.ElementAt(i);
			}
			return a;
		}

		public Building GetGangway(int modelId, int gangwayType) {
			Vector v = modelTable_[modelId];
			for (int i = 0; i < v.Size(); i++) {
				Building b = (Building) v.ElementAt(i);
				if (b.gangwayType_ == gangwayType) {
					return b;
				}
			}
			return null;
		}

		public MapChip GetGangwayChip(int modelId, int gangwayType) {
			Building b = GetGangway(modelId, gangwayType);
			return b == null ? null : b.mapchip_;
		}

		// The first worker of the given work type.
		public Human GetWorker(int workType) {
			Vector v = humans_[0];
			for (int i = 0; i < v.Size(); i++) {
				Human h = (Human) v.ElementAt(i);
				if (h.workType_ == workType) {
					return h;
				}
			}
			return null;
		}

		// Frame of a joined ground: bit 1 up, 2 right, 4 down, 8 left neighbour of the same family; -1 alone.
		public int GetMergeFrame(int deck, int xi, int yi, short groundModel) {
			ChipModel[] models = AppData.GetInstance().chipModels_;
			int family = groundModel > 0 && models[groundModel].jointMapChip_ != -1 ? models[groundModel].jointMapChip_ : groundModel;
			int frame = 0;
			for (int i = 0; i < AppData.DIRECT1.Length; i++) {
				int x = xi + AppData.DIRECT1[i][0], y = yi + AppData.DIRECT1[i][1];
				if (!CheckDataRange(deck, x, y)) {
					continue;
				}
				short g = deck_[deck].mapchips_[y][x].groundModel_;
				if (g > 0 && (g == groundModel || g == family || models[g].jointMapChip_ == family)) {
					frame |= 1 << i;
				}
			}
			return frame == 0 ? -1 : frame;
		}

		// ---- routes ----

		bool Walkable(MapChip chip) {
			return chip != null && chip.CheckSpace();
		}

		public void UpdateNeighborChips() {
			for (int d = 0; d < deck_.Length; d++) {
				UpdateNeighborChips(d);
			}
		}

		public void UpdateNeighborChips(int deck) {
			UpdateNeighborArea(deck, 0, 0, width_, height_);
			ClearCache();
		}

		// Route costs of the chips in [x0, x1) x [y0, y1), widened by one cell.
		void UpdateNeighborArea(int deck, int x0, int y0, int x1, int y1) {
			MapChip[][] chips = deck_[deck].mapchips_;
			for (int y = Math.Max(y0 - 1, 0); y < Math.Min(y1 + 1, height_); y++) {
				for (int x = Math.Max(x0 - 1, 0); x < Math.Min(x1 + 1, width_); x++) {
					MapChip chip = chips[y][x];
					if (chip == null) {
						continue;
					}
					for (int i = 0; i < AppData.DIRECT1.Length && i < 4; i++) {
						int nx = x + AppData.DIRECT1[i][0], ny = y + AppData.DIRECT1[i][1];
						MapChip n = CheckDataRange(deck, nx, ny) ? chips[ny][nx] : null;
						bool walk = Walkable(n);
						// table 0: step onto walkable ground; table 1 also onto sites under construction
						chip.neighborRouteCost_[0][i] = walk ? STEP_COST : -1;
						chip.neighborRouteCost_[1][i] = walk || (n != null && n.IsConstructing()) ? STEP_COST : -1;
					}
				}
			}
		}

		RouteNode[][] NewRouteNodes() {
			RouteNode[][] nodes = new RouteNode[height_][];
			for (int y = 0; y < height_; y++) {
				nodes[y] = new RouteNode[width_];
				for (int x = 0; x < width_; x++) {
					RouteNode n = nodes[y][x] = new RouteNode();
					n.x_ = x;
					n.y_ = y;
				}
			}
			return nodes;
		}

		// Dijkstra from (xi, yi) over walkable chips. maxCost < 0: no limit. goal: stop when reached.
		RouteNode[][] Search(RouteNode[][] nodes, int deck, int xi, int yi, int maxCost, int gx, int gy, int dir) {
			PriorityQueue<RouteNode, int> open = new PriorityQueue<RouteNode, int>();
			MapChip[][] chips = deck_[deck].mapchips_;
			RouteNode start = nodes[yi][xi];
			start.cost_ = 0;
			start.flag_ = 1;
			open.Enqueue(start, 0);
			RouteNode node;
			int cost;
			while (open.TryDequeue(out node, out cost)) {
				if (cost > node.cost_) {
					continue;
				}
				if (gx >= 0 && Math.Abs(node.x_ - gx) + Math.Abs(node.y_ - gy) <= 1) {
					break;
				}
				MapChip chip = chips[node.y_][node.x_];
				if (chip == null || (maxCost >= 0 && node.cost_ >= maxCost)) {
					continue;
				}
				for (int i = 0; i < AppData.DIRECT1.Length && i < 4; i++) {
					int step = chip.neighborRouteCost_[0][i];
					if (step < 0) {
						continue;
					}
					// turning back on the first step costs a little more
					if (node == start && dir >= 0 && i == (dir + 2) % 4) {
						step += STEP_COST / 2;
					}
					RouteNode next = nodes[node.y_ + AppData.DIRECT1[i][1]][node.x_ + AppData.DIRECT1[i][0]];
					if (node.cost_ + step < next.cost_) {
						next.cost_ = node.cost_ + step;
						next.flag_ = 1;
						next.fromX_ = node.x_;
						next.fromY_ = node.y_;
						open.Enqueue(next, next.cost_);
					}
				}
			}
			return nodes;
		}

		public RouteNode[][] GetRouteMapDFS(int deck, int xi, int yi) {
			int key = (deck * 1024 + yi) * 1024 + xi;
			RouteNode[][] nodes;
			if (!routeCache_.TryGetValue(key, out nodes)) {
				nodes = Search(NewRouteNodes(), deck, xi, yi, -1, -1, -1, -1);
				routeCache_[key] = nodes;
			}
			return nodes;
		}

		// Route map from (xi, yi) up to maxDist steps; nodes is a buffer to reuse (or null).
		public RouteNode[][] GetRouteMapDFS(int deck, int xi, int yi, int maxDist, RouteNode[][] nodes) {
			if (nodes == null) {
				nodes = NewRouteNodes();
			} else {
				for (int y = 0; y < nodes.Length; y++) {
					for (int x = 0; x < nodes[y].Length; x++) {
						RouteNode n = nodes[y][x];
						n.cost_ = int.MaxValue;
						n.flag_ = 0;
						n.fromX_ = n.fromY_ = -1;
					}
				}
			}
			return Search(nodes, deck, xi, yi, maxDist * STEP_COST, -1, -1, -1);
		}

		// Route map from the start toward the goal, facing dir; toGoal stops the search at the goal.
		public RouteNode[][] GetRouteMap(int deck, int sx, int sy, int gx, int gy, int dir, bool toGoal) {
			return Search(NewRouteNodes(), deck, sx, sy, -1, toGoal ? gx : -1, gy, dir);
		}

		// Route cost from a route map to the footprint of chip's building, -1 if unreachable.
		static int ReachCost(RouteNode[][] nodes, MapChip chip) {
			int best = -1;
			Building b = chip.GetBuilding();
			MapChip[][] cells = b == null ? new MapChip[][] { new MapChip[] { chip } } : b.mapchips_;
			for (int i = 0; i < cells.Length; i++) {
				for (int j = 0; j < cells[i].Length; j++) {
					MapChip c = cells[i][j];
					for (int k = 0; k < AppData.DIRECT1.Length && k < 4; k++) {
						if (c.neighborRouteCost_[0][k] < 0) {
							continue;
						}
						RouteNode n = nodes[c.yi_ + AppData.DIRECT1[k][1]][c.xi_ + AppData.DIRECT1[k][0]];
						if ((n.flag_ & 1) != 0 && (best == -1 || n.cost_ + c.neighborRouteCost_[0][k] < best)) {
							best = n.cost_ + c.neighborRouteCost_[0][k];
						}
					}
				}
			}
			return best;
		}

		// Stairways (or gangways) on cur's deck that lead toward tgt, with their route cost.
		public Vector GetLinkStairways(MapChip cur, MapChip tgt) {
			Vector result = new Vector();
			int deck = cur.deck_;
			int tgtDeck = tgt.deck_;
			bool otherMap = tgt.map_ != this;
			if (otherMap) {
				Building gate = GetGangway(type_ == 0 ? 123 : 137, type_ == 0 ? 0 : 1);
				if (gate == null) {
					Vector gates = modelTable_[type_ == 0 ? 123 : 137];
					gate = gates.Size() > 0 ? (Building) gates.FirstElement() : null;
				}
				if (gate == null) {
					return result;
				}
				tgtDeck = gate.mapchip_.deck_;
			}
			RouteNode[][] nodes = GetRouteMapDFS(deck, cur.xi_, cur.yi_);
			if (otherMap && tgtDeck == deck) {
				int[] ids = { type_ == 0 ? 123 : 137 };
				AddLinks(result, nodes, ids, deck, 0);
				return result;
			}
			if (tgtDeck > deck) {
				AddLinks(result, nodes, new int[] { 116, 117 }, deck, 1);
			} else if (tgtDeck < deck) {
				AddLinks(result, nodes, new int[] { 1 }, deck, -1);
			}
			return result;
		}

		void AddLinks(Vector result, RouteNode[][] nodes, int[] ids, int deck, int up) {
			for (int m = 0; m < ids.Length; m++) {
				Vector v = modelTable_[ids[m]];
				for (int i = 0; i < v.Size(); i++) {
					Building b = (Building) v.ElementAt(i);
					if (b.IsConstructing() || b.mapchip_.deck_ != deck) {
						continue;
					}
					int cost = ReachCost(nodes, b.mapchip_);
					if (cost < 0) {
						continue;
					}
					int arg = 0;
					if (up > 0) {
						// step off to the left of the top row if there is ground there, else to the right
						MapChip top = b.mapchips_[0][0];
						arg = CheckDataRange(deck + 1, top.xi_ - 1, top.yi_) && Walkable(deck_[deck + 1].mapchips_[top.yi_][top.xi_ - 1]) ? 0 : 1;
					}
					result.AddElement(new MapChipNode(b.mapchip_, cost, arg));
				}
			}
		}

		// {x, y, width}: the row of this deck under the front edge of the deck above, to climb up by.
		public int[] GetClimbUpWall(int deck) {
			if (deck + 1 >= deck_.Length) {
				return null;
			}
			Deck upper = deck_[deck + 1];
			return WallSpan(deck, upper.lotBottom_, upper.lotLeft_, upper.lotRight_, deck);
		}

		// {x, y, width}: the front row of this deck, to climb down to the deck below.
		public int[] GetClimbDownWall(int deck) {
			if (deck <= 0 || deck >= deck_.Length) {
				return null;
			}
			Deck d = deck_[deck];
			return WallSpan(deck, d.lotBottom_ - 1, d.lotLeft_, d.lotRight_, deck - 1);
		}

		// Longest run of cells in row y that exist on deck and on other.
		int[] WallSpan(int deck, int y, int left, int right, int other) {
			int[] best = null;
			int start = -1;
			for (int x = left; x <= right; x++) {
				bool ok = x < right && CheckDataRange(deck, x, y) && CheckDataRange(other, x, y);
				if (ok && start < 0) {
					start = x;
				} else if (!ok && start >= 0) {
					if (best == null || x - start > best[2]) {
						best = new int[] { start, y, x - start };
					}
					start = -1;
				}
			}
			return best;
		}

		// ---- deck growth ----

		// Adds a deck on top over the chips of the top one, floored up to its expandPoint_ as
		// AppData.LoadGame floors a last deck: the first commit's code expects a deck's chips to be
		// there (a stairway lays its stairwell on the deck above).
		public void ExtendDeck() {
			int n = deck_.Length;
			Deck[] decks = new Deck[n + 1];
			Array.Copy(deck_, decks, n);
			Deck top = deck_[n - 1];
			Deck deck = decks[n] = new Deck(this, n, width_, height_);
			SetRect(deck, 0, new int[] { top.lotLeft_, top.lotTop_, top.lotRight_, top.lotBottom_ });
			SetRect(deck, 1, new int[] { top.indoorLeft_, top.indoorTop_, top.indoorRight_, top.indoorBottom_ });
			deck.expandPoint_ = top.expandPoint_;
			deck_ = decks;
			int[] heights = new int[n + 1];
			Array.Copy(deckHeight_, heights, n);
			heights[n] = deckHeight_[n - 1] + (n > 1 ? deckHeight_[n - 1] - deckHeight_[n - 2] : 44);
			deckHeight_ = heights;
			for (int y = 0; y < height_; y++) {
				for (int x = 0; x < width_; x++) {
					if (top.mapchips_[y][x] != null) {
						Build(y <= deck.expandPoint_ ? FLOOR : 0, n, x, y, true);
					}
				}
			}
		}

		// Rebuilds what depends on the deck shapes after ExtendDeck/Expand.
		public void Setup() {
			UpdateNeighborChips();
			UpdateLinkBuildings();
			UpdateOffset();
			invalidViewInfo_ = true;
		}

		// ---- view ----

		// Draw positions, depths and view flags of the chips, and the view rectangle.
		public void UpdateViewMapChip() {
			AppData apdat = AppData.GetInstance();
			int current = type_ == 0 ? apdat.save_.ints[37] : deck_.Length - 1;
			bool night = apdat.CheckNightTime();
			int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
			List<MapChip> list = new List<MapChip>();
			for (int d = 0; d < deck_.Length; d++) {
				MapChip[][] chips = deck_[d].mapchips_;
				for (int y = 0; y < height_; y++) {
					for (int x = 0; x < width_; x++) {
						MapChip chip = chips[y][x];
						if (chip == null) {
							continue;
						}
						chip.drawX_ = apdat.GetIsometricX(x, y);
						chip.drawY_ = apdat.GetIsometricY(x, y) - GetDeckHeight(d);
						chip.depth_ = chip.GetDepth(chip.ScreenToLocalY(chip.drawY_) + 11);
						int flag = 0;
						if (chip.groundModel_ > 0) {
							flag |= 16;
						}
						if (chip.building_ != null) {
							flag |= chip.building_.IsUpdatePossible() ? 2 : 4;
						} else {
							// edges of an empty chip: up, left, down, right without a neighbour
							if (!CheckDataRange(d, x, y - 1)) flag |= 256;
							if (!CheckDataRange(d, x - 1, y)) flag |= 32;
							if (!CheckDataRange(d, x, y + 1)) flag |= 128;
							if (!CheckDataRange(d, x + 1, y)) flag |= 64;
						}
						if (chip.CheckOutdoor()) {
							flag |= 512;
						}
						if (d <= current) {
							flag |= 1024;
							list.Add(chip);
							minX = Math.Min(minX, chip.drawX_);
							minY = Math.Min(minY, chip.drawY_);
							maxX = Math.Max(maxX, chip.drawX_);
							maxY = Math.Max(maxY, chip.drawY_);
						}
						chip.viewFlag_ = flag;
					}
				}
			}
			if (list.Count == 0) {
				minX = minY = maxX = maxY = 0;
			}
			viewX_ = minX - 44;
			viewY_ = minY - 132;
			viewW_ = maxX - minX + 132;
			viewH_ = maxY - minY + 176;
			drawMapChips_ = list.ToArray();
			drawMapChipCount_ = drawMapChips_.Length;
			invalidViewInfo_ = false;
			// the game screen's statics show these chips: drawn again (a continue has no other cause)
			apdat.frmGame_.ResetOffscreen();
		}

		// Buckets of 44x36 pixels over the view; a chip is listed in every bucket its image may touch.
		public void CreateBspList() {
			int cols = viewW_ / 44 + 1, rows = viewH_ / 36 + 1;
			bspList_ = new Vector[rows][];
			for (int r = 0; r < rows; r++) {
				bspList_[r] = new Vector[cols];
				for (int c = 0; c < cols; c++) {
					bspList_[r][c] = new Vector();
				}
			}
			for (int i = 0; i < drawMapChipCount_; i++) {
				MapChip chip = drawMapChips_[i];
				int w = 1, h = 1;
				ChipModel model = chip.GetModel();
				if (model != null && !chip.CheckChild()) {
					w = model.sizeWidth_;
					h = model.sizeHeight_;
				}
				int x0 = (chip.drawX_ - viewX_ - 22 * h) / 44, x1 = (chip.drawX_ - viewX_ + 44 + 22 * w) / 44;
				int y0 = (chip.drawY_ - viewY_ - 88 - 11 * (w + h)) / 36, y1 = (chip.drawY_ - viewY_ + 22) / 36;
				for (int r = Math.Max(y0, 0); r <= Math.Min(y1, rows - 1); r++) {
					for (int c = Math.Max(x0, 0); c <= Math.Min(x1, cols - 1); c++) {
						bspList_[r][c].AddElement(chip);
					}
				}
			}
		}

		// ---- save (bin 2) ----

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, width_);
			StreamUtil.WriteInt(os, height_);
			StreamUtil.WriteByte(os, (sbyte) deck_.Length);
			StreamUtil.WriteByte(os, (sbyte) openDeck_);
			StreamUtil.WriteByte(os, (sbyte) dummyDeckNum_);
			StreamUtil.WriteInt(os, gangWayHeight_);
			for (int d = 0; d < deck_.Length; d++) {
				Deck deck = deck_[d];
				int[] v = { deckHeight_[d], deck.lotLeft_, deck.lotTop_, deck.lotRight_, deck.lotBottom_,
					deck.indoorLeft_, deck.indoorTop_, deck.indoorRight_, deck.indoorBottom_, deck.expandPoint_ };
				for (int i = 0; i < v.Length; i++) {
					StreamUtil.WriteInt(os, v[i]);
				}
				for (int y = 0; y < height_; y++) {
					for (int x = 0; x < width_; x++) {
						MapChip chip = deck.mapchips_[y][x];
						StreamUtil.WriteBoolean(os, chip != null);
						if (chip == null) {
							continue;
						}
						StreamUtil.WriteInt(os, chip.exchange_);
						StreamUtil.WriteByte(os, (sbyte) chip.GetUnderStackSize());
						for (int i = 0; i < chip.GetUnderStackSize(); i++) {
							StreamUtil.WriteShort(os, chip.GetUnderStack(i)[0]);
							StreamUtil.WriteShort(os, chip.GetUnderStack(i)[1]);
						}
					}
				}
			}
			WriteInts(os, portRect_);
			WriteInts(os, offset_);
			StreamUtil.WriteInt(os, gangWayLink_.Length);
			for (int i = 0; i < gangWayLink_.Length; i++) {
				WriteInts(os, gangWayLink_[i]);
			}
			StreamUtil.WriteInt(os, gangway_.Length);
			for (int i = 0; i < gangway_.Length; i++) {
				WriteInts(os, gangway_[i]);
			}
			StreamUtil.WriteInt(os, buildings_.Size());
			for (int i = 0; i < buildings_.Size(); i++) {
				((Building) buildings_.ElementAt(i)).Serialize(os);
			}
		}

		static void WriteInts(OutputStream os, int[] v) {
			StreamUtil.WriteInt(os, v.Length);
			for (int i = 0; i < v.Length; i++) {
				StreamUtil.WriteInt(os, v[i]);
			}
		}

		static int[] ReadInts(InputStream stream) {
			int[] v = new int[StreamUtil.ReadInt(stream)];
			for (int i = 0; i < v.Length; i++) {
				v[i] = StreamUtil.ReadInt(stream);
			}
			return v;
		}

		// Humans are restored by AppData; residents of buildings are resolved in DeserializeFinal.
		public void Deserialize(InputStream stream) {
			loading_ = true;
			width_ = StreamUtil.ReadInt(stream);
			height_ = StreamUtil.ReadInt(stream);
			deck_ = new Deck[StreamUtil.ReadByte(stream)];
			openDeck_ = StreamUtil.ReadByte(stream);
			dummyDeckNum_ = StreamUtil.ReadByte(stream);
			gangWayHeight_ = StreamUtil.ReadInt(stream);
			deckHeight_ = new int[deck_.Length];
			for (int d = 0; d < deck_.Length; d++) {
				Deck deck = deck_[d] = new Deck(this, d, width_, height_);
				deckHeight_[d] = StreamUtil.ReadInt(stream);
				int[] v = new int[9];
				for (int i = 0; i < v.Length; i++) {
					v[i] = StreamUtil.ReadInt(stream);
				}
				SetRect(deck, 0, new int[] { v[0], v[1], v[2], v[3] });
				SetRect(deck, 1, new int[] { v[4], v[5], v[6], v[7] });
				deck.expandPoint_ = v[8];
				for (int y = 0; y < height_; y++) {
					for (int x = 0; x < width_; x++) {
						if (!StreamUtil.ReadBoolean(stream)) {
							continue;
						}
						MapChip chip = NewChip(d, x, y);
						chip.exchange_ = StreamUtil.ReadInt(stream);
						int n = StreamUtil.ReadByte(stream);
						for (int i = 0; i < n; i++) {
							int model = StreamUtil.ReadShort(stream);
							chip.AddUnderStack(model, StreamUtil.ReadShort(stream));
						}
					}
				}
			}
			portRect_ = ReadInts(stream);
			offset_ = ReadInts(stream);
			gangWayLink_ = new int[StreamUtil.ReadInt(stream)][];
			for (int i = 0; i < gangWayLink_.Length; i++) {
				gangWayLink_[i] = ReadInts(stream);
			}
			gangway_ = new int[StreamUtil.ReadInt(stream)][];
			for (int i = 0; i < gangway_.Length; i++) {
				gangway_[i] = ReadInts(stream);
			}
			finalBuf_ = new Vector();
			int num = StreamUtil.ReadInt(stream);
			for (int i = 0; i < num; i++) {
				Building building = new Building(this);
				building.Deserialize(stream, finalBuf_);
				AddBuilding(building, building.model_);
				// influence (attraction, bonus, affinity) isn't saved: it is worked out again
				building.invalidAroundInfluence_ = true;
				invalidBuildings_.AddElement(building);
				if (!building.IsConstructing()) {
					building.nodeArgs_ = building.nodeArgs_.Length > 0 ? building.nodeArgs_ : JTool.MakeArray<int[][]>(new int[] { building.model_.nodes_.Length, 0 });
				}
				UpdateBuildingList(building);
			}
			loading_ = false;
			UpdateNeighborChips();
			invalidViewInfo_ = true;
		}

		public void DeserializeFinal() {
			for (int i = 0; i < buildings_.Size(); i++) {
				((Building) buildings_.ElementAt(i)).DeserializeFinal(finalBuf_);
			}
			UpdateLinkBuildings();
		}

		// Drops the map: its buildings and humans are let go.
		public void Dispose() {
			for (int i = 0; i < allHumans_.Size(); i++) {
				Human h = (Human) allHumans_.ElementAt(i);
				AppData.GetInstance().allHumans_.RemoveElement(h);
			}
			allHumans_.RemoveAllElements();
			for (int i = 0; i < humans_.Length; i++) {
				humans_[i].RemoveAllElements();
			}
			buildings_.RemoveAllElements();
			updateBuildings_.RemoveAllElements();
			invalidBuildings_.RemoveAllElements();
			for (int i = 0; i < modelTable_.Length; i++) {
				modelTable_[i].RemoveAllElements();
			}
			for (int i = 0; i < modelTypeTable_.Length; i++) {
				modelTypeTable_[i].RemoveAllElements();
			}
			ClearCache();
			deck_ = new Deck[0];
			drawMapChips_ = new MapChip[0];
			drawMapChipCount_ = 0;
		}
	}
}
