using System.Collections;
using System.Collections.Generic;

namespace Landetix.Model.CutScene
{
    /// <summary>
    /// A cut scene: groups of actions played one group after another, and how many times it has
    /// been played, which is saved under "ID" and "PlayCount".
    /// </summary>
    public abstract class CutSceneBase : ICutScene
    {
        private readonly List<List<ICutSceneAction>> cutSceneActions;

        protected CutSceneBase(uint id, List<List<ICutSceneAction>> cutSceneActions)
        {
            ID = id;
            this.cutSceneActions = cutSceneActions;
        }

        public uint ID { get; private set; }

        public uint PlayCount { get; private set; }

        /// <summary>
        /// Each step is one group, a List&lt;ICutSceneAction&gt;.
        /// </summary>
        public IEnumerator GetActionsIterator()
        {
            return cutSceneActions.GetEnumerator();
        }

        public void IncrementPlayCount()
        {
            PlayCount++;
        }

        /// <summary>
        /// Save data without a play count leaves it as it is.
        /// </summary>
        public void LoadSaveData(Dictionary<string, object> saveData)
        {
            object playCount;
            if (saveData.TryGetValue("PlayCount", out playCount))
            {
                PlayCount = uint.Parse(playCount.ToString());
            }
        }

        public Dictionary<string, object> ToSaveData()
        {
            return new Dictionary<string, object> { { "ID", ID }, { "PlayCount", PlayCount } };
        }
    }
}
