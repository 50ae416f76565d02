/*
 * Shows up to two timed weapon offers during play, picked from a fixed table of seven QuickOffer
 * entries, and buys them with virtual currency. Initialization must run before any Show method,
 * because it fills the table and creates both slots' widgets, all hidden. The Show methods pick
 * offers from the player's power-up flags. DisplayQuickOffer or DisplayTwoQuickOffer fills a free
 * slot and schedules its reset six seconds later, while the title blinks through Invoke calls that
 * reschedule themselves. Pausing hides the shown slots and adds three seconds to each slot's
 * pending delays, and a tap on a slot sends its offer to ProcessOffer.
 */
using UnityEngine;
using System;

public class ShopManager : MonoBehaviour {

	public UIToolkit Gameplay_SheetManager;
	public UIToolkit TextSheetManager;
	
	/// <summary>
	/// Widgets for the upper offer slot. The fields for the second slot mirror these for the lower
	/// slot.
	/// </summary>
	UIButton _quickOffersBtn1;
	UIButton _quickOffersCelest1;
	UIButton _quickOfferBuyArrow1;
	UITextInstance _quickOfferTitle1;
	UITextInstance _quickOfferPrice1;
	UIStateSprite _quickOfferImage1;
	
	UIButton _quickOffersBtn2;
	UIButton _quickOffersCelest2;
	UIButton _quickOfferBuyArrow2;
	UITextInstance _quickOfferTitle2;
	UITextInstance _quickOfferPrice2;
	UIStateSprite _quickOfferImage2;
	
	/// <summary>
	/// Set in Awake, so it refers to whichever instance woke last.
	/// </summary>
	public static ShopManager Instance;
	
	float _fontScale;
	
	string _buttonBGStr = "ButtonBG.png";
	string _meedStr = "Coin.png";
	
	/// <summary>
	/// Extra seconds that the next blink or reset call for slot 1 waits before doing its work.
	/// Pausing adds 3, and the call zeroes it once used. For example, a pause during a shown offer
	/// makes the 6-second reset fire, find 3, reschedule itself 3 seconds later and then run.
	/// </summary>
	float _delayedTime_AnimateOffer1 = 0;
	float _delayedTime_ResetQuickOffer01 = 0;
	
	float _delayedTime_AnimateOffer2 = 0;
	float _delayedTime_ResetQuickOffer02 = 0;
	
	/// <summary>
	/// Five percent of the screen width, so 32 pixels on a 640-wide screen. It is the starting
	/// offset for the arrow bounce.
	/// </summary>
	float _screenOffset;
	
	/// <summary>
	/// Each index equals the entry's ID and its image's sprite state, because imageNames is built
	/// in the same order.
	/// </summary>
	QuickOffer[] _weaponOffers;
	QuickOffer _quickOffer1;
	QuickOffer _quickOffer2;
	
	/// <summary>
	/// True from the moment a slot is filled until it is reset. While it is true, the Display
	/// methods leave that slot alone, so a visible offer is never overwritten.
	/// </summary>
	bool _isOffer01Shown = false;
	bool _isOffer02Shown = false;
	
	Color _color02;
	
	/// <summary>
	/// Counts arrow showings across both slots, and nothing in this file resets it. On the first
	/// two-offer display, slot 1 shows its arrow (0→1) and slot 2 shows its arrow (1→2). After that
	/// no arrows appear, even when a pause resume reshows a slot.
	/// </summary>
	int _showArrowCount;
	
	//*************************************************
	//	NOTE
	//	Predefine on screne width/height
	// 	iPhone4	= 640, 960
	// 	iPhone5	= 640, 1140
	// 	iPad	= 1536, 2048
	// 	on Retina iPad  = 2048, 2048
	// 	ipad maxi 2=2048,2732
	// 	depends on devices, the "GUIText instance" has the different label size
	//	need to make bigger if it on phone and bigger ipad with "_fontScale"
	//*************************************************
	
	void Awake () {
		Instance = this;
	}
	
	void OnEnable() {
		// Relies on GameplayManager.Instance already existing when this component is enabled.
		// OnDisable removes the handler again.
		GameplayManager.Instance.onPauseGameChanged += HandleOnPauseGameChanged;
	}
	
	void OnDisable() {
		GameplayManager.Instance.onPauseGameChanged -= HandleOnPauseGameChanged;
	}
	
