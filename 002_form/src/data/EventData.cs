using System;

namespace data {
	// A numbered event: one row of event.txt. Events with terms are checked every frame.
	public class EventData {
		// strings that talk/event scripts splice in (eventstr.txt, loaded by AppData)
		public static string[] stringTable_ = new string[0];

		public int id_;
		public int[][] termsScript_;
		public int[][] execsScript_;

		// columns: id terms execs (a fourth column is a note)
		public EventData(int id, string[] c) {
			id_ = id;
			termsScript_ = Cols.A2(c, 1);
			execsScript_ = Cols.A2(c, 2);
		}
	}
}
