/*
 * Counts the battle's money and material gains up from base to multiplied values, then stamps a
 * multiplier badge and raises EndAnimation. Awake hides the three labels; Initialize stores the
 * view models and the shared SkipController and writes the base values into the CountupUILabel
 * components without animation. The coroutine counts money, waits deltaTime, counts material,
 * waits for the longer count, stops the counting sound and shows the badge when a multiplier
 * exceeds 1. While skipping, counts start at their final values and the waits shrink or drop out.
 */
using UnityEngine;
using System.Collections;
using TeldaRel;
using Landetix.Model.WarFieldResult;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Common.Sound;
using TeldaRel.DeAL;

namespace Landetix.GameComponent.WarFieldResult
{
	public class ResourcePanelController : GameBehaviour {

		public event System.Action EndAnimation = () => {;};
		
		[SerializeField]
		private GameObject moneyLabelObject;

		[SerializeField]
		private GameObject materialLabelObject;

		[SerializeField]
		private GameObject multiplyLabelObject;

		[SerializeField]
		private float deltaTime = 0.2f;
		[SerializeField]
		private float minDuration = 1f / 30f;
		[SerializeField]
		private float maxDuration = 2.0f;

		private EvalResultViewModel evalResultModel;
		private MoneyResultViewModel moneyResultModel;
		private MaterialResultViewModel materialResultModel;

		private SkipController skipController;

		void Awake()
		{
			multiplyLabelObject.SetActive(false);
			moneyLabelObject.SetActive(false);
			materialLabelObject.SetActive(false);
		}
		
		public void Initialize(EvalResultViewModel evalResultModel, MoneyResultViewModel moneyResultModel, MaterialResultViewModel materialResultModel, SkipController skipController)
		{
			this.evalResultModel = evalResultModel;
			this.moneyResultModel = moneyResultModel;
			this.materialResultModel = materialResultModel;
			this.skipController = skipController;
			
			SetValues();
		}

		public void StartAnimation()
		{
			StartCoroutine(ShowAnimationIter());
		}
		
		private void SetValues()
		{
			if (moneyResultModel != null)
			{
				CountupUILabel label = moneyLabelObject.GetComponent<CountupUILabel>();
				label.SetValueWithoutAnimation(moneyResultModel.DeltaMoneyIncreased);
			}
			
			if (materialResultModel != null)
			{
				CountupUILabel label = materialLabelObject.GetComponent<CountupUILabel>();
				label.SetValueWithoutAnimation(materialResultModel.DeltaIncreased);
			}
		}
		
		string MultiplyString(float mul)
		{
			return string.Format("{0}倍", mul);
		}
		
		private IEnumerator ShowAnimationIter()
		{
			SetValues();
			moneyLabelObject.SetActive(true);
			materialLabelObject.SetActive(true);
			AudioEvent ae = Singleton<DeALAudio>.Instance.Play("CommonEffortSE", "AddNumber");
			
			// mul keeps the largest multiplier seen, starting at 1, so the badge below appears
			// only when money or material was actually multiplied.
			float mul = 1f;
			float duration = 0f;
			if (moneyResultModel != null)
			{
				int v0 = (int)moneyResultModel.DeltaMoneyIncreased;
				int v1 = (int)moneyResultModel.DeltaMoneyIncreasedMultiplied;
				mul = Mathf.Max(mul, moneyResultModel.Multiply);
				if (v0 != v1)
				{
					float td = GetDuration(v0, v1);
					CountupUILabel counter = moneyLabelObject.GetComponent<CountupUILabel>();
					counter.Duration = td;
					if (!skipController.IsSkipping())
					{
						counter.SetValueWithoutAnimation(v0);
						counter.SetValue(v1, true);
					}
					else {
						// While skipping, the label is set to the final value before SetValue, so
						// it starts from v1 rather than v0.
						counter.SetValueWithoutAnimation(v1);
						counter.SetValue(v1, true);
					}
					duration = Mathf.Max(duration, td);
				}
			}
			
			if (!skipController.IsSkipping())
			{
				yield return new WaitForSeconds(deltaTime);
			}
			
			if (materialResultModel != null)
			{
				int v0 = (int)materialResultModel.DeltaIncreased;
				int v1 = (int)materialResultModel.DeltaIncreasedMultiplied;
				mul = Mathf.Max(mul, materialResultModel.Multiply);
				if (v0 != v1)
				{
					float td = GetDuration(v0, v1);
					CountupUILabel counter = materialLabelObject.GetComponent<CountupUILabel>();
					counter.Duration = td;
					if (!skipController.IsSkipping())
						{
							counter.SetValueWithoutAnimation(v0);
							counter.SetValue(v1, true);
						}
					else
					{
						counter.SetValueWithoutAnimation(v1);
						counter.SetValue(v1, true);
					}

					duration = Mathf.Max(duration, td);
				}
			}
			
			// Waits for the longer of the two counts; with no count at all it still yields 0.01 s.
			if (duration > 0)
				yield return new WaitForSeconds(duration);
			else
				yield return new WaitForSeconds(0.01f);

			if(ae != null) {
				ae.Pause();
				ae.Stop();
				ae = null;
				Debug.Log("ResourcePanelController:Sound Stop");
			}

			if (mul > 1d)
			{
				// Without an evaluation model the rank defaults to "A", which picks the 1.5bai
				// sprite; S picks 2bai and B picks 1.2bai.
				string rank = "A";
				if (evalResultModel != null)
				{
					rank = evalResultModel.Rank;
				}
				if (rank == "S")
				{
					multiplyLabelObject.gameObject.SetActive(true);
					multiplyLabelObject.GetComponent<UISprite>().spriteName = "2bai";
				}
				else if (rank == "A")
				{
					multiplyLabelObject.gameObject.SetActive(true);
					multiplyLabelObject.GetComponent<UISprite>().spriteName = "1.5bai";
				}
				else if (rank == "B")
				{
					multiplyLabelObject.gameObject.SetActive(true);
					multiplyLabelObject.GetComponent<UISprite>().spriteName = "1.2bai";
				}
				
				Animation anim = multiplyLabelObject.GetComponent<Animation>();
				// When skipping, the Stamp clip is not played and the sprite is made fully opaque
				// at once; otherwise the coroutine waits frame by frame until the clip ends.
				if (!skipController.IsSkipping())
				{
					anim.Play("Stamp");
					while (anim.isPlaying)
					{
						yield return 0;
					}
				}
				else {
					multiplyLabelObject.GetComponent<UISprite>().alpha = 1f;
				}
			}
			
			EndAnimation();

			yield return 0;
		}

		/// <summary>
		/// Allows 1/30 s per counted unit, clamped to [minDuration, maxDuration]: 0 to 45 gives 1.5
		/// s, and 0 to 300 gives 10 s, clamped to 2 s. While skipping the result is divided by 20
		/// and capped at 0.05 s, so 1.5 s becomes 0.05 s. A negative delta yields minDuration.
		/// </summary>
		float GetDuration(int v0, int v1)
		{
			int delta = v1 - v0;
			float duration = delta * 1f / 30f;
			duration = Mathf.Min(Mathf.Max(minDuration, duration), maxDuration);
			if (skipController.IsSkipping())
			{
				duration /= 20f;
				duration = Mathf.Min(duration, 0.05f);
			}

			return duration;
		}
}
}
