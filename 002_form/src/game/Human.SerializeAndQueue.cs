/*
 * Saves and restores one Human's state to a byte stream, and moves the human into, through and out
 * of a queue at a map cell. Serialize writes every field in one fixed order and Deserialize reads
 * them back in that same order. References to buildings and other humans travel as list indexes:
 * Deserialize parks them in the deserialize* fields, and DeserializeFinal turns them back into
 * objects once the maps and apdat_.allHumans_ are filled. SetQueue releases any earlier spot
 * through ClearQueue, picks the target cell and approach side, and then either calls ArriveQueue
 * at once or queues a move followed by AddCommandQueue. ArriveQueue picks the node to stand on and
 * adds commands for each queue type, and ReturnQueue abandons the queue.
 */
using System;

using bririlin.unity.util;

using data;
using main;

using java.util;
using java.io;

namespace game {

	public partial class Human {
		/// <summary>
		/// Writes fields in exactly the order Deserialize reads them, so any field added, removed
		/// or resized here must change there in the same place. Narrowing casts keep only -128..127
		/// for a byte and -32768..32767 for a short, so larger values wrap.
		/// </summary>
		public void Serialize(OutputStream os) {
			// Deserialize uses this byte as the index into apdat_.maps_.
			StreamUtil.WriteByte(os, (sbyte)map_.type_);
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteShort(os, (short)characterIndex_);
			StreamUtil.WriteByte(os, (sbyte)type_);
			StreamUtil.WriteByte(os, (sbyte)workType_);
			StreamUtil.WriteByte(os, (sbyte)customerType_);
			StreamUtil.WriteFloat(os, x_);
			StreamUtil.WriteFloat(os, y_);
			StreamUtil.WriteByte(os, (sbyte)h_);
			StreamUtil.WriteByte(os, (sbyte)deck_);
			StreamUtil.WriteFloat(os, vx_);
			StreamUtil.WriteFloat(os, vy_);
			StreamUtil.WriteByte(os, (sbyte)dir_);
			StreamUtil.WriteInt(os, frame_);
			StreamUtil.WriteInt(os, flag_);
			StreamUtil.WriteInt(os, lastVisitModel_);
			StreamUtil.WriteInt(os, headDir_);
			StreamUtil.WriteInt(os, auraLevel_);
			StreamUtil.WriteInt(os, auraTime_);
			StreamUtil.WriteInt(os, exchange_);
			StreamUtil.WriteInt(os, exchangeDecimal_);
			StreamUtil.WriteInt(os, satisfaction_);
			StreamUtil.WriteShort(os, (short)rope_);
			StreamUtil.WriteByte(os, (sbyte)atriumFromDeck_);
			StreamUtil.WriteByte(os, (sbyte)atriumToDeck_);
			StreamUtil.WriteByte(os, (sbyte)continuousVisit_);
			StreamUtil.WriteByte(os, (sbyte)addSatisfactionValue_);
			StreamUtil.WriteByte(os, (sbyte)addSatisfactionFrame_);
			StreamUtil.WriteShort(os, (short)estimation_);
			StreamUtil.WriteShort(os, (short)estimationMax_);
			StreamUtil.WriteInt(os, visitNode_);
			StreamUtil.WriteInt(os, order_);
			StreamUtil.WriteInt(os, enchant_);
			StreamUtil.WriteInt(os, enchantTime_);
			// Each building reference is written as its map type, or -1 when null, followed by a
			// short index into that map's buildings_ only when it is not null. DeserializeFinal
			// relies on the -1 to skip the index.
			StreamUtil.WriteByte(os, (sbyte)(home_ == null ? -1 : home_.map_.type_));
			if (home_ != null) StreamUtil.WriteShort(os, (short)home_.map_.buildings_.IndexOf(home_));
			StreamUtil.WriteByte(os, (sbyte)(workshop_ == null ? -1 : workshop_.map_.type_));
			if (workshop_ != null) StreamUtil.WriteShort(os, (short)workshop_.map_.buildings_.IndexOf(workshop_));
			StreamUtil.WriteByte(os, (sbyte)(visit_ == null ? -1 : visit_.map_.type_));
			if (visit_ != null) StreamUtil.WriteShort(os, (short)visit_.map_.buildings_.IndexOf(visit_));
			StreamUtil.WriteByte(os, (sbyte)(reserve_ == null ? -1 : reserve_.map_.type_));
			if (reserve_ != null) StreamUtil.WriteShort(os, (short)reserve_.map_.buildings_.IndexOf(reserve_));
			StreamUtil.WriteShort(os, (short)visitTotalTime_);
			StreamUtil.WriteShort(os, (short)visitTime_);
			StreamUtil.WriteByte(os, (sbyte)state_);
			StreamUtil.WriteByte(os, (sbyte)queueType_);
			StreamUtil.WriteByte(os, (sbyte)queueXi_);
			StreamUtil.WriteByte(os, (sbyte)queueYi_);
			StreamUtil.WriteShort(os, (short)queueModelId_);
			StreamUtil.WriteByte(os, (sbyte)queueDirection_);
			StreamUtil.WriteByte(os, (sbyte)queueIndex_);
			StreamUtil.WriteByte(os, (sbyte)queueBaseNode_);
			StreamUtil.WriteByte(os, (sbyte)queueThisNode_);
			StreamUtil.WriteByte(os, (sbyte)lodgingDaysMax_);
			StreamUtil.WriteByte(os, (sbyte)lodgingDays_);
			StreamUtil.WriteInt(os, wakeupTime_);
			StreamUtil.WriteInt(os, bedtime_);
			StreamUtil.WriteShort(os, (short)inviteInvest_);
			StreamUtil.WriteInt(os, money_);
			StreamUtil.WriteByte(os, (sbyte)targetType_);
			StreamUtil.WriteByte(os, (sbyte)targetMap_);
			StreamUtil.WriteByte(os, (sbyte)targetDeck_);
			StreamUtil.WriteByte(os, (sbyte)targetX_);
			StreamUtil.WriteByte(os, (sbyte)targetY_);
			// The target model is stored by id, and Deserialize looks it up again in
			// apdat_.chipModels_ by that id.
			StreamUtil.WriteShort(os, (short)(targetModel_ != null ? targetModel_.id_ : -1));
			// The excursion index always refers to maps_[0], so no map byte is written. An index
			// of -1 is read back as no excursion.
			StreamUtil.WriteInt(os, apdat_.maps_[0].buildings_.IndexOf(excursion_));
			// Humans are stored as their position in apdat_.allHumans_, so that list must have the
			// same order when loading.
			StreamUtil.WriteInt(os, apdat_.allHumans_.IndexOf(vehicle_));
			StreamUtil.WriteByte(os, (sbyte)traceRecordIndex_);
			StreamUtil.WriteByte(os, (sbyte)traceRecordNum_);
			// A null trace array writes count 0 and reads back as an empty array, not null. Each
			// record takes 5 values: a byte, a byte, an int, an int and a byte.
			StreamUtil.WriteByte(os, (sbyte)(traceRecords_ == null ? 0 : traceRecords_.Length));
			if (traceRecords_ != null) {
				for (int i = 0; i < traceRecords_.Length; i++) {
					StreamUtil.WriteByte(os, (sbyte)traceRecords_[i][0]);
					StreamUtil.WriteByte(os, (sbyte)traceRecords_[i][1]);
					StreamUtil.WriteInt(os, traceRecords_[i][2]);
					StreamUtil.WriteInt(os, traceRecords_[i][3]);
					StreamUtil.WriteByte(os, (sbyte)traceRecords_[i][4]);
				}
			}
			StreamUtil.WriteInt(os, apdat_.allHumans_.IndexOf(follow_));
			StreamUtil.WriteByte(os, (sbyte)followIndex_);
			// The follower count is a byte, followed by one allHumans_ index per follower.
			StreamUtil.WriteByte(os, (sbyte)(followers_ == null ? 0 : followers_.Size()));
			if (followers_ != null) {
				for (int i = 0; i < followers_.Size(); i++) {
					Human human = (Human)followers_.ElementAt(i);
					StreamUtil.WriteInt(os, apdat_.allHumans_.IndexOf(human));
				}
			}
			// A null or empty parameter array both write 0, and both read back as null.
			if (excursionParam_ == null) {
				StreamUtil.WriteByte(os, (sbyte)0);
			}
			else {
				StreamUtil.WriteByte(os, (sbyte)excursionParam_.Length);
				for (int i = 0; i < excursionParam_.Length; i++) {
					StreamUtil.WriteInt(os, excursionParam_[i]);
				}
			}
			// Only a presence flag is written here. Deserialize answers a flag of 1 by reading
			// four ints.
			StreamUtil.WriteByte(os, (sbyte)(excursionResult_ == null ? 0 : 1));
			if (excursionResult_ != null) {
				for (int i = 0; i < excursionResult_.Length; i++) {
					StreamUtil.WriteInt(os, excursionResult_[i]);
				}
			}
			// Each record is an Object[] of {String, int[]}. Its string goes into the shared
			// apdat_.strTable_ and is written as a short index, so the same table must hold that
			// entry when loading.
			StreamUtil.WriteInt(os, actionRecord_.Size());
			for (int i = 0; i < actionRecord_.Size(); i++) {
				Object[] r = (Object[])actionRecord_.ElementAt(i);
				int[] p = (int[])r[1];
				String s = (String)r[0];
				// New strings are appended. For example, with 5 entries already present, an unseen
				// string becomes index 5.
				int index = apdat_.strTable_.IndexOf(s);
				if (index == -1) {
					apdat_.strTable_.AddElement(s);
					index = apdat_.strTable_.Size() - 1;
				}
				StreamUtil.WriteShort(os, (short)index);
				for (int j = 0; j < p.Length; j++) {
					StreamUtil.WriteInt(os, p[j]);
				}
			}
			// The length is written as one byte, followed by each entry as a byte.
			StreamUtil.WriteByte(os, (sbyte)visitWait_.Length);
			for (int i = 0; i < visitWait_.Length; i++) {
				StreamUtil.WriteByte(os, (sbyte)visitWait_[i]);
			}
			apdat_.SerializeScripts(os, script_);
		}
		/// <summary>
		/// Restores the fields in the order Serialize wrote them. Building, excursion, vehicle and
		/// follow links are only stored as indexes here, and DeserializeFinal must run afterwards
		/// to resolve them.
		/// </summary>
		public void Deserialize(InputStream stream) {
			map_ = apdat_.maps_[StreamUtil.ReadByte(stream)];
			id_ = StreamUtil.ReadInt(stream);
			characterIndex_ = StreamUtil.ReadShort(stream);
			type_ = StreamUtil.ReadByte(stream);
			workType_ = StreamUtil.ReadByte(stream);
			customerType_ = StreamUtil.ReadByte(stream);
			x_ = StreamUtil.ReadFloat(stream);
			y_ = StreamUtil.ReadFloat(stream);
			h_ = StreamUtil.ReadByte(stream);
			deck_ = StreamUtil.ReadByte(stream);
			vx_ = StreamUtil.ReadFloat(stream);
			vy_ = StreamUtil.ReadFloat(stream);
			dir_ = StreamUtil.ReadByte(stream);
			frame_ = StreamUtil.ReadInt(stream);
			flag_ = StreamUtil.ReadInt(stream);
			lastVisitModel_ = StreamUtil.ReadInt(stream);
			headDir_ = StreamUtil.ReadInt(stream);
			auraLevel_ = StreamUtil.ReadInt(stream);
			auraTime_ = StreamUtil.ReadInt(stream);
			exchange_ = StreamUtil.ReadInt(stream);
			exchangeDecimal_ = StreamUtil.ReadInt(stream);
			satisfaction_ = StreamUtil.ReadInt(stream);
			rope_ = StreamUtil.ReadShort(stream);
			atriumFromDeck_ = StreamUtil.ReadByte(stream);
			atriumToDeck_ = StreamUtil.ReadByte(stream);
			continuousVisit_ = StreamUtil.ReadByte(stream);
			addSatisfactionValue_ = StreamUtil.ReadByte(stream);
			addSatisfactionFrame_ = StreamUtil.ReadByte(stream);
			estimation_ = StreamUtil.ReadShort(stream);
			estimationMax_ = StreamUtil.ReadShort(stream);
			visitNode_ = StreamUtil.ReadInt(stream);
			order_ = StreamUtil.ReadInt(stream);
			enchant_ = StreamUtil.ReadInt(stream);
			enchantTime_ = StreamUtil.ReadInt(stream);
			// The byte -1 means no building, and then no index short follows in the stream.
			deserializeHomeMap_ = StreamUtil.ReadByte(stream);
			if (deserializeHomeMap_ != -1) deserializeHome_ = StreamUtil.ReadShort(stream);
			deserializeWorkshopMap_ = StreamUtil.ReadByte(stream);
			if (deserializeWorkshopMap_ != -1) deserializeWorkshop_ = StreamUtil.ReadShort(stream);
			deserializeVisitMap_ = StreamUtil.ReadByte(stream);
			if (deserializeVisitMap_ != -1) deserializeVisit_ = StreamUtil.ReadShort(stream);
			deserializeReserveMap_ = StreamUtil.ReadByte(stream);
			if (deserializeReserveMap_ != -1) deserializeReserve_ = StreamUtil.ReadShort(stream);
			visitTotalTime_ = StreamUtil.ReadShort(stream);
			visitTime_ = StreamUtil.ReadShort(stream);
			state_ = StreamUtil.ReadByte(stream);
			queueType_ = StreamUtil.ReadByte(stream);
			queueXi_ = StreamUtil.ReadByte(stream);
			queueYi_ = StreamUtil.ReadByte(stream);
			queueModelId_ = StreamUtil.ReadShort(stream);
			queueDirection_ = StreamUtil.ReadByte(stream);
			queueIndex_ = StreamUtil.ReadByte(stream);
			queueBaseNode_ = StreamUtil.ReadByte(stream);
			queueThisNode_ = StreamUtil.ReadByte(stream);
			lodgingDaysMax_ = StreamUtil.ReadByte(stream);
			lodgingDays_ = StreamUtil.ReadByte(stream);
			wakeupTime_ = StreamUtil.ReadInt(stream);
			bedtime_ = StreamUtil.ReadInt(stream);
			inviteInvest_ = StreamUtil.ReadShort(stream);
			money_ = StreamUtil.ReadInt(stream);
			targetType_ = StreamUtil.ReadByte(stream);
			targetMap_ = StreamUtil.ReadByte(stream);
			targetDeck_ = StreamUtil.ReadByte(stream);
			targetX_ = StreamUtil.ReadByte(stream);
			targetY_ = StreamUtil.ReadByte(stream);
			// The model is resolved now, because chipModels_ already exists before any human is
			// loaded.
			int modelId = StreamUtil.ReadShort(stream);
			if (modelId == -1) targetModel_ = null;
			else targetModel_ = apdat_.chipModels_[modelId];
			// Kept as raw indexes, because the target building or human may not be loaded yet.
			deserializeExcursion_ = StreamUtil.ReadInt(stream);
			deserializeVehicle_ = StreamUtil.ReadInt(stream);
			traceRecordIndex_ = StreamUtil.ReadByte(stream);
			traceRecordNum_ = StreamUtil.ReadByte(stream);
			// Builds a [count][5] array. A count of 0 gives an empty array.
			traceRecords_ = java.util.JTool.MakeArray<int[][]>(new int[] { StreamUtil.ReadByte(stream), 5 });
			for (int i = 0; i < traceRecords_.Length; i++) {
				traceRecords_[i][0] = StreamUtil.ReadByte(stream);
				traceRecords_[i][1] = StreamUtil.ReadByte(stream);
				traceRecords_[i][2] = StreamUtil.ReadInt(stream);
				traceRecords_[i][3] = StreamUtil.ReadInt(stream);
				traceRecords_[i][4] = StreamUtil.ReadByte(stream);
			}
			deserializeFollow_ = StreamUtil.ReadInt(stream);
			followIndex_ = StreamUtil.ReadByte(stream);
			// Follower indexes wait here until DeserializeFinal.
			deserializeFollowers_ = new int[StreamUtil.ReadByte(stream)];
			for (int i = 0; i < deserializeFollowers_.Length; i++) {
				deserializeFollowers_[i] = StreamUtil.ReadInt(stream);
			}
			// Reset first, so a count of 0 leaves the array null.
			excursionParam_ = null;
			int n = StreamUtil.ReadByte(stream);
			if (n > 0) {
				excursionParam_ = new int[n];
				for (int i = 0; i < excursionParam_.Length; i++) {
					excursionParam_[i] = StreamUtil.ReadInt(stream);
				}
			}
			excursionResult_ = null;
			// The record always has four ints, whatever length was written.
			if (StreamUtil.ReadByte(stream) == 1) {
				excursionResult_ = new int[1 + 1 + 1 + 1];
				for (int i = 0; i < excursionResult_.Length; i++) {
					excursionResult_[i] = StreamUtil.ReadInt(stream);
				}
			}
			// Each record gets its string back from apdat_.strTable_ and takes exactly three ints.
			actionRecord_ = new Vector();
			n = StreamUtil.ReadInt(stream);
			for (int i = 0; i < n; i++) {
				Object[] p = new Object[2];
				int index = StreamUtil.ReadShort(stream);
				p[0] = (String)apdat_.strTable_.ElementAt(index);
				int[] r = new int[3];
				for (int j = 0; j < r.Length; j++) {
					r[j] = StreamUtil.ReadInt(stream);
				}
				p[1] = r;
				actionRecord_.AddElement(p);
			}
			n = StreamUtil.ReadByte(stream);
			visitWait_ = new int[n];
			for (int i = 0; i < visitWait_.Length && i < n; i++) {
				visitWait_[i] = StreamUtil.ReadByte(stream);
			}
			// Scripts come last in the stream. Then _setup and SetPosition rebuild the state that
			// depends on the restored fields.
			script_ = apdat_.DeserializeScripts(stream);
			_setup();
			SetPosition(x_, y_, dir_);
		}
		/// <summary>
		/// Turns the indexes kept by Deserialize into objects. Every map's buildings_ and
		/// apdat_.allHumans_ must already be complete. Call it once per Deserialize: it sets
		/// deserializeFollowers_ to null, so a second call would fail on its Length.
		/// </summary>
		public void DeserializeFinal() {
			workshop_ = null;
			if (deserializeWorkshopMap_ != -1) workshop_ = (Building)apdat_.maps_[deserializeWorkshopMap_].buildings_.ElementAt(deserializeWorkshop_);
			home_ = null;
			if (deserializeHomeMap_ != -1) home_ = (Building)apdat_.maps_[deserializeHomeMap_].buildings_.ElementAt(deserializeHome_);
			visit_ = null;
			if (deserializeVisitMap_ != -1) visit_ = (Building)apdat_.maps_[deserializeVisitMap_].buildings_.ElementAt(deserializeVisit_);
			reserve_ = null;
			if (deserializeReserveMap_ != -1) reserve_ = (Building)apdat_.maps_[deserializeReserveMap_].buildings_.ElementAt(deserializeReserve_);
			excursion_ = null;
			// The excursion index always points into maps_[0]. This matches how Serialize wrote
			// it.
			if (deserializeExcursion_ != -1) excursion_ = (Building)apdat_.maps_[0].buildings_.ElementAt(deserializeExcursion_);
			vehicle_ = null;
			if (deserializeVehicle_ != -1) vehicle_ = (Human)apdat_.allHumans_.ElementAt(deserializeVehicle_);
			follow_ = null;
			if (deserializeFollow_ != -1) follow_ = (Human)apdat_.allHumans_.ElementAt(deserializeFollow_);
			followers_ = new Vector();
			// A follower that was missing from allHumans_ at save time was written as -1 and is
			// dropped here.
			for (int i = 0; i < deserializeFollowers_.Length; i++) {
				if (deserializeFollowers_[i] != -1) followers_.AddElement(apdat_.allHumans_.ElementAt(deserializeFollowers_[i]));
			}
			deserializeFollowers_ = null;
		}
		/// <summary>
		/// Ignores its offset argument and always passes offset 0 and wait time -1.
		/// </summary>
		public void SetQueue(int type, int xi, int yi, int offset) {
			SetQueue(type, xi, yi, 0, -1);
		}
		/// <summary>
		/// Starts from the cell the human stands on now, taken from its x_ and y_ position.
		/// </summary>
		public void SetQueue(int type, int xi, int yi, int offset, int waitTime) {
			int[] c = map_.GetCellLocation((int)x_, (int)y_);
			this.SetQueue(type, xi, yi, offset, waitTime, c[0], c[1]);
		}
		/// <summary>
		/// Joins the queue at cell (xi, yi) on the current deck. The route from (startXi, startYi)
		/// is used both to place the human and to choose which side it approaches from.
		/// </summary>
		public void SetQueue(int type, int xi, int yi, int offset, int waitTime, int startXi, int startYi) {
			MapChip[][] mapChips = map_.GetDeckMapChips(deck_);
			// A wait time of 0 is treated the same as -1.
			if (waitTime == 0) waitTime = -1;
			// Leaving any previous queue first lets the humans waiting behind that spot be
			// renumbered before this one's fields are overwritten.
			ClearQueue();
			Map.RouteNode[][] nodes = null;
			Map.RouteNode last = null;
			// Embarking skips route planning and always faces direction 1.
			if (type == QUEUETYPE_EMBARK) {
				queueDirection_ = 1;
			}
			else {
				if (startXi == xi && startYi == yi) {
					nodes = map_.GetRouteMap(deck_, startXi, startYi, xi, yi, dir_, false);
				}
				else {
					nodes = map_.GetRouteMap(deck_, startXi, startYi, xi, yi, dir_, true);
				}
				// The target may move to the chip that GetLowestMapChip returns for this route.
				MapChip lc = apdat_.GetLowestMapChip(map_, nodes, deck_, xi, yi);
				if (lc != null) {
					xi = lc.xi_;
					yi = lc.yi_;
				}
				queueDirection_ = 0;
				// The neighbour node the route arrives from sets the side the human faces. Above
				// gives 0, below 2, left 3 and right 1, and a later match overrides an earlier
				// one.
				last = apdat_.GetNearNeighborNode(map_, nodes, deck_, xi, yi, -1);
				if (last != null) {
					if (last.y_ == yi - 1) queueDirection_ = 0;
					if (last.y_ == yi + 1) queueDirection_ = 2;
					if (last.x_ == xi - 1) queueDirection_ = 3;
					if (last.x_ == xi + 1) queueDirection_ = 1;
				}
			}
			// If no chip exists at the target, the call stops here and the human is left with its
			// queue already cleared.
			MapChip mapChip = mapChips[yi][xi];
			if (mapChip == null) {
				if (bririlin.common.cfg.Config.PRINT) Log.Info("[setQueue] nullチップを歩こうとしました。" + map_.type_ + "," + deck_ + ":" + xi + yi, null);
				return;
			}
			queueType_ = type;
			queueModelId_ = mapChip.GetModelId();
			queueXi_ = xi;
			queueYi_ = yi;
			queueIndex_ = -1;
			queueBaseNode_ = -1;
			queueThisNode_ = -1;
			// Standing on the target while no one else is queued there means the human arrives at
			// once, at index 0.
			if (startXi == xi && startYi == yi && apdat_.GetLastQueueIndex(map_, deck_, xi, yi, type_) < 0) {
				ClearScript();
				queueIndex_ = 0;
				ChangeState(STATE_NORMAL);
				ArriveQueue();
			}
			else {
				// Otherwise the human walks there first and then waits in line through
				// AddCommandQueue.
				AddCommandState(STATE_NORMAL);
				// An embark walks to the centre of the chip one cell to the east, at xi + 1.
				if (type == QUEUETYPE_EMBARK) AddCommandMoveRoute(mapChips[yi][xi + 1].GetCenter(), 0, 0);
				else if (last != null && last.fromX_ != -1) {
					// The human walks to the neighbour node, not the target itself, and only when
					// that node was reached from somewhere (fromX_ != -1).
					int[] location = mapChips[last.y_][last.x_].GetCenter();
					this.MoveStart(location[0], location[1], 0, false, offset, nodes);
				}
				AddCommandQueue(waitTime);
			}
		}
		/// <summary>
		/// Can be called when not queued. It then only resets the fields to -1.
		/// </summary>
		public void ClearQueue() {
			// When this human held a spot, others waiting at the same building or cell get their
			// pending queue scripts updated.
			if (map_ != null && queueType_ != -1 && queueXi_ != -1 && queueYi_ != -1) {
				MapChip[][] mapchips = map_.deck_[deck_].mapchips_;
				if (mapchips[queueYi_][queueXi_] != null) {
					Building queueBuilding = mapchips[queueYi_][queueXi_].GetBuilding();
					for (int i = 0; i < map_.humans_[1].Size(); i++) {
						Human h = (Human)map_.humans_[1].ElementAt(i);
						// Only humans on the same deck that are queued but not yet arrived
						// (queueBaseNode_ == -1) are updated.
						if (h == this || h.queueType_ == -1 || h.queueBaseNode_ != -1 || h.deck_ != this.deck_) continue;
						int[] script = h.GetFirstScript();
						// For a waiting SCR_QUEUE script, slot 2 is set to that human's
						// queueIndex_ + 1.
						if (script != null && script[0] == SCR_QUEUE && script.Length != 2) {
							if (mapchips[h.queueYi_][h.queueXi_] == null) continue;
							Building otherBuilding = mapchips[h.queueYi_][h.queueXi_].GetBuilding();
							// A match is the same building, so that multi-cell buildings share one
							// queue, or the exact same cell.
							bool condition = (queueBuilding != null && queueBuilding == otherBuilding) || (h.queueXi_ == queueXi_ && h.queueYi_ == queueYi_);
							if (condition) script[2] = h.queueIndex_ + 1;
						}
					}
				}
			}
			// -1 marks every queue field as unset, and the other methods test for that value.
			queueType_ = -1;
			queueModelId_ = -1;
			queueXi_ = -1;
			queueYi_ = -1;
			queueDirection_ = -1;
			queueIndex_ = -1;
			queueBaseNode_ = -1;
			queueThisNode_ = -1;
		}
		/// <summary>
		/// Drops the current script, target and queue. The human then heads home if it has one, or
		/// otherwise leaves through ReturnExit.
		/// </summary>
		private void ReturnQueue(bool timeout) {
			bool process = true;
			if (process) {
				ClearScript();
				ClearTarget();
				ClearQueue();
				ChangeState(STATE_NORMAL);
				visit_ = null;
				if (home_ == null) {
					ReturnExit();
				}
				else {
					visit_ = home_;
					SetTarget(map_, visit_.mapchip_.deck_, visit_.mapchip_.xi_, visit_.mapchip_.yi_, TARGETTYPE_MODEL);
				}
			}
		}
		/// <summary>
		/// Runs when the human reaches the head of the queue. It picks the node to stand on, adds a
		/// move and a turn, and then adds the commands for the queue type. It always returns true.
		/// </summary>
		bool ArriveQueue() {
			MapChip[][] mapChips = map_.GetDeckMapChips(deck_);
			// If the chip was removed or now holds a different model since queueing, the human
			// gives up through ReturnQueue.
			if (mapChips[queueYi_][queueXi_] == null || queueModelId_ != mapChips[queueYi_][queueXi_].GetModelId()) {
				ReturnQueue(false);
				return true;
			}
			MapChip mapChip = mapChips[queueYi_][queueXi_];
			// Positions are taken from the building's anchor chip, so every cell of one building
			// uses the same origin.
			Building building = mapChip.GetBuilding();
			ChipModel cm = apdat_.chipModels_[queueModelId_];
			if (building != null) {
				mapChip = building.mapchip_;
			}
			// A customer at a model with more than one seat takes a random seat that no arrived
			// human on this building or cell holds. If every seat is taken, queueIndex_ stays as
			// it was.
			if (type_ == TYPE_CUSTOMER && cm.capacity_ > 1) {
				bool[] seats = new bool[cm.capacity_];
				for (int i = 0; i < map_.humans_[1].Size(); i++) {
					Human h = (Human)map_.humans_[1].ElementAt(i);
					// Only humans that have already arrived (queueBaseNode_ != -1) hold a seat.
					if (h == this || h.queueType_ == -1 || h.queueBaseNode_ == -1 || h.deck_ != this.deck_) continue;
					Building otherBuilding = mapChips[h.queueYi_][h.queueXi_].GetBuilding();
					if ((building != null && building == otherBuilding) || (h.queueXi_ == queueXi_ && h.queueYi_ == queueYi_)) {
						seats[h.queueBaseNode_] = true;
					}
				}
				Vector empties = new Vector();
				for (int i = 0; i < seats.Length; i++) {
					if (!seats[i]) empties.AddElement(new java.lang.JInteger(i));
				}
				if (empties.Size() > 0) {
					int emptyIndex = AppData.Random(empties.Size());
					queueIndex_ = ((java.lang.JInteger)empties.ElementAt(emptyIndex)).IntValue();
				}
			}
			// Model 143 in a workshop queue always uses the node from nodeTable_[1][0][0].
			if (queueType_ == QUEUETYPE_WORKSHOP && cm.id_ == 143) {
				queueIndex_ = cm.nodeTable_[1][0][0];
			}
			// The chosen index becomes the base node, and queueIndex_ restarts at 0.
			queueBaseNode_ = queueIndex_;
			queueThisNode_ = queueIndex_;
			queueIndex_ = 0;
			// The node's target is the anchor chip's isometric position plus that node's offsets
			// at [2] and [3], and [4] gives the direction.
			int dstX = apdat_.GetIsometricX(mapChip.xi_, mapChip.yi_) + cm.nodes_[queueBaseNode_][2];
			int dstY = apdat_.GetIsometricY(mapChip.xi_, mapChip.yi_) + cm.nodes_[queueBaseNode_][3];
			int dstDir = cm.nodes_[queueBaseNode_][4];
			// An embark uses a fixed offset of +14, +15 from the chip and faces 2.
			if (queueType_ == QUEUETYPE_EMBARK) {
				dstX = apdat_.GetIsometricX(mapChip.xi_, mapChip.yi_) + 22 - 8;
				dstY = apdat_.GetIsometricY(mapChip.xi_, mapChip.yi_) + 11 + 4;
				dstDir = 2;
			}
			if (queueType_ == QUEUETYPE_EXCURSION) {
				dstDir = 1;
			}
			// The human only moves when at least 2 units away, with horizontal distance halved.
			// For example, dx 6 and dy 0 give 3*3 = 9, so it moves; dx 3 and dy 1 give 1*1 + 1*1 =
			// 2, so it does not.
			int halfDx = (dstX - (int)x_) / 2;
			int dy = (dstY - (int)y_);
			if (halfDx * halfDx + dy * dy >= 2 * 2) {
				AddCommandMoveRoute(dstX, dstY, 0, 0);
			}
			// -1 in the node table means keep the current facing.
			if (dstDir != -1) {
				AddCommandRotate(dstDir);
			}
			if (queueType_ == QUEUETYPE_PICK_PUT) {
			}
			else if (queueType_ == QUEUETYPE_VISIT) {
				// The visited building's own model takes the place of the queued chip's model.
				if (visit_ != null) cm = visit_.model_;
				// Model 57 creates a flying human on maps_[0] at deck 14 above the cell. It copies
				// inviteInvest_ to it and scripts it to descend to three decks above the chip,
				// wait 20 and lower a rope, while this human enters STATE_HELI_WAIT facing 3.
				if (cm != null && cm.id_ == 57) {
					int[] center = apdat_.GetCellCenter(mapChip.xi_, mapChip.yi_);
					Human h = apdat_.CreateHuman(apdat_.maps_[0], 2, 9);
					h.flag_ |= FLAG_FLY;
					h.deck_ = 14;
					h.inviteInvest_ = inviteInvest_;
					h.SetPosition(center[0], center[1], 2);
					h.ChangeState(STATE_HOVERING);
					h.AddCommandAscendDescent(mapChip.deck_ + 3);
					h.AddCommandWait(20, false);
					h.AddCommandRope(90, 9);
					dir_ = 3;
					AddCommandState(STATE_HELI_WAIT);
				}
				else {
					// 3 * 0 + 2 is a wait of 2.
					AddCommandWait(3 * 0 + 2);
					AddCommandSetVisitNode(queueBaseNode_);
					AddCommandState(STATE_VISIT);
				}
			}
			else if (queueType_ == QUEUETYPE_HOME) {
				// The queue is released only after the home state is set, through a queued
				// command.
				AddCommandWait(4);
				AddCommandState(STATE_HOME);
				AddCommandClearQueue();
			}
			else if (queueType_ == QUEUETYPE_EMBARK) {
				AddCommandEmbark();
			}
			else if (queueType_ == QUEUETYPE_EXCURSION) {
				// Followers are only turned to face 1 with frame 0 here. They stay followers.
				for (int i = 0; i < followers_.Size(); i++) {
					Human follower = (Human)followers_.ElementAt(i);
					follower.dir_ = 1;
					follower.frame_ = 0;
				}
				AddCommandState(STATE_EXCURSION_WAIT);
			}
			else if (queueType_ == QUEUETYPE_WORKSHOP) {
				// A workshop sets its node and state as commands, but releases the queue spot
				// right away.
				AddCommandSetVisitNode(queueBaseNode_);
				AddCommandState(STATE_WORKSHOP);
				ClearQueue();
			}
			// When visiting or going home, each follower stops following and joins the same queue
			// on its own. Its queueIndex_ is its place in the followers list.
			if (followers_ != null) {
				if (queueType_ == QUEUETYPE_VISIT || queueType_ == QUEUETYPE_HOME) {
					for (int i = 0; i < followers_.Size(); i++) {
						Human h = (Human)followers_.ElementAt(i);
						h.ClearQueue();
						h.ClearScript();
						h.ClearTarget();
						h.queueDirection_ = queueDirection_;
						h.queueType_ = queueType_;
						h.queueModelId_ = queueModelId_;
						h.queueXi_ = queueXi_;
						h.queueYi_ = queueYi_;
						h.queueIndex_ = i;
						h.queueBaseNode_ = -1;
						h.queueThisNode_ = -1;
						h.visit_ = visit_;
						h.ChangeState(STATE_NORMAL);
						h.AddCommandQueue(-1);
						// The trace flag is cleared so the follower stops replaying the leader's
						// path, and then the list and trace records are dropped.
						h.flag_ = bririlin.unity.util.BitUtil.Off(h.flag_, FLAG_TRACE);
						h.follow_ = null;
					}
					followers_.RemoveAllElements();
					traceRecords_ = null;
				}
			}
			return true;
		}
	}
}
