/*
 * Tracks one deployed character through the limit-break result. The constructor captures level and
 * current-level exp before any exp is added and classifies the character into a
 * LimitBreakResultViewType. When that type is AddExp, AddLimitBreakExp applies the exp with the
 * luck bonus. The class also loads and releases full-body textures for characters that levelled
 * up. CompareTo orders characters for display by type, then level, then character ID.
 */
using System;
using UnityEngine;
using Landetix.Model.Character;
using Landetix.Library.Resource;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;

namespace Landetix.Model.WarFieldResult
{
	/// <summary>
	/// 限界突破のリザルトに表示するユーザーキャラクターモデル
	/// </summary>
	public class LimitBreakResultUserCharacterViewModel :  IComparable
	{
		private UserCharacterModel userCharacter;
		private uint beforeLevel;
		private uint beforeCurrentLvExp;
		private uint exp;
		private Texture2D baseTex;
		private Texture2D maskTex;
		private IResourceCache resourceCache;
		/// <summary>
		/// Set only in the constructor. AddLimitBreakExp reads it through IsAddExpCharacter to
		/// decide whether to apply exp.
		/// </summary>
		private LimitBreakResultViewType viewType = LimitBreakResultViewType.Invalid;
		
		/// <summary>
		/// 限界突破経験値加算前のデータを保持しているコンストラクタ
		/// </summary>
		/// <param name="userCharacter">UserCharacter.</param>
		public LimitBreakResultUserCharacterViewModel (UserCharacterModel userCharacter, uint currentLife, IResourceCache resourceCache)
		{
			this.userCharacter = userCharacter;
			this.resourceCache = resourceCache;
			this.beforeLevel = userCharacter.CharacterLevel;
			this.beforeCurrentLvExp = userCharacter.CharacterExpOfCurrentLevel;

			// The checks run in order and the first match wins: below the enhancement level max,
			// then already at max level, then no life left, and otherwise AddExp. For example, a
			// character at enhancement max but not at max level, with CurrentLife 0, becomes
			// Deadman.
			if (Level < this.userCharacter.EnhancementLevelMax) {
				this.viewType = LimitBreakResultViewType.NotEnhancementLevelMax;
			} else if (userCharacter.IsCharacterAtMaxLevel) {
				this.viewType = LimitBreakResultViewType.NoExp;
			} else if (currentLife <= 0) {
				this.viewType = LimitBreakResultViewType.Deadman;
			} else {
				this.viewType = LimitBreakResultViewType.AddExp;
			}
		}

		/// 限界突破表示タイプを取得する
		public LimitBreakResultViewType ViewType {
			get {
				return this.viewType;
			}
		}
		
		/// ユーザーインスタンスID
		public uint InstanceID {
			get { return userCharacter.InstanceID; }
		}
		
		/// マスターキャラクターID
		public uint CharacterID {
			get { return userCharacter.CharacterID; }
		}
		
		/// キャラクター名
		public string CharacterName {
			get { return userCharacter.Name; }
		}
		
		/// レアリティ
		public uint Rarity {
			get { return userCharacter.Rarity; }
		}

		/// キャラクタ属性ID
		public uint AttributeID {
			get { return userCharacter.AttributeID; }
		}
		
		/// リザルト時点の直前のレベル
		public uint BeforeLevel {
			get { return beforeLevel; }
		}
		
		/// リザルト時点のレベル
		public uint Level {
			get { return userCharacter.CharacterLevel; }
		}
		
		/// リザルト時点の運
		public uint Luck {
			get { return userCharacter.Luck; }
		}
		
		/// リザルト時点の直前の現在のレベルEXP
		public uint BeforeCurrentLvExp {
			get { return beforeCurrentLvExp; }
		}
		
		/// リザルト時点の現在のレベルEXP
		public uint CurrentLvExp {
			get { return userCharacter.CharacterExpOfCurrentLevel; }
		}
		
		/// 次のレベルになるための必要経験値
		public uint RequiredNextLvExp {
			get { return userCharacter.RequiredCharacterExpDiffOfCurrentLevel; }
		}
		
		/// 限界突破の経験値
		public uint Exp {
			get { return exp; }
		}
		
		/// 運ボーナスかどうか
		public bool IsLuckBonus {
			// A Luck of 1 means no bonus, and any higher value counts as a bonus.
			get { return Luck > 1; }
		}
		
