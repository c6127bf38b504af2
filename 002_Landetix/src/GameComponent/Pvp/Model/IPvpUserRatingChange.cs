/*
 * Exposes only the grade text of a rating change.
 */
namespace Landetix.GameComponent.Pvp.Model
{
    public interface IPvpUserRatingChange
    {
        string ValueGrade { get; }
    }
}
