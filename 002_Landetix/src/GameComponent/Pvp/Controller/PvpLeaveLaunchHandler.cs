/*
 * Handler for leaving the launch step. Its Execute coroutine ends without yielding a frame, so a
 * caller waiting on it continues at once, and Initialize has no effect.
 */
using System.Collections;
using System.Collections.Generic;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Pvp.Model;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpLeaveLaunchHandler : GameBehaviour, IPvpLeaveLaunchHandler
    {
        public void Initialize()
        {
            
        }

        public IEnumerator Execute()
        {
            yield break;
        }
    }
}
