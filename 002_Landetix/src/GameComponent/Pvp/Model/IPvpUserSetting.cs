/*
 * Holds the skip-battle flag. ToggleSkipBattle reports back through an Action<bool> callback.
 */
using System;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpUserSetting
    {
        bool IsSkipBattleEnabled { get; }
        void ToggleSkipBattle(Action<bool> callback);
    }
}
