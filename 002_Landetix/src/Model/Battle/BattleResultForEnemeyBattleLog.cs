/*
 * Per-battle statistics laid out to match the keys in the comment block below. BattleLogger fills
 * the counts once at battle start; the winning side, skill ids and combo records are written
 * during the battle. AddResistsCount and AddKillerCount map a state or a killer position to its
 * numbered counter. RecordComboSkill appends to a comma-separated string, and Copy transfers every
 * field.
 */
using System.Collections.Generic;

using Landetix.Model.Character.Trait;

namespace Landetix.Model.Battle
{
	
	public class BattleResultForEnemeyBattleLog {
		/**
			{\"attack_first_flag\" : 0/1,
				\"passiveSkillIDNum\" : 数値,
				\"resists1Num\" : 数値,
				\"resists2Num\" : 数値,
				\"resists3Num\" : 数値,
				\"resists4Num\" : 数値,
				\"resists5Num\" : 数値,
				\"resists6Num\" : 数値,
				\"killer1Num\" : 数値,
				\"killer2Num\" : 数値,
				\"result\" : 1/2,
				\"leaderSkill\" : 0/1,
				\"specialAttackId\" : 数値,
				\"skillId11\" : 数値,
				\"skillId12\" : 数値,
				\"skillId13\" : 数値,
				\"skillId14\" : 数値,
				\"skillId15\" : 数値,
				\"skillId21\" : 数値,
				\"skillId22\" : 数値,
				\"skillId23\" : 数値,
				\"skillId24\" : 数値,
				\"skillId25\" : 数値,
				\"comboSkill\" : \"ターン数,キャラ1のID,キャラ2のID,キャラ3のID\",
		    	\"isAuto\" : 0/1	//０が手動、１がオート（追加：2012/8/6）
		        }
        */
		
		public int attack_first_flag;	//初回攻撃（モンスター1向けにサーバへ送る情報）
		
		public int passiveSkillIDNum;	//発動したキャラクターパッシブの数（モンスター2向けに送る情報）
		
		public int resists1Num;		//耐性発動数
		public int resists2Num;
		public int resists3Num;
		public int resists4Num;
		public int resists5Num;
		public int resists6Num;
		
		public int killer1Num;		//特攻発動数
		public int killer2Num;
		
		public int result;			//勝敗

		public int leaderSkill;		//リーダースキルの有無
		public int specialAttackId;		//超必殺技を使用したか
		
		public int skillId11;	//技使用回数
		public int skillId12;	//技使用回数
		public int skillId13;	//技使用回数
		public int skillId14;	//技使用回数
		public int skillId15;	//技使用回数
		
		public int skillId21;	//技使用回数
		public int skillId22;	//技使用回数
		public int skillId23;	//技使用回数
		public int skillId24;	//技使用回数
		public int skillId25;	//技使用回数

		public string comboSkill = string.Empty;	//合体技が発動したターン数

		public int isAuto;						//０が手動、１がオート（追加：2012/8/6）
		
		public BattleResultForEnemeyBattleLog () {
		}
		
		/// <summary>
		/// A null source leaves this log unchanged. A null or empty comboSkill is copied as an
		/// empty string, so comboSkill is never null after a copy.
		/// </summary>
		public void Copy ( BattleResultForEnemeyBattleLog src ) {
			if ( null != src ) {
				attack_first_flag = src.attack_first_flag;
			
				passiveSkillIDNum = src.passiveSkillIDNum;
				
				resists1Num = src.resists1Num;
				resists2Num = src.resists2Num;
				resists3Num = src.resists3Num;
				resists4Num = src.resists4Num;
				resists5Num = src.resists5Num;
				resists6Num = src.resists6Num;
				
				killer1Num = src.killer1Num;
				killer2Num = src.killer2Num;
				
				result = src.result;

				leaderSkill = src.leaderSkill;
				specialAttackId = src.specialAttackId;
				
				skillId11 = src.skillId11;
				skillId12 = src.skillId12;
				skillId13 = src.skillId13;
				skillId14 = src.skillId14;
				skillId15 = src.skillId15;
				skillId21 = src.skillId21;
				skillId22 = src.skillId22;
				skillId23 = src.skillId23;
				skillId24 = src.skillId24;
				skillId25 = src.skillId25;

				comboSkill = ( string.IsNullOrEmpty( src.comboSkill ) ) ? string.Empty : string.Copy( src.comboSkill );

				isAuto = src.isAuto;
			}
		}

