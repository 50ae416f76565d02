using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

// The game's hub: the game's states, the pause event, the run's record, the menus' screens and the program's flow
// (logos, every manager's initialization, the main menu, a run, the revive screen). It must wake before the scripts
// that subscribe to onPauseGameChanged in their OnEnable.
public class GameplayManager : MonoBehaviour
{
	public static GameplayManager Instance;

	public enum MainGameState { MainMenu, RunGame, PauseGame, PauseGameAnim, ReviveGame, InitialHelp }
	public enum SubGameState { None, Missions, BuyMeeds, BuyCelests }

	public delegate void PauseGameChanged(bool paused);
	public event PauseGameChanged onPauseGameChanged;

	// Inspector
	public UIToolkit Menus_SheetManager;
	public UIToolkit Gameplay_SheetManager;
	public UIToolkit TextSheetManager;
	public float LogoSeconds = 1.5f;				// how long each logo shows at start

	public MainGameState MAIN_GAME_STATE { get; set; }
	public SubGameState SUB_GAME_STATE { get; set; }
	public string controlStr { get; set; }

	// Layout values read by others (percentages of the screen, as positionFrom... takes them)
	public float HEALTH_Y_OFFSET { get { return 0.05f; } }
	public float HEALTH_X_INCREMENT { get { return 0.012f; } }
	public float MEEDS_BTN_TOP_OFFSET { get { return -0.42f; } }
	public float CELESTS_BTN_TOP_OFFSET { get { return -0.3f; } }
	public float MESSAGE_UPPER_CO_X_OFFSET { get { return -0.3f; } }
	public float MESSAGE_UPPER_CO_Y_OFFSET { get { return -0.2f; } }
	public float MESSAGE_LOWER_CO_X_OFFSET { get { return 0.3f; } }
	public float MESSAGE_LOWER_CO_Y_OFFSET { get { return 0.2f; } }

	// The run's record
	public float RUN_DISTANCE { get; private set; }
	public int RUN_SCORE { get; private set; }
	public int RUN_HUNTED_DEMONS { get; private set; }
	public int RUN_OBSTACLES_HIT { get; private set; }

	const int SOLDIER_POINTS = 100;
	const int BRIGADIER_POINTS = 200;
	const int COMMANDER_POINTS = 300;
	const int GENERAL_POINTS = 500;
	const float TROPHY_DISTANCE = 5000f;
	const int TROPHY_CELESTS = 50;
	const float DEATH_TO_REVIVE_SECONDS = 1.5f;
	const float RESUME_AFTER_ANIMATION_SECONDS = 0.5f;

	int _collectedCelests;			// Celests collected in the run, not yet in the wallet
	int _runCelestsTotal;			// every Celest collected in the run (the trophy counts these)
	QuickOffer _preOrder;

	float _fontScale;
	Color _color01;
	Color _color02;

	// Screens
	List<UIButton> MainMenuUI, OptionsUI, PauseUI, ReviveUI, NotEnoughCelestsUI, NotEnoughMeedsUI, PauseBtnUI, CurrencyUI;
	List<UITextInstance> MainMenuTextUI, OptionsTextUI, PauseTextUI, ReviveTextUI, NotEnoughCelestsTextUI, NotEnoughMeedsTextUI, PauseBtnTextUI, CurrencyTextUI, HUDTextUI;

	UITextInstance _meedsValueTxt, _celestsValueTxt;
	UITextInstance _soundTxt, _musicTxt, _voiceTxt, _controllerTxt;
	UITextInstance _reviveDistanceTxt, _reviveScoreTxt;
	UITextInstance _hudDistanceTxt, _hudScoreTxt, _hudDemonsTxt;
	UIButton _darkUIBackLayer;
	bool _isHUDShown;

	#region Awake, Start

	void Awake()
	{
		Instance = this;

		MAIN_GAME_STATE = MainGameState.MainMenu;
		SUB_GAME_STATE = SubGameState.None;
		controlStr = "Tilt";

		// The thresholds look at the larger side. 1920x1080 gives 0.6 and 2048 exactly gives 0.8,
		// but 1024x768 stays at 0.4 because the middle steps need strictly more.
		_fontScale = 0.4f;
		if(Screen.width >= 2048 || Screen.height >= 2048)
		{
			_fontScale = 0.8f;
		}
		else if(Screen.width > 1280 || Screen.height > 1280)
		{
			_fontScale = 0.6f;
		}
		else if(Screen.width > 1024 || Screen.height > 1024)
		{
			_fontScale = 0.5f;
		}

		_color01 = HexToRGB(0xC0EC38);
		_color02 = HexToRGB(0x3F82A8);
	}

	void Start()
	{
		StartCoroutine(ShowLogosAndInitialize());
	}

