/*
 * Defines four trophies, builds their scrollable menu, and runs the share-for-reward flow.
 * Initialization loads each trophy's status from saved prefs and builds one row per trophy: an
 * icon, title, description and share button. It also creates the header, the Back button and the
 * sharing message. DisplayTrophiesUI shows or hides the whole menu and, when showing it, restyles
 * every row from its trophy's status. A trophy's Index is both its slot in the per-row arrays and
 * the offset in its save keys, so "trophie"+(1000+Index) names trophy 0 as trophie1000.
 * ShareTrophie remembers the trophy in _trophie. Then RewardLastSharedTrophie or
 * ResetLastSharedTrophie finishes the flow, and either one needs _trophie to still be set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class TrophiesManager : MonoBehaviour 
{
	public UIToolkit Menus_SheetManager;
	public UIToolkit Missions_SheetManager;
	public UIToolkit Empty_Frame_SheetManager;
	public UIToolkit TextSheetManager;
	
	public static TrophiesManager Instance;
	
	/// <summary>
	/// Holds only the Back button. The share buttons live in TrophiesShareBtnUI and are shown or
	/// hidden per trophy.
	/// </summary>
	List<UIButton> TrophiesUI;		
	UIButton[] TrophiesShareBtnUI;
	/// <summary>
	/// Holds the header and the Back label, which are shown and hidden together with the menu.
	/// </summary>
	List<UITextInstance> TrophiesTextUI;		
	/// <summary>
	/// Per-row arrays indexed by Trophie.Index, each sized to the four rows built in
	/// Initialization.
	/// </summary>
	UITextInstance[] TrophiesHiddenTxtSpacesUI;
	UITextInstance[] TrophiesTitleUI;				
	UITextInstance[] TrophiesDescriptionUI;
	UITextInstance[] TrophiesBtnTextUI;
	UITextInstance SharingTxt;
	
	UIScrollableVerticalLayout _trophiesScrollable;
	
	float 	_fontScale;
	Color	_color01;
	Color	_color02;
	
	/// <summary>
	/// Filled in Initialization. Each entry's Index must match its row slot, because the arrays and
	/// save keys are addressed by it.
	/// </summary>
	public List<Trophie> ListOfTrophies;
	
	void Awake() 
	{
		Instance = this;
	}
	
	/// <summary>
	/// Must run before DisplayTrophiesUI or ShareTrophie, because it creates every UI object they
	/// touch.
	/// </summary>
	public void Initialization()
	{
		ListOfTrophies = new List<Trophie>();
		
		Trophie trophie1000 = new Trophie();
		trophie1000.Index = 0;
		trophie1000.ID = "grp.GhulAch001";		
		trophie1000.Title = "First Soldier Down";
		trophie1000.PreDescription = "Defeat a soldier demon.";
		trophie1000.PostDescription = "Defeated a soldier demon.";
		trophie1000.ImageName = UIDictionary.Instance._iconSoldierRed;		
		trophie1000.Reward = 20;
		// Status is read from the saved key built the same way CompleteTrophie writes it. Here 0
		// means not yet earned and 1 means earned.
		trophie1000.Status = PlayerPrefsManager.Instance.GetInt("trophie1000Status");
		trophie1000.SubmitPercentage = 100;
		ListOfTrophies.Add(trophie1000);
		
		Trophie trophie1001 = new Trophie();
		trophie1001.Index = 1;		
		trophie1001.ID = "grp.GhulAch002";
		trophie1001.Title = "First Run";
		trophie1001.PreDescription = "Reach a distance of 5,000 m in a single run.";
		trophie1001.PostDescription = "Reached a distance of 5,000 m in a single run.";				
		trophie1001.ImageName = UIDictionary.Instance._iconJett;
		trophie1001.Reward = 40;
		trophie1001.Status = PlayerPrefsManager.Instance.GetInt("trophie1001Status");
		trophie1001.SubmitPercentage = 100;
		ListOfTrophies.Add(trophie1001);
		
		Trophie trophie1002 = new Trophie();
		trophie1002.Index = 2;		
		trophie1002.ID = "grp.GhulAch003";
		trophie1002.Title = "50 Celests";
		trophie1002.PreDescription = "Collect 50 Celests in a single run.";
		trophie1002.PostDescription = "Collected 50 Celests in a single run.";				
		trophie1002.ImageName = UIDictionary.Instance._iconCelests;
		trophie1002.Reward = 40;
		trophie1002.Status = PlayerPrefsManager.Instance.GetInt("trophie1002Status");
		trophie1002.SubmitPercentage = 100;
		ListOfTrophies.Add(trophie1002);
		
		Trophie trophie1003 = new Trophie();
		trophie1003.Index = 3;		
		trophie1003.ID = "grp.GhulAch004";	
		trophie1003.Title = "Social Cup";
		trophie1003.PreDescription = "Share your score 10 times on Facebook.";
		trophie1003.PostDescription = "Shared score 10 times on Facebook.";				
		trophie1003.ImageName = UIDictionary.Instance._iconJett;
		trophie1003.Reward = 50;
		trophie1003.Status = PlayerPrefsManager.Instance.GetInt("trophie1003Status");
		trophie1003.SubmitPercentage = 100;
		ListOfTrophies.Add(trophie1003);

		StartCoroutine("CheckSumbittedAchievements");
		
		// The font scale steps up with the larger screen side. For example, 1536x2048 gives 0.8,
		// 1920x1080 gives 0.6, 1280x720 gives 0.5 because 1280 is not above 1280, and 1024x768
		// keeps 0.4.
		_fontScale = 0.4f;
		
		if(Screen.width>=2048 || Screen.height>=2048)
		{
			_fontScale = 0.8f;
		}
		else if(Screen.width>1280 || Screen.height>1280)
		{
			_fontScale = 0.6f;
		}
		else if(Screen.width>1024 || Screen.height>1024)
		{
			_fontScale = 0.5f;
		}
		
		_color01 = GameplayManager.Instance.HexToRGB(0xC0EC38);
		_color02 = GameplayManager.Instance.HexToRGB(0x3F82A8);
	
		UIText myText = new UIText(TextSheetManager, "prototype", "prototype.png");
		
		// The sharing message is drawn at 1.5 times the base scale, so 0.6 at a scale of 0.4. It
		// stays hidden until a share starts.
		SharingTxt = myText.addTextInstance("Sharing...", 0, 0, _fontScale +(_fontScale*0.5f));	
		SharingTxt.positionFromCenter(0, 0);		
		SharingTxt.color = _color01;
		SharingTxt.hidden = true;		
		
		TrophiesUI = new List<UIButton>();
		TrophiesTextUI = new List<UITextInstance>();
		// Sizes every per-row array. The four row blocks below fill slots 0 to 3 through n.
		int num = 4;
		TrophiesShareBtnUI = new UIButton[num];
		TrophiesTitleUI = new UITextInstance[num];
		TrophiesDescriptionUI = new UITextInstance[num];
		TrophiesBtnTextUI = new UITextInstance[num];
		TrophiesHiddenTxtSpacesUI = new UITextInstance[num];
		
		UITextInstance trophiesTxt = myText.addTextInstance("Trophies", 0, 0, _fontScale*1.6f);			
		trophiesTxt.positionFromCenter(-0.4f, 0f);
		trophiesTxt.color = _color02;
		trophiesTxt.alignMode = UITextAlignMode.Center;			
		TrophiesTextUI.Add(trophiesTxt);
		
		_trophiesScrollable = new UIScrollableVerticalLayout(10);
		_trophiesScrollable.alignMode = UIAbstractContainer.UIContainerAlignMode.Left;
		_trophiesScrollable.position = new Vector3(Screen.width*0.2f, -Screen.height*0.15f, 0.0f);			
		// The list is half the screen tall and 70% as wide. DisplayTrophiesUI repositions it
		// whenever it is shown.
		_trophiesScrollable.setSize(Screen.width*0.7f, Screen.height/2.0f);
		
		#region Trophie#1
		// Each row block creates its icon sprite first and parents every text and button to it.
		// Adding only the sprite to the scrollable therefore moves the whole row.
		int n=0;
		UITouchableSprite sp0 = UIButton.create(Missions_SheetManager, trophie1000.ImageName, trophie1000.ImageName, 0, 0);		
		// Placeholder text that DisplayTrophiesUI always hides.
		UITextInstance trophieHiddenTxt0 = myText.addTextInstance("Demon Hunter!", 0, 0, _fontScale);
		trophieHiddenTxt0.parentUIObject = sp0;
		trophieHiddenTxt0.positionFromLeft(0, 1.5f);
		trophieHiddenTxt0.color = Color.black; 					
		TrophiesHiddenTxtSpacesUI[n] = trophieHiddenTxt0;
		
		UITextInstance trophieTitleTxt0 = myText.addTextInstance(trophie1000.Title, 0, 0, _fontScale);
		trophieTitleTxt0.parentUIObject = sp0;
		trophieTitleTxt0.positionFromLeft(0, 1.5f);
		TrophiesTitleUI[n] = trophieTitleTxt0;		
		
		UITextInstance trophieDescTxt0 = myText.addTextInstance(trophie1000.PreDescription, 0, 0, _fontScale);
		trophieDescTxt0.parentUIObject = sp0;
		trophieDescTxt0.positionFromLeft(0.5f, 1.5f);
		trophieDescTxt0.color = new Color(0.8f, 0.5f, 0f, 1f);
		// Descriptions use 70% of the base font scale, for example 0.28 at a base of 0.4.
		trophieDescTxt0.textScale = _fontScale - (_fontScale*0.3f);
		TrophiesDescriptionUI[n] = trophieDescTxt0;
		
		// The label starts empty. CheckTrophiesStatusbeforeDisplayUI fills it with the share or
		// reward text.
		UITextInstance trophieShareBtnTxt0 = myText.addTextInstance(string.Empty, 0, 0, _fontScale);		
		trophieShareBtnTxt0.parentUIObject = sp0;			
		trophieShareBtnTxt0.positionFromLeft(0, 7);
		trophieShareBtnTxt0.textScale = _fontScale;	
		TrophiesBtnTextUI[n] = trophieShareBtnTxt0;
		
		UIButton trophieShareBtn0 = UIButton.create( Menus_SheetManager,  UIDictionary.Instance._buttonBGStr, UIDictionary.Instance._buttonBGStr, 0, 0 );		
		trophieShareBtn0.localScale = new Vector3(16, 14, 1);
		trophieShareBtn0.parentUIObject = sp0;		
		trophieShareBtn0.positionFromLeft(0, 6);	
		trophieShareBtn0.client.name = "btn"+n;
		// Each handler captures its own trophy local and label, so every button shares only the
		// trophy of its own row.
		trophieShareBtn0.onTouchUpInside += delegate( UIButton sender ) 
		{
			Debug.Log(trophieShareBtn0.client.name);
			ShareTrophie(trophie1000);
			
		};
		// Touch down and touch up grow the label to 1.1 and return it to 1.0 as press feedback.
		trophieShareBtn0.onTouchDown += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchDownText(trophieShareBtnTxt0, 1.1f, _fontScale);			
		};
		trophieShareBtn0.onTouchUp += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchUpText(trophieShareBtnTxt0, 1.0f, _fontScale);
		};		
		TrophiesShareBtnUI[n] = trophieShareBtn0;
		
		_trophiesScrollable.addChild(sp0);
		#endregion
		
		#region Trophie#2
		n++;
		UITouchableSprite sp1 = UIButton.create(Missions_SheetManager, trophie1001.ImageName, trophie1001.ImageName, 0, 0);		
		UITextInstance trophieHiddenTxt1 = myText.addTextInstance("Demon Hunter!", 0, 0, _fontScale);
		trophieHiddenTxt1.parentUIObject = sp1;
		trophieHiddenTxt1.positionFromLeft(0, 1.5f);
		trophieHiddenTxt1.color = Color.black; 					
		TrophiesHiddenTxtSpacesUI[n] = trophieHiddenTxt1;
		
		UITextInstance trophieTitleTxt1 = myText.addTextInstance(trophie1001.Title, 0, 0, _fontScale);
		trophieTitleTxt1.parentUIObject = sp1;
		trophieTitleTxt1.positionFromLeft(0, 1.5f);
		TrophiesTitleUI[n] = trophieTitleTxt1;
		
		UITextInstance trophieDescTxt1 = myText.addTextInstance(trophie1001.PreDescription, 0, 0, _fontScale);
		trophieDescTxt1.parentUIObject = sp1;
		trophieDescTxt1.positionFromLeft(0.5f, 1.5f);
		trophieDescTxt1.color = new Color(0.8f, 0.5f, 0f, 1f);
		trophieDescTxt1.textScale = _fontScale - (_fontScale*0.3f);
		TrophiesDescriptionUI[n] = trophieDescTxt1;
		
		UITextInstance trophieShareBtnTxt1 = myText.addTextInstance(string.Empty, 0, 0, _fontScale);		
		trophieShareBtnTxt1.parentUIObject = sp1;
		trophieShareBtnTxt1.positionFromLeft(0, 7);
		trophieShareBtnTxt1.textScale = _fontScale;
		TrophiesBtnTextUI[n] = trophieShareBtnTxt1;
		
		UIButton trophieShareBtn1 = UIButton.create( Menus_SheetManager,  UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0 );		
		trophieShareBtn1.localScale = new Vector3(16, 14, 1);
		trophieShareBtn1.parentUIObject = sp1;		
		trophieShareBtn1.positionFromLeft(0, 6);
		trophieShareBtn1.client.name = "btn0"+n;
		trophieShareBtn1.onTouchUpInside += delegate( UIButton sender ) 
		{	
			Debug.Log(trophieShareBtn1.client.name);
			ShareTrophie(trophie1001);
		};
		trophieShareBtn1.onTouchDown += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchDownText(trophieShareBtnTxt1, 1.1f, _fontScale);			
		};
		trophieShareBtn1.onTouchUp += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchUpText(trophieShareBtnTxt1, 1.0f, _fontScale);
		};	
		TrophiesShareBtnUI[n] = trophieShareBtn1;		
		
		_trophiesScrollable.addChild(sp1);
		#endregion
		
		#region Trophie#3
		n++;
		UITouchableSprite sp2 = UIButton.create(Missions_SheetManager, trophie1002.ImageName, trophie1002.ImageName, 0, 0);		
		UITextInstance trophieHiddenTxt2 = myText.addTextInstance("Demon Hunter!", 0, 0, _fontScale);
		trophieHiddenTxt2.parentUIObject = sp2;
		trophieHiddenTxt2.positionFromLeft(0, 1.5f);
		trophieHiddenTxt2.color = Color.black; 					
		TrophiesHiddenTxtSpacesUI[n] = trophieHiddenTxt2;
		
		UITextInstance trophieTitleTxt2 = myText.addTextInstance(trophie1002.Title, 0, 0, _fontScale);
		trophieTitleTxt2.parentUIObject = sp2;
		trophieTitleTxt2.positionFromLeft(0, 1.5f);
		TrophiesTitleUI[n] = trophieTitleTxt2;
		
		UITextInstance trophieDescTxt2 = myText.addTextInstance(trophie1002.PreDescription, 0, 0, _fontScale);
		trophieDescTxt2.parentUIObject = sp2;
		trophieDescTxt2.positionFromLeft(0.5f, 1.5f);
		trophieDescTxt2.color = new Color(0.8f, 0.5f, 0f, 1f);
		trophieDescTxt2.textScale = _fontScale - (_fontScale*0.3f);
		TrophiesDescriptionUI[n] = trophieDescTxt2;
		
		UITextInstance trophieShareBtnTxt2 = myText.addTextInstance(string.Empty, 0, 0, _fontScale);		
		trophieShareBtnTxt2.parentUIObject = sp2;
		trophieShareBtnTxt2.positionFromLeft(0, 7);
		trophieShareBtnTxt2.textScale = _fontScale;
		TrophiesBtnTextUI[n] = trophieShareBtnTxt2;
		
		UIButton trophieShareBtn2 = UIButton.create( Menus_SheetManager,  UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0 );		
		trophieShareBtn2.localScale = new Vector3(16, 14, 1);
		trophieShareBtn2.parentUIObject = sp2;		
		trophieShareBtn2.positionFromLeft(0, 6);
		trophieShareBtn2.client.name = "btn0"+n;
		trophieShareBtn2.onTouchUpInside += delegate( UIButton sender ) 
		{	
			Debug.Log(trophieShareBtn2.client.name);
			ShareTrophie(trophie1002);
		};
		trophieShareBtn2.onTouchDown += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchDownText(trophieShareBtnTxt2, 1.1f, _fontScale);			
		};
		trophieShareBtn2.onTouchUp += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchUpText(trophieShareBtnTxt2, 1.0f, _fontScale);
		};	
		TrophiesShareBtnUI[n] = trophieShareBtn2;
		
		_trophiesScrollable.addChild(sp2);
		#endregion
		
		#region Trophie#4
		n++;
		UITouchableSprite sp3 = UIButton.create(Missions_SheetManager, trophie1003.ImageName, trophie1003.ImageName, 0, 0);		
		UITextInstance trophieHiddenTxt3 = myText.addTextInstance("Demon Hunter!", 0, 0, _fontScale);
		trophieHiddenTxt3.parentUIObject = sp3;
		trophieHiddenTxt3.positionFromLeft(0, 1.5f);
		trophieHiddenTxt3.color = Color.black; 					
		TrophiesHiddenTxtSpacesUI[n] = trophieHiddenTxt3;
		
		UITextInstance trophieTitleTxt3 = myText.addTextInstance(trophie1003.Title, 0, 0, _fontScale);
		trophieTitleTxt3.parentUIObject = sp3;
		trophieTitleTxt3.positionFromLeft(0, 1.5f);
		TrophiesTitleUI[n] = trophieTitleTxt3;
		
		UITextInstance trophieDescTxt3 = myText.addTextInstance(trophie1003.PreDescription, 0, 0, _fontScale);
		trophieDescTxt3.parentUIObject = sp3;
		trophieDescTxt3.positionFromLeft(0.5f, 1.5f);
		trophieDescTxt3.color = new Color(0.8f, 0.5f, 0f, 1f);
		trophieDescTxt3.textScale = _fontScale - (_fontScale*0.3f);
		TrophiesDescriptionUI[n] = trophieDescTxt3;
		
		UITextInstance trophieShareBtnTxt3 = myText.addTextInstance(string.Empty, 0, 0, _fontScale);		
		trophieShareBtnTxt3.parentUIObject = sp3;
		trophieShareBtnTxt3.positionFromLeft(0, 7);
		trophieShareBtnTxt3.textScale = _fontScale;
		TrophiesBtnTextUI[n] = trophieShareBtnTxt3;
		
		UIButton trophieShareBtn3 = UIButton.create( Menus_SheetManager,  UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0 );		
		trophieShareBtn3.localScale = new Vector3(16, 14, 1);
		trophieShareBtn3.parentUIObject = sp3;		
		trophieShareBtn3.positionFromLeft(0, 6);
		trophieShareBtn3.client.name = "btn0"+n;
		trophieShareBtn3.onTouchUpInside += delegate( UIButton sender ) 
		{	
			Debug.Log(trophieShareBtn3.client.name);
			ShareTrophie(trophie1003);
		};
		trophieShareBtn3.onTouchDown += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchDownText(trophieShareBtnTxt3, 1.1f, _fontScale);			
		};
		trophieShareBtn3.onTouchUp += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchUpText(trophieShareBtnTxt3, 1.0f, _fontScale);
		};	
		TrophiesShareBtnUI[n] = trophieShareBtn3;
		
		_trophiesScrollable.addChild(sp3);
		#endregion
		
		UITextInstance trophiesBackTxt = myText.addTextInstance("Back", 0, 0, _fontScale);			
		trophiesBackTxt.positionFromCenter(0.4f, 0.4f);
		TrophiesTextUI.Add(trophiesBackTxt);

		UIButton trophiesBackBtn=  UIButton.create( Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0 );		
		trophiesBackBtn.scale = new Vector3(0.7f, 0.9f, 1);
		trophiesBackBtn.positionFromCenter(0.4f, 0.4f);
		// Back resets the sub-state first, then swaps the trophies menu for the main menu.
		trophiesBackBtn.onTouchUpInside += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.SUB_GAME_STATE = GameplayManager.SubGameState.None;		
			GameplayManager.Instance.DisplayTrophiesUI(false);
			GameplayManager.Instance.DisplayMainMenuUI(true);
		};
		trophiesBackBtn.onTouchDown += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchDownText(trophiesBackTxt, 1.1f);			
		};
		trophiesBackBtn.onTouchUp += delegate( UIButton sender ) 
		{	
			GameplayManager.Instance.TouchUpText(trophiesBackTxt, 1.0f);
		};	
		TrophiesUI.Add(trophiesBackBtn);
	}
	
	/// <summary>
	/// Started by name from Initialization. It only waits one second and then ends.
	/// </summary>
	private IEnumerator CheckSumbittedAchievements()
	{		
		yield return new WaitForSeconds(1.0f);
	}
	
	#region DisplayTrophiesUI
	public void DisplayTrophiesUI(bool val)
	{
		// Hiding the scrollable alone is not enough, so the list is also moved off-screen when
		// closed and moved back on when opened.
		_trophiesScrollable.hidden = (val==true)?false:true;
		
		if(val == true)
		{
			// Rows are restyled before being shown, so status changes made since the last display
			// appear.
			CheckTrophiesStatusbeforeDisplayUI();
			_trophiesScrollable.position = new Vector3(Screen.width*0.1f, -Screen.height*0.2f, 0.0f);			
		}
		else
		{
			_trophiesScrollable.position = new Vector3(Screen.width, -Screen.height, 0.0f);
		}
		
		foreach(UIButton btn in TrophiesUI)
		{
			btn.hidden = (val==true)?false:true;
		}
		
		foreach(UITextInstance txt in TrophiesTextUI)
		{
			txt.hidden = (val==true)?false:true;
		}	
		foreach(UITextInstance title in TrophiesTitleUI)
		{
			title.hidden = (val==true)?false:true;
		}	
		// Placeholder texts stay hidden in both directions.
		foreach(UITextInstance txt in TrophiesHiddenTxtSpacesUI)
		{
			txt.hidden = true;
		}	
		// Descriptions, share buttons and their labels are hidden here only on close. On open,
		// CheckTrophiesStatusbeforeDisplayUI decides which share buttons to show.
		if(val == false)
		{
			foreach(UITextInstance desc in TrophiesDescriptionUI)
			{
				desc.hidden = true;
			}	
			foreach(UIButton btn in TrophiesShareBtnUI)
			{
				btn.hidden = true;
			}
			foreach(UITextInstance txt in TrophiesBtnTextUI)
			{
				txt.hidden = true;
			}
		}	
	}
	
	void CheckTrophiesStatusbeforeDisplayUI()
	{
		// Status 0 shows the goal text with no share button. Status 1 shows the achieved text, and
		// the saved shared flag then chooses between the rewarded look with the button hidden and
		// an active "Share +reward" button. Any other status value leaves the row as it was.
		foreach(Trophie trophie in ListOfTrophies)
		{
			if(trophie.Status == 0)
			{
				TrophiesTitleUI[trophie.Index].color = Color.white;
				TrophiesDescriptionUI[trophie.Index].text = trophie.PreDescription;
				TrophiesDescriptionUI[trophie.Index].color = _color01;
				TrophiesBtnTextUI[trophie.Index].hidden = true;
				TrophiesBtnTextUI[trophie.Index].color = Color.white;
				TrophiesBtnTextUI[trophie.Index].text = string.Empty;				
				TrophiesShareBtnUI[trophie.Index].hidden = true;	
				TrophiesShareBtnUI[trophie.Index].disabled = true;	
			}
			else if(trophie.Status == 1)
			{
				if(PlayerPrefsManager.Instance.GetInt("trophieShared"+(1000+trophie.Index)) == 1)
				{
					TrophiesTitleUI[trophie.Index].color = Color.cyan;
					TrophiesDescriptionUI[trophie.Index].text = trophie.PostDescription;
					TrophiesDescriptionUI[trophie.Index].color = Color.cyan;
					TrophiesBtnTextUI[trophie.Index].color = Color.grey;
					TrophiesBtnTextUI[trophie.Index].text = "Rewarded";
					TrophiesBtnTextUI[trophie.Index].hidden = true;
					TrophiesShareBtnUI[trophie.Index].hidden = true;	
					TrophiesShareBtnUI[trophie.Index].disabled = true;
				}
				else
				{
					TrophiesDescriptionUI[trophie.Index].text = trophie.PostDescription;
					// For example, a trophy with Reward 40 shows the label "Share +40".
					TrophiesBtnTextUI[trophie.Index].text = "Share +"+trophie.Reward;				
					TrophiesBtnTextUI[trophie.Index].hidden = false;
					TrophiesShareBtnUI[trophie.Index].hidden = false;	
					TrophiesShareBtnUI[trophie.Index].disabled = false;
				}		
			}							
		}		
	}
	#endregion
	
	#region Complete Trophie
	/// <summary>
	/// Updates both the in-memory status and the saved key, so the trophy stays earned after a
	/// restart. The UI changes only on the next DisplayTrophiesUI(true).
	/// </summary>
	public void CompleteTrophie(Trophie trophie)
	{
		trophie.Status = 1;
		PlayerPrefsManager.Instance.SetValue("trophie"+(1000+trophie.Index)+"Status", 1);
		
		Debug.Log("Submit : "+trophie.ID);
	}
	#endregion	
	
	Trophie _trophie;
	#region Share Trophie
	void ShareTrophie(Trophie trophie)
	{
		// The trophy's image name is appended to an image URL, and line breaks in the description
		// are replaced with spaces before posting.
		FacebookSNS.Instance().PostMessage(
				trophie.Title, 
				"https://itunes.apple.com/us/app/ghul/id703317588?ls=1&mt=8#", 
				"Download Ghul", 
				"https://games.example/apps/online-games/Ghul/Missions/"+trophie.ImageName, 
				trophie.PostDescription.Replace("\n", " "));
		
		// Remembered for RewardLastSharedTrophie or ResetLastSharedTrophie. The menu stays hidden
		// and the sharing message stays up until one of them runs.
		_trophie = trophie;
        DisplayTrophiesUI(false);
		
		SharingTxt.text = "Sharing Trophie\n\n    Please Wait...";
		SharingTxt.hidden = false;		
	}
	
	/// <summary>
	/// The shared flag is saved only when RewardMeeds returns true. Otherwise the row still offers
	/// its share button the next time it is shown.
	/// </summary>
	public void RewardLastSharedTrophie()
	{
		bool isRewarded = VirtualCurrencyManager.Instance.RewardMeeds(_trophie.Reward);		
		if(isRewarded == true)
		{
			PlayerPrefsManager.Instance.SetValue("trophieShared"+(1000+_trophie.Index), 1);
		}
		// Cleared so the same trophy cannot be rewarded twice from one share.
		_trophie = null;		
		
		SharingTxt.hidden = true;
		DisplayTrophiesUI(true);
	}
	
	public void ResetLastSharedTrophie()
	{		
		// Started by name. The failure message stays up for two seconds before the menu returns.
		StartCoroutine("ShowFaildSharingResult");			
	}
	
	private IEnumerator ShowFaildSharingResult()
	{	
		// The shared flag is set back to 0, so the share button is offered again.
		PlayerPrefsManager.Instance.SetValue("trophieShared"+(1000+_trophie.Index), 0);
		_trophie = null;
		
		SharingTxt.text = "Faild to Share Trophie...\nPlease Try Again later";
		yield return new WaitForSeconds(2.0f);
		
		SharingTxt.hidden = true;
		DisplayTrophiesUI(true);
	}
	#endregion
	
	/// <summary>
	/// Clears both the status and the shared flag for every trophy, in memory and in saved prefs.
	/// The rows show the change on the next DisplayTrophiesUI(true).
	/// </summary>
	public void ResetTrophies()
	{
		foreach(Trophie trophie in ListOfTrophies)
		{
			trophie.Status = 0;
			PlayerPrefsManager.Instance.SetValue("trophie"+(1000+trophie.Index)+"Status", 0);
			PlayerPrefsManager.Instance.SetValue("trophieShared"+(1000+trophie.Index), 0);
		}		
	}
}
