using UnityEngine;

// On the player's and the demons' weapon children ("MainWeapon", "SuperBlastWeapon", "Rocket01Weapon", ...).
// The owner sets it up (category, id, rates, impact, bullet prefab), then calls SetupBulletRecycler once and fires
// with Launch (one bullet forward), LaunchDoubleGun (both barrels, no faster than FIRE_RATE) or LaunchRocket01 (a
// guided rocket, one of AMOUNT).
public class Weapon : MonoBehaviour
{
	public enum WeaponCategory
	{
		Main,
		Secondary,
		Demonic
	}

	public WeaponCategory WEAPON_CATEGORY;
	public string WEAPON_ID;
	public float FIRE_RATE;
	public float BULLET_SPEED;
	public float IMPACT;
	public int AMOUNT;
	public float BULLET_ROTATION_SPEED;
	public GameObject BULLET_PREFAB;

	private const int BULLETS_IN_POOL = 10;
	private const float BARREL_OFFSET = 1f;			// each barrel of a double gun sits this far to the side
	private const float ROCKET_SEARCH_RADIUS = 300f;

	private ObjectRecycler _bulletRecycler;
	private GameObject _recyclerPrefab;
	private float _nextFireTime;
	private Transform _myTransform;
	private Player _ownerPlayer;
	private bool _isOwnerChecked;

	private Transform MY_TRANSFORM
	{
		get
		{
			if(_myTransform == null)
				_myTransform = transform;
			return _myTransform;
		}
	}

	// The player this weapon is mounted on; null for a demon's weapon.
	private Player OWNER_PLAYER
	{
		get
		{
			if(!_isOwnerChecked)
			{
				for(Transform t = MY_TRANSFORM; t != null; t = t.parent)
				{
					Player player = t.GetComponent<Player>();
					if(player != null)
					{
						_ownerPlayer = player;
						break;
					}
				}
				_isOwnerChecked = true;
			}
			return _ownerPlayer;
		}
	}

	public void SetupBulletRecycler()
	{
		if(BULLET_PREFAB == null)
		{
			Debug.Log("Weapon " + WEAPON_ID + " has no BULLET_PREFAB");
			return;
		}
		if(_bulletRecycler != null && _recyclerPrefab == BULLET_PREFAB)
			return;

		_bulletRecycler = new ObjectRecycler(BULLET_PREFAB, BULLETS_IN_POOL);
		_recyclerPrefab = BULLET_PREFAB;
	}

	// One bullet forward (the demons fire it at their own FIRE_RATE).
	public void Launch()
	{
		FireBullet(MY_TRANSFORM.position, MY_TRANSFORM.rotation, null);
	}

	// Both barrels; called every frame the fire button is held, so it keeps to FIRE_RATE.
	public void LaunchDoubleGun()
	{
		if(Time.time < _nextFireTime)
			return;
		_nextFireTime = Time.time + FIRE_RATE;

		Vector3 side = MY_TRANSFORM.right * BARREL_OFFSET;
		FireBullet(MY_TRANSFORM.position - side, MY_TRANSFORM.rotation, null);
		FireBullet(MY_TRANSFORM.position + side, MY_TRANSFORM.rotation, null);
	}

	// A rocket that turns toward the nearest demon; uses one of AMOUNT.
	public void LaunchRocket01()
	{
		if(Time.time < _nextFireTime)
			return;

		if(AMOUNT <= 0)
		{
			OutOfAmmo();
			return;
		}
		_nextFireTime = Time.time + FIRE_RATE;

		AMOUNT--;
		FireBullet(MY_TRANSFORM.position, MY_TRANSFORM.rotation, FindNearestEnemy());

		if(AMOUNT <= 0)
			OutOfAmmo();
	}

	private void OutOfAmmo()
	{
		AMOUNT = 0;
		Player player = OWNER_PLAYER != null ? OWNER_PLAYER : Player.Instance;
		if(player != null)
			player.WeaponOutOfAmmo(WEAPON_ID);
	}

	private void FireBullet(Vector3 position, Quaternion rotation, Transform target)
	{
		if(_bulletRecycler == null)
			SetupBulletRecycler();
		if(_bulletRecycler == null)
			return;

		GameObject bulletGO = _bulletRecycler.NEXT_FREE;
		Transform bulletTransform = bulletGO.transform;
		bulletTransform.parent = null;
		bulletTransform.position = position;
		bulletTransform.rotation = rotation;

		WeaponBullet bullet = bulletGO.GetComponent<WeaponBullet>();
		if(bullet == null)
			bullet = bulletGO.AddComponent<WeaponBullet>();

		bullet.Fly(_bulletRecycler, BULLET_SPEED, IMPACT, BULLET_ROTATION_SPEED, target, OWNER_PLAYER != null);
	}

