/*
 * A rank-up dialog that loads the common popup background from the shared resource cache when
 * Unity calls Start, and that runs a caller-supplied action each time it closes.
 */
using TeldaRel;
using System;
using UnityEngine;
using Landetix.GameComponent.Common;
namespace Landetix
{
namespace GameComponent
{
namespace City
{

public class RankUpLotPopup : CityDialogBase{
	[SerializeField] private UITexture backgroundTexture;
	
	/// <summary>
	/// Starts as an empty lambda so PrepareClose can call it when no action has been set.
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
