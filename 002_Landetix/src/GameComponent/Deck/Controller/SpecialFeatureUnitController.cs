/*
 * Builds one deck unit row. GetInitializer stores the unit model and cost cap and fills the unit
 * number, life, leader-skill and cost labels. It then creates one character window per slot from
 * left to right, wires each window's events and runs all character initializers in parallel.
 * characterControllerMap, keyed by slot ID, is the state that later refreshes, syncs and the
 * tutorial hook read, so GetInitializer must run first. Every character event is raised again with
 * this unit controller as its first argument, so listeners know which unit it came from.
 */
using UnityEngine;
using TeldaRel;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Animation;
using Landetix.Model.DeckUnit;
using Landetix.Model;
using Landetix.Model.Deck;
using Landetix.GameComponent.Tutorial;
using Landetix.Library.Resource;
using Landetix.Library;

using Landetix.Model.DeckCharacter;
using Landetix.Model.Character;


namespace Landetix.GameComponent.Deck.Controller
{
    public class SpecialFeatureUnitController : GameBehaviour
    {
        // キャラクターウィンドウのprefab
        [SerializeField]
        GameObject deckCharaPrefab;

        // リーダーキャラクターウィンドウのprefab
        [SerializeField]
        GameObject deckLeaderCharaPrefab;

        // ユニットを配置するGridの親のGameObject
        [SerializeField]
        GameObject charactersGrid;

        // キャラの間の大きさ
        [SerializeField]
        int gridMargin = 12;

        // リーダースキルラベル
        [SerializeField]
        UILabel leaderSkillLabel;

        // コストラベル
        [SerializeField]
        UILabel costLabel;

        // トータルライフラベル
        [SerializeField]
        UILabel totalLifeLabel;

        // ユニット番号のスプライト
        [SerializeField]
        UISprite unitLabelSprite;

        /// <summary>
        /// Atlas that UpdateUnitLabelSprite forces onto the unit number sprite.
        /// </summary>
        [SerializeField]
        UIAtlas deckUIAtlas;

        // キャラコントローラのテーブル
        IDictionary<byte, SpecialFeatureUserDeckCharacterController> characterControllerMap;

        // 最大コスト
        uint maxCost;

        // ユニットをタップしたときの処理
        public event System.Action<SpecialFeatureUnitController, SpecialFeatureUserDeckCharacterController> CharacterTapped = delegate { };

        // ユニットの汎用Longタップイベント
        public event Action<SpecialFeatureUnitController, SpecialFeatureUserDeckCharacterController> CharacterLongTapped = delegate { };

        // ユニットのスワイプ開始
        public event Action<SpecialFeatureUnitController, SpecialFeatureUserDeckCharacterController> CharacterBeginSwipe = delegate { };

        // ユニットのPressイベントを中継する汎用イベント
        public event Action<SpecialFeatureUnitController, SpecialFeatureUserDeckCharacterController, bool> CharacterPress = delegate { };

        // ユニットのドラッグ開始
        public event Action<SpecialFeatureUnitController, SpecialFeatureUserDeckCharacterController> CharacterDragStarted = delegate { };

        // ユニットのドラッグ中
        public event Action<SpecialFeatureUnitController, SpecialFeatureUserDeckCharacterController, Vector2> CharacterDragging = delegate { };

        // ユニットのドロップ
        public event Action<SpecialFeatureUnitController, SpecialFeatureUserDeckCharacterController, GameObject> CharacterDropped = delegate { };

        // DeckUnitの編成モデル
        public IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> DeckUnitModel
        {
            get;
            private set;
        }

        public Vector3 WorldCenter
        {
            get
            {
                // Reads the attached UIWidget's world center on every access, so the value follows
                // the widget if it moves.
                return this.GetComponent<UIWidget>().worldCenter;
            }
        }

        /// <summary>
        /// Write-only: setting it passes the value to every character window in the map.
        /// </summary>
        public bool IsLongTapIconEnabled
        {
            set
            {
                foreach (SpecialFeatureUserDeckCharacterController characterController in characterControllerMap.Values)
                {
                    characterController.IsLongTapIconEnabled = value;
                }
            }
        }

