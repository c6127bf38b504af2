/*
 * Fills one row of a facility detail view: a name label, a value label built from one or two
 * numbers, and an optional unit-type icon. SetParameter picks the value layout by EDisplayType.
 * Plain types show the single nonzero value or a pair through the x_arrow_y text entry, Increase
 * and Decrease types show the pair, and Addition types add a "(+n)" difference. Inspector colors
 * are turned into NGUI color tags and put into the text so the second value is shown in the
 * highlight or decrease color.
 */
using UnityEngine;
using TeldaRel.Localize;
using Landetix.GameComponent.Common;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// 施設詳細パラメーター.
    /// </summary>
    public class FacilityDetailParameter : GameBehaviour
    {
        /// <summary>
        /// 表示タイプ.
        /// </summary>
        public enum EDisplayType
        {
            /// <summary>
            /// integer.
            /// </summary>
            Integer,
            
            /// <summary>
            /// 整数加算.
            /// </summary>
            IntegerAddition,

            /// <summary>
            /// パーセント.
            /// </summary>
            Percent,

            /// <summary>
            /// 増加.
            /// </summary>
            IncreaseInteger,

            /// <summary>
            /// 増加整数加算.
            /// </summary>
            IncreaseIntegerAddition,

            /// <summary>
            /// 増加割合.
            /// </summary>
            IncreasePercent,

            /// <summary>
            /// 減少.
            /// </summary>
            DecreaseInteger,
            
            /// <summary>
            /// 減少整数加算.
            /// </summary>
            DecreaseIntegerAddition,

            /// <summary>
            /// 減少割合.
            /// </summary>
            DecreasePercent,
        }

        /// <summary>
        /// 単位タイプ 
        /// </summary>
        public enum EUnitType
        {
            /// <summary>
            /// 弓.
            /// </summary>
            Bow,

            /// <summary>
            /// 銃.
            /// </summary>
            Gun,

            /// <summary>
            /// 馬.
            /// </summary>
            Horse,

            /// <summary>
            /// 槍.
            /// </summary>
            Spear,
        }

        /// <summary>
        /// 名前ラベル.
        /// </summary>
        [SerializeField]
        private UILabel nameLabel;

        /// <summary>
        /// 値ラベル.
        /// </summary>
        [SerializeField]
        private UILabel valueLabel;

        /// <summary>
        /// ユニットタイプアイコンのルート.
        /// </summary>
        [SerializeField]
        private GameObject unitTypeIconRoot;

        /// <summary>
        /// ユニットタイプアイコンスプライト.
        /// </summary>
        [SerializeField]
        private UISprite unitTypeSprite;

        /// <summary>
        /// 通常時カラー.
        /// </summary>
        [SerializeField]
        private Color regularColor;

        /// <summary>
        /// ハイライトカラー.
        /// </summary>
        [SerializeField]
        private Color hightlightColor;

        /// <summary>
        /// 減少時カラー.
        /// </summary>
        [SerializeField]
        private Color decreaseColor;
        
        /// <summary>
        /// 弓スプライト名.
        /// </summary>
        private readonly string bowSpriteName = "icon_bow_s";
        
        /// <summary>
        /// Gunスプライト名.
        /// </summary>
        private readonly string gunSpriteName = "icon_gun_s";
        
        /// <summary>
        /// Horseスプライト名.
        /// </summary>
        private readonly string horseSpriteName = "icon_horse_s";
        
        /// <summary>
        /// 槍スプライト名.
        /// </summary>
        private readonly string spearSpriteName = "icon_spear_s";

        /// <summary>
        /// パラメータをセットする。
        /// </summary>
        /// <param name="type">数値の表示タイプ.</param>
        /// <param name="name">パラメータの名前.</param>
        /// <param name="value1">値1.</param>
        /// <param name="value2">値2.</param>
        /// <param name="unitType">ユニットタイプ.</param>
        public void SetParameter(EDisplayType type, string name, float value1, float value2, EUnitType? unitType)
        {
            // The value label is cleared first, so a call where both values are zero leaves it
            // empty.
            nameLabel.text = name;
            valueLabel.text = string.Empty;

            // Each inspector color becomes an NGUI color tag in square brackets. Text after a tag
            // takes that color, and the regular tag switches back after a highlighted "(+n)" part.
            string color = string.Format("[{0}]", NGUIText.EncodeColor(regularColor));
            string highlightColor = string.Format("[{0}]", NGUIText.EncodeColor(hightlightColor));
            string decreaseColor = string.Format("[{0}]", NGUIText.EncodeColor(this.decreaseColor));

            // When both values are zero the method returns here and skips the unit-type handling,
            // so the icon root and sprite keep whatever state they already had.
            if (value1 == 0f && value2 == 0f)
            {
                return;
            }

            switch (type)
            {
                // When one value is zero, only the other value is shown. For example, value1 =
                // 12.5 and value2 = 0 gives "+" followed by the percent_num text for "12.5". With
                // both values nonzero, value2 is shown highlighted after value1 through x_arrow_y.
                // The "0.0" format gives one decimal place.
                case EDisplayType.Percent:
                    if (value2 == 0f)
                    {
                        valueLabel.text = "+" + Text.Get("percent_num", value1.ToString("0.0"));
                    }
                    else if (value1 == 0f)
                    {
                            valueLabel.text = "+" + Text.Get("percent_num", value2.ToString("0.0"));
                    }
                    else
                    {

                        valueLabel.text = Text.Get("x_arrow_y", 
                                                   "+" + Text.Get("percent_num", value1.ToString("0.0")),
                                                   highlightColor + "+" + Text.Get("percent_num", value2.ToString("0.0")));
                    }
                    break;
                    
                // Increase and Decrease percent show both values even when one is zero and keep
                // the leading "+" on both. They differ only in whether the second value takes the
                // highlight color or the decrease color.
                case EDisplayType.IncreasePercent:
                    valueLabel.text = Text.Get("x_arrow_y", 
                                               "+" + Text.Get("percent_num", value1.ToString("0.0")),
                                               highlightColor + "+" + Text.Get("percent_num", value2.ToString("0.0")));
                    break;
                    
                case EDisplayType.DecreasePercent:
                    valueLabel.text = Text.Get("x_arrow_y", 
                                               "+" + Text.Get("percent_num", value1.ToString("0.0")),
                                               decreaseColor + "+" + Text.Get("percent_num", value2.ToString("0.0")));
                    break;
                    
                // Integer follows the same zero rules as Percent but prints the floats with their
                // default ToString, so fractions are not rounded.
                case EDisplayType.Integer:
                    
                    if (value2 == 0f)
                    {
                        valueLabel.text = value1.ToString();
                    }
                    else if (value1 == 0)
                    {
                        valueLabel.text = value2.ToString();
                    }
                    else
                    {
                        valueLabel.text = Text.Get("x_arrow_y", 
                                                   value1,
                                                   highlightColor + value2);
                    }
                    break;
                // Increase and Decrease integer show both values through x_arrow_y, with the
                // second value in the highlight color or the decrease color.
                case EDisplayType.IncreaseInteger:
                    valueLabel.text = Text.Get("x_arrow_y", 
                                               value1,
                                               highlightColor + value2);
                    break;
                case EDisplayType.DecreaseInteger:
                    valueLabel.text = Text.Get("x_arrow_y", 
                                               value1,
                                               decreaseColor + value2);
                    break;
                    
                // The second value is shown as a highlighted bonus and then the regular color is
                // restored. For example, 10 and 3 give "10", the highlight tag, "(+3)" and the
                // regular tag.
                case EDisplayType.IntegerAddition:
                    valueLabel.text = string.Format("{0}{1}({2}){3}", value1.ToString(),
                                                    highlightColor, "+" + value2.ToString(), color);
                    break;
                    
                case EDisplayType.IncreaseIntegerAddition:
                    // The bonus is the rise from value1 to value2, clamped at zero. For example,
                    // 10 to 15 gives add1 = 5 and a second part of "15(+5)", while 15 to 10 would
                    // give "(+0)".
                    float add1 = Mathf.Max(0, value2 - value1);
                    string string1 = value1.ToString();
                    string string2 = string.Format("{0}{1}({2}){3}", value2.ToString(),
                                                   highlightColor, "+" + add1.ToString(), color);
                    valueLabel.text = Text.Get("x_arrow_y", string1, highlightColor + string2);
                    break;
                    
                case EDisplayType.DecreaseIntegerAddition:
                    // Here the difference runs the other way and is attached to the first value.
                    // For example, value1 = 15 and value2 = 10 give add2 = 5, so the first part
                    // reads "15(+5)" and the second part "10" takes the decrease color.
                    float add2 = Mathf.Max(0, value1 - value2);
                    string string3 = string.Format("{0}{1}({2}){3}", value1.ToString(),
                                                   highlightColor, "+" + add2.ToString(), color);
                    string string4 = value2.ToString();
                    valueLabel.text = Text.Get("x_arrow_y", string3, decreaseColor + string4);

                    break;
                    
                default:
                    // An unhandled display type logs a warning and leaves the value label empty,
                    // but the unit-type icon is still handled below.
                    Debug.LogWarning(string.Format("invalid EDisplayType=[{0}]", type));
                    break;
            }

            // A non-null unit type selects one of the four sprite names, and this branch does not
            // change the icon root's active state. A null unit type hides the icon root.
            if (unitType != null)
            {
                if (unitType != null)
                {
                    switch (unitType.Value)
                    {
                        case EUnitType.Bow:
                            unitTypeSprite.spriteName = bowSpriteName;
                            break;
                        case EUnitType.Gun:
                            unitTypeSprite.spriteName = gunSpriteName;
                            break;
                        case EUnitType.Horse:
                            unitTypeSprite.spriteName = horseSpriteName;
                            break;
                        case EUnitType.Spear:
                            unitTypeSprite.spriteName = spearSpriteName;
                            break;
                    }
                }
            }
            else
            {
                unitTypeIconRoot.SetActive(false);
            }
        }
    }
}
