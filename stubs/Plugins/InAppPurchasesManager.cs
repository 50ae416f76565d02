// Stand-in for the store's in-app purchases, written from its callers. Offers can be listed; every purchase answers
// unpaid (failed) on a later frame. Only a test's own call to StoreAnswersPaid makes a purchase succeed.
using System.Collections;
using UnityEngine;

public class InAppPurchasesManager : MonoBehaviour
{
	public static InAppPurchasesManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public bool ShowVirtualCurrencyOffers()
	{
		return true;
	}

	public void PurchaseProduct(int id)
	{
		Debug.Log("Store: purchase of product " + id + " answered unpaid");
		StartCoroutine(AnswerUnpaid());
	}

	IEnumerator AnswerUnpaid()
	{
		yield return null;
		VirtualCurrencyManager.Instance.PurchasePurchaseMeedsFailed();
	}

	// For tests only: the store answers that product id was paid.
	public void StoreAnswersPaid(int id)
	{
		VirtualCurrencyManager.Instance.RewardPurchasedMeeds(id);
		VirtualCurrencyManager.Instance.PurchaseMeedsSuccessful(id);
	}
}