	/// <summary>
	/// On pause (true), each shown slot is hidden, which cancels its blink, and 3 is added to its
	/// pending delays. The reset Invoke is not cancelled; when it fires, it uses the added delay to
	/// wait longer. On resume, the shown slots reappear and a fresh blink starts after 0.5 s, then
	/// waits the added 3 s. Pausing twice adds 6.
	/// </summary>
	void HandleOnPauseGameChanged(bool val) {
		if(val) {
			if(_isOffer01Shown) {
				_delayedTime_AnimateOffer1 += 3;
				_delayedTime_ResetQuickOffer01 += 3;
				DisplayQuickOffer01UI(false);
			}
			
			if(_isOffer02Shown) {
				_delayedTime_AnimateOffer2 += 3;
				_delayedTime_ResetQuickOffer02 += 3;
				DisplayQuickOffer02UI(false);
			}
		}else{
			if(_isOffer01Shown) {
				DisplayQuickOffer01UI(true);
			}
			
			if(_isOffer02Shown) {
				DisplayQuickOffer02UI(true);
			}
		}
	}
	
	
	public void Initialization() {
		
		// Seven entries at indices 0–6. The Show methods index into them directly, up to 5.
		_weaponOffers = new QuickOffer[7];
		
		int offerID = 0;
		
		_weaponOffers[offerID] = new QuickOffer ();
		_weaponOffers[offerID].ID 			= offerID;
		_weaponOffers[offerID].Name 		= "Super blast";
		_weaponOffers[offerID].Description 	= "Super blast.";
		_weaponOffers[offerID].MethodName 	= "PaidSuperBlastPowerUp";
		_weaponOffers[offerID].ImageName 	= UIDictionary.Instance._wOffer00Str;
		_weaponOffers[offerID].Price 		= 50;
		offerID ++;
		
		_weaponOffers[offerID] = new QuickOffer ();
		_weaponOffers[offerID].ID 			= offerID;
		_weaponOffers[offerID].Name 		= "Death Gun";
		_weaponOffers[offerID].Description 	= "Ultra Photons Cannons.";
		_weaponOffers[offerID].MethodName 	= "PaidDoubleGiantGunsPowerUp";
		_weaponOffers[offerID].ImageName 	= UIDictionary.Instance._wOffer01Str;
		_weaponOffers[offerID].Price 		= 300;
		offerID ++;
		
		_weaponOffers[offerID] = new QuickOffer ();
		_weaponOffers[offerID].ID 			= offerID;
		_weaponOffers[offerID].Name 		= "Demon Wings 15";
		_weaponOffers[offerID].Description 	= "Flame Emitters last for 15 sec.";
		_weaponOffers[offerID].MethodName 	= "DemonWingsPowerUpLast15Sec";
		_weaponOffers[offerID].ImageName 	= UIDictionary.Instance._wOffer02Str;
		_weaponOffers[offerID].Price 		= 100;
		offerID ++;
		
		_weaponOffers[offerID] = new QuickOffer ();
		_weaponOffers[offerID].ID 			= offerID;
		_weaponOffers[offerID].Name 		= "Plazma Burst";
		_weaponOffers[offerID].Description 	= "Plazma burst guns.";
		_weaponOffers[offerID].MethodName 	= "PaidPlazmaBurstGunsPowerUp";
		_weaponOffers[offerID].ImageName 	= UIDictionary.Instance._wOffer03Str;
		_weaponOffers[offerID].Price 		= 600;
		offerID ++;
		
		_weaponOffers[offerID] = new QuickOffer ();
		_weaponOffers[offerID].ID 			= offerID;
		_weaponOffers[offerID].Name 		= "Demon Wings 20";
		_weaponOffers[offerID].Description 	= "Flame Emitters last for 20 sec.";
		_weaponOffers[offerID].MethodName 	= "DemonWingsPowerUpLast20Sec";
		_weaponOffers[offerID].ImageName 	= UIDictionary.Instance._wOffer04Str;
		_weaponOffers[offerID].Price 		= 150;
		offerID ++;
		
		_weaponOffers[offerID] = new QuickOffer ();
		_weaponOffers[offerID].ID 			= offerID;
		_weaponOffers[offerID].Name 		= "Anti-Demon IX10";
		_weaponOffers[offerID].Description 	= "10 Guided Missiles.";
		_weaponOffers[offerID].MethodName 	= "RocketLauncher01PowerUp10";
		_weaponOffers[offerID].ImageName 	= UIDictionary.Instance._wOffer05Str;
		_weaponOffers[offerID].Price 		= 1000;
		offerID ++;
		
		_weaponOffers[offerID] = new QuickOffer ();
		_weaponOffers[offerID].ID 			= offerID;
		_weaponOffers[offerID].Name 		= "Anti-Demon IX20";
		_weaponOffers[offerID].Description 	= "20 Guided Missiles.";
		_weaponOffers[offerID].MethodName 	= "RocketLauncher01PowerUp20";
		_weaponOffers[offerID].ImageName 	= UIDictionary.Instance._wOffer06Str;
		_weaponOffers[offerID].Price 		= 1700;
		
		_screenOffset = Screen.width * 0.05f;
		
        _fontScale = 0.4f;
		
        // Tiers by the larger side. 640x960 gives 0.4, 768x1024 gives 0.4 because 1024 is not
        // greater than 1024, 1080x1920 gives 0.6, and 1536x2048 gives 0.8.
        if(Screen.width >= 2048 || Screen.height >= 2048)
            _fontScale = 0.8f;
        else if(Screen.width > 1280 || Screen.height > 1280)
            _fontScale = 0.6f;
        else if(Screen.width > 1024 || Screen.height > 1024)
            _fontScale = 0.5f;
		
		// The second title colour that the blink alternates with white.
		_color02 = GameplayManager.Instance.HexToRGB(0x3F82A8);

		//Instantiate the font texts
		UIText txt = new UIText(TextSheetManager, "prototype", "prototype.png");

		// Both slots' sprites get the same list, so setting state to an offer's ID shows that
		// offer's image.
		string[] imageNames = new string[_weaponOffers.Length];
		for(int i = 0; i < imageNames.Length; i++) {
			imageNames[i] = _weaponOffers[i].ImageName;
		}

		// Placeholder text, which is replaced whenever the slot is filled. Titles use 80% of the
		// price font scale.
		_quickOfferTitle1 = txt.addTextInstance("Rocket Launcher 101", 0, 0, _fontScale * 0.8f);
		_quickOfferTitle1.positionFromCenter(-0.3f, 0.35f);
		_quickOfferTitle1.alignMode = UITextAlignMode.Center;

		_quickOfferPrice1 = txt.addTextInstance("1,000", 0, 0, _fontScale);
		_quickOfferPrice1.positionFromCenter(-0.2f, 0.35f);
        _quickOfferPrice1.alignMode = UITextAlignMode.Center;

		_quickOffersBtn1 = UIButton.create(Gameplay_SheetManager, UIDictionary.Instance._offerBtnNStr, UIDictionary.Instance._offerBtnPStr, 0, 0);
        _quickOffersBtn1.positionFromCenter(-0.2f, 0.35f);
        _quickOffersBtn1.highlightedTouchOffsets = new UIEdgeOffsets(30);
        // The order matters. Cancelling the pending reset and zeroing its delay makes
        // ResetQuickOffer01 run at once instead of rescheduling itself, so the slot hides and
        // frees before the purchase is attempted.
        _quickOffersBtn1.onTouchUpInside += delegate (UIButton sender) {
			FlurryAnalytics.Instance().LogEvent("QOffer");
			CancelInvoke("ResetQuickOffer01");
			_delayedTime_ResetQuickOffer01 = 0;
			ResetQuickOffer01();
			ProcessOffer(_quickOffer1);
        };

		_quickOffersCelest1 = UIButton.create(Gameplay_SheetManager, UIDictionary.Instance._celestStr, UIDictionary.Instance._celestStr, 0, 0);
        // The currency icon is parented to the price text and placed relative to it. It is
        // disabled, so it only displays.
        _quickOffersCelest1.parentUIObject = _quickOfferPrice1;
        _quickOffersCelest1.positionFromLeft(0f, 1.5f);
		_quickOffersCelest1.scale = new Vector3(0.8f, 0.8f, 0);
        _quickOffersCelest1.disabled = true;

		// Parented to the button, so the image sits relative to the button.
		_quickOfferImage1 = UIStateSprite.create(Gameplay_SheetManager, imageNames, 0, 0);
        _quickOfferImage1.parentUIObject = _quickOffersBtn1;
        _quickOfferImage1.positionFromCenter(0f, -0.3f);

		// Created hidden. Only DisplayQuickOffer01UI shows it, depending on _showArrowCount.
		_quickOfferBuyArrow1 = UIButton.create (Gameplay_SheetManager, UIDictionary.Instance._offerArrowStr, UIDictionary.Instance._offerArrowStr, 0, 0);
        _quickOfferBuyArrow1.positionFromCenter(-0.25f, 0.15f);
        _quickOfferBuyArrow1.disabled = true;
        _quickOfferBuyArrow1.hidden = true;

		// Slot 1 starts hidden until an offer fills it.
		DisplayQuickOffer01UI(false);

		// Slot 2 repeats slot 1's layout at the negated vertical position.
		_quickOfferTitle2 = txt.addTextInstance("Offer2", 0, 0, _fontScale * 0.8f);
		_quickOfferTitle2.positionFromCenter(-0.3f, -0.35f);
		_quickOfferTitle2.alignMode = UITextAlignMode.Center;

		_quickOfferPrice2 = txt.addTextInstance("2,000", 0, 0, _fontScale);
		_quickOfferPrice2.positionFromCenter(-0.2f, -0.35f);
        _quickOfferPrice2.alignMode = UITextAlignMode.Center;

		_quickOffersBtn2 = UIButton.create(Gameplay_SheetManager, UIDictionary.Instance._offerBtnNStr, UIDictionary.Instance._offerBtnPStr, 0, 0);
        _quickOffersBtn2.positionFromCenter(-0.2f, -0.35f);
        _quickOffersBtn2.highlightedTouchOffsets = new UIEdgeOffsets(30);
        _quickOffersBtn2.onTouchUpInside += delegate (UIButton sender) {
			FlurryAnalytics.Instance().LogEvent("QOffer");
			CancelInvoke("ResetQuickOffer02");
			_delayedTime_ResetQuickOffer02 = 0;
			ResetQuickOffer02();
			ProcessOffer(_quickOffer2);
        };

		_quickOffersCelest2 = UIButton.create(Gameplay_SheetManager, UIDictionary.Instance._celestStr, UIDictionary.Instance._celestStr, 0, 0);
        _quickOffersCelest2.parentUIObject = _quickOfferPrice2;
        _quickOffersCelest2.positionFromLeft(0f, 1.5f);
		_quickOffersCelest2.scale = new Vector3(0.8f, 0.8f, 0);
        _quickOffersCelest2.disabled = true;

		_quickOfferImage2 = UIStateSprite.create(Gameplay_SheetManager, imageNames, 0, 0);
        _quickOfferImage2.parentUIObject = _quickOffersBtn2;
        _quickOfferImage2.positionFromCenter(0f, -0.3f);

		_quickOfferBuyArrow2 = UIButton.create (Gameplay_SheetManager, UIDictionary.Instance._offerArrowStr, UIDictionary.Instance._offerArrowStr, 0, 0);
        _quickOfferBuyArrow2.positionFromCenter(-0.25f, -0.15f);
		// A negative x scale mirrors the arrow for the lower slot.
		_quickOfferBuyArrow2.scale = new Vector3(-1f, 1f, 1f);
        _quickOfferBuyArrow2.disabled = true;
        _quickOfferBuyArrow2.hidden = true;

		DisplayQuickOffer02UI(false);
	}

