using System.Collections.Generic;

namespace Landetix.GameComponent.City
{
    /// <summary>
    /// Called by PresentBoxView when the receipt of the mails of some cells has finished.
    /// </summary>
    public delegate void FetchCellCallback(bool success, List<MessageBoxCell> fetchedCells);
}
