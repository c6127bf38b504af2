/*
 * Queues score log messages and shows them one at a time as reusable line objects in a grid.
 * ShowText only enqueues the message and opens the window. While the window is open and not
 * stopped, Update shows at most one queued message per displayLogInterval and ages the lines on
 * screen. It retires the oldest lines when there are more than maxLogLine or when they outlive the
 * display time, and half-fades the oldest when exactly maxLogLine remain. Retired lines fade to
 * zero and are parked, inactive, under a hidden cache parent for reuse. Initialize must run first,
 * because it installs the name-based grid sort and creates that cache parent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Landetix.GameComponent.WarField.Controller.Chain
{
	/// <summary>スコア傾向履歴ウィンドウコントローラ</summary>
	[RequireComponent (typeof (UIWidget))]
	public class WarFieldScoreLogWindow : GameBehaviour
	{
		/// <summary>ログ表示用パラメタ</summary>
		private class LogParam
		{
			/// <summary>ログ表示文章</summary>
			public string Message;

			/// <summary>ログ表示文章（右寄せ）</summary>
			public string SubMessage;

			/// <summary>コンストラクタ</summary>
			public LogParam(string message, string subMessage)
			{
				Message = message;
				SubMessage = subMessage;
			}
		}

		/// <summary>最大表示個数</summary>
		[SerializeField]
		public int maxLogLine = 3;

		/// <summary>ウィンドウウィジェット</summary>
		[SerializeField]
		private UIWidget uiWidgetCache;

		/// <summary>表示用ポジショニンググリッド</summary>
		[SerializeField]
		private UIGrid grid;

		/// <summary>最大表示時間（過ぎたら透明化する）</summary>
		[SerializeField]
		public float maxDisplayTime = 3.0f;

		/// <summary>表示間隔</summary>
		[SerializeField]
		public float displayLogInterval = 0.1f;

		/// <summary>表示待ちのキュー</summary>
		private Queue<LogParam> preDisplayQueue = new Queue<LogParam>();

		/// <summary>表示中のログリスト</summary>
		private List<WarFieldScoreLogLine> displayList = new List<WarFieldScoreLogLine>();

		/// <summary>削除するライン</summary>
		private Queue<WarFieldScoreLogLine> deletingQueue = new Queue<WarFieldScoreLogLine>();

		/// <summary>再利用ログラインキュー</summary>
		private Queue<WarFieldScoreLogLine> lineCache = new Queue<WarFieldScoreLogLine>();

		/// <summary>ログラインのプレハブ</summary>
		[SerializeField]
		private WarFieldScoreLogLine logLinePrefab;

		/// <summary>画面タップ状態フラグ</summary>
		private bool isScreenTapped;

		/// <summary>表示状態</summary>
		private bool isOpen;

		/// <summary>表示ストップ状態</summary>
		private bool isStop;

		/// <summary>スピードアップフラグ（画面タップ時）</summary>
		private bool enableSpeedUp;

		/// <summary>ウィンドウ開閉Tween</summary>
		private TweenAlpha tweenAlpha;

		/// <summary>非表示にしているキャッシュの親オブジェクト</summary>
		private GameObject cacheParent;

		/// <summary>作成済みログライン数</summary>
		private int logLineCount;

		/// <summary>表示更新間隔</summary>
		private float displayLogWaitTime;

		/// <summary>ウィンドウウィジェット</summary>
		private UIWidget uiWiget
		{
			// An inspector-assigned widget takes priority; otherwise GetComponent runs once and
			// the result is kept.
			get
			{
				if (this.uiWidgetCache == null)
				{
					this.uiWidgetCache = this.GetComponent<UIWidget>();
				}

				return this.uiWidgetCache;
			}
		}

		/// <summary>表示状態</summary>
		public bool IsOpen
		{
			get
			{
				return this.isOpen;
			}
		}

		/// <summary>表示ストップ状態</summary>
		public bool IsStop
		{
			get
			{
				return this.isStop;
			}
			set
			{
				this.isStop = value;
			}
		}

		/// <summary>スピードアップフラグ（画面タップ時）</summary>
		public bool EnableSpeedUp
		{
			get
			{
				return this.enableSpeedUp;
			}
			set
			{
				this.enableSpeedUp = value;
			}
		}

		/// <summary>WarFieldScoreLogWindowを初期化する</summary>
		public void Initialize()
		{
			// The window starts closed and at alpha 0, and any earlier open or close fade is
			// destroyed, so the next ShowText fades it in from hidden.
			this.isOpen = false;
			if (this.tweenAlpha != null)
			{
				GameObject.Destroy(this.tweenAlpha);
				this.tweenAlpha = null;
			}

			this.uiWiget.alpha = 0.0f;
			// The counter restarts here, so line names begin again at "1".
			this.logLineCount = 0;

			// The grid orders its children with GridSortCompareFunc, which relies on the numeric
			// names given in DisplayTextInternal.
			this.grid.sorting = UIGrid.Sorting.Custom;
			this.grid.onCustomSort = GridSortCompareFunc;

			// 表示が終了したメッセージや、まだ表示が始まっていないメッセージを入れておくゲームオブジェクトを唯一作成する
			if (this.cacheParent == null)
			{
				// Created only on the first call and kept as a child of this window, so calling
				// Initialize again reuses the same parent and the lines cached under it.
				this.cacheParent = new GameObject("Caches");
				this.cacheParent.transform.parent = this.gameObject.transform;
			}

			this.isScreenTapped = false;
			this.enableSpeedUp = true;
		}

		/// <summary>子要素の配列を、名前に降順で並び変える</summary>
		public int GridSortCompareFunc(Transform left, Transform right)
		{
			// The names are parsed as integers and right minus left is returned, so higher numbers
			// sort first; for example, names "3" and "5" give 5 - 3 = 2, which places "5" ahead of
			// "3". A name that does not parse logs an error and compares as equal.
			if (left == right)
			{
				return 0;
			}

			int leftValue = 0;
			if (!int.TryParse(left.name, out leftValue))
			{
				Debug.LogError(string.Format("failed to int.TryParse( {0} )", left.name));
				return 0;
			}

			int rightValue = 0;
			if (!int.TryParse(right.name, out rightValue))
			{
				Debug.LogError(string.Format("failed to int.TryParse( {0} )", right.name));
				return 0;
			}

			return rightValue - leftValue;
		}

		/// <summary>ログにテキストを追加する</summary>
		/// <param name="message">追加するメッセージ</param>
		/// <param name="subMessage">オプション、追加するメッセージ右寄せ</param>
		public void ShowText(string message, string subMessage = null)
		{
			// The message does not appear here; Update takes it from the queue no sooner than
			// displayLogWaitTime allows, and OpenWindow does nothing if the window is already
			// open.
			this.preDisplayQueue.Enqueue(new LogParam(message, subMessage));

			this.OpenWindow();
		}

		/// <summary>
		/// A line is taken from the cache or created, named with the next counter value, reset and
		/// filled, and placed one line height above the last displayed line. The grid is then
		/// repositioned and the line appended. If no line can be obtained, the message is dropped.
		/// </summary>
		private void DisplayTextInternal(string message, string subMessage)
		{
			// 表示するログを確保する
			WarFieldScoreLogLine targetLogLine = this.GetLogLine();

			if (targetLogLine != null)
			{
				// 並び順のために連番の名前を付ける
				++this.logLineCount;
				// The counter never goes back down while the window is in use, so a reused line
				// gets a new higher name and sorts as the newest.
				targetLogLine.gameObject.name = this.logLineCount.ToString();

				targetLogLine.Initialize();
				targetLogLine.gameObject.SetActive(true);

				targetLogLine.ShowText(message, subMessage);

				// This initial value is overwritten in both branches below.
				Vector3 tergetPosition = this.transform.localPosition;
				if (this.displayList.Count > 0)
				{
					WarFieldScoreLogLine lastLogLine = this.displayList[this.displayList.Count - 1];
					tergetPosition = lastLogLine.transform.localPosition;
				}
				else
				{
					tergetPosition = Vector3.zero;
				}
				// For example, if the last line sits at y = 40 and a line is 40 high, the new line
				// starts at y = 80, before Reposition arranges the grid.
				tergetPosition.y += targetLogLine.GetComponent<UIWidget>().height;
				targetLogLine.gameObject.transform.localPosition = tergetPosition;
				this.grid.Reposition();
				// Lines are appended, so index 0 is always the oldest; ProcessDisplayLog depends
				// on this when it retires from the front.
				this.displayList.Add(targetLogLine);
			}
		}

		/// <summary>ウィンドウを開く</summary>
		public void OpenWindow()
		{
			// Any running window fade is destroyed immediately, so that only the new 0.3-second
			// fade to alpha 1 acts on the window.
			if (!this.isOpen)
			{
				this.isOpen = true;

				if (this.tweenAlpha != null)
				{
					GameObject.DestroyImmediate(this.tweenAlpha);
					this.tweenAlpha = null;
				}
				this.tweenAlpha = TweenAlpha.Begin(this.gameObject, 0.3f, 1);
			}
		}

		/// <summary>ウィンドウを閉じる</summary>
		public void CloseWindow()
		{
			// Once isOpen is false, Update stops showing queued messages and stops aging lines, so
			// messages left in the queue wait until the window reopens.
			if (this.isOpen)
			{
				this.isOpen = false;

				if (this.tweenAlpha != null)
				{
					GameObject.DestroyImmediate(this.tweenAlpha);
					this.tweenAlpha = null;
				}
				this.tweenAlpha = TweenAlpha.Begin(this.gameObject, 0.3f, 0);
			}
		}

		/// <summary>空の行オブジェクトを取得、もしくは生成して取得する</summary>
		private WarFieldScoreLogLine GetLogLine()
		{
			// キャッシュがあれば返す
			if (this.lineCache.Count > 0)
			{
				// A cached line is moved back under the grid but stays inactive until
				// DisplayTextInternal activates it.
				WarFieldScoreLogLine logLine = this.lineCache.Dequeue();
				logLine.gameObject.transform.parent = this.grid.transform;
				return logLine;
			}

			// なければ生成
			GameObject createObject = NGUITools.AddChild(this.grid.gameObject, this.logLinePrefab.gameObject);
			if (createObject == null)
			{
				Debug.LogError(string.Format("failed to NGUITools.AddChild( {0}, {1} )", this.logLinePrefab, this.logLinePrefab));
				return null;
			}
			return createObject.GetComponent<WarFieldScoreLogLine>();
		}

		private void Update()
		{
			// 表示状態かつ、ストップ状態でない
			if (this.IsOpen && !this.IsStop)
			{
				float speedScale = 1f;
				// speedScale makes both the wait between messages and the aging of lines run 1.5
				// times faster.
				if (this.isScreenTapped && this.EnableSpeedUp)
				{
					// スピードアップ
					speedScale = 1.5f;
				}

				this.ProcessPreDisplayLog(speedScale);

				if (this.displayList.Count > 0)
				{
					float targetMaxDisplayTime = this.maxDisplayTime;
					// With the defaults, the limit while sped up is 0.1 × 3 × 1.2 = 0.36 seconds
					// instead of 3 seconds.
					if (this.isScreenTapped && this.EnableSpeedUp)
					{
						// スピードアップ
						targetMaxDisplayTime = this.displayLogInterval * this.maxLogLine * 1.2f;
					}
					this.ProcessDisplayLog(targetMaxDisplayTime, speedScale);
				}
			}
		}

		/// <summary>表示するログを更新</summary>
		private void ProcessPreDisplayLog(float speedScale = 1f)
		{
			// The countdown is clamped at 0, so when several intervals pass in one long frame,
			// still only one message leaves the queue in that frame.
			this.displayLogWaitTime = Mathf.Max(this.displayLogWaitTime - Time.deltaTime * speedScale, 0f);
			if (this.displayLogWaitTime <= 0f && this.preDisplayQueue.Count > 0)
			{
				LogParam nextDisplay = this.preDisplayQueue.Dequeue();
				this.DisplayTextInternal(nextDisplay.Message, nextDisplay.SubMessage);
				// The wait restarts only after a message is shown; with an empty queue it stays at
				// 0, so the next ShowText appears on the very next Update.
				this.displayLogWaitTime = this.displayLogInterval;
			}
		}

		/// <summary>表示するログを更新</summary>
		private void ProcessDisplayLog(float _maxDisplayTime, float speedScale = 1f)
		{
			// Only one line is retired per frame for exceeding the count; for example, with
			// maxLogLine 3, a fourth line pushes out the oldest on the same frame it appears.
			if (this.displayList.Count > this.maxLogLine)
			{
				WarFieldScoreLogLine scoreLogLine = this.displayList[0];
				this.displayList.RemoveAt(0);
				this.ToDisableLine(scoreLogLine);
			}

			foreach (WarFieldScoreLogLine line in this.displayList)
			{
				line.DisplayTime += Time.deltaTime * speedScale;
			}

			while (maxDisplayTime >= 0)
			{
				if (this.displayList.Count == 0)
				{
					break;
				}

				// Lines get DisplayTime 0 when shown and all gain the same amount each frame, so
				// older lines are never younger than newer ones, and checking from index 0 can
				// stop at the first line still within the limit.
				WarFieldScoreLogLine line = this.displayList[0];
				if (line.DisplayTime > _maxDisplayTime)
				{
					WarFieldScoreLogLine scoreLogLine = this.displayList[0];
					this.displayList.RemoveAt(0);
					this.ToDisableLine(scoreLogLine);
				}
				else
				{
					// 先頭の行から、チェックを行っているので、新しい行をチェックして
					// 残しておく必要はない。
					break;
				}
			}

			// When exactly maxLogLine lines remain, the oldest is dimmed to half alpha, because it
			// is the one the next message will push out.
			if (this.displayList.Count == this.maxLogLine)
			{
				WarFieldScoreLogLine logLine = this.displayList[0];
				if (!logLine.IsHalfAlpha)
				{
					logLine.SetHalfAlpha();
				}
			}

			while (true)
			{
				if (this.deletingQueue.Count == 0)
				{
					break;
				}
				// Only the head is checked, so lines leave the queue in the order they were
				// retired, even if a later one faded first.
				WarFieldScoreLogLine l = this.deletingQueue.Peek();
				// A line counts as faded once its alpha is 0.005 or less.
				if (l.Alpha <= 0.005f)
				{
					// アルファ値が0になっているゲームオブジェクトを再利用キャッシュに入れておく。
					// 再利用キャッシュに入れる際、削除キューからは削除する。
					this.ToCacheLine(this.deletingQueue.Dequeue());
				}
				else
				{
					break;

				}
			}
		}

		/// <summary>透明化してから、キャッシュに移すキューに入れる</summary>
		/// <param name="logLine">対象のログライン</param>
		private void ToDisableLine(WarFieldScoreLogLine logLine)
		{
			// The caller has already removed the line from displayList; the line now waits in
			// deletingQueue until its fade completes.
			logLine.SetZeroAlpha();
			this.deletingQueue.Enqueue(logLine);
		}

		/// <summary>ログラインをキャッシュへ移す</summary>
		/// <param name="logLine">対象のログライン</param>
		private void ToCacheLine(WarFieldScoreLogLine logLine)
		{
			// The line is deactivated and moved under cacheParent, so the grid no longer arranges
			// it; the grid is then repositioned for the lines that remain.
			logLine.gameObject.SetActive(false);

			// 親の移動
			logLine.gameObject.transform.parent = this.cacheParent.transform;

			// 再利用キャッシュに入れる
			this.lineCache.Enqueue(logLine);

			// ポジショニングを更新
			this.grid.Reposition();
		}
	}
}
