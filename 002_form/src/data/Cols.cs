using System;
using main;

namespace data {
	// Reads the columns of a table row (tables are TAB-separated text; see AppData's loader).
	internal static class Cols {
		static bool Empty(string[] c, int i) {
			return i >= c.Length || c[i].Trim().Length == 0;
		}

		public static string S(string[] c, int i) {
			return Empty(c, i) ? "" : c[i].Trim().Replace("\\n", "\n").Replace("\\t", "\t");
		}

		public static int I(string[] c, int i, int def) {
			return Empty(c, i) ? def : int.Parse(c[i].Trim());
		}

		public static int I(string[] c, int i) {
			return I(c, i, 0);
		}

		// int lists: empty gives an empty array
		public static int[] A1(string[] c, int i) {
			return Empty(c, i) ? new int[0] : AppData.GetIntArray(c[i].Trim());
		}

		// scripts: empty gives null
		public static int[][] A2(string[] c, int i) {
			return Empty(c, i) ? null : AppData.GetInt2Array(c[i].Trim());
		}

		// terms: empty gives no condition (always true)
		public static int[][] T(string[] c, int i) {
			return Empty(c, i) ? new int[0][] : AppData.GetInt2Array(c[i].Trim());
		}

		// tables of tables split on '@'; an empty group is an empty list
		public static int[][][] A3(string[] c, int i) {
			if (Empty(c, i)) {
				return new int[0][][];
			}
			string[] groups = c[i].Trim().Split('@');
			int[][][] r = new int[groups.Length][][];
			for (int g = 0; g < groups.Length; g++) {
				r[g] = groups[g].Length == 0 ? new int[0][] : AppData.GetInt2Array(groups[g]);
			}
			return r;
		}
	}
}
