/*
 * Shows how many treasure loots the user player has dropped, grouped by grade. Initialize must
 * supply the war field before Setup runs. Setup counts the loots by grade, then walks child
 * objects named Grade1, Grade2 and so on until one is missing, and writes each grade's count into
 * that child's label.
 */
using System.Collections.Generic;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.WarField.Loot;
using UnityEngine;
namespace Landetix.GameComponent.WarField.Controller
{
    public class DroppedLootListController : GameBehaviour
    {
        [SerializeField] private Animation[] iconAnimations;
        public Animation[] IconAnimations { get { return iconAnimations; } }

        private IWarField warField;

        public void Initialize(IWarField warField)
        {
            this.warField = warField;
        }

        public void Setup()
        {
            var player = warField.GetPlayerBySide(Side.User);
            var droppedTreasureLoots = player.GetDroppedLoots(LootType.GetLootType(typeof (TreasureLootModel)));
            var droppedTreasureLootCountByGrade = new Dictionary<int, int>();
            droppedTreasureLoots.ForEach(loot =>
            {
                var key = (int) loot.Grade;
                if (!droppedTreasureLootCountByGrade.ContainsKey(key))
                {
                    droppedTreasureLootCountByGrade.Add(key, 0);
                }
                droppedTreasureLootCountByGrade[key]++;
            });

            // For example, dropped grades 1, 1 and 3 give counts {1: 2, 3: 1}, so Grade1 shows 2,
            // Grade2 shows 0 and Grade3 shows 1; counts for grades with no matching child are not
            // shown.
            for (var gradeIndex = 1;;gradeIndex++)
            {
                var gradeTransform = transform.FindChild("Grade" + gradeIndex);
                if (gradeTransform == null) break;

                var quantityLabel = gradeTransform.GetComponentInChildren<UILabel>();
                quantityLabel.text = TeldaRel.Localize.Text.Get("quantity",
                    droppedTreasureLootCountByGrade.ContainsKey(gradeIndex)
                        ? droppedTreasureLootCountByGrade[gradeIndex].ToString()
                        : "0");
            }
        }
    }
}
