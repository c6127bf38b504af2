/*
 * Holds a team of PvP characters, taking the one in slot 1 as the main character and the rest as
 * sub characters. It hands every member the same character-type effect model, filled with the
 * basic effects of each member's valid type. Either Initialize overload must run before any other
 * member. The save-data overload restores only the unit ID, while ToSaveData also writes each
 * character's own save data.
 */
using System.Collections.Generic;
using Landetix.Model.Character;
using Landetix.Model.Character.CharacterType;

namespace Landetix.GameComponent.Pvp.Model
{
	public class PvpUnit : GameBehaviour, IPvpUnit
	{
		private List<IPvpCharacter> characters;
		private List<IPvpCharacter> subCharacters;

		/// <summary>
		/// Returns a copy, so callers can't add or remove members behind the unit's back.
		/// </summary>
		public List<IPvpCharacter> Characters
		{
			get { return new List<IPvpCharacter>(this.characters); }
		}

		public IPvpCharacter MainCharacter { get; private set; }

		public List<IPvpCharacter> SubCharacters
		{
			get { return new List<IPvpCharacter>(this.subCharacters); }
		}

		public string Name
		{
			// If no character has slot 1, Find leaves the main character null and the name is
			// empty.
			get { return this.MainCharacter == null ? string.Empty : this.MainCharacter.Name; }
		}

		public byte UnitID { get; private set; }

		public CharacterTypeEffectApplicationModel CharacterTypeEffectApplicationModel { get; set; }

		public void Initialize(byte unitID, List<IPvpCharacter> characters)
		{
			this.UnitID = unitID;
			this.characters = characters;

			// 特殊効果モデル初期化
			this.CharacterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();

			// キャラクター情報初期化
			this.InitializeCharacter();
		}

		public void Initialize(Dictionary<string, object> saveData, List<IPvpCharacter> characters)
		{
			this.characters = characters;

			// 特殊効果モデル初期化
			this.CharacterTypeEffectApplicationModel = new CharacterTypeEffectApplicationModel();

			// The ID goes through ToString and parse, so a boxed byte or another numeric type read
			// back from storage both load. A non-numeric value or one above 255 throws.
			this.UnitID = byte.Parse(saveData["UnitID"].ToString());

			// キャラクター情報初期化
			this.InitializeCharacter();
		}

		public Dictionary<string, object> ToSaveData()
		{
			var saveData = new Dictionary<string, object>();
			saveData["UnitID"] = this.UnitID;

			var characterObjs = new List<object>();
			this.characters.ForEach(character =>
			{
				characterObjs.Add(character.ToSaveData());
			});
			saveData["Characters"] = characterObjs;

			return saveData;
		}

		private void InitializeCharacter()
		{
			// キャラクター
			const byte mainCharacterSlot = 1;
			this.MainCharacter = this.characters.Find((c) => { return c.SlotID == mainCharacterSlot; });
			this.subCharacters = this.characters.FindAll(character => { return character.SlotID != mainCharacterSlot; });

			// 特殊効果モデル設定
			foreach (var character in this.characters)
			{
				// Every member points at this one instance, so effects added below apply to the
				// whole team.
				character.CharacterTypeEffectApplicationModel = this.CharacterTypeEffectApplicationModel;
			}

			// 特殊効果
			this.UpdateCharacterTypeEffects();
		}

		private void UpdateCharacterTypeEffects()
		{
			// Clearing first keeps repeated calls from stacking effects. Two members with the same
			// type still each add that type's effects.
			this.CharacterTypeEffectApplicationModel.CharacterTypeEffects.Clear();

			var builder = new CharacterTypeBuilder();
			foreach (var character in this.characters)
			{
				if (!CharacterTypeModel.IsCharacterTypeIDValid(character.CurrentCharacterTypeID))
				{
					continue;
				}

				var characterTypeModel = builder.BuildByID(character.CurrentCharacterTypeID);
				foreach (var characterTypeEffect in characterTypeModel.BasicEffects)
				{
					this.CharacterTypeEffectApplicationModel.CharacterTypeEffects.Add(characterTypeEffect);
				}
			}
		}

		public uint TotalMaxLife()
		{
			uint total = 0;
			// Sums each member's life after character-type effects. An empty team gives 0.
			this.characters.ForEach(each => { total += each.EffectiveMaxLife; });
			return total;
		}

		public override string ToString()
		{
			return string.Format("[PvpUnit: UnitID={0}, Name={1}, MaxLife={2}]", UnitID, Name, this.TotalMaxLife());
		}
	}
}
