namespace Landetix.GameComponent.City
{
    /// <summary>
    /// Called when a mail message popup (single or grouped) closes.
    /// </summary>
    public delegate void MailMessagePopupOnCloseCallback();
}
