using System;
using System.Collections.Generic;
using UnityEngine;
using Landetix.GameComponent.WarField.Model;
using Landetix.Model.Character;
using Landetix.Model.Clan;
using Landetix.Model.Battle;
using Landetix.Dao.MasterData;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.NPCWarField.Model
{
	/// <summary>
	/// Character interface.
	/// </summary>
	public interface ICharacter : IModelBase
	{
		/// <summary>
		/// System generated data item ID.
		/// </summary>
		uint ID { get; }

		/// <summary>
		/// 武将のID
		/// </summary>
		uint CharacterID { get; }

		/// <summary>
		/// Name of character.
		/// </summary>
		string Name { get; }

		/// <summary>
		/// 直近のLife.
		/// </summary>
		uint LastLife { get; }

		/// <summary>
		/// 現在のLife.
		/// </summary>
		uint CurrentLife { get; }

		/// <summary>
		/// Max Life.
		/// </summary>
		uint MaxLife { get; }

		/// <summary>
		/// Slot ID of a deck.
		/// </summary>
		byte SlotID { get; }

		/// <summary>
		/// Attribute of character.
		/// </summary>
		uint AttributeID { get; }

		/// <summary>
		/// Rarity of character.
		/// </summary>
		uint Rarity { get; }

		/// <summary>
		/// レベル
		/// </summary>
		uint Lv { get; }

		/// <summary>
		/// マックスレベル
		/// </summary>
		uint MaxLv { get; }

		/// <summary>
		/// 現在経験値
		/// </summary>
		int ExpForCurrentLv { get; }

		/// <summary>
		/// 最大経験値
		/// </summary>
		int MaxExpForCurrentLv { get; }

		/// <summary>
		/// 実効ライフ
		/// </summary>
		uint EffectiveLife { get; }
		
		/// <summary>
		/// 実効ATK
		/// </summary>
		uint EffectiveAtk { get; }
		
		/// <summary>
		/// 実効DEF
		/// </summary>
		uint EffectiveDef { get; }
		
		/// <summary>
		/// 実効WIS
		/// </summary>
		uint EffectiveWis { get; }

		/// <summary>
		/// Attack.
		/// </summary>
		uint Atk { get; }

		/// <summary>
		/// Defense.
		/// </summary>
		uint Def { get; }

		/// <summary>
		/// Wisdom.
		/// </summary>
		uint Wis { get; }
		
		/// <summary>
		/// 武力ランクマスター
		/// </summary>
		CharacterParameterRankModel AtkRank { get; }
		
		/// <summary>
		/// DFランクマスター
		/// </summary>
		CharacterParameterRankModel DefRank { get; }
		
		/// <summary>
		/// WISランクマスター
		/// </summary>
		CharacterParameterRankModel WisRank { get; }

		/// <summary>
		/// 特技 モデル
		/// </summary>
		TraitModel Trait { get; }
		
		/// <summary>
		/// 状態異常の相性
		/// </summary>
		IResistance Resistance {	get; }
		
		/// <summary>
		/// 状態異常攻撃
		/// </summary>
		List<AbnormalStateID> AbnormalStateAttacks { get; }

		/// <summary>
		/// Luck.
		/// </summary>
		uint Luck { get; }

		/// <summary>
		/// Battle AI ID.
		/// </summary>
		uint BattleAIID { get; }

		/// <summary>
		/// 所属.
		/// </summary>
		uint BelongingTo { get; }

		/// <summary>
		/// 氏族.
		/// </summary>
		ClanModel Clan { get; }
		
		/// <summary>
		/// 現在の職
		/// </summary>
		uint JobID { get; }
		
		/// <summary>
		/// 現在のSkillゲージ
		/// </summary>
		int CurrentBtlSklGauge { get; }
		
		/// <summary>
		/// スキルゲージの最大値
		/// </summary>
		uint MaxBtlSklGauge { get; }	
		
		/// <summary>
		/// 武将タイプ.
		/// </summary>
		uint CurrentCharacterTypeID { get; }
		
		/// <summary>
		/// 武将タイプの成熟度
		/// </summary>
		int CurrentCharacterTypeMaturity { get; }

		/// <summary>
		/// 諸々の初期化.
		/// </summary>
		void PostInitialize(IWarField warField, IPlayer player, IDeck deck, IUnit unit);

		/// <summary>
		/// Damage character by amount.
		/// </summary>
		/// <param name='amount'>
		/// Amount.
		/// </param>
		void Damage(int amount);

		/// <summary>
		/// Recover life by amount.
		/// </summary>
		/// <param name='amount'>
		/// Amount.
		/// </param>
		int RecoverLife(int amount);
		
		/// <summary>
		/// ライフを全快する
		/// </summary>
		bool RecoverLifeFully();
		
		/// <summary>
		/// 現在のBattle Skill Gaugeをセットする
		/// </summary>
		/// <param name='value'>
		/// 現在のSkillゲージ.
		/// </param>
		void SetCurrentBtlSklGauge(int value);
		
		/// <summary>
		/// セーブデータを読み込む.
		/// </summary>
		void LoadSaveData(Dictionary<string, object> saveData);

		/// <summary>
		/// セーブデータを作成する.
		/// </summary>
		/// <returns>
		/// セーブデータ
		/// </returns>
		Dictionary<string, object> ToSaveData();
	}
}
