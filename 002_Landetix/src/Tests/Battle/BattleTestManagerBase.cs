/*
 * Empty abstract base for battle test managers that adds nothing to GameBehaviour.
 */
namespace Landetix.Tests.Battle
{
    using UnityEngine;

    public abstract class BattleTestManagerBase : GameBehaviour
    {
    
    }
}
