/*
 * Wraps trait book master entries as read-only models and builds them from the master DAO obtained
 * through DaoFacade. BuildByID builds one model for a given ID, and BuildAll builds one model for
 * every entry, in the order the DAO lists them.
 */
using System.Collections.Generic;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.Trait
{
    /// <summary>
    /// Read-only view whose every property reads from the wrapped master entry.
    /// </summary>
    public class TraitBookModel
    {
        private TraitBookMasterEntry master;

        public TraitBookModel(TraitBookMasterEntry master)
        {
            this.master = master;
        }

        public uint ID
        {
            get {
                return master.ID;
            }
        }

        public string Name
        {
            get {
                return master.Name;
            }
        }

        public uint TraitID
        {
            get {
                return master.TraitID;
            }
        }

        public uint Rarity
        {
            get {
                return master.Rarity;
            }
        }

        public string Description
        {
            get {
                return master.Description;
            }
        }

        public uint CategoryID
        {
            get {
                return master.CategoryID;
            }
        }
    }

    public class TraitBookBuilder
    {
        public TraitBookBuilder()
        {
        }

        /// <summary>
        /// No null check is made, so if GetEntry returns null the model wraps null and its
        /// properties fail on first access instead of here.
        /// </summary>
        public Landetix.Model.Character.Trait.TraitBookModel BuildByID(uint id)
        {
            var traitBookMasterDao = DaoFacade.GetDao<Landetix.Dao.MasterData.TraitBookMaster>();
            //エラー処理はパフォーマンス向上のため省略

            var traitBookMaster = (Landetix.Dao.MasterData.TraitBookMasterEntry)traitBookMasterDao.GetEntry(id.ToString());
            return new Landetix.Model.Character.Trait.TraitBookModel(traitBookMaster);
        }

        /// <summary>
        /// Returns a fresh list on each call; adding to it does not affect the master data.
        /// </summary>
        public IList<TraitBookModel> BuildAll()
        {
            IList<TraitBookModel> traitBookList = new List<TraitBookModel>();

            var traitBookMasterDao = DaoFacade.GetDao<Landetix.Dao.MasterData.TraitBookMaster>();
            var traitBookEntries = traitBookMasterDao.Entries<Landetix.Dao.MasterData.TraitBookMasterEntry>();
            foreach (var traitBookEntry in traitBookEntries) {
                traitBookList.Add(new TraitBookModel(traitBookEntry));
            }

            return traitBookList;
        }
    }
}
