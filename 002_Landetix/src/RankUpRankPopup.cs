/*
 * A rank-up dialog that shows the new rank number and spawns a petal particle effect each time it
 * opens. It loads the common popup background in Start, and invokes a caller-supplied action on
 * close after the base close preparation.
 */
using TeldaRel;
using System;
using UnityEngine;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Particle;

namespace Landetix
{
namespace GameComponent
{
namespace City
{

public class RankUpRankPopup : CityDialogBase{
	private int rank;
	
	[SerializeField] private UILabel rankLabel;
	[SerializeField] private UITexture backgroundTexture;
	
	private System.Action onCloseAction = () =>{};
	
	public int Rank
	{
		get { return rank; }
		// Setting the rank also writes it to the label, so rankLabel must be assigned before the
		// first set; e.g. 12 shows as "12".
		set
		{
			rank = value;
			rankLabel.text = rank.ToString();
		}
	}
	
	public void SetCloseAction(System.Action onCloseAction)
	{
		this.onCloseAction = onCloseAction;
	}
	
	protected override void PrepareClose()
	{
		base.PrepareClose();
		onCloseAction();
	}
	
	public override void Open()
	{
		base.Open();
		GameObject prefab = ParticlePrefabManager.LoadPrefab("Prefabs/Common/RankUp/PetalEffect");
		// Instantiated with no parent, so the effect is not a child of the dialog.
		Instantiate(prefab);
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
