/*
 * Drives one pawn sprite on the scenario field through actions named in the cut-scene data.
 * SetupAction reads a target X/Y and a duration "Time" from the settings, and Play picks a branch
 * by the action name. Create and FaceTo apply their change at once. The other named actions build
 * an onUpdate callback and hand it to iTween, which feeds it a value eased from 0 to 1 over the
 * duration until onComplete sets completed. The same X/Y pair means a position, a scale or a
 * red/green colour, depending on the action.
 */
using TeldaRel;
using TeldaRel.DeAL;
using Landetix.GameComponent.Common.Sound;
using Landetix.Model.CutScene;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	// カットシーンのアクションコントローラー実装(駒表示)
	public class ScenarioPawnActionController : GameBehaviour, ICutSceneActionController
	{
		private ICutSceneAction cutSceneAction;
		private UISprite pawnTexture;
		private Vector2 targetVector;
		/// <summary>
		/// Tween length in seconds; it stays 2 until SetupAction reads a "Time" value.
		/// </summary>
		private float duration = 2f;

		// 再生状態　未実装のときはfalse
		public bool								IsPlaying { get; private set; }

		/// 初期化
		public void Initialize()
		{
			this.pawnTexture = this.GetComponentInChildren<UISprite>();
			AddToBackground();
		}

		// 親を変更
		private void AddToBackground()
		{
			// Moving the object under the background's "Field" makes later localPosition values
			// relative to it; with no background object the parent stays unchanged.
			ScenarioBackgroundActionController back = FindObjectOfType( typeof(ScenarioBackgroundActionController) ) as ScenarioBackgroundActionController;
			if( back != null )
			{
				this.transform.parent = back.gameObject.transform.FindChild("Field");
			}
		}

		public void SetSide( int nSide ) {
			// 0 selects the blue sprite, and any other value selects the red one.
			if( nSide == 0 ) {
				pawnTexture.spriteName = "scenario_op_koma_blue";
			} else {
				pawnTexture.spriteName = "scenario_op_koma_red";
			}
		}
		/// 設定初期化
		public void SetupAction( ICutSceneAction cutSceneAction )
		{
			this.cutSceneAction			= cutSceneAction;

			this.IsPlaying				= false;

			// 初期化
			Vector2 v					= Vector2.zero;

			// アクション主体クラスのプロパティ取得
			Dictionary<string,object>	cp			= cutSceneAction.PartSetting;
			// A dictionary that is present must hold "X", "Y" and "Time" as float text, or the
			// indexer or float.Parse throws; Setting overrides PartSetting.
			if( null != cp )
			{
				v			= new Vector2( float.Parse(cp["X"].ToString()), float.Parse(cp["Y"].ToString()) );
				this.duration		= float.Parse(cp["Time"].ToString());
			}

			// ハードコーディングのような、直接設定された内容をシーンデータから取得する（可変長の同梱データなど）
			Dictionary<string,object>	ca			= cutSceneAction.Setting;
			if( null != ca )
			{
				v			= new Vector2( float.Parse(ca["X"].ToString()), float.Parse(ca["Y"].ToString()) );
				this.duration		= float.Parse(ca["Time"].ToString());
			}

			// 設定
			this.targetVector		= v;
		}


		/// 再生
		public IEnumerator Play()
		{
			// 再生状態に
			this.IsPlaying				= true;

			// アクションタイプによって分岐
			string action				= this.cutSceneAction.Action;
			
			bool completed				= false;
			
			// A local copy, so Create can set it to zero without changing the stored duration.
			float	duration			= this.duration;

			// 更新時に呼び出されるコールバック
			System.Action<float>	onUpdate		= null;
			
			// Sets the local that the wait loop below polls; iTween calls it when the tween ends.
			System.Action			onComplete		= delegate(){completed		= true;};
			
			
			if(action == "Create")
			{
				// 移動設定
				this.transform.localPosition	= new Vector3( this.targetVector.x, this.targetVector.y, this.transform.localPosition.z );

				// 更新処理
				onUpdate	= (val) =>
				{
				};
				
				duration	= 0.0f;
				
				// 完了
				completed		= true;
			}
			
			// ターゲットの方向を向く
			else if(action == "FaceTo")
			{
				Vector3	currentPos	= this.transform.localPosition;
				Vector3	targetPos	= new Vector3( this.targetVector.x, this.targetVector.y, currentPos.z );
				Vector3	fowardDir	= (targetPos-currentPos).normalized;

				// Turns the sprite's up axis toward the target; for a target straight to the
				// right, the direction (1,0,0) gives a -90° turn about Z.
				this.transform.rotation		= Quaternion.FromToRotation( Vector3.up, fowardDir );
				
				// 更新処理
				onUpdate	= (val) =>
				{
				};
				
				// 完了
				completed		= true;
			}
			
			// 表示
			else if(action == "Show")
			{
				// Starts fully transparent and fades in through onUpdate; "Show" uses the red
				// sprite, as "ShowRed" does.
				this.pawnTexture.alpha = 0.0f;

				SetSide( 1 );

				// 移動設定
				this.transform.localPosition	= new Vector3( this.targetVector.x, this.targetVector.y, this.transform.localPosition.z );

				// 更新処理
				onUpdate	= (val) =>
				{
					this.pawnTexture.alpha = val;
				};
				Singleton<DeALAudio>.Instance.Play( "ScenarioOpeningSE", "FrameAppear" );
			}
			// 非表示
			else if(action == "Hide")
			{
				this.pawnTexture.alpha = 1.0f;

				// 移動設定
				this.transform.localPosition	= new Vector3( this.targetVector.x, this.targetVector.y, this.transform.localPosition.z );

				// 更新処理
				onUpdate	= (val) =>
				{
					// Alpha goes from 1 to 0 as val goes from 0 to 1.
					this.pawnTexture.alpha= 1.0f - val;
				};
				Singleton<DeALAudio>.Instance.Play( "ScenarioOpeningSE", "FrameDisappear" );
			}
			// 表示(青飛車)
			else if(action == "ShowBlue")
			{
				this.pawnTexture.alpha = 0.0f;

				SetSide( 0 );

				// 移動設定
				this.transform.localPosition	= new Vector3( this.targetVector.x, this.targetVector.y, this.transform.localPosition.z );

				// 更新処理
				onUpdate	= (val) =>
				{
					this.pawnTexture.alpha = val;
				};
				Singleton<DeALAudio>.Instance.Play( "ScenarioOpeningSE", "FrameAppear" );
			}
			// 表示(赤飛車)
			else if(action == "ShowRed")
			{
				this.pawnTexture.alpha = 0.0f;

				SetSide( 1 );

				// 移動設定
				this.transform.localPosition	= new Vector3( this.targetVector.x, this.targetVector.y, this.transform.localPosition.z );

				// 更新処理
				onUpdate	= (val) =>
				{
					this.pawnTexture.alpha = val;
				};
				Singleton<DeALAudio>.Instance.Play( "ScenarioOpeningSE", "FrameAppear" );
			}
			// 移動
			else if(action == "Move")
			{
				Vector3	currentPos	= this.transform.localPosition;
				Vector3	targetPos	= new Vector3( this.targetVector.x, this.targetVector.y, currentPos.z );
				Vector3	fowardDir	= (targetPos-currentPos).normalized;

				this.transform.rotation		= Quaternion.FromToRotation( Vector3.up, fowardDir );

				// 更新処理
				onUpdate	= (val) =>
				{
					// A linear blend of the start and target points; from (0,0) to (100,0), val
					// 0.5 gives (50,0), while the easing curve decides how val moves over time.
					this.transform.localPosition	= currentPos * (1.0f-val) + targetPos * val;
				};
			}
			// スケール
			else if(action == "Scale")
			{
				Vector3	currentScale	= this.transform.localScale;
				Vector3	targetScale		= new Vector3( this.targetVector.x, this.targetVector.y, currentScale.z );

				// 更新処理
				onUpdate	= (val) =>
				{
					// X/Y are the target scale factors; the z scale is kept.
					this.transform.localScale	= currentScale * (1.0f-val) + targetScale * val;
				};
			}
			// 回転
			else if(action == "Rotate")
			{
				Vector3	currentPos	= this.transform.localPosition;
				Vector3	targetPos	= new Vector3( this.targetVector.x, this.targetVector.y, currentPos.z );
				Vector3	fowardDir	= (targetPos-currentPos).normalized;
				Quaternion	q0		= this.transform.rotation;
				// Starts from the current rotation and ends facing the target, blended by
				// spherical interpolation.
				Quaternion	q1		= Quaternion.FromToRotation( Vector3.up, fowardDir );

				// 更新処理
				onUpdate	= (val) =>
				{
					this.transform.rotation	= Quaternion.Slerp( q0, q1, val );
				};
			}
			// 色
			else if(action == "Color")
			{
				UITexture	tex				= this.GetComponent<UITexture>();
				Color		currentColor	= tex.color;
				// X and Y become red and green and blue is kept; the target's alpha is 1 because
				// the three-argument Color sets it that way. This branch tints a UITexture on this
				// object, not the child sprite.
				Color		targetColor		= new Color( this.targetVector.x, this.targetVector.y, currentColor.b );

				// 更新処理
				onUpdate	= (val) =>
				{
					tex.color	= currentColor * (1.0f-val) + targetColor * val;
				};
			}
			
			// 空のアクション
			else
			{
				// Unknown action names finish at once and change nothing.
				completed		= true;
			}
			
			if( !completed )
			{
				// easeOutQuint moves fast at first and slows toward the end; onUpdate gets each
				// eased value, and onComplete ends the wait loop.
				iTween.ValueTo
				(
					this.gameObject,
					iTween.Hash( "from", 0.0f, "to", 1.0f, "easetype", iTween.EaseType.easeOutQuint, "time", duration, "onupdate", onUpdate, "oncomplete", onComplete )
				);
			}
			
			while( !completed )
			{
				yield return null;
			}
		
			// 再生状態　解除
			this.IsPlaying				= false;
			
			yield break;
		}

		/// スキップ
		public IEnumerator Skip()
		{		
			yield break;
		}
	}
}
