/*
 * Shows a row of rarity stars. Start collects the children RarityStar1, RarityStar2 and so on
 * until a name is missing, and Setup lights the stars up to the given rarity.
 */
using System.Collections.Generic;

using UnityEngine;

using Landetix.Library;

namespace Landetix.GameComponent.NPCWarField.Controller.UnitDetail
{
	/// <summary>
	/// レア度を制御するクラス
	/// </summary>
	public class RarityStarSetController : GameBehaviour
	{
		Dictionary<uint, UISprite> spriteByRarity;

		protected void Start()
		{
			spriteByRarity = new Dictionary<uint, UISprite>();

			uint i = 1;
			while(true)
			{
				var go = transform.FindChild(string.Format("RarityStar{0}", i));
				if(go == null) break;
				var sprite = go.GetComponent<UISprite>();
				spriteByRarity.Add(i, sprite);
				i++;
			}
		}

		/// <summary>
		/// リアリティから表示を変更する
		/// </summary>
		/// <param name="rarity">リアリティ</param>
		public void Setup(uint rarity)
		{
			Setup(rarity, Color.white);
		}

		/// <summary>
		/// リアリティから表示を変更する
		/// </summary>
		/// <param name="rarity">リアリティ</param>
		/// <param name="colorMult">スプライトにかけるカラー</param>
		public void Setup(uint rarity, Color colorMult)
		{
			// Stars whose key is at or below rarity are shown and tinted. With rarity 3 and five
			// stars, stars 1 to 3 show and 4 and 5 hide; rarity 0 hides them all.
			foreach (var pair in spriteByRarity)
			{
				if(rarity >= pair.Key)
				{
					pair.Value.enabled = true;
					pair.Value.color = colorMult;
				}
				else
				{
					pair.Value.enabled = false;
				}
			}
		}
	}
}
