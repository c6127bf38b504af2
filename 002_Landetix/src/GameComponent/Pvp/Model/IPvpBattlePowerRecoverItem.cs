using Landetix.Model.Inventory;
using System;

namespace Landetix.GameComponent.Pvp.Model
{
	/// <summary>
	/// Check CanConsume before calling Consume. Consume uses one item, and the callback's bool
	/// reports the outcome.
	/// </summary>
	public interface IPvpBattlePowerRecoverItem
	{
		/// <summary>
		/// 関連して保持しているアイテムインベントリ.
		/// </summary>
		BattlePowerRecoverItemInventory BattlePowerRecoverItemInventory
		{
			get;
		}
        
        /// <summary>
        /// この道具の所持数
        /// </summary>
        uint Amount
        {
            get;
        }

		/// <summary>
		/// 回復量.
		/// </summary>
		int RecoverAmount { get; }
		
		/// <summary>
		/// Determines whether this instance can consume.
		/// </summary>
		/// <returns>
		/// <c>true</c> if this instance can consume; otherwise, <c>false</c>.
		/// </returns>
		bool CanConsume();
        
        /// <summary>
        /// この道具を1つ消費する
        /// </summary>
        /// <param name="callback">終了時コールバック</param>
        void Consume(Action<bool> callback);
	}
}
