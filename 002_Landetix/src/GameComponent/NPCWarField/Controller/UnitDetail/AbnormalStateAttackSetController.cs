/*
 * Shows up to three status-ailment icons under a header. Start collects the child sprites named
 * AbnormalState1 to AbnormalState3, and Setup names each visible sprite after an ailment ID.
 */
using System.Collections.Generic;

using UnityEngine;

using Landetix.Library;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.NPCWarField.Controller.UnitDetail
{
	/// <summary>
	/// 付与する状態異常を制御するクラス
	/// </summary>
	public class AbnormalStateAttackSetController : GameBehaviour
	{
		[SerializeField]
		UISprite headerSprite = null;

		List<UISprite> sprites;

		private static int maxCount = 3;

		protected void Start()
		{
			sprites = new List<UISprite>();

			for(int i = 1 ; i <= maxCount ; i++)
			{
				var go = transform.FindChild(string.Format("AbnormalState{0}", i));
				// Missing children are skipped, so the list can hold fewer than three sprites and
				// later ones shift down.
				if(go == null) continue;
				var sprite = go.GetComponent<UISprite>();
				sprites.Add(sprite);
			}
		}

		/// <summary>
		/// 状態異常攻撃リストから表示を変更する
		/// </summary>
		/// <param name="abnomalStateAttacks">状態異常攻撃リスト</param>
		public void Setup(List<AbnormalStateID> abnomalStateAttacks)
		{
			if(abnomalStateAttacks == null)
			{
				headerSprite.gameObject.SetActive(false);
			}
			else
			{
				headerSprite.gameObject.SetActive(true);
			}

			// An empty list gives -1, so every sprite is hidden while the header stays shown. With
			// two IDs, sprites 0 and 1 show and the rest hide. IDs beyond the sprite count are not
			// shown.
			var maxFloorIndex = abnomalStateAttacks == null ? 0 : abnomalStateAttacks.Count - 1;
			for(int i = 0 ; i <= sprites.Count - 1 ; i++)
			{
				var sprite = sprites[i];
				if(abnomalStateAttacks == null)
				{
					sprite.gameObject.SetActive(false);
				}
				else
				{
					if(i <= maxFloorIndex)
					{
						sprite.gameObject.SetActive(true);
						var abnormalStateID = abnomalStateAttacks[i];
						var spriteName = string.Format("AbnormalStateIcon{0}", (int)abnormalStateID);
						sprite.spriteName = spriteName;
					}
					else
					{
						sprite.gameObject.SetActive(false);
					}
				}
			}
		}
	}
}
