/*
 * Notice kinds; the only one is Gacha, numbered 1.
 */
namespace Landetix.Model.AdventCalendar
{
    public enum AdventNoticeType : uint
    {
        Gacha = 1,
    }
}
