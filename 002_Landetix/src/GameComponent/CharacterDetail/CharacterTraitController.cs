/*
 * Draws one slot of a trait list: an innate trait, an inherited trait or a resistance. It also
 * plays the slot's fade, reflect and layout animations. The Init methods pick background and frame
 * sprite names from a colour per kind (Red for innate, Blue for inherited, Green for resistance),
 * adding a Gray suffix for an empty slot. They also swap the type icon against the "none" label
 * and fill the texts. The description label and the open condition object are null-checked where
 * they are optional. As in the skill panel, expand and shrink only act in the gacha variant,
 * through a PanelExpandController.
 */
using System.Collections;
using UnityEngine;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using TeldaRel;
using Localize = TeldaRel.Localize;

namespace Landetix.GameComponent.CharacterDetail
{
	public class CharacterTraitController : GameBehaviour
	{
		[SerializeField]
		private bool isGacha;

		[SerializeField]
		private UISprite frameSprite;

		[SerializeField]
		private UISprite bgSprite;

		[SerializeField]
		private UILabel typeLabel;

		[SerializeField]
		private UILabel nameLabel;

		[SerializeField]
		private UILabel descriptionLabel;
		
		[SerializeField]
		private UILabel openConditionLabel;

		[SerializeField]
		private GameObject openConditionObject;
		
		[SerializeField]
		private GameObject reflectObject;
		
		[SerializeField]
		private UISprite typeSprite;

		[SerializeField]
		private UILabel typeNoneLabel;

		[SerializeField]
		private PanelExpandController panelExpandController;

		private bool isShrinked = true;
		public bool IsShrinked
		{
			get
			{
				return isShrinked;
			}
			set
			{
				// Setting this forwards the value to panelExpandController only when isGacha is
				// set.
				isShrinked = value;
				if(isGacha)
				{
					if( isShrinked )
					{
						panelExpandController.IsShrinked = true;
					}
					else
					{
						panelExpandController.IsShrinked = false;
					}
				}
			}
		}
		
		public void InitWithTraitViewModel(ITraitViewModel traitViewModel, bool isInherited)
		{
			// A trait of type Unavailable is drawn the same as no trait at all: greyed and without text.
			if (traitViewModel != null && (traitViewModel.TraitType != TraitType.Unavailable))
			{
				// For a valid inherited trait this yields TraitBGBlue and BlueFrame; for a valid
				// innate trait, TraitBGRed and RedFrame.
				bgSprite.spriteName = GetTraitBGName(true, isInherited);
				frameSprite.spriteName = GetTraitFrameName(true, isInherited);
				typeSprite.gameObject.SetActive(true);
				typeNoneLabel.gameObject.SetActive(false);
				// The type label is localized text whose key depends on whether the trait is
				// inheritable.
				typeLabel.text = GetTraitTypeString(traitViewModel.TraitType, traitViewModel.IsInheritable);
				nameLabel.text = traitViewModel.Name;
				if ( descriptionLabel != null ){
					descriptionLabel.text = traitViewModel.Description;
				}
				if ( openConditionObject != null ){
					// Hides the open condition, which a previous locked inherited trait may have
					// left showing.
					openConditionObject.SetActive(false);
				}
			}
			else
			{
				// For an empty innate slot the names become TraitBGRedGray and RedFrameGray.
				bgSprite.spriteName = GetTraitBGName(false, isInherited);
				frameSprite.spriteName = GetTraitFrameName(false, isInherited);
				typeSprite.gameObject.SetActive(false);
				typeNoneLabel.gameObject.SetActive(true);
				nameLabel.text = string.Empty;
				if ( descriptionLabel != null ){
					descriptionLabel.text = string.Empty;
				}
				// Only inherited slots handle the open condition. An empty innate slot leaves
				// openConditionObject as it was.
				if (isInherited)
				{
					// Reached for a null model or an Unavailable one. An unopened model shows its
					// OpenCondition in place of the "none" label. A null or opened model hides the
					// condition and keeps the "none" label.
					if (traitViewModel != null && !traitViewModel.IsOpened)
					{
						//この形質は、まだ開いていない
						openConditionLabel.text = traitViewModel.OpenCondition;
						openConditionObject.SetActive(true);
						typeNoneLabel.gameObject.SetActive(false);
					}
					else
					{
						openConditionObject.SetActive(false);
					}
				}
			}
		}

