/*
 * Works out what a visiting person pays and what a facility visit yields: a satisfaction score for
 * most characters, or exam votes for FLAG_TRUNK characters. It also updates the character's
 * estimation and the exchange/aura meter, queues floating effects, and manages group following.
 * PayVisitCharge and PayVisitSatisfaction are the entry points; both append visitor and action
 * records and can fire one-time events through apdat_. Votes adds to shared exam scores, vote
 * counts and log slots in apdat_, so every vote lowers later votes for the same model.
 * JoinGroupMember, LeaveGroupMember and DissolveGroup keep follow_, followers_ and traceRecords_
 * consistent, and Dispose detaches from groups before clearing references.
 */
using bririlin.common.cfg;
using bririlin.unity.util;

namespace game
{
	public partial class Human
	{
		// 资金
		public int GetVisitCharge(data.ChipModel model, int totalCharge, int affinityBonus, bool pair) {
			data.Character character = GetCharacter();
			int charge = totalCharge;
			int affinity = affinityBonus;
			// Affinity is a percentage, e.g. totalCharge 500 at affinity 120 gives 600; models 58
			// to 60 then get a 1.5x boost when Random(4) returns 0.
			charge = charge * affinity / 100;
			if (model.id_ == 58 || model.id_ == 59 || model.id_ == 60) {
				if (main.AppData.Random(4) == 0) {
					charge = charge * 150 / 100;
				}
			}
			if (auraLevel_ > 0) {
				charge = charge * 120 / 100;
			}
			if (pair) {
				charge = charge * 120 / 100;
			}
			// Re-expresses the charge as a percentage of the character's money and softens it
			// twice; e.g. 200% becomes 40 + 80 = 120, then 80 + 20 = 100.
			int rate = charge * 100 / character.GetMoney();
			if (rate > 40) {
				rate = 40 + (rate - 40) / 2;
			}
			if (rate > 80) {
				rate = 80 + (rate - 80) / 2;
			}
			charge = character.GetMoney() * rate / 100;
			// Integer division rounds down to a multiple of 100, e.g. 1,250 becomes 1,200.
			charge = charge / 100 * 100;
			// The model's own charge is a floor, but the wallet cap is applied last and wins; a
			// negative money_ counts as 0.
			charge = main.AppData.ClampMin(charge, model.GetCharge());
			charge = main.AppData.ClampMax(charge, main.AppData.ClampMin(money_, 0));
			return charge;
		}

		// 满意度进度值增加
		public int PayVisitSatisfaction(Building facility) {
			return PayVisitSatisfaction(facility, false);
		}

