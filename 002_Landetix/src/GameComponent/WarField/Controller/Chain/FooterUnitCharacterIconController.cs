/*
 * Drives one character slot in a unit's footer. Setup either binds a character or shows the empty
 * state, picks the frame sprites and sizes the skill gauge. UpdateStatus then refreshes the life
 * fill, skill fill, ready-skill particle and defeated look from that character. Initialize must
 * supply the resource cache before Setup receives a non-null character, because the thumbnail is
 * loaded through it. The skill gauge spans up to eight segments, depending on the character's
 * maximum gauge. ShowCurrentParticle and HideCurrentParticle act on whichever particle
 * UpdateStatus last chose.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.Particle;
using Landetix.GameComponent.WarField.Controller.UnitDetail;
using Landetix.GameComponent.WarField.Model;
using Landetix.Library;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	public class FooterUnitCharacterIconController : GameBehaviour
	{
		/// <summary>
		/// Caps on the segment count and on the maximum gauge value used to size it. A maximum of
		/// 400 or more yields all eight segments.
		/// </summary>
		private const int SkillGaugeMaxSize = 8;
		private const int SkillGaugeMaxValue = 400;
		
		[SerializeField]
		private UITexture characterTexture;
		[SerializeField]
		private UISprite lifeGaugeSprite;
		[SerializeField]
		private UISprite skillGaugeSprite;
		[SerializeField]
		private UISprite skillGaugeEmptySprite;
		[SerializeField]
		private UISprite skillGaugeBackSprite;
		[SerializeField]
		private AttributeController attributeController;
		[SerializeField]
		private ParticlePlayer skillParticlePlayer;
		[SerializeField]
		private ParticlePlayer superSkillParticlePlayer;
		[SerializeField]
		private UIWidget emptyWidget;
		
		[SerializeField]
		private UISprite defeatedSprite;
		
		[SerializeField]
		private List<UISprite> frameTopSprites;
		[SerializeField]
		private List<UISprite> frameBottomSprites;
		
		[SerializeField]
		private string mainCharacterFrameTopSpriteName = "CornerGold1";
		[SerializeField]
		private string mainCharacterFrameBottomSpriteName = "CornerGold2";
		[SerializeField]
		private string subCharacterFrameTopSpriteName = "CornerSilver1";
		[SerializeField]
		private string subCharacterFrameBottomSpriteName = "CornerSilver2";
		
		private IResourceCache resourceCache;
		private ICharacter character;
		/// <summary>
		/// Set in Setup from the character's super skill entry. It decides whether the low-life
		/// particle variant can be picked.
		/// </summary>
		private bool hasSuperSkill;
		
		/// <summary>
		/// Segment count (0 to 8) and raw maximum gauge. SetupSkillGauge sets both, and
		/// CalcGaugeFillAmount reads them.
		/// </summary>
		private int gaugeSize;
		private int maxGaugeValue;
		/// <summary>
		/// Particle chosen by the last UpdateStatus, or null when the gauge is not full.
		/// </summary>
		private ParticlePlayer currentSkillParticlePlayer;
		/// <summary>
		/// Set by ShowCurrentParticle and cleared nowhere here. Once it is set, every newly chosen
		/// particle shows at once.
		/// </summary>
		private bool showParticle;
		
		public void Initialize(IResourceCache resourceCache)
		{
			this.resourceCache = resourceCache;
		}
		
		public void Setup(ICharacter character)
		{
			// Slot 1 counts as the main character and gets the main frame sprites. A null
			// character gets the sub frames.
			var isMainCharacter = character != null && character.SlotID == 1;
			
			// Reset first so a previous character's super skill does not carry over to a new
			// character or an empty slot.
			hasSuperSkill = false;
			// Empty slot: every gauge is blanked and the portrait hidden. The character stays
			// null, so UpdateStatus returns early.
			if(character == null)
			{
				emptyWidget.gameObject.SetActive(true);
				defeatedSprite.enabled = false;
				this.character = null;
				characterTexture.enabled = false;
				lifeGaugeSprite.fillAmount = 0f;
				skillGaugeSprite.fillAmount = 0f;
				skillGaugeEmptySprite.fillAmount = 0f;
				skillGaugeBackSprite.fillAmount = 0f;
			}
			else
			{
				emptyWidget.gameObject.SetActive(false);
				defeatedSprite.enabled = false;
				this.character = character;
				
				// The super-skill flag needs both master entries and an IsSuperSkill above zero.
				// Any missing entry leaves it false.
				var characterMaster = CharacterMaster.GetInstance<CharacterMaster>().GetEntry<CharacterMasterEntry>(character.CharacterID);
				if(characterMaster != null)
				{
					var superSkillMaster = BattleActiveSkillMaster.GetInstance<BattleActiveSkillMaster>().GetEntry<BattleActiveSkillMasterEntry>(characterMaster.SuperSkillID);
					if(superSkillMaster != null && superSkillMaster.IsSuperSkill > 0)
					{
						hasSuperSkill = true;
					}
				}
				
				characterTexture.enabled = true;
				LoadThumbnail();
				
				attributeController.Setup(character);
				
				// Must run before UpdateStatus, which computes the fill from maxGaugeValue and
				// from the empty sprite's fill set here.
				SetupSkillGauge((int)character.MaxBtlSklGauge);
				
				UpdateStatus();
			}
			
			var frameTopSpriteName = subCharacterFrameTopSpriteName;
			var frameBottomSpriteName = subCharacterFrameBottomSpriteName;
			if(isMainCharacter)
			{
				frameTopSpriteName = mainCharacterFrameTopSpriteName;
				frameBottomSpriteName = mainCharacterFrameBottomSpriteName;
			}
			
			frameTopSprites.ForEach(sprite => {
				sprite.spriteName = frameTopSpriteName;
			});
			frameBottomSprites.ForEach(sprite => {
				sprite.spriteName = frameBottomSpriteName;
			});
		}
		
		public void UpdateStatus()
		{
			if(character == null)
			{
				return;
			}
			
			// Zero effective life gives a rate of 0 instead of dividing by zero. For example, 300
			// of 1200 gives 0.25.
			var lifeRate = character.EffectiveLife > 0 ? (float)character.CurrentLife / character.EffectiveLife : 0f;
			lifeGaugeSprite.fillAmount = lifeRate;
			
			skillGaugeSprite.fillAmount = CalcGaugeFillAmount();
			
			if(skillParticlePlayer != null)
			{
				// A full gauge on a living character shows the ready particle. With a super skill
				// and life at or below 20%, the super variant is used instead (e.g. 200 of 1200 is
				// about 0.17).
				if(character.CurrentBtlSklGauge >= (int)character.MaxBtlSklGauge && character.CurrentLife > 0)
				{
					var nextParticlePlayer = hasSuperSkill && lifeRate <= 0.2f ? superSkillParticlePlayer : skillParticlePlayer;
					// Hide the old particle when the choice changes, so two never play together.
					if(currentSkillParticlePlayer != null && currentSkillParticlePlayer != nextParticlePlayer)
					{
						currentSkillParticlePlayer.Hide(0f);
					}
					currentSkillParticlePlayer = nextParticlePlayer;
					if(showParticle)
					{
						currentSkillParticlePlayer.Show(false, 0f);
					}
				}
				else if(currentSkillParticlePlayer != null)
				{
					// Gauge not full or character down: the particle is stopped and forgotten,
					// leaving ShowCurrentParticle nothing to show.
					currentSkillParticlePlayer.Hide(0f);
					currentSkillParticlePlayer = null;
				}
			}
			
			// Only exactly zero life counts as defeated. The portrait is tinted red and the
			// defeated sprite is enabled.
			var isDefeated = character.CurrentLife == 0;
			characterTexture.color = isDefeated ? new Color(1f, 0.5f, 0.5f, 1f) : Color.white;
			defeatedSprite.enabled = isDefeated;
		}
		
		public void ShowCurrentParticle()
		{
			showParticle = true;
			if(currentSkillParticlePlayer != null)
			{
				currentSkillParticlePlayer.Show(false, 0f);
			}
		}
		
		/// <summary>
		/// Hides without clearing the current particle or showParticle, so a later
		/// ShowCurrentParticle or UpdateStatus can bring it back.
		/// </summary>
		public void HideCurrentParticle()
		{
			if(currentSkillParticlePlayer != null)
			{
				currentSkillParticlePlayer.Hide(0f);
			}
		}
		
		private void LoadThumbnail()
		{
			var cId = character.CharacterID;
			
			var thumbnail = characterTexture;
			// Each call builds a new material from the texture's shader, carrying the thumbnail as
			// _MainTex and its mask as _MaskTex.
			var thumbnailMat = new Material(characterTexture.shader);
			var thumbnailPath = Path.Character.Thumbnail(cId);
			var thumbnailTexture = resourceCache.GetResource<Texture2D>(thumbnailPath);
			// A missing texture is only logged, and the null result is still assigned.
			if(thumbnailTexture == null)
			{
				Debug.LogWarning("No texture loaded: " + thumbnailPath);
			}
			thumbnail.mainTexture = thumbnailTexture;
			thumbnailMat.SetTexture("_MainTex", thumbnailTexture);
			
			var thumbnailMaskPath = Path.Character.ThumbnailMask(cId);
			var thumbnailMaskTexture = resourceCache.GetResource<Texture2D>(thumbnailMaskPath);
			if(thumbnailMaskTexture == null)
			{
				Debug.LogWarning("No texture loaded: " + thumbnailMaskPath);
			}
			thumbnailMat.SetTexture("_MaskTex", thumbnailMaskTexture);
			thumbnail.material = thumbnailMat;
		}
		
		private void SetupSkillGauge(int maxSkillGauge)
		{
			// Example: a maximum of 100 gives 2 of 8 segments, so the empty and back sprites fill
			// to 0.25.
			gaugeSize = CalcGaugeSize(maxSkillGauge);
			maxGaugeValue = maxSkillGauge;
			
			var rate = (float)gaugeSize / SkillGaugeMaxSize;
			skillGaugeEmptySprite.fillAmount = rate;
			skillGaugeBackSprite.fillAmount = rate;
			// Adds one pixel's worth of fill to the back sprite, e.g. 1/200 = 0.005 for a sprite
			// 200 wide. A zero width is skipped to avoid dividing by zero.
			if(skillGaugeBackSprite.width > 0)
			{
				var width = 1f / skillGaugeBackSprite.width;
				skillGaugeBackSprite.fillAmount += width;
			}
		}
		
		/// <summary>
		/// Maps 1–400 onto 1–8 segments by shifting down by one and truncating. A maximum of 1
		/// gives 1, and 100 gives (99/400·8 = 1.98 → 1) + 1 = 2. A maximum of 400 gives 8, values
		/// above 400 clamp to 8, and zero or below gives 0.
		/// </summary>
		private int CalcGaugeSize(int maxSkillGauge)
		{
			if(maxSkillGauge <= 0)
			{
				return 0;
			}
			var maxValue = Mathf.Clamp(maxSkillGauge, 0, SkillGaugeMaxValue);
			var rate = (maxValue - 1) / (float)SkillGaugeMaxValue;
			var value = (int)(rate * SkillGaugeMaxSize) + 1;
			return Mathf.Clamp(value, 1, SkillGaugeMaxSize);
		}
		
		/// <summary>
		/// Scales the charge ratio by the empty sprite's fill, so a full gauge covers exactly the
		/// visible segments. For example, 50 of 100 with 0.25 gives 0.125. A zero maximum or no
		/// life returns 0.
		/// </summary>
		private float CalcGaugeFillAmount()
		{
			if(maxGaugeValue <= 0 || character.CurrentLife <= 0)
			{
				return 0f;
			}
			var fillAmount = (float)character.CurrentBtlSklGauge / (float)maxGaugeValue * skillGaugeEmptySprite.fillAmount;
			return fillAmount;
		}
	}
}
