using UnityEngine;
using System.Collections.Generic;

// On every stage piece (single, double and building pieces, and the building items of a building piece).
// PIECE_ID, RECYCLE_ID and the spawn-point / holder transforms come from the prefab (prefab data: @ChildName);
// the links to the neighbouring pieces and IS_FREE are set by the piece managers at run time.
public class StagePieceInfo : MonoBehaviour
{
	// The piece type: the second index of its manager's recyclers.
	public int PIECE_ID;
	// The theme row of its manager's recyclers it came from.
	public int RECYCLE_ID;

	// Spawn points (the children of a *_COL are the places) and the holders the spawned things are parented to.
	public Transform DECORATION_COL;
	public Transform DECORATION_HOLDER;
	public Transform OBSTACLES_COL;
	public Transform OBSTACLES_HOLDER;
	public Transform OBSTACLES_RAG_HOLDER;
	public Transform OBSTACLES_SPECIAL_HOLDER;
	public Transform COINS_COL;
	public Transform COINS_HOLDER;
	public Transform POWERUP_COL;
	public Transform POWERUP_HOLDER;
	public Transform DEMON_COL;
	// A building piece's items: children that carry their own StagePieceInfo.
	public Transform BUILDING_ITEMS;

	private Transform _myTransform;
	private GameObject _myGameObject;
	private bool _isFree = true;
	private List<Demon> _incubatedDemons;

	public Transform MY_TRANSFORM
	{
		get
		{
			if(_myTransform == null)
				_myTransform = transform;
			return _myTransform;
		}
	}

	public GameObject GAME_OBJECT
	{
		get
		{
			if(_myGameObject == null)
				_myGameObject = gameObject;
			return _myGameObject;
		}
	}

	public Transform PRE_PIECE { get; set; }

	public Transform POST_PIECE { get; set; }

	public bool IS_FREE
	{
		get { return _isFree; }
		set { _isFree = value; }
	}

	// The demons DemonManager hatched on this piece.
	public List<Demon> INCUBATED_DEMONS_LIST
	{
		get
		{
			if(_incubatedDemons == null)
				_incubatedDemons = new List<Demon>();
			return _incubatedDemons;
		}
	}

	void Awake()
	{
		_myTransform = transform;
		_myGameObject = gameObject;
	}

	public void ResetToDefault()
	{
		INCUBATED_DEMONS_LIST.Clear();
	}
}
