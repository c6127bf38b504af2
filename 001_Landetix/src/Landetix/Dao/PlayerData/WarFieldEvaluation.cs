/*
 * Implicit numbering gives C=0, B=1, A=2, S=3, so S > A > B > C numerically. NotEvaluated is 4 and
 * compares above all of them.
 */
namespace Landetix.Dao.PlayerData
{
    public enum WarFieldEvaluation
    {
        C = 0,
        B,
        A,
        S,
        NotEvaluated,
    }
}
