/*
 * Tracks one helper character for a battle and brings it in once, when fewer than five characters
 * are alive. TryAddHelper places the helper in a free slot if the unit has fewer than five
 * characters. Otherwise it swaps the helper in for the dead character with the highest slot ID. In
 * both cases it records the helper's slot under the attacking or defending side and moves the
 * status forward. TryRevertAddHelper undoes only a replacement: it rebuilds the dead character at
 * full life and clears both slot records. It also sets the status back so that the helper can
 * appear again.
 */
using Landetix.Model;
using System;
using System.Collections.Generic;

namespace Landetix.Model.Battle
{
	public class HelperAppearanceInfo
	{
		public HelperAppearanceInfo(
			BattleChara helperChara,
			BattleChara replacedChara)
		{
			this.HelperChara = helperChara;
			this.ReplacedChara = replacedChara;
		}

		/// <summary>
		/// 出現したヘルパー
		/// </summary>
		public BattleChara HelperChara { get; private set; }

		/// <summary>
		/// 置き換えられた死亡キャラ
		/// </summary>
		public BattleChara ReplacedChara { get; private set; }
	}

	/// <summary>
	/// 戦闘・防衛時に登場するヘルプキャラの状態を管理するクラス。
	/// 
	/// ヘルプの出現条件は以下。
	///   
	///   １、生存キャラ人数が5人未満になる
	///   ２、ヘルプ枠へ登録されているキャラが存在している
	///   ３、すでにヘルプ登場済みでない
	///   
	/// 例１) 所持キャラ人数0人 + ヘルプキャラ装備済み + 未出現 ⇒ ヘルプキャラ出現
	/// 例２) 生存キャラ人数0～4人 + ヘルプキャラ装備済み + 未出現 ⇒ ヘルプキャラ出現
	/// 例３) 生存キャラ人数5人以上 ⇒ ヘルプキャラ出現しない
	/// 
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// Status moves in these steps. NotExist is set when there is no helper data and never
		/// changes. NotAppeared lasts until TryAddHelper succeeds, which sets Added or Replcaced.
		/// Only TryRevertAddHelper returns to NotAppeared, and it does so only from Replcaced.
		/// </summary>
		private enum HelperStatus
		{
			/// <summary>
			/// ヘルプが存在しない
			/// </summary>
			NotExist,

			/// <summary>
			/// ヘルプが登場していない
			/// </summary>
			NotAppeared,
			
			/// <summary>
			/// ヘルプが新たに出現した
			/// </summary>
			Added,

			/// <summary>
			/// ヘルプが死亡キャラと置き換わった
			/// </summary>
			Replcaced
		}

		private Side attackingSide;

		public CharacterData HelperCharacterData;
		private CharacterData replcaedDeadCharaData;
		private Helper.HelperStatus helperStatus;

		public Helper(CharacterData helperCharacterData, Side attackingSide)
		{
			HelperCharacterData = helperCharacterData;
			// Keeps a clone of the side. RecordHelperSlotID compares the helper's side with it
			// using ==, and that decides which slot record receives the helper's slot ID.
			this.attackingSide = attackingSide.Clone();

			if (HelperCharacterData != null)
			{
				helperStatus = HelperStatus.NotAppeared;
			}
			else
			{
				helperStatus = HelperStatus.NotExist;
			}
		}

		/// <summary>
		/// 攻撃側がヘルパー追加・戦闘不能キャラに置き換えを行っていたらヘルパーキャラのスロットIDを格納して返す。
		/// 行っていなかったらnullを返す。
		/// </summary>
		public byte? AttackingUnitHelperCharacterSlotID { get; private set; }

		/// <summary>
		/// 防衛側がヘルパー追加・戦闘不能キャラに置き換えを行っていたらヘルパーキャラのスロットIDを格納して返す。
		/// 行っていなかったらnullを返す。
		/// </summary>
		public byte? DefendingUnitHelperCharacterSlotID { get; private set; }

