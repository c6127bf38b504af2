/*
 * Marks one candidate material character in a list. When it fills a material slot it shows a
 * numbered slot sprite and a frame; otherwise, if it has a luck value, it shows a blinking luck
 * label. Setting either property redraws the entry. GetInitializer must run before any luck value
 * is shown, because the blink timing is read from the TimeLine it stores. That timing is taken
 * from the time elapsed since the timeline's base time, so all entries blink in step.
 */
using System.Collections;
using Landetix.GameComponent.Character.Controller;
using Landetix.Model.Animation;
using UnityEngine;

namespace Landetix.GameComponent.CharacterEnhancement.Controller
{
    public class ListMaterialCandidateCharacterController 
            : GameBehaviour
    {
        /// <summary>
        /// Setting the slot index also redraws the luck display, because an assigned slot hides it.
        /// </summary>
        public byte? MaterialIndex
        {
            get { return materialIndex; }
            set
            {
                materialIndex = value;
                UpdateMaterialIndexSprite();
                UpdateMaterialLuck();
            }
        }
        public uint? MaterialLuck
        {
            get { return materialLuck; }
            set
            {
                materialLuck = value;
                UpdateMaterialLuck();
            }
        }
        [SerializeField]
        UISprite selectedMaterialIndexSprite;
        [SerializeField]
        UISprite SelectedFrameSprite;
        [SerializeField]
        GameObject materialLuckGameObject;
        [SerializeField]
        UILabel materialLuckLabel;
        [SerializeField]
        string materialLuckBlinkAnimationName
                = "MaterialLuckBlink";

        TimeLine timeLine;
        byte? materialIndex;
        uint? materialLuck;


        /// <summary>
        /// Stores the shared timeline and draws the current state. It never yields, so it finishes
        /// within a single MoveNext.
        /// </summary>
        public IEnumerator GetInitializer(TimeLine timeLine)
        {
            this.timeLine = timeLine;
            UpdateMaterialIndexSprite();
            UpdateMaterialLuck();
            yield break;
        }

        void UpdateMaterialIndexSprite()
        {
            if (!MaterialIndex.HasValue)
            {
                selectedMaterialIndexSprite.spriteName = string.Empty;
                selectedMaterialIndexSprite.enabled = false;
                SelectedFrameSprite.enabled = false;
                return;
            }
            selectedMaterialIndexSprite.spriteName = GetSelectedMaterialIndexSpriteName(MaterialIndex.Value);
            selectedMaterialIndexSprite.enabled = true;
            SelectedFrameSprite.enabled = true;
        }

        string GetSelectedMaterialIndexSpriteName(byte index)
        {
            // The slot index counts from zero but sprite names count from one: index 0 gives
            // "SelectedMaterialIndex1".
            return string.Format("SelectedMaterialIndex{0}", (index + 1));
        }

        void UpdateMaterialLuck()
        {
            // The slot index wins: luck stays hidden while an index is set, even if a luck value
            // exists.
            if (MaterialIndex.HasValue)
            {
                NGUITools.SetActive(materialLuckGameObject, false);
                return;
            }
            if (MaterialLuck.HasValue)
            {
                NGUITools.SetActive(materialLuckGameObject, true);
                materialLuckLabel.text = string.Format("{0}", MaterialLuck.Value);
                // PingPong makes the clip fade back and forth, and its start time is taken from
                // the shared timeline rather than zero.
                materialLuckGameObject.GetComponent<Animation>()[materialLuckBlinkAnimationName].wrapMode = WrapMode.PingPong;
                materialLuckGameObject.GetComponent<Animation>()[materialLuckBlinkAnimationName].time = GetBlinkAnimationTime();
                materialLuckGameObject.GetComponent<Animation>().Play(materialLuckBlinkAnimationName);
                // Unity cannot start a coroutine on an inactive object, so the re-sync is
                // scheduled only while this entry is active.
                if (gameObject.activeInHierarchy)
                    StartCoroutine(GetSyncBlinkAnimationRoutine());
                return;
            }
            NGUITools.SetActive(materialLuckGameObject, false);
        }

        float GetBlinkAnimationTime()
        {
            // For example, with a base time of 10, Time.time of 13.5 and a clip length of 2, the
            // result is 3.5 % 2 = 1.5, which puts this entry at the same point in its cycle as the
            // others.
            return (Time.time - timeLine.BaseTime) % materialLuckGameObject.GetComponent<Animation>()[materialLuckBlinkAnimationName].length;
        }

        IEnumerator GetSyncBlinkAnimationRoutine()
        {
            // After this frame's update, the time is set again from the shared timeline to keep
            // this entry in step.
            yield return new WaitForEndOfFrame();
            materialLuckGameObject.GetComponent<Animation>()[materialLuckBlinkAnimationName].time = GetBlinkAnimationTime();
        }
    }
}
