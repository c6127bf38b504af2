/*
 * Three footer buttons numbered 1 to 3; zero names none of them.
 */
namespace Landetix.Model.Hud
{
    public enum FooterButtonType
    {
        Castle = 1,
        Battle = 2,
        Option = 3,
    }
}
