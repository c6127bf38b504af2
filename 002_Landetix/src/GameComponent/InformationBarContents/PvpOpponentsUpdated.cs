/*
 * Information-bar entry that shows a given text and disposes of itself. Update adds the frame
 * time, and once 3 seconds have passed it raises ContentDisposed; Execute does nothing.
 */
using System;
using System.Collections;
using UnityEngine;
using Landetix.Model;

namespace Landetix.GameComponent.InformationBarContents
{
	public class PvpOpponentsUpdated : IInformationBarContent
    {
		private static readonly float showingDuration = 3f;
		
		public event Action<IInformationBarContent> ContentDisposed = new Action<IInformationBarContent>((IInformationBarContent a) => {});
		private float elapsed;
		
		public PvpOpponentsUpdated(string bannerText)
		{
			this.bannerText = bannerText;
		}
		
		public string BannerText
		{
			get
			{
				return this.bannerText;
			}
		}
		
		private string bannerText;
		
		public bool IsActive()
		{
			return true;
		}
		
		public IEnumerator Execute()
		{
		    yield break;
        }
		
		public void Update()
		{
			elapsed += Time.deltaTime;
			
			// At 60 frames per second, about 180 Updates pass before the event is first raised.
			if (PvpOpponentsUpdated.showingDuration <= elapsed)
			{
				ContentDisposed(this);
			}
		}
    }
}
