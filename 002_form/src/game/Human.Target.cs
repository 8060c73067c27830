/*
 * Per-visitor logic for Human: movement speed, speech bubbles, money pop-ups, visit history,
 * satisfaction and charge, standing height on multi-deck structures, moving between maps, and
 * travel toward a target cell. SetTarget stores a target, CheckTarget re-validates it, and
 * MoveTarget turns it into a queued chain of AddCommand calls or a SetQueue request, so the target
 * fields, map_ and deck_ form shared state across these methods. MoveTarget writes atriumFromDeck_
 * and atriumToDeck_ before queuing a deck change, and GetHeight later reads that pair to choose a
 * height profile. Satisfaction and charge mix building quality, affinity rank and bonuses with
 * main.AppData.Random.
 */
using System;
using bririlin.unity.util;

namespace game
{

    public partial class Human
    {
        /// <summary>
        /// Returns speed from fixed values and multipliers. Vehicles get 4.46, which is twice the
        /// 2.23 base, and character 13 gets a fixed 3.2112002. Everyone else starts at 2.23, is
        /// halved when painted with a body frame in 17..20, then multiplied by 1.44 under enchant
        /// 1. Example: frame 18 with enchant 1 gives 2.23 / 2 * 1.44 = 1.6056; enchant alone gives
        /// 3.2112, the same value character 13 receives.
        /// </summary>
        public float GetMoveSpeed()
        {
            if (type_ == TYPE_VEHICLE)
            {
                return 4.46f;
            }
            if (characterIndex_ == 13)
            {
                return 3.2112002f;
            }
            float s = 2.23f;
            // paintNum_ > 0 is checked first, so paintInfo_[0] is only read once at least one
            // paint entry exists.
            if (paintNum_ > 0 && 17 <= paintInfo_[0][3] && paintInfo_[0][3] <= 20)
            {
                s = s / 2f;
            }
            if (enchant_ == 1)
            {
                s = s * 1.44f;
            }
            return s;
        }

        /// <summary>
        /// Short form for the normal (non-draw) bubble channel. After the request it clears
        /// fukidashiDelay_, so a bubble that was accepted shows with no wait.
        /// </summary>
        public void SetFukidashi(int id, int time)
        {
            SetFukidashi(id, time, false);
            fukidashiDelay_ = 0;
        }

        /// <summary>
        /// Same request as the two-argument form, but afterwards fukidashiDelay_ is set to delay.
        /// This happens whether or not the priority check accepted the new id, so any bubble still
        /// pending also takes this delay.
        /// </summary>
        public void SetFukidashi(int id, int time, int delay)
        {
            SetFukidashi(id, time, false);
            fukidashiDelay_ = delay;
        }

        /// <summary>
        /// Keeps two independent bubble slots: the draw channel (drawFukidashi*) when draw is true,
        /// and the normal channel (fukidashi*) otherwise. Each slot holds an id, an elapsed time
        /// and a maximum time, and -1 means no bubble.
        /// </summary>
        public void SetFukidashi(int id, int time, bool draw)
        {
            // A slot whose time has run out is reset to -1 first. The priority check then compares
            // the new id against an empty slot, not against a finished bubble.
            if (drawFukidashiTime_ >= drawFukidashiTimeMax_)
            {
                drawFukidashiNo_ = -1;
            }
            if (fukidashiTime_ >= fukidashiTimeMax_)
            {
                fukidashiNo_ = -1;
            }
            if (draw)
            {
                // The new id replaces the current one only when apdat_.CheckFukidashiPriority
                // accepts it against the current number. Replacing a bubble restarts its timer at
                // 0 with the new maximum.
                if (apdat_.CheckFukidashiPriority(id, drawFukidashiNo_))
                {
                    drawFukidashiNo_ = id;
                    drawFukidashiTimeMax_ = time;
                    drawFukidashiTime_ = 0;
                }
            }
            else if (apdat_.CheckFukidashiPriority(id, fukidashiNo_))
            {
                fukidashiNo_ = id;
                fukidashiTimeMax_ = time;
                fukidashiTime_ = 0;
                // Accepting a new bubble on the normal channel also clears any pending delay. The
                // three-argument overload may then set a delay again.
                fukidashiDelay_ = 0;
            }
        }

        /// <summary>
        /// Head-top Y in screen pixels: the paint Y (paintInfo_[0][6]) minus the paint offset,
        /// minus the per-body-frame head height looked up by paintInfo_[0][3], minus the
        /// character's height_.
        /// </summary>
        public int GetHeadTop2()
        {
            return paintInfo_[0][6] - paintCalcOffsetY_ - apdat_.bodyHeadHeight_[paintInfo_[0][3]] - GetCharacter().height_;
        }

        /// <summary>
        /// Books income in three steps: a report entry (0, 1, money), the money total, and a
        /// floating amount effect placed above the head.
        /// </summary>
        public void AddMoney(int money)
        {
            apdat_.AddReport(0, 1, money);
            apdat_.AddMoney(money);
            // The effect starts 6 pixels above headTopY_. It is lifted a further 10 when a bubble
            // is visible: a normal bubble whose delay has elapsed, or any draw-channel bubble. The
            // && binds tighter than ||, so the delay test applies only to the normal channel.
            int y = headTopY_ - 6;
            if (fukidashiNo_ != -1 && fukidashiDelay_ <= 0 || drawFukidashiNo_ != -1)
            {
                y = y - 10;
            }
            // The cell is derived from the float position truncated to int. It is passed along
            // with the pixel head position so the effect is tied to both the map cell and the
            // deck.
            int[] coord = map_.GetCellLocation((int)x_, (int)y_);
            apdat_.AddEffectSurplus(map_.type_, deck_, coord[0], coord[1], headCenterX_, y, money);
        }

        public int GetGender()
        {
            data.Character ch_ = GetCharacter();
            return ch_.gender_;
        }

