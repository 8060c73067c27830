/*
 * Holds one investment's table values, including scripts and talk texts for its find, invest,
 * finish, success and failure steps, plus its play state. The constructor reads the row through
 * Cols and calls NewGame. NewGame restores the state and the development time limit from the
 * private first values. Serialize and Deserialize carry the play state in one fixed order.
 */
using System;
using java.io;
using bririlin.unity.util;

namespace data {
	// An investment / commission ("チラシ"): one row of invest.txt.
	public class InvestData {
		// states: 0 hidden, 1 found, 2 running, 3 completed, 4 done and waiting for its result
		public const int STATE_HIDDEN = 0;
		public const int STATE_HINTS = 1;

		public int id_;
		public string name_;
		// 1 invitation, 2 commission, 3 industry
		public int type_;
		public int firstDevelopTimeMax_;
		public int finishTime_;
		public int inviteChara_;
		public int client_;
		/// <summary>
		/// Read with Cols.A2, so an empty column leaves the script null.
		/// </summary>
		public int[][] findScript_, investScript_, finishScript_, successScript_, failureScript_;
		public string findTalkText_, investTalkText_, finishTalkText_, successTalkText_, failureTalkText_;

		// play state
		public int state_;
		public bool new_;
		public int developTime_;
		public int developTimeMax_;
		public int executeCount_;

		int cost_, firstState_;

		// columns: id name type cost developTime(1/4 s) finishTime inviteChara client state
		// findScript findTalk investScript investTalk finishScript finishTalk successScript successTalk
		// failureScript failureTalk
		public InvestData(int id, string[] c) {
			id_ = id;
			name_ = Cols.S(c, 1);
			type_ = Cols.I(c, 2);
			cost_ = Cols.I(c, 3);
			firstDevelopTimeMax_ = Cols.I(c, 4);
			// Finish time, invited character and client default to -1 when their columns are
			// empty.
			finishTime_ = Cols.I(c, 5, -1);
			inviteChara_ = Cols.I(c, 6, -1);
			client_ = Cols.I(c, 7, -1);
			firstState_ = Cols.I(c, 8);
			findScript_ = Cols.A2(c, 9);
			findTalkText_ = Cols.S(c, 10);
			investScript_ = Cols.A2(c, 11);
			investTalkText_ = Cols.S(c, 12);
			finishScript_ = Cols.A2(c, 13);
			finishTalkText_ = Cols.S(c, 14);
			successScript_ = Cols.A2(c, 15);
			successTalkText_ = Cols.S(c, 16);
			failureScript_ = Cols.A2(c, 17);
			failureTalkText_ = Cols.S(c, 18);
			NewGame();
		}

		public void NewGame() {
			state_ = firstState_;
			new_ = false;
			developTime_ = 0;
			// developTimeMax_ is part of the play state, so a new game restores it from the table
			// value.
			developTimeMax_ = firstDevelopTimeMax_;
			executeCount_ = 0;
		}

		public void ChangeState(int state) {
			// new_ is raised only on entering STATE_HINTS from another state; a repeat of that
			// state, or any other state, leaves new_ as it was.
			if (state == STATE_HINTS && state_ != STATE_HINTS) {
				new_ = true;
			}
			state_ = state;
		}

		public int GetCost() {
			return cost_;
		}

		public void Serialize(OutputStream os) {
			// The state is written as one byte; the order must match Deserialize.
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteInt(os, developTime_);
			StreamUtil.WriteInt(os, developTimeMax_);
			StreamUtil.WriteInt(os, executeCount_);
		}

		public void Deserialize(InputStream stream) {
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			developTime_ = StreamUtil.ReadInt(stream);
			developTimeMax_ = StreamUtil.ReadInt(stream);
			executeCount_ = StreamUtil.ReadInt(stream);
		}
	}
}
