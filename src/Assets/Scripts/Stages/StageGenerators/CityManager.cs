/*
 * Places pooled city backdrops beside the stage and recycles them. Initialization loads two city
 * prefabs, switches them to a self-illuminated shader with bundle textures, pools them, and
 * creates a hidden view block. FetchCity and FetchCityForToproof position cities relative to a
 * stage piece and list them. RecycleAllCitys returns every listed city to the pool that its name
 * points to.
 */
using UnityEngine;
using System.Collections.Generic;

public class CityManager : MonoBehaviour 
{
	public static CityManager Instance;
	
	private List<GameObject> _citiesList;
	private GameObject _viewBlock;
	private Transform _viewBlockTransform;

	//التنميق بالمدينة
	private ObjectRecycler[] _cityRecyclers;
	
	void Awake()
	{
		Instance = this;
	}
	
	public void Initialization()
	{
		// Each index must match the number in its city's name, because RecycleCity derives the
		// pool index from the name.
		_cityRecyclers = new ObjectRecycler[2];
		GameObject city;
		Texture2D texture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("scifi_texture_day") as Texture2D;
		Texture2D illumTexture = GhulResourcesManager.Instance.ASSET_BUNDLE.Load("illumMap") as Texture2D;
		city = Resources.Load("_Buildings/0") as GameObject;
        city.transform.GetChild(0).renderer.material.shader = Shader.Find("Self-Illumin/Diffuse");
        city.transform.GetChild(0).renderer.material.SetTexture("_MainTex", texture);
        city.transform.GetChild(0).renderer.material.SetTexture("_Illum", illumTexture);
        
		_cityRecyclers[0] = new ObjectRecycler(city, 2);
		
		city = Resources.Load("_Buildings/1") as GameObject;
        city.transform.GetChild(0).renderer.material.shader = Shader.Find("Self-Illumin/Diffuse");
        city.transform.GetChild(0).renderer.material.SetTexture("_MainTex", texture);
        city.transform.GetChild(0).renderer.material.SetTexture("_Illum", illumTexture);
        
        _cityRecyclers[1] = new ObjectRecycler(city, 1);
		
		// A single view block instance, hidden until FetchCity shows it.
		_viewBlock = Instantiate(Resources.Load("_Stages/ViewBlock") as GameObject) as GameObject;
		_viewBlockTransform = _viewBlock.transform;
		_viewBlock.SetActiveRecursively(false);
		
		
		_citiesList = new List<GameObject>();
	}
	
	/// <summary>
	/// Places one pool-0 city 1100 units to the side of lastSPI and 150 units below it. By default
	/// it goes on the right level with the piece; for piece 8 it goes on the left and 1500 ahead;
	/// for piece 9 it goes on the right, 1500 ahead, with an extra 90 to 149 degrees of yaw.
	/// </summary>
	public void FetchCity(StagePieceInfo lastSPI)
	{
		UseViewBlock(true);		
		
		int extraFactorX = 1;
		float spawnX = 0f;
		float spawnY = 0f;
		float spawnZ = 0f;
		float deltaRotate = 0f;
		GameObject cityObj = null;
		Transform cityTransform = null;
		Transform referPoint = lastSPI.MY_TRANSFORM;
		if(lastSPI.PIECE_ID == 8){
			extraFactorX = -1;
			spawnZ = 1500f;
		}
	    else if(lastSPI.PIECE_ID == 9){
	        deltaRotate = Random.Range(90,150);
	        spawnZ = 1500;
	    }
		
		spawnX = 1100f * extraFactorX;
		spawnY = -150f;
		cityObj = _cityRecyclers[0].NEXT_FREE;	
		cityTransform = cityObj.transform;
		cityTransform.position = referPoint.position + referPoint.right * spawnX + referPoint.up * spawnY + referPoint.forward * spawnZ;
		cityTransform.rotation = Quaternion.Euler(referPoint.eulerAngles.x, referPoint.eulerAngles.y + deltaRotate, referPoint.eulerAngles.z);
		_citiesList.Add(cityObj);		
	}

	/// <summary>
	/// Places two cities for the rooftop: a pool-1 city 1100 units right and 1700 ahead, turned 180
	/// degrees, and a pool-0 city 1100 units left and 1900 ahead. Each gets a random height from
	/// -30 to 9.
	/// </summary>
	public void FetchCityForToproof(StagePieceInfo lastSPI)
	{
		Transform referPoint;
		float deltaRotate = 180f;
		float spawnZ = 1700;
		float extraFactorX = 1;
		float spawnX = 1100f * extraFactorX;
		float spawnY = Random.Range(-30,10);
		referPoint = lastSPI.MY_TRANSFORM;
	    
		GameObject cityObj = _cityRecyclers[1].NEXT_FREE;	
		Transform cityTransform = cityObj.transform;
		
		cityTransform.position = referPoint.position + referPoint.right * spawnX + referPoint.up * spawnY +  referPoint.forward * spawnZ;
		cityTransform.rotation = Quaternion.Euler(referPoint.eulerAngles.x, referPoint.eulerAngles.y + deltaRotate, referPoint.eulerAngles.z);
		_citiesList.Add(cityObj);	
		
		deltaRotate = 0f;
		spawnZ = 1900;
		extraFactorX = -1;
		spawnX = 1100f * extraFactorX;
		spawnY = Random.Range(-30,10);
		cityObj = _cityRecyclers[0].NEXT_FREE;	
		cityTransform = cityObj.transform;
		cityTransform.position = referPoint.position + referPoint.right * spawnX + referPoint.up * spawnY +  referPoint.forward * spawnZ;
		cityTransform.rotation = Quaternion.Euler(referPoint.eulerAngles.x, referPoint.eulerAngles.y + deltaRotate, referPoint.eulerAngles.z);
		_citiesList.Add(cityObj);	
	}	
	
	public void RecycleAllCitys()
	{
		UseViewBlock(false);
		while(_citiesList.Count > 0)
		{			
			RecycleCity(_citiesList[0]);	
		}
	}
	
	/// <summary>
	/// Example: a city named "1(Clone)" goes back to pool 1. A name that is not a number once
	/// "(Clone)" is removed makes Convert.ToInt32 throw.
	/// </summary>
	private void RecycleCity(GameObject city)
	{
		int index = System.Convert.ToInt32(city.name.Replace("(Clone)", ""));
		_cityRecyclers[index].freeObject(city);
		_citiesList.Remove(city);
	}
	
	public void UseViewBlock(bool val)
	{
		_viewBlock.SetActiveRecursively(val);
	}
	
	/// <summary>
	/// Keeps the view block 30 units ahead of last, with the same rotation.
	/// </summary>
	public void UpdateViewBlockTranform(Transform last)
	{
		_viewBlockTransform.position = last.position + last.forward * 30f; 
		_viewBlockTransform.rotation = last.rotation;
	}
	
	/// <summary>
	/// Recycles any listed cities, and hides the view block even when no cities are listed.
	/// </summary>
	public void ResetToDefault()
	{
		if(_citiesList.Count > 0) RecycleAllCitys();
		UseViewBlock(false);
	}
}
