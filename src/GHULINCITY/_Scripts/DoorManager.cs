/*
 * Keeps pools of doors, Double-stage door walls and building door walls for four themes, places
 * them ahead of the last track piece and hands them back. Awake publishes the component as
 * Instance. Initialization must run before any fetch or recycle call, because it builds the
 * recycler arrays and the tracking lists. Fetch methods take an object from the recycler for a
 * theme index, copy their pose from a reference transform and record the object in a list or
 * field. Recycle methods recover the index from the object's name and free it, and ResetToDefault
 * drains the lists and the decoration fields.
 */
using UnityEngine;
using System.Collections.Generic;
public class DoorManager : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake, so it is null until this component has woken, and a later DoorManager
	/// overwrites it.
	/// </summary>
	public static DoorManager Instance;
	
	/// <summary>
	/// Doors from FetchConnectorDoor and FetchChangeThemeDoor, kept so RecycleDoor and
	/// ResetToDefault can return them.
	/// </summary>
	private List<GameObject> _doorslist;
	/// <summary>
	/// Walls placed on Double stages by FetchDoorWall.
	/// </summary>
	private List<GameObject> _doorWalllist;
	/// <summary>
	/// Walls placed on Building stages by FetchBuildingDoorWall.
	/// </summary>
	private List<GameObject> _buildingDoorWalllist;
	
	/// <summary>
	/// Latest decoration door; it is not in _doorslist, and each fetch replaces the reference, so
	/// ResetToDefault can reach only the most recent one.
	/// </summary>
	private GameObject _decorationDoor;
	/// <summary>
	/// Latest decoration door wall, held outside _doorWalllist in the same way.
	/// </summary>
	private GameObject _decorationDoorWall;
	
	/// <summary>
	/// Door from the latest FetchConnectorDoor, kept so RecycleLastConnecterDoor can return it on
	/// its own.
	/// </summary>
	private GameObject _lastConnecterDoor;
	
	/// <summary>
	/// Indexed by theme 0 to 3; slot N holds prefab N, and the recycle methods rely on that match
	/// when they parse object names.
	/// </summary>
	private ObjectRecycler[] _stageDoorRecyclers;
	
	private ObjectRecycler[] _stageDoorWallRecyclers;
	
	private ObjectRecycler[] _stageBuildingDoorWallRecyclers;
	
	void Awake () 
	{
		Instance = this;
	}

	public void Initialization()
	{
		// Four slots for the four prefabs under _Stages/Doors; prefab names must stay 0 to 3,
		// because recycling turns the name back into this index.
		_stageDoorRecyclers = new ObjectRecycler[4];
		
		// Two shared base textures: door prefabs 0 and 1 get texture_B2 on children 5 to 8, and
		// prefabs 2 and 3 get texture_B1.
		Texture2D texture_B1 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB1&B5") as Texture2D;
		
		Texture2D texture_B2 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("EnemyBaseB3&B4") as Texture2D;
		
		GameObject doorPrefab = Resources.Load("_Stages/Doors/0") as GameObject;
		
		// The door leaf parts are found by name, but the base parts by child position, so
		// reordering a prefab's children changes which renderers get the base texture.
		doorPrefab.transform.FindChild("E-Door").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
				
		doorPrefab.transform.FindChild("E-Door").FindChild("Part1").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
		
		doorPrefab.transform.FindChild("E-Door").FindChild("Part2").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
		
		doorPrefab.transform.GetChild(5).renderer.material.SetTexture("_MainTex",texture_B2);
		
		doorPrefab.transform.GetChild(6).renderer.material.SetTexture("_MainTex",texture_B2);
		
		doorPrefab.transform.GetChild(7).renderer.material.SetTexture("_MainTex",texture_B2);
		
		doorPrefab.transform.GetChild(8).renderer.material.SetTexture("_MainTex",texture_B2);
		
		_stageDoorRecyclers[0] = new ObjectRecycler(doorPrefab , 1);
		
		doorPrefab = Resources.Load("_Stages/Doors/1") as GameObject;
		
		doorPrefab.transform.FindChild("E-Door").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
		
		doorPrefab.transform.FindChild("E-Door").FindChild("Part1").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
		
		doorPrefab.transform.FindChild("E-Door").FindChild("Part2").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
		
		// Prefab 1 has an extra pCube7 part under E-Door that also takes Door2.
		doorPrefab.transform.FindChild("E-Door").FindChild("pCube7").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door2") as Texture2D);
		
		doorPrefab.transform.GetChild(5).renderer.material.SetTexture("_MainTex",texture_B2);
		
		doorPrefab.transform.GetChild(6).renderer.material.SetTexture("_MainTex",texture_B2);
		
		doorPrefab.transform.GetChild(7).renderer.material.SetTexture("_MainTex",texture_B2);
		
		doorPrefab.transform.GetChild(8).renderer.material.SetTexture("_MainTex",texture_B2);
		
		_stageDoorRecyclers[1] = new ObjectRecycler(doorPrefab, 1);
		
		doorPrefab = Resources.Load("_Stages/Doors/2") as GameObject;
		
		doorPrefab.transform.FindChild("E-Door").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
		
		doorPrefab.transform.FindChild("E-Door").FindChild("Part1").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
		
		doorPrefab.transform.FindChild("E-Door").FindChild("Part2").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door3") as Texture2D);
		
		doorPrefab.transform.GetChild(5).renderer.material.SetTexture("_MainTex",texture_B1);
		
		doorPrefab.transform.GetChild(6).renderer.material.SetTexture("_MainTex",texture_B1);
		
		doorPrefab.transform.GetChild(7).renderer.material.SetTexture("_MainTex",texture_B1);
		
		doorPrefab.transform.GetChild(8).renderer.material.SetTexture("_MainTex",texture_B1);
		
		_stageDoorRecyclers[2] = new ObjectRecycler(doorPrefab, 1);
		
		doorPrefab = Resources.Load("_Stages/Doors/3") as GameObject;
		
		doorPrefab.transform.FindChild("E-Door").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
		
		doorPrefab.transform.FindChild("E-Door").FindChild("Part1").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
		
		doorPrefab.transform.FindChild("E-Door").FindChild("Part2").renderer.material.SetTexture("_MainTex", GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Door1") as Texture2D);
		
		doorPrefab.transform.GetChild(5).renderer.material.SetTexture("_MainTex",texture_B1);
		
		doorPrefab.transform.GetChild(6).renderer.material.SetTexture("_MainTex",texture_B1);
		
		doorPrefab.transform.GetChild(7).renderer.material.SetTexture("_MainTex",texture_B1);
		
		doorPrefab.transform.GetChild(8).renderer.material.SetTexture("_MainTex",texture_B1);
		
		_stageDoorRecyclers[3] = new ObjectRecycler(doorPrefab, 1);
		
		// Wall-door prefab 0 is used as loaded; prefab 1 gets texture_B2 and prefabs 2 and 3 get
		// texture_B1 on their first child.
		_stageDoorWallRecyclers = new ObjectRecycler[4];
		
		_stageDoorWallRecyclers[0] = new ObjectRecycler(Resources.Load("_Stages/Double/Wall_Door/0") as GameObject , 1);
		
		doorPrefab = Resources.Load("_Stages/Double/Wall_Door/1") as GameObject;
		
		
		doorPrefab.transform.GetChild(0).renderer.material.SetTexture("_MainTex",texture_B2);
		
		_stageDoorWallRecyclers[1] = new ObjectRecycler(doorPrefab, 1);
		
		doorPrefab = Resources.Load("_Stages/Double/Wall_Door/2") as GameObject;
		
		doorPrefab.transform.GetChild(0).renderer.material.SetTexture("_MainTex",texture_B1);
		
		_stageDoorWallRecyclers[2] = new ObjectRecycler(doorPrefab, 1);
		
		doorPrefab = Resources.Load("_Stages/Double/Wall_Door/3") as GameObject;
		
		doorPrefab.transform.GetChild(0).renderer.material.SetTexture("_MainTex",texture_B1);
		
		_stageDoorWallRecyclers[3] = new ObjectRecycler(doorPrefab, 1);
		
		//Building
		_stageBuildingDoorWallRecyclers = new ObjectRecycler[4];
		
		// Each building door wall gets its own wall texture in material slot 0 and the shared
		// window texture in slot 1 of child index 3.
		Texture2D buildingWallTexture1 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("texture 1") as Texture2D;
		Texture2D buildingWallTexture2 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("texture 2") as Texture2D;
		Texture2D buildingWallTexture3 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("texture 3") as Texture2D;
		Texture2D buildingWallTexture4 = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("texture 4") as Texture2D;
		Texture2D buildingWindowTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("WindowsFace") as Texture2D;
		
		doorPrefab = Resources.Load("_Stages/Buildings/BuildingDoorWall/0") as GameObject;
		doorPrefab.transform.GetChild(3).renderer.materials[0].SetTexture("_MainTex", buildingWallTexture1);
		doorPrefab.transform.GetChild(3).renderer.materials[1].SetTexture("_MainTex", buildingWindowTexture);
		_stageBuildingDoorWallRecyclers[0] = new ObjectRecycler(doorPrefab, 1);
		
		doorPrefab = Resources.Load("_Stages/Buildings/BuildingDoorWall/1") as GameObject;
		doorPrefab.transform.GetChild(3).renderer.materials[0].SetTexture("_MainTex", buildingWallTexture2);
		doorPrefab.transform.GetChild(3).renderer.materials[1].SetTexture("_MainTex", buildingWindowTexture);
		_stageBuildingDoorWallRecyclers[1] = new ObjectRecycler(doorPrefab, 1);
		
		doorPrefab = Resources.Load("_Stages/Buildings/BuildingDoorWall/2") as GameObject;
		doorPrefab.transform.GetChild(3).renderer.materials[0].SetTexture("_MainTex", buildingWallTexture3);
		doorPrefab.transform.GetChild(3).renderer.materials[1].SetTexture("_MainTex", buildingWindowTexture);
		_stageBuildingDoorWallRecyclers[2] = new ObjectRecycler(doorPrefab, 1);
		
		doorPrefab = Resources.Load("_Stages/Buildings/BuildingDoorWall/3") as GameObject;
		doorPrefab.transform.GetChild(3).renderer.materials[0].SetTexture("_MainTex", buildingWallTexture4);
		doorPrefab.transform.GetChild(3).renderer.materials[1].SetTexture("_MainTex", buildingWindowTexture);
		_stageBuildingDoorWallRecyclers[3] = new ObjectRecycler(doorPrefab, 1);
		
		// The lists are created last, so a fetch or recycle before Initialization finishes meets
		// null lists.
		_doorslist = new List<GameObject>();
		
		_doorWalllist = new List<GameObject>();
		
		_buildingDoorWalllist = new List<GameObject>();
	}
	
	/// <summary>
	/// Frees every tracked door first, then places one door of themeId 40 units ahead of lastPiece
	/// and stores lastPiece's pose on its trigger. Because the list is cleared first, the new door
	/// is the only entry in _doorslist afterwards.
	/// </summary>
	public void FetchChangeThemeDoor(int themeId , Transform lastPiece)
	{
		
		while(_doorslist.Count > 0)
		{
			// The name "3(Clone)" becomes "3", which gives recycler index 3; a name that is not a
			// number makes Convert.ToInt32 throw FormatException.
			int theme = System.Convert.ToInt32(_doorslist[0].name.Replace("(Clone)", string.Empty));
			
			_stageDoorRecyclers[theme].freeObject(_doorslist[0]); 
			
			_doorslist.RemoveAt(0);
			
		}
		
		GameObject tmp = _stageDoorRecyclers[themeId].NEXT_FREE;
		         
        Transform myTransform = tmp.transform;
		
		// Example: lastPiece at (0,0,0) facing +Z puts the door at (0,0,40).
		myTransform.position = lastPiece.position + lastPiece.forward * 40.0f;
		           
		myTransform.rotation = lastPiece.rotation;
		
		tmp.GetComponentInChildren<ChangeThemeAreaTrigger>().MyType		 = ChangeThemeAreaTrigger.DoorFunc.ChangeTheme;
		
		tmp.GetComponentInChildren<ChangeThemeAreaTrigger>().SPECIAL_PIECE_POSITION		= lastPiece.position;
		
		tmp.GetComponentInChildren<ChangeThemeAreaTrigger>().SPECIAL_PIECE_ROTATION		= lastPiece.rotation;
		
		tmp.GetComponentInChildren<DoorTrigger>().ResetObject();
		
		_doorslist.Add(tmp);
	}
	
	/// <summary>
	/// Reverses a fetch: it takes the index from the name, frees the door to that recycler and
	/// drops it from _doorslist. List.Remove does nothing when the object is absent, which lets
	/// decoration doors pass through here as well.
	/// </summary>
	public void RecycleDoor(GameObject doorRoot)
	{
		
		int theme = System.Convert.ToInt32(doorRoot.name.Replace("(Clone)", string.Empty));
		
		_stageDoorRecyclers[theme].freeObject(doorRoot);
		
		_doorslist.Remove(doorRoot);
	}
	
	public void RecycleLastConnecterDoor()
	{
		// Unity's object truth test treats a destroyed door as absent; clearing the field makes a
		// second call do nothing.
		if (_lastConnecterDoor) 
		{
			RecycleDoor (_lastConnecterDoor);
			_lastConnecterDoor = null;
		}
	}
	
	//func 表示該門功能
	public void FetchConnectorDoor( int themeId , Transform lastPiece  , ChangeThemeAreaTrigger.DoorFunc func = ChangeThemeAreaTrigger.DoorFunc.Empty)
	{
		// Distance of the door ahead of lastPiece: 60 by default, and 100 on Building stages,
		// where the building wall sits at 50.
		float OFFSET = 60.0f;
		
		// Double stages add a door wall at 10 units and Building stages add a building wall. Other
		// categories add no wall and only turn the view block off when the reverse monitoring
		// window flag is set.
		if(StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Double)
		{
			FetchDoorWall(themeId , lastPiece);
		}
		else if (StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Building)
		{
			FetchBuildingDoorWall (themeId, lastPiece);
			OFFSET = 100.0f;
		}
		else if (SinglePieceManager.Instance.IS_REVERSE_MONITORING_WINDOW == true)
		{
			CityManager.Instance.UseViewBlock(false);
		}
		
		GameObject tmp = _stageDoorRecyclers[themeId].NEXT_FREE;
		
		Transform myTransform = tmp.transform;
		
		myTransform.position = lastPiece.position + lastPiece.forward * OFFSET;
		
		myTransform.rotation = lastPiece.rotation;
		
		// func is Empty when the caller passes none.
		tmp.GetComponentInChildren<ChangeThemeAreaTrigger>().MyType = func;
		
		tmp.GetComponentInChildren<DoorTrigger>().ResetObject();
		
		_doorslist.Add(tmp);
		
		// Only the latest connector door is remembered; earlier ones stay in _doorslist and leave
		// through RecycleDoor or ResetToDefault.
		_lastConnecterDoor = tmp;
    }
	
	/// <summary>
	/// themeId must be 0 to 3, the length of _stageDoorWallRecyclers.
	/// </summary>
	private void FetchDoorWall(int themeId , Transform lastPiece)
    {
		GameObject tmp = _stageDoorWallRecyclers[themeId].NEXT_FREE;
         
        Transform myTransform = tmp.transform;
		
		// 10 units ahead, against 60 for the door that FetchConnectorDoor places with it.
		myTransform.position = lastPiece.position + lastPiece.forward * 10.0f;
           
        myTransform.rotation = lastPiece.rotation;
		
		_doorWalllist.Add(tmp);
    }
    
    /// <summary>
    /// Same name-to-index parse as RecycleDoor, for example "2(Clone)" gives wall recycler 2.
    /// </summary>
    public void RecycleDoorWall(GameObject doorwall)
    {
		
		int theme = System.Convert.ToInt32(doorwall.name.Replace("(Clone)", string.Empty));
		
		_stageDoorWallRecyclers[theme].freeObject(doorwall);
		
		_doorWalllist.Remove(doorwall);
    }
    
    private void FetchBuildingDoorWall(int themeId , Transform lastPiece)
    {
    	// Random.Range with int arguments excludes the upper bound, so rand is 0 to 3; themeId
    	// plays no part in the choice.
    	int rand = Random.Range(0, _stageBuildingDoorWallRecyclers.Length);
    	
        GameObject tmp = _stageBuildingDoorWallRecyclers[rand].NEXT_FREE;
        
        Transform myTransform = tmp.transform;
		
		myTransform.position = lastPiece.position + lastPiece.forward * 50.0f;
        
        myTransform.rotation = lastPiece.rotation;
		
		_buildingDoorWalllist.Add(tmp);
    }
    
    public void RecycleBuildingDoorWall(GameObject buildingDoorWall)
    {
		// The parsed name matches the random index picked at fetch, because prefab N sits in slot
		// N.
		int theme = System.Convert.ToInt32(buildingDoorWall.name.Replace("(Clone)", string.Empty));
		
		_stageBuildingDoorWallRecyclers[theme].freeObject(buildingDoorWall);
		
		_buildingDoorWalllist.Remove(buildingDoorWall);
    }
    
    /// <summary>
    /// Counts only _doorslist, so decoration doors are not included.
    /// </summary>
    public int GetDoorCount()
    {
    	return _doorslist.Count;
    }
	
	
	//-- 裝飾門
	public GameObject FetchDecorationDoor(StagePieceInfo lastSPI , int offSet = 30 , int themeId = 0)
	{
		// Not added to _doorslist; this field is the only way ResetToDefault finds the door.
		_decorationDoor = _stageDoorRecyclers[themeId].NEXT_FREE;
		
		Transform myTransform = _decorationDoor.transform;
		
		myTransform.position = lastSPI.MY_TRANSFORM.position + lastSPI.MY_TRANSFORM.forward * offSet;
		
		// Height shift by piece id. Example: piece 6 at y=2 puts the door at y=6, piece 7 at y=2
		// puts it at y=-2, and other ids leave y as it is.
		float offSetY = 0.0f;
		
		//爬行磚
		if (lastSPI.PIECE_ID == 6) 
		{
			offSetY = 4.0f;
		} 
		//回復磚
		else if (lastSPI.PIECE_ID == 7) 
		{
			offSetY = -4.0f;
		}
		// Transform.position returns a struct copy, so the object moves only when the whole vector
		// is assigned back.
		myTransform.position = new Vector3(myTransform.position.x , myTransform.position.y + offSetY , myTransform.position.z);
		
		myTransform.rotation = lastSPI.MY_TRANSFORM.rotation;
		
		_decorationDoor.GetComponentInChildren<DoorTrigger>().ResetObject();
		
		return _decorationDoor;
	}
	
	/// <summary>
	/// Parses the theme like RecycleDoor but leaves _doorslist alone, since decoration doors are
	/// never added there.
	/// </summary>
	public void RecycleDecorationDoor(GameObject doorRoot)
	{
		int theme = System.Convert.ToInt32(doorRoot.name.Replace("(Clone)", string.Empty));
		
		_stageDoorRecyclers[theme].freeObject(doorRoot);
	}
	
	//-- 裝飾門牆
	public GameObject FetchDecorationDoorWall(int themeId , Transform lastPiece)
	{
		
		// Not added to _doorWalllist; ResetToDefault reaches it only through this field.
		_decorationDoorWall = _stageDoorWallRecyclers[themeId].NEXT_FREE;
         
        Transform myTransform = _decorationDoorWall.transform;
		
		myTransform.position = lastPiece.position + lastPiece.forward * 10.0f;
           
        myTransform.rotation = lastPiece.rotation;
		
		return _decorationDoorWall;
	}
	
	
	public void ResetToDefault()
	{
		// Each recycle call removes the head entry, so these loops end only because the Recycle
		// methods shrink their lists.
		while(_doorslist.Count > 0)
		{
			RecycleDoor(_doorslist[0]);
		}
		
		while(_doorWalllist.Count > 0)
		{
			RecycleDoorWall(_doorWalllist[0]);
		}
		
		while(_buildingDoorWalllist.Count > 0)
		{
			RecycleBuildingDoorWall(_buildingDoorWalllist[0]);
		}
		
		
		// Decoration objects live outside the lists and need their own recycle step; the list
		// Remove inside RecycleDoor and RecycleDoorWall is harmless for them.
		if(_decorationDoor)
		{
			
			RecycleDoor(_decorationDoor);
		}
		
		if(_decorationDoorWall)
		{
			RecycleDoorWall(_decorationDoorWall);
		}
		
		// Any connector door was already freed by the first loop, so only the reference is dropped
		// here.
		_lastConnecterDoor = null;
	}
}
