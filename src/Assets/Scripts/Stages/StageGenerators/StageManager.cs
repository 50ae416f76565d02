using UnityEngine;
using System.Collections.Generic;

public class StageManager : MonoBehaviour
{
	public static StageManager Instance;

	public enum StageCategories { Single, Double, Building }

	public StageCategories CURRENT_CATEGORY { get; set; }

	void Awake()
	{
		Instance = this;
	}

	List<GameObject> CurrentPieces()
	{
		if(CURRENT_CATEGORY == StageCategories.Double)
			return DoublePieceManager.Instance.GetDoublePieceList();
		if(CURRENT_CATEGORY == StageCategories.Building)
			return BuidlingPieceManager.Instance.GetBuildingPieceList();
		return SinglePieceManager.Instance.GetSinglePieceList();
	}

	// The active piece of the current section nearest to a point.
	public Transform GetNearestPiece(Vector3 position)
	{
		Transform nearest = null;
		float nearestDistance = float.MaxValue;
		foreach(GameObject piece in CurrentPieces())
		{
			if(!piece.activeSelf) continue;
			float distance = Vector3.Distance(piece.transform.position, position);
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
