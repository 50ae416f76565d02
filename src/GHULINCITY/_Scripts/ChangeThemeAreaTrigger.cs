using UnityEngine;

// On a door's child: when the player goes through, the track changes its theme or moves between the single lane and
// the double or building section, whose next piece comes beyond the door. DoorManager sets MyType (and, for
// ChangeTheme, the saved piece place) when it fetches the door.
public class ChangeThemeAreaTrigger : MonoBehaviour
{
	public enum DoorFunc
	{
		Empty,
		ChangeTheme,
		DoubleConnection,
		BuildingConnetion
	}

	public DoorFunc MyType;

	public Vector3 SPECIAL_PIECE_POSITION;
	public Quaternion SPECIAL_PIECE_ROTATION = Quaternion.identity;

	void OnTriggerEnter(Collider other)
	{
		if(other.tag != "Player")
			return;

		DoorFunc func = MyType;
		// A door acts once per fetch: DoorManager sets MyType again when it reuses the door.
		MyType = DoorFunc.Empty;

		switch(func)
		{
			case DoorFunc.ChangeTheme:
				SinglePieceManager.Instance.ChangeTheme(SPECIAL_PIECE_POSITION, SPECIAL_PIECE_ROTATION);
				break;

			case DoorFunc.DoubleConnection:
				if(StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Single)
				{
					SinglePieceManager.Instance.ConnectSingleToDouble();
					StageManager.Instance.CURRENT_CATEGORY = StageManager.StageCategories.Double;
					DoublePieceManager.Instance.NextDoublePiece(Random.Range(7, 10), 0);
				}
				else if(StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Double)
				{
					DoublePieceManager.Instance.ConnectDoubleToSingle();
					StageManager.Instance.CURRENT_CATEGORY = StageManager.StageCategories.Single;
					SinglePieceManager.Instance.NextPiece(Random.Range(7, 10), 0);
				}
				break;

			case DoorFunc.BuildingConnetion:
				if(StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Single)
				{
					SinglePieceManager.Instance.ConnectSingleToBuilding();
					StageManager.Instance.CURRENT_CATEGORY = StageManager.StageCategories.Building;
					BuidlingPieceManager.Instance.NextBuildingPiece(1);
				}
				else if(StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Building)
				{
					BuidlingPieceManager.Instance.ConnectBuildingToSingle();
					StageManager.Instance.CURRENT_CATEGORY = StageManager.StageCategories.Single;
					SinglePieceManager.Instance.NextPiece(Random.Range(7, 10), 0);
				}
				break;
		}
	}
}
