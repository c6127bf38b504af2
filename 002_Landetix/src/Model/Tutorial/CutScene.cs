/*
 * Tutorial cut scene that passes its ID and grouped action lists straight to CutSceneBase.
 */
using System.Collections.Generic;
using Landetix.Model.CutScene;

namespace Landetix.Model.Tutorial
{
    public class CutScene : CutSceneBase
    {
        public CutScene(uint id, List<List<ICutSceneAction>> cutSceneActions) : base(id, cutSceneActions)
        {
        }
    }
}
