/*
 * Shows a battle character's name in a label that narrows to fit the text, and colors the label's
 * outline and background by frame type. SetCharaName sets the text through SetNameLabel. It then
 * looks up the NameColorSetting whose type matches BattleStatusPartsFrame.GetFrameType for that
 * character and applies its outline and gradient colors.
 */
using System;
using System.Collections.Generic;
using Landetix.GameComponent.Character.Controller;
using Landetix.Model.Battle;
using Landetix.Model.Character.CharacterType;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
    public class BattleStatusPartsCharaName : BattleStatusFramePartsBase
    {
        [SerializeField]
        UILabel charaName;

        [SerializeField]
        UISprite charaNameBG;

        /// <summary>
        /// One entry per frame type. Find returns the first matching entry, so later duplicates are
        /// ignored.
        /// </summary>
        [Serializable]
        class NameColorSetting {
            public BattleStatusPartsFrame.FrameType type;

            public Color nameOutlineColor = Color.black;

            public Color nameBGColorTop = Color.black;

            public Color nameBGColorBottom = Color.black;
        }

        [SerializeField]
        List<NameColorSetting> nameColorSetting = new List<NameColorSetting>();

        public void SetCharaName(IBattleChara chara)
        {
            if (chara == null) {
                return;
            }

            SetNameLabel(chara.GetName());

            // An empty list leaves the outline and background colors unchanged. A list without the
            // character's type logs an error and also leaves them unchanged.
            if (nameColorSetting.Count > 0) {
                var type = BattleStatusPartsFrame.GetFrameType(chara);
                var settings = nameColorSetting.Find(x => x.type == type);
                if (settings == null) {
                    Debug.LogError(string.Format("failed to find NameColorSetting of type [{0}]", type));
                }
                else {
                    // The outline color is applied together with the Outline effect style. The
                    // background then gets the bottom, top, top and bottom colors in that argument
                    // order.
                    charaName.effectColor = settings.nameOutlineColor;
                    charaName.effectStyle = UILabel.Effect.Outline;

                    // NameBG(UISprite) もデフォルトのNORMAL/GOLDではない場合は専用のカラーで着色 
                    UtilFunc.SetWidgetColorRGBInBattleUIShaderOnBlackGradation(
                        charaNameBG, settings.nameBGColorBottom, settings.nameBGColorTop, settings.nameBGColorTop, settings.nameBGColorBottom);
                }
            }
        }

        [SerializeField]
        int MaxWidth = 120;

        /// <summary>
        /// Lays the text out at MaxWidth with ShrinkContent, then narrows the label to the printed
        /// width capped at MaxWidth. A name that prints 85 wide gets width 85; one that prints 150
        /// wide gets 120.
        /// </summary>
        void SetNameLabel(string name)
        {
            charaName.width = MaxWidth;
            charaName.overflowMethod = UILabel.Overflow.ShrinkContent;
            charaName.text = name;

            // Loads this label's font settings into NGUIText so that CalculatePrintedSize measures
            // with them.
            charaName.UpdateNGUIText();

            Vector2 size = NGUIText.CalculatePrintedSize(name);
            int textWidth = (int)Mathf.Min(size.x, MaxWidth);

            charaName.width = textWidth;
        }

        /// <summary>
        /// Empty on purpose: the name label and background take no tint from the base color.
        /// </summary>
        protected override void ColorSetToWidgetsRGB(Color setColorRGB)
        {
        }
    }
}
