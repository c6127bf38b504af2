/*
 * Shows a tutorial dialogue with a speaker name and typewritten text, and reacts to taps and the
 * back key. Initialize finds the child labels and arrow sprites by object name, hooks the
 * typewriter's finish event and sizes the touch collider to the stretched widget. SetupAction
 * fills the labels and hides the text. Play registers this object as the back-key handler and tap
 * listener. It then either reveals the text and waits for typing to end before showing a looping
 * next arrow, or plays a named clip. A tap or back press during typing completes the text at once;
 * a back press after that opens the quit dialog.
 */
using TeldaRel;
using TeldaRel.DeAL;
using TeldaRel.Scene;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.Common.Sound;
using Landetix.GameComponent.Common.UI;
using Landetix.Model;
using Landetix.Model.CutScene;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	// カットシーンのアクションコントローラー実装(テキスト表示)
	public class TutorialDialogueActionController : GameBehaviour, IBackKeyAcceptable, ICutSceneActionController
	{
		private UIWidget uiWidget;
		private ICutSceneAction cutSceneAction;

		private UnityEngine.Animation			anim;
		private UILabel							nameLabel;
		private UILabel							contentLabel;
		private UISprite						arrowBase;
		private UISprite						arrow;
		private TypewriterEffect				typeWriterEffect;
		private CutSceneController				cutSceneController;

		private BoxCollider						touchCollider;

		/// <summary>
		/// Set by the typewriter's onFinished callback and reset by SetupAction; PlayShowNextArrow
		/// waits on it, and Back uses it to choose between finishing the text and quitting.
		/// </summary>
		private bool							isFinshTypewriter;

		UserModel								userModel;

		// 再生状態　未実装のときはfalse
		public bool								IsPlaying { get; private set; }
		
		/// 初期化
		public void Initialize()
		{
			this.cutSceneController		= this.GetComponentInParent<CutSceneController>();

			// ラベルコンポネントの取得
			UILabel[]	labels			= this.GetComponentsInChildren<UILabel>();

			// AnimationComponentの取得
			this.anim						= this.GetComponent<UnityEngine.Animation>();

			// Makes the whole dialog fully transparent at once (zero duration).
			TweenAlpha.Begin( this.gameObject, 0.0f, 0.0f );

			foreach( UILabel label in labels )
			{
				switch( label.gameObject.name )
				{
					case "Name":		this.nameLabel			= label;		break;
					case "Content":		
												this.contentLabel			= label;
												this.typeWriterEffect		= label.GetComponent<TypewriterEffect>();
												// OnFinishTypewriter records completion, whether
												// typing ends on its own or is forced by Finish.
												this.typeWriterEffect.onFinished.Add( new EventDelegate(OnFinishTypewriter));
												this.isFinshTypewriter		= false;
												break;
				}
			}

			// スプライトコンポネントの取得
			UISprite[]	sprites			= this.GetComponentsInChildren<UISprite>();
			foreach( UISprite sprite in sprites )
			{
				switch( sprite.gameObject.name )
				{
					case "ArrowBase":	this.arrowBase			= sprite;		break;
					case "Arrow":		this.arrow				= sprite;		break;

				}
			}

			// タッチオブジェクト
			this.touchCollider			= this.GetComponent<BoxCollider>();

			// アンカー設定
			this.uiWidget				= this.GetComponent<UIWidget>();
			uiWidget.SetAnchor( this.transform.parent );
			uiWidget.leftAnchor.Set	( 0.0f, 0.0f );
			uiWidget.rightAnchor.Set	( 1.0f, 0.0f );
			uiWidget.bottomAnchor.Set	( 0.0f, 0.0f );
			uiWidget.topAnchor.Set	( 1.0f, 0.0f );

			// The collider covers the widget's current size, with a depth of 1.
			touchCollider.size			= new Vector3(uiWidget.localSize.x, uiWidget.localSize.y, 1.0f);

			userModel = ModelFacade.Get<UserModel>();
		}

		public void OnClick()
		{
			// Ends typing at once; the typewriter then fires onFinished.
			this.typeWriterEffect.Finish();
		}

		public void Back()
		{
			// Once the text is complete, back opens the quit-application dialog; before that, it
			// only completes the text.
			if( isFinshTypewriter ) {
				AlertDialog.OpenQuitApplicationDialog();
			} else {
				Debug.Log("TutorialTips Back");

				this.OnClick();
			}
		}

		private void OnFinishTypewriter()
		{
			this.isFinshTypewriter	= true;
		}
		/// 設定初期化
		public void SetupAction( ICutSceneAction cutSceneAction )
		{
			this.isFinshTypewriter = false;

			// Both arrow parts stay hidden until the new line's text has finished typing.
			this.arrow.gameObject.SetActive( false );
			this.arrowBase.gameObject.SetActive( false );
			
			this.cutSceneAction			= cutSceneAction;

			this.IsPlaying				= false;

			// 初期化
			string nameText					= string.Empty;
			string contentText					= string.Empty;

			// アクション主体クラスのプロパティ取得
			Dictionary<string,object>	cp			= cutSceneAction.PartSetting;
			if( null != cp )
			{
				if( cp.ContainsKey( "Name" ) ){			nameText	= cp["Name"].ToString();		}
				if( cp.ContainsKey( "Content" ) ){		contentText	= cp["Content"].ToString();	}
			}

			// ハードコーディングのような、直接設定された内容をシーンデータから取得する（可変長の同梱データなど）
			Dictionary<string,object>	ca			= cutSceneAction.Setting;
			if( null != ca )
			{
				if( ca.ContainsKey( "Name" ) ){			nameText	= ca["Name"].ToString();		}
				if( ca.ContainsKey( "Content" ) ){		contentText	= ca["Content"].ToString();		}
			}

			// 設定
			if( null != nameText )
			{
				this.nameLabel.text		= nameText;
			}
			if( null != contentText )
			{
				// "{0}" in the content is replaced with the user's name, so "Hello {0}" with the
				// name "Player" gives "Hello Player"; literal braces must be doubled, or
				// string.Format throws.
				this.contentLabel.text	= string.Format( contentText, userModel.Name );

				// The text stays hidden until PlayShowNextArrow activates it.
				this.contentLabel.gameObject.SetActive(false);
			}

		}

		public IEnumerator Play()
		{
			// Registers for back-key handling; PlayAnim removes the entry, while the arrow path
			// leaves it until OnDestroy or a later PlayAnim.
			HistoryManager.PushBackableElem( this );
			// Taps on the cut scene while this Play runs complete the typewriter; the handler is
			// removed at the end of Play.
			cutSceneController.TouchReleased +=  OnClick;

			// 再生状態に
			this.IsPlaying				= true;

			switch( this.cutSceneAction.Action )
			{
				case "ShowNextArrow":
					
					Singleton<DeALAudio>.Instance.Play( "CommonTextSE", "ViewTalkWindow" );
					yield return StartCoroutine( this.PlayShowNextArrow() );
					break;

				default:
				
					yield return StartCoroutine( PlayAnim() );
					break;
			}
			
		
			// 再生状態　解除
			this.IsPlaying				= false;

			cutSceneController.TouchReleased -=  OnClick;

			yield return null;
		}

		private IEnumerator PlayAnim()
		{
			this.anim.wrapMode = UnityEngine.WrapMode.Default;

			// アニメーション開始
			anim.Play( this.cutSceneAction.Action );

			// アニメーション終了まで待機
			while( anim.isPlaying )
			{
				yield return null;
			}

			HistoryManager.RemoveBackableElem( this );

			yield return null;
		}

		private IEnumerator PlayShowNextArrow()
		{
			this.anim.wrapMode = UnityEngine.WrapMode.Default;

			this.arrow.gameObject.SetActive( false );
			
			// Shrinks the arrow base to zero size so it can scale up later.
			TweenScale.Begin( this.arrowBase.gameObject, 0.0f, new Vector3( 0.0f, 0.0f, 0.0f) );

			// The label is activated at near-zero alpha and made opaque one frame later.
			TweenAlpha.Begin( this.contentLabel.gameObject, 0.0f, 0.01f) ;
			this.contentLabel.gameObject.SetActive(true);
			yield return null;
			TweenAlpha.Begin( this.contentLabel.gameObject, 0.0f, 1f );
			// Waits until typing finishes on its own or through a tap or back press.
			while( !this.isFinshTypewriter )
			{
				yield return null;
			}

			// 矢印を表示する
			this.arrowBase.gameObject.SetActive( true );
			// The arrow base grows to full size over 0.42 s, and the 0.4 s wait covers most of
			// that before the loop starts.
			TweenScale.Begin( this.arrowBase.gameObject, 0.42f, new Vector3( 1.0f, 1.0f, 1.0f ) );
			yield return new WaitForSeconds(0.4f);

			// Loop mode keeps "NextButtonLoop" repeating after Play returns.
			this.anim.wrapMode					= UnityEngine.WrapMode.Loop;
			this.arrow.gameObject.SetActive( true );
			this.anim.Play( "NextButtonLoop" );

			yield return null;
		}

		/// スキップ
		public IEnumerator Skip()
		{		
			yield break;
		}

		private void OnDestroy()
		{
			// Drops this controller from the back-key history when the object is destroyed.
			HistoryManager.RemoveBackableElem( this );

		}
	}
}
