/*
 * Exposes the player's stored state for one war field, reading and writing each property straight
 * through to the wrapped record. Clear status is derived from the record's clear count rather than
 * kept as a separate flag.
 */
using Landetix.Dao.PlayerData;

namespace Landetix.Model.WarField
{
    public class UserWarFieldModel
    {
        /// <summary>
        /// 戦場[UTW]
        /// </summary>
        private UserWarFieldDataEntry userWarFieldDataEntry;
		
        public UserWarFieldModel(UserWarFieldDataEntry userWarFieldDataEntry)
        {
            this.userWarFieldDataEntry = userWarFieldDataEntry;
        }
		
        /// <summary>
        /// 戦場IDを取得します。
        /// </summary>
        /// <value>
        /// 戦場のIDが取得されます。
        /// </value>
        public uint WarFieldID {
            get {
                return this.userWarFieldDataEntry.WarFieldID;
            }
        }
		
        /// <summary>
        /// クリアしているかどうか
        /// </summary>
        public bool IsCleared {
            get {
                // Cleared means at least one clear has been counted.
                return this.userWarFieldDataEntry.ClearCount != 0;
            }
            private set {
                // Setting false does nothing, and setting true increments the count instead of
                // storing a flag, so each true assignment counts one more clear.
                if(value) {
                    this.userWarFieldDataEntry.ClearCount ++; 
                }
            }
        }

        /// <summary>
        /// 新規アンロックだったら
        /// </summary>
        public bool IsNew 
        {
            get {
                return this.userWarFieldDataEntry.IsNew;
            }
            set {
                this.userWarFieldDataEntry.IsNew = value;
            }
        }
        
        /// <summary>
        /// 全戦闘中の最高評価
        /// </summary>
        public uint MaxEval 
        {
            get {
                return this.userWarFieldDataEntry.MaxEval;
            }
            set {
                // Stored as given; no comparison with the current maximum happens here.
                this.userWarFieldDataEntry.MaxEval = value;
            }
		}
        
		/// <summary>
		/// Sクリア報酬受け取りフラグ
		/// </summary>
		public bool ReceivedSClearReward
		{
			get {
				return this.userWarFieldDataEntry.ReceivedSClearReward;
			}
			set {
				this.userWarFieldDataEntry.ReceivedSClearReward = value;
			}
		}
        
        /// <summary>
        /// 戦場が攻略されたときに呼ばれます。
        /// </summary>
        public void ClearWarField()
        {
            // Each call adds one to the clear count, e.g. two calls move it from 0 to 2.
            this.IsCleared = true;
        }
    }
}
