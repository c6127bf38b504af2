using System.Collections.Generic;
using Landetix.Model.Battle;

namespace Landetix.GameComponent.Battle
{
	/// <summary>
	/// Plays the HP gauge cures of the turn-start traits on the HUD status panels: the phase sets
	/// one curing parameter per invoking chara, then Cure plays them and consumes them.
	/// </summary>
	public class HPGaugeRecoveryHitHandler
	{
		public class CuringParameter
		{
			public IBattleChara Chara { get; private set; }
			public int Heal { get; private set; }
			/// <summary>The trait log of the cure; nothing reads it here.</summary>
			public TraitLogParameter TraitLog { get; private set; }

			public void SetValue(IBattleChara chara, int heal, TraitLogParameter traitLog)
			{
				this.Chara = chara;
				this.Heal = heal;
				this.TraitLog = traitLog;
			}
		}

		private List<CuringParameter> curingParameters = new List<CuringParameter>();

		public void SetCuringParameter(List<CuringParameter> parameters)
		{
			this.curingParameters = new List<CuringParameter>(parameters);
		}

		/// <summary>
		/// Each cured chara's panel takes its HP from the model (the squad already took the heal)
		/// with the cure tint; the recovery SE plays once when a panel was cured.
		/// </summary>
		public void Cure(List<BattleCharaStatusBase> statusBaseList)
		{
			bool isCured = false;
			foreach (CuringParameter parameter in this.curingParameters)
			{
				BattleCharaStatusBase statusBase = statusBaseList.Find(x => x.GetBattleChara().GetId() == parameter.Chara.GetId());
				if (statusBase != null && parameter.Heal > 0)
				{
					isCured |= statusBase.RecoverAll();
				}
			}
			this.curingParameters.Clear();

			if (isCured)
			{
				BattleSoundUtil.PlaySE("BattleSkillRepairSE", "SkillRecovery");
			}
		}
	}
}