		// 满意度进度增加
		public int PayVisitSatisfaction(Building facility, bool pair) {
			// Returns 0, recording nothing, for a null facility or a character with flag 32.
			if (facility == null) {
				return 0;
			}
			data.Character character = GetCharacter();
			if (character.Check(32)) {
				return 0;
			}
			int satisfaction = this.GetVisitSatisfaction(facility);	// 满意度
			bool special = SpecialSatisfaction(facility);
			// A paired visit scales satisfaction by 1.2 and feeds 30 points into the exchange
			// meter.
			if (pair) {
				satisfaction = satisfaction * 120 / 100;
				AddExchangePoint(30);
			}

			// Non-trunk characters get a graded satisfaction score; FLAG_TRUNK characters skip to
			// the voting branch below and always get -1.
			if (!character.Check(FLAG_TRUNK)) {
				int[] satList = {
					10, 22, 34, 38, 42, 47, 52, 57, 62,
					69, 74, 79, 84, 89, 94, 99,
					104, 109, 114, 119, 124, 129, 134, 139, 144, 149,
				};
				// The pass threshold grows with hope_; any hope_ of 25 or more uses the last
				// entry, 149.
				int okSat = satList[main.AppData.ClampMax(character.hope_, satList.Length - 1)];
				int eval = 0;
				if (satisfaction < okSat) {
					eval = 0;
				} else {
					satisfaction -= okSat;
					eval = satisfaction;
				}
				// Excess over the threshold is measured in tenths of the threshold (divisor at
				// least 1). Example: hope_ 0, satisfaction 40 gives excess 30, divisor 1, eval 30,
				// softened to 15 + 7 = 22, then the loop makes it 21.
				eval /= main.AppData.ClampMin(okSat * 10 / 100, 1);
				if (eval > 15) {
					// 会得到高满意度时进度上升话会停不下来
					eval = 15 + (eval - 15) / 2;
				}
				int test = 20;

				// Each pass halves what lies above a threshold that rises by 5 (20, 25, 30...), so
				// very high scores grow ever more slowly.
				for (; eval > test; ) {
					eval = test + (eval - test) / 2;
					test += 5;
				}
				if (eval < 0) {
					eval = 0;
				}
				// Special facilities scale the score by 1.5 and then add 1 + Random(3).
				if (special) {
					eval = eval * 150 / 100;
					eval += 1 + main.AppData.Random(3);
				}
				// Passing -1 as the charge marks a satisfaction-only record; PayVisitCharge passes
				// -1 as the score instead.
				facility.AddVisitorRecord(this, -1, eval);
				this.AddActionRecord(facility, -1, eval);
				if (eval > 0) {
					this.AddEstimation(eval);
				}
				data.ChipModel model = facility.model_;
				// Each listed model fires its event only once, with a message of the first saved
				// string, a tab and the character name.
				if (model.id_ == 53 && !apdat_.CheckAlreadyEvent(232)) {
					apdat_.ExecEvent(232, apdat_.save_.strs[0] + "\t" + character.name_, null);
				}
				if (model.id_ == 60 && !apdat_.CheckAlreadyEvent(233)) {
					apdat_.ExecEvent(233, apdat_.save_.strs[0] + "\t" + character.name_, null);
				}
				if (model.id_ == 138 && !apdat_.CheckAlreadyEvent(234)) {
					apdat_.ExecEvent(234, apdat_.save_.strs[0] + "\t" + character.name_, null);
				}
				if ((model.id_ == 3) && !apdat_.CheckAlreadyEvent(235)) {
					apdat_.ExecEvent(235, apdat_.save_.strs[0] + "\t" + character.name_, null);
				}
				return eval;
			}
			// Voting updates exam state as a side effect. A bubble then has two 15-point chances
			// out of Random(100); ids 41/42 are used when the facility's exam type matches the
			// current section, 39/40 otherwise.
			int v = this.Votes(facility, special);
			data.ChipModel visitModel = facility.model_;
			if (visitModel.examType_ != -1) {
				int r = main.AppData.Random(100);
				if (visitModel.examType_ == apdat_.examSection_) {
					if (r < 15) {
						SetFukidashi(41, 20);
					} else if (r < 30) {
						SetFukidashi(42, 20);
					}
				} else {
					if (r < 15) {
						SetFukidashi(39, 20);
					} else if (r < 30) {
						this.SetFukidashi(40, 20);
					}
				}
			}
			// -1 is returned and recorded as the "no score" marker.
			facility.AddVisitorRecord(this, -1, -1);
			AddActionRecord(facility, -1, -1);
			return -1;
		}

		public int Votes(Building visit, bool special) {
			// Non-exam facilities return 0 without touching any exam state.
			data.ChipModel model = visit.model_;
			if (model.examType_ == -1) {
				return 0;
			}


			return this.Votes(model.id_, visit.GetQuality(), visit.GetAffinityBonus(this.GetCharacter()));
		}

