using UnityEngine;

// An offer of VirtualCurrencyManager: Meeds bought for DollarPrice in the store, or Celests bought for Price Meeds.
public class VirtualCurrencyOffer
{
	/// <summary>
	/// Plain fields with no checks, so values are used exactly as assigned.
	/// </summary>
	public string ImageName;
	public string Title;
	public string DollarPrice;	// shown as it is, e.g. "$0.99"
	public int Amount;			// Meeds or Celests given
	public int Price;			// in Meeds (Celest offers)
}
