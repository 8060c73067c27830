/*
 * Starts a new game and saves the current one, working on the shared fields of the partial AppData
 * state. NewGame records the chosen slot, builds a fresh save property from defaults, and resets
 * every data table through NewData. It then carries unlocks over from the system save's binary
 * blocks and picks up to three starting countries. Next it loads the ship map, arrives at the
 * start port, rebuilds gangway chips on each map and moves worker 0 onto map 1. SaveGame turns
 * each runtime collection into its own byte block in save_.bins, writes save_ into record store 0,
 * then copies summary values into sysSave_ and saves that too. LoadGame(int) forwards to its
 * overload with auto set to false.
 */
using data;
using game;
using bririlin.common.cfg;
using bririlin.unity.ui;
using bririlin.unity.io;
using bririlin.unity.util;

using System;
using java.util;
using java.io;
using lang = java.lang;

namespace main {
	/**
	 * アプリケーションのState
	 */
	public partial class AppData {

		/**
		 * 新規ゲーム
		 */
		public void NewGame(int slot, string name, int country) {
			long s = lang.JSystem.CurrentTimeMillis();

			currentSaveSlot_ = slot;
			sysSave_.ints[10] = slot;
			// The slot is saved into the system save before any game data is built, so it is
			// stored even if a later step throws.
			SaveSystem();

			save_ = new Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_, defSaveB_);
			save_.strs[0] = name;
			save_.ints[79] = country;
			int aa = 14;
			// With aa = 14, ints[2] = 14 / 6 = 2.
			save_.ints[2] = aa / 6;
			// Evaluated left to right with aa = 14: 14 % 6 = 2, 2 * 24 = 48, 48 / 6 = 8, 8 * 60 *
			// 60 = 28800, and 28800 - 1800 = 27000.
			save_.ints[3] = aa % 6 * 24 / 6 * 60 * 60 - 30 * 60;

			NewData();

			eventNum_ = new int[eventData_.Length];
			popupMessages_.RemoveAllElements();
			popupScriptBuffer_ = new Vector();
			delayEvents_ = new Vector();

			// Starts each model's count from its own haveNum_, skipping null slots, so the
			// carry-over blocks below can overwrite it.
			haveChipModels_ = new int[chipModels_.Length];
			for (int i = 0 ; i < chipModels_.Length ; i ++) {
				if (chipModels_[i] == null) {
					continue;
				}
				if (chipModels_[i].haveNum_ > 0) {
					haveChipModels_[i] = chipModels_[i].haveNum_;
				}
			}

			customerTask_ = new Vector();
			recordReports_ = JTool.MakeArray<long[][][]>(2, 2, 8);

			// An empty block means nothing to carry over. Otherwise each normal customer gets a
			// value of 20 percent of its entry, using integer division: an entry of 47 gives 47 *
			// 20 / 100 = 9.
			if (sysSave_.bins[2].Length > 0) {
				for (int i = 0 ; i < characters_.Length ; i ++) {
					Character chara = characters_[i];
					if (chara.CheckNormalCustomer() == true) {
						chara.fan_ = ClampMin(sysSave_.bins[2][i] * 20 / 100, chara.fan_);
					}
				}
			}

			if (sysSave_.bins[0].Length > 0) {
				for (int i = 0 ; i < characters_.Length ; i ++) {
					Character chara = characters_[i];
					// Only characters with hometown_ 11 and a nonzero entry change to state 1.
					if (chara.hometown_ != 11 || sysSave_.bins[0][i] == 0) {
						continue;
					}
					chara.ChangeState(1);
				}
			}
			if (sysSave_.bins[4].Length > 0) {
				for (int i = 0 ; i < sysSave_.bins[4].Length ; i ++) {
					if (sysSave_.bins[4][i] <= 0) {
						continue;
					}
					ChipModel chipModel = chipModels_[i];
					chipModel.ChangeState(1);
					// The count is stored under chipModel.id_, not the loop index i, although the
					// model is looked up by i.
					haveChipModels_[chipModel.id_] = sysSave_.bins[4][i];
				}
			}
			if (sysSave_.bins[5].Length > 0) {
				for (int i = 0 ; i < sysSave_.bins[5].Length ; i ++) {
					if (sysSave_.bins[5][i] <= 0) {
						continue;
					}
					itemData_[i].ChangeState(1);
					itemData_[i].stock_ = 1;
				}
			}

