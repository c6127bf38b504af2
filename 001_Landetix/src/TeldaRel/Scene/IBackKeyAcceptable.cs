namespace TeldaRel.Scene
{
    /// <summary>
    /// Something on screen that the back key closes. It pushes itself on HistoryManager's stack;
    /// the back key calls Back on the top one, which pops itself.
    /// </summary>
    public interface IBackKeyAcceptable
    {
        void Back();
    }
}
