/*
 * Models one node of the NPC war-field graph. It holds the master entry it was built from, the
 * routes that start or end at its node, the areas those routes reach, the units standing on it and
 * the side that owns it. Setup runs in two steps: an Initialize overload fixes the master data,
 * the node, a neutral owner and empty collections, and PostInitialize resolves neighbouring areas
 * by ID once the war field's area collection can look them up. During play, Select and
 * SelectWithUnit move a unit here, update both areas' unit lists and register the move and any
 * battle with the war field. The unit list and owner side are written by ToSaveData and restored
 * by LoadSaveData.
 */
#pragma warning disable 0219,0414
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.GameComponent.NPCWarField.Model.Graph;
using Landetix.Dao.MasterData;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// エリア
	/// </summary>
	public class Area : ModelBase, IArea
	{
        /// <summary>
        /// プレイヤー（支配権を持つ）プレイヤー
        /// </summary>
		public IPlayer CurrentOwnerPlayer { get; protected set; }

        /// <summary>
        /// プレイヤー陣営（支配権を持つ）プレイヤー陣営
        /// </summary>
		public uint CurrentOwnerSide { get; protected set; }

		/// <summary>
		/// 戦場のエリア定義DAOデータ
		/// </summary>
		private WarFieldAreaMasterEntry warFieldAreaMaster = null;

        /// <summary>
        /// 戦場ユニット配置パターン番号
        /// </summary>
		private int unitAlignmentIndex = 0;

        /// <summary>
        /// 現在所属しているユニット
        /// </summary>
		protected List<IUnit> currentUnits = null;

        /// <summary>
        /// 現在所属しているユニット
        /// </summary>
		public List<IUnit> CurrentUnits
		{
			get
			{
				// Returns a fresh copy on every read, so callers cannot add or remove units
				// through it, and each access allocates; most code in this class reads the
				// currentUnits field directly instead.
				return new List<IUnit>(this.currentUnits);
			}
		}

        /// <summary>
        /// 戦場
        /// </summary>
		private IWarField warField = null;

		/// <summary>
		/// 接続先エリアリスト
		/// </summary>
		protected List<IArea> connectedAreas = null;

		/// <summary>
		/// 接続先エリアリスト
		/// </summary>
		public List<IArea> ConnectedAreas
		{
			get
			{
				// Also a copy; IsConnectedTo checks connectedAreaMap rather than this list.
				return new List<IArea>(this.connectedAreas);
			}
		}

		/// <summary>
		/// 起点となる経路リスト
		/// </summary>
		protected List<IRoute> startingRoutes = null;

		/// <summary>
		/// 終点となる経路リスト
		/// </summary>
		protected List<IRoute> endingRoutes = null;

		/// <summary>
		/// 接続先エリアのハッシュテーブル
		/// </summary>
		protected Dictionary<uint, IArea> connectedAreaMap = null;

		/// <summary>
		/// HP回復率
		/// </summary>
		protected float lifeRecoveryRate = 0f;

        /// <summary>
        /// 再帰的に繋がっているエリアの内、現在保有中のプレイヤー陣営が自陣営であるエリアのリスト
        /// </summary>
        public List<IArea> RecursiveConnectedAreasOwnedByCurrentOwnerSide
        {
            get
            {
                // This is a breadth-first walk over the area graph starting here. An area joins
                // the result only when its owner side equals this area's side, and only such areas
                // have their neighbours queued, so the walk stops at every border with another
                // side. Example: A (side S) links to B (S) and C (other side), and B links to D
                // (S); the result is A, B, D, and C is visited but neither returned nor expanded.
                uint side = this.CurrentOwnerSide;
                List<IArea> returnedAreas = new List<IArea>();

                List<IArea> currentSearchAreas = new List<IArea>() { this };
                // areaMap records every area ever queued, including areas of another side, so each
                // area is inspected at most once and cycles in the graph still end the loop.
                HashSet<IArea> areaMap = new HashSet<IArea>();
                areaMap.Add(this);

                while (currentSearchAreas.Count > 0)
                {
                    List<IArea> nextSearchAreas = new List<IArea>();
                    foreach (IArea area in currentSearchAreas)
                    {
                        if (area.CurrentOwnerSide == side)
                        {
                            returnedAreas.Add(area);
                            // ConnectedAreas hands back a copy, so iterating it here cannot
                            // disturb the neighbour's own list.
                            area.ConnectedAreas.ForEach(
                                (ca) =>
                                {
                                    if (!areaMap.Contains(ca))
                                    {
                                        areaMap.Add(ca);
                                        nextSearchAreas.Add(ca);
                                    }
                                });
                        }
                    }
                    // Each pass handles one ring of areas at the same distance from this one; the
                    // loop ends when a ring queues no new areas.
                    currentSearchAreas = nextSearchAreas;
                }
                // This area is always first in the result, because its own side trivially matches.
                return returnedAreas;
            }
        }

		/// <summary>
		/// エリアに表示するナンバー
		/// </summary>
        public uint AreaNumber { get; set; }

		/// <summary>
		/// 起点となる経路リスト
		/// </summary>
		public List<IRoute> StartingRoutes
		{
			get
			{
				return new List<IRoute>(this.startingRoutes);
			}
		}

        /// <summary>
        /// 経路上の位置
        /// </summary>
        public Node RouteNode { get; private set; }

        /// <summary>
        /// ID
        /// </summary>
		public uint ID
		{
			// ID, Title, AreaType, StageType and WeatherType read straight from the master entry,
			// so they throw NullReferenceException until an Initialize overload has stored it.
			get { return this.warFieldAreaMaster.ID; }
		}

		/// <summary>
		/// 名称
		/// </summary>
		public string Title
		{
			get { return this.warFieldAreaMaster.Title; }
		}

        /// <summary>
        /// エリアの種類
        /// </summary>
		public uint AreaType
		{
			get { return this.warFieldAreaMaster.AreaType; }
		}

        /// <summary>
        /// 位置
        /// </summary>
		public Vector2 Position
		{
			// Position comes from the graph node, not from the master entry; AreaFactory sorts the
			// created areas by this value.
			get { return this.RouteNode.Position; }
		}

        /// <summary>
        /// 戦闘に使用されるステージID
        /// </summary>
        public uint StageType
        {
            get { return this.warFieldAreaMaster.StageType; }
        }

        /// <summary>
        /// 戦闘に使用される天候ID
        /// </summary>
        public uint WeatherType
        {
            get { return this.warFieldAreaMaster.WeatherType; }
        }

        /// <summary>
        /// Unityのライフサイクルメソッドの代わりに呼ぶ初期化処理
        /// </summary>
		public void Initialize(WarFieldAreaMasterEntry warFieldAreaMaster, List<Route> startingRoutes, List<Route> endingRoutes)
		{
			// The route lists are copied into new IRoute lists, so later changes to the caller's
			// lists do not reach this area; a null list is treated as empty.
			this.warFieldAreaMaster = warFieldAreaMaster;

            List<IRoute> startingRoutesCopy = new List<IRoute>();
            if (startingRoutes != null)
            {
                startingRoutes.ForEach(
                    (route) => 
                    {
                        startingRoutesCopy.Add(route);
                    }
                );
            }

            List<IRoute> endingRoutesCopy = new List<IRoute>();
            if (endingRoutes != null)
            {
                endingRoutes.ForEach(
                    (route) =>
                    {
                        endingRoutesCopy.Add(route);
                    }
                );
            }

            this.startingRoutes = startingRoutesCopy;
            this.endingRoutes = endingRoutesCopy;
            
            // The node comes from the first starting route's start node, or failing that from the
            // first ending route's end node. An area with no route at all is rejected with an
            // exception, because Position and the log messages need a node.
            if (this.startingRoutes.Count > 0)
            {
                this.RouteNode = this.startingRoutes[0].StartNode;
            }
            else if (this.endingRoutes.Count > 0)
            {
                this.RouteNode = this.endingRoutes[0].EndNode;
            }
            else
            {
                string message = string.Format(
                    "Invalid area. Area:{0} doesn't have any route.", this.warFieldAreaMaster.ID
                );

                throw new Exception(message);
            }

			// Everything from here resets mutable state, so the area starts neutral, with no units
			// and no neighbours, until PostInitialize runs.
			this.CurrentOwnerSide = WarFieldSide.Neutral;
			this.CurrentOwnerPlayer = null;

			this.currentUnits = new List<IUnit>();
			this.connectedAreas = new List<IArea>();
			this.connectedAreaMap = new Dictionary<uint, IArea>();

			this.unitAlignmentIndex = 0;

			this.lifeRecoveryRate = 0f;

			// In this overload, area types 1 and 2 both get a 0.3 recovery rate;
			// GetLifeRecoveryRate decides which side may use it.
			if (this.AreaType == 1)
			{
                this.lifeRecoveryRate = 0.3f;
			}
			else if (this.AreaType == 2)
			{
                this.lifeRecoveryRate = 0.3f;
			}
		}

        /// <summary>
        /// Sets up an area placed directly on a given node without routes. It resets the same state
        /// as the route-based overload but leaves both route lists empty, so PostInitialize finds
        /// no neighbours, and types 1 and 2 get a 0.2 recovery rate instead of 0.3.
        /// </summary>
        public void Initialize(WarFieldAreaMasterEntry warFieldAreaMaster, Node routeNode)
        {
            this.warFieldAreaMaster = warFieldAreaMaster;

            this.startingRoutes = new List<IRoute>();
            this.endingRoutes = new List<IRoute>();

            this.RouteNode = routeNode;

            this.CurrentOwnerSide = WarFieldSide.Neutral;
            this.CurrentOwnerPlayer = null;

            this.currentUnits = new List<IUnit>();
            this.connectedAreas = new List<IArea>();
            this.connectedAreaMap = new Dictionary<uint, IArea>();

            this.unitAlignmentIndex = 0;

            this.lifeRecoveryRate = 0f;

            if (this.AreaType == 1)
            {
                this.lifeRecoveryRate = 0.2f;
            }
            else if (this.AreaType == 2)
            {
                this.lifeRecoveryRate = 0.2f;
            }
        }

        /// <summary>
        /// Joins each area's status string with a comma and a newline; an empty list gives an empty
        /// string.
        /// </summary>
        public static string ToStatusString(List<IArea> areas)
        {
            List<string> areaStatuses = new List<string>();
            areas.ForEach((IArea area) => { areaStatuses.Add(area.ToStatusString()); });
            string statusString = string.Join(",\n", areaStatuses.ToArray());
            return statusString;
        }

        /// <summary>
        /// Must run after the war field's area collection can resolve every area ID, because
        /// InitializeConnectedAreas looks neighbours up through it.
        /// </summary>
        public void PostInitialize(IWarField warField)
        {
            this.warField = warField;
            this.InitializeConnectedAreas();
        }

        /// <summary>
        /// 接続先のエリアのリストを初期化する
        /// </summary>
        private void InitializeConnectedAreas()
        {
            // For a route leaving this area the neighbour is its end area, and for a route
            // arriving here it is its start area, so the list covers both directions of every
            // route that touches this node.
            IWarField warField = this.warField;

            this.startingRoutes.ForEach(
                (route) =>
                {
                    // Only the ID is taken from route.EndArea; the instance stored is the one the
                    // war field returns for that ID, and IDs it does not know are skipped after
                    // its warning.
                    uint connectedAreaID = route.EndArea.ID;
                    // connectedAreaID == 0の場合は未定義扱い
                    if (connectedAreaID > 0)
                    {
                        IArea connectedArea = warField.NPCAreas.GetAreaByID(connectedAreaID);
                        if (connectedArea != null)
                        {
                            this.connectedAreas.Add(connectedArea);
                        }
                    }
                }
            );

            this.endingRoutes.ForEach(
                (route) =>
                {
                    uint connectedAreaID = route.StartArea.ID;
                    if (connectedAreaID > 0)
                    {
                        IArea connectedArea = warField.NPCAreas.GetAreaByID(connectedAreaID);
                        if (connectedArea != null)
                        {
                            this.connectedAreas.Add(connectedArea);
                        }
                    }
                }
            );

            // connectedAreas keeps one entry per route, so two routes to the same area give two
            // entries. The map keeps one entry per ID, the first one seen, and it backs
            // IsConnectedTo.
            this.connectedAreas.ForEach(
                (area) =>
                {
                    if (!this.connectedAreaMap.ContainsKey(area.ID))
                    {
                        this.connectedAreaMap.Add(area.ID, area);
                    }
                }
            );
        }

        /// <summary>
        /// ユニットを配置フォーメーションをローテートする。
        /// </summary>
        public void UpdateUnitAlignmentIndex()
        {
            // The rotation happens only while the war field has a current player.
            IPlayer currentPlayer = this.warField.GetCurrentPlayer();
            if (currentPlayer == null)
            {
                return;
            }

            // Advances the start index by one and wraps it to 0 at the unit count. Example: with 3
            // units, index 2 becomes 3, which is not below 3, so it resets to 0; with no units it
            // always ends at 0.
            this.unitAlignmentIndex += 1;
            if (this.unitAlignmentIndex >= this.CurrentUnits.Count)
            {
                this.unitAlignmentIndex = 0;
            }
        }

        /// <summary>
        /// 指定したエリアと接続しているかを調べる
        /// </summary>
		public bool IsConnectedTo(IArea area)
		{
			// The lookup is by ID through connectedAreaMap, so any IArea carrying a neighbour's ID
			// counts as connected.
			return this.connectedAreaMap.ContainsKey(area.ID);
		}

        /// <summary>
        /// 自身に指定したユニットがいるか否かを返す
        /// </summary>
        /// <returns>自身にユニットがいていた時、true</returns>
        public bool ContainsUnit(IUnit unit)
        {
            return this.currentUnits.Contains(unit);
        }

        /// <summary>
        /// エリアにユニットを追加する
        /// </summary>
        /// <param name="unit"></param>
		public bool AddUnit(IUnit unit)
		{
			// A unit already present is refused with false, so adding through this method keeps
			// each unit in currentUnits at most once.
			if (this.currentUnits.Contains(unit))
			{
				return false;
			}

			this.currentUnits.Add(unit);
			return true;
		}

        public void SortUnits()
        {
            // Orders units by ascending UnitID, using the difference of the two IDs as the
            // comparison; for IDs 3 and 7 the result is -4, so 3 sorts first. unitAlignmentIndex
            // is not adjusted, so afterwards the rotation starts at whatever unit lands at that
            // position.
            this.currentUnits.Sort(
                (a, b) =>
                {
                    return a.UnitID - b.UnitID;
                }
            );
        }

        /// <summary>
        /// エリアからユニットを削除する
        /// </summary>
        /// <param name="unit"></param>
		public bool RemoveUnit(IUnit unit)
		{
			// When the removed unit sat before the rotation start, the index is pulled back by one
			// so it still points at the same unit. Example: units A, B, C with index 2 (C);
			// removing A leaves B, C with index 1, which is still C.
			int index = this.currentUnits.IndexOf(unit);
			if (index >= 0)
			{
				this.currentUnits.RemoveAt(index);
				if (index < this.unitAlignmentIndex)
				{
					this.unitAlignmentIndex -= 1;
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// エリアの保有者を変更する
		/// </summary>
		public bool ChangeOwnerPlayer(IPlayer player)
		{
			// Returns true only when the side actually changes. A different player of the same
			// side leaves CurrentOwnerPlayer unchanged and returns false, and a null player makes
			// the area neutral unless it already is.
			bool ownerChanged = false;

			if (player != null)
			{
				if (this.CurrentOwnerSide != player.Side)
				{
					this.CurrentOwnerSide = player.Side;
					this.CurrentOwnerPlayer = player;
					ownerChanged = true;
				}
			}
			else if (this.CurrentOwnerSide != WarFieldSide.Neutral)
			{
				this.CurrentOwnerSide = WarFieldSide.Neutral;
				this.CurrentOwnerPlayer = null;
				ownerChanged = true;
			}

			if (ownerChanged)
			{
				Debug.Log(string.Format("Owner of area:{0}({1},{2}) changed to side:{3}",
					this.ID, this.RouteNode.Column, this.RouteNode.Row, this.CurrentOwnerSide));
			}

			return ownerChanged;
		}

        /// <summary>
        /// 選択エリアとした時の処理
        /// </summary>
        /// <returns>ユニットが移動を開始した場合、true</returns>
        public bool Select()
        {
            Debug.Log("Area:Select");

            // The checks run in a fixed order and each failure returns false with no side effects.
            // A current player must exist, no unit may be mid-move, the player's deck must have a
            // current unit, and this area must be among that unit's selectable areas.
            IPlayer currentPlayer = this.warField.GetCurrentPlayer();
            if (currentPlayer == null)
            {
                Debug.Log("Current player not exist");
                return false;
            }

            if (this.warField.CurrentMovingUnit != null)
            {
                Debug.Log("Moving unit exists");
                return false;
            }

            IUnit currentUnit = currentPlayer.Deck.CurrentUnit;
            if (currentUnit == null)
            {
                Debug.Log("Current unit not exist");
                return false;
            }

            List<IArea> currentSelectableAreas = currentUnit.GetCurrentSelectableAreas();
            if (!currentSelectableAreas.Contains(this))
            {
                Debug.Log(string.Format("Not a selectable area:{0}. x:{1} y:{2}", this.ID, this.RouteNode.Column, this.RouteNode.Row));
                return false;
            }

            // If a battle is already pending, selecting a valid area restarts that battle and
            // reports true without moving any unit.
            if (this.warField.CurrentBattle != null)
            {
                Debug.Log("Current battle exists");
                this.warField.RestartBattle();
                return true;
            }

            return this.SelectWithUnit(currentPlayer, currentUnit);
        }

        /// <summary>
        /// ユニットでエリアを選択した時の処理
        /// </summary>
        /// <returns>ユニットが移動を開始した場合、true</returns>
        public bool SelectWithUnit(IPlayer player, IUnit unit)
        {
            Debug.Log("SelectWithUnit");

            // unit.CurrentArea is read before MoveTo so the unit can be taken off its old area's
            // list afterwards; it must not be null, because its ID and node are logged.
            IArea fromArea = unit.CurrentArea;
            Debug.Log(string.Format("Move unit:{0} {1} from {2}({3},{4}) to {5}({6},{7})",
                unit.UnitID, unit.Name, fromArea.ID, fromArea.RouteNode.Column, fromArea.RouteNode.Row, this.ID, this.RouteNode.Column, this.RouteNode.Row));

            // If MoveTo refuses, neither area's unit list changes and no move or battle is
            // registered with the war field.
            if (!unit.MoveTo(this))
            {
                Debug.Log("Failed to move");
                return false;
            }

            // Opponents are collected before the unit lists change. Only the first opponent in
            // currentUnits order becomes the battle partner.
            List<IUnit> opponentUnits = this.GetOpponentAliveUnits(player);

            // Selecting the area the unit already stands on skips the list update but still
            // registers the unit as moving.
            if (fromArea != this)
            {
                fromArea.RemoveUnit(unit);
                this.AddUnit(unit);
            }

            this.warField.SetMovingUnit(unit);
            if (opponentUnits.Count > 0)
            {
                this.warField.SetUnitsInBattle(unit, opponentUnits[0]);
            }

            return true;
        }

        /// <summary>
        /// 自エリアにいる生存しているキャラLIVEユニットを取得する
        /// </summary>
        public List<IUnit> GetUnitsAlive()
        {
            List<IUnit> units = this.currentUnits.FindAll(unit => unit.IsAlive());
            return units;
        }

        /// <summary>
        /// 自エリアにいる生存している自側キャラLIVEユニットを取得する
        /// </summary>
        public List<IUnit> GetUnitsAlive(IPlayer player)
        {
            // Uses the same filter as GetBuddyUnits: the player's side and still alive.
            List<IUnit> units = this.currentUnits.FindAll(unit => unit.Side == player.Side && unit.IsAlive());
            return units;
        }

        /// <summary>
        /// 連結しているエリアのユニットリストを取得する
        /// </summary>
        public List<IUnit> GetUnitsAliveAtConnectedAreas(IPlayer player)
        {
            List<IUnit> units = new List<IUnit>();

            this.connectedAreas.ForEach(
                (area) => 
                {
                    // Walks connectedAreas rather than the map, reading a copy of each neighbour's
                    // units.
                    units.AddRange(area.CurrentUnits.FindAll(unit => unit.Side == player.Side && unit.IsAlive()));
                }
            );

            return units;
        }

        /// <summary>
        /// 配置ユニットの優先度順にソートした、生きているキャラLIVEユニットを取得する
        /// </summary>
        public List<IUnit> GetAlignedUnitsAlive()
        {
            List<IUnit> alignedUnits = new List<IUnit>();
            // Despite its name, aliveUnits is the full unit list; dead units are dropped inside
            // the loop.
            List<IUnit> aliveUnits = this.currentUnits;

            List<IUnit> unitsSide1 = new List<IUnit>();
            List<IUnit> unitsNotSide1 = new List<IUnit>();
            aliveUnits.ForEach(
                (unit) =>
                {
                    if (unit.IsAlive())
                    {
                        /* PCの味方陣営は1 */
                        if (unit.Side == WarFieldSide.User)
                        {
                            unitsSide1.Add(unit);
                        }
                        else
                        {
                            unitsNotSide1.Add(unit);
                        }
                    }
                }
            );

            // When at least one live User-side unit is present, those units come first, movable
            // ones before the rest and then by ascending UnitID, followed by the other live units
            // in list order; the rotation index is ignored. Example: User units 5 (can move), 2
            // (cannot) and 3 (can move) come out as 3, 5, 2.
            if (unitsSide1.Count > 0)
            {
                unitsSide1.Sort(
                    (a, b) =>
                    {
                        // 移動できるユニットを先頭に
                        int ret = (a.CanMove() ? 0 : 1) - (b.CanMove() ? 0 : 1);
                        if (ret == 0)
                        {
                            ret = a.UnitID - b.UnitID;
                        }
                        return ret;
                    }
                );

                alignedUnits.AddRange(unitsSide1);
                alignedUnits.AddRange(unitsNotSide1);

                return alignedUnits;
            }

            // With no live User-side unit, the list is read circularly starting at
            // unitAlignmentIndex, and dead units are skipped. Example: live units A, B, C with
            // index 1 give i = 1, 2, 3, that is B, C, A.
            int count = this.currentUnits.Count;
            int endIndex = this.unitAlignmentIndex + count;

            List<IUnit> allUnits = this.currentUnits;
            for (int i = this.unitAlignmentIndex; i < endIndex; ++i)
            {
                IUnit unit;
                // Indices past the end wrap by subtracting count once.
                if (i >= count)
                {
                    unit = allUnits[i - count];
                }
                else
                {
                    unit = allUnits[i];
                }
                if (unit.IsAlive())
                {
                    alignedUnits.Add(unit);
                }
            }

            return alignedUnits;
        }

        /// <summary>
        /// 配置ユニットの優先度順にソートした、生きていないキャラを含むユニットを取得する
        /// </summary>
        public List<IUnit> GetAlignedUnits()
        {
            // Uses the same ordering as GetAlignedUnitsAlive, but dead units are kept: the
            // User/other split, its branch test and the rotation all cover every unit in
            // currentUnits.
            List<IUnit> alignedUnits = new List<IUnit>();
            List<IUnit> aliveUnits = this.currentUnits;

            List<IUnit> unitsSide1 = new List<IUnit>();
            List<IUnit> unitsNotSide1 = new List<IUnit>();
            aliveUnits.ForEach(
                (unit) =>
                {
                    /* PCの味方陣営は1 */
                    if (unit.Side == WarFieldSide.User)
                    {
                        unitsSide1.Add(unit);
                    }
                    else
                    {
                        unitsNotSide1.Add(unit);
                    }
                }
            );

            if (unitsSide1.Count > 0)
            {
                unitsSide1.Sort(
                    (a, b) =>
                    {
                        // 移動できるユニットを先頭に
                        int ret = (a.CanMove() ? 0 : 1) - (b.CanMove() ? 0 : 1);
                        if (ret == 0)
                        {
                            ret = a.UnitID - b.UnitID;
                        }
                        return ret;
                    }
                );

                alignedUnits.AddRange(unitsSide1);
                alignedUnits.AddRange(unitsNotSide1);

                return alignedUnits;
            }

            int count = this.currentUnits.Count;
            int endIndex = this.unitAlignmentIndex + count;

            List<IUnit> allUnits = this.currentUnits;
            for (int i = this.unitAlignmentIndex; i < endIndex; ++i)
            {
                IUnit unit;
                if (i >= count)
                {
                    unit = allUnits[i - count];
                }
                else
                {
                    unit = allUnits[i];
                }
                alignedUnits.Add(unit);
            }

            return alignedUnits;
        }

        /// <summary>
        /// 自陣営のキャラユニットを取得する
        /// </summary>
        public List<IUnit> GetBuddyUnits(IPlayer player)
        {
            List<IUnit> units = this.currentUnits.FindAll(unit => unit.Side == player.Side && unit.IsAlive());
            return units;
        }

		/// <summary>
		/// 敵キャラユニットを取得する
		/// </summary>
		public List<IUnit> GetOpponentAliveUnits(IPlayer player)
		{
			// Opponent sides are whatever sides the war field reports for the player's opponents;
			// units of any other side, including the player's own, are excluded.
			List<IPlayer> opponentPlayers = this.warField.GetOpponentPlayersBySide(player.Side);
			HashSet<uint> opponentSideSet = new HashSet<uint>();
			opponentPlayers.ForEach(
				(p) => { opponentSideSet.Add(p.Side); }
			);

			List<IUnit> units = this.currentUnits.FindAll(unit => opponentSideSet.Contains(unit.Side) && unit.IsAlive());
			return units;
		}

        /// <summary>
        /// 敵キャラユニットを取得する
        /// </summary>
        public List<IUnit> GetOpponentAllUnits(IPlayer player)
        {
            List<IPlayer> opponentPlayers = this.warField.GetOpponentPlayersBySide(player.Side);
            HashSet<uint> opponentSideSet = new HashSet<uint>();
            opponentPlayers.ForEach(
                (p) => { opponentSideSet.Add(p.Side); }
            );
            
            // Same side filter as GetOpponentAliveUnits, without the alive check.
            List<IUnit> units = this.currentUnits.FindAll(unit => opponentSideSet.Contains(unit.Side));
            return units;
        }

        public float GetLifeRecoveryRate(IUnit unit)
        {
            // The rate applies only to User-side units in type 1 areas and Enemy-side units in
            // type 2 areas; every other combination yields 0. The rate itself was set by whichever
            // Initialize overload ran.
            if (unit.Side == WarFieldSide.User && this.AreaType == 1)
            {
                return this.lifeRecoveryRate;
            }
            else if (unit.Side == WarFieldSide.Enemy && this.AreaType == 2)
            {
                return this.lifeRecoveryRate;
            }
            return 0;
        }

        public string ToStatusString()
        {
            // Builds a one-line text dump. Doubled braces in the format strings produce literal
            // braces, so a neighbour is written as { Pos={column, row}, ID=id }.
            List<string> conns = new List<string>();
            this.connectedAreas.ForEach(
                (area) => 
                { 
                    conns.Add(string.Format(
                        "{{ Pos={{{0}, {1}}}, ID={2} }}", area.RouteNode.Column, area.RouteNode.Row, area.ID)); 
                }
            );
            string connString = string.Join(",", conns.ToArray());

            List<string> units = new List<string>();
            this.currentUnits.ForEach((unit) => { units.Add(string.Format("{{ Side={0}, Num={1} }}", unit.Side, unit.UnitID)); });
            string unitString = string.Join(",", units.ToArray());

            // The position is concatenated outside string.Format, so its braces need no escaping.
            string statusString = string.Format(
                "{{ Pos={0}, ID={1}, Type={2}, Side={3}, Conn={4}, Units={5} }}",
                "{" + this.RouteNode.Column + "," + this.RouteNode.Row + "}", this.ID, this.AreaType, this.CurrentOwnerSide, connString, unitString);
            return statusString;
        }

        public void LoadSaveData(Dictionary<string, object> saveData)
        {
            // The side and unit lookups are rebuilt from the war field's players on every load.
            // Add throws if two players share a side or if a deck holds two units with the same
            // UnitID.
            Dictionary<uint, IPlayer> playerBySide = new Dictionary<uint, IPlayer>();
            this.warField.Players.ForEach(
                (player) =>
                {
                    playerBySide.Add(player.Side, player);
                }
            );

            Dictionary<uint, Dictionary<byte, IUnit>> unitByUnitIDBySide = new Dictionary<uint, Dictionary<byte, IUnit>>();
            foreach (var kv in playerBySide)
            {
                Dictionary<byte, IUnit> unitByUnitID = new Dictionary<byte, IUnit>();
                kv.Value.Deck.Units.ForEach(
                    (unit) => { unitByUnitID.Add(unit.UnitID, unit); }
                );
                unitByUnitIDBySide.Add(kv.Key, unitByUnitID);
            }

            // The unit list is replaced, not merged. Entries whose side or UnitID match no unit in
            // a current player's deck are dropped silently, and the deck's own unit objects are
            // stored.
            this.currentUnits = new List<IUnit>();
            List<object> currentUnitObjs = saveData["CurrentUnits"] as List<object>;

            currentUnitObjs.ForEach(
                (unitObj) => 
                {
                    Dictionary<string, object> currentUnitDict = unitObj as Dictionary<string, object>;
                    // Each value is turned into text before parsing, so any boxed numeric type or
                    // numeric string from the save format is accepted; byte.Parse throws for a
                    // UnitID outside 0 to 255.
                    uint side = uint.Parse(currentUnitDict["Side"].ToString());
                    byte unitID = byte.Parse(currentUnitDict["UnitID"].ToString());
                    if (unitByUnitIDBySide.ContainsKey(side) && unitByUnitIDBySide[side].ContainsKey(unitID))
                    {
                        this.currentUnits.Add(unitByUnitIDBySide[side][unitID]);
                    }
                }
            );

            // The owner side is restored only if some player has that side; otherwise the area
            // falls back to neutral with no owner player.
            uint currentOwnerSide = uint.Parse(saveData["CurrentOwnerSide"].ToString());
            if (playerBySide.ContainsKey(currentOwnerSide))
            {
                this.CurrentOwnerSide = currentOwnerSide;
                this.CurrentOwnerPlayer = playerBySide[this.CurrentOwnerSide];
            }
            else
            {
                this.CurrentOwnerSide = WarFieldSide.Neutral;
                this.CurrentOwnerPlayer = null;
            }
        }

        /// <summary>
        /// Removes the neighbour from the map by ID and from the list by reference; an area that is
        /// not present is ignored by both.
        /// </summary>
        public void RemoveConnectedArea(IArea area)
        {
            if (this.connectedAreaMap.ContainsKey(area.ID))
            {
                this.connectedAreaMap.Remove(area.ID);
            }
            this.connectedAreas.Remove(area);
        }

        /// <summary>
        /// Stores only unit identities (side and UnitID), the owner side and the area ID. The first
        /// two use the keys LoadSaveData reads, and the CurrentUnits key is left out when the unit
        /// list is null.
        /// </summary>
        public virtual Dictionary<string, object> ToSaveData()
        {
            Dictionary<string, object> saveData = new Dictionary<string, object>();

            List<object> currentUnitDicts = new List<object>();
            if (this.currentUnits != null)
            {
                this.currentUnits.ForEach(
                    (unit) =>
                    {
                        Dictionary<string, object> unitDict = new Dictionary<string, object>();
                        unitDict.Add("Side", unit.Side);
                        unitDict.Add("UnitID", unit.UnitID);
                        currentUnitDicts.Add(unitDict);
                    }
                );
                saveData.Add("CurrentUnits", currentUnitDicts);
            }

            saveData.Add("CurrentOwnerSide", this.CurrentOwnerSide);
            saveData.Add("ID", this.ID);

            return saveData;
        }

        /// <summary>
        /// Each character of every non-User unit is damaged by its own current life, while User
        /// units are untouched; all units stay in currentUnits.
        /// </summary>
        public void ApplyDeadToDefendingUnits()
        {
            for (int i = 0; i < this.currentUnits.Count; ++i)
            {
                IUnit unit = this.currentUnits[i];
                if (unit.Side != WarFieldSide.User)
                {
                    unit.Characters.ForEach(
                        (character) =>
                        {
                            character.Damage((int)character.CurrentLife);
                        }
                    );
                }
            }
        }
	}
}
