/*
 * Drives the game from startup to its main menu with the GhulTest helpers, then checks what each
 * menu screen shows and what state it leaves behind. A test taps visible UI elements found by text
 * or sprite file name and steps frames so timed work can run. It then asserts on singletons such
 * as GameplayManager, VirtualCurrencyManager and TrophiesManager. Purchases, sharing and trophies
 * are judged both by the message on screen and by the stored currency or preference value. The
 * last test uses a VirtualCurrency wallet on its own, without starting the game.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The game through the example's scene, from the start to the main menu and its screens.
public class MenuTests : GhulTest
{
    [Fact]
    public void TheLogosShowInOrderThenTheMainMenu()
    {
        StartGame();
        // Holds each logo line in the order it first appears. A logo that stays up for many frames
        // is recorded once.
        var logos = new List<string>();
        // Samples one screen description per frame for 400 frames. The assertion below needs all
        // four logos to appear within that span.
        for (int i = 0; i < 400; i++)
        {
            // Takes the first description line that starts with "gui texture". It is null on
            // frames where no GUI texture is drawn.
            var logo = Host.DescribeScreen().Split('\n').FirstOrDefault(l => l.StartsWith("gui texture"));
            // A line is appended only when it differs from the last one recorded. An earlier logo
            // that returned after another would be listed a second time.
            if (logo != null && (logos.Count == 0 || logos[logos.Count - 1] != logo)) logos.Add(logo);
            Frames(1);
        }
        // Substring(12, ...) drops the 12-character "gui texture " prefix and cuts at " at ". For
        // example, "gui texture GHUL 1 at 0,0 960x640" yields "GHUL 1".
        Assert.Equal(new[] { "SYTERIO", "DS", "GHUL 1", "GHUL 1 BW" }, logos.Select(l => l.Substring(12, l.IndexOf(" at ") - 12)));
        Assert.True(Shows("Play") && Shows("Missions") && Shows("Options"));
        Assert.Equal("MainMenuCamera", Camera.main.name);
        Assert.Equal(GameplayManager.MainGameState.MainMenu, GameplayManager.Instance.MAIN_GAME_STATE);
    }

    [Fact]
    public void APurchaseIsAnsweredUnpaidUnlessTheStoreSaysPaid()
    {
        ReachMainMenu();
        Tap(OnScreen(UIDictionary.Instance._meedsBtnNormal));
        Tap(OnScreen("$0.99"));
        // Two frames give the purchase time to settle. With no answer from the store, the failure
        // message shows and no meeds are credited.
        Frames(2);
        Assert.True(Shows("Purchasing process failed...\n\nPlease try again later."));
        Assert.Equal(0, VirtualCurrencyManager.Instance.MEEDS_VALUE);

        // Only once the store answers paid for request 0 does the balance move from 0 to 200 and
        // the thank-you text appear.
        InAppPurchasesManager.Instance.StoreAnswersPaid(0);
        Assert.Equal(200, VirtualCurrencyManager.Instance.MEEDS_VALUE);
        Assert.True(Shows("Thank you for purchasing\n\nColades of Meeds"));
    }

    [Fact]
    public void ACelestOfferWithoutEnoughMeedsOffersToBuyMeeds()
    {
        ReachMainMenu();
        Tap(OnScreen(UIDictionary.Instance._celestsBtnNormal));
        // Chooses the offer button that uses the shared button background and whose screen rect y
        // is below 100. This singles out one offer among the buttons drawn with that background.
        Tap(UIToolkit.Visible().OfType<UIButton>().First(b => b.filename == UIDictionary.Instance._buttonBGStr && b.screenRect.y < 100));
        Assert.True(Shows("Not Enough Meeds"));
        // Buy Meeds switches the sub-state to the meeds store, not the main state.
        Tap(OnScreen("Buy Meeds"));
        Assert.Equal(GameplayManager.SubGameState.BuyMeeds, GameplayManager.Instance.SUB_GAME_STATE);
        Assert.True(Shows("Colades of Meeds"));
    }

    [Fact]
    public void ATrophyIsCompletedByItsReportAndKept()
    {
        ReachMainMenu();
        var soldierTrophy = TrophiesManager.Instance.ListOfTrophies[0];
        Assert.Equal(0, soldierTrophy.Status);
        // Reporting one hunted soldier moves this trophy's status from 0 to 1.
        GameplayManager.Instance.ReportHuntedSoldier(0);
        Assert.Equal(1, soldierTrophy.Status);
        PlayerPrefs.Path = PrefsFile; // read again from the file
        // Reading the key after the prefs are reloaded shows that the completion was written out,
        // not only held in memory.
        Assert.Equal(1, PlayerPrefs.GetInt("trophie1000Status"));
    }

    [Fact]
    public void SharingATrophyFailsWithoutASignInAndSaysSo()
    {
        ReachMainMenu();
        // The trophy is completed before Missions is opened. The share text is then found by its
        // "Share +" prefix.
        GameplayManager.Instance.ReportHuntedSoldier(0);
        Tap(OnScreen("Missions"));
        Tap(UIToolkit.Visible().OfType<UITextInstance>().First(t => t.text.StartsWith("Share +")));
        Assert.True(Shows("Sharing Trophie\n\n    Please Wait..."));
        // The two frames let the share attempt finish. Without a sign-in it reports failure and
        // the meeds balance stays 0.
        Frames(2);
        Assert.True(Shows("Faild to Share Trophie...\nPlease Try Again later"));
        Assert.Equal(0, VirtualCurrencyManager.Instance.MEEDS_VALUE);
    }

    [Fact]
    public void OptionsSwitchTheSoundAndTheController()
    {
        ReachMainMenu();
        Tap(OnScreen("Options"));
        Tap(OnScreen("Sound: On"));
        Assert.True(Shows("Sound: Off"));
        // Turning sound off is applied at once through the global listener volume.
        Assert.Equal(0f, AudioListener.volume);
        Tap(OnScreen("Controller: Tilt"));
        Assert.True(Shows("Controller: Joystick"));
        // The controller switch both relabels the button and sets GameplayManager.controlStr.
        Assert.Equal("Joystick", GameplayManager.Instance.controlStr);
        Tap(OnScreen("Back"));
        Assert.True(Shows("Play"));
    }

    [Fact]
    public void InfoScrollsTheCreditsOverACrossFadingBackgroundAndOpensAgainAfterBack()
    {
        ReachMainMenu();
        Tap(OnScreen("Options"));
        Tap(OnScreen("Info"));
        // The material is kept so both texture slots of the cross-fade can be read over time.
        var background = InfoCameraManger.Instance.BGRenderer.material;
        var seen = new HashSet<string>();
        // Takes four samples 125 frames apart. The null-conditional adds null to the set when a
        // slot has no texture.
        for (int i = 0; i < 4; i++)
        {
            Frames(125);
            seen.Add(background.GetTexture("_MainTex")?.name);
            seen.Add(background.GetTexture("_Texture2")?.name);
        }
        // Superset passes only if seen holds all three background names; extra entries such as
        // null are allowed.
        Assert.Superset(new HashSet<string> { "0", "1", "2" }, seen);
        Frames(400);
        var credits = UIToolkit.Visible().OfType<UITextInstance>().First(t => t.text.StartsWith("Developed & Published by Mimemex"));
        // Screen y is sampled twice 60 frames apart. A smaller later value means the credits
        // moved, as the test name says they scroll.
        float top = credits.screenRect.y;
        Frames(60);
        Assert.True(credits.screenRect.y < top);
        Assert.Empty(Debug.Errors);

        // Going back and opening Info again must restart the screen without logging errors for
        // another 300 frames.
        Tap(OnScreen("Back"));
        Assert.True(Shows("Info") && Shows("Sound: On"));
        Tap(OnScreen("Info"));
        Frames(300);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void AWalletRefusesToGoBelowZeroOrToRewardNothing()
    {
        var wallet = new VirtualCurrency("Meeds", 0);
        // A reward of 0 is refused. Spending 31 out of 30 fails and leaves the balance untouched,
        // so spending exactly 30 then brings it to 0.
        Assert.False(wallet.Reward(0));
        Assert.True(wallet.Reward(30));
        Assert.False(wallet.Spend(31));
        Assert.True(wallet.Spend(30));
        Assert.Equal(0, wallet.VALUE);
    }
}
