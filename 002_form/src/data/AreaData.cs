using System;
using java.io;

namespace data {
	// A sea area grouping countries: one row of area.txt.
	public class AreaData {
		public int id_;
		public string name_;

		// columns: id name
		public AreaData(int id, string[] c) {
			id_ = id;
			name_ = Cols.S(c, 1);
		}

		// An area has no play state of its own: nothing to reset or save.
		public void NewGame() {
		}

		public void Serialize(OutputStream os) {
		}

		public void Deserialize(InputStream stream) {
		}
	}
}
