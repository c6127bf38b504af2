/*
 * Calendar event kinds: 0 means no event, and 1 to 7 each show a popup of a given kind.
 */
namespace Landetix.Model.AdventCalendar
{
    public enum AdventEventType : uint
    {
        NoEvent          = 0,
        ShowPopupDefault = 1,
        ShowPopupURL     = 2,
        ShowPopupWorld   = 3,
        ShowPopupEvent   = 4,
        ShowPopupReinforce = 5,
        ShowPopupGacha     = 6,
        ShowPopupInfo      = 7,
    }
}