	// The logos in the order of LogoManager's Display methods, then every manager's initialization and the main menu.
	IEnumerator ShowLogosAndInitialize()
	{
		// Four logos at LogoSeconds each: 6 s at the default of 1.5 before initialization.
		LogoManager.Instance.DisplaySYTERIOLogo();
		yield return new WaitForSeconds(LogoSeconds);
		LogoManager.Instance.DisplayDSLogo();
		yield return new WaitForSeconds(LogoSeconds);
		LogoManager.Instance.DisplaySplashColor();
		yield return new WaitForSeconds(LogoSeconds);
		LogoManager.Instance.DisplaySplashBW();
		yield return new WaitForSeconds(LogoSeconds);
		LogoManager.Instance.gameObject.SetActive(false);

		InitializeGame();
		ShowMainMenu();
	}

	// Every manager's initialization, in an order where each finds ready what it needs.
	void InitializeGame()
	{
		InitializeSoundSettings();

		// Menus: the wallets first (GameplayManager shows their values), then the trophies, the shop, more games
		VirtualCurrencyManager.Instance.Initialization();
		TrophiesManager.Instance.Initialization();
		TrophiesManager.Instance.DisplayTrophiesUI(false);		// it builds them shown
		ShopManager.Instance.Initialization();
		MoreGamesManager.Instance.Initialization();

		// GameplayManager's screens: after the other menus' sprites, so that its buttons lie above them
		BuildScreens();

		MainMenuCameraManager.Instance.Initialization();

		// Cameras: CameraManager's outside scene brings the CityManager
		CameraManager.Instance.LoadTextures();
		AnimationCameraManager.Instance.LoadTextures();
		CityManager.Instance.Initialization();

		// The track: what goes on the pieces, then the pieces
		DecorationManager.Instance.Initialization();
		ObstacleManager.Instance.Initialization();
		CoinManager.Instance.Initialization();
		PowerUpManager.Instance.Initialization();
		DemonManager.Instance.Initialization();
		DoorManager.Instance.Initialization();
		SinglePieceManager.Instance.Initialization();
		DoublePieceManager.Instance.Initialization();
		BuidlingPieceManager.Instance.Initialization();

		// The player looks up the main camera: the game camera must be the enabled one. It waits, put away, for Play.
		AnimationCameraManager.Instance.EnableCamera(false);
		CameraManager.Instance.EnableCamera(true);
		Player.Instance.InitializePlayer();
		Player.Instance.DisablePlayer();

		// Read after ControlManager's initialization, so the Options label matches the stored
		// choice.
		controlStr = ControlManager.Instance.SELECTED_CONTROL == (int)Controller.Joystick ? "Joystick" : "Tilt";
	}

	// Sound, music and voice are on until the player turns them off.
	void InitializeSoundSettings()
	{
		// A default is written only when the key is missing, so the player's choice survives
		// restarts.
		if(!PlayerPrefs.HasKey("EnableAudio"))
		{
			PlayerPrefsManager.Instance.SetValue("EnableAudio", 1);
		}
		if(!PlayerPrefs.HasKey("EnableBGM"))
		{
			PlayerPrefsManager.Instance.SetValue("EnableBGM", 1);
		}
		if(!PlayerPrefs.HasKey("EnableVoiceOver"))
		{
			PlayerPrefsManager.Instance.SetValue("EnableVoiceOver", 1);
		}

		// Called here for their side effect of reading the stored settings; the returned values
		// are not used.
		SFXBGMManager.Instance.GetEnableAudioStatus();
		SFXBGMManager.Instance.GetEnableBGMStatus();
		SFXBGMManager.Instance.GetEnableVoiceOverStatus();
	}

	#endregion

	#region Program Flow

	void ShowMainMenu()
	{
		MAIN_GAME_STATE = MainGameState.MainMenu;
		SUB_GAME_STATE = SubGameState.None;

		CameraManager.Instance.EnableCamera(false);
		AnimationCameraManager.Instance.EnableCamera(false);
		MainMenuCameraManager.Instance.EnableMainMenuCamera(true);
		MMBGManager.Instance.EnableMMBG(true);

		SFXBGMManager.Instance.PlayGameplayBGM(false);
		SFXBGMManager.Instance.PlayMainMenuBGM(true);

		DisplayMainMenuUI(true);
	}

	// A new run: in the same theme on Revive, in a new one on Play.
	void StartRun(bool sameTheme)
	{
		// The death and resume coroutines are stopped by name before the run restarts.
		StopCoroutine("PlayerIsDead");
		StopCoroutine("ResumeAfterAnimation");

		MainMenuCameraManager.Instance.EnableMainMenuCamera(false);
		MMBGManager.Instance.EnableMMBG(false);

		ResetManagers();
		ResetRunRecord();
		_preOrder = null;

		StageManager.Instance.CURRENT_CATEGORY = StageManager.StageCategories.Single;
		SinglePieceManager.Instance.StartupPieces(sameTheme);

		AnimationCameraManager.Instance.EnableCamera(false);
		CameraManager.Instance.EnableCamera(true);

		// Before ResetPlayer: the first run's tutorial sets InitialHelp from there.
		MAIN_GAME_STATE = MainGameState.RunGame;
		SUB_GAME_STATE = SubGameState.None;
		Player.Instance.ResetPlayer();

		ControlManager.Instance.SetupSelectedControl();
		ControlManager.Instance.DisplayControlUI(true);
		ControlManager.Instance.EnableController(true);

		SFXBGMManager.Instance.PlayMainMenuBGM(false);
		SFXBGMManager.Instance.PlayGameplayBGM(true);

		DisplayHUD(true);
	}