        public IEnumerator GetInitializer(
            IResourceCache resourceCache, 
            IDeckUnit<IOrganizedSpecialFeatureUserCharacter, ISpecialFeatureUserCharacter> deckUnitModel, 
            uint maxCost, 
            TimeLine timeLine,
            UIAtlas additiveDeckUIAtlas,
            Func<SwitchingTimingInfo> detailLabelTimer = null)
        {
            this.characterControllerMap = new Dictionary<byte, SpecialFeatureUserDeckCharacterController>();
            this.DeckUnitModel = deckUnitModel;
            this.maxCost = maxCost;

            // The labels are filled before any character window exists, because they read only the
            // unit model.
            this.UpdateUnitLabelSprite();

            this.UpdateTotalLifeLabel();
            this.UpdateLeaderSkillLabel();
            this.UpdateCostLabel();

            var coroutines = new List<IEnumerator>();
            // x walks along the row, adding half a window's width before placing it and half its
            // width plus gridMargin after. E.g. widths 100 and 80 with a margin of 12 give centers
            // at 50 and 50+50+12+40 = 152.
            int x = 0;
            foreach (byte slotID in deckUnitModel.SlotIds)
            {
                var userCharacter = deckUnitModel.GetCharacter(slotID);

                // Slot 1 gets the leader prefab and every other slot the normal one.
                var prefab = GetPrefabForSlotID(slotID);
                var deckChara = NGUITools.AddChild(charactersGrid, prefab);

                // xを更新
                x += deckChara.GetComponent<UIWidget>().width / 2;

                var viewModel = new SpecialFeatureUserDeckCharacterViewModel(userCharacter, slotID, false, false);
                var characterController = deckChara.GetComponent<SpecialFeatureUserDeckCharacterController>();
                // Indexer assignment, so a repeated slot ID would replace the earlier window in
                // the map.
                characterControllerMap[slotID] = characterController;
                characterController.Tapped += ChildCharacterTapped;
                characterController.LongTapped += ChildCharacterLongTapped;
                characterController.BeginSwipe += ChildCharacterBeginSwipe;
                characterController.DragStarted += ChildCharacterDragStarted;
                characterController.Dragging += ChildCharacterDragging;
                characterController.Press += ChildCharacterPress;
                characterController.Dropped += ChildCharacterDropped;

                // キャラ更新
                coroutines.Add(
                    characterController.GetInitializer(
                        resourceCache,
                        additiveDeckUIAtlas,
                        viewModel,
                        timeLine,
                        detailLabelTimer));

                // デッキユニットの位置を合わせる。
                deckChara.transform.localPosition = new Vector3(x, 0, 0);

                // キャラぶんのxを更新
                x += deckChara.GetComponent<UIWidget>().width / 2 + gridMargin;
            }

            // Waits here until all character initializers, started in parallel, have finished.
            yield return StartCoroutine(Enumerator.GetParallelized(coroutines));
            yield break;
        }

        // ユーザの操作として、キャラクターの編成情報を交換、あるいは落とした場合、切り取られたキャラの影響を受けてDeckUnitの表示を取り直す
        public void UpdateUserCharacter()
        {
            // 編成情報に合わせてCharacterの表示を更新する
            foreach (byte slotID in DeckUnitModel.SlotIds)
            {
                // Throws KeyNotFoundException if the model now lists a slot ID that had no window
                // at initialization. The cost label is refreshed separately through
                // UpdateCostLabel.
                SpecialFeatureUserDeckCharacterController characterController = characterControllerMap[slotID];
                var viewModel = new SpecialFeatureUserDeckCharacterViewModel(DeckUnitModel.GetCharacter(slotID), slotID, false, false);
                characterController.ViewModel = viewModel;
            }

            UpdateTotalLifeLabel();
            UpdateLeaderSkillLabel();
        }

        public void ForEachCharacter(Action<byte, SpecialFeatureUserDeckCharacterController> each)
        {
            foreach (byte slotID in DeckUnitModel.SlotIds)
            {
                SpecialFeatureUserDeckCharacterController characterController = characterControllerMap[slotID];
                // The null check skips entries whose window component is missing or destroyed.
                if (characterController != null)
                {
                    each(slotID, characterController);
                }
            }
        }

        // キャラの詳細のタイミングをすべて同期させるメソッド
        public void SyncAllMarkAnimation()
        {

            foreach (SpecialFeatureUserDeckCharacterController characterController in characterControllerMap.Values)
            {
                characterController.SyncDetailLabelTiming();
            }
        }

        // キャラの属性マークのタイミングをすべて同期させるメソッド
        public void SyncMarkSpriteTiming()
        {
            foreach (SpecialFeatureUserDeckCharacterController characterController in characterControllerMap.Values)
            {
                if (characterController != null)
                {
                }
            }
        }

        // キャラの詳細のタイミングをすべて同期させるメソッド
        public void SyncDetailLabelTiming()
        {
            // Asks each non-null window to realign its detail label timing.
            foreach (SpecialFeatureUserDeckCharacterController characterController in characterControllerMap.Values)
            {
                if (characterController != null)
                {
                    characterController.SyncDetailLabelTiming();
                }
            }
        }

