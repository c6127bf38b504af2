/*
 * Supplies the fixed first-battle tutorial setup: three user and three enemy TutorialCharaParam
 * entries, declared as static lists.
 */
using System.Collections.Generic;
using Landetix.Model.Battle;

namespace Landetix.Model.Tutorial
{
    public class FirstBattleBuilder
    {
        private static readonly List<TutorialCharaParam> defaultUserTutorialCharaParams = new List<TutorialCharaParam>() {
            new TutorialCharaParam(80000001, 1, 0.99f),
            new TutorialCharaParam(80000002, 1, 0),
            new TutorialCharaParam(80000003, 1, 0)
        };

        private static readonly List<TutorialCharaParam> defaultEnemyTutorialCharaParams = new List<TutorialCharaParam>()
        {
            new TutorialCharaParam(80000004, 1, 0),
            new TutorialCharaParam(80000005, 1, 0),
            new TutorialCharaParam(80000006, 1, 0)
        };

        /// <summary>
        /// Every model built here receives the same static list instances, so a change to one
        /// model's lists shows up in all of them.
        /// </summary>
        public FirstBattleModel BuildDefault()
        {
            return new FirstBattleModel(defaultUserTutorialCharaParams, defaultEnemyTutorialCharaParams);
        }
    }
}