	/// <summary>
	/// First tries to pay from the stored celests alone. If that fails, the run's collected celests
	/// are passed to RewardCelests and spending is retried. A successful spend calls the offer's
	/// MethodName on the player through SendMessage, so that name must match a method on the
	/// player's object. If both attempts fail, the offer goes to the pre-order path.
	/// </summary>
	void ProcessOffer (QuickOffer offer) {
		if(VirtualCurrencyManager.Instance.SpendCelests(offer.Price)) {
			Debug.Log("Pocket is Enough");
			Player.Instance.SendMessage(offer.MethodName);
		}else if(VirtualCurrencyManager.Instance.RewardCelests(GameplayManager.Instance.GetCollectedCelests())){
			if(VirtualCurrencyManager.Instance.SpendCelests(offer.Price)) {
				Debug.Log("Pocket + Collected are Enough");
				// The collected amount has been moved into the stored total and spent, so the run
				// counter is set to 0.
				GameplayManager.Instance.ResetCollectedCelests(0);
				Player.Instance.SendMessage(offer.MethodName);
			}else{
				Debug.Log("Pocket + Collected are NOT Enough");
				// The retry failed. The collected amount is spent back out of the stored total
				// before pre-ordering.
				GameplayManager.Instance.ResetCollectedCelests(GameplayManager.Instance.GetCollectedCelests());
				VirtualCurrencyManager.Instance.SpendCelests(GameplayManager.Instance.GetCollectedCelests());
				SendPreOrderRequest(offer);
			}
		}else{
			SendPreOrderRequest(offer);
		}
	}

