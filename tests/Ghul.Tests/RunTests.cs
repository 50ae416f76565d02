/*
 * Starts runs from the main menu with a fixed random seed and checks the track, the player,
 * demons, pickups, shop offers and camera effects as frames pass. Play stores the first-run flags
 * in PlayerPrefs before the menu is reached, so tapping Play enters RunGame directly. The seed set
 * there shapes what the track produces, which is why some tests pass their own. RideUntil steps
 * frames until a condition holds. Tests then act through Program.Trigger, Program.Hit and
 * Program.Run or call manager methods directly. They assert on singleton state, on visible HUD
 * sprites and on Debug.Errors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A run on the track, started with Play as a returning player would (the first run's tutorial seen).
public class RunTests : GhulTest
{
    static GameplayManager Game { get { return GameplayManager.Instance; } }
    static Transform Rider { get { return Player.Instance.MY_TRANSFORM; } }
    /// <summary>
    /// Reads health from the HUD as the number of visible health-dot sprites, so a lost hit shows
    /// as one dot fewer.
    /// </summary>
    static int Health() { return UIToolkit.Visible().Count(o => o is UISprite s && s.filename == UIDictionary.Instance._healthDotStr); }

    void Play(int seed = 7)
    {
        // Both flags are stored before ReachMainMenu, so the game already finds them when the run
        // starts.
        PlayerPrefs.SetInt("DisplayJetEngineBarNotification", 1);
        PlayerPrefs.SetInt("IsFirstStageToPlay", 1);
        // Seeding before the menu makes the track and enemies repeat from run to run for the same
        // seed.
        UnityEngine.Random.seed = seed;
        ReachMainMenu();
        Tap(OnScreen("Play"));
        Assert.Equal(GameplayManager.MainGameState.RunGame, Game.MAIN_GAME_STATE);
    }

    // Rides until the condition holds, at most the given frames.
    static bool RideUntil(System.Func<bool> condition, int frames)
    {
        // Stops stepping as soon as the condition holds. The final check also covers the state
        // after the last frame, so a budget of 0 tests once without advancing.
        for (int i = 0; i < frames && !condition(); i++) Frames(1);
        return condition();
    }

    [Fact]
    public void PlayStartsARunThatPauseStopsForEverySubscriberAndMainMenuEnds()
    {
        Play();
        Assert.True(Player.Instance.IS_ALIVE);
        Assert.Equal("Main Camera", Camera.main.name);
        float z = Rider.position.z;
        Frames(120);
        // In 120 frames the rider must advance more than 10 units along z.
        Assert.True(Rider.position.z > z + 10f);

        Tap(OnScreen("Pause"));
        Assert.Equal(GameplayManager.MainGameState.PauseGame, Game.MAIN_GAME_STATE);
        Assert.False(Player.Instance.ENABLED);
        Assert.False(CameraManager.Instance.ENABLED);
        var at = Rider.position;
        Frames(60);
        // While paused, neither the player nor the camera updates, so the position is identical 60
        // frames later.
        Assert.Equal(at, Rider.position);

        Tap(OnScreen("Resume"));
        Assert.True(Player.Instance.ENABLED && CameraManager.Instance.ENABLED);
        Tap(OnScreen("Pause"));
        Tap(OnScreen("Main Menu"));
        Assert.Equal(GameplayManager.MainGameState.MainMenu, Game.MAIN_GAME_STATE);
        Assert.True(Shows("Play"));
        // Leaving for the menu deactivates the player object.
        Assert.False(Player.Instance.gameObject.activeSelf);

        Tap(OnScreen("Play"));
        // After a second Play, no piece in the new run's list may be flagged IS_FREE.
        Assert.DoesNotContain(SinglePieceManager.Instance.GetSinglePieceList(), p => p.GetComponent<StagePieceInfo>().IS_FREE);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void CoinsTouchedAreCollected()
    {
        Play();
        // Recycler 0 hands out celests and recycler 1 meeds. Placing the pooled coin on the rider
        // lets Trigger report the contact by name.
        var celest = CoinManager.Instance.GetCoinRecyclers()[0].NEXT_FREE;
        celest.transform.position = Rider.position;
        Assert.Equal("player touched 0(Clone)", Program.Trigger("Coin"));
        Assert.Equal(1, Game.GetCollectedCelests());
        // A collected coin is deactivated, which returns it to its recycler.
        Assert.False(celest.activeSelf);

        var meed = CoinManager.Instance.GetCoinRecyclers()[1].NEXT_FREE;
        meed.transform.position = Rider.position;
        Program.Trigger("Coin");
        Assert.Equal(1, VirtualCurrencyManager.Instance.MEEDS_VALUE);
    }

    [Fact]
    public void HittingAnObstacleLowersHealthAndDeathBanksTheCelestsAndOffersARevive()
    {
        Play();
        // Sets the run's collected celests to 3. Death later banks them, so the celest balance
        // reads 3.
        Game.ResetCollectedCelests(3);
        // Waits up to 1200 frames for the revive phase to be over and for an obstacle to exist. A
        // hit is tested only after both hold.
        Assert.True(RideUntil(() => !Player.Instance.IS_REVIVINING && Host.FindWithTag("Obstacle").Length > 0, 1200));
        Frames(2);
        int health = Health();
        Program.Trigger("Obstacle");
        Assert.True(Health() < health);

        Player.Instance.PlayerIsDead();
        // About 300 frames after PlayerIsDead, the game is in ReviveGame.
        Frames(300);
        Assert.Equal(GameplayManager.MainGameState.ReviveGame, Game.MAIN_GAME_STATE);
        Assert.Equal(3, VirtualCurrencyManager.Instance.CELESTS_VALUE);
        Tap(OnScreen("Revive"));
        Assert.Equal(GameplayManager.MainGameState.RunGame, Game.MAIN_GAME_STATE);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void ADemonShotDeadIsReported()
    {
        Play();
        Assert.True(RideUntil(() => DemonManager.Instance.GetDemonsList().Count > 0, 3000));
        Frames(2);
        var demon = DemonManager.Instance.GetDemonsList()[0];
        // Each shot holds a touch at 480,600 for 2, then reports a hit on Enemy. The loop ends
        // once the demon is deactivated, or after 100 shots.
        for (int shots = 0; demon.activeSelf && shots < 100; shots++)
        {
            Program.Run(new[] { "hold", "480", "600", "2" });
            Program.Run(new[] { "hit", "Enemy" });
        }
        Assert.False(demon.activeSelf);
        // The kill counts in RUN_HUNTED_DEMONS and in the HUD label.
        Assert.Equal(1, Game.RUN_HUNTED_DEMONS);
        Assert.True(Shows("Demons 1"));
    }

    // The rider never fires here, so every bullet that flies is a demon's.
    [Fact]
    public void DemonsComeNearAndAttackARiderHeldOnTheTrack()
    {
        Play(22);
        int health = Health();
        // Seed 22 produces a demon that fires within 1200 frames. Any bullet found is that
        // demon's.
        Assert.True(RideUntil(() => Object.FindObjectsOfType(typeof(WeaponBullet)).Length > 0, 1200));
        // Hit resolves the bullets touching the player. Its message ends with the count, and
        // health drops by at least one dot.
        Assert.EndsWith("bullets touched Player", Program.Hit("Player"));
        Assert.True(Health() < health);
        Assert.Equal("nothing tagged Player", Program.Trigger("Player"));

        health = Health();
        // A second attack must land within 2400 frames. The rider's y stays between -5.1 and -4.9,
        // so it is still on the track.
        Assert.True(RideUntil(() => Health() < health, 2400));
        Assert.InRange(Rider.position.y, -5.1f, -4.9f);
        Assert.Empty(Debug.Errors);
    }

    static Brigadier BrigadierAtTheRider()
    {
        // Instantiates the prefab from Resources and casts it to GameObject to get its Brigadier
        // component.
        var brigadier = ((GameObject)Object.Instantiate(Resources.Load("_Demons/Brigadier/1"))).GetComponent<Brigadier>();
        // The target and texture are set by hand because this Brigadier is not spawned by
        // DemonManager.
        brigadier.TARGET_TRANSFORM = Rider;
        brigadier.MY_TEXTURE = (Texture2D)GhulResourcesManager.Instance.ASSET_BUNDLE.Load("Brigadier0");
        // One frame lets the new object run its startup before the caller uses it.
        Frames(1);
        return brigadier;
    }

    [Fact]
    public void ABrigadiersShockWaveOnThePlayerTwirlsTheCameraForFiveSeconds()
    {
        Play();
        var brigadier = BrigadierAtTheRider();
        // Launching the secondary weapon directly fires the shock wave without waiting for the
        // Brigadier's attack cycle.
        brigadier.transform.Find("Body/SecondaryWeapon").GetComponent<Weapon>().Launch();
        Assert.Equal("1 bullets touched Player", Program.Hit("Player"));
        var overlay = Camera.main.GetComponent<ScreenOverlay>();
        var twirl = Camera.main.GetComponent<TwirlEffect>();
        Assert.True(overlay.enabled && twirl.enabled);
        // After 310 frames, both the overlay and the twirl have turned off.
        Frames(310);
        Assert.False(overlay.enabled || twirl.enabled);

        // Applying the greenGas001 effect after bri001 leaves both components enabled.
        CameraManager.Instance.SetDemonicEffect("bri001");
        Frames(180);
        CameraManager.Instance.SetDemonicEffect("greenGas001");
        Frames(180);
        Assert.True(overlay.enabled && twirl.enabled);
    }

    // Its first attack is the primary one, which fires no shock wave.
    [Fact]
    public void ABrigadierPausedInItsPrimaryAttackFiresNoShockWaveAfterThePause()
    {
        Play();
        var brigadier = BrigadierAtTheRider().transform;
        // Puts the Brigadier 30 units ahead of the rider and 3 up, facing back at it. Ten frames
        // later it is attacking.
        brigadier.position = Rider.position + Rider.forward * 30f + Vector3.up * 3f;
        brigadier.rotation = Quaternion.LookRotation(-Rider.forward);
        Frames(10);
        Assert.Equal(Demon.DemonStatus.Attack, brigadier.GetComponent<Brigadier>().MY_STATUS);
        Tap(OnScreen("Pause"));
        Tap(OnScreen("Resume"));
        // One hundred frames after resuming, no shock-wave bullet may exist.
        Frames(100);
        Assert.DoesNotContain(Object.FindObjectsOfType(typeof(WeaponBullet)), b => b.name == "BrigadierShockWave(Clone)");
    }

    [Fact]
    public void ACoinTouchedByTheMagnetFliesToThePlayerAndIsCollected()
    {
        Play();
        // The magnet child touching a coin does not collect it at once. The count stays 0 until
        // the coin has flown to the player, and reads 1 after 60 frames.
        Assert.Equal("player's Magnet touched 0(Clone)", Program.Trigger("Coin", "Magnet"));
        Assert.Equal(0, Game.GetCollectedCelests());
        Frames(60);
        Assert.Equal(1, Game.GetCollectedCelests());
    }

    [Fact]
    public void AQuickOfferIsBoughtWithEnoughCelestsAndPreOrderedWithout()
    {
        Play();
        // With no celests, tapping the offer shows the shortfall message and pauses the game.
        ShopManager.Instance.ShowQuickWeaponOfferLevel1();
        Tap(UIToolkit.Visible().OfType<UIButton>().First(b => b.filename == UIDictionary.Instance._offerBtnNStr));
        Assert.True(Shows("Not Enough Celests"));
        Assert.Equal(GameplayManager.MainGameState.PauseGame, Game.MAIN_GAME_STATE);

        VirtualCurrencyManager.Instance.RewardCelests(1000);
        Tap(OnScreen("Back"));
        Tap(OnScreen("Resume"));
        // After the reward, Back and Resume leave the player with one of the two weapon effects
        // and fewer than 1000 celests. This shows the offer was paid on the way back into the run.
        Assert.True(Player.Instance.IS_SUPER_BLAST || Player.Instance.IS_DOUBLE_GIANT_GUNS);
        int left = VirtualCurrencyManager.Instance.CELESTS_VALUE;
        Assert.True(left < 1000);

        ShopManager.Instance.ShowQuickWeaponOfferLevel1();
        var offer = UIToolkit.Visible().OfType<UIButton>().FirstOrDefault(b => b.filename == UIDictionary.Instance._offerBtnNStr);
        Assert.NotNull(offer);
        Tap(offer);
        // With enough celests, the second offer is paid at once and the run goes on without
        // pausing.
        Assert.True(VirtualCurrencyManager.Instance.CELESTS_VALUE < left);
        Assert.Equal(GameplayManager.MainGameState.RunGame, Game.MAIN_GAME_STATE);

        Frames(120);
        ShopManager.Instance.ShowQuickWeaponOfferLevel3();
        Frames(300);
        // A level-3 offer shown 120 frames later leaves two offer buttons visible after 300 more
        // frames.
        Assert.Equal(2, UIToolkit.Visible().OfType<UIButton>().Count(b => b.filename == UIDictionary.Instance._offerBtnNStr));
    }

    [Fact]
    public void TheTrackGrowsAheadAndIsFreedBehindAsThePlayerRides()
    {
        Play();
        var start = SinglePieceManager.Instance.GetSinglePieceList().Select(p => p.transform.position.z).ToList();
        Frames(480);
        var now = SinglePieceManager.Instance.GetSinglePieceList().Select(p => p.transform.position.z).ToList();
        // Over 480 frames, the farthest piece moves more than 100 units ahead and the nearest one
        // more than 100 units on. The track has grown ahead and pieces behind were released.
        Assert.True(now.Max() > start.Max() + 100f);
        Assert.True(now.Min() > start.Min() + 100f);
        Assert.True(now.Max() > Rider.position.z + 100f);
        Assert.Empty(Debug.Errors);
    }

    /// <summary>
    /// DeltaAngle takes the shortest signed difference, so a yaw of 350 against 0 counts as 10
    /// degrees and is not a turn.
    /// </summary>
    static bool Turned(float from) { return Mathf.Abs(Mathf.DeltaAngle(Rider.eulerAngles.y, from)) > 45f; }

    [Fact]
    public void ATurnPieceTurnsThePlayerAndTheTrack()
    {
        Play(12);
        Assert.True(RideUntil(() => Turned(0f), 900));
        Frames(60);
        float heading = Rider.eulerAngles.y;
        // Once the turn settles, the heading is 85 to 95 degrees off the starting yaw of 0.
        Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(heading, 0f)), 85f, 95f);
        var last = SinglePieceManager.Instance.GetLastSPI().MY_TRANSFORM;
        // The last track piece faces the new heading to within 1 degree and lies more than 50
        // units ahead along the rider's forward.
        Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(last.eulerAngles.y, heading)), 0f, 1f);
        Assert.True(Vector3.Dot(last.position - Rider.position, Rider.forward) > 50f);
        Assert.Empty(Debug.Errors);
    }

    // Seed 6 meets a turn right after the door into the double lane.
    [Fact]
    public void PastADoorIntoTheDoubleLaneTheRiderRidesItToItsDoorOut()
    {
        Play(6);
        Assert.True(RideUntil(() => StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Double, 900));
        Assert.True(RideUntil(() => StageManager.Instance.CURRENT_CATEGORY == StageManager.StageCategories.Single, 1500));
        var offset = StageManager.Instance.GetNearestPiece(Rider.position).position - Rider.position;
        // After the door out, the nearest piece is within 60 units horizontally, so the rider is
        // back on the single track.
        Assert.InRange(new Vector2(offset.x, offset.z).magnitude, 0f, 60f);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void AWindowPieceOpensTheOutsideViewAndTheNextTurnClosesIt()
    {
        Play(56);
        Assert.True(RideUntil(() => CameraManager.Instance.IsOutsideCameraEnabled(), 900));
        // With seed 56, the outside view opens on a piece whose id is 8 or 9. The
        // reverse-monitoring flag and the city object are active.
        Assert.Contains(StageManager.Instance.GetNearestPiece(Rider.position).GetComponent<StagePieceInfo>().PIECE_ID, new[] { 8, 9 });
        Assert.True(SinglePieceManager.Instance.IS_REVERSE_MONITORING_WINDOW);
        Assert.True(CityManager.Instance.gameObject.activeInHierarchy);

        float heading = Rider.eulerAngles.y;
        // The view closes and the flag clears within 1200 frames. The heading turns more than 45
        // degrees within the next 120.
        Assert.True(RideUntil(() => !CameraManager.Instance.IsOutsideCameraEnabled(), 1200));
        Assert.False(SinglePieceManager.Instance.IS_REVERSE_MONITORING_WINDOW);
        Assert.True(RideUntil(() => Turned(heading), 120));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void APowerUpItemTouchedGivesItsPowerUp()
    {
        Play();
        // Recycler 1 hands out the super blast item.
        var item = PowerUpManager.Instance.GetPowerUpRecyclers()[1].NEXT_FREE;
        item.transform.position = Rider.position;
        Program.Trigger("PowerUp");
        Assert.True(Player.Instance.IS_SUPER_BLAST);
        Assert.False(item.activeSelf);
        // After pickup, the deactivated item is again its recycler's NEXT_FREE, so it went back to
        // the pool.
        Assert.Same(PowerUpManager.Instance.GetPowerUpRecyclers()[1].NEXT_FREE, item);
    }

    // The super blast takes three hits and breaks on the fourth, however many came before it.
    [Fact]
    public void ThePowerUpBreaksAfterItsCreditOfHits()
    {
        Play();
        Assert.True(RideUntil(() => Host.FindWithTag("Obstacle").Length > 0, 1200));
        var obstacle = Host.FindWithTag("Obstacle")[0].GetComponent<ObstacleCollision>();
        // Four hits before the pickup show that earlier damage does not use up the power-up's
        // credit.
        for (int i = 0; i < 4; i++) Player.Instance.CollidedWithSolide(0, obstacle);
        PowerUpManager.Instance.GetPowerUpRecyclers()[1].NEXT_FREE.transform.position = Rider.position;
        Program.Trigger("PowerUp");
        // Three hits leave the super blast on; the fourth clears it.
        for (int i = 0; i < 3; i++) Player.Instance.CollidedWithSolide(0, obstacle);
        Assert.True(Player.Instance.IS_SUPER_BLAST);
        Player.Instance.CollidedWithSolide(0, obstacle);
        Assert.False(Player.Instance.IS_SUPER_BLAST);
    }

    [Fact]
    public void TheAnimationCameraLooksAtTheGeneral()
    {
        Play();
        var camera = AnimationCameraManager.Instance.CameraTransform;
        camera.position = Vector3.zero;
        var general = new Vector3(0f, 10f, 60f);
        // The camera starts at the origin and moves to 0,3,3 while looking at 0,10,60. After 600
        // frames its forward is within 2 degrees of the target.
        AnimationCameraManager.Instance.MoveAndLookAtTarge(new Vector3(0f, 3f, 3f), general);
        Frames(600);
        Assert.InRange(Vector3.Angle(camera.forward, general - camera.position), 0f, 2f);

        AnimationCameraManager.Instance.StopAnimation();
        camera.position = Rider.position;
        // A long move runs for one frame and is stopped. The next move starts from that
        // interrupted state and must still come within 1 unit of its target in 60 frames.
        AnimationCameraManager.Instance.MoveToTarge(Rider.position + Rider.forward * 200f);
        Frames(1);
        AnimationCameraManager.Instance.StopAnimation();
        var near = camera.position + Vector3.up * 2f;
        AnimationCameraManager.Instance.MoveToTarge(near);
        Frames(60);
        Assert.InRange(Vector3.Distance(camera.position, near), 0f, 1f);
        Assert.Empty(Debug.Errors);
    }

    static int EngineDots() { return UIToolkit.Visible().Count(o => o is UISprite s && s.filename == UIDictionary.Instance._engineDotStr); }

    [Fact]
    public void TheEngineBarFillsAsTheRiderRidesAndStaysFullPastAPause()
    {
        Play();
        Frames(200);
        // After 200 frames the bar shows 15 dots. Charging more and pausing then resuming keeps it
        // at 15.
        Assert.Equal(15, EngineDots());
        ControlManager.Instance.ChargeEnginePuls(1f);
        Tap(OnScreen("Pause"));
        Tap(OnScreen("Resume"));
        Assert.Equal(15, EngineDots());
        Assert.Empty(Debug.Errors);
    }

    /// <summary>
    /// Count is reached only through its name, the "Count" string given to OtherInputManager.
    /// </summary>
    class TapCounter : MonoBehaviour { public int Taps; void Count() { Taps++; } }

    // As in the General's entrance: "Tap to skip..." a second after it starts, until the show ends.
    [Fact]
    public void OtherInputHandsEveryTapToItsReceiverWhileOnAndNoneAfter()
    {
        Play();
        var receiver = new GameObject("Receiver").AddComponent<TapCounter>();
        // Taps go to the receiver once the 0.5 second delay has passed within the 31 frames, and
        // each of the 12 taps is counted.
        OtherInputManager.Instance.EnableOtherInputAfter(receiver.gameObject, "Count", 0.5f);
        Frames(31);
        for (int i = 0; i < 12; i++) Program.Run(new[] { "tap", "480", "320" });
        Assert.Equal(12, receiver.Taps);

        OtherInputManager.Instance.EnableOtherInputAfter(receiver.gameObject, "Count", 1f);
        // Disabling right after scheduling a 1 second enable means that, 61 frames on, a tap still
        // reaches no receiver.
        OtherInputManager.Instance.EnableOtherInput(false);
        Frames(61);
        Program.Run(new[] { "tap", "480", "320" });
        Assert.Equal(12, receiver.Taps);
        Assert.Empty(Debug.Errors);
    }
}
