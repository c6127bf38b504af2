/*
 * Base for skill effects whose targets follow the skill's TargetType: 2 asks for a single unit, 3
 * for an area, and any other type relies on GetDefaultEffectedUnits, which only yields candidates
 * for type 1. Subclasses supply candidates through GetSelectableTargetUnit. CanInvoke checks that
 * suitable candidates exist, and the Select methods turn a choice into EffectedUnits for the
 * invocation to act on. EffectedUnits is filled lazily from the defaults unless a selection or
 * loaded save data set it first, and only that list of units is added to the base save data.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Skill.Effect
{
    public abstract class RequiresTargetUnitSkillEffectBase : SkillEffectBase
    {
        /// <summary>
        /// 効果対象ユニット
        /// </summary>
        public IUnit TargetUnit { get; protected set; }

        /// <summary>
        /// 効果対象エリア
        /// </summary>
        public IArea TargetArea { get; protected set; }

        /// <summary>
        /// Backing field for EffectedUnits; ToSaveData and LoadSaveData use it directly, so saving
        /// never triggers the lazy default.
        /// </summary>
        private List<IUnit> effectedUnits;
        public override List<IUnit> EffectedUnits 
        {
            get 
            {
                // Cached once non-null; when GetDefaultEffectedUnits returns null the default is
                // recomputed on every read.
                if (effectedUnits != null)
                {
                    return effectedUnits;
                }

                effectedUnits = GetDefaultEffectedUnits();

                return effectedUnits;
            }
            protected set { effectedUnits = value; }
        }

        public RequiresTargetUnitSkillEffectBase(uint skillEffectID, ISkill skill, IPlayer player, IWarField warField) : base(skillEffectID, skill, player, warField)
        {
        }

        /// <summary>
        /// 対象不要な場合の場合、デフォルトで与える効果対象を取得
        /// </summary>
        /// <returns>対象がいる場合、対象のリスト</returns>
        protected virtual List<IUnit> GetDefaultEffectedUnits()
        {
            // 自ユニットを対象とする場合
            if (skill.TargetType == 1)
            {
                // For TargetType 1 every selectable candidate becomes an effected unit, and no
                // selection step is needed.
                return GetSelectableTargetUnit();
            }

            // Types 2 and 3 get their list from SelectTargetUnit or SelectTargetArea, so they have
            // no default.
            return null;
        }

        public override bool CanInvoke()
        {
            // Base rule first: a skill with no remaining uses is never invocable, whatever its
            // targets.
            if (!base.CanInvoke())
            {
                return false;
            }

            // 対象要求スキルの場合
            if (RequiresTargetUnit())
            {
                // 効果対象ユニットの候補がいないなら発動不可
                if (GetSelectableTargetUnit().Count == 0)
                {
                    return false;
                }
            }
            // エリア指定要求スキルの場合
            else if (RequiresTargetArea())
            {
                // 効果対象エリアの候補がいないなら発動不可
                if (GetSelectableTargetArea().Count == 0)
                {
                    return false;
                }
            }
            else
            {
                // Any other target type needs a non-empty default list; null and empty are both
                // rejected.
                List<IUnit> defaultEffectedUnits = GetDefaultEffectedUnits();
                if (defaultEffectedUnits == null || defaultEffectedUnits.Count == 0)
                {
                    return false;
                }
            }
            return true;
        }

        public override bool RequiresTargetUnit()
        {
            // 個別対象スキルなら対象の選択が必要
            if (skill.TargetType == 2)
            {
                return true;
            }
            return false;
        }

        public override bool SelectTargetUnit(IUnit unit)
        {
            // 既に対象ユニットを選択している場合
            if (TargetUnit != null)
            {
                return false;
            }

            // 対象を記憶
            TargetUnit = unit;

            // 個別対象スキルなら効果対象も設定
            if (skill.TargetType == 2)
            {
                // Single-target skills act on exactly the chosen unit, replacing any list computed
                // lazily before.
                this.EffectedUnits = new List<IUnit>() { unit };
            }
            else if (skill.TargetType == 3)
            {
                // エリア指定の際は個別対象として選択することは出来ない。
                return false;
            }

            return true;
        }

        public override bool RequiresTargetArea()
        {
            // エリア指定スキルなら対象エリアの選択が必要
            if (skill.TargetType == 3)
            {
                return true;
            }
            return false;
        }

        public override bool SelectTargetArea(IArea area)
        {
            // 既に対象エリアを選択している場合
            if (TargetArea != null)
            {
                return false;
            }

            // 対象エリアを記憶
            TargetArea = area;

            // 個別対象スキルの際は対象エリアは記憶しない
            if (skill.TargetType == 2)
            {
                return false;
            }
            // エリア対象スキルなら該当するエリアが存在してるか確認し、そのエリアにいる対象ユニットに効果を与える。
            else if (skill.TargetType == 3)
            {
                // The chosen area counts only if it holds at least one candidate, and its grouped
                // candidate list becomes the effected units.
                Dictionary<IArea, List<IUnit>> selectableTargetArea = GetSelectableTargetArea();
                if (selectableTargetArea.ContainsKey(area))
                {
                    EffectedUnits = selectableTargetArea[area];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Groups the candidates from GetSelectableTargetUnit by their CurrentArea, so only areas
        /// holding a candidate appear as keys. Example: candidates A and B in area X and C in area
        /// Y give {X: [A, B], Y: [C]}; no candidates give an empty dictionary.
        /// SkillEffectBase.GetSelectableTargetUnit returns null, so a subclass has to override it
        /// before this is used.
        /// </summary>
        public override Dictionary<IArea, List<IUnit>> GetSelectableTargetArea()
        {
            List<IUnit> units = GetSelectableTargetUnit();
            Dictionary<IArea, List<IUnit>> areaBasedUnits = new Dictionary<IArea, List<IUnit>>();
            foreach (IUnit unit in units)
            {
                if (!areaBasedUnits.ContainsKey(unit.CurrentArea))
                {
                    areaBasedUnits.Add(unit.CurrentArea, new List<IUnit>());
                }
                areaBasedUnits[unit.CurrentArea].Add(unit);
            }

            return areaBasedUnits;
        }

        /// <summary>
        /// 全ての敵ユニットを対象とする
        /// </summary>
        /// <returns></returns>
        protected List<IUnit> GetAllOpponentUnits()
        {
            List<IUnit> units = new List<IUnit>();
            // Collects the units of every opponent of this effect's player, as reported by
            // UnitsOnAnyArea of each opponent's deck.
            warField.GetOpponentPlayersBySide(this.player.Side).ForEach(player =>
            {
                player.Deck.UnitsOnAnyArea().ForEach(unit =>
                {
                    units.Add(unit);
                });
            });
            return units;
        }

        /// <summary>
        /// 効果の終了ラウンドを計算.
        /// </summary>
        /// <returns>終了ラウンド</returns>
        protected uint CalcExpirationRoundForUniqueSideTargets()
        {
            // Expiration starts at the current round, and a DurationRound of 0 leaves it there.
            // Otherwise, if GetPlayersReady contains a player of the first effected unit's side,
            // one round is taken off before adding. Example: round 5 with duration 2 gives 6 when
            // such a player exists and 7 when not.
            uint expirationRound = warField.CurrentRound;
            
            uint durationRound = skill.WarFieldSkillMaster.DurationRound;
            if (0 < durationRound)
            {
                // 対象の隊が一周以内に行動するか
                List<IPlayer> players = warField.GetPlayersReady();
                // Reads EffectedUnits[0], so at least one effected unit must be set before this
                // runs, and all targets are treated as belonging to that one side.
                uint targetSide = this.EffectedUnits[0].Side;
                IPlayer player = players.Find(_player => {
                    return _player.Side == targetSide;
                });
                if (player != null)
                {
                    durationRound--;
                }

                expirationRound += durationRound;
            }

            return expirationRound;
        }

        public override void LoadSaveData(System.Collections.Generic.Dictionary<string, object> saveData)
        {
            base.LoadSaveData(saveData);

            // 効果対象ユニットの読み込み
            if (saveData.ContainsKey("EffectedUnits"))
            {
                // The list is rebuilt only when the key exists; otherwise effectedUnits keeps its
                // value and may still be filled lazily.
                effectedUnits = new List<IUnit>();

                System.Collections.Generic.List<System.Object> effectedUnitDicts = saveData["EffectedUnits"] as System.Collections.Generic.List<System.Object>;
                foreach (System.Object effectedUnitDict in effectedUnitDicts)
                {
                    System.Collections.Generic.Dictionary<string, System.Object> dict = effectedUnitDict as System.Collections.Generic.Dictionary<string, System.Object>;
                    // Each entry is resolved through its Side to a player and then by UnitID
                    // within that player's deck; entries whose unit is not found are skipped.
                    IPlayer player = this.warField.GetPlayerBySide(uint.Parse(dict["Side"].ToString()));

                    uint unitID = uint.Parse(dict["UnitID"].ToString());
                    IUnit unit = player.Deck.Units.Find(_unit =>
                    {
                        return _unit.UnitID == unitID;
                    });
                    if (unit != null)
                    {
                        effectedUnits.Add(unit);
                    }
                }

                // A saved list that resolves to no units at all is treated as a broken session and
                // raises an exception.
                if (effectedUnits.Count == 0)
                {
                    throw new System.Exception(string.Format("Invalid session. EffectedUnits of skill not exists"));
                }
            }
        }

        public override System.Collections.Generic.Dictionary<string, object> ToSaveData()
        {
            System.Collections.Generic.Dictionary<string, object> saveData = base.ToSaveData();

            // 効果対象ユニットの保存
            System.Collections.Generic.List<System.Object> effectedUnitDicts = new System.Collections.Generic.List<System.Object>();

            // Only a list that is already set is written, as Side and UnitID pairs. The key is
            // left out when the list is empty, which LoadSaveData reads as no saved targets.
            if (effectedUnits != null)
            {
                this.effectedUnits.ForEach(unit =>
                {
                    effectedUnitDicts.Add(new Dictionary<string, System.Object>()
                {
                    { "Side", unit.Side },
                    { "UnitID", unit.UnitID }
                });
                });
                if (0 < effectedUnitDicts.Count)
                {
                    saveData["EffectedUnits"] = effectedUnitDicts;
                }
            }

            return saveData;
        }
    }
}
