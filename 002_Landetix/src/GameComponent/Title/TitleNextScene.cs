/*
 * Picks the scene the title screen leads to and switches to it with a cross-fade. It checks four
 * sources in a fixed order, and the first hit wins. First comes war field session data held in
 * memory, then war field chain data stored locally. Next are open event schedules that have a PvP
 * scheme and user data with a non-Null battle state. Otherwise the tutorial director chooses the
 * scene.
 */
using System.Linq;
using TeldaRel.Transaction;
using Landetix.Dao.PlayerData;
using Landetix.Events;
using Landetix.Events.Common;
using Landetix.Events.Common.UserEventData;
using Landetix.GameComponent.Common;
using Landetix.GameComponent.Tutorial;
using Landetix.Events.Schemes;

namespace Landetix.GameComponent.Title
{

    /// <summary>
    /// タイトル画面から移動する画面を選択する
    /// </summary>
    public class TitleNextScene
    {

        /// <summary>
        /// 対戦スキームかどうかを判定する述語
        /// </summary>
        static System.Predicate<IEventScheme> isPvpScheme = (IEventScheme scheme) =>
        {
            // The `as` cast matches Pvp and any subclass of it, so a null scheme or any other
            // scheme type gives false.
            return (null != scheme as Landetix.Events.Schemes.Pvp);
        };

        /// <summary>
        /// Constructors
        /// </summary>
        public TitleNextScene()
        {
        }

        /// <summary>
        /// タイトル画面から移動する画面を決めて移動させる
        /// </summary>
        public Scenes Dispatch()
        {
            // The chosen scene is returned as well as switched to, so the caller learns where the
            // title screen went.
            var next = this.GetNextScene();
            SceneSwitcher.SwitchScene(next, null, "CrossFadeSceneTransition");
            return next;
        }

        /// <summary>
        /// タイトル画面から移動する画面を選択する
        /// ・戦場の継続用データがあれば戦場
        /// ・対戦中のイベントがあれば対戦
        /// ・それ以外はチュートリアルの進行状況に応じた画面
        /// </summary>
        private Scenes GetNextScene()
        {
            // メモリ上に保持している戦場の継続用データ
            var heap = (UserWarFieldSessionData)HeapManager.Get(typeof(UserWarFieldSessionData).ToString());
            // A missing heap entry is not an error: control falls through to the locally stored
            // chain data.
            if (null != heap)
            {
                // A single entry is enough to resume the war field; zero entries falls through.
                if (0 < ((TeldaRel.Transaction.Dao)heap).Entries<UserWarFieldSessionDataEntry>().Count)
                {
                    return Scenes.WarField;
                }
            }

            // ローカルに保持している戦場の継続用データ
            var dao = TeldaRel.Transaction.Dao.GetInstance<UserWarFieldChainData>();
            if (null != dao)
            {
                // The local chain data is consulted only when the in-memory session data is
                // missing or empty.
                if (0 < ((TeldaRel.Transaction.Dao)dao).Entries<UserWarFieldChainDataEntry>().Count)
                {
                    return Scenes.WarField;
                }
            }

            // 対戦中のイベント
            var next = Scenes.FeaturedContent;
            var isBattle = false;
            var openingSchedules = new EventScheduleBuilder().BuildOpeningEventSchedules();
            foreach (var schedule in openingSchedules)
            {
                // Find returns the first matching scheme or null, so schedules without a PvP
                // scheme are skipped.
                var scheme = schedule.Schemes.Find(isPvpScheme);
                if (null == scheme) { continue; }

                // A closed schedule is skipped even when it has a PvP scheme.
                if (schedule.IsClosed()) { continue; }
                var models = new UserEventDataModelCollection();
                var model = models.FindByEventID(schedule.EventID, false);
                if (null == model) { continue; }
                var mod = model.GetUserEventSchemeData<Landetix.Events.Schemes.Pvp, PvpUserEventSchemeDataModel>();
                if (null == mod) { continue; }
                // A Null battle state means the user holds scheme data but has no battle under way
                // for this event.
                if (PvpUserEventSchemeDataModel.BattleStateType.Null == mod.BattleState) { continue; }
                next = Scenes.Pvp;
                isBattle = true;
                // The loop stops at the first schedule with an active battle, and later schedules
                // are not examined.
                break;
            }
            if (isBattle) { return next; }

            // チュートリアルの進行状況に応じた画面
            return TutorialDirector.Instance.GetNextSceneForTitleScene();
        }
    }
}
