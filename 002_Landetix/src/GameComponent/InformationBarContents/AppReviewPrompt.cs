/*
 * An information bar entry that offers the app-review prompt. It is active only while
 * IsUnderInspection, IsCBT and HideAndroidReviewRequest are all off, the scenario whose id is in
 * scenarioId is cleared, and AppReview decides the stored review state calls for a prompt.
 * Executing it opens the prompt through the scene's CityController and blocks touches for one
 * frame.
 */
using System;
using System.Collections;
using UnityEngine;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.City;
using Landetix.Model;
using Landetix.Model.Scenario;

namespace Landetix.GameComponent.InformationBarContents
{
	public class AppReviewPrompt : IInformationBarContent
	{
		public event Action<IInformationBarContent> ContentDisposed = _=> {};

		private uint scenarioId = 1001;
	
		public string BannerText
		{
			get
			{
				return TeldaRel.Localize.Text.Get("information_bar.app_review_prompt");
			}
		}
	
		public bool IsActive()
		{
			if (GlobalConfig.IsUnderInspection)
				return false;
		
			if (GlobalConfig.IsCBT)
				return false;
			
			if (GlobalConfig.HideAndroidReviewRequest)
				return false;
		
			var scenario = new ScenarioModelBuilder().BuildByScenarioID(scenarioId);

			if (!scenario.IsCleared)
				return false;

			var review = new UserAppReviewBuilder().Build();
			return AppReview.ShouldPromptForRating(review);
		}

		public IEnumerator Execute()
		{
			var controller = UnityEngine.Object.FindObjectOfType<CityController>();
			if (controller != null)
			{
				controller.OpenAppReviewPrompt();
				// The guard is keyed by the class name; with no CityController in the scene,
				// nothing happens.
				string touchGuardKey = GetType().Name;
				TouchGuardManager.Guard(touchGuardKey);
				yield return null;
				TouchGuardManager.Unguard(touchGuardKey);
			}
		}
	
		public void Update()
		{
		}
	}
}
