/*
 * Builds a hidden on-screen joystick and, while enabled, passes its position to the player on
 * every physics step. SetupJoystick must run before EnableJoystick, which dereferences the
 * joystick.
 */
using UnityEngine;

public class JoystickManager : MonoBehaviour {
	
	public UIToolkit Gameplay_SheetManager;
	
	public static JoystickManager Instance;
	
	UIJoystick leftJoystick;
	
	public bool ENABLED {get; set;}	
	
	void Awake (){
		Instance=this;
	}
	
	public void SetupJoystick(){

			leftJoystick = UIJoystick.create (Gameplay_SheetManager, UIDictionary.Instance._joystickNStr, new Rect (0, Screen.height * .4f, Screen.width * .5f, Screen.width * .5f), Screen.width * .15f,
				-Screen.height * .4f);
			leftJoystick.deadZone = new Vector2 (.6f, .6f);
			leftJoystick.setJoystickHighlightedFilename (UIDictionary.Instance._joystickPStr);
			leftJoystick.hidden=true;		
	}
	
	void FixedUpdate () {
		if(!ENABLED)
			return;
		
		// The horizontal stick position drives movement, and a jump fires only when y reads
		// exactly 1.
		Player.Instance.UpdateMovement(leftJoystick.joystickPosition.x);		
		
		if(leftJoystick.joystickPosition.y==1)
		Player.Instance.Jump();
		
	}
	
	public void EnableJoystick(bool val){
		ENABLED=val;
		leftJoystick.hidden=!val;
	}
}
