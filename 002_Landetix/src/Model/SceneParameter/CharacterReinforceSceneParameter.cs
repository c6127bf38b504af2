/*
 * Scene parameter for character reinforcement that carries no data.
 */
namespace Landetix.Model.SceneParameter
{
    public class CharacterReinforceSceneParameter : SceneParameterBase
    {
        public CharacterReinforceSceneParameter()
            : base()
        {
        }
    }
}
