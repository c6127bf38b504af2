/*
 * Plays one named clip on every listed Animation at once, then yields one frame at a time until
 * none of them is still playing, so a caller can yield on StartAnimation to wait for the longest
 * clip.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace Landetix.GameComponent.Profile
{
    public class ProfileAnimationController : GameBehaviour
    {
        [SerializeField]
        private List<Animation> animations;

        public IEnumerator StartAnimation(string s)
        {
            foreach(var anim in animations)
            {
                anim.Play(s);
            }

            var bContinue = true;

            while(bContinue)
            {
                bContinue = false;
                foreach(var anim in animations)
                {
                    if(anim.isPlaying)
                    {
                        bContinue = true;
                        break;
                    }
                }

                // The check runs before this yield, so the coroutine always yields at least one
                // frame, even if every clip has already stopped.
                yield return 0;
            }
        }
    }
}
