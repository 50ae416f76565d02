/*
 * Coins entering this trigger are handed its transform, and ActivateMagnet widens its reach by
 * scaling from 5 to 30.
 */
using UnityEngine;

public class MagnetTrigger : MonoBehaviour 
{
	private Transform _myTransform;
	private Vector3  _defaultVector;
	
	void Start ()
	{
		_myTransform = this.transform;
		_defaultVector = new Vector3(5f, 5f, 5f);
		_myTransform.localScale = _defaultVector;
	}
	
	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "Coin")
		{
			// Every Coin-tagged collider must carry a CoinsTrigger, or this throws.
			other.GetComponent<CoinsTrigger>().MakeMeMagnetized(_myTransform);
		}
	}
	
	public void ActivateMagnet(bool val)
	{
		if(val == true)
		{
			_myTransform.localScale = new Vector3(30f, 30f, 30f);
		}
		else
		{
			_myTransform.localScale = _defaultVector;
		}
	}
	
	public void ResetObject()
	{
		_myTransform.localScale = _defaultVector;
	}
}
