/*
 * Runs a loot drop's display sequence. Play waits appearDelay, emits the optional appear effect
 * and a sound, and plays the start animation. It holds until at least 1.5 s has passed, then marks
 * the item ready to close. After Close, or at once with AutoClose, it emits the pick-up effect,
 * plays the finish animation and destroys the object if AutoDestroy is set. BattleDropItemInfo is
 * a plain holder of loot-drop counters and timings with a Reset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Landetix.Dao.MasterData;

namespace Landetix.GameComponent.Battle
{
	public class BattleDropItem : GameBehaviour
	{
		/// <summary>
		/// The minimum display time includes the time spent in the start animation.
		/// </summary>
		private const float _minDispTime = 1.5f;
		private const float _pickUpTime = 0.75f;

		[SerializeField]
		private Renderer dropItemRenderer = null;
		
		[SerializeField]
		private string appearEffect = string.Empty;
		[SerializeField]
		private string pickUpEffectPath = string.Empty;
		[SerializeField]
		private string dropStartAnime = "DropStart";
		[SerializeField]
		private string dropFinishAnime = "DropFinish";

		[SerializeField]
		public bool AutoStart = true;
		
		[SerializeField]
		public bool AutoClose = false;
		
		[HideInInspector]
		public float appearDelay;
		
		private Animation dropAnime;
		
		[SerializeField]
        public bool AutoDestroy = true;
		
		[SerializeField]
		public LootMasterEntry.LootGrade lootGrade;
		
		private bool isClose = false;
		private bool isReadyToClose = false;

		public float PickUptime { get { return _pickUpTime;} }
		public bool IsReadyToClose { get { return isReadyToClose;} }

		private void Start() 
		{
			if (AutoStart)
			{
				this.Open();
			}
		}

		public void Close()
		{
			isClose = true;
		}
		
		/// <summary>
		/// The Animation component is looked up again on each call, and readiness is cleared before
		/// the sequence restarts.
		/// </summary>
		public void Open()
		{
			isReadyToClose = false;
			dropAnime = gameObject.GetComponentInChildren<Animation>();
			StartCoroutine(Play());
		}
		
		public void Initialize()
		{
			var renderers = gameObject.GetComponentsInChildren<Renderer>(true);
			foreach (var renderer in renderers)
			{
                // Each renderer gets its own material copy, so per-item changes do not alter the
                // shared material.
                renderer.material = new Material(renderer.sharedMaterial);
            }
            
            var animColor = gameObject.GetComponentInChildren<Battle.BattleAnimatedColor>();     
            if(animColor != null)
			{
                // The animated color starts fully transparent.
                animColor.mAnimatedColor.a = 0.0f;
			}
            
            if (BattleSceneSingletonBase<BattleCameraDirector>.Instance != null)
            {
				var billboard = gameObject.GetComponent<Common.Billboard>();

                if (billboard != null)
				{
                    billboard.targetCamera = BattleSceneSingletonBase<BattleCameraDirector>.Instance.ActiveCamera.GetComponent<Camera>();
                }
            }
		}

		private IEnumerator Play()
		{
			yield return BattleTapSpeedupUtil.WaitTime(appearDelay);

			float dispTime = 0.0f;
			
			// 登場開始エフェクト
			if (!string.IsNullOrEmpty(appearEffect))
			{
				Transform effectTransform = dropItemRenderer != null ? dropItemRenderer.transform : transform;
				BattleSceneSingletonBase<BattleEffect>.Instance.EmitEffect(appearEffect, effectTransform.position, effectTransform.rotation);				
			}

			BattleSoundUtil.PlaySE("BattleUISE", "ItemDrop");

			// 登場開始アニメーション開始
			if (dropAnime != null && dropAnime[dropStartAnime] != null) 
			{
				dropAnime.Play(dropStartAnime);
			
				// The do-while counts at least one frame. Example: a 0.9 s start animation leaves
				// a 0.6 s wait, while a 2 s animation leaves none.
				do {
					dispTime += Time.deltaTime;
					yield return null;
				} while (dropAnime.IsPlaying(dropStartAnime));
			}
			
			var dispTimeRest = _minDispTime - dispTime;
			if (dispTimeRest > 0.0f)
			{
				yield return BattleTapSpeedupUtil.WaitTime(dispTimeRest);
			}

			isReadyToClose = true;

			// 自動クローズ
			if (AutoClose)
			{
				Close();
			}
			
			// Ready-to-close only signals callers; the sequence continues only after Close sets
			// isClose.
			while (!isClose)
			{
				yield return null;
			}

			// pick up開始エフェクト
			if (!string.IsNullOrEmpty(pickUpEffectPath))
			{
				Transform effectTransform = dropItemRenderer != null ? dropItemRenderer.transform : transform;
				BattleSceneSingletonBase<BattleEffect>.Instance.EmitEffect(pickUpEffectPath, effectTransform.position, Quaternion.identity);				
			}

			// pick upアニメーション開始
			if (dropAnime != null && dropAnime[dropFinishAnime] != null) 
			{
				dropAnime.Play(dropFinishAnime);

				do {
					yield return null;
				} while (dropAnime.IsPlaying(dropFinishAnime));
			}

			if (AutoDestroy)
			{
			Destroy(gameObject);
			}
		}
		
		protected virtual void OnStart()
		{
			
		}
	}
	
	public class BattleDropItemInfo
	{
		public int lootDroppedCount = 0;
		public float lootDroppedWaitTime = 0.0f;
		public bool isFinished = false;
		public bool isStarted = false;
		
		/// <summary>
		/// These readonly per-instance values are left unchanged by Reset.
		/// </summary>
		public readonly float LootDroppedDispTime = 1.0f;
		public readonly float LootDropWidthOffset = 3.0f;
		public readonly float LootDropInterval = 1.0f;
		
		public void Reset()
		{
			lootDroppedCount = 0;
			lootDroppedWaitTime = 0.0f;
			isFinished = false;
			isStarted = false;
		}
	}
}
