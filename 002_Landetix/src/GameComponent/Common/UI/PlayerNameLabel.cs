/*
 * Sets the attached label once, in Awake, to the user's name followed by 軍.
 */
using Landetix.Model;
using UnityEngine;

namespace Landetix.GameComponent.Common.UI
{
    [RequireComponent(typeof(UILabel))]
    public class PlayerNameLabel : GameBehaviour
    {
        void Awake()
        {
            var label = this.GetComponent<UILabel>();
            label.text = ModelFacade.Get<UserModel>().Name + "軍";
        }
    }
}
