/*
 * Carries one IJob, fixed at construction and read-only afterwards, to the scene that receives
 * this parameter.
 */
using TeldaRel;

namespace Landetix.Model.SceneParameter
{
	public class WarFieldResultSceneParameter: SceneParameterBase
	{
        public IJob OnFinalizedWarfieldJob
        {
            get; private set;
        }

        public WarFieldResultSceneParameter(IJob onFinalizedWarfieldJob)
        {
            OnFinalizedWarfieldJob = onFinalizedWarfieldJob;
        }
	}
}
