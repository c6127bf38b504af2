/*
 * Plays a one-shot effect that switches a character type display from a before model to an after
 * model, then fades in two overlay objects while the type background fades out. Initialize points
 * the type controller at the before model and builds the whole sequence as an unstarted coroutine.
 * It also resets the visibility of the overlays and background and raises the depth of every
 * widget under depthAdjsutRoot. StartAnimation must follow Initialize to run the sequence. A touch
 * guard blocks input from StartAnimation until the sequence ends, and the depth is then lowered
 * again by the same amount.
 */
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.CharacterDetail
{
    using Common;
    using Library;
    using Model.Character.CharacterType;
    
    public class CharacterTypeEffectController : GameBehaviour
    {
        #region inspector field
        [SerializeField]
        private GameObject  closeObject;
        
        [SerializeField]
        private GameObject  retsudenObject;

        [SerializeField]
        private CharacterTypeController characterTypeController;

        [SerializeField]
        private GameObject  characterTypeBackObject;
        
        [SerializeField]
        private GameObject  depthAdjsutRoot;

        /// <summary>
        /// Added to the depth of every widget under depthAdjsutRoot while the effect runs and
        /// subtracted again at its end, so the same value is used both ways; with 60, a widget at
        /// depth 10 draws at 70 until the fadeout completes.
        /// </summary>
        [SerializeField]
        private int depthAdjust = 60;
        #endregion

        private IEnumerator animator = null;

        private static readonly string touchGuardKey
            = "CharacterDetail.CharacterTypeEffectController"; 

        #region public methods
        public void Initialize( ICharacterTypeViewModel beforeViewModel, ICharacterTypeViewModel afterViewModel, float animationDelay )
        {
            characterTypeController.ViewModel = beforeViewModel;

            // Calling the iterator method only creates the enumerator; none of its body runs,
            // including the initial delay, until StartAnimation hands it to StartCoroutine.
            animator = GetAnimator( beforeViewModel, afterViewModel, animationDelay );

            // しめりん、レツデンはデフォルトで非表示。

            closeObject.SetActive( false );

            retsudenObject.SetActive( false );

            // キャラ性格背景は遷移前で表示
            characterTypeBackObject.SetActive( true );
            // The end of the sequence plays a fadeout on this background, so each Initialize makes
            // it active and fully opaque again.
            characterTypeBackObject.GetComponent<AnimatedAlpha>().alpha = 1.0f;

            // 奥行調整
            AdjustDepth( depthAdjsutRoot, depthAdjust );
        }

        public void StartAnimation()
        {
            // タッチガード
            TouchGuardManager.Guard( touchGuardKey );

            // Runs the enumerator built by Initialize, so Initialize must be called first.
            StartCoroutine( animator );
        }
        #endregion

        #region private methods
        private IEnumerator GetAnimator( ICharacterTypeViewModel beforeViewModel, ICharacterTypeViewModel afterViewModel, float animationDelay )
        {
            yield return new WaitForSeconds( animationDelay );
            
            // Yielding a started coroutine makes this sequence wait until the type change has
            // completely finished before the fixed pause below begins.
            yield return StartCoroutine( GetTypeChangeAnimator( beforeViewModel, afterViewModel ) ) ;

            {
                yield return new WaitForSeconds( 0.93333334f) ;
                
                // text fadeOut
                yield return StartCoroutine( GetFadeoutAnimator() );
                
                // 奥行調整戻し
                AdjustDepth( depthAdjsutRoot, -depthAdjust );
                
                // タッチガード
                TouchGuardManager.Unguard( touchGuardKey );
            }
        }

        /// <summary>
        ///     命徴文字変更＋引き継がれる判定のアニメーションを取得
        /// </summary>
        private IEnumerator GetTypeChangeAnimator( ICharacterTypeViewModel beforeViewModel, ICharacterTypeViewModel afterViewModel )
        {
            // 遷移前で退場
            characterTypeController.ViewModel = beforeViewModel ;
            // Each step is yielded, so the out, in and reflect animations run strictly one after
            // another; the view model is switched between the out step and the in step.
            yield return StartCoroutine( characterTypeController.GetTypeOutAnimator() );

            // keyIn + 0.13333334f
            yield return new WaitForSeconds( 0.13333334f ) ;
           
            // 遷移後で入場
            characterTypeController.ViewModel = afterViewModel ;
            yield return StartCoroutine( characterTypeController.GetTypeInAnimator() );

            // keyIn + 0.26666668f
            yield return new WaitForSeconds( 0.13333334f ) ;

            // 遷移する・しないの判定を開始
            yield return StartCoroutine( characterTypeController.GetReflectTypeAnimator() );
        }

        /// <summary>
        ///     背景エフェクトを取得
        /// </summary>
        private IEnumerator GetFadeoutAnimator()
        {
            closeObject.SetActive( true );
            retsudenObject.SetActive( true );

            Animation animClose   = closeObject.GetComponent< Animation >();
            Animation animRetsuden = retsudenObject.GetComponent< Animation >();
            Animation animCharacterTypeBack = characterTypeBackObject.GetComponent< Animation >();

            animClose.Play( "CloseFadein" ) ;
            animRetsuden.Play( "RetsudenFadein" ) ;
            // The three clips start in the same frame; the loop below yields one frame at a time
            // until none of them is still playing, so the caller resumes only after the longest
            // one ends.
            animCharacterTypeBack.Play( "TraitBackFadeout" );

            while( animCharacterTypeBack.isPlaying || animClose.isPlaying || animRetsuden.isPlaying ) yield return null;
        }

        /// <summary>
        ///     奥行きを整える
        /// </summary>
        private void AdjustDepth( GameObject root, int adjust )
        {
            // Recurses depth-first through every descendant transform; objects without a UIWidget
            // are skipped, but their children are still visited, so nested widgets at any level
            // are shifted.
            UIWidget widget = root.GetComponent< UIWidget >() ;
            if( widget != null )
            {
                widget.depth += adjust;
            }

            foreach( Transform chile in root.transform )
            {
                AdjustDepth( chile.gameObject, adjust );
            }
        }
        #endregion
    }       
}
