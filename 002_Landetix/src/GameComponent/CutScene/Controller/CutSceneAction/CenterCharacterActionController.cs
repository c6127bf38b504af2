/*
 * Cut-scene action controller for a centered character. Initialize anchors the widget to its
 * parent and finds the animation and the character loader. SetupAction loads the character
 * resource named in the action's settings. Play runs the action's named animation to the end. Skip
 * does nothing, so a running Play always finishes.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Landetix.Model.CutScene;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public class CenterCharacterActionController : GameBehaviour, ICutSceneActionController
	{
        public bool IsPlaying { get; private set; }

        private ICutSceneAction cutSceneAction;
        private Animation anim;
        private ScenarioCharacterController scenarioCharacterController;
        private uint resourceID;

        public void Initialize()
        {
            UIWidget rootWidget = GetComponent<UIWidget>();
            rootWidget.SetAnchor(transform.parent);

            anim = GetComponentInChildren<Animation>();
            scenarioCharacterController = GetComponent<ScenarioCharacterController>();
        }

        public void SetupAction(ICutSceneAction cutSceneAction)
        {
            this.cutSceneAction = cutSceneAction;

            IsPlaying = false;

            // A Setting value overrides a PartSetting value. A load happens only for a non-zero id
            // that differs from the last one loaded, so actions 5 then 5 load once.
            uint nextResource = 0;
            var parts = cutSceneAction.PartSetting;
            if (parts != null && parts.ContainsKey("Resource"))
            {
                nextResource = uint.Parse(parts["Resource"].ToString());
            }
            var comps = cutSceneAction.Setting;
            if (comps != null && comps.ContainsKey("Resource"))
            {
                nextResource = uint.Parse(comps["Resource"].ToString());
            }
            if (nextResource > 0 && nextResource != resourceID)
            {
                resourceID = nextResource;
                scenarioCharacterController.LoadCutScene(nextResource);
            }
        }

        /// <summary>
        /// IsPlaying stays true while the animation runs, which is checked once per frame.
        /// </summary>
        public IEnumerator Play()
        {
            IsPlaying = true;

            anim.Play(cutSceneAction.Action);
            while (anim.isPlaying)
            {
                yield return null;
            }
            
            IsPlaying = false;
        }

        public IEnumerator Skip()
        {
            yield break;
        }

		
	}
}
