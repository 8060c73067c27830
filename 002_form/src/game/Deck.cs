using java.util;

namespace game {
	// One floor of a map: a grid of chips [yi][xi] (null = no floor there) and its rectangles.
	public class Deck {
		public Map map_;
		public int deckNo_;
		public MapChip[][] mapchips_;
		// Buildable area; right and bottom are exclusive.
		public int lotLeft_, lotTop_, lotRight_, lotBottom_;
		// Area under the ship's roof; all four edges are inside it (the side walls stand at left - 1 and right + 1).
		public int indoorLeft_, indoorTop_, indoorRight_, indoorBottom_;
		// Last row that is built on this deck.
		public int expandPoint_;

		public Deck(Map map, int deckNo, int width, int height) {
			map_ = map;
			deckNo_ = deckNo;
			mapchips_ = new MapChip[height][];
			for (int i = 0; i < height; i++) {
				mapchips_[i] = new MapChip[width];
			}
			expandPoint_ = height - 1;
			indoorRight_ = indoorBottom_ = -1;
		}

		public bool CheckShipIndoor(int xi, int yi) {
			return indoorLeft_ <= xi && xi <= indoorRight_ && indoorTop_ <= yi && yi <= indoorBottom_;
		}

		// Same as CheckShipIndoor, with the walls around the indoor area counted in.
		public bool CheckShipIndoor2(int xi, int yi) {
			return indoorRight_ >= indoorLeft_ && indoorLeft_ - 1 <= xi && xi <= indoorRight_ + 1 && indoorTop_ - 1 <= yi && yi <= indoorBottom_ + 1;
		}

		// Grows the deck by num rows at the bottom of its lot; fill creates the empty chips of the new rows.
		public void Expand(int num, bool fill) {
			int bottom = System.Math.Min(lotBottom_ + num, mapchips_.Length);
			if (fill) {
				for (int y = lotBottom_; y < bottom; y++) {
					for (int x = lotLeft_; x < lotRight_; x++) {
						if (mapchips_[y][x] == null) {
							map_.NewChip(deckNo_, x, y);
						}
					}
				}
			}
			if (indoorBottom_ == lotBottom_ - 1 && indoorRight_ >= indoorLeft_) {
				indoorBottom_ = bottom - 1;
			}
			expandPoint_ += bottom - lotBottom_;
			lotBottom_ = bottom;
		}
	}
}
