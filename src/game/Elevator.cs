/*
 * Simulates an elevator at one map cell, and also defines EntranceInfo for saving entrance chips.
 * Update steps a state machine once per frame. STAY waits for a queued floor. OPEN runs a few
 * frames, then lets riders off and boards queued humans. WAIT holds the doors, CLOSE picks the
 * next move from the head of the floor queue and hides riders, and MOVE arrives at the dequeued
 * floor and shows riders again. Requests enter a FIFO queue without duplicates, from OnRequest or
 * from boarding humans. Only position, floors, frame, state and direction are saved.
 */
using ext.util;
using form;
using java.io;
using java.lang;
using java.util;
using kairo.unity.graph;
using kairo.unity.util;
using System;
using System.Collections.Generic;

namespace game
{
	public class Elevator {
		/// <summary>
		/// States, numbered consecutively from 0.
		/// </summary>
		public const int STATE_OPEN = 0;
		public const int STATE_WAIT = STATE_OPEN + 1;
		public const int STATE_CLOSE = STATE_WAIT + 1;
		public const int STATE_MOVE = STATE_CLOSE + 1;
		public const int STATE_STAY = STATE_MOVE + 1;

		/// <summary>
		/// Frames spent in each timed state before moving on.
		/// </summary>
		private const int OPEN_FRAME = 3;
		private const int WAIT_FRAME = 20;
		private const int CLOSE_FRAME = 3;
		private const int MOVE_FRAME = 2;

		private static main.AppData apdat_;
		private int xi_;
		private int yi_;
		private int baseFloor_;
		private int currentFloor_;
		private int frame_;
		private int state_;
		/// <summary>
		/// 0 when heading to a higher floor number, 2 when heading lower.
		/// </summary>
		private int moveDir_;
		private Vector<Human> humans_;
		private System.Collections.Generic.Queue<int> queue_;
		private Map map_;

		public Elevator(Map map)
			: this(map, 0, 0, 0) {
		}

		public Elevator(Map map, int floor, int xi, int yi) {
			map_ = map;
			baseFloor_ = floor;
			xi_ = xi;
			yi_ = yi;
			currentFloor_ = floor;
			state_ = Elevator.STATE_STAY;
			moveDir_ = 0;
			humans_ = new Vector<Human>();
			queue_ = new System.Collections.Generic.Queue<int>();
		}

		static Elevator() {
			Elevator.apdat_ = main.AppData.GetInstance();
		}

		/// <summary>
		/// While moving, eases an offset between 0 and one floor height, signed by direction; in
		/// any other state the offset is 0.
		/// </summary>
		private int GetLocalHeight() {
			if (state_ == Elevator.STATE_MOVE) {
				var floorHeight = Map.floorHeight_;
				var offset = moveDir_ == 0 ? floorHeight : -floorHeight;
				return Graph.Easing(0, offset, 10, frame_, 80);
			}
			return 0;
		}

		/// <summary>
		/// Car height is floor height × current floor, plus the moving offset, plus 12.
		/// </summary>
		public int GetHeight() {
			return GetFloorHeight(currentFloor_) + GetLocalHeight() + 12;
		}