		public void InitWithResistanceViewModel(IResistanceViewModel resistanceViewModel)
		{
			// A null resistance model draws a greyed green slot with empty texts. The open
			// condition object is not touched here.
			if (resistanceViewModel != null)
			{
				bgSprite.spriteName = GetResistanceBGName(true);
				frameSprite.spriteName = GetResistanceFrameName(true);
				typeSprite.gameObject.SetActive(true);
				typeNoneLabel.gameObject.SetActive(false);
				typeLabel.text = GetResistanceString();
				nameLabel.text = resistanceViewModel.Name;
				if ( descriptionLabel != null ){
					descriptionLabel.text = resistanceViewModel.Description;
				}
			}
			else
			{
				bgSprite.spriteName = GetResistanceBGName(false);
				frameSprite.spriteName = GetResistanceFrameName(false);
				typeSprite.gameObject.SetActive(false);
				typeNoneLabel.gameObject.SetActive(true);
				nameLabel.text = string.Empty;
				if ( descriptionLabel != null ){
					descriptionLabel.text = string.Empty;
				}
			}
		}

		private string GetTraitBGName(bool isValid, bool isInherited)
		{
			// Example: isInherited true with isValid false gives "TraitBGBlueGray"; with isValid
			// true it gives "TraitBGBlue".
			return string.Format ("TraitBG{0}{1}", isInherited ? "Blue" : "Red", isValid ? string.Empty : "Gray");
		}

		private string GetResistanceBGName(bool isValid)
		{
			return string.Format ("TraitBGGreen{0}", isValid ? string.Empty : "Gray");
		}

		private string GetTraitFrameName(bool isValid, bool isInherited)
		{
			// Example: isInherited false with isValid false gives "RedFrameGray".
			return string.Format ("{0}Frame{1}", isInherited ? "Blue" : "Red", isValid ? string.Empty : "Gray");
		}

		private string GetResistanceFrameName(bool isValid)
		{
			return string.Format ("GreenFrame{0}", isValid ? string.Empty : "Gray");
		}
		
		private string GetTraitTypeString(TraitType traitType, bool isInheritable)
		{
			// The suffix is appended to the format pattern before formatting. A non-inheritable
			// trait therefore looks up "trait_type.<TraitType>.not_inheritable", and an
			// inheritable one "trait_type.<TraitType>", using the enum member's name.
			return Localize.Text.Get (string.Format ("trait_type.{0}" + (isInheritable ? string.Empty : ".not_inheritable"), traitType.ToString ()));
		}
		
		private string GetResistanceString()
		{
			return Localize.Text.Get ("resistance");
		}
		
		#region アニメーション

		// 表示状態変更.
		public IEnumerator SwitchLayoutAnimation()
		{
			// Uses the same direction choice as the skill panel: shrunk expands, expanded shrinks,
			// with any effect only in the gacha variant.
			if (isShrinked)
			{
				return ExpandAnimation ();
			}
			else
			{
				return ShrinkAnimation ();
			}
		}

		// animation.
		private IEnumerator ExpandAnimation()
		{
			if( isGacha )
			{
				yield return StartCoroutine(panelExpandController.ExpandAnimation());
				// isShrinked flips only after the PanelExpandController animation ends.
				isShrinked = false;
				yield return null;
			}
			else
			{
				yield return null;
			}
		}
		
		// animation.
		private IEnumerator ShrinkAnimation()
		{
			if( isGacha )
			{
				yield return StartCoroutine(panelExpandController.ShrinkAnimation());
				isShrinked = true;
				yield return null;
			}
			else
			{
				yield return null;
			}
		}
		
		public IEnumerator SlotOutAnimation()
		{
			// Plays Fadeout on this slot's Animation and ends on the first frame it is no longer
			// playing, so a caller can yield on it to sequence slot changes.
			Animation anim = GetComponent<Animation>();
			
			anim.Play("Fadeout");
			while (anim.isPlaying)
			{
				yield return null;
			}
		}
		
		public IEnumerator SlotInAnimation()
		{
			Animation anim = GetComponent<Animation>();
			
			anim.Play("Fadein");
			while (anim.isPlaying)
			{
				yield return null;
			}
		}
		
		void PlaySlotInSE()
		{
		    // Plays the Unlock cue of CommonEffortSE through the DeALAudio singleton.
		    Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "Unlock", null);
		}
		
		public IEnumerator ReflectSlotAnimation()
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

		#endregion
	}
}
