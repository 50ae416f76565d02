using UnityEngine;

// On the power-up item prefabs ("_PowerUpItem/0" to "/5"): the player picks the item up by touching it.
public class PowerUpTrigger : MonoBehaviour
{
	// The index of the item's recycler in PowerUpManager, and the Player's power-up it gives (prefab data).
	public int POWERUP_ID;
	public string METHOD_NAME;

	void OnTriggerEnter(Collider other)
	{
		// Anything not tagged "Player" passes through without being collected.
		if(other.tag != "Player")
			return;

		SFXBGMManager.Instance.PlayPickupPowerUpSFX(POWERUP_ID);
		Player.Instance.SendMessage(METHOD_NAME);

		// Detached from the holder before being handed back to its recycler.
		transform.parent = null;
		PowerUpManager.Instance.GetPowerUpRecyclers()[POWERUP_ID].freeObject(gameObject);
	}
}