	/// <summary>
	/// Hands the offer to GameplayManager.PreOrder. The game is paused, and the pause menu hidden,
	/// only when the state is RunGame, so the not-enough-celests UI appears alone. In other states
	/// the pause state is left as it is.
	/// </summary>
	void SendPreOrderRequest (QuickOffer offer) {
		Debug.Log("Pocket is NOT Enough & there is not collected!!");
		GameplayManager.Instance.PreOrder(offer);
		switch(GameplayManager.Instance.MAIN_GAME_STATE) {
			case GameplayManager.MainGameState.RunGame:
				GameplayManager.Instance.PauseGame(true);
				GameplayManager.Instance.DisplayPauseUI(false);
				break;
		}
		GameplayManager.Instance.DisplayNotEnoughCelestsUI(true);
	}


	/// <summary>
	/// Chooses offers from the player's current flags. For example, a player with none of super
	/// blast, giant guns, plazma or invincible gets entries 1 and 2. With super blast and giant
	/// guns but not invincible, nothing is shown.
	/// </summary>
	public void ShowQuickWeaponOfferLevel1() {
		if(!Player.Instance.IS_ALIVE)
			return;
		
		if(Player.Instance.IS_SUPER_BLAST) {
			if(Player.Instance.IS_DOUBLE_GIANT_GUNS) {
				if(Player.Instance.IS_INVINCIBLE)
					DisplayTwoQuickOffer(_weaponOffers[3], _weaponOffers[4]);
			}else if(Player.Instance.IS_PLAZMA_BURST_GUNS) {
				if(Player.Instance.IS_INVINCIBLE)
					DisplayQuickOffer(_weaponOffers[4]);
			}
		}else{
			if(Player.Instance.IS_DOUBLE_GIANT_GUNS) {
				if(Player.Instance.IS_INVINCIBLE) {
					DisplayTwoQuickOffer(_weaponOffers[0], _weaponOffers[3]);
				}else{
					// Range(0, 2) on ints returns 0 or 1, and 1 is mapped to 2. So entry 0 or
					// entry 2 is chosen with equal odds.
					int rand_off = UnityEngine.Random.Range(0, 2);
					if(rand_off == 1)
						rand_off += 1;
					DisplayTwoQuickOffer(_weaponOffers[rand_off], _weaponOffers[3]);
				}
			}else if(Player.Instance.IS_PLAZMA_BURST_GUNS) {
				if(Player.Instance.IS_INVINCIBLE) {
					DisplayQuickOffer(_weaponOffers[0]);
				}else{
					int rand_off = UnityEngine.Random.Range(0, 2);
					if(rand_off == 1)
						rand_off += 1;
					DisplayQuickOffer(_weaponOffers[rand_off]);
				}
			}else{
				if(Player.Instance.IS_INVINCIBLE) {
					DisplayTwoQuickOffer(_weaponOffers[0], _weaponOffers[1]);
				}else{
					DisplayTwoQuickOffer(_weaponOffers[1], _weaponOffers[2]);
				}
			}
		}
	}

