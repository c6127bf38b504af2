/*
 * Marked obsolete. A character type effect carrying a float cure Value and a Timing read from its
 * CureMaster detail entry. Timing is cast from the stored number to TimingType, whose only named
 * member is AfterEndOfTurn.
 */
using System;
using TeldaRel.Transaction;
using Landetix.Dao.MasterData;

namespace Landetix.Model.Character.CharacterType
{
	[Obsolete]
	public class CureModel : AbstractCharacterTypeEffectBase
	{
        private CureMasterEntry detailMaster;
		
        public CureModel(CharacterTypeEffectMasterEntry master, CureMasterEntry detailMaster) : base(master)
		{
            this.detailMaster = detailMaster;
		}
		
		public float Value
        {
            get { return this.detailMaster.Value; }
		}
		
        public TimingType Timing
		{
            get { return (TimingType)this.detailMaster.Timing; }
        }

		public enum TimingType
        {
            AfterEndOfTurn = 1
        }

		public override string ToString()
		{
			return base.ToString () + string.Format ("[CureModel: Value={0}, Timing={1}]", Value, Timing);
		}
	}
}
