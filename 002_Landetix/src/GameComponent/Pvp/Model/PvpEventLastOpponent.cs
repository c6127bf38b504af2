using UnityEngine;


namespace Landetix.GameComponent.Pvp.Model
{
	//==========================================================================
	//! 最後の試練用対戦イベントの対戦相手データクラス
	public class PvpEventLastOpponent : GameBehaviour, IPvpLastOpponent
	{
	}

}