			Vector area = new Vector();
			area.AddElement(new lang.JInteger(country));

			CountryData countryData = countryData_[country];

			// Walks diplomatic relation levels 0 to 9 in order and adds random countries from each
			// level until area holds three entries. Example: one country at level 0 and two at
			// level 1 gives the start country, the level-0 country, then one of the level-1 pair
			// chosen at random.
			for (int n = 0 ; n < 10; n ++) {
				if (area.Size() >= 3) {
					break;
				}

				Vector work = new Vector();
				for (int i = 0 ; i < countryData_.Length ; i ++) {
					if (i == country) {
						continue;
					}
					if (countryData.diplomaticRelations_[i] == n) {
						work.AddElement(new lang.JInteger(i));
					}
				}

				while (work.Size() > 0) {
					if (area.Size() >= 3) {
						break;
					}

					int rand = Random(work.Size());
					int id = ((lang.JInteger)work.ElementAt(rand)).IntValue();
					area.AddElement(new lang.JInteger(id));
					work.RemoveElementAt(rand);
				}
			}

			// Every chosen country changes state before AppearSubPeople runs for any of them.
			for (int i = 0 ; i < area.Size() ; i ++) {
				int countryId = ((lang.JInteger)area.ElementAt(i)).IntValue();
				countryData_[countryId].ChangeState(2, true);
			}
			for (int i = 0 ; i < area.Size() ; i ++) {
				int countryId = ((lang.JInteger)area.ElementAt(i)).IntValue();
				countryData_[countryId].AppearSubPeople();
			}

			countryData_[country].startBonus_ = true;

			// save_.ints[67] must be at least 2. Area must also hold a second entry, or
			// ElementAt(1) fails.
			cruisePlan_ = new int[save_.ints[67]];
			cruisePlan_[0] = country;
			cruisePlan_[1] = ((lang.JInteger)area.ElementAt(1)).IntValue();

			// For country 0, country 1 becomes the second stop whenever it was picked.
			if (country == 0) {
				for (int i = 1 ; i < area.Size() ; i ++) {
					int work = ((lang.JInteger)area.ElementAt(i)).IntValue();
					if (work == 1) {
						cruisePlan_[1] = work;
					}
				}
			}

			save_.ints[41] = countryData_[country].island_;


			Vector inPortDrivers = new Vector();

			CountryData driver = countryData_[GetStartPort()];
			// Candidates are characters at the start port that are in state 1 and pass Check(64).
			// Each candidate also gets a new fan_ value.
			for (int i = 0 ; i < driver.people_.Length ; i ++) {
			    Character chara = characters_[driver.people_[i]];
			    if (chara.state_ != 1 || chara.Check(64) == false) {
			        continue;
			    }
				chara.fan_ = 3 + Random(3);
				inPortDrivers.AddElement(new lang.JInteger(driver.people_[i]));
			}
			// Random needs a nonempty list here, so at least one candidate must exist.
			int driverId = ((lang.JInteger)inPortDrivers.ElementAt(Random(inPortDrivers.Size()))).IntValue();
			Character chosenDriver = characters_[driverId];
			// Example: an estimation max of 101 gives 101 / 2 = 50.
			chosenDriver.estimation_ = chosenDriver.GetEstimationMax() / 2;
			
