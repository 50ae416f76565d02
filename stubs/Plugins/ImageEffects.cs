// Stand-ins for Unity Pro's image effects and Water, and for the SU_SpaceSceneCamera script of the space-scene asset,
// written from their callers in src/. Nothing is rendered here: each is a plain component that keeps what is set on it
// (enabled comes from Behaviour).
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour { }

public class ScreenOverlay : MonoBehaviour
{
    public Texture2D texture;
}

public class TwirlEffect : MonoBehaviour
{
    public float angle;
}

public class MotionBlur : MonoBehaviour { }

public class NoiseEffect : MonoBehaviour { }

public class BloomAndLensFlares : MonoBehaviour { }

public class AntialiasingAsPostEffect : MonoBehaviour { }

public class Water : MonoBehaviour { }

// Keeps the camera it is given.
public class SU_SpaceSceneCamera : MonoBehaviour
{
    public Camera parentCamera;
}