		/// <summary>
		/// Boards a human only while the doors wait, and only if that human is queued at this cell
		/// on the current floor.
		/// </summary>
		public bool TakeHuman(Human h) {
			if (state_ != Elevator.STATE_WAIT) {
				return false;
			}
			if (h.floor_ != currentFloor_ || h.queueXi_ != xi_ || h.queueYi_ != yi_) {
				return false;
			}

			// 行列状態をクリア
			if (h.queueing_) {
				h.RemoveCommand(Human.CMD_QUEUE);
			}
			h.ClearQueue();
			h.ChangeState(Human.STATUS_STAND);

			// 上下の方法で分ける
			var mc = map_.GetMapChipAt(h.floor_, xi_, yi_);
			// The chip frame chooses the in-car spot: 1 for going up, 2 for going down. Any other
			// value adds no move.
			var dir = mc.GetFrame();
			if (dir == 1) {
				// 上に行くのでエレベータ内で右のマップチップに移動
				var point = apdat_.GetCellCenter(xi_ - 1, yi_ - 1);
				var xpos = point[0] + 14;
				var ypos = point[1] + 18;
				h.AddCommandMove(xpos, ypos, 0);
				h.AddCommandRotate(1);
			} else if (dir == 2) {
				// 下に行くのでエレベータ内で左のマップチップに移動
				var point = apdat_.GetCellCenter(xi_ - 1, yi_ - 1);
				var xpos = point[0] - 15;
				var ypos = point[1] + 14;
				h.AddCommandMove(xpos, ypos, 0);
				h.AddCommandRotate(2);
			}

			humans_.Add(h);

			// 乗降客が乗った場合、新しいリクエストを追加
			var requestFloor = -1;
			// Without a stair route, the request is the human's target floor if the elevator
			// serves it. Otherwise it is the start floor of the first stair segment, down or up by
			// its dir_.
			if (h.stairRoute_.IsEmpty()) {
				var min = map_.GetElevatorFloorMin(this);
				var max = map_.GetElevatorFloorMax(this);
				if (h.targetFloor_ >= min && h.targetFloor_ <= max) {
					requestFloor = h.targetFloor_;
				}
			} else {
				var sn = h.stairRoute_.FirstElement();
				if (sn.dir_ == 0) {
					requestFloor = sn.stair_.downStairStartChip_.floor_;
				} else {
					requestFloor = sn.stair_.upStairStartChip_.floor_;
				}
			}
			if (requestFloor != -1 && !queue_.Contains(requestFloor)) {
				EnqueueFloor(requestFloor);
			}

			return true;
		}

		/// <summary>
		/// Tries every moving or queueing human; TakeHuman rejects those not at this door.
		/// </summary>
		private void TakeHumans() {
			foreach (var h in map_.allHumans_) {
				if (h.state_ == Human.MOVING || h.queueing_) {
					TakeHuman(h);
				}
			}
		}

		/// <summary>
		/// Re-routes a rider who has no target from the base chip, then adds a wait and a step out
		/// of the car, whose direction follows the chip frame.
		/// </summary>
		private void DownHuman(Human h, int wait) {
			var baseChip = map_.GetMapChipAt(baseFloor_, xi_, yi_);
			if (!h.MoveTarget()) {
				h.ChangeState(Human.STATUS_MOVE);
				h.ClearQueue();
				h.ClearScript();
				h.GoToNextFacility(baseChip);
			}

			var dir = baseChip.GetFrame();
			h.InsertCommandWait(wait);
			if (dir == 1) {
				h.InsertCommandMove((int)h.x_ + 30, (int)h.y_ + 15, 0);
			} else if (dir == 2) {
				h.InsertCommandMove((int)h.x_ - 16, (int)h.y_ + 8, 0);
			}
		}

		private void DownHumans() {
			var removeHumans = new Vector<Human>();
			var downHumans = new Vector<Human>();

			// A rider leaves when it has no target, targets land, cannot reach its target land
			// from any served floor, or has reached the start floor of its next stair segment.
			foreach (var h in humans_) {
				if (!h.CheckTarget()) {
					downHumans.Add(h);
					removeHumans.Add(h);
				} else if (h.IsTargetLand()) {
					downHumans.Add(h);
					removeHumans.Add(h);
				} else if (h.stairRoute_.IsEmpty()) {
					// 階段の経路がなくなった => エレベータで着いたとき
					var isFound = false;
					var mcTarget = map_.floor_[h.targetFloor_].mapchips_[h.targetYi_][h.targetXi_];
					var landId = mcTarget.landId_;
					var min = map_.GetElevatorFloorMin(this);
					var max = map_.GetElevatorFloorMax(this);
					for (var i = min; i <= max; i++) {
						var mc = map_.GetMapChipAt(i, xi_, yi_);
						if (mc.landId_ == landId) {
							isFound = true;
							break;
						}
					}
					if (!isFound) {
						downHumans.Add(h);
						removeHumans.Add(h);
					}
				} else {
					// 経路の先頭が同じ => エレベータで着いた場合
					var sn = h.stairRoute_.FirstElement();
					if ((sn.dir_ == 0 ? sn.stair_.downStairStartChip_ : sn.stair_.upStairStartChip_).floor_ == currentFloor_) {
						downHumans.Add(h);
						removeHumans.Add(h);
					}
				}
			}

			for (var i = 0; i < downHumans.Size(); i++) {
				var h = downHumans.ElementAt(i);
				// The wait step depends only on the number leaving; rider i waits i times that
				// step, so riders exit one after another.
				var wait = Graph.Easing(5, 0, 100, downHumans.Size(), 0);
				DownHuman(h, i * wait);
			}
			downHumans.RemoveAllElements();

			// Removal runs after the loop so humans_ is not changed while being iterated.
			foreach (var h in removeHumans) {
				humans_.Remove(h);
			}
			removeHumans.RemoveAllElements();
		}

