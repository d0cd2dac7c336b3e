using data;
using ext.util;
using java.util;
using kairo.unity.util;

namespace game
{
	/// <summary>
	/// A passenger walking on the map. It follows a queue of commands (walk, turn, wait, use a
	/// facility, climb a stair, wait for the elevator or a train, leave); when the queue runs out
	/// Control plans the next ones toward its target: the target's floor is reached by the
	/// elevator that serves it or by the stairs in stairRoute_. A passenger getting off a train
	/// visits facilities while it has hp (spent walking) and money (spent in them) left and then
	/// leaves by an exit wicket, paying the fare; one coming from outside buys a ticket, passes an
	/// enter wicket and waits on its platform (platformNo_) for a train.
	/// </summary>
	public class Human {
		public const int STATUS_STAND = 0;
		public const int STATUS_MOVE = 1;
		public const int MOVING = STATUS_MOVE;
		public const int STATUS_USE = 2;
		public const int STATUS_WAIT_TRAIN = 3;

		/// <summary>Flag: hidden (inside a facility or a closed elevator).</summary>
		public const int HIDDEN = 0x8;
		/// <summary>Flag: came in from the edge of the map.</summary>
		public const int FROM_OUTSIDE = 0x10;
		/// <summary>Flag: a special passenger in no hurry (given more hp and money).</summary>
		public const int NO_RUSH = 0x20;
		/// <summary>Flag: a character not found yet.</summary>
		public const int NOT_FOUND = 0x200;

		public const int CMD_MOVE = 0;
		public const int CMD_ROTATE = 1;
		public const int CMD_WAIT = 2;
		public const int CMD_REMOVE = 3;
		public const int CMD_QUEUE = 4;
		public const int CMD_USE = 5;
		public const int CMD_CLIMB = 6;
		public const int CMD_ARRIVE = 7;
		public const int CMD_WAIT_TRAIN = 8;

		private const int USE_FRAME = 90;
		private const int SATISFACTION_SHOW_FRAME = 60;

		private static main.AppData apdat_;
		private static int nextId_;

		public int id_;
		public Map map_;
		public int characterIndex_;
		public int floor_;
		public float x_;
		public float y_;
		public int dir_;
		public int flag_;
		public int state_;
		public int platformNo_;
		public bool queueing_;
		public int queueXi_;
		public int queueYi_;
		public int targetFloor_;
		public int targetXi_;
		public int targetYi_;
		public int targetRoute_;
		public ChipModel targetModel_;
		public Vector<StairNode> stairRoute_;
		public Building building_;
		private Building lastFacility_;
		public int depth_;
		public int drawX_;
		public int drawY_;
		public int seb_;
		public int frame_;
		public int overwriteSeb_;
		public int alpha_;
		public int color_;
		public int hp_;
		public int money_;
		public int hpCost_;
		public int satisfaction_;
		public bool satisfied_;
		public Vector<int> satisfactionAddBuffer_;
		private int satisfactionFrame_;
		private Vector<int[]> commands_;
		private int walkFrame_;
		private float walked_;
		private int climbHeight_;
		private int failCount_;

		static Human() {
			apdat_ = main.AppData.GetInstance();
		}

		public Human(Map map, int characterIndex) {
			id_ = nextId_++;
			map_ = map;
			characterIndex_ = characterIndex;
			stairRoute_ = new Vector<StairNode>();
			satisfactionAddBuffer_ = new Vector<int>();
			commands_ = new Vector<int[]>();
			platformNo_ = -1;
			queueXi_ = -1;
			queueYi_ = -1;
			targetFloor_ = -1;
			overwriteSeb_ = -1;
			alpha_ = 255;
			color_ = -1;
			state_ = STATUS_STAND;
			var chara = GetCharacter();
			hp_ = chara.GetHp();
			money_ = chara.GetMoney();
		}

		public Character GetCharacter() {
			return apdat_.characters_[characterIndex_];
		}

		public bool Check(int flag) {
			return BitUtil.Check(flag_, flag);
		}

