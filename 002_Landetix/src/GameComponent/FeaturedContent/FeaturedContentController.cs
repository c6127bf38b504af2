/*
 * Drives the featured-content scene through a four-state machine. Initialize registers with
 * back-key history, builds the states, takes the scene parameter and the FeaturedContentModel,
 * then enters StartNormal (no parameter, or Normal mode) or StartCustom (Custom mode). Both start
 * states may spawn one gacha content prefab and then move to Wait, which checks on every Execute
 * whether contentObject is gone and, once it is, enters End. End destroys any leftover content and
 * switches to the parameter's ReturnScene, or to City when no parameter was passed. The spawned
 * content receives this controller, so it can call ShakeCamera.
 */
using UnityEngine;
using System.Collections.Generic;
using TeldaRel.Scene;
using Landetix.Dao.MasterData;
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model;
using Landetix.Model.Character;
using Landetix.Model.FeaturedContent;
using Landetix.Model.SceneParameter;

namespace Landetix.GameComponent.FeaturedContent
{
    public class FeaturedContentController : FeaturedContentStatefulObject<FeaturedContentController, FeaturedContentController.State>, IBackKeyAcceptable
    {
        #region Serialized Field
        
        /// <summary>
        /// Parent of the spawned content root, and also the anchor passed to the content's
        /// Initialize.
        /// </summary>
        [SerializeField] private Transform backUIParent;
        /// <summary>
        /// Handed to the spawned GachaContentController as its middle and front UI parents; this
        /// class does not use them itself.
        /// </summary>
        [SerializeField] private Transform middleUIParent;
        [SerializeField] private Transform frontUIParent;
        
        [SerializeField] private Transform[] fxParent;
        
        /// <summary>
        /// SpawnGachaContent spawns only element 0, and that prefab must carry a
        /// GachaContentController component.
        /// </summary>
        [SerializeField] private GameObject[] prefabContent;
        
        [SerializeField] private GameObject debugButton;
        
        #endregion
                
        #region Private Field
        
        private FeaturedContentCameraShaker cameraShaker;
        private FeatureContentSceneParameter sceneParameter;
        
        private FeaturedContentModel featuredContentModel;
        
        /// <summary>
        /// The spawned content root. It is null before spawning, and Unity's == also reads it as
        /// null once it is destroyed, which is what lets Wait end the scene.
        /// </summary>
        private GameObject contentObject;
        
        #endregion

        #region State Machine

        public enum State
        {
            StartNormal,
            StartCustom,
            Wait,
            End
        }

        private class StateStartNormal : State<FeaturedContentController>
        {
            public override void Enter(FeaturedContentController owner)
            {
                // 有効な自動再生ガチャ中身情報リストを取得
                List<FeaturedGachaContentMasterEntry> entryList = owner.featuredContentModel.GetValidAutoPlayGachaContent();
                
                // 要素が１つ以上あったらコンテンツを生成
                if (entryList.Count > 0) {
                    // An empty list spawns nothing, so contentObject stays null and Wait moves
                    // straight on to End, which leaves the scene.
                    owner.SpawnGachaContent(entryList);
                }
                
                owner.ChangeState(State.Wait);
            }
            
            public override void Execute(FeaturedContentController owner)
            {
            }
            
            public override void Exit(FeaturedContentController owner)
            {
            }
        }
        
        private class StateStartCustom : State<FeaturedContentController>
        {
            public override void Enter(FeaturedContentController owner)
            {
                // コンテンツ種別に応じてコンテンツを生成する
                if (owner.sceneParameter.ContentType == FeaturedContentType.Gacha) {
                    // Any ContentType other than Gacha spawns nothing, and Wait then ends the
                    // scene on its first Execute.
                    owner.SpawnGachaContent(owner.sceneParameter.GachaContentMasterEntries);
                }
                
                owner.ChangeState(State.Wait);
            }

            public override void Execute(FeaturedContentController owner)
            {
            }
            
            public override void Exit(FeaturedContentController owner)
            {
            }
        }
        
        private class StateWait : State<FeaturedContentController>
        {
            public override void Enter(FeaturedContentController owner)
            {
            }
            