	// Main Menu from the pause or the revive screen: the run ends.
	void EndRun()
	{
		StopCoroutine("PlayerIsDead");
		StopCoroutine("ResumeAfterAnimation");

		// Read before the state changes. Only PauseGame raises the resume event here; a run
		// stopped for an animation does not.
		bool wasPaused = MAIN_GAME_STATE == MainGameState.PauseGame;
		MAIN_GAME_STATE = MainGameState.MainMenu;
		if(wasPaused)
		{
			// The paused scripts take their running state back before they are put away.
			RaisePauseGameChanged(false);
		}

		DisplayHUD(false);
		DisplayDarkUIBackLayer(false);
		Player.Instance.DisablePlayer();

		// The run's Celests go to the wallet before the reset and are zeroed, so they are never
		// paid twice. After PlayerIsDead has paid them, this sees 0.
		if(_collectedCelests > 0)
		{
			VirtualCurrencyManager.Instance.RewardCelests(_collectedCelests);
			_collectedCelests = 0;
		}
		_preOrder = null;

		ResetManagers();
		ShowMainMenu();
	}

	void ResetManagers()
	{
		// The pieces first: freeing them hands their demons, obstacles, coins and power-ups back
		SinglePieceManager.Instance.ResetToDefault();
		DoublePieceManager.Instance.ResetToDefault();
		BuidlingPieceManager.Instance.ResetToDefault();
		DoorManager.Instance.ResetToDefault();
		CityManager.Instance.ResetToDefault();
		DemonManager.Instance.ResetToDefault();
		ObstacleManager.Instance.ResetToDefault();
		CoinManager.Instance.ResetToDefault();
		PowerUpManager.Instance.ResetToDefault();
		ShopManager.Instance.ResetToDefualt();
		SFXBGMManager.Instance.ResetToDefault();
		CameraManager.Instance.ResetDefaultConfiguration();
	}

	void ResetRunRecord()
	{
		RUN_DISTANCE = 0f;
		RUN_SCORE = 0;
		RUN_HUNTED_DEMONS = 0;
		RUN_OBSTACLES_HIT = 0;
		_collectedCelests = 0;
		_runCelestsTotal = 0;
		UpdateHUD();
	}

	#endregion

	#region Pause

	void RaisePauseGameChanged(bool paused)
	{
		if(onPauseGameChanged != null)
		{
			onPauseGameChanged(paused);
		}
	}

	public void PauseGame(bool val)
	{
		if(val)
		{
			// The pause event fires only on the change into PauseGame. Reopening the pause screen
			// from Missions or the offers therefore never raises it twice.
			bool wasPaused = MAIN_GAME_STATE == MainGameState.PauseGame;
			MAIN_GAME_STATE = MainGameState.PauseGame;
			SetPauseButton(false);
			if(!wasPaused)
			{
				RaisePauseGameChanged(true);
			}
			DisplayPauseUI(true);
		}
		else
		{
			// Unpausing always raises the event, then tries any pre-order once the state is
			// RunGame again.
			DisplayPauseUI(false);
			MAIN_GAME_STATE = MainGameState.RunGame;
			SUB_GAME_STATE = SubGameState.None;
			RaisePauseGameChanged(false);
			SetPauseButton(true);
			PayPreOrder();
		}
	}

	// The General's entrance and the first run's tutorial: everything stops, no screen.
	public void PauseToPlayAnimation(bool val)
	{
		// The main state is left alone; only the pause button and the subscribers follow val.
		SetPauseButton(!val);
		RaisePauseGameChanged(val);
	}

	// After the General's entrance: the run goes on.
	IEnumerator ResumeAfterAnimation()
	{
		yield return new WaitForSeconds(RESUME_AFTER_ANIMATION_SECONDS);

		// The run may have ended or the player died during the wait. Resuming then would push the
		// state back to RunGame over the menu or revive screen.
		if(MAIN_GAME_STATE == MainGameState.MainMenu || MAIN_GAME_STATE == MainGameState.ReviveGame)
		{
			yield break;
		}
		MAIN_GAME_STATE = MainGameState.RunGame;
		PauseToPlayAnimation(false);
	}

