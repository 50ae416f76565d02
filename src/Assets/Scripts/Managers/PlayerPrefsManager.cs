/*
 * Reads and writes integer PlayerPrefs through the static Instance that Awake sets.
 */
using UnityEngine;

public class PlayerPrefsManager : MonoBehaviour {

	public static PlayerPrefsManager Instance;

	void Awake(){
		Instance = this;
	}

	/// <summary>
	/// A key that was never set reads as 0.
	/// </summary>
	public int GetInt(string key){
		return PlayerPrefs.GetInt(key);
	}

	public void SetValue(string key, int value){
		PlayerPrefs.SetInt(key, value);
		PlayerPrefs.Save();
	}
}
