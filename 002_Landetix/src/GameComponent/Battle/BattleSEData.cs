/*
 * Maps a squad's PawnAttribute, its pawn count, and abnormal-state and buff IDs to sound-effect
 * event and bank names. It also works out which banks a battle must load before it starts. The
 * per-attribute lookups share one scheme: GetIndex turns the attribute into an index 0–3 into the
 * parallel four-entry tables, and the squad getters add a size postfix from GetPostfixByPawnNum.
 * GetSEBankNamesToLoad collects the distinct attributes and the valid skill params from every
 * player's characters and the optional helper. It then joins the attribute banks, the banks read
 * from each skill cutscene prefab, and a fixed set. Nothing here writes to the tables after static
 * initialisation.
 */
using System.Collections.Generic;
using UnityEngine;
using Landetix.Model.Battle;
using Landetix.Model.Character.Trait;

namespace Landetix.GameComponent.Battle
{
	public static class BattleSEData
	{
		/// <summary>
		/// Bank that holds each attribute's squad sounds, indexed by GetIndex; BattleSEPlayer plays
		/// the Appear, AttackMove and Attack events from this bank.
		/// </summary>
		private readonly static string[] SquadSEBankName = new string[]
		{
			"BattleSquadSpearSE",
			"BattleSquadHorseSE",
			"BattleSquadArcherSE",
			"BattleSquadRifleSE",
		};

		/// <summary>
		/// Bank for the Disappear and Down events, indexed by GetIndex; three of the four entries
		/// share BattleSquadCommonSE, which is also in the fixed load list.
		/// </summary>
		private readonly static string[] HumanHorseSEBankName = new string[]
		{
			"BattleSquadCommonSE",
			"BattleSquadHorseSE",
			"BattleSquadCommonSE",
			"BattleSquadCommonSE",
		};

		private readonly static string[] HitSEBase = new string[]
		{	"SpearHit_Normal",
			"BlowHit_Normal",
			"BulletHit_Normal",
			"BulletHit_Normal",
		};

		private readonly static string[] FinishHitSEBase = new string[]
		{
			"SpearHit_Finish",
			"BlowHit_Finish",
			"BulletHit_Finish",
			"BulletHit_Finish",
		};

		private readonly static string[] AppearSEBase = new string[]
		{
			"AppearSpear",
			"AppearHorse",
			"AppearArcher",
			"AppearRifle",
		};

		private readonly static string[] DisappearSEBase = new string[]
		{
			"DisappearHuman",
			"DisappearHorse",
			"DisappearHuman",
			"DisappearHuman",
		};

		/// <summary>
		/// An empty entry means that attribute has no attack-move sound: GetSquadAttackMoveSEName
		/// returns string.Empty for it and the player then skips the call. AttackSEBase is the
		/// mirror case, with only its last two entries filled.
		/// </summary>
		private readonly static string[] AttackMoveSEBase = new string[]
		{
			"SpearAttackMove",
			"HorseAttackMove",
			"",
			"",
		};

		private readonly static string[] AttackSEBase = new string[]
		{
			"",
			"",
			"ArcherAttackShoot",
			"RifleAttackShoot",
		};

		private readonly static string[] DonwSEBase = new string[]
		{
			"HumanDown",
			"HorseDown",
			"HumanDown",
			"HumanDown",
		};

		private readonly static string[] SkillAttack = new string[]
		{
			"SkillSpearAttack",
			"SkillHorseAttack",
			"SkillArcherAttack",
			"SkillRifleAttack",
		};

		private readonly static string[] SkillHit = new string[]
		{
			"SkillSpearHit",
			"SkillHorseHit",
			"SkillArcherHit",
			"SkillRifleHit",
		};

		/// <summary>
		/// Indexed by AbnormalStateID minus one, so IDs 1 to 6 map to these six entries in order.
		/// </summary>
		private readonly static string[] AbnormalStateAdd = new string[]
		{
			"SkillPanic",
			"SkillPalsy",
			"SkillSleep",
			"SkillPoison",
			"SkillWeak",
			"SkillBlock",
		};

