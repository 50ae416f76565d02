// The start: plays the engine's part. It sets the screen size, builds the scene, runs frames, and reads the commands
// of DESIGN.md on standard input, one a line, until the end of input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Host.SetScreenSize(960, 640);
        GhulScene.Build();
        Host.RunFrame();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var w = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) continue;
            try { Run(w); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("usage: frames N | tap X Y | hold X Y N | tilt X Y Z | trigger TAG | screen"); }
        }
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    public static void Run(string[] w)
    {
        switch (w[0])
        {
            case "frames": Host.RunFrames(int.Parse(w[1])); break;
            case "tap": Hold(F(w[1]), F(w[2]), 1); break;
            case "hold": Hold(F(w[1]), F(w[2]), int.Parse(w[3])); break;
            case "tilt": Host.SetAcceleration(new Vector3(F(w[1]), F(w[2]), F(w[3]))); break;
            case "trigger": Console.WriteLine(Trigger(w[1])); break;
            case "screen": Console.WriteLine(Host.DescribeScreen()); break;
            default: Console.WriteLine("unknown command: " + w[0]); break;
        }
    }

    static void Hold(float x, float y, int frames)
    {
        Host.TouchDown(0, x, y);
        Host.RunFrames(frames);
        Host.TouchUp(0);
        Host.RunFrame();
    }

    // The player touches the nearest active object tagged TAG.
    public static string Trigger(string tag)
    {
        var player = Host.FindWithTag("Player").FirstOrDefault();
        if (player == null) return "no player";
        var target = Host.FindWithTag(tag).Where(g => g != player)
            .OrderBy(g => Vector3.Distance(g.transform.position, player.transform.position)).FirstOrDefault();
        if (target == null) return "nothing tagged " + tag;
        Host.SendTrigger(player, target);
        return "player touched " + target.name;
    }
}