		private void Open() {
			frame_++;
			if (frame_ >= OPEN_FRAME) {
				frame_ = 0;
				state_ = Elevator.STATE_WAIT;
				// Riders leave before new passengers board, so boarders are not checked for exit
				// on the same stop.
				DownHumans();
				TakeHumans();
			}
		}

		private void Wait() {
			frame_++;
			if (frame_ >= WAIT_FRAME) {
				frame_ = 0;
				state_ = Elevator.STATE_CLOSE;
			}
		}

		private void Close() {
			frame_++;
			if (frame_ >= CLOSE_FRAME) {
				frame_ = 0;
				// With an empty queue the car idles. If the queue head is the current floor, the
				// doors reopen and that request is dropped.
				if (queue_.Count == 0) {
					state_ = Elevator.STATE_STAY;
				} else {
					var target = queue_.Peek();
					if (target == currentFloor_) {
						state_ = Elevator.STATE_OPEN;
						map_.OnElevatorArrived(this);
						queue_.Dequeue();
					} else if (target > currentFloor_) {
						state_ = Elevator.STATE_MOVE;
						moveDir_ = 0;
					} else {
						state_ = Elevator.STATE_MOVE;
						moveDir_ = 2;
					}
				}
				// Riders are hidden once the doors close; Move shows them again on arrival.
				map_.OnElevatorClosed(this);
				foreach (Human human in humans_) {
					human.BitOn(Human.HIDDEN);
				}
			}
		}

		private void Move() {
			frame_++;
			// Arrival comes after MOVE_FRAME + 1 updates (3), whatever the distance. The car jumps
			// straight to the queue head.
			if (frame_ <= MOVE_FRAME) {
				return;
			}

			frame_ = 0;
			state_ = Elevator.STATE_OPEN;
			if (queue_.Count > 0) {
				currentFloor_ = queue_.Dequeue();
			}
			map_.OnElevatorArrived(this);
			foreach (var h in humans_) {
				h.floor_ = currentFloor_;
				h.BitOff(Human.HIDDEN);
			}
		}

		/// <summary>
		/// Starts service from idle, using the same choice as Close.
		/// </summary>
		private void Stay() {
			if (queue_.Count == 0) {
				return;
			}

			var target = queue_.Peek();
			frame_ = 0;
			if (target == currentFloor_) {
				state_ = Elevator.STATE_OPEN;
				map_.OnElevatorArrived(this);
				queue_.Dequeue();
			} else if (target > currentFloor_) {
				state_ = Elevator.STATE_MOVE;
				moveDir_ = 0;
			} else {
				state_ = Elevator.STATE_MOVE;
				moveDir_ = 2;
			}
		}

		public void Update() {
			switch (state_) {
				case STATE_OPEN: Open(); break;
				case STATE_WAIT: Wait(); break;
				case STATE_CLOSE: Close(); break;
				case STATE_MOVE: Move(); break;
				case STATE_STAY: Stay(); break;
			}
		}

		public void OnRequest(int floor) {
			EnqueueFloor(floor);
		}

		/// <summary>
		/// A floor already queued is ignored, so each floor appears at most once.
		/// </summary>
		private void EnqueueFloor(int floor) {
			if (!queue_.Contains(floor)) {
				queue_.Enqueue(floor);
			}
		}

		private static int GetFloorHeight(int floor) {
			return Map.floorHeight_ * floor;
		}

