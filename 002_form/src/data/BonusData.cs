using System;

namespace data {
	// A location or facility-combination bonus: one row of bonus.txt.
	public class BonusData {
		// states: 0 not found yet, 1 found
		public const int STATE_UNLOCKED = 1;

		public int id_;
		public string name_;
		// 0 location, 1 combination, 2 combination that appears with an event
		public int type_;
		int flag_;
		public string explain_;
		public int[] deck_;
		public int[] place_;
		public int locationGroup_;
		public int[] facilities_;
		// {model id, count} of the neighbours needed
		public int[][] aroundFacility_;
		public int[] affinity_;
		// {charge, quality, attraction}
		public int[] speck_;
		public int[][] eventTerm_;
		public int[][] eventExec_;

		public int state_;
		public bool new_;

		// columns: id name type flag explain deck place locationGroup facilities aroundFacility affinity
		// speck eventTerm eventExec
		public BonusData(int id, string[] c) {
			id_ = id;
			name_ = Cols.S(c, 1);
			type_ = Cols.I(c, 2);
			flag_ = Cols.I(c, 3);
			explain_ = Cols.S(c, 4);
			deck_ = Cols.A1(c, 5);
			place_ = Cols.A1(c, 6);
			locationGroup_ = Cols.I(c, 7, -1);
			facilities_ = Cols.A1(c, 8);
			aroundFacility_ = Cols.T(c, 9);
			affinity_ = Cols.A1(c, 10);
			speck_ = Cols.A1(c, 11);
			if (speck_.Length < 3) {
				int[] s = new int[3];
				Array.Copy(speck_, s, speck_.Length);
				speck_ = s;
			}
			eventTerm_ = Cols.T(c, 12);
			eventExec_ = Cols.A2(c, 13);
		}

		public bool Check(int flag) {
			return (flag_ & flag) != 0;
		}

		public void ChangeState(int state) {
			if (state_ == 0 && state != 0) {
				new_ = true;
			}
			state_ = state;
		}
	}
}
