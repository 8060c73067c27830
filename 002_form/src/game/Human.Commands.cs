using System;
using java.util;

namespace game
{
	public partial class Human
	{
		// paintInfo_ row slots, the same layout as AppData's z-object rows
		// {type, id, depth, seb, frame, x, y, flag, layer}.
		public const int
			PI_TYPE		= 0,
			PI_DEPTH	= 2,
			PI_SEB		= 3,
			PI_FRAME	= 4,
			PI_X		= 5,
			PI_Y		= 6,
			PI_LOOP_NUM	= 8,
			PI_ALPHA	= 8;
		// Overlay rows drawn from resGame_ (z-object type 4).
		public const int PT_GLASSES = 4;
		// ChipModel.nodes_ row slots of the pose drawn at a node: offsets and body set.
		public const int
			NODE_OFSX	= 5,
			NODE_OFSY	= 6,
			NODE_OFSZ	= 7,
			NODE_SEB	= 8;
		// Slot of the command code in a script line.
		public const int JOB_SCRIPTID = 0;
		// A helicopter standing on a deck; no code sets it, so helicopters are drawn flying.
		public const int STATE_ON_DECK = 20;
		// Vehicles and idols are drawn from resVehicle_.
		public const int HUMAN_IDOL = TYPE_VEHICLE;

		// Timed facility commands: length in ticks of each code 34..46 and 74..79.
		private static readonly int[][] USE_TIME = {
			new int[] {SCR_EAT, 60}, new int[] {SCR_DRINK, 60}, new int[] {SCR_VENDOR, 60},
			new int[] {SCR_READ, 90}, new int[] {SCR_SLOT, 120}, new int[] {SCR_GOLF, 80},
			new int[] {SCR_DANCE_SINGLE, 120}, new int[] {SCR_DANCE_PAIR, 120},
			new int[] {SCR_TENNIS_SINGLE, 150}, new int[] {SCR_TENNIS_PAIR, 150},
			new int[] {SCR_SMOKE, 60}, new int[] {SCR_POKER, 60}, new int[] {SCR_ROULETTE, 150},
			new int[] {SCR_CHIMPAN_GOLF, 80}, new int[] {SCR_CHIMPAN_SIT_BANANA, 60},
			new int[] {SCR_CHIMPAN_STAND_BANANA, 60}, new int[] {SCR_BRIRILIN_STAND_SLEEP, 90},
			new int[] {SCR_BRIRILIN_SIT_SLEEP, 90}, new int[] {SCR_SUNBATH_DRINK, 90},
		};

		public data.Character GetCharacter()
		{
			return apdat_.characters_[characterIndex_];
		}

		public void ChangeState(int state)
		{
			state_ = state;
			frame_ = 0;
			visitTime_ = 0;
			visitTotalTime_ = 0;
		}

		/// <summary>
		/// Drawn on screen: not hidden, riding or away on an excursion, and standing on a chip
		/// (vehicles, which fly above the decks, need none).
		/// </summary>
		public bool Visible()
		{
			if (state_ == STATE_HIDE || state_ == STATE_RIDE || state_ == STATE_EXCURSION_EXEC)
				return false;
			return type_ == TYPE_VEHICLE || map_.GetMapChip(deck_, x_, y_) != null;
		}

		public int[] GetFirstScript()
		{
			if (script_ == null || script_.Size() == 0)
				return null;
			return (int[])script_.FirstElement();
		}

		/// <summary>
		/// While a command runs, its slot stays as an empty line (SCR_PUT, which removes itself),
		/// so Script() removing its head after the clear takes that slot and not a new command.
		/// </summary>
		public void ClearScript()
		{
			script_.RemoveAllElements();
			if (insertScriptIndex_ != -1) {
				script_.AddElement(new int[] { SCR_PUT });
				insertScriptIndex_ = 1;
			}
		}

