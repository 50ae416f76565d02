/*
 * Holds two settable floats, MASS and STRENGTH, each zero by default.
 */
using UnityEngine;

public class CoreElement : MonoBehaviour
{
    public float MASS { get; set; }
    public float STRENGTH { get; set; }
}
