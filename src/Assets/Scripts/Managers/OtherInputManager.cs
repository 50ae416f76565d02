/*
 * Forwards new touches to a chosen GameObject after a delay, optionally with a flashing
 * notification near the bottom-left corner. EnableOtherInputAfter stores the receiver and method
 * name, then schedules EnableNow with Invoke. From then on, Update sends the message on every new
 * first touch. EnableOtherInput(false) clears the receiver, cancels any pending enable or flash,
 * and hides the text.
 */
using UnityEngine;

public class OtherInputManager : MonoBehaviour {
	
	public static OtherInputManager Instance;
	private GameObject _receiver;
	private string _callBackMethod;
	
	public UIToolkit TextSheetManager;
	private UITextInstance _notificationtxt;
	private Color _color02;
	
	/// <summary>
	/// Gates Update. It is set by EnableNow or EnableOtherInput.
	/// </summary>
	private bool ENABLED{get;set;}
	
	void Awake()
	{
		Instance = this;
	}
	
	void Start () 
	{
		// Same screen-size tiers as the other text, but larger: 1, 0.75, 0.6, with 0.5 as the
		// default.
		float textScale = 0.5f;
		if(Screen.width >= 2048 || Screen.height >= 2048)
		{
			textScale = 1f;
		}
		else if(Screen.width > 1280 || Screen.height > 1280)
		{
			textScale = 0.75f;
		}
		else if(Screen.width > 1024 || Screen.height > 1024)
		{
			textScale = 0.6f;
		}
		
		_color02 = GameplayManager.Instance.HexToRGB(0x3F82A8);
		
		UIText uiText = new UIText(TextSheetManager, "prototype", "prototype.png");
		_notificationtxt = uiText.addTextInstance(string.Empty, 0.0f, 0.0f, textScale);
		_notificationtxt.color = _color02;
		
		_notificationtxt.positionFromBottomLeft(0.05f, 0.05f);
	}
	
	void Update()
	{
		if(!ENABLED) return;
		
		if(Input.touchCount > 0)
		{			
			// Only the Began phase of touch 0 counts. A held finger fires once, but each new tap
			// fires again until input is disabled.
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				_receiver.SendMessage(_callBackMethod);
			}
		}
	}
	
	/// <summary>
	/// Passing true requires a receiver already stored by EnableOtherInputAfter, because Update
	/// calls SendMessage on _receiver.
	/// </summary>
	public void EnableOtherInput(bool val)
	{
		ENABLED = val;
				
		if(!val)
		{
			_receiver = null;
			_callBackMethod = string.Empty;
			
			// Cancels a pending EnableNow so that a delayed enable cannot switch input back on
			// after this call. It also stops the flash loop.
			CancelInvoke("EnableNow");
			CancelInvoke("flashText");	
			_notificationtxt.hidden = true;
		}		
	}
	
	public void EnableOtherInputAfter(GameObject sender, string callback, float val)
	{
		_receiver = sender;
		_callBackMethod = callback;
		
		Invoke("EnableNow", val);		
	}
	/// <summary>
	/// Also sets the notification text, keeps it hidden during the delay, and then starts flashing
	/// it at the moment input becomes active.
	/// </summary>
	public void EnableOtherInputAfter(GameObject sender, string callback, float val, string screenNotification)
	{
		_receiver = sender;
		_callBackMethod = callback;
		
		_notificationtxt.text = screenNotification;
		
		Invoke("EnableNow", val);		
		
		_notificationtxt.hidden = true;
		Invoke("flashText", val);	
	}
	
	private void EnableNow()
	{
		ENABLED = true;		
	}
	private void flashText()
	{
		// Toggles visibility and reschedules itself, so the text shows for 0.5 s and hides for 0.5
		// s until EnableOtherInput(false) cancels it.
		_notificationtxt.hidden = !_notificationtxt.hidden;
		Invoke("flashText", 0.5f);		
	}
	
}
