/*
 * Holds one buildable chip type. The constructor turns a table row into fixed model values through
 * the Cols readers. It keeps the starting values of the play state in private fields and then
 * calls NewGame to set that play state. NewGame restores the play state from those starting values
 * whenever a game begins. Serialize and Deserialize carry only the play state, in one fixed order,
 * and the getters add the play-time extras to the table bases.
 */
using System;
using java.io;
using bririlin.unity.util;

namespace data {
	// A buildable chip (facility, room, floor, wall...): one row of chipmodel.txt.
	public class ChipModel {
		// states
		public const int STATE_NONE = 0;
		public const int SELECT = 1;
		// flag_ bits
		public const int SPACE = 32;		// built from a counted stock (haveChipModels_)
		public const int PRODUCT = 16384;	// a facility with charge and quality
		public const int PRESENT = 65536;	// listed in the build menu
		/// <summary>
		/// Length of itemUseNum_; Serialize writes this length as a single byte before the entries.
		/// </summary>
		const int ITEM_USE_MAX = 100;

		// resGame_ board offsets {x, y} of each bed kind (data_[0])
		public static int[][][] BEDS = {
			new int[][] { new int[] { 0, 0 } },
			new int[][] { new int[] { -6, 3 }, new int[] { 6, -3 } },
			new int[][] { new int[] { -10, 5 }, new int[] { 0, 0 }, new int[] { 10, -5 } },
			new int[][] { new int[] { -12, 0 }, new int[] { -4, 4 }, new int[] { 4, -4 }, new int[] { 12, 0 } },
		};
		// per dance (theater item data_[0][0]): {frame divisor}, then one {x, y, dancer} per dancer
		public static int[][][] THEATER_DANCERS_PARAM = {
			new int[][] { new int[] { 8 }, new int[] { 24, 8, 0 } },
			new int[][] { new int[] { 6 }, new int[] { 16, 8, 1 }, new int[] { 32, 8, 1 } },
			new int[][] { new int[] { 6 }, new int[] { 12, 6, 2 }, new int[] { 24, 10, 2 }, new int[] { 36, 6, 2 } },
			new int[][] { new int[] { 4 }, new int[] { 16, 8, 3 }, new int[] { 32, 8, 0 } },
			new int[][] { new int[] { 8 }, new int[] { 24, 8, 1 } },
			new int[][] { new int[] { 5 }, new int[] { 12, 8, 2 }, new int[] { 36, 8, 3 } },
			new int[][] { new int[] { 4 }, new int[] { 12, 6, 0 }, new int[] { 24, 10, 1 }, new int[] { 36, 6, 2 } },
		};

		public int id_;
		public string name_;
		public int type_;
		public int flag_;
		public int frame_;
		public int seb_;
		public int sizeWidth_, sizeHeight_;
		public int height_;
		public int price_;
		public int upkeep_;
		public int removal_;
		public int chargeMax_;
		public int capacity_;
		public int useTime_;
		public int haveNum_;
		public int category_;
		public int sort_;
		public int examType_;
		public int queueType_;
		public short jointMapChip_;
		public int parentMapChip_;
		public string namingHeader_, namingFooter_;
		public string explain_;
		public string specialSettingName_;
		public int[] specialSettingItems_;
		public int[] registEnableItems_;
		public int[] buildGrounds_;
		public int[][] removalTermScript_;
		public int[] data_;
		public int[] solidLayers_;
		/// <summary>
		/// Groups of node rows split on '@'; only the first group becomes nodes_.
		/// </summary>
		public int[][][] nodeTable_;
		public int[][] nodes_;
		public short[] affinities_;
		public int[] locationTable_;
		public int[] locationScore_;
		/// <summary>
		/// Sum of every locationScore_ entry, worked out once in the constructor; for example,
		/// scores {3, 5, 2} give 10.
		/// </summary>
		public int locationMaxTotalScore_;

		// play state
		public int state_;
		public bool new_;
		public int buildCount_;
		public int useNum_;
		/// <summary>
		/// One signed byte per item index; NewGame replaces this with a fresh zeroed array of the
		/// same length.
		/// </summary>
		public sbyte[] itemUseNum_ = new sbyte[ITEM_USE_MAX];
		public int extraCharge_, extraQuality_, extraAttraction_;
		public int thisMonthProfit_;

