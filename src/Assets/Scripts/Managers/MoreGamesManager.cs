/*
 * Builds a "more games" panel and shows or hides it on request. Initialization creates a
 * horizontal scrollable row with one button per store link, a title text and a wide background
 * button, and then hides them all. DisplayMoreGamesUI only works after Initialization, because the
 * three elements it changes are created there. When the panel is hidden, the row is also moved
 * off-screen, and showing it puts the row back at the position saved in _defaultPos.
 */
using UnityEngine;

public class MoreGamesManager : MonoBehaviour 
{
	public UIToolkit MoreGameSheet_SheetManager, TextSheetManager, Menus_SheetManager;
	private UIButton MoreGamesBtn;
	private UITextInstance MoreGamesTitle;
	private UIScrollableHorizontalLayout MoreGame_ScrollableUI;
	/// <summary>
	/// Row position worked out in Initialization. It is restored each time the panel is shown.
	/// </summary>
	private Vector3 _defaultPos;
	
	public static MoreGamesManager Instance;
	
	void Awake()
	{
		Instance = this;
	}
	
	public void Initialization()
	{
		string[] gamesLinks = {
			"https://play.google.com/store/apps/details?id=com.syterio.PuffOut", 
			"https://play.google.com/store/apps/details?id=mimemex.com.ArcadeGame.cocktailMania",
			"https://play.google.com/store/apps/details?id=com.mimemex.Dominoes",	
			"https://play.google.com/store/apps/details?id=com.mimemex.Trix",
			"https://play.google.com/store/apps/details?id=com.syterio.mine",
			"https://play.google.com/store/apps/details?id=com.mimemex.Tarneeb",
			"https://play.google.com/store/apps/details?id=com.mimemex.DingDang",
			"https://play.google.com/store/apps/details?id=com.mimemex.arribaworld"
		};
		MoreGame_ScrollableUI = new UIScrollableHorizontalLayout(10);
		MoreGame_ScrollableUI.beginUpdates();
		
		// Button height scales with the UI, so 50 becomes 100 when UI.scaleFactor is 2.
		float buttonSize = 50 * UI.scaleFactor;
		// The row spans about 71% of the screen width, so a 1400 px wide screen gives a 1000 px
		// row.
		float totalSize = Screen.width / 1.4f;

		MoreGame_ScrollableUI.setSize(totalSize, buttonSize);
		
		// X centres the row, so (1400 - 1000) / 2 gives 200. Y is -Screen.height plus 1.5 button
		// heights, which places the row just above the bottom edge.
		_defaultPos = new Vector3((Screen.width - totalSize) / 2, -Screen.height + buttonSize * 1.5f, 0);
		MoreGame_ScrollableUI.position = _defaultPos;
		
		MoreGame_ScrollableUI.zIndex = 3;
		
		for(int i = 0; i < gamesLinks.Length; i++)
		{
			// Builds a two-digit sprite name: i = 0 gives "game01.png" and i = 9 gives
			// "game10.png". The sheet needs one such sprite for each link.
			string spriteNameNormal = "game";
			if (i < 9) spriteNameNormal += "0";
			UIButton btn = UIButton.create(MoreGameSheet_SheetManager, spriteNameNormal + (i + 1) + ".png", spriteNameNormal + (i + 1) + ".png", 0, 0);
			// Copies the index so that each handler captures its own value. The for-loop variable
			// is shared across iterations, so after the loop it would equal gamesLinks.Length and
			// index past the array.
			int x = i;
			btn.onTouchUpInside += (sender) => { FlurryAnalytics.Instance().LogEvent("MoreGames"); Application.OpenURL(gamesLinks[x]); };
			MoreGame_ScrollableUI.addChild(btn);
		}
		MoreGame_ScrollableUI.endUpdates();
		
		// Text scale steps up with the larger screen side: 2048 or more gives 0.8, over 1280 gives
		// 0.6, over 1024 gives 0.5, and anything else stays 0.4. For example, 1920x1080 gives 0.6.
		float textScale = 0.4f;
		if(Screen.width >= 2048 || Screen.height >= 2048)
		{
			textScale = 0.8f;
		}
		else if(Screen.width > 1280 || Screen.height > 1280)
		{
			textScale = 0.6f;
		}
		else if(Screen.width > 1024 || Screen.height > 1024)
		{
			textScale = 0.5f;
		}
		
		UIText uiText = new UIText(TextSheetManager, "prototype", "prototype.png");
		
		MoreGamesTitle = uiText.addTextInstance("More Games", 0, 0, textScale);
		// Title sits at 40% of the left margin and two button heights up, so a 400 px margin puts
		// it at x 160.
		MoreGamesTitle.position = new Vector3((Screen.width - totalSize) * 0.4f, -Screen.height + buttonSize * 2.0f , 0);
		
		MoreGamesBtn = UIButton.create(Menus_SheetManager, UIDictionary.Instance._buttonBGStr, UIDictionary.Instance._buttonBGStr, 0, 0);
		// Stretches the background sprite into a wide bar placed above the row, aligned with the
		// row's left edge.
		MoreGamesBtn.localScale = new Vector3(16, 14, 1);
		MoreGamesBtn.position = new Vector3((Screen.width - totalSize) / 2 , -Screen.height + buttonSize * 2.4f, 0);
		MoreGamesBtn.onTouchUpInside += (sender) => { Application.OpenURL("https://play.google.com/store/apps/developer?id=Mimemex"); };
		
		// The panel starts hidden until a caller asks for it.
		DisplayMoreGamesUI(false);
	}

	public void DisplayMoreGamesUI(bool val)
	{
		MoreGamesTitle.hidden = !val;
		MoreGamesBtn.hidden = !val;
		MoreGame_ScrollableUI.hidden = !val;
		
		if(val)
		{
			MoreGame_ScrollableUI.position = _defaultPos;
		}
		else
		{
			// Besides hiding the row, this moves it to twice the screen size in both axes, which
			// is outside the visible screen.
			MoreGame_ScrollableUI.position = new Vector3(Screen.width * 2, Screen.height * 2, 0); 
		}		
	}
}
