/*
 * Shows one recommended character inside the gacha top scroll view and animates it in and out with
 * a small state machine. Initialize(entry) prepares every animation object, fills the labels,
 * textures, rarity stars and type view from the master entry and the character model built from
 * its ID, then the parameterless Initialize registers the ScrollIn, Wait and Out states. ScrollIn
 * plays the enter animations and moves to Wait when the first object's fade completes; only in
 * Wait does the detail button report the character ID. Close plays the leave animations and, when
 * the first fade completes, runs a one-shot callback passed through Close(Action). Press, drag and
 * detail actions are forwarded to whatever the owner assigns.
 */
using System;

using UnityEngine;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Character.Controller;
using Landetix.Dao.MasterData;
using Landetix.Library.Resource;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;

namespace Landetix.GameComponent.Gacha
{
    /// <summary>
    /// おすすめ武将のスクロール毎の表示内容
    /// </summary>
    public class GachaTopFeatureCharacterItem : GachaStateMachineObjectBase<GachaTopFeatureCharacterItem, GachaTopFeatureCharacterItem.State>
    {
        /// <summary>
        /// Declared in the same order as the states are added to stateList in Initialize.
        /// </summary>
        public enum State
        {
            ScrollIn,
            Wait,
            Out,
        }

        /// <summary>
        /// 基準位置アタッチ先のPanel
        /// </summary>
        [SerializeField]
        private UIWidget anchorWidget;

        /// <summary>
        /// アニメーション制御するオブジェクトたち
        /// </summary>
        [SerializeField]
        private AnimationObject[] animationObject;
            
        /// <summary>
        /// キャラクター立ち絵
        /// </summary>
        [SerializeField]
        private CharacterBustUpWithShadow characterTexture;

        /// <summary>
        /// クランマーク
        /// </summary>
        [SerializeField]
        private ClanMark clanMark;

        /// <summary>
        /// フィーチャーキャラクター用のイメージテクスチャ
        /// </summary>
        [SerializeField]
        private UITexture featureTexture;

        /// <summary>
        /// キャラクター種別アイコンのSprite
        /// </summary>
        [SerializeField]
        private UISprite kindIconSprite;

        /// <summary>
        /// キャラクター名名
        /// </summary>
        [SerializeField]
        private UILabel characterName; 

        /// <summary>
        /// キャラクター名ニックネーム
        /// </summary>
        [SerializeField]
        private UILabel characterNickName;

        /// <summary>
        /// キャラクター名かな
        /// </summary>
        [SerializeField]
        private UILabel characterKana;

        /// <summary>
        /// デビュー武将の場合に表示するアイコン
        /// </summary>
        [SerializeField]
        private GameObject debutMark;

        /// <summary>
        /// キャラクタ種族タイプ
        /// </summary>
        [SerializeField]
        private CharacterTypeController characterType;

        /// <summary>
        /// レアリティ星表示用Prefab
        /// </summary>
        [SerializeField]
        private GameObject prefabRarityStar;

        /// <summary>
        /// レアリティ星表示用Prefabの親Transform
        /// </summary>
        [SerializeField]
        private Transform parentRarityStar;

        /// <summary>
        /// ガチャに設定されているフィーチャーキャラクタの情報
        /// </summary>
        private GachaFeatureCharacterMasterEntry featureCharaMasterEntry;

        /// <summary>
        /// 属性情報
        /// </summary>
        private CharacterTypeViewModel charaTypeViewModel;

        /// <summary>
        /// Out時に実行するコールバック
        /// </summary>
        private event Action CallBackAfterClose = () => { };

        /// <summary>
        /// Press時に実行する外部アクセス用
        /// </summary>
        public Action OnPressAction { get; set; }

        /// <summary>
        /// Drag時に実行する外部アクセス用
        /// </summary>
        public Action OnDragAction { get; set; }

        /// <summary>
        /// キャラ詳細ボタン押下時に実行する外部アクセス用
        /// </summary>
        public Action<uint> OnCharaDetailButtonClickAction { get; set; }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            stateList.Add(new StateScrollIn());
            stateList.Add(new StateWait());
            stateList.Add(new StateOut());

