/*
 * Models one area of the war field: a graph node with its routes, neighbouring areas, owner side,
 * the units standing on it and per-trigger-group special-area flags. One of the two Initialize
 * overloads sets the master entry, routes and node. PostInitialize must follow before anything
 * that reads the war field, because it builds the neighbour lists from route endpoints through the
 * war field. Select and SelectWithUnit move the current unit in, update both areas' unit lists and
 * hand the move and any battle to the war field. AfterSettled then turns off special areas and
 * runs the recovery, side-change and reinforcement routines one after another, while ToSaveData
 * and LoadSaveData carry units, trigger flags, owner and special type through save data.
 */
using Landetix.Dao.MasterData;
using Landetix.GameComponent.WarField.Model.Unit;
using Landetix.Model.WarField;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Model.Graph;
using AreaTypeInMaster = Landetix.Model.WarField.AreaType;
using Landetix.GameComponent.WarField.Model.Deck;

namespace Landetix.GameComponent.WarField.Model
{
    /// <summary>
    /// エリアモデル。
    /// </summary>
    public class Area : ModelBase, IArea
    {
        /// <summary>
        /// 戦場エリアマスター。
        /// </summary>
        private WarFieldAreaMasterEntry warFieldAreaMaster = null;

        /// <summary>
        /// 戦場モデル。
        /// </summary>
        private IWarField warField = null;

        /// <summary>
        /// 配列しているユニットのインデックスを記憶するフィールド。
        /// </summary>
        private int unitAlignmentIndex = 0;

        /// <summary>
        /// イベント発動状況。
        /// </summary>
        private Dictionary<uint, bool> triggerStatusByTriggerGroup = null;

        /// <summary>
        /// このエリアにあるユニットのリスト
        /// </summary>
        protected List<IUnit> currentUnits = null;

        /// <summary>
        /// つながっているエリアリスト。
        /// </summary>
        protected List<IArea> connectedAreas = null;

        /// <summary>
        /// つながっているエリアのIDによるマップ。
        /// </summary>
        protected Dictionary<uint, IArea> connectedAreaMap = null;

        /// <summary>
        /// 始点となるルートリスト。
        /// </summary>
        protected List<IRoute> startingRoutes = null;

        /// <summary>
        /// 終点となるルートリスト。
        /// </summary>
        protected List<IRoute> endingRoutes = null;

        /// <summary>
        /// HP回復率。
        /// </summary>
        protected float lifeRecoveryRate = 0.0f;

        /// <summary>
        /// エリアの持ち主プレイヤー。
        /// </summary>
        public IPlayer CurrentOwnerPlayer { get; protected set; }

        /// <summary>
        /// エリアの持ち主陣営番号。
        /// </summary>
        public uint CurrentOwnerSide { get; protected set; }

        /// <summary>
        /// このエリアにあるユニットのリスト
        /// </summary>
        public List<IUnit> CurrentUnits
        {
            get
            {
                // Returns a fresh copy, so callers may add to or remove from the result without
                // touching the area's own list. Inside the class the list is changed through
                // AddUnit, RemoveUnit, the Initialize overloads and LoadSaveData.
                return new List<IUnit>(this.currentUnits);
            }
        }

        /// <summary>
        /// マスターに書かれているつながるエリア
        /// </summary>
        public List<IArea> ConnectedAreas
        {
            get
            {
                // A copy of the neighbour list built in InitializeConnectedAreas. It holds one
                // entry per resolved route end, so an area joined by two routes can appear twice,
                // and it stays empty until PostInitialize runs.
                return new List<IArea>(this.connectedAreas);
            }
        }

        /// <summary>
        /// ルートがつながり、かつ自身と同一の陣営に持たれているエリア群。
        /// </summary>
        public List<IArea> RecursiveConnectedAreasOwnedByCurrentOwnerSide
        {
            get
            {
                // Breadth-first search from this area over ConnectedAreas, keeping only areas
                // whose owner side equals this area's side. When this area is unowned (side 0), it
                // gathers the connected unowned areas instead.
                uint currentOwnerSide = this.CurrentOwnerSide;

                List<IArea> results = new List<IArea>();
                // searchAreas is the current frontier; each pass of the while loop replaces it
                // with the neighbours first seen during that pass.
                List<IArea> searchAreas = new List<IArea>() { this };

                // areaMap records every area ever queued, including areas of other sides, so each
                // area is examined at most once and cycles in the route graph cannot make the
                // search loop forever.
                HashSet<IArea> areaMap = new HashSet<IArea>();
                areaMap.Add(this);

                while (searchAreas.Count > 0)
                {
                    List<IArea> nextSearchAreas = new List<IArea>();

                    foreach (IArea area in searchAreas)
                    {
                        // An area of another side is dropped here and its neighbours are not
                        // queued, so the search never crosses territory held by a different side.
                        // Example: for the chain A(side 1)–B(side 2)–C(side 1), starting at A
                        // returns only A.
                        if (area.CurrentOwnerSide != currentOwnerSide)
                        {
                            continue;
                        }

                        // This area always passes the side check on the first pass, so it is the
                        // first entry of the result.
                        results.Add(area);

                        // ConnectedAreas hands back a copy, so the lambda walks a snapshot of each
                        // neighbour list while it adds to nextSearchAreas.
                        area.ConnectedAreas.ForEach((IArea connectedArea) =>
                            {
                                if (!areaMap.Contains(connectedArea))
                                {
                                    areaMap.Add(connectedArea);
                                    nextSearchAreas.Add(connectedArea);
                                }
                            });
                    }

                    // The loop ends after a pass that finds no unseen neighbour.
                    searchAreas = nextSearchAreas;
                }

                return results;
            }
        }

        /// <summary>
        /// 始点となるルートリスト。
        /// </summary>
        public List<IRoute> StartingRoutes
        {
            get
            {
                // Copy of the routes that start here, as given to the route-based Initialize; it
                // is empty after the node-based overload.
                return new List<IRoute>(this.startingRoutes);
            }
        }

        /// <summary>
        /// グラフ上で配置されているノード
        /// </summary>
        public Node RouteNode { get; private set; }

        /// <summary>
        /// ID
        /// </summary>
        public uint ID
        {
            get
            {
                // Read from the master entry, so ID, Title, AreaType, StageType and WeatherType
                // all require one of the Initialize overloads to have run first.
                return this.warFieldAreaMaster.ID;
            }
        }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get
            {
                return this.warFieldAreaMaster.Title;
            }
        }

        /// <summary>
        /// エリアタイプ
        /// </summary>
        public uint AreaType
        {
            get
            {
                return this.warFieldAreaMaster.AreaType;
            }
        }

        /// <summary>
        /// ユニットに効果を与える特殊エリアタイプ。
        /// </summary>
        public SpecialAreaType SpecialAreaType { get; private set; }

        /// <summary>
        /// エリア位置(UnitPositionから必要に応じて参照を渡してほしい)
        /// </summary>
        public Vector2 Position
        {
            get
            {
                // Taken from RouteNode, so the position is that of the graph node chosen during
                // initialization.
                return this.RouteNode.Position;
            }
        }

        /// <summary>
        /// ステージタイプ
        /// </summary>
        public uint StageType
        {
            get
            {
                return this.warFieldAreaMaster.StageType;
            }
        }

