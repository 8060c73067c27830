/*
 * Restores a saved game from a record store and provides drawing helpers for windows, boxes,
 * sprites and people. LoadGame reads one save record into a property set, then decodes its binary
 * blobs into the maps, characters, humans, items, events and exam data. Each blob is read in a
 * fixed order, and later steps rely on earlier ones: humans join maps that are already loaded, and
 * ReviseTheater needs the delay events and invest data. It then runs fix-up passes over map 0 and
 * finally empties every blob. The drawing methods cut sprite cells out of Seb sprite banks, and
 * the shorter overloads fill in default arguments for the longer ones.
 */
using System;
using bririlin;
using bririlin.unity.io;
using bririlin.unity.util;
namespace main
{
    public partial class AppData
    {
        /// <summary>
        /// Loads the save in the given slot, or its automatic save when auto is true. Any exception
        /// from reading or parsing propagates to the caller once the finally block has closed the
        /// open stream and store. The trailing clean-up only runs after a successful load.
        /// </summary>
        public void LoadGame(int slot, bool auto)
        {
            RecordStore recordStore = null;
            java.io.ByteArrayInputStream input = null;
            this.currentSaveSlot_ = slot;
            // The slot is written into system-save entry 10 and persisted before the try block, so
            // it stays recorded even if the load below fails.
            this.sysSave_.ints[10] = slot;
            this.SaveSystem();
            try {
                recordStore = RecordStore.OpenRecordStore(0);
                int count;
                // Manual saves come from record 1 + slot and automatic saves from record 3 + slot;
                // for example slot 1 reads record 2, or record 4 when auto is true.
                byte[] saveData = RecordStore.ReadRecord(0, (auto ? 3 : 1) + this.currentSaveSlot_);
                this.save_ = new bririlin.unity.util.Property(defSaveP_, defSaveI_, defSaveL_, defSaveS_,
                                                           defSaveB_);
                this.save_.Load(saveData);
                this.save_.ints[10] = 1;
                this.NewData();
                recordStore = null;
                bririlin.unity.util.JarInflater inflater = null;
                try {
                    // Record 9 of store 1 feeds a JarInflater that stays open while the maps are
                    // constructed, and the inner finally closes it.
                    recordStore = RecordStore.OpenRecordStore(1);
                    inflater = new bririlin.unity.util.JarInflater(recordStore.ReadRecord(9));
                    this.maps_[0] = new game.Map(0);
                    this.maps_[1] = null;
                    // A second map is built only when save int 42 is not -1; otherwise maps_[1]
                    // stays null.
                    if (this.save_.ints[42] != -1) {
                        this.maps_[1] = new game.Map(1);
                    }
                } catch(Exception e) {
                    throw e;
                } finally {
                    if (inflater != null) {
                        inflater.Close();
                    }
                    inflater = null;
                    if (recordStore != null) {
                        recordStore.CloseRecordStore();
                    }
                    recordStore = null;
                }
                this.strTable_ = new java.util.Vector();
                // The string-table blob is optional: an empty blob leaves strTable_ empty.
                // Otherwise it holds an int count followed by that many strings.
                if (this.save_.bins[14].Length > 0) {
                    input = new java.io.ByteArrayInputStream(this.save_.bins[14]);
                    count = StreamUtil.ReadInt(input);
                    int i = 0;
                    while (i < count) {
                        this.strTable_.AddElement(StreamUtil.ReadString(input));
                        i++;
                    }
                    input.Close();
                }
                // Each popup entry is a byte length n, then n ints, an int number and a string. It
                // is stored as an object array of the int array, a boxed JInteger and the text.
                input = new java.io.ByteArrayInputStream(this.save_.bins[12]);
                this.popupScriptBuffer_ = new java.util.Vector();
                count = StreamUtil.ReadInt(input);
                int popupIndex = 0;
                while (popupIndex < count) {
                    int[] values = new int[StreamUtil.ReadByte(input)];
                    int valueIndex = 0;
                    while (valueIndex < values.Length) {
                        values[valueIndex] = StreamUtil.ReadInt(input);
                        valueIndex++;
                    }
                    int number = StreamUtil.ReadInt(input);
                    string text = StreamUtil.ReadString(input);
                    this.popupScriptBuffer_.AddElement(new object[] {
                        values,
                        new java.lang.JInteger(number),
                        text
                    });
                    popupIndex++;
                }
                input.Close();
                // One Character is built per source entry, and AdjustDataList may then change the
                // array. Blob 4 is deserialized against the adjusted array, so it must hold
                // exactly one record per adjusted entry in the same order.
                this.characters_ = new data.Character[this.characterSource_.Length];
                int charaIndex = 0;
                while (charaIndex < this.characterSource_.Length) {
                    this.characters_[charaIndex] = new data.Character(charaIndex, this.characterSource_[charaIndex]);
                    charaIndex++;
                }
                this.characters_ = this.AdjustDataList(this.characters_, 1);
                input = new java.io.ByteArrayInputStream(this.save_.bins[4]);
                charaIndex = 0;
                while (charaIndex < this.characters_.Length) {
                    this.characters_[charaIndex].Deserialize(input);
                    charaIndex++;
                }
                input.Close();
                // Customer tasks are an int count followed by five ints per task. For example, a
                // count of 2 is followed by 10 ints.
                input = new java.io.ByteArrayInputStream(this.save_.bins[7]);
                count = StreamUtil.ReadInt(input);
                this.customerTask_ = new java.util.Vector();
                int taskIndex = 0;
                while (taskIndex < count) {
                    int[] task = new int[5];
                    int taskValue = 0;
                    while (taskValue < task.Length) {
                        task[taskValue] = StreamUtil.ReadInt(input);
                        taskValue++;
                    }
                    this.customerTask_.AddElement(task);
                    taskIndex++;
                }
                input.Close();
                // Each map slot in blob 2 starts with a flag byte, and only a flag of 1 means that
                // map's data follows.
                input = new java.io.ByteArrayInputStream(this.save_.bins[2]);
                int mapIndex = 0;
                while (mapIndex < this.maps_.Length) {
                    if (StreamUtil.ReadByte(input) == 1) {
                        this.maps_[mapIndex].Deserialize(input);
                    }
                    mapIndex++;
                }
                input.Close();
                input = new java.io.ByteArrayInputStream(this.save_.bins[3]);
                // Each human is added to its map's full list and to the list for its type_. This
                // uses the map_ set during DeserializeHumans, so the maps have to be loaded first.
                this.allHumans_ = this.DeserializeHumans(input);
                input.Close();
                int humanIndex = 0;
                while (humanIndex < this.allHumans_.Size()) {
                    game.Human human = ((game.Human)this.allHumans_.ElementAt(humanIndex));
                    human.map_.allHumans_.AddElement(human);
                    human.map_.humans_[human.type_].AddElement(human);
                    humanIndex++;
                }
                // eventNum_ is sized from eventData_, and the saved ints of pros[0] fill it from
                // index 0; entries past the saved length stay 0.
                this.eventNum_ = new int[this.eventData_.Length];
                java.lang.JSystem.Arraycopy(this.save_.pros[0].ints, 0, this.eventNum_, 0, this.save_.pros[0].ints.Length);
                int itemIndex = 0;
                // Every item is first reset to its new-game state, so items beyond the saved count
                // keep their defaults.
                while (itemIndex < this.itemData_.Length) {
                    this.itemData_[itemIndex].NewGame();
                    itemIndex++;
                }
                input = new java.io.ByteArrayInputStream(this.save_.bins[5]);
                count = StreamUtil.ReadInt(input);
                itemIndex = 0;
                // Reading stops at the smaller of the saved count and the array length, and saved
                // records beyond the array are never read.
                while (itemIndex < count && itemIndex < this.itemData_.Length) {
                    this.itemData_[itemIndex].Deserialize(input);
                    itemIndex++;
                }
                input.Close();
                input = new java.io.ByteArrayInputStream(this.save_.bins[10]);
                count = StreamUtil.ReadInt(input);
                int investIndex = 0;
                // Invest records follow the same count-bounded rule as items but are not reset
                // first.
                while (investIndex < count && investIndex < this.investData_.Length) {
                    this.investData_[investIndex].Deserialize(input);
                    investIndex++;
                }
                input.Close();
                this.delayEvents_ = new java.util.Vector();
                input = new java.io.ByteArrayInputStream(this.save_.bins[0]);
                count = StreamUtil.ReadInt(input);
                int delayIndex = 0;
                while (delayIndex < count) {
                    game.DelayEvent delayEvent = new game.DelayEvent();
                    delayEvent.Deserialize(input);
                    this.delayEvents_.AddElement(delayEvent);
                    delayIndex++;
                }
                input.Close();
                // Ownership flags for chip models are expanded from blob 1 into an int array as
                // long as chipModels_.
                this.haveChipModels_ = this.SbyteArrayToInt(this.save_.bins[1], this.chipModels_.Length);
                input = new java.io.ByteArrayInputStream(this.save_.bins[6]);
                try {
                    // Blob 6 holds 2 x 2 x 8 = 32 longs, read with the last index varying fastest.
                    // Any exception while reading ends this step silently and keeps whatever was
                    // read before it.
                    this.recordReports_ = java.util.JTool.MakeArray<long[][][]>(new int[] {2,2,8});
                    int first = 0;
                    while (first < this.recordReports_.Length) {
                        int second = 0;
                        while (second < this.recordReports_[first].Length) {
                            int third = 0;
                            while (third < this.recordReports_[first][second].Length) {
                                this.recordReports_[first][second][third] = StreamUtil.ReadLong(input);
                                third++;
                            }
                            second++;
                        }
                        first++;
                    }
                } catch(Exception) {
                }
                input.Close();
                input = new java.io.ByteArrayInputStream(this.save_.bins[9]);
                int modelIndex = 0;
                // Only non-null chip models consume data, so blob 9 holds records just for the
                // non-null positions, in index order; countries and areas below follow the same
                // rule.
                while (modelIndex < this.chipModels_.Length) {
                    if (this.chipModels_[modelIndex] != null) {
                        this.chipModels_[modelIndex].Deserialize(input);
                    }
                    modelIndex++;
                }
                input.Close();
                input = new java.io.ByteArrayInputStream(this.save_.bins[15]);
                int countryIndex = 0;
                while (countryIndex < this.countryData_.Length) {
                    if (this.countryData_[countryIndex] != null) {
                        this.countryData_[countryIndex].Deserialize(input);
                    }
                    countryIndex++;
                }
                input.Close();
                input = new java.io.ByteArrayInputStream(this.save_.bins[16]);
                int areaIndex = 0;
                while (areaIndex < this.areaData_.Length) {
                    if (this.areaData_[areaIndex] != null) {
                        this.areaData_[areaIndex].Deserialize(input);
                    }
                    areaIndex++;
                }
                input.Close();
                this.lodgingLog_ = new java.util.Vector();
                // The lodging log is optional: an empty blob leaves it empty. Otherwise it holds a
                // byte count followed by four ints per entry.
                if (this.save_.bins[13].Length > 0) {
                    input = new java.io.ByteArrayInputStream(this.save_.bins[13]);
                    count = StreamUtil.ReadByte(input);
                    int logIndex = 0;
                    while (logIndex < count) {
                        int[] log = new int[4];
                        int logValue = 0;
                        while (logValue < log.Length) {
                            log[logValue] = StreamUtil.ReadInt(input);
                            logValue++;
                        }
                        this.lodgingLog_.AddElement(log);
                        logIndex++;
                    }
                    input.Close();
                }
                input = new java.io.ByteArrayInputStream(this.save_.bins[17]);
                // The cruise plan is a byte count followed by that many byte values, so it holds
                // at most 255 entries.
                count = StreamUtil.ReadByte(input);
                this.cruisePlan_ = new int[count];
                int planIndex = 0;
                while (planIndex < this.cruisePlan_.Length) {
                    this.cruisePlan_[planIndex] = StreamUtil.ReadByte(input);
                    planIndex++;
                }
                input.Close();
                input = new java.io.ByteArrayInputStream(this.save_.bins[18]);
                // Excursion events use a byte count and, like items, stop at the smaller of the
                // count and the array length.
                count = StreamUtil.ReadByte(input);
                int excursionIndex = 0;
                while (excursionIndex < count && excursionIndex < this.excursionEventData_.Length) {
                    this.excursionEventData_[excursionIndex].Deserialize(input);
                    excursionIndex++;
                }
                input.Close();
                // Blob 11 has a fixed layout. It holds 4 ranks, 4 best scores, the section and
                // chara ints, 4 scores, 4 max scores and 4 section counts. Then comes one
                // ExamLogRecord per existing examLog_ slot, a short count of vote ints, and
                // finally 4 x 4 ints.
                this.greatestExamRank_ = new int[4];
                this.greatestExamScore_ = new int[4];
                input = new java.io.ByteArrayInputStream(this.save_.bins[11]);
                int examIndex = 0;
                while (examIndex < this.greatestExamRank_.Length) {
                    this.greatestExamRank_[examIndex] = StreamUtil.ReadInt(input);
                    examIndex++;
                }
                examIndex = 0;
                while (examIndex < this.greatestExamScore_.Length) {
                    this.greatestExamScore_[examIndex] = StreamUtil.ReadInt(input);
                    examIndex++;
                }
                this.examScore_ = new int[4];
                this.examMaxScore_ = new int[4];
                this.sectionCount_ = new int[4];
                this.examSection_ = StreamUtil.ReadInt(input);
                this.examChara_ = StreamUtil.ReadInt(input);
                examIndex = 0;
                while (examIndex < this.examScore_.Length) {
                    this.examScore_[examIndex] = StreamUtil.ReadInt(input);
                    examIndex++;
                }
                examIndex = 0;
                while (examIndex < this.examMaxScore_.Length) {
                    this.examMaxScore_[examIndex] = StreamUtil.ReadInt(input);
                    examIndex++;
                }
                examIndex = 0;
                while (examIndex < this.sectionCount_.Length) {
                    this.sectionCount_[examIndex] = StreamUtil.ReadInt(input);
                    examIndex++;
                }
                examIndex = 0;
                while (examIndex < this.examLog_.Length) {
                    this.examLog_[examIndex] = new game.ExamLogRecord();
                    this.examLog_[examIndex].Deserialize(input);
                    examIndex++;
                }
                count = StreamUtil.ReadShort(input);
                this.examVoteCount_ = new int[count];
                examIndex = 0;
                while (examIndex < this.examVoteCount_.Length) {
                    this.examVoteCount_[examIndex] = StreamUtil.ReadInt(input);
                    examIndex++;
                }
                this.sectionLatestExam_ = java.util.JTool.MakeArray<int[][]>(new int[] {4,4});
                int section = 0;
                while (section < this.sectionLatestExam_.Length) {
                    int latest = 0;
                    while (latest < this.sectionLatestExam_[section].Length) {
                        this.sectionLatestExam_[section][latest] = StreamUtil.ReadInt(input);
                        latest++;
                    }
                    section++;
                }
                input.Close();
                // This runs only after delayEvents_ and investData_ are loaded, because
                // ReviseTheater reads both.
                this.ReviseTheater();
                mapIndex = 0;
                while (mapIndex < this.maps_.Length) {
                    if (this.maps_[mapIndex] != null) {
                        // DeserializeFinal runs for maps and then humans once every blob has been
                        // read, so it can refer to any loaded data.
                        this.maps_[mapIndex].DeserializeFinal();
                    }
                    mapIndex++;
                }
                humanIndex = 0;
                while (humanIndex < this.allHumans_.Size()) {
                    ((game.Human)this.allHumans_.ElementAt(humanIndex)).DeserializeFinal();
                    humanIndex++;
                }
                // The excursion chip is marked as owned when its model state is 1, it is not yet
                // owned, and map 0 holds no placed instance of it.
                if (((this.chipModels_[CHIP_EXCURSION].state_ == 1 && this.haveChipModels_[CHIP_EXCURSION] == 0) &&
                     this.maps_[0].modelTable_[CHIP_EXCURSION].Size() == 0)) {
                    this.haveChipModels_[CHIP_EXCURSION] = 1;
                }
                // On the open deck, empty outdoor chips get model 26. The scan skips a 2-chip
                // border on three sides and 10 rows at the bottom; for example, 30 rows scans rows
                // 2 to 19.
                game.Map map = this.maps_[0];
                int openDeck = (map.GetOpenDeck());
                game.MapChip[][] mapchips = map.deck_[map.GetOpenDeck()].mapchips_;
                int row = 2;
                while (row < (mapchips.Length - 10)) {
                    int col = 2;
                    while (col < (mapchips[row].Length - 2)) {
                        game.MapChip chip = mapchips[row][col];
                        if (chip != null) {
                            if ((chip.CheckOutdoor() && chip.IsEmptyChip())) {
                                map.Build(26, chip.deck_, chip.xi_, chip.yi_, true);
                            }
                        }
                        col++;
                    }
                    row++;
                }
                // Empty chips from the open deck upward are filled with model 26. On the last
                // deck, rows below expandPoint_ are skipped, and on the other decks outdoor chips
                // are skipped.
                game.Building[] typeBuildings = (map.GetTypeMapChips(16));
                int deckIndex = openDeck;
                while (deckIndex < map.deck_.Length) {
                    game.Deck deck = (map.deck_[deckIndex]);
                    mapchips = deck.mapchips_;
                    row = 2;
                    while (row < (mapchips.Length - 10)) {
                        int col = 2;
                        while (col < (mapchips[row].Length - 2)) {
                            game.MapChip chip = mapchips[row][col];
                            if (chip != null && chip.IsEmptyChip()) {
                                bool skip;
                                if (deckIndex == (map.deck_.Length - 1)) {
                                    skip = deck.expandPoint_ < row;
                                } else {
                                    skip = chip.CheckOutdoor();
                                }
                                if (!skip) {
                                    bool canBuild = true;
                                    // On decks above the open deck, chips inside a 3-wide, 5-high
                                    // area next to each model-16 building on the deck below are
                                    // left empty. For example, a 2x2 building at (10, 8) gives
                                    // left 9 and top 6, which blocks x 9 to 11 and y 6 to 10.
                                    if (openDeck < deckIndex) {
                                        int buildingIndex = 0;
                                        while (buildingIndex < typeBuildings.Length) {
                                            if (typeBuildings[buildingIndex].mapchip_.deck_ == (deckIndex - 1)) {
                                                data.ChipModel model = typeBuildings[buildingIndex].model_;
                                                int left = (typeBuildings[buildingIndex].mapchip_.xi_ -
                                                            (model.sizeWidth_ - 1));
                                                int top = (typeBuildings[buildingIndex].mapchip_.yi_ -
                                                           (model.sizeHeight_ - 1));
                                                top = (top - 1);
                                                int areaWidth = 3;
                                                int areaHeight = 5;
                                                if ((((left <= chip.xi_) && (chip.xi_ < (left + areaWidth))) &&
                                                     ((top <= chip.yi_) && (chip.yi_ < (top + areaHeight))))) {
                                                    canBuild = false;
                                                }
                                            }
                                            buildingIndex++;
                                        }
                                    }
                                    if (canBuild) {
                                        map.Build(26, chip.deck_, chip.xi_, chip.yi_, true);
                                    }
                                }
                            }
                            col++;
                        }
                        row++;
                    }
                    deckIndex++;
                }
                // Single-cell buildings from GetMapChips(65536) whose model passes CheckSpace for
                // their frame, and whose chip has nothing underneath, get an under-stack entry of
                // model 26, frame 0.
                foreach (game.Building building in this.maps_[0].GetMapChips(65536)) {
                    data.ChipModel model = building.model_;
                    if ((((model != null) && ((model.sizeWidth_ * model.sizeHeight_) == 1)) &&
                         (model.CheckSpace(building.frame_) && (building.mapchip_.GetUnderStackSize() == 0)))) {
                        building.mapchip_.AddUnderStack(26, 0);
                    }
                }
                // On every deck from the open deck up, a model 108 chip at frame 36 is checked
                // against its right neighbour. Unless that neighbour is model 142 at frame 0, the
                // chip becomes frame 7 when nothing is underneath, and is destructed otherwise.
                deckIndex = openDeck;
                while (deckIndex < map.deck_.Length) {
                    mapchips = map.deck_[deckIndex].mapchips_;
                    row = 0;
                    while (row < mapchips.Length) {
                        int col = 0;
                        while (col < mapchips[row].Length) {
                            if (mapchips[row][col] != null) {
                                game.MapChip chip = mapchips[row][col];
                                if (chip.GetModelId() == 108) {
                                    if (chip.GetFrame() == 36) {
                                        if ((mapchips[row][col + 1].GetModelId() != 142 ||
                                             mapchips[row][col + 1].GetFrame() != 0)) {
                                            if (chip.GetUnderStackSize() == 0) {
                                                chip.SetFrame(7);
                                            } else {
                                                map.Destruct(chip);
                                            }
                                        }
                                    }
                                    int stackIndex = 0;
                                    while (stackIndex < chip.GetUnderStackSize()) {
                                        // Under-stack entries of model 108, frame 36 get frame 7
                                        // written into the returned entry under the same neighbour
                                        // test.
                                        short[] underStack = chip.GetUnderStack(stackIndex);
                                        if ((underStack[0] == 108) && (underStack[1] == 36)) {
                                            if ((mapchips[row][col + 1].GetModelId() != 142 ||
                                                 mapchips[row][col + 1].GetFrame() != 0)) {
                                                underStack[1] = 7;
                                            }
                                        }
                                        stackIndex++;
                                    }
                                }
                            }
                            col++;
                        }
                        row++;
                    }
                    deckIndex++;
                }
                // On every deck except the last, the columns just outside indoorLeft_ and
                // indoorRight_ are walled from indoorTop_ to indoorBottom_. Chips that are not
                // model 108 are rebuilt as 108, with frame 7 on the left and 2 on the right. Chips
                // already at 108 keep their frame.
                deckIndex = openDeck;
                while (deckIndex < (map.deck_.Length - 1)) {
                    game.Deck deck = (map.deck_[deckIndex]);
                    mapchips = map.deck_[deckIndex].mapchips_;
                    row = deck.indoorTop_;
                    while (row <= deck.indoorBottom_) {
                        game.MapChip wall = mapchips[row][deck.indoorLeft_ - 1];
                        if (wall != null) {
                            if (wall.GetModelId() != 108) {
                                map.Build(108, wall.deck_, wall.xi_, wall.yi_, true, 7);
                            }
                            // Only on the open deck's bottom row, a wall chip with nothing
                            // underneath gets an under-stack entry of model 11, frame 0.
                            if ((((deckIndex == openDeck) && (row == deck.indoorBottom_)) &&
                                 (wall.GetUnderStackSize() == 0))) {
                                wall.AddUnderStack(11, 0);
                            }
                        }
                        wall = mapchips[row][deck.indoorRight_ + 1];
                        if (wall != null) {
                            if (wall.GetModelId() != 108) {
                                map.Build(108, wall.deck_, wall.xi_, wall.yi_, true, 2);
                            }
                            if ((((deckIndex == openDeck) && (row == deck.indoorBottom_)) &&
                                 (wall.GetUnderStackSize() == 0))) {
                                wall.AddUnderStack(11, 0);
                            }
                        }
                        row++;
                    }
                    deckIndex++;
                }
            } finally {
                if (input != null) {
                    input.Close();
                }
                input = null;
                if (recordStore != null) {
                    recordStore.CloseRecordStore();
                }
                recordStore = null;
            }
            // After a successful load, every blob is replaced by an empty array, so the decoded
            // data lives only in the fields above.
            this.destructSmokes_.RemoveAllElements();
            int binIndex = 0;
            while (binIndex < this.save_.bins.Length) {
                this.save_.bins[binIndex] = new byte[0];
                binIndex++;
            }
        }