			//課題回答
			greatestExamScore_ = new int[4];
			greatestExamRank_ = new int[4];
			examSection_ = 1;
			examScore_ = new int[4];
			examMaxScore_ = new int[4];
			sectionCount_ = new int[4];
			examVoteCount_ = new int[chipModels_.Length];
			sectionLatestExam_ = JTool.MakeArray<int[][]>(4, 4);
			for(int i = 0; i < examLog_.Length; i++){
				examLog_[i] = new ExamLogRecord();
			}
			lodgingLog_ = new Vector();
			allHumans_ = new Vector();
			RecordStore rs = null;
			JarInflater ar = null;
			// Record 9 of store 1 is read as an archive, and its ship00.mab entry builds map 0.
			// The finally block closes the archive and the store even when loading throws.
			try {
				rs = RecordStore.OpenRecordStore(1);
				ar = new JarInflater(rs.ReadRecord(9));
				maps_[0] = new Map(0);
				maps_[0].Init(ar.GetData("ship00.mab"));
				save_.ints[4] = 65;
				save_.ints[5] = 170;
			} finally {
				if (ar != null) {
					ar.Close();
				}
				ar = null;
				if (rs != null) {
					rs.CloseRecordStore();
				}
				rs = null;
			}
			// The loop that reads maps_[1].humans_ below needs ArrivalPort to have set maps_[1]
			// again.
			maps_[1] = null;

			UpdateFindItems(-1, false, false);
			UpdateFindInvest(false, false, -1);

			popupMessages_.RemoveAllElements();
			destructSmokes_.RemoveAllElements();

			if (save_.lngs[0] > GetMoneyHighScore()) {
				sysSave_.strs[1] = save_.strs[0];
				SetMoneyHighScore(save_.lngs[0]);
			}

			// The new_ flags are cleared again here because the carry-over ChangeState calls above
			// come after NewData.
			for (int i = 0; i < chipModels_.Length; i++) {
				if (chipModels_[i] != null) {
					chipModels_[i].new_ = false;
				}
			}
			for (int i = 0; i < characters_.Length; i++) {
				if (characters_[i] != null) {
					characters_[i].new_ = false;
				}
			}

			// ints[78] becomes 1 if any item in category 8 has data_[0][0] == 6 and state 1.
			for (int i = 0; i < itemData_.Length; i++) {
				if (itemData_[i].category_ == 8 && itemData_[i].data_[0][0] == 6 && itemData_[i].state_ == 1) {
					save_.ints[78] = 1;
				}
			}

			if (platform_.IndexOf("903") != -1 || platform_.IndexOf("703") != -1) {
				save_.ints[10] = 0;
			}

			save_.ints[83] = 0;
			IApplication app = IApplication.GetCurrentApp();
			// A width or height of 480 or less sets ints[83] to 1, which turns on linear filtering
			// on the next line.
			if (app.GetWidth() <= 480 || app.GetHeight() <= 480) {
				save_.ints[83] = 1;
			}

			canvas_.SetLinearFilterEnable(save_.ints[83] == 1);

			ArrivalPort(cruisePlan_[0], false);

			save_.ints[43] = 0;
			save_.ints[44] = 0;
			save_.ints[45] = 2;
			countryData_[cruisePlan_[0]].portInCount_ ++;
			countryData_[cruisePlan_[0]].finishedPortInEvent_ = true;

			// Removes a leading wait step from each type-1 human on map 1.
			for (int i = 0 ; i < maps_[1].humans_[1].Size() ; i ++) {
				Human work = (Human)maps_[1].humans_[1].ElementAt(i);
				int[] script = work.GetFirstScript();
				if (script != null && script[0] == Human.SCR_WAIT) {
					work.script_.RemoveElementAt(0);
				}
			}
			
			for (int i = 0 ; i < maps_.Length ; i ++) {
				if (maps_[i] == null) {
					continue;
				}
				maps_[i].UpdateOffset();
			}
			
