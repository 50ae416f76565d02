/*
 * Checks the menu and stage managers and the object pool on a freshly built scene: every test
 * calls StartGame and then drives one manager directly. The stage tests use a throwaway piece
 * whose spawn points are made by the stub Transform's Find, which creates missing children on
 * demand. Results are read from the holders' children, the visible UI, the log and Camera.main.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ManagersAndPoolTests : GhulTest
{
    [Fact]
    public void FpsCounterShowsItsFigureAndColour()
    {
        StartGame();
        Frames(40);
        Assert.Contains("text \"60.00 FPS\"", Host.DescribeScreen());
        Assert.Contains("color " + Color.green, Host.DescribeScreen());
    }

    [Fact]
    public void MoreGamesOpensAStoreAddressAndLogsTheEventWhenAGameIsTapped()
    {
        StartGame();
        MoreGamesManager.Instance.Initialization();
        // Initialization alone must leave the game tile off the screen; only
        // DisplayMoreGamesUI(true) shows it.
        Assert.DoesNotContain(UIToolkit.Visible(), o => o is UISprite s && s.filename == "game01.png");
        MoreGamesManager.Instance.DisplayMoreGamesUI(true);
        Tap(OnScreen("game01.png"));
        Assert.Contains("Flurry event: MoreGames", Log);
        Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.syterio.PuffOut", Log);
    }

    [Fact]
    public void MainMenuDioramaLoadsTexturesItselfAndSways()
    {
        StartGame();
        var menu = MainMenuCameraManager.Instance;
        menu.Initialization();
        menu.EnableMainMenuCamera(true);
        // Camera.main here is the first enabled camera tagged MainCamera on an active object, so
        // this shows that the menu camera took that role.
        Assert.Same(menu.MainMenuCameraTransform.camera, Camera.main);
        Assert.Equal("scifi_texture_day", menu.MainMenu.transform.FindChild("Ground").renderer.material.mainTexture.name);
        Assert.Same(menu.MainMenuCameraTransform.camera, menu.MainMenu.GetComponentInChildren<SU_SpaceSceneCamera>().parentCamera);
        Assert.True(menu.JettAnim.IsPlaying("anim_06_Menu"));
        Assert.Equal(4, menu.DemonAnim.Length);
        var start = menu.MainMenuCameraTransform.rotation;
        Frames(120);
        float swayed = Quaternion.Angle(start, menu.MainMenuCameraTransform.rotation);
        // The bounds only prove that the camera moved over 120 frames and stayed within a few
        // degrees.
        Assert.InRange(swayed, 0.01f, 7.1f);

        menu.EnableMainMenuCamera(false);
        Assert.False(menu.MainMenu.activeSelf);
        // Turning the menu off deactivates the diorama and hands Camera.main back to the game
        // camera.
        Assert.Same(menu.MainCamera.camera, Camera.main);
    }

    // A stage piece's spawn points (its "Col" children) and holders.
    static Transform Piece(int spawnPoints)
    {
        // Find makes any missing child, so this creates CoinsCol/0, PowerUpCol/0 and so on, with
        // spawn point i at x = 10·i, z = 50.
        var piece = new GameObject("piece").transform;
        foreach (var col in new[] { "Coins", "PowerUp", "Decoration" })
            for (int i = 0; i < spawnPoints; i++) piece.Find(col + "Col/" + i).position = new Vector3(i * 10, 0, 50);
        return piece;
    }

    [Fact]
    public void CoinManagerLaysARowOfFiveCelestsAndAtItsRateOneMeed()
    {
        StartGame();
        var piece = Piece(1);
        CoinManager.Instance.Initialization();
        // The first thirteen calls place nothing and the fourteenth lays the row, as the two
        // asserts below check.
        for (int i = 0; i < 13; i++) CoinManager.Instance.SetupCoins(piece.Find("CoinsCol"), piece.Find("CoinsHolder"));
        Assert.Equal(0, piece.Find("CoinsHolder").childCount);
        CoinManager.Instance.SetupCoins(piece.Find("CoinsCol"), piece.Find("CoinsHolder"));
        var row = piece.Find("CoinsHolder").Cast<Transform>().ToList();
        Assert.Equal(5, row.Count);
        Assert.All(row, c => Assert.Equal("0(Clone)", c.name));
        // From the single spawn point at z 50, the coins step back by 3: 47, 44, 41, 38, 35.
        Assert.Equal(new[] { 47f, 44f, 41f, 38f, 35f }, row.Select(c => Mathf.Round(c.position.z)));

        int calls = 0;
        // The calls repeat until a 1(Clone) coin appears, and stop at 40 so the loop still ends if
        // none is ever placed.
        while (!piece.Find("CoinsHolder").Cast<Transform>().Any(c => c.name == "1(Clone)") && calls++ < 40)
            CoinManager.Instance.SetupCoins(piece.Find("CoinsCol"), piece.Find("CoinsHolder"));
        Assert.InRange(calls, 1, 30);
        Assert.Single(piece.Find("CoinsHolder").Cast<Transform>(), c => c.name == "1(Clone)");
    }

    [Fact]
    public void PowerUpManagerPlacesAPowerUpEvery25PiecesTheFirstAfter5()
    {
        StartGame();
        var piece = Piece(3);
        PowerUpManager.Instance.Initialization();
        // A call counts as a placement when the holder gained a child, so the result lists the
        // piece numbers, 1 to 60, that got a power-up.
        var placedAt = Enumerable.Range(1, 60).Where(n =>
        {
            int before = piece.Find("PowerUpHolder").childCount;
            PowerUpManager.Instance.SetupPowerUp(piece.Find("PowerUpCol"), piece.Find("PowerUpHolder"));
            return piece.Find("PowerUpHolder").childCount > before;
        }).ToArray();
        Assert.Equal(new[] { 5, 30, 55 }, placedAt);
    }

    [Fact]
    public void DecorationManagerSetsUpAndRecyclesThePropsOfAPiece()
    {
        StartGame();
        var piece = Piece(3);
        DecorationManager.Instance.Initialization();
        DecorationManager.Instance.SetupSingleDecoration(piece.Find("DecorationCol"), piece.Find("DecorationHolder"), 0);
        var props = piece.Find("DecorationHolder").Cast<Transform>().ToList();
        Assert.Equal(3, props.Count);
        Assert.Equal(piece.Find("DecorationCol").GetChild(2).position, props[2].position);
        Assert.All(props, p => Assert.True(p.gameObject.activeSelf));

        DecorationManager.Instance.RecycleSingleDecoration(piece.Find("DecorationHolder"), 0);
        Assert.Equal(0, piece.Find("DecorationHolder").childCount);
        Assert.All(props, p => Assert.False(p.gameObject.activeSelf));
    }

    [Fact]
    public void APoolGrowsWhenEmptyAndHandsBackFreedClones()
    {
        StartGame();
        var prefab = (GameObject)Resources.Load("_Coins/0");
        var pool = new ObjectRecycler(prefab, 1);
        // The pool starts with one object, so the second request has to make a new clone.
        var first = pool.NEXT_FREE;
        var second = pool.NEXT_FREE;
        Assert.NotSame(first, second);
        Assert.Equal("0(Clone)", second.name);
        Assert.True(second.activeSelf && second.transform.GetChild(0).gameObject.activeSelf);
        pool.freeObject(first);
        Assert.False(first.activeSelf);
        // A freed object comes back inactive and is the next one handed out.
        Assert.Same(first, pool.NEXT_FREE);
    }
}
