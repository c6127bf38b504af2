/*
 * Exceptions carrying the IDs of master records that could not be found, with a message listing
 * them; each subclass accepts either a single ID or a list.
 */
using System;
using System.Collections.Generic;

namespace Landetix.Exceptions
{
	/// <summary>
	/// Master not found exception. 
	/// マスタデータが存在しない場合にthrowされます
	/// Обработка ошибки в случае, когда данные мастера не существует.
	/// </summary>
	public class MasterNotFoundException : Exception
	{
        public MasterNotFoundException (IList<uint> Ids) {
            this.Ids = Ids;
        }
        
        public IList<uint> Ids {
            get;
            private set;
        }
        
        public override string Message
        {
            get
            {
                // Example: Ids {3, 10} give the message "Master not found: 3, 10".
                return string.Format("Master not found: {0}", GetJoinedIds(", "));
            }
        }
        
        public string GetJoinedIds(string separator) {
            // The array is sized by Count and filled in enumeration order, so the IDs keep the
            // list's order.
            string[] idTexts = new string[Ids.Count];
            int i = 0;
            foreach(uint id in Ids) { idTexts[i++] = id.ToString (); }
            return string.Join(separator, idTexts);
        }
    }
    
    public class CharacterMasterNotFoundException : MasterNotFoundException {
        /// <summary>
        /// A single ID is wrapped in a one-element array.
        /// </summary>
        public CharacterMasterNotFoundException(uint id) : base(new uint[] {id}) {
        }
        public CharacterMasterNotFoundException(IList<uint> Ids) : base(Ids) {
        } 
    }
    
    public class CharacterTypeMasterNotFoundException : MasterNotFoundException {
        public CharacterTypeMasterNotFoundException(uint id) : base(new uint[] {id}) {
        }
        public CharacterTypeMasterNotFoundException(IList<uint> Ids) : base(Ids) {
        } 
    }
}
