/*
 * Shows the three enemy units whose area matches the current area of the current battle's
 * attacking unit. Start finds the WarFieldController from the parent upward and calls UpdateView
 * once. UpdateView filters the war field's enemy unit master entries to that area and sorts them
 * by UnitID. It then fills thumbnail, abnormal status icons and total effective life for the first
 * three, and takes the boss label from the third.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Character.Controller;
using Landetix.GameComponent.Common;
using TeldaRel.Transaction;
using Landetix.Model.WarField;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.NPCWarField.Controller {
	// 敵情報
	public class NPCBattleEnemyController : GameBehaviour {
		[SerializeField]
		private ListEnemyCharacterController firstCharacterController, secondCharacterController, thirdCharacterController;

		[SerializeField]
		private List<UISprite> firstEnemyAbnormalStatusIcons, secondEnemyAbnormalStatusIcons, thirdEnemyAbnormalStatusIcons;

		[SerializeField]
		private UILabel firstEnemySumOfLife, secondEnemySumOfLife, thirdEnemySumOfLife, enemyUnitBossName;

		/// <summary>
		/// Found in Start from the parent upward; UpdateView reads the war field and current battle
		/// through it.
		/// </summary>
		private WarFieldController warFieldController;

		// Public メソッド
		public void UpdateView() {
			// 軍全体描画
			var warFieldEnemyUnitMaster = (WarFieldEnemyUnitMaster)HeapManager.Get( typeof( WarFieldEnemyUnitMaster ).ToString() );

			var enemyUnitEntries = warFieldEnemyUnitMaster.FindAllByWarFieldID( warFieldController.WarField.ID );

			// At least three entries must remain after this filter, since indexes 0 to 2 are read
			// below.
			var enemyUnitEntries_NowBattleAreaEntries = enemyUnitEntries.FindAll( instance => instance.WarFieldAreaID == warFieldController.WarField.CurrentBattle.AttackingUnit.CurrentArea.ID );

			// Sorts by ascending UnitID: IDs 12, 10, 11 become 10, 11, 12, so the third slot and
			// the boss name come from ID 12.
			enemyUnitEntries_NowBattleAreaEntries.Sort( ( x, y ) => (int)( x.UnitID - y.UnitID ) );


			var firstEnemyUnit = new EnemyUnit(enemyUnitEntries_NowBattleAreaEntries[ 0 ], false);
			var secondEnemyUnit = new EnemyUnit(enemyUnitEntries_NowBattleAreaEntries[ 1 ], false);
			var thirdEnemyUnit = new EnemyUnit(enemyUnitEntries_NowBattleAreaEntries[ 2 ], false);

			UpdateEnemyCharacteThumbnail( firstCharacterController, firstEnemyUnit );
			UpdateEnemyCharacteThumbnail( secondCharacterController, secondEnemyUnit );
			UpdateEnemyCharacteThumbnail( thirdCharacterController, thirdEnemyUnit);

			UpdateEnemyAbnormalStatusIcon( firstEnemyAbnormalStatusIcons, firstEnemyUnit );
			UpdateEnemyAbnormalStatusIcon( secondEnemyAbnormalStatusIcons, secondEnemyUnit );
			UpdateEnemyAbnormalStatusIcon( thirdEnemyAbnormalStatusIcons, thirdEnemyUnit );

			firstEnemySumOfLife.text = firstEnemyUnit.TotalEffectiveLife.ToString();
			secondEnemySumOfLife.text = secondEnemyUnit.TotalEffectiveLife.ToString();
			thirdEnemySumOfLife.text = thirdEnemyUnit.TotalEffectiveLife.ToString();


			enemyUnitBossName.text = thirdEnemyUnit.MainCharacter.Name + "軍" ;
		}

		// Private メソッド
		void Start() {
			Initialize();
		}

		private void Initialize() {
			// Placeholder text, replaced at once by the boss name UpdateView writes.
			enemyUnitBossName.text = "敵軍大将名";

			// The search starts at the parent, so a WarFieldController on this object itself is
			// not used.
			warFieldController=transform.parent.GetComponentInParent<WarFieldController>();

			UpdateView();
		}

		private void UpdateEnemyCharacteThumbnail( ListEnemyCharacterController characterController, EnemyUnit enemyUnit ) {
			// Loading runs as a coroutine, so thumbnails can appear after the labels are set.
			StartCoroutine(characterController.GetInitializer(CachedResourceManager.Instance.ResourceCache,enemyUnit.MainCharacter));
		}

		private void UpdateEnemyAbnormalStatusIcon( List<UISprite> enemyAbnormalStatusIcons, EnemyUnit enemyUnit ) {
			// Clears every icon first, so slots beyond the unit's attack count stay empty.
			enemyAbnormalStatusIcons.ForEach( ( UISprite sprite ) => { sprite.spriteName = string.Empty; } );

			var abnormalStateAttacks = enemyUnit.AbnomalStateAttacks;
			if(abnormalStateAttacks.Count == 0) {
				return;
			}

			// 上限3行
			if(abnormalStateAttacks.Count > 0) {
				// At most three states are shown; the sprite name pads the state ID to two digits,
				// so 5 gives status_icon05 and 12 gives status_icon12.
				var attackHopperAbnormalStateID = (int)abnormalStateAttacks[ 0 ];
				enemyAbnormalStatusIcons[ 0 ].spriteName = "status_icon" + attackHopperAbnormalStateID.ToString().PadLeft( 2, '0' );
			}

			if(abnormalStateAttacks.Count > 1) {
				var attackHopperAbnormalStateID = (int)abnormalStateAttacks[ 1 ];
				enemyAbnormalStatusIcons[ 1 ].spriteName = "status_icon" + attackHopperAbnormalStateID.ToString().PadLeft( 2, '0' );
			}

			if(abnormalStateAttacks.Count > 2) {
				var attackHopperAbnormalStateID = (int)abnormalStateAttacks[ 2 ];
				enemyAbnormalStatusIcons[ 2 ].spriteName = "status_icon" + attackHopperAbnormalStateID.ToString().PadLeft( 2, '0' );
			}
		}
	}
}
