/*
 * Draws one full-screen texture on every GUI pass, and the Display methods choose which texture it
 * is; a null texture draws nothing.
 */
using UnityEngine;

public class LogoManager : MonoBehaviour {
	
	

	
	public static LogoManager Instance;
	
	public Texture2D SYTERIOLogo; 
	public Texture2D DSLogo;
	
	public Texture2D SplashColor;  
	public Texture2D SplashBW;
	
	Texture2D _image;
	
	void Awake(){
		// The larger splash asset is loaded when either side exceeds 1100, for example on
		// 1136x640.
		if(Screen.width >1100 || Screen.height>1100)
		SplashColor=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("GHUL 1_iPhone5") as Texture2D;
		else
		SplashColor=GhulResourcesManager.Instance.ASSET_BUNDLE.Load("GHUL 1") as Texture2D;
		Instance=this;
		_image= SYTERIOLogo;
	}
	
	
	void OnGUI () {
		if(_image){
			
		GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height),_image);
		}

	}
	
	public void DisplaySYTERIOLogo(){
		_image=SYTERIOLogo;
	}
	
	public void DisplayDSLogo(){
		_image=DSLogo;
	}
	
	public void DisplaySplashColor(){
		_image=SplashColor;
	}
	
	public void DisplaySplashBW(){
		_image=SplashBW;
	}
	
}