        /// <summary>
        /// Resets theater bonuses 44 to 49 (six entries) to state 1. A bonus goes back to state 0
        /// when its term script passes and no pending delay event matches its delay id. Bonus 44
        /// also needs its linked invest entry at state 0.
        /// </summary>
        public void ReviseTheater()
        {
            int bonusId = 44;
            while (bonusId <= 49) {
                data.BonusData bonus = (this.bonusData_[bonusId]);
                bonus.state_ = 1;
                bool termOk = (this.CheckTermScript(bonus.eventTerm_));
                if (termOk) {
                    // For example, if bonus 45's term passes and no delay event has its delay id,
                    // it ends at state 0; a matching delay event keeps it at 1.
                    int delayId = (this.GetDelayId(bonus.eventExec_));
                    bool delayed = false;
                    int i = 0;
                    while (i < this.delayEvents_.Size()) {
                        game.DelayEvent delayEvent = ((game.DelayEvent)(this.delayEvents_.ElementAt(i)));
                        if (delayEvent.delayId_ == delayId) {
                            delayed = true;
                            break;
                        }
                        i++;
                    }
                    if (!delayed) {
                        // For bonus 44 the invest index comes from eventExec_[1][1], so its exec
                        // data must have that entry.
                        if (!(bonusId == 44 && this.investData_[bonus.eventExec_[1][1]].state_ != 0)) {
                            bonus.state_ = 0;
                        }
                    }
                }
                bonusId++;
            }
        }

