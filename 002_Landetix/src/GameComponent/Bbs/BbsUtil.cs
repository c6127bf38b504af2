/*
 * Small board helpers: prefab spawning delegates to GachaUITools, and debug logging prefixes
 * messages with "[BBS]" and wraps them in a color rich-text tag.
 */
using UnityEngine;
using System;

using Landetix.GameComponent.Common;
using Landetix.GameComponent.Gacha;

namespace Landetix.GameComponent.Bbs
{
	/// <summary>
	/// BBSユーティリティ
	/// </summary>
	public static class BbsUtil
	{
		/// <summary>
		/// プレハブ生成
		/// </summary>
		public static GameObject SpawnPrefab(GameObject prefab, Transform spawnParent)
		{
			return GachaUITools.SpawnPrefab(prefab, spawnParent);
		}

		/// <summary>
		/// デバッグ色付き出力
		/// </summary>
		public static void ColoredDebugLog(string log, string colorName = "cyan")
		{
			string debugLabel = DebugColorTagFormat(colorName);
			Debug.Log(String.Format(debugLabel, "[BBS] " + log));
		}

		// ログ出力フォーマット
		private static string DebugColorTagFormat(string colorName)
		{
			// For example, "red" gives <color=red>{0}</color>, and String.Format then puts the
			// message at {0}.
			return "<color=" + colorName + ">{0}</color>";
		}
	}
}
