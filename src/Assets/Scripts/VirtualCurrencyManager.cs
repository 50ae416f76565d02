/*
 * Runs the in-game store for two currencies: a shared header with meed and celest buttons and
 * totals, a page of six meed packs bought with real money through InAppPurchasesManager, a page of
 * four celest packs paid for in meeds, and a message panel for purchase results. Awake only sets
 * Instance, and Initialization must run before anything else because it creates the currencies and
 * every widget list. A meed purchase passes an offer index to PurchaseProduct, and the public
 * result methods and RewardPurchasedMeeds read the same index. Celest purchases spend meeds
 * locally. GameplayManager's SUB_GAME_STATE picks which page reopens.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each offer page and the message panel are kept as lists of buttons and text instances, so a
/// whole page can be shown or hidden with one loop.
/// </summary>
public class VirtualCurrencyManager : MonoBehaviour 
{
	/// <summary>
	/// Pack images and the message panel's offer image come from this sheet, while buttons, frames,
	/// corners and the small meed icon come from Menus_SheetManager.
	/// </summary>
	public UIToolkit Offers_SheetManager;
	public UIToolkit Menus_SheetManager;
	public UIToolkit Empty_Frame_SheetManager;
	/// <summary>
	/// Sheet for the single UIText that creates every text instance in this class.
	/// </summary>
	public UIToolkit TextSheetManager;

	// Misc
	List<UIButton> OffersUI;
	/// <summary>
	/// Meed page buttons, in build order: the back button, then an icon and a buy frame for each
	/// offer. Its labels live in MeedsTextUI.
	/// </summary>
	List<UIButton> MeedOffersUI;
	/// <summary>
	/// Celest page buttons: the back button, then for each offer an icon, a small meed icon beside
	/// the price and a buy frame.
	/// </summary>
	List<UIButton> CelestOffersUI;
	/// <summary>
	/// Two disabled corner pieces and the Done button, all shown and hidden together with the
	/// message text.
	/// </summary>
	List<UIButton> MessageUI;
	/// <summary>
	/// Index 0 is the message body that the result methods rewrite; index 1 is the Done label.
	/// </summary>
	List<UITextInstance> MessageTextUI;

	private UIButton Meed_OffersIcon;
	private UIButton Celest_OffersIcon;
	private List<UITextInstance> MeedsTextUI;
	private List<UITextInstance> CelestsTextUI;
	/// <summary>
	/// Header totals are refreshed whenever the header is shown, after each reward, and after each
	/// successful celest purchase.
	/// </summary>
	private UITextInstance TotalMeedsTxt;
	private UITextInstance TotalCelestsTxt;
	/// <summary>
	/// Shown while a store purchase is pending. It is hidden again by DisplayMessageUI, by
	/// StopProcessingTransaction and by the failure messages.
	/// </summary>
	private UITextInstance ProcessingTxt;

	/// <summary>
	/// Holds one state per meed offer in _listOfMeedsOffer order, so a purchased offer index
	/// selects its image directly.
	/// </summary>
	private UIStateSprite _messageIcons;

	/// <summary>
	/// Assigned in Awake so other components can reach the store. It holds whichever instance woke
	/// last.
	/// </summary>
	public static VirtualCurrencyManager Instance;
	private VirtualCurrency _meeds;
	private VirtualCurrency _celests;
	/// <summary>
	/// The index order here is the product id passed to InAppPurchasesManager.PurchaseProduct and
	/// accepted by RewardPurchasedMeeds and PurchaseMeedsSuccessful. Reordering entries changes
	/// which pack a purchase credits and which image the message shows.
	/// </summary>
	private VirtualCurrencyOffer[] _listOfMeedsOffer;

	/// <summary>
	/// Base text scale, picked from the screen size in Initialization. Press effects multiply it
	/// rather than storing absolute sizes.
	/// </summary>
	private float _fontScale;

	/// <summary>
	/// Highlight colour for pressed labels, the processing text and the message body.
	/// </summary>
	private Color _color01;
	/// <summary>
	/// Normal colour of price labels, restored when a buy frame is released.
	/// </summary>
	private Color _color02;

	/// <summary>
	/// Both totals are valid only after Initialization has created the currency objects.
	/// </summary>
	public int MEEDS_VALUE { get { return _meeds.VALUE; } }
	public int CELESTS_VALUE { get { return _celests.VALUE; } }

	/// <summary>
	/// Only publishes Instance. The UI is built later by an explicit Initialization call, so
	/// callers must not use the store before then.
	/// </summary>
	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Builds everything in one pass: offer data, currencies, colours and font scale, then the
	/// header, meed page, celest page and message panel. Each section is hidden as soon as it is
	/// built.
	/// </summary>
	public void Initialization()
	{
		// Six meed packs priced in real money. DollarPrice is only shown as a label here; the
		// charge itself goes through PurchaseProduct.
		_listOfMeedsOffer = new VirtualCurrencyOffer[6];

		VirtualCurrencyOffer meedsOffer1;
		meedsOffer1 = new VirtualCurrencyOffer();
		meedsOffer1.ImageName = UIDictionary.Instance._meedOffer01Str;
		meedsOffer1.Title = "Colades of Meeds";
		meedsOffer1.Amount = 200;
		meedsOffer1.DollarPrice = "$0.99";
		_listOfMeedsOffer [0] = meedsOffer1;

		VirtualCurrencyOffer meedsOffer3;
		meedsOffer3 = new VirtualCurrencyOffer();
		meedsOffer3.ImageName = UIDictionary.Instance._meedOffer02Str;
		meedsOffer3.Title = "Auricas of Meeds";
		meedsOffer3.Amount = 500;
		meedsOffer3.DollarPrice = "$1.99";
		_listOfMeedsOffer [1] = meedsOffer3;

		VirtualCurrencyOffer meedsOffer5;
		meedsOffer5 = new VirtualCurrencyOffer();
		meedsOffer5.ImageName = UIDictionary.Instance._meedOffer03Str;
		meedsOffer5.Title = "Brooch of Meeds";
		meedsOffer5.Amount = 2000;
		meedsOffer5.DollarPrice = "$5.99";
		_listOfMeedsOffer [2] = meedsOffer5;

		VirtualCurrencyOffer meedsOffer10;
		meedsOffer10 = new VirtualCurrencyOffer();
		meedsOffer10.ImageName = UIDictionary.Instance._meedOffer04Str;
		meedsOffer10.Title = "Opaline of Meeds";
		meedsOffer10.Amount = 5000;
		meedsOffer10.DollarPrice = "$11.99";
		_listOfMeedsOffer [3] = meedsOffer10;

		VirtualCurrencyOffer meedsOffer20;
		meedsOffer20 = new VirtualCurrencyOffer();
		meedsOffer20.ImageName = UIDictionary.Instance._meedOffer05Str;
		meedsOffer20.Title = "Garland of Meeds";
		meedsOffer20.Amount = 13000;
		meedsOffer20.DollarPrice = "$23.99";
		_listOfMeedsOffer [4] = meedsOffer20;

		VirtualCurrencyOffer meedsOffer50;
		meedsOffer50 = new VirtualCurrencyOffer();
		meedsOffer50.ImageName = UIDictionary.Instance._meedOffer06Str;
		meedsOffer50.Title = "Honararium of Meeds";
		meedsOffer50.Amount = 32000;
		meedsOffer50.DollarPrice = "$49.99";
		_listOfMeedsOffer [5] = meedsOffer50;

		// Celest packs are paid for in meeds: Price is the meed cost and Amount the celests given,
		// e.g. 200 meeds for 5000 celests. These are locals that are reached later only through
		// the button closures that capture them, so no array order applies to them.
		VirtualCurrencyOffer celestsOffer1;
		celestsOffer1 = new VirtualCurrencyOffer();
		celestsOffer1.ImageName = UIDictionary.Instance._celestOffer01Str;
		celestsOffer1.Title = "Colades of Celests";
		celestsOffer1.Amount = 5000;
		celestsOffer1.Price = 200;

		VirtualCurrencyOffer celestsOffer3;
		celestsOffer3 = new VirtualCurrencyOffer();
		celestsOffer3.ImageName = UIDictionary.Instance._celestOffer02Str;
		celestsOffer3.Title = "Auricas of Celests";
		celestsOffer3.Amount = 12000;
		celestsOffer3.Price = 500;

		VirtualCurrencyOffer celestsOffer10;
		celestsOffer10 = new VirtualCurrencyOffer();
		celestsOffer10.ImageName = UIDictionary.Instance._celestOffer03Str;
		celestsOffer10.Title = "Opaline of Celests";
		celestsOffer10.Amount = 150000;
		celestsOffer10.Price = 5000;

		VirtualCurrencyOffer celestsOffer50;
		celestsOffer50 = new VirtualCurrencyOffer();
		celestsOffer50.ImageName = UIDictionary.Instance._celestOffer04Str;
		celestsOffer50.Title = "Honararium of Celests";
		celestsOffer50.Amount = 2000000;
		celestsOffer50.Price = 30000;

		_meeds = new VirtualCurrency ("Meeds", 101);
		_celests = new VirtualCurrency("Celests", 102);

		// Both colours are converted once from hex through GameplayManager and reused by every
		// label below.
		_color01 = GameplayManager.Instance.HexToRGB(0xC0EC38);
		_color02 = GameplayManager.Instance.HexToRGB(0x3F82A8);

		// The scale steps up with the larger screen side. For example, 1920x1080 passes the >1280
		// test and gets 0.6, 2048x1536 gets 0.8, and 1024x768 fails every test and keeps 0.4. The
		// first test uses >= while the others use >, so a side of exactly 1280 gets 0.5.
		_fontScale = 0.4f;
		if (Screen.width >= 2048 || Screen.height >= 2048)
		{
			_fontScale = 0.8f;
		}
		else if (Screen.width > 1280 || Screen.height > 1280)
		{
			_fontScale = 0.6f;
		} 
		else if (Screen.width > 1024 || Screen.height > 1024)
		{
			_fontScale = 0.5f;
		}



		// Processing
		UIText text = new UIText (TextSheetManager, "prototype", "prototype.png");
		// Every label shares one UIText. The processing label is drawn at 1.5 times the base
		// scale, e.g. 0.6 becomes 0.9.
		ProcessingTxt = text.addTextInstance ("Processing...", 0f, 0f, _fontScale + _fontScale * 0.5f);
		ProcessingTxt.positionFromCenter (0f, 0f);
		ProcessingTxt.color = _color01;
		ProcessingTxt.hidden = true;



		// MAIN OFFERS UI
		OffersUI =new List<UIButton>();
		// Header button for the meed page. Together with the celest button and the two totals, it
		// is shared by both offer pages and toggled by DisplayOffersUI.
		UIButton meedOffersIcon = UIButton.create(Menus_SheetManager, UIDictionary.Instance._meedsBtnNormal, UIDictionary.Instance._meedsBtnPressed, 0, 0);
		meedOffersIcon.positionFromCenter(GameplayManager.Instance.MEEDS_BTN_TOP_OFFSET, 0.37f);
		meedOffersIcon.onTouchUpInside += (UIButton sender) => 
		{
			// Opens only when InAppPurchasesManager agrees. The celest page must be hidden first
			// because ShowCelestOffers(false) also hides the shared header, which
			// ShowMeedOffers(true) then shows again; in the reverse order the header would end up
			// hidden.
			if(InAppPurchasesManager.Instance.ShowVirtualCurrencyOffers())
			{
				ShowCelestOffers(false);
				ShowMeedOffers(true);
			}
		};
		OffersUI.Add (meedOffersIcon);

		// The totals are separate text instances, not children of the header buttons, so
		// DisplayOffersUI hides and refreshes them itself.
		TotalMeedsTxt = text.addTextInstance (GameplayManager.Instance.AddComma(MEEDS_VALUE), 0f, 0f, _fontScale * 0.9f);
		TotalMeedsTxt.positionFromCenter(GameplayManager.Instance.MEEDS_BTN_TOP_OFFSET, 0.4f);
		TotalMeedsTxt.hidden = true;

		UIButton celestOffersIcon = UIButton.create(Menus_SheetManager, UIDictionary.Instance._celestsBtnNormal, UIDictionary.Instance._celestsBtnPressed, 0, 0);
		celestOffersIcon.positionFromCenter(GameplayManager.Instance.CELESTS_BTN_TOP_OFFSET, 0.37f);
		// Unlike the meed button, switching to the celest page has no gate. The same
		// hide-then-show order keeps the header visible.
		celestOffersIcon.onTouchUpInside += (UIButton sender) => 
		{
			ShowMeedOffers(false);
			ShowCelestOffers(true);
		};
		OffersUI.Add (celestOffersIcon);

		TotalCelestsTxt = text.addTextInstance (GameplayManager.Instance.AddComma(CELESTS_VALUE), 0f, 0f, _fontScale * 0.9f);
		TotalCelestsTxt.positionFromCenter(GameplayManager.Instance.CELESTS_BTN_TOP_OFFSET, 0.4f);
		TotalCelestsTxt.hidden = true;

		// Hides the header just built. The page sections below follow the same build-then-hide
		// pattern.
		DisplayOffersUI (false);


		// MEEDS OFFERS UI
		MeedsTextUI = new List<UITextInstance> ();
		// Each label is created before its button because the button's touch handlers capture it.
		MeedOffersUI = new List<UIButton>();

		UITextInstance meedsBackTxt = text.addTextInstance ("Back", 0f, 0f, _fontScale);
		meedsBackTxt.positionFromCenter (0.4f, 0.4f);
		MeedsTextUI.Add (meedsBackTxt);

		UIButton meedsBackBtn = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		meedsBackBtn.scale = new Vector3 (0.7f, 0.9f, 1f);
		meedsBackBtn.positionFromCenter(0.4f, 0.4f);
		// Closes the meed page through GameplayManager, then reopens the screen it came from. In
		// the main menu or pause state, the missions sub-state reopens missions; otherwise the
		// main menu or pause screen reopens, and the revive state reopens the revive screen. Any
		// other main state leaves no screen open.
		meedsBackBtn.onTouchUpInside += (UIButton sender) => 
		{
			GameplayManager.Instance.DisplayMeedOffersUI(false);
			switch(GameplayManager.Instance.MAIN_GAME_STATE)
			{
			case GameplayManager.MainGameState.MainMenu:
				if(GameplayManager.Instance.SUB_GAME_STATE == GameplayManager.SubGameState.Missions)
				{
					GameplayManager.Instance.DisplayMissionsUI(true);
				}
				else
				{
					GameplayManager.Instance.DisplayMainMenuUI(true);
				}
				break;

			case GameplayManager.MainGameState.PauseGame:
				if(GameplayManager.Instance.SUB_GAME_STATE == GameplayManager.SubGameState.Missions)
				{
					GameplayManager.Instance.DisplayMissionsUI(true);
				}
				else
				{
					GameplayManager.Instance.DisplayPauseUI(true);
				}
				break;

			case GameplayManager.MainGameState.ReviveGame:
				GameplayManager.Instance.DisplayReviveUI(true);
				break;
			}
		};
		// Pressing enlarges and highlights the label; releasing restores white, the back label's
		// normal colour.
		meedsBackBtn.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(meedsBackTxt, 1.1f);
		};
		meedsBackBtn.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(meedsBackTxt, 1f, Color.white);
		};
		MeedOffersUI.Add (meedsBackBtn);

		// The pack image is display only and disabled so it takes no touches. The frame below it
		// is the buy control.
		UIButton offer01Icon = UIButton.create(Offers_SheetManager, meedsOffer1.ImageName, meedsOffer1.ImageName, 0, 0);
		offer01Icon.positionFromTopLeft (0.06f, 0.09f);
		offer01Icon.disabled = true;
		MeedOffersUI.Add (offer01Icon);

		UITextInstance offerTxt1 = text.addTextInstance (meedsOffer1.Title, 0f, 0f, _fontScale);
		offerTxt1.positionFromTopLeft (0.1f, 0.2f);
		MeedsTextUI.Add (offerTxt1);

		// The amount is formatted by GameplayManager.AddComma. It is orange like every quantity
		// label, while prices use _color02.
		UITextInstance offerQuantityTxt1 = text.addTextInstance (GameplayManager.Instance.AddComma(meedsOffer1.Amount), 0f, 0f, _fontScale);
		offerQuantityTxt1.positionFromTopLeft (0.15f, 0.3f);
		offerQuantityTxt1.color = new Color (0.8f, 0.5f, 0f, 1f);
		MeedsTextUI.Add (offerQuantityTxt1);

		UITextInstance offerPriceTxt1 = text.addTextInstance (meedsOffer1.DollarPrice, 0f, 0f, _fontScale);
		offerPriceTxt1.positionFromTopLeft (0.1f, 0.61f);
		offerPriceTxt1.color = _color02;
		MeedsTextUI.Add (offerPriceTxt1);

		// The frame under the price is the buy control. Its index argument must match this offer's
		// slot in _listOfMeedsOffer.
		UIButton offer01BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		offer01BtnFrame.scale = new Vector3 (0.8f, 0.9f, 1f);
		offer01BtnFrame.positionFromTopLeft (0.07f, 0.575f);
		offer01BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			ProcessMeedTransaction(0);
		};
		offer01BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(offerPriceTxt1, 1.1f);
		};
		// Release restores _color02 rather than white because price labels are not white.
		offer01BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(offerPriceTxt1, 1f, _color02);
		};
		MeedOffersUI.Add (offer01BtnFrame);

		// Offer 2
		UIButton offer02Icon = UIButton.create(Offers_SheetManager, meedsOffer3.ImageName, meedsOffer3.ImageName, 0, 0);
		// The remaining five meed rows repeat the first. Their text rows step down by 0.15 of the
		// screen, and only offsets, the data object and the index differ.
		offer02Icon.positionFromTopLeft (0.21f, 0.09f);
		offer02Icon.disabled = true;
		MeedOffersUI.Add (offer02Icon);

		UITextInstance offerTxt2 = text.addTextInstance (meedsOffer3.Title, 0f, 0f, _fontScale);
		offerTxt2.positionFromTopLeft (0.25f, 0.2f);
		MeedsTextUI.Add (offerTxt2);

		UITextInstance offerQuantityTxt2 = text.addTextInstance (GameplayManager.Instance.AddComma(meedsOffer3.Amount), 0f, 0f, _fontScale);
		offerQuantityTxt2.positionFromTopLeft (0.3f, 0.3f);
		offerQuantityTxt2.color = new Color (0.8f, 0.5f, 0f, 1f);
		MeedsTextUI.Add (offerQuantityTxt2);

		UITextInstance offerPriceTxt2 = text.addTextInstance (meedsOffer3.DollarPrice, 0f, 0f, _fontScale);
		offerPriceTxt2.positionFromTopLeft (0.25f, 0.61f);
		offerPriceTxt2.color = _color02;
		MeedsTextUI.Add (offerPriceTxt2);

		UIButton offer02BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		offer02BtnFrame.scale = new Vector3 (0.8f, 0.9f, 1f);
		offer02BtnFrame.positionFromTopLeft (0.22f, 0.575f);
		offer02BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			// Index 1 is meedsOffer3, the second array entry; the variable suffix is not the
			// index.
			ProcessMeedTransaction(1);
		};
		offer02BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(offerPriceTxt2, 1.1f);
		};
		offer02BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(offerPriceTxt2, 1f, _color02);
		};
		MeedOffersUI.Add (offer02BtnFrame);

		// Offer 3
		UIButton offer03Icon = UIButton.create(Offers_SheetManager, meedsOffer5.ImageName, meedsOffer5.ImageName, 0, 0);
		offer03Icon.positionFromTopLeft (0.36f, 0.08f);
		offer03Icon.disabled = true;
		MeedOffersUI.Add (offer03Icon);

		UITextInstance offerTxt3 = text.addTextInstance (meedsOffer5.Title, 0f, 0f, _fontScale);
		offerTxt3.positionFromTopLeft (0.4f, 0.2f);
		MeedsTextUI.Add (offerTxt3);

		UITextInstance offerQuantityTxt3 = text.addTextInstance (GameplayManager.Instance.AddComma(meedsOffer5.Amount), 0f, 0f, _fontScale);
		offerQuantityTxt3.positionFromTopLeft (0.45f, 0.3f);
		offerQuantityTxt3.color = new Color (0.8f, 0.5f, 0f, 1f);
		MeedsTextUI.Add (offerQuantityTxt3);

		UITextInstance offerPriceTxt3 = text.addTextInstance (meedsOffer5.DollarPrice, 0f, 0f, _fontScale);
		offerPriceTxt3.positionFromTopLeft (0.4f, 0.61f);
		offerPriceTxt3.color = _color02;
		MeedsTextUI.Add (offerPriceTxt3);

		UIButton offer03BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		offer03BtnFrame.scale = new Vector3 (0.8f, 0.9f, 1f);
		offer03BtnFrame.positionFromTopLeft (0.37f, 0.575f);
		offer03BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			ProcessMeedTransaction(2);
		};
		offer03BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(offerPriceTxt3, 1.1f);
		};
		offer03BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(offerPriceTxt3, 1f, _color02);
		};
		MeedOffersUI.Add (offer03BtnFrame);

		// Offer 4
		UIButton offer04Icon = UIButton.create(Offers_SheetManager, meedsOffer10.ImageName, meedsOffer10.ImageName, 0, 0);
		offer04Icon.positionFromTopLeft (0.51f, 0.08f);
		offer04Icon.disabled = true;
		MeedOffersUI.Add (offer04Icon);

		UITextInstance offerTxt4 = text.addTextInstance (meedsOffer10.Title, 0f, 0f, _fontScale);
		offerTxt4.positionFromTopLeft (0.55f, 0.2f);
		MeedsTextUI.Add (offerTxt4);

		UITextInstance offerQuantityTxt4 = text.addTextInstance (GameplayManager.Instance.AddComma(meedsOffer10.Amount), 0f, 0f, _fontScale);
		offerQuantityTxt4.positionFromTopLeft (0.6f, 0.3f);
		offerQuantityTxt4.color = new Color (0.8f, 0.5f, 0f, 1f);
		MeedsTextUI.Add (offerQuantityTxt4);

		UITextInstance offerPriceTxt4 = text.addTextInstance (meedsOffer10.DollarPrice, 0f, 0f, _fontScale);
		offerPriceTxt4.positionFromTopLeft (0.55f, 0.61f);
		offerPriceTxt4.color = _color02;
		MeedsTextUI.Add (offerPriceTxt4);

		UIButton offer04BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		offer04BtnFrame.scale = new Vector3 (0.8f, 0.9f, 1f);
		offer04BtnFrame.positionFromTopLeft (0.52f, 0.575f);
		offer04BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			ProcessMeedTransaction(3);
		};
		offer04BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(offerPriceTxt4, 1.1f);
		};
		offer04BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(offerPriceTxt4, 1f, _color02);
		};
		MeedOffersUI.Add (offer04BtnFrame);

		// Offer 5
		UIButton offer05Icon = UIButton.create(Offers_SheetManager, meedsOffer20.ImageName, meedsOffer20.ImageName, 0, 0);
		offer05Icon.positionFromTopLeft (0.64f, 0.075f);
		offer05Icon.disabled = true;
		MeedOffersUI.Add (offer05Icon);

		UITextInstance offerTxt5 = text.addTextInstance (meedsOffer20.Title, 0f, 0f, _fontScale);
		offerTxt5.positionFromTopLeft (0.7f, 0.2f);
		MeedsTextUI.Add (offerTxt5);

		UITextInstance offerQuantityTxt5 = text.addTextInstance (GameplayManager.Instance.AddComma(meedsOffer20.Amount), 0f, 0f, _fontScale);
		offerQuantityTxt5.positionFromTopLeft (0.75f, 0.3f);
		offerQuantityTxt5.color = new Color (0.8f, 0.5f, 0f, 1f);
		MeedsTextUI.Add (offerQuantityTxt5);

		UITextInstance offerPriceTxt5 = text.addTextInstance (meedsOffer20.DollarPrice, 0f, 0f, _fontScale);
		offerPriceTxt5.positionFromTopLeft (0.7f, 0.6f);
		offerPriceTxt5.color = _color02;
		MeedsTextUI.Add (offerPriceTxt5);

		UIButton offer05BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		offer05BtnFrame.scale = new Vector3 (0.8f, 0.9f, 1f);
		offer05BtnFrame.positionFromTopLeft (0.67f, 0.575f);
		offer05BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			ProcessMeedTransaction(4);
		};
		offer05BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(offerPriceTxt5, 1.1f);
		};
		offer05BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(offerPriceTxt5, 1f, _color02);
		};
		MeedOffersUI.Add (offer05BtnFrame);

		// Offer 6
		UIButton offer06Icon = UIButton.create(Offers_SheetManager, meedsOffer50.ImageName, meedsOffer50.ImageName, 0, 0);
		offer06Icon.positionFromTopLeft (0.81f, 0.065f);
		offer06Icon.disabled = true;
		MeedOffersUI.Add (offer06Icon);

		UITextInstance offerTxt6 = text.addTextInstance (meedsOffer50.Title, 0f, 0f, _fontScale);
		offerTxt6.positionFromTopLeft (0.85f, 0.2f);
		MeedsTextUI.Add (offerTxt6);

		UITextInstance offerQuantityTxt6 = text.addTextInstance (GameplayManager.Instance.AddComma(meedsOffer50.Amount), 0f, 0f, _fontScale);
		offerQuantityTxt6.positionFromTopLeft (0.9f, 0.3f);
		offerQuantityTxt6.color = new Color (0.8f, 0.5f, 0f, 1f);
		MeedsTextUI.Add (offerQuantityTxt6);

		UITextInstance offerPriceTxt6 = text.addTextInstance (meedsOffer50.DollarPrice, 0f, 0f, _fontScale);
		offerPriceTxt6.positionFromTopLeft (0.85f, 0.6f);
		offerPriceTxt6.color = _color02;
		MeedsTextUI.Add (offerPriceTxt6);

		UIButton offer06BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		offer06BtnFrame.scale = new Vector3 (0.8f, 0.9f, 1f);
		offer06BtnFrame.positionFromTopLeft (0.82f, 0.575f);
		offer06BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			ProcessMeedTransaction(5);
		};
		offer06BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(offerPriceTxt6, 1.1f);
		};
		offer06BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(offerPriceTxt6, 1f, _color02);
		};
		MeedOffersUI.Add (offer06BtnFrame);

		// Hides the header and every meed page widget just built.
		ShowMeedOffers (false);

		// CELESTS OFFERS UI
		CelestsTextUI = new List<UITextInstance> ();
		// The celest page follows the meed layout but places a meed icon by each price, because
		// prices here are meed amounts.
		CelestOffersUI = new List<UIButton>();

		UITextInstance celestsBackTxt = text.addTextInstance ("Back", 0f, 0f, _fontScale);
		celestsBackTxt.positionFromCenter (0.4f, 0.4f);
		CelestsTextUI.Add (celestsBackTxt);

		UIButton celestsBackBtn = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		celestsBackBtn.scale = new Vector3 (0.7f, 0.9f, 1f);
		celestsBackBtn.positionFromCenter(0.4f, 0.4f);
		// Same return routing as the meed back button, but it closes the page through
		// DisplayCelestOffersUI.
		celestsBackBtn.onTouchUpInside += (UIButton sender) => 
		{
			GameplayManager.Instance.DisplayCelestOffersUI(false);
			switch(GameplayManager.Instance.MAIN_GAME_STATE)
			{
			case GameplayManager.MainGameState.MainMenu:
				if(GameplayManager.Instance.SUB_GAME_STATE == GameplayManager.SubGameState.Missions)
				{
					GameplayManager.Instance.DisplayMissionsUI(true);
				}
				else
				{
					GameplayManager.Instance.DisplayMainMenuUI(true);
				}
				break;

			case GameplayManager.MainGameState.PauseGame:
				if(GameplayManager.Instance.SUB_GAME_STATE == GameplayManager.SubGameState.Missions)
				{
					GameplayManager.Instance.DisplayMissionsUI(true);
				}
				else
				{
					GameplayManager.Instance.DisplayPauseUI(true);
				}
				break;

			case GameplayManager.MainGameState.ReviveGame:
				GameplayManager.Instance.DisplayReviveUI(true);
				break;
			}
		};
		celestsBackBtn.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(celestsBackTxt, 1.1f);
		};
		celestsBackBtn.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(celestsBackTxt, 1f, Color.white);
		};
		CelestOffersUI.Add (celestsBackBtn);

		UIButton celestOffer01Icon = UIButton.create(Offers_SheetManager, celestsOffer1.ImageName, celestsOffer1.ImageName, 0, 0);
		celestOffer01Icon.positionFromTopLeft (0.06f, 0.09f);
		celestOffer01Icon.disabled = true;
		CelestOffersUI.Add (celestOffer01Icon);

		UITextInstance celestOfferTxt1 = text.addTextInstance (celestsOffer1.Title, 0f, 0f, _fontScale);
		celestOfferTxt1.positionFromTopLeft (0.1f, 0.2f);
		CelestsTextUI.Add (celestOfferTxt1);

		UITextInstance celestOfferQuantityTxt1 = text.addTextInstance (GameplayManager.Instance.AddComma(celestsOffer1.Amount), 0f, 0f, _fontScale);
		// Parented to the title text, so its top-left offsets are measured against that text
		// rather than the screen.
		celestOfferQuantityTxt1.parentUIObject = celestOfferTxt1;
		celestOfferQuantityTxt1.positionFromTopLeft (0.8f, 0.2f);
		celestOfferQuantityTxt1.color = new Color (0.8f, 0.5f, 0f, 1f);
		CelestsTextUI.Add (celestOfferQuantityTxt1);

		UITextInstance celestOfferPriceTxt1 = text.addTextInstance (GameplayManager.Instance.AddComma(celestsOffer1.Price), 0f, 0f, _fontScale);
		celestOfferPriceTxt1.positionFromTopLeft (0.1f, 0.6f);
		celestOfferPriceTxt1.color = _color02;
		CelestsTextUI.Add (celestOfferPriceTxt1);

		// Small meed icon parented to the price label so it is positioned from that label. It is
		// disabled so it takes no touches.
		UIButton celestOffer01MeedIcon = UIButton.create(Menus_SheetManager, UIDictionary.Instance._meedStr, UIDictionary.Instance._meedStr, 0, 0);
		celestOffer01MeedIcon.scale = new Vector3 (0.7f, 0.7f, 1f);
		celestOffer01MeedIcon.parentUIObject = celestOfferPriceTxt1;
		celestOffer01MeedIcon.positionFromCenter (0f, 1f);
		celestOffer01MeedIcon.disabled = true;
		CelestOffersUI.Add (celestOffer01MeedIcon);

		// Unlike the meed frames, this frame gets no scale and keeps its default size.
		UIButton celestOffer01BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		celestOffer01BtnFrame.positionFromTopLeft (0.07f, 0.54f);
		celestOffer01BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			// Passes the captured offer object itself, because the celest flow needs no index.
			ProcessCelestTransaction(celestsOffer1);
		};
		celestOffer01BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(celestOfferPriceTxt1, 1.1f);
		};
		celestOffer01BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(celestOfferPriceTxt1, 1f, _color02);
		};
		CelestOffersUI.Add (celestOffer01BtnFrame);

		// Celest Offer 2
		UIButton celestOffer02Icon = UIButton.create(Offers_SheetManager, celestsOffer3.ImageName, celestsOffer3.ImageName, 0, 0);
		// Celest rows are labelled 1, 2, 4 and 6 and use celestsOffer3, celestsOffer10 and
		// celestsOffer50 after the first. Each frame passes its own captured offer.
		celestOffer02Icon.positionFromTopLeft (0.21f, 0.08f);
		celestOffer02Icon.disabled = true;
		CelestOffersUI.Add (celestOffer02Icon);

		UITextInstance celestOfferTxt2 = text.addTextInstance (celestsOffer3.Title, 0f, 0f, _fontScale);
		celestOfferTxt2.positionFromTopLeft (0.25f, 0.2f);
		CelestsTextUI.Add (celestOfferTxt2);

		UITextInstance celestOfferQuantityTxt2 = text.addTextInstance (GameplayManager.Instance.AddComma(celestsOffer3.Amount), 0f, 0f, _fontScale);
		celestOfferQuantityTxt2.parentUIObject = celestOfferTxt2;
		celestOfferQuantityTxt2.positionFromTopLeft (0.8f, 0.2f);
		celestOfferQuantityTxt2.color = new Color (0.8f, 0.5f, 0f, 1f);
		CelestsTextUI.Add (celestOfferQuantityTxt2);

		UITextInstance celestOfferPriceTxt2 = text.addTextInstance (GameplayManager.Instance.AddComma(celestsOffer3.Price), 0f, 0f, _fontScale);
		celestOfferPriceTxt2.positionFromTopLeft (0.25f, 0.6f);
		celestOfferPriceTxt2.color = _color02;
		CelestsTextUI.Add (celestOfferPriceTxt2);

		UIButton celestOffer02MeedIcon = UIButton.create(Menus_SheetManager, UIDictionary.Instance._meedStr, UIDictionary.Instance._meedStr, 0, 0);
		celestOffer02MeedIcon.scale = new Vector3 (0.7f, 0.7f, 1f);
		celestOffer02MeedIcon.parentUIObject = celestOfferPriceTxt2;
		celestOffer02MeedIcon.positionFromCenter (0f, 1f);
		celestOffer02MeedIcon.disabled = true;
		CelestOffersUI.Add (celestOffer02MeedIcon);

		UIButton celestOffer02BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		celestOffer02BtnFrame.positionFromTopLeft (0.22f, 0.54f);
		celestOffer02BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			ProcessCelestTransaction(celestsOffer3);
		};
		celestOffer02BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(celestOfferPriceTxt2, 1.1f);
		};
		celestOffer02BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(celestOfferPriceTxt2, 1f, _color02);
		};
		CelestOffersUI.Add (celestOffer02BtnFrame);

		// Celest Offer 4
		UIButton celestOffer04Icon = UIButton.create(Offers_SheetManager, celestsOffer10.ImageName, celestsOffer10.ImageName, 0, 0);
		celestOffer04Icon.positionFromTopLeft (0.36f, 0.075f);
		celestOffer04Icon.disabled = true;
		CelestOffersUI.Add (celestOffer04Icon);

		UITextInstance celestOfferTxt4 = text.addTextInstance (celestsOffer10.Title, 0f, 0f, _fontScale);
		celestOfferTxt4.positionFromTopLeft (0.4f, 0.2f);
		CelestsTextUI.Add (celestOfferTxt4);

		UITextInstance celestOfferQuantityTxt4 = text.addTextInstance (GameplayManager.Instance.AddComma(celestsOffer10.Amount), 0f, 0f, _fontScale);
		celestOfferQuantityTxt4.parentUIObject = celestOfferTxt4;
		celestOfferQuantityTxt4.positionFromTopLeft (0.8f, 0.2f);
		celestOfferQuantityTxt4.color = new Color (0.8f, 0.5f, 0f, 1f);
		CelestsTextUI.Add (celestOfferQuantityTxt4);

		UITextInstance celestOfferPriceTxt4 = text.addTextInstance (GameplayManager.Instance.AddComma(celestsOffer10.Price), 0f, 0f, _fontScale);
		celestOfferPriceTxt4.positionFromTopLeft (0.4f, 0.59f);
		celestOfferPriceTxt4.color = _color02;
		CelestsTextUI.Add (celestOfferPriceTxt4);

		UIButton celestOffer04MeedIcon = UIButton.create(Menus_SheetManager, UIDictionary.Instance._meedStr, UIDictionary.Instance._meedStr, 0, 0);
		celestOffer04MeedIcon.scale = new Vector3 (0.7f, 0.7f, 1f);
		celestOffer04MeedIcon.parentUIObject = celestOfferPriceTxt4;
		celestOffer04MeedIcon.positionFromCenter (0f, 0.7f);
		celestOffer04MeedIcon.disabled = true;
		CelestOffersUI.Add (celestOffer04MeedIcon);

		UIButton celestOffer04BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		celestOffer04BtnFrame.positionFromTopLeft (0.37f, 0.54f);
		celestOffer04BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			ProcessCelestTransaction(celestsOffer10);
		};
		celestOffer04BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(celestOfferPriceTxt4, 1.1f);
		};
		celestOffer04BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(celestOfferPriceTxt4, 1f, _color02);
		};
		CelestOffersUI.Add (celestOffer04BtnFrame);

		// Celest Offer 6
		UIButton celestOffer06Icon = UIButton.create(Offers_SheetManager, celestsOffer50.ImageName, celestsOffer50.ImageName, 0, 0);
		celestOffer06Icon.positionFromTopLeft (0.54f, 0.07f);
		celestOffer06Icon.disabled = true;
		CelestOffersUI.Add (celestOffer06Icon);

		UITextInstance celestOfferTxt6 = text.addTextInstance (celestsOffer50.Title, 0f, 0f, _fontScale);
		celestOfferTxt6.positionFromTopLeft (0.55f, 0.2f);
		CelestsTextUI.Add (celestOfferTxt6);

		UITextInstance celestOfferQuantityTxt6 = text.addTextInstance (GameplayManager.Instance.AddComma(celestsOffer50.Amount), 0f, 0f, _fontScale);
		celestOfferQuantityTxt6.parentUIObject = celestOfferTxt6;
		celestOfferQuantityTxt6.positionFromTopLeft (0.8f, 0.2f);
		celestOfferQuantityTxt6.color = new Color (0.8f, 0.5f, 0f, 1f);
		CelestsTextUI.Add (celestOfferQuantityTxt6);

		UITextInstance celestOfferPriceTxt6 = text.addTextInstance (GameplayManager.Instance.AddComma(celestsOffer50.Price), 0f, 0f, _fontScale);
		celestOfferPriceTxt6.positionFromTopLeft (0.55f, 0.57f);
		celestOfferPriceTxt6.color = _color02;
		CelestsTextUI.Add (celestOfferPriceTxt6);

		UIButton celestOffer06MeedIcon = UIButton.create(Menus_SheetManager, UIDictionary.Instance._meedStr, UIDictionary.Instance._meedStr, 0, 0);
		celestOffer06MeedIcon.scale = new Vector3 (0.7f, 0.7f, 1f);
		celestOffer06MeedIcon.parentUIObject = celestOfferPriceTxt6;
		celestOffer06MeedIcon.positionFromCenter (0f, 0.7f);
		celestOffer06MeedIcon.disabled = true;
		CelestOffersUI.Add (celestOffer06MeedIcon);

		UIButton celestOffer06BtnFrame = UIButton.create(Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		celestOffer06BtnFrame.positionFromTopLeft (0.52f, 0.54f);
		celestOffer06BtnFrame.onTouchUpInside += (UIButton sender) => 
		{
			ProcessCelestTransaction(celestsOffer50);
		};
		celestOffer06BtnFrame.onTouchDown += (UIButton sender) => 
		{
			TouchDownText(celestOfferPriceTxt6, 1.1f);
		};
		celestOffer06BtnFrame.onTouchUp += (UIButton sender) => 
		{
			TouchUpText(celestOfferPriceTxt6, 1f, _color02);
		};
		CelestOffersUI.Add (celestOffer06BtnFrame);

		// Hides the celest page and the header.
		ShowCelestOffers (false);

		// MESSAGE

		string[] messagesIcons = new string[_listOfMeedsOffer.Length];
		// Image names are copied in array order, so icon state i is offer i's image, which
		// PurchaseMeedsSuccessful selects by id.
		for(int i=0; i<messagesIcons.Length; i++)
		{
			messagesIcons[i] = _listOfMeedsOffer[i].ImageName;
		}
		_messageIcons = UIStateSprite.create (Offers_SheetManager, messagesIcons, 0, 0);
		_messageIcons.positionFromCenter (-0.15f, 0f);

		MessageUI = new List<UIButton> ();
		MessageTextUI = new List<UITextInstance> ();

		// The corner pieces are decoration and disabled, but they belong to MessageUI so they show
		// and hide with the panel.
		UIButton messageUpper = UIButton.create (Menus_SheetManager, UIDictionary.Instance._cornerUpper, UIDictionary.Instance._cornerUpper, 0, 0);
		messageUpper.positionFromCenter (GameplayManager.Instance.MESSAGE_UPPER_CO_Y_OFFSET, GameplayManager.Instance.MESSAGE_UPPER_CO_X_OFFSET);
		messageUpper.highlightedTouchOffsets = new UIEdgeOffsets (30);
		messageUpper.disabled = true;
		MessageUI.Add (messageUpper);

		UIButton messageLower = UIButton.create (Menus_SheetManager, UIDictionary.Instance._cornerLower, UIDictionary.Instance._cornerLower, 0, 0);
		messageLower.positionFromCenter (GameplayManager.Instance.MESSAGE_LOWER_CO_Y_OFFSET, GameplayManager.Instance.MESSAGE_LOWER_CO_X_OFFSET);
		messageLower.highlightedTouchOffsets = new UIEdgeOffsets (30);
		messageLower.disabled = true;
		MessageUI.Add (messageLower);

		// The body starts empty; each result method writes it before showing the panel.
		UITextInstance messageTxt1 = text.addTextInstance (string.Empty, 0f, 0f, _fontScale);
		messageTxt1.positionFromCenter (0f, 0f);
		messageTxt1.color = _color01;
		MessageTextUI.Add (messageTxt1);

		UITextInstance messageTxt2 = text.addTextInstance ("Done", 0f, 0f, _fontScale);
		messageTxt2.positionFromCenter (0.13f, 0f);
		MessageTextUI.Add (messageTxt2);

		// Done dismisses the message and reopens an offers page through StopProcessingTransaction.
		UIButton processDoneBtn = UIButton.create (Menus_SheetManager, UIDictionary.Instance._BtnBG_N_Str, UIDictionary.Instance._BtnBG_P_Str, 0, 0);
		processDoneBtn.scale = new Vector3 (0.7f, 0.7f, 1f);
		processDoneBtn.positionFromCenter (0.13f, 0f);
		processDoneBtn.highlightedTouchOffsets = new UIEdgeOffsets (30);
		processDoneBtn.onTouchUpInside += (UIButton sender) => 
		{
			StopProcessingTransaction();
		};
		processDoneBtn.onTouchDown += (UIButton obj) => 
		{
			TouchDownText(messageTxt2, 1.1f);
		};
		processDoneBtn.onTouchUp += (UIButton obj) => 
		{
			TouchUpText(messageTxt2, 1f, Color.white);
		};
		MessageUI.Add (processDoneBtn);

		// The panel starts hidden, and this call also keeps the processing label hidden.
		DisplayMessageUI (false);
	}

	/// <summary>
	/// Press effect: switches to the highlight colour and scales relative to the base, e.g. 0.6 *
	/// 1.1 = 0.66.
	/// </summary>
	void TouchDownText(UITextInstance text, float newScaleFactor)
	{
		text.color = _color01;
		text.textScale = _fontScale * newScaleFactor;
	}
	
	/// <summary>
	/// Release effect: the caller passes the label's normal colour, since the back and Done labels
	/// are white and prices use _color02.
	/// </summary>
	void TouchUpText(UITextInstance text, float originalScaleFactor, Color color)
	{
		text.color = color;
		text.textScale = _fontScale * originalScaleFactor;
	}

	/// <summary>
	/// Hides the meed page, header included, and shows the wait text before asking
	/// InAppPurchasesManager for product id. This method returns without waiting; the result is
	/// displayed by the public result methods below, and the credit is applied by
	/// RewardPurchasedMeeds.
	/// </summary>
	void ProcessMeedTransaction(int id)
	{
		ShowMeedOffers (false);
		ProcessingTxt.text = "Processing Purchase\n\n       Please Wait...";
		ProcessingTxt.hidden = false;
		InAppPurchasesManager.Instance.PurchaseProduct (id);
	}

	/// <summary>
	/// Closes the message panel and the wait text, then reopens an offers page chosen by
	/// SUB_GAME_STATE: BuyCelests gives the celest page, and BuyMeeds or any other state gives the
	/// meed page.
	/// </summary>
	public void StopProcessingTransaction()
	{
		ProcessingTxt.hidden = true;
		DisplayMessageUI (false);
		if (GameplayManager.Instance.SUB_GAME_STATE == GameplayManager.SubGameState.BuyMeeds) 
		{
			ShowMeedOffers (true);
		} 
		else if (GameplayManager.Instance.SUB_GAME_STATE == GameplayManager.SubGameState.BuyCelests) 
		{
			ShowCelestOffers (true);
		} 
		else 
		{
			ShowMeedOffers (true);
		}
	}

	/// <summary>
	/// Credits the pack at the given index, e.g. id 2 adds 2000 meeds. An id outside 0 to 5 throws
	/// IndexOutOfRangeException.
	/// </summary>
	public void RewardPurchasedMeeds(int id)
	{
		RewardMeeds (_listOfMeedsOffer [id].Amount);
	}

	/// <summary>
	/// Pays Price in meeds and grants Amount celests, e.g. 500 meeds for 12000 celests. The meed
	/// total is refreshed here because SpendMeeds leaves the label alone. On failure the celest
	/// page closes, SUB_GAME_STATE becomes BuyCelests, which makes StopProcessingTransaction reopen
	/// the celest page, and GameplayManager shows its not-enough-meeds screen.
	/// </summary>
	void ProcessCelestTransaction(VirtualCurrencyOffer vOffer)
	{
		if (SpendMeeds (vOffer.Price)) 
		{
			TotalMeedsTxt.text = GameplayManager.Instance.AddComma(MEEDS_VALUE);
			RewardCelests (vOffer.Amount);
		} 
		else 
		{
			GameplayManager.Instance.DisplayCelestOffersUI(false);
			GameplayManager.Instance.SUB_GAME_STATE = GameplayManager.SubGameState.BuyCelests;
			GameplayManager.Instance.DisplayNotEnoughMeedsUI(true);
		}
	}

	// MESSAGE
	void DisplayMessageUI(bool val)
	{
		// Toggles both message lists and the offer image together. The processing label is hidden
		// in both cases because the panel takes its place.
		for(int i=0; i<MessageUI.Count; i++)
		{
			MessageUI [i].hidden = !val;
		}
		
		for(int i=0; i<MessageTextUI.Count; i++)
		{
			MessageTextUI [i].hidden = !val;
		}

		_messageIcons.hidden = !val;
		ProcessingTxt.hidden = true;
	}

	/// <summary>
	/// Writes the thank-you text with the offer title and selects the image state by the same id.
	/// Crediting the meeds is separate, in RewardPurchasedMeeds.
	/// </summary>
	public void PurchaseMeedsSuccessful(int id)
	{
		MessageTextUI [0].text = "Thank you for purchasing\n\n" + _listOfMeedsOffer[id].Title;
		_messageIcons.state = id;
		DisplayMessageUI (true);
	}

	/// <summary>
	/// Shows the panel, then hides the offer image again, because DisplayMessageUI(true) would
	/// otherwise show whichever state was last selected.
	/// </summary>
	public void PurchasePurchaseMeedsFailed()
	{
		MessageTextUI [0].text = "Purchasing process failed...\n\nPlease try again later.";
		DisplayMessageUI (true);
		_messageIcons.hidden = true;
		ProcessingTxt.hidden = true;
	}

	/// <summary>
	/// Same layout as the failure message; only the body text differs.
	/// </summary>
	public void NoInternetConnection()
	{
		MessageTextUI [0].text = "No internet access...\n\nPlease try again later.";
		DisplayMessageUI (true);
		_messageIcons.hidden = true;
		ProcessingTxt.hidden = true;
	}
	
	/// <summary>
	/// Returns the currency's Spend result and leaves the labels alone, so callers refresh
	/// TotalMeedsTxt themselves, as ProcessCelestTransaction does.
	/// </summary>
	public bool SpendMeeds(int price)
	{
		return _meeds.Spend (price);
	}
	
	/// <summary>
	/// The label and GameplayManager's display are updated only when Reward reports success. The
	/// result is returned so callers can react to a refusal.
	/// </summary>
	public bool RewardMeeds(int val)
	{
		bool completed = _meeds.Reward (val);
		if (completed) 
		{
			TotalMeedsTxt.text = GameplayManager.Instance.AddComma(MEEDS_VALUE);
			GameplayManager.Instance.UpdateMeedAndCelestValue();
		}
		
		return completed;
	}
	
	/// <summary>
	/// Like SpendMeeds, this does not refresh the celest label.
	/// </summary>
	public bool SpendCelests(int price)
	{
		return _celests.Spend (price);
	}
	
	/// <summary>
	/// Mirror of RewardMeeds for celests, refreshing TotalCelestsTxt on success.
	/// </summary>
	public bool RewardCelests(int val)
	{
		bool completed = _celests.Reward (val);
		if (completed) 
		{
			TotalCelestsTxt.text = GameplayManager.Instance.AddComma(CELESTS_VALUE);
			GameplayManager.Instance.UpdateMeedAndCelestValue();
		}
		
		return completed;
	}
	
	/// <summary>
	/// Shows or hides the shared header. The totals are rewritten only when showing, so a hidden
	/// total can hold an old value until the header is shown again.
	/// </summary>
	void DisplayOffersUI(bool val)
	{
		for (int i=0; i<OffersUI.Count; i++) 
		{
			OffersUI[i].hidden = !val;
		}
		
		TotalMeedsTxt.hidden = !val;
		if (val) 
		{
			TotalMeedsTxt.text = GameplayManager.Instance.AddComma(MEEDS_VALUE);
		}

		TotalCelestsTxt.hidden = !val;
		if (val) 
		{
			TotalCelestsTxt.text = GameplayManager.Instance.AddComma(CELESTS_VALUE);
		}
		
	}
	
	/// <summary>
	/// The header and the meed page share the val flag, so ShowMeedOffers(false) also hides the
	/// header even while the celest page is open.
	/// </summary>
	public void ShowMeedOffers(bool val)
	{
		DisplayOffersUI(val);
		
		for(int i=0; i<MeedOffersUI.Count; i++)
		{
			MeedOffersUI [i].hidden = !val;
		}

		for(int i=0; i<MeedsTextUI.Count; i++)
		{
			MeedsTextUI [i].hidden = !val;
		}
	}

	/// <summary>
	/// Same as ShowMeedOffers for the celest page. When switching pages, callers hide one page
	/// before showing the other so the header stays visible.
	/// </summary>
	public void ShowCelestOffers(bool val)
	{
		DisplayOffersUI(val);
		
		for(int i=0; i<CelestOffersUI.Count; i++)
		{
			CelestOffersUI [i].hidden = !val;
		}
		
		for(int i=0; i<CelestsTextUI.Count; i++)
		{
			CelestsTextUI [i].hidden = !val;
		}
	}
}