        /// <summary>
        /// 天候タイプ
        ///</summary>
        public uint WeatherType
        {
            get
            {
                return this.warFieldAreaMaster.WeatherType;
            }
        }

        /// <summary>
        /// 指定されたマスターデータ、スタートルートリスト、エンドルートリストを使って初期化します。
        /// </summary>
        /// <param name="warFieldAreaMaster">戦場エリアマスター</param>
        /// <param name="startingRoutes">開始ルートリスト</param>
        /// <param name="endingRoutes">終了ルートリスト</param>
        public void Initialize(WarFieldAreaMasterEntry warFieldAreaMaster, List<Route> startingRoutes, List<Route> endingRoutes)
        {
            // Route-based initialization: copies both route lists into IRoute lists, derives
            // RouteNode from them and resets owner, units, neighbours, recovery rate and trigger
            // flags.
            this.warFieldAreaMaster = warFieldAreaMaster;

            // A null list is treated as empty. Copying keeps later changes to the caller's lists
            // out of this area's state.
            List<IRoute> startingRoutesCopy = new List<IRoute>();
            if (startingRoutes != null)
            {
                startingRoutes.ForEach((Route route) =>
                    {
                        startingRoutesCopy.Add(route);
                    });
            }

            List<IRoute> endingRoutesCopy = new List<IRoute>();
            if (endingRoutes != null)
            {
                endingRoutes.ForEach((Route route) =>
                    {
                        endingRoutesCopy.Add(route);
                    });
            }

            this.startingRoutes = startingRoutesCopy;
            this.endingRoutes = endingRoutesCopy;

            // The node is the first starting route's start node, falling back to the first ending
            // route's end node, so which route comes first in the caller's list decides the node.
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
                // An area with neither starting nor ending routes has no node to sit on, so
                // initialization stops with an exception carrying the area ID.
                string msg = string.Format("Invalid area. Area:{0} doesn't have any route.", this.warFieldAreaMaster.ID);
                throw new System.Exception(msg);
            }

            // Side 0 with a null player is the unowned state that ChangeOwnerPlayer and
            // LoadSaveData also use.
            this.CurrentOwnerSide = 0;
            this.CurrentOwnerPlayer = null;

            // Neighbours start empty and are filled by PostInitialize. Resetting the alignment
            // index keeps it in range for the new, empty unit list.
            this.currentUnits = new List<IUnit>();
            this.connectedAreas = new List<IArea>();
            this.connectedAreaMap = new Dictionary<uint, IArea>();
            this.unitAlignmentIndex = 0;

            this.lifeRecoveryRate = 0.0f;
            // Both castle types get a 20% recovery rate. GetLifeRecoveryRate later hands it out
            // only to units of the matching side, and every other area keeps 0.
            if (this.AreaType == (uint)AreaTypeInMaster.UserCastle)
            {
                this.lifeRecoveryRate = 0.2f;
            }
            else if (this.AreaType == (uint)AreaTypeInMaster.EnemyCastle)
            {
                this.lifeRecoveryRate = 0.2f;
            }

            // Every area starts as a normal area with no trigger group switched on.
            // TurnOnSpecialArea, TurnOffSpecialArea and LoadSaveData change this later.
            this.SpecialAreaType = SpecialAreaType.Normal;