		/// <summary>
		/// Only these six states have counters; any other id is ignored.
		/// </summary>
		public void AddResistsCount( AbnormalStateID stateID ) {
			switch ( stateID ) {
			case AbnormalStateID.Panic:
				resists1Num ++;
				break;
			case AbnormalStateID.Palalysis:
				resists2Num ++;
				break;
			case AbnormalStateID.Sleep:
				resists3Num ++;
				break;
			case AbnormalStateID.Poision:
				resists4Num ++;
				break;
			case AbnormalStateID.Weak:
				resists5Num ++;
				break;
			case AbnormalStateID.Seal:
				resists6Num ++;
				break;
			}
		}

		/// <summary>
		/// Positions other than 0 and 1 are ignored.
		/// </summary>
		public void AddKillerCount( int index ) {
			switch ( index ) {
			case 0:
				killer1Num ++;
				break;
			case 1:
				killer2Num ++;
				break;
			}
		}

		/// <summary>
		/// Any side not equal to Side.A records 2.
		/// </summary>
		public void RecordWonSide( Side wonSide ) {
			if ( wonSide == Side.A ) {
				result = 1;
			} else {
				result = 2;
			}
		}

		/// <summary>
		/// The super skill is recorded only for side A. Normal skills go to the field for index 0
		/// to 4 on each side, and other indexes are ignored. Each call overwrites the stored value
		/// with skillID instead of adding to it.
		/// </summary>
		public void RecordSkillUse( Side side, int index, int skillID, bool isSuperSkill ) {
			if ( isSuperSkill ) {
				if ( side == Side.A ) {
					specialAttackId = skillID;
				}
			} else {
				if ( side == Side.A ) {
					switch ( index ) {
					case 0:
						skillId11 = skillID;
						break;
					case 1:
						skillId12 = skillID;
						break;
					case 2:
						skillId13 = skillID;
						break;
					case 3:
						skillId14 = skillID;
						break;
					case 4:
						skillId15 = skillID;
						break;
					}
				} else {
					switch ( index ) {
					case 0:
						skillId21 = skillID;
						break;
					case 1:
						skillId22 = skillID;
						break;
					case 2:
						skillId23 = skillID;
						break;
					case 3:
						skillId24 = skillID;
						break;
					case 4:
						skillId25 = skillID;
						break;
					}
				}
			}
		}

		/// <summary>
		/// The turn is stored plus one, and nothing is written for a null or empty id list. Each
		/// record is the turn followed by the ids, padded with empty fields up to three ids but
		/// never cut short, and records after the first are joined with a comma. Example: turn 4
		/// with ids 10 and 20 on an empty log gives "5,10,20,". Turn 6 with 30, 40 and 50 then
		/// makes "5,10,20,,7,30,40,50".
		/// </summary>
		public void RecordComboSkill( uint turn, List<int> comboCharaIds ) {
			++turn;
			if ( comboCharaIds != null && 0 < comboCharaIds.Count ) {
				bool isEmpty = string.IsNullOrEmpty( comboSkill );
				string record = isEmpty ? turn.ToString() : ( "," + turn.ToString() );
                int charCount = 0;
				foreach ( int charaId in comboCharaIds ) {
					record = record + "," + charaId.ToString();
                    charCount++;
				}
                while (charCount < 3)
                {
                    record += ",";
                    charCount++;
                }
				if ( isEmpty ) {
					comboSkill = record;
				} else {
					comboSkill += record;
				}
			}
		}
	}
}
