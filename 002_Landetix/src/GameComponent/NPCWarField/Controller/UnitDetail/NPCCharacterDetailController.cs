/*
 * Fills the unit detail panel for an NPC battle. It shows the main character's icon, name, clan
 * and the unit's total max life, an icon for each other character, and the merged ailment attacks
 * of those other characters. Initialize must come first; it sets up every icon with the defeated
 * indication on and hides the sub icons.
 */
using System.Collections.Generic;

using UnityEngine;

using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.NPCWarField.Controller.UnitDetail
{
	/// <summary>
	/// 部隊詳細で表示するコンポーネントを制御するクラス
	/// NPCBattleでのみ使用する
	/// </summary>
	public class NPCCharacterDetailController : GameBehaviour
	{
		[SerializeField]
		CharacterIconController characterIconController = null;

		[SerializeField]
		UILabel characterNameLabel = null;

		[SerializeField]
		ClanController clanController = null;

		[SerializeField]
		AbnormalStateAttackSetController abnormalStateAttackSetController = null;

		[SerializeField]
		UILabel lifeLabel = null;

		[SerializeField]
		List<CharacterIconController> subCharacterIconControllerList = null;
		
		[SerializeField]
		List<GameObject> rankGameObjectList = new List<GameObject>();

		[SerializeField]
		UISprite baseSprite = null;

		/// <summary>
		/// 初期化を行う
		/// </summary>
		/// <param name="warFieldController">戦場コントローラ</param>
		public void Initialize(WarFieldController warFieldController)
		{
			characterIconController.Initialize(warFieldController, true);

			// サブコントローラの初期化
			subCharacterIconControllerList.ForEach(iconController =>
				{
					iconController.Initialize(warFieldController, true);
					iconController.gameObject.SetActive(false);
				});
		}

		/// <summary>
		/// 部隊情報から表示を変更する
		/// </summary>
		/// <param name="unit">部隊</param>
		public void Setup(IUnit unit, uint side,uint order)
		{
			if (unit == null)
			{
				gameObject.SetActive(false);
				return;
			}
			gameObject.SetActive(true);
			// The side number goes into the sprite name unchanged, unlike ClanController, which
			// folds it to 1 or 2.
			baseSprite.spriteName = string.Format("UnitCharacterDetailBase{0}", side);

			characterNameLabel.text = unit.MainCharacter.Name;
			lifeLabel.text = unit.TotalMaxLife().ToString();

			characterIconController.Setup(unit.MainCharacter);
			clanController.Setup(unit.MainCharacter.Clan, side);
			// order is 1-based: order 1 activates the first rank object, so it must be at least 1
			// and no larger than the list.
			rankGameObjectList[(int)order-1].SetActive(true);

			// Collected from the sub characters only, without duplicates, in first-seen order; the
			// main character's ailment attacks are not included.
			var abnormalStateIDList = new List<AbnormalStateID>();

			// 状態異常一覧表示
			int index=0;
			for (var i = 0; i < unit.Characters.Count; i++)
			{
				ICharacter targetCharacter = null;
				
				if (i < unit.Characters.Count)
				{
					targetCharacter = unit.Characters[i];
				}

				if(targetCharacter==unit.MainCharacter)
				{
					continue;
				}
				var characterAbnormalStateIDLists = targetCharacter.AbnormalStateAttacks;

				characterAbnormalStateIDLists.ForEach(id =>
							{
								if (!abnormalStateIDList.Contains(id))
								{
									abnormalStateIDList.Add(id);
								}
							});

				if (targetCharacter != null)
				{
					// Sub icons are filled in order, skipping the main character, so there must be
					// at least as many sub icons as there are other characters.
					subCharacterIconControllerList[index].gameObject.SetActive(true);
					subCharacterIconControllerList[index].Setup(targetCharacter);
					index++;
				}
			}

			abnormalStateAttackSetController.Setup(abnormalStateIDList);			
		}
	}
}