        public void UpdateCostLabel()
        {
            // Shows the total cost over the cap, e.g. cost 18 with a cap of 30 gives "18/30".
            costLabel.text = GetCostLabel(DeckUnitModel.TotalCost, maxCost);
        }

        // キャラクター編成を行うチュートリアル用のハコを登録する。見た目はそのまま
        public void RegisterCharacterColliderForTutorial(byte slotID)
        {
            // Only slots created at initialization can be registered; any other slot throws
            // KeyNotFoundException naming the slot.
            if (characterControllerMap.ContainsKey(slotID))
            {
                TeldaRel.Singleton<TutorialDirector>.Instance.RegisterNGUIMaskedGameObject(TouchMaskDataHolder.TutorialMaskID.FirstUnitSelection, characterControllerMap[slotID].gameObject);
            }
            else
            {
                throw new System.Collections.Generic.KeyNotFoundException("slotID:" + slotID + "is invalid");
            }
        }

        private void UpdateTotalLifeLabel()
        {
            totalLifeLabel.text = GetTotalLifeLabel(DeckUnitModel.TotalLife);
        }

        // リーダースキルのラベルを更新する
        private void UpdateLeaderSkillLabel()
        {
            // A unit with no leader shows a localized placeholder in place of a skill name.
            if (DeckUnitModel.GetLeaderCharacter() != null)
            {
                leaderSkillLabel.text = GetLeaderSkillLabel(DeckUnitModel.GetLeaderCharacter().BattlePassiveSkillName);
            }
            else
            {
                leaderSkillLabel.text = GetNoLeaderLabel();
            }
        }

        // キャラクターユニットがタップされたとき
        private void ChildCharacterTapped(SpecialFeatureUserDeckCharacterController characterController)
        {
            // Raised again with this unit controller prepended; the other relays below follow the
            // same pattern.
            CharacterTapped(this, characterController);
        }

        // キャラクターユニットがロングタップされたとき
        private void ChildCharacterLongTapped(SpecialFeatureUserDeckCharacterController characterController)
        {
            CharacterLongTapped(this, characterController);
        }

        // キャラクターユニットのスワイプが始まったとき
        private void ChildCharacterBeginSwipe(SpecialFeatureUserDeckCharacterController characterController)
        {
            CharacterBeginSwipe(this, characterController);
        }

        // 子キャラクターのドラッグ開始
        private void ChildCharacterDragStarted(SpecialFeatureUserDeckCharacterController characterController)
        {
            CharacterDragStarted(this, characterController);
        }

        // 子キャラクターのドラッグ
        private void ChildCharacterDragging(SpecialFeatureUserDeckCharacterController characterController, Vector2 delta)
        {
            CharacterDragging(this, characterController, delta);
        }

        // 子キャラクターのPressイベントリレー
        private void ChildCharacterPress(SpecialFeatureUserDeckCharacterController characterController, bool isPressed)
        {
            CharacterPress(this, characterController, isPressed);
        }

        private void ChildCharacterDropped(SpecialFeatureUserDeckCharacterController characterController, GameObject dropped)
        {
            CharacterDropped(this, characterController, dropped);
        }

        private void UpdateUnitLabelSprite()
        {
            // atlasとスプライト名を強制する
            unitLabelSprite.atlas = deckUIAtlas;
            // The sprite name is "Unit" followed by the unit ID, e.g. unit 3 uses "Unit3".
            unitLabelSprite.spriteName = GetUnitLabelSpriteName(DeckUnitModel.UnitID);
        }

        private GameObject GetPrefabForSlotID(byte slotID)
        {
            switch (slotID)
            {
                case 1:
                    return deckLeaderCharaPrefab;
            }

            return deckCharaPrefab;
        }

        private string GetTotalLifeLabel(uint attack)
        {
            // Formats the total life as plain digits with no separators.
            return string.Format("{0}", attack);
        }

        private string GetLeaderSkillLabel(string leaderSkillName)
        {
            return string.Format("{0}", leaderSkillName);
        }

        private string GetLeaderSkillExplanationLabel(string leaderSkillExplanation)
        {
            return string.Format("{0}", leaderSkillExplanation);
        }

        private string GetCostLabel(uint cost, uint maxCost)
        {
            return string.Format("{0}/{1}", cost, maxCost);
        }

        private string GetNoLeaderLabel()
        {
            return TeldaRel.Localize.Text.Get("deck.ui.no_leader");
        }

        private string GetUnitLabelSpriteName(byte unitID)
        {
            return string.Format("{0}{1}", "Unit", unitID);
        }
    }

}
