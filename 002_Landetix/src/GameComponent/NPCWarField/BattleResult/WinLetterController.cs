/*
 * Animates the WIN lettering. StartAnimation resets the clips, waits waitTime, plays OugiRotation
 * to its end and then both letter clips until both stop; OffsetAnimation plays the WinOffset clip
 * on its own afterwards. Each step waits by polling isPlaying once per frame.
 */
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.BattleResult{
	//勝利演出の文字＆フラッシュコントローラー担当クラス
	
	public class WinLetterController : GameBehaviour
	{
	    [SerializeField] private GameObject Letter1;
	    [SerializeField] private GameObject Letter2;
	
	    [SerializeField] private GameObject Ougi;
		[SerializeField] private GameObject Offset;
	
	    [SerializeField] private float waitTime = 0.1f;
		
		
		
		//スタートアニメーション
		public IEnumerator StartAnimation()
		{
			//初期設定と同時に掛け軸回転
			Animation animLetter1 = Letter1.GetComponent<Animation>();
			Animation animLetter2 = Letter2.GetComponent<Animation>();
			Animation animOugi = Ougi.GetComponent<Animation>();
			Animation animOffset = Offset.GetComponent<Animation>();
			animOffset.Play("WinInit");
			animLetter1.Play("WinCharInit");
			animLetter2.Play("WinCharInit");
			animOugi.Play("OugiInit");
			
			// The Init clips are started together so every part is in its initial pose before the
			// rotation begins.
			yield return new WaitForSeconds(waitTime);		
			//下から軸を回転しながら出す
			animOugi.Play("OugiRotation");
			
			while(animOugi.isPlaying)
			{
				yield return 0;
			}
			
			//文字を表示
			animLetter1.Play("WinCharIn");
			animLetter2.Play("WinCharIn");
			while(animLetter1.isPlaying||animLetter2.isPlaying)
			{
				yield return 0;
			}
			yield return 0;
		}
		
		//オフセットーアニメーション
		public IEnumerator OffsetAnimation()
		{
			//軸の演出
			Animation animOffset = Offset.GetComponent<Animation>();
			animOffset.Play("WinOffset");
			while(animOffset.isPlaying)
			{
				yield return 0;
			}
			yield return 0;
		}
	}
}
