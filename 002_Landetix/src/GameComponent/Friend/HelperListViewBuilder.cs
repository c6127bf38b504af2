/*
 * Creates the helper list prefab under a given root, initializes it with the resource cache and
 * condition, and hands it to onComplete in the same step; it remembers the instance so that
 * DestroyHelperListView can remove it.
 */
using UnityEngine;
using System.Collections;
using Landetix.Library.Resource;

namespace Landetix.GameComponent.Friend
{
    public class HelperListViewBuilder : GameBehaviour
    {
        [SerializeField]
        GameObject
            prefabHelperListView;

        GameObject helperListViewGO;

        /// <summary>
        /// Buils a helper list, lazily.
        /// </summary>
        public IEnumerator BuildEnumerator(GameObject root,
                                         IResourceCache resourceCache,
                                         HelperListViewCondition helperListViewCondition,
                                         System.Action<HelperListView> onComplete)
        {
            // Only the latest instance is remembered: a second build replaces the reference, and
            // DestroyHelperListView then removes only that one.
            helperListViewGO = NGUITools.AddChild(root, prefabHelperListView);
            var helperListView = helperListViewGO.GetComponent<HelperListView>();
            // Initialize leaves the view inactive, so onComplete receives a hidden dialog that
            // still has to be shown or opened.
            helperListView.Initialize(resourceCache, helperListViewCondition);
            onComplete(helperListView);
            yield break;
        }

        public void DestroyHelperListView()
        {
            Destroy(helperListViewGO);
        }
    }
}
