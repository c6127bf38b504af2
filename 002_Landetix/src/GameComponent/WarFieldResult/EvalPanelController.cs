/*
 * Reveals three evaluation results and then a rank as a coroutine, then raises EndAnimation.
 * Initialize supplies the result model and the shared SkipController and must run before
 * StartAnimation. Each task's flag from the model turns the matching EvalTaskController to success
 * or fail, with a drum sound and a pause. The model's Count then picks rank S, A, B or C. The skip
 * state is read once at the start to choose the animated or instant variant, but pause lengths
 * re-read it at every wait.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.WarFieldResult
{
	public class EvalPanelController : GameBehaviour 
	{
		public event Action EndAnimation = ()=>{};

		/// <summary>
		/// Indexed 0 to 2 by the loops below, so it needs at least three entries.
		/// </summary>
		[SerializeField] List<EvalTaskController> evalList = null;
		[SerializeField] EvalRankController rankController = null;
		
		[SerializeField] GameObject rankEffectOffset = null;
		[SerializeField] string rankEffectPrefabName = null;
		
		/// <summary>
		/// Seconds between reveal steps; GetDeltaTime divides it by 20 while skipping.
		/// </summary>
		[SerializeField] private float deltaEvalTime = 0.1f;
		
		private EvalResultViewModel evalResultModel;
		private SkipController skipController;
		
		public void Initialize(EvalResultViewModel evalResultModel, SkipController skipController)
		{
			this.evalResultModel = evalResultModel;
			this.skipController = skipController;
		}
		
		public void StartAnimation()
		{
			StartCoroutine(ShowAnimationIter());
		}
		
		private IEnumerator ShowAnimationIter()
		{
			if(evalResultModel != null)
			{
				if(!skipController.IsSkipping())
				{
					// Index i both reads the model's flag and picks the task row, so row order
					// follows the model's order.
					for(int i=0; i<3; i++)
					{
						var bClear = evalResultModel.Get(i);
						
						if(bClear)
						{
							evalList[i].ToSuccess();
						}
						else
						{
							evalList[i].ToFail();
						}
						
						// Started as a separate coroutine, so the drum sounds 0.1 seconds later
						// without delaying this loop.
						StartCoroutine(PlaySE("Common3DSE", "Drum1", 0.1f));
						
						yield return new WaitForSeconds(GetDeltaTime());
					}
					
					var nCount = evalResultModel.Count;
					
					StartCoroutine(PlaySE("Common3DSE", "Drum2", 0.1f));
					
					// Count maps to a rank: 3 gives S plus a particle effect under
					// rankEffectOffset, 2 gives A, 1 gives B, and any other value, including 0,
					// gives C.
					if(nCount == 3)
					{
						ParticlePrefabManager.AddChild(this.rankEffectOffset, "Prefabs/Battle/Effects/UIEffect/"+rankEffectPrefabName);
						rankController.ShowS();
					}
					else if(nCount == 2)
					{
						rankController.ShowA();
					}
					else if(nCount == 1)
					{
						rankController.ShowB();
					}
					else
					{
						rankController.ShowC();
					}

					
					yield return new WaitForSeconds(GetDeltaTime());
				}
				else
				{
					// Skip variant: sprites are set at full alpha without clips, and sounds play
					// at once instead of after 0.1 seconds.
					for(int i=0; i<3; i++)
					{
						var bClear = evalResultModel.Get(i);
						
						if(bClear)
						{
							evalList[i].ToSuccess(true);
						}
						else
						{
							evalList[i].ToFail(true);
						}

						DeALAudio.Instance.Play("Common3DSE", "Drum1");
						
						yield return new WaitForSeconds(GetDeltaTime());
					}
					
					var nCount = evalResultModel.Count;
					
					DeALAudio.Instance.Play("Common3DSE", "Drum2");
					
					if(nCount == 3)
					{
						ParticlePrefabManager.AddChild(this.rankEffectOffset, "Prefabs/Battle/Effects/UIEffect/"+rankEffectPrefabName);
						rankController.ShowS(true);
					}
					else if(nCount == 2)
					{
						rankController.ShowA(true);
					}
					else if(nCount == 1)
					{
						rankController.ShowB(true);
					}
					else
					{
						rankController.ShowC(true);
					}
					
					yield return new WaitForSeconds(GetDeltaTime());
				}
			}
			else
			{
				
				// Without a model the panel still animates, using the fixed pattern success, fail,
				// success and a fixed count of 2, so rank A.
				Debug.Log("Error!!!! evalResultModel is null");
			
				List<bool> dummyList = new List<bool>();
				dummyList.Add(true);
				dummyList.Add(false);
				dummyList.Add(true);
			
				if(!skipController.IsSkipping())
				{
					for(int i=0; i<3; i++)
					{
						var bClear = dummyList[i];
						
						if(bClear)
						{
							evalList[i].ToSuccess();
						}
						else
						{
							evalList[i].ToFail();
						}
						
						// This branch plays no per-task drum; only Drum2 after the loop sounds.
						yield return new WaitForSeconds(GetDeltaTime());
					}
					
					var nCount = 2;
					
					DeALAudio.Instance.Play("Common3DSE", "Drum2");
					
					if(nCount == 3)
					{
						ParticlePrefabManager.AddChild(this.rankEffectOffset, "Prefabs/Battle/Effects/UIEffect/"+rankEffectPrefabName);
						rankController.ShowS();
					}
					else if(nCount == 2)
					{
						rankController.ShowA();
					}
					else if(nCount == 1)
					{
						rankController.ShowB();
					}
					else
					{
						rankController.ShowC();
					}
					
					yield return new WaitForSeconds(GetDeltaTime());
				}
				else
				{
					for(int i=0; i<3; i++)
					{
						var bClear = dummyList[i];
						
						if(bClear)
						{
							evalList[i].ToSuccess(true);
						}
						else
						{
							evalList[i].ToFail(true);
						}
						
						yield return new WaitForSeconds(GetDeltaTime());
					}
					
			
					var nCount = 2;

					DeALAudio.Instance.Play("Common3DSE", "Drum2");
					
					if(nCount == 3)
					{
						ParticlePrefabManager.AddChild(this.rankEffectOffset, "Prefabs/Battle/Effects/UIEffect/"+rankEffectPrefabName);
						rankController.ShowS(true);
					}
					else if(nCount == 2)
					{
						rankController.ShowA(true);
					}
					else if(nCount == 1)
					{
						rankController.ShowB(true);
					}
					else
					{
						rankController.ShowC(true);
					}
				}
			}
			
			// Reached from every branch, so listeners are notified once per run, even without a
			// model.
			EndAnimation();
			
			yield return 0;
		}
		
		/// <summary>
		/// Runs as its own coroutine, so the caller is not held while it waits.
		/// </summary>
		private IEnumerator PlaySE(string bankName, string eventName, float delayTime)
		{
			yield return new WaitForSeconds(delayTime);
			DeALAudio.Instance.Play(bankName, eventName);
			yield return 0;
		}
		
		/// <summary>
		/// Reads the skip state on every call, so a skip started mid-reveal shortens the remaining
		/// pauses: the default 0.1 seconds becomes 0.005.
		/// </summary>
		private float GetDeltaTime()
		{
			if(!skipController.IsSkipping())
			{
				return this.deltaEvalTime;
			}
			else
			{
				return this.deltaEvalTime / 20.0f;
			}
		}
	}
}
