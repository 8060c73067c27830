/*
 * Advances one Human by a single step of its behaviour and otherwise works by queueing AddCommand*
 * entries into script_, which later steps carry out. Control checks group following, riding and
 * vehicles first, then returning and excursion flags, and then runs a state machine per type
 * (customer or worker), mostly only once script_ is empty. Vehicles with every follower boarded
 * compute the excursion gains, using a local copy of the country's excursion gauge.
 * GetHighPriorityChip scores candidate buildings by route cost and queue length and keeps the
 * lowest score. WorkerAction plans the walking for embark and excursion workers, based on the map
 * type and save_.ints[45].
 */
namespace game {
    using System;
    using java.util;
    using bririlin.unity.m3d4.util3d;
    using bririlin.unity.util;
    using main;
    using data;

    public partial class Human {
        /// <summary>
        /// The order of checks matters. A follower copies its leader and returns, a rider returns,
        /// and a vehicle is handled and returns, so the guest and worker logic below only runs for
        /// humans acting on their own.
        /// </summary>
        public void Control(int index) {
            // time counts seconds of the day, so hour is time / 3600; for example, time 27000
            // gives hour 7. The wake-up formula below wraps the clock at 86400.
            int time = Human.apdat_.GetTime();
            int hour = time / 3600;
            if (this.follow_ != null) {
                if (this.follow_.type_ == TYPE_CUSTOMER) {
                    // A follower of a customer leaves the group when it has FLAG_RETURN set, or
                    // when it has an excursion and the hour is 7 or later.
                    if (this.Check(FLAG_RETURN)) {
                        this.LeaveGroupMember();
                    } else if (this.excursion_ != null && 7 <= hour) {
                        this.LeaveGroupMember();
                    }
                }
                // follow_ is tested again after the possible LeaveGroupMember calls. While it is
                // still set, the human mirrors a customer leader's state, except home, sleep and
                // room search, which end the grouping. The call then returns, so a follower never
                // runs its own logic.
                if (this.follow_ != null) {
                    if (this.follow_.type_ == TYPE_CUSTOMER && this.state_ != this.follow_.state_) {
                        if (this.follow_.state_ == STATE_HOME || this.follow_.state_ == STATE_SLEEP || this.follow_.state_ == STATE_ROOM_SEARCH) {
                            this.LeaveGroupMember();
                        } else {
                            this.ClearQueue();
                            this.ChangeState(this.follow_.state_);
                        }
                    }
                    return;
                }
            }
            // A riding human does nothing on its own here; its movement is queued by the vehicle
            // or worker that boarded it.
            if (this.state_ == STATE_RIDE) {
                return;
            }
            if (this.type_ == TYPE_VEHICLE) {
                // Only a vehicle with characterIndex_ 3 that is in STATE_VEHICLE_READY and has
                // followers acts. It departs only when every follower is in STATE_RIDE; until
                // then, each call just rechecks.
                if (this.characterIndex_ == 3 && this.state_ == STATE_VEHICLE_READY && this.followers_ != null && this.followers_.Size() > 0) {
                    bool allBoarded = true;
                    for (int i = 0; i < this.followers_.Size(); i++) {
                        Human h = (Human)this.followers_.ElementAt(i);
                        if (h.state_ != STATE_RIDE) {
                            allBoarded = false;
                        }
                    }
                    if (allBoarded) {
                        // The destination is the map chip of the first building in
                        // modelTable_[145]. The vehicle waits, drives there, hides, waits out the
                        // excursion and then enters STATE_EXCURSION_EXEC.
                        MapChip mc = ((Building)this.map_.modelTable_[145].FirstElement()).mapchip_;
                        int xi = mc.xi_;
                        int yi = mc.yi_;
                        this.ChangeState(STATE_NORMAL);
                        this.AddCommandWait(20);
                        this.AddCommandMove(Human.apdat_.GetCellCenter(xi, yi), 0);
                        this.AddCommandState(STATE_HIDE);
                        this.AddCommandExcursionWait();
                        this.AddCommandState(STATE_EXCURSION_EXEC);
                        // nextEvent and gauge are local copies of the progress of the country
                        // selected by save_.ints[42]. They are advanced only inside this loop to
                        // cap each gain and are not written back here; the gains themselves go out
                        // through AddCommandExcursion.
                        CountryData cd = Human.apdat_.countryData_[Human.apdat_.save_.ints[42]];
                        int nextEvent = cd.excursionNextEvent_;
                        int gauge = cd.excursionGauge_;
                        // Worker entries keep weight 0, and every other follower is weighted by
                        // excursionParam_[2]. chosen is the index that RandomChoice returns for
                        // these weights.
                        int[] weights = new int[this.followers_.Size()];
                        for (int k = 0; k < this.followers_.Size(); k++) {
                            Human h = (Human)this.followers_.ElementAt(k);
                            if (h.type_ == TYPE_WORKER) {
                                continue;
                            }
                            weights[k] = h.excursionParam_[2];
                        }
                        int chosen = Human.apdat_.RandomChoice(weights);
                        for (int k = 0; k < this.followers_.Size(); k++) {
                            Human h = (Human)this.followers_.ElementAt(k);
                            if (h.type_ == TYPE_WORKER) {
                                continue;
                            }
                            // A 22-tick wait is queued before each processed follower whose list
                            // index is not 0, which spaces out their individual results.
                            if (k != 0) {
                                this.AddCommandWait(22);
                            }
                            bool boosted = false;
                            // A follower is boosted when it is the one chosen or when its
                            // auraLevel_ is above zero, so several followers can be boosted at
                            // once.
                            if (chosen == k || h.auraLevel_ > 0) {
                                boosted = true;
                            }
                            // For example, with ability 90 and rate 80, ability becomes 72 and
                            // adds 72 / 20 = 3. The remainder 12 adds one more point when
                            // Random(20) is below 12. From base 7 that gives 11; boosting turns it
                            // into 11 * 150 / 100 = 16, and doubling gives 32.
                            int gain = 7 + AppData.Random(2);
                            int ability = h.excursionParam_[0];
                            int rate = h.excursionParam_[2];
                            ability = ability * rate / 100;
                            gain += ability / 20;
                            int remainder = ability % 20;
                            if (AppData.Random(20) < remainder) {
                                gain++;
                            }
                            if (boosted) {
                                gain = gain * 150 / 100;
                            }
                            gain *= 2;
                            // nextEvent -1 means no events are left, so the gain is neither capped
                            // nor tracked against the gauge.
                            if (nextEvent != -1) {
                                if (nextEvent + 1 < cd.excursionEventTable_.Length) {
                                    ExcursionEventData next = Human.apdat_.excursionEventData_[cd.excursionEventTable_[nextEvent + 1]];
                                    // The cap keeps the gauge strictly below the threshold of the
                                    // event after the current one, so one follower advances
                                    // nextEvent by at most one step. For example, with
                                    // excursionGaugeMax_ 1000, a next occur_ of 50 (threshold 500)
                                    // and gauge 480, the limit is 19.
                                    int limit = next.occur_ * cd.excursionGaugeMax_ / 100 - gauge - 1;
                                    gain = AppData.ClampMax(gain, limit);
                                }
                                gauge += gain;
                                // Once the gauge reaches the current event's threshold, the loop
                                // moves on to the next event, or to -1 after the last table entry.
                                if (Human.apdat_.excursionEventData_[cd.excursionEventTable_[nextEvent]].occur_ * cd.excursionGaugeMax_ / 100 <= gauge) {
                                    nextEvent++;
                                    if (nextEvent >= cd.excursionEventTable_.Length) {
                                        nextEvent = -1;
                                    }
                                }
                            }
                            this.AddCommandExcursion(Human.apdat_.save_.ints[42], gain, k, boosted);
                        }
                        // After the per-follower commands, one more excursion command is queued
                        // with gain 0 and index -1, followed by a 40-tick wait.
                        this.AddCommandExcursion(Human.apdat_.save_.ints[42], 0, -1, false);
                        this.AddCommandWait(40);
                    }
                }
                return;
            }
            // Bit 8 of flag_ turns on once time reaches 25200, which is hour 7, the same hour the
            // excursion checks use. Nothing here turns it off again.
            if (!BitUtil.Check(this.flag_, 8)) {
                int rng = 0;
                int threshold = 25200 + rng;
                if (threshold <= time) {
                    this.flag_ |= 8;
                }
            }
            if (this.Check(FLAG_RETURN) && this.state_ == STATE_NORMAL && this.visit_ != this.home_) {
                // A guest returning home is not pulled away from the building with model id
                // 57.
                if (this.visit_ == null || this.visit_.model_.id_ != 57) {
                    this.ClearQueue();
                    this.ClearScript();
                    this.ClearTarget();
                    this.ReturnHome();
                }
            }
            // From hour 7 on, a guest with an excursion who is not already visiting the excursion
            // building drops its queue, script and target. With flag 260 set, the excursion
            // reference is also cleared.
            if (this.excursion_ != null && 7 <= hour && this.state_ == STATE_NORMAL && this.visit_ != this.excursion_) {
                if (this.Check(260)) {
                    this.excursion_ = null;
                }
                this.ClearQueue();
                this.ClearScript();
                this.ClearTarget();
            }
            if (this.state_ == STATE_NORMAL || this.state_ == STATE_GANGWAYOFF_WAIT) {
                // MoveTarget is tried only when no scripted commands are pending and a target is
                // set. If it reports true, this call ends.
                if (this.script_.Size() == 0 && this.targetType_ != -1 && this.MoveTarget()) {
                    return;
                }
            }
            // Both visit counters advance on every call spent in STATE_VISIT. A visit whose
            // building is gone sends the human back through ReturnQueue(false) instead.
            if (this.state_ == STATE_VISIT) {
                if (this.visit_ == null) {
                    this.ReturnQueue(false);
                    return;
                }
                this.visitTime_++;
                this.visitTotalTime_++;
            }
            // Everything below only decides new commands, so it is skipped until the current
            // script has drained.
            if (this.script_.Size() > 0) {
                return;
            }
            if (this.type_ == TYPE_CUSTOMER) {
                if (this.state_ == STATE_EMBARK) {
                    // After frame 45 of embarking, the guest either falls back to AddCommandEmbark
                    // (when it has no home or maps_[1] has no gangway 137) or targets that gangway
                    // and steps 22 left and 11 up.
                    if (this.frame_ >= 45) {
                        Building cm = Human.apdat_.maps_[1].GetGangway(137, 1);
                        this.ChangeState(STATE_NORMAL);
                        if (this.home_ == null || cm == null) {
                            this.AddCommandEmbark();
                        } else {
                            this.visit_ = cm;
                            this.SetTarget(this.map_, this.visit_.mapchip_.deck_, this.visit_.mapchip_.xi_, this.visit_.mapchip_.yi_, TARGETTYPE_MODEL);
                            if (AppData.Random(2) == 0) {
                                this.AddCommandFukidashi(0, 20, 20);
                            }
                            this.AddCommandClearQueue();
                            this.AddCommandMove((int)this.x_ - 22, (int)this.y_ - 11, 0);
                        }
                    }
                } else if (this.state_ == STATE_NORMAL || this.state_ == STATE_GANGWAYOFF_WAIT) {
                    // A guest with nothing to do goes home.
                    bool acted = this.Action();
                    if (!acted) {
                        this.ReturnHome();
                    }
                } else if (this.state_ == STATE_HOME) {
                    // At home, visit_ is forced to home_. Losing the home switches the guest to
                    // room search.
                    if (this.visit_ != null && this.visit_ != this.home_) {
                        this.visit_ = this.home_;
                    }
                    if (this.home_ == null) {
                        this.ChangeState(STATE_ROOM_SEARCH);
                        return;
                    }
                    this.visitTime_++;
                    this.visitTotalTime_++;
                    int useTime = this.home_.model_.useTime_;
                    // The room is rechecked first at exactly useTime, then every 30
                    // ticks after that.
                    if (this.visitTime_ == useTime || useTime < this.visitTime_ && this.visitTime_ % 30 == 0) {
                        bool sleep = false;
                        // Times are seconds of the day. A bedtime after 43200 (noon) means sleep
                        // from bedtime until 28800 (8:00); for example, bedtime 79200 and time
                        // 3600 both qualify. An earlier bedtime allows sleep only from bedtime up
                        // to 36000. Returning or excursion guests lose the need to sleep.
                        if (this.Check(FLAG_NEED_SLEEP)) {
                            if (43200 < this.bedtime_) {
                                if (this.bedtime_ <= time || time < 28800) {
                                    sleep = true;
                                }
                            } else if (this.bedtime_ <= time && time < 36000) {
                                sleep = true;
                            }
                            if (this.Check(FLAG_RETURN) || this.excursion_ != null && 7 <= hour) {
                                this.flag_ = BitUtil.Off(this.flag_, FLAG_NEED_SLEEP);
                                sleep = false;
                            }
                        }
                        if (sleep) {
                            // Going to sleep steps to node 1 of the home model when data_[0] is
                            // non-zero, then cycles the visit node 2 then 1 and enters
                            // STATE_SLEEP. For example, time 82800 gives wakeupTime_ (82800 + 7200
                            // + Random(3600)) % 86400, starting at 3600.
                            int[] pos = Human.apdat_.GetIsometric(this.home_.mapchip_.xi_, this.home_.mapchip_.yi_);
                            int[] node = this.home_.model_.nodes_[1];
                            if (this.home_.model_.data_[0] != 0) {
                                this.ChangeState(STATE_NORMAL);
                                this.AddCommandMoveStep(pos[0] + node[2], pos[1] + node[3], 0, true);
                            }
                            this.AddCommandState(STATE_HOME);
                            this.AddCommandSetVisitNode(2);
                            this.AddCommandWait(10);
                            this.AddCommandSetVisitNode(1);
                            this.AddCommandState(STATE_SLEEP);
                            this.wakeupTime_ = (time + 7200 + AppData.Random(3600)) % 86400;
                        } else {
                            // When the guest does not sleep, Action's result is ignored and no
                            // fallback is tried.
                            this.Action();
                        }
                    }
                } else if (this.state_ == STATE_ROOM_SEARCH) {
                    if (this.Check(FLAG_RETURN)) {
                        int progress = Human.apdat_.save_.ints[45];
                        // While returning, a homeless guest leaves through the exit only when the
                        // save progress equals 3, and only on the 60-tick cycle.
                        if (progress == 3) {
                            // The counter grows only while progress is 3, so ReturnExit fires at
                            // visitTime_ 10, 70, 130 and so on.
                            if ((this.visitTime_ += 1) % 60 == 10) {
                                this.ReturnExit();
                            }
                        }
                    } else if (this.map_.type_ == 1) {
                        this.ReturnExit();
                    } else {
                        this.visitTime_++;
                        if (this.visitTime_ % 60 == 10) {
                            // Every 60 ticks the guest tries GetRoom. It takes the room only when
                            // the room is finished and shows no balloon, then registers itself in
                            // room.humans_, clears the reservation and goes home. Balloon 35 is
                            // removed when a room is found.
                            Building room = this.GetRoom();
                            if (room != null && !room.IsConstructing() && room.fukidashiNo_ == -1) {
                                if (this.fukidashiNo_ == 35) {
                                    this.fukidashiNo_ = -1;
                                }
                                this.home_ = room;
                                room.humans_.AddElement(this);
                                room.reserve_ = false;
                                room.checkInFrame_ = 0;
                                this.ReturnHome();
                                room.map_.UpdateBuildingList(room);
                            }
                        }
                        // While homeless, balloon 35 is shown every 120 ticks, at visitTime_ 20,
                        // 140 and so on.
                        if (this.visitTime_ % 120 == 20 && this.home_ == null) {
                            this.SetFukidashi(35, 40);
                        }
                        if (this.home_ == null && this.visitTime_ % 60 == 10 && this.script_.Size() == 0) {
                            MapChip mc = this.map_.GetMapChip(this.deck_, (int)this.x_, (int)this.y_);
                            // Since && binds tighter than ||, the guest wanders unless it stands
                            // on a type-1 chip that is indoor, or on the top deck.
                            if (mc == null || (!mc.CheckIndoor() && this.deck_ != this.map_.deck_.Length - 1 || mc.GetModelType() != 1)) {
                                Deck deck = this.map_.deck_[this.deck_];
                                Vector candidates = new Vector();
                                Vector special = new Vector();
                                Vector ground = new Vector();
                                Vector other = new Vector();
                                for (int i = 0; i < deck.mapchips_.Length; i++) {
                                    for (int k = 0; k < deck.mapchips_[i].Length; k++) {
                                        MapChip chip = deck.mapchips_[i][k];
                                        // Candidate chips skip nulls and empty chips; outdoor
                                        // chips are skipped except on the top deck.
                                        if (chip == null || (!chip.CheckIndoor() && this.deck_ != this.map_.deck_.Length - 1 || chip.IsEmptyChip())) {
                                            continue;
                                        }
                                        if (chip.GetModelId() == Map.FLOOR) {
                                            special.AddElement(chip);
                                        } else if (chip.GetModelType() == 1) {
                                            candidates.AddElement(chip);
                                        } else if (chip.Check(65536)) {
                                            ground.AddElement(chip);
                                        } else {
                                            other.AddElement(chip);
                                        }
                                    }
                                }
                                // Fallback order for the target is type 1 chips first, then
                                // model 26 chips, then flag 65536 chips, then any other
                                // chip.
                                if (candidates.Size() == 0) {
                                    candidates = special;
                                }
                                if (candidates.Size() == 0) {
                                    candidates = ground;
                                }
                                if (candidates.Size() == 0) {
                                    candidates = other;
                                }
                                if (candidates.Size() > 0) {
                                    // One chip of the best non-empty group is picked at random,
                                    // and the guest routes to its centre.
                                    MapChip target = (MapChip)candidates.ElementAt(AppData.Random(candidates.Size()));
                                    this.AddCommandState(STATE_NORMAL);
                                    this.AddCommandMoveRoute(target.GetCenter(), 0, 0);
                                }
                            }
                        }
                        // Every 200 ticks a homeless, idle guest also tries one step to a
                        // neighbour. Note that the return on a null chip ends the whole Control
                        // call.
                        if (this.home_ == null && 200 <= this.visitTime_ && this.visitTime_ % 200 == 0 && this.script_.Size() == 0) {
                            Vector neighbors = new Vector();
                            MapChip current = this.map_.GetMapChip(this.deck_, (int)this.x_, (int)this.y_);
                            if (current == null) {
                                return;
                            }
                            int rank = 0;
                            // This uses the same ranking as the fallback order above, with lower
                            // numbers preferred. Neighbours of equal or better rank are the only
                            // ones picked. current is known to be non-null here.
                            if (current.GetModelId() == Map.FLOOR) {
                                rank = 1;
                            } else if (current.GetModelType() == 1) {
                                rank = 0;
                            } else if (current.Check(65536)) {
                                rank = 2;
                            } else {
                                rank = 3;
                            }
                            // DIRECT1 gives the neighbour offsets. CheckDataRange guards the deck
                            // bounds before mapchips_ is read, which is indexed [y][x].
                            for (int dirIndex = 0; dirIndex < AppData.DIRECT1.Length; dirIndex++) {
                                int nx = current.xi_ + AppData.DIRECT1[dirIndex][0];
                                int ny = current.yi_ + AppData.DIRECT1[dirIndex][1];
                                if (!this.map_.CheckDataRange(this.deck_, nx, ny)) {
                                    continue;
                                }
                                MapChip next = this.map_.deck_[this.deck_].mapchips_[ny][nx];
                                if (next == null) {
                                    continue;
                                }
                                int nextRank = 0;
                                if (next.GetModelId() == Map.FLOOR) {
                                    nextRank = 1;
                                } else if (next.GetModelType() == 1) {
                                    nextRank = 0;
                                } else if (next.Check(65536)) {
                                    nextRank = 2;
                                } else {
                                    nextRank = 3;
                                }
                                if (rank >= nextRank) {
                                    neighbors.AddElement(next);
                                }
                            }
                            if (neighbors.Size() > 0) {
                                MapChip target = (MapChip)neighbors.ElementAt(AppData.Random(neighbors.Size()));
                                this.AddCommandState(STATE_NORMAL);
                                this.AddCommandMoveRoute(target.GetCenter(), 0, 0);
                            }
                        }
                    }
                } else if (this.state_ == STATE_SLEEP) {
                    // As at home, visit_ is forced back to home_, and losing the home starts a
                    // room search. Only visitTime_ advances while sleeping.
                    if (this.visit_ != null && this.visit_ != this.home_) {
                        this.visit_ = this.home_;
                    }
                    if (this.home_ == null) {
                        this.ChangeState(STATE_ROOM_SEARCH);
                        return;
                    }
                    this.visitTime_++;
                    bool wake = false;
                    // If bedtime_ is below wakeupTime_, both fall on the same day. Otherwise
                    // waking is after midnight; for example, bedtime 79200 and wakeup 3600 wake at
                    // any time from 3600 up to 79200. Hour 7 with an excursion always wakes the
                    // guest.
                    if (this.bedtime_ < this.wakeupTime_) {
                        if (this.wakeupTime_ <= time) {
                            wake = true;
                        }
                    } else if (time < this.bedtime_ && this.wakeupTime_ <= time) {
                        wake = true;
                    }
                    if (this.excursion_ != null && 7 <= hour) {
                        wake = true;
                    }
                    if (wake) {
                        // Waking mirrors going to sleep, using node 0 and visit nodes 2 then 0.
                        // FLAG_NEED_SLEEP is cleared now, before the queued commands run.
                        int[] pos = Human.apdat_.GetIsometric(this.home_.mapchip_.xi_, this.home_.mapchip_.yi_);
                        int[] node = this.home_.model_.nodes_[0];
                        this.AddCommandState(STATE_HOME);
                        this.AddCommandSetVisitNode(2);
                        this.AddCommandWait(20);
                        if (this.home_.model_.data_[0] != 0) {
                            this.AddCommandState(STATE_NORMAL);
                            this.AddCommandMoveStep(pos[0] + node[2], pos[1] + node[3], 0, false);
                        }
                        this.AddCommandSetVisitNode(0);
                        this.AddCommandState(STATE_HOME);
                        this.flag_ = BitUtil.Off(this.flag_, FLAG_NEED_SLEEP);
                    }
                } else if (this.state_ == STATE_VISIT) {
                    if (this.visit_ == null) {
                        this.ReturnQueue(false);
                        return;
                    }
                    if (this.type_ == TYPE_CUSTOMER) {
                        // VisitAction runs only when the script is empty, so each visit decision
                        // follows the previous commands.
                        this.VisitAction();
                    }
                } else {
                    if (this.state_ == STATE_SHIP_WAIT) {
                        // The gangway link of port map maps_[0] and this human are both converted
                        // to screen Y with deck height and offset. Only humans less than 110
                        // pixels below the gangway start to board.
                        Map port = Human.apdat_.maps_[0];
                        int[] link = port.gangWayLink_[1];
                        int gangwayY = Human.apdat_.GetIsometricY(link[1], link[2]) - port.GetDeckHeight(link[0]) + port.GetOffset()[1];
                        int humanY = (int)this.y_ - this.map_.GetDeckHeight(this.deck_) + this.map_.GetOffset()[1];
                        if (humanY < gangwayY + 110) {
                            int[] cell = this.map_.GetCellLocation((int)this.x_, (int)this.y_);
                            int row = cell[1] - this.map_.portRect_[1];
                            // The wait grows with the row: row 5 gives 5 * 6 + 5 / 4 * 20 = 50,
                            // plus Random(1). Results 0, 1 and 2 of Random(6) show balloons 17, 18
                            // and 9 around that wait; other results show none.
                            int wait = row * 6 + AppData.Random(1);
                            wait += row / 4 * 20;
                            this.AddCommandWait(wait, false);
                            int balloon = AppData.Random(6);
                            if (balloon == 0) {
                                this.SetFukidashi(17, 20, wait - 10 + AppData.Random(40));
                            }
                            if (balloon == 1) {
                                this.SetFukidashi(18, 20, wait - 10 + AppData.Random(40));
                            }
                            if (balloon == 2) {
                                this.SetFukidashi(9, 20, wait - 10 + AppData.Random(40));
                            }
                            Building gangway = this.map_.GetGangway(137, 1);
                            if (gangway != null) {
                                MapChip gangwayChip = gangway.mapchip_;
                                // The sideways step is 22 or 44 pixels, depending on row parity.
                                // It is pulled back by 22 (at most twice) while the target chip
                                // has xi_ of 5 or more. Y always moves by half of the X step.
                                int offset = 22;
                                offset += row % 2 * 22;
                                MapChip chip = this.map_.GetMapChip(this.deck_, (int)this.x_ + offset, (int)this.y_ + offset / 2);
                                if (5 <= chip.xi_) {
                                    offset -= 22;
                                    chip = this.map_.GetMapChip(this.deck_, (int)this.x_ + offset, (int)this.y_ + offset / 2);
                                    if (5 <= chip.xi_) {
                                        offset -= 22;
                                    }
                                }
                                this.AddCommandState(STATE_NORMAL);
                                this.AddCommandMove((int)this.x_ + offset, (int)this.y_ + offset / 2, 0);
                                this.AddCommandSetQueue(QUEUETYPE_EMBARK, gangwayChip.xi_ + 1, gangwayChip.yi_ - 1, 0, -1);
                            }
                        }
                        // Ship waiters always return here, whether or not they were close enough
                        // to board.
                        return;
                    }
                    if (this.state_ == STATE_HELI_WAIT) {
                        Human heli = null;
                        // The loop does not break, so the last vehicle in humans_[2] with the same
                        // inviteInvest_ wins. Boarding starts only once that vehicle's script is
                        // empty.
                        for (int i = 0; i < this.map_.humans_[2].Size(); i++) {
                            Human h = (Human)this.map_.humans_[2].ElementAt(i);
                            if (h.inviteInvest_ == this.inviteInvest_) {
                                heli = h;
                            }
                        }
                        if (heli != null && heli.script_.Size() == 0) {
                            this.vehicle_ = heli;
                            // followers_ is replaced with a new list holding just this human.
                            // After the climb, the passenger waits 2000 ticks while the helicopter
                            // waits, ascends one deck, moves 330 left and 165 down, and is
                            // removed.
                            heli.followers_ = new Vector();
                            heli.followers_.AddElement(this);
                            this.dir_ = 1;
                            this.AddCommandWait(10);
                            this.AddCommandInviteFinish();
                            this.AddCommandFlagOn(FLAG_FLY);
                            this.AddCommandState(STATE_CLIMB);
                            this.AddCommandClimbUp(this.deck_ + 1);
                            this.AddCommandClearQueue();
                            this.AddCommandFlagOn(FLAG_CLIMB_HELI);
                            this.AddCommandWait(5);
                            this.AddCommandHeadDir(1);
                            this.AddCommandWait(40);
                            this.AddCommandFukidashi(27, 20);
                            this.AddCommandWait(2000);
                            heli.AddCommandWait(60, false);
                            heli.AddCommandAscendDescent(heli.deck_ + 1);
                            heli.AddCommandWait(5, false);
                            heli.AddCommandState(STATE_NORMAL);
                            heli.AddCommandWait(5, false);
                            heli.AddCommandState(STATE_NORMAL);
                            heli.AddCommandMove((int)heli.x_ - 330, (int)heli.y_ + 165, 0);
                            heli.AddCommandRemove();
                        }
                    }
                }
            } else if (this.type_ == TYPE_WORKER) {
                // A worker in STATE_EMBARK_WAIT idles. Embarking workers switch to
                // STATE_EMBARK_WAIT after frame 52.
                if (this.state_ == STATE_EMBARK_WAIT) {
                    return;
                }
                if (this.state_ == STATE_EMBARK) {
                    if (this.frame_ >= 52) {
                        this.ChangeState(STATE_EMBARK_WAIT);
                    }
                } else if (this.state_ == STATE_NORMAL || this.state_ == STATE_GANGWAYOFF_WAIT) {
                    this.Action();
                } else if (this.state_ == STATE_WORKSHOP) {
                    int modelId = this.workshop_.model_.id_;
                    // Workshop 143 starts an excursion only when save_.ints[45] is 3. It needs no
                    // human in humans_[1] holding it as excursion_, every visitor in STATE_VISIT,
                    // and at least one visitor. Event 223 runs only the first time. Otherwise the
                    // worker retries after 10 plus Random(30) ticks.
                    if (modelId == 143 && Human.apdat_.save_.ints[45] == 3) {
                        int waiting = 0;
                        bool ready = true;
                        for (int i = 0; i < this.map_.humans_[1].Size(); i++) {
                            Human h = (Human)this.map_.humans_[1].ElementAt(i);
                            if (h.excursion_ == this.workshop_) {
                                ready = false;
                            } else if (h.visit_ == this.workshop_) {
                                if (h.state_ == STATE_VISIT) {
                                    waiting++;
                                } else {
                                    ready = false;
                                }
                            }
                        }
                        if (ready && 0 < waiting) {
                            this.AddCommandFukidashi(19, 20);
                            this.AddCommandWait(25);
                            this.AddCommandExcursionStart();
                            if (!Human.apdat_.CheckAlreadyEvent(223)) {
                                Human.apdat_.ExecEvent(223, Human.apdat_.countryData_[Human.apdat_.save_.ints[42]].name_, null);
                            }
                        } else {
                            this.AddCommandWait(10 + AppData.Random(30));
                        }
                    }
                } else if (this.state_ == STATE_EXCURSION_WAIT) {
                    int[] cell = this.map_.GetCellLocation((int)this.x_, (int)this.y_);
                    // The worker's cell is looked up as mapchips_[y][x] and compared with the chip
                    // of the first building in modelTable_[147], which is the head of the queue.
                    MapChip current = this.map_.deck_[this.deck_].mapchips_[cell[1]][cell[0]];
                    MapChip head = ((Building)this.map_.modelTable_[147].FirstElement()).mapchip_;
                    if (current == head) {
                        Human bus = null;
                        for (int i = 0; i < this.map_.humans_[2].Size(); i++) {
                            Human h = (Human)this.map_.humans_[2].ElementAt(i);
                            // The first vehicle in humans_[2] that is in STATE_VEHICLE_READY is
                            // boarded. Its followers_ starts with this worker, and this worker's
                            // followers are appended after it.
                            if (h.state_ == STATE_VEHICLE_READY) {
                                bus = h;
                                break;
                            }
                        }
                        if (bus != null) {
                            bus.followers_ = new Vector();
                            bus.followers_.AddElement(this);
                            this.vehicle_ = bus;
                            this.AddCommandMove((int)this.x_ + 8, (int)this.y_ - 4, 0);
                            this.AddCommandRotate(3);
                            this.AddCommandWait(1);
                            this.AddCommandRotate(2);
                            this.AddCommandWait(10);
                            for (int i = 0; i < this.followers_.Size(); i++) {
                                Human h = (Human)this.followers_.ElementAt(i);
                                h.flag_ = BitUtil.Off(h.flag_, FLAG_TRACE);
                                h.vehicle_ = bus;
                                bus.followers_.AddElement(h);
                                // Waits of 15 + i stagger the followers so they walk to the
                                // vehicle one after another.
                                h.AddCommandWait(15 + i);
                                h.AddCommandState(STATE_NORMAL);
                                h.AddCommandMove((int)bus.x_ - 4, (int)bus.y_ - 2, 0);
                                h.AddCommandState(STATE_RIDE);
                            }
                            // ticks estimates how long the last follower takes to reach the door.
                            // For example, a gap of (30, 40) is 50 pixels, and at speed 5 that
                            // gives 11 ticks. The worker waits that long plus the follower count,
                            // then boards last.
                            Human last = (Human)bus.followers_.LastElement();
                            int px = (int)(bus.x_ - 4 - last.x_);
                            int py = (int)(bus.y_ - 2 - last.y_);
                            int ticks = (int)(FastMath.Sqrt(px * px + py * py) / last.GetMoveSpeed()) + 1;
                            this.AddCommandWait(ticks + this.followers_.Size());
                            this.AddCommandState(STATE_NORMAL);
                            this.AddCommandMove((int)this.x_, (int)this.y_, 0);
                            this.AddCommandMove((int)bus.x_ - 4, (int)bus.y_ - 2, 0);
                            this.AddCommandState(STATE_RIDE);
                            this.AddCommandClearQueue();
                        }
                    } else {
                        MapChip front = current;
                        // front walks forward by +1 in yi while the next cell has no queue and
                        // exists, stopping at the head.
                        while (front != head) {
                            if (Human.apdat_.GetQueueNum(this.map_, this.deck_, front.xi_, front.yi_ + 1, 0) == 0) {
                                MapChip next = this.map_.deck_[this.deck_].mapchips_[front.yi_ + 1][front.xi_];
                                if (next == null) {
                                    break;
                                }
                                front = next;
                            } else {
                                break;
                            }
                        }
                        if (front != current) {
                            // steps counts the rows gained; for example, 2 rows move the worker by
                            // (-44, +22). The queue fields are updated to the new front chip.
                            int steps = front.yi_ - current.yi_;
                            this.queueModelId_ = front.GetModelId();
                            this.queueXi_ = front.xi_;
                            this.queueYi_ = front.yi_;
                            this.ChangeState(STATE_NORMAL);
                            // Each row forward moves the sprite by 22 and 11 pixels.
                            // Followers move by the same offset to keep the formation.
                            this.AddCommandMove((int)this.x_ - steps * 22, (int)this.y_ + steps * 11, 0);
                            this.AddCommandRotate(1);
                            this.AddCommandState(STATE_EXCURSION_WAIT);
                            for (int i = 0; i < this.followers_.Size(); i++) {
                                Human p = (Human)this.followers_.ElementAt(i);
                                p.AddCommandMove((int)p.x_ - steps * 22, (int)p.y_ + steps * 11, 0);
                                p.AddCommandRotate(1);
                            }
                        }
                    }
                }
            }
        }

