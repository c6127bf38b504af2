/*
 * Shows the gem summary after leaving a war field, filling its labels from the session statistics.
 * Each charge line shows a per-use price and a count-times-price total. The consumed total is
 * copied straight from the statistics, and the starting balance is rebuilt by adding it back to
 * the current gem inventory.
 */
using Landetix.Dao.PlayerData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Common.UI;
using Landetix.Model.Inventory;
using System;

namespace Landetix.GameComponent.Title.ExitWarField
{
	public class ExitWarFieldGemDialogController : ExitWarFieldDialogBase
	{
		[UnityEngine.SerializeField]
		private UILabel requiredAmountForExtendRoundLabel;
		
		[UnityEngine.SerializeField]
		private UILabel calculationForExtendRoundLabel;
		
		[UnityEngine.SerializeField]
		private UILabel requiredAmountForRecoverEmptyLifeLabel;
		
		[UnityEngine.SerializeField]
		private UILabel calculationForRecoverEmptyLifeLabel;
		
		[UnityEngine.SerializeField]
		private string gemRequiredAmountLabelFormat;
		
		[UnityEngine.SerializeField]
		private string gemCalculationLabelFormat;
		
		[UnityEngine.SerializeField]
		public UILabel initialGemAmountLabel;
		
		[UnityEngine.SerializeField]
		public UILabel consumedGemAmountLabel;
		
		public System.Action OnClickOk;
		
		public void Initialize(UIRoot uiRoot, UserWarFieldSessionDataEntry userWarFieldSessionData)
		{
			base.Initialize(uiRoot);
			// Statistic is read without a null check; ExitWarFieldController opens this dialog
			// only when Statistic is set and ConsumedGemAmount is above zero.
			UserWarFieldSessionDataEntry.StatisticData statisticData = userWarFieldSessionData.Statistic;
			// Example: ExtendRound 4 gives 4 × 1 = 4 gems on the extend line.
			uint gemPerExtendRound = 1u;
			uint extendRoundCount = statisticData.ExtendRound;
			uint extendRoundGemAmount = gemPerExtendRound * extendRoundCount;
			this.requiredAmountForExtendRoundLabel.text = string.Format(this.gemRequiredAmountLabelFormat, gemPerExtendRound);
			this.calculationForExtendRoundLabel.text = string.Format(this.gemCalculationLabelFormat, extendRoundCount, extendRoundGemAmount);
			uint gemPerRecoverEmptyLife = 3u;
			// Both recovery counts are billed alike: 2 without units alive and 1 with gives a
			// count of 3 and a total of 3 × 3 = 9.
			uint recoverEmptyLifeCount = statisticData.RecoverEmptyLifeWithoutUnitsAlive + statisticData.RecoverEmptyLifeWithUnitsAlive;
			uint recoverEmptyLifeGemAmount = gemPerRecoverEmptyLife * recoverEmptyLifeCount;
			this.requiredAmountForRecoverEmptyLifeLabel.text = string.Format(this.gemRequiredAmountLabelFormat, gemPerRecoverEmptyLife);
			this.calculationForRecoverEmptyLifeLabel.text = string.Format(this.gemCalculationLabelFormat, recoverEmptyLifeCount, recoverEmptyLifeGemAmount);
			this.consumedGemAmountLabel.text = statisticData.ConsumedGemAmount.ToString();
			// Current inventory plus what the session consumed; for example, 10 now and 13
			// consumed shows 23 as the starting amount.
			this.initialGemAmountLabel.text = (InventoryModel.Gem().Count + statisticData.ConsumedGemAmount).ToString();
		}
		
		public void OnClickOkButton()
		{
			this.OnClickOk();
		}
		
		/// <summary>
		/// The back key opens the quit-application dialog rather than closing this one.
		/// </summary>
		public override void Back()
		{
			Landetix.GameComponent.Common.UI.AlertDialog.OpenQuitApplicationDialog();
		}
	}
}
