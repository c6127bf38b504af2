/*
 * Information-bar entry for new mail in the city. It finds the CityController lazily and shows
 * while GetNewMailCount is above zero. Execute opens the present box with touches blocked until a
 * frame-delayed action releases them.
 */
using System;
using Landetix.GameComponent.City;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Model;

namespace Landetix.GameComponent.InformationBarContents
{
    public class NewMessage : IInformationBarContent
    {
		public event Action<IInformationBarContent> ContentDisposed = new Action<IInformationBarContent>((IInformationBarContent a) => {});
		private CityController cityController = null;
		
		public NewMessage()
		{
		}
		
		private CityController CityController
		{
			get
			{
				// The lookup is retried on each access while no controller exists and is cached
				// once one is found; without one, every member returns early.
				if (this.cityController == null)
				{
					this.cityController = UnityEngine.Object.FindObjectOfType<global::Landetix.GameComponent.City.CityController>();
				}
				return this.cityController;
			}
		}
		
		public bool IsActive()
		{
			if (this.CityController == null)
			{
				return false;
			}
			
			return (this.CityController.GetNewMailCount() > 0);
		}
		
		public System.Collections.IEnumerator Execute()
		{
			if (this.CityController == null)
			{
				yield break;
			}
			
			this.CityController.OpenPresentBoxUI();
			
			string touchGuardKey = this.GetType().Name;
			Landetix.GameComponent.Common.TouchGuardManager.Guard(touchGuardKey);
			
			var delayedAction = CityUITools.FrameDelayedAction(1, () =>
				{
					Landetix.GameComponent.Common.TouchGuardManager.Unguard(touchGuardKey);
				});
			// The delayed action is stepped by hand, one step per frame, and its callback releases
			// the guard.
			while (delayedAction.MoveNext())
			{
				yield return null;
			}
        }
		
		public string BannerText
		{
			get
			{
				if (this.CityController == null)
				{
					return string.Empty;
				}
				
				int count = this.CityController.GetNewMailCount();
				// Counts above 99 use the overflow text built with 99, so 150 new mails show the
				// overflow message with 99.
				if (count > 99)
				{
					return TeldaRel.Localize.Text.Get(
						"information_bar.new_messages_overflow", new object[] { 99 });
				}
				else
				{
					return TeldaRel.Localize.Text.Get(
						"information_bar.new_messages", new object[] { count });
				}
			}
		}
		
		public void Update()
		{
		}
    }
}