		/// <summary>
		/// Indexed by BufID minus one: ID 1 gives the offense entry and ID 2 the defense entry.
		/// </summary>
		private readonly static string[] BufAdd = new string[]
		{
			"SkillBuff_Offense",
			"SkillBuff_Defense",
		};

		/// <summary>
		/// Picks the size suffix from a pawn count: 6 or more gives _Large, 2 to 5 gives _Mid, and
		/// 1, 0 or a negative count gives _Small; e.g. 4 pawns gives _Mid.
		/// </summary>
		private static string GetPostfixByPawnNum( int pawnNum )
		{
			if( pawnNum >= 6 )
			{
				return "_Large";
			}

			if( pawnNum >= 2 )
			{
				return "_Mid";
			}
			return "_Small";
		}

		/// <summary>
		/// Shifts the attribute's enum value down by two and clamps at zero, so values 2, 3, 4 and
		/// 5 map to table slots 0 to 3, and any value below 2 also lands on slot 0. A value above 5
		/// would index past the four-entry tables and throw.
		/// </summary>
		private static int GetIndex( PawnAttribute attr )
		{
			int index = Mathf.Max((int)attr-2, 0);
			return index;
		}

		//対象の戦闘のロードすべきSEBankの名称を取得
		public static List<string> GetSEBankNamesToLoad( BattleInitParam initParam )
		{
			// The three sources are joined without removing duplicates, so a name such as
			// BattleSquadCommonSE can appear several times: once for each attribute that uses it
			// and once from the fixed list.
			List<string> bankNames = new List<string>();
			bankNames.AddRange( GetSEBankNamesByAttr( GetAttributeList( initParam ) ) );
			bankNames.AddRange( GetSEBankNamesBySkill( GetSkillParams( initParam ) ) );
			bankNames.AddRange( GetFixLoadBankNames() );
			return bankNames;
		}	
		
		//対象の戦闘で必ずロードをしたい固定の項目を取得
		private static List<string> GetFixLoadBankNames()
		{
			List<string> bankNames = new List<string>();

			// Loaded for every battle, whatever squads or skills take part.
			string[] fixBankNames = new string[]
			{
				"BattleUISE",
				"BattleActionHitSE",
				"BattleSquadCommonSE",
				"BattleSkillCommonSE",
				"BattleSkillStatusSE",
				"BattleSkillOugiCommonSE",
				"BattleSkillRepairSE",
			};
			foreach( string name in fixBankNames )
			{
				bankNames.Add( name );
			}
			return bankNames;
		}

		// 戦闘開始時に対象の部隊、及び戦闘開始からのスキルで必要となる属性
		private static List<PawnAttribute> GetAttributeList( BattleInitParam initParam )
		{
			List<PawnAttribute> attrs = new List<PawnAttribute>();
			
			List<IBattlePlayerBase> players = initParam.GetPlayers();
			// Adds each attribute only once, in the order first seen across players and their
			// characters.
			foreach( IBattlePlayerBase player in players )
			{
				List<IBattleChara> charas = player.GetUnitIF().GetCharasIF();
				foreach( IBattleChara chara in charas )
				{
					if( !attrs.Contains( chara.GetAttribute() ) )
					{
						attrs.Add( chara.GetAttribute() );
					}
				}
			}

			if( initParam.HelperCharacterData != null )
			{
				// The helper exists only as character data, so a temporary battle character is
				// built to read its attribute.
				IBattleChara charaData = BattleCharaBuilder.BuildByCharacterData( initParam.HelperCharacterData );
				if( !attrs.Contains( charaData.GetAttribute() ) )
				{
					attrs.Add( charaData.GetAttribute() );
				}
			}

			return attrs;
		}

