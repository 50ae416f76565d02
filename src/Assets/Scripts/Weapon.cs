using UnityEngine;

// On the player's and the demons' weapon children: the owner sets it up, calls SetupBulletRecycler, and fires it.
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

	ObjectRecycler _bulletRecycler;
	float _nextFireTime;

	public void SetupBulletRecycler()
	{
		_bulletRecycler = new ObjectRecycler(BULLET_PREFAB, 10);
	}

	// One bullet forward.
	public void Launch()
	{
		Fire(transform.position, null);
	}

	// Both barrels; it is called every frame the fire button is held, so it keeps to FIRE_RATE.
	public void LaunchDoubleGun()
	{
		if(Time.time < _nextFireTime)
			return;
		_nextFireTime = Time.time + FIRE_RATE;

		Fire(transform.position - transform.right, null);
		Fire(transform.position + transform.right, null);
	}

	// A rocket that turns toward the nearest demon ahead; it uses one of AMOUNT.
	public void LaunchRocket01()
	{
		if(Time.time < _nextFireTime || AMOUNT <= 0)
			return;
		_nextFireTime = Time.time + FIRE_RATE;

		Transform target = null;
		foreach(Collider enemy in Physics.OverlapSphere(transform.position, 300f))
		{
			Vector3 toEnemy = enemy.transform.position - transform.position;
			if(enemy.tag == "Enemy" && Vector3.Dot(toEnemy, transform.forward) > 0f && (target == null || toEnemy.magnitude < Vector3.Distance(target.position, transform.position)))
				target = enemy.transform;
		}
		Fire(transform.position, target);

		if(--AMOUNT == 0)
			Player.Instance.WeaponOutOfAmmo(WEAPON_ID);
	}

	void Fire(Vector3 position, Transform target)
	{
		GameObject bullet = _bulletRecycler.NEXT_FREE;
		bullet.transform.position = position;
		bullet.transform.rotation = transform.rotation;
		bullet.GetComponent<WeaponBullet>().Fly(_bulletRecycler, this, target);
	}
}

// On the weapons' bullet prefabs: flies forward at its weapon's BULLET_SPEED (a rocket turns toward its target) and
// gives the weapon's IMPACT to what it touches: the player's bullets to a demon's sensor or an obstacle, a demon's
// bullets to the player, a Demonic weapon's with its effect on the camera. Then, or after three seconds, it goes back
// to its pool.
public class WeaponBullet : MonoBehaviour
{
	ObjectRecycler _recycler;
	Weapon _weapon;
	Transform _target;
	bool _isFromPlayer;
	float _lifeLeft;

	public void Fly(ObjectRecycler recycler, Weapon weapon, Transform target)
	{
		_recycler = recycler;
		_weapon = weapon;
		_target = target;
		_isFromPlayer = weapon.transform.root == Player.Instance.transform;
		_lifeLeft = 3f;
	}

	void Update()
	{
		if(GameplayManager.Instance.MAIN_GAME_STATE == GameplayManager.MainGameState.PauseGame || GameplayManager.Instance.MAIN_GAME_STATE == GameplayManager.MainGameState.PauseGameAnim)
			return;

		if(_target != null && _target.gameObject.activeInHierarchy)
			transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(_target.position - transform.position), _weapon.BULLET_ROTATION_SPEED * Time.deltaTime);
		transform.position += transform.forward * _weapon.BULLET_SPEED * Time.deltaTime;

		_lifeLeft -= Time.deltaTime;
		if(_lifeLeft <= 0f)
			_recycler.freeObject(gameObject);
	}

	void OnTriggerEnter(Collider other)
	{
		if(_isFromPlayer && other.tag == "Enemy")
			other.SendMessage("HitBYBullet", _weapon.IMPACT, SendMessageOptions.DontRequireReceiver);
		else if(_isFromPlayer && other.GetComponent<ObstacleCollision>() != null)
			other.SendMessage("DoImpactOnMe", _weapon.IMPACT, SendMessageOptions.DontRequireReceiver);
		else if(!_isFromPlayer && other.tag == "Player")
		{
			Player.Instance.HitBYBullet(Mathf.RoundToInt(_weapon.IMPACT));
			if(_weapon.WEAPON_CATEGORY == Weapon.WeaponCategory.Demonic)
				CameraManager.Instance.SetDemonicEffect(_weapon.WEAPON_ID);
		}
		else
			return;

		_recycler.freeObject(gameObject);
	}
}