		/// <summary>
		/// ヘルプキャラを出現させたかを返す
		/// </summary>
		public bool IsAppeared
		{
			get
			{
				return (helperStatus == HelperStatus.Added || helperStatus == HelperStatus.Replcaced);
			}
		}

		/// <summary>
		/// ヘルプキャラを出現させていないならtrue、出現させていたらfalseを返す。
		/// </summary>
		public bool IsRemained
		{
			get
			{
				return helperStatus == HelperStatus.NotAppeared;
			}
		}

		/// <summary>
		/// エネミーヘルプが登場できるヘルプスロットがあれば生存キャラの５人目として追加する。
		/// 追加できなければ、死んでいる最もIDの大きいキャラクターと置き換える。
		/// ヘルプが登場する条件は「生存キャラが５人未満かつヘルプが出現していない状態」。
		/// </summary>
		public HelperAppearanceInfo TryAddHelper(BattleUnitModel userUnit, BattleRandom rand)
		{
			// ヘルプキャラが登場できない状態かチェック
			if (IsRemained == false)
			{
				// Covers both a missing helper and a helper that has already appeared.
				return null;
			}

			int aliveCharaCount = userUnit.GetAliveCharas().Count;

			// 登場条件を満たしているか確認
			if (aliveCharaCount >= 5)
			{
				// Example: 5 alive gives no helper. 3 alive out of 5 characters leads to a
				// replacement, and 3 alive out of 3 characters leads to an addition.
				return null;
			}

			List<BattleChara> battleCharas = userUnit.GetCharas();

			// ヘルプキャラを出現させる
			if (battleCharas.Count < 5)
			{
				return AddHelpChara(userUnit, rand);
			}
			else
			{
				// With at least five characters but fewer than five alive, at least one character
				// is dead, so the replacement has a candidate to take.
				return ReplaceDeadCharaWithHelperChara(userUnit, rand);
			}
		}

		/// <summary>
		/// バトルシーケンス中にTryAddHelperで、キャラクター追加もしくは置き換えが行われていた場合、
		/// バトル開始時の状態にもどす。
		/// （バトルシーケンス中でヘルパーを出現させられたかどうかで、戦闘終了後の処理を分けられないため）
		/// </summary>
		public BattleChara TryRevertAddHelper(BattleRandom rand, bool isValidAI)
		{
			// An added helper is left in place here; only a replacement is reverted.
			if (helperStatus != HelperStatus.Replcaced)
			{
				return null;
			}

			if (replcaedDeadCharaData == null)
			{
				Debug.LogError(string.Format("event though helper status is {0}, replcaedDeadCharaData is null",
					helperStatus));
				return null;
			}

			// HPを全回復させておく
			replcaedDeadCharaData.CurrentLife = replcaedDeadCharaData.MaxLife;

			// 死亡状態を復活させる
			BattleChara deadChara = BattleCharaBuilder.BuildByCharacterData(replcaedDeadCharaData);
			// The rebuilt character is a new object made from the stored snapshot, with life
			// already set to its maximum. The caller has to put it back into the unit.
			deadChara.SetBattleRandom(rand);

			// AIが有効でない場合は無効化しておく
			if (isValidAI == false)
			{
				deadChara.InvalidateAI();
			}

			// ヘルプの状態と登場の記録を元に戻す
			helperStatus = HelperStatus.NotAppeared;
			// Both the attacking and the defending slot records are cleared, not only the record
			// for the side that had the helper.
			RevertRecordHelperSlotID();
			return deadChara;
		}