	// After the player's death: the run's Celests go to the wallet and the revive screen shows.
	IEnumerator PlayerIsDead()
	{
		SetPauseButton(false);

		yield return new WaitForSeconds(DEATH_TO_REVIVE_SECONDS);

		if(_collectedCelests > 0)
		{
			VirtualCurrencyManager.Instance.RewardCelests(_collectedCelests);
			_collectedCelests = 0;
		}
		_preOrder = null;

		MAIN_GAME_STATE = MainGameState.ReviveGame;
		SUB_GAME_STATE = SubGameState.None;
		DisplayHUD(false);
		DisplayReviveUI(true);
	}

	#endregion

	#region Quick Offer Pre-Order

	// A quick offer the player could not pay: paid and given when the player goes back to the run with enough Celests.
	public void PreOrder(QuickOffer offer)
	{
		_preOrder = offer;
	}

	void PayPreOrder()
	{
		if(_preOrder == null)
		{
			return;
		}
		// Cleared before paying, so a pre-order gets exactly one try. If the Celests are short, it
		// is dropped, not kept for later.
		QuickOffer offer = _preOrder;
		_preOrder = null;

		if(VirtualCurrencyManager.Instance.SpendCelests(offer.Price))
		{
			// SendMessage calls the method of that name on the Player's GameObject.
			Player.Instance.SendMessage(offer.MethodName);
		}
	}

	#endregion

	#region The Run's Record

	public void ReportDistanceProgress(float distance)
	{
		RUN_DISTANCE += distance;
		UpdateHUD();

		// This is called on every report past the mark, but CompleteTrophie acts only while the
		// trophy is still at Status 0.
		if(RUN_DISTANCE >= TROPHY_DISTANCE)
		{
			CompleteTrophie(1);
		}
	}

	public void ReportHittingObstacle(int val)
	{
		RUN_OBSTACLES_HIT += val;
	}

	public void ReportDestroyedObstacle(int score)
	{
		RUN_SCORE += score;
		UpdateHUD();
	}

	public void ReportHuntedSoldier(int id)
	{
		HuntedDemon(SOLDIER_POINTS);
		CompleteTrophie(0);
	}

	public void ReportHuntedBrigadier(int id)
	{
		HuntedDemon(BRIGADIER_POINTS);
	}

	public void ReportHuntedCommander(int id)
	{
		HuntedDemon(COMMANDER_POINTS);
	}

	public void ReportHuntedGeneral(int id)
	{
		HuntedDemon(GENERAL_POINTS);
	}

	void HuntedDemon(int points)
	{
		RUN_HUNTED_DEMONS++;
		RUN_SCORE += points;
		UpdateHUD();
	}

	public int GetCollectedCelests()
	{
		return _collectedCelests;
	}

	// Sets the Celests collected in the run: 0 clears them, the current value keeps them, one more adds one.
	public void ResetCollectedCelests(int val)
	{
		// Negative values clamp to 0. Only increases add to the run's total. For example, going
		// from 3 to 5 adds 2, while going to 0 clears the count and leaves the total unchanged.
		if(val < 0)
		{
			val = 0;
		}
		if(val > _collectedCelests)
		{
			_runCelestsTotal += val - _collectedCelests;
		}
		_collectedCelests = val;

		if(_runCelestsTotal >= TROPHY_CELESTS)
		{
			CompleteTrophie(2);
		}
	}

	// Completes, once, the trophy of TrophiesManager at this index.
	void CompleteTrophie(int index)
	{
		// The index is the position in TrophiesManager's list: 0 here is the Soldier trophy, 1 the
		// distance one, 2 the Celests one. The Status check makes repeated calls harmless once a
		// trophy is done.
		Trophie trophie = TrophiesManager.Instance.ListOfTrophies[index];
		if(trophie.Status == 0)
		{
			TrophiesManager.Instance.CompleteTrophie(trophie);
		}
	}

	public void UpdateMeedAndCelestValue()
	{
		// The wallets initialize before BuildScreens, so this can be called before the texts
		// exist.
		if(_meedsValueTxt == null)
		{
			return;
		}
		_meedsValueTxt.text = AddComma(VirtualCurrencyManager.Instance.MEEDS_VALUE);
		_celestsValueTxt.text = AddComma(VirtualCurrencyManager.Instance.CELESTS_VALUE);
	}

	/// <summary>
	/// No null check: callable only after BuildScreens.
	/// </summary>
	void UpdateHUD()
	{
		_hudDistanceTxt.text = AddComma((int)RUN_DISTANCE) + " m";
		_hudScoreTxt.text = "Score " + AddComma(RUN_SCORE);
		_hudDemonsTxt.text = "Demons " + AddComma(RUN_HUNTED_DEMONS);
	}

	#endregion

	#region Helpers

	public Color HexToRGB(int hex)
	{
		// The int is read as 0xRRGGBB: 0xFF8000 gives (1, 0.502, 0). Any bits above 24 are
		// ignored.
		float r = ((hex >> 16) & 0xFF) / 255f;
		float g = ((hex >> 8) & 0xFF) / 255f;
		float b = (hex & 0xFF) / 255f;
		return new Color(r, g, b, 1f);
	}

