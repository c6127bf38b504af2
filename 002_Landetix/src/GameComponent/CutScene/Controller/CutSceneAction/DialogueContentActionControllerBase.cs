/*
 * Abstract base for dialogue-box action controllers. It fills a name label and a text label from
 * the action settings, plays the action's named animation, and supports skipping by switching to a
 * matching skip animation. Initialize must run before SetupAction, because SetupAction relies on
 * the labels and the user model it finds. Skip only sets a flag, which the running Play coroutine
 * checks each frame. Both SetupAction and the end of Play clear that flag.
 */
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Landetix.Model;
using Landetix.Model.CutScene;

namespace Landetix.GameComponent.CutScene.Controller.CutSceneAction
{
	public abstract class DialogueContentActionControllerBase : GameBehaviour, ICutSceneActionController
	{
        public bool IsPlaying { get; private set; }

        private ICutSceneAction cutSceneAction;
        private Animation anim;
		private bool isSkipping;
        UILabel nameLabel;
        UILabel contentLabel;

		UserModel userModel;

		public void Initialize()
        {
            UIWidget rootWidget = GetComponent<UIWidget>();
            rootWidget.SetAnchor(transform.parent);

            // Stretches the widget to fill its parent, with a zero offset on every side.
            rootWidget.leftAnchor.Set(0.0f, 0.0f);
            rootWidget.rightAnchor.Set(1.0f, 0.0f);
            rootWidget.bottomAnchor.Set(0.0f, 0.0f);
            rootWidget.topAnchor.Set(1.0f, 0.0f);

            anim = GetComponent<Animation>();
            nameLabel = transform.FindChild("NameContainer").GetComponentInChildren<UILabel>();
            contentLabel = transform.FindChild("WordContainer").GetComponentInChildren<UILabel>();

			userModel = Landetix.Model.ModelFacade.Get<Landetix.Model.UserModel>();

		}

        public void SetupAction(ICutSceneAction cutSceneAction)
        {
            this.cutSceneAction = cutSceneAction;

            IsPlaying = false;
			this.isSkipping = false;

            // A Setting value overrides a PartSetting value. If a key is missing from both, that
            // label keeps its text from the previous action.
            string name = null;
            string content = null;
            var parts = cutSceneAction.PartSetting;
            if (parts != null)
            {
                if (parts.ContainsKey("Name")) { name = parts["Name"].ToString(); }
                if (parts.ContainsKey("Content")) { content = parts["Content"].ToString(); }
            }
            var comps = cutSceneAction.Setting;
            if (comps != null)
            {
                if (comps.ContainsKey("Name")) { name = comps["Name"].ToString(); }
                if (comps.ContainsKey("Content")) { content = comps["Content"].ToString(); }
            }
            if (name != null)
            {
                nameLabel.text = name;
            }
            if (content != null)
            {
                // Replaces "$Nickname$" with the user's name. With no name set, "Hi $Nickname$!"
                // becomes "Hi !".
                content = content.Replace("$Nickname$",userModel.Name == null ? string.Empty : userModel.Name);
                contentLabel.text = content;
            }
        }

        public IEnumerator Play()
        {
            IsPlaying = true;

            anim.Play(cutSceneAction.Action);
            // Marks both labels changed on every frame while the animation runs, so they are
            // rebuilt each frame. The loop exits early once a skip is requested.
            while (anim.isPlaying && !isSkipping)
            {
                nameLabel.MarkAsChanged();
                contentLabel.MarkAsChanged();
                yield return null;
            }

			nameLabel.MarkAsChanged ();
			contentLabel.MarkAsChanged ();

			// 対処療法で強制Skip時に最終状態を反映
			if (isSkipping && anim.isPlaying) {
				anim.Stop (cutSceneAction.Action);

				string skipAnimName = null;
				switch (cutSceneAction.Action) {
				case "DialogueContent@Show":
					skipAnimName = "DialogueContent@SkipShow"; break;
				case "DialogueContent@Hide":
					skipAnimName = "DialogueContent@SkipHide"; break;
				case "DialogueContentWord@Show":
					skipAnimName = "DialogueContentWord@SkipShow"; break;
				case "DialogueContentWord@Hide":
					skipAnimName = "DialogueContentWord@SkipHide"; break;
				}
				if(skipAnimName != null){
					anim.Play (skipAnimName);
					while (anim.IsPlaying (skipAnimName)) {
						nameLabel.MarkAsChanged ();
						contentLabel.MarkAsChanged ();
						yield return null;
					}
					nameLabel.MarkAsChanged ();
					contentLabel.MarkAsChanged ();
				}

			}

			// Clears the skip flag so the next Play runs in full.
			this.isSkipping = false;
			IsPlaying = false;
		}

        /// <summary>
        /// Does something only while Play is running; it finishes at once and leaves the actual
        /// stopping to Play.
        /// </summary>
        public IEnumerator Skip()
        {
            isSkipping = true;
			yield break;
        }

		
	}
}
