/*
 * Draws a clan mark as a base texture plus a luster overlay, tinted by colours looked up through a
 * ClanMarkColor prefab. SetClanMarkByCharacterID resolves the character's clan and hands off to
 * SetClanMarkByClanID. That method always sets the base texture and colour, then branches on
 * markType: Big adds a shared alpha mask to both layers, Big_withought_Gradient clears the masks
 * and thins both alphas, Gold masks the base only, and Small stops after the base. Each branch
 * writes its mask to the widget's current material and then swaps in a copy of that material.
 */
using System;
using UnityEngine;
using Landetix.Library;
using Landetix.Library.Resource;
using TeldaRel;
using Landetix.Model.Character;


namespace Landetix.GameComponent.Common.UI
{
    /// <summary>
    /// 陣営マーク
    /// </summary>
    public class ClanMark : Landetix.GameBehaviour
	{
        public enum Type
        {
            Big = 0,
            Small = 1,
            Gold = 2,
            Big_withought_Gradient = 3,
        }

		//=========================================================
		#region Inspector

		/// <summary>
		/// 素
		/// </summary>
		[SerializeField]
		UITexture baseTexture;

		/// <summary>
		/// 輝石
		/// </summary>
		[SerializeField]
		UITexture lusterTexture;

        /// <summary>
        /// 陣営色を決めるやつのPrefab
        /// </summary>
        [SerializeField]
        private UnityEngine.GameObject prefabColorSetting;

        /// <summary>
        /// 陣営色を決めるやつのパターン
        /// </summary>
        [SerializeField]
        private ClanMarkColor.Situation situation;

        /// <summary>
        /// Chooses the branch in SetClanMarkByClanID; Small has no branch of its own.
        /// </summary>
        [SerializeField]
        private Type markType;

        /// <summary>
        /// Alpha multipliers used only by Big_withought_Gradient; a colour with alpha 1 and a
        /// multiplier of 0.7 ends at alpha 0.7.
        /// </summary>
        [SerializeField]
        private float noGradBaseAlpha = 0.7f;

        [SerializeField]
        private float noGradLusterAlpha = 0.7f;

		#endregion



		//=========================================================
		#region Method

		/// <summary>
		/// キャラの陣営マークを設定する
		/// </summary>
		/// <param name="characterID"></param>
		public void SetClanMarkByCharacterID(uint characterID)
		{
			CharacterBuilder Builder = new CharacterBuilder();
			CharacterModel charaModel = Builder.BuildByCharacterID(characterID);
			uint clanId = charaModel.ClanModel.ID;
            SetClanMarkByClanID(clanId);
		}

        /// <summary>
        /// 陣営の陣営マークを設定する
        /// </summary>
        /// <param name="clanID"></param>
        public void SetClanMarkByClanID(uint clanID)
        {
            //色をセット
            //BaseTexture
            Texture baseTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Character.ClanMarkBaseTexture(clanID));
            this.baseTexture.mainTexture = baseTexture;
            Color baseColor = GetClanMarkColor(clanID, ClanMarkColor.Type.Base);
            this.baseTexture.color = baseColor;

            // The luster layer is only touched by the Big and Big_withought_Gradient branches, so
            // with Small or Gold it keeps whatever it showed before.
            if(markType == Type.Big)
            {
                // Gradient付きClanが重なっている場合はマスクをつける。
                Texture maskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Character.ClanMarkAlphaTexturePath());
                // The mask is written before the copy below is made, so the copy carries it; each
                // call adds one more material copy.
                this.baseTexture.material.SetTexture("_MaskTex", maskTexture);
                // マスクTexture別Materialとするために、インスタンス化. 実行時の値ですが。
                this.baseTexture.material = new UnityEngine.Material(this.baseTexture.material);

                //LusterTexture
                Texture lusterTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Character.ClanMarkLusterTexture(clanID));
                this.lusterTexture.mainTexture = lusterTexture;
                // 重なってるので、Gradient付きに。。
                this.lusterTexture.material.SetTexture("_MaskTex", maskTexture);
                // マスクTexture別Materialとするために、インスタンス化. 実行時の値ですが。
                this.lusterTexture.material = new UnityEngine.Material(this.lusterTexture.material);
                Color lusterColor = GetClanMarkColor(clanID, ClanMarkColor.Type.Luster);
                this.lusterTexture.color = lusterColor;
            }
            else if(markType == Type.Big_withought_Gradient)
            {
                // Gradientなし
                this.baseTexture.material.SetTexture("_MaskTex", null);
                // マスクTexture別Materialとするために、インスタンス化. 実行時の値ですが。
                this.baseTexture.material = new UnityEngine.Material(this.baseTexture.material);
                // Gradientのときよりも薄い色で
                this.baseTexture.color = GetNoGradientColor(this.baseTexture.color, this.noGradBaseAlpha);

                //LusterTexture
                Texture lusterTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Character.ClanMarkLusterTexture(clanID));
                this.lusterTexture.mainTexture = lusterTexture;
                // Gradientなし
                this.lusterTexture.material.SetTexture("_MaskTex", null);
                // マスクTexture別Materialとするために、インスタンス化. 実行時の値ですが。
                this.lusterTexture.material = new UnityEngine.Material(this.lusterTexture.material);
                // Gradientのときよりも薄い色で
                this.lusterTexture.color = GetNoGradientColor(GetClanMarkColor(clanID, ClanMarkColor.Type.Luster), this.noGradLusterAlpha);
            }
            else if(markType == Type.Gold)
            {
                // 枠つきの場合は、マスクを入れる。
                Texture maskTexture = CachedResourceManager.Instance.ResourceCache.GetResource<Texture>(Path.Character.ClanMarkGoldTexturePath());
                // Gold uses its own mask texture, set on the base layer only.
                this.baseTexture.material.SetTexture("_MaskTex", maskTexture);
                // マスクTexture別Materialとするために、インスタンス化. 実行時の値ですが。
                this.baseTexture.material = new UnityEngine.Material(this.baseTexture.material);
            }
        }

        private Color GetNoGradientColor(Color c, float a)
        {
            Color ret = c;
            // Only alpha is scaled; the RGB values are unchanged.
            ret.a = c.a * a;
            return ret;
        }

        private Color GetClanMarkColor(uint clanID, ClanMarkColor.Type colorType)
        {
            // Each lookup instantiates the prefab, reads one colour and destroys the copy, so Big
            // and Big_withought_Gradient do this twice per call. Object.Destroy takes effect at
            // the end of the frame, so the instance briefly exists.
            UnityEngine.GameObject colorSetting = UnityEngine.GameObject.Instantiate(this.prefabColorSetting) as UnityEngine.GameObject;
            ClanMarkColor clanMarkColor = colorSetting.GetComponent<ClanMarkColor>();
            Color c = clanMarkColor.GetColor(clanID, situation, colorType);
            UnityEngine.Object.Destroy(colorSetting);

            return c;
        }

		#endregion
	}
}
