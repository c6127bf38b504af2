/*
 * Picks the name of the transition prefab to load before moving to a scene. When TipsMaster has
 * tips for that scene (or for any scene, if the config says to ignore the target), it picks one by
 * fixed ID, by rotation, or at random. It then stores a TransitionTipsParameter in HeapManager
 * under a key shared by all scenes and returns the tips or illustrated-tips prefab name. Otherwise
 * it returns the default prefab name and writes no parameter. The last tip index for each scene is
 * kept in HeapManager between calls, which is how consecutive transitions rotate through the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

//
//  @file SceneTransitionModel.cs
//
//	用語：
// トランジション：	画面遷移(L-LoadingModel).
// Tips				：	ローディング or ダイアログで表示したい情報を
//				　格納したデータ.
//
//

namespace Landetix.Model.SceneTransition
{

public class SceneTransitionModel
{
	/// <summary>
	/// Returned when no scene name is given, TipsMaster is missing, or no tips match.
	/// </summary>
	private const string DEFAULT_TRANSITION_PREFAB_NAME 		= "LandetixSceneTransition";
	private const string TIPS_TRANSITION_PREFAB_NAME				= "TipsSceneTransition";
	private const string ILLUST_TIPS_TRANSITION_PREFAB_NAME	= "IllustTipsSceneTransition";

	public SceneTransitionModel () {
	}




	/**
		 @brief	次に行くシーンに応じて表示するTipsの優先度を変える.
		  	
		 @param	nextSceneName
	*/
	public string GetTransitionPrefab(string nextSceneName = "") {

		// All three settings are read from the TransitionTipsConfig singleton at each call, so
		// changes take effect on the next transition.
		bool isIgnore = TransitionTipsConfig.IsIgnoreTargetScene;
		bool isFixTipsID = TransitionTipsConfig.IsFixTipsID;
		uint tipsID	= TransitionTipsConfig.TipsID;

		// A null or empty scene name skips the tip lookup and falls through to the default prefab.
		if(!string.IsNullOrEmpty(nextSceneName)) {

			// MasterDataのTipsを調べて、あれば表示するように.
			TipsMaster tipsMaster = (TipsMaster)HeapManager.Get(typeof(TipsMaster).ToString());
			if(tipsMaster != null) {

				List<TipsMasterEntry> tipsList = null;
				// With the ignore flag on, every tip entry is eligible whatever its target scene.
				if(isIgnore) {
					tipsList = tipsMaster.Entries<TipsMasterEntry>();
				}
				else {
					tipsList = tipsMaster.FindAllByTargetSceneName(nextSceneName);
				}

				// A null or empty list leaves any stored TransitionTipsParameter untouched and
				// returns the default prefab.
				if(tipsList != null && tipsList.Count > 0) {
					
					int getTipsIndex = 0;

					if(!isFixTipsID) {

						// The rotation key is built from the scene name even when the ignore flag
						// is on, so each destination keeps its own position in the full list.
						string previousTipsIndexKey = "SceneTransition.PreviousTipsIndex." + nextSceneName;
						// Remove hands back the stored index. Example with 3 tips: stored 2 gives
						// 3, which wraps to 0; nothing stored picks a random index in 0..2.
						object preTipsIndex = HeapManager.Remove(previousTipsIndexKey);
						if(preTipsIndex == null) {
							// ランダム.
							getTipsIndex = UnityEngine.Random.Range(0, tipsList.Count);
						} else {
							// Tips取得したのindexを + 1..
							getTipsIndex = (int)preTipsIndex + 1;
							// Tipsの総数より多い場合は、先頭に戻す.
							if (getTipsIndex >= tipsList.Count) {
								getTipsIndex = 0;
							}
						}
						
						// Tips index 記録.
						HeapManager.Add(previousTipsIndexKey, getTipsIndex);


					} else {
						// マスタ上の昇順ではないため、再度indexを計算する.
						int retTipsIndex = tipsList.FindIndex((TipsMasterEntry tipsEntry)=>{
							return tipsEntry.ID == tipsID;
						});
						// FindIndex gives -1 when the ID is absent, and the index then stays 0, so
						// the first tip in the list is shown.
						if(0 < retTipsIndex && retTipsIndex < tipsList.Count) {
							getTipsIndex = retTipsIndex;
						}
					}


					TipsMasterEntry entry = tipsList[getTipsIndex];

					// Entries with an illustration use the illustrated prefab, and the returned
					// name and the stored parameter always agree.
					string retPrefabName = entry.HasIllust ?
						ILLUST_TIPS_TRANSITION_PREFAB_NAME : TIPS_TRANSITION_PREFAB_NAME;

					TransitionTipsParameter param
						= new TransitionTipsParameter(retPrefabName,
						                              entry.Title, entry.Tips,
						                              entry.HasIllust, 
						                              entry.IllustName);

					// パラメータ 取得キーはどのシーンも共通.
					HeapManager.Remove("SceneTransition.TransitionParameter");
					HeapManager.Add("SceneTransition.TransitionParameter", param);

					return retPrefabName;
				}

			} else {
				// Without TipsMaster the method cannot show tips and drops to the default prefab
				// below.
				Debug.LogWarning(string.Format(
					"tipsMaster is null. using [{0}] insted",
					DEFAULT_TRANSITION_PREFAB_NAME
				));
			}

		}

		return DEFAULT_TRANSITION_PREFAB_NAME;
	}


}
}
