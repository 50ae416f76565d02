/*
 * Builds and runs the 3D main menu backdrop. Initialization must be called first: it instantiates
 * the MainMenu prefab, finds the camera, water, characters and flames by name, starts looping
 * animations and assigns textures from the asset bundle. EnableMainMenuCamera swaps between
 * MainCamera and the menu scene and starts or stops a RandomRotation chain that picks a new camera
 * target every 2 s. Update eases the camera toward that target, and TurnOnAllImageEffects toggles
 * the water and flames.
 */
using UnityEngine;

public class MainMenuCameraManager : MonoBehaviour {
	
	
			public static MainMenuCameraManager Instance;
		
		public GameObject MainCamera;
		
		public GameObject MainMenu;
		
		GameObject Flames;
		
		public Transform MainMenuCameraTransform;
		
		public Water NightWater;
		
		public Animation JettAnim;
		
		public Animation[] DemonAnim;
		
		/// <summary>
		/// The rotation the camera eases toward, refreshed every 2 s by RandomRotation.
		/// </summary>
		Quaternion _randRotation;
		
		float _xminLimit;
	  float _xmaxLimit;
	  
	  float _yminLimit;
	  float _ymaxLimit;
		
		/// <summary>
		/// Gates the sway in Update, which dereferences MainMenuCameraTransform, so Initialization
		/// must have run before this turns true.
		/// </summary>
		bool ENABLED {get;set;}
		
		BloomAndLensFlares _bloomAndLensFlares;
		AntialiasingAsPostEffect _antialiasingAsPostEffect;
		MotionBlur _motionBlur;
		NoiseEffect _noiseEffect;
		
		
		#region UNITY FUNCTIONS
		void Awake () {
				Instance=this;
		}
		
		void Start () {

		}
		
