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
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { Console.WriteLine("usage: frames N | tap X Y | hold X Y N | tilt X Y Z | trigger TAG [PART] | hit TAG | screen"); }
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
            case "trigger": Console.WriteLine(Trigger(w[1], w.Length > 2 ? w[2] : null)); break;
            case "hit": Console.WriteLine(Hit(w[1])); break;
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

    // The player, or its part named PART, touches the nearest active object tagged TAG.
    public static string Trigger(string tag, string part = null)
    {
        return WithNearest(tag, false, (player, target) =>
        {
            var toucher = part == null ? player : player.GetComponentsInChildren<Transform>().Where(t => t.name == part).Select(t => t.gameObject).FirstOrDefault();
            if (toucher == null) return "the player has no part " + part;
            Host.SendTrigger(toucher, target);
            return (part == null ? "player" : "player's " + part) + " touched " + target.name;
        });
    }

    // Every flying bullet touches the active object tagged TAG nearest the player (`hit Player`: the player itself);
    // WeaponBullet decides what it does.
    public static string Hit(string tag)
    {
        return WithNearest(tag, true, (player, target) =>
        {
            var bullets = UnityEngine.Object.FindObjectsOfType(typeof(WeaponBullet)).Cast<WeaponBullet>().ToList();
            if (bullets.Count == 0) return "no bullet flies";
            foreach (var bullet in bullets) Host.SendTrigger(bullet.gameObject, target);
            return bullets.Count + " bullets touched " + target.name;
        });
    }

    // Runs the touch with the player and the active object tagged TAG nearest it (the player itself only where
    // orSelf), or says which is missing.
    static string WithNearest(string tag, bool orSelf, Func<GameObject, GameObject, string> touch)
    {
        var player = Host.FindWithTag("Player").FirstOrDefault();
        if (player == null) return "no player";
        var target = Host.FindWithTag(tag).Where(g => orSelf || g != player)
            .OrderBy(g => Vector3.Distance(g.transform.position, player.transform.position)).FirstOrDefault();
        if (target == null) return "nothing tagged " + tag;
        return touch(player, target);
    }
}
