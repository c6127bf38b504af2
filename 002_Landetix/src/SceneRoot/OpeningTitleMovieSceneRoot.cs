/*
 * Closes any open alert dialog, then plays the title movie. When playback ends it paints a
 * full-screen sprite black, destroys the movie object and, once no scene switch is running, moves
 * to the City scene with no transition name. A 6-second coroutine also paints the sprite black,
 * and isSwitchedScreenColor limits the color change to the first of the two paths.
 */
using System.Collections;

using UnityEngine;

using TeldaRel;
using TeldaRel.Scene;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;

using Landetix.SceneRoot;


namespace Landetix.SceneRoot {

    //OpeningTitleMovieルート
    public class OpeningTitleMovieSceneRoot : SceneRoot {

        //画面色変更時間
        private const float ScreenColorSwitchTime = 6f;

        //フルスクリーンムービープレファブ
        [SerializeField]
        private GameObject fullScreenMoviePrefab;
        //フルスクリーン黒Sprite
        [SerializeField]
        private GameObject fullScreenWhiteSprite;

        //画面色変更済みフラグ
        private bool isSwitchedScreenColor;

        //==================================================
        //初期化
        //==================================================
        protected override void Initialize() {
            // Reset on each initialization so one of the two black-paint paths can act.
            isSwitchedScreenColor = false;

            base.Initialize();

            //ムービーを再生する
            this.PlayMovie();
        }

        //=================================================
        //ムービー再生
        //=================================================
        private void PlayMovie() {
            //表示中のダイアログを閉じる
            AlertDialog dialog = AlertDialogManager.Instance.CurrentDialog;
            // Only the dialog that AlertDialogManager reports as current is closed; with none
            // open, nothing happens.
            if (dialog != null) {
                dialog.Close();
            }

            //ムービー再生
            GameObject fullScreenMovieGO = NGUITools.AddChild(gameObject, fullScreenMoviePrefab);
            fullScreenMovieGO.GetComponent<FullScreenMovie>().Initialize("TitleMovie.mp4.bytes");
            // Touches are set not to skip; the City transition is started only from the completion
            // callback.
            fullScreenMovieGO.GetComponent<FullScreenMovie>().IsSkipWhenTouched = false;

            //コールバックを設定する
            fullScreenMovieGO.GetComponent<FullScreenMovie>().Play(() => {
                //画面色チェンジ
                SwitchScreenColorToBlack();

                //動画の削除
                Object.Destroy(fullScreenMovieGO);

                // Runs as a coroutine so the switch waits for any in-progress scene switch to
                // finish.
                StartCoroutine(SwitchSceneToCityEnumerator());
            });

            //次のタイトルムービーへの遷移も視野に入れ、ディレイ経過後に画面色を黒くする
            StartCoroutine(this.WaitAndSwitchScreenColor(ScreenColorSwitchTime));
        }

        //==================================================
        //画面カラースィッチ（黒）
        //==================================================
        private void SwitchScreenColorToBlack() {
            // A second call, from either the timer or the callback, returns here.
            if (isSwitchedScreenColor) {
                return;
            }
            // The sprite held in fullScreenWhiteSprite is the one painted black; if it or its
            // UIWidget is missing, the flag stays false.
            if (fullScreenWhiteSprite != null) {
                UIWidget whiteWidget = fullScreenWhiteSprite.GetComponent<UIWidget>();
                if (whiteWidget != null) {
                    whiteWidget.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
                    isSwitchedScreenColor = true;
                }
            }
        }

        //==================================================
        //動画コールバックなしのときの対応
        //==================================================
        private IEnumerator WaitAndSwitchScreenColor(float waitTime) {
            // For example, with the 6-second constant the sprite turns black at 6 s even if the
            // movie has not ended yet.
            if (waitTime > 0.0f) {
                yield return new WaitForSeconds(waitTime);
            }

            this.SwitchScreenColorToBlack();

            yield break;
        }
        //==================================================
        //シーン切り替え完了後に市街地へ
        //==================================================
        private IEnumerator SwitchSceneToCityEnumerator() {
            //シーンが切り替わり切ったら
            while (SceneSwitchManager.IsSceneSwitching) {
                // Polled once per frame.
                yield return null;
            }

            //市街地へ
            SceneSwitcher.SwitchScene(Scenes.City, null, string.Empty);
        }
    }
}
