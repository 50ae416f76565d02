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

	public Transform MY_TRANSFORM { get { return transform; } }
	public GameObject GAME_OBJECT { get { return gameObject; } }

	public Transform PRE_PIECE { get; set; }
	public Transform POST_PIECE { get; set; }
	public bool IS_FREE { get; set; }

	// The demons DemonManager hatched on this piece.
	List<Demon> _incubatedDemons = new List<Demon>();
	public List<Demon> INCUBATED_DEMONS_LIST { get { return _incubatedDemons; } }

	public void ResetToDefault()
	{
		INCUBATED_DEMONS_LIST.Clear();
	}
}
