/*
 * Relays trigger contacts on a child collider to the Demon on its hierarchy root, as a short code
 * string. The code is built from this object's name and the other collider's tag: Player contact
 * sends "P_" plus the name, "B" touching Wall_Back sends "R" or "L", "L"/"R" touching Wall_Side
 * and "T"/"BT" touching Wall_UD send their own name. Bullet damage is also passed on unchanged.
 */
using UnityEngine;

public class FlageTrigger : MonoBehaviour
{
    private Transform _root;
    private Demon _demonScript;

    void Start()
    {
        // The root must carry a Demon; every call below goes to the component cached here.
        _root = this.transform.root;
        _demonScript = _root.GetComponent<Demon>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // For example, a child named "BT" touched by the player sends "P_BT".
            _demonScript.FlageTrigger("P_" + this.name);
        }
        // 後ろだけです
        if (this.name == "B")
        {
            if (other.tag == "Wall_Back")
            {
                // The wall root's name prefix picks the side: "1" sends "R", "2" sends "L", and
                // any other name sends nothing.
                if (other.transform.root.name.StartsWith("1"))
                {
                    _demonScript.FlageTrigger("R");
                }
                else if (other.transform.root.name.StartsWith("2"))
                {
                    _demonScript.FlageTrigger("L");
                }
            }
        }

        if (this.name == "L" || this.name == "R")
        {
            if (other.tag == "Wall_Side")
            {
                _demonScript.FlageTrigger(this.name);
            }
        }

        if (this.name == "T" || this.name == "BT")
        {
            if (other.tag == "Wall_UD")
            {
                _demonScript.FlageTrigger(this.name);
            }
        }
    }

    public void HitBYBullet(float damage)
    {
        _demonScript.HitBYBullet(damage);
    }
}
