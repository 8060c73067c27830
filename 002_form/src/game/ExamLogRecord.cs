/*
 * Records one examiner vote about a building and a human, ranks it for the highlight slot, and
 * round-trips it through a stream: Serialize and Deserialize share one field order, with the item
 * array last behind its length.
 */
using java.io;
using bririlin.unity.util;

namespace game {
	// One vote of an examiner: where, who, with whom and what, and the points given.
	public class ExamLogRecord {
		public int modelId_ = -1;
		public string buildingName_ = "";
		public int chara_ = -1;
		public int type_;
		public int[] item_;
		public int partner_ = -1;
		public bool pair_;
		public int score_;

		public void Init(Building building, Human human, int type, int[] item, int partner, bool pair) {
			// A missing building or model leaves modelId_ at -1, which GetPriority ranks as -1
			// whatever the score.
			modelId_ = building == null || building.model_ == null ? -1 : building.model_.id_;
			buildingName_ = building == null || building.name_ == null ? "" : building.name_;
			chara_ = human == null ? -1 : human.characterIndex_;
			type_ = type;
			item_ = item;
			partner_ = partner;
			pair_ = pair;
			score_ = 0;
		}

		// Worth of the record for the highlight slot: the score, more with a partner or items.
		public int GetPriority() {
			if (modelId_ == -1) {
				return -1;
			}
			// Example: score 40 with a partner and 2 items gives 40 + 40/2 + 40*2/4 = 80; integer
			// division drops fractions, so score 3 with one item adds 3*1/4 = 0.
			int priority = score_;
			if (partner_ != -1) {
				priority += score_ / 2;
			}
			if (item_ != null) {
				priority += score_ * item_.Length / 4;
			}
			return priority;
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, modelId_);
			StreamUtil.WriteString(os, buildingName_);
			StreamUtil.WriteInt(os, chara_);
			StreamUtil.WriteInt(os, type_);
			StreamUtil.WriteInt(os, partner_);
			StreamUtil.WriteBoolean(os, pair_);
			StreamUtil.WriteInt(os, score_);
			// The item count is -1 for a null array and 0 for an empty one, so Deserialize can
			// tell the two apart.
			StreamUtil.WriteInt(os, item_ == null ? -1 : item_.Length);
			for (int i = 0; item_ != null && i < item_.Length; i++) {
				StreamUtil.WriteInt(os, item_[i]);
			}
		}

		public void Deserialize(InputStream stream) {
			modelId_ = StreamUtil.ReadInt(stream);
			buildingName_ = StreamUtil.ReadString(stream);
			chara_ = StreamUtil.ReadInt(stream);
			type_ = StreamUtil.ReadInt(stream);
			partner_ = StreamUtil.ReadInt(stream);
			pair_ = StreamUtil.ReadBoolean(stream);
			score_ = StreamUtil.ReadInt(stream);
			int n = StreamUtil.ReadInt(stream);
			item_ = n < 0 ? null : new int[n];
			for (int i = 0; i < n; i++) {
				item_[i] = StreamUtil.ReadInt(stream);
			}
		}
	}
}
