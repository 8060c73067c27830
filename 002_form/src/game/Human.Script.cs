/*
 * Runs this person's command script as an interpreter over int arrays held in script_. Each
 * array's first element picks the command, and the commands are always taken from the head of the
 * list. Instant commands remove their own entry and go straight on to the next one in the same
 * call. Commands that take time (moving, waiting, queueing, timed activities, climbing) leave
 * their entry at the head and end the call, so repeated calls advance them one step at a time.
 * Commands read and change this person's fields, other people in map_'s human lists, the tasks and
 * node arguments of the visited building, and shared counters in apdat_.save_.
 */
using System;
using java.lang;
using java.util;
using form;
using data;
using main;
using bririlin.unity.ui;
using bririlin.unity.util;

namespace game
{
    public partial class Human
    {
        /// <returns>処理が終わればtrue</returns>
		public bool  Script()
		{
			// The tile grid is fetched once per call for the deck held at entry and is indexed as
			// mapChips[yi][xi]. A later SCR_DECK_CHANGE in the same call does not refresh it, so
			// the queue cases that follow still read the old deck's grid.
			MapChip[][] mapChips = map_.GetDeckMapChips(deck_);
			// Each pass handles the head entry. A finished command removes itself and uses
			// continue, so several instant commands can run in one call. A case that keeps its
			// entry uses break, which reaches the break after the switch and leaves this loop.
			while (script_.Size() > 0)
			{
				// insertScriptIndex_ is 1 while a command is being handled. The finally block puts
				// it back to -1 on every way out of the try, including the return statements
				// inside the switch.
				insertScriptIndex_ = 1;
				try
				{
					// commands[0] selects the case, and each command gives its own meaning to the
					// later elements. Many cases use those elements as step counters and change
					// them directly in this array.
					int[] commands = GetFirstScript();
					int type = commands[0];
					
					// Script returns false only for SCR_REMOVE and for an SCR_ANIMATION that still
					// has frames left. Every other exit returns true. That includes an empty
					// script, an unknown type, a command still in progress, and the early returns
					// in the queue, node-queue and excursion-start cases.
					switch (type)
					{
						
					case SCR_MOVE_ROUTE: 
						// The route move is only started here. The entry is removed at once, so
						// the script does not wait for the person to arrive.
						MoveStart(commands[1], commands[2], commands[3], false, commands[4]);
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_MOVE: 
						// Move is called on every pass until it reports arrival. Until then the
						// entry stays at the head and the call ends.
						if (Move(commands[1], commands[2], commands[3]))
						{
							script_.RemoveElementAt(0);
							continue;
						}
						break;
						
					case SCR_MOVE_STEP: 
						// The flag passed to AddMoveCommand is true for 1 and false for any other
						// value except -1. For -1 it comes from the current facing: dir_ 1 or 3
						// gives true, and dir_ 0 or 2 gives false.
						bool flag = commands[4] == 1;
						if (commands[4] == - 1)
						{
							flag = dir_ == 3 || dir_ == 1;
						}
						// The step starts from the current position, with x_ and y_ cut to whole
						// numbers.
						AddMoveCommand((int) x_, (int) y_, commands[1], commands[2], commands[3], flag);
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_STATE: 
						// A second argument of 1 goes through ChangeState. Any other value writes
						// state_ directly and does not call ChangeState.
						if (commands[2] == 1)
						{
							ChangeState(commands[1]);
						}
						else
						{
							state_ = commands[1];
						}
						// The size check means the removal only happens when the list still holds
						// an entry after the state change.
						if (script_.Size() > 0)
						{
							script_.RemoveElementAt(0);
						}
						continue;
						
					case SCR_REMOVE: 
						// The entry is not removed and the loop is not continued, so this person's
						// script stops here with a false result.
						return false;
						
					case SCR_WAIT: 
						// With commands[2] equal to 1, frame_ is reset to 0 on each waiting pass,
						// holding the first animation frame.
						if (commands[2] == 1)
						{
							frame_ = 0;
						}
						// The count goes down by one on each pass. For example, a wait of 3 keeps
						// the entry on the first two passes and removes it on the third. A count
						// of 0 or less is removed on the first pass.
						commands[1]--;
						if (commands[1] <= 0)
						{
							script_.RemoveElementAt(0);
							continue;
						}
						break;
						
					case SCR_ROTATE: 
						// commands[1] is the target facing and commands[2] is a delay counter.
						// While the delay is above zero, the pass only counts it down.
						if (commands[2] > 0)
						{
							commands[2]--;
						}
						else
						{
							// Facings that differ by exactly 2 are opposite, so the turn goes
							// through a middle facing: 1 when starting from 0 or 2, and 2
							// otherwise. For example, from 0 to 2: the first pass sets 1 and a
							// delay of 1, the second pass uses up the delay, and the third pass
							// sets 2 and removes the entry. The pair 0 and 3 differ by 3, so that
							// turn is done in a single step.
							if (JMath.Abs(dir_ - commands[1]) == 2)
							{
								if (dir_ == 0 || dir_ == 2)
								{
									dir_ = 1;
								}
								else
								{
									dir_ = 2;
								}
								// The delay of 1 makes the next pass only count down, so the
								// middle facing shows for one pass before the final turn.
								commands[2] = 1;
							}
							else
							{
								dir_ = commands[1];
								script_.RemoveElementAt(0);
								continue;
							}
							break;
						}
						break;
						
					case SCR_EMBARK: 
						
						data.Character chara_ = GetCharacter();

						// commands[1] counts passes in a cycle from 0 to 199.
						commands[1] = (commands[1] + 1) % 200;

						
						// While no room is assigned, the check runs only when the count modulo 20
						// is 5, that is at counts 5, 25, 45 and so on. Once home_ is set, it runs
						// on every pass.
						if (commands[1] % 20 == 5 || home_ != null)
						{
							// Worker 0 of the map serves the check-in. The customer faces 2 while
							// that worker is in an embark state, and 3 otherwise.
							Human worker = map_.GetWorker(0);
							if (worker != null && (worker.state_ == STATE_EMBARK || worker.state_ == STATE_EMBARK_WAIT))
							{
								dir_ = 2;
								if (!apdat_.CheckAlreadyEvent(175) && customerType_ == CUSTOMERTYPE_TRAVELER)
								{
									// save_.ints[8] is set to this person's character index before
									// event 175 runs. The event runs once, only for traveler
									// customers, and gets a tab-joined string of save_.strs[0] and
									// the character name.
									apdat_.save_.ints[8] = characterIndex_;
									apdat_.ExecEvent(175, apdat_.save_.strs[0] + "\t" + GetCharacter().name_, null);
								}
							}
							else
							{
								dir_ = 3;
							}
							// The room assignment below goes ahead only while the worker is
							// waiting in STATE_EMBARK_WAIT.
							if (worker != null && worker.state_ == STATE_EMBARK_WAIT)
							{
                               
                                // commands[2] marks that the room-guide step has started. It is
                                // done once, only for characters with FLAG_TRUNK, and on later
                                // passes the home_ checks below take over.
                                if (chara_.Check(FLAG_TRUNK) && commands[2] == 0)
								{
                                    apdat_.save_.ints[8] = characterIndex_;
                                    //宿泊ルーム改装中の場合
                                    Building[] room = apdat_.maps_[0].GetTypeMapChips(0);
									// c counts the type-0 buildings on map 0 that are not under
									// construction.
									int c = 0;
									for (int rp = 0; rp < room.Length; rp ++)
									{
										if (!room[rp].IsConstructing())
										{
											c ++;
										}
									}
									
									// When every such room is under construction, event 214 runs
									// with the character name and the customer leaves through
									// ReturnExit. The call then ends.
									if (c == 0)
									{
										apdat_.ExecEvent(214, apdat_.characters_[characterIndex_].name_, null);
										ReturnExit();
										break;
									}
									
									// Otherwise event 192 runs and the game form enters room-guide
									// mode for this person. commands[2] is set to 1 so that this
									// block is not entered again.
									apdat_.ExecEvent(192, null, null);
									apdat_.frmGame_.GuideRoomMode(this);
									commands[2] = 1;
									break;
								}
								// Without an assigned room, GetRoom is asked for one. Since this
								// point is reached only at counts 5, 25, 45 and so on, the
								// worker's speech bubble (commands[1]/20 == 2) shows at count 45.
								// Event 144 first becomes possible at count 105.
								if (home_ == null)
								{
									Building room = GetRoom();

									if (room == null)
									{
										if (commands[1] / 20 == 2)
										{
											worker.SetFukidashi(15, 20);
										}

										if (commands[1] >= 100 && !apdat_.CheckAlreadyEvent(144))
                                        {
                                             //宿泊ルーム満員の場合
                                             apdat_.ExecEvent(144, null, null);
										}
									}
									else if (!room.IsConstructing())
									{
										// A room still under construction is not taken, so home_
										// stays null and the search repeats at the next qualifying
										// count.
										home_ = room;
									}
								}
								if (home_ != null)
								{
									chara_ = GetCharacter();
									// The lodging count is capped at 9999. For example, 9999 stays
									// at 9999 after this stay.
									chara_.lodgingCount_ = main.AppData.ClampMax(chara_.lodgingCount_ + 1, 9999);
									
									// save_.ints[21] and report (0, 7) each go up by one for every
									// completed check-in.
									apdat_.save_.ints[21] ++;
									apdat_.AddReport(0, 7, 1);
									// When the guest brought an investor, the building that holds
									// the matching inviteInvestId_ has it reset to -1 and its list
									// entry refreshed. home_ is tried first, and the map's
									// buildings are searched only when home_ does not match.
									if (inviteInvest_ != -1)
									{
										//個人投資家を呼んで来た場合
										if (home_ != null && home_.inviteInvestId_ == inviteInvest_)
										{
											home_.inviteInvestId_ = -1;
											home_.map_.UpdateBuildingList(home_);
										}
										else
										{
											//個人投資家から別の個人投資家を呼んで来た場合
											for (int i = 0; i < map_.buildings_.Size(); i ++)
											{
												Building b = (Building) map_.buildings_.ElementAt(i);
												if (b.inviteInvestId_ == inviteInvest_)
												{
													b.inviteInvestId_ = - 1;
													b.map_.UpdateBuildingList(b);
												}
											}
										}
									}
                                    // The worker and the guest both move to STATE_EMBARK at the
                                    // moment the room is assigned.
                                    worker.ChangeState(STATE_EMBARK);
									ChangeState(STATE_EMBARK);
									// Everyone already listed in the room loses home_. Those who
									// are at home or asleep are sent off through ReturnHome. The
									// list is then rebuilt to hold only this person.
									for (int sy = 0; sy < home_.humans_.Size(); sy ++)
									{
										Human h = (Human) home_.humans_.ElementAt(sy);
										h.home_ = null;
										if (h.state_ == STATE_HOME || h.state_ == STATE_SLEEP)
										{
											h.ReturnHome();
										}
									}
									home_.humans_.RemoveAllElements();
									home_.humans_.AddElement(this);
									// The room's reservation mark is cleared once it is occupied.
									home_.reserve_ = false;
									// This also matches when both values are -1. In that case it
									// only writes -1 again and refreshes the building list.
									if (inviteInvest_ == home_.inviteInvestId_)
									{
										home_.inviteInvestId_ = - 1;
										home_.map_.UpdateBuildingList(home_);
									}
                                    // save_.ints[69] goes up by one per check-in, after which the
                                    // embark entry is removed and the loop continues.
                                    apdat_.save_.ints[69]++;
                                    script_.RemoveElementAt(0);
									continue;
								}
							}
						}
						// Reached whenever no room has been assigned yet on this pass. The entry
						// stays, and the pass count keeps cycling on later calls.
						break;
						
					case SCR_ANIMATION: 
						// commands[1] selects the animation set, commands[2] is the frame number
						// and commands[3] is the frames left. For example, with 0 and 3 the frames
						// shown are 1, 2 and 3, and the entry is removed on the pass that shows
						// frame 3.
						overwriteSeb_ = commands[1];
						ResourceManager rm = GetResource();
						
						frame_ = ++ commands[2];
						commands[3] --;
						
						if (commands[3] <= 0)
						{
							script_.RemoveElementAt(0);
							continue;
						}
						// An unfinished animation returns false straight away instead of breaking,
						// which is the only in-progress command that does so.
						return false;
						
					case SCR_FUKIDASHI: 
						SetFukidashi(commands[1], commands[2], commands[3]);
						script_.RemoveElementAt(0);
						continue;

					case SCR_IMPRESSION:
                        // save_.ints[76] acts as a shared cooldown for impression bubbles. A
                        // bubble shows only when it is 0 or less, and it is then set to 60. An
                        // impression that arrives during the cooldown is dropped, not delayed,
                        // because the entry is removed either way.
                        if (apdat_.save_.ints[76] <= 0)
						{
							SetFukidashi(commands[1], commands[2], commands[3]);
							apdat_.save_.ints[76] = 60;
						}
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_PUT: 
						// SCR_PUT, SCR_PICK, SCR_RECEPTION, SCR_CHECK_IN, SCR_CHECK_OUT,
						// SCR_ESTIMATION and SCR_SET_LODGING_FRAME only remove their entry here
						// and have no other effect in this method.
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_PICK: 
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_QUEUE: 
						// The queue spot is checked again on every pass. If its tile is empty or
						// now holds a different model, the person leaves the queue and the call
						// ends.
						MapChip queueChip = mapChips[queueYi_][queueXi_];
						
						if (queueChip == null || queueChip.GetModelId() != queueModelId_)
						{
							ReturnQueue(false);
							return true;
						}
						
						data.ChipModel cm = apdat_.chipModels_[queueChip.GetModelId()];
						
						// A queueIndex_ of -1 means the person has not joined yet, so they take
						// the slot after the last one. For example, if the last index is 2, they
						// get 3.
						if (queueIndex_ == - 1)
						{
							int lastQueueIndex = GetLastQueueIndex(queueXi_, queueYi_, type_) + 1;
							queueIndex_ = lastQueueIndex;
							if (queueType_ == QUEUETYPE_EMBARK)
							{
								if (inviteInvest_ != - 1
                                    || GetCharacter().Check(FLAG_TRUNK))
								{
									// In an embark queue, a guest with an investor or FLAG_TRUNK
									// jumps to index 0. Everyone else still waiting at the same
									// spot on this deck without a base node, at index 0 or later,
									// moves back by one. For example, indexes 0, 1 and 2 become 1,
									// 2 and 3.
									queueIndex_ = 0;
									for (int i = 0; i < map_.humans_[1].Size(); i ++)
									{
										Human h = (Human) (map_.humans_[1].ElementAt(i));
										if (h == this || h.queueType_ == - 1 ||
										    h.queueBaseNode_ != - 1 || h.deck_ != deck_)
										{
											continue;
										}
										if (h.queueXi_ == queueXi_ && h.queueYi_ == queueYi_ && 
										    h.queueIndex_ >= queueIndex_)
										{
											h.queueIndex_ ++;
										}
									}
								}
							}
							// At model 66 a group is broken up before it queues, so each member
							// queues alone.
							if (cm.id_ == 66 && followers_ != null
							    && followers_.Size() > 0)
							{
								DissolveGroup();
							}
							//受付の場合、人がいない受付に移動する
							if (cm.id_ == 66)
							{
								// At model 66 the code checks whether anyone else at the same
								// building or spot already holds a base node. If someone does, it
								// looks for another model-66 spot with an empty queue.
								Building from = queueChip.GetBuilding();
								bool c = false;
								
								for (int i = 0; i < map_.humans_[1].Size(); i ++)
								{
									Human h = (Human) (map_.humans_[1].ElementAt(i));
									
									if (h == this || h.queueType_ == - 1 || h.deck_ != deck_)
									{
										continue;
									}
									
									MapChip mc = mapChips[h.queueYi_][h.queueXi_];
									Building b = mc.GetBuilding();
									// Because && binds tighter than ||, a match is either the same
									// non-null building or the same queue coordinates.
									if (from != null && from == b || h.queueXi_ == queueXi_ && h.queueYi_ == queueYi_)
									{
										if (h.queueBaseNode_ != - 1)
										{
											c = true;
											break;
										}
									}
								}
								if (c)
								{
									int[] cell = map_.GetCellLocation((int) x_, (int) y_);
									Map.RouteNode[][] rn = null;
									MapChip minMc = null;
									// The search starts at Int32.MaxValue so the first usable
									// candidate always wins. Later candidates replace it only when
									// their cost is strictly lower, so ties keep the earlier one.
									int minCost = System.Int32.MaxValue;
									for (int i = 0; i < map_.modelTable_[66].Size(); i ++)
									{
										Building tgt = (Building) map_.modelTable_[66].ElementAt(i);
										MapChip tgtMc = tgt.mapchip_;
										if (tgtMc.deck_ != deck_)
										{
											continue;
										}
										// Candidates on another deck or with a queue count above
										// zero are skipped before any route work is done.
										int tgtNum = apdat_.GetQueueNum(map_, tgtMc.deck_, tgtMc.xi_, tgtMc.yi_, 1);
										if (tgtNum > 0)
										{
											continue;
										}
										// The route map from the current cell is built at most
										// once per pass, and only if some candidate gets past the
										// queue check.
										if (rn == null)
										{
											rn = map_.GetRouteMapDFS(deck_, cell[0], cell[1], 8, null);
										}
										tgtMc = apdat_.GetLowestMapChip(map_, rn, tgtMc.deck_, tgtMc.xi_, tgtMc.yi_);
										if (tgtMc == null)
										{
											continue;
										}
										// A candidate that resolves to the spot this person is
										// already queued at is skipped.
										if (tgtMc == queueChip)
										{
											continue;
										}
										int cost = 0;
										Map.RouteNode nearNode = apdat_.GetNearNeighborNode(map_, rn, tgtMc.deck_, tgtMc.xi_, tgtMc.yi_, 0);
										if (nearNode == null)
										{
											continue;
										}
										// The cost is the nearest node's route cost divided by 10
										// in whole numbers. For example, 57 and 52 both give 5,
										// and the earlier candidate is kept.
										cost = nearNode.cost_ / 10;
										if (cost < minCost)
										{
											minCost = cost;
											minMc = tgtMc;
										}
									}
									if (minMc != null)
									{
										// The queue, target and script are all cleared before the
										// new target is set. The call then returns at once,
										// because the script this loop was reading no longer holds
										// this command.
										ClearQueue();
										ClearTarget();
										ClearScript();
										visit_ = minMc.GetBuilding();
										SetTarget(map_, minMc.deck_, minMc.xi_, minMc.yi_, TARGETTYPE_MODEL);
										return true;
									}
								}
							}
						}
						
						// GetOrderPosition gives the place for this slot index. pos[2], when it is
						// not -1, is a facing that overrides the default.
						int[] pos = apdat_.GetOrderPosition(map_, deck_, queueXi_, queueYi_, queueDirection_, queueIndex_, this);
						bool arrived = Move(pos[0], pos[1], 0); // 列に移動する「その1」
						
						if (arrived)
						{
							// The default facing is opposite the queue direction. For example,
							// queueDirection_ 1 gives (1 + 2) % 4 = 3.
							dir_ = (queueDirection_ + 2) % 4;
							if (pos[2] != - 1)
							{
								dir_ = pos[2];
							}
							frame_ = 0;
							
							// After arrival, commands[2] limits how often the queue checks below
							// run. When the counter is still above 0 the pass stops. When it
							// reaches 0 or less, it is reloaded with 5 + AppData.Random(20) and
							// the checks run.
							if (2 < commands.Length)
							{
								commands[2]--;
								if (commands[2] > 0)
								{
									break;
								}
								commands[2] = 5 + AppData.Random(20);
							}
							else
							{
								// A command made with only a type and commands[1] is grown by one
								// zeroed element and stored back at the head of script_. The
								// checks then run on this first arrival, and again on the next
								// arrived pass when the new counter drops below zero.
								int[] commandsNext = new int[commands.Length + 1];
								JSystem.Arraycopy(commands, 0, commandsNext, 0, commands.Length);
								commands = commandsNext;
								script_.SetElementAt(commands, 0);
							}
							
							// At the front of the queue, freeNode marks the base nodes already
							// held by others at this building or spot. True means taken, and h
							// ends as the last such holder found.
							if (queueIndex_ <= 0)
							{
								Building from = queueChip.GetBuilding();
								Human h = null;
								bool[] freeNode = new bool[cm.nodeTable_[0].Length];
								
								for (int i = 0; i < map_.humans_[1].Size(); i ++)
								{
									Human th = (Human) (map_.humans_[1].ElementAt(i));
									if (th == this || th.queueType_ == - 1 || th.deck_ != deck_ || mapChips[th.queueYi_][th.queueXi_] == null)
									{
										continue;
									}
									
									MapChip mc = mapChips[th.queueYi_][th.queueXi_];
									Building b = mc.GetBuilding();
									if (from != null && from == b || th.queueXi_ == queueXi_ && th.queueYi_ == queueYi_)
									{
										if (th.queueBaseNode_ != - 1)
										{
											freeNode[th.queueBaseNode_] = true;
											h = th;
										}
									}
								}
								
								// The count is of the false slots, meaning free nodes. For
								// example, three nodes with one taken gives 2.
								int freeNodeNum = 0;
								
								for (int i = 0; i < freeNode.Length; i ++)
								{
									if (freeNode[i] == false)
									{
										freeNodeNum ++;
									}
								}
								
								int max = 1;
								
								//一緒に行動するグループを加算
								if (followers_ != null)
								{
									// The node need is this person plus followers, capped at the
									// node count. For example, two followers need 3 nodes and have
									// to wait when only 2 are free.
									max = main.AppData.ClampMax(followers_.Size() + 1, freeNode.Length);
								}
								
								if (queueType_ == QUEUETYPE_EMBARK)
								{
									//個人投資家が来た場合
									if (inviteInvest_ != - 1 
									    || GetCharacter().Check(FLAG_TRUNK))
									{
										// A guest with an investor or FLAG_TRUNK may take over
										// from an ordinary holder who has no room. That holder is
										// given this person's queue fields, state, an empty script
										// and a new queue command. freeNodeNum is forced to 1 so a
										// single arrival can then take the node.
										if (h != null)
										{
											Human worker = map_.GetWorker(0); 
											if (worker != null && worker.state_ == STATE_EMBARK_WAIT && h.home_ == null && h.inviteInvest_ == - 1
											    && ! h.GetCharacter().Check(FLAG_TRUNK))
											{
												h.queueType_ = queueType_;
												h.queueModelId_ = queueModelId_;
												h.queueXi_ = queueXi_;
												h.queueYi_ = queueYi_;
												h.queueDirection_ = queueDirection_;
												h.queueIndex_ = queueIndex_;
												h.queueBaseNode_ = queueBaseNode_;
												h.queueThisNode_ = queueThisNode_;
												h.ChangeState(STATE_NORMAL);
												h.ClearScript();
												h.AddCommandQueue(- 1);
												freeNodeNum = 1;
											}
										}
									}
								}
								//基本箇所に来た場合
								if (freeNodeNum >= max && ArriveQueue())
								{
									if (script_.Size() > 0)
									{
										script_.RemoveElementAt(0);
									}
									continue;
								}
							}
							else
							{
								Building from = queueChip.GetBuilding();
								int order = - 1;
								
								// A person further back tries to move up to index queueIndex_ - 1.
								order = queueIndex_ - 1;
								
								for (int i = 0; i < map_.humans_[1].Size(); i ++)
								{
									Human th = (Human) (map_.humans_[1].ElementAt(i));
									if (th == this || th.queueType_ == - 1 ||
									    th.queueBaseNode_ != - 1 || th.deck_ != deck_)
									{
										continue;
									}
									int freeNum = 1;
									if (th.followers_ != null)
									{
										freeNum += th.followers_.Size();
									}
									
									MapChip mc = mapChips[th.queueYi_][th.queueXi_];
									Building b = mc.GetBuilding();

									if (from != null && from == b || th.queueXi_ == queueXi_ && th.queueYi_ == queueYi_)
									{
										// A waiting group fills the slots from its own index for
										// one plus its follower count. For example, a leader at 1
										// with two followers fills 1 to 3, so a person at 4 is
										// blocked while a person at 5 can move to 4.
										if (th.queueIndex_ <= queueIndex_ - 1 && queueIndex_ - 1 < th.queueIndex_ + freeNum)
										{
											order = - 1;
											break;
										}
									}
								}
								
								if (order != - 1)
								{
									// When the slot ahead is free, everyone behind at the same
									// place moves up by one to close the gap before this person
									// takes the slot. For example, a person at 5 becomes 4 while
									// this one goes from 4 to 3.
									for (int i = 0; i < map_.humans_[1].Size(); i ++)
									{
										Human th = (Human) (map_.humans_[1].ElementAt(i));
										if (th == this || th.queueType_ == - 1 ||
										    th.queueBaseNode_ != - 1 || th.deck_ != deck_)
										{
											continue;
										}
										
										MapChip mc = mapChips[th.queueYi_][th.queueXi_];
										Building b = mc.GetBuilding();
										if (from != null && from == b || th.queueXi_ == queueXi_ && th.queueYi_ == queueYi_)
										{
											if (th.queueIndex_ > queueIndex_)
											{
												th.queueIndex_--;
											}
										}
									}
									queueIndex_ = order;
								}
								else
								{
									// commands[1] is patience, and -1 means the person waits
									// without limit. Otherwise each blocked check lowers it, and
									// at 0 ReturnQueue(true) runs. The checks happen only on the
									// passes allowed by the commands[2] counter.
									if (commands[1] != - 1)
									{
										if ((commands[1] -= 1) <= 0)
										{
											ReturnQueue(true);
										}
									}
								}
							}
						}
						break;

					case SCR_RETURN:
						// Workers go home. Customers go home if they have a room and leave the
						// queue if they do not. Other types get no call here.
						if (type_ == TYPE_WORKER)
						{
							ReturnHome();
						}
						else if (type_ == TYPE_CUSTOMER)
						{
							if (home_ == null)
							{
								ReturnQueue(false);
							}
							else
							{
								ReturnHome();
							}
						}
						
						// This entry is not removed before continue, so the loop moves past it
						// only if the return call has changed script_.
						continue;
						
					case SCR_CHARA_STATE: 
						data.Character chara = GetCharacter();
						// The state change is made on the character data that GetCharacter
						// returns, not on this Human's state_.
						chara.ChangeState(commands[1]);
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_EVENT: 
						// The event gets the same tab-joined string of save_.strs[0] and the
						// character name as event 175. save_.ints[8] is not set here.
						apdat_.ExecEvent(commands[1], apdat_.save_.strs[0] + "\t" + GetCharacter().name_, null);
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_FLAG: 
						// SCR_FLAG replaces all of flag_, while the next two cases set or clear
						// single bits through BitUtil.
						flag_ = commands[1];
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_FLAG_ON: 
						flag_ = BitUtil.On(flag_, commands[1]);
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_FLAG_OFF: 
						flag_ = BitUtil.Off(flag_, commands[1]);
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_RECEPTION: 
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_CLEAR_QUEUE: 
						ClearQueue();
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_IDLE:
						// Idling drops the queue and the workshop link before the person returns
						// to STATE_NORMAL.
						ClearQueue();
						workshop_ = null;
						ChangeState(STATE_NORMAL);
                        script_.RemoveElementAt(0);
                        continue;
						
					case SCR_CHECK_IN: 
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_CHECK_OUT: 
						script_.RemoveElementAt(0);
						continue;
					
					case SCR_SATISFACTION: 
						// commands[1] is passed to AddEstimation as it is.
						AddEstimation(commands[1]);
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_ESTIMATION: 
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_SCRIPT_BIND: 
						// save_.ints[8] is set to this person's character index before the bound
						// script runs. The same thing happens before events 175 and 192.
						apdat_.save_.ints[8] = characterIndex_;
						// The bound script is everything after the type element. For example,
						// [type, a, b, c] runs [a, b, c].
						int[] script = new int[commands.Length - 1];
						JSystem.Arraycopy(commands, 1, script, 0, script.Length);
						apdat_.ExecuteScript(script, false, null, null);
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_ACTION: 
						
						// If Action fails, the person is sent home through ReturnHome(false).
						bool acted = Action();
						
						if (!acted)
						{
							ReturnHome(false);
						}
						
						// The head is removed only if it still has this command's type, because
						// Action or ReturnHome may already have changed the list.
						if (script_.Size() > 0 && ((int[]) script_.FirstElement())[0] == type)
						{
							script_.RemoveElementAt(0);
						}
						continue;
						
					case SCR_SET_VISITTIME: 
						// The visit time and the total visit time both start from the same value.
						visitTime_ = commands[1];
						visitTotalTime_ = commands[1];
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_SET_LODGING_FRAME: 
						script_.RemoveElementAt(0);
						continue;
						
						// 指定フロアに変更する
					case SCR_DECK_CHANGE: 
						deck_ = commands[1];
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_MAP_CHANGE: 
						// Only values 0 and 1 switch maps. Any other value just consumes the
						// entry.
						if (commands[1] == 0)
						{
							ChangeMap(apdat_.maps_[0]);
						}
						else if (commands[1] == 1)
						{
							ChangeMap(apdat_.maps_[1]);
						}
						script_.RemoveElementAt(0);
						continue;
						
					case SCR_COME_INVITE:
						// The form gets the investor data at commands[2] and the character at
						// commands[1]. This matches the argument order of
						// AddCommandComeInvite(characterIndex_, inviteInvest_) used later in this
						// method.
						form.SubForm inviteForm = new form.SubForm(form.SubForm.TYPE_COME_INVITE_CUSTOMER);
						
						inviteForm.invest_ = apdat_.investData_[commands[2]];
						inviteForm.chara_ = apdat_.characters_[commands[1]];
						
						apdat_.Push(inviteForm);
						script_.RemoveElementAt(0);
						continue;

                    case SCR_DUMP_PASSENGER:
                        // This case reads the first buildings of models 145 and 147 and a gangway
                        // from map 1. pos is reused here as the centre of the line-up building's
                        // cell.
                        Building leaveBuilding = (Building) apdat_.maps_[1].modelTable_[145].FirstElement();
                        Building lineupBuilding = (Building) apdat_.maps_[1].modelTable_[147].FirstElement();
                        Building stairs = apdat_.maps_[1].GetGangway(137, 0);
                        pos = apdat_.GetCellCenter(lineupBuilding.mapchip_.xi_, lineupBuilding.mapchip_.yi_);
                        int min = 0;
                        bool unreserved = false;
                        // followers_ is read without a null check, so this command expects a
                        // follower list to exist. The first follower with FLAG_TRUNK and zero
                        // lodging days decides the first branch.
                        for (int i = 0; i < followers_.Size(); i++)
                        {
                            Human h = (Human)followers_.ElementAt(i);
                            if (h.GetCharacter().Check(FLAG_TRUNK) && h.lodgingDays_ == 0)
                            {
                                unreserved = true;
                                break;
                            }
                        }
                        if (unreserved)
                        {
                            //宿泊予約をしていない社長がいる場合
                            min = 20;
                            Building gangway = map_.GetGangway(137, 1);
                            if (gangway != null)
                            {
                                for (int i = 0; i < followers_.Size(); i++)
                                {
                                    Human h = (Human)followers_.ElementAt(i);
                                    h.deck_ = deck_;
                                    h.SetPosition(x_ - 4, y_ - 2, 3);
                                    h.ChangeState(STATE_HIDE);
                                    h.AddCommandWait(min);
                                    h.AddCommandState(STATE_NORMAL);
                                    MapChip mc = gangway.mapchip_;
                                    h.SetQueue(QUEUETYPE_EMBARK, mc.xi_ + 1, mc.yi_ - 1, 0);
                                    min += 10;
                                }
                            }
                            followers_.RemoveAllElements();
                            // The leader waits until after the last follower has gone, then walks
                            // to the exit building and is removed. For example, two followers wait
                            // 20 and 30, min ends at 40, and the leader waits 60.
                            AddCommandWait(min + 20);
                            AddCommandMove(apdat_.GetCellCenter(leaveBuilding.mapchip_.xi_, leaveBuilding.mapchip_.yi_), 0);
                            AddCommandRemove();
                        }
                        else if (inviteInvest_ != -1)
                        {
                            //個人投資家の場合
                            Building gangway = map_.GetGangway(137, 1);
                            if (gangway != null)
                            {
                                // Every investor follower gets wait 0, since min is still 0 in
                                // this branch. Each one flies down to the open deck, shows its
                                // invite form through SCR_COME_INVITE and joins the embark queue.
                                // In this branch the leader only clears inviteInvest_ and its
                                // follower list and gets no exit commands.
                                for (int i = 0; i < followers_.Size(); i++)
                                {
                                    Human h = (Human)followers_.ElementAt(i);
                                    h.deck_ = deck_;
                                    h.SetPosition(x_, y_, 3);
                                    h.ChangeState(STATE_HIDE);
                                    h.flag_ |= FLAG_FLY;
                                    h.AddCommandWait(min);
                                    h.AddCommandState(STATE_CLIMB);
                                    MapChip mc = gangway.mapchip_;
                                    h.AddCommandClimbDown(map_.GetOpenDeck());
                                    h.AddCommandState(STATE_NORMAL);
                                    h.AddCommandFlagOff(FLAG_FLY);
                                    h.AddCommandWait(10);
                                    h.AddCommandComeInvite(characterIndex_, inviteInvest_);
                                    h.AddCommandWait(10);
                                    h.AddCommandSetQueue(QUEUETYPE_EMBARK, mc.xi_ + 1, mc.yi_ - 1, 0, - 1);
                                    h.vehicle_ = null;
                                }
                            }
                            inviteInvest_ = -1;
                            followers_.RemoveAllElements();
                        }
                        else if (characterIndex_ == 3) //宿泊客でもない場合にはエクスカーション
                        {
                            Human last = null;
                            // Non-worker followers walk off at 25, 35, 45 and so on. Bosses with
                            // FLAG_TRUNK vote first, using their quality and affinity parameters.
                            // If no stairs gangway is found, no follower commands are given, but
                            // the list is still cleared and the leader still leaves.
                            min = 25;
                            if (stairs != null)
                            {
                                for (int i = 0; i < followers_.Size(); i++)
                                {
                                    Human h = (Human)followers_.ElementAt(i);
                                    Character hc = h.GetCharacter();
                                    if (hc.Check(FLAG_TRUNK))
                                    {
                                        //社長の場合、抽選する
                                        h.Votes(143, h.excursionParam_[0], h.excursionParam_[2]);
                                    }
                                    h.SetPosition(x_ - 2, y_ - 1, 3);
                                    // A worker follower lines up at an offset of (+8, -4) from the
                                    // line-up point and turns to face 2. The last worker found is
                                    // kept for the closing steps below.
                                    if (h.type_ == TYPE_WORKER)
                                    {
                                        h.followers_.RemoveAllElements();
                                        h.AddCommandState(STATE_NORMAL);
                                        h.AddCommandMove(pos[0], pos[1], 0);
                                        h.AddCommandMove(pos[0] + 8, pos[1] - 4, 0);
                                        h.AddCommandRotate(1);
                                        h.AddCommandWait(1);
                                        h.AddCommandRotate(2); //左を向く
                                        last = h;
                                    }
                                    else
                                    {
                                        // The bubble shown comes from the excursion result. Index
                                        // 1 not equal to -1 gives bubble 8, and index 0 equal to 1
                                        // gives bubble 21. These values are set by
                                        // SCR_EXCURSION_GAUGE.
                                        h.follow_ = null;
                                        h.debug_ = 1;
                                        h.AddCommandWait(min);
                                        h.AddCommandState(STATE_NORMAL);
                                        h.AddCommandMove(pos[0], pos[1], 0);
                                        if (h.excursionResult_ != null)
                                        {
                                            if (h.excursionResult_[1] != -1)
                                            {
                                                h.AddCommandFukidashi(8, 20);
                                            }
                                            else if (h.excursionResult_[0] == 1)
                                            {
                                                h.AddCommandFukidashi(21, 20);
                                            }
                                        }
                                        h.SetTarget(map_, stairs.mapchip_.deck_, stairs.mapchip_.xi_, stairs.mapchip_.yi_, TARGETTYPE_MODEL);
                                        min += 10;
                                    }
                                    h.vehicle_ = null;
                                }

                                // stop stays true only if no other member of human list 2 still
                                // leads followers. Only then is the result screen queued on the
                                // last worker.
                                bool stop = true;
                                for (int i = 0; i < map_.humans_[2].Size(); i++)
                                {
                                    Human h = (Human)map_.humans_[2].ElementAt(i);
                                    if (h == this)
                                    {
                                        continue;
                                    }
                                    if (h.followers_ != null && h.followers_.Size() > 0)
                                    {
                                        stop = false;
                                    }
                                }
                                if (last != null)
                                {
                                    // The worker's wait is 5 less than the final min. For example,
                                    // two customers waiting 25 and 35 leave min at 45, so the
                                    // worker waits 40.
                                    last.AddCommandWait(min - 5);
                                    if (stop)
                                    {
                                        last.AddCommandExcursionResult();
                                    }
                                    last.AddCommandState(STATE_NORMAL);
                                    last.AddCommandMove(pos[0], pos[1], 0);
                                    last.AddCommandRotate(3); //右を向く
                                    last.SetTarget(map_, stairs.mapchip_.deck_, stairs.mapchip_.xi_, stairs.mapchip_.yi_, TARGETTYPE_MODEL);
                                }

                                // A leader who brought an investor shows the invite form after the
                                // followers' waits. Otherwise the leader waits 20 past them.
                                if (inviteInvest_ != -1)
                                {
                                    AddCommandWait(min);
                                    AddCommandComeInvite(characterIndex_, inviteInvest_);
                                    AddCommandWait(20);
                                }
                                else
                                {
                                    AddCommandWait(min + 20);
                                }
                            }
                            inviteInvest_ = -1;
                            followers_.RemoveAllElements();
                            AddCommandMove(apdat_.GetCellCenter(leaveBuilding.mapchip_.xi_, leaveBuilding.mapchip_.yi_), 0);
                            AddCommandRemove();
                        }

                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_EXCURSION_START:
                        // The excursion gathers everyone on human list 1 who is visiting this
                        // person's workshop. The stairs gangway is taken from map_.
                        stairs = map_.GetGangway(123, 0);
                        Vector v = new Vector();
                        for (int i = 0; i < map_.humans_[1].Size(); i++)
                        {
                            Human h = (Human)(map_.humans_[1].ElementAt(i));
                            if (h.state_ == STATE_VISIT && h.visit_ == workshop_)
                            {
                                v.AddElement(h);
                            }
                        }
                        // With no participants, this person drops every plan, shows bubble 20,
                        // goes back to workshop duty and ends the call.
                        if (v.Size() == 0)
                        {
                            ClearTarget();
                            ClearQueue();
                            ClearScript();
                            SetFukidashi(20, 20);
                            ChangeState(STATE_WORKSHOP);
                            return true;
                        }
                        else
                        {
                            // Each participant follows this person by its list index with
                            // FLAG_TRACE set. Its own plans are cleared.
                            followers_ = v;
                            for (int i = 0; i < followers_.Size(); i++)
                            {
                                Human h = (Human)followers_.ElementAt(i);
                                h.follow_ = this;
                                h.followIndex_ = i;
                                h.flag_ |= FLAG_TRACE;
                                h.visit_ = null;
                                h.ClearTarget();
                                h.ClearQueue();
                                h.ClearScript();
                                // The excursion parameters are quality, charge and affinity bonus,
                                // in that order. They come from the workshop, or from chip model
                                // 143 when there is no workshop. The voting at SCR_DUMP_PASSENGER
                                // uses elements 0 and 2.
                                h.excursionParam_ = new int[3];
                                if (workshop_ != null)
                                {
                                    h.excursionParam_[0] = workshop_.GetQuality();
                                    h.excursionParam_[1] = workshop_.GetCharge();
                                    h.excursionParam_[2] = workshop_.GetAffinityBonus(h.GetCharacter());
                                }
                                else
                                {
                                    cm = apdat_.chipModels_[143];
                                    h.excursionParam_[0] = cm.GetQuality();
                                    h.excursionParam_[1] = cm.GetCharge();
                                    h.excursionParam_[2] = Building.GetAffinityBonus(h.GetCharacter(), cm.id_);
                                }
                                h.ChangeState(STATE_NORMAL);
                            }
                        }
                        // The trace buffer has 6 rows per follower plus one, each with 5 values.
                        // For example, three followers give 19 rows. The index and count start at
                        // 0 before the first record is written.
                        traceRecords_ = JTool.MakeArray<int[][]>(new int[] {(6 * followers_.Size()) + 1, 5});
                        traceRecordIndex_ = 0;
                        traceRecordNum_ = 0;
                        RecordTrace();
                        ChangeState(STATE_NORMAL);
                        SetTarget(map_, stairs.mapchip_.deck_, stairs.mapchip_.xi_, stairs.mapchip_.yi_, TARGETTYPE_MODEL);
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_EAT:
                        // Timed activities share one pattern. commands[1] counts passes, [2] is
                        // the duration, [3] is the pass on which the charge is paid and [4] is the
                        // pass on which satisfaction is paid. Each payment fires once, on exact
                        // equality after the increment.
                        commands[1] += 1;
                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        // The entry ends on the pass after the duration is reached. For example, a
                        // duration of 30 is removed on the pass that counts 31.
                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_DRINK:
                        // Same counter pattern as SCR_EAT.
                        commands[1] += 1;
                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_SUNBATH_DRINK:
                        // Same counter pattern as SCR_EAT.
                        commands[1] += 1;
                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_VENDOR:
                        // commands[5] is copied into order_ on every pass, then the SCR_EAT
                        // counter pattern follows.
                        order_ = commands[5];
                        commands[1] += 1;
                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_READ:
                        // Same as SCR_VENDOR: order_ comes from commands[5], then the SCR_EAT
                        // counters apply.
                        order_ = commands[5];
                        commands[1] += 1;
                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_SLOT:
                        // On the first pass the slot building's tasks are replaced by one task
                        // sized to the duration minus 13. For example, a duration of 60 gives 47.
                        if (commands[1] == 0 && visit_ != null)
                        {
                            if (visit_.task_ != null)
                            {
                                visit_.task_.RemoveAllElements();
                            }
                            visit_.AddTask(new int[] {0, commands[2] - 13, 0});
                        }

                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_GOLF:
                        // The first pass gives this person's base node a fresh four-element
                        // argument array on the visited building.
                        if (commands[1] == 0 && visit_ != null)
                        {
                            visit_.nodeArgs_[queueBaseNode_] = new int[4];
                        }

                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        // At pass 70, any task for this base node is replaced by a new one of
                        // length 100, searching from the end so that removals do not shift the
                        // indexes still to be checked.
                        if (commands[1] == 70 && visit_ != null)
                        {
                            for (int i = visit_.GetTaskSize() - 1; i >= 0; i--)
                            {
                                int[] t = (int[])visit_.task_.ElementAt(i);
                                if (t[2] == queueBaseNode_)
                                {
                                    visit_.task_.RemoveElementAt(i);
                                }
                            }
                            visit_.AddTask(new int[] {0, 100, queueBaseNode_});
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_CHIMPAN_GOLF:
                        // This case and the four after it follow the SCR_EAT counter pattern with
                        // no extra effects.
                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_CHIMPAN_SIT_BANANA:
                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_CHIMPAN_STAND_BANANA:
                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_BRIRILIN_SIT_SLEEP:
                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_BRIRILIN_STAND_SLEEP:
                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;


                    case SCR_DANCE_SINGLE:
                        // The first pass stretches the building's first task so that it ends the
                        // duration after its current value (t[1] = t[0] + duration). If there is
                        // no task, it adds one for this base node.
                        if (commands[1] == 0 && visit_ != null)
                        {
                            if (visit_.GetTaskSize() > 0)
                            {
                                int[] t = (int[])visit_.task_.FirstElement();
                                t[1] = t[0] + commands[2];
                            }
                            else
                            {
                                visit_.AddTask(new int[] { 0, commands[2], queueBaseNode_ });
                            }
                        }

                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        // The dancer sways one pixel left at multiples of 12 and back right 6
                        // passes later, so x_ returns to its starting value every 12 passes.
                        if (commands[1] % 12 == 0)
                        {
                            x_--;
                        }
                        if (commands[1] % 12 == 6)
                        {
                            x_++;
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_DANCE_PAIR:
                        // The task setup matches SCR_DANCE_SINGLE. The payments below pass true as
                        // their second argument.
                        if (commands[1] == 0 && visit_ != null)
                        {
                            if (visit_.GetTaskSize() > 0)
                            {
                                int[] t = (int[])visit_.task_.FirstElement();
                                t[1] = t[0] + commands[2];
                            }
                            else
                            {
                                visit_.AddTask(new int[] { 0, commands[2], queueBaseNode_ });
                            }
                        }

                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_, true); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_, true); //その場で支払い
                        }


                        // visit_ is read here without the null check that the first-pass block
                        // uses.
                        MapChip toMc = visit_.mapchip_;
                        int[] toPos = toMc.GetCenter();
                        // The first 19 passes walk to a place set by the base node: node 0 goes to
                        // (-8, -6) from the cell centre and faces 1 on arrival, and node 1 goes to
                        // (+3, -4) and faces 3.
                        if (commands[1] < 20)
                        {
                            arrived = false;
                            if (queueBaseNode_ == 0)
                            {
                                arrived = Move(toPos[0] - 8, toPos[1] - 4 - 2, 1); // 移動する「その0」
                                if (arrived)
                                {
                                    dir_ = 1;
                                }
                            }
                            if (queueBaseNode_ == 1)
                            {
                                arrived = Move(toPos[0] + 3, toPos[1] + 1 - 5, 1); // 移動する「その0」
                                if (arrived)
                                {
                                    dir_ = 3;
                                }
                            }
                            // While the dancer is still moving, the facing follows the velocity.
                            // When it stands still, the frame is reset to 0.
                            if (vx_ != 0 || vy_ != 0)
                            {
                                if (vx_ != 0 || vy_ != 0)
                                {// イメージ座標→スクリーン座標
                                    // For example, vx_ 2 and vy_ 0 give x = 2 and y = -1, so
                                    // movement along x wins and the facing is 1. Equal sizes leave
                                    // dir_ unchanged.
                                    float x = vx_ + vy_ * 22 / 11;
                                    float y = vy_ - vx_ * 11 / 22;
                                    float ax = x >= 0 ? x : -x; //座標
                                    float ay = y >= 0 ? y : -y;
                                    if (ax > ay)
                                    { // x方向に動いている場合
                                        if (x < 0)
                                        {
                                            dir_ = 3;
                                        }
                                        else
                                        {
                                            dir_ = 1;
                                        }
                                    }
                                    else if (ax < ay)
                                    { // y方向に動いている場合
                                        if (y < 0)
                                        {
                                            dir_ = 0;
                                        }
                                        else
                                        {
                                            dir_ = 2;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                frame_ = 0;
                            }
                        }
                        else
                        {
                            // After pass 20 the dance repeats every 60 passes.
                            int wait = commands[1] - 20;
                            int tempo = wait % 60;
                            if (tempo == 0 || tempo == 1 || tempo == 2 || tempo == 45 || tempo == 46 || tempo == 47)
                            {
                                // The dancer steps forward (+2, +1) on 6 passes of each cycle and
                                // back (-2, -1) on 6 others. The net movement over a cycle is
                                // zero, so the dancer returns to the same spot each cycle.
                                x_ += 2;
                                y_ += 1;
                                frame_ = 3;
                            }
                            else if (tempo == 15 || tempo == 16 || tempo == 17 || tempo == 30 || tempo == 31 || tempo == 32)
                            {
                                x_ -= 2;
                                y_ -= 1;
                                frame_ = 9;
                            }
                            else
                            {
                                frame_ = 0;
                            }
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_TENNIS_SINGLE:
                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        // From pass 5 the rally repeats every 30 passes. A hit happens when the
                        // elapsed value modulo 30 is 5, that is at passes 10, 40, 70 and so on.
                        int start = 5;
                        int elapsed = commands[1] - start;

                        if (elapsed >= 0)
                        {
                            elapsed %= 30;

                            if (elapsed == 5 && visit_ != null)
                            {
                                // The hit writes a fixed seven-value argument set for this base
                                // node, ending with the node index. It then replaces that node's
                                // tasks with one task of length 60.
                                visit_.nodeArgs_[queueBaseNode_] = new int[] { 2000, 12000, 2000, -500, -1000, 2000, queueBaseNode_ };
                                //既存のタスクを破棄
                                for (int i = visit_.GetTaskSize() - 1; i >= 0; i--)
                                {
                                    int[] t = (int[])visit_.task_.ElementAt(i);
                                    if (t[2] == queueBaseNode_)
                                    {
                                        visit_.task_.RemoveElementAt(i);
                                    }
                                }
                                visit_.AddTask(new int[] { 0, 60, queueBaseNode_ });
                            }
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_TENNIS_PAIR:
                        commands[1] += 1;
                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_, true); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_, true); //その場で支払い
                        }

                        // start and elapsed are reused from SCR_TENNIS_SINGLE. Node 1 is delayed
                        // by 12 passes and the cycle is 24 passes long.
                        start = 8;
                        elapsed = commands[1] - start;
                        if (queueBaseNode_ == 1)
                        {
                            elapsed -= 12;
                        }

                        if (elapsed >= 0)
                        {
                            elapsed %= 24;

                            if (visit_ != null)
                            {
                                // Node 0 hits at pass 13 and then whenever the elapsed value
                                // modulo 24 is 6: passes 14, 38, 62 and so on. Node 1 hits at
                                // passes 26, 50 and so on.
                                if (elapsed == 6 || (queueBaseNode_ == 0 && commands[1] == start + 5))
                                {
                                    if (queueBaseNode_ == 0)
                                    {
                                        // Both players share nodeArgs_[0]. Only node 0 makes sure
                                        // it has seven elements, so node 1 relies on that array
                                        // already being the right size.
                                        if (visit_.nodeArgs_[0].Length != 7)
                                        {
                                            visit_.nodeArgs_[0] = new int[7];
                                        }
                                    }

                                    int[] args = visit_.nodeArgs_[0];
                                    args[0] = 2000;
                                    args[1] = 12000;
                                    args[2] = 2000;
                                    args[3] = -1000;
                                    args[4] = -1000;
                                    args[5] = 2000;
                                    args[6] = queueBaseNode_;

                                    //既存のタスクを破棄
                                    for (int i = visit_.GetTaskSize() - 1; i >= 0; i--)
                                    {
                                        int[] t = (int[])visit_.task_.ElementAt(i);
                                        // The shared task is always the one tagged with node 0,
                                        // whichever player made the hit, while args[6] records the
                                        // hitting node.
                                        if (t[2] == 0)
                                        {
                                            visit_.task_.RemoveElementAt(i);
                                        }
                                    }

                                    visit_.AddTask(new int[] { 0, 60, 0 });
                                }

                            }
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_SMOKE:
                        // Same counter pattern as SCR_EAT.
                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_POKER:
                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }


                        // At pass 5 this node's first argument is set to -1. At pass 35 its first
                        // two arguments are reset to 0.
                        if (visit_ != null)
                        {
                            if (commands[1] == 5)
                            {
                                visit_.nodeArgs_[queueBaseNode_][0] = -1;
                            }
                            else if (commands[1] == 35)
                            {
                                visit_.nodeArgs_[queueBaseNode_][0] = 0;
                                visit_.nodeArgs_[queueBaseNode_][1] = 0;
                            }
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_ROULETTE:
                        // The first pass waits without counting while the current wheel task is
                        // within 60 of its end. It then sets the satisfaction pass from the time
                        // left, which is 150 when there is no task.
                        if (commands[1] == 0)
                        {
                            int[] t = null;
                            if (visit_.task_ != null && visit_.GetTaskSize() > 0)
                            {
                                t = (int[])visit_.task_.FirstElement();
                            }
                            if (t != null && t[0] >= t[1] - 60)
                            {
                                break;
                            }

                            int interval = 150;
                            if (t != null)
                            {
                                interval = t[1] - t[0];
                            }
                            // ClampMax takes the smaller of 40 percent of the interval and the
                            // interval minus 50. For example, 150 gives min(60, 100) = 60, and 70
                            // gives min(28, 20) = 20.
                            interval = AppData.ClampMax(interval * 40 / 100, interval - 50);
                            commands[4] = interval;
                        }

                        commands[1] += 1;

                        if (commands[1] == commands[3])
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }
                        if (commands[1] == commands[4])
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (visit_ != null)
                        {
                            if (commands[1] == 5)
                            {
                                // At pass 5 this node gets the arguments {0, 1, -1}. At pass 10,
                                // if the wheel has no task, one is started with a length of 150 +
                                // AppData.Random(10).
                                visit_.nodeArgs_[queueBaseNode_] = new int[] {0, 1, -1};
                            }
                            if (commands[1] == 10 && visit_.GetTaskSize() == 0)
                            {
                                visit_.AddTask(new int[] {0, 150 + AppData.Random(10), 0, 0, 0});
                            }
                        }
                        // This case has no end check on the duration, so its entry stays at the
                        // head until something else removes it.
                        break;

                    case SCR_VISIT:
                        // Visit gets the whole command array and signals completion by returning
                        // true.
                        if (Visit(commands))
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_SET_VISIT_NODE:
                        SetVisitNode(commands[1]);
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_ORDER:
                        if (visit_ != null)
                        {
                            data.ChipModel visitModel = visit_.model_;
                            // In this file task arrays keep a node index at [2], and the dance and
                            // roulette cases treat [1] - [0] as the time left. Here [3] carries
                            // the ordered item's id.
                            data.ItemData item = apdat_.itemData_[commands[1]];
                            // The task added depends on the model and the item category. The order
                            // is recorded for every model except model 59.
                            if (visitModel.id_ == 77)
                            {
                                if (item.category_ == 4)
                                {
                                    visit_.AddTask(new int[] {0, 8, queueBaseNode_, item.id_});
                                }
                                if (item.category_ == 5)
                                {
                                    visit_.AddTask(new int[] {0, 26, queueBaseNode_, item.id_});
                                }
                            }

                            if (visitModel.id_ == 16)
                            {
                                if (item.category_ == 4)
                                {
                                    visit_.AddTask(new int[] { 0, 25, queueBaseNode_, item.id_ });
                                }
                                if (item.category_ == 5)
                                {
                                    visit_.AddTask(new int[] { 0, 25, queueBaseNode_, item.id_ });
                                }
                            }

                            if (visitModel.id_ == 56 && item.category_ == 7)
                            {
                                visit_.AddTask(new int[] {0, 20, queueBaseNode_, item.id_});
                            }

                            if (visitModel.id_ == 59)
                            {
                                visit_.AddTask(new int[] {-5, 15, queueBaseNode_, 0});
                            }

                            if (visitModel.id_ != 59)
                            {
                                order_ = item.id_;
                            }
                        }
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_SET_NODE_ARG:
                        if (visit_ != null)
                        {
                            // commands[1] selects the node, commands[2] the argument index and
                            // commands[3] the value. Without a visited building the entry is just
                            // consumed.
                            visit_.nodeArgs_[commands[1]][commands[2]] = commands[3];
                        }
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_GET_COMMODITY:
                        // Satisfaction is paid on the pass that begins with the count at 1. When
                        // the count passes the duration, order_ takes commands[3] and the entry
                        // ends.
                        if (commands[1] == 1)
                        {
                            PayVisitSatisfaction(visit_); //その場で支払い
                        }

                        if (++commands[1] > commands[2])
                        {
                            order_ = commands[3];
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_REGI:
                        // The first pass waits until the building has no task, then starts one of
                        // length 54. The charge is paid at pass 36.
                        if (commands[1] == 0 && visit_ != null)
                        {
                            if (visit_.GetTaskSize() > 0)
                            {
                                break;
                            }
                            visit_.AddTask(new int[] { 0, 54 });
                        }

                        commands[1] += 1;

                        if (commands[1] == 36)
                        {
                            PayVisitCharge(visit_); //その場で支払い
                        }

                        if (commands[1] > commands[2])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }
                        break;

                    case SCR_START_NODE_QUEUE:
                        if (visit_ == null)
                        {
                            ReturnQueue(false);
                            return true;
                        }

                        queueThisNode_ = commands[1];
                        // The person joins the node's line one slot after its last member. The
                        // move to that slot and the node-queue step are added as new commands
                        // before this entry is removed.
                        queueIndex_ = apdat_.GetLastQueueIndexNode(visit_, queueThisNode_, this) + 1;
                        int[] joinPos = apdat_.GetOrderNodePosition(visit_, queueThisNode_, queueIndex_, this);
                        this.AddCommandMoveRoute(joinPos, 0, 0);
                        this.AddCommandNodeQueue(queueThisNode_);

                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_NODE_QUEUE:
                        if (visit_ == null)
                        {
                            ReturnQueue(false);
                            return true;
                        }

                        data.ChipModel model = visit_.model_;
                        // Elements 9 and 4 of the node data give the facing in the line and the
                        // facing at the front.
                        int[] node = model.nodes_[queueThisNode_];
                        int[] slotPos = apdat_.GetOrderNodePosition(visit_, queueThisNode_, queueIndex_, this);
                        bool arrivedInLine = Move(slotPos[0], slotPos[1], 0); // 列に移動する「その1」

                        if (arrivedInLine)
                        {
                            dir_ = (node[9] + 2) % 4;
                            frame_ = 0;

                            int baseIndex = 1;
                            // Index 0 is the front. The person faces the node's front direction
                            // and the entry ends.
                            if (queueIndex_ < baseIndex)
                            {
                                dir_ = node[4];
                                if (script_.Size() > 0)
                                {
                                    script_.RemoveElementAt(0);
                                }
                                continue;
                            }

                            int order = -1;
                            order = queueIndex_ - 1;

                            // The person moves up only if nobody else with the same building and
                            // node holds index queueIndex_ - 1. Unlike SCR_QUEUE, this has no
                            // group span, no patience counter, and runs on every arrived pass.
                            for (int i = 0; i < map_.humans_[1].Size(); i++)
                            {
                                Human th = (Human)(map_.humans_[1].ElementAt(i));
                                if (th == this || th.visit_ != visit_ || th.queueThisNode_ != queueThisNode_)
                                {
                                    continue;
                                }

                                if (th.queueIndex_ == queueIndex_ - 1)
                                {
                                    order = -1;
                                    break;
                                }
                            }

                            if (order != -1)
                            {
                                for (int i = 0; i < map_.humans_[1].Size(); i++)
                                {
                                    Human th = (Human)(map_.humans_[1].ElementAt(i));
                                    if (th == this || th.visit_ != visit_ || th.queueThisNode_ != queueThisNode_)
                                    {
                                        continue;
                                    }

                                    if (th.queueIndex_ > queueIndex_)
                                    {
                                        th.queueIndex_--;
                                    }
                                }
                                queueIndex_ = order;
                            }

                        }

                        break;

                    case SCR_PAY_VISIT_CHARGE:

                        Building chargedBuilding = visit_;
                        // The charge goes to the room when the person is at home, and to the
                        // visited building otherwise.
                        if (state_ == STATE_HOME)
                        {
                            chargedBuilding = home_;
                        }
                        else
                        {
                            chargedBuilding = visit_;
                        }

                        if (chargedBuilding != null)
                        {
                            int chargeMoney = PayVisitCharge(chargedBuilding);
                            // The charge record passes -1 as the satisfaction amount. The
                            // satisfaction case below passes -1 as the charge.
                            chargedBuilding.AddVisitorRecord(this, chargeMoney, -1);
                            AddActionRecord(chargedBuilding, chargeMoney, -1);

                        }

                        script_.RemoveElementAt(0);

                        continue;


                    case SCR_PAY_VISIT_SATISFACTION:

                        Building satisfiedBuilding = null;

                        // An extra argument is a human id, and the payment then goes to that
                        // human's workshop. Without one, the room or the visited building is paid,
                        // as in SCR_PAY_VISIT_CHARGE.
                        if (commands.Length > 1)
                        {
                            int characterIndex = commands[1];
                            Human h = apdat_.SearchHumanId(map_, characterIndex);
                            if (h != null)
                            {
                                satisfiedBuilding = h.workshop_;
                            }
                        }
                        else if (state_ == STATE_HOME)
                        {
                            satisfiedBuilding = home_;
                        }
                        else
                        {
                            satisfiedBuilding = visit_;
                        }

                        if (satisfiedBuilding != null)
                        {
                            int satisfactionMoney = PayVisitSatisfaction(satisfiedBuilding);
                            // Event 140 runs once, for the first positive payment, with the
                            // building's model name and the amount joined by a tab.
                            if (!apdat_.CheckAlreadyEvent(140) && satisfactionMoney > 0)
                            {
                                apdat_.ExecEvent(140, satisfiedBuilding.model_.name_ + "\t" + satisfactionMoney, null);
                            }
                            satisfiedBuilding.AddVisitorRecord(this, - 1, satisfactionMoney);
                            AddActionRecord(satisfiedBuilding, - 1, satisfactionMoney);
                        }

                        script_.RemoveElementAt(0);

                        continue;

                    case SCR_HEAD_DIR:
                        headDir_ = commands[1];
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_SET_QUEUE:
                        if (commands[6] == -1)
                        {
                            SetQueue(commands[1], commands[2], commands[3], commands[4], commands[5]);
                        }
                        else
                        {
                            SetQueue(commands[1], commands[2], commands[3], commands[4], commands[5], commands[6], commands[7]);
                        }
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_AURA:
                        auraLevel_ = commands[1];
                        auraTime_ = commands[2];
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_EXCHANGE_CHECK:

                        if (visit_ != null)
                        {
                            for (int i = 0; i < map_.humans_[1].Size(); i++)
                            {
                                Human h = (Human)(map_.humans_[1].ElementAt(i));
                                // The partner is the first other person visiting the same building
                                // who has queue coordinates, holds a base node and is in
                                // STATE_VISIT. Only one pair is formed per command.
                                if (h.queueXi_ == -1 || h.queueBaseNode_ == -1 || h.visit_ != visit_ ||
                                    h.state_ != STATE_VISIT || h == this)
                                {
                                    continue;
                                }
                                
                                // Both people get +5 aura with an aura time of -1, join one group
                                // and get the exchange effect.
                                auraLevel_ += 5;
                                auraTime_ = -1;
                                h.auraLevel_ += 5;
                                h.auraTime_ = -1;
                                
                                JoinGroupMember(h);
                                apdat_.AddEffectExchange(this);
                                apdat_.AddEffectExchange(h);
                                break;
                            }
                        }
                        
                        script_.RemoveElementAt(0);

                        continue;
                        
                    case SCR_EXCHANGE_CALL:
                        // commands[3] counts passes, commands[2] is the caller's head direction
                        // and commands[1] is the node of the person called.
                        commands[3]++;
                        if (commands[3] == 5)
                        {
                            headDir_ = commands[2];
                        }
                        
                        // At pass 5 the caller shows bubble 23 if the person at that node is
                        // visiting. Otherwise the count jumps to 100, which sends the command
                        // straight to the closing block on this same pass.
                        if (commands[3] == 5)
                        {
                            Human target = apdat_.GetNodeHuman(visit_, commands[1]);
                            if (target != null && target.state_ == STATE_VISIT)
                            {
                                SetFukidashi(23, 20);
                            }
                            else
                            {
                                commands[3] = 100;
                            }
                        }
                        
                        if (commands[3] == 30)
                        {
                            Human target = apdat_.GetNodeHuman(visit_, commands[1]);
                            if (target != null && target.state_ == STATE_VISIT)
                            {
                                // At pass 30 the person called turns to face the caller. For
                                // example, a caller facing 1 makes them face 3.
                                target.headDir_ = (commands[2] + 2) % 4;
                                target.SetFukidashi(25, 20);
                                auraLevel_ += 5;
                                auraTime_ = -1;
                                target.auraLevel_ += 5;
                                target.auraTime_ = -1;
                                
                                JoinGroupMember(target);
								apdat_.AddEffectExchange(this);
								apdat_.AddEffectExchange(target);
                                
                                // Each side loses one exchange_, never going below 0. Someone
                                // already at 0 has exchangeDecimal_ cleared instead.
                                if (exchange_ == 0)
                                {
                                    exchangeDecimal_ = 0;
                                }
                                else
                                {
                                    exchange_ = AppData.ClampMin(exchange_ - 1, 0);
                                }
                                if (target.exchange_ == 0)
                                {
                                    target.exchangeDecimal_ = 0;
                                }
                                else
                                {
                                    target.exchange_ = AppData.ClampMin(target.exchange_ - 1, 0);
                                }
                            }
                            else
                            {
                                commands[3] = 100;
                            }
                        }
                        
                        // From pass 50, or after a jump to 100, both head directions are reset.
                        // The other person's SCR_EXCHANGE_CALL_RECV entry is removed before this
                        // entry ends.
                        if (commands[3] >= 50)
                        {
                            Human target = apdat_.GetNodeHuman(visit_, commands[1]);
                            if (target != null)
                            {
                                target.headDir_ = - 1;
                                
                                int recvIndex = target.SearchScript(SCR_EXCHANGE_CALL_RECV);
                                if (recvIndex != - 1)
                                {
                                    target.script_.RemoveElementAt(recvIndex);
                                }
                            }
                            headDir_ = - 1;

                            script_.RemoveElementAt(0);
                            continue;
                        }

                        break;

                    case SCR_EXCHANGE_CALL_RECV:
                        // The receiving side stays at this entry on every pass, which holds its
                        // script until the caller removes the entry.
                        break;

                    case SCR_EXCURSION_GAUGE:

                        // A positive save_.ints[62] means a gauge run is still going, so the
                        // command waits.
                        if (apdat_.save_.ints[62] > 0)
                        {
                            break;
                        }
                        
                        if (commands[3] != -1)
                        {
                            // commands[3] equal to -1 consumes the entry without changes.
                            // Otherwise the gauge amount times 100, the follower index and two
                            // zeroed counters go into save values 61 to 64.
                            apdat_.save_.ints[62] = commands[2] * 100;
                            apdat_.save_.ints[63] = 0;
                            apdat_.save_.ints[64] = 0;
                            apdat_.save_.ints[61] = commands[3];
                            apdat_.AddEffectExcursion(commands[2]);
                            
                            data.CountryData excursionData = apdat_.countryData_[apdat_.save_.ints[42]];
                            // The follower at index commands[3] gets a fresh result array: [0] is
                            // the outcome, [1] the triggered event id or -1, [2] the country id
                            // and [3] is 40 when an event fires.
                            Human target = (Human)followers_.ElementAt(commands[3]);
                            target.excursionResult_ = new int[4];
                            target.excursionResult_[2] = excursionData.id_;
                            target.excursionResult_[0] = 0;
                            target.excursionResult_[1] = -1;
                            target.excursionResult_[3] = 0;
                            
                            if (excursionData.excursionNextEvent_ != - 1)
                            {
                                data.ExcursionEventData totalExcursionEventData
                                    = apdat_.excursionEventData_[excursionData.excursionEventTable_[excursionData.excursionNextEvent_]];

                                // An event fires when the current gauge plus this gain reaches
                                // occur_ percent of the gauge maximum. For example, occur_ 50 with
                                // a maximum of 200 needs 100, so a gauge of 90 plus 15 triggers
                                // it. The leader then waits 16 more passes.
                                if (totalExcursionEventData.occur_ * excursionData.excursionGaugeMax_ / 100
                                        <= excursionData.excursionGauge_ + commands[2])
                                {
                                    target.excursionResult_[1] = totalExcursionEventData.id_;
                                    target.excursionResult_[3] = 40;
                                    
                                    AddCommandWait(16);
                                }
                            }
                            
                            // commands[4] is recorded as the outcome only when no event fired. A
                            // result of 1 makes the follower show bubble 21 at SCR_DUMP_PASSENGER.
                            if (target.excursionResult_[1] == -1 && commands[4] > 0)
                            {
                                target.excursionResult_[0] = commands[4];
                            }
                            apdat_.frmGame_.excursionResultFikidashiFrame_ = 0;
                        }
                        
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_EXCURSION_WAIT:

                        // The command holds until nobody on human list 2 is in
                        // STATE_EXCURSION_EXEC.
                        bool ready = true;
                        for (int i = 0; i < map_.humans_[2].Size(); i ++)
                        {
                            Human h = (Human) (map_.humans_[2].ElementAt(i));
                            if (h.state_ == STATE_EXCURSION_EXEC)
                            {
                                ready = false;
                            }
                        }
                        
                        if (!ready)
                        {
                            break;
                        }
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_INVITE_FINISH:
                        InviteInvestFinish();
                        script_.RemoveElementAt(0);
                        continue;

                    case SCR_ASCEND_DESCENT:
                        // Each pass adds 2, so every 15th pass moves the deck one step. The step
                        // is +1 when the target deck is above and -1 otherwise.
                        commands[2] += 2;
                        if (commands[2] >= 30)
                        {
                            int diff = commands[1] - deck_;
                            if (diff > 0)
                            {
                                diff = 1;
                            }
                            else
                            {
                                diff = - 1;
                            }
                            commands[2] = 0;
                            deck_ += diff;
                            
                            if (followers_ != null)
                            {
                                for (int i = 0; i < followers_.Size(); i ++)
                                {
                                    Human h = (Human) (followers_.ElementAt(i));
                                    // Only followers marked FLAG_CLIMB_HELI change deck with the
                                    // leader.
                                    if (h.Check(FLAG_CLIMB_HELI))
                                    {
                                        h.deck_ += diff;
                                    }
                                }
                            }
                            
                            if (deck_ == commands[1])
                            {
                                script_.RemoveElementAt(0);
                                continue;
                            }
                        }
                        break;

                    case SCR_ROPE:
                        // The rope moves by commands[2] per pass towards commands[1] and stops
                        // exactly on it. For example, from 0 towards 10 in steps of 3 it goes 3,
                        // 6, 9, 10, and the entry ends on the fourth pass.
                        if (rope_ < commands[1])
                        {
                            rope_ = main.AppData.ClampMax(rope_ + commands[2], commands[1]);
                        }
                        else
                        {
                            rope_ = main.AppData.ClampMin(rope_ - commands[2], commands[1]);
                        }

                        if (rope_ == commands[1])
                        {
                            script_.RemoveElementAt(0);
                            continue;
                        }

                        break;

                    case SCR_CLIMB_DOWN:
                        // On the first pass each follower's FLAG_TRACE is cleared at once. Each
                        // then gets commands to walk to the leader, climb down to the same deck
                        // and turn tracing back on.
                        if (commands[3] == 0 && followers_ != null && followers_.Size() > 0)
                        {
                            for (int i = 0; i < followers_.Size(); i ++)
                            {
                                Human h = (Human) (followers_.ElementAt(i));
                                h.flag_ = BitUtil.Off(h.flag_, FLAG_TRACE);
                                h.AddCommandMoveRoute((int) x_, (int) y_, 0, 0);
                                h.AddCommandState(STATE_CLIMB);
                                h.AddCommandClimbDown(commands[1]);
                                h.AddCommandState(STATE_NORMAL);
                                h.AddCommandFlagOn(FLAG_TRACE);
                            }
                        }
                        
                        dir_ = 0;
                        // The climb speeds up: commands[3] grows by 25 per pass and adds
                        // commands[3] / 100 to the progress. Passes 1 to 4 add 0, passes 5 to 8
                        // add 1, passes 9 to 12 add 2, and so on.
                        commands[2] += (commands[3] / 100);
                        commands[3] += 25;
                        if (commands[2] > 30)
                        {
                            // Progress past 30 moves the deck one step towards the target and
                            // keeps the remainder. For example, 32 leaves 2.
                            commands[2] = commands[2] % 30;
                            
                            if (deck_ < commands[1])
                            {
                                deck_ ++;
                            }
                            else
                            {
                                deck_ --;
                            }
                            
                            if (deck_ == commands[1])
                            {
                                script_.RemoveElementAt(0);
                                continue;
                            }
                        }
                        break;

                    case SCR_CLIMB_UP:
                        // Unlike SCR_CLIMB_DOWN, the followers' FLAG_TRACE is turned off through a
                        // command, not cleared at once.
                        if (commands[3] == 0 && followers_ != null && followers_.Size() > 0)
                        {
                            for (int i = 0; i < followers_.Size(); i ++)
                            {
                                Human h = (Human) (followers_.ElementAt(i));
                                h.AddCommandFlagOff(FLAG_TRACE);
                                h.AddCommandMoveRoute((int) x_, (int) y_, 0, 0);
                                h.AddCommandState(STATE_CLIMB);
                                h.AddCommandClimbUp(commands[1]);
                                h.AddCommandState(STATE_NORMAL);
                                h.AddCommandFlagOn(FLAG_TRACE);
                            }
                        }
                        
                        dir_ = 0;
                        commands[3] ++;
                        
                        // Progress grows by 2 only while commands[3] / 3 is even. Passes 1 to 2
                        // and 6 to 8 add 2, and passes 3 to 5 add nothing, giving a steady climb
                        // of 6 every 6 passes.
                        if (commands[3] / 3 % 2 == 0)
                        {
                            commands[2] += 2;
                        }
                        
                        if (commands[2] > 30)
                        {
                            commands[2] = commands[2] % 30;
                            
                            if (deck_ < commands[1])
                            {
                                deck_ ++;
                            }
                            else
                            {
                                deck_ --;
                            }
                            
                            if (deck_ == commands[1])
                            {
                                script_.RemoveElementAt(0);
                                continue;
                            }
                        }
                        break;

                    case SCR_EXCURSION_RESULT:
                        // This is the command that SCR_DUMP_PASSENGER gives the last worker when
                        // no other leader still has followers.
                        apdat_.Push(new form.SubForm(form.SubForm.TYPE_EXCURSION_RESULT));
                        script_.RemoveElementAt(0);
                        continue;
					
					}
					// Any case that broke out of the switch, including an unknown type, leaves its
					// entry at the head and ends the loop here.
					break;
				}
				finally
				{
					// The reset runs for every command, however the try block is left.
					insertScriptIndex_ = - 1;
				}
			}
			// Reached both when the script runs empty and when a command is still in progress, so
			// true alone does not tell the caller which of the two happened.
			return true;
		}
	}
}
