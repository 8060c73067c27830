/*
 * Holds one country's table values and its play state. The constructor reads the row through Cols,
 * keeps the first finance, resort and state values privately, and calls NewGame to set the play
 * state from them. Opening a country through ChangeState can bring out the port's people via
 * AppearSubPeople. That method, like GetFans, reads characters and countries from the AppData
 * singleton. Serialize and Deserialize carry only the play state, in one fixed order.
 */
using System;
using java.io;
using main;
using bririlin.unity.util;

namespace data {
	// A country and its port: one row of country.txt.
	public class CountryData {
		// states: 0 unknown, 1 known, 2 open (the port can be visited)
		public const int STATE_VISITABLE = 2;

		public int id_;
		public string name_;
		public int area_;
		public int island_;
		/// <summary>
		/// Character ids of the port's people, used as indexes into AppData's characters_.
		/// </summary>
		public int[] people_;
		public int[] diplomaticRelations_;
		public int[][] portInEvent_;
		public int[] excursionEventTable_;
		public int excursionGaugeMax_;
		public int financeMax_, financeGrowthRate_;
		public int resortMax_, resortGrowthRate_;

		// play state
		public int state_;
		public bool new_;
		public int portInCount_;
		public bool finishedPortInEvent_;
		public bool startBonus_;
		public bool kingSatisfaction_;
		public int excursionGauge_;
		public int excursionNextEvent_;
		public int finance_, resort_;
		public int industryCount_;

		int firstFinance_, firstResort_, firstState_;

		// columns: id name area island people relations portInEvent excursionTable excursionGaugeMax
		// financeMax financeGrowthRate resortMax resortGrowthRate finance resort state
		public CountryData(int id, string[] c) {
			id_ = id;
			name_ = Cols.S(c, 1);
			area_ = Cols.I(c, 2);
			island_ = Cols.I(c, 3);
			people_ = Cols.A1(c, 4);
			diplomaticRelations_ = Cols.A1(c, 5);
			portInEvent_ = Cols.A2(c, 6);
			excursionEventTable_ = Cols.A1(c, 7);
			// The gauge maximum and both growth rates default to 100 when empty; the other number
			// columns default to 0.
			excursionGaugeMax_ = Cols.I(c, 8, 100);
			financeMax_ = Cols.I(c, 9);
			financeGrowthRate_ = Cols.I(c, 10, 100);
			resortMax_ = Cols.I(c, 11);
			resortGrowthRate_ = Cols.I(c, 12, 100);
			firstFinance_ = Cols.I(c, 13);
			firstResort_ = Cols.I(c, 14);
			firstState_ = Cols.I(c, 15);
			NewGame();
		}

		public void NewGame() {
			state_ = firstState_;
			new_ = false;
			portInCount_ = 0;
			finishedPortInEvent_ = false;
			startBonus_ = false;
			kingSatisfaction_ = false;
			excursionGauge_ = 0;
			// The next excursion event index starts at 0, or at -1 when the country has no
			// excursion table.
			excursionNextEvent_ = excursionEventTable_.Length > 0 ? 0 : -1;
			finance_ = firstFinance_;
			resort_ = firstResort_;
			industryCount_ = 0;
		}

		public void ChangeState(int state) {
			ChangeState(state, false);
		}

		// holdPeople: the caller opens several countries first and calls AppearSubPeople itself
		public void ChangeState(int state, bool holdPeople) {
			// new_ is raised only when the state rises, for example from known (1) to open (2),
			// and never on a repeat or a step down.
			if (state > state_) {
				new_ = true;
			}
			state_ = state;
			if (state == STATE_VISITABLE && !holdPeople) {
				AppearSubPeople();
			}
		}

		// The port's people whose own country is open come out.
		public void AppearSubPeople() {
			AppData apdat = AppData.GetInstance();
			for (int i = 0; i < people_.Length; i++) {
				Character chara = apdat.characters_[people_[i]];
				// A hidden person comes out only if their hometown is open too, so a person whose
				// hometown opens later stays hidden until this runs again.
				if (chara.state_ == Character.STATE_HIDDEN && apdat.countryData_[chara.hometown_].state_ == STATE_VISITABLE) {
					chara.ChangeState(1);
				}
			}
		}

		// fans of the port's people who are out
		public long GetFans() {
			AppData apdat = AppData.GetInstance();
			long fans = 0;
			for (int i = 0; i < people_.Length; i++) {
				Character chara = apdat.characters_[people_[i]];
				// Only people in state 1 count; the running sum is a long.
				if (chara.state_ == 1) {
					fans += chara.fan_;
				}
			}
			return fans;
		}

		// each investment in the same industry costs one more share
		public int GetFinanceIndustryCost() {
			// Rounded down to hundreds: finance_ 1234 with one industry already gives (10000 +
			// 2468) * 2 = 24936, which becomes 24900.
			return (10000 + finance_ * 2) * (industryCount_ + 1) / 100 * 100;
		}

		public int GetResortIndustryCost() {
			// Same scheme with 500 per resort point: resort_ 3 and no industry give 11500.
			return (10000 + resort_ * 500) * (industryCount_ + 1) / 100 * 100;
		}

		public string GetMapFile() {
			// The id is padded to two digits, so id 7 gives port07.mab.
			return "port" + id_.ToString("00") + ".mab";
		}

		public void Serialize(OutputStream os) {
			StreamUtil.WriteByte(os, state_);
			StreamUtil.WriteBoolean(os, new_);
			StreamUtil.WriteInt(os, portInCount_);
			StreamUtil.WriteBoolean(os, finishedPortInEvent_);
			StreamUtil.WriteBoolean(os, startBonus_);
			StreamUtil.WriteBoolean(os, kingSatisfaction_);
			StreamUtil.WriteInt(os, excursionGauge_);
			StreamUtil.WriteInt(os, excursionNextEvent_);
			StreamUtil.WriteInt(os, finance_);
			StreamUtil.WriteInt(os, resort_);
			StreamUtil.WriteInt(os, industryCount_);
		}

		public void Deserialize(InputStream stream) {
			// Reads in the order Serialize writes; every play field is overwritten here, so no
			// reset is needed beforehand.
			state_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadBoolean(stream);
			portInCount_ = StreamUtil.ReadInt(stream);
			finishedPortInEvent_ = StreamUtil.ReadBoolean(stream);
			startBonus_ = StreamUtil.ReadBoolean(stream);
			kingSatisfaction_ = StreamUtil.ReadBoolean(stream);
			excursionGauge_ = StreamUtil.ReadInt(stream);
			excursionNextEvent_ = StreamUtil.ReadInt(stream);
			finance_ = StreamUtil.ReadInt(stream);
			resort_ = StreamUtil.ReadInt(stream);
			industryCount_ = StreamUtil.ReadInt(stream);
		}
	}
}
