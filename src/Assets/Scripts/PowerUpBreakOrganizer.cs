using UnityEngine;

// On the two break-apart prefabs Player loads ("_Player/PowerUp_Break_Parts/DeathGun_Break" and ".../PlazmaBurst_Break"):
// its children are the pieces of a power-up gun. Setup remembers where they sit; Break shows them at the player and
// scatters them, and after a while they hide again.
public class PowerUpBreakOrganizer : MonoBehaviour
{
	private const float SCATTER_SPEED = 12f;
	private const float SCATTER_UP_SPEED = 6f;
	private const float SPIN_SPEED = 360f;
	private const float GRAVITY = -20f;
	private const float SHOW_TIME = 2f;

	private Transform _myTransform;
	private Transform[] _pieces;
	private Vector3[] _localPositions;
	private Quaternion[] _localRotations;
	private Vector3[] _velocities;
	private Vector3[] _spins;
	private bool _isBreaking;

	public void Setup()
	{
		_myTransform = transform;
		int count = _myTransform.childCount;
		_pieces = new Transform[count];
		_localPositions = new Vector3[count];
		_localRotations = new Quaternion[count];
		_velocities = new Vector3[count];
		_spins = new Vector3[count];

		for(int i = 0; i < count; i++)
		{
			_pieces[i] = _myTransform.GetChild(i);
			_localPositions[i] = _pieces[i].localPosition;
			_localRotations[i] = _pieces[i].localRotation;
		}
	}

	public void Break(Transform at)
	{
		if(_pieces == null)
			Setup();

		CancelInvoke("HideParts");

		_myTransform.position = at.position;
		_myTransform.rotation = at.rotation;
		gameObject.SetActiveRecursively(true);

		for(int i = 0; i < _pieces.Length; i++)
		{
			Transform piece = _pieces[i];
			piece.localPosition = _localPositions[i];
			piece.localRotation = _localRotations[i];

			Vector3 outward = piece.position - _myTransform.position;
			outward = outward.sqrMagnitude > 0.0001f ? outward.normalized : Random.onUnitSphere;
			_velocities[i] = (outward + Random.insideUnitSphere * 0.5f) * SCATTER_SPEED + Vector3.up * SCATTER_UP_SPEED;
			_spins[i] = Random.insideUnitSphere * SPIN_SPEED;
		}

		_isBreaking = true;
		Invoke("HideParts", SHOW_TIME);
	}

	void Update()
	{
		if(!_isBreaking)
			return;

		float dt = Time.deltaTime;
		for(int i = 0; i < _pieces.Length; i++)
		{
			_velocities[i] += Vector3.up * GRAVITY * dt;
			_pieces[i].position += _velocities[i] * dt;
			_pieces[i].Rotate(_spins[i] * dt);
		}
	}

	void HideParts()
	{
		_isBreaking = false;
		gameObject.SetActiveRecursively(false);
	}
}
