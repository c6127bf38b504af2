/*
 * Shows one PvP opponent as a selectable icon. Initialize stores the resource cache, finds the
 * decide-opponent button under the PvpUIRootController ancestor, clears the rating sprite and
 * point label, and hides the icon. It must run before Setup, because the thumbnail loading in
 * Setup reads the stored cache. Setup fills the icon from the opponent's main character and leaves
 * it hidden until Activate is called. A click asks the enclosing IPvpBehaviour to select
 * CurrentOpponent; on success it raises a touch guard and disables the decide button until
 * FinishSelection lifts that guard.
 */
using UnityEngine;
using Landetix.Library.Resource;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.Pvp.Controller
{
	public class PvpOpponentUnitIconController : GameBehaviour
	{
		[SerializeField]
		private UITexture characterImageTexture;

		[SerializeField]
		private PvpCharacterAttributeController characterAttributeController;

		[SerializeField]
		private PvpCharacterRarityController characterRarityController;

		[SerializeField]
		private UISprite ratingClassSprite;

		[SerializeField]
		private UILabel availablePointLabel;

		[SerializeField]
		private UISprite haloSprite;

		private string touchGuardKey;

		private IResourceCache resourceCache;

		private PvpDecideOpponentButtonController decideOpponentButtonController;

		public IPvpOpponent CurrentOpponent { get; private set; }

		public IPvpOpponentUserRating CurrentOpponentUserRating { get; private set; }

		public void Initialize(IResourceCache resourceCache)
		{
			// Combining the type name with the instance ID gives each icon its own guard key, so
			// FinishSelection releases only the guard that this icon's OnClick raised.
			touchGuardKey = string.Format ("{0}.{1}", GetType (), GetInstanceID ());
			this.resourceCache = resourceCache;
			// Initialize needs a PvpUIRootController ancestor, because uiRoot is used on the next
			// line without a null check.
			var uiRoot = GetComponentInParent<PvpUIRootController> ();
			decideOpponentButtonController = uiRoot.GetComponentInChildren (typeof(PvpDecideOpponentButtonController)) as PvpDecideOpponentButtonController;
			characterRarityController.Initialize ();
			if (ratingClassSprite != null) {
				ratingClassSprite.spriteName = null;
			}
			if (availablePointLabel != null) {
				availablePointLabel.text = string.Empty;
			}
			Inactivate ();
		}

		public void Setup(IPvpOpponent opponent, IPvpOpponentUserRating opponentUserRating)
		{
			CurrentOpponent = opponent;
			var opponentCharacter = opponent.Unit.MainCharacter;
			if (ratingClassSprite != null && opponentUserRating != null) {
				// The sprite name is the prefix followed by the grade's ToString text; a null
				// grade clears the sprite.
				ratingClassSprite.spriteName = opponentUserRating.ValueGrade == null ? string.Empty : string.Format ("PvpIconRank{0}", opponentUserRating.ValueGrade.ToString ());
			}
			if (availablePointLabel != null) {
				availablePointLabel.text = opponent.AvailablePoint.ToString ();
			}
			characterAttributeController.Setup (opponentCharacter.AttributeID);
			characterRarityController.Setup (opponentCharacter.Rarity);
			LoadCircleThumbnail (opponentCharacter.CharacterID);
			// Setup always ends hidden, so a caller must call Activate to show the filled icon.
			Inactivate ();
		}

		public void Activate()
		{
			gameObject.SetActive (true);
		}

		public void Inactivate()
		{
			gameObject.SetActive (false);
		}

		public void LoadCircleThumbnail(uint characterID)
		{
			var shader = Shader.Find ("Landetix/WarField/DoubleMaskedSprite");
			var whiteCircleTexture = Resources.Load<Texture2D> ("Textures/WarField/Unit/WhiteCircle128");
			characterImageTexture.material = null;
			characterImageTexture.mainTexture = null;
			var material = new Material (shader);
			var mainTexturePath = Library.Resource.Path.Character.Thumbnail (characterID);
			var mainTexture = resourceCache.GetResource<Texture2D> (mainTexturePath);
			// A missing texture only logs a warning, and the null value is still assigned to the
			// texture and the material.
			if (mainTexture == null) {
				Debug.LogWarning ("No texture loaded: " + mainTexturePath);
			}
			characterImageTexture.mainTexture = mainTexture;
			material.SetTexture ("_MainTex", mainTexture);
			
			var maskTexturePath = Library.Resource.Path.Character.ThumbnailMask (characterID);
			var maskTexture = resourceCache.GetResource<Texture2D> (maskTexturePath);
			if (maskTexture == null) {
				Debug.LogWarning ("No texture loaded: " + maskTexturePath);
			}
			material.SetTexture ("_MaskTex", maskTexture);
			material.SetTexture ("_SecondMaskTex", whiteCircleTexture);
			characterImageTexture.material = material;
		}

		public void OnClick()
		{
			var pvpBehaviour = gameObject.GetComponentInParent(typeof(IPvpBehaviour));
			if (pvpBehaviour == null) {
				return;
			}

			// On a failed selection, no guard is raised and the decide button is left unchanged.
			if (((IPvpBehaviour)pvpBehaviour).SelectOpponent (CurrentOpponent)) {
				TouchGuardManager.Guard (touchGuardKey);
				decideOpponentButtonController.DisableButton ();
			} else {
				Debug.LogWarning ("Can't select opponent.");
			}
		}

		public void FinishSelection()
		{
			TouchGuardManager.UnguardAllIfNecessary (touchGuardKey);
		}
	}
}
