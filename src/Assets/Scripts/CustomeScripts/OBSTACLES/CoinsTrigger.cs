using UnityEngine;

// On the coin prefabs (tag "Coin"): "_Coins/0" is a Celest, "_Coins/1" a Meed (CoinManager's two recyclers).
// The player picks a coin up by touching it; MagnetTrigger makes it fly to the player first.
public class CoinsTrigger : MonoBehaviour
{
	private const int CELEST = 0;
	private const int MEED = 1;

	// 0 = Celest, 1 = Meed: the index of the coin's recycler in CoinManager. Set by the prefab data; when it is left
	// at -1 the coin's name ("0(Clone)", "1(Clone)") tells it.
	public int COIN_TYPE = -1;

	private const float MAGNET_START_SPEED = 40f;
	private const float MAGNET_ACCELERATION = 200f;
	private const float MAGNET_REACH_DISTANCE = 1.5f;

	private Transform _myTransform;
	private Transform _magnet;
	private bool _isMagnetized;
	private bool _isCollected;
	private float _magnetSpeed;

	void Awake()
	{
		_myTransform = transform;
	}

	// Taken from its pool again: a fresh coin.
	void OnEnable()
	{
		_magnet = null;
		_isMagnetized = false;
		_isCollected = false;
	}

	private int CoinType
	{
		get
		{
			if(COIN_TYPE >= 0)
				return COIN_TYPE;
			int id;
			if(int.TryParse(name.Replace("(Clone)", string.Empty).Trim(), out id))
				return id;
			return CELEST;
		}
	}

	public void MakeMeMagnetized(Transform magnet)
	{
		if(_isCollected || magnet == null)
			return;

		if(!_isMagnetized)
			_magnetSpeed = MAGNET_START_SPEED;
		_magnet = magnet;
		_isMagnetized = true;
	}

	void Update()
	{
		if(!_isMagnetized || _isCollected)
			return;

		if(_magnet == null || !_magnet.gameObject.activeInHierarchy)
		{
			_isMagnetized = false;
			_magnet = null;
			return;
		}

		if(IsGamePaused())
			return;

		if(_myTransform == null)
			_myTransform = transform;

		_magnetSpeed += MAGNET_ACCELERATION * Time.deltaTime;
		_myTransform.position = Vector3.MoveTowards(_myTransform.position, _magnet.position, _magnetSpeed * Time.deltaTime);

		// Reaching the magnet is reaching the player it sits on.
		if(Vector3.Distance(_myTransform.position, _magnet.position) <= MAGNET_REACH_DISTANCE)
			Collect();
	}

	void OnTriggerEnter(Collider other)
	{
		if(other != null && other.tag == "Player")
			Collect();
	}

	private void Collect()
	{
		if(_isCollected)
			return;
		_isCollected = true;
		_isMagnetized = false;
		_magnet = null;

		if(CoinType == MEED)
		{
			if(VirtualCurrencyManager.Instance != null)
				VirtualCurrencyManager.Instance.RewardMeeds(1);
			if(SFXBGMManager.Instance != null)
				SFXBGMManager.Instance.PlayPickupMeedSFX();
		}
		else
		{
			if(GameplayManager.Instance != null)
				GameplayManager.Instance.ResetCollectedCelests(GameplayManager.Instance.GetCollectedCelests() + 1);
			if(SFXBGMManager.Instance != null)
				SFXBGMManager.Instance.PlayPickupCelestSFX();
		}

		GoBackToPool();
	}

	private void GoBackToPool()
	{
		if(_myTransform == null)
			_myTransform = transform;
		_myTransform.parent = null;

		ObjectRecycler[] recyclers = CoinManager.Instance != null ? CoinManager.Instance.GetCoinRecyclers() : null;
		int type = CoinType;
		if(recyclers != null && type >= 0 && type < recyclers.Length && recyclers[type] != null)
			recyclers[type].freeObject(gameObject);
		else
			gameObject.SetActiveRecursively(false);
	}

	private static bool IsGamePaused()
	{
		GameplayManager gameplay = GameplayManager.Instance;
		return gameplay != null &&
			(gameplay.MAIN_GAME_STATE == GameplayManager.MainGameState.PauseGame ||
			 gameplay.MAIN_GAME_STATE == GameplayManager.MainGameState.PauseGameAnim);
	}
}
