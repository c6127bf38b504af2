/*
 * Returns two arrays of uint type IDs: those to discard and those to ignore.
 */
namespace Landetix.Library.UserAction
{
    public interface IUserInteractive
    {
        uint [] GetTypesToDiscard ();
        uint [] GetTypesToIgnore ();
    }
}
