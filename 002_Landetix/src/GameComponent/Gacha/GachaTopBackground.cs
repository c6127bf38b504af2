/*
 * Drives the gacha top screen's background through four states: entering, idle, switching and
 * closing. Initialize(Transform) anchors the widgets, prepares the fade and spring animations and
 * loads one texture per currency slot, then ends by calling the parameterless Initialize, which
 * registers the states and creates the state machine. Launch enters In, which shows the background
 * matching PortalBannerEntry and plays the enter animations; their fade callback moves to Wait,
 * which clears IsSwitching. SwitchSceneType stores a new entry and plays the leave animations in
 * Switch, whose callback returns to In so the new background appears, while Close plays the same
 * leave animations and then marks the object closed.
 */
using UnityEngine;

using Landetix.GameComponent.Common;
using Landetix.Dao.MasterData;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Gacha
{
    /// <summary>
    /// 背景オブジェクトの制御
    /// </summary>
    public class GachaTopBackground : GachaStateMachineObjectBase<GachaTopBackground, GachaTopBackground.State>, IGachaTopObject
    {
        /// <summary>
        /// Declared in the same order as the states are added to stateList in Initialize.
        /// </summary>
        public enum State
        {
            In,
            Wait,
            Switch,
            Out,
        }

        /// <summary>
        /// 基準位置アタッチ先のWidget
        /// </summary>
        [SerializeField]
        private UIWidget[] anchorWidget;

        /// <summary>
        /// ゴールドとマスボの背景
        /// </summary>
        [SerializeField]
        private GameObject[] backgroundObj;

        /// <summary>
        /// Textureリソースが入ったコンポーネント
        /// </summary>
        [SerializeField]
        private UITexture[] backgroundTexture;

        /// <summary>
        /// フェードのアニメーションをコントロールするためのコンポーネントを保持したオブジェクト
        /// </summary>
        [SerializeField]
        private AnimationObject fadeObject;

        /// <summary>
        /// 座標をなめらかに動かすアニメーションをコントロールするためのコンポーネントを保持したオブジェクト
        /// </summary>
        [SerializeField]
        private AnimationObject springPosObject;

        /// <summary>
        /// ガチャコントローラー：クラスボーダー回避
        /// </summary>
        public GachaTopController GachaTopCtrl { get; set; }

        /// <summary>
        /// ガチャ広告ボーダー情報
        /// </summary>
        public GachaPortalBannerMasterEntry PortalBannerEntry { get; set; }

        /// <summary>
        /// 背景切替中か
        /// </summary>
        public bool IsSwitching { get; set; }
        
        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Stateの追加
            stateList.Add(new StateIn());
            stateList.Add(new StateWait());
            stateList.Add(new StateSwitch());
            stateList.Add(new StateOut());

            // StateMachineの作成
            stateMachine = new StateMachine<GachaTopBackground>(this);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize(Transform anchorTransform)
        {
            // Every widget in anchorWidget is attached to the same anchor transform, so they all
            // follow one reference position.
            foreach (UIWidget widget in anchorWidget)
            {
                widget.SetAnchor(anchorTransform);
            }

            fadeObject.Initialize();
            springPosObject.Initialize();

            // Each index of backgroundTexture is treated as a CurrencyType value; the Premium,
            // ClanPromotion and AllClanPromotion slots reuse the Gold texture, while every other
            // index loads the texture for its own currency.
            for (int index = 0; index < backgroundTexture.Length; ++index)
            {
                if (index != (int)CurrencyType.Premium && index != (int)CurrencyType.ClanPromotion &&
                    index != (int)CurrencyType.AllClanPromotion)
                {
                    backgroundTexture[index].mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Gacha.TopBackground((CurrencyType)index));
                }
                else
                {
                    backgroundTexture[index].mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Gacha.TopBackground(CurrencyType.Gold));
                }
            }

            // Runs last, after the anchors, animations and textures are prepared, to register the
            // states and create the state machine.
            Initialize();
        }

        /// <summary>
        /// 閉じるステートへ移行
        /// </summary>
        public override void Close()
        {
            ChangeState(State.Out);
        }

        /// <summary>
        /// 背景切替開始
        /// 
        /// 外部から指示をもらい、不可視化しつつスライド。表示先の背景を切り替え立ち位置移動不可視化。
        /// </summary>
        /// <param name="nextPortalBannerEntry">ガチャ広告ボーダー情報</param>
        public void SwitchSceneType(GachaPortalBannerMasterEntry nextPortalBannerEntry)
        {
            // Stored before the state change because In, which Switch moves to when its fade
            // completes, reads this entry to pick the background.
            PortalBannerEntry = nextPortalBannerEntry;

            ChangeState(State.Switch);
        }
        
        /// <summary>
        /// 起動処理
        /// </summary>
        public void Launch()
        {
            ChangeState(State.In);
        }

        /// <summary>
        /// 背景設定
        /// </summary>
        private void SetBackground()
        {
            // Activates only the object whose index equals the entry's currency value and
            // deactivates the rest; a currency value with no matching index leaves every
            // background hidden. PortalBannerEntry has to be set before In is entered, since it is
            // read here.
            for (int index = 0; index < backgroundObj.Length; ++index)
            {
                backgroundObj[index].SetActive(index == (int)PortalBannerEntry.CurrencyType);
            }
        }

        private class StateIn : State<GachaTopBackground>
        {
            public override void Enter(GachaTopBackground owner)
            {
                owner.SetBackground();

                // フェードアウトし、Waitステートへ移行
                owner.fadeObject.TweenAlpha(() => { owner.ChangeState(State.Wait); }, false, 0.25f);
                owner.springPosObject.SpringPosition(null, true, 15f);
            }

            public override void Execute(GachaTopBackground owner)
            {
            }

            public override void Exit(GachaTopBackground owner)
            {
            }
        }

        private class StateWait : State<GachaTopBackground>
        {
            public override void Enter(GachaTopBackground owner)
            {
                // Reaching Wait means the enter animation of a launch or a switch has completed.
                owner.IsSwitching = false;
            }

            public override void Execute(GachaTopBackground owner)
            {
            }

            public override void Exit(GachaTopBackground owner)
            {
            }
        }

        private class StateSwitch : State<GachaTopBackground>
        {
            public override void Enter(GachaTopBackground owner)
            {
                // フェードインし、Inステートへ移行
                owner.fadeObject.TweenAlpha(() => { owner.ChangeState(State.In); }, true, 0.25f);
                owner.springPosObject.SpringPosition(null, false, 15f);
            }

            public override void Execute(GachaTopBackground owner)
            {
            }

            public override void Exit(GachaTopBackground owner)
            {
            }
        }

        private class StateOut : State<GachaTopBackground>
        {
            public override void Enter(GachaTopBackground owner)
            {
                // Unlike Switch, the fade callback leads to no further state; it only sets
                // isClosed.
                owner.fadeObject.TweenAlpha(() => { owner.isClosed = true; }, true, 0.25f);
                owner.springPosObject.SpringPosition(null, false, 15f);
            }

            public override void Execute(GachaTopBackground owner)
            {
            }

            public override void Exit(GachaTopBackground owner)
            {
            }
        }
    }
}