		public int Votes(int modelId, int quality, int affinity) {
			// Points come from quality times a per-section multiplier. Example: section 1, quality
			// 10 gives 40; affinity 140 softens to 120, giving 48; with 3 earlier votes, 48 / 4 =
			// 12.
			data.ChipModel model = apdat_.chipModels_[modelId];
			if (model.examType_ == -1) {
				return 0;
			}
			int count = apdat_.examVoteCount_[modelId];
			int section = model.examType_;
			int point = 0;
			switch (section) {
				case 0:
					point = quality * 7;
					break;
				case 1:
					point = quality * 4;
					break;
				case 2:
					point = quality * 2;
					break;
				case 3:
					// Section 3 softens affinity here and again below, so its deviation is
					// quartered: 180 becomes 140, then 120.
					affinity = 100 + (affinity - 100) / 2;
					int resort = apdat_.countryData_[apdat_.save_.ints[42]].resort_;
					resort = 100 + resort;
					point = quality * 10 * resort / 100;
					break;
			}
			affinity = 100 + (affinity - 100) / 2;
			point = point * affinity / 100;
			if (auraLevel_ > 0) {
				point = point * 120 / 100;
			}
			// count is read before the increment at the end, so the first vote for a model divides
			// by 1.
			point /= count + 1;
			point = main.AppData.Clamp(point, 1, 2000);
			// The section total is kept within 0 and that section's maximum.
			apdat_.examScore_[section] = main.AppData.Clamp(apdat_.examScore_[section] + point, 0, apdat_.examMaxScore_[section]);
			// Slot 0 is the working record. Slot 1 keeps the best score in the current section,
			// and slot 2 the highest priority.
			apdat_.examLog_[0].score_ = point;
			if (model.id_ == 143) {
				apdat_.examLog_[0].item_ = new int[]{apdat_.save_.ints[42]};
			} else if (apdat_.examSection_ == 0 && section == 0 && this.home_ != null) {
				MapChip[][] mapchips =  map_.deck_[this.home_.mapchip_.deck_].mapchips_;
				bool bririlinHome = false;
				if (this.map_.CheckDataRange(this.home_.mapchip_.deck_, this.home_.mapchip_.xi_ + 1, this.home_.mapchip_.yi_)) {
					MapChip chip = mapchips[this.home_.mapchip_.yi_][this.home_.mapchip_.xi_ + 1];
					if (chip != null && chip.GetModelId() == 115) {
						bririlinHome = true;
					}
				}
				if (this.map_.CheckDataRange(this.home_.mapchips_[0][0].deck_, this.home_.mapchips_[0][0].xi_ - 1, this.home_.mapchips_[0][0].yi_)) {
					MapChip chip = mapchips[this.home_.mapchips_[0][0].yi_][this.home_.mapchips_[0][0].xi_ - 1];
					if (chip != null && chip.GetModelId() == 115) {
						bririlinHome = true;
					}
				}
				if (bririlinHome) {
					apdat_.examLog_[0].item_ = new int[1];
				}
			}
			bool record = false;
			if (section == apdat_.examSection_ && apdat_.examLog_[1].score_ < apdat_.examLog_[0].score_) {
				apdat_.examLog_[1] = apdat_.examLog_[0];
				record = true;
			}
			if (apdat_.examLog_[2].GetPriority() < apdat_.examLog_[0].GetPriority()) {
				apdat_.examLog_[2] = apdat_.examLog_[0];
				record = true;
			}
			// Once slot 0 has been copied into slot 1 or 2, it is replaced so that later votes do
			// not overwrite the stored record.
			if (record) {
				apdat_.examLog_[0] = new ExamLogRecord();
			}
			apdat_.examVoteCount_[modelId]++;
			if (Config.PRINT) {
				Log.Info("[" + model.name_ + "] " + point + "pts/" + count + "次", null);
			}
			return point;
		}

		// 支付费
		public int PayVisitCharge(Building facility) {
			return PayVisitCharge(facility, false);
		}

