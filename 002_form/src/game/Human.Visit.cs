/*
 * Runs a customer's visit to a facility and the per-tick update of every Human. VisitAction fires
 * each time a visit step runs. On the first tick (visitTime_ == 1) it picks a command sequence
 * from the facility model id and queues it. After that it calls Action, or ReturnHome if Action
 * returns false. Visit is the per-step body of a queued visit script: script[1] is the step
 * counter, script[2] is the end step, and script[3] and script[4] are the resume and back steps,
 * with -1 disabling each. Update advances timers and runs Script. It then moves the human, picks a
 * facing and feeds pending satisfaction into satisfaction_ and estimation_.
 */
using data;
using java.lang;
using java.util;
using bririlin.unity.m3d4.util3d;
using bririlin.unity.util;
using main;
using Character = data.Character;

namespace game
{
	public partial class Human
	{
		public bool Visit(int[] script)
		{
			// The counter is raised before any test, so the first call compares against 1. Every
			// equality check below fires on only one call.
			script[1]++;
			int resumeTime = script[3];
			int backTime = script[4];
			ChipModel model = visit_.model_;
			if(model.id_ == 3)
			{
			}
			else if(model.id_ == 77 || model.id_ == 16 || model.id_ == 56)
			{
				// This node's args hold the ordered item index at 0 (-1 for none), a pending flag
				// at 1 and the next scene at 2. With nothing pending, false keeps the visit
				// running.
				int[] args = visit_.nodeArgs_[queueBaseNode_];
				if(args.Length == 0 || args[1] == 0 || args[0] == -1)
					return false;
				
				int itemIndex = args[0];
				ItemData itemData = apdat_.itemData_[itemIndex];
				// Other categories use scene 40; food switches it to 10.
				int nextScene = 40;
				AddCommandWait(10);
				if(itemData.category_ == 4)
				{
					// The Add calls queue commands, so the pending flag is cleared before the eat
					// command runs.
					AddCommandSetVisitNodeArg(queueBaseNode_, 1, 0);
					AddCommandEat(itemData.id_, resumeTime != -1);
					nextScene = 10;
				}
				else if(itemData.category_ == 5)
				{
					// While the drink command runs, arg 0 reads -1; the queued sets afterwards put
					// the item id back and clear the pending flag.
					AddCommandSetVisitNodeArg(queueBaseNode_, 0, -1);
					AddCommandDrink(itemData.id_, resumeTime != -1);
					AddCommandSetVisitNodeArg(queueBaseNode_, 0, itemData.id_);
					AddCommandSetVisitNodeArg(queueBaseNode_, 1, 0);
				}
				else if(itemData.category_ == 7)
				{
					if(Language.Japanese())
					{
						AddCommandSetVisitNodeArg(queueBaseNode_, 1, 0);
						AddCommandSmoke(itemData.id_);
					}
					else
					{
						AddCommandSetVisitNodeArg(queueBaseNode_, 1, 0);
						AddCommandEat(itemData.id_, resumeTime != -1);
					}
				}
				// Stored after the consume command, so the next scene is set only once eating or
				// drinking is done.
				AddCommandSetVisitNodeArg(queueBaseNode_, 2, nextScene);
				// This returns true once the commands are queued, the same value the final check
				// gives when the counter passes script[2].
				return true;
			}
			else if(model.id_ == 59)
			{
				int[] args = visit_.nodeArgs_[queueBaseNode_];
				if(args.Length == 0 || args[1] == 0 || args[0] == -1)
					return false;
				int nextScene = 20;
				AddCommandWait(10);
				AddCommandPoker(0, resumeTime != -1);
				AddCommandSetVisitNodeArg(queueBaseNode_, 2, nextScene);
				return true;
			}
			else if(model.id_ == 60)
			{
				AddCommandWait(5);
				AddCommandRoulette();
				return true;
			}
			else if(model.id_ == 132)
			{
				AddCommandRotate(0);
				// The visitor steps 40 right and 20 up, pays satisfaction there, then walks back
				// and pays the charge.
				AddCommandMove((int)x_ + 40, (int)y_ - 20, 0);
				AddCommandRotate(2);
				AddCommandPayVisitSatisfaction();
				AddCommandMove((int)x_, (int)y_, 0);
				AddCommandPayVisitCharge();
				return true;
			}
			else if(model.id_ == 136)
			{
				// At step 4 this adds a task with value script[2] - 2 (end 100 gives 98).
				if(script[1] == 4)
					visit_.AddTask(new int[] { 0, script[2] - script[1] + 2 });
			}
			else if(model.id_ == 138)
			{
				// In the last 36 steps of useTime_, the first task's second value is zeroed.
				if(visitTime_ > model.useTime_ - 36 && visit_.GetTaskSize() > 0)
				{
					int[] args = (int[])visit_.task_.FirstElement();
					args[1] = 0;
				}
			}
			else if(model.id_ == 66)
			{
				if(resumeTime != -1 && script[1] == resumeTime)
				{
					// Adds 20 percent of the character's money, passed through ClampMin with
					// ATM_MIN; 1000 money gives 200.
					int addMoney = AppData.ClampMin(GetCharacter().GetMoney() * 20 / 100, ATM_MIN);
					money_ += addMoney;
					// The effect is drawn 10 higher while a speech balloon is shown or waiting.
					int y = headTopY_ - 6;
					if(fukidashiNo_ != -1 && fukidashiDelay_ <= 0 || drawFukidashiNo_ != -1)
						y -= 10;

					int[] loc = map_.GetCellLocation((int)x_, (int)y_);
					apdat_.AddEffectSurplus(map_.type_, deck_, loc[0], loc[1], headCenterX_, y, addMoney);

					// Event 237 runs once this counter reaches 5, if bit 4 of save int 6 is set
					// and the event has not run yet.
					apdat_.save_.ints[81]++;//SA招待の回数
					if(!apdat_.CheckAlreadyEvent(237) && apdat_.save_.ints[81] >= 5)
					{
						if(BitUtil.Check(apdat_.save_.ints[6], 4))
							apdat_.ExecEvent(237);
					}
				}
				// Model 66 returns here, so the generic charge and satisfaction payments below
				// never apply to it.
				return script[2] != -1 && script[1] > script[2];
			}

			// With the defaults from VisitAction (80% and 30%), satisfaction is paid at the back
			// step and the charge later, at the resume step.
			if(resumeTime != -1 && script[1] == resumeTime)
				PayVisitCharge(visit_);
			if(backTime != -1 && script[1] == backTime)
				PayVisitSatisfaction(visit_);

			if(resumeTime != -1 && script[1] == resumeTime && model.id_ == 138)
			{
				// The first value of the chosen item's first data vector picks the extra effect
				// for model 138.
				int type = apdat_.itemData_[visit_.specialSetting_].data_[0][0];//ITEM_DATA内, 一番目のvector, 一番目の要素
				if(type == 2)
					AddExchangePoint(150);
				else if(type == 4)
					AddExchangePoint(300);
				else if(type == 5)
				{
					enchant_ = 0;
					enchantTime_ = 0;

				}
				else if(type == 6)
				{
					// Type 6 starts a timed enchant, which Update ends after 600 ticks. It also
					// adds 5 aura levels without a timer and takes one whole exchange point, or
					// clears only the fraction when none are left.
					enchant_ = 1;
					enchantTime_ = 0;
					
					auraLevel_ += 5;
					auraTime_ = -1;

					if(exchange_ >= 1)
						exchange_--;
					else
						exchangeDecimal_ = 0;
				}
			}

			return script[2] != -1 && script[1] > script[2];
		}

