using UnityEngine;

// A trophy (achievement) of TrophiesManager; Status 0 = not done, 1 = completed (kept in PlayerPrefs by the manager).
public class Trophie
{
	public int Index;
	public string ID;
	public string Title;
	public string PreDescription;
	public string PostDescription;
	public string ImageName;
	public int Reward;				// Meeds for sharing it
	public int Status;
	public float SubmitPercentage;
}
