/*
 * Shows the opponent card on the rank match footer: the leader character's bust-up image, spot
 * name, attribute, rarity, total max life, player name, points and retreat timer. Initialize
 * stores the resource cache and the attached Animation, and it must run before Setup. Setup fills
 * every view from an RmcOpponentModel plus the given values, then resets the clips. Show plays the
 * rival or the normal entry clip, and for rivals it also moves the point display to the counted-up
 * value. Hide plays the exit clip, and a long tap opens the opponent unit's status through a job.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model;
using Landetix.Model.RankMatch;
using TeldaRel;

namespace Landetix.GameComponent.RankMatch
{
    /// <summary>
    /// RMCのフッター上の相手アイコンの表示を制御するクラスです。
    /// </summary>
    public class RmcFrontOpponentIconController : GameBehaviour
    {
        [SerializeField] private UITexture characterImageTexture = null;
        [SerializeField] private Shader characterImageShader = null;
        [SerializeField] private Texture2D characterEdgeMaskTexture = null;
        [SerializeField] private UISprite spotNameSprite = null;
        [SerializeField] private Landetix.GameComponent.Common.UI.UIAttributeIcon attributeIcon = null;
        [SerializeField] private RmcOpponentPointController pointController = null;
        [SerializeField] private RmcCharacterRarityController rarityController = null;
        [SerializeField] private UILabel unitLifeLabel = null;
        [SerializeField] private UILabel userNameLabel = null;
        [SerializeField] private RmcOpponentTimerController timerController = null;

        private Animation anim;
        private IResourceCache resourceCache;
        private RmcOpponentModel opponentModel;
        private uint spotID;
        /// <summary>
        /// point is shown at entry. pointCountedUp is the value that rivals change to, and
        /// uint.MaxValue skips that change.
        /// </summary>
        private uint point;
        private uint pointCountedUp;
        private IRmcCharacterModel leaderCharacterModel;

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="resourceCache">リソースキャッシュ</param>
        public void Initialize(IResourceCache resourceCache)
        {
            this.resourceCache = resourceCache;

            anim = GetComponent<Animation>();
        }

        public void Setup(RmcOpponentModel opponentModel, uint spotID, long enemyRetreatTime, long retreatInterval, uint point, uint pointCountedUp)
        {
            this.opponentModel = opponentModel;
            this.spotID = spotID;
            this.point = point;
            this.pointCountedUp = pointCountedUp;

            // Throws before any view is touched, because every leader-based field below reads the
            // slot 1 character.
            if (!this.opponentModel.Characters.ContainsKey((byte)1))
            {
                throw new Exception(string.Format(
                        "The opponent does not have the character in Slot {0}! OpponentPlayerID:{1}",
                        (byte)1,
                        this.opponentModel.PlayerID
                    )
                );
            }

            // Slotが1のところに入っているキャラクターは、 隊長カードである。
            leaderCharacterModel = this.opponentModel.Characters[(byte)1];

            LoadBustUp(leaderCharacterModel.CharacterID);

            // The sprite name is built from the spot ID; for example, spot 3 uses TxtEnemy3.
            spotNameSprite.spriteName = string.Format("TxtEnemy{0}", this.spotID);

            attributeIcon.Setup(leaderCharacterModel.AttributeID);
            
            rarityController.Setup(leaderCharacterModel.Rarity);

            // The total max life is turned into a string and passed through
            // ConvertNarrowNumberToWideNumber before display.
            unitLifeLabel.text = this.opponentModel.TotalMaxLife.ToString().ConvertNarrowNumberToWideNumber();

            userNameLabel.text = this.opponentModel.Name;

            timerController.Setup(enemyRetreatTime, retreatInterval);

            // The clips are reset right after the views are filled, and Show resets them again
            // before playing.
            ResetAnimation();
        }

        /// <summary>
        /// 入場アニメーションをします。
        /// </summary>
        /// <param name="onFinish">アニメーションが終わった時の処理。</param>
        public void Show(Action onFinish = null)
        {
            ResetAnimation();

            // The starting point is shown for rivals and non-rivals alike, before any clip starts.
            pointController.Show(point);

            // Rivals get FrontEnemyRivalEff plus the delayed count-up. onFinish goes with the
            // clip, not with the count-up.
            if (opponentModel.IsRival)
            {
                // ライバルの場合は、ポイント増減をする。
                this.StartCoroutine(anim.PlayWithCallback("FrontEnemyRivalEff", onFinish));
                StartCoroutine(CountUpPoint());
            }
            else
            {
                //ライバルでなければ、通常アニメーションを実行する。
                StartCoroutine(anim.PlayWithCallback("FrontEnemyIn", onFinish));
            }
        }

        /// <summary>
        /// 退場アニメーションをします。
        /// </summary>
        /// <param name="onFinish">アニメーションが終わった時の処理。</param>
        public void Hide(Action onFinish = null)
        {
            this.StartCoroutine(anim.PlayWithCallback("FrontEnemyOut", onFinish));
        }

        /// <summary>
        /// 表示アニメーション前に、アニメーションを初期化します。
        /// </summary>
        private void ResetAnimation()
        {
            // SampleBegin is called for the exit clip and the rival clip, then Stop halts whatever
            // is playing before the next clip.
            anim.SampleBegin("FrontEnemyOut");
            anim.SampleBegin("FrontEnemyRivalEff");
            anim.Stop();
        }

        /// <summary>
        /// ポイントをカウントアップします。
        /// </summary>
        private IEnumerator CountUpPoint()
        {
            // The change comes 0.2 seconds after Show. If pointCountedUp is uint.MaxValue, the
            // point from Show stays in place.
            yield return new WaitForSeconds(0.2f);
            if (pointCountedUp != uint.MaxValue)
            {
                pointController.ChangePoint(pointCountedUp);
            }
        }

        /// <summary>
        /// 上半身画像を読み込みます。
        /// </summary>
        private void LoadBustUp(uint characterID)
        {
            // A new Material is built from the serialized shader on each load. It replaces the
            // UITexture's material at the end.
            var material = new Material(characterImageShader);

            // テクスチャロード
            var characterTexturePath = Landetix.Library.Resource.Path.Character.BustUpStill(characterID);
            Texture2D bodyTexture = resourceCache.GetResource<Texture2D>(characterTexturePath);
            // A missing texture is only logged. null is still assigned, both to the UITexture and
            // to _MainTex.
            if (bodyTexture == null)
            {
                Debug.LogWarning("No texture loaded: " + characterTexturePath);
            }
            characterImageTexture.mainTexture = bodyTexture;
            material.SetTexture("_MainTex", bodyTexture);

            // CharacterPackで隠したい所だけ透明に
            var mosaicPath = Landetix.Library.Resource.Path.Character.BustUpStillMask(characterID);
            Texture2D maskTexture = resourceCache.GetResource<Texture2D>(mosaicPath);
            // The mask comes from the same cache, with the same log-only handling when it is
            // missing.
            if (maskTexture == null)
            {
                Debug.LogWarning("No texture loaded: " + mosaicPath);
            }
            material.SetTexture("_MaskTex", maskTexture);

            // 縁をくるっと削る.
            material.SetTexture("_SecondMaskTex", characterEdgeMaskTexture);

            characterImageTexture.material = material;
        }

        /// <summary>
        /// 長押しがタップされた時に呼ばれる
        /// </summary>
        public void OnLongTap()
        {
            // Does nothing until Setup has supplied a model with a unit model.
            if (opponentModel == null || opponentModel.UnitModel == null)
            {
                return;
            }

            DeALAudio.Instance.Play("CommonUISE", "Okay");

            // After the CommonUISE Okay sound, a job is built from the unit model with null as its
            // second argument and run by JobManager.
            IJob job = new RmcShowUnitStatusJobCreator().Create(opponentModel.UnitModel, null);
            JobManager.Run(job);
        }
    }
}
