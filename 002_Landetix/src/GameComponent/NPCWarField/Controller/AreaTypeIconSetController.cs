/*
 * Pulses CurrentAlpha between 0.7 and 0.3 with an iTween value tween, so other code can read a
 * changing alpha each frame. Only the tween's update callback writes the property.
 */
using System;
using System.Linq;
using Landetix.GameComponent;
using Landetix.GameComponent.NPCWarField;
using Landetix.GameComponent.NPCWarField.Model;
using UnityEngine;

namespace Landetix.GameComponent.NPCWarField.Controller
{
    public class AreaTypeIconSetController : GameBehaviour
    {
        public float MinAlpha
        {
            get
            {
                return 0.3f;
            }
        }

        public float MaxAlpha
        {
            get
            {
                return 0.7f;
            }
        }

        /// <summary>
        /// Stays at zero until the tween's first update.
        /// </summary>
        public float CurrentAlpha { get; private set; }

        void Start()
        {            
            Action<float> f = val => { this.CurrentAlpha = val; };
            // Eases from MaxAlpha down to MinAlpha over one second, and ping-pong looping then
            // reverses it each second without end.
            iTween.ValueTo(this.gameObject, iTween.Hash("from", MaxAlpha, "to", MinAlpha, "easetype", iTween.EaseType.easeInSine, "looptype", iTween.LoopType.pingPong, "time", 1.0f, "onupdate", f));
        }
    }
}
