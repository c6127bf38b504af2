/*
 * Fans battle UI commands out to every character status manager registered through AddGrid, in the
 * order they were added. Some commands go to every manager. Others are filtered by the runtime
 * type of the manager (BattleCharaGrid or BattleCharaSelector), by its Side, or by both, and any
 * manager that does not match is skipped. Query methods either gather statuses from all matching
 * managers or return the answer of the first match, with 0, -1 or null when nothing matches.
 * Adding the same manager twice makes every command reach it twice and duplicates its statuses in
 * the gathered lists.
 */
using UnityEngine;
using System.Collections.Generic;

using Landetix.Model.Battle;
using Landetix.GameComponent.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// BattleCharaStatusのThemeに対して、命令をまとめて送るクラス
	/// </summary>
	public class BattleCharaStatusCommandDispatcher
	{
		/// <summary>
		/// Registered managers in insertion order; this order decides which manager answers the
		/// first-match queries below.
		/// </summary>
		private List<BattleCharaStatusManagerBase> charaGrids = new List<BattleCharaStatusManagerBase>();
		
		/// <summary>
		/// BattleGridを追加する
		/// </summary>
		public void AddGrid(BattleCharaStatusManagerBase statusManger)
		{
			// No duplicate or null check; a null entry would throw in every loop below.
			charaGrids.Add(statusManger);
		}

		/// <summary>
		/// エフェクト用処理
		/// </summary>
		public void PreProcessOneTurn()
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				grid.PreProcessOneTurn();
			}
		}

		/// <summary>
		/// エフェクト用処理
		/// </summary>
		public void PostProcessOneTurn()
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				grid.PostProcessOneTurn();
			}
		}

		/// <summary>
		/// ターン終了にバフなどのアイコン表示を更新する
		/// </summary>
		public virtual void OpenAbnormalAndBufIcons()
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				// Always opens the icons (true); nothing in this class closes them again.
				grid.SetAbnormalAndBufIconsOpenClose(true);
			}
		}

		/// <summary>
		/// 全キャラのターゲット相性を表示する
		/// </summary>
		public void UpdateTargetAttirbuteMatch()
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaGrid)
				{
					(grid as BattleCharaGrid).UpdateTargetAttirbuteMatch();
				}
			}
		}

		// 選択可表示を切り替える
		public void SetSelectable(bool isSelectable)
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaGrid)
				{
					(grid as BattleCharaGrid).SetSelectable(isSelectable);
				}
			}
		}

		/// <summary>
		/// Sideを指定して選択可表示を切り替える
		/// </summary>
		public void SetSelectable(bool isSelectable, Side side)
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				// Side is checked first, so a grid of the wrong side is skipped whatever its type.
				if (grid.GetSide() != side) { continue; }

				if (grid is BattleCharaGrid)
				{
					(grid as BattleCharaGrid).SetSelectable(isSelectable);
				}
			}
		}

		/// <summary>
		/// SkillのGuide表示
		/// </summary>
		public void ShowSkillGuideOnce()
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaSelector)
				{
					(grid as BattleCharaSelector).ShowSkillGuideOnce();
				}
			}
		}

		/// <summary>
		/// キャラクター選択カーソルにスキル発動時の演出を行う（アイコンエフェクト）
		/// </summary>
		public void OnCharaSelectOnlySkillInputEffect(Side side, int battleCharaId, bool isSkill)
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaGrid)
				{
					BattleCharaGrid cGrid = grid as BattleCharaGrid;
					if (cGrid.GetSide() == side)
					{
						cGrid.OnCharaSelectSkillInputEffect(battleCharaId, isSkill);
					}
				}
			}
		}

		/// <summary>
		/// キャラクター選択カーソルを表示する
		/// </summary>
		public void OnCharaSelect(Side side, int battleCharaId, bool isSkill)
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaGrid)
				{
					BattleCharaGrid cGrid = grid as BattleCharaGrid;
					if (cGrid.GetSide() == side)
					{
						cGrid.OnCharaSelect(battleCharaId, isSkill);
					}
				}
			}
		}

		/// <summary>
		/// SkillAvailableなキャラにエフェクト
		/// </summary>
		public void UpdateSkillAvailableEffect()
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaGrid)
				{
					(grid as BattleCharaGrid).UpdateSkillAvailableEffect();
				}
			}
		}

		/// <summary>
		/// Statusの数
		/// </summary>
		public int GetStagedCharaNum(Side side)
		{
			// Only the first BattleCharaGrid on the given side is asked; a second grid on the same
			// side is never counted.
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaGrid)
				{
					BattleCharaGrid cGrid = grid as BattleCharaGrid;
					if (cGrid.GetSide() == side)
					{
						return cGrid.GetStagedCharaNum();
					}
				}
			}

			// 0 when no BattleCharaGrid of that side is registered.
			return 0;
		}

		/// <summary>
		/// 指定したSideで現在押されている位置のインデックス
		/// </summary>
		public int GetCurrentPushPositionIndex(Side side)
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaGrid)
				{
					BattleCharaGrid cGrid = grid as BattleCharaGrid;
					if (cGrid.GetSide() == side)
					{
						return cGrid.GetCurrentPushPositionIndex();
					}
				}
			}

			// -1 when no BattleCharaGrid of that side is registered, and this value is then passed
			// on by UpdateEnemeyTargetMark.
			return -1;
		}

		/// <summary>
		/// 全てのStatus
		/// </summary>
		public List<BattleCharaStatusBase> GetAllStatusBase()
		{
			List<BattleCharaStatusBase> ret = new List<BattleCharaStatusBase>();

			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				// Concatenates each manager's list in registration order; every call builds a new
				// list.
				ret.AddRange(grid.GetAllStatusBase());
			}

			return ret;
		}

		/// <summary>
		/// 指定したSideの全てのStatus
		/// </summary>
		public List<BattleCharaStatusBase> GetSideStatusBase(Side side)
		{
			List<BattleCharaStatusBase> ret = new List<BattleCharaStatusBase>();

			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid.GetSide() == side)
				{
					ret.AddRange(grid.GetAllStatusBase());
				}
			}

			return ret;
		}

		/// <summary>
		/// 敵にターゲットマーカの表示更新を行う
		/// </summary>
		public void UpdateEnemeyTargetMark()
		{
			// The Side A press index drives the marks drawn on Side B managers, so the two sides
			// must be registered for the mark to follow the pressed slot.
			int currFrindPos = GetCurrentPushPositionIndex(Side.A);

			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid.GetSide() == Side.B)
				{
					// The base class implementation of UpdateTargetMark does nothing, so only
					// managers that override it react.
					grid.UpdateTargetMark(currFrindPos);
				}
			}
		}

		/// <summary>
		/// 敵のターゲットマーカの有効・無効を切り替える
		/// </summary>
		public void SetEnableTargetMark(bool isEnable)
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				// Like UpdateEnemeyTargetMark, only Side B managers are told.
				if (grid.GetSide() == Side.B)
				{
					grid.SetEnableTargetMark(isEnable);
				}
			}
		}

		/// <summary>
		/// 指定した側のステータスを全て回復する
		/// </summary>
		/// <param name="side"></param>
		public void RecoverStatusAll(Side side)
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid.GetSide() != side) { continue; }
				// Both filters must pass: right side and a BattleCharaGrid.
				if (!(grid is BattleCharaGrid)) { continue; }

				(grid as BattleCharaGrid).RecoveryAll();
			}
		}

		/// <summary>
		/// パーティクルの再生を再開
		/// </summary>
		public void ResumeParticles()
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				grid.ResumeParticles();
			}
		}

		/// <summary>
		/// パーティクルの再生を一時停止
		/// </summary>
		public void SuspendParticles()
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				grid.SuspendParticles();
			}
		}

		/// <summary>
		/// 演出待機判定が真か？
		/// </summary>
		public bool IsThereAnyDeadAnimation
		{
			get
			{
				bool ret = false;
				foreach (BattleCharaStatusManagerBase grid in charaGrids)
				{
					// Stops at the first manager reporting a pending death animation; the base
					// class reports false unless overridden.
					if (grid.IsThereAnyDeadAnimation)
					{
						ret = true;
						break;
					}
				}
				return ret;
			}
		}


		/// <summary>
		/// キャラ選択をスキル入力のみにする
		/// </summary>
		public void SetOnlySkillInput(System.Action inputtedCallback)
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaSelector)
				{
					(grid as BattleCharaSelector).SetOnlySkillInput(inputtedCallback);
				}
			}
		}

		/// <summary>
		/// 通常入力
		/// </summary>
		public void SetOnlyNormalInput()
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaSelector)
				{
					(grid as BattleCharaSelector).SetOnlyNormalInput();
				}
			}
		}

		/// <summary>
		/// 死亡したキャラを助っ人キャラで置き換える。置き換えに使用したボタンを返す
		/// </summary>
		public BattleCharaSelectorButton ReplaceDeadCharaWithHelperChara(
			IBattleChara deadChara,
			IBattleChara helperChara,
			System.Action onFinishAnimation)
		{
			foreach (BattleCharaStatusManagerBase grid in charaGrids)
			{
				if (grid is BattleCharaSelector)
				{
					// Returns the first selector's result without trying later selectors, even if
					// that result is null.
					return (grid as BattleCharaSelector).ReplaceDeadCharaWithHelperChara(deadChara, helperChara, onFinishAnimation);
				}
			}
			// Reached only when no BattleCharaSelector is registered; onFinishAnimation is then
			// never invoked here.
			return null;
		}

		/// <summary>
		/// Character詳細表示を開いたときの処理
		/// </summary>
		public void OnOpenSimpleCharaDetail(IBattleChara focusChara)
		{
			foreach (BattleCharaStatusManagerBase statusManager in charaGrids)
			{
				if (statusManager is BattleCharaGrid)
				{
					(statusManager as BattleCharaGrid).OnOpenSimpleCharaDetail(focusChara);
				}
			}
		}

		/// <summary>
		/// Character詳細を閉じたときの処理
		/// </summary>
		public void OnCloseSimpleCharaDetail()
		{
			foreach (BattleCharaStatusManagerBase statusManager in charaGrids)
			{
				if (statusManager is BattleCharaGrid)
				{
					(statusManager as BattleCharaGrid).OnCloseSimpleCharaDetail();
				}
			}
		}
	}
}
