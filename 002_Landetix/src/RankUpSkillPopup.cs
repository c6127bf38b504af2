/*
 * A rank-up dialog that presents a war-field skill. Assigning SkillMaster fills the description
 * label and loads the skill's sprite by image ID, through a sprite helper backed by the shared
 * resource cache. Start loads the common popup background, and closing runs the caller-supplied
 * action after the base close preparation.
 */
using TeldaRel;
using System;
using UnityEngine;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.WarField.Helper;

namespace Landetix
{
	namespace GameComponent
	{
		namespace City
		{
		
		public class RankUpSkillPopup : CityDialogBase{
			[SerializeField] private UI2DSprite skillSprite;
			[SerializeField] private UILabel skillDescription;
			[SerializeField] private UITexture backgroundTexture;
			
			private WarFieldSkillMasterEntry skillMaster;
			
			public WarFieldSkillMasterEntry SkillMaster
			{
				get { return skillMaster; }
				set
				{
					skillMaster = value;
					// A null entry is stored, but the label and sprite keep whatever the previous
					// entry put there.
					if (skillMaster != null)
					{
						skillDescription.text = skillMaster.Description;
						WarFieldSkillSpriteHelper skillHelper = new WarFieldSkillSpriteHelper(Singleton<CachedResourceManager>.Instance.ResourceCache);
						skillHelper.LoadSprite(skillSprite, skillMaster.ImageID);
					}
				}
			}
			
			/// <summary>
			/// Defaults to an empty lambda so PrepareClose can call it when no action was set.
			/// </summary>
			private System.Action onCloseAction = () =>{};
			
			public void SetCloseAction(System.Action onCloseAction)
			{
				this.onCloseAction = onCloseAction;
			}
			
			protected override void PrepareClose()
			{
				base.PrepareClose();
				onCloseAction();
			}
			
			private void Start()
			{
				LoadAssets();
			}
			
			private void LoadAssets()
			{
				string backgroundPath = Landetix.Library.Resource.Path.Common.PopupBGPath(Landetix.Library.Resource.Path.Common.EPopupBG.COMMON);
				backgroundTexture.mainTexture = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>(backgroundPath);
			}
		}
		}
	}
}
