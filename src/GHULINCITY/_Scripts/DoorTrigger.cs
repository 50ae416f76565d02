using UnityEngine;

// On a door's trigger child: the leaves "Part1" and "Part2" of the door's "E-Door" open when the player enters;
// DoorManager closes them with ResetObject when it fetches the door.
public class DoorTrigger : MonoBehaviour
{
	Transform _part1, _part2;
	Vector3 _part1Closed, _part2Closed;

	void Awake()
	{
		Transform door = transform.root.FindChild("E-Door");
		_part1 = door.FindChild("Part1");
		_part2 = door.FindChild("Part2");
		_part1Closed = _part1.localPosition;
		_part2Closed = _part2.localPosition;
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.tag != "Player")
			return;

		_part1.localPosition = _part1Closed + Vector3.left * 4f;
		_part2.localPosition = _part2Closed + Vector3.right * 4f;
	}

	public void ResetObject()
	{
		_part1.localPosition = _part1Closed;
		_part2.localPosition = _part2Closed;
	}
}
