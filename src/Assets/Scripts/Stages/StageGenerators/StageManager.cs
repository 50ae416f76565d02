using UnityEngine;
using System.Collections.Generic;

public class StageManager : MonoBehaviour
{
	public static StageManager Instance;

	public enum StageCategories { Single, Double, Building }

	public StageCategories CURRENT_CATEGORY { get; set; }

	private StagePieceInfo _piece;

	void Awake()
	{
		Instance = this;
	}

	// During a run, a newer piece the player reaches does what its trigger did: the track is freed behind and grows
	// ahead, the player follows stairs and turns, and a window piece opens the outside view.
	void Update()
	{
		// the track follows a living rider (a dead one is moved far back) who has taken the last turn
		if(GameplayManager.Instance.MAIN_GAME_STATE != GameplayManager.MainGameState.RunGame || !Player.Instance.IS_ALIVE || Player.Instance.changingDirection)
			return;

		// the doors the player goes through act as their trigger volumes did
		foreach(ChangeThemeAreaTrigger door in FindObjectsOfType(typeof(ChangeThemeAreaTrigger)))
		{
			Vector3 offset = Player.Instance.MY_TRANSFORM.position - door.transform.position;
			if(door.MyType != ChangeThemeAreaTrigger.DoorFunc.Empty && Vector3.Dot(offset, door.transform.forward) > 0f && new Vector2(offset.x, offset.z).magnitude < 20f)
				door.SendMessage("OnTriggerEnter", Player.Instance.collider);
		}

		// not the piece the player is on, nor the one behind it (a hit pushes the player back)
		StagePieceInfo piece = GetNearestPiece(Player.Instance.MY_TRANSFORM.position).GetComponent<StagePieceInfo>();
		if(piece == _piece || (_piece && piece.MY_TRANSFORM == _piece.PRE_PIECE))
			return;
		_piece = piece;

		SinglePieceManager singles = SinglePieceManager.Instance;
		bool isTurn = CURRENT_CATEGORY != StageCategories.Building && (piece.PIECE_ID == 1 || piece.PIECE_ID == 2);

		// a turn locked the track until it is taken: unlocked, it gets its next piece, which the single lane's
		// NextPieceNewDirection frees with the pieces behind the turn
		if(CURRENT_CATEGORY == StageCategories.Single)
		{
			if(isTurn)
				singles.IS_NEXT_PIECE_LOCKED = false;
			else
				singles.FreeMyPrePre(piece);
			singles.NextPiece(1, 0);
		}
		else if(CURRENT_CATEGORY == StageCategories.Double)
		{
			DoublePieceManager.Instance.FreeMyPrePre(piece);
			if(isTurn)
				DoublePieceManager.Instance.IS_NEXT_PIECE_LOCKED = false;
			DoublePieceManager.Instance.NextDoublePiece(1, 0);
		}
		else
		{
			BuidlingPieceManager.Instance.FreeMyPrePre(piece);
			BuidlingPieceManager.Instance.NextBuildingPiece(1);
		}

		Player.Instance.HandleStageDirectionChanged(piece.PIECE_ID);

		// the turn pieces go on to their right (1) or left (2), as the managers lay the pieces after them
		if(isTurn)
		{
			Player.Instance.ChangeDirection(new Vector3(0, piece.PIECE_ID == 1 ? 90 : -90, 0));
			if(CURRENT_CATEGORY == StageCategories.Single)
				singles.NextPieceNewDirection(piece, piece.MY_TRANSFORM.FindChild("Exit"), 0);
		}

		if((piece.PIECE_ID == 8 || piece.PIECE_ID == 9) && singles.IS_MONITORING_WINDOW && !singles.IS_REVERSE_MONITORING_WINDOW)
		{
			CameraManager.Instance.EnableOutsideCamera(true);
			CityManager.Instance.FetchCity(piece);
			singles.IS_REVERSE_MONITORING_WINDOW = true;
		}
	}

	List<GameObject> CurrentPieces()
	{
		if(CURRENT_CATEGORY == StageCategories.Double)
			return DoublePieceManager.Instance.GetDoublePieceList();
		if(CURRENT_CATEGORY == StageCategories.Building)
			return BuidlingPieceManager.Instance.GetBuildingPieceList();
		return SinglePieceManager.Instance.GetSinglePieceList();
	}

	// The active piece of the current section nearest to a point, measured across (the pieces never lie above one
	// another, and nothing holds the player at the height of the track here).
	public Transform GetNearestPiece(Vector3 position)
	{
		Transform nearest = null;
		float nearestDistance = float.MaxValue;
		foreach(GameObject piece in CurrentPieces())
		{
			if(!piece.activeSelf) continue;
			Vector3 offset = piece.transform.position - position;
			float distance = new Vector2(offset.x, offset.z).magnitude;
			if(distance < nearestDistance)
			{
				nearestDistance = distance;
				nearest = piece.transform;
			}
		}
		return nearest;
	}

	// Gives the coins and power-ups placed on a freed piece back to their pools.
	public void CleanPiece(StagePieceInfo spi)
	{
		FreeChildren(spi.COINS_HOLDER, CoinManager.Instance.GetCoinRecyclers());
		FreeChildren(spi.POWERUP_HOLDER, PowerUpManager.Instance.GetPowerUpRecyclers());
	}

	void FreeChildren(Transform holder, ObjectRecycler[] recyclers)
	{
		for(int i = holder.childCount - 1; i >= 0; i--)
		{
			GameObject item = holder.GetChild(i).gameObject;
			if(!item.name.EndsWith("(Clone)")) continue;
			item.transform.parent = null;
			recyclers[System.Convert.ToInt32(item.name.Replace("(Clone)", string.Empty))].freeObject(item);
		}
	}
}
