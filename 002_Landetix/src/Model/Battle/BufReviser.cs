/*
 * Keeps at most one active buff per BufID. Adding an ID that is already present overwrites its
 * strength and turns instead of stacking. Getters hand out clones, so stored entries change only
 * through AddBuf, UpdateTurn and the clear methods. Damage coefficients are read from the
 * giveDamageUp and takeDamageDown entries, with coeff taken as a percentage.
 */
using System.Collections.Generic;
using Landetix.Library;

namespace Landetix.Model.Battle {
	public class BufReviser {
		/// <summary>戦闘に影響を及ぼす、いわゆるバフをここで保持</summary>
		private Dictionary<BufID, BufInfo> bufInfos = new Dictionary<BufID, BufInfo>();

		/// <summary>指定したBufがそのタイプのBufであれば（bling's setting）、高い方のcoeefを優先して保持する</summary>
		/// <param name="bufID">判定したいBufID</param>
		/// <returns>上書きするならtrue</returns>
		public bool IsOverrideHigherCoeff(BufID bufID) {
			// Only giveDamageUp and takeDamageDown return true.
			switch(bufID) {
				case BufID.giveDamageUp:
				case BufID.takeDamageDown:
					return true;
				default:
					return false;
			}
		}

		/// <summary>指定したBufがそのタイプのBufであれば（bling's setting）、低い方のcoeefを優先して保持する</summary>
		/// <param name="bufID">判定したいBufID</param>
		/// <returns>上書きするならtrue</returns>
		public bool IsOverriedLowerCoeff(BufID bufID) {
			return false;
		}

		/// <summary>指定したBufが未登録であれば、指定した値でBufを発動、登録済みであれば、指定した値で上書きする</summary>
		/// <param name="bufID">追加したいBufID</param>
		/// <param name="coeff">追加したいBufの強さ, 今後バフデバフのパーセンテージを表したくなったらそれはこのcoeffのことです</param>
		/// <param name="turn">追加したいBufの有効ターン数</param>
		/// <returns>追加したバフの内容</returns>
		public BufInfo AddBuf(BufID bufID, int coeff, int turn) {
			// An existing buff is overwritten unconditionally. For example, a coeff of 30 followed
			// by AddBuf with 10 leaves 10. Both branches return a clone, not the stored object.
			if(bufInfos.ContainsKey(bufID)) {
				BufInfo result = bufInfos[bufID];

				result.coeff = coeff;
				result.restTurn = turn;
				return result.Clone();					
			} else {
				BufInfo result = new BufInfo();
				result.bufID = bufID;
				result.coeff = coeff;
				result.restTurn = turn;
				
				bufInfos.Add(bufID, result);
				return result.Clone();
			}
		}

		/// <summary>先ほどAddBufでUnitの状態に加えたバフの配列を返す</summary>
		/// <returns>バフのリスト</returns>
		public List<BufInfo> GetBufs() {
			List<BufInfo> result = new List<BufInfo>();
			foreach(BufID bufID in bufInfos.Keys) {
				result.Add(bufInfos[bufID].Clone());
			}
			return result;
		}

		/// <summary>指定したBufが挿入済みなら削除する</summary>
		/// <param name="bufID">指定バフのID</param>
		public void ClearBuf(BufID bufID) {
			if(bufInfos.ContainsKey(bufID)) {
				bufInfos.Remove(bufID);
			}
		}

		public void ClearBufAll() {
			bufInfos.Clear();
		}

		/// <summary>ターンが経過し、restTurnが0になったら削除する。削除したBufIDを返す</summary>
		public List<BufID> UpdateTurn() {
			List<BufID> delBufIDs = new List<BufID>();
			// Each entry is changed during enumeration, which is allowed because BufInfo is a
			// reference type. Removal waits for the second loop, because removing from a
			// Dictionary while enumerating its keys throws InvalidOperationException.
			foreach(BufID bufID in bufInfos.Keys) {
				BufInfo bufInfo = bufInfos[bufID];
				bufInfo.restTurn -= 1;

				// A buff added with turn 1 expires on the first UpdateTurn. A turn of 0 or less
				// also expires on the first call.
				if(bufInfo.restTurn <= 0) {
					delBufIDs.Add(bufID);
				}
			}

			foreach(BufID delID in delBufIDs) {
				ClearBuf(delID);
			}

			return delBufIDs;
		}
		private BufInfo GetBufInfo(BufID bufID) {
			if(bufInfos.ContainsKey(bufID)) {
				return bufInfos[bufID];
			}
			return null;
		}

		/// <summary>指定したBufが有効ならtrueをリターンする</summary>
		/// <param name="bufID">判定したいBufID</param>
		/// <returns>判定結果</returns>
		public bool IsValidBuf(BufID bufID) {
			return GetBufInfo(bufID) != null;
		}

		/// <summary>送るダメージから掛け算したい係数を取得する。現在は攻撃力アップしか見ていない</summary>
		/// <returns>係数</returns>	
		public float GetGiveDamageCoff() {
			BufInfo bufInfo = GetBufInfo(BufID.giveDamageUp);
			if(bufInfo != null) {
				// Uses float division: a coeff of 30 gives 1.3, and no buff gives 1.
				float coeffAry = (float)(bufInfo.coeff / 100f) + 1f;
				return coeffAry;	
			}
			return 1f;
		}

		/// <summary>受けるダメージ量を減らす数を係数で返す</summary>
		/// <returns>係数</returns>
		public float GetTakeDamageCoff() {
			BufInfo bufInfo = GetBufInfo(BufID.takeDamageDown);
			if(bufInfo != null) {
				// A coeff of 30 gives 0.7. Anything above 100 is clamped to 0, so the multiplier
				// never goes negative. A negative coeff gives a value above 1.
				float coeffAry = 1f - (float)(bufInfo.coeff / 100f);
				if(coeffAry < 0f) {
					coeffAry = 0f;
				}
				return coeffAry;
			}	
			return 1f;
		}
	}

}