		public void BitOn(int flag) {
			flag_ |= flag;
		}

		public void BitOff(int flag) {
			flag_ &= ~flag;
		}

		public bool Visible() {
			return !Check(HIDDEN);
		}

		public void SetPosition(int x, int y, int dir) {
			x_ = x;
			y_ = y;
			if (dir >= 0) {
				dir_ = dir;
			}
		}

		public void ChangeState(int state) {
			state_ = state;
		}

		public void RaiseHp(int value) {
			hp_ += value;
		}

		public void RaiseMoney(int value) {
			money_ += value;
		}

		public int GetSatisfactionRate() {
			return main.AppData.Clamp(satisfaction_, 0, 100);
		}

		private void AddSatisfaction(int value) {
			if (value <= 0) {
				return;
			}
			value = value * GetCharacter().satisfactionRate_ / 100;
			satisfaction_ = main.AppData.ClampMax(satisfaction_ + value, 100);
			apdat_.save_.ints[(int)SaveData.INT.SatisfactionYear] += value;
			int toExp = GetCharacter().GetSatisfactionToExp();
			satisfied_ = satisfaction_ >= (toExp > 0 ? toExp : 100);
			satisfactionAddBuffer_.Add(value);
			satisfactionFrame_ = 0;
		}

		/// <summary>
		/// The icon over a target customer: 0 on the way to a facility, 1 to a train, 2 leaving.
		/// </summary>
		public int GetDestState() {
			if (platformNo_ != -1 && Check(FROM_OUTSIDE)) {
				return 1;
			}
			if (targetModel_ != null && targetModel_.type_ == ModelType.EXIT_WICKET) {
				return 2;
			}
			return 0;
		}

		/// <summary>
		/// Height above the ground plane: the floor, the elevator cabin while riding, or the
		/// climb in between two floors.
		/// </summary>
		public int GetHeight() {
			foreach (Elevator e in map_.elevators_) {
				if (e.IsRiding(this)) {
					return e.GetHeight() - 12;
				}
			}
			return Map.GetFloorHeight(floor_) + climbHeight_;
		}

		// ---- targets -------------------------------------------------------------------------

		/// <summary>
		/// Sets where to go and plans the way there (route: Route.NONE to use what is there).
		/// </summary>
		public void SetTarget(Map map, int floor, int xi, int yi, int route) {
			map_ = map;
			targetFloor_ = floor;
			targetXi_ = xi;
			targetYi_ = yi;
			targetRoute_ = route;
			var mc = map.GetMapChipAt(floor, xi, yi);
			targetModel_ = mc == null ? null : mc.GetModel();
			hpCost_ = 0;
			ChangeState(STATUS_MOVE);
			ClearScript();
			MoveTarget();
		}

		public void ClearTarget() {
			targetFloor_ = -1;
			targetModel_ = null;
			stairRoute_.RemoveAllElements();
		}

		/// <summary>
		/// The target is still there: the same model stands on the target cell.
		/// </summary>
		public bool CheckTarget() {
			if (targetFloor_ < 0 || targetModel_ == null) {
				return false;
			}
			var mc = map_.GetMapChipAt(targetFloor_, targetXi_, targetYi_);
			return mc != null && mc.GetModel().id_ == targetModel_.id_;
		}

		/// <summary>
		/// Standing on the target's floor and land.
		/// </summary>
		public bool IsTargetLand() {
			if (floor_ != targetFloor_) {
				return false;
			}
			var here = map_.GetMapChip(floor_, x_, y_);
			var target = map_.GetMapChipAt(targetFloor_, targetXi_, targetYi_);
			if (here == null || target == null) {
				return true;
			}
			return here.landId_ == target.landId_;
		}

