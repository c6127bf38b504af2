/*
 * Displays one evaluation task's outcome: Awake hides all four sprites, then ToSuccess or ToFail
 * shows a stamp sprite named clear or not with the matching text sprite.
 */
using UnityEngine;

namespace Landetix.GameComponent.WarFieldResult
{
	public class EvalTaskController : GameBehaviour 
	{
		[SerializeField] UISprite backSprite = null;
		[SerializeField] UISprite stampSprite = null;
		
		[SerializeField] UISprite text1Sprite = null;
		[SerializeField] UISprite text2Sprite = null;
		
		void Awake()
		{
			backSprite.gameObject.SetActive(false);
			stampSprite.gameObject.SetActive(false);
			text1Sprite.gameObject.SetActive(false);
			text2Sprite.gameObject.SetActive(false);
			
		}
				
		/// <summary>
		/// Shows the back sprite and text1; without bSkip the stamp starts at alpha 0.2 and plays
		/// the Stamp clip, with bSkip it appears at full alpha.
		/// </summary>
		public void ToSuccess(bool bSkip=false)
		{
			if(!bSkip)
			{
				backSprite.gameObject.SetActive(true);
				text1Sprite.gameObject.SetActive(true);
				
				stampSprite.spriteName = "clear";
				stampSprite.alpha = 0.2f;
				stampSprite.gameObject.SetActive(true);
				stampSprite.gameObject.GetComponent<Animation>().Play("Stamp");
			}
			else
			{
				backSprite.gameObject.SetActive(true);
				text1Sprite.gameObject.SetActive(true);
				
				stampSprite.spriteName = "clear";
				stampSprite.alpha = 1.0f;
				stampSprite.gameObject.SetActive(true);
			}
		}
		
		/// <summary>
		/// Hides the back sprite and shows text2; neither method hides the other's text sprite, so
		/// calling both leaves text1 and text2 visible together.
		/// </summary>
		public void ToFail(bool bSkip=false)
		{
			if(!bSkip)
			{
				backSprite.gameObject.SetActive(false);
				text2Sprite.gameObject.SetActive(true);
				
				stampSprite.spriteName = "not";
				stampSprite.gameObject.SetActive(true);
				stampSprite.alpha = 0.2f;
				stampSprite.gameObject.GetComponent<Animation>().Play("Stamp");

			}
			else
			{
				backSprite.gameObject.SetActive(false);
				text2Sprite.gameObject.SetActive(true);
				
				stampSprite.spriteName = "not";
				stampSprite.gameObject.SetActive(true);
				stampSprite.alpha = 1.0f;
			}
		}
	}
}
