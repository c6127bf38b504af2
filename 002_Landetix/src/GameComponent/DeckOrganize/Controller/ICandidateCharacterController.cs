using Landetix.Model.Character;
using UnityEngine;

namespace Landetix.GameComponent.DeckOrganize.Controller
{
    /// <summary>
    /// One entry of CharacterCandidateListController: the character it holds, drawn on a pooled object.
    /// </summary>
    public interface ICandidateCharacterController
    {
        ISpecialFeatureUserCharacter SpecialFeatureUserCharacterModel { get; }

        void Attach(GameObject gameObject);
    }
}