		/// <summary>
		/// Plans the commands from here to the target: to its floor by an elevator or the stairs,
		/// then to the cell. False when there is no target or no way.
		/// </summary>
		public bool MoveTarget() {
			if (!CheckTarget()) {
				return false;
			}
			if (floor_ == targetFloor_) {
				stairRoute_.RemoveAllElements();
				var c = apdat_.GetCellCenter(targetXi_, targetYi_);
				AddCommandMove(c[0], c[1], 0);
				AddCommand(CMD_ARRIVE);
				return true;
			}
			if (stairRoute_.IsEmpty() || !IsRouteFrom(floor_)) {
				if (!PlanRoute()) {
					return false;
				}
			}
			if (stairRoute_.IsEmpty()) {
				return QueueElevator(FindElevator(floor_, targetFloor_));
			}
			var sn = stairRoute_.FirstElement();
			int from = sn.dir_ == 0 ? sn.stair_.GetLowerFloor() : sn.stair_.GetUpperFloor();
			if (from != floor_) {
				// The stairs start on another floor, reached by the elevator first.
				return QueueElevator(FindElevator(floor_, from));
			}
			var start = sn.dir_ == 0 ? sn.stair_.downStairStartChip_ : sn.stair_.upStairStartChip_;
			var p = start.GetCenter();
			AddCommandMove(p[0], p[1], 0);
			AddCommand(CMD_CLIMB);
			return true;
		}

		private bool IsRouteFrom(int floor) {
			var sn = stairRoute_.FirstElement();
			return (sn.dir_ == 0 ? sn.stair_.GetLowerFloor() : sn.stair_.GetUpperFloor()) == floor
				|| FindElevator(floor, sn.dir_ == 0 ? sn.stair_.GetLowerFloor() : sn.stair_.GetUpperFloor()) != null;
		}

