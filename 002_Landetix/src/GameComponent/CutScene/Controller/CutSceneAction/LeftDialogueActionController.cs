/*
 * Plays the show and hide clips of the left dialogue panel as a cut-scene step. Initialize
 * stretches the widget over its parent and caches the Animation on this object, and SetupAction
 * stores the action and clears both flags. Play runs the named clip until it ends. Skip only sets
 * a flag that Play checks once a frame. If the clip is still running when Play sees the flag, Play
 * stops it and plays the matching fast skip clip to its end.
 */
using UnityEngine;
using System.Collections.Generic;
using Landetix.Model.CutScene;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
    public class LeftDialogueActionController : GameBehaviour,ICutSceneActionController
    {
        #region Member Fields
        
        private ICutSceneAction cutSceneAction;
        private Animation anim;
        private bool isSkipping = false;

        #endregion
        
        
        #region Properties
        
        public bool IsPlaying { get; private set; }
        
        #endregion
        
        
        #region Mono
        
        #endregion
        
        
        #region ICutSceneController implemtation
        
        public void Initialize()
        {
            var widget = GetComponent<UIWidget>();
            widget.SetAnchor(transform.parent);
            widget.leftAnchor.Set(0f, 0f);
            widget.rightAnchor.Set(1f, 0f);
            widget.bottomAnchor.Set(0f, 0f);
            // Relative 0 and 1 with zero offsets make the widget cover its whole parent.
            widget.topAnchor.Set(1f, 0f);

            // The Animation must be on this object itself, not on a child.
            anim = GetComponent<Animation>();
        }
        
        public void SetupAction(ICutSceneAction cutSceneAction)
        {
            this.cutSceneAction = cutSceneAction;
            IsPlaying = false;
            isSkipping = false;
        }
        
        public System.Collections.IEnumerator Play()
        {
            IsPlaying = true;
            
            anim.Play(cutSceneAction.Action);
            // Each pass waits one frame, so a Skip takes effect on the next frame at the latest.
            while( anim.isPlaying && !isSkipping )
            {
                yield return null;
            }
            if( isSkipping && anim.isPlaying )
            {
                anim.Stop(cutSceneAction.Action);				
                string skipAnimName = null;
                // LeftDialogue@Show maps to LeftDialogue@SkipShow and Hide maps to SkipHide; any
                // other action is only stopped.
                switch (cutSceneAction.Action)
                {
                case "LeftDialogue@Show":
                    skipAnimName = "LeftDialogue@SkipShow";
                    break;
                case "LeftDialogue@Hide":
                    skipAnimName = "LeftDialogue@SkipHide";
                    break;
                }
                if (skipAnimName != null)
                {
                    anim.Play(skipAnimName);
                    while (anim.IsPlaying(skipAnimName))
                    {
                        yield return null;
                    }
                }
            }
            // Resetting both flags here lets SetupAction and Play be reused for the next action.
            isSkipping = false;
            IsPlaying = false;
        }
        
        public System.Collections.IEnumerator Skip()
        {
            isSkipping = true;
            yield break;
        }
        
        #endregion
        
        
        #region Private Methods
        
        #endregion
    }
}
