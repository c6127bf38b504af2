/*
 * A single action run with a dictionary of string parameters keyed by string.
 */
using System.Collections.Generic;

namespace Landetix.Library.Boumaru
{
    public interface IBoumaruAction
    {
        void Execute (Dictionary<string, string> parameters);
    }
}