		public int GetCurrentFloor() {
			return currentFloor_;
		}

		public int GetBaseFloor() {
			return baseFloor_;
		}

		public int GetXi() {
			return xi_;
		}

		public int GetYi() {
			return yi_;
		}

		public int GetState() {
			return state_;
		}

		public int GetFrame() {
			return frame_;
		}

		/// <summary>
		/// Re-routes every moving human, and every human queued at this cell on a served floor,
		/// then releases all riders.
		/// </summary>
		public void DestructEnd() {
			// 移動中の人は、新たに目的地を探して出発
			foreach (Human h in map_.allHumans_) {
				if (h.state_ == Human.MOVING) {
					h.ClearTarget();
					h.ClearQueue();
					h.ClearScript();
					h.GoToNextFacility(map_.GetMapChipAt(h.floor_, xi_, yi_));
				} else if (h.queueXi_ == xi_ && h.queueYi_ == yi_
						&& h.floor_ >= map_.GetElevatorFloorMin(this)
						&& h.floor_ <= map_.GetElevatorFloorMax(this)) {
					h.ClearTarget();
					h.ClearQueue();
					h.ClearScript();
					h.GoToNextFacility(map_.GetMapChipAt(h.floor_, xi_, yi_));
				}
			}

			foreach (Human h in humans_) {
				h.ChangeState(Human.STATUS_MOVE);
				h.ClearTarget();
				h.ClearQueue();
				h.ClearScript();
				h.GoToNextFacility(map_.GetMapChipAt(h.floor_, xi_, yi_));
			}
			humans_.RemoveAllElements();
		}

		public bool IsRiding(Human human) {
			return humans_.Contains(human);
		}

		/// <summary>
		/// Field order must match Deserialize. Riders and the request queue are not saved.
		/// </summary>
		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, this.xi_);
			StreamUtil.WriteInt(stream, this.yi_);
			StreamUtil.WriteInt(stream, this.baseFloor_);
			StreamUtil.WriteInt(stream, this.currentFloor_);
			StreamUtil.WriteInt(stream, this.frame_);
			StreamUtil.WriteInt(stream, this.state_);
			StreamUtil.WriteInt(stream, this.moveDir_);
		}

		public void Deserialize(InputStream stream) {
			this.xi_ = StreamUtil.ReadInt(stream);
			this.yi_ = StreamUtil.ReadInt(stream);
			this.baseFloor_ = StreamUtil.ReadInt(stream);
			this.currentFloor_ = StreamUtil.ReadInt(stream);
			this.frame_ = StreamUtil.ReadInt(stream);
			this.state_ = StreamUtil.ReadInt(stream);
			this.moveDir_ = StreamUtil.ReadInt(stream);
		}
	}

	/// <summary>
	/// Stores entrance chips as grid coordinates on one floor. Deserialize looks them up in map_,
	/// so that floor must already exist in the map.
	/// </summary>
	public class EntranceInfo {
		public int index_;
		public int floor_;
		public MapChip[] mapchips_;
		public Map map_;

		public EntranceInfo(Map map) {
			this.map_ = map;
		}

		public void Serialize(OutputStream stream) {
			StreamUtil.WriteInt(stream, this.index_);
			StreamUtil.WriteInt(stream, this.floor_);
			StreamUtil.WriteInt(stream, this.mapchips_.Length);
			foreach (var mc in this.mapchips_) {
				StreamUtil.WriteInt(stream, mc.xi_);
				StreamUtil.WriteInt(stream, mc.yi_);
			}
		}

		public void Deserialize(InputStream stream) {
			index_ = StreamUtil.ReadInt(stream);
			floor_ = StreamUtil.ReadInt(stream);
			var n = StreamUtil.ReadInt(stream);
			mapchips_ = new MapChip[n];
			var floor = map_.floor_[floor_];
			var mcs = floor.mapchips_;
			for (var i = 0; i < n; i++) {
				var x = StreamUtil.ReadInt(stream);
				var y = StreamUtil.ReadInt(stream);
				// Map chips are indexed row first: [y][x].
				mapchips_[i] = mcs[y][x];
			}
		}
	}
}
