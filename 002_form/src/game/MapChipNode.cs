namespace game {
	// A chip to walk to (a stairway or gangway), its route cost and a side argument (0 left, 1 right).
	public class MapChipNode {
		public MapChip mapchip_;
		public int cost_;
		public int arg_;

		public MapChipNode(MapChip mapchip, int cost, int arg) {
			mapchip_ = mapchip;
			cost_ = cost;
			arg_ = arg;
		}
	}
}
