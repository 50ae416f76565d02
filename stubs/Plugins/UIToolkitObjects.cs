// Stand-in for the prime31 UIToolkit's sprites, buttons, joystick and texts, written from their callers in src/.
// Coordinates as the callers use them: `position` is an object's top-left corner, x to the right and y upward from the
// top left of the screen (y is negative on screen), counted from its parentUIObject's position when it has one. The
// positionFrom... calls take percentages of the parent's size (or the screen's). Art is missing: every sprite is a
// blank 64x64 pixels times its scale and UI.scaleFactor; a text is 16 pixels wide a character (its longest line) and
// 24 high a line, times its textScale. Hiding a sprite does not hide the sprites and texts placed on it (callers hide
// each one); hiding a layout hides its children.
using System;
using System.Linq;
using UnityEngine;

public abstract class UIObject
{
    internal readonly UIToolkit toolkit;
    internal readonly int order;
    internal bool destroyed;
    UIObject _parent;
    GameObject _client;

    protected UIObject(UIToolkit toolkit)
    {
        this.toolkit = toolkit;
        order = ++UIToolkit.made;
        if (toolkit != null) { toolkit.objects.Add(this); UIToolkit.Join(toolkit); }
    }

    public Vector3 position;
    public Vector3 scale = Vector3.one;
    public Vector3 localScale { get { return scale; } set { scale = value; } }
    public virtual bool hidden { get; set; }
    public virtual int zIndex { get; set; }
    public virtual float width { get { return 0f; } }
    public virtual float height { get { return 0f; } }

    // Keeps its place on the screen; from then on it moves with its parent.
    public UIObject parentUIObject
    {
        get { return _parent; }
        set { var w = world; _parent = value; position = value == null ? w : w - value.world; }
    }

    // The scene object that stands for it, made on first use and kept out of the scene: callers only name it.
    public GameObject client { get { return _client ?? (_client = new GameObject(GetType().Name)); } }

    internal Vector3 world { get { return _parent == null ? position : _parent.world + position; } }
    internal bool dead { get { return destroyed || (toolkit != null && !toolkit); } }

    // Host side, for tests: where it is, in pixels from the top left of the screen.
    public Rect screenRect { get { var w = world; return new Rect(w.x, -w.y, width, height); } }

    internal bool Visible(Rect screen)
    {
        var r = screenRect;
        return !dead && !hidden && r.width > 0f && r.height > 0f
            && r.xMax > screen.xMin && r.xMin < screen.xMax && r.yMax > screen.yMin && r.yMin < screen.yMax;
    }

    public void positionFromTopLeft(float percentFromTop, float percentFromLeft) { Place(percentFromLeft * FrameWidth, percentFromTop * FrameHeight); }
    public void positionFromLeft(float percentFromTop, float percentFromLeft) { Place(percentFromLeft * FrameWidth, (0.5f + percentFromTop) * FrameHeight - height / 2f); }
    public void positionFromCenter(float percentFromTop, float percentFromLeft) { Place((0.5f + percentFromLeft) * FrameWidth - width / 2f, (0.5f + percentFromTop) * FrameHeight - height / 2f); }
    public void positionFromBottom(float percentFromBottom) { Place(FrameWidth / 2f - width / 2f, (1f - percentFromBottom) * FrameHeight - height); }
    public void positionFromBottomLeft(float percentFromBottom, float percentFromLeft) { Place(percentFromLeft * FrameWidth, (1f - percentFromBottom) * FrameHeight - height); }
    public void positionFromBottomRight(float percentFromBottom, float percentFromRight) { Place((1f - percentFromRight) * FrameWidth - width, (1f - percentFromBottom) * FrameHeight - height); }

    float FrameWidth { get { return _parent == null ? Screen.width : _parent.width; } }
    float FrameHeight { get { return _parent == null ? Screen.height : _parent.height; } }
    void Place(float left, float top) { position = new Vector3(left, -top, position.z); }

    public void destroy()
    {
        destroyed = true;
        if (toolkit != null) toolkit.objects.Remove(this);
    }
}