		public int PayVisitCharge(Building facility, bool pair) {
			if (facility == null) {
				return 0;
			}
			// The old balance lets event 126 fire only on the payment that brings money_ from
			// positive to exactly 0.
			int moneyOld = money_;
			if (pair) {
				this.AddExchangePoint(30);
			}
			int charge = this.GetVisitCharge(facility, pair);
			// While enchant_ is 0, three successive payments are surcharged by 50%, 30% and then
			// 10%, after which enchant_ becomes -1. The surcharge is capped by the wallet.
			if (this.enchant_ == 0) {
				if (this.enchantTime_ == 0) {
					charge = charge * 150 / 100;
				} else if (this.enchantTime_ == 1) {
					charge = charge * 130 / 100;
				} else if (this.enchantTime_ == 2) {
					charge = charge * 110 / 100;
				}
				if (this.enchantTime_ == 2) {
					this.enchant_ = -1;
				} else {
					this.enchantTime_++;
				}
				charge = main.AppData.ClampMax(charge, money_);
			}
			if (charge > 0) {
				// The charge is credited through AddMoney and then deducted from this person's
				// money_.
				this.AddMoney(charge);
				money_ -= charge;
			}
			facility.AddVisitorRecord(this, charge, -1);
			this.AddActionRecord(facility, charge, -1);
			// Save slot 70 sums every charge, including zeros.
			apdat_.save_.ints[70] += charge;
			if (moneyOld > 0 && this.money_ == 0 && !apdat_.CheckAlreadyEvent(126)) {
				apdat_.ExecEvent(126, apdat_.save_.strs[0] + "\t" + this.GetCharacter().name_, null);
			}
			return charge;
		}

		public void AddEstimation(int value) {
			data.Character character = GetCharacter();
			// Characters with flag 288 gain no estimation.
			if (character.Check(288)) {
				return;
			}
			// Stores the gain and the pre-change estimation and max, with the frame counter set to
			// 1.
			addSatisfactionValue_ = value;
			addSatisfactionFrame_ = 1;
			estimation_ = character.estimation_;
			estimationMax_ = character.GetEstimationMax();
			character.estimation_ += value;
			// Reaching the maximum wraps the estimation to 0, discarding any overflow.
			if (character.estimation_ >= character.GetEstimationMax()) {
				character.estimation_ = 0;
			}
		}

		public void AddEffectSurplus(int map, int deckNo, int xi, int yi, int x, int y, int value) {
			AddEffect(0, new int[]{value});
		}

		public void AddEffectEstimation(int map, int deckNo, int xi, int yi, int x, int y, int value) {
			AddEffect(1, new int[]{value});
		}

		public void AddEffectNote(int value, float vx, float vy) {
			AddEffect(2, new int[]{value, (int)(vx * 1000f), (int)(vy * 1000f)});
		}

		public void AddEffectBeauty(int ofsx, int ofsy) {
			AddEffect(3, new int[]{ofsx, ofsy});
		}

		private void AddEffect(int type, int[] args) {
			int x = headCenterX_;
			// The effect anchor sits 10 above the head top, and 10 higher while a speech bubble is
			// active or being drawn.
			int y = headTopY_ - 10;
			if ((fukidashiNo_ != -1 && fukidashiDelay_ <= 0) || drawFukidashiNo_ != -1) {
				y -= 10;
			}
			int[] tile = map_.GetCellLocation((int)x_, (int)y_);
			if (type == 2) {
				// Type 2 stores its position times 1000 so it matches the velocities scaled by
				// 1000 in AddEffectNote.
				apdat_.effect_.AddElement(new int[]{type, map_.type_, deck_, tile[0], tile[1], x * 1000, y * 1000, 0, args[0], args[1], args[2], y * 1000});
			} else if (type == 3) {
				// Type 3 is anchored 12 below the head top, plus the caller's offsets.
				y = headTopY_ + 12;
				apdat_.effect_.AddElement(new int[]{type, map_.type_, deck_, tile[0], tile[1], x + args[0], y + args[1], 0});
			} else {
				apdat_.effect_.AddElement(new int[]{type, map_.type_, deck_, tile[0], tile[1], x, y, 0, args[0]});
			}
		}