		private Elevator FindElevator(int from, int to) {
			foreach (Elevator e in map_.elevators_) {
				int min = map_.GetElevatorFloorMin(e);
				int max = map_.GetElevatorFloorMax(e);
				if (from >= min && from <= max && to >= min && to <= max) {
					var mc = map_.GetMapChipAt(from, e.GetXi(), e.GetYi());
					if (mc != null && !mc.IsConstructing()) {
						return e;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// The stairs to take, floor by floor; an elevator that serves the target floor directly
		/// needs none.
		/// </summary>
		private bool PlanRoute() {
			stairRoute_.RemoveAllElements();
			if (FindElevator(floor_, targetFloor_) != null) {
				return true;
			}
			// From each floor reachable by an elevator (or this one), try the stairs.
			var starts = new Vector<int>();
			starts.Add(floor_);
			foreach (Elevator e in map_.elevators_) {
				int min = map_.GetElevatorFloorMin(e);
				int max = map_.GetElevatorFloorMax(e);
				if (floor_ >= min && floor_ <= max) {
					for (int f = min; f <= max; f++) {
						if (!starts.Contains(f)) {
							starts.Add(f);
						}
					}
				}
			}
			foreach (int start in starts) {
				var route = PlanStairs(start, targetFloor_);
				if (route != null) {
					foreach (var sn in route) {
						stairRoute_.Add(sn);
					}
					return true;
				}
			}
			return false;
		}

		private Vector<StairNode> PlanStairs(int from, int to) {
			var route = new Vector<StairNode>();
			int cur = from;
			while (cur != to) {
				int dir = to > cur ? 0 : 1;
				Stair found = null;
				foreach (Stair s in map_.stairs_) {
					if (s.GetModel().type_ != ModelType.STAIR || s.building_.IsConstructing()) {
						continue;
					}
					if ((dir == 0 && s.GetLowerFloor() == cur) || (dir == 1 && s.GetUpperFloor() == cur)) {
						found = s;
						break;
					}
				}
				if (found == null) {
					return null;
				}
				route.Add(new StairNode(found, dir));
				cur = dir == 0 ? found.GetUpperFloor() : found.GetLowerFloor();
			}
			return route;
		}

		private bool QueueElevator(Elevator e) {
			if (e == null) {
				return false;
			}
			var p = apdat_.GetCellCenter(e.GetXi() + 1, e.GetYi());
			AddCommandMove(p[0], p[1], 0);
			AddCommand(CMD_QUEUE, e.GetXi(), e.GetYi());
			return true;
		}

		/// <summary>
		/// Chooses what to do after mc: another facility while hp and money last, else an exit
		/// wicket, else leave at once.
		/// </summary>
		public void GoToNextFacility(MapChip mc) {
			if (mc == null) {
				mc = map_.GetMapChip(floor_, x_, y_);
			}
			if (mc == null) {
				AddCommandRemove();
				return;
			}
			if (hp_ > 0 && money_ > 0 && !Check(FROM_OUTSIDE)) {
				var facilities = map_.GetConnectedFacilities(mc).Where(b => !b.IsConstructing()
					&& !b.IsWanted() && !b.IsFull() && b != lastFacility_
					&& (b.GetStockMax() == 0 || b.GetStock() > 0));
				var next = apdat_.ChooseBestFacility(facilities, GetCharacter(), lastFacility_);
				if (next != null) {
					var t = next.mapchip_;
					SetTarget(map_, t.floor_, t.xi_, t.yi_, Route.NONE);
					return;
				}
			}
			if (Check(FROM_OUTSIDE) && platformNo_ != -1) {
				GoToPlatform();
				return;
			}
			var wicket = Nearest(map_.exitWickets_, mc);
			if (wicket != null) {
				var t = wicket.mapchip_;
				SetTarget(map_, t.floor_, t.xi_, t.yi_, Route.NONE);
				return;
			}
			AddCommandRemove();
		}

		private Building Nearest(Vector<Building> buildings, MapChip mc) {
			Building best = null;
			int bestDist = int.MaxValue;
			foreach (Building b in buildings) {
				if (b.IsConstructing() || b.mapchip_.landId_ != mc.landId_) {
					continue;
				}
				var t = b.mapchip_;
				int d = System.Math.Abs(t.xi_ - mc.xi_) + System.Math.Abs(t.yi_ - mc.yi_) + System.Math.Abs(t.floor_ - mc.floor_) * 20;
				if (d < bestDist) {
					bestDist = d;
					best = b;
				}
			}
			return best;
		}

		private void GoToPlatform() {
			var pl = map_.GetPlatform(platformNo_);
			if (pl == null) {
				AddCommandRemove();
				return;
			}
			var r = pl.RectLeftUpBase;
			int xi = r.x + Lib.Random(System.Math.Max(r.width, 1));
			int yi = r.y + Lib.Random(System.Math.Max(r.height, 1));
			SetTarget(map_, pl.floor_, xi, yi, Route.BOARD);
		}

		/// <summary>
		/// Reached the target cell: use the facility, the ticket machine or a wicket, or wait for
		/// the train.
		/// </summary>
		private void Arrive() {
			if (!CheckTarget()) {
				GoToNextFacility(null);
				return;
			}
			var mc = map_.GetMapChipAt(targetFloor_, targetXi_, targetYi_);
			if (targetRoute_ == Route.BOARD) {
				ChangeState(STATUS_WAIT_TRAIN);
				AddCommand(CMD_WAIT_TRAIN);
				return;
			}
			var b = mc.building_;
			if (b == null || b.IsConstructing() || b.IsWanted()) {
				GoToNextFacility(mc);
				return;
			}
			int type = b.model_.type_;
			if (type == ModelType.EXIT_WICKET) {
				b.AddVisitor(this);
				b.RemoveVisitor(this);
				b.AddReward(GetFare(b));
				apdat_.save_.ints[(int)SaveData.INT.ExitPeopleNum]++;
				GainExp();
				var appearChip = map_.humanAppearChips_.Where(c => c.landId_ == mc.landId_ && c.floor_ == mc.floor_).Random();
				if (appearChip != null) {
					var p = appearChip.GetCenter();
					AddCommandMove(p[0], p[1], 0);
				}
				AddCommandRemove();
				return;
			}
			if (type == ModelType.TICKET_MACHINE || type == ModelType.ENTER_WICKET) {
				b.AddVisitor(this);
				b.RemoveVisitor(this);
				b.AddReward(b.GetCharge());
				AddCommandWait(10);
				if (type == ModelType.TICKET_MACHINE) {
					var wicket = Nearest(map_.enterWickets_, mc);
					if (wicket != null) {
						var t = wicket.mapchip_;
						SetTarget(map_, t.floor_, t.xi_, t.yi_, Route.NONE);
						return;
					}
				}
				if (type == ModelType.ENTER_WICKET) {
					GetCharacter().enterNumYearly_++;
				}
				GoToPlatform();
				return;
			}
			// A facility: go in and use it.
			if (b.IsFull()) {
				AddCommandWait(30);
				AddCommand(CMD_ARRIVE);
				return;
			}
			building_ = b;
			b.AddVisitor(this);
			b.eventCornerChara_ = characterIndex_;
			BitOn(HIDDEN);
			ChangeState(STATUS_USE);
			int speed = main.AppData.ClampMin(b.model_.animSpeedRate_, 1);
			AddCommand(CMD_USE, USE_FRAME * 100 / speed);
		}

		/// <summary>
		/// The fare paid at the exit wicket: the wicket's own fare and, for one who came by train,
		/// a fare of its route, by the character's fare rate.
		/// </summary>
		private int GetFare(Building wicket) {
			int fare = wicket.GetFare();
			var pl = map_.GetPlatform(platformNo_);
			if (pl != null && pl.Route != -1) {
				var route = apdat_.routeData_[pl.Route];
				fare += Lib.Random(route.GetFareMin(), System.Math.Max(route.GetFareMax(), route.GetFareMin()));
			}
			return fare * GetCharacter().fareRate_ / 100;
		}

		/// <summary>
		/// Leaves the facility: pays, adds its reward, takes one from its stock, and gets
		/// satisfaction from its quality.
		/// </summary>
		private void EndUse() {
			var b = building_;
			building_ = null;
			BitOff(HIDDEN);
			ChangeState(STATUS_MOVE);
			if (b == null) {
				return;
			}
			b.RemoveVisitor(this);
			lastFacility_ = b;
			int charge = b.GetCharge();
			money_ -= main.AppData.ClampMin(charge, 1);
			switch (b.GetRewardType()) {
				case 1: b.AddReward(charge); break;
				case 2: b.AddReward(1); break;
				case 4: b.AddReward(1); break;
			}
			b.UseStock();
			// Uses by the model's level-up character bring the facility's next level nearer.
			var model = b.model_;
			if (model.levelTermChara_ == GetCharacter().id_ && model.level_ < model.levelMax_) {
				model.remainingUseCountToLevelUp_--;
				if (model.remainingUseCountToLevelUp_ <= 0) {
					model.LevelUp();
				}
			}
			int quality = b.GetQuality();
			var item = b.GetAttachedItem();
			if (item != null && item.type_ == ItemData.TYPE_SATISFACTION_UP) {
				quality *= 2;
			}
			AddSatisfaction(quality / 10 + 1);
			b.LeavePresent(this);
			GoToNextFacility(b.mapchip_);
		}

		/// <summary>
		/// A customer leaving satisfied enough turns its satisfaction into experience and levels
		/// up as far as its cap allows.
		/// </summary>
		private void GainExp() {
			var chara = GetCharacter();
			if (chara.type_ != Character.TYPE_CUSTOMER || !satisfied_) {
				return;
			}
			chara.exp_ += satisfaction_;
			while (chara.exp_ >= chara.GetLevelExp() && !chara.IsMaxLevel() && !chara.IsLevelLocked()) {
				chara.exp_ -= chara.GetLevelExp();
				int exp = chara.exp_;
				chara.LevelUp(true, true);
				chara.exp_ = exp;
			}
			if (chara.IsMaxLevel() || chara.IsLevelLocked()) {
				chara.exp_ = main.AppData.ClampMax(chara.exp_, chara.GetLevelExp());
			}
		}

		/// <summary>
		/// Waiting on the platform for a train.
		/// </summary>
		public bool IsWaitingTrain() {
			return state_ == STATUS_WAIT_TRAIN;
		}

		// ---- commands ------------------------------------------------------------------------

		private void AddCommand(params int[] cmd) {
			commands_.Add(cmd);
		}

		public void AddCommandMove(int x, int y, int flag) {
			AddCommand(CMD_MOVE, x, y, flag);
		}

		public void AddCommandMoveRoute(int[] pos) {
			AddCommand(CMD_MOVE, pos[0], pos[1], 0);
		}

		public void AddCommandRotate(int dir) {
			AddCommand(CMD_ROTATE, dir);
		}

		public void AddCommandWait(int frames) {
			AddCommand(CMD_WAIT, frames);
		}

		public void AddCommandRemove() {
			AddCommand(CMD_REMOVE);
		}

		public void InsertCommandMove(int x, int y, int flag) {
			commands_.InsertElementAt(new int[] { CMD_MOVE, x, y, flag }, 0);
		}

		public void InsertCommandWait(int frames) {
			commands_.InsertElementAt(new int[] { CMD_WAIT, frames }, 0);
		}

		public void RemoveCommand(int cmd) {
			for (int i = commands_.Size() - 1; i >= 0; i--) {
				if (commands_.ElementAt(i)[0] == cmd) {
					commands_.RemoveElementAt(i);
				}
			}
			if (cmd == CMD_QUEUE) {
				queueing_ = false;
			}
		}

		/// <summary>
		/// Leaves the elevator queue.
		/// </summary>
		public void ClearQueue() {
			RemoveCommand(CMD_QUEUE);
			queueing_ = false;
			queueXi_ = -1;
			queueYi_ = -1;
		}

		/// <summary>
		/// Drops every planned command (a remove order stays).
		/// </summary>
		public void ClearScript() {
			bool remove = false;
			foreach (int[] c in commands_) {
				if (c[0] == CMD_REMOVE) {
					remove = true;
				}
			}
			commands_.RemoveAllElements();
			climbHeight_ = 0;
			if (remove) {
				AddCommandRemove();
			}
		}

		// ---- frame ---------------------------------------------------------------------------

		/// <summary>
		/// Plans when there is nothing to do.
		/// </summary>
		public void Control() {
			if (!commands_.IsEmpty() || building_ != null) {
				return;
			}
			foreach (Elevator e in map_.elevators_) {
				if (e.IsRiding(this)) {
					return;
				}
			}
			if (targetFloor_ >= 0 && MoveTarget()) {
				failCount_ = 0;
				return;
			}
			// With no way to anything, the human gives up and leaves.
			if (++failCount_ > 3) {
				AddCommandRemove();
				return;
			}
			GoToNextFacility(null);
		}

		/// <summary>
		/// Runs the current command; false when the human is to be removed from the map.
		/// </summary>
		public bool Update() {
			if (GetCharacter().state_ == (int)Character.State.Unfinded) {
				BitOn(NOT_FOUND);
			} else {
				BitOff(NOT_FOUND);
			}
			if (!satisfactionAddBuffer_.IsEmpty()) {
				satisfactionFrame_++;
				if (satisfactionFrame_ >= SATISFACTION_SHOW_FRAME) {
					satisfactionAddBuffer_.RemoveElementAt(0);
					satisfactionFrame_ = 0;
				}
			}
			if (commands_.IsEmpty()) {
				frame_ = 0;
				return true;
			}
			int[] cmd = commands_.FirstElement();
			switch (cmd[0]) {
				case CMD_MOVE:
					if (Walk(cmd[1], cmd[2])) {
						commands_.RemoveElementAt(0);
					}
					break;
				case CMD_ROTATE:
					dir_ = cmd[1];
					commands_.RemoveElementAt(0);
					break;
				case CMD_WAIT:
					frame_ = 0;
					if (--cmd[1] <= 0) {
						commands_.RemoveElementAt(0);
					}
					break;
				case CMD_REMOVE:
					if (building_ != null) {
						building_.RemoveVisitor(this);
					}
					return false;
				case CMD_QUEUE:
					frame_ = 0;
					if (!queueing_) {
						queueing_ = true;
						queueXi_ = cmd[1];
						queueYi_ = cmd[2];
						foreach (Elevator e in map_.elevators_) {
							if (e.GetXi() == queueXi_ && e.GetYi() == queueYi_) {
								e.OnRequest(floor_);
							}
						}
					}
					break;
				case CMD_USE:
					if (--cmd[1] <= 0) {
						commands_.RemoveElementAt(0);
						EndUse();
					}
					break;
				case CMD_CLIMB:
					Climb();
					break;
				case CMD_ARRIVE:
					commands_.RemoveElementAt(0);
					Arrive();
					break;
				case CMD_WAIT_TRAIN:
					frame_ = 0;
					break;
			}
			seb_ = dir_;
			return true;
		}

		/// <summary>
		/// One step toward (x, y) at the character's speed; true on arrival.
		/// </summary>
		private bool Walk(int x, int y) {
			float dx = x - x_;
			float dy = y - y_;
			float dist = (float)System.Math.Sqrt(dx * dx + dy * dy);
			float speed = 1.5f * GetCharacter().moveSpeed_ / 100f;
			if (speed <= 0f) {
				speed = 1.5f;
			}
			if (dist <= speed) {
				x_ = x;
				y_ = y;
				return true;
			}
			x_ += dx / dist * speed;
			y_ += dy / dist * speed;
			// Walking wears: one hp for each cell's width walked.
			walked_ += speed;
			if (walked_ >= 60f) {
				walked_ -= 60f;
				hp_--;
				hpCost_++;
			}
			// Facing as Map.DIRECT: 0 (-y) is up-right on screen, 1 (+x) down-right, 2 (+y)
			// down-left, 3 (-x) up-left.
			if (dx >= 0) {
				dir_ = dy < 0 ? 0 : 1;
			} else {
				dir_ = dy < 0 ? 3 : 2;
			}
			walkFrame_++;
			frame_ = walkFrame_ / 6 % 2;
			return false;
		}

		/// <summary>
		/// Goes along the first stair of the route: walks to the other end while rising or
		/// sinking by one floor, then stands on the new floor.
		/// </summary>
		private void Climb() {
			if (stairRoute_.IsEmpty()) {
				commands_.RemoveElementAt(0);
				return;
			}
			var sn = stairRoute_.FirstElement();
			var end = sn.dir_ == 0 ? sn.stair_.upStairStartChip_ : sn.stair_.downStairStartChip_;
			var p = end.GetCenter();
			int fh = Map.floorHeight_;
			int from = sn.dir_ == 0 ? sn.stair_.GetLowerFloor() : sn.stair_.GetUpperFloor();
			floor_ = from;
			bool arrived = Walk(p[0], p[1]);
			var start = sn.dir_ == 0 ? sn.stair_.downStairStartChip_ : sn.stair_.upStairStartChip_;
			var s = start.GetCenter();
			float total = (float)System.Math.Sqrt((p[0] - s[0]) * (p[0] - s[0]) + (p[1] - s[1]) * (p[1] - s[1]));
			float left = (float)System.Math.Sqrt((p[0] - x_) * (p[0] - x_) + (p[1] - y_) * (p[1] - y_));
			int rate = total <= 0f ? 100 : (int)((total - left) * 100 / total);
			climbHeight_ = (sn.dir_ == 0 ? fh : -fh) * rate / 100;
			if (arrived) {
				climbHeight_ = 0;
				floor_ = end.floor_;
				stairRoute_.RemoveElementAt(0);
				commands_.RemoveElementAt(0);
				MoveTarget();
			}
		}

		public void UpdatePaintInfo(int offX, int offY) {
			var mc = map_.GetMapChip(floor_, x_, y_);
			if (mc == null) {
				return;
			}
			var c = mc.GetCenter();
			depth_ = mc.depth_ + 500 + (int)(y_ - c[1]);
		}
	}
}
