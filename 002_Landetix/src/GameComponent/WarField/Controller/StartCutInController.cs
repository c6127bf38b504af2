/*
 * Stretches the battle-start cut-in to fill the UIRoot by anchoring all four edges of its widget
 * with zero offsets, then leaves setup, skipping and playback to CutInControllerBase.
 */
using UnityEngine;
using System;

namespace Landetix.GameComponent.WarField.Controller {
    /// <summary>
    /// 戦闘開始カットインをコントロールします。
    /// </summary>
	public class StartCutInController : CutInControllerBase {

		public override void Initialize (bool canSkip = false) {
			var root = GetComponentInParent<UIRoot>();
			var panel = GetComponent<UIWidget>();
			
			panel.SetAnchor(root.gameObject);
			panel.leftAnchor.Set(0f, 0);
			panel.rightAnchor.Set(1f, 0);
			panel.bottomAnchor.Set(0f, 0);
			panel.topAnchor.Set(1f, 0);

			base.Initialize(canSkip);
		}

		public override void Play(Action callback){
			base.Play(callback);
		}
	}
}
