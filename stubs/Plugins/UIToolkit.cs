// Stand-in for the prime31 UIToolkit (sprite-sheet UI library), written from its callers in src/; none of the
// original library is here. One UIToolkit per sprite sheet owns the sprites and texts made on it; each frame the
// first active sheet hands the host's touches to the topmost visible, enabled sprite under each finger (across all
// sheets) and plays the running animations. The art is missing: see UIToolkitObjects.cs for the blank sizes.
// The host side's screen description lists the visible sprites and texts (UIToolkit.Visible) in tap's coordinates.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class UI
{
    // The sheets' art is drawn at one size here.
    public static float scaleFactor = 1f;
}

public class UIToolkit : MonoBehaviour
{
    static readonly List<UIToolkit> sheets = new List<UIToolkit>();
    static readonly Dictionary<int, UITouchableSprite> fingers = new Dictionary<int, UITouchableSprite>();
    static readonly List<UIAnimation> animations = new List<UIAnimation>();
    internal static int made;
    internal readonly List<UIObject> objects = new List<UIObject>();

    static UIToolkit() { UnityEngine.Host.Describing += Describe; }

    void Awake() { Join(this); }
    internal static void Join(UIToolkit sheet) { if (!sheets.Contains(sheet)) sheets.Add(sheet); }
    internal bool isShown { get { return (bool)this && gameObject.activeInHierarchy; } }

    static List<UIToolkit> Shown()
    {
        sheets.RemoveAll(s => !s);
        return sheets.Where(s => s.isShown).ToList();
    }

    // Host side, for tests: the sprites and texts on the screen now, in the order they were made.
    public static IEnumerable<UIObject> Visible()
    {
        var screen = new Rect(0, 0, Screen.width, Screen.height);
        return Shown().SelectMany(s => s.objects).Where(o => o.Visible(screen)).OrderBy(o => o.order).ToList();
    }

    // One line each, identical ones counted once: `sprite NAME at X,Y WxH[ disabled][ xN]`, `text "TEXT" at X,Y WxH[ color RGBA(..)]`.
    static void Describe(List<string> lines)
    {
        var counts = new Dictionary<string, int>();
        var order = new List<string>();
        foreach (var o in Visible())
        {
            var line = o.ToString();
            if (counts.ContainsKey(line)) counts[line]++;
            else { counts[line] = 1; order.Add(line); }
        }
        foreach (var line in order) lines.Add(counts[line] > 1 ? line + " x" + counts[line] : line);
    }

    internal static string Format(Rect r)
    {
        Func<float, double> n = v => Math.Round(v, MidpointRounding.AwayFromZero) + 0.0; // whole pixels, never "-0"
        return string.Format(CultureInfo.InvariantCulture, "{0},{1} {2}x{3}", n(r.x), n(r.y), n(r.width), n(r.height));
    }

    void Update()
    {
        var shown = Shown().Where(s => s.enabled).ToList();
        if (shown.Count == 0 || shown[0] != this) return;
        Touches(shown);
        Animate();
    }

    static void Touches(List<UIToolkit> shown)
    {
        foreach (var touch in Input.touches)
        {
            var p = new Vector2(touch.position.x, Screen.height - touch.position.y);
            UITouchableSprite s;
            if (touch.phase == TouchPhase.Began)
            {
                fingers.Remove(touch.fingerId);
                s = shown.SelectMany(t => t.objects).OfType<UITouchableSprite>().Where(x => x.touchable && x.hitArea.Contains(p))
                    .OrderByDescending(x => x.zIndex).ThenByDescending(x => x.order).FirstOrDefault();
                if (s == null) continue;
                fingers[touch.fingerId] = s;
                s.Down(p);
            }
            else if (fingers.TryGetValue(touch.fingerId, out s))
            {
                bool ended = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
                if (!ended && s.touchable) { s.Held(p); continue; }
                fingers.Remove(touch.fingerId);
                s.Up(p, touch.phase == TouchPhase.Ended && s.touchable && s.hitArea.Contains(p));
            }
        }
    }

    internal static void Play(UIAnimation a)
    {
        animations.RemoveAll(x => x.target == a.target);
        animations.Add(a);
    }

    static void Animate()
    {
        foreach (var a in animations.ToArray())
        {
            if (a.target.dead) { animations.Remove(a); continue; }
            a.elapsed += Time.deltaTime;
            float t = a.duration <= 0f ? 1f : Mathf.Clamp01(a.elapsed / a.duration);
            a.target.position = t >= 1f ? a.end : a.start + (a.end - a.start) * a.ease(t);
            if (t >= 1f) animations.Remove(a);
        }
    }

    internal static void Fire(Action<UIButton> handler, UIButton sender)
    {
        if (handler == null) return;
        try { handler(sender); }
        catch (Exception e) { Debug.LogException(e); }
    }
}

// ----- animations -----
public enum UIAnimationProperty { Position }

internal class UIAnimation
{
    public UIObject target;
    public Vector3 start, end;
    public float duration, elapsed;
    public Func<float, float> ease;
}

public static class UIObjectAnimationExtensions
{
    // Moves the object from the given place back to where it is now, over duration seconds of game time.
    public static void from(this UIObject target, float duration, UIAnimationProperty property, Vector3 fromValue, Func<float, float> ease)
    {
        target.positionFromTo(duration, fromValue, target.position, ease);
    }

    public static void positionFromTo(this UIObject target, float duration, Vector3 start, Vector3 end, Func<float, float> ease)
    {
        target.position = start;
        UIToolkit.Play(new UIAnimation { target = target, start = start, end = end, duration = duration, ease = ease });
    }
}

public static class Easing
{
    public static class Linear
    {
        public static float easeOut(float t) { return t; }
    }

    public static class Bounce
    {
        // Hops that grow until the last one lands on the end: t² under |cos|, which touches 0 three times before t = 1.
        public static float easeIn(float t) { return t * t * Mathf.Abs(Mathf.Cos(3.5f * Mathf.PI * (1f - t))); }
    }
}
