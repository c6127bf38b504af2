/*
 * Information-bar entry for a survey. IsActive asks SurveyModel for the valid survey entry and
 * caches it, BannerText shows its message, and Execute opens its URL in a survey web dialog.
 */
using System;
using System.Collections;
using TeldaRel;
using Landetix.Dao.MasterData;
using Landetix.Library;
using Landetix.GameComponent.Common;
using Landetix.Model;

namespace Landetix.GameComponent.InformationBarContents
{
	public class Survey : IInformationBarContent
	{
		public event Action<IInformationBarContent> ContentDisposed = new Action<IInformationBarContent>((IInformationBarContent a) => {});
		
		private SurveyMasterEntry validSurveyEntry = null;
		
		public Survey()
		{
		}
		
		public string BannerText
		{
			get
			{
				if (validSurveyEntry != null)
				{
					return validSurveyEntry.Message;
				}

				return string.Empty;
			}
		}
		
		public bool IsActive()
		{
			var surveyModel = ModelFacade.Get<SurveyModel>();
			validSurveyEntry = surveyModel.GetValidSurveyEntry();
			
			return validSurveyEntry != null;
		}
		
		public IEnumerator Execute()
		{
			// Execute depends on IsActive having run first; otherwise the entry is null and
			// nothing opens.
			if (validSurveyEntry == null)
			{
				yield break;
			}
	
			Singleton<WebViewManager>.Instance.OpenSurveyDialog(validSurveyEntry.URL);
			
			// Touches are blocked only for the one frame after the dialog is requested.
			var touchGuardKey = this.GetType().Name;
			TouchGuardManager.Guard(touchGuardKey);
			yield return null;
			TouchGuardManager.Unguard(touchGuardKey);
        }
		
		public void Update()
		{
		}
	}
}