		private HelperAppearanceInfo AddHelpChara(BattleUnitModel userUnit, BattleRandom rand)
		{
			List<BattleChara> battleCharas = userUnit.GetCharas();

			// This writes the SlotID into the shared HelperCharacterData object. After a call it
			// holds whichever slot was assigned last.
			this.HelperCharacterData.SlotID = GetUnusedSlotID(battleCharas);

			BattleChara helperChara = BattleCharaBuilder.BuildByCharacterData(this.HelperCharacterData);
			// キャラクターに乱数を与える
			helperChara.SetBattleRandom(rand);

			userUnit.AddHelperChara(helperChara);

			RecordHelperSlotID(helperChara.GetSide(), helperChara.SlotID);

			helperStatus = HelperStatus.Added;

			return new HelperAppearanceInfo(helperChara, null);
		}

		/// <summary>
		/// ヘルプスロットキャラのスロットIDを記録しておく
		/// </summary>
		private void RecordHelperSlotID(Side helperSide, byte helperSlotID)
		{
			if (helperSide == attackingSide)
			{
				this.AttackingUnitHelperCharacterSlotID = helperSlotID;
			}
			else
			{
				this.DefendingUnitHelperCharacterSlotID = helperSlotID;
			}
		}

		/// <summary>
		/// ヘルプキャラのスロットIDの記録をクリアする
		/// </summary>
		private void RevertRecordHelperSlotID()
		{
			AttackingUnitHelperCharacterSlotID = null;
			DefendingUnitHelperCharacterSlotID = null;
		}

		private HelperAppearanceInfo ReplaceDeadCharaWithHelperChara(BattleUnitModel userUnit, BattleRandom rand)
		{
			List<BattleChara> battleCharas = userUnit.GetCharas();

			BattleChara deadChara = null;
			// Because the search starts at 0 and uses a strict greater-than, the dead character
			// with the largest slot ID above zero wins. For example, dead characters in slots 2
			// and 4 give slot 4.
			byte lastDeadSlotID = 0;

			// 戦闘不能キャラクターのうちスロットIDの最も大きいキャラを探す
			foreach (BattleChara chara in battleCharas)
			{
				if (chara.IsAlive())
				{
					continue;
				}

				byte slotID = chara.SlotID;
				if (slotID > lastDeadSlotID)
				{
					deadChara = chara;
					lastDeadSlotID = slotID;
				}
			}

			if (deadChara == null)
			{
				throw new Exception("Could not find any dead charas!");
			}

			// The dead character's data is snapshotted before the swap so that TryRevertAddHelper
			// can rebuild it later.
			replcaedDeadCharaData = deadChara.MakeCharacterData(false);

			// 置き換えられる戦闘不能キャラのスロットIDと同じスロットIDを設定
			HelperCharacterData.SlotID = deadChara.SlotID;

			BattleChara helperChara = BattleCharaBuilder.BuildByCharacterData(HelperCharacterData);
			// キャラクターに乱数を与える
			helperChara.SetBattleRandom(rand);

			userUnit.ReplaceDeadCharaWithHelperChara(deadChara, helperChara);

			RecordHelperSlotID(helperChara.GetSide(), helperChara.SlotID);

			helperStatus = HelperStatus.Replcaced;

			return new HelperAppearanceInfo(helperChara, deadChara);
		}

		/// <summary>
		/// 未使用のスロットIDを返す。
		/// </summary>
		/// <param name="charas"></param>
		/// <returns></returns>
		private byte GetUnusedSlotID(List<BattleChara> charas)
		{
			HashSet<byte> unusedSlotIDs = new HashSet<byte>();

			foreach (BattleChara chara in charas)
			{
				unusedSlotIDs.Add(chara.SlotID);
			}

			// Searches from 5 down to 1, so the highest free slot is used. For example, with slots
			// 1, 2, 3 and 5 taken, the result is 4. Slot 0 is never returned.
			for (byte id = 5; id >= 1; id--)
			{
				if (unusedSlotIDs.Contains(id) == false)
				{
					return id;
				}
			}

			// Reached only when slots 1 to 5 are all taken.
			throw new Exception("Could not find unused slotID.");
		}
	}
}
