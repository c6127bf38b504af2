/*
 * Base for skill-effect presentation controllers. Initialize stores the war-field controller, lets
 * the subclass bind its routine builders, then gives the effect a begin routine that shows a
 * cut-in and an end routine that destroys this component. PreInvoke by default calls back at once.
 * Subclasses use EmitContinualEffect to start vfx on every affected unit plus a sound, and
 * EmitEffectLabel to show one label per area and wait for every label animation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;
using Landetix.GameComponent.WarField.Model.Skill.Effect;
using Landetix.GameComponent.WarField.Controller.SkillEffect.Vfx;
using Landetix.GameComponent.WarField.Controller.SkillEffect.CutIn;
using Landetix.GameComponent.WarField.Helper;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;
using UnityEngine;
using Landetix.GameComponent.NPCWarField.Helper;

namespace Landetix.GameComponent.WarField.Controller.SkillEffect
{
	public abstract class SkillEffectControllerBase : GameBehaviour, ISkillEffectController
	{
		private ISkillEffect _skillEffect = null;
		protected WarFieldController WarFieldController = null;
		
		protected abstract GameObject CutInPrafab { get; }
		
		/// <summary>
		/// An empty delegate from the start, so OnDestroy can raise it with no subscribers and no
		/// null check.
		/// </summary>
		protected event Action destroy = delegate {};


		protected SkillEffectControllerBase()
		{
		}
		
		protected virtual void Start()
		{
		}
		
		private void OnDestroy()
		{
			destroy();
		}
		
		public virtual void Initialize(WarFieldController warFieldController, ISkillEffect skillEffect)
		{
			WarFieldController = warFieldController;
			InitializeSkillEffect(skillEffect);
			// Calling these iterator methods only creates the iterators; no body runs until
			// something steps them, so _skillEffect, set on the next line, is already in place by
			// then.
			skillEffect.OnBeginInvoke = GetBeginInvokeRoutine();
			skillEffect.OnEndInvoke = GetEndInvokeRoutine();
			_skillEffect = skillEffect;
		}
		

		protected abstract void InitializeSkillEffect(ISkillEffect skillEffect);
		
		public virtual void PreInvoke(Action callback)
		{
			if(null != callback)
			{
				callback();
			}
		}
		
		protected virtual IEnumerator GetBeginInvokeRoutine()
		{
			var uiRoot = WarFieldController.GetComponentInChildren<global::UIRoot>();
			GameObject cutInPrefab = CutInPrafab;
			var curInGameObject = NGUITools.AddChild(uiRoot.gameObject, cutInPrefab);
			var cutInController = curInGameObject.GetComponent(typeof(ISkillEffectCutInController)) as ISkillEffectCutInController;
			// Zero means no character is chosen yet. The first affected unit's main character is
			// used if that unit is on the current player's side; otherwise the current player's
			// current unit is used, or deck unit 0 if none is current. Example: a skill aimed at
			// opposing units fails the side check, so the current player's unit is shown.
			uint cutInCharacterID = 0;
			if(null != _skillEffect.EffectedUnits && 0 < _skillEffect.EffectedUnits.Count)
			{
				var effectedUnit = _skillEffect.EffectedUnits[0];
				var currentSide = WarFieldController.WarField.GetCurrentPlayer().Side;
				if(effectedUnit.Side == currentSide)
				{
					cutInCharacterID = effectedUnit.MainCharacter.CharacterID;
				}
			}
			if(0 == cutInCharacterID)
			{
				var currentPlayer = WarFieldController.WarField.GetCurrentPlayer();
				var currentUnit = currentPlayer.Deck.CurrentUnit;
				if(null != currentUnit)
				{
					cutInCharacterID = currentUnit.MainCharacter.CharacterID;
				}
				else
				{
					cutInCharacterID = currentPlayer.Deck.Units[0].MainCharacter.CharacterID;
				}
			}
			cutInController.Initialize(cutInCharacterID, WarFieldController.ResourceCache);
			bool isDone = false;
			// The callback sets the flag, so the loop below waits until the cut-in reports it is
			// done.
			cutInController.Play(() => isDone = true);
			while(!isDone)
			{
				yield return null;
			}
			// Unity's overloaded null check also catches an object already destroyed elsewhere.
			if(null != curInGameObject)
			{
				NGUITools.Destroy(curInGameObject);
			}
		}

		protected virtual IEnumerator GetEndInvokeRoutine()
		{
			// Removes only this component, not its GameObject; Unity completes the destroy after
			// the current frame's update.
			Destroy(this);
			yield break;
		}
		
		protected virtual IEnumerator EmitEffectLabel(
			HashSet<IArea> areaSet,
			ISkillEffect skillEffect,
			GameObject effectLabelPrefab,
			Action callback
		)
		{
			var animations = new List<Animation>();
			var effectLabels = new List<GameObject>();
			foreach(var area in areaSet)
			{
				var units = area.GetAlignedUnitsAlive();
				// One label per area, placed on the status icon of the area's first aligned living
				// unit.
				var uc = WarFieldController.GetUnitControllerByUnit(units[0]);
				GameObject statusIcon = uc.StatusIcon;
				GameObject effectLabelGameObject = NGUITools.AddChild(statusIcon, effectLabelPrefab);
				effectLabels.Add(effectLabelGameObject);
				UI2DSprite imageSprite = effectLabelGameObject.GetComponentInChildren<UI2DSprite>();
				var spriteHelper = new WarFieldSkillSpriteHelper(WarFieldController.ResourceCache);
				spriteHelper.LoadEffectLabelSprite(imageSprite, skillEffect.Skill.ImageID);
				Sprite sprite = imageSprite.sprite2D;
				// Sizes the sprite to its texture's pixel dimensions.
				imageSprite.width = sprite.texture.width;
				imageSprite.height = sprite.texture.height;
				Animation anim = effectLabelGameObject.GetComponentInChildren<Animation>();
				Vector3 localPosition = Vector3.zero;
				// Lifts the label 75 units above the status icon in local space.
				localPosition.y = 75.0f;
				effectLabelGameObject.transform.localPosition = localPosition;
				anim.Play("WarFieldSkillEffectLabelEmit");
				animations.Add(anim);
			}
			// Polls once per frame until no label animation is playing, then destroys every label
			// and calls back.
			while(null != animations.Find((anim) => anim.isPlaying))
			{
				yield return null;
			}
			foreach(var egv in effectLabels)
			{
				Destroy(egv);
			}
			if(null != callback)
			{
				callback();
			}
		}
		
		protected virtual void EmitContinualEffect(ISkillEffect skillEffect, string seBankName, string seEventName)
		{
			// Areas already handled, so each area picks its functional unit once.
			var areaSet = new HashSet<IArea>();
			var functionalUnitSet = new HashSet<IUnit>();
			var effectedUnitSet = new HashSet<IUnit>();
			foreach(var unit in skillEffect.EffectedUnits)
			{
				effectedUnitSet.Add(unit);
			}
			// For each distinct area, the first aligned living unit that is also affected becomes
			// the functional unit. Example: affected a1 and a2 share area A with a1 first, and b
			// is alone in B; then a1 and b are functional.
			foreach(var unit in skillEffect.EffectedUnits)
			{
				if(!areaSet.Contains(unit.CurrentArea))
				{
					var area = unit.CurrentArea;
					areaSet.Add(area);
					var units = area.GetAlignedUnitsAlive().FindAll((u) => effectedUnitSet.Contains(u));
					if(0 < units.Count && !functionalUnitSet.Contains(units[0]))
					{
						functionalUnitSet.Add(units[0]);
					}
				}
			}
			var vfxControllerFactory = new SkillVfxControllerFactory();
			foreach(var unit in skillEffect.EffectedUnits)
			{
				var uc = WarFieldController.GetUnitControllerByUnit(unit);
				var vfxController = vfxControllerFactory.GetOrCreateVfx(skillEffect, uc.StatusIcon);
				if(null == vfxController)
				{
					continue;
				}
				// Functional units play the full vfx; others, such as a2 above, play without the
				// loop part, with 0.2 passed to PlayWithoutLoopPart.
				if(functionalUnitSet.Contains(unit))
				{
					vfxController.Play(null);
				}
				else
				{
					vfxController.PlayWithoutLoopPart(0.2f, null);
				}
			}
			// Plays once even when the factory returns no vfx for any unit.
			TeldaRel.Singleton<DeALAudio>.Instance.Play(
				seBankName,
				seEventName
			);
		}

		protected IEnumerator Wait(float duration, Action callback)
		{
			// WaitForSeconds counts scaled game time; the callback is invoked with no null check.
			yield return new WaitForSeconds(duration);
			callback();
		}
	}
}
