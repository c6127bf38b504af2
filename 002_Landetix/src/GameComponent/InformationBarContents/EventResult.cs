/*
 * Information-bar entry that shows after the latest closed event, except when that schedule has a
 * rank-match scheme or while the City or ReturnToWorldMapFromWarField tutorial is not cleared.
 * Execute claims the event's ranking reward through a temporary EventRankingRewardClaimHandler on
 * the bar object and shows a loading indicator meanwhile. When the claim is usable, it updates
 * dirty DAO data and opens the event's closed page in a Boumaru web dialog. A touch guard is held
 * until the claim ends early or that dialog is dismissed.
 */
using TeldaRel.Scene;
using TeldaRel.Localize;
using System;
using System.Collections;
using System.Collections.Generic;
using Landetix.Events;
using Landetix.GameComponent.Common.UI;
using Landetix.Library.Boumaru;
using UnityEngine;
using Landetix.GameComponent.Tutorial;
using TeldaRel;
using TeldaRel.Transaction;
using Landetix.GameComponent.Hud;
using Landetix.Model;
using BridaFen.WebViewPlus.Ui;
using WebViewDialog = BridaFen.WebViewPlus.Ui.WebViewDialog;
using Landetix.Events.Ranking;

namespace Landetix.GameComponent.InformationBarContents
{
	public class EventResult : IBackKeyAcceptable, IInformationBarContent
	{
		public event Action<IInformationBarContent> ContentDisposed = new Action<IInformationBarContent>((IInformationBarContent a) => {});
		
		private GameObject informationBarGO;
		
		public EventResult(GameObject informationBarGO)
		{
			this.informationBarGO = informationBarGO;
		}
		
		public string BannerText
		{
			get
			{
				return Text.Get("information_bar.event.player_result");
			}
		}
		
		public bool IsActive()
		{
			if (this.IsInTutorial() == true)
			{
				return false;
			}

			EventSchedule schedule = GetLatestClosedEventSchedule();
			if (schedule == null)
			{
				return false;
			}

			IEventScheme rankMatchScheme = schedule.Schemes.Find(x => x.Type == EventSchemeType.RankMatch);

			if (rankMatchScheme != null)
			{
				return false;
			}

			return true;
		}
		
		public IEnumerator Execute()
		{
			string guardKey = "EventResult.Execute";
			Landetix.GameComponent.Common.TouchGuardManager.Guard(guardKey);

			HistoryManager.PushBackableElem(this);

			EventSchedule schedule = GetLatestClosedEventSchedule();
			if (schedule == null)
			{
				yield break;
			}

			LoadingIndicator loadingIndicator = LoadingIndicator.OpenBottomLeftCommunicatingDialog();
			EventRankingRewardClaimHandler claimHandler = informationBarGO.AddComponent<EventRankingRewardClaimHandler>();
			claimHandler.Process(schedule.EventID, () =>
				{
					loadingIndicator.Close();

					EventRankingRewardClaimHandler.State state = claimHandler.CurrentState;
					// BeforeTerm and InvalidUserRank end the flow here without opening a page and
					// release the guard at once.
					if (state == EventRankingRewardClaimHandler.State.BeforeTerm ||
					    state == EventRankingRewardClaimHandler.State.InvalidUserRank)
					{
						Landetix.GameComponent.Common.TouchGuardManager.Unguard(guardKey);
						return;
					}

					if (HeapManager.IsDirtyDaoExists)
					{
						// Dirty DAO data is updated before the page is loaded.
						HeapManager.UpdateDirtyDao(false, null, true);
					}

					Landetix.Library.Boumaru.Boumaru boumaru = new Landetix.Library.Boumaru.Boumaru();
					// The guard taken at the start of Execute is released only when the web dialog
					// is dismissed, so touches stay blocked while the page is shown.
					boumaru.Dialog.OnDismiss += (WebViewDialog webView) =>
						{
							Landetix.GameComponent.Common.TouchGuardManager.Unguard(guardKey);
						};
					boumaru.LoadUrl(BoumaruUtils.GetClosedUrl(schedule.EventID, false));

					// On this path the handler component is removed after the page load has been
					// started.
					UnityEngine.Object.Destroy(claimHandler);
				});

			yield break;
		}

		public void Update()
		{
		}
		
		private static EventSchedule GetLatestClosedEventSchedule()
		{
			EventScheduleBuilder builder = new EventScheduleBuilder();
			return builder.GetLatestClosedEventSchedule();
		}

		private bool IsInTutorial()
		{
			return (TutorialDirector.Instance.IsCleared(TutorialID.City) == false) ||
				(TutorialDirector.Instance.IsCleared(TutorialID.ReturnToWorldMapFromWarField) == false);
		}
		
		public void Back()
		{
			HistoryManager.RemoveBackableElem(this);
		}
	}
}