        /**
		 * ウィンドウを描く
		 */
        public void DrawWindow(bririlin.unity.ui.Graphics g, int GWidth, int GHeight, int GTop, string T_S)
        {
            // The default title centre of 120 is half the 240-wide area that the window is placed
            // in.
            this.DrawWindow(g, GWidth, GHeight, GTop, T_S, 120);
        }

        /**
		 * ウィンドウを描く
		 */
        public void DrawWindow(bririlin.unity.ui.Graphics g, int GWidth, int GHeight, int GTop, string T_S, int center)
        {
            // After the soft-label translation, the text before the last space is translated on
            // its own and rejoined with the suffix, space included. For example, "Shop Menu 3"
            // translates "Shop Menu" and keeps " 3".
            T_S = bririlin.unity.util.Language.TranslateSoftLabel(T_S);
            int spaceIndex = (T_S.LastIndexOf(' '));
            if (spaceIndex != -1) {
                string label = java.lang.StringEx.SubstringJ(T_S, 0, spaceIndex);
                string translated = (bririlin.unity.util.Language.TranslateText(label, true));
                if (label != translated) {
                    T_S = (translated + java.lang.StringEx.SubstringJ(T_S, spaceIndex));
                }
            }
            bririlin.unity.ui.Font font = (g.GetFont((bririlin.unity.ui.Font)null));
            int screenWidth = 240;
            int screenHeight = 240;
            // The window is centred on a square area whose side is 240, then
            // shifted down by GTop.
            int left = (screenWidth / 2 - (GWidth / 2));
            // For example, GWidth 200, GHeight 100 and GTop 10 give left 20 and top 90.
            int top = ((screenHeight / 2 - (GHeight / 2)) + GTop);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0, 12, 64));
            // The frame is drawn in layers: a dark outline, a light fill, a 17-pixel title band
            // outline, a Seb strip stretched to GWidth - 2 and a body outline starting 18 pixels
            // down. Two 1-pixel edge lines at the bottom and right close it.
            g.DrawRect(left - 1, top - 2, GWidth + 1, GHeight + 2);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(184, 222, 254));
            g.FillRect(left, top - 1, GWidth, GHeight);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(153, 200, 255));
            g.DrawRect(left, top - 1, GWidth - 1, 17);
            this.DrawSeb(g, left + 1, top, this.resCom_.seb[10], this.resCom_.img, 0, 1000, 1000, GWidth - 2, -1);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(200, 226, 253));
            g.DrawRect(left, (top - 1) + 18, GWidth - 1, GHeight - 18);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(151, 213, 240));
            g.FillRect(left, (top - 1) + GHeight, GWidth, 1);
            g.FillRect((left + GWidth) - 1, (top - 1) + 18, 1, GHeight - 18);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(245, 255, 250));
            // The title is centred on the center argument rather than on the window, 3 pixels
            // below the frame top.
            g.DrawString(T_S, center - (font.StringWidthF(T_S) / 2f),
                         (top - 1) + 3);
        }

        /**
		 * ボックスを描く
		 */
        public void DrawBox(bririlin.unity.ui.Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2)
        {
            this.DrawBox(g, BoxX1, BoxY1, BoxX2, BoxY2, 0);
        }

        /**
		 * ボックスを描く
		 */
        public void DrawBox(bririlin.unity.ui.Graphics g, int BoxX1, int BoxY1, int BoxX2, int BoxY2, int head)
        {
            // Width and height are the coordinate differences, so BoxX2 and BoxY2 are exclusive. A
            // white fill gets two inset outlines, and frames head to head + 3 of Seb 3 are drawn
            // at the corners: top-left, top-right, bottom-right, then bottom-left.
            int boxWidth = (BoxX2 - BoxX1);
            int boxHeight = (BoxY2 - BoxY1);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0xff, 0xff, 0xff));
            g.FillRect(BoxX1, BoxY1, boxWidth, boxHeight);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(0x9a, 220, 0xfc));
            g.DrawRect(BoxX1, BoxY1, boxWidth - 1, boxHeight - 1);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(133, 190, 240));
            g.DrawRect(BoxX1 + 1, BoxY1 + 1, (boxWidth - 2) - 1, (boxHeight - 2) - 1);
            this.resCom_.seb[3].DrawFrame(g, (float)BoxX1, (float)BoxY1, this.resCom_.img, head, -1);
            this.resCom_.seb[3].DrawFrame(g, (float)BoxX2, (float)BoxY1, this.resCom_.img, head + 1, -1);
            this.resCom_.seb[3].DrawFrame(g, (float)BoxX2, (float)BoxY2, this.resCom_.img, head + 2, -1);
            this.resCom_.seb[3].DrawFrame(g, (float)BoxX1, (float)BoxY2, this.resCom_.img, head + 3, -1);
        }

        /**
		 * 塗りつぶし
		 */
        public void DrawFillArcRect(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int r, int r0, int g0, int b0,
                                    int r1, int g1, int b1)
        {
            // The second colour fills the full rounded rectangle, and the first fills an area
            // inset by 1, leaving a 1-pixel rim in the second colour.
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(r1, g1, b1));
            g.FillRoundRect((float)x, (float)y, (float)w, (float)h, (float)r);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(r0, g0, b0));
            g.FillRoundRect((float)(x + 1), (float)(y + 1), (float)(w - 2), (float)(h - 2), (float)r);
        }

        /**
		 * 塗りつぶし
		 */
        public void DrawFillArcRect(bririlin.unity.ui.Graphics g, int x, int y, int w, int h, int r, int color1, int color2)
        {
            // Same layering as the RGB overload, with packed colours; color2 is the rim and color1
            // the inside.
            g.SetColor(color2);
            g.FillRoundRect((float)x, (float)y, (float)w, (float)h, (float)r);
            g.SetColor(color1);
            g.FillRoundRect((float)(x + 1), (float)(y + 1), (float)(w - 2), (float)(h - 2), (float)r);
        }

        /**
		 * 立体ボックスを描く
		 */
        public void Draw3DBox(bririlin.unity.ui.Graphics g, int offset_x, int offset_y, int width, int height,
                              int[][] colors)
        {
            // colors needs four RGB rows: 0 outlines, 2 draws the top and left inner lines, 3
            // draws the bottom and right inner lines, and 1 fills the interior inset by 2 on each
            // side.
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(colors[0][0], colors[0][1], colors[0][2]));
            g.DrawRect(offset_x, offset_y, width - 1, height - 1);
            int innerX = (offset_x + 1);
            int innerY = (offset_y + 1);
            int innerWidth = (width - 2);
            int innerHeight = (height - 2);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(colors[2][0], colors[2][1], colors[2][2]));
            g.DrawLine((float)innerX, (float)innerY, (float)((innerX + innerWidth) - 1), (float)innerY, (float)1);
            g.DrawLine((float)innerX, (float)(innerY + 1), (float)innerX, (float)((innerY + innerHeight) - 2), (float)1);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(colors[3][0], colors[3][1], colors[3][2]));
            g.DrawLine((float)innerX, (float)((innerY + innerHeight) - 1), (float)((innerX + innerWidth) - 1),
                       (float)((innerY + innerHeight) - 1), (float)1);
            g.DrawLine((float)((innerX + innerWidth) - 1), (float)(innerY + 1), (float)((innerX + innerWidth) - 1),
                       (float)((innerY + innerHeight) - 2), (float)1);
            int fillX = (offset_x + 2);
            int fillY = (offset_y + 2);
            int fillWidth = (width - 4);
            int fillHeight = (height - 4);
            g.SetColor(bririlin.unity.ui.Graphics.GetColorOfRGB(colors[1][0], colors[1][1], colors[1][2]));
            g.FillRect(fillX, fillY, fillWidth, fillHeight);
        }

        /**
		 * アクティブなフォームかどうか
		 */
        public bool IsTopForm(bririlin.unity.form.FormBase formBase)
        {
            bririlin.unity.form.FormManager formManager = (bririlin.unity.form.FormManager.GetInstance());
            // The form counts as top only when it is the same instance that the FormManager
            // returns, compared by reference.
            return (object)formBase == (object)formManager.GetTopForm();
        }

        /**
		 * 背景画像 + 前面画像を1枚の画像
		 */
        public int DrawSeb(bririlin.unity.ui.Graphics g, int x, int y, bririlin.unity.ui.Seb seb, bririlin.unity.ui.Image[] imgs, int frame, int w1000,
                           int h1000)
        {
            // Full-size scaling (1000/1000) and no size overrides, so each sprite uses its own
            // width and height.
            return this.DrawSeb(g, x, y, seb, imgs, frame, w1000, h1000, -1, -1);
        }

        /**
		 * 背景画像 + 前面画像を1枚の画像
		 */
        public int DrawSeb(bririlin.unity.ui.Graphics g, int x, int y, bririlin.unity.ui.Seb seb, bririlin.unity.ui.Image[] imgs, int frame, int w1000,
                           int h1000, int maxWidth, int maxHeight)
        {
            int right = x;
            // w1000 and h1000 are per-mille scales clamped to 0 to 1000. If either is 0, nothing
            // is drawn and x is returned.
            w1000 = Clamp(w1000, 0, 1000);
            h1000 = Clamp(h1000, 0, 1000);
            if ((w1000 <= 0 || h1000 <= 0)) {
                return right;
            }
            // Each sprite entry works as follows: index 1 picks the image, 2 to 3 and 4 to 5 are
            // the source position and size, and 6 to 7 offset the destination. A maxWidth or
            // maxHeight other than -1 replaces the sprite's own size.
            int[][] sprites = (seb.GetSprites(frame));
            int i = 0;
            while (i < sprites.Length) {
                int[] sprite = sprites[i];
                int spriteWidth = maxWidth;
                if (spriteWidth == -1) {
                    spriteWidth = sprite[4];
                }
                int spriteHeight = maxHeight;
                if (spriteHeight == -1) {
                    spriteHeight = sprite[5];
                }
                bririlin.unity.ui.Image image = (imgs[sprite[1]]);
                // Scaled sizes use integer division; for example, width 40 at 500 per-mille draws
                // 20 pixels.
                g.DrawImage(image, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2], sprite[3], spriteWidth * w1000 / 1000,
                            spriteHeight * h1000 / 1000);
                // The return value is the largest right edge drawn. For example, x 10, offset 5
                // and scaled width 20 give 35.
                int spriteRight = ((x + sprite[6]) + (spriteWidth * w1000 / 1000));
                if (right < spriteRight) {
                    right = spriteRight;
                }
                i++;
            }
            return right;
        }

        /**
		 * SebU画像の描画
		 */
        public void DrawSebU(bririlin.unity.ui.Graphics g, int x, int y, bririlin.unity.ui.Seb seb, bririlin.unity.ui.Image[] imgs, int frame, int ucnt)
        {
            // The source x moves right by ucnt cell widths when the whole shifted cell lies
            // strictly inside the image; otherwise the unshifted cell is drawn. For example, x 0,
            // width 16 and ucnt 3 on a 64-wide image gives 64, which is not below 64, so it falls
            // back.
            int[][] sprites = (seb.GetSprites(frame));
            int i = 0;
            while (i < sprites.Length) {
                int[] sprite = sprites[i];
                bririlin.unity.ui.Image image = (imgs[sprite[1]]);
                if ((sprite[2] + (ucnt * sprite[4]) + sprite[4]) < image.GetWidth()) {
                    g.DrawImage(image, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2] + (ucnt * sprite[4]),
                                sprite[3], sprite[4], sprite[5]);
                } else {
                    g.DrawImage(image, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2], sprite[3], sprite[4],
                                sprite[5]);
                }
                i++;
            }
        }

        /**
		 * SebU画像の描画（1層画像用）
		 */
        public void DrawSebU(bririlin.unity.ui.Graphics g, int x, int y, bririlin.unity.ui.Seb seb, bririlin.unity.ui.Image[] imgs, int frame,
                             int layer, int ucnt)
        {
            // Same horizontal cell shift as the other DrawSebU, applied to one sprite chosen by
            // frame and layer.
            int[] sprite = (seb.GetSprite(frame, layer));
            bririlin.unity.ui.Image image = (imgs[sprite[1]]);
            if ((sprite[2] + (ucnt * sprite[4]) + sprite[4]) < image.GetWidth()) {
                g.DrawImage(image, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2] + (ucnt * sprite[4]), sprite[3], sprite[4],
                            sprite[5]);
            } else {
                g.DrawImage(image, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2], sprite[3], sprite[4], sprite[5]);
            }
        }

        /**
		 * SebV画像の描画
		 */
        public void DrawSebV(bririlin.unity.ui.Graphics g, int x, int y, bririlin.unity.ui.Seb seb, bririlin.unity.ui.Image[] imgs, int frame, int vcnt)
        {
            // Vertical counterpart of DrawSebU: the source y moves down by vcnt cell heights when
            // the whole cell fits strictly inside the image height, and otherwise the base cell is
            // drawn.
            int[][] sprites = (seb.GetSprites(frame));
            int i = 0;
            while (i < sprites.Length) {
                int[] sprite = sprites[i];
                bririlin.unity.ui.Image image = (imgs[sprite[1]]);
                if ((sprite[3] + (vcnt * sprite[5]) + sprite[5]) < image.GetHeight()) {
                    g.DrawImage(image, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2],
                                sprite[3] + (vcnt * sprite[5]), sprite[4], sprite[5]);
                } else {
                    g.DrawImage(image, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2], sprite[3], sprite[4],
                                sprite[5]);
                }
                i++;
            }
        }

        /**
		 * 選択した画像を描画
		 */
        public void DrawSeb(bririlin.unity.ui.Graphics g, int x, int y, bririlin.unity.ui.Seb seb, bririlin.unity.ui.Image img, int frame)
        {
            // Every sprite is cut from the single img passed in. Entries with a negative image
            // index are skipped.
            int[][] sprites = (seb.GetSprites(frame));
            int i = 0;
            while (i < sprites.Length) {
                int[] sprite = sprites[i];
                if (sprite[1] >= 0) {
                    g.DrawImage(img, (float)(x + sprite[6]), (float)(y + sprite[7]), sprite[2], sprite[3], sprite[4], sprite[5]);
                }
                i++;
            }
        }

        /**
		 * seb画像の描画を左右反転
		 */
        public void DrawSebReverse(bririlin.unity.ui.Graphics g, int x, int y, bririlin.unity.ui.Seb seb, int frame, bririlin.unity.ui.Image[] imgs)
        {
            // Each sprite is placed at x - offset - width, mirroring its position about x.
            // DrawImage receives the same source rectangle as the other overloads.
            int[][] sprites = (seb.GetSprites(frame));
            int i = 0;
            while (i < sprites.Length) {
                int[] sprite = sprites[i];
                if (sprite[1] >= 0) {
                    g.DrawImage(imgs[sprite[1]], (float)((x - sprite[6]) - sprite[4]), (float)(y + sprite[7]), sprite[2],
                                sprite[3], sprite[4], sprite[5]);
                }
                i++;
            }
        }

        /**
		 * 人物を描く
		 */
        public void DrawHuman(bririlin.unity.ui.Graphics g, int x, int y, int sebId, int frame, game.Human human)
        {
            // Adds flag 4 when BitUtil.Check reports value 1 in the human's flag_. The human's
            // order_, head direction and aura level are passed on as the last three arguments.
            int flag = 0;
            if (bririlin.unity.util.BitUtil.Check(human.flag_, 1)) {
                flag = (flag | 4);
            }
            this.DrawHuman(g, x, y, sebId, frame, human.type_, human.GetCharacter(), flag, (int[])null, human.order_,
                           human.headDir_, human.auraLevel_);
        }

        /**
		 * 人物を描く
		 */
        public void DrawHuman(bririlin.unity.ui.Graphics g, int x, int y, int sebId, int frame, int type, data.Character chara)
        {
            // Forwards with flag 0, no group, -1 for the next two arguments and 0 for the last.
            this.DrawHuman(g, x, y, sebId, frame, type, chara, 0, (int[])null, -1, -1, 0);
        }

        /**
		 * 人物を描く
		 */
        public void DrawHuman(bririlin.unity.ui.Graphics g, int x, int y, int sebId, int frame, int type, data.Character chara,
                              int flag)
        {
            // Like the overload above, but keeps the caller's flag.
            this.DrawHuman(g, x, y, sebId, frame, type, chara, flag, (int[])null, -1, -1, 0);
        }

        /**
		 * 人物を描く
		 */
        public void DrawHuman(bririlin.unity.ui.Graphics g, int x, int y, int sebId, int frame, int type, data.Character chara,
                              int flag, int[] group)
        {
            // Adds the caller's group; the remaining arguments still default to -1, -1 and 0.
            this.DrawHuman(g, x, y, sebId, frame, type, chara, flag, group, -1, -1, 0);
        }

        /**
		 * 人物を描く
		 */
        public void DrawHuman(bririlin.unity.ui.Graphics g, int x, int y, int sebId, int frame, int type, data.Character chara,
                              int flag, int[] group, int gadget)
        {
            // Adds the caller's gadget value; the last two arguments default to -1 and 0.
            this.DrawHuman(g, x, y, sebId, frame, type, chara, flag, group, gadget, -1, 0);
        }

        /**
		 * 人物を描く
		 */
        public void DrawHuman(bririlin.unity.ui.Graphics g, int x, int y, int sebId, int frame, int type, data.Character chara,
                              int flag, int[] group, int gadget, int headDir)
        {
            // Adds the caller's head direction; only the final argument defaults to 0.
            this.DrawHuman(g, x, y, sebId, frame, type, chara, flag, group, gadget, headDir, 0);
        }
    }
}
