/*
 * Forwards animation event calls to the Demon component on the root of this object's hierarchy, so
 * Start must run before any event fires.
 */
using UnityEngine;

public class AnimationEventManager : MonoBehaviour
{
    private Demon _demonScript;
    void Start()
    {
        _demonScript = transform.root.GetComponent<Demon>();
    }

    void LaunchAttack()
    {
        _demonScript.LaunchAttack();
    }

    private void LaunchAttack2()
    {
        _demonScript.LaunchAttack2();
    }

    void FinishAttack()
    {
        _demonScript.FinishAttack();
    }

    void FinishAttack2()
    {
        _demonScript.FinishAttack2();
    }
}
