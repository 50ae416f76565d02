/*
 * Starts the game scene and checks what runs before and around the main menu: the intro's time
 * scale and animations, and the splash chosen by screen size. It also covers the main menu
 * background cross-fade, the sound switches and their saved state, shake detection, and the
 * downloaded demon's flight between two points. Each test begins with StartGame and advances time
 * with Frames, then reads component and singleton state directly. The sound test reloads
 * PlayerPrefs from the prefs file and starts again, so its second half sees only what was saved.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartupTests : GhulTest
{
    [Fact]
    public void IntroPlaysAtDoubleSpeedThenShowsGreenGhulAtNormalSpeed()
    {
        StartGame();
        var intro = Object.FindObjectOfType<IntroManager>();
        // The intro starts at time scale 2, with the green Ghul hidden and the first camera clip
        // playing.
        Assert.Equal(2f, Time.timeScale);
        Assert.False(intro.GreenGhul.activeSelf);
        Assert.True(intro.CameraAnimation.IsPlaying("Camera_anim_01"));
        Frames(95); // three clips of one second of game time at double speed
        // When the intro ends, time scale returns to 1 and the green Ghul appears playing its
        // animation.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(intro.GreenGhul.activeSelf);
        Assert.True(intro.GreenGhulAnimation.IsPlaying("anim_01"));
    }

    [Fact]
    public void LogoManagerPicksItsSplashByScreenSizeAndDrawsTheChosenLogo()
    {
        StartGame();
        // At the default size, described as 960x640, the splash is "GHUL 1" while another logo is
        // drawn full screen. DisplaySplashColor swaps in the splash on the next frame.
        Assert.Equal("GHUL 1", LogoManager.Instance.SplashColor.name);
        Assert.Contains("gui texture SYTERIO at 0,0 960x640", Host.DescribeScreen());
        LogoManager.Instance.DisplaySplashColor();
        Frames(1);
        Assert.Contains("gui texture GHUL 1 at 0,0 960x640", Host.DescribeScreen());

        // Restarting at 1136x640 selects the suffixed splash variant.
        Host.SetScreenSize(1136, 640);
        StartGame();
        Assert.Equal("GHUL 1_iPhone5", LogoManager.Instance.SplashColor.name);
    }

    [Fact]
    public void MainMenuBackgroundCrossFadesItsThreeImagesAndStopsWhenDisabled()
    {
        StartGame();
        var bg = MMBGManager.Instance;
        bg.EnableMMBG(true);
        Assert.True(bg.BackGroundCamera.activeSelf);
        var seen = new System.Collections.Generic.HashSet<string>();
        // Takes five samples 125 frames apart. A missing second texture is recorded as "".
        for (int i = 0; i < 5; i++)
        {
            Frames(125);
            seen.Add(bg.BGRenderer.material.GetTexture("_MainTex").name);
            seen.Add(bg.BGRenderer.material.GetTexture("_Texture2")?.name ?? "");
        }
        // Subset passes when seen holds all three names.
        Assert.Subset(seen, new System.Collections.Generic.HashSet<string> { "GHUL 2", "GHUL 3", "GHUL 4" });
        // A blend value other than 0 shows the fade is in progress.
        Assert.NotEqual(0f, bg.BGRenderer.material.GetFloat("_Blend"));

        bg.EnableMMBG(false);
        float blend = bg.BGRenderer.material.GetFloat("_Blend");
        Frames(60);
        Assert.False(bg.BackGroundCamera.activeSelf);
        Assert.False(bg.IsInvoking("SwitchBlendValue"));
        // Once the background is disabled, its camera is off, the repeating blend switch is
        // cancelled and the blend stays frozen over 60 frames.
        Assert.Equal(blend, bg.BGRenderer.material.GetFloat("_Blend"));
    }

    [Fact]
    public void SoundMusicAndVoiceSwitchesActAndOutliveARestart()
    {
        StartGame();
        var sound = SFXBGMManager.Instance;
        Assert.False(sound.GetEnableAudioStatus());
        // Audio starts off with listener volume 0. Each switch returns its new state as text.
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal("On", sound.SwitchEnableAudio());
        Assert.Equal(1f, AudioListener.volume);
        sound.GetEnableBGMStatus();
        Assert.Equal("On", sound.SwitchEnableBGM());
        Assert.False(sound.transform.FindChild("BGM").audio.mute);
        sound.GetEnableVoiceOverStatus();
        Assert.Equal("On", sound.SwitchEnableVoiceOver());
        // Voice-over is switched twice, ending Off, which mutes the player's sound effects.
        Assert.Equal("Off", sound.SwitchEnableVoiceOver());
        Assert.True(sound.transform.FindChild("SFX_Player").audio.mute);

        PlayerPrefs.Path = PrefsFile; // the program starts again and reads its settings from the file
        StartGame();
        sound = SFXBGMManager.Instance;
        // After the restart, each status matches the last switch made before it.
        Assert.True(sound.GetEnableAudioStatus());
        Assert.True(sound.GetEnableBGMStatus());
        Assert.False(sound.GetEnableVoiceOverStatus());
    }

    [Fact]
    public void AShakeIsDetected()
    {
        StartGame();
        Frames(10);
        Assert.DoesNotContain(Log, l => l.StartsWith("Shake event detected"));
        // No shake is logged in the first 10 frames. An acceleration of 3 on x is reported within
        // one frame.
        Host.SetAcceleration(new Vector3(3f, 0f, 0f));
        Frames(1);
        Assert.Contains(Log, l => l.StartsWith("Shake event detected"));
    }

    [Fact]
    public void DownloadedDemonFliesTowardT2AndStartsAgainFromT1()
    {
        StartGame();
        var demon = Object.FindObjectOfType<DownloadedDemon>();
        Frames(60);
        // After 60 frames the demon is past z 20 and playing Fly. Touching T2 places it exactly at
        // T1.
        Assert.True(demon.transform.position.z > 20f);
        Assert.True(demon.animation.IsPlaying("Fly"));
        Host.SendTrigger(demon.gameObject, demon.T2.gameObject);
        Assert.Equal(demon.T1.position, demon.transform.position);
    }
}
