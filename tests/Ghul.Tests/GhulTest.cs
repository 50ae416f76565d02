// What every test starts from: its own PlayerPrefs file, the log captured, and the example's scene.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public abstract class GhulTest : IDisposable
{
    protected readonly List<string> Log = new List<string>();
    protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "ghul-tests-" + Guid.NewGuid().ToString("N") + ".txt");

    protected GhulTest()
    {
        PlayerPrefs.Path = PrefsFile;
        Debug.Output = Log.Add;
        Debug.Errors.Clear();
        UnityEngine.Random.seed = 7;
        Host.SetScreenSize(960, 640);
    }

    protected void StartGame()
    {
        GhulScene.Build();
        Host.RunFrame();
    }

    protected static void Frames(int n) { Host.RunFrames(n); }

    public void Dispose()
    {
        Debug.Output = Console.WriteLine;
        File.Delete(PrefsFile);
    }
}
