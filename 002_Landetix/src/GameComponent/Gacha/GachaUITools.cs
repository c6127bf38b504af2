using System;
using Landetix.Dao.MasterData;
using Landetix.GameComponent.City;
using Landetix.GameComponent.Common.UI;
using UnityEngine;

namespace Landetix.GameComponent.Gacha
{
	/// <summary>
	/// Static helpers for the gacha screens: prefab spawning (as the city's), icon sprite names,
	/// alpha tweens and the warning shown when the gacha data has changed.
	/// </summary>
	public static class GachaUITools
	{
		public static GameObject SpawnPrefab( GameObject prefab, Transform spawnParent )
		{
			return CityUITools.SpawnPrefab( prefab, spawnParent );
		}

		public static GameObject SpawnPrefab( GameObject prefab, Vector3 spawnPos, Transform spawnParent )
		{
			return CityUITools.SpawnPrefab( prefab, spawnPos, spawnParent );
		}

		/// <summary>
		/// The atlas sprite of a currency's icon, named after the currency.
		/// </summary>
		public static string CurrencySpriteName( CurrencyType currencyType )
		{
			return "GachaIcon" + currencyType;
		}

		/// <summary>
		/// The atlas sprite of a gacha ticket of the given rarity.
		/// </summary>
		public static string TicketSpriteName( uint rarity )
		{
			return "GachaTicket" + rarity;
		}

		/// <summary>
		/// Fades the object's widgets from one alpha to another; onFinished runs at the end.
		/// </summary>
		public static TweenAlpha BeginTweenAlpha( GameObject target, float from, float to, float duration, Action onFinished )
		{
			TweenAlpha tween = TweenAlpha.Begin( target, duration, to );
			tween.from = from;
			if ( onFinished != null )
			{
				tween.SetOnFinished( () => onFinished() );
			}
			return tween;
		}

		/// <summary>
		/// Tells the player that the gacha's data has been updated; OK runs onClickOk.
		/// </summary>
		public static AlertDialog ShowWarningPopupOnDataUpdated( string message, Action onClickOk )
		{
			return AlertDialog.OpenOk( null, string.Empty, message, onClickOk, false );
		}
	}
}
