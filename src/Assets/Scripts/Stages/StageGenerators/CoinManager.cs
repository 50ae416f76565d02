/*
 * Keeps a singleton that spawns pooled coins at intervals counted in SetupCoins calls. After
 * Initialization fills two recyclers, each call ticks two countdowns, and when one reaches zero it
 * places coins behind a random child of the given column.
 */
using UnityEngine;

public class CoinManager : MonoBehaviour 
{
	public static CoinManager Instance;
	
	private int _meedsRate;
	private int _meedsCounter;
	private int _celestsRate;
	private int _celestsCounter;
	
	private ObjectRecycler[] _coinRecyclers;		

	void Awake()
	{
		Instance = this;
	}

	public void Initialization()
	{
		_coinRecyclers = new ObjectRecycler[2];
		GameObject coin;
		
		Texture2D texture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("items") as Texture2D;
		coin = Resources.Load("_Coins/0") as GameObject;
        coin.transform.GetChild(0).GetChild(0).renderer.material.SetTexture("_MainTex", texture);
		_coinRecyclers[0] = new ObjectRecycler(coin, 1);
		
		coin = Resources.Load("_Coins/1") as GameObject;
		coin.transform.GetChild(0).GetChild(0).renderer.material.SetTexture("_MainTex", texture);
		_coinRecyclers[1] = new ObjectRecycler(coin, 5);		
		
		
		_meedsRate = 40;
		_meedsCounter = Random.Range(20, 30);
		_celestsRate = 6;
		_celestsCounter = 14;
	}

	public void SetupCoins(Transform coinsCol, Transform coinsHolder)
	{
		int typeID = 0;
		int total = 0;
		// Only one coin type spawns per call, and the second countdown ticks only when the first
		// one does not hit zero. For example, counter 1 becomes 0, so one type-1 coin is placed
		// and the counter resets to its rate.
		if(--_meedsCounter == 0)
		{
			typeID = 1;
			total = 1;
			_meedsCounter = _meedsRate;
		}
		else if(--_celestsCounter == 0)
		{
			typeID = 0;
			total = 5;
			_celestsCounter = _celestsRate;
		}
		else
		{
			return;
		}
		
		//việc lựa chọn vị trí
		int posID = Random.Range(0, coinsCol.childCount);
		//khoảng cách giữa hai Lockers
		float deltaZ = 3f; 
				
		for(int i = 0; i < total; i++)
		{
			GameObject nextCoin = _coinRecyclers[typeID].NEXT_FREE;
			Transform nextCoinTransform = nextCoin.transform;
			
			
			// Coins sit 3, 6, 9 and further units behind the chosen child, along its negative
			// forward axis.
			nextCoinTransform.position = coinsCol.GetChild(posID).position + coinsCol.GetChild(posID).forward * (-deltaZ);
			deltaZ += 3f;
			
			nextCoinTransform.rotation = coinsCol.GetChild(posID).rotation;
			
			nextCoinTransform.parent = coinsHolder;
		}
	}
	
	public ObjectRecycler[] GetCoinRecyclers()
	{
		return _coinRecyclers;
	}
	
	public void IncrementCoinCounter(int val)
	{
		// Raising this countdown delays the next five-coin group by that many calls.
		_celestsCounter += val;
		
	}
	
	public void ResetToDefault()
	{
		_meedsRate = 100;
		_meedsCounter = Random.Range(90, 100);
		_celestsRate = 10;
		_celestsCounter = Random.Range(4, 7);
	}
}
