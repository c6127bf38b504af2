/*
 * Base for the deck-organize inner scenes. It holds the UI root and the scene's own root, and it
 * hides that root when constructed. It supplies empty opener and closer coroutines and four empty
 * enter and exit hooks, which the subclasses override as needed.
 */
using System.Collections;
using Landetix.Library;
using UnityEngine;

namespace Landetix.Model.DeckOrganize.InnerScene
{
	public abstract class InnerSceneBase
	{
		protected GameObject innerSceneRoot;

		protected GameObject uiRoot;

		public InnerSceneBase(GameObject uiRoot, GameObject innerSceneRoot)
		{
			this.uiRoot = uiRoot;
			this.innerSceneRoot = innerSceneRoot;
			HideInnerSceneRoot();
		}

		public virtual IEnumerator GetOpener(InnerSceneBase formerScene)
		{
			yield break;
		}

		public virtual IEnumerator GetCloser(InnerSceneBase nextScene)
		{
			yield break;
		}

		public virtual void EnteringScene()
		{
		}

		public virtual void EnteredScene()
		{
		}

		public virtual void ExittingScene()
		{
		}

		public virtual void ExittedScene()
		{
		}

		protected void HideInnerSceneRoot()
		{
			innerSceneRoot.HideByZ(-10000f);
		}

		protected void ShowInnerSceneRoot()
		{
			innerSceneRoot.ShowByZ(0f);
		}
	}
}
