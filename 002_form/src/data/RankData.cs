using System;
using main;

namespace data {
	// An exam section (appraisal) and its ranks: one row of rank.txt.
	public class RankData {
		public string name_;
		public int[][] finalScript_;
		public int[][] hintScript_;
		// per rank: {item id, count} prizes
		public int[][][] bonus_;

		// columns: id name finalScript hintScript bonus (ranks split by '@')
		public RankData(int id, string[] c) {
			name_ = Cols.S(c, 1);
			finalScript_ = Cols.A2(c, 2);
			hintScript_ = Cols.A2(c, 3);
			int[][][] bonus = Cols.A3(c, 4);
			// one (maybe empty) prize list for every exam rank
			bonus_ = new int[Math.Max(bonus.Length, AppData.EXAM_RANK_PARAM.Length)][][];
			for (int i = 0; i < bonus_.Length; i++) {
				bonus_[i] = i < bonus.Length ? bonus[i] : new int[0][];
			}
		}
	}
}