		// 各キャラのスキルの詳細
		private static List<BattleActiveSkillParam> GetSkillParams( BattleInitParam initParam )
		{
			List<BattleActiveSkillParam> skillParams = new List<BattleActiveSkillParam>();
			
			List<IBattlePlayerBase> players = initParam.GetPlayers();
			foreach( IBattlePlayerBase player in players )
			{
				List<IBattleChara> charas = player.GetUnitIF().GetCharasIF();
				foreach( IBattleChara chara in charas )
				{
					// Skill params are not de-duplicated, so characters that share a skill add it
					// twice, and GetSEBankNamesBySkill then opens its cutscene twice.
					skillParams.AddRange( GetSkilParam( chara ) );
				}
			}

			if( initParam.HelperCharacterData != null )
			{
				IBattleChara charaData = BattleCharaBuilder.BuildByCharacterData( initParam.HelperCharacterData );
				skillParams.AddRange( GetSkilParam( charaData ) );
			}
			return skillParams;
		}

		// Uniteスキル演出のprefab名称
		public static List<string> GetSkilDirectionPrefabPathes( IBattleChara chara )
		{
			// Gives one prefab path per valid skill, normal before super, as filtered by
			// GetSkilParam; the list is empty when the character is null or has no valid skill.
			List<string> pathes = new List<string>();
			List<BattleActiveSkillParam> skillParams = GetSkilParam( chara );
			foreach( BattleActiveSkillParam skillParam in skillParams )
			{
				pathes.Add( skillParam.PrefabPath );
			}

			return pathes;
		}

		// チャラが持つスキルのスキルパラメータを収集
		private static List<BattleActiveSkillParam> GetSkilParam( IBattleChara chara )
		{
			List<BattleActiveSkillParam> skillParams = new List<BattleActiveSkillParam>();
			if( chara != null )
			{
				// A skill slot counts only when its param is set and reports IsValid; normal is
				// added before super.
				if( chara.GetActiveSkillIF().NormalSkillParam != null && chara.GetActiveSkillIF().NormalSkillParam.IsValid )
				{
					skillParams.Add( chara.GetActiveSkillIF().NormalSkillParam );
				}

				if( chara.GetActiveSkillIF().SuperSkillParam != null && chara.GetActiveSkillIF().SuperSkillParam.IsValid )
				{
					skillParams.Add( chara.GetActiveSkillIF().SuperSkillParam );
				}
			}
			return skillParams;
		}

		// 属性の部隊に必要なSEのBank名
		private static List<string> GetSEBankNamesByAttr( List<PawnAttribute> attrs )
		{
			List<string> bankNames = new List<string>();

			foreach( PawnAttribute attr in attrs )
			{
				bankNames.AddRange( GetSEBankNameByAttr( attr ) );
			}
			return bankNames;
		}

		// 属性の部隊に必要なSEのBank名
		public static List<string> GetSEBankNameByAttr( PawnAttribute attr )
		{
			List<string> bankNames = new List<string>();
			// The two lookups can return the same name (the horse slot maps to BattleSquadHorseSE
			// in both tables), so the Contains checks leave one or two distinct names.
			string squadBankName = GetSquadSEBankName( attr );
			if( !bankNames.Contains(squadBankName))
			{
				bankNames.Add( squadBankName );
			}

			string humanHorseBankName = GetSquadSEHumanHorseBankName( attr );
			if( !bankNames.Contains(humanHorseBankName))
			{
				bankNames.Add( humanHorseBankName );
			}

			return bankNames;
		}

		// スキルに必要なSEのBank名
		private static List<string> GetSEBankNamesBySkill( List<BattleActiveSkillParam> skillParams )
		{
			List<string> bankNames = new List<string>();
			foreach( BattleActiveSkillParam skillParam in skillParams )
			{
				bankNames.AddRange( GetSEBankNamesBySkill( skillParam.PrefabPath ) );
			}
			return bankNames;
		}

		public static List<string> GetSEBankNamesBySkill( string skillPrefabPath )
		{
			List<string> bankNames = new List<string>();
			// The cutscene is created from the prefab only to read the SE bank names it declares,
			// then destroyed; a null cutscene gives an empty list.
			BattleSkillCutscene skillCutscene = BattleMainSceneRoot.CreateSkillCutscene( skillPrefabPath, null );
			if( skillCutscene != null )
			{
				foreach( string bankName in skillCutscene.SEBankNames )
				{
					if( !bankNames.Contains( bankName ) )
					{
						bankNames.Add( bankName );
					}
				}
				BattleMainSceneRoot.DestorySkillCutscene( skillCutscene );
			}
			return bankNames;
		}

