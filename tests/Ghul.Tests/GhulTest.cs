// What every test starts from: its own PlayerPrefs file, the log captured, and the example's scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public abstract class GhulTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    /// <summary>
    /// Each test gets its own prefs file, so saved settings never carry over to another test;
    /// Dispose deletes it.
    /// </summary>
    protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "ghul-tests-" + Guid.NewGuid().ToString("N") + ".txt");

    protected GhulTest()
    {
        // PlayerPrefs, Debug and Random are static, so every test sets them afresh before it
        // builds a scene.
        PlayerPrefs.Path = PrefsFile;
        Debug.Output = Log.Add;
        Debug.Errors.Clear();
        // A fixed seed makes the track and offers repeat from run to run.
        UnityEngine.Random.seed = 7;
        Host.SetScreenSize(960, 640);
    }

    protected void StartGame()
    {
        GhulScene.Build();
        Host.RunFrame();
    }

    protected static void Frames(int n) { Host.RunFrames(n); }

    // Runs the start: logos, every manager's initialization, the main menu.
    protected void ReachMainMenu()
    {
        StartGame();
        Frames(400);
        Xunit.Assert.Empty(Debug.Errors);
    }

    protected static bool Shows(string what) { return UIToolkit.Visible().Any(o => o is UISprite s ? s.filename == what : o is UITextInstance t && t.text == what); }

    // A sprite or text on the screen now.
    protected static UIObject OnScreen(string what)
    {
        return UIToolkit.Visible().First(o => o is UISprite s ? s.filename == what : o is UITextInstance t && t.text == what);
    }

    // A finger taps the middle of a sprite or text, as the program's `tap` does.
    protected static void Tap(UIObject o)
    {
        var r = o.screenRect;
        Program.Run(new[] { "tap", (r.x + r.width / 2).ToString(CultureInfo.InvariantCulture), (r.y + r.height / 2).ToString(CultureInfo.InvariantCulture) });
    }

    public void Dispose()
    {
        // Output is static and would otherwise keep writing into this test's list.
        Debug.Output = Console.WriteLine;
        File.Delete(PrefsFile);
    }
}
