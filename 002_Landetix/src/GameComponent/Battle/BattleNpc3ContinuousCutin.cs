/*
 * Plays the NPC three-hit cut-in. Play picks the serialized Param whose progressIndex matches and
 * writes its numbers into the four text and outline labels, using that Param's gradient colors. It
 * then runs the Animation with the helper-appearance sound and calls back once the Animation ends.
 * The last applied index is cached, so repeated plays at the same progress skip relabeling.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// バトルの途中にNPC3連撃カットインを再生するコンポーネント
	/// </summary>
	public class BattleNpc3ContinuousCutin : GameBehaviour
	{
		private const int FontCount = 4;

		[Serializable]
		class Param
		{
			/// <summary>
			/// Key matched against the progressIndex passed to Play; when entries share a key, the
			/// first one in the array wins.
			/// </summary>
			public int progressIndex = 2;
			public int[] textFontIndexes = new int[FontCount]; // 0 <= < 16
			public Color UpperFontColor = Color.white;
			public Color LowerFontColor = Color.black;
		}

		[SerializeField]
		private Animation __cachedAnimation;

		[SerializeField]
		private Param[] paramsByProgressIndex = new Param[0];

		/// <summary>
		/// Both label arrays need at least FontCount entries, because indexes 0 to 3 are used
		/// alongside textFontIndexes.
		/// </summary>
		[SerializeField]
		private UILabel[] textLabels = new UILabel[FontCount];

		[SerializeField]
		private UILabel[] outLineLabels = new UILabel[FontCount];

		/// <summary>
		/// A value of -1 means nothing has been applied yet, so a first Play with any non-negative
		/// index sets the labels.
		/// </summary>
		private int currentProgressIndex = -1;

		Animation cachedAnimation {
			get {
				if (this.__cachedAnimation == null) {
					this.__cachedAnimation = gameObject.GetComponent<Animation>();
				}
				return this.__cachedAnimation;
			}
		}

		public void Play(int progressIndex, Action onFinish=null)
		{
			if (this.cachedAnimation == null)
			{
				if (onFinish != null)
				{
					onFinish();
				}
				gameObject.SetActive(false);
			}
			else
			{
				this.SetProgressIndexParam(progressIndex);

				gameObject.SetActive(true);
				StartCoroutine(this.PlaySub(onFinish));
			}
		}

		Param GetParamByProgressIndex(int progressIndex) {
			for (var i = 0; i < this.paramsByProgressIndex.Length; i++){
				var param = this.paramsByProgressIndex[i];
				if (param.progressIndex == progressIndex) {
					return param;
				}
			}
			return null;
		}

		void SetProgressIndexParam(int progressIndex)
		{
			if (this.currentProgressIndex == progressIndex) {
				return;
			}
			var param = this.GetParamByProgressIndex(progressIndex);
			// A missing Param logs an error and leaves currentProgressIndex unchanged, so the next
			// Play with that index tries again.
			if (param == null) {
				Debug.LogError(string.Format("Param of progressIndex [{0}] is null", progressIndex));
				return;
			}

			for (var i = 0; i < FontCount; i++) {
				// Each number is shown as its decimal text, for example 5 becomes "5"; only the
				// main labels get the gradient colors, and the outline labels get the text alone.
				this.textLabels[i].text = param.textFontIndexes[i].ToString();
				this.outLineLabels[i].text = param.textFontIndexes[i].ToString();
				this.textLabels[i].gradientTop = param.UpperFontColor;
				this.textLabels[i].gradientBottom = param.LowerFontColor;
			}
			this.currentProgressIndex = progressIndex;
		}

		IEnumerator PlaySub(Action onFinish=null)
		{
			// Uses the same sound call as the helper-appearance cut-in.
			BattleSoundUtil.PlayHelperAppearanceCutin(0.0f);

			// カットイン中にTapSpeedupボタンを押した場合を考慮してアニメーション再生中に
			// onTapSpeedupフラグを確認
			var isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(this.cachedAnimation);
			this.cachedAnimation.Play();
			while (this.cachedAnimation.isPlaying)
			{
				if (!isTapSpeedUpped)
				{
					isTapSpeedUpped = BattleTapSpeedupUtil.CheckAndSetTapSpeedUp(this.cachedAnimation);
				}
				yield return null;
			}
			gameObject.SetActive(false);

			if (onFinish != null)
			{
				onFinish();
			}
		}
	}
}