            this.triggerStatusByTriggerGroup = new Dictionary<uint, bool>();
        }

        /// <summary>
        /// 初期化。
        /// </summary>
        /// <param name="warFieldAreaMaster">戦場エリアマスター。</param>
        /// <param name="routeNode">ルートとノード。</param>
        public void Initialize(WarFieldAreaMasterEntry warFieldAreaMaster, Node routeNode)
        {
            // Node-based initialization for an area placed directly on a graph node. Because both
            // route lists stay empty, InitializeConnectedAreas adds no neighbours for this area:
            // IsConnectedTo returns false for every area, and
            // RecursiveConnectedAreasOwnedByCurrentOwnerSide returns only the area itself.
            this.warFieldAreaMaster = warFieldAreaMaster;

            this.startingRoutes = new List<IRoute>();
            this.endingRoutes = new List<IRoute>();
            this.RouteNode = routeNode;

            // Owner, units, neighbours, alignment index, recovery rate, special type and trigger
            // flags are reset exactly as in the route-based overload.
            this.CurrentOwnerSide = 0;
            this.CurrentOwnerPlayer = null;
            this.currentUnits = new List<IUnit>();
            this.connectedAreas = new List<IArea>();
            this.connectedAreaMap = new Dictionary<uint, IArea>();
            this.unitAlignmentIndex = 0;

            this.lifeRecoveryRate = 0.0f;
            if (this.AreaType == (uint)AreaTypeInMaster.UserCastle)
            {
                this.lifeRecoveryRate = 0.2f;
            }
            else if (this.AreaType == (uint)AreaTypeInMaster.EnemyCastle)
            {
                this.lifeRecoveryRate = 0.2f;
            }

            this.SpecialAreaType = SpecialAreaType.Normal;

            this.triggerStatusByTriggerGroup = new Dictionary<uint, bool>();
        }

        /// <summary>
        /// 状態文字列。
        /// </summary>
        /// <param name="areas">エリアリスト。</param>
        /// <returns>状態文字列。</returns>
        public static string ToStatusString(List<IArea> areas)
        {
            // Calls each area's ToStatusString and joins the results with a comma and newline, one
            // area per line; an empty list yields an empty string.
            List<string> areaStatuses = new List<string>();

            areas.ForEach((IArea area) =>
                {
                    areaStatuses.Add(area.ToStatusString());
                });

            string result = string.Join(",\n", areaStatuses.ToArray());

            return result;
        }

        /// <summary>
        /// 戦場モデルと関連付けます。
        /// </summary>
        /// <param name="warField">戦場モデル。</param>
        public void PostInitialize(IWarField warField)
        {
            // The war field is stored before InitializeConnectedAreas runs because that method
            // resolves neighbour IDs through it. Every other method that reads warField also
            // depends on this call having happened.
            this.warField = warField;

            this.InitializeConnectedAreas();
        }

        /// <summary>
        /// コネクテッドエリアの初期化。
        /// </summary>
        private void InitializeConnectedAreas()
        {
            // Neighbours are the far ends of this area's routes: the end area of each starting
            // route and the start area of each ending route.
            IWarField warField = this.warField;

            this.startingRoutes.ForEach((IRoute route) =>
                {
                    uint id = route.EndArea.ID;
                    // ID 0 is skipped, and IDs the war field returns null for are dropped, so such
                    // a route adds no neighbour.
                    if (id > 0)
                    {
                        IArea area = warField.GetAreaByID(id);
                        if (area != null)
                        {
                            this.connectedAreas.Add(area);
                        }
                    }
                });

            this.endingRoutes.ForEach((IRoute route) =>
                {
                    uint id = route.StartArea.ID;
                    if (id > 0)
                    {
                        IArea area = warField.GetAreaByID(id);
                        if (area != null)
                        {
                            this.connectedAreas.Add(area);
                        }
                    }
                });

            // The map keeps only the first area per ID, so IsConnectedTo sees each neighbour once
            // even when connectedAreas lists it twice.
            this.connectedAreas.ForEach((IArea area) =>
                {
                    if (!this.connectedAreaMap.ContainsKey(area.ID))
                    {
                        this.connectedAreaMap.Add(area.ID, area);
                    }
                });
        }

        /// <summary>
        /// ユニット配列インデックスを更新する。
        /// </summary>
        public void UpdateUnitAlignmentIndex()
        {
            // Advances the rotation start used by GetAlignedUnitsAlive, but only while the war
            // field has a current player; otherwise the index is left as it is.
            IPlayer currentPlayer = this.warField.GetCurrentPlayer();
            if (currentPlayer == null)
            {
                return;
            }

            ++this.unitAlignmentIndex;

            // Wraps to 0 on reaching the unit count. Example with three units: 0 → 1 → 2 → 0. With
            // no units the index goes to 1 and straight back to 0.
            if (this.unitAlignmentIndex >= this.CurrentUnits.Count)
            {
                this.unitAlignmentIndex = 0;
            }
        }

        /// <summary>
        /// 指定されたエリアとつながっているかどうか。
        /// </summary>
        /// <param name="area">エリア</param>
        /// <returns>つながっている場合はTrue、それ以外はFalseを返します。</returns>
        public bool IsConnectedTo(IArea area)
        {
            // Looks the ID up in the map built by InitializeConnectedAreas, so every call returns
            // false before PostInitialize.
            return this.connectedAreaMap.ContainsKey(area.ID);
        }

        /// <summary>
        /// 指定されたユニットがこのエリアにいるかどうかを返します。
        /// </summary>
        /// <param name="unit">ユニット。</param>
        /// <returns>いる場合はTrue、それ以外はFalseを返します。</returns>
        public bool ContainsUnit(IUnit unit)
        {
            return this.currentUnits.Contains(unit);
        }

        /// <summary>
        /// 指定されたユニットをエリアに追加する。
        /// </summary>
        /// <param name="unit">ユニット。</param>
        /// <returns>追加出来たらTrue、既に含まれてる場合はFalseが返る</returns>
        public bool AddUnit(IUnit unit)
        {
            // A unit is kept at most once; a second add is refused and reported with false,
            // leaving the list and the alignment index unchanged.
            if (this.currentUnits.Contains(unit))
            {
                return false;
            }

            this.currentUnits.Add(unit);
            return true;
        }

        /// <summary>
        /// 指定されたユニットをエリアから削除する。
        /// </summary>
        /// <param name="unit">ユニット。</param>
        /// <returns>削除できたらTrue。見つからなかったらFalseが返る</returns>
        public bool RemoveUnit(IUnit unit)
        {
            // Removing a unit that stands before the rotation start shifts the later units down by
            // one, so the index is decremented to stay on the same unit. Example: units A,B,C with
            // index 2 (C); removing A leaves B,C with index 1, still C. Removing the unit at the
            // index itself leaves the index on its successor. If it was the last unit,
            // GetAlignedUnitsAlive wraps the index back to the first unit.
            int index = this.currentUnits.IndexOf(unit);
            if (index >= 0)
            {
                this.currentUnits.RemoveAt(index);
                if (index < this.unitAlignmentIndex)
                {
                    this.unitAlignmentIndex--;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// エリアの持ち主プレイヤーを変更する。
        /// </summary>
        /// <param name="player">プレイヤー</param>
        /// <returns>変更できたらtrue, 変更なかったらfalse</returns>
        public bool ChangeOwnerPlayer(IPlayer player)
        {
            // Side 0 means unowned. A null player clears ownership; any other player sets both the
            // side and the player.
            bool changed = false;

            if (player != null)
            {
                // Only a change of side counts. A different player of the side already recorded
                // leaves CurrentOwnerPlayer untouched and the method returns false.
                if (this.CurrentOwnerSide != player.Side)
                {
                    this.CurrentOwnerSide = player.Side;
                    this.CurrentOwnerPlayer = player;
                    changed = true;
                }
            }
            else
            {
                if (this.CurrentOwnerSide != 0)
                {
                    this.CurrentOwnerSide = 0;
                    this.CurrentOwnerPlayer = null;
                    changed = true;
                }
            }

            if (changed)
            {
                // Logs the area ID, the node's column and row and the new side, and only when
                // something changed.
                Debug.Log(string.Format("Owner of area:{0}({1},{2}) changed to side:{3}", this.ID, this.RouteNode.Column, this.RouteNode.Row, this.CurrentOwnerSide));
            }

            return changed;
        }

        /// <summary>
        /// 選択する。
        /// </summary>
        /// <returns>真：選択成功、偽：選択失敗。</returns>
        public bool Select()
        {
            // Each guard below refuses the selection and logs why. There must be a current player
            // who is not choosing a skill; there must be no winner yet, no moving unit and no
            // running battle; and the unit action state must be main.
            IPlayer player = this.warField.GetCurrentPlayer();
            if (player == null)
            {
                Debug.Log("Current player not exist");
                return false;
            }

            if (player.CurrentSkillEffect != null)
            {
                Debug.Log("Current player is selecting skill");
                return false;
            }

            if (this.warField.WinnerPlayer != null)
            {
                Debug.Log("Winner player exists");
                return false;
            }

            if (this.warField.CurrentMovingUnit != null)
            {
                Debug.Log("Moving unit exists");
                return false;
            }

            if (this.warField.CurrentBattle != null)
            {
                Debug.Log("Current battle exists");
                return false;
            }

            if (!this.warField.IsMainOfUnitAction)
            {
                Debug.Log("Unit action state is not main");
                return false;
            }

            // The unit to move is the current unit of the current player's deck, and this area
            // must be among that unit's selectable areas.
            IUnit unit = player.Deck.CurrentUnit;
            if (unit == null)
            {
                Debug.Log("Current unit not exist");
                return false;
            }

            List<IArea> selectableAreas = unit.GetCurrentSelectableAreas();
            if (!selectableAreas.Contains(this))
            {
                Debug.Log(string.Format("Not a selectable area:{0}. x:{1} y:{2}", this.ID, this.RouteNode.Column, this.RouteNode.Row));
                return false;
            }

            // All checks passed. SelectWithUnit performs the move itself without repeating them.
            return this.SelectWithUnit(player, unit);
        }

        /// <summary>
        /// 指定されたプレイヤーとユニットでエリアを選択する。
        /// </summary>
        /// <param name="player">プレイヤー。</param>
        /// <param name="unit">ユニット。</param>
        /// <returns>真：選択成功、偽：選択失敗。</returns>
        public bool SelectWithUnit(IPlayer player, IUnit unit)
        {
            // Captured before MoveTo, so the unit can later be removed from the area it started
            // in.
            IArea currentArea = unit.CurrentArea;

            Debug.Log(string.Format(
                "Move unit:{0} {1} from {2}({3},{4}) to {5}({6},{7})", 
                unit.UnitID, unit.Name, 
                currentArea.ID, currentArea.RouteNode.Column, currentArea.RouteNode.Row,
                this.ID, this.RouteNode.Column, this.RouteNode.Row));

            // If the unit refuses the move, neither area's unit list changes and nothing is handed
            // to the war field.
            if (!unit.MoveTo(this))
            {
                Debug.Log("Failed to move");
                return false;
            }

            // The opponent is picked while the moving unit is not yet in this area's list; a null
            // result means no battle follows.
            IUnit opponentUnit = player.SelectFirstOrderOpponentUnit(this);

            // Selecting the area the unit already stands on leaves both lists as they are.
            // Otherwise the unit leaves the old area's list and joins this one.
            if (currentArea != this)
            {
                currentArea.RemoveUnit(unit);
                this.AddUnit(unit);
            }

            // The moving unit is registered with the war field first. A battle between the mover
            // and the opponent is registered only when an opponent was found.
            this.warField.SetMovingUnit(unit, false);
            if (opponentUnit != null)
            {
                this.warField.SetUnitsInBattle(unit, opponentUnit);
            }

            return true;
        }

        /// <summary>
        /// 指定されたユニットがエリアに配置された一連の動作を終えるまで列挙するコルーチン。
        /// </summary>
        /// <param name="unit">配置したユニット。</param>
        /// <returns>列挙オブジェクト。</returns>
        public IEnumerator AfterSettled(IUnit unit)
        {
            // The three follow-up routines need the list of switched-off events, which arrives
            // through the callback at the very end of TurnOffSpecialArea. Until then they stay
            // null.
            IEnumerator recoverLifeRoutine = null;
            IEnumerator changeSideRoutine = null;
            IEnumerator spawnReinforcementRoutine = null;

            IEnumerator routine = this.TurnOffSpecialArea(unit, true, (List<WarFieldEventMasterEntry> turnOffEvents) =>
                {
                    recoverLifeRoutine = this.RecoverLifeOnSpecialArea(unit, turnOffEvents);
                    changeSideRoutine = this.ChangeSideRoutine(unit, turnOffEvents);
                    spawnReinforcementRoutine = this.SpawnReinforcementRoutine(turnOffEvents);
                });

            // Keeps stepping the turn-off routine, yielding one frame each time, until it has
            // finished and its callback has filled all three routines.
            while (routine.MoveNext() || recoverLifeRoutine == null || changeSideRoutine == null || spawnReinforcementRoutine == null)
            {
                yield return null;
            }

            // The follow-ups then run strictly one after another, each to completion: life
            // recovery, then side change, then reinforcements.
            while (recoverLifeRoutine.MoveNext())
            {
                yield return null;
            }

            while (changeSideRoutine.MoveNext())
            {
                yield return null;
            }

            while (spawnReinforcementRoutine.MoveNext())
            {
                yield return null;
            }
        }

        /// <summary>
        /// 発動中の特殊エリアをオフにし、必要に応じて関連する他エリアの特殊エリアもオフにするコルーチン。
        /// </summary>
        /// <param name="unit">ユニット。</param>
        /// <param name="processOtherAreas">他エリアもオフ処理の対象とするフラグ。</param>
        /// <param name="callback">呼び出し元に戻り値となるオフされたイベントマスターを引き渡すコールバック。</param>
        /// <returns>列挙オブジェクト。</returns>
        private IEnumerator TurnOffSpecialArea(IUnit unit, bool processOtherAreas, System.Action<List<WarFieldEventMasterEntry>> callback = null)
        {
            // Event lookups go through the player of the settling unit's side and are keyed by the
            // side of that player's master player.
            IPlayer player = this.warField.GetPlayerBySide(unit.Side);
            uint masterSide = player.MasterPlayer.Side;
            List<uint> triggeredGroups = new List<uint>();
            List<uint> stayedGroups = new List<uint>();
            Dictionary<uint, WarFieldEventTriggerType> triggerTypeByTriggerGroup = new Dictionary<uint, WarFieldEventTriggerType>();
            List<WarFieldEventMasterEntry> turnOffEvents = new List<WarFieldEventMasterEntry>();

            // Sorts each switched-on group. A group with a matching event for that side is turned
            // off below. A group without one stays on and only counts toward the stay cut scene.
            // Groups that are already off are ignored.
            foreach (KeyValuePair<uint, bool> pair in this.triggerStatusByTriggerGroup)
            {
                if (!pair.Value)
                {
                    continue;
                }

                WarFieldEventMasterEntry warFieldEvent = player.GetWarFieldEventByTriggerGroupAndTriggerSide(pair.Key, masterSide);
                if (warFieldEvent == null)
                {
                    stayedGroups.Add(pair.Key);
                }
                else
                {
                    // Only the first trigger type seen per group is kept; it later decides whether
                    // the turn-off spreads to other areas.
                    if (!triggerTypeByTriggerGroup.ContainsKey(pair.Key))
                    {
                        triggerTypeByTriggerGroup.Add(pair.Key, (WarFieldEventTriggerType)warFieldEvent.TriggerType);
                    }

                    triggeredGroups.Add(pair.Key);
                    turnOffEvents.Add(warFieldEvent);
                }
            }

            // Appear-special-area events are indexed two ways so that linked areas can be found:
            // by the trigger group they switch on and by their invalidation group. Both tables
            // stay empty when processOtherAreas is false, which stops any spreading.
            Dictionary<uint, List<WarFieldEventMasterEntry>> appearSpecialAreaEventsByTargetTriggerGroup = new Dictionary<uint, List<WarFieldEventMasterEntry>>();
            Dictionary<uint, List<WarFieldEventMasterEntry>> appearSpecialAreaEventsByTriggerInvalidationGroup = new Dictionary<uint, List<WarFieldEventMasterEntry>>();

            if (processOtherAreas)
            {
                // Only the appear-special-area events of the settling unit's player are indexed.
                List<WarFieldEventMasterEntry> appearSpecialAreaEvents = player.GetWarFieldEvents(WarFieldEventType.AppearSpecialArea);
                appearSpecialAreaEvents.ForEach((WarFieldEventMasterEntry appearSpecialAreaEvent) =>
                    {
                        uint targetTriggerGroup = appearSpecialAreaEvent.TargetTriggerGroup;
                        if (!appearSpecialAreaEventsByTargetTriggerGroup.ContainsKey(targetTriggerGroup))
                        {
                            appearSpecialAreaEventsByTargetTriggerGroup.Add(targetTriggerGroup, new List<WarFieldEventMasterEntry>());
                        }
                        appearSpecialAreaEventsByTargetTriggerGroup[targetTriggerGroup].Add(appearSpecialAreaEvent);

                        uint triggerInvalidationGroup = appearSpecialAreaEvent.TriggerInvalidationGroup;
                        // Invalidation group 0 means the event belongs to no invalidation group,
                        // so it is left out of the second table.
                        if (triggerInvalidationGroup == 0)
                        {
                            return;
                        }

                        if (!appearSpecialAreaEventsByTriggerInvalidationGroup.ContainsKey(triggerInvalidationGroup))
                        {
                            appearSpecialAreaEventsByTriggerInvalidationGroup.Add(triggerInvalidationGroup, new List<WarFieldEventMasterEntry>());
                        }
                        appearSpecialAreaEventsByTriggerInvalidationGroup[triggerInvalidationGroup].Add(appearSpecialAreaEvent);
                    });
            }

            List<IEnumerator> turnOffRoutines = new List<IEnumerator>();
            List<uint> triggerInvalidationGroups = new List<uint>();

            // The flags are cleared in this separate pass after the enumeration above, so the
            // dictionary is not written while it is being enumerated. Any turned-off group also
            // returns the area to the Normal type.
            triggeredGroups.ForEach((uint triggeredGroup) =>
                {
                    this.triggerStatusByTriggerGroup[triggeredGroup] = false;
                    this.SpecialAreaType = SpecialAreaType.Normal;

                    if (!processOtherAreas)
                    {
                        return;
                    }

                    // Spreading happens only when other areas are processed, the group's trigger
                    // type is ReachingAnyArea and some appear event targets this group.
                    if (!triggerTypeByTriggerGroup.ContainsKey(triggeredGroup))
                    {
                        return;
                    }

                    WarFieldEventTriggerType triggerType = triggerTypeByTriggerGroup[triggeredGroup];
                    if (triggerType != WarFieldEventTriggerType.ReachingAnyArea)
                    {
                        return;
                    }

                    if (!appearSpecialAreaEventsByTargetTriggerGroup.ContainsKey(triggeredGroup))
                    {
                        return;
                    }

                    List<WarFieldEventMasterEntry> appearSpecialAreaEvents = appearSpecialAreaEventsByTargetTriggerGroup[triggeredGroup];
                    appearSpecialAreaEvents.ForEach((WarFieldEventMasterEntry appearSpecialAreaEvent) =>
                        {
                            // Each nonzero invalidation group is collected once for the second
                            // pass. Every other target area of the same event gets its own
                            // turn-off routine through the public overload, which does not spread
                            // any further.
                            uint triggerInvalidationGroup = appearSpecialAreaEvent.TriggerInvalidationGroup;
                            if (triggerInvalidationGroup > 0 && !triggerInvalidationGroups.Contains(triggerInvalidationGroup))
                            {
                                triggerInvalidationGroups.Add(triggerInvalidationGroup);
                            }

                            uint id = appearSpecialAreaEvent.TargetAreaID;
                            if (id != this.ID)
                            {
                                IArea area = this.warField.GetAreaByID(id);
                                // The target area from GetAreaByID is used without a null check,
                                // so every target area ID of these events must resolve to an area.
                                turnOffRoutines.Add(area.TurnOffSpecialArea(unit));
                            }
                        });
                });

            // Second pass: each area named by any appear event that shares a collected
            // invalidation group is also switched off, again skipping this area. Example: events X
            // and Y both have invalidation group 5, so reaching X's trigger group also turns off
            // Y's target area.
            triggerInvalidationGroups.ForEach((uint triggerInvalidationGroup) =>
                {
                    if (!appearSpecialAreaEventsByTriggerInvalidationGroup.ContainsKey(triggerInvalidationGroup))
                    {
                        return;
                    }

                    List<WarFieldEventMasterEntry> appearSpecialAreaEvents = appearSpecialAreaEventsByTriggerInvalidationGroup[triggerInvalidationGroup];
                    appearSpecialAreaEvents.ForEach((WarFieldEventMasterEntry warFieldEventMaster) =>
                        {
                            uint id = warFieldEventMaster.TargetAreaID;
                            if (id != this.ID)
                            {
                                IArea area = this.warField.GetAreaByID(id);
                                turnOffRoutines.Add(area.TurnOffSpecialArea(unit));
                            }
                        });
                });

            // When at least one group was turned off, the turn-off cut scene is dispatched and the
            // linked areas' routines are stepped while it plays.
            if (triggeredGroups.Count > 0)
            {
                bool completed = false;

                // 特殊エリアをオフにしたカットシーンを挿入。
                this.warField.CommandDispatcher.Dispatch(
                    Command.CommandType.TurnOffSpecialArea,
                    this, () =>
                    {
                        completed = true;
                    });

                // Each frame steps every pending routine once. The loop ends in the first frame
                // where none reports more work, and it makes one pass even when the list is empty.
                int waitingCount;
                while (true)
                {
                    waitingCount = 0;
                    turnOffRoutines.ForEach((IEnumerator turnOffRoutine) =>
                        {
                            if (turnOffRoutine.MoveNext())
                            {
                                ++waitingCount;
                            }
                        });

                    if (waitingCount == 0)
                    {
                        break;
                    }

                    yield return null;
                }

                // カットシーン終了まで待つ。
                while (!completed)
                {
                    yield return null;
                }
            }

            // 特殊エリアの効果を継続させた場合はカットシーン挿入。
            if (stayedGroups.Count > 0 && this.GetUnitsAlive().Count == 1)
            {
                // The stay cut scene plays only when a switched-on group had no event for this
                // side and exactly one living unit is in the area.
                bool completed = false;

                // 特殊エリアを継続したカットシーンを挿入。
                this.warField.CommandDispatcher.Dispatch(
                    Command.CommandType.StaySpecialArea,
                    this, () =>
                    {
                        completed = true;
                    });

                // カットシーン終了まで待つ。
                while (!completed)
                {
                    yield return null;
                }
            }

            // The callback gets the events of the groups turned off in this area, not those of
            // linked areas. Only AfterSettled passes a callback; the public overload passes null.
            if (callback != null)
            {
                callback.Invoke(turnOffEvents);
            }
        }

        /// <summary>
        /// 特定の条件下でオフにされた特殊エリアイベントによって、ユニットの体力を回復させるコルーチン。
        /// </summary>
        /// <param name="unit">ユニット。</param>
        /// <param name="turnOffEvents">オフにされた特殊エリアイベントのリスト。</param>
        /// <returns>列挙オブジェクト。</returns>
        private IEnumerator RecoverLifeOnSpecialArea(IUnit unit, List<WarFieldEventMasterEntry> turnOffEvents)
        {
            // The cut scene queue is fetched as a component of the war field's game object. Each
            // matching event is played as a cut scene first, and then the unit heals.
            ICutSceneQueue cutSceneQueue = this.warField.GetGameObject().GetComponent(typeof(ICutSceneQueue)) as ICutSceneQueue;

            foreach (WarFieldEventMasterEntry turnOffEvent in turnOffEvents)
            {
                // Events of other types are skipped. The group check below runs after this area's
                // flags and the linked areas have been switched off, so only areas still on block
                // the effect.
                if (turnOffEvent == null || turnOffEvent.Type != (uint)WarFieldEventType.RecoverLifeOnSpecialArea)
                {
                    continue;
                }

                // 他にも有効な同グループトリガーを持つエリアがある場合は回復させない。
                if (this.CountAreasHavingValidTriggerGroup(turnOffEvent.TriggerGroup) > 0)
                {
                    continue;
                }

                // RecoverRatio is a percentage: 30 gives a rate of 0.3 passed to the unit. A ratio
                // of 0 skips both the cut scene and the healing.
                float lifeRecoveryRate = turnOffEvent.RecoverRatio * 0.01f;
                if (lifeRecoveryRate > 0.0f)
                {
                    cutSceneQueue.Enqueue(turnOffEvent);

                    IEnumerator playAllRoutine = cutSceneQueue.PlayAll();
                    while (playAllRoutine.MoveNext())
                    {
                        yield return null;
                    }

                    IEnumerator recoverLifeRoutine = unit.RecoverLifeRoutine(lifeRecoveryRate);
                    while (recoverLifeRoutine.MoveNext())
                    {
                        yield return null;
                    }
                }
            }
        }

        /// <summary>
        /// 特定の条件下でオフにされた特殊エリアイベントによって、自身を別のユニットと入れ替えるコルーチン。
        /// </summary>
        /// <param name="unit">現在の自身。</param>
        /// <param name="turnOffEvents">オフにされた特殊エリアイベントのリスト。</param>
        /// <returns>列挙オブジェクト。</returns>
        private IEnumerator ChangeSideRoutine(IUnit unit, List<WarFieldEventMasterEntry> turnOffEvents)
        {
            // Works like the recovery routine but for deception events. It looks up the original
            // unit and the replacement unit by their enemy unit IDs and swaps them after the cut
            // scene.
            ICutSceneQueue cutSceneQueue = this.warField.GetGameObject().GetComponent(typeof(ICutSceneQueue)) as ICutSceneQueue;

            foreach (WarFieldEventMasterEntry turnOffEvent in turnOffEvents)
            {
                if (turnOffEvent == null || turnOffEvent.Type != (uint)WarFieldEventType.Deception)
                {
                    continue;
                }

                // 他にも有効な同グループトリガーを持つエリアがある場合は変身させない。
                if (this.CountAreasHavingValidTriggerGroup(turnOffEvent.TriggerGroup) > 0)
                {
                    continue;
                }

                uint originEnemyUnitID = turnOffEvent.OriginEnemyUnitID;
                uint changedEnemyUnitID = turnOffEvent.WarFieldEnemyUnitID;

                Unit.NonUserBase originEnemyUnit = null;
                Unit.NonUserBase changedEnemyUnit = null;

                // Searches only the decks of non-user players. The first deck that yields each
                // unit wins, and the two units may come from different players.
                this.warField.Players.ForEach((IPlayer player) =>
                    {
                        IDeck deck = player.Deck;
                        Deck.NonUserBase nonUserDeck = deck as Deck.NonUserBase;
                        if (nonUserDeck == null)
                        {
                            return;
                        }

                        if (originEnemyUnit == null)
                        {
                            originEnemyUnit = nonUserDeck.GetUnitByEnemyUnitID(originEnemyUnitID);
                        }

                        if (changedEnemyUnit == null)
                        {
                            changedEnemyUnit = nonUserDeck.GetUnitByEnemyUnitID(changedEnemyUnitID);
                        }
                    });

                // Nothing happens unless both units exist and the original one is alive and
                // already spawned.
                if (originEnemyUnit == null || 
                    changedEnemyUnit == null ||
                    !originEnemyUnit.IsAlive())
                {
                    continue;
                }

                if (!originEnemyUnit.IsSpawned)
                {
                    continue;
                }

                cutSceneQueue.Enqueue(turnOffEvent);

                IEnumerator playAllRoutine = cutSceneQueue.PlayAll();
                while (playAllRoutine.MoveNext())
                {
                    yield return null;
                }

                // The swap is run on the original unit, with the replacement unit and the
                // triggering event, and finishes before the next event is handled.
                IEnumerator changeToAnotherUnitRoutine = originEnemyUnit.ChangeToAnotherUnit(changedEnemyUnit, turnOffEvent);
                while (changeToAnotherUnitRoutine.MoveNext())
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 特定の条件下でオフにされた特殊エリアイベントによって、別のユニットを増援として出現させるコルーチン。
        /// </summary>
        /// <param name="turnOffEvents">オフにされた特殊エリアイベントのリスト。</param>
        /// <returns>列挙オブジェクト。</returns>
        private IEnumerator SpawnReinforcementRoutine(List<WarFieldEventMasterEntry> turnOffEvents)
        {
            // Spawns reinforcements for each switched-off reinforcement event whose trigger group
            // is now off in every area.
            foreach (WarFieldEventMasterEntry turnOffEvent in turnOffEvents)
            {
                if (turnOffEvent == null || turnOffEvent.Type != (uint)WarFieldEventType.SpawnReinforcementsOnTurnOffSpecialArea)
                {
                    continue;
                }

                // 他にも有効な同グループトリガーを持つエリアがある場合は増援させない。
                if (this.CountAreasHavingValidTriggerGroup(turnOffEvent.TriggerGroup) > 0)
                {
                    continue;
                }

                uint enemyUnitID = turnOffEvent.WarFieldEnemyUnitID;

                Unit.NonUserBase enemyUnit = null;
                IPlayer spawnPlayer = null;

                // spawnPlayer follows each non-user player until one deck yields the enemy unit,
                // so it ends as the player owning that unit. If no deck has the unit, the event is
                // skipped below.
                this.warField.Players.ForEach((IPlayer player) =>
                    {
                        IDeck deck = player.Deck;
                        Deck.NonUserBase nonUserDeck = deck as Deck.NonUserBase;
                        if (nonUserDeck == null)
                        {
                            return;
                        }

                        if (enemyUnit == null)
                        {
                            spawnPlayer = player;
                            enemyUnit = nonUserDeck.GetUnitByEnemyUnitID(enemyUnitID);
                        }
                    });

                if (enemyUnit == null || spawnPlayer == null)
                {
                    continue;
                }

                // The spawn is delegated to that player with the whole event and runs to
                // completion before the next event.
                IEnumerator spawnReinforcementRoutine = spawnPlayer.SpawnReinforcementsOnTurnOffSpecialArea(turnOffEvent);
                while (spawnReinforcementRoutine.MoveNext())
                {
                    yield return null;
                }
            }
        }

        /// <summary>
        /// 指定されたトリガーグループを持つ、特殊エリアがオンになっているエリアの数を数える。
        /// </summary>
        /// <param name="triggerGroup">トリガーグループ。</param>
        /// <returns>指定されたトリガーグループを持つ、特殊エリアがオンになっているエリアの数。</returns>
        private int CountAreasHavingValidTriggerGroup(uint triggerGroup)
        {
            // Counts over all areas of the war field, this one included, through
            // GetTriggerGroupStatus; areas that never had the group count as off.
            int count = 0;

            this.warField.Areas.ForEach((IArea area) =>
                {
                    if (area.GetTriggerGroupStatus(triggerGroup)) 
                    {
                        ++count;
                    }
                });

            return count;
        }

        /// <summary>
        /// このエリアの生存しているユニットのリストを返す
        /// </summary>
        /// <returns>ユニットリスト</returns>
        public List<IUnit> GetUnitsAlive()
        {
            // Filters the stored list directly, giving a new list of the living units in stored
            // order.
            List<IUnit> units = this.currentUnits.FindAll((IUnit unit) =>
               {
                   return unit.IsAlive();
               });

            return units;
        }

        /// <summary>
        /// 指定されたプレイヤー所属のユニットでこのエリアの生存しているユニットのリストを返す
        /// </summary>
        /// <param name="player">プレイヤー</param>
        /// <returns>ユニットリスト</returns>
        public List<IUnit> GetUnitsAlive(IPlayer player)
        {
            // Matches by side only, so any two players of the same side get the same units.
            List<IUnit> units = this.currentUnits.FindAll((IUnit unit) =>
            {
                return (unit.Side == player.Side) && unit.IsAlive();
            });

            return units;
        }

        /// <summary>
        /// 指定されたプレイヤーのユニットが存在する接続エリアのユニットリストを返す
        /// </summary>
        /// <param name="player">プレイヤー</param>
        /// <returns>ユニットリスト</returns>
        public List<IUnit> GetUnitsAliveAtConnectedAreas(IPlayer player)
        {
            // Collects the player's living side units from the copy of each neighbour's unit list,
            // in neighbour order.
            List<IUnit> units = new List<IUnit>();

            this.connectedAreas.ForEach((IArea area) =>
                {
                    units.AddRange(area.CurrentUnits.FindAll((IUnit unit) =>
                        {
                            return unit.Side == player.Side && unit.IsAlive();
                        }));
                });

            return units;
        }

        /// <summary>
        /// 配置順に並び替えたユニットを返す。
        /// 陣営1のユニットがいる場合は陣営1のユニットのみソートする
        /// </summary>
        /// <returns>ユニットリスト</returns>
        public List<IUnit> GetAlignedUnitsAlive()
        {
            // Two orders are possible. With any living user unit present, user units come first,
            // sorted, followed by the other living units in stored order. Otherwise all living
            // units are returned in stored order, rotated to start at unitAlignmentIndex.
            List<IUnit> aligned = new List<IUnit>();
            List<IUnit> units = this.currentUnits;
            List<IUnit> unitsSide1 = new List<IUnit>();
            List<IUnit> unitsNotSide1 = new List<IUnit>();

            units.ForEach((IUnit unit) =>
                                {
                                    if (unit.IsAlive())
                                {
                                    if (unit.Side == Side.User)
                                    {
                                        unitsSide1.Add(unit);
                                    }
                                    else
                                    {
                                        unitsNotSide1.Add(unit);
                                    }
                                    }
                                });
            if (unitsSide1.Count > 0)
            {
                // Units that can move sort before those that cannot, and ties go by ascending
                // UnitID. Example: a movable unit 5 against an immovable unit 2 compares 0 - 1 =
                // -1, so unit 5 comes first.
                unitsSide1.Sort((IUnit a, IUnit b) =>
                    {
                        int compared = ((a.CanMove() ? 0 : 1) - (b.CanMove() ? 0 : 1));
                        if (compared == 0)
                        {
                            compared = a.UnitID - b.UnitID;
                        }

                        return compared;
                    });
                aligned.AddRange(unitsSide1);
                aligned.AddRange(unitsNotSide1);

                // This branch ignores unitAlignmentIndex entirely.
                return aligned;
            }

            // Walks count positions from the alignment index and maps positions past the end back
            // to the start. Example: three units with index 1 read positions 1, 2, 0; an index
            // equal to the count reads 0, 1, 2.
            int count = this.currentUnits.Count;
            int limit = this.unitAlignmentIndex + count;

            for (int i = this.unitAlignmentIndex; i < limit; ++i)
            {
                IUnit unit;

            if (i >= count)
            {
                    unit = units[i - count];
                }
                else
                {
                    unit = units[i];
                }
            
                // Dead units are skipped, so the result can be shorter than the stored list while
                // keeping the rotated order.
                if (unit.IsAlive())
                {
                    aligned.Add(unit);
            }
            }

            return aligned;
        }

        /// <summary>
        /// 指定されたプレイヤーのユニットを返す
        /// </summary>
        /// <param name="player">プレイヤー</param>
        /// <returns>味方ユニットリスト</returns>
        public List<IUnit> GetBuddyUnits(IPlayer player)
        {
            // Gives the same result as GetUnitsAlive(player): the living units of the player's
            // side.
            List<IUnit> units = this.currentUnits.FindAll((IUnit unit) =>
                {
                    return unit.Side == player.Side && unit.IsAlive();
                });

            return units;
        }

        /// <summary>
        /// 指定されたプレイヤーから見た敵ユニットを返す
        /// </summary>
        /// <param name="player">プレイヤー</param>
        /// <returns>敵ユニットリスト</returns>
        public List<IUnit> GetOpponentUnits(IPlayer player)
        {
            // Opponent sides come from the war field. A unit counts as an opponent when its side
            // is in that set and it is alive, so units of any side not returned there are left
            // out.
            List<IPlayer> opponentPlayers = this.warField.GetOpponentPlayersBySide(player.Side);
            HashSet<uint> opponentSideSet = new HashSet<uint>();
            opponentPlayers.ForEach((IPlayer p) =>
                {
                    opponentSideSet.Add(p.Side);
                });

            List<IUnit> units = this.currentUnits.FindAll((IUnit unit) =>
                {
                    return opponentSideSet.Contains(unit.Side) && unit.IsAlive();
                });

            return units;
        }

        /// <summary>
        /// 指定されたユニットのHP回復率を返す
        /// </summary>
        /// <param name="unit">ユニット</param>
        /// <returns>HP回復率</returns>
        public float GetLifeRecoveryRate(IUnit unit)
        {
            // Castle healing applies only on the unit's own castle. User units in a user castle
            // and enemy units in an enemy castle get lifeRecoveryRate (0.2 after Initialize), and
            // every other pairing gets 0.
            if (unit.Side == Side.User && this.AreaType == (uint)AreaTypeInMaster.UserCastle)
            {
                return this.lifeRecoveryRate;
            }
            else if (unit.Side == Side.Enemy && this.AreaType == (uint)AreaTypeInMaster.EnemyCastle)
            {
                return this.lifeRecoveryRate;
            }

            return 0.0f;
        }

        /// <summary>
        /// 指定されたトリガーグループが有効になっているかどうかを返す。
        /// </summary>
        /// <param name="triggerGroup">トリガーグループ。</param>
        /// <returns>指定されたトリガーグループが有効になっているかどうか。</returns>
        public bool GetTriggerGroupStatus(uint triggerGroup)
        {
            // A group never switched on in this area reads as off.
            if (!this.triggerStatusByTriggerGroup.ContainsKey(triggerGroup))
            {
                return false;
            }

            return this.triggerStatusByTriggerGroup[triggerGroup];
        }

        /// <summary>
        /// 特殊エリアをオンにする。
        /// </summary>
        /// <param name="eventMaster">特殊エリアをオンにするトリガーとなったイベントマスター。</param>
        /// <returns>列挙オブジェクト。</returns>
        public IEnumerator TurnOnSpecialArea(WarFieldEventMasterEntry eventMaster)
        {
            // SpecialType must hold a value here. The area takes that special type before the
            // group is switched on and the cut scene is dispatched.
            this.SpecialAreaType = (SpecialAreaType)eventMaster.SpecialType.Value;

            // The group is added, or switched back on if already present, together with the
            // special type.
            this.triggerStatusByTriggerGroup[eventMaster.TargetTriggerGroup] = true;

            // The coroutine finishes only after the dispatcher's completion callback fires for the
            // turn-on cut scene.
            bool completed = false;

            // 特殊エリアオンのカットシーンを挿入。
            this.warField.CommandDispatcher.Dispatch(
                Command.CommandType.TurnOnSpecialArea,
                this, () =>
                {
                    completed = true;
                });

            // カットシーン終了まで待つ。
            while (!completed)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 指定されたユニットがいるなら、特殊エリアをオフにする。
        /// </summary>
        /// <param name="unit">ユニット。</param>
        /// <returns>列挙オブジェクト。</returns>
        public IEnumerator TurnOffSpecialArea(IUnit unit)
        {
            // Public entry used for linked areas. It turns off only this area's groups, plays its
            // cut scenes and reports no events back.
            IEnumerator routine = this.TurnOffSpecialArea(unit, false, null);

            while (routine.MoveNext())
            {
                yield return null;
            }
        }

        /// <summary>
        /// ステータス文字列。
        /// </summary>
        /// <returns>ステータス文字列。</returns>
        public string ToStatusString()
        {
            // Builds a one-line summary of node position, ID, area type, owner side, neighbours as
            // position and ID, and units as side and unit ID. Example: { Pos={3,4}, ID=12, Type=1,
            // Side=2, Conn={ Pos={3, 5}, ID=13 }, Units={ Side=1, Num=2 } }.
            List<string> conns = new List<string>();

            this.connectedAreas.ForEach((IArea area) =>
                {
                    // Doubled braces in the format strings are literal braces. Neighbour positions
                    // get a space after the comma; the area's own position does not.
                    conns.Add(string.Format(
                        "{{ Pos={{{0}, {1}}}, ID={2} }}",
                        area.RouteNode.Column,
                        area.RouteNode.Row,
                        area.ID
                        ));
                });

            string strConns = string.Join(",", conns.ToArray());

            List<string> units = new List<string>();

            this.currentUnits.ForEach((IUnit unit) =>
                {
                    units.Add(string.Format("{{ Side={0}, Num={1} }}", unit.Side, unit.UnitID));
                });

            string strUnits = string.Join(",", units.ToArray());

            string result = string.Format("{{ Pos={0}, ID={1}, Type={2}, Side={3}, Conn={4}, Units={5} }}",
                "{" + this.RouteNode.Column + "," + this.RouteNode.Row + "}",
                this.ID,
                this.AreaType,
                this.CurrentOwnerSide,
                strConns,
                strUnits);

            return result;
        }

        /// <summary>
        /// セーブデータによりデータを上書きする。
        /// </summary>
        /// <param name="saveData">セーブデータ。</param>
        public void LoadSaveData(Dictionary<string, object> saveData)
        {
            // Builds lookups from side to player and from side to unit ID to unit, so saved units
            // can be matched to the live unit objects. Two players sharing a side, or two units of
            // one deck sharing an ID, make Add throw.
            Dictionary<uint, IPlayer> playerBySide = new Dictionary<uint, IPlayer>();
            this.warField.Players.ForEach((IPlayer player) =>
            {
                playerBySide.Add(player.Side, player);
            });

            Dictionary<uint, Dictionary<byte, IUnit>> unitByUnitIDBySide = new Dictionary<uint, Dictionary<byte, IUnit>>();
            foreach (KeyValuePair<uint, IPlayer> pair in playerBySide)
            {
                Dictionary<byte, IUnit> unitByUnitID = new Dictionary<byte, IUnit>();

                pair.Value.Deck.Units.ForEach((IUnit unit) =>
                    {
                        unitByUnitID.Add(unit.UnitID, unit);
                    });

                unitByUnitIDBySide.Add(pair.Key, unitByUnitID);
            }

            // The unit list is replaced, not merged, and the CurrentUnits key must be present
            // because it is read without a check. Entries whose side or unit ID match no live unit
            // are dropped. Values are parsed from their string form, so numbers stored as any
            // numeric type or as text are accepted.
            this.currentUnits = new List<IUnit>();
            List<object> currentUnits = saveData["CurrentUnits"] as List<object>;
            currentUnits.ForEach((object unitObj) =>
                {
                    Dictionary<string, object> unitData = unitObj as Dictionary<string, object>;
                    uint side = uint.Parse(unitData["Side"].ToString());
                    byte unitID = byte.Parse(unitData["UnitID"].ToString());

                    if (unitByUnitIDBySide.ContainsKey(side) && unitByUnitIDBySide[side].ContainsKey(unitID))
                    {
                        this.currentUnits.Add(unitByUnitIDBySide[side][unitID]);
                    }
                });

            // TriggerStatus is optional because ToSaveData leaves it out when empty. Its entries
            // are added to the existing flag table, so a group already in the table makes Add
            // throw.
            if (saveData.ContainsKey("TriggerStatus"))
            {
                Dictionary<string, object> triggerStatusByTriggerGroup = saveData["TriggerStatus"] as Dictionary<string, object>;
                foreach (KeyValuePair<string, object> pair in triggerStatusByTriggerGroup)
                {
                    this.triggerStatusByTriggerGroup.Add(uint.Parse(pair.Key.ToString()), bool.Parse(pair.Value.ToString()));
                }
            }

            // An owner side with no matching player, including 0, leaves the area unowned.
            uint currentOwnerSide = uint.Parse(saveData["CurrentOwnerSide"].ToString());
            if (playerBySide.ContainsKey(currentOwnerSide))
            {
                this.CurrentOwnerSide = currentOwnerSide;
                this.CurrentOwnerPlayer = playerBySide[this.CurrentOwnerSide];
            }
            else
            {
                this.CurrentOwnerSide = 0;
                this.CurrentOwnerPlayer = null;
            }

            // A missing SpecialAreaType falls back to Normal; a saved number is cast straight to
            // the enum.
            uint? specialAreaType = null;
            if (saveData.ContainsKey("SpecialAreaType"))
            {
                specialAreaType = uint.Parse(saveData["SpecialAreaType"].ToString());
            }

            if (specialAreaType.HasValue)
            {
                this.SpecialAreaType = (SpecialAreaType)specialAreaType.Value;
            }
            else
            {
                this.SpecialAreaType = SpecialAreaType.Normal;
            }
        }

        /// <summary>
        /// セーブデータ。
        /// </summary>
        /// <returns>セーブデータ。</returns>
        public virtual Dictionary<string, object> ToSaveData()
        {
            // Virtual, so a derived area class can override what is saved.
            var saveData = new Dictionary<string, object>();

            List<object> currentUnitDicts = new List<object>();
            // CurrentUnits is written only when the unit list exists, as it does after either
            // Initialize. Each unit is stored as its side and unit ID, which LoadSaveData uses to
            // find it again.
            if (this.currentUnits != null)
            {
                this.currentUnits.ForEach((IUnit unit) =>
                    {
                        Dictionary<string, object> unitData = new Dictionary<string, object>();
                        unitData.Add("Side", unit.Side);
                        unitData.Add("UnitID", unit.UnitID);

                        currentUnitDicts.Add(unitData);
                    });

                saveData.Add("CurrentUnits", currentUnitDicts);
            }

            // Keys become strings to match the string-keyed form that LoadSaveData parses back
            // with uint.Parse. Groups switched off are still saved as false; the entry is left out
            // only when the table is empty.
            Dictionary<string, object> triggerStatusByTriggerGroup = new Dictionary<string, object>();
            foreach (KeyValuePair<uint, bool> pair in this.triggerStatusByTriggerGroup)
            {
                triggerStatusByTriggerGroup.Add(pair.Key.ToString(), pair.Value);
            }

            if (triggerStatusByTriggerGroup.Count > 0)
            {
                saveData["TriggerStatus"] = triggerStatusByTriggerGroup;
            }

            // The special type is saved as its uint value, matching the parse in LoadSaveData; the
            // area ID is stored alongside it.
            saveData.Add("CurrentOwnerSide", this.CurrentOwnerSide);
            saveData.Add("SpecialAreaType", (uint)this.SpecialAreaType);
            saveData.Add("ID", this.ID);

            return saveData;
        }

        /// <summary>
        /// 【別名解決のメンバ】このモデルに関連づいているGameObjectを返す。
        /// </summary>
        /// <returns>【別名解決のメンバ】このモデルに関連づいているGameObject</returns>
        GameObject IArea.GetGameObject()
        {
            // Explicit IArea member that forwards to this object's own GetGameObject, so code
            // holding only the interface reaches the same game object.
            return this.GetGameObject();
        }
    }
}
