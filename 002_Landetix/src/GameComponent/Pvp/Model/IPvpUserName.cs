/*
 * Holds a user name along with its ToSaveData dictionary form.
 */
using System.Collections.Generic;

namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpUserName
    {
        string Name { get; }
        Dictionary<string, object> ToSaveData();
    }
}
