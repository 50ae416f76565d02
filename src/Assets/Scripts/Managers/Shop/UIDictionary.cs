/*
 * A component of sprite file names, one public string field each, which other code reads through
 * the static Instance. Unity serializes public fields, so a saved scene could hold other values.
 * GhulScene only adds the component without setting any field, so the defaults written here are
 * the ones used.
 */
using UnityEngine;

// The sprite file names of the game's sheets.
public class UIDictionary : MonoBehaviour {

	/// <summary>
	/// Null until Awake runs; if a second UIDictionary wakes later, it replaces this one.
	/// </summary>
	public static UIDictionary Instance;

	/// <summary>
	/// _BtnBG_N_Str and _buttonBGStr both hold "ButtonBG.png", so either one names the same sprite.
	/// </summary>
	public string _BtnBG_N_Str = "ButtonBG.png";
	public string _BtnBG_P_Str = "ButtonBG_P.png";
	public string _buttonBGStr = "ButtonBG.png";
	public string _celestStr = "Celest.png";
	public string _meedStr = "Coin.png";
	public string _celestsBtnNormal = "CelestsBtn.png";
	public string _celestsBtnPressed = "CelestsBtn_P.png";
	public string _meedsBtnNormal = "MeedsBtn.png";
	public string _meedsBtnPressed = "MeedsBtn_P.png";
	public string _cornerUpper = "CornerUpper.png";
	public string _cornerLower = "CornerLower.png";
	public string _engineDotStr = "EngineDot.png";
	public string _healthDotStr = "HealthDot.png";
	public string _healthEngineBarsStr = "HealthEngineBars.png";
	public string _fireNStr = "Fire.png";
	public string _firePStr = "Fire_P.png";
	public string _joystickNStr = "Joystick.png";
	public string _joystickPStr = "Joystick_P.png";
	public string _iconCelests = "IconCelests.png";
	public string _iconJett = "IconJett.png";
	public string _iconSoldierRed = "IconSoldierRed.png";
	public string _offerArrowStr = "OfferArrow.png";
	public string _offerBtnNStr = "OfferBtn.png";
	public string _offerBtnPStr = "OfferBtn_P.png";
	public string _meedOffer01Str = "MeedOffer01.png";
	public string _meedOffer02Str = "MeedOffer02.png";
	public string _meedOffer03Str = "MeedOffer03.png";
	public string _meedOffer04Str = "MeedOffer04.png";
	public string _meedOffer05Str = "MeedOffer05.png";
	public string _meedOffer06Str = "MeedOffer06.png";
	public string _celestOffer01Str = "CelestOffer01.png";
	public string _celestOffer02Str = "CelestOffer02.png";
	public string _celestOffer03Str = "CelestOffer03.png";
	public string _celestOffer04Str = "CelestOffer04.png";
	public string _wOffer00Str = "WOffer00.png";
	public string _wOffer01Str = "WOffer01.png";
	public string _wOffer02Str = "WOffer02.png";
	public string _wOffer03Str = "WOffer03.png";
	public string _wOffer04Str = "WOffer04.png";
	public string _wOffer05Str = "WOffer05.png";
	public string _wOffer06Str = "WOffer06.png";

	/// <summary>
	/// Instance is set here on wake, so it can be read from the first frame after GhulScene.Build.
	/// </summary>
	void Awake(){
		Instance = this;
	}
}
