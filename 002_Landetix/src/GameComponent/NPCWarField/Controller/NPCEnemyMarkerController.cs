/*
 * Turns an enemy marker on the war field into a touch target that opens the enemy status view on a
 * long press. Initialize connects a displacement sensor to the marker's BoxCollider and the UI
 * camera, then subscribes three handlers: touch start sets a flag, movement checks for a hold, and
 * touch end checks for a short tap. The two delegate fields, set by EnableTouchingMarker and
 * DisableTouchingMarker, decide which actions run. On a long press the marker plays a pop
 * animation, the HUD buttons hide, and the status controller shows the living units of the area
 * that holds the lowest-ID opponent unit.
 */
using UnityEngine;
using System.Collections;
using TeldaRel.Transaction;
using TeldaRel.Touch;
using Landetix.Dao.PlayerData;

using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Hud;
using NWF = Landetix.GameComponent.NPCWarField.Model;

using System.Collections.Generic;
using System.Linq;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    /// <summary>
    /// 敵マーカーを管理するコントローラ
    /// </summary>
    public class NPCEnemyMarkerController : GameBehaviour
    {
        #region フィールド変数
        /// <summary>
        /// エリア
        /// </summary>
        private AreaController areaController;

        /// <summary>
        /// 戦場
        /// </summary>
        private WarFieldController warFieldController;

        /// <summary>
        /// タップしたときに作動させるTouchCollider
        /// </summary>
        private Collider enemyMarkerTouchCollider;

        /// <summary>
        /// マーカー専用タッチセンサー
        /// </summary>
        private IDisplacementSensor enemyMarkerDisplacementSensor;

        /// <summary>
        /// TapStarted
        /// </summary>
        private bool isTapStarted = false;

        /// <summary>
        /// タップしたときに実行するデリゲート
        /// </summary>
        private System.Action onTapMarkerAction;

        /// <summary>
        /// 長押ししたときに実行するデリゲート
        /// </summary>
        private System.Action onLongTapMarkerAction;

        /// <summary>
        /// タップ判定に使用する閾値時間
        /// </summary>
        private float tapThresholdTime = 0.4f;

        /// <summary>
        /// タップ判定に使用するスクリーン座標系の距離閾値
        /// </summary>
        private float tapThresholdDistance = 20f;

        /// <summary>
        /// 敵ステータスコントローラ
        /// </summary>
        private NPCUnitStatusController npcUnitStatusController;

        #endregion

        #region メソッド

        /// <summary>
        /// エリアとタッチ開始のイベント登録を行う
        /// </summary>
        /// <param name="warFieldController"></param>
        /// <param name="areaController"></param>
        public void Initialize(WarFieldController warFieldController, AreaController areaController)
        {
            this.warFieldController = warFieldController;
            this.areaController = areaController;

            // The status controller and the UI camera both come from the war field's UI root, so
            // the sensor's hit tests use UI camera space.
            npcUnitStatusController = warFieldController.UIRootController.NPCUnitStatusController;

            UIRoot UIRoot = warFieldController.GetComponentInChildren<UIRoot>();

            var camera = UIRoot.GetComponentInChildren<Camera>();
            
            // 当たり判定
            this.enemyMarkerTouchCollider = base.GetComponent<BoxCollider>();

            // タッチセンサ
            this.enemyMarkerDisplacementSensor = gameObject.AddComponent<DisplacementSensor>();
            // The sensor is added at run time and tests touches against the marker's BoxCollider
            // as seen from the UI camera.
            if (this.enemyMarkerDisplacementSensor != null)
            {
                this.enemyMarkerDisplacementSensor.RegionDetection.Collider = this.enemyMarkerTouchCollider;
                this.enemyMarkerDisplacementSensor.RegionDetection.Camera = camera;

                enemyMarkerDisplacementSensor.DisplacementMoveStarted += this.OnDisplacementMoveStarted;
                enemyMarkerDisplacementSensor.DisplacementMoving += this.OnDisplacementMoving;
                enemyMarkerDisplacementSensor.DisplacementMoveEnded += this.OnDisplacementMoveEnded;
            }

            // マーカータップを有効にする
            this.EnableTouchingMarker();
        }

        /// <summary>
        /// マーカー専用タッチセンサのイベント登録を行うメソッド
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="args">情報</param>
        private void OnDisplacementMoveStarted(object sender, TeldaRel.NotifyEventArgs<DisplacementInformation> args)
        {
            // Marks a touch as a possible tap. The flag is cleared once a hold has been judged, so
            // one touch never triggers both a long tap and a tap.
            this.isTapStarted = true;
        }

        /// <summary>
        /// タップのフォームが完了したときに実行するメソッド
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="args">情報</param>
        private void OnDisplacementMoving(object sender, TeldaRel.NotifyEventArgs<DisplacementInformation> args)
        {
            var touchInformation = args.Notice.TouchInformation;

            // 一定時間以上反応しているか判定
            float duration = touchInformation.Time - touchInformation.BeganTime;
            // A hold is judged once, when the touch has lasted at least 0.4 seconds. Example: held
            // 0.5 s and moved 10 screen units fires the long-tap action; moved 30 units clears the
            // flag without firing, so the release is not a tap either.
            if (duration >= tapThresholdTime && isTapStarted)
            {
                isTapStarted = false;

                // タップ判定
                if (Vector3.Distance(touchInformation.BeganScreenPoint, touchInformation.ScreenPoint) <= tapThresholdDistance)
                {
                    // 長押し判定
                    if (onLongTapMarkerAction != null)
                        onLongTapMarkerAction();
                }
            }
        }

        /// <summary>
        /// タップが終了したときに実行するメソッド
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="args">情報</param>
        private void OnDisplacementMoveEnded(object sender, TeldaRel.NotifyEventArgs<DisplacementInformation> args)
        {
            var touchInformation = args.Notice.TouchInformation;

            // A release counts as a tap only if the notice is valid, the touch has ended, no hold
            // was judged, and the finger moved at most 20 screen units from where it began.
            if (!args.Notice.IsValid)
            {
                return;
            }

            if (touchInformation == null)
            {
                return;
            }

            if (!isTapStarted)
            {
                return;
            }

            if (touchInformation.TouchStatus != TouchStatus.Ended)
            {
                return;
            }

            // タップ判定
            if (Vector3.Distance(touchInformation.BeganScreenPoint, touchInformation.ScreenPoint) > tapThresholdDistance)
            {
                return;
            }

            OnTap();
        }

        /// <summary>
        /// タップ時の処理
        /// </summary>
        private void OnTap()
        {
            // With the delegates set by EnableTouchingMarker this action is null, so a short tap
            // does nothing.
            if (onTapMarkerAction != null)
            {
                onTapMarkerAction();
                return;
            }
        }

        /// <summary>
        /// ポップするメソッド
        /// </summary>
        /// <returns>The pop.</returns>
        public IEnumerator Pop(System.Action callback)
        {
            // The one-frame yield lets the animation start before IsPlaying is polled. The
            // callback runs once the UnitIconPop clip has finished.
            gameObject.GetComponent<Animation>().Play("UnitIconPop");
            
            yield return null;
            while (gameObject.GetComponent<Animation>().IsPlaying("UnitIconPop")) yield return null;

            if (callback != null)
            {
                callback();
            }

            yield break;
        }

        /// <summary>
        /// 長押し時の処理
        /// </summary>
		private void OnLongTap()
        {
            // A long press is ignored while footer options or the filter are open, when there is
            // no current player, or while that player is on auto.
            if (HudManager.Footer.IsOptionsOpen || HudManager.Filter.IsShown)
            {
                return;
            }
            
            var player = warFieldController.WarField.GetCurrentPlayer();
            if (player == null)
            {
                return;
            }

            if (player.IsAuto)
            {
                return;
            }

			//全ての敵ユニットの中で一番先に生成されたやつのステータスを表示する
			List<NWF.IUnit> units = areaController.Area.GetOpponentAllUnits(warFieldController.WarField.GetPlayerBySide(Model.WarFieldSide.User));

			// Opponents are taken relative to the User side's player; with no opponents, nothing
			// is shown.
			if(units.Count < 1)
				return;

			// Sorts in ascending UnitID order; for IDs 7, 3 and 5, the unit with ID 3 comes first.
			// Only that unit's area is used, and every living unit in it is passed to the status
			// view.
			units.Sort((a, b) => (a.UnitID - b.UnitID));

			StartCoroutine(Pop(() =>
            {
                // Order is pop animation, then the HUD buttons hide, then the status dialog opens
                // with the HUD hidden, a background shown and the normal transition.
                warFieldController.UIRootController.HideButtons(() =>
                {
                    npcUnitStatusController.HideHudBeforeShow = true;
                    npcUnitStatusController.ShowBackgroundOnShow = true;
                    npcUnitStatusController.DialogTransitionMode = DialogTransitionMode.Normal;
                    npcUnitStatusController.Show(warFieldController.WarField.NPCAreas.GetAreaByID(units[0].CurrentArea.ID).GetUnitsAlive(), null, null);
                });
            }));
        }

        /// <summary>
        /// マーカータップ（ステータス表示）を有効化する
        /// </summary>
        public void EnableTouchingMarker()
        {
            // Enables the collider and routes only long presses to OnLongTap; short taps have no
            // action.
            enemyMarkerTouchCollider.enabled = true;
            this.onTapMarkerAction = null;
            this.onLongTapMarkerAction = this.OnLongTap;
        }

        /// <summary>
        /// マーカータップ（ステータス表示）を無効化する
        /// </summary>
        public void DisableTouchingMarker()
        {
            // Disables the collider and clears both actions, so no touch on the marker does
            // anything.
            enemyMarkerTouchCollider.enabled = false;
            this.onTapMarkerAction = null;
            this.onLongTapMarkerAction = null;
        }
        #endregion
    }
}