        /// <summary>
        /// Appends to actionRecord_ entries shaped as object[2] { display name, int[3] { model id,
        /// highest money, highest satisfaction } }. Consecutive visits to buildings with the same
        /// model id merge into the last entry. Example: model 10 visited for money 100,
        /// satisfaction 5, then again for money 80, satisfaction 9, leaves one entry {10, 100, 9};
        /// a later visit to model 12 starts a new entry.
        /// </summary>
        public void AddActionRecord(Building building, int money, int satisfaction)
        {
            object[] record = null;
            int id = building.model_.id_;
            string name = building.name_;
            // The custom name is used only when the building was renamed; otherwise the model's
            // default name is used.
            if (!building.isNameChange_)
            {
                name = building.model_.name_;
            }
            // Only the last element is compared, so visits that are not consecutive always create
            // separate entries even for the same model id.
            if (actionRecord_.Size() > 0)
            {
                object[] last = (object[])actionRecord_.LastElement();
                if (((int[])last[1])[0] == id)
                {
                    record = last;
                }
            }
            if (record == null)
            {
                record = new object[2];
                actionRecord_.AddElement(record);
            }
            // The name is overwritten on every merge, so a merged entry shows the name from the
            // latest visit.
            record[0] = name;
            int[] moneyInfo = null;
            if (record[1] == null)
            {
                // A fresh entry is seeded with this visit's values, so the max checks below leave
                // it unchanged, even for negative inputs.
                moneyInfo = new int[3];
                moneyInfo[1] = money;
                moneyInfo[2] = satisfaction;
                record[1] = moneyInfo;
            }
            else
            {
                moneyInfo = (int[])record[1];
            }
            moneyInfo[0] = id;
            if (money > moneyInfo[1])
            {
                moneyInfo[1] = money;
            }
            if (satisfaction > moneyInfo[2])
            {
                moneyInfo[2] = satisfaction;
            }
        }

        /// <summary>
        /// Both queue helpers forward to apdat_ with this visitor's map_ and deck_, passing this
        /// visitor so that it can be taken into account.
        /// </summary>
        public int GetLastQueueIndex(int xi, int yi, int type)
        {
            return apdat_.GetLastQueueIndex(map_, deck_, xi, yi, type, this);
        }

        public int GetQueueNum(int xi, int yi, int type)
        {
            MapChip[][] mapchips = map_.GetDeckMapChips(deck_);
            return apdat_.GetQueueNum(map_, deck_, xi, yi, type, this);
        }

