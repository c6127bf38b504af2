/*
 * Chooses which AI action a battle character takes each turn from an ordered list of action
 * models. The first call picks a random action whose CanStartWith is set. Later calls walk forward
 * through the list, wrapping around, until an action passes the availability checks.
 * OnAbnormalActionExecuted marks the next call so it moves to a different action group once; after
 * that, further abnormal turns repeat the current action. A seal state swaps any active skill for
 * the substitute normal attack without moving the current index.
 */
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
	public class BattleCharacterAI
	{
        private const int InvalidActionIndex = -1;

        private List<BattleAIActionModel> aiActionModels;
        /// <summary>
        /// Starts at InvalidActionIndex so the first call knows to pick a starting action.
        /// </summary>
        private int currentActionIndex;

        private BattleAIActionModel substituteNormalAttackModel;
        private bool hasExecutedAbnormalAction;
        /// <summary>
        /// Set after one group skip, so back-to-back abnormal actions do not keep jumping groups.
        /// </summary>
        private bool hasSkippedActionGroup;

        public BattleCharacterAI(List<BattleAIActionModel> aiActionModels, BattleAIActionModel substituteNormalAttackModel)
		{
            this.aiActionModels = aiActionModels;
            this.substituteNormalAttackModel = substituteNormalAttackModel;

            if (this.aiActionModels == null || this.aiActionModels.Count == 0)
            {
                throw new System.Exception("Need at least one AIActionModel.");
            }

            this.currentActionIndex = InvalidActionIndex;
        }

        public BattleAIActionModel RetrieveNextAIAction(BattleAIRequirement battleAIRequirement, BattleRandom rand)
        {
            // ★ 最初
            if (this.currentActionIndex == InvalidActionIndex)
            {
                this.currentActionIndex = this.DecideInitialActionIndex(rand);
                return this.aiActionModels[this.currentActionIndex];
            }

            // ★ 最初以外
            BattleAIActionModel nextAction = null;
            
            if (this.hasExecutedAbnormalAction)
            {
                // The flag is used once per OnAbnormalActionExecuted call.
                this.hasExecutedAbnormalAction = false;

                if (this.hasSkippedActionGroup)
                {
                    nextAction = this.aiActionModels[this.currentActionIndex];
                }
                else
                {
                    this.hasSkippedActionGroup = true;

                    nextAction = this.RetrieveNextAvailableAction(battleAIRequirement, isAfterAbnormalAction: true);
                }

                // アクションが見つからなければ、最初に戻る
                if (nextAction == null)
                {
                    // When no action in another group qualifies, the sequence restarts from a
                    // random starting action.
                    this.currentActionIndex = this.DecideInitialActionIndex(rand);
                    nextAction = this.aiActionModels[this.currentActionIndex];
                }
            }
            else
            {
                // A normal turn re-arms the group skip for the next abnormal action.
                this.hasSkippedActionGroup = false;

                nextAction = this.RetrieveNextAvailableAction(battleAIRequirement, isAfterAbnormalAction: false);
                if (nextAction == null)
                {
                    global::Debug.LogError("No AIActions are available! Used the same action for now.");

                    nextAction = this.aiActionModels[this.currentActionIndex];
                }
            }

            if (nextAction == null)
            {
                throw new System.Exception("BattleCharacterAI could not decide nextAction!");
            }

            // スキル封印状態なら代替技に差し替える
            if (battleAIRequirement.HasSealAbnormalState
                && nextAction.AIActionType == BattleAIActionType.ActiveSkill)
            {
                // currentActionIndex is left unchanged, so the original sequence resumes once the
                // seal ends.
                nextAction = this.substituteNormalAttackModel;
            }

            return nextAction;
        }

        private BattleAIActionModel RetrieveNextAvailableAction(BattleAIRequirement battleAIRequirement, bool isAfterAbnormalAction)
        {
            // 同じグループの行動もチェックする
            var toCheckEndIndex = this.aiActionModels.Count;
            // The loop goes up to Count inclusive, so the last candidate is the current index
            // itself. With 4 actions and current index 2, it checks 2+1 to 2+4 mod 4, giving 3, 0,
            // 1, 2.
            for (int toCheckIndex = 1; toCheckIndex <= toCheckEndIndex; toCheckIndex++)
            {
                var nextActionIndex = (this.currentActionIndex + toCheckIndex) % this.aiActionModels.Count;

                if (this.CheckActionAvailability(nextActionIndex, battleAIRequirement, isAfterAbnormalAction))
                {
                    // The index moves only when a candidate passes, so a null result leaves the
                    // position unchanged.
                    this.currentActionIndex = nextActionIndex;
                    return this.aiActionModels[this.currentActionIndex];
                }
            }

            return null;
        }

        public void OnAbnormalActionExecuted()
        {
            this.hasExecutedAbnormalAction = true;
        }

        // 初期アクションは、CanStartWithがtrueなやつの中からランダムに決まる
        private int DecideInitialActionIndex(BattleRandom rand)
        {
            var initialActionIndexes = new List<int>();

            for (var i = 0; i < this.aiActionModels.Count; i++)
            {
                if (this.aiActionModels[i].CanStartWith)
                {
                    initialActionIndexes.Add(i);
                }
            }

            // Falls back to the first row rather than throwing.
            if (initialActionIndexes.Count == 0)
            {
                global::Debug.LogError("No AIActions whose CanStartWith is true are found! Used the action in the first row for now.");
                return 0;
            }

            return initialActionIndexes[rand.Range(0, initialActionIndexes.Count)];
        }

        private bool CheckActionAvailability(int index, BattleAIRequirement battleAIRequirement, bool isAfterAbnormalAction = false)
        {
            BattleAIActionModel currentAIActionMaster = this.aiActionModels[this.currentActionIndex];
            BattleAIActionModel toCheckAIActionMaster = this.aiActionModels[index];

            // 同じアクショングループだったら、使用可とする
            if (currentAIActionMaster.ActionGroup == toCheckAIActionMaster.ActionGroup)
            {
                // After an abnormal action, actions in the same group are refused so the search
                // moves to the next group.
                if (isAfterAbnormalAction)
                {
                    return false;
                }

                return true;
            }

            // 何の条件もない時は、使用OK
            if ((toCheckAIActionMaster.MinTurn == 0)
                && (toCheckAIActionMaster.MaxLifeRatio == 0)
                && (toCheckAIActionMaster.MaxLivingChara == 0))
            {
                return true;
            }

            // 指定された条件が満たされていない場合はfalse
            if (!this.CheckTurnCount(toCheckAIActionMaster.MinTurn, battleAIRequirement.TurnCount)
                && !this.CheckLifeRatio(toCheckAIActionMaster.MaxLifeRatio, battleAIRequirement.LifeRatio)
                && !this.CheckLivingCharaNum(toCheckAIActionMaster.MaxLivingChara, battleAIRequirement.LivingCharaNum))
            {
                return false;
            }

            return true;
        }

        private bool CheckTurnCount(uint minTurn, uint turnCount)
        {
            // The bound is inclusive: with MinTurn 3, turn 3 passes and turn 2 does not.
            if (minTurn != 0 && turnCount >= minTurn)
            {
                return true;
            }

            return false;
        }

        private bool CheckLifeRatio(uint maxlifeRatio, uint lifeRatio)
        {
            // Strictly below: with MaxLifeRatio 50, a ratio of 50 fails and 49 passes.
            if (maxlifeRatio != 0 && lifeRatio < maxlifeRatio)
            {
                return true;
            }

            return false;
        }

        private bool CheckLivingCharaNum(uint maxLivingCharaNum, uint livingCharaNum)
        {
            // Inclusive: with a limit of 2, two living characters pass and three do not.
            if (maxLivingCharaNum != 0 && livingCharaNum <= maxLivingCharaNum)
            {
                return true;
            }

            return false;
        }
	}
}
