// Stand-in for the prime31 UIToolkit's scrollable layouts, written from their callers in src/. A layout is an
// invisible box (setSize) whose children are its parentUIObject: it lines them up one after another, `spacing` pixels
// apart, from its top left, down (vertical) or across (horizontal); hiding it, or giving it a zIndex, does the same to
// its children. The callers' contents fit their boxes, so nothing here scrolls.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIAbstractContainer : UIObject
{
    public enum UIContainerAlignMode { Left, Center }

    readonly List<UIObject> children = new List<UIObject>();
    readonly int spacing;
    readonly bool vertical;
    UIContainerAlignMode _alignMode = UIContainerAlignMode.Center;
    bool updating;
    float _width, _height;

    protected UIAbstractContainer(int spacing, bool vertical) : base(null)
    {
        this.spacing = spacing;
        this.vertical = vertical;
    }

    // Across the line: Left puts children at the box's left (top for a horizontal layout), Center in its middle.
    public UIContainerAlignMode alignMode { get { return _alignMode; } set { _alignMode = value; Layout(); } }

    public override float width { get { return _width; } }
    public override float height { get { return _height; } }
    public void setSize(float width, float height) { _width = width; _height = height; Layout(); }

    public override bool hidden
    {
        get { return base.hidden; }
        set { base.hidden = value; foreach (var c in children) c.hidden = value; }
    }
    public override int zIndex
    {
        get { return base.zIndex; }
        set { base.zIndex = value; foreach (var c in children) c.zIndex = value; }
    }

    public void addChild(UIObject child)
    {
        child.parentUIObject = this;
        child.zIndex = zIndex;
        children.Add(child);
        Layout();
    }

    // Between these the children are added without being laid out each time.
    public void beginUpdates() { updating = true; }
    public void endUpdates() { updating = false; Layout(); }

    void Layout()
    {
        if (updating) return;
        float along = 0f;
        foreach (var c in children)
        {
            float room = vertical ? _width - c.width : _height - c.height;
            float across = _alignMode == UIContainerAlignMode.Left ? 0f : room / 2f;
            c.position = vertical ? new Vector3(across, -along, 0f) : new Vector3(along, -across, 0f);
            along += (vertical ? c.height : c.width) + spacing;
        }
    }
}

public class UIScrollableVerticalLayout : UIAbstractContainer
{
    public UIScrollableVerticalLayout(int spacing) : base(spacing, true) { }
}

public class UIScrollableHorizontalLayout : UIAbstractContainer
{
    public UIScrollableHorizontalLayout(int spacing) : base(spacing, false) { }
}