            public override void Execute(FeaturedContentController owner)
            {
                // コンテンツが無くなった場合は終了に遷移
                if (owner.contentObject == null) {
                    owner.ChangeState(State.End);
                }
            }
                    
            public override void Exit(FeaturedContentController owner)
            {
            }
        }
        
        private class StateEnd : State<FeaturedContentController>
        {
            public override void Enter(FeaturedContentController owner)
            {
                // Covers End being entered while the content still exists.
                if (owner.contentObject != null) {
                    Destroy(owner.contentObject);
                }
                
                // 終了時は戻り先を指定
                if (owner.sceneParameter == null) {
                    // The default return target when the scene was opened without a
                    // FeatureContentSceneParameter.
                    SceneSwitcher.SwitchScene(Scenes.City, null);
                }
                else {
                    SceneSwitcher.SwitchScene(owner.sceneParameter.ReturnScene, null);
                }
            }
            
            public override void Execute(FeaturedContentController owner)
            {
            }
            
            public override void Exit(FeaturedContentController owner)
            {
            }
        }
    	#endregion
    
        #region implemented abstract members of FeaturedContentStatefulObject

        public override void Initialize()
        {
            HistoryManager.PushBackableElem(this);

            // States are added in the order the State enum declares them: StartNormal,
            // StartCustom, Wait, End.
            stateList.Add(new StateStartNormal());
            stateList.Add(new StateStartCustom());
            stateList.Add(new StateWait());
            stateList.Add(new StateEnd());
    
            stateMachine = new StateMachine<FeaturedContentController>(this);
            
            // シーンパラメータの取得
            sceneParameter = SceneSwitcher.GetAndDestroyParam<FeatureContentSceneParameter>() as FeatureContentSceneParameter;
            
            // カメラシェイクコンポーネントの取得
            cameraShaker = gameObject.GetComponent<FeaturedContentCameraShaker>();            
            
            // モデルの取得       
            featuredContentModel = ModelFacade.Get<FeaturedContentModel>();
            
            // シーンパラメータの有無でコンテンツの生成内容と再生方法を分岐する
            if ((sceneParameter == null) || (sceneParameter.ScenePlayMode == FeatureContentSceneParameter.PlayMode.Normal)) {
            	ChangeState(State.StartNormal);
            }
            else if (sceneParameter.ScenePlayMode == FeatureContentSceneParameter.PlayMode.Custom) {
                ChangeState(State.StartCustom);
            }
            
            // The debug button is removed on every Initialize.
            Destroy(debugButton.gameObject);
        }
        #endregion

        #region IBackKeyAcceptable implementation
        
        /// <summary>
        /// Does nothing, so a back-key press routed to this element has no effect on the scene.
        /// </summary>
        public void Back()
        {
            //何もしない
        }

        #endregion
        
        #region Private Method
        
        /// <summary>
        /// 特設ガチャ演出の中身（表示物、フレーム/チャンスモード、SE、VOなど）をスポーンする
        /// </summary>
        /// <param name="gachaContentEntries">Gacha content entries.</param>
        private void SpawnGachaContent(List<FeaturedGachaContentMasterEntry> gachaContentEntries)
        {
            // Spawned under backUIParent; Wait watches this reference to decide when the scene
            // ends.
            contentObject = FeaturedContentUtil.SpawnPrefab(prefabContent[0], backUIParent);
            GachaContentController gachaContent = contentObject.GetComponent<GachaContentController>();
            
            // The model, this controller, the entry list and both UI parents are all assigned
            // before Initialize is called on the content.
            gachaContent.FeaturedContentModel       = featuredContentModel;
            gachaContent.FeaturedContentCtrl        = this;
            gachaContent.GachaContentMasterEntries = gachaContentEntries;
            gachaContent.FrontUIParent              = frontUIParent;
            gachaContent.MiddleUIParent             = middleUIParent;
            gachaContent.Initialize(backUIParent, fxParent);
        }
        
        /// <summary>
        /// カメラシェイク
        /// </summary>
        public void ShakeCamera()
        {
            // cameraShaker is null when the GameObject has no FeaturedContentCameraShaker, and in
            // that case the shake is skipped.
            if (cameraShaker != null) {
                cameraShaker.Shake();
            }
        }
        #endregion
    }
}
