using System;
using java.io;
using bririlin.unity.util;

namespace data {
	// A person (guest, crew, local): one row of character.txt.
	public class Character {
		public const int STATE_HIDDEN = 0;
		public const int STATE_HINTS = 1;
		// flag_ bits
		public const int UNLOCKED = 1;		// a customer that can come aboard
		public const int ELITE = 256;		// an examiner
		public const int PREMIUM = 512;		// a mood seeker (the country's guide)
		const int FLAG_CHIMPAN = 2, FLAG_BRIRILIN = 4;
		const int NOT_NORMAL = 16 | 32 | 256 | 512;
		// draw type for previews
		public const int DEMO = 0;
		public const int RANKC_FAN_MIN = 20;
		// chip models a guest looks for around a building
		public static int[] interestsFacilitys_ = { 1, 3, 16, 31, 53, 56, 59, 60, 65, 66, 77 };

		public int id_;
		public string name_;
		public int flag_;
		public int gender_;
		public int age_;
		public int hometown_;
		public int height_;
		public int head_;
		public int[] body_;
		public int sunglasses_;
		public int hope_;
		public int[][] specialExecScript_;

		// play state
		public int state_;
		public bool new_;
		public int fan_;
		public int fanUpCount_;
		public int estimation_;
		public long lodgingCount_;
		public int reserve_;

		int money_, satisfactionMax_, estimationMax_, firstFan_, firstState_;

		// columns: id name flag gender age hometown height head body sunglasses hope money
		// satisfactionMax estimationMax fan state specialExec
		public Character(int id, string[] c) {
			id_ = id;
			name_ = Cols.S(c, 1);
			flag_ = Cols.I(c, 2);
			gender_ = Cols.I(c, 3);
			age_ = Cols.I(c, 4);
			hometown_ = Cols.I(c, 5);
			height_ = Cols.I(c, 6);
			head_ = Cols.I(c, 7);
			body_ = Cols.A1(c, 8);
			if (body_.Length == 0) {
				body_ = new int[] { 0 };
			}
			sunglasses_ = Cols.I(c, 9, -1);
			hope_ = Cols.I(c, 10);
			money_ = Cols.I(c, 11, 1000);
			satisfactionMax_ = Cols.I(c, 12, 100);
			estimationMax_ = Cols.I(c, 13, 100);
			firstFan_ = Cols.I(c, 14);
			firstState_ = Cols.I(c, 15);
			specialExecScript_ = Cols.A2(c, 16);
			NewGame();
		}

		public void NewGame() {
			state_ = firstState_;
			new_ = false;
			fan_ = firstFan_;
			fanUpCount_ = 0;
			estimation_ = 0;
			lodgingCount_ = 0;
			reserve_ = 0;
		}

		public bool Check(int flag) {
			return (flag_ & flag) != 0;
		}

		public void ChangeState(int state) {
			if (state_ == STATE_HIDDEN && state != STATE_HIDDEN) {
				new_ = true;
			}
			state_ = state;
		}

		// a plain paying guest: a customer that is no crew, no examiner and no guide
		public bool CheckNormalCustomer() {
			return Check(UNLOCKED) && !Check(NOT_NORMAL);
		}

		public bool IsChimpan() {
			return Check(FLAG_CHIMPAN);
		}

		public bool IsBririlin() {
			return Check(FLAG_BRIRILIN);
		}

		public int GetMoney() {
			return money_;
		}

		public int GetSatisfactionMax() {
			return satisfactionMax_;
		}

		public int GetEstimationMax() {
			return estimationMax_;
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteInt(os, fan_);
			StreamUtil.WriteInt(os, fanUpCount_);
			StreamUtil.WriteInt(os, estimation_);
			StreamUtil.WriteLong(os, lodgingCount_);
			StreamUtil.WriteInt(os, reserve_);
		}

		public void Deserialize(InputStream stream) {
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			fan_ = StreamUtil.ReadInt(stream);
			fanUpCount_ = StreamUtil.ReadInt(stream);
			estimation_ = StreamUtil.ReadInt(stream);
			lodgingCount_ = StreamUtil.ReadLong(stream);
			reserve_ = StreamUtil.ReadInt(stream);
		}
	}
}
