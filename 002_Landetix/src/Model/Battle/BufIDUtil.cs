/*
 * Checks BufID values against the enum's defined members. It maps giveDamageUp and takeDamageDown
 * to localized names through text keys, and every other ID gets an empty string.
 */
using Landetix.Library;

namespace Landetix.Model.Battle {
	public static class BufIDUtil {
		/// <summary>指定したbufIDがBufID内に定義されている値かどうか</summary>
		/// <param name="bufID">指定したいBufID</param>
		/// <returns>判定結果</returns>
		public static bool IsValidBufID(BufID bufID) {
			return System.Enum.IsDefined(typeof(BufID), bufID);
		}

		/// <summary>Idを、設定されているも見やすい名前の文字列に変換する</summary>
		/// <param name="bufID">指定したいBufID</param>
		/// <returns>表示する文字列</returns>
		public static string GetBufName(BufID bufID) {
			switch(bufID) {
				case BufID.giveDamageUp:
					return TeldaRel.Localize.Text.Get("battle.buf_physical_attack");
				case BufID.takeDamageDown:
					return TeldaRel.Localize.Text.Get("battle.buf_physical_defense");
				default:
					return "";
			}
		}
	}
}
