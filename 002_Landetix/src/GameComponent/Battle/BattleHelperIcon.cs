/*
 * Shows a helper character's icon: its thumbnail drawn through a mask material, plus an attribute
 * sprite picked from the character master. Initialize must run first, because it loads those
 * visuals and clears the joined flag. Show and Hide fade the icon with TweenAlpha only while it is
 * not joined. PlayJoinAnimation and PlayRevertAnimation play the attached Animation forward or
 * backward to switch between the two states, and call their callback at once when the icon is
 * already in the requested state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Landetix.Dao.MasterData;
using Landetix.GameComponent.Battle;
using Landetix.GameComponent.Common;
using Landetix.Library;
using Landetix.Library.Resource;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// 助っ人キャラクターアイコンの表示
	/// </summary>
	public class BattleHelperIcon : GameBehaviour
	{
		[SerializeField] private UI2DSprite characterSprite = null;
		[SerializeField] private UISprite attributeSprite = null;
		/// <summary>
		/// One sprite per star; SetupRarity enables the first rarity entries.
		/// </summary>
		[SerializeField] List<UISprite> rarityStarSprites = null;

		/// <summary>
		/// True once a join animation has started and until a revert starts; it blocks Show and
		/// Hide.
		/// </summary>
		bool isJoined;

		/// <summary>
		/// 初期設定
		/// </summary>
		/// <param name='characterID'>
		/// キャラ番号
		/// </param>
		public void Initialize(uint characterID)
		{
			// キャラ基礎情報
			CharacterMasterEntry m_Character = BattleCharaBuilder.GetCharaMaster(characterID);

			// 描画にヘルパー画像を反映
			LoadThumbnail(characterID);

			// 属性
			SetupAttributeSprite(m_Character.AttributeID);

			// Resets the state, so a reused icon is treated as not joined even if it was joined
			// before.
			isJoined = false;
		}

		public void Show(float duration = 0.2f)
		{
			// A joined icon ignores fades, so its alpha stays as the join animation left it.
			if (isJoined) { return; }

			TweenAlpha.Begin(gameObject, duration, 1.0f);
		}

		public void Hide(float duration = 0.2f)
		{
			if (isJoined) { return; }

			TweenAlpha.Begin(gameObject, duration, 0.0f);
		}

		/// <summary>
		/// 結合演出
		/// </summary>
		/// <param name="onFinish"></param>
		public void PlayJoinAnimation(System.Action onFinish)
		{
			if (isJoined)
			{
				if (onFinish != null)
				{
					// The state already matches the request, so the callback fires at once and
					// nothing plays.
					onFinish();
				}
				return;
			}

			StartCoroutine(PlayJoinAnimationInternal(true, onFinish));
		}

		/// <summary>
		/// 結合前に戻す
		/// </summary>
		/// <param name="onFinish"></param>
		public void PlayRevertAnimation(System.Action onFinish)
		{
			if (!isJoined)
			{
				if (onFinish != null)
				{
					onFinish();
				}
				return;
			}

			StartCoroutine(PlayJoinAnimationInternal(false, onFinish));
		}

		/// <summary>
		/// 演出呼び出し処理
		/// </summary>
		/// <param name="_isJoin"></param>
		/// <param name="onFinish"></param>
		private IEnumerator PlayJoinAnimationInternal(bool _isJoin, System.Action onFinish)
		{
			// 結合フラグ
			isJoined = _isJoin;

			// アニメーションを呼び出す
			Animation cachedAnimation = GetComponent<Animation>();
			// Stops any clip in progress so the states below can be reset cleanly.
			cachedAnimation.Stop();
			foreach (AnimationState state in cachedAnimation)
			{
				// Revert plays the same clips backward: speed -1 starting at normalized time 1
				// runs them from end to start.
				state.normalizedSpeed = _isJoin ? 1 : -1;
				state.normalizedTime = _isJoin ? 0 : 1;
				// Clamp holds the last frame, so isPlaying turns false and the wait loop can end.
				state.wrapMode = WrapMode.Clamp;
			}

			cachedAnimation.Play();
			// アニメーション終了まで待機する
			while (cachedAnimation.isPlaying)
			{
				// Polls once per frame until every state has finished.
				yield return null;
			}

			// コールバックを呼び出す
			if (onFinish != null)
			{
				onFinish();
			}
		}

		/// <summary>
		/// レアリティ反映処理
		/// </summary>
		/// <param name='rarity'>
		/// レアリティの数値
		/// </param>
		private void SetupRarity(uint rarity)
		{
			for (int i = 0; i < rarityStarSprites.Count; i++)
			{
				// With rarity 3 and five stars, indexes 0 to 2 are enabled and 3 and 4 are
				// disabled.
				rarityStarSprites[i].enabled = i < rarity;
			}

		}

		/// <summary>
		/// 助っ人画像反映
		/// </summary>
		/// <param name='characterID'>
		/// キャラ番号
		/// </param>
		private void LoadThumbnail(uint characterID)
		{
			// マテリアル反映
			Material material = new Material(characterSprite.shader);

			// 立ち絵反映
			string spritePath = Path.Character.Thumbnail(characterID);
			Texture2D spriteTexture = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(spritePath);

			// A missing texture is only logged, and the sprite and its main texture stay unset.
			if (spriteTexture == null)
			{
				Debug.LogWarning("No texture loaded: " + spritePath);
			}
			else
			{
				Rect rect = new Rect(0, 0, spriteTexture.width, spriteTexture.height);
				// Whole texture, pivot at the center, 100 pixels per unit.
				Sprite sprite = Sprite.Create(spriteTexture, rect, new Vector2(0.5f, 0.5f), 100);
				characterSprite.sprite2D = sprite;

				material.SetTexture("_MainTex", spriteTexture);
			}

			// マスク反映
			string maskPath = Path.Character.ThumbnailMask(characterID);
			Texture2D maskTexture = TeldaRel.Singleton<CachedResourceManager>.Instance.ResourceCache.GetResource<Texture2D>(maskPath);

			if (maskTexture == null)
			{
				Debug.LogWarning("No texture loaded: " + maskPath);
			}

			// Set even when the mask failed to load, so the material then has no mask texture.
			material.SetTexture("_MaskTex", maskTexture);

			characterSprite.material = material;
		}

		private void SetupAttributeSprite(uint attributeID)
		{
			// Only IDs 2 to 5 set a sprite name; any other value leaves the previous name in
			// place.
			switch (attributeID)
			{
				case 2:
					attributeSprite.spriteName = "btl_attr_spear";
					break;
				case 3:
					attributeSprite.spriteName = "btl_attr_horse";
					break;
				case 4:
					attributeSprite.spriteName = "btl_attr_bow";
					break;
				case 5:
					attributeSprite.spriteName = "btl_attr_gun";
					break;
			}
		}
	}
}
