/*
 * Chooses which alive side A characters fill the three battle slots in auto mode, and whether each
 * of them should use its skill. GetDeployResult stores the battle and reads side B's deployment to
 * get one enemy attribute per slot. It then fills empty slots in stages: attribute-matched picks
 * under three abnormal-state filters with six match and HP criteria each, followed by
 * unconditional fill passes under the same filters. All stages share remainingCharacters and
 * selectedCharacterArray, and a character is removed from the list when placed in a slot, so no
 * one is placed twice. The skill decision for each chosen character comes from an invoker picked
 * by battle type in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
    public class BattleAutoModeDeployer
    {
        /// <summary>
        /// HP-rate floor for the first criteria in each stage, compared with &gt;= against
        /// GetHpRate. The later criteria use 0 instead.
        /// </summary>
        public const float      MinLifeRatio = 0.4f;

        private IBattle         battle;
        private List<IBattleChara> remainingCharacters;
        private PawnAttribute[] enemyAttributeArray;
        private IBattleChara[]  selectedCharacterArray;
        private AutoBattleSkillInvoker skillInvoker;

        /// <summary>
        /// Outcome for one slot. The setters are private, so a result is fixed once built.
        /// </summary>
        public class DeployResult
        {
            public DeployResult(bool _isUseSkill, IBattleChara _chara, int posIdx)
            {
                isUseSkill = _isUseSkill;
                chara = _chara;
                this.posIdx = posIdx;
            }

            public bool isUseSkill { get; private set; }
            public IBattleChara chara { get; private set; }
            public int posIdx { get; private set; }
        }

        /// <summary>
        /// Any battle type other than the four listed throws, so construction fails before any
        /// deployment is attempted.
        /// </summary>
        public BattleAutoModeDeployer(BattleType battleType, bool isReplayOrSummarizedBattle)
        {
            switch(battleType)
            {
                case BattleType.Default:
                    skillInvoker = new DefautlBattleSkillInvoker();
                    break;
                case BattleType.NPCEvent:
                case BattleType.Pvp:
                case BattleType.RankMatch:
                    if (isReplayOrSummarizedBattle == true)
                    {
                        // リプレイならオートと挙動を合わせるために特殊な判定クラスを使用する
                        skillInvoker = new ObservingBattleSkillInvoker();
                    }
                    else
                    {
                        skillInvoker = new DefautlBattleSkillInvoker();
                    }
                    break;
                default:
                    throw new Exception((string.Format("Unhandled BattleType:{0}!",battleType)));
            }

            if(skillInvoker == null)
            {
                throw new Exception("skillInvoker is null");
            }
        }

        /// <summary>
        /// Each call replaces the stored battle, the slot array, the enemy attributes and the
        /// remaining list, so selections are not carried over between calls.
        /// </summary>
        public List<DeployResult> GetDeployResult(IBattle battle) {
            SelectCharacters(battle);

            List<DeployResult> result = GenerateAutoModeResult();
            return result;
        }

        private void SelectCharacters(IBattle battle)
        {
            this.battle = battle;

            // 一旦 先手を攻撃側とする
            var side = Side.A;
            // The user side is fixed to Side.A here, and SetupEnemyAttributeArray reads the
            // opponent from Side.B.
            var userUnit = this.battle.GetUnitIF(side);
            var selectChara = new BattleChara[3];
            selectedCharacterArray = selectChara;

            this.enemyAttributeArray = new PawnAttribute[3];

            this.remainingCharacters = userUnit.GetAliveCharasIF();

            // Must run after remainingCharacters is set, because the number of enemy slots used is
            // capped at the number of alive user characters.
            SetupEnemyAttributeArray(this.remainingCharacters.Count);

            // まず行動不能状態でないキャラの中から適性のあるキャラを選出する
            {
                var exceptAbnormalStates = new List<AbnormalStateID>();
                exceptAbnormalStates.Add(AbnormalStateID.Panic);
                exceptAbnormalStates.Add(AbnormalStateID.Sleep);

                // Three passes with shrinking exclusions: first anyone asleep or panicking is
                // skipped, then only those panicking, then no one. Each pass only fills slots that
                // are still empty.
                TrySelectCharacters(exceptAbnormalStates);
            }

            // 次に恐慌状態でないキャラの中から適性のあるキャラを選出する
            {
                var exceptAbnormalStates = new List<AbnormalStateID>();
                exceptAbnormalStates.Add(AbnormalStateID.Panic);
                TrySelectCharacters(exceptAbnormalStates);
            }

            // それで足りなかったら、とにかく適性のキャラを選出する
            TrySelectCharacters(null);

            // Everyone alive has been placed, so the fill passes are skipped. Some slots can still
            // be empty at this point.
            if(remainingCharacters.Count == 0)
            {
                return;
            }

            // 行動不能状態でないキャラをすべて選出する
            {
                // Slots still empty after matching, including slots whose enemy attribute is
                // INVALID, are filled in remaining-list order. Characters free of Panic and Sleep
                // go first, then those free of Panic, then anyone.
                Predicate<IBattleChara> match = (IBattleChara chara) =>
                    {
                        return !chara.IsValidAbnormalState(AbnormalStateID.Panic) && !chara.IsValidAbnormalState(AbnormalStateID.Sleep);
                    };
                SelectCharactersForRemainingPos(match);
            }

            // 次に恐慌状態でないキャラをすべて選出する
            {
                Predicate<IBattleChara> match = (IBattleChara chara) =>
                    {
                        return !chara.IsValidAbnormalState(AbnormalStateID.Panic);
                    };
                SelectCharactersForRemainingPos(match);
            }

            // 全部選出する
            SelectCharactersForRemainingPos();

            return;
        }

        private void TrySelectCharacters(List<AbnormalStateID> exceptAbnormalStates)
        {
            // The order sets priority: a strong match with at least MinLifeRatio HP is tried
            // before an even one, and weak matches come last regardless of HP. A criterion with 0f
            // accepts any HP rate.
            TrySelectCharactersByCriteria(PawnAttributeMatchType.Strong, MinLifeRatio, exceptAbnormalStates);           // HP40%以上で1表示に対して有利
            TrySelectCharactersByCriteria(PawnAttributeMatchType.Even, MinLifeRatio, exceptAbnormalStates);             // HP40%以上で1表示に対して均衡
            TrySelectCharactersByCriteria(PawnAttributeMatchType.Strong, 0f, exceptAbnormalStates);             // HP40%以下で1表示に対して有利
            TrySelectCharactersByCriteria(PawnAttributeMatchType.Even, 0f, exceptAbnormalStates);               // HP40%以下で1表示に対して均衡
            TrySelectCharactersByCriteria(PawnAttributeMatchType.Weak, MinLifeRatio, exceptAbnormalStates);             // HP40%以上で1表示に対して不利
            TrySelectCharactersByCriteria(PawnAttributeMatchType.Weak, 0f, exceptAbnormalStates);               // HP40%以下で1表示に対して不利
        }

        private void SetupEnemyAttributeArray(int userCharaCount)
        {
            var enemyOrder = battle.GetPlayerIF(Side.B).DeploymentInfoIF;
            int validCharaCount = 0;
            // Example: with two alive user characters and three enemy entries, slots 0 and 1 get
            // the enemies' attributes and slot 2 gets INVALID. A null entry also yields INVALID
            // without being counted.
            for (var i = 0; i < 3; i++)
            {
                var deploymentInfo = enemyOrder.FindIF(i);

                // 自分の編成キャラ数よりは1回の戦闘で行動する敵の数が少ない
                // ここには1回の戦闘で行動する敵の編成が来ているから、
                // それを超えたものは無視する
                if(deploymentInfo != null && validCharaCount < userCharaCount)
                {
                    PawnAttribute eat = deploymentInfo.CharaIF.GetAttribute();
                    enemyAttributeArray[i] = eat;
                    ++validCharaCount;
                }
                else
                {
                    enemyAttributeArray[i] = PawnAttribute.INVALID;
                }
            }
        }

        private void TrySelectCharactersByCriteria(PawnAttributeMatchType? attributeMatchType, float minLifeRatio, List<AbnormalStateID> exceptAbnormalStates)
        {
            if (remainingCharacters.Count == 0)
            {
                return;
            }

            // Each empty slot is handled on its own and gets at most one character per call. Lower
            // slots get first pick from the shared remaining list.
            for (int idx = 0; idx < 3; ++idx)
            {
                if(this.selectedCharacterArray[idx] != null)
                {
                    // すでに選出されている
                    continue;
                }

                // マッチタイプに従って有効相性属性を取得する
                List<PawnAttribute> desiredAttributes = null;
                if (this.enemyAttributeArray != null)
                {
                    var eat = this.enemyAttributeArray[idx];

                    // Invalidの場合はエントリーが登録されていないので、以降は探さない
                    if(eat == PawnAttribute.INVALID)
                    {
                        // INVALID slots are never filled here, only later by
                        // SelectCharactersForRemainingPos.
                        continue;
                    }

                    if (attributeMatchType.HasValue)
                    {
                        // The battle supplies the attribute list for the slot's enemy attribute
                        // and the requested match type. A null list makes the search accept any
                        // attribute.
                        desiredAttributes = this.battle.GetAttributesByMatchType( eat, attributeMatchType.Value );
                    }
                }

                // 条件に合うキャラを探す
                BattleChara selectedChara = TrySelectDesiredChara(desiredAttributes, minLifeRatio, exceptAbnormalStates);
                // When no one fits, the slot stays null for a later criterion or pass.
                if(selectedChara != null)
                {
                    this.selectedCharacterArray[idx] = selectedChara;
                    this.remainingCharacters.Remove(selectedChara);
                }
            }


        }

        // 残っているキャラのリストから条件のあうキャラを探して返す
        private BattleChara TrySelectDesiredCharaSub(PawnAttribute? desiredAttribute, float minLifeRatio, List<AbnormalStateID> exceptAbnormalStates)
        {
            // Characters are checked in remaining-list order, and the first one that passes the
            // attribute, HP and exclusion tests is returned.
            foreach (BattleChara chara in remainingCharacters)
            {
                // 属性は問わないか、属性が一致しているなら
                if(desiredAttribute == null || chara.GetAttribute() == desiredAttribute.Value)
                {
                    // HPが基準以上なら                    
                    if (chara.GetHpRate() >= minLifeRatio)
                    {
                        if(exceptAbnormalStates != null && exceptAbnormalStates.Count > 0)
                        {
                            List<AbnormalStateID> abnormalStates = chara.GetCurrentAbnormalState();
                            // Collects the character's current states that appear in the exclusion
                            // list. Any hit rejects the character and the loop moves on.
                            List<AbnormalStateID> findResults = abnormalStates.FindAll((AbnormalStateID x)=>{
                                    return exceptAbnormalStates.FindAll((AbnormalStateID y) =>{
                                            return y == x;
                                        }).Count > 0;
                                });
                            if(findResults.Count > 0)
                            {
                                // 除外条件に合ってしまったのでスキップ
                                continue;
                            }
                        }
                        return chara;
                    }
                }
            }
            return null;
        }

        // 属性に合うキャラを探して返す
        // 渡したリストに記載された属性の順にキャラを選んで返す
        // 基本は味方が有利な属性順に並んでいるリストを渡している
        private BattleChara TrySelectDesiredChara(List<PawnAttribute> desiredAttributes, float minLifeRatio, List<AbnormalStateID> exceptAbnormalStates)
        {
            if (desiredAttributes != null)
            {
                // Attribute order outranks list order. With desired attributes [P, Q] and
                // remaining characters [a Q character, a P character], the P character is
                // returned.
                foreach (var desiredAt in desiredAttributes)
                {
                    BattleChara chara = TrySelectDesiredCharaSub(desiredAt, minLifeRatio, exceptAbnormalStates);
                    if( chara != null)
                    {
                        return chara;
                    }
                }
            }
            else
            {
                BattleChara chara = TrySelectDesiredCharaSub(null, minLifeRatio, exceptAbnormalStates);
                if(chara != null)
                {
                    return chara;
                }
            }
            return null;
        }

        // まだ選んでいない編成箇所にキャラを詰める
        private void SelectCharactersForRemainingPos(Predicate<IBattleChara> match = null)
        {
            if (remainingCharacters.Count == 0)
            {
                return;
            }

            List<IBattleChara> selectChara = null;
            if(match == null)
            {
                // A copy is taken so that removing from selectChara does not touch
                // remainingCharacters. The FindAll branch already yields a new list.
                selectChara = new List<IBattleChara>(remainingCharacters);
            }
            else
            {
                selectChara = remainingCharacters.FindAll(match);
            }

            if (selectChara.Count == 0)
            {
                return;
            }

            for (int idx = 0; idx < 3; ++idx)
            {
                // Candidates go in order into empty slots from index 0 upward and are removed from
                // both lists. Candidates beyond the number of empty slots stay in
                // remainingCharacters.
                if (this.selectedCharacterArray[idx] == null && selectChara.Count > 0)
                {
                    var remainingChara = selectChara[0];

                    // selectCharaは残っているキャラ全体から条件で選抜されたキャラのリスト
                    selectChara.Remove(remainingChara);

                    // 全体からも削除
                    remainingCharacters.Remove(remainingChara);

                    this.selectedCharacterArray[idx] = remainingChara;
                }
            }
        }

        private List<DeployResult> GenerateAutoModeResult()
        {
            List<DeployResult> deployResultList = new List<DeployResult>();
            for (int idx = 0; idx < selectedCharacterArray.Length; ++idx)
            {
                if (selectedCharacterArray[idx] != null)
                {
                    // posIdx is the slot index. When a slot is empty the result list is shorter,
                    // and list positions then differ from slot indices.
                    deployResultList.Add(new DeployResult( skillInvoker.IsUseSkill( selectedCharacterArray[idx], battle ), selectedCharacterArray[idx], idx ));
                }
            }
            return deployResultList;
        }
    }
}
