/*
 * Adapts a rank-match character to ICharacterDetailModel. Stats, traits, resistance and
 * character-type data pass straight through from the rank-match model, while a separate
 * CharacterModel is built from its CharacterID. The builder class creates one CharacterBuilder on
 * its first call and shares it with every detail model it builds after that.
 */
using Landetix.Model.Character;
using Landetix.Model.Character.Trait;
using Landetix.Model.CharacterDetail;
using Landetix.Model.Character.CharacterType;
using System.Collections.Generic;

namespace Landetix.Model.RankMatch
{
	public class RmcCharacterDetailModel : ICharacterDetailModel
	{
		public RmcCharacterDetailModel(IRmcCharacterModel rmcCharacterModel)
		{
			this.rmcCharacterModel = rmcCharacterModel;
			// Without a builder argument, each instance creates its own CharacterBuilder. The
			// CharacterModel is built once here, not on each access.
			this.charcterModel = (new CharacterBuilder()).BuildByCharacterID(rmcCharacterModel.CharacterID);
		}

		public RmcCharacterDetailModel(IRmcCharacterModel rmcCharacterModel, CharacterBuilder characterBuilder)
		{
			this.rmcCharacterModel = rmcCharacterModel;
			this.charcterModel = characterBuilder.BuildByCharacterID(rmcCharacterModel.CharacterID);
		}

		/// <summary>
		/// Life reports current life, and the combat stats report the effective values rather than
		/// base attack, defense and wisdom.
		/// </summary>
		public uint Life { get { return this.rmcCharacterModel.CurrentLife; } }
		public uint Attack { get { return this.rmcCharacterModel.EffectiveAtk; } }
		public uint Defense { get { return this.rmcCharacterModel.EffectiveDef; } }
		public uint Wisdom { get { return this.rmcCharacterModel.EffectiveWis; } }
		public uint Rarity { get { return this.rmcCharacterModel.Rarity; } }
		public uint Level { get { return this.rmcCharacterModel.CharacterLevel; } }
		public uint MaxLevel { get { return this.rmcCharacterModel.CharacterMaxLevel; } }
		public uint Luck { get { return this.rmcCharacterModel.Luck; } }
		public uint LuckLifeBonus { get { return this.rmcCharacterModel.LuckLifeBonus; } }

		public CharacterModel CharacterModel { get { return this.charcterModel; } }
		public IResistance ResistanceModel { get { return this.rmcCharacterModel.ResistanceModel; } }
		public TraitModel TraitModel { get { return this.rmcCharacterModel.TraitModel; } }
		public IInheritedTraitSlot[] InheritedTraitSlots { get { return this.rmcCharacterModel.InheritedTraitSlots; } }

		public CharacterTypeModel CharacterTypeModel { get { return this.rmcCharacterModel.CurrentCharacterTypeModel; } }
		public IList<uint> MaturedCharacterTypeIDs { get { return this.rmcCharacterModel.MaturedCharacterTypeIDs; } }

		/// <summary>
		/// The getters read this model on every access instead of copying its values at
		/// construction.
		/// </summary>
		private IRmcCharacterModel rmcCharacterModel;
		private CharacterModel charcterModel;
	}

	class RmcCharacterDetailModelBuilder
	{
		public ICharacterDetailModel BuildByRmcCharacterModel(IRmcCharacterModel rmcCharacterModel)
		{
			if (this.characterBuilder == null)
			{
				this.characterBuilder = new CharacterBuilder();
			}

			return new RmcCharacterDetailModel(rmcCharacterModel, this.characterBuilder);
		}

		private	CharacterBuilder characterBuilder;
	}
}
