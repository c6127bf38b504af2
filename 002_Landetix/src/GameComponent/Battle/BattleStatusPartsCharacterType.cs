/*
 * Shows a battle character's type through a CharacterTypeController and tints the type sprite and
 * name label. Initialize builds a view model from the character's type, or sets null when the
 * character or its type is missing, then calls ResetColorRGB(0).
 */
using Landetix.GameComponent.Character.Controller;
using Landetix.Model.Battle;
using Landetix.Model.Character.CharacterType;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    public class BattleStatusPartsCharacterType : BattleStatusFramePartsBase
    {
        [SerializeField]
        CharacterTypeController characterTypeController;

        [SerializeField]
        UISprite characterTypeSprite;

        [SerializeField]
        UILabel characterTypeNameLabel;

        protected override void ColorSetToWidgetsRGB (Color setColorRGB)
        {
            BattleStatusFramePartsBase.SetWidgetColorRGB (characterTypeSprite, setColorRGB);
            // The label receives twice the color, so 0.5 gray becomes 1.
            BattleStatusFramePartsBase.SetWidgetColorRGB (characterTypeNameLabel, setColorRGB * 2);
        }

        public void Initialize(IBattleChara chara)
        {
            characterTypeController.ViewModel = chara != null && chara.CharacterType != null ?
                new CharacterTypeViewModel(chara.CharacterType) : null;
           ResetColorRGB(0);
       }
    }
}