        public MapChip GetHighPriority(Building[] buildings, Map.RouteNode[][] nodeMap) {
            // Both two-result overloads return element 1 of the GetHighPriorityChip array, the
            // chosen chip, which is null when there are no chips.
            return (MapChip)this.GetHighPriorityChip(buildings, nodeMap, false)[1];
        }

        public MapChip GetHighPriority(Building[] buildings, Map.RouteNode[][] nodeMap, bool range) {
            return (MapChip)this.GetHighPriorityChip(buildings, nodeMap, range)[1];
        }

        public object[] GetHighPriorityChip(Building[] buildings, Map.RouteNode[][] nodeMap) {
            return this.GetHighPriorityChip(buildings, nodeMap, false);
        }

        public object[] GetHighPriorityChip(Building[] buildings, Map.RouteNode[][] nodeMap, bool range) {
            // Buildings on another deck are set to null in the caller's own array before
            // AdjustLinkedBuildings turns the rest into chips.
            for (int i = 0; i < buildings.Length; i++) {
                if (buildings[i] != null && buildings[i].mapchip_.deck_ != this.deck_) {
                    buildings[i] = null;
                }
            }
            MapChip[] chips = Human.apdat_.AdjustLinkedBuildings(this.map_, buildings, nodeMap, false);
            int[] scores = new int[chips.Length];
            int[] costs = new int[chips.Length];
            int[] queues = new int[chips.Length];
            for (int k = 0; k < scores.Length; k++) {
                Map.RouteNode node = Human.apdat_.GetNearNeighborNode(this.map_, nodeMap, chips[k].deck_, chips[k].xi_, chips[k].yi_, 0);
                // costs are the route cost of the nearest node divided by 10. With range, the
                // score halves the cost, adds Random(4) and counts queue at double; otherwise
                // queue counts four times. For example, cost 120 and queue 2 score 12 + 8 = 20.
                costs[k] = node.cost_ / 10;
                queues[k] = this.GetQueueNum(chips[k].xi_, chips[k].yi_, this.type_);
                int cost = costs[k];
                if (range) {
                    scores[k] = cost / 2 + AppData.Random(4) + queues[k] * 2;
                } else {
                    scores[k] = cost + queues[k] * 4;
                }
            }
            MapChip ret = null;
            int best = int.MaxValue;
            int bestCost = int.MaxValue;
            int bestQueue = int.MaxValue;
            for (int i = 0; i < scores.Length; i++) {
                // Only strictly larger scores are skipped, so among equal lowest scores the last
                // chip wins. The result array holds score, chip, cost and queue, with int.MaxValue
                // values when there are no chips.
                if (best < scores[i]) {
                    continue;
                }
                ret = chips[i];
                best = scores[i];
                bestCost = costs[i];
                bestQueue = queues[i];
            }
            return new object[] { new java.lang.JInteger(best), ret, new java.lang.JInteger(bestCost), new java.lang.JInteger(bestQueue) };
        }

