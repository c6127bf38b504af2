/*
 * Writes up to one theme per condition label, matching them by list index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.ChallengeWarField.Model;

namespace Landetix.GameComponent.ChallengeWarField.Controller
{
    public class ChallengeWarFieldEnterConditionController : GameBehaviour
    {
        [SerializeField]
        private List<UILabel> conditionLabels;

        public void Initialize(IList<string> themes) {
            UpdateEnterCondition(themes);
        }
        public void UpdateEnterCondition(IList<string> themes) {
            int index = 0;
            this.conditionLabels.ForEach(label => {
                // A label with no theme at its index, or a null theme, is cleared; with 3 labels
                // and 2 themes the third is empty. Themes past the last label are ignored.
                if (themes.Count > index && themes[index] != null) {
                    label.text = themes[index];
                } else {
                    label.text = string.Empty;
                }
                index++;
            });
        }
    }
}