		public void SetVisitNode(int node) {
			visitNode_ = node;
			// Uses the building being visited, or else home_; with neither, only visitNode_
			// changes.
			Building build = visit_;
			if (build == null) {
				build = home_;
			}
			if (build == null) {
				return;
			}
			data.ChipModel model = build.model_;
			// An out-of-range node stores visitNode_ but leaves the position unchanged.
			if (node < model.nodes_.Length) {
				int[] nodeData = model.nodes_[visitNode_];
				MapChip chip = build.mapchip_;
				int[] iso = apdat_.GetIsometric(chip.xi_, chip.yi_);
				deck_ = chip.deck_;
				// Node entries 2 and 3 offset the building's isometric origin, and entry 4 is
				// passed as the third position argument.
				SetPosition(iso[0] + nodeData[2], iso[1] + nodeData[3], nodeData[4]);
			}
		}

		public int GetExchangeDecimalMax() {
			return 350;
		}

		public void AddExchangePoint(int point) {
			int exchange_old = exchange_;
			int exchangeDec_old = exchangeDecimal_;
			// Each 350 fractional points become one exchange level. Example: 340 + 30 = 370 gives
			// one level and leaves 20.
			exchangeDecimal_ += point;
			int max = GetExchangeDecimalMax();
			int rate = exchangeDecimal_ / max;
			if (rate > 0) {
				exchange_ += rate;
				exchangeDecimal_ %= max;
				if (exchange_ > 2) {
					exchange_ = 2;
					exchangeDecimal_ = max - 1;
				}
				// Reaching level 2 spends both levels on 5 aura levels and resets the meter. So a
				// 1-to-2 step ends below exchange_old and fires no effect, and only a 0-to-1 step
				// sparkles.
				if (exchange_ == 2) {      // 超满了2回了
					auraLevel_ += 5;   // 光环技能等级
					auraTime_ = -1;    // 光环技能持续时间
					exchange_ = 0;
					exchangeDecimal_ = 0;
				}
			}
			if (exchange_old < exchange_) {
				apdat_.AddEffectKirakira(this);
				apdat_.AddEffectExchange(this);
				if (!apdat_.CheckAlreadyEvent(189)) { // 好感度变高啦
					if (0 < apdat_.save_.ints[0] || 6 <= apdat_.save_.ints[1] + 1) {
						MapChip chip = map_.GetMapChip(this.deck_, this.x_, this.y_);
						MapChip chip_from = null;
						// For the message, picks the neighbouring chip with flag 262144 that has
						// the highest exchange_, falling back to the chip the person stands on.
						for (int i = 0; i < main.AppData.DIRECT1.Length; i++) {
							int xi = chip.xi_ + main.AppData.DIRECT1[i][0];
							int yi = chip.yi_ + main.AppData.DIRECT1[i][1];
							if (!chip.map_.CheckDataRange(chip.deck_, xi, yi)) {
								continue;
							}
							MapChip check = chip.map_.deck_[chip.deck_].mapchips_[yi][xi];
							if (check == null || !check.Check(262144)) {
								continue;
							}
							if (chip_from == null || chip_from.exchange_ < check.exchange_) {
								chip_from = check;
							}
						}
						if (chip_from == null) {
							chip_from = chip;
						}
						apdat_.ExecEvent(189, GetCharacter().name_ + "\t" + chip_from.GetModel().name_, null);
					}
				}
			} else if (exchange_old == exchange_) {
				// Example: 80/350 is 22% and 110/350 is 31%; the quarter index rises from 0 to 1,
				// so a sparkle plays.
				int oldExchange = exchangeDec_old * 100 / max;
				int newExchange = exchangeDecimal_ * 100 / max;
				// Without a level-up, sparkle when the fill percentage crosses a multiple of
				// 25.
				if (oldExchange / 25 < newExchange / 25) {
					apdat_.AddEffectKirakira(this);
				}
			}
		}

