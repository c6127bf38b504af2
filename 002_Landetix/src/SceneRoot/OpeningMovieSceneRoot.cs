/*
 * Plays the opening movie when the scene initializes. When playback ends it paints a full-screen
 * sprite white, destroys the movie object and moves on to the first tutorial battle. A 20-second
 * coroutine also paints the sprite white, and the isSwitchedScreenColor flag limits the color
 * change to whichever of the two paths runs first. The battle step waits until no scene switch is
 * running, stores new battle parameters in HeapManager under a fixed key, prepares the tutorial
 * director and switches to the battle scene with a white fade.
 */
using System.Collections;

using UnityEngine;

using TeldaRel.Scene;
using TeldaRel.Transaction;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Tutorial;

using Landetix.SceneRoot;

using Landetix.Model.Battle;
using Landetix.Model.Tutorial;

namespace Landetix.SceneRoot {

    //OpeningMovieルート
    public class OpeningMovieSceneRoot : SceneRoot {

        //画面色変更時間
        private const float ScreenColorSwitchTime = 20f;

        //フルスクリーンムービープレファブ
        [SerializeField]
        private GameObject fullScreenMoviePrefab;
        //フルスクリーン白Sprite
        [SerializeField]
        private GameObject fullScreenWhiteSprite;

        //画面色変更済みフラグ
        private bool isSwitchedScreenColor;

        //==================================================
        //初期化
        //==================================================
        protected override void Initialize() {
            // Cleared on every initialization so that one of the two paint paths started by
            // PlayOpening can set the color.
            isSwitchedScreenColor = false;

            base.Initialize();

            //ムービーを再生する
            PlayOpening();
        }

        //=================================================
        //ムービー再生
        //=================================================
        private void PlayOpening() {
            //ムービー再生
            GameObject fullScreenMovieGO = NGUITools.AddChild(gameObject, fullScreenMoviePrefab);
            fullScreenMovieGO.GetComponent<FullScreenMovie>().Initialize("OpeningMovie.mp4.bytes");
            // Touches are set not to skip the movie; the battle step is started only from the Play
            // completion callback below.
            fullScreenMovieGO.GetComponent<FullScreenMovie>().IsSkipWhenTouched = false;

            //コールバックを設定する
            fullScreenMovieGO.GetComponent<FullScreenMovie>().Play(() => {
                //画面色チェンジ
                SwitchScreenColorToWhite();
                
                //動画の削除
                Object.Destroy(fullScreenMovieGO);

                //チュートリアルバトルシーン遷移(リソース)
                StartCoroutine(PlayFirstBattleEnumerator());
            });

            //ディレイ経過後に画面色を白くする
            StartCoroutine(WaitAndSwitchScreenColor(ScreenColorSwitchTime));
        }

        //==================================================
        //画面カラースィッチ（白）
        //==================================================
        private void SwitchScreenColorToWhite() {
            // Example: the 20-second timer paints at 20 s and the movie ends later; the callback's
            // call returns here without touching the color again.
            if (isSwitchedScreenColor) {
                return;
            }
            // If the sprite or its UIWidget is missing, the flag stays false, so a later call
            // tries again.
            if (fullScreenWhiteSprite != null) {
                UIWidget whiteWidget = fullScreenWhiteSprite.GetComponent<UIWidget>();
                if (whiteWidget != null) {
                    whiteWidget.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    isSwitchedScreenColor = true;
                }
            }
        }

        //==================================================
        //動画コールバックなしのときの対応
        //==================================================
        private IEnumerator WaitAndSwitchScreenColor(float waitTime) {
            // A wait of zero or less paints on the coroutine's first step.
            if (waitTime > 0.0f) {
                yield return new WaitForSeconds(waitTime);
            }

            SwitchScreenColorToWhite();

            yield break;
        }

        //==================================================
        //戦闘シーンへ遷移するを時間調整追加(リソース)
        //==================================================
        private IEnumerator PlayFirstBattleEnumerator() {
            //シーンが切り替わり切ったら
            while (SceneSwitchManager.IsSceneSwitching) {
                // Checked once per frame until SceneSwitchManager reports no switch in progress.
                yield return null;
            }

            //戦闘情報
            FirstBattleModel firstBattleModel = new FirstBattleBuilder().BuildDefault();

            BattleInitParam initParam = BattleInitParam.BuildForFirstTutorialBattle("Tutorial.BattleInitParam", firstBattleModel.UserTutorialCharaParam, firstBattleModel.EnemyTutorialCharaParam);
            // When the battle ends it transitions to the OpeningTitleMovie scene; ResultKey is
            // left empty and the start time is stamped with Time.time.
            initParam.TransSceneOnBattleFinished = Scenes.OpeningTitleMovie;
            initParam.ResultKey = string.Empty;
            initParam.SceneTransStartTime = Time.time;

            // Removing before adding leaves the key holding only this run's parameters.
            HeapManager.Remove("Tutorial.BattleInitParam");
            HeapManager.Add("Tutorial.BattleInitParam", initParam);

            //様々なパラメータを登録
            TutorialDirector.Instance.PrepareFirstTime(TutorialID.FirstBattle);

            //遷移（演出指定）
            SceneSwitcher.SwitchScene(Scenes.Battle, null, "WhiteFadeSceneTransition");
        }
    }
}
