/*
 * Holds the skip state shared by the result panels: GoToNext turns the default state into SKIPPING
 * and keeps it there, while from any other state, as after SetEnd, it sets END.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult
{
	public class SkipController : GameBehaviour {

		private SkipState state;

		public void GoToNext()
		{
			if (state == default(SkipState))
			{
				state = SkipState.SKIPPING;
			}
			else if(state == SkipState.SKIPPING)
			{
				state = SkipState.SKIPPING;
			}
			else {
				state = SkipState.END;
			}

		}

		public void SetEnd()
		{
			state = SkipState.END;
		}


		public SkipState GetState()
		{
			return state;
		}

		public bool IsSkipping()
		{
			return state == SkipState.SKIPPING;
		}


	}
}