			//ギャングゲートデータリセット
			for (int i = 0 ; i < maps_.Length ; i ++) {
				Map map = maps_[i];
				if (map == null) {
					continue;
				}
				
				// update_ stays false while the chips are rebuilt and is set back to true before
				// neighbor and link recalculation.
				map.update_ = false;
				
				for (int j = 0 ; j < map.gangway_.Length ; j ++) {
					int[] gangway = map.gangway_[j];
					MapChip chip;
					int ou = 0;
					
					// Entry 0 of the gangway record is reset to 0. The chip is then read from deck
					// gangway[1], row gangway[3] and column gangway[2].
					gangway[ou ++] = 0;
					chip = map.deck_[gangway[ou]].mapchips_[gangway[ou + 2]][gangway[ou + 1]];
					if (chip == null) {
						// Entry 4 holds the model id, entry 5 the frame and the last entry the
						// gangway type.
						chip = map.Build(gangway[4], gangway[1], gangway[2], gangway[3], true, gangway[5]);
					} else {
						int modelId = chip.GetModelId();
						int frame = chip.GetFrame();
						
						// If the chip already has the right model, only its frame is set.
						// Otherwise the chip is replaced, and the old model id and frame are
						// pushed onto the new chip's under stack.
						if (modelId == gangway[4]) {
							chip.SetFrame(gangway[5]);
						} else {
							map.Destruct(chip);
							chip = map.Build(gangway[4], chip.deck_, chip.xi_, chip.yi_, true, gangway[5]);
							chip.InsertUnderStack(modelId, frame, 0);
						}
					}

					Building building = chip.GetBuilding();
					if (chip.GetModel().type_ == 4) {
						building.gangwayType_ = gangway[gangway.Length - 1];
					}
				}
				
				map.update_ = true;
				
				maps_[i].UpdateNeighborChips();
				maps_[i].UpdateLinkBuildings();
				maps_[i].invalidViewInfo_ = true;
			}

			save_.ints[45] = 3;

			//会話用仲間が重複してギャングゲートに所属することによる
			//動作不良の防止
			Human human = maps_[0].GetWorker(0);
			// The worker is removed from both the allHumans_ and humans_[type_] lists of its old
			// map and added to both lists of map 1, so the two lists stay in step.
			human.map_.allHumans_.RemoveElement(human);
			human.map_.humans_[human.type_].RemoveElement(human);
			human.map_ = maps_[1];
			human.map_.allHumans_.AddElement(human);
			human.map_.humans_[human.type_].AddElement(human);

			MapChip swColChip = human.map_.GetGangwayChip(137, 1);
			// The worker is placed at the center of the chip one column to the right of gangway
			// chip (137, 1).
			int[] swCol = human.map_.deck_[swColChip.deck_].mapchips_[swColChip.yi_][swColChip.xi_ + 1].GetCenter();
			human.deck_ = swColChip.deck_;

			// Clears bit 8192 of the worker's flags before its script is cleared and its state
			// changed.
			human.flag_ = human.flag_ & ~8192;
			human.ClearScript();
			human.SetPosition(swCol[0], swCol[1], 0);
			human.ChangeState(Human.STATE_EMBARK_WAIT);

			popupMessages_.RemoveAllElements();

			ReviseTheater();
		}

		public void NewData() {
			// Null entries are skipped only in chipModels_ and itemData_. The other tables must be
			// fully filled.
			for (int i = 0 ; i < chipModels_.Length ; i ++) {
				if (chipModels_[i] != null) {
					chipModels_[i].NewGame();
				}
			}
			for (int i = 0 ; i < itemData_.Length ; i ++) {
				if (itemData_[i] != null) {
					itemData_[i].NewGame();
				}
			}
			for (int i = 0 ; i < investData_.Length ; i ++) {
				investData_[i].NewGame();
			}
			for (int i = 0 ; i < characters_.Length ; i ++) {
				characters_[i].NewGame();
			}
			for (int i = 0 ; i < countryData_.Length ; i ++) {
				countryData_[i].NewGame();
			}
			for (int i = 0 ; i < areaData_.Length ; i ++) {
				areaData_[i].NewGame();
			}
			for (int i = 0 ; i < excursionEventData_.Length ; i ++) {
				excursionEventData_[i].NewGame();
			}

			for (int i = 0 ; i < chipModels_.Length ; i ++) {
				if (chipModels_[i] != null) {
					chipModels_[i].new_ = false;
				}
			}
			for (int i = 0 ; i < characters_.Length ; i ++) {
				if (characters_[i] != null) {
					characters_[i].new_ = false;
				}
			}
		}