		public void Initialization(){
		
			string pTLvl="MainMenu";
			
			
			// The field first holds the prefab, then the scene instance that every lookup below
			// searches.
			MainMenu=Resources.Load("_Menus/"+pTLvl) as GameObject;
			MainMenu=Instantiate(MainMenu) as GameObject;
			
			Transform baseTrans=MainMenu.transform;
			
			// FindChild matches direct children by name and returns null when one is missing, so
			// renaming a prefab child breaks the chained calls below with a
			// NullReferenceException.
			MainMenuCameraTransform=baseTrans.FindChild("MainMenuCamera");
			
			NightWater=MainMenu.GetComponentInChildren<Water>();
			
			JettAnim=baseTrans.FindChild("Jett").GetComponent<Animation>();
			
			DemonAnim=baseTrans.FindChild("Demons").GetComponentsInChildren<Animation>();
		
		baseTrans.FindChild("SpaceScene").GetComponentInChildren<SU_SpaceSceneCamera>().parentCamera=MainMenuCameraTransform.camera;
		
		Flames=baseTrans.FindChild("Body").FindChild("Flames").gameObject;
		
		_bloomAndLensFlares=MainMenuCameraTransform.GetComponent<BloomAndLensFlares>();
		_antialiasingAsPostEffect=MainMenuCameraTransform.GetComponent<AntialiasingAsPostEffect>();
		_motionBlur=MainMenuCameraTransform.GetComponent<MotionBlur>();
		_noiseEffect=MainMenuCameraTransform.GetComponent<NoiseEffect>();
		
		
		if(MainMenuCameraTransform){
		// The sway bounds are ±5 degrees. An initial x of 10 gives 5 to 15; for x = 2 the range is
		// -3 to 7, which Quaternion.Euler accepts.
		_xminLimit=MainMenuCameraTransform.eulerAngles.x-5;
		_xmaxLimit=MainMenuCameraTransform.eulerAngles.x+5;
		
		_yminLimit=MainMenuCameraTransform.eulerAngles.y-5;
		_ymaxLimit=MainMenuCameraTransform.eulerAngles.y+5;
		}
		
		// The menu clip loops instead of stopping on its last frame.
		JettAnim["anim_06_Menu"].wrapMode=WrapMode.Loop;
		JettAnim.Play("anim_06_Menu");
		
		foreach(Animation i in DemonAnim){
			i["Fly"].wrapMode=WrapMode.Loop;
			// Each demon starts its looping Fly clip at a random time, so the group does not move
			// in step.
			i["Fly"].time=Random.Range(0,i["Fly"].length);
			i.Play("Fly");
		}
		
		
			Texture2D Bldgtexture=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("scifi_texture_day") as Texture2D;
			Texture2D Bldgtexture_Illum=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("illumMap") as Texture2D;
			
			// GetChild picks by position, so these assignments depend on the child order inside
			// City, SpaceScene, Body and Demons in the prefab.
			baseTrans.FindChild("City").GetChild(0).renderer.material.SetTexture("_MainTex",Bldgtexture);
			baseTrans.FindChild("City").GetChild(0).renderer.material.SetTexture("_Illum",Bldgtexture_Illum);
			
			baseTrans.FindChild("City").GetChild(1).renderer.material.SetTexture("_MainTex",Bldgtexture);
			baseTrans.FindChild("City").GetChild(1).renderer.material.SetTexture("_Illum",Bldgtexture_Illum);
			
			baseTrans.FindChild("City").GetChild(2).renderer.material.SetTexture("_MainTex",GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles01") as Texture2D);
			
			baseTrans.FindChild("City").GetChild(3).renderer.material.SetTexture("_MainTex",GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles04") as Texture2D);
			
			baseTrans.FindChild("City").GetChild(4).renderer.material.SetTexture("_MainTex",GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles04") as Texture2D);
			
			
			baseTrans.FindChild("City").GetChild(5).renderer.material.SetTexture("_MainTex",GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Obstacles04") as Texture2D);
			
			baseTrans.FindChild("Ground").renderer.material.SetTexture("_MainTex",Bldgtexture);
			
			
						
			Texture2D nebula=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Nebula010") as Texture2D;
			
			baseTrans.FindChild("SpaceScene").GetChild(1).renderer.material.SetTexture("_MainTex",nebula);
			baseTrans.FindChild("SpaceScene").GetChild(2).renderer.material.SetTexture("_MainTex",nebula);
			
			Texture2D Jetttexture=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Player_Fighter") as Texture2D;
			baseTrans.FindChild("Body").GetChild(2).renderer.material.SetTexture("_MainTex",Jetttexture);
			baseTrans.FindChild("Body").GetChild(3).renderer.material.SetTexture("_MainTex",Jetttexture);
			baseTrans.FindChild("Body").GetChild(4).renderer.material.SetTexture("_MainTex",Jetttexture);
			baseTrans.FindChild("Body").GetChild(5).renderer.material.SetTexture("_MainTex",Jetttexture);
			baseTrans.FindChild("Body").GetChild(6).renderer.material.SetTexture("_MainTex",Jetttexture);
			
			Texture2D JettFlames=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("FireBlast") as Texture2D;
			baseTrans.FindChild("Body").FindChild("Flames").GetChild(0).renderer.material.SetTexture("_MainTex",JettFlames);
			baseTrans.FindChild("Body").FindChild("Flames").GetChild(1).renderer.material.SetTexture("_MainTex",JettFlames);
			
			//Jett textures
			baseTrans.FindChild("Jett").FindChild("root").renderer.material.SetTexture("_MainTex",GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Jett_PNG") as Texture2D);
			baseTrans.FindChild("Jett").FindChild("root").renderer.material.SetTexture("_BumpMap",GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Jett_NORMAL") as Texture2D);
			
			//weapon add
		baseTrans.FindChild("Jett").FindChild("root")
				   .FindChild("Spine_base")
				   .FindChild("Back_A")
				   .FindChild("Back_B")
				   .FindChild("Back_C")
				   .FindChild("shoulder_root")
				   .FindChild("L_clav")
				   .FindChild("L_shoulder")
				   .FindChild("L_elbow")
				   .FindChild("L_wrist")
				   .FindChild("JettWeapon")
				   .renderer.material.SetTexture("_MainTex",Jetttexture);
			
			//weapon add
		baseTrans.FindChild("Jett").FindChild("root")
				   .FindChild("Spine_base")
				   .FindChild("Back_A")
				   .FindChild("Back_B")
				   .FindChild("Back_C")
				   .FindChild("shoulder_root")
				   .FindChild("R_clav")
				   .FindChild("R_shoulder")
				   .FindChild("R_elbow")
				   .FindChild("R_wrist")
				   .FindChild("JettWeapon")
				   .renderer.material.SetTexture("_MainTex",Jetttexture);
			
			
			///Demons
			
			Texture2D DemonTEX=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Soldier3") as Texture2D;
			Texture2D Demonhair=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("hair") as Texture2D;
			baseTrans.FindChild("Demons").GetChild(0).FindChild("root").renderer.material.SetTexture("_MainTex",DemonTEX);
			
			baseTrans.FindChild("Demons").GetChild(1).FindChild("root").renderer.material.SetTexture("_MainTex",DemonTEX);
			
			baseTrans.FindChild("Demons").GetChild(2).FindChild("root").renderer.material.SetTexture("_MainTex",DemonTEX);
			
			baseTrans.FindChild("Demons").GetChild(3).FindChild("root").renderer.material.SetTexture("_MainTex",DemonTEX);
		}
		
		void Update () {
			
			// Slerp with t = 0.5 * deltaTime moves about 0.8% of the remaining angle per frame at
			// 60 fps, about 63% before the next 2 s retarget.
			if(ENABLED)
			MainMenuCameraTransform.rotation=Quaternion.Slerp(MainMenuCameraTransform.rotation,_randRotation,.5f*Time.deltaTime);
		}
		
		void RandomRotation(){
			// Keeps the current z roll, picks x and y inside the limits, then queues itself again
			// in 2 s until CancelInvoke stops it.
			_randRotation=Quaternion.Euler( new Vector3(Random.Range(_xminLimit,_xmaxLimit),Random.Range(_yminLimit,_ymaxLimit),MainMenuCameraTransform.eulerAngles.z));
			
			Invoke("RandomRotation",2);
		}
		
		#endregion
		
		public void EnableMainMenuCamera(bool val){
			
			// The main camera is off exactly while the menu scene is active.
			MainCamera.camera.enabled=!val;
			MainMenu.SetActiveRecursively(val);
		
			if(val){
			// Starts the rotation chain on the next invoke pass.
			Invoke("RandomRotation",0);
			} else 
			CancelInvoke("RandomRotation");
			
			
			ENABLED=val;
		}
		
		public void TurnOnAllImageEffects(bool val){
			//Enable Water
			if(!NightWater)return;
			
			NightWater.gameObject.SetActiveRecursively(val);
			
			Flames.SetActiveRecursively(val);
		}

		
}
