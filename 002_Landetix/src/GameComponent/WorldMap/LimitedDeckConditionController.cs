/*
 * Shows the limited war field's theme texts in a fixed set of labels. Initialize stores the view
 * model and fills the labels right away, and SetVisibility shows or hides the whole object.
 */
using System.Collections.Generic;
using System.Linq;
using Landetix.Library;
using Landetix.Model.WorldMap;
using UnityEngine;

namespace Landetix.GameComponent.WorldMap
{
  public class LimitedDeckConditionController : GameBehaviour
  {
    [SerializeField]
    private List<UILabel> labelList = new List<UILabel>();

    public void Initialize(DeckSelectionViewModel deckSelectionViewModel)
    {
      this.deckSelectionViewModel = deckSelectionViewModel;
      this.UpdateCondition();
    }

    private DeckSelectionViewModel deckSelectionViewModel;
    private void UpdateCondition()
    {
      // Requires LimitedWarFieldThemeModel to be set, even when there are no labels to fill.
      var textList = this.deckSelectionViewModel.LimitedWarFieldThemeModel.GetThemes().ToList();
      if(this.labelList.IsNullOrEmpty())
      {
        return;
      }
      int count = 0;
      this.labelList.ForEach(
        (UILabel label) =>
        {
          // Theme texts fill the labels in order. Extra texts are never shown, and
          // labels without a matching text are left empty.
          label.text = count < textList.Count ? textList[count] : string.Empty;
          count++;
        });
    }

    /// <summary>
    /// Calling it without an argument hides the object.
    /// </summary>
    public void SetVisibility(bool activeSelf = false)
    {
      NGUITools.SetActive(this.gameObject,activeSelf);
    }
  }
}
