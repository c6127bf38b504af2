/*
 * Creates the deck confirmation view from its prefab under a given root, puts it straight into its
 * hidden state and passes it to the caller. The enumerator does all its work on the first step and
 * yields nothing. The builder remembers the last instance it created so it can destroy it later.
 */
using System;
using System.Collections;
using TeldaRel.Transaction;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.Friend
{
    /// <summary>
    ///     デッキ構築までの一連のオブジェクトを生成するビルダークラスです。
    /// </summary>
    public class DeckConfirmationViewBuilder : GameBehaviour
    {
        #region MemberVariables

        [SerializeField] private GameObject prefabDeckConfirmationViewPrefab;

        private GameObject deckConfirmationViewGO;

        #endregion

        #region Public

        public IEnumerator BuildEnumerator(GameObject root, IResourceCache resourceCache, Action<DeckConfirmationView> onComplete)
        {
            this.deckConfirmationViewGO = root.AddChild(this.prefabDeckConfirmationViewPrefab);

            var deckConfirmationView = this.deckConfirmationViewGO.GetComponent<DeckConfirmationView>();

            // Hides without animation, so the new view starts inactive and empty until
            // GetInitializer and Show are called.
            deckConfirmationView.HideImmediately();

            // コールバック
            onComplete(deckConfirmationView);

            yield break;
        }

        public void DestroyDeckConfrimationView()
        {
            // Destroys only the most recently built instance; a repeated build overwrites the
            // stored reference.
            Destroy(deckConfirmationViewGO);
        }

        #endregion
    }
}
