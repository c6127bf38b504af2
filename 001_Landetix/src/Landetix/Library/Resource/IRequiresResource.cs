/*
 * Reports the resource paths an object needs, as a collection of strings.
 */
using System.Collections.Generic;

namespace Landetix.Library.Resource
{
    public interface IRequiresResource
    {
        ICollection<string> GetRequiredResouce ();
    }
}