	/// <summary>
	/// The same flag tree with later entries. With super blast set and the player not invincible,
	/// no offer is shown.
	/// </summary>
	public void ShowQuickWeaponOfferLevel2() {
		if(!Player.Instance.IS_ALIVE)
			return;
		
		if(Player.Instance.IS_SUPER_BLAST) {
			if(Player.Instance.IS_DOUBLE_GIANT_GUNS) {
				if(Player.Instance.IS_INVINCIBLE) {
					DisplayTwoQuickOffer(_weaponOffers[4], _weaponOffers[5]);
				}
			}else if(Player.Instance.IS_PLAZMA_BURST_GUNS) {
				if(Player.Instance.IS_INVINCIBLE)
					DisplayQuickOffer(_weaponOffers[4]);
			}
		}else{
			if(Player.Instance.IS_DOUBLE_GIANT_GUNS) {
				if(Player.Instance.IS_INVINCIBLE) {
					DisplayTwoQuickOffer(_weaponOffers[4], _weaponOffers[5]);
				}else{
					DisplayTwoQuickOffer(_weaponOffers[5], _weaponOffers[3]);
				}
			}else if(Player.Instance.IS_PLAZMA_BURST_GUNS) {
				if(Player.Instance.IS_INVINCIBLE) {
					DisplayTwoQuickOffer(_weaponOffers[0], _weaponOffers[4]);
				}else{
					DisplayTwoQuickOffer(_weaponOffers[0], _weaponOffers[5]);
				}
			}else{
				if(Player.Instance.IS_INVINCIBLE) {
					DisplayTwoQuickOffer(_weaponOffers[4], _weaponOffers[5]);
				}else{
					DisplayTwoQuickOffer(_weaponOffers[2], _weaponOffers[1]);
				}
			}
		}
	}

