/*
 * Runs the credits screen. Start builds the scrolling credit text and a Back button, all hidden,
 * and EnableInfoCamera shows or hides them along with a background camera object, loading that
 * object from Resources when the field is empty. While it is shown, three self-repeating callbacks
 * drive it: PickUpRandomPos retargets two lights every 2 s, SwitchBlendValue swaps in the next
 * background image every 2 s, and ShowInfoText restarts the credit scroll every 51 s. Update eases
 * the lights and moves the shader's _Blend each frame, and disabling cancels every pending
 * callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfoCameraManger : MonoBehaviour {
	
		public UIToolkit Menus_SheetManager;
		public UIToolkit TextSheetManager;
		List<UITextInstance> InfoTextUI;
		List<UIButton> InfoUI;
		UITextInstance CreditText;
		

	public static InfoCameraManger Instance;
	
	public Texture2D[] BGImages;
	
	public GameObject BackGroundCamera;
	
	public Transform MovingLight1;
	
	public Transform MovingLight2;
	
	public Renderer BGRenderer;
	
	/// <summary>
	/// Eight fixed light targets, filled only at the end of Start; enabling before Start has run
	/// would leave PickUpRandomPos reading a null array.
	/// </summary>
	Vector3[] _lightPos;
	Vector3 _targetPos1;
	Vector3 _targetPos2;
	
	bool _animate;
	/// <summary>
	/// _wantedBlend only ever holds exactly 0 or 1, so SwitchBlendValue's float equality tests
	/// hold; _incFactor is the +1 or -1 per second that Update adds to _Blend.
	/// </summary>
	float _wantedBlend;
	float _incFactor;
	
	/// <summary>
	/// Previous, current and next index into BGImages, always 0 to 2.
	/// </summary>
	int _pTexID;
	int _cTexID;
	int _nTexID;
	
	void Awake(){
		Instance = this;
	}
	
	void Start () {
		// Text scale by screen size: 0.8 when either side is at least 2048, 0.6 above 1280, 0.5
		// above 1024, else 0.4. For example, 1920x1080 gives 0.6.
		float sfTTxt = .4f;
				if (Screen.width >= 2048 || Screen.height >= 2048)
				sfTTxt = .8f;
				else if (Screen.width > 1280 || Screen.height > 1280)
				sfTTxt = .6f;
				else if (Screen.width > 1024 || Screen.height > 1024)
				sfTTxt = .5f;
	
		UIText TTxtSheet = new UIText(TextSheetManager,"prototype","prototype.png");	

			InfoUI = new List<UIButton>();
			InfoTextUI = new List<UITextInstance>();



			CreditText = TTxtSheet.addTextInstance("", 0, 0, sfTTxt*1);
			 CreditText.positionFromCenter(2, 0);
			 InfoTextUI.Add(CreditText);
			 CreditText.text="Developed & Published by Mimemex\n\n";
			CreditText.text+="             www.mimemex.example\n\n\n\n";
			
			CreditText.text+="Published by DrabeTo Entertainment\n\n";
			CreditText.text+="            www.drabetoent.example\n\n\n\n";
	
			CreditText.text+="     DrabeTo Entertainment Team\n\n\n";
			
			
			CreditText.text+="                    Game Story by\n\n";
			CreditText.text+="              Adam Carter Hollis\n\n\n";
			
			CreditText.text+="             2D Game introduction by\n\n";
			CreditText.text+="              Ben Harlow Quinn\n\n\n";
			
			CreditText.text+="                Music, Sound effects\n\n";
			CreditText.text+="               and Jett Voice over by\n\n";
			CreditText.text+="              Adam Carter Hollis\n\n\n\n";
		
			CreditText.text+="                 Mimemex Team\n\n\n";
			
			CreditText.text+="                   Lead Developer:\n\n";
			CreditText.text+="               Sam Doyle Parker\n\n\n";
			
			CreditText.text+="                   2D UI Designer :\n\n";
			CreditText.text+="                    Tom Reeve\n\n\n";
			
			CreditText.text+="                   3D Designers :\n\n";
			CreditText.text+="                  Nick Shaw\n\n";
			CreditText.text+="              Paul Grant\n\n";
			
			UITextInstance optionsBackTxt = TTxtSheet.addTextInstance("Back", 0, 0, sfTTxt);
		 optionsBackTxt.positionFromCenter(.4f, .4f);
		  InfoTextUI.Add(optionsBackTxt);
	
	
			UIButton BackBtn = UIButton.create (Menus_SheetManager,UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
			BackBtn.scale=new Vector3(.7f,.9f,1); 
			BackBtn.positionFromCenter(.4f, .4f);
			BackBtn.onTouchUpInside += delegate(UIButton sender) {
		
				EnableInfoCamera (false);
				
				GameplayManager.Instance.DisplayMainMenuUI(true);
				GameplayManager.Instance.DisplayMainMenuUI(false);
				GameplayManager.Instance.DisplayOptionsUI(true);
				
							MainMenuCameraManager.Instance.EnableMainMenuCamera(true);
		};
		
		
			BackBtn.onTouchDown += delegate(UIButton sender) {
				GameplayManager.Instance.TouchDownText(optionsBackTxt,1.1f);
		};

			BackBtn.onTouchUp += delegate(UIButton sender) {
				GameplayManager.Instance.TouchUpText(optionsBackTxt,1);
		};	



			InfoUI.Add(BackBtn);
			DisplayInfoUI(false);
			_lightPos=new Vector3[8];
		_lightPos[0]=new Vector3(3.5f,0,3);
		_lightPos[1]=new Vector3(-3.5f,0,3);
		_lightPos[2]=new Vector3(-3.5f,1.5f,3);
		_lightPos[3]=new Vector3(-3.5f,-1.5f,3);
		_lightPos[4]=new Vector3(3.5f,1.5f,3);
		_lightPos[5]=new Vector3(3.5f,-1.5f,3);
		_lightPos[6]=new Vector3(0,1.5f,3);
		_lightPos[7]=new Vector3(0,-1.5f,3);

	}
	
	void DisplayInfoUI(bool val){
		foreach(UIButton i in InfoUI){
				i.hidden=!val;
		}
		foreach(UITextInstance j in InfoTextUI){
			j.hidden=!val;
		}
	}

	void Update () {
		// Slerp with t = 0.5 * deltaTime moves about 0.8% of the remaining gap per frame at 60
		// fps, about 63% in the 2 s before the next retarget. _Blend starts at 0 and climbs to
		// about 2, then falls back as the sign flips.
		if(_animate){
			MovingLight1.localPosition=Vector3.Slerp(MovingLight1.localPosition,_targetPos1,.5f*Time.deltaTime);
			MovingLight2.localPosition=Vector3.Slerp(MovingLight2.localPosition,_targetPos2,.5f*Time.deltaTime);
			float blendFactor=BGRenderer.material.GetFloat("_Blend");
			blendFactor+=_incFactor*Time.deltaTime;
			BGRenderer.material.SetFloat("_Blend",blendFactor);
		}
	}
	
	void PickUpRandomPos(){
		// Integer Random.Range excludes the upper bound, so indices run 0 to 7. The loop re-rolls
		// the second target until the two differ.
		_targetPos1=_lightPos[Random.Range(0,_lightPos.Length)];
		_targetPos2=_lightPos[Random.Range(0,_lightPos.Length)];
		while (_targetPos1 == _targetPos2 ) {
    	_targetPos2=_lightPos[Random.Range(0,_lightPos.Length)];
}
	}
	
	void SwitchBlendValue(){
		string blendParam=string.Empty;
		// Both branches advance the same ping-pong order, 0,1,2,1,0. From the enable state (p=1,
		// c=0): call 1 puts image 1 in _Texture2 with +1, call 2 puts image 2 in _MainTex with -1,
		// call 3 puts image 1 in _Texture2, and call 4 puts image 0 in _MainTex.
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
	
	public void EnableInfoCamera(bool val){
		
		// With no background object yet, enabling goes through LoadInfoScreen, which calls back
		// here with val true. On that path DisplayInfoUI(true) runs twice.
		if(BackGroundCamera){
			BackGroundCamera.SetActiveRecursively(val);
			if(val){
			_pTexID=1;
			_cTexID=0;
			_wantedBlend=1f;
			
			BGRenderer.material.SetFloat("_Blend",0);
			
			InvokeRepeating("PickUpRandomPos",0,2);
			
			Invoke("SwitchBlendValue",0);
			
			ShowInfoText();
			} else {
			// The argumentless CancelInvoke already stops every pending Invoke on this behaviour,
			// including all three self-rescheduling chains.
			CancelInvoke();
			CancelInvoke("PickUpRandomPos");
			CancelInvoke("SwitchBlendValue");
				CancelInvoke("ShowInfoText");
			}
			
			_animate=val;
		}
		else if(val){
			LoadInfoScreen();
		}
		
		DisplayInfoUI(val);
	}


	
	
		void ShowInfoText(){
		
		 // Each pass starts from the same spot and tweens up four screen heights over 60 s, for
		 // example 4320 units at 72 per second on a 1080-high screen. It is queued again after 51
		 // s until the screen is disabled.
		 CreditText.positionFromCenter(1.75f, 0);
		CreditText.positionFromTo(60, CreditText.position, new Vector3(CreditText.position.x, CreditText.position.y+Screen.height*4, CreditText.position.z), Easing.Linear.easeOut);
		Invoke("ShowInfoText",51);	
	}
	
	public void LoadInfoScreen(){
		// The three textures named 0, 1 and 2 match the indices SwitchBlendValue uses. The prefab
		// must contain MovingLight1, MovingLight2 and Plane, or FindChild returns null.
		GameObject obj=Resources.Load("_Menus/Info_Camera") as GameObject;
		BackGroundCamera=Instantiate(obj) as GameObject;
		BGImages=new Texture2D[3];
		for(int i=0;i<BGImages.Length;i++){
			BGImages[i]=Resources.Load("_Menus/InfoTexture/"+i) as Texture2D;
		}
		MovingLight1=BackGroundCamera.transform.FindChild("MovingLight1");
		MovingLight2=BackGroundCamera.transform.FindChild("MovingLight2");
		BGRenderer=BackGroundCamera.transform.FindChild("Plane").renderer;
		EnableInfoCamera(true);
	}
	
	public void DestoryInfoScreen(){
		// Destroy takes effect at the end of the frame; after that the field tests as null, so the
		// next EnableInfoCamera(true) reloads through LoadInfoScreen.
		if(BackGroundCamera)
		Destroy(BackGroundCamera);
	}
}