		/**
		 * データの保存
		 */
		public void SaveGame() {
			SaveGame(false);
		}

		/**
		 * データの保存
		 */
		public void SaveGame(bool auto) {
			RecordStore rs = null;
			ByteArrayOutputStream baos = null;

			try {
				// saveLine_ records the step reached, so after an exception its value shows the
				// last stage entered.
				save_.ints[36] = 0;
				
				saveLine_ = 0;
				save_.pros[0].ints = eventNum_;

				saveLine_ = 1;
				// strTable_ starts empty and is written to bins[14] last, after every serializer
				// call above has run.
				strTable_ = new Vector();

				//ポップアップスクリプト
				baos = new ByteArrayOutputStream();
				// Block layout: an entry count, then for each entry a one-byte array length, that
				// many ints, an int count and a string. The length is cast to sbyte, so it must be
				// 127 or less.
				StreamUtil.WriteInt(baos, popupScriptBuffer_.Size());
				saveLine_ = 2;
				for (int i = 0 ; i < popupScriptBuffer_.Size() ; i ++) {
					saveLine_ = 3;
					object[] popupScript = (object[])popupScriptBuffer_.ElementAt(i);
					saveLine_ = 4;
					int[] data = (int[])popupScript[0];
					int count = ((lang.JInteger)popupScript[1]).IntValue();
					string popupMessage = (string)popupScript[2];
					
					saveLine_ = 5;
					StreamUtil.WriteByte(baos, (sbyte)data.Length);
					for (int j = 0 ; j < data.Length ; j ++) {
						StreamUtil.WriteInt(baos, data[j]);
					}
					saveLine_ = 6;
					StreamUtil.WriteInt(baos, count);
					StreamUtil.WriteString(baos, popupMessage);
					
					saveLine_ = 7;
				}
				saveLine_ = 8;
				save_.bins[12] = baos.ToByteArray();
				saveLine_ = 9;
				baos.Close();

				saveLine_ = 10;
				baos = new ByteArrayOutputStream();
				saveLine_ = 11;
				// The count comes from characterSource_ while the entries come from characters_,
				// so characters_ must be at least as long.
				for (int i = 0 ; i < characterSource_.Length ; i ++) {
					saveLine_ = 12;
					characters_[i].Serialize(baos);
					saveLine_ = 13;
				}
				saveLine_ = 14;
				save_.bins[4] = baos.ToByteArray();
				baos.Close();

				saveLine_ = 15;
				baos = new ByteArrayOutputStream();
				StreamUtil.WriteInt(baos, customerTask_.Size());
				for (int i = 0 ; i < customerTask_.Size() ; i ++) {
					int[] task = (int[])customerTask_.ElementAt(i);
					for (int j = 0 ; j < task.Length ; j ++) {
						StreamUtil.WriteInt(baos, task[j]);
					}
				}
				saveLine_ = 17;
				save_.bins[7] = baos.ToByteArray();
				baos.Close();

				saveLine_ = 18;
				baos = new ByteArrayOutputStream();
				// Each map slot gets a presence byte, 0 or 1, with the map's data following only
				// after a 1.
				for (int i = 0 ; i < maps_.Length ; i ++) {
					if (maps_[i] == null) {
						StreamUtil.WriteByte(baos, 0);
						continue;
					}
					StreamUtil.WriteByte(baos, 1);
					maps_[i].Serialize(baos);
				}
				save_.bins[2] = baos.ToByteArray();
				baos.Close();
				
				baos = new ByteArrayOutputStream();
				SerializeHumans(baos, allHumans_);
				save_.bins[3] = baos.ToByteArray();
				baos.Close();

				saveLine_ = 19;
				baos = new ByteArrayOutputStream();
				StreamUtil.WriteInt(baos, itemData_.Length);
				for (int i = 0 ; i < itemData_.Length ; i ++) {
					itemData_[i].Serialize(baos);
				}
				save_.bins[5] = baos.ToByteArray();
				baos.Close();

				saveLine_ = 21;
				baos = new ByteArrayOutputStream();
				StreamUtil.WriteInt(baos, investData_.Length);
				for (int i = 0 ; i < investData_.Length ; i ++) {
					investData_[i].Serialize(baos);
				}
				save_.bins[10] = baos.ToByteArray();
				baos.Close();

				saveLine_ = 22;
				save_.bins[1] = IntToByteArray(haveChipModels_);

				saveLine_ = 23;
				baos = new ByteArrayOutputStream();
				StreamUtil.WriteInt(baos, delayEvents_.Size());
				for (int i = 0 ; i < delayEvents_.Size() ; i ++) {
					DelayEvent data = (DelayEvent)delayEvents_.ElementAt(i);
					data.Serialize(baos);
				}
				save_.bins[0] = baos.ToByteArray();
				baos.Close();

				saveLine_ = 24;
				baos = new ByteArrayOutputStream();
				// Writes the 2 x 2 x 8 = 32 report values in order.
				for (int i = 0 ; i < recordReports_.Length ; i ++) {
					for (int j = 0 ; j < recordReports_[i].Length ; j ++) {
						for (int k = 0 ; k < recordReports_[i][j].Length ; k ++) {
							StreamUtil.WriteLong(baos, recordReports_[i][j][k]);
						}
					}
				}
				save_.bins[6] = baos.ToByteArray();
				baos.Close();

				saveLine_ = 25;
				baos = new ByteArrayOutputStream();
				for (int i = 0 ; i < chipModels_.Length ; i ++) {
					if (chipModels_[i] != null) {
						chipModels_[i].Serialize(baos);
					}
				}
				save_.bins[9] = baos.ToByteArray();
				baos.Close();
				
				saveLine_ = 26;
				baos = new ByteArrayOutputStream();
				for (int i = 0 ; i < countryData_.Length ; i ++) {
					if (countryData_[i] != null) {
						countryData_[i].Serialize(baos);
					}
				}
				save_.bins[15] = baos.ToByteArray();
				baos.Close();
				
				baos = new ByteArrayOutputStream();
				for (int i = 0 ; i < areaData_.Length ; i ++) {
					if (areaData_[i] != null) {
						areaData_[i].Serialize(baos);
					}
				}
				save_.bins[16] = baos.ToByteArray();
				baos.Close();
				
				baos = new ByteArrayOutputStream();
				// The task count is written as one signed byte, and each task's ints have no
				// length prefix.
				StreamUtil.WriteByte(baos, (sbyte)lodgingLog_.Size());
				for (int i = 0 ; i < lodgingLog_.Size() ; i ++) {
					int[] task = (int[])lodgingLog_.ElementAt(i);
					for (int j = 0 ; j < task.Length ; j ++) {
						StreamUtil.WriteInt(baos, task[j]);
					}
				}
				save_.bins[13] = baos.ToByteArray();
				baos.Close();

				saveLine_ = 30;
				baos = new ByteArrayOutputStream();
				StreamUtil.WriteByte(baos, (sbyte)cruisePlan_.Length);
				for (int i = 0 ; i < cruisePlan_.Length ; i ++) {
					StreamUtil.WriteByte(baos, (sbyte)cruisePlan_[i]);
				}
				save_.bins[17] = baos.ToByteArray();
				baos.Close();

				baos = new ByteArrayOutputStream();
				StreamUtil.WriteByte(baos, (sbyte)excursionEventData_.Length);
				for (int i = 0 ; i < excursionEventData_.Length ; i ++) {
					excursionEventData_[i].Serialize(baos);
				}
				save_.bins[18] = baos.ToByteArray();
				baos.Close();		
				
				//課題回答記録
				baos = new ByteArrayOutputStream();
				for (int i = 0; i < greatestExamRank_.Length; i++) {
					StreamUtil.WriteInt(baos, greatestExamRank_[i]);
				}
				for (int i = 0; i < greatestExamScore_.Length; i++) {
					StreamUtil.WriteInt(baos, greatestExamScore_[i]);
				}
				StreamUtil.WriteInt(baos, examSection_);
				StreamUtil.WriteInt(baos, examChara_);
				for (int i = 0; i < examScore_.Length; i++) {
					StreamUtil.WriteInt(baos, examScore_[i]);
				}
				for (int i = 0; i < examMaxScore_.Length; i++) {
					StreamUtil.WriteInt(baos, examMaxScore_[i]);
				}
				for (int i = 0; i < sectionCount_.Length; i++) {
					StreamUtil.WriteInt(baos, sectionCount_[i]);
				}
				for (int i = 0; i < examLog_.Length; i++) {
					examLog_[i].Serialize(baos);
				}
				StreamUtil.WriteShort(baos, (short)examVoteCount_.Length);
				for (int i = 0; i < examVoteCount_.Length; i++) {
					StreamUtil.WriteInt(baos, examVoteCount_[i]);
				}
				for (int i = 0; i < sectionLatestExam_.Length; i++) {
					for(int j = 0; j < sectionLatestExam_[i].Length; j++){
						StreamUtil.WriteInt(baos, sectionLatestExam_[i][j]);
					}
				}
				save_.bins[11] = baos.ToByteArray();
				baos.Close();
				
				//トーク話題
				baos = new ByteArrayOutputStream();
				StreamUtil.WriteInt(baos, strTable_.Size());
				for (int i = 0; i < strTable_.Size(); i++) {
					StreamUtil.WriteString(baos, (string)strTable_.ElementAt(i));
				}
				save_.bins[14] = baos.ToByteArray();
				baos.Close();

				rs = RecordStore.OpenRecordStore(0);
				// Example record numbers: manual slot 0 uses record 1, manual slot 1 uses record
				// 2, and auto slot 0 uses record 3.
				rs.WriteRecord((auto ? 3 : 1) + currentSaveSlot_, save_.ToByteArray());
	
				saveLine_ = 31;
				// Packs three values as decimal fields: 3, 5 and 2 give 30502.
				sysSave_.ints[(auto ? 8 : 6) + currentSaveSlot_] = save_.ints[0] * 100 * 100 + save_.ints[1] * 100 + save_.ints[2];
				sysSave_.strs[(auto ? 8 : 4) + currentSaveSlot_] = lang.JString.ValueOf(save_.lngs[0]);
				sysSave_.strs[(auto ? 6 : 2) + currentSaveSlot_] = save_.strs[0];
				
				saveLine_ = 32;
				SaveSystem();

				saveLine_ = 33;
				if (Config.PRINT) {
				    int len;
				    
				    len = save_.ToByteArray().Length;
				    // Example: 2560 bytes prints 2560 / 1024 = 2 and 512 * 100 / 1024 = 50, shown
				    // as 2.50kb.
				    if (Config.PRINT) Log.Info("save:" + len + "byte (" + len / 1024 + "." + len % 1024 * 100 / 1024 + "kb)", null);
				}

				saveLine_ = 34;
			} finally {
				// Closes whichever buffer was open when an exception stopped the steps above.
				if (baos != null) {
					baos.Close();
				}
				baos = null;
				if (rs != null) {
					rs.CloseRecordStore();
				}
				rs = null;
			}
		}

		public void LoadGame(int slot) {
			LoadGame(slot, false);
		}

	}
}