		/// <summary>
		/// Table bases for charge and quality, and the state a new game starts in; the public
		/// getters add the extra values to the bases.
		/// </summary>
		int charge_, quality_, firstState_;
		int[] attraction_, energy_, spaceFrames_, backgroundFrames_;
		/// <summary>
		/// The affinities as read from the table, kept so NewGame can restore affinities_ after
		/// play has changed it.
		/// </summary>
		short[] firstAffinities_;

		// columns: id name type flag frame seb w h height price upkeep removal charge chargeMax quality
		// attraction(in,out) energy(in,out) capacity useTime haveNum state category sort examType queueType
		// joint parent namingHeader namingFooter explain spName spItems registItems buildGrounds removalTerms
		// data solidLayers nodeTable affinities locationTable locationScore spaceFrames backgroundFrames
		public ChipModel(int id, string[] c) {
			id_ = id;
			name_ = Cols.S(c, 1);
			type_ = Cols.I(c, 2, -1);
			flag_ = Cols.I(c, 3);
			frame_ = Cols.I(c, 4);
			seb_ = Cols.I(c, 5);
			// Size defaults to one cell each way when the column is empty.
			sizeWidth_ = Cols.I(c, 6, 1);
			sizeHeight_ = Cols.I(c, 7, 1);
			height_ = Cols.I(c, 8);
			price_ = Cols.I(c, 9);
			upkeep_ = Cols.I(c, 10);
			removal_ = Cols.I(c, 11);
			charge_ = Cols.I(c, 12);
			chargeMax_ = Cols.I(c, 13);
			quality_ = Cols.I(c, 14);
			attraction_ = Pair(Cols.A1(c, 15));
			energy_ = Pair(Cols.A1(c, 16));
			capacity_ = Cols.I(c, 17);
			useTime_ = Cols.I(c, 18);
			haveNum_ = Cols.I(c, 19);
			firstState_ = Cols.I(c, 20);
			category_ = Cols.I(c, 21, -1);
			sort_ = Cols.I(c, 22);
			examType_ = Cols.I(c, 23, -1);
			queueType_ = Cols.I(c, 24);
			// With no joint column the chip joins with itself.
			jointMapChip_ = (short)Cols.I(c, 25, id);
			parentMapChip_ = Cols.I(c, 26, -1);
			namingHeader_ = Cols.S(c, 27);
			namingFooter_ = Cols.S(c, 28);
			explain_ = Cols.S(c, 29);
			specialSettingName_ = Cols.S(c, 30);
			specialSettingItems_ = Cols.A1(c, 31);
			registEnableItems_ = Cols.A1(c, 32);
			buildGrounds_ = Cols.A1(c, 33);
			removalTermScript_ = Cols.T(c, 34);
			data_ = Cols.A1(c, 35);
			solidLayers_ = Cols.A1(c, 36);
			nodeTable_ = Cols.A3(c, 37);
			// With no '@' groups at all the node list is empty rather than null.
			nodes_ = nodeTable_.Length > 0 ? nodeTable_[0] : new int[0][];
			int[] aff = Cols.A1(c, 38);
			firstAffinities_ = new short[aff.Length];
			for (int i = 0; i < aff.Length; i++) {
				firstAffinities_[i] = (short)aff[i];
			}
			// A copy, so changes to affinities_ during play leave the starting values intact.
			affinities_ = (short[])firstAffinities_.Clone();
			locationTable_ = Cols.A1(c, 39);
			locationScore_ = Cols.A1(c, 40);
			for (int i = 0; i < locationScore_.Length; i++) {
				locationMaxTotalScore_ += locationScore_[i];
			}
			spaceFrames_ = Cols.A1(c, 41);
			backgroundFrames_ = Cols.A1(c, 42);
			// Sets the play state from the starting values read above, so it must come after them.
			NewGame();
		}

		static int[] Pair(int[] v) {
			// Makes an indoor and outdoor pair: a single value serves both and none gives zero, so
			// "5" gives {5, 5} and an empty column {0, 0}; two or more values are kept as they
			// are.
			return v.Length >= 2 ? v : new int[] { v.Length > 0 ? v[0] : 0, v.Length > 0 ? v[0] : 0 };
		}

		public void NewGame() {
			state_ = firstState_;
			new_ = false;
			buildCount_ = 0;
			useNum_ = 0;
			extraCharge_ = 0;
			extraQuality_ = 0;
			extraAttraction_ = 0;
			thisMonthProfit_ = 0;
			itemUseNum_ = new sbyte[ITEM_USE_MAX];
			affinities_ = (short[])firstAffinities_.Clone();
		}

