/*
 * Exposes a title string and the path of its texture.
 */
namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpTitle
    {
        string Title { get; }
        string TitleTexturePath { get; }
    }
}
