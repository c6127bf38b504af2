/*
 * Shows a loot counter that opens, counts up one at a time and closes, then calls back. Initialize
 * starts the number at the battle's total loot count. ShowCountUp runs a coroutine that plays
 * tween group 0 forward to open and backward to close, and group 1 reset during counting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// アイテムドロップ表示の処理を行うコンポーネント.
	/// </summary>
	public class BattleLootDisp : MonoBehaviour
	{
		[Serializable]
		public struct AnimeTimeParam
		{
			public float timeOpen;
			public float timeSpecular;
			public float timeCountUp;
			public float timeKeep;
			public float timeClose;
		}

		[SerializeField]
		AnimeTimeParam animeTimeParam;

		[SerializeField]
		UILabel numberLabel;
		[SerializeField]
		UIPlayTween tweenAnime;
		[SerializeField]
		GameObject getEffectSpecular;

		int currentDispNum = 0;

		public void Initialize()
		{
			this.currentDispNum = (int)BattleSceneSingletonBase<BattleGameInfo>.Instance.initParam.GetLootCountAll();

			UpdateNumberLabel();
		}

		void UpdateNumberLabel()
		{
			this.numberLabel.text = this.currentDispNum.ToString();
		}
		
		public void ShowCountUp(int countUpDelta, int countUpMax, Action finishCallBack)
		{
			StartCoroutine(ShowCountUpSub(countUpDelta, countUpMax, finishCallBack));
		}
		
		IEnumerator ShowCountUpSub(int countUpDelta, int countUpMax, Action finishCallBack)
		{
			tweenAnime.tweenGroup = 0;
			tweenAnime.resetOnPlay = false;
			tweenAnime.Play(true);

			yield return BattleTapSpeedupUtil.WaitTime( animeTimeParam.timeOpen );


			tweenAnime.tweenGroup = 1;
			tweenAnime.resetOnPlay = true;
			tweenAnime.Play(true);

			// Each of countUpDelta steps adds one to the label and waits timeCountUp.
			for (int i = 0; i < countUpDelta; ++i)
			{
				currentDispNum++;
				UpdateNumberLabel();

				yield return BattleTapSpeedupUtil.WaitTime( animeTimeParam.timeCountUp );
			}

			// Pads the wait up to countUpMax steps; for example, delta 2 and max 5 give 5 waits
			// with the label ending 2 higher. When countUpMax is below countUpDelta, this loop
			// runs zero times.
			for (int i = 0; i < countUpMax - countUpDelta; ++i)
			{
				yield return BattleTapSpeedupUtil.WaitTime( animeTimeParam.timeCountUp );
			}

			yield return BattleTapSpeedupUtil.WaitTime( animeTimeParam.timeKeep );

			tweenAnime.tweenGroup = 0;
			tweenAnime.resetOnPlay = false;
			tweenAnime.Play(false);
			yield return BattleTapSpeedupUtil.WaitTime( animeTimeParam.timeClose );

			if (finishCallBack != null) { finishCallBack(); }
		}
	}
}
