/*
 * Holds one buff's ID, remaining turns and strength. Clone copies all three, so changing the copy
 * leaves the stored buff unchanged.
 */
using Landetix.Library;
namespace Landetix.Model.Battle {
	/// <summary> バフ情報が詰まっているクラス </summary>
	public class BufInfo {

		public BufID bufID;
		public int restTurn;
		public int coeff;

		/// <summary> ここまでに定義したフィールドを含めてディープコピーしたクラスを返す </summary>
		/// <returns>コピーしたBufInfo</returns>
		public BufInfo Clone() {
			return new BufInfo() {
				bufID = this.bufID,
				restTurn = this.restTurn,
				coeff = this.coeff,
			};
		}
	}
}
