/// <summary>
/// Conditions of SakashoPayment.GetProducts: the currency the products are bought with, and
/// optionally their label and product type.
/// </summary>
public class SakashoProductCriteria
{
	public SakashoProductCriteria(int currencyId)
	{
		CurrencyId = currencyId;
	}

	public int CurrencyId { get; set; }

	public int? Label { get; set; }

	public int? ProductType { get; set; }
}
