/*
 * Converts a save-data dictionary passed to it and reports the outcome as a bool.
 */
using System;
using System.Collections.Generic;

namespace Landetix.GameComponent.WarField.Model.Version
{
    public interface IVersion
    {
        bool ConvertSaveData(Dictionary<string, System.Object> saveData);
    }
}
