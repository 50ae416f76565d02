// Engine stand-in: the host side, outside Unity's API, for the example and the tests: start a new empty scene, run
// frames, set the screen size, touches and acceleration, send a trigger contact, and describe what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public static partial class Host
    {
        public const float FrameTime = 1f / 60f;

        // Plug-ins that draw on the screen add their lines to the description here.
        public static event Action<List<string>> Describing;

        // Starts a new empty scene. Objects made before the first frame wake together, in the order they were made.
        public static void NewScene()
        {
            Engine.Reset();
            Engine.ResetClock();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Ground = null;
            GUI.BeginFrame();
        }

        public static void RunFrame() { Engine.Frame(FrameTime); }
        public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }

        public static void SetScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void SetAcceleration(Vector3 a) { Input.acceleration = a; }

        // The one flat ground that CharacterController.Move stands on; none unless set.
        public static float? Ground { get; private set; }
        public static void SetGround(float? y) { Ground = y; }

        // A finger at x, y in pixels from the top left of the screen (Unity's touches count from the bottom left).
        public static void TouchDown(int finger, float x, float y)
        {
            var p = new Vector2(x, Screen.height - y);
            Input.fingers.RemoveAll(f => f.id == finger);
            Input.fingers.Add(new Input.Finger { id = finger, pos = p, last = p, isNew = true });
        }
        public static void TouchUp(int finger) { foreach (var f in Input.fingers) if (f.id == finger) f.lifted = true; }

        // A contact between two objects: each gets OnTriggerEnter with the other's collider. As in Unity, the scripts
        // not started yet start before it.
        public static void SendTrigger(GameObject a, GameObject b)
        {
            Engine.Starts();
            Collider ca = a.collider, cb = b.collider;
            a.SendMessage("OnTriggerEnter", cb, SendMessageOptions.DontRequireReceiver);
            b.SendMessage("OnTriggerEnter", ca, SendMessageOptions.DontRequireReceiver);
        }

        // The active objects with this tag, in the scene (not prefabs).
        public static GameObject[] FindWithTag(string tag)
        {
            return Engine.roots.ToArray().SelectMany(r => Engine.Hierarchy(r)).Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        public static string DescribeScreen()
        {
            var lines = new List<string> { string.Format(CultureInfo.InvariantCulture, "screen {0}x{1}", Screen.width, Screen.height) };
            Describing?.Invoke(lines);
            foreach (var d in GUI.drawing) lines.Add("gui " + d);
            var cam = Camera.main;
            lines.Add(cam == null ? "main camera: none" : "main camera " + cam.name + " at " + cam.transform.position + " looking " + cam.transform.eulerAngles);
            return string.Join(Environment.NewLine, lines);
        }
    }
}
