/*
 * Shows a flag count in a label, with a background mask texture that Start loads from the shared
 * resource cache.
 */
using UnityEngine;
using Landetix.Library.Resource;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpFlagCountCutInController : GameBehaviour
	{
		[SerializeField] private UILabel countLabel;
		[SerializeField] private UITexture maskTexture;

		private bool _active = false;
		public bool Active
		{
			get { return _active; }
			// Setting Active also shows or hides the whole GameObject.
			set { _active = value; gameObject.SetActive(value); }
		}

		private void Start()
		{
			Texture tex = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture>("Textures/Pvp/Mask/BattlePreparationBGMask.png");
			maskTexture.mainTexture = tex;
		}

		public void Setup(int flagCount)
		{
			countLabel.text = flagCount.ToString();
		}
	}
}
