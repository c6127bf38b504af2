/*
 * Advent calendar cut scene that passes its ID and grouped action lists to CutSceneBase.
 */
using System.Collections.Generic;
using Landetix.Model.CutScene;

namespace Landetix.Model.AdventCalendar
{
    public class CutScene : CutSceneBase
    {
        public CutScene(uint id, List<List<ICutSceneAction>> cutSceneActions) : base(id, cutSceneActions)
        {
        }
    }
}
