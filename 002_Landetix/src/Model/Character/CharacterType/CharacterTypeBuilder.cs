/*
 * Turns CharacterTypeMaster entries into CharacterTypeModel objects, selecting entries by ID list,
 * single ID, category or all. Every path ends in BuildByCharacterTypeMasterEntries, which converts
 * each entry's matured effects into MaturedEffectModel values and builds its basic effects through
 * CharacterTypeEffectBuilder. Lookups by ID throw CharacterTypeMasterNotFoundException when the
 * master returns a different number of entries than were requested.
 */
using System;
using System.Collections.Generic;
using Landetix.Dao.MasterData;
using TeldaRel.Transaction;
using Landetix.Exceptions;

namespace Landetix.Model.Character.CharacterType
{
	public class CharacterTypeBuilder
	{
		public CharacterTypeBuilder ()
		{
		}
		
		public IList<CharacterTypeModel> BuildByIDs(IList<uint> ids)
		{
			CharacterTypeMaster characterTypeMaster = DaoFacade.GetDao<CharacterTypeMaster>();



			IList<CharacterTypeMasterEntry> entries = characterTypeMaster.FindByIDs (ids);
			// A count mismatch means some IDs had no entry. The missing ones are found by removing
			// every returned ID from a set of the requested ones. Example: asking for {1, 2, 5}
			// and getting entries for 1 and 2 reports 5.
			if (ids.Count != entries.Count) {
				HashSet<uint> notFoundIds = new HashSet<uint>(ids);
				foreach (CharacterTypeMasterEntry entry in entries) {
					notFoundIds.Remove (entry.ID);
				}
				uint[] idArr = new uint[notFoundIds.Count];
				notFoundIds.CopyTo(idArr);
				throw new CharacterTypeMasterNotFoundException (idArr);
			}
			return this.BuildByCharacterTypeMasterEntries (entries);
		}
		
		public CharacterTypeModel BuildByID(uint id)
        {
        	IList<CharacterTypeModel> types;
        	List<uint> ids = new List<uint>();
        	ids.Add(id);
        	types = this.BuildByIDs(ids);
        	
        	// BuildByIDs already throws when the entry is missing, so this check only takes effect
        	// if the build returns an empty list.
        	if(types.Count < 1)
        	{
				ids = new List<uint>();
				ids.Add(id);
        		throw new MasterNotFoundException(ids);
        	}
        	
        	return types[0];
        }
		
        public IList<CharacterTypeModel> BuildAll()
        {
        	CharacterTypeMaster characterTypeMaster = DaoFacade.GetDao<CharacterTypeMaster>();
        	return this.BuildByCharacterTypeMasterEntries(characterTypeMaster.Entries<CharacterTypeMasterEntry>());
        }

        public IList<CharacterTypeModel> BuildNormals()
        {
			return this.BuildByCategory(CharacterTypeMasterEntry.CharacterTypeCategory.Normal);
        }
        
        public IList<CharacterTypeModel> BuildByCategory(CharacterTypeMasterEntry.CharacterTypeCategory category)
        {
        	CharacterTypeMaster characterTypeMaster = DaoFacade.GetDao<CharacterTypeMaster>();
        	IList<CharacterTypeMasterEntry> entries = characterTypeMaster.FindByCategory(category);
            return this.BuildByCharacterTypeMasterEntries(entries);
        }
		
		/// <summary>
		/// Flattens the matured effects of all requested types into one list, in the order the
		/// models are built. An empty ID list returns at once without touching the master.
		/// </summary>
		public IList<CharacterTypeModel.MaturedEffectModel> BuildMaturedEffectByCharacterTypeIDs(IList<uint> ids)
		{
			if(ids.Count == 0)
			{
				return new List<CharacterTypeModel.MaturedEffectModel>();
			}
			
			IList<CharacterTypeModel> characterTypeModels = this.BuildByIDs(ids);
			List<CharacterTypeModel.MaturedEffectModel> matureEffectModels = new List<CharacterTypeModel.MaturedEffectModel>();
			
			foreach(CharacterTypeModel characterTypeModel in characterTypeModels)
			{
				matureEffectModels.AddRange(characterTypeModel.MaturedEffects);
			}
			
			return matureEffectModels;
		}

        private IList<CharacterTypeModel> BuildByCharacterTypeMasterEntries(IList<CharacterTypeMasterEntry> entries)
        {
            IList<CharacterTypeModel> characterTypeModels = new List<CharacterTypeModel>();
            CharacterTypeEffectBuilder cteBuilder = new CharacterTypeEffectBuilder();
            
            foreach(CharacterTypeMasterEntry entry in entries)
            {
            	IList<CharacterTypeModel.MaturedEffectModel> matureEffectModels = new List<CharacterTypeModel.MaturedEffectModel>();
            	foreach(CharacterTypeMasterEntry.MaturedEffect master in entry.MaturedEffects)
            	{
					// TypeID is cast straight to CharacterModel.Properties, so the master's type
					// IDs must match that enum's numeric values.
					matureEffectModels.Add(new CharacterTypeModel.MaturedEffectModel((CharacterModel.Properties)master.TypeID, master.Value));
            	}
            	
                // One CharacterTypeEffectBuilder is shared across the loop, but every entry gets
                // its own newly built effect list.
                IList<ICharacterTypeEffect> cteModels = cteBuilder.BuildByIDs(entry.BasicEffectIDs);
                characterTypeModels.Add(new CharacterTypeModel(entry, cteModels, matureEffectModels));
            }
            
            return characterTypeModels;
        }

	}
}