		public void JoinGroupMember(Human human) {
			if (followers_ == null) {
				followers_ = new java.util.Vector();
			}
			followers_.AddElement(human);
			human.follow_ = this;
			human.followIndex_ = followers_.Size() - 1;
			human.flag_ |= 64;
			// The new member's own followers are re-attached directly to this leader, flattening
			// the group, and their old list and trace buffer are dropped.
			if (human.followers_ != null && human.followers_.Size() > 0) {
				for (int i = 0; i < human.followers_.Size(); i++) {
					Human follower = (Human)human.followers_.ElementAt(i);
					JoinGroupMember(follower);
				}
				human.followers_.RemoveAllElements();
				human.traceRecords_ = null;
			}
			if (this.traceRecords_ == null) {
				// The trace buffer is allocated only on the first join, sized 6 rows per current
				// follower plus 1; later joins do not resize it.
				traceRecords_ = java.util.JTool.MakeArray<int[][]>(new int[] {6 * followers_.Size() + 1, 5});
				traceRecordIndex_ = 0;
				traceRecordNum_ = 0;
				this.RecordTrace();
			}
		}

		public void LeaveGroupMember() {
			LeaveGroupMember(true);
		}

		public void LeaveGroupMember(bool dissolve) {
			if (follow_ == null) {
				return;
			}
			flag_ = BitUtil.Off(flag_, 64);
			follow_.followers_.RemoveElement(this);
			// Only when the last follower leaves with dissolve true does the leader dissolve,
			// which clears its trace buffer.
			if (follow_.followers_.Size() == 0 && dissolve) {
				follow_.DissolveGroup();
			}
			follow_ = null;
			ClearQueue();
			ClearScript();
			ClearTarget();
			ChangeState(0);
		}

		public void DissolveGroup() {
			if (followers_ != null && followers_.Size() > 0) {
				java.util.Vector oldfollowers_ = followers_;
				// Swapping in an empty vector first means each member's LeaveGroupMember removes
				// itself from the new list, not from the one being iterated; passing false stops
				// recursion back into here.
				followers_ = new java.util.Vector();
				for (int i = 0; i < oldfollowers_.Size(); i++) {
					Human human = (Human)oldfollowers_.ElementAt(i);
					human.LeaveGroupMember(false);
				}
				oldfollowers_.RemoveAllElements();
			}
			traceRecords_ = null;
		}

		public void Dispose() {
			// Leaving the group must happen before follow_ is nulled, and dissolving before
			// followers_ is nulled; otherwise the other humans keep stale links.
			if (follow_ != null) {
				LeaveGroupMember();
			}
			map_ = null;
			lastOnMapChip_ = null;
			home_ = null;
			workshop_ = null;
			visit_ = null;
			reserve_ = null;
			traceRecords_ = null;
			follow_ = null;
			vehicle_ = null;
			if (followers_ != null) {
				DissolveGroup();
			}
			followers_ = null;
			if (actionRecord_ != null) {
				actionRecord_.RemoveAllElements();
			}
			actionRecord_ = null;
			if (script_ != null) {
				script_.RemoveAllElements();
			}
			script_ = null;
			positionList_ = null;
			targetModel_ = null;
			paintInfo_ = null;
			excursion_ = null;
		}

		public void ReleaseShipStart() {

		}