		public void VisitAction()
		{
			ChipModel model = visit_.model_;
			// Model 143 clears the last model and returns without queuing, and without calling
			// Action.
			if(model.id_ == 143)
			{
				lastVisitModel_ = -1;
				return;
			}
			// visitTime_ == 1 marks the first call of a visit. Only then are use counts, the last
			// model and the command queue set.
			if(visitTime_ == 1)
				model.useNum_++;

			if(visitTime_ == 1)
				lastVisitModel_ = model.id_;
			bool stay = false;
			if(visitTime_ == 1)
			{
				int execTime = model.useTime_;
				int resumeTime = -1;
				int backTime = -1;

				// Integer percentages of useTime_: 100 gives resume 80 and back 30.
				resumeTime = execTime * 80 / 100;
				backTime = execTime * 30 / 100;
				// Emptying this node's args makes Visit return false until an order fills them
				// again.
				if(queueBaseNode_ < visit_.nodeArgs_.Length && visit_.nodeArgs_[queueBaseNode_].Length > 0)
					visit_.nodeArgs_[queueBaseNode_] = new int[0];

				Human partner = VisitTalk();

				Character player = GetCharacter();
				if(player.Check(FLAG_TRUNK))
				{
					// While FLAG_TRUNK is set, exam log 0 records this visit and any talk partner;
					// branches below add items or partners to it.
					apdat_.examLog_[0].Init(visit_, this, 0, null, partner == null ? -1 : partner.characterIndex_, partner != null);
				}
				if(model.id_ == 3)
				{
					// 115 gives resume (int)103.5 = 103, back 46 and a task at step 100.
					execTime = 115;
					resumeTime = (int)(execTime * 0.9f);
					backTime = (int)(execTime * 40 / 100f);

					visit_.AddTask(new int[] { 0, execTime - 15, queueBaseNode_ });

					AddCommandVisit(resumeTime, backTime, execTime);
				}
				else if(model.id_ == 65)
				{
					// 87 gives resume 78, back 26 and a task at 72; the visit command gets 92 as
					// its end.
					execTime = 87;
					resumeTime = (int)(execTime * 0.9f);
					backTime = (int)(execTime * 30 / 100f);

					visit_.AddTask(new int[] { 0, execTime - 15, queueBaseNode_ });
					AddCommandVisit(resumeTime, backTime, execTime + 5);
				}
				else if(model.id_ == 77 || model.id_ == 16)
				{
					// Only items still in stock (itemUseNum_ > 0) are collected; category 4 goes
					// to keys and all others to adults.
					Vector keys = new Vector();
					Vector adults = new Vector();
					for(int i = 0; i < model.registEnableItems_.Length; i++)
					{
						int itemIndex = model.registEnableItems_[i];
						ItemData itemData = apdat_.itemData_[itemIndex];
						if(model.itemUseNum_[itemIndex] > 0)
						{
							if(itemData.category_ == 4)//食べ物
								keys.AddElement(new JInteger(itemIndex));
							else
								adults.AddElement(new JInteger(itemIndex));
						}
					}

					if(model.id_ == 77)
					{
						int itemIndex = ((JInteger)adults.ElementAt(AppData.Random(adults.Size()))).IntValue();

						AddCommandWait(5);
						AddCommandOrder(itemIndex);
						// Visit passes resumeTime != -1 to the eat and drink commands. The first
						// order of model 16, queued with -1, passes false, and each final order
						// passes true.
						AddCommandVisit(int.MaxValue, int.MaxValue);

						if(player.Check(FLAG_TRUNK))
							apdat_.examLog_[0].item_ = new int[] { itemIndex };
					}

					if(model.id_ == 16)
					{
						int itemIndex1 = ((JInteger)keys.ElementAt(AppData.Random(keys.Size()))).IntValue();
						int itemIndex2 = ((JInteger)adults.ElementAt(AppData.Random(adults.Size()))).IntValue();

						AddCommandWait(5);
						AddCommandOrder(itemIndex1);
						AddCommandVisit(-1, -1);
						AddCommandWait(5);
						AddCommandOrder(itemIndex2);
						AddCommandVisit(int.MaxValue, int.MaxValue);

						if(player.Check(FLAG_TRUNK))
							apdat_.examLog_[0].item_ = new int[] { itemIndex1, itemIndex2 };
					}
				}
				else if(model.id_ == 56)
				{
					Vector adults = new Vector();
					for(int i = 0; i < model.registEnableItems_.Length; i++)
					{
						int itemIndex = model.registEnableItems_[i];
						ItemData itemData = apdat_.itemData_[itemIndex];
						if(model.itemUseNum_[itemIndex] > 0)
							adults.AddElement(new JInteger(itemIndex));
					}
					int chosenItem = ((JInteger)adults.ElementAt(AppData.Random(adults.Size()))).IntValue();
					// Outside Japanese, the random pick is replaced by item 26.
					if(!Language.Japanese())
						chosenItem = 26;

					AddCommandWait(5);
					AddCommandOrder(chosenItem);
					AddCommandVisit(int.MaxValue, int.MaxValue);

					if(player.Check(FLAG_TRUNK))
						apdat_.examLog_[0].item_ = new int[] { chosenItem };
				}
				else if(model.id_ == 59)
				{
					// The poker flag is off for the first round and on only around the second
					// order.
					flag_ = BitUtil.Off(flag_, FLAG_POKER);

					AddCommandWait(5);
					AddCommandOrder(0);
					AddCommandVisit(-1, -1);

					AddCommandFlagOn(FLAG_POKER);
					AddCommandOrder(0);
					AddCommandVisit(int.MaxValue, int.MaxValue);
					AddCommandFlagOff(FLAG_POKER);
				}
				else if(model.id_ == 60)
				{
					AddCommandWait(5);
					AddCommandVisit(-1, -1);
				}
				else if(model.id_ == 4)
				{
					AddCommandWait(5);
					AddCommandGetCommodity(0);
					// The first value of node table entry [1][0] starts a node queue, run in the
					// normal state. The state returns to visit before the register command.
					int[] arg = model.nodeTable_[1][0];//コマンド[値]
					AddCommandState(STATE_NORMAL, false);
					AddCommandStartNodeQueue(arg[0]);
					AddCommandState(STATE_VISIT, false);
					AddCommandRegi(0);
					AddCommandClearQueue();
				}
				else if(model.id_ == 76)
				{
					Vector keys = new Vector();
					for(int i = 0; i < model.registEnableItems_.Length; i++)
					{
						int itemIndex = model.registEnableItems_[i];
						if(model.itemUseNum_[itemIndex] > 0) keys.AddElement(new JInteger(itemIndex));
					}
					int chosenItem = ((JInteger)keys.ElementAt(AppData.Random(keys.Size()))).IntValue();

					AddCommandVendor(chosenItem);

					if(player.Check(FLAG_TRUNK))
						apdat_.examLog_[0].item_ = new int[] { chosenItem };
				}
				else if(model.id_ == 30)
				{
					Vector adults = new Vector();
					for(int i = 0; i < model.registEnableItems_.Length; i++)
					{
						int itemIndex = model.registEnableItems_[i];
						if(model.itemUseNum_[itemIndex] > 0)
							adults.AddElement(new JInteger(itemIndex));
					}
					int chosenItem = ((JInteger)adults.ElementAt(AppData.Random(adults.Size()))).IntValue();
					AddCommandRead(chosenItem, true);

					if(player.Check(FLAG_TRUNK))
						apdat_.examLog_[0].item_ = new int[] { chosenItem };
				}
				else if(model.id_ == 58) AddCommandSlot();
				else if(model.id_ == 53)
				{
					if(player.IsChimpan())
						AddCommandChimpanGolf();
					else if(player.IsBririlin())
						AddCommandBririlinStandSleep();
					else
						AddCommandGolf(true);
				}
				else if(model.id_ == 133)
				{
					// Nodes 0 and 1 are paired, so (n + 1) % 2 gives the other one. A pair starts
					// only if that node's human is on it and its first script is a single dance.
					int anotherNode = (queueBaseNode_ + 1) % 2;
					Human anotherNodeHuman = apdat_.GetNodeHuman(visit_, anotherNode);	
					if(anotherNodeHuman == null || anotherNodeHuman.visitNode_ != anotherNode || anotherNodeHuman.GetFirstScript() == null || anotherNodeHuman.GetFirstScript()[0] != SCR_DANCE_SINGLE)
						AddCommandDanceSingle();
					else
					{
						AddCommandDancePair();
						// The partner's script is cleared first, so its single dance is replaced
						// by the pair dance, not queued after it.
						anotherNodeHuman.ClearScript();
						anotherNodeHuman.AddCommandDancePair();
						if(player.Check(FLAG_TRUNK))
							apdat_.examLog_[0].partner_ = anotherNodeHuman.characterIndex_;
					}
				}
				else if(model.id_ == 31)
				{
					if(player.IsChimpan())
						AddCommandChimpanStandBanana();
					else if(player.IsBririlin())
						AddCommandBririlinStandSleep();
					else
					{
						int anotherNode = (queueBaseNode_ + 1) % 2;
						Human anotherNodeHuman = apdat_.GetNodeHuman(visit_, anotherNode);	
						if(anotherNodeHuman == null || anotherNodeHuman.visitNode_ != anotherNode || anotherNodeHuman.GetFirstScript() == null || anotherNodeHuman.GetFirstScript()[0] != SCR_TENNIS_SINGLE)
							AddCommandTennisSingle();
						else
						{
							AddCommandTennisPair();
							anotherNodeHuman.ClearScript();
							anotherNodeHuman.AddCommandTennisPair();
							if(player.Check(FLAG_TRUNK))
								apdat_.examLog_[0].partner_ = anotherNodeHuman.characterIndex_;
						}
					}
				}
				else if(model.id_ == 66)
				{
					// Back is -1 here; Visit's model 66 branch acts only on the resume step.
					resumeTime = model.useTime_ - 10;
					AddCommandVisit(resumeTime, -1);
				}
				else if(model.id_ == 138)
				{
					if(player.Check(FLAG_TRUNK))
						apdat_.examLog_[0].item_ = new int[] { visit_.specialSetting_ };
					AddCommandVisit(resumeTime, backTime);
				}
				else if(model.id_ == 55 && player.IsChimpan()) AddCommandChimpanSitBanana();
				else if(model.id_ == 55 && player.IsBririlin()) AddCommandBririlinSitSleep();
				else if(model.id_ == 134)
				{
					// One item 36 in stock gives a drink when Random(4) returns 0; two or more use
					// Random(2).
					if(model.itemUseNum_[36] == 1 && AppData.Random(4) == 0) AddCommandSunbathDrink(36);
					else if(model.itemUseNum_[36] >= 2 && AppData.Random(2) == 0) AddCommandSunbathDrink(36);
					else AddCommandVisit(resumeTime, backTime);
				}
				else AddCommandVisit(resumeTime, backTime);
				// The first tick only queues commands; later ticks, with stay false, run the aura
				// step and Action.
				stay = true;
			}

			if(!stay)
			{
				// Above level 1, the aura drops one level per call. At level 1 it starts a 20-tick
				// timer instead, which Update runs down.
				if(auraLevel_ > 0)
				{
					if(auraLevel_ == 1)
						auraTime_ = 20;
					else
						auraLevel_--;
				}

				bool action = Action();
				if(!action)
					ReturnHome();
			}
		}