            stateMachine = new StateMachine<GachaTopFeatureCharacterItem>(this);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public void Initialize(GachaFeatureCharacterMasterEntry featureCharaMasterEntry)
        {
            // Every animation object is initialized before the contents are filled and before the
            // parameterless Initialize at the end creates the state machine.
            foreach(AnimationObject animeObj in animationObject)
            {
                animeObj.Initialize();
            }

            // Stored before SetContents because that method, and later the detail button handler,
            // read this entry.
            this.featureCharaMasterEntry = featureCharaMasterEntry;

            SetContents();

            Initialize();
        }

        /// <summary>
        /// 登録先、基準位置を設定する
        /// </summary>
        public void SetAnchor(Transform anchorTransform)
        {
            // A null transform leaves the widget's anchors unchanged. Only the top and bottom
            // anchors are retargeted, and they are recomputed when the widget is enabled rather
            // than every frame.
            if (anchorTransform != null)
            {
                anchorWidget.topAnchor.target    = anchorTransform;
                anchorWidget.bottomAnchor.target = anchorTransform;
                anchorWidget.updateAnchors = UIRect.AnchorUpdate.OnEnable;
                anchorWidget.ResetAnchors();
            }
        }

        /// <summary>
        /// スクロールビューを設定する
        /// </summary>
        /// <param name="scrollView"></param>
        public void SetScrollView(UIScrollView scrollView)
        {
            // Requires a UIDragScrollView on the same GameObject; without one GetComponent returns
            // null and the assignment throws.
            GetComponent<UIDragScrollView>().scrollView = scrollView;
        }

        /// <summary>
        /// オブジェクトの初期位置設定（ドラッグ終了後の最寄りへScroll）
        /// </summary>
        public void ScrollIn()
        {
            ChangeState(State.ScrollIn);
        }

        /// <summary>
        /// オブジェクトの初期位置設定（ドラッグによる移動）
        /// </summary>
        /// <param name="isForward"></param>
        public void ForceSetPosition(bool isForward)
        {
            // Passes the same direction flag to every animation object at once, without any state
            // change.
            foreach (AnimationObject animeObj in animationObject)
            {
                animeObj.ForceSetPosition(isForward);
            }
        }

        /// <summary>
        /// 閉じるステート移行
        /// </summary>
        public override void Close()
        {
            ChangeState(State.Out);
        }
        
        /// <summary>
        /// 閉じるステート移行で、閉じた後の処理を指定できる
        /// </summary>
        /// <param name="callBackAfterClose"></param>
        public void Close(Action callBackAfterClose)
        {
            // Replaces any earlier callback; the Out state invokes it once and then clears it, and
            // passing null means nothing runs after closing.
            CallBackAfterClose = callBackAfterClose;
            Close();
        }

        /// <summary>
        /// 表示内容のセット
        /// </summary>
        private void SetContents()
        {
            uint characterID = featureCharaMasterEntry.CharacterID;

            // キャラクターモデル生成
            CharacterBuilder characterBuilder = new CharacterBuilder();
            // The model built from the ID supplies the rarity, attribute, names and type used in
            // the rest of this method.
            CharacterModel characterModel = characterBuilder.BuildByCharacterID(characterID);
            
            // キャラクター立ち絵
            characterTexture.SetTexture(characterID);

            // クランマーク
            clanMark.SetClanMarkByCharacterID(characterID);

            // レアリティ星
            for (int index = 0; index < characterModel.Rarity; index++)
            {
                // One star is spawned per rarity point and placed 38 units apart along x, so
                // rarity 3 puts stars at x = 0, 38 and 76; y and z keep the values the spawned
                // star already has.
                GameObject star = GachaUITools.SpawnPrefab(prefabRarityStar, parentRarityStar);
                Vector3 localPos = star.transform.localPosition;
                localPos.x = index * 38.0f;
                star.transform.localPosition = localPos;
            }

            // おすすめ武将テクスチャ
            uint imageTypeID = featureCharaMasterEntry.ImageTypeID;
            featureTexture.mainTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Gacha.TopCharacterFeature(characterID, imageTypeID));
            // The material is copied before the mask is set, so assigning _MaskTex changes only
            // this texture and not other widgets that share the original material.
            featureTexture.material = new Material(featureTexture.material);
            featureTexture.material.SetTexture("_MaskTex", CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Gacha.TopCharacterFeatureMask(characterID, imageTypeID)));