		public Human VisitTalk() {
			data.ChipModel model = visit_.model_;
			int[] nodeData = model.nodeTable_[0][queueBaseNode_];
			// Node entries from index 10 onward are (own node, target node) pairs; without them,
			// no talk is possible.
			if (nodeData.Length <= 10) {
				return null;
			}
			java.util.Vector humans = map_.humans_[1];
			for (int i = 0; i < humans.Size(); i++) {
				Human other = (Human)humans.ElementAt(i);
				// Candidates are other humans queued at the same building in STATE_VISIT.
				if (other.queueXi_ == -1 || other.queueBaseNode_ == -1 || other.visit_ != this.visit_ || other.state_ != STATE_VISIT || other == this) {
					continue;
				}
				// On these three facilities, pair talks are skipped when either side is a
				// chimpanzee or bririlin.
				if ((model.id_ == 53 || model.id_ == 55 || model.id_ == 31)
						&& (this.GetCharacter().IsChimpan() || other.GetCharacter().IsChimpan() || this.GetCharacter().IsBririlin() || other.GetCharacter().IsBririlin())) {
					continue;
				}
				int[] target = model.nodeTable_[0][other.queueBaseNode_];
				int targetNode = -1;
				for (int t = 10; t < nodeData.Length; t += 2) {
					int node = nodeData[t];
					if (target[0] == node) {
						targetNode = nodeData[t + 1];
						break;
					}
				}
				// An exchange call needs the two exchange_ levels to sum to at least 2.
				int point = this.exchange_ + other.exchange_;
				int excMin = 2;
				int excRate = 1;
				if (targetNode != -1 && point >= excMin && main.AppData.Random(excRate) == 0) {
					this.AddCommandExchangeCall(other.queueBaseNode_, targetNode);
					other.AddCommandExchangeCallRecv();
				}
				// The first eligible partner is returned even when no exchange command was queued.
				return other;
			}
			return null;
		}

		public Building GetRoom() {
			java.util.Vector buildings = apdat_.maps_[0].modelTypeTable_[0];
			java.util.Vector priority0 = new java.util.Vector();
			java.util.Vector priority1 = new java.util.Vector();
			for (int i = 0; i < buildings.Size(); i++) {
				Building room = (Building)buildings.ElementAt(i);
				// A matching inviteInvest_ returns at once. Otherwise a random empty room is
				// chosen, then the first room under construction without an invite, then null.
				if (room.IsConstructing() && room.inviteInvestId_ == -1) {  // 建设中的房间
					priority1.AddElement(room);
				} else if (room.humans_.Size() == 0) {  // 空房
					priority0.AddElement(room);
				}
				if (inviteInvest_ != -1 && inviteInvest_ == room.inviteInvestId_) {
					return room;
				}
			}
			if (priority0.Size() == 0) {
				if (priority1.Size() > 0) {
					return (Building)priority1.FirstElement();
				}
			} else {
				int rand = main.AppData.Random(priority0.Size()); // 随机的空房
				return (Building)priority0.ElementAt(rand);
			}
			return null;
		}

		public int GetVisitPriority(data.ChipModel model) {
			int value = -1;
			// Returns -1 when the model is not visitable, was the last visit, is model 143, has no
			// VISIT_PARAM row, or is still on a wait without followers.
			if (model == null || !model.Check(16384)) {
				return value;
			}
			if (model.id_ == lastVisitModel_) {
				return value;
			}
			if (model.id_ == 143) {
				return value;
			}
			data.Character character = GetCharacter();
			int[] visitParams = GetVisitParam(model.id_);
			if (visitParams == null) {
				return -1;
			}
			int index = apdat_.GetVisitModelTableId(model.id_);
			bool hasFollower = followers_ != null && followers_.Size() > 0;
			if (!hasFollower && visitWait_[index] > 0) {
				return -1;
			}
			value = 0;
			bool night = apdat_.CheckNightTime();
			if (night) {
				// Column 1 holds the daytime value and column 2 the night value; with followers,
				// column 4 scales the value as a percentage, at least 1.
				value = visitParams[2];  // 夜间
			} else {
				value = visitParams[1];  // 日间
			}
			if (hasFollower) {
				value = main.AppData.ClampMin(value * visitParams[4] / 100, 1);
			}
			if (character.Check(FLAG_TRUNK) && model.examType_ != -1) {
				int section = model.examType_;
				if (apdat_.examMaxScore_[section] > 0) {
					// For trunk voters, the rate falls from 500 to 0 as the section score fills.
					// The value is then raised fivefold for an empty or current section, scaled by
					// the remaining points, and divided by prior votes.
					int rate = 500 - apdat_.examScore_[section] * 500 / apdat_.examMaxScore_[section];
					value = value * rate / 100;
				}
				if (apdat_.examScore_[section] == 0 || apdat_.examSection_ == section) {
					value *= 5;
				}
				value = value * (apdat_.examMaxScore_[section] - apdat_.examScore_[section]) / 10;
				value /= apdat_.examVoteCount_[model.id_] + 1;
			}
			int special = GetSpecialBonus(model.id_);
			if (special != 100) {
				// The bonus deviation is doubled, so 140 becomes 180 and 60 becomes 20.
				special = 100 + (special - 100) * 2;
			}
			value = value * special / 100;
			int waitMax = 0;
			int waitMin = 0;

			int waitRate = 50;
			// Low values proceed only by chance: at 40, it continues only when Random(100) is
			// below 20, and otherwise returns 0.
			if (value <= 50 && value / 2 <= main.AppData.Random(100)) {
				return 0;
			}
			// The result is half the value plus a random part of the other half; e.g. 100 gives 50
			// + Random(50).
			waitMax = value * waitRate / 100;
			waitMin = value - waitMax;
			if (waitMin > 0) {
				waitMax += main.AppData.Random(waitMin);
			}
			return waitMax;
		}

