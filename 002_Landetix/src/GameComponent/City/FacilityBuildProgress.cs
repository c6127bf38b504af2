/*
 * Drives a round build-timer widget: SetSize swaps the background and foreground sprites between a
 * small and a large set, and SetTime hands the span to the attached BuildTimeLabels.
 */
using TeldaRel;
using UnityEngine;
using System;
using Landetix.Dao.MasterData;
using Landetix.Model.City;

namespace Landetix.GameComponent.City
{
	public class FacilityBuildProgress : GameBehaviour
	{
        public enum Size
        {
            S,
            L,
        }

		[SerializeField]
		private UISprite background;
		[SerializeField]
		private UISprite foreground;
		[SerializeField]
		private BuildTimeLabels buildTime;
        
        /// <summary>
        /// Only the background is resized, to 92x92 or 146x146; the foreground keeps its size and
        /// only changes sprite name.
        /// </summary>
        public void SetSize(Size size)
        {
            switch (size)
            {
                case Size.S:
                    background.spriteName = "timer_s_base";
                    background.width = 92;
                    background.height = 92;
                    foreground.spriteName = "timer_s";
                    break;
                case Size.L:
                    background.spriteName = "timer_l_base";
                    background.width = 146;
                    background.height = 146;
                    foreground.spriteName = "timer_l";
                    break;
            }
        }


	    public void SetTime(TimeSpan span)
	    {
            buildTime.SetTime(span, true);
		}
	}
}
