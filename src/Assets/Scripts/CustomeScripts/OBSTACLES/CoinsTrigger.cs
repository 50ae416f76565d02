using UnityEngine;

// On the coin prefabs (tag "Coin"): "_Coins/0" is a Celest, "_Coins/1" a Meed (CoinManager's two recyclers).
// The player picks a coin up by touching it; MagnetTrigger makes it fly to the player first.
public class CoinsTrigger : MonoBehaviour
{
	// The index of the coin's recycler in CoinManager: 0 a Celest, 1 a Meed (prefab data).
	public int COIN_TYPE;

	Transform _magnet;

	// Taken from its pool again: a fresh coin.
	void OnEnable()
	{
		_magnet = null;
	}

	public void MakeMeMagnetized(Transform magnet)
	{
		_magnet = magnet;
	}

	void Update()
	{
		if(_magnet == null || GameplayManager.Instance.MAIN_GAME_STATE != GameplayManager.MainGameState.RunGame)
			return;

		transform.position = Vector3.MoveTowards(transform.position, _magnet.position, 60f * Time.deltaTime);
		// Reaching the magnet is reaching the player it sits on.
		if(Vector3.Distance(transform.position, _magnet.position) <= 1.5f)
			Collect();
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
			Collect();
	}

	void Collect()
	{
		if(COIN_TYPE == 1)
		{
			VirtualCurrencyManager.Instance.RewardMeeds(1);
			SFXBGMManager.Instance.PlayPickupMeedSFX();
		}
		else
		{
			GameplayManager.Instance.ResetCollectedCelests(GameplayManager.Instance.GetCollectedCelests() + 1);
			SFXBGMManager.Instance.PlayPickupCelestSFX();
		}

		transform.parent = null;
		CoinManager.Instance.GetCoinRecyclers()[COIN_TYPE].freeObject(gameObject);
	}
}
