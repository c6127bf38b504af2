/*
 * Shows one sprite for each help item held. Initialize stores the held item IDs, and UpdateIcons
 * enables the sprites whose configured ID appears in that list and disables the rest. Show and
 * Hide fade the widget's alpha and call back once the tween ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	public class HudHelpItemIconController : GameBehaviour
	{
		/// <summary>
		/// Inspector pairing of an item ID with the sprite shown when that item is held.
		/// </summary>
		[System.Serializable]
		public class HelpItemIcon
		{
			public int ID;
			public UISprite Sprite;
		}
		
		[SerializeField]
		private UIWidget widget;
		[SerializeField]
		private List<HelpItemIcon> helpItemIcons;
		
		private List<uint> helpItemIDs;
		private event System.Action destroy = delegate {};
		private void OnDestroy()
		{
			destroy();
		}
		
		public void Initialize(List<uint> helpItemIDs)
		{
			// A null list becomes an empty one, which hides every icon.
			this.helpItemIDs = helpItemIDs == null ? new List<uint>() : helpItemIDs;
			
			UpdateIcons();
		}
		
		public void Show(System.Action callback)
		{
			StartCoroutine(ShowRoutine(callback));
		}
		private IEnumerator ShowRoutine(System.Action callback)
		{
			var showing = true;
			var tweenAlpha = TweenAlpha.Begin(gameObject, 0.13333334f, 1f);
			tweenAlpha.SetOnFinished(() => {
				showing = false;
			});
			while(showing)
			{
				yield return null;
			}
			
			if(callback != null)
			{
				callback();
			}
		}
		
		public void Hide(System.Action callback)
		{
			StartCoroutine(HideRoutine(callback));
		}
		private IEnumerator HideRoutine(System.Action callback)
		{
			var hiding = true;
			var tweenAlpha = TweenAlpha.Begin(gameObject, 0.13333334f, 0f);
			tweenAlpha.SetOnFinished(() => {
				hiding = false;
			});
			while(hiding)
			{
				yield return null;
			}
			
			if(callback != null)
			{
				callback();
			}
		}
		
		public void UpdateIcons()
		{
			// The set collapses duplicates and makes each lookup constant time. Each icon's int ID
			// is cast to uint for the comparison.
			var helpItemIDSet = new HashSet<uint>(helpItemIDs);
			
			helpItemIcons.ForEach(icon => {
				if(helpItemIDSet.Contains((uint)icon.ID))
				{
					icon.Sprite.enabled = true;
				}
				else
				{
					icon.Sprite.enabled = false;
				}
			});
		}
	}
}
