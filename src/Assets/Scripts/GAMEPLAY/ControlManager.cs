/*
 * Builds the on-screen fire button and a row of 15 engine-pulse dots, and applies the chosen
 * movement control, tilt or joystick. Both stay in step with game pause. The pause handler touches
 * fire1Btn and the dot list, so Start and InitialaizeEnginePuls must have run before a pause event
 * arrives. The charge lives in ENGINE_PULSES. ChargeEnginePuls and ShowCurrentEnginePlus turn it
 * into visible dots, and UseEnginePuls drains it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ControlManager : MonoBehaviour
{
	public UIToolkit Gameplay_SheetManager;
	public static ControlManager Instance;

	private UIButton switchMissileBtn;

	private UIContinuousButton fire1Btn,
							   	fire2Btn,
							   	missileBtn;

	private List<UIButton> EnginePuls;

	public int SELECTED_CONTROL { get; set; }

	public UIButton _healthBarBorder;

	void Awake()
	{
		Instance = this;
	}

	// Use this for initialization
	void Start()
	{
		fire1Btn = UIContinuousButton.create(Gameplay_SheetManager,
		                                     UIDictionary.Instance._fireNStr,
		                                     UIDictionary.Instance._firePStr,
		                                     0,
		                                     0);
		fire1Btn.positionFromBottomRight(0.11f, 0.04f);
		fire1Btn.highlightedTouchOffsets = new UIEdgeOffsets(30);

		// Fires the main weapon while the button reports the touch as down.
		fire1Btn.onTouchIsDown += delegate(UIButton sender) {
			Player.Instance.MainWeaponFire();
		};
		DisplayControlUI(false);
		JoystickManager.Instance.SetupJoystick();
		TiltManager.Instance.SetupTilt();
		// Only records the saved choice; SetupSelectedControl activates it.
		SELECTED_CONTROL = PlayerPrefsManager.Instance.GetInt("Controller");
	}

	/// <summary>
	/// A throwaway dot is created only to measure its width. The start offset and spacing are
	/// fractions of the health-bar and dot widths, chosen by screen tier. Below 1024 in both
	/// dimensions, the defaults 0.00053 and 0.0030 apply. The dots run left to right on the health
	/// bar and start hidden.
	/// </summary>
	public void InitialaizeEnginePuls()
	{
		EnginePuls = new List<UIButton>();

		float x = _healthBarBorder.width * 0.00053f;

		UIButton btn = UIButton.create(Gameplay_SheetManager,
									   UIDictionary.Instance._engineDotStr,
									   UIDictionary.Instance._engineDotStr,
									   0,
									   0);
		float width = btn.width * 0.0030f;
		btn.destroy();
		if (Screen.width >= 1920 || Screen.height >= 1920)
		{
			x = _healthBarBorder.width * 0.00032f;
			width = btn.width * 0.00160f;
		}
		else if (Screen.width >= 1280 || Screen.height > 1280)
		{
			x = _healthBarBorder.width * 0.00042f;
			width = btn.width * 0.0025f;
		}
		else if (Screen.width >= 1024 || Screen.height >= 1024)
		{
			x = _healthBarBorder.width * 0.00053f;
			width = btn.width * 0.0033f;
		}
		
		for (int i = 0; i < 15; i ++)
		{
			UIButton enginePlus = UIButton.create(Gameplay_SheetManager,
			                                      UIDictionary.Instance._engineDotStr,
			                                      UIDictionary.Instance._engineDotStr,
			                                      0,
			                                      0);
			enginePlus.parentUIObject = _healthBarBorder;
			enginePlus.positionFromTopLeft(0.53f, x);
			enginePlus.highlightedTouchOffsets = new UIEdgeOffsets(30);
			enginePlus.disabled = true;
			EnginePuls.Add(enginePlus);

			x += width;
		}
		ShowEnginePlus(false);
	}

	void OnEnable()
	{
		GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
	}

	void OnDisable()
	{
		GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
	}

	/// <summary>
	/// Resuming redraws only the dots the current charge has earned.
	/// </summary>
	void HandleOnPauseGameChanged(bool val)
	{
		DisplayControlUI(!val);
		
		if(val)
		{
			ShowEnginePlus(!val);
		}
		else
		{
			ShowCurrentEnginePlus();
		}
		EnableController(!val);
	}

	/// <summary>
	/// Toggles between the two controls, saves the choice and returns its name. Any other stored
	/// value changes nothing and returns an empty string. It doesn't enable or disable either
	/// manager.
	/// </summary>
	public string SwitchController()
	{
		if (SELECTED_CONTROL == (int)Controller.Tilt)
		{
			SELECTED_CONTROL = (int)Controller.Joystick;
			PlayerPrefsManager.Instance.SetValue("Controller", (int)Controller.Joystick);
			GameplayManager.Instance.controlStr = "Joystick";
			return "Joystick";
		}
		else if (SELECTED_CONTROL == (int)Controller.Joystick)
		{
			SELECTED_CONTROL = (int)Controller.Tilt;
			PlayerPrefsManager.Instance.SetValue("Controller", (int)Controller.Tilt);
			GameplayManager.Instance.controlStr = "Tilt";
			return "Tilt";
		}
		return string.Empty;
	}

	public void SetupSelectedControl()
	{
		if (SELECTED_CONTROL == (int)Controller.Tilt)
		{
			TiltManager.Instance.enabled = true;
			TiltManager.Instance.ENABLED = true;
		}
		else if (SELECTED_CONTROL == (int)Controller.Joystick)
		{
			JoystickManager.Instance.enabled = true;
			JoystickManager.Instance.EnableJoystick(true);
			fire1Btn.positionFromBottomRight(0.11f, 0.04f);
		}
	}

	public void DisplayControlUI(bool val)
	{
		fire1Btn.hidden = !val;
		// In tilt mode the fire button stays hidden whatever val is.
		if(SELECTED_CONTROL == (int)Controller.Tilt)
		{
			fire1Btn.hidden = true;
		}
	}

	public void EnableController(bool val)
	{
		if (SELECTED_CONTROL == (int)Controller.Tilt)
		{
			TiltManager.Instance.EnableTilt(val);
		}
		else if (SELECTED_CONTROL == (int)Controller.Joystick)
		{
			JoystickManager.Instance.EnableJoystick(val);
		}
	}

	public float ENGINE_PULSES { get; set; }

	public void ChargeEnginePuls(float val)
	{
		// Dot i shows when i <= floor(total), capped at the last dot. A total of 2.5 shows dots 0
		// to 2, and 0.3 already shows dot 0. Dots are never hidden here.
		ENGINE_PULSES = ENGINE_PULSES + val;

		int p = Mathf.Min((int)ENGINE_PULSES, EnginePuls.Count - 1);

		for (int i = 0; i <= p; i ++)
		{
			EnginePuls[i].hidden = false;
		}
	}

	/// <summary>
	/// Coroutine: it zeroes the charge at once, then hides dots from last to first, one every 0.01
	/// seconds. Starting at 14 relies on the 15 dots built in InitialaizeEnginePuls.
	/// </summary>
	public IEnumerator UseEnginePuls()
	{
		ENGINE_PULSES = 0;
		for (int i = 14; i >= 0; i--)
		{
			EnginePuls[i].hidden = true;

			yield return new WaitForSeconds(0.01f);
		}
	}

	public void ShowEnginePlus(bool val)
	{
		foreach (UIButton enginePuls in EnginePuls) {
			enginePuls.hidden = !val;
		}
	}

	private void ShowCurrentEnginePlus()
	{
		int p = Mathf.Min((int)ENGINE_PULSES, EnginePuls.Count - 1);
		
		// The ENGINE_PULSES > 0 test keeps dot 0 hidden when nothing is charged.
		for (int i = 0; i <= p && ENGINE_PULSES > 0; i ++)
		{
			EnginePuls[i].hidden = false;
		}
	}
}
