/*
 * Shows a title cut-in image on a UITexture and, if one is set, on an additive UITexture, and can
 * play a UI particle effect. Initialize runs from Start. Once EndAnimation is called, the next
 * Update destroys the GameObject.
 */
using Landetix.GameComponent.Battle;
using UnityEngine;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.GameComponent.Hud;

namespace Landetix.GameComponent.RankMatch
{
	public class RmcTitleCutInController : GameBehaviour
	{
		#region Field

		[SerializeField]
		private UITexture titleTexture;
		[SerializeField]
		private UITexture additiveTexture;

		[SerializeField]
		private BattleUIParticlePlayer battleUIParticlePlayer;

		[SerializeField]
		private Texture2D mainTexture;
		[SerializeField]
		private string texturePath = string.Empty;
		private bool isEnded = false;

		#endregion Field

		#region Property
		
		public bool IsEnded
		{
			get
			{
				return isEnded;
			}
		}

		public Texture2D MainTexture
		{
			get
			{
				return mainTexture;
			}
			set
			{
				mainTexture = value;
			}
		}
		
		public string TexturePath
		{
			get
			{
				return texturePath;
			}
			set
			{
				texturePath = value;
			}
		}

		#endregion Property
		
		#region Function

		void Start()
		{
			Initialize();
		}

		/// <summary>
		/// A non-empty texturePath overrides the assigned mainTexture with a load from the shared
		/// cache; if the result is null, the textures already shown stay as they are.
		/// </summary>
		public void Initialize()
		{
			isEnded = false;

			if (!string.IsNullOrEmpty(texturePath))
			{
				mainTexture = Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(texturePath);
			}

			if (mainTexture != null)
			{
				titleTexture.mainTexture = mainTexture;

				if (additiveTexture != null)
				{
					// The additive texture gets the image both on its material's _MainTex and as
					// its mainTexture.
					additiveTexture.material.SetTexture("_MainTex", mainTexture);
					additiveTexture.mainTexture = mainTexture;
				}
			}
		}

		void Update()
		{
			if (isEnded)
			{
				Destroy(this.gameObject);
			}
		}

		public void PlayEffect()
		{
			// Does nothing once the cut-in has ended and is waiting to be destroyed.
			if (isEnded)
			{
				return;
			}

			battleUIParticlePlayer.Show(false);
		}

		public void EndAnimation()
		{
			isEnded = true;
		}

		#endregion Function
	}
}
