/*
 * Holds the user-side and enemy-side character parameter lists for the first battle tutorial as
 * given to the constructor; the lists are stored by reference.
 */
using System.Collections.Generic;
using Landetix.Model.Battle;

/// <summary>
/// 	初めてのバトルチュートリアルに必要なデータ.
/// </summary>
namespace Landetix.Model.Tutorial
{
    public class FirstBattleModel
    {
        public FirstBattleModel(List<TutorialCharaParam> userTutorialCharaParams, List<TutorialCharaParam> enemyTutorialCharaParams)
        {
            UserTutorialCharaParam = userTutorialCharaParams;
            EnemyTutorialCharaParam = enemyTutorialCharaParams;
        }

        public List<TutorialCharaParam> UserTutorialCharaParam
        {
            get;
            private set;
        }

        public List<TutorialCharaParam> EnemyTutorialCharaParam
        {
            get;
            private set;
        }
    }
}
