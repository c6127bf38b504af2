/*
 * An internal interface that requires only ToString, which every object already has.
 */
namespace UniRx
{
    interface ITuple
    {
        string ToString();
    }
}