	/// <summary>
	/// Ignores the power-up flags and offers entries 4 and 5 whenever the player is alive.
	/// </summary>
	public void ShowQuickWeaponOfferLevel3(){
		if(!Player.Instance.IS_ALIVE)
			return;
			
		DisplayTwoQuickOffer(_weaponOffers[4], _weaponOffers[5]);
	}
	
	/// <summary>
	/// Uses slot 1 only and does nothing while slot 1 is shown. The slot hides itself 6 seconds
	/// later, plus any pause delay.
	/// </summary>
	void DisplayQuickOffer(QuickOffer offer){
		if(!_isOffer01Shown) {
			_quickOffer1 = offer;
			_quickOfferTitle1.text = offer.Name;
			_quickOfferPrice1.text = GameplayManager.Instance.AddComma(offer.Price);
			_quickOfferImage1.state = offer.ID;
			
			_isOffer01Shown = true;
			DisplayQuickOffer01UI(true);
			Invoke("ResetQuickOffer01", 6);
		}
	}
	
	/// <summary>
	/// Each slot is checked on its own, so if slot 1 is busy, slot 2 is still filled, and the
	/// reverse.
	/// </summary>
	void DisplayTwoQuickOffer(QuickOffer offer1, QuickOffer offer2){
		if(!_isOffer01Shown) {
			_quickOffer1 = offer1;
			_quickOfferTitle1.text = offer1.Name;
			_quickOfferPrice1.text = GameplayManager.Instance.AddComma(offer1.Price);
			_quickOfferImage1.state = offer1.ID;
			
			_isOffer01Shown = true;
			DisplayQuickOffer01UI(true);
			Invoke("ResetQuickOffer01", 6);
		}
		
		if(!_isOffer02Shown) {
			_quickOffer2 = offer2;
			_quickOfferTitle2.text = offer2.Name;
			_quickOfferPrice2.text = GameplayManager.Instance.AddComma(offer2.Price);
			_quickOfferImage2.state = offer2.ID;
			
			_isOffer02Shown = true;
			DisplayQuickOffer02UI(true);
			Invoke("ResetQuickOffer02", 6);
		}
	}
	
	/// <summary>
	/// The arrow is hidden first on every call. It is shown again only while _showArrowCount is
	/// below 1. Showing starts the blink after 0.5 s, and hiding cancels the blink chain.
	/// </summary>
	void DisplayQuickOffer01UI(bool val){
		_quickOffersBtn1.hidden = !val;
		
		_quickOfferTitle1.hidden = !val;
		_quickOfferPrice1.hidden = !val;
		_quickOffersCelest1.hidden = !val;
		_quickOfferImage1.hidden = !val;
		_quickOfferBuyArrow1.hidden = true;
		
		if(val) {
			Invoke("AnimateQuickOffer01Txt", 0.5f);
			
			if(_showArrowCount < 1) {
				_showArrowCount ++;
				_quickOfferBuyArrow1.hidden = false;
				_quickOfferBuyArrow1.positionFromCenter(-0.25f, 0.15f);
				
				Vector3 newPos = new Vector3(_quickOfferBuyArrow1.position.x - _screenOffset, _quickOfferBuyArrow1.position.y + _screenOffset, 0);
				// The arrow starts left of and above its set position by _screenOffset. It bounces
				// back to that position over 3 seconds.
				_quickOfferBuyArrow1.from(3, UIAnimationProperty.Position, newPos, Easing.Bounce.easeIn);
			}
		}else{
			CancelInvoke("AnimateQuickOffer01Txt");
		}
	}
	
