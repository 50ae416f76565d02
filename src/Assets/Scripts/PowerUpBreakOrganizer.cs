using UnityEngine;

// On the two break-apart prefabs Player loads: its children are the pieces of a power-up gun. Setup remembers where
// they sit; Break shows them at the player and scatters them, and after two seconds they hide again.
public class PowerUpBreakOrganizer : MonoBehaviour
{
	Vector3[] _places;
	Vector3[] _velocities;

	public void Setup()
	{
		_places = new Vector3[transform.childCount];
		_velocities = new Vector3[transform.childCount];
		for(int i = 0; i < _places.Length; i++)
			_places[i] = transform.GetChild(i).localPosition;
	}

	public void Break(Transform at)
	{
		transform.position = at.position;
		transform.rotation = at.rotation;
		gameObject.SetActiveRecursively(true);
		for(int i = 0; i < _places.Length; i++)
		{
			transform.GetChild(i).localPosition = _places[i];
			_velocities[i] = Random.insideUnitSphere * 12f + Vector3.up * 6f;
		}
		CancelInvoke("HideParts");
		Invoke("HideParts", 2f);
	}

	void Update()
	{
		for(int i = 0; i < _places.Length; i++)
		{
			_velocities[i] += Vector3.up * -20f * Time.deltaTime;
			transform.GetChild(i).position += _velocities[i] * Time.deltaTime;
		}
	}

	void HideParts()
	{
		gameObject.SetActiveRecursively(false);
	}
}
