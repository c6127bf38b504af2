/*
 * Sets the bonus point label text and starts the bonus effect. StartAnimation plays a drum sound
 * and hands the optional callback to the serialized transition. That transition's Show plays the
 * panel-in clip and calls the callback once the clip ends, or calls nothing if the callback is
 * null. Initialize only writes the label and does not depend on StartAnimation.
 */
using System;
using TeldaRel;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.ChallengeWarField.Controller.Result
{
	/// <summary>
	/// リザルト画面ボーナス演出管理コントローラ
	/// </summary>
	public class ChallengeWarFieldResultBonusController : GameBehaviour
	{
		#region -Field
		[SerializeField]
		private ChallengeWarFieldResultBonusTransition transition;
		[SerializeField]
		private UILabel pointLabel;
		#endregion
		
		#region -Coroutine
		#endregion
		
		#region -Method

		#region [MonoBehaviour] Event function
		#endregion

		#region public method
		// 初期化
		public void Initialize(string text)
		{
			this.pointLabel.text = text;
		}

		// ボーナス演出ステート開始
		public void StartAnimation(Action callback = null)
		{
			DeALAudio.Instance.Play("Common3DSE", "Drum1");
			this.transition.Show(callback);
		}
		#endregion
		#region private method
		#endregion

		#endregion
	}
}