	public string AddComma(int val)
	{
		// Invariant grouping, whatever the device's culture: 1234567 gives "1,234,567", 0 gives
		// "0".
		return val.ToString("#,0", CultureInfo.InvariantCulture);
	}

	// A button's label while the finger is on it...
	public void TouchDownText(UITextInstance text, float scale)
	{
		TouchDownText(text, scale, _fontScale);
	}

	public void TouchDownText(UITextInstance text, float scale, float fontScale)
	{
		text.color = _color01;
		text.textScale = fontScale * scale;
	}

	// ...and once it lifts.
	public void TouchUpText(UITextInstance text, float scale)
	{
		TouchUpText(text, scale, _fontScale);
	}

	public void TouchUpText(UITextInstance text, float scale, float fontScale)
	{
		text.color = Color.white;
		text.textScale = fontScale * scale;
	}

	static void SetHidden(List<UIButton> buttons, List<UITextInstance> texts, bool hidden)
	{
		foreach(UIButton btn in buttons)
		{
			btn.hidden = hidden;
		}
		foreach(UITextInstance txt in texts)
		{
			txt.hidden = hidden;
		}
	}

	UITextInstance AddTitle(UIText text, List<UITextInstance> texts, string title, float top)
	{
		// Titles draw at 1.6 times the text scale.
		UITextInstance titleTxt = text.addTextInstance(title, 0f, 0f, _fontScale * 1.6f);
		titleTxt.alignMode = UITextAlignMode.Center;
		titleTxt.positionFromCenter(top, 0f);
		titleTxt.color = _color02;
		texts.Add(titleTxt);
		return titleTxt;
	}

	UITextInstance AddText(UIText text, List<UITextInstance> texts, string str, float top)
	{
		UITextInstance txt = text.addTextInstance(str, 0f, 0f, _fontScale);
		txt.alignMode = UITextAlignMode.Center;
		txt.positionFromCenter(top, 0f);
		texts.Add(txt);
		return txt;
	}

	static readonly Vector3 MENU_BUTTON_SCALE = new Vector3(2f, 0.7f, 1f);
	static readonly Vector3 BACK_BUTTON_SCALE = new Vector3(0.7f, 0.9f, 1f);

	// A menu button: the button background with its label on it; gives the label.
	UITextInstance AddButton(UIText text, List<UIButton> buttons, List<UITextInstance> texts, string label, float top, float left, System.Action onClick)
	{
		return AddButton(text, buttons, texts, label, top, left, MENU_BUTTON_SCALE, onClick);
	}

	UITextInstance AddButton(UIText text, List<UIButton> buttons, List<UITextInstance> texts, string label, float top, float left, Vector3 scale, System.Action onClick)
	{
		UIButton btn = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		btn.scale = scale;
		btn.positionFromCenter(top, left);
		btn.highlightedTouchOffsets = new UIEdgeOffsets(10);
		buttons.Add(btn);

		UITextInstance labelTxt = text.addTextInstance(label, 0f, 0f, _fontScale);
		labelTxt.alignMode = UITextAlignMode.Center;
		labelTxt.positionFromCenter(top, left);
		texts.Add(labelTxt);

		// Each handler closes over its own label and action, so the buttons never share state.
		btn.onTouchUpInside += (UIButton sender) =>
		{
			onClick();
		};
		btn.onTouchDown += (UIButton sender) =>
		{
			TouchDownText(labelTxt, 1.1f);
		};
		btn.onTouchUp += (UIButton sender) =>
		{
			TouchUpText(labelTxt, 1f);
		};
		return labelTxt;
	}

	// Back, where the other managers put theirs.
	UITextInstance AddBackButton(UIText text, List<UIButton> buttons, List<UITextInstance> texts, System.Action onClick)
	{
		return AddButton(text, buttons, texts, "Back", 0.4f, 0.4f, BACK_BUTTON_SCALE, onClick);
	}

	#endregion

	#region Screens