public class UISprite : UIObject
{
    internal string file;

    internal UISprite(UIToolkit manager, string filename, int xPos, int yPos) : base(manager)
    {
        file = filename;
        position = new Vector3(xPos, -yPos, 0f);
    }

    // Host side, for tests: the image it shows now.
    public string filename { get { return file; } }

    public override float width { get { return 64f * UI.scaleFactor * Mathf.Abs(scale.x); } }
    public override float height { get { return 64f * UI.scaleFactor * Mathf.Abs(scale.y); } }
    public override string ToString() { return "sprite " + file + " at " + UIToolkit.Format(screenRect); }
}

public class UIStateSprite : UISprite
{
    readonly string[] files;
    int _state;

    UIStateSprite(UIToolkit manager, string[] filenames, int xPos, int yPos) : base(manager, filenames[0], xPos, yPos) { files = filenames; }

    public static UIStateSprite create(UIToolkit manager, string[] filenames, int xPos, int yPos) { return new UIStateSprite(manager, filenames, xPos, yPos); }

    // Which of its images it shows.
    public int state
    {
        get { return _state; }
        set { file = files[value]; _state = value; }
    }
}

public struct UIEdgeOffsets
{
    public int top, left, bottom, right;
    public UIEdgeOffsets(int offset) { top = left = bottom = right = offset; }
}

// A sprite that takes touches: the toolkit hands it the fingers that begin on it while it is visible and enabled.
public abstract class UITouchableSprite : UISprite
{
    public bool disabled;
    // Widens the area that takes a touch beyond the sprite's edges, in pixels.
    public UIEdgeOffsets highlightedTouchOffsets;

    internal UITouchableSprite(UIToolkit manager, string filename, int xPos, int yPos) : base(manager, filename, xPos, yPos) { }

    internal bool touchable { get { return !dead && !hidden && !disabled && toolkit.isShown; } }

    internal virtual Rect hitArea
    {
        get
        {
            var r = screenRect;
            var o = highlightedTouchOffsets;
            return new Rect(r.x - o.left, r.y - o.top, r.width + o.left + o.right, r.height + o.top + o.bottom);
        }
    }

    internal abstract void Down(Vector2 point);
    internal abstract void Held(Vector2 point);
    internal abstract void Up(Vector2 point, bool inside);

    public override string ToString() { return base.ToString() + (disabled ? " disabled" : ""); }
}

public class UIButton : UITouchableSprite
{
    readonly string normalFile, highlightedFile;

    public event Action<UIButton> onTouchDown, onTouchUp, onTouchUpInside;

    internal UIButton(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos) : base(manager, filename, xPos, yPos)
    {
        normalFile = filename;
        highlightedFile = highlightedFilename;
    }

    public static UIButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos)
    {
        return new UIButton(manager, filename, highlightedFilename, xPos, yPos);
    }

    // Shows its highlighted image while a finger is down on it.
    internal override void Down(Vector2 point) { file = highlightedFile; UIToolkit.Fire(onTouchDown, this); }
    internal override void Held(Vector2 point) { file = hitArea.Contains(point) ? highlightedFile : normalFile; }
    internal override void Up(Vector2 point, bool inside)
    {
        file = normalFile;
        UIToolkit.Fire(onTouchUp, this);
        if (inside) UIToolkit.Fire(onTouchUpInside, this);
    }
}

// A button that reports, every frame a finger stays on it, onTouchIsDown.
public class UIContinuousButton : UIButton
{
    public event Action<UIButton> onTouchIsDown;

    UIContinuousButton(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos) : base(manager, filename, highlightedFilename, xPos, yPos) { }

    public static new UIContinuousButton create(UIToolkit manager, string filename, string highlightedFilename, int xPos, int yPos)
    {
        return new UIContinuousButton(manager, filename, highlightedFilename, xPos, yPos);
    }

    internal override void Down(Vector2 point) { base.Down(point); UIToolkit.Fire(onTouchIsDown, this); }
    internal override void Held(Vector2 point)
    {
        base.Held(point);
        if (hitArea.Contains(point)) UIToolkit.Fire(onTouchIsDown, this);
    }
}

