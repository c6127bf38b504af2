/*
 * Queues battle messages and shows them as pooled lines in a grid. At most one line leaves the
 * waiting queue every displayLogInterval seconds, and lines are retired after a time limit or when
 * more than maxLogLine are on screen. The Show* methods build localized text and call ShowText,
 * which adds a LogParam to preDisplayQueue and opens the window. Update then moves each entry
 * through preDisplayQueue, displayQueue (shown), deletingQueue (fading) and lineCache (hidden,
 * reused by GetLogLine). A held tap, reported through the battle event handler, scales timing by
 * 1.5 while EnableSpeedUp is true. Initialize must run first, since it sets the grid sort and
 * creates the cache parent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landetix;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;
using Landetix.Model.Character.CharacterType;

namespace Landetix.GameComponent.Battle
{
	[RequireComponent(typeof(UIWidget))]
	public class BattleLogWindow : GameBehaviour
	{
		
		/// <summary>
		/// Fetches the UIWidget on this object the first time it is read and keeps it in
		/// uiWidgetCache; RequireComponent makes sure one is present.
		/// </summary>
		private global::UIWidget uiWiget
		{
			get
			{
				if(this.uiWidgetCache == null)
				{
					this.uiWidgetCache = GetComponent<global::UIWidget>();
				}
				return this.uiWidgetCache;
			}
		}
		/// <summary>
		/// Serialized, so a reference set in the inspector skips the GetComponent call.
		/// </summary>
		[SerializeField]
		private global::UIWidget uiWidgetCache;
		
		/// <summary>
		/// Seconds a line may stay in displayQueue at normal speed; while the screen is held with
		/// speed-up on, Update uses displayLogInterval * maxLogLine * 1.2 instead.
		/// </summary>
		[SerializeField]
		public float maxDisplayTime = 3.0f;
		
		/// <summary>
		/// Minimum gap in seconds between two lines leaving preDisplayQueue; ProcessPreDisplayLog
		/// reloads its timer with this after each line.
		/// </summary>
		[SerializeField]
		public float displayLogInterval = 0.1f;
		
		/// <summary>
		/// Hidden from the inspector because ReviseLogLine overwrites it from logParamByBattleType;
		/// 5 stays when there is no battle info or no matching entry.
		/// </summary>
		[HideInInspector]
		public int maxLogLine = 5;
		
		/// <summary>
		/// GetLogParamByBattleType takes the first entry whose battleType matches, so a later
		/// duplicate of the same type is ignored.
		/// </summary>
		[SerializeField]
		List<LogParamByBattleType> logParamByBattleType = new List<LogParamByBattleType>();
		
		/// <summary>
		/// Messages waiting for their turn, in call order.
		/// </summary>
		private Queue<LogParam> preDisplayQueue = new Queue<LogParam>();
		
		/// <summary>
		/// Lines on screen, oldest at the head; the head is always the first one retired.
		/// </summary>
		private Queue<BattleLogLine> displayQueue = new Queue<BattleLogLine>();
		
		/// <summary>
		/// Retired lines waiting until their alpha reaches 0.005 or less before they are pooled.
		/// </summary>
		private Queue<BattleLogLine> deletingQueue = new Queue<BattleLogLine>();
		/// <summary>
		/// Hidden lines parented under cacheParent; GetLogLine reuses these before instantiating
		/// the prefab.
		/// </summary>
		private Queue<BattleLogLine> lineCache = new Queue<BattleLogLine>();
		/// <summary>
		/// Set by any tap event except RELEASE, and cleared by RELEASE.
		/// </summary>
		private bool isScreenTapped = false;
		public bool IsOpen{ get { return this.isOpen; } }
		private bool isOpen = false;
		/// <summary>
		/// While true, Update does nothing, so queued lines neither appear nor age.
		/// </summary>
		public bool IsStop{ get { return this.isStop; } set { this.isStop = value; } }
		private bool isStop = false;
		/// <summary>
		/// Initialize and RefreshSpeedUp set this back to true; while false, a held tap has no
		/// effect on timing.
		/// </summary>
		public bool EnableSpeedUp{ get { return this.enableSpeedUp; } set { this.enableSpeedUp = value; } }
		private bool enableSpeedUp = true;
		/// <summary>
		/// The fade last started by OpenWindow or CloseWindow; each destroys it before starting a
		/// new one.
		/// </summary>
		TweenAlpha tweenAlpha = null;
		
		[SerializeField]
		private BattleLogLine logLinePrefab;
		
		[SerializeField]
		private UIGrid grid;
		
		/// <summary>
		/// Created once by Initialize as a child named "Caches"; ToCacheLine needs it.
		/// </summary>
		private GameObject cacheParent;
		
		/// <summary>
		/// Counts lines shown since Initialize; each line takes the new count as its name, which
		/// GridSortCompareFunc sorts on.
		/// </summary>
		private int logLineCount = 0;
		
		/// <summary>
		/// Puts the window back to closed and transparent at once, with no fade, and makes the grid
		/// order lines through GridSortCompareFunc. It also subscribes to tap events and reads the
		/// line limit for the current battle type. Queued messages and lines already shown are left
		/// in place.
		/// </summary>
		public void Initialize()
		{
			this.isOpen = false;
			if(this.tweenAlpha != null)
			{
				// Removed so that a running fade cannot move the alpha that is set right after.
				GameObject.Destroy(this.tweenAlpha);
				this.tweenAlpha = null;
			}
			this.uiWiget.alpha = 0;
			this.logLineCount = 0;
			this.grid.sorting = UIGrid.Sorting.Custom;
			this.grid.onCustomSort = GridSortCompareFunc;
			
			if(this.cacheParent == null)
			{
				this.cacheParent = new GameObject("Caches");
				this.cacheParent.transform.parent = gameObject.transform;
			}
			
			isScreenTapped = false;
			
			this.enableSpeedUp = true;
			InitScreenTapFastFoward();
			
			ReviseLogLine();
		}
		
		/// <summary>
		/// Leaves maxLogLine unchanged when there is no battle info or no matching entry; only the
		/// missing entry is logged.
		/// </summary>
		private void ReviseLogLine()
		{
			if(BattleGameInfo.Instance != null && BattleGameInfo.Instance.battle != null)
			{
				LogParamByBattleType logParam = GetLogParamByBattleType( BattleGameInfo.Instance.battle.currentBattleType );
				if(logParam != null)
				{
					maxLogLine = logParam.maxLogLine;
				}
				else
				{
					Debug.LogError (string.Format("failed to Get LogParamByBattleType of battleType [{0}]",BattleGameInfo.Instance.battle.currentBattleType));
				}
			}
		}
		
		/// <summary>
		/// Returns null when no entry matches the type.
		/// </summary>
		private LogParamByBattleType GetLogParamByBattleType(BattleType battleType)
		{
			return logParamByBattleType.Find( x=>{return x.battleType == battleType;} );
		}
		
		[Serializable]
		class LogParamByBattleType
		{
			public BattleType battleType;
			/// <summary>
			/// Default limit for a new entry added in the inspector.
			/// </summary>
			public int maxLogLine = 4;
		}
		
		/// <summary>
		/// One waiting message, holding side.Clone() rather than the caller's Side object.
		/// </summary>
		class LogParam
		{
			public string message;
			public Side side;
			public LogParam(string message, Side side)
			{
				this.message = message;
				this.side = side.Clone();
			}
		}
		
		/// <summary>
		/// Orders grid children by their numeric names, largest first, so the most recently shown
		/// line is placed first. Example: names "7" and "3" give 3 - 7 = -4, so "7" sorts before
		/// "3". A name that is not an integer is logged and compared as equal.
		/// </summary>
		public int GridSortCompareFunc(Transform left, Transform right)
		{
			if ( left == right )
			{
				return 0;
			}

			int leftName = 0;
			if( !int.TryParse( left.name, out leftName) )
			{
				Debug.LogError ( string.Format ("failed to int.TryParse( {0} )",left.name) );
				return 0;
			}
			int rightName = 0;
			if( !int.TryParse( right.name, out rightName) )
			{
				Debug.LogError ( string.Format ("failed to int.TryParse( {0} )",right.name) );
				return 0;
			}
			// Do the reverse -> Big number is more close.
			return rightName - leftName;
		}
		
		/// <summary>
		/// 特殊能力表示
		/// </summary>
		public void ShowLocationSkill(Side side, BattleLocationSkill locationSkill)
		{
			// Does nothing for a null or invalid skill; Side.A picks the friend-side wording and
			// any other side the enemy-side wording.
			if(locationSkill != null && locationSkill.IsValid() == true)
			{
				string text_WholeSide = TeldaRel.Localize.Text.Get((side == Side.A) ?
				                                                   "battle.whole_friend_side" :
				                                                   "battle.whole_enemy_side");
				
				string text = TeldaRel.Localize.Text.Get ("battle.location_skill_log",
				                                          text_WholeSide,
				                                          TraitLogParameter.Highlight(locationSkill.GetName()),
				                                          locationSkill.GetSummary());
				
				this.ShowText(text, side);
			}
		}
		
		/// <summary>
		/// 特殊効果表示
		/// </summary>
		public void ShowSpecialFeature(Side side)
		{
			// The summary text is always the first-attack one; only the side wording changes with
			// the side.
			if(side != null)
			{
				string text_Title = TeldaRel.Localize.Text.Get ("specialfeature.name");
				string text_Summary = TeldaRel.Localize.Text.Get ("specialfeature.firstattack_summary");
				string text_Name = TeldaRel.Localize.Text.Get ((side == Side.A) ?
				                                               "battle.some_friend_side" :
				                                               "battle.some_enemy_side" );
				string text = TeldaRel.Localize.Text.Get ("battle.special_feature_log",
				                                          text_Name,
				                                          TraitLogParameter.Highlight(text_Title),
				                                          text_Summary);
				
				this.ShowText(text, side);
			}
		}
		
		/// <summary>
		/// リーダースキル表示
		/// </summary>
		public void ShowLeaderSkill(Side side, BattlePassiveSkillReviser leaderSkill)
		{
			if (leaderSkill != null && leaderSkill.IsValid() && side != null)
			{
				string text_WholeSide = TeldaRel.Localize.Text.Get ((side == Side.A)? 
				                                                    "battle.some_friend_side" : 
				                                                    "battle.some_enemy_side");
				// The skill's battle message, built around the side wording, is joined directly to
				// its summary with no separator.
				string text = leaderSkill.GetBattleMessage(text_WholeSide) + leaderSkill.GetSummary();
				
				this.ShowText(text, side);
			}

		}

		/// <summary>
		/// 特攻 表示
		/// </summary>
		/// <param name="attackingChara">攻撃するキャラ</param>
		/// <param name="defendingChara">攻撃される側のキャラ</param>
		public void ShowKiller(IBattleChara attackingChara, IBattleChara defendingChara)
		{
			if(attackingChara != null && defendingChara != null)
			{
				// Logs only when the attacker has a killer trait against this defender; the line
				// is placed on the attacker's side.
				TraitKiller killer = attackingChara.GetTargetKiller(defendingChara);
				
				if(killer != null )
				{
					string message = TraitLogParameter.GetPlaceHolderReplacedMessage(attackingChara.GetName(), killer);
					this.ShowText(message, attackingChara.GetSide());
				}
			}
		}
		
		/// <summary>
		/// 異常 に関するログの表示
		/// </summary>
		/// <param name="directionType">表示したいログの種類.</param>
		public void ShowStatusLog(IBattleChara victim, AbnormalAndBufDirectionType directionType, AbnormalStateID abnormalStateID, BufID bufID, uint characterTypeEffectID, bool isDeathDamage)
		{
			//　AbnormalAndBufDirectionType
			switch(directionType)
			{
				// Every case logs through ShowBattleTextWithChara, so a null victim shows nothing.
				// With isDeathDamage, every case except CharacterTypeUnitEffect logs nothing, and
				// that case logs its effects as ending instead of starting. Adding a state logs
				// nothing here.
				case AbnormalAndBufDirectionType.AbnormalStateAdd:
					// 実際に異常状態にかかったログを優先。
					break;
				
				case AbnormalAndBufDirectionType.AbnomarlStateResist:
					if(isDeathDamage)
					{
						break;
					}
					string abstateName_Resist = AbnormalStateModelBuilder.BuildByAbnormalStateID(abnormalStateID).Name;
					string message_Resist = TeldaRel.Localize.Text.Get("battle.resist_abnormal_state",TraitLogParameter.Highlight(abstateName_Resist));
					
					this.ShowBattleTextWithChara(message_Resist, victim);
				
					break;

				
				case AbnormalAndBufDirectionType.AbnomarlStateCure:
					if(isDeathDamage)
					{
						break;
					}
					string abstateName_Cure = AbnormalStateModelBuilder.BuildByAbnormalStateID(abnormalStateID).Name;
					string message_Cure = TeldaRel.Localize.Text.Get("battle.cure_abnormal_state",TraitLogParameter.Highlight(abstateName_Cure));
					
					this.ShowBattleTextWithChara(message_Cure, victim);
				
					break;

				case AbnormalAndBufDirectionType.AbnomarlStateCureAll:
					if(isDeathDamage)
					{
						break;
					}
					string message_CureAll = TeldaRel.Localize.Text.Get("battle.cure_abnormal_state_all");
					
					this.ShowBattleTextWithChara(message_CureAll, victim);
				
					break;
					
				
				// Logs nothing, with or without death damage.
				case AbnormalAndBufDirectionType.BufAdd:
					if(isDeathDamage)
					{
						break;
					}
					
					break;
								
				case AbnormalAndBufDirectionType.BufClear:
					if(isDeathDamage)
					{
						break;
					}
					// The buff name comes from BufIDUtil and is highlighted inside the localized
					// buff-end text.
					string message_BufOut = TeldaRel.Localize.Text.Get("battle.buf_end",TraitLogParameter.Highlight(BufIDUtil.GetBufName(bufID)));
					
					this.ShowBattleTextWithChara(message_BufOut, victim);
				
					break;
				
				case AbnormalAndBufDirectionType.CharacterTypeEffect:
					// Needs a victim with a character type; the type supplies the text for the
					// given effect ID.
					if(isDeathDamage || victim==null || victim.CharacterType == null)
					{
						break;
					}
					
					string message_Character = victim.CharacterType.GetLogString(characterTypeEffectID);
					ShowBattleTextWithChara(message_Character, victim);
					break;
					
				case AbnormalAndBufDirectionType.CharacterTypeUnitEffect:
					// 怪力・俊足・異常耐性・死に難さ・幸運
					if(victim == null || victim.CharacterType == null)
					{
						break;
					}
					
					CharacterTypeModel characterType = victim.CharacterType;
					
					List<ICharacterTypeEffect> tolerances = null;
					
					string message = null;
					// Death damage reports the effects as being removed rather than applied.
					bool isApplying = !isDeathDamage;
					Side side = null;
					if(characterType != null)
					{
						side = victim.GetSide();
						tolerances = new List<ICharacterTypeEffect>();
						// Each basic effect gets its own line except tolerance effects, which are
						// gathered and shown after the loop as one combined line.
						foreach(ICharacterTypeEffect effect in characterType.BasicEffects)
						{
							if(effect is AbnormalStateToleranceModel)
							{
								tolerances.Add(effect);
								continue;
							}
							message = CharacterTypeUnitReviser.GetEffectLogString(effect, isApplying, side);
							ShowBattleTextWithChara(message, victim);
						}
						
						// Skipped when there are no tolerance effects, so no empty combined line
						// is shown.
						if(tolerances.Count > 0)
						{
							message = CharacterTypeUnitReviser.GetAbnormalStateToleranceEffectLogString(tolerances,
							                                                                            isApplying,
							                                                                            side);
							ShowBattleTextWithChara(message, victim);
						}
					}

					break;
			}
		}
		
		public void ShowBattleTextWithChara(string message, IBattleChara chara)
		{
			if(chara != null)
			{
				// Prefixes the name and a full-width colon; for example, name "X" and "resisted"
				// give "X：resisted". A null chara shows nothing.
				string message_Now = string.Format("{0}：{1}",chara.GetName(),message);
				ShowText(message_Now,chara.GetSide());
			}
		}
		
		/// <summary>
		/// 特殊メッセージ
		/// </summary>
		public void ShowText(string message, Side side)
		{
			// Only queues the message; it appears on a later Update once the interval timer runs
			// out, and only while the window is open and not stopped.
			preDisplayQueue.Enqueue(new LogParam(message,side));
			
			// Any message opens the window; OpenWindow ignores the call when the window is already
			// open.
			OpenWindow();			
		}
		
		/// <summary>
		/// Logs the character-type effect (a passive skill) that acted on chara this turn, as
		/// ShowStatusLog does for CharacterTypeEffect; an effect with no log text shows nothing.
		/// Nothing in the callers shows what amount does: it is not read.
		/// </summary>
		public void ShowPassiveSkillAction(IBattleChara chara, uint effectID, int amount = 0)
		{
			if (chara == null || chara.CharacterType == null) { return; }
			string message = chara.CharacterType.GetLogString(effectID);
			if (!string.IsNullOrEmpty(message)) { ShowBattleTextWithChara(message, chara); }
		}

		/// <summary>
		/// The first commit plays no passive-skill movie, so nothing sets this; it stays false.
		/// </summary>
		public bool IsPassiveSkillMovieProgress { get; private set; }

		/// <summary>Ends the passive-skill action: no movie is left in progress.</summary>
		public void FinishPassiveSkillAction()
		{
			this.IsPassiveSkillMovieProgress = false;
		}

		/// <summary>Shows at once every line still waiting for its turn.</summary>
		public void QuickScroll()
		{
			// Skips the interval, so all waiting lines are added in one call; ProcessDisplayLog
			// then retires at most one excess line per frame until the count is back to
			// maxLogLine.
			while (preDisplayQueue.Count > 0)
			{
				LogParam logparam = preDisplayQueue.Dequeue();
				DisplayTextInternal(logparam.message, logparam.side);
			}
			// A zero timer lets the next message queued afterwards appear on the next Update.
			this.displayLogWaitTime = 0;
		}

		/// <summary>Turns the tap speed-up back on after a passage that turned it off.</summary>
		public void RefreshSpeedUp()
		{
			this.enableSpeedUp = true;
		}

		private void DisplayTextInternal(string message, Side side)
		{
			BattleLogLine logLine = GetLogLine();
			
			// When the prefab cannot be instantiated, the message is dropped.
			if(logLine != null)
			{
				this.logLineCount++;
				// Pooled lines are renamed as well, so the newest line always has the largest
				// number.
				logLine.name = logLineCount.ToString();
				logLine.Initialize();
				logLine.gameObject.SetActive(true);
				
				logLine.ShowText(message, side);
				
				Vector3 transformPosition = this.transform.position;
				// The line starts 0.05 above the window's position before grid.Reposition lays the
				// children out.
				transformPosition.y = transformPosition.y + 0.05f;
				
				logLine.gameObject.transform.position = transformPosition;
				
				// スクロール用
				this.grid.Reposition();
				
				// Enqueued last, which keeps the oldest line at the head of displayQueue.
				this.displayQueue.Enqueue(logLine);
			}
		}

		/// <summary>
		/// ログ用の枠を表示する
		/// </summary>
		public void OpenWindow()
		{
			// Fades the alpha to 1 over 0.3 seconds; repeated calls while open are ignored.
			if(this.isOpen == false)
			{
				this.isOpen = true;
				if(this.tweenAlpha != null)
				{
					GameObject.DestroyImmediate(this.tweenAlpha);
					this.tweenAlpha = null;
				}
				this.tweenAlpha = TweenAlpha.Begin(gameObject, 0.3f, 1.0f);
			}
		}

		/// <summary>
		/// ログ用の枠を閉じる
		/// </summary>
		
		public void CloseWindow()
		{
			// Fades the alpha to 0 over 0.3 seconds; once closed, Update stops, and queued
			// messages wait until ShowText or OpenWindow reopens the window.
			if(isOpen == true)
			{
				isOpen = false;
				if(this.tweenAlpha != null)
				{
					GameObject.DestroyImmediate(this.tweenAlpha);
					this.tweenAlpha = null;
				}
				this.tweenAlpha = TweenAlpha.Begin(gameObject, 0.3f, 0);
			}
		}
		
		/// <summary>
		/// ログの表示に必要なオブジェクトを取得する
		/// </summary>
		private BattleLogLine GetLogLine()
		{
			// Pooled lines are used first and moved back under the grid; the prefab is only
			// instantiated when the pool is empty.
			if(lineCache.Count > 0)
			{
				BattleLogLine result = lineCache.Dequeue();
				result.gameObject.transform.parent = grid.transform;
				return result;
			}
			else
			{
				GameObject resultObj = NGUITools.AddChild(grid.gameObject, logLinePrefab.gameObject);
				
				if(resultObj == null)
				{
					Debug.LogError (string.Format("failed to NGUITools.AddChild( {0}, {1} )",logLinePrefab, logLinePrefab));
					return null;
				}
				
				return resultObj.GetComponent<BattleLogLine>();
			}
		}
		
		private float displayLogWaitTime;
		private void Update()
		{
			// Nothing advances while the window is closed or IsStop is true.
			if (isOpen == true && this.isStop == false)
			{
				float speedScale = 1.0f;
				// Holding the screen with speed-up on makes both the interval timer and line
				// ageing run 1.5 times faster.
				if (this.isScreenTapped && this.EnableSpeedUp) { speedScale = 1.5f; }
				
				ProcessPreDisplayLog( speedScale );
				
				if (displayQueue.Count > 0)
				{
					float _maxDisplayTime = this.maxDisplayTime;
					if (this.isScreenTapped && this.EnableSpeedUp)
					{
						// With the defaults of 0.1 and 5 lines, this gives 0.1 * 5 * 1.2 = 0.6
						// seconds instead of 3.0, so lines clear much sooner while the screen is
						// held.
						_maxDisplayTime = this.displayLogInterval * this.maxLogLine * 1.2f;
					}
					
					ProcessDisplayLog( _maxDisplayTime, speedScale );
				}
			}
		}
		
		private void ProcessPreDisplayLog(float speedScale = 1.0f)
		{
	
			// Counts down by scaled frame time, clamped at 0. For example, with interval 0.1 and
			// 1/60 s frames, speedScale 1.5 takes off 0.025 per frame and so needs 4 frames
			// instead of about 6.
			this.displayLogWaitTime = Mathf.Max(this.displayLogWaitTime - Time.deltaTime * speedScale, 0);
			
			// At most one message moves per frame, even after a long pause.
			if (this.displayLogWaitTime <= 0 && preDisplayQueue.Count > 0)
			{
				LogParam logparam = preDisplayQueue.Dequeue();
				
				DisplayTextInternal(logparam.message, logparam.side);
				
				this.displayLogWaitTime = this.displayLogInterval;
			}
		}
		
		private void ProcessDisplayLog(float _maxDisplayTime, float speedScale = 1.0f)
		{
			// Retires only the oldest excess line per frame, so an overflow of several lines takes
			// several frames to clear.
			if (displayQueue.Count > maxLogLine)
			{
				ToDisableLine(displayQueue.Dequeue());
			}
			
			foreach (BattleLogLine logLine in displayQueue)
			{
				logLine.DisplayTime += Time.deltaTime * speedScale;
			}
			// Checks from the oldest line and stops at the first one still inside the limit, since
			// lines behind it were shown later and are younger.
			while (maxDisplayTime >= 0)
			{
				if (displayQueue.Count == 0) { break; }
				
				BattleLogLine logLine = displayQueue.Peek();
				if (logLine.DisplayTime > _maxDisplayTime)
				{
					ToDisableLine(displayQueue.Dequeue());
				}
				else
				{
					break;
				}
			}
			
			// When the queue is exactly full, SetHalfAlpha is called once on the oldest line,
			// guarded by isHalfAlpha, marking it as the next to go.
			if (displayQueue.Count == maxLogLine)
			{
				BattleLogLine logLine = displayQueue.Peek();
				
				if (logLine.isHalfAlpha == false)
				{
					logLine.SetHalfAlpha();
				}
			}
			
			// Lines are pooled in retirement order and only once their alpha is at or below 0.005,
			// so a line still fading holds back the lines behind it.
			while (true)
			{
				if (deletingQueue.Count == 0) { break; }
				
				BattleLogLine logLine = deletingQueue.Peek();
				if (logLine.Alpha <= 0.005f)
				{
					ToCacheLine(deletingQueue.Dequeue());
				}
				else
				{
					break;
				}
			}
		}
		
		private void ToDisableLine(BattleLogLine logLine)
		{
			// The line stays active so its fade can be seen; ToCacheLine hides it later.
			logLine.SetZeroAlpha();
			deletingQueue.Enqueue(logLine);
		}
		
		private void ToCacheLine(BattleLogLine logLine)
		{		
			// Hidden and moved under cacheParent so the grid no longer lays it out; Reposition
			// then closes the gap it left.
			logLine.gameObject.SetActive(false);
			logLine.gameObject.transform.parent = this.cacheParent.transform;
			
			lineCache.Enqueue(logLine);
			
			// スクロール用
			this.grid.Reposition();
		}

		/// <summary>
		/// TapAction 初期化
		/// </summary>
		private void InitScreenTapFastFoward()
		{
			if (BattleEventHandler.Instance != null)
			{
				BattleEventHandler.Instance.EventScreenTapListener += OnTappedScreenFastFoward;
			}
		}

		/// <summary>
		/// TapAction でログスピードアップ
		/// </summary>
		/// <param name="tapEvent"></param>
		private void OnTappedScreenFastFoward(BattleScreenTapEvent tapEvent)
		{
			// Unity's overloaded equality reports a destroyed component as null, so events that
			// arrive after destruction are ignored.
			if (this == null || this.gameObject == null) { return; }
			
			// Any event other than RELEASE counts as the screen being held.
			if (tapEvent == BattleScreenTapEvent.RELEASE)
			{
				isScreenTapped = false;
			}
			else
			{
				isScreenTapped = true;
			}
		}
	}
}
