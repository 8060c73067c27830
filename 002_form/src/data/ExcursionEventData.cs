using System;
using java.io;
using bririlin.unity.util;

namespace data {
	// Something found on a shore excursion: one row of excursion.txt.
	public class ExcursionEventData {
		public int id_;
		// 0 an item, 1 an investment plan, 2 a sight
		public int type_;
		// the item or investment id
		public int item_;
		// the gauge percent at which it comes up
		public int occur_;
		public int[][] execsScript_;
		public string eventTalkText_;

		public int count_;

		// columns: id type item occur execs talk
		public ExcursionEventData(int id, string[] c) {
			id_ = id;
			type_ = Cols.I(c, 1);
			item_ = Cols.I(c, 2);
			occur_ = Cols.I(c, 3);
			execsScript_ = Cols.A2(c, 4);
			eventTalkText_ = Cols.S(c, 5);
		}

		public void NewGame() {
			count_ = 0;
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteInt(os, count_);
		}

		public void Deserialize(InputStream stream) {
			count_ = StreamUtil.ReadInt(stream);
		}
	}
}
