/*
 * Requests the green-gas camera effect when the player enters.
 */
using UnityEngine;

public class GreenGasTrigger : MonoBehaviour 
{
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Player")
		{
			CameraManager.Instance.SetDemonicEffect("greenGas001");
		}
	}
}
