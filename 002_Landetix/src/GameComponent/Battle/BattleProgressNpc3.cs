/*
 * Shows progress through a chain of consecutive battles as a row of elements plus one marker
 * element that moves to the current step. Initialize validates the serialized elements, throwing
 * on a bad setup, and then snaps the marker to step 1. Each Progress call advances one step and
 * runs a coroutine that fades the marker's text out, moves the marker, sets its final frame and
 * fades the new text in before calling onFinish. At the last step, Progress only calls onFinish.
 * Step n maps to array index n - 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// 連戦の進行状況の表示
	/// </summary>
	public class BattleProgressNpc3 : GameBehaviour
	{
		const int ProgressIndexFirst = 1;
		
		[SerializeField]
		BattleProgressNpc3Element[] progressElements = new BattleProgressNpc3Element[0];
		
		[SerializeField]
		BattleProgressNpc3Element currentElement;
		
		[Serializable]
		class ProgressAnimeParam
		{
			[SerializeField]
			public float progressAnimeDuration = 0.06f;
			[SerializeField]
			public float textFadeDuration = 0.12f;
		}
		
		[SerializeField]
		ProgressAnimeParam animeParam = new ProgressAnimeParam();
		
		/// <summary>
		/// Both are -1 until Initialize runs.
		/// </summary>
		int currentProgressIndex = -1;
		int maxProgressIndex = -1;
		
		/// <summary>
		/// True once the current step reaches the element count, for example step 3 of 3.
		/// </summary>
		bool IsFinalProgress
		{
			get
			{
				return this.currentProgressIndex >= this.maxProgressIndex;
			}
		}
		
		/// <summary>
		/// The step number is appended with no separator to form each text key.
		/// </summary>
		static readonly string ProgressIndexTextKeyPrefix = "battle.npc_three_continuous_battle_progress";
		
		/// <summary>
		/// 初期化処理
		/// </summary>
		public void Initialize()
		{
			// Throws before any state changes if the setup is invalid; otherwise the element count
			// becomes maxProgressIndex.
			this.maxProgressIndex = CheckData();
			this.currentProgressIndex = ProgressIndexFirst;
			
			ResetNames();
			
			this.SetCurrentPosImmediately( this.currentProgressIndex );
			gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Gives every row element its step text with duration 0, so the names appear without a
		/// fade.
		/// </summary>
		void ResetNames()
		{
			for( int i=ProgressIndexFirst; i<=this.maxProgressIndex; ++i )
			{
				BattleProgressNpc3Element elem = GetElement(i);
				string text = this.GetProgressNameText(i);
				elem.SetName(text, 0);
			}
		}
		
		/// <summary>
		/// Requires every element to be non-null and element i to have ProgressIndex i + 1, with
		/// IsFinalIndex true only on the last and IsCurrent false on all; the marker must exist
		/// with IsCurrent true. Example: three elements need indexes 1, 2, 3 and final flags false,
		/// false, true. An empty array passes and returns 0.
		/// </summary>
		int CheckData()
		{
			int progressMax = this.progressElements.Length;
			
			for( int i=0; i<this.progressElements.Length; ++i )
			{
				BattleProgressNpc3Element elem = this.progressElements[i];
				if( elem == null )
				{
					throw new Exception(string.Format("this.progressElements[{0}] is null",i));
				}
				
				// index は "1始まりの、加算+1"
				if( elem.ProgressIndex != i+1 )
				{
					throw new Exception(string.Format("this.progressElements[{0}].ProgressIndex is [{1}]. must be equal to [{2}]",i,elem.ProgressIndex,(i+1)));
				}
				
				// 最後の1つだけ、isFinalIndex = true
				if( (i+1) == this.progressElements.Length )
				{
					if( elem.IsFinalIndex == false )
					{
						throw new Exception(string.Format("this.progressElements[{0}].IsFinalIndex must be true",i));
					}
				}
				else
				{
					if( elem.IsFinalIndex == true )
					{
						throw new Exception(string.Format("this.progressElements[{0}].IsFinalIndex must be false",i));
					}
				}
				
				
				if( elem.IsCurrent == true )
				{
					throw new Exception(string.Format("this.progressElements[{0}].IsCurrent must be false",i));
				}
			}
			
			
			if( this.currentElement == null )
			{
				throw new Exception(string.Format("this.currentElement is null"));
			}
			
			if( this.currentElement.IsCurrent == false )
			{
				throw new Exception(string.Format("this.currentElement.IsCurrent must be true"));
			}
			
			return progressMax;
		}
		
		/// <summary>
		/// Returns null for a step outside 1 to the element count instead of throwing.
		/// </summary>
		BattleProgressNpc3Element GetElement(int progressIndex)
		{
			int index = progressIndex - 1;
			if( 0 > index || index >= this.progressElements.Length )
			{
				return null;
			}
			
			return this.progressElements[index];
		}


		
		/// <summary>
		/// Stops any running move so it cannot overwrite the marker afterwards, then places the
		/// marker with zero durations.
		/// </summary>
		void SetCurrentPosImmediately(int progressIndex)
		{
			BattleProgressNpc3Element elem = GetElement(progressIndex);
			if( elem == null )
			{
				Debug.LogError(string.Format("elem is null. progressIndex [{0}]",progressIndex));
				return;
			}
			
			if( this.setPosAnimation != null )
			{
				StopCoroutine( this.setPosAnimation );
				this.setPosAnimation = null;
			}
			SetOffFrameLessThanProgressIndex( progressIndex );
			
			this.currentElement.SetPostion( elem.transform.localPosition, 0 );
			this.currentElement.SetFrameFinal( elem.IsFinalIndex, 0 );
			
			string text = this.GetProgressNameText(progressIndex);
			this.currentElement.SetName(text, 0);
		}
		
		/// <summary>
		/// Runs three timed phases in order; each duration is divided by 1.75 if the screen is
		/// pressed when that phase starts, so the default 0.12 second fade becomes about 0.069.
		/// </summary>
		IEnumerator SetCurrentPos(int targetProgressIndex, Action onFinish)
		{
			BattleProgressNpc3Element targetElem = GetElement(targetProgressIndex);
			if( targetElem == null )
			{
				Debug.LogError(string.Format("targetElem is null. progressIndex [{0}]",targetProgressIndex));
				yield break;
			}
			
			// The row elements are updated at once, before the marker moves.
			SetOffFrameLessThanProgressIndex( targetProgressIndex );
			
			{	// fade out まず文字だけ消す
				float duration = this.animeParam.textFadeDuration;
				if( BattleTapSpeedupUtil.IsScreenPressed )
				{
					duration /= 1.75f;
				}
				
				// Clearing the text first keeps the old step's name off the marker while it moves.
				this.currentElement.SetName(string.Empty, duration);
				yield return new WaitForSeconds( duration );
			}
			
			{	// 標識を動かす
				float duration = this.animeParam.progressAnimeDuration;
				if( BattleTapSpeedupUtil.IsScreenPressed )
				{
					duration /= 1.75f;
				}

				this.currentElement.SetPostion( targetElem.transform.localPosition, duration );
				this.currentElement.SetFrameFinal( targetElem.IsFinalIndex, duration );
				
				yield return new WaitForSeconds( duration );
			}
			
			{	// fade in
				float duration = this.animeParam.textFadeDuration;
				if( BattleTapSpeedupUtil.IsScreenPressed )
				{
					duration /= 1.75f;
				}
				
				string name = this.GetProgressNameText(targetProgressIndex);
				this.currentElement.SetName(name, duration);
				yield return new WaitForSeconds( duration );
			}
			
			if(onFinish != null)
			{
				onFinish();
			}
		}
		
		/// <summary>
		/// Elements before the step get SetOver(true) and those after get SetOver(false), while the
		/// step's own element is left unchanged; for example, step 2 of 3 sets step 1 true and step
		/// 3 false.
		/// </summary>
		void SetOffFrameLessThanProgressIndex(int progressIndex)
		{
			for( int i=ProgressIndexFirst; i<progressIndex; ++i )
			{
				BattleProgressNpc3Element elem = GetElement(i);
				if( elem != null )
				{
					elem.SetOver(true);
				}
			}
			for( int i=progressIndex+1; i<=this.maxProgressIndex; ++i )
			{
				BattleProgressNpc3Element elem = GetElement(i);
				if( elem != null )
				{
					elem.SetOver(false);
				}
			}
		}
		
		/// <summary>
		/// Accepts steps 1 to maxProgressIndex + 1, since it compares the step minus one against
		/// the count.
		/// </summary>
		bool CheckValidProgressIndex(int progressIndex)
		{
			int index = progressIndex - 1;
			if( 0 > index || index > this.maxProgressIndex )
			{
				return false;
			}
			return true;
		}
		
		string GetProgressNameText(int progressIndex)
		{
			if( this.CheckValidProgressIndex( progressIndex ) == false )
			{
				return string.Empty;
			}
			
			return TeldaRel.Localize.Text.Get(ProgressIndexTextKeyPrefix + progressIndex.ToString());
		}
		
		/// <summary>
		/// The running move coroutine, kept so that a later Progress or SetCurrentPosImmediately
		/// can stop it.
		/// </summary>
		IEnumerator setPosAnimation;
		
		public void Progress(Action onFinish)
		{
			if( this.IsFinalProgress )
			{
				if( onFinish != null )
				{
					onFinish();
				}
				return;
			}
			
			// The step advances before the animation, so a call made during a move stops that
			// move, whose onFinish then never runs, and starts the next step's move.
			this.currentProgressIndex++;
			if( this.setPosAnimation != null )
			{
				StopCoroutine( this.setPosAnimation );
				this.setPosAnimation = null;
			}
			this.setPosAnimation = this.SetCurrentPos( this.currentProgressIndex, onFinish );
			StartCoroutine( this.setPosAnimation );
		}
	}
}
