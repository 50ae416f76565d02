/*
 * Cross-fades the menu background between three asset-bundle images. Start loads them and shows
 * image 0. EnableMMBG resets the fade state and starts SwitchBlendValue, which follows the same
 * 0,1,2,1,0 order and 2 s rescheduling as InfoCameraManger. Update moves _Blend by one unit per
 * second. BackGroundCamera and BGRenderer are never looked up here, so they must already be
 * assigned.
 */
using UnityEngine;

public class MMBGManager : MonoBehaviour {


	public static MMBGManager Instance;
	
	public Texture2D[] BGImages;
	
	public GameObject BackGroundCamera;
	
	public Renderer BGRenderer;
	
	Vector3[] _lightPos;
	Vector3 _targetPos1;
	Vector3 _targetPos2;
	
	bool _animate;
	float _wantedBlend;
	float _incFactor;
	
	int _pTexID;
	int _cTexID;
	int _nTexID;
	
	void Awake(){
		Instance = this;
	}
	
	void Start () {
		_lightPos=new Vector3[8];
		_lightPos[0]=new Vector3(3.5f,0,3);
		_lightPos[1]=new Vector3(-3.5f,0,3);
		_lightPos[2]=new Vector3(-3.5f,1.5f,3);
		_lightPos[3]=new Vector3(-3.5f,-1.5f,3);
		_lightPos[4]=new Vector3(3.5f,1.5f,3);
		_lightPos[5]=new Vector3(3.5f,-1.5f,3);
		_lightPos[6]=new Vector3(0,1.5f,3);
		_lightPos[7]=new Vector3(0,-1.5f,3);
		BGImages=new Texture2D[3];
		// Indices 0 to 2 are the only values SwitchBlendValue produces.
		BGImages[0]=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("GHUL 2") as Texture2D;
		BGImages[1]=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("GHUL 3") as Texture2D;
		BGImages[2]=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("GHUL 4") as Texture2D;
	
				BGRenderer.material.SetTexture("_MainTex",BGImages[0]);
		
	}
	
	void Update () {
		if(_animate){
			// Starting from 0 at enable, _Blend rises to about 2 over the first 2 s, then falls as
			// _incFactor flips.
			float blendFactor=BGRenderer.material.GetFloat("_Blend");
			blendFactor+=_incFactor*Time.deltaTime;
			BGRenderer.material.SetFloat("_Blend",blendFactor);
		}
	
	}
	
	void PickUpRandomPos(){
		_targetPos1=_lightPos[Random.Range(0,_lightPos.Length)];
		_targetPos2=_lightPos[Random.Range(0,_lightPos.Length)];
		while (_targetPos1 == _targetPos2 ) {
    	_targetPos2=_lightPos[Random.Range(0,_lightPos.Length)];
}
	}
	
	void SwitchBlendValue(){
		string blendParam=string.Empty;
		if(_wantedBlend==1f){
			blendParam="_Texture2";
			
			if(_cTexID==0 || _cTexID==2)
				_nTexID=1;
				else if(_cTexID==1){
					if(_pTexID==0)
						_nTexID=2;
					else if(_pTexID==2)
						_nTexID=0;
				}
			
			_pTexID=_cTexID;
			_cTexID=_nTexID;
			_wantedBlend=0f;
			_incFactor=1f;
		}
		else if(_wantedBlend==0f){
			blendParam="_MainTex";
			
			if(_cTexID==0 || _cTexID==2)
				_nTexID=1;
				else if(_cTexID==1){
					if(_pTexID==0)
						_nTexID=2;
					else if(_pTexID==2)
						_nTexID=0;
				}
			
			_pTexID=_cTexID;
			_cTexID=_nTexID;
			_wantedBlend=1f;
			_incFactor=-1f;
		}
		
		
		//Set your new texture
		BGRenderer.material.SetTexture(blendParam,BGImages[_nTexID]);
		//after some time change again the shader param
		Invoke("SwitchBlendValue",2f);
	}
	
	public void EnableMMBG(bool val){
		
		BackGroundCamera.SetActiveRecursively(val);
		if(val){
		// Current image 0 matches the _MainTex set in Start, the state SwitchBlendValue's first
		// call expects.
		_pTexID=1;
		_cTexID=0;
		_wantedBlend=1f;
		
		BGRenderer.material.SetFloat("_Blend",0);
		
		Invoke("SwitchBlendValue",0);
		
		} else {
				
			// Stops the 2 s chain; with _animate false, _Blend stays wherever it was left.
			CancelInvoke("SwitchBlendValue");
		}
		
		_animate=val;
	}
	
	public void EnableCamera(bool val){
		// Toggles only the Camera component and leaves the object active and the fade running.
		BackGroundCamera.camera.enabled=val;
	}
}