	// The nearest active "Enemy" in front of the weapon.
	private Transform FindNearestEnemy()
	{
		Transform nearest = null;
		float nearestDistance = float.MaxValue;
		Vector3 position = MY_TRANSFORM.position;
		Vector3 forward = MY_TRANSFORM.forward;

		foreach(Collider col in Physics.OverlapSphere(position, ROCKET_SEARCH_RADIUS))
		{
			if(col == null || col.tag != "Enemy" || !col.gameObject.activeInHierarchy)
				continue;

			Vector3 toEnemy = col.transform.position - position;
			if(Vector3.Dot(toEnemy, forward) < 0f)
				continue;

			float distance = toEnemy.magnitude;
			if(distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = col.transform;
			}
		}
		return nearest;
	}
}

// A weapon's bullet (added to the pooled bullet by its Weapon when the prefab has none): flies forward at the weapon's
// BULLET_SPEED (a guided rocket turns toward its target), and on touching a collider gives the weapon's IMPACT:
// a player's bullet to a demon ("Enemy": HitBYBullet) or an obstacle (DoImpactOnMe), a demon's bullet to the player
// (HitBYBullet); then it goes back to its pool. Unused, it goes back after a while.
public class WeaponBullet : MonoBehaviour
{
	private const float LIFE_TIME = 3f;

	private ObjectRecycler _recycler;
	private Transform _myTransform;
	private Transform _target;
	private float _speed;
	private float _impact;
	private float _rotationSpeed;
	private float _lifeLeft;
	private bool _isFromPlayer;
	private bool _isFlying;

	public void Fly(ObjectRecycler recycler, float speed, float impact, float rotationSpeed, Transform target, bool isFromPlayer)
	{
		_recycler = recycler;
		_myTransform = transform;
		_speed = speed;
		_impact = impact;
		_rotationSpeed = rotationSpeed;
		_target = target;
		_isFromPlayer = isFromPlayer;
		_lifeLeft = LIFE_TIME;
		_isFlying = true;
	}

	void Update()
	{
		if(!_isFlying || IsGamePaused())
			return;

		float dt = Time.deltaTime;

		if(_target != null)
		{
			if(!_target.gameObject.activeInHierarchy)
			{
				_target = null;
			}
			else
			{
				Vector3 toTarget = _target.position - _myTransform.position;
				if(toTarget.sqrMagnitude > 0f)
					_myTransform.rotation = Quaternion.Slerp(_myTransform.rotation, Quaternion.LookRotation(toTarget), _rotationSpeed * dt);
			}
		}

		_myTransform.position += _myTransform.forward * _speed * dt;

		_lifeLeft -= dt;
		if(_lifeLeft <= 0f)
			GoBackToPool();
	}

	void OnTriggerEnter(Collider other)
	{
		if(!_isFlying || other == null)
			return;

		GameObject hit = other.gameObject;

		if(_isFromPlayer)
		{
			if(hit.tag == "Enemy")
			{
				hit.SendMessage("HitBYBullet", _impact, SendMessageOptions.DontRequireReceiver);
				GoBackToPool();
			}
			else if(IsObstacle(hit))
			{
				hit.SendMessage("DoImpactOnMe", _impact, SendMessageOptions.DontRequireReceiver);
				GoBackToPool();
			}
		}
		else if(hit.tag == "Player")
		{
			Player player = FindPlayer(hit.transform);
			if(player != null)
				player.HitBYBullet(Mathf.RoundToInt(_impact));
			GoBackToPool();
		}
	}

	private static bool IsObstacle(GameObject hit)
	{
		return hit.GetComponent<ObstacleCollision>() != null ||
			hit.tag == "DestroyableObstacle" || hit.tag == "Obstacle" || hit.tag == "Wall" || hit.tag == "DoorWall";
	}

	private static Player FindPlayer(Transform hit)
	{
		for(Transform t = hit; t != null; t = t.parent)
		{
			Player player = t.GetComponent<Player>();
			if(player != null)
				return player;
		}
		return Player.Instance;
	}

	private void GoBackToPool()
	{
		_isFlying = false;
		_target = null;
		if(_recycler != null)
			_recycler.freeObject(gameObject);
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
