/*
 * Ends a unit's action. It first disables status-icon touching on every unit controller. Then,
 * when the current deck unit is player-side, placed in an area and unable to move, it plays the
 * talk cut scenes registered for that area.
 */
using System.Collections;

using Controller = global::Landetix.GameComponent.NPCWarField.Controller;

namespace Landetix.GameComponent.NPCWarField.Command
{
    public class EndUnitActionCommand : CommandBase
    {
        #region メインコルーチン

        public override IEnumerator Execute()
        {
            Debug.Log("EndUnitActionCommand");

            this.WarFieldController.ForEachUnitController(eachUnitController =>
            {
                eachUnitController.DisableTouchingStatusIcon();
            });

            // 攻撃終了
            Model.IUnit unit = this.WarField.GetCurrentPlayer().Deck.CurrentUnit;

            // All four conditions must hold; otherwise the command ends with no cut scene.
            if (unit != null
                && unit.Side == Model.WarFieldSide.Player
                && unit.CurrentArea != null
                && !unit.CanMove())
            {
                // ユーザーのキャラクター窮地会話
                var talkCutScenes =
                    this.WarField.NPCCutScenes.GetCutScenes(
                        Landetix.Model.WarField.WarFieldEventType.Talk,
                        eventMaster => eventMaster.WarFieldAreaIDs.Find(
                            areaID => areaID == unit.CurrentArea.ID) != 0);

                if (talkCutScenes.Count > 0)
                {
                    // 背景のちらほら会話を停止
                    bool isStoppingTalk = true;
                    //背景会話を止める
                    this.WarFieldController.GetComponent<Controller.BackgroundCharacterTalkController>().Stop(() => isStoppingTalk = false);
                    //背景会話が止まるまで待つ
                    while (isStoppingTalk) { yield return null; }

                    // 会話順次再生
                    bool isPlayingCutScene = true;

                    // Input is unlocked before playback so the cut scenes can take touches.
                    this.WarFieldController.UIRootController.UnlockInput();
                    this.WarFieldController.PlayCutScene(talkCutScenes, () => isPlayingCutScene = false);

                    while (isPlayingCutScene)
                    {
                        yield return null;
                    }
                }
            }
        }
        #endregion
    }
}