// A thumb stick: a finger that begins inside its area drags the stick; joystickPosition is where it is pushed, each
// axis -1..1 (y up), 0 inside the dead zone. At rest its centre lies xPos right of and -yPos below the area's top
// left corner (the area in pixels from the top left of the screen).
public class UIJoystick : UITouchableSprite
{
    readonly Rect area;
    readonly Vector2 rest;
    readonly string normalFile;
    string highlightedFile;

    public Vector2 deadZone;
    public Vector2 joystickPosition { get; private set; }

    UIJoystick(UIToolkit manager, string filename, Rect hitArea, float xPos, float yPos) : base(manager, filename, 0, 0)
    {
        area = hitArea;
        normalFile = highlightedFile = filename;
        rest = new Vector2(hitArea.x + xPos, hitArea.y - yPos);
        Center(rest);
    }

    public static UIJoystick create(UIToolkit manager, string filename, Rect hitArea, float xPos, float yPos)
    {
        return new UIJoystick(manager, filename, hitArea, xPos, yPos);
    }

    public void setJoystickHighlightedFilename(string filename) { highlightedFile = filename; }

    // How far, in pixels, the stick travels from its rest to the end of an axis.
    float reach { get { return 50f * UI.scaleFactor; } }

    internal override Rect hitArea { get { return area; } }

    internal override void Down(Vector2 point) { file = highlightedFile; Drag(point); }
    internal override void Held(Vector2 point) { Drag(point); }
    internal override void Up(Vector2 point, bool inside)
    {
        file = normalFile;
        joystickPosition = Vector2.zero;
        Center(rest);
    }

    void Drag(Vector2 point)
    {
        float x = Mathf.Clamp((point.x - rest.x) / reach, -1f, 1f), y = Mathf.Clamp((rest.y - point.y) / reach, -1f, 1f);
        Center(new Vector2(rest.x + x * reach, rest.y - y * reach));
        joystickPosition = new Vector2(Mathf.Abs(x) < deadZone.x ? 0f : x, Mathf.Abs(y) < deadZone.y ? 0f : y);
    }

    void Center(Vector2 c) { position = new Vector3(c.x - width / 2f, -(c.y - height / 2f), 0f); }
}

// A font on a sheet; its instances are the texts on the screen.
public class UIText
{
    readonly UIToolkit manager;

    public UIText(UIToolkit manager, string fontFilename, string textureFilename) { this.manager = manager; }

    public UITextInstance addTextInstance(string text, float xPos, float yPos, float scale)
    {
        return new UITextInstance(manager, text, xPos, yPos, scale);
    }
}

public enum UITextAlignMode { Left, Center }

public class UITextInstance : UIObject
{
    string _text;
    float _textScale;

    public Color color = Color.white;
    // Centred text keeps its middle where it is when its text or scale changes; left-aligned text keeps its left edge.
    public UITextAlignMode alignMode;

    internal UITextInstance(UIToolkit manager, string text, float xPos, float yPos, float scale) : base(manager)
    {
        _text = text ?? "";
        _textScale = scale;
        position = new Vector3(xPos, -yPos, 0f);
    }

    public string text { get { return _text; } set { Resize(value ?? "", _textScale); } }
    public float textScale { get { return _textScale; } set { Resize(_text, value); } }

    void Resize(string text, float scale)
    {
        float before = width;
        _text = text; _textScale = scale;
        if (alignMode == UITextAlignMode.Center) position.x += (before - width) / 2f;
    }

    public override float width { get { return _text.Split('\n').Max(l => l.Length) * 16f * _textScale * Mathf.Abs(scale.x); } }
    public override float height { get { return _text.Split('\n').Length * 24f * _textScale * Mathf.Abs(scale.y); } }

    public override string ToString()
    {
        return "text \"" + _text.Replace("\n", "\\n") + "\" at " + UIToolkit.Format(screenRect) + (color == Color.white ? "" : " color " + color);
    }
}