        /// <summary>
        /// Rolls whether a visit triggers special satisfaction and, on success, shows a 20-tick
        /// bubble picked by building model id. Model 143 and characters flagged FLAG_TRUNK never
        /// qualify. No random draw is made for them.
        /// </summary>
        public bool SpecialSatisfaction(Building building)
        {
            data.Character ch_ = GetCharacter();
            data.ChipModel model_ = building.model_;
            if (model_.id_ == 143)
            {
                return false;
            }
            if (ch_.Check(FLAG_TRUNK))
            {
                return false;
            }
            int rank = building.GetAffinityRank(ch_);
            // Chance in percent indexed by affinity rank. Ranks past the end clamp to the last
            // entry, so rank 20 reads 34.
            int[] rankProbabilitys = { 0, 4, 14, 17, 20, 22, 24, 26, 28, 29, 30, 31, 32, 33, 34 };
            int probability = rankProbabilitys[main.AppData.ClampMax(rank, rankProbabilitys.Length - 1)];
            if (probability > 0)
            {
                // Each human in list 1 of map 0 lowers the chance by 10 percent of itself, with a
                // floor of 0. Example: rank 3 gives 17; with 2 such humans, 17 - 17 * 20 / 100 =
                // 17 - 3 = 14. With 10 or more humans the result is 0.
                int floorCount = apdat_.maps_[0].humans_[1].Size();
                probability = main.AppData.ClampMin(probability - probability * (floorCount * 10) / 100, 0);
            }
            // An active aura sets the chance to 100 after the crowd reduction, so crowding does
            // not affect it.
            if (auraLevel_ > 0)
            {
                probability = 100;
            }
            // Random(100) is compared strictly below the percentage, so a probability of 0 gives
            // no success for a non-negative roll.
            bool satisfied = main.AppData.Random(100) < probability;
            if (satisfied)
            {
                // Bubble id per building model. Models not listed fall through to bubble 3.
                if (model_.id_ == 76)
                {
                    SetFukidashi(2, 20);
                }
                else if (model_.id_ == 129)
                {
                    SetFukidashi(46, 20);
                }
                else if (model_.id_ == 134)
                {
                    SetFukidashi(47, 20);
                }
                else if (model_.id_ == 136)
                {
                    SetFukidashi(53, 20);
                }
                else if (model_.id_ == 58)
                {
                    SetFukidashi(48, 20);
                }
                else if (model_.id_ == 131)
                {
                    SetFukidashi(49, 20);
                }
                else if (model_.id_ == 132)
                {
                    SetFukidashi(3, 20);
                }
                else if (model_.id_ == 133)
                {
                    SetFukidashi(3, 20);
                }
                else if (model_.id_ == 16)
                {
                    SetFukidashi(2, 20);
                }
                else if (model_.id_ == 77)
                {
                    SetFukidashi(2, 20);
                }
                else if (model_.id_ == 56)
                {
                    SetFukidashi(2, 20);
                }
                else if (model_.id_ == 138)
                {
                    SetFukidashi(50, 20);
                }
                else if (model_.id_ == 3)
                {
                    SetFukidashi(51, 20);
                }
                else if (model_.id_ == 65)
                {
                    SetFukidashi(49, 20);
                }
                else if (model_.id_ == 55)
                {
                    SetFukidashi(3, 20);
                }
                else if (model_.id_ == 31)
                {
                    SetFukidashi(3, 20);
                }
                else if (model_.id_ == 53)
                {
                    SetFukidashi(52, 20);
                }
                else if (model_.id_ == 30)
                {
                    SetFukidashi(53, 20);
                }
                else if (model_.id_ == 54)
                {
                    SetFukidashi(3, 20);
                }
                else if (model_.id_ == 59)
                {
                    SetFukidashi(48, 20);
                }
                else if (model_.id_ == 60)
                {
                    SetFukidashi(48, 20);
                }
                else if (model_.id_ == 4)
                {
                    SetFukidashi(7, 20);
                }
                else
                {
                    SetFukidashi(3, 20);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ends the visitor's invest invitation and returns early when there is none (-1) or the
        /// visitor is a vehicle. It runs the success or failure script of the invest entry by index
        /// and moves that entry to state 3 or state 1. It then clears inviteInvest_, so a second
        /// call does nothing.
        /// </summary>
        public void InviteInvestFinish()
        {
            if (inviteInvest_ == -1 || type_ == TYPE_VEHICLE)
            {
                return;
            }
            data.Character ch_ = GetCharacter();
            // Every building on the current map tagged with this invitation id is released and its
            // map's building list refreshed. More than one building can carry the same id.
            for (int i = 0; i < map_.buildings_.Size(); i++)
            {
                Building building = (Building)map_.buildings_.ElementAt(i);
                if (building.inviteInvestId_ == inviteInvest_)
                {
                    building.inviteInvestId_ = -1;
                    building.map_.UpdateBuildingList(building);
                }
            }
            data.InvestData invest = apdat_.investData_[inviteInvest_];
            // Save slot 8 and the script country argument are written before either script runs,
            // with the character id and hometown.
            apdat_.save_.ints[8] = ch_.id_;
            apdat_.scriptArgCountry_ = ch_.hometown_;
            // Success means the visitor reached its character's maximum satisfaction; equal counts
            // as success. A FLAG_FLY character also marks its home country's king as satisfied.
            if (satisfaction_ >= ch_.GetSatisfactionMax())
            {
                if (ch_.Check(FLAG_FLY))
                {
                    apdat_.countryData_[ch_.hometown_].kingSatisfaction_ = true;
                }
                apdat_.ExecuteScript(invest.successScript_, true, null, null, 0);
                invest.ChangeState(3);
            }
            else
            {
                apdat_.ExecuteScript(invest.failureScript_, true, null, null, 0);
                invest.ChangeState(1);
                // On failure, a FLAG_FLY character with hope_ below 4 fires event 208, but only if
                // that event has not already run.
                if (ch_.Check(FLAG_FLY) && ch_.hope_ < 4 && !apdat_.CheckAlreadyEvent(208))
                {
                    apdat_.ExecEvent(208, null, null);
                }
            }
            inviteInvest_ = -1;
        }

        public bool Check(int bit)
        {
            return BitUtil.Check(flag_, bit);
        }

        /// <summary>
        /// Returns the pixel height the visitor stands at: the deck's base height plus a profile
        /// for models 116, 117 or 124 computed from the visitor's position inside the structure,
        /// plus the chip model's own height_. A missing chip yields the bare deck height. A chip
        /// under construction gets no profile or model height, only the base (minus 30 when the
        /// chip above was used).
        /// </summary>
        public int GetHeight()
        {
            int height = map_.GetDeckHeight(deck_);
            int[] cell = map_.GetCellLocation((int)x_, (int)y_);
            MapChip mapChip = map_.GetMapChip(deck_, x_, y_, false);
            if (mapChip == null)
            {
                return height;
            }
            int modelId = mapChip.GetModelId();
            bool up = false;
            // An empty chip (model 0) under a stair, atrium or ramp on the deck above means the
            // visitor is on the upper half of that structure. The chip above is used instead, and
            // the base is lowered by 30.
            if (modelId == 0)
            {
                MapChip upMapChip = map_.GetMapChip(deck_ - 1, x_, y_, false);
                int upModelId = upMapChip.GetModelId();
                if (upModelId == 116 || upModelId == 117 || upModelId == 124)
                {
                    mapChip = upMapChip;
                    height = height - 30;
                    up = true;
                }
            }
            modelId = mapChip.GetModelId();
            // The sloped profiles below compare top-view positions. bhx/bhy is the structure
            // cell's position after GetIsometric then TransformTopView, and hcx/hcy is the
            // visitor's position after TransformTopView alone. All divisions are integer and
            // truncate toward zero.
            if (!mapChip.IsConstructing())
            {
                if (modelId == 116)
                {
                    Building building = mapChip.GetBuilding();
                    // bx and by are this chip's column and row offsets from the building's first
                    // chip (mapchips_[0][0]), and they select the profile piece.
                    int bx = mapChip.xi_ - building.mapchips_[0][0].xi_;
                    int by = mapChip.yi_ - building.mapchips_[0][0].yi_;
                    cell = apdat_.GetIsometric(mapChip.xi_, mapChip.yi_);
                    cell = apdat_.TransformTopView(cell[0], cell[1]);
                    int bhx = cell[0];
                    int bhy = cell[1];
                    cell = apdat_.TransformTopView((int)x_, (int)y_);
                    int hcx = cell[0];
                    int hcy = cell[1];
                    if (bx == 1 && by == 0)
                    {
                        // Offset (1,0) is a flat landing 15 above base.
                        height = height + 15;
                    }
                    else if (bx == 1 && by == 1)
                    {
                        // Offset (1,1) rises with the top-view Y gap. Example: bhy - hcy = 10
                        // gives diffy1 = 21 and 21 * 15 / 21 = +15.
                        int diffy1 = bhy - hcy + 11;
                        height = height + diffy1 * 15 / 21;
                    }
                    else if (bx == 0 && by == 0)
                    {
                        // Offset (0,0) runs from +30 at hcx - bhx = 22 (diffx1 = 44) down to +15
                        // at hcx - bhx = 66 (diffx1 = 0). Offset (2,0) below mirrors it, going
                        // from +15 up to +30 over the same range.
                        int diffx1 = 44 - (hcx - bhx - 22);
                        height = height + 15 + diffx1 * 15 / 44;
                    }
                    else if (bx == 2 && by == 0)
                    {
                        int diffx1 = hcx - bhx - 22;
                        height = height + 15 + diffx1 * 15 / 44;
                    }
                }
                else if (modelId == 117)
                {
                    // Model 117 uses a lowered profile only when the visitor is not on the
                    // upper-half fallback and deck_ is the higher-numbered end of the current
                    // atrium move. That means deck_ is the To deck on an increasing move or the
                    // From deck on a decreasing one. Here the side pieces span -15..0.
                    if (!up && (atriumFromDeck_ < atriumToDeck_ && atriumToDeck_ == deck_ || atriumFromDeck_ > atriumToDeck_ && atriumFromDeck_ == deck_))
                    {
                        Building building = mapChip.GetBuilding();
                        int bx = mapChip.xi_ - building.mapchips_[0][0].xi_;
                        int by = mapChip.yi_ - building.mapchips_[0][0].yi_;
                        cell = apdat_.GetIsometric(mapChip.xi_, mapChip.yi_);
                        cell = apdat_.TransformTopView(cell[0], cell[1]);
                        int bhx = cell[0];
                        cell = apdat_.TransformTopView((int)x_, (int)y_);
                        int hcx = cell[0];
                        if (bx == 0 && by == 0)
                        {
                            // Example: hcx - bhx = 22 gives diffx1 = 44 and 44 * 15 / 44 - 15 = 0;
                            // at 66 it gives -15.
                            int diffx1 = 44 - (hcx - bhx - 22);
                            height = height + diffx1 * 15 / 44 - 15;
                        }
                        else if (bx == 2 && by == 0)
                        {
                            int diffx1 = hcx - bhx - 22;
                            height = height + diffx1 * 15 / 44 - 15;
                        }
                    }
                    else
                    {
                        Building building = mapChip.GetBuilding();
                        int bx = mapChip.xi_ - building.mapchips_[0][0].xi_;
                        int by = mapChip.yi_ - building.mapchips_[0][0].yi_;
                        cell = apdat_.GetIsometric(mapChip.xi_, mapChip.yi_);
                        cell = apdat_.TransformTopView(cell[0], cell[1]);
                        int bhx = cell[0];
                        int bhy = cell[1];
                        cell = apdat_.TransformTopView((int)x_, (int)y_);
                        int hcx = cell[0];
                        int hcy = cell[1];
                        // Otherwise the model 117 profile runs from 0 on the row-1 sides up to +15
                        // in the middle column and +15..+30 on the row-0 sides. Example for (0,1):
                        // hcx - bhx = 44 gives 22 * 15 / 44 = +7.
                        if (bx == 1 && (by == 0 || by == 1))
                        {
                            height = height + 15;
                        }
                        else if (bx == 0 && by == 1)
                        {
                            int diffx1 = hcx - bhx - 22;
                            height = height + diffx1 * 15 / 44;
                        }
                        else if (bx == 2 && by == 1)
                        {
                            int diffx1 = 44 - (hcx - bhx - 22);
                            height = height + diffx1 * 15 / 44;
                        }
                        else if (bx == 0 && by == 0)
                        {
                            int diffx1 = 44 - (hcx - bhx - 22);
                            height = height + 15 + diffx1 * 15 / 44;
                        }
                        else if (bx == 2 && by == 0)
                        {
                            int diffx1 = hcx - bhx - 22;
                            height = height + 15 + diffx1 * 15 / 44;
                        }
                    }
                }
                else if (modelId == 124)
                {
                    Building building = mapChip.GetBuilding();
                    if (building != null)
                    {
                        cell = apdat_.GetIsometric(building.mapchip_.xi_, building.mapchip_.yi_);
                        int bhy = apdat_.TransformTopViewY(cell[0], cell[1]);
                        int hcy = apdat_.TransformTopViewY((int)x_, (int)y_);
                        // Example: bhy - hcy = 33 gives diffy1 = 42 and 42 * 30 / 42 - 2 = 28, so
                        // the height drops by 28.
                        int diffy1 = bhy - hcy + 9;
                        // Ramp: the height falls linearly with the visitor's top-view Y distance
                        // from the building origin, scaled by 30 / 42,
                        // with a fixed adjustment of 2.
                        height = height - (diffy1 * 30 / 42 - 2);
                    }
                }
                // The model height is added after any profile, also for the chip taken from the
                // deck above.
                data.ChipModel model = mapChip.GetModel();
                height = height + model.height_;
            }
            return height;
        }

        /// <summary>
        /// Moves this visitor to another map. It is taken out of the old map's allHumans_ list and
        /// its humans_[type_] list and added to the same lists on the new map. The position is
        /// rebased from the old map's offset to the new one's. Example: old offset (100, 0), new
        /// offset (0, 50), x_ = 10, y_ = 20 gives global (110, 20) and new local (110, -30).
        /// </summary>
        public void ChangeMap(Map map)
        {
            // The old offset must be read before map_ is reassigned, because GetOffset is called
            // on map_.
            int[] _offset = map_.GetOffset();
            map_.allHumans_.RemoveElement(this);
            map_.humans_[type_].RemoveElement(this);
            map_ = map;
            map_.allHumans_.AddElement(this);
            map_.humans_[type_].AddElement(this);
            x_ = x_ + _offset[0];
            y_ = y_ + _offset[1];
            _offset = map_.GetOffset();
            x_ = x_ - _offset[0];
            y_ = y_ - _offset[1];
            // The position history is reset and restarted from the rebased position, so old-map
            // coordinates never mix into it.
            positionListNum_ = 0;
            RecordPosition();
        }

        public void ClearTarget()
        {
            targetType_ = -1;
        }

        /// <summary>
        /// Stores a target cell on the given map. The chip is read as mapchips_[y][x], row first.
        /// An empty cell leaves any previous target unchanged and only logs when Config.PRINT is
        /// on.
        /// </summary>
        public void SetTarget(Map map, int deck, int x, int y, int type)
        {
            MapChip mapchip = map.deck_[deck].mapchips_[y][x];
            if (mapchip == null)
            {
                if (bririlin.common.cfg.Config.PRINT)
                {
                    bririlin.unity.util.Log.Info("[setTarget] nullチップを目標にしました。" + map.type_ + "," + deck + ":" + x + "," + y);
                }
                return;
            }
            targetType_ = type;
            targetMap_ = map.type_;
            targetDeck_ = deck;
            targetX_ = x;
            targetY_ = y;
            // The chip's model is kept so CheckTarget can notice a type TARGETTYPE_MODEL target
            // whose cell later holds a different model.
            targetModel_ = mapchip.GetModel();
        }

        /// <summary>
        /// Re-validates the target and clears it when the cell emptied or a type-0 target's model
        /// changed. A map-1 target is also dropped when map 1 is gone, or when save slot 45
        /// is not 3 and this visitor is not type 0.
        /// </summary>
        public bool CheckTarget()
        {
            if (targetType_ == -1)
            {
                return false;
            }
            if (targetMap_ == 1)
            {
                // && binds tighter than ||, so a missing map 1 clears the target for everyone,
                // while save slot 45 matters only for non-workers.
                if (apdat_.maps_[1] == null || type_ != TYPE_WORKER && apdat_.save_.ints[45] != 3)
                {
                    ClearTarget();
                }
            }
            // Re-tested because the block above may already have cleared the target. targetMap_ 0
            // selects maps_[0] and any other value selects maps_[1].
            if (targetType_ != -1)
            {
                Map map = (targetMap_ == 0 ? apdat_.maps_[0] : apdat_.maps_[1]);
                MapChip mapchip = map.deck_[targetDeck_].mapchips_[targetY_][targetX_];
                if (mapchip == null)
                {
                    ClearTarget();
                }
                else
                {
                    if (targetType_ == TARGETTYPE_MODEL && mapchip.GetModel() != targetModel_)
                    {
                        ClearTarget();
                    }
                }
            }
            return targetType_ != -1;
        }

        /// <summary>
        /// Turns the current target into queued commands and returns true when something was
        /// queued. It first looks for a direct same-deck route. Failing that, it picks the cheapest
        /// linked stairway, with random choice among ties. For targets with flag 134217728 it then
        /// looks for a model 116/117 or model 1 building on this deck, or a random wall column.
        /// Finally it emits a command chain chosen by the model of the picked chip.
        /// </summary>
        public bool MoveTarget()
        {
            if (!CheckTarget())
            {
                return false;
            }
            MapChipNode mapChipNode = null;
            Map map = (targetMap_ == 0 ? apdat_.maps_[0] : apdat_.maps_[1]);
            // The cell comes from this visitor's map_, but both chips are read from the target's
            // map.
            int[] cell = map_.GetCellLocation((int)x_, (int)y_);
            MapChip curChip = map.deck_[deck_].mapchips_[cell[1]][cell[0]];
            MapChip tgtChip = map.deck_[targetDeck_].mapchips_[targetY_][targetX_];
            if (curChip == null || tgtChip == null)
            {
                ClearTarget();
                return false;
            }
            if (tgtChip.deck_ == deck_)
            {
                // On the same deck, a DFS route map from the current chip is used to swap the
                // target for the lowest reachable chip of its structure, when GetLowestMapChip
                // finds one. A node is made only when a neighbouring route node to that chip
                // exists.
                Map.RouteNode[][] routeNodes = map_.GetRouteMapDFS(deck_, curChip.xi_, curChip.yi_);
                MapChip lowChip = apdat_.GetLowestMapChip(map_, routeNodes, tgtChip.deck_, tgtChip.xi_, tgtChip.yi_);
                if (lowChip != null)
                {
                    tgtChip = lowChip;
                }
                Map.RouteNode routeNode = apdat_.GetNearNeighborNode(map, routeNodes, tgtChip.deck_, tgtChip.xi_, tgtChip.yi_, 0);
                if (routeNode != null)
                {
                    mapChipNode = new MapChipNode(tgtChip, 0, 0);
                }
            }
            if (mapChipNode == null)
            {
                java.util.Vector mapChipNodes = map_.GetLinkStairways(curChip, tgtChip);
                if (mapChipNodes.Size() > 0)
                {
                    int[] costs = new int[mapChipNodes.Size()];
                    for (int j = 0; j < mapChipNodes.Size(); j++)
                    {
                        MapChipNode node = (MapChipNode)mapChipNodes.ElementAt(j);
                        Building building = node.mapchip_.GetBuilding();
                        costs[j] = node.cost_;
                        // A stairway's cost is its node cost plus 20 per queued visitor at its
                        // building. Example: cost 5 with 2 queued gives 5 + 2 * 10 * 2 = 45.
                        costs[j] = costs[j] + apdat_.GetQueueNum(map, building.mapchip_.deck_, building.mapchip_.xi_, building.mapchip_.yi_, 1) * 10 * 2;
                    }
                    int _cost = int.MaxValue;
                    for (int j = 0; j < costs.Length; j++)
                    {
                        if (costs[j] < _cost)
                        {
                            _cost = costs[j];
                        }
                    }
                    // Every node whose cost equals the minimum is kept, and one is picked at
                    // random so visitors spread across equally good stairways.
                    java.util.Vector nodes = new java.util.Vector();
                    for (int j = 0; j < costs.Length; j++)
                    {
                        if (costs[j] <= _cost)
                        {
                            nodes.AddElement(mapChipNodes.ElementAt(j));
                        }
                    }
                    if (mapChipNodes.Size() > 0)
                    {
                        mapChipNode = (MapChipNode)nodes.ElementAt(main.AppData.Random(nodes.Size()));
                    }
                }
            }
            bool climbUp = false;
            bool climbDown = false;
            if (mapChipNode == null)
            {
                // This fallback is used only when no route or stairway was found and the target
                // chip carries flag 134217728. Without that flag, or when the fallback also finds
                // nothing, the target is cleared and false is returned.
                if (tgtChip.Check(134217728))
                {
                    if (tgtChip.deck_ == deck_)
                    {
                        mapChipNode = new MapChipNode(tgtChip, 0, 0);
                    }
                    else if (deck_ < tgtChip.deck_)
                    {
                        // Toward a higher deck index, the first non-constructing model 116 or 117
                        // building on the current deck is used. If there is none, a wall column is
                        // drawn from GetClimbUpWall.
                        int[] models = { 116, 117 };
                        for (int j = 0; j < models.Length && mapChipNode == null; j++)
                        {
                            java.util.Vector build = map.modelTable_[models[j]];
                            for (int i = 0; i < build.Size() && mapChipNode == null; i++)
                            {
                                Building _building = (Building)build.ElementAt(i);
                                if (!_building.IsConstructing() && _building.mapchip_.deck_ == deck_)
                                {
                                    mapChipNode = new MapChipNode(_building.mapchip_, 0, 0);
                                }
                            }
                        }
                        if (mapChipNode == null)
                        {
                            int[] climbUpWall = map_.GetClimbUpWall(deck_);
                            if (climbUpWall != null)
                            {
                                while (true)
                                {
                                    // The column is climbUpWall[0] offset by
                                    // Random(climbUpWall[2]) on row climbUpWall[1]. Drawing
                                    // repeats until the chosen chip's model is not 110.
                                    int cx = climbUpWall[0] + main.AppData.Random(climbUpWall[2]);
                                    int cy = climbUpWall[1];
                                    if (map_.deck_[deck_].mapchips_[cy][cx].GetModelId() != 110)
                                    {
                                        mapChipNode = new MapChipNode(map_.deck_[deck_].mapchips_[cy][cx], 0, 0);
                                        climbUp = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else if (tgtChip.deck_ < deck_)
                    {
                        // Toward a lower deck index, model 1 buildings on the current deck are
                        // tried first, then a wall column. For the wall, the chip on deck_ - 1
                        // must exist and not be model 110, but the node uses the chip on deck_.
                        java.util.Vector build = map.modelTable_[1];
                        for (int i = 0; i < build.Size() && mapChipNode == null; i++)
                        {
                            Building _building = (Building)build.ElementAt(i);
                            if (!_building.IsConstructing() && _building.mapchip_.deck_ == deck_)
                            {
                                mapChipNode = new MapChipNode(_building.mapchip_, 0, 0);
                            }
                        }
                        if (mapChipNode == null)
                        {
                            int[] climbDownWall = map_.GetClimbDownWall(deck_);
                            if (climbDownWall != null)
                            {
                                while (true)
                                {
                                    int cx = climbDownWall[0] + main.AppData.Random(climbDownWall[2]);
                                    int cy = climbDownWall[1];
                                    MapChip wallMapChip = map_.deck_[deck_ - 1].mapchips_[cy][cx];
                                    if (wallMapChip != null && wallMapChip.GetModelId() != 110)
                                    {
                                        mapChipNode = new MapChipNode(map_.deck_[deck_].mapchips_[cy][cx], 0, 0);
                                        climbDown = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                if (mapChipNode == null)
                {
                    ClearTarget();
                    return false;
                }
            }
            data.ChipModel model = mapChipNode.mapchip_.GetModel();
            // Wall climb: walk to the wall centre, play state 16 while changing deck, then step
            // 11,-5 and 22,-11 off the wall edge.
            if (climbUp)
            {
                // Commands run in the queued order, so state 0 must be set before the route and
                // state 0 restored after the climb. Otherwise the walk would play the climb state.
                ChangeState(0);
                cell = mapChipNode.mapchip_.GetCenter();
                AddCommandMoveRoute(cell[0], cell[1], 0, 0);
                AddCommandState(16);
                AddCommandClimbUp(deck_ + 1);
                AddCommandState(0);
                AddCommandMove(cell[0] + 11, cell[1] - 5, -1);
                AddCommandMove(cell[0] + 22, cell[1] - 11, 0);
                AddCommandAction();
                return true;
            }
            if (climbDown)
            {
                // Climbing down ends right after the deck change with no offset steps.
                ChangeState(0);
                cell = mapChipNode.mapchip_.GetCenter();
                AddCommandMoveRoute(cell[0], cell[1], 0, 0);
                AddCommandState(16);
                AddCommandClimbDown(deck_ - 1);
                AddCommandState(0);
                AddCommandAction();
                return true;
            }
            // Model 116 crossing: walk the route to mapchips[2][1], step to [0][1], then to [0][0]
            // when arg_ is 0 or to [0][2] otherwise. It then changes to deck_ + 1 and steps one
            // cell further outward on that side. The atrium deck pair set here is what GetHeight
            // uses during the move.
            if (model.id_ == 116)
            {
                MapChip[][] mapchips = mapChipNode.mapchip_.GetBuilding().mapchips_;
                ChangeState(0);
                atriumFromDeck_ = deck_;
                atriumToDeck_ = deck_ + 1;
                AddCommandMoveRoute(apdat_.GetCellCenter(mapchips[2][1].xi_, mapchips[2][1].yi_), 0, 0);
                AddCommandMove(apdat_.GetCellCenter(mapchips[0][1].xi_, mapchips[0][1].yi_), 0);
                if (mapChipNode.arg_ == 0)
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[0][0].xi_, mapchips[0][0].yi_), 0);
                }
                else
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[0][2].xi_, mapchips[0][2].yi_), 0);
                }
                AddCommandDeckChange(deck_ + 1);
                if (mapChipNode.arg_ == 0)
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[0][0].xi_ - 1, mapchips[0][0].yi_), 0);
                }
                else
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[0][2].xi_ + 1, mapchips[0][2].yi_), 0);
                }
                AddCommandAction();
                return true;
            }
            // Model 117 follows the same sequence as 116, but its route entry cell is
            // mapchips[1][1] instead of [2][1].
            if (model.id_ == 117)
            {
                MapChip[][] mapchips = mapChipNode.mapchip_.GetBuilding().mapchips_;
                ChangeState(0);
                atriumFromDeck_ = deck_;
                atriumToDeck_ = deck_ + 1;
                AddCommandMoveRoute(apdat_.GetCellCenter(mapchips[1][1].xi_, mapchips[1][1].yi_), 0, 0);
                AddCommandMove(apdat_.GetCellCenter(mapchips[0][1].xi_, mapchips[0][1].yi_), 0);
                if (mapChipNode.arg_ == 0)
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[0][0].xi_, mapchips[0][0].yi_), 0);
                }
                else
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[0][2].xi_, mapchips[0][2].yi_), 0);
                }
                AddCommandDeckChange(deck_ + 1);
                if (mapChipNode.arg_ == 0)
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[0][0].xi_ - 1, mapchips[0][0].yi_), 0);
                }
                else
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[0][2].xi_ + 1, mapchips[0][2].yi_), 0);
                }
                AddCommandAction();
                return true;
            }
            if (model.id_ == 1)
            {
                // Exit side from frame parity: an even frame moves one cell toward +x, an odd
                // frame one cell toward -x. The step past that cell adds 4 px and 2 px per unit of
                // move, before the deck change to deck_ - 1.
                bool right = mapChipNode.mapchip_.GetFrame() % 2 == 0;
                int move = 0;
                if (right)
                {
                    move = 1;
                }
                else
                {
                    move = -1;
                }
                ChangeState(0);
                atriumFromDeck_ = deck_;
                atriumToDeck_ = deck_ - 1;
                AddCommandMoveRoute(apdat_.GetCellCenter(mapChipNode.mapchip_.xi_, mapChipNode.mapchip_.yi_), 0, 0);
                cell = apdat_.GetCellCenter(mapChipNode.mapchip_.xi_ + move, mapChipNode.mapchip_.yi_);
                AddCommandMove(cell[0] + 4 * move, cell[1] + 2 * move, 0);
                AddCommandDeckChange(deck_ - 1);
                // The cell beside the chip on deck_ - 1 is dereferenced as a building, so it must
                // belong to one. Its model picks the descent: 116 goes [0][1] then [2][1]; 117
                // goes [0][1], [1][1], then one cell past [1][0] or [1][2] at random; other models
                // stop at [0][1].
                Building building = map_.deck_[deck_ - 1].mapchips_[mapChipNode.mapchip_.yi_][mapChipNode.mapchip_.xi_ + move].GetBuilding();
                MapChip[][] mapchips = building.mapchips_;
                AddCommandMove(apdat_.GetCellCenter(mapchips[0][1].xi_, mapchips[0][1].yi_), 0);
                if (building.model_.id_ == 116)
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[2][1].xi_, mapchips[2][1].yi_), 0);
                }
                else if (building.model_.id_ == 117)
                {
                    AddCommandMove(apdat_.GetCellCenter(mapchips[1][1].xi_, mapchips[1][1].yi_), 0);
                    if (main.AppData.Random(2) == 0)
                    {
                        AddCommandMove(apdat_.GetCellCenter(mapchips[1][0].xi_ - 1, mapchips[1][0].yi_), 0);
                    }
                    else
                    {
                        AddCommandMove(apdat_.GetCellCenter(mapchips[1][2].xi_ + 1, mapchips[1][2].yi_), 0);
                    }
                }
                AddCommandAction();
                return true;
            }
            // Model 123 leads to map 1. Walk to the cell left of the chip, maybe show an
            // impression, then walk onto the chip and queue the map change. After that it moves
            // along map 1's matching gangway, descending one deck per loop turn.
            if (model.id_ == 123)
            {
                ChangeState(0);
                int dx = mapChipNode.mapchip_.xi_;
                int dy = mapChipNode.mapchip_.yi_;
                AddCommandMoveRoute(apdat_.GetCellCenter(dx - 1, dy), 0, 0);
                if (Check(FLAG_RETURN))
                {
                    // Save slot 75 sets the odds for a returning visitor's impression: 1 in 2 when
                    // the total is below 4, then 1 in 3, 4 and 5 per further band of 4, and 1 in 6
                    // from 16 on. The impression id is one of six drawn uniformly.
                    int return_total = apdat_.save_.ints[75];
                    int returnImpressionProbability = 0;
                    if (return_total < 4)
                    {
                        returnImpressionProbability = 2;
                    }
                    else if (return_total < 8)
                    {
                        returnImpressionProbability = 3;
                    }
                    else if (return_total < 12)
                    {
                        returnImpressionProbability = 4;
                    }
                    else if (return_total < 16)
                    {
                        returnImpressionProbability = 5;
                    }
                    else
                    {
                        returnImpressionProbability = 6;
                    }
                    if (returnImpressionProbability > 0 && main.AppData.Random(returnImpressionProbability) == 0)
                    {
                        int returnImpression = -1;
                        int im = main.AppData.Random(6);
                        if (im == 0)
                        {
                            returnImpression = 5;
                        }
                        else if (im == 1)
                        {
                            returnImpression = 44;
                        }
                        else if (im == 2)
                        {
                            returnImpression = 30;
                        }
                        else if (im == 3)
                        {
                            returnImpression = 21;
                        }
                        else if (im == 4)
                        {
                            returnImpression = 26;
                        }
                        else if (im == 5)
                        {
                            returnImpression = 28;
                        }
                        AddCommandImpression(returnImpression, 20, main.AppData.Random(20));
                    }
                }
                AddCommandMove(apdat_.GetCellCenter(dx, dy), 0);
                AddCommandMapChange(apdat_.maps_[1]);
                Building building = apdat_.maps_[1].GetGangway(123, mapChipNode.mapchip_.GetBuilding().gangwayType_);
                dx = building.mapchip_.xi_;
                dy = building.mapchip_.yi_;
                int diffDeck = map_.GetGangwayHeight();
                int deck = 0;
                // Each turn moves two cells toward -y and changes to deck_ - deck - 1. The second
                // cell is offset by +10, -5, or by +8, -4 on the last turn. Example: with diffDeck
                // 2, the deck changes are deck_ - 1 then deck_ - 2, and dy ends 4 below the
                // gangway origin.
                while (deck < diffDeck)
                {
                    dy--;
                    AddCommandMove(apdat_.GetCellCenter(dx, dy), 0);
                    dy--;
                    cell = apdat_.GetCellCenter(dx, dy);
                    if (deck == diffDeck - 1)
                    {
                        AddCommandMove(cell[0] + 8, cell[1] - 4, 0);
                    }
                    else
                    {
                        AddCommandMove(cell[0] + 10, cell[1] - 5, 0);
                    }
                    // deck_ is read while queuing, so each value is relative to the deck the
                    // visitor is on now, not to earlier queued changes.
                    AddCommandDeckChange(deck_ - deck - 1);
                    deck++;
                }
                // Two final steps off the gangway: two cells further toward -y, then one cell
                // toward +x.
                AddCommandMove(apdat_.GetCellCenter(dx, dy - 2), 0);
                AddCommandMove(apdat_.GetCellCenter(dx + 1, dy - 2), 0);
                // The gangway itself was the target (staff going ashore): it is reached on the port.
                if (tgtChip.GetBuilding() == mapChipNode.mapchip_.GetBuilding())
                {
                    ClearTarget();
                }
                return true;
            }
            // Model 137 is the return trip to map 0. Walk to the chip, then to the building's
            // origin chip if it differs, then climb two cells toward +y per deck. Each turn
            // changes to deck_ + deck + 1, and the first turn's step is offset +8, -4 where later
            // turns use +10, -5.
            if (model.id_ == 137)
            {
                ChangeState(0);
                int dx = mapChipNode.mapchip_.xi_;
                int dy = mapChipNode.mapchip_.yi_;
                AddCommandMoveRoute(apdat_.GetCellCenter(dx, dy), 0, 0);
                Building building = mapChipNode.mapchip_.GetBuilding();
                dx = building.mapchip_.xi_;
                dy = building.mapchip_.yi_;
                if (dx != mapChipNode.mapchip_.xi_ || dy != mapChipNode.mapchip_.yi_)
                {
                    AddCommandMoveRoute(apdat_.GetCellCenter(dx, dy), 0, 0);
                }
                int diffDeck = map_.GetGangwayHeight();
                int deck = 0;
                while (deck < diffDeck)
                {
                    dy++;
                    cell = apdat_.GetCellCenter(dx, dy);
                    if (deck == 0)
                    {
                        AddCommandMove(cell[0] + 8, cell[1] - 4, 0);
                    }
                    else
                    {
                        AddCommandMove(cell[0] + 10, cell[1] - 5, 0);
                    }
                    AddCommandDeckChange(deck_ + deck + 1);
                    dy++;
                    cell = apdat_.GetCellCenter(dx, dy);
                    AddCommandMove(cell[0], cell[1], 0);
                    deck++;
                }
                // The map change to maps_[0] is queued after the last step, and the target is
                // kept, unlike the model 123 path.
                AddCommandMove(apdat_.GetCellCenter(dx, dy + 1), 0);
                AddCommandMapChange(apdat_.maps_[0]);
                return true;
            }
            ChangeState(0);
            // Any other chip becomes a queue request: kind 7 for this visitor's own workshop, 0
            // when the chip model's type_ is 0, and 4 otherwise.
            if (workshop_ != null && mapChipNode.mapchip_.GetBuilding() == workshop_)
            {
                SetQueue(7, mapChipNode.mapchip_.xi_, mapChipNode.mapchip_.yi_, 0, -1);
            }
            else if (mapChipNode.mapchip_.GetModel().type_ == 0)
            {
                SetQueue(0, mapChipNode.mapchip_.xi_, mapChipNode.mapchip_.yi_, 0, -1);
            }
            else
            {
                SetQueue(4, mapChipNode.mapchip_.xi_, mapChipNode.mapchip_.yi_, 0, -1);
            }
            return true;
        }

        /// <summary>
        /// Ring buffer of positions. Each entry stores map type, deck, truncated x, y and direction
        /// at the write index, which then wraps. Example: with 4 slots the index cycles 0, 1, 2, 3,
        /// 0 while traceRecordNum_ stops at 4. It does nothing when there is no buffer.
        /// </summary>
        internal void RecordTrace()
        {
            if (traceRecords_ == null || traceRecords_.Length == 0)
            {
                return;
            }
            int[] tr = traceRecords_[traceRecordIndex_];
            tr[0] = map_.type_;
            tr[1] = deck_;
            tr[2] = (int)x_;
            tr[3] = (int)y_;
            tr[4] = dir_;
            traceRecordIndex_ = (traceRecordIndex_ + 1) % traceRecords_.Length;
            if (traceRecordNum_ < traceRecords_.Length)
            {
                traceRecordNum_++;
            }
        }

        /// <summary>
        /// Only the counters are reset; old entries stay in the array and are overwritten as new
        /// ones arrive.
        /// </summary>
        public void ClearTrace()
        {
            traceRecordIndex_ = 0;
            traceRecordNum_ = 0;
        }

        public int GetVisitSatisfaction(Building building)
        {
            return GetVisitSatisfaction(building, true);
        }

        /// <summary>
        /// Satisfaction for a visit is quality scaled in turn by the affinity bonus percent, the
        /// special bonus percent, and a random percent from the rank table plus Random(20).
        /// Example: quality 200, affinity 120, special 100, rank 2 (80) and a roll of 10 give 200 *
        /// 120 / 100 = 240, then 240, then 240 * 90 / 100 = 216. A null building gives 0.
        /// </summary>
        public int GetVisitSatisfaction(Building building, bool satiated)
        {
            if (building == null)
            {
                return 0;
            }
            data.Character ch_ = GetCharacter();
            data.ChipModel model_ = building.model_;
            int satisfaction = building.GetQuality();
            int characterBonus = building.GetAffinityBonus(GetCharacter());
            int specialBonus = GetSpecialBonus(model_.id_);
            // Each step divides by 100 before the next, so truncation compounds. Changing the
            // order would change the results.
            satisfaction = satisfaction * characterBonus / 100;
            satisfaction = satisfaction * specialBonus / 100;
            int rank = building.GetAffinityRank(ch_);
            int[] randomValues = { 70, 75, 80, 85, 90, 92, 94, 96, 98, 99, 100 };
            // Ranks beyond the table clamp to its last value, 100.
            int randomValue = randomValues[main.AppData.ClampMax(rank, randomValues.Length - 1)];
            satisfaction = satisfaction * (randomValue + main.AppData.Random(20)) / 100;
            // Integer truncation can drop a small result to 0. A model with positive initial
            // quality still yields at least 1.
            if (model_.GetInitialQuality() > 0 && satisfaction == 0)
            {
                satisfaction = 1;
            }
            return satisfaction;
        }

        public int GetVisitCharge(Building building)
        {
            return GetVisitCharge(building, false);
        }

        /// <summary>
        /// Gathers the building's model, current charge and this character's affinity bonus, then
        /// defers to the four-argument overload. A null building charges 0. The shorter overloads
        /// pass pair as false.
        /// </summary>
        public int GetVisitCharge(Building building, bool pair)
        {
            if (building == null)
            {
                return 0;
            }
            return GetVisitCharge(building.model_, building.GetCharge(), building.GetAffinityBonus(GetCharacter()), pair);
        }

        public int GetVisitCharge(data.ChipModel model, int totalCharge, int affinityBonus)
        {
            return GetVisitCharge(model, totalCharge, affinityBonus, false);
        }
    }
}
