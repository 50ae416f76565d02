/*
 * Builds and recycles the rooftop run of building pieces that lies between connector doors.
 * Initialization fills a theme-by-piece grid of pools. ReplacePreAndFirstWithBuidling seeds a
 * two-piece chain at a door, and each NextBuildingPiece call appends pieces after _lastSPI,
 * linking them through PRE_PIECE and POST_PIECE and listing them in _buildingPieceList. Appended
 * pieces get decorations, obstacles, coins, power-ups and demons from the other managers.
 * FreeMyPrePre trims the chain from the back, ConnectBuildingToSingle hands the tail over to
 * SinglePieceManager, and ResetToDefault frees every listed piece and clears the tail, so seeding
 * must happen again before any appending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuidlingPieceManager : MonoBehaviour 
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awoken instance; other managers reach
	/// this one through it.
	/// </summary>
	public static BuidlingPieceManager Instance;
	
	/// <summary>
	/// Marker that trails the back of the chain: 50 units ahead of the pre piece after seeding, and
	/// on the pre-pre piece's spot after each trim.
	/// </summary>
	public Transform BackOutOfRangeTransform;
	
	public StageTheme TOPROOF_THEME;
	
	
	private StageTheme[] _themes;
	private List<GameObject> _buildingPieceList;
	private Stack<int> _preDefinedPieceStack;
	
	/// <summary>
	/// Pools indexed [theme, piece id]. Piece ids 0 and 2 start with one object and piece id 1 with
	/// five, and all four themes use the same three ids.
	/// </summary>
	private ObjectRecycler[,] _buildingStageRecyclers;
	
	/// <summary>
	/// Tail of the chain; each new piece is placed relative to it and then becomes the new tail. It
	/// is null after ResetToDefault.
	/// </summary>
	private StagePieceInfo _lastSPI;
	/// <summary>
	/// Set after a door is placed, so the piece that follows a piece 0 goes two lengths ahead
	/// instead of one; cleared once used.
	/// </summary>
	private bool _extraOffsetAfterDoor;
	
	/// <summary>
	/// Distance in world units between consecutive piece origins along the tail's forward axis.
	/// </summary>
	private float _pieceLength = 100f;
	/// <summary>
	/// Counts down once per unqueued piece; when it reaches 0 with a piece 1 at the tail, the next
	/// call requests a connector door instead of placing a piece.
	/// </summary>
	private int _connectorCounter = 1;
	private bool isPreDetermind;
	/// <summary>
	/// When non-empty, its popped id replaces the chosen piece id before the switch on the tail's
	/// id.
	/// </summary>
	private Stack<int> testPieceStack;
	
	/// <summary>
	/// Runs on the first NextBuildingPiece call; the flag it sets keeps the stack from being
	/// created again.
	/// </summary>
	void PredetermindStack()
	{
		testPieceStack = new Stack<int>();
		isPreDetermind = true;
	}
	
	
	/// <summary>
	/// While true, NextBuildingPiece returns at once. It is set when a connector door is requested
	/// and cleared by seeding, ConnectBuildingToSingle and ResetToDefault.
	/// </summary>
	public bool IS_NEXT_PIECE_LOCKED
	{
		get; set;
	}
	
	void Awake()
	{
		Instance = this;
	}
	
	/// <summary>
	/// Must run before every member other than Awake, because the pools, list, stack and theme
	/// table are created here. Textures from the asset bundle are set on the loaded prefabs before
	/// each prefab is handed to its pool. Each theme row gets its own main texture, and pieces 0
	/// and 2 also get the window-face texture on their second material.
	/// </summary>
	public void Initialization()
	{
		_buildingStageRecyclers = new ObjectRecycler[4, 3];
    	GameObject building; 		 
		Texture2D texture3Time = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("texture 1") as Texture2D;
		Texture2D texture3Ptime = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("texture 2") as Texture2D;
		Texture2D texture3FtTime = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("texture 3") as Texture2D;
		Texture2D texture3MoonTime = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("texture 4") as Texture2D;	
		Texture2D textureFace = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("WindowsFace") as Texture2D;
		building = Resources.Load("_Stages/Buildings/0/0") as GameObject;
		building.transform.FindChild("polySurface310").renderer.materials[0].SetTexture("_MainTex", texture3Time);
		building.transform.FindChild("polySurface310").renderer.materials[1].SetTexture("_MainTex", textureFace);
		_buildingStageRecyclers[0, 0] = new ObjectRecycler(building, 1);
		
		building = Resources.Load("_Stages/Buildings/0/1") as GameObject;
		building.transform.FindChild("pCube56").renderer.material.SetTexture("_MainTex", texture3Time);
		_buildingStageRecyclers[0, 1] = new ObjectRecycler(building, 5);
		
		building = Resources.Load("_Stages/Buildings/0/2") as GameObject;
		building.transform.FindChild("polySurface311").renderer.materials[0].SetTexture("_MainTex", texture3Time);
		building.transform.FindChild("polySurface311").renderer.materials[1].SetTexture("_MainTex", textureFace);
		_buildingStageRecyclers[0, 2] = new ObjectRecycler(building, 1);
				
		building = Resources.Load("_Stages/Buildings/1/0") as GameObject;
		building.transform.FindChild("polySurface310").renderer.materials[0].SetTexture("_MainTex", texture3Ptime);
		building.transform.FindChild("polySurface310").renderer.materials[1].SetTexture("_MainTex", textureFace);
		_buildingStageRecyclers[1, 0] = new ObjectRecycler(building, 1);
		
		building = Resources.Load("_Stages/Buildings/1/1") as GameObject;
		building.transform.FindChild("pCube56").renderer.material.SetTexture("_MainTex", texture3Ptime);
		_buildingStageRecyclers[1, 1] = new ObjectRecycler(building, 5);
		
		building = Resources.Load("_Stages/Buildings/1/2") as GameObject;
		building.transform.FindChild("polySurface311").renderer.materials[0].SetTexture("_MainTex", texture3Ptime);
		building.transform.FindChild("polySurface311").renderer.materials[1].SetTexture("_MainTex", textureFace);
		_buildingStageRecyclers[1, 2] = new ObjectRecycler(building, 1);
			
		building = Resources.Load("_Stages/Buildings/2/0") as GameObject;
		building.transform.FindChild("polySurface310").renderer.materials[0].SetTexture("_MainTex", texture3FtTime);
		building.transform.FindChild("polySurface310").renderer.materials[1].SetTexture("_MainTex", textureFace);
		_buildingStageRecyclers[2, 0] = new ObjectRecycler(building, 1);
		
		building = Resources.Load("_Stages/Buildings/2/1") as GameObject;
		building.transform.FindChild("pCube56").renderer.material.SetTexture("_MainTex", texture3FtTime);
		_buildingStageRecyclers[2, 1] = new ObjectRecycler(building, 5);
		
		building = Resources.Load("_Stages/Buildings/2/2") as GameObject;
		building.transform.FindChild("polySurface311").renderer.materials[0].SetTexture("_MainTex", texture3FtTime);
		building.transform.FindChild("polySurface311").renderer.materials[1].SetTexture("_MainTex", textureFace);
		_buildingStageRecyclers[2, 2] = new ObjectRecycler(building, 1);
		
		building = Resources.Load("_Stages/Buildings/3/0") as GameObject;
		building.transform.FindChild("polySurface310").renderer.materials[0].SetTexture("_MainTex", texture3MoonTime);
		building.transform.FindChild("polySurface310").renderer.materials[1].SetTexture("_MainTex", textureFace);
		_buildingStageRecyclers[3, 0] = new ObjectRecycler(building, 1);
		
		building = Resources.Load("_Stages/Buildings/3/1") as GameObject;
		building.transform.FindChild("pCube56").renderer.material.SetTexture("_MainTex", texture3MoonTime);
		_buildingStageRecyclers[3, 1] = new ObjectRecycler(building, 5);
		
		building = Resources.Load("_Stages/Buildings/3/2") as GameObject;
		building.transform.FindChild("polySurface311").renderer.materials[0].SetTexture("_MainTex", texture3MoonTime);
		building.transform.FindChild("polySurface311").renderer.materials[1].SetTexture("_MainTex", textureFace);
		_buildingStageRecyclers[3, 2] = new ObjectRecycler(building, 1);
		
		_buildingPieceList = new List<GameObject>();
		_preDefinedPieceStack = new Stack<int>();	
		
		// Each of the four themes has three piece ids, matching the second dimension of the pool
		// grid.
		_themes = new StageTheme[4];

		_themes[0].THEME_ID = 0;
		_themes[0].TOTAL_NUMBER = 3;
		_themes[1].THEME_ID = 1;
		_themes[1].TOTAL_NUMBER = 3;
		_themes[2].THEME_ID = 2;
		_themes[2].TOTAL_NUMBER = 3;
		_themes[3].THEME_ID = 3;
		_themes[3].TOTAL_NUMBER = 3;
	}
	
	/// <summary>
	/// Seeds the chain at a door transform. A piece 0 sits 60 units behind firstSPI along its
	/// forward axis, and a piece 1 sits one piece length (100 units) behind that, both with the
	/// door's rotation. The result is pre piece then first piece, with the first piece as the tail;
	/// queued ids are dropped and the lock is lifted so appending can start.
	/// </summary>
	public void ReplacePreAndFirstWithBuidling(StagePieceInfo firstSPI)
	{
		TOPROOF_THEME = _themes[Random.Range(0,_themes.Length)];
		TOPROOF_THEME = _themes[1];
		
		//build the first piece which the door itself attached to.
		GameObject nextPiece = _buildingStageRecyclers[TOPROOF_THEME.THEME_ID, 0].NEXT_FREE;
		nextPiece.transform.position = firstSPI.MY_TRANSFORM.position + firstSPI.MY_TRANSFORM.forward * (-60f);
		nextPiece.transform.rotation = firstSPI.MY_TRANSFORM.rotation;
		_buildingPieceList.Add(nextPiece);		
				
		//build the pre piece behind the first piece.		
		GameObject prePiece = _buildingStageRecyclers[TOPROOF_THEME.THEME_ID, 1].NEXT_FREE;
		prePiece.transform.position = nextPiece.transform.position + nextPiece.transform.forward * -_pieceLength;
		prePiece.transform.rotation = nextPiece.transform.rotation;
		_buildingPieceList.Add(prePiece);		
		
		//connect the pre and next.
		prePiece.GetComponent<StagePieceInfo>().IS_FREE = false;
		prePiece.GetComponent<StagePieceInfo>().PRE_PIECE = null;		
		prePiece.GetComponent<StagePieceInfo>().POST_PIECE = nextPiece.transform;		
		nextPiece.GetComponent<StagePieceInfo>().IS_FREE = false;
		nextPiece.GetComponent<StagePieceInfo>().PRE_PIECE = prePiece.transform;
		nextPiece.GetComponent<StagePieceInfo>().POST_PIECE = null;		
		
		//set the _lastSPI
		_lastSPI = nextPiece.GetComponent<StagePieceInfo>();
		
		//reset the position of back-out-of-range-transform, for setting toproof-Decoration.
		BackOutOfRangeTransform.rotation = _lastSPI.PRE_PIECE.rotation;
		BackOutOfRangeTransform.position = _lastSPI.PRE_PIECE.position + _lastSPI.PRE_PIECE.forward * 50f;
		
		// The next append follows a piece 0, so this makes that piece start two lengths ahead.
		_extraOffsetAfterDoor = true;
		IS_NEXT_PIECE_LOCKED = false;
		if(_preDefinedPieceStack.Count > 0) {
			_preDefinedPieceStack.Clear();
		}		
	}
	
	/// <summary>
	/// Appends after the tail. A queued id is used first and placed one length ahead with a random
	/// height step. Otherwise the connector countdown may insert a door, and the switch picks the
	/// id from the tail: 1 follows 0 (and 5 to 9 more 1s are queued), 2 follows 1, and 0 follows 2
	/// two lengths ahead. Example: counter 1 and tail 0 → counter drops to 0, a piece 1 is placed
	/// and, say, 7 ones are queued; the next 7 calls pop them; the call after that sees counter 0
	/// with tail 1 and requests a door.
	/// </summary>
	public void NextBuildingPiece(int total)
	{
		if(!isPreDetermind)
		{
			PredetermindStack();
		}
		
		if (IS_NEXT_PIECE_LOCKED)
			return;
		
		int pieceID = 0;
		int lastPiceID = _lastSPI.PIECE_ID;
		float extraFactorX = 0;
		float extraFactorZ = 0;
		float yOffset = 0;
		Quaternion rotation = Quaternion.identity;
		// Queued pieces skip the countdown and the switch, so the counter only moves on unqueued
		// calls.
		if(_preDefinedPieceStack.Count > 0)
		{
			pieceID = _preDefinedPieceStack.Pop();
			total = 1;			
			rotation = _lastSPI.MY_TRANSFORM.rotation;			
			extraFactorZ = 1f;
			
			//Set to random the height of the next piece.  1/3 chance it is slightly higher 1/3 chance it is slightly lower
			yOffset = Random.Range(0,3);
			if(yOffset == 1)
				yOffset = 3f;
			else if(yOffset == 2)
				yOffset = -3f;
			FetchNextPiece(_buildingStageRecyclers[TOPROOF_THEME.THEME_ID, pieceID], total, rotation, extraFactorX, extraFactorZ, yOffset);
			return;
		}
		if(_connectorCounter == 0)
		{
			if(lastPiceID == 1)
			{
				//check added for the check demon in the door level.
				if(_lastSPI.BUILDING_ITEMS.FindChild("2").FindChild("_ObstaclesHolder").transform.childCount > 0)
				{
					Debug.Log("Obstacle Near to Door");
					pieceID = 1;
					_connectorCounter++;
				ObstacleManager.Instance.IncrementObstacleCounter(1);
				}
				else
				{
					// Otherwise the countdown restarts, appending is locked, and DoorManager is
					// asked for a connector door at the tail using SinglePieceManager's theme.
					_connectorCounter = Random.Range(5, 6);
					IS_NEXT_PIECE_LOCKED = true;
					DoorManager.Instance.FetchConnectorDoor(SinglePieceManager.Instance.SINGLE_THEME.THEME_ID, _lastSPI.MY_TRANSFORM, ChangeThemeAreaTrigger.DoorFunc.BuildingConnetion);
					return;
				}
			}
			else
			{
				// A tail other than 1 at count 0 leaves the counter at 0 after the decrement
				// below, so the door waits until a piece 1 is the tail; the switch still decides
				// the id.
				pieceID = 1;
				_connectorCounter++;
			}
		}
		_connectorCounter--;
		
		if(testPieceStack.Count > 0)
		{
			pieceID =testPieceStack.Pop();
		}
		switch(lastPiceID)
		{
		case 0:
			rotation = _lastSPI.MY_TRANSFORM.rotation;
			pieceID = 1;
			if(_extraOffsetAfterDoor)
			{
				_extraOffsetAfterDoor = false;
				extraFactorZ = 2f;
			}
			else
			{
				extraFactorZ = 1f;
			}
			
			// Random.Range with int arguments excludes the maximum, so 5 to 9 copies of piece 1
			// are queued for the following calls.
			for(int i = Random.Range(5, 10), cnt = 0; cnt < i; cnt++)
				_preDefinedPieceStack.Push(pieceID);
			break;
		case 1:
			// pieceID is 1 here only when the door postponement or the test stack set it;
			// otherwise a 2 follows a 1.
			if(pieceID != 1)
				pieceID = 2;
			extraFactorZ = 1f;
			rotation = _lastSPI.MY_TRANSFORM.rotation;
			break;
		case 2:
			pieceID = 0;
			// A piece 0 is placed two lengths (200 units) ahead of a piece 2 rather than one.
			extraFactorZ = 2f;
			rotation = _lastSPI.MY_TRANSFORM.rotation;
			break;
		}
		FetchNextPiece(_buildingStageRecyclers[TOPROOF_THEME.THEME_ID, pieceID], total, rotation, extraFactorX, extraFactorZ, yOffset);
	}

	/// <summary>
	/// Places total pieces from one pool in a row. Each piece is positioned relative to the current
	/// tail, linked to it, made the new tail, listed, and given decoration and building items. The
	/// extra forward and sideways factors apply only to the first piece, while yOffset is added to
	/// every piece.
	/// </summary>
	private void FetchNextPiece(ObjectRecycler recycler, int total, Quaternion rotation, float extraFactorX, float extraFactorZ, float yOffset)
	{
		for(int i = 0; i < total; i++)
		{
			GameObject nextPiece = recycler.NEXT_FREE;
			Transform nextPieceTransform = nextPiece.transform;	
			
			// Without a tail transform, details are logged and the game is paused by setting
			// Time.timeScale to 0.
			if(!_lastSPI.MY_TRANSFORM)
			{
				Debug.Log("Error!!! : _lastSPI.MY_TRANSFORM");
				Debug.Log(_lastSPI.name);
				Debug.Log(_lastSPI.PIECE_ID);
				Debug.Log(_lastSPI.gameObject.name);
				Time.timeScale = 0;				
				return;
			}
			
			// Example: tail at z 0 facing +z with factor Z 2 and X 0 → the new piece sits at z
			// 200, and yOffset then raises or lowers it.
			nextPieceTransform.position = _lastSPI.MY_TRANSFORM.position + 
				_lastSPI.MY_TRANSFORM.forward * _pieceLength * extraFactorZ + 
				_lastSPI.MY_TRANSFORM.right * _pieceLength * extraFactorX;
			nextPieceTransform.position = new Vector3(nextPieceTransform.position.x,nextPieceTransform.position.y + yOffset,nextPieceTransform.position.z);
			nextPieceTransform.rotation = rotation;
			extraFactorZ = 1f;
			extraFactorX = 0f;						
			
			_lastSPI.POST_PIECE = nextPieceTransform;
			nextPiece.GetComponent<StagePieceInfo>().IS_FREE = false;
			nextPiece.GetComponent<StagePieceInfo>().PRE_PIECE = _lastSPI.MY_TRANSFORM;
			_lastSPI = nextPiece.GetComponent<StagePieceInfo>();
			_buildingPieceList.Add(nextPiece);
			
			//设置装饰
			if(_lastSPI.DECORATION_COL) DecorationManager.Instance.SetupToproofDecoration(_lastSPI.DECORATION_COL, _lastSPI.DECORATION_HOLDER);
			
			//Setup Obstacles

			GenerateBuildingsItems(_lastSPI.BUILDING_ITEMS);
		}
	}
	
	/// <summary>
	/// Every direct child of buildingItems must carry a StagePieceInfo; each child's collections
	/// seed obstacles, coins, power-ups and demons through the matching managers.
	/// </summary>
	private void GenerateBuildingsItems(Transform buildingItems)
	{
		for(int i = 0, cnt = buildingItems.childCount; i < cnt; i++)
		{
			StagePieceInfo spi = buildingItems.GetChild(i).GetComponent<StagePieceInfo>();
			ObstacleManager.Instance.SetupBuildingObstacles(spi.OBSTACLES_COL, spi.OBSTACLES_HOLDER);
			CoinManager.Instance.SetupCoins(spi.COINS_COL, spi.COINS_HOLDER);
			PowerUpManager.Instance.SetupPowerUp(spi.POWERUP_COL, spi.POWERUP_HOLDER);
			DemonManager.Instance.FetchDemon(spi.DEMON_COL, spi.INCUBATED_DEMONS_LIST);
		}
	}
	
	/// <summary>
	/// Trims the chain behind firstSPI. The contents of each building item's holders move back onto
	/// firstSPI's own holders. Then the pre-pre piece and everything before it are freed, leaving
	/// the pre piece as the new back with no PRE_PIECE. firstSPI needs at least two pieces behind
	/// it.
	/// </summary>
	public void FreeMyPrePre(StagePieceInfo firstSPI)
	{
		//Free First
		for(int i = firstSPI.BUILDING_ITEMS.childCount, cnt = 0; cnt < i; cnt++)
		{		
			ChangeParent(firstSPI.BUILDING_ITEMS.GetChild(cnt).FindChild("_ObstaclesHolder"), firstSPI.OBSTACLES_HOLDER);	
			ChangeParent(firstSPI.BUILDING_ITEMS.GetChild(cnt).FindChild("_ObstaclesRagHolder"), firstSPI.OBSTACLES_RAG_HOLDER);	
			ChangeParent(firstSPI.BUILDING_ITEMS.GetChild(cnt).FindChild("_ObstaclesSpecialHolder"), firstSPI.OBSTACLES_SPECIAL_HOLDER);	
			ChangeParent(firstSPI.BUILDING_ITEMS.GetChild(cnt).FindChild("_CoinsHolder"), firstSPI.COINS_HOLDER);	
			ChangeParent(firstSPI.BUILDING_ITEMS.GetChild(cnt).FindChild("_PowerUpHolder"), firstSPI.POWERUP_HOLDER);
		}	
		
		//Free Pre Pre and all pre after that	
		StagePieceInfo prePieceInfo = firstSPI.PRE_PIECE.GetComponent<StagePieceInfo>();
		StagePieceInfo prePrePieceInfo = prePieceInfo.PRE_PIECE.GetComponent<StagePieceInfo>();
		
		//Relocate Pre Piece
		BackOutOfRangeTransform.position = prePrePieceInfo.MY_TRANSFORM.position; 
		BackOutOfRangeTransform.rotation = prePrePieceInfo.MY_TRANSFORM.rotation; 
		
		FreeBackwardRecursively(prePrePieceInfo);
		prePieceInfo.PRE_PIECE = null;
		
		//Fetch next demon if required
		if(_lastSPI.DEMON_COL && _buildingPieceList.Count > 5)
		{
			DemonManager.Instance.FetchDemon(_lastSPI.DEMON_COL, _lastSPI.INCUBATED_DEMONS_LIST);
		}
	}
	
	/// <summary>
	/// Recurses to the oldest piece first and frees on the way back, so each PRE_PIECE is read
	/// before FreeMe clears it; recursion depth grows with chain length.
	/// </summary>
	private void FreeBackwardRecursively(StagePieceInfo targetSPI)
	{
		if(targetSPI.PRE_PIECE)
		{
			FreeBackwardRecursively(targetSPI.PRE_PIECE.GetComponent<StagePieceInfo>());
		}
		FreeMe(targetSPI);
	}
	/// <summary>
	/// Mirror of the backward walk: the farthest piece after targetSPI is freed first and targetSPI
	/// last.
	/// </summary>
	private void FreeForwardRecursively(StagePieceInfo targetSPI)
	{
		if(targetSPI.POST_PIECE)
		{
			FreeForwardRecursively(targetSPI.POST_PIECE.GetComponent<StagePieceInfo>());
		}

		FreeMe(targetSPI);
	}

	/// <summary>
	/// Returns one piece to its pool. Incubated demons are told to idle, links and state are reset,
	/// decoration and obstacles go back to their managers, StageManager cleans the piece, and it
	/// leaves the list. The pool is chosen by the current TOPROOF_THEME and the piece's id.
	/// </summary>
	private void FreeMe(StagePieceInfo targetSPI)
	{
		CheckIncubatedDemons(targetSPI.INCUBATED_DEMONS_LIST);
		targetSPI.ResetToDefault();
		targetSPI.IS_FREE = true;
		targetSPI.PRE_PIECE = null;
		targetSPI.POST_PIECE = null;		
		if(targetSPI.DECORATION_HOLDER) DecorationManager.Instance.RecycleToproofDecoration(targetSPI.DECORATION_HOLDER);
		if(targetSPI.OBSTACLES_HOLDER) ObstacleManager.Instance.RecycleBuildingObstacles(targetSPI.OBSTACLES_HOLDER);
		StageManager.Instance.CleanPiece(targetSPI);
				
		_buildingStageRecyclers[TOPROOF_THEME.THEME_ID, targetSPI.PIECE_ID].freeObject(targetSPI.GAME_OBJECT);
		_buildingPieceList.Remove(targetSPI.GAME_OBJECT);
	}
	
	private void FreeAll(StagePieceInfo firstSPI)
	{
		FreeMyPrePre(firstSPI);
		FreeForwardRecursively(firstSPI.POST_PIECE.GetComponent<StagePieceInfo>());
		firstSPI.POST_PIECE = null;
		_lastSPI = firstSPI;
	}
	
	/// <summary>
	/// Always takes child 0, because reparenting removes it from fromParent; the loop ends when
	/// fromParent is empty.
	/// </summary>
	private void ChangeParent(Transform fromParent, Transform toParent)
	{
		while(fromParent.childCount > 0)
		{
			fromParent.GetChild(0).parent = toParent;
		}
	}
	
	/// <summary>
	/// Calls AmIIdle on each incubated demon; an empty list does nothing.
	/// </summary>
	private void CheckIncubatedDemons(List<Demon> inDemonList)
	{
		if(inDemonList.Count > 0)
		{
			foreach(Demon d in inDemonList)
			{
				d.AmIIdle();
			}
		}
	}
	
	/// <summary>
	/// Switches from the building run to a single-piece run. The current tail is handed to
	/// SinglePieceManager as its first piece, its first and pre pieces get offsets of (0,0,2) and
	/// (0,0,6), and the last two building pieces are freed. The pre piece is freed before the tail
	/// because freeing the tail clears its PRE_PIECE.
	/// </summary>
	public void ConnectBuildingToSingle()
	{
		SinglePieceManager.Instance.ReplacePreAndFirstWithSingle(SinglePieceManager.Instance.SINGLE_THEME.THEME_ID, _lastSPI);
		
		SinglePieceManager.Instance.OffSetFirstPiece(new Vector3(0f,0f, 2f));
		SinglePieceManager.Instance.OffSetPrePiece(new Vector3(0f,0f, 6f));
		
		FreeMe(_lastSPI.PRE_PIECE.GetComponent<StagePieceInfo>());
		FreeMe(_lastSPI);
		
		_extraOffsetAfterDoor = true;
		IS_NEXT_PIECE_LOCKED = false;
		// When ObstacleManager's counter is exactly 1, it is raised by one.
		if(ObstacleManager.Instance.GetObstacleCounter() == 1)
		ObstacleManager.Instance.IncrementObstacleCounter(1);
	}
	
	/// <summary>
	/// Returns the live list rather than a copy; FreeMe removes entries from it.
	/// </summary>
	public List<GameObject> GetBuildingPieceList()
	{
		return _buildingPieceList;
	}
	
	public StagePieceInfo GetLastSPI()
	{
		return _lastSPI;
	}
	
	/// <summary>
	/// Frees every listed piece, first moving each building item's holder contents back to the
	/// piece's holders as FreeMyPrePre does. FreeMe removes the piece from the list, so the loop
	/// ends. Because the tail becomes null, ReplacePreAndFirstWithBuidling must run before
	/// NextBuildingPiece again.
	/// </summary>
	public void ResetToDefault()
	{
		while(_buildingPieceList.Count > 0)
		{
			StagePieceInfo spi = _buildingPieceList[0].GetComponent<StagePieceInfo>();
			for(int i = spi.BUILDING_ITEMS.childCount, cnt = 0; cnt < i; cnt++)
			{		
				ChangeParent(spi.BUILDING_ITEMS.GetChild(cnt).FindChild("_ObstaclesHolder"), spi.OBSTACLES_HOLDER);	
				ChangeParent(spi.BUILDING_ITEMS.GetChild(cnt).FindChild("_ObstaclesRagHolder"), spi.OBSTACLES_RAG_HOLDER);	
				ChangeParent(spi.BUILDING_ITEMS.GetChild(cnt).FindChild("_ObstaclesSpecialHolder"), spi.OBSTACLES_SPECIAL_HOLDER);	
				ChangeParent(spi.BUILDING_ITEMS.GetChild(cnt).FindChild("_CoinsHolder"), spi.COINS_HOLDER);	
				ChangeParent(spi.BUILDING_ITEMS.GetChild(cnt).FindChild("_PowerUpHolder"), spi.POWERUP_HOLDER);
			}
			FreeMe(spi);
		}
		_preDefinedPieceStack.Clear();
		_connectorCounter = Random.Range(5, 6);
		IS_NEXT_PIECE_LOCKED = false;
		_extraOffsetAfterDoor = false;
		_lastSPI = null;
	}
}