		public static string GetHitSEName( PawnAttribute attr )
		{
			string[] data = HitSEBase;
			int index = GetIndex( attr );
			return data[ index ];
		}

		public static string GetFinishHitSEName( PawnAttribute attr )
		{
			string[] data = FinishHitSEBase;
			int index = GetIndex( attr );
			return data[ index ];
		}

		public static string GetSquadSEBankName( PawnAttribute attr )
		{
			string[] data = SquadSEBankName;
			int index = GetIndex( attr );
			return data[ index ];
		}

		public static string GetSquadSEHumanHorseBankName( PawnAttribute attr )
		{
			string[] data = HumanHorseSEBankName;
			int index = GetIndex( attr );
			return data[ index ];
		}

		/// <summary>
		/// E.g. slot 2 with 6 pawns gives AppearArcher_Large. The empty check only matters for
		/// tables with blank entries: for those the postfix is not added and string.Empty is
		/// returned.
		/// </summary>
		public static string GetSquadAppearSEName( PawnAttribute attr, int pawnNum )
		{
			int index = GetIndex( attr );
			string postFix = GetPostfixByPawnNum( pawnNum );
			string[] data = AppearSEBase;
			if( string.IsNullOrEmpty( data[ index ] ) )
			{
				return string.Empty;
			}

			return data[ index ] + postFix;
		}

		public static string GetSquadDisappearSEName( PawnAttribute attr, int pawnNum )
		{
			int index = GetIndex( attr );
			string postFix = GetPostfixByPawnNum( pawnNum );
			string[] data = DisappearSEBase;
			if( string.IsNullOrEmpty( data[ index ] ) )
			{
				return string.Empty;
			}

			return data[ index ] + postFix;
		}

		public static string GetSquadAttackMoveSEName( PawnAttribute attr, int pawnNum )
		{
			int index = GetIndex( attr );
			string postFix = GetPostfixByPawnNum( pawnNum );
			string[] data = AttackMoveSEBase;
			if( string.IsNullOrEmpty( data[ index ] ) )
			{
				return string.Empty;
			}

			return data[ index ] + postFix;
		}

		public static string GetSquadAttackSEName( PawnAttribute attr, int pawnNum )
		{
			int index = GetIndex( attr );
			string postFix = GetPostfixByPawnNum( pawnNum );
			string[] data = AttackSEBase;
			if( string.IsNullOrEmpty( data[ index ] ) )
			{
				return string.Empty;
			}

			return data[ index ] + postFix;
		}

		/// <summary>
		/// The player passes the number of pawns about to die, not the squad size, so the suffix
		/// reflects how many fall.
		/// </summary>
		public static string GetSquadDownSEName( PawnAttribute attr, int pawnNum )
		{
			int index = GetIndex( attr );
			string postFix = GetPostfixByPawnNum( pawnNum );
			string[] data = DonwSEBase;
			if( string.IsNullOrEmpty( data[ index ] ) )
			{
				return string.Empty;
			}

			return data[ index ] + postFix;
		}

		public static string GetSkillAttack( PawnAttribute attr )
		{
			int index = GetIndex( attr );
			string[] data = SkillAttack;
			return data[ index ];
		}

		public static string GetSkillHit( PawnAttribute attr )
		{
			int index = GetIndex( attr );
			string[] data = SkillHit;
			return data[ index ];
		}

		public static string GetAbnormalStateAdd( AbnormalStateID stateID )
		{
			// Valid only for IDs 1 to 6; outside that range the index falls outside the table and
			// the access throws.
			int index = (int)stateID-1;
			string[] data = AbnormalStateAdd;
			return data[ index ];
		}

		public static string GetBufAdd( BufID bufID )
		{
			// Valid only for IDs 1 and 2; any other ID indexes outside the two-entry table.
			int index = (int)bufID-1;
			string[] data = BufAdd;
			return data[ index ];
		}
	}
}
