/*
 * Shows a character's type: a coloured base frame chosen from the view type, the type name, and a
 * matured marker with a matching anchor layout. It also provides fade and reflect animations for
 * switching types. Assigning ViewModel stores the model and redraws all three parts at once. The
 * animator methods return coroutines that finish when their Animation stops playing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model.Character.CharacterType;
using TeldaRel;

namespace Landetix.GameComponent.CharacterDetail
{
	/// <summary>
	/// GachaCharacterTypePanel.prefabの.
	/// </summary>
	public class CharacterTypeController : GameBehaviour
	{
		/// <summary>
		/// Maps each view type to a frame sprite. A view type missing here makes UpdateBaseSprite
		/// throw KeyNotFoundException.
		/// </summary>
		private static readonly IDictionary<CharacterTypeViewType, string> typeSpriteNameMap =
			new Dictionary<CharacterTypeViewType, string>() {
				{CharacterTypeViewType.Attack, "FrameTypeRed"},
				{CharacterTypeViewType.Defense, "FrameTypeBlue"},
				{CharacterTypeViewType.Wisdom, "FrameTypeYellow"},
				{CharacterTypeViewType.Life, "FrameTypeGreen"},
				{CharacterTypeViewType.Special, "FrameTypeSpecial"},
			};

		[SerializeField]
		private UILabel characterTypeNameLabel;
		
		[SerializeField]
		private UISprite baseSprite;
		
		[SerializeField]
		private UISprite maturedSprite;
		
		[SerializeField]
		private Landetix.GameComponent.Common.UI.UIAnchorPresetter uiAnchorPresetter;

		[SerializeField]
		private GameObject reflectObject;
		
		private IEnumerator switchAnimator;
		
		private ICharacterTypeViewModel viewModel;

		public ICharacterTypeViewModel ViewModel
		{
			get
			{
				return viewModel;
			}
			set
			{
				// Assigning the property redraws the view, even when the same model is assigned
				// again.
				SetViewModel(value);
			}
		}

		#region Switch Animator
		
		// 閉口アニメーションを取得.
		public IEnumerator GetTypeOutAnimator()
		{
			// Plays Fadeout on this object's Animation and yields each frame until it stops.
			GetComponent<Animation>().Play("Fadeout");
			while (GetComponent<Animation>().isPlaying)
			{
				yield return null;
			}
		}
		
		// 開口アニメーションを取得.
		public IEnumerator GetTypeInAnimator()
		{
			GetComponent<Animation>().Play("Fadein");
			while (GetComponent<Animation>().isPlaying)
			{
				yield return null;
			}
		}
		
		// 鏡文字アニメーションを取得.
		public IEnumerator GetReflectTypeAnimator()
		{
			// With no reflect object this only waits one frame. Otherwise the object is active
			// only while Reflect plays.
			if (reflectObject != null)
			{
				reflectObject.SetActive(true);
				Animation anim = reflectObject.GetComponent<Animation>();
			
				anim.Play("Reflect");
				while (anim.isPlaying)
				{
					yield return null;
				}
				reflectObject.SetActive(false);
			}
			yield return null;
		}
		
		void PlaySlotInSE()
		{
		    // Plays the Unlock cue of CommonEffortSE through the DeALAudio singleton.
		    Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "Unlock", null);
		}
		
		#endregion

		private void SetViewModel(ICharacterTypeViewModel viewModel)
		{
			this.viewModel = viewModel;
			UpdateView();
		}
		
		private void UpdateView()
		{
			UpdateBaseSprite();
			UpdateCharacterTypeNameLabel();
			UpdateMaturedSprite();
		}
		
		private void UpdateBaseSprite()
		{
			// A null model leaves the previous base sprite in place, while the name label is
			// cleared and the matured marker hidden.
			if (ViewModel != null) {
				baseSprite.spriteName = typeSpriteNameMap[ViewModel.ViewType];
			}
		}
		
		private void UpdateCharacterTypeNameLabel()
		{
			characterTypeNameLabel.text = (viewModel == null ? string.Empty : viewModel.Name);
		}
		
		private void UpdateMaturedSprite()
		{
			// Only a Matured status shows the marker, with anchor preset 0. Every other status,
			// and a null model, hides it and applies preset 1.
			if (ViewModel != null && ViewModel.MatureStatus == CharacterTypeMatureStatus.Matured) {
				maturedSprite.enabled = true;
				uiAnchorPresetter.ApplyPreset(0);
			} else {
				maturedSprite.enabled = false;
				uiAnchorPresetter.ApplyPreset(1);
			}
		}
	}
}
