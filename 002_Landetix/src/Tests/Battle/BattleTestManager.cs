/*
 * Battle test manager that destroys its own instance as soon as Start runs.
 */
namespace Landetix.Tests.Battle
{
    using UnityEngine;

    public class BattleTestManager : BattleTestManagerBase
    {
        // Use this for initialization
        void Start()
        {
            GameObject.Destroy(this);
        }
    }
}
