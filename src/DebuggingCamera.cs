/*
 * While enabled, keeps this object 70 units above the player each frame; Awake sets the static
 * Instance so other code can switch it on or off.
 */
using UnityEngine;

public class DebuggingCamera : MonoBehaviour
{
    public static DebuggingCamera Instance;

    private Transform _myTransform;
    private bool _enable;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        _myTransform = transform;
    }

    void Update()
    {
        if (_enable)
        {
            _myTransform.position = Player.Instance.MY_TRANSFORM.position + (Vector3.up * 70);
        }
    }

    public void EnableCamera(bool val)
    {
        _enable = val;
    }
}