        /// <summary>
        /// Every path of WorkerAction returns true after planning the worker's next moves.
        /// </summary>
        public bool WorkerAction() {
            if (this.workType_ == WORKTYPE_EMBARK) {
                if (this.map_.type_ == 0) {
                    // At progress 4 the embark worker walks to column 13 of its row, then to (13,
                    // 1), turns on FLAG_CLIP, reaches (12, 1) and is removed.
                    if (Human.apdat_.save_.ints[45] == 4) {
                        int[] cell = this.map_.GetCellLocation((int)this.x_, (int)this.y_);
                        int[] pos = Human.apdat_.GetIsometric(13, cell[1]);
                        this.AddCommandMove(pos[0] + 22, pos[1] + 11, 0);
                        pos = Human.apdat_.GetIsometric(13, 1);
                        this.AddCommandMove(pos[0] + 22, pos[1] + 11, 0);
                        pos = Human.apdat_.GetIsometric(12, 1);
                        this.AddCommandFlagOn(FLAG_CLIP);
                        this.AddCommandMove(pos[0], pos[1], 0);
                        this.AddCommandRemove();
                    } else {
                        int[] link = this.map_.gangWayLink_[1];
                        MapChip mc = this.map_.GetMapChip(this.deck_, this.x_, this.y_);
                        // A worker at the chip just left of the gangway link either targets
                        // gangway 123 at progress 3, or waits facing direction 1. The balloon is
                        // shown only on entering that wait. Elsewhere, the worker routes to that
                        // chip.
                        if (mc != null && mc.xi_ == link[1] - 1 && mc.yi_ == link[2]) {
                            if (Human.apdat_.save_.ints[45] == 3) {
                                Building gangway = this.map_.GetGangway(123, 1);
                                if (gangway != null) {
                                    this.visit_ = gangway;
                                    this.SetTarget(this.map_, gangway.mapchip_.deck_, gangway.mapchip_.xi_, gangway.mapchip_.yi_, TARGETTYPE_MODEL);
                                }
                            } else {
                                this.dir_ = 1;
                                if (this.state_ != STATE_GANGWAYOFF_WAIT) {
                                    this.ChangeState(STATE_GANGWAYOFF_WAIT);
                                    this.SetFukidashi(0, 20);
                                }
                            }
                        } else {
                            this.AddCommandMoveRoute(this.map_.deck_[this.deck_].mapchips_[link[2]][link[1] - 1].GetCenter(), 0, 0);
                        }
                    }
                } else if (this.map_.type_ == 1) {
                    MapChip mc = this.map_.GetGangwayChip(137, 1);
                    if (mc == null) {
                        // The gangway is already taken down: the ship is leaving.
                        this.AddCommandRemove();
                        return true;
                    }
                    // On map type 1 the worker routes to the cell right of gangway 137, faces
                    // direction 0 and waits to embark.
                    this.AddCommandMoveRoute(Human.apdat_.GetCellCenter(mc.xi_ + 1, mc.yi_), 0, 0);
                    this.AddCommandRotate(0);
                    this.AddCommandState(STATE_EMBARK_WAIT);
                }
            } else if (this.workType_ == WORKTYPE_EXCURSION) {
                if (this.map_.type_ == 0) {
                    // An excursion worker without a workshop is marked FLAG_EXIT and removed; one
                    // with a workshop heads for it.
                    if (this.workshop_ == null) {
                        this.flag_ |= FLAG_EXIT;
                        this.AddCommandRemove();
                    } else {
                        MapChip mc = this.workshop_.mapchip_;
                        this.SetTarget(this.map_, mc.deck_, mc.xi_, mc.yi_, TARGETTYPE_MODEL);
                    }
                } else if (this.map_.type_ == 1) {
                    MapChip mc = ((Building)this.map_.modelTable_[147].FirstElement()).mapchip_;
                    // Starting at the queue head of model 147, mc steps back by -1 in yi while the
                    // cell is occupied, stopping at the first free cell or a missing chip.
                    while (true) {
                        if (Human.apdat_.GetQueueNum(this.map_, mc.deck_, mc.xi_, mc.yi_, 0) == 0) {
                            break;
                        }
                        MapChip next = this.map_.deck_[mc.deck_].mapchips_[mc.yi_ - 1][mc.xi_];
                        if (next == null) {
                            break;
                        }
                        mc = next;
                    }
                    int[] cell = this.map_.GetCellLocation((int)this.x_, (int)this.y_);
                    // The worker walks two columns to the right and then along that column to the
                    // free row before joining the queue. The queue fields are also set right away,
                    // and CallBus is requested.
                    this.AddCommandMove(Human.apdat_.GetCellCenter(cell[0] + 2, cell[1]), 0);
                    this.AddCommandMove(Human.apdat_.GetCellCenter(cell[0] + 2, mc.yi_), 0);
                    this.AddCommandSetQueue(QUEUETYPE_EXCURSION, mc.xi_, mc.yi_, 0, 0);
                    this.queueType_ = QUEUETYPE_EXCURSION;
                    this.queueXi_ = mc.xi_;
                    this.queueYi_ = mc.yi_;
                    this.queueModelId_ = mc.GetModelId();
                    this.queueDirection_ = 3;
                    this.queueIndex_ = -1;
                    this.queueBaseNode_ = -1;
                    this.queueThisNode_ = -1;
                    Human.apdat_.CallBus();
                }
            }
            return true;
        }
    }
}