		public bool Check(int flag) {
			return (flag_ & flag) != 0;
		}

		public void ChangeState(int state) {
			// new_ is raised only when the chip leaves STATE_NONE; a change between other states
			// keeps it as it was.
			if (state_ == STATE_NONE && state != STATE_NONE) {
				new_ = true;
			}
			state_ = state;
		}

		// frame -1 in the list stands for every frame
		static bool HasFrame(int[] frames, int frame) {
			for (int i = 0; i < frames.Length; i++) {
				if (frames[i] == frame || frames[i] == -1) {
					return true;
				}
			}
			return false;
		}

		// the chip leaves the floor showing in this frame (something may stand under it)
		public bool CheckSpace(int frame) {
			return HasFrame(spaceFrames_, frame);
		}

		// the frame is a backdrop, drawn untinted indoors
		public bool CheckBackground(int frame) {
			return HasFrame(backgroundFrames_, frame);
		}

		// the empty lot (model 0): a cell with no floor laid
		public bool IsEmptyChip() {
			return id_ == 0;
		}

		public int GetWidthNum() {
			return sizeWidth_;
		}

		public int GetHeightNum() {
			return sizeHeight_;
		}

		public int GetInitialCharge() {
			return charge_;
		}

		public int GetCharge() {
			// Table charge plus the play-time extra, so base 20 with extraCharge_ 5 gives 25;
			// GetInitialCharge returns the base alone.
			return charge_ + extraCharge_;
		}

		public int GetInitialQuality() {
			return quality_;
		}

		public int GetQuality() {
			return quality_ + extraQuality_;
		}

		public int GetAttraction(bool indoor) {
			int a = attraction_[indoor ? 0 : 1];
			// The extra is added only to a positive base, so base 0 with extraAttraction_ 4 stays
			// 0, while base 3 gives 7.
			return a > 0 ? a + extraAttraction_ : a;
		}

		public int GetEnergy(bool indoor) {
			// Index 0 holds the indoor value and 1 the outdoor one; Pair guarantees both exist.
			return energy_[indoor ? 0 : 1];
		}

		public void Serialize(OutputStream os) {
			// Field order here must match Deserialize exactly; each list is preceded by its length
			// so the reader can skip entries it has no room for.
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteInt(os, buildCount_);
			StreamUtil.WriteInt(os, useNum_);
			StreamUtil.WriteInt(os, extraCharge_);
			StreamUtil.WriteInt(os, extraQuality_);
			StreamUtil.WriteInt(os, extraAttraction_);
			StreamUtil.WriteInt(os, thisMonthProfit_);
			StreamUtil.WriteByte(os, itemUseNum_.Length);
			for (int i = 0; i < itemUseNum_.Length; i++) {
				StreamUtil.WriteByte(os, itemUseNum_[i]);
			}
			StreamUtil.WriteByte(os, affinities_.Length);
			for (int i = 0; i < affinities_.Length; i++) {
				StreamUtil.WriteShort(os, affinities_[i]);
			}
		}

		public void Deserialize(InputStream stream) {
			// Resets first, so list entries missing from the stream keep their new-game values.
			NewGame();
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			buildCount_ = StreamUtil.ReadInt(stream);
			useNum_ = StreamUtil.ReadInt(stream);
			extraCharge_ = StreamUtil.ReadInt(stream);
			extraQuality_ = StreamUtil.ReadInt(stream);
			extraAttraction_ = StreamUtil.ReadInt(stream);
			thisMonthProfit_ = StreamUtil.ReadInt(stream);
			int n = StreamUtil.ReadByte(stream);
			for (int i = 0; i < n; i++) {
				// Every entry is read even past the array's end, keeping the stream aligned for
				// the fields after it.
				sbyte v = (sbyte)StreamUtil.ReadByte(stream);
				if (i < itemUseNum_.Length) {
					itemUseNum_[i] = v;
				}
			}
			n = StreamUtil.ReadByte(stream);
			for (int i = 0; i < n; i++) {
				// Affinities beyond the table's count are likewise read and dropped.
				short v = (short)StreamUtil.ReadShort(stream);
				if (i < affinities_.Length) {
					affinities_[i] = v;
				}
			}
		}
	}
}
