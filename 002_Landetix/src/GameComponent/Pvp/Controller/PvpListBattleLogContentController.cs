/*
 * Adapts one battle-log entry to the scrollable grid. It reports no content of its own, and for
 * each row object it is given, Initialize wires that row's PvpListBattleLogController to the cache
 * and the entry.
 */
using Landetix.GameComponent.Common.UI;
using Landetix.GameComponent.Pvp.Model;
using Landetix.Library.Resource;
using UnityEngine;

namespace Landetix.GameComponent.Pvp.Controller
{
    public class PvpListBattleLogContentController : IScrollableGridContent
    {
        private IResourceCache resourceCache;
        private IPvpListBattleLog listBattleLog;

        public PvpListBattleLogContentController(IResourceCache resourceCache,
            IPvpListBattleLog listBattleLog)
        {
            this.resourceCache = resourceCache;
            this.listBattleLog = listBattleLog;
        }

        public bool HasOriginalContent
        {
            get { return false; }
        }

        public GameObject OriginalContent
        {
            // HasOriginalContent is always false, and reading this property always throws.
            get { throw new System.Exception("Impossible!"); }
        }

        public void Initialize(GameObject gameObject)
        {
            PvpListBattleLogController controller = gameObject.GetComponent<PvpListBattleLogController>();
            // Initialize must come before the setter, because setting the log runs the icon's
            // Setup, which loads a thumbnail from the cache passed here.
            controller.Initialize(resourceCache);
            controller.PvpListBattleLog = listBattleLog;
        }

        public void BeforeDetach(GameObject gameObject)
        {
        }
    }
}
