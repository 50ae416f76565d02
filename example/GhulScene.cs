// The start's scene: what Unity's scene file held. It makes the objects the game's scripts expect, with their
// components, children and inspector references, in the order they must wake. The program and the tests both use it.
using UnityEngine;

public static class GhulScene
{
    public static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    static AudioClip[] Clips(string name, int count)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = new AudioClip(name + i, 1f);
        return clips;
    }

    static Animation Animated(GameObject go, params object[] clips)
    {
        var animation = go.AddComponent<Animation>();
        for (int i = 0; i < clips.Length; i += 2) animation.AddClip(new AnimationClip((string)clips[i], (float)clips[i + 1]), (string)clips[i]);
        return animation;
    }

    // A UI toolkit sprite sheet.
    static UIToolkit Sheet(string name) { return Make(name).AddComponent<UIToolkit>(); }

    // Starts a new scene with every object of the game; it wakes on the first frame.
    public static void Build()
    {
        Host.NewScene();
        Make("GhulResourcesManager").AddComponent<GhulResourcesManager>();
        Make("PlayerPrefsManager").AddComponent<PlayerPrefsManager>();

        Make("UIDictionary").AddComponent<UIDictionary>();
        UIToolkit gameplaySheet = Sheet("Gameplay"), menusSheet = Sheet("Menus"), textSheet = Sheet("Text"), moreGamesSheet = Sheet("MoreGameSheet");

        var sound = Make("SFXBGMManager").AddComponent<SFXBGMManager>();
        foreach (var child in new[] { "BGM", "SFX_Player", "SFX_Heartbeat", "SFX_Demon", "SFX_CreepyAtmosphere", "SFX_Celest", "SFX_Meed", "SFX_PowerUp" })
            Make(child, sound.transform).AddComponent<AudioSource>();
        sound.MusicClips = Clips("Music", 2);
        sound.PositivePlayerSFX = Clips("Positive", 49);
        sound.NegativePlayerSFX = Clips("Negative", 32);
        sound.FallingSFX = Clips("Falling", 3);
        sound.JettDieSFX = Clips("JettDie", 3);
        sound.DemonicSFX = Clips("Demonic", 5);
        sound.CreepyAtmosphereSFX = Clips("Creepy", 5);
        sound.PickUpPowerUpSFX = Clips("PickUpPowerUp", 2);
        sound.BreakPowerUpSFX = Clips("BreakPowerUp", 2);

        var logos = Make("LogoManager").AddComponent<LogoManager>();
        logos.SYTERIOLogo = new Texture2D(1024, 768) { name = "SYTERIO" };
        logos.DSLogo = new Texture2D(1024, 768) { name = "DS" };
        logos.SplashBW = new Texture2D(1024, 768) { name = "GHUL 1 BW" };

        var background = Make("MMBGManager").AddComponent<MMBGManager>();
        background.BackGroundCamera = Make("BackGroundCamera");
        background.BackGroundCamera.AddComponent<Camera>();
        background.BGRenderer = Make("BGPlane", background.BackGroundCamera.transform).AddComponent<Renderer>();

        var intro = Make("IntroManager").AddComponent<IntroManager>();
        intro.Jett = Make("Jett");
        intro.GreenGhul = Make("GreenGhul");
        intro.CameraGO = Make("IntroCamera");
        intro.JettAnimation = Animated(intro.Jett, "anim_01", 1f, "anim_02", 1f, "anim_03", 1f);
        intro.GreenGhulAnimation = Animated(intro.GreenGhul, "anim_01", 1f);
        intro.CameraAnimation = Animated(intro.CameraGO, "Camera_anim_01", 1f, "Camera_anim_02", 1f, "Camera_anim_03", 1f);

        Make("ShakingManager").AddComponent<ShakingManager>();

        var demon = Make("DownloadedDemon").AddComponent<DownloadedDemon>();
        Animated(demon.gameObject, "Fly", 1f);
        demon.T1 = Make("T1").transform;
        demon.T2 = Make("T2").transform;
        demon.T1.position = new Vector3(0, 10, 0);
        demon.T2.position = new Vector3(0, 10, 100);
        demon.transform.position = demon.T1.position;
        demon.ENABLE = true;

        var mainCamera = Make("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();

        Make("HUDFPS").AddComponent<HUDFPS>().TextSheetManager = textSheet;
        var moreGames = Make("MoreGamesManager").AddComponent<MoreGamesManager>();
        moreGames.MoreGameSheet_SheetManager = moreGamesSheet;
        moreGames.TextSheetManager = textSheet;
        moreGames.Menus_SheetManager = menusSheet;
        Make("MainMenuCameraManager").AddComponent<MainMenuCameraManager>().MainCamera = mainCamera;
        Make("PowerUpManager").AddComponent<PowerUpManager>();
        Make("DecorationManager").AddComponent<DecorationManager>();
        Make("CoinManager").AddComponent<CoinManager>();
    }
}
