/*
 * Builds the profile screen at the end of the frame after initialization and opens it when the
 * scene transition finishes. When the scene starts unloading, it clears cached resources and
 * unused assets. The close callback picks the next scene from the history and any pending
 * ChallengeWarField parameter.
 */
using System.Collections;

using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Profile;

namespace Landetix.SceneRoot {

    //Profileルート
	public class ProfileRoot : SceneRoot {

        //UIルートオブジェクト
        [SerializeField]
        private GameObject uiRoot;
        //プロフィールプレハブ
        [SerializeField]
        private GameObject profilePrefab;
        
        //プロフィールコントローラー
        private ProfileController profileCtrl;
		
		//初期化
		protected override void Initialize() {
			
			base.Initialize();
			
			StartCoroutine(this.SpawnProfile());
		}
		
		//画面を開く
		protected override void OnSceneTransitionFinished() {
            // profileCtrl is assigned only inside SpawnProfile, so this relies on that coroutine
            // having run first.
            profileCtrl.Open();
		}
		
		//プロフィールを削除する
		protected override void OnSceneUnloadStarted() {
            // Queued and loaded cached resources are disposed before Unity unloads unused assets.
            CachedResourceManager.Instance.DisposeAllQueue();
			CachedResourceManager.Instance.DisposeAllResource();
			
			Resources.UnloadUnusedAssets();
		}
		
		//プロフィールを生成する
		private IEnumerator SpawnProfile() {
			
			//1フレーム待つ
			yield return new WaitForEndOfFrame();
			
			//プロフィールを生成する
            GameObject goProfile = NGUITools.AddChild(uiRoot, profilePrefab);
            profileCtrl = goProfile.GetComponent<ProfileController>();
            profileCtrl.OnClosed = () => {
                // An empty history goes to City. Otherwise, a ChallengeWarField parameter, if
                // present, sends the user there with it, and without one the previous scene is
                // popped.
                if (TeldaRel.Scene.HistoryManager.PeekLevel() == string.Empty) {
                    SceneSwitcher.SwitchScene(Scenes.City, null, string.Empty);
                } else {
                    var param = SceneSwitcher.GetAndDestroyParam<Model.SceneParameter.ChallengeWarFieldSceneParameter>();
                    if (param != null) {
                        SceneSwitcher.SwitchScene(Scenes.ChallengeWarField, param, string.Empty);
                    } else {
					    SceneSwitcher.PopScene();   
				    }
                }
            };
            profileCtrl.OnJumpToCharacterDictionary = () => {
                var param = new Model.SceneParameter.CharacterDictionarySceneParameter(Model.SceneParameter.CharacterDictionarySceneParameter.BackSceneType.Profile);
                                                                                        
                SceneSwitcher.SwitchScene(Scenes.CharacterDictionary, param, string.Empty);
            };
			
			// Called after both callbacks are assigned.
			profileCtrl.Initialize();
		}
	}
}
