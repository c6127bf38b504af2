/*
 * Information-bar entry for the latest active gacha information. IsActive builds and caches that
 * information, and BannerText shows its link text or a localized fallback. Execute opens the gacha
 * scene through a WarFieldController when one exists, otherwise by switching scenes.
 */
using System;
using System.Collections;
using Landetix.GameComponent.NPCWarField.Controller;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.Model;
using Landetix.Model.Gacha;

namespace Landetix.GameComponent.InformationBarContents
{
	public class GachaAppeal : IInformationBarContent
	{
		public event Action<IInformationBarContent> ContentDisposed = new Action<IInformationBarContent>((IInformationBarContent a) => {});
		
		private GachaInformationBarModel activeInformation = null;
		
		public GachaAppeal()
		{
		}
		
		public bool IsActive()
		{
			// This is rebuilt on every IsActive call, so BannerText reflects the most recent
			// check.
			this.activeInformation = new GachaInformationBarModelBuilder().BuildLatestActiveInformation();
			
			return this.activeInformation != null;
		}
		
		public IEnumerator Execute()
		{
			WarFieldController controller = UnityEngine.Object.FindObjectOfType<WarFieldController>();
			if (controller != null)
			{
				controller.OpenGachaScene();
			}
			else
			{
				SceneSwitcher.SwitchScene(Scenes.Gacha);
			}
			yield break;
		}
		
		public string BannerText
		{
			get
			{
				if (this.activeInformation != null)
				{
					return this.activeInformation.LinkText;
				}

				return TeldaRel.Localize.Text.Get("information_bar.gacha_message");
			}
		}
		
		public void Update()
		{
		}
	}
}
