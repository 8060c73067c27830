using java.util;
using main;
using data;

namespace game {
	// One cell of a deck. A building placed over it is shared by every cell of its footprint;
	// the under-stack holds the ground layers beneath (index 0 is the top, the ground shown).
	public class MapChip {
		public Map map_;
		public int deck_, xi_, yi_;
		public int drawX_, drawY_, depth_;
		public int viewFlag_;
		public bool inserted_;
		public int exchange_;
		public short groundModel_ = -1;
		public int groundFrame_;
		public Building building_;
		// [0] walking, [1] looser table; one cost per AppData.DIRECT1 direction, -1 = no link.
		public int[][] neighborRouteCost_;
		Vector underStack_ = new Vector();

		public MapChip(Map map) {
			map_ = map;
			neighborRouteCost_ = new int[2][];
			for (int i = 0; i < 2; i++) {
				neighborRouteCost_[i] = new int[4];
				for (int j = 0; j < 4; j++) {
					neighborRouteCost_[i][j] = -1;
				}
			}
		}

		public Building GetBuilding() {
			return building_;
		}

		// The building's model; where none stands, the ground's, else model 0 (the empty chip).
		public ChipModel GetModel() {
			return building_ != null ? building_.model_ : AppData.GetInstance().chipModels_[AppData.ClampMin(groundModel_, 0)];
		}

		// 0 is the empty chip.
		public int GetModelId() {
			return GetModel().id_;
		}

		public int GetModelType() {
			return GetModel().type_;
		}

		public string GetModelAndBuildingName() {
			ChipModel model = GetModel();
			if (building_ == null || building_.name_ == null || building_.name_.Length == 0) {
				return model.name_;
			}
			return model.name_ + " " + building_.name_;
		}

		public int GetFrame() {
			return building_ == null ? groundFrame_ : building_.frame_;
		}

		public void SetFrame(int frame) {
			if (building_ != null) {
				building_.SetFrame(frame);
			} else {
				groundFrame_ = frame;
			}
		}

		public bool Check(int flag) {
			return GetModel().Check(flag);
		}

		// The anchor (bottom-right) chip of the building here, or this chip.
		public MapChip GetParent() {
			return building_ == null || building_.mapchip_ == null ? this : building_.mapchip_;
		}

		public bool CheckChild() {
			return GetParent() != this;
		}

		public bool IsConstructing() {
			return building_ != null && building_.IsConstructing();
		}

		public int GetBuildFrame() {
			return IsConstructing() ? building_.GetBuildFrame() : 0;
		}

		public bool IsEmptyChip() {
			return GetModel().IsEmptyChip();
		}

		// Free ground that can be walked on and built over.
		public bool CheckSpace() {
			if (building_ == null) {
				return groundModel_ > 0;
			}
			return !IsConstructing() && building_.model_.CheckSpace(GetFrame());
		}

		public bool CheckIndoor() {
			return map_.type_ == 0 && map_.deck_[deck_].CheckShipIndoor(xi_, yi_);
		}

		public bool CheckOutdoor() {
			return !CheckIndoor();
		}

		public bool CheckView(int flag) {
			return (viewFlag_ & flag) != 0;
		}

		public int GetDestructCost() {
			return building_ == null ? GetModel().removal_ : building_.GetDestructCost();
		}

		public int[] GetCenter() {
			int[] c = AppData.GetInstance().GetCellCenter(xi_, yi_);
			return new int[] { c[0], c[1] };
		}

		// Depth for z-sorting of something standing at ground y (map-local, deck height added back).
		public int GetDepth(int localY) {
			int y = AppData.Clamp(localY + 500, 0, 2499);
			return map_.type_ * 1000000000 + deck_ * 50000000 + y * 10000 + xi_;
		}

		public int ScreenToLocalY(int y) {
			return y + map_.GetDeckHeight(deck_);
		}

		public int GetUnderStackSize() {
			return underStack_.Size();
		}

