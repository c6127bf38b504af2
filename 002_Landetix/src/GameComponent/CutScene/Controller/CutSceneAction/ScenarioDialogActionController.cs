/*
 * Shows one scenario text line by playing a named clip on the dialog's Animation, then reveals a
 * looping arrow. SetupAction must run after Initialize and before Play: it writes the label text
 * from the action's settings, and a value in Setting replaces one from PartSetting. Play runs the
 * clip frame by frame and swaps to the skip variant once Skip has set the flag. After a "ShowText"
 * clip it queues a marker in clickList. ClickSE starts at the beginning of each Play and plays the
 * talk-window sound only when a marker is queued, so the sound for one ShowText comes at the start
 * of the next Play.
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
	// カットシーンのアクションコントローラー実装(テキスト表示)
	public class ScenarioDialogActionController : GameBehaviour, ICutSceneActionController
	{
		/// <summary>
		/// Supplied by SetupAction; Play uses its Action name as the clip to run.
		/// </summary>
		private ICutSceneAction cutSceneAction;

		private UnityEngine.Animation			anim;
		private UILabel							contentLabel;
		private GameObject						arrowObject;

		/// <summary>
		/// Set by Skip and read each frame in Play; it is cleared once the skip clip starts and
		/// again at the end of Play.
		/// </summary>
		private bool							isSkipping;

		// 再生状態　未実装のときはfalse
		public bool								IsPlaying { get; private set; }

		private GameObject								baseObject;

		/// <summary>
		/// Gets a marker after each finished ShowText; ClickSE plays one sound however many markers
		/// there are, then empties the list.
		/// </summary>
		private List<string> clickList;
		
		/// 初期化
		public void Initialize()
		{
			// AnimationComponentの取得
			this.anim					= this.GetComponent<UnityEngine.Animation>();

			// ラベルコンポネントの取得
			UILabel[]	labels			= this.GetComponentsInChildren<UILabel>();
			// Only a child named "Content" is kept; if several share that name, the last one found
			// wins.
			foreach( UILabel label in labels )
			{
				switch( label.gameObject.name )
				{
					case "Content":		this.contentLabel			= label;		break;
				}
			}

			// 矢印オブジェクト
			this.arrowObject			= this.transform.FindChild( "Offset/Offset/Arrow" ).gameObject;

			// ベースオブジェクト
			this.baseObject				= this.transform.FindChild( "Base" ).gameObject;
			// Stretches the base widget over the parent: relative 0 for left and bottom, 1 for
			// right and top, with zero pixel offsets.
			UIWidget widget				= this.baseObject.GetComponent<UIWidget>();
			widget.SetAnchor( this.transform.parent );
			widget.leftAnchor.Set	( 0.0f, 0.0f );
			widget.rightAnchor.Set	( 1.0f, 0.0f );
			widget.bottomAnchor.Set	( 0.0f, 0.0f );
			widget.topAnchor.Set	( 1.0f, 0.0f );

			this.clickList				= new List<string>(); 

		}

		/// 設定初期化
		public void SetupAction( ICutSceneAction cutSceneAction )
		{
			this.cutSceneAction			= cutSceneAction;

			this.IsPlaying				= false;
			this.isSkipping				= false;

			// 初期化
			string contentText					= string.Empty;

			// アクション主体クラスのプロパティ取得
			Dictionary<string,object>	cp0			= cutSceneAction.PartSetting;
			// PartSetting is read first and Setting second, so a "Content" in Setting replaces one
			// from PartSetting; with neither, the label gets an empty string.
			if( null != cp0 && cp0.ContainsKey( "Content" ) ){	contentText	= cp0["Content"].ToString();	}

			// ハードコーディングのような、直接設定された内容をシーンデータから取得する（可変長の同梱データなど）
			Dictionary<string,object>	ca			= cutSceneAction.Setting;
			if( null != ca && ca.ContainsKey( "Content" ) ){		contentText	= ca["Content"].ToString();			}

			// 設定
			if( null != contentText )
			{
				this.contentLabel.text	= contentText;
			}

		}

		/// 再生
		private string ModifyAnimation( string animationName )
		{
			// Handles a Skip that came before Play: the skip clip starts at once instead of the
			// normal one.
			if( this.isSkipping && animationName == "ShowText" ) return "ShowTextSkip";

			return animationName;
		}

		/// 再生
		public IEnumerator Play()
		{
			this.IsPlaying	= true;

			// Hides the arrow and stops the loop left over from the previous line before the new
			// text animates.
			this.arrowObject.SetActive( false );
			UnityEngine.Animation animArrow = this.arrowObject.GetComponent< UnityEngine.Animation >();
			animArrow.Stop();

			// Runs alongside this coroutine; this line's marker is only added at the end, so any
			// sound played here belongs to the previous ShowText.
			StartCoroutine( ClickSE() );

			// アニメーション開始
			anim.Play( ModifyAnimation( this.cutSceneAction.Action ) );
			while( anim.isPlaying )
			{
				// A Skip during a ShowText clip restarts the animation as "ShowTextSkip"; clearing
				// the flag makes this restart happen once.
				if( this.isSkipping && this.cutSceneAction.Action == "ShowText" )
				{
					this.anim.Stop();
					this.anim.Play( "ShowTextSkip" );
					this.isSkipping		= false;
				}

				// Forces the label to rebuild each frame so the animated properties show while the
				// clip runs.
				this.contentLabel.MarkAsChanged();

				yield return null;
			}

			// 矢印表示
			if( this.cutSceneAction.Action == "ShowText" )
			{
				this.arrowObject.SetActive( true );
				animArrow.Play( "Arrow" );
				this.clickList.Add("click");
			}

			// 描画の強制変更
		 	this.contentLabel.MarkAsChanged();

			this.isSkipping		= false;
			this.IsPlaying		= false;

			yield break;
		}

		/// スキップ
		public IEnumerator Skip()
		{
			this.isSkipping		= true;
			
			yield break;
		}

		private IEnumerator ClickSE()
		{
			if( this.clickList.Count != 0 ){

				float wait = 3.0f;
				// Waits up to about 3 seconds of frame time for the bank, then plays the sound
				// whether or not the bank has loaded.
				while( !Singleton<DeALAudio>.Instance.IsBankLoaded( "CommonTextSE" ) && wait > 0 )
				{
					wait -= Time.deltaTime;
					yield return null;
				}

				Singleton<DeALAudio>.Instance.Play( "CommonTextSE", "ViewTalkWindow" );
				Debug.Log("ScenarioDialog::Click");
				this.clickList.Clear();
			}
			yield return 0;
		}
	}
}
