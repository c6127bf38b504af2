using UnityEngine;
using Landetix.Events;

namespace Landetix.GameComponent.Pvp.Model
{
    /// <summary>
    /// Pvp schedule.
    /// </summary>
    public class PvpEventSchedule : GameBehaviour, IPvpSchedule
    {
        /// <summary>
        /// Exposes an EventSchedule through IPvpSchedule; Initialize must run before any property
        /// is read, since they all go through the stored schedule.
        /// </summary>
        public PvpEventSchedule()
        {
        }

        /// <summary>
        /// 開催中か
        /// </summary>
        /// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
        public bool IsOpen
        {
            get
            {
                return eventSchedule.IsOpen();
            }
        }

        /// <summary>
        /// 終了済みか
        /// </summary>
        /// <value><c>true</c> if this instance is closed; otherwise, <c>false</c>.</value>
        public bool IsClosed
        {
            get
            {
                return eventSchedule.IsClosed();
            }
        }

        /// <summary>
        /// イベントID
        /// </summary>
        public int EventID
        {
            get
            {
                return eventSchedule.EventID;
            }
        }

        /// <summary>
        /// イベントスケジュールクラス
        /// </summary>
        Landetix.Events.EventSchedule eventSchedule;

        /// <summary>
        /// 初期化する
        /// </summary>
        /// <param name="eventSchedule">鯖スケジュールマスター</param>
        public void Initialize(Landetix.Events.EventSchedule eventSchedule)
        {
            // Kept by reference, so open and closed state is read live on each access.
            this.eventSchedule = eventSchedule;
        }
    }
}