		// {model, frame}; editing it changes the stack (call UpdateGround after).
		public short[] GetUnderStack(int index) {
			return (short[]) underStack_.ElementAt(index);
		}

		// On a chip with nothing built or laid (a stairwell's open cell) the empty chip stays on
		// top of the layer; a load adds the saved layers as they were, the empty chip's among them.
		public void AddUnderStack(int model, int frame) {
			if (model < 0) {
				return;
			}
			if (building_ == null && underStack_.Size() == 0 && !map_.loading_) {
				underStack_.AddElement(new short[] { 0, 0 });
			}
			underStack_.AddElement(new short[] { (short) model, (short) frame });
			UpdateGround();
		}

		public void InsertUnderStack(int model, int frame, int index) {
			if (model <= 0) {
				return;
			}
			underStack_.InsertElementAt(new short[] { (short) model, (short) frame }, AppData.Clamp(index, 0, underStack_.Size()));
			UpdateGround();
		}

		public void RemoveUnderStack(int index) {
			underStack_.RemoveElementAt(index);
			UpdateGround();
		}

		public bool CheckEqualUnderStack(int model) {
			for (int i = 0; i < underStack_.Size(); i++) {
				if (GetUnderStack(i)[0] == model) {
					return true;
				}
			}
			return false;
		}

		public void ClearUnderStack() {
			underStack_.RemoveAllElements();
			UpdateGround();
		}

		public void UpdateGround() {
			if (underStack_.Size() == 0) {
				groundModel_ = -1;
				groundFrame_ = 0;
				return;
			}
			short[] top = GetUnderStack(0);
			groundModel_ = top[0];
			groundFrame_ = top[1];
		}

		// Called for each footprint cell when its building is finished; the buildings around it
		// work out their influence again.
		public void BuildEnd(bool skip) {
			UpdateGround();
			if (!map_.loading_) {
				UpdateAroundInfluence();
				if (!skip) {
					map_.invalidViewInfo_ = true;
				}
			}
		}

		// Called for each footprint cell when its building is removed; the ground stays, and the
		// buildings around it work out their influence again.
		public void DestructEnd() {
			building_ = null;
			UpdateGround();
			map_.invalidViewInfo_ = true;
			if (!map_.loading_) {
				UpdateAroundInfluence();
			}
		}

		// Joins the ground of the four neighbours to this one (roads and the like).
		public void MergeAround() {
			MapChip[][] chips = map_.deck_[deck_].mapchips_;
			for (int i = -1; i < AppData.DIRECT1.Length; i++) {
				int x = i < 0 ? xi_ : xi_ + AppData.DIRECT1[i][0];
				int y = i < 0 ? yi_ : yi_ + AppData.DIRECT1[i][1];
				if (!map_.CheckDataRange(deck_, x, y)) {
					continue;
				}
				MapChip chip = chips[y][x];
				if (chip.groundModel_ <= 0 || !AppData.GetInstance().chipModels_[chip.groundModel_].Check(64)) {
					continue;
				}
				int frame = map_.GetMergeFrame(deck_, x, y, chip.groundModel_);
				chip.groundFrame_ = frame == -1 ? 0 : frame;
				if (chip.GetUnderStackSize() > 0) {
					chip.GetUnderStack(0)[1] = (short) chip.groundFrame_;
				}
			}
			map_.invalidViewInfo_ = true;
		}

		// Queues the buildings around this chip for the influence update.
		public void UpdateAroundInfluence() {
			MapChip[][] chips = map_.deck_[deck_].mapchips_;
			int r = Building.AROUND_RANGE;
			for (int y = yi_ - r; y <= yi_ + r; y++) {
				for (int x = xi_ - r; x <= xi_ + r; x++) {
					if (!map_.CheckDataRange(deck_, x, y)) {
						continue;
					}
					Building b = chips[y][x].building_;
					if (b != null && !b.invalidAroundInfluence_) {
						b.invalidAroundInfluence_ = true;
						map_.invalidBuildings_.AddElement(b);
					}
				}
			}
		}
	}
}
