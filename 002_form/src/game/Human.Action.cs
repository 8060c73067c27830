/*
 * Chooses where a Human goes next and starts it walking there, with Action's result reporting
 * whether that happened. Work already in hand comes first: an existing target, the worker path,
 * characters on their way back, and a pending excursion. Otherwise every building of each eligible
 * chip model gets a score where lower is better, built from visit priority, deck distance, route
 * cost and queue length, then scaled by affinity and attraction. If nothing qualifies and money is
 * below ATM_MIN, model 66 buildings on the first map are scored instead and the cheapest is taken;
 * otherwise one of the best-scored buildings is picked at random, weighted by score.
 * GetBoundingRect and GetResource choose the vehicle or body resource set for drawing bounds.
 */
using bririlin.unity.ui;

namespace game
{
	public partial class Human {

	public bool Action() {
		// A target already set in normal or gangway-wait state takes precedence: queued actions
		// and the script are dropped and movement resumes.
		if (state_ == STATE_NORMAL || state_ == STATE_GANGWAYOFF_WAIT) {
			if (targetType_ != -1) {
				ClearQueue();
				ClearScript();
				return MoveTarget();
			}
		}
		data.Character character = GetCharacter();
		if (type_ == TYPE_WORKER) {
			return WorkerAction();
		}
		// Returning characters act only when at home and save slot 45 equals 3; FLAG_TRUNK is set
		// before ReturnExit.
		if (Check(FLAG_RETURN)) {
			int progress = apdat_.save_.ints[45];
			if (state_ == STATE_HOME) {
				if (progress == 3) {
					flag_ |= FLAG_TRUNK;
					ReturnExit();
					return true;
				}
				return false;
			}
			return false;
		}
		if (character.Check(FLAG_TRUNK)) {
			return false;
		}
		// A pending excursion is used up once: it becomes visit_, group ties are cut, and visit_
		// goes back to null if no route can be started.
		if (excursion_ != null) {
			ClearQueue();
			ClearScript();
			visit_ = excursion_;
			excursion_ = null;
			if (follow_ != null) {
				LeaveGroupMember();
			}
			if (followers_ != null && followers_.Size() > 0) {
				DissolveGroup();
			}
			SetTarget(map_, visit_.mapchip_.deck_, visit_.mapchip_.xi_, visit_.mapchip_.yi_, 0);
			bool ret = MoveTarget();
			if (ret) {
				return true;
			}
			visit_ = null;
			return false;
		}
		if (home_ == null) {
			return false;
		}
		// The priority buffer is sized to chipModels_ on first use and reused on later calls.
		if (action_priority == null) {
			action_priority = new int[apdat_.chipModels_.Length];
		}
		int[] priority = action_priority;
		for (int i = 0; i < priority.Length; i++) {
			priority[i] = GetVisitPriority(apdat_.chipModels_[i]);
		}
		// go_back rises with continuousVisit_ (0, 20, 40, 90, then 100 from 4 on), a leader with
		// followers uses 0, and 100 ends the search with false.
		int go_back = 0;
		if (continuousVisit_ == 0) {
			go_back = 0;
		} else if (continuousVisit_ == 1) {
			go_back = 20;
		} else if (continuousVisit_ == 2) {
			go_back = 40;
		} else if (continuousVisit_ == 3) {
			go_back = 90;
		} else {
			go_back = 100;
		}
		if (followers_ != null && followers_.Size() > 0) {
			go_back = 0;
		}

		if (go_back >= 100) {
			return false;
		} else {
			int go_back_threshold = 100 - go_back;
			java.util.Vector candidate = new java.util.Vector();
			
			int[] loc = map_.GetCellLocation((int) x_, (int) y_);
			int xi = loc[0];
			int yi = loc[1];
			bool isNightTime = apdat_.CheckNightTime();
			
			Map.RouteNode[][] route = map_.GetRouteMapDFS(deck_, xi, yi);
			
			// For example, with go_back 40, a priority of 15 is always skipped and a priority of
			// 30 is skipped half the time.
			for (int i = 0; i < priority.Length; i++) {
				if (priority[i] == -1) {
					continue;
				}
				
				data.ChipModel model = apdat_.chipModels_[i];
				if (map_.modelTable_[model.id_].Size() == 0) {
					continue;
				}
				
				if (money_ <= model.GetInitialCharge()) {
					continue;
				}
				
				if (model.type_ == 0) {
					continue;
				}
				
				if (priority[i] < go_back / 2) {
					continue;
				}
				
				if (priority[i] < go_back && main.AppData.Random(2) == 0) {
					continue;
				}
				
				Building[] buildings = apdat_.BuildingVectorToArray(map_.modelTable_[model.id_]);
				
				for (int j = 0; j < buildings.Length; j++) {
					MapChip chip = buildings[j].mapchip_;
					
					// A building on this deck is replaced by the lowest chip reachable on the
					// route map, falling back to the building's own chip when there is none.
					if (chip.deck_ == deck_) {
						chip = apdat_.GetLowestMapChip(map_, route, chip.deck_, chip.xi_, chip.yi_);
					}
					
					if (chip == null) {
						chip = buildings[j].mapchip_;
					}
					
					int obj_priority = priority[i];
					// At night, an outdoor chip without FLAG_CLIP has its priority halved, which
					// raises its score.
					if (isNightTime && !chip.Check(FLAG_CLIP) && chip.CheckOutdoor()) {
						obj_priority /= 2;
					}
					
					int priority_final = 0;
					int xd = java.lang.JMath.Abs(chip.deck_ - deck_);
					int queue_cost = 0;
					
					int people_queue = apdat_.GetQueueNum(map_, chip.deck_, chip.xi_, chip.yi_, 1);
					
					// A chip on this deck with no reachable neighbour node is dropped; otherwise
					// route cost divided by 10 becomes queue_cost.
					if (chip.deck_ == deck_) {
						Map.RouteNode node = apdat_.GetNearNeighborNode(map_, route, chip.deck_, chip.xi_, chip.yi_, 0);
						if (node == null) {
							xd = 1;
							continue;
						}
						queue_cost = node.cost_ / 10;
					}
					
					people_queue = main.AppData.ClampMin(people_queue - model.capacity_, 0);
					
					// Worked example: obj_priority 80, same deck, queue_cost 12, and 2 queued
					// against capacity 1 give x1=120, x2=0+20=20 and x3=25, so the score is 165.
					int x1 = 200 - obj_priority;
					int x2 = main.AppData.ClampMax(xd, 2) * 50 / 2 + main.AppData.ClampMax(queue_cost, 30) * 50 / 30;
					int x3 = main.AppData.ClampMax(people_queue, 1) * 50 / 2;
					priority_final = x1 + x2 + x3;
					
					int affinity_bonus = buildings[j].GetAffinityBonus(GetCharacter());
					int attraction_bonus = buildings[j].attraction_;
					// The affinity factor is (200-bonus)/100 clamped to 0..2, and the attraction
					// factor is clamped to 1..2. For example, 165 with affinity 50 becomes 247,
					// and with attraction 0 it becomes 494.
					priority_final = priority_final * main.AppData.Clamp(200 - affinity_bonus, 0, 200) / 100;
					priority_final = priority_final * main.AppData.Clamp(200 - attraction_bonus, 100, 200) / 100;
					priority_final = main.AppData.ClampMin(priority_final, 0);
					
					
					object[] o = new object[]{new java.lang.JInteger(priority_final), 
											  chip};
					
					candidate.AddElement(o);
				}
			}
			
			bool isFindFood = false;
			// When nothing is affordable and money is under ATM_MIN, only model 66
			// buildings on the first map are considered; each person already queued adds 1000 so
			// the emptiest wins.
			if (candidate.Size() == 0 && money_ < ATM_MIN) {
				Map map = apdat_.maps_[0];
				data.ChipModel model = apdat_.chipModels_[66];
				for (int i = 0; i < map.modelTable_[66].Size(); i++) {
					Building building = map.modelTable_[66].ElementAt(i) as Building;
					
					MapChip chip = building.mapchip_;
					// Route lookups still use the current map_, while the buildings come from
					// maps_[0].
					chip = apdat_.GetLowestMapChip(map_, route, chip.deck_, chip.xi_, chip.yi_);
					
					if (chip == null) {
						chip = building.mapchip_;
					}
					
					int priority_final = 0;
					int xd = java.lang.JMath.Abs(chip.deck_ - deck_);
					int queue_cost = 0;
					
					int people_queue = apdat_.GetQueueNum(map_, chip.deck_, chip.xi_, chip.yi_, 1);
					
					if (chip.deck_ == deck_) {
						Map.RouteNode node = apdat_.GetNearNeighborNode(map_, route, chip.deck_, chip.xi_, chip.yi_, 0);
						if (node == null) {
							xd = 1;
							continue;
						}
						queue_cost = node.cost_ / 10;
					}
					
					people_queue = main.AppData.ClampMin(people_queue, 0);
					
					int x2 = main.AppData.ClampMax(xd, 2) * 30 / 2 + main.AppData.ClampMax(queue_cost, 30) * 30 / 30;
					// Each queued person adds 1000 on top of at most 60 for distance. So when
					// go_back is above 0, any queue pushes the building past the threshold.
					int x3 = people_queue * 1000;
					priority_final = x2 + x3;
					
					if (go_back == 0 || priority_final <= go_back_threshold) {
						object[] o = new object[]{new java.lang.JInteger(priority_final), 
												  chip};
						candidate.AddElement(o);
					}
				}
				
				// Balloon 45 appears only when no cash point was found, the Human is at home,
				// visitTime_ modulo 180 is below 30, and model 66 has state_ 1.
				if (candidate.Size() == 0 && state_ == STATE_HOME && visitTime_ % 180 < 30 && apdat_.chipModels_[66].state_ == 1) {
					SetFukidashi(45, 40);
				}
				
				isFindFood = true;
			}
			
			int p = int.MaxValue;
			MapChip dst = null;
			
			if (candidate.Size() > 0) {
				// A bubble sort puts the scores in ascending order, so element 0 holds the lowest
				// score.
				for (int i = 0; i < candidate.Size() - 1; i++) {
					for (int j = candidate.Size() - 1; j > i; j--) {
						if (((java.lang.JInteger) ((object[]) candidate.ElementAt(j - 1))[0]).IntValue() > ((java.lang.JInteger) ((object[]) candidate.ElementAt(j))[0]).IntValue()) {
							object o = candidate.ElementAt(j);
							candidate.SetElementAt(candidate.ElementAt(j - 1), j);
							candidate.SetElementAt(o, j - 1);
						}
					}
				}
				
				if (isFindFood) {
					dst = ((object[]) candidate.ElementAt(0))[1] as MapChip;
				} else {
				
					// Weighted pick over the lowest-scored candidates: the first
					// Size*30/100 entries, raised to at least 3 but never beyond the
					// candidate count.
					int index = candidate.Size() * 30 / 100;
					if (index <= 3) {
						index = main.AppData.ClampMax(3, candidate.Size());
					}
					int rand_total = 0;
					int[] rand_weight = new int[index];
					for (int i = 0; i < index; i++) {
						int x = ((java.lang.JInteger) ((object[]) candidate.ElementAt(i))[0]).IntValue();
						// Weights run from 101 for a score of 0 down to 1 for a score of 100 or
						// more. For example, scores 20, 60 and 150 give weights 81, 41 and 1
						// (total 123), and any rd below 81 picks the first.
						rand_weight[i] = 101 - main.AppData.Clamp(x, 0, 100);
						rand_total += rand_weight[i];
					}
					int rd = main.AppData.Random(rand_total);
					rand_total = 0;
					for (int i = 0; i < index; i++) {
						rand_total += rand_weight[i];
						if (rd < rand_total) {
							dst = ((object[]) candidate.ElementAt(i))[1] as MapChip;
							break;
						}
					}
				}
			}
			
			if (dst != null) {
				ClearQueue();
				ClearScript();
				
				visit_ = dst.GetBuilding();
				SetTarget(map_, visit_.mapchip_.deck_, visit_.mapchip_.xi_, visit_.mapchip_.yi_, 0);
				
				// The state changes to 0 only once movement has actually started.
				if (MoveTarget()) {
					ChangeState(0);
					// Arriving clears only balloon 45 set by the cash-point branch.
					if (fukidashiNo_ == 45) {
						fukidashiNo_ = -1;
					}
					return true;
				} else {
					return false;
				}
			} else {
				return false;
			}
		}
	}

	public int[] GetBoundingRect() {
		// The first paintInfo_ row is used: column 3 indexes the resource's seb array, and columns
		// 5, 6 and 4 are passed on to GetBRectSeb.
		ResourceManager resource = GetResource();
		return apdat_.GetBRectSeb(resource.seb[paintInfo_[0][3]], paintInfo_[0][5], paintInfo_[0][6], paintInfo_[0][4]);
	}

	public ResourceManager GetResource() {
		// Vehicles draw from resVehicle_, and every other type draws from resBody_.
		if (type_ == TYPE_VEHICLE) {
			return apdat_.resVehicle_;
		} else {
			return apdat_.resBody_;
		}
	}
	
	}
}