		public int SearchScript(int code)
		{
			for (int i = 0; i < script_.Size(); i++) {
				if (((int[])script_.ElementAt(i))[0] == code)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Queues a script line. While a command runs, lines it adds go right after it (in the
		/// order added), so they run before the rest of the script.
		/// </summary>
		private void AddScript(int[] command)
		{
			if (insertScriptIndex_ == -1 || insertScriptIndex_ > script_.Size())
				script_.AddElement(command);
			else
				script_.InsertElementAt(command, insertScriptIndex_++);
		}

		// {code, elapsed, end, charge tick, satisfaction tick, item}; no payment when pay is false.
		private void AddTimedCommand(int code, int item, bool pay)
		{
			int end = 60;
			for (int i = 0; i < USE_TIME.Length; i++) {
				if (USE_TIME[i][0] == code)
					end = USE_TIME[i][1];
			}
			AddScript(new int[] { code, 0, end, pay ? end * 80 / 100 : -1, pay ? end * 30 / 100 : -1, item });
		}

		/// <summary>
		/// Per-tick walk toward (x, y). z picks the pace: 0 walk, above 0 twice as fast, below 0
		/// half speed. True once there.
		/// </summary>
		public bool Move(int x, int y, int z)
		{
			float speed = GetMoveSpeed();
			if (z > 0)
				speed *= 2;
			else if (z < 0)
				speed /= 2;
			float dx = x - x_;
			float dy = y - y_;
			float dist = (float)Math.Sqrt(dx * dx + dy * dy);
			if (dist <= speed) {
				x_ = x;
				y_ = y;
				return true;
			}
			vx_ = dx * speed / dist;
			vy_ = dy * speed / dist;
			return false;
		}

		/// <summary>
		/// Walks from (fromX, fromY) to (x, y) along the two grid axes: first the axis of
		/// directions 1/3 when axisX is true, else the axis of directions 0/2.
		/// </summary>
		public void AddMoveCommand(int fromX, int fromY, int x, int y, int z, bool axisX)
		{
			int dx = x - fromX;
			int dy = y - fromY;
			// A step along the 1/3 axis is (2, 1) per unit, along the 0/2 axis (-2, 1).
			int a = (dx + 2 * dy) / 4;
			int b = (2 * dy - dx) / 4;
			if (axisX)
				AddCommandMove(fromX + 2 * a, fromY + a, z);
			else
				AddCommandMove(fromX - 2 * b, fromY + b, z);
			AddCommandMove(x, y, z);
		}

		public void MoveStart(int x, int y, int z, bool step, int offset)
		{
			int[] cell = map_.GetCellLocation((int)x_, (int)y_);
			Map.RouteNode[][] nodes = null;
			if (map_.CheckDataRange(deck_, cell[0], cell[1]))
				nodes = map_.GetRouteMapDFS(deck_, cell[0], cell[1]);
			MoveStart(x, y, z, step, offset, nodes);
		}

		/// <summary>
		/// Queues the walk to (x, y) over the route map: one move per cell centre (shifted by
		/// offset within the cell) from the start to the goal cell, or to the reachable cell
		/// beside it, then the last step to the point itself (a grid step when step is true).
		/// </summary>
		public void MoveStart(int x, int y, int z, bool step, int offset, Map.RouteNode[][] nodes)
		{
			int[] cell = map_.GetCellLocation(x, y);
			Vector path = new Vector();
			if (nodes != null && map_.CheckDataRange(deck_, cell[0], cell[1])) {
				Map.RouteNode node = nodes[cell[1]][cell[0]];
				if ((node.flag_ & 1) == 0)
					node = apdat_.GetNearNeighborNode(map_, nodes, deck_, cell[0], cell[1], -1);
				while (node != null && node.fromX_ != -1) {
					path.InsertElementAt(node, 0);
					node = nodes[node.fromY_][node.fromX_];
				}
			}
			for (int i = 0; i < path.Size(); i++) {
				Map.RouteNode node = (Map.RouteNode)path.ElementAt(i);
				AddCommandMove(apdat_.GetCellCenter(node.x_, node.y_, offset, offset), z);
			}
			if (step)
				AddCommandMoveStep(x, y, z, dir_ == DIR_RIGHT || dir_ == DIR_LEFT);
			else
				AddCommandMove(x, y, z);
		}

		public void ReturnHome()
		{
			ReturnHome(true);
		}

		/// <summary>
		/// Drops the queue and target and heads for the room; without one a guest goes room
		/// hunting (state 4 leads to 19), staff and vehicles pick their next work. clear also
		/// drops the script, which a running command that removes itself must not do.
		/// </summary>
		public void ReturnHome(bool clear)
		{
			if (clear)
				ClearScript();
			ClearQueue();
			ClearTarget();
			ChangeState(STATE_NORMAL);
			if (home_ != null) {
				visit_ = home_;
				SetTarget(home_.map_, home_.mapchip_.deck_, home_.mapchip_.xi_, home_.mapchip_.yi_, TARGETTYPE_MODEL);
			}
			else if (type_ == TYPE_CUSTOMER) {
				visit_ = null;
				ChangeState(STATE_HOME);
			}
		}

		/// <summary>
		/// Leaves for good: from the ship over the passenger gangway to the port, then to the
		/// port's exit (model 145), where the human is removed. An invited guest on the ship
		/// queues at a heliport (model 57) instead, where the helicopter fetches it (ArriveQueue).
		/// </summary>
		public void ReturnExit()
		{
			ClearScript();
			ClearQueue();
			ClearTarget();
			ChangeState(STATE_NORMAL);
			visit_ = null;
			if (inviteInvest_ != -1 && map_.type_ == 0 && map_.modelTable_[57].Size() > 0) {
				visit_ = (Building)map_.modelTable_[57].FirstElement();
				SetTarget(map_, visit_.mapchip_.deck_, visit_.mapchip_.xi_, visit_.mapchip_.yi_, TARGETTYPE_MODEL);
				if (MoveTarget())
					return;
				ClearTarget();
				visit_ = null;
			}
			flag_ |= FLAG_EXIT;
			if (map_.type_ == 0) {
				Building gangway = map_.GetGangway(123, 1);
				if (gangway == null || apdat_.maps_[1] == null) {
					AddCommandRemove();
					return;
				}
				SetTarget(map_, gangway.mapchip_.deck_, gangway.mapchip_.xi_, gangway.mapchip_.yi_, TARGETTYPE_MODEL);
				bool walk = MoveTarget();
				ClearTarget();
				if (!walk) {
					AddCommandRemove();
					return;
				}
			}
			Vector exits = apdat_.maps_[1].modelTable_[145];
			if (exits.Size() > 0) {
				MapChip mc = ((Building)exits.FirstElement()).mapchip_;
				AddCommandMoveRoute(apdat_.GetCellCenter(mc.xi_, mc.yi_), 0, 0);
			}
			AddCommandRemove();
		}

		public void AddCommandMove(int x, int y, int z) { AddScript(new int[] { SCR_MOVE, x, y, z }); }
		public void AddCommandMove(int x, int y) { AddCommandMove(x, y, 0); }
		public void AddCommandMove(int[] pos, int z) { AddCommandMove(pos[0], pos[1], z); }
		public void AddCommandMoveStep(int x, int y, int z, bool axisX) { AddScript(new int[] { SCR_MOVE_STEP, x, y, z, axisX ? 1 : 0 }); }
		public void AddCommandMoveRoute(int x, int y, int z, int offset) { AddScript(new int[] { SCR_MOVE_ROUTE, x, y, z, offset }); }
		public void AddCommandMoveRoute(int[] pos, int z, int offset) { AddCommandMoveRoute(pos[0], pos[1], z, offset); }
		public void AddCommandRotate(int dir) { AddScript(new int[] { SCR_ROTATE, dir, 0 }); }
		public void AddCommandState(int state) { AddCommandState(state, true); }
		public void AddCommandState(int state, bool change) { AddScript(new int[] { SCR_STATE, state, change ? 1 : 0 }); }
		public void AddCommandRemove() { AddScript(new int[] { SCR_REMOVE }); }
		public void AddCommandWait(int wait) { AddCommandWait(wait, true); }
		public void AddCommandWait(int wait, bool resetFrame) { AddScript(new int[] { SCR_WAIT, wait, resetFrame ? 1 : 0 }); }
		public void AddCommandFukidashi(int id, int time) { AddCommandFukidashi(id, time, 0); }
		public void AddCommandFukidashi(int id, int time, int delay) { AddScript(new int[] { SCR_FUKIDASHI, id, time, delay }); }
		public void AddCommandQueue(int wait) { AddScript(new int[] { SCR_QUEUE, wait }); }
		public void AddCommandFlagOn(int bits) { AddScript(new int[] { SCR_FLAG_ON, bits }); }
		public void AddCommandFlagOff(int bits) { AddScript(new int[] { SCR_FLAG_OFF, bits }); }
		public void AddCommandClearQueue() { AddScript(new int[] { SCR_CLEAR_QUEUE }); }
		public void AddCommandAction() { AddScript(new int[] { SCR_ACTION }); }
		public void AddCommandDeckChange(int deck) { AddScript(new int[] { SCR_DECK_CHANGE, deck }); }
		public void AddCommandMapChange(Map map) { AddScript(new int[] { SCR_MAP_CHANGE, map.type_ }); }
		public void AddCommandExcursionStart() { AddScript(new int[] { SCR_EXCURSION_START }); }
		public void AddCommandDumpPassenger(int arg) { AddScript(new int[] { SCR_DUMP_PASSENGER, arg }); }
		public void AddCommandEat(int item, bool pay) { AddTimedCommand(SCR_EAT, item, pay); }
		public void AddCommandDrink(int item, bool pay) { AddTimedCommand(SCR_DRINK, item, pay); }
		public void AddCommandVendor(int item) { AddTimedCommand(SCR_VENDOR, item, true); }
		public void AddCommandRead(int item, bool pay) { AddTimedCommand(SCR_READ, item, pay); }
		public void AddCommandSlot() { AddTimedCommand(SCR_SLOT, -1, true); }
		public void AddCommandGolf(bool pay) { AddTimedCommand(SCR_GOLF, -1, pay); }
		public void AddCommandDanceSingle() { AddTimedCommand(SCR_DANCE_SINGLE, -1, true); }
		public void AddCommandDancePair() { AddTimedCommand(SCR_DANCE_PAIR, -1, true); }
		public void AddCommandTennisSingle() { AddTimedCommand(SCR_TENNIS_SINGLE, -1, true); }
		public void AddCommandTennisPair() { AddTimedCommand(SCR_TENNIS_PAIR, -1, true); }
		public void AddCommandSmoke(int item) { AddTimedCommand(SCR_SMOKE, item, true); }
		public void AddCommandPoker(int item, bool pay) { AddTimedCommand(SCR_POKER, item, pay); }
		public void AddCommandRoulette() { AddTimedCommand(SCR_ROULETTE, -1, true); }
		public void AddCommandChimpanGolf() { AddTimedCommand(SCR_CHIMPAN_GOLF, -1, true); }
		public void AddCommandChimpanSitBanana() { AddTimedCommand(SCR_CHIMPAN_SIT_BANANA, -1, true); }
		public void AddCommandChimpanStandBanana() { AddTimedCommand(SCR_CHIMPAN_STAND_BANANA, -1, true); }
		public void AddCommandBririlinStandSleep() { AddTimedCommand(SCR_BRIRILIN_STAND_SLEEP, -1, true); }
		public void AddCommandBririlinSitSleep() { AddTimedCommand(SCR_BRIRILIN_SIT_SLEEP, -1, true); }
		public void AddCommandSunbathDrink(int item) { AddTimedCommand(SCR_SUNBATH_DRINK, item, true); }

		/// <summary>
		/// The visit at visit_: ends after end ticks (the model's use time by default), paying
		/// the charge at tick resume and satisfaction at tick back (-1: never).
		/// </summary>
		public void AddCommandVisit(int resume, int back)
		{
			AddCommandVisit(resume, back, visit_ != null ? visit_.model_.useTime_ : 0);
		}

		public void AddCommandVisit(int resume, int back, int end) { AddScript(new int[] { SCR_VISIT, 0, end, resume, back }); }
		public void AddCommandSetVisitNode(int node) { AddScript(new int[] { SCR_SET_VISIT_NODE, node }); }
		public void AddCommandOrder(int item) { AddScript(new int[] { SCR_ORDER, item }); }
		public void AddCommandSetVisitNodeArg(int node, int index, int value) { AddScript(new int[] { SCR_SET_NODE_ARG, node, index, value }); }
		// Takes the goods for 40 ticks, then holds order.
		public void AddCommandGetCommodity(int order) { AddScript(new int[] { SCR_GET_COMMODITY, 0, 40, order }); }
		// At the till from count on, as long as its task (54 ticks); pays at tick 36.
		public void AddCommandRegi(int count) { AddScript(new int[] { SCR_REGI, count, 54 }); }
		public void AddCommandStartNodeQueue(int node) { AddScript(new int[] { SCR_START_NODE_QUEUE, node }); }
		public void AddCommandNodeQueue(int node) { AddScript(new int[] { SCR_NODE_QUEUE, node }); }
		public void AddCommandEmbark() { AddScript(new int[] { SCR_EMBARK, 0, 0 }); }
		public void AddCommandPayVisitCharge() { AddScript(new int[] { SCR_PAY_VISIT_CHARGE }); }
		public void AddCommandPayVisitSatisfaction() { AddScript(new int[] { SCR_PAY_VISIT_SATISFACTION }); }
		public void AddCommandHeadDir(int dir) { AddScript(new int[] { SCR_HEAD_DIR, dir }); }
		public void AddCommandSetQueue(int type, int xi, int yi, int offset, int wait) { AddScript(new int[] { SCR_SET_QUEUE, type, xi, yi, offset, wait, -1, -1 }); }
		public void AddCommandExchangeCall(int node, int dir) { AddScript(new int[] { SCR_EXCHANGE_CALL, node, dir, 0 }); }
		public void AddCommandExchangeCallRecv() { AddScript(new int[] { SCR_EXCHANGE_CALL_RECV }); }
		public void AddCommandExcursion(int country, int gain, int follower, bool boosted) { AddScript(new int[] { SCR_EXCURSION_GAUGE, country, gain, follower, boosted ? 1 : 0 }); }
		public void AddCommandComeInvite(int chara, int invest) { AddScript(new int[] { SCR_COME_INVITE, chara, invest }); }
		public void AddCommandInviteFinish() { AddScript(new int[] { SCR_INVITE_FINISH }); }
		public void AddCommandAscendDescent(int deck) { AddScript(new int[] { SCR_ASCEND_DESCENT, deck, 0 }); }
		public void AddCommandRope(int target, int step) { AddScript(new int[] { SCR_ROPE, target, step }); }
		public void AddCommandClimbUp(int deck) { AddScript(new int[] { SCR_CLIMB_UP, deck, 0, 0 }); }
		public void AddCommandClimbDown(int deck) { AddScript(new int[] { SCR_CLIMB_DOWN, deck, 0, 0 }); }
		public void AddCommandExcursionWait() { AddScript(new int[] { SCR_EXCURSION_WAIT }); }
		public void AddCommandExcursionResult() { AddScript(new int[] { SCR_EXCURSION_RESULT }); }
		public void AddCommandImpression(int id, int time, int delay) { AddScript(new int[] { SCR_IMPRESSION, id, time, delay }); }
	}
}