            // キャラクター基本情報
            string[] kindNames = { "icon_spear_l", "icon_horse_l", "icon_bow_l", "icon_gun_l", "icon_enhance_l", "icon_money_l" };
            // Attribute IDs are offset by 2 into this table: ID 2 gives icon_spear_l, ID 4 gives
            // index 2 and icon_bow_l, and ID 7 gives icon_money_l.
            kindIconSprite.spriteName = kindNames[characterModel.AttributeID - 2];
            characterName.text        = characterModel.Name;
            characterNickName.text    = characterModel.Nickname;
            characterKana.text        = characterModel.Kana;
            debutMark.SetActive(featureCharaMasterEntry.IsDebut);

            // キャラクタ種族情報
            charaTypeViewModel          = new CharacterTypeViewModel(characterModel.CharacterTypeModel);
            // The view model is also kept in a field because ScrollIn assigns it to characterType
            // again each time that state is entered.
            characterType.ViewModel     = charaTypeViewModel;
        }

        /// <summary>
        /// 押した時（登録先で管轄する）
        /// </summary>
        private void OnPress()
        {
            // When no action has been assigned the press is ignored; the same holds for drags in
            // OnDrag.
            if (OnPressAction != null)
            {
                OnPressAction();
            }
        }

        /// <summary>
        /// ドラッグした時（登録先で管轄する）
        /// </summary>
        private void OnDrag()
        {
            if (OnDragAction != null)
            {
                OnDragAction();
            }
        }

        /// <summary>
        /// キャラクター詳細ボタンの押下時
        /// </summary>
        public void OnCharacterDetailButtonClick()
        {
            // Clicks during the enter or leave animation are ignored; the action fires only after
            // ScrollIn has completed and before Close changes the state.
            if (!IsCurrentState(State.Wait)) return;
            if (OnCharaDetailButtonClickAction != null)
            {
                OnCharaDetailButtonClickAction(featureCharaMasterEntry.CharacterID);
            }
        }

        private class StateScrollIn : State<GachaTopFeatureCharacterItem>
        {
            public override void Enter(GachaTopFeatureCharacterItem owner)
            {
                owner.characterType.ViewModel = owner.charaTypeViewModel;
                // Every object starts a spring move and a 0.25 second fade, but only the first
                // carries the callback into Wait, so the transition happens once; with an empty
                // array the item never reaches Wait.
                for (int index = 0; index < owner.animationObject.Length; ++index)
                {
                    owner.animationObject[index].SpringPosition(null, true, 15f);
            
                    // 最後に終了する処理を追加
                    if (index == 0)
                    {
                        owner.animationObject[index].TweenAlpha(() => {owner.ChangeState(State.Wait);}, true, 0.25f);
                    }
                    else
                    {
                        owner.animationObject[index].TweenAlpha(null, true, 0.25f);
                    }
                }
            }

            public override void Execute(GachaTopFeatureCharacterItem owner)
            {
            }

            public override void Exit(GachaTopFeatureCharacterItem owner)
            {
            }
        }

        private class StateWait : State<GachaTopFeatureCharacterItem>
        {
            public override void Enter(GachaTopFeatureCharacterItem owner)
            {
            }

            public override void Execute(GachaTopFeatureCharacterItem owner)
            {
            }

            public override void Exit(GachaTopFeatureCharacterItem owner)
            {
            }
        }

        private class StateOut : State<GachaTopFeatureCharacterItem>
        {
            public override void Enter(GachaTopFeatureCharacterItem owner)
            {
                for (int index = 0; index < owner.animationObject.Length; ++index)
                {
                    owner.animationObject[index].SpringPosition(null, false, 15f);

                    // 最後に終了する処理を追加
                    if (index == 0)
                    {
                        // The callback is cleared after it runs, so a later Close() without a
                        // callback finds null and skips it instead of repeating the previous one.
                        owner.animationObject[index].TweenAlpha(() => 
                        { 
                            // Out完了後に呼ばれるイベントがあれば実行
                            if (owner.CallBackAfterClose != null)
                            {
                                owner.CallBackAfterClose();
                                owner.CallBackAfterClose = null;
                            }
                        }, false, 0.25f);
                    }
                    else
                    {
                        owner.animationObject[index].TweenAlpha(null, false, 0.25f);
                    }
                }
            }

            public override void Execute(GachaTopFeatureCharacterItem owner)
            {
            }

            public override void Exit(GachaTopFeatureCharacterItem owner)
            {
            }
        }
    }
}
