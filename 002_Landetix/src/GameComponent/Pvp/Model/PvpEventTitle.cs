using UnityEngine;

namespace Landetix.GameComponent.Pvp.Model
{
    /// <summary>
    /// Pvp title.
    /// </summary>
    public class PvpEventTitle : GameBehaviour, IPvpTitle
    {
        /// <summary>
        /// Holds the event title and the texture path derived from the event ID.
        /// </summary>
        public PvpEventTitle()
        {

        }

        /// <summary>
        /// タイトル
        /// </summary>
        public string Title
        {
            get;
            private set;
        }

        /// <summary>
        /// タイトルテクスチャ
        /// </summary>
        public string TitleTexturePath
        {
            get;
            private set;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="title">タイトル</param>
        /// <param name="eventID">スケジュールID</param>
        public void Initialize(string title, int eventID)
        {
            Title = title;
            // For example, event ID 12 gives "Textures/Pvp/Title/PvpTitle_12.png".
            TitleTexturePath = string.Format("Textures/Pvp/Title/PvpTitle_{0}.png",eventID);
        }
    }
}
