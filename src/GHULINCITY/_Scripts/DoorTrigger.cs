using UnityEngine;

// On a door's child holding "E-Door" (or beside it): the door's leaves "Part1" and "Part2" slide open when the player
// enters; DoorManager closes them again with ResetObject when it fetches the door.
public class DoorTrigger : MonoBehaviour
{
	private const float OPEN_DISTANCE = 4f;	// how far each leaf slides sideways (in E-Door's space)
	private const float OPEN_SPEED = 12f;	// units per second

	private Transform _part1;
	private Transform _part2;
	private Vector3 _part1Closed;
	private Vector3 _part2Closed;
	private bool _isFound;
	private bool _isOpening;

	void Awake()
	{
		FindLeaves();
	}

	// "E-Door" among this object's children, else among its siblings.
	private Transform FindDoor()
	{
		Transform door = FindDirectChild(transform, "E-Door");
		if(door == null && transform.parent != null)
			door = FindDirectChild(transform.parent, "E-Door");
		if(door == null)
			door = transform.FindChild("E-Door");
		return door;
	}

	private static Transform FindDirectChild(Transform parent, string childName)
	{
		for(int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if(child.name == childName)
				return child;
		}
		return null;
	}

	private void FindLeaves()
	{
		if(_isFound)
			return;

		Transform door = FindDoor();
		_part1 = door.FindChild("Part1");
		_part2 = door.FindChild("Part2");
		_part1Closed = _part1.localPosition;
		_part2Closed = _part2.localPosition;
		_isFound = true;
	}

	void OnTriggerEnter(Collider other)
	{
		if(other == null || other.tag != "Player")
			return;

		FindLeaves();
		_isOpening = true;
	}

	void Update()
	{
		if(!_isOpening)
			return;

		Vector3 part1Open = _part1Closed + Vector3.left * OPEN_DISTANCE;
		Vector3 part2Open = _part2Closed + Vector3.right * OPEN_DISTANCE;
		float step = OPEN_SPEED * Time.deltaTime;

		_part1.localPosition = Vector3.MoveTowards(_part1.localPosition, part1Open, step);
		_part2.localPosition = Vector3.MoveTowards(_part2.localPosition, part2Open, step);

		if(_part1.localPosition == part1Open && _part2.localPosition == part2Open)
			_isOpening = false;
	}

	// A piece or door going back to its pool closes its leaves too.
	void OnDisable()
	{
		if(_isFound)
			ResetObject();
	}

	public void ResetObject()
	{
		FindLeaves();
		_isOpening = false;
		_part1.localPosition = _part1Closed;
		_part2.localPosition = _part2Closed;
	}
}