	/// <summary>
	/// Blinks the title between white and _color02 every 0.5 s until CancelInvoke stops the chain.
	/// A pending pause delay is used once, as a single longer wait.
	/// </summary>
	void AnimateQuickOffer01Txt() {
		if(_delayedTime_AnimateOffer1 > 0) {
			Invoke("AnimateQuickOffer01Txt", _delayedTime_AnimateOffer1);
			_delayedTime_AnimateOffer1 = 0;
			return;
		}
		
		if(_quickOfferTitle1.color == Color.white){
			_quickOfferTitle1.color = _color02;
		}else{
			_quickOfferTitle1.color = Color.white;
		}
		
		Invoke("AnimateQuickOffer01Txt", 0.5f);
	}
	
	/// <summary>
	/// Restoring white here makes the next offer's blink start from white.
	/// </summary>
	void ResetQuickOffer01() {
		
		if(_delayedTime_ResetQuickOffer01 > 0) {
			Invoke("ResetQuickOffer01", _delayedTime_ResetQuickOffer01);
			_delayedTime_ResetQuickOffer01 = 0;
			return;
		}
		
		_quickOfferTitle1.color = Color.white;
		
		_isOffer01Shown = false;
		DisplayQuickOffer01UI(false);
	}
	
	void DisplayQuickOffer02UI(bool val){
		_quickOffersBtn2.hidden = !val;
		
		_quickOfferTitle2.hidden = !val;
		_quickOfferPrice2.hidden = !val;
		_quickOffersCelest2.hidden = !val;
		_quickOfferImage2.hidden = !val;
		_quickOfferBuyArrow2.hidden = true;
		
		if(val) {
			Invoke("AnimateQuickOffer02Txt", 0.5f);
			
			// The limit is 2 because the count is shared. If slot 1 has already used the count
			// (1), slot 2 still gets one arrow.
			if(_showArrowCount < 2) {
				_showArrowCount ++;
				_quickOfferBuyArrow2.hidden = false;
				_quickOfferBuyArrow2.positionFromCenter(-0.25f, -0.15f);
				
				// Offsets right and up, matching the mirrored arrow.
				Vector3 newPos = new Vector3(_quickOfferBuyArrow2.position.x + _screenOffset, _quickOfferBuyArrow2.position.y + _screenOffset, 0);
				_quickOfferBuyArrow2.from(3, UIAnimationProperty.Position, newPos, Easing.Bounce.easeIn);
			}
		}else{
			CancelInvoke("AnimateQuickOffer02Txt");
		}
	}
	
	/// <summary>
	/// Slot 2 version of the blink. It keeps its own delay field, so pauses delay each slot
	/// separately.
	/// </summary>
	void AnimateQuickOffer02Txt() {
		if(_delayedTime_AnimateOffer2 > 0) {
			Invoke("AnimateQuickOffer02Txt", _delayedTime_AnimateOffer2);
			_delayedTime_AnimateOffer2 = 0;
			return;
		}
		
		if(_quickOfferTitle2.color == Color.white){
			_quickOfferTitle2.color = _color02;
		}else{
			_quickOfferTitle2.color = Color.white;
		}
		
		Invoke("AnimateQuickOffer02Txt", 0.5f);
	}
	
	/// <summary>
	/// Slot 2 version of the reset. It waits any pending pause delay once, then frees and hides the
	/// slot.
	/// </summary>
	void ResetQuickOffer02() {
		if(_delayedTime_ResetQuickOffer02 > 0) {
			Invoke("ResetQuickOffer02", _delayedTime_ResetQuickOffer02);
			_delayedTime_ResetQuickOffer02 = 0;
			return;
		}
		
		_quickOfferTitle2.color = Color.white;
		
		_isOffer02Shown = false;
		DisplayQuickOffer02UI(false);
	}
	
	public void ResetToDefualt() {
		
		// Without an argument, this cancels every pending Invoke on this component: both blink
		// chains and both resets. The delay fields and the arrow count keep their values.
		CancelInvoke();
		
		DisplayQuickOffer01UI(false);
		_quickOfferTitle1.color = Color.white;
		_isOffer01Shown = false;
		
		DisplayQuickOffer02UI(false);
		_quickOfferTitle2.color = Color.white;
		_isOffer02Shown = false;
		
	}
	
	public void PlayerIsDead() {
		// Death clears both slots and every scheduled blink and reset.
		ResetToDefualt();
	}
}
