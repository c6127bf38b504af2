using System.Collections;

namespace Landetix.GameComponent.CharacterReinforce.InnerScene
{
    /// <summary>
    /// One screen of a character reinforcement scene; the scene root opens, closes and notifies it.
    /// </summary>
    public interface IInnerScene
    {
        IEnumerator GetOpener(IInnerScene formerScene);

        IEnumerator GetCloser(IInnerScene nextScene);

        void EnteringScene();

        void EnteredScene();

        void ExittingScene();

        void ExittedScene();
    }
}
