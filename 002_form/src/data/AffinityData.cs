using System;
using main;

namespace data {
	// An affinity slot: rows 0-7 are area x gender (area * 2 + gender), rows from 8 are age groups.
	public class AffinityData {
		// slots per area: {male, female}
		public static int[][] GENDER_SEPARATE_LIST = {
			new int[] { 0, 1 }, new int[] { 2, 3 }, new int[] { 4, 5 }, new int[] { 6, 7 },
		};

		public int id_;
		public int area_;

		// columns: id area (age rows: -1)
		public AffinityData(int id, string[] c) {
			id_ = id;
			area_ = Cols.I(c, 1);
		}

		// the slot of a character from hometown (a country) with gender
		public static int GetAffinity(int hometown, int gender) {
			int area = AppData.GetInstance().countryData_[hometown].area_;
			return AppData.Clamp(area, 0, GENDER_SEPARATE_LIST.Length - 1) * 2 + gender;
		}
	}
}
