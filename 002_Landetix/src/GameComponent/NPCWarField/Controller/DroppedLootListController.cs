/*
 * Shows, for each treasure grade, how many treasure loots the user side has dropped. Initialize
 * stores the war field model, and Setup reads it. Setup tallies the treasure loots by grade and
 * writes each count into the label under the child named Grade1, Grade2 and so on.
 */
using System.Collections.Generic;
using UnityEngine;
using TeldaRel.Localize;
using Landetix.GameComponent;
using Landetix.GameComponent.NPCWarField.Model;
using Landetix.Model.WarField.Loot;

namespace Landetix.GameComponent.NPCWarField.Controller
{
	/// <summary>
	/// ドロップ宝箱リストコントローラのクラスです。
	/// </summary>
	public class DroppedLootListController : GameBehaviour
	{

		[SerializeField]
		private Animation[] iconAnimations;
		private IWarField warField;
		
		/// <summary>
		/// グレード別のアイコンアニメーション。グレードでインデックスをアクセスできます。
		/// 添字 0 はダミーのオブジェクトになります。
		/// </summary>
		public Animation[] IconAnimations 
		{
			get
			{
				return this.iconAnimations;
			}
		}

		/// <summary>
		/// コントローラを初期化します。
		/// </summary>
		/// <param name="warField">戦場モデル</param>
		public void Initialize(IWarField warField)
		{
			this.warField = warField;
		}

		/// <summary>
		/// コントローラをセットアップします。
		/// </summary>
		public void Setup()
		{
			IPlayer player = warField.GetPlayerBySide(WarFieldSide.User);
			
			List<ILootModel> loots = player.GetDroppedLoots(LootType.GetLootType(typeof(TreasureLootModel)));
			// Example: dropped grades 1, 1 and 3 give the tally {1: 2, 3: 1}.
			Dictionary<int, int> droppedTreasureLootCountByGrade = new Dictionary<int, int>();
			loots.ForEach(loot =>
			{
				int grade = (int)loot.Grade;
				
				if (droppedTreasureLootCountByGrade.ContainsKey(grade) == false)
				{
					droppedTreasureLootCountByGrade.Add(grade, 0);
				}
				
				droppedTreasureLootCountByGrade[grade]++;
			});

			var gradeIndex = 1;
			// Walks Grade1, Grade2 and so on until no child has the next name, so adding a GradeN
			// child is enough to show another grade. With the tally above, the labels read 2, 0
			// and 1 through the localized quantity text.
			while (true)
			{
				// 指定した添字の要素が見つからなければループを抜ける。
				var t = this.transform.FindChild("Grade" + gradeIndex.ToString());
				if (t == null)
				{
					break;
				}
				
				var label = t.GetComponentInChildren<UILabel>();
				label.text = Text.Get("quantity", droppedTreasureLootCountByGrade.ContainsKey(gradeIndex) ? droppedTreasureLootCountByGrade[gradeIndex].ToString() : "0");
				gradeIndex++;
			}
		}
	}
}