		/// レベルアップしているかどうか
		public bool IsLevelUp {
			get {
				return BeforeLevel < Level;
			}
		}
		
		/// ベース立ち絵テクスチャ
		public Texture2D BaseTexture {
			get { return baseTex; }
		}
		
		/// マスク立ち絵テクスチャ
		public Texture2D MaskTexture {
			get { return maskTex; }
		}
		
		/// <summary>
		/// 限界突破の経験値を付与するかどうかを返す
		/// </summary>
		public bool IsAddExpCharacter {
			get {
				return this.viewType == LimitBreakResultViewType.AddExp;
			}
		}
		
		/// <summary>
		/// 限界突破の経験値を付与する。
		/// また、お気に入りキャラの場合、再設定する必要があるため、していする
		/// </summary>
		/// <param name="exp">Exp.</param>
		public void AddLimitBreakExp (uint exp)
		{
			if (IsAddExpCharacter) {
				// beforeLevel is captured again just before exp is added, so IsLevelUp compares
				// against the level at that moment.
				beforeLevel = userCharacter.CharacterLevel;
				this.exp = exp;
				userCharacter.AddLimitBreakExp (GetEffectiveExp ());

				// A character that is already a favorite is set again after its exp changes, and
				// other characters are left alone.
				FavoriteCharacterDetectionModel model = new FavoriteCharacterDetectionModel ();
				if (model.IsFavoriteCharacter (userCharacter)) {
					model.SetFavoriteCharacter (userCharacter);
				}
			}
		}
		
		/// <summary>
		/// 運ボーナスを考慮した実質の限界突破の経験値を取得する
		/// </summary>
		public uint GetEffectiveExp ()
		{
			// Each luck point above 1 adds 25 percent, capped at 100 percent. For exp 100, Luck 3
			// gives a bonus of 0.5 and returns 150. Luck 6 gives 1.25, which is capped to 1 and
			// returns 200. The float result is truncated by the uint cast.
			float luckBonus = Mathf.Min (1, 0.25f * (Luck - 1));
			return (uint)(Convert.ToSingle (exp) * (1 + luckBonus));
		}
		
		/// <summary>
		/// レベルアップしているキャラクターの立ち絵を読み込む
		/// </summary>
		public void ReadCharacterTexture ()
		{
			// Only characters that levelled up get textures, and the rest keep both textures null.
			if (!IsLevelUp) {
				return;
			}
			baseTex = resourceCache.GetResource<Texture2D> (Library.Resource.Path.Character.FullBodyStill (CharacterID));
			maskTex = resourceCache.GetResource<Texture2D> (Library.Resource.Path.Character.FullBodyStillMask (CharacterID));
			// If either texture failed to load, both are released, so the pair ends up either both
			// loaded or both null.
			if (baseTex == null || maskTex == null) {
				Debug.LogWarning (string.Format ("FullBodyTexture is not loaded: CharacterID[{0}]", CharacterID));
				DisposeCharacterTexture ();
			}
		}
		
		/// <summary>
		/// キャラクターテクスチャを破棄する
		/// </summary>
		public void DisposeCharacterTexture ()
		{
			// Each texture is released through CachedResourceManager by its path and its field
			// cleared. A null field is skipped, so a second call releases nothing.
			if (baseTex != null) {
				TeldaRel.Singleton<CachedResourceManager>.Instance.DisposeResource (Library.Resource.Path.Character.FullBodyStill (CharacterID));
				baseTex = null;
			}
			if (maskTex != null) {
				TeldaRel.Singleton<CachedResourceManager>.Instance.DisposeResource (Library.Resource.Path.Character.FullBodyStillMask (CharacterID));
				maskTex = null;
			}
		}
		
		/// <summary>
		/// Sorts by lower ViewType value first, then by higher Level, then by lower CharacterID. A
		/// null obj compares as equal.
		/// </summary>
		public int CompareTo (object obj)
		{
			LimitBreakResultUserCharacterViewModel other = obj as LimitBreakResultUserCharacterViewModel;
			if (obj != null) {
				int typeDiff =(int) this.ViewType - (int)other.ViewType;
				if (typeDiff != 0) {
					return typeDiff;
				}
				int levelDiff = (int)(other.Level - this.Level);
				if (levelDiff != 0) {
					return levelDiff;
				}
				int characterIDDiff = (int)(this.CharacterID - other.CharacterID);
				return characterIDDiff;
			}
			return 0;
		}
	}
}
