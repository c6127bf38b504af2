/*
 * Item kind stored as uint: InGameItem is 0 and the default, and VirtualCurrency is 1.
 */
namespace Landetix.TransactionObject
{
    public enum SakashoItemType : uint
    {
        InGameItem = 0,
        VirtualCurrency = 1,
    }
}
