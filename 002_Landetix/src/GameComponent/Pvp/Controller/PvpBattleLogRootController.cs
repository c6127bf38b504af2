/*
 * Drives the PvP battle log screen: a scrollable grid of log entries framed by a header, footer,
 * panel and background that animate in and out. Initialize must supply the resource cache before
 * BattleLogs is set, because each log is wrapped in a PvpListBattleLogContentController built with
 * that cache. Show and Hide start coroutines that play the four entry clips forward or backward.
 * Each coroutine waits until none of the clips is playing and then runs the optional callback. The
 * device back key asks the parent IPvpBehaviour to leave the log.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Landetix.Library.Resource;
using Landetix.GameComponent.Pvp.Model;
using Landetix.GameComponent.Common.UI;
using TeldaRel.Scene;

namespace Landetix.GameComponent.Pvp.Controller
{

	public class PvpBattleLogRootController : GameBehaviour, IBackKeyAcceptable
	{
		// 戦闘履歴グリッド
		[SerializeField]
		private	UIScrollableGrid	battleLogsScrollableGrid;

		[SerializeField]
		private UIPanel				panel;

		// 履歴のヘッダ
		[SerializeField]
		private GameObject				header;

		// 履歴のフッタ
		[SerializeField]
		private GameObject				footer;

		// 履歴のパネル
		[SerializeField]
		private GameObject              battleLogsPanel;

		// 背景
		[SerializeField]
		private GameObject              background;

		private	bool				visible;
		private IResourceCache		resourceCache;
		private IList<IPvpListBattleLog>	battleLogs;

		/// <value>The battle logs.</value>
		public IList<IPvpListBattleLog> BattleLogs {
			get { return battleLogs; }
			set { SetBattleLogs(value); }
		}

		/// <summary>
		/// Visibility is applied only through the panel alpha, which is set to 1 or 0.
		/// </summary>
		public bool Visible {
			get {
				return visible;
			}
			set {
				visible = value;
				panel.alpha = (value ? 1f : 0f);
			}
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		public void Awake()
		{
			// Starts hidden, so nothing shows until Show is called.
			Visible = false;
		}

		/// <summary>
		/// Initialize the specified resourceCache.
		/// </summary>
		/// <param name="resourceCache">Resource cache.</param>
		public void Initialize(IResourceCache resourceCache)
		{
			this.resourceCache = resourceCache;
		}

		/// <summary>
		/// 表示する。
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void Show(Action callback = null)
		{
			StartCoroutine(ShowRoutine(callback));
		}

		/// <summary>
		/// 隠す。
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void Hide(Action callback = null)
		{
			StartCoroutine(HideRoutine(callback));
		}

		/// <summary>
		/// Back this instance.
		/// </summary>
		public void Back()
		{
			Component behaviour = gameObject.GetComponentInParent(typeof(IPvpBehaviour));
			if (behaviour == null) {
				return;
			}
			(behaviour as IPvpBehaviour).LeaveBattleLog();
		}

		private IEnumerator ShowRoutine(Action callback)
		{
			Visible = true;

			PlayStraight(header, "HeadIN");
			PlayStraight(footer, "FootIN");
			PlayStraight(battleLogsPanel, "ScrollViewIN");
			PlayStraight(background, "BackgroundIN");

			// 他が描画された後で子を描画するようにするため。
			yield return null;

			// Only grid contents that currently have a GameObject are shown; see ShowGridContents.
			ShowGridContents();

			// Polls once per frame until all four clips have stopped.
			while (true) {
				if (!header.GetComponent<Animation>().IsPlaying("HeadIN") &&
				    !footer.GetComponent<Animation>().IsPlaying("FootIN") &&
				    !battleLogsPanel.GetComponent<Animation>().IsPlaying("ScrollViewIN") &&
				    !background.GetComponent<Animation>().IsPlaying("BackgroundIN")) {
					break;
				}
				yield return null;
			}

			if (callback != null) {
				callback();
			}
		}

		private IEnumerator HideRoutine(Action callback)
		{
			// Hiding reuses the entry clips played backward rather than separate exit clips.
			PlayReversed(header, "HeadIN");
			PlayReversed(footer, "FootIN");
			PlayReversed(battleLogsPanel, "ScrollViewIN");
			PlayReversed(background, "BackgroundIN");

			while (true) {
				if (!header.GetComponent<Animation>().IsPlaying("HeadIN") &&
				    !footer.GetComponent<Animation>().IsPlaying("FootIN") &&
				    !battleLogsPanel.GetComponent<Animation>().IsPlaying("ScrollViewIN") &&
				    !background.GetComponent<Animation>().IsPlaying("BackgroundIN")) {
					break;
				}
				yield return null;
			}

			// Visible is cleared only after the reversed clips end, so the panel stays drawn
			// during the exit animation.
			Visible = false;

			if (callback != null) {
				callback();
			}
		}

		private void PlayStraight(GameObject go, string clipName)
		{
			// Speed 1 and time 0 rewind the clip, so it plays forward from its start every time.
			go.GetComponent<Animation>()[clipName].speed = 1f;
			go.GetComponent<Animation>()[clipName].time = 0f;
			go.GetComponent<Animation>().Play(clipName);
		}

		private void PlayReversed(GameObject go, string clipName)
		{
			// A negative speed plays the clip backward, and the reverse run starts from time 1
			// second.
			go.GetComponent<Animation>()[clipName].speed = -1f;
			go.GetComponent<Animation>()[clipName].time = 1f;
			go.GetComponent<Animation>().Play(clipName);
		}

		private void ShowGridContents()
		{
			battleLogsScrollableGrid.Contents.ForEach((content) =>
			{
				GameObject contentObject = battleLogsScrollableGrid.GetGameObjectOfContent(content);
				// Contents that have no GameObject in the grid at present are skipped.
				if (contentObject != null) {
					PvpListBattleLogController battleLogController = contentObject.GetComponent<PvpListBattleLogController>();
					battleLogController.Show();
				}
			});
		}

		private void SetBattleLogs(IList<IPvpListBattleLog> logs)
		{
			battleLogs = logs;
			// The grid's whole content list is replaced, so earlier entries are dropped; logs must
			// not be null, or the foreach throws.
			List<IScrollableGridContent> contents = new List<IScrollableGridContent>();
			foreach (IPvpListBattleLog listBattleLog in logs) {
				PvpListBattleLogContentController logContentController
					= new PvpListBattleLogContentController(resourceCache, listBattleLog);
				contents.Add(logContentController);
			}
			battleLogsScrollableGrid.Contents = contents;
		}
	}
}