	void BuildScreens()
	{
		UIText text = new UIText(TextSheetManager, "prototype", "prototype.png");

		// MEEDS AND CELESTS (main menu, missions, pause): the values as buttons opening the offers
		CurrencyUI = new List<UIButton>();
		CurrencyTextUI = new List<UITextInstance>();

		UIButton meedsBtn = UIButton.create(Menus_SheetManager, UIDictionary.Instance._meedsBtnNormal, UIDictionary.Instance._meedsBtnPressed, 0, 0);
		meedsBtn.positionFromCenter(MEEDS_BTN_TOP_OFFSET, 0.37f);
		meedsBtn.onTouchUpInside += (UIButton sender) =>
		{
			HideScreenForOffers();
			DisplayMeedOffersUI(true);
		};
		CurrencyUI.Add(meedsBtn);

		_meedsValueTxt = text.addTextInstance("0", 0f, 0f, _fontScale * 0.9f);
		_meedsValueTxt.positionFromCenter(MEEDS_BTN_TOP_OFFSET, 0.4f);
		CurrencyTextUI.Add(_meedsValueTxt);

		UIButton celestsBtn = UIButton.create(Menus_SheetManager, UIDictionary.Instance._celestsBtnNormal, UIDictionary.Instance._celestsBtnPressed, 0, 0);
		celestsBtn.positionFromCenter(CELESTS_BTN_TOP_OFFSET, 0.37f);
		celestsBtn.onTouchUpInside += (UIButton sender) =>
		{
			HideScreenForOffers();
			DisplayCelestOffersUI(true);
		};
		CurrencyUI.Add(celestsBtn);

		_celestsValueTxt = text.addTextInstance("0", 0f, 0f, _fontScale * 0.9f);
		_celestsValueTxt.positionFromCenter(CELESTS_BTN_TOP_OFFSET, 0.4f);
		CurrencyTextUI.Add(_celestsValueTxt);

		// Every screen is built hidden; the Display methods show them.
		SetHidden(CurrencyUI, CurrencyTextUI, true);

		// MAIN MENU
		MainMenuUI = new List<UIButton>();
		MainMenuTextUI = new List<UITextInstance>();
		AddTitle(text, MainMenuTextUI, "Ghul", -0.3f);
		AddButton(text, MainMenuUI, MainMenuTextUI, "Play", -0.15f, 0f, () =>
		{
			DisplayMainMenuUI(false);
			StartRun(false);
		});
		AddButton(text, MainMenuUI, MainMenuTextUI, "Missions", -0.05f, 0f, () =>
		{
			DisplayMainMenuUI(false);
			DisplayMissionsUI(true);
		});
		AddButton(text, MainMenuUI, MainMenuTextUI, "Options", 0.05f, 0f, () =>
		{
			DisplayMainMenuUI(false);
			DisplayOptionsUI(true);
		});
		SetHidden(MainMenuUI, MainMenuTextUI, true);

		// MISSIONS: TrophiesManager's trophies (its own Back returns to the main menu) and the Meeds and Celests
		// buttons above: nothing of its own.

		// OPTIONS
		OptionsUI = new List<UIButton>();
		OptionsTextUI = new List<UITextInstance>();
		AddTitle(text, OptionsTextUI, "Options", -0.35f);
		_soundTxt = AddButton(text, OptionsUI, OptionsTextUI, "Sound: On", -0.22f, 0f, () =>
		{
			_soundTxt.text = "Sound: " + SFXBGMManager.Instance.SwitchEnableAudio();
		});
		_musicTxt = AddButton(text, OptionsUI, OptionsTextUI, "Music: On", -0.12f, 0f, () =>
		{
			_musicTxt.text = "Music: " + SFXBGMManager.Instance.SwitchEnableBGM();
		});
		_voiceTxt = AddButton(text, OptionsUI, OptionsTextUI, "Voice: On", -0.02f, 0f, () =>
		{
			_voiceTxt.text = "Voice: " + SFXBGMManager.Instance.SwitchEnableVoiceOver();
		});
		_controllerTxt = AddButton(text, OptionsUI, OptionsTextUI, "Controller: Tilt", 0.08f, 0f, () =>
		{
			ControlManager.Instance.SwitchController();
			_controllerTxt.text = "Controller: " + controlStr;
		});
		AddButton(text, OptionsUI, OptionsTextUI, "Info", 0.18f, 0f, () =>
		{
			// InfoCameraManger's Back returns here and turns the menu camera back on
			DisplayOptionsUI(false);
			MainMenuCameraManager.Instance.EnableMainMenuCamera(false);
			InfoCameraManger.Instance.EnableInfoCamera(true);
		});
		AddBackButton(text, OptionsUI, OptionsTextUI, () =>
		{
			DisplayOptionsUI(false);
			DisplayMainMenuUI(true);
		});
		SetHidden(OptionsUI, OptionsTextUI, true);

		// PAUSE
		PauseUI = new List<UIButton>();
		PauseTextUI = new List<UITextInstance>();
		AddTitle(text, PauseTextUI, "Paused", -0.3f);
		AddButton(text, PauseUI, PauseTextUI, "Resume", -0.15f, 0f, () =>
		{
			PauseGame(false);
		});
		AddButton(text, PauseUI, PauseTextUI, "Missions", -0.05f, 0f, () =>
		{
			DisplayPauseUI(false);
			DisplayMissionsUI(true);
		});
		AddButton(text, PauseUI, PauseTextUI, "Main Menu", 0.05f, 0f, () =>
		{
			DisplayPauseUI(false);
			EndRun();
		});
		SetHidden(PauseUI, PauseTextUI, true);

		// REVIVE
		ReviveUI = new List<UIButton>();
		ReviveTextUI = new List<UITextInstance>();
		AddTitle(text, ReviveTextUI, "Game Over", -0.3f);
		_reviveDistanceTxt = AddText(text, ReviveTextUI, "Distance: 0 m", -0.18f);
		_reviveScoreTxt = AddText(text, ReviveTextUI, "Score: 0", -0.1f);
		AddButton(text, ReviveUI, ReviveTextUI, "Revive", 0.02f, 0f, () =>
		{
			DisplayReviveUI(false);
			StartRun(true);
		});
		AddButton(text, ReviveUI, ReviveTextUI, "Main Menu", 0.12f, 0f, () =>
		{
			DisplayReviveUI(false);
			EndRun();
		});
		SetHidden(ReviveUI, ReviveTextUI, true);

		// NOT ENOUGH CELESTS
		NotEnoughCelestsUI = new List<UIButton>();
		NotEnoughCelestsTextUI = new List<UITextInstance>();
		AddTitle(text, NotEnoughCelestsTextUI, "Not Enough Celests", -0.25f);
		AddText(text, NotEnoughCelestsTextUI, "You do not have enough Celests\nfor this offer.", -0.12f);
		AddButton(text, NotEnoughCelestsUI, NotEnoughCelestsTextUI, "Buy Celests", 0.05f, 0f, () =>
		{
			DisplayNotEnoughCelestsUI(false);
			SUB_GAME_STATE = SubGameState.BuyCelests;
			DisplayCelestOffersUI(true);
		});
		AddBackButton(text, NotEnoughCelestsUI, NotEnoughCelestsTextUI, () =>
		{
			DisplayNotEnoughCelestsUI(false);
			ReturnByState();
		});
		SetHidden(NotEnoughCelestsUI, NotEnoughCelestsTextUI, true);

		// NOT ENOUGH MEEDS (from the Celest offers)
		NotEnoughMeedsUI = new List<UIButton>();
		NotEnoughMeedsTextUI = new List<UITextInstance>();
		AddTitle(text, NotEnoughMeedsTextUI, "Not Enough Meeds", -0.25f);
		AddText(text, NotEnoughMeedsTextUI, "You do not have enough Meeds\nfor this offer.", -0.12f);
		AddButton(text, NotEnoughMeedsUI, NotEnoughMeedsTextUI, "Buy Meeds", 0.05f, 0f, () =>
		{
			DisplayNotEnoughMeedsUI(false);
			SUB_GAME_STATE = SubGameState.BuyMeeds;
			DisplayMeedOffersUI(true);
		});
		AddBackButton(text, NotEnoughMeedsUI, NotEnoughMeedsTextUI, () =>
		{
			DisplayNotEnoughMeedsUI(false);
			DisplayCelestOffersUI(true);
		});
		SetHidden(NotEnoughMeedsUI, NotEnoughMeedsTextUI, true);

		// HUD: the run's record and a pause button
		HUDTextUI = new List<UITextInstance>();
		_hudDistanceTxt = text.addTextInstance("0 m", 0f, 0f, _fontScale);
		_hudDistanceTxt.positionFromTopLeft(0.02f, 0.42f);
		HUDTextUI.Add(_hudDistanceTxt);
		_hudScoreTxt = text.addTextInstance("Score 0", 0f, 0f, _fontScale);
		_hudScoreTxt.positionFromTopLeft(0.07f, 0.42f);
		HUDTextUI.Add(_hudScoreTxt);
		_hudDemonsTxt = text.addTextInstance("Demons 0", 0f, 0f, _fontScale);
		_hudDemonsTxt.positionFromTopLeft(0.12f, 0.42f);
		HUDTextUI.Add(_hudDemonsTxt);

		PauseBtnUI = new List<UIButton>();
		PauseBtnTextUI = new List<UITextInstance>();
		AddButton(text, PauseBtnUI, PauseBtnTextUI, "Pause", -0.42f, 0.42f, new Vector3(1.2f, 0.7f, 1f), () =>
		{
			// Only from RunGame, so pressing it during an animation pause or the tutorial does
			// nothing.
			if(MAIN_GAME_STATE == MainGameState.RunGame)
			{
				PauseGame(true);
			}
		});
		foreach(UITextInstance txt in HUDTextUI)
		{
			txt.hidden = true;
		}
		SetHidden(PauseBtnUI, PauseBtnTextUI, true);

		// DARK UI BACK LAYER: the whole screen, behind the tutorial
		_darkUIBackLayer = UIButton.create(Gameplay_SheetManager, "DarkUIBackLayer.png", "DarkUIBackLayer.png", 0, 0);
		// A zero size would divide by zero; 1 is used instead. For example, a 64-pixel-wide sprite
		// on a 1920-wide screen scales by 30.
		float w = _darkUIBackLayer.width > 0f ? _darkUIBackLayer.width : 1f;
		float h = _darkUIBackLayer.height > 0f ? _darkUIBackLayer.height : 1f;
		_darkUIBackLayer.scale = new Vector3(Screen.width / w, Screen.height / h, 1f);
		_darkUIBackLayer.positionFromTopLeft(0f, 0f);
		_darkUIBackLayer.disabled = true;
		_darkUIBackLayer.hidden = true;

		UpdateHUD();
	}

