/*
 * Finds a skill combo among one side's pending skill actions and reorders the shared action queue
 * so that the combo members act back to back. CreateActiveSkillComboInfo filters for eligible
 * skill users. It then picks as starter the earliest one that shares a belonging or an attribute
 * with at least one other eligible user. It walks the matching actions in queue order, tags each
 * with an ActiveSkillComboInfo and moves each one directly behind the previous member. The
 * starter's info is completed last with the union of the combo types, and every member then
 * receives its own copies of the member ID lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Landetix.Model.Battle
{
    public class ActiveSkillComboCreator
    {
        public ActiveSkillComboCreator()
        {
        }

        // 指定したSideのキャラでコンボ対象を探す。
        // 見つかった場合はTrueを返し、actionProcessListを
        // コンボが発生できるように並び変え、ActiveSkillComboInfoを設定する。
        public static bool CreateActiveSkillComboInfo(List<PrioritizeAction> actionProcessList, Side side)
        {
            // 生きて且つ指定したSideのキャラでスキル発動をするキャラを探す
            List<PrioritizeAction> targetActionList = actionProcessList.FindAll(x =>
                    x.actChara.IsAlive() && x.actChara.GetSide() == side
                    && x.isSkill && x.actChara.IsAbleSkill() && !x.actChara.IsValidDisableActionAbnormalState());

            // A combo needs at least two eligible skill users. Returning false here leaves
            // actionProcessList and every comboInfo unchanged.
            if (targetActionList.Count < 2)
            {
                return false;
            }

            PrioritizeAction startAction = null;
            List<PrioritizeAction> workActionList = null;
            // Candidates are visited in queue order and the grouping test is symmetric. So the
            // first action whose group has two or more members is also the first element of that
            // group, which makes workActionList[0] the startAction.
            foreach (PrioritizeAction action in targetActionList)
            {
                // コンボ対象の内、最高優先度にきたキャラをコンボのスタートに
                List<PrioritizeAction> findActionList = targetActionList.FindAll(
                    x => x == action || x.actChara.GetBelongingTo() == action.actChara.GetBelongingTo()
                        || x.actChara.GetAttribute() == action.actChara.GetAttribute());
                // Members only need to match the starter, by belonging or by attribute, not each
                // other. The group keeps the original queue order.
                if (findActionList.Count >= 2)
                {
                    startAction = action;
                    workActionList = findActionList;
                    break;
                }
            }

            // Reached when no two eligible actions share a belonging or an attribute.
            if (startAction == null)
            {
                return false;
            }

            // コンボのログ生成用の集約情報
            var comboCharaIds = new List<int>();
            var comboBattleCharaIds = new List<int>();
            // Collects the union of the followers' match flags. The starter is skipped at i == 0,
            // so its own info is overwritten with this union after the loop.
            ActiveSkillComboType comboType = ActiveSkillComboType.INVALID;

            // コンボ優先度順に並び変え、コンボ情報を設定する
            for (int i = 0; i < workActionList.Count; i++)
            {
                PrioritizeAction act = workActionList[i];

                // 記憶するコンボ情報の作成
                ActiveSkillComboInfo comboInfo = new ActiveSkillComboInfo();
                comboInfo.comboIndex = i;
                comboInfo.side = act.actChara.GetSide().Clone();
                if (i == 0)
                {
                    // スタートキャラもコンボ対象だが、一番最初だからここでは何もしない
                }
                else
                {
                    if (act.actChara.GetBelongingTo() == startAction.actChara.GetBelongingTo())
                    {
                        // 苗字でコンボ一致時情報の設定
                        comboInfo.comboType |= ActiveSkillComboType.BelongingTo;
                        comboInfo.clanName = act.actChara.Clan.Name;
                        comboInfo.clanId = (int)act.actChara.GetBelongingTo();
                        comboType |= ActiveSkillComboType.BelongingTo;
                    }
                    if (act.actChara.GetAttribute() == startAction.actChara.GetAttribute())
                    {
                        // 属性でコンボ一致時情報の設定
                        comboInfo.comboType |= ActiveSkillComboType.PawnAttribute;
                        comboInfo.attribute = act.actChara.GetAttribute();
                        comboType |= ActiveSkillComboType.PawnAttribute;
                    }

                    // コンボ対象を一時削除
                    actionProcessList.Remove(act);

                    // コンボ情報設定後に
                    // リストからコンボ対象を一旦削除し、直前のコンボ対象の後に差し込む
                    PrioritizeAction prev = workActionList[i-1];
                    // prev was already placed in an earlier iteration, so the members form one
                    // block starting at the starter's position. Example: with queue [A, X, B, Y,
                    // C] and members A, B, C, i = 1 moves B behind A giving [A, B, X, Y, C], and i
                    // = 2 moves C behind B giving [A, B, C, X, Y].
                    actionProcessList.Insert(actionProcessList.IndexOf(prev) + 1, act);
                }

                // コンボ情報の設定
                act.comboInfo = comboInfo;

                // コンボ対象キャラクターIDを記憶
                comboCharaIds.Add(act.actChara.GetCharaId());
                comboBattleCharaIds.Add(act.actChara.GetId());
            }

            // コンボの起点キャラにもコンボ情報設定
            startAction.comboInfo.comboType = comboType;
            // The starter's clan and attribute details are read from its own character, depending
            // on the IsComboClan and IsComboPawnAttribute flags of the info that now holds the
            // union type.
            if (startAction.comboInfo.IsComboClan == true)
            {
                startAction.comboInfo.clanName = startAction.actChara.Clan.Name;
                startAction.comboInfo.clanId = (int)startAction.actChara.Clan.ID;
            }
            if (startAction.comboInfo.IsComboPawnAttribute == true)
            {
                startAction.comboInfo.attribute = startAction.actChara.GetAttribute();
            }

            // コンボ情報に、キャラIDを設定
            foreach (PrioritizeAction act in workActionList)
            {
                // Each member gets separate copies of the ID lists, so a change to one action's
                // list does not reach the others. Both lists hold IDs in combo order.
                act.comboInfo.comboCharaIds = new List<int>(comboCharaIds);
                act.comboInfo.comboBattleCharaIds = new List<int>(comboBattleCharaIds);
            }

            return true;
        }
    }
}
