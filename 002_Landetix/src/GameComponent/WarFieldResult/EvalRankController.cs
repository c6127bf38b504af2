/*
 * Shows one rank letter, S, A, B or C, on a sprite that stays hidden from Start until a Show
 * method is called.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult
{
	public class EvalRankController : GameBehaviour 
	{
		[SerializeField] UISprite rankSprite = null;
		
		void Start()
		{
			rankSprite.gameObject.SetActive(false);
		}

		public void ShowS(bool bSkip=false)
		{
			ShowSprite("S", bSkip);
		}
		
		public void ShowA(bool bSkip=false)
		{
			ShowSprite("A", bSkip);
		}
		
		public void ShowB(bool bSkip=false)
		{
			ShowSprite("B", bSkip);
		}
		
		public void ShowC(bool bSkip=false)
		{
			ShowSprite("C", bSkip);
		}
		
		/// <summary>
		/// The animated path starts the sprite at alpha 0.1 and plays the Rank clip; the skip path
		/// sets alpha 1.0 with no clip.
		/// </summary>
		private void ShowSprite(string s, bool bSkip)
		{
			if(!bSkip)
			{
				rankSprite.gameObject.SetActive(true);
				rankSprite.alpha = 0.1f;
				rankSprite.spriteName = s;
				rankSprite.GetComponent<Animation>().Play("Rank");
			}
			else
			{
				rankSprite.gameObject.SetActive(true);
				rankSprite.alpha = 1.0f;
				rankSprite.spriteName = s;
			}
		}
	}
}
