/*
 * Reports ground contact while this trigger overlaps a Wall_UD-tagged collider, and its loss on
 * exit.
 */
using UnityEngine;

public class MotorshipBottomTrigger : MonoBehaviour 
{
	void OnTriggerEnter(Collider hit)
	{
		if(hit.tag == "Wall_UD")
		{
			Player.Instance.TouchTheGround(true);
		}
	}
	
	void OnTriggerExit(Collider hit)
	{
		if(hit.tag == "Wall_UD")
		{
			Player.Instance.TouchTheGround(false);
		}
	}
}
