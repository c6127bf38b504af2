/*
 * Purchase success receives inventory IDs as an int array, and cancel takes nothing.
 */
namespace SakashoPaymentCallback
{
    public delegate void OnPurchaseSuccess (int[] inventoryIds);
    public delegate void OnPurchaseCancel ();
}
