/*
 * Background for battle preparation. On Start it loads one mask texture from the shared resource
 * cache into both the top and bottom mask widgets. It forwards user setup and battle power update
 * start and stop to its child sprite controller.
 */
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpBattlePreparationBackgroundController : GameBehaviour
	{
		[SerializeField]
		private PvpBattlePowerSpriteController	battlePowerSpriteController;

		[SerializeField]
		private UITexture						topMaskTexture;

		[SerializeField]
		private UITexture						bottomMaskTexture;

		private bool							_active = false;

		public bool Active {
			get {
				return _active;
			}
			set {
				_active = value;
				// Setting Active also activates or deactivates the whole GameObject, keeping the
				// flag and the object in step.
				gameObject.SetActive(value);
			}
		}

		private void Start()
		{
			Texture maskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>("Textures/Pvp/Mask/BattlePreparationBGMask1.png");
			topMaskTexture.mainTexture = maskTexture;
			bottomMaskTexture.mainTexture = maskTexture;
		}

		public void Initialize(IPvpUser user)
		{
			battlePowerSpriteController.Initialize(user);
		}

		public void StartUpdatingBattlePower()
		{
			battlePowerSpriteController.StartUpdatingBattlePower();
		}

		public void StopUpdatingBattlePower()
		{
			battlePowerSpriteController.StopUpdatingBattlePower();
		}
	}

}
