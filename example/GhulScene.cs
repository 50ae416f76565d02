// The start's scene: what Unity's scene file held. It makes the objects the game's scripts expect, with their
// components, children and inspector references, in the order they must wake. The program and the tests both use it.
using UnityEngine;

/// <summary>
/// Builds, in code, the whole scene and the inspector references between its objects. A manager's
/// fields are set right after its component is added, and Build says the objects wake on the first
/// frame, so the references are in place before any Awake reads them.
/// </summary>
public static class GhulScene
{
    /// <summary>
    /// Without a parent the object stays at the scene root. Names need not be unique: "Jett" is
    /// made both at the root for the intro and under the player's Body.
    /// </summary>
    public static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        return go;
    }

    /// <summary>
    /// Each clip is named by the prefix plus its index: Clips("Music", 2) gives Music0 and Music1.
    /// A count of 0 gives an empty array.
    /// </summary>
    static AudioClip[] Clips(string name, int count)
    {
        var clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = new AudioClip(name + i, 1f);
        return clips;
    }

    /// <summary>
    /// Takes name and length pairs, and each clip is added under its own name. A length must be a
    /// float such as 1f: unboxing a boxed int with (float) throws InvalidCastException. An odd
    /// number of arguments makes clips[i + 1] run past the end.
    /// </summary>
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
        // Comes first so every object made below goes into the fresh scene.
        Host.NewScene();
        Host.SetGround(-6f);
        Make("GhulResourcesManager").AddComponent<GhulResourcesManager>();
        Make("PlayerPrefsManager").AddComponent<PlayerPrefsManager>();
        var gameplay = Make("GameplayManager").AddComponent<GameplayManager>();

        Make("UIDictionary").AddComponent<UIDictionary>();
        // Seven sheets are made once, and the same instances are shared by several managers.
        // textSheet alone goes to about a dozen.
        UIToolkit gameplaySheet = Sheet("Gameplay"), menusSheet = Sheet("Menus"), textSheet = Sheet("Text"), moreGamesSheet = Sheet("MoreGameSheet");
        UIToolkit missionsSheet = Sheet("Missions"), offersSheet = Sheet("Offers"), emptyFrameSheet = Sheet("Empty_Frame");
        gameplay.Menus_SheetManager = menusSheet;
        gameplay.Gameplay_SheetManager = gameplaySheet;
        gameplay.TextSheetManager = textSheet;

        var sound = Make("SFXBGMManager").AddComponent<SFXBGMManager>();
        // Eight children of SFXBGMManager, named as listed, each with its own AudioSource.
        foreach (var child in new[] { "BGM", "SFX_Player", "SFX_Heartbeat", "SFX_Demon", "SFX_CreepyAtmosphere", "SFX_Celest", "SFX_Meed", "SFX_PowerUp" })
            Make(child, sound.transform).AddComponent<AudioSource>();
        // The clip arrays hold 2, 49, 32, 3, 3, 5, 5, 2 and 2 clips.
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
        // The background camera is its own root object, and BGPlane, which holds BGRenderer, is
        // made as its child.
        background.BackGroundCamera = Make("BackGroundCamera");
        background.BackGroundCamera.AddComponent<Camera>();
        background.BGRenderer = Make("BGPlane", background.BackGroundCamera.transform).AddComponent<Renderer>();

        var intro = Make("IntroManager").AddComponent<IntroManager>();
        intro.Jett = Make("Jett");
        intro.GreenGhul = Make("GreenGhul");
        intro.CameraGO = Make("IntroCamera");
        // The intro's three objects get their own clips: three for Jett, one for GreenGhul and
        // three for the camera.
        intro.JettAnimation = Animated(intro.Jett, "anim_01", 1f, "anim_02", 1f, "anim_03", 1f);
        intro.GreenGhulAnimation = Animated(intro.GreenGhul, "anim_01", 1f);
        intro.CameraAnimation = Animated(intro.CameraGO, "Camera_anim_01", 1f, "Camera_anim_02", 1f, "Camera_anim_03", 1f);

        Make("ShakingManager").AddComponent<ShakingManager>();

        var demon = Make("DownloadedDemon").AddComponent<DownloadedDemon>();
        Animated(demon.gameObject, "Fly", 1f);
        // Both are plain root transforms. T2 lies 100 units further along z than T1, and the demon
        // starts at T1's position.
        demon.T1 = Make("T1").transform;
        demon.T2 = Make("T2").transform;
        demon.T1.position = new Vector3(0, 10, 0);
        demon.T2.position = new Vector3(0, 10, 100);
        demon.transform.position = demon.T1.position;
        demon.ENABLE = true;

        // The "MainCamera" tag is what Unity's Camera.main looks for. This object is also handed
        // to MainMenuCameraManager and CameraManager, and it gets the image effects below.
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

        var wallet = Make("VirtualCurrencyManager").AddComponent<VirtualCurrencyManager>();
        wallet.Offers_SheetManager = offersSheet;
        wallet.Menus_SheetManager = menusSheet;
        wallet.Empty_Frame_SheetManager = emptyFrameSheet;
        wallet.TextSheetManager = textSheet;
        var trophies = Make("TrophiesManager").AddComponent<TrophiesManager>();
        trophies.Menus_SheetManager = menusSheet;
        trophies.Missions_SheetManager = missionsSheet;
        trophies.Empty_Frame_SheetManager = emptyFrameSheet;
        trophies.TextSheetManager = textSheet;
        var shop = Make("ShopManager").AddComponent<ShopManager>();
        shop.Gameplay_SheetManager = gameplaySheet;
        shop.TextSheetManager = textSheet;
        Make("InAppPurchasesManager").AddComponent<InAppPurchasesManager>();

        var info = Make("InfoCameraManger").AddComponent<InfoCameraManger>();
        info.Menus_SheetManager = menusSheet;
        info.TextSheetManager = textSheet;
        Make("OtherInputManager").AddComponent<OtherInputManager>().TextSheetManager = textSheet;
        Make("ControlManager").AddComponent<ControlManager>().Gameplay_SheetManager = gameplaySheet;
        Make("JoystickManager").AddComponent<JoystickManager>().Gameplay_SheetManager = gameplaySheet;
        Make("TiltManager").AddComponent<TiltManager>();

        // Each effect is added by its Type through AddComponent(Type), one component per effect.
        foreach (var effect in new[] { typeof(GrayscaleEffect), typeof(ScreenOverlay), typeof(TwirlEffect), typeof(MotionBlur), typeof(NoiseEffect) })
            mainCamera.AddComponent(effect);
        var cameras = Make("CameraManager").AddComponent<CameraManager>();
        cameras.CameraTransform = mainCamera.transform;
        cameras.CameraHome = Make("CameraHome").transform;
        cameras.CityCamera = Make("CityCamera");
        cameras.CityCamera.AddComponent<Camera>();
        // A second camera, separate from the main one, with its own ScreenOverlay.
        // AnimationCameraManager gets only its transform.
        var animationCamera = Make("AnimationCamera");
        animationCamera.AddComponent<Camera>();
        animationCamera.AddComponent<ScreenOverlay>();
        Make("AnimationCameraManager").AddComponent<AnimationCameraManager>().CameraTransform = animationCamera.transform;

        Make("StageManager").AddComponent<StageManager>();
        // Each piece manager gets its own empty root transform, made at the origin, as
        // BackOutOfRangeTransform.
        Make("SinglePieceManager").AddComponent<SinglePieceManager>().BackOutOfRangeTransform = Make("SingleBackOutOfRange").transform;
        Make("DoublePieceManager").AddComponent<DoublePieceManager>().BackOutOfRangeTransform = Make("DoubleBackOutOfRange").transform;
        Make("BuidlingPieceManager").AddComponent<BuidlingPieceManager>().BackOutOfRangeTransform = Make("BuildingBackOutOfRange").transform;
        Make("DoorManager").AddComponent<DoorManager>();
        Make("ObstacleManager").AddComponent<ObstacleManager>();
        Make("DemonManager").AddComponent<DemonManager>();

        // The player is built last, after every manager exists, and gets the same three sheet
        // instances the managers hold.
        BuildPlayer(gameplaySheet, menusSheet, textSheet);
    }

    // The rider on the motorship: its weapons, magnet and the parts Player looks up.
    static void BuildPlayer(UIToolkit gameplaySheet, UIToolkit menusSheet, UIToolkit textSheet)
    {
        var go = Make("Player");
        // The "Player" tag is what Program.WithNearest searches for and what CoinsTrigger,
        // DoorTrigger and ChangeThemeAreaTrigger compare against.
        go.tag = "Player";
        go.AddComponent<CharacterController>();
        // Six children, each with a Weapon component, named as listed.
        foreach (var weapon in new[] { "MainWeapon", "SuperBlastWeapon", "DemonWingsWeapon", "DoubleGiantGunsWeapon", "PlazmaBurstGunsWeapon", "Rocket01Weapon" })
            Make(weapon, go.transform).AddComponent<Weapon>();
        Make("Magnet", go.transform).AddComponent<MagnetTrigger>();
        // Placed 20 units ahead along the player's local z axis.
        Make("LookAtTarget", go.transform).transform.localPosition = new Vector3(0, 0, 20);
        // EngineFlame and the riding Jett sit under Body, not directly under Player.
        var body = Make("Body", go.transform);
        body.AddComponent<MotorshipCollision>();
        Make("EngineFlame", body.transform).AddComponent<MotorshipEngineFire>();
        var jett = Make("Jett", body.transform);
        Animated(jett, "Ride", 1f, "RideJump", 1f);
        // Player is added only after all its children exist, so they are already there when it
        // wakes.
        var player = go.AddComponent<Player>();
        player.Gameplay_SheetManager = gameplaySheet;
        player.Menus_SheetManager = menusSheet;
        player.TextSheetManager = textSheet;
        // Each material is a new instance built from a shader found by name: two use
        // Transparent/Diffuse and two Self-Illumin/Diffuse.
        player.MotorshipTransparantMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "MotorshipTransparant" };
        player.Motorship_VisualEffect_Material = new Material(Shader.Find("Self-Illumin/Diffuse")) { name = "Motorship_VisualEffect" };
        player.JettTransparantMaterial = new Material(Shader.Find("Transparent/Diffuse")) { name = "JettTransparant" };
        player.Jett_VisualEffect_Material = new Material(Shader.Find("Self-Illumin/Diffuse")) { name = "Jett_VisualEffect" };
        // Resources.Load returns null when nothing is at the path, and the cast then yields null.
        // An asset that is not a GameObject makes the cast throw.
        player.Ragdoll = (GameObject)Resources.Load("_Player/Ragdoll");
        player.RagdollExplosion_Normal = (GameObject)Resources.Load("_Player/RagdollExplosion_Normal");
        player.RagdollExplosion_DeathGun = (GameObject)Resources.Load("_Player/RagdollExplosion_DeathGun");
        player.RagdollExplosion_PlazmaBurst = (GameObject)Resources.Load("_Player/RagdollExplosion_PlazmaBurst");
        player.RagdollExplosion_DemonWings = (GameObject)Resources.Load("_Player/RagdollExplosion_DemonWings");
    }
}
