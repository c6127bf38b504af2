/*
 * Holds per-clan base and luster colours for bright and dark backgrounds, set as inspector arrays.
 * GetColor picks the array for the situation, indexes it by clan ID and returns the base or luster
 * colour; the Default situation always gives white.
 */
using System;
using UnityEngine;
using Landetix.Library;
using Landetix.Library.Resource;
using TeldaRel;
using Landetix.Model.Character;


namespace Landetix.GameComponent.Common.UI
{
    public class ClanMarkColor : Landetix.GameBehaviour
    {
        public enum Situation
        {
            Bright = 0,
            Dark = 1,
            Default = 2
        }

        public enum Type
        {
            Base = 0,
            Luster = 1
        }

        [Serializable]
        public class ColorSetting
        {
            /// <summary>
            /// Name is not read by GetColor.
            /// </summary>
            public string Name;
            public Color BaseColor;
            public Color LusterColor;
        }

        [SerializeField]
        private ColorSetting[] brightColorSettings;

        [SerializeField]
        private ColorSetting[] darkColorSettings;

        public Color GetColor(uint clanID, Situation situation, Type colorType)
        {
            // Magenta is returned only for a situation value outside the three named ones.
            Color c = Color.magenta;
            switch (situation)
            {
                
                case Situation.Bright:
                case Situation.Dark:
                    // Clan IDs are 1-based. An ID above the array length falls back to white
                    // (bright) or black (dark). An ID of 0 falls back the same way.
                    if(situation == Situation.Bright && (clanID == 0 || clanID > this.brightColorSettings.Length))
                    {
                        // Not found
                        c = Color.white;
                    }   
                    else if(situation == Situation.Dark && (clanID == 0 || clanID > this.darkColorSettings.Length))
                    {
                        // Not found
                        c = Color.black;
                    }
                    else
                    {
                        // Example: clan ID 3 in Bright reads brightColorSettings[2]; the checks
                        // above keep the index in range.
                        ColorSetting clanSettings = (situation == Situation.Bright) ? this.brightColorSettings[clanID - 1] : this.darkColorSettings[clanID - 1];
                        // Any colorType other than Base returns the luster colour.
                        c = (colorType == Type.Base) ? clanSettings.BaseColor : clanSettings.LusterColor;
                    }

                    break;
                
                case Situation.Default:
                    c = UnityEngine.Color.white;
                    break;
            }

            return c;
        }
    }
}
