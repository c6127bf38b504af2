/*
 * Records which scene, City or Profile, the character dictionary scene treats as its back scene.
 * The constructor requires one.
 */
namespace Landetix.Model.SceneParameter
{
    public class CharacterDictionarySceneParameter : SceneParameterBase
    {
        public CharacterDictionarySceneParameter(BackSceneType backSceneType)
        {
            this.BackScene = backSceneType;

        }

        public enum BackSceneType
        {
            City,
            Profile
        }

        public BackSceneType BackScene { get; private set; }
    }
}