		public bool Update(int index)
		{
			overwriteSeb_ = -1;
			if(type_ == TYPE_CUSTOMER && followers_ != null && followers_.Size() > 0)
			{
				// The loop runs backwards and checks the size again because removal shrinks the
				// list while it is walked.
				for(int i = followers_.Size() - 1; i >= 0; i--)
				{
					if(i < followers_.Size())
					{
						Human follower = (Human)followers_.ElementAt(i);
						if(follower.follow_ != this)
							followers_.RemoveElement(follower);
					}
				}
				if(followers_.Size() == 0)
					traceRecords_ = null;
			}

			// enchant_ 1 counts up and becomes -1 after 600 ticks.
			if(enchant_ == 1)
			{
				enchantTime_++;
				if(enchantTime_ >= 600)
					enchant_ = -1;
			}

			Character character = GetCharacter();

			if(fukidashiNo_ != -1)
			{
				// The balloon's display time starts counting only after the delay has passed 0.
				// The balloon is removed when that time reaches fukidashiTimeMax_.
				fukidashiDelay_--;
				if(fukidashiDelay_ + 1 <= 0)
				{
					fukidashiTime_++;
					if(fukidashiTime_ >= fukidashiTimeMax_)
						fukidashiNo_ = -1;
				}
			}

			// auraTime_ -1 means the aura has no timer.
			if(auraLevel_ != 0 && auraTime_ != -1)
			{
				auraTime_--;
				if(auraTime_ <= 0)
				{
					auraLevel_ = 0;
					auraTime_ = -1;
				}
			}

			if(character.Check(FLAG_TRUNK))
			{
				if(apdat_.examSection_ == 3)
				{
					// In exam section 3, a lodging guest on map 0 who is past hour 7 (time / 3600
					// > 7), not following anyone, not on an excursion and not visiting model 143
					// gets FLAG_RETURN.
					if(lodgingDays_ >= 1 && map_.type_ == 0 && follow_ == null)
					{
						int time = apdat_.GetTime();
						int hour = time / 3600;

						if(7 < hour && excursion_ == null && follow_ == null)
						{
							if(visit_ == null || visit_.model_.id_ != 143)
								flag_ |= FLAG_RETURN;
						}
					}
				}
			}

			if(state_ == STATE_SHIP_WAIT)
				frame_++;

			// If Script returns false, Update returns false at once, before any movement or
			// animation.
			bool script = Script();
			if(!script)
				return false;
			
			if(state_ == STATE_VISIT && visit_ != null)
			{
				int visitModelID = visit_.model_.id_;
				// The swimsuit is reset on each visit tick and set again for models 134, 132 and
				// 131. The decrement below leaves it on for about 19 ticks after such a visit
				// ends.
				flag_ = BitUtil.Off(flag_, FLAG_SWIMSUIT);
				clothingWait_ = 0;

				if(visitModelID == 134 || visitModelID == 132 || visitModelID == 131)
				{
					flag_ |= FLAG_SWIMSUIT;
					clothingWait_ = 20;
				}
			}
			clothingWait_--;
			if(clothingWait_ <= 0)
			{
				flag_ = BitUtil.Off(flag_, FLAG_SWIMSUIT);
				clothingWait_ = 0;
			}

			if(type_ == TYPE_VEHICLE)
			{
				if(vx_ != 0 || vy_ != 0)
				{
					// Vehicle collision is worked out in top-view coordinates, with boxes 44 wide
					// and 52 tall.
					int[] pos = apdat_.TransformTopView((int)x_, (int)y_);
					int x0 = pos[0];
					int y0 = pos[1];
					pos = apdat_.TransformTopView((int)vx_, (int)vy_);
					int vx0 = pos[0];
					int vy0 = pos[1];

					int width = 44;
					int height = 21;

					int openDeck = map_.GetOpenDeck();
					for(int l = 0; l < map_.humans_[2].Size(); l++)
					{
						Human human = (Human)map_.humans_[2].ElementAt(l);
						if(human == this || human.state_ == STATE_EXCURSION_EXEC || human.state_ == STATE_HIDE || human.state_ == STATE_BUS_RETURN_READY)
							continue;
						// When either human is on the open deck, humans on different decks are
						// skipped.
						if((deck_ == openDeck || human.deck_ == openDeck) && (deck_ != human.deck_))
							continue;

						pos = apdat_.TransformTopView((int)human.x_, (int)human.y_);
						int x1 = pos[0];
						int y1 = pos[1];

						int x = x0 + vx0;
						int y = y0 + vy0;
						int nextWidth = width;
						int nextHeight = height * 2 + 10;
						int otherX = x1;
						int otherY = y1;
						int otherWidth = width;
						int otherHeight = height * 2 + 10;

						// This tests whether the moved box overlaps the other human's box. If it
						// does and the move reduces the squared distance, the vehicle stops for
						// this tick.
						if(!(x <= otherX + otherWidth && y <= otherY + otherHeight && x + nextWidth >= otherX && y + nextHeight >= otherY))
						    continue;

						int dist = (x0 - x1) * (x0 - x1) + (y0 - y1) * (y0 - y1);
						int nextDist = (x0 + vx0 - x1) * (x0 + vx0 - x1) + (y0 + vy0 - y1) * (y0 + vy0 - y1);
						if(nextDist < dist)
						{
							vx_ = 0;
							vy_ = 0;
							break;
						}
					}
				}
			}

			int animSpeed = 1;
			if(follow_ != null && Check(FLAG_TRACE) && follow_.traceRecords_ != null && follow_.traceRecords_.Length > 0 && (followIndex_ + 1) * 6 < follow_.traceRecordNum_)
			{
				// A follower reads the leader's ring buffer (followIndex_ + 1) * 6 records back.
				// With index 2, length 100 and followIndex_ 0, that is (2 - 6 + 100) % 100 = 96.
				int record = (follow_.traceRecordIndex_ - (followIndex_ + 1) * 6 + follow_.traceRecords_.Length) % follow_.traceRecords_.Length;
				int[] pos = follow_.traceRecords_[record];

				// A record on another map or deck teleports the follower. A map change also moves
				// it between human lists and restarts its position history.
				if(map_.type_ != pos[0] || deck_ != pos[1])
				{
					deck_ = pos[1];
					x_ = pos[2];
					y_ = pos[3];
					if(map_.type_ != pos[0])
					{
						map_.allHumans_.RemoveElement(this);
						map_.humans_[type_].RemoveElement(this);
						map_ = apdat_.maps_[pos[0]];
						map_.allHumans_.AddElement(this);
						map_.humans_[type_].AddElement(this);
						positionListNum_ = 0;
						RecordPosition();
					}
				}
				else
				{
					vx_ = pos[2] - (int)x_;
					vy_ = pos[3] - (int)y_;

					// The step toward the record is capped at 1.5 times the move speed, keeping
					// its direction.
					float dist = GetMoveSpeed() * 1.5f;
					if(dist * dist < vx_ * vx_ + vy_ * vy_)
					{
						Vector3D v = new Vector3D(vx_, 0, vy_);
						v.Normalize();
						vx_ = v.GetX() * dist;
						vy_ = v.GetZ() * dist;
					}
				}
			}

			if(state_ == STATE_NORMAL)
			{
				// Character 9 animates every tick, even while standing still.
				if(characterIndex_ == 9)
					frame_ = (frame_ + 1) % 1073741823;//SH
				else if(vx_ != 0 || vy_ != 0)
					frame_ = (frame_ + animSpeed) % 1073741823;
			}
			else if(state_ == STATE_HOVERING)
				frame_ = (frame_ + 1) % 1073741823;
			else if(state_ == STATE_WORKSHOP)
				frame_ = 0;
			else if(state_ == STATE_EMBARK)
			{
				frame_++;
				// Frame 30 resets the home's check-in frame and refreshes the building list.
				if(type_ == TYPE_CUSTOMER && frame_ == 30 && home_ != null)
				{
					home_.checkInFrame_ = 0;
					home_.map_.UpdateBuildingList(home_);
				}
				// Save int 80 speeds up check-in: level 1 advances two frames per tick, and level
				// 2 also skips 20 frames in the middle range. The building-list refresh is checked
				// after each single step, so frame 30 is not skipped.
				if(apdat_.save_.ints[80] >= 1)
				{
					frame_++;
					if(type_ == TYPE_CUSTOMER && frame_ == 30 && home_ != null)
					{
						home_.checkInFrame_ = 0;
						home_.map_.UpdateBuildingList(home_);
					}
				}
				if(apdat_.save_.ints[80] >= 2)
				{
					if(20 <= frame_ && frame_ < 40)
						frame_ += 20;
				}
			}
			else if(state_ == STATE_VISIT && visit_ != null)
			{
				frame_++;
			}
			else if(state_ == STATE_SHIP_WAIT)
			{
			}
			else if(state_ == STATE_SHIP_SEND_OFF)
				frame_++;
			else if(state_ == STATE_GANGWAYOFF_WAIT)
				frame_++;
			else if(state_ == STATE_HELI_WAIT)
				frame_++;
			else
				frame_ = 0;

			if(vx_ != 0 || vy_ != 0)
			{
				// The velocity is rotated onto the 2:1 isometric axes. vx 2, vy 0 gives rdx 2 and
				// rdy -1, so the facing is 1. Equal magnitudes keep the old facing.
				float rdx = vx_ + vy_ * 22f / 11f;
				float rdy = vy_ - vx_ * 11f / 22f;

				float rdxA = rdx >= 0 ? rdx : -rdx;
				float rdyA = rdy >= 0 ? rdy : -rdy;
				if(rdxA > rdyA)
				{
					if(rdx < 0)
						dir_ = 3;
					else
						dir_ = 1;
				}
				else if(rdxA < rdyA)
				{
					if(rdy < 0)
						dir_ = 0;
					else
						dir_ = 2;
				}
			}

			// The chip is read before and after the move. Stepping onto a different chip of model
			// type 1 adds that chip's exchange_.
			MapChip before = map_.GetMapChip(deck_, x_, y_);

			x_ += vx_;
			y_ += vy_;

			// Character 9 moves followers flagged FLAG_CLIMB_HELI by the same offset as itself.
			if(characterIndex_ == 9 && followers_ != null)
			{
				for(int i = 0; i < followers_.Size(); i++)
				{
					Human follower = (Human)followers_.ElementAt(i);
					if(follower.Check(FLAG_CLIMB_HELI))
					{
						follower.x_ += vx_;
						follower.y_ += vy_;
					}
				}
			}
			if(followers_ != null)
			{
				if(vx_ != 0 || vy_ != 0)
					RecordTrace();
			}

			MapChip after = map_.GetMapChip(deck_, x_, y_);
			if(type_ == TYPE_CUSTOMER && after != before && after != null && after.GetModelType() == 1)
				AddExchangePoint(after.exchange_);

			// Velocity lasts one tick and must be set again each update.
			vx_ = 0;
			vy_ = 0;

			if(addSatisfactionFrame_ > 0)
			{
				addSatisfactionFrame_++;
				int maxSatisfaction = character.GetSatisfactionMax();
				// From frame 21, each tick moves a fifth of the remaining value, at least one. The
				// frame then goes back to 20 so the next tick steps again. 12 goes 10, 8, 7, 6, 5,
				// 4, 3, 2, 1, 0; after that the frame counts to 40 and resets to 0.
				if(addSatisfactionFrame_ >= 21)
				{
					if(addSatisfactionValue_ != 0)
					{
						int v = addSatisfactionValue_ / 5;
						if(v == 0)
						{
							if(0 < addSatisfactionValue_)
								v = AppData.ClampMax(1, addSatisfactionValue_);
							if(addSatisfactionValue_ < 0)
								v = AppData.ClampMin(-1, addSatisfactionValue_);
						}
						addSatisfactionValue_ -= v;
						addSatisfactionFrame_ = 20;
						satisfaction_ = AppData.ClampMin(satisfaction_ + v, 0);
						
						if(character.CheckNormalCustomer())
						{
							// Estimation follows the same steps. With 100 or more fans it stops at
							// its max; otherwise reaching the max triggers a level up and drops
							// what is left.
							estimation_ = AppData.ClampMin(estimation_ + v, 0);
							if(character.fan_ >= 100)
								estimation_ = AppData.ClampMax(estimation_, estimationMax_);
							else if(estimation_ >= estimationMax_)
							{
								apdat_.AddEffectLevelUp(this);
								apdat_.AttainEstimation(this);
								addSatisfactionValue_ = 0;
							}
						}
					}
				}
				if(addSatisfactionFrame_ >= 40)
					addSatisfactionFrame_ = 0;
			}

			if(inviteInvest_ != -1)
			{
				// The last cell is followed one axis per tick, x before y.
				int[] loc = map_.GetCellLocation((int)x_, (int)y_);
				if(lastOnMapChip_ == null)
					lastOnMapChip_ = new int[] { loc[0], loc[1] };
				if(loc[0] != lastOnMapChip_[0])
					lastOnMapChip_[0] = loc[0];
				else if(loc[1] != lastOnMapChip_[1])
					lastOnMapChip_[1] = loc[1];
			}

			return true;
		}
	}
}
