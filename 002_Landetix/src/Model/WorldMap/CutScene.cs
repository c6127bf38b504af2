/*
 * World-map cut scene; passes its id and grouped action lists to CutSceneBase unchanged.
 */
using Landetix.Model.CutScene;
using System.Collections.Generic;

namespace Landetix.Model.WorldMap
{
	public class CutScene: CutSceneBase
	{
		public CutScene(uint id, List<List<ICutSceneAction>> cutSceneActions) : base(id, cutSceneActions)
		{
		}
	}
}