	// The pause button shows while the run's HUD does, except while the game is paused.
	void SetPauseButton(bool visible)
	{
		// The button shows only when both asked for and the HUD is up. Hiding the HUD therefore
		// always hides it.
		SetHidden(PauseBtnUI, PauseBtnTextUI, !(visible && _isHUDShown));
	}

	void DisplayHUD(bool val)
	{
		// Stored first, since SetPauseButton reads it.
		_isHUDShown = val;
		UpdateHUD();
		foreach(UITextInstance txt in HUDTextUI)
		{
			txt.hidden = !val;
		}
		SetPauseButton(val);
	}

	void DisplayCurrencyUI(bool val)
	{
		SetHidden(CurrencyUI, CurrencyTextUI, !val);
		if(val)
		{
			UpdateMeedAndCelestValue();
		}
	}

	// Hides the screen whose Meeds or Celests button opens the offers; the offers' Back comes back by the states.
	void HideScreenForOffers()
	{
		// Missions is checked first because it can be open while the main state is MainMenu or
		// PauseGame.
		if(SUB_GAME_STATE == SubGameState.Missions)
		{
			DisplayMissionsUI(false);
			return;
		}
		switch(MAIN_GAME_STATE)
		{
		case MainGameState.MainMenu:
			DisplayMainMenuUI(false);
			break;
		case MainGameState.PauseGame:
			DisplayPauseUI(false);
			break;
		case MainGameState.ReviveGame:
			DisplayReviveUI(false);
			break;
		}
	}

