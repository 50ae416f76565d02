/*
 * Pushes ragdolls that enter along the ship's forward axis, scaled by player velocity times 150,
 * and slows the player.
 */
using UnityEngine;

public class MotorshipCollision : MonoBehaviour 
{
	private Transform _myTransform;
	
	// Use this for initialization
	void Start () 
	{
		_myTransform = this.transform;
	}
	
	void OnTriggerEnter(Collider hit)
	{
		if(hit.tag == "Ragdoll" || hit.tag == "MetallicRagdoll")
		{
			hit.rigidbody.AddForceAtPosition(Player.Instance.F_VELOCITY * 150f * _myTransform.forward, _myTransform.position);
			Player.Instance.ApplyReverseForce(0.1f);
		}
	}
}
