using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class Probe : MonoBehaviour
{
    public int Counter;
    public GameObject Part;
    public List<Transform> Parts = new List<Transform>();
    public int NotSerialized { get; set; }
    public List<string> Calls = new List<string>();

    void Awake() { Calls.Add("Awake"); }
    void OnEnable() { Calls.Add("OnEnable"); }
    void Start() { Calls.Add("Start"); }
    void OnDisable() { Calls.Add("OnDisable"); }
    void Tick() { Counter++; }
    void Hit(int amount) { Counter += amount; }
    IEnumerator Wait(float seconds) { yield return new WaitForSeconds(seconds); Counter = 100; }
}

public class EngineTests : GhulTest
{
    static Probe NewProbe(string name = "probe") { return new GameObject(name).AddComponent<Probe>(); }

    [Fact]
    public void TimersAndCoroutinesRunOnScaledGameTime()
    {
        Host.NewScene();
        var p = NewProbe();
        Host.RunFrame();
        Time.timeScale = 0.5f;
        p.Invoke("Tick", 1f);
        p.StartCoroutine("Wait", 1f);
        Frames(100); // 1.67 s of real time is 0.83 s of game time
        Assert.Equal(0, p.Counter);
        Frames(25);
        Assert.Equal(100, p.Counter);

        p.Counter = 0;
        p.InvokeRepeating("Tick", 0f, 0.5f);
        Time.timeScale = 0f;
        Frames(60);
        Assert.Equal(0, p.Counter);
        Time.timeScale = 1f;
        Frames(61);
        Assert.Equal(3, p.Counter);
        p.CancelInvoke("Tick");
        Assert.False(p.IsInvoking("Tick"));
    }

    [Fact]
    public void LifecycleFollowsUnitysOrderAndDeactivationStopsCoroutines()
    {
        Host.NewScene();
        var p = NewProbe();
        Assert.Empty(p.Calls); // the scene wakes on its first frame
        Host.RunFrame();
        Assert.Equal(new[] { "Awake", "OnEnable", "Start" }, p.Calls);
        p.StartCoroutine("Wait", 0.1f);
        p.gameObject.SetActive(false);
        Frames(30);
        Assert.Equal(0, p.Counter);
        Assert.Equal("OnDisable", p.Calls[3]);
    }

    [Fact]
    public void MessagesReachActiveObjectsOnly()
    {
        Host.NewScene();
        var p = NewProbe();
        var child = NewProbe("child");
        child.transform.parent = p.transform;
        Host.RunFrame();
        p.SendMessage("Hit", 5);
        p.gameObject.BroadcastMessage("Tick");
        Assert.Equal(6, p.Counter);
        Assert.Equal(1, child.Counter);

        p.gameObject.SetActive(false);
        p.SendMessage("Tick", SendMessageOptions.DontRequireReceiver);
        p.SendMessage("Tick");
        Assert.Equal(6, p.Counter);
        Assert.Contains("SendMessage Tick has no receiver!", Debug.Errors);
    }

    [Fact]
    public void InstantiateCopiesTheHierarchyAndSerializedFields()
    {
        Host.NewScene();
        var p = NewProbe("original");
        var part = new GameObject("Part");
        part.transform.parent = p.transform;
        part.transform.localPosition = new Vector3(1, 2, 3);
        p.Part = part;
        p.Parts.Add(part.transform);
        p.Counter = 4;
        p.NotSerialized = 9;
        Host.RunFrame();

        var copy = (Probe)Object.Instantiate(p, new Vector3(10, 0, 0), Quaternion.Euler(0, 90, 0));
        Assert.Equal("original(Clone)", copy.name);
        Assert.Equal(4, copy.Counter);
        Assert.Equal(0, copy.NotSerialized);
        Assert.NotSame(part, copy.Part);
        Assert.Same(copy.transform.Find("Part").gameObject, copy.Part);
        Assert.Same(copy.Part.transform, copy.Parts[0]);
        Assert.True((copy.Part.transform.position - new Vector3(13, 2, -1)).magnitude < 1e-4f);
        Assert.Equal("Awake", copy.Calls[0]);

        Object.Destroy(copy.gameObject);
        Assert.True(copy != null);
        Host.RunFrame();
        Assert.True(copy == null);
        Assert.False(copy.Part);
    }

    [Fact]
    public void MissingArtAnswersWithBlankParts()
    {
        Host.NewScene();
        var go = new GameObject("model");
        var wheel = go.transform.FindChild("Body/Wheel");
        Assert.Same(wheel, go.transform.Find("Body").Find("Wheel"));
        Assert.Same(go.renderer, go.GetComponent<Renderer>());
        Assert.Null(go.GetComponent<Probe>());
        Assert.Equal("GHUL 2", ((Texture2D)AssetBundle.CreateFromFile("x").Load("GHUL 2")).name);
    }
}
