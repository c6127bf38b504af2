/*
 * Holds the footer strip for one unit. Initialize anchors the widget to a target, indexes the
 * unit's characters by slot and gives every icon the resource cache before filling them.
 * UpdateIcons, UpdateStatus and the particle methods pass through to each icon controller in list
 * order. Show and Hide fade the strip's alpha and call back when the tween finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	public class FooterUnitCharactersController : GameBehaviour 
	{
		[SerializeField]
		private UIWidget widget;
		[SerializeField]
		private UIRect.AnchorPoint leftAnchor;
		[SerializeField]
		private UIRect.AnchorPoint rightAnchor;
		[SerializeField]
		private UIRect.AnchorPoint bottomAnchor;
		[SerializeField]
		private UIRect.AnchorPoint topAnchor;
		
		[SerializeField]
		private List<FooterUnitCharacterIconController> characterIconControllers;
		
		private IUnit unit;
		private Dictionary<byte, ICharacter> characterBySlotID;
		
		/// <summary>
		/// Raised from OnDestroy. The empty starting delegate means invoking it needs no null
		/// check.
		/// </summary>
		private event System.Action destroy = delegate {};
		private void OnDestroy()
		{
			destroy();
		}
		
		public void Initialize(IUnit unit, WarFieldController warFieldController, Transform anchorTarget)
		{
			this.unit = unit;
			
			// Copies the serialized relative and absolute anchor values onto the widget. It then
			// attaches the widget to the target and recalculates anchors immediately.
			widget.leftAnchor.Set(leftAnchor.relative, leftAnchor.absolute);
			widget.rightAnchor.Set(rightAnchor.relative, rightAnchor.absolute);
			widget.bottomAnchor.Set(bottomAnchor.relative, bottomAnchor.absolute);
			widget.topAnchor.Set(topAnchor.relative, topAnchor.absolute);
			widget.SetAnchor(anchorTarget.gameObject);
			widget.UpdateAnchors();
			
			var characterBySlotID = new Dictionary<byte, ICharacter>();
			// Dictionary.Add throws if two characters share a SlotID.
			this.unit.Characters.ForEach(character => characterBySlotID.Add(character.SlotID, character));
			this.characterBySlotID = characterBySlotID;
			
			// Icons need the cache before UpdateIcons, since their Setup loads thumbnails through
			// it.
			characterIconControllers.ForEach(characterIconController => 
				characterIconController.Initialize(warFieldController.ResourceCache)
			);
			
			UpdateIcons();
		}
		
		public void Show(System.Action callback)
		{
			StartCoroutine(ShowRoutine(callback));
		}
		private IEnumerator ShowRoutine(System.Action callback)
		{
			var showing = true;
			// Fades to full alpha over about 0.133 seconds and polls each frame until the tween's
			// finish callback clears the flag.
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
			// The icon at list index i shows the character in slot i+1, or the empty state when
			// that slot has no character. For example, slots 1 and 3 with three icons leave the
			// middle icon empty.
			var slotID = (byte)1;
			characterIconControllers.ForEach(characterIconController => {
				if(characterBySlotID.ContainsKey(slotID))
				{
					characterIconController.Setup(characterBySlotID[slotID]);
				}
				else
				{
					characterIconController.Setup(null);
				}
				slotID++;
			});
		}
		
		public void UpdateStatus(System.Action callback)
		{
			// The refresh is synchronous, so the callback runs right after every icon has updated.
			characterIconControllers.ForEach(characterIconController => characterIconController.UpdateStatus());
			
			if(callback != null)
			{
				callback();
			}
		}
		
		public void ShowParticles()
		{
			characterIconControllers.ForEach(characterIconController => characterIconController.ShowCurrentParticle());
		}
		
		public void HideParticles()
		{
			characterIconControllers.ForEach(characterIconController => characterIconController.HideCurrentParticle());
		}
	}
}