	// Back to the screen of the game's state.
	void ReturnByState()
	{
		switch(MAIN_GAME_STATE)
		{
		case MainGameState.PauseGame:
			DisplayPauseUI(true);
			break;
		case MainGameState.ReviveGame:
			DisplayReviveUI(true);
			break;
		// RunGame, PauseGameAnim and InitialHelp all fall back to the main menu.
		default:
			DisplayMainMenuUI(true);
			break;
		}
	}

	public void DisplayMainMenuUI(bool val)
	{
		// TrophiesManager's Back returns to the main menu; from the pause's Missions, that is the pause screen.
		if(val && MAIN_GAME_STATE == MainGameState.PauseGame)
		{
			DisplayPauseUI(true);
			return;
		}
		if(val)
		{
			SUB_GAME_STATE = SubGameState.None;
		}
		SetHidden(MainMenuUI, MainMenuTextUI, !val);
		DisplayCurrencyUI(val);
		MoreGamesManager.Instance.DisplayMoreGamesUI(val);
	}

	public void DisplayMissionsUI(bool val)
	{
		if(val)
		{
			SUB_GAME_STATE = SubGameState.Missions;
		}
		DisplayTrophiesUI(val);
		DisplayCurrencyUI(val);
	}

	public void DisplayTrophiesUI(bool val)
	{
		TrophiesManager.Instance.DisplayTrophiesUI(val);
	}

	public void DisplayOptionsUI(bool val)
	{
		if(val)
		{
			// The labels are rebuilt from the stored settings each time the screen opens.
			_soundTxt.text = "Sound: " + (SFXBGMManager.Instance.GetEnableAudioStatus() ? "On" : "Off");
			_musicTxt.text = "Music: " + (SFXBGMManager.Instance.GetEnableBGMStatus() ? "On" : "Off");
			_voiceTxt.text = "Voice: " + (SFXBGMManager.Instance.GetEnableVoiceOverStatus() ? "On" : "Off");
			_controllerTxt.text = "Controller: " + controlStr;
		}
		SetHidden(OptionsUI, OptionsTextUI, !val);
	}

	public void DisplayPauseUI(bool val)
	{
		if(val)
		{
			SUB_GAME_STATE = SubGameState.None;
		}
		SetHidden(PauseUI, PauseTextUI, !val);
		DisplayCurrencyUI(val);
	}

	public void DisplayReviveUI(bool val)
	{
		if(val)
		{
			_reviveDistanceTxt.text = "Distance: " + AddComma((int)RUN_DISTANCE) + " m";
			_reviveScoreTxt.text = "Score: " + AddComma(RUN_SCORE);
		}
		SetHidden(ReviveUI, ReviveTextUI, !val);
	}

	public void DisplayNotEnoughCelestsUI(bool val)
	{
		SetHidden(NotEnoughCelestsUI, NotEnoughCelestsTextUI, !val);
	}

	public void DisplayNotEnoughMeedsUI(bool val)
	{
		SetHidden(NotEnoughMeedsUI, NotEnoughMeedsTextUI, !val);
	}

	public void DisplayMeedOffersUI(bool val)
	{
		VirtualCurrencyManager.Instance.ShowMeedOffers(val);
	}

	public void DisplayCelestOffersUI(bool val)
	{
		VirtualCurrencyManager.Instance.ShowCelestOffers(val);
	}

	public void DisplayDarkUIBackLayer(bool val)
	{
		_darkUIBackLayer.hidden = !val;
	}

	#endregion
}