		public void ChangeTimezone() {
			bool night = apdat_.CheckNightTime();
			if (night) {
				flag_ |= FLAG_NEED_SLEEP;
				// 1380 + Random(120) wraps modulo 1440 before the times-60 scale; e.g. Random 90
				// gives 30, so bedtime_ becomes 1800.
				bedtime_ = (1380 + main.AppData.Random(120)) % 1440 * 60;
			}
		}

		private int[] GetVisitParam(int modelId) {
			// Linear search on column 0; returns null when no row matches.
			for (int i = 0; i < VISIT_PARAM.Length; i++) {
				if (VISIT_PARAM[i][0] == modelId) {
					return VISIT_PARAM[i];
				}
			}
			return null;
		}

		public bool CheckOnGangway() {
			MapChip chip = map_.GetMapChip(deck_, x_, y_);
			if (chip == null) {
				return false;
			}
			int model = chip.GetModelId();
			// True only on a chip of one of these four model ids; no chip means false.
			if (model == 123 || model == 124 || model == 137 || model == 125) {
				return true;
			}
			return false;
		}

		public int GetSpecialBonus(int modelId) {
			data.Character character = GetCharacter();
			// Without flag 4608, the bonus is the neutral 100. Otherwise hometown_ picks
			// percentage bonuses, where values under 100 are penalties, and hometowns 5, 11 and
			// any unlisted one stay at 100.
			if (!character.Check(4608)) {
				return 100;
			}
			int hometown = character.hometown_;
			switch (hometown) {
			case 0:
				if (modelId == 131) {
					return 140;
				} else if (modelId == 129) {
					return 140;
				}
				break;
			case 1:
				if (modelId == 133) {
					return 120;
				}
				break;
			case 2:
				if (modelId == 136) {
					return 140;
				} else if (modelId == 54) {
					return 140;
				} else if (modelId == 60) {
					return 120;
				}
				break;
			case 3:
				if (modelId == 133) {
					return 140;
				} else if (modelId == 3) {
					return 140;
				}
				break;
			case 4:
				if (modelId == 134) {
					return 140;
				}
				break;
			case 5:
				break;
			case 6:
				if (modelId == 16) {
					return 140;
				} else if (modelId == 77) {
					return 140;
				}
				break;
			case 7:
				if (modelId == 55) {
					return 140;
				} else if (modelId == 31) {
					return 140;
				} else if (modelId == 132) {
					return 140;
				}
				break;
			case 8:
				if (modelId == 131) {
					return 50;
				}
				break;
			case 9:
				if (modelId == 16) {
					return 120;
				} else if (modelId == 59) {
					return 120;
				}
				break;
			case 10:
				if (modelId == 133) {
					return 120;
				} else if (modelId == 131) {
					return 60;
				} else if (modelId == 132) {
					return 80;
				}
				break;
			case 11:
				break;
			}
			return 100;
		}
	}
}
