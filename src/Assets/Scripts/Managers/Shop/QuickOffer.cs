using UnityEngine;

// A weapon offer the shop shows during a run: paid in Celests, given by sending MethodName to the Player.
public class QuickOffer
{
	public int ID;				// also the state of the offer's image sprite
	public string Name;
	public string Description;
	public string MethodName;	// the Player's method that gives the offer
	public string ImageName;
	public int Price;			// in Celests
}
